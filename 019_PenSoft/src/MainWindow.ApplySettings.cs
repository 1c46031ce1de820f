/*
 * Applies the result of the settings dialog to this window and to every open whiteboard,
 * transparent board and square menu that the App instance tracks. The handler first restores pen
 * and canvas state. It stops early on cancel or when no square menu is found, then copies menu
 * style, icon size, eraser, touch, grid and board-limit values into each window's own settings.
 * Several helpers loop over App.whiteBoardList and App.transparentBoardList so that all windows
 * stay in step. The order of writes matters: the old per-window settings are compared against the
 * new ones before they are overwritten.
 */
using System;
using Sharp.CustomDialog;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Reflection;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Cursors = System.Windows.Input.Cursors;
using File = System.IO.File;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using SquareMenu;
using System.Windows.Markup;
using CustomizeSettingsTool;
using ConfigureTouchPanels;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Windows.Interactivity;
using LibDCOSetting;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using LibProgressWindow;
using System.Windows.Media.Animation;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Runs when the settings dialog closes, on both cancel and confirm; the new values come
        /// from e.UpdatedSettings.
        /// </summary>
        protected virtual void penSoftSettings_OnSettingsChanged(object sender, SettingsChangedEventArgs e)
        {

            // These two calls come before the cancel check, so they run whether or not the dialog
            // was cancelled.
            inputdynamicRenderer.ResetSapphirePenValues();
            DisableDrawingCanvasOperation(false);

            // On cancel only menu availability is restored; nothing from e.UpdatedSettings is
            // read.
            if (e.IsCancel == true)
            {
                this.ChangeMenuAvailability(true);
                return;
            }

            // Looks up the square menu for the mouse device at the drawing canvas origin, given in
            // UICanvas coordinates; if none is found the handler returns before any updated
            // setting is applied.
            Squaremenu squareMenu = this.RetrieveSquareMenu(((App)System.Windows.Application.Current).MOUSE_ID,
               drawingCanvas.TranslatePoint(new Point(0, 0), UICanvas), default(SquareMenu.DeviceType),
               EventType.MouseDown, null, null);

            if (squareMenu == null)
            {
                return;
            }

            this.SetCursor(null, squareMenu);
            this.PSNoteManager.NoteManagerButtonTextVisiblity = e.UpdatedSettings.PensoftAppSettings.NoteManagerText;
            this.SetAsTopMost();
            this.ChangeMenuAvailability(true);
            UpdateAutoPenEraseMode(e.UpdatedSettings.PensoftAppSettings.AutoPenEraserMode);
            bool isMenuStyleChanged = false;
            if (settingsForCurrentWindow.PensoftAppSettings.MenuStyle != e.UpdatedSettings.PensoftAppSettings.MenuStyle)
            {
                isMenuStyleChanged = true;
            }

            // True only for a Square to Classic switch; it is used further down to call
            // CheckBounds on the pan window.
            bool revertToDefaultClassicMenu = MenuStyle.SquareMenu == settingsForCurrentWindow.PensoftAppSettings.MenuStyle &&
                                              e.UpdatedSettings.PensoftAppSettings.MenuStyle == MenuStyle.ClassicMenu;
            // App.DefaultSettings gets the new style early, so the getMenuStyle(true) checks
            // further down already see it.
            App.DefaultSettings.PensoftAppSettings.MenuStyle = e.UpdatedSettings.PensoftAppSettings.MenuStyle;
            // For Classic or Floating style with all five external app paths empty, the
            // ExternalApplicationLaunch button is removed from the classic button list.
            if (e.UpdatedSettings.PensoftAppSettings.MenuStyle == MenuStyle.ClassicMenu
                || e.UpdatedSettings.PensoftAppSettings.MenuStyle == MenuStyle.FloatingMenu)
            {
                if (string.IsNullOrEmpty(e.UpdatedSettings.PensoftAppSettings.ExternalApp1.ApplicationPath)
                 && string.IsNullOrEmpty(e.UpdatedSettings.PensoftAppSettings.ExternalApp2.ApplicationPath)
                 && string.IsNullOrEmpty(e.UpdatedSettings.PensoftAppSettings.ExternalApp3.ApplicationPath)
                 && string.IsNullOrEmpty(e.UpdatedSettings.PensoftAppSettings.ExternalApp4.ApplicationPath)
                 && string.IsNullOrEmpty(e.UpdatedSettings.PensoftAppSettings.ExternalApp5.ApplicationPath))
                {
                    var classicMenuCollections = MainTab.currentSettings.PensoftAppSettings.DynamicClassicSettings.Button;
                    // Where plus ToList builds a new list, so it must be assigned back to
                    // currentSettings for the removal to persist.
                    classicMenuCollections = classicMenuCollections.Where(p => p != Squaremenu.SubSquareMenu.ExternalApplicationLaunch).ToList();
                    MainTab.currentSettings.PensoftAppSettings.DynamicClassicSettings.Button = classicMenuCollections;
                    PSClassicMenuControl.UpdateClassicMenu(classicMenuCollections);
                    PSClassicMenuControl.SetClassicMenuItemVisibility();
                    // The classic menu was just rebuilt, so the previously selected submenu is
                    // looked up again and reselected in the list view.
                    if (PSClassicMenuControl.currentSelected != null)
                    {
                        PSClassicMenuControl.selectedListView.SelectedItem = PSClassicMenuControl.GetSelectMenuObject(PSClassicMenuControl.currentSelected.classicsubmenu);
                    }
                }
            }

            // isRestore is cleared at the end of the block, so this restore path runs once per
            // time the flag is set.
            if (isRestore == true)
            {
                RearrangeSquareMenuIcons();
                if (e.UpdatedSettings.PensoftAppSettings.MenuStyle != MenuStyle.SquareMenu)
                {
                    PSClassicMenuControl.SetDefaultClassicMenuIcon();
                }
                // The as-cast yields null if the created control is not a
                // DynamicClassicmenuControl, and Restorevalues is skipped in that case.
                DynamicClassicmenuControl l1 = CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.DynamicSettings) as DynamicClassicmenuControl;
                if (l1 != null)
                {
                    l1.Restorevalues();
                }
                isRestore = false;
            }

            ((App)System.Windows.Application.Current).IsSquareMenuControlAlreadyCreated = false;

            // Icons and menus are rebuilt only when icon size or menu style differs from this
            // window's current settings.
            if (settingsForCurrentWindow.PensoftAppSettings.IconSize != e.UpdatedSettings.PensoftAppSettings.IconSize
             || settingsForCurrentWindow.PensoftAppSettings.MenuStyle != e.UpdatedSettings.PensoftAppSettings.MenuStyle)
            {
                // This window's style is updated first; SettingChanged_IconSize takes the style as
                // a parameter rather than reading it from settings.
                settingsForCurrentWindow.PensoftAppSettings.MenuStyle = e.UpdatedSettings.PensoftAppSettings.MenuStyle;
                SettingChanged_IconSize(e.UpdatedSettings.PensoftAppSettings.IconSize, e.UpdatedSettings.PensoftAppSettings.MenuStyle);
                // Each whiteboard gets the new style, has objects removed from its canvas, and
                // hides its sheet thumbnail list only when the style actually changed;
                // IsClassicMenuMode is set on this window on each pass.
                foreach (MainWindow window in ((App)System.Windows.Application.Current).whiteBoardList.Values)
                {
                    window.settingsForCurrentWindow.PensoftAppSettings.MenuStyle = e.UpdatedSettings.PensoftAppSettings.MenuStyle;
                    if (e.UpdatedSettings.PensoftAppSettings.MenuStyle == MenuStyle.ClassicMenu)
                        IsClassicMenuMode = true;
                    else
                        IsClassicMenuMode = false;
                    window.RemovedObjectsFromCanvas(true);
                    if (isMenuStyleChanged)
                        window.PSNoteManager.HideSheetListThumbnail(false);
                }
                foreach (MainWindow window in ((App)System.Windows.Application.Current).transparentBoardList.Values)
                {
                    window.settingsForCurrentWindow.PensoftAppSettings.MenuStyle = e.UpdatedSettings.PensoftAppSettings.MenuStyle;
                    if (e.UpdatedSettings.PensoftAppSettings.MenuStyle == MenuStyle.ClassicMenu)
                        IsClassicMenuMode = true;
                    else
                        IsClassicMenuMode = false;
                    window.RemovedObjectsFromCanvas(true);
                    if (isMenuStyleChanged)
                        window.PSNoteManager.HideSheetListThumbnail(false);
                }
                // Runs after every window holds the new style; UpdateSquareMenuPropertires needs
                // the change flag computed before the overwrite.
                SetClassicOrSquareMenu();
                UpdateSquareMenuPropertires(isMenuStyleChanged);

                if (isMenuStyleChanged)
                {
                    SetSquareOrClassicMenuSelectedItem(e.UpdatedSettings.PensoftAppSettings.MenuStyle);
                    SetClassicmenuProperties();
                    // Only on a Square to Classic switch is the pan window control passed to
                    // CheckBounds.
                    if (revertToDefaultClassicMenu)
                    {
                        CheckBounds(panWindowCtrl);
                    }
                }
            }

            // The values passed are App.DefaultSettings, not e.UpdatedSettings; the helper acts
            // only when a touch flag differs from the App instance.
            SettingChanged_DualTouch_OR_IsDualTouchOn_IsGestureOn_MultiTouch(App.DefaultSettings.PensoftAppSettings);
            UpdateSwitchButtonImage();
            // The drawing canvas and note manager are re-enabled before the per-menu updates
            // below.
            drawingCanvas.IsEnabled = true;
            PSNoteManager.IsEnabled = true;
            App.UsageLog.TrackSettings();
            // For any effective style other than Square, every square menu is brought in line with
            // localSquareMenu.
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) != MenuStyle.SquareMenu)
            {
                // When select-with-finger is off, the mode comes from the selected classic menu
                // item, or stays unchanged if nothing is selected, and each menu gets a Clone of
                // the pen attributes. When it is on, each menu gets a Clone of the whole
                // properties object instead.
                if (e.UpdatedSettings.PensoftAppSettings.SelectWithFinger == false)
                {
                    localSquareMenu.squareMenuControl.Mode = PSClassicMenuControl.selectedListView.SelectedItem != null ?
                                                             (PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).classicmenuMode :
                                                             localSquareMenu.squareMenuControl.Mode;
                    ((App)System.Windows.Application.Current).squareMenuList.ToList().ForEach((sqmenuItem) =>
                    {
                        sqmenuItem.Value.squareMenuControl.Mode = localSquareMenu.squareMenuControl.Mode;
                        sqmenuItem.Value.squaremenuProperties.PenAttributes = (PenSubmenuControlAttributes)localSquareMenu.squaremenuProperties.PenAttributes.Clone();
                        SetSquareMenuIndicatorSettings(sqmenuItem.Value);
                    });
                }
                else
                {
                    ((App)System.Windows.Application.Current).squareMenuList.ToList().ForEach((sqmenuItem) =>
                    {
                        sqmenuItem.Value.squaremenuProperties = (SquaremenuProperties)localSquareMenu.squaremenuProperties.Clone();
                        SetSquareMenuIndicatorSettings(sqmenuItem.Value);
                    });
                }
            }
            // In Tokoroten mode every non-null Tokoroten view gets the gesture sheet expansion
            // setting; in other modes only this window does.
            if (App.AppMode.Tokoroten == ((App)System.Windows.Application.Current).ApplicationMode)
            {
                TokorotenMultipageController.tokorotenViews.Values.ToList().ForEach(
                     (mainWindowItem) =>
                     {
                         if (mainWindowItem != null)
                             mainWindowItem.EnableDisableGestureSheetexpansionButtons(e.UpdatedSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus);
                     });
            }
            else
                EnableDisableGestureSheetexpansionButtons(e.UpdatedSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus);

            // These canvas settings are read from three sources: select-with-finger and capture
            // interval from MainTab.currentSettings, grid lines from App.DefaultSettings, and the
            // auto eraser from e.UpdatedSettings.
            drawingCanvas.SetIsSelectWithFinger((bool)MainTab.currentSettings.PensoftAppSettings.SelectWithFinger);
            drawingCanvas.setCaptureInterval(MainTab.currentSettings.PensoftAppSettings.CaptureInterval);
            drawingCanvas.SetGridLines(App.DefaultSettings.PensoftAppSettings.ShowGridLines, App.DefaultSettings.PensoftAppSettings.GridLineSpacing);
            drawingCanvas.SetAutomaticallyFindEraser(e.UpdatedSettings.PensoftAppSettings.AutoPenEraserMode);
            UpdateStickyNote();
            // The board limit is stored as a short; the checks below compare it against
            // MaximumWhiteBoards.Four cast the same way.
            MaximumNoOfWhiteBoards = (short)MainTab.currentSettings.PensoftAppSettings.MaxWhiteBoards;
            ((App)System.Windows.Application.Current).whiteBoardList.ToList().ForEach((whiteboard) =>
            {
                // The board list grid is shown only when the limit is Four and the app is in
                // Normal mode; for example, a limit of Four in Tokoroten mode hides it. Hidden,
                // unlike Collapsed, keeps its layout space.
                if (((short)MainWindow.MaximumWhiteBoards.Four == MainTab.currentSettings.PensoftAppSettings.MaxWhiteBoards) &&
                    (App.AppMode.Normal == ((App)System.Windows.Application.Current).ApplicationMode))
                    whiteboard.Value.PSNoteManager.BoardListGrid.Visibility = Visibility.Visible;
                else
                    whiteboard.Value.PSNoteManager.BoardListGrid.Visibility = Visibility.Hidden;
            });
            ((App)System.Windows.Application.Current).transparentBoardList.ToList().ForEach((transparentBoard) =>
            {
                // The same rule applies to transparent boards.
                if (((short)MainWindow.MaximumWhiteBoards.Four == MainTab.currentSettings.PensoftAppSettings.MaxWhiteBoards) &&
                    (App.AppMode.Normal == ((App)System.Windows.Application.Current).ApplicationMode))
                    transparentBoard.Value.PSNoteManager.BoardListGrid.Visibility = Visibility.Visible;
                else
                    transparentBoard.Value.PSNoteManager.BoardListGrid.Visibility = Visibility.Hidden;
            });
        }

        /// <summary>
        /// Rebuilds square menu properties after a style change to Square. The single &amp; binds
        /// tighter than &amp;&amp;, so IsSelectWithFinger() is always evaluated and the test reads
        /// (finger &amp; changed) &amp;&amp; style is Square.
        /// </summary>
        private void UpdateSquareMenuPropertires(bool isMenuStyleChanged)
        {
            if (IsSelectWithFinger() &
                isMenuStyleChanged &&
                App.DefaultSettings.PensoftAppSettings.getMenuStyle(true)
                == MenuStyle.SquareMenu)
            {
                PenSubmenuControl pensubmenu = null;
                foreach (var figure in ((App)System.Windows.Application.Current).squareMenuList)
                {
                    // Each menu's properties are replaced with a fresh instance before its
                    // submenus are loaded, so no values carry over from the previous style.
                    figure.Value.squaremenuProperties = null;
                    figure.Value.squaremenuProperties = new SquaremenuProperties();
                    LoadAllSubmenuControl(figure.Value);
                    pensubmenu = CreateSubmenuControl(figure.Value, Squaremenu.SubSquareMenu.Pen1) as PenSubmenuControl;
                    // If the Pen1 control is assigned to a button and Pen1 appears in
                    // settings.dynamicSettingsList, its attributes are cloned into the menu and it
                    // becomes the selected pen. If Pen1 is assigned but absent from that list, the
                    // pen attributes keep the fresh defaults.
                    if (figure.Value.squareMenuControl.SquareMenuButtonAssignmentList.Values.Contains(pensubmenu))
                    {
                        if (settings.dynamicSettingsList.FindIndex(p => p == Squaremenu.SubSquareMenu.Pen1) >= 0)
                        {
                            figure.Value.squaremenuProperties.PenAttributes = (PenSubmenuControlAttributes)pensubmenu.CurrentPenAttributes.Clone();
                            figure.Value.squareMenuControl.SelectedPenSubmenuControl = (figure.Value.subMenuControlList[Squaremenu.SubSquareMenu.Pen1] as PenSubmenuControl);
                        }
                    }
                    else
                    {
                        // FirstOrDefault on key/value pairs returns a default pair whose Value is
                        // null when no pen control is assigned, so the as-cast gives null instead
                        // of throwing.
                        pensubmenu = figure.Value.squareMenuControl.SquareMenuButtonAssignmentList.Where(p => p.Value != null && p.Value is PenSubmenuControl).FirstOrDefault().Value as PenSubmenuControl;
                        if (pensubmenu != null)
                            figure.Value.squaremenuProperties.PenAttributes = (PenSubmenuControlAttributes)pensubmenu.CurrentPenAttributes.Clone();
                    }
                    EraserSubmenuControl eraseSubmenu = figure.Value.squareMenuControl.SquareMenuButtonAssignmentList.
                                             Where(p => p.Value != null && p.Value is EraserSubmenuControl).FirstOrDefault().Value as EraserSubmenuControl;
                    if (eraseSubmenu != null)
                    {
                        // Both sizes first take the submenu's raw size, then EraserSize is
                        // rescaled. For example, with size 20, a screen scale of 1.5 and a canvas
                        // scale of 2, DefaultEraserSize stays 20 and EraserSize becomes 20 × 1.5 /
                        // 2 = 15.
                        figure.Value.squaremenuProperties.EraserSize = figure.Value.squaremenuProperties.DefaultEraserSize = eraseSubmenu.eraserArgs.EraserSize;
                        figure.Value.squaremenuProperties.EraserSize = figure.Value.squaremenuProperties.DefaultEraserSize * Globals.GetCurrentScalingFactor().X;
                        figure.Value.squaremenuProperties.EraserSize = figure.Value.squaremenuProperties.EraserSize / multitouchCanvas.GetCurrentScaleFactorX();
                    }
                    ShapeSubmenuControl shapeSubmenu = figure.Value.squareMenuControl.SquareMenuButtonAssignmentList.
                                                     Where(p => p.Value != null && p.Value is ShapeSubmenuControl).FirstOrDefault().Value as ShapeSubmenuControl;
                    if (shapeSubmenu != null)
                        UpdateFigureInfoData(shapeSubmenu.shapePropertyEventArgs, figure.Value);
                    FontSubmenuControl fontSubmenu = figure.Value.squareMenuControl.SquareMenuButtonAssignmentList.
                                                   Where(p => p.Value != null && p.Value is FontSubmenuControl).FirstOrDefault().Value as FontSubmenuControl;
                    if (fontSubmenu != null)
                    {
                        // The font arguments are assigned directly, not cloned as the pen
                        // attributes are.
                        figure.Value.fontPropertyEventArgs = fontSubmenu.fontPropEventArgs;
                    }
                    SetSquareMenuIndicatorSettings(figure.Value);
                }
            }
            // With select-with-finger off, the properties are kept and only the indicators of all
            // square menus are refreshed.
            if (!IsSelectWithFinger() &
                isMenuStyleChanged &&
                App.DefaultSettings.PensoftAppSettings.getMenuStyle(true)
                == MenuStyle.SquareMenu)
            {
                ((App)System.Windows.Application.Current).squareMenuList.ToList().ForEach((sqmenuItem) =>
                    {
                        SetSquareMenuIndicatorSettings(sqmenuItem.Value);
                    });
            }
        }

        /// <summary>
        /// Returns (0,0) unless defaultIndicator is on the active window's UICanvas. Otherwise its
        /// canvas position is divided by the screen scaling factor and offset by size: for Large,
        /// left 300 at scale 1.5 gives 300 / 1.5 − 20 = 180. Unset Canvas.Left or Top yields NaN,
        /// which carries through the result.
        /// </summary>
        private Point GetDefaultIndicatorLocation()
        {

            Point indiPoint = new Point();
            if (((App)System.Windows.Application.Current).ActiveWindow.UICanvas.Children.Contains(defaultIndicator))
            {
                if (App.DefaultSettings.PensoftAppSettings.IconSize == "Large")
                {
                    indiPoint.X = Canvas.GetLeft(defaultIndicator) / Globals.GetCurrentScalingFactor().X - 20;
                    indiPoint.Y = Canvas.GetTop(defaultIndicator) / Globals.GetCurrentScalingFactor().Y - 10;
                }
                else
                {
                    indiPoint.X = Canvas.GetLeft(defaultIndicator) / Globals.GetCurrentScalingFactor().X + 25;
                    indiPoint.Y = Canvas.GetTop(defaultIndicator) / Globals.GetCurrentScalingFactor().Y - 18;
                }
            }
            return indiPoint;
        }

        /// <summary>
        /// Any iconSize other than the exact string "Large", including null, is treated as small.
        /// Every board window stores the new size even when the style is none of the three handled.
        /// </summary>
        private void SettingChanged_IconSize(string iconSize, MenuStyle menuStyle)
        {
            foreach (MainWindow window in ((App)System.Windows.Application.Current).whiteBoardList.Values)
            {
                if (menuStyle == MenuStyle.SquareMenu)
                {
                    if (window.localSquareMenu != null)
                    {
                        if (iconSize == "Large")
                        {

                            window.localSquareMenu.squareMenuControl.isLargeSquaremenu = true;
                            // The indicator is resized only when it exists and sits on that
                            // window's UICanvas; height and width are set to the same square size.
                            if (window.defaultIndicator != null && window.localSquareMenu != null && window.UICanvas.Children.Contains(window.defaultIndicator))
                            {
                                window.defaultIndicator.Indicatorgrid.Height = window.defaultIndicator.Indicatorgrid.Width = window.localSquareMenu.squareMenuControl.indicatorlargeSize;
                            }
                        }
                        else
                        {
                            window.localSquareMenu.squareMenuControl.isLargeSquaremenu = false;
                            if (window.defaultIndicator != null && window.localSquareMenu != null && window.UICanvas.Children.Contains(window.defaultIndicator))
                            {
                                window.defaultIndicator.Indicatorgrid.Height = window.defaultIndicator.Indicatorgrid.Width = window.localSquareMenu.squareMenuControl.indicatorSmallSize;
                            }
                        }
                        // Styles are reapplied after isLargeSquaremenu is set, so they use the new
                        // size.
                        window.localSquareMenu.squareMenuControl.SetSuaremenuStyles(true);
                    }
                }
                else if (menuStyle == MenuStyle.ClassicMenu)
                {
                    if (iconSize == "Large")
                    {
                        // Classic style picks a fixed large or small layout, then rebuilds buttons
                        // from MainTab.currentSettings; whiteboards also reposition navigation
                        // buttons and update the pan image, which transparent boards skip.
                        window.PSClassicMenuControl.SetClassicMenuType(ClassicMenuControl.ClassicMenuTypes.FixedLarge);
                    }
                    else
                    {
                        window.PSClassicMenuControl.SetClassicMenuType(ClassicMenuControl.ClassicMenuTypes.FixedSmall);
                    }
                    window.PSClassicMenuControl.UpdateClassicMenu(MainTab.currentSettings.PensoftAppSettings.DynamicClassicSettings.Button);
                    window.PSClassicMenuControl.SetNavigationButtonPosition();
                    window.PSClassicMenuControl.SetClassicMenuItemVisibility();
                    window.UpdatePanImage();
                }
                else if (menuStyle == MenuStyle.FloatingMenu)
                {
                    // Floating style always uses the small floating layout, whatever the icon
                    // size.
                    window.PSClassicMenuControl.SetClassicMenuType(ClassicMenuControl.ClassicMenuTypes.FloatingSmall);
                    window.PSClassicMenuControl.UpdateClassicMenu(MainTab.currentSettings.PensoftAppSettings.DynamicClassicSettings.Button);
                }
                window.settingsForCurrentWindow.PensoftAppSettings.IconSize = iconSize;
            }
            foreach (MainWindow window in ((App)System.Windows.Application.Current).transparentBoardList.Values)
            {
                if (menuStyle == MenuStyle.SquareMenu)
                {
                    if (window.localSquareMenu != null)
                    {
                        if (iconSize == "Large")
                        {
                            window.localSquareMenu.squareMenuControl.isLargeSquaremenu = true;
                            if (window.defaultIndicator != null && window.localSquareMenu != null && window.UICanvas.Children.Contains(window.defaultIndicator))
                            {
                                window.defaultIndicator.Indicatorgrid.Height = window.defaultIndicator.Indicatorgrid.Width = window.localSquareMenu.squareMenuControl.indicatorlargeSize;
                            }
                        }
                        else
                        {
                            window.localSquareMenu.squareMenuControl.isLargeSquaremenu = false;
                            if (window.defaultIndicator != null && window.localSquareMenu != null && window.UICanvas.Children.Contains(window.defaultIndicator))
                            {
                                window.defaultIndicator.Indicatorgrid.Height = window.defaultIndicator.Indicatorgrid.Width = window.localSquareMenu.squareMenuControl.indicatorSmallSize;
                            }
                        }
                        window.localSquareMenu.squareMenuControl.SetSuaremenuStyles(true);
                    }
                }
                else if (menuStyle == MenuStyle.ClassicMenu)
                {
                    if (iconSize == "Large")
                    {
                        window.PSClassicMenuControl.SetClassicMenuType(ClassicMenuControl.ClassicMenuTypes.FixedLarge);
                    }
                    else
                    {
                        window.PSClassicMenuControl.SetClassicMenuType(ClassicMenuControl.ClassicMenuTypes.FixedSmall);
                    }
                    window.PSClassicMenuControl.UpdateClassicMenu(MainTab.currentSettings.PensoftAppSettings.DynamicClassicSettings.Button);
                    window.PSClassicMenuControl.SetClassicMenuItemVisibility();
                }
                else if (menuStyle == MenuStyle.FloatingMenu)
                {
                    window.PSClassicMenuControl.SetClassicMenuType(ClassicMenuControl.ClassicMenuTypes.FloatingSmall);
                    window.PSClassicMenuControl.UpdateClassicMenu(MainTab.currentSettings.PensoftAppSettings.DynamicClassicSettings.Button);
                }
                window.settingsForCurrentWindow.PensoftAppSettings.IconSize = iconSize;
            }
            // With the BigPad2 pen on, every square menu in the App list is resized as well, not
            // only those owned by a board window; this happens only for Square style, and null
            // entries are skipped.
            if (this.IsBigPad2PenOn)
            {
                foreach (KeyValuePair<int, Squaremenu> menu in ((App)System.Windows.Application.Current).squareMenuList)
                {
                    if (menuStyle == MenuStyle.SquareMenu)
                    {
                        if (menu.Value != null)
                        {
                            if (iconSize == "Large")
                            {

                                menu.Value.squareMenuControl.isLargeSquaremenu = true;
                            }
                            else
                            {
                                menu.Value.squareMenuControl.isLargeSquaremenu = false;
                            }
                            menu.Value.squareMenuControl.SetSuaremenuStyles(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the auto eraser flag in every board window's settings, then pushes it to each
        /// Tokoroten view's object canvas. Any exception in that last loop is swallowed, so the
        /// board updates stay in place and the caller continues. This window's drawing canvas is
        /// set separately by the caller.
        /// </summary>
        private void UpdateAutoPenEraseMode(bool autoEraserMode)
        {
            foreach (MainWindow window in ((App)System.Windows.Application.Current).whiteBoardList.Values)
            {
                window.settingsForCurrentWindow.PensoftAppSettings.AutoPenEraserMode = autoEraserMode;
            }
            foreach (MainWindow window in ((App)System.Windows.Application.Current).transparentBoardList.Values)
            {
                window.settingsForCurrentWindow.PensoftAppSettings.AutoPenEraserMode = autoEraserMode;
            }
            try
            {
                foreach (MainWindow window in TokorotenMultipageController.tokorotenViews.Values)
                {
                    window.objectCanvas.SetAutomaticallyFindEraser(autoEraserMode);
                }
            }
            catch { }

        }

        /// <summary>
        /// Compares four touch flags with the App instance; if all match, nothing is written, even
        /// where a window's own settings differ. Otherwise the flags go to App.DefaultSettings, the
        /// App instance and every board window, whose multitouch delegates are re-initialized, and
        /// lastly to this window's drawing canvas.
        /// </summary>
        public virtual void SettingChanged_DualTouch_OR_IsDualTouchOn_IsGestureOn_MultiTouch(ApplicationSettings newSettings)
        {
            if (((App)System.Windows.Application.Current).IsDualTouchOn != newSettings.IsDualTouchOn ||
               ((App)System.Windows.Application.Current).DualTouch != newSettings.DualTouch ||
               ((App)System.Windows.Application.Current).MultiTouch != newSettings.MultiTouch ||
               ((App)System.Windows.Application.Current).IsGestureOn != newSettings.IsGestureOn)
            {
                App.DefaultSettings.PensoftAppSettings.IsDualTouchOn = newSettings.IsDualTouchOn;
                App.DefaultSettings.PensoftAppSettings.DualTouch = newSettings.DualTouch;
                App.DefaultSettings.PensoftAppSettings.IsGestureOn = newSettings.IsGestureOn;
                App.DefaultSettings.PensoftAppSettings.MultiTouch = newSettings.MultiTouch;

                ((App)System.Windows.Application.Current).IsDualTouchOn = newSettings.IsDualTouchOn;
                ((App)System.Windows.Application.Current).IsGestureOn = newSettings.IsGestureOn;
                ((App)System.Windows.Application.Current).DualTouch = newSettings.DualTouch;
                ((App)System.Windows.Application.Current).MultiTouch = newSettings.MultiTouch;

                foreach (MainWindow window in ((App)System.Windows.Application.Current).transparentBoardList.Values)
                {
                    window.IsGestureOn = newSettings.IsGestureOn;
                    window.IsDualTouchOn = newSettings.IsDualTouchOn;
                    window.settingsForCurrentWindow.PensoftAppSettings.IsDualTouchOn = newSettings.IsDualTouchOn;
                    window.settingsForCurrentWindow.PensoftAppSettings.DualTouch = newSettings.DualTouch;
                    window.settingsForCurrentWindow.PensoftAppSettings.IsGestureOn = newSettings.IsGestureOn;
                    window.settingsForCurrentWindow.PensoftAppSettings.MultiTouch = newSettings.MultiTouch;
                    window.multitouchCanvas.InitializeDeligatesForMultiTouch();
                }
                foreach (MainWindow window in ((App)System.Windows.Application.Current).whiteBoardList.Values)
                {
                    window.IsGestureOn = newSettings.IsGestureOn;
                    window.IsDualTouchOn = newSettings.IsDualTouchOn;
                    window.settingsForCurrentWindow.PensoftAppSettings.IsDualTouchOn = newSettings.IsDualTouchOn;
                    window.settingsForCurrentWindow.PensoftAppSettings.DualTouch = newSettings.DualTouch;
                    window.settingsForCurrentWindow.PensoftAppSettings.IsGestureOn = newSettings.IsGestureOn;
                    window.settingsForCurrentWindow.PensoftAppSettings.MultiTouch = newSettings.MultiTouch;
                    window.multitouchCanvas.InitializeDeligatesForMultiTouch();
                }
                drawingCanvas.SetDualTouch(newSettings.DualTouch);
                drawingCanvas.SetIsDualTouchOn(newSettings.IsDualTouchOn);
                drawingCanvas.SetIsMultitouchOn(newSettings.MultiTouch);
            }
        }

        /// <summary>
        /// Maps the square menu mode to a cursor and does nothing for a null menu or menu control.
        /// </summary>
        private void SetCursorByMode(Squaremenu squareMenu, ISMSubmenuControl selectedSubmenuControl = null)
        {
            if (squareMenu == null || squareMenu.squareMenuControl == null)
            {
                return;
            }

            switch (squareMenu.squareMenuControl.Mode)
            {
                case SquareMenuMode.PenMode:
                    this.SetCursor(Cursors.Pen, null);
                    break;

                case SquareMenuMode.SwipeEraser:
                case SquareMenuMode.EraseMode:

                    // Eraser modes use the eraser submenu's own cursor; when no control is passed
                    // in, one is obtained through CreateSubmenuControl for Eraser.
                    if (selectedSubmenuControl == null)
                    {
                        selectedSubmenuControl = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Eraser);
                    }

                    this.SetCursor(selectedSubmenuControl.SubmenuCursor, null);
                    break;

                case SquareMenuMode.AreaEraser:
                case SquareMenuMode.ShapeMode:
                case SquareMenuMode.ShapeEdit:
                case SquareMenuMode.Textbox:
                    this.SetCursor(Cursors.Cross, null);
                    break;

                case SquareMenuMode.Pointer:
                    this.SetCursor(Cursors.Hand, null);
                    break;

                // Any mode not listed above, including Pen modes other than PenMode, falls back to
                // the arrow cursor.
                default:
                    this.SetCursor(Cursors.Arrow, null);
                    break;
            }
        }

    }
}
