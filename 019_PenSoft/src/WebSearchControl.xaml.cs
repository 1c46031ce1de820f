/*
 * A search panel opened from the square menu. The user types text and picks an engine from a list
 * read by Globals.DeSerializeSearchEngine, and the query is put into that engine's URL and started
 * as a process. LoadSubmenu opens the panel empty and ShowWebSearchDialog opens it with a given
 * word; both show it through the base class and raise OnWebSearchPropertyChanged. The search
 * button, the Enter key, and the close and cancel handlers all unload the panel, which clears the
 * text. They then publish a closing event through the shared prop args with IsClosing set.
 */
using SquareMenu;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PenSoft
{
    public partial class WebSearchControl : SubMenuBase, ISMSubmenuControl
    {
        public event EventHandler<WebSearchControlEventArgs> OnWebSearchPropertyChanged;
        public UIElement ButtonContent { get; set; }

        public BitmapImage IconImage { get; set; }

        public SquareMenuMode SubmenuSquareMenuMode { get; set; }

        public bool ShowSubmenuOnFirstClick { get; set; }

        public bool HasSubmenuUI { get; set; }

        public Cursor SubmenuCursor { get; set; }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }

        public static string GetTitle()
        {
            return Properties.Resources.WebSearch;
        }

        public static BitmapImage GetImagePath()
        {
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "46_WEB search.png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Reused for every closing event. LoadSubmenu resets its IsClosing flag to false, so the
        /// next close sets it again.
        /// </summary>
        WebSearchControlEventArgs prop = new WebSearchControlEventArgs();

        public WebSearchControl()
        {
            InitializeComponent();
            SubmenuSquareMenuMode = SquareMenu.SquareMenuMode.WebSearch;
            ShowSubmenuOnFirstClick = true;
            this.DisplayTitle = Properties.Resources.WebSearch;
            IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "46_WEB search.png", UriKind.RelativeOrAbsolute));
            this.HasSubmenuUI = true;
            this.SubmenuCursor = Cursors.Arrow;
            this.txtSearch.Text = string.Empty;
            // Stays hidden until LoadSubmenu or ShowWebSearchDialog shows it.
            this.Visibility = Visibility.Hidden;
        }

        private void SubMenuCloseBtn_Click(object sender, RoutedEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        /// <summary>
        /// The trimmed text is percent-escaped and replaces each %s in the selected engine's URL.
        /// For example, "a b" with a template ending in q=%s gives q=a%20b. The usage log entry is
        /// written only after Process.Start returns, and any exception from starting or logging is
        /// dropped.
        /// </summary>
        private void SearchText()
        {
            string str = Uri.EscapeDataString(txtSearch.Text.Trim());
            string uRL = (cmbSearchEngine.SelectedItem as SearchEngine).URL;
            string URL = uRL.Replace("%s", str);
            try
            {
                if (txtSearch.Text.Length > 0)
                {
                    Process.Start(URL);
                }
                else
                {
                    return;
                }
                App.UsageLog.TrackGeneric("\"Web Search\" is executed");
            }
            catch { }
        }
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // A search needs non-empty text and a selected engine; otherwise the panel stays open,
            // and the click is still marked handled.
            if ((null != txtSearch) && (!string.IsNullOrEmpty(txtSearch.Text) && (cmbSearchEngine.SelectedIndex != -1)))
            {
                SearchText();
                UnloadSubmenu();
                PublishClosingEvent();
            }
            e.Handled = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        private void cmbSearchEngine_Loaded(object sender, RoutedEventArgs e)
        {
            InitSearchEngineList();
        }

        /// <summary>
        /// Loaded can be raised again when the combo box re-enters the visual tree. The list is
        /// assigned only the first time, so the user's selection is kept, and the first engine is
        /// selected by default.
        /// </summary>
        private void InitSearchEngineList()
        {
            ObservableCollection<SearchEngine> se = Globals.DeSerializeSearchEngine();
            if (cmbSearchEngine.ItemsSource == null)
            {
                cmbSearchEngine.ItemsSource = se;
                cmbSearchEngine.SelectedIndex = 0;
            }
        }


        /// <summary>
        /// Publishes the closing event
        /// </summary>
        private void PublishClosingEvent()
        {
            prop.IsClosing = true;
            OnWebSearchPropertyChanged(this, prop);
        }

        /// <summary>
        /// This method is used to show the Websearch Dialog Form
        /// </summary>
        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // Clears the text and resets IsClosing before showing. The base always gets an 85 by
            // 85 reference size, whatever refWidth and refHeight hold.
            txtSearch.Text = string.Empty;
            prop.IsClosing = false;
            base.LoadSubmenu(location,85,85);
            if (OnWebSearchPropertyChanged != null)
            {
                OnWebSearchPropertyChanged(this, new WebSearchControlEventArgs());
            }
        }

        /// <summary>
        /// This method shows the Web search Dialog control
        /// and populates it with the word to be searched
        /// </summary>
        public void ShowWebSearchDialog(Point location, string searchkey)
        {
            base.LoadSubmenu(location, 85, 85);
            txtSearch.Text = searchkey;
            if (OnWebSearchPropertyChanged != null)
            {
                OnWebSearchPropertyChanged(this, new WebSearchControlEventArgs());
            }
        }

        public override void UnloadSubmenu()
        {
            // Clears the text before the base hides the panel, so every close path leaves it empty
            // for the next opening.
            txtSearch.Text = string.Empty;
            base.UnloadSubmenu();
        }
        
        private void txtSearch_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse event promoted from stylus input carries a StylusDevice. Returning here
            // leaves the keyboard to the stylus handler, so it is not loaded twice for one tap.
            if (null != e.StylusDevice)
                return;
            Globals.LoadOnscreenKeyBoard();
            txtSearch.Focus();
        }

        private void txtSearch_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            Globals.LoadOnscreenKeyBoard();
            txtSearch.Focus();
        }
        private void txtSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same checked search and close as the search button. It is always
            // marked handled, so it is not passed on to the text box.
            if (e.Key == Key.Return)
            {
                if ((null != txtSearch) && (!string.IsNullOrEmpty(txtSearch.Text) && (cmbSearchEngine.SelectedIndex != -1)))
                {
                    SearchText();
                    UnloadSubmenu();
                    PublishClosingEvent();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// The close button is handled on stylus-up, mouse-up and click, and each handler marks its
        /// event handled.
        /// </summary>
        private void SubMenuCloseBtn_OnPreviewStylusUp(object sender, StylusEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        private void SubMenuCloseBtn_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

    }
    /// <summary>
    /// Class that defines the parameters of the WebSearchPropertyChanged event
    /// </summary>
    public class WebSearchControlEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        /// <summary>
        /// Starts empty. The base is given WebSearchModeChanged as the event kind.
        /// </summary>
        public string searchWord = string.Empty;
        public WebSearchControlEventArgs() : base(SMSubmenuEventArgsType.WebSearchModeChanged)
        {
        }
    }

}
