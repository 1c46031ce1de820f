/*
 * Loads a sheet of the workspace from XML and writes it back out. Create sets up a new instance
 * and calls loadXml, after which the parseStartElement, parseEndElement and parseText overrides
 * handle each node. These overrides track their position with the in* flags and the reader depth:
 * 0 is the Sheet, 1 a section, 2 an entry. Each Background, Object and Group subtree is handed to
 * its own type's Create through ReadSubtree, and the results fill backGround, Objects, Groups and
 * drawOrder. Reading stops once the closing Sheet sets Loaded, and toElement maps a drawOrder key
 * back to its object or group. WriteElements emits either a short Sheet entry per sheet or one
 * complete sheet with its properties, objects and groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Sharp.RenbeTix.ElnoVo;
using System.IO;
using System.Xml;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenControl.BelderaWorkspace.DrawItem;

namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace
{
    /// <summary>
    /// シートを扱います。
    /// </summary>
    [KnownType(typeof(Sheet))]
    [DataContract(Namespace = "")]
    internal class Sheet : WorkspaceElement
    {
        /// <summary>
        /// シートの版情報
        /// </summary>
        [DataMember(IsRequired = true)]
        public string Version { get; set; }

        /// <summary>
        /// シートのプレビュー。Base64文字列から作成された画像を保持する
        /// </summary>
        [DataMember(IsRequired = true)]
        public string Preview { get; set; }

        /// <summary>
        /// シートのｘサイズ
        /// </summary>
        [DataMember(IsRequired = true)]
        public int sizeX;
        /// <summary>
        /// シートのｙサイズ
        /// </summary>
        [DataMember(IsRequired = true)]
        public int sizeY;
        /// <summary>
        /// シートの背景
        /// </summary>
        [DataMember]
        public BackGroundSetting backGround = null;
        /// <summary>
        /// Objects of the sheet, keyed by each element's own Id; parseObjects fills it and
        /// WriteElements writes it in the order Values enumerates. It is initialised here so
        /// writing and toElement work on a sheet that read no Objects section.
        /// </summary>
        [DataMember(IsRequired=true)]
        public Objects Objects = new Objects();
        /// <summary>
        /// Groups are keyed by GroupId, not by Id as objects are; toElement and the Order section
        /// both look groups up by that key.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Groups Groups = new Groups();
        /// <summary>
        /// 描画順を表します
        /// </summary>
        public LinkedList<ElementKey> drawOrder = new LinkedList<ElementKey>();

        /// <summary>
        /// Member names double as XML element names: writing uses ToString and reading uses
        /// Enum.TryParse on LocalName, so renaming a member, spelling included, changes the
        /// accepted format, and any other element name makes parsing throw.
        /// </summary>
        private enum AcceptNodes { Sheet, Properteis, Background, Data, Objects, Object ,Groups, Group, Order };

        /// <summary>
        /// Member names are the attribute names written and read, except Version, which
        /// parseStartElement reads by a literal; matching is case-sensitive, so sizex and sizey
        /// must stay lowercase.
        /// </summary>
        private enum SheetAttributes { Version, sizex, sizey, file, preview}

        #region parse

        /// <summary>
        /// Section flags: each is passed by ref to checkInState when its element starts and again
        /// when it ends, and the depth-1 and depth-2 dispatch reads them to decide which section
        /// the current node belongs to.
        /// </summary>
        private bool inSheet = false;

        private bool inProperteis = false;

        private bool inObjects = false;

        private bool inGroups = false;

        private bool inOrder = false;

        /// <summary>
        /// Set while inside an Object or Group entry of the Order section, so that parseText treats
        /// that entry's text as an id.
        /// </summary>
        private bool inOrderObject = false;

        private bool inOrderGroup = false;

        /// <summary>
        /// Writes a compact Sheet entry per sheet holding the sizes, the XmlFile the sheet loads
        /// from and the Base64 preview, with no Version and no content; a failure at any sheet is
        /// rethrown through SHPenException.Get, and the sheets before it have already gone to the
        /// writer.
        /// </summary>
        public static void WriteElements(XmlWriter writer, List<Sheet> sheets)
        {
            try
            {
                foreach (var sheet in sheets)
                {
                    writer.WriteStartElement(AcceptNodes.Sheet.ToString());
                    writer.WriteAttributeString(SheetAttributes.sizex.ToString(), sheet.sizeX.ToString());
                    writer.WriteAttributeString(SheetAttributes.sizey.ToString(), sheet.sizeY.ToString());
                    writer.WriteAttributeString(SheetAttributes.file.ToString(), sheet.XmlFile);
                    writer.WriteAttributeString(SheetAttributes.preview.ToString(), sheet.Preview);
                    writer.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// Writes one complete sheet: Version and sizes as attributes, then Properteis, Objects and
        /// Groups. No Order section is written, so on reload the draw order follows the order
        /// objects are written here. Unlike the list overload, exceptions pass through unwrapped.
        /// </summary>
        public static void WriteElements(XmlWriter writer, Sheet sheet) 
        {
            writer.WriteStartElement(AcceptNodes.Sheet.ToString());
            writer.WriteAttributeString(SheetAttributes.Version.ToString(), sheet.Version);
            writer.WriteAttributeString(SheetAttributes.sizex.ToString(), sheet.sizeX.ToString());
            writer.WriteAttributeString(SheetAttributes.sizey.ToString(), sheet.sizeY.ToString());

            #region プロパティ書き込み
            writer.WriteStartElement(AcceptNodes.Properteis.ToString());
            // Properteis is written even when empty; only a BackGroundImage background gets a
            // child element, and any other BackGroundSetting is left out.
            if(sheet.backGround != null)
            {
                if(sheet.backGround is BackGroundImage)
                {
                    BackGroundImage.WriteElements(writer, (BackGroundImage)sheet.backGround);
                }
            }
            writer.WriteEndElement();
            #endregion

            #region オブジェクト書き込み
            writer.WriteStartElement(AcceptNodes.Objects.ToString());
            // The first matching type test in this chain decides the writer; an element matching
            // none of the five types is not written.
            foreach (SheetElement element in sheet.Objects.Values)
            {
                if(element is PenItem)
                {
                    PenItem.WriteElements(writer, (PenItem)element);
                }
                else if (element is LineItem)
                {
                    LineItem.WriteElements(writer, (LineItem)element);
                }
                else if (element is TextItem)
                {
                    TextItem.WriteElements(writer, (TextItem)element);
                }
                else if (element is ImageItem)
                {
                    ImageItem.WriteElements(writer, (ImageItem)element);
                }
                else if (element is DrawingItem)
                {
                    DrawingItem.WriteElements(writer, (DrawingItem)element);
                }
            }
            writer.WriteEndElement();
            #endregion

            #region グループ書き込み
            writer.WriteStartElement(AcceptNodes.Groups.ToString());
            // Groups are written after all objects, each through Group.WriteElements.
            foreach (Group group in sheet.Groups.Values)
            {
                Group.WriteElements(writer,group);
            }
            writer.WriteEndElement();
            #endregion

            // Closes the Sheet element opened at the start; each section above closes its own
            // element first, so the sections nest inside Sheet.
            writer.WriteEndElement();

        }
        #endregion

        /// <summary>
        /// シート新規作成処理
        /// </summary>
        /// <param name="xmlFile">ファイル名</param>
        /// <param name="parent">親オブジェクト</param>
        /// <param name="onFind">見つける</param>
        /// <param name="onLoad">読み込み</param>
        /// <param name="onComplete">読み込み完了</param>
        /// <param name="preview">プレビュー画像Base64文字列</param>
        /// <param name="sizeX">Xサイズ変更用</param>
        /// <param name="sizeY">Yサイズ変更用</param>
        /// <returns>作成したシート</returns>
        public static Sheet Create(string xmlFile, WorkspaceElement parent, string preview = null,int? sizeX = null, int? sizeY = null, FindWorkSpaceElement onFind = null,LoadWorkSpaceElement onLoad = null, LoadXmlComplete onComplete = null)
        {
            // sizeX and sizeY are applied before loadXml; sizes read during loading fill only
            // those still left at zero.
            writeConsole("Sheet読み込み開始");
            Sheet instance = new Sheet();
            instance.Parent = parent;
            instance.Preview = preview;
            // The callbacks are assigned before loadXml because the parse methods pass OnFindItem
            // and OnLoadItem on to every child Create call.
            instance.OnFindItem = onFind;
            instance.OnLoadItem = onLoad;
            instance.OnLoadComplete = onComplete;
            instance.XmlFile = xmlFile;

            if (sizeX.HasValue)
            {
                instance.sizeX = sizeX.Value;
            }
            if(sizeY.HasValue)
            {
                instance.sizeY = sizeY.Value;
            }
            // Loading runs synchronously inside Create; parseEndElement sets Loaded when it meets
            // the closing Sheet element.
            instance.loadXml();
            return instance;
        }

        #region XmlParse
        /// <summary>
        /// Decides per element whether a self-closing form is legal. Sheet and Group must have
        /// content; checkInState enforces this. Properteis may be empty, as WriteElements writes it
        /// for a sheet without an image background.
        /// </summary>
        private static readonly Dictionary<AcceptNodes, AcceptEmpty> acceptEmptyNode
            = new Dictionary<AcceptNodes, AcceptEmpty>
            {
                { AcceptNodes.Sheet , AcceptEmpty.Deny},
                { AcceptNodes.Properteis , AcceptEmpty.Allow},
                { AcceptNodes.Background , AcceptEmpty.Allow},
                { AcceptNodes.Data , AcceptEmpty.Allow},
                { AcceptNodes.Objects , AcceptEmpty.Allow},
                { AcceptNodes.Object , AcceptEmpty.Allow},
                { AcceptNodes.Groups , AcceptEmpty.Allow},
                { AcceptNodes.Group , AcceptEmpty.Deny},
                { AcceptNodes.Order , AcceptEmpty.Allow},
            };

        /// <summary>
        /// 開始を見つけた場合の動作を定義します
        /// </summary>
        /// <param name="reader">リーダー</param>
        /// <returns>探索続行＝true</returns>
        protected override bool parseStartElement(XmlReader reader)
        {
            // Depth 0 is the Sheet root, 1 a section and 2 an entry; a deeper start element
            // throws, because entry subtrees are consumed by the child parsers and Order entries
            // hold only text.
            int depth = reader.Depth;
            AcceptNodes node;
            if (!Enum.TryParse<AcceptNodes>(reader.LocalName, out node))
            {
                // An element whose name is not an AcceptNodes member stops loading with an Xml
                // error.
                throw new SHPenException(SHPenException.Errors.Xml);
            }
            writeConsole(string.Format("{0}{1}検出 深さ={2}", node, reader.IsEmptyElement ? "/" : "", depth));
            switch (depth)
            {
                case 0:
                    if (node == AcceptNodes.Sheet)
                    {
                        checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inSheet);
                        // GetAttribute returns null when the attribute is absent, so Version is
                        // then null.
                        this.Version = reader.GetAttribute("Version");
                        int readSize;
                        // For example, with sizeX 800 passed to Create a file value of 1024 is
                        // ignored; with none passed sizeX is 0 and 1024 is taken. A missing or
                        // non-numeric attribute leaves the size at 0.
                        if (this.sizeX == 0 && int.TryParse(reader.GetAttribute(SheetAttributes.sizex.ToString()), out readSize))
                            this.sizeX = readSize;
                        if (this.sizeY == 0 && int.TryParse(reader.GetAttribute(SheetAttributes.sizey.ToString()), out readSize))
                            this.sizeY = readSize;
                    }
                    else
                        throw new SHPenException(SHPenException.Errors.Xml);
                    break;
                case 1:
                    // Sections are valid only inside an open Sheet; a section while inSheet is
                    // false, or a non-section name at this depth, throws.
                    if (inSheet)
                        switch (node)
                        {
                            case AcceptNodes.Properteis:
                                checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inProperteis);
                                break;
                            case AcceptNodes.Objects:
                                checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inObjects);
                                break;
                            case AcceptNodes.Groups:
                                checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inGroups);
                                break;
                            case AcceptNodes.Order:
                                checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inOrder);
                                break;
                            default:
                                throw new SHPenException(SHPenException.Errors.Xml);
                        }
                    else
                        throw new SHPenException(SHPenException.Errors.Xml);
                    break;
                case 2:
                    // The section flags are tested in this fixed order, so only the first one set
                    // is used; an entry outside every section throws.
                    if (inSheet)
                    {
                        if (inProperteis)
                        {
                            parseProperteis(node, reader);
                        }
                        else if (inObjects)
                        {
                            parseObjects(node, reader);
                        }
                        else if (inGroups)
                        {
                            this.parseGroups(node, reader);
                        }
                        else if(inOrder)
                        {
                            parseOrder(node, reader);
                        }
                        else
                            throw new SHPenException(SHPenException.Errors.Xml);
                    }
                    else
                        throw new SHPenException(SHPenException.Errors.Xml);
                    break;
                default:
                    throw new SHPenException(SHPenException.Errors.Xml);
            }
            // Returns true to keep reading until the closing Sheet sets Loaded.
            return !Loaded;
        }

        /// <summary>
        /// 終了を見つけた場合の動作を定義します
        /// </summary>
        /// <param name="reader">リーダー</param>
        /// <returns>探索続行＝true</returns>
        protected override bool parseEndElement(XmlReader reader)
        {
            int depth = reader.Depth;

            AcceptNodes node;
            if (!Enum.TryParse<AcceptNodes>(reader.LocalName, out node))
            {
                throw new SHPenException(SHPenException.Errors.Xml);
            }
            writeConsole(string.Format("{0}{1}検出 深さ={2}", "/" + node, "", depth));
            switch (depth)
            {
                case 0:
                    if (node == AcceptNodes.Sheet)
                    {
                        checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inSheet);
                        // Setting Loaded makes the return below stop the scan, and onLoadItem is
                        // then called with the finished sheet.
                        Loaded = true;
                        onLoadItem(this);
                    }
                    else
                        throw new SHPenException(SHPenException.Errors.Xml);

                    break;
                case 1:
                    if (inSheet)
                        switch (node)
                        {
                            case AcceptNodes.Properteis:
                                checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inProperteis);
                                break;
                            case AcceptNodes.Objects:
                                checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inObjects);
                                break;
                            case AcceptNodes.Groups:
                                checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inGroups);
                                break;
                            case AcceptNodes.Order:
                                checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inOrder);
                                break;
                            default:
                                throw new SHPenException(SHPenException.Errors.Xml);
                        }
                    else
                        throw new SHPenException(SHPenException.Errors.Xml);
                    break;
                // End tags reach the same section parsers. The first three act only on Element
                // nodes, so their end tags fall through, while parseOrder passes the end tag to
                // checkInState with the Order entry flag.
                case 2:
                    if (inSheet)
                    {
                        if (inProperteis)
                        {
                            parseProperteis(node, reader);
                        }
                        else if (inObjects)
                        {
                            parseObjects(node, reader);
                        }
                        else if (inGroups)
                        {
                            parseGroups(node, reader);
                        }
                        else if(inOrder)
                        {
                            parseOrder(node, reader);
                        }
                        else
                            throw new SHPenException(SHPenException.Errors.Xml);
                    }
                    else
                        throw new SHPenException(SHPenException.Errors.Xml);
                    break;
                default:
                    throw new SHPenException(SHPenException.Errors.Xml);
            }
            return !Loaded;
        }

        /// <summary>
        /// テキスト部を見つけた場合の動作を定義します
        /// </summary>
        /// <param name="reader">リーダー</param>
        /// <returns>探索続行＝true</returns>
        protected override bool parseText(XmlReader reader)
        {
            // Text inside an Order entry is an id: newlines, spaces and tabs around it are
            // trimmed, and int.Parse throws on anything non-numeric. For example, text 12 in
            // Order/Object looks up Objects[12] and appends its Id and GroupId to drawOrder, after
            // the keys parseObjects already added.
            if (inOrderObject)
            {
                int elementId = int.Parse(reader.Value.Trim('\n', ' ', '\t'));
            writeConsole("Order/Object:" + elementId);
                SheetElement element = Objects[elementId];
                drawOrder.AddLast(new ElementKey(element.Id, element.GroupId));
                return true;
            }
            // In an Order Group entry the number is looked up in Groups, which is keyed by
            // GroupId.
            if (inOrderGroup)
            {
                int elementId = int.Parse(reader.Value.Trim('\n', ' ', '\t'));
                writeConsole("Order/Group:" + elementId);
                SheetElement element = Groups[elementId];
                drawOrder.AddLast(new ElementKey(element.Id, element.GroupId));
                return true;
            }
            // Text anywhere else is handled by the base class.
            return base.parseText(reader);
        }

        /// <summary>
        /// プロパティを探索
        /// </summary>
        /// <param name="node">ノード種類</param>
        /// <param name="reader">リーダー</param>
        private void parseProperteis(AcceptNodes node, XmlReader reader)
        {
            switch (node)
            {
                // Only Background is accepted inside Properteis; any other child throws.
                case AcceptNodes.Background:
                    {
                        XmlNodeType nType = reader.NodeType;
                        switch (nType)
                        {
                            case XmlNodeType.Element:
                                {
                                    var type = reader.GetAttribute("type");
                                    // Enum.Parse throws when the type attribute is missing or
                                    // names no BackGroundType member.
                                    BackGroundType bType = (BackGroundType)(Enum.Parse(typeof(BackGroundType), type));
                                    // The subtree reader limits the background's own parser to
                                    // this element, and Skip then moves this reader past it, so
                                    // none of its descendants reach the depth checks here.
                                    XmlReader renderReader = reader.ReadSubtree();
                                    // A later Background replaces an earlier one; only the last
                                    // one read is kept.
                                    backGround = BackGroundSetting.Create(bType, renderReader, this, OnFindItem, OnLoadItem);
                                    reader.Skip();
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                default :
                    throw new SHPenException(SHPenException.Errors.Xml);
            }
        }

        /// <summary>
        /// オブジェクトを探索
        /// </summary>
        /// <param name="node">ノード種類</param>
        /// <param name="reader">リーダー</param>
        private void parseObjects(AcceptNodes node, XmlReader reader)
        {
            switch (node)
            {
                case AcceptNodes.Object:
                    {
                        XmlNodeType nType = reader.NodeType;
                        switch (nType)
                        {
                            case XmlNodeType.Element:
                                {
                                    var type = reader.GetAttribute("type");
                                    // The type attribute selects the SheetElementType passed to
                                    // SheetElement.Create; a missing or unknown value makes
                                    // Enum.Parse throw.
                                    SheetElementType bType = (SheetElementType)(Enum.Parse(typeof(SheetElementType), type));
                                    XmlReader renderReader = reader.ReadSubtree();
                                    SheetElement renderer = SheetElement.Create(bType, renderReader, this, OnFindItem, OnLoadItem);
                                    // Each object is keyed by its own Id and also appended to
                                    // drawOrder with group 0, so file order becomes the initial
                                    // draw order.
                                    Objects.Add(renderer.Id, renderer);
                                    drawOrder.AddLast(new ElementKey(renderer.Id,0));
                                    reader.Skip();
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                default:
                    throw new SHPenException(SHPenException.Errors.Xml);
            }
        }

        /// <summary>
        /// グループを探索
        /// </summary>
        /// <param name="node">ノード種類</param>
        /// <param name="reader">リーダー</param>
        private void parseGroups(AcceptNodes node, XmlReader reader)
        {
            switch (node)
            {
                case AcceptNodes.Group:
                    {
                        XmlNodeType nType = reader.NodeType;
                        switch (nType)
                        {
                            case XmlNodeType.Element:
                                {
                                    XmlReader renderReader = reader.ReadSubtree();
                                    Group group = Group.Create(renderReader, this, OnFindItem, OnLoadItem);
                                    // Groups are keyed by GroupId and, unlike objects, are not
                                    // added to drawOrder here.
                                    Groups.Add(group.GroupId, group);
                                    reader.Skip();
                                    
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                default:
                    throw new SHPenException(SHPenException.Errors.Xml);
            }

        }
        /// <summary>
        /// 描画順を探索
        /// </summary>
        /// <param name="node">ノード種類</param>
        /// <param name="reader">リーダー</param>
        private void parseOrder(AcceptNodes node, XmlReader reader)
        {
            switch (node)
            {
                // Inside Order only Object and Group entries are accepted; their start and end
                // tags go to checkInState with the flag that parseText reads.
                case AcceptNodes.Object:
                    checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inOrderObject);
                    break;
                case AcceptNodes.Group:
                    // acceptEmptyNode has a single Group key, so the rule that a Group must have
                    // content also covers Group entries inside Order.
                    checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inOrderGroup);
                    break;
                default:
                    throw new SHPenException(SHPenException.Errors.Xml);
            }
        }
        #endregion XmlParse

        /// <summary>
        /// Resolves a draw-order key: a nonzero ObjectId selects Objects, otherwise a nonzero
        /// GroupId selects Groups, otherwise the result is null. For example, ObjectId 3 with
        /// GroupId 5 gives Objects[3], ObjectId 0 with GroupId 5 gives Groups[5], and both 0 give
        /// null.
        /// </summary>
        public SheetElement toElement(ElementKey key)
        {
            SheetElement element = null;
            if(key.ObjectId != 0)
            {
                element = Objects[key.ObjectId];
            }
            else if(key.GroupId != 0)
            {
                element = Groups[key.GroupId];
            }
            return element;
        }
    }
}
