/*
 * Stores one freehand pen object as a list of strokes plus colour, thickness and opacity, and
 * moves it between three forms: that list, an Object/Vectors/MoveTo/LineTo XML layout and WPF
 * visuals. WriteElements emits the XML, shifting points from object-local to sheet coordinates by
 * Left and Top. Create builds an instance and passes the reader to loadXml, while the
 * parseStartElement and parseEndElement overrides check each tag against its depth and the in*
 * flags. The Object attributes are read first, so Left and Top are known before any point is
 * converted back, and Loaded is set when the Object closes. CreateShape and CreateDrawing turn the
 * strokes into geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;
using System.Runtime.Serialization;
using System.Globalization;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace.DrawItem
{
    /// <summary>
    /// 筆跡情報
    /// </summary>
    [DataContract(Namespace = "")]
    [KnownType(typeof(PenItem))]
    class PenItem : DrawElement
    {
        #region XMLタグ・属性名enum
        /// <summary>
        /// Tag names accepted inside a pen object; reader.LocalName must parse to one of these or
        /// reading fails with SHPenException, and ToString supplies the names written out.
        /// </summary>
        enum AcceptNodes
        {
            Object,
            Vectors,
            LineTo,
            MoveTo
        }
        /// <summary>
        /// Attribute names of the Object tag; each member name is the exact XML spelling, so
        /// renaming one changes the file format.
        /// </summary>
        enum ObjectAttributes
        {
            id,
            type,
            x,
            y,
            rotation,
            width,
            height,
            magnification_x,
            magnification_y,
            linecolor,
            thickness,
            transparency,
            reverse
        }
        /// <summary>
        /// Vectors carries a single smoothing attribute, which WriteElements always writes as None.
        /// </summary>
        enum VectorsAttributes
        {
            smoothing,
        }
        enum VectorsValues
        {
            None,
        }
        /// <summary>
        /// Coordinates of each MoveTo or LineTo point, held in sheet coordinates in the XML rather
        /// than object-local ones.
        /// </summary>
        enum VectorElementAttributes
        {
            x,
            y,
        }
        #endregion

        /// <summary>
        /// Empty-element policy per tag, handed to checkInState on every opening and closing tag:
        /// Object is Allow, Vectors is Deny, and MoveTo and LineTo are Must.
        /// </summary>
        static readonly Dictionary<AcceptNodes, AcceptEmpty> acceptEmptyNode = new Dictionary<AcceptNodes, AcceptEmpty>()
        {
            { AcceptNodes.Object, AcceptEmpty.Allow},
            { AcceptNodes.Vectors, AcceptEmpty.Deny},
            { AcceptNodes.LineTo, AcceptEmpty.Must},
            { AcceptNodes.MoveTo, AcceptEmpty.Must},
        };

        /// <summary>
        /// Open-tag flags updated by checkInState through ref; the depth 1 and 2 branches test
        /// inObject and inVectors to reject tags that appear outside their parent.
        /// </summary>
        bool inObject;
        bool inVectors;
        bool inLineTo;
        bool inMoveTo;

        #region プロパティ
        /// <summary>
        /// ベクトルラインのリスト
        /// </summary>
        [DataMember(IsRequired = false)]
        public Vectors Vectors { get; set; }
        /// <summary>
        /// フレームカラー
        /// </summary>
        [DataMember(IsRequired = false)]
        public Color? LineColor { get; set; }
        /// <summary>
        /// 筆圧
        /// </summary>
        [DataMember(IsRequired = false)]
        public double Thickness { get; set; }

        /// <summary>
        /// 透明度
        /// </summary>
        [DataMember(IsRequired = false)]
        public double Transparency { get; set; }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PenItem()
        {
            // Starts with an empty stroke list so that writing, parsing and the Create* methods
            // can enumerate or append without a null check.
            Vectors = new DrawItem.Vectors();
        }

        /// <summary>
        /// 出力
        /// </summary>
        /// <param name="writer">出力クラス</param>
        /// <param name="pen">ペン情報</param>
        public static void WriteElements(XmlWriter writer, PenItem pen)
        {
            // Every failure while writing, including First throwing on a stroke with no points, is
            // rethrown through SHPenException.Get.
            try
            {

                writer.WriteStartElement(AcceptNodes.Object.ToString());
                writer.WriteAttributeString(ObjectAttributes.id.ToString(), pen.Id.ToString());
                writer.WriteAttributeString(ObjectAttributes.type.ToString(), "Pen");
                writer.WriteAttributeString(ObjectAttributes.x.ToString(), pen.PosX.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString(ObjectAttributes.y.ToString(), pen.PosY.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString(ObjectAttributes.rotation.ToString(), pen.Rotation.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString(ObjectAttributes.width.ToString(), pen.Width.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString(ObjectAttributes.height.ToString(), pen.Height.ToString(CultureInfo.InvariantCulture));
                // Stretch values get a percent suffix, e.g. 150 becomes "150%";
                // SheetElement.parseStartElementInner strips it again on read.
                writer.WriteAttributeString(ObjectAttributes.magnification_x.ToString(), pen.StretchX.ToString(CultureInfo.InvariantCulture) + "%");
                writer.WriteAttributeString(ObjectAttributes.magnification_y.ToString(), pen.StretchY.ToString(CultureInfo.InvariantCulture) + "%");
                writer.WriteAttributeString(ObjectAttributes.linecolor.ToString(), DrawElement.GetColorString(pen.LineColor));
                writer.WriteAttributeString(ObjectAttributes.thickness.ToString(), pen.Thickness.ToString());
                // reverse is written as False for every pen object, whatever Reverse holds.
                writer.WriteAttributeString(ObjectAttributes.reverse.ToString(), "False");
                // Worked mapping: Transparency 1 writes "0", and 0.5 or any other value writes
                // "1", which the SWS branch of parseStartElementInner reads back as 0.5.
                var transparent = pen.Transparency == 1 ? "0" : "1";//SWSはチェックONで透過OFF（不透明にしない）
                writer.WriteAttributeString(ObjectAttributes.transparency.ToString(), transparent);
                writer.WriteStartElement(AcceptNodes.Vectors.ToString());
                writer.WriteAttributeString(VectorsAttributes.smoothing.ToString(), VectorsValues.None.ToString());
                // Each stroke becomes one MoveTo at its first point followed by one LineTo per
                // point; adding Left and Top converts local points to sheet coordinates, e.g. Left
                // 80 and x 5 give 85.
                foreach (var v in pen.Vectors)
                {
                    writer.WriteStartElement(AcceptNodes.MoveTo.ToString());
                    var first = v.StrokeElement.First();
                    writer.WriteAttributeString(VectorElementAttributes.x.ToString(), (first.X + pen.Left).ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString(VectorElementAttributes.y.ToString(), (first.Y + pen.Top).ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                    foreach (var p in v.StrokeElement)
                    {
                        // 一つのベクトルラインには、複数のLineToが含まれる
                        writer.WriteStartElement(AcceptNodes.LineTo.ToString());
                        writer.WriteAttributeString(VectorElementAttributes.x.ToString(), (p.X + pen.Left).ToString(CultureInfo.InvariantCulture));
                        writer.WriteAttributeString(VectorElementAttributes.y.ToString(), (p.Y + pen.Top).ToString(CultureInfo.InvariantCulture));
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();//Vectors
                writer.WriteEndElement();//Object
            }
            catch (Exception ex)
            {
                throw SHPenException.Get(ex);
            }
        }
        /// <summary>
        /// Chooses how parseStartElementInner reads transparency; Create sets it from fromSWS, and
        /// SheetElement.Create always passes true.
        /// </summary>
        bool isReadFromSWS = true;

        /// <summary>
        /// XMLリストの読み込み
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="parent">親要素としてWorkspaceのインスタンス</param>
        /// <param name="fromSWS">SWS形式からの読込み時はTrue。SWP形式のXML読込時はfalse。</param>
        /// <param name="onFind">発見時のイベント</param>
        /// <param name="onLoad">読込み時のイベント</param>
        /// <param name="onComplete">リスト読込み完了後イベント</param>
        /// <returns></returns>
        public static new SheetElement Create(XmlReader reader, IWorkspaceElements parent, bool fromSWS = true, FindWorkSpaceElement onFind = null, LoadWorkSpaceElement onLoad = null, LoadXmlComplete onComplete = null)
        {
            // The SWS flag, parent and callbacks are set before loadXml, so they are in place when
            // the first tag is parsed and onFindItem fires.
            var obj = new PenItem() { isReadFromSWS = fromSWS, Parent = parent, OnFindItem = onFind, OnLoadItem = onLoad, OnLoadComplete = onComplete };
            obj.loadXml(reader);
            return obj;
        }

        /// <summary>
        /// タグ開始要素とタグ内属性を解析（オーバーライド）
        /// </summary>
        /// <param name="reader">XML読込みインスタンス</param>
        /// <returns>true=解析継続   false=これ以上解析しない</returns>
        protected override bool parseStartElement(XmlReader reader)
        {
            // インスタンス属性以外（タグ名や属性名、属性値）はローカル変数に保持する
            int depth = reader.Depth;
            AcceptNodes node;
            // Any tag name outside AcceptNodes ends reading with an Xml error before the depth is
            // even looked at.
            if (!Enum.TryParse(reader.LocalName, out node))
            {
                throw new SHPenException(SHPenException.Errors.Xml);
            }
            writeConsole(node.ToString() + (reader.IsEmptyElement ? "/" : "") + "検出 深さ=" + depth);
            switch (depth)
            {
                // Depth 0 must be the Object tag; its attributes are read here, before any child,
                // because MoveTo and LineTo need Left and Top, which come from PosX, PosY, Width
                // and Height.
                case 0:
                    if (node == AcceptNodes.Object)
                    {
                        // Loaded takes checkInState's result; when it is already true at the
                        // opening tag, onLoadItem fires here and the !Loaded return value tells
                        // the caller to stop.
                        Loaded = checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inObject);
                        parseStartElementInner(reader);
                        // onFindItem runs after the attributes are parsed, so a handler sees
                        // position, size, colour and opacity but no strokes yet.
                        onFindItem(this);

                        if (Loaded)
                        {
                            onLoadItem(this);
                        }
                    }
                    else
                    {
                        throw new SHPenException(SHPenException.Errors.Xml);
                    }
                    break;

                // Depth 1 accepts only Vectors, and only while an Object is open.
                case 1:

                    if (inObject)
                    {
                        if (node == AcceptNodes.Vectors)
                        {
                            checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inVectors);
                        }
                        else
                        {
                            throw new SHPenException(SHPenException.Errors.Xml);
                        }
                    }
                    else
                    {
                        throw new SHPenException(SHPenException.Errors.Xml);
                    }
                    break;

                // Depth 2 accepts only MoveTo or LineTo, and only while both Object and Vectors
                // are open.
                case 2:

                    if (inObject)
                    {
                        if (inVectors)
                        {
                            if (node == AcceptNodes.LineTo)
                            {
                                checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inLineTo);
                                double x = double.Parse(reader.GetAttribute("x"), CultureInfo.InvariantCulture);
                                double y = double.Parse(reader.GetAttribute("y"), CultureInfo.InvariantCulture);
                                // Points are stored object-local: with PosX 100 and Width 40, Left
                                // is 80, so an x of 85 is kept as 5.
                                x -= this.Left;
                                y -= this.Top;
                                writeConsole(node.ToString() + "(" + x.ToString() + "," + y.ToString() + ")");
                                #region SWPのMoveToとLineToの性質上、1つのベクトルラインにLineToが複数含まれることがあるので対策
                                // A LineTo with no stroke yet starts one; otherwise it extends the
                                // last stroke, whichever MoveTo began it.
                                if (this.Vectors.Count == 0)
                                {
                                    var points = new StylusPointCollection();
                                    points.Add(new StylusPoint(x, y));
                                    var v2 = new VectorsElement(points);
                                    this.Vectors.Add(v2);
                                }
                                else
                                {
                                    var v = this.Vectors[this.Vectors.Count - 1];
                                    v.StrokeElement.Add(new StylusPoint(x, y));
                                }
                                #endregion

                            }
                            else if (node == AcceptNodes.MoveTo)
                            {
                                checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inLineTo);
                                double x = double.Parse(reader.GetAttribute("x"), CultureInfo.InvariantCulture);
                                double y = double.Parse(reader.GetAttribute("y"), CultureInfo.InvariantCulture);
                                x -= this.Left;
                                y -= this.Top;
                                writeConsole(node.ToString() + "(" + x.ToString() + "," + y.ToString() + ")");
                                // Each MoveTo opens a new stroke holding just its own point, and
                                // the following LineTo tags append to it.
                                var points = new StylusPointCollection();
                                points.Add(new StylusPoint(x, y));
                                var v = new VectorsElement(points);
                                this.Vectors.Add(v);
                            }
                            else
                            {
                                throw new SHPenException(SHPenException.Errors.Xml);
                            }
                        }
                        else
                        {
                            throw new SHPenException(SHPenException.Errors.Xml);
                        }
                    }
                    else
                    {
                        throw new SHPenException(SHPenException.Errors.Xml);
                    }
                    break;

                default:
                    throw new SHPenException(SHPenException.Errors.Xml);
            }
            // true keeps the read loop going; it turns false once Loaded is set.
            return !Loaded;
        }

        /// <summary>ペンオブジェクトのクローズロジック</summary>
        protected override bool parseEndElement(XmlReader reader)
        {
            int depth = reader.Depth;
            AcceptNodes node;
            if (!Enum.TryParse(reader.LocalName, out node))
            {
                throw new SHPenException(SHPenException.Errors.Xml);
            }
            writeConsole("/" + node.ToString() + "検出 深さ=" + depth);
            switch (depth)
            {
                // Closing Object marks the pen as loaded and raises onLoadItem; the false returned
                // below ends parsing of this object.
                case 0:
                    if (node == AcceptNodes.Object)
                    {
                        checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inObject);
                        Loaded = true;
                        onLoadItem(this);
                    }
                    else
                    {
                        throw new SHPenException(SHPenException.Errors.Xml);
                    }
                    break;

                // Closing tags at depth 1 and 2 go through the same parent and name checks as the
                // opening ones and only update the open-tag flags.
                case 1:

                    if (inObject)
                    {
                        if (node == AcceptNodes.Vectors)
                        {
                            checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inVectors);
                        }
                        else
                        {
                            throw new SHPenException(SHPenException.Errors.Xml);
                        }
                    }
                    else
                    {
                        throw new SHPenException(SHPenException.Errors.Xml);
                    }
                    break;

                case 2:

                    if (inObject)
                    {
                        if (inVectors)
                        {
                            if (node == AcceptNodes.LineTo)
                            {
                                checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inLineTo);
                            }
                            else if (node == AcceptNodes.MoveTo)
                            {
                                checkInState(reader.NodeType, acceptEmptyNode[node], reader, ref inMoveTo);
                            }
                            else
                            {
                                throw new SHPenException(SHPenException.Errors.Xml);
                            }
                        }
                        else
                        {
                            throw new SHPenException(SHPenException.Errors.Xml);
                        }
                    }
                    else
                    {
                        throw new SHPenException(SHPenException.Errors.Xml);
                    }
                    break;

                default:
                    throw new SHPenException(SHPenException.Errors.Xml);
            }
            return !Loaded;
        }

        /// <summary>
        /// Reads the pen-only attributes, then the shared ones in the base. In SWS mode, any
        /// transparency above 0 gives opacity 0.5 and 0 gives 1. Otherwise the value is a
        /// percentage, e.g. 30 gives (100 - 30) / 100 = 0.7. A missing attribute makes the parse
        /// throw.
        /// </summary>
        protected override void parseStartElementInner(XmlReader reader)
        {
            Transparency = isReadFromSWS ? (int.Parse(reader.GetAttribute("transparency")) > 0 ? 0.5 : 1) : //SWSはチェックONで透過OFF(ペンが消えてしまうので、仕方ない)
                (100.0 - double.Parse(reader.GetAttribute("transparency"), CultureInfo.InvariantCulture)) / 100.0;
            Thickness = int.Parse(reader.GetAttribute("thickness"));
            LineColor = DrawElement.ParseColor(reader.GetAttribute("linecolor"), false);
            base.parseStartElementInner(reader);
        }

        /// <summary>
        /// Builds a Path whose geometry joins every stroke's ink geometry; brush, opacity and
        /// thickness come from the properties, and Width and Height size the path. No transform is
        /// set here; SheetElement.SetPos places it.
        /// </summary>
        public override FrameworkElement CreateShape()
        {
            var path = new System.Windows.Shapes.Path();

            if (LineColor != null)
                path.Stroke = new SolidColorBrush((Color)LineColor); //outlinecolor
            else
                path.Stroke = null;
            path.Opacity = Transparency;
            path.StrokeThickness = Thickness;

            GeometryGroup gg = new GeometryGroup();
            foreach (var v in Vectors)
            {
                StrokeElement vec = v.StrokeElement;
                // The ink Stroke, built with default drawing attributes, serves only to compute an
                // outline geometry from the point list.
                System.Windows.Ink.Stroke stroke = new Stroke(vec as StylusPointCollection);
                gg.Children.Add(stroke.GetGeometry());
            }
            path.Data = gg;
            path.Width = Width;
            path.Height = Height;
            return path;
        }

        /// <summary>
        /// XAML変換時Drawing要素
        /// </summary>
        /// <returns>要素</returns>
        public override Drawing CreateDrawing()
        {
            // The geometry sits in a GeometryDrawing inside a DrawingGroup, so that opacity and
            // the RenderTransform from SheetElement apply to the group and move the object-local
            // points to PosX, PosY.
            GeometryDrawing gd = new GeometryDrawing();
            DrawingGroup dg = new DrawingGroup();
            dg.Children.Add(gd);

            GeometryGroup gg = new GeometryGroup();
            gg.FillRule = FillRule.Nonzero;
            foreach (var v in Vectors)
            {
                StrokeElement vec = v.StrokeElement;
                System.Windows.Ink.Stroke stroke = new Stroke(vec as StylusPointCollection);
                gg.Children.Add(stroke.GetGeometry());
            }

            gd.Geometry = gg;
            // As in CreateShape, a null LineColor leaves the stroke without a pen.
            gd.Pen = LineColor != null ? new Pen(new SolidColorBrush((Color)LineColor), Thickness) : null;
            dg.Opacity = Transparency;
            dg.Transform = RenderTransform;
            return dg;
        }
    }
}
