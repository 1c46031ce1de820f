/*
 * Handles activation of a board window, which is either an opaque whiteboard or a transparent
 * overlay board. It first records this window on the App as the active window, and as the last
 * whiteboard when it is not transparent, picks the icon, refreshes the shared dynamic settings and
 * takes keyboard focus. An overlay board then starts a delayed desktop capture through a
 * DispatcherTimer that is passed to GetTopLevelWindow, while other boards rebuild their cache and
 * reactivate. Next it shows either the classic menu or this window's square menu, depending on the
 * menu style. When IsBigPad2PenOn, it moves each square menu in the App-wide squareMenuList onto
 * this window's UICanvas, rewires its handlers and syncs its pen state, and then
 * InvokeSetClassicMenuProperties runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Ink;
using Sharp.RenbeTix.ElnoVo;
using Shapes = System.Windows.Shapes;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using System.Windows.Media.Effects;
using System.IO;
using System.Xml.Linq;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using SquareMenu;
using System.Windows.Interop;
using ConfigureTouchPanels;

namespace PenSoft
{
    #region class MainWindow ...

    public partial class MainWindow : PensoftWindow
    {
        #region Function Declarations

        /// <summary>
        /// Method which is called when a window is activated
        /// </summary>
        private void Window_Activated_1(object sender, EventArgs e)
        {
            // The dynamic renderer may not exist yet, so its pen values are reset only when it
            // does.
            if (inputdynamicRenderer != null)
            {
                inputdynamicRenderer.ResetSapphirePenValues();
            }
            // Only an opaque board becomes LastActiveWhiteBoardWindow and refreshes its background
            // image and pan window status; an overlay board only swaps its icon.
            if (!isTransparent)
            {
                ((PenSoft.App)System.Windows.Application.Current).LastActiveWhiteBoardWindow = this;
                CheckForBackGroundImage();
                ShowOrHidePanwindowStatus(App.DefaultSettings.PensoftAppSettings.PANWindowStatus);
                Icon = BitmapFrame.Create(new Uri("pack://application:,,,/Resources/PenSoftware_WhiteBoard.ico", UriKind.RelativeOrAbsolute));
            }
            else
            {
                Icon = BitmapFrame.Create(new Uri("pack://application:,,,/Resources/PenSoftware_OverlayBoard.ico", UriKind.RelativeOrAbsolute));
            }
            ((PenSoft.App)System.Windows.Application.Current).ActiveWindow = this;

            // When the current settings list has external interface items, the App-wide
            // DynamicSettings is replaced with a new instance and the field is pointed at that
            // same object, so both refer to one object afterwards.
            if (settings != null && Globals.DoesExtInterfaceItemsExists(settings.dynamicSettingsList))
            {
                App.DefaultSettings.PensoftAppSettings.DynamicSettings = new PenSoft.DynamicSettings();
                settings = App.DefaultSettings.PensoftAppSettings.DynamicSettings;
            }

            ((PenSoft.App)System.Windows.Application.Current).DefaultSelectedSelectionType = settingsForCurrentWindow.PensoftAppSettings.SelectType;

            MinimizeInactiveBoards();

            // Moves WPF keyboard focus to this window on every activation.
            System.Windows.Input.Keyboard.Focus(this);

            // Topmost is only ever set to true here and is never cleared by this method.
            if (isTransparent && App.DefaultSettings.PensoftAppSettings.MoveOverlayBoardToFront)
                Topmost = true;

            if ((penSoftSettings != null &&
                penSoftSettings.Visibility == Visibility.Visible) || IsTransparent)
            {
                Globals.WindowInvalidate(this);
            }

            // This return skips the capture, all menu handling and InvokeSetClassicMenuProperties
            // while the sheet list fills the overlay.
            if (isTransparent && PSNoteManager.PageThumbnailsControl.IsSheetListFullScreen)
                return;

            // For example, an overlay board that has already captured but is not Michigan2STB
            // still enters this branch, provided the screen shade is not running.
            if (isTransparent && (!IsBackgroundCaptured || !Globals.IsMichigan2STB()) && !Globals.IsScreenShadeRunning())
            {
                // The tick calls Activate while this flag is still true. The Activated event that
                // call raises therefore skips this block and cannot start a second capture before
                // the first one finishes.
                if (!IsCalledFromActivatedEvent)
                {
                    // IsBackgroundCaptured is set before the capture happens, so once it is true
                    // only boards other than Michigan2STB fall through the condition above (each
                    // activation, with the capture left to GetTopLevelWindow), and a Michigan2STB
                    // board captures only once.
                    IsBackgroundCaptured = true;
                    IsCalledFromActivatedEvent = true;
                    // The variable is declared before it is assigned so the tick lambda can refer
                    // to the timer and stop it.
                    DispatcherTimer timer = null;
                    // The capture runs on a timer so the desktop behind the overlay is grabbed
                    // after a wait of BackGroundCaptureWait milliseconds (300 by default).
                    timer = new DispatcherTimer(TimeSpan.FromMilliseconds(App.DefaultSettings.PensoftAppSettings.BackGroundCaptureWait), DispatcherPriority.Normal, (x, y) =>
                    {
                        // Stopping first makes each started timer tick only once.
                        timer.Stop();
                        BitmapImage b = GetBoardBackgroundScreenShot(500);
                        SHPenController.GetInstance().RegisterCaptureImageForOverlayModeBackGround(b);

                        // The captured image is also painted as the canvas background, but only in
                        // the two monochrome magnifier modes.
                        if (localSquareMenu != null &&
                        localSquareMenu.squareMenuControl != null && (localSquareMenu.squareMenuControl.Mode == SquareMenuMode.MonochromeScreenMagnifier || localSquareMenu.squareMenuControl.Mode == SquareMenuMode.MonochromeScreenMagnifierClassic))
                        {
                            multitouchCanvas.Background = new ImageBrush(b);
                        }
                        // Here the cache is rebuilt after the screenshot has been registered with
                        // the controller.
                        CreateCacheWithoutErasableImage();
                        if (System.Windows.WindowState.Minimized != this.WindowState)
                            this.Activate();
                        IsCalledFromActivatedEvent = false;
                    }, this.Dispatcher);
                    // This DispatcherTimer constructor starts the timer right away. On boards
                    // other than Michigan2STB it is stopped at once, so any tick there depends on
                    // GetTopLevelWindow, which receives the timer.
                    if (timer.IsEnabled && !Globals.IsMichigan2STB())
                        timer.Stop();

                    GetTopLevelWindow(this, timer);

                }
            }
            else
            {
                // A non-capturing activation rebuilds the cache immediately instead of waiting for
                // a timer.
                CreateCacheWithoutErasableImage();
                if (System.Windows.WindowState.Minimized != this.WindowState)
                    this.ActivateWindow();
                // A minimized overlay is still activated while the screen shade runs, and a
                // minimized whiteboard updates its sticky note instead.
                if (IsTransparent && System.Windows.WindowState.Minimized == this.WindowState && Globals.IsScreenShadeRunning())
                    this.ActivateWindow();
                if (!IsTransparent && System.Windows.WindowState.Minimized == this.WindowState)
                    UpdateStickyNote();
            }
            // The menu style chooses the visible menu: the classic branch collapses the square
            // menu, and the square branch collapses the classic menu.
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
            {
                // The default indicator is removed only when neither big pad pen nor digitizer
                // mode is on.
                if (!this.IsBigPad2PenOn && !((PenSoft.App)System.Windows.Application.Current).isDigitizerMode && !IsBigPad1PenOn && this.UICanvas.Children.Contains(defaultIndicator))
                    this.UICanvas.Children.Remove(defaultIndicator);
                // When a classic submenu is selected the cursor follows its mode; otherwise the
                // default cursor for the square menu is set.
                if (this.PSClassicMenuControl.classiprop.SelectedSubmenuControl != null && localSquareMenu != null && localSquareMenu.squareMenuControl != null)
                    SetCursorByMode(localSquareMenu, this.PSClassicMenuControl.classiprop.SelectedSubmenuControl);
                else
                    SetCursor(null, localSquareMenu);
                // A Michigan2STB overlay hides both the classic menu and the sheet navigation.
                if (Globals.IsMichigan2STB() && IsTransparent)
                {
                    PSClassicMenuControl.Visibility = Visibility.Collapsed;
                    sheetNavigationControl.Visibility = Visibility.Collapsed;
                }
                else
                {
                    PSClassicMenuControl.Visibility = Visibility.Visible;
                    // The floating status is refreshed only once the control has loaded.
                    if (PSClassicMenuControl.IsLoaded && PSClassicMenuControl.IsFloating())
                        PSClassicMenuControl.ClassicMenuFloatingStatus();
                }
                this.ClassicMenuNavigationButton.SetVisibility();
                if (localSquareMenu != null && localSquareMenu.squareMenuControl != null)
                {
                    localSquareMenu.squareMenuControl.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                PSClassicMenuControl.Visibility = Visibility.Collapsed;
                this.ClassicMenuNavigationButton.SetVisibility();
                if (localSquareMenu != null && localSquareMenu.squareMenuControl != null)
                    if (!this.IsBigPad2PenOn && !((PenSoft.App)System.Windows.Application.Current).isDigitizerMode && !IsBigPad1PenOn)
                    {
                        if (Globals.IsMichigan2STB() && isTransparent)
                        {
                            localSquareMenu.squareMenuControl.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            // A negative coordinate means the menu has no position yet, so the
                            // indicator is shown at (200, ActualHeight - 350); a height of 1080
                            // gives (200, 730).
                            if (localSquareMenu.squareMenuControl.SquareMenuLocation.X < 0 || localSquareMenu.squareMenuControl.SquareMenuLocation.Y < 0)
                            {
                                localSquareMenu.squareMenuControl.ShowDefaultIndicator(new Point(200, this.ActualHeight - 350));
                            }
                            // A WPF element can have only one parent, so the menu is added only
                            // when it is not already in this canvas and has no other parent.
                            if (!this.UICanvas.Children.Contains(localSquareMenu.squareMenuControl) && localSquareMenu.squareMenuControl.Parent == null)
                                this.UICanvas.Children.Add(localSquareMenu.squareMenuControl);
                            localSquareMenu.squareMenuControl.Visibility = Visibility.Visible;
                            localSquareMenu.squareMenuControl.ZoomOut();
                            SetCursor(null, localSquareMenu);
                        }
                    }
            }

            // Becomes true when the loop below makes a square menu with a positive key visible.
            Boolean IsFingerFound;
            // In finger-or-other input, the pen color of the local square menu is copied to LED
            // slot 0 and the cursor is reset.
            if (drawingCanvas.GetIsFingerOrOther())
            {
                if (this.localSquareMenu != null)
                {
                    var penColor = this.localSquareMenu.squaremenuProperties.PenAttributes.PenColor;
                    drawingCanvas.SetLEDPenColor(0, penColor);
                }
                SetCursor(null, this.localSquareMenu);
            }
            // The magnifier is hidden unless this square menu is in monochrome magnifier mode.
            if (!IsBigPad2PenOn && (localSquareMenu != null && localSquareMenu.squareMenuControl != null && localSquareMenu.squareMenuControl.Mode != SquareMenuMode.MonochromeScreenMagnifier))
            {
                SetMagnifierVisibility(false);
            }
            // Without the big pad 2 pen the method ends here, so InvokeSetClassicMenuProperties is
            // not reached.
            if (!IsBigPad2PenOn)
                return;
            IsFingerFound = false;
            // The loop variable hides the localSquareMenu field, so inside the loop the name
            // refers to the list entry. Key 0 is skipped, and keys below 0 pass the skip but fail
            // each Key > 0 check.
            foreach (KeyValuePair<int, Squaremenu> localSquareMenu in ((PenSoft.App)(System.Windows.Application.Current)).squareMenuList)
            {
                if (localSquareMenu.Key == 0)
                    continue;
                Squaremenu tempSquaremenu = localSquareMenu.Value;
                if (!tempSquaremenu.squareMenuControl.indicatorVisibility && localSquareMenu.Key > 0)
                {
                    tempSquaremenu.squareMenuControl.ShowDefaultIndicator(new Point(tempSquaremenu.squareMenuControl.SquareMenuLocation.X, tempSquaremenu.squareMenuControl.SquareMenuLocation.Y));
                }
                // A menu still parented in another MainWindow is unregistered from that window
                // first, so it can be added to this canvas.
                if (tempSquaremenu.squareMenuControl.Parent != null && tempSquaremenu.squareMenuControl.Parent != this.UICanvas)
                {
                    MainWindow mainWindow = System.Windows.Window.GetWindow(tempSquaremenu.squareMenuControl.Parent) as MainWindow;
                    if (mainWindow != null)
                        mainWindow.UnRegisterSquarMenuAndSubMenus(tempSquaremenu);
                }

                // Window.GetWindow(this) returns this window, so the second test reads this
                // board's IsTransparent. In either case the menu is moved here but kept collapsed.
                if ((this.IsBigPad2PenOn && MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu) ||
                    (Globals.IsMichigan2STB() && (System.Windows.Window.GetWindow(this) as MainWindow).IsTransparent))
                {
                    tempSquaremenu.squareMenuControl.Visibility = Visibility.Collapsed;
                    if (!this.UICanvas.Children.Contains(tempSquaremenu.squareMenuControl))
                    {
                        this.UICanvas.Children.Add(tempSquaremenu.squareMenuControl);
                        SetSquareMenuIndicatorSettings(tempSquaremenu);
                    }
                }
                else
                {
                    // Only positive-key menus are made visible and counted in IsFingerFound.
                    if (localSquareMenu.Key > 0)
                    {
                        tempSquaremenu.squareMenuControl.Visibility = Visibility.Visible;
                        IsFingerFound = true;
                    }
                    if (!this.UICanvas.Children.Contains(tempSquaremenu.squareMenuControl))
                    {
                        this.UICanvas.Children.Add(tempSquaremenu.squareMenuControl);
                        SetSquareMenuIndicatorSettings(tempSquaremenu);
                    }
                }
                if (tempSquaremenu.squareMenuControl.Mode != SquareMenuMode.MonochromeScreenMagnifier && MenuStyle.SquareMenu == settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true))
                {
                    SetMagnifierVisibility(false);
                }

                // Each handler is removed before it is added, so repeated activations leave
                // exactly one subscription; removing a handler that is not attached does nothing.
                tempSquaremenu.squareMenuControl.OnSHSquareMenuClick -= SquareMenuControl_OnSHSquareMenuClick;
                tempSquaremenu.squareMenuControl.OnSHSquareMenuClick += SquareMenuControl_OnSHSquareMenuClick;
                tempSquaremenu.squareMenuControl.LongPressChanged -= squareMenuControl_LongPressChanged;
                tempSquaremenu.squareMenuControl.LongPressChanged += squareMenuControl_LongPressChanged;

                tempSquaremenu.squareMenuControl.PropertyChanged -= squareMenuControl_PropertyChanged;
                tempSquaremenu.squareMenuControl.PropertyChanged += squareMenuControl_PropertyChanged;

                tempSquaremenu.squareMenuControl.MenuModeChanged -= squareMenuControl_MenuModeChanged; tempSquaremenu.squareMenuControl.MenuModeChanged += squareMenuControl_MenuModeChanged;

                tempSquaremenu.squareMenuControl.OnIndicatorStylusUp -= squareMenuControl_OnIndicatorStylusUp;
                tempSquaremenu.squareMenuControl.OnIndicatorStylusUp += squareMenuControl_OnIndicatorStylusUp;

            }
            // Once a finger menu is showing, the shared default indicator is taken off the canvas.
            if (IsFingerFound && this.UICanvas.Children.Contains(defaultIndicator))
            {
                this.UICanvas.Children.Remove(defaultIndicator);
            }
            // The return above already guarantees that this condition holds.
            if (IsBigPad2PenOn)
            {
                foreach (KeyValuePair<int, Squaremenu> kvp in ((PenSoft.App)(System.Windows.Application.Current)).squareMenuList)
                {
                    Boolean isCursorSetFromIndicator = false;
                    Squaremenu tempSquaremenu = kvp.Value;
                    if (tempSquaremenu != null)
                    {
                        // In square style, a pen-mode menu copies its pen color into the selected
                        // pen submenu. It then rebuilds that submenu's icon, the center icon and
                        // the buttons, and reapplies the indicator settings.
                        if (tempSquaremenu.squareMenuControl.Mode == SquareMenuMode.PenMode && MenuStyle.SquareMenu == settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true))
                        {
                            PenSubmenuControl squareMenuSubMenu = tempSquaremenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl;
                            if (squareMenuSubMenu != null)
                            {
                                squareMenuSubMenu.CurrentPenAttributes.PenColor = tempSquaremenu.squaremenuProperties.PenAttributes.PenColor;
                                squareMenuSubMenu.SetSquaremenuIcon(Brushes.Black, true);
                                tempSquaremenu.squareMenuControl.SetSelectedCenterIcon(squareMenuSubMenu.IconImage);
                                tempSquaremenu.squareMenuControl.InitButtonUserControls(false);
                                SetSquareMenuIndicatorSettings(tempSquaremenu);
                            }
                        }
                        if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                            tempSquaremenu.squareMenuControl.Visibility = Visibility.Collapsed;
                        // The cursor is set from each positive-key menu only when the stored menu
                        // style is the square menu.
                        if (kvp.Key > 0 && !isCursorSetFromIndicator && MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.MenuStyle)
                        {
                            isCursorSetFromIndicator = true;
                            SetCursor(null, tempSquaremenu);
                        }
                        // Submenu handlers are attached only for entries with a submenu list and a
                        // key other than 0.
                        if (tempSquaremenu.subMenuControlList != null && kvp.Key != 0)
                            AttachEventhandlersToSubmenu(tempSquaremenu);
                    }
                }
                // If any menu in the list is in Pun mode, this window's square menu is switched to
                // Pun as well, unless it already is.
                if (((PenSoft.App)(System.Windows.Application.Current)).squareMenuList.Any(p => p.Value != null && p.Value.squareMenuControl.Mode == SquareMenu.SquareMenuMode.Pun))
                {
                    if (localSquareMenu != null && localSquareMenu.squareMenuControl != null && localSquareMenu.squareMenuControl.Mode != SquareMenuMode.Pun && MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.MenuStyle)
                    {
                        localSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.Pun, -1, false);
                    }
                }
            }

            // In classic style, when selection is not by finger, this window's menu mode and
            // properties are applied to all square menus.
            if (localSquareMenu != null && IsBigPad2PenOn && settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu && !IsSelectWithFinger())
            {
                SetAllSquaremenuMode(localSquareMenu.squareMenuControl.Mode, localSquareMenu.squaremenuProperties, true);
            }

            // The handler runs on the window's UI thread, so Dispatcher.Invoke runs the action
            // before returning, just like the direct call below.
            if (IsTransparent)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    InvokeSetClassicMenuProperties();
                }));
            }
            else
            {
                InvokeSetClassicMenuProperties();
            }
        }

        private void InvokeSetClassicMenuProperties()
        {
            // Classic menu properties are applied only in Normal app mode, outside digitizer mode,
            // once the classic menu has loaded, and when selection is by finger.
            if (((PenSoft.App)System.Windows.Application.Current).ApplicationMode == (PenSoft.App.AppMode.Normal) && !((PenSoft.App)System.Windows.Application.Current).isDigitizerMode && PSClassicMenuControl.IsLoaded && IsSelectWithFinger())
            {
                SetClassicmenuProperties();
            }
        }

        #endregion Function Declarations
    }
    #endregion ...
}
