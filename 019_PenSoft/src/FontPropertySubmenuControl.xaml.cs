using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.ElnoVo.Note;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// The font of a selected text object, opened from its context menu.
    /// </summary>
    public partial class FontPropertySubmenuControl : SubMenuBase, ISMSubmenuControl
    {
        public event EventHandler<FontPropEventArgs> FontPropertyAttributesChanged;

        private readonly FontPropEventArgs fontPropEventArgs = new FontPropEventArgs();
        private readonly FontMenuView view;

        public BitmapImage IconImage { get; set; }
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }

        public FontPropertySubmenuControl(TextInfoData textInfo)
        {
            InitializeComponent();
            view = new FontMenuView(FontNameView, FontSizeView, FontStyleView, FontColorView, FontBgColorView, TranslucentCheckBox);
            DisplayTitle = Properties.Resources.ResourceManager.GetString("Text");
            SubmenuSquareMenuMode = SquareMenuMode.FontSettingsMode;
            HasSubmenuUI = true;
            SubmenuCursor = Cursors.Arrow;
            Visibility = Visibility.Collapsed;
            SetAttributes(textInfo);
        }

        public int GetID()
        {
            return Id;
        }

        /// <summary>
        /// Shows the font of the given text object; nothing is sent to the window.
        /// </summary>
        public void SetAttributes(TextInfoData textInfo)
        {
            if (textInfo == null)
            {
                return;
            }
            fontPropEventArgs.fontName = textInfo.FontName;
            fontPropEventArgs.fontSize = textInfo.FontSize;
            fontPropEventArgs.fontColor = textInfo.FontColor;
            fontPropEventArgs.fontBackgroundColor = textInfo.BackgroundColor;
            fontPropEventArgs.fontBlock = textInfo.FontBold;
            fontPropEventArgs.fontItalic = textInfo.FontItalic;
            fontPropEventArgs.fontUnderline = textInfo.FontUnderline;
            fontPropEventArgs.fontTransparent = textInfo.Opacity < 1.0;
            view.Show(fontPropEventArgs);
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }

        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            fontPropEventArgs.IsClosing = false;
            base.LoadSubmenu(location, refWidth, refHeight);
        }

        private void PublishChange()
        {
            if (view.Updating)
            {
                return;
            }
            view.Read(fontPropEventArgs);
            fontPropEventArgs.isPropertyChange = true;
            fontPropEventArgs.visibilityChange = false;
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
