/*
 * Handles plain mouse input on the drawing canvas: the PreviewMouseDown, Move and Up handlers drop
 * events that carry a stylus device or no mouse device. They look up the Squaremenu for the mouse
 * id at the pointer, apply the view-mode and magnifier gates, then dispatch on the menu's mode.
 * Down records mouseDownPosition and textPointDown, which Up later reads to tell a click from a
 * drag, and it clears isContextMenuSelected, which DrawSelectedShape reads. DrawSelectedShape
 * turns a dragged preview rectangle into a figure object and selects it, while HandleMagnifier
 * moves the magnifier lens for one device at a time.
 */
using System;
using System.Net.NetworkInformation;

// Framework namespace.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics;
using System.Windows.Threading;
using System.Management;
using System.Printing;
using System.Security.Cryptography;

using Microsoft.Win32;

/// <summary>
/// Internal
/// </summary>

using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo.Note;

using ObjectSelectionControl;

using System.Windows.Input.StylusPlugIns;

using PenSoft.StickyNotes;
using PenSoft.UtilityWindows;
using SquareMenu;

using PenSoft.Properties;

using Sharp.RenbeTix.ElnoVo;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Automation;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Windows.Controls.Primitives;

namespace PenSoft
{
	public partial class MainWindow : PensoftWindow
	{
		/// <summary>
		/// Fits selectAreaShape between ShapeStartPoint and pointPosition whichever way the drag
		/// ran, drops it if it is too small, and builds a FigureInfoData from menu settings. Unless
		/// the context menu was used, it creates a figure in those bounds, loads it into
		/// hitObjects, and removes the preview. Example: start (100,50), current (40,80) gives
		/// Width 60 at Left 40 and Height 30 at Top 50.
		/// </summary>
		private void DrawSelectedShape(Point pointPosition, Squaremenu squareMenu)
		{
			try
			{
				Point currentPoint = pointPosition;

				// Check the position of cursors for select shape creation.
				if (null != squareMenu.selectAreaShape && 0 <= squareMenu.selectPoints.Count)
				{
					// Right from top left.
					if (squareMenu.ShapeStartPoint.X <= currentPoint.X)
					{
						squareMenu.selectAreaShape.Width = currentPoint.X - squareMenu.ShapeStartPoint.X;
						Canvas.SetLeft(squareMenu.selectAreaShape, squareMenu.ShapeStartPoint.X);
					}
					else   // Left from top right.
					{
						squareMenu.selectAreaShape.Width = squareMenu.ShapeStartPoint.X - currentPoint.X;
						Canvas.SetLeft(squareMenu.selectAreaShape, currentPoint.X);
					}

					// Bottom from top left.
					if (squareMenu.ShapeStartPoint.Y <= currentPoint.Y)
					{
						squareMenu.selectAreaShape.Height = currentPoint.Y - squareMenu.ShapeStartPoint.Y;
						Canvas.SetTop(squareMenu.selectAreaShape, squareMenu.ShapeStartPoint.Y);
					}
					else   // Top from bottom left.
					{
						squareMenu.selectAreaShape.Height = squareMenu.ShapeStartPoint.Y - currentPoint.Y;
						Canvas.SetTop(squareMenu.selectAreaShape, currentPoint.Y);
					}

					// Top left coordinate.
					Point firstPoint = new Point(Canvas.GetLeft(squareMenu.selectAreaShape), Canvas.GetTop(squareMenu.selectAreaShape));

					// Bottom right coordinate.
					Point lastPoint = new Point(firstPoint.X + squareMenu.selectAreaShape.ActualWidth, firstPoint.Y + squareMenu.selectAreaShape.ActualHeight);

					// Delete if the created shape is too small.
					if (squareMenu.selectAreaShape.ActualHeight <= squareMenu.figureData.Thickness || squareMenu.selectAreaShape.ActualWidth <= squareMenu.figureData.Thickness)
					{
						objectCanvas.RemoveChildren(squareMenu.selectAreaShape);
						return;
					}

					FigureInfoData figureAttr = new FigureInfoData();

					figureAttr.Figuretype = squareMenu.figureType;
					// An Unknown type is resolved from SelectedShape and written back into the
					// menu, so later shapes from this menu skip the lookup.
					if (squareMenu.figureType == FigureTypes.Unknown)
					{
						figureAttr.Figuretype = squareMenu.figureType = squareMenu.GetSelectedShape(squareMenu.SelectedShape);
					}
					

                    // A null StyleMiddle sends the code to the else branch below, which uses fixed
                    // defaults: black line, transparent fill, thickness 2 and a solid border. It
                    // also writes black back into the menu's LineColor.
                    if (squareMenu.figureData.StyleMiddle != null)
                    {
						// With the classic menu style, every attribute, the figure type included,
						// comes from localSquareMenu instead of the menu passed in.
						if((int)settingsForCurrentWindow.PensoftAppSettings.getMenuStyle() == (int)MenuStyle.ClassicMenu)
						{
							Squaremenu currentprops = localSquareMenu;

							// Shapes Type 
							// The normal Shapes has been set as default.
							figureAttr.Figuretype = currentprops.figureType;
							if (currentprops.figureType == FigureTypes.Unknown)
							{
								figureAttr.Figuretype = currentprops.figureType = currentprops.GetSelectedShape(currentprops.SelectedShape);
							}

							figureAttr.LineColor = currentprops.figureData.LineColor;

							figureAttr.BackColor = currentprops.figureData.BackColor;

							// Thickness.
							figureAttr.Thickness = currentprops.figureData.Thickness;

							// StyleMiddle
							figureAttr.StyleMiddle = currentprops.figureData.StyleMiddle;

							// Alpha value.
							figureAttr.LineColor.A = currentprops.figureData.LineColor.A;
						}
						else
						{
							figureAttr.LineColor = squareMenu.figureData.LineColor;


							figureAttr.BackColor = squareMenu.figureData.BackColor;

							// Thickness.
							figureAttr.Thickness = squareMenu.figureData.Thickness;

							// StyleMiddle
							figureAttr.StyleMiddle = squareMenu.figureData.StyleMiddle;

							// Alpha value.
							figureAttr.LineColor.A = squareMenu.figureData.LineColor.A;
						}
                       
                    }
                    else
                    {	
						figureAttr.LineColor = squareMenu.figureData.LineColor = Color.FromRgb(0, 0, 0);

						figureAttr.BackColor = Colors.Transparent;

						// Thickness.
						figureAttr.Thickness = 2;

						// StyleMiddle
						figureAttr.StyleMiddle = squareMenu.GetShapeBorderLineStyle(ShapeSubmenuControl.ShapeBorderLineStyle.Solid);
                    }

					// Only an opacity of exactly 0.5 is kept; any other value, such as 0.3,
					// becomes 1.
					figureAttr.Opacity = squareMenu.figureData.Opacity == 0.5 ? 0.5 : 1;

					// The preview's outline is hidden before it is removed further down.
					squareMenu.selectAreaShape.Stroke = Brushes.Transparent; //Disable outline
					
					Collection<ObjectId> objectIdCollection = new Collection<ObjectId>();

					// When the context menu was used, no figure is created, so the collection
					// stays empty and hitObjects receives an empty result.
					if(!isContextMenuSelected)
					{
						ObjectId resultId = objectCanvas.CreateFigureObject(new Rect(firstPoint, lastPoint), figureAttr, null);

						// Make as the object id collection.
						objectIdCollection.Add(resultId);


						// Without finger selection, every menu switches to ObjectSelection so the
						// new figure can be handled as a selection.
						if (!IsSelectWithFinger())
						{
							SetAllSquaremenuMode(SquareMenuMode.ObjectSelection, null, false);
						}
					}

					// Select the newly applied object.
					Point tempPoint = new Point(Math.Min(squareMenu.ShapeStartPoint.X, currentPoint.X), Math.Min(squareMenu.ShapeStartPoint.Y, currentPoint.Y));
					Point rcCenter = new Point(tempPoint.X + squareMenu.selectAreaShape.ActualWidth / 2, tempPoint.Y + squareMenu.selectAreaShape.ActualHeight / 2);

					// hitObjects now holds the new figure, which TransformSelectedObject below
					// acts on.
					hitObjects = objectCanvas.GetOperationObject(objectIdCollection);

					if (!IsSelectWithFinger())
					{
						TransformSelectedObject(null, squareMenu.squareMenuControl.DeviceId);
					}

					// Delete.
					drawingCanvas.RemoveChildren(squareMenu.selectAreaShape);
					// The context menu will show shape properties for the new figure.
					contextMenuMode = ContextMenuMode.PropertiesShape;
				}
			}
			catch (SHPenException)
			{
				// Only SHPenException is caught, and it shows an error box on the active window;
				// any other exception propagates to the caller.
				Globals.ShowPensoftMessage(Properties.Resources.ObjectCreationFailed, MessageBoxButton.OK, MessageBoxImage.Error,
					((App)Application.Current).ActiveWindow);
			}
		}

		/// <summary>
		/// Starts every mouse gesture: it stores the down positions, closes open menus and
		/// submenus, and hands the event to DownEventHandler. Any early return skips all of that,
		/// so no menu state changes.
		/// </summary>
		private void DrawingCanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{

			// Mouse events promoted from stylus input carry a StylusDevice and are ignored here;
			// only real mouse input continues.
			if (e.StylusDevice != null)
			{
				return;
			}

			if (e.MouseDevice == null)
			{
				return;
			}

			UnloadSheetList();

			Point pointerPosition = e.GetPosition(objectCanvas);


			// Read on mouse up: mouseDownPosition feeds IsPointSelectDistance and textPointDown
			// feeds ChangeSelectionToEditTextBox.
			mouseDownPosition = pointerPosition;
			textPointDown = pointerPosition;

			// The menu lookup takes the point in UICanvas coordinates, while the rest of this
			// handler keeps objectCanvas coordinates. With no menu at the point, the event is
			// ignored.
			Squaremenu squareMenu = RetrieveSquareMenu(((App)Application.Current).MOUSE_ID, drawingCanvas.TranslatePoint(pointerPosition, this.UICanvas), default(SquareMenu.DeviceType), EventType.MouseDown);

			if ((squareMenu == null))
			{
				return;
			}

			// Trace logging begin
			App.TraceLog.TraceFunc("MainWindow:PreviewMouseDown", "Position=", pointerPosition, ", SqMode=", squareMenu.squareMenuControl.Mode);

			// If in view mode, drawing control is retuned, if no finger selection is on 
			if (UseActivePen.UseTouchPen == App.DefaultSettings.PensoftAppSettings.ActivePenMode && !IsSelectWithFinger())
			{
				if (IsMouseEnabledForViewMode(squareMenu, e))
				{
					return;
				}
			}

			// Magnifier checks may consume the event before any menu or selection state changes.
			// Area zoom is not skipped: the check's area-zoom half drops a finger (pen id 0) in the
			// stylus handlers, while the mouse draws the zoom rectangle in its AreaZoomMode cases.
			if (SquareMenuMode.AreaZoomMode != squareMenu.squareMenuControl.Mode && CheckForMagnifierandAreaZoomMode(squareMenu, 0))
			{
				return;
			}


            // The classic menu closes its submenu and is told of the press before the generic
            // menus are reset.
            if ((int)settingsForCurrentWindow.PensoftAppSettings.getMenuStyle() == (int)MenuStyle.ClassicMenu)
            {
                UnloadClassicSubmenu(null);

                PSClassicMenuControl.OnDrawingCanvasMouseDown();
            }

            contextMenu.UnloadPropertySubmenu();
            contextMenu_UnloadWebSearch(contextMenu.DeviceId);
			// Cleared on every mouse down, so DrawSelectedShape creates figures unless a
			// context-menu action sets this again.
			isContextMenuSelected = false;
			SetSquareMenuState(((App)Application.Current).MOUSE_ID, false);

			Sharp.RenbeTix.ElnoVo.MisaZo.OutputControl outputControl = inputdynamicRenderer.GetOutputControl(((App)Application.Current).MOUSE_ID);

			// When the square menu is not loaded on startup, the first mouse down after launch is
			// consumed. It clears firstTimeLaunch, cancels any stroke the output control began,
			// and returns. Later presses pass through.
			if (false == MainTab.currentSettings.PensoftAppSettings.LoadSquareMenuOnStartUp)
			{
				if (true == squareMenu.firstTimeLaunch)
				{
					squareMenu.firstTimeLaunch = false;

					if ((null != outputControl))
					{
						outputControl.CancelCurrentStroke();
					}
					return;
				}
			}

			// Stops the output control's timer, if it has one, before new input starts.
			if ((null != outputControl) && (null != outputControl.dispatcherTimer))
			{
				outputControl.dispatcherTimer.Stop();
			}

			// Set the mode for touch selection
			if (IsSelectWithFinger())
			{
				// Finger selection uses the digitizer variant when the app is in digitizer mode,
				// and the plain variant otherwise.
				if (((App)Application.Current).isDigitizerMode)
					SetDigitizerModeForTouchSelection(((App)Application.Current).MOUSE_ID, squareMenu);
				else if (!((App)Application.Current).isDigitizerMode)
				{
					SetModeForTouchSelection(((App)Application.Current).MOUSE_ID, squareMenu);
				}
			}

			SetModeToDrawingCanvas(squareMenu);

			// Mode-specific press handling happens in DownEventHandler, which gets both the
			// objectCanvas position and the original event.
			DownEventHandler(EventType.MouseDown, squareMenu, pointerPosition, e.Source, outputControl, e);
		}

		/// <summary>
		/// Returns true, which makes each caller drop the mouse event. That requires a big pad pen
		/// or digitizer mode to be on, the mouse to be off, a mode other than Zoom, and an event
		/// source that is not a SelectionControl. In every other case it returns false.
		/// </summary>
		private bool IsMouseEnabledForViewMode(Squaremenu squareMenu, EventArgs e)
		{
			if (true == (IsBigPad2PenOn || IsBigPad1PenOn || ((App)Application.Current).isDigitizerMode))
			{
				if (!IsMouseOn && squareMenu.squareMenuControl.Mode != SquareMenuMode.Zoom)
				{
					if((squareMenu.squareMenuControl.Mode != SquareMenuMode.ObjectSelection) ||
						(squareMenu.squareMenuControl.Mode != SquareMenuMode.ObjectScaling) ||
						(squareMenu.squareMenuControl.Mode != SquareMenuMode.PointSelect))
					{
						// The cast holds because all three callers pass mouse event arguments.
						if (!(((System.Windows.Input.MouseEventArgs)e).Source is SelectionControl))
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Straight-line distance between two points; for (0,0) and (3,4) it returns 5.
		/// </summary>
		private double Distance(Point A, Point B)
		{
			return Math.Sqrt(((B.Y - A.Y) * (B.Y - A.Y))+ ((B.X - A.X) * (B.X - A.X)));
		}

        /// <summary>
        /// Only drags are handled, because a released left button returns at once. The move feeds
        /// the active mode's handler: line, shape, rectangle selection, lasso, pan or magnifier.
        /// </summary>
        private void DrawingCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Released)
            {
				return;
			}
			if (e.StylusDevice != null)
			{
				return;
			}

			if (e.MouseDevice == null)
			{
				return;
			}

			Point pointerPosition = e.GetPosition(objectCanvas);

			Squaremenu squareMenu = RetrieveSquareMenu(((App)Application.Current).MOUSE_ID, drawingCanvas.TranslatePoint(pointerPosition, this.UICanvas));


			if ((squareMenu == null))
			{
				return;
			}

			// If in view mode, drawing control is retuned, if no finger selection is on 
			if (UseActivePen.UseTouchPen == App.DefaultSettings.PensoftAppSettings.ActivePenMode && !IsSelectWithFinger())
			{
				if (IsMouseEnabledForViewMode(squareMenu, e))
				{
					return;
				}
			}

			if (SquareMenuMode.AreaZoomMode != squareMenu.squareMenuControl.Mode && CheckForMagnifierandAreaZoomMode(squareMenu, 0))
			{
				return;
			}

			// Stores the latest drag position on the menu for the code that reads it elsewhere.
			squareMenu.previousPosition = pointerPosition;

			SquareMenu.SquareMenuMainControl squareMenuControl = squareMenu.squareMenuControl;

			Sharp.RenbeTix.ElnoVo.MisaZo.OutputControl OC = inputdynamicRenderer.GetOutputControl(((App)Application.Current).MOUSE_ID);

			// Any drag cancels a pending long press, so a press that moves is not treated as a
			// long press on mouse up.
			squareMenuControl.StopLongPressTimer();
			squareMenuControl.IsLongPress = false;

			if (IsSelectWithFinger())
			{
				if (((App)Application.Current).isDigitizerMode)
				{
					if (!drawingCanvas.IsDigitizerPen)
					{
						SetDigitizerModeForTouchSelection(((App)Application.Current).MOUSE_ID, squareMenu);
					}
					// In digitizer mode, when the digitizer pen is active and the menu is not in
					// one of the three selection modes, RemovedObjectsFromCanvas(true) runs on
					// each move.
					if (drawingCanvas.IsDigitizerPen == true && (SquareMenuMode.ObjectSelection != squareMenu.squareMenuControl.Mode && SquareMenuMode.ObjectScaling != squareMenu.squareMenuControl.Mode && SquareMenuMode.PointSelect != squareMenu.squareMenuControl.Mode))
					{
						RemovedObjectsFromCanvas(true);
					}
				}
				else if (!((App)Application.Current).isDigitizerMode)
				{
					SetModeForTouchSelection(((App)Application.Current).MOUSE_ID, squareMenu);
				}
				SetCursorByMode(squareMenu);
			}

			// The long-press menu gets the move in UICanvas coordinates.
			PSClassicMenuControl.LongpressMenu.PerformLongPress(EventType.MouseMove, objectCanvas.TranslatePoint(pointerPosition, this.UICanvas));

			SetModeToDrawingCanvas(squareMenu);

			// Modes without a case, such as PenMode or TextMode, get no move handling here.
			switch (squareMenuControl.Mode)
			{
				case SquareMenuMode.Line:
					HandleLine(EventType.MouseMove, pointerPosition, squareMenu);
					break;

				case SquareMenuMode.ObjectCreation:
					HandleShape(EventType.MouseMove, pointerPosition, squareMenu,e);
					break;

				case SquareMenuMode.ObjectScaling:
				case SquareMenuMode.AreaZoomMode:
					// Rectangle selection takes drawingCanvas coordinates, and nothing is
					// processed while the custom file dialog flag is set.
					if(e.MouseDevice.LeftButton == MouseButtonState.Pressed && CheckEventSource(e, eventType))
					{
						if (Globals.customFileDialogFlag == false)
						{
							HandleRectSelection(EventType.MouseMove, e.GetPosition(drawingCanvas), true, squareMenu);
						}
                    }
					break;

				case SquareMenuMode.PointSelect:
				case SquareMenuMode.LassoSelect:
					if (e.MouseDevice.LeftButton == MouseButtonState.Pressed && CheckEventSource(e, eventType))
					{
						if (Globals.customFileDialogFlag == false)
						{
							HandleLassoSelect(EventType.MouseMove, pointerPosition, squareMenu, e.Source);
						}
                    }
					break;

				case SquareMenuMode.Zoom:
					// The area eraser stays off while panning and is turned back on in the Zoom
					// case of mouse up.
					drawingCanvas.SetIsAreaEraserEnabled(false);
					multitouchCanvas.HandlePanning(EventType.MouseMove, e.GetPosition(SubGrid), ((App)Application.Current).MOUSE_ID);
					break;

                case SquareMenuMode.Magnifier:
					HandleMagnifier(EventType.MouseMove, pointerPosition, ((App)Application.Current).MOUSE_ID);
					break;
			}

			// Dragging a selected object closes a visible context menu; the first moving object
			// found is enough.
			if(contextMenu !=null && contextMenu.Visibility == Visibility.Visible)
			{
				foreach (System.Collections.Generic.KeyValuePair<ObjectInfoData, ObjectSelectionControl.SelectionControl> selectedObject in drawingCanvas.selectedObjectList)
				{
					if(selectedObject.Value.IsMoving == true)
					{
						Globals.UnloadContextmenuHelper(contextMenu);

						return;
					}
				}
			}
		}

		/// <summary>
		/// Moves the magnifier lens for one device at a time. The first caller claims
		/// previousdeviceid, and events from other devices are ignored unless either id is the
		/// mouse. For example, if device 3 presses, moves from device 5 do nothing until an up
		/// event clears the claim.
		/// </summary>
		private void HandleMagnifier(EventType eventType, Point position, int currentdeviceid)
		{
			if(previousdeviceid == null)
            {
				previousdeviceid = currentdeviceid;
            }

            if (previousdeviceid == currentdeviceid || previousdeviceid == ((App)Application.Current).MOUSE_ID || currentdeviceid == ((App)Application.Current).MOUSE_ID)
            {
				Point translatePoint = objectCanvas.TranslatePoint(position, this.UICanvas);
				// The viewbox is a square of side MagnifierRectangle.Width, placed radius to the
				// left of and above the pointer in UICanvas coordinates.
				Rect bounds = new Rect(translatePoint.X - radius, translatePoint.Y - radius, MagnifierRectangle.Width, MagnifierRectangle.Width);

				switch (eventType)
				{
					case EventType.MouseDown:
					case EventType.StylusDown:
						MagnifierPanel.IsMagnifierPanelMoving = true;
						if (MagnifierPanel.Visibility == Visibility.Collapsed
							|| MagnifierPanel.Visibility == Visibility.Hidden)
						{
							MagnifierPanel.Visibility = Visibility.Visible;
						}

						// Size, ratio and radius are recomputed before the bounds are rebuilt, so
						// the viewbox uses the new radius.
						SetMagnifierSize();
						SetMagnifierRatio();
						SetMagnifierRadius();

						bounds = new Rect(translatePoint.X - radius, translatePoint.Y - radius, MagnifierRectangle.Width, MagnifierRectangle.Width);

						MagnifierBrush.Viewbox = bounds;
						MagnifierRectangle.SetValue(Canvas.LeftProperty, translatePoint.X - MagnifierRectangle.Width / 2);
						MagnifierRectangle.SetValue(Canvas.TopProperty, translatePoint.Y - MagnifierRectangle.Height / 2);
						break;

					case EventType.MouseMove:
					case EventType.MouseUp:
					case EventType.StylusMove:
					case EventType.StylusUp:
						MagnifierPanel.IsMagnifierPanelMoving = true;
						if (MagnifierPanel.Visibility == Visibility.Collapsed
								|| MagnifierPanel.Visibility == Visibility.Hidden)
						{
							// If the lens is hidden while the window is inactive, it is kept
							// hidden and not moved.
							if (IsActive == false)
							{
								SetMagnifierVisibility(false);
								break;
							}
							SetMagnifierVisibility(true);
							MagnifierPanel.Visibility = Visibility.Visible;
							SetMagnifierSize();
							SetMagnifierRatio();
							SetMagnifierRadius();
						}

						bounds = new Rect(translatePoint.X - radius, translatePoint.Y - radius, MagnifierRectangle.Width, MagnifierRectangle.Width);

						MagnifierBrush.Viewbox = bounds;
						MagnifierRectangle.SetValue(Canvas.LeftProperty, translatePoint.X - MagnifierRectangle.Width / 2);
						MagnifierRectangle.SetValue(Canvas.TopProperty, translatePoint.Y - MagnifierRectangle.Height / 2);
						break;
				}
			}

			// Any up event clears the device claim and the moving flag, even one from a device
			// that was ignored above.
			if (eventType == EventType.StylusUp || eventType == EventType.MouseUp)
			{
				previousdeviceid = null;
				MagnifierPanel.IsMagnifierPanelMoving = false;
			}
		}

		#region Normal Drawing mode of Pen menu icon actions.

		/// <summary>
		/// Ends the gesture for the current mode: it finishes pens, lines, shapes and text,
		/// completes selections, opens the area-zoom window, or places a sticky note. It then shows
		/// the navigation control and restores a digitizer finger-selection mode.
		/// </summary>
		private void DrawingCanvas_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (e.StylusDevice != null)
			{
				return;
			}

			if (e.MouseDevice == null)
			{
				return;
			}

			// A click brings the window to the front before any handling.
			if(this.IsActive == false)
			this.Activate();

			Point pointerPosition = e.GetPosition(objectCanvas);

			Squaremenu squareMenu = RetrieveSquareMenu(((App)Application.Current).MOUSE_ID, drawingCanvas.TranslatePoint(pointerPosition, this.UICanvas));


			if ((squareMenu == null))
			{
				return;
			}

			// Trace logging begin
			App.TraceLog.TraceFunc("MainWindow:PreviewMouseUp", "Position=", (object)pointerPosition, ", SqMode=", (object)squareMenu.squareMenuControl.Mode);

			// If in view mode, drawing control is retuned, if no finger selection is on 
			if (null != App.DefaultSettings && UseActivePen.UseTouchPen == App.DefaultSettings.PensoftAppSettings.ActivePenMode && !IsSelectWithFinger())
			{
				// In this gate the up event also calls RemovedObjectsFromCanvas(false) before it
				// is dropped.
				if (IsMouseEnabledForViewMode(squareMenu, e))
				{
					RemovedObjectsFromCanvas(false);
					return;
				}
			}

			if (SquareMenuMode.AreaZoomMode != squareMenu.squareMenuControl.Mode && CheckForMagnifierandAreaZoomMode(squareMenu, 0))
			{
				return;
			}

			SquareMenu.SquareMenuMainControl squareMenuControl = squareMenu.squareMenuControl;

			Sharp.RenbeTix.ElnoVo.MisaZo.OutputControl OC = inputdynamicRenderer.GetOutputControl(((App)Application.Current).MOUSE_ID);

			// Passing the position lets the long-press logic settle the press. A long press in
			// PenMode recreates the mouse output control.
			squareMenuControl.StopLongPressTimer(pointerPosition, true);

			if (squareMenuControl.IsLongPress && squareMenuControl.Mode == SquareMenuMode.PenMode)
			{
				MouseOutputControl.Recreate();
			}

			PSClassicMenuControl.LongpressMenu.PerformLongPress(EventType.MouseUp, objectCanvas.TranslatePoint(pointerPosition,this.UICanvas));

			ZoomOutSubMenu();

			SetModeToDrawingCanvas(squareMenu);

			switch (squareMenuControl.Mode)
			{
				case SquareMenuMode.PenMode:
					// The output control takes the menu's pen type, so the next stroke uses it.
					if(OC != null)
					OC.PenType = (Sharp.RenbeTix.ElnoVo.MisaZo.PenType)squareMenu.squaremenuProperties.PenAttributes.PenType;
					contextMenuMode = ContextMenuMode.PropertiesPen;
					break;

				case SquareMenuMode.ObjectSelection:
					{
						// A true result switched to text editing; the return skips
						// ShowNavigationControl and the digitizer mode restore at the end.
						if(ChangeSelectionToEditTextBox(e.Source, pointerPosition, textPointDown, squareMenu, EventType.MouseUp, e.OriginalSource))
                        {
							return;
                        }

						HandlePointSelection(EventType.MouseUp, pointerPosition, e.Source, squareMenu);
					}
					break;

				case SquareMenuMode.AreaZoomMode:
					// The rectangle is measured in window coordinates. A zero height or width
					// opens nothing, and the zoom window is shown modally only if Validate accepts
					// it.
					if (this.UICanvas.IsSelectionRectanglesPresent())
					{
						Rect rect = HandleRectSelection(EventType.MouseUp, e.GetPosition(this), false, squareMenu);

						if(!Globals.IsDoubleValuesSame(rect.Size.Height, 0.0) && !Globals.IsDoubleValuesSame(rect.Size.Width, 0.0) )
						{
							Size size = new Size(drawingCanvas.ActualWidth, drawingCanvas.ActualHeight);

							zoomWnd = new LocationZoomWindow(rect, size, multitouchCanvas);
							zoomWnd.Owner = this;
							zoomWnd.rectEndPosition = e.GetPosition(this).X;

							if (zoomWnd.Validate())
							{
								zoomWnd.ShowDialog();
							}
						}
					}
					break;

				case SquareMenuMode.ObjectScaling:
					{ 
						if (CheckEventSource(e, EventType.MouseUp))
						{
							ChangeSelectionToEditTextBox(e.Source, pointerPosition, textPointDown, squareMenu, EventType.MouseUp, e.OriginalSource);
							// hitObjects is filled from the rectangle in drawingCanvas
							// coordinates.
							hitObjects = objectCanvas.GetHitObject(HandleRectSelection(EventType.MouseUp, e.GetPosition(drawingCanvas), true, squareMenu));
						}
						else 
						{
							if (e.Source is SelectionControl && e.OriginalSource != null && !(e.OriginalSource is RotateThumb)
								&& drawingCanvas.selectedObjectList.Count == 1)
							{
								ChangeSelectionToEditTextBox(e.Source, pointerPosition, textPointDown, squareMenu, EventType.MouseUp, e.OriginalSource);
							}
							hitObjects = objectCanvas.GetHitObject(HandleRectSelection(EventType.MouseUp, e.GetPosition(drawingCanvas), true, squareMenu));
						}
						TransformSelectedObject(e.Source, squareMenu.squareMenuControl.DeviceId);

						// When the rectangle hit nothing and the pointer barely moved since mouse
						// down, the release is handled as a single click.
						if(hitObjects.Count == 0)
                        {
							if (IsPointSelectDistance(mouseDownPosition, pointerPosition))
							{
								HandlePointSelection(EventType.MouseUp, pointerPosition, e.Source, squareMenu);
							}
						}
					}
					break;

				case SquareMenuMode.PointSelect:
				case SquareMenuMode.LassoSelect:
					{
						if (CheckEventSource(e, EventType.MouseUp))
						{
							if(ChangeSelectionToEditTextBox(e.Source, pointerPosition, textPointDown, squareMenu, EventType.MouseUp, e.OriginalSource))
                            {
								return;
                            }

							// When HandleLassoSelect returns false, a short drag falls back to
							// point selection, as in ObjectScaling.
							if(!HandleLassoSelect(EventType.MouseUp, pointerPosition, squareMenu, e.Source))
                            {
								if (IsPointSelectDistance(mouseDownPosition, pointerPosition))
								{
									HandlePointSelection(EventType.MouseUp, pointerPosition, e.Source, squareMenu);
								}
							}
						}
						
						else
						{
							if (e.Source is SelectionControl && e.OriginalSource != null && !(e.OriginalSource is RotateThumb)
								&& drawingCanvas.selectedObjectList.Count == 1)
							{
								ChangeSelectionToEditTextBox(e.Source, pointerPosition, textPointDown, squareMenu, EventType.MouseUp, e.OriginalSource);
							}

					     	hitObjects = objectCanvas.GetHitObject(HandleRectSelection(EventType.MouseUp, e.GetPosition(drawingCanvas), true, squareMenu));
						}
						TransformSelectedObject(e.Source, squareMenu.squareMenuControl.DeviceId);
					}
					break;

				case SquareMenuMode.Line:
					HandleLine(EventType.MouseUp, pointerPosition, squareMenu);
					// After one line is finished the menu switches to ObjectSelection, and the
					// context menu shows line properties.
					squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.ObjectSelection);
					contextMenuMode = ContextMenuMode.PropertiesLine;
					break;

				case SquareMenuMode.ObjectCreation:
					HandleShape(EventType.MouseUp, pointerPosition, squareMenu, e);
					break;

				case SquareMenuMode.Zoom:
					drawingCanvas.SetIsAreaEraserEnabled(true);
					multitouchCanvas.HandlePanning(EventType.MouseUp, e.GetPosition(SubGrid), ((App)Application.Current).MOUSE_ID);
					break;

                case SquareMenuMode.TextMode:
					HandleText(EventType.MouseUp, e.Source, pointerPosition, squareMenu);
					contextMenuMode = ContextMenuMode.PropertiesText;
					break;

				case SquareMenuMode.StickyNoteMode:
					
					// With no valid license the handler returns, skipping the navigation control
					// and the mode restore.
					if (((App)Application.Current).licenseContoller.GetIsLicenseValid() == false)
					{
						return;
					}

					// This is the window's origin in multitouchCanvas coordinates. A negative
					// value means the canvas starts right of or below the window's top-left, so
					// the note is fitted to the page size from a zero origin instead of the
					// working area.
					Point topleftpoint = TranslatePoint(new Point(0, 0), multitouchCanvas);

					if (0 > topleftpoint.X || 0 > topleftpoint.Y)
					{
						pointerPosition = stickyNoteController.GetStickyNotePosition(pointerPosition,
												objectCanvas.GetPageSize(),
												new Size(RootGrid.ActualWidth, RootGrid.ActualHeight),
												new Point(0, 0), PSNoteManager.ActualHeight);
					}
					else
					{
						pointerPosition = stickyNoteController.GetStickyNotePosition(pointerPosition, 
														GetWorkingArea(),
														new Size(RootGrid.ActualWidth, RootGrid.ActualHeight),
														topleftpoint, PSNoteManager.ActualHeight);
					}
					
					CreateStickyNote(pointerPosition, squareMenu);
					break;

                case SquareMenuMode.Magnifier:
					HandleMagnifier(EventType.MouseUp, pointerPosition, ((App)Application.Current).MOUSE_ID);
					break;
            }
			// Runs for every mode that did not return early.
			ShowNavigationControl();

			// In digitizer mode without the digitizer pen, finger selection returns the menu to
			// the mode saved in previousMode.
			if (((App)Application.Current).isDigitizerMode)
			{
				if (!drawingCanvas.IsDigitizerPen)
				{
					if (IsSelectWithFinger())
					{
						squareMenu.squareMenuControl.Mode = squareMenu.squareMenuControl.previousMode;
					}
				}
			}
		}

		#endregion Normal Drawing mode of Pen menu icon actions.
	}
}
