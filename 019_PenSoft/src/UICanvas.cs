/*
 * An overlay canvas that draws rubber-band selection shapes for a Squaremenu, either a dashed
 * rectangle or a dashed lasso polyline, while the pointer moves over the main window's
 * drawingCanvas. Callers pass points in drawingCanvas coordinates, and each method translates them
 * into this canvas's coordinates for drawing. The Complete methods return a Rect or Stroke in
 * drawingCanvas coordinates for hit testing. Per-menu state is kept on the Squaremenu (RectSelect,
 * RectSelectStartPoint, selectPoints and the control's LassoSelectionLine), so the Initilize, Set
 * and Complete calls for one selection must get the same menu. Mouse capture is taken on
 * drawingCanvas at initialisation and released on completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Ink;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Custom UI canvas
    /// </summary>
    public class UICanvas : Canvas
    {
        /// <summary>
        /// Set on Loaded and cleared on Unloaded. The selection methods cast it to MainWindow to
        /// reach drawingCanvas, so they work only while this canvas is loaded inside a MainWindow.
        /// </summary>
        Window appWindow = null;     


        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        public UICanvas()
            : base()
        {
            // Clipping keeps a selection rectangle or lasso dragged past the edge from drawing
            // outside the canvas.
            this.ClipToBounds = true;

            this.Loaded += new RoutedEventHandler(UICanvas_Loaded);
            this.Unloaded += new RoutedEventHandler(UICanvas_Unloaded);
        }

        void UICanvas_Loaded(object sender, RoutedEventArgs e)
        {
            appWindow = Window.GetWindow(this);
        }

        void UICanvas_Unloaded(object sender, RoutedEventArgs e)
        {
            appWindow = null;
        }
        #region SquareMenu logic
        public void Engauge(Squaremenu squareMenu)
        {
        }

        public void DisEngauge()
        {
        }

        void UICanvas_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
        }

        void UICanvas_PreviewStylusMove(object sender, StylusEventArgs e)
        {
        }

        void UICanvas_PreviewStylusUp(object sender, StylusEventArgs e)
        {
        }

        void UICanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        void UICanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
        }

        void UICanvas_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        #endregion

        #region SelectionRectSelection
        /// <summary>
        /// The rectangle starts at zero size at the translated point. It is tagged with the menu so
        /// that the tag-based removal and presence checks find it, and its start point is stored on
        /// the menu as the fixed corner for SetSelectionRectangleBounds. Capturing the mouse on
        /// drawingCanvas keeps its move and up events coming after the pointer leaves it.
        /// </summary>
        internal void InitilizeSelectonRectangle(Squaremenu squareMenu, Point pointWithRespectToDrawingCanvas)
        {
            Rectangle checkIfExists = this.GetSelectionRectangle(squareMenu);
            if (checkIfExists == null)
            {
                this.RemoveSelectionRectangle(squareMenu);
            }
            Rectangle newSelectRectangle = null;
            // Get the point with respect to UiCanvas
            Point pointrelativeToUiCanvas = GetPointWitRespectToUiCanvas(pointWithRespectToDrawingCanvas);
            newSelectRectangle = new Rectangle { Width = 0, Height = 0, Tag = squareMenu };
            Canvas.SetLeft(newSelectRectangle, pointrelativeToUiCanvas.X);
            Canvas.SetTop(newSelectRectangle, pointrelativeToUiCanvas.Y);
            newSelectRectangle.Stroke = new SolidColorBrush(Colors.Black);
            newSelectRectangle.StrokeThickness = 1;
            newSelectRectangle.StrokeDashArray = new DoubleCollection { 8, 4 };

            //X axis and Y axis start points of Rectangle must be set as current mouseDownPoint of canvas
            squareMenu.RectSelectStartPoint = pointrelativeToUiCanvas;
            // Add the new Secltion rectangle as a global rect to SquareMenu
            squareMenu.RectSelect = newSelectRectangle;
            this.Children.Add(newSelectRectangle);

            //Capture the mouse on the drawing canvas to keep getting its mouse events.
            (appWindow as MainWindow).drawingCanvas.CaptureMouse();
        }

        private Point GetPointWitRespectToUiCanvas(Point pointWithRespectToDrawingCanvas)
        {
            // TranslatePoint maps through the visual tree, so offsets or transforms between the
            // two canvases are taken into account.
            return (appWindow as MainWindow).drawingCanvas.TranslatePoint(pointWithRespectToDrawingCanvas, this);
        }

        /// <summary>
        /// Returns the menu's rectangle only while it is still a child of this canvas. Otherwise,
        /// including when RectSelect is null, it removes every rectangle with a non-null Tag from
        /// this canvas, clears the menu's RectSelect and returns null.
        /// </summary>
        internal Rectangle GetSelectionRectangle(Squaremenu squareMenu)
        {
            Rectangle selectRectangle = squareMenu.RectSelect;
            if (!this.Children.Contains(selectRectangle))
            {
                this.RemoveSelectionRectangle();
                squareMenu.RectSelect = null;
                selectRectangle = null;
            }
            return selectRectangle;
        }

        internal bool IsSelectionRectanglesPresent()
        {
            // Only rectangles tagged with a Squaremenu count, so any other Rectangle children are
            // ignored.
            IList<Rectangle> selectionRects = this.Children.OfType<Rectangle>().Where(p => p.Tag is Squaremenu).ToList();
            if (selectionRects != null && selectionRects.Count > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Starts a selection if none exists, then spans the box between the stored start point and
        /// the current point in either direction. For example, start (100, 50) and current (40, 80)
        /// give Left 40, Top 50, Width 60 and Height 30. When the selection has just been started,
        /// both points are the same and the box has zero size.
        /// </summary>
        internal void SetSelectionRectangleBounds(Squaremenu squareMenu, Point pointWithRespectToDrawingCanvas)
        {
            // Get the point with respect to UiCanvas
            Point pointrelativeToUiCanvas = GetPointWitRespectToUiCanvas(pointWithRespectToDrawingCanvas);

            Rectangle selectRectangle = GetSelectionRectangle(squareMenu);
            if (selectRectangle == null)
            {
                this.InitilizeSelectonRectangle(squareMenu, pointWithRespectToDrawingCanvas);
                selectRectangle = GetSelectionRectangle(squareMenu);
            }

            double x = Math.Min(squareMenu.RectSelectStartPoint.X, pointrelativeToUiCanvas.X);
            double y = Math.Min(squareMenu.RectSelectStartPoint.Y, pointrelativeToUiCanvas.Y);
            double width = Math.Abs(squareMenu.RectSelectStartPoint.X - pointrelativeToUiCanvas.X);
            double height = Math.Abs(squareMenu.RectSelectStartPoint.Y - pointrelativeToUiCanvas.Y);

            selectRectangle.Width = width;
            selectRectangle.Height = height;
            Canvas.SetLeft(selectRectangle, x);
            Canvas.SetTop(selectRectangle, y);
        }

        /// <summary>
        /// Converts the box's top-left and bottom-right corners into drawingCanvas coordinates,
        /// then removes the box and clears RectSelect. With no rectangle the result is an empty
        /// Rect at (0, 0). Mouse capture is released in both cases.
        /// </summary>
        internal Rect CompleteRectangleSelection(Squaremenu squareMenu)
        {
            Rect inkSELECTION; //the rectangle with which to hit test the ink
            inkSELECTION = new Rect();

            Rect transformedInkSelection;
            transformedInkSelection = new Rect();
            Rectangle selectRectangle = GetSelectionRectangle(squareMenu);
            if (selectRectangle != null)
            {
                Point startPoint = new Point(Canvas.GetLeft(selectRectangle), Canvas.GetTop(selectRectangle));
                Point endPoint = new Point(startPoint.X + selectRectangle.Width, startPoint.Y + selectRectangle.Height);
                inkSELECTION.X = Math.Min(startPoint.X, endPoint.X);
                inkSELECTION.Y = Math.Min(startPoint.Y, endPoint.Y);
                inkSELECTION.Width = selectRectangle.Width;
                inkSELECTION.Height = selectRectangle.Height;

                transformedInkSelection = new Rect(
                    this.TranslatePoint(inkSELECTION.Location, (appWindow as MainWindow).drawingCanvas),
                    this.TranslatePoint(inkSELECTION.BottomRight, (appWindow as MainWindow).drawingCanvas));
                this.Children.Remove(selectRectangle);
                squareMenu.RectSelect = null;
            }
            (appWindow as MainWindow).drawingCanvas.ReleaseMouseCapture();
            return transformedInkSelection;
        }

        /// <summary>
        /// With a menu, removes only that menu's rectangle. Without one, removes every Rectangle
        /// child with a non-null Tag and clears RectSelect on its menu, so every such Tag must be a
        /// Squaremenu. The children are copied with ToList first, so removing inside ForEach does
        /// not change the collection being enumerated.
        /// </summary>
        internal void RemoveSelectionRectangle(Squaremenu squareMenu = null)
        {
            if (squareMenu != null)
            {
                Rectangle selectRectangle = GetSelectionRectangle(squareMenu);
                this.Children.Remove(selectRectangle);
                squareMenu.RectSelect = null;
            }
            else
            {
                //Get List of all matching selection recs.
                this.Children.OfType<Rectangle>().ToList().ForEach(p =>
                {
                    if (p.Tag != null)
                    {
                        ((Squaremenu)p.Tag).RectSelect = null;
                        this.Children.Remove(p);
                    }
                });
            }
        }
        #endregion

        #region SelectionLasso
        /// <summary>
        /// Any earlier lasso line of this menu is removed and a new dashed polyline is added. The
        /// first point is stored twice: translated, for the visible polyline, and untranslated, as
        /// a StylusPoint in selectPoints for the final Stroke. selectPoints is cleared first so
        /// that points from an earlier lasso do not carry over.
        /// </summary>
        public void InitilizeLassoSelection(Squaremenu squareMenu, Point pointWitRespectToDrawingCanvas)
        {
            Point pointWithRespectToWindow = this.GetPointWitRespectToUiCanvas(pointWitRespectToDrawingCanvas);
            SDKCanvas myInkCanvas = (appWindow as MainWindow).drawingCanvas;
            //remove the previous lasso line from this canvas
            if (squareMenu.squareMenuControl.LassoSelectionLine != null)
            {
                this.Children.Remove(squareMenu.squareMenuControl.LassoSelectionLine);
                squareMenu.squareMenuControl.LassoSelectionLine = null;
            }

            squareMenu.squareMenuControl.LassoSelectionLine = new Polyline()
            {
                StrokeDashArray = { 4, 5 },
                StrokeThickness = 1,
                Stroke = new SolidColorBrush(Colors.Black)
            };
            this.Children.Add(squareMenu.squareMenuControl.LassoSelectionLine);

            squareMenu.squareMenuControl.LassoSelectionLine.Points.Add(pointWithRespectToWindow);
            squareMenu.selectPoints.Clear();
            squareMenu.selectPoints.Add(new StylusPoint(pointWitRespectToDrawingCanvas.X, pointWitRespectToDrawingCanvas.Y));

            //Capture the mouse on the drawing canvas to keep getting its mouse events.
            myInkCanvas.CaptureMouse();
        }

        /// <summary>
        /// Extends the lasso line with the given point while no objects are selected
        /// </summary>
        /// <param name="pointWitRespectToDrawingCanvas"></param>
        /// <param name="squareMenu"></param>
        public void SetLassoSelectionBoundries(Point pointWitRespectToDrawingCanvas, Squaremenu squareMenu)
        {
            Point pointWithRespectToWindow = this.GetPointWitRespectToUiCanvas(pointWitRespectToDrawingCanvas);
            SDKCanvas myInkCanvas = (appWindow as MainWindow).drawingCanvas;
            // Points are appended only while nothing is selected on drawingCanvas. With a
            // selection, selectPoints is reset to the current point alone and the line is not
            // extended.
            if (myInkCanvas.selectedObjectList.Count == 0)
            {
                if (squareMenu.squareMenuControl.LassoSelectionLine == null)
                {
                    //initilize lasso selection for first mousedown
                    this.InitilizeLassoSelection(squareMenu, pointWitRespectToDrawingCanvas);
                }
                // A point is added only when it moves more than 5 units on either axis from the
                // last polyline point, measured in this canvas's coordinates. For example, from
                // (10, 10) the point (13, 14) is skipped and (16, 12) is added.
                Point prevPoint = squareMenu.squareMenuControl.LassoSelectionLine.Points.ElementAt(squareMenu.squareMenuControl.LassoSelectionLine.Points.Count - 1);
                //prevent duplicate selection points.
                if (Math.Abs(prevPoint.X - pointWithRespectToWindow.X) > 5 || Math.Abs(prevPoint.Y - pointWithRespectToWindow.Y) > 5)
                {
                    squareMenu.selectPoints.Add(new StylusPoint(pointWitRespectToDrawingCanvas.X, pointWitRespectToDrawingCanvas.Y));
                    squareMenu.squareMenuControl.LassoSelectionLine.Points.Add(pointWithRespectToWindow);
                }
            }
            else if (myInkCanvas.selectedObjectList.Count > 0)
            {
                squareMenu.selectPoints.Clear();
                squareMenu.selectPoints.Add(new StylusPoint(pointWitRespectToDrawingCanvas.X, pointWitRespectToDrawingCanvas.Y));
            }
        }

        /// <summary>
        /// Removes the lasso line and returns a stroke built from the collected selection points
        /// </summary>
        /// <param name="squareMenu"></param>
        public Stroke CompleteLassoSelection(Squaremenu squareMenu)
        {
            // Builds the stroke from a clone of selectPoints, so clearing selectPoints later does
            // not change the returned stroke. An empty selectPoints yields null, because a Stroke
            // cannot be built without points. Capture is released in both cases.
            SDKCanvas myInkCanvas = (appWindow as MainWindow).drawingCanvas;
            Stroke lassoStroke = null;
            if (squareMenu.squareMenuControl.LassoSelectionLine != null)
            {
                this.Children.Remove(squareMenu.squareMenuControl.LassoSelectionLine);
                squareMenu.squareMenuControl.LassoSelectionLine = null;
            }
            if (squareMenu.selectPoints != null && squareMenu.selectPoints.Count > 0)
            {
                lassoStroke = new Stroke(squareMenu.selectPoints.Clone());
            }
            (appWindow as MainWindow).drawingCanvas.ReleaseMouseCapture();
            return lassoStroke;
        }

        /// <summary>
        /// Without a menu, every Polyline child is removed, not only lasso lines.
        /// </summary>
        internal void RemoveSelectionLassoStroke(Squaremenu squareMenu = null)
        {
            if (squareMenu != null)
            {
                if (squareMenu.squareMenuControl.LassoSelectionLine != null)
                {
                    this.Children.Remove(squareMenu.squareMenuControl.LassoSelectionLine);
                }
                squareMenu.squareMenuControl.LassoSelectionLine = null;
            }
            else
            {
                this.Children.OfType<Polyline>().ToList().ForEach(p =>
                {
                    this.Children.Remove(p);
                });
            }
        }

        /// <summary>
        /// Any Polyline child counts as a lasso line here.
        /// </summary>
        internal bool IsSelectionLassoLinesPresent()
        {
            var polyLines = this.Children.OfType<Polyline>().ToList();
            if (polyLines != null && polyLines.Count > 0)
                return true;
            return false;
        }
        #endregion

    }
}
