/*
 * Reads and writes the workspace XML file: a WorkSpace root holding a Properteis block with
 * creation and last-update timestamps, and a Sheets list whose self-closing Sheet elements each
 * name a sheet file, a preview and a size. Create sets the parent and callbacks, then loadXml runs
 * the base class's XmlReader loop, which calls the parse overrides here for each start tag, end
 * tag and text node. The in* flags record which element is open, so the depth and flag checks
 * reject tags out of place. Parsing stops once the closing WorkSpace tag sets Loaded.
 * WriteElements emits the same layout with the timestamp format that parseText expects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Globalization;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace {
	[DataContract(Namespace = "")]
	[KnownType(typeof(Workspace))]
	class Workspace : WorkspaceElement {
		public const string NameWorkspaceXml = "wspace.xml";

		/// <summary>
		/// Each flag is true while the matching element is open: checkInState sets it at the start
		/// tag and clears it at the end tag, and the depth-2 branches use inProperteis and inSheets
		/// to decide which children are legal.
		/// </summary>
		bool inWorkspace;
		bool inProperteis;
		bool inCreationDate;
		bool inLastUpdateDate;
		bool inSheets;
		bool inSheet;

		[DataMember(IsRequired = false)]
		public string Version { get; set; }

		[DataMember(IsRequired = true)]
		public List<Sheet> sheets = new List<Sheet>();

		[DataMember(IsRequired = true)]
		public DateTime creationDt = DateTime.Now;
		[DataMember(IsRequired = true)]
		public DateTime lastUpdateDt = DateTime.Now;
		/// <summary>
		/// Version attribute of the Sheets element, copied onto every Sheet created after it is
		/// read.
		/// </summary>
		string sheetVersion = "";
		enum AcceptNodes {
			WorkSpace,
			Properteis,
			CreationDT,
			LastUpdateDT,
			Sheets,
			Sheet,
		};
		/// <summary>
		/// Empty-tag rule per element for checkInState: Deny throws on a self-closing tag, Allow
		/// takes either form, and Must throws unless the tag is self-closing, so a Sheet must be
		/// written as an empty element to be read back.
		/// </summary>
		private static readonly Dictionary<AcceptNodes, AcceptEmpty> acceptEmptyNode = new Dictionary<AcceptNodes, AcceptEmpty>{
			{AcceptNodes.WorkSpace, AcceptEmpty.Deny},
			{AcceptNodes.Properteis, AcceptEmpty.Deny},
			{AcceptNodes.CreationDT, AcceptEmpty.Deny},
			{AcceptNodes.LastUpdateDT, AcceptEmpty.Deny},
			{AcceptNodes.Sheets, AcceptEmpty.Allow},
			{AcceptNodes.Sheet, AcceptEmpty.Must},
		};
		enum WorkSpaceAttributes {
			Version,
		}
		public static void WriteElements(
			XmlWriter writer,
			Workspace workspace) {
			writer.WriteStartElement(AcceptNodes.WorkSpace.ToString());
			writer.WriteAttributeString(WorkSpaceAttributes.Version.ToString(), workspace.Version);
			writer.WriteStartElement(AcceptNodes.Properteis.ToString());
			writer.WriteStartElement(AcceptNodes.CreationDT.ToString());
			// Same pattern that parseText passes to DateTime.ParseExact, so a saved file reads
			// back; fractions of a second are dropped.
			writer.WriteValue(workspace.creationDt.ToString("yyyy-MM-dd HH:mm:ss"));
			writer.WriteEndElement();
			writer.WriteStartElement(AcceptNodes.LastUpdateDT.ToString());
			writer.WriteValue(workspace.lastUpdateDt.ToString("yyyy-MM-dd HH:mm:ss"));
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteStartElement(AcceptNodes.Sheets.ToString());
			Sheet.WriteElements(writer, workspace.sheets);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		public static Workspace Create(string xmlFile, IWorkspaceElements parent,
			FindWorkSpaceElement onFind = null,
			LoadWorkSpaceElement onLoad = null,
			LoadXmlComplete onComplete = null) {
			Workspace workspace = new Workspace();
			workspace.Parent = parent;
			workspace.XmlFile = xmlFile;
			workspace.OnFindItem = onFind;
			workspace.OnLoadItem = onLoad;
			workspace.OnLoadComplete = onComplete;
			// Parsing happens inside Create, so the callbacks fire before it returns. The path is
			// BaseDirectory (taken from the parent when one is set) joined with xmlFile, and a
			// missing file throws FileNotFound.
			workspace.loadXml();
			return workspace;
		}
		/// <summary>
		/// Returns false once Loaded is true, which ends the base reading loop; unknown element
		/// names and any depth above 2 throw.
		/// </summary>
		protected override bool parseStartElement(XmlReader reader) {
			int depth = reader.Depth;
			AcceptNodes nodeName;
			if (Enum.TryParse<AcceptNodes>(reader.LocalName, out nodeName) == false)
				throw new SHPenException(SHPenException.Errors.Xml);
			writeConsole(nodeName.ToString() + (reader.IsEmptyElement ? "/" : "") + "検出 深さ=" + depth.ToString());
			switch (depth) {
			case 0:
				switch (nodeName) {
				case AcceptNodes.WorkSpace:
					// Deny makes a self-closing WorkSpace throw, so checkInState returns false
					// here and Loaded stays false; onLoadItem for the workspace therefore fires
					// from the closing tag in parseEndElement.
					Loaded = checkInState(reader.NodeType, acceptEmptyNode[nodeName], reader, ref inWorkspace);
					Version = reader.GetAttribute("Version");
					onFindItem(this);
					if (Loaded) {
						onLoadItem(this);
					}
					break;
				default:
					throw new SHPenException(SHPenException.Errors.Xml);
				}
				break;
			case 1:
				if(inWorkspace == false)
					throw new SHPenException(SHPenException.Errors.Xml);
				switch (nodeName) {
				case AcceptNodes.Properteis:
					checkInState(reader.NodeType, acceptEmptyNode[nodeName], reader, ref inProperteis);
					break;
				case AcceptNodes.Sheets:
					checkInState(reader.NodeType, acceptEmptyNode[nodeName], reader, ref inSheets);
					// Read before the Sheet children so that each one can be stamped with it;
					// GetAttribute gives null when the attribute is absent.
					sheetVersion = reader.GetAttribute("Version");
					break;
				default:
					throw new SHPenException(SHPenException.Errors.Xml);
				}
				break;
			case 2:
				if(inProperteis == true) {
					switch (nodeName) {
					case AcceptNodes.CreationDT:
						checkInState(reader.NodeType, acceptEmptyNode[nodeName], reader, ref inCreationDate);
						break;
					case AcceptNodes.LastUpdateDT:
						checkInState(reader.NodeType, acceptEmptyNode[nodeName], reader, ref inLastUpdateDate);
						break;
					default:
						throw new SHPenException(SHPenException.Errors.Xml);
					}
				} else if(inSheets == true) {
					if(nodeName != AcceptNodes.Sheet)
						throw new SHPenException(SHPenException.Errors.Xml);
					checkInState(reader.NodeType, acceptEmptyNode[nodeName], reader, ref inSheet);
					string file = reader.GetAttribute("file");
					string preview = reader.GetAttribute("preview");
					// Both paths must resolve inside BaseDirectory; null or empty names are
					// skipped, so preview is optional.
					checkInBaseDirectory(file);
					checkInBaseDirectory(preview);
					if (string.IsNullOrEmpty(preview) == false)
						preview = System.IO.Path.Combine(BaseDirectory, preview);
					// int.Parse throws if sizex or sizey is missing or is not a whole number,
					// which aborts the load.
					int sizeX = int.Parse(reader.GetAttribute("sizex"));
					int sizeY = int.Parse(reader.GetAttribute("sizey"));
					// Each sheet gets this workspace's find and load callbacks but no completion
					// callback.
					Sheet sheet = Sheet.Create(file, this, preview, sizeX, sizeY, OnFindItem, OnLoadItem, null);
					sheet.Version = sheetVersion;
					sheets.Add(sheet);
				}
				break;
			default:
				throw new SHPenException(SHPenException.Errors.Xml);
			}
			return Loaded == false;
		}
		/// <summary>
		/// Mirrors parseStartElement for closing tags: each end tag must match an open flag, and
		/// the WorkSpace end tag sets Loaded so the loop stops after it. XmlReader reports no end
		/// tag for a self-closing element, so a valid Sheet never reaches this method.
		/// </summary>
		protected override bool parseEndElement(XmlReader reader) {
			int depth = reader.Depth;
			AcceptNodes elementName;
			if (Enum.TryParse<AcceptNodes>(reader.LocalName, out elementName) == false)
				throw new SHPenException(SHPenException.Errors.Xml);
			writeConsole("/" + elementName.ToString() + "検出 深さ=" + depth.ToString());
			switch (depth) {
			case 0:
				switch (elementName) {
				case AcceptNodes.WorkSpace:
					checkInState(reader.NodeType, acceptEmptyNode[elementName], reader, ref inWorkspace);
					Loaded = true;
					onLoadItem(this);
					break;
				default:
					throw new SHPenException(SHPenException.Errors.Xml);
				}
				break;
			case 1:
				if(inWorkspace == false)
					throw new SHPenException(SHPenException.Errors.Xml);
				switch (elementName) {
				case AcceptNodes.Properteis:
					checkInState(reader.NodeType, acceptEmptyNode[elementName], reader, ref inProperteis);
					break;
				case AcceptNodes.Sheets:
					checkInState(reader.NodeType, acceptEmptyNode[elementName], reader, ref inSheets);
					break;
				default:
					throw new SHPenException(SHPenException.Errors.Xml);
				}
				break;
			case 2:
				if (inWorkspace == false)
					throw new SHPenException(SHPenException.Errors.Xml);
				if (inProperteis == true) {
					switch (elementName) {
					case AcceptNodes.CreationDT:
						checkInState(reader.NodeType, acceptEmptyNode[elementName], reader, ref inCreationDate);
						break;
					case AcceptNodes.LastUpdateDT:
						checkInState(reader.NodeType, acceptEmptyNode[elementName], reader, ref inLastUpdateDate);
						break;
					default:
						throw new SHPenException(SHPenException.Errors.Xml);
					}
				} else if (inSheets == true) {
					if (elementName != AcceptNodes.Sheet)
						throw new SHPenException(SHPenException.Errors.Xml);
					checkInState(reader.NodeType, acceptEmptyNode[elementName], reader, ref inSheet);
				}
				break;
			default:
				throw new SHPenException(SHPenException.Errors.Xml);
			}
			return Loaded == false;
		}
		/// <summary>
		/// Text is routed by the open flag. Spaces, tabs and newlines are trimmed before exact
		/// parsing, and text that does not match the pattern throws FormatException. Any other text
		/// falls through to the base class, which only logs it.
		/// </summary>
		protected override bool parseText(XmlReader reader) {
			if (inCreationDate) {
				string text = reader.Value;
				creationDt = DateTime.ParseExact(text.Trim(' ', '\n', '\t'), "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
				writeConsole("CreationDT検出:" + creationDt.ToString());
				return true;
			}
			if (inLastUpdateDate) {
				string text = reader.Value;
				lastUpdateDt = DateTime.ParseExact(text.Trim(' ', '\n', '\t'), "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
				writeConsole("LastUpdateDT検出:" + lastUpdateDt.ToString());
				return true;
			}
			return base.parseText(reader);
		}
		/// <summary>
		/// Throws when name, joined to BaseDirectory (or "." if that is unset), resolves outside
		/// that directory. The added trailing separator keeps a base of C:\ws from accepting
		/// C:\ws2\a.xml. With base C:\ws, the name ..\x.xml resolves to C:\x.xml and throws. Case
		/// is ignored in the comparison.
		/// </summary>
		private void checkInBaseDirectory(string name) {
			if (string.IsNullOrEmpty(name))
				return;
			string baseDir = string.IsNullOrEmpty(BaseDirectory) ? "." : BaseDirectory;
			string root = System.IO.Path.GetFullPath(baseDir);
			if (root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) == false)
				root += System.IO.Path.DirectorySeparatorChar;
			string full = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, name));
			if (full.StartsWith(root, StringComparison.OrdinalIgnoreCase) == false)
				throw new SHPenException(SHPenException.Errors.Xml);
		}

	}
}
