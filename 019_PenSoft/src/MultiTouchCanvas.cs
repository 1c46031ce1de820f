/*
 * A WPF canvas that holds the sheet's render transform and turns input into changes of that
 * matrix. It handles touch manipulations, raw two-point touch frames and mouse or stylus pan
 * events, and turns them into zoom, pan, page navigation, or moving, scaling and rotating the
 * selected objects. InitializeDeligatesForMultiTouch picks a set of delegates per board kind
 * (white board, transparent overlay, wide board) and per dual-touch setting. ManipulationStarting
 * then chooses the board or the selection handler, and ManipulationDelta calls it under a lock.
 * Within a gesture, handlers share siftSize (the pan accumulated so far), multiTouchMode (chosen
 * once per gesture) and pageSwitched_InPanOperation. ManipulationCompleted and
 * ShutDownMultiTouchMode restore the menu modes and write each page's scale and offset into
 * extraPageInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.ElnoVo;
using ObjectSelectionControl;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace PenSoft
{
    /// <summary>
    /// Once InitializeObjects has run, this canvas's RenderTransform is matrixTransform. Every pan
    /// or zoom below writes a new matrix into it, then asks drawingCanvas to recompute its
    /// screen-to-client offset so that later pointer hit-testing matches what is shown.
    /// </summary>
    class MultiTouchCanvas : System.Windows.Controls.Canvas
    {
        #region private variables

        /// <summary>
        /// Signature of the two-finger whiteboard handlers kept in defaultWhiteBoardFunction.
        /// Matrix is a struct, so each handler gets its own copy and must assign
        /// matrixTransform.Matrix for a change to take effect.
        /// </summary>
        private delegate void WhiteBoardGestureDelegate(ManipulationDeltaEventArgs e, Matrix matrix, double currentPinchZoom);
        /// <summary>
        /// Reset to Default_MultiTouch_Gesture_Whiteboard whenever a manipulation starts on the
        /// blank board. It becomes MultiTouch_PanPage or MultiTouch_PinchZoom once a mode is
        /// decided, and MultiTouch_PanPage_Empty after a page switch, so the rest of that gesture
        /// does nothing; the mode decision never overwrites the empty handler.
        /// </summary>
        private WhiteBoardGestureDelegate defaultWhiteBoardFunction;
        /// <summary>
        /// Pan accumulated since the current gesture or press began, in subGrid pixels. It is reset
        /// at ManipulationStarting, on mouse or stylus up and after page navigation. Its sign and
        /// size drive page navigation, the dead zones and the drag limits; for example, deltas of
        /// -30 and -40 leave X at -70.
        /// </summary>
        public Point siftSize;
        /// <summary>
        /// Finger distance seen at the previous accepted touch frame. Null means the next frame
        /// only records a baseline and applies nothing; it is cleared at manipulation start and
        /// after every page switch.
        /// </summary>
        private double? prvDistance;
        /// <summary>
        /// Handler that ProcessTouchPointsToMultiTouch calls for each two-point frame.
        /// PreParePensoftForMultiPointGuesture copies the initial handler into it. Mode decisions
        /// replace it with the pan or zoom handler unless it already holds TouchFrame_Do_Nothing,
        /// which then stays for the rest of the gesture.
        /// </summary>
        private TouchFrameProcessingGestureFunction currentTouchFrameProcessingGestureFunction;
        /// <summary>
        /// Set per board kind in InitializeDeligatesForMultiTouch:
        /// TouchFrame_Initial_Decision_Making for a dual-touch white board, otherwise one of the
        /// handlers whose bodies are empty.
        /// </summary>
        private TouchFrameProcessingGestureFunction initialTouchFrameProcessingGestureFunction;
        private delegate void TouchFrameProcessingGestureFunction(TouchPoint tpc0, TouchPoint tpc1);
        /// <summary>
        /// Running sums of frame-to-frame distance change and average finger offset, each
        /// multiplied by 4, used by TouchFrame_Initial_Decision_Making. They are zeroed whenever a
        /// new baseline frame is recorded.
        /// </summary>
        private double cumilativeDistance;
        private double cumilativeOffset;
        #endregion private variables

        private MainWindow parentMainWindow;
        public SDKCanvas drawingCanvas;
        public Grid subGrid;
        private UICanvas uiCanvas;
        private SHPenNoteController noteController;

        /// <summary>
        /// True from PreParePensoftForMultiPointGuesture until ShutDownMultiTouchMode. While it is
        /// set, the one-finger board pan branches are skipped and the two-finger setup on the first
        /// delta is not repeated.
        /// </summary>
        private bool multiTouchModeEnabled = false;
        private InputRenderer inputdynamicRenderer;
        /// <summary>
        /// Provides the default scale and the initial translation that ReloadCurrentPageData uses
        /// for pages whose stored PageExtraInfo is still empty.
        /// </summary>
        private SheetExpensionPercentage sheetExpensionPercentage;

        #region public variable
        /// <summary>
        /// The canvas RenderTransform. M11 and M22 are read as the X and Y zoom, OffsetX and
        /// OffsetY as the pan; GetCurrentScaleFactorX simply returns M11.
        /// </summary>
        public MatrixTransform matrixTransform;
        /// <summary>
        /// Origin captured on the first two-finger delta. TouchFrame_PinchZoom scales around this
        /// fixed point instead of the live finger midpoint.
        /// </summary>
        private Point manipulationOrigin = new Point(0, 0);

        /// <summary>
        /// Finger positions from the last accepted touch frame, used to compute the average
        /// movement of both fingers in the next frame.
        /// </summary>
        private Point prvTouchFrame_Point0 = new Point(0, 0);
        private Point prvTouchFrame_Point1 = new Point(0, 0);
        /// <summary>
        /// Bounds of a drawingCanvas-sized rectangle mapped from this canvas into subGrid, stored
        /// by several pan routines each time they run.
        /// </summary>
        public Rect transformRectToScreenCaptureTool;
        public TokorotenPropertyEventArgs tokorotenArgs;
        #endregion

        #region private variable

        private double kMinTransition_For_Pan = 10;
        /// <summary>
        /// Distance change in pixels below which TouchFrame_PinchZoom ignores a frame. With 10,
        /// fingers moving from 200 to 208 apart cause no zoom; because the baseline is kept, the
        /// change keeps adding up until it passes 10.
        /// </summary>
        private double kMinDistance_For_PinchZoom = 10;

        /// <summary>
        /// Index parsed from the selected square-menu button's Tag, minus one, recorded before the
        /// menu is switched to ViewMode.
        /// </summary>
        private int squarMenuButtonIndex = 0;
        /// <summary>
        /// A frame is ignored for the pan/zoom decision when both the average finger offset and the
        /// distance change are under this many pixels.
        /// </summary>
        private double kMinOffsetForDecisionMaking = 2;
        /// <summary>
        /// Set at manipulation start when the gesture began on a SelectionControl. While true, raw
        /// touch frames are ignored, and the menu switching in PreParePensoftForMultiPointGuesture
        /// and ShutDownMultiTouchMode is skipped.
        /// </summary>
        private bool isDrawingObjectSelected = false;
        /// <summary>
        /// Reset at every manipulation start; ShutDownMultiTouchMode pushes selection updates to
        /// the main window when it is true.
        /// </summary>
        private bool isSelectedObjectMoved = false;
        /// <summary>
        /// Operation chosen for the current two-finger gesture. It starts as None at
        /// ManipulationStarting and, once set, is not re-decided within that gesture.
        /// </summary>
        private MultiTouchMode multiTouchMode = MultiTouchMode.None;
        /// <summary>
        /// Last operation actually applied (zoom, or rotation for objects). ShutDownMultiTouchMode
        /// reads it only to pick the usage-log message.
        /// </summary>
        private MultiTouchMode completedMode = MultiTouchMode.None;
        /// <summary>
        /// Counters of deltas showing a scale change or a rotation for the selected-object gesture;
        /// the one that passes SuccessiveIterationsForFavoringSingleOperationForObjectSelection
        /// first wins.
        /// </summary>
        private int zoomValueChangedCount = 0;
        private int translateValueChangedCount = 0;
        /// <summary>
        /// Divides the subGrid width to get the overlay page-turn limit. With 4 and a 1920-pixel
        /// width, panning the overlay past 480 pixels either way triggers navigation.
        /// </summary>
        public int MultiBoardFactor = 4;
        /// <summary>
        /// Square-menu mode captured just before a gesture forces ViewMode, so that
        /// ShutDownMultiTouchMode can put it back.
        /// </summary>
        private SquareMenu.SquareMenuMode currentMode = SquareMenu.SquareMenuMode.Thumb;
        /// <summary>
        /// Per-delta zoom ratio, where 1 means no change. ScaleSelectedObject multiplies control
        /// sizes by it, so it must be set for the current delta before objects are scaled.
        /// </summary>
        private double currentPinchZoom = 1;
        /// <summary>
        /// These tuning defaults are overwritten in InitializeObjects whenever
        /// GuestureTuningParameters is present in the settings.
        /// </summary>
        private double minScaleChangeToDecideforZoomMode = 0.003;
        private double minOffsetChangeToDecideforPanMode = 5;
        private double minRotationChangeToDecideforObjectRoation = 0.75;
        private int SuccessiveIterationsForFavoringSingleOperationForPage = 4;
        private int SuccessiveIterationsForFavoringSingleOperationForObjectSelection = 2;
        
        /// <summary>
        /// Device id to previous menu mode, rebuilt only when IsBigPad2PenOn.
        /// ShutDownMultiTouchMode indexes it by each squareMenuList key, so every such key must
        /// have been added here during preparation.
        /// </summary>
        private Dictionary<int, SquareMenu.SquareMenuMode> currentSquareMenuList;
        /// <summary>
        /// Minimum width and height in pixels that ScaleSelectedObject will accept; a smaller
        /// result leaves the control unchanged.
        /// </summary>
        private double kLimit = 10;
        /// <summary>
        /// Per-page zoom and offset, so each page reopens where it was left. In the
        /// App.AppMode.Tokoroten mode every collection change is pushed to the other windows'
        /// canvases.
        /// </summary>
        internal ObservableDictionary<PageId, PageExtraInfo> extraPageInfo = new ObservableDictionary<PageId, PageExtraInfo>();
        /// <summary>
        /// Manipulator ids already handled as touch in this gesture; each id's in-progress stroke
        /// is cancelled only once. Cleared at manipulation start and at shutdown.
        /// </summary>
        private HashSet<int> touchDeviceIDs = new HashSet<int>();

        /// <summary>
        /// Hard zoom bounds for pinch gestures: a pinch never takes M11 below 0.5 or above 4.
        /// </summary>
        private const double kMinZoom = 0.5;
        private const double kMaxZoom = 4;
        #endregion

        #region variable

        /// <summary>
        /// True only when the settings enable DualTouch and disable MultiTouch; any other
        /// combination selects the single-finger "WhenMultiTouchNotEnabled" handlers.
        /// </summary>
        private bool isMultiTouchEnabledInSpec;
        /// <summary>
        /// Set when a pan gesture navigated to another page; ManipulationCompleted then skips
        /// saving the translation and DragSheet stops moving the sheet.
        /// </summary>
        private bool pageSwitched_InPanOperation = false;
        private int minNumberOfActivePointsRequiredToIgonoreGesture = 30;
        // working fields for single entry
        private Object singleEntryLock = new Object();
        #endregion

        #region ManiPulation_Utility

        public double minTime = 3;
        /// <summary>
        /// Flick window in milliseconds checked by GetSeconds. A gesture or press released within
        /// 400 ms of startTime may turn the page through PanPageByFlick.
        /// </summary>
        public double maxTime = 400;
        /// <summary>
        /// Set at manipulation start and on mouse or stylus down; GetSeconds measures the elapsed
        /// time from here.
        /// </summary>
        public DateTime startTime = DateTime.UtcNow;

        /// <summary>
        /// One finger in ViewMode pans the sheet through currentPagePanFunctionUsingManipulation;
        /// other finger counts are ignored here.
        /// </summary>
        private void Manipulation_OnWhiteBoard_WhenMultiTouchNotEnabled(ManipulationDeltaEventArgs e, Squaremenu squareMenu)
        {
            //Enable pagepanning when multitouch is not enabled
            int activeManipulatorCount = e.Manipulators.Count();
            if ((1 == activeManipulatorCount) && (SquareMenu.SquareMenuMode.ViewMode == squareMenu.squareMenuControl.Mode))
            {
                if (!pagePanningEnabled)
                {
                    // With this set, ManipulationCompleted calls the pan end function and saves
                    // the final translation for the page.
                    pagePanningEnabled = true;
                }
                e.Handled = true;
                // A true result means the pan function navigated or is disabled; completing the
                // manipulation stops the remaining deltas from moving the newly shown page.
                if (currentPagePanFunctionUsingManipulation(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y))
                {
                    e.Complete();
                }
            }
            //else pagepanning disabled no need to handle anything.
        }
        
        /// <summary>
        /// Two fingers go to the current whiteboard handler after the pen filter. One finger pans
        /// only when it started on this blank canvas (e.Source == this), no two-finger gesture is
        /// active and the menu is in ViewMode.
        /// </summary>
        private void Manipulation_OnWhiteBoard(ManipulationDeltaEventArgs e, Squaremenu squareMenu)
        {
            int activeManipulatorCount = e.Manipulators.Count();

            // MultiTouch mode active
            if ((2 == activeManipulatorCount))
            {
                // AddTouchDeviceToFilter returns false when one of the contacts belongs to a pen
                // in BigPad2 mode; the whole manipulation is ended then, so a pen never zooms or
                // pans.
                if (!AddTouchDeviceToFilter(e.Manipulators))
                {
                    e.Complete();
                    return;
                }
                defaultWhiteBoardFunction(e, matrixTransform.Matrix, currentPinchZoom);
            }
            else if((1 == activeManipulatorCount) && e.Source == this 
                && multiTouchModeEnabled == false && (SquareMenu.SquareMenuMode.ViewMode == squareMenu.squareMenuControl.Mode))
            {
                if (!pagePanningEnabled)
                {
                    pagePanningEnabled = true;
                }
                e.Handled = true;
                if (currentPagePanFunctionUsingManipulation(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y))
                {
                    e.Complete();
                }
            }
            //else pagepanning disabled no need to handle anything.
        }
        /// <summary>
        /// On the transparent or wide board two fingers only pan. The first delta records the
        /// origin, picks the wide-board or transparent two-finger pan function and prepares the
        /// gesture; each later delta feeds that function.
        /// </summary>
        private void Manipulation_OnTransperantBoard(ManipulationDeltaEventArgs e, Squaremenu squareMenu)
        {
            int activeManipulatorCount = e.Manipulators.Count();
            if (activeManipulatorCount == 2)
            {
                if (!AddTouchDeviceToFilter(e.Manipulators))
                {
                    e.Complete();
                    return;
                }
                // multiTouchModeEnabled is still false only on the first two-finger delta, because
                // PreParePensoftForMultiPointGuesture sets it; this also reinstates the real pan
                // function if the last gesture left the empty one.
                if (!multiTouchModeEnabled)
                {
                    manipulationOrigin = e.ManipulationOrigin;
                    if (App.AppMode.WideBoard == ((App)Application.Current).ApplicationMode)
                        currentPagePanFunctionUsingManipulationForTransperantBoard = DoPanWideBoardPageUsing2FingerManipulation;
                    else
                        currentPagePanFunctionUsingManipulationForTransperantBoard = DoPanTransperantBoardPageUsing2FingerManipulation;
                    PreParePensoftForMultiPointGuesture();
                }
                // The result is not checked; after a page switch the pan function has swapped
                // itself for the empty one, so later deltas of this gesture return at once.
                currentPagePanFunctionUsingManipulationForTransperantBoard(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y);
            }
            else if((activeManipulatorCount == 1) && e.Source == this
                && multiTouchModeEnabled == false && (SquareMenu.SquareMenuMode.ViewMode == squareMenu.squareMenuControl.Mode))
            {
                //Here only one tocuh is manip if(e.source==this) means manip triggered from blank sheet
                if (!pagePanningEnabled)
                {
                    pagePanningEnabled = true;
                }
                e.Handled = true;
                if (currentPagePanFunctionUsingManipulation(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y))
                {
                    e.Complete();
                }
            }
        }
        //Enable pagepanning for transperantboard when multitouch is not enabled
        private void Manipulation_OnTransperantBoard_WhenMultiTouchNotEnabled(ManipulationDeltaEventArgs e, Squaremenu squareMenu)
        {
            // Same one-finger ViewMode pan as the white board, for the transparent board when dual
            // touch is off.
            int activeManipulatorCount = e.Manipulators.Count();
            if (1 == activeManipulatorCount && (SquareMenu.SquareMenuMode.ViewMode == squareMenu.squareMenuControl.Mode))
            {
                if (!pagePanningEnabled)
                {
                    pagePanningEnabled = true;
                }
                e.Handled = true;
                if (currentPagePanFunctionUsingManipulation(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y))
                {
                    e.Complete();
                }
            }
            //else pagepanning disabled no need to handle anything.
        }
        /// <summary>
        /// The matrix is never moved here; only siftSize grows. The next page opens when the page's
        /// right edge plus siftSize.X falls below 7/8 of the subGrid width. With a 1920 width the
        /// limit is 1680, so a right edge at 1920 with siftSize.X at -260 gives 1660 and turns the
        /// page. Checks use the shift from earlier deltas because this delta is added only at the
        /// end.
        /// </summary>
        private bool DoPanTransperantBoardPageUsing2FingerManipulation(double deltaX, double deltaY)
        {
            Matrix matrix = matrixTransform.Matrix;
            Rect rec = new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight);
            Rect transformRect = this.TransformToVisual(subGrid).TransformBounds(rec);
            //Calculating 7/8th of total panned area to naviagte next page (87.5%)
            double defLimitright = (subGrid.ActualWidth * 7) / 8;
            //Calculating 1/8th of total panned area to navigate previous page (12.5%)
            double defLimitLeft = (subGrid.ActualWidth * 1) / 8;
            if ((transformRect.Right + siftSize.X) < defLimitright)
            {
                int pageIndex = drawingCanvas.GetPageIndex();
                Collection<PageId> pages = noteController.GetSortedPages(Sharp.RenbeTix.SHPenData.Types.SortTypes.Ascending);
                // Navigation needs a later page: with 3 sorted pages, an index of 3 or more blocks
                // it and the delta is only accumulated.
                if (pages != null && pages.Count > pageIndex)
                {
                    pageSwitched_InPanOperation = true;
                    // Stores the offset for the page still current before NavigateToNextPage,
                    // placing its right edge against the right side of subGrid.
                    SaveTranslation(new Point(-(transformRect.Width - subGrid.ActualWidth), matrix.OffsetY));
                    // The remaining deltas of this gesture hit the empty function; the next
                    // gesture's first delta reinstates the real one.
                    currentPagePanFunctionUsingManipulationForTransperantBoard = DoPanWhiteBoardPageUsingManipulation_Empty;
                    parentMainWindow.NavigateToNextPage(true);
                    App.UsageLog.TrackGeneric("Sheet scroll is executed using Gesture");
                    siftSize.X = 0;
                    prvDistance = null;
                    return true;
                }
            }

            if ((transformRect.Left + siftSize.X) > defLimitLeft)
            {
                // Going back requires GetPageIndex() to be at least 2, since the decremented value
                // must be above 0.
                int pageIndex = drawingCanvas.GetPageIndex() - 1;
                if (pageIndex > 0)
                {
                    pageSwitched_InPanOperation = true;
                    currentPagePanFunctionUsingManipulationForTransperantBoard = DoPanWhiteBoardPageUsingManipulation_Empty;
                    parentMainWindow.NavigateToPreviousPage(false, true);
                    App.UsageLog.TrackGeneric("Sheet scroll is executed using Gesture");
                    siftSize.X = 0;
                    prvDistance = null;
                    return true;
                }
            }

            {
                // Accumulated only when no page switch happened, so the shift restarts from 0
                // after navigation.
                siftSize.X += deltaX;
                siftSize.Y += deltaY;
            }
            return false;
        }
        /// <summary>
        /// Same logic as the transparent version, but the rectangle is mapped into drawingCanvas
        /// and the 1/8 and 7/8 limits come from drawingCanvas's width. Before moving forward it
        /// saves the current matrix offsets unchanged.
        /// </summary>
        private bool DoPanWideBoardPageUsing2FingerManipulation(double deltaX, double deltaY)
        {
            Matrix matrix = matrixTransform.Matrix;
            Rect rec = new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight);
            Rect transformRect = this.TransformToVisual(drawingCanvas).TransformBounds(rec);
            //Calculating 7/8th of total panned area to naviagte next page (87.5%)
            double defLimitright = (drawingCanvas.ActualWidth * 7) / 8;
            //Calculating 1/8th of total panned area to navigate previous page (12.5%)
            double defLimitLeft = (drawingCanvas.ActualWidth * 1) / 8;
            if ((transformRect.Right + siftSize.X) < defLimitright)
            {
                int pageIndex = drawingCanvas.GetPageIndex();
                Collection<PageId> pages = noteController.GetSortedPages(Sharp.RenbeTix.SHPenData.Types.SortTypes.Ascending);
                if (pages != null && pages.Count > pageIndex)
                {
                    pageSwitched_InPanOperation = true;
                    SaveTranslation(new Point(matrix.OffsetX, matrix.OffsetY));
                    currentPagePanFunctionUsingManipulationForTransperantBoard = DoPanWhiteBoardPageUsingManipulation_Empty;
                    parentMainWindow.NavigateToNextPage(true);
                    App.UsageLog.TrackGeneric("Sheet scroll is executed using Gesture");
                    siftSize.X = 0;
                    prvDistance = null;
                    return true;
                }
            }

            if ((transformRect.Left + siftSize.X) > defLimitLeft)
            {
                int pageIndex = drawingCanvas.GetPageIndex() - 1;
                if (pageIndex > 0)
                {
                    pageSwitched_InPanOperation = true;
                    currentPagePanFunctionUsingManipulationForTransperantBoard = DoPanWhiteBoardPageUsingManipulation_Empty;
                    parentMainWindow.NavigateToPreviousPage(false, true);
                    App.UsageLog.TrackGeneric("Sheet scroll is executed using Gesture");
                    siftSize.X = 0;
                    prvDistance = null;
                    return true;
                }
            }

            {
                siftSize.X += deltaX;
                siftSize.Y += deltaY;
            }
            return false;
        }
        /// <summary>
        /// For two fingers on a selection, each delta averages the X and Y scale into
        /// currentPinchZoom. Until one operation wins, every control is both scaled and rotated. A
        /// delta counts as zoom when the ratio differs from 1 by more than
        /// minScaleChangeToDecideforZoomMode, and as rotation when the rotation exceeds
        /// minRotationChangeToDecideforObjectRoation. With the default of 2, the third qualifying
        /// delta decides, and zoom wins a tie.
        /// </summary>
        private void Manipulation_For_Selection(ManipulationDeltaEventArgs e, Squaremenu squareMenu)
        {
            int activeManipulatorCount = e.Manipulators.Count();
            if (activeManipulatorCount == 2)
            {
                double deltaDistanceScale = e.DeltaManipulation.Translation.Length*2;

                currentPinchZoom = (e.DeltaManipulation.Scale.X + e.DeltaManipulation.Scale.Y) / 2;
                if (currentPinchZoom < 1)
                {
                    deltaDistanceScale = -deltaDistanceScale;
                }

                if (multiTouchMode == MultiTouchMode.None)
                {
                    //No mode case we will decide based on the operation which is dominating
                    if (Math.Abs(currentPinchZoom - 1) > minScaleChangeToDecideforZoomMode)
                    {
                        zoomValueChangedCount++;
                    }
                    if (Math.Abs(e.DeltaManipulation.Rotation) > minRotationChangeToDecideforObjectRoation)
                    {
                        translateValueChangedCount++;
                    }

                    //if operation consecutively executed for atleast 3 iterations then favor it by setting the flags
                    if (zoomValueChangedCount > SuccessiveIterationsForFavoringSingleOperationForObjectSelection &&
                        zoomValueChangedCount >= translateValueChangedCount)
                    {
                        multiTouchMode = MultiTouchMode.PinchZoom;
                    }
                    else if (translateValueChangedCount > SuccessiveIterationsForFavoringSingleOperationForObjectSelection &&
                        translateValueChangedCount > zoomValueChangedCount)
                    {
                        multiTouchMode = MultiTouchMode.PanOrRotate;
                    }
                }
                
                // After the decision only the chosen operation runs: PinchZoom blocks rotation and
                // PanOrRotate blocks scaling; in None both apply.
                foreach (KeyValuePair<ObjectInfoData, SelectionControl> element in drawingCanvas.selectedObjectList)
                {
                    if (multiTouchMode != MultiTouchMode.PanOrRotate)
                    {
                        ScaleSelectedObject(element.Value, deltaDistanceScale);
                    }
                    if (multiTouchMode != MultiTouchMode.PinchZoom)
                    {
                        // Only half of each delta's rotation is applied, so a 10-degree finger
                        // turn rotates the objects 5 degrees.
                        RotateSelectedObject(element.Value, e.DeltaManipulation.Rotation * .5, new Point(0.5, 0.5));
                    }

                    // The controls are refreshed after both transforms, so the rendered image
                    // matches the new size and angle.
                    element.Value.CallUpdateImage();
                }

                e.Handled = true;
            }
            else if (1 == activeManipulatorCount)
            {
                // One finger drags every selected object by the delta translation.
                Page_SelectionControl(e);
            }
        }

        /// <summary>
        /// With dual touch off, selected objects can only be dragged with one finger; two-finger
        /// deltas are ignored.
        /// </summary>
        private void Manipulation_For_Selection_WhenMultiTouchNotEnabled(ManipulationDeltaEventArgs e, Squaremenu squareMenu)
        {
            int activeManipulatorCount = e.Manipulators.Count();
            if (1 == activeManipulatorCount)
            {
                Page_SelectionControl(e);
            }
        }

        #region WhiteBoardGeneralManipulation
        /// <summary>
        /// The first call prepares the gesture. While no mode is set, cumulative translation is
        /// tested before expansion, so a gesture past both thresholds becomes a pan; the expansion
        /// threshold is multiplied by the DPI scale factor. The decided handler is then called
        /// directly, so the deciding delta is applied too.
        /// </summary>
        private void Default_MultiTouch_Gesture_Whiteboard(ManipulationDeltaEventArgs e, Matrix somematrix, double currentPinchZoom)
        {
            if (!multiTouchModeEnabled)
            {
                prvDistance = null;
                manipulationOrigin = e.ManipulationOrigin;
                PreParePensoftForMultiPointGuesture();
            }
            // The parameter shadows the field, so this ratio and its clamping stay local;
            // MultiTouch_PinchZoom recomputes and clamps the ratio itself.
            currentPinchZoom = (e.DeltaManipulation.Scale.X + e.DeltaManipulation.Scale.Y) / 2;

            Matrix matrix = matrixTransform.Matrix;
            double currentScaleFactor = matrix.M11;
            double sampleScaleFactor = currentScaleFactor * currentPinchZoom;
            // Clamping example: at M11 0.6 with a ratio of 0.8 the product 0.48 is under 0.5, so
            // the ratio becomes 0.5/0.6 ≈ 0.833 and the zoom lands on exactly 0.5.
            if (currentScaleFactor * currentPinchZoom < kMinZoom)
            {
                currentPinchZoom = kMinZoom / currentScaleFactor;
            }

            if (sampleScaleFactor > kMaxZoom)
            {
                currentPinchZoom = kMaxZoom / currentScaleFactor;
            }

            if (multiTouchMode == MultiTouchMode.None)
            {
                //No mode case we will decide based on the operation which is dominating
                double cumlativeTranslateLength = Math.Sqrt(Math.Pow(e.CumulativeManipulation.Translation.X, 2) + Math.Pow(e.CumulativeManipulation.Translation.Y, 2));
                double cumlativeExpansionLength = Math.Sqrt(Math.Pow(e.CumulativeManipulation.Expansion.X, 2) + Math.Pow(e.CumulativeManipulation.Expansion.Y, 2));
                if (cumlativeTranslateLength > App.DefaultSettings.PensoftAppSettings.GuestureTuningParameters.GestureTranslationThreshold)
                {
                    
                    multiTouchMode = MultiTouchMode.PanOrRotate;
                    // Once a page switch installed the empty handlers, the decision leaves them
                    // alone, so the rest of the gesture cannot move the new page.
                    if (defaultWhiteBoardFunction != MultiTouch_PanPage_Empty)
                        defaultWhiteBoardFunction = MultiTouch_PanPage;
                    if (currentTouchFrameProcessingGestureFunction != TouchFrame_Do_Nothing)
                        currentTouchFrameProcessingGestureFunction = TouchFrame_PagePan;
                }
                else if (cumlativeExpansionLength > (App.DefaultSettings.PensoftAppSettings.GuestureTuningParameters.GestureExpansionThreshold*Globals.GetCurrentScalingFactorForDPI().X))
                {
                    multiTouchMode = MultiTouchMode.PinchZoom;
                    if (defaultWhiteBoardFunction != MultiTouch_PanPage_Empty)
                        defaultWhiteBoardFunction = MultiTouch_PinchZoom;
                    if (currentTouchFrameProcessingGestureFunction != TouchFrame_Do_Nothing)
                        currentTouchFrameProcessingGestureFunction = TouchFrame_PinchZoom;
                }
            }

            if (multiTouchMode == MultiTouchMode.PinchZoom)
            {
                MultiTouch_PinchZoom(e, matrix, currentPinchZoom);
            }
            if (multiTouchMode == MultiTouchMode.PanOrRotate)
            {
                MultiTouch_PanPage(e, matrix, currentPinchZoom);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Recomputes the averaged scale ratio, clamps so that M11 stays within 0.5 to 4, then
        /// scales about the manipulation origin in subGrid coordinates. Example: at M11 3.5 a ratio
        /// of 1.2 would give 4.2, so the ratio becomes 4/3.5 ≈ 1.143 and the result is 4.
        /// </summary>
        private void MultiTouch_PinchZoom(ManipulationDeltaEventArgs e, Matrix matrix, double currentPinchZoom)
        {
            double currentScaleFactor = matrix.M11;
            currentPinchZoom = (e.DeltaManipulation.Scale.X + e.DeltaManipulation.Scale.Y) / 2;
            double sampleScaleFactor = currentScaleFactor * currentPinchZoom;
            if (currentScaleFactor * currentPinchZoom < kMinZoom)
            {
                currentPinchZoom = kMinZoom / currentScaleFactor;
            }

            if (sampleScaleFactor > kMaxZoom)
            {
                currentPinchZoom = kMaxZoom / (currentScaleFactor);
            }

            matrix.ScaleAt(currentPinchZoom, currentPinchZoom, e.ManipulationOrigin.X, e.ManipulationOrigin.Y);
            matrixTransform.Matrix = matrix;
            // drawingCanvas must recompute its transformation after every zoom, or pointer
            // positions would map with the old scale.
            drawingCanvas.RecalculateTransformation();
            e.Handled = true;
            // Records the zoom only for the usage log written at shutdown.
            completedMode = MultiTouchMode.PinchZoom;
        }
        private void MultiTouch_PanPage_Empty(ManipulationDeltaEventArgs e, Matrix matrix, double currentPinchZoom)
        {
        }
        private void MultiTouch_PanPage(ManipulationDeltaEventArgs e, Matrix matrix, double currentPinchZoom)
        {
            // Forwards only the translation of this delta; rotation and scale in the same delta
            // are ignored in pan mode.
            Do_MultiTouch_PanPage(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y, matrix);
            e.Handled = true;
        }
        /// <summary>
        /// With the sheet-expansion button on, a two-finger pan moves the sheet only on a
        /// non-transparent, non-wide board. With the button off, the clamped pan with page
        /// navigation is used.
        /// </summary>
        private void Do_MultiTouch_PanPage(double deltaX, double deltaY, Matrix matrix)
        {
            if (App.DefaultSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus)
            {
                if (!parentMainWindow.IsTransparent &&
                    App.AppMode.WideBoard != ((App)Application.Current).ApplicationMode)
                {
                    MultitouchPanPage_WhenSheetSizeEnabled(deltaX, deltaY, matrix);
                }
            }
            else
            {
                MultitiouchPanPage_WithoutDrag(deltaX, deltaY, matrix);
            }
        }
        #endregion WhiteBoardGeneralManipulation

        #region WhiteBoardMultiTouch_ForSheetExpansion
        /// <summary>
        /// Moves the sheet freely for sheet expansion: the delta is added to siftSize, trimmed by
        /// SetLimitforDraggingSheet, and applied only outside the multi-touch dead zone.
        /// </summary>
        private void MultitouchPanPage_WhenSheetSizeEnabled(double deltaX, double deltaY, Matrix matrix)
        {
            Rect rec = new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight);
            Rect transformRect = this.TransformToVisual(subGrid).TransformBounds(rec);
            transformRectToScreenCaptureTool = transformRect;

            double currentScaleFactorX = GetCurrentScaleFactorX();

            // Any X scale other than exactly 0.5 makes
            // sheetExpensionPercentage.SetDefaultScaleFactor run on every delta.
            if (currentScaleFactorX != 0.5)

                sheetExpensionPercentage.SetDefaultScaleFactor();
            
            siftSize.X += deltaX;
            siftSize.Y += deltaY;
            Point delta = SetLimitforDraggingSheet(siftSize, transformRect, new Point(deltaX, deltaY));
            deltaX = delta.X; 
            deltaY = delta.Y;
            // ValidatePanningforMultitouch returns true inside a small dead zone, so the first few
            // pixels of a pan do not move the sheet.
            if (!ValidatePanningforMultitouch())
            {
                matrix.Translate(deltaX, deltaY);
                matrixTransform.Matrix = matrix;
            }

        }
        /// <summary>
        /// Returns the delta with X or Y set to 0 when the drag must stop. The checks read the
        /// siftSize field, which callers update just before the call. Leftward motion is held while
        /// |siftSize.X| is under the panning limit, while the page's right edge lies between 0 and
        /// the drag limit with its left edge off screen, or once the shift passes the subGrid width
        /// times the scale. Example: with a limit of 100, siftSize.X at -60 zeroes X, so the sheet
        /// starts moving only after 100 pixels.
        /// </summary>
        private Point SetLimitforDraggingSheet(Point shiftSize, Rect transformRect, Point delta)
        {
            double currentScaleFactorX = GetCurrentScaleFactorX();
            Point deltaPoint = new Point(delta.X, delta.Y);
            // On a 4K display the configured panning limit is scaled by the current zoom;
            // otherwise it is used as is.
            double sheetPanningLimit = Globals.CheckIs4KResolution()? MainTab.currentSettings.PensoftAppSettings.SheetPanningLimit * currentScaleFactorX : MainTab.currentSettings.PensoftAppSettings.SheetPanningLimit;
            double dragLimit = MainTab.currentSettings.PensoftAppSettings.SheetDragLimit;
            double dragLimitLeft = subGrid.ActualWidth / 2;
            double dragLimitTop = subGrid.ActualHeight / 2;
            // SheetDragLimit 0.25 narrows the edge margin to a quarter of subGrid; any other value
            // keeps half.
            if(0.25 == dragLimit)
            {
                dragLimitLeft = subGrid.ActualWidth / 4;
                dragLimitTop = subGrid.ActualHeight / 4;
            }    

            if (siftSize.X < 0)
            {
                if (siftSize.X > -sheetPanningLimit  ||  ((transformRect.Right > 0) && (transformRect.Right) < dragLimitLeft && !(transformRect.Left >= 0) ||
                    siftSize.X < (-subGrid.ActualWidth * currentScaleFactorX)))
                {
                    deltaPoint.X = 0;
                }
            }

            if (siftSize.X > 0)
            {
                if (siftSize.X < sheetPanningLimit || siftSize.X > (subGrid.ActualWidth * currentScaleFactorX) ||
                    (((transformRect.Left > 0) && (transformRect.Left) > subGrid.ActualWidth - dragLimitLeft && !(transformRect.Right <= subGrid.ActualWidth))))
                {
                    deltaPoint.X = 0;
                }
            }

            // Vertical drag stops when the page's bottom edge is inside the top margin with its
            // top above the view, or when the shift passes 1080 times the X scale.
            if ((0 > siftSize.Y))
            {
                if (((transformRect.Bottom > 0) && (transformRect.Bottom) < dragLimitTop && !(transformRect.Top >= 0)) ||
                    siftSize.Y < -(1080 * currentScaleFactorX))
                {
                    deltaPoint.Y = 0;
                }
            }

            if (0 < siftSize.Y)
            {
                if (((transformRect.Top > 0) && transformRect.Top > subGrid.ActualHeight - dragLimitTop && !(transformRect.Bottom <= subGrid.ActualHeight)) ||
                    siftSize.Y > (1080 * currentScaleFactorX))
                {
                    deltaPoint.Y = 0;
                }
            }
            return deltaPoint;
        }

        #endregion WhiteBoardMultiTouch_ForSheetExpansion

        #region WhiteBoard / WideboardPage_SheetexpantionValidationFunctions

        /// <summary>
        /// Sets at most one flag, trying horizontal before vertical. Thresholds: over 100 pixels
        /// right means previous page, under -100 means next, over 12 down means top, under -10
        /// means bottom; so siftSize (150, 40) sets only toNavigatePreviousPage.
        /// </summary>
        private void ValidateDragforViewandMouse(ref bool toNavigatePreviousPage, ref bool toNavigateNextPage, ref bool toNavigateTop, ref bool toNavigateBottom)
        {
            if (siftSize.X > 0 && siftSize.X > 100)
            {
                toNavigatePreviousPage = true;
            }
            else if (siftSize.X < 0 && siftSize.X < -100)
            {
                toNavigateNextPage = true;
            }
            else if (siftSize.Y > 0 && siftSize.Y > 12)
            {
                toNavigateTop = true;
            }
            else if (siftSize.Y < 0 && siftSize.Y < -10)
            {
                toNavigateBottom = true;
            }
        }

        /// <summary>
        /// Same priority as ValidateDragforViewandMouse, with a horizontal threshold of 20 pixels
        /// instead of 100.
        /// </summary>
        private void ValidateDragforMultitouch(ref bool toNavigatePreviousPage, ref bool toNavigateNextPage, ref bool toNavigateTop, ref bool toNavigateBottom)
        {
            if (siftSize.X > 0 && siftSize.X > 20)
            {
                toNavigatePreviousPage = true;
            }
            else if (siftSize.X < 0 && siftSize.X < -20)
            {
                toNavigateNextPage = true;
            }
            else if (siftSize.Y > 0 && siftSize.Y > 12)
            {
                toNavigateTop = true;
            }
            else if (siftSize.Y < 0 && siftSize.Y < -10)
            {
                toNavigateBottom = true;
            }
        }
        /// <summary>
        /// True means the accumulated shift is still in the dead zone: Y nonzero with |Y| under 30,
        /// and X nonzero with |X| under 50. Callers skip the translation then. So (30, 10) returns
        /// true, while (0, 10) or (30, 0) return false, because an exact zero fails both tests.
        /// </summary>
        private bool ValidatePanning()
        {
            if ((siftSize.Y > 0 && siftSize.Y < 30) || (siftSize.Y < 0 && siftSize.Y > -30))
            {               
                if (siftSize.X > 0 && siftSize.X < 50) 
                    return true;

                else if (siftSize.X < 0 && siftSize.X > -50)
                    return true;
            } 
            return false;
        }
        /// <summary>
        /// Dead zone for one-finger dragging with sheet expansion: 15 pixels horizontally and 30
        /// vertically; both components must be nonzero.
        /// </summary>
        private bool ValidatePanningforViewOneFinger()
        {
            if ((siftSize.Y > 0 && siftSize.Y < 30) || (siftSize.Y < 0 && siftSize.Y > -30))
            {
                if (siftSize.X < 0 && siftSize.X > -15) 
                    return true;
                else if (siftSize.X > 0 && siftSize.X < 15)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Validates panning of sheet to prevent unwanted sheet movement 
        /// in sheetdragging enabled system.
        /// </summary>
        /// <returns></returns>
        private bool ValidatePanningforMultitouch()
        {
            // The bounds here are 20 pixels horizontally and 30 vertically, between the one-finger
            // (15) and the mouse (50) zones.
            if ((siftSize.Y > 0 && siftSize.Y < 30) || (siftSize.Y < 0 && siftSize.Y > -30))
            {
                if (siftSize.X < 0 && siftSize.X > -20)
                    return true;
                else if (siftSize.X > 0 && siftSize.X < 20)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Marks a rightward page move when the shift passes -130 or the page's right edge has
        /// crossed the middle of subGrid and a later page exists; it also clears isZoomout. With no
        /// later page (pages.Count equal to index) an already set isZoomoutPanLeft is cleared.
        /// </summary>
        private void ValidatePanning(ref Rect transformRect, ref bool isZoomout, ref bool isZoomoutPanLeft,int index, Collection<PageId> pages)
        {
            if ((siftSize.X < 0 && siftSize.X < -130) || transformRect.Right < subGrid.ActualWidth / 2)
            {
                if (pages != null && pages.Count > index)
                {
                    isZoomoutPanLeft = true;
                    isZoomout = false;
                }

                else if (isZoomoutPanLeft && pages.Count == index)
                {
                    isZoomoutPanLeft = false;
                }
            }
        }

        #endregion WhiteBoard / WideboardPage_SheetexpantionValidationFunctions

        #region WhiteBoardManipulationWithSheetExpectionBtnOff
        /// <summary>
        /// Pans with clamping and page navigation when sheet expansion is off. At the default scale
        /// the limits keep the bottom edge below 1/4 of the height, the top above 2.5/4, the right
        /// edge right of 1/4 of the width and the left edge left of 3/4. On a 1920x1080 grid these
        /// are 270, 675, 480 and 1440 pixels.
        /// </summary>
        private void MultitiouchPanPage_WithoutDrag(double deltaX, double deltaY, Matrix matrix)
        {
            Rect rec = new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight);
            Rect transformRect = this.TransformToVisual(subGrid).TransformBounds(rec);
            transformRectToScreenCaptureTool = transformRect;
            double currentScaleFactorX = GetCurrentScaleFactorX();
            //Calculating 7/8th of total panned area
            double defLimitright = (subGrid.ActualWidth * 7) / 8;
            //Calculating 1/8th of total panned area to navigate previous page (12.5%)
            double defLimitLeft = subGrid.ActualWidth * 1 / 8;

            double defLimitBottom = (subGrid.ActualHeight * 1) / 4;
            double defLimitTop = (subGrid.ActualHeight * 2.5) / 4;


            double defLimitWideboardL = subGrid.ActualWidth * 1 / 4;
            double defLimitWideboardR = (subGrid.ActualWidth * 3) / 4;

            // siftSize grows only at the default scale; zoomed pans never reach the page-turn
            // thresholds.
            if (currentScaleFactorX == parentMainWindow.defaultScaleFactor)
            {
                siftSize.X += deltaX;
                siftSize.Y += deltaY;
            }
            else if (currentScaleFactorX < parentMainWindow.defaultScaleFactor)
            {
                defLimitBottom = transformRect.Height;
                defLimitTop = subGrid.ActualHeight - transformRect.Height;
                defLimitWideboardL = transformRect.Width;
                defLimitWideboardR = subGrid.ActualWidth - transformRect.Width;
            }
            else if (currentScaleFactorX > parentMainWindow.defaultScaleFactor)
            {
                // Zoomed in, the limits keep the page covering the view: the top stays at or above
                // 0... rather, its top edge may not pass below 0 and its bottom may not rise above
                // the grid height.
                defLimitBottom = subGrid.ActualHeight;
                defLimitTop = 0;
                defLimitWideboardL = subGrid.ActualWidth;
                defLimitWideboardR = 0;
            }

            // A page turn needs pan mode, a leftward shift past 1/8 of the width (240 pixels on a
            // 1920 grid) and a scale equal to the default.
            if (MultiTouchMode.PanOrRotate == multiTouchMode && (siftSize.X < 0) && siftSize.X < -defLimitLeft && Globals.IsDoubleValuesSame(currentScaleFactorX, parentMainWindow.defaultScaleFactor))
            {
                int pageIndex = objectCanvas.GetPageIndex();
                Collection<PageId> pages = noteController.GetSortedPages(Sharp.RenbeTix.SHPenData.Types.SortTypes.Ascending);
                if (pages != null && pages.Count > pageIndex)
                {
                    pageSwitched_InPanOperation = true;
                    // Both handlers are swapped for empty ones, so nothing else of this gesture
                    // reaches the new page.
                    defaultWhiteBoardFunction = MultiTouch_PanPage_Empty;
                    currentTouchFrameProcessingGestureFunction = TouchFrame_Do_Nothing;
                    parentMainWindow.NavigateToNextPage(true);
                    App.UsageLog.TrackGeneric("Sheet scroll is executed using Gesture");
                    siftSize.X = 0;
                    prvDistance = null;
                    return;
                }
                else
                {
                    // With no later page, a leftward delta is replaced by the distance from the
                    // right edge to 7/8 of the width.
                    if (deltaX < 0)
                        deltaX = (defLimitright - transformRect.Right);
                }
            }

            // Vertical clamp example at default scale: bottom edge at 300 with a limit of 270 and
            // deltaY -50 would give 250, so deltaY becomes -30 and the edge stops at 270.
            if (transformRect.Bottom < defLimitBottom)
            {
                if (deltaY < 0)
                    deltaY = 0;
            }
            else if ((transformRect.Bottom + deltaY) < defLimitBottom && deltaY < 0)
            {
                deltaY = defLimitBottom - transformRect.Bottom;
            }

            if (transformRect.Right < defLimitWideboardL)
            {
                if (deltaX < 0)
                    deltaX = 0;
            }
            else if ((transformRect.Right + deltaX) < defLimitWideboardL && deltaX < 0)
            {
                deltaX = defLimitWideboardL - transformRect.Right;
            }

            if (MultiTouchMode.PanOrRotate == multiTouchMode && siftSize.X > defLimitLeft && Globals.IsDoubleValuesSame(currentScaleFactorX, parentMainWindow.defaultScaleFactor))
            {
                int pageIndex = drawingCanvas.GetPageIndex() - 1;
                if (pageIndex > 0)
                {
                    pageSwitched_InPanOperation = true;
                    defaultWhiteBoardFunction = MultiTouch_PanPage_Empty;
                    currentTouchFrameProcessingGestureFunction = TouchFrame_Do_Nothing;
                    parentMainWindow.NavigateToPreviousPage(false, true);
                    string trackString = null;
                    if (currentMode == SquareMenu.SquareMenuMode.ViewMode)
                    {
                        trackString = " in view mode";
                    }
                    App.UsageLog.TrackGeneric("Sheet scroll is executed using Gesture" + trackString);
                    siftSize.X = 0;
                    prvDistance = null;
                    return;
                }
                else
                {
                    if (deltaX > 0)
                        deltaX = 0;
                }
            }

            if (transformRect.Top > defLimitTop)
            {
                if (deltaY > 0)
                    deltaY = 0;
            }
            else if ((transformRect.Top + deltaY) > defLimitTop && deltaY > 0)
            {
                deltaY = defLimitTop - transformRect.Top;
            }

            if (transformRect.Left > defLimitWideboardR)
            {
                if (deltaX > 0)
                    deltaX = 0;
            }
            else if ((transformRect.Left + deltaX) > defLimitWideboardR && deltaX > 0)
            {
                deltaX = defLimitWideboardR - transformRect.Left;
            }
            // At the default scale the translation happens only when CheckForSheetPosition agrees
            // that the movement brings an off-centre sheet back; at any other scale it always
            // happens.
            if (currentScaleFactorX != parentMainWindow.defaultScaleFactor || 
                (currentScaleFactorX == parentMainWindow.defaultScaleFactor &&  CheckForSheetPosition(transformRect, siftSize)))
            {
            matrix.Translate(deltaX, deltaY);
            matrixTransform.Matrix = matrix;
            }
        }
        #endregion WhiteBoardManipulationWithSheetExpectionBtnOff

        #region ObjectSelection

        /// <summary>
        /// Drags every selected control by the delta translation; the offset is negated here and
        /// subtracted again in MoveSelectedObject, so each control moves by +translation.
        /// </summary>
        private void Page_SelectionControl(ManipulationDeltaEventArgs e)
        {
            double currentScaleFactor = GetCurrentScaleFactorX();
            if (currentScaleFactor > 1)
                currentScaleFactor = 1 / currentScaleFactor;
            Point offset = new Point(-e.DeltaManipulation.Translation.X, -e.DeltaManipulation.Translation.Y);
            foreach (SelectionControl control in drawingCanvas.selectedObjectList.Values)
            {
                MoveSelectedObject(control, offset);
                control.CallUpdateImage();
            }

            e.Handled = true;
        }

        #endregion ObjectSelection

        #endregion ManiPulation_Utility

        #region TouchFrameEventHanlders

        /// <summary>
        /// Reads tpc[0] and tpc[1], so the caller must pass at least two points. Frames are ignored
        /// while a selected object is being manipulated.
        /// </summary>
        internal void ProcessTouchPointsToMultiTouch(TouchFrameEventArgs e, TouchPointCollection tpc)
        {
            if (!isDrawingObjectSelected)
            {
                TouchPoint tpc0 = tpc[0];
                TouchPoint tpc1 = tpc[1];
                currentTouchFrameProcessingGestureFunction(tpc0, tpc1);
            }
        }

        /// <summary>
        /// The first frame only records a baseline. Later frames average both fingers' movement and
        /// measure the change in their distance. Frames where both are under 2 pixels return early,
        /// without moving the baseline, so slow motion adds up against the last accepted frame.
        /// Accepted values are multiplied by 4 and summed. If the translation threshold were 40,
        /// frames moving both fingers 3 pixels would add 12 each and decide pan on the fourth.
        /// </summary>
        private void TouchFrame_Initial_Decision_Making(TouchPoint tpc0, TouchPoint tpc1)
        {
            double distance = (Point.Subtract(tpc0.Position, tpc1.Position)).Length;
            if (!prvDistance.HasValue)
            {
                prvDistance = distance;
                prvTouchFrame_Point0 = tpc0.Position;
                prvTouchFrame_Point1 = tpc1.Position;
                cumilativeDistance = 0;
                cumilativeOffset = 0;
                return;
            }
            else
            {
                double avgDeltaX = ((tpc0.Position.X - prvTouchFrame_Point0.X) + (tpc1.Position.X - prvTouchFrame_Point1.X)) / 2;
                double avgDeltaY = ((tpc0.Position.Y - prvTouchFrame_Point0.Y) + (tpc1.Position.Y - prvTouchFrame_Point1.Y)) / 2;

                double offset = Math.Sqrt(Math.Pow(avgDeltaX, 2) + Math.Pow(avgDeltaY, 2));
                double distanceFactor = distance - prvDistance.Value;
                if (Math.Abs(offset) < kMinOffsetForDecisionMaking && Math.Abs(distanceFactor) < kMinOffsetForDecisionMaking)
                {
                    return;
                }
                cumilativeDistance += (distanceFactor * 4);
                cumilativeOffset += (offset * 4);

                double absOffset = Math.Abs(cumilativeOffset);
                double absDistance = Math.Abs(cumilativeDistance);

                // Translation is tested first, so a frame past both thresholds chooses pan.
                if (absOffset > App.DefaultSettings.PensoftAppSettings.GuestureTuningParameters.GestureTranslationThreshold)
                {
                    multiTouchMode = MultiTouchMode.PanOrRotate;
                    if (defaultWhiteBoardFunction != MultiTouch_PanPage_Empty)
                        defaultWhiteBoardFunction = MultiTouch_PanPage;
                    if (currentTouchFrameProcessingGestureFunction != TouchFrame_Do_Nothing)
                        currentTouchFrameProcessingGestureFunction = TouchFrame_PagePan;
                }
                else if (absDistance > App.DefaultSettings.PensoftAppSettings.GuestureTuningParameters.GestureExpansionThreshold)
                {
                    multiTouchMode = MultiTouchMode.PinchZoom;
                    if (defaultWhiteBoardFunction != MultiTouch_PanPage_Empty)
                        defaultWhiteBoardFunction = MultiTouch_PinchZoom;
                    if (currentTouchFrameProcessingGestureFunction != TouchFrame_Do_Nothing)
                        currentTouchFrameProcessingGestureFunction = TouchFrame_PinchZoom;
                }
            }

            // The handler for the chosen mode runs on this same frame, so the deciding movement is
            // applied too.
            if (multiTouchMode == MultiTouchMode.PinchZoom)
            {
                TouchFrame_PinchZoom(tpc0, tpc1);
            }
            if (multiTouchMode == MultiTouchMode.PanOrRotate)
            {
                TouchFrame_PagePan(tpc0, tpc1);
            }

            // The baseline moves only for frames that passed the jitter check.
            prvDistance = distance;
            prvTouchFrame_Point0 = tpc0.Position;
            prvTouchFrame_Point1 = tpc1.Position;
        }

        /// <summary>
        /// Zooms by the ratio of the current finger distance to the last applied one, around
        /// manipulationOrigin. Changes under kMinDistance_For_PinchZoom are ignored without moving
        /// the baseline. Example: from 200 to 250 pixels the ratio is 1.25, so M11 1.0 becomes
        /// 1.25; the ratio is clamped so that M11 stays within 0.5 to 4.
        /// </summary>
        private void TouchFrame_PinchZoom(TouchPoint tpc0, TouchPoint tpc1)
        {
            double distance, ratio;
            Vector distanceVector = Point.Subtract(tpc0.Position, tpc1.Position);
            distance = distanceVector.Length;
            if (!prvDistance.HasValue)
            {
                prvDistance = distance;
                prvTouchFrame_Point0 = tpc0.Position;
                prvTouchFrame_Point1 = tpc1.Position;
                cumilativeDistance = 0;
                cumilativeOffset = 0;
            }
            else
            {
                if (Math.Abs(distance - prvDistance.Value) < kMinDistance_For_PinchZoom)
                {
                    return;
                }
                else
                {
                    ratio = distance / prvDistance.Value;

                    // The distance is never negative, so Math.Abs only guards the ratio; a
                    // previous distance of 0 would make it infinite before clamping to 4.
                    currentPinchZoom = Math.Abs(ratio);
                    Matrix matrix = matrixTransform.Matrix;
                    double currentScaleFactor = GetCurrentScaleFactorX();
                    double sampleScaleFactor = currentScaleFactor * currentPinchZoom;

                    if (currentScaleFactor * currentPinchZoom < kMinZoom)
                    {
                        currentPinchZoom = kMinZoom / currentScaleFactor;
                    }

                    if (sampleScaleFactor > kMaxZoom)
                    {
                        currentPinchZoom = kMaxZoom / currentScaleFactor;
                    }
                    matrix.ScaleAt(currentPinchZoom, currentPinchZoom, manipulationOrigin.X, manipulationOrigin.Y);
                    matrixTransform.Matrix = matrix;
                    drawingCanvas.RecalculateTransformation();
                    prvDistance = distance;
                }
            }
        }

        private void TouchFrame_PagePan(TouchPoint tpc0, TouchPoint tpc1)
        {
        }   
        private void TouchFrame_Do_Nothing(TouchPoint tpc0, TouchPoint tpc1)
        {
        }

        #endregion TouchFrameEventHanlders

        /// <summary>
        /// Exposes drawingCanvas typed as SHCanvas; page ids, indexes and page data are read
        /// through this property.
        /// </summary>
        public SHCanvas objectCanvas
        {
            get
            {
                return drawingCanvas;
            }
        }

        /// <summary>
        /// Zoom and pan stored per page. IsEmpty is true only for entries from the parameterless
        /// constructor until PageScale is next assigned; ReloadCurrentPageData then asks
        /// sheetExpensionPercentage for the placement instead of using PageOffset.
        /// </summary>
        internal class PageExtraInfo
        {
            public bool IsEmpty
            {
                get;
                private set;
            }
            public double PageScale
            {
                get
                {
                    return pageScale;
                }
                set
                {
                    pageScale = value;
                    IsEmpty = false;
                }
            }
            public Point PageOffset { get; set; }
            private double pageScale = 1;
            internal PageExtraInfo()
            {
                // Assigning PageScale clears IsEmpty through the setter, so IsEmpty must be set
                // back to true after it.
                PageScale = 1;
                PageOffset = new Point(0, 0);

                IsEmpty = true;
            }

            /// <summary>
            /// Entries built from a matrix are never empty, because assigning PageScale clears
            /// IsEmpty.
            /// </summary>
            internal PageExtraInfo(Matrix initialData)
            {
                PageScale = initialData.M11;
                PageOffset = new Point(initialData.OffsetX,initialData.OffsetY);
                increasingZoomForTap = false;
            }

            /// <summary>
            /// Set to true by ZoomOut and false by ZoomIn for the current page.
            /// </summary>
            public bool increasingZoomForTap { get; set; }
        }

        /// <summary>
        /// Raised with the new X scale whenever the scale is saved, and with the stored or identity
        /// scale on reload.
        /// </summary>
        public event ScaleFactorChanged OnScaleFactorChanged;
        public delegate void ScaleFactorChanged(double scaleFactor);

        private delegate void MultiPointGestureFunction(ManipulationDeltaEventArgs e, Squaremenu squareMenu);

        /// <summary>
        /// Board and selection handlers are set once per board kind; ManipulationStarting copies
        /// one of them into currentMultiPointGuestureFunction for the gesture.
        /// </summary>
        private MultiPointGestureFunction currentMultiPointGuestureFunctionForBoard;
        private MultiPointGestureFunction currentMultiPointGuestureFunctionForSelection;
        private MultiPointGestureFunction currentMultiPointGuestureFunction;
        private const int MAX_ZOOM_PERCENT = 400;
        private const int MIN_ZOOM_PERCENT = 50;

        private bool pagePanningEnabled = false;
        private Point startpoint = new Point(0, 0);
        /// <summary>
        /// On a ViewMode press this takes the matrix's scale and skew with the offset zeroed.
        /// Transparent and wide boards snap back to it at the end of a pan, and it becomes Identity
        /// after an overlay page turn.
        /// </summary>
        private Matrix startingManipulationForPanMode = Matrix.Identity;
        private delegate void PagePanFunction(Point currentPosition);
        private PagePanFunction currentPagePanFunction;
        private PagePanFunction currentPagePanEndFunction;
        private delegate bool PagePanFunctionUsingManipulation(double deltaX, double deltaY);
        /// <summary>
        /// Single-finger pan step; returns true when it navigated, so the caller completes the
        /// manipulation.
        /// </summary>
        private PagePanFunctionUsingManipulation currentPagePanFunctionUsingManipulation;
        private PagePanFunctionUsingManipulation currentPagePanFunctionUsingManipulationForTransperantBoard;
        private PagePanFunctionUsingManipulation currentPagePanEndFunctionUsingManipulation;

        /// <summary>
        /// Zoom steps for the classic menu and external commands, built in the constructor from
        /// MIN_ZOOM_PERCENT to MAX_ZOOM_PERCENT.
        /// </summary>
        private readonly List<double> kClassicMenuZoomFactors = new List<double>();
        private readonly List<double> ExternalAppCmdClassicMenuZoomFactors = new List<double>();
        private readonly List<double> kDoubleClickZoomFactors = new List<double> { 0.5, 1.0, 2.0 };

        /// <summary>
        /// Device that started the current mouse or stylus pan; a move from another device ends the
        /// pan.
        /// </summary>
        private int panDeviceID;
        enum MultiTouchMode { None, PinchZoom, PanOrRotate };
        #region Constructor
        /// <summary>
        /// Builds the zoom lists in steps of ZoomUnitPercent, which must be positive for the loop
        /// to end. With 25 the lists run 0.5, 0.75, …, 4.0, fifteen entries.
        /// </summary>
        public MultiTouchCanvas()
        {
            int zoomUnitPercent = App.DefaultSettings.PensoftAppSettings.ZoomUnitPercent;
            for (int i = MIN_ZOOM_PERCENT; i <= MAX_ZOOM_PERCENT; i += zoomUnitPercent)
            {
                double zoomFactorPercentage = (double)i / 100.0;
                kClassicMenuZoomFactors.Add(zoomFactorPercentage);
                ExternalAppCmdClassicMenuZoomFactors.Add(zoomFactorPercentage);
            }
            this.Unloaded += MultiTouchCanvas_Unloaded;
            if (App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode)
            {
                // Removing before adding keeps exactly one subscription.
                extraPageInfo.CollectionChanged -= extraPageInfo_CollectionChanged;
                extraPageInfo.CollectionChanged += extraPageInfo_CollectionChanged;
            }
        }
       
        private void extraPageInfo_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateExtraPageInfoInOtherWindows();
        }
        /// <summary>
        /// Gives every other loaded window's canvas a new dictionary built from this one. Its
        /// handler is detached from the old dictionary and attached to the new one, so its own
        /// later changes spread in turn. This runs only while both canvases are loaded.
        /// </summary>
        private void UpdateExtraPageInfoInOtherWindows()
        {
            foreach (MainWindow updateWindow in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (updateWindow.IsLoaded && !updateWindow.Equals(parentMainWindow))
                {
                    if (this.IsLoaded && updateWindow.multitouchCanvas.IsLoaded)
                    {
                        updateWindow.multitouchCanvas.extraPageInfo.CollectionChanged -= updateWindow.multitouchCanvas.extraPageInfo_CollectionChanged;
                        updateWindow.multitouchCanvas.extraPageInfo = new ObservableDictionary<PageId, PageExtraInfo>(extraPageInfo);
                        updateWindow.multitouchCanvas.extraPageInfo.CollectionChanged += updateWindow.multitouchCanvas.extraPageInfo_CollectionChanged;
                    }
                }
            }
        }
        /// <summary>
        /// Detaches every handler before nulling the fields, so no event can reach the nulled
        /// references afterwards.
        /// </summary>
        private void MultiTouchCanvas_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= MultiTouchCanvas_Unloaded;
            subGrid.ManipulationStarting -= subGrid_ManipulationStarting;
            subGrid.ManipulationDelta -= subGrid_ManipulationDelta;
            subGrid.ManipulationCompleted -= subGrid_ManipulationCompleted;
            if (App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode)
            {
                extraPageInfo.CollectionChanged -= extraPageInfo_CollectionChanged;
            }
            subGrid = null;
            noteController = null;
            uiCanvas = null;
            parentMainWindow = null;
        }
        public bool MultiTouchModeEnabled
        {
            get
            {
                return multiTouchModeEnabled;
            }
            set
            {
                multiTouchModeEnabled = value;
            }
        }
       
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }
        /// <summary>
        /// Events are hooked and the delegates chosen only the first time a subGrid arrives, so a
        /// repeat call does not subscribe twice. parentMainWindow is set first because
        /// InitializeDeligatesForMultiTouch reads its settings. A new MatrixTransform replaces any
        /// earlier one, and ReloadCurrentPageData then loads the current page's stored zoom and
        /// offset into it.
        /// </summary>
        public void InitializeObjects(MainWindow mainWindow, SHPenNoteController noteController, Grid subGrid, UICanvas uiCanvas, SDKCanvas drawingCanvas, InputRenderer inputdynamicRenderer)
        {
            this.drawingCanvas = drawingCanvas;
            this.inputdynamicRenderer = inputdynamicRenderer;
            this.parentMainWindow = mainWindow;
            if (this.subGrid == null && subGrid != null)
            {
                this.subGrid = subGrid;
                this.subGrid.ManipulationStarting += subGrid_ManipulationStarting;
                this.subGrid.ManipulationDelta += subGrid_ManipulationDelta;
                this.subGrid.ManipulationCompleted += subGrid_ManipulationCompleted;
                InitializeDeligatesForMultiTouch();
            }
            if (App.DefaultSettings.PensoftAppSettings.GuestureTuningParameters != null)
            {
                minScaleChangeToDecideforZoomMode = App.DefaultSettings.PensoftAppSettings.GuestureTuningParameters.MinScaleChangeToDecideOnPinchZoom;
                minOffsetChangeToDecideforPanMode = App.DefaultSettings.PensoftAppSettings.GuestureTuningParameters.MinOffsetChangeToDecideOnPan;
                SuccessiveIterationsForFavoringSingleOperationForPage = App.DefaultSettings.PensoftAppSettings.GuestureTuningParameters.SuccessiveIterationsForFavoringSingleOperationForPage;
                SuccessiveIterationsForFavoringSingleOperationForObjectSelection = App.DefaultSettings.PensoftAppSettings.GuestureTuningParameters.SuccessiveIterationsForFavoringSingleOperationForObjectSelection;
                minRotationChangeToDecideforObjectRoation = App.DefaultSettings.PensoftAppSettings.GuestureTuningParameters.MinRotationChangeToDecideOnObjectRotation;
                minNumberOfActivePointsRequiredToIgonoreGesture = App.DefaultSettings.PensoftAppSettings.GuestureTuningParameters.MinNumberOfActivePointsRequiredToIgonoreGesture;
                // Inertia is hooked only when enabled in the tuning settings, using the subGrid
                // stored earlier.
                if (App.DefaultSettings.PensoftAppSettings.GuestureTuningParameters.EnableInertia)
                {
                    this.subGrid.ManipulationInertiaStarting -= subGrid_ManipulationInertiaStarting;
                    this.subGrid.ManipulationInertiaStarting += subGrid_ManipulationInertiaStarting;
                }
            }
            this.uiCanvas = uiCanvas;
            this.noteController = noteController;
            this.matrixTransform = new MatrixTransform();
            this.RenderTransform = this.matrixTransform;
            this.IsManipulationEnabled = true;
            sheetExpensionPercentage = new SheetExpensionPercentage();
            sheetExpensionPercentage.InitializeObjects(mainWindow);
            ReloadCurrentPageData();
        }
        /// <summary>
        /// Three configurations: the wide board and the transparent overlay use the common overlay
        /// setup, and the normal white board gets its own pan and gesture functions. The dual-touch
        /// flag decides whether the two-finger handlers or the single-finger-only variants are
        /// installed.
        /// </summary>
        public void InitializeDeligatesForMultiTouch()
        {
            isMultiTouchEnabledInSpec = (parentMainWindow.settingsForCurrentWindow.PensoftAppSettings.DualTouch && !parentMainWindow.settingsForCurrentWindow.PensoftAppSettings.MultiTouch);
            if (App.AppMode.WideBoard == ((App)Application.Current).ApplicationMode)
            {
                InitializeCommonDeligatesForMultiTouch();
            }
            else if (!parentMainWindow.IsTransparent)
            {
                currentPagePanFunctionUsingManipulation = DoPanWhiteBoardPageUsingManipulation;
                currentPagePanEndFunctionUsingManipulation = EndPanWhiteBoardUsingManipulation;
                currentPagePanFunction = DoPanWhiteBoardPage_Mouse;
                // Ending a white-board mouse pan only recomputes the screen-to-client offset; the
                // matrix keeps where the pan left it.
                currentPagePanEndFunction = (sender) =>
                {
                    drawingCanvas.RecalculateCurrentScreenToClientOffset();
                };
                if (isMultiTouchEnabledInSpec)
                {
                    currentMultiPointGuestureFunctionForBoard = Manipulation_OnWhiteBoard;
                    defaultWhiteBoardFunction = Default_MultiTouch_Gesture_Whiteboard;
                    currentMultiPointGuestureFunctionForSelection = Manipulation_For_Selection;
                    initialTouchFrameProcessingGestureFunction = TouchFrame_Initial_Decision_Making;
                }
                else
                {
                    //Adding manipulation event replacement for multitouch_NotEnabled case
                    currentMultiPointGuestureFunctionForBoard = Manipulation_OnWhiteBoard_WhenMultiTouchNotEnabled;
                    currentMultiPointGuestureFunctionForSelection = Manipulation_For_Selection_WhenMultiTouchNotEnabled;
                    initialTouchFrameProcessingGestureFunction = TouchFrame_Do_Nothing;
                }
            }
            else
            {
                InitializeCommonDeligatesForMultiTouch();
            }
        }
        /// <summary>
        /// The wide board pans the white-board way with one finger or the mouse, but uses the
        /// overlay handlers for two fingers and measures page turns against drawingCanvas.
        /// </summary>
        private void InitializeCommonDeligatesForMultiTouch_WideBoard()
        {
            currentPagePanFunctionUsingManipulationForTransperantBoard = DoPanWideBoardPageUsing2FingerManipulation;
            currentPagePanFunctionUsingManipulation = DoPanWhiteBoardPageUsingManipulation;
            currentPagePanEndFunctionUsingManipulation = EndPanWhiteBoardUsingManipulation;
            currentPagePanFunction = DoPanWhiteBoardPage_Mouse;
            currentPagePanEndFunction = (sender) =>
            {
                drawingCanvas.RecalculateCurrentScreenToClientOffset();
            };
            if (isMultiTouchEnabledInSpec)
            {
                currentMultiPointGuestureFunctionForBoard = Manipulation_OnTransperantBoard;
                currentMultiPointGuestureFunctionForSelection = Manipulation_For_Selection;
                initialTouchFrameProcessingGestureFunction = TouchFrame_PagePan;
            }
            else
            {
                //Adding manipulation event replacement for multitouch_NotEnabled case
                currentMultiPointGuestureFunctionForBoard = Manipulation_OnTransperantBoard_WhenMultiTouchNotEnabled;
                currentMultiPointGuestureFunctionForSelection = Manipulation_For_Selection_WhenMultiTouchNotEnabled;
                initialTouchFrameProcessingGestureFunction = TouchFrame_Do_Nothing;
            }
        }
        /// <summary>
        /// Redirects the wide board to its own setup; otherwise one finger or the mouse pans the
        /// overlay horizontally and snaps back at the end.
        /// </summary>
        private void InitializeCommonDeligatesForMultiTouch()
        {
            if (App.AppMode.WideBoard == ((App)Application.Current).ApplicationMode)
            {
                InitializeCommonDeligatesForMultiTouch_WideBoard();
                return;
            }
            currentPagePanFunctionUsingManipulationForTransperantBoard = DoPanTransperantBoardPageUsing2FingerManipulation;
            currentPagePanFunctionUsingManipulation = DoPanOverlayPageUsingManipulation;
            currentPagePanEndFunctionUsingManipulation = EndPanOverlayPageUsingManipulation;

            currentPagePanFunction = DoPanOverlayPage_Mouse;
            currentPagePanEndFunction = EndPanOverlayPage;
            if (isMultiTouchEnabledInSpec)
            {
                currentMultiPointGuestureFunctionForBoard = Manipulation_OnTransperantBoard;
                currentMultiPointGuestureFunctionForSelection = Manipulation_For_Selection;
                initialTouchFrameProcessingGestureFunction = TouchFrame_PagePan;
            }
            else
            {
                //Adding manipulation event replacement
                currentMultiPointGuestureFunctionForBoard = Manipulation_OnTransperantBoard_WhenMultiTouchNotEnabled;
                currentMultiPointGuestureFunctionForSelection = Manipulation_For_Selection_WhenMultiTouchNotEnabled;
                initialTouchFrameProcessingGestureFunction = TouchFrame_Do_Nothing;
            }
        }

        #endregion Constructor

        /// <summary>
        /// Only while manipulation is enabled: the page's stored entry is replaced with an empty
        /// one, so the reload recomputes the default placement.
        /// </summary>
        public void RescaleCanvasVisaully()
        {
            if (this.IsManipulationEnabled)
            {
                ResetCurrentPageTransformation();
                ReloadCurrentPageData();
            }
        }

        /// <summary>
        /// Gesture is ignored while a stylus device is drawing.
        /// </summary>
        /// <returns></returns>
        private bool disableGesture()
        {
            try
            {
                // A finger-or-other input or BigPad1 pen mode never blocks gestures. Otherwise any
                // renderer with a positive key and an active stylus id (not -1) blocks them, and
                // any exception during the scan also blocks them.
                if (drawingCanvas.GetIsFingerOrOther() || parentMainWindow.IsBigPad1PenOn)
                {
                    return false;
                }
                foreach (int deviceId in inputdynamicRenderer.outrendererDict.Keys)
                {
                    if (inputdynamicRenderer.outrendererDict[deviceId] != null && deviceId > 0
                        && inputdynamicRenderer.outrendererDict[deviceId].CurrentStylusDeviceId != -1)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Cancels during area erasing. A stylus that is drawing leaves the manipulation unhandled
        /// without resetting state. A start on this canvas allows translation and scale only, with
        /// subGrid as container. A start on a selection allows all modes, including rotation, in
        /// drawingCanvas coordinates. Any other source keeps the handler from the previous gesture.
        /// </summary>
        void subGrid_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            if (drawingCanvas.GetIsAreaEraserOn())
            {
                e.Cancel();
                return;
            }
            if (disableGesture())
            {
                return;
            }
            startTime = DateTime.UtcNow;
            
            // Per-gesture pan state starts from zero here; every pan and navigation check
            // afterwards measures from this point.
            siftSize = new Point(0, 0);
            prvDistance = null;
            UIElement origin = e.OriginalSource as UIElement;
            if (origin == this)
            {
                e.ManipulationContainer = subGrid;
                e.Mode = ManipulationModes.TranslateX |
                         ManipulationModes.TranslateY |
                        ManipulationModes.Scale;
                isDrawingObjectSelected = false;
                currentMultiPointGuestureFunction = currentMultiPointGuestureFunctionForBoard;
                defaultWhiteBoardFunction = Default_MultiTouch_Gesture_Whiteboard;
                pageSwitched_InPanOperation = false;
            }
            else if ((origin is ObjectSelectionControl.SelectionControl) && drawingCanvas.selectedObjectList.Values.Count > 0)
            {
                // A selection being dragged by a stylus cannot be manipulated by touch at the same
                // time.
                if (((ObjectSelectionControl.SelectionControl)origin).IsStylusDraging)
                {
                    e.Cancel();
                    return;
                }
                e.Mode = ManipulationModes.All;
                e.ManipulationContainer = drawingCanvas;
                isDrawingObjectSelected = true;
                currentMultiPointGuestureFunction = currentMultiPointGuestureFunctionForSelection;
            }
            // Mode decision, counters, touch filter and logging state are reset for each gesture,
            // whatever its origin.
            isSelectedObjectMoved = false;
            touchDeviceIDs.Clear();
            multiTouchMode = MultiTouchMode.None;
            zoomValueChangedCount = 0;
            translateValueChangedCount = 0;
            completedMode = MultiTouchMode.None;
            e.Handled = true;
        }

        private void subGrid_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            // Inertia reuses the release velocities for translation and expansion; rotation gets
            // no inertia behaviour.
            e.TranslationBehavior = new InertiaTranslationBehavior()
            {
                InitialVelocity = e.InitialVelocities.LinearVelocity,
                DesiredDeceleration = .00096
            };
            e.ExpansionBehavior = new InertiaExpansionBehavior
            {
                InitialVelocity = e.InitialVelocities.ExpansionVelocity,
                DesiredDeceleration = 0.1 * 96
            };
            e.Handled = true;
        }

        /// <summary>
        /// Runs the gesture handler under singleEntryLock. Thumb or Swap menu mode unloads every
        /// square-menu submenu, shuts the gesture down and completes it. ViewMode disables the
        /// sheet-expansion buttons for the length of the gesture. With no square menu nothing runs,
        /// and exceptions are swallowed.
        /// </summary>
        void subGrid_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (drawingCanvas.GetIsAreaEraserOn())
            {
                e.Cancel();
                return;
            }
            if (disableGesture())
            {
                return;
            }
            try
            {
                lock (singleEntryLock)
                {
                    Squaremenu squareMenu = parentMainWindow.RetrieveSquareMenu();
                    if (null != squareMenu)
                    {
                        if (SquareMenu.SquareMenuMode.Thumb == squareMenu.squareMenuControl.Mode || SquareMenu.SquareMenuMode.Swap == squareMenu.squareMenuControl.Mode)
                        {
                            foreach (var item in ((App)Application.Current).squareMenuList)
                            {
                                parentMainWindow.UnloadMultipleSquareMenuSubmenuControls(item.Value);
                            }
                            ShutDownMultiTouchMode();
                            e.Complete();
                            return;
                        }
                        if (SquareMenu.SquareMenuMode.ViewMode == squareMenu.squareMenuControl.Mode)
                        {
                            /*Disabling the gesture sheetexpension button when gesture is active*/
                            parentMainWindow.EnableDisableGestureSheetexpansionButtons(false);
                        }
                        currentMultiPointGuestureFunction(e, squareMenu);
                        e.Handled = true;
                        parentMainWindow.UpdatePanImage();
                    }
                }
            }
            catch
            {
            }
        }

        #region Touch Stylus Detection

        /// <summary>
        /// For each manipulator id not yet seen: in BigPad2 mode, a contact whose first stroke
        /// point maps to a pen id above 0, or whose eraser flag is 1, returns false. Otherwise its
        /// dispatcher timer is stopped, temporary ink is cleared, the stroke is cancelled and
        /// temporary strokes are committed to the canvas. Ids recorded before a false result stay
        /// in the set.
        /// </summary>
        private bool AddTouchDeviceToFilter(IEnumerable<IManipulator> manipulators)
        {
            foreach (IManipulator manipulator in manipulators)
            {
                int id = manipulator.Id;
                if (!touchDeviceIDs.Contains(id))
                {
                    OutputControl output = inputdynamicRenderer.GetOutputControl(id);
                    if (output != null)
                    {
                        if (parentMainWindow.IsBigPad2PenOn)
                        {
                            if (output.st != null && output.st.Count > 0)
                            {
                                if (parentMainWindow.GetPenIdinPressureFactor(output.st[0].PressureFactor) > 0 || output.EraserFlag == 1)
                                {
                                    return false;
                                }
                            }
                        }

                        if (output.dispatcherTimer != null)
                        {
                            output.dispatcherTimer.Stop();
                            output.tempinkpresenter.Strokes.Clear();
                        }
                        output.CancelCurrentStroke();
                        PenTimer.StopTimerAndSetTemporaryStrokesToCanvas(output, drawingCanvas.drawingCanvas,null, true);
                    }
                    touchDeviceIDs.Add(manipulator.Id);
                }
            }
            return true;
        }
        /// <summary>
        /// True for ids that took part in the current manipulation; the set is cleared at start and
        /// at shutdown.
        /// </summary>
        internal bool IsOriginallyTouchDevice(int deviceID)
        {
            return touchDeviceIDs.Contains(deviceID);
        }
        #endregion Touch Stylus Detection

        /// <summary>
        /// The order matters: the flick check runs first, while siftSize still holds the gesture's
        /// shift, and is passed the matrix offsets. Then shutdown saves scale and offset, and the
        /// transparent and wide boards snap back to startingManipulationForPanMode. The pan end
        /// runs, and the translation is saved unless a page switch already saved it.
        /// </summary>
        void subGrid_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // A flick needs the sheet-expansion gesture on, a release within maxTime of the start
            // and no pending received data.
            if (Globals.ISSheetExpansionGestureOn() && GetSeconds() && !parentMainWindow.isDataReceived)
            { 
                PanPageByFlick(matrixTransform.Matrix.OffsetX, matrixTransform.Matrix.OffsetY);            
            }
            UpdateMainWindowSheetExpansionBtn();
            parentMainWindow.UpdatePanImage();
            ShutDownMultiTouchMode();
            if (multiTouchModeEnabled)
            {
                drawingCanvas.RecalculateCurrentScreenToClientOffset();
            }

            /*Changing the matrix of sheet after every manipulation to restwrict the sheet 
                position from manipulation out of the drawing area*/
            if (parentMainWindow.IsTransparent && startingManipulationForPanMode != Matrix.Identity)
            {
                // A non-identity start matrix means a ViewMode press recorded it; the overlay
                // returns to it, so a partial pan never sticks.
                matrixTransform.Matrix = startingManipulationForPanMode;
            }
            if (App.AppMode.WideBoard == ((App)Application.Current).ApplicationMode && startingManipulationForPanMode != Matrix.Identity)
            {
                matrixTransform.Matrix = startingManipulationForPanMode;
            }
            if (pagePanningEnabled)
            {
                currentPagePanEndFunctionUsingManipulation(0, 0);
                if (!pageSwitched_InPanOperation)
                {
                    SaveTranslation(new Point(matrixTransform.Matrix.OffsetX, matrixTransform.Matrix.OffsetY));                   
                }
                pagePanningEnabled = false;
            }
            // Controls moved, scaled or rotated by the gesture drop their cached image and leave
            // the moving state.
            if (e.OriginalSource is SelectionControl)
            {
                foreach (SelectionControl control in drawingCanvas.selectedObjectList.Values)
                {
                    control.UpdateNullImage();
                    control.IsMoving = false;
                }
            }

            drawingCanvas.InvalidateArrange();
            if (parentMainWindow.localSquareMenu.squareMenuControl != null
                && parentMainWindow.localSquareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.Thumb)
            {
                drawingCanvas.ReleaseStylusCapture();
            }
            // Area erasing is turned back on after every manipulation, including cancelled ones.
            drawingCanvas.SetIsAreaEraserEnabled(true);
            if (drawingCanvas.GetIsFingerOrOther())
            {
                if (parentMainWindow.localSquareMenu.squareMenuControl != null)
                {
                    parentMainWindow.SetOperationalMode(parentMainWindow.localSquareMenu.squareMenuControl.Mode, 0); // pen id 0: no identified pen (the finger)
                }
            }
            parentMainWindow.EnableDisableGestureSheetexpansionButtons(MainTab.currentSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus);
        }

        /* If the siftsize is 0 when we are panning via finger the flick is not happening since the thereshold is not reached */
      public void PanPageByFlick(double deltaX,double deltaY)
        {
            // Returns early when both values are positive with Y over 50×scale and X under
            // 250×scale, and likewise for both negative. At or above the default scale, the next
            // page needs siftSize.X past -SheetPanningLimit with horizontal motion dominant; the
            // previous page needs the mirror case. Below the default, a negative X qualifies when
            // under -limit or above -1000, so with a limit under 1000 every negative X does.
            double tempScaleFactor = GetCurrentScaleFactorX();
            if (deltaY > 0 && deltaX > 0 && deltaY > 50 * tempScaleFactor && deltaX < 250 * tempScaleFactor)
                return;
            else if (deltaY < 0 && deltaX < 0 && deltaY < -(50 * tempScaleFactor) && deltaX > -(250 * tempScaleFactor))
                return;

            double sheetPanningLimit = Globals.CheckIs4KResolution() ? MainTab.currentSettings.PensoftAppSettings.SheetPanningLimit * tempScaleFactor : MainTab.currentSettings.PensoftAppSettings.SheetPanningLimit;
           
            Rect rec = new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight);
            Rect transformRect = this.TransformToVisual(subGrid).TransformBounds(rec);
           
            int pageIndex = objectCanvas.GetPageIndex();
            Collection<PageId> pages = noteController.GetSortedPages(Sharp.RenbeTix.SHPenData.Types.SortTypes.Ascending);
            int previousIndex = objectCanvas.GetPageIndex() - 1;
            bool isZoomout = false;
            bool isZoomoutPanLeft = false;
            if (tempScaleFactor >= parentMainWindow.defaultScaleFactor)
            {
                if ((siftSize.X < 0) && (siftSize.X < -sheetPanningLimit) &&
                    pages != null && pages.Count > pageIndex && Math.Abs(siftSize.Y)< Math.Abs(siftSize.X))
                {
                    isZoomout = true;
                }
                else if (siftSize.X > 0 && (siftSize.X > sheetPanningLimit) && previousIndex > 0 && Math.Abs(siftSize.Y) < Math.Abs(siftSize.X))
                {
                    isZoomoutPanLeft = true;
                }
            }
            else if(tempScaleFactor < parentMainWindow.defaultScaleFactor)
            {
                if ((siftSize.X < 0) && (siftSize.X < -sheetPanningLimit || siftSize.X > -1000)
                       && pages != null && pages.Count > pageIndex && Math.Abs(siftSize.Y) < Math.Abs(siftSize.X))
                {
                    isZoomout = true;
                }
                else if ((siftSize.X > 0) && (siftSize.X > sheetPanningLimit || siftSize.X < 1000)
                       && previousIndex > 0 && Math.Abs(siftSize.Y) < Math.Abs(siftSize.X))
                {
                    isZoomoutPanLeft = true;
                }
            }
            if (isZoomout)
            {
                if (tempScaleFactor >= parentMainWindow.defaultScaleFactor)
                {
                    // At or above the default scale the zoom is saved for the page being left, so
                    // it reopens at that zoom.
                    SaveCurrentScaleFactor();
                }
                if (pages != null && pages.Count > pageIndex)
                {
                    pageSwitched_InPanOperation = true;
                    // A flick to the next page empties the two-finger handlers; a flick back
                    // empties the one-finger pan function instead, which
                    // EndPanWhiteBoardUsingManipulation restores.
                    defaultWhiteBoardFunction = MultiTouch_PanPage_Empty;
                    currentTouchFrameProcessingGestureFunction = TouchFrame_Do_Nothing;
                    parentMainWindow.NavigateToNextPage(true);
                    App.UsageLog.TrackGeneric("Sheet scroll is executed using Gesture");
                    siftSize.X = 0;
                    siftSize.Y = 0;
                    prvDistance = null;
                }
            }

            if (isZoomoutPanLeft)
            {
                if (tempScaleFactor >= parentMainWindow.defaultScaleFactor)
                {
                    SaveCurrentScaleFactor();
                }
                if (pageIndex > 0)
                {
                    pageSwitched_InPanOperation = true;
                    currentPagePanFunctionUsingManipulation = DoPanWhiteBoardPageUsingManipulation_Empty;
                    parentMainWindow.NavigateToPreviousPage(false, true);
                    App.UsageLog.TrackGeneric("Sheet scroll is executed using Gesture in view mode");
                    siftSize.X = 0;
                    siftSize.Y = 0;
                    prvDistance = null;
                }
            }
        }

        //to determine whether it can be regarded as "Pan Action".
        private bool GetSeconds()
        {
            // TotalSeconds×1000 is the elapsed milliseconds. With maxTime 400, a release 250 ms
            // after the start counts as a flick and one at 500 ms does not.
            TimeSpan ts = DateTime.UtcNow.Subtract(startTime);
            double milliSecond = ts.TotalSeconds * 1000;
            if (milliSecond < maxTime)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Bounds of the sheet within subGrid; an empty Rect when drawingCanvas is not set.
        /// </summary>
        public Rect GetDraiwngcanvasPosition()
        {
            Rect transformRect = new Rect();
            if (drawingCanvas != null)
            {
            Rect rec = new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight);
                transformRect = this.TransformToVisual(subGrid).TransformBounds(rec);
            }
            return transformRect;
        }
        public Rect GetDraiwngcanvasPosition(Size size)
        {
            Rect transformRect = new Rect();
            if (drawingCanvas != null)
            {
                Rect rec = new Rect(0, 0, size.Width, size.Height);
                transformRect = this.TransformToVisual(subGrid).TransformBounds(rec);
            }
            return transformRect;
        }
        /// <summary>
        /// Runs later through the dispatcher. It rebuilds the matrix as a pure scale at the current
        /// zoom plus the given offsets, which are not scaled because Translate is appended after
        /// Scale, then saves both for the page.
        /// </summary>
        public void MoveAndNavigateSheetexpansionBlueFrame(double deltaX, double deltaY, Size size)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
            Matrix matrix = matrixTransform.Matrix;
            matrix.SetIdentity();
            double scaleFactor = GetCurrentScaleFactorX();
            //Moving the sheet with tracking calculations 
            Rect transformRect = GetDraiwngcanvasPosition(size);
            matrix.Scale(scaleFactor, scaleFactor);

            Point updateSheetSizePosition = new Point(deltaX, deltaY);
            matrix.Translate(updateSheetSizePosition.X, updateSheetSizePosition.Y);
            matrixTransform.Matrix = matrix;
            SaveCurrentScaleFactor();
            SaveTranslation(updateSheetSizePosition);
            drawingCanvas.RecalculateCurrentScreenToClientOffset();
            }));
        }

        /// <summary>
        /// Not used on the wide board. The work is queued to the dispatcher, so parentMainWindow is
        /// checked inside the callback, where Unloaded may already have nulled it. The four edge
        /// buttons are moved to the sheet's current bounds and re-enabled from the settings.
        /// </summary>
        public void UpdateMainWindowSheetExpansionBtn()
        {
            if(App.AppMode.WideBoard == ((App)Application.Current).ApplicationMode)
            {
                return;
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (null != parentMainWindow)
                {
                    Rect drawingCanvasPosition = GetDraiwngcanvasPosition();
                    parentMainWindow.UpdateMwSheetExpansionBtnPosition("mwinleftbtn", drawingCanvasPosition);
                    parentMainWindow.UpdateMwSheetExpansionBtnPosition("mwintopbtn", drawingCanvasPosition);
                    parentMainWindow.UpdateMwSheetExpansionBtnPosition("mwinrightbtn", drawingCanvasPosition);
                    parentMainWindow.UpdateMwSheetExpansionBtnPosition("mwinbottombtn", drawingCanvasPosition);
                    /*Enabling the gesture sheetexpension button when gesture is deactive*/
                    parentMainWindow.EnableDisableGestureSheetexpansionButtons(MainTab.currentSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus);
                    parentMainWindow.ValidateMwSheetExpansionStatus();
                }
            }));
        }

        /// <summary>
        /// Synchronous version of the blue-frame move: absolute scale and offset, saved for the
        /// page, then the client offset is recomputed.
        /// </summary>
        public void MoveDrawingCanvasPosition(double scaleFactor,Point updateSheetSizePosition)
        {

            Matrix matrix = matrixTransform.Matrix;
            matrix.SetIdentity();
            matrix.Scale(scaleFactor, scaleFactor);

            Point updatedTranslate = new Point(updateSheetSizePosition.X, updateSheetSizePosition.Y);
            matrix.Translate(updatedTranslate.X, updatedTranslate.Y);
            matrixTransform.Matrix = matrix;
            SaveCurrentScaleFactor();
            SaveTranslation(updatedTranslate);
            drawingCanvas.RecalculateCurrentScreenToClientOffset();
        }
        #region Touch Manipulation StateMachine

        /// <summary>
        /// Sets multiTouchModeEnabled first, so later deltas skip this setup. For board gestures it
        /// installs the frame handler (nothing in ViewMode), records the menu mode and button,
        /// switches menus to ViewMode and cancels shape, rectangle and lasso selection. For all
        /// gestures it cancels the touch devices' strokes, commits temporary strokes and removes
        /// the text object. With no square menu it returns after setting the flag.
        /// </summary>
        private void PreParePensoftForMultiPointGuesture()
        {
            multiTouchModeEnabled = true;
            if (!isDrawingObjectSelected)
            {
                Squaremenu squareMenu = parentMainWindow.RetrieveSquareMenu();
                if (squareMenu == null || squareMenu.squareMenuControl == null)
                {
                    return;
                }
                currentTouchFrameProcessingGestureFunction = initialTouchFrameProcessingGestureFunction;
                if (squareMenu.squareMenuControl != null && SquareMenu.SquareMenuMode.ViewMode == squareMenu.squareMenuControl.Mode)
                {
                    currentTouchFrameProcessingGestureFunction = TouchFrame_Do_Nothing;
                }
                if (squareMenu.squareMenuControl != null)
                {
                    if (((App)Application.Current).isDigitizerMode && !drawingCanvas.IsDigitizerPen)
                    {
                        // In digitizer mode a finger that selects restores the menu's previous
                        // mode before it is recorded as currentMode.
                        if (parentMainWindow.IsSelectWithFinger())
                            squareMenu.squareMenuControl.Mode = squareMenu.squareMenuControl.previousMode;
                    }
                    else if(parentMainWindow.IsBigPad1PenOn || parentMainWindow.IsBigPad2PenOn)
                    {
                        if (!((App)Application.Current).isDigitizerMode && parentMainWindow.IsSelectWithFinger())
                        {
                            parentMainWindow.SetPreviousModeForPen(squareMenu);
                        }

                    }
                    currentMode = squareMenu.squareMenuControl.Mode;
                    squarMenuButtonIndex = 0;
                    if (squareMenu.squareMenuControl.selectedButton != null &&
                        squareMenu.squareMenuControl.selectedButton.Tag != null)
                    {
                        // A Tag of "3" gives an index of 2; a Tag that does not parse gives 0 and
                        // then -1.
                        Int32.TryParse(squareMenu.squareMenuControl.selectedButton.Tag.ToString(), out squarMenuButtonIndex);
                        squarMenuButtonIndex = squarMenuButtonIndex - 1;
                    }
                    if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.AreaZoomMode ||
                        squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.RectSelect)
                    {
                        uiCanvas.RemoveSelectionRectangle();
                    }
                }
                
                parentMainWindow.CancelShapeDrawing();
                parentMainWindow.CancelRectSelect();
                parentMainWindow.CancelLassoSelect();
                if (parentMainWindow.IsBigPad2PenOn)
                {
                    // Records every menu's previous mode by DeviceId before forcing ViewMode;
                    // Dictionary.Add throws if two menus share a DeviceId.
                    currentSquareMenuList = new Dictionary<int, SquareMenu.SquareMenuMode>();
                    if (((App)Application.Current).squareMenuList.Values.Count() > 0)
                    {
                        foreach (Squaremenu squareMenuValue in ((App)Application.Current).squareMenuList.Values)
                        {
                            currentSquareMenuList.Add(squareMenuValue.squareMenuControl.DeviceId, squareMenuValue.squareMenuControl.previousMode);
                            squareMenuValue.squareMenuControl.StopLongPressTimer();
                            squareMenuValue.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.ViewMode, -1);
                            parentMainWindow.SetSquareMenuCenterIcon(squareMenuValue, Squaremenu.SubSquareMenu.View);
                        }
                    }
                    if (((App)Application.Current).isDigitizerMode)
                    {
                        parentMainWindow.localSquareMenu.squareMenuControl.StopLongPressTimer();
                        parentMainWindow.localSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.ViewMode, -1);
                        parentMainWindow.SetSquareMenuCenterIcon(parentMainWindow.localSquareMenu, Squaremenu.SubSquareMenu.View);
                    }
                }
                else if (squareMenu.squareMenuControl != null)
                {
                    squareMenu.squareMenuControl.StopLongPressTimer();
                    squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.ViewMode, -1);
                    parentMainWindow.SetSquareMenuCenterIcon(squareMenu, Squaremenu.SubSquareMenu.View);
                }
                if(MenuStyle.FloatingMenu == App.DefaultSettings.PensoftAppSettings.MenuStyle)
                {
                    // In floating-menu style a synthetic StylusUp at (0, 0) is sent to the
                    // long-press menu when a gesture begins.
                    parentMainWindow.PSClassicMenuControl.LongpressMenu.PerformLongPress(MainWindow.EventType.StylusUp, new Point(0, 0));
                }
            }
            foreach (int id in touchDeviceIDs)
            {
                OutputControl output = inputdynamicRenderer.GetOutputControl(id);
                if (output != null)
                {
                    PenTimer.StopTimer(output);

                    if (output.dispatcherTimer != null)
                    {
                        output.dispatcherTimer.Stop();
                        output.tempinkpresenter.Strokes.Clear();
                    }
                    output.CancelCurrentStroke();
                }
            }

            // Temporary strokes are committed before the gesture changes the transform.
            parentMainWindow.AddTemporaryStrokesToCanvas();

            parentMainWindow.RemoveTextObject(true);
        }

        #endregion Touch Manipulation StateMachine

        #region ObjectManipulationSubFunctions

        /// <summary>
        /// Reuses an existing RotateTransform and adds the angle to it. Any other RenderTransform
        /// on the control is replaced by a new rotation, which drops that transform.
        /// </summary>
        private void RotateSelectedObject(SelectionControl control, double angle, Point centerPt)
        {
            if (control.RenderTransform != null && control.RenderTransform is RotateTransform)
            {
                RotateTransform transform = (RotateTransform)control.RenderTransform;
                transform.CenterX = centerPt.X;
                transform.CenterY = centerPt.Y;
                transform.Angle += angle;
            }
            else
            {
                control.RenderTransform = new RotateTransform(angle, centerPt.X, centerPt.Y);
            }
            completedMode = MultiTouchMode.PanOrRotate;
        }
        /// <summary>
        /// Grows or shrinks the control about its centre by currentPinchZoom; the increment
        /// argument does not affect the result. Example: 100×50 at (200, 100) with 1.1 becomes
        /// 110×55 at (195, 97.5). Nothing changes if the new left or top is negative or a dimension
        /// falls under kLimit.
        /// </summary>
        private void ScaleSelectedObject(SelectionControl control, double increment)
        {
            double top = Canvas.GetTop(control);
            double left = Canvas.GetLeft(control);
            double width = control.ActualWidth * currentPinchZoom;
            double height = control.ActualHeight * currentPinchZoom;
            double newLeft = left - (width - control.ActualWidth) / 2;
            double newTop = top - (height - control.ActualHeight) / 2;
            if (newLeft < 0)
            {
                return;
            }
            if (newTop < 0)
            {
                return;
            }
            double controlWidth = Math.Max(width, control.MinWidth);
            double controlHeight = Math.Max(height, control.MinHeight);
            if (controlWidth < kLimit)
            {
                return;
            }
            if (controlHeight < kLimit)
            {
                return;
            }
            // The size is trimmed so the control stays within drawingCanvas when its growth passes
            // the canvas bounds.
            if (controlHeight > top + drawingCanvas.ActualHeight)
            {
                controlHeight = drawingCanvas.ActualHeight - top;
            }
            if (controlWidth > left + drawingCanvas.ActualWidth)
            {
                controlWidth = drawingCanvas.ActualWidth - newLeft;
            }
            Canvas.SetTop(control, newTop);
            Canvas.SetLeft(control, newLeft);
            control.Width = controlWidth;
            control.Height = controlHeight;
            control.IsMoving = true;
            completedMode = MultiTouchMode.PinchZoom;
        }

        /// <summary>
        /// Subtracts the offset from the control's Canvas top and left; callers pass the negated
        /// translation, so the control follows the fingers.
        /// </summary>
        private void MoveSelectedObject(SelectionControl control, Point offset)
        {
            double top = Canvas.GetTop(control);
            double left = Canvas.GetLeft(control);
            double topValue = top - offset.Y;
            double leftValue = left - offset.X;

            Canvas.SetTop(control, topValue);
            Canvas.SetLeft(control, leftValue);
            control.IsMoving = true;
        }
        #endregion ObjectManipulationSubFunctions

        #region ParentMainWindowDeligateMethods

        /// <summary>
        /// Returns how many devices the current manipulation has registered, not the ids
        /// themselves.
        /// </summary>
        public int GetTouchDeviceIds()
        {
            return touchDeviceIDs.Count();
        }

        /*Privide the acces to give external callback to reset the mode*/
        internal void ShutDownMultiTouchMode()
        {
            // Called when a manipulation completes, when the Thumb or Swap mode stops one, and by
            // outside callers. It restores the menu modes, logs the gesture and saves the page's
            // scale and offset. The menu restore and saving run only if a multi-touch gesture was
            // actually prepared.
            SquareMenu.ISMSubmenuControl currentMenu = parentMainWindow.SetSelectedSelectionMode();
            drawingCanvas.RecalculateCurrentScreenToClientOffset();
            touchDeviceIDs.Clear();
            if (parentMainWindow != null && multiTouchModeEnabled)
            {
                if (!isDrawingObjectSelected)
                {
                    if (parentMainWindow.IsBigPad2PenOn)
                    {
                        if(currentMenu == null && !parentMainWindow.IsSelectWithFinger())
                        {
                             // In BigPad2 mode without finger selection and with no submenu, the
                             // local menu falls back to rectangle or lasso selection per the
                             // SelectType setting.
                             parentMainWindow.localSquareMenu.squareMenuControl.Mode = App.DefaultSettings.PensoftAppSettings.SelectType ==
                             SelectMode.RectSelect ? SquareMenu.SquareMenuMode.RectSelect : SquareMenu.SquareMenuMode.LassoSelect;
                        }
                        foreach (var itemSq in ((App)Application.Current).squareMenuList)
                        {
                            // Each menu gets back the mode recorded by
                            // PreParePensoftForMultiPointGuesture; a menu key not recorded then
                            // makes the indexer throw.
                            itemSq.Value.squareMenuControl.SetSquareMenuCurrentMode(currentSquareMenuList[itemSq.Key], -1);
                            if(currentSquareMenuList[itemSq.Key] == SquareMenu.SquareMenuMode.AreaZoomMode)
                            {
                                parentMainWindow.SetSquareMenuCenterIcon(itemSq.Value, Squaremenu.SubSquareMenu.AreaZoom);
                            }
                            else
                            {
                                parentMainWindow.SetSquareMenuIndicatorSettings(itemSq.Value);
                            }
                            if(currentSquareMenuList[itemSq.Key] == SquareMenu.SquareMenuMode.PenMode && !parentMainWindow.IsSelectWithFinger() && currentMenu != null)
                            {
                                /*finger free pen no need of touch_up */
                                parentMainWindow.SetAllSquaremenuMode(currentMenu.SubmenuSquareMenuMode, null, false);
                            }
                        }
                        // When the captured mode was PenMode and fingers do not select, the pen
                        // submenu's mode is restored instead of plain PenMode.
                        if (currentMode == SquareMenu.SquareMenuMode.PenMode && !parentMainWindow.IsSelectWithFinger())
                        {
                            if (currentMenu != null)
                            {
                                /*finger free pen no need of touch_up */
                                parentMainWindow.localSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(currentMenu.SubmenuSquareMenuMode, -1);
                            parentMainWindow.SetSquareMenuIndicatorSettings(parentMainWindow.localSquareMenu);
                        }
                        }
                        else
                        {

                            /*if any draw happen reset the mode after that*/
                            parentMainWindow.localSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(currentMode, -1);
                            parentMainWindow.SetSquareMenuIndicatorSettings(parentMainWindow.localSquareMenu);
                        }
                        if(App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                        {
                            parentMainWindow.SetAllSquaremenuMode(currentMode, null, true);
                        }
                    }
                    else
                    {
                        Squaremenu squareMenu = parentMainWindow.RetrieveSquareMenu();
                        if (squareMenu != null)
                        {
                            if (currentMode == SquareMenu.SquareMenuMode.Thumb)
                            {
                                // In Thumb mode a button index above 2 is reset to 0 before the
                                // mode is restored.
                                if (squarMenuButtonIndex > 2)
                                {
                                    squarMenuButtonIndex = 0;
                                }
                                squareMenu.squareMenuControl.SetSquareMenuCurrentMode(currentMode, -1);
                            }
                            else
                            {
                                squareMenu.squareMenuControl.SetSquareMenuCurrentMode(currentMode, -1);
                            }
                            // When PenMode was active and a submenu is open, the submenu's mode
                            // replaces the plain restore just applied.
                            if (SquareMenu.SquareMenuMode.PenMode == currentMode && currentMenu != null)
                            {
                                squareMenu.squareMenuControl.SetSquareMenuCurrentMode(currentMenu.SubmenuSquareMenuMode, -1);
                            }
                            if(App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                            {
                                if(SquareMenu.SquareMenuMode.RectSelect == squareMenu.squareMenuControl.Mode ||
                                    SquareMenu.SquareMenuMode.LassoSelect == squareMenu.squareMenuControl.Mode ||
                                    SquareMenu.SquareMenuMode.ObjectSelection == squareMenu.squareMenuControl.Mode)
                                {
                                    parentMainWindow.PSClassicMenuControl.setSelectSubMenu();

                                }
                            }
                            if(currentMode == SquareMenu.SquareMenuMode.AreaZoomMode)
                            {
                                parentMainWindow.SetSquareMenuCenterIcon(squareMenu, Squaremenu.SubSquareMenu.AreaZoom);
                            }
                            parentMainWindow.SetSquareMenuIndicatorSettings(squareMenu);
                        }
                    }
                    if (MultiTouchMode.PinchZoom == completedMode)
                    {
                        App.UsageLog.TrackGeneric("\"pinch in/pinch out\" is executed using Gesture");
                    }
                }
                foreach (int id in touchDeviceIDs)
                {
                    OutputControl output = inputdynamicRenderer.GetOutputControl(id);
                    if (output != null)
                    {
                        PenTimer.StopTimer(output);
                        if (output.dispatcherTimer != null)
                        {
                            output.dispatcherTimer.Stop();
                            output.tempinkpresenter.Strokes.Clear();
                        }
                        output.CancelCurrentStroke();
                    }
                }
                // Clearing the flag lets the next two-finger gesture run its setup again; the
                // page's scale and offset are saved at this point.
                multiTouchModeEnabled = false;
                SaveCurrentScaleFactor();
                SaveTranslation(new Point(matrixTransform.Matrix.OffsetX, matrixTransform.Matrix.OffsetY));
                
            }
            parentMainWindow.ResetMultiTouchCounterVars();
            drawingCanvas.ResetMultiTouchCounterVars();
            // Selection changes are pushed to the main window under the mouse id.
            if (isSelectedObjectMoved)
            {
                parentMainWindow.UpdateSelectionControlObjects(false, ((App)Application.Current).MOUSE_ID); 
            }
            if (isDrawingObjectSelected)
            {
                if (MultiTouchMode.PinchZoom == completedMode)
                {
                    App.UsageLog.TrackGeneric("Object size is changed by gesture");
                }
                else if (MultiTouchMode.PanOrRotate == completedMode)
                {
                    App.UsageLog.TrackGeneric("Object is rotated by gesture");
                }
            }
        }

        #region PagePanning
        /// <summary>
        /// Returns true without moving anything, so callers complete the manipulation; installed
        /// after a page switch to block the rest of the gesture.
        /// </summary>
        bool DoPanWhiteBoardPageUsingManipulation_Empty(double deltaX, double deltaY)
        {
            return true;
        }
        /// <summary>
        /// One-finger sheet dragging with sheet expansion on: the shift is trimmed by
        /// SetLimitforDraggingSheet and applied outside the 15-pixel dead zone. It never navigates,
        /// so it always returns false.
        /// </summary>
        bool DoPanWhiteBoardPageUsingManipulation_WithDragSheet(double deltaX,double deltaY)
        {
            Matrix matrix = matrixTransform.Matrix;
            Rect rec = new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight);
            Rect transformRect = this.TransformToVisual(subGrid).TransformBounds(rec);
            //Adding to siftsize is because how we can go to blue sheet either top, bottom, left or right. So its will add on the further direction.                                    
            siftSize.X += deltaX;
            siftSize.Y += deltaY;
            //Here Set Limit for draging sheet 
            Point delta = SetLimitforDraggingSheet(siftSize,transformRect,new Point(deltaX,deltaY));
            deltaX = delta.X;
            deltaY = delta.Y;
            if (!ValidatePanningforViewOneFinger())
            {
                matrix.Translate(deltaX, deltaY);
                matrixTransform.Matrix = matrix;
            }
            
            return false;
        }
        /// <summary>
        /// Uses free dragging only with the sheet-expansion button on and outside the wide board;
        /// otherwise uses the clamped pan with page turns.
        /// </summary>
        bool DoPanWhiteBoardPageUsingManipulation(double deltaX, double deltaY)
        {
            if(App.DefaultSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus && App.AppMode.WideBoard != ((App)Application.Current).ApplicationMode)
            {
                return DoPanWhiteBoardPageUsingManipulation_WithDragSheet(deltaX, deltaY);
            }
            return DoPanWhiteBoardPageUsingManipulation_WithoutDrag(deltaX, deltaY);
        }
        /// <summary>
        /// One-finger counterpart of the clamped two-finger pan, with the same edge limits. The
        /// page-turn threshold widens from 1/8 to 1/3 of the width when the sheet-expansion gesture
        /// and button are both on. With the button on, a shift of 10 pixels or more that has not
        /// turned the page drags the sheet through DragSheet instead.
        /// </summary>
        bool DoPanWhiteBoardPageUsingManipulation_WithoutDrag(double deltaX, double deltaY)
        {
            Matrix matrix = matrixTransform.Matrix;
            Rect rec = new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight);
            Rect transformRect = this.TransformToVisual(subGrid).TransformBounds(rec);
            double currentScaleFactorX = GetCurrentScaleFactorX();
            //Calculating 1/8th of total panned area to navigate previous page (12.5%)
            double defLimitLeft = (subGrid.ActualWidth * 1) / 8;

            if (Globals.ISSheetExpansionGestureOn() && App.DefaultSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus)
            {
                defLimitLeft = subGrid.ActualWidth * 1 / 3;
            }

            double defLimitBottom = (subGrid.ActualHeight * 1) / 4;
            double defLimitTop = (subGrid.ActualHeight * 2.5) / 4;

            double defLimitWideboardL = subGrid.ActualWidth * 1 / 4;
            double defLimitWideboardR = (subGrid.ActualWidth * 3) / 4;

            if (currentScaleFactorX == parentMainWindow.defaultScaleFactor)
            {
                siftSize.X += deltaX;
                siftSize.Y += deltaY;
            }
            else if (currentScaleFactorX < parentMainWindow.defaultScaleFactor)
            {
                defLimitBottom = transformRect.Height;
                defLimitTop = subGrid.ActualHeight - transformRect.Height;
                defLimitWideboardL = transformRect.Width;
                defLimitWideboardR = subGrid.ActualWidth - transformRect.Width;
            }
            else if (currentScaleFactorX > parentMainWindow.defaultScaleFactor)
            {
                defLimitBottom = subGrid.ActualHeight;
                defLimitTop = 0;
                defLimitWideboardL = subGrid.ActualWidth;
                defLimitWideboardR = 0;
            }
            bool isRight = false;
            bool isLeft = false;

            if (0 < siftSize.X)
                isRight = true;

            else if (0 > siftSize.X)
                isLeft = true;
            int pageIndex = objectCanvas.GetPageIndex();
            Collection<PageId> pages = noteController.GetSortedPages(Sharp.RenbeTix.SHPenData.Types.SortTypes.Ascending);
            // Next page only at the default scale; with no later page a leftward delta and the
            // horizontal shift are zeroed, so the sheet stops at its edge.
            if ((0 > siftSize.X) && (siftSize.X < -defLimitLeft && Globals.IsDoubleValuesSame(currentScaleFactorX, parentMainWindow.defaultScaleFactor)))
            {

                if (pages != null)
                {
                    if (pages.Count > pageIndex)
                    {
                        pageSwitched_InPanOperation = true;
                        currentPagePanFunctionUsingManipulation = DoPanWhiteBoardPageUsingManipulation_Empty;
                        parentMainWindow.NavigateToNextPage(true);
                        siftSize.X = 0;
                        prvDistance = null;
                        return true;
                    }
                    else
                    {
                        if (deltaX < 0)
                        {
                            deltaX = 0;
                            siftSize.X = 0;
                        }
                    }
                }
            }
            /*Sheet dragging will end at only when the gesture Button is On*/
            else if (pages != null && pages.Count > pageIndex && (-10 > siftSize.X) && isLeft && App.DefaultSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus && App.AppMode.WideBoard != ((App)Application.Current).ApplicationMode)
            {
                DragSheet(siftSize);
                isLeft = false;
            }

            if (transformRect.Bottom < defLimitBottom)
            {
                if (deltaY < 0)
                    deltaY = 0;
            }
            else if ((transformRect.Bottom + deltaY) < defLimitBottom && deltaY < 0)
            {
                deltaY = defLimitBottom - transformRect.Bottom;
            }

            if (transformRect.Right < defLimitWideboardL)
            {
                if (deltaX < 0)
                    deltaX = 0;
            }
            else if ((transformRect.Right + deltaX) < defLimitWideboardL && deltaX < 0)
            {
                deltaX = defLimitWideboardL - transformRect.Right;
            }

            // Going back needs GetPageIndex() of at least 2, the same rule as every other backward
            // page turn.
            pageIndex = objectCanvas.GetPageIndex() - 1;
            if (siftSize.X > defLimitLeft && Globals.IsDoubleValuesSame(currentScaleFactorX, parentMainWindow.defaultScaleFactor))
            {
                pageIndex = objectCanvas.GetPageIndex() - 1;
                if (0 < pageIndex)
                {
                    pageSwitched_InPanOperation = true;
                    currentPagePanFunctionUsingManipulation = DoPanWhiteBoardPageUsingManipulation_Empty;
                    parentMainWindow.NavigateToPreviousPage(false, true);
                    App.UsageLog.TrackGeneric("Sheet scroll is executed using Gesture in view mode");
                    siftSize.X = 0;
                    prvDistance = null;
                    return true;
                }
                else
                {
                    if (deltaX > 0)
                    {
                    deltaX = 0;
                        siftSize.X = 0;
                    }
                }
            }
            /*Sheet dragging will end at only when the gesture Button is On*/
            else if (pages != null && 0 < pageIndex && (10 < siftSize.X) && isRight && App.DefaultSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus && App.AppMode.WideBoard != ((App)Application.Current).ApplicationMode)
            {
                DragSheet(siftSize);
                isRight = false;
            }

            if (transformRect.Top > defLimitTop)
            {
                if (deltaY > 0)
                    deltaY = 0;
            }
            else if ((transformRect.Top + deltaY) > defLimitTop && deltaY > 0)
            {
                deltaY = defLimitTop - transformRect.Top;
            }

            if (transformRect.Left > defLimitWideboardR)
            {
                if (deltaX > 0)
                    deltaX = 0;
            }
            else if ((transformRect.Left + deltaX) > defLimitWideboardR && deltaX > 0)
            {
                deltaX = defLimitWideboardR - transformRect.Left;
            }
            /*Set the limit only for the 1.0 mode all other conditions should be by passed.*/
            if (currentScaleFactorX != parentMainWindow.defaultScaleFactor ||
                (currentScaleFactorX == parentMainWindow.defaultScaleFactor && CheckForSheetPosition(transformRect, siftSize)))
            {
            matrix.Translate(deltaX, deltaY);
            matrixTransform.Matrix = matrix;
            }
            return false;
        }

        /// <summary>
        /// Overlay pan, horizontal only. Example: width 1920 and MultiBoardFactor 4 give a limit of
        /// 480; an offset of 400 plus a delta of 100 gives 500, so the previous page is tried. If
        /// navigation returns false, deltaX = -OffsetX brings the overlay back to 0.
        /// </summary>
        bool DoPanOverlayPageUsingManipulation(double deltaX, double deltaY)
        {
            Matrix matrix = matrixTransform.Matrix;
            double pageLimit = (subGrid.ActualWidth * 1) / this.MultiBoardFactor;
            double newX = matrix.OffsetX + deltaX;
            if ((newX < -pageLimit))
            {
                if (parentMainWindow.NavigateToNextPage(true))
                {
                    startingManipulationForPanMode = Matrix.Identity;
                    matrixTransform.Matrix = startingManipulationForPanMode;
                    return true;
                }
                else
                    deltaX = -matrix.OffsetX;
            }
            if ((newX > pageLimit))
            {
                if (parentMainWindow.NavigateToPreviousPage(false, true))
                {
                    startingManipulationForPanMode = Matrix.Identity;
                    matrixTransform.Matrix = startingManipulationForPanMode;
                    App.UsageLog.TrackGeneric("Sheet scroll is executed using Gesture");
                    return true;
                }
                else
                    deltaX = -matrix.OffsetX;
            }
            matrix.Translate(deltaX, 0);
            matrixTransform.Matrix = matrix;
            return false;
        }
        /// <summary>
        /// Compares the page bounds with the main window's size. Returns true when the dominant
        /// direction of the shift moves an off-centre page back, e.g. a page shifted right (left
        /// edge above 0) and overflowing the right side, with a mainly leftward shift. Any other
        /// case returns false.
        /// </summary>
        private bool CheckForSheetPosition(Rect pageRect, Point shiftSize)
        {
            if (pageRect.Left > 0 && pageRect.Right > parentMainWindow.Width)
            {
                if (shiftSize.X <= 0 && (Math.Abs(shiftSize.X) >= Math.Abs(shiftSize.Y)))
                {
                    return true;
                }
            }

            if (pageRect.Left < 0 && pageRect.Right < parentMainWindow.Width)
            {
                if (shiftSize.X >= 0 && (Math.Abs(shiftSize.X) >= Math.Abs(shiftSize.Y)))
                {
                    return true;
                }
            }

            if (pageRect.Top > 0 && pageRect.Bottom > parentMainWindow.Height)
            {
                if (shiftSize.Y <= 0 && (Math.Abs(shiftSize.Y) >= Math.Abs(shiftSize.X)))
                {
                    return true;
                }
            }

            if (pageRect.Top < 0 && pageRect.Bottom < parentMainWindow.Height)
            {
                if (shiftSize.Y >= 0 && (Math.Abs(shiftSize.Y) >= Math.Abs(shiftSize.X)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reinstates the white-board pan function that a page switch replaced with the empty one,
        /// so the next gesture pans again.
        /// </summary>
        bool EndPanWhiteBoardUsingManipulation(double deltaX, double deltaY)
        {
            currentPagePanFunctionUsingManipulation = DoPanWhiteBoardPageUsingManipulation;
            return false;
        }

        /// <summary>
        /// At the end of an overlay or wide-board pan the matrix returns to the start matrix,
        /// dropping the horizontal offset.
        /// </summary>
        bool EndPanOverlayPageUsingManipulation(double deltaX, double deltaY)
        {
            if (this.pagePanningEnabled && parentMainWindow.IsTransparent)
            {
                matrixTransform.Matrix = startingManipulationForPanMode;
            }
            if (this.pagePanningEnabled && App.AppMode.WideBoard == ((App)Application.Current).ApplicationMode)
            {
                matrixTransform.Matrix = startingManipulationForPanMode;
            }
            return false;
        }

        /// <summary>
        /// Mouse and stylus pans. A press in ViewMode starts panning from that point with the
        /// offset-free start matrix. A move from another device ends the pan. A release saves scale
        /// and offset, checks for a flick within maxTime, runs the end function and resets
        /// siftSize.
        /// </summary>
        internal void HandlePanning(MainWindow.EventType sourceEventType, Point currentPosition, int panDeviceID)
        {
            Squaremenu squareMenu = null;
            switch (sourceEventType)
            {
                case MainWindow.EventType.MouseDown:
                case MainWindow.EventType.StylusDown:
                    /*setting startTime when the mouse select the board*/
                    startTime = DateTime.UtcNow;
                    
                    squareMenu = parentMainWindow.RetrieveSquareMenu(((App)Application.Current).MOUSE_ID);
                    this.panDeviceID = panDeviceID;
                    if (squareMenu == null)
                    {
                        break;
                    }
                    if (SquareMenu.SquareMenuMode.ViewMode == squareMenu.squareMenuControl.Mode)
                    {
                        pagePanningEnabled = true;
                        startpoint = currentPosition;
                        // Keeps the current zoom and skew but zeroes the offset, so an overlay pan
                        // snaps back to the unpanned position.
                        startingManipulationForPanMode = new Matrix(matrixTransform.Matrix.M11, matrixTransform.Matrix.M12, matrixTransform.Matrix.M21, matrixTransform.Matrix.M22, 0, 0);
                    }
                    /*Disabling the gesture sheetexpension button when gesture is active*/
                    parentMainWindow.EnableDisableGestureSheetexpansionButtons(false);
                    break;
                case MainWindow.EventType.MouseMove:
                case MainWindow.EventType.StylusMove:
                    if (pagePanningEnabled && this.panDeviceID != panDeviceID)
                    {
                        currentPagePanEndFunction(currentPosition);
                        pagePanningEnabled = false;
                        break;
                    }
                    currentPagePanFunction(currentPosition);
                    parentMainWindow.UpdatePanImage();
                    parentMainWindow.EnableDisableGestureSheetexpansionButtons(false);
                    break;
                case MainWindow.EventType.MouseUp:
                case MainWindow.EventType.StylusUp:
                    SaveCurrentScaleFactor();
                    SaveTranslation(new Point(matrixTransform.Matrix.OffsetX, matrixTransform.Matrix.OffsetY));
                    if (GetSeconds())
                    {
                        /*Validated to have to naviagte next or previous page*/
                        PanPageByFlick(siftSize.X, siftSize.Y);
                    }
                    currentPagePanEndFunction(currentPosition);
                    parentMainWindow.UpdatePanImage();
                    pagePanningEnabled = false;
                    UpdateMainWindowSheetExpansionBtn();
                    siftSize.X = 0;
                    siftSize.Y = 0;
                    break;
            }
        }

        /// <summary>
        /// Each move's delta is measured from the previous position, and startpoint then advances,
        /// so deltas never pile up twice.
        /// </summary>
        private void DoPanWhiteBoardPage_Mouse(Point currentPosition)
        {
            if (this.pagePanningEnabled)
            {
                Matrix matrix = matrixTransform.Matrix;
                double deltaX = currentPosition.X - startpoint.X;
                double deltaY = currentPosition.Y - startpoint.Y;
                startpoint = currentPosition;
                if (App.DefaultSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus && App.AppMode.WideBoard != ((App)Application.Current).ApplicationMode)
                {
                    DoPanWhiteBoardPage_WithDrag(deltaX, deltaY, matrix, true);
                }
                else
                {

                DoPanWhiteBoardPage(deltaX, deltaY, matrix);
            }
        }
        }

        /// <summary>
        /// Clamped pan shared by mouse and external moves. isNavigatePage false turns off page
        /// turning. Unlike the manipulation version, siftSize also grows when zoomed in, but the
        /// page-turn checks still require the default scale.
        /// sheetExpensionPercentage.SetDefaultScaleFactor runs on every call.
        /// </summary>
        public void DoPanWhiteBoardPage(double deltaX, double deltaY, Matrix matrix, bool isNavigatePage = true)
        {
            Rect rec = new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight);
            Rect transformRect = this.TransformToVisual(subGrid).TransformBounds(rec);
            transformRectToScreenCaptureTool = transformRect;
            double currentScaleFactorX = GetCurrentScaleFactorX();
            //Calculating 1/8th of total panned area to navigate previous page (12.5%)
            double defLimitLeft = (subGrid.ActualWidth * 1) / 8;

            if (App.DefaultSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus && App.AppMode.WideBoard != ((App)Application.Current).ApplicationMode)
            {
                defLimitLeft = subGrid.ActualWidth * 1 / 3;
            }

            double defLimitBottom = (subGrid.ActualHeight * 1) / 4;
            double defLimitTop = (subGrid.ActualHeight * 2.5) / 4;

            double defLimitWideboardL = subGrid.ActualWidth * 1 / 4;
            double defLimitWideboardR = (subGrid.ActualWidth * 3) / 4;
            sheetExpensionPercentage.SetDefaultScaleFactor();

            if (currentScaleFactorX == parentMainWindow.defaultScaleFactor)
            {
                siftSize.X += deltaX;
                siftSize.Y += deltaY;
            }
            else if (currentScaleFactorX < parentMainWindow.defaultScaleFactor)
            {
                defLimitBottom = transformRect.Height;
                defLimitTop = subGrid.ActualHeight - transformRect.Height;
                defLimitWideboardL = transformRect.Width;
                defLimitWideboardR = subGrid.ActualWidth - transformRect.Width;
            }
            else if (currentScaleFactorX > parentMainWindow.defaultScaleFactor)
            {
                defLimitBottom = subGrid.ActualHeight;
                defLimitTop = 0;
                defLimitWideboardL = subGrid.ActualWidth;
                defLimitWideboardR = 0;
                siftSize.X += deltaX;
                siftSize.Y += deltaY;
            }
            bool isRight = false;
            bool isLeft = false;

            if (0 < siftSize.X)
                isRight = true;

            else if (0 > siftSize.X)
                isLeft = true;
            int pageIndex = objectCanvas.GetPageIndex();
            Collection<PageId> pages = noteController.GetSortedPages(Sharp.RenbeTix.SHPenData.Types.SortTypes.Ascending);
            if ((0 > siftSize.X) && (siftSize.X < -defLimitLeft && Globals.IsDoubleValuesSame(currentScaleFactorX, parentMainWindow.defaultScaleFactor)) && isNavigatePage)
            {
                if (pages != null && pages.Count > pageIndex)
                {
                    parentMainWindow.NavigateToNextPage(true);
                    App.UsageLog.TrackGeneric("Sheet scroll is executed using Gesture in view mode");
                    pagePanningEnabled = false;
                    drawingCanvas.RecalculateCurrentScreenToClientOffset();
                    siftSize.X = 0;
                    prvDistance = null;
                    return;
                }
                else
                {
                    if (deltaX < 0)
                    {
                        deltaX = 0;
                        siftSize.X = 0;
                    }
                }
            }/*Sheet dragging will end at only when the gesture Button is On*/
            else if (pages != null && pages.Count > pageIndex && (-10 > siftSize.X) && isLeft && App.DefaultSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus && App.AppMode.WideBoard != ((App)Application.Current).ApplicationMode)
            {
                DragSheet(siftSize);
                isLeft = false;
            }

            if (transformRect.Bottom < defLimitBottom)
            {
                if (deltaY < 0)
                    deltaY = 0;
            }
            else if ((transformRect.Bottom + deltaY) < defLimitBottom && deltaY < 0)
            {
                deltaY = defLimitBottom - transformRect.Bottom;
            }

            if (transformRect.Right < defLimitWideboardL)
            {
                if (deltaX < 0)
                    deltaX = 0;
            }
            else if ((transformRect.Right + deltaX) < defLimitWideboardL && deltaX < 0)
            {
                deltaX = defLimitWideboardL - transformRect.Right;
            }

            pageIndex = objectCanvas.GetPageIndex() - 1;
            if (siftSize.X > defLimitLeft && Globals.IsDoubleValuesSame(currentScaleFactorX, parentMainWindow.defaultScaleFactor) && isNavigatePage)
            {
                pageIndex = objectCanvas.GetPageIndex() - 1;
                if (0 < pageIndex)
                {
                    parentMainWindow.NavigateToPreviousPage(false, true);
                    App.UsageLog.TrackGeneric("Sheet scroll is executed using Gesture in view mode");
                    pagePanningEnabled = false;
                    drawingCanvas.RecalculateCurrentScreenToClientOffset();
                    siftSize.X = 0;
                    prvDistance = null;
                    return;
                }
                else
                {
                    if (deltaX > 0)
                    {
                        deltaX = 0;
                        siftSize.X = 0;
                    }
                }
            }
            /*Sheet dragging will end at only when the gesture Button is On*/
            else if (pages != null && 0 < pageIndex && (10 < siftSize.X) && isRight && App.DefaultSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus && App.AppMode.WideBoard != ((App)Application.Current).ApplicationMode)
            {
                DragSheet(siftSize);
                isRight = false;
            }

            if (transformRect.Top > defLimitTop)
            {
                if (deltaY > 0)
                    deltaY = 0;
            }
            else if ((transformRect.Top + deltaY) > defLimitTop && deltaY > 0)
            {
                deltaY = defLimitTop - transformRect.Top;
            }

            if (transformRect.Left > defLimitWideboardR)
            {
                if (deltaX > 0)
                    deltaX = 0;
            }
            else if ((transformRect.Left + deltaX) > defLimitWideboardR && deltaX > 0)
            {
                deltaX = defLimitWideboardR - transformRect.Left;
            }
            /*Set the limit only for the 1.0 mode all other conditions should be by passed.*/
            if (currentScaleFactorX != parentMainWindow.defaultScaleFactor ||
                (currentScaleFactorX == parentMainWindow.defaultScaleFactor && CheckForSheetPosition(transformRect, siftSize)))
            {
            matrix.Translate(deltaX, deltaY);
            matrixTransform.Matrix = matrix;
            }
        }
        /// <summary>
        /// Mouse counterpart of the free sheet drag, with the 50-pixel mouse dead zone; the
        /// isNavigatePage argument does not change its behaviour.
        /// </summary>
        public void DoPanWhiteBoardPage_WithDrag(double deltaX, double deltaY, Matrix matrix, bool isNavigatePage = true)
        {
            Rect rec = new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight);
            Rect transformRect = this.TransformToVisual(subGrid).TransformBounds(rec);
            transformRectToScreenCaptureTool = transformRect;
            //Adding to siftsize is because how we can go to blue sheet either top, bottom, left or right. So its will add on the further direction.                                    
            siftSize.X += deltaX;
            siftSize.Y += deltaY;
            //Here Set Limit for draging sheet 
            Point delta = SetLimitforDraggingSheet(siftSize, transformRect, new Point(deltaX, deltaY));
            deltaX = delta.X;
            deltaY = delta.Y;
            if (!ValidatePanning())
            {
                matrix.Translate(deltaX, deltaY);
                matrixTransform.Matrix = matrix;
            }
        } 
        /// <summary>
        /// At the default scale the canvas is reset to the page's stored transform, and the whole
        /// accumulated shift is applied in one step. Manipulation is briefly disabled while the page
        /// transform is reset and reloaded. A zoomed page keeps its stored zoom; the pan sets its
        /// transform afterwards.
        /// </summary>
        private void DragSheet(Point shift)
        {
            // Skipped after a page switch; pageSwitched_InPanOperation is reset only when a
            // manipulation starts on the board. This class's
            // RecalculateCurrentScreenToClientOffset also saves the new offset for the page.
            if (!pageSwitched_InPanOperation)
            {
                this.IsManipulationEnabled = false;
                if (Globals.IsDoubleValuesSame(GetCurrentScaleFactorX(), parentMainWindow.defaultScaleFactor))
                {
                    ResetCurrentPageTransformation();
                    ReloadCurrentPageData();
                }
                this.IsManipulationEnabled = true;
                Matrix matrix = matrixTransform.Matrix;
                //Moving the sheet with tracking calculations 
                matrix.Translate(shift.X, shift.Y);
                matrixTransform.Matrix = matrix;
                RecalculateCurrentScreenToClientOffset();
            }
        }

        /// <summary>
        /// The overlay pans only on the transparent board or the wide board; the two checks are
        /// separate, so a transparent wide board pans twice per move.
        /// </summary>
        private void DoPanOverlayPage_Mouse(Point currentPosition)
        {
            if (this.pagePanningEnabled && parentMainWindow.IsTransparent)
            {
                DoPanPage_Mouse(currentPosition);
            }
            if (this.pagePanningEnabled && App.AppMode.WideBoard == ((App)Application.Current).ApplicationMode)
            {
                DoPanPage_Mouse(currentPosition);
            }
        }

        /// <summary>
        /// Horizontal-only overlay pan for mouse or stylus; a successful page turn resets the
        /// matrix to identity and ends the pan.
        /// </summary>
        private void DoPanPage_Mouse(Point currentPosition)
        {
            Matrix matrix = matrixTransform.Matrix;
            double deltaX = currentPosition.X - startpoint.X;
            startpoint = currentPosition;
            double pageLimit = (subGrid.ActualWidth * 1) / this.MultiBoardFactor;
            double newX = matrix.OffsetX + deltaX;
            if ((newX < -pageLimit))
            {
                if (parentMainWindow.NavigateToNextPage(true))
                {
                    startingManipulationForPanMode = Matrix.Identity;
                    matrixTransform.Matrix = startingManipulationForPanMode;
                    pagePanningEnabled = false;
                    App.UsageLog.TrackGeneric("Sheet scroll is executed using Gesture");
                    return;
                }
                else
                    deltaX = -matrix.OffsetX;
            }
            if ((newX > pageLimit))
            {
                if (parentMainWindow.NavigateToPreviousPage(false, true))
                {
                    startingManipulationForPanMode = Matrix.Identity;
                    matrixTransform.Matrix = startingManipulationForPanMode;
                    pagePanningEnabled = false;
                    App.UsageLog.TrackGeneric("Sheet scroll is executed using Gesture");
                    return;
                }
                else
                    deltaX = -matrix.OffsetX;
            }
            matrix.Translate(deltaX, 0);
            matrixTransform.Matrix = matrix;
        }

        /// <summary>
        /// Restores the start matrix at release, so the overlay snaps back unless a page turn
        /// already reset it.
        /// </summary>
        private void EndPanOverlayPage(Point currentPosition)
        {
            if (this.pagePanningEnabled && parentMainWindow.IsTransparent)
            {
                matrixTransform.Matrix = startingManipulationForPanMode;
            }
            if (this.pagePanningEnabled && App.AppMode.WideBoard == ((App)Application.Current).ApplicationMode)
            {
                matrixTransform.Matrix = startingManipulationForPanMode;
            }
        }
        #endregion PagePanning

        #region ClassicMenu

        /// <summary>
        /// Picks the largest step below the page's stored scale; with steps of 0.25 and a scale of
        /// 1.1 it chooses 1.0. At 0.5 or below no step is smaller and the zoom is left unchanged.
        /// </summary>
        private void ZoomOut(List<double> classicMenuZoomFactors)
        {
            PageId currentPageId = objectCanvas.GetPageId();
            PageExtraInfo pageExtraInfo;
            if (extraPageInfo.ContainsKey(currentPageId))
            {
                pageExtraInfo = extraPageInfo[currentPageId];
            }
            else
            {
                pageExtraInfo = new PageExtraInfo();
                extraPageInfo.Add(currentPageId, pageExtraInfo);
            }
            pageExtraInfo.increasingZoomForTap = true;

            bool decreaseInPageScale = false;
            double scaleFactor = classicMenuZoomFactors[0];
            for (int i = classicMenuZoomFactors.Count - 1; i >= 0; i--)
            {
                if (classicMenuZoomFactors[i] < pageExtraInfo.PageScale)
                {
                    scaleFactor = classicMenuZoomFactors[i];
                    decreaseInPageScale = true;
                    break;
                }
            }
            if (decreaseInPageScale)
            {
                SetScaleAtCenter(scaleFactor);
            }
        }

        /// <summary>
        /// Picks the smallest step above the stored scale. When none is larger, the last step is
        /// applied again, which also centres the page.
        /// </summary>
        private void ZoomIn(List<double> classicMenuZoomFactors)
        {
            PageId currentPageId = objectCanvas.GetPageId();
            PageExtraInfo pageExtraInfo;
            if (extraPageInfo.ContainsKey(currentPageId))
            {
                pageExtraInfo = extraPageInfo[currentPageId];
            }
            else
            {
                pageExtraInfo = new PageExtraInfo();
                extraPageInfo.Add(currentPageId, pageExtraInfo);
            }
            pageExtraInfo.increasingZoomForTap = false;

            double scaleFactor = classicMenuZoomFactors[classicMenuZoomFactors.Count - 1];
            foreach (double zoomFactor in classicMenuZoomFactors)
            {
                if (zoomFactor > pageExtraInfo.PageScale)
                {
                    scaleFactor = zoomFactor;
                    break;
                }
            }
            SetScaleAtCenter(scaleFactor);
        }

        internal void PageZoomOut()
        {
            ZoomOut(kClassicMenuZoomFactors);
        }

        internal void PageZoomIn()
        {
            ZoomIn(kClassicMenuZoomFactors);
        }

        /// <summary>
        /// Not used on the transparent board. The fit factor is the smaller of the width and height
        /// ratios, accounting for any ScaleTransform on drawingCanvas. A 1920×1080 grid with a
        /// 2400×1600 canvas gives min(0.8, 0.675) = 0.675. If the page is not already at the fit
        /// scale it fits; otherwise it returns to 1, unless only fitting was asked for.
        /// </summary>
        internal void TogglePageZoomingForDoubleClick(bool isOnlyFitToWindow = false)
        {
            if (parentMainWindow.IsTransparent)
            {
                return;
            }

            double scaleX = 1, scaleY = 1;
            if (drawingCanvas.RenderTransform != null && drawingCanvas.RenderTransform is ScaleTransform)
            {
                scaleX = ((ScaleTransform)drawingCanvas.RenderTransform).ScaleX;
                scaleY = ((ScaleTransform)drawingCanvas.RenderTransform).ScaleY;
            }
            double candidateScaleFactor1 = subGrid.ActualWidth / (drawingCanvas.ActualWidth * scaleX);
            double candidateScaleFactor2 = subGrid.ActualHeight / (drawingCanvas.ActualHeight * scaleY);
            double scaleFactor = Math.Min(candidateScaleFactor1, candidateScaleFactor2);
            candidateScaleFactor1 = candidateScaleFactor2 = scaleFactor;
            if (!Globals.IsDoubleValuesSame(GetCurrentScaleFactorX(), candidateScaleFactor1) || !Globals.IsDoubleValuesSame(GetCurrentScaleFactorY(), candidateScaleFactor2))
            {
                SetScaleAtCenter(candidateScaleFactor1, candidateScaleFactor2);
            }
            else
            {
                if (!isOnlyFitToWindow)
                    SetScaleAtCenter(1, 1);
            }
        }
        #endregion ClassicMenu
        public static Point Center(Rect rect)
        {
            return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }
        #endregion ParentMainWindowDeligateMethods

        #region PersistanceActionsToCoreLogic

        #region PageTransformation
        /// <summary>
        /// Writes M11 as the current page's scale, creating an entry if needed, and raises
        /// OnScaleFactorChanged. Assigning PageScale marks the entry non-empty; exceptions are
        /// swallowed.
        /// </summary>
        private void SaveCurrentScaleFactor()
        {
            try
            {
                double scaleFactor = GetCurrentScaleFactorX();
                PageId currentPageId = objectCanvas.GetPageId();
                PageExtraInfo pageExtraInfo;
                if (extraPageInfo.ContainsKey(currentPageId))
                {
                    pageExtraInfo = extraPageInfo[currentPageId];
                }
                else
                {
                    pageExtraInfo = new PageExtraInfo();
                    extraPageInfo.Add(currentPageId, pageExtraInfo);
                }
                pageExtraInfo.PageScale = scaleFactor;
                if (null != OnScaleFactorChanged)
                {
                    OnScaleFactorChanged(scaleFactor);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the offset for the current page and passes the matrix's X and Y scale to
        /// objectCanvas. On failure drawing operations are disabled through the main window.
        /// </summary>
        public void SaveTranslation(Point offset)
        {
            try
            {
                PageId currentPageId = objectCanvas.GetPageId();
                PageExtraInfo pageExtraInfo;
                if (extraPageInfo.ContainsKey(currentPageId))
                {
                    pageExtraInfo = extraPageInfo[currentPageId];
                }
                else
                {
                    pageExtraInfo = new PageExtraInfo();
                    extraPageInfo.Add(currentPageId, pageExtraInfo);
                }
                pageExtraInfo.PageOffset = offset;

                objectCanvas.SetScalingFactor(new Point(matrixTransform.Matrix.M11, matrixTransform.Matrix.M22));
            }
            catch (Exception)
            {
                parentMainWindow.DisableDrawingCanvasOperation(false);
            }
        }

        /// <summary>
        /// Replaces the page's entry with an empty one, so the next ReloadCurrentPageData computes
        /// the default placement again.
        /// </summary>
        public void ResetCurrentPageTransformation()
        {

            PageId currentPageId = objectCanvas.GetPageId();
            if (parentMainWindow.IsCurrentPageValid(currentPageId))
            {
                drawingCanvas.SetRenderTransformOrigin(new Point(0, 0));
                drawingCanvas.RenderTransformOrigin = new Point(0, 0);
                PageExtraInfo pageExtraInfo = new PageExtraInfo();
                if (extraPageInfo.ContainsKey(currentPageId))
                {
                    extraPageInfo[currentPageId] = pageExtraInfo;
                }
                else
                {
                    extraPageInfo.Add(currentPageId, pageExtraInfo);
                }
            }
        }

        /// <summary>
        /// Does nothing for an invalid page; the transparent board always gets the identity.
        /// Otherwise the matrix is rebuilt as scale then translation, so PageScale 0.75 and offset
        /// (120, 40) give M11 0.75 and OffsetX 120 unscaled. Empty entries take their offset from
        /// sheetExpensionPercentage. The values are saved back, which marks the entry non-empty.
        /// </summary>
        public void ReloadCurrentPageData()
        {
            if (null == parentMainWindow || (false == parentMainWindow.IsCurrentPageValid(parentMainWindow.currentPageId)))
            {
                return;
            }
            if (parentMainWindow.IsTransparent)
            {
                RecalculateForNoOffset();
                return;
            }
            PageId currentPageId = objectCanvas.GetPageId();
            PageExtraInfo pageExtraInfo;
            if (extraPageInfo.ContainsKey(currentPageId))
            {
                pageExtraInfo = extraPageInfo[currentPageId];
            }
            else
            {
                pageExtraInfo = new PageExtraInfo();
                extraPageInfo.Add(currentPageId, pageExtraInfo);
            }
            Point translate = pageExtraInfo.PageOffset;
            PageData pageData = noteController.GetPageData(currentPageId);
            if ((pageExtraInfo.IsEmpty))
            {
                sheetExpensionPercentage.SheetExpensionMode(pageExtraInfo,pageData);

                translate = sheetExpensionPercentage.translate;
            }

            Matrix newMatrix = Matrix.Identity;
            newMatrix.Scale(pageExtraInfo.PageScale, pageExtraInfo.PageScale);
            newMatrix.Translate(translate.X, translate.Y);
            matrixTransform.Matrix = newMatrix;
            SaveCurrentScaleFactor();
            SaveTranslation(translate);
            UpdateCurrentPageState();
            drawingCanvas.RecalculateCurrentScreenToClientOffset();

            if (null != OnScaleFactorChanged)
            {
                OnScaleFactorChanged(pageExtraInfo.PageScale);
            }
        }
        /// <summary>
        /// Overlay pages always show unscaled and unshifted, and listeners are told the scale is 1.
        /// </summary>
        private void RecalculateForNoOffset()
        {
            matrixTransform.Matrix = Matrix.Identity;
            drawingCanvas.RecalculateCurrentScreenToClientOffset();
            if (null != OnScaleFactorChanged)
            {
                OnScaleFactorChanged(1);
            }
        }
        #endregion PageTransformation

        #region TransformMatrixCalculator
        /// <summary>
        /// Centres the scaled sheet in subGrid. Example: a 1920×1080 grid, a 1600×1200 canvas and a
        /// scale of 0.5 give an offset of ((1920-800)/2, (1080-600)/2) = (560, 240). Scale and
        /// offset are saved for the page.
        /// </summary>
        public void SetScaleAtCenter(double scaleFactorX, double scaleFactorY)
        {
            Matrix matrix = matrixTransform.Matrix;
            matrix.SetIdentity();
            matrix.Scale(scaleFactorX, scaleFactorY);
            Point translate = new Point((subGrid.ActualWidth - drawingCanvas.ActualWidth * scaleFactorX) / 2, (subGrid.ActualHeight - drawingCanvas.ActualHeight * scaleFactorY) / 2);
            matrix.Translate(translate.X, translate.Y);
            matrixTransform.Matrix = matrix;
            SaveCurrentScaleFactor();
            SaveTranslation(translate);
            drawingCanvas.RecalculateCurrentScreenToClientOffset();
        }

        public void SetScaleAtCenter(double scaleFactor)
        {
            SetScaleAtCenter(scaleFactor, scaleFactor);
        }

        public void DoZoomOut50()
        {
            SetScaleAtCenter(0.5);
        }
        public void DoZoom100()
        {
            SetScaleAtCenter(1);
        }
        public double GetCurrentScaleFactorX()
        {
            return matrixTransform.Matrix.M11;
        }
        public double GetCurrentScaleFactorY()
        {
            return matrixTransform.Matrix.M22;
        }
        /// <summary>
        /// Besides recomputing drawingCanvas's offset, this saves the current matrix offset for the
        /// page.
        /// </summary>
        public void RecalculateCurrentScreenToClientOffset()
        {
            drawingCanvas.RecalculateCurrentScreenToClientOffset();
            SaveTranslation(new Point(matrixTransform.Matrix.OffsetX, matrixTransform.Matrix.OffsetY));

        }
        /// <summary>
        /// Resets the matrix to identity without saving anything to extraPageInfo.
        /// </summary>
        public void ResetAllTransformation()
        {
            Matrix matrix = matrixTransform.Matrix;
            matrix.SetIdentity();
            matrixTransform.Matrix = matrix;
        }
        #endregion TransformMatrixCalculator

        /// <summary>
        /// The requested move is multiplied by the current scale, so a move of 10 at scale 2 pans
        /// 20 pixels, and it may turn the page.
        /// </summary>
        internal void HandleExternalAppMoveZoomSheet(Point movePosition)
        {
            if (null != this.matrixTransform && null != this.subGrid)
            {
                DoPanWhiteBoardPage(movePosition.X * GetCurrentScaleFactorX(), movePosition.Y * GetCurrentScaleFactorY(), this.matrixTransform.Matrix);
                parentMainWindow.UpdateClassicmenuPanFrame();
            }
        }

        internal void HandleExternalAppFitWhitboardSheetSize()
        {
            TogglePageZoomingForDoubleClick(true);
        }

        internal void ExternalAppCmdPageZoomOut()
        {
            ZoomOut(ExternalAppCmdClassicMenuZoomFactors);
        }

        internal void ExternalAppCmdPageZoomIn()
        {
            ZoomIn(ExternalAppCmdClassicMenuZoomFactors);
        }

        #region Operation

        /// <summary>
        /// Sends the smaller of the two scales and the current offset to the page, with background
        /// image index 0.
        /// </summary>
        public void UpdateCurrentPageState()
        {
            PageId currentPageId = objectCanvas.GetPageId();
            if (parentMainWindow.IsCurrentPageValid(currentPageId))
            {
                double scaleFactor = Math.Min(this.GetCurrentScaleFactorX(), this.GetCurrentScaleFactorY());
                Point offset = new Point(matrixTransform.Matrix.OffsetX, matrixTransform.Matrix.OffsetY);
                int bgImageIndex = 0;
                objectCanvas.SetPageData(scaleFactor, offset, bgImageIndex, 0, true);
            }
        }

        #endregion Operation

        #endregion PersistanceActionsToCoreLogic

    }
}
