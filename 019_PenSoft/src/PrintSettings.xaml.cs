/*
 * A user control for print settings. It lets the user pick a printer, open that printer's driver
 * properties dialog, choose where the print date and the sheet number go, and turn background
 * color on or off. Each choice is written straight into
 * MainTab.currentSettings.PensoftAppSettings.PrintDataSettings. Printer names come from the keys
 * of the App's printerList, and the entry for the selected name is held in ps, which the
 * properties dialog reads and updates. Each time the control is shown it reloads its controls from
 * the settings and locks MainTab's settings tab and buttons until it is hidden. Mouse, touch and
 * stylus handlers all funnel into the same helpers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Drawing.Printing;
using System.Windows.Interop;
using System.Windows.Resources;
using System.Printing;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for PrinterSettings.xaml
    /// </summary>

    public partial class PrintSettings : UserControl
    {
        /// <summary>
        /// Printer settings for the selected printer. Until a printer is selected this is a fresh
        /// PrinterSettings object. Afterwards it is the object stored in the App's printerList for
        /// that name, so SetHdevmode in ShowPrinterProperties changes that stored entry.
        /// </summary>
        PrinterSettings ps = new PrinterSettings();
        
        /// <summary>
        /// Printer work happens only when Globals.IsMichigan2STB's sibling check
        /// Globals.IsPrintSpoolerRunning() returns true; otherwise the list stays empty and ps
        /// keeps its initial object. The radio buttons are still loaded later, when visibility
        /// changes.
        /// </summary>
        public PrintSettings()
        {
            InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(PrintSettings_IsVisibleChanged);

            if (Globals.IsPrintSpoolerRunning())
            {
                UpdatePrinterList();
                if (listPrinters.Items.Count == 0)
                {
                    // With no printers, the properties button is disabled, because
                    // ShowPrinterProperties needs a selected item.
                    btnProperties.IsEnabled = false;
                }
                InitPrinterDefaultSettings();

                // ps is taken only when something is selected, because ToString on a null
                // SelectedItem would throw.
                if (listPrinters.Items.Count > 0 && listPrinters.SelectedItem != null)
                {
                    ps = ((App)Application.Current).printerList[listPrinters.SelectedItem.ToString()];
                }
            }

            // This runs after UpdatePrinterList and InitPrinterDefaultSettings, so it overrides
            // whatever enabled state they left on the list.
            if (Globals.IsMichigan2STB())
            {
                listPrinters.IsEnabled = false; 
            }
            else
            {
                listPrinters.IsEnabled = true;
            }
        }

        /// <summary>
        /// Selects the printer and sets every radio button from the stored settings. It runs from
        /// the constructor and again each time the control becomes visible. The printer part is
        /// wrapped in a catch that swallows all exceptions, so the radio button setup below it
        /// always runs.
        /// </summary>
        private void InitPrinterDefaultSettings()
        {
            try
            {
                string printerName = "";
                // The printer name comes from LibPrinterList when Globals.IsMichigan2STB() is
                // true, and from the saved PrinterName otherwise.
                if (Globals.IsMichigan2STB())
                {
                    printerName = LibPrinterList.LibPrinterList.GetSelectedPrinter();
                }
                else
                {
                    printerName = MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrinterName;
                }                

                if (String.IsNullOrEmpty(printerName))
                {
                    if (listPrinters.Items.Count > 0)
                    {
                        listPrinters.IsEnabled = true;
                        // A new PrintDocument is bound to the system default printer, so its
                        // PrinterName is the default printer's name. If that name is not in the
                        // list, IndexOf returns -1 and the selection is cleared.
                        using (PrintDocument pd = new PrintDocument())
                        {
                            listPrinters.SelectedIndex = listPrinters.Items.IndexOf(pd.PrinterSettings.PrinterName);
                        }                        
                        // The list is enabled only long enough to make the selection, then locked
                        // again for Michigan2STB.
                        if (Globals.IsMichigan2STB())
                        {
                            listPrinters.IsEnabled = false;
                        }
                    }
                    else
                    {
                        listPrinters.IsEnabled = false;
                    }
                }
                else
                {
                    CheckPrinterExists(printerName);
                }
            }
            catch (Exception)
            { }

            // BackgroundColor picks one of the two radio buttons. Setting IsChecked on one button
            // of a group unchecks the other.
            if (MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.BackgroundColor)
            {
                rdBgEnable.IsChecked = true;
            }
            else
            {
                rdBgDisable.IsChecked = true;
            }

            // Neither switch has a default branch, so a position value outside these seven cases
            // leaves the radio buttons as they were.
            switch (MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintSheetNoPosition)
            {
                case Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.None:
                    rdSheetNoNone.IsChecked = true;
                    break;

                case Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.CenterTop:
                    rdSheetNoTopCenter.IsChecked = true;
                    break;

                case Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.CenterBottom:
                    rdSheetNoBottomCenter.IsChecked = true;
                    break;

                case Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.LeftTop:
                    rdSheetNoTopLeft.IsChecked = true;
                    break;

                case Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.LeftBottom:
                    rdSheetNoBottomLeft.IsChecked = true;
                    break;

                case Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.RightTop:
                    rdSheetNoTopRight.IsChecked = true;
                    break;

                case Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.RightBottom:
                    rdSheetNoBottomRight.IsChecked = true;
                    break;
            }

            switch (MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintDatePosition)
            {
                case Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.None:
                    rdDateNone.IsChecked = true;
                    break;

                case Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.CenterTop:
                    rdDateTopCenter.IsChecked = true;
                    break;

                case Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.CenterBottom:
                    rdDateBottomCenter.IsChecked = true;
                    break;

                case Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.LeftTop:
                    rdDateTopLeft.IsChecked = true;
                    break;

                case Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.LeftBottom:
                    rdDateBottomLeft.IsChecked = true;
                    break;

                case Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.RightTop:
                    rdDateTopRight.IsChecked = true;
                    break;

                case Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.RightBottom:
                    rdDateBottomRight.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// If the named printer is valid, it is selected. Otherwise the App rebuilds its printer
        /// list. In both cases UpdatePrinterList then refills the list and reselects from the saved
        /// PrinterName, not from printerName. For Michigan2STB, where the name came from
        /// LibPrinterList, the final selection therefore follows the saved name.
        /// </summary>
        private void CheckPrinterExists(string printerName)
        {
            if (((App)Application.Current).printerList[printerName].IsValid)
            {
                listPrinters.SelectedIndex = listPrinters.Items.IndexOf(printerName);
            }
            else
            {
                ((App)Application.Current).InitPrinterSettings();
            }
            UpdatePrinterList();            
        }

        /// <summary>
        /// Reads this.Visibility rather than the event arguments. On show, it reloads the controls
        /// and disables MainTab's settings tab and its Restore, OK and Cancel buttons; on hide, it
        /// enables them again. The control must sit inside a MainTab, because GetTopParent
        /// otherwise returns the visual root and the cast yields null.
        /// </summary>
        void PrintSettings_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MainTab mainTab = this.GetTopParent(this) as MainTab;
            if (this.Visibility == Visibility.Visible)
            { 
                InitPrinterDefaultSettings();

                mainTab.tabSettings.IsEnabled = false;
                mainTab.btnRestore.IsEnabled = false;
                mainTab.btnOK.IsEnabled = false;
                mainTab.btnCancel.IsEnabled = false;
            }
            else
            {
                mainTab.tabSettings.IsEnabled = true;
                mainTab.btnRestore.IsEnabled = true;
                mainTab.btnOK.IsEnabled = true;
                mainTab.btnCancel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Walks up the visual tree and stops at the first MainTab. If there is none, it returns
        /// the topmost ancestor, or the control itself when it has no parent.
        /// </summary>
        private DependencyObject GetTopParent(DependencyObject current)
        {
            while (VisualTreeHelper.GetParent(current) != null)
            {
                current = VisualTreeHelper.GetParent(current);
                if (current is MainTab)
                    break;
            }
            return current;
        }

        /// <summary>
        /// Same walk as GetTopParent, but it stops at the first MainWindow. ShowPrinterProperties
        /// uses the result to get the owner window handle for the properties dialog.
        /// </summary>
        private DependencyObject GetTopLevelParent(DependencyObject current)
        {
            while (VisualTreeHelper.GetParent(current) != null)
            {
                current = VisualTreeHelper.GetParent(current);
                if (current is MainWindow)
                    break;
            }
            return current;
        }

        /// <summary>
        /// Rebuilds the list from the App's printerList and picks the entry to select. Any
        /// exception is swallowed and leaves the list however far it got.
        /// </summary>
        private void UpdatePrinterList()
        {
            try
            {
                // The App's list is built on first use, and rebuilt when it is empty.
                if (((App)Application.Current).printerList == null || ((App)Application.Current).printerList.Count <= 0)
                {
                    ((App)Application.Current).InitPrinterSettings();
                }
                // Clearing the items clears the selection. SelectionChanged then sees zero items
                // and does nothing.
                listPrinters.Items.Clear();
                foreach (var name in ((App)Application.Current).printerList.Keys)
                {
                    listPrinters.Items.Add(name);
                }
                int index = 0;
                // Target name: the saved PrinterName, or the system default printer's name when
                // the saved one is empty.
                if (String.IsNullOrEmpty(MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrinterName))
                {
                    using (PrintDocument pd = new PrintDocument())
                    {
                        index = listPrinters.Items.IndexOf(pd.PrinterSettings.PrinterName);
                    }
                    
                }
                else
                {
                    index = listPrinters.Items.IndexOf(MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrinterName);
                }
                if (listPrinters.Items.Count == 0)
                {
                    listPrinters.IsEnabled = false;
                    return;
                }
                listPrinters.IsEnabled = true;
                // A name that is not in the list falls back to the first entry. For example, a
                // saved name of a removed printer gives index -1, so the first key is selected.
                if (index == -1)
                {
                    listPrinters.SelectedIndex = 0;
                }
                else
                {
                    listPrinters.SelectedIndex = index;
                }
                // The list is selectable but locked when Globals.IsMichigan2STB() is true.
                if (Globals.IsMichigan2STB())
                {
                    listPrinters.IsEnabled = false;
                }
            }
            catch(Exception)
            { }
        }

        /// <summary>
        /// The IsLoaded check skips selections made during construction, when the constructor
        /// assigns ps itself. When the user picks a different printer, ps switches to that
        /// printer's stored settings and the new name is saved. UpdatePublicDevmode is then called
        /// with a zero pointer and zero size, whereas ShowPrinterProperties passes the dialog's
        /// buffer and its size.
        /// </summary>
        private void ListBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsLoaded && listPrinters.Items.Count > 0)
            {
                ps = ((App)Application.Current).printerList[listPrinters.SelectedItem.ToString()];
                if (MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrinterName != listPrinters.SelectedItem.ToString())
                {
                    MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrinterName = listPrinters.SelectedItem.ToString();
                    MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.UpdatePublicDevmode(new IntPtr(0),0);
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {            
        }

        #region OK

        /// <summary>
        /// The OK image. A stylus tap also raises promoted mouse events that carry a non-null
        /// StylusDevice. Returning early for those keeps the stylus handler from acting twice. The
        /// control hides only when validation passes, and hiding triggers the visibility handler
        /// that re-enables MainTab.
        /// </summary>
        private void Image_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }

            if (ValidatePrintSheetDatePosition())
            {
                e.Handled = true;
                this.Visibility = Visibility.Hidden;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Compares the stored positions rather than the radio buttons; SetPositionOfDateAndSheetNo
        /// keeps the two in step. For example, date TopLeft with sheet number TopLeft shows the
        /// message and returns false. Date None passes whatever the sheet number position is.
        /// </summary>
        private bool ValidatePrintSheetDatePosition()
        {
            if (rdDateNone.IsChecked == false) //Date is not in none position
            {
                if (rdSheetNoNone.IsChecked == false) //Sheet no is not in none position also
                {
                    if (MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintDatePosition == MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintSheetNoPosition)
                    {
                        Globals.ShowPensoftMessage(PenSoft.Properties.Resources.PrintDateSheetPositionSame, MessageBoxButton.OK, MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Touch path of the OK action. Unlike the mouse path, it marks the event handled only when
        /// validation fails.
        /// </summary>
        private void Image_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            if (ValidatePrintSheetDatePosition())
            {
                this.Visibility = Visibility.Hidden;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Stylus path of the OK action, with the same validation and hide step as the touch path.
        /// </summary>
        private void Image_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            if (ValidatePrintSheetDatePosition())
            {
                this.Visibility = Visibility.Hidden;
            }
            else
            {
                e.Handled = true;
            }
        }

        #endregion

        #region Printer properties

        /// <summary>
        /// The mouse path skips stylus-promoted events, for the same reason as the OK image. All
        /// three handlers mark the event handled after the dialog closes.
        /// </summary>
        private void btnProperties_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            ShowPrinterProperties();
            e.Handled = true;
        }

        private void btnProperties_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            ShowPrinterProperties();
            e.Handled = true;
        }

        private void btnProperties_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            ShowPrinterProperties();
            e.Handled = true;
        }

        /// <summary>
        /// Shows the driver's document properties dialog for the selected printer, owned by window.
        /// If the user confirms, the dialog's buffer is saved and stored back into ps. It opens a
        /// printer handle, uses DocumentProperties with null buffers to get the buffer size, and
        /// then runs the dialog with an output buffer. When ps already targets this printer, ps's
        /// current settings are also passed as input. The printer handle is closed on every path
        /// after a successful OpenPrinter.
        /// </summary>
        public void ShowPrinterProperties(System.Windows.Forms.IWin32Window window, PrintDocument pd)
        {
            IntPtr devHandle = IntPtr.Zero, winHandle = IntPtr.Zero, DevMode1 = IntPtr.Zero, DevMode2 = IntPtr.Zero, ptrMem = IntPtr.Zero;
            int fMode;
            fMode = 14;
            string prtr = listPrinters.SelectedItem.ToString();
            if (!pInvoke.OpenPrinter(prtr, out devHandle, IntPtr.Zero))
                return;
            int sizeDevMode = pInvoke.DocumentProperties(window.Handle, devHandle,
                         prtr, IntPtr.Zero, IntPtr.Zero, 0);
            // A negative size means the query failed. The handle is closed before returning.
            if (sizeDevMode < 0)
            {
                pInvoke.ClosePrinter(devHandle);
                return;
            }
            // ps's own settings serve as the input buffer only when ps already names this printer.
            // Otherwise ps is renamed, so the GetHdevmode call below produces a buffer for prtr.
            if (ps.PrinterName == prtr)
            {
                winHandle = ps.GetHdevmode();
                if (IntPtr.Zero != winHandle)
                {
                    ptrMem = pInvoke.GlobalLock(winHandle);
                }
                else
                {
                    ptrMem = IntPtr.Zero;
                }
            }
            else
            {
                ptrMem = IntPtr.Zero;
                ps.PrinterName = prtr;
            }
            // Mode 14 is used when an input buffer exists and mode 6 when it does not. These are
            // the only two values passed here.
            if (ptrMem != IntPtr.Zero)
            {
                fMode = 14;
            }
            else
            {
                fMode = 6;
            }

            // A second, separate buffer from ps receives the dialog's output. It is locked to get
            // a writable pointer.
            DevMode2 = ps.GetHdevmode();
            if (DevMode2 != IntPtr.Zero)
            {
                DevMode1 = pInvoke.GlobalLock(DevMode2);
            }
            else
            {
                DevMode1 = IntPtr.Zero;
            }
            int i1 = 0;
            // Without an output pointer the dialog is not shown, and i1 stays 0, which is handled
            // like a cancel.
            if (DevMode1 != IntPtr.Zero)
            {
                i1 = pInvoke.DocumentProperties(window.Handle, devHandle, prtr, DevMode1, ptrMem, fMode);
            }
            if (i1 == 1)  // OK pressed
            {
                // The saved devmode gets the size measured at the start. Then the buffer is
                // unlocked and handed back to ps.
                MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.UpdatePublicDevmode(DevMode1,sizeDevMode);
                pInvoke.GlobalUnlock(DevMode2);
                // Clearing DevMode1 here stops the cleanup below from unlocking DevMode2 a second
                // time.
                DevMode1 = IntPtr.Zero;
                ps.SetHdevmode(DevMode2); //Printer Properties get modified & passed to PrintDocument
            }
            if (ptrMem != IntPtr.Zero) //Free the unwanted properties
            {
                pInvoke.GlobalUnlock(winHandle);
                pInvoke.GlobalFree(winHandle);
            }
            if (DevMode1 != IntPtr.Zero)
            {
                pInvoke.GlobalUnlock(DevMode2);
                DevMode1 = IntPtr.Zero;
            }
            // DevMode2 is freed on both the confirm and cancel paths, once ps has been given its
            // contents or the dialog was cancelled.
            if (DevMode2 != IntPtr.Zero)
                pInvoke.GlobalFree(DevMode2);

            pInvoke.ClosePrinter(devHandle);
        }

        /// <summary>
        /// Wraps the handle of the enclosing MainWindow as an IWin32Window, so the dialog has an
        /// owner. It copies ps's page settings into a temporary PrintDocument, opens the dialog
        /// only when the printer behind those settings is valid, and otherwise shows the
        /// invalid-printer message.
        /// </summary>
        private void ShowPrinterProperties()
        {
            System.Windows.Forms.IWin32Window win32window = new LibProgressWindow.WindowWrapper(new WindowInteropHelper(this.GetTopLevelParent(this) as Window).Handle);

            using (PrintDocument pd = new PrintDocument())
            {
                pd.DefaultPageSettings = ps.DefaultPageSettings;
                if (pd.DefaultPageSettings.PrinterSettings.IsValid)
                {
                    ShowPrinterProperties(win32window, pd);
                }
                else
                {
                    Globals.ShowPensoftMessage(PenSoft.Properties.Resources.InvalidPrinter, MessageBoxButton.OK, MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow);
                }
            }
        }

        #endregion

        /// <summary>
        /// Date position radio handlers. The mouse path skips stylus-promoted events. Every path
        /// marks the preview event handled, which stops the radio button's normal click, so the
        /// helper checks the button itself.
        /// </summary>
        private void DatePositionChangedMouse(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }

            SetPositionOfDateAndSheetNo(sender);
            e.Handled = true;
        }

        private void DatePositionChangedTouch(object sender, TouchEventArgs e)
        {
            SetPositionOfDateAndSheetNo(sender);
            e.Handled = true;
        }

        private void DatePositionChangedStylus(object sender, StylusDownEventArgs e)
        {
            SetPositionOfDateAndSheetNo(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Sheet number position handlers, with the same input filtering and the same helper as the
        /// date handlers.
        /// </summary>
        private void SheetNoPositionChangedMouse(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }

            SetPositionOfDateAndSheetNo(sender);
            e.Handled = true;
        }

        private void SheetNoPositionChangedStylus(object sender, StylusDownEventArgs e)
        {
            SetPositionOfDateAndSheetNo(sender);
            e.Handled = true;
        }

        private void SheetNoPositionChangedTouch(object sender, TouchEventArgs e)
        {
            SetPositionOfDateAndSheetNo(sender);
            e.Handled = true;
        }

        /// <summary>
        /// The sender must be a RadioButton with a Tag. GroupName picks which setting changes, and
        /// Tag picks the value. For example, GroupName "PrintDate" with Tag "BottomLeft" sets
        /// PrintDatePosition to LeftBottom. The button is checked by hand because its preview event
        /// is marked handled. An unknown group or tag still checks the button but leaves the
        /// settings unchanged.
        /// </summary>
        private void SetPositionOfDateAndSheetNo(object sender)
        {
            string positionType = (sender as RadioButton).Tag.ToString();
            string groupType = (sender as RadioButton).GroupName.ToString();
            (sender as RadioButton).IsChecked = true;
            if (groupType == "PrintDate")
            {
                switch (positionType)
                {
                    case "None":
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintDatePosition = Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.None;
                        break;

                    case "TopCenter":
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintDatePosition = Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.CenterTop;
                        break;

                    case "BottomCenter":
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintDatePosition = Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.CenterBottom;
                        break;

                    case "TopLeft":
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintDatePosition = Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.LeftTop;
                        break;

                    case "BottomLeft":
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintDatePosition = Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.LeftBottom;
                        break;

                    case "TopRight":
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintDatePosition = Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.RightTop;
                        break;

                    case "BottomRight":
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintDatePosition = Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.RightBottom;
                        break;
                }
            }
            else if (groupType == "PrintSheetNumber")
            {
                switch (positionType)
                {
                    case "None":
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintSheetNoPosition = Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.None;
                        break;

                    case "TopCenter":
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintSheetNoPosition = Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.CenterTop;
                        break;

                    case "BottomCenter":
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintSheetNoPosition = Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.CenterBottom;
                        break;

                    case "TopLeft":
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintSheetNoPosition = Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.LeftTop;
                        break;

                    case "BottomLeft":
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintSheetNoPosition = Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.LeftBottom;
                        break;

                    case "TopRight":
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintSheetNoPosition = Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.RightTop;
                        break;

                    case "BottomRight":
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrintSheetNoPosition = Sharp.RenbeTix.SHPenExternal.Print.PositionTypes.RightBottom;
                        break;
                }
            }
        }

        /// <summary>
        /// Background color radio handlers. Like the position handlers, they filter stylus-promoted
        /// mouse events and mark each event handled.
        /// </summary>
        private void BackgroundColorEnableChangedMouse(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            EnableBackgroundColor(sender);
            e.Handled = true;
        }

        private void BackgroundColorEnableChangedStylus(object sender, StylusDownEventArgs e)
        {
            EnableBackgroundColor(sender);
            e.Handled = true;
        }

        private void BackgroundColorEnableChangedTouch(object sender, TouchEventArgs e)
        {
            EnableBackgroundColor(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Checks the sender by hand, because its preview event was handled. The Tag "Enable" or
        /// "Disable" sets BackgroundColor; any other tag leaves the setting unchanged.
        /// </summary>
        private void EnableBackgroundColor(object sender)
        {
            string type = (sender as RadioButton).Tag.ToString();
            (sender as RadioButton).IsChecked = true;
            switch (type)
            {
                case "Enable":
                    MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.BackgroundColor = true;
                    break;
                case "Disable":
                    MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.BackgroundColor = false;
                    break;
            }
        }
    }
}
