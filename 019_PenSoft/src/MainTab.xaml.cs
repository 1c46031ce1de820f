/*
 * Handles the settings tab's tool buttons and settings actions. Each tool (three pens, eraser,
 * selection, font, shape, sticky note) opens one reusable submenu control hosted in canInner, and
 * CloseAllPopUps runs first so only that submenu stays open. Pen, eraser and selection submenus
 * raise change events whose handlers repaint the matching button icon and then detach themselves;
 * each Load call attaches them again. Mail and address-book settings run in an external executable
 * with a command line built from the window handle, monitor, scale and data path. The tab stays
 * disabled until that process exits, then the license is checked again and a change can trigger
 * RestartLicenseModule, which saves state in a fixed order and restarts the app.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SquareMenu;
using System.Diagnostics.Tracing;
using System.Xml.Schema;
using System.Windows.Markup;
using System.Windows.Interop;
using System.Windows.Media.Media3D;
using System.Windows.Controls.Primitives;
using LibDCOSetting;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Xml.Linq;
using LibProgressWindow;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using System.Management;
using PenSoft.SubmenuControls;

namespace PenSoft
{
    /// <summary>
    /// MainTab.xaml の相互作用ロジック
    /// </summary>
    public partial class MainTab : UserControl
    {
        /// <summary>
        /// Only one PenDefaultSettingsSubmenuControl lives in canInner, shared by all three pen
        /// buttons. It is created on first use; later calls find it and retarget it through
        /// PenIndex, so its values and change events belong to the pen just chosen.
        /// </summary>
        private void LoadPen1(Point poinToLoad)
        {
            CloseAllPopUps();
            if (canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().Count() == 0)
            {
                penDefaultControl = new PenDefaultSettingsSubmenuControl(PenIndexList.Pen1);
                canInner.Children.Add(penDefaultControl);
                 // Here a new control is added to canInner before its values are initialized,
                 // while the reuse branch sets PenIndex first. Either way the loaded values match
                 // Pen1.
                 penDefaultControl.InitPenPropertyValues(PenIndexList.Pen1);
                // The handler is removed before it is added, so it ends up attached exactly once.
                // It can still be attached from an earlier opening where no change fired, because
                // it only detaches itself after a change.
                penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                // Every submenu in this tab is loaded with the same pair of size arguments, 85 and
                // 85.
                penDefaultControl.LoadSubmenu(poinToLoad, 85, 85);
            }
            else
            {
                penDefaultControl = canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().First();
                // The reused control may still hold another pen's index; switching it to Pen1
                // makes the change handler repaint btnPen1Image.
                penDefaultControl.PenIndex = PenIndexList.Pen1;
                penDefaultControl.InitPenPropertyValues(PenIndexList.Pen1);
                penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                penDefaultControl.LoadSubmenu(poinToLoad, 85, 85);
            }
        }


        /// <summary>
        /// Same flow as LoadPen1, but the shared control is created for or retargeted to Pen2.
        /// </summary>
        private void LoadPen2(Point poinToLoad)
        {
            CloseAllPopUps();
            if (canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().Count() == 0)
            {
                penDefaultControl = new PenDefaultSettingsSubmenuControl(PenIndexList.Pen2);
                canInner.Children.Add(penDefaultControl);
                penDefaultControl.InitPenPropertyValues(PenIndexList.Pen2);                
                penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                penDefaultControl.LoadSubmenu(poinToLoad, 85, 85);
            }
            else
            {
                penDefaultControl = canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().First();
                penDefaultControl.PenIndex = PenIndexList.Pen2;
                penDefaultControl.InitPenPropertyValues(PenIndexList.Pen2);
                penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                penDefaultControl.LoadSubmenu(poinToLoad, 85, 85);
            }
        }


        /// <summary>
        /// Same flow as LoadPen1, but the shared control is created for or retargeted to Pen3.
        /// </summary>
        private void LoadPen3(Point poinToLoad)
        {
            CloseAllPopUps();
            if (canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().Count() == 0)
            {
                penDefaultControl = new PenDefaultSettingsSubmenuControl(PenIndexList.Pen3);
                canInner.Children.Add(penDefaultControl);
                penDefaultControl.InitPenPropertyValues(PenIndexList.Pen3);
                penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                penDefaultControl.LoadSubmenu(poinToLoad, 85, 85);
            }
            else
            {
                penDefaultControl = canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().First();
                penDefaultControl.PenIndex = PenIndexList.Pen3;
                penDefaultControl.InitPenPropertyValues(PenIndexList.Pen3);
                penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                penDefaultControl.LoadSubmenu(poinToLoad, 85, 85);
            }
        }

        /// <summary>
        /// The mouse, stylus and touch overloads all anchor the eraser submenu at the point
        /// computed from the pressed button. Marking the preview event handled stops it from
        /// routing any further.
        /// </summary>
        private void Eraser_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            LoadEraser(GetLocationToDispalySubmenu(sender));
            e.Handled = true;
        }

        private void Eraser_PreviewMouseUp(object sender, StylusEventArgs e)
        {
            LoadEraser(GetLocationToDispalySubmenu(sender));
            e.Handled = true;
        }

        private void Eraser_PreviewMouseUp(object sender, TouchEventArgs e)
        {
            LoadEraser(GetLocationToDispalySubmenu(sender));
            e.Handled = true;
        }

        /// <summary>
        /// Follows the pen loader's find-or-create pattern. Unlike the pen loader, a new eraser
        /// control has its values initialized before it is added to canInner.
        /// </summary>
        private void LoadEraser(Point poinToLoad)
        {
            CloseAllPopUps();
            if (canInner.Children.OfType<EraserDefaultSettingsSubmenuControl>().Count() == 0)
            {
                eraserDefaultControl = new EraserDefaultSettingsSubmenuControl();
                eraserDefaultControl.InitEraserPropertyValue();
                canInner.Children.Add(eraserDefaultControl);
                eraserDefaultControl.OnEraserSizeChanged -= EraserPropertySubMenu_EraserSizeChanged;
                eraserDefaultControl.OnEraserSizeChanged += EraserPropertySubMenu_EraserSizeChanged;
                eraserDefaultControl.LoadSubmenu(poinToLoad, 85, 85);
            }
            else
            {
                eraserDefaultControl = canInner.Children.OfType<EraserDefaultSettingsSubmenuControl>().First();
                eraserDefaultControl.InitEraserPropertyValue();
                eraserDefaultControl.OnEraserSizeChanged -= EraserPropertySubMenu_EraserSizeChanged;
                eraserDefaultControl.OnEraserSizeChanged += EraserPropertySubMenu_EraserSizeChanged;
                eraserDefaultControl.LoadSubmenu(poinToLoad, 85, 85);
            }
        }

        /// <summary>
        /// Update the pen icons after updating pen property submenu changes.
        /// </summary>
        /// <param name="sender">submenu control</param>
        void PenSubmenuControl_OnPenPropertyAttributeChanged(object sender)
        {
            // A direct cast throws when the sender has another type and yields null only for a
            // null sender, so the guard covers just that case.
            var s = (PenDefaultSettingsSubmenuControl)sender;
            if (s == null) return;

            //Update the Ink Attributes.                     
            switch (s.PenIndex)
            {
                // PenIndex chooses which button to repaint. For example, after LoadPen2 retargets
                // the shared control, a change updates btnPen2Image only. The icon is built from
                // the control's current pen settings.
                case PenIndexList.Pen1:
                    btnPen1Image.Source = Globals.GetPenIconImage(new PenSubmenuControlAttributes(s.GetPenSettings()));
                    break;
                case PenIndexList.Pen2:
                    btnPen2Image.Source = Globals.GetPenIconImage(new PenSubmenuControlAttributes(s.GetPenSettings()));
                    break;
                case PenIndexList.Pen3:
                    btnPen3Image.Source = Globals.GetPenIconImage(new PenSubmenuControlAttributes(s.GetPenSettings()));
                    break;
                default:
                    break;
            }
            // The handler detaches itself, so it reacts to one change per subscription; the next
            // LoadPen call attaches it again.
            s.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
        }

        /// <summary>
        /// Update the eraser icons after updating eraser property submenu changes.
        /// </summary>    
        /// <param name="sender">submenu control</param>
        void EraserPropertySubMenu_EraserSizeChanged(object sender)
        {
            // The eraser icon depends only on the size the submenu reports.
            var s = (EraserDefaultSettingsSubmenuControl)sender;
            if (s == null) return;
            //Update the Eraser Icon.
            btnEraserImage.Source = Globals.GetEraserIconImage(s.GetEraserSize());
            // Detaches after one update, like the pen handler; LoadEraser attaches it again on the
            // next opening.
            s.OnEraserSizeChanged -= EraserPropertySubMenu_EraserSizeChanged;
        }

        /// <summary>
        /// The selection handlers for mouse, stylus and touch share one path and mark the event
        /// handled.
        /// </summary>
        private void Select_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            LoadSelection(GetLocationToDispalySubmenu(sender));
            e.Handled = true;
        }

        private void Select_PreviewMouseUp(object sender, StylusEventArgs e)
        {
            LoadSelection(GetLocationToDispalySubmenu(sender));
            e.Handled = true;
        }

        private void Select_PreviewMouseUp(object sender, TouchEventArgs e)
        {
            LoadSelection(GetLocationToDispalySubmenu(sender));
            e.Handled = true;
        }

        /// <summary>
        /// Opens the selection submenu 85 units above the computed point. For example, a point of
        /// (300, 200) loads it at (300, 115). The event is attached before a new control is added.
        /// </summary>
        private void LoadSelection(Point poinToLoad)
        {
            CloseAllPopUps();
            if (canInner.Children.OfType<SelectionDefaultSettingsSubmenuControl>().Count() == 0)
            {
                selectionDefaultControl = new SelectionDefaultSettingsSubmenuControl();
                selectionDefaultControl.OnSelectPropertyChanged -= selectionDefaultControl_OnSelectPropertyChanged;
                selectionDefaultControl.OnSelectPropertyChanged += selectionDefaultControl_OnSelectPropertyChanged;
                canInner.Children.Add(selectionDefaultControl);
                selectionDefaultControl.LoadSubmenu(new Point(poinToLoad.X, poinToLoad.Y - 85), 85, 85);
            }
            else
            {
                selectionDefaultControl = canInner.Children.OfType<SelectionDefaultSettingsSubmenuControl>().First();
                selectionDefaultControl.OnSelectPropertyChanged -= selectionDefaultControl_OnSelectPropertyChanged;
                selectionDefaultControl.OnSelectPropertyChanged += selectionDefaultControl_OnSelectPropertyChanged;
                selectionDefaultControl.LoadSubmenu(new Point(poinToLoad.X, poinToLoad.Y - 85), 85, 85);
            }
        }

        void selectionDefaultControl_OnSelectPropertyChanged(object sender)
        {
            // The icon is rebuilt from the stored SelectType setting rather than from the sender,
            // then the handler detaches itself.
            btnSelectImage.Source = Globals.GetSelectionIconImage(currentSettings.PensoftAppSettings.SelectType);//refresh the control icon.
            (sender as SelectionDefaultSettingsSubmenuControl).OnSelectPropertyChanged -= selectionDefaultControl_OnSelectPropertyChanged;
        }

        /// <summary>
        /// The font submenu wires no change event. Its values are initialized again on every
        /// opening, so stale edits are replaced by the current settings.
        /// </summary>
        private void LoadFont(Point poinToLoad)
        {
            CloseAllPopUps();
            if (canInner.Children.OfType<FontDefaultSettingsSubmenuControl>().Count() == 0)
            {
                fontDefaultControl = new FontDefaultSettingsSubmenuControl();
                canInner.Children.Add(fontDefaultControl);
                fontDefaultControl.InitFontPropertyValues();
                fontDefaultControl.LoadSubmenu(poinToLoad, 85, 85);
            }
            else
            {
                fontDefaultControl = canInner.Children.OfType<FontDefaultSettingsSubmenuControl>().First();
                fontDefaultControl.InitFontPropertyValues();
                fontDefaultControl.LoadSubmenu(poinToLoad, 85, 85);
            }
        }

        /// <summary>
        /// The text button handlers keep only the X of the computed point and fix Y at 15. They do
        /// not mark the event handled, unlike the eraser, selection and sticky-note handlers.
        /// </summary>
        private void btnText_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            LoadFont(new Point(GetLocationToDispalySubmenu(sender).X, 15));
        }

        private void btnText_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            LoadFont(new Point(GetLocationToDispalySubmenu(sender).X, 15));
        }

        private void btnText_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            LoadFont(new Point(GetLocationToDispalySubmenu(sender).X, 15));
        }

        /// <summary>
        /// The shape button handlers follow the same pattern as the text handlers: X from the
        /// button, Y fixed at 15, event not marked handled.
        /// </summary>
        private void btnShape_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            LoadShapeSelection(new Point(GetLocationToDispalySubmenu(sender).X, 15));
        }

        private void btnShape_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            LoadShapeSelection(new Point(GetLocationToDispalySubmenu(sender).X, 15));
        }

        private void btnShape_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            LoadShapeSelection(new Point(GetLocationToDispalySubmenu(sender).X, 15));
        }

        /// <summary>
        /// Only the X of the given point is used; LoadSubmenu always receives Y = -5.
        /// </summary>
        private void LoadShapeSelection(Point poinToLoad)
        {
            CloseAllPopUps();
            if (canInner.Children.OfType<ShapeDefaultSettingsSubmenuControl>().Count() == 0)
            {
                shapeDefaultControl = new ShapeDefaultSettingsSubmenuControl();
                canInner.Children.Add(shapeDefaultControl);
                shapeDefaultControl.LoadSubmenu(new Point(poinToLoad.X, -5), 85, 85);

            }
            else
            {
                shapeDefaultControl = canInner.Children.OfType<ShapeDefaultSettingsSubmenuControl>().First();
                shapeDefaultControl.LoadSubmenu(new Point(poinToLoad.X, -5), 85, 85);
            }
        }

        private void btnStickyNote_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            LoadStickyNote(GetLocationToDispalySubmenu(sender));
            e.Handled = true;
        }

        private void btnStickyNote_PreviewMouseUp(object sender, StylusEventArgs e)
        {
            LoadStickyNote(GetLocationToDispalySubmenu(sender));
            e.Handled = true;
        }

        private void btnStickyNote_PreviewMouseUp(object sender, TouchEventArgs e)
        {
            LoadStickyNote(GetLocationToDispalySubmenu(sender));
            e.Handled = true;
        }
        /// <summary>
        /// Asks whether to restart. On Yes it saves, in order: touch/pen mode, the current page
        /// thumbnail, the window settings (stored into the static currentSettings), applies those
        /// settings to the main window, persists them, and restarts. On No nothing is saved.
        /// Callers receive the answer and stop their own work when it is Yes.
        /// </summary>
        public static MessageBoxResult RestartLicenseModule(MainWindow mainWindow)
        {
            MessageBoxResult resultConfirmRestart = Globals.ShowPensoftMessage(Properties.Resources.SettingsNeedRestart + "\n" + Properties.Resources.ConfirmToRestart, MessageBoxButton.YesNo, MessageBoxImage.Warning, ((App)App.Current).ActiveWindow);
            if (MessageBoxResult.Yes == resultConfirmRestart)
            {
                MainTab.SaveTouchPenModeSettingsBeforeRestart();
                mainWindow.noteController.SavePageThumbnail(mainWindow.currentPageId);
                // The static currentSettings is replaced before the apply and save steps, so both
                // use the state captured here.
                MainTab.currentSettings = MainTab.SaveCurrentWindowSettingsBeforeRestart(mainWindow);
                mainWindow.ResetPropertiesBasedOnCUDSettings(MainTab.currentSettings);
                SaveSettings(MainTab.currentSettings);
                RestartApplication(mainWindow);
            }
            return resultConfirmRestart;
        }
        /// <summary>
        /// License gate. When UpdateLicense returns true the user is offered a restart, and on Yes
        /// the submenu is not opened. After a No, or when no update happened, an invalid license
        /// still blocks the submenu.
        /// </summary>
        private void LoadStickyNote(Point poinToLoad)
        {

            if (((App)App.Current).licenseContoller.UpdateLicense(Window.GetWindow(this), this.Margin.Left, ((App)App.Current).ApplicationMode == App.AppMode.WideBoard))
            {
                if (MessageBoxResult.Yes == RestartLicenseModule(Window.GetWindow(this) as MainWindow))
                {
                    return;
                }
            }
            if (!((App)App.Current).licenseContoller.GetIsLicenseValid())
            {                
                return;
            }
            CloseAllPopUps();
            // Unlike the other loaders, the find-or-create branches only pick the control, and one
            // LoadSubmenu call follows them.
            if (canInner.Children.OfType<StickyNoteDefaultSettingsSubMenuControl>().Count() == 0)
            {
                stickyNoteDefaultControl = new StickyNoteDefaultSettingsSubMenuControl();
                canInner.Children.Add(stickyNoteDefaultControl);
            }
            else
            {
                stickyNoteDefaultControl = canInner.Children.OfType<StickyNoteDefaultSettingsSubMenuControl>().First();
            }

            stickyNoteDefaultControl.LoadSubmenu(poinToLoad, 85, 85);
        }

        /// <summary>
        /// Opens the DCO setting dialog, owned by this tab's window and placed using the monitor
        /// index. The returned account is saved only when the dialog returns true, the saveAccounts
        /// flag comes back true and an account was returned.
        /// </summary>
        private void ShowDCOLogin()
        {
            IntPtr intPtrOwner = new WindowInteropHelper(Window.GetWindow(this)).Handle;
            LibDCOSetting.LibDCOSetting.DCOAccountS retAccount;
            LibDCOSetting.LibDCOSetting.DCOAccountS account = LibDCOSetting.LibDCOSetting.LoadDCOAccount();

            int monitorIndex = GetMonitorIndex(Margin.Left);
            bool saveAccounts = true;

            if (LibDCOSetting.LibDCOSetting.ShowDCOSettingDialog(intPtrOwner, out retAccount, App.DefaultSettings.PensoftAppSettings.MoveOverlayBoardToFront, false, true, out saveAccounts, monitorIndex,App.DefaultSettings.PensoftAppSettings.ShowOnScreenKeyboard) == true)
            {
                if (saveAccounts && retAccount != null)
                {
                    LibDCOSetting.LibDCOSetting.SaveDCOAccount(retAccount);
                }
            }
        }

        /// <summary>
        /// Starts the mail settings executable only when no process with that name is running. The
        /// shared flag becomes true when the process already runs or when StartMailSettingsProcess
        /// returns without throwing.
        /// </summary>
        private void ShowMailServerSettings()
        {
            try
            {
                bool blnIsSharpMailRunning = this.GetRunningProcess("SharpMail");
                if (!blnIsSharpMailRunning)
                {
                    try
                    {
                        int monitorIndex = GetMonitorIndex(Margin.Left);
                        IntPtr pParentHwnd = new WindowInteropHelper(Window.GetWindow(this)).Handle;
                        // A data file name without "addr" makes StartMailSettingsProcess build the
                        // settings-mode command line.
                        this.StartMailSettingsProcess("SharpMail.exe", "smtp.dat", pParentHwnd, monitorIndex);
                        blnIsSharpMailRunning = true;
                    }
                    catch
                    {
                    }
                }
                Globals.IsSharpMailRunning = blnIsSharpMailRunning;
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Same flow as ShowMailServerSettings, but for the address book.
        /// </summary>
        private void ShowAddressBook()
        {
            try
            {
                bool blnIsSharpMailRunning = this.GetRunningProcess("SharpMail");
                if (!blnIsSharpMailRunning)
                {
                    try
                    {
                        int monitorIndex = GetMonitorIndex(Margin.Left);
                        IntPtr pParentHwnd = new WindowInteropHelper(Window.GetWindow(this)).Handle;                                          
                        // The "addr" in this file name selects the address-mode command line in
                        // StartMailSettingsProcess.
                        this.StartMailSettingsProcess("SharpMail.exe", "addr.dat", pParentHwnd, monitorIndex);
                        blnIsSharpMailRunning = true;
                    }
                    catch (Exception ex)
                    {
                    }
                }
                Globals.IsSharpMailRunning = blnIsSharpMailRunning;
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns -1 outside WideBoard mode; -1 makes StartMailSettingsProcess leave out the -xpos
        /// option. In WideBoard mode the window's left position is divided by WIDEBOARDWIDTH and
        /// truncated to pick a slot in lstmonitorIndex. For example, with a width of 1000 and a
        /// position of 2500 the slot is 2.
        /// </summary>
        public static int GetMonitorIndex(double leftSideValue)
        {
            int monitorIndex = -1;
            
            if (App.AppMode.WideBoard == ((App)App.Current).ApplicationMode)
            {
                var index = (int)(TokorotenUtilityClass.GetWindowLeftPosition(App.WIDEBOARDWIDTH * TokorotenUtilityClass.GetWideBoardMonitorsCount(), leftSideValue) / App.WIDEBOARDWIDTH);
                monitorIndex = lstmonitorIndex[index];
            }

            return monitorIndex;
        }

        /// <summary>
        /// True when at least one process has the given name. Any exception from the lookup is
        /// reported as false.
        /// </summary>
        private bool GetRunningProcess(string processName)
        {
            try
            {
                Process[] runningProcess = Process.GetProcessesByName(processName);
                if (runningProcess.Length > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        
        private void StartMailSettingsProcess(string processName, string processDataFile, IntPtr handleParent,int monitorIndex=-1 )
        {
            //Gets initial directory if the app is launched from somewhere other than the app directory
            Assembly appEntryAssembly = Assembly.GetEntryAssembly();
            if (null != appEntryAssembly)
            {
                if (Path.GetDirectoryName(appEntryAssembly.Location) != null) Environment.CurrentDirectory = Path.GetDirectoryName(appEntryAssembly.Location);
            }
            if (Environment.CurrentDirectory == null) return;

            var scaleFactor = Globals.GetCurrentScalingFactor().X;
            var menuSize = (int)App.DefaultSettings.PensoftAppSettings.MenuSize4K;

            // True only on a version other than Windows 10 with the on-screen keyboard setting on.
            // It is written into the command line as True or False.
            bool handleKeyboardByParent = (!Globals.ISWindows10Version() && App.DefaultSettings.PensoftAppSettings.ShowOnScreenKeyboard);

            ProcessStartInfo startInfo = new ProcessStartInfo();
            string processPath = System.IO.Path.Combine(Environment.CurrentDirectory, processName);
            string appDataPath = System.IO.Path.Combine(Globals.GetAppDataFolder(), processDataFile);
            string strCommand = string.Empty;
            string primaryCommand = string.Empty;
            // The mode depends on whether the data file name contains "addr". Address mode passes
            // the path as -apath and adds -left and -Timeout; settings mode passes it as -spath.
            // Both include -xpos only when monitorIndex is not -1. For example, monitor 1, handle
            // 1A2B and scale 2 give "-settings -xpos 1 -parent 1A2B -scale 2 -spath "<path>"
            // -keyboard "False"".
            if (processDataFile.Contains("addr"))
            {
                // The format string has no placeholders, so it returns "-address " unchanged; the
                // trailing space separates it from the options that follow.
                primaryCommand = string.Format("-address ", "");
                if (-1 != monitorIndex)
                {
                    // The window handle is written in hex with "X", and Margin.Left uses the
                    // invariant culture so its decimal separator is always a period.
                    strCommand = primaryCommand + string.Format("-xpos {0} -parent {1} -scale {2} -apath \"{3}\" -left \"{4}\" -keyboard \"{5}\" -Timeout \"{6}\"", monitorIndex, handleParent.ToString("X"), menuSize, appDataPath, Margin.Left.ToString(System.Globalization.CultureInfo.InvariantCulture), handleKeyboardByParent, App.DefaultSettings.PensoftAppSettings.GoogleTimeOutValue);
                }
                else
                {
                    strCommand = primaryCommand + string.Format("-parent {0} -scale {1} -apath \"{2}\" -left \"{3}\" -keyboard \"{4}\" -Timeout \"{5}\"", handleParent.ToString("X"), menuSize, appDataPath, Margin.Left.ToString(System.Globalization.CultureInfo.InvariantCulture), handleKeyboardByParent, App.DefaultSettings.PensoftAppSettings.GoogleTimeOutValue);
                }
                
            }
            else
            {
                primaryCommand = string.Format("-settings ", "");
                if (-1 != monitorIndex)
                {
                    strCommand = primaryCommand + string.Format("-xpos {0} -parent {1} -scale {2} -spath \"{3}\" -keyboard \"{4}\"", monitorIndex, handleParent.ToString("X"), menuSize, appDataPath, handleKeyboardByParent);
                }
                else
                {
                    strCommand = primaryCommand + string.Format("-parent {0} -scale {1} -spath \"{2}\" -keyboard \"{3}\"", handleParent.ToString("X"), menuSize, appDataPath, handleKeyboardByParent);
                }
                
            }

            // When the executable is missing nothing starts and the tab stays enabled. Otherwise
            // the tab is disabled, and only sharpMailProcess_Exited enables it again.
            // EnableRaisingEvents must be set for Exited to be raised.
            if (File.Exists(processPath))
            {
                startInfo.FileName = processPath;
                startInfo.Arguments = strCommand;
                startInfo.UseShellExecute = false;
                this.IsEnabled = false;
                Process sharpMailProcess = Process.Start(startInfo);
                sharpMailProcess.EnableRaisingEvents = true;
                sharpMailProcess.Exited += new EventHandler(sharpMailProcess_Exited);
            }
        }

        /// <summary>
        /// Exited is raised off the UI thread, so the work is marshalled through the Dispatcher.
        /// The license type is recorded, the controller is replaced by a fresh instance (menu size
        /// MenuSize4K on 4K screens, otherwise 1), and the two types are compared. A changed type
        /// offers a restart; on Yes the tab stays disabled because the app restarts.
        /// </summary>
        void sharpMailProcess_Exited(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                LicenseRegistration.LicenseContoller.EnumLicenseType licenseType = ((App)App.Current).licenseContoller.GetLicenseType();
                ((App)App.Current).licenseContoller = LicenseRegistration.LicenseContoller.GetInstance(true, Globals.Is4KResolution() ? (int)App.DefaultSettings.PensoftAppSettings.MenuSize4K : 1, App.DefaultSettings.PensoftAppSettings.ShowOnScreenKeyboard);
                if (!licenseType.Equals(((App)App.Current).licenseContoller.GetLicenseType()))
                {
                    if (MessageBoxResult.Yes == RestartLicenseModule(Window.GetWindow(this) as MainWindow))
                    {
                        return;
                    }
                }
                this.IsEnabled = true;
            }
            );
        }

        /// <summary>
        /// CloseAllPopUps runs before the visibility check, so the check sees the state that call
        /// leaves behind.
        /// </summary>
        private void ShowPrinterSettings()
        {
            CloseAllPopUps();
            if (printSettings.Visibility != Visibility.Visible)
            {
                printSettings.Visibility = Visibility.Visible;
            }
            else
            {
                printSettings.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Same pattern as ShowPrinterSettings, applied to the cloud settings panel.
        /// </summary>
        private void ShowCloudSettings()
        {
            CloseAllPopUps();
            if (cloudSettings.Visibility != Visibility.Visible)
            {
                cloudSettings.Visibility = Visibility.Visible;
            }
            else
            {
                cloudSettings.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Accepts only ASCII digits. For example, "120" passes and "12a" fails; the * quantifier
        /// also lets an empty string pass.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            Regex regex = new Regex("^[0-9]*$");
            return regex.IsMatch(text);
        }

        private void txtInterval_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void txtGridSpacing_TextChanged(object sender, TextChangedEventArgs e)
        {
            // MaxLength limits typed input to three characters, which keeps typed values between 0
            // and 999.
            txtGridSpacing.MaxLength = 3;
            // Empty text leaves gridSpacing at its previous value.
            if (!string.IsNullOrEmpty(txtGridSpacing.Text))
            {
                if (IsTextAllowed(txtGridSpacing.Text))
                {
                    try
                    {
                        gridSpacing = Convert.ToInt32(this.txtGridSpacing.Text);
                    }
                    catch { }
                    e.Handled = true;
                }
                else
                {
                    // Non-digit text shows an error and resets both the box and gridSpacing to 80.
                    // Setting Text raises this handler again with "80", which passes the digit
                    // check.
                    Globals.ShowPensoftMessage(Properties.Resources.NumericValueOnly, MessageBoxButton.OK, MessageBoxImage.Error, ((App)App.Current).ActiveWindow);
                    this.txtGridSpacing.Text = 80.ToString();
                    gridSpacing = 80;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Unloads each submenu that has been created (null fields are skipped); the font and shape
        /// submenus are also collapsed. It then hides the settings panels and kills any processes
        /// with the two helper names. Failures there are ignored. It runs before every submenu
        /// opens and on every tab change.
        /// </summary>
        internal void CloseAllPopUps()
        {
            SheetBackground.UnloadSubmenu();
            if (penDefaultControl != null) { penDefaultControl.UnloadSubmenu(); }
            if (eraserDefaultControl != null) { eraserDefaultControl.UnloadSubmenu(); }
            if (fontDefaultControl != null) { fontDefaultControl.UnloadSubmenu(); fontDefaultControl.Visibility = Visibility.Collapsed; }
            if (selectionDefaultControl != null) { selectionDefaultControl.UnloadSubmenu(); }
            if (shapeDefaultControl != null) { shapeDefaultControl.UnloadSubmenu(); shapeDefaultControl.Visibility = Visibility.Collapsed; }
            if (stickyNoteDefaultControl != null) { stickyNoteDefaultControl.UnloadSubmenu(); }
            if (printSettings != null && printSettings.Visibility == Visibility.Visible)
            {
                printSettings.Visibility = Visibility.Collapsed;
            }
            mailServerSettings.Visibility = Visibility.Collapsed;
            dcoLogin.Visibility = Visibility.Collapsed;
            contactList.Visibility = Visibility.Collapsed;
            extAppSettings.Visibility = Visibility.Collapsed;
            cloudSettings.Visibility = Visibility.Collapsed;
            try
            {
                Process[] mailAddrbkProcess = Process.GetProcessesByName("SPSAddrBk");
                foreach (Process p in mailAddrbkProcess)
                {
                    p.Kill();
                }
                Process[] smtpProcess = Process.GetProcessesByName("SPSSMTPCfg");
                foreach (Process p in smtpProcess)
                {
                    p.Kill();
                }
            }
            catch (Exception ex)
            {
                
            }

        }

        /// <summary>
        /// Focus goes to the newly selected tab item before any open popups are closed.
        /// </summary>
        private void tabSettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((sender as TabControl).SelectedItem as TabItem).Focus();
            CloseAllPopUps();
        }

        private void colorPicker_SelectedColorChanged(object sender, RoutedEventArgs args)
        {
        }

        /// <summary>
        /// Mouse events promoted from a stylus carry a StylusDevice and are ignored here, so a pen
        /// tap runs the OK work once, through the stylus handler. The background cleanup runs
        /// before the settings are saved, and the classic menu is refreshed when the menu style is
        /// not SquareMenu.
        /// </summary>
        private void BtnOK_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            SetBackgroundSettingsOnOk();
            SaveAndExitSettings();
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle() != MenuStyle.SquareMenu)
            {
                ((MainWindow)Window.GetWindow(this)).PSClassicMenuControl.DynamicClassicMenuSettingsChanged();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Applies the background checkbox state, then deletes the temporary duplicate background
        /// image in the app data folder if it exists.
        /// </summary>
        private void SetBackgroundSettingsOnOk()
        {
            SheetBackground.RemoveImageOnUncheck();
            string duplicateBackgroundImage = Path.Combine(Globals.GetAppDataFolder(), "DuplicateBackgroundImage.png");
            if (File.Exists(duplicateBackgroundImage)) File.Delete(duplicateBackgroundImage);

        }

        /// <summary>
        /// Stylus path of the OK button, with the same steps as the mouse path. This handler does
        /// not mark the event handled.
        /// </summary>
        private void BtnOK_OnPreviewStylusUp(object sender, StylusEventArgs e)
        {
            SetBackgroundSettingsOnOk();
            SaveAndExitSettings();
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle() != MenuStyle.SquareMenu) {
                ((MainWindow)Window.GetWindow(this)).PSClassicMenuControl.DynamicClassicMenuSettingsChanged();
            }
        }
        /// <summary>
        /// Resets the settings to their defaults and marks the click handled.
        /// </summary>
        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            RestoreSettingsToDefault();
            e.Handled = true;
        }
    }
}
