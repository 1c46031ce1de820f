/*
 * Partial MainWindow code that switches pens, opens submenus on request from an external
 * application, and later puts the square menu or classic menu back into its earlier mode.
 * SetPenAttributes resolves a pen submenu control, copies its attributes into localSquareMenu and
 * puts the menu back into MainMenu mode with a pen cursor. ShowSubmenuFromExternalApplication
 * places and loads the requested submenu using GetsubmenuPosition and marks its button with
 * SetBtnBackGroundFromExtApp. It also attaches a one-shot visibility handler, so that closing the
 * submenu calls SetPreviousModeFromExternalApplication to restore the mode saved in
 * squareMenuControl.previousMode. HideAllSubmenuControls and
 * UnloadMultipleSquareMenuSubmenuControls tear submenus down, and LoadAllSubmenuControl rebuilds
 * grid buttons that still hold placeholder controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PenSoft.UtilityWindows;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Returns the pen control that ends up active, which is either the passed control or a
        /// newly created one. The attribute copy near the end reads penSubmenuControl, so whichever
        /// branch runs must leave it non-null. The caller's window, not always this instance,
        /// receives the dynamic settings, the button assignment and the selected pen.
        /// </summary>
        private PenSubmenuControl SetPenAttributes(MenuStyle menuStyle,PenSubmenuControl penSubmenuControl, int index,MainWindow mainWindow)
        {
            // Lazily seeds the window's dynamic settings list from the shared settings the first
            // time it is needed. Once set, later changes to settings are not picked up here.
            if (mainWindow.updatedDynamicSettings == null && settings != null)
            {
                mainWindow.updatedDynamicSettings = settings.dynamicSettingsList;
            }

            // If neither list is available, all menu-specific handling is skipped and the passed
            // control is applied as it is.
            if (mainWindow.updatedDynamicSettings != null)
            {
                // An empty settings list in square menu style falls into the classic branch below,
                // which only acts if a classic list item is selected.
                if (menuStyle == MenuStyle.SquareMenu && mainWindow.updatedDynamicSettings.Count > 0)
                {
                    // When Pen1 is configured, the passed control is kept and assigned to the Pen1
                    // button. Otherwise a new control is built for the entry at index; with no Pen2
                    // or Pen3 either, index is -1 and the passed control is kept.
                    if (!mainWindow.updatedDynamicSettings.Contains(Squaremenu.SubSquareMenu.Pen1) && index >= 0)
                    {
                        // The created control is registered as the grid button for the same
                        // settings entry, so that button and selected pen stay in step.
                        penSubmenuControl = CreateSubmenuControl(mainWindow.localSquareMenu, mainWindow.updatedDynamicSettings[index]) as PenSubmenuControl;                                                                                         
                        mainWindow.UpdateSquareMenuButtonAssignmentList(mainWindow.localSquareMenu, penSubmenuControl, mainWindow.updatedDynamicSettings[index]);
                    }
                    else
                    {
                        mainWindow.UpdateSquareMenuButtonAssignmentList(mainWindow.localSquareMenu, penSubmenuControl, Squaremenu.SubSquareMenu.Pen1);
                    }


                }
                else
                {//classic
                    // Classic style takes the pen from the list item currently selected in the
                    // classic menu. If nothing is selected, the passed control is kept.
                    var classicMenuClassItem = this.PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass;
                    if (classicMenuClassItem != null)
                    {
                        // This uses this.localSquareMenu even when mainWindow is a different
                        // window.
                        penSubmenuControl =
                            (PenSubmenuControl)
                            CreateSubmenuControl(this.localSquareMenu, classicMenuClassItem.classicsubmenu);
                    }
                }
            }
            // Copies the six pen attributes one by one into the square menu properties, so later
            // drawing reads the chosen pen's colour, thickness, pressure, type, translucency and
            // smoothing.
            mainWindow.localSquareMenu.squaremenuProperties.PenAttributes.PenColor = penSubmenuControl.CurrentPenAttributes.PenColor;
            mainWindow.localSquareMenu.squaremenuProperties.PenAttributes.PenThickness = penSubmenuControl.CurrentPenAttributes.PenThickness;
            mainWindow.localSquareMenu.squaremenuProperties.PenAttributes.IgnorePressure = penSubmenuControl.CurrentPenAttributes.IgnorePressure;
            mainWindow.localSquareMenu.squaremenuProperties.PenAttributes.PenType = penSubmenuControl.CurrentPenAttributes.PenType;
            mainWindow.localSquareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent = penSubmenuControl.CurrentPenAttributes.IsPenTranslucent;
            mainWindow.localSquareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing = penSubmenuControl.CurrentPenAttributes.IsPenSmoothing;            

            // SelectedPenSubmenuControl and previousSelectedSubmenu are both set to the same
            // control, so a later restore finds this pen as the previous selection.
            mainWindow.localSquareMenu.squareMenuControl.SelectedPenSubmenuControl = penSubmenuControl;
            // Picking a pen returns the menu to MainMenu mode, which is the drawing mode that
            // SetPreviousModeFromExternalApplication also treats as the pen case.
            mainWindow.localSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.MainMenu);
            mainWindow.SetCursor(Cursors.Pen);
            mainWindow.localSquareMenu.squareMenuControl.previousSelectedSubmenu = penSubmenuControl;
            return penSubmenuControl;
        }
        /// <summary>
        /// A penID of -1 means no filter, so every square menu is unloaded; any other value unloads
        /// only the square menu whose DeviceId matches it.
        /// </summary>
        public void HideAllSubmenuControls(int penID=-1)
        {
            // The magnifier panel, zoom window, zoomed submenu, canvas objects and text object are
            // cleared for every call, whatever penID is.
            MagnifierPanel.Visibility = Visibility.Hidden;
            if (zoomWnd != null)
            {
                zoomWnd.Close();
            }
            ZoomOutSubMenu();
            RemovedObjectsFromCanvas(true);
            RemoveTextObject(true);
            // Per-square-menu unloading only happens in BigPad2Pen mode; otherwise just the
            // window-level cleanup above runs.
            if (IsBigPad2PenOn)
            {
                foreach (var item in ((App)Application.Current).squareMenuList)
                {
                    Squaremenu squaremenu = item.Value;
                    if (squaremenu != null && squaremenu.squareMenuControl != null)
                    {
                        // Example: penID 2 unloads only the square menu with DeviceId 2 and leaves
                        // the others open.
                        if (-1 != penID)
                        {
                            if (squaremenu.squareMenuControl.DeviceId == penID)
                            {
                                UnloadMultipleSquareMenuSubmenuControls(squaremenu);
                            }
                        }
                        else
                        {
                            UnloadMultipleSquareMenuSubmenuControls(squaremenu);
                        }
                    }
                }
            }
        }
        // This method is used to unload all squareMenu submenu control under each squareMenu instances
        public void UnloadMultipleSquareMenuSubmenuControls(Squaremenu squareMenuItem)
        {
            // The menu is zoomed out before its submenus are unloaded, and the state is checked
            // right after this call.
            squareMenuItem.squareMenuControl.ZoomOut();

            if (SquareMenu.SquareMenuMainControl.SquaremenuState.ZoomedIn == squareMenuItem.squareMenuControl.SqmenuState || SquareMenu.SquareMenuMainControl.SquaremenuState.ZoomedIn == squareMenuItem.squareMenuControl.SqmenuState)
            {

                // Iterating a ToList copy keeps the loop unaffected if the dictionary changes
                // while submenus unload.
                if (squareMenuItem.subMenuControlList.Count() > 0)
                {
                    squareMenuItem.subMenuControlList.ToList().ForEach(p =>
                    {
                        if (p.Value != null)
                        {
                            // The magnifier submenu is left loaded; every other non-null submenu
                            // is unloaded.
                            if (p.Key != Squaremenu.SubSquareMenu.Magnifier)
                            {
                                p.Value.UnloadSubmenu();
                            }
                        }

                    });

                    // The board list is closed only here, inside the non-empty-list branch, so a
                    // square menu with no submenus leaves it open.
                    if (this.PSNoteManager.IsBoardListOpen)
                    {
                        this.BoardListctrl.UnloadSubmenu();
                    }
                }
            }
        }

        /// <summary>
        /// With no argument the square menu at index 0 is used. A null result from
        /// RetrieveSquareMenu makes the call do nothing.
        /// </summary>
        public void LoadAllSubmenuControl(Squaremenu squareMenu = null)
        {
            // Load submenu control of default squaremenu
            if (squareMenu == null)
            {
                squareMenu = RetrieveSquareMenu(0);
            }
            if (squareMenu != null)
            {
                // Grid buttons are rebuilt only while at least one assignment still holds a
                // DummySubmenuControl placeholder, so a second call after a full load changes
                // nothing.
                if (squareMenu.squareMenuControl.SquareMenuButtonAssignmentList.Any(p => p.Value != null && p.Value is DummySubmenuControl))
                {
                    this.SetSquareMenuGridButtons(squareMenu);
                }
            }
        }

        #region ExternalAppCommandHandler
        /// <summary>
        /// Window that receives command messages from the external application; it is created once
        /// by RegisterExternalAppCmdMsgReceiver.
        /// </summary>
        private Window ExternalAppMsgReceiverWindow
        {
            get
            {
                return _externalAppMsgReceiverWindow;
            }
            set
            {
                this._externalAppMsgReceiverWindow = value;
            }
        }
        /// <summary>
        /// Creates the command handler, gets its receiver window, registers it and subscribes to
        /// received commands. It then registers that window with the pen I/O library for touch
        /// input and for the application link message id 0x0590.
        /// </summary>
        protected void RegisterExternalAppCmdMsgReceiver()
        {
            // The null check makes repeated calls register only once, so the event is not
            // subscribed twice.
            if (this.ExternalAppMsgReceiverWindow == null)
            {
                externalAppCommandHandler = new ExternalAppCommandHandler();
                this.ExternalAppMsgReceiverWindow = externalAppCommandHandler.GetExternalAppCmdReceiverWindow(this);
                externalAppCommandHandler.RegisterExternalAppCmdWindow(this.ExternalAppMsgReceiverWindow);
                externalAppCommandHandler.OnExternalAppCommandReceived += ExternalAppCommandHandler_OnExternalAppCommandReceived;

                // Both library registrations use the receiver window rather than the main window,
                // so link messages reach the command handler.
                Sharp.RenbeTix.PenPressureLib.PenIODllAPI.SHRegisterTouchWindow(ExternalAppMsgReceiverWindow, 0);
                Sharp.RenbeTix.PenPressureLib.PenIODllAPI.SHRegisterApplicationLinkMessage(ExternalAppMsgReceiverWindow, 0x0590);
            }
        }
        /// <summary>
        /// Undoes the two library registrations in reverse order, using the same receiver window
        /// that was registered. The event subscription and the property are left in place.
        /// </summary>
        private void UnRegisterExternalAppCmdMsgReceiver()
        {
            Sharp.RenbeTix.PenPressureLib.PenIODllAPI.SHUnregisterApplicationLinkMessage(ExternalAppMsgReceiverWindow);
            Sharp.RenbeTix.PenPressureLib.PenIODllAPI.SHUnregisterTouchWindow(ExternalAppMsgReceiverWindow);
        }

        /// <summary>
        /// Marks the button for a submenu opened by the external application. Classic style selects
        /// the matching classic list item; square style, or missing window settings, sets the
        /// square menu's centre icon instead.
        /// </summary>
        private void SetBtnBackGroundFromExtApp(SquareMenu.ISMSubmenuControl submenuControl, Squaremenu squareMenu)
        {
            // If settingsForCurrentWindow is null, the square menu branch below runs.
            if (this.settingsForCurrentWindow != null && this.settingsForCurrentWindow.PensoftAppSettings.getMenuStyle()
                == MenuStyle.ClassicMenu)
            {
                this.PSClassicMenuControl.SelectItemFromExternalApplication(submenuControl);
                this.PSClassicMenuControl.UpdateClassicMenuButtonProperties(submenuControl);

                // The AllFunction submenu serves as the fallback list item when the requested
                // function cannot be shown by the currently selected classic item.
                var classicAllFunctionSmSubmenucontrol =
                    this.localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction];
                // Falls back to AllFunction when the selected item's mode differs from the
                // requested one, except for the point, rectangle and lasso selection modes.
                // Example: selected item in EraseMode and requested ViewMode selects AllFunction;
                // a request for RectSelect keeps its own selection.
                if (this.PSClassicMenuControl.selectedListView.SelectedItem != null &&
                    this.PSClassicMenuControl.selectedListView.SelectedItem is ClassicMenuClass &&
                    (this.PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).classicmenuMode !=
                    submenuControl.SubmenuSquareMenuMode &&
                    submenuControl.SubmenuSquareMenuMode != SquareMenu.SquareMenuMode.PointSelect &&
                    submenuControl.SubmenuSquareMenuMode != SquareMenu.SquareMenuMode.RectSelect &&
                    submenuControl.SubmenuSquareMenuMode != SquareMenu.SquareMenuMode.LassoSelect &&
                    classicAllFunctionSmSubmenucontrol != null)
                {
                    this.PSClassicMenuControl.SelectItemFromExternalApplication(classicAllFunctionSmSubmenucontrol);
                    this.PSClassicMenuControl.UpdateClassicMenuButtonProperties(classicAllFunctionSmSubmenucontrol);
                }

                // For a MainMenu request the mode alone cannot tell pens apart, so pen types are
                // compared. A selected pen with a different pen type also falls back to
                // AllFunction. The request is cast to PenSubmenuControl here, so MainMenu requests
                // are expected to be pens.
                if (submenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.MainMenu &&
                    this.PSClassicMenuControl.selectedListView.SelectedItem != null &&
                    this.PSClassicMenuControl.selectedListView.SelectedItem is ClassicMenuClass &&
                    (this.PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).ClassicSubmenuCtrl is PenSubmenuControl &&
                    ((this.PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).ClassicSubmenuCtrl as PenSubmenuControl).CurrentPenAttributes.PenType !=
                    (submenuControl as PenSubmenuControl).CurrentPenAttributes.PenType &&
                    classicAllFunctionSmSubmenucontrol != null)
                {
                    this.PSClassicMenuControl.SelectItemFromExternalApplication(classicAllFunctionSmSubmenucontrol);
                    this.PSClassicMenuControl.UpdateClassicMenuButtonProperties(classicAllFunctionSmSubmenucontrol);
                }
                // Indicator settings are refreshed on localSquareMenu in classic style, but on the
                // passed square menu in square style.
                this.SetSquareMenuIndicatorSettings(localSquareMenu);
            }
            else
            {
                // Button user controls are re-initialised before the centre icon is set to the
                // opened submenu's icon.
                squareMenu.squareMenuControl.InitButtonUserControls();
                squareMenu.squareMenuControl.SetSelectedCenterIcon(submenuControl.IconImage);
                this.SetSquareMenuIndicatorSettings(squareMenu);
            }
        }

        /// <summary>
        /// Opens a submenu as if it were clicked on the square menu and arranges for the earlier
        /// mode to come back once the submenu is hidden.
        /// </summary>
        private void ShowSubmenuFromExternalApplication(Squaremenu squareMenu, SquareMenu.ISMSubmenuControl submenuControl)
        {
            // Square menu state for this device is set to false before the submenu opens.
            SetSquareMenuState(squareMenu.squareMenuControl.DeviceId, false);
            SquareMenu.SHSquareMenuEventArgs shSquareMenuEventArgs = new SquareMenu.SHSquareMenuEventArgs
            {
                SelectedSubmenuControl = submenuControl,
                CurrentMode = squareMenu.squareMenuControl.Mode,
            };

            // The sheet centre is the default position. It is replaced by GetsubmenuPosition only
            // when the square menu position differs from the point (-200,-200).
            Point submenuPosition = GetCurrentSheetCenterPoint();
            if (squareMenu.squareMenuControl.SquareMenuPosition != new Point(-200, -200))
            {
                submenuPosition = GetsubmenuPosition(squareMenu, submenuControl);
            }

            // The control is added to the UI canvas only once, because a WPF element cannot be a
            // child of the same panel twice.
            if (!UICanvas.Children.Contains(submenuControl as UIElement))
            {
                UICanvas.Children.Add(submenuControl as UIElement);
            }
            // In square style with an icon size other than "Large", both coordinates are
            // multiplied by the current scaling factor. Example: (300,200) with factor (1.5,1.5)
            // becomes (450,300).
            if (MainTab.currentSettings.PensoftAppSettings.getMenuStyle() == MenuStyle.SquareMenu && MainTab.currentSettings.PensoftAppSettings.IconSize != "Large")
            {
                submenuPosition.X = submenuPosition.X * Globals.GetCurrentScalingFactor().X;
                submenuPosition.Y = submenuPosition.Y * Globals.GetCurrentScalingFactor().Y;
            }

            // to set the position of the submenu control by opening from the external application.
            submenuControl.LoadSubmenu(submenuPosition, 85, 85);
            // The pen selected before the simulated click is captured now, so the restore handler
            // can return to it later.
            SquareMenu.ISMSubmenuControl PreviousSubmenuControl = squareMenu.squareMenuControl.SelectedPenSubmenuControl;


            // The handler is declared as null first so the lambda can refer to itself and detach
            // after running once.
            DependencyPropertyChangedEventHandler folderEvent = null;
            folderEvent = (sender, e) =>
            {
                // Only a visible-to-hidden change counts; becoming visible does nothing, and after
                // the first hide the handler is removed, so the previous mode is restored once.
                if ((bool)e.OldValue && !(bool)e.NewValue)//true -> false
                {
                    (submenuControl as UIElement).IsVisibleChanged -= folderEvent;
                    SetPreviousModeFromExternalApplication(squareMenu, PreviousSubmenuControl);
                }
            };
            (submenuControl as FrameworkElement).IsVisibleChanged += folderEvent;

            // The simulated click runs the normal square menu selection path with the event args
            // built above.
            SquareMenuControl_OnSHSquareMenuClick(this, shSquareMenuEventArgs);
            SetCursor(submenuControl.SubmenuCursor);
            SetBtnBackGroundFromExtApp(submenuControl, squareMenu);

            // PrimaryMode takes the submenu's mode while Mode is set back to previousMode, which
            // is the value SetPreviousModeFromExternalApplication reads when the submenu closes.
            squareMenu.squareMenuControl.PrimaryMode = submenuControl.SubmenuSquareMenuMode;
            squareMenu.squareMenuControl.Mode = squareMenu.squareMenuControl.previousMode;
        }

        /// <summary>
        /// Computes where an externally opened submenu goes. Classic style uses the classic menu's
        /// alignment, floating state or row; square style uses the square menu's indicator.
        /// Anything not covered leaves (0,0).
        /// </summary>
        private Point GetsubmenuPosition(Squaremenu squareMenu, SquareMenu.ISMSubmenuControl submenuControl)
        {
            Point location = new Point();
            // This reads settingsForCurrentWindow without a null check, unlike
            // SetBtnBackGroundFromExtApp.
            if (settingsForCurrentWindow.PensoftAppSettings.getMenuStyle()
                == MenuStyle.ClassicMenu)
            {
                double currentWorkingArea = SubGrid.ActualWidth;
                double workingAreaHeight = SubGrid.ActualHeight;

                // X is set only for left or right alignment: the right edge of the classic menu
                // plus 20 on the left side, or the working width minus 100 in large mode and minus
                // 10 otherwise on the right side. Other alignments keep X at 0.
                if (PSClassicMenuControl.HorizontalAlignment == System.Windows.HorizontalAlignment.Left)
                {
                    location.X = PSClassicMenuControl.ActualWidth + 20;
                }
                else if (PSClassicMenuControl.HorizontalAlignment == System.Windows.HorizontalAlignment.Right)
                {
                    if (PSClassicMenuControl.IsLargeMode())
                    {
                        location.X = currentWorkingArea - 100;
                    }
                    else
                    {
                        location.X = currentWorkingArea - 10;
                    }
                }

                // A floating classic menu computes its position with calculationSubmenuPosition,
                // which leaves the result in ClassicSubMenuLocation.
                if (PSClassicMenuControl.IsFloating())
                {
                    PSClassicMenuControl.ClassicmenuThumb.TranslatePoint(new Point(), this);
                    // A collapsed submenu is made visible before its position is calculated from
                    // its size.
                    if ((submenuControl as FrameworkElement).Visibility == Visibility.Collapsed)
                    {
                        (submenuControl as FrameworkElement).Visibility = Visibility.Visible;
                    }
                    var classicmenueventargs = new ClassicMenuControl.ClassicmenuPropertyEventArgs
                    {
                        Position = MainTab.currentSettings.PensoftAppSettings.classicMenuFloatingPosition,
                        SelectedSubmenuControl = submenuControl,
                    };

                    // Only a vertical floating menu has its Y scaled. Point is a value type, so
                    // this changes the copy in the event args and not the stored floating
                    // position.
                    if (!PSClassicMenuControl.IsHorizontal())
                    {
                        classicmenueventargs.Position.Y = classicmenueventargs.Position.Y *
                                                     Globals.GetCurrentScalingFactor().X;
                    }

                    // The returned location comes from this first calculation, which may run
                    // before the submenu has a size.
                    calculationSubmenuPosition(currentWorkingArea, workingAreaHeight, classicmenueventargs,
                                               submenuControl as FrameworkElement);
                    location = ClassicSubMenuLocation;
                    // event for public print option. as the submenu content hared coded with width and height
                    if ((submenuControl as FrameworkElement).ActualWidth <= 0)
                    {
                        // Until the submenu has a width, the position is recalculated and the
                        // submenu reloaded on the next size change. The handler then removes
                        // itself, except for PrintSubmenuControl, which is repositioned on every
                        // resize.
                        SizeChangedEventHandler sizeChange = null;
                        sizeChange = (changeSender, eventArgs) =>
                            {
                                calculationSubmenuPosition(currentWorkingArea, workingAreaHeight, classicmenueventargs,
                                                           submenuControl as FrameworkElement);
                                // to set the position of the submenu control by opening from the external application.
                                submenuControl.LoadSubmenu(ClassicSubMenuLocation, 85, 85);
                                if (!(changeSender is PrintSubmenuControl))
                                {
                                    (submenuControl as FrameworkElement).SizeChanged -= sizeChange;
                                }
                            };
                        (submenuControl as FrameworkElement).SizeChanged += sizeChange;
                    }
                }
                else
                {
                    // For a docked classic menu, Y is the height of one row times a row number
                    // derived from the item's list position. Two positions share a row, and
                    // positions 8 to 11 share row 5.
                    int index = 0;
                    // The first classic menu item with the same mode is used; if none matches, the
                    // index stays 0 and the first row is used.
                    var itemFound = PSClassicMenuControl.ClassicMenuItemsList.Where(p => p.ClassicSubmenuCtrl.SubmenuSquareMenuMode == submenuControl.SubmenuSquareMenuMode).FirstOrDefault();
                    if (itemFound != null)
                    {
                        // IndexOf returns -1 when the item is not in the list view, and like any
                        // index above 11 that matches no case, so Y stays 0.
                        index = PSClassicMenuControl.selectedListView.Items.IndexOf(itemFound);
                    }
                    // The height is read from the selected item, not the found one. Example: index
                    // 5 with MenuButtonHeight 60 gives Y = 60 * 3 = 180.
                    switch (index)
                    {
                        case 0:
                        case 1:
                            location.Y = (PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).MenuButtonHeight;
                            break;
                        case 2:
                        case 3:
                            location.Y = (PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).MenuButtonHeight * 2;
                            break;
                        case 4:
                        case 5:
                            location.Y = (PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).MenuButtonHeight * 3;
                            break;
                        case 6:
                        case 7:
                            location.Y = (PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).MenuButtonHeight * 4;
                            break;
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                            location.Y = (PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).MenuButtonHeight * 5;
                            break;
                    }
                }
            }
            else
            {
                // In square style the indicator location is used only when the square menu is on
                // the UI canvas and visible; otherwise (0,0) is returned.
                var squareMenuControl = this as UIElement;
                if (squareMenuControl != null && this.UICanvas.Children.Contains(squareMenu.squareMenuControl) && squareMenu.squareMenuControl.Visibility == Visibility.Visible)
                {
                    // For SquareMenu: Placing the submenu when squaremenu configured at corners
                    location = squareMenu.squareMenuControl.GetIndicatorLocation(squareMenuControl);
                }
            }
            return location;
        }

        /// <summary>
        /// Restores the mode saved in previousMode after an externally opened submenu closes, by
        /// re-running the matching external command handler. Modes without a case do nothing.
        /// </summary>
        private void SetPreviousModeFromExternalApplication(Squaremenu squareMenu, SquareMenu.ISMSubmenuControl PreviousSubmenuControl)
        {
            SquareMenu.SquareMenuMode prevMode;
            prevMode = squareMenu.squareMenuControl.previousMode;
            // The switch reads previousMode, while the selection cases also look at the current
            // Mode.
            switch (prevMode)
            {
                case SquareMenu.SquareMenuMode.MainMenu:
                    // With no earlier pen, settings are built from the defaults if missing, and
                    // the first configured pen among Pen1, Pen2 and Pen3 is created. If none is
                    // configured, the control stays null.
                    if (PreviousSubmenuControl == null)
                    {
                        if (settings == null)
                        {
                            settings = new DynamicSettings(App.DefaultSettings.PensoftAppSettings.DynamicSettings);
                        }
                        if (settings.dynamicSettingsList.Contains(Squaremenu.SubSquareMenu.Pen1))
                        {
                            PreviousSubmenuControl = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Pen1) as PenSubmenuControl;
                        }
                        else if (settings.dynamicSettingsList.Contains(Squaremenu.SubSquareMenu.Pen2))
                        {
                            PreviousSubmenuControl = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Pen2) as PenSubmenuControl;
                        }
                        else if (settings.dynamicSettingsList.Contains(Squaremenu.SubSquareMenu.Pen3))
                        {
                            PreviousSubmenuControl = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Pen3) as PenSubmenuControl;
                        }
                    }
                    // The earlier control is used only if it is still the selected pen; otherwise
                    // the currently selected pen is reapplied, with its index looked up by
                    // GetPenIndex.
                    var penIndex = 0;
                    if (PreviousSubmenuControl != null && PreviousSubmenuControl == squareMenu.squareMenuControl.SelectedPenSubmenuControl)
                    {
                        penIndex = GetPenIndex(squareMenu, PreviousSubmenuControl as PenSubmenuControl);
                        SetPenAttributesFromExternalApp(squareMenu, PreviousSubmenuControl as PenSubmenuControl, penIndex);
                    }
                    else
                    {
                        penIndex = GetPenIndex(squareMenu, squareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl);
                        SetPenAttributesFromExternalApp(squareMenu, squareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl, penIndex);
                    }
                    break;
                // The three selection cases restore the previous selection mode unless the current
                // Mode is another selection mode, which then wins. Example: previousMode
                // PointSelect with Mode LassoSelect restores LassoSelect.
                case SquareMenu.SquareMenuMode.PointSelect:
                    if (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.RectSelect &&
                        squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.LassoSelect)
                    {
                        HandleExternalAppCmdSelection(SelectMode.PointSelect);
                    }
                    else if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.LassoSelect)
                    {
                        HandleExternalAppCmdSelection(SelectMode.LassoSelect);
                    }
                    else if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.RectSelect)
                    {
                        HandleExternalAppCmdSelection(SelectMode.RectSelect);
                    }
                    break;
                case SquareMenu.SquareMenuMode.RectSelect:
                    if (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.PointSelect
                        && squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.LassoSelect)
                    {
                        HandleExternalAppCmdSelection(SelectMode.RectSelect);
                    }
                    else if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.PointSelect)
                    {
                        HandleExternalAppCmdSelection(SelectMode.PointSelect);
                    }
                    else if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.LassoSelect)
                    {
                        HandleExternalAppCmdSelection(SelectMode.LassoSelect);
                    }
                    break;
                case SquareMenu.SquareMenuMode.LassoSelect:
                    if (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.PointSelect &&
                        squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.RectSelect)
                    {
                        HandleExternalAppCmdSelection(SelectMode.LassoSelect);
                    }
                    else if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.PointSelect)
                    {                        
                        HandleExternalAppCmdSelection(SelectMode.PointSelect);
                    }
                    else if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.RectSelect)
                    {
                        HandleExternalAppCmdSelection(SelectMode.RectSelect);
                    }
                    break;
                case SquareMenu.SquareMenuMode.ViewMode:
                    HandleExternalAppCmdViewMode();
                    break;
                case SquareMenu.SquareMenuMode.EraseMode:
                    EraserSubmenuControl eraserSubmenuControl = null;

                    // ForEach keeps overwriting the variable, so the last erase-mode submenu in
                    // the list is the one used.
                    squareMenu.subMenuControlList.ToList().ForEach(p =>
                    {
                        if (p.Value != null && p.Value.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.EraseMode)
                        {
                            eraserSubmenuControl = p.Value as EraserSubmenuControl;
                        }
                    });
                    // The eraser size comes from that submenu's eraserArgs, so an erase-mode
                    // submenu must exist in this square menu's list.
                    HandleExternalAppCmdSelectEraser(eraserSubmenuControl.eraserArgs.EraserSize, squareMenu);
                    break;
                case SquareMenu.SquareMenuMode.ReplaceablePen:
                    HandleExternalAppCmdInsertShape();
                    break;
                case SquareMenu.SquareMenuMode.StickyNoteMode:
                    HandleExternalAppCmdInsertText();
                    break;
                case SquareMenu.SquareMenuMode.Magnifier:
                    HandleExternalAppZoomInmMagnifier();
                    break;
                case SquareMenu.SquareMenuMode.AreaZoomMode:
                    HandleExternalAppCmdAreaZoom();
                    break;
                default:
                    break;
            }
        }

        #endregion ExternalAppCommandHandler
        /// <summary>
        /// Imports images reported by the notifier, but only while isImageImported is set.
        /// </summary>
        public virtual void ImportImageNotifier_OnImageAdded(object sender, ImportImageEventArgs e)
        {
            // When importing is not active the event is ignored, and no conversion or deletion
            // happens.
            if (!isImageImported)
            {
                return;
            }
            // PDF inputs are converted to PNG files first, so ImportImageFiles receives image
            // paths.
            List<string> filelist = convertPDFtoPNG(e.ImageList);
            // The import runs when there is either something to add or something to delete; with
            // both lists empty nothing happens.
            if (filelist.Count > 0 || e.DeleteFileList.Count > 0)
            {
                ImportImageFiles(filelist, e.DeleteFileList, false, false);
            }

        }
    }
}
