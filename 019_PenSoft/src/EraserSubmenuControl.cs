/*
 * Provides the eraser submenu: four eraser sizes plus a recycle entry (size -1), shown in
 * EraserView. A mouse, touch or stylus click sets the view's selected item. The SelectionChanged
 * handler then copies the size into one shared EraserEventArgs and raises OnEraserSizeChanged.
 * defaultEraserSize remembers the last real size, so the view can be pointed back at it after the
 * recycle entry or on reload. Isselected turns true only after the view's first Loaded pass. From
 * then on, a selection also closes the submenu and raises the event again with IsClosing set.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using SquareMenu;
using System.Windows;
using System.Linq;
using System;
using Sharp.RenbeTix.ElnoVo.Note;

namespace PenSoft
{
    /// <summary>
    /// Eraser Submenu Control
    /// </summary>
    public partial class EraserSubmenuControl : SubMenuBase, ISMSubmenuControl
    {

        /// <summary>
        /// Both raising sites in this class invoke this event directly, so a handler must be
        /// attached before the view is loaded.
        /// </summary>
        public event System.EventHandler<EraserEventArgs> OnEraserSizeChanged;
        #region Properties
        /// <summary>
        /// Item order matters: SetEraserSelection picks entries by index, 0 to 4 for sizes 20, 40,
        /// 60, 80 and -1.
        /// </summary>
        public ObservableCollection<EraserSizeClass> EraserItemsList;
        /// <summary>
        /// Must be set before the list view loads, because SetEraserSelection calls into it.
        /// </summary>
        public MainWindow mainwnd;                      // Reference Of MainWindow
        public System.Windows.UIElement ButtonContent { get; set; }
        public BitmapImage IconImage { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }
        public bool HasSubmenuUI { get; set; }
        public System.Windows.Input.Cursor SubmenuCursor { get; set; }
        #endregion

        private SHCanvas objectcanvas;
        private List<double> defaultEraserSizes = new List<double>(new double[] { 20, 40, 60, 80 });
        /// <summary>
        /// Last chosen real size, starting from the app setting. Every assignment in this class
        /// skips -1, so the recycle entry is never restored as the selection.
        /// </summary>
        private double defaultEraserSize = PenSoft.App.DefaultSettings.PensoftAppSettings.EraserSize;
        /// <summary>
        /// False until EraserView has loaded once. While it is false, selection changes report a
        /// size without closing the submenu.
        /// </summary>
        private bool Isselected = false;
        /// <summary>
        /// One instance is reused for every event, so IsClosing keeps the value set last until
        /// LoadSubmenu clears it.
        /// </summary>
        public EraserEventArgs eraserArgs = new EraserEventArgs();

        #region Constructors
        /// <summary>
        /// Submenu control for Eraser
        /// </summary>
        /// <param name="ocanvas">Object canvas</param>
        /// <param name="eraserSize">Eraser Size</param>
        /// <param name="w">Reference Of MainWindow</param>
        public EraserSubmenuControl(SHCanvas ocanvas, double eraserSize, MainWindow w = null)
        {
            mainwnd = w;
            objectcanvas = ocanvas;
            // Must run before InitEraserProperty, which binds the item list to EraserView, a
            // control created here.
            InitializeComponent();
            InitEraserProperty();
            DisplayTitle = Properties.Resources.Eraser;
            // Replaces the starting size of 20 that InitEraserProperty set with the caller's
            // value.
            this.eraserArgs.EraserSize = eraserSize;

            SubmenuSquareMenuMode = SquareMenuMode.EraseMode;
            ShowSubmenuOnFirstClick = false;
            this.Visibility = System.Windows.Visibility.Collapsed;
            HasSubmenuUI = true;
            try
            {
                // Loads the eraser cursor from the SquareMenu assembly's resources; if the stream
                // cannot be read, the plain arrow cursor is used instead.
                System.Windows.Resources.StreamResourceInfo sri = System.Windows.Application.GetResourceStream(new System.Uri("pack://application:,,,/SquareMenu;component/Resources/Icons/Cursor-EraserM.cur", UriKind.Absolute));
                SubmenuCursor = new System.Windows.Input.Cursor(sri.Stream);
            }
            catch (System.IO.IOException)
            {
                SubmenuCursor = System.Windows.Input.Cursors.Arrow;
            }

            // Picks the icon from the current size; a size other than 20, 40, 60 or 80 leaves
            // IconImage unset here.
            SetSquaremenuIcon(new System.Windows.Media.SolidColorBrush(), false);
            // Removing before adding keeps the handler attached only once, even if this runs twice
            // on the same view.
            this.EraserView.SelectionChanged -= EraserView_SelectionChanged;
            this.EraserView.SelectionChanged += EraserView_SelectionChanged; ;
        }
        #endregion

        #region Public Members
        public void SetID(int id)
        {
            Id = id;
        }

        public int GetID()
        {
            return Id;
        }

        public static string GetTitle()
        {
            return Properties.Resources.Eraser;
        }

        /// <summary>
        /// Maps a size to its icon by exact match. Any other value, such as -1 or 30, falls through
        /// to the large icon.
        /// </summary>
        public static BitmapImage GetImagePath(double eraserSize)
        {
            if (eraserSize == 20)
                return new BitmapImage(new System.Uri(Globals.IconImageBasePath + "eraser-extrasmall.png", System.UriKind.RelativeOrAbsolute));
            else if (eraserSize == 40)
                return new BitmapImage(new System.Uri(Globals.IconImageBasePath + "eraser-small.png", System.UriKind.RelativeOrAbsolute));
            else if (eraserSize == 60)
                return new BitmapImage(new System.Uri(Globals.IconImageBasePath + "eraser-medium.png", System.UriKind.RelativeOrAbsolute));
            else
                return new BitmapImage(new System.Uri(Globals.IconImageBasePath + "eraser-large.png", System.UriKind.RelativeOrAbsolute));
        }
        #endregion

        #region Overiden Base Class Members
        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // The base always receives 85 by 85, whatever refWidth and refHeight were passed.
            base.LoadSubmenu(location, 85, 85);
            // Clears the flag left by the last close, so size events from this session are not
            // read as closing.
            this.eraserArgs.IsClosing = false;
            // Selects the item whose size equals the remembered one; with no match, FirstOrDefault
            // gives null and the selection is cleared.
            this.EraserView.SelectedItem = EraserItemsList.FirstOrDefault(p => p.EraserSize == defaultEraserSize);
        }

        #endregion
        #region Methods
        // Added to set eraser size from external application
        public void SetEraserSizeFromExternalApp(double eraserSize)
        {
            // -1 means keep the current size. Any other value becomes both the event size and the
            // remembered size; for example, 60 leads to the medium item being selected.
            if (eraserSize != -1)
            {
                this.eraserArgs.EraserSize = defaultEraserSize = eraserSize;
            }
            // Runs even for -1, pointing the view back at the remembered size.
            this.EraserView.SelectedItem = EraserItemsList.FirstOrDefault(p => p.EraserSize == defaultEraserSize);
            SetSquaremenuIcon(new System.Windows.Media.SolidColorBrush(), true);
        }

        public void SetSquaremenuIcon(System.Windows.Media.Brush titleColor, bool updateSquaremenuIcon)
        {
            // Matches on the text form of the size, so 20.0 reads as "20". A value of -1, or any
            // other unlisted value, hits default and keeps the previous icon.
            switch (this.eraserArgs.EraserSize.ToString())
            {
                case "20": this.IconImage = new BitmapImage(new System.Uri(Globals.IconImageBasePath + "eraser-extrasmall.png", System.UriKind.RelativeOrAbsolute)); break;
                case "40": this.IconImage = new BitmapImage(new System.Uri(Globals.IconImageBasePath + "eraser-small.png", System.UriKind.RelativeOrAbsolute)); break;
                case "60": this.IconImage = new BitmapImage(new System.Uri(Globals.IconImageBasePath + "eraser-medium.png", System.UriKind.RelativeOrAbsolute)); break;
                case "80": this.IconImage = new BitmapImage(new System.Uri(Globals.IconImageBasePath + "eraser-large.png", System.UriKind.RelativeOrAbsolute)); break;
                default: break;
            }
        }

        public void InitEraserProperty()
        {
            InitEraserMenu();
            this.EraserView.DataContext = EraserItemsList;
            // Starting size, until the constructor replaces it.
            this.eraserArgs.EraserSize = 20;
        }
        private void InitEraserMenu()
        {
            // Five entries in a fixed order; the last one, size -1, is the recycle entry rather
            // than a real eraser width.
            EraserItemsList = new ObservableCollection<EraserSizeClass> { };
            EraserItemsList.Add(new EraserSizeClass() { ImagePath = "../SubmenuControls/Resources/Icons/eraser-extrasmall.png", Text = Properties.Resources.ExtraSmall, EraserSize = 20 });
            EraserItemsList.Add(new EraserSizeClass() { ImagePath = "../SubmenuControls/Resources/Icons/eraser-small.png", Text = Properties.Resources.Small, EraserSize = 40 });
            EraserItemsList.Add(new EraserSizeClass() { ImagePath = "../SubmenuControls/Resources/Icons/eraser-medium.png", Text = Properties.Resources.Medium, EraserSize = 60 });
            EraserItemsList.Add(new EraserSizeClass() { ImagePath = "../SubmenuControls/Resources/Icons/eraser-large.png", Text = Properties.Resources.Large, EraserSize = 80 });
            EraserItemsList.Add(new EraserSizeClass() { ImagePath = "../SubmenuControls/Resources/Icons/Trash.png", Text = Properties.Resources.Recycle, EraserSize = -1 });
        }

        private void EraserView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selections made while the view is not loaded or not visible, such as the
            // ones set in the constructor or on a collapsed control.
            if (this.EraserView.IsLoaded && this.EraserView.IsVisible)
            {
                EraserSizeClass esc = this.EraserView.SelectedItem as EraserSizeClass;
                if (esc != null)
                {
                    this.eraserArgs.EraserSize = esc.EraserSize;
                    // Sent before any close, so listeners get the new size (including -1 for the
                    // recycle entry) together with IsClosing as last set.
                    this.OnEraserSizeChanged(this, eraserArgs);

                    // Only after the first Loaded pass does a selection close the submenu; the
                    // selection made during loading does not.
                    if (Isselected)
                    {
                        UnloadSubmenu();
                        PublishClosingEvent();
                    }

                    // The recycle entry is an action, not a size: the remembered size stays, and
                    // the view is pointed back at it. That re-enters this handler if the view is
                    // still loaded and visible. Example: remembered 40, user taps recycle,
                    // listeners get -1, then the 40 item is selected again.
                    if (esc.EraserSize != -1)
                    {
                        defaultEraserSize = esc.EraserSize;
                    }
                    else
                    {
                        this.EraserView.SelectedItem = EraserItemsList.FirstOrDefault(p => p.EraserSize == defaultEraserSize);
                    }



                }
            }
        }

        /// <summary>
        /// Item preview click
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Mouse e</param>
        private void Item_PreviewClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Item selected
        /// </summary>
        /// <param name="sender">Object</param>
        private void ItemSelected(object sender)
        {
            //Get the DataContext of the parent Grid (which represents the selected item)
            Object context = (sender as System.Windows.FrameworkElement).DataContext;
            // The sender's DataContext must be one of the EraserItemsList entries, because its
            // index is looked up and used to choose the item.
            if (context != null)
            {
                // Tapping the item that is already selected raises no SelectionChanged, so the
                // submenu is closed here directly.
                if (this.EraserView.SelectedItem != null && EraserView.SelectedItem == EraserItemsList[EraserItemsList.IndexOf(context as EraserSizeClass)])
                {
                    UnloadSubmenu();
                    PublishClosingEvent();
                }

                this.EraserView.SelectedItem = EraserItemsList[EraserItemsList.IndexOf(context as EraserSizeClass)];
            }
        }

        /// <summary>
        /// Publish closing Event
        /// </summary>
        private void PublishClosingEvent()
        {
            // Stays true on the shared args until LoadSubmenu resets it, so size events sent in
            // between also carry IsClosing true.
            this.eraserArgs.IsClosing = true;
            this.OnEraserSizeChanged(this, eraserArgs);
        }

        /// <summary>
        /// PreviewMouseDown Event to close the control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubMenuCloseBtn_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Hides the submenu first, then tells listeners through the same event that reports
            // size changes.
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        /// <summary>
        /// Eraser List View Loaded
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void EraserView_Loaded(object sender, RoutedEventArgs e)
        {
            SetEraserSelection();
            // Set after SetEraserSelection, so the selection made while loading does not close the
            // submenu.
            Isselected = true;
        }

        private void SetEraserSelection()
        {
            // Requires mainwnd, which the constructor allows to be null.
            mainwnd.CreateCacheWithoutErasableImage();

            EraserSizeClass esc = EraserView.SelectedItem as EraserSizeClass;
            double _eraserSize = this.eraserArgs.EraserSize;
            // A zero or negative size falls back to the app's default eraser size before the item
            // is chosen.
            if (_eraserSize <= 0)
                _eraserSize = PenSoft.App.DefaultSettings.PensoftAppSettings.EraserSize;

            int size;
            // With nothing selected, the current size decides the item and also becomes the
            // remembered size.
            if (esc == null)
            {
                // Convert rounds to the nearest whole number, so 39.6 becomes 40 and selects the
                // small item.
                size = Convert.ToInt16(_eraserSize);
                defaultEraserSize = _eraserSize;
            }
            else
                size = Convert.ToInt16(esc.EraserSize);

            // Chooses the item index by size; an unmatched size such as 30 selects the first,
            // extra-small item. Case -1 is reached only through a selected recycle item, since a
            // non-positive current size was replaced above.
            switch (size)
            {
                case 20:
                    EraserView.SelectedItem = EraserItemsList[0];
                    break;
                case 40:
                    EraserView.SelectedItem = EraserItemsList[1];
                    break;
                case 60:
                    EraserView.SelectedItem = EraserItemsList[2];
                    break;
                case 80:
                    EraserView.SelectedItem = EraserItemsList[3];
                    break;
                case -1:
                    EraserView.SelectedItem = EraserItemsList[4];
                    break;
                default:
                    EraserView.SelectedItem = EraserItemsList[0];
                    break;
            }

        }

        /// <summary>
        /// Item touch preview click
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Touch e</param>
        private void Item_PreviewClick(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Touch clicks take the same path as mouse clicks and are marked handled the same way.
            ItemSelected(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Item stylus prewview click
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Stylus e</param>
        private void Item_PreviewClick(object sender, System.Windows.Input.StylusEventArgs e)
        {
            // Stylus clicks take the same path as mouse clicks.
            ItemSelected(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Touch Event to close the control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubMenuCloseBtn_PreviewMouseDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Touch close works the same way as the mouse close: hide, then publish closing.
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        /// <summary>
        /// Stylus Event to close the control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubMenuCloseBtn_PreviewMouseDown(object sender, System.Windows.Input.StylusEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }
        #endregion
    }

    /// <summary>
    /// Eraser Size Class
    /// </summary>
    public class EraserSizeClass
    {
        #region Properties
        /// <summary>Text</summary>
        public string Text { get; set; }
        /// <summary>Image Path</summary>
        public string ImagePath { get; set; }
        /// <summary>Eraser Size</summary>
        public double EraserSize { get; set; }
        #endregion
        #region Constructors
        /// <summary>
        /// Stores the values as given; an EraserSize of -1 marks the recycle entry in the submenu's
        /// list.
        /// </summary>
        public EraserSizeClass(string text, string image, double eraserSize)
        {
            Text = text;
            ImagePath = image;
            EraserSize = eraserSize;
        }

        public EraserSizeClass()
        {
        }
        #endregion

    }

    /// <summary>
    /// Eraser Event Argument
    /// </summary>
    public class EraserEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        /// <summary>
        /// Eraser Event Size
        /// </summary>
        public double EraserSize { get; set; }

        /// <summary>
        /// Filled only by the list constructor. With the other constructors it stays empty, and
        /// IsSizeExists returns false for every size.
        /// </summary>
        private List<double> lstOfdefaultEraserSize = new List<double>();

        /// <summary>
        /// Constructor : Eraser Event Arg
        /// </summary>
        public EraserEventArgs() : base(SMSubmenuEventArgsType.ERASER) { }

        /// <summary>
        /// Constructor : Eraser Event Arg
        /// </summary>
        public EraserEventArgs(List<double> defaultEraserSizes) : base(SMSubmenuEventArgsType.ERASER)
        {
            // Copies the list, so later changes to the caller's list do not affect this lookup.
            lstOfdefaultEraserSize = new List<double>(defaultEraserSizes);
        }
        /// <summary>
        /// Constructor : Eraser Event Arg with Size
        /// </summary>
        /// <param name="EraserSize">Eraser Size</param>
        public EraserEventArgs(double EraserSize) : base(SMSubmenuEventArgsType.ERASER)
        {
            this.EraserSize = EraserSize;
        }

        public bool IsSizeExists(double eraserSize)
        {
            // Uses exact double equality, so 40 matches 40.0 but not 39.9.
            return lstOfdefaultEraserSize.Contains(eraserSize);
        }
    }
}
