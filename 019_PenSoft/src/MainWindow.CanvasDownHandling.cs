/*
 * Ends mouse operations when the mouse leaves the drawing canvas and runs the shared press
 * handling for mouse and stylus input. Both paths work through the per-device Squaremenu, whose
 * mode decides what runs: erasing, selecting, drawing lines and shapes, panning or the magnifier.
 * They also rely on the output controls that inputdynamicRenderer keeps per device id, so state
 * set by a press, such as a drawing flag or eraser points, is finished or cleared on leave.
 * Helpers build and remove the preview line and dashed rectangle used while drawing shapes,
 * hit-test objects for point selection, and record which device ids have pressed, without
 * duplicates, in activeDeviceIds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;
using Microsoft.Win32;
using System.Windows.Ink;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData.Types;
using Orientation = System.Windows.Controls.Orientation;
using Size = System.Windows.Size;
using SquareMenu;

namespace PenSoft {
    public partial class MainWindow : PensoftWindow {

        #region

        #region
        #region

        /// <summary>
        /// Treats the mouse leaving the canvas like a release and finishes the active mode's
        /// operation. Mouse events that carry a StylusDevice come from pen input and are ignored,
        /// as are events with no mouse device.
        /// </summary>
        private void drawingCanvas_MouseLeave(object sender, MouseEventArgs e) {
            if (e.StylusDevice != null)
                return;
            if (e.MouseDevice == null)
                return;
            // Menu state is looked up by the mouse id; without a menu or its control there is
            // nothing in progress to finish.
            var squareMenu = RetrieveSquareMenu(((App)System.Windows.Application.Current).MOUSE_ID);
            if (squareMenu == null || squareMenu.squareMenuControl == null)
                return;

            // Captured before any handler runs; the lasso, line and shape handlers below get this
            // stored position rather than the leave position.
            Point previousPoint = squareMenu.previousPosition;

            var currentMenu = squareMenu.squareMenuControl;
            if (inputdynamicRenderer == null)
                return;

            var outputControl = inputdynamicRenderer.GetOutputControl(((App)System.Windows.Application.Current).MOUSE_ID);
            if (outputControl == null)
                return;
            // In area-eraser mode the ordinary mouse control's points are discarded. The eraser
            // control's points are only used if a drag had started (EraserStarted not 0). They
            // become one rectangle-tipped stroke as wide and tall as the eraser, e.g. 20 by 10,
            // which erases everything along its path.
            if (squareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.AreaEraser) {
                MouseOutputControl.st.Clear();
                var currentOpCtrl = MouseOutputControlForEraser;
                if (currentOpCtrl.EraserStarted == 0)
                    currentOpCtrl.st.Clear();
                currentOpCtrl.EraserStarted = 0;
                // Needs at least one point and a positive eraser width and height; otherwise
                // nothing is erased, but the points are still cleared below.
                if (currentOpCtrl.st.Count >= 1) {
                    if (currentOpCtrl.EraserWidth > 0 && currentOpCtrl.EraserHeight > 0) {
                        DrawingAttributes da = new DrawingAttributes();
                        da.Color = System.Windows.Media.Colors.Black;
                        da.Width = currentOpCtrl.EraserWidth;
                        da.Height = currentOpCtrl.EraserHeight;
                        da.StylusTip = StylusTip.Rectangle;
                        // The points are cloned because st is cleared straight after, which would
                        // otherwise empty the stroke's point collection.
                        Stroke styluspenstroke = new Stroke(currentOpCtrl.st.Clone(), da);
                        var strokecollection = new StrokeCollection();
                        strokecollection.Add(styluspenstroke);
                        objectCanvas.EraseStroke(new DrawingStrokeCollection(strokecollection, PenTypes.Normal));
                    }
                }
                currentOpCtrl.st.Clear();
                currentOpCtrl.Recreate(false);
            }
            // Runs for every mode before the mode switch, so a pending long press ends wherever
            // the mouse left. The floating menu style is also told of a mouse-up at the same
            // position.
            currentMenu.StopLongPressTimer(e.GetPosition(objectCanvas), true);
            if (MenuStyle.FloatingMenu == App.DefaultSettings.PensoftAppSettings.MenuStyle)
                PSClassicMenuControl.LongpressMenu.PerformLongPress(EventType.MouseUp, e.GetPosition(objectCanvas));
            switch (currentMenu.Mode) {
                case SquareMenu.SquareMenuMode.MULTISTROKE:
                    // Only finishes a stroke the mouse actually started. Pending strokes for the
                    // mouse id are committed, capture is released, and the flag is reset so the
                    // next press begins a new stroke.
                    if (squareMenu.strokeStartedMouse) {
                        if (outputControl != null && outputControl.st != null) {
                            StopTimerAndSetTemporaryStrokes(squareMenu, ((App)System.Windows.Application.Current).MOUSE_ID);

                            if (MouseOutputControl != null) {
                                MouseOutputControl.Recreate(false);
                            }
                        }
                        e.MouseDevice.Capture(null);
                        squareMenu.strokeStartedMouse = false;
                    }
                    break;
                case SquareMenu.SquareMenuMode.EraseMode:
                    // After a long press the long-press flags of both menu styles are cleared and
                    // the eraser is released (EraserUsedBy -1). Otherwise it is released only when
                    // the eraser flag is 1 and a device still holds it. In both cases the eraser
                    // rectangle check follows.
                    if (squareMenu.squareMenuControl.IsLongPress || PSClassicMenuControl.LongpressMenu.IsLongPress) {
                        squareMenu.squareMenuControl.IsLongPress = false;
                        PSClassicMenuControl.LongpressMenu.IsLongPress = false;
                        MouseOutputControlForEraser.Recreate(false);
                        inputdynamicRenderer.EraserUsedBy = -1;
                    } else if (MouseOutputControlForEraser != null && 1 == MouseOutputControlForEraser.EraserFlag && -1 != outputControl.inputdynamicRenderer.EraserUsedBy) {
                        inputdynamicRenderer.EraserUsedBy = -1;
                    }
                    RemoveMouseEraserRectangle();
                    break;
                case SquareMenu.SquareMenuMode.RectSelect:
                    // Finishes the rectangle with a StylusUp event type and opens a modal zoom
                    // window over it. This only happens while this window is active and the zoom
                    // window validates; the save/exit control is hidden first.
                    if (UICanvas.IsSelectionRectanglesPresent()) {
                        Rect rect = HandleRectSelection(EventType.StylusUp, e.GetPosition(drawingCanvas), false, squareMenu);
                       
                        // A click without a drag gives a zero-width or zero-height rectangle and
                        // opens no zoom window.
                        if (Rect.Empty != rect && !Globals.IsDoubleValuesSame(rect.Width, 0) && !Globals.IsDoubleValuesSame(rect.Height, 0)) {
                            Size stuSize = new Size(drawingCanvas.ActualWidth, drawingCanvas.ActualHeight);
                            zoomWnd = new PenSoft.UtilityWindows.LocationZoomWindow(rect, stuSize, this.multitouchCanvas);
                            if (this.IsActive) {
                                if (this.SaveExitControl.Visibility == Visibility.Visible) {
                                    SaveExitControl.Visibility = Visibility.Hidden;
                                }
                                zoomWnd.Owner = this;
                                if (zoomWnd.Validate()) {
                                    zoomWnd.ShowDialog();
                                }
                            }
                        }
                    }
                    break;
                case SquareMenu.SquareMenuMode.PointSelect:
                    // If a selection rectangle exists and the release turned it into text editing,
                    // the method returns at once and ShowNavigationControl is skipped.
                    if (this.UICanvas.GetSelectionRectangle(squareMenu) != null ? ChangeSelectionToEditTextBox(e.Source, previousPoint, textPointDown, squareMenu, EventType.MouseUp, e.OriginalSource) : false)
                        return;
                    break;
                case SquareMenu.SquareMenuMode.LassoSelect:
                    if (0 <= squareMenu.selectPoints.Count)
                        if (ChangeSelectionToEditTextBox(e.Source, previousPoint, textPointDown, squareMenu, EventType.MouseUp, e.OriginalSource))
                            return;
                    // When the release did not switch to text editing, the lasso is finished with
                    // EventType.None at the stored previous point.
                    HandleLassoSelect(EventType.None, previousPoint, squareMenu, e.Source);
                    break;
                case SquareMenu.SquareMenuMode.Line:
                    // Only an active line drag is finished. The menu is then set back into Line
                    // mode, passing -1, and the context menu switches to line properties.
                    if (squareMenu.isDrawingShape) {
                        HandleLine(EventType.MouseUp, previousPoint, squareMenu);
                        squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.Line, -1, false);
                        contextMenuMode = ContextMenuMode.PropertiesLine;
                    }
                    break;
                case SquareMenu.SquareMenuMode.ShapeMode:
                    if (squareMenu.isDrawingShape) {
                        HandleShape(EventType.MouseUp, previousPoint, squareMenu, e);
                    }
                    break;
                case SquareMenu.SquareMenuMode.Pan:
                    // Uses SubGrid coordinates and the mouse id, the same space and id used when
                    // panning starts on a mouse press.
                    multitouchCanvas.HandlePanning(EventType.MouseUp, e.GetPosition(this.SubGrid), ((App)System.Windows.Application.Current).MOUSE_ID);

                    break;
            }
            // Reached in every mode except when text editing took over the selection.
            ShowNavigationControl();
        }
        /// <summary>
        /// Resolves the output control registered for the device id and hands it, with objectCanvas
        /// and -1, to the shared pen-timer routine. MULTISTROKE mouse-leave calls it with the mouse
        /// id.
        /// </summary>
        public virtual void StopTimerAndSetTemporaryStrokes(Squaremenu squareMenu, int Id) {
            var timerOutputControl = inputdynamicRenderer.GetOutputControl(Id);
            Sharp.RenbeTix.ElnoVo.MisaZo.PenTimer.StopTimerAndSetTemporaryStrokesToCanvas(timerOutputControl,
                    objectCanvas, -1);
        }

        /// <summary>
        /// Calls EraserMouseLeave when the mouse eraser has an active drag with points and its last
        /// point or the cursor lies near or beyond the canvas edge. Despite its name,
        /// isWithinLayoutBounds is set to true when any such edge test hits.
        /// </summary>
        private void RemoveMouseEraserRectangle() {
            var canvasLayoutBounds = new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight);
            var widthRatio = multitouchCanvas.GetCurrentScaleFactorX();
            var heightRatio = multitouchCanvas.GetCurrentScaleFactorY();
            var dim = Globals.GetCurrentMonitorWorkArea(this);

            // When the zoom factor differs from the default, the bounds are divided by it: a 1000
            // by 800 canvas at factor 2 on both axes gives 500 by 400.
            if (widthRatio != defaultScaleFactor) {
                var drawingCanvasActHeight = drawingCanvas.ActualHeight / widthRatio;
                var drawingCanvasActWidth = drawingCanvas.ActualWidth / heightRatio;
                canvasLayoutBounds.Height = drawingCanvasActHeight;
                canvasLayoutBounds.Width = drawingCanvasActWidth;
            }
            if (IsMouseOn && MouseOutputControlForEraser != null && MouseOutputControlForEraser.EraserStarted == 1) {
                if (MouseOutputControlForEraser.st.Count > 0) {
                    var isWithinLayoutBounds = false;
                    var eraserWidth = MouseOutputControlForEraser.EraserWidth;
                    var eraserHeight = MouseOutputControlForEraser.EraserHeight;

                    Rect lastLocation = new Rect();
                    // The last eraser point is multiplied by factors at or above the default and
                    // divided by smaller ones. With factor 2, (100,50) becomes (200,100); with
                    // factor 0.5 it also becomes (200,100).
                    if (widthRatio >= defaultScaleFactor) {
                        lastLocation = new Rect(MouseOutputControlForEraser.st.Last().X * widthRatio, MouseOutputControlForEraser.st.Last().Y * widthRatio, 0, 0);
                    } else {
                        lastLocation = new Rect(MouseOutputControlForEraser.st.Last().X / widthRatio, MouseOutputControlForEraser.st.Last().Y / widthRatio, 0, 0);
                    }
                    // Checks whether the eraser rectangle would cross the right/bottom or the
                    // left/top edge, e.g. width 500, last X 480 and eraser width 30 gives 510 >
                    // 500.
                    if (canvasLayoutBounds.Width < lastLocation.X + eraserWidth || drawingCanvas.Height < lastLocation.Y + eraserHeight)
                        isWithinLayoutBounds = true;
                    if (lastLocation.X - eraserWidth < 0 || lastLocation.Y - eraserHeight < 0)
                        isWithinLayoutBounds = true;

                    // Also checks the current cursor against the canvas size, and then whether its
                    // screen point falls in the canvas layout slot mapped into window coordinates.
                    var cur = Globals.GetMousePosition();
                    if (cur.X + eraserWidth >= drawingCanvas.ActualWidth || cur.Y + eraserHeight >= drawingCanvas.ActualHeight)
                        isWithinLayoutBounds = true;
                    Rect btnRect = drawingCanvas.TransformToAncestor(this).TransformBounds(LayoutInformation.GetLayoutSlot(drawingCanvas));
                    if (btnRect.Contains(this.PointToScreen(cur)))
                        isWithinLayoutBounds = true;

                    if (isWithinLayoutBounds) {
                        EraserMouseLeave();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when a single selected text object was pressed and released on its
        /// selection control without moving past the limit. It then restores the menu's previous
        /// mode and opens a text box at the point, rotated like the selection. Only applies while
        /// the context menu shows text properties.
        /// </summary>
        private bool ChangeSelectionToEditTextBox(object source, Point point, Point textDownPoint, Squaremenu squareMenu, EventType eventType, object originalSource) {
            var squareMenuControl = squareMenu.squareMenuControl;
            bool operationSuccess = false;
            double limit = 50; // Threshold difference min and max value for event x and y coord value
            if (contextMenuMode == ContextMenuMode.PropertiesText) {
                // Mouse events get a limit of 3; stylus, touch and None keep 50.
                switch (eventType) {
                    case EventType.MouseDown:
                    case EventType.MouseMove:
                    case EventType.MouseUp:
                        limit = 3;
                        break;
                    case EventType.StylusDown:
                    case EventType.StylusMove:
                    case EventType.StylusUp:
                    case EventType.TouchDown:
                    case EventType.TouchMove:
                    case EventType.TouchUp:
                    case EventType.None:
                        limit = 50;
                        break;
                }
                // A press on the rotate thumb never opens editing, and exactly one object must be
                // selected.
                if (source is ObjectSelectionControl.SelectionControl && originalSource != null && !(originalSource is ObjectSelectionControl.RotateThumb) && drawingCanvas.selectedObjectList.Count == 1) {
                    if (drawingCanvas.selectedObjectList.First().Key.Id.ObjectType == Sharp.RenbeTix.SHPenData.Types.ObjectTypes.Text) {
                        // Movement in any direction within the limit is accepted: a release at
                        // (103,102) after a press at (100,100) passes with the mouse limit of 3,
                        // as does (99,100).
                        if (Math.Abs(point.X - textDownPoint.X) <= limit && Math.Abs(point.Y - textDownPoint.Y) <= limit) {
                            operationSuccess = true;
                            squareMenuControl.Mode = squareMenuControl.previousMode;
                            SetTextBox(point, (source as ObjectSelectionControl.SelectionControl).RotateAngle, squareMenu);
                        }
                    }
                }
            }
            return operationSuccess;
        }
        #endregion

        #endregion
        /// <summary>
        /// Shared press handler for mouse and stylus. It flushes external-app messages, cancels
        /// menu dragging, may remove the text object and starts long-press detection. Then it
        /// dispatches on mode and finally registers the device id and removes selection strokes.
        /// The area-eraser return and some stylus and pan returns skip that final registration.
        /// </summary>
        private void DownEventHandler(EventType eventType, Squaremenu squareMenu, Point position, object source, Sharp.RenbeTix.ElnoVo.MisaZo.OutputControl outCtrl, EventArgs e) {
            HandleExternalAppSendMessage();
            var currentMenu = squareMenu.squareMenuControl;
            currentMenu.CancelSquaremenuMoving();
            // With the square menu style the text object is kept while any menu's last submenu was
            // the font or all-function submenu, or this menu is in TextMode. Other menu styles
            // always remove it.
            if (IsSelectWithFinger()) {
                if (MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.MenuStyle && ((App)System.Windows.Application.Current).squareMenuList != null) {
                    if (!((App)System.Windows.Application.Current).squareMenuList.ToList().Any(sq => (sq.Value.squareMenuControl.previousSelectedSubmenu is FontSubmenuControl))) {
                        if (!((App)System.Windows.Application.Current).squareMenuList.ToList().Any(sqmenu => (sqmenu.Value.squareMenuControl.previousSelectedSubmenu is AllFunctionControl)) && SquareMenu.SquareMenuMode.TextMode != squareMenu.squareMenuControl.Mode) {
                            RemoveTextObject(true);
                        }
                    }
                } else {
                    RemoveTextObject(true);
                }
            }
            if (App.DefaultSettings.PensoftAppSettings.IsLongPressEnabled) {
                // Square-menu long presses start a timer at the press point in the menu parent's
                // coordinates, except in Pan mode. The floating menu instead gets a MouseDown in
                // UICanvas coordinates and its long-press state is reported at once.
                if ((MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.getMenuStyle(true)) && SquareMenu.SquareMenuMode.Pan != currentMenu.Mode) {
                    var tmInterval = new LongPressTimerInterval(App.DefaultSettings.PensoftAppSettings.LongPressTimerInterval);
                    currentMenu.StartLongPressTimer(objectCanvas.TranslatePoint(position, (FrameworkElement)squareMenu.squareMenuControl.Parent), tmInterval.Interval);
                    currentMenu.IsLongPressTimerStarted = true;
                    currentMenu.IsLongPress = false;
                }
                else if (MenuStyle.FloatingMenu == App.DefaultSettings.PensoftAppSettings.MenuStyle) {
                    PSClassicMenuControl.LongpressMenu.PerformLongPress(EventType.MouseDown, this.objectCanvas.TranslatePoint(position, this.UICanvas));
                    this.squareMenuControl_LongPressChanged(squareMenu.squareMenuControl.DeviceId, PSClassicMenuControl.LongpressMenu.IsLongPress);
                } 
            }
            // Returns before mode dispatch, device registration and selection-stroke removal.
            if (isAreaEraserUsedInDigitizerMode == true) {
                return;
            }
            switch (currentMenu.Mode) {
                case SquareMenu.SquareMenuMode.Line:
                    HandleLine(eventType, position, squareMenu);
                    contextMenuMode = ContextMenuMode.PropertiesLine;
                    break;
                case SquareMenu.SquareMenuMode.ShapeMode:
                    // A pen pressing an existing selection in select-with-finger mode clears the
                    // selected objects instead of starting a shape.
                    if (RemoveSelectionForPen(e))
                        return;
                    HandleShape(eventType, position, squareMenu, e);
                    // The Line shape uses the line properties menu; every other shape uses the
                    // shape properties menu.
                    contextMenuMode = squareMenu.SelectedShape == ShapeSubmenuControl.ShapeMode.Line ? ContextMenuMode.PropertiesLine : ContextMenuMode.PropertiesShape;
                    break;
                case SquareMenu.SquareMenuMode.PointSelect:
                case SquareMenu.SquareMenuMode.RectSelect:
                    // The first stylus to press while selectionFirstStylusId is negative owns the
                    // selection. Presses from other styluses return here, before device
                    // registration.
                    if (MainWindow.EventType.StylusDown == eventType) {
                        if (selectionFirstStylusId < 0)
                            selectionFirstStylusId = (e as StylusEventArgs).StylusDevice.Id;
                        if (selectionFirstStylusId != (e as StylusEventArgs).StylusDevice.Id)
                            return;
                    }
                    // A press on an existing selection control is left to that control; break
                    // still reaches device registration.
                    if (!CheckEventSource(e, eventType))
                        break;
                    HandleRectSelection(eventType, position, true, squareMenu);
                    break;
                case SquareMenu.SquareMenuMode.LassoSelect:
                    if (MainWindow.EventType.StylusDown == eventType) {
                        if (selectionFirstStylusId < 0)
                            selectionFirstStylusId = (e as StylusEventArgs).StylusDevice.Id;
                        if (selectionFirstStylusId != (e as StylusEventArgs).StylusDevice.Id)
                            return;
                    }
                    if (!CheckEventSource(e, eventType))
                        break;
                    HandleLassoSelect(eventType, position, squareMenu, source);
                    break;
                case SquareMenu.SquareMenuMode.Pan:
                    drawingCanvas.SetIsAreaEraserEnabled(false);
                    if (!isTransparent) {
                        // A double tap or double click (count above 1) toggles page zoom and
                        // returns, unless the window is transparent.
                        if (((e is StylusDownEventArgs) ? (e as StylusDownEventArgs).TapCount : (e as MouseButtonEventArgs).ClickCount) > 1) {
                            multitouchCanvas.TogglePageZoomingForDoubleClick(false);
                            return;
                        }
                    }
                    // Mouse panning uses the mouse id. Stylus panning uses the stylus id and only
                    // runs for an active stylus. Both use SubGrid coordinates.
                    if (e as MouseEventArgs != null)
                        multitouchCanvas.HandlePanning(eventType, (e as MouseEventArgs).GetPosition(this.SubGrid), ((App)System.Windows.Application.Current).MOUSE_ID);
                    if (e as StylusDownEventArgs != null && IsActiveStylus(e as StylusDownEventArgs))
                        multitouchCanvas.HandlePanning(eventType, (e as StylusDownEventArgs).GetPosition(this.SubGrid), (e as StylusDownEventArgs).StylusDevice.Id);
                    break;
                case SquareMenu.SquareMenuMode.Magnifier:
                    SetMagnifierVisibility(true);
                    SetCursorByMode(squareMenu, null);
                    // The device id defaults to the mouse and is replaced by the stylus id for pen
                    // input; HandleMagnifier always gets MouseDown.
                    var tempId = ((App)System.Windows.Application.Current).MOUSE_ID;
                    if (e is StylusEventArgs)
                        tempId = (e as StylusEventArgs).StylusDevice.Id;
                    HandleMagnifier(EventType.MouseDown, position, tempId);
                    break;
                default:
                    break;
            }
            // With several pens active, the note manager is hidden on each press unless the app is
            // pinned.
            if (IsBigPad2PenOn && !App.IsPinned)
                PSNoteManager.HideNoteManager();
            AddToActiveDeviceIdList(e);
            RemoveSelectionStrokes(squareMenu);
        }

        /// <summary>
        /// Returns true after removing the selected objects when a stylus, in select-with-finger
        /// mode, presses a selection control whose original source is set and objects are selected.
        /// The shape-mode caller then returns before drawing.
        /// </summary>
        private bool RemoveSelectionForPen(EventArgs e) {
            if (((e as StylusEventArgs) != null) && IsSelectWithFinger() && ((e as StylusEventArgs).Source is ObjectSelectionControl.SelectionControl)) { //Skip Selection handling for Digitizer Pen
                if ((((e as StylusEventArgs).Source is ObjectSelectionControl.SelectionControl) && ((e as StylusEventArgs).OriginalSource != null)) || ((e as StylusEventArgs).OriginalSource is ObjectSelectionControl.RotateThumb)) {
                    if (drawingCanvas.selectedObjectList.Count > 0) {
                        RemovedObjectsFromCanvas(true);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false for mouse or stylus events whose source is a selection control; touch and
        /// None events always pass. The event args must match the mouse or stylus event type given.
        /// </summary>
        private bool CheckEventSource(EventArgs e, EventType eventType) {
            if (EventType.MouseDown == eventType || EventType.MouseMove == eventType || EventType.MouseUp == eventType) {
                if ((e as MouseEventArgs).Source is ObjectSelectionControl.SelectionControl)
                    return false;
            }
            if (EventType.StylusDown == eventType || EventType.StylusMove == eventType || EventType.StylusUp == eventType) {
                if ((e as StylusEventArgs).Source is ObjectSelectionControl.SelectionControl)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Mouse args record the mouse id and stylus-down args the stylus id; any other args record
        /// 0. The Exists check keeps each id in the list once.
        /// </summary>
        private void AddToActiveDeviceIdList(EventArgs deviceEventArgs) {
            int deviceId = 0;
            if (deviceEventArgs is MouseEventArgs || deviceEventArgs is MouseButtonEventArgs)
                deviceId = ((App)System.Windows.Application.Current).MOUSE_ID;
            StylusDownEventArgs penDownEventArgs = deviceEventArgs as StylusDownEventArgs;
            if (penDownEventArgs != null)
                deviceId = penDownEventArgs.StylusDevice.Id;
            if (!this.activeDeviceIds.Exists(x => x == deviceId))
                this.activeDeviceIds.Add(deviceId);
        }

        /// <summary>
        /// With several pens active, every menu drawing a shape is cancelled; otherwise only the
        /// local menu is. Line shapes drop their preview line and other shapes their dashed
        /// rectangle. Then the shape rectangle is removed from the object canvas and firstStylusId
        /// is reset to -1.
        /// </summary>
        public void CancelShapeDrawing() {
            if (IsBigPad2PenOn) {
                var squareMenus = ((App)System.Windows.Application.Current).squareMenuList.Values
                                    .Where(p => p.isDrawingShape == true);
                foreach (var squareMenu in squareMenus) {
                    squareMenu.isDrawingShape = false;
                    if (ShapeSubmenuControl.ShapeMode.Line != squareMenu.SelectedShape) {
                        drawingCanvas.Children.Remove(squareMenu.selectAreaShape);
                        squareMenu.selectAreaShape = null;
                    } else {
                        drawingCanvas.Children.Remove(squareMenu.decoratedLineForShape);
                        squareMenu.decoratedLineForShape = null;
                    }
                }
            } else {
                localSquareMenu.isDrawingShape = false;
                if (ShapeSubmenuControl.ShapeMode.Line != localSquareMenu.SelectedShape) {
                    drawingCanvas.Children.Remove(localSquareMenu.selectAreaShape);
                    localSquareMenu.selectAreaShape = null;
                } else {
                    drawingCanvas.Children.Remove(localSquareMenu.decoratedLineForShape);
                    localSquareMenu.decoratedLineForShape = null;
                }
            }
            RemoveShapeRectangle();
            firstStylusId = -1;
        }

        private void InitShapeLineAttributes(Squaremenu squareMenu) {
            // Every existing decorated line is removed first; ToList copies the children so
            // removing them does not change the collection being enumerated.
            foreach (Sharp.RenbeTix.SHPenControl.DecoratedLine line in this.drawingCanvas.Children.OfType<Sharp.RenbeTix.SHPenControl.DecoratedLine>().ToList()) {
                this.drawingCanvas.Children.Remove(line);
            }
            // Translucent opacity takes the shared alpha value; otherwise the line is fully
            // opaque.
            bool isOpacityTranslucent = Globals.IsAlphaTranslucent(squareMenu.figureData.Opacity);
            Color shapeLineColor = squareMenu.figureData.LineColor;
            if (isOpacityTranslucent) {
                shapeLineColor.A = Globals.GetAlphaValue();
            } else {
                shapeLineColor.A = 0xFF;
            }
            squareMenu.decoratedLineForShape = new Sharp.RenbeTix.SHPenControl.DecoratedLine();
            squareMenu.decoratedLineForShape.Fill = squareMenu.decoratedLineForShape.Stroke = new SolidColorBrush(shapeLineColor);
            // The preview is drawn one unit thinner than the figure, e.g. thickness 3 gives 2.
            squareMenu.decoratedLineForShape.LineThickness = squareMenu.figureData.Thickness - 1;
            PointStyleTypes linePointStartStyle = GetLinePointStyle(squareMenu.LinePointStartStyle);
            StyleMiddle shapeBorderStyle = GetBorderLineStyle(squareMenu.ShapeBorderLineStyle);
            PointStyleTypes linePointEndStyle = GetLinePointStyle(squareMenu.LinePointEndStyle);
            squareMenu.decoratedLineForShape.SetStyleStart(linePointStartStyle);
            squareMenu.decoratedLineForShape.SetStyleMiddle(shapeBorderStyle);
            squareMenu.decoratedLineForShape.SetStyleEnd(linePointEndStyle);
            // Start and end both sit at the shape start point, so the line has zero length until
            // later updates move its end.
            squareMenu.decoratedLineForShape.SetStartPoint(squareMenu.ShapeStartPoint);
            squareMenu.decoratedLineForShape.SetEndPoint(squareMenu.ShapeStartPoint);
            drawingCanvas.Children.Add(squareMenu.decoratedLineForShape);
        }
 
      
        /// <summary>
        /// Builds the dashed blue preview rectangle at the shape start point with no size set. The
        /// dash array is in stroke-thickness units, so at thickness 2 that is 4 pixels drawn and 2
        /// skipped. Any existing shape rectangle is removed before it is added.
        /// </summary>
        private void InitSelectAreaShape(Squaremenu squareMenu) {
            squareMenu.selectAreaShape = new System.Windows.Shapes.Rectangle() { Name = "ShapeRectangle" };
            squareMenu.selectAreaShape.StrokeDashArray = new DoubleCollection(new double[] { 2, 1 });
            squareMenu.selectAreaShape.Stroke = System.Windows.Media.Brushes.Blue;
            squareMenu.selectAreaShape.StrokeThickness = 2;
            Canvas.SetLeft(squareMenu.selectAreaShape, squareMenu.ShapeStartPoint.X);
            Canvas.SetTop(squareMenu.selectAreaShape, squareMenu.ShapeStartPoint.Y);
            RemoveShapeRectangle();
            objectCanvas.AddChildren(squareMenu.selectAreaShape);
        }

        internal void RemoveShapeRectangle() {
            objectCanvas.RemoveShapeRectangle();
        }

        /// <summary>
        /// A press outside a selection control removes the text object and hit-tests afresh,
        /// keeping only the last object returned. A press on a selection control listed as
        /// selected, and not moving, hit-tests again. If that hits, all selection controls are
        /// removed and the selection list is cleared before keeping the last hit.
        /// </summary>
        private void HandlePointSelection(EventType eventType, Point position, object source, Squaremenu squareMenu) {
            try {
                OperationObjects selectedObjects;
                if (!(source is ObjectSelectionControl.SelectionControl)) {
                    RemoveTextObject(true);
                    this.hitObjects.Clear();
                    selectedObjects = objectCanvas.GetHitObject(position, hitObjectDiameter);
                    if (selectedObjects != null && selectedObjects.Count != 0)
                        this.hitObjects.Add(selectedObjects.Last());
                } else if (source is ObjectSelectionControl.SelectionControl && drawingCanvas.selectedObjectList.Where(p => p.Value == (source as ObjectSelectionControl.SelectionControl)).Count() > 0) {
                    if (!(source as ObjectSelectionControl.SelectionControl).IsMoving) {
                        this.hitObjects.Clear();
                        selectedObjects = objectCanvas.GetHitObject(position, hitObjectDiameter);
                        if (selectedObjects != null && selectedObjects.Count != 0) {
                            drawingCanvas.Children.OfType<ObjectSelectionControl.SelectionControl>().ToList().ForEach(p => drawingCanvas.Children.Remove(p));
                            this.hitObjects.Add(selectedObjects.Last());
                            drawingCanvas.selectedObjectList.Clear();
                        }
                    }
                }
            } catch (Exception) {
                // Any exception ends the method without transforming the selection or resetting
                // IsMoving.
                return;
            }
            // Runs whether or not anything was hit, then clears the selection control's moving
            // flag.
            TransformSelectedObject(source, squareMenu.squareMenuControl.DeviceId);
            if (source is ObjectSelectionControl.SelectionControl)
                (source as ObjectSelectionControl.SelectionControl).IsMoving = false;
        }

        #endregion
    }
}
