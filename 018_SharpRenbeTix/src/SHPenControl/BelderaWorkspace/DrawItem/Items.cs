/*
 * Reads, writes and renders four sheet drawing items: straight lines, outlined and filled shapes,
 * image files and text. Each class follows the same pattern. A static Create hands a fresh
 * instance to the shared Load routine, which calls the overridden parseStartElementInner (and, for
 * text, parseText) to fill the properties from attributes. WriteElements emits the same attribute
 * names back so a saved item can be read again. CreateShape builds a WPF element for on-screen
 * display. CreateDrawing builds a Drawing that carries its own RenderTransform, so it can be
 * composed without a host element.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace.DrawItem
{
    /// <summary>直線（Object type="Line"）。両端の形と線種を持つ。</summary>
    [DataContract(Namespace = "")]
    class LineItem : DrawElement
    {
        /// <summary>
        /// When null, CreateShape draws the line with no stroke, while CreateDrawing falls back to
        /// black.
        /// </summary>
        [DataMember] public Color? LineColor { get; set; }
        [DataMember] public double Thickness { get; set; }
        [DataMember] public bool Transparency { get; set; }
        [DataMember] public DrawingPointStyle Start { get; set; }
        [DataMember] public DrawingPointStyle End { get; set; }
        [DataMember] public DrawingLineStyle LineStyle { get; set; }

        /// <summary>線種の破線パターン</summary>
        public List<double> Middle { get { return DrawingLineStyles.Get((int)LineStyle); } }

        /// <summary>
        /// Only the empty instance is type-specific; element scanning, callbacks and completion are
        /// left to the shared Load routine.
        /// </summary>
        public static SheetElement Create(XmlReader reader, IWorkspaceElements parent, FindWorkSpaceElement onFind = null, LoadWorkSpaceElement onLoad = null, LoadXmlComplete onComplete = null)
        {
            return Load(new LineItem(), reader, parent, onFind, onLoad, onComplete);
        }

        public static void WriteElements(XmlWriter writer, LineItem line)
        {
            try
            {
                // WriteStart is given the element type name. The type-specific attributes below
                // are added after it and before the element is closed.
                WriteStart(writer, line, "Line");
                writer.WriteAttributeString("linecolor", GetColorString(line.LineColor));
                // Invariant culture keeps the decimal point as "." whatever the user's locale, so
                // 1.5 is written as "1.5" and parses back the same on any machine.
                writer.WriteAttributeString("thickness", line.Thickness.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("transparency", line.Transparency ? "1" : "0");
                writer.WriteAttributeString("start", line.Start.ToString());
                // The attribute is named "middle" but holds the LineStyle enum name. It is read
                // back by ParseEnum, which falls back to Solid.
                writer.WriteAttributeString("middle", line.LineStyle.ToString());
                writer.WriteAttributeString("end", line.End.ToString());
                // Closes the element begun through WriteStart, after every attribute has been
                // written.
                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                // Any failure while writing, from the writer or from formatting a value, is
                // rethrown through SHPenException.Get.
                throw SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// Each attribute may be missing. The second argument supplies the value used then: no
        /// color, thickness 1, Flat ends and a Solid line.
        /// </summary>
        protected override void parseStartElementInner(XmlReader reader)
        {
            LineColor = ParseColor(reader.GetAttribute("linecolor"), false);
            Thickness = ParseDouble(reader.GetAttribute("thickness"), 1);
            Transparency = ParseTransparency(reader.GetAttribute("transparency"));
            Start = ParseEnum(reader.GetAttribute("start"), DrawingPointStyle.Flat);
            LineStyle = ParseEnum(reader.GetAttribute("middle"), DrawingLineStyle.Solid);
            End = ParseEnum(reader.GetAttribute("end"), DrawingPointStyle.Flat);
            // Called after the line's own attributes are set, so the shared part of the element is
            // parsed last.
            base.parseStartElementInner(reader);
        }

        /// <summary>左上から右下への線（向きは回転・反転で表す）</summary>
        public override FrameworkElement CreateShape()
        {
            // The line always runs corner to corner of the item's box. For Width 100 and Height 40
            // it goes from (0,0) to (100,40).
            var line = new Line() { X1 = 0, Y1 = 0, X2 = Width, Y2 = Height, StrokeThickness = Thickness };
            line.Stroke = LineColor.HasValue ? new SolidColorBrush(LineColor.Value) : null;
            // WPF reads dash lengths as multiples of StrokeThickness, so the same pattern scales
            // with the line width.
            line.StrokeDashArray = new DoubleCollection(Middle);
            // Transparency is a plain on/off flag that maps to half opacity, 0.5, rather than to a
            // stored opacity value.
            line.Opacity = Transparency ? 0.5 : 1;
            return line;
        }

        public override Drawing CreateDrawing()
        {
            // DashStyle takes the same pattern, also in units of pen thickness, with offset 0 so
            // dashes start at the line's origin.
            var pen = new Pen(new SolidColorBrush(LineColor ?? Colors.Black), Thickness) { DashStyle = new DashStyle(Middle, 0) };
            // The transform sits on the group because a Drawing has no element to carry
            // RenderTransform for it.
            var drawing = new DrawingGroup() { Opacity = Transparency ? 0.5 : 1, Transform = RenderTransform };
            drawing.Children.Add(new GeometryDrawing(null, pen, new LineGeometry(new Point(0, 0), new Point(Width, Height))));
            return drawing;
        }
    }

    /// <summary>図形（Object type="Drawing"）。種類（subtype）、枠と塗りの色を持つ。</summary>
    [DataContract(Namespace = "")]
    class DrawingItem : DrawElement
    {
        [DataMember] public DrawingSubType SubType { get; set; }
        [DataMember] public Color? LineColor { get; set; }
        [DataMember] public Color? BackColor { get; set; }
        [DataMember] public double Thickness { get; set; }
        [DataMember] public bool Transparency { get; set; }
        [DataMember] public DrawingLineStyle LineStyle { get; set; }

        /// <summary>枠の線種の破線パターン</summary>
        public List<double> Middle { get { return DrawingLineStyles.Get((int)LineStyle); } }

        public static SheetElement Create(XmlReader reader, IWorkspaceElements parent, FindWorkSpaceElement onFind = null, LoadWorkSpaceElement onLoad = null, LoadXmlComplete onComplete = null)
        {
            return Load(new DrawingItem(), reader, parent, onFind, onLoad, onComplete);
        }

        public static void WriteElements(XmlWriter writer, DrawingItem item)
        {
            try
            {
                WriteStart(writer, item, "Drawing");
                writer.WriteAttributeString("subtype", item.SubType.ToString());
                writer.WriteAttributeString("linecolor", GetColorString(item.LineColor));
                writer.WriteAttributeString("backcolor", GetColorString(item.BackColor));
                writer.WriteAttributeString("thickness", item.Thickness.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("transparency", item.Transparency ? "1" : "0");
                writer.WriteAttributeString("middle", item.LineStyle.ToString());
                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw SHPenException.Get(ex);
            }
        }

        protected override void parseStartElementInner(XmlReader reader)
        {
            // The fallbacks mirror LineItem's: a Square, no colors, thickness 1 and a Solid
            // outline.
            SubType = ParseEnum(reader.GetAttribute("subtype"), DrawingSubType.Square);
            LineColor = ParseColor(reader.GetAttribute("linecolor"), false);
            BackColor = ParseColor(reader.GetAttribute("backcolor"), false);
            Thickness = ParseDouble(reader.GetAttribute("thickness"), 1);
            Transparency = ParseTransparency(reader.GetAttribute("transparency"));
            LineStyle = ParseEnum(reader.GetAttribute("middle"), DrawingLineStyle.Solid);
            base.parseStartElementInner(reader);
        }

        /// <summary>図形の輪郭（幅 Width, 高さ Height の枠に収まる）</summary>
        Geometry CreateGeometry()
        {
            // Every shape is built inside the box from (0,0) to (w,h). For w=100 and h=80, the
            // Triangle's apex is at (50,0) and its base runs from (0,80) to (100,80).
            double w = Width, h = Height;
            switch (SubType)
            {
                case DrawingSubType.Circle: return new EllipseGeometry(new Rect(0, 0, w, h));
                // The corner radius is an eighth of the shorter side, so a 100×80 box gets 10-unit
                // corners.
                case DrawingSubType.RoundSquare: return new RectangleGeometry(new Rect(0, 0, w, h), Math.Min(w, h) / 8, Math.Min(w, h) / 8);
                case DrawingSubType.Triangle: return Polygon(new Point(w / 2, 0), new Point(w, h), new Point(0, h));
                // Triangle2 is a right triangle whose right angle sits at the bottom-left corner
                // (0,h).
                case DrawingSubType.Triangle2: return Polygon(new Point(0, 0), new Point(w, h), new Point(0, h));
                case DrawingSubType.Rhombus: return Polygon(new Point(w / 2, 0), new Point(w, h / 2), new Point(w / 2, h), new Point(0, h / 2));
                // For w=100 the top edge spans 25 to 75 while the bottom spans the full width.
                case DrawingSubType.Trapezoid: return Polygon(new Point(w / 4, 0), new Point(w * 3 / 4, 0), new Point(w, h), new Point(0, h));
                // For w=100 the top runs from 25 to 100 and the bottom from 0 to 75, so the shape
                // leans right.
                case DrawingSubType.Parallelogram: return Polygon(new Point(w / 4, 0), new Point(w, 0), new Point(w * 3 / 4, h), new Point(0, h));
                // Square, and any subtype not listed above, fills the whole box as a plain
                // rectangle.
                default: return new RectangleGeometry(new Rect(0, 0, w, h));
            }
        }

        /// <summary>
        /// The first point starts the figure and each later point adds a stroked edge. IsClosed
        /// adds the edge back to the start, so callers pass only the corners.
        /// </summary>
        static Geometry Polygon(params Point[] points)
        {
            var figure = new PathFigure() { StartPoint = points[0], IsClosed = true };
            for (int i = 1; i < points.Length; i++)
                figure.Segments.Add(new LineSegment(points[i], true));
            return new PathGeometry(new[] { figure });
        }

        public override FrameworkElement CreateShape()
        {
            return new System.Windows.Shapes.Path()
            {
                Data = CreateGeometry(),
                Stroke = LineColor.HasValue ? new SolidColorBrush(LineColor.Value) : null,
                Fill = BackColor.HasValue ? new SolidColorBrush(BackColor.Value) : null,
                StrokeThickness = Thickness,
                StrokeDashArray = new DoubleCollection(Middle),
                Opacity = Transparency ? 0.5 : 1,
                Width = Width,
                Height = Height,
            };
        }

        public override Drawing CreateDrawing()
        {
            // With no LineColor the pen is null and no outline is drawn at all.
            var pen = LineColor.HasValue ? new Pen(new SolidColorBrush(LineColor.Value), Thickness) { DashStyle = new DashStyle(Middle, 0) } : null;
            var drawing = new DrawingGroup() { Opacity = Transparency ? 0.5 : 1, Transform = RenderTransform };
            // A null brush leaves the shape unfilled, so an item with neither color produces
            // nothing visible.
            drawing.Children.Add(new GeometryDrawing(BackColor.HasValue ? new SolidColorBrush(BackColor.Value) : null, pen, CreateGeometry()));
            return drawing;
        }
    }

    /// <summary>画像（Object type="Image"）。file 属性は作業フォルダからの相対名。</summary>
    [DataContract(Namespace = "")]
    class ImageItem : DrawElement
    {
        [DataMember] public string FileName { get; set; }

        public static SheetElement Create(XmlReader reader, IWorkspaceElements parent, FindWorkSpaceElement onFind = null, LoadWorkSpaceElement onLoad = null, LoadXmlComplete onComplete = null)
        {
            return Load(new ImageItem(), reader, parent, onFind, onLoad, onComplete);
        }

        public static void WriteElements(XmlWriter writer, ImageItem item)
        {
            try
            {
                WriteStart(writer, item, "Image");
                // Only the last path part is stored, so the saved attribute is always a bare file
                // name, even though FileName is held as a full path after loading.
                writer.WriteAttributeString("file", System.IO.Path.GetFileName(item.FileName ?? string.Empty));
                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw SHPenException.Get(ex);
            }
        }

        protected override void parseStartElementInner(XmlReader reader)
        {
            string file = reader.GetAttribute("file");
            // A missing value, or one that differs from its own file-name part (one that contains
            // a directory), is rejected as malformed XML. This keeps the file inside the working
            // folder.
            if (string.IsNullOrEmpty(file) || System.IO.Path.GetFileName(file) != file)
                throw new SHPenException(SHPenException.Errors.Xml);
            // The bare name is joined with the working folder. When no folder is set, the name
            // stays relative.
            FileName = string.IsNullOrEmpty(BaseDirectory) ? file : System.IO.Path.Combine(BaseDirectory, file);
            base.parseStartElementInner(reader);
        }

        BitmapImage LoadBitmap()
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad decodes the whole image during EndInit, so the file is not held open after
            // this method returns.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            // GetFullPath turns a relative FileName into an absolute path against the current
            // directory, because the Uri constructor here needs an absolute one.
            bitmap.UriSource = new Uri(System.IO.Path.GetFullPath(FileName));
            bitmap.EndInit();
            return bitmap;
        }

        public override FrameworkElement CreateShape()
        {
            // Fill stretches the bitmap to exactly Width by Height, ignoring its aspect ratio.
            return new Image() { Source = LoadBitmap(), Stretch = Stretch.Fill, Width = Width, Height = Height };
        }

        public override Drawing CreateDrawing()
        {
            var drawing = new DrawingGroup() { Transform = RenderTransform };
            drawing.Children.Add(new ImageDrawing(LoadBitmap(), new Rect(0, 0, Width, Height)));
            return drawing;
        }
    }

    /// <summary>文字（Object type="Text"）。文字列は要素の内容。</summary>
    [DataContract(Namespace = "")]
    class TextItem : DrawElement
    {
        [DataMember] public string Text { get; set; }
        [DataMember] public string FontName { get; set; }
        [DataMember] public double FontSize { get; set; }
        [DataMember] public Color? FontColor { get; set; }
        [DataMember] public bool Bold { get; set; }
        [DataMember] public bool Italic { get; set; }
        [DataMember] public bool UnderLined { get; set; }
        [DataMember] public bool Transparency { get; set; }
        [DataMember] public DrawTextAlign Align { get; set; }

        public TextItem()
        {
            // Starting from an empty string lets parseText append text pieces without a null
            // check.
            Text = string.Empty;
        }

        public static SheetElement Create(XmlReader reader, IWorkspaceElements parent, FindWorkSpaceElement onFind = null, LoadWorkSpaceElement onLoad = null, LoadXmlComplete onComplete = null)
        {
            return Load(new TextItem(), reader, parent, onFind, onLoad, onComplete);
        }

        public static void WriteElements(XmlWriter writer, TextItem item)
        {
            try
            {
                WriteStart(writer, item, "Text");
                writer.WriteAttributeString("fontname", item.FontName ?? string.Empty);
                writer.WriteAttributeString("fontsize", item.FontSize.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("fontcolor", GetColorString(item.FontColor));
                writer.WriteAttributeString("bold", item.Bold.ToString());
                writer.WriteAttributeString("italic", item.Italic.ToString());
                writer.WriteAttributeString("underline", item.UnderLined.ToString());
                writer.WriteAttributeString("transparency", item.Transparency ? "1" : "0");
                writer.WriteAttributeString("align", item.Align.ToString());
                writer.WriteString(item.Text ?? string.Empty);
                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw SHPenException.Get(ex);
            }
        }

        protected override void parseStartElementInner(XmlReader reader)
        {
            FontName = reader.GetAttribute("fontname");
            FontSize = ParseDouble(reader.GetAttribute("fontsize"), 12);
            FontColor = ParseColor(reader.GetAttribute("fontcolor"), false);
            bool flag;
            // The attribute is written as bool.ToString ("True" or "False"). TryParse accepts any
            // letter case, and a missing or unreadable value gives false.
            Bold = bool.TryParse(reader.GetAttribute("bold"), out flag) && flag;
            Italic = bool.TryParse(reader.GetAttribute("italic"), out flag) && flag;
            UnderLined = bool.TryParse(reader.GetAttribute("underline"), out flag) && flag;
            Transparency = ParseTransparency(reader.GetAttribute("transparency"));
            Align = ParseEnum(reader.GetAttribute("align"), DrawTextAlign.Horizontal);
            base.parseStartElementInner(reader);
        }

        protected override bool parseText(XmlReader reader)
        {
            // Appends rather than assigns, so element content that arrives in more than one text
            // node is joined into one string.
            Text += reader.Value;
            return true;
        }

        public override FrameworkElement CreateShape()
        {
            var block = new TextBlock()
            {
                Text = Text,
                FontSize = FontSize > 0 ? FontSize : 12,
                FontWeight = Bold ? FontWeights.Bold : FontWeights.Normal,
                FontStyle = Italic ? FontStyles.Italic : FontStyles.Normal,
                Foreground = new SolidColorBrush(FontColor ?? Colors.Black),
                Opacity = Transparency ? 0.5 : 1,
                Width = Width,
                Height = Height,
            };
            if (string.IsNullOrEmpty(FontName) == false)
                block.FontFamily = new FontFamily(FontName);
            if (UnderLined)
                block.TextDecorations = TextDecorations.Underline;
            // LayoutTransform rotates the block 90 degrees clockwise and lets layout swap its
            // extents, so the text runs top to bottom.
            if (Align == DrawTextAlign.Vertical)
                block.LayoutTransform = new RotateTransform(90);
            return block;
        }

        public override Drawing CreateDrawing()
        {
            var text = new FormattedText(Text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(new FontFamily(string.IsNullOrEmpty(FontName) ? "Segoe UI" : FontName),
                    Italic ? FontStyles.Italic : FontStyles.Normal, Bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal),
                FontSize > 0 ? FontSize : 12, new SolidColorBrush(FontColor ?? Colors.Black));
            if (UnderLined)
                text.SetTextDecorations(TextDecorations.Underline);
            var drawing = new DrawingGroup() { Opacity = Transparency ? 0.5 : 1, Transform = RenderTransform };
            // BuildGeometry turns the glyphs into outlines placed at (0,0). They are filled with
            // the font color and have no pen, so they render like ordinary text.
            drawing.Children.Add(new GeometryDrawing(new SolidColorBrush(FontColor ?? Colors.Black), null, text.BuildGeometry(new Point(0, 0))));
            return drawing;
        }
    }
}
