/*
 * Provides a submenu control that does nothing. Every property is a plain auto-property, and the
 * load, unload and icon methods have empty bodies. An instance can therefore be passed wherever a
 * submenu control is expected, and opening or closing it changes nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SquareMenu;



namespace PenSoft
{
    internal class DummySubmenuControl : SubMenuBase, ISMSubmenuControl
    {
        public UIElement ButtonContent { get; set; }
        public BitmapImage IconImage { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }


        public DummySubmenuControl()
        {
        }

        /// <summary>
        /// The location and reference sizes are ignored, and nothing is drawn.
        /// </summary>
        public override void LoadSubmenu(Point submenuLoadLocation, double refWidth = 85,
                double refHeight = 85)
        {
        }

        public override void UnloadSubmenu()
        {
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }
    }
}
