/*
 * Handles pointer input for drawing shapes and lines, placing text boxes and the view-mode
 * page-swipe gesture. It also reacts to window messages and window-state changes, and builds the
 * submenu controls of the square or classic menu. HandleShape, HandleText and HandleViewMode each
 * take a down, move or up event from mouse or stylus. They keep state between calls in fields of
 * the window and of the Squaremenu passed in, so a down is expected before move and up. Text
 * insertion commits any open text box to the object canvas before it places a new one. Each
 * Create...Control method builds one submenu, gives it the menu id, subscribes one handler to its
 * change event and returns it.
 */
using Sharp.CustomDialog;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using SquareMenu;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Application = System.Windows.Application;
using Brush = System.Windows.Media.Brush;
using Clipboard = System.Windows.Clipboard;
using Cursors = System.Windows.Input.Cursors;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Mode = SquareMenu.SquareMenuMode;
using Microsoft.Win32;


namespace PenSoft
{
    /// <summary> Interaction logic for MainWindow.xaml </summary>
    public partial class MainWindow : PensoftWindow
    {
        #region Form Methods

        /// <summary> Function handles all the shape related objects </summary>
        private void HandleShape(EventType eventType, Point position, Squaremenu squareMenu, EventArgs e)
        {
            // This is read once per event. The up branch uses it to decide whether to switch menu
            // mode and transform the new object, and it skips both when selecting with a finger.
            bool isTouchDrag = IsSelectWithFinger();
            switch (eventType)
            {
                // Mouse and stylus share each branch; the stylus args are only read for the stylus
                // event types.
                case EventType.MouseDown:
                case EventType.StylusDown:

                    // Remembers the first stylus that touched down. A value below zero means no
                    // stylus is tracked, and only the up of that same device resets it.
                    if (eventType == EventType.StylusDown && firstStylusId < 0)
                    {
                        firstStylusId = (e as StylusEventArgs).StylusDevice.Id;
                    }
                    // The anchor stays fixed for the whole drag, and every move sizes the preview
                    // relative to it.
                    squareMenu.ShapeStartPoint = position;
                    squareMenu.isDrawingShape = true;

                    // Lines get a decorated line preview and the line properties context menu.
                    // Every other shape gets a rectangular select-area preview and the shape
                    // properties context menu.
                    if (squareMenu.SelectedShape != ShapeSubmenuControl.ShapeMode.Line)
                    {
                        InitSelectAreaShape(squareMenu);
                        this.contextMenuMode = ContextMenuMode.PropertiesShape;
                    }
                    else
                    {
                        InitShapeLineAttributes(squareMenu);
                        this.contextMenuMode = ContextMenuMode.PropertiesLine;
                    }
                    break;

                case EventType.MouseMove:
                case EventType.StylusMove:

                    // If no preview exists yet, for example because the down event did not reach
                    // this handler, the first move starts the shape at the current position by
                    // repeating the down-branch setup.
                    if (squareMenu.selectAreaShape == null && squareMenu.decoratedLineForShape == null)
                    {
                        if (eventType == EventType.StylusMove && firstStylusId < 0)
                        {
                            firstStylusId = (e as StylusEventArgs).StylusDevice.Id;
                        }
                        squareMenu.ShapeStartPoint = position;
                        squareMenu.isDrawingShape = true;

                        if (squareMenu.SelectedShape != ShapeSubmenuControl.ShapeMode.Line)
                        {
                            InitSelectAreaShape(squareMenu);
                            this.contextMenuMode = ContextMenuMode.PropertiesShape;
                        }
                        else
                        {
                            InitShapeLineAttributes(squareMenu);
                            this.contextMenuMode = ContextMenuMode.PropertiesLine;
                        }
                    }
                    if (squareMenu.isDrawingShape)
                    {
                        #region LINE Drawing

                        if (squareMenu.SelectedShape == ShapeSubmenuControl.ShapeMode.Line)
                        {
                            // Only the end point of the line preview follows the pointer; its
                            // start stays where the gesture began.
                            if (squareMenu.isDrawingShape && squareMenu.decoratedLineForShape != null)
                            {
                                squareMenu.decoratedLineForShape.SetEndPoint(position);
                            }
                        }
                        else
                        {
                            #region Shapes Drawing

                            Point currentPoint = position;
                            if (squareMenu.selectAreaShape != null)
                            {
                                // Width is kept non-negative by taking the distance from the
                                // anchor and moving the left edge to whichever X is smaller. For
                                // example, anchor X 100 and pointer X 60 give Width 40 at Left 60,
                                // so dragging leftward still draws a normal rectangle.
                                if (squareMenu.ShapeStartPoint.X <= currentPoint.X)
                                {
                                    squareMenu.selectAreaShape.Width = currentPoint.X - squareMenu.ShapeStartPoint.X;
                                    Canvas.SetLeft(squareMenu.selectAreaShape, squareMenu.ShapeStartPoint.X);
                                }
                                else
                                {
                                    squareMenu.selectAreaShape.Width = squareMenu.ShapeStartPoint.X - currentPoint.X;
                                    Canvas.SetLeft(squareMenu.selectAreaShape, currentPoint.X);
                                }
                                // The same rule applies on the vertical axis: anchor Y 50 and
                                // pointer Y 80 give Height 30 at Top 50, while pointer Y 20 gives
                                // Height 30 at Top 20.
                                if (squareMenu.ShapeStartPoint.Y <= currentPoint.Y)
                                {
                                    squareMenu.selectAreaShape.Height = currentPoint.Y - squareMenu.ShapeStartPoint.Y;
                                    Canvas.SetTop(squareMenu.selectAreaShape, squareMenu.ShapeStartPoint.Y);
                                }
                                else
                                {
                                    squareMenu.selectAreaShape.Height = squareMenu.ShapeStartPoint.Y - currentPoint.Y;
                                    Canvas.SetTop(squareMenu.selectAreaShape, currentPoint.Y);
                                }
                            }
                            #endregion Shapes Drawing
                        }
                        #endregion LINE Drawing
                    }
                    break;

                case EventType.MouseUp:
                case EventType.StylusUp:

                    // Only the stylus that started the gesture clears the tracker; an up from
                    // another stylus leaves it set.
                    if (eventType == EventType.StylusUp && firstStylusId == (e as StylusEventArgs).StylusDevice.Id)
                    {
                        firstStylusId = -1;
                    }
                    if (squareMenu.isDrawingShape)
                    {
                        // Clearing the flag first ends the drag, so later moves no longer resize
                        // anything until a new down.
                        squareMenu.isDrawingShape = false;
                        squareMenu.squareMenuControl.ShowIndicator();

                        if (squareMenu.SelectedShape == ShapeSubmenuControl.ShapeMode.Line)
                        {
                            #region Draw LINE

                            Point pos = position;
                            // The line takes its final thickness from the figure data and its end
                            // point from the release position before it is turned into a permanent
                            // line object on the object canvas.
                            squareMenu.decoratedLineForShape.LineThickness = squareMenu.figureData.Thickness;
                            squareMenu.decoratedLineForShape.SetEndPoint(pos);
                            objectCanvas.CreateLineObject(squareMenu.decoratedLineForShape);

                            // Once the permanent object exists, the preview is taken off the
                            // drawing canvas and the reference is dropped, so the next down builds
                            // a fresh preview.
                            drawingCanvas.Children.Remove(squareMenu.decoratedLineForShape);
                            squareMenu.decoratedLineForShape = null;

                            // Hit-tests at the release point with hitObjectDiameter. Of all the
                            // objects hit, only the last one in the collection becomes hitObjects,
                            // so exactly one object is selected.
                            OperationObjects newObjectCollection = objectCanvas.GetHitObject(pos, hitObjectDiameter);

                            if (newObjectCollection != null && newObjectCollection.Count > 0)
                            {
                                OperationObjects newCollection = new OperationObjects();
                                newCollection.Add(newObjectCollection.Last());
                                hitObjects = newCollection;

                                if (!isTouchDrag)
                                {
                                    TransformSelectedObject(null, squareMenu.squareMenuControl.DeviceId);
                                }
                            }
                            // For mouse or stylus input, all menus switch to point-select mode and
                            // the selection transform is run for this menu's device.
                            if (!isTouchDrag)
                            {
                                SetAllSquaremenuMode(Mode.PointSelect, null, false);
                                TransformSelectedObject(null, squareMenu.squareMenuControl.DeviceId);
                            }

                            #endregion Draw LINE
                        }
                        else
                        {
                            // Non-line shapes are finished by DrawSelectedShape, which receives
                            // the release position and this same squareMenu holding the anchor and
                            // the preview.
                            DrawSelectedShape(position, squareMenu);
                        }
                        App.UsageLog.TrackGeneric("\"Drawing object\" is executed");
                    }

                    if (!isTouchDrag)
                    {
                        // The classic menu mode is restored after every mouse or stylus release,
                        // even when no shape was being drawn.
                        SetClassicMenuMode();
                    }

                    // The select-area preview is removed and cleared on every up, whether or not a
                    // shape was drawn, so no stale rectangle stays on the drawing canvas.
                    if (drawingCanvas.ContainsChildren(squareMenu.selectAreaShape))
                        drawingCanvas.RemoveChildren(squareMenu.selectAreaShape);

                    squareMenu.selectAreaShape = null;
                    break;
            }
        }

        /// <summary> Function to handle Text Insertion </summary>
        private void HandleText(EventType eventType, object source, Point pos, Squaremenu squareMenu)
        {
            // Presses on a selection control are ignored, so tapping an existing selection does
            // not open a text box.
            if (!(source is ObjectSelectionControl.SelectionControl))
            {
                objectCanvas.GetScale();

                // The menu is put into text mode before any box is committed or created.
                squareMenu.squareMenuControl.Mode = Mode.TextMode;

                // Any text box or edit box still on the UI canvas, whether from this menu or the
                // local menu, is removed. After this step none of those three controls remains on
                // the UI canvas.
                if (this.UICanvas.Children.Contains(squareMenu.textBox) || this.UICanvas.Children.Contains(this.localSquareMenu.textBox)
                    || this.UICanvas.Children.Contains(localSquareMenu.editText))
                {
                    this.UICanvas.Children.Remove(this.localSquareMenu.textBox);
                    this.UICanvas.Children.Remove(this.localSquareMenu.editText);
                    this.UICanvas.Children.Remove(squareMenu.textBox);
                }

                // In finger-select mode, the local menu's pending text is committed first if it
                // has any, otherwise this menu's, and then a new box is always placed. With other
                // input, a pending text is committed and the method returns, so the first tap
                // closes the current box and only a later tap opens a new one.
                if (IsSelectWithFinger())
                {
                    if (this.localSquareMenu.textBox != null || this.localSquareMenu.editText != null)
                    {
                        InsertTextToObjectCanvas(this.localSquareMenu);
                        InsertNewTextbox(pos, this.localSquareMenu);
                    }
                    else
                    {
                        InsertTextToObjectCanvas(squareMenu);
                        InsertNewTextbox(pos, squareMenu);
                    }
                }
                else
                {
                   if (InsertTextToObjectCanvas(squareMenu))
                   {
                        return;
                   }
                   InsertNewTextbox(pos, squareMenu);
                }
            }
        }

        /// <summary> Function to insert Text </summary>
        private bool InsertTextToObjectCanvas(Squaremenu squareMenu)
        {
            // Two cases are committed. The first is an existing text object being edited, with its
            // object info present and the box visible. The second is a newly created box that
            // carries objectInfoForNewTextBox. The first match is saved at the position and
            // rotation from its object info, cleared, and true is returned. Otherwise nothing
            // changes and false is returned. Either case needs isObjectTextBoxCreated, which
            // InsertNewTextbox sets.
            if (this.isObjectTextBoxCreated && squareMenu.editText != null && squareMenu.editTextobjectInfo != null && squareMenu.editText.Visibility == Visibility.Visible)
            {
                // save the current textBox in objectCanvas before insert a new textBox
                this.CreateObjectCanvasText(squareMenu.editText, squareMenu, new Point(squareMenu.editTextobjectInfo.Rectangle.X,
                    squareMenu.editTextobjectInfo.Rectangle.Y), squareMenu.editTextobjectInfo.Rotate, false, false, false);
                // Clearing the reference stops the same box from being committed again, because
                // the condition above needs it to be non-null. The local menu's stroke flags are
                // also reset.
                squareMenu.editText = null;
                this.localSquareMenu.strokeStartedStylus = false;
                this.localSquareMenu.strokeStartedMouse = false;

                return true;
            }
            else if(this.isObjectTextBoxCreated && squareMenu.textBox != null && squareMenu.textBox.objectInfoForNewTextBox != null)
            {
                // InsertNewTextbox stored the object info on the text box as an untyped value, so
                // it is cast back here to read its rectangle and rotation.
                ObjectInfoData objectInfoForNewTextBoxValue = (ObjectInfoData)squareMenu.textBox.objectInfoForNewTextBox;
                // save the current textBox in objectCanvas before insert a new textBox
                this.CreateObjectCanvasText(squareMenu.textBox, squareMenu, new Point(objectInfoForNewTextBoxValue.Rectangle.X,
                    objectInfoForNewTextBoxValue.Rectangle.Y), objectInfoForNewTextBoxValue.Rotate, false, false, true);
                squareMenu.textBox = null;
                this.localSquareMenu.strokeStartedStylus = false;
                this.localSquareMenu.strokeStartedMouse = false;

                return true;
            }

            return false;
        }

        /// <summary> Function to insert new Text </summary>
        private void InsertNewTextbox(Point pos, Squaremenu squareMenu)
        {
            // No text box is created while this window is not active.
            if (!this.IsActive)
            {
                return;
            }

            // Font settings are filled from the application defaults only when none exist yet.
            // Later calls keep the existing values.
            if (squareMenu.fontPropertyEventArgs == null)
            {
                AssignDefaultFontSettings(squareMenu);
            }

            Globals.LoadOnscreenKeyBoard();
            // The new box is kept on the menu so that InsertTextToObjectCanvas can later find and
            // commit it.
            squareMenu.textBox = this.CreateTextBox(pos, squareMenu);

            // The box lives on the UI canvas, so the drawing-canvas position is converted for
            // placement. The object info keeps the original drawing-canvas position.
            Point pointUICanvas = this.drawingCanvas.TranslatePoint(pos, this.UICanvas);

            // Create the new objectInfo for thi new TextBox
            ObjectInfoData objectInfo = new ObjectInfoData();

            // The rectangle records the drawing-canvas position and the box's current size at unit
            // scale. InsertTextToObjectCanvas later reads its X and Y to place the saved text.
            Rect rectangle = new Rect(pos.X, pos.Y, squareMenu.textBox.Width, squareMenu.textBox.Height);
            objectInfo.Rectangle = rectangle;
            objectInfo.ScaleX = 1.0;
            objectInfo.ScaleY = 1.0;

            Canvas.SetLeft(squareMenu.textBox, pointUICanvas.X);
            Canvas.SetTop(squareMenu.textBox, pointUICanvas.Y);
            // Inserting at index 0 makes the box the first child of the UI canvas, so it draws
            // beneath later children with the same ZIndex.
            this.UICanvas.Children.Insert(0, squareMenu.textBox);
            squareMenu.textBox.objectInfoForNewTextBox = objectInfo;
            // Focus goes to the new box so typing goes straight into it.
            squareMenu.textBox.Focus();
            // This flag is what lets InsertTextToObjectCanvas commit this box on the next press.
            this.isObjectTextBoxCreated = true;
            squareMenu.isTextUpdate = false;
            this.localSquareMenu.strokeStartedStylus = false;
            this.localSquareMenu.strokeStartedMouse = false;
        }

        /// <summary> Function to assign default font settings </summary>
        private void AssignDefaultFontSettings(Squaremenu squareMenu)
        {
            // A fresh args object is filled field by field from the application font defaults.
            squareMenu.fontPropertyEventArgs = new FontPropertyEventArgs();
            squareMenu.fontPropertyEventArgs.fontBackgroundColor = App.DefaultSettings.PensoftAppSettings.FontSettings.FontBackgroundColor;
            squareMenu.fontPropertyEventArgs.fontBlock = App.DefaultSettings.PensoftAppSettings.FontSettings.FontBlock;
            squareMenu.fontPropertyEventArgs.fontColor = App.DefaultSettings.PensoftAppSettings.FontSettings.FontColor;
            squareMenu.fontPropertyEventArgs.fontItalic = App.DefaultSettings.PensoftAppSettings.FontSettings.FontItalic;
            squareMenu.fontPropertyEventArgs.fontName = App.DefaultSettings.PensoftAppSettings.FontSettings.FontName;
            squareMenu.fontPropertyEventArgs.fontOpacity = App.DefaultSettings.PensoftAppSettings.FontSettings.FontOpacity;
            // Only the size goes through Globals.PixelsToPoints; every other field is copied
            // unchanged.
            squareMenu.fontPropertyEventArgs.fontSize = Globals.PixelsToPoints(App.DefaultSettings.PensoftAppSettings.FontSettings.FontSize);
            squareMenu.fontPropertyEventArgs.fontTransparent = App.DefaultSettings.PensoftAppSettings.FontSettings.FontTransparent;
            squareMenu.fontPropertyEventArgs.fontUnderline = App.DefaultSettings.PensoftAppSettings.FontSettings.FontUnderline;
        }

        /// <summary> Function to handle all View mode related functionalities </summary>
        private void HandleViewMode(EventType sourceEventType, EventArgs e)
        {
            // The swipe gesture only runs on a transparent board; on any other board every event
            // is ignored.
            if (!this.IsTransparent)
            {
                return;
            }
            switch (sourceEventType)
            {
                case EventType.MouseDown:
                case EventType.StylusDown:
                    MouseEventArgs mouse = e as MouseEventArgs;
                    if (mouse != null)
                    {
                        // A mouse double-click or stylus double-tap calls
                        // TogglePageZoomingForDoubleClick with false. The press position is still
                        // recorded as the drag start afterwards.
                        if ((e as MouseButtonEventArgs).ClickCount == 2)
                        {
                            this.multitouchCanvas.TogglePageZoomingForDoubleClick(false);
                        }
                        Point mouseToViewModePoints = mouse.GetPosition(this.drawingCanvas);
                        viewModeStartPoint.X = mouseToViewModePoints.X;
                        viewModeStartPoint.Y = mouseToViewModePoints.Y;
                    }

                    // Stylus args are tested separately from mouse args, and the stylus position
                    // is read from its device relative to the drawing canvas.
                    StylusDownEventArgs stylus = e as StylusDownEventArgs;
                    if (stylus != null)
                    {
                        if (stylus.TapCount == 2)
                        {
                            this.multitouchCanvas.TogglePageZoomingForDoubleClick(false);
                        }
                        Point stylusToViewModePoints = stylus.StylusDevice.GetPosition(this.drawingCanvas);
                        viewModeStartPoint.X = stylusToViewModePoints.X;
                        viewModeStartPoint.Y = stylusToViewModePoints.Y;
                    }
                    // A drag starts only when none is running and no thumbnail is shown. The page
                    // thumbnail is placed at the canvas origin on a light gray background. The
                    // page-turn threshold is a third of the thumbnail width, so a 900-wide image
                    // gives 300. If no thumbnail comes back, the drag still starts but the
                    // threshold keeps its previous value.
                    if (!viewModeDragOperationStarted && !drawingCanvas.Children.Contains(viewModeImageContainer))
                    {
                        viewModeDragOperationStarted = true;

                        if ((viewModeImage = GetCurrentPageThumbnail()) != null)
                        {
                            viewModePageTransitionValue = (int)(viewModeImage.Width / 3);

                            this.viewModeImageContainer.Source = viewModeImage;
                            this.drawingCanvas.Children.Add(viewModeImageContainer);
                            Canvas.SetLeft(viewModeImageContainer, 0);
                            Canvas.SetTop(viewModeImageContainer, 0);
                        }
                        this.drawingCanvas.Background = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
                    }
                    // A new press clears any page turn left pending from an earlier drag.
                    viewModeStartNavigatePageFlag = false;
                    break;
                case EventType.MouseMove:
                case EventType.StylusMove:
                    MouseEventArgs mouseMove = e as MouseEventArgs;
                    StylusEventArgs stylusMove = e as StylusEventArgs;

                    if (viewModeDragOperationStarted)
                    {
                        // Mouse moves count only while the left button is down. Otherwise the last
                        // stored move point is reused, which gives a zero shift.
                        if (mouseMove != null && mouseMove.LeftButton == MouseButtonState.Pressed)
                        {
                            this.viewModeMovePoints = mouseMove.GetPosition(this.drawingCanvas);
                        }
                        if (stylusMove != null)
                        {
                            this.viewModeMovePoints = stylusMove.StylusDevice.GetPosition(this.drawingCanvas);
                        }

                        // Scrolling the canvas by using getter setter
                        Canvas.SetLeft(this.viewModeImageContainer, Canvas.GetLeft(this.viewModeImageContainer) + (this.viewModeMovePoints.X - viewModeStartPoint.X));
                        // The start point advances after each move, so each step shifts the image
                        // by the change since the last event, not since the press.
                        viewModeStartPoint.X = this.viewModeMovePoints.X;
                        // Vertical movement is applied only while the object canvas scale is above
                        // 1.0. At normal scale the image slides horizontally only.
                        if (this.objectCanvas.GetScale() > 1.0)
                        {
                            Canvas.SetTop(this.viewModeImageContainer, Canvas.GetTop(this.viewModeImageContainer) + (this.viewModeMovePoints.Y - viewModeStartPoint.Y));
                            viewModeStartPoint.Y = this.viewModeMovePoints.Y;
                        }
                        // Once the image has moved at least the threshold, the drag stops and a
                        // page turn is armed. Moving right goes to the previous page and moving
                        // left goes to the next. With a threshold of 300, Left 310 arms the
                        // previous page and Left -300 arms the next.
                        var left = Canvas.GetLeft(this.viewModeImageContainer);

                        // Page Transition 
                        if (left >= viewModePageTransitionValue)
                        {
                            viewModeDragOperationStarted = false;
                            viewModeStartNavigatePageFlag = true;
                            viewModeIsNextPage = false;
                        }
                        else if (left <= -viewModePageTransitionValue)
                        {
                            viewModeDragOperationStarted = false;
                            viewModeStartNavigatePageFlag = true;
                            viewModeIsNextPage = true;
                        }
                    }
                    break;
                case EventType.MouseUp:
                case EventType.StylusUp:
                    // The page turn happens on release rather than during the move, and the flag
                    // is cleared afterwards.
                    if (viewModeStartNavigatePageFlag)
                    {
                        #region page navigation code

                        if (viewModeIsNextPage == true)
                        {
                            NavigateToNextPage();
                            viewModeIsNextPage = false;

                        }
                        else
                        {
                            NavigateToPreviousPage();
                        }
                        viewModeStartNavigatePageFlag = false;
                        #endregion
                    }
                    if (viewModeDragOperationStarted)
                    {
                        viewModeDragOperationStarted = false;
                    }
                    // Every release drops the thumbnail, removes its container and restores a
                    // transparent background, whether or not a page turn happened.
                    viewModeImage = null;
                    if (drawingCanvas.Children.Contains(viewModeImageContainer))
                        drawingCanvas.Children.Remove(viewModeImageContainer);

                    this.drawingCanvas.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
                    break;
            }
        }


        /// <summary>
        /// Tracks whether the window is being moved or sized, keeps the window at the bottom of the
        /// z-order in one configuration, and rechecks touch panels on a device change. It always
        /// returns zero and never sets handled, so every message still gets its normal processing.
        /// </summary>
        private IntPtr HwndSourceHookHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // Both entering a size/move loop and each moving step mark the window as moving
                // until the loop exits.
                case (int)PensoftWindowMessages.WM_ENTERSIZEMOVE:
                case (int)PensoftWindowMessages.WM_MOVING:
                    isWindowMoving = true;
                    break;
                case (int)PensoftWindowMessages.WM_EXITSIZEMOVE:
                    isWindowMoving = false;
                    break;
                case (int)PensoftWindowMessages.WM_WINDOWPOSCHANGING:
                    // This applies only when the AlwaysBackground setting is on, the window is not
                    // transparent and exactly one white board exists. The WINDOWPOS is copied out
                    // of lParam, given HWND_BOTTOM as the insert-after handle and the
                    // SWP_NOACTIVATE flag, and written back, so the pending position change uses
                    // the altered values.
                    if (App.DefaultSettings.PensoftAppSettings.AlwaysBackground && !IsTransparent && ((App)App.Current).whiteBoardList.Count == 1)
                    {
                        WINDOWPOS wp = (WINDOWPOS)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                        wp.hwndInsertAfter = (System.IntPtr)HWND_BOTTOM;
                        wp.flags |= SWP_NOACTIVATE;
                        System.Runtime.InteropServices.Marshal.StructureToPtr(wp, lParam, true);
                    }
                    break;
                case (int)PensoftWindowMessages.WM_DEVICECHANGE:
                    // A device arrival or removal triggers a new scan for touch panel devices.
                    Sharp.RenbeTix.ElnoVo.MisaZo.SHDeviceHelper.CheckForTouchPanelDevices();
                    break;
                default:
                    break;
            }
            return IntPtr.Zero;
        }

        protected override void OnStateChanged(EventArgs e)
        {
            // The base handling runs first, then the overridable layout update.
            base.OnStateChanged(e);

            UpdateLayoutForStateChange();
        }

        protected virtual void UpdateLayoutForFilterMessage()
        {
        }

        /// <summary>
        /// Brings this board back from the task bar or tray.
        /// </summary>
        public virtual void RestoreBack()
        {
            Restore();
        }

        protected virtual void UpdateLayoutForStateChange()
        {
            // Outside Tokoroten mode, the size, state and position are recorded, and the note
            // manager's restore button and sheet list are updated for the normal or maximized
            // state. A minimized state changes nothing here. In Tokoroten mode, every view except
            // the first in tokorotenViews is hidden when minimized and shown otherwise.
            if (App.AppMode.Tokoroten != ((App)App.Current).ApplicationMode)
            {
                switch (WindowState)
                {
                    case System.Windows.WindowState.Normal:
                        if (this.isTransparent)
                        {
                            this.PSNoteManager.SetRestoreButtonState();
                        }

                        // For the normal state, the stored status takes the window's own Width,
                        // Height, Left and Top.
                        currentWindowStatus.currentWindowSize = new Size(Width, Height);
                        currentWindowStatus.currentWindowState = this.WindowState;
                        currentWindowStatus.StartupLocation = new Point(this.Left, this.Top);
                        this.PSNoteManager.SetRestoreButtonState();
                        this.PSNoteManager.SetRestoreModeSheetList();
                        // Restoring a board to normal also minimizes boards of the other kind and
                        // then activates this one.
                        this.MinimizeInactiveBoards();
                        break;
                    case System.Windows.WindowState.Maximized:
                        // The maximized size comes from GetActiveWindowSize, which falls back to
                        // the actual size for a transparent window whose Width and Height are both
                        // zero.
                        Size activeWindowSize = GetActiveWindowSize();
                        currentWindowStatus.currentWindowSize = new Size(activeWindowSize.Width, activeWindowSize.Height);
                        currentWindowStatus.currentWindowState = WindowState;
                        this.PSNoteManager.SetRestoreButtonState();
                        this.PSNoteManager.MaximizedModeSheetList();
                        break;
                    default:
                        break;
                }
            }
            else
            {
                foreach (MainWindow multipage in TokorotenMultipageController.tokorotenViews.Values)
                {
                    // The first view in the collection's enumeration order is left untouched.
                    if (TokorotenMultipageController.tokorotenViews.Values.ToList()[0] != multipage)
                    {
                        if (multipage.WindowState == System.Windows.WindowState.Minimized)
                        {
                            multipage.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            // Non-minimized views are shown and set to activate when shown.
                            multipage.ShowActivated = true;
                            multipage.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns Width and Height, except for a transparent window with both at zero, where
        /// ActualWidth and ActualHeight are used instead.
        /// </summary>
        private Size GetActiveWindowSize()
        {
            Size size = new Size(Width, Height);
            if (this.isTransparent)
            {
                if (0 == this.Width && 0 == this.Height)
                {
                    size = new Size(this.ActualWidth, this.ActualHeight);
                }
            }
            return size;
        }

        private static void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
        }

        public System.Windows.Point GetCurrentWindowLocation()
        {
            return new System.Windows.Point(this.Left, this.Top);
        }

        public System.Windows.Size GetCurrentWindowSize()
        {
            return new System.Windows.Size(this.Width, this.Height);
        }

        public void SetAllowTransparency(bool isOverlay)
        {
            // Turning overlay on sets a transparent background. Turning it off leaves the
            // background as it was. WPF only accepts a change to AllowsTransparency before the
            // window is shown, so callers must use this before showing the window.
            if (isOverlay)
            {
                IsTransparent = true;
                AllowsTransparency = true;
                Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            }
            else
            {
                IsTransparent = false;
                AllowsTransparency = false;
            }
        }

        public void MinimizeInactiveBoards()
        {
            // A transparent board minimizes every loaded white board that is not already
            // minimized. A white board minimizes only the first transparent board, and only when
            // one exists and is loaded. In either case this window is activated at the end.
            if (this.isTransparent)
            {
                for (int loop = 0; loop < ((App)App.Current).whiteBoardList.Values.Count; loop++)
                {
                    MainWindow whiteWindow = ((App)App.Current).whiteBoardList[loop];
                    if (whiteWindow.IsLoaded && whiteWindow.WindowState != System.Windows.WindowState.Minimized)
                    {
                        whiteWindow.WindowState = System.Windows.WindowState.Minimized;
                    }
                }
            }
            else
            {
                if (((App)App.Current).transparentBoardList.Count > 0)
                {
                    if (((App)App.Current).transparentBoardList[0].IsLoaded &&
                       ((App)App.Current).transparentBoardList[0].WindowState != System.Windows.WindowState.Minimized)
                    {
                        ((App)App.Current).transparentBoardList[0].WindowState = System.Windows.WindowState.Minimized;
                    }
                }
            }
            this.Activate();
        }

        #endregion Form Methods

        #region Event Methods

        #region Dynamic Menu Controls

        /// <summary> Function to create Dynamic Control </summary>
        private ISMSubmenuControl CreateDynamicControl(Squaremenu squareMenu, int id)
        {
            // The menu style setting picks the control. The classic style uses the classic menu's
            // submenu dictionary, and any other style uses the square menu's button assignment
            // list; both also get this menu's submenu list by reference. The result is stored in
            // the dynamicControl field before its type-change handler is attached and its id is
            // set.
            if ((int)settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) == (int)MenuStyle.ClassicMenu)
            {
                IDictionary<int, ISMSubmenuControl> submenuList = PSClassicMenuControl.getSubmenuDictionary();

                dynamicControl = new DynamicClassicmenuControl(ref squareMenu.subMenuControlList, ref submenuList);
            }
            else
            {
                dynamicControl = new DynamicSquaremenuControl(ref squareMenu.subMenuControlList, ref squareMenu.squareMenuControl.SquareMenuButtonAssignmentList);
            }

            dynamicControl.OnSubmenuTypeChanged += DynamicControl_OnSubmenuTypeChanged;
            ((SubMenuBase)dynamicControl).Id = id;
            return dynamicControl;
        }

        /// <summary> Function to create Eraser Control </summary>
        private ISMSubmenuControl CreateEraserControl(int id)
        {
            // Starts from the global eraser size. With individual pen settings, ids 1 and up read
            // entry id - 1, so id 1 uses Setting[0], while id 0 or less keeps the global size.
            double eraserSize = settingsForCurrentWindow.PensoftAppSettings.EraserSize;

            if (settingsForCurrentWindow.PensoftAppSettings.UseIndividualPenSettings)
            {
                if (id - 1 >= 0)
                {
                    eraserSize = settingsForCurrentWindow.PensoftAppSettings.IndividualPenSettings.Setting[(id - 1)].EraserSize;
                }
            }

            // The eraser control gets the object canvas, the chosen size and this window.
            EraserSubmenuControl eraserPropertySubMenu = new EraserSubmenuControl(objectCanvas, eraserSize, this);
            eraserPropertySubMenu.SetID(id);
            // Size changes from this control reach EraserPropertySubMenu_EraserSizeChanged.
            eraserPropertySubMenu.OnEraserSizeChanged += EraserPropertySubMenu_EraserSizeChanged;
            return eraserPropertySubMenu;
        }

        /// <summary> Function to create Selection Control </summary>
        private ISMSubmenuControl CreateSelectionControl(int id)
        {
            // The id is set through the object initializer before the change handler is attached.
            SelectionSubmenuControl selectPropertySubMenu = new SelectionSubmenuControl
            {
                Id = id
            };

            selectPropertySubMenu.OnSelectPropertyChanged += SelectPropertySubMenu_SelectPropertyChanged;
            return selectPropertySubMenu;
        }

        /// <summary> Function to create External Application Control </summary>
        private ISMSubmenuControl CreateExternalApplicationControl(int id)
        {
            // This is the only factory here that attaches no event handler.
            ExternalApplicationControl externalApplicationControl = new ExternalApplicationControl();
            externalApplicationControl.SetID(id);
            return externalApplicationControl;
        }

        /// <summary> Function to launch Extrernal Application  </summary>
        private ISMSubmenuControl CreateExternalApplicationLaunchControl(int id)
        {
            ExtAppLaunchControl selectExtAppLaunch = new ExtAppLaunchControl();
            selectExtAppLaunch.SetID(id);

            // Launch property changes are routed to
            // extAppLaunchControl_OnExtAppLaunchPropertyChanged.
            selectExtAppLaunch.OnExtAppLaunchPropertyChanged += extAppLaunchControl_OnExtAppLaunchPropertyChanged;
            return selectExtAppLaunch;
        }

        /// <summary> Function to create Screeshade Control </summary>
        private ISMSubmenuControl CreateScreenShadeControl(int id)
        {
            ScreenShadeControl screenShadeControl = new ScreenShadeControl();
            screenShadeControl.Id = id;

            // Screen-shade changes go to screenShadeControl_OnScreenShadePropertyChanged.
            screenShadeControl.OnScreenShadePropertyChanged += screenShadeControl_OnScreenShadePropertyChanged;
            return screenShadeControl;
        }

        /// <summary> Function to create Magnifier Control </summary>
        private ISMSubmenuControl CreateMagnifierControl(int id)
        {
            MagnifierControl magnifierControl = new MagnifierControl();
            magnifierControl.Id = id;

            // Magnifier changes go to magnifierControl_OnMagnifierPropertyChanged.
            magnifierControl.OnMagnifierPropertyChanged += magnifierControl_OnMagnifierPropertyChanged;
            return magnifierControl;
        }

        /// <summary> Function to create Undo Control  </summary>
        private ISMSubmenuControl CreateUndoControl(int id)
        {
            UndoControl unDoControl = new UndoControl();
            unDoControl.Id = id;

            // Undo requests from this control reach UndoControl_OnUndoPropertyChanged.
            unDoControl.OnUndoPropertyChanged += UndoControl_OnUndoPropertyChanged;
            return unDoControl;
        }

        /// <summary> Function to create Sheet Property Control </summary>
        private ISMSubmenuControl CreateSheetPropertyControl(int id)
        {
            SheetPropertySubmenuControl sheetPropertySubMenu = new SheetPropertySubmenuControl();
            sheetPropertySubMenu.Id = id;

            // Sheet property changes go to
            // SheetPropertySubmenuControl_OnSheetPropertyAttributeChanged.
            sheetPropertySubMenu.OnSheetPropertyChanged += SheetPropertySubmenuControl_OnSheetPropertyAttributeChanged;
            return sheetPropertySubMenu;
        }

        /// <summary> Function to create Redo Control </summary>
        private ISMSubmenuControl CreateRedoControl(int id)
        {
            RedoControl reDoControl = new RedoControl();
            reDoControl.Id = id;

            // Redo requests reach RedoControl_OnRedoPropertyChanged.
            reDoControl.OnRedoPropertyChanged += RedoControl_OnRedoPropertyChanged;
            return reDoControl;
        }

        /// <summary> Function to create Shape Control  </summary>
        private ISMSubmenuControl CreateShapeControl(int id)
        {
            ShapeSubmenuControl shapePropertySubMenu = new ShapeSubmenuControl();
            shapePropertySubMenu.SetID(id);
            // Shape picks go to ShapePropertySubMenu_OnShapeSelection.
            shapePropertySubMenu.OnShapeSelection += ShapePropertySubMenu_OnShapeSelection;
            return shapePropertySubMenu;
        }

        /// <summary> Function to create Open Control </summary>
        private ISMSubmenuControl CreateOpenControl(int id)
        {
            // The folder control receives whether this board is transparent.
            FolderSubmenuControl folderOpenSubMenu = new FolderSubmenuControl(IsTransparent);
            folderOpenSubMenu.SetID(id);
            folderOpenSubMenu.OnFolderPropertyChanged += FolderPropertySubMenu_FolderPropertyChanged;
            return folderOpenSubMenu;
        }

        /// <summary> Function to create Text Control </summary>
        private ISMSubmenuControl CreateTextControl(int id)
        {
            FontSubmenuControl fontPropertySubMenu = new FontSubmenuControl();
            fontPropertySubMenu.SetID(id);
            // Font changes reach FontPropertySubMenu_FontPropertyAttributesChanged.
            fontPropertySubMenu.FontPropertyAttributesChanged += FontPropertySubMenu_FontPropertyAttributesChanged;
            return fontPropertySubMenu;
        }

        /// <summary> Function to create Insert Image Control </summary>
        private ISMSubmenuControl CreateInsertImageControl(int id)
        {
            InsertImageControl insertImageSubMenu = new InsertImageControl();
            insertImageSubMenu.Id = id;

            // Image insertion requests go to InsertImageControl_OnInsertImageChanged.
            insertImageSubMenu.OnInsertImageChanged += InsertImageControl_OnInsertImageChanged;
            return insertImageSubMenu;
        }

        /// <summary> Function to create Save Control </summary>
        private ISMSubmenuControl CreateSaveControl(int id)
        {
            // The save control is seeded with this window's opened file path, save file type, last
            // custom dialog result and storage type.
            SaveSubmenuControl fileSaveSubMenu = new SaveSubmenuControl(IsTransparent, this.openedfilePath, this.saveFileType, this.savedCustomFileDialogResult, this.storageType);
            fileSaveSubMenu.Id = id;

            fileSaveSubMenu.OnSavePropertyChanged += SavePropertySubMenu_SavePropertyChanged;
            return fileSaveSubMenu;
        }

        /// <summary> Function to create Send email Control </summary>
        private ISMSubmenuControl CreateSendemailControl(int id)
        {
            SendemailControl sendEmailSubMenu = new SendemailControl();
            sendEmailSubMenu.Id = id;

            // Email requests go to sendemailControl_OnSendemailPropertyChanged.
            sendEmailSubMenu.OnSendemailPropertyChanged += sendemailControl_OnSendemailPropertyChanged;
            return sendEmailSubMenu;
        }

        /// <summary> Function to create Spotlight Control </summary>
        private ISMSubmenuControl CreateSpotlightControl(int id)
        {
            SpotlightControl spotlightControl = new SpotlightControl();
            spotlightControl.Id = id;

            // Spotlight changes go to spotlightControl_OnSpotlightPropertyChanged.
            spotlightControl.OnSpotlightPropertyChanged += spotlightControl_OnSpotlightPropertyChanged;
            return spotlightControl;
        }

        /// <summary> Function to create Areazoom Control </summary>
        private ISMSubmenuControl CreateAreazoomControl(int id)
        {
            AreazoomControl areazoomControl = new AreazoomControl();
            areazoomControl.SetID(id);
            // Area-zoom changes go to areazoomControl_OnAreazoomPropertyChanged.
            areazoomControl.OnAreazoomPropertyChanged += areazoomControl_OnAreazoomPropertyChanged;
            return areazoomControl;
        }

        /// <summary> Function to create Import Image Control </summary>
        private ISMSubmenuControl CreateImportimageControl(int id)
        {
            ImportImages importimageControl = new ImportImages();
            importimageControl.SetID(id);
            // Image import changes go to importimageControl_OnImagepropertyChanged.
            importimageControl.OnImagepropertyChanged += importimageControl_OnImagepropertyChanged;
            return importimageControl;
        }

        /// <summary> Function to create Print Control </summary>
        private ISMSubmenuControl CreatePrintControl(int id)
        {
            // The print defaults are single style, color and one copy. The control also gets the
            // MainWindow that Window.GetWindow returns for this window.
            PrintSubmenuControl.PrintEventArgs eventArgs = new PrintSubmenuControl.PrintEventArgs();
            eventArgs.PrintStyle = PrintStyleSettings.Single;
            eventArgs.ColorMode = ColorModeSettings.Color;
            eventArgs.NoOfCopies = 1;
            MainWindow window = Window.GetWindow(this) as MainWindow;
            PrintSubmenuControl print = new PrintSubmenuControl(eventArgs, window);

            print.Id = id;
            print.OnPrintAttributesChanged += PrintSubmenuControl_OnPrintAttributesChanged;
            return print;
        }

        /// <summary> Function to create Paste Control </summary>
        private ISMSubmenuControl CreatePasteControl(int id)
        {
            PasteControl pasteControl = new PasteControl();
            pasteControl.Id = id;

            // Paste requests reach PasteControl_OnPastePropertyChanged.
            pasteControl.OnPastePropertyChanged += PasteControl_OnPastePropertyChanged;
            return pasteControl;
        }

        /// <summary> Function to create View mode Control </summary>
        private ISMSubmenuControl CreateViewModeControl(int id)
        {
            ViewModeControl viewModeControl = new ViewModeControl();
            viewModeControl.Id = id;

            // View-mode changes go to ViewModeControl_OnViewModePropertyChanged.
            viewModeControl.OnViewModePropertyChanged += ViewModeControl_OnViewModePropertyChanged;
            return viewModeControl;
        }

        private ISMSubmenuControl CreateAllFunctionControl(int id)
        {
            // The all-function control receives whether this board is transparent, and its changes
            // go to AllFunctionControl_OnAllFunctionPropertyChanged.
            AllFunctionControl allFunctionControl = new AllFunctionControl(IsTransparent);
            allFunctionControl.SetID(id);
            allFunctionControl.OnAllFunctionPropertyChanged += AllFunctionControl_OnAllFunctionPropertyChanged;
            return allFunctionControl;
        }

        #endregion Dynamic Menu Controls

        #endregion Event Methods
    }
}
