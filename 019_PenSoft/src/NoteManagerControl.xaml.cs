/*
 * Turns presses on the bottom bar's buttons into events for the host window, and gives the window
 * methods to drive the bar: the show and hide animations, the page index and the Previous, Next
 * and Add buttons, the restore glyph, and the pin and pan toggles. Each button has a mouse-up and
 * a stylus-up handler. The mouse handler returns when the mouse up came from a stylus, so a tap
 * raises its event once, and the stylus handler marks its event handled. Sheet list calls go
 * straight on to the PageThumbnailsControl. The parent window is only found on Loaded, and
 * IsAnimating stays set from a storyboard's start until its Completed event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace PenSoft
{
    /// <summary>
    /// The bar along the bottom of a board: sheet list toggle, previous/next/add/copy sheet, board list,
    /// quick search, pan window toggle, switch button, settings and the window buttons. It raises
    /// one event per button; the window (MainWindow.RegisterNotemanagerEvents) handles them. The
    /// sheet list itself is the PageThumbnailsControl above the bar.
    /// </summary>
    public partial class NoteManagerControl : UserControl
    {
        /// <summary>
        /// Carries the new checked state of the pan window toggle. BtnPanWindow_CheckedChanged
        /// raises it only when that state differs from panWindowIsChecked.
        /// </summary>
        public delegate void ShowOrHideStatus(bool showOrhidestatus);

        /// <summary>
        /// FireEvent raises each of these with this control as sender and passes the press's routed
        /// event args on unchanged. It does nothing when no handler is attached.
        /// </summary>
        public event EventHandler AddPageClick;
        public event EventHandler PreviousPageClick;
        public event EventHandler NextPageClick;
        public event EventHandler CopyPageClick;
        public event EventHandler MinimizeClick;
        public event EventHandler RestoreDown;
        public event EventHandler ExitClick;
        public event EventHandler BoardListClicked;
        public event EventHandler SearchButtonClick;
        public event EventHandler ExitSearchButtonClick;
        public event EventHandler SearchNextClick;
        public event EventHandler SearchPreviousClick;
        public event EventHandler SearchTextBoxFocus;
        public event EventHandler SettingsNoteManager;
        public event EventHandler SWitchButtonClick;
        /// <summary>
        /// Raised from the control's own PreviewMouseUp handler. That handler has no stylus check,
        /// so this event also fires for mouse ups promoted from a stylus.
        /// </summary>
        public event EventHandler OnNoteManagerMouseUp;
        public event EventHandler SwitchSheetEditModeEvent;
        public event ShowOrHideStatus ShowOrHideStatusChanged;

        /// <summary>
        /// Set on Loaded; it is null before that or when the host window is not a MainWindow.
        /// </summary>
        private MainWindow parentWindow;

        /// <summary>
        /// True while the show or hide storyboard runs.
        /// </summary>
        public bool IsAnimating;

        /// <summary>
        /// Whether the pan window is shown; mirrored on the pan window toggle button.
        /// </summary>
        public bool panWindowIsChecked;

        public bool IsBoardListOpen { get; set; }

        /// <summary>
        /// Points every animation in both storyboards at NoteManagerGrid. RunStoryboard then begins
        /// them with this control as the containing object, so they animate that grid.
        /// </summary>
        public NoteManagerControl()
        {
            InitializeComponent();
            foreach (string key in new[] { "HideNoteManager", "ShowNoteManager" })
            {
                foreach (Timeline timeline in ((Storyboard)Resources[key]).Children)
                {
                    Storyboard.SetTarget(timeline, NoteManagerGrid);
                }
            }
        }

        /// <summary>
        /// Read live from the thumbnail control; ShowOrHideClassicMenu combines it with the
        /// full-screen flag.
        /// </summary>
        public bool IsSheetListOpen
        {
            get { return PageThumbnailsControl.IsSheetListOpen; }
        }

        public ListView NoteThumbnailList
        {
            get { return PageThumbnailsControl.NoteThumbnailList; }
        }

        /// <summary>
        /// Shows or hides the captions under the board list and search buttons.
        /// </summary>
        public bool NoteManagerButtonTextVisiblity
        {
            // Reports the board list caption's visibility. The setter keeps both captions in step,
            // so this stands for both.
            get { return txtBoardList.Visibility == Visibility.Visible; }
            set
            {
                // When hidden, each caption's text is emptied as well as collapsed.
                txtBoardList.Text = value ? "Board list" : string.Empty;
                txtSearch.Text = value ? "Search" : string.Empty;
                txtBoardList.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                txtSearch.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void NoteManagerControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Done on Loaded because the control is only attached to a window by then. The restore
            // glyph and the pin button's state are then taken from that window and from
            // App.IsPinned.
            parentWindow = Window.GetWindow(this) as MainWindow;
            SetRestoreButtonState();
            BtnPin.IsChecked = App.IsPinned;
        }

        private void NoteManagerControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            FireEvent(e, OnNoteManagerMouseUp);
        }

        /// <summary>
        /// A null handler means nobody subscribed, and the press is then dropped without error.
        /// </summary>
        private void FireEvent(EventArgs eventArgument, EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, eventArgument);
            }
        }

        #region Show / hide

        public void ShowNoteManager()
        {
            // Made visible before the storyboard starts. Hiding only runs the other storyboard and
            // never sets Visibility back, so what shows after a hide depends on that storyboard's
            // animations.
            Visibility = Visibility.Visible;
            RunStoryboard("ShowNoteManager");
        }

        public void HideNoteManager()
        {
            RunStoryboard("HideNoteManager");
        }

        /// <summary>
        /// FindResource throws when the key is missing, so the null check only catches a resource
        /// that is not a Storyboard. In that case IsAnimating is left as it was.
        /// </summary>
        private void RunStoryboard(string key)
        {
            Storyboard storyboard = FindResource(key) as Storyboard;
            if (storyboard == null)
            {
                return;
            }
            IsAnimating = true;
            // Declared before it is assigned so the lambda can refer to itself. It removes its own
            // handler on completion, so repeated runs don't pile up Completed handlers.
            EventHandler completed = null;
            completed = (s, e) =>
            {
                storyboard.Completed -= completed;
                IsAnimating = false;
            };
            storyboard.Completed += completed;
            storyboard.Begin(this);
        }

        /// <summary>
        /// Returns the height of the button bar, the part of the window the note manager always
        /// takes.
        /// </summary>
        public double GetNoteMangerHeight()
        {
            // Before the first layout ActualHeight is 0, so the height set on the second grid row
            // is used instead. For example, a row height of 60 gives 60 until the grid has been
            // measured.
            return NoteManagerGrid.ActualHeight > 0 ? NoteManagerGrid.ActualHeight : secondRow.Height.Value;
        }

        /// <summary>
        /// The classic menu is hidden while the sheet list covers the board full screen and shown
        /// again once it closes.
        /// </summary>
        public void ShowOrHideClassicMenu()
        {
            // Returns before Loaded has found the window, or when that window has no classic menu.
            if (parentWindow == null || parentWindow.PSClassicMenuControl == null)
            {
                return;
            }
            // With the square menu style the classic menu is left untouched.
            if (MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.getMenuStyle(true))
            {
                return;
            }
            // Hidden rather than collapsed, so the menu keeps its place in layout while the
            // full-screen sheet list covers it.
            parentWindow.PSClassicMenuControl.Visibility = (IsSheetListOpen && PageThumbnailsControl.IsSheetListFullScreen) ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// True when the x position lies over the note manager bar.
        /// </summary>
        public bool IsSquaremenuXValueExists(double xValue)
        {
            // The left margin is taken as the bar's left edge, so xValue must be in the
            // coordinates of the parent that holds that margin. For example, margin 100 and width
            // 800 accept 100 to 900, both ends included.
            double left = Margin.Left;
            return xValue >= left && xValue <= left + ActualWidth;
        }

        public void SetSheetListWidth(MainWindow window)
        {
            // Depends on RootGrid having been laid out; its ActualWidth is 0 before that.
            PageThumbnailsControl.Width = window.RootGrid.ActualWidth;
        }

        #endregion

        #region Sheet list

        public void Unload()
        {
            PageThumbnailsControl.Unload();
        }

        public void UnloadWithAction(Action action)
        {
            PageThumbnailsControl.UnloadWithAction(action);
        }

        /// <summary>
        /// isFromDoubleTap is passed on as it is; this and the nearby sheet list methods only
        /// forward to the thumbnail control.
        /// </summary>
        public void HideSheetListThumbnail(bool isFromDoubleTap = false)
        {
            PageThumbnailsControl.HideSheetListThumbnail(isFromDoubleTap);
        }

        public void HiddenMode()
        {
            PageThumbnailsControl.HiddenMode();
        }

        public void FullScreenMode()
        {
            PageThumbnailsControl.FullScreenMode();
        }

        public void MaximizedModeSheetList()
        {
            PageThumbnailsControl.MaximizedModeSheetList();
        }

        public void HideAllContextMenus()
        {
            PageThumbnailsControl.HideAllContextMenus();
        }

        public void RefreshThumbnail(BitmapSource thumbnail, int pageIndex)
        {
            PageThumbnailsControl.RefreshThumbnail(thumbnail, pageIndex);
        }

        /// <summary>
        /// Selects the thumbnail of the page shown (one based page index).
        /// </summary>
        public void UpdateSheetSelected(int pageIndex)
        {
            PageThumbnailsControl.SelectPageThumbnail(pageIndex);
        }

        /// <summary>
        /// After a page is added, its thumbnail is selected and scrolled into view.
        /// </summary>
        public void SetAddedPageThumbnail(int pageIndex)
        {
            // Selects first so the scroll goes to the new page's thumbnail.
            PageThumbnailsControl.SelectPageThumbnail(pageIndex);
            PageThumbnailsControl.ScrollToSelectedItem();
        }

        #endregion

        #region Page index and buttons

        /// <summary>
        /// Shows "index/count" and disables Previous on the first page.
        /// </summary>
        public void SetPageIndex(int pageIndex, string pageIndexText)
        {
            // The text is shown as given, and only pageIndex decides the Previous button. Page 1
            // disables it and dims it to half opacity, while page 2 or later enables it at full
            // opacity.
            LblPageIndex.Content = pageIndexText;
            BtnPrevious.IsEnabled = pageIndex > 1;
            BtnPrevious.Opacity = BtnPrevious.IsEnabled ? 1 : 0.5;
        }

        /// <summary>
        /// On the last page the Add button takes the place of Next.
        /// </summary>
        public void ShowAddSheetButton()
        {
            BtnAdd.Visibility = Visibility.Visible;
            BtnNext.Visibility = Visibility.Collapsed;
        }

        public void HideAddSheetButton()
        {
            // Undoes ShowAddSheetButton when the page shown is not the last one; Next and Add
            // never show together.
            BtnAdd.Visibility = Visibility.Collapsed;
            BtnNext.Visibility = Visibility.Visible;
        }

        public void ShowResizeButton()
        {
            // Shows the grid holding the restore button and enables the button at full opacity.
            RestoreButtonGrid.Visibility = Visibility.Visible;
            EnableResizeButton(true);
        }

        public void EnableResizeButton(bool isEnabled)
        {
            BtnRestore.IsEnabled = isEnabled;
            // A disabled button is dimmed to half opacity, the same as Previous on the first page.
            BtnRestore.Opacity = isEnabled ? 1 : 0.5;
        }

        /// <summary>
        /// The restore button shows the restore glyph on a maximised window and the maximise glyph
        /// otherwise.
        /// </summary>
        public void SetRestoreButtonState()
        {
            // Looks the window up itself when Loaded has not run yet or the host is not a
            // MainWindow. It returns only when the control is not in any window.
            Window window = parentWindow ?? Window.GetWindow(this);
            if (window == null)
            {
                return;
            }
            txtRestore.Text = (WindowState.Maximized == window.WindowState) ? "\u2750" : "\u25A1";
        }

        /// <summary>
        /// Toggles whether the board is pinned and shows the state on the pin button.
        /// </summary>
        public void SetBoardPinState()
        {
            // The pinned state lives on App, not on this control. The button is then set from that
            // flag, not left to its own toggling.
            App.IsPinned = !App.IsPinned;
            BtnPin.IsChecked = App.IsPinned;
        }

        public void SetPanWindowControlState()
        {
            // If this changes IsChecked, CheckedChanged runs and finds the state equal to
            // panWindowIsChecked, so ShowOrHideStatusChanged is not raised.
            BtnPanWindow.IsChecked = panWindowIsChecked;
        }

        #endregion

        #region Button handlers

        private void BtnShowList_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse up carrying a StylusDevice was promoted from a stylus. It is ignored because
            // the stylus-up handler has already acted on that tap.
            if (e.StylusDevice != null) return;
            ToggleSheetList(e);
        }

        private void BtnShowList_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            ToggleSheetList(e);
            e.Handled = true;
        }

        /// <summary>
        /// Every button below uses the same pair. The mouse handler skips stylus-promoted mouse
        /// ups, and the stylus handler raises the event and marks it handled, so each tap raises
        /// one event.
        /// </summary>
        private void BtnPrevious_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            FireEvent(e, PreviousPageClick);
        }

        private void BtnPrevious_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            FireEvent(e, PreviousPageClick);
            e.Handled = true;
        }

        private void BtnNext_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            FireEvent(e, NextPageClick);
        }

        private void BtnNext_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            FireEvent(e, NextPageClick);
            e.Handled = true;
        }

        private void BtnAdd_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            FireEvent(e, AddPageClick);
        }

        private void BtnAdd_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            FireEvent(e, AddPageClick);
            e.Handled = true;
        }

        private void BtnCopyPage_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            FireEvent(e, CopyPageClick);
        }

        private void BtnCopyPage_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            FireEvent(e, CopyPageClick);
            e.Handled = true;
        }

        private void BtnBoardList_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            FireEvent(e, BoardListClicked);
        }

        private void BtnBoardList_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            FireEvent(e, BoardListClicked);
            e.Handled = true;
        }

        private void BtnSearch_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            FireEvent(e, SearchButtonClick);
        }

        private void BtnSearch_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            FireEvent(e, SearchButtonClick);
            e.Handled = true;
        }

        private void SearchTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Raised on focus with its routed args and no stylus check, since gaining focus is not
            // a press.
            FireEvent(e, SearchTextBoxFocus);
        }

        private void BtnSearchPrevious_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            FireEvent(e, SearchPreviousClick);
        }

        private void BtnSearchPrevious_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            FireEvent(e, SearchPreviousClick);
            e.Handled = true;
        }

        private void BtnSearchNext_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            FireEvent(e, SearchNextClick);
        }

        private void BtnSearchNext_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            FireEvent(e, SearchNextClick);
            e.Handled = true;
        }

        private void BtnSearchExit_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            FireEvent(e, ExitSearchButtonClick);
        }

        private void BtnSearchExit_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            FireEvent(e, ExitSearchButtonClick);
            e.Handled = true;
        }

        private void BtnPin_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Unlike the other buttons this acts here instead of raising an event. The mouse
            // handler also marks the event handled.
            if (e.StylusDevice != null) return;
            SetBoardPinState();
            e.Handled = true;
        }

        private void BtnPin_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            SetBoardPinState();
            e.Handled = true;
        }

        private void BtnPanWindow_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // A null (indeterminate) IsChecked counts as unchecked.
            bool isChecked = BtnPanWindow.IsChecked == true;
            // Returns when the state already matches, for example after SetPanWindowControlState.
            // Subscribers therefore hear only real changes, and the field always follows the
            // button.
            if (isChecked == panWindowIsChecked)
            {
                return;
            }
            panWindowIsChecked = isChecked;
            if (ShowOrHideStatusChanged != null)
            {
                ShowOrHideStatusChanged(isChecked);
            }
        }

        private void BtnSwitch_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            FireEvent(e, SWitchButtonClick);
        }

        private void BtnSwitch_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            FireEvent(e, SWitchButtonClick);
            e.Handled = true;
        }

        private void BtnSettings_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            FireEvent(e, SettingsNoteManager);
        }

        private void BtnSettings_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            FireEvent(e, SettingsNoteManager);
            e.Handled = true;
        }

        private void BtnMinimize_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            FireEvent(e, MinimizeClick);
        }

        private void BtnMinimize_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            FireEvent(e, MinimizeClick);
            e.Handled = true;
        }

        private void BtnRestore_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            // Only raises RestoreDown; the glyph changes when the host calls SetRestoreButtonState
            // afterwards.
            FireEvent(e, RestoreDown);
        }

        private void BtnRestore_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            FireEvent(e, RestoreDown);
            e.Handled = true;
        }

        private void BtnExit_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            FireEvent(e, ExitClick);
        }

        private void BtnExit_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            // Raises ExitClick and marks the stylus event handled; closing is left to the
            // subscriber.
            FireEvent(e, ExitClick);
            e.Handled = true;
        }

        #endregion
    }
}
