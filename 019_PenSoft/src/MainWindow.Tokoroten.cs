/*
 * Lets a MainWindow act as one of several linked views held in
 * TokorotenMultipageController.tokorotenViews, keeping menus, navigation buttons, dialogs and
 * selections in step across them. Most internal methods loop over every view and change either the
 * other views or all views, often skipping this one. RegisterTokorotenMainwindowEvents swaps the
 * window's ordinary lifecycle handlers for wrappers that call the ordinary handler and then raise
 * OnTokorotenEventsChanged. Every wrapper reuses the single tokorotenArgs field, so
 * SelectedEventType has to be set right before each raise. TokorotenMainWindow_Closed removes the
 * subscriptions made by the Register methods, Loaded and ShowView.
 */
using LibProgressWindow;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using SquareMenu;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        #region Tokoroten
        /// <summary>
        /// Moves the square menu into this window. It unregisters the menu from every other view,
        /// rehooks its handlers and puts it on this canvas if it is not there yet. In classic style
        /// it hides the menu and syncs the classic menu selection in all views. In square style it
        /// shows the menu only when BigPad2 pen mode is off. Returns at once when there is no local
        /// square menu.
        /// </summary>
        internal void ShowSquareMenuInActivatedWindow()
        {
            var tokoSqmnu = localSquareMenu;
            if (tokoSqmnu == null)
            {
                return;
            }
            foreach (var view in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (view == this)
                {
                    continue;
                }
                view.UnRegisterSquarMenuAndSubMenus(tokoSqmnu);
            }
            // Removing the handler before adding it keeps exactly one subscription, however often
            // the window is activated. A plain += would make every click fire twice after the
            // second activation.
            tokoSqmnu.squareMenuControl.OnSHSquareMenuClick -= SquareMenuControl_OnSHSquareMenuClick;
            tokoSqmnu.squareMenuControl.OnSHSquareMenuClick += SquareMenuControl_OnSHSquareMenuClick;
            tokoSqmnu.squareMenuControl.PropertyChanged -= squareMenuControl_PropertyChanged;
            tokoSqmnu.squareMenuControl.PropertyChanged += squareMenuControl_PropertyChanged;

            AttachEventhandlersToSubmenu(tokoSqmnu);
            if (!UICanvas.Children.Contains(tokoSqmnu.squareMenuControl))
            {
                UICanvas.Children.Add(tokoSqmnu.squareMenuControl);
                // The index is taken after the Add, so the count includes the menu itself. With 4
                // existing children, Count is 5 and the menu gets z-index 6.
                Panel.SetZIndex(tokoSqmnu.squareMenuControl, UICanvas.Children.Count + 1);
            }
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
            {
                tokoSqmnu.squareMenuControl.Visibility = Visibility.Hidden;
                // Takes the first entry whose key is above zero. When none matches, FirstOrDefault
                // returns a default pair whose Value is null.
                var lastPen = ((App)App.Current).squareMenuList.Where(sqrmnu => sqrmnu.Key > 0).FirstOrDefault().Value;
                // The local menu copies that menu's mode only when BigPad2 pen mode is on and such
                // a menu exists. Otherwise the mode is assigned back to itself unchanged.
                localSquareMenu.squareMenuControl.Mode = (IsBigPad2PenOn && lastPen != null) ? lastPen.squareMenuControl.Mode : localSquareMenu.squareMenuControl.Mode;
                // Finds the submenu whose own mode matches the current menu mode. Null submenus
                // are skipped, and no match gives null, which skips the classic menu sync below.
                ISMSubmenuControl tokoClsbtn = localSquareMenu.subMenuControlList.Where(p => p.Value != null && p.Value.SubmenuSquareMenuMode == localSquareMenu.squareMenuControl.Mode).FirstOrDefault().Value;
                if (tokoClsbtn != null)
                {
                    // In pen mode the selected pen submenu wins, so the classic menu shows the
                    // chosen pen instead of the generic pen-mode entry.
                    if (tokoClsbtn.SubmenuSquareMenuMode == SquareMenuMode.PenMode && localSquareMenu.squareMenuControl.SelectedPenSubmenuControl != null)
                    {
                        tokoClsbtn = localSquareMenu.squareMenuControl.SelectedPenSubmenuControl;
                    }
                    // Each view that has a selected list view gets the item selected and its
                    // button properties updated. Then the image of every ClassicMenuClass item is
                    // refreshed from its submenu's IconImage.
                    foreach (var view in TokorotenMultipageController.tokorotenViews.Values)
                    {
                        if (view.PSClassicMenuControl.selectedListView != null)
                        {
                            view.PSClassicMenuControl.SelectItemFromExternalApplication(tokoClsbtn);
                            view.PSClassicMenuControl.UpdateClassicMenuButtonProperties(tokoClsbtn);
                            foreach (var item in view.PSClassicMenuControl.selectedListView.Items)
                            {
                                if (item is ClassicMenuClass && (item as ClassicMenuClass).ClassicSubmenuCtrl != null)
                                {
                                    (item as ClassicMenuClass).Image = (item as ClassicMenuClass).ClassicSubmenuCtrl.IconImage;
                                }
                            }
                        }
                    }
                    // If any view's selected classic item is AllFunction, only this window's
                    // classic menu is then switched to the AllFunction submenu. This overrides the
                    // selection made in the loop above, but for this window alone.
                    var clsShapeBtnFound = false;
                    foreach (var view in TokorotenMultipageController.tokorotenViews.Values)
                    {
                        if (view.PSClassicMenuControl.selectedListView != null && view.PSClassicMenuControl.selectedListView.SelectedItem is ClassicMenuClass && (view.PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).classicsubmenu == Squaremenu.SubSquareMenu.AllFunction)
                        {
                            clsShapeBtnFound = true;
                            break;
                        }
                    }
                    if (clsShapeBtnFound)
                    {
                        var tokoSubmenuControl = localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction];
                        if (tokoSubmenuControl != null)
                        {
                            PSClassicMenuControl.SelectItemFromExternalApplication(tokoSubmenuControl);
                            PSClassicMenuControl.UpdateClassicMenuButtonProperties(tokoSubmenuControl);
                        }
                    }
                }
            }
            else
            {
                // This branch reads MainTab.currentSettings, while the classic branch reads
                // App.DefaultSettings through getMenuStyle(true).
                if (!IsBigPad2PenOn && MenuStyle.SquareMenu == MainTab.currentSettings.PensoftAppSettings.MenuStyle)
                {
                    tokoSqmnu.squareMenuControl.Visibility = Visibility.Visible;
                }
            }
            // Runs on both branches, so the indicator state follows the menu style just applied.
            UpdateDummyIndicatorForTokoroten();
        }

        /// <summary>
        /// Does anything only when BigPad2 pen mode is on. Among views whose default indicator is
        /// on their canvas, this window's indicator is shown unless the style is classic. Every
        /// other view's indicator is collapsed.
        /// </summary>
        internal void UpdateDummyIndicatorForTokoroten()
        {
            if (IsBigPad2PenOn)
            {
                foreach (var view in TokorotenMultipageController.tokorotenViews.Values)
                {
                    if (view.defaultIndicator != null && view.UICanvas.Children.Contains(view.defaultIndicator))
                    {
                        if (!view.Equals(this) || App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                        {
                            view.defaultIndicator.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            view.defaultIndicator.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the menu only in classic style. In square style it stays visible after the window
        /// is deactivated.
        /// </summary>
        internal void HideSquareMenuInDeactivatedWindow()
        {
            if (localSquareMenu == null || localSquareMenu.squareMenuControl == null)
            {
                return;
            }
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu && localSquareMenu != null)
            {
                localSquareMenu.squareMenuControl.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Writes this window's menu style into the app defaults first, so the propagation that
        /// follows reads the new value from App.DefaultSettings.
        /// </summary>
        internal void UpdateSettings()
        {
            App.DefaultSettings.PensoftAppSettings.MenuStyle = settingsForCurrentWindow.PensoftAppSettings.MenuStyle;
            TokorotenSettingChanged_IconSizeAndMenuStyle();
        }
        /// <summary>
        /// Collapses the classic menu control in every other view and copies the app-wide icon size
        /// into each view's settings, this one included.
        /// </summary>
        internal void TokorotenSettingChanged_IconSizeAndMenuStyle()
        {
            UpdateDummyIndicatorForTokoroten();
            foreach (var view in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (!view.Equals(this))
                {
                    view.PSClassicMenuControl.Visibility = Visibility.Collapsed;
                }
                view.settingsForCurrentWindow.PensoftAppSettings.IconSize = App.DefaultSettings.PensoftAppSettings.IconSize;
            }
        }
        /// <summary>
        /// Asks every other view to run RemovedObjectsFromCanvas(true) on its own canvas.
        /// </summary>
        internal void RemovedObjectsFromOtherWindows()
        {
            foreach (var view in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (!view.Equals(this))
                {
                    view.RemovedObjectsFromCanvas(true);
                }
            }
        }

        /// <summary>
        /// The page order comes from this window's noteController and is applied to all views. A
        /// view's Previous button is disabled when it has no current page or shows the first page.
        /// Example: sorted pages [3, 5, 8]; the view on page 3 gets a disabled button at opacity
        /// 0.5, and the view on page 5 gets an enabled one at opacity 1.
        /// </summary>
        internal void DisablePreviousButton()
        {
            // A null page list leaves every Previous button in its current state. An empty list
            // disables every Previous button.
            var tokoSortedPages = noteController.GetSortedPages(SortTypes.Ascending);
            foreach (var view in TokorotenMultipageController.tokorotenViews.Values)
            {
                var tokoPrevButton = view.PSNoteManager.BtnPrevious;
                if (tokoSortedPages != null)
                {
                    if (tokoSortedPages.Count == 0 || tokoSortedPages[0] == view.currentPageId || view.currentPageId == null)
                    {
                        tokoPrevButton.IsEnabled = false;
                        tokoPrevButton.Opacity = 0.5;
                    }
                    else
                    {
                        tokoPrevButton.IsEnabled = true;
                        tokoPrevButton.Opacity = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Ends rectangle and lasso selection and hides the magnifier together.
        /// </summary>
        internal void HideZoomInSelection()
        {
            CancelRectSelect();
            CancelLassoSelect();
            SetMagnifierVisibility(false);
        }

        /// <summary>
        /// Closes any settings dialog that is visible in another view by raising a synthetic
        /// left-button PreviewMouseUp on its Cancel button. That button's own handler then performs
        /// the cancel, exactly as for a real click.
        /// </summary>
        internal void CloseSettingsDialog()
        {
            foreach (var view in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (!Equals(this, view) && view.penSoftSettings != null && view.penSoftSettings.Visibility == Visibility.Visible)
                {
                    var mouseevent = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
                    mouseevent.RoutedEvent = Mouse.PreviewMouseUpEvent;
                    view.penSoftSettings.btnCancel.RaiseEvent(mouseevent);
                }
            }
        }

        /// <summary>
        /// Removes the shape rectangle in every view except this one.
        /// </summary>
        internal void RemoveShapeRectangleForOtherWindows()
        {
            foreach (var view in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (!Equals(this, view))
                {
                    view.RemoveShapeRectangle();
                }
            }
        }

        /// <summary>
        /// Runs synchronously on this window's dispatcher at Normal priority. For each other view
        /// it unloads every SheetPropertySubmenuControl in that view's local menu. With BigPad2 pen
        /// mode on, it also unloads those in all app square menus whose DeviceId is above zero, and
        /// this repeats once per other view. ToList iterates over a copy of the submenu values.
        /// </summary>
        internal void UnloadSheetPropertySubmenu()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                foreach (var view in TokorotenMultipageController.tokorotenViews.Values)
                {
                    if (Equals(this, view))
                        continue;

                    if (IsBigPad2PenOn)
                    {
                        foreach (var item in ((App)Application.Current).squareMenuList.Values)
                        {
                            if (item != null && null != item.squareMenuControl && item.squareMenuControl.DeviceId > 0 && 0 < item.subMenuControlList.Count)
                            {
                                item.subMenuControlList.Values.ToList().ForEach(p => { if (p != null && p is SheetPropertySubmenuControl) { p.UnloadSubmenu(); } });
                            }
                        }
                    }

                    if (null != view.localSquareMenu && null != view.localSquareMenu.squareMenuControl && 0 < view.localSquareMenu.subMenuControlList.Count)
                    {
                        view.localSquareMenu.subMenuControlList.Values.ToList().ForEach(p => { if (p != null && p is SheetPropertySubmenuControl) { p.UnloadSubmenu(); } });
                    }
                }
            }), DispatcherPriority.Normal, null);
        }
        /// <summary>
        /// Applies to a full-screen sheet list with pending page numbers, which the CopyPage
        /// operation stores. It selects each thumbnail whose PageNumber parses to a pending number,
        /// clears the pending list and copies the selection. Example: pending [2, 4] selects the
        /// thumbnails numbered "2" and "4". int.Parse throws if a PageNumber is not an integer
        /// string. The final SetSelection runs in every case.
        /// </summary>
        internal void RetainFocusForSelectedSheets()
        {
            if (PSNoteManager.PageThumbnailsControl.IsSheetListFullScreen && 0 < pageIDStobeSelected.Count)
            {
                pageIDStobeSelected.ForEach((Action<int>)((pId) =>
                {
                    ThumbnailData selectItem = PSNoteManager.PageThumbnailsControl.ThumbnailListData.OfType<ThumbnailData>()
                    .FirstOrDefault((Func<ThumbnailData, bool>)((thumbNail) => int.Parse(thumbNail.PageNumber) == pId));
                    if (null != selectItem)
                    {
                        PSNoteManager.NoteThumbnailList.SelectedItems.Add(selectItem);
                    }
                }));
                pageIDStobeSelected.Clear();
                PSNoteManager.PageThumbnailsControl.CopySelectedItems();
            }
            PSNoteManager.SetSelection(objectCanvas.GetPageIndex());
        }
        internal void UpdateSheetNavControlState(Visibility visibility)
        {
            this.sheetNavigationControl.Visibility = visibility;
        }
        #endregion

        #region Tokoroten methods

        /// <summary>
        /// The note manager and the sheet navigation control share the add, previous and next
        /// handlers, so both controls act the same. TokorotenMainWindow_Closed removes every
        /// subscription made here. Thumbnails are loaded only when the list is still empty.
        /// </summary>
        private void RegisterNotemanagerEventsForTokoroten()
        {
            PSNoteManager.AddPageClick += PSNoteManager_NoteManagerAddClick_Tokoroten;
            PSNoteManager.PreviousPageClick += PSNoteManager_PreviousPageClick_Tokoroten;
            PSNoteManager.NextPageClick += PSNoteManager_NextPageClick_Tokoroten;
            PSNoteManager.PageThumbnailsControl.PageClicked += PSNoteManager_PageClicked_Tokoroten;
            PSNoteManager.PageThumbnailsControl.MultiOperationSelected += PSNoteManager_MultiOperationSelected_Tokoroten;
            PSNoteManager.MinimizeClick += PSNoteManager_MinimizeClick_Tokoroten;
            PSNoteManager.RestoreDown += PSNoteManager_RestoreDownClick;
            PSNoteManager.ExitClick += PSNoteManager_ExitClick;
            PSNoteManager.SettingsNoteManager += PSNoteManager_SettingsNoteManager_Tokoroten;
            sheetNavigationControl.AddPageClick += PSNoteManager_NoteManagerAddClick_Tokoroten;
            sheetNavigationControl.PreviousPageClick += PSNoteManager_PreviousPageClick_Tokoroten;
            sheetNavigationControl.NextPageClick += PSNoteManager_NextPageClick_Tokoroten;
            PSNoteManager.PageThumbnailsControl.ShowThumbnailClick += PSNoteManager_ShowThumbnailClick;
            if (PSNoteManager.NoteThumbnailList.Items.Count == 0)
                PSNoteManager.SetThumbnails(noteController.GetPageThumbnails(pageThumbnailSize), isTransparent);
        }

        /// <summary>
        /// These subscriptions are removed in TokorotenMainWindow_Closed, behind null checks.
        /// </summary>
        private void RegisterClassicmenuEventsForTokoroten()
        {
            ClassicMenuNavigationButton.BtnClassicMenuNavigation.Click += BtnClassicMenuNavigation_Click_Tokoroten;
            PSClassicMenuControl.SwitchingBtn.PreviewMouseUp += SwitchingBtn_PreviewMouseUp_Tokoroten;
            PSClassicMenuControl.SwitchingBtn.PreviewStylusUp += SwitchingBtn_PreviewStylusUp_Tokoroten;
        }

        /// <summary>
        /// A stylus tap raises the switching event from here, and the mouse handler below ignores
        /// the mouse events WPF promotes from that tap.
        /// </summary>
        private void SwitchingBtn_PreviewStylusUp_Tokoroten(object sender, StylusEventArgs e)
        {
            tokorotenArgs.SelectedEventType = TokorotenEventType.FloatingMenuSwitching;
            OnTokorotenEventsChanged(this, tokorotenArgs);
        }

        /// <summary>
        /// A non-null StylusDevice marks a mouse event promoted from a stylus. Returning keeps a
        /// single tap from raising the event twice.
        /// </summary>
        private void SwitchingBtn_PreviewMouseUp_Tokoroten(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            tokorotenArgs.SelectedEventType = TokorotenEventType.FloatingMenuSwitching;
            OnTokorotenEventsChanged(this, tokorotenArgs);
        }

        private void BtnClassicMenuNavigation_Click_Tokoroten(object sender, RoutedEventArgs e)
        {
            tokorotenArgs.SelectedEventType = TokorotenEventType.ClassicMenuNavigation;
            OnTokorotenEventsChanged(this, tokorotenArgs);
        }
        /// <summary>
        /// Imports run only while isImageImported is set. Otherwise the notification is dropped.
        /// </summary>
        private void ImportImageNotifier_OnImageAdded_Tokoroten(object sender,
          ImportImageEventArgs e)
        {
            if (isImageImported)
            {
                ImportImageFilesInTokorotenMode(e.ImageList, e.DeleteFileList);
            }
        }
        /// <summary>
        /// Each ordinary handler is removed before its wrapper is added, because the wrappers call
        /// the ordinary handlers directly. This must run after those handlers were subscribed;
        /// otherwise the removals do nothing and both would run.
        /// </summary>
        private void RegisterTokorotenMainwindowEvents()
        {
            Activated -= Window_Activated_1;
            Activated += TokorotenMainWindow_Activated;
            Deactivated -= Window_Deactivated_1;
            Deactivated += TokorotenMainWindow_Deactivated;
            Closing -= Window_Closing;
            Closing += TokorotenMainWindow_Closing;
            Loaded -= Window_Loaded;
            Loaded += TokorotenMainWindow_Loaded;
            StateChanged -= Window_StateChanged;
            StateChanged += TokorotenWindow_StateChanged;
            Closed -= Window_Closed;
            Closed += TokorotenMainWindow_Closed;
        }

        /// <summary>
        /// Lets the ordinary state handling run before other views are notified.
        /// </summary>
        private void TokorotenWindow_StateChanged(object sender, EventArgs e)
        {
            Window_StateChanged(sender, e);
            tokorotenArgs.SelectedEventType = TokorotenEventType.StateChanged;
            OnTokorotenEventsChanged(this, tokorotenArgs);
        }

        /// <summary>
        /// EventGenerated is set on the shared args before the switch and stays set for later
        /// raises. Only AddPage, DuplicatePage and PastePage notify other views. DeletePage alone
        /// skips the common handler, and unknown operation names do nothing else.
        /// </summary>
        private void PSNoteManager_MultiOperationSelected_Tokoroten(System.Collections.Generic.List<int> pageIndexes, string operation)
        {
            tokorotenArgs.EventGenerated = TokorotenUserControlType.SheetListEvent;
            #region
            switch (operation)
            {
                case "AddPage":
                    PSNoteManager_MultiOperationSelected(pageIndexes, operation);
                    tokorotenArgs.SelectedEventType = TokorotenEventType.AddSheet;
                    OnTokorotenEventsChanged(this, tokorotenArgs);
                    break;
                case "DuplicatePage":
                    PSNoteManager_MultiOperationSelected(pageIndexes, operation);
                    tokorotenArgs.SelectedEventType = TokorotenEventType.DuplicatePage;
                    OnTokorotenEventsChanged(this, tokorotenArgs);
                    break;
                case "PastePage":
                    PSNoteManager_MultiOperationSelected(pageIndexes, operation);
                    tokorotenArgs.SelectedEventType = TokorotenEventType.PastePage;
                    OnTokorotenEventsChanged(this, tokorotenArgs);
                    break;
                case "ConvertToPdf":
                case "SendEmail":
                case "EnableInputRenderer":
                case "DisableInputRenderer":
                case "SavePageToImage":
                    PSNoteManager_MultiOperationSelected(pageIndexes, operation);
                    break;
                case "CopyPage":
                    // Keeps a copy of the indexes so that RetainFocusForSelectedSheets can
                    // reselect these pages later, whatever happens to the caller's list.
                    pageIDStobeSelected = new List<int>(pageIndexes);
                    PSNoteManager_MultiOperationSelected(pageIndexes, operation);
                    break;
                case "Print":
                    PSNoteManager_MultiOperationSelected(pageIndexes, operation);
                    UpdateSheetThumbnailCollection();
                    break;
                case "PageProperties":
                    // Closes all pages before the properties operation runs.
                    CloseallPages(true);
                    PSNoteManager_MultiOperationSelected(pageIndexes, operation);
                    UpdateSheetThumbnailCollection();
                    break;
                // Deletion uses the Tokoroten-specific path, then rebuilds the thumbnails and
                // clears the selected sheets.
                case "DeletePage":
                    DeletePageTokoroten(pageIndexes);
                    UpdateSheetThumbnailCollection();
                    selectedSheets.Clear();
                    break;
            }
            #endregion
        }

        /// <summary>
        /// Unless the app is rebooting, a disabled window refuses to close. When this window's
        /// dummy canvas is visible, closing goes to the first other enabled MainWindow without a
        /// visible dummy canvas. That window's Window_Closing gets the same event args, after this
        /// window is maximized if it was minimized, and no Closing event is raised here. With no
        /// such window, this window closes normally.
        /// </summary>
        private void TokorotenMainWindow_Closing(object sender, CancelEventArgs e)
        {
            #region
            if (!IsRebooting)
            {
                if (!IsEnabled)
                {
                    e.Cancel = true;
                    return;
                }
                if (DummyPageCanvas.Visibility == Visibility.Visible)
                {
                    foreach (var item in Application.Current.Windows)
                    {
                        if (item is MainWindow && (this != item))
                        {
                            var mwindow = (MainWindow)item;
                            if ((mwindow.DummyPageCanvas.Visibility != Visibility.Visible) && mwindow.IsEnabled)
                            {
                                if (WindowState.Minimized == WindowState)
                                {
                                    MaximizeWindow();
                                }
                                mwindow.Window_Closing(mwindow, e);
                                return;
                            }
                        }
                    }
                }
            }
            CheckForIsSheetListOpen();
            Window_Closing(sender, e);
            tokorotenArgs.SelectedEventType = TokorotenEventType.Closing;
            OnTokorotenEventsChanged(this, tokorotenArgs);
            #endregion
        }

        /// <summary>
        /// If any view is in single-row sheet-list mode, that mode is turned off in every view.
        /// </summary>
        public void CheckForIsSheetListOpen()
        {
            if (TokorotenMultipageController.tokorotenViews.Values.ToList().Exists(tokorotenWin => tokorotenWin.PSNoteManager.PageThumbnailsControl.IssinglerowModeTokoroten))
            {
                TokorotenMultipageController.tokorotenViews.Values.ToList().ForEach(tokorotenWin => { tokorotenWin.PSNoteManager.PageThumbnailsControl.IssinglerowModeTokoroten = false; });
            }
        }

        /// <summary>
        /// Raises Closed to the other views before removing its own subscriptions. The location
        /// handler from ShowView and the canvas update handler are removed here too.
        /// </summary>
        private void TokorotenMainWindow_Closed(object sender, EventArgs e)
        {
            #region
            LocationChanged -= View_OnLocationChanged;
            Window_Closed(sender, e);
            tokorotenArgs.SelectedEventType = TokorotenEventType.Closed;
            OnTokorotenEventsChanged(this, tokorotenArgs);
            if (tokorotenCanvasUpdatedEvent != null && objectCanvas != null)
            {
                objectCanvas.OnSHPenCanvasUpdated -= tokorotenCanvasUpdatedEvent;
            }
            PSNoteManager.AddPageClick -= PSNoteManager_NoteManagerAddClick_Tokoroten;
            PSNoteManager.PreviousPageClick -= PSNoteManager_PreviousPageClick_Tokoroten;
            PSNoteManager.NextPageClick -= PSNoteManager_NextPageClick_Tokoroten;
            PSNoteManager.PageThumbnailsControl.PageClicked -= PSNoteManager_PageClicked_Tokoroten;
            PSNoteManager.PageThumbnailsControl.MultiOperationSelected -= PSNoteManager_MultiOperationSelected_Tokoroten;
            PSNoteManager.MinimizeClick -= PSNoteManager_MinimizeClick_Tokoroten;
            PSNoteManager.RestoreDown -= PSNoteManager_RestoreDownClick;
            PSNoteManager.ExitClick -= PSNoteManager_ExitClick;
            PSNoteManager.SettingsNoteManager -= PSNoteManager_SettingsNoteManager_Tokoroten;
            sheetNavigationControl.AddPageClick -= PSNoteManager_NoteManagerAddClick_Tokoroten;
            sheetNavigationControl.PreviousPageClick -= PSNoteManager_PreviousPageClick_Tokoroten;
            sheetNavigationControl.NextPageClick -= PSNoteManager_NextPageClick_Tokoroten;
            PSNoteManager.PageThumbnailsControl.ShowThumbnailClick -= PSNoteManager_ShowThumbnailClick;
            if (ClassicMenuNavigationButton != null)
            {
                ClassicMenuNavigationButton.BtnClassicMenuNavigation.Click -= BtnClassicMenuNavigation_Click_Tokoroten;
            }
            if (PSClassicMenuControl != null)
            {
                PSClassicMenuControl.SwitchingBtn.PreviewMouseUp -= SwitchingBtn_PreviewMouseUp_Tokoroten;
                PSClassicMenuControl.SwitchingBtn.PreviewStylusUp -= SwitchingBtn_PreviewStylusUp_Tokoroten;
            }
            Activated -= TokorotenMainWindow_Activated;
            Deactivated -= TokorotenMainWindow_Deactivated;
            Closing -= TokorotenMainWindow_Closing;
            Loaded -= TokorotenMainWindow_Loaded;
            StateChanged -= TokorotenWindow_StateChanged;
            Closed -= TokorotenMainWindow_Closed;

            if (ImportImageNotifier != null)
            {
                ImportImageNotifier.OnImageAdded -=
                  ImportImageNotifier_OnImageAdded_Tokoroten;
            }

            if (penSoftSettings != null)
            {
                penSoftSettings.OnSettingsChanged -= TokorotenpenSoftSettings_OnSettingsChanged;
            }
            #endregion
        }

        /// <summary>
        /// Applies only in square style. Menus with keys above zero get z-indexes 1, 2, 3 and so on
        /// in enumeration order. Example: keys 0, 1, 2 give key 1 index 1 and key 2 index 2, and
        /// key 0 is left as it is.
        /// </summary>
        private void SetZIndexForMenuItems()
        {
            int zIndex = 0;
            if (MenuStyle.SquareMenu == MainTab.currentSettings.PensoftAppSettings.MenuStyle)
            {
                foreach (var item in ((App)App.Current).squareMenuList)
                {
                    if (item.Key > 0)
                    {
                        Panel.SetZIndex(item.Value.squareMenuControl, ++zIndex);
                    }
                }
            }
        }

        /// <summary>
        /// The ordinary load runs first. Then the square menus and thumbnails are updated, the
        /// import handler is swapped for the Tokoroten one, Loaded is raised, and the pan window is
        /// set up and given the saved status.
        /// </summary>
        private void TokorotenMainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Window_Loaded(sender, e);
            UpdateSqauremenuForAllWindows();
            UpdateSheetThumbnails(currentPageId, objectCanvas.GetPageIndex());
            ImportImageNotifier.OnImageAdded -= ImportImageNotifier_OnImageAdded;
            ImportImageNotifier.OnImageAdded += ImportImageNotifier_OnImageAdded_Tokoroten;
            tokorotenArgs.SelectedEventType = TokorotenEventType.Loaded;
            OnTokorotenEventsChanged(this, tokorotenArgs);
            InitiallizeAndRegisterPanWindowEventsForTokoroten();
            //Pan window details display status will be fetched for each window from mainwindow
            ShowOrHidePanwindowStatus(MainTab.currentSettings.PensoftAppSettings.PANWindowStatus);
        }

        /// <summary>
        /// Limits sheet size to 3840 by 2160 and uses high-quality scaling. These subscriptions use
        /// += only, so each call adds one more handler to each event.
        /// </summary>
        public void InitiallizeAndRegisterPanWindowEventsForTokoroten()
        {
            panWindowCtrl.SetSheetLimitSize(3840d, 2160d);
            RenderOptions.SetBitmapScalingMode(panWindowCtrl, BitmapScalingMode.HighQuality);
            panWindowCtrl.SheetExpansionEventChanged
                += panWindowCtrl_SheetExpansionEventChanged;

            PSNoteManager.ShowOrHideStatusChanged +=
              ShowOrHidePanwindowStatus;
        }

        /// <summary>
        /// The first call records the window's position and pins it there through
        /// View_OnLocationChanged. HasValue keeps later calls from adding the handler again.
        /// </summary>
        internal void ShowView()
        {
            Show();

            if (!InitialialViewPosition.HasValue)
            {
                InitialialViewPosition = new Point(Left, Top);
                LocationChanged += View_OnLocationChanged;
            }
        }

        /// <summary>
        /// Corrects one coordinate per event, X before Y. A differing Y is put back on a later
        /// event, once X already matches.
        /// </summary>
        private void View_OnLocationChanged(object sender, EventArgs e)
        {
            if (null != sender)
            {
                if (InitialialViewPosition.HasValue)
                {
                    if (!Globals.IsDoubleValuesSame(Left, InitialialViewPosition.Value.X))
                    {
                        Left = InitialialViewPosition.Value.X;
                        return;
                    }
                    else if (!Globals.IsDoubleValuesSame(Top, InitialialViewPosition.Value.Y))
                    {
                        Top = InitialialViewPosition.Value.Y;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// A disabled window ignores activation entirely: no ordinary handler runs and no event is
        /// raised. The other app window must be loaded and show a sheet property submenu, and this
        /// note must have pages. In that case sheet property submenus in other views are unloaded
        /// before the ordinary activation runs.
        /// </summary>
        private void TokorotenMainWindow_Activated(object sender, EventArgs e)
        {
            if (IsEnabled)
            {
                if (((App)Application.Current).ActiveWindow != null && ((App)Application.Current).ActiveWindow != this && ((App)Application.Current).ActiveWindow.IsLoaded && ((App)Application.Current).ActiveWindow.UICanvas.Children.OfType<SheetPropertySubmenuControl>().Count() > 0 && noteController.GetSortedPages(SortTypes.Ascending).Count > 0)
                {
                    UnloadSheetPropertySubmenu();
                }

                Window_Activated_1(sender, e);
                tokorotenArgs.SelectedEventType = TokorotenEventType.Activated;
                OnTokorotenEventsChanged(this, tokorotenArgs);
            }
        }

        /// <summary>
        /// Deactivation is always forwarded to the ordinary handler and then to other views.
        /// </summary>
        private void TokorotenMainWindow_Deactivated(object sender, EventArgs e)
        {
            Window_Deactivated_1(sender, e);
            tokorotenArgs.SelectedEventType = TokorotenEventType.Deactivated;
            OnTokorotenEventsChanged(this, tokorotenArgs);
        }
        #endregion
    }
}
