/*
 * Base class for elements loaded from workspace XML files. It resolves the file path against a
 * base directory shared up the Parent chain, runs an XmlReader loop, and hands each start tag, end
 * tag and text node to virtual handlers that subclasses override. A handler that returns false
 * stops the loop, which is how a subclass ends reading once Loaded is set. checkInState enforces
 * the open/close and empty-tag rules on flags the subclass owns, and the callbacks let a caller
 * see elements as they are found and loaded. ParseColor turns stored hex colors back into WPF
 * colors.
 */
using System.Runtime.Serialization;
using System.Xml;
using System;
using System.IO;
using System.Windows.Media;
using System.Globalization;
using Sharp.RenbeTix.ElnoVo;


namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace {
	[DataContract(Namespace = "")]
	[KnownType(typeof(WorkspaceElement))]
	abstract class WorkspaceElement : IWorkspaceElements {
		string baseDirectory;

		/// <summary>
		/// Only the root of the Parent chain stores a value. Every other element reads and writes
		/// through its parent, so setting the value anywhere changes it for the whole tree.
		/// </summary>
		public string BaseDirectory {
			get {
				if(Parent != null)
					return Parent.BaseDirectory;
				return baseDirectory;
			}
			set {
				if (Parent != null)
					Parent.BaseDirectory = value;
				else
					baseDirectory = value;
			}
		}
		public string XmlFile { get; set; }
		public bool Loaded { get; set; }
		public IWorkspaceElements Parent { get; set; }
		/// <summary>
		/// Static, so one logging sink serves every element; writeConsole drops messages while it
		/// is null.
		/// </summary>
		public static Console console = null;
		protected static void writeConsole(string message) {
			if (console != null)
				console(message);
		}
		LoadWorkSpaceElement OnLoadItemFunc;
		public LoadWorkSpaceElement OnLoadItem { protected get { return OnLoadItemFunc; } set { OnLoadItemFunc = value; } }
		protected void onLoadItem(IWorkspaceElements element) {
			if (OnLoadItem != null)
				OnLoadItem(element);
		}

		FindWorkSpaceElement OnFindItemFunc;
		public FindWorkSpaceElement OnFindItem { protected get { return OnFindItemFunc; } set { OnFindItemFunc = value; } }

		protected void onFindItem(IWorkspaceElements element) {
			if (OnFindItemFunc != null)
				OnFindItemFunc(element);
		}

		LoadXmlComplete OnLoadCompleteFunc;
		public LoadXmlComplete OnLoadComplete { protected get { return OnLoadCompleteFunc; } set { OnLoadCompleteFunc = value; } }

		protected bool loadCompleteCalled = false;
		/// <summary>
		/// The callback runs only when loadCompleteCalled is already true, so the first call just
		/// sets the flag and the second and later calls invoke it.
		/// </summary>
		protected void onLoadComplete() {
			if (OnLoadComplete != null && loadCompleteCalled == true)
				OnLoadComplete();
			loadCompleteCalled = true;
		}
		Console DebugConsoleFunc;
		public Console DebugConsole {
			get {
				return DebugConsoleFunc;
			}
			set {
				DebugConsoleFunc = value;
			}
		}
		protected void debugConsole(string message) {
			if (DebugConsole != null)
				DebugConsole(message);
		}
		/// <summary>
		/// Loaded guards both overloads, so an element that is already loaded is not parsed again;
		/// the path is BaseDirectory joined with XmlFile.
		/// </summary>
		public void loadXml() {
			if (Loaded == false)
				parseXml(Path.Combine(BaseDirectory, XmlFile));
		}		
		public void loadXml(XmlReader reader) {
			if (Loaded == false)
				parseXml(reader);
		}
		protected virtual bool parseStartElement(XmlReader reader) {
			writeConsole(string.Format("開始タグ : {0} (深さ : {1})", reader.LocalName, reader.Depth));
			if (reader.HasAttributes) {
				for (int i = 0; i < reader.AttributeCount; i++) {
					reader.MoveToAttribute(i);
					writeConsole(string.Format("{0} = {1} ", reader.Name, reader.Value));
				}
				reader.MoveToElement();
			}
			return true;
		}
		protected virtual bool parseEndElement(XmlReader reader) {
			writeConsole("終了タグ : " + reader.LocalName);
			return true;
		}
		protected virtual bool parseText(XmlReader reader) {
			writeConsole("テキスト: " + reader.Value);
			return true;
		}
		/// <summary>
		/// Node types other than start elements, end elements and text, such as the XML declaration
		/// or CDATA, return true and are skipped.
		/// </summary>
		protected virtual bool parseElement(XmlReader reader) {
			switch (reader.NodeType) {
			case XmlNodeType.Element:
				return parseStartElement(reader);
			case XmlNodeType.EndElement:
				return parseEndElement(reader);
			case XmlNodeType.Text:
				return parseText(reader);
			default:
				return true;
			}
		}
		/// <summary>
		/// Reads until the document ends or a handler returns false.
		/// </summary>
		protected void parseXml(XmlReader reader) {
			while (reader.Read()) {
				if (parseElement(reader) == false)
					break;
			}
		}
		/// <summary>
		/// On a start tag it throws if the element is already open, applies the AcceptEmpty rule,
		/// sets inState only for a non-empty tag, and returns whether the tag is self-closing. On
		/// an end tag it throws if the element is not open or its rule is Must; otherwise it clears
		/// inState and returns false. For example, with Allow, &lt;Sheets/&gt; returns true and
		/// leaves inState false.
		/// </summary>
		protected bool checkInState(XmlNodeType node, AcceptEmpty allow, XmlReader reader, ref bool inState) {
			switch (node) {
			case XmlNodeType.Element:
				if (inState == true)
					throw new SHPenException(SHPenException.Errors.Xml);
				switch (allow) {
				case AcceptEmpty.Allow:
					if (reader.IsEmptyElement == false)
						inState = true;
					break;
				case AcceptEmpty.Must:
					if (reader.IsEmptyElement == false)
						throw new SHPenException(SHPenException.Errors.Xml);
					break;
				case AcceptEmpty.Deny:
					if (reader.IsEmptyElement == false)
						inState = true;
					else
						throw new SHPenException(SHPenException.Errors.Xml);
					break;
				}
				return reader.IsEmptyElement;
			case XmlNodeType.EndElement:
				if (inState == false)
					throw new SHPenException(SHPenException.Errors.Xml);
				switch (allow) {
				case AcceptEmpty.Must:
					throw new SHPenException(SHPenException.Errors.Xml);
				case AcceptEmpty.Allow:
				case AcceptEmpty.Deny:
					inState = false;
					break;
				}
				break;
			}
			return false;
		}
		void parseXml(string xmlFile) {
			if (File.Exists(xmlFile) == false)
				throw new SHPenException(SHPenException.Errors.FileNotFound);
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ConformanceLevel = ConformanceLevel.Document;
			settings.IgnoreWhitespace = true;
			settings.IgnoreComments = true;
			using (StreamReader streamReader = new StreamReader(xmlFile)) {
				using (XmlReader reader = XmlReader.Create(streamReader)) {
					parseXml(reader);
				}
			}
		}


		/// <summary>
		/// Walks up Parent until it reaches a Workspace and gives null at a root that is not one;
		/// Sheet below does the same for Sheet.
		/// </summary>
		public Workspace Workspace { get { return this is Workspace ? (Workspace)this : Parent == null ? null : Parent is Workspace ? (Workspace)Parent : Parent.Workspace; } }
		public Sheet Sheet { get { return this is Sheet ? (Sheet)this : Parent == null ? null : Parent is Sheet ? (Sheet)Parent : Parent.Sheet; } }
		/// <summary>
		/// Expects six hex digits as B, G, R pairs, the order DrawElement.GetColorString writes, or
		/// "NONE". For example, "FF8000" gives R 0, G 128, B 255. With alpha set, the alpha byte is
		/// 128 instead of 255.
		/// </summary>
		protected Color? ParseColor(string color, bool alpha = false) {
			Color? result = null;
			if (string.IsNullOrEmpty(color) == false && color.Length == 6) {
				byte a = (byte)(alpha ? 128 : 255);
				byte b = byte.Parse(color.Substring(0, 2), NumberStyles.HexNumber);
				byte g = byte.Parse(color.Substring(2, 2), NumberStyles.HexNumber);
				byte r = byte.Parse(color.Substring(4, 2), NumberStyles.HexNumber);
				result = Color.FromArgb(a, r, g, b);
			} else if (color.Equals("NONE", StringComparison.CurrentCultureIgnoreCase) == true)
				result = null;
			else
				throw new SHPenException(SHPenException.Errors.Xml);
			return result;
		}
	};
}
