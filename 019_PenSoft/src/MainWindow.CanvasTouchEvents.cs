/*
 * Routes finger touches on the drawing canvas to a per-pen square menu and keeps that menu's
 * placement, icons and visibility in step with the pen's settings. RetrieveSquareMenu does the
 * lookup. It returns the window's local menu in digitizer, BigPad1 or single-menu setups, remaps
 * stylus IDs to pen IDs under BigPad2, and otherwise finds a menu in the App-wide squareMenuList
 * or moves a placeholder entry with a negative key over to the requesting pen. The touch down,
 * move and up handlers each call it and return when it gives null. Touch down then starts
 * long-press timers and sets menu state, and touch up stops the timer and releases capture. State
 * such as squareMenuList, MOUSE_ID and defaultIndicatorPosition lives on the App object and is
 * shared by every window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Media.Imaging;
using Size = System.Windows.Size;
using SquareMenu;
using System.Windows.Automation;
using System.Windows.Shell;
using System.Windows.Interactivity;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Text;
using System.Windows.Media.TextFormatting;

namespace PenSoft
{
    /// <summary>
    /// PenPressureDesktop.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        #region Public Members


        #endregion Public Members

        /// <summary>
        /// Retrieves the squaremenu for the given pen ID, creating or assigning one if needed.
        /// </summary>
        internal Squaremenu RetrieveSquareMenu(int Id, Point position, DeviceType deviceType = DeviceType.Mouse, EventType eventType = EventType.None, OutputControl outCtrl = null, StylusDevice stylusDevice = null)
        {
            // In digitizer mode or with the BigPad1 pen on, the Id is ignored and the window's
            // single local menu is returned after its visibility is refreshed.
            if (((App)Application.Current).isDigitizerMode || IsBigPad1PenOn)
            {
                SetLocalSquaremenuVisibilityForDigitizerMode();
                return localSquareMenu;
            }
            else if (IsBigPad2PenOn)
            {
                // TryGetValue writes 0 to mappedId when the stylus ID has no entry, so an unmapped
                // stylus continues as pen 0; any exception from the lookup returns null instead.
                int mappedId = 0;

                try
                {
                    inputdynamicRenderer.StylusIdtoPenIdforUI.TryGetValue(Id, out mappedId);
                    Id = mappedId;
                }
                catch
                {
                    return null;
                }
            }

            // Forcing the mouse ID sends every caller into the local-menu branch below, so all
            // input shares one menu.
            if (((App)Application.Current).OnlyOneSquareMenu)
            {
                Id = ((App)Application.Current).MOUSE_ID;
            }


            // The local menu is created lazily, and only for a real event: callers passing
            // EventType.None (touch move and up) never create it and get null back if it does not
            // exist yet.
            if (((App)Application.Current).MOUSE_ID == Id)
            {
                if (localSquareMenu == null && eventType != EventType.None)
                {
                    // A touch with a non-positive coordinate is replaced by the window centre; for
                    // example (0, 300) in a 1920×1080 window opens the menu at (960, 540).
                    position = (position.X <= 0 || position.Y <= 0) ? new Point(this.ActualWidth / 2, this.ActualHeight / 2) : position;
                    CreateSquareMenuControlLocal(position);
                    SetCursor(Cursors.Pen, null);
                }
                return localSquareMenu;
            }

            Squaremenu smenu, mouseSmenu;
            // While the mouse menu is zoomed, no other pen gets a menu; this return also skips the
            // RemovePenID call at the end.
            if (((App)Application.Current).squareMenuList.TryGetValue(((App)Application.Current).MOUSE_ID, out mouseSmenu) &&
                mouseSmenu.squareMenuControl.Mode.Equals(SquareMenuMode.Zoom))
            {
                return null;
            }

            // -1 doubles as "no placeholder found" and as a placeholder key; when the picked
            // placeholder's key is exactly -1, the menu is treated further down as the first one
            // registered.
            int mappedid = -1;
            Squaremenu smenuToRemove = null;

            if (((App)Application.Current).squareMenuList.TryGetValue(Id, out smenu) == false)
            {
                // The first entry with a negative key in dictionary enumeration order is taken as
                // the placeholder to reassign.
                foreach (var submenu in ((App)Application.Current).squareMenuList)
                {
                    if (submenu.Key < 0)
                    {
                        mappedid = submenu.Key;
                        smenuToRemove = submenu.Value;
                        break;
                    }
                }
                // New pen menus are only bound under BigPad2 with multitouch mode off; every other
                // case returns null.
                if (IsBigPad2PenOn && multitouchCanvas.MultiTouchModeEnabled == false)
                {
                    // Without a positive Id and a placeholder, smenu stays null (TryGetValue
                    // failed), so the method drops the pen ID from the drawing canvas and returns
                    // null.
                    if (Id > 0 && mappedid < 0 && smenuToRemove != null)
                    {
                        // The menu is moved from its negative key to the real pen Id and the new
                        // Id is pushed into the control and every submenu, so they all report the
                        // same pen.
                        setDefaultSqareMenuSettings();
                        ((App)Application.Current).squareMenuList.Remove(mappedid);
                        ((App)Application.Current).squareMenuList.Add(Id, smenuToRemove);
                        smenuToRemove.squareMenuControl.UpdateSquaremenuId(Id);
                        SetSquareMenuIndicatorSettings(((App)Application.Current).squareMenuList[Id]);
                        foreach (var subMenuValues in smenuToRemove.squareMenuControl.SquareMenuButtonAssignmentList.Values)
                        {
                            ((SubMenuBase)subMenuValues).Id = Id;
                        }
                        foreach (var subMenuValues in smenuToRemove.subMenuControlList)
                        {
                            if (subMenuValues.Value != null)
                                ((SubMenuBase)subMenuValues.Value).Id = Id;
                        }
                        SetZIndexForMenuItems();
                        UpdateDynamicSquaremenu(Id, smenuToRemove);
                        smenu = smenuToRemove;

                        // The Id > 0 check matters because per-pen settings are read at index Id -
                        // 1; pen 1 uses slot 0.
                        if (settingsForCurrentWindow.PensoftAppSettings.UseIndividualPenSettings && Id > 0)
                        {
                            // Each call rebuilds one slot's button icon and title from this pen's
                            // saved settings and stores the icon in SquareMenuIconList, which the
                            // loop below copies into the matching button assignments.
                            var squareMenuButtonList = smenu.squareMenuControl.GetSquareMenuButtonList();
                            SettingIconForEachPen(Id, Squaremenu.SubSquareMenu.Pen1, squareMenuButtonList);
                            SettingIconForEachPen(Id, Squaremenu.SubSquareMenu.Pen2, squareMenuButtonList);
                            SettingIconForEachPen(Id, Squaremenu.SubSquareMenu.Pen3, squareMenuButtonList);
                            SettingIconForEachPen(Id, Squaremenu.SubSquareMenu.Eraser, squareMenuButtonList);
                            foreach (KeyValuePair<int, SquaremenuSubmenuInfo> squareMenuIconchange in SquareMenuIconList)
                            {
                                if (smenu.squareMenuControl.SquareMenuButtonAssignmentList.ContainsKey(squareMenuIconchange.Key))
                                {
                                    smenu.squareMenuControl.SquareMenuButtonAssignmentList[squareMenuIconchange.Key].IconImage = squareMenuIconchange.Value.submenuIcon;
                                }
                            }
                            // Pen1 is preferred as the starting pen; if it is not in the dynamic
                            // settings list, the first of Pen2 or Pen3 is used instead. If none of
                            // them exist the index is -1 and the menu keeps its pen and icons.
                            var pen1Index = settings.dynamicSettingsList.FindIndex(p => p == Squaremenu.SubSquareMenu.Pen1);
                            if (pen1Index < 0)
                                pen1Index = settings.dynamicSettingsList.FindIndex(p => p == Squaremenu.SubSquareMenu.Pen2 || p == Squaremenu.SubSquareMenu.Pen3);
                            // The index found in dynamicSettingsList is used by position in
                            // SquareMenuIconList and in the button assignment list, so the three
                            // are read as parallel lists.
                            SquaremenuSubmenuInfo pen1Submenu = pen1Index >= 0 ? SquareMenuIconList.ElementAt(pen1Index).Value : null;

                            if (pen1Submenu != null)
                            {
                                smenu.squareMenuControl.SetIndicatorIcon(pen1Submenu.submenuIcon, pen1Index);
                                smenu.squareMenuControl.SetSelectedCenterIcon(pen1Submenu.submenuIcon);
                                smenu.squareMenuControl.UpdateDefaultSquaremenuIcon(pen1Index, pen1Submenu.submenuIcon);
                                // The chosen slot's attributes become the menu's active pen, so
                                // the first stroke uses this pen's saved colour and thickness.
                                smenu.squaremenuProperties.PenAttributes = GetPenSubmenuControlAttributes(Id, settings.dynamicSettingsList[pen1Index]);
                            }
                            // Setting[Id - 1] again maps pen ID to a zero-based slot.
                            var eraserThickness = settingsForCurrentWindow.PensoftAppSettings.IndividualPenSettings.Setting[Id - 1].EraserSize;
                            smenu.squaremenuProperties.SetEraseSize(eraserThickness);
                            // The working eraser size is the default divided by the current
                            // horizontal canvas scale; a default of 40 at a scale of 2.0 gives 20.
                            smenu.squaremenuProperties.EraserSize = smenu.squaremenuProperties.DefaultEraserSize / multitouchCanvas.GetCurrentScaleFactorX();
                            if (pen1Submenu != null)
                                smenu.squareMenuControl.SquareMenuButtonAssignmentList.ElementAt(pen1Index).Value.IconImage = pen1Submenu.submenuIcon;
                            SetSquareMenuIndicatorSettings(smenu);
                        }
                        // Logged for every menu bound here, whether or not individual pen settings
                        // were applied.
                        App.UsageLog.TrackGeneric("Add a new indicator PenID=" + Id);
                        // The menu starts off-screen at (-100, -100) and stays there unless one of
                        // the branches below moves it, for example when the default indicator is
                        // no longer on the canvas.
                        smenu.squareMenuControl.SquareMenuLocation.X = -100;
                        smenu.squareMenuControl.SquareMenuLocation.Y = -100;
                        // For the first registered pen the menu takes over the default indicator's
                        // place, the indicator is removed from this window and all Tokoroten
                        // views, and multiTouch mode is applied to every menu.
                        if (mappedid == -1)
                        {
                            ((App)Application.Current).firstRegisteredSqmenuId = Id;
                            if (UICanvas.Children.Contains(defaultIndicator))
                            {
                                // The indicator's canvas position is divided by the scaling
                                // factor, then offset by icon size: Large moves it 20 left and 10
                                // up, otherwise 25 right and 18 up. An indicator left of 200 at
                                // scale 2 gives X = 80 for Large icons.
                                if (App.DefaultSettings.PensoftAppSettings.IconSize == "Large")
                                {
                                    smenu.squareMenuControl.SquareMenuLocation.X = Canvas.GetLeft(defaultIndicator) / Globals.GetCurrentScalingFactor().X - 20;
                                    smenu.squareMenuControl.SquareMenuLocation.Y = Canvas.GetTop(defaultIndicator) / Globals.GetCurrentScalingFactor().Y - 10;
                                }
                                else
                                {
                                    smenu.squareMenuControl.SquareMenuLocation.X = Canvas.GetLeft(defaultIndicator) / Globals.GetCurrentScalingFactor().X + 25;
                                    smenu.squareMenuControl.SquareMenuLocation.Y = Canvas.GetTop(defaultIndicator) / Globals.GetCurrentScalingFactor().Y - 18;
                                }
                            }
                            // The indicator is removed only after its position has been read
                            // above.
                            if (UICanvas.Children.Contains(defaultIndicator))
                            {
                                UICanvas.Children.Remove(defaultIndicator);
                            }
                            if (((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten)
                            {
                                foreach (var window in TokorotenMultipageController.tokorotenViews.Values)
                                {
                                    window.UICanvas.Children.Remove(window.defaultIndicator);
                                }
                            }
                            if (primarySquareMenuMode == SquareMenuMode.multiTouch)
                            {
                                SetAllSquaremenuMode(primarySquareMenuMode, null, true);
                            }
                        }
                        else
                        {
                            // Any other pen's menu opens at the position passed in.
                            smenu.squareMenuControl.SquareMenuLocation.X = position.X;
                            smenu.squareMenuControl.SquareMenuLocation.Y = position.Y;
                        }

                        // A hidden indicator is shown at the location chosen above.
                        if (smenu.squareMenuControl.indicatorVisibility == false)
                        {
                            smenu.squareMenuControl.ShowDefaultIndicator(smenu.squareMenuControl.SquareMenuLocation);
                        }
                        // Setting Squaremenu to hidden if Michigan 2 STB device
                        if (Globals.IsMichigan2STB() && isTransparent)
                        {
                            smenu.squareMenuControl.Visibility = Visibility.Hidden;
                        }
                        else if (App.DefaultSettings.PensoftAppSettings.MenuStyle == MenuStyle.SquareMenu)
                        {
                            // If neither condition holds, the menu keeps its current visibility.
                            smenu.squareMenuControl.Visibility = Visibility.Visible;
                        }

                        // Only callers that supply both an output control and a stylus device get
                        // their ink colour updated here; the touch handlers in this file pass
                        // neither.
                        if (outCtrl != null && stylusDevice != null)
                        {
                            outCtrl.Changecolor(stylusDevice, smenu.squaremenuProperties.PenAttributes.PenColor,
                           smenu.squaremenuProperties.PenAttributes.PenThickness, smenu.squaremenuProperties.PenAttributes.IgnorePressure,
                           smenu.squaremenuProperties.PenAttributes.IsPenSmoothing, true);
                        }

                        Color newColor = smenu.squaremenuProperties.PenAttributes.PenColor;
                        // The pen's LED colour follows the menu's pen colour, addressed by the
                        // menu's DeviceId.
                        drawingCanvas.SetLEDPenColor(smenu.squareMenuControl.DeviceId, newColor);
                    }
                }
                else
                {
                    return null;
                }
                // Reached on every miss under BigPad2 with multitouch off, whether or not a
                // placeholder was rebound.
                SetCursor(Cursors.Pen, null);

            }

            // A null menu means nothing was found or bound, so the drawing canvas forgets this pen
            // ID.
            if (smenu == null)
            {
                drawingCanvas.drawingCanvas.RemovePenID(Id);
            }

            return smenu;
        }

        /// <summary>
        /// Sets the Squaremenu visibility on digitizer mode.
        /// </summary>
        private void SetLocalSquaremenuVisibilityForDigitizerMode()
        {
            // Acts only while a digitizer pen or the BigPad1 pen is drawing, or once the default
            // indicator is off this window's canvas, and only when the active pen mode is the
            // touch pen.
            if (drawingCanvas.IsDigitizerPen ||
                InputRenderer.IsBigPad1PenDrawing == 1 ||
                !UICanvas.Children.Contains(defaultIndicator))
            {
                if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.UseTouchPen)
                {
                    // With no indicator object, the local menu is placed at the position stored on
                    // App.
                    if (defaultIndicator == null)
                    {
                        localSquareMenu.squareMenuControl.SquareMenuLocation = ((App)Application.Current).defaultIndicatorPosition;
                    }

                    // In Tokoroten mode only the active view is updated; otherwise every
                    // whiteboard and transparent board window is updated.
                    if (((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten)
                    {
                        foreach (var tokoroten in TokorotenMultipageController.tokorotenViews.Values)
                        {
                            if (tokoroten == ((App)Application.Current).ActiveWindow)
                            {
                                SetLocalSquaremenuVisibilityforWindow(tokoroten);
                            }
                        }
                    }
                    else
                    {
                        foreach (var whiteBoardwindow in ((App)Application.Current).whiteBoardList.Values)
                        {
                            SetLocalSquaremenuVisibilityforWindow(whiteBoardwindow);
                        }

                        foreach (var transparentboardwindow in ((App)Application.Current).transparentBoardList.Values)
                        {
                            SetLocalSquaremenuVisibilityforWindow(transparentboardwindow);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the visibility for default indicator and square menu.
        /// </summary>
        /// <param name="window">Current window</param>
        private void SetLocalSquaremenuVisibilityforWindow(MainWindow window)
        {
            // The first time this runs with the indicator still present, its position is stored
            // once on App (a default (0, 0) Point counts as not yet stored). The position is taken
            // from this window, the indicator is removed everywhere and a removed flag is set.
            if (window.UICanvas.Children.Contains(window.defaultIndicator))
            {
                if (((App)Application.Current).defaultIndicatorPosition.Equals(default(Point)))
                {
                    ((App)Application.Current).defaultIndicatorPosition = this.GetDefaultIndicatorLocation();
                }

                window.UICanvas.Children.Remove(window.defaultIndicator);

                if (((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten)
                {
                    foreach (var tokoroten in TokorotenMultipageController.tokorotenViews.Values)
                    {
                        tokoroten.UICanvas.Children.Remove(tokoroten.defaultIndicator);
                    }
                }

                ((App)Application.Current).isDefaultIndicatorRemoved = true;
            }

            if (window.localSquareMenu != null)
            {
                // The menu control is added to the canvas only under the square menu style, and
                // only if it is not already a child.
                if (!window.UICanvas.Children.Contains(window.localSquareMenu.squareMenuControl) &&
                    MenuStyle.SquareMenu == MainTab.currentSettings.PensoftAppSettings.getMenuStyle())
                {
                    window.UICanvas.Children.Add(window.localSquareMenu.squareMenuControl);
                }

                if (window.localSquareMenu.squareMenuControl.Visibility != Visibility.Visible)
                {
                    // The handler is detached while ShowDefaultIndicator runs, so
                    // squareMenuControl_PropertyChanged does not fire for the changes it makes,
                    // then it is attached again.
                    window.localSquareMenu.squareMenuControl.PropertyChanged -= window.squareMenuControl_PropertyChanged;
                    window.localSquareMenu.squareMenuControl.ShowDefaultIndicator(((App)Application.Current).defaultIndicatorPosition);
                    window.localSquareMenu.squareMenuControl.PropertyChanged += window.squareMenuControl_PropertyChanged;
                }

                // The final visibility always follows the current menu style, overriding anything
                // set above.
                if (MenuStyle.SquareMenu != MainTab.currentSettings.PensoftAppSettings.getMenuStyle())
                {
                    window.localSquareMenu.squareMenuControl.Visibility = Visibility.Collapsed;
                }
                else
                {
                    window.localSquareMenu.squareMenuControl.Visibility = Visibility.Visible;
                }
            }
        }

        #region Preloading Individual Pens from User settings

        /// <summary>
        /// Finds the pen's slot in dynamicSettingsList and returns if it is absent. Each button's
        /// Tag holds its one-based slot as text (slot 0 is "1"), and First throws if no button
        /// matches.
        /// </summary>
        private void SettingIconForEachPen(int Id, Squaremenu.SubSquareMenu subSquareMenu, IEnumerable<Button> squareMenuButtonList)
        {
            var penIndex = settings.dynamicSettingsList.FindIndex(p => p == subSquareMenu);
            if (penIndex >= 0)
            {
                SquaremenuSubmenuInfo penSubmenu = SquareMenuIconList.ElementAt(penIndex).Value;
                Button button = squareMenuButtonList.Where(buttonTemp => buttonTemp.Tag.ToString() == (penIndex + 1).ToString()).First();
                // Only buttons whose content is a Grid holding a StackPanel with an Image and a
                // Viewbox-wrapped TextBlock are updated.
                if (button.Content.GetType() == typeof(Grid))
                {
                    BitmapImage penIcon = null;
                    switch (subSquareMenu)
                    {
                        case Squaremenu.SubSquareMenu.Pen1:
                        case Squaremenu.SubSquareMenu.Pen2:
                        case Squaremenu.SubSquareMenu.Pen3:
                            // Pen slots get an icon drawn from this pen's attributes; the eraser
                            // icon is drawn from the pen's saved eraser size at Setting[Id - 1].
                            penIcon = Globals.GetPenIconImage(GetPenSubmenuControlAttributes(Id, subSquareMenu));
                            break;
                        case Squaremenu.SubSquareMenu.Eraser:
                            penIcon = Globals.GetEraserIconImage(App.DefaultSettings.PensoftAppSettings.IndividualPenSettings.Setting[Id - 1].EraserSize);
                            break;
                    }
                    if (penIcon != null)
                    {
                        ((Grid)button.Content).Children.OfType<StackPanel>().First().Children.OfType<Image>().First().Source = penIcon;
                        // Storing the icon back into SquareMenuIconList is what lets
                        // RetrieveSquareMenu copy it into the button assignments after these
                        // calls.
                        penSubmenu.submenuIcon = penIcon;
                        ((((Grid)button.Content).Children.OfType<StackPanel>().First().Children.OfType<Viewbox>().First()).Child as TextBlock).Text = penSubmenu.submenuTitle;
                    }
                }
            }
        }

        #endregion Preloading Individual Pens from User settings

        #region Drawing Canvas Mouse and Stylus

        /// <summary>
        /// Touch down always looks up the menu under the mouse ID and ignores touches while
        /// multitouch mode is on.
        /// </summary>
        private void drawingCanvas_PreviewTouchDown_1(object sender, TouchEventArgs e)
        {
            int penID = ((App)Application.Current).MOUSE_ID;
            if (e.TouchDevice == null || multitouchCanvas.MultiTouchModeEnabled)
            {
                return;
            }
            // Open sheet lists, property submenus and web search panels are closed, and
            // context-menu selection is cleared, before the menu is looked up.
            UnloadSheetList();
            contextMenu.UnloadPropertySubmenu();
            contextMenu_UnloadWebSearch(contextMenu.DeviceId);
            isContextMenuSelected = false;
            Point position = e.TouchDevice.GetTouchPoint(objectCanvas).Position;
            // Passing EventType.TouchDown allows RetrieveSquareMenu to create the local menu if it
            // does not exist yet.
            Squaremenu currentSmenu = RetrieveSquareMenu(penID, position, DeviceType.FINGER_TOUCH, EventType.TouchDown);
            if (currentSmenu == null)
            {
                return;
            }

            // The BigPad2 branch starts the long-press timer only for menus not bound to the mouse
            // ID, and never while zoomed or with a timer already running.
            if (!currentSmenu.squareMenuControl.IsLongPressTimerStarted &&
                currentSmenu.squareMenuControl.DeviceId != ((App)Application.Current).MOUSE_ID &&
                IsBigPad2PenOn &&
                App.DefaultSettings.PensoftAppSettings.IsLongPressEnabled &&
                !currentSmenu.squareMenuControl.Mode.Equals(SquareMenuMode.Zoom))
            {
                // START LONG PRESS TIMER FROM TOUCH DOWN
                if (MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.getMenuStyle() &&
                    penID == 0 && !drawingCanvas.GetIsFingerOrOther() &&
                    ((App)Application.Current).isDigitizerMode &&
                    !drawingCanvas.IsDigitizerPen)
                {
                    // This return ends the whole handler, so the menu state and zoom handling
                    // below are skipped as well.
                    return;
                }
                // The timer point is translated from objectCanvas into the menu parent's
                // coordinates. The started flag stops a second touch down from restarting the
                // timer until it is cleared.
                var longpressInterval = new LongPressTimerInterval(App.DefaultSettings.PensoftAppSettings.LongPressTimerInterval);
                currentSmenu.squareMenuControl.StartLongPressTimer(objectCanvas.TranslatePoint(position, currentSmenu.squareMenuControl.Parent as FrameworkElement), longpressInterval.Interval);
                currentSmenu.squareMenuControl.IsLongPressTimerStarted = true;
            }
            else if (!IsBigPad1PenOn &&
                     !currentSmenu.squareMenuControl.IsLongPressTimerStarted &&
                     !IsBigPad2PenOn &&
                     App.DefaultSettings.PensoftAppSettings.IsLongPressEnabled &&
                     MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.getMenuStyle() &&
                     !currentSmenu.squareMenuControl.Mode.Equals(SquareMenuMode.Zoom))
            {
                // The same early exit as in the BigPad2 branch applies: it ends the handler
                // without starting a timer.
                if (penID == 0 && !drawingCanvas.GetIsFingerOrOther() &&
                    ((App)Application.Current).isDigitizerMode &&
                    !drawingCanvas.IsDigitizerPen)
                {
                    return;
                }
                // START LONG PRESS TIMER FROM TOUCH DOWN
                var longpressInterval = new LongPressTimerInterval(App.DefaultSettings.PensoftAppSettings.LongPressTimerInterval);
                currentSmenu.squareMenuControl.StartLongPressTimer(objectCanvas.TranslatePoint(position, currentSmenu.squareMenuControl.Parent as FrameworkElement), longpressInterval.Interval);
                currentSmenu.squareMenuControl.IsLongPressTimerStarted = true;
            }

            // For the floating menu style, the classic long-press menu receives the touch point in
            // UICanvas coordinates unless its own timer is already running.
            if (MenuStyle.FloatingMenu == App.DefaultSettings.PensoftAppSettings.MenuStyle && !PSClassicMenuControl.LongpressMenu.LongPressmanager.IsLongPressTimerStarted)
            {
                if (IsBigPad2PenOn)
                {
                    if (currentSmenu.squareMenuControl.DeviceId != ((App)Application.Current).MOUSE_ID)
                    {
                        PSClassicMenuControl.LongpressMenu.PerformLongPress(EventType.TouchDown, objectCanvas.TranslatePoint(position, this.UICanvas));
                    }
                }
                else
                {
                    // With the BigPad1 pen on, the handler ends here, before any menu state is
                    // changed.
                    if (IsBigPad1PenOn)
                    {
                        return;
                    }
                    PSClassicMenuControl.LongpressMenu.PerformLongPress(EventType.TouchDown, objectCanvas.TranslatePoint(position, this.UICanvas));
                }
            }

            // When the menu style's numeric value is 0, the classic submenu is closed and the
            // classic control is told about the canvas press.
            if (0 == (int)settingsForCurrentWindow.PensoftAppSettings.getMenuStyle())
            {
                UnloadClassicSubmenu();
                PSClassicMenuControl.OnDrawingCanvasMouseDown();
            }
            //Dont load the squaremenu if Loadsquaremenuonstartup is false and the app was first launched
            if (!MainTab.currentSettings.PensoftAppSettings.LoadSquareMenuOnStartUp && currentSmenu.firstTimeLaunch)
            {
                // Clearing the flag means only the first touch after launch is swallowed.
                currentSmenu.firstTimeLaunch = false;
                return;
            }
            SquareMenuMainControl squareMenu = currentSmenu.squareMenuControl;

            // Under BigPad2, a zoomed menu zooms every menu out; otherwise state is keyed by
            // penID. Without BigPad2, state is keyed by the touch device's ID.
            if (IsBigPad2PenOn)
            {
                if (squareMenu.Mode.Equals(SquareMenuMode.Zoom))
                {
                    this.ZoomOutAllSquareMenu();
                }
                else
                {
                    this.SetSquareMenuState(penID, false);
                }
            }
            else
            {
                this.SetSquareMenuState(e.TouchDevice.Id, false);
            }

            // A double tap while zoomed toggles page zoom, except on transparent windows.
            if (squareMenu.Mode.Equals(SquareMenuMode.Zoom))
            {
                if (!isTransparent)
                {
                    if (IsDoubleTap(e))
                    {
                        multitouchCanvas.TogglePageZoomingForDoubleClick();
                    }
                }
            }
        }

        /// <summary>
        /// Under BigPad2, the pen ID comes from the output control registered for this touch
        /// device, or 0 when there is none.
        /// </summary>
        private void drawingCanvas_PreviewTouchMove_1(object sender, TouchEventArgs e)
        {
            int penID = ((App)Application.Current).MOUSE_ID;
            if (IsBigPad2PenOn)
            {
                OutputControl outputControl;
                inputdynamicRenderer.outrendererDictforUI.TryGetValue(e.TouchDevice.Id, out outputControl);
                if (outputControl == null)
                {
                    penID = 0;
                }
                else
                {
                    penID = outputControl.UniqueID;
                }
            }

            if (e.TouchDevice == null || multitouchCanvas.MultiTouchModeEnabled)
            {
                return;
            }
            Point position = e.TouchDevice.GetTouchPoint(objectCanvas).Position;
            // With EventType.None no local menu is created, but under BigPad2 the lookup can still
            // bind a placeholder menu to this pen.
            Squaremenu currentSmenu = RetrieveSquareMenu(penID, position, DeviceType.FINGER_TOUCH, EventType.None);
            if (currentSmenu == null)
            {
                return;
            }
        }

        /// <summary>
        /// The pen ID is worked out the same way as in touch move.
        /// </summary>
        private void drawingCanvas_PreviewTouchUp_1(object sender, TouchEventArgs e)
        {
            int penID = ((App)Application.Current).MOUSE_ID;
            if (IsBigPad2PenOn)
            {
                OutputControl outputControl;
                inputdynamicRenderer.outrendererDictforUI.TryGetValue(e.TouchDevice.Id, out outputControl);
                if (outputControl == null)
                {
                    penID = 0;
                }
                else
                {
                    penID = outputControl.UniqueID;
                }
            }

            if (e.TouchDevice == null || multitouchCanvas.MultiTouchModeEnabled)
            {
                return;
            }
            Point position = e.TouchDevice.GetTouchPoint(objectCanvas).Position;
            Squaremenu currentSmenu = RetrieveSquareMenu(penID, position, DeviceType.FINGER_TOUCH, EventType.None);
            if (currentSmenu == null)
            {
                return;
            }

            // A BigPad2 touch with no output control (pen 0) is handed to IsBigpad2Select instead
            // of the menu logic.
            if (IsBigPad2PenOn && penID == 0)
            {
                IsBigpad2Select(EventType.TouchUp, e, position);
            }
            else
            {
                SquareMenuMainControl squareMenu = currentSmenu.squareMenuControl;
                // The timer is stopped with the raw objectCanvas position, not translated as on
                // touch down, and the classic long-press menu gets the TouchUp.
                squareMenu.StopLongPressTimer(position, true);
                PSClassicMenuControl.LongpressMenu.PerformLongPress(EventType.TouchUp, position);

                // In the secondary menu, pen colour and classic submenu modes, touch capture is
                // released so later touches can reach other elements.
                switch (squareMenu.Mode)
                {
                    case SquareMenu.SquareMenuMode.SecondaryMenu:
                        e.TouchDevice.Capture(null);
                        break;
                    case SquareMenu.SquareMenuMode.PenColor:
                        e.TouchDevice.Capture(null);
                        break;
                    case SquareMenu.SquareMenuMode.ClassicSubmenu:
                        e.TouchDevice.Capture(null);
                        break;
                }
                // The navigation control is shown again after every touch up handled in this
                // branch.
                ShowNavigationControl();
            }
        }

        #endregion Drawing Canvas Mouse and Stylus
    }
}
