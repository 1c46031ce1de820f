/*
 * Keeps MainWindow's square menus in step with pen settings, rectangle selection and show/hide
 * requests, and detaches them when they are torn down. Pen attributes go into the Pen1 submenu of
 * the local menu and of each app-wide menu whose key is not 0. Rectangle selection makes the
 * output control's color transparent during a drag and brings the saved color back only when a
 * non-empty region completes. State changes zoom a menu in or out and unload its open submenus.
 * Unregistering removes a menu and its submenus from UICanvas and detaches the handlers listed for
 * each submenu key, and GetTopLevelWindow walks the top-level windows to decide whether to start a
 * timer.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Windows.Interactivity;
using Color = System.Windows.Media.Color;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Ink;
using Path = System.Windows.Shapes.Path;
using Pen = System.Drawing.Pen;
using Point = System.Windows.Point;
using Cursor = System.Windows.Input.Cursor;
using System.Drawing.Imaging;
using System.Windows.Threading;
using System.Windows.Interop;
using SquareMenu;
using System.Windows.Media.Animation;
using System.DirectoryServices;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Windows.Input.StylusPlugIns;       //3.8.2.0 ペン情報取得対応
using Sharp.RenbeTix.ElnoVo.MisaZo;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {
        #region SetSquareMenuGridButtons

        /// <summary>
        /// Pushes one set of pen attributes into the Pen1 submenu of localSquareMenu and then of
        /// every entry in the app's squareMenuList except key 0, reinitializing each menu's buttons
        /// afterwards.
        /// </summary>
        private void SetPen1Attributes(PenSubmenuControlAttributes penPropertyToBeSet)
        {
            // Any exception is swallowed, including one thrown by a failed Pen1 cast. It also ends
            // the loop, so menus later in the list keep their old attributes.
            try
            {
                // The local menu is updated only when it, its main control and a Pen1 entry all
                // exist. If any is missing, the method still goes on to the app-wide list.
                if ( localSquareMenu != null && localSquareMenu.squareMenuControl != null && localSquareMenu.subMenuControlList.ContainsKey(Squaremenu.SubSquareMenu.Pen1))
                {
                    (localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Pen1] as PenSubmenuControl).SetPenAttributes(penPropertyToBeSet);
                    // Runs after the attributes are set, so the buttons are reinitialized from the
                    // new values.
                    localSquareMenu.squareMenuControl.InitButtonUserControls(false);
                }
                // Walks the application-wide dictionary of square menus keyed by int, which is
                // separate from localSquareMenu.
                foreach (KeyValuePair<int, Squaremenu> sqMenu in ((App)System.Windows.Application.Current).squareMenuList)
                {
                    //3.7.0.5 (final) When squaremenu.squareMenuId is 0, it means in Inking/Focus state. Do not proceed further.
                    //Reason: Sq menu setting are as in the previous sq menu. For eg in sq 5 (focus) state, pen colour selected was red.
                    // then in inking state, colour was black. Problem was on focus state, it was being reset back to red.
                    if (sqMenu.Key != 0)
                    {
                        Squaremenu subMenu = sqMenu.Value;
                        if (subMenu.subMenuControlList.ContainsKey(Squaremenu.SubSquareMenu.Pen1))
                        {
                            // If the Pen1 slot holds something other than a PenSubmenuControl,
                            // SetSquareMenuGridButtons is run on that menu first. The cast below
                            // depends on the slot holding a PenSubmenuControl afterwards;
                            // otherwise it yields null and the call throws into the catch.
                            if(!(subMenu.subMenuControlList[Squaremenu.SubSquareMenu.Pen1] is PenSubmenuControl))
                            {
                                SetSquareMenuGridButtons(subMenu);
                            }
                            (subMenu.subMenuControlList[Squaremenu.SubSquareMenu.Pen1] as PenSubmenuControl).SetPenAttributes(penPropertyToBeSet);
                            subMenu.squareMenuControl.InitButtonUserControls(false);
                        }
                      
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion
        #region HandleRectSelection

        /// <summary>
        /// Drives a rubber-band selection for one device's square menu from down/move/up events and
        /// returns the finished rectangle. Down and move events return a default Rect, and only an
        /// up event can return a real region.
        /// </summary>
        private Rect HandleRectSelection(EventType eventType, Point pLoc, bool isMoving, Squaremenu squareMenu)
        {
            Rect selectedRegion = new Rect();
            // The output control is looked up by the square menu's DeviceId. When none exists,
            // nothing is hidden and a default Rect is returned.
            OutputControl op = inputdynamicRenderer.GetOutputControl(squareMenu.squareMenuControl.DeviceId);

            if (op == null)
            {
                return selectedRegion;
            }
            //3.7.0.9 Save の最中はCanvasを見えなくする
            if (op.da.Color != Colors.Transparent)
            {
                // The color is saved only when it is not already transparent, so later calls in
                // the same drag keep the original. Example: a down event saves Black and sets
                // Transparent; the move events then see Transparent and leave Black in
                // previousColor.
                previousColor = op.da.Color;
            }
            // The canvas is made transparent on every event, including the up event, before the
            // switch runs.
            op.da.Color = Colors.Transparent;

            switch (eventType)
            {
                // Each branch acts only while selectedObjectList is empty, so pressing on or
                // dragging an already selected object does not start or resize a selection
                // rectangle.
                case EventType.MouseDown:
                case EventType.StylusDown:
                    //3.6.2.8 Moved here from MouseMove, so when object is selecteFd, the selection rect wont spawn
                    //  Selected EntryPoint, before anychild member in Popup are triggered to be moved

                    if (this.drawingCanvas.selectedObjectList.Count == 0)
                    {
                        UICanvas.InitilizeSelectonRectangle(squareMenu, pLoc);
                    }
                    break;
                case EventType.MouseMove:
                case EventType.StylusMove:
                    if (this.drawingCanvas.selectedObjectList.Count == 0)
                    {
                        // Stretches the rectangle started on the down event to the current point.
                        UICanvas.SetSelectionRectangleBounds(squareMenu, pLoc);
                    }
                    break;
                case EventType.MouseUp:
                case EventType.StylusUp:
                    if (this.drawingCanvas.selectedObjectList.Count == 0)
                    {
                        // The region is taken from UICanvas before DisEngauge is called. Reversing
                        // the order would read the rectangle after the selection has been
                        // released.
                        selectedRegion = UICanvas.CompleteRectangleSelection(squareMenu);
                        UICanvas.DisEngauge();
                        //3.7.0.9
                        if (selectedRegion != new Rect())
                        {
                            // The saved color comes back only when the region differs from the
                            // default Rect, meaning zero position and zero size. A click with no
                            // drag returns the default Rect and leaves the canvas transparent
                            // after this call.
                            op.da.Color = previousColor;
                        }
                    }
                    break;
              }
            // Returns the default Rect for down and move events and for up events while objects
            // are selected.
            return selectedRegion;
        }
        #endregion

        #region SetSquareMenuState
        /// <summary>
        /// Shows or hides the square menu for a device, then unloads its submenus if the menu ends
        /// up in Inking or FocusState. An unknown DeviceId does nothing.
        /// </summary>
        private void SetSquareMenuState(int DeviceId, Boolean showSqMenu)
        {
            var sqMenu = RetrieveSquareMenu(DeviceId);
            //3.8.2.1 Fix for Focusmode旗ボタンタッチ無音化
            if (sqMenu != null)
            {
                // A menu in FocusState is never zoomed here, so show/hide requests leave it as it
                // is.
                if (sqMenu.squareMenuControl.SqmenuState != SquareMenu.SquareMenuMainControl.SquaremenuState.FocusState)
                {
                    //3.8.1.0 Sqメニューがピンドメニューの場合は表示ボタンをタッチしても表示しない仕様に修正。コントロールパネルの 表示/非表示は引き続き動作。
                    if (showSqMenu && !App.IsPinned)
                    {
                        // With a show request on an unpinned app, the menu zooms in unless it is
                        // in NoteState, where it zooms out instead.
                        if (sqMenu.squareMenuControl.SqmenuState != SquareMenu.SquareMenuMainControl.SquaremenuState.NoteState)
                        {
                            sqMenu.squareMenuControl.ZoomIn(0);
                        }
                        else
                        {
                            sqMenu.squareMenuControl.ZoomOut();
                        }
                    }
                    else
                    {
                        // Hide requests, and show requests while App.IsPinned is true, both zoom
                        // out.
                        sqMenu.squareMenuControl.ZoomOut();
                    }
                }
                // The state is read after the zoom calls, so a state set by ZoomIn or ZoomOut
                // decides whether submenus are unloaded.
                if (SquareMenu.SquareMenuMainControl.SquaremenuState.Inking == sqMenu.squareMenuControl.SqmenuState || SquareMenu.SquareMenuMainControl.SquaremenuState.FocusState == sqMenu.squareMenuControl.SqmenuState)
                {
                    // Iterates a copy of the submenu dictionary. Null entries and the Magnifier
                    // are skipped, so the magnifier stays loaded.
                    sqMenu.subMenuControlList.ToList().ForEach(p =>
                    {
                        if (p.Value != null && p.Key != Squaremenu.SubSquareMenu.Magnifier) //2.9.1 アクティブ時のみ隠す。
                        {
                            p.Value.UnloadSubmenu();
                        }
                    });
                    // The board list is unloaded separately because it is not part of
                    // subMenuControlList.
                    if (PSNoteManager.IsBoardListOpen)
                    {
                        //3.7.8.9
                        BoardListctrl.UnloadSubmenu();
                    }
                }

            }
        }
        #endregion

        #region UnRegisterSquarMenuAndSubMenus

        /// <summary>
        /// Takes a square menu off UICanvas and detaches the handlers MainWindow subscribed on its
        /// main control and each submenu. A null menu is ignored, and a null main control skips
        /// only the main-control step.
        /// </summary>
        public void UnRegisterSquarMenuAndSubMenus(Squaremenu squarMenu)
        {
            if (squarMenu != null)
            {
                if (squarMenu.squareMenuControl != null)
                {
                    // A new delegate built from the same method still unsubscribes, because
                    // delegate equality compares target and method.
                    squarMenu.squareMenuControl.OnSHSquareMenuClick -= new EventHandler<SHSquareMenuEventArgs>(SquareMenuControl_OnSHSquareMenuClick);
                    squarMenu.squareMenuControl.LongPressChanged -= new SquareMenu.SquareMenuMainControl.LongPressChange(squareMenuControl_LongPressChanged);
                    squarMenu.squareMenuControl.PropertyChanged -= new PropertyChangedEventHandler(squareMenuControl_PropertyChanged);
                    // The menu is zoomed out before it is removed, and only when it is actually a
                    // child of UICanvas.
                    if (this.UICanvas.Children.Contains(squarMenu.squareMenuControl))
                    {
                        squarMenu.squareMenuControl.ZoomOut();
                        this.UICanvas.Children.Remove(squarMenu.squareMenuControl);
                    }
                }
                // Works on a ToList snapshot and skips null values. Each submenu is removed from
                // the canvas before its handlers are detached.
                squarMenu.subMenuControlList.ToList().ForEach(p =>
                {
                    if (p.Value != null)
                    {
                        if (this.UICanvas.Children.Contains(p.Value as FrameworkElement))
                        {
                            this.UICanvas.Children.Remove(p.Value as FrameworkElement);
                        }
                        // Keys not listed here are only removed from the canvas. Each cast must
                        // match the control type stored under that key.
                        switch (p.Key)
                        {
                            case Squaremenu.SubSquareMenu.StickyNote:
                                (p.Value as StickyNoteSubMenuControl).OnColorChanged -= new StickyNoteSubMenuControl.OnColorChange(MainWindow_OnColorChanged);
                                break;
                            case Squaremenu.SubSquareMenu.BookMark:
                                (p.Value as BookMarkControl).OnBookMarkPropertyChanged -= new EventHandler<BookMarkControlEventArgs>(MainWindow_OnBookMarkPropertyChanged);
                                break;
                            // The three pen slots share one control type and the same two
                            // handlers.
                            case Squaremenu.SubSquareMenu.Pen1:
                            case Squaremenu.SubSquareMenu.Pen2:
                            case Squaremenu.SubSquareMenu.Pen3:
                                (p.Value as PenSubmenuControl).OnPenPropertyAttributeChanged -= new EventHandler<PenPropertyEventArgs>(PenSubmenuControl_OnPenPropertyAttributeChanged);
                                (p.Value as PenSubmenuControl).OnSubMenuClosed -= new EventHandler(PenSubmenuControl_OnSubMenuClosed);
                                break;
                            case Squaremenu.SubSquareMenu.DynamicSettings:
                                (p.Value as IDynamicmenuControl).OnSubmenuTypeChanged -= new EventHandler<SubmenuTypeEventargs>(DynamicControl_OnSubmenuTypeChanged);
                                break;
                            case Squaremenu.SubSquareMenu.Eraser:
                                (p.Value as EraserSubmenuControl).OnEraserSizeChanged -= new EventHandler<EraserEventArgs>(EraserPropertySubMenu_EraserSizeChanged);
                                break;
                            case Squaremenu.SubSquareMenu.Select:
                                (p.Value as SelectionSubmenuControl).OnSelectPropertyChanged -= new EventHandler<SelectionPropertyEventArgs>(SelectPropertySubMenu_SelectPropertyChanged);
                                break;
                            case Squaremenu.SubSquareMenu.ScreenShade:
                                (p.Value as ScreenShadeControl).OnScreenShadePropertyChanged -= new EventHandler<ScreenShadeControlEventArgs>(screenShadeControl_OnScreenShadePropertyChanged);
                                break;
                            case Squaremenu.SubSquareMenu.Magnifier:
                                (p.Value as MagnifierControl).OnMagnifierPropertyChanged -= new EventHandler<MagnifierControl.MagnifierPropertyEventArgs>(magnifierControl_OnMagnifierPropertyChanged);
                                break;
                            case Squaremenu.SubSquareMenu.Undo:
                                (p.Value as UndoControl).OnUndoPropertyChanged -= new EventHandler<UndoControlEventArgs>(UndoControl_OnUndoPropertyChanged);
                                break;
                            // The Background key uses this same control type and handler too.
                            case Squaremenu.SubSquareMenu.Sheet:
                                (p.Value as SheetPropertySubmenuControl).OnSheetPropertyChanged -= new EventHandler<SheetPropertyEventArgs>(SheetPropertySubmenuControl_OnSheetPropertyAttributeChanged);
                                break;
                            case Squaremenu.SubSquareMenu.Redo:
                                (p.Value as RedoControl).OnRedoPropertyChanged -= new EventHandler<RedoControlEventArgs>(RedoControl_OnRedoPropertyChanged);
                                break;
                            case Squaremenu.SubSquareMenu.Shape:
                                (p.Value as ShapeSubmenuControl).OnShapeSelection -= new EventHandler<ShapePropertyEventArgs>(ShapePropertySubMenu_OnShapeSelection);
                                break;
                            case Squaremenu.SubSquareMenu.Folder:
                                (p.Value as FolderSubmenuControl).OnFolderPropertyChanged -= new EventHandler<FolderSubmenuControl.FolderPropertyEventAgs>(FolderPropertySubMenu_FolderPropertyChanged);
                                break;
                            case Squaremenu.SubSquareMenu.Text:
                                (p.Value as FontSubmenuControl).FontPropertyAttributesChanged -= new EventHandler<FontPropertyEventArgs>(FontPropertySubMenu_FontPropertyAttributesChanged);
                                break;
                            case Squaremenu.SubSquareMenu.InsertImage:
                                (p.Value as InsertImageControl).OnInsertImageChanged -= new EventHandler<InsertImageControlEventArgs>(InsertImageControl_OnInsertImageChanged);
                                break;
                            case Squaremenu.SubSquareMenu.Save:
                                (p.Value as SaveSubmenuControl).OnSavePropertyChanged -= new EventHandler<SaveSubmenuControl.SavePropertyEventArgs>(SavePropertySubMenu_SavePropertyChanged);
                                break;
                            case Squaremenu.SubSquareMenu.SendEmail:
                                (p.Value as SendemailControl).OnSendemailPropertyChanged -= new EventHandler<SendemailControlEventArgs>(sendemailControl_OnSendemailPropertyChanged);
                                break;
                            case Squaremenu.SubSquareMenu.SpotLight:
                                (p.Value as SpotlightControl).OnSpotlightPropertyChanged -= new EventHandler<SpotlightControlEventArgs>(spotlightControl_OnSpotlightPropertyChanged);
                                break;
                            case Squaremenu.SubSquareMenu.AreaZoom:
                                (p.Value as AreazoomControl).OnAreazoomPropertyChanged -= new EventHandler<AreazoomControlEventArgs>(areazoomControl_OnAreazoomPropertyChanged);
                                break;
                            case Squaremenu.SubSquareMenu.ImportImages:
                                (p.Value as ImportImages).OnImagepropertyChanged -= new EventHandler<ImportImageEventArgs>(importimageControl_OnImagepropertyChanged);
                                break;
                            case Squaremenu.SubSquareMenu.Print:
                                (p.Value as PrintSubmenuControl).OnPrintAttributesChanged -= new EventHandler<PrintSubmenuControl.PrintEventArgs>(PrintSubmenuControl_OnPrintAttributesChanged);
                                break;
                            case Squaremenu.SubSquareMenu.Paste:
                                (p.Value as PasteControl).OnPastePropertyChanged -= new EventHandler<PasteControlEventArgs>(PasteControl_OnPastePropertyChanged);
                                break;
                            case Squaremenu.SubSquareMenu.View:
                                (p.Value as ViewModeControl).OnViewModePropertyChanged -= new EventHandler<ViewModeControlEventArgs>(ViewModeControl_OnViewModePropertyChanged);
                                break;
                            case Squaremenu.SubSquareMenu.AllFunction:
                                (p.Value as AllFunctionControl).OnAllFunctionPropertyChanged -= new EventHandler<AllFunctionControlEventArgs>(AllFunctionControl_OnAllFunctionPropertyChanged);
                                break;
                            //3.2.3.2
                            case Squaremenu.SubSquareMenu.WebSearch:
                                (p.Value as WebSearchControl).OnWebSearchPropertyChanged -= new EventHandler<WebSearchControlEventArgs>(websearchControl_OnWebSearchPropertyChanged);
                                break;
                            //3.3.0.0
                            case Squaremenu.SubSquareMenu.SwitchButton:
                                (p.Value as SwitchButton).OnSwitching -= new EventHandler<SwitchButtonEventArgs>(switchButton_OnSwitching);
                                break;
                            //3.3.0.0
                            case Squaremenu.SubSquareMenu.Background:
                                (p.Value as SheetPropertySubmenuControl).OnSheetPropertyChanged -= new EventHandler<SheetPropertyEventArgs>(SheetPropertySubmenuControl_OnSheetPropertyAttributeChanged);
                                break;
                            // Group submenus detach four handlers that are shared with the Save,
                            // Folder and InsertImage submenus.
                            case Squaremenu.SubSquareMenu.Group00:
                            case Squaremenu.SubSquareMenu.Group01:
                                (p.Value as GroupSubmenuControl).OnGroupSavePropertyChanged -= new EventHandler<SaveSubmenuControl.SavePropertyEventArgs>(SavePropertySubMenu_SavePropertyChanged);//3.7.2.2
                                (p.Value as GroupSubmenuControl).OnGroupFolderPropertyChanged -= new EventHandler<FolderSubmenuControl.FolderPropertyEventAgs>(FolderPropertySubMenu_FolderPropertyChanged);//3.7.2.2
                                (p.Value as GroupSubmenuControl).OnGroupPropertyChanged -= new EventHandler<GroupPropertyEventAgs>(GroupControl_OnGroupPropertyChanged);//3.7.2.2
                                (p.Value as GroupSubmenuControl).OnGroupInsertImageChanged -= new EventHandler<InsertImageControlEventArgs>(InsertImageControl_OnInsertImageChanged);//3.7.2.2
                                break;
                            // The five custom slots share one control type and handler.
                            case Squaremenu.SubSquareMenu.Custom00:
                            case Squaremenu.SubSquareMenu.Custom01:
                            case Squaremenu.SubSquareMenu.Custom02:
                            case Squaremenu.SubSquareMenu.Custom03:
                            case Squaremenu.SubSquareMenu.Custom04:
                                (p.Value as CustomExtAppControl).OnCustomPropertyChanged -= new EventHandler<CustomExtAppEventArgs>(CustomControl_OnCustomPropertyChanged);
                                break;
                            case Squaremenu.SubSquareMenu.Capture:
                                (p.Value as SreenCaptureControl).OnSreenCaptureControlSelected -= new EventHandler<SreenCaptureControlEventArgs>(captureControl_OnSreenCaptureControlSelected);
                                break;
                            case Squaremenu.SubSquareMenu.Delete:
                                (p.Value as RecyclemenuControl).OnClearSheetSelected -= new EventHandler<RecycleControlEventArgs>(clearSheet_OnClearSheetSelected);
                                break;
                            case Squaremenu.SubSquareMenu.Exit:
                                (p.Value as ExitControl).OnExitPropertyChanged -= new EventHandler<ExitControlEventArgs>(exitControl_OnExitPropertyChanged);
                                break;
                        }
                    }
                });
            }
        }
        #endregion

        /// <summary>
        /// Stores the timer and the target window's native handle in fields, then enumerates
        /// top-level windows. EnumWindowCallBack reads those fields to start the timer or to clear
        /// IsCalledFromActivatedEvent.
        /// </summary>
        public void GetTopLevelWindow(Window target, System.Windows.Threading.DispatcherTimer timer)
        {
            dtimer = timer;
            // Reads the HWND from the visual's HwndSource, so the target must already have a
            // native window.
            HwndSource hwnd = PresentationSource.FromVisual(target) as HwndSource;
            targetWnd = hwnd.Handle;

            // EnumWindows calls EnumWindowCallBack once per top-level window until the callback
            // returns false.
            pInvoke.EnumWindows(EnumWindowCallBack, IntPtr.Zero);
        }
        /// <summary>
        /// Returning true continues the enumeration and false stops it. The first window reached
        /// that is either the target or lacks flag bit 0x08 in its extended style decides the
        /// outcome.
        /// </summary>
        bool EnumWindowCallBack(IntPtr hWnd, IntPtr lparam)
        {
            int len = pInvoke.GetWindowTextLength(hWnd);
            if (0 < len)
            {
                // Capacity is len + 1 to leave room for the terminating null that GetWindowText
                // writes.
                StringBuilder windowText = new StringBuilder(len + 1);
                pInvoke.GetWindowText(hWnd, windowText, windowText.Capacity);

                // A window with this exact title is skipped and enumeration continues, so it never
                // affects the outcome.
                if (windowText.ToString().Equals("SHWndMessageReceiver"))
                {
                    return true;
                }
            }

            // Reaching the target window first starts the stored timer and ends enumeration.
            if (hWnd == targetWnd)
            {
                dtimer.Start();
                return false;
            }

            // A window whose extended style lacks bit 0x08 clears IsCalledFromActivatedEvent and
            // stops enumeration without starting the timer. Example: an extended style of 0x00 has
            // that bit clear, while 0x08 has it set and enumeration continues.
            int exstyle = pInvoke.GetWindowLong(hWnd, GWL_EXSTYLE);
            if ((exstyle & 0x08) == 0)
            {
                IsCalledFromActivatedEvent = false;
                return false;
            }

            // A window with bit 0x08 set lets enumeration move on. If no window stops it, neither
            // the timer nor the flag is touched.
            return true;
        }

    }
}
