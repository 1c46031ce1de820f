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
    /// The square menu's text tool: the font that new text boxes are written with.
    /// </summary>
    public partial class FontSubmenuControl : SubMenuBase, ISMSubmenuControl
    {
        public event EventHandler<FontPropertyEventArgs> FontPropertyAttributesChanged;

        public FontPropertyEventArgs fontPropEventArgs = new FontPropertyEventArgs();

        private readonly FontMenuView view;

        public BitmapImage IconImage { get; set; }
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }

        public FontSubmenuControl()
        {
            InitializeComponent();
            view = new FontMenuView(FontNameView, FontSizeView, FontStyleView, FontColorView, FontBgColorView, TranslucentCheckBox);
            ShowArgs();
            DisplayTitle = GetTitle();
            IconImage = GetImagePath();
            SubmenuSquareMenuMode = SquareMenuMode.FontControl;
            ShowSubmenuOnFirstClick = false;
            HasSubmenuUI = true;
            SubmenuCursor = Cursors.IBeam;
            Visibility = Visibility.Collapsed;
        }

        public static BitmapImage GetImagePath()
        {
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "Text.png", UriKind.RelativeOrAbsolute));
        }

        public static string GetTitle()
        {
            return Properties.Resources.ResourceManager.GetString("Text");
        }

        public void SetID(int id)
        {
            Id = id;
        }

        public int GetID()
        {
            return Id;
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }

        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            fontPropEventArgs.IsClosing = false;
            ShowArgs();
            base.LoadSubmenu(location, refWidth, refHeight);
        }

        private void ShowArgs()
        {
            view.Show(fontPropEventArgs);
        }

        /// <summary>
        /// Takes what the lists show into the arguments and tells the window.
        /// </summary>
        private void PublishChange()
        {
            if (view.Updating)
            {
                return;
            }
            view.Read(fontPropEventArgs);
            fontPropEventArgs.fontOpacity = view.Transparent ? (Globals.IsCUD() ? 0.6 : 0.5) : 1.0;
            fontPropEventArgs.IsClosing = false;
            FontPropertyAttributesChanged?.Invoke(this, fontPropEventArgs);
        }

        private void Font_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PublishChange();
        }

        private void TranslucentCheckBox_Click(object sender, RoutedEventArgs e)
        {
            PublishChange();
        }

        private void Item_PreviewClick(object sender, InputEventArgs e)
        {
            OnPress(e, () => ItemSelected(sender));
        }

        private void ItemSelected(object sender)
        {
            if (view.ItemPressed((sender as FrameworkElement).DataContext))
            {
                PublishChange();
            }
        }

        private void SubMenuCloseBtn_PreviewMouseUp(object sender, InputEventArgs e)
        {
            OnPress(e, CloseSubmenu);
        }

        private void CloseSubmenu()
        {
            UnloadSubmenu();
            fontPropEventArgs.IsClosing = true;
            FontPropertyAttributesChanged?.Invoke(this, fontPropEventArgs);
        }
    }
}
