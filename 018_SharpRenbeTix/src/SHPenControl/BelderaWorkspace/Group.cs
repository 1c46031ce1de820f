/*
 * Reads and writes a Group XML element, which has the same placement attributes as any sheet
 * element and lists its members as child Object or Group elements whose text is an id. Parsing is
 * driven by callbacks from the shared loader. parseStartElement and parseEndElement accept only
 * depth 0 (the Group itself) and depth 1 (child references). They keep flags of which child
 * element is open, and parseText uses those flags to decide whether an id becomes an object key or
 * a group key. Children keeps file order, and WriteElements emits the keys back in that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenControl.BelderaWorkspace.DrawItem;

namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace
{
    /// <summary>
    /// グループ（Group 要素）。位置・倍率・回転は SheetElement と同じ属性で、子は
    /// &lt;Object&gt;id&lt;/Object&gt; と &lt;Group&gt;id&lt;/Group&gt; で並ぶ。
    /// </summary>
    [DataContract(Namespace = "")]
    [KnownType(typeof(Group))]
    internal class Group : SheetElement
    {
        /// <summary>
        /// The enum names double as element names, and parsing rejects any element whose local name
        /// is not one of them.
        /// </summary>
        enum AcceptNodes { Group, Object }
        enum GroupAttributes { id, x, y, rotation, width, height, magnification_x, magnification_y, reverse }

        /// <summary>
        /// Required in the data contract because a group is identified only by this id; Id always
        /// reads 0.
        /// </summary>
        [DataMember(IsRequired = true)]
        public override int GroupId { get; set; }

        /// <summary>グループ自身の ID は GroupId。オブジェクトとしての ID は持たない。</summary>
        public override int Id { get { return 0; } set { } }

        /// <summary>子要素のキー（ファイル上の順）</summary>
        [DataMember(IsRequired = true)]
        public List<ElementKey> Children { get; private set; }

        /// <summary>
        /// Flags set and cleared through checkInState as elements open and close. parseText reads
        /// the two child flags.
        /// </summary>
        bool inGroup;
        bool inChildObject;
        bool inChildGroup;

        public Group()
        {
            Children = new List<ElementKey>();
            // Both stretch factors start at 100 before any attributes are parsed.
            StretchX = 100;
            StretchY = 100;
        }

        public static Group Create(XmlReader reader, IWorkspaceElements parent, FindWorkSpaceElement onFind = null, LoadWorkSpaceElement onLoad = null, LoadXmlComplete onComplete = null)
        {
            return DrawElement.Load(new Group(), reader, parent, onFind, onLoad, onComplete);
        }

        public static void WriteElements(XmlWriter writer, Group group)
        {
            try
            {
                // The element is opened directly here rather than through WriteStart, and only the
                // id and placement attributes are written.
                writer.WriteStartElement(AcceptNodes.Group.ToString());
                writer.WriteAttributeString(GroupAttributes.id.ToString(), group.GroupId.ToString(CultureInfo.InvariantCulture));
                DrawElement.WritePlacement(writer, group);
                foreach (var child in group.Children)
                {
                    // A nonzero ObjectId is written as an Object reference; anything else becomes
                    // a Group reference with GroupId.
                    if (child.ObjectId != 0)
                        writer.WriteElementString(AcceptNodes.Object.ToString(), child.ObjectId.ToString(CultureInfo.InvariantCulture));
                    else
                        writer.WriteElementString(AcceptNodes.Group.ToString(), child.GroupId.ToString(CultureInfo.InvariantCulture));
                }
                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw SHPenException.Get(ex);
            }
        }

        protected override bool parseStartElement(XmlReader reader)
        {
            AcceptNodes node;
            if (!Enum.TryParse(reader.LocalName, out node))
                throw new SHPenException(SHPenException.Errors.Xml);
            // Depth is relative to the Group element. Anything nested below the child references
            // is malformed.
            switch (reader.Depth)
            {
                case 0:
                    if (node != AcceptNodes.Group)
                        throw new SHPenException(SHPenException.Errors.Xml);
                    Loaded = checkInState(reader.NodeType, AcceptEmpty.Deny, reader, ref inGroup);
                    // The id is required. A missing attribute makes int.Parse throw rather than
                    // produce a default.
                    GroupId = int.Parse(reader.GetAttribute(GroupAttributes.id.ToString()), CultureInfo.InvariantCulture);
                    parseStartElementInner(reader);
                    // Reported once the attributes are parsed but before any child ids are read,
                    // so at this point Children is still empty.
                    onFindItem(this);
                    break;
                case 1:
                    checkInChild(reader, node);
                    break;
                default:
                    throw new SHPenException(SHPenException.Errors.Xml);
            }
            return !Loaded;
        }

        protected override bool parseEndElement(XmlReader reader)
        {
            AcceptNodes node;
            if (!Enum.TryParse(reader.LocalName, out node))
                throw new SHPenException(SHPenException.Errors.Xml);
            switch (reader.Depth)
            {
                case 0:
                    checkInState(reader.NodeType, AcceptEmpty.Deny, reader, ref inGroup);
                    // Loaded becomes true only at the closing tag of the Group itself. The false
                    // return tells the loader to stop reading.
                    Loaded = true;
                    // At this point every child key has been collected, unlike at onFindItem.
                    onLoadItem(this);
                    break;
                case 1:
                    checkInChild(reader, node);
                    break;
                default:
                    throw new SHPenException(SHPenException.Errors.Xml);
            }
            return !Loaded;
        }

        /// <summary>子の &lt;Object&gt; / &lt;Group&gt; の開始・終了を記録する。</summary>
        void checkInChild(XmlReader reader, AcceptNodes node)
        {
            if (node == AcceptNodes.Object)
                checkInState(reader.NodeType, AcceptEmpty.Deny, reader, ref inChildObject);
            else
                checkInState(reader.NodeType, AcceptEmpty.Deny, reader, ref inChildGroup);
        }

        protected override bool parseText(XmlReader reader)
        {
            // Surrounding newlines, spaces and tabs are trimmed so indented ids parse. Non-numeric
            // text makes int.Parse throw.
            int id = int.Parse(reader.Value.Trim('\n', ' ', '\t', '\r'), CultureInfo.InvariantCulture);
            if (inChildObject)
                Children.Add(new ElementKey(id, 0));
            else if (inChildGroup)
                Children.Add(new ElementKey(0, id));
            else
                throw new SHPenException(SHPenException.Errors.Xml);
            return true;
        }

        /// <summary>グループ自体は描画しない（子が描画される）。</summary>
        public override FrameworkElement CreateShape()
        {
            // An empty Canvas only reserves the group's size; nothing is drawn for the group
            // itself.
            return new System.Windows.Controls.Canvas() { Width = Width, Height = Height };
        }

        public override Drawing CreateDrawing()
        {
            return new DrawingGroup() { Transform = RenderTransform };
        }
    }
}
