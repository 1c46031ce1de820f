/*
 * Puts the shape lists in the settings tab and ties them to the shape settings being edited rather
 * than to drawing. Loading copies those settings into the embedded menu's arguments and marks them
 * in its lists. Each choice the menu reports is copied back field by field, and a close report
 * hides the panel.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// The default shape of the settings tab: the shape submenu's lists, writing into the shape
    /// settings being edited.
    /// </summary>
    public partial class ShapeDefaultSettingsSubmenuControl : SubMenuBase, ISMSubmenuControl
    {
        public BitmapImage IconImage { get; set; }
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }

        public ShapeDefaultSettingsSubmenuControl()
        {
            InitializeComponent();
            // Both flags are set, so this control and the embedded menu both run as settings-tab
            // menus.
            isMaintabSettings = true;
            shapeMenu.isMaintabSettings = true;
            // Every report of the embedded menu, choices and close alike, comes through this
            // handler.
            shapeMenu.OnShapeSelection += ShapeMenu_OnShapeSelection;
            DisplayTitle = ShapeSubmenuControl.GetTitle();
            SubmenuSquareMenuMode = SquareMenuMode.ShapeMode;
            HasSubmenuUI = true;
            SubmenuCursor = Cursors.Arrow;
            // Starts Hidden, which keeps its layout space, while UnloadSubmenu later uses
            // Collapsed, which does not.
            Visibility = Visibility.Hidden;
        }

        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // The arguments object is the menu's own, so filling it here changes what the menu
            // marks and later reports.
            ShapeSettings settings = MainTab.currentSettings.PensoftAppSettings.ShapeSettings;
            ShapePropertyEventArgs args = shapeMenu.shapePropertyEventArgs;
            args.SelectedShape = settings.SelectedShape;
            args.SelectedBorderLineColor = settings.SelectedBorderLineColor;
            args.SelectedBackgroundColor = settings.SelectedBackgroundColor;
            args.SelectedThickness = settings.SelectedThickness;
            args.SelectedBorderLineStyle = settings.SelectedBorderLineStyle;
            args.SelectedLinePointStartStyle = settings.SelectedLinePointStartStyle;
            args.SelectedLinePointEndStyle = settings.SelectedLinePointEndStyle;
            args.ShapeTranslucent = settings.ShapeTranslucent;
            // Must follow the copy above, or the lists would mark the previous values.
            shapeMenu.ShowShapeArgs();
            shapeMenu.Visibility = Visibility.Visible;
            // Placed by the shared helper instead of base.LoadSubmenu.
            Globals.LoadDefaultSubMenuHelper(this, location);
        }

        public override void UnloadSubmenu()
        {
            Visibility = Visibility.Collapsed;
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }

        /// <summary>
        /// Each choice goes into the settings being edited; the close button hides the panel.
        /// </summary>
        private void ShapeMenu_OnShapeSelection(object sender, ShapePropertyEventArgs e)
        {
            if (e.IsClosing)
            {
                UnloadSubmenu();
                return;
            }
            // All eight fields are written back on each report, though a press changes only one;
            // LoadSubmenu copies the same eight the other way.
            ShapeSettings settings = MainTab.currentSettings.PensoftAppSettings.ShapeSettings;
            settings.SelectedShape = e.SelectedShape;
            settings.SelectedBorderLineColor = e.SelectedBorderLineColor;
            settings.SelectedBackgroundColor = e.SelectedBackgroundColor;
            settings.SelectedThickness = e.SelectedThickness;
            settings.SelectedBorderLineStyle = e.SelectedBorderLineStyle;
            settings.SelectedLinePointStartStyle = e.SelectedLinePointStartStyle;
            settings.SelectedLinePointEndStyle = e.SelectedLinePointEndStyle;
            settings.ShapeTranslucent = e.ShapeTranslucent;
        }
    }
}
