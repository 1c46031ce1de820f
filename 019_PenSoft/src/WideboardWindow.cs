/*
 * Runs a whiteboard window sized by the caller, often across several monitors, in which each board
 * is App.WIDEBOARDWIDTH wide and the note manager, sheet navigation, pan window, settings tab and
 * popups are moved onto whichever board holds the active menu. Construction opens the requested
 * note, a matching backup note or a fresh one, then wires canvas, menu and import events. A
 * per-frame Rendering handler reapplies which controls are visible and enabled, so those states
 * set elsewhere are overwritten on the next frame. Image imports can target a board through extra
 * notifiers whose Tag records the board number, read back when the import runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using PenSoft.UtilityClasses;
using System.Windows.Media.Imaging;
using System.IO;
using System.Runtime;
using System.Windows.Automation.Provider;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using System.Windows.Media;
using System.Runtime.InteropServices;
using Colors = System.Windows.Media.Colors;
using Brushes = System.Windows.Media.Brushes;
using Sharp.RenbeTix.ElnoVo;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Sharp.RenbeTix.SHPenData.Types;
using System.Xml.Linq;
using Application = System.Windows.Application;
using SquareMenu;

namespace PenSoft
{
    public class WideboardWindow : MainWindow
    {
        /// <summary>
        /// Size handed to the constructor; it sets the window size and serves as the working area,
        /// the default canvas size and the height used when checking the pan window's bounds.
        /// </summary>
        private Size wideboardSize;
        /// <summary>
        /// Shown on the drawing canvas while the sheet list is full screen and the canvas is
        /// disabled.
        /// </summary>
        private System.Windows.Media.SolidColorBrush disabledBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
        /// <summary>
        /// An alpha of 1 out of 255 is practically invisible but is still a non-null brush, so WPF
        /// hit-testing keeps reaching the enabled canvas, which a null background would not allow.
        /// </summary>
        private System.Windows.Media.SolidColorBrush enabledBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(1, 0, 0, 0));
        public UtilityClasses.LongPressManager longPressmanager;
        private FrameworkElement bottomBarBorder;
        /// <summary>
        /// Tag of the notifier that last reported an added image; 0 means none, and
        /// ImportImageFiles resets it to 0 after each import.
        /// </summary>
        private int selectedImageNotifierId;
        /// <summary>
        /// One notifier per monitor beyond the first, filled in the constructor; the main
        /// ImportImageNotifier is kept separately and is not in this list.
        /// </summary>
        private List<ImportImages> imageNotifiers = new List<ImportImages>();

        /// <summary>
        /// Order matters here: InitializeComponent must run before drawingCanvas and RootGrid are
        /// touched, and InitializeNoteManager may close the window, after which the remaining setup
        /// is skipped.
        /// </summary>
        public WideboardWindow(bool isTransparent, string fileName, FileTypes fileType, OpenTypes openType, Point location, SHPenNoteController inputnoteController, Size windowSize)
        {
            this.wideboardSize = windowSize;
            IsTransparent = isTransparent;
            InitializeComponent();
            drawingCanvas.SetCanvasTransparency(isTransparent);
            // Finger mode means the settings say not to use an active pen; the canvas is
            // initialised for that input style.
            bool isFinger = ((App)System.Windows.Application.Current).postApplySettings.TouchPenMode == UseActivePen.DonotUseActivePen;

            drawingCanvas.InitializeCanvas(isFinger);
            this.Loaded += WideBoardSingleSheetWindow_Loaded;
            bottomBarBorder = new BottomBarControl(windowSize.Width);
            bottomBarBorder.Width = wideboardSize.Width;
            // The bottom bar is 80 device-independent units high scaled by the DPI factor, e.g.
            // 120 at a Y factor of 1.5.
            bottomBarBorder.Height = 80 * ScalingFactorForDPI.Y;
            bottomBarBorder.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            RootGrid.Children.Add(bottomBarBorder);
            // If no monitor is present at the requested location, the window falls back to the
            // top-left corner of the desktop instead.
            if (Globals.CheckIfMonitorPresentAtLocation(location.X, location.Y) == false)
            {
                this.Left = 0;
                this.Top = 0;
            }
            else
            {
                this.Left = location.X;
                this.Top = location.Y;
            }
            App obj = (App)System.Windows.Application.Current;
            // Any failure to build the font from the resource string leaves the inherited font
            // family in place.
            try
            {
                this.FontFamily = new FontFamily(PenSoft.Properties.Resources.ResourceManager.GetString("MainFont"));
            }
            catch
            {

            }
            // Input-device switches are copied from the application object at construction time.
            IsBigPad2PenOn = obj.IsBigPad2PenOn;
            IsBigPad1PenOn = obj.IsBigPad1PenOn;
            IsDigitizerOn = obj.IsDigitizerOn;
            IsMouseOn = obj.IsMouseOn;
            IsDualTouchOn = obj.IsDualTouchOn;
            IsGestureOn = obj.IsGestureOn;
            drawingCanvas.SetDualTouch(obj.DualTouch);
            drawingCanvas.SetIsDualTouchOn(obj.IsDualTouchOn);
            drawingCanvas.SetIsMultitouchOn(obj.MultiTouch);
            this.fileName = fileName;
            PSClassicMenuControl.onClassicmenuSelectedEventHandler += PSClassicMenuControl_onClassicmenuSelectedEventHandler;
            PSClassicMenuControl.OnClassicMenuOrientationChange += PSClassicMenuControl_OnClassicMenuOrientationChange;
            // The per-frame handler is removed when the window closes, so the static Rendering
            // event stops calling into a closed window.
            CompositionTarget.Rendering += CompositionTarget_Rendering;
            this.Closed += (s, e) => CompositionTarget.Rendering -= CompositionTarget_Rendering;
            InitializeNoteManager(isTransparent, fileName, fileType, openType, inputnoteController);

            // InitializeNoteManager sets AbruptlyClosed when opening failed and it has already
            // closed the window; the Rendering subscription is then dropped and no further setup
            // happens.
            if (AbruptlyClosed)
            {
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
                return;
            }

            // AllowsTransparency only works with WindowStyle None, which is set below, and WPF
            // allows it to change only before the window is first shown, which the constructor
            // precedes.
            if (isTransparent)
            {
                hideSheetBackgroundColorPanel = true;
                AllowsTransparency = true;
                this.Background = new System.Windows.Media.SolidColorBrush(Colors.Transparent);
            }
            else
            {
                hideSheetBackgroundColorPanel = false;
                this.Background = new System.Windows.Media.SolidColorBrush(Colors.LightGray);
                // Only Swsx and Swso files put the file name in front of the title; image files
                // and an empty name use the application title.
                if (!string.IsNullOrEmpty(fileName))
                {
                    if (fileType == FileTypes.Swsx || fileType == FileTypes.Swso)
                    {
                        Title = System.IO.Path.GetFileNameWithoutExtension(fileName) + " - " + Title;
                    }
                    else
                    {
                        Title = PenSoft.Properties.Resources.ApplicationTitle;
                    }
                }
                else
                {
                    Title = PenSoft.Properties.Resources.ApplicationTitle;
                }
            }

            // Borderless, not maximised and without a resize border, so the window keeps exactly
            // the wideboard size set on the next lines.
            WindowStyle = System.Windows.WindowStyle.None;
            WindowState = System.Windows.WindowState.Normal;
            ResizeMode = System.Windows.ResizeMode.CanMinimize;
            this.Width = windowSize.Width;
            this.Height = windowSize.Height;

            // Stroke capture intervals are taken from the application object, and this window's
            // settings start from App.DefaultSettings.
            dynamicinterval = ((App)Application.Current).dynamicinterval;
            staticinterval = ((App)Application.Current).staticinterval;
            settingsForCurrentWindow = new SettingsManager(App.DefaultSettings);
            CommonInitializationForWideBoard();

            this.PreviewKeyDown += MainWindow_PreviewKeyDown;
            InitializeDrawingCanvasEvents();
            multitouchCanvas.OnScaleFactorChanged += multitouchCanvas_OnScaleFactorChanged;
            // The monitor count drives both the gesture factor and the number of extra import
            // notifiers created below.
            int screenCount = TokorotenUtilityClass.GetWideBoardMonitorsCount();
            InitializeGestureValues(screenCount);
            // The main notifier takes the highest board number; the loop gives the extra notifiers
            // screenCount - 1 down to 1, so with 3 screens the tags are 3, 2 and 1, and a lower
            // tag sits further left.
            ImportImageNotifier.Tag = screenCount;
            for (int i = 1; i < screenCount; i++)
            {
                ImportImages imgNotify = new ImportImages();
                imgNotify.Visibility = System.Windows.Visibility.Hidden;
                // Each notifier is placed near the right edge of its board, shifted left by i
                // board widths; e.g. width 5760, board width 1920 and a 40-wide notifier at scale
                // 1 give, for i = 1, a left margin of 5760 - (1920 + 45) = 3795.
                imgNotify.Margin = new Thickness(windowSize.Width - (App.WIDEBOARDWIDTH * i + (imgNotify.Width * Globals.GetCurrentScalingFactor().X + 5)), 5, 5, 0);
                imgNotify.OnImageAdded += new EventHandler<ImportImageEventArgs>(this.ImportImageNotifier_OnImageAdded);
                imgNotify.Tag = screenCount - i;
                this.imageNotifiers.Add(imgNotify);
                this.UICanvas.Children.Add(imgNotify);
            }

            InitiallizeAndRegisterPanWindowEvents();

            // Sheet expansion buttons follow the global gesture setting; the Loaded handler later
            // hides their canvas.
            this.EnableDisableGestureSheetexpansionButtons(Globals.ISSheetExpansionGestureOn());
            InitializeDrawingCanvasEvents();
            InitializeStickyNoteInterface();
            // Sticky notes are initialised and opened only after the note pages exist.
            OpenStickyNote();
            drawingCanvas.ClearPagePreview();
            this.drawingCanvas_UpdateSettingsChanged();
        }

        /// <summary>
        /// The gesture multiplier grows as a power of four with the monitor count: 1 screen gives
        /// 4, 2 give 16, 3 give 64. Nothing is set if the multitouch canvas is absent.
        /// </summary>
        private void InitializeGestureValues(int noOfScreens)
        {
            if (multitouchCanvas != null)
            {
                multitouchCanvas.MultiBoardFactor = (int)Math.Pow(4, noOfScreens);
            }
        }
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // The bottom bar shows while the menu is pinned or the note manager is visible, except
            // during a note manager animation; it hides when unpinned with the sheet list closed.
            // In any other combination, such as pinned while animating, it keeps its last
            // visibility.
            if ((App.IsPinned || this.PSNoteManager.Visibility == Visibility.Visible) && !this.PSNoteManager.IsAnimating)
            {
                this.bottomBarBorder.Visibility = Visibility.Visible;
            }
            else if (!App.IsPinned && !this.PSNoteManager.PageThumbnailsControl.IsSheetListOpen)
            {
                this.bottomBarBorder.Visibility = Visibility.Hidden;
            }

            // A full-screen sheet list locks drawing: the canvas is greyed and disabled, the menu
            // navigation button and all import notifiers become invisible and disabled, and the
            // protector canvas covers the window. This waits until the sheet list has finished
            // animating.
            if (this.PSNoteManager.PageThumbnailsControl.IsSheetListFullScreen && !this.PSNoteManager.PageThumbnailsControl.IsAnimating)
            {
                this.drawingCanvas.Background = disabledBackground;
                this.drawingCanvas.IsEnabled = false;

                this.ClassicMenuNavigationButton.IsEnabled = false;
                this.ClassicMenuNavigationButton.Opacity = 0;

                this.ProtecterCanvas.Visibility = System.Windows.Visibility.Visible;

                this.ImportImageNotifier.Opacity = 0;
                this.ImportImageNotifier.IsEnabled = false;

                foreach (ImportImages imgNotify in imageNotifiers)
                {
                    imgNotify.Opacity = 0;
                    imgNotify.IsEnabled = false;
                }
            }
            else
            {

                if (this.drawingCanvas != null)
                {
                    this.drawingCanvas.Background = enabledBackground;
                    this.drawingCanvas.IsEnabled = true;
                }

                this.ClassicMenuNavigationButton.IsEnabled = true;
                this.ClassicMenuNavigationButton.Opacity = 1;

                this.ProtecterCanvas.Visibility = System.Windows.Visibility.Hidden;
                // An open settings tab keeps the protector canvas up and the canvas disabled even
                // outside the full-screen sheet list, overriding the values just set.
                if (this.penSoftSettings != null && this.penSoftSettings.Visibility == System.Windows.Visibility.Visible)
                {
                    this.ProtecterCanvas.Visibility = System.Windows.Visibility.Visible;
                    this.drawingCanvas.IsEnabled = false;
                }

                this.ImportImageNotifier.Opacity = 1;
                this.ImportImageNotifier.IsEnabled = true;

                foreach (ImportImages imgNotify in imageNotifiers)
                {
                    imgNotify.Opacity = 1;
                    imgNotify.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// The remove-then-add pairs leave exactly one subscription for those handlers however
        /// often this runs; the base class then adds its own canvas handlers.
        /// </summary>
        private void InitializeDrawingCanvasEvents() {
            drawingCanvas.PreviewMouseDown -= WideboardDrawingCanvas_PreviewMouseDown;
            drawingCanvas.PreviewMouseDown += WideboardDrawingCanvas_PreviewMouseDown;
            
            // Dragging the classic menu, releasing its switching button or resizing its grid all
            // lead to the floating-menu recentring handlers below.
            this.PSClassicMenuControl.ClassicmenuThumb.DragCompleted += new DragCompletedEventHandler(ClassicmenuThumb_DragCompleted);
            PSClassicMenuControl.SwitchingBtn.PreviewStylusUp += new StylusEventHandler(SwitchingBtn_PreviewStylusUp);
            PSClassicMenuControl.SwitchingBtn.PreviewMouseUp += new MouseButtonEventHandler(SwitchingBtn_PreviewMouseUp);
            this.PSClassicMenuControl.ClassicmenurootGrid.SizeChanged += new SizeChangedEventHandler(ClassicmenurootGrid_SizeChanged);
            bottomBarBorder.PreviewStylusDown -= CommonControls_StylusDown;
            bottomBarBorder.PreviewStylusDown += CommonControls_StylusDown;
            bottomBarBorder.PreviewStylusUp -= CommonControls_StylusUp;
            bottomBarBorder.PreviewStylusUp += CommonControls_StylusUp;
            bottomBarBorder.PreviewMouseDown -= CommonControls_MouseDown;
            bottomBarBorder.PreviewMouseDown += CommonControls_MouseDown;
            bottomBarBorder.PreviewMouseUp -= CommonControls_MouseUp;
            bottomBarBorder.PreviewMouseUp += CommonControls_MouseUp;
            base.InitializeDrawingCanvasEvents();
        }

        /// <summary>
        /// Finds the horizontal centre of the floating classic menu in device pixels and moves the
        /// board-bound controls to the board containing it. If the centre lands past the window
        /// width the menu's left edge is used instead; e.g. X 1800 and a 200-wide grid give 1900,
        /// times 1.5 is 2850, and with a width of 2800 it falls back to 1800 × 1.5 = 2700.
        /// </summary>
        private void GetClassicMenuXAxisCenterPosition()
        {
            double LongPressX = App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition.X;
            LongPressX = LongPressX + (PSClassicMenuControl.ClassicmenurootGrid.ActualWidth / 2);
            LongPressX *= ScalingFactorForDPI.X;
            if (LongPressX > this.Width)
            {
                LongPressX = App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition.X * ScalingFactorForDPI.X;
            }
            SetNoteManager(LongPressX);
        }
        /// <summary>
        /// Does nothing outside WideBoard mode. Otherwise GetWindowLeftPosition turns the x
        /// coordinate into the left edge of the board beneath it, and the note manager, sheet
        /// navigation and pan window are all aligned to that edge, so they always share one board.
        /// </summary>
        public void SetNoteManager(double LongPressX)
        {
            if (App.AppMode.WideBoard == ((App)Application.Current).ApplicationMode)
            {
                double xpos = TokorotenUtilityClass.GetWindowLeftPosition(this.Width * ScalingFactorForDPI.X, LongPressX);
                this.PSNoteManager.Margin = new Thickness(xpos, 0, 0, 0);
                this.sheetNavigationControl.Margin = new Thickness(xpos, 0, 0, 0);
                this.SetPanWindowPosition(xpos);
            }
        }

        /// <summary>
        /// Keeps the saved pan window position if it lies on the board starting at leftSide;
        /// otherwise it is reset to the minimum offsets from that board's left edge. The result is
        /// written to both the tab's current settings and the application defaults so the two stay
        /// in step.
        /// </summary>
        public void SetPanWindowPosition(double leftSide)
        {
            Point panWindowPosition = MainTab.currentSettings.PensoftAppSettings.PanWindowCtrlPosition;

            // With leftSide 1920 and a board width of 1920, a saved X of 500 or 4000 is reset,
            // while 2500 is kept.
            if (panWindowPosition.X < leftSide || !this.IsPanWindowXValueExists(leftSide))
            {
                panWindowPosition.X = leftSide + Constants.PanWindowMinimumLeftPosition;
                panWindowPosition.Y = Constants.PanWindowMinimumTopPosition;
            }
            MainTab.currentSettings.PensoftAppSettings.PanWindowCtrlPosition = panWindowPosition;
            App.DefaultSettings.PensoftAppSettings.PanWindowCtrlPosition = panWindowPosition;
            this.panWindowCtrl.SetPanWindowPostion(panWindowPosition.X, panWindowPosition.Y);
        }
        /// <summary>
        /// True when the saved X lies between leftSide and leftSide + WIDEBOARDWIDTH, both ends
        /// included; the Y coordinate and the stored height play no part in the test.
        /// </summary>
        public bool IsPanWindowXValueExists(double leftSide)
        {
            Size wbSize = new Size(leftSide + App.WIDEBOARDWIDTH, this.wideboardSize.Height);
            Point panWindowLocation = MainTab.currentSettings.PensoftAppSettings.PanWindowCtrlPosition;
            if (leftSide <= panWindowLocation.X && panWindowLocation.X <= wbSize.Width)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This and the next three handlers recentre the board-bound controls only when the
        /// floating menu style is selected; other styles are ignored.
        /// </summary>
        private void ClassicmenurootGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (App.DefaultSettings.PensoftAppSettings.MenuStyle == MenuStyle.FloatingMenu)
            {
                GetClassicMenuXAxisCenterPosition();
            }
        }

        private void SwitchingBtn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (App.DefaultSettings.PensoftAppSettings.MenuStyle == MenuStyle.FloatingMenu)
            {
                GetClassicMenuXAxisCenterPosition();
            }
        }

        private void SwitchingBtn_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            if (App.DefaultSettings.PensoftAppSettings.MenuStyle == MenuStyle.FloatingMenu)
            {
                GetClassicMenuXAxisCenterPosition();
            }
        }

        private void ClassicmenuThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (App.DefaultSettings.PensoftAppSettings.MenuStyle == MenuStyle.FloatingMenu)
            {
                GetClassicMenuXAxisCenterPosition();
            }
        }

        /// <summary>
        /// A press on the canvas while the sheet list fills the screen puts the note manager into
        /// its hidden mode.
        /// </summary>
        private void WideboardDrawingCanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.PSNoteManager.PageThumbnailsControl.IsSheetListFullScreen)
            {
                this.PSNoteManager.HiddenMode();
            }
        }
        /// <summary>
        /// Runs after layout, so the menu grid's ActualWidth, read while moving the note manager,
        /// holds a measured value instead of 0.
        /// </summary>
        private void WideBoardSingleSheetWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.NoteManagerSettingForWideBoard();
            sheetExpansionBtnCanvas.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Fills pages from one of three sources in order: the named note file, a backup note
        /// matching the window type, or a new empty note. Image file types skip the first step and
        /// are imported onto the new note at the end. A failed open closes the window and sets
        /// AbruptlyClosed for the constructor to see.
        /// </summary>
        internal void InitializeNoteManager(bool isOverlay, string fileName, FileTypes fileType, OpenTypes openType, SHPenNoteController inputnoteController)
        {
            CreateBoardListControl();
            noteController = inputnoteController;

            // Png, Bmp, Jpeg and Tiff files are not notes, so they bypass the open step.
            if (fileType != FileTypes.Png && fileType != FileTypes.Bmp && fileType != FileTypes.Jpeg && fileType != FileTypes.Tiff)
            {
                try
                {
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // When a backup note is pending, the named file is not opened here and
                        // control falls through to the backup search.
                        if (!CheckForBackUpNote())
                        {
                            // The wrapper only tests whether a native handle exists, first of this
                            // window and then of the process main window; the progress window is
                            // shown only when one of them is non-zero, sized in device-independent
                            // units for all monitors.
                            System.Windows.Forms.IWin32Window win = new LibProgressWindow.WindowWrapper(new WindowInteropHelper(this).Handle);
                            if (win.Handle == IntPtr.Zero)
                            {
                                win = new LibProgressWindow.WindowWrapper(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
                            }

                            if (win.Handle != IntPtr.Zero)
                            {
                                LibProgressWindow.LibProgressWindow.ShowProgressWindow(TokorotenUtilityClass.GetWideBoardMonitorsCount(), wideboardSize.Width / ScalingFactorForDPI.X, wideboardSize.Height / ScalingFactorForDPI.Y);
                            }

                            pages = noteController.OpenNote(fileName, fileType, openType, new Size(768, 768), new Size(3840, 2160), FitTypes.FitSheet);
							
							// Page setup runs only if pages came back, but the file information is
							// recorded and the navigation shown either way, and the progress
							// window is hidden before returning.
							if (pages != null)
                            {
                                PageSetup();
                            }

                            SetOpenedFileInformation(fileName, fileType);
                            ShowNavigationControl();
                            LibProgressWindow.LibProgressWindow.HideProgressWindow(true);
                            return;
                        }
                    }
                }
                catch (SHPenException ex)
                {
                    // A database of unknown version gets the update-required message; every other
                    // note error is reported as an invalid format. The window then closes and a
                    // fresh empty Swsx board is created in its place.
                    LibProgressWindow.LibProgressWindow.HideProgressWindow(true);
                    LibSHSplashWindow.LibSHSplashWindow.HideSplashWindow();
                    if (ex.ErrorCode == SHPenException.Errors.DBVersionUnknown)
                    {
                        Globals.ShowPensoftMessage(Properties.Resources.UpdateRequired, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, ((App)System.Windows.Application.Current).ActiveWindow);
                    }
                    else
                    {
                        Globals.ShowPensoftMessage(PenSoft.Properties.Resources.InvalidFileFormat, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, ((App)System.Windows.Application.Current).ActiveWindow);
                    }
                    AbruptlyClosed = true;
                    Close();
                    CreateWhiteBoard(false, string.Empty, FileTypes.Swsx, OpenTypes.None);
                    return;
                }
                catch (Exception)
                {
                    // Any other failure closes the window without opening a replacement board.
                    LibProgressWindow.LibProgressWindow.HideProgressWindow(true);
                    LibSHSplashWindow.LibSHSplashWindow.HideSplashWindow();
                    Globals.ShowPensoftMessage(PenSoft.Properties.Resources.InvalidFileFormat, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, ((App)System.Windows.Application.Current).ActiveWindow);
                    AbruptlyClosed = true;
                    Close();
                    return;
                }
            }

            // A backup note is chosen by its default page background: white for a normal board,
            // transparent for an overlay. The first match wins.
            if (((App)System.Windows.Application.Current).isBackUpFile)
            {
                NoteId requiredNote = null;
                foreach (var backUpNote in ((App)System.Windows.Application.Current).BackUpNotes)
                {
                    PageData pageData = null;
                    pageData = noteController.GetDefaultPageData(backUpNote);
                    if (pageData != null)
                    {
                        if (pageData.Background.BackgroundType == BackgroundTypes.White && !isOverlay)
                        {
                            requiredNote = backUpNote;
                            break;
                        }
                        if (pageData.Background.BackgroundType == BackgroundTypes.Transparent && isOverlay)
                        {
                            // On Michigan2STB a transparent backup is not reopened; it is removed
                            // from the list instead and the search stops.
                            if (!Globals.IsMichigan2STB())
                            {
                                requiredNote = backUpNote;
                                break;
                            }
                            else
                            {
                                ((App)System.Windows.Application.Current).BackUpNotes.Remove(backUpNote);
                                // Breaking straight after the removal means the loop never goes on
                                // enumerating a collection it has just changed.
                                break;
                            }
                        }
                    }
                }
                if (requiredNote != null)
                {
                    // A failure while opening the backup is swallowed and the window falls through
                    // to creating a new note.
                    try
                    {
                        pages = noteController.OpenNote(requiredNote);
                        if (pages != null)
                        {
                            PageSetup();
                        }
                        // Once opened, the backup is removed from the list, and the backup flag is
                        // cleared when none remain, so this search is skipped from then on.
                        SetOpenedFileInformation(fileName, fileType);
                        if (requiredNote != null)
                        {
                            ((App)System.Windows.Application.Current).BackUpNotes.Remove(requiredNote);
                        }
                        ShowNavigationControl();
                        if (((App)System.Windows.Application.Current).BackUpNotes.Count == 0)
                        {
                            ((App)System.Windows.Application.Current).isBackUpFile = false;
                        }
                        return;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // New-note path: the canvas defaults to the whole window, but an overlay uses its
            // monitor's working area scaled by the DPI factor and is typed Swso; a normal board
            // gets a white background in the default colour and is typed Swsx.
            Size canvasSize = wideboardSize;
            BackgroundSetting background = new BackgroundSettingTransparent();
            if (isOverlay)
            {
                background = new BackgroundSettingTransparent();
                System.Windows.Forms.Screen monitor = Globals.GetMonitor(this.Left, this.Top, this);
                if (monitor != null)
                {
                    canvasSize = new Size(monitor.WorkingArea.Width * ScalingFactorForDPI.X, monitor.WorkingArea.Height * ScalingFactorForDPI.Y);
                }
                fileType = FileTypes.Swso;
            }
            else
            {
                fileType = FileTypes.Swsx;
                System.Windows.Media.Color color = App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground;
                background = new BackgroundSettingWhite(color);
            }
            // The page and all three note timestamps are taken from DateTime.UtcNow.Ticks at
            // creation.
            PageData pgData = new PageData(1, canvasSize, background, DateTime.UtcNow.Ticks);
            NoteData newNoteData = new NoteData(string.Empty, 1, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, fileType, string.Empty);
            // A default background image is applied only to opaque boards and only when its file
            // exists on disk.
            if (!string.IsNullOrEmpty(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage) && !IsTransparent && File.Exists(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage))
            {
                var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                using (var stream = File.OpenRead(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage))
                {
                    bitmap.BeginInit();
                    // OnLoad decodes the whole image during EndInit, so the stream can be closed
                    // when the using block ends; Freeze makes the bitmap read-only and usable from
                    // other threads.
                    bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmap.StreamSource = stream;
                    bitmap.EndInit();
                    bitmap.Freeze();
                    stream.Close();
                    stream.Dispose();
                }
                pgData.Background = new BackgroundSettingWhite(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground, 
                    App.DefaultSettings.PensoftAppSettings.SheetSettings.FileFitType, bitmap, FileTypes.Png);
            }
            noteController.CreateNote(newNoteData, pgData, 1);
            pages = noteController.GetSortedPages(SortTypes.Ascending);
            if (pages != null)
            {
                PageSetup();
            }
            
            // A file name reaching this point was either an image file or a note skipped because a
            // backup was pending; either way it is imported as an image onto the new note, with no
            // files listed for deletion.
            if (!string.IsNullOrEmpty(fileName))
            {
                List<string> deleteFileList = new List<string>();
                deleteFileList.Add(fileName);
            // The lower-cased extension picks the recorded file type; e.g. "Photo.JPG" becomes
            // Jpeg. Any other extension keeps the Swso or Swsx set above.
            string extension = System.IO.Path.GetExtension(fileName).ToLowerInvariant();
            switch (extension)
            {
                case ".png":
                    fileType = FileTypes.Png;
                    break;

                case ".jpeg":
                case ".jpg":
                    fileType = FileTypes.Jpeg;
                    break;

                case ".tiff":
                case ".tif":
                    fileType = FileTypes.Tiff;
                    break;

                case ".bmp":
                    fileType = FileTypes.Bmp;
                    break;
            }

                ImportImageFiles(deleteFileList, null, true);
                SetOpenedFileInformation(fileName, fileType);
            }
        }

        private void CommonInitializationForWideBoard()
        {
            DisableStylusFeedback();
            InitializeMagnifier();
            InitMaxWhiteBoards();
            windowNumber = Guid.NewGuid();
            InitializeCaptureDelayValue();
            CreatePensoftFolders();

            contextMenu = new ContextMenuControl();
            contextMenu.OnMenuItemSelection += contextMenu_OnMenuItemSelection;

            // The capture interval setting is in milliseconds; e.g. 500 becomes a half-second
            // TimeSpan.
            CaptureObjectTimeInterval = new TimeSpan(0, 0, 0, 0, App.DefaultSettings.PensoftAppSettings.CaptureInterval);
            drawingCanvas.setCaptureInterval(App.DefaultSettings.PensoftAppSettings.CaptureInterval);
            drawingCanvas.SetIsFingerOrOther(((App)System.Windows.Application.Current).postApplySettings.TouchPenMode == UseActivePen.DonotUseActivePen);
            // SubGrid binds against this window itself.
            SubGrid.DataContext = this;
        }

        /// <summary>
        /// Makes the note manager exactly one board wide and left-aligned, and stretches the sheet
        /// navigation from the window's left edge to the right edge of the note manager's board,
        /// converting the board width to device-independent units.
        /// </summary>
        private void NoteManagerSettingForWideBoard()
        {
            this.PSNoteManager.Width = App.WIDEBOARDWIDTH;
            this.PSNoteManager.HorizontalAlignment = HorizontalAlignment.Left;
            this.sheetNavigationControl.Width = PSNoteManager.Margin.Left + App.WIDEBOARDWIDTH / Globals.GetCurrentScalingFactor().X;

            this.sheetNavigationControl.HorizontalAlignment = HorizontalAlignment.Left;

            // Stores the square menu's current position in the defaults before the note manager is
            // moved.
            App.DefaultSettings.PensoftAppSettings.SquareMenuPosition = this.localSquareMenu.squareMenuControl.SquareMenuPosition;
            this.MoveNoteManagerToMenuLocation();
            this.HideNotemanagerControls();
        }

        /// <summary>
        /// Chooses the reference point from the active menu style: the square menu's X centre, or
        /// the floating classic menu's X plus half its width. A classic X of 0 or less leaves the
        /// reference at 0. The resulting board edge is scaled to device pixels before
        /// SetNoteManager.
        /// </summary>
        private void MoveNoteManagerToMenuLocation()
        {
            double SqrMenuXPosition = 0;
            if (0 < App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition.X)
            {
                SqrMenuXPosition = App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition.X + PSClassicMenuControl.ClassicmenurootGrid.ActualWidth / 2;
            }
            double xPos = (MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.getMenuStyle(true)) ? TokorotenUtilityClass.GetWindowLeftPosition(this.wideboardSize.Width, this.localSquareMenu.squareMenuControl.SquareXAxisCenter) : TokorotenUtilityClass.GetWindowLeftPosition(this.wideboardSize.Width, SqrMenuXPosition);
            xPos *= ScalingFactorForDPI.X;
            this.SetNoteManager(xPos);
        }

        /// <summary>
        /// Runs only once the settings tab exists, switching off the overlay, sheet size,
        /// last-state and board-count features through their Disable methods, then rebuilding the
        /// multitouch delegates.
        /// </summary>
        private void DisableMainTabSettingsForWideBoard()
        {
            if (this.penSoftSettings != null)
            {
                this.DisableOverlayFeature();
                this.DisableSheetSizeChangeFeature();
                this.DisableWhiteBoardLastState();
                this.DisableMaxNumberOfWhiteBoardsFeature();
                this.DisableDualGesture_OnSettingsChanged();
            }
        }

        /// <summary>
        /// Re-creates the multitouch canvas delegates; called both after the settings tab opens and
        /// after touch settings change.
        /// </summary>
        private void DisableDualGesture_OnSettingsChanged(ApplicationSettings penSoftAppSettings = null)
        {
            multitouchCanvas.InitializeDeligatesForMultiTouch();
        }

        /// <summary>
        /// Invoke is synchronous, and the empty action at ContextIdle runs only after queued work
        /// of higher priority, such as layout and rendering triggered by Restore, has been
        /// processed.
        /// </summary>
        public override void RestoreBack()
        {
            Restore();
            this.Dispatcher.Invoke(new Action(() =>
            {
            }), DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Centres the bookmark view on the note manager's board, scaling the view by the X factor
        /// on both axes; e.g. board width 1920, view width 400 at factor 1.5 and a margin of 1920
        /// give a left of (1920 - 600) / 2 + 1920 = 2580.
        /// </summary>
        public override void SetBookmrkWindowPosition(BookMark.View.BookMarkView bookMarkView)
        {
            Canvas.SetLeft(bookMarkView, ((App.WIDEBOARDWIDTH - (bookMarkView.Width * Globals.GetCurrentScalingFactor().X)) / 2) + this.PSNoteManager.Margin.Left);
            Canvas.SetTop(bookMarkView, ((App.WIDEBOARDHEIGHT - (bookMarkView.Height * Globals.GetCurrentScalingFactor().X)) / 2) + this.PSNoteManager.Margin.Top);
        }

        /// <summary>
        /// Returns a popup anchor on the current board: the centre of the board picked through an
        /// image notifier if one is pending, otherwise the note manager's board, or a top-left that
        /// centres subCtrl on that board.
        /// </summary>
        public override Point GetCurrentSheetCenterPoint(FrameworkElement subCtrl = null)
        {
            Point popUpLocation = new Point();
            if (subCtrl == null && this.selectedImageNotifierId > 0)
            {
                selectedImageNotifierId = this.selectedImageNotifierId != 0 ? this.selectedImageNotifierId : (int)(PSNoteManager.Margin.Left / App.WIDEBOARDWIDTH + 1);
                // Boards are numbered from 1 at the left, so with a width of 1920 board 2 is
                // offset 1920 and its centre is 1920 + 960 = 2880.
                int XAxisTranslationFactor = Math.Abs(App.WIDEBOARDWIDTH * (selectedImageNotifierId - 1));
                popUpLocation = new Point(XAxisTranslationFactor + App.WIDEBOARDWIDTH / 2, App.WIDEBOARDHEIGHT / 2);
            }
            else
            {
                // Without the note manager loaded, the board comes from the classic menu's
                // floating X, or 0 for the square menu; a docked classic menu uses the last board
                // when attached from the right and the first board otherwise.
                double reference = (MenuStyle.SquareMenu != App.DefaultSettings.PensoftAppSettings.getMenuStyle(true)) ? App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition.X : 0;

                int popupWindowX = System.Convert.ToInt32(TokorotenUtilityClass.GetWindowLeftPosition(wideboardSize.Width, reference));
                if (MenuStyle.SquareMenu != App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) && !this.PSClassicMenuControl.IsFloating())
                { 
                    popupWindowX = App.DefaultSettings.PensoftAppSettings.classicMenuOrientation == ClassicMenuControl.ClassicMenuOrientation.FromRight ? (int)(wideboardSize.Width - App.WIDEBOARDWIDTH) : 0;
                }

                // Once the note manager is loaded its margin is taken as the board edge and
                // overrides the estimates above.
                if (this.PSNoteManager.IsLoaded)
                {
                    popupWindowX = (int)PSNoteManager.Margin.Left;
                }

                // Integer casts drop fractions; e.g. a 300 by 200 control on a board at 0 with
                // width 1920 and height 1080 gets (810, 440).
                if (subCtrl != null)
                {
                    popUpLocation = new Point((int)(popupWindowX + App.WIDEBOARDWIDTH / 2 - subCtrl.ActualWidth / 2), (int)(App.WIDEBOARDHEIGHT / 2 - subCtrl.ActualHeight / 2));
                }
                else
                {
                    popUpLocation = new Point((int)(popupWindowX + App.WIDEBOARDWIDTH / 2), App.WIDEBOARDHEIGHT / 2);
                }
            }
            return popUpLocation;
        }

        /// <summary>
        /// Packs the note manager's left offset into Width and the board's width and height into X
        /// and Y, in that arrangement.
        /// </summary>
        public override System.Drawing.Rectangle GetChildWindowArea()
        {
            System.Drawing.Rectangle windowSize = new System.Drawing.Rectangle();
            windowSize.Width = (int)PSNoteManager.Margin.Left;
            windowSize.X = App.WIDEBOARDWIDTH;
            windowSize.Y = App.WIDEBOARDHEIGHT;
            return windowSize;
        }

        /// <summary>
        /// Records which board's notifier received the image before the base class starts the
        /// import, so the overridden ImportImageFiles can place it.
        /// </summary>
        public override void ImportImageNotifier_OnImageAdded(object sender, ImportImageEventArgs e)
        {
            this.selectedImageNotifierId = (int)((ImportImages)sender).Tag;
            base.ImportImageNotifier_OnImageAdded(sender, e);
        }

        /// <summary>
        /// With no notifier selected the base import runs with its default position. Otherwise
        /// Count - id maps a tag back into imageNotifiers: with 3 screens the list holds tags 2 and
        /// 1, so tag 2 gives index 0, tag 1 gives index 1, and the main notifier's tag 3 gives -1,
        /// which falls back to WIDEBOARDWIDTH × 2, the left edge of the last board.
        /// </summary>
        public override void ImportImageFiles(List<string> imageFiles, List<string> deleteFileList, bool isFormCommandLine = false, bool isImportLast = false, double leftside = 0)
        {
            if (this.selectedImageNotifierId == 0)
            {
                base.ImportImageFiles(imageFiles, deleteFileList, isFormCommandLine, isImportLast);
            }
            else
            {
                double notifierLeftMargin = (0 <= imageNotifiers.Count - this.selectedImageNotifierId) ? imageNotifiers[imageNotifiers.Count - this.selectedImageNotifierId].Margin.Left : (App.WIDEBOARDWIDTH * imageNotifiers.Count);
                base.ImportImageFiles(imageFiles, deleteFileList, isFormCommandLine, isImportLast, notifierLeftMargin);
            }

            // After every import the extra notifiers are hidden and the selection cleared, so the
            // next import starts unassigned; the main notifier's visibility is left as it is.
            foreach (ImportImages imgNotify in this.imageNotifiers)
            {
                imgNotify.Visibility = System.Windows.Visibility.Hidden;
            }

            this.selectedImageNotifierId = 0;
        }

        /// <summary>
        /// Reads an XML command file listing images and files to delete. If its first Images
        /// element has a timing attribute the images are imported at once; otherwise notifiers are
        /// shown on every board of this window and hidden in other windows, so the user picks where
        /// the images go.
        /// </summary>
        public override void HandleExternalAppCmdImportImageFiles(string xmlFilePath)
        {
            List<string> imageFiles = new List<string>();
            List<string> deleteFileList = new List<string>();
            string paste = string.Empty;
            FitTypes fitType = FitTypes.NONE;
            if (System.IO.File.Exists(xmlFilePath))
            {
                // The extension check is case-sensitive, so only a lower-case .xml is accepted.
                if (System.IO.Path.GetExtension(xmlFilePath) == ".xml")
                {
                    imageFiles = GetPaths(xmlFilePath, "Image", "path");
                    deleteFileList = GetPaths(xmlFilePath, "delete", "path");
                    GetPaths(xmlFilePath, "Images", "align");
                    List<string> pasteValue = GetPaths(xmlFilePath, "Images", "paste");
                    // Only the first paste value is used; with none, the paste type stays empty.
                    if (pasteValue.Count > 0)
                    {
                        paste = pasteValue[0];
                    }
                    else
                    {
                        paste = string.Empty;
                    }
                    // With the floating menu the notifier is kept clear of the classic menu by the
                    // menu's scaled width on the right.
                    if ((int)settingsForCurrentWindow.PensoftAppSettings.MenuStyle == (int)MenuStyle.FloatingMenu)
                    {
                        ImportImageNotifier.Margin = new Thickness(0, 5, PSClassicMenuControl.ActualWidth * Globals.GetCurrentScalingFactor().X, 0);
                    }
                    else
                    {
                        ImportImageNotifier.Margin = new Thickness(0, 5, 5, 0);
                    }
                    try
                    {
                        // The file is deleted once loaded, before the timing attribute is checked.
                        // If loading fails or there is no Images element, the exception is
                        // swallowed and the file stays in place; the notifier path below runs in
                        // every non-timed case.
                        var elements = XDocument.Load(xmlFilePath).Descendants("Images").ElementAt(0);
                        var attribute = elements.Attribute("timing");

                        System.IO.File.Delete(xmlFilePath);
                        if (attribute != null)
                        {
                            ImportImageFiles(imageFiles, deleteFileList);
                            ActivateWindow();
                            return;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Notifiers in other whiteboard and overlay windows are hidden, leaving only
                    // the active window offering the import.
                    foreach (MainWindow window in ((App)Application.Current).whiteBoardList.Values)
                    {
                        if (window != null && window != ((App)Application.Current).ActiveWindow)
                        {
                            window.ImportImageNotifier.Visibility = Visibility.Hidden;
                        }
                    }

                    foreach (MainWindow window in ((App)Application.Current).transparentBoardList.Values)
                    {
                        if (window != null && window != ((App)Application.Current).ActiveWindow)
                        {
                            window.ImportImageNotifier.Visibility = Visibility.Hidden;
                        }
                    }
                    // Notifiers appear only if at least one listed image actually exists; all of
                    // them share the same lists, and the fit type stays NONE.
                    bool flag = false;
                    foreach (string f in imageFiles)
                    {
                        if (System.IO.File.Exists(f))
                        {
                            flag = true;
                            break;
                        }
                    }

                    if (flag == true)
                    {
                        ImportImageNotifier.Visibility = Visibility.Visible;
                        ImportImageNotifier.importImage.ImageList = imageFiles;
                        ImportImageNotifier.importImage.DeleteFileList = deleteFileList;
                        ImportImageNotifier.importImage.fitType = fitType;
                        ImportImageNotifier.importImage.PasteType = paste;
                        foreach (ImportImages imgNotify in this.imageNotifiers)
                        {
                            imgNotify.Visibility = System.Windows.Visibility.Visible;
                            imgNotify.importImage.ImageList = imageFiles;
                            imgNotify.importImage.DeleteFileList = deleteFileList;
                            imgNotify.importImage.fitType = fitType;
                            imgNotify.importImage.PasteType = paste;
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// A type of -1 or Unknown becomes Swsx. The new window comes from WideboardController; if
        /// its opening failed it is returned unshown. Otherwise it takes the first free key from 0
        /// to 3 in whiteBoardList, or no key when all four are taken, and is shown borderless and
        /// activated.
        /// </summary>
        public override MainWindow CreateWhiteBoard(bool IsOverlay, string fileName, FileTypes fileType, OpenTypes openType, bool restoreState = false, bool isCustomFile = false)
        {
            if ((int)fileType == -1 || fileType == FileTypes.Unknown)
            {
                fileType = FileTypes.Swsx;
            }

            WideboardController wbController = new WideboardController();
            MainWindow newWindow = wbController.CreateWideBoardWindow(fileName, openType, fileType, 0);
            LibSHSplashWindow.LibSHSplashWindow.HideSplashWindow();
            if (!(newWindow.AbruptlyClosed))
            {
                newWindow.SetAllowTransparency(IsOverlay);
                for (int i = 0; i < 4; i++)
                {
                    if (!((App)Application.Current).whiteBoardList.ContainsKey(i))
                    {
                        ((App)Application.Current).whiteBoardList.Add(i, newWindow);
                        break;
                    }
                }
                newWindow.WindowStyle = System.Windows.WindowStyle.None;
                newWindow.WindowState = System.Windows.WindowState.Normal;
                newWindow.ResizeMode = System.Windows.ResizeMode.CanMinimize;
                newWindow.HideNotemanagerControls();
                newWindow.openedfilePath = fileName;
                newWindow.saveFileType = fileType;
                newWindow.isCustomFile = isCustomFile;
                newWindow.Show();
                newWindow.Activate();
            }

            return newWindow;
        }

        /// <summary>
        /// Empty overrides, so no base-class layout work runs for state changes or filtered
        /// messages in this window.
        /// </summary>
        protected override void UpdateLayoutForStateChange()
        { }

        protected override void UpdateLayoutForFilterMessage()
        { }

        /// <summary>
        /// WPF throws when an element already in a Children collection is added again, so the check
        /// makes repeated calls harmless.
        /// </summary>
        protected override void InsertSubmenuElement(FrameworkElement subMenuFrameworkElement)
        {
            if (!this.UICanvas.Children.Contains(subMenuFrameworkElement))
            {
                this.UICanvas.Children.Add(subMenuFrameworkElement);
            }
        }

        /// <summary>
        /// If the last active whiteboard is registered, the request is handed to it through
        /// fileToOpen, fileTypeToOpen, createNewWindow and isCustomFile and that window is closed;
        /// otherwise a new board is created directly. When this window has pages and unsaved edits
        /// the user must confirm first, and No leaves everything unchanged.
        /// </summary>
        public override void OpenFileInNewWindow(bool IsOverlay, string fileName, FileTypes fileType, OpenTypes openType, bool isCustomFile = false, bool isNoOverwrite = false)
        {
            MainWindow potentialMediator = null;
            MessageBoxResult result = System.Windows.MessageBoxResult.Yes;
            int pageCount = this.CheckIsEmptyPage().Count;
            TokorotenUtilityClass.GetSortedScreenLayout();

            if (((App)Application.Current).whiteBoardList.Values.Contains(((App)Application.Current).LastActiveWhiteBoardWindow))
            {
                potentialMediator = ((App)Application.Current).LastActiveWhiteBoardWindow;
            }

            if (potentialMediator == null)
            {
                CreateWhiteBoard(IsOverlay, fileName, fileType, openType, false, isCustomFile);
                return;
            }
            if (pageCount > 0)
            {
                if (noteController.IsEdited())
                {
                    ((App)Application.Current).ActiveWindow.ActivateWindow();
                    result = Globals.ShowPensoftMessage(PenSoft.Properties.Resources.ResourceManager.GetString("ConfirmCloseMultiBoard"), MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, ((App)Application.Current).ActiveWindow);
                }
            }
            if (result == System.Windows.MessageBoxResult.Yes)
            {
                potentialMediator.fileToOpen = fileName;
                potentialMediator.fileTypeToOpen = fileType;
                // Same normalisation as in CreateWhiteBoard: -1 or Unknown becomes Swsx.
                if (-1 == (int)potentialMediator.fileTypeToOpen || potentialMediator.fileTypeToOpen == FileTypes.Unknown)
                {
                    potentialMediator.fileTypeToOpen = FileTypes.Swsx;
                }

                potentialMediator.createNewWindow = true;
                potentialMediator.isCustomFile = isCustomFile;
                potentialMediator.Close();
            }
        }

        /// <summary>
        /// The working area is the whole wideboard window, not a single monitor.
        /// </summary>
        public override System.Windows.Size GetWorkingArea()
        {
            return wideboardSize;
        }

        /// <summary>
        /// The settings tab is created once, added hidden to RootGrid and given a single visibility
        /// handler; every call then lets the base show it and disables the wideboard-specific
        /// features again.
        /// </summary>
        public override void ShowPensoftSettings()
        {
            if (this.penSoftSettings == null)
            {
                this.penSoftSettings = new MainTab();
                this.RootGrid.Children.Add(this.penSoftSettings);
                this.penSoftSettings.OnSettingsChanged += penSoftSettings_OnSettingsChanged;
                this.penSoftSettings.Visibility = System.Windows.Visibility.Hidden;
                this.penSoftSettings.IsVisibleChanged -= penSoftSettings_IsVisibleChanged;
                this.penSoftSettings.IsVisibleChanged += penSoftSettings_IsVisibleChanged;
            }
            base.ShowPensoftSettings();
            DisableMainTabSettingsForWideBoard();
        }

        /// <summary>
        /// Places the settings tab on the note manager's board: 540 units in by default, or centred
        /// on 4K displays; e.g. a note manager 3840 wide at factor 2 gives 1920 - 800 = 1120. The
        /// protector canvas follows the tab's visibility.
        /// </summary>
        void penSoftSettings_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            int tabWidth = 800;
            int tabLeft = 540;
            penSoftSettings.HorizontalAlignment = HorizontalAlignment.Left;
            if (Globals.CheckIs4KResolution())
            {
                tabLeft = (int)((this.PSNoteManager.ActualWidth) / 2 - (int)(tabWidth * Globals.GetCurrentScalingFactor().X / 2));
            }
            this.penSoftSettings.Margin = new Thickness(PSNoteManager.Margin.Left + tabLeft, 0, 0, 0);
            if (this.penSoftSettings.Visibility == System.Windows.Visibility.Visible)
            {
                this.ProtecterCanvas.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.ProtecterCanvas.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Base handling runs first, then the multitouch delegates are rebuilt.
        /// </summary>
        public override void SettingChanged_DualTouch_OR_IsDualTouchOn_IsGestureOn_MultiTouch(ApplicationSettings newSettings)
        {
            base.SettingChanged_DualTouch_OR_IsDualTouchOn_IsGestureOn_MultiTouch(newSettings);
            DisableDualGesture_OnSettingsChanged(newSettings);
        }

        public override void StopTimerAndSetTemporaryStrokes(Squaremenu squareMenu, int Id)
        {
            inputdynamicRenderer.GetOutputControl(Id);
        }

        /// <summary>
        /// Stores the square menu location in the defaults after the base handler, whenever the
        /// long-press indicator appears.
        /// </summary>
        public override void squareMenuControl_OnLongPressIndicatorShown(object sender, SquareMenu.SHSquareMenuEventArgs e)
        {
            base.squareMenuControl_OnLongPressIndicatorShown(sender, e);
            App.DefaultSettings.PensoftAppSettings.SquareMenuPosition = (sender as SquareMenu.SquareMenuMainControl).GetSqurareMenuLocation;
        }

        /// <summary>
        /// Only when minimised windows are shown on the desktop: the restore window covers the area
        /// from the left edge to the right edge of the note manager's board and starts at the
        /// origin, and any previous handler is cleaned up first.
        /// </summary>
        public override void LaunchRestoreWindow()
        {
            if (App.DefaultSettings.PensoftAppSettings.ShowMinimizedWindowOnDesktop)
            {
                Rect completeArea = new Rect(wideboardSize);
                completeArea.Width = PSNoteManager.Margin.Left + App.WIDEBOARDWIDTH;
                posRestoreWindow = new Point(0, 0);
                CleanupRestoreWindow();
                restoreWinHdlr = new RestoreWindowHandler(completeArea, IsTransparent, posRestoreWindow, this);
                restoreWinHdlr.OnMinimizeEvent += restoreWinHdlr_OnMinimizeEvent;
            }
        }

        /// <summary>
        /// Handles only PositionChanged. The board edge under the menu's X centre is converted to
        /// device-independent units. With the BigPad2 pen on, the position is synced into both
        /// settings when any square menu with a positive key exists, and a long press recreates
        /// that device's output control. In square-menu style the location is stored, and a visible
        /// menu outside the note manager's board pulls the board-bound controls over to it.
        /// </summary>
        internal override void squareMenuControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.squareMenuControl_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "PositionChanged":
                    SquareMenu.SquareMenuMainControl smc = sender as SquareMenu.SquareMenuMainControl;
                    double xpos = TokorotenUtilityClass.GetWindowLeftPosition(wideboardSize.Width, smc.SquareXAxisCenter);
                    
                    xpos = xpos / Globals.GetCurrentScalingFactor().X;

                    if (this.IsBigPad2PenOn)
                    {
                        if (((App)Application.Current).squareMenuList.Keys.Where(p => p > 0).Count() >= 1)
                        {
                            App.DefaultSettings.PensoftAppSettings.SquareMenuPosition = MainTab.currentSettings.PensoftAppSettings.SquareMenuPosition = smc.SquareMenuPosition;
                        }

                        if (smc != null && smc.IsLongPress) 
                        {
                            Sharp.RenbeTix.ElnoVo.MisaZo.OutputControl outputControl = inputdynamicRenderer.GetOutputControl(smc.DeviceId);
                            if (outputControl != null) outputControl.Recreate(false);
                        }
                    }

                    if (MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.getMenuStyle(true))
                    {
                        App.DefaultSettings.PensoftAppSettings.SquareMenuPosition = smc.GetSqurareMenuLocation;
                        if (smc.Visibility == System.Windows.Visibility.Visible &&
                            (!PSNoteManager.IsSquaremenuXValueExists(smc.SquareXAxisCenter)))
                        {
                            this.SetNoteManager(xpos);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The style comparison is made before the base handler runs, against this window's current
        /// settings, and decides how UpdateMenuLocation repositions the menus.
        /// </summary>
        protected override void penSoftSettings_OnSettingsChanged(object sender, SettingsChangedEventArgs e)
        {
            bool isMenuChanged = false;

            if (settingsForCurrentWindow.PensoftAppSettings.MenuStyle != e.UpdatedSettings.PensoftAppSettings.MenuStyle)
            {
                isMenuChanged = true;
            }
            base.penSoftSettings_OnSettingsChanged(sender, e);
            UpdateMenuLocation(isMenuChanged);
        }

        /// <summary>
        /// A third of a board in from the note manager's left and a quarter of a board down; e.g.
        /// margin 1920, width 1920 and height 1080 give (2560, 270).
        /// </summary>
        public override System.Windows.Point PositionSubMenuCenter()
        {
            return new Point(PSNoteManager.Margin.Left + App.WIDEBOARDWIDTH / 3, App.WIDEBOARDHEIGHT / 4);
        }

        /// <summary>
        /// Realigns the active menu and the board-bound controls after a settings change.
        /// NoteManagerXPosition starts at the centre of the note manager's board, the value used
        /// when the menu style has just changed.
        /// </summary>
        private void UpdateMenuLocation(bool isMenuChanged)
        {
            double xPos = 0;
            double NoteManagerXPosition = this.PSNoteManager.Margin.Left + App.WIDEBOARDWIDTH / 2;
            switch (App.DefaultSettings.PensoftAppSettings.MenuStyle)
            {
                case MenuStyle.SquareMenu:
                    // With the BigPad2 pen on several square menus may exist; the default
                    // indicator, if shown, first pulls the note manager to its left position.
                    if (this.IsBigPad2PenOn)
                    {
                        if ((this.defaultIndicator != null && this.UICanvas.Children.Contains(this.defaultIndicator)))
                        {
                            this.SetNoteManager(Canvas.GetLeft(this.defaultIndicator));
                        }

                        int noOfSquareMenus = ((App)Application.Current).squareMenuList.Keys.Where(p => p > 0).Count();
                        double squaremenuPosition = App.DefaultSettings.PensoftAppSettings.SquareMenuPosition.X;

                        if (noOfSquareMenus >= 1)
                        {
                            // Looks for the menu whose inner canvas centre equals the stored X.
                            Squaremenu sqrmenu = ((App)Application.Current).squareMenuList.Values.
                                Where(p => Globals.IsDoubleValuesSame(
                                    p.squareMenuControl.SquareMenuPosition.X + ((p.squareMenuControl.GetinnerCanvas() as Canvas).ActualWidth / 2),
                                    squaremenuPosition)).FirstOrDefault();

                            xPos = TokorotenUtilityClass.GetWindowLeftPosition(this.ActualWidth,
                                squaremenuPosition);

                            // If the style did not change the stored X is kept; after a style
                            // change it moves to the centre of the current board, and a matched
                            // menu on another board is moved there.
                            if (!isMenuChanged)
                            {
                                NoteManagerXPosition = App.DefaultSettings.PensoftAppSettings.SquareMenuPosition.X;
                            }

                            App.DefaultSettings.PensoftAppSettings.SquareMenuPosition = new Point(NoteManagerXPosition, App.DefaultSettings.PensoftAppSettings.SquareMenuPosition.Y);

                            if (sqrmenu != null && !Globals.IsDoubleValuesSame(xPos, this.PSNoteManager.Margin.Left) && isMenuChanged)
                            {
                                Canvas aa = sqrmenu.squareMenuControl.GetinnerCanvas() as Canvas;
                                Canvas.SetLeft(aa, App.DefaultSettings.PensoftAppSettings.SquareMenuPosition.X);

                                Canvas aa1 = sqrmenu.squareMenuControl.GetinnerCanvas() as Canvas;
                                Canvas.SetTop(aa1, App.DefaultSettings.PensoftAppSettings.SquareMenuPosition.Y);
                            }
                            else if (sqrmenu == null && noOfSquareMenus > 0)
                            {
                                // With no exact match, the first square menu with a positive key
                                // decides where the note manager goes.
                                sqrmenu = ((App)Application.Current).squareMenuList.Where(p => p.Key > 0).FirstOrDefault().Value;
                                if (sqrmenu != null)
                                {
                                    this.SetNoteManager(sqrmenu.squareMenuControl.SquareMenuPosition.X);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With a single local square menu, if the stored X lies on a different
                        // board from the note manager, the menu's inner canvas is moved to the
                        // stored position and the note manager follows it.
                        xPos = TokorotenUtilityClass.GetWindowLeftPosition(this.ActualWidth, App.DefaultSettings.PensoftAppSettings.SquareMenuPosition.X);
                        NoteManagerXPosition = App.DefaultSettings.PensoftAppSettings.SquareMenuPosition.X;

                        if (!Globals.IsDoubleValuesSame(xPos, this.PSNoteManager.Margin.Left))
                        {
                            App.DefaultSettings.PensoftAppSettings.SquareMenuPosition = new Point(NoteManagerXPosition, App.DefaultSettings.PensoftAppSettings.SquareMenuPosition.Y);

                            Canvas aa = this.localSquareMenu.squareMenuControl.GetinnerCanvas() as Canvas;
                            Canvas.SetLeft(aa, App.DefaultSettings.PensoftAppSettings.SquareMenuPosition.X);

                            Canvas aa1 = this.localSquareMenu.squareMenuControl.GetinnerCanvas() as Canvas;
                            Canvas.SetTop(aa1, App.DefaultSettings.PensoftAppSettings.SquareMenuPosition.Y);

                            MoveNoteManagerToMenuLocation();
                        }
                    }
                    break;

                case MenuStyle.FloatingMenu:
                    // The grid is repositioned only if its stored X lies on another board and the
                    // stored Y's text parses as an integer, e.g. 120 does but 120.5 does not; the
                    // board-bound controls are recentred on the menu either way.
                    xPos = TokorotenUtilityClass.GetWindowLeftPosition(this.ActualWidth, App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition.X);
                    string point = App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition.Y.ToString();
                    int y = 0;
                    if (!Globals.IsDoubleValuesSame(xPos, this.PSNoteManager.Margin.Left) && (int.TryParse(point, out y)))
                    {
                        Canvas.SetLeft(this.PSClassicMenuControl.ClassicmenurootGrid, NoteManagerXPosition);
                        Canvas.SetTop(this.PSClassicMenuControl.ClassicmenurootGrid, App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition.Y);
                        Canvas.SetLeft(this.PSClassicMenuControl.ClassicmenurootGrid, App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition.X);
                    }
                    GetClassicMenuXAxisCenterPosition();
                    break;
            }
        }

        /// <summary>
        /// Builds the capture command line for the current board: its left edge, the window top,
        /// the board width and height without decimals, and the handle returned by
        /// Globals.GetWindowHandle.
        /// </summary>
        public override string GetScreenCaptureArguments()
        {
            var wideboardWindowHandle = Globals.GetWindowHandle("SHPenSoftware", "SHWndMessageReceiver");
            return string.Format("-WB -displayX {0} -displayY {1} -width {2} -height {3} -windowId {4}",
                PSNoteManager.Margin.Left.ToString("F0"),
                Window.GetWindow(this).Top.ToString("F0"),
                App.WIDEBOARDWIDTH.ToString("F0"),
                App.WIDEBOARDHEIGHT.ToString("F0"), wideboardWindowHandle);
        }

        /// <summary>
        /// After the base handler, moves the board-bound controls to the board under the floating
        /// classic menu's centre.
        /// </summary>
        public override void longPressmanager_OnLongPressUIElementShown(object sender, EventArgs e)
        {
            base.longPressmanager_OnLongPressUIElementShown(sender, e);

            double LongPressX = App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition.X;
            LongPressX = LongPressX + (PSClassicMenuControl.ClassicmenurootGrid.ActualWidth / 2);
            // Unlike GetClassicMenuXAxisCenterPosition, there is no clamp to the window width
            // here; the stored floating position keeps its left edge.
            LongPressX *= ScalingFactorForDPI.X;

            this.SetNoteManager(LongPressX);
        }

        /// <summary>
        /// Shows the progress window across all monitors with the wideboard size converted to
        /// device-independent units; e.g. 5760 by 1080 at factor 1.5 gives 3840 by 720.
        /// </summary>
        protected override void LaunchProgressBarForOpenAndMergeNote()
        {
            LibProgressWindow.LibProgressWindow.ShowProgressWindow(TokorotenUtilityClass.GetWideBoardMonitorsCount(), wideboardSize.Width / ScalingFactorForDPI.X, wideboardSize.Height / ScalingFactorForDPI.Y);
        }
    }
}
