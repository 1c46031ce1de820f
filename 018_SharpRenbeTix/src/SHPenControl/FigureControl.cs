/*
 * Builds and maintains the WPF shape that displays one figure object on a page canvas. Each
 * constructor first creates the backing FigureObject, either from figure data or from a stored
 * object detail, and then builds the UI element only when isAttached is set. CreateUIElement picks
 * a shape by figure type, styles it through updateControlSub, and then sizes and places it from
 * the data's ObjectRect. setPropertyData copies only changed properties into the backing object,
 * and MoveControl resizes the shape. The two bitmap methods restyle the shape with a clone of the
 * stored data and restore the stored styling afterwards.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// 図形コントロールを提供します。
    /// </summary>
    internal class FigureControl : BaseControl
    {
        /// <summary>
        /// 図形を取得します。
        /// </summary>
        System.Windows.Shapes.Shape shape
        {
            // The cast throws if the current control is not a Shape, so every create method must
            // assign a Shape before styling or sizing runs.
            get { return (System.Windows.Shapes.Shape)control; }
        }

        /// <summary>
        /// 図形オブジェクトを取得します。
        /// </summary>
        Sharp.RenbeTix.SHPenObject.FigureObject figObject
        {
            // Valid only once a constructor has assigned data, which both constructors do before
            // any UI work.
            get { return (Sharp.RenbeTix.SHPenObject.FigureObject)data; }
        }

        /// <summary>
        /// 図形を生成します。
        /// 図形レコードより生成します。
        /// </summary>
        /// <param name="connection">データ接続オブジェクト</param>
        /// <param name="parent">親の識別子</param>
        /// <param name="figData">図形データ</param>
        /// <param name="id">自身の識別子</param>
        /// <param name="isAttached">UIElement作成要求</param>
        public FigureControl(DataConnection connection, PageId parent, SHPenData.FigureData figData,
            ObjectId id = null, bool isAttached = true)
            : base(figData)
        {
            // Freehand input marked for recognition is replaced here, before the backing object is
            // created, so the stored data holds the recognized outline instead of the raw ink; the
            // caller's figData is modified in place.
            if (figData.Figuretype == FigureTypes.FigureRecognition)
            {
                var shape = FigureRecognition.RecognizeFigure(figData.Strokes);
                figData.Strokes = FigureRecognition.ConvertPointArrayToStroke(shape.ShapePoints);
                // Only a recognized round rectangle changes the type; any other recognized shape
                // stays FigureRecognition and is later drawn as a polygon from the converted
                // points.
                if (shape.ShapeType == BrownRecognitionCommon.ShapeType.RoundRectangle)
                {
                    figData.Figuretype = SHPenData.Types.FigureTypes.RoundedRectangle;
                }
            }
            //オブジェクト生成
            data = new SHPenObject.FigureObject(connection, parent, figData, id);
            //UIElement作成
            if (isAttached)
            {
                createControl(figData);
            }
        }

        /// <summary>
        /// 図形を生成します。
        /// オブジェクト詳細より生成します。
        /// </summary>
        /// <param name="connection">データ接続オブジェクト</param>
        /// <param name="id">自身の識別子</param>
        /// <param name="item">オブジェクト詳細。必ずオブジェクトを保持すること。</param>
        /// <param name="isAttached">UIElement作成要求</param>
        public FigureControl(DataConnection connection, ObjectId id, SHPenDataAccess.ObjectDetail item, bool isAttached = true)
            :base(null)
        {
            //オブジェクト生成
            data = new SHPenObject.FigureObject(connection, id, item);
            //図形描画
            var figData = (FigureData)figObject.GetData(true);
            // The figure data read back from the stored object, not the raw detail record, drives
            // the shape, so the display matches what the object holds.
            if (isAttached)
            {
                createControl(figData);
            }
            // Absolute page values are set after the optional UI creation and are set even when no
            // element was made.
            SetAbsolutes();
        }

        /// <summary>
        /// 円を描画します。
        /// </summary>
        private void createCircle()
        {
            // No size is set here; CreateUIElement sizes every shape from ObjectRect after its
            // switch.
            var shape = new System.Windows.Shapes.Ellipse();
            this.control = shape;
        }

        /// <summary>
        /// 正方形を描画します。
        /// </summary>
        private void createSquare()
        {
            var shape = new System.Windows.Shapes.Rectangle();
            this.control = shape;
        }
        /// <summary>
        /// 三角形を描画します。
        /// </summary>
        private void createTriangle1()
        {
            // Points are in unit coordinates and Stretch.Fill scales their bounding box to the
            // shape's Width and Height; for a 100 by 50 figure the apex lands near (50, 0) and the
            // base corners near (0, 50) and (100, 50).
            var shape = new System.Windows.Shapes.Polygon();
            PointCollection point = new PointCollection();
            point.Add(new Point(1, 0));
            point.Add(new Point(0, 1));
            point.Add(new Point(2, 1));
            shape.Points = point;
            shape.Stretch = Stretch.Fill;
            this.control = shape;
        }

        /// <summary>
        /// 三角形を描画します。
        /// </summary>
        private void createTriangle2()
        {
            // Right triangle with the right angle at the lower left, stretched to the figure's
            // size like the other polygons.
            var shape = new System.Windows.Shapes.Polygon();
            PointCollection point = new PointCollection();
            point.Add(new Point(0, 0));
            point.Add(new Point(0, 1));
            point.Add(new Point(1, 1));
            shape.Points = point;
            shape.Stretch = Stretch.Fill;
            this.control = shape;
        }

        /// <summary>
        /// 菱形を描画します。
        /// </summary>
        private void createRhombus()
        {
            // The vertices sit at the midpoints of the four edges of the stretched bounding box,
            // which gives a diamond.
            var shape = new System.Windows.Shapes.Polygon();
            PointCollection point = new PointCollection();
            point.Add(new Point(1, 0));
            point.Add(new Point(0, 1));
            point.Add(new Point(1, 2));
            point.Add(new Point(2, 1));
            shape.Points = point;
            shape.Stretch = Stretch.Fill;
            this.control = shape;
        }
        /// <summary>
        /// 台形を描画します。
        /// </summary>
        private void createTrapezoid()
        {
            // On a width of 0 to 4 the top edge runs from 1 to 3, so after stretching the top edge
            // is the middle half of the bottom edge.
            var shape = new System.Windows.Shapes.Polygon();
            PointCollection point = new PointCollection();
            point.Add(new Point(1, 0));
            point.Add(new Point(0, 1));
            point.Add(new Point(4, 1));
            point.Add(new Point(3, 0));
            shape.Points = point;
            shape.Stretch = Stretch.Fill;
            this.control = shape;
        }
        /// <summary>
        /// 平行四辺形を描画します。
        /// </summary>
        private void createParallelogram()
        {
            // On a width of 0 to 3 the top runs from 1 to 3 and the bottom from 0 to 2, so the
            // shape leans right and each horizontal edge is two thirds of the full width.
            var shape = new System.Windows.Shapes.Polygon();
            PointCollection point = new PointCollection();
            point.Add(new Point(1, 0));
            point.Add(new Point(0, 1));
            point.Add(new Point(2, 1));
            point.Add(new Point(3, 0));
            shape.Points = point;
            shape.Stretch = Stretch.Fill;
            this.control = shape;
        }

        /// <summary>
        /// 角丸四角形を描画します。
        /// </summary>
        /// <param name="figData">図形データ</param>
        private void createRoundedRectangle(FigureData figData)
        {
            var shape = new System.Windows.Shapes.Rectangle();
            double radiusX;
            double radiusY;
            // Corner radii follow the stored ObjectRect here; MoveControl recomputes them whenever
            // the size changes.
            CalcRoundedRectangleRadius(figData.ObjectRect, out radiusX, out radiusY);
            shape.RadiusX = radiusX;
            shape.RadiusY = radiusY;
            this.control = shape;
        }

        /// <summary>
        /// 形状認識された図形を描画します。
        /// </summary>
        /// <param name="figData">図形データ</param>
        private void createFigureRecognition(FigureData figData)
        {
            if (figData.Strokes != null)
            {
                var points = FigureRecognition.ConvertStrokeToPointArray(figData.Strokes);
                // The polygon takes its stroke color and thickness from the first stroke, so
                // Strokes must hold at least one stroke; First throws on an empty collection.
                control = ConvertToObject(points, figData.Strokes.First().DrawingAttributes);
            }
        }

        /// <summary>
        /// UI部品を生成します。
        /// </summary>
        /// <param name="baseData">コントロール設定データ</param>
        public override void CreateUIElement(BaseData baseData = null)
        {
            //図形
            var figData = baseData as FigureData;
            // Without explicit FigureData the stored object's data is used, so a call with no
            // argument rebuilds the shape from what is saved.
            if (figData == null)
            {
                figData = GetObjectData(true) as FigureData;
            }
            FigureTypes type = figData.Figuretype;
            // Each case assigns a new shape to control; an unlisted type leaves control as it was.
            switch (type)
            {
                case FigureTypes.Circle:
                    createCircle();
                    break;
                case FigureTypes.Square:
                    createSquare();
                    break;
                case FigureTypes.Triangle1:
                    createTriangle1();
                    break;
                case FigureTypes.Triangle2:
                    createTriangle2();
                    break;
                case FigureTypes.Rhombus:
                    createRhombus();
                    break;
                case FigureTypes.Trapezoid:
                    createTrapezoid();
                    break;
                case FigureTypes.Parallelogram:
                    createParallelogram();
                    break;
                case FigureTypes.RoundedRectangle:
                    createRoundedRectangle(figData);
                    break;
                case FigureTypes.FigureRecognition:
                    createFigureRecognition(figData);
                    break;
                default:
                    break;
            }
            // Styling runs before sizing; for recognized figures it replaces the stroke color and
            // thickness taken from the ink, and the next lines replace the ink-derived size with
            // ObjectRect.
            updateControlSub(figData);
            shape.Width = figData.ObjectRect.Width;
            shape.Height = figData.ObjectRect.Height;
            Canvas.SetLeft(shape, figData.ObjectRect.Left);
            Canvas.SetTop(shape, figData.ObjectRect.Top);
            // Order becomes the ZIndex, so figures with a higher Order draw above lower ones on
            // the same panel.
            Panel.SetZIndex(shape, figData.Order);
        }

        /// <summary>
        /// コントロール設定データを反映します。
        /// </summary>
        /// <param name="baseData">コントロール設定データ</param>
        public override void UpdateControl(BaseData baseData)
        {
            // Only styling is reapplied here; type, size and position changes need CreateUIElement
            // or MoveControl.
            updateControlSub(baseData);
        }

        /// <summary>
        /// コントロール設定データを反映します。
        /// </summary>
        /// <param name="baseData">コントロール設定データ</param>
        private void updateControlSub(BaseData baseData)
        {
            // Data of any other type is ignored without error.
            var figData = baseData as FigureData;
            if (figData != null)
            {
                try
                {
                    // A transparent color becomes a null brush instead of a transparent one; in
                    // WPF a null Fill also stops the interior from responding to hit testing.
                    shape.Fill = figData.FillColor.Color == System.Windows.Media.Colors.Transparent ? null : new SolidColorBrush(figData.FillColor.Color);
                    shape.Stroke = figData.LineColor.Color == System.Windows.Media.Colors.Transparent ? null : new SolidColorBrush(figData.LineColor.Color);
                    shape.StrokeThickness = figData.Thickness;
                    shape.StrokeDashArray = new DoubleCollection(figData.StyleMiddle);
                    shape.Opacity = figData.Opacity;
                }
                catch 
                {
                    // Any failure while applying the values, such as a null color or dash
                    // collection, surfaces as a parameter error, and the original exception is not
                    // kept.
                    throw new ElnoVo.SHPenException(ElnoVo.SHPenException.Errors.Parameter);
                }
            }
        }

        /// <summary>
        /// コントロールのデータオブジェクトのデータを設定します。
        /// </summary>
        /// <param name="baseData">コントロール設定データ</param>
        /// <param name="force">強制実行</param>
        protected override bool setPropertyData(BaseData baseData, bool force = false)
        {
            //Figure
            var setData = baseData as FigureData;
            // Each property below is compared with the backing object and written only when it
            // differs; the result tells the caller whether anything changed, and it stays false
            // for data that is not FigureData.
            bool isChanged = false;
            if (setData != null)
            {
                //Type
                if (figObject.Figuretype != setData.Figuretype)
                {
                    figObject.Figuretype = setData.Figuretype;
                    isChanged = true;
                }
                //LineColor
                if (figObject.GetLineColor().Color != setData.LineColor.Color)
                {
                    // Colors are compared by their Color value, so a new ColorData instance
                    // holding the same color counts as unchanged.
                    figObject.SetLineColor(setData.LineColor);
                    isChanged = true;
                }
                //FillColor
                if (figObject.GetFillColor().Color != setData.FillColor.Color)
                {
                    figObject.SetFillColor(setData.FillColor);
                    isChanged = true;
                }
                //Opacity
                if (figObject.Opacity != setData.Opacity)
                {
                    // Opacity is compared as an exact double, so even a tiny difference counts as
                    // a change.
                    figObject.Opacity = setData.Opacity;
                    isChanged = true;
                }
                //StyleMiddle
                if (figObject.GetStyleMiddle() != setData.StyleMiddle)
                {
                    figObject.SetStyleMiddle(setData.StyleMiddle);
                    isChanged = true;
                }
                //Thickness
                if (figObject.Thickness != setData.Thickness)
                {
                    figObject.Thickness = setData.Thickness;
                    isChanged = true;
                }
                //Strokes
                if (figObject.GetStrokes() != setData.Strokes)
                {
                    figObject.SetStrokes(setData.Strokes);
                    isChanged = true;
                }
            }
            return isChanged;
        }

        /// <summary>
        /// 角丸四角形の丸め半径を求めます。
        /// </summary>
        /// <param name="rect">四角形のレイアウト</param>
        /// <param name="radiusx">丸め半径ｘ</param>
        /// <param name="radiusy">丸め半径ｙ</param>
        private void CalcRoundedRectangleRadius(Rect rect, out double radiusx, out double radiusy)
        {
            // Each radius is one eighth of the matching side, so a 160 by 80 rectangle gets radii
            // 20 and 10, and a zero-size rectangle gets 0.
            double defaultRadiusX = rect.Width / 8;
            double defaultRadiusY = rect.Height / 8;
            radiusx = defaultRadiusX;
            radiusy = defaultRadiusY;
        }

        /// <summary>
        /// 移動します。
        /// </summary>
        /// <param name="rect">移動先の矩形</param>
        public override void MoveControl(Rect rect)
        {
            // The base move runs first; the shape is then resized to the new rectangle because the
            // Stretch.Fill polygons and the ellipse scale to Width and Height.
            base.MoveControl(rect);

            shape.Width = rect.Width;
            shape.Height = rect.Height;
            // The type is read from the stored data rather than from the shape, and the radii are
            // rebuilt from the new size: moving to an 80 by 40 rectangle gives radii 10 and 5.
            var figData = data.GetData(true) as FigureData;
            if (figData != null)
            {
                if (figData.Figuretype == FigureTypes.RoundedRectangle)
                {
                    var rectangle = shape as System.Windows.Shapes.Rectangle;
                    if (rectangle != null)
                    {
                        double radiusX;
                        double radiusY;
                        CalcRoundedRectangleRadius(rect, out radiusX, out radiusY);
                        rectangle.RadiusX = radiusX;
                        rectangle.RadiusY = radiusY;
                    }
                }
            }
        }

        /// <summary>
        /// 白黒で反転画像を取得する
        /// </summary>
        /// <param name="captureFillImage">塗りつぶし描画をして取得するならtrue</param>
        /// <returns>UIElement画像。</returns>
        public override System.Windows.Media.Imaging.BitmapSource GetMonochromeDrawBitmap(double dpiX, double dpiY, double scale=1, bool captureFillImage = false)
        {
            // A clone is restyled so the stored figure data never receives the temporary black and
            // transparent colors.
            var tempData = figObject.GetData(true).Clone() as FigureData;
            try
            {
                // Full opacity with only black or transparent keeps the capture two-toned: black
                // fill without outline when captureFillImage is true, otherwise a black outline
                // over a transparent interior.
                tempData.Opacity=1;
                if (captureFillImage)
                {
                    tempData.LineColor = new ColorData(Colors.Transparent);
                    tempData.FillColor = new ColorData(Colors.Black);
                }
                else
                {
                    tempData.LineColor = new ColorData(Colors.Black);
                    tempData.FillColor = new ColorData(Colors.Transparent);
                }
                updateControlSub(tempData);
                // UpdateLayout pushes the new styling into the element before GetDrawBitmap
                // renders it.
                GetUIElement().UpdateLayout();
                return GetDrawBitmap(dpiX, dpiY, scale);
            }
            finally
            {
                // The finally block restores the styling from the stored data even when the
                // capture throws.
                updateControlSub(figObject.GetData(true));
            }
        }

        /// <summary>
        /// マスクした描画をしたUIElement画像を返します。
        /// </summary>
        /// <returns>UIElement画像。</returns>
        public override System.Windows.Media.Imaging.BitmapSource GetMaskedDrawBitmap(double dpiX, double dpiY, double scale)
        {
            // Fill and outline are both black at full opacity, so the bitmap is a solid silhouette
            // of the figure.
            var tempData = figObject.GetData(true).Clone() as FigureData;
            try
            {
                tempData.Opacity = 1;
                tempData.FillColor = new ColorData(Colors.Black);
                tempData.LineColor = new ColorData(Colors.Black);
                updateControlSub(tempData);
                GetUIElement().UpdateLayout();
                return GetDrawBitmap(dpiX, dpiY, scale);
            }
            finally
            {
                updateControlSub(figObject.GetData(true));
            }
        }
        /// <summary>
        /// 手書き図形データを変換します。
        /// </summary>
        /// <param name="pointArray">ポイント配列</param>
        /// <param name="drawingAttributes">描画属性</param>
        /// <returns></returns>
        private static System.Windows.Shapes.Polygon ConvertToObject(Point[] pointArray, DrawingAttributes drawingAttributes)
        {
            System.Windows.Shapes.Polygon shape = null;
            // The bounds come from a temporary ink stroke, so they include the pen width of the
            // drawing attributes.
            Rect rect = getObjectRect(pointArray, drawingAttributes);
            shape = new System.Windows.Shapes.Polygon();
            PointCollection point = new PointCollection(pointArray);
            shape.Points = point;
            shape.Width = rect.Width;
            shape.Height = rect.Height;
            shape.StrokeThickness = drawingAttributes.Width;
            shape.Stroke = new SolidColorBrush(drawingAttributes.Color);
            // Stretch.Fill scales the raw ink coordinates into the Width and Height set above,
            // which CreateUIElement later replaces with ObjectRect.
            shape.Stretch = System.Windows.Media.Stretch.Fill;
            return shape;
        }
        private static Rect getObjectRect(System.Windows.Point[] shapePoints, DrawingAttributes da)
        {
            // Stroke.GetBounds takes the stroke's drawing attributes into account, so the
            // rectangle is slightly larger than the bare extent of the points.
            var stroke = new Stroke(new StylusPointCollection(shapePoints), da);
            Rect result = stroke.GetBounds();
            return result;            
        }
    }
}
