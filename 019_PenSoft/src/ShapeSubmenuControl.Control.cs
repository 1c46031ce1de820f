/*
 * Holds the shape tool's settings in one ShapePropertyEventArgs and shows them as seven lists and
 * a translucency check box. The constructor seeds the arguments from the default shape settings,
 * fills the lists from the enums and the shared palette and thickness tables, and marks the
 * current values. A press on a list entry writes its value, re-marks the lists and raises
 * OnShapeSelection; the check box does the same for translucency. The close button raises the
 * event with IsClosing set. Owners may write the arguments directly and then call ShowShapeArgs.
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
    /// The square menu's shape tool: the figure drawn next and its lines, colours and fill. The
    /// list helpers (ShapeMenuButton, ShapeColorButton, ...) stand in ShapeSubMenuControl.xaml.cs.
    /// </summary>
    public partial class ShapeSubmenuControl : SubMenuBase, ISMSubmenuControl
    {
        /// <summary>
        /// Enum order sets list order, and each name forms the icon file names; for example, Circle
        /// gives ShapeCircle.png and ShapeCircle_select.png.
        /// </summary>
        public enum ShapeMode
        {
            Circle,
            Square,
            Triangle1,
            Triangle2,
            Rhombus,
            Parallelogram,
            Trapezoid,
            RoundedRectangle,
            Line,
        }

        /// <summary>
        /// Each name forms the icon name Line plus the name; for example, Dotted1 gives
        /// LineDotted1.png.
        /// </summary>
        public enum ShapeBorderLineStyle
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
        /// Unknown never gets an entry, so an arguments value of Unknown leaves the end-point lists
        /// unmarked.
        /// </summary>
        public enum LinePointStyle
        {
            Unknown,
            Flat,
            Arrow1,
            Arrow2,
            Square,
            Rhombus,
            Circle,
        }

        public event EventHandler<ShapePropertyEventArgs> OnShapeSelection;

        /// <summary>
        /// One instance carries every value and is raised on each change and each close.
        /// </summary>
        public ShapePropertyEventArgs shapePropertyEventArgs = new ShapePropertyEventArgs();

        public ShapeSubmenuControl()
        {
            InitializeComponent();
            ShapeSettings settings = App.DefaultSettings.PensoftAppSettings.ShapeSettings;
            shapePropertyEventArgs.SelectedShape = settings.SelectedShape;
            shapePropertyEventArgs.SelectedBorderLineColor = settings.SelectedBorderLineColor;
            shapePropertyEventArgs.SelectedBackgroundColor = settings.SelectedBackgroundColor;
            shapePropertyEventArgs.SelectedThickness = settings.SelectedThickness;
            shapePropertyEventArgs.SelectedBorderLineStyle = settings.SelectedBorderLineStyle;
            shapePropertyEventArgs.SelectedLinePointStartStyle = settings.SelectedLinePointStartStyle;
            shapePropertyEventArgs.SelectedLinePointEndStyle = settings.SelectedLinePointEndStyle;
            shapePropertyEventArgs.ShapeTranslucent = settings.ShapeTranslucent;
            // The lists must be filled before ShowArgs can find entries to mark.
            InitLists();
            ShowArgs();
            // The window reads the border colour from the list at once, so one is always marked.
            if (BorderLineColorView.SelectedValue == null)
            {
                // The entry carries exactly the colour from the settings and stays in the list
                // afterwards, so later ShowArgs calls can match it again.
                BorderLineColorItems.Add(new ShapeColorButton(shapePropertyEventArgs.SelectedBorderLineColor) { ShapePropertyType = BorderColorType, Text = Properties.Resources.Custom });
                BorderLineColorView.SelectedValue = BorderLineColorItems.Last();
            }

            DisplayTitle = GetTitle();
            IconImage = GetImagePath();
            SubmenuSquareMenuMode = SquareMenuMode.ShapeMode;
            ShowSubmenuOnFirstClick = false;
            HasSubmenuUI = true;
            // A cross cursor, unlike the arrow the other submenus set.
            SubmenuCursor = Cursors.Cross;
            Visibility = Visibility.Collapsed;
        }

        public static BitmapImage GetImagePath()
        {
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "Shape.png", UriKind.RelativeOrAbsolute));
        }

        public static string GetTitle()
        {
            return Properties.Resources.ResourceManager.GetString("Figure");
        }

        public void SetID(int id)
        {
            // SetID and GetID only write and read Id.
            Id = id;
        }

        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // ShowArgs runs before the base load, so the marks match any values written from
            // outside while the panel was hidden.
            shapePropertyEventArgs.IsClosing = false;
            ShowArgs();
            base.LoadSubmenu(location, refWidth, refHeight);
        }

        /// <summary>
        /// Marks in the lists what shapePropertyEventArgs holds after it was set from outside.
        /// </summary>
        internal void ShowShapeArgs()
        {
            // Lets a containing control re-mark the lists after writing shapePropertyEventArgs
            // directly, as the default settings submenu does in its LoadSubmenu.
            ShowArgs();
        }

        private void Publish()
        {
            // Clearing IsClosing here means a choice made after a close is not reported as a
            // close.
            shapePropertyEventArgs.IsClosing = false;
            OnShapeSelection?.Invoke(this, shapePropertyEventArgs);
        }

        public BitmapImage IconImage { get; set; }
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }

        public ObservableCollection<ShapeMenuButton> ShapeItems = new ObservableCollection<ShapeMenuButton>();
        public ObservableCollection<ShapeColorButton> BorderLineColorItems = new ObservableCollection<ShapeColorButton>();
        public ObservableCollection<ShapeColorButton> BackgroundColorItems = new ObservableCollection<ShapeColorButton>();
        public ObservableCollection<ShapeThicknessButton> ThicknessItems = new ObservableCollection<ShapeThicknessButton>();
        public ObservableCollection<BorderLineStyleButton> BorderLineStyleItems = new ObservableCollection<BorderLineStyleButton>();
        public ObservableCollection<LinePointStyleButton> LinePointStartItems = new ObservableCollection<LinePointStyleButton>();
        public ObservableCollection<LinePointStyleButton> LinePointEndItems = new ObservableCollection<LinePointStyleButton>();

        /// <summary>
        /// The two colour lists share ShapeColorButton, and the two end-point lists share
        /// LinePointStyleButton; these values tell ItemSelected which list an entry came from.
        /// </summary>
        private const int BorderColorType = 0;
        private const int BackgroundColorType = 1;
        private const int StartPoint = 0;
        private const int EndPoint = 1;

        private void InitLists()
        {
            foreach (ShapeMode shape in Enum.GetValues(typeof(ShapeMode)))
            {
                ShapeItems.Add(new ShapeMenuButton(shape) { Text = shape.ToString(), ImagePath = Globals.IconImageBasePath + "Shape" + shape + ".png", SelectedImagePath = Globals.IconImageBasePath + "Shape" + shape + "_select.png" });
            }
            // Both colour lists get the same palette, passed through
            // GetColorValueBasedOnCUDSetting, but as separate button objects.
            foreach (Color color in Globals.MenuColors.Select(Globals.GetColorValueBasedOnCUDSetting))
            {
                BorderLineColorItems.Add(new ShapeColorButton(color) { ShapePropertyType = BorderColorType });
                BackgroundColorItems.Add(new ShapeColorButton(color) { ShapePropertyType = BackgroundColorType });
            }
            // The fill may also be left empty.
            BackgroundColorItems.Add(new ShapeColorButton(Colors.Transparent) { ShapePropertyType = BackgroundColorType, Text = Properties.Resources.NoFill });
            // Icons are picked by index and text by value; for example, the first thickness uses
            // ThicknessIconPath(0).
            for (int i = 0; i < Globals.MenuThicknesses.Length; i++)
            {
                double thickness = Globals.MenuThicknesses[i];
                ThicknessItems.Add(new ShapeThicknessButton(thickness) { Text = thickness.ToString(), ImagePath = Globals.ThicknessIconPath(i) });
            }
            foreach (ShapeBorderLineStyle style in Enum.GetValues(typeof(ShapeBorderLineStyle)))
            {
                BorderLineStyleItems.Add(new BorderLineStyleButton(style) { Text = style.ToString(), ImagePath = Globals.IconImageBasePath + "Line" + style + ".png" });
            }
            foreach (LinePointStyle style in Enum.GetValues(typeof(LinePointStyle)))
            {
                if (style == LinePointStyle.Unknown)
                {
                    continue;
                }
                LinePointStartItems.Add(new LinePointStyleButton(style) { LinePointPosition = StartPoint, Text = style.ToString(), ImagePath = Globals.IconImageBasePath + "LineStart" + style + ".png" });
                LinePointEndItems.Add(new LinePointStyleButton(style) { LinePointPosition = EndPoint, Text = style.ToString(), ImagePath = Globals.IconImageBasePath + "LineEnd" + style + ".png" });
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
            // Entries are found by value, and a list whose value matches no entry loses its mark;
            // the thickness match uses exact double equality.
            ShapeView.SelectedItem = ShapeItems.FirstOrDefault(p => p.SelShape == shapePropertyEventArgs.SelectedShape);
            BorderLineColorView.SelectedValue = BorderLineColorItems.FirstOrDefault(p => p.ColorValue == shapePropertyEventArgs.SelectedBorderLineColor);
            BackgroundColorView.SelectedValue = BackgroundColorItems.FirstOrDefault(p => p.ColorValue == shapePropertyEventArgs.SelectedBackgroundColor);
            ThicknessView.SelectedItem = ThicknessItems.FirstOrDefault(p => p.ThicknessValue == shapePropertyEventArgs.SelectedThickness);
            BorderLineStyleView.SelectedItem = BorderLineStyleItems.FirstOrDefault(p => p.BorderLineStyleValue == shapePropertyEventArgs.SelectedBorderLineStyle);
            LinePointStartView.SelectedItem = LinePointStartItems.FirstOrDefault(p => p.LinePointStyleValue == shapePropertyEventArgs.SelectedLinePointStartStyle);
            LinePointEndView.SelectedItem = LinePointEndItems.FirstOrDefault(p => p.LinePointStyleValue == shapePropertyEventArgs.SelectedLinePointEndStyle);
            TranslucentCheckBox.IsChecked = shapePropertyEventArgs.ShapeTranslucent;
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
            // Each case writes one field; an entry of any other type returns before anything is
            // re-marked or raised.
            object item = (sender as FrameworkElement).DataContext;
            if (item is ShapeMenuButton shape)
            {
                shapePropertyEventArgs.SelectedShape = shape.SelShape;
            }
            else if (item is ShapeColorButton color)
            {
                if (color.ShapePropertyType == BorderColorType)
                {
                    shapePropertyEventArgs.SelectedBorderLineColor = color.ColorValue;
                }
                else
                {
                    shapePropertyEventArgs.SelectedBackgroundColor = color.ColorValue;
                }
            }
            else if (item is ShapeThicknessButton thickness)
            {
                shapePropertyEventArgs.SelectedThickness = thickness.ThicknessValue;
            }
            else if (item is BorderLineStyleButton border)
            {
                shapePropertyEventArgs.SelectedBorderLineStyle = border.BorderLineStyleValue;
            }
            else if (item is LinePointStyleButton point)
            {
                if (point.LinePointPosition == StartPoint)
                {
                    shapePropertyEventArgs.SelectedLinePointStartStyle = point.LinePointStyleValue;
                }
                else
                {
                    shapePropertyEventArgs.SelectedLinePointEndStyle = point.LinePointStyleValue;
                }
            }
            else
            {
                return;
            }
            // Re-marking first moves the mark to the new value before the window hears of the
            // change.
            ShowArgs();
            Publish();
        }

        private void TranslucentCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // An undetermined check box counts as false.
            shapePropertyEventArgs.ShapeTranslucent = TranslucentCheckBox.IsChecked == true;
            Publish();
        }

        private void SubMenuCloseBtn_PreviewMouseUp(object sender, InputEventArgs e)
        {
            OnPress(e, CloseSubmenu);
        }

        private void CloseSubmenu()
        {
            // Hides the panel first, then raises the shared arguments with IsClosing true.
            UnloadSubmenu();
            shapePropertyEventArgs.IsClosing = true;
            OnShapeSelection?.Invoke(this, shapePropertyEventArgs);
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
