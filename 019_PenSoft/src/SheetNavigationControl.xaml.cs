/*
 * Drives the previous, next and add-page buttons of the sheet navigation bar and its page counter
 * label. Mouse and stylus presses are handled in Preview handlers. In Tokoroten mode they are only
 * forwarded to subscribers through the AddPageClick, PreviousPageClick and NextPageClick events.
 * Otherwise Navigate asks the hosting MainWindow to move or add a page, and SetButtonState then
 * redraws the buttons from the page index it reports. Page buttons take a highlight style on press
 * and return to normal on release or leave. A separate button opens the note manager on release
 * when the main window is in BigPad2 pen mode.
 */
using Sharp.RenbeTix.SHPenData;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Collections.Generic;

namespace PenSoft
{
    public partial class SheetNavigationControl : UserControl
    {
        /// <summary>
        /// Starting each event with an empty handler keeps it from ever being null, so it can be
        /// raised with no subscribers.
        /// </summary>
        public event EventHandler AddPageClick = (a, c) => { return; };
        public event EventHandler PreviousPageClick = (a, c) => { return; };
        public event EventHandler NextPageClick = (a, c) => { return; };

        public SheetNavigationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marks the press handled so the button's later mouse handling does not see it. A mouse
        /// press promoted from stylus input carries a StylusDevice and is ignored here, because the
        /// stylus handler has already acted on it. Without that check, one pen tap would move two
        /// pages.
        /// </summary>
        private void PreviousSheet_ButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (e.StylusDevice != null)
                return;

            ApplyButtonHighlightStyle(sender);

            if (((App)System.Windows.Application.Current).ApplicationMode == App.AppMode.Tokoroten)
            {
                PublishEvent(e, PreviousPageClick);
            }
            else
            {
                Navigate("previous");
            }
        }

        /// <summary>
        /// Stylus counterpart of the mouse handler. It needs no promotion check because this event
        /// only comes from a stylus.
        /// </summary>
        void PreviousSheet_Button_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            e.Handled = true;

            ApplyButtonHighlightStyle(sender);

            if (((App)System.Windows.Application.Current).ApplicationMode == App.AppMode.Tokoroten)
            {
                PublishEvent(e, PreviousPageClick);
            }
            else
            {
                Navigate("previous");
            }
        }

        /// <summary>
        /// Same flow as the previous-sheet mouse handler, but for the next page.
        /// </summary>
        private void NextSheet_ButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (e.StylusDevice != null)
                return;

            ApplyButtonHighlightStyle(sender);

            if (((App)System.Windows.Application.Current).ApplicationMode == App.AppMode.Tokoroten)
            {
                PublishEvent(e, NextPageClick);
            }
            else
            {
                Navigate("next");
            }
        }

        /// <summary>
        /// Stylus counterpart for the next page, acting directly because stylus events are not
        /// promoted from mouse input.
        /// </summary>
        private void NextSheet_ButtonPreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            e.Handled = true;

            ApplyButtonHighlightStyle(sender);

            if (((App)System.Windows.Application.Current).ApplicationMode == App.AppMode.Tokoroten)
            {
                PublishEvent(e, NextPageClick);
            }
            else
            {
                Navigate("next");
            }
        }

        /// <summary>
        /// Moves to the previous or next page, or adds a new page
        /// </summary>
        private void Navigate(string pageInfo)
        {
                if (((App)System.Windows.Application.Current).ApplicationMode == App.AppMode.Tokoroten)
                    return;

                // The control must sit inside a MainWindow; otherwise mainWindow is null and the
                // first call made on it throws NullReferenceException.
                MainWindow mainWindow = Window.GetWindow(this) as MainWindow;
                // Matching is case-insensitive through ToLower. A value that matches no case skips
                // straight to the button refresh below.
                switch (pageInfo.ToLower())
                {
                    case "previous":
                        App.UsageLog.TrackGeneric("Select  the \"move to previous page\"");
                        // move to previous sheet
                        mainWindow.NavigateToPreviousPage(false, false);
                        break;
                    case "next":
                        App.UsageLog.TrackGeneric("Select  the \"move to next page\"");
                        // move to next sheet
                        mainWindow.NavigateToNextPage(false);
                        break;
                    case "add":
                        App.UsageLog.TrackGeneric("Select  the \"add a new page\"");
                        // add a new sheet
                        mainWindow.AddNewPage(false);
                        break;
                }

                // Get the sheet current index  
                List<Int32> indexValue = mainWindow.PageIndexDetails();
                // Refreshing after every action keeps the enabled states and the counter in step
                // with the page now shown.
                SetButtonState(indexValue);

        }

        /// <summary>
        /// Sets the button state
        /// </summary>
        /// <param name="indexValue">index of current sheet</param>
        public void SetButtonState(List<Int32> indexValue)
        {
            // indexValue needs at least two entries: [1] is treated as the current page and [0] as
            // the page count. On the last page, Next is swapped for Add. On any other page, Next
            // is re-enabled if it was off, or else Add is hidden. On the first page, Previous is
            // disabled. In Tokoroten mode nothing changes, not even the label.
            if (((App)System.Windows.Application.Current).ApplicationMode == App.AppMode.Tokoroten)
                return;

            // Setting Next button state
            if (indexValue[1] == indexValue[0])
                SetNextSheetButtonState(false);
            else if (!this.NextSheet_Button.IsEnabled)
                SetNextSheetButtonState(true);
            else
                this.AddSheet_Button.Visibility = Visibility.Collapsed;

            // Setting Previous button state
            if (indexValue[1] == 1)
                SetPreviousSheetButtonState(false);
            else if (!this.PreviousSheet_Button.IsEnabled)
                SetPreviousSheetButtonState(true);

            // Setting "Add" Sheet button
            if ((Window.GetWindow(this) as MainWindow).noteController.GetPageCount() == Constants.MaxNumberOfSheets)
            {
                // At the sheet limit, Add is hidden and Next is shown even on the last page, where
                // Next stays disabled.
                this.AddSheet_Button.Visibility = Visibility.Collapsed;
                this.NextSheet_Button.Visibility = Visibility.Visible;
            }

            // Example: page 3 of 5 shows "3/5" with both arrows enabled. Page 5 of 5 shows Add
            // instead of Next unless 5 is the sheet limit.
            LblPageIndex.Content = indexValue[1] + "/" + indexValue[0];
        }

        #region "Sheet Buttons Methods"
        /// <summary>
        /// Sets the Next sheet button state
        /// </summary>
        /// <param name="isEnabled">true if button state is enabled</param>
        private void SetNextSheetButtonState(bool isEnabled)
        {
            // A new Image is built each time because it replaces the button's Content. Enabling
            // always applies and shows Next with Add hidden. Disabling only acts while Next is
            // still enabled, so a repeated disable leaves the Add and Next visibility untouched.
            Image nextButtonImage = new Image();

            if (isEnabled)
            {
                this.NextSheet_Button.Visibility = Visibility.Visible;
                this.NextSheet_Button.IsEnabled = true;
                this.AddSheet_Button.Visibility = Visibility.Collapsed;
                nextButtonImage.Source = new BitmapImage(new Uri(@"Resources\Icons\Next sheet.png", UriKind.RelativeOrAbsolute));
                this.NextSheet_Button.Content = nextButtonImage;
            }
            else
            {
                if (this.NextSheet_Button.IsEnabled == true)
                {
                    this.NextSheet_Button.IsEnabled = false;
                    nextButtonImage.Source = new BitmapImage(new Uri(@"Resources\Icons\Next sheet disabled.png", UriKind.RelativeOrAbsolute));
                    this.NextSheet_Button.Content = nextButtonImage;
                    this.AddSheet_Button.Visibility = Visibility.Visible;
                    this.NextSheet_Button.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Sets the Next sheet button state
        /// </summary>
        /// <param name="isEnabled">true if button state is enabled</param>
        internal void SetNextSheetTokorotenButtonState(bool isEnabled)
        {
            // Unlike SetNextSheetButtonState, this always applies the requested state and never
            // touches the Add button. Disabling also collapses Next.
            Image nextButtonImage = new Image();
            BitmapImage bitmapImage = null;

            if (isEnabled)
            {
                NextSheet_Button.Visibility = Visibility.Visible;
                NextSheet_Button.IsEnabled = true;
                bitmapImage = new BitmapImage(new Uri(@"Resources\Icons\Next sheet.png", UriKind.RelativeOrAbsolute));
                nextButtonImage.Source = bitmapImage;
                NextSheet_Button.Content = nextButtonImage;
            }
            else
            {
                NextSheet_Button.IsEnabled = false;
                bitmapImage = new BitmapImage(new Uri(@"Resources\Icons\Next sheet disabled.png", UriKind.RelativeOrAbsolute));

                nextButtonImage.Source = bitmapImage;
                NextSheet_Button.Content = nextButtonImage;
                NextSheet_Button.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets the Previous sheet button state
        /// </summary>
        /// <param name="isEnabled">true if button state is enabled</param>
        internal void SetPreviousSheetButtonState(bool isEnabled)
        {
            // Previous only changes its enabled state and image, never its visibility. Disabling
            // is skipped when it is already disabled.
            Image prevButtonImage = new Image();

            if (isEnabled)
            {
                this.PreviousSheet_Button.IsEnabled = true;
                prevButtonImage.Source = new BitmapImage(new Uri(@"Resources\Icons\Previous sheet.png", UriKind.RelativeOrAbsolute));
                this.PreviousSheet_Button.Content = prevButtonImage;
            }
            else
            {
                if (this.PreviousSheet_Button.IsEnabled == true)
                {
                    this.PreviousSheet_Button.IsEnabled = false;
                    prevButtonImage.Source = new BitmapImage(new Uri(@"Resources\Icons\Previous sheet disabled.png", UriKind.RelativeOrAbsolute));
                    this.PreviousSheet_Button.Content = prevButtonImage;
                }
            }
        }

        #endregion

        #region "Event Handlers"
        /// <summary>
        /// This is called when Sheet Navigationn control is loaded in mainwindow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SheetNavigationControl_Loaded(object sender, RoutedEventArgs e)
        {
            // On a Michigan2STB setup the bar is hidden while the main window is transparent,
            // which requires the host to be a MainWindow. Everywhere else it is always shown.
            if (Globals.IsMichigan2STB())
            {
                 if((Window.GetWindow(this) as MainWindow).IsTransparent)
                    this.Visibility = Visibility.Collapsed;
                 else
                    this.Visibility = Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Visible;
            }

            // Navigate with an empty string performs no page action, so this only sets the initial
            // button states and counter.
            if (this.Visibility == Visibility.Visible)
                Navigate(string.Empty);
        }

        /// <summary>
        /// This method gets called when add sheet button is clicked
        /// </summary>
        private void AddSheet_ButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same stylus-promotion guard as the page buttons, but unlike them no highlight style
            // is applied to the Add button.
            e.Handled = true;

            if (e.StylusDevice != null)
                return;

            if (((App)System.Windows.Application.Current).ApplicationMode == App.AppMode.Tokoroten)
            {
                PublishEvent(e, AddPageClick);
            }
            else
            {
                Navigate("add");
            }            
        }

        /// <summary>
        /// This method gets called when add sheet button is StylusDown
        /// </summary>
        private void AddSheet_ButtonPreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            // Reached only by stylus input, so it needs no promotion check. In Tokoroten mode it
            // only raises AddPageClick.
            e.Handled = true;

            if (((App)System.Windows.Application.Current).ApplicationMode == App.AppMode.Tokoroten)
            {
                PublishEvent(e, AddPageClick);
            }
            else
            {
                Navigate("add");
            }            
        }
        #endregion

        #region "Hide/Show Note manager Control Methods"
        /// <summary>
        /// Gets called When Preview Mouse down event occurs in Show Note Manager
        //  need to be preview mouse down 
        /// </summary>
        private void ShowNoteManager_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only swallows the press. The note manager opens on release, in the matching Up
            // handler.
            e.Handled = true;
        }

        private void ShowNoteManager_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            // Swallows the stylus press in the same way; the work happens in the stylus-up
            // handler.
            e.Handled = true;
        }

        /// <summary>
        /// Shows the Note Manager Control
        /// </summary>
        private void ShowNoteManager_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ignores mouse releases promoted from stylus input, which the stylus-up handler
            // covers, and releases that arrive before the control is loaded.
            if (e.StylusDevice != null || !this.IsLoaded)
                return;

            MainWindow mainwindow = Window.GetWindow(this) as MainWindow;

            // Acts only when the host is a MainWindow in BigPad2 pen mode. With the classic menu
            // style, the classic menu is shown and ShowNoteManager is then called a second time,
            // after the menu.
            if (mainwindow != null && mainwindow.IsBigPad2PenOn)
            {
                mainwindow.PSNoteManager.ShowNoteManager();
                if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                {
                    mainwindow.PSClassicMenuControl.ShowClassicMenu(true);
                    mainwindow.PSNoteManager.ShowNoteManager();
                }
            }
            // The release is marked handled whenever the control is loaded and the event is not
            // stylus-promoted, even if nothing was shown.
            e.Handled = true;
        }

        private void ShowNoteManager_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            // Same steps as the mouse-up handler. Here the release is marked handled only while
            // the control is loaded.
            if (this.IsLoaded)
            {
                MainWindow mainwindow = Window.GetWindow(this) as MainWindow;

                if (mainwindow != null && mainwindow.IsBigPad2PenOn)
                {
                    mainwindow.PSNoteManager.ShowNoteManager();
                    if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                    {
                        mainwindow.PSClassicMenuControl.ShowClassicMenu(true);
                        mainwindow.PSNoteManager.ShowNoteManager();
                    }
                }
                e.Handled = true;
            }
        }
        #endregion

        #region "Button Highlight & Events"
        /// <summary>
        /// Highlights the button
        /// </summary>
        /// <param name="sender">clicked button</param>
        private void ApplyButtonHighlightStyle(object sender)
        {
            // Styles are compared by reference with the resource lookup, so only a button
            // currently in ThumbnailButtonNormalStyle is switched. FindResource throws if either
            // key cannot be found.
            if (sender is Button && (sender as Button).Style == this.FindResource("ThumbnailButtonNormalStyle") as Style)
            {
                Style HighlightStyle = this.FindResource("ThumbnailButtonHighlightStyle") as Style;
                (sender as Button).Style = HighlightStyle;
            }

        }

        /// <summary>
        /// Clears the highlighted button
        /// </summary>
        /// <param name="sender">Button clicked</param>
        private void ApplyButtonNormalStyle(object sender)
        {
            // Reverse swap, applied only to a button that is still in the highlight style.
            if (sender is Button && (sender as Button).Style == this.FindResource("ThumbnailButtonHighlightStyle") as Style)
            {
                Style NormalStyle = this.FindResource("ThumbnailButtonNormalStyle") as Style;
                (sender as Button).Style = NormalStyle;
            }
        }

        /// <summary>
        /// Release or leave, by mouse or stylus, all restore the normal style, so a press that ends
        /// off the button does not leave it highlighted.
        /// </summary>
        private void Btn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ApplyButtonNormalStyle(sender);
        }

        private void Btn_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            ApplyButtonNormalStyle(sender);
        }

        private void Btn_MouseLeave(object sender, MouseEventArgs e)
        {
            ApplyButtonNormalStyle(sender);
        }

        private void Btn_StylusLeave(object sender, StylusEventArgs e)
        {
            ApplyButtonNormalStyle(sender);
        }
        #endregion

        /// <summary>
        /// Publishes the events.
        /// </summary>
        /// <param name="eventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        /// <param name="eventHandler">The event handler.</param>
        private void PublishEvent(RoutedEventArgs eventArgs, EventHandler eventHandler)
        {
            // Copies the delegate to a local before invoking it. Handlers receive this control as
            // sender and the original routed arguments as their EventArgs.
            EventHandler handler = eventHandler;

            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        private void sheetNavigationButton_IsVisibileChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
