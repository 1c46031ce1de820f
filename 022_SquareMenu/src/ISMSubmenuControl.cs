using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace SquareMenu
{
    /// <summary>
    /// A control placed on a square menu button: its mode, icon, title and cursor, and the submenu
    /// it opens (if it has one).
    /// </summary>
    public interface ISMSubmenuControl
    {
        SquareMenuMode SubmenuSquareMenuMode { get; set; }

        BitmapImage IconImage { get; set; }

        bool ShowSubmenuOnFirstClick { get; set; }

        string DisplayTitle { get; set; }

        Cursor SubmenuCursor { get; set; }

        bool HasSubmenuUI { get; set; }

        void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85);

        void UnloadSubmenu();
    }
}
