/*
 * Holds the pen-menu syncing, shutdown and input-routing parts of the main drawing window.
 * SetPenAttributesFromExternalApp pushes one pen submenu's colour, thickness, tip and pressure
 * mode into the shared drawing attributes daMain, the dynamic renderer's output control and the
 * square menu's properties. CloseSubmenusAndUpdateAllSquareMenu uses it to copy one square menu's
 * mode and pen onto every other menu in the application-wide squareMenuList. Window_Closed
 * detaches handlers, closes the page, optionally deletes the open note and disposes menus, ending
 * with DisposeDrawingCanvas. GetPaths reads path attributes from XML, and ClearTextbox decides on
 * pointer-down whether a text object being edited is removed.
 */
using GallaVan;
using LibDCOSetting;
using LicenseRegistration;
using Microsoft.Win32;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using PenSoft.StickyNotes;
using CustomizeSettingsTool.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using Cursors = System.Windows.Input.Cursors;
using DataObject = System.Windows.DataObject;
using DrawingAttributes = System.Windows.Ink.DrawingAttributes;
using Image = System.Windows.Controls.Image;
using System.Windows.Controls.Primitives;
using PointF = System.Drawing.PointF;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Applies a pen submenu's attributes to drawing and to the given square menu. When no
        /// control is passed, one is created for the first of Pen1, Pen2, Pen3 found in the dynamic
        /// settings list; if none is present nothing pen-related changes and only the classic-menu
        /// step at the end can run. currentButtonIndex becomes the menu's default button and is
        /// passed on to the mode switch.
        /// </summary>
        private void SetPenAttributesFromExternalApp(Squaremenu squareMenu, PenSubmenuControl penSubmenuControl, int currentButtonIndex)
        {

            if (penSubmenuControl == null)
            {
                // settings is created from the application defaults only on first need and then
                // reused by later calls.
                if (settings == null)
                {
                    settings =
                        new DynamicSettings(App.DefaultSettings.PensoftAppSettings.DynamicSettings);
                }

                if (settings.dynamicSettingsList.Contains(Squaremenu.SubSquareMenu.Pen1))
                {
                    penSubmenuControl = CreateSubmenuControl(squareMenu,
                        Squaremenu.SubSquareMenu.Pen1) as PenSubmenuControl;
                }

                else if (settings.dynamicSettingsList.Contains(Squaremenu.SubSquareMenu.Pen2))
                {
                    penSubmenuControl = CreateSubmenuControl(squareMenu,
                        Squaremenu.SubSquareMenu.Pen2) as PenSubmenuControl;
                }

                else if (settings.dynamicSettingsList.Contains(Squaremenu.SubSquareMenu.Pen3))
                {
                    penSubmenuControl = CreateSubmenuControl(squareMenu,
                        Squaremenu.SubSquareMenu.Pen3) as PenSubmenuControl;
                }

            }
            if (penSubmenuControl != null)
            { 
                // The menu's default button and primary mode must be set before the mode switch
                // further down, which uses the same button index.
                squareMenu.squareMenuControl.defaultButtonIndex = currentButtonIndex;
                squareMenu.squareMenuControl.PrimaryMode = penSubmenuControl.SubmenuSquareMenuMode;
                // A separate attribute object receives a copy of the current values and is handed
                // to SetPenPropertiesFromExternalApp below.
                var penAttributes = new PenSubmenuControlAttributes();
                Color traceColor = penSubmenuControl.CurrentPenAttributes.PenColor;
                daMain.StylusTip = GetStylusTip(penSubmenuControl.CurrentPenAttributes.PenType);
                daMain.Color = traceColor;
                daMain.Height = daMain.Width = (float)penSubmenuControl.CurrentPenAttributes.PenThickness;
                daMain.FitToCurve = penSubmenuControl.CurrentPenAttributes.IsPenSmoothing;


                squareMenu.squaremenuProperties.PenAttributes.PenColor = penSubmenuControl.CurrentPenAttributes.PenColor;
                squareMenu.squaremenuProperties.PenAttributes.PenThickness = penSubmenuControl.CurrentPenAttributes.PenThickness;
                squareMenu.squaremenuProperties.PenAttributes.PenType = penSubmenuControl.CurrentPenAttributes.PenType;
                squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent = penSubmenuControl.CurrentPenAttributes.IsPenTranslucent;
                squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing = penSubmenuControl.CurrentPenAttributes.IsPenSmoothing;

                penAttributes.PenColor = penSubmenuControl.CurrentPenAttributes.PenColor;
                penAttributes.PenThickness = penSubmenuControl.CurrentPenAttributes.PenThickness;
                penAttributes.PenType = penSubmenuControl.CurrentPenAttributes.PenType;
                penAttributes.IsPenTranslucent = penSubmenuControl.CurrentPenAttributes.IsPenTranslucent;
                penAttributes.IsPenSmoothing = penSubmenuControl.CurrentPenAttributes.IsPenSmoothing;
                
                
                // Only pressure-sensitive and brush pens use stylus pressure; every other pen type
                // draws at a fixed width. Example: PenType Brush gives IgnorePressure false and
                // the Brush.png icon below, while any non-pressure, non-brush type gives true and
                // Pen.png.
                if (squareMenu.squaremenuProperties.PenAttributes.PenType == PenPropertyEventArgs.PenType.PressureSensitive || 
                    squareMenu.squaremenuProperties.PenAttributes.PenType == PenPropertyEventArgs.PenType.Brush)
                {
                    squareMenu.squaremenuProperties.PenAttributes.IgnorePressure = false;
                }
                else
                {
                    squareMenu.squaremenuProperties.PenAttributes.IgnorePressure = true;
                }
                // The submenu control's own attributes take the same pressure flag, so the
                // control, the menu properties and the output control below all agree.
                penSubmenuControl.CurrentPenAttributes.IgnorePressure = squareMenu.squaremenuProperties.PenAttributes.IgnorePressure;             
                // The dynamic renderer keeps one output control per submenu Id; when one exists,
                // its attributes are updated together with daMain so live strokes match the
                // finished ink.
                OutputControl oc = inputdynamicRenderer.GetOutputControl(penSubmenuControl.Id);
                string penImage;
                if (oc != null)
                {
                    oc.da.StylusTip = daMain.StylusTip = GetStylusTip(squareMenu.squaremenuProperties.PenAttributes.PenType);
                    oc.da.Color = daMain.Color = penSubmenuControl.CurrentPenAttributes.PenColor;
                    oc.da.Height = oc.da.Width = daMain.Width = daMain.Height = penSubmenuControl.CurrentPenAttributes.PenThickness;
                    oc.da.FitToCurve = daMain.FitToCurve = true;
                    oc.da.IgnorePressure = penSubmenuControl.CurrentPenAttributes.IgnorePressure;
                    // The renderer receives a clone, so later edits to oc.da do not reach the
                    // renderer until they are assigned again.
                    oc.dr.DrawingAttributes = oc.da.Clone();
                }

                // The icon path is chosen from the pen type: Brush.png for brush pens, Pen.png for
                // everything else, both under the shared icon base path.
                if (penSubmenuControl.CurrentPenAttributes.PenType == PenPropertyEventArgs.PenType.Brush)
                {
                    penImage = Globals.IconImageBasePath + "Brush.png";
                }
                else
                {
                    penImage = Globals.IconImageBasePath + "Pen.png";
                }

                daMain.IgnorePressure = penSubmenuControl.CurrentPenAttributes.IgnorePressure = squareMenu.squaremenuProperties.PenAttributes.IgnorePressure;
                SetCursor(penSubmenuControl.SubmenuCursor);
                // The collected attributes are handed to the control first; its image path and
                // icon are then set from the pen type chosen above.
                penSubmenuControl.SetPenPropertiesFromExternalApp(penAttributes);
                penSubmenuControl.CurrentPenAttributes.PenImage = penImage;
                penSubmenuControl.IconImage =
                    new BitmapImage(new Uri(penImage,
                            UriKind.RelativeOrAbsolute));
                squareMenu.squareMenuControl.SelectedPenSubmenuControl = penSubmenuControl;
                // Switching the menu into pen mode comes after the selected control is stored, and
                // the stylus is engaged only once the attributes are in place.
                squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.PenSubmenu, currentButtonIndex);
                EngaugeStylus();
                penSubmenuControl.SetSquaremenuIcon(System.Windows.Media.Brushes.Black);
                SetBtnBackGroundFromExtApp(penSubmenuControl, squareMenu);
            }

            // With the second big-pad pen active and the classic menu style, every square menu is
            // also put into pen mode.
            if (IsBigPad2PenOn)
            {
                if (MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                {
                    SetAllSquaremenuMode(SquareMenu.SquareMenuMode.PenSubmenu, squareMenu.squaremenuProperties, false);
                }
            }
        }

        /// <summary>
        /// Copies the mode of the given square menu onto every menu in the application's
        /// squareMenuList whose key is above zero. The mode test reads the source menu, not the
        /// loop's menu, so for popup, completion popup, closed, move or sticky-note modes no menu
        /// is touched at all.
        /// </summary>
        private void CloseSubmenusAndUpdateAllSquareMenu(Squaremenu squareMenu)
        {

            foreach (System.Collections.Generic.KeyValuePair<int, Squaremenu> kv in ((PenSoft.App)System.Windows.Application.Current).squareMenuList)
            {
                if (kv.Key > 0)
                {
                    Squaremenu sqmenu = kv.Value;

                    if (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.PopUpMenu &&
                        squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.OperationCompletePopup &&
                        squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.Closed &&
                        squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.Move &&
                        squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.StickyNoteMode)
                    {
                        // Each target menu is zoomed out and has every submenu unloaded except the
                        // magnifier, then all submenus are loaded again before the mode is
                        // applied.
                        sqmenu.squareMenuControl.ZoomOut();
                        // ToList iterates over a copy of the entries, so unloading does not
                        // enumerate the live collection.
                        sqmenu.subMenuControlList.ToList().ForEach(p =>
                        {
                            if (p.Value != null)
                            {
                                if (p.Key != Squaremenu.SubSquareMenu.Magnifier)
                                {
                                    p.Value.UnloadSubmenu();
                                }
                            }
                        });
                        this.LoadAllSubmenuControl(sqmenu);
                        if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.PenSubmenu)
                        {
                            PenSubmenuControl penSubmenuControl =
                                squareMenu.squareMenuControl.SelectedPenSubmenuControl as PenSubmenuControl;
                            // Pen1 is the default key for when no pen control is selected.
                            Squaremenu.SubSquareMenu key = Squaremenu.SubSquareMenu.Pen1;

                            if (penSubmenuControl != null)
                            {
                                // The selected pen's key in the source menu is used to find the
                                // matching pen control in the target menu, so the same pen slot is
                                // chosen on every menu.
                                key = squareMenu.subMenuControlList
                                    .FirstOrDefault(x => x.Value == penSubmenuControl)
                                    .Key;
                                // The pen's button index is read from the source menu and reused
                                // for each target, which keeps the same button highlighted
                                // everywhere.
                                int currentButtonIndex = GetPenIndex(squareMenu, penSubmenuControl);
                                PenSubmenuControl clonePenSubmenuControl = null;

                                clonePenSubmenuControl = sqmenu.subMenuControlList[key] as PenSubmenuControl;

                                if (clonePenSubmenuControl != null)
                                {
                                    // The target's mode is set with index -1 first, then
                                    // SetPenAttributesFromExternalApp applies the pen and switches
                                    // mode again with the real index.
                                    sqmenu.squareMenuControl.SetSquareMenuCurrentMode(
                                        squareMenu.squareMenuControl.Mode,
                                        -1);
                                    SetPenAttributesFromExternalApp(sqmenu, clonePenSubmenuControl, currentButtonIndex);
                                }
                            }
                        }
                        else
                        {
                            // Non-pen modes are copied as they are, with index -1.
                            sqmenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.squareMenuControl.Mode,
                                -1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unloads every non-null submenu of the given menu through SubMenuBase and then empties
        /// its submenu list; a null menu is ignored. Each entry is expected to be a SubMenuBase,
        /// since the cast is not checked.
        /// </summary>
        public void UnloadAllSubMenus(Squaremenu sqMenu)
        {
            if (sqMenu != null)
            {
                sqMenu.subMenuControlList.ToList().ForEach(p =>
                {
                    if (p.Value != null)
                    {
                        ((SubMenuBase)p.Value).Unload();
                    }
                });
                sqMenu.subMenuControlList.Clear();
            }
        }

        /// <summary>
        /// Detaches this window's handlers from the context menu's property submenus and unloads
        /// them. Pen, shape and font property submenus are handled; any other type is left as it is
        /// but still removed when the list is cleared at the end.
        /// </summary>
        public void UnloadContextMenus()
        {
            if (contextMenu == null)
            {
                return;
            }
            foreach (UserControl menu in contextMenu.PropertySubmenuList)
            {
                if (menu is PenPropertySubmenuControl)
                {
                    PenPropertySubmenuControl penControl =
                        (PenPropertySubmenuControl)menu;
                    // The pen submenu has its handler removed before Unload, while the shape and
                    // font submenus are unloaded first and detached afterwards.
                    penControl.OnPenPropertyAttributeChanged -=
                        new EventHandler<PenPropEventArgs>
                            (penProp_OnPenPropertyAttributeChanged);
                    penControl.Unload();
                }
                else if (menu is ShapePropertySubmenuControl)
                {
                    ShapePropertySubmenuControl shapeControl = (ShapePropertySubmenuControl)menu;
                    shapeControl.Unload();
                    shapeControl.OnShapeSelection -=
                        new EventHandler<PropShapePropertyEventArgs>
                            (shapeProp_OnShapeSelection);
                }
                else if (menu is FontPropertySubmenuControl)
                {
                    FontPropertySubmenuControl fontCtrl =
                        (FontPropertySubmenuControl)menu;
                    fontCtrl.Unload();
                    fontCtrl.FontPropertyAttributesChanged -=
                        new EventHandler<FontPropEventArgs>
                            (textProp_FontPropertyAttributesChanged);
                }
            }
            contextMenu.PropertySubmenuList.Clear();
        }

        /// <summary>
        /// Runs when the window closes. An abrupt close returns at once and leaves every
        /// subscription in place. A reboot skips removal from the window list, canvas handler
        /// detaching, closing the page and deleting the note, but still runs the menu and handler
        /// cleanup below.
        /// </summary>
        internal void Window_Closed(object sender, EventArgs e)
        {
            if (AbruptlyClosed)
            {
                return;
            }
            if (!IsRebooting)
            {
                // The window is removed from the application's window list under its number, so
                // later lookups by that number find nothing.
                if (((PenSoft.App)System.Windows.Application.Current).squareMenuWindowList.ContainsKey(windowNumber))
                {
                    ((PenSoft.App)System.Windows.Application.Current).squareMenuWindowList.Remove(windowNumber);
                }
                Touch.FrameReported -= new TouchFrameEventHandler(Touch_FrameReported);

                this.drawingCanvas.Loaded -= new RoutedEventHandler(DrawingCanvas_Loaded);
                this.drawingCanvas.SizeChanged -= new SizeChangedEventHandler(drawingCanvas_SizeChanged);
                this.drawingCanvas.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(DrawingCanvas_PreviewMouseDown);
                this.drawingCanvas.PreviewMouseMove -= new MouseEventHandler(DrawingCanvas_PreviewMouseMove);
                this.drawingCanvas.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(DrawingCanvas_PreviewMouseUp);
                this.drawingCanvas.PreviewTouchDown -= new EventHandler<TouchEventArgs>(drawingCanvas_PreviewTouchDown_1);
                this.drawingCanvas.PreviewTouchMove -= new EventHandler<TouchEventArgs>(drawingCanvas_PreviewTouchMove_1);
                this.drawingCanvas.PreviewTouchUp -= new EventHandler<TouchEventArgs>(drawingCanvas_PreviewTouchUp_1);
                this.drawingCanvas.PreviewStylusDown -= new StylusDownEventHandler(drawingCanvas_PreviewStylusDown_1);
                this.drawingCanvas.PreviewStylusMove -= new StylusEventHandler(drawingCanvas_PreviewStylusMove_1);
                this.drawingCanvas.PreviewStylusUp -= new StylusEventHandler(drawingCanvas_PreviewStylusUp_1);

                this.drawingCanvas.MouseLeave -= new MouseEventHandler(drawingCanvas_MouseLeave);
                drawingCanvas.StylusLeave -= new StylusEventHandler(drawingCanvas_StylusLeave);
                drawingCanvas.StylusEnter -= new StylusEventHandler(drawingCanvas_StylusEnter);

                // canvasUpdatedEvent is only detached when it was stored, since no handler was
                // kept otherwise.
                if (canvasUpdatedEvent != null)
                {
                    objectCanvas.OnSHPenCanvasUpdated -= canvasUpdatedEvent;
                }

                // The page is closed before the object canvas is disposed.
                objectCanvas.ClosePage(true);
                objectCanvas.DisposeObjectCanvas();
                
                CustomizeSettingsTool.Models.CustomSettings settings = ((App)Application.Current).CustomSettingsData;
                // In Tokoroten mode the open note is never deleted.
                if (((App)Application.Current).ApplicationMode != App.AppMode.Tokoroten)
                {
                    // The note is cleaned up when confirmation is off, when a new window is being
                    // created, or when confirmation is on and the settings mark the data for
                    // removal. Example: confirmation on, IsDataToBeRemoved false and
                    // createNewWindow false keeps the note.
                    if ((settings.ConfirmToSaveDiscarded && settings.IsDataToBeRemoved) || (!settings.ConfirmToSaveDiscarded || this.createNewWindow))
                    {
                        DoCleanupTaskforOpenNote();
                    }
                }
            }

            // The new-window flag is reset and the Closed handler removed from itself, so a later
            // close of this instance does not run this cleanup again.
            this.createNewWindow = false;
            this.Closed -= new EventHandler(this.Window_Closed);
            this.Deactivated -= new EventHandler(Window_Deactivated_1);
            // Every square menu in the application list is unregistered from this window, not only
            // the local one, since they all have this window's handlers attached.
            foreach (Squaremenu sq in ((PenSoft.App)System.Windows.Application.Current).squareMenuList.Values)
            {
                this.UnRegisterSquarMenuAndSubMenus(sq);

                if (sq.squareMenuControl != null)
                {
                    sq.squareMenuControl.OnLongPressIndicatorShown -= new
                    System.EventHandler<SquareMenu.SHSquareMenuEventArgs>(squareMenuControl_OnLongPressIndicatorShown);
                }
            }

            this.UnloadContextMenus();
            this.UnRegisterSquarMenuAndSubMenus(localSquareMenu);
            // Outside Tokoroten mode the local menu's submenus are unloaded; in Tokoroten mode
            // they are kept.
            if (((PenSoft.App)System.Windows.Application.Current).ApplicationMode != App.AppMode.Tokoroten)
            {
                this.UnloadAllSubMenus(localSquareMenu);
            }

            if (localSquareMenu != null && localSquareMenu.squareMenuControl != null)
            {
                localSquareMenu.squareMenuControl.OnSHSquareMenuClick -= new EventHandler<SquareMenu.SHSquareMenuEventArgs>(this.SquareMenuControl_OnSHSquareMenuClick);
                localSquareMenu.squareMenuControl.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(squareMenuControl_PropertyChanged);
                localSquareMenu.squareMenuControl.OnLongPressIndicatorShown -=
                new EventHandler<SquareMenu.SHSquareMenuEventArgs>(squareMenuControl_OnLongPressIndicatorShown);

                // The local menu's lists are emptied and the menu control is disposed before the
                // menu itself; this too is skipped in Tokoroten mode.
                if (((PenSoft.App)System.Windows.Application.Current).ApplicationMode != App.AppMode.Tokoroten)
                {
                    localSquareMenu.subMenuControlList.Clear();
                    localSquareMenu.squareMenuControl.SquareMenuButtonAssignmentList.Clear();
                    localSquareMenu.squareMenuControl.Dispose();
                    localSquareMenu.Dispose();
                }               
            }
            if (PSClassicMenuControl != null)
            {
                // The classic menu's last selected submenu is cleared only when it is a
                // SubMenuBase.
                if (PSClassicMenuControl.previousSelected != null && PSClassicMenuControl.previousSelected.ClassicSubmenuCtrl is SubMenuBase)
                {
                    (PSClassicMenuControl.previousSelected.ClassicSubmenuCtrl as SubMenuBase).Clear();
                }
                if (PSClassicMenuControl.LongpressMenu != null)
                {
                    PSClassicMenuControl.LongpressMenu.LongPressmanager.OnLongPressUIElementShown -=
        new EventHandler<EventArgs>(longPressmanager_OnLongPressUIElementShown);
                }
                // The classic menu is disposed here, but its selection and orientation handlers
                // are detached further down, after the progress window is hidden.
                PSClassicMenuControl.Dispose();
            }
            this.StateChanged -= new EventHandler(Window_StateChanged);
            this.SizeChanged -= new SizeChangedEventHandler(Window_SizeChanged_1);
            if (this.ImportImageNotifier != null)
            {
                ImportImageNotifier.OnImageAdded -= this.ImportImageNotifier_OnImageAdded;
            }
            this.Activated -= new EventHandler(Window_Activated_1);
            SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEvents_DisplaySettingsChanged);
            SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(SystemEvents_UserPreferenceChanged);
            // Any progress window still open is hidden as part of closing.
            LibProgressWindow.LibProgressWindow.HideProgressWindow(false);
            if (PSClassicMenuControl != null)
            {
                PSClassicMenuControl.onClassicmenuSelectedEventHandler -=
         new EventHandler<ClassicMenuControl.ClassicmenuPropertyEventArgs>(PSClassicMenuControl_onClassicmenuSelectedEventHandler);

                this.PSClassicMenuControl.OnClassicMenuOrientationChange -=
                            new ClassicMenuControl.OrientationChange(
                                PSClassicMenuControl_OnClassicMenuOrientationChange);


            }
          
            this.multitouchCanvas.OnScaleFactorChanged -= new MultiTouchCanvas.ScaleFactorChanged(multitouchCanvas_OnScaleFactorChanged);
            this.PreviewKeyDown -= new KeyEventHandler(this.MainWindow_PreviewKeyDown);
            if (contextMenu != null)
            {
                contextMenu.OnMenuItemSelection -= new EventHandler<ContextMenuEventArgs>
                    (contextMenu_OnMenuItemSelection);
            }
            #region Notemanager events removal
            // Every note-manager and thumbnail event wired to this window is detached so the
            // manager holds no references to the closed window.
            PSNoteManager.AddPageClick -= PSNoteManager_NoteManagerAddClick;
            PSNoteManager.PreviousPageClick -= PSNoteManager_PreviousPageClick;
            PSNoteManager.NextPageClick -= PSNoteManager_NextPageClick;
            PSNoteManager.PageThumbnailsControl.ShowThumbnailClick -= PSNoteManager_ShowThumbnailClick;
            PSNoteManager.PageThumbnailsControl.PageClicked -= PSNoteManager_PageClicked;
            PSNoteManager.PageThumbnailsControl.MultiOperationSelected -= PSNoteManager_MultiOperationSelected;
            PSNoteManager.MinimizeClick -= PSNoteManager_MinimizeClick;
            PSNoteManager.RestoreDown -= PSNoteManager_RestoreDownClick;
            PSNoteManager.ExitClick -= PSNoteManager_ExitClick;
            PSNoteManager.BoardListClicked -= PSNoteManager_BoardListClicked;
            PSNoteManager.SearchButtonClick -= PSNoteManager_SearchButtonClick;
            PSNoteManager.ExitSearchButtonClick -= PSNoteManager_ExitSearchButtonClick;
            PSNoteManager.SearchNextClick -= PSNoteManager_SearchNextClick;
            PSNoteManager.SearchPreviousClick -= PSNoteManager_SearchPreviousClick;
            PSNoteManager.SearchTextBoxFocus -= PSNoteManager_SearchTextBoxFocus;
            PSNoteManager.SettingsNoteManager -= PSNoteManager_SettingsNoteManager;
            PSNoteManager.SWitchButtonClick -= PSNoteManager_SWitchButtonClick;            
            #endregion

            if (BoardListctrl != null)
            {
                BoardListctrl.WindowButtonClicked -= BoardListctrl_WindowButtonClicked;

                BoardListctrl.Unload();
            }

            // The restore window is closed first, then its minimize handler is detached and
            // Cleanup runs.
            if (restoreWinHdlr != null)
            {
                restoreWinHdlr.CloseWindow();
            }

            if (restoreWinHdlr != null)
            {
                restoreWinHdlr.OnMinimizeEvent -= 
                    restoreWinHdlr_OnMinimizeEvent;
                restoreWinHdlr.Cleanup();
            }
            if (penSoftSettings != null)
            {
                // The settings panel's popups are closed and the panel taken out of the root grid
                // only if it is still a child there; the reference is dropped either way.
                if (RootGrid.Children.Contains(penSoftSettings))
                {
                    penSoftSettings.CloseAllPopUps();
                    RootGrid.Children.Remove(penSoftSettings);
                }

                penSoftSettings.OnSettingsChanged -= new
                    EventHandler<SettingsChangedEventArgs>(penSoftSettings_OnSettingsChanged);

                penSoftSettings = null;
            }

            // The drawing canvas is disposed last, after every handler that could reach it has
            // been detached.
            DisposeDrawingCanvas();
        }
        #region dispose implementation
        /// <summary>
        /// Clears and releases the canvas-related objects in a fixed order: UI children, daMain,
        /// selection lists, multitouch children, sticky-note and bookmark controllers, then the
        /// drawing canvas itself. Any exception is swallowed, so a failure part way leaves the
        /// later steps, including clearing SubGrid, undone.
        /// </summary>
        public void DisposeDrawingCanvas()
        {
            try
            {
                if (UICanvas != null)
                {
                    this.UICanvas.Children.Clear();
                }
                if (null != daMain)
                {
                    daMain = null;
                }
                if (drawingCanvas != null)
                {
                    // Both selection lists are emptied before the canvas is disposed.
                    drawingCanvas.selectedObjectList.Clear();
                    drawingCanvas.selectedTextObjectList.Clear();
                }
                if (multitouchCanvas != null)
                {
                    this.multitouchCanvas.Children.Clear();
                }
                if (stickyNoteController != null)
                {
                    stickyNoteController = null;
                }

                if (bookMarkController != null)
                {
                    bookMarkController = null;
                }
                if (drawingCanvas != null)
                {
                    drawingCanvas.Dispose();
                }
                this.SubGrid = null;
            }
            catch (Exception ex)
            { }
        }
        #endregion
        /// <summary>
        /// Closes the open note and deletes both its controller and its stored note through the pen
        /// controller singleton. noteController must be non-null on entry. The id and a reference
        /// to the controller are captured first because the field is set to null before the
        /// deletions run.
        /// </summary>
        internal void DoCleanupTaskforOpenNote()
        {
            Sharp.RenbeTix.SHPenData.NoteId curNoteId = noteController.GetNoteId();
            SHPenNoteController closedNoteController = noteController;
            noteController.CloseNote();
            noteController = null;
            Sharp.RenbeTix.ElnoVo.SHPenController.GetInstance().DeleteNoteController(closedNoteController);
            Sharp.RenbeTix.ElnoVo.SHPenController.GetInstance().DeleteNote(curNoteId);
        }

        /// <summary>
        /// Reads fileName and returns the given attribute's value from each element named node, in
        /// document order. A path with a PDF extension, in any case, is added only while the
        /// license is valid. Any exception, including a missing file or an element without that
        /// attribute, ends reading, and the paths gathered so far are returned.
        /// </summary>
        internal List<string> GetPaths(string fileName, string node, string attribute)
        {
            List<string> paths = new List<string>();
            try
            {
                XmlReader reader = XmlReader.Create(fileName);

                while
                    (reader.Read())
                {
                    if (reader.Name.Equals(node))
                    {
                        if (reader.NodeType == System.Xml.XmlNodeType.Element)
                        {
                            String
                                path = reader.GetAttribute(attribute);

                            // Example: "a.pdf" is kept only with a valid license, while "a.png" is
                            // always kept.
                            if (System.IO.Path.GetExtension(path).ToUpperInvariant() != ".PDF" || ((App)System.Windows.Application.Current).licenseContoller.GetIsLicenseValid() == true)
                            {
                                paths.Add(path);
                            }
                        }
                    }
                }
                reader.Close();
            }
            catch (System.Exception)
            { }

            return paths;
        }


        /// <summary>
        /// Mouse, touch and stylus presses on the root grid are routed alike to ClearTextbox with
        /// the event source.
        /// </summary>
        private void RootGrid_PreviewMouseDown_1(object sender, MouseButtonEventArgs e)
        {
            ClearTextbox(e.Source);
        }

        private void RootGrid_PreviewTouchDown_1(object sender, TouchEventArgs e)
        {
            ClearTextbox(e.Source);
        }

        private void RootGrid_PreviewStylusDown_1(object sender, StylusDownEventArgs e)
        {
            ClearTextbox(e.Source);
        }

        /// <summary>
        /// Decides on a press whether the text object being edited is removed. Finger selection on
        /// the exact drawing-canvas type with the square-menu style returns at once when any square
        /// menu has no previous submenu or had a shape or all-functions submenu. Otherwise, with
        /// hit objects present, each non-text hit outside the selection control removes the text
        /// object; with no hits, only a press on the square menu's main control does.
        /// </summary>
        private void ClearTextbox(object source)
        {
            // The type test uses exact equality, so subclasses of SHDrawingCanvas do not take this
            // early-return path.
            if (typeof(SHDrawingCanvas) == source.GetType() && IsSelectWithFinger() && MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.MenuStyle && ((App)System.Windows.Application.Current).squareMenuList != null)
            {
                foreach (Squaremenu squareMenu in ((App)System.Windows.Application.Current).squareMenuList.Values)
                {
                    if (squareMenu.squareMenuControl.previousSelectedSubmenu == null ||
                            squareMenu.squareMenuControl.previousSelectedSubmenu is ShapeSubmenuControl ||
                            squareMenu.squareMenuControl.previousSelectedSubmenu is AllFunctionControl)
                    {
                        return;
                    }
                    
                }
            }

            if (hitObjects.Count != 0)
            {
                // RemoveTextObject can run once per non-text hit object, so several hits call it
                // several times.
                foreach (var objectInfo in hitObjects.Reverse())
                {

                    ObjectTypes objectType = objectInfo.Id.ObjectType;
                    if (!(source is ObjectSelectionControl.SelectionControl) && objectType != ObjectTypes.Text)
                    {
                        RemoveTextObject(true);
                    }
                }
            }
            // The count is read again because the removals above may have changed hitObjects.
            if (hitObjects.Count == 0)
            {
                if (!(source is ObjectSelectionControl.SelectionControl))
                {
                    if (source is SquareMenu.SquareMenuMainControl)
                    {
                        RemoveTextObject(true);
                    }
                }
            }
        }


    }
}
