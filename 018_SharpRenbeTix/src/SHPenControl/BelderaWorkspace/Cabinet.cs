/*
 * Reads the index of an expanded folder: a Cabinet root holding one TopLevel element that names
 * the workspace file, which is then loaded into topLevel. Create sets the folder and index file
 * name, sets the callbacks, runs loadXml and insists that a workspace was found. While parsing,
 * the flags inCabinet and inTopLevel are updated through checkInState to track nesting. The
 * workspace is created as soon as the TopLevel start tag is seen, and the Cabinet end tag marks
 * the whole load as finished, firing the load callback and then the completion callback.
 * WriteElements emits the fixed index that points at the workspace file.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace
{
    /// <summary>
    /// 展開した SWS の索引（index.xml）。最上位の要素（Workspace）のファイルを指す:
    /// &lt;Cabinet&gt;&lt;TopLevel type="Workspace" file="wspace.xml"/&gt;&lt;/Cabinet&gt;
    /// </summary>
    [DataContract(Namespace = "")]
    [KnownType(typeof(Cabinet))]
    internal class Cabinet : WorkspaceElement
    {
        public const string NameIndexXml = "index.xml";

        enum AcceptNodes { Cabinet, TopLevel }
        enum CabinetAttributes { type, file }

        /// <summary>最上位の要素（Workspace）</summary>
        [DataMember(IsRequired = true)]
        public IWorkspaceElements topLevel;

        /// <summary>
        /// Nesting flags updated by checkInState; inCabinet must be set before a TopLevel element
        /// is accepted.
        /// </summary>
        bool inCabinet;
        bool inTopLevel;

        /// <summary>
        /// 展開フォルダの index.xml を読み、そこが指す Workspace とシートを読み込む。
        /// </summary>
        public static Cabinet Create(string expandedPath, FindWorkSpaceElement onFind = null, LoadWorkSpaceElement onLoad = null, LoadXmlComplete onComplete = null)
        {
            var cabinet = new Cabinet();
            cabinet.BaseDirectory = expandedPath;
            cabinet.XmlFile = NameIndexXml;
            cabinet.OnFindItem = onFind;
            cabinet.OnLoadItem = onLoad;
            cabinet.OnLoadComplete = onComplete;
            cabinet.loadXml();
            // An index with no TopLevel element leaves topLevel null, and that is reported as an
            // XML error.
            if (cabinet.topLevel == null)
                throw new SHPenException(SHPenException.Errors.Xml);
            return cabinet;
        }

        public static void WriteElements(XmlWriter writer, Cabinet cabinet)
        {
            writer.WriteStartElement(AcceptNodes.Cabinet.ToString());
            writer.WriteStartElement(AcceptNodes.TopLevel.ToString());
            // type is the class name "Workspace" and file is always NameWorkspaceXml, the same
            // defaults parseStartElement accepts.
            writer.WriteAttributeString(CabinetAttributes.type.ToString(), typeof(Workspace).Name);
            writer.WriteAttributeString(CabinetAttributes.file.ToString(), Workspace.NameWorkspaceXml);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        protected override bool parseStartElement(XmlReader reader)
        {
            AcceptNodes node;
            // Any element name other than Cabinet or TopLevel is rejected before its depth is
            // looked at.
            if (!Enum.TryParse(reader.LocalName, out node))
                throw new SHPenException(SHPenException.Errors.Xml);
            switch (reader.Depth)
            {
                case 0:
                    if (node != AcceptNodes.Cabinet)
                        throw new SHPenException(SHPenException.Errors.Xml);
                    // The root is checked with AcceptEmpty.Deny and TopLevel with
                    // AcceptEmpty.Must, matching the form <Cabinet><TopLevel .../></Cabinet>.
                    checkInState(reader.NodeType, AcceptEmpty.Deny, reader, ref inCabinet);
                    onFindItem(this);
                    break;
                case 1:
                    if (node != AcceptNodes.TopLevel || !inCabinet)
                        throw new SHPenException(SHPenException.Errors.Xml);
                    checkInState(reader.NodeType, AcceptEmpty.Must, reader, ref inTopLevel);
                    string type = reader.GetAttribute(CabinetAttributes.type.ToString());
                    // A missing type is accepted; any value other than "Workspace" is an error.
                    if (type != null && type != typeof(Workspace).Name)
                        throw new SHPenException(SHPenException.Errors.Xml);
                    // A missing file falls back to the workspace default; a name with a directory
                    // part, such as "sub/wspace.xml" or "../x.xml", differs from its GetFileName
                    // result and is rejected.
                    string file = reader.GetAttribute(CabinetAttributes.file.ToString()) ?? Workspace.NameWorkspaceXml;
                    if (System.IO.Path.GetFileName(file) != file)
                        throw new SHPenException(SHPenException.Errors.Xml);
                    // The workspace loads during this parse with the same find/load callbacks but
                    // no completion callback, so completion is signalled only by the Cabinet end
                    // tag.
                    topLevel = Workspace.Create(file, this, OnFindItem, OnLoadItem, null);
                    break;
                default:
                    throw new SHPenException(SHPenException.Errors.Xml);
            }
            return !Loaded;
        }

        protected override bool parseEndElement(XmlReader reader)
        {
            // Only the root's end tag is accepted here.
            if (reader.Depth != 0)
                throw new SHPenException(SHPenException.Errors.Xml);
            checkInState(reader.NodeType, AcceptEmpty.Deny, reader, ref inCabinet);
            // Loaded is set first, then the load callback, then the completion callback, so
            // listeners see the cabinet as loaded when completion fires.
            Loaded = true;
            onLoadItem(this);
            onLoadComplete();
            return false;
        }
    }
}
