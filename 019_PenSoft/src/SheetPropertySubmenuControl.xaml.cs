/*
 * Builds three fixed option lists (six preset colours, four grid intervals, five image fits),
 * binds them to their views, and turns each item press, fit change or checkbox click into an
 * OnSheetPropertyChanged notice. One shared SheetPropertyEventArgs holds the latest colour, grid,
 * image and fit. Each notice is a new args object built from it, tagged with the kind that
 * changed. Closing sends one more with IsClosing set. The window works the other way through the
 * public Set…, UploadImage and Reset methods, and detaches the fit handler around its own fit
 * changes so they are not sent back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.SHPenData.Types;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// The sheet background tool of the square menu (and of the settings tab): background colour,
    /// grid, and a background image with its fit, or the screen as background on an overlay board.
    /// </summary>
    public partial class SheetPropertySubmenuControl : SubMenuBase, ISMSubmenuControl
    {
        /// <summary>
        /// The size the window reserves when it centres this submenu.
        /// </summary>
        public static readonly Size sheetPropertyViewSize = new Size(320, 420);

        /// <summary>
        /// Raised for each change the user makes and once more when the panel closes; handlers get
        /// a new args object built from sheetPropEventArgs rather than the shared instance itself.
        /// </summary>
        public event EventHandler<SheetPropertyEventArgs> OnSheetPropertyChanged;

        /// <summary>
        /// Running state of the panel: each handler writes only its own fields here, so a notice of
        /// one kind still carries the last values of the other kinds; LoadSubmenu resets only the
        /// kind and IsClosing, not these values.
        /// </summary>
        private readonly SheetPropertyEventArgs sheetPropEventArgs = new SheetPropertyEventArgs();

        /// <summary>
        /// Filled once in the constructor and bound as ItemsSource; SetSheetbackgroundIndex,
        /// SetSheetBackGroundImageIndex and ResetToDefaultSettings search or take the first entry
        /// of these lists, so their contents and order matter.
        /// </summary>
        public ObservableCollection<SheetBgColorButton> BackgroundColorItems;
        public ObservableCollection<SheetBgGridButton> BackgroundGridItems;
        public ObservableCollection<SheetBgImageButton> BackgroundImageItems;

        /// <summary>
        /// Set only when LoadSubmenu finds the panel in a window other than MainWindow; it is the
        /// window whose PreviewStylusDown handler has to be removed again.
        /// </summary>
        private Window hostWindow;

        /// <summary>
        /// Settings the square menu reads for this tool; the constructor fixes them to SheetMode,
        /// not shown on the first click, with its own UI and the arrow cursor.
        /// </summary>
        public BitmapImage IconImage { get; set; }
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }

        /// <summary>
        /// The part that shows the background image; the window asks it to show the image state.
        /// </summary>
        public SheetPropertySubmenuControl SheetPropertyControl
        {
            // Returns the control itself, so callers that ask for the image part get this same
            // instance.
            get { return this; }
        }

        public SheetPropertySubmenuControl()
        {
            // Must run before the lists are bound, because the named views such as
            // BackgroundColorView are created here.
            InitializeComponent();
            // The first entry, RGB 254,254,254, is the one ResetToDefaultSettings marks; matching
            // in SetSheetbackgroundIndex is by exact colour, so a sheet colour one step off in any
            // channel marks nothing.
            BackgroundColorItems = new ObservableCollection<SheetBgColorButton>
            {
                new SheetBgColorButton(Color.FromRgb(254, 254, 254)) { SheetProperty = SheetPropertyEventArgs.SheetPropertyType.SheetBgColor },
                new SheetBgColorButton(Color.FromRgb(255, 255, 204)) { SheetProperty = SheetPropertyEventArgs.SheetPropertyType.SheetBgColor },
                new SheetBgColorButton(Color.FromRgb(204, 255, 204)) { SheetProperty = SheetPropertyEventArgs.SheetPropertyType.SheetBgColor },
                new SheetBgColorButton(Color.FromRgb(204, 229, 255)) { SheetProperty = SheetPropertyEventArgs.SheetPropertyType.SheetBgColor },
                new SheetBgColorButton(Color.FromRgb(0, 64, 0)) { SheetProperty = SheetPropertyEventArgs.SheetPropertyType.SheetBgColor },
                new SheetBgColorButton(Color.FromRgb(0, 0, 0)) { SheetProperty = SheetPropertyEventArgs.SheetPropertyType.SheetBgColor },
            };
            BackgroundGridItems = new ObservableCollection<SheetBgGridButton>();
            // Interval 0 stands for no grid: it gets an empty dash list and the localized NotSet
            // caption, and as the first entry it is the reset choice; other intervals get the dash
            // list {2, 2} and their number as caption, e.g. 20 gives text "20" and icon
            // Grid20.png.
            foreach (int interval in new[] { 0, 10, 20, 40 })
            {
                BackgroundGridItems.Add(new SheetBgGridButton
                {
                    BgGridInterval = interval,
                    BgGridDash = interval == 0 ? new List<double>() : new List<double> { 2, 2 },
                    Text = interval == 0 ? Properties.Resources.ResourceManager.GetString("NotSet") : interval.ToString(),
                    ImagePath = Globals.IconImageBasePath + "Grid" + interval + ".png",
                    SheetProperty = SheetPropertyEventArgs.SheetPropertyType.SheetBgGrid,
                });
            }
            BackgroundImageItems = new ObservableCollection<SheetBgImageButton>();
            // Caption and icon both come from the enum name, e.g. FitSheet gives text "FitSheet"
            // and icon FitFitSheet.png; no entry is selected at first, so nothing is marked until
            // the window or BgImageCheckbox_Click picks one.
            foreach (FitTypes fitType in new[] { FitTypes.Center, FitTypes.FitSheet, FitTypes.Arrange, FitTypes.Horizontal, FitTypes.Vertical })
            {
                BackgroundImageItems.Add(new SheetBgImageButton(fitType)
                {
                    Text = fitType.ToString(),
                    ImagePath = Globals.IconImageBasePath + "Fit" + fitType + ".png",
                    SheetProperty = SheetPropertyEventArgs.SheetPropertyType.SheetBgImage,
                });
            }
            BackgroundColorView.ItemsSource = BackgroundColorItems;
            BackgroundGridView.ItemsSource = BackgroundGridItems;
            BackgroundImageView.ItemsSource = BackgroundImageItems;
            // Only the fit list is driven by SelectionChanged; colour and grid items are handled
            // through Item_PreviewClick instead.
            RegisterSelectionChangedFitType();

            DisplayTitle = GetTitle();
            IconImage = GetImagePath();
            SubmenuSquareMenuMode = SquareMenuMode.SheetMode;
            ShowSubmenuOnFirstClick = false;
            HasSubmenuUI = true;
            SubmenuCursor = Cursors.Arrow;
            Visibility = Visibility.Collapsed;
        }

        public static BitmapImage GetImagePath()
        {
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "SheetSetup.png", UriKind.RelativeOrAbsolute));
        }

        public static string GetTitle()
        {
            return Properties.Resources.ResourceManager.GetString("SheetSetup");
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }

        /// <summary>
        /// Marks the colour of the current sheet; a colour not in the list leaves none marked.
        /// </summary>
        public void SetSheetbackgroundIndex(Color backgroundColor)
        {
            // Colour equality includes alpha, so the same RGB with a different alpha also marks
            // nothing.
            BackgroundColorView.SelectedItem = BackgroundColorItems.FirstOrDefault(p => p.ColorValue == backgroundColor);
        }

        /// <summary>
        /// Marks the fit of the current background image; NONE marks nothing.
        /// </summary>
        public void SetSheetBackGroundImageIndex(FitTypes fitType)
        {
            // Setting SelectedItem raises SelectionChanged, so unless
            // UnRegisterSelectionChangedFitType was called first, this publishes a SheetBgImage
            // notice.
            BackgroundImageView.SelectedItem = BackgroundImageItems.FirstOrDefault(p => p.selecedFitType == fitType);
        }

        public void RegisterSelectionChangedFitType()
        {
            // Removing before adding keeps exactly one subscription however often this is called,
            // so a repeated register never sends each fit change twice.
            BackgroundImageView.SelectionChanged -= BackgroundImageView_SelectionChanged;
            BackgroundImageView.SelectionChanged += BackgroundImageView_SelectionChanged;
        }

        /// <summary>
        /// While the window sets the fit itself, a change of the marked fit is not sent back.
        /// </summary>
        public void UnRegisterSelectionChangedFitType()
        {
            BackgroundImageView.SelectionChanged -= BackgroundImageView_SelectionChanged;
        }

        /// <summary>
        /// Shows the image state: the image box is ticked and the fit list can be used.
        /// </summary>
        public void SetBackgroundImage()
        {
            BackgroundImageView.IsEnabled = true;
        }

        /// <summary>
        /// Loads the image file as the background image to show; an unreadable file leaves none.
        /// </summary>
        public void UploadImage(string filePath)
        {
            // A null, empty or missing path clears the preview and the image held for notices, but
            // leaves the text in ImageTextBox as it was.
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                imgBackgroundImage.Source = null;
                sheetPropEventArgs.SheetBgImage = null;
                return;
            }
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole file during EndInit, so the file is not held open
                // afterwards and a decode error is raised here, inside the try, rather than later.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(filePath, UriKind.Absolute);
                image.EndInit();
                imgBackgroundImage.Source = image;
                sheetPropEventArgs.SheetBgImage = image;
                // The path text changes only when the image loaded.
                ImageTextBox.Text = filePath;
            }
            catch (Exception)
            {
                imgBackgroundImage.Source = null;
                sheetPropEventArgs.SheetBgImage = null;
            }
        }

        public void ClearImagePath()
        {
            ImageTextBox.Text = string.Empty;
            imgBackgroundImage.Source = null;
            sheetPropEventArgs.SheetBgImage = null;
        }

        /// <summary>
        /// An unticked image box drops the image that was chosen.
        /// </summary>
        public void RemoveImageOnUncheck()
        {
            if (BgImageCheckbox.IsChecked != true)
            {
                ClearImagePath();
            }
        }

        /// <summary>
        /// Back to a plain sheet: the first colour, no grid, no image.
        /// </summary>
        public void ResetToDefaultSettings()
        {
            // First() needs non-empty lists, which the constructor guarantees: this marks the
            // near-white colour and the interval-0 grid, and no notice is raised.
            BackgroundColorView.SelectedItem = BackgroundColorItems.First();
            BackgroundGridView.SelectedItem = BackgroundGridItems.First();
            BgImageCheckbox.IsChecked = false;
            BgScreenCaptureCheckbox.IsChecked = false;
            // Clearing the fit selection raises SelectionChanged, but the handler ignores a null
            // item, so nothing is published.
            BackgroundImageView.SelectedItem = null;
            ClearImagePath();
        }

        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // Each opening starts with kind None, so closing without a choice reports None;
            // colour, grid and image values from earlier openings remain in the args.
            sheetPropEventArgs.IsClosing = false;
            sheetPropEventArgs.sheetpropertytype = SheetPropertyEventArgs.SheetPropertyType.None;
            base.LoadSubmenu(location, refWidth, refHeight);
            // Hosted outside the main window (the settings tab), a stylus press outside the panel
            // closes it.
            Window window = Window.GetWindow(this);
            // MainWindow is left out, so only other host windows close the panel on an outside
            // press; removing before adding avoids a double subscription when the panel is
            // reopened.
            if (window != null && !(window is MainWindow))
            {
                hostWindow = window;
                hostWindow.PreviewStylusDown -= HostWindow_PreviewStylusDown;
                hostWindow.PreviewStylusDown += HostWindow_PreviewStylusDown;
            }
        }

        public void UnRegisterStylusDownEventsForClose()
        {
            // Clearing hostWindow lets the next LoadSubmenu pick up whatever window then hosts the
            // panel.
            if (hostWindow != null)
            {
                hostWindow.PreviewStylusDown -= HostWindow_PreviewStylusDown;
                hostWindow = null;
            }
        }

        private void HostWindow_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            // The position is in this control's coordinates, so the panel spans 0..ActualWidth by
            // 0..ActualHeight; with a 320-wide panel X = -5 or 330 closes it, and a press exactly
            // on an edge counts as inside.
            Point p = e.GetPosition(this);
            if (p.X < 0 || p.Y < 0 || p.X > ActualWidth || p.Y > ActualHeight)
            {
                CloseSubmenu();
            }
        }

        private void Publish(SheetPropertyEventArgs.SheetPropertyType type)
        {
            sheetPropEventArgs.sheetpropertytype = type;
            sheetPropEventArgs.IsClosing = false;
            OnSheetPropertyChanged?.Invoke(this, new SheetPropertyEventArgs(sheetPropEventArgs));
        }

        private void Item_PreviewClick(object sender, InputEventArgs e)
        {
            OnPress(e, () => ItemSelected(sender));
        }

        private void ItemSelected(object sender)
        {
            // The element's DataContext is the bound list item; an item of any other type matches
            // neither branch and is ignored.
            object item = (sender as FrameworkElement).DataContext;
            if (item is SheetBgColorButton color)
            {
                BackgroundColorView.SelectedItem = color;
                // Only the colour field is written; Publish then tags the notice SheetBgColor and
                // the grid and image values ride along unchanged.
                sheetPropEventArgs.BackgroundSelectedColor = color.ColorValue;
                Publish(SheetPropertyEventArgs.SheetPropertyType.SheetBgColor);
            }
            else if (item is SheetBgGridButton grid)
            {
                BackgroundGridView.SelectedItem = grid;
                // Interval and dash travel together; interval 0 with its empty dash list means no
                // grid.
                sheetPropEventArgs.SelectedBgGridInterval = grid.BgGridInterval;
                sheetPropEventArgs.SelectedBgGridDash = grid.BgGridDash;
                Publish(SheetPropertyEventArgs.SheetPropertyType.SheetBgGrid);
            }
        }

        private void BackgroundImageView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, as after a reset, publishes nothing.
            if (BackgroundImageView.SelectedItem is SheetBgImageButton fit)
            {
                sheetPropEventArgs.BackgroundSelectedImage = fit.selecedFitType;
                Publish(SheetPropertyEventArgs.SheetPropertyType.SheetBgImage);
            }
        }

        /// <summary>
        /// Ticking the box asks for an image file (a cancelled dialog unticks it again); unticking
        /// drops the image. Either way the window is told.
        /// </summary>
        private void BgImageCheckbox_Click(object sender, RoutedEventArgs e)
        {
            if (BgImageCheckbox.IsChecked == true)
            {
                var dialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "Image files|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff",
                };
                if (dialog.ShowDialog() != true)
                {
                    BgImageCheckbox.IsChecked = false;
                    return;
                }
                UploadImage(dialog.FileName);
                // With no fit chosen yet, Center is marked while the handler is detached, so no
                // separate SheetBgImage notice goes out; the single notice below carries both
                // image and fit.
                if (BackgroundImageView.SelectedItem == null)
                {
                    UnRegisterSelectionChangedFitType();
                    SetSheetBackGroundImageIndex(FitTypes.Center);
                    RegisterSelectionChangedFitType();
                }
                // The fit is read back from the view, so a fit chosen earlier is kept rather than
                // replaced by Center.
                sheetPropEventArgs.BackgroundSelectedImage = (BackgroundImageView.SelectedItem as SheetBgImageButton).selecedFitType;
            }
            else
            {
                // Unticking clears path and image, so the notice below carries SheetBgImage null.
                ClearImagePath();
            }
            Publish(SheetPropertyEventArgs.SheetPropertyType.SheetBgImage);
        }

        private void BgScreenCaptureCheckbox_Click(object sender, RoutedEventArgs e)
        {
            // Only the kind is set before sending; the screen-capture checkbox state is not
            // written into the args here.
            Publish(SheetPropertyEventArgs.SheetPropertyType.SheetBgImage);
        }

        private void SubMenuCloseBtn_PreviewMouseUp(object sender, InputEventArgs e)
        {
            OnPress(e, CloseSubmenu);
        }

        private void CloseSubmenu()
        {
            // UnloadSubmenu runs before the closing notice, so handlers see the panel already
            // unloaded.
            UnloadSubmenu();
            // The last kind chosen goes with the closing notice, so the window applies it to all
            // selected sheets; None when nothing was chosen.
            sheetPropEventArgs.IsClosing = true;
            OnSheetPropertyChanged?.Invoke(this, new SheetPropertyEventArgs(sheetPropEventArgs));
        }
    }
}
