/*
 * Handles the main window's reactions to note-manager events in Tokoroten mode and to pan-window
 * requests that grow, move or zoom the current sheet. Most Tokoroten handlers set
 * SelectedEventType on the shared tokorotenArgs and raise OnTokorotenEventsChanged, while the
 * page-click handler switches the page open on objectCanvas and refreshes navigation state.
 * Pan-window requests go through panWindowCtrl_SheetExpansionEventChanged. For an expansion it
 * enlarges the current page's stored size up to 3840 by 2160, shifts sticky notes and applies the
 * size through panWindowCtrl_ExpandSheetSizeChanged. It then either places the drawing area at
 * once or starts a BackgroundWorker that steps it into place. Drawing-canvas operations are
 * disabled while that worker runs and re-enabled in its completion handler.
 */
namespace PenSoft
{
    #region extensions
    using LibDCOSetting;
    using LibProgressWindow;
    using LicenseRegistration;
    using Microsoft.Win32;
    using PenSoft.StickyNotes;
    using PenSoft.StickyNotes.View;
    using Sharp.RenbeTix.ElnoVo;
    using Sharp.RenbeTix.ElnoVo.Note;
    using Sharp.RenbeTix.SHPenData;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Annotations;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Threading;
    using LicenseRegistration;
    #endregion

    public partial class MainWindow : PensoftWindow
    {
        #region Properties //no i18n

        #region TokorotenMode //no i18n
        /// <summary>
        /// Raises LoadSettings, then swaps settings-change handling so that later changes go
        /// through TokorotenpenSoftSettings_OnSettingsChanged. Both handlers are removed before one
        /// is re-added, so repeated calls never stack duplicate subscriptions; removing a delegate
        /// that is not subscribed has no effect.
        /// </summary>
        private void PSNoteManager_SettingsNoteManager_Tokoroten(object sender, EventArgs e)
        {
            tokorotenArgs.SelectedEventType = TokorotenEventType.LoadSettings;
            OnTokorotenEventsChanged(this, tokorotenArgs);
            // The plain handler must be detached because the Tokoroten wrapper already calls it;
            // with both attached, penSoftSettings_OnSettingsChanged would run twice per change.
            penSoftSettings.OnSettingsChanged -= new EventHandler<SettingsChangedEventArgs>(penSoftSettings_OnSettingsChanged);
            penSoftSettings.OnSettingsChanged -= new EventHandler<SettingsChangedEventArgs>(TokorotenpenSoftSettings_OnSettingsChanged);

            penSoftSettings.OnSettingsChanged += new EventHandler<SettingsChangedEventArgs>(TokorotenpenSoftSettings_OnSettingsChanged);
        }

        /// <summary>
        /// The normal settings handler runs first, even for a cancelled change; only a change that
        /// is not cancelled is also announced to Tokoroten listeners as SettingsChanged.
        /// </summary>
        private void TokorotenpenSoftSettings_OnSettingsChanged(object sender, SettingsChangedEventArgs e)
        {
            penSoftSettings_OnSettingsChanged(sender, e);
            if (e.IsCancel)
                return;
            tokorotenArgs.SelectedEventType = TokorotenEventType.SettingsChanged;
            OnTokorotenEventsChanged(this, tokorotenArgs);
        }

        private void PSNoteManager_NoteManagerAddClick_Tokoroten(object sender, EventArgs e)
        {
            // tokorotenArgs is one shared object reused for every event, so EventGenerated is
            // reset to None here rather than keeping whatever an earlier event set.
            tokorotenArgs.SelectedEventType = TokorotenEventType.AddSheet;
            tokorotenArgs.EventGenerated = TokorotenUserControlType.None;
            OnTokorotenEventsChanged(this, tokorotenArgs);
        }

        /// <summary>
        /// No page is changed here: the handler only retags the shared tokorotenArgs and raises
        /// OnTokorotenEventsChanged. The previous-page and minimize handlers below follow the same
        /// pattern.
        /// </summary>
        private void PSNoteManager_NextPageClick_Tokoroten(object sender, EventArgs e)
        {
            tokorotenArgs.SelectedEventType = TokorotenEventType.NavigateToNextSheet;
            OnTokorotenEventsChanged(this, tokorotenArgs);
        }

        private void PSNoteManager_PreviousPageClick_Tokoroten(object sender, EventArgs e)
        {
            tokorotenArgs.SelectedEventType = TokorotenEventType.NavigateToPreviousSheet;
            OnTokorotenEventsChanged(this, tokorotenArgs);
        }

        private void PSNoteManager_MinimizeClick_Tokoroten(object sender, EventArgs e)
        {
            tokorotenArgs.SelectedEventType = TokorotenEventType.Minimize;
            OnTokorotenEventsChanged(this, tokorotenArgs);
        }

        /// <summary>
        /// Switches to the clicked page when the sender is a ThumbnailData; for any other sender it
        /// unloads each square menu's EfficiencyMode submenu instead. Clicking the page already
        /// shown returns early, and in that case EraserUsedBy is not reset to -1 at the end.
        /// </summary>
        private void PSNoteManager_PageClicked_Tokoroten(object sender, RoutedEventArgs e)
        {
            // These two calls come before the same-page check, so they run even when the click
            // changes nothing.
            EngaugeStylus();
            AddTempObjectsToObjectCanvas();
            bool isTaregetPageBefore = true;
            ThumbnailData sentObj = sender as ThumbnailData;
            if (sentObj != null)
            {
                // PageNumber is a one-based string and pagelist is zero-based, so "3" becomes
                // index 2. int.Parse throws if the text is not a number.
                int targetpageNumber = int.Parse(sentObj.PageNumber) - 1;
                Collection<PageId> pagelist = noteController.GetSortedPages(Sharp.RenbeTix.SHPenData.Types.SortTypes.Ascending);
                // GetPageIndex is compared with the one-based number, so a click on the current
                // page stops before any thumbnail refresh or page switch.
                if (objectCanvas.GetPageIndex() == targetpageNumber + 1) //means same page, so no need to go to Efficiency Mode
                {
                    return;
                }
                //Update Thumbnail before moving to the next page
                PSNoteManager.RefreshThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize), objectCanvas.GetPageIndex());
                CloseallPages(true);
                // The index of the outgoing page is captured before the new page opens. It is
                // compared with the index read afterwards to pick the animation direction.
                int currentSheetIndex = objectCanvas.GetPageIndex();
                if (pagelist != null)
                {
                    // Indexing the ascending list with the zero-based target throws if the clicked
                    // number is larger than the page count.
                    currentPageId = pagelist[targetpageNumber];
                    // The old page is closed and the new page's sticky notes are loaded before
                    // OpenPage opens the new currentPageId.
                    objectCanvas.ClosePage(true);
                    LoadStickyNote(stickyNoteController.OpenStickyNote(currentPageId), false);
                    objectCanvas.OpenPage(currentPageId);
                }
                int selecteSheetIndex = objectCanvas.GetPageIndex();
                ResetCanvasSize();
                // The target counts as "before" when its index is lower; for example, moving from
                // index 4 to 2 gives true. Equal indexes skip the animation entirely.
                isTaregetPageBefore = selecteSheetIndex < currentSheetIndex ? true : false;
                if (selecteSheetIndex != currentSheetIndex)
                    PageAnimeStart(isTaregetPageBefore);
                HandleMultiSheetOpenInTokorotenMode(true);
                UpdatePageIndexDetails();
                SheetNavControlBtnState();
                // lastSetPageNo keeps the zero-based target index, not the one-based PageNumber.
                lastSetPageNo = targetpageNumber;
                CreateCacheWithoutErasableImage();
                UpdateEraserSize(currentSclaefactor);
                StopAllPenStrokes(true);
                TokorotenMultipageController.UpdateSheetNavControlState();
            } 
            else
            {
                // For each registered square menu, only the first submenu in EfficiencyMode is
                // unloaded; menus that have none, or that RetrieveSquareMenu does not return, are
                // skipped.
                foreach (int key in ((App)Application.Current).squareMenuList.Keys)
                {
                    Squaremenu item = RetrieveSquareMenu(key);
                    if (item != null)
                    {
                        IEnumerable<SquareMenu.ISMSubmenuControl> submenuCtrl = item.squareMenuControl.SquareMenuButtonAssignmentList.Where(itemTemp => itemTemp.Value.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.EfficiencyMode).Select(itemTemp => itemTemp.Value);
                        if (submenuCtrl.Count() != 0)
                        {
                            submenuCtrl.First().UnloadSubmenu();
                        }
                    }
                }
            }
            // The eraser owner is cleared on both branches, once a real switch or the menu
            // unloading has finished.
            inputdynamicRenderer.EraserUsedBy = -1;
        }

        /// <summary>
        /// Returns true when any Tokoroten view reports isPageAnimetionMoving; with no views it
        /// returns false.
        /// </summary>
        internal bool IsAnyPageAnimating()
        {
            if (TokorotenMultipageController.tokorotenViews.Values.Where(p => p.isPageAnimetionMoving).Count() > 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// This property and the two below hold no state here; they read and write the matching
        /// members of drawingCanvas.
        /// </summary>
        public Sharp.RenbeTix.ElnoVo.MisaZo.InputRenderer inputdynamicRenderer
        {
            get
            {
                return drawingCanvas.InputdynamicRenderer;
            }
            set
            {
                drawingCanvas.InputdynamicRenderer = value;
            }
        }

        public Sharp.RenbeTix.ElnoVo.MisaZo.OutputControl MouseOutputControl
        {
            get
            {
                return drawingCanvas.MouseOutputControl;
            }
            set
            {
                drawingCanvas.MouseOutputControl = value;
            }
        }

        public Sharp.RenbeTix.ElnoVo.MisaZo.OutputControl MouseOutputControlForEraser
        {
            get
            {
                return drawingCanvas.MouseOutputControlForEraser;
            }
            set
            {
                drawingCanvas.MouseOutputControlForEraser = value;
            }
        }

        private bool _isBigPad2PenOn;

        /// <summary>
        /// The stored flag is reported only while IsBigPad1PenOn is false, so pad 1 takes
        /// precedence. The setter stores the raw value, so setting true can still read back false.
        /// </summary>
        public bool IsBigPad2PenOn
        {
            get
            {
                return _isBigPad2PenOn && !IsBigPad1PenOn;
            }
            set
            {
                _isBigPad2PenOn = value;
            }
        }

        #region Sheet Expansion related Methods ##########################################################
        /// <summary>
        /// The 3840 by 2160 limit given to the pan window matches the caps used by the expansion
        /// handler below. Each handler is detached before being attached, so calling this method
        /// more than once leaves a single subscription.
        /// </summary>
        public virtual void InitiallizeAndRegisterPanWindowEvents()
        {
            panWindowCtrl.SetSheetLimitSize(3840d, 2160d); // Added for PAN Window.

            RenderOptions.SetBitmapScalingMode(panWindowCtrl, BitmapScalingMode.HighQuality);

            panWindowCtrl.SheetExpansionEventChanged -= new PanWindowControl.SheetExpansionEvent(panWindowCtrl_SheetExpansionEventChanged);
            panWindowCtrl.SheetExpansionEventChanged += new PanWindowControl.SheetExpansionEvent(panWindowCtrl_SheetExpansionEventChanged);

            PSNoteManager.ShowOrHideStatusChanged -= new NoteManagerControl.ShowOrHideStatus(ShowOrHidePanwindowStatus);
            PSNoteManager.ShowOrHideStatusChanged += new NoteManagerControl.ShowOrHideStatus(ShowOrHidePanwindowStatus);
        }

        /// <summary>
        /// Expansion modes write the enlarged size straight into currentPageData.PageSize, adding a
        /// quarter of the event's screen size per request and capping at 3840 wide and 2160 high.
        /// Move modes always animate without resizing. After the switch, whatever the mode, the
        /// navigation buttons, expansion status and each sticky note's screen-to-client offset are
        /// refreshed.
        /// </summary>
        private void panWindowCtrl_SheetExpansionEventChanged(object sender, SheetExpansionEventArgs eArgs)
        {
            Sharp.RenbeTix.SHPenData.PageData currentPageData = noteController.GetPageData(currentPageId);
            SheetPropertyEventArgs sheetPropEventArgs = new SheetPropertyEventArgs();
            Globals.GetSheetSize();

            Rect mcManiWindowCurrentMonitorWorkSize = Globals.GetCurrentMonitorWorkArea(this);

            //Rect obtained with the top-left offset 
            Rect dcRect = multitouchCanvas.GetDraiwngcanvasPosition();
            // Page-unit offsets are multiplied by this factor to give the screen-unit shift
            // applied to dcRect.
            double dcScaleFacX = multitouchCanvas.GetCurrentScaleFactorX();

            //Top-left offset target point
            Point imgPosition = new Point();
            imgPosition = this.TranslatePoint(new Point(0, 0), multitouchCanvas);

            switch (eArgs.SheetExpansionEventMode)
            {
                case PanWindowControl.SheetExpansionEventMode.ExpandLeft:
                    // The width grows by a quarter of the screen width, capped at 3840. PageOffset
                    // records the real growth: width 3500 with screen 1920 gives 3500 + 480 =
                    // 3980, capped to 3840, offset 340; width 2000 gives offset 480.
                    double prevLeftSideValue = currentPageData.PageSize.Width;
                    double increasedLeftSideValue = currentPageData.PageSize.Width + Math.Abs(eArgs.ScreenSize.Width / 4);
                    currentPageData.PageSize.Width = (increasedLeftSideValue) > 3840d ? 3840d : increasedLeftSideValue;

                    sheetPropEventArgs.PageOffset = (increasedLeftSideValue) > 3840d ? new Point(currentPageData.PageSize.Width - prevLeftSideValue, 0) : new Point(Math.Abs(eArgs.ScreenSize.Width / 4), 0);
                    sheetPropEventArgs.NewSheetSize = new Size(currentPageData.PageSize.Width, currentPageData.PageSize.Height);
                    // Sticky notes are shifted by the gap between the new size and objectCanvas's
                    // page size. That size is read before panWindowCtrl_ExpandSheetSizeChanged
                    // applies the new one, so the notes keep their place relative to content that
                    // moves right.
                    increasedLeftSideValue = sheetPropEventArgs.NewSheetSize.Width - objectCanvas.GetPageSize().Width;
                    double increasedtopSideValue = sheetPropEventArgs.NewSheetSize.Height - objectCanvas.GetPageSize().Height;
                    multitouchCanvas.Children.OfType<StickyNoteView>().ToList().ForEach(stickyNoteView =>
                    {
                        var oldPoints = new Point(Canvas.GetLeft(stickyNoteView), Canvas.GetTop(stickyNoteView));
                        Canvas.SetLeft(stickyNoteView, oldPoints.X + increasedLeftSideValue);
                        Canvas.SetTop(stickyNoteView, oldPoints.Y + increasedtopSideValue);
                        stickyNoteController.UpdateStickyNotePosition(stickyNoteView);
                    });

                    // The size is applied only after the notes have moved, because the shift above
                    // is measured against the size objectCanvas held before this call.
                    panWindowCtrl_ExpandSheetSizeChanged(sheetPropEventArgs);


                    // The drawing area moves left by the growth in screen units; an offset of 480
                    // at scale 0.5 moves it 240. If its left edge still lies inside the view, the
                    // frame is placed at once and the animating flag is cleared; otherwise the
                    // worker slides it into view.
                    dcRect.Offset(-sheetPropEventArgs.PageOffset.X * dcScaleFacX, 0);

                    if (dcRect.Left > 0)
                    {
                        RemovedObjectsFromCanvas(true);
                        multitouchCanvas.MoveAndNavigateSheetexpansionBlueFrame(dcRect.Left, dcRect.Top, sheetPropEventArgs.NewSheetSize);
                        panWindowCtrl.IsSheetExpansionAnimating = false;
                    }
                    else
                    {
                        StartSheetAnimation("ExpandLeft", sheetPropEventArgs.NewSheetSize, dcRect);
                    }

                    break;
                // Mirrors ExpandLeft vertically with a 2160 cap. The two difference variables were
                // declared in the ExpandLeft section; C# scopes them over the whole switch, but
                // each section must assign them before use.
                case PanWindowControl.SheetExpansionEventMode.ExpandTop:
                    double prevTopVal = currentPageData.PageSize.Height;
                    double topSheetSize = currentPageData.PageSize.Height + Math.Abs(eArgs.ScreenSize.Height / 4);
                    currentPageData.PageSize.Height = (topSheetSize) > 2160d ? 2160d : topSheetSize;
                    sheetPropEventArgs.PageOffset = (topSheetSize) > 2160d ? new Point(0, currentPageData.PageSize.Height - prevTopVal) : new Point(0, Math.Abs(eArgs.ScreenSize.Height / 4));
                    sheetPropEventArgs.NewSheetSize = new Size(currentPageData.PageSize.Width, currentPageData.PageSize.Height);
                    increasedLeftSideValue = sheetPropEventArgs.NewSheetSize.Width - objectCanvas.GetPageSize().Width;
                    increasedtopSideValue = sheetPropEventArgs.NewSheetSize.Height - objectCanvas.GetPageSize().Height;
                    multitouchCanvas.Children.OfType<StickyNoteView>().ToList().ForEach(stickyNoteView =>
                    {
                        var oldPoints = new Point(Canvas.GetLeft(stickyNoteView), Canvas.GetTop(stickyNoteView));
                        Canvas.SetLeft(stickyNoteView, oldPoints.X + increasedLeftSideValue);
                        Canvas.SetTop(stickyNoteView, oldPoints.Y + increasedtopSideValue);
                        stickyNoteController.UpdateStickyNotePosition(stickyNoteView);
                    });

                    panWindowCtrl_ExpandSheetSizeChanged(sheetPropEventArgs);

                    dcRect.Offset(0, -sheetPropEventArgs.PageOffset.Y * dcScaleFacX);

                    if (dcRect.Top > 0)
                    {
                        RemovedObjectsFromCanvas(true);
                        multitouchCanvas.MoveAndNavigateSheetexpansionBlueFrame(dcRect.Left, dcRect.Top, sheetPropEventArgs.NewSheetSize);
                        panWindowCtrl.IsSheetExpansionAnimating = false;
                    }
                    else
                    {
                        StartSheetAnimation("ExpandTop", sheetPropEventArgs.NewSheetSize, dcRect);
                    }
                    break;
                // Right expansion adds width without any PageOffset, so existing content and
                // sticky notes keep their positions. Only the cap at 3840 limits the growth.
                case PanWindowControl.SheetExpansionEventMode.ExpandRight:
                    currentPageData.PageSize.Width = currentPageData.PageSize.Width + eArgs.ScreenSize.Width / 4;
                    currentPageData.PageSize.Width = currentPageData.PageSize.Width > 3840d ? 3840d : currentPageData.PageSize.Width;

                    double currenPageWidth = currentPageData.PageSize.Width > 3840d ? 0 : eArgs.ScreenSize.Width / 4;
                    sheetPropEventArgs.NewSheetSize = new Size(currentPageData.PageSize.Width, currentPageData.PageSize.Height);
                    panWindowCtrl_ExpandSheetSizeChanged(sheetPropEventArgs);
                    
                    // If the right edge, pushed out by the added width in screen units, still fits
                    // inside RootGrid, the frame is placed directly; otherwise the view animates
                    // toward the new edge. For example, Right 1000, added 480 at scale 0.5 and
                    // RootGrid 1920 gives 1240, which fits.
                    if ((dcRect.Right + currenPageWidth * dcScaleFacX) < RootGrid.ActualWidth)
                    {
                        RemovedObjectsFromCanvas(true);
                        multitouchCanvas.MoveAndNavigateSheetexpansionBlueFrame(dcRect.Left, dcRect.Top, sheetPropEventArgs.NewSheetSize);
                        panWindowCtrl.IsSheetExpansionAnimating = false;
                    }
                    else
                    {
                        StartSheetAnimation("ExpandRight", sheetPropEventArgs.NewSheetSize, dcRect);
                    }
                    break;
                // Mirrors ExpandRight vertically, with a 2160 cap and the check made against
                // RootGrid's height.
                case PanWindowControl.SheetExpansionEventMode.ExpandBottom:
                    currentPageData.PageSize.Height = currentPageData.PageSize.Height + Math.Abs(eArgs.ScreenSize.Height / 4);
                    currentPageData.PageSize.Height = currentPageData.PageSize.Height > 2160d ? 2160d : currentPageData.PageSize.Height;

                    double currentPageHeight = currentPageData.PageSize.Height > 2160d ? 0 : eArgs.ScreenSize.Height / 4;
                    sheetPropEventArgs.NewSheetSize = new Size(currentPageData.PageSize.Width, currentPageData.PageSize.Height);
                    panWindowCtrl_ExpandSheetSizeChanged(sheetPropEventArgs);
                    if ((dcRect.Bottom + currentPageHeight * dcScaleFacX) < RootGrid.ActualHeight)
                    {
                        RemovedObjectsFromCanvas(true);
                        multitouchCanvas.MoveAndNavigateSheetexpansionBlueFrame(dcRect.Left, dcRect.Top, sheetPropEventArgs.NewSheetSize);
                        panWindowCtrl.IsSheetExpansionAnimating = false;
                    }
                    else
                    {
                        StartSheetAnimation("ExpandBottom", sheetPropEventArgs.NewSheetSize, dcRect);
                    }

                    break;
                // The move modes keep the current size and always go through the animation worker,
                // which limits each step to the visible edges.
                case PanWindowControl.SheetExpansionEventMode.MoveLeft:
                    StartSheetAnimation("MoveLeft", new Size(currentPageData.PageSize.Width, currentPageData.PageSize.Height), dcRect);
                    break;
                case PanWindowControl.SheetExpansionEventMode.MoveTop:

                    StartSheetAnimation("MoveTop", new Size(currentPageData.PageSize.Width, currentPageData.PageSize.Height), dcRect);
                    break;
                case PanWindowControl.SheetExpansionEventMode.MoveRight:
                    StartSheetAnimation("MoveRight", new Size(currentPageData.PageSize.Width, currentPageData.PageSize.Height), dcRect);
                    break;
                case PanWindowControl.SheetExpansionEventMode.MoveBottom:
                    StartSheetAnimation("MoveBottom", new Size(currentPageData.PageSize.Width, currentPageData.PageSize.Height), dcRect);
                    break;
                case PanWindowControl.SheetExpansionEventMode.ZoomOut:
                    multitouchCanvas.PageZoomOut();
                    multitouchCanvas.UpdateMainWindowSheetExpansionBtn();

                    break;
                case PanWindowControl.SheetExpansionEventMode.ZoomIn:
                    multitouchCanvas.PageZoomIn();
                    multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
                    break;
                // Close routes through the shared show/hide path, so the hidden state is also
                // written to the settings.
                case PanWindowControl.SheetExpansionEventMode.Close:
                    ShowOrHidePanwindowStatus(false);
                    break;
                // The canvas ignores input while the expansion thumb is dragged; it is re-enabled
                // on completion, and only then are the pan-window bounds checked.
                case PanWindowControl.SheetExpansionEventMode.ThumbDragStarted:
                    multitouchCanvas.IsEnabled = false;
                    break;
                case PanWindowControl.SheetExpansionEventMode.ThumbDragCompleted:
                    multitouchCanvas.IsEnabled = true;
                    CheckBounds(panWindowCtrl);
                    panWindowCtrl.SheetExpansionThumb.Cursor = Cursors.Arrow;
                    break;
                case PanWindowControl.SheetExpansionEventMode.PanDragLeave:
                    multitouchCanvas.RecalculateCurrentScreenToClientOffset();
                    multitouchCanvas.UpdateCurrentPageState();
                    multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
                    break;
                default:
                    break;
            }
            // These updates run after every mode, including unhandled ones, so button state always
            // reflects the latest sheet position.
            panWindowCtrl.UpdatePanWindowNavigationButtonState();
            ValidateMwSheetExpansionStatus();
            // Each sticky note's own canvas recalculates its screen offset because the sheet under
            // it may have moved or resized.
            multitouchCanvas.Children.OfType<StickyNoteView>().ToList().ForEach(stickynoteview =>
            {
                stickynoteview.sdkCanvas.RecalculateCurrentScreenToClientOffset();
            });
        }

        /// <summary>
        /// Arguments travel to the worker as an object array whose order DoWork reads back by
        /// index: 0 size, 1 direction, 2 scale, 3 RootGrid size, 4 drawing rect. Both ends must
        /// change together. The scale and RootGrid size are read here, before the worker starts. A
        /// new worker replaces the field on each call.
        /// </summary>
        private void StartSheetAnimation(string expandingDirection, Size newSheetSize, Rect DCRect)
        {

            object[] obj = new object[5];
            obj[0] = newSheetSize;
            obj[1] = expandingDirection;
            obj[2] = multitouchCanvas.GetCurrentScaleFactorX();
            obj[3] = new Size(RootGrid.ActualWidth, RootGrid.ActualHeight);
            obj[4] = DCRect;
            RemovedObjectsFromCanvas(true);
            if (PSNoteManager.PageThumbnailsControl.IsSheetListOpen)
            {
                PSNoteManager.PageThumbnailsControl.HiddenMode();
            }
            // Drawing stays disabled until bckgroundSheetAnimation_RunWorkerCompleted re-enables
            // it.
            DisableDrawingCanvasOperation(true);
            bckgroundSheetAnimation = new BackgroundWorker();
            bckgroundSheetAnimation.DoWork += new DoWorkEventHandler(bckgroundSheetAnimation_DoWork);
            bckgroundSheetAnimation.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bckgroundSheetAnimation_RunWorkerCompleted);
            bckgroundSheetAnimation.RunWorkerAsync(obj);
        }

        /// <summary>
        /// Runs on a BackgroundWorker thread and moves the frame in ANIMATIONDURATION + 1 steps,
        /// sleeping 30 ms between them. Move directions size each step from RootGrid; expansions
        /// size them from Globals.GetSheetSize().
        /// </summary>
        private void bckgroundSheetAnimation_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] prm = (object[])e.Argument;
            double scaleFactor = (double)prm[2];
            Size newSheetSize = ((Size)prm[0]);
            Size RootGridSize = ((Size)prm[3]);
            String expandingDirection = ((String)prm[1]);
            Rect DCRect = (Rect)prm[4];
            Size maxScreenSizeOfMW;

            // "MoveBookMark" is also treated as a move; its own case below keeps the frame in
            // place.
            if (expandingDirection == "MoveLeft" || expandingDirection == "MoveTop" || expandingDirection == "MoveRight" || expandingDirection == "MoveBottom" || expandingDirection == "MoveBookMark")
            {
                maxScreenSizeOfMW = new Size(RootGridSize.Width, RootGridSize.Height);
            }
            else
            {
                maxScreenSizeOfMW = Globals.GetSheetSize();
            }
            switch (expandingDirection)
            {
                case "ExpandLeft":
                case "MoveLeft":
                    // The total travel is a quarter of the width, but never more than
                    // |DCRect.Left|, so a negative left edge ends exactly at 0. For example, width
                    // 1920 gives 480; Left -200 cuts it to 200, and the frame travels from -200 to
                    // 0.
                    double diffScreenWidth = maxScreenSizeOfMW.Width / 4;
                    if (Math.Abs(DCRect.Left) < diffScreenWidth)
                        diffScreenWidth = Math.Abs(DCRect.Left);
                    // The loop bound is inclusive, so the last step lands exactly on the target;
                    // with ANIMATIONDURATION 10 that is 11 frames and about 330 ms of sleep.
                    for (int latCntr = 0; latCntr <= ANIMATIONDURATION; latCntr++)
                    {
                        double posVal = (DCRect.Left) + ((diffScreenWidth * latCntr) / (ANIMATIONDURATION));
                        multitouchCanvas.MoveAndNavigateSheetexpansionBlueFrame(posVal, DCRect.Top, newSheetSize);
                        Thread.Sleep(30);
                    }
                    break;
                case "ExpandTop":
                case "MoveTop":
                    // Vertical twin of the left case: travel is capped at |DCRect.Top|, so a
                    // negative top edge ends at 0.
                    double diffScreenHeight = maxScreenSizeOfMW.Height / 4;
                    if (Math.Abs(DCRect.Top) < diffScreenHeight)
                        diffScreenHeight = Math.Abs(DCRect.Top);
                    for (int verCntr = 0; verCntr <= ANIMATIONDURATION; verCntr++)
                    {
                        double posVal = (DCRect.Top) + ((diffScreenHeight * verCntr) / (ANIMATIONDURATION));
                        multitouchCanvas.MoveAndNavigateSheetexpansionBlueFrame(DCRect.Left, posVal, newSheetSize);
                        Thread.Sleep(30);
                    }
                    break;
                case "ExpandRight":
                    {
                        // sheetExpWidthR is how far the scaled sheet overhangs RootGrid. When a
                        // full quarter step would pass it, travel becomes overhang + Left, which
                        // ends at -overhang with the right edges aligned. For example, width 3000
                        // at scale 0.5 in a 1200 grid overhangs 300; Left 0 travels 300 instead of
                        // 480.
                        double diffScreenWidthR = maxScreenSizeOfMW.Width / 4;
                        double sheetExpWidthR = ((newSheetSize.Width * scaleFactor) - RootGridSize.Width);
                        if (Math.Abs(DCRect.Left - diffScreenWidthR) > sheetExpWidthR)
                        {
                            diffScreenWidthR = sheetExpWidthR + DCRect.Left;
                        }
                        for (int latCntr = 0; latCntr <= ANIMATIONDURATION; latCntr++)
                        {
                            double posVal = (DCRect.Left) - ((diffScreenWidthR * latCntr) / (ANIMATIONDURATION));
                            multitouchCanvas.MoveAndNavigateSheetexpansionBlueFrame(posVal, DCRect.Top, newSheetSize);
                            Thread.Sleep(30);
                        }
                    }
                    break;
                case "MoveRight":
                    {
                        // At scale 1, travel is limited to the gap between the sheet's right edge
                        // and RootGrid's width. At other scales, the overhang rule from
                        // ExpandRight applies, but only while the left edge is already negative.
                        double diffScreenWidthR = maxScreenSizeOfMW.Width / 4;
                        if (scaleFactor == 1)
                        {
                            double diffWithRight = Math.Abs(DCRect.Right - RootGridSize.Width);
                            if (diffWithRight < diffScreenWidthR)
                                diffScreenWidthR = diffWithRight;
                        }
                        else
                        {
                            double sheetExpWidthR = ((newSheetSize.Width * scaleFactor) - RootGridSize.Width);
                            if(Math.Abs(DCRect.Left - diffScreenWidthR) > sheetExpWidthR && DCRect.Left < 0)
                                diffScreenWidthR = sheetExpWidthR + DCRect.Left ;
                        }
                        for (int latCntr = 0; latCntr <= ANIMATIONDURATION; latCntr++)
                        {
                            double posVal = (DCRect.Left) - ((diffScreenWidthR * latCntr) / (ANIMATIONDURATION));
                            multitouchCanvas.MoveAndNavigateSheetexpansionBlueFrame(posVal, DCRect.Top, newSheetSize);
                            Thread.Sleep(30);
                        }
                    }
                    break;
                case "ExpandBottom":
                    {
                        // Vertical twin of ExpandRight: travel stops when the bottom edges of the
                        // scaled sheet and RootGrid align.
                        double diffScreenHeightB = maxScreenSizeOfMW.Height / 4;
                        double sheetExpHeightB = ((newSheetSize.Height * scaleFactor) - RootGridSize.Height);
                        if (Math.Abs(DCRect.Top - diffScreenHeightB) > sheetExpHeightB)
                        {
                            diffScreenHeightB = sheetExpHeightB + DCRect.Top;
                        }
                        for (int verCntr = 0; verCntr <= ANIMATIONDURATION; verCntr++)
                        {
                            double posVal = (DCRect.Top) - ((diffScreenHeightB * verCntr) / (ANIMATIONDURATION));
                            multitouchCanvas.MoveAndNavigateSheetexpansionBlueFrame(DCRect.Left, posVal, newSheetSize);
                            Thread.Sleep(30);
                        }
                    }
                    break;
                case "MoveBottom":
                    {
                        // Vertical twin of MoveRight, using the bottom gap at scale 1 and the
                        // overhang rule otherwise.
                        double diffScreenHeightB = maxScreenSizeOfMW.Height / 4;
                        if (scaleFactor == 1)
                        {
                            double diffWithBottom = Math.Abs(DCRect.Bottom - RootGridSize.Height);
                            if (diffWithBottom < diffScreenHeightB)
                                diffScreenHeightB = diffWithBottom;
                        }
                        else
                        {
                            double sheetExpHeightB = ((newSheetSize.Height * scaleFactor) - RootGridSize.Height);
                            if (Math.Abs(DCRect.Top - diffScreenHeightB) > sheetExpHeightB && DCRect.Top < 0)
                                diffScreenHeightB = sheetExpHeightB + DCRect.Top;
                        }
                        for (int verCntr = 0; verCntr <= ANIMATIONDURATION; verCntr++)
                        {
                            double posVal = (DCRect.Top) - ((diffScreenHeightB * verCntr) / (ANIMATIONDURATION));
                            multitouchCanvas.MoveAndNavigateSheetexpansionBlueFrame(DCRect.Left, posVal, newSheetSize);
                            Thread.Sleep(30);
                        }
                    }
                    break;
                // The frame is redrawn at the same position on every step, so this case holds
                // still for the length of the animation.
                case "MoveBookMark":
                    for (int latCntr = 0; latCntr <= ANIMATIONDURATION; latCntr++)
                    {
                        multitouchCanvas.MoveAndNavigateSheetexpansionBlueFrame(DCRect.Left, DCRect.Top, newSheetSize);
                        Thread.Sleep(30);
                    }
                    break;
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the context that started it, here the window's thread.
        /// Clearing the animating flag and re-enabling drawing mark the end of the sequence begun
        /// in StartSheetAnimation.
        /// </summary>
        private void bckgroundSheetAnimation_RunWorkerCompleted(object sender,RunWorkerCompletedEventArgs e)
        {
            bckgroundSheetAnimation = null;
            multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
            DisableDrawingCanvasOperation(false);
            panWindowCtrl.IsSheetExpansionAnimating = false;
        }

        /// <summary>
        /// Acts only when the stored page size differs from the requested one. The negated
        /// PageOffset is given to SetPageSize as the origin; right and bottom expansion set no
        /// PageOffset here. The thumbnail is refreshed, and the page is reopened on objectCanvas
        /// before ResetCanvasSize.
        /// </summary>
        internal void panWindowCtrl_ExpandSheetSizeChanged(SheetPropertyEventArgs sheetPropEventArgs)
        {
            if (noteController.GetPageData(currentPageId).PageSize != sheetPropEventArgs.NewSheetSize)
            {
                objectCanvas.SetPageSize(new Point(-sheetPropEventArgs.PageOffset.X, -sheetPropEventArgs.PageOffset.Y),
                                         sheetPropEventArgs.NewSheetSize);
                 //Update the thumbnail
                PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize), objectCanvas.GetPageIndex());
                objectCanvas.ClosePage(true);
                objectCanvas.OpenPage(currentPageId);
                ResetCanvasSize();
            }
        }

        /// <summary>
        /// Which windows change depends on the application mode: every whiteboard in Normal, only
        /// active views in Tokoroten, and just this window in WideBoard. The flag is written to
        /// both current and default settings whatever the mode.
        /// </summary>
        internal virtual void ShowOrHidePanwindowStatus(bool showOrhidestatus)
        {
            switch (((App)Application.Current).ApplicationMode)
            {
                case App.AppMode.Normal:
                    ((App)Application.Current).whiteBoardList.Values.ToList<MainWindow>().ForEach(mainWindow => { SetPanWindowStatus(showOrhidestatus, mainWindow); });
                    break;
                case App.AppMode.Tokoroten:
                    TokorotenMultipageController.tokorotenViews.Values.ToList<MainWindow>().ForEach(mainWindowItem => 
                    {
                        if(mainWindowItem.IsActive)
                        {
                            SetPanWindowStatus(showOrhidestatus, mainWindowItem);
                        }
                    });
                    break;
                case App.AppMode.WideBoard:
                    SetPanWindowStatus(showOrhidestatus, this);
                    break;
            }

            MainTab.currentSettings.PensoftAppSettings.PANWindowStatus = showOrhidestatus;
            App.DefaultSettings.PensoftAppSettings.PANWindowStatus = showOrhidestatus;
            UpdatePanImage();

            CheckBounds(panWindowCtrl);
        }

        /// <summary>
        /// The classic menu's pan area and the pan window show in opposite states. The area uses
        /// Hidden, keeping its layout space, while the control uses Collapsed and frees it.
        /// </summary>
        void SetPanWindowStatus(bool showOrhidestatus, MainWindow mainWindow)
        {
            mainWindow.PSClassicMenuControl.PanWindowArea.Visibility = showOrhidestatus ? Visibility.Hidden : Visibility.Visible;
            mainWindow.panWindowCtrl.Visibility = showOrhidestatus ? Visibility.Visible : Visibility.Collapsed;
            mainWindow.PSNoteManager.panWindowIsChecked = showOrhidestatus;
            mainWindow.PSNoteManager.SetPanWindowControlState();
        }

        /// <summary>
        /// Drawing is disabled for the drag. Completion, stylus leave and mouse leave all re-enable
        /// it, so a drag that ends outside the control still restores input.
        /// </summary>
        private void PanControl_PanDragStarted(object sender, PanWindowControl.PanEventDragArgs e)
        {
            drawingCanvas.IsEnabled = false;
        }

        private void PanControl_PanDragDelta(object sender, PanWindowControl.PanEventDragArgs e)
        {
            // A delta beyond ±1000 on either axis is dropped for that step; for example, 1200 is
            // ignored while 900 is applied.
            if ((e.deltaX > 1000d) || e.deltaX < -1000d)
                return;
            if ((e.deltaY > 1000d) || e.deltaY < -1000d)
                return;

            InitializePanWindowPanDragDelta(new Point(e.deltaX, e.deltaY));
            EnableDisableGestureSheetexpansionButtons(false);
        }

        private void PanControl_PanDragCompleted(object sender, PanWindowControl.PanEventDragArgs e)
        {
            // Drawing is re-enabled before the delta check, so an oversized final delta still
            // leaves the canvas usable.
            drawingCanvas.IsEnabled = true;

            if ((e.deltaX > 1000d) || e.deltaX < -1000d)
                return;
            if ((e.deltaY > 1000d) || e.deltaY < -1000d)
                return;

            // Screen offsets, page state and expansion buttons are refreshed once per completed
            // drag rather than on every delta.
            multitouchCanvas.RecalculateCurrentScreenToClientOffset();
            multitouchCanvas.UpdateCurrentPageState();
            multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
        }

        private void PanControl_StylusLeave(object sender, StylusEventArgs e)
        {
            drawingCanvas.IsEnabled = true;
        }

        private void PanControl_MouseLeave(object sender, MouseEventArgs e)
        {
            drawingCanvas.IsEnabled = true;
        }

        /// <summary>
        /// Fits the canvas, then refreshes expansion buttons and page state to match the fitted
        /// view.
        /// </summary>
        private void PanControl_PanFit(object sender, PanWindowControl.PanEventFitArgs e)
        {
            OnFitCanvas();
            multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
            multitouchCanvas.UpdateCurrentPageState();
        }
        #endregion ##############################################################################################

        /// <summary>
        /// Setts the Fit functionality for the current canvas.
        /// </summary>
        private void OnFitCanvas()
        {
            multitouchCanvas.TogglePageZoomingForDoubleClick(false);

            // The bounds are computed in a callback queued on the window's dispatcher rather than
            // inline; any exception inside it is swallowed, leaving the pan rectangle unchanged.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Both canvases must be loaded before their positions and sizes are read.
                    if (!multitouchCanvas.IsLoaded || !drawingCanvas.IsLoaded) //It is throwing error due to invalid parameters, so added check for catching image cordinates and window size
                        return;

                    Point imgPosition = this.TranslatePoint(new Point(0, 0), multitouchCanvas);
                    double scaleFactorX = multitouchCanvas.GetCurrentScaleFactorX();
                    double scaleFactorY = multitouchCanvas.GetCurrentScaleFactorY();

                    // Dividing by the scale gives the unscaled extent; an ActualWidth of 1920 at
                    // scale 0.5 gives 3840.
                    double mcActualWidth = multitouchCanvas.ActualWidth / scaleFactorX;
                    double mcActualHeight = multitouchCanvas.ActualHeight / scaleFactorY;
                    
                    // The rectangle starts at the window origin mapped into multitouchCanvas
                    // coordinates and spans the unscaled size, and the pan window draws its view
                    // rectangle from it.
                    Rect newBound = new Rect(imgPosition.X, imgPosition.Y, mcActualWidth, mcActualHeight);
                    panWindowCtrl.UpdateRectangle(newBound);
                }
                catch
                { 
                }

            }));
        }
        #endregion
    }
}
