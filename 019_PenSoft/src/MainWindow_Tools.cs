/*
 * Implements the main window's tool actions and view upkeep: select-all and paste, syncing
 * square-menu and classic-menu button layouts across board windows when dynamic settings change,
 * keeping the window inside the monitor work area, and refreshing pan images, pan frames, page
 * thumbnails and eraser sizes after a zoom. Select-all runs synchronously through
 * Dispatcher.Invoke, so hitObjects is cleared only after the selection transform has used it.
 * Refreshes go through BeginInvoke and are skipped until the canvases are loaded.
 * CustomizeDynamicSettingsForAllSquaremenus writes a window's settings field before
 * UpdateModefromDynamicSettings reads it, so those calls must keep that order. A scale-factor
 * change fans out into eraser resizing, indicator repositioning and pan-frame refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PenSoft
{
    public partial class MainWindow
    {

        /// <summary>
        /// Selects every object on the current page and switches all menus to the matching select
        /// mode. It first closes the mouse square menu, hides every submenu and removes any text
        /// object being edited. Only then does the dispatched block run, so the selection starts
        /// from a settled UI.
        /// </summary>
        private void SelectAllObjects()
        {
            RetrieveSquareMenu(((App)App.Current).MOUSE_ID);
            HideAllSubmenuControls(-1);
            this.RemoveTextObject(true);

            // Invoke is synchronous, so everything in this block, including
            // TransformSelectedObject, finishes before hitObjects is cleared below.
            Dispatcher.Invoke(new Action(() =>
            {
                //** select all object on the drawing canvas
                this.hitObjects = objectCanvas.GetOperationObject(null); //** get all objects on current page canvas

                //** determine select mode from sub submenu control
                var selectedSubmenu = SetSelectedSelectionMode();

                // Rectangle select is the fallback; it is replaced only when the lasso test below
                // passes.
                SquareMenu.SquareMenuMode setSquareMenuMode = SquareMenu.SquareMenuMode.RectSelect;
                SelectMode setSelectMode = SelectMode.RectSelect;

                // Lasso wins in two cases: no submenu has a chosen mode and the app default is
                // lasso, or a submenu is chosen and its mode is lasso. For example, a default of
                // lasso with a submenu set to rectangle stays rectangle, because the chosen
                // submenu takes precedence.
                if ((App.DefaultSettings.PensoftAppSettings.SelectType == SelectMode.LassoSelect && selectedSubmenu == null) || (selectedSubmenu != null && selectedSubmenu.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.LassoSelect))
                {
                    setSquareMenuMode = SquareMenu.SquareMenuMode.LassoSelect;
                    setSelectMode = SelectMode.LassoSelect;
                }

                SetAllSquaremenuMode(setSquareMenuMode, null, true);

                //** set all squaremenu icon and mode

                if (this.IsBigPad2PenOn)
                {
                    // With BigPad2Pen on and a non-classic menu style, every registered square
                    // menu with a key above zero gets the select icon; otherwise only this
                    // window's local square menu does.
                    if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) != MenuStyle.ClassicMenu)
                    {
                        foreach (KeyValuePair<int, Squaremenu> pair in ((App)App.Current).squareMenuList)
                        {
                            if (pair.Key > 0)
                            {
                                SetSquareMenuSelectIcon(pair.Value, setSquareMenuMode, setSelectMode);
                            }
                        }
                    }
                    else
                    {
                        SetSquareMenuSelectIcon(localSquareMenu, setSquareMenuMode, setSelectMode);
                    }
                }
                else
                {
                    SetSquareMenuSelectIcon(localSquareMenu, setSquareMenuMode, setSelectMode);
                }

                //** setting up classic menu icon and mode based on select operation being enable 
                if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                {
                    // The classic menu keeps its own select state, so it is updated separately
                    // from the square menus.
                    PSClassicMenuControl.setSelectSubMenu();
                }

                SetCursor(Cursors.Cross, null);

                // WaitCursor is disposed at the end of the using block, so the wait cursor shows
                // only while the selection handles are built.
                using (new WaitCursor())
                {
                    //** highlight overall select box / rectangle and select handles for all the selected object on Drawing Canvas
                    TransformSelectedObject(null, ((App)App.Current).MOUSE_ID);
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);

            // The selection has already been applied inside the synchronous Invoke, so the
            // collected list is no longer needed.
            if (hitObjects != null)
                hitObjects.Clear();
        }

        /// <summary>
        /// Puts one square menu into select mode. The select submenu's mode is set on its event
        /// args and on the submenu itself before its icon is rendered in black. That icon is copied
        /// into the menu's selection and centre slots, and the buttons are rebuilt. The mode is
        /// assigned only after the buttons are rebuilt, and the indicator is refreshed last.
        /// </summary>
        private void SetSquareMenuSelectIcon(Squaremenu squareMenu, SquareMenu.SquareMenuMode setSquareMenuMode, SelectMode setSelectMode)
        {
            var tempSubmenuControl = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Select);
            var selectSubmenu = tempSubmenuControl as SelectionSubmenuControl;

            selectSubmenu.selectionEventArgs.selectEventMode = setSelectMode;
            selectSubmenu.SetSelection(setSelectMode);
            selectSubmenu.SetSquaremenuIcon(Brushes.Black, true);

            squareMenu.squareMenuControl.UpdateSelectionIcon(selectSubmenu.IconImage);
            squareMenu.squareMenuControl.SetSelectedCenterIcon(selectSubmenu.IconImage);

            squareMenu.squareMenuControl.InitButtonUserControls(false);

            squareMenu.squareMenuControl.Mode = setSquareMenuMode;

            SetSquareMenuIndicatorSettings(squareMenu);

            // In classic style the classic menu's button properties and list selection are also
            // pointed at the Select entry, so both menu styles show the same state.
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
            {
                PSClassicMenuControl.UpdateClassicMenuButtonProperties(selectSubmenu);
                PSClassicMenuControl.selectedListView.SelectedItem = PSClassicMenuControl.GetSelectMenuObject(Squaremenu.SubSquareMenu.Select);
            }
        }

        /// <summary>
        /// Pastes objects for the mouse-driven square menu. Submenus are hidden even when no square
        /// menu is found, and in that case the method returns before any paste.
        /// </summary>
        private void PasteAllObjects()
        {
            var sqMenu = RetrieveSquareMenu(((App)App.Current).MOUSE_ID);
            HideAllSubmenuControls(-1);
            if (sqMenu == null)
                return;

            // The zoom-out happens before the queued paste block runs.
            sqMenu.squareMenuControl.ZoomOut();
            // Queued at Background priority, so the paste and mode switch run after pending
            // higher-priority dispatcher work such as layout and input.
            Dispatcher.Invoke(new Action(() =>
            {
                PerformPasteOperation(sqMenu);
                SetAllSquaremenuMode(SquareMenu.SquareMenuMode.CopyPaste, null, true);

                if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                {
                    PSClassicMenuControl.setSelectSubMenu();
                }

                SetCursor(null, sqMenu);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Scales the design-time minimum size by the current display scaling factor. For example,
        /// if the height constant were 400 and scale.Y were 1.5, MinHeight would be 600.
        /// </summary>
        private void SetMainWindowMinimumSize()
        {
            Point scale = Globals.GetCurrentScalingFactor();
            MinHeight = Constants.WindowMinimumHeight * scale.Y;
            MinWidth = Constants.WindowMinimumWidth * scale.X;
        }

        /// <summary>
        /// Reacts only to Desktop preference changes and fits the window into the work area of its
        /// current monitor. A maximized window is set to the full work area. Otherwise the checks
        /// below move the window back onto the screen and then trim its size.
        /// </summary>
        private void SystemEvents_UserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
        {
            if (Microsoft.Win32.UserPreferenceCategory.Desktop == e.Category)
            {
                Rect currentScreen = Globals.GetCurrentMonitorWorkArea(this);
                if (WindowState == WindowState.Maximized)
                {
                    Width = currentScreen.Width;
                    Height = currentScreen.Height;
                    Left = currentScreen.Left;
                    Top = currentScreen.Top;
                }
                else
                {
                    // Left and top edges that sit before the work area are snapped to the work
                    // area's edge.
                    if (Left < currentScreen.Left)
                    {
                        Left = currentScreen.Left;
                    }
                    if (Top < currentScreen.Top)
                    {
                        Top = currentScreen.Top;
                    }
                    // A window whose left edge is past the right side of the work area is moved
                    // back so its right edge meets the work area's right side. For example, with a
                    // work area at 0 and 1920 wide, Left 2000 and Width 800 becomes Left 1120.
                    if (Left > (currentScreen.Left + currentScreen.Width))
                    {
                        Left = currentScreen.Left + currentScreen.Width - Width;
                    }
                    if (Top > (currentScreen.Top + currentScreen.Height))
                    {
                        Top = currentScreen.Top + currentScreen.Height - Height;
                    }
                    // Size is clamped after position, so a window wider than the screen is first
                    // moved and then narrowed to the work area width.
                    if (Width > currentScreen.Width)
                    {
                        Width = currentScreen.Width;
                    }
                    if (Height > currentScreen.Height)
                    {
                        Height = currentScreen.Height;
                    }
                    // A window that is only partly past the right or bottom edge is shrunk rather
                    // than moved. For example, with Left 1500, Width 800 and a work area 1920
                    // wide, Width becomes 420.
                    if ((Left + Width) > (currentScreen.Left + currentScreen.Width))
                    {
                        Width = currentScreen.Left + currentScreen.Width - Left;
                    }
                    if ((Top + Height) > (currentScreen.Top + currentScreen.Height))
                    {
                        Height = currentScreen.Top + currentScreen.Height - Top;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a menu style string to MenuStyle without regard to case. Only "classic" gives
        /// ClassicMenu; null, empty and every other value give SquareMenu.
        /// </summary>
        private MenuStyle GetMenuStyle(string menuStyle)
        {
            MenuStyle mstyle = MenuStyle.SquareMenu;
            if (!string.IsNullOrEmpty(menuStyle))
            {
                switch (menuStyle.ToLowerInvariant())
                {
                    case "classic":
                        mstyle = MenuStyle.ClassicMenu;
                        break;
                    case "squareMenu":
                        mstyle = MenuStyle.SquareMenu;
                        break;
                    default:
                        break;
                }
            }
            return mstyle;
        }

        /// <summary>
        /// Dynamic settings taken from the app defaults by
        /// CustomizeDynamicSettingsForAllSquaremenus; UpdateModefromDynamicSettings reads them to
        /// choose a pen submenu.
        /// </summary>
        private DynamicSettings settings;
        /// <summary>
        /// This window's dynamic settings panel; the classic-menu update path refreshes it only
        /// when it is a DynamicClassicmenuControl.
        /// </summary>
        private IDynamicmenuControl dynamicControl;
        /// <summary>
        /// The most recent list of button submenu types from a square-menu dynamic settings change.
        /// </summary>
        private List<Squaremenu.SubSquareMenu> updatedDynamicSettings;

        /// <summary>
        /// Applies a change to the dynamic button layout made in a settings panel. Square-menu
        /// style rebuilds the sender's square menu from the event's button map and then pushes the
        /// app's default dynamic settings to the other square menus. Classic style pushes the new
        /// button list to every whiteboard's and transparent board's classic menu. In both styles
        /// the submenus are closed when the event says the panel is closing.
        /// </summary>
        private void DynamicControl_OnSubmenuTypeChanged(object sender, SquareMenu.BaseSMSubmenuPropertyChangedEventArgs e)
        {
            if (settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) != MenuStyle.ClassicMenu)
            {
                // The sender's Id is the device id used to find its square menu; without a menu
                // and control there is nothing to update.
                var currentSquareMenu = RetrieveSquareMenu((sender as SubMenuBase).Id);
                if (currentSquareMenu == null || currentSquareMenu.squareMenuControl == null)
                    return;

                var updatedSettings = e as SubmenuTypeEventargs;

                //** Update the selected square menu submenus
                foreach (KeyValuePair<int, Squaremenu.SubSquareMenu> pair in updatedSettings.UpdatedButtonAssignmentList)
                {
                    // Each event entry maps a button position to a submenu type, so a new submenu
                    // control replaces only the buttons listed in the event.
                    var tempSubmenu = CreateSubmenuControl(currentSquareMenu, pair.Value);
                    currentSquareMenu.squareMenuControl.SquareMenuButtonAssignmentList[pair.Key] = tempSubmenu;
                }

                // The button user controls are rebuilt once, after all assignments are replaced,
                // so the menu shows the complete new layout.
                currentSquareMenu.squareMenuControl.InitButtonUserControls(false);

                updatedDynamicSettings = updatedSettings.UpdatedButtonAssignmentList.Values.ToList<Squaremenu.SubSquareMenu>();
                //** Update other square menu which current window has submode with current square menu settings
                if (IsBigPad2PenOn && !((App)App.Current).isDigitizerMode)
                {

                    foreach (KeyValuePair<int, Squaremenu> pair in ((App)App.Current).squareMenuList)
                    {
                        if (pair.Key != 0)
                        {
                            CustomizeDynamicSettingsForAllSquaremenus(currentSquareMenu, pair.Value, this);
                        }
                    }
                }
                else 
                {
                    foreach(var item in ((App)App.Current).whiteBoardList.Values)
                    if (item.localSquareMenu != null)
                     {
                            CustomizeDynamicSettingsForAllSquaremenus(currentSquareMenu, item.localSquareMenu, item);
                    }
                    foreach (var item in ((App)App.Current).transparentBoardList.Values)
                    if (item.localSquareMenu != null)
                    {
                        CustomizeDynamicSettingsForAllSquaremenus(currentSquareMenu, item.localSquareMenu, item);
                    }
                }
                //** Hide all the square menu submenus
                if (updatedSettings.IsClosing)
                {
                    HideAllSubmenuControls(currentSquareMenu.squareMenuControl.DeviceId);
                }
            }
            else
            {
                // In classic style, the same list of button types is applied to every board
                // window, including this one.
                var updatedSettings = e as SubmenuTypeEventargs;
                var buttonList = new List<Squaremenu.SubSquareMenu>(updatedSettings.UpdatedButtonAssignmentList.Values);

                //** Update other square menu which current window has submode with current square menu settings
                foreach (var item in ((App)App.Current).whiteBoardList.Values)
                {
                    CustomizeDynamicSettingsForAllClassicmenus(buttonList ,item);
                }
                foreach (var item in ((App)App.Current).transparentBoardList.Values)
                {
                    CustomizeDynamicSettingsForAllClassicmenus(buttonList, item);
                }
                

                //** Hide all the square menu submenus
                if (updatedSettings.IsClosing)
                {
                    // The classic submenu is unloaded before the classic menu is told its settings
                    // changed.
                    UnloadClassicSubmenu();
                    PSClassicMenuControl.DynamicClassicMenuSettingsChanged();
                }
            }
        }
        /// <summary>
        /// Rebuilds one square menu from the app's default dynamic settings on the given window.
        /// The settings are stored first because UpdateModefromDynamicSettings reads
        /// window.settings. The grid buttons and button controls are rebuilt before the mode is
        /// restored.
        /// </summary>
        private void CustomizeDynamicSettingsForAllSquaremenus(Squaremenu CurrentSquareMenu, Squaremenu sqmenu, MainWindow window)
        {
            window.settings = App.DefaultSettings.PensoftAppSettings.DynamicSettings;

            window.SetSquareMenuGridButtons(sqmenu);

            sqmenu.squareMenuControl.InitButtonUserControls(false);

            window.UpdateModefromDynamicSettings(sqmenu, window);

            var dynamicSubmenuConrol = window.CreateSubmenuControl(sqmenu, Squaremenu.SubSquareMenu.DynamicSettings) as DynamicSquaremenuControl;
            // The menu whose panel raised the change already holds the new assignments, so only
            // the other menus have their dynamic settings panel restored from the stored settings.
            if (dynamicSubmenuConrol != null && CurrentSquareMenu != sqmenu)
            {
                dynamicSubmenuConrol.Restorevalues(window.settings, sqmenu.squareMenuControl.SquareMenuButtonAssignmentList);
            }
        }

        /// <summary>
        /// Pushes a classic-menu button list to one window: its menu items and their visibility are
        /// updated first, then its dynamic settings panel if that is a classic one. The
        /// settings-changed notice is sent in every case.
        /// </summary>
        private void CustomizeDynamicSettingsForAllClassicmenus(List<Squaremenu.SubSquareMenu> buttonList, MainWindow window)
        {
            //** Update Classic Menu UI
            window.PSClassicMenuControl.UpdateClassicMenu(buttonList);
            window.PSClassicMenuControl.SetClassicMenuItemVisibility();


            var dynamicControl = window.dynamicControl as DynamicClassicmenuControl;
            if (dynamicControl != null)
            {
                dynamicControl.ChangeMenuList(buttonList);
                window.dynamicControl.UpdateControlList();
            }
            window.PSClassicMenuControl.DynamicClassicMenuSettingsChanged();

        }

        /// <summary>
        /// Restores a square menu's pen and mode after its buttons change. If the selected pen slot
        /// holds a dummy control, it is replaced with a submenu for the first Pen1 entry in the
        /// dynamic list, or else the first Pen2 or Pen3 entry. Any exception is swallowed, leaving
        /// whatever was set before the failure.
        /// </summary>
        private void UpdateModefromDynamicSettings(Squaremenu squareMenu, MainWindow window)
        {
            try
            {

                if (squareMenu.squareMenuControl.SelectedPenSubmenuControl is DummySubmenuControl && window.settings != null)
                {
                    var index = window.settings.dynamicSettingsList.FindIndex(p => p == Squaremenu.SubSquareMenu.Pen1);
                    if (index < 0)
                    {
                        index = settings.dynamicSettingsList.FindIndex(p => (p == Squaremenu.SubSquareMenu.Pen2 || p == Squaremenu.SubSquareMenu.Pen3));
                    }

                    if (index >= 0)
                        squareMenu.squareMenuControl.SelectedPenSubmenuControl = CreateSubmenuControl(squareMenu, settings.dynamicSettingsList[index]);
                }

                //** determine the current penid to load appropiate pen style in square menu
                PenSubmenuControl submenu = squareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl;

                // Mode 0 with a pen submenu means the menu is in pen mode; then the matching
                // button and pen attributes are restored before the mode is reapplied.
                if (squareMenu.squareMenuControl.Mode == 0 && submenu != null)
                {
                    var pens = squareMenu.squareMenuControl.GetSquareMenuButtonList().ToList();

                    // Looks for the button still holding the selected pen control. Assignment keys
                    // are used as one-based positions into the button list, so key 1 maps to
                    // pens[0].
                    var selectedPen = squareMenu.squareMenuControl.SquareMenuButtonAssignmentList.Where(p => p.Value is PenSubmenuControl && p.Value == submenu).FirstOrDefault();
                    if (selectedPen.Value != null)
                    {
                        squareMenu.squareMenuControl.previousSelectedButton = pens[selectedPen.Key - 1];
                    }
                    else
                    {
                        // If the selected pen is no longer assigned to any button, the first
                        // button holding a pen submenu becomes the selected pen.
                        selectedPen = squareMenu.squareMenuControl.SquareMenuButtonAssignmentList.Where(p => p.Value is PenSubmenuControl).FirstOrDefault();
                        squareMenu.squareMenuControl.previousSelectedButton = pens[selectedPen.Key - 1];
                        squareMenu.squareMenuControl.SelectedPenSubmenuControl = selectedPen.Value as PenSubmenuControl;
                    }

                    // All six pen attributes are copied from the chosen pen submenu, so the
                    // drawing pen matches the highlighted button.
                    squareMenu.squaremenuProperties.PenAttributes.PenColor = (selectedPen.Value as PenSubmenuControl).CurrentPenAttributes.PenColor;
                    squareMenu.squaremenuProperties.PenAttributes.PenThickness = (selectedPen.Value as PenSubmenuControl).CurrentPenAttributes.PenThickness;
                    squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent = (selectedPen.Value as PenSubmenuControl).CurrentPenAttributes.IsPenTranslucent;
                    squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing = (selectedPen.Value as PenSubmenuControl).CurrentPenAttributes.IsPenSmoothing;
                    squareMenu.squaremenuProperties.PenAttributes.IgnorePressure = (selectedPen.Value as PenSubmenuControl).CurrentPenAttributes.IgnorePressure;
                    squareMenu.squaremenuProperties.PenAttributes.PenType = (selectedPen.Value as PenSubmenuControl).CurrentPenAttributes.PenType;
                    squareMenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.squareMenuControl.Mode, -1, false);
                }
                else
                {
                    squareMenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.squareMenuControl.Mode, -1, false);
                }
            }
            catch  { }
        }

        #region UI_Updates
        /// <summary>
        /// Handles a zoom change. The classic menu, the pan window and the eraser sizes are
        /// updated, then the stored scale factor is refreshed. The indicator is moved back inside
        /// the canvas, and the pan frame that is currently shown is refreshed.
        /// </summary>
        protected void multitouchCanvas_OnScaleFactorChanged(double scaleFactor)
        {
            PSClassicMenuControl.ScaleFactorChanged(scaleFactor);
            panWindowCtrl.ScaleFactorChanged(scaleFactor);
            UpdateEraserSize(scaleFactor);
            multitouchCanvas.UpdateCurrentPageState();
            this.currentSclaefactor = multitouchCanvas.GetCurrentScaleFactorX();
            if (defaultIndicator != null && UICanvas.Children.Contains(defaultIndicator))
            {
                // The indicator's UICanvas position is converted into multitouch-canvas
                // coordinates, kept inside the canvas using the indicator offset and size, then
                // converted back before being applied.
                var orginalPos = new Point(Canvas.GetLeft(defaultIndicator), Canvas.GetTop(defaultIndicator));
                var newPos = Globals.MovePointInsideControl(UICanvas.TranslatePoint(orginalPos, multitouchCanvas), multitouchCanvas, Constants.kIndicatorOffset, Constants.kIndicatorSize);
                var CalculatedPointChildToParent = multitouchCanvas.TranslatePoint(newPos, this.UICanvas);
                Canvas.SetLeft(defaultIndicator, CalculatedPointChildToParent.X);
                Canvas.SetTop(defaultIndicator, CalculatedPointChildToParent.Y);
            }
            if (panWindowCtrl.Visibility == Visibility.Visible)
            {
                UpdateSheetExpansionwindowPanFrame();
            }
            else
            {
                UpdateClassicmenuPanFrame();
            }
        }

        /// <summary>
        /// Builds a pan image with a sticky note drawn over the page preview and shows it in
        /// whichever pan view is visible. The composite also becomes the stored page preview, so
        /// later GetPagePreview calls return it. The work is queued, and it is skipped when the
        /// canvases are not loaded or no page is open.
        /// </summary>
        internal void UpdateStickyNotePanImage(BitmapSource stickynoteBitmapSource, Rect viewPosition)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {

                    try
                    {
                        if (this.drawingCanvas == null)
                        {
                            return;
                        }
                        if (!this.multitouchCanvas.IsLoaded || !this.drawingCanvas.IsLoaded || !this.drawingCanvas.IsOpenedPage)
                        {
                            return;
                        }

                        var pageImage = this.drawingCanvas.GetPagePreview();

                        DrawingVisual drawingVisual = new DrawingVisual();
                        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                        {
                            // The page preview is drawn first at full page size, and the sticky
                            // note is then drawn on top at viewPosition, which is given in page
                            // coordinates.
                            drawingContext.DrawImage(pageImage, new Rect(0, 0, drawingCanvas.GetPageSize().Width, drawingCanvas.GetPageSize().Height));   //draw the first image
                            drawingContext.DrawImage(stickynoteBitmapSource, new Rect(viewPosition.X, viewPosition.Y, viewPosition.Width, viewPosition.Height));       //draw the second image over the first
                            stickynoteBitmapSource.Freeze();
                        }

                        // The bitmap uses the preview's width and height at 96 DPI, where one
                        // pixel equals one device-independent unit; for example, an 800 by 600
                        // preview gives an 800 by 600 pixel bitmap.
                        RenderTargetBitmap renderBitmap = new RenderTargetBitmap(Convert.ToInt32(pageImage.Width), Convert.ToInt32(pageImage.Height), 96, 96, PixelFormats.Pbgra32);
                        renderBitmap.Render(drawingVisual);

                        // Frozen bitmaps are read-only and can be shared by the pan views and the
                        // stored preview.
                        renderBitmap.Freeze();

                        pageImage = renderBitmap;

                        if (this.panWindowCtrl.Visibility == Visibility.Visible)
                        {
                            this.panWindowCtrl.UpdateSheetExpansionWindowPanImage(pageImage);
                        }
                        else
                        {
                            this.PSClassicMenuControl.UpdateClassicMenuPanImage(pageImage);
                        }
                        this.drawingCanvas.SetPagePreview(pageImage);
                    }
                    catch { }

                }));
            }
            catch (Exception ex)
            {
                Globals.ShowPensoftMessage(ex.Message, MessageBoxButton.OK, MessageBoxImage.Error, ((App)App.Current).ActiveWindow);
            }
        }

        /// <summary>
        /// Refreshes the pan image from the current page preview and then the pan frame for
        /// whichever pan view is visible. Both updates are queued, the image first, and both run at
        /// the default Normal priority, so the image is updated before the frame.
        /// </summary>
        internal void UpdatePanImage()
        {
            //update pan window image 
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {

                    try
                    {
                        if (this.drawingCanvas == null)
                        {
                            return;
                        }
                        if (!this.multitouchCanvas.IsLoaded || !this.drawingCanvas.IsLoaded || !this.drawingCanvas.IsOpenedPage)
                        {
                            return;

                        }

                        if (this.panWindowCtrl.Visibility == Visibility.Visible)
                        {
                            this.panWindowCtrl.UpdateSheetExpansionWindowPanImage(this.drawingCanvas.GetPagePreview());
                        }
                        else
                        {
                            this.PSClassicMenuControl.UpdateClassicMenuPanImage(this.drawingCanvas.GetPagePreview());
                        }
                    }
                    catch { }

                }));

                if (panWindowCtrl.Visibility == Visibility.Visible)
                {
                    UpdateSheetExpansionwindowPanFrame();
                }
                else
                {
                    UpdateClassicmenuPanFrame();
                }
            }
            catch (Exception ex)
            {
                Globals.ShowPensoftMessage(ex.Message, MessageBoxButton.OK, MessageBoxImage.Error, ((App)App.Current).ActiveWindow);
            }
        }

        /// <summary>
        /// Queues a thumbnail refresh for the current page in the note manager, placed at the
        /// page's index. It is skipped when the canvases are not loaded, no page is open, or there
        /// is no note controller.
        /// </summary>
        private void UpdatePageThumbnail()
        {
            //** update page sorter thumbnail images
            Dispatcher.BeginInvoke(new Action(() =>
                {

                    try
                    {
                        if (!this.multitouchCanvas.IsLoaded || !this.drawingCanvas.IsLoaded || !this.objectCanvas.IsOpenedPage)
                            return;

                        if (noteController != null)
                        {
                            this.PSNoteManager.UpdateThumbnail(this.noteController.GetPageThumbnail(currentPageId), this.objectCanvas.GetPageIndex());
                        }
                    }
                    catch { }

                }));
        }

        /// <summary>
        /// Computes the visible area in multitouch-canvas coordinates and sends it to the classic
        /// menu's pan view. The origin is the window's top-left point in canvas coordinates, and
        /// the size is the canvas size divided by the zoom; for example, a canvas 1000 wide at
        /// scale 2 shows 500 units.
        /// </summary>
        public void UpdateClassicmenuPanFrame()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (!this.multitouchCanvas.IsLoaded || !this.drawingCanvas.IsLoaded)
                    {
                        return;
                    }
                    Point point = this.TranslatePoint(new Point(0, 0), this.multitouchCanvas);
                    double scalefactorX = this.multitouchCanvas.GetCurrentScaleFactorX();
                    double scalefactorY = this.multitouchCanvas.GetCurrentScaleFactorY();

                    double width = this.multitouchCanvas.ActualWidth / scalefactorX;
                    double height = this.multitouchCanvas.ActualHeight / scalefactorY;

                    Rect myRect = new Rect(point.X, point.Y, width, height);
                    this.PSClassicMenuControl.UpdatePanRectangle(myRect);
                }
                catch { }

            }));
        }

        /// <summary>
        /// Builds the same visible rectangle as UpdateClassicmenuPanFrame but sends it to the sheet
        /// expansion pan window.
        /// </summary>
        public void UpdateSheetExpansionwindowPanFrame()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (!this.multitouchCanvas.IsLoaded || !this.drawingCanvas.IsLoaded)
                    {
                        return;
                    }
                    Point point = this.TranslatePoint(new Point(0, 0), this.multitouchCanvas);
                    double width = this.multitouchCanvas.ActualWidth / this.multitouchCanvas.GetCurrentScaleFactorX();
                    double height = multitouchCanvas.ActualHeight / multitouchCanvas.GetCurrentScaleFactorY();

                    Rect myRect = new Rect(point.X, point.Y, width, height);
                    panWindowCtrl.UpdateRectangle(myRect);
                }
                catch { }

            }));
        }
        #endregion

        #region Eraser Size Calculation
        /// <summary>
        /// Scales eraser sizes inversely to zoom, so the eraser covers the same screen area at any
        /// zoom; a default size of 20 at scale 2 becomes 10. Every app-wide square menu except key
        /// 0 is updated, then this window's local menu. The shared area eraser size is rewritten
        /// with the same values on each pass.
        /// </summary>
        public void UpdateEraserSize(double scalefactor)
        {
            foreach (KeyValuePair<int, Squaremenu> pair in ((App)App.Current).squareMenuList)
            {
                if (pair.Key != 0)
                {
                    if (scalefactor != 1)
                    {
                        pair.Value.squaremenuProperties.EraserSize = pair.Value.squaremenuProperties.DefaultEraserSize / scalefactor;
                        this.currentAreaEraserSize.Width = this.currentDefaultAreaEraserSize.Width / scalefactor;
                        this.currentAreaEraserSize.Height = this.currentDefaultAreaEraserSize.Height / scalefactor;
                    }
                    else
                    {
                        pair.Value.squaremenuProperties.EraserSize = pair.Value.squaremenuProperties.DefaultEraserSize;
                        this.currentAreaEraserSize.Width = this.currentDefaultAreaEraserSize.Width;
                        this.currentAreaEraserSize.Height = this.currentDefaultAreaEraserSize.Height;
                    }
                    // With a scale of zero and a positive default width, the area width becomes
                    // infinite, and the eraser attributes for that menu are not pushed.
                    if (!double.IsInfinity(this.currentAreaEraserSize.Width))
                        SetEraserAttributes(pair.Key, pair.Value.squaremenuProperties);
                }
            }
            // The local square menu is keyed by its own device id, and its eraser attributes are
            // pushed without the infinity check.
            if (this.localSquareMenu != null)
            {
                if (scalefactor != 1)
                {
                    this.localSquareMenu.squaremenuProperties.EraserSize = this.localSquareMenu.squaremenuProperties.DefaultEraserSize / scalefactor;
                    this.currentAreaEraserSize.Width = this.currentDefaultAreaEraserSize.Width / scalefactor;
                    this.currentAreaEraserSize.Height = this.currentDefaultAreaEraserSize.Height / scalefactor;
                }
                else
                {
                    this.localSquareMenu.squaremenuProperties.EraserSize = this.localSquareMenu.squaremenuProperties.DefaultEraserSize;
                    this.currentAreaEraserSize.Width = this.currentDefaultAreaEraserSize.Width;
                    this.currentAreaEraserSize.Height = this.currentDefaultAreaEraserSize.Height;
                }
                SetEraserAttributes(this.localSquareMenu.squareMenuControl.DeviceId, this.localSquareMenu.squaremenuProperties);
            }
        }
        #endregion
    }
}
