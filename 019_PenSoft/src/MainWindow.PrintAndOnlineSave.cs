/*
 * Prints note pages and saves them to local files or online storage while a progress window is
 * shown. PrintSheet picks a printer, adjusts its PrinterSettings through SetPrintValues, and
 * builds a PrinterData through GetSelectedDuplex and GetSelectedColor. It then prints either the
 * sheets chosen from the context menu or the pages picked by the PrintAll flag. Each save starts
 * with a Progre* method that packs its arguments into an object array and passes a handler to
 * LibProgressWindow.WithProgress. The handler unpacks the array by fixed index, runs the save, and
 * returns 1, or 0 on any exception. Online saves write into a temp folder, upload each file found
 * there, and then delete the folder.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Forms;
using Forms = System.Windows.Forms;

using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenExternal.Print;


using System.Security.Permissions;
using System.Management;
using System.Security.Principal;
using System.Windows.Threading;
using Sharp.CustomDialog;
using System.Xml.Linq;
using System.DirectoryServices;
using System.Security;
using System.IO.Compression;
using System.Windows.Media;
using System.Net.Http;
using System.Net.Http.Headers;

using PenSoft.Properties;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Controls.Ribbon;

using System.Windows.Media.Effects;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Interactivity = System.Windows.Interactivity;

using System.Windows.Interop;
using System.Printing;
using System.Collections.Generic;
using LibDCOSetting;
using ConfigureTouchPanels;
using System.Security.Cryptography;
#endregion

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Prints with the stored print settings plus the choices in valueOfargs. If the printer is
        /// invalid, it shows an error message and prints nothing.
        /// </summary>
        private void PrintSheet(PrintSubmenuControl.PrintEventArgs valueOfargs)
        {
            SHPrinterManager _printerManager = SHPrinterManager.GetInstance();
            //Get Default printer
            string _selectedPrinter = string.Empty;
            // An empty PrinterName in the settings means the system default printer from the
            // printer manager is used.
            if ( String.IsNullOrEmpty(App.DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName))
            {
                _selectedPrinter = _printerManager.GetDefaultPrinter();
            }
            else
            {
                _selectedPrinter = App.DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName;
            }
            //Get PrinterSettings of selected name  
            PrinterSettings selectedPrinter = new PrinterSettings();
            // On this branch the name taken from settings or the default is replaced by
            // LibPrinterList's selected printer. Both branches then copy the saved devmode onto
            // the new PrinterSettings, so the device settings match the chosen printer name.
            if (Globals.IsMichigan2STB())
            {
                _selectedPrinter = LibPrinterList.LibPrinterList.GetSelectedPrinter();
                selectedPrinter.PrinterName = _selectedPrinter;
                App.DefaultSettings.PensoftAppSettings.PrintDataSettings.CopySavedPublicDevmode(selectedPrinter);
            }
            else
            {
                selectedPrinter.PrinterName = _selectedPrinter;
                App.DefaultSettings.PensoftAppSettings.PrintDataSettings.CopySavedPublicDevmode(selectedPrinter);
            }
            
            // Both checks must pass: a name must have been found, and PrinterSettings must report
            // that name as a valid installed printer.
            if (!String.IsNullOrEmpty(_selectedPrinter) && selectedPrinter.IsValid)
            {
                PositionTypes _printDatePosition = App.DefaultSettings.PensoftAppSettings.PrintDataSettings.PrintDatePosition;
                PositionTypes _printSheetNumberPosition = App.DefaultSettings.PensoftAppSettings.PrintDataSettings.PrintSheetNoPosition;

                bool backgroundColor = App.DefaultSettings.PensoftAppSettings.PrintDataSettings.BackgroundColor;

                // call change settings
                PrinterSettings selectedPrinterProperties = SetPrintValues(valueOfargs, selectedPrinter);

                // The submenu's print style and color mode are mapped to the print library's
                // enums. N-up is fixed to Normal, and the last flag is always true here.
                PrinterData printerData = new PrinterData(_selectedPrinter, backgroundColor, _printSheetNumberPosition, _printDatePosition, valueOfargs.NoOfCopies, GetSelectedDuplex(valueOfargs.PrintStyle),
                        GetSelectedColor(valueOfargs.ColorMode), NUpTypes.Normal, true);

                // Sheets selected from the thumbnail context menu take priority over the PrintAll
                // and current-page choice, but only when the menu flag is set and the list is
                // non-empty.
                if (selectedSheets != null && selectedSheets.Count > 0 && PSNoteManager.PageThumbnailsControl.IsPrintFromContextMenu)
                {
                    try
                    {
                        // A transparent board prints with a screenshot of the board background
                        // (argument 500) behind the sheets. Otherwise null is passed and no
                        // background image is used.
                        if (IsTransparent)
                        {
                            _printerManager.StartPrint(printerData, selectedSheets, GetBoardBackgroundScreenShot(500), selectedPrinterProperties);
                        }
                        else
                        {
                            _printerManager.StartPrint(printerData, selectedSheets, null, selectedPrinterProperties);
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                    // The selection is cleared even when StartPrint threw, so the next
                    // context-menu print starts empty. The early return skips the usage log below.
                    selectedSheets.Clear();
                    return;
                }
                else
                {
                    // PrintAll prints the pages GetEditedPages returns. Otherwise only the page
                    // currently shown is printed.
                    Collection<PageId> pageIds = new Collection<PageId>();
                    if (valueOfargs.PrintAll)
                    {
                        pageIds = GetEditedPages();
                    }
                    else
                    {
                        pageIds.Add(currentPageId);
                    }
                    // An empty page list prints nothing but still reaches the usage log.
                    if (pageIds.Count > 0)
                    {
                        try
                        {
                            if (IsTransparent)
                            {
                                _printerManager.StartPrint(printerData, pageIds, GetBoardBackgroundScreenShot(500), selectedPrinterProperties);
                            }
                            else
                            {
                                _printerManager.StartPrint(printerData, pageIds, null, selectedPrinterProperties);
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                // Logged only on the page-list path. Exceptions from StartPrint are caught and
                // dropped above, so this line runs even when printing failed.
                App.UsageLog.TrackGeneric("\"Print\" is selected");
            }
            else
            {
                // Shown with the application's active window as owner so the message stays in
                // front of it.
                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.InvalidPrinter, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error,
                    ((App)App.Current).ActiveWindow);
            }
        }
               
        /// <summary>
        /// Writes the copy count, color and duplex from the submenu into the given PrinterSettings
        /// and returns that same object. The caller's selectedPrinter therefore holds these changes
        /// too.
        /// </summary>
        private System.Drawing.Printing.PrinterSettings SetPrintValues(PrintSubmenuControl.PrintEventArgs e, System.Drawing.Printing.PrinterSettings selectedPrinter)
        {
            System.Drawing.Printing.PrinterSettings printerSettings = selectedPrinter;
            // NoOfCopies is cast to short because PrinterSettings.Copies is a short.
            printerSettings.Copies = (short)e.NoOfCopies;

            //Check for color mode
            if (e.ColorMode == ColorModeSettings.Color)
            {
                printerSettings.DefaultPageSettings.Color = true;
            }
            else
            {
                printerSettings.DefaultPageSettings.Color = false;
            }

            //Check duplex style
            if (e.PrintStyle == PrintStyleSettings.HorizontalDuplex)
            {
                // A nonzero LandscapeAngle swaps the flip axis. For example, HorizontalDuplex with
                // LandscapeAngle 90 sets Duplex.Vertical, and with 0 it sets Duplex.Horizontal.
                if (printerSettings.LandscapeAngle == 0)
                {
                    printerSettings.Duplex = System.Drawing.Printing.Duplex.Horizontal;
                }
                else
                {
                    printerSettings.Duplex = System.Drawing.Printing.Duplex.Vertical;
                }
            }
            else if (e.PrintStyle == PrintStyleSettings.VerticalDuplex)
            {
                // Mirrors the horizontal case: VerticalDuplex becomes Vertical only when
                // LandscapeAngle is 0, otherwise Horizontal.
                if (printerSettings.LandscapeAngle == 0)
                {
                    printerSettings.Duplex = System.Drawing.Printing.Duplex.Vertical;
                }
                else
                {
                    printerSettings.Duplex = System.Drawing.Printing.Duplex.Horizontal;
                }
            }
            else
            {
                // Any print style other than the two duplex values gives single-sided printing.
                printerSettings.Duplex = System.Drawing.Printing.Duplex.Simplex;
            }
            return printerSettings;
        }

        /// <summary>
        /// Converts the submenu color choice into the print library's ColorTypes. Any value other
        /// than the two listed cases keeps the starting value, Color.
        /// </summary>
        private Sharp.RenbeTix.SHPenExternal.Print.ColorTypes GetSelectedColor(ColorModeSettings selectedColorSettings)
        {
            Sharp.RenbeTix.SHPenExternal.Print.ColorTypes colorMode = Sharp.RenbeTix.SHPenExternal.Print.ColorTypes.Color;

            switch (selectedColorSettings)
            {
                case ColorModeSettings.Color:
                    colorMode = Sharp.RenbeTix.SHPenExternal.Print.ColorTypes.Color;
                    break;

                case ColorModeSettings.BlackAndWhite:
                    colorMode = Sharp.RenbeTix.SHPenExternal.Print.ColorTypes.Monochrome;
                    break;
            }
            return colorMode;
        }

        /// <summary>
        /// Converts the submenu print style into the print library's DuplexTypes. Values not listed
        /// fall back to Simplex, the starting value.
        /// </summary>
        private Sharp.RenbeTix.SHPenExternal.Print.DuplexTypes GetSelectedDuplex(PrintStyleSettings selectedDuplex)
        {
            Sharp.RenbeTix.SHPenExternal.Print.DuplexTypes duplexMode = Sharp.RenbeTix.SHPenExternal.Print.DuplexTypes.Simplex;

            switch (selectedDuplex)
            {
                case PrintStyleSettings.Single:
                    duplexMode = Sharp.RenbeTix.SHPenExternal.Print.DuplexTypes.Simplex;
                    break;

                case PrintStyleSettings.HorizontalDuplex:
                    duplexMode = Sharp.RenbeTix.SHPenExternal.Print.DuplexTypes.Horizontal;
                    break;

                case PrintStyleSettings.VerticalDuplex:
                    duplexMode = Sharp.RenbeTix.SHPenExternal.Print.DuplexTypes.Vertical;
                    break;
            }
            return duplexMode;
        }

        /// <summary>
        /// Runs handlerSave inside a modal progress window owned by this window and returns true
        /// only when the handler reports 1. The slot order of p_parameters must match the casts in
        /// handlerSave.
        /// </summary>
        protected virtual bool ProgreessForSaveNote(string filePath, FileTypes fileFormat, Collection<PageId> pageIds, bool idEditClear = true)
        {
            // The WPF window handle is wrapped as a WinForms IWin32Window so the progress form can
            // use this window as its owner.
            Forms.IWin32Window p_owner = new LibProgressWindow.WindowWrapper(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            object[] p_parameters = new object[4];
            p_parameters[0] = filePath;
            p_parameters[1] = fileFormat;
            p_parameters[2] = pageIds;
            p_parameters[3] = idEditClear;
            // Computed for every format but used only on the else branch, where an empty rectangle
            // selects the overload without an area.
            System.Drawing.Rectangle maxMeterArea = GetChildWindowArea();
            int iRet;
            // Format values 2 through 5, compared as integers, use the overload with the handler
            // first and no area. All other values go through the area check below.
            if ((int)fileFormat > 1 && (int)fileFormat < 6)
            {
                iRet = LibProgressWindow.LibProgressWindow.WithProgress(new LibProgressWindow.FormProgress.RequestedHandler(this.handlerSave), p_parameters, p_owner);
            }
            else
            {
                // When GetChildWindowArea returns Rectangle.Empty, the progress window opens
                // without a size limit.
                if (System.Drawing.Rectangle.Empty == maxMeterArea)
                {
                    iRet = LibProgressWindow.LibProgressWindow.WithProgress(p_owner, new LibProgressWindow.FormProgress.RequestedHandler(this.handlerSave), p_parameters);
                }
                else
                {
                    // The area's position is kept, but its size becomes the wide-board working
                    // area divided by the DPI scale. For example, a 3840 by 2160 area at scale 1.5
                    // becomes 2560 by 1440. The monitor count is also passed.
                    System.Windows.Size wideBoardSize = TokorotenUtilityClass.GetWideBoardWorkingArea();
                    maxMeterArea.Width = (int)(wideBoardSize.Width / ScalingFactorForDPI.X);
                    maxMeterArea.Height = (int)(wideBoardSize.Height / ScalingFactorForDPI.Y);
                    iRet = LibProgressWindow.LibProgressWindow.WithProgress(p_owner, maxMeterArea, new LibProgressWindow.FormProgress.RequestedHandler(this.handlerSave), p_parameters,TokorotenUtilityClass.GetWideBoardMonitorsCount());
                }
            }
            // Any result other than exactly 1, including a cancelled or failed run, counts as
            // failure.
            if (iRet != 1) return false;
            return true;
        }

        /// <summary>
        /// Unpacks slots 0 to 3 in the order ProgreessForSaveNote fills them and saves through the
        /// note controller. A failed cast or a thrown save both give 0.
        /// </summary>
        int handlerSave(object p)
        {
            try
            {
                object[] p_params = (object[])p;
                string filePath = (string)p_params[0];
                FileTypes fileFormat = (FileTypes)p_params[1];
                Collection<PageId> pageIds = (Collection<PageId>)p_params[2];
                bool idEditClear = (bool)p_params[3];
                this.noteController.SaveNote(filePath, fileFormat, pageIds, idEditClear);
                return 1;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Same as ProgreessForSaveNote, but for transparent-board notes with a background image,
        /// and always opened without a size area. In this array the image is at slot 3 and the
        /// edit-clear flag at slot 4.
        /// </summary>
        private bool ProgreessForSaveTransparentBoardNote(string filePath, FileTypes fileFormat, Collection<PageId> pageIds, System.Windows.Media.Imaging.BitmapSource transparentBoardBackgroundImage = null, bool idEditClear = true)
        {
            Forms.IWin32Window p_owner = new LibProgressWindow.WindowWrapper(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            object[] p_parameters = new object[5];
            p_parameters[0] = filePath;
            p_parameters[1] = fileFormat;
            p_parameters[2] = pageIds;
            p_parameters[3] = transparentBoardBackgroundImage;
            p_parameters[4] = idEditClear;
            int iRet = LibProgressWindow.LibProgressWindow.WithProgress(p_owner, new LibProgressWindow.FormProgress.RequestedHandler(this.handlerSaveTransparentBoardNote), p_parameters);
            if (iRet != 1) return false;
            return true;
        }

        /// <summary>
        /// Reads the five slots in ProgreessForSaveTransparentBoardNote's order. A null image casts
        /// without error, and any exception gives 0.
        /// </summary>
        int handlerSaveTransparentBoardNote(object p)
        {
            try
            {
                object[] p_params = (object[])p;
                string filePath = (string)p_params[0];
                FileTypes fileFormat = (FileTypes)p_params[1];
                Collection<PageId> pageIds = (Collection<PageId>)p_params[2];
                System.Windows.Media.Imaging.BitmapSource transparentBoardBackgroundImage = (System.Windows.Media.Imaging.BitmapSource)p_params[3];
                bool idEditClear = (bool)p_params[4];
                this.noteController.SaveTransparentBoardNote(filePath, fileFormat, pageIds, transparentBoardBackgroundImage, idEditClear);
                return 1;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Runs handlerSaveToDataCabinateOnline in a progress window. Its array layout is shared by
        /// all four online savers: event args, file type, page ids, background, edit-clear flag.
        /// </summary>
        private bool ProgressSaveToDataCabinateOnline(SaveSubmenuControl.SavePropertyEventArgs savePropertyEventArgs, FileTypes fileType, 
            Collection<PageId> savePageIdList, BitmapImage transperentBoardBackground = null, bool isEditClear = true)
        {
           
            Forms.IWin32Window p_owner = new LibProgressWindow.WindowWrapper(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            object[] p_parameters = new object[5];
            p_parameters[0] = savePropertyEventArgs;
            p_parameters[1] = fileType;
            p_parameters[2] = savePageIdList;
            p_parameters[3] = transperentBoardBackground;
            p_parameters[4] = isEditClear;
            int iRet = LibProgressWindow.LibProgressWindow.WithProgress(p_owner, new LibProgressWindow.FormProgress.RequestedHandler(this.handlerSaveToDataCabinateOnline), p_parameters);
            if (iRet != 1) return false;
            return true;
        }

        /// <summary>
        /// Runs handlerSaveToGoogleDriveOnline with the shared five-slot layout. It returns true
        /// only when the handler returns 1.
        /// </summary>
        private bool ProgressSaveToGoogleDriveOnline(SaveSubmenuControl.SavePropertyEventArgs savePropertyEventArgs, FileTypes fileType,
            Collection<PageId> savePageIdList, BitmapImage transperentBoardBackground = null, bool idEditClear = true)
        {
            Forms.IWin32Window p_owner = new LibProgressWindow.WindowWrapper(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            object[] p_parameters = new object[5];
            p_parameters[0] = savePropertyEventArgs;
            p_parameters[1] = fileType;
            p_parameters[2] = savePageIdList;
            p_parameters[3] = transperentBoardBackground;
            p_parameters[4] = idEditClear;
            int iRet = LibProgressWindow.LibProgressWindow.WithProgress(p_owner, new LibProgressWindow.FormProgress.RequestedHandler(this.handlerSaveToGoogleDriveOnline), p_parameters);
            if (iRet != 1) return false;
            return true;
        }

        /// <summary>
        /// Runs handlerSaveToSharePointOnline with the shared five-slot layout. An upload failure
        /// reaches the caller as false.
        /// </summary>
        private bool ProgressSaveToSharePointOnline(SaveSubmenuControl.SavePropertyEventArgs savePropertyEventArgs, FileTypes fileType,
            Collection<PageId> savePageIdList, BitmapImage transperentBoardBackground = null, bool idEditClear = true)
        {
            Forms.IWin32Window p_owner = new LibProgressWindow.WindowWrapper(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            object[] p_parameters = new object[5];
            p_parameters[0] = savePropertyEventArgs;
            p_parameters[1] = fileType;
            p_parameters[2] = savePageIdList;
            p_parameters[3] = transperentBoardBackground;
            p_parameters[4] = idEditClear;
            int iRet = LibProgressWindow.LibProgressWindow.WithProgress(p_owner, new LibProgressWindow.FormProgress.RequestedHandler(this.handlerSaveToSharePointOnline), p_parameters);
            if (iRet != 1) return false;
            return true;
        }

        /// <summary>
        /// Runs handlerSaveToOneDriveOnline with the shared five-slot layout. It returns true only
        /// for a handler result of 1.
        /// </summary>
        private bool ProgressSaveToOneDriveOnline(SaveSubmenuControl.SavePropertyEventArgs savePropertyEventArgs, FileTypes fileType,
            Collection<PageId> savePageIdList, BitmapImage transperentBoardBackground = null, bool idEditClear = true)
        {
            Forms.IWin32Window p_owner = new LibProgressWindow.WindowWrapper(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            object[] p_parameters = new object[5];
            p_parameters[0] = savePropertyEventArgs;
            p_parameters[1] = fileType;
            p_parameters[2] = savePageIdList;
            p_parameters[3] = transperentBoardBackground;
            p_parameters[4] = idEditClear;
            int iRet = LibProgressWindow.LibProgressWindow.WithProgress(p_owner, new LibProgressWindow.FormProgress.RequestedHandler(this.handlerSaveToOneDriveOnline), p_parameters);
            if (iRet != 1) return false;
            return true;
        }

        /// <summary>
        /// Unpacks the shared layout and calls SaveToGoogleDriveOnline. The SHPenException thrown
        /// on a failed upload is caught here and becomes 0.
        /// </summary>
        int handlerSaveToGoogleDriveOnline(object p)
        {
            try
            {
                object[] p_params = (object[])p;
                SaveSubmenuControl.SavePropertyEventArgs savePropertyEventArgs = (SaveSubmenuControl.SavePropertyEventArgs)p_params[0];
                FileTypes fileType = (FileTypes)p_params[1];
                Collection<PageId> savePageIdList = (Collection<PageId>)p_params[2];
                BitmapImage transperentBoardBackground = (BitmapImage)p_params[3];
                bool isEditClear = (bool)p_params[4];
                this.SaveToGoogleDriveOnline(savePropertyEventArgs, fileType, savePageIdList, transperentBoardBackground, isEditClear);
                return 1;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Unpacks the shared layout and calls SaveToSharePointOnline. Any exception, including a
        /// failed upload, becomes 0.
        /// </summary>
        int handlerSaveToSharePointOnline(object p)
        {
            try
            {
                object[] p_params = (object[])p;
                SaveSubmenuControl.SavePropertyEventArgs savePropertyEventArgs = (SaveSubmenuControl.SavePropertyEventArgs)p_params[0];
                FileTypes fileType = (FileTypes)p_params[1];
                Collection<PageId> savePageIdList = (Collection<PageId>)p_params[2];
                BitmapImage transperentBoardBackground = (BitmapImage)p_params[3];
                bool isEditClear = (bool)p_params[4];
                this.SaveToSharePointOnline(savePropertyEventArgs, fileType, savePageIdList, transperentBoardBackground, isEditClear);
                return 1;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Unpacks the shared layout and calls SaveToOneDriveOnline. Any exception, including a
        /// failed upload, becomes 0.
        /// </summary>
        int handlerSaveToOneDriveOnline(object p)
        {
            try
            {
                object[] p_params = (object[])p;
                SaveSubmenuControl.SavePropertyEventArgs savePropertyEventArgs = (SaveSubmenuControl.SavePropertyEventArgs)p_params[0];
                FileTypes fileType = (FileTypes)p_params[1];
                Collection<PageId> savePageIdList = (Collection<PageId>)p_params[2];
                BitmapImage transperentBoardBackground = (BitmapImage)p_params[3];
                bool isEditClear = (bool)p_params[4];
                this.SaveToOneDriveOnline(savePropertyEventArgs, fileType, savePageIdList, transperentBoardBackground, isEditClear);
                return 1;
            }
            catch
            {
                return 0;
            }
        }


        /// <summary>
        /// Saves locally into a temp folder, uploads the result to SharePoint, and removes the
        /// folder. It expects at least one entry in the dialog's FileList.
        /// </summary>
        private void SaveToSharePointOnline(SaveSubmenuControl.SavePropertyEventArgs savePropertyEventArgs, FileTypes fileType,
            Collection<PageId> savePageIdList, BitmapImage transperentBoardBackground = null, bool idEditClear = true)
        {
            string fileName = System.IO.Path.GetFileName(savePropertyEventArgs.CustomFileDialogResult.result.FileList[0]);
            string tempFolder = Globals.GetTempFolder(true);
            string tempFilePath = System.IO.Path.Combine(tempFolder, fileName);
            // Takes the transparent-board save only when the isTransparent field is set and a
            // background was passed. Otherwise it does a plain save.
            if (isTransparent && transperentBoardBackground != null)
            {
                noteController.SaveTransparentBoardNote(tempFilePath, fileType, savePageIdList, transperentBoardBackground, idEditClear);
            }
            else
            {
                noteController.SaveNote(tempFilePath, fileType, savePageIdList, idEditClear);
            }
            // Check if multiple files were saved.
            DirectoryInfo dir = new DirectoryInfo(tempFolder);
            // Every file now in the temp folder is counted, so one note save can lead to several
            // uploads.
            FileInfo[] getFilesInfo = dir.GetFiles();
            string saveFile = string.Empty;
            string onlineFilePath = savePropertyEventArgs.filePath;
            // For non-image formats each pass uploads the same tempFilePath to the same
            // onlineFilePath, so a folder holding one file gives one upload.
            for (int iFiles = 0; iFiles < getFilesInfo.Count(); iFiles++)
            {
                saveFile = tempFilePath;
                // if multiple files found then get all the file paths to save it on respective location
                if (fileType == FileTypes.Jpeg || fileType == FileTypes.Png || fileType == FileTypes.Tiff)
                {
                    // For image formats each temp file is uploaded next to the target. The last
                    // path segment and its separator are cut off, then the temp file's name is
                    // appended. For example, "Docs/note.png" with a temp file page2.png becomes
                    // "Docs/page2.png".
                    saveFile = tempFolder + "/" + getFilesInfo[iFiles].ToString();
                    // Get the folder path of last file replace folder path of sharepoint file with last file withoutextension and file path.
                    onlineFilePath = onlineFilePath.Remove(onlineFilePath.Length - 1 - System.IO.Path.GetFileName(onlineFilePath).Length) + "/" + System.IO.Path.GetFileName(saveFile);

                }
                // A failed upload deletes the temp folder before throwing, so nothing is left
                // behind. The handler turns the exception into 0.
                bool isFileUploaded = Globals.UploadFileOnSharePoint(savePropertyEventArgs.CustomFileDialogResult.sharePointStorage,
                    saveFile, onlineFilePath);
                if (!isFileUploaded)
                {
                    Globals.DeleteFolder(tempFolder);
                    throw new SHPenException(SHPenException.Errors.FileAccess);
                }
            }
            // Reached only when every upload succeeded.
            Globals.DeleteFolder(tempFolder);

        }

        /// <summary>
        /// Same flow as SaveToSharePointOnline, but uploads through the OneDrive storage object.
        /// </summary>
        private void SaveToOneDriveOnline(SaveSubmenuControl.SavePropertyEventArgs savePropertyEventArgs, FileTypes fileType,
            Collection<PageId> savePageIdList, BitmapImage transperentBoardBackground = null, bool idEditClear = true)
        {
            string fileName = System.IO.Path.GetFileName(savePropertyEventArgs.CustomFileDialogResult.result.FileList[0]);
            string tempFolder = Globals.GetTempFolder(true);
            string tempFilePath = System.IO.Path.Combine(tempFolder, fileName);
            // The transparent-board save needs both the isTransparent field and a non-null
            // background.
            if (isTransparent && transperentBoardBackground != null)
            {
                noteController.SaveTransparentBoardNote(tempFilePath, fileType, savePageIdList, transperentBoardBackground, idEditClear);
            }
            else
            {
                noteController.SaveNote(tempFilePath, fileType, savePageIdList, idEditClear);
            }
            // Check if multiple files were saved.
            DirectoryInfo dir = new DirectoryInfo(tempFolder);
            // Every file found in the temp folder after the save is uploaded on its own pass.
            FileInfo[] getFilesInfo = dir.GetFiles();
            string saveFile = string.Empty;
            string onlineFilePath = savePropertyEventArgs.filePath;
            for (int iFiles = 0; iFiles < getFilesInfo.Count(); iFiles++)
            {
                saveFile = tempFilePath;
                // if multiple files found then get all the file paths to save it on respective location
                if (fileType == FileTypes.Jpeg || fileType == FileTypes.Png || fileType == FileTypes.Tiff)
                {
                    // Unlike the SharePoint version, the folder part and file name are joined with
                    // Path.Combine. On Windows this inserts a backslash, so "Docs/note.png" and
                    // page2.png give "Docs\page2.png".
                    saveFile = tempFolder + "/" + getFilesInfo[iFiles].ToString();
                    // Get the folder path of last file replace folder path of onedrive file with last file withoutextension and file path.
                    onlineFilePath = System.IO.Path.Combine(onlineFilePath.Remove(onlineFilePath.Length - 1 - System.IO.Path.GetFileName(onlineFilePath).Length), System.IO.Path.GetFileName(saveFile));
                }
                // A failed upload removes the temp folder and throws FileAccess, which
                // handlerSaveToOneDriveOnline turns into 0.
                bool isFileUploaded = Globals.UploadFileOnOneDrive(savePropertyEventArgs.CustomFileDialogResult.oneDriveStorage,
                    saveFile, onlineFilePath);
                if (!isFileUploaded)
                {
                    Globals.DeleteFolder(tempFolder);
                    throw new SHPenException(SHPenException.Errors.FileAccess);
                }
            }
            Globals.DeleteFolder(tempFolder);

        }

        /// <summary>
        /// Same temp-folder flow as the other online savers. Here the file name comes from the
        /// dialog's LastFolder, and the name is also passed to the upload call.
        /// </summary>
        private void SaveToGoogleDriveOnline(SaveSubmenuControl.SavePropertyEventArgs savePropertyEventArgs, FileTypes fileType,
            Collection<PageId> savePageIdList, BitmapImage transperentBoardBackground = null, bool idEditClear = true)
        {
            Sharp.CustomDialog.DialogResult dlgResult = savePropertyEventArgs.CustomFileDialogResult.result;
            // The name is whatever follows the LastFolder prefix in the first FileList entry, so
            // FileList[0] must start with LastFolder.
            string fileName = dlgResult.FileList[0].Remove(0, dlgResult.LastFolder.Length);
            string tempFolder = Globals.GetTempFolder(true);
            string tempFilePath = System.IO.Path.Combine(tempFolder, fileName);
            if (isTransparent && transperentBoardBackground != null)
            {
                noteController.SaveTransparentBoardNote(tempFilePath, fileType, savePageIdList, transperentBoardBackground, idEditClear);
            }
            else
            {
                noteController.SaveNote(tempFilePath, fileType, savePageIdList, idEditClear);
            }
            // Check if multiple files were saved.
            DirectoryInfo dir = new DirectoryInfo(tempFolder);
            FileInfo[] getFilesInfo = dir.GetFiles();
            string saveFile = string.Empty;
            string onlineFilePath = savePropertyEventArgs.filePath;
            for (int iFiles = 0; iFiles < getFilesInfo.Count(); iFiles++)
            {
                saveFile = tempFilePath;
                // if multiple files found then get all the file paths to save it on respective location
                if (fileType == FileTypes.Jpeg || fileType == FileTypes.Png || fileType == FileTypes.Tiff)
                {
                    // The online path is trimmed by fileName's length plus one separator, not by
                    // its own last segment. fileName is then reset to the current temp file, so
                    // the next pass trims that file's name.
                    saveFile = tempFolder + "/" + getFilesInfo[iFiles].ToString();
                    // Get the folder path of last file replace folder path of google drive file with last file withoutextension and file path.
                    onlineFilePath = onlineFilePath.Remove(onlineFilePath.Length - 1 - fileName.Length) + "/" + System.IO.Path.GetFileName(saveFile);
                    fileName = getFilesInfo[iFiles].ToString();
                }
                // The fourth argument is the current fileName: the dialog name for non-image
                // formats, or the temp file's string form for images.
                bool isFileUploaded = Globals.UploadFileOnGoogleDrive(savePropertyEventArgs.CustomFileDialogResult.googleDriveStorage,
                     saveFile, onlineFilePath, fileName);
                if (!isFileUploaded)
                {
                    Globals.DeleteFolder(tempFolder);
                    throw new SHPenException(SHPenException.Errors.FileAccess);
                }
            }
            // Reached only after every file uploaded. A failed upload has already deleted the
            // folder and thrown.
            Globals.DeleteFolder(tempFolder);
        }

        /// <summary>
        /// Unpacks the shared five-slot layout and calls SaveToDataCabinateOnline, returning 1 when
        /// it finishes and 0 on any exception.
        /// </summary>
        int handlerSaveToDataCabinateOnline(object p)
        {
            try
            {
                object[] p_params = (object[])p;
                SaveSubmenuControl.SavePropertyEventArgs savePropertyEventArgs = (SaveSubmenuControl.SavePropertyEventArgs)p_params[0];
                FileTypes fileType = (FileTypes)p_params[1];
                Collection<PageId> savePageIdList = (Collection<PageId>)p_params[2];
                BitmapImage transperentBoardBackground = (BitmapImage)p_params[3];
                bool isEditClear = (bool)p_params[4];
                this.SaveToDataCabinateOnline(savePropertyEventArgs, fileType, savePageIdList, transperentBoardBackground, isEditClear);
                return 1;
            }
            catch
            {
                return 0;
            }
        }
    }
}
