/*
 * Connects the square menu's submenu controls to MainWindow handlers, and handles window
 * deactivation, resizing and restore from minimized. It also works out the working size used for
 * sheets. AttachEventhandlersToSubmenu walks one menu's submenu table and binds each kind of
 * submenu to its handler. When focus is lost, the pending preview strokes of every input device
 * are committed through AddTemporaryStrokesToCanvas. A size change runs AdjustSheetSize,
 * ResizeOverlayCanvas and, once loaded, ResetCanvasSize before square menu indicators are moved.
 * GetWorkingArea picks a size from the application mode, transparency and the SheetDimension
 * setting.
 */
namespace PenSoft
{
    using PenSoft.StickyNotes;
    using PenSoft.StickyNotes.ModelService;
    using PenSoft.UtilityWindows;
    using Sharp.RenbeTix.ElnoVo.Note;
    using Sharp.RenbeTix.ElnoVo.MisaZo;
    using Sharp.RenbeTix.SHPenData;
    using Sharp.RenbeTix.SHPenData.Types;
    using System.Runtime.CompilerServices;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using System.Xml.Serialization;
    using System.Windows.Resources;
    using System.Xaml;
    using System.Printing;
    using static PenSoft.MainWindow;
    using static PenSoft.App;
    using Microsoft.Win32;
    using SquareMenu;

    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Every branch removes a handler before adding the same one. Removing a delegate that is
        /// not attached does nothing, so calling this again for the same menu keeps exactly one
        /// subscription per event instead of stacking duplicates that would fire twice. Entries
        /// whose value is null are skipped, and submenu kinds with no case get no handler. Each
        /// cast uses "as", so a control of another type in a slot yields null and the following
        /// event access throws.
        /// </summary>
        internal void AttachEventhandlersToSubmenu(Squaremenu sqmenu)
        {
            // ToList copies the entries first, so the loop runs over a snapshot of the submenu
            // table rather than the live collection.
            sqmenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null)
                {
                    switch (p.Key)
                    {
                        case Squaremenu.SubSquareMenu.StickyNote:
                            {
                                (p.Value as StickyNoteSubMenuControl).OnColorChanged -= new StickyNoteSubMenuControl.OnColorChange(MainWindow_OnColorChanged);
                                (p.Value as StickyNoteSubMenuControl).OnColorChanged += new StickyNoteSubMenuControl.OnColorChange(MainWindow_OnColorChanged);
                                break;
                            }
                        // The three pen slots share the same attribute-change and close handlers,
                        // so one handler serves every pen submenu.
                        case Squaremenu.SubSquareMenu.Pen1:
                        case Squaremenu.SubSquareMenu.Pen2:
                        case Squaremenu.SubSquareMenu.Pen3:
                            {
                                (p.Value as PenSubmenuControl).OnPenPropertyAttributeChanged -= new EventHandler<PenPropertyEventArgs>(PenSubmenuControl_OnPenPropertyAttributeChanged);
                                (p.Value as PenSubmenuControl).OnPenPropertyAttributeChanged += new EventHandler<PenPropertyEventArgs>(PenSubmenuControl_OnPenPropertyAttributeChanged);
                                (p.Value as PenSubmenuControl).OnSubMenuClosed -= new EventHandler(PenSubmenuControl_OnSubMenuClosed);
                                (p.Value as PenSubmenuControl).OnSubMenuClosed += new EventHandler(PenSubmenuControl_OnSubMenuClosed);
                                break;
                            }
                        // This slot is cast to the IDynamicmenuControl interface rather than a
                        // concrete class, so any control implementing it can sit here and still
                        // report submenu type changes.
                        case Squaremenu.SubSquareMenu.DynamicSettings:
                            {
                                (p.Value as IDynamicmenuControl).OnSubmenuTypeChanged -= new EventHandler<SubmenuTypeEventargs>(DynamicControl_OnSubmenuTypeChanged);
                                (p.Value as IDynamicmenuControl).OnSubmenuTypeChanged += new EventHandler<SubmenuTypeEventargs>(DynamicControl_OnSubmenuTypeChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Eraser:
                            {
                                (p.Value as EraserSubmenuControl).OnEraserSizeChanged -= new EventHandler<EraserEventArgs>(EraserPropertySubMenu_EraserSizeChanged);
                                (p.Value as EraserSubmenuControl).OnEraserSizeChanged += new EventHandler<EraserEventArgs>(EraserPropertySubMenu_EraserSizeChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Select:
                            {
                                (p.Value as SelectionSubmenuControl).OnSelectPropertyChanged -= new EventHandler<SelectionPropertyEventArgs>(SelectPropertySubMenu_SelectPropertyChanged);
                                (p.Value as SelectionSubmenuControl).OnSelectPropertyChanged += new EventHandler<SelectionPropertyEventArgs>(SelectPropertySubMenu_SelectPropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.ScreenShade:
                            {
                                (p.Value as ScreenShadeControl).OnScreenShadePropertyChanged -= new EventHandler<ScreenShadeControlEventArgs>(screenShadeControl_OnScreenShadePropertyChanged);
                                (p.Value as ScreenShadeControl).OnScreenShadePropertyChanged += new EventHandler<ScreenShadeControlEventArgs>(screenShadeControl_OnScreenShadePropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Magnifier:
                            {
                                (p.Value as MagnifierControl).OnMagnifierPropertyChanged -= new EventHandler<MagnifierControl.MagnifierPropertyEventArgs>(magnifierControl_OnMagnifierPropertyChanged);
                                (p.Value as MagnifierControl).OnMagnifierPropertyChanged += new EventHandler<MagnifierControl.MagnifierPropertyEventArgs>(magnifierControl_OnMagnifierPropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Undo:
                            {
                                (p.Value as UndoControl).OnUndoPropertyChanged -= new EventHandler<UndoControlEventArgs>(UndoControl_OnUndoPropertyChanged);
                                (p.Value as UndoControl).OnUndoPropertyChanged += new EventHandler<UndoControlEventArgs>(UndoControl_OnUndoPropertyChanged);
                                break;
                            }
                        // The Sheet slot and the Background slot below both hold a
                        // SheetPropertySubmenuControl and feed the same sheet property handler.
                        case Squaremenu.SubSquareMenu.Sheet:
                            {
                                (p.Value as SheetPropertySubmenuControl).OnSheetPropertyChanged -= new EventHandler<SheetPropertyEventArgs>(SheetPropertySubmenuControl_OnSheetPropertyAttributeChanged);
                                (p.Value as SheetPropertySubmenuControl).OnSheetPropertyChanged += new EventHandler<SheetPropertyEventArgs>(SheetPropertySubmenuControl_OnSheetPropertyAttributeChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Redo:
                            {
                                (p.Value as RedoControl).OnRedoPropertyChanged -= new EventHandler<RedoControlEventArgs>(RedoControl_OnRedoPropertyChanged);
                                (p.Value as RedoControl).OnRedoPropertyChanged += new EventHandler<RedoControlEventArgs>(RedoControl_OnRedoPropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Shape:
                            {
                                (p.Value as ShapeSubmenuControl).OnShapeSelection -= new EventHandler<ShapePropertyEventArgs>(ShapePropertySubMenu_OnShapeSelection);
                                (p.Value as ShapeSubmenuControl).OnShapeSelection += new EventHandler<ShapePropertyEventArgs>(ShapePropertySubMenu_OnShapeSelection);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Folder:
                            {
                                (p.Value as FolderSubmenuControl).OnFolderPropertyChanged -= new EventHandler<FolderSubmenuControl.FolderPropertyEventAgs>(FolderPropertySubMenu_FolderPropertyChanged);
                                (p.Value as FolderSubmenuControl).OnFolderPropertyChanged += new EventHandler<FolderSubmenuControl.FolderPropertyEventAgs>(FolderPropertySubMenu_FolderPropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Text:
                            {
                                (p.Value as FontSubmenuControl).FontPropertyAttributesChanged -= new EventHandler<FontPropertyEventArgs>(FontPropertySubMenu_FontPropertyAttributesChanged);
                                (p.Value as FontSubmenuControl).FontPropertyAttributesChanged += new EventHandler<FontPropertyEventArgs>(FontPropertySubMenu_FontPropertyAttributesChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.InsertImage:
                            {
                                (p.Value as InsertImageControl).OnInsertImageChanged -= new EventHandler<InsertImageControlEventArgs>(InsertImageControl_OnInsertImageChanged);
                                (p.Value as InsertImageControl).OnInsertImageChanged += new EventHandler<InsertImageControlEventArgs>(InsertImageControl_OnInsertImageChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Save:
                            {
                                (p.Value as SaveSubmenuControl).OnSavePropertyChanged -= new EventHandler<SaveSubmenuControl.SavePropertyEventArgs>(SavePropertySubMenu_SavePropertyChanged);
                                (p.Value as SaveSubmenuControl).OnSavePropertyChanged += new EventHandler<SaveSubmenuControl.SavePropertyEventArgs>(SavePropertySubMenu_SavePropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.SendEmail:
                            {
                                (p.Value as SendemailControl).OnSendemailPropertyChanged -= new EventHandler<SendemailControlEventArgs>(sendemailControl_OnSendemailPropertyChanged);
                                (p.Value as SendemailControl).OnSendemailPropertyChanged += new EventHandler<SendemailControlEventArgs>(sendemailControl_OnSendemailPropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.SpotLight:
                            {
                                (p.Value as SpotlightControl).OnSpotlightPropertyChanged -= new EventHandler<SpotlightControlEventArgs>(spotlightControl_OnSpotlightPropertyChanged);
                                (p.Value as SpotlightControl).OnSpotlightPropertyChanged += new EventHandler<SpotlightControlEventArgs>(spotlightControl_OnSpotlightPropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.AreaZoom:
                            {
                                (p.Value as AreazoomControl).OnAreazoomPropertyChanged -= new EventHandler<AreazoomControlEventArgs>(areazoomControl_OnAreazoomPropertyChanged);
                                (p.Value as AreazoomControl).OnAreazoomPropertyChanged += new EventHandler<AreazoomControlEventArgs>(areazoomControl_OnAreazoomPropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.ImportImages:
                            {
                                (p.Value as ImportImages).OnImagepropertyChanged -= new EventHandler<ImportImageEventArgs>(importimageControl_OnImagepropertyChanged);
                                (p.Value as ImportImages).OnImagepropertyChanged += new EventHandler<ImportImageEventArgs>(importimageControl_OnImagepropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Print:
                            {
                                (p.Value as PrintSubmenuControl).OnPrintAttributesChanged -= new EventHandler<PrintSubmenuControl.PrintEventArgs>(PrintSubmenuControl_OnPrintAttributesChanged);
                                (p.Value as PrintSubmenuControl).OnPrintAttributesChanged += new EventHandler<PrintSubmenuControl.PrintEventArgs>(PrintSubmenuControl_OnPrintAttributesChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Paste:
                            {
                                (p.Value as PasteControl).OnPastePropertyChanged -= new EventHandler<PasteControlEventArgs>(PasteControl_OnPastePropertyChanged);
                                (p.Value as PasteControl).OnPastePropertyChanged += new EventHandler<PasteControlEventArgs>(PasteControl_OnPastePropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.View:
                            {
                                (p.Value as ViewModeControl).OnViewModePropertyChanged -= new EventHandler<ViewModeControlEventArgs>(ViewModeControl_OnViewModePropertyChanged);
                                (p.Value as ViewModeControl).OnViewModePropertyChanged += new EventHandler<ViewModeControlEventArgs>(ViewModeControl_OnViewModePropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.AllFunction:
                            {
                                (p.Value as AllFunctionControl).OnAllFunctionPropertyChanged -= new EventHandler<AllFunctionControlEventArgs>(AllFunctionControl_OnAllFunctionPropertyChanged);
                                (p.Value as AllFunctionControl).OnAllFunctionPropertyChanged += new EventHandler<AllFunctionControlEventArgs>(AllFunctionControl_OnAllFunctionPropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.WebSearch:
                            {
                                (p.Value as WebSearchControl).OnWebSearchPropertyChanged -= new EventHandler<WebSearchControlEventArgs>(websearchControl_OnWebSearchPropertyChanged);
                                (p.Value as WebSearchControl).OnWebSearchPropertyChanged += new EventHandler<WebSearchControlEventArgs>(websearchControl_OnWebSearchPropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.SwitchButton:
                            {
                                (p.Value as SwitchButton).OnSwitching -= new EventHandler<SwitchButtonEventArgs>(switchButton_OnSwitching);
                                (p.Value as SwitchButton).OnSwitching += new EventHandler<SwitchButtonEventArgs>(switchButton_OnSwitching);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Background:
                            {
                                (p.Value as SheetPropertySubmenuControl).OnSheetPropertyChanged -= new EventHandler<SheetPropertyEventArgs>(SheetPropertySubmenuControl_OnSheetPropertyAttributeChanged);
                                (p.Value as SheetPropertySubmenuControl).OnSheetPropertyChanged += new EventHandler<SheetPropertyEventArgs>(SheetPropertySubmenuControl_OnSheetPropertyAttributeChanged);
                                break;
                            }
                        // Group submenus forward four events, and three of them reuse the Save,
                        // Folder and InsertImage handlers. A save, folder or image action started
                        // from a group therefore takes the same path as the same action from its
                        // own submenu; only the group property event has its own handler.
                        case Squaremenu.SubSquareMenu.Group00:
                        case Squaremenu.SubSquareMenu.Group01:
                            {
                                (p.Value as GroupSubmenuControl).OnGroupSavePropertyChanged -= new EventHandler<SaveSubmenuControl.SavePropertyEventArgs>(SavePropertySubMenu_SavePropertyChanged);
                                (p.Value as GroupSubmenuControl).OnGroupSavePropertyChanged += new EventHandler<SaveSubmenuControl.SavePropertyEventArgs>(SavePropertySubMenu_SavePropertyChanged);
                                (p.Value as GroupSubmenuControl).OnGroupFolderPropertyChanged -= new EventHandler<FolderSubmenuControl.FolderPropertyEventAgs>(FolderPropertySubMenu_FolderPropertyChanged);
                                (p.Value as GroupSubmenuControl).OnGroupFolderPropertyChanged += new EventHandler<FolderSubmenuControl.FolderPropertyEventAgs>(FolderPropertySubMenu_FolderPropertyChanged);
                                (p.Value as GroupSubmenuControl).OnGroupPropertyChanged -= new EventHandler<GroupPropertyEventAgs>(GroupControl_OnGroupPropertyChanged);
                                (p.Value as GroupSubmenuControl).OnGroupPropertyChanged += new EventHandler<GroupPropertyEventAgs>(GroupControl_OnGroupPropertyChanged);
                                (p.Value as GroupSubmenuControl).OnGroupInsertImageChanged -= new EventHandler<InsertImageControlEventArgs>(InsertImageControl_OnInsertImageChanged);
                                (p.Value as GroupSubmenuControl).OnGroupInsertImageChanged += new EventHandler<InsertImageControlEventArgs>(InsertImageControl_OnInsertImageChanged);
                                break;
                            }
                        // All five custom slots feed one handler for their property changes.
                        case Squaremenu.SubSquareMenu.Custom00:
                        case Squaremenu.SubSquareMenu.Custom01:
                        case Squaremenu.SubSquareMenu.Custom02:
                        case Squaremenu.SubSquareMenu.Custom03:
                        case Squaremenu.SubSquareMenu.Custom04:
                            {
                                (p.Value as CustomExtAppControl).OnCustomPropertyChanged -= new EventHandler<CustomExtAppEventArgs>(CustomControl_OnCustomPropertyChanged);
                                (p.Value as CustomExtAppControl).OnCustomPropertyChanged += new EventHandler<CustomExtAppEventArgs>(CustomControl_OnCustomPropertyChanged);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Capture:
                            {
                                (p.Value as SreenCaptureControl).OnSreenCaptureControlSelected -= new EventHandler<SreenCaptureControlEventArgs>(captureControl_OnSreenCaptureControlSelected);
                                (p.Value as SreenCaptureControl).OnSreenCaptureControlSelected += new EventHandler<SreenCaptureControlEventArgs>(captureControl_OnSreenCaptureControlSelected);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Delete:
                            {
                                (p.Value as RecyclemenuControl).OnClearSheetSelected -= new EventHandler<RecycleControlEventArgs>(clearSheet_OnClearSheetSelected);
                                (p.Value as RecyclemenuControl).OnClearSheetSelected += new EventHandler<RecycleControlEventArgs>(clearSheet_OnClearSheetSelected);
                                break;
                            }
                        case Squaremenu.SubSquareMenu.Exit:
                            {
                                (p.Value as ExitControl).OnExitPropertyChanged -= new EventHandler<ExitControlEventArgs>(exitControl_OnExitPropertyChanged);
                                (p.Value as ExitControl).OnExitPropertyChanged += new EventHandler<ExitControlEventArgs>(exitControl_OnExitPropertyChanged);
                                break;
                            }
                    }
                }
            });
        }

        /// <summary>
        /// Launches the bookmark feature and then puts the menus back the way they were before it
        /// was used. Outside square menu style, the classic menu is reset from localSquareMenu's
        /// previous mode. The square menu returned by RetrieveSquareMenu then gets its mode reset
        /// from its own previousMode. Sticky notes are refreshed and every square menu is zoomed
        /// out last, after the mode has been restored.
        /// </summary>
        private void MainWindow_OnBookMarkPropertyChanged(object sender, BookMarkControlEventArgs e)
        {
            LaunchBookMark();
            Squaremenu previousMenu = RetrieveSquareMenu();
            if (MenuStyle.SquareMenu != App.DefaultSettings.PensoftAppSettings.getMenuStyle(true))
            {
                //the below code is to move the classic menu back to the previous state before using the feature
                SetClassicMenuMode(localSquareMenu.squareMenuControl.previousMode);
            }
            // Copying previousMode back into Mode undoes the mode change made when the bookmark
            // submenu was opened.
            previousMenu.squareMenuControl.Mode = previousMenu.squareMenuControl.previousMode;
            UpdateStickyNote();
            ZoomOutAllSquareMenu();
        }

        // to change the close button color to default once clossing it.
        private void MainWindow_OnColorChanged(int squareMenuId, StickyNoteColor stickyNoteColorItem, bool isClosing = false)
        {
            // Any exception in the body is caught and dropped by the empty catch. If setting a
            // color fails, the closing steps that follow are skipped without notice.
            try
            {
                // In digitizer mode with the touch pen in use, the menu id is replaced by 11
                // whatever menu raised the event. For example, id 3 becomes 11 and both the color
                // call and the closing lookup use 11. When the menu style is not square, the color
                // is then also applied to every square menu with a key above zero.
                squareMenuId = ((App)App.Current).isDigitizerMode && ((App)App.Current).postApplySettings.TouchPenMode == UseActivePen.UseTouchPen ? 11 : squareMenuId;
                // The below is the code to set the Stiky Note default color
                stickyNoteController.SetStickynoteColor(squareMenuId, stickyNoteColorItem);
                ((App)App.Current).squareMenuList.ToList().ForEach(p => { if (0 < p.Key && MenuStyle.SquareMenu != App.DefaultSettings.PensoftAppSettings.getMenuStyle(true)) { stickyNoteController.SetStickynoteColor(p.Key, stickyNoteColorItem); } });
                // Only on closing is the menu zoomed out and each of its submenus unloaded. A
                // color choice alone leaves the menu open.
                if (isClosing)
                {
                    // RetrieveSquareMenu can return null here, for instance for the replaced id,
                    // and then nothing is zoomed out or unloaded.
                    Squaremenu sqMenu = RetrieveSquareMenu(squareMenuId);
                    if (sqMenu != null)
                    {
                        sqMenu.squareMenuControl.ZoomOut();
                        sqMenu.subMenuControlList.ToList().ForEach(p =>
                        {
                            if (p.Value != null)
                            {
                                p.Value.UnloadSubmenu();
                            }
                        });
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Commits preview strokes to the object canvas and then resets every renderer. Each device
        /// listed in activeDeviceIds has its pen timer stopped and its temporary strokes moved onto
        /// objectCanvas.drawingCanvas. Every output control, including the mouse one, is then
        /// recreated. Finally the active list is emptied so the next call does not commit the same
        /// devices again.
        /// </summary>
        internal void AddTemporaryStrokesToCanvas()
        {
            // activeDeviceIds is only cleared after the loop, because clearing it during a foreach
            // over it would throw.
            foreach (int activeDeviceId in this.activeDeviceIds)
            {
                PenTimer.StopTimerAndSetTemporaryStrokesToCanvas(this.inputdynamicRenderer.GetOutputControl(activeDeviceId), this.objectCanvas.drawingCanvas, null, false);
            }
            // The dictionary values are copied into a new list, so adding the mouse control
            // changes only this local list and not outrendererDict.
            List<OutputControl> list = this.inputdynamicRenderer.outrendererDict.Values.ToList <OutputControl>();
            list.Add(this.drawingCanvas.MouseOutputControl);
            // Every output control is recreated, the mouse's too, not only the active ones, so no
            // renderer keeps a stale preview after its strokes are committed.
            for (int i = 0; i < list.Count; i++)
            {
                list[i].Recreate(false);
            }
            // After this, no device counts as active until new input adds it again.
            this.activeDeviceIds.Clear();
        }
        
        /// <summary>
        /// Runs when the mouse leaves while the eraser is in use. The eraser path collected so far
        /// becomes one rectangle-tipped stroke and is erased from the object canvas, then the
        /// eraser's point buffer and renderer are reset.
        /// </summary>
        public void EraserMouseLeave()
        {
            OutputControl outputControl = this.inputdynamicRenderer.GetOutputControl(((App)App.Current).MOUSE_ID);
            // With no mouse output control registered in the renderer the method returns at once,
            // leaving the eraser buffer as it is.
            if (outputControl == null)
            {
                return;
            }
            // Points in the mouse preview control are dropped whatever the eraser state, so no
            // partial mouse stroke survives leaving the window.
            this.drawingCanvas.MouseOutputControl.st.Clear();
            OutputControl mouseOutputControlForEraser = this.MouseOutputControlForEraser;
            // When EraserStarted is 0, the collected points are thrown away first. The point count
            // test below then fails and nothing is erased.
            if (mouseOutputControlForEraser.EraserStarted == 0)
            {
                mouseOutputControlForEraser.st.Clear();
            }
            // EraserStarted is reset before the erase, so the flag is 0 after this call whichever
            // branch runs.
            mouseOutputControlForEraser.EraserStarted = 0;
            // Erasing needs at least one point and a positive width and height. A zero in any of
            // them skips the erase but still runs the cleanup below.
            if (mouseOutputControlForEraser.st.Count >= 1 && mouseOutputControlForEraser.EraserWidth > 0 && mouseOutputControlForEraser.EraserHeight > 0)
            {
                DrawingAttributes drawingAttributes = new DrawingAttributes();
                drawingAttributes.Color = Colors.Black;
                // The eraser's size becomes the stroke tip. For example, EraserWidth 20 and
                // EraserHeight 30 sweep a 20 by 30 rectangle along every collected point.
                drawingAttributes.Width = (double)mouseOutputControlForEraser.EraserWidth;
                drawingAttributes.Height = (double)mouseOutputControlForEraser.EraserHeight;
                drawingAttributes.StylusTip = StylusTip.Rectangle;
                // The points are cloned because st is cleared at the end of this method. Without
                // the copy, the stroke handed to EraseStroke would share the buffer that is about
                // to be emptied.
                Stroke stroke = new Stroke(mouseOutputControlForEraser.st.Clone(), drawingAttributes);
                StrokeCollection strokeCollection = new StrokeCollection();
                strokeCollection.Add(stroke);
                this.objectCanvas.EraseStroke(new DrawingStrokeCollection(strokeCollection, PenTypes.Stylus));
                this.MouseOutputControlForEraser.Recreate(false);
                // EraserUsedBy is set to -1 only after a real erase, so the renderer no longer
                // ties the eraser to any device.
                this.inputdynamicRenderer.EraserUsedBy = -1;
            }
            // This cleanup runs on every path past the early return, so the next eraser drag
            // starts from an empty buffer.
            mouseOutputControlForEraser.st.Clear();
            mouseOutputControlForEraser.Recreate(false);
        }
        /// <summary>
        /// Tidies the board when the window loses focus. It closes the board list, may clear the
        /// overlay background, commits pending strokes, removes the text object and hides the
        /// magnifier.
        /// </summary>
        private void Window_Deactivated_1(object sender, EventArgs e)
        {
            if (BoardListctrl.Visibility == Visibility.Visible)
            {
                BoardListctrl.UnloadSubmenu();
            }
            // The background is cleared only when all four tests pass: the window is transparent,
            // the canvas has a background, IsMichigan2STB is false, and no zoom window is loaded.
            if (isTransparent)
            {
                if (multitouchCanvas.Background != null)
                {
                    if (Globals.IsMichigan2STB() == false)
                    {
                        if ((this.zoomWnd == null) || !this.zoomWnd.isLoaded)
                        {
                            // A null Background, unlike a transparent brush, makes WPF skip
                            // hit-testing on the canvas's empty areas while the window is
                            // inactive.
                            multitouchCanvas.Background = null;
                        }
                    }
                }
            }
            // Strokes still held as previews by the renderers are written to the canvas here, so
            // an unfinished stroke is kept rather than left in a renderer while focus is
            // elsewhere.
            this.AddTemporaryStrokesToCanvas();
            this.RemoveTextObject(true);
            this.SetMagnifierVisibility(false);
        }

        /// <summary>
        /// Resize handler. The sheet is adjusted first, then the overlay page size, then the
        /// recorded window size. The canvas is reset only after the window has loaded, because
        /// resize events also fire during startup layout.
        /// </summary>
        private void Window_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            this.AdjustSheetSize();
            this.ResizeOverlayCanvas();
            Size windowSize = this.GetActiveWindowSize();
            currentWindowStatus.currentWindowSize = new Size(windowSize.Width, windowSize.Height);
            if (this.IsLoaded == true)
            {
                ResetCanvasSize();
            }

            if (this.WindowState == WindowState.Normal)
            {
                // The startup location is saved only in the Normal state, so a maximized or
                // minimized window never overwrites the stored position.
                currentWindowStatus.StartupLocation = new Point(this.Left, this.Top);
            }

            multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
            PSNoteManager.SetRestoreModeSheetList(true); //Set restore mode of existing sheet list, when window size change. Then converting the Sheet list to base64string will include the Preview.
            Point topLeft = new Point(0, 0);
            // Indicators are moved only in square menu style and only when IsMichigan2STB is
            // false.
            if (!Globals.IsMichigan2STB() && settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) == MenuStyle.SquareMenu)
            {
                // With IsBigPad2PenOn, each square menu with a key above zero shows its default
                // indicator at its own inner canvas position, whether or not it is out of the
                // window.
                if (this.IsBigPad2PenOn)
                {
                    ((App)Application.Current).squareMenuList.ToList().ForEach(p =>
                    {
                        if(0 < p.Key && p.Value != null)
                        {
                            topLeft = new Point(Canvas.GetLeft(p.Value.squareMenuControl.GetinnerCanvas()), Canvas.GetTop(p.Value.squareMenuControl.GetinnerCanvas()));
                            // The out-of-screen test compares the menu's top-left with the window
                            // size minus the menu size, so a menu counts as outside once any part
                            // of it would pass the right or bottom edge.
                            bool isMenuOutOfScreen = ((topLeft.X > this.ActualWidth - p.Value.squareMenuControl.SquaremenuSize) || (topLeft.Y > this.ActualHeight - p.Value.squareMenuControl.SquaremenuSize));
                            p.Value.squareMenuControl.ShowDefaultIndicator(topLeft);
                        }
                    });
                }
                else
                {
                    // Without big pad mode, only the mouse's square menu is checked, and a null
                    // result leaves every indicator as it is.
                    Squaremenu sqMenu = RetrieveSquareMenu(((App)Application.Current).MOUSE_ID);
                    if (sqMenu != null)
                    {
                        topLeft = new Point(Canvas.GetLeft(sqMenu.squareMenuControl.GetinnerCanvas()), Canvas.GetTop(sqMenu.squareMenuControl.GetinnerCanvas()));
                        // For example, with ActualWidth 1280, SquaremenuSize 100 and an inner
                        // canvas left of 1200, 1200 > 1180, so the menu counts as outside the
                        // window.
                        bool isMenuOutOfScreen = ((topLeft.X > this.ActualWidth - sqMenu.squareMenuControl.SquaremenuSize) || (topLeft.Y > this.ActualHeight - sqMenu.squareMenuControl.SquaremenuSize));
                        // The new point is always the window centre, for example (640, 360) for a
                        // 1280 by 720 window. It is used only when the menu was found outside.
                        topLeft = new Point(this.ActualWidth / 2, this.ActualHeight / 2);
                        if (isMenuOutOfScreen)
                        {
                            sqMenu.squareMenuControl.ShowDefaultIndicator(topLeft);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resizes the object canvas page to the current monitor work area, but only once the
        /// window has loaded and only when it is transparent.
        /// </summary>
        private void ResizeOverlayCanvas()
        {
            if (this.IsLoaded == true)
            {
                if (isTransparent == true)
                {
                    Rect workingArea = Globals.GetCurrentMonitorWorkArea(null);
                    // Each of the four parts of the work area is compared with IsDoubleValuesSame
                    // instead of ==. The page is resized only when the monitor work area has
                    // really changed since the last stored value.
                    if (!Globals.IsDoubleValuesSame(workingArea.Location.X, initialWorkingArea.Location.X) || !Globals.IsDoubleValuesSame(workingArea.Location.Y, initialWorkingArea.Location.Y) || !Globals.IsDoubleValuesSame(workingArea.Width, initialWorkingArea.Width) || !Globals.IsDoubleValuesSame(workingArea.Height, initialWorkingArea.Height))
                    {
                        // The edited flag is read before SetPageSize so it can be told apart from
                        // the edit mark the resize itself sets.
                        bool wasEdited = noteController.IsEdited();
                        objectCanvas.SetPageSize(new Point(), workingArea.Size);
                        // Storing the new area means a later resize event with the same work area
                        // skips the page update.
                        initialWorkingArea = workingArea;
                        // Resizing the page marks the note as edited. That mark is cleared when the
                        // note had no edits before, because a resize alone is not a user edit.
                        if(!wasEdited && noteController.IsEdited())
                        {
                            noteController.ClearEditedStatus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Public entry point that brings the window back with the same restore logic used for the
        /// tray icon and a second launch.
        /// </summary>
        public void ActivateWindow()
        {
            OnMinimizeRestore();
        }

        /**

      It is a Generalized function which is used to restore minimized application when:

      1-) user clicks System Tray Icon
      2-) application runs second time


      */

        private void OnMinimizeRestore()
        {
            //below lines are for restoring the  window from minimized to normal state. if clicked the user clicks the Pensoft icon from System Tray.

            if (this.WindowState == WindowState.Minimized)
            {
                // In Tokoroten mode every view in tokorotenViews is restored, not only this
                // window, so all pages come back together.
                if (App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode)
                {
                    foreach (MainWindow m in TokorotenMultipageController.tokorotenViews.Values)
                    {
                        m.Restore();
                    }
                }
                else
                {
                    // Outside Tokoroten only this window is restored. In classic menu style an
                    // unpinned menu shows just its navigation button, while a pinned one shows its
                    // whole root grid.
                    RestoreBack();

                    if (MenuStyle.ClassicMenu == App.DefaultSettings.PensoftAppSettings.getMenuStyle(true))
                    {
                        if (!App.IsPinned)
                        {
                            PSClassicMenuControl.BtnClassicMenuNavigation.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            PSClassicMenuControl.ClassicmenurootGrid.Visibility = Visibility.Visible;
                        }
                    }
                }
            }

            // set the top most property
            this.Topmost = true;

            // keep the window top most only for an Overlay Ink Board that is set to move to the front
            if ((this.IsTransparent == false) || (App.DefaultSettings.PensoftAppSettings.MoveOverlayBoardToFront == false))
            {
                // Topmost is always set to true first so the window comes above others. It is then
                // cleared unless the window is transparent and MoveOverlayBoardToFront is on.
                this.Topmost = false;
            }

            // Activate is called only when the window is not already active.
            if (this.IsActive == false)
            {
                this.Activate();
            }

            // Sticky notes are refreshed last, after the window state and z-order have settled.
            this.UpdateStickyNote();
        }

		/// <summary>
		/// Returns the size used for sheets. Tokoroten mode and transparent windows return early,
		/// and neither uses SheetDimension. Otherwise the system work area is clamped to the
		/// window's Min and Max limits, and the SheetDimension switch then replaces it. The clamped
		/// value survives only for "ScreenSize" when IsMichigan2STB is true; every other path
		/// assigns a new size.
		/// </summary>
		public virtual Size GetWorkingArea()
        {
            if (((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten)
            {
                return TokorotenUtilityClass.GetTokorotenSheetWorkingArea();
            }

            Size internalsize;

            // A transparent window takes the current monitor's work area as it is, with no min or
            // max clamp.
            if (isTransparent)
            {
                Rect workingArea = Globals.GetCurrentMonitorWorkArea(null);
                return workingArea.Size;
            }
            else
            {
                internalsize = new Size(System.Windows.SystemParameters.WorkArea.Width, System.Windows.SystemParameters.WorkArea.Height);
                // Clamping example: a 1920 wide work area with MaxWidth 1600 gives 1600. A 640
                // wide work area with MinWidth 800 gives 800. Height is clamped the same way on
                // its own.
                if (internalsize.Width > this.MaxWidth)
                {
                    internalsize.Width = this.MaxWidth;
                }
                else if (internalsize.Width < this.MinWidth)
                {
                    internalsize.Width = this.MinWidth;
                }
                if (internalsize.Height > this.MaxHeight)
                {
                    internalsize.Height = this.MaxHeight;
                }
                else if (internalsize.Height < this.MinHeight)
                {
                    internalsize.Height = this.MinHeight;
                }
            }
            string dimension = App.DefaultSettings.PensoftAppSettings.SheetSettings.SheetDimension;
            System.Windows.Forms.Screen screen;
            switch (dimension)
            {
                case "ScreenSize":
                    if (!Globals.IsMichigan2STB())
                    {
                        // Uses the working area of the screen holding the saved
                        // WhiteBoardLastStatePosition. That position is cast to int, and unlike
                        // the default branch no DPI scale is applied.
                        internalsize = new Size(System.Windows.Forms.Screen.GetWorkingArea(new System.Drawing.Point((int)App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition.X, (int)App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition.Y)).Size.Width, System.Windows.Forms.Screen.GetWorkingArea(new System.Drawing.Point((int)App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition.X, (int)App.DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition.Y)).Size.Height);
                    }
                    break;
                case "HD":
                    // HD and FullHD give fixed sizes of 1920 by 1080 and 3840 by 2160, whatever
                    // the monitor or window limits.
                    internalsize = new Size(1920, 1080);
                    break;
                case "FullHD":
                    internalsize = new Size(3840, 2160);
                    break;
                default:
                    // The default branch scales Michigan2STBWorkSize by the DPI factors when the
                    // window's Left and Top intersect a monitor. Otherwise it returns the unscaled
                    // size.
                    Point scale = Globals.GetCurrentScalingFactorForDPI();
                    screen = System.Windows.Forms.Screen.PrimaryScreen;
                    if (Globals.CheckIfMonitorIsIntersecting(Left, Top, this))
                    {
                        // The handle is read before IsLoaded is checked, and the loaded path uses
                        // it only when it is not zero.
                        IntPtr winHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                        if (this.IsLoaded)
                        {
                            // A zero handle for this window falls back to the process main window
                            // handle when choosing the screen.
                            screen = System.Windows.Forms.Screen.FromHandle((System.IntPtr.Zero == new System.Windows.Interop.WindowInteropHelper(this).Handle) ? System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle : winHandle);
                        }
                        else
                        {
                            // Before loading, the screen is found from Left and Top, which are
                            // cast to int and so lose any fraction.
                            screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)this.Left, (int)this.Top));
                        }

                        if (screen != null)
                        {
                            // The Rect's left and top come from the screen's working area, but
                            // only its Size is kept. The result is Michigan2STBWorkSize times the
                            // scale. For example, a 1000 by 600 work size with scale (1.25, 1.25)
                            // gives 1250 by 750, whichever screen was found.
                            internalsize = new Rect((screen.WorkingArea.Left * scale.X), (screen.WorkingArea.Top * scale.Y), (Globals.Michigan2STBWorkSize.Width * scale.X), (Globals.Michigan2STBWorkSize.Height * scale.Y)).Size;
                        }
                        else
                        {
                            // With no screen found, the unscaled Michigan2STBWorkSize is used.
                            internalsize = Globals.Michigan2STBWorkSize;
                        }
                    }
                    else
                    {
                        internalsize = Globals.Michigan2STBWorkSize;
                    }
                    break;
            }
            return internalsize;
        }
    }
}
