/*
 * Keeps floating sub-controls inside the window, connects the drawing canvas to settings and
 * device callbacks, pushes square-menu pen and eraser settings to canvases, and builds the
 * window's control tree in code. InitializeComponent creates the grids, canvases and menus
 * declared here. InitializeDrawingCanvasEvents dereferences drawingCanvas, multitouchCanvas,
 * SubGrid and UICanvas, so it has to run after InitializeComponent. CheckBounds clamps a control
 * against the note manager height and the classic menu width, taking the far edges from
 * CalculateSubControlBounds, and writes the result into both the current and the default settings.
 * Square-menu changes go through SetSquareMenuIndicatorSettings, which picks a device id and calls
 * SetOperationalMode plus the canvas setters for that id.
 */
namespace PenSoft {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Linq;
    using System.Windows;
    using System.Windows.Shapes;
    using PenSoft.StickyNotes.View;
    using System.IO;
    using System.Windows.Interactivity;
    using System.Windows.Documents;
    using System.Windows.Threading;
    using ConfigureTouchPanels;
    using System.Printing;
    using Sharp.RenbeTix.PenPressureLib;
    using Sharp.RenbeTix.ElnoVo;
    using Sharp.RenbeTix.ElnoVo.Note;
    using Sharp.RenbeTix.ElnoVo.MisaZo;
using System.Windows.Interop;

    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : PensoftWindow {

        /// <summary>
        /// Moves a loaded sub-control back inside the content grid. It returns early for null, for
        /// an unset Canvas.Top, or for a control that is neither a PanWindowControl nor shown while
        /// the classic menu floats.
        /// </summary>
        public void CheckBounds(FrameworkElement subcontrolElement)
        {
            // Canvas.GetTop is NaN until a top has been assigned, so there is no position to clamp
            // yet.
            if (subcontrolElement == null || double.IsNaN(Canvas.GetTop(subcontrolElement))) return;
            if (!(PSClassicMenuControl.IsFloating() || subcontrolElement is PanWindowControl)) return;
            // ActualWidth and ActualHeight are zero before the element loads, which would put
            // every far-edge bound at the full canvas size.
            if (!subcontrolElement.IsLoaded) return;


            // isMoved decides whether the floating classic menu's new position is saved at the
            // end.
            bool isMoved = false;
            double menuWidth = 0;
            // menuHeight is never reassigned, so it stays 0 and the top and left checks below only
            // pull negative positions back to 0.
            double menuHeight = 0;
            Point dpiFactors = Globals.GetCurrentScalingFactor();
            // Content is the RootGrid set in InitializeComponent. Its RenderSize is the area the
            // control must stay within.
            double CANv_Height = ((Grid)Content).RenderSize.Height;
            double CANv_Width = ((Grid)Content).RenderSize.Width;
            // Because menuHeight is 0, this takes the note manager's ActualHeight whenever it is
            // positive. Otherwise it falls back to its secondRow height divided by the vertical
            // scaling factor. menuWidth then acts as the bottom margin.
            if (menuHeight < this.PSNoteManager.ActualHeight)
            {
                menuWidth = this.PSNoteManager.ActualHeight;
            }
            else
            {
                menuWidth = PSNoteManager.secondRow.Height.Value / dpiFactors.Y;
            }
            if (!(subcontrolElement is PanWindowControl))
            {

                // For a non-pan control under the floating menu style, the canvas size and the
                // margin are divided by the scaling factors, so the comparisons below work in
                // those units. The pan window keeps the raw render size.
                if (MenuStyle.FloatingMenu == settingsForCurrentWindow.PensoftAppSettings.MenuStyle)
                {
                    CANv_Width /= dpiFactors.X;
                    CANv_Height /= dpiFactors.Y;
                    menuWidth /= dpiFactors.X;
                }
            }
            // The bounds are computed after the scaling above, so the far-edge positions use the
            // same units as the canvas size.
            Point subControlBounds = CalculateSubControlBounds(new Size(CANv_Width, CANv_Height), subcontrolElement);
            if (menuHeight > Convert.ToDouble(Canvas.GetTop(subcontrolElement)))
            {
                Canvas.SetTop(subcontrolElement, menuHeight);
                isMoved = true;
            }

            // Bottom overflow check: the margin is multiplied by the vertical factor here but
            // subtracted unscaled below. Example: height 800, top 750, control 100 tall, margin
            // 50, factor 1 gives 800 < 900, so newTop becomes 700 - 50 = 650.
            if (CANv_Height < Convert.ToDouble(Canvas.GetTop(subcontrolElement) + subcontrolElement.ActualHeight) + (menuWidth * Globals.GetCurrentScalingFactor().Y))
            {

                double newTop = subControlBounds.Y;
                // The control is only lifted when the bound exceeds the margin. If the canvas is
                // shorter than the control plus the margin, the top is left as it was.
                if (newTop > menuWidth)
                {
                    newTop -= menuWidth;
                    Canvas.SetTop(subcontrolElement, newTop);
                    isMoved = true;
                }
            }

            // Left clamp. A pan window under the floating style, with the classic menu coming from
            // the left, is placed just right of the menu's width times the horizontal factor
            // instead of at 0.
            if (menuHeight > Convert.ToDouble(Canvas.GetLeft(subcontrolElement)))
            {
                Canvas.SetLeft(subcontrolElement, menuHeight);
                if (MenuStyle.FloatingMenu == settingsForCurrentWindow.PensoftAppSettings.MenuStyle && subcontrolElement is PanWindowControl && ClassicMenuControl.ClassicMenuOrientation.FromLeft == MainTab.currentSettings.PensoftAppSettings.classicMenuOrientation)
                {
                    Canvas.SetLeft(subcontrolElement, PSClassicMenuControl.ActualWidth * dpiFactors.X);
                }
                isMoved = true;
            }
            // Right overflow puts the left edge at canvas width minus control width, taken from
            // CalculateSubControlBounds; for pan windows that width is scaled.
            if (CANv_Width < Convert.ToDouble(Canvas.GetLeft(subcontrolElement) + subcontrolElement.ActualWidth))
            {
                double newLeft = subControlBounds.X;
                Canvas.SetLeft(subcontrolElement, newLeft);
                isMoved = true;
            }
            // Under the floating style, the control is kept off the strip the classic menu covers
            // on the side it is aligned to. Example: a menu 60 wide with factor 1.25 covers 75, so
            // a left of 40 becomes 75.
            if (MenuStyle.FloatingMenu == settingsForCurrentWindow.PensoftAppSettings.MenuStyle)
            {
                if ((PSClassicMenuControl.ActualWidth * dpiFactors.X) > Canvas.GetLeft(subcontrolElement) && HorizontalAlignment.Left == PSClassicMenuControl.HorizontalAlignment)
                {
                    Canvas.SetLeft(subcontrolElement, PSClassicMenuControl.ActualWidth * dpiFactors.X);
                }
                // For a right-aligned menu: new left = canvas width minus the menu strip minus the
                // control's width times the horizontal factor.
                if ((CANv_Width - (PSClassicMenuControl.ActualWidth * dpiFactors.X)) < (Canvas.GetLeft(subcontrolElement) + (subcontrolElement.ActualWidth * dpiFactors.X)) && HorizontalAlignment.Right == PSClassicMenuControl.HorizontalAlignment)
                {
                    double newLeft = CANv_Width - (PSClassicMenuControl.ActualWidth * dpiFactors.X);
                    Canvas.SetLeft(subcontrolElement, newLeft - (subcontrolElement.ActualWidth * dpiFactors.X));
                }
            }

            #region Right Bounds
            // A last check against the window's own ActualWidth, applied only to the pan window,
            // so its scaled right edge ends at the window edge.
            if (Canvas.GetLeft(subcontrolElement) + (subcontrolElement.ActualWidth * dpiFactors.X) > this.ActualWidth)
                if (subcontrolElement is PanWindowControl)
                {
                    Canvas.SetLeft(subcontrolElement, this.ActualWidth - (subcontrolElement.ActualWidth * dpiFactors.X));
                }
            #endregion

            // The floating menu's point is stored only when a step above moved it, and in both the
            // current and the default settings so the two hold the same value.
            if (isMoved && MenuStyle.FloatingMenu == settingsForCurrentWindow.PensoftAppSettings.MenuStyle && !(subcontrolElement is PanWindowControl))
            {
                Point p = new Point(Canvas.GetLeft(subcontrolElement), Canvas.GetTop(subcontrolElement));
                MainTab.currentSettings.PensoftAppSettings.classicMenuFloatingPosition = p;
                App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition = p;
            }
            // The pan window's position is written every time, moved or not.
            if (subcontrolElement is PanWindowControl)
            {
                Point p = new Point(Canvas.GetLeft(subcontrolElement), Canvas.GetTop(subcontrolElement));
                MainTab.currentSettings.PensoftAppSettings.PanWindowCtrlPosition = p;
                App.DefaultSettings.PensoftAppSettings.PanWindowCtrlPosition = p;
            }
        }

        /// <summary>
        /// Returns the largest left and top that keep the element inside the given size. Example:
        /// 1000x800 with a 200x100 control gives (800, 700); for a pan window with factors 1.5 the
        /// size is scaled first, giving (1000-300, 800-150) = (700, 650).
        /// </summary>
        public Point CalculateSubControlBounds(Size canOuterSize, FrameworkElement subcontrolElement)
        {
            double right = canOuterSize.Width - subcontrolElement.ActualWidth;
            double bottom = canOuterSize.Height - subcontrolElement.ActualHeight;
            Point dpiFactors = Globals.GetCurrentScalingFactor();
            if (subcontrolElement is PanWindowControl)
            {
                right = (canOuterSize.Width) - (subcontrolElement.ActualWidth * dpiFactors.X);
                bottom = canOuterSize.Height - (subcontrolElement.ActualHeight * dpiFactors.Y);
            }
            return new Point(right, bottom);
        }


        /// <summary>
        /// Each handler is removed before it is added. Removing a delegate that is not subscribed
        /// does nothing, so repeated calls leave exactly one subscription. Tokoroten mode uses its
        /// own update handler.
        /// </summary>
        protected void InitializeDrawingCanvasEvents()
        {
            if (App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode)
            {
                drawingCanvas.UpdateCanvasChanges -= new SHCanvas.UpdateCanvas(drawingCanvas_UpdateSettingsChanged_tokoroten);
                drawingCanvas.UpdateCanvasChanges += new SHCanvas.UpdateCanvas(drawingCanvas_UpdateSettingsChanged_tokoroten);
            }
            else
            {
                drawingCanvas.UpdateCanvasChanges -= new SHCanvas.UpdateCanvas(drawingCanvas_UpdateSettingsChanged);
                drawingCanvas.UpdateCanvasChanges += new SHCanvas.UpdateCanvas(drawingCanvas_UpdateSettingsChanged);
            }


            // Finger-or-other mode is on exactly when the touch pen setting says not to use an
            // active pen. The remaining calls copy eraser, capture, grid and digitizer settings
            // from App.DefaultSettings.
            drawingCanvas.SetIsFingerOrOther(((App)Application.Current).postApplySettings.TouchPenMode == UseActivePen.DonotUseActivePen);
            drawingCanvas.SetAutomaticallyFindEraser(App.DefaultSettings.PensoftAppSettings.AutoPenEraserMode);
            drawingCanvas.setCaptureInterval(App.DefaultSettings.PensoftAppSettings.CaptureInterval);
            drawingCanvas.SetGridLines(App.DefaultSettings.PensoftAppSettings.ShowGridLines, App.DefaultSettings.PensoftAppSettings.GridLineSpacing);
            drawingCanvas.SetIsDigitizerModeOn(((App)Application.Current).isDigitizerMode);
            drawingCanvas.SetForceAreaEraserBIGPAD1Mode(App.DefaultSettings.PensoftAppSettings.ForceAreaEraserBIGPAD1Mode);
            drawingCanvas.SetBIGPAD1EraserThreshold(App.DefaultSettings.PensoftAppSettings.BIGPAD1EraserThreshold);

            // Same remove-then-add pattern for the inner canvas's long-press notification.
            drawingCanvas.drawingCanvas.SetLongPressStatusChanged -= new SHDrawingCanvas.SetLongPressStatus(drawingCanvas_SetLongPressStatusChanged);
            drawingCanvas.drawingCanvas.SetLongPressStatusChanged += new SHDrawingCanvas.SetLongPressStatus(drawingCanvas_SetLongPressStatusChanged);
            // The eraser's preview asks for the page from the dynamic-renderer thread; these render
            // it on the UI thread, freeze and cache it (the overlay board's on a transparent board).
            erasercanvas.edr.SetEraseBitmapCallBack(() => IsTransparent ? GetWithoutErasableImageForOverlayBoard() : GetWithoutErasableImage());

            // The cursor-updating settings handler is only attached when the MouseCursor setting
            // is on.
            if (App.DefaultSettings.PensoftAppSettings.MouseCursor)
            {
                UnregisterDrawingCanvasSettingsEvents();
                RegisterDrawingCanvasSettingsEvents();
            }

            // By default LED colors are pushed per pen from every square menu. In pen digitizer
            // mode or with no active pen, only the local menu's color is pushed.
            setColorsToLEDPen = new SetColorsToLED(SetLEDColorInDrawWithTouchPen);
            if (Sharp.RenbeTix.ElnoVo.MisaZo.InputRenderer.IsPenDigitizerMode || ((App)Application.Current).postApplySettings.TouchPenMode == UseActivePen.DonotUseActivePen)
            {
                setColorsToLEDPen = new SetColorsToLED(SetLEDColorInFingerOrOther);
            }

            // Hands the multitouch canvas the references it needs to work with notes, grids and
            // the renderer.
            multitouchCanvas.InitializeObjects(this, noteController, SubGrid, UICanvas, drawingCanvas, inputdynamicRenderer);
            // The SDK mode and default square menu delegates are assigned only when the effective
            // menu style is floating.
            if (MenuStyle.FloatingMenu == settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true))
            {
                setCurrentModetoSDK = new SetModetoSDK(InitializeModetoSDK);
                setDefaultSqareMenuSettings = new InitializeDefaultSquareMenuSettings(InitializeDefaultSquaremenuList);
            }
        }

        /// <summary>
        /// Paired with UnregisterDrawingCanvasSettingsEvents; InitializeDrawingCanvasEvents calls
        /// both, in that order, to avoid double subscription.
        /// </summary>
        public void RegisterDrawingCanvasSettingsEvents()
        {
            drawingCanvas.drawingCanvas.DrawingCanvasSettingsChanged += new SHDrawingCanvas.InitialiseDrawingCanvasSettings(drawingCanvas_DrawingCanvasSettingsChanged);
        }
        public void UnregisterDrawingCanvasSettingsEvents()
        {
            drawingCanvas.drawingCanvas.DrawingCanvasSettingsChanged -= new SHDrawingCanvas.InitialiseDrawingCanvasSettings(drawingCanvas_DrawingCanvasSettingsChanged);
        }

        /// <summary>
        /// Sets the canvas cursor for the new mode. Only Pen and Eraser change it. When neither
        /// finger mode nor finger select is on, menu id 0 is ignored.
        /// </summary>
        private void drawingCanvas_DrawingCanvasSettingsChanged(int squaremenuId, OperationalMode operationalMode)
        {
            if (!drawingCanvas.GetIsFingerOrOther() && !IsSelectWithFinger())
            {
                if (squaremenuId == 0)
                {
                    return;
                }
            }

            switch (operationalMode)
            {
                case OperationalMode.Pen:
                    drawingCanvas.Cursor = Cursors.Pen;
                    break;
                case OperationalMode.Eraser:
                    // The eraser cursor comes from the local square menu's eraser submenu control.
                    drawingCanvas.Cursor = localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Eraser].SubmenuCursor;
                    break;
            }

        }


        /// <summary>
        /// Each stop is wrapped on its own so an exception in one menu does not keep the remaining
        /// timers running.
        /// </summary>
        void StopLongPressTimers()
        {
            try
            {
                localSquareMenu.squareMenuControl.StopLongPressTimer();
                PSClassicMenuControl.LongpressMenu.LongPressmanager.StopLongPressTimer();
            }
            catch
            {

            }

            // Every square menu registered on the App gets its timer stopped as well, not only the
            // local one.
            foreach (KeyValuePair<int, Squaremenu> item in ((App)Application.Current).squareMenuList)
            {
                try
                {
                    item.Value.squareMenuControl.StopLongPressTimer();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Any long-press status change, true or false, stops all long-press timers.
        /// </summary>
        void drawingCanvas_SetLongPressStatusChanged(bool status)
        {
            StopLongPressTimers();
        }

        /// <summary>
        /// When any square menu with a key above 0 exists, the delegate is replaced by a no-op so
        /// later calls do nothing. Otherwise the local menu's mode is converted and set on the main
        /// canvas and on each sticky note's canvas.
        /// </summary>
        private void InitializeModetoSDK()
        {
            if (((App)Application.Current).squareMenuList.ToList().Exists(sqrMenuItem => sqrMenuItem.Key > 0))
            {
                setCurrentModetoSDK = new SetModetoSDK(() => { });
                return;
            }

            drawingCanvas.drawingCanvas.SetCurrentDefaultOperationalMode(ConverttoSDKMode(localSquareMenu.squareMenuControl.Mode));
            multitouchCanvas.Children.OfType<StickyNoteView>().ToList().ForEach(stickynoteView =>
            {
                stickynoteView.sdkCanvas.drawingCanvas.SetCurrentDefaultOperationalMode(ConverttoSDKMode(localSquareMenu.squareMenuControl.Mode));
            });
        }

        /// <summary>
        /// The page thumbnail is refreshed only when a note controller exists; the pan image is
        /// refreshed every time.
        /// </summary>
        public void drawingCanvas_UpdateSettingsChanged()
        {
            if (noteController != null)
            {
                UpdatePageThumbnail();
            }
            UpdatePanImage();
        }

        /// <summary>
        /// If anything in the LED call throws, the pen color falls back to white.
        /// </summary>
        private void SetLEDColorInFingerOrOther()
        {

            try
            {
                drawingCanvas.SetDefaultLEDColor(localSquareMenu.squareMenuControl.DeviceId, localSquareMenu.squaremenuProperties.PenAttributes.PenColor);
            }
            catch
            {
                drawingCanvas.SetPenColor(Colors.White);
            }
        }

        /// <summary>
        /// Only menus with keys above 0 are used, each setting the LED color for its own DeviceId.
        /// </summary>
        private void SetLEDColorInDrawWithTouchPen()
        {
            ((App)Application.Current).squareMenuList.Where(sqrMenuItem => sqrMenuItem.Key > 0).Select(sqrMenuItem => sqrMenuItem.Value).ToList()
                .ForEach(sqrMenu => { drawingCanvas.SetDefaultLEDColor(sqrMenu.squareMenuControl.DeviceId, sqrMenu.squaremenuProperties.PenAttributes.PenColor); });
        }

        /// <summary>
        /// In digitizer mode without finger mode the pen id is forced to 11. The size goes to the
        /// main canvas and to each sticky note.
        /// </summary>
        private void SetEraserAttributes(int penID, SquaremenuProperties sqrMenuProperties)
        {
            penID = (!drawingCanvas.GetIsFingerOrOther() && ((App)Application.Current).isDigitizerMode ? 11 : penID);
            drawingCanvas.SetEraserSize(sqrMenuProperties.EraserSize, penID);
            multitouchCanvas.Children.OfType<StickyNoteView>().ToList().ForEach(stickyNoteView => { stickyNoteView.SDKCanvasCtrl.SetEraserSize(sqrMenuProperties.EraserSize, penID); });
        }

        /// <summary>
        /// A negative DeviceId is ignored. Device 0 under the floating style, with no finger mode,
        /// no digitizer mode and no BigPad1 pen, only gets its mode set. Otherwise id becomes 11 in
        /// digitizer mode, and 1 whenever BigPad1 is connected, which overrides 11. Example:
        /// DeviceId 3 in digitizer mode gives 11, or 1 with BigPad1 connected.
        /// </summary>
        public void SetSquareMenuIndicatorSettings(Squaremenu sqrMenu)
        {
            int id = sqrMenu.squareMenuControl.DeviceId;
            if (0 > sqrMenu.squareMenuControl.DeviceId)
            {
                return;
            }

            if (!drawingCanvas.GetIsFingerOrOther() && MenuStyle.FloatingMenu == settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) && 0 == sqrMenu.squareMenuControl.DeviceId && !((App)Application.Current).isDigitizerMode && !IsBigPad1PenOn)
            {
                SetOperationalMode(sqrMenu.squareMenuControl.Mode, id);
                return;
            }

            if (!drawingCanvas.GetIsFingerOrOther() && ((App)Application.Current).isDigitizerMode)
            {
                id = 11;
            }
            id = (App.IsBigPad1Connected) ? 1 : id;
            // Pen mode copies color, thickness, type, translucency, smoothing and pressure
            // handling to the chosen id.
            if (sqrMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.PenMode)
            {
                SetOperationalMode(sqrMenu.squareMenuControl.Mode, id);
                drawingCanvas.SetPenColor(sqrMenu.squaremenuProperties.PenAttributes.PenColor, id);
                drawingCanvas.SetPenThickness(sqrMenu.squaremenuProperties.PenAttributes.PenThickness, id);
                drawingCanvas.SetPenType(sqrMenu.squaremenuProperties.PenAttributes.PenType.ToString(), id);
                drawingCanvas.SetIsTranslucent(sqrMenu.squaremenuProperties.PenAttributes.IsPenTranslucent, id);
                drawingCanvas.SetIsSmoothing(sqrMenu.squaremenuProperties.PenAttributes.IsPenSmoothing, id);
                drawingCanvas.SetIgnorePressure(sqrMenu.squaremenuProperties.PenAttributes.IgnorePressure, id);
            }
            else if (SquareMenu.SquareMenuMode.EraseMode == sqrMenu.squareMenuControl.Mode)
            {
                SetOperationalMode(sqrMenu.squareMenuControl.Mode, id);
                drawingCanvas.SetEraserSize(sqrMenu.squaremenuProperties.EraserSize, id);
                // This holds only when id is 11. The eraser size is then also set under the menu's
                // own DeviceId, so both ids carry it.
                if (1 < id && 11 == id)
                {
                    drawingCanvas.SetEraserSize(sqrMenu.squaremenuProperties.EraserSize, sqrMenu.squareMenuControl.DeviceId);
                }
            }
            else
            {
                SetOperationalMode(sqrMenu.squareMenuControl.Mode, id);
            }

            //Added to show menu settings in all opened windows using respected pens Date: 19-Jun-2019
            if (App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode)
            {
                // In Tokoroten mode every other open window receives the same settings through
                // SetSquareMenuSettingForOtherWindow.
                TokorotenMultipageController.tokorotenViews.ToList().ForEach(tokorotenWin =>
                {
                    if (!(tokorotenWin.Value).Equals(this))
                    {
                        SetSquareMenuSettingForOtherWindow(tokorotenWin.Value, sqrMenu);
                    }
                });
            }

            //Sticky Note this to UICanvas update reference
            UpdateStickyNote();
        }

        /// <summary>
        /// Applies the layout scale that DpiChangeProtector returns for the menu. A sender that is
        /// not a ContextMenu is ignored.
        /// </summary>
        private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            ContextMenu item = sender as ContextMenu;
            if (item == null) return;
            item.LayoutTransform = DpiChangeProtector.GetScale(item);
        }

        /// <summary>
        /// Mirrors the pen, eraser and mode settings onto another window's canvas. It has no
        /// BigPad1 or device-0 branch, and this window's finger mode decides whether id 11 is used.
        /// </summary>
        private void SetSquareMenuSettingForOtherWindow(MainWindow otherWindow, Squaremenu sqrmenu)
        {
            int id = sqrmenu.squareMenuControl.DeviceId;
            if (!drawingCanvas.GetIsFingerOrOther() && ((App)Application.Current).isDigitizerMode)
            {
                id = 11;
            }
            if (sqrmenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.PenMode)
            {
                otherWindow.SetOperationalMode(sqrmenu.squareMenuControl.Mode, id);
                otherWindow.drawingCanvas.SetPenColor(sqrmenu.squaremenuProperties.PenAttributes.PenColor, id);
                otherWindow.drawingCanvas.SetPenThickness(sqrmenu.squaremenuProperties.PenAttributes.PenThickness, id);
                otherWindow.drawingCanvas.SetPenType(sqrmenu.squaremenuProperties.PenAttributes.PenType.ToString(), id);
                otherWindow.drawingCanvas.SetIsTranslucent(sqrmenu.squaremenuProperties.PenAttributes.IsPenTranslucent, id);
                otherWindow.drawingCanvas.SetIsSmoothing(sqrmenu.squaremenuProperties.PenAttributes.IsPenSmoothing, id);
                otherWindow.drawingCanvas.SetIgnorePressure(sqrmenu.squaremenuProperties.PenAttributes.IgnorePressure, id);
            }
            else if (SquareMenu.SquareMenuMode.EraseMode == sqrmenu.squareMenuControl.Mode)
            {
                otherWindow.SetOperationalMode(sqrmenu.squareMenuControl.Mode, id);
                otherWindow.drawingCanvas.SetEraserSize(sqrmenu.squaremenuProperties.EraserSize, id);
            }
            else
            {
                otherWindow.SetOperationalMode(sqrmenu.squareMenuControl.Mode, id);
            }
        }

        /// <summary>
        /// Uses the mouse's square menu, creating one at (-100, -100) when none exists, and makes
        /// sure its Save submenu exists. openedfilePath is blanked during the save, with overwrite
        /// off and the file type taken from the sheet settings, and restored afterwards.
        /// </summary>
        public void PerformSavePageToImage()
        {
            Squaremenu squaremenu = null;
            squaremenu = RetrieveSquareMenu(((App)Application.Current).MOUSE_ID);
            if (squaremenu == null)
            {
                squaremenu = RetrieveSquareMenu(((App)Application.Current).MOUSE_ID, new Point(-100, -100), SquareMenu.DeviceType.Mouse, EventType.MouseDown, null, null);
            }
            IDictionary<Squaremenu.SubSquareMenu, SquareMenu.ISMSubmenuControl> squareMenuControlList = squaremenu.subMenuControlList;
            CreateSubmenuControl(squaremenu, Squaremenu.SubSquareMenu.Save);
            SaveSubmenuControl.SavePropertyEventArgs saveEvtargs = (squareMenuControlList[Squaremenu.SubSquareMenu.Save] as SaveSubmenuControl).savePropEventArgs;
            if (squaremenu != null)
            {
                string savOpenedPath = openedfilePath;
                openedfilePath = string.Empty;
                saveEvtargs.canOverwrite = false;
                saveEvtargs.FileType = App.DefaultSettings.PensoftAppSettings.SheetSettings.FileType;
                (squareMenuControlList[Squaremenu.SubSquareMenu.Save] as SaveSubmenuControl).Action(SaveSubmenuControl.SavePropertyEventArgs.ExchangeType.ALL, saveEvtargs.FileType, saveEvtargs.canOverwrite, isCustomFile);
                openedfilePath = savOpenedPath;
            }
        }

        /// <summary>
        /// Each PDF, matched case-insensitively, is replaced by the images makeImageFromPDF
        /// returns, but only while the license is valid; other files pass through in order.
        /// Example: ["a.png", "b.pdf"], with b giving two images, returns ["a.png", img1, img2].
        /// </summary>
        public List<string> convertPDFtoPNG(List<string> inputFiles)
        {
            List<string> newInputFiles = new List<string>();

            foreach (var file in inputFiles)
            {
                if (System.IO.Path.GetExtension(file).ToUpperInvariant() == ".PDF" && ((App)Application.Current).licenseContoller.GetIsLicenseValid())
                {
                    LaunchProgressBarForOpenAndMergeNote();
                    //MakeImageFromPdf
                    var tempImgList = noteController.makeImageFromPDF(file);
                    LibProgressWindow.LibProgressWindow.HideProgressWindow(true);
                    // A null image list shows an invalid-format message naming the file, and
                    // nothing is added for it.
                    if (tempImgList != null)
                    {
                        foreach (var imgFile in tempImgList)
                        {
                            newInputFiles.Add(imgFile);
                        }
                    }
                    else
                    {
                        Globals.ShowPensoftMessage(Properties.Resources.InvalidFileFormat + "\r\n" + file, MessageBoxButton.OK, MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow);
                    }
                    // The input PDF is deleted whether or not the conversion produced images.
                    Globals.DeleteFile(file);
                }
                else
                {
                    newInputFiles.Add(file);
                }
            }
            return newInputFiles;
        }

        /// <summary>
        /// Set as the window's Content; CheckBounds reads its render size through Content.
        /// </summary>
        internal System.Windows.Controls.Grid RootGrid;

        internal System.Windows.Controls.Grid SubGrid;

        internal System.Windows.Controls.Canvas sheetExpansionBtnCanvas;

        internal System.Windows.Controls.Image MwinTopBtn;

        internal System.Windows.Controls.Image MwinBottomBtn;

        internal System.Windows.Controls.Image MwinRightBtn;

        internal System.Windows.Controls.Image MwinLeftBtn;

        /// <summary>
        /// Hosts drawingCanvas and the StickyNoteView children that the eraser and SDK mode code
        /// loop over.
        /// </summary>
        internal MultiTouchCanvas multitouchCanvas;

        /// <summary>
        /// The main page canvas. Its inner drawingCanvas carries the long-press, settings and SDK
        /// mode calls.
        /// </summary>
        internal SDKCanvas drawingCanvas;

        internal DefaultIndicator defaultIndicator;

        /// <summary>
        /// Not created in InitializeComponent. Its mode, DeviceId and properties feed the LED, SDK
        /// mode and cursor code.
        /// </summary>
        public Squaremenu localSquareMenu;

        internal SHMagnifierCanvas MagnifierPanel;

        internal System.Windows.Shapes.Rectangle MagnifierRectangle;

        internal System.Windows.Media.VisualBrush MagnifierBrush;

        internal System.Windows.Media.ScaleTransform magnifierScale;

        internal PenSoft.UICanvas UICanvas;

        /// <summary>
        /// PanWindowControl instances get their own scaling and right-edge rules in CheckBounds.
        /// </summary>
        internal PanWindowControl panWindowCtrl;

        /// <summary>
        /// Its floating state, width and horizontal alignment set the side margins used in
        /// CheckBounds.
        /// </summary>
        internal ClassicMenuControl PSClassicMenuControl;

        internal System.Windows.Controls.Grid SubMenuGrid;

        internal PenSoft.ClassicMenuNavigationButton ClassicMenuNavigationButton;

        /// <summary>
        /// Its ActualHeight, or its secondRow height, is the bottom margin used by CheckBounds.
        /// </summary>
        internal NoteManagerControl PSNoteManager;

        internal ImportImages ImportImageNotifier;

        internal System.Windows.Controls.Canvas ProtecterCanvas;

        internal System.Windows.Controls.Canvas DummyPageCanvas;

        internal SheetNavigationControl sheetNavigationControl;

        internal QuitSaveDialog SaveExitControl;

        internal System.Windows.Controls.StackPanel zoomPanel;

        internal System.Windows.Controls.Button btnZoomOut;

        /// <summary>
        /// Range 5 to 50, starting at 10, which is 0.5x to 5x scale starting at 1x.
        /// </summary>
        internal System.Windows.Controls.Slider zoomSlider;

        internal System.Windows.Controls.Button btnZoomIn;

        /// <summary>
        /// Builds the window layout and wires its events. The drawing canvas fills the sub grid
        /// under the UI canvas; the note manager sits on the bottom edge, the sheet navigation
        /// above it, and the save-exit dialog, import notifier, protector and dummy page canvases
        /// stay hidden until the code shows them.
        /// </summary>
        public void InitializeComponent()
        {
            Title = PenSoft.Properties.Resources.ApplicationTitle;
            Loaded += new RoutedEventHandler(Window_Loaded);
            Activated += new EventHandler(Window_Activated_1);
            Deactivated += new EventHandler(Window_Deactivated_1);
            SizeChanged += new SizeChangedEventHandler(Window_SizeChanged_1);
            StateChanged += new EventHandler(Window_StateChanged);
            Closing += new System.ComponentModel.CancelEventHandler(Window_Closing);
            Closed += new EventHandler(Window_Closed);
            LocationChanged += new EventHandler(MainWindow_OnLocationChanged);
            PreviewMouseDown += new MouseButtonEventHandler(MainWindow_PrviewMouseDown);
            Touch.FrameReported += new TouchFrameEventHandler(Touch_FrameReported);

            RootGrid = new System.Windows.Controls.Grid();
            RootGrid.PreviewMouseDown += new MouseButtonEventHandler(RootGrid_PreviewMouseDown_1);
            RootGrid.PreviewTouchDown += new EventHandler<TouchEventArgs>(RootGrid_PreviewTouchDown_1);
            RootGrid.PreviewStylusDown += new StylusDownEventHandler(RootGrid_PreviewStylusDown_1);
            RootGrid.SizeChanged += new SizeChangedEventHandler(RootGrid_SizeChanged_1);
            Content = RootGrid;

            SubGrid = new System.Windows.Controls.Grid();
            SubGrid.ClipToBounds = true;
            SubGrid.SizeChanged += new SizeChangedEventHandler(SubGrid_SizeChanged);
            RootGrid.Children.Add(SubGrid);

            // The expansion buttons lie under the page canvas, beside the sheet; their names are
            // their tags (see MwSheetExpansionBtn_Loaded and UpdateMwSheetExpansionBtnPosition).
            sheetExpansionBtnCanvas = new System.Windows.Controls.Canvas();
            MwinTopBtn = CreateSheetExpansionButton("MwinTopBtn");
            MwinBottomBtn = CreateSheetExpansionButton("MwinBottomBtn");
            MwinRightBtn = CreateSheetExpansionButton("MwinRightBtn");
            MwinLeftBtn = CreateSheetExpansionButton("MwinLeftBtn");
            sheetExpansionBtnCanvas.Children.Add(MwinTopBtn);
            sheetExpansionBtnCanvas.Children.Add(MwinBottomBtn);
            sheetExpansionBtnCanvas.Children.Add(MwinRightBtn);
            sheetExpansionBtnCanvas.Children.Add(MwinLeftBtn);
            SubGrid.Children.Add(sheetExpansionBtnCanvas);

            multitouchCanvas = new MultiTouchCanvas();
            drawingCanvas = new SDKCanvas();
            drawingCanvas.Loaded += new RoutedEventHandler(DrawingCanvas_Loaded);
            drawingCanvas.SizeChanged += new SizeChangedEventHandler(drawingCanvas_SizeChanged);
            drawingCanvas.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DrawingCanvas_PreviewMouseDown);
            drawingCanvas.PreviewMouseMove += new MouseEventHandler(DrawingCanvas_PreviewMouseMove);
            drawingCanvas.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(DrawingCanvas_PreviewMouseUp);
            drawingCanvas.PreviewTouchDown += new EventHandler<TouchEventArgs>(drawingCanvas_PreviewTouchDown_1);
            drawingCanvas.PreviewTouchMove += new EventHandler<TouchEventArgs>(drawingCanvas_PreviewTouchMove_1);
            drawingCanvas.PreviewTouchUp += new EventHandler<TouchEventArgs>(drawingCanvas_PreviewTouchUp_1);
            drawingCanvas.PreviewStylusDown += new StylusDownEventHandler(drawingCanvas_PreviewStylusDown_1);
            drawingCanvas.PreviewStylusMove += new StylusEventHandler(drawingCanvas_PreviewStylusMove_1);
            drawingCanvas.PreviewStylusUp += new StylusEventHandler(drawingCanvas_PreviewStylusUp_1);
            drawingCanvas.MouseLeave += new MouseEventHandler(drawingCanvas_MouseLeave);
            drawingCanvas.StylusLeave += new StylusEventHandler(drawingCanvas_StylusLeave);
            drawingCanvas.StylusEnter += new StylusEventHandler(drawingCanvas_StylusEnter);
            ContextMenu canvasContextMenu = new ContextMenu();
            canvasContextMenu.Opened += new RoutedEventHandler(ContextMenu_Opened);
            canvasContextMenu.Closed += new RoutedEventHandler(ContextMenu_Closed);
            canvasContextMenu.Loaded += new RoutedEventHandler(ContextMenu_Loaded);
            MenuItem selectAllMenuItem = new MenuItem();
            selectAllMenuItem.Header = PenSoft.Properties.Resources.Select;
            selectAllMenuItem.Click += new RoutedEventHandler(SelectAllMenuClicked);
            canvasContextMenu.Items.Add(selectAllMenuItem);
            MenuItem pasteAllMenuItem = new MenuItem();
            pasteAllMenuItem.Header = PenSoft.Properties.Resources.Paste;
            pasteAllMenuItem.Click += new RoutedEventHandler(PasteAllMenuClicked);
            canvasContextMenu.Items.Add(pasteAllMenuItem);
            drawingCanvas.ContextMenu = canvasContextMenu;
            multitouchCanvas.Children.Add(drawingCanvas);
            SubGrid.Children.Add(multitouchCanvas);

            MagnifierPanel = new SHMagnifierCanvas();
            MagnifierPanel.Visibility = Visibility.Hidden;
            MagnifierPanel.HorizontalAlignment = HorizontalAlignment.Left;
            MagnifierPanel.VerticalAlignment = VerticalAlignment.Top;
            magnifierScale = new System.Windows.Media.ScaleTransform();
            // The lens shows the part of the page the code sets as Viewbox (in page units) once
            // the magnifier sets the page canvas as its visual.
            MagnifierBrush = new System.Windows.Media.VisualBrush();
            MagnifierBrush.ViewboxUnits = BrushMappingMode.Absolute;
            MagnifierBrush.Transform = magnifierScale;
            MagnifierRectangle = new System.Windows.Shapes.Rectangle();
            MagnifierRectangle.Width = 200;
            MagnifierRectangle.Height = 200;
            MagnifierRectangle.Stroke = Brushes.Gray;
            MagnifierRectangle.Fill = MagnifierBrush;
            MagnifierPanel.Children.Add(MagnifierRectangle);
            SubGrid.Children.Add(MagnifierPanel);

            UICanvas = new PenSoft.UICanvas();
            panWindowCtrl = new PanWindowControl();
            panWindowCtrl.PanDragstarted += new EventHandler<PanWindowControl.PanEventDragArgs>(PanControl_PanDragStarted);
            panWindowCtrl.PanDragDelta += new EventHandler<PanWindowControl.PanEventDragArgs>(PanControl_PanDragDelta);
            panWindowCtrl.PanDragComplete += new EventHandler<PanWindowControl.PanEventDragArgs>(PanControl_PanDragCompleted);
            panWindowCtrl.PanFit += new EventHandler<PanWindowControl.PanEventFitArgs>(PanControl_PanFit);
            panWindowCtrl.MouseLeave += new MouseEventHandler(PanControl_MouseLeave);
            panWindowCtrl.StylusLeave += new StylusEventHandler(PanControl_StylusLeave);
            UICanvas.Children.Add(panWindowCtrl);
            PSClassicMenuControl = new ClassicMenuControl();
            PSClassicMenuControl.Loaded += new RoutedEventHandler(PSClassicMenuControl_Loaded_1);
            UICanvas.Children.Add(PSClassicMenuControl);
            SubGrid.Children.Add(UICanvas);

            // Zoom slider with its zoom-out and zoom-in buttons: slider value / 10 is the scale.
            zoomPanel = new StackPanel();
            zoomPanel.Orientation = Orientation.Horizontal;
            zoomPanel.HorizontalAlignment = HorizontalAlignment.Right;
            zoomPanel.VerticalAlignment = VerticalAlignment.Top;
            zoomPanel.Visibility = Visibility.Collapsed;
            btnZoomOut = new Button();
            btnZoomOut.Content = "-";
            btnZoomOut.Tag = "ZoomOut";
            btnZoomOut.PreviewMouseUp += new MouseButtonEventHandler(btnZoomIn_PreviewMouseUp);
            zoomPanel.Children.Add(btnZoomOut);
            zoomSlider = new Slider();
            zoomSlider.Width = 150;
            zoomSlider.Minimum = 5;
            zoomSlider.Maximum = 50;
            zoomSlider.Value = 10;
            zoomSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(zoomSlider_ValueChanged);
            zoomSlider.PreviewMouseDown += new MouseButtonEventHandler(zoomSlider_PreviewMouseDown);
            zoomPanel.Children.Add(zoomSlider);
            btnZoomIn = new Button();
            btnZoomIn.Content = "+";
            btnZoomIn.Tag = "ZoomIn";
            btnZoomIn.PreviewMouseUp += new MouseButtonEventHandler(btnZoomIn_PreviewMouseUp);
            zoomPanel.Children.Add(btnZoomIn);
            SubGrid.Children.Add(zoomPanel);

            SubMenuGrid = new System.Windows.Controls.Grid();
            RootGrid.Children.Add(SubMenuGrid);

            ClassicMenuNavigationButton = new PenSoft.ClassicMenuNavigationButton();
            ClassicMenuNavigationButton.HorizontalAlignment = HorizontalAlignment.Left;
            ClassicMenuNavigationButton.VerticalAlignment = VerticalAlignment.Top;
            RootGrid.Children.Add(ClassicMenuNavigationButton);

            // The note manager and the sheet navigation stay above the protector canvas and any
            // band added to the root later (the wide board's bottom bar); the save-exit dialog
            // above them.
            PSNoteManager = new NoteManagerControl();
            PSNoteManager.VerticalAlignment = VerticalAlignment.Bottom;
            Panel.SetZIndex(PSNoteManager, 1);
            PSNoteManager.CopyPageClick += new EventHandler(PSNoteManager_CopyPageClick);
            RootGrid.Children.Add(PSNoteManager);

            ImportImageNotifier = new ImportImages();
            ImportImageNotifier.HorizontalAlignment = HorizontalAlignment.Right;
            ImportImageNotifier.VerticalAlignment = VerticalAlignment.Top;
            ImportImageNotifier.Visibility = Visibility.Hidden;
            RootGrid.Children.Add(ImportImageNotifier);

            // A transparent cover that takes the input while it is shown.
            ProtecterCanvas = new System.Windows.Controls.Canvas();
            ProtecterCanvas.Background = Brushes.Transparent;
            ProtecterCanvas.Visibility = Visibility.Hidden;
            RootGrid.Children.Add(ProtecterCanvas);

            DummyPageCanvas = new System.Windows.Controls.Canvas();
            DummyPageCanvas.Visibility = Visibility.Hidden;
            DummyPageCanvas.Loaded += new RoutedEventHandler(DummyPageCanvas_Loaded_1);
            DummyPageCanvas.Unloaded += new RoutedEventHandler(DummyPageCanvas_Unloaded_1);
            RootGrid.Children.Add(DummyPageCanvas);

            sheetNavigationControl = new SheetNavigationControl();
            sheetNavigationControl.HorizontalAlignment = HorizontalAlignment.Center;
            sheetNavigationControl.VerticalAlignment = VerticalAlignment.Bottom;
            sheetNavigationControl.Visibility = Visibility.Collapsed;
            Panel.SetZIndex(sheetNavigationControl, 1);
            RootGrid.Children.Add(sheetNavigationControl);

            SaveExitControl = new QuitSaveDialog();
            SaveExitControl.HorizontalAlignment = HorizontalAlignment.Center;
            SaveExitControl.VerticalAlignment = VerticalAlignment.Center;
            SaveExitControl.Visibility = Visibility.Hidden;
            Panel.SetZIndex(SaveExitControl, 2);
            SaveExitControl.SaveandExitClick += new EventHandler(SaveExitControl_SaveandExitClick);
            SaveExitControl.ExitWithoutSavingClick += new EventHandler(SaveExitControl_ExitWithoutSavingClick);
            SaveExitControl.CancelClick += new EventHandler(SaveExitControl_CancelClick);
            RootGrid.Children.Add(SaveExitControl);
        }

        /// <summary>
        /// Builds a 48x48 expansion image whose Name and Tag are both the given name. All four
        /// buttons share the same load and release handlers, so only the sender tells them apart.
        /// </summary>
        private System.Windows.Controls.Image CreateSheetExpansionButton(string name)
        {
            System.Windows.Controls.Image expansionButton = new System.Windows.Controls.Image();
            expansionButton.Name = name;
            expansionButton.Tag = name;
            expansionButton.Width = 48;
            expansionButton.Height = 48;
            // The shared icon is loaded from Globals.IconImageBasePath, which may be a relative or
            // an absolute path.
            expansionButton.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(Globals.IconImageBasePath + "Enlarge.png", UriKind.RelativeOrAbsolute));
            expansionButton.Loaded += new RoutedEventHandler(MwSheetExpansionBtn_Loaded);
            expansionButton.PreviewMouseUp += new MouseButtonEventHandler(MwinTopBtn_PreviewMouseUp);
            expansionButton.PreviewStylusUp += new StylusEventHandler(MwinTopBtn_PreviewStylusUp);
            expansionButton.PreviewTouchUp += new EventHandler<TouchEventArgs>(MwinTopBtn_PreviewTouchUp);
            return expansionButton;
        }
    }
}
