/*
 * Shows and edits the properties of one figure or one line in a submenu, keeping the current
 * values in a single PropShapePropertyEventArgs object that is reused for every notification. A
 * public constructor first runs the private one, which builds the item lists. It then fills the
 * arguments from the figure or line data, hides the lists that don't apply and marks the current
 * values. A press on a list item or on the translucency box writes into the shared arguments,
 * marks the lists again and raises OnShapeSelection with the property-change flags set. The close
 * button raises the same event with IsClosing set, so listeners always get the same object holding
 * the latest values.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenData.Types;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// The properties of a selected figure or line, opened from its context menu. The list helpers
    /// (ShapeMenuButtonProp, ...) stand in ShapePropertySubmenuControl.xaml.cs.
    /// </summary>
    public partial class ShapePropertySubmenuControl : SubMenuBase, ISMSubmenuControl
    {
        /// <summary>
        /// SetAttributes matches these names against the figure's Figuretype by name, so a figure
        /// type with no entry here shows as Circle. The order of the entries is also the order of
        /// ShapeItems.
        /// </summary>
        public enum ShapeModeProp
        {
            Circle,
            Square,
            Triangle1,
            Triangle2,
            Rhombus,
            Parallelogram,
            Trapezoid,
            RoundedRectangle,
            FigureRecognition,
        }

        /// <summary>
        /// Every name here must also be a name in DrawingLineStyle, because BorderStyleOf parses
        /// style.ToString() into that enum, and Enum.Parse throws on a name it doesn't find. The
        /// order is the list order and sets which style wins when two patterns are equal.
        /// </summary>
        public enum ShapeBorderLineStyleProp
        {
            Solid,
            Dotted1,
            Dotted2,
            Broken1,
            Dashed1,
            Broken2,
            Dashed2,
            Chain,
        }

        /// <summary>
        /// Unknown is skipped when the line-end lists are built, so it can never be marked in them.
        /// </summary>
        public enum LinePointStyleProp
        {
            Unknown,
            Flat,
            Arrow1,
            Arrow2,
            Square,
            Rhombus,
            Circle,
        }

        public event EventHandler<PropShapePropertyEventArgs> OnShapeSelection;

        /// <summary>
        /// Written by every setter and handler and passed to each listener, so it carries values
        /// from earlier calls until they are overwritten.
        /// </summary>
        private readonly PropShapePropertyEventArgs shapePropEventArgs = new PropShapePropertyEventArgs();

        private ShapePropertySubmenuControl()
        {
            // InitializeComponent must come before InitLists, which assigns ItemsSource on the
            // named views that it creates.
            InitializeComponent();
            InitLists();
            DisplayTitle = Properties.Resources.ResourceManager.GetString("Figure");
            SubmenuSquareMenuMode = SquareMenuMode.ShapeOptions;
            HasSubmenuUI = true;
            SubmenuCursor = Cursors.Arrow;
            Visibility = Visibility.Collapsed;
        }

        public ShapePropertySubmenuControl(FigureInfoData figureInfo) : this()
        {
            SetAttributes(figureInfo);
        }

        public ShapePropertySubmenuControl(LineInfoData lineInfo) : this()
        {
            SetLineAttributes(lineInfo);
        }

        /// <summary>
        /// Shows the properties of a figure; the line-end lists are hidden.
        /// </summary>
        public void SetAttributes(FigureInfoData figureInfo)
        {
            if (figureInfo == null)
            {
                return;
            }
            ShapeModeProp shape;
            // Example: a Figuretype whose name is "Rhombus" gives Rhombus, and any name missing
            // from ShapeModeProp gives Circle.
            shapePropEventArgs.SelectedShape = Enum.TryParse(figureInfo.Figuretype.ToString(), out shape) ? shape : ShapeModeProp.Circle;
            shapePropEventArgs.SelectedBorderLineColor = figureInfo.LineColor;
            shapePropEventArgs.SelectedBackgroundColor = figureInfo.BackColor;
            shapePropEventArgs.SelectedThickness = figureInfo.Thickness;
            shapePropEventArgs.SelectedBorderLineStyle = BorderStyleOf(figureInfo.StyleMiddle);
            // Only a flag is kept, so any opacity below 1.0 counts as translucent, whether it is
            // 0.2 or 0.9, and 1.0 counts as opaque.
            shapePropEventArgs.ShapeTranslucent = figureInfo.Opacity < 1.0;
            // The line-end styles are not touched here, so they keep whatever an earlier call left
            // in the shared arguments.
            ShowKind(isLine: false);
            ShowArgs();
        }

        /// <summary>
        /// Shows the properties of a line; the figure and fill lists are hidden.
        /// </summary>
        public void SetLineAttributes(LineInfoData lineInfo)
        {
            if (lineInfo == null)
            {
                return;
            }
            LinePointStyleProp start, end;
            shapePropEventArgs.SelectedBorderLineColor = lineInfo.LineColor;
            shapePropEventArgs.SelectedThickness = lineInfo.Thickness;
            shapePropEventArgs.SelectedBorderLineStyle = BorderStyleOf(lineInfo.StyleMiddle);
            // An unmatched end style falls back to Flat rather than Unknown, so the lists still
            // get an item to mark. The shape and fill colour keep their earlier values.
            shapePropEventArgs.SelectedLinePointStartStyle = Enum.TryParse(lineInfo.StyleStart.ToString(), out start) ? start : LinePointStyleProp.Flat;
            shapePropEventArgs.SelectedLinePointEndStyle = Enum.TryParse(lineInfo.StyleEnd.ToString(), out end) ? end : LinePointStyleProp.Flat;
            ShowKind(isLine: true);
            ShowArgs();
        }

        private void ShowKind(bool isLine)
        {
            // Shape and fill lists are shown only for figures, and line-end lists only for lines.
            // Border colour, thickness, style and the translucency box stay as they are.
            Visibility figure = isLine ? Visibility.Collapsed : Visibility.Visible;
            Visibility line = isLine ? Visibility.Visible : Visibility.Collapsed;
            ShapeView.Visibility = figure;
            BackgroundColorView.Visibility = figure;
            LinePointStartView.Visibility = line;
            LinePointEndView.Visibility = line;
        }

        /// <summary>
        /// The border style whose dash pattern the object has; an unknown pattern counts as solid.
        /// </summary>
        private static ShapeBorderLineStyleProp BorderStyleOf(System.Collections.Generic.List<double> dash)
        {
            if (dash != null)
            {
                // Styles are tried in enum order and the first whose pattern has the same elements
                // as dash is returned. A null dash, or a pattern no style has, gives Solid.
                foreach (ShapeBorderLineStyleProp style in Enum.GetValues(typeof(ShapeBorderLineStyleProp)))
                {
                    // The name becomes a DrawingLineStyle, then its int value is used to look up
                    // the dash pattern to compare.
                    if (DrawingLineStyles.Get((int)(DrawingLineStyle)Enum.Parse(typeof(DrawingLineStyle), style.ToString())).SequenceEqual(dash))
                    {
                        return style;
                    }
                }
            }
            return ShapeBorderLineStyleProp.Solid;
        }

        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // Clears a close flag left over from a previous session. visibilityChange lasts only
            // until the next Publish, which resets it, while a close made straight after opening
            // still carries it.
            shapePropEventArgs.IsClosing = false;
            shapePropEventArgs.visibilityChange = true;
            base.LoadSubmenu(location, refWidth, refHeight);
        }

        private void Publish()
        {
            // Every property change is published with the same flags, and IsClosing is cleared so
            // listeners don't treat it as a close.
            shapePropEventArgs.IsClosing = false;
            shapePropEventArgs.isContextMenu = true;
            shapePropEventArgs.isPropertyChange = true;
            shapePropEventArgs.visibilityChange = false;
            OnShapeSelection?.Invoke(this, shapePropEventArgs);
        }

        public BitmapImage IconImage { get; set; }
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }

        /// <summary>
        /// Filled once by InitLists and bound as the views' ItemsSource. Each list holds its own
        /// button objects, even where the values are the same.
        /// </summary>
        public ObservableCollection<ShapeMenuButtonProp> ShapeItems = new ObservableCollection<ShapeMenuButtonProp>();
        public ObservableCollection<ShapeColorButtonProp> BorderLineColorItems = new ObservableCollection<ShapeColorButtonProp>();
        public ObservableCollection<ShapeColorButtonProp> BackgroundColorItems = new ObservableCollection<ShapeColorButtonProp>();
        public ObservableCollection<ShapeThicknessButtonProp> ThicknessItems = new ObservableCollection<ShapeThicknessButtonProp>();
        public ObservableCollection<BorderLineStyleButtonProp> BorderLineStyleItems = new ObservableCollection<BorderLineStyleButtonProp>();
        public ObservableCollection<LinePointStyleButtonProp> LinePointStartItems = new ObservableCollection<LinePointStyleButtonProp>();
        public ObservableCollection<LinePointStyleButtonProp> LinePointEndItems = new ObservableCollection<LinePointStyleButtonProp>();

        /// <summary>
        /// ItemSelected reads these: a colour item whose type is not BorderColorType sets the fill,
        /// and a point item whose position is not StartPoint sets the end style.
        /// </summary>
        private const int BorderColorType = 0;
        private const int BackgroundColorType = 1;
        private const int StartPoint = 0;
        private const int EndPoint = 1;

        private void InitLists()
        {
            foreach (ShapeModeProp shape in Enum.GetValues(typeof(ShapeModeProp)))
            {
                ShapeItems.Add(new ShapeMenuButtonProp(shape) { Text = shape.ToString(), ImagePath = Globals.IconImageBasePath + "Shape" + shape + ".png", SelectedImagePath = Globals.IconImageBasePath + "Shape" + shape + "_select.png" });
            }
            // Menu colours go through Globals.GetColorValueBasedOnCUDSetting first, so the listed
            // colours and the ones compared in ShowArgs are the converted values.
            foreach (Color color in Globals.MenuColors.Select(Globals.GetColorValueBasedOnCUDSetting))
            {
                BorderLineColorItems.Add(new ShapeColorButtonProp(color) { ShapePropertyType = BorderColorType });
                BackgroundColorItems.Add(new ShapeColorButtonProp(color) { ShapePropertyType = BackgroundColorType });
            }
            // The fill may also be left empty.
            BackgroundColorItems.Add(new ShapeColorButtonProp(Colors.Transparent) { ShapePropertyType = BackgroundColorType, Text = Properties.Resources.NoFill });
            for (int i = 0; i < Globals.MenuThicknesses.Length; i++)
            {
                double thickness = Globals.MenuThicknesses[i];
                // The index i selects the icon, and the label is the thickness's default ToString.
                ThicknessItems.Add(new ShapeThicknessButtonProp(thickness) { Text = thickness.ToString(), ImagePath = Globals.ThicknessIconPath(i) });
            }
            foreach (ShapeBorderLineStyleProp style in Enum.GetValues(typeof(ShapeBorderLineStyleProp)))
            {
                BorderLineStyleItems.Add(new BorderLineStyleButtonProp(style) { Text = style.ToString(), ImagePath = Globals.IconImageBasePath + "Line" + style + ".png" });
            }
            foreach (LinePointStyleProp style in Enum.GetValues(typeof(LinePointStyleProp)))
            {
                if (style == LinePointStyleProp.Unknown)
                {
                    continue;
                }
                LinePointStartItems.Add(new LinePointStyleButtonProp(style) { LinePointPosition = StartPoint, Text = style.ToString(), ImagePath = Globals.IconImageBasePath + "LineStart" + style + ".png" });
                LinePointEndItems.Add(new LinePointStyleButtonProp(style) { LinePointPosition = EndPoint, Text = style.ToString(), ImagePath = Globals.IconImageBasePath + "LineEnd" + style + ".png" });
            }
            ShapeView.ItemsSource = ShapeItems;
            BorderLineColorView.ItemsSource = BorderLineColorItems;
            BackgroundColorView.ItemsSource = BackgroundColorItems;
            ThicknessView.ItemsSource = ThicknessItems;
            BorderLineStyleView.ItemsSource = BorderLineStyleItems;
            LinePointStartView.ItemsSource = LinePointStartItems;
            LinePointEndView.ItemsSource = LinePointEndItems;
        }

        /// <summary>
        /// Marks in the lists what the arguments hold.
        /// </summary>
        private void ShowArgs()
        {
            // FirstOrDefault yields null when nothing matches, leaving that list unmarked. For
            // example, a thickness not in Globals.MenuThicknesses or a colour not in the menu
            // leaves nothing selected, since matches need exact equality.
            ShapeView.SelectedItem = ShapeItems.FirstOrDefault(p => p.SelShape == shapePropEventArgs.SelectedShape);
            BorderLineColorView.SelectedValue = BorderLineColorItems.FirstOrDefault(p => p.ColorValue == shapePropEventArgs.SelectedBorderLineColor);
            BackgroundColorView.SelectedValue = BackgroundColorItems.FirstOrDefault(p => p.ColorValue == shapePropEventArgs.SelectedBackgroundColor);
            ThicknessView.SelectedItem = ThicknessItems.FirstOrDefault(p => p.ThicknessValue == shapePropEventArgs.SelectedThickness);
            BorderLineStyleView.SelectedItem = BorderLineStyleItems.FirstOrDefault(p => p.BorderLineStyleValue == shapePropEventArgs.SelectedBorderLineStyle);
            LinePointStartView.SelectedItem = LinePointStartItems.FirstOrDefault(p => p.LinePointStyleValue == shapePropEventArgs.SelectedLinePointStartStyle);
            LinePointEndView.SelectedItem = LinePointEndItems.FirstOrDefault(p => p.LinePointStyleValue == shapePropEventArgs.SelectedLinePointEndStyle);
            TranslucentCheckBox.IsChecked = shapePropEventArgs.ShapeTranslucent;
        }

        private void Item_PreviewClick(object sender, InputEventArgs e)
        {
            OnPress(e, () => ItemSelected(sender));
        }

        /// <summary>
        /// A press on an item takes its value into the arguments and tells the window.
        /// </summary>
        private void ItemSelected(object sender)
        {
            // The pressed element's DataContext is the bound item, and its type decides which
            // property is changed.
            object item = (sender as FrameworkElement).DataContext;
            if (item is ShapeMenuButtonProp shape)
            {
                shapePropEventArgs.SelectedShape = shape.SelShape;
            }
            else if (item is ShapeColorButtonProp color)
            {
                if (color.ShapePropertyType == BorderColorType)
                {
                    shapePropEventArgs.SelectedBorderLineColor = color.ColorValue;
                }
                else
                {
                    shapePropEventArgs.SelectedBackgroundColor = color.ColorValue;
                }
            }
            else if (item is ShapeThicknessButtonProp thickness)
            {
                shapePropEventArgs.SelectedThickness = thickness.ThicknessValue;
            }
            else if (item is BorderLineStyleButtonProp border)
            {
                shapePropEventArgs.SelectedBorderLineStyle = border.BorderLineStyleValue;
            }
            else if (item is LinePointStyleButtonProp point)
            {
                if (point.LinePointPosition == StartPoint)
                {
                    shapePropEventArgs.SelectedLinePointStartStyle = point.LinePointStyleValue;
                }
                else
                {
                    shapePropEventArgs.SelectedLinePointEndStyle = point.LinePointStyleValue;
                }
            }
            else
            {
                // An item of any other type changes nothing and raises no event.
                return;
            }
            // The lists are marked again before listeners are told, so the view already shows the
            // new choice when they act.
            ShowArgs();
            Publish();
        }

        private void TranslucentCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate state counts as not translucent.
            // ShowArgs isn't needed, because the box already shows the state.
            shapePropEventArgs.ShapeTranslucent = TranslucentCheckBox.IsChecked == true;
            Publish();
        }

        private void SubMenuCloseBtn_PreviewMouseUp(object sender, InputEventArgs e)
        {
            OnPress(e, CloseSubmenu);
        }

        private void CloseSubmenu()
        {
            UnloadSubmenu();
            // Set after unloading. The event still carries the current property values, plus the
            // isContextMenu and isPropertyChange flags from the last Publish, if there was one.
            shapePropEventArgs.IsClosing = true;
            OnShapeSelection?.Invoke(this, shapePropEventArgs);
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }

        public int GetID()
        {
            return Id;
        }
    }
}
