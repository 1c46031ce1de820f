/*
 * A square-menu item that requests an undo and shows no panel of its own. Loading it from the
 * square menu raises OnUndoPropertyChanged with args of type UndoRequested, and does nothing when
 * no handler is attached. The static GetTitle and GetImagePath give the title resource and the
 * Undo.png icon, the same icon the constructor loads, to callers that have no instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for UndoControl.xaml
    /// </summary>
    public partial class UndoControl : SubMenuBase, ISMSubmenuControl
    {
        public event EventHandler<UndoControlEventArgs> OnUndoPropertyChanged;

        public UIElement ButtonContent { get; set; }

        public BitmapImage IconImage { get; set; }

        public SquareMenuMode SubmenuSquareMenuMode { get; set; }

        public bool ShowSubmenuOnFirstClick { get; set; }

        public bool HasSubmenuUI { get; set; }

        public Cursor SubmenuCursor { get; set; }

        public static string GetTitle()
        {
            return Properties.Resources.Undo;
        }

        public static BitmapImage GetImagePath()
        {
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "Undo.png", UriKind.RelativeOrAbsolute));
        }

        public UndoControl()
        {
            InitializeComponent();
            IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Undo.png", UriKind.RelativeOrAbsolute));
            SubmenuSquareMenuMode = SquareMenu.SquareMenuMode.UndoMode;
            ShowSubmenuOnFirstClick = true;
            this.HasSubmenuUI = false;
            this.SubmenuCursor = Cursors.Arrow;
        }

        public override void LoadSubmenu(System.Windows.Point location, double refWidth = 85, double refHeight = 85)
        {
            // A new args object is made on each load. The location and reference sizes are not
            // used.
            if (OnUndoPropertyChanged != null)
            {
                OnUndoPropertyChanged(this, new UndoControlEventArgs());
            }
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }
    }
}
