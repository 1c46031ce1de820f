/*
 * Builds one page's visual as a clipped canvas holding three child canvases: background, grid and
 * edit layer. The constructor stores the grid interval before calling SetSize, so the first grid
 * drawing uses it. SetSize then gives the page the Width and Height that SetBackground needs to
 * place the background image. SetBackground either adds a centred Image child or sets a tiled
 * ImageBrush, and DrawBackgroundImage replays both into a DrawingContext. The grid lines are
 * rebuilt whenever the size or the grid settings change.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// The visual of one page: a background layer (colour, image placed by its fit type, optional
    /// grid) under the edit layer that holds the page's object elements.
    /// </summary>
    internal class PageCanvas : Canvas
    {
        private readonly Canvas backgroundLayer = new Canvas();
        private readonly Canvas gridLayer = new Canvas();

        /// <summary>The layer the object controls' elements are placed on.</summary>
        public Canvas EditLayer { get; private set; }

        /// <summary>Where the page is scrolled to inside its viewer.</summary>
        public Point Position { get; private set; }

        private double gridInterval;
        private List<double> gridDash = new List<double>();

        public PageCanvas(Size size, BackgroundSetting background, int gridInterval)
        {
            EditLayer = new Canvas();
            // The order of adding sets the stacking: the background is at the bottom, the grid
            // above it, and the edit layer on top.
            Children.Add(backgroundLayer);
            Children.Add(gridLayer);
            Children.Add(EditLayer);
            this.gridInterval = gridInterval;
            // SetSize must run before SetBackground, because the fit calculations read Width and
            // Height, which are NaN until they are set.
            SetSize(size);
            SetBackground(background);
        }

        public void SetPosition(Point position)
        {
            Position = position;
        }

        public void SetSize(Size size)
        {
            // The chained assignment keeps all three layers the same size as the page.
            Width = backgroundLayer.Width = gridLayer.Width = EditLayer.Width = size.Width;
            Height = backgroundLayer.Height = gridLayer.Height = EditLayer.Height = size.Height;
            ClipToBounds = true;
            DrawGrid();
        }

        /// <summary>Paints the background: a white background's colour and image, or nothing for a transparent board.</summary>
        public void SetBackground(BackgroundSetting background)
        {
            // Clearing the old image and brush first keeps repeated calls from stacking
            // backgrounds.
            backgroundLayer.Children.Clear();
            backgroundLayer.Background = null;
            if (background == null)
            {
                return;
            }
            // Only the White type gets a colour; any other type leaves the layer's Background
            // null, so it is transparent.
            if (background.BackgroundType == BackgroundTypes.White && background.GetColor() != null)
            {
                backgroundLayer.Background = new SolidColorBrush(background.GetColor().Color);
            }
            if (background.BgImage != null && background.BgImage.Bitmap != null && background.BgFitType != FitTypes.NONE)
            {
                var image = new Image() { Source = background.BgImage.Bitmap };
                var source = background.BgImage.Bitmap;
                double w = Width, h = Height, iw = source.Width, ih = source.Height;
                switch (background.BgFitType)
                {
                    case FitTypes.FitSheet:
                        image.Stretch = Stretch.Fill; image.Width = w; image.Height = h;
                        break;
                    case FitTypes.Horizontal:
                        // The image fills the page width and keeps its aspect ratio: a 400x300
                        // image on an 800-wide page becomes 600 high. A zero image width falls
                        // back to the page height.
                        image.Stretch = Stretch.Uniform; image.Width = w; image.Height = iw > 0 ? ih * w / iw : h;
                        break;
                    case FitTypes.Vertical:
                        image.Stretch = Stretch.Uniform; image.Height = h; image.Width = ih > 0 ? iw * h / ih : w;
                        break;
                    case FitTypes.Arrange:
                        // The image is tiled at its own size from the origin. The early return
                        // adds no Image child, so DrawBackgroundImage paints this brush instead.
                        backgroundLayer.Background = new ImageBrush(source) { TileMode = TileMode.Tile, Stretch = Stretch.None, ViewportUnits = BrushMappingMode.Absolute, Viewport = new Rect(0, 0, iw, ih) };
                        return;
                    default:
                        image.Stretch = Stretch.None; image.Width = iw; image.Height = ih;
                        break;
                }
                // A negative offset centres an image larger than the page, and ClipToBounds crops
                // the overflow. For example, a 600-high image on a 500-high page gets top -50.
                SetLeft(image, (w - image.Width) / 2);
                SetTop(image, (h - image.Height) / 2);
                backgroundLayer.Children.Add(image);
            }
        }

        /// <summary>Draws the background image where SetBackground placed it (its colour is left to the caller).</summary>
        public void DrawBackgroundImage(DrawingContext dc)
        {
            if (backgroundLayer.Background is ImageBrush)
            {
                dc.DrawRectangle(backgroundLayer.Background, null, new Rect(0, 0, Width, Height));
            }
            // Every child of the background layer is an Image that SetBackground added.
            foreach (Image image in backgroundLayer.Children)
            {
                dc.DrawImage(image.Source, new Rect(GetLeft(image), GetTop(image), image.Width, image.Height));
            }
        }

        /// <summary>Grid lines every interval (0 hides them) in the given dash pattern.</summary>
        public void SetGrid(double interval, List<double> dash)
        {
            gridInterval = interval;
            // A null dash becomes an empty pattern, which draws solid lines.
            gridDash = dash ?? new List<double>();
            DrawGrid();
        }

        public Visibility GridVisibility
        {
            get { return gridLayer.Visibility; }
            set { gridLayer.Visibility = value; }
        }

        private void DrawGrid()
        {
            gridLayer.Children.Clear();
            // Width and Height are NaN while no size has been set, and an interval of zero or less
            // means no grid.
            if (gridInterval <= 0 || double.IsNaN(Width) || double.IsNaN(Height))
            {
                return;
            }
            var brush = new SolidColorBrush(Color.FromArgb(0x60, 0x80, 0x80, 0x80));
            // The lines start one interval in and stop before the edge: width 100 with interval 30
            // gives x = 30, 60, 90.
            for (double x = gridInterval; x < Width; x += gridInterval)
            {
                gridLayer.Children.Add(new Line() { X1 = x, Y1 = 0, X2 = x, Y2 = Height, Stroke = brush, StrokeThickness = 1, StrokeDashArray = new DoubleCollection(gridDash) });
            }
            for (double y = gridInterval; y < Height; y += gridInterval)
            {
                gridLayer.Children.Add(new Line() { X1 = 0, Y1 = y, X2 = Width, Y2 = y, Stroke = brush, StrokeThickness = 1, StrokeDashArray = new DoubleCollection(gridDash) });
            }
        }
    }
}
