/*
 * Handles the main window's responses to note manager commands: it collects the pages worth
 * printing, opens the sheet property submenu for the selected page, and shows the settings panel.
 * Opening sheet properties reopens the last selected sheet on the object canvas, builds the
 * Background submenu, fills it from that page's background, and places it beside the thumbnail
 * context menu or centres it on screen. Showing settings creates a single MainTab the first time,
 * centres it, locks the drawing surface, and may restart the app if the pen input mode or touch
 * panel has changed. After settings change, the square menus are rebuilt and keep the selected
 * pen's attributes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using System.IO.Ports;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Windows.Threading;
using System.Windows.Media;
using Sharp.RenbeTix.PenPressureLib;
using SquareMenu;
using PenSoft;
using System.Security.Cryptography;
using System.Drawing.Printing;
using System.Management;


namespace PenSoft
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        #region Event Handler for Note Manager Operations

        /// <summary>
        /// Returns the pages that have strokes or sticky notes, in the order of the chosen source.
        /// For example, if three sheets are selected for printing from the context menu and one is
        /// empty with no sticky notes, the method returns the other two. It returns an empty
        /// collection, never null, when no source pages exist.
        /// </summary>
        public Collection<PageId> GetEditedPages()
        {
            Collection<PageId> allPages = null;
            Collection<PageId> pages = new Collection<PageId>();
            // The user's selection is used only when sheets are selected and printing was started
            // from the thumbnail context menu. In every other case, all pages of the note are
            // used, sorted in ascending order.
            if (selectedSheets == null || selectedSheets.Count == 0 ||
                !PSNoteManager.PageThumbnailsControl.IsPrintFromContextMenu)
            {
                allPages = noteController.GetSortedPages(SortTypes.Ascending);
            }
            else
            {
                allPages = selectedSheets;
            }
            if (allPages != null)
            {
                foreach (PageId tempSHPenPageId in allPages)
                {
                    // A page that is empty of strokes is still kept if it has at least one sticky
                    // note.
                    if (!noteController.IsEmptyPage(tempSHPenPageId) || noteController.GetStickyNotePages(tempSHPenPageId).Count > 0)
                    {
                        pages.Add(tempSHPenPageId);
                    }
                }
            }
            return pages;
        }

        /// <summary>
        /// Opens the sheet property (Background) submenu for the last selected sheet. The steps run
        /// in a fixed order: the page is reopened, other submenus are closed, the control is built
        /// and filled from the page's background, and finally it is positioned and loaded by
        /// ResetSheetPropertySubMenuControl. The selection must contain at least one sheet, because
        /// Last() is called on it.
        /// </summary>
        void PSNoteManager_PagePropertyClick()
        {
            // The last selected sheet becomes the current page, and closing the page before
            // opening it again makes the canvas show that sheet fresh.
            currentPageId = selectedSheets.Last();
            objectCanvas.ClosePage(true);
            objectCanvas.OpenPage(currentPageId);
            ResetCanvasSize();

            if ((((App)Application.Current)).ApplicationMode == App.AppMode.Tokoroten)
            {
                HandleMultiSheetOpenInTokorotenMode(false);
            }
            UnloadClassicSubmenu();
            // The square menu is looked up by the mouse device id. If it is missing or has no
            // control, the page stays reopened but no submenu is shown.
            Squaremenu squareMenu = RetrieveSquareMenu((((App)Application.Current)).MOUSE_ID);
            if (squareMenu != null)
            {
                if (squareMenu.squareMenuControl != null)
                {
                    ZoomOutAllSquareMenu();
                    // The Background submenu is hidden and unloaded right after it is created, so
                    // it starts from an unloaded state before ResetSheetPropertySubMenuControl
                    // loads it again at the computed location.
                    ISMSubmenuControl sheetBackgroundControl = CreateSubmenuControl(
                                squareMenu, Squaremenu.SubSquareMenu.Background);
                    (sheetBackgroundControl as UserControl).Visibility = Visibility.Hidden;
                    sheetBackgroundControl.UnloadSubmenu();

                    // When the BigPad2 pen is on, every visible submenu of every square menu in
                    // the application-wide list is unloaded, so only the sheet property view stays
                    // open.
                    if ((IsBigPad2PenOn) && (((App)Application.Current).squareMenuList != null))
                    {
                        foreach (var squareMenuPair in ((App)Application.Current).squareMenuList)
                        {
                            squareMenuPair.Value.subMenuControlList.ToList().ForEach(p =>
                            {
                                if (p.Value != null && ((p.Value as SubMenuBase).Visibility == Visibility.Visible))
                                {
                                    p.Value.UnloadSubmenu();
                                }
                            });
                        }
                    }
                    // For non-transparent windows, the submenu's colour and fit selections are
                    // taken from the page background. This assumes the background is a
                    // BackgroundSettingWhite, because the result of the as-cast is used directly.
                    if (!isTransparent)
                    {
                        PageData pageData = noteController.GetPageData(currentPageId);
                        Color backgroundColor = (pageData.Background as BackgroundSettingWhite).GetColor().Color;
                        (sheetBackgroundControl as SheetPropertySubmenuControl).SetSheetbackgroundIndex(backgroundColor);
                        (sheetBackgroundControl as SheetPropertySubmenuControl).SetSheetBackGroundImageIndex(pageData.Background.BgFitType);
                    }
                    // The control is added to UICanvas only once, so opening sheet properties
                    // repeatedly does not add duplicate children.
                    if (!this.UICanvas.Children.Contains(sheetBackgroundControl as UIElement))
                    {
                        this.UICanvas.Children.Add(sheetBackgroundControl as UIElement);
                    }
                    ResetSheetPropertySubMenuControl(sheetBackgroundControl);
                    if (App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode)
                    {
                        TokorotenMultipageController.UpdateSheetNavControlState();
                    }
                }
            }
        }

        /// <summary>
        /// Syncs the background image controls of the sheet property submenu with the current page
        /// and then shows the submenu. With no background image, the relevant checkbox is cleared:
        /// the screen capture checkbox for transparent windows and the image checkbox otherwise.
        /// The image list selection is also cleared. With an image, the same checkbox is set, and
        /// on non-transparent windows the image is reloaded from its file path and the fit index is
        /// restored.
        /// </summary>
        private void ResetSheetPropertySubMenuControl(ISMSubmenuControl sheetBackgroundControl)
        {
            PageData pageData = noteController.GetPageData(currentPageId);

            // The no-image branch runs only when page data exists and its background has no image.
            // Every other case goes to the image branch.
            if (pageData != null && pageData.Background.BgImage == null)
            {
                if (IsTransparent)
                {
                    (sheetBackgroundControl as SheetPropertySubmenuControl).BgScreenCaptureCheckbox.IsChecked = false;
                }
                else
                {
                    (sheetBackgroundControl as SheetPropertySubmenuControl).BgImageCheckbox.IsChecked = false;
                }
                (sheetBackgroundControl as SheetPropertySubmenuControl).BackgroundImageView.SelectedItem = null;
            }
            else
            {
                (sheetBackgroundControl as SheetPropertySubmenuControl).SheetPropertyControl.SetBackgroundImage();
                // On transparent windows, only the screen capture checkbox is set. The image file
                // is not reloaded there, because UploadImage and the fit index run only in the
                // non-transparent branch.
                if (IsTransparent)
                {
                    (sheetBackgroundControl as SheetPropertySubmenuControl).BgScreenCaptureCheckbox.IsChecked = true;
                }
                else
                {
                    (sheetBackgroundControl as SheetPropertySubmenuControl).BgImageCheckbox.IsChecked = true;
                    (sheetBackgroundControl as SheetPropertySubmenuControl)
                        .UploadImage((pageData.Background.BgImage as BitmapReference).FilePath);
                    (sheetBackgroundControl as SheetPropertySubmenuControl).ImageTextBox.Text = "";
                    (sheetBackgroundControl as SheetPropertySubmenuControl).SetSheetBackGroundImageIndex(pageData.Background.BgFitType);
                }
            }
            // When the current page is the last selected sheet, it is closed and reopened on the
            // object canvas so that the background change just applied is drawn.
            if (currentPageId == selectedSheets.Last())
            {
                currentPageId = selectedSheets.Last();
                objectCanvas.ClosePage(true);
                objectCanvas.OpenPage(currentPageId);
            }
            // The page index details are refreshed before the submenu is loaded, at the location
            // from CalculateSubMenuLocation with the two fixed size arguments of 85.
            UpdatePageIndexDetails();

            //This is required to avoid the sheet property icon switching over behind the total pen pages view.
            sheetBackgroundControl.LoadSubmenu(CalculateSubMenuLocation(), 85, 85);
        }

        //This is required to avoid the sheet property icon switching over behind the total pen pages view.
        public Point CalculateSubMenuLocation()
        {
            // The starting point is the context menu's top-left corner in window coordinates,
            // moved right by the menu's width times the horizontal scaling factor. This places the
            // submenu just to the right of the menu.
            Point subMenuLocation = PSNoteManager.PageThumbnailsControl.sheetListContextMenu.TransformToAncestor(this).Transform(new Point(0, 0));
            subMenuLocation.X += PSNoteManager.PageThumbnailsControl.sheetListContextMenu.ActualWidth * Globals.GetCurrentScalingFactor().X;

            // If the sheet list is closed and the next mode is single-row thumbnails, the submenu
            // is centred instead. Both branches use the horizontal scaling factor for width and
            // height. For example, a view width of 600 at scale 1.5 becomes 900, which is then
            // halved and subtracted from the centre.
            if (!PSNoteManager.PageThumbnailsControl.IsSheetListOpen && PageThumbnailControl.NoteManagerSheetMode.SingleRowThumbnails ==
                PSNoteManager.PageThumbnailsControl.NextSheetMode)
            {
                if (App.AppMode.WideBoard == (((App)System.Windows.Application.Current)).ApplicationMode)
                {
                    // In WideBoard mode, the submenu is centred on the fixed wide board size, and
                    // the note manager's left margin is added to X.
                    subMenuLocation = new Point(PSNoteManager.Margin.Left + ((App.WIDEBOARDWIDTH / 2) -
                    (SheetPropertySubmenuControl.sheetPropertyViewSize.Width * Globals.GetCurrentScalingFactor().X) / 2), ((App.WIDEBOARDHEIGHT / 2) -
                    (SheetPropertySubmenuControl.sheetPropertyViewSize.Height * Globals.GetCurrentScalingFactor().X) / 2));
                }
                else
                {
                    // In other modes, the submenu is centred on the window's actual size. For
                    // example, a 1920 by 1080 window with a scaled view of 900 by 600 gives the
                    // point (510, 240).
                    subMenuLocation = new Point(((double)this.ActualWidth / 2) -
                   ((SheetPropertySubmenuControl.sheetPropertyViewSize.Width * Globals.GetCurrentScalingFactor().X) / 2), ((double)this.ActualHeight / 2) -
                   ((SheetPropertySubmenuControl.sheetPropertyViewSize.Height * Globals.GetCurrentScalingFactor().X) / 2));
                }
            }
            return subMenuLocation;
        }

        /// <summary>
        /// Opens settings from the note manager, then disables sheet navigation and hides all
        /// submenu controls, with -1 passed as the index.
        /// </summary>
        private void PSNoteManager_SettingsNoteManager(object sender, EventArgs e)
        {
            ShowSettingsDialog();
            sheetNavigationControl.IsEnabled = false;
            HideAllSubmenuControls(-1);
        }

        /// <summary>
        /// Objects are removed from the canvas before the settings panel appears. The thumbnail
        /// list is collapsed if it is open or still animating, so it does not stay visible above
        /// the panel.
        /// </summary>
        public void ShowSettingsDialog()
        {
            // Remove objects from canvas and store it in some collection.
            RemovedObjectsFromCanvas(false);
            if (PSNoteManager.PageThumbnailsControl.IsAnimating || PSNoteManager.PageThumbnailsControl.IsSheetListOpen)
            {
                PSNoteManager.PageThumbnailsControl.HiddenMode();
            }
            ShowPensoftSettings(); //Show settings
            // The text object is removed after the panel is shown.
            RemoveTextObject(true);
        }

        /// <summary>
        /// A value of true disables the controls, which is the opposite of what the parameter name
        /// suggests. It turns off the drawing canvas, note manager, sheet navigation, image import
        /// notifier and classic menu button, and shows DummyPageCanvas at an opacity of 0.01. A
        /// value of false turns these controls back on and collapses DummyPageCanvas.
        /// </summary>
        public void DisableDrawingCanvasOperation(bool IsEnable)
        {
            drawingCanvas.IsEnabled = IsEnable ? false : true;
            PSNoteManager.IsEnabled = IsEnable ? false : true;
            sheetNavigationControl.IsEnabled = IsEnable ? false : true;
            ImportImageNotifier.IsEnabled = IsEnable ? false : true;
            ClassicMenuNavigationButton.IsEnabled = IsEnable ? false : true;
            DummyPageCanvas.Opacity = IsEnable ? 0.01 : 1;
            DummyPageCanvas.Visibility = IsEnable ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Compares the current hardware state with the state the app started with, and offers a
        /// restart if they differ. Each restart path hides the settings panel, saves the touch pen
        /// mode and window settings first, and then restarts and returns. Because of this, nothing
        /// after a confirmed restart runs.
        /// </summary>
        private void CheckForTouchPanelAndPenUtilityMode()
        {
            uint curMode = 0;
            if (App.IsBigPad2Connected)
            {
                // The input mode is compared only when the query succeeds. The warning is shown
                // only when the mode differs from App.inputMode, because the && operator stops at
                // the first false condition.
                if (PenIODllAPI.GetInputMode(ref curMode) == PenIODllAPI.NoError)
                {
                    if (curMode != App.inputMode && Globals.ShowPensoftMessage(Properties.Resources.TouchPenInputModeChangedWarning,
                        MessageBoxButton.YesNo, MessageBoxImage.Warning, null) == MessageBoxResult.Yes)
                    {
                        penSoftSettings.Visibility = Visibility.Collapsed;
                        MainTab.SaveTouchPenModeSettingsBeforeRestart();
                        MainTab.SaveSettings(MainTab.SaveCurrentWindowSettingsBeforeRestart(this));
                        MainTab.RestartApplication(this);
                        return;
                    }
                }
            }
            // The touch panel check runs only if the area eraser panel was not connected at start.
            // It offers a restart when the panel is found now. The scale and offset values it
            // returns are not used here.
            if (!App.IsAreaEraserTouchPanelConnected)
            {
                double usbScaleFactorX = 0, usbScaleFactorY = 0, scale = 0;
                int offsetH = 0, offsetV = 0;
                if ((Globals.CheckTouchPanel.IsAreaEraserTouchPanelConnected(ref usbScaleFactorX, ref usbScaleFactorY, ref scale, ref offsetH, ref offsetV))
                    && (Globals.ShowPensoftMessage(Properties.Resources.TouchPanelConnectionChangedWarning,
                        MessageBoxButton.YesNo, MessageBoxImage.Warning, null) == MessageBoxResult.Yes))
                {
                    penSoftSettings.Visibility = Visibility.Collapsed;
                    MainTab.SaveTouchPenModeSettingsBeforeRestart();
                    MainTab.SaveSettings(MainTab.SaveCurrentWindowSettingsBeforeRestart(this));
                    MainTab.RestartApplication(this);
                    return;
                }
            }
        }


        /// <summary>
        /// Shows the settings panel. The MainTab is created, added to RootGrid and subscribed to
        /// OnSettingsChanged only once. Later calls reuse it, so the handler is never attached
        /// twice.
        /// </summary>
        public virtual void ShowPensoftSettings()
        {
            if (penSoftSettings == null)
            {
                penSoftSettings = new MainTab();
                this.RootGrid.Children.Add(penSoftSettings);
                penSoftSettings.HorizontalAlignment = HorizontalAlignment.Left;
                penSoftSettings.VerticalAlignment = VerticalAlignment.Top;
                penSoftSettings.OnSettingsChanged += new EventHandler<SettingsChangedEventArgs>(penSoftSettings_OnSettingsChanged);
                penSoftSettings.Visibility = Visibility.Collapsed;
            }
            Point scalingFactor = Globals.GetCurrentScalingFactor();
            // The panel is centred horizontally, and the result is truncated to an integer. For
            // example, a window 1920 wide and a grid 800 wide at scale 1.25 give (1920 - 1000) / 2
            // = 460.
            double left = (int)((this.ActualWidth - (double)(penSoftSettings.SettingsGrid.Width * scalingFactor.X)) / 2);
            double top = 0;
            // The panel is centred vertically in the height left after the scaled note manager
            // grid is subtracted. For example, a height of 1080, a note manager of 100 and a grid
            // of 600 at scale 1 give (1080 - 100 - 600) / 2 = 190.
            top = (this.ActualHeight - (this.PSNoteManager.NoteManagerGrid.ActualHeight * scalingFactor.Y) - (penSoftSettings.SettingsGrid.Height * scalingFactor.Y)) / 2;
            penSoftSettings.Margin = new Thickness(left, top, 0, 0);

            // The canvas is locked, the menus are disabled and the hardware check runs only on the
            // transition to visible. Calling this while the panel is already shown just moves it
            // to the new position.
            if (penSoftSettings.Visibility != Visibility.Visible)
            {
                penSoftSettings.Visibility = Visibility.Visible;
                DisableDrawingCanvasOperation(true);
                ChangeMenuAvailability(false);
                CheckForTouchPanelAndPenUtilityMode();
            }

            var localScreenSize = Globals.GetCurrentMonitorWorkSize(null);
            // Only the constants are divided by the scaling factor, because division is evaluated
            // before subtraction. For example, a work area of 1920 by 1040 at scale 1 gives
            // (559.5, 270) for settingsLocation. At scale 2 the width becomes 1920 - 400.5 =
            // 1519.5, so X is 759.75.
            var scaledScreenWidth = (double)localScreenSize.Width - 801 / Globals.GetCurrentScalingFactor().X;
            var scaledScreenHeight = (double)localScreenSize.Height - 500 / Globals.GetCurrentScalingFactor().Y;

            var scaledLeftPosition = scaledScreenWidth / 2;
            var scaledTopPosition = scaledScreenHeight / 2;
            Globals.settingsLocation = new Point(scaledLeftPosition, scaledTopPosition);

            App.UsageLog.TrackGeneric("Open Settings");

        }

        #endregion

        #region Event Handlers for Updating the Square Menu State

        public IDictionary<int, Squaremenu.SubSquareMenu> DyanamicMenuIconList { get; set; }
        /// <summary>
        /// Rebuilds the square menu buttons and submenus after settings change. For each menu, the
        /// steps are: rebuild the grid buttons, reinitialise the buttons, set the centre icon to
        /// the first entry of SquareMenuIconList, restore the dynamic settings control, and
        /// recreate the selected pen control. The new pen control's six pen attributes are then
        /// copied into the menu's properties, so they are not reset to defaults. With the BigPad2
        /// pen on, the menus come from the shared application list. Otherwise, each whiteboard and
        /// transparent window's local square menu is rebuilt.
        /// </summary>
        private void RearrangeSquareMenuIcons()
        {
            DynamicSquaremenuControl squareMenuBtn = null;
            if (IsBigPad2PenOn)
            {
                foreach (KeyValuePair<int, Squaremenu> squareMenu in ((App)System.Windows.Application.Current).squareMenuList)
                {
                    if (squareMenu.Key != 0) //Currently the first square menu with key as 0 seems to be a garbage data.
                    {
                        SetSquareMenuGridButtons(squareMenu.Value);
                        // In the BigPad2 case, the sticky note submenu is also recreated and
                        // stored in the menu's submenu list. This replaces any control already
                        // registered under that key.
                        squareMenu.Value.subMenuControlList[Squaremenu.SubSquareMenu.StickyNote] = CreateSubmenuControl(squareMenu.Value, Squaremenu.SubSquareMenu.StickyNote);
                        squareMenu.Value.squareMenuControl.InitButtonUserControls(false);
                        squareMenu.Value.squareMenuControl.SetSelectedCenterIcon(SquareMenuIconList.
                                        ElementAt(0).Value.submenuIcon);
                        // The dynamic settings control is restored only when the created control
                        // really is a DynamicSquaremenuControl, because the as-cast returns null
                        // otherwise.
                        squareMenuBtn = CreateSubmenuControl(squareMenu.Value,
                                        Squaremenu.SubSquareMenu.DynamicSettings) as DynamicSquaremenuControl;
                        if (squareMenuBtn != null)
                        {
                            squareMenuBtn.Restorevalues(settings, null);
                        }

                        SquareMenuMainControl squareMenuControl = squareMenu.Value.squareMenuControl;
                        if (squareMenuControl.SelectedPenSubmenuControl != null)
                        {
                            // The pen control is recreated for the menu's device id only if a pen
                            // submenu was selected before. Its mode is then reset to None before
                            // its attributes are read.
                            squareMenu.Value.squareMenuControl.SelectedPenSubmenuControl =
                                CreatePenControl(squareMenuControl.DeviceId, 1) as PenSubmenuControl;
                            //To avoid the Square menu pen attributes value gets reset to default after settings changes.
                            squareMenu.Value.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.None,
                                -1, false, null);
                            squareMenu.Value.squaremenuProperties.PenAttributes.PenColor =
                            (squareMenu.Value.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.PenColor;
                            squareMenu.Value.squaremenuProperties.PenAttributes.PenThickness =
                            (squareMenu.Value.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.PenThickness;
                            squareMenu.Value.squaremenuProperties.PenAttributes.IgnorePressure =
                            (squareMenu.Value.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.IgnorePressure;
                            squareMenu.Value.squaremenuProperties.PenAttributes.PenType =
                            (squareMenu.Value.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.PenType;
                            squareMenu.Value.squaremenuProperties.PenAttributes.IsPenTranslucent =
                            (squareMenu.Value.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.IsPenTranslucent;
                            squareMenu.Value.squaremenuProperties.PenAttributes.IsPenSmoothing =
                            (squareMenu.Value.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.IsPenSmoothing;
                        }
                        // Every rebuilt menu in this loop gets this window's dynamic settings
                        // list.
                        updatedDynamicSettings = settings.dynamicSettingsList;
                        SetSquareMenuIndicatorSettings(squareMenu.Value);
                    }
                }
            }
            else
            {
                // Each whiteboard window is rebuilt from its own local square menu, and its
                // dynamic settings control is restored from that window's own settings.
                foreach (MainWindow penPageWindow in ((App)System.Windows.Application.Current).whiteBoardList.Values)
                {
                    ((MainWindow)penPageWindow).SetSquareMenuGridButtons(((MainWindow)penPageWindow).localSquareMenu);
                    ((MainWindow)penPageWindow).localSquareMenu.squareMenuControl.InitButtonUserControls(false);
                    // In the whiteboard loop, the centre icon is set only when SquareMenuIconList
                    // has at least one entry.
                    if (SquareMenuIconList.Count > 0)
                    {
                        ((MainWindow)penPageWindow).localSquareMenu.squareMenuControl.SetSelectedCenterIcon(SquareMenuIconList.
                                      ElementAt(0).Value.submenuIcon);
                    }
                    squareMenuBtn = CreateSubmenuControl(((MainWindow)penPageWindow).localSquareMenu,
                    Squaremenu.SubSquareMenu.DynamicSettings) as DynamicSquaremenuControl;
                    if (squareMenuBtn != null)
                    {
                        squareMenuBtn.Restorevalues(((MainWindow)penPageWindow).settings, null);
                    }
                    
                    SquareMenuMainControl squareMenuControl = ((MainWindow)penPageWindow).localSquareMenu.squareMenuControl;
                    if (squareMenuControl.SelectedPenSubmenuControl != null)
                    {
                        ((MainWindow)penPageWindow).localSquareMenu.squareMenuControl.SelectedPenSubmenuControl =
                            CreatePenControl(squareMenuControl.DeviceId, 1) as PenSubmenuControl;
                        //To avoid the Square menu pen attributes value gets reset to default after settings changes.
                        ((MainWindow)penPageWindow).localSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.None,
                            -1, false, null);
                        ((MainWindow)penPageWindow).localSquareMenu.squaremenuProperties.PenAttributes.PenColor =
                            (((MainWindow)penPageWindow).localSquareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.PenColor;
                        ((MainWindow)penPageWindow).localSquareMenu.squaremenuProperties.PenAttributes.PenThickness =
                        (((MainWindow)penPageWindow).localSquareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.PenThickness;
                        ((MainWindow)penPageWindow).localSquareMenu.squaremenuProperties.PenAttributes.IgnorePressure =
                        (((MainWindow)penPageWindow).localSquareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.IgnorePressure;
                        ((MainWindow)penPageWindow).localSquareMenu.squaremenuProperties.PenAttributes.PenType =
                        (((MainWindow)penPageWindow).localSquareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.PenType;
                        ((MainWindow)penPageWindow).localSquareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent =
                        (((MainWindow)penPageWindow).localSquareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.IsPenTranslucent;
                        ((MainWindow)penPageWindow).localSquareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing =
                        (((MainWindow)penPageWindow).localSquareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.IsPenSmoothing;
                    }
                    ((MainWindow)penPageWindow).updatedDynamicSettings = settings.dynamicSettingsList;
                    // Unlike Restorevalues above, the updatedDynamicSettings assignment just
                    // before this uses this window's settings list for every whiteboard window.
                    // The indicator settings are then applied to that window's menu.
                    SetSquareMenuIndicatorSettings(((MainWindow)penPageWindow).localSquareMenu);
                }
                // Transparent windows get the same rebuild as whiteboard windows, each using its
                // own local square menu and settings.
                foreach (MainWindow transparentPageWindow in ((App)System.Windows.Application.Current).transparentBoardList.Values)
                {
                    ((MainWindow)transparentPageWindow).SetSquareMenuGridButtons(((MainWindow)transparentPageWindow).localSquareMenu);
                    ((MainWindow)transparentPageWindow).localSquareMenu.squareMenuControl.InitButtonUserControls(false);
                    ((MainWindow)transparentPageWindow).localSquareMenu.squareMenuControl.SetSelectedCenterIcon(SquareMenuIconList.
                                      ElementAt(0).Value.submenuIcon);
                    // As in the other loops, the dynamic settings values are restored only when
                    // the created control casts to DynamicSquaremenuControl.
                    squareMenuBtn = CreateSubmenuControl(((MainWindow)transparentPageWindow).localSquareMenu,
                        Squaremenu.SubSquareMenu.DynamicSettings) as DynamicSquaremenuControl;
                    if (squareMenuBtn != null)
                    {
                        squareMenuBtn.Restorevalues(((MainWindow)transparentPageWindow).settings, null);
                    }

                    SquareMenuMainControl squareMenuControl = ((MainWindow)transparentPageWindow).localSquareMenu.squareMenuControl;
                    if (squareMenuControl.SelectedPenSubmenuControl != null)
                    {
                        ((MainWindow)transparentPageWindow).localSquareMenu.squareMenuControl.SelectedPenSubmenuControl =
                            CreatePenControl(squareMenuControl.DeviceId, 1) as PenSubmenuControl;
                        //To avoid the Square menu pen attributes value gets reset to default after settings changes.
                        ((MainWindow)transparentPageWindow).localSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.None,
                            -1, false, null);
                        ((MainWindow)transparentPageWindow).localSquareMenu.squaremenuProperties.PenAttributes.PenColor =
                            (((MainWindow)transparentPageWindow).localSquareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.PenColor;
                        ((MainWindow)transparentPageWindow).localSquareMenu.squaremenuProperties.PenAttributes.PenThickness =
                        (((MainWindow)transparentPageWindow).localSquareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.PenThickness;
                        ((MainWindow)transparentPageWindow).localSquareMenu.squaremenuProperties.PenAttributes.IgnorePressure =
                        (((MainWindow)transparentPageWindow).localSquareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.IgnorePressure;
                        ((MainWindow)transparentPageWindow).localSquareMenu.squaremenuProperties.PenAttributes.PenType =
                        (((MainWindow)transparentPageWindow).localSquareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.PenType;
                        ((MainWindow)transparentPageWindow).localSquareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent =
                        (((MainWindow)transparentPageWindow).localSquareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.IsPenTranslucent;
                        ((MainWindow)transparentPageWindow).localSquareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing =
                        (((MainWindow)transparentPageWindow).localSquareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl).CurrentPenAttributes.IsPenSmoothing;
                    }
                    ((MainWindow)transparentPageWindow).updatedDynamicSettings = settings.dynamicSettingsList;
                    // The indicator settings are reapplied last, after the pen attributes and
                    // dynamic settings have been updated.
                    SetSquareMenuIndicatorSettings(((MainWindow)transparentPageWindow).localSquareMenu);

                }
            }
            // Finally, this window's own dynamic control is restored from its settings if it is a
            // DynamicSquaremenuControl.
            if (this.dynamicControl != null && this.dynamicControl is DynamicSquaremenuControl)
            {
                (this.dynamicControl as DynamicSquaremenuControl).Restorevalues(settings, null);
            }
        }

        /// <summary>
        /// When any transparent board exists, the one stored under key 0 is kept on top or not
        /// according to the MoveOverlayBoardToFront default setting.
        /// </summary>
        private void SetAsTopMost()
        {
            if (((App)Application.Current).transparentBoardList.Count > 0)
            {
                ((App)Application.Current).transparentBoardList[0].Topmost = App.DefaultSettings.
                                PensoftAppSettings.MoveOverlayBoardToFront;
            }
        }
        #endregion
    }

}
