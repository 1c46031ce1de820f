/*
 * Builds WPF elements for printing from drawn objects: Create checks the runtime type of an
 * ObjectValue's Data and hands it to one builder per kind (pen strokes, text, line, figure,
 * image). For a group, it builds a transparent Canvas and fills it by calling itself on each
 * member. Each builder sizes its element from the data's ObjectRect, places it with Canvas.Left
 * and Canvas.Top, and sets Panel.ZIndex from Order, so the results are meant to sit in a Canvas
 * parent. The figure helpers return bare shapes or unit-free polygons that CreateFigure then
 * colours and sizes, with Stretch.Fill scaling the points to the rectangle.
 */
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ElnoVo.SHPenExternal.Print
{
    /// <summary>
    /// Keeps no state: every member is static and each call builds new elements, so nothing is
    /// shared between calls.
    /// </summary>
    internal class UIElementCreater
    {
        /// <summary>
        /// Returns null when Data is null, when Data matches none of the checked types, or when it
        /// is a GroupData whose Group is null or empty. The type checks run in the order shown and
        /// the first match wins.
        /// </summary>
        public static UIElement Create(ObjectValue objectValue)
        {
            if (objectValue.Data != null)
            {
                if (objectValue.Data is PenData)
                {
                    return CreatePen(objectValue.Data as PenData);
                }

                if (objectValue.Data is TextData)
                {
                    return CreateText(objectValue.Data as TextData);
                }
                
                if (objectValue.Data is LineData)
                {
                    return CreateLine(objectValue.Data as LineData);
                }

                if (objectValue.Data is FigureData)
                {
                    return CreateFigure(objectValue.Data as FigureData);
                }

                if (objectValue.Data is ImageData)
                {
                    return CreateImage(objectValue.Data as ImageData);
                }

                // A group becomes a canvas the size of its ObjectRect. Each member goes through
                // this same Create, so nested groups recurse to any depth, and members that yield
                // null are skipped rather than added.
                if (objectValue.Data is GroupData && objectValue.Group != null && objectValue.Group.Count !=0)
                {
                    var groupCanvas = new Canvas();

                    var dObject = objectValue.Data as GroupData;



                    groupCanvas.Background = Brushes.Transparent;

                    groupCanvas.Width = dObject.ObjectRect.Width;
                    groupCanvas.Height = dObject.ObjectRect.Height;

                    groupCanvas.SetValue(Canvas.LeftProperty, dObject.ObjectRect.Left);
                    groupCanvas.SetValue(Canvas.TopProperty, dObject.ObjectRect.Top);

                    groupCanvas.SetValue(Panel.ZIndexProperty, dObject.Order);

                    // Members are added in list order, but their stacking inside the group comes
                    // from each member's own ZIndex; only ties fall back to this order.
                    foreach (ObjectValue value in objectValue.Group)
                    {


                        var element = UIElementCreater.Create(value);

                        if (element != null)
                            groupCanvas.Children.Add(element);
                    }

                    return groupCanvas;
                }
            }

            return null;
        }

        private static InkCanvas CreatePen(PenData penData)
        {
            // EditingMode None makes the InkCanvas only display its strokes, with no ink input or
            // selection from the user.
            var canvas = new InkCanvas { EditingMode = InkCanvasEditingMode.None};
            // SetStylusTip runs on penData before its drawing attributes are read a few lines
            // below.
            penData.SetStylusTip();
            canvas.Height = penData.ObjectRect.Height;
            canvas.Width = penData.ObjectRect.Width;
            canvas.DefaultDrawingAttributes = penData.GetDrawingAttributes();
            // Adds the whole stroke collection held by penData. With ClipToBounds off, strokes
            // reaching past the canvas size still render.
            canvas.Strokes.Add(penData.Strokes);
            canvas.ClipToBounds = false;
            canvas.Background = Brushes.Transparent;

            canvas.SetValue(Canvas.LeftProperty, penData.ObjectRect.Left);
            canvas.SetValue(Canvas.TopProperty, penData.ObjectRect.Top);

            canvas.SetValue(Panel.ZIndexProperty, penData.Order);

            return canvas;
        }

        private static TextBox CreateText(TextData textData)
        {
            var textBlock = new TextBox();

            var color = textData.FontColor.Color;
            // Opacity is folded into the text colour's alpha rather than set on the element, so
            // the background keeps its own alpha. For example, Opacity 0.5 gives 0.5 * 255 =
            // 127.5, which the cast truncates to 127.
            color.A = (byte)(textData.Opacity * 255);

            textBlock.Foreground = new SolidColorBrush(color);

            textBlock.FontFamily = new FontFamily(textData.FontName);
            textBlock.FontSize = textData.FontSize;
            textBlock.Text = textData.Text;

            var backgroundColor = textData.BackgroundColor.Color;
            textBlock.Background = new SolidColorBrush(backgroundColor);

            // A transparent border brush hides the TextBox frame, so only the text and its
            // background show.
            textBlock.BorderBrush = new SolidColorBrush(Colors.Transparent);


            textBlock.FontWeight = textData.FontBold ? FontWeights.Bold : FontWeights.Normal;
            // Italic is drawn with the Oblique style.
            textBlock.FontStyle = textData.FontItalic ? FontStyles.Oblique : FontStyles.Normal;

            // The Any check keeps at most one underline decoration. When underline is off, every
            // decoration is cleared, not only underlines.
            if (textData.FontUnderline)
            {
                if (!textBlock.TextDecorations.Any(x => x.Location == TextDecorationLocation.Underline))
                {
                    var td = new System.Windows.TextDecoration();
                    td.Location = TextDecorationLocation.Underline;


                    textBlock.TextDecorations.Add(td);
                }
            }
            else
            {
                textBlock.TextDecorations.Clear();
            }

            textBlock.Width = textData.ObjectRect.Width;
            textBlock.Height = textData.ObjectRect.Height;

            // Not focusable and read-only, so the box only shows its text and cannot be edited.
            textBlock.Focusable = false;
            textBlock.IsReadOnly = true;

            textBlock.SetValue(Canvas.LeftProperty, textData.ObjectRect.Left);
            textBlock.SetValue(Canvas.TopProperty, textData.ObjectRect.Top);

            textBlock.SetValue(Panel.ZIndexProperty, textData.Order);

            return textBlock;
        }


        private static DecoratedLine CreateLine(LineData lineData)
        {
            // Stroke and Fill both take LineColor, and LineThickness comes from Thickness.
            DecoratedLine line = new DecoratedLine
            {
                Stroke = new SolidColorBrush(lineData.LineColor.Color),
                Fill = new SolidColorBrush(lineData.LineColor.Color),
                LineThickness = lineData.Thickness
            };

            line.SetStyleStart(lineData.StyleStart);
            // StyleMiddle supplies the dash pattern, with a dash offset of 1.0.
            line.LineStyle = new DashStyle(lineData.StyleMiddle, 1.0);
            line.SetStyleEnd(lineData.StyleEnd);

            line.ClipToBounds = false;
            line.Stretch = System.Windows.Media.Stretch.Fill;

            // Both endpoints lie on the vertical middle of ObjectRect, so the line runs
            // horizontally across its full width. For example, Left 10, Top 20, Width 100 and
            // Height 8 give halfHeight 4 and endpoints (10, 24) and (110, 24).
            var halfHeight = lineData.ObjectRect.Height / 2d;

            line.X1 = lineData.ObjectRect.Left;
            line.Y1 = lineData.ObjectRect.Top + halfHeight;
            line.X2 = lineData.ObjectRect.Right;
            line.Y2 = lineData.ObjectRect.Bottom - halfHeight;

            line.SetValue(Canvas.LeftProperty, lineData.ObjectRect.Left);
            line.SetValue(Canvas.TopProperty, lineData.ObjectRect.Top);
            line.SetValue(Panel.ZIndexProperty, lineData.Order);

            return line;
        }

        private static Shape CreateFigure(FigureData figData)
        {
            // Ellipse is the default, kept for FigureRecognition and for any FigureTypes value the
            // switch does not list.
            Shape tempShape = new Ellipse();

            switch (figData.Figuretype)
            {
                case FigureTypes.Circle:
                    tempShape = createCircle();
                    break;

                case FigureTypes.Square:
                    tempShape = createSquare();
                    break;

                case FigureTypes.Triangle1:
                    tempShape = createTriangle1();
                    break;

                case FigureTypes.Triangle2:
                    tempShape = createTriangle2();
                    break;

                case FigureTypes.Rhombus:
                    tempShape = createRhombus();
                    break;

                case FigureTypes.Trapezoid:
                    tempShape = createTrapezoid();
                    break;

                case FigureTypes.Parallelogram:
                    tempShape = createParallelogram();
                    break;

                case FigureTypes.RoundedRectangle:
                    tempShape = createRoundedRectangle(figData);
                    break;

                case FigureTypes.FigureRecognition:
                    break;
            }

            // Colour, stroke and size are applied after the switch, so each create helper only has
            // to supply geometry.
            tempShape.Fill = new SolidColorBrush(figData.FillColor.Color);
            tempShape.Stroke = new SolidColorBrush(figData.LineColor.Color);

            tempShape.StrokeThickness = figData.Thickness;
            // StyleMiddle becomes the dash array, whose lengths WPF measures in multiples of
            // StrokeThickness.
            tempShape.StrokeDashArray = new DoubleCollection(figData.StyleMiddle);


            // Unlike text, a figure's opacity is set on the whole shape, so fill and stroke fade
            // together.
            tempShape.Opacity = figData.Opacity;

            // This render size is what Stretch.Fill scales the polygon points to.
            tempShape.Width = figData.ObjectRect.Width;
            tempShape.Height = figData.ObjectRect.Height;

            tempShape.SetValue(Canvas.LeftProperty, figData.ObjectRect.Left);
            tempShape.SetValue(Canvas.TopProperty, figData.ObjectRect.Top);

            tempShape.SetValue(Panel.ZIndexProperty, figData.Order);
            return tempShape;
        }

        private static System.Windows.Controls.Image CreateImage(ImageData imageData)
        {
            var image = new System.Windows.Controls.Image();

            // A trimmed image, when present, is shown in place of the full Image.
            if (imageData.TrimedImage != null)
            {
                image.Source = imageData.TrimedImage.Bitmap;

            }
            else
            {
                image.Source = imageData.Image.Bitmap;

            }

            image.Width = imageData.ObjectRect.Width;
            image.Height = imageData.ObjectRect.Height;

            // Fill stretches the bitmap to exactly the rectangle, ignoring its aspect ratio.
            image.Stretch = System.Windows.Media.Stretch.Fill;
            
            image.SetValue(Canvas.LeftProperty, imageData.ObjectRect.Left);
            image.SetValue(Canvas.TopProperty, imageData.ObjectRect.Top);

            image.SetValue(Panel.ZIndexProperty, imageData.Order);

            return image;
        }

        #region Figures

        private static Shape createCircle()
        {
            return new Ellipse();
        }

        private static Shape createSquare()
        {
            return new Rectangle();
        }

        /// <summary>
        /// Points (1,0), (0,1) and (2,1) form an isosceles triangle, with the apex at the top
        /// centre and the base along the bottom edge once stretched.
        /// </summary>
        private static Shape createTriangle1()
        {
            var triangle1 = new Polygon();

            var pointCollection = new PointCollection();
            pointCollection.Add(new Point(1.0, 0.0));
            pointCollection.Add(new Point(0.0, 1.0));
            pointCollection.Add(new Point(2.0, 1.0));

            triangle1.Points = pointCollection;
            triangle1.Stretch = System.Windows.Media.Stretch.Fill;

            return triangle1;
        }

        /// <summary>
        /// A right triangle with the right angle at the bottom-left corner and the long side
        /// running from top-left to bottom-right.
        /// </summary>
        private static Shape createTriangle2()
        {
            var triangle2 = new Polygon();

            var pointCollection = new PointCollection();
            pointCollection.Add(new Point(0.0, 0.0));
            pointCollection.Add(new Point(0.0, 1.0));
            pointCollection.Add(new Point(1.0, 1.0));

            triangle2.Points = pointCollection;
            triangle2.Stretch = System.Windows.Media.Stretch.Fill;

            return triangle2;
        }

        /// <summary>
        /// A diamond whose four vertices touch the midpoints of the rectangle's edges.
        /// </summary>
        private static Shape createRhombus()
        {
            var rhombus = new Polygon();

            var pointCollection = new PointCollection();
            pointCollection.Add(new Point(1.0, 0.0));
            pointCollection.Add(new Point(0.0, 1.0));
            pointCollection.Add(new Point(1.0, 2.0));
            pointCollection.Add(new Point(2.0, 1.0));

            rhombus.Points = pointCollection;
            rhombus.Stretch = System.Windows.Media.Stretch.Fill;

            return rhombus;
        }

        /// <summary>
        /// The x values span 0 to 4, so the top edge covers the middle half of the width. At Width
        /// 200 the top runs from 50 to 150, while the bottom spans 0 to 200.
        /// </summary>
        private static Shape createTrapezoid()
        {
            var trapezoid = new Polygon();

            var pointCollection = new PointCollection();
            pointCollection.Add(new Point(1.0, 0.0));
            pointCollection.Add(new Point(0.0, 1.0));
            pointCollection.Add(new Point(4.0, 1.0));
            pointCollection.Add(new Point(3.0, 0.0));

            trapezoid.Points = pointCollection;
            trapezoid.Stretch = System.Windows.Media.Stretch.Fill;

            return trapezoid;
        }

        /// <summary>
        /// The x values span 0 to 3, with the top edge at 1 to 3 and the bottom at 0 to 2. At Width
        /// 300 the top runs from 100 to 300 and the bottom from 0 to 200, slanting to the right.
        /// </summary>
        private static Shape createParallelogram()
        {
            var parallelogram = new Polygon();

            var pointCollection = new PointCollection();
            pointCollection.Add(new Point(1.0, 0.0));
            pointCollection.Add(new Point(0.0, 1.0));
            pointCollection.Add(new Point(2.0, 1.0));
            pointCollection.Add(new Point(3.0, 0.0));

            parallelogram.Points = pointCollection;
            parallelogram.Stretch = System.Windows.Media.Stretch.Fill;

            return parallelogram;
        }

        /// <summary>
        /// Each corner radius is an eighth of its side. For example, 80 by 40 gives RadiusX 10 and
        /// RadiusY 5.
        /// </summary>
        private static Shape createRoundedRectangle(FigureData figData)
        {
            return new Rectangle() { RadiusX = figData.ObjectRect.Width / 8, RadiusY = figData.ObjectRect.Height / 8 };
        }
        #endregion
    }
}
