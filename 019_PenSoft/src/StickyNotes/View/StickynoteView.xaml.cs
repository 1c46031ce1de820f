/*
 * Code-behind for a sticky note's user control, which hosts an SDKCanvas drawing surface. The
 * constructor sets up the canvas from application settings and subscribes to stylus and canvas
 * events; Unloaded removes those subscriptions and disposes the canvas. Pen settings are forwarded
 * to the canvas for the current DeviceId, and cursors are kept per square menu id. Stylus events
 * update eraser and stroke state on the owning MainWindow, which is found by walking up the visual
 * tree. Canvas changes push a preview image to MainWindow, and a change of visual parent sends the
 * note's position and ZIndex to the canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using PenSoft.StickyNote.Model;
using PenSoft.StickyNotes.StickyNoteViewComponent;

namespace PenSoft.StickyNotes.View
{
    public partial class StickyNoteView : UserControl
        {
        public SDKCanvas SDKCanvasCtrl
        {
            get
            {
                return sdkCanvas;
            }
        }
        /// <summary>
        /// The write-only pen setters below pass the current value of this property, so set it
        /// before them to reach the right device.
        /// </summary>
        public int DeviceId { get; set; }

        public Color PenColor
        {
            set
            {
                SDKCanvasCtrl.SetPenColor(value, DeviceId);
               
            }
        }
        public double PenThickness
        {
            set
            {
                SDKCanvasCtrl.SetPenThickness(value, DeviceId);
            }
        }
        public String PenType
        {
            set
            {
                SDKCanvasCtrl.SetPenType(value, DeviceId);
            }
        }
        public Boolean IsTranslucent
        {
            set
            {
                SDKCanvasCtrl.SetIsTranslucent(value, DeviceId);
            }
        }
        public Boolean IsSmoothing
        {
            set
            {
                SDKCanvasCtrl.SetIsSmoothing(value, DeviceId);
            }
        }
        public Boolean SetIgnorePressure
        {
            set
            {
                SDKCanvasCtrl.SetIgnorePressure(value, DeviceId);
            }
        }
        public double EraserSize
        {
            set
            {
                SDKCanvasCtrl.SetEraserSize(value, DeviceId);
            }
        }
        public Cursor CursorType
        {
            set
            {
                // The canvas is set too, because DrawingCanvas_DrawingCanvasSettingsChanged gives
                // the canvas its own cursor, which would otherwise win over the control's cursor
                // while the pointer is over the canvas.
                this.Cursor = value;
                this.sdkCanvas.Cursor = value;
            }
        }


        public StickyNoteView()
        {
            InitializeComponent();
            InitializeSDKCanvas();
            // Handlers added here are removed in StickyNoteView_Unloaded. StylusMove is attached
            // in InitializeSDKCanvas, and only in active-pen mode.
            this.Unloaded += StickyNoteView_Unloaded;
            sdkCanvas.PreviewStylusDown += SdkCanvas_PreviewStylusDown;
            sdkCanvas.PreviewStylusUp += SdkCanvas_PreviewStylusUp;
            sdkCanvas.StylusLeave += SdkCanvas_StylusLeave;
            sdkCanvas.UpdateCanvasChanges += SdkCanvas_UpdateCanvasChanges;
        }

        private void SdkCanvas_StylusMove(object sender, StylusEventArgs e)
        {
            int deviceid = 0;
            try
            {
                // TryGetValue leaves deviceid at 0 when the stylus has no pen id yet.
                sdkCanvas.drawingCanvas.inputdynamicRenderer.StylusIdtoPenIdforUI.TryGetValue(e.StylusDevice.Id, out deviceid);
                Squaremenu dynamieSquareMenu;
                (App.Current as App).squareMenuList.TryGetValue(deviceid, out dynamieSquareMenu);
                // When no square menu exists for deviceid, dynamieSquareMenu is null and this read
                // throws, which sends control to the catch block.
                var dd = dynamieSquareMenu.squareMenuControl.DeviceId;
            }
            catch
            {
                MainWindow mainWindow =(MainWindow) GetParentWindow(this);
                // The catch block records the stylus-to-pen mapping on MainWindow and asks it for
                // a square menu at the stylus position on objectCanvas, passing the stylus-down
                // event type.
                mainWindow.inputdynamicRenderer.StylusIdtoPenIdforUI[e.StylusDevice.Id] = deviceid;
                mainWindow.RetrieveSquareMenu(e.StylusDevice.Id, e.GetPosition(mainWindow.objectCanvas), SquareMenu.DeviceType.Stylus, MainWindow.EventType.StylusDown, null, null);
                return;
            }
        }

        private void SdkCanvas_UpdateCanvasChanges()
        {
            // Dispatcher.Invoke runs the update on the control's UI thread and waits for it to
            // finish, so the preview and DataContext are read on that thread.
            this.Dispatcher.Invoke(() =>
            {
                   MainWindow mainWindow = (MainWindow)GetParentWindow(this);
                   StickyNote.Model.StickyNotePageData  stickyNoteModel = ((StickyNoteViewModel)this.DataContext).StickyNotePage;

                   System.Windows.Media.Imaging.BitmapSource bitmapSource = this.sdkCanvas.GetPagePreview();

                   // The preview rectangle is the note's position moved down past the title bar
                   // and sized to the bitmap. A note at (100, 200) with a 300 by 300 preview gives
                   // Rect(100, 230, 300, 300).
                   mainWindow.UpdateStickyNotePanImage(bitmapSource,
                                                       new Rect(stickyNoteModel.DisplayPointX, stickyNoteModel.DisplayPointY + 30 /*Title bar height*/,
                                                                bitmapSource.Width, bitmapSource.Height));
            });
        }
        private void SdkCanvas_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)GetParentWindow(this);
            // Stylus down, up and leave each clear MainWindow's eraser flag. Down registers the
            // clearing of stylus points, and up and leave unregister it.
            mainWindow.IsEraserStylusDown = false;
            mainWindow.inputdynamicRenderer.RegisterClearStylusPoints();
        }
        private void SdkCanvas_StylusLeave(object sender, StylusEventArgs e)
        {
            try
            {
                MainWindow mainWindow = (MainWindow)GetParentWindow(this);
                mainWindow.IsEraserStylusDown = false;
                // On leave, the eraser is reset and pending strokes are committed before the
                // unregister; an exception in any step skips the steps after it.
                this.sdkCanvas.drawingCanvas.StylusLeave_ResetEraser(e);
                this.sdkCanvas.drawingCanvas.CommitStrokes(e);
                mainWindow.inputdynamicRenderer.UnRegisterClearStylusPoints();
            }
            catch (Exception ex)
            {

            }
        }

        private void SdkCanvas_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)GetParentWindow(this);
            mainWindow.IsEraserStylusDown = false;
            // Stylus up also stops MainWindow's pen timers.
            mainWindow.StopAllPenTimers(true);
            mainWindow.inputdynamicRenderer.UnRegisterClearStylusPoints();
        }

        private void StickyNoteView_Unloaded(object sender, RoutedEventArgs e)
        {
            // StylusMove is removed here as well. This does nothing when it was never attached,
            // because removing a handler that is not subscribed has no effect.
            this.Unloaded -= StickyNoteView_Unloaded;
            cursorTypes.Clear();
            sdkCanvas.drawingCanvas.DrawingCanvasSettingsChanged -= DrawingCanvas_DrawingCanvasSettingsChanged;
            this.sdkCanvas.PreviewStylusDown -= SdkCanvas_PreviewStylusDown;
            this.sdkCanvas.PreviewStylusUp -= SdkCanvas_PreviewStylusUp;
            this.sdkCanvas.StylusLeave -= SdkCanvas_StylusLeave;
            this.sdkCanvas.StylusMove -= SdkCanvas_StylusMove;
            sdkCanvas.UpdateCanvasChanges -= SdkCanvas_UpdateCanvasChanges;
            // The canvas is disposed last, after every handler is detached.
            this.sdkCanvas.Dispose();
        }

        /// <summary>
        /// Cursor per square menu id. SetCursorType fills it, and the cursor is applied when the
        /// canvas reports a settings change for that id.
        /// </summary>
        private Dictionary<int, System.Windows.Input.Cursor> cursorTypes = new Dictionary<int, System.Windows.Input.Cursor>();
        private void InitializeSDKCanvas()
        {
            this.sdkCanvas.drawingCanvas.PageCanvasType = 1;
            // Finger-or-other input is chosen when the app is set not to use an active pen. The
            // same test decides SetIsFingerOrOther and the StylusMove subscription below.
            this.sdkCanvas.InitializeCanvas((App.Current as App).postApplySettings.TouchPenMode == UseActivePen.DonotUseActivePen);
            this.sdkCanvas.SetIsMultitouchOn(App.DefaultSettings.PensoftAppSettings.MultiTouch);
            this.sdkCanvas.SetDualTouch(App.DefaultSettings.PensoftAppSettings.DualTouch);

            // The canvas starts at 300 by 300.
            this.sdkCanvas.ReSize(new Size(300, 300));
            sdkCanvas.Visibility = Visibility.Visible;
            sdkCanvas.Background = new SolidColorBrush(Colors.Transparent);
            sdkCanvas.SetIsFingerOrOther((App.Current as App).postApplySettings.TouchPenMode == UseActivePen.DonotUseActivePen);
            sdkCanvas.setCaptureInterval(App.DefaultSettings.PensoftAppSettings.CaptureInterval);

            sdkCanvas.SetIsDigitizerModeOn((App.Current as App).isDigitizerMode);
            sdkCanvas.SetForceAreaEraserBIGPAD1Mode(App.DefaultSettings.PensoftAppSettings.ForceAreaEraserBIGPAD1Mode);
            sdkCanvas.SetBIGPAD1EraserThreshold(App.DefaultSettings.PensoftAppSettings.BIGPAD1EraserThreshold);
            sdkCanvas.SetIsAreaEraserEnabled(false);
            sdkCanvas.SetGridLines(App.DefaultSettings.PensoftAppSettings.ShowGridLines, App.DefaultSettings.PensoftAppSettings.GridLineSpacing);

            // Removing the handler before adding it keeps a single subscription if this method
            // runs again; StylusMove below follows the same pattern.
            sdkCanvas.drawingCanvas.DrawingCanvasSettingsChanged -= DrawingCanvas_DrawingCanvasSettingsChanged;
            sdkCanvas.drawingCanvas.DrawingCanvasSettingsChanged += DrawingCanvas_DrawingCanvasSettingsChanged;

            if ((App.Current as App).postApplySettings.TouchPenMode != UseActivePen.DonotUseActivePen)
            {
                sdkCanvas.StylusMove -= SdkCanvas_StylusMove;
                sdkCanvas.StylusMove += SdkCanvas_StylusMove;
            }
        }

        private void DrawingCanvas_DrawingCanvasSettingsChanged(int squaremenuId, OperationalMode operationalMode)
        {
            // An id without a stored cursor leaves the canvas cursor as it is.
            if(cursorTypes.Keys.Contains(squaremenuId))
            {
                sdkCanvas.Cursor = cursorTypes[squaremenuId];
            }
        }

        public void SetCursorType(int squaremenuId,Cursor cursorType)
        {
            if (cursorTypes.Keys.Contains(squaremenuId))
            {
                cursorTypes[squaremenuId] = cursorType;
            }
            else
            {
                cursorTypes.Add(squaremenuId,cursorType);
            }
            // Applies the stored cursor at once by calling the settings handler directly.
            DrawingCanvas_DrawingCanvasSettingsChanged(squaremenuId, OperationalMode.Pen);
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // MainWindow initialization runs only while Tag is set.
            // StickyNoteController.InitializeStickyNotePosition sets Tag to null, so the step is
            // not repeated after that.
            if (this.Tag != null)
            {
                MainWindow mainWindow = (MainWindow)GetParentWindow(this);
                // With no Window ancestor, the note is not in a window's tree and initialization
                // is skipped.
                if (mainWindow != null)
                {
                    mainWindow.InitializeStickyNote(this);
                }
            }
            // Runs on every parent change. A note not positioned on a Canvas reads NaN from
            // Canvas.GetLeft and Canvas.GetTop, and reads ZIndex 0 if none was set.
            sdkCanvas.SetPageData(1, new Point(Canvas.GetLeft(this), Canvas.GetTop(this)),
                                    1, Panel.GetZIndex(this), true);
        }

        public static Window GetParentWindow(DependencyObject childControl)
        {
            // Walks up the visual tree one parent at a time and returns null at the root when no
            // Window is found; callers cast the result to MainWindow.
            DependencyObject parentObject = VisualTreeHelper.GetParent(childControl);
            if (parentObject == null)
                return null;
            if (parentObject is Window)
                return parentObject as Window;

            return GetParentWindow(parentObject);
        }
    }

}
