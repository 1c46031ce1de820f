/*
 * Carries out the actions chosen from the all-function square menu: opening files as a merge or as
 * new, emailing the notes as a PDF, importing images, area zoom, the four save variants, clearing
 * the sheet, the magnifier and the spotlight. Most actions end by calling UnloadSubmenu on every
 * non-null entry of the square menu's subMenuControlList, and many then call ZoomOut. The save
 * actions share one pattern: they fill in the save event args and hand them to the Save submenu's
 * Action. Several methods read shared window state such as noteController, currentPageId,
 * IsTransparent and isOpenmessageBox.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using SquareMenu;
using GallaVan;
using PenSoft.StickyNotes;

using Point = System.Windows.Point;
using Application = System.Windows.Application;

namespace PenSoft
{

    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Closes every loaded submenu of the given menu, puts the menu back into its previousMode
        /// with -1, false and no icon, then zooms it out.
        /// </summary>
        private static void UnloadSubmenuFromAllFunctions(Squaremenu squareMenu)
        {
            // ToList copies the key/value pairs into a list first, so the loop runs over that copy
            // and not over the dictionary itself. Entries whose control is null are skipped.
            squareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null)
                {
                    p.Value.UnloadSubmenu();
                }
            });
            squareMenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.squareMenuControl.previousMode, -1, false, null);
            squareMenu.squareMenuControl.ZoomOut();
        }

        //----------------------------------------------------------------
        private void LoadAllSquaremenu()
        {
            // Goes through the application-wide squareMenuList, loads every submenu control of
            // each menu, and then resolves a dummy pen selection into a real pen control.
            foreach (KeyValuePair<int, Squaremenu> duplicateMenu in ((App)Application.Current).squareMenuList)
            {
                // The entry with key 0 is skipped, so only the other menus in the list are
                // processed here.
                if (duplicateMenu.Key != 0)
                {                    
                    LoadAllSubmenuControl(duplicateMenu.Value);
                    // A DummySubmenuControl is replaced only when its DisplayTitle matches Pen1,
                    // Pen2 or Pen3. If none of them match, the dummy stays selected.
                    if (duplicateMenu.Value.squareMenuControl.SelectedPenSubmenuControl is DummySubmenuControl)
                    {
                        // The pens are tried in order. For example, if the dummy's title equals
                        // the Pen2 control's title, the Pen1 test fails, the Pen2 test succeeds,
                        // and the Pen2 control becomes the selection, so Pen3 is never checked.
                        if (this.CreateSubmenuControl(duplicateMenu.Value, Squaremenu.SubSquareMenu.Pen1).DisplayTitle.Equals(duplicateMenu.Value.squareMenuControl.SelectedPenSubmenuControl.DisplayTitle))
                        {
                            duplicateMenu.Value.squareMenuControl.SelectedPenSubmenuControl = this.CreateSubmenuControl(duplicateMenu.Value, Squaremenu.SubSquareMenu.Pen1);
                        }
                        else if (this.CreateSubmenuControl(duplicateMenu.Value, Squaremenu.SubSquareMenu.Pen2).DisplayTitle.Equals(duplicateMenu.Value.squareMenuControl.SelectedPenSubmenuControl.DisplayTitle))
                        {
                            duplicateMenu.Value.squareMenuControl.SelectedPenSubmenuControl = this.CreateSubmenuControl(duplicateMenu.Value, Squaremenu.SubSquareMenu.Pen2);
                        }
                        else if (this.CreateSubmenuControl(duplicateMenu.Value, Squaremenu.SubSquareMenu.Pen3).DisplayTitle.Equals(duplicateMenu.Value.squareMenuControl.SelectedPenSubmenuControl.DisplayTitle))
                        {
                            duplicateMenu.Value.squareMenuControl.SelectedPenSubmenuControl = this.CreateSubmenuControl(duplicateMenu.Value, Squaremenu.SubSquareMenu.Pen3);
                        }                        
                    }                    
                }
            }
        }
        //----------------------------------------------------------------
        private void PerformAllFunctionOpenMerg(Squaremenu squareMenu, System.Collections.Generic.IDictionary<Squaremenu.SubSquareMenu, SquareMenu.ISMSubmenuControl> subSquareMenuList)
        {            
            ((subSquareMenuList[Squaremenu.SubSquareMenu.Folder] as FolderSubmenuControl)).propEventArgs.IsMerge = true;
            ((subSquareMenuList[Squaremenu.SubSquareMenu.Folder] as FolderSubmenuControl)).OnOpenFiles(subSquareMenuList[Squaremenu.SubSquareMenu.Folder]);
            // This method differs from PerformAllFunctionOpenNewly only in setting IsMerge to true
            // before calling OnOpenFiles. After the open call returns, all submenus are unloaded.
            squareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null)
                {
                    p.Value.UnloadSubmenu();
                }
            });
        }
        /// <summary>
        /// Same sequence as the merge variant, except IsMerge is set to false before the folder
        /// control's OnOpenFiles runs.
        /// </summary>
        private void PerformAllFunctionOpenNewly(Squaremenu squareMenu, System.Collections.Generic.IDictionary<Squaremenu.SubSquareMenu, SquareMenu.ISMSubmenuControl> subSquareMenuList)
        {
            ((subSquareMenuList[Squaremenu.SubSquareMenu.Folder] as FolderSubmenuControl)).propEventArgs.IsMerge = false;
            ((subSquareMenuList[Squaremenu.SubSquareMenu.Folder] as FolderSubmenuControl)).OnOpenFiles(subSquareMenuList[Squaremenu.SubSquareMenu.Folder]);
            // The submenus are unloaded only after OnOpenFiles has returned.
            squareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null)
                {
                    p.Value.UnloadSubmenu();
                }
            });
        }
        //----------------------------------------------------------------

        private void PerformSendEmail(Squaremenu squareMenu)
        {
            // Pages are fetched in ascending order. The PDF is built only when at least one page
            // exists, and no email is sent when ConvertToPdf returns null.
            Collection<PageId> pages = noteController.GetSortedPages(Sharp.RenbeTix.SHPenData.Types.SortTypes.Ascending);
            if( pages != null && pages.Count > 0)
            {
                string pdfpath = ConvertToPdf(pages, true);
                if (pdfpath != null)
                {
                    try
                    {
                        // The handle of the window that hosts this control is passed to SendEmail.
                        // This call passes false and -1, whereas handlerPerformSendEmail passes
                        // true and a computed monitor index. Any exception is swallowed, so the
                        // menu still unloads and zooms out.
                        IntPtr handle = new WindowInteropHelper(Window.GetWindow(this)).Handle;
                        SendEmail(pdfpath, handle, false, -1);
                    }
                    catch { }
                }
            }            
            // Unloading and zooming out happen whether or not there were pages to send.
            squareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null)
                {
                    p.Value.UnloadSubmenu();
                }
            });
            squareMenu.squareMenuControl.ZoomOut();
        }

        /// <summary>
        /// The base version returns an empty rectangle, which equals default(Rectangle).
        /// PerformSendEmailWthProgress then uses the WithProgress overload that takes no position.
        /// An override that returns a non-empty area makes it use the positioned overload instead.
        /// </summary>
        public virtual System.Drawing.Rectangle GetChildWindowArea() { return new System.Drawing.Rectangle(); }
        private void PerformSendEmailWthProgress(Squaremenu squareMenu)
        {
            // A progress-window version of PerformSendEmail. SendEmail runs inside
            // handlerPerformSendEmail under LibProgressWindow rather than directly on this path.
            Collection<PageId> pages = noteController.GetSortedPages(Sharp.RenbeTix.SHPenData.Types.SortTypes.Ascending);
            if (pages != null && pages.Count > 0)
            {
                // Here the submenus are unloaded and the menu zoomed out only when there are
                // pages. With no pages, this method leaves the menu as it is.
                squareMenu.subMenuControlList.ToList().ForEach(p =>
                {
                    if (p.Value != null)
                    {
                        p.Value.UnloadSubmenu();
                    }
                });
                squareMenu.squareMenuControl.ZoomOut();
                // Nothing is converted or sent unless Globals.CheckMailServerSettings returns
                // true.
                if (Globals.CheckMailServerSettings(this))
                {
                    string pdfpath = ConvertToPdf(pages, true);
                    if (pdfpath != null)
                    {
                        try
                        {
                            System.Drawing.Rectangle realtivePosition = GetChildWindowArea();
                            IntPtr handle = new WindowInteropHelper(Window.GetWindow(this)).Handle;
                            System.Windows.Forms.IWin32Window parent = new LibProgressWindow.WindowWrapper(handle);
                            // The order of this array must match the casts in
                            // handlerPerformSendEmail: index 0 is the IntPtr handle, index 1 is
                            // the PDF path, and index 2 is the double left margin.
                            object[] paras = new object[] { handle, pdfpath , PSNoteManager.Margin.Left};
                            // Comparing with default(Rectangle) selects the WithProgress overload;
                            // see GetChildWindowArea.
                            if ((realtivePosition == default(System.Drawing.Rectangle)))
                            {
                                LibProgressWindow.LibProgressWindow.WithProgress(parent, handlerPerformSendEmail, paras);
                            }
                            else
                            {
                                LibProgressWindow.LibProgressWindow.WithProgress(parent, realtivePosition, handlerPerformSendEmail, paras);
                            }
                            // The usage entry is written only if WithProgress returns without
                            // throwing. Any exception skips it and is swallowed.
                            App.UsageLog.TrackGeneric("\"Send Email\" is executed");
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Progress callback that unpacks the parameter array built in PerformSendEmailWthProgress.
        /// It returns 1 after sending, or when the path is null, and returns 0 if anything throws,
        /// including a failed cast.
        /// </summary>
        private int handlerPerformSendEmail(object p)
        {
            try
            {
                object[] items = (object[])p;
                IntPtr handle = (IntPtr)items[0];
                string pdfpath = (string)items[1];
                // The left margin is turned into a monitor index by MainTab.GetMonitorIndex, and
                // that index is passed to SendEmail with true.
                double progressWindowLeftMargin = (double)items[2];
                if (pdfpath != null)
                {
                    int monitorIndex = MainTab.GetMonitorIndex(progressWindowLeftMargin);
                    SendEmail(pdfpath, handle, true, monitorIndex);
                }
                return 1;
            }
            catch { return 0; }
            
        }

        //----------------------------------------------------------------

        private void PerformImportImages(Squaremenu squareMenu)
        {
            // When ImportImageNotifier is not visible, images come from the TWAIN helper through a
            // temporary folder. When it is visible, they are read from the shared JPEG folder
            // under CommonApplicationData.
            if (ImportImageNotifier.Visibility != Visibility.Visible)
            {
                //----------Code for Twain Import Interface-----------
                string TempFolder = Globals.GetAppDataFolder().TrimEnd(new char[] { '\\' }) + @"\Temp\TWAIN";
                // TrimEnd removes a trailing backslash first, so "X\" plus "\Temp\TWAIN" becomes
                // "X\Temp\TWAIN" and not "X\\Temp\TWAIN". CreateDirectory does nothing if the
                // folder already exists.
                System.IO.Directory.CreateDirectory(TempFolder);

                Globals.CreatePensoftFolder();
                // The folder was just created, so this check passes unless it was removed in
                // between.
                if (System.IO.Directory.Exists(TempFolder))
                {
                    squareMenu.subMenuControlList.ToList().ForEach(p =>
                    {
                        if (p.Value != null)
                        {
                            p.Value.UnloadSubmenu();
                        }
                    });
                    try
                    {
                        IntPtr handle = new WindowInteropHelper(Window.GetWindow(this)).Handle;
                        // Any exception from the TWAIN helper is swallowed. The folder is still
                        // scanned, so whatever files are there get imported.
                        Globals.RunTwainApp(TempFolder, handle);
                    }
                    catch { }
                    squareMenu.squareMenuControl.ZoomOut();
                    string[] files = Directory.GetFiles(TempFolder);
                    // The sort is ordinal and ignores case, so "img10" comes before "IMG2". Import
                    // order follows these character-by-character file names.
                    Array.Sort(files, StringComparer.OrdinalIgnoreCase);
                    List<string> lstImageFiles = files.ToList();
                    if (lstImageFiles.Count > 0)
                    {
                        // TWAIN imports pass an empty end-file list.
                        ImportImageFiles(lstImageFiles, new List<string>(), false, false, 0);
                    }
                    // The temporary folder is deleted after the import, whether or not any files
                    // were found.
                    Globals.DeleteFolder(TempFolder);
                    return;
                }
            }
            else
            {
                try
                {
                    // A missing folder or any other exception on this path is swallowed, so
                    // nothing is imported.
                    string[] files = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Sharp\PenSoftware\JPEG");
                    Array.Sort(files, StringComparer.OrdinalIgnoreCase);
                    List<string> lstImageFiles = files.ToList();
                    if (lstImageFiles.Count > 0)
                    {
                        List<string> endFiles = new List<string>();
                        foreach (string f in lstImageFiles)
                        {
                            // The extension is lower-cased before the comparison, so a file ending
                            // in ".END" is also collected as an end file.
                            if (Path.GetExtension(f).ToLowerInvariant() == ".end" && File.Exists(f))
                            { endFiles.Add(f); }
                        }
                        // The full sorted list goes through convertPDFtoPNG, and its result is
                        // imported together with the collected .end files.
                        List<string> lstActualFiles = convertPDFtoPNG(lstImageFiles);
                        ImportImageFiles(lstActualFiles, endFiles, false, false, 0);
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Creates the AreaZoom control on first use, sets the magnifier background, switches the
        /// menu into AreaZoomMode with that control's icon, then zooms out and unloads all
        /// submenus.
        /// </summary>
        private void PerformAreaZoom(Squaremenu squareMenu, System.Collections.Generic.IDictionary<Squaremenu.SubSquareMenu, SquareMenu.ISMSubmenuControl> subSquareMenuList)
        {
            if (subSquareMenuList[Squaremenu.SubSquareMenu.AreaZoom] == null)
            {
                subSquareMenuList[Squaremenu.SubSquareMenu.AreaZoom] = this.CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.AreaZoom);
            }
            SetMagnifierBackground();
            squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.AreaZoomMode, -1, false, squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AreaZoom].IconImage);
            squareMenu.squareMenuControl.ZoomOut();
            squareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null)
                {
                    p.Value.UnloadSubmenu();
                }
            });
            // The two branches are exclusive. With BigPad2 pen on and the square menu style, every
            // square menu takes the area-zoom icon. With only the square menu style,
            // SetOperationalMode is called with 0. Any other menu style does neither.
            if (IsBigPad2PenOn && App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.SquareMenu)
            {
                SetAllSquaremenuMode(squareMenu, squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AreaZoom].IconImage);
            }
            else if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.SquareMenu)
            {
                SetOperationalMode(SquareMenu.SquareMenuMode.AreaZoomMode, 0);
            }
        }

        /// <summary>
        /// Sets the centre icon of the menu to the icon of the control built for ModetobeSet. A
        /// null control leaves the icon and the indicator settings unchanged.
        /// </summary>
        internal void SetSquareMenuCenterIcon(Squaremenu squareMenu, Squaremenu.SubSquareMenu ModetobeSet)
        {
            SquareMenu.ISMSubmenuControl modeControl = CreateSubmenuControl(squareMenu, ModetobeSet);
            if (modeControl != null)
            {
                squareMenu.squareMenuControl.SetSelectedCenterIcon(modeControl.IconImage);
                SetSquareMenuIndicatorSettings(squareMenu);
            }
        }

        /// <summary>
        /// Wraps the event's filePath in a one-entry local-storage dialog result with empty strings
        /// for the remaining two arguments. IsClosing is set to false, and the args are passed on
        /// to SavePropertySubMenu_SavePropertyChanged as if the save dialog had produced them.
        /// </summary>
        private void PerformCustomSave(object sender, Squaremenu squareMenu, SaveSubmenuControl.SavePropertyEventArgs savePropEventArgs)
        {
            MyDialogResult myresult = new MyDialogResult();
            myresult.result = new Sharp.CustomDialog.DialogResult(new Collection<string> { savePropEventArgs.filePath }, Sharp.CustomDialog.DialogResult.StorageType.LocalStorage, "", "");
            savePropEventArgs.CustomFileDialogResult = myresult;
            savePropEventArgs.IsClosing = false;
            SavePropertySubMenu_SavePropertyChanged(sender, savePropEventArgs);
        }

        /// <summary>
        /// The four save methods differ only in canOverwrite and FileType: PDF without overwrite;
        /// an image in the sheet settings' file type without overwrite; Swso or Swsx with
        /// overwrite; and Swso or Swsx without overwrite.
        /// </summary>
        private Collection<PageId> PerformSavePdf(Squaremenu squareMenu, SaveSubmenuControl.SavePropertyEventArgs savePropEventArgs)
        {
            var subMenuControlList = squareMenu.subMenuControlList;
            Collection<PageId> pagesToRefresh = new Collection<PageId>();
            Collection<PageId> pages = CheckIsEmptyPage();
            // CheckIsEmptyPage decides whether there is anything to save. An empty result shows
            // the no-content message instead. The same collection is returned to the caller in
            // both cases.
            if (pages.Count > 0)
            {
                // canOverwrite and FileType are stored on the args and also passed directly to
                // Action, with ExchangeType.ALL.
                savePropEventArgs.canOverwrite = false;
                savePropEventArgs.FileType = Sharp.RenbeTix.SHPenData.Types.FileTypes.Pdf;
                (subMenuControlList[Squaremenu.SubSquareMenu.Save] as SaveSubmenuControl).Action(SaveSubmenuControl.SavePropertyEventArgs.ExchangeType.ALL, savePropEventArgs.FileType, savePropEventArgs.canOverwrite, isCustomFile);
            }
            else
            {
                ShowNoContentMsg();
            }
            squareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null)
                {
                    p.Value.UnloadSubmenu();
                }
            });
            return pages;
        }

        private Collection<PageId> PerformSaveImage(Squaremenu squareMenu, SaveSubmenuControl.SavePropertyEventArgs savePropEventArgs)
        {
            var subMenuControlList = squareMenu.subMenuControlList;
            Collection<PageId> pagesToRefresh = new Collection<PageId>();
            Collection<PageId> pages = CheckIsEmptyPage();
            if (pages.Count > 0)
            {
                savePropEventArgs.canOverwrite = false;
                // The image format is not fixed here. It comes from the sheet settings in
                // App.DefaultSettings.
                savePropEventArgs.FileType = App.DefaultSettings.PensoftAppSettings.SheetSettings.FileType;
                (subMenuControlList[Squaremenu.SubSquareMenu.Save] as SaveSubmenuControl).Action(SaveSubmenuControl.SavePropertyEventArgs.ExchangeType.ALL, savePropEventArgs.FileType, savePropEventArgs.canOverwrite, isCustomFile);
            }
            else
            {
                ShowNoContentMsg();
            }
            squareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null)
                {
                    p.Value.UnloadSubmenu();
                }
            });
            return pages;
        }


        private Collection<PageId> PerformSaveOverWrite(Squaremenu squareMenu, SaveSubmenuControl.SavePropertyEventArgs savePropEventArgs)
        {
            var subMenuControlList = squareMenu.subMenuControlList;
            Collection<PageId> pagesToRefresh = new Collection<PageId>();
            Collection<PageId> pages = CheckIsEmptyPage();
            if (pages.Count > 0)
            {
                // This is the only save variant that sets canOverwrite to true.
                savePropEventArgs.canOverwrite = true;
                // IsTransparent set to true selects Swso. Any other value, including false,
                // selects Swsx.
                if (IsTransparent == true)
                {
                    savePropEventArgs.FileType = FileTypes.Swso;
                }
                else
                {
                    savePropEventArgs.FileType = FileTypes.Swsx;
                }
                (subMenuControlList[Squaremenu.SubSquareMenu.Save] as SaveSubmenuControl).Action(SaveSubmenuControl.SavePropertyEventArgs.ExchangeType.ALL, savePropEventArgs.FileType, savePropEventArgs.canOverwrite, isCustomFile);
            }
            else
            {
                ShowNoContentMsg();
            }
            squareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null)
                {
                    p.Value.UnloadSubmenu();
                }
            });
            return pages;
        }

        private Collection<PageId> PerformSaveNew(Squaremenu squareMenu, SaveSubmenuControl.SavePropertyEventArgs savePropEventArgs)
        {
            var subMenuControlList = squareMenu.subMenuControlList;
            Collection<PageId> pagesToRefresh = new Collection<PageId>();
            Collection<PageId> pages = CheckIsEmptyPage();
            if (pages.Count > 0)
            {
                savePropEventArgs.canOverwrite = false;
                // Uses the same format choice as PerformSaveOverWrite, but canOverwrite stays
                // false.
                if (IsTransparent == true)
                {
                    savePropEventArgs.FileType = FileTypes.Swso;
                }
                else
                {
                    savePropEventArgs.FileType = FileTypes.Swsx;
                }
                (subMenuControlList[Squaremenu.SubSquareMenu.Save] as SaveSubmenuControl).Action(SaveSubmenuControl.SavePropertyEventArgs.ExchangeType.ALL, savePropEventArgs.FileType, savePropEventArgs.canOverwrite, isCustomFile);
            }
            else
            {
                ShowNoContentMsg();
            }
            squareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null)
                {
                    p.Value.UnloadSubmenu();
                }
            });
            return pages;
        }

        /// <summary>
        /// Clears the current page after a Yes/No confirmation. An external command skips the
        /// question and clears straight away.
        /// </summary>
        private void ClearCurrentSheet(Squaremenu squareMenu, System.Collections.Generic.IDictionary<Squaremenu.SubSquareMenu, SquareMenu.ISMSubmenuControl> subSquareMenuList, bool isExternalCommand = false)
        {
            // The result starts as None. If a message box is already open, or the call is
            // external, no dialog is shown, and only the external case goes on to clear.
            MessageBoxResult result = System.Windows.MessageBoxResult.None;
            if (!isOpenmessageBox)
            {
                // The flag is held true while the modal box is shown, so a second call that
                // arrives during it does not open another box.
                isOpenmessageBox = true;
                
                if (!isExternalCommand)
                {
                    result = Globals.ShowPensoftMessage(PenSoft.Properties.Resources.ClearAllMsg, MessageBoxButton.YesNo, MessageBoxImage.Question, ((App)Application.Current).ActiveWindow);
                }

                isOpenmessageBox = false;
			}
            // External commands clear without any answer, because result stays None for them.
            if (result == MessageBoxResult.Yes || isExternalCommand == true)
            {
                // The current page's sticky notes are deleted before the open note is closed and
                // the canvas objects are removed.
                stickyNoteController.DeleteStickyNotesOnPage(currentPageId);
                CloseStickyNote();
                objectCanvas.RemoveAllObject();
                App.UsageLog.TrackGeneric("\"Sheet clear\" is executed");
                // The AllFunction submenu is unloaded here, and then all submenus are unloaded
                // below regardless of the answer.
                subSquareMenuList[Squaremenu.SubSquareMenu.AllFunction].UnloadSubmenu();
            }
            squareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null)
                {
                    p.Value.UnloadSubmenu();
                }
            });

        }
        /// <summary>
        /// Builds the magnifier control and adds it to UICanvas only if it is not already a child.
        /// It then loads it at point (100, 100), switches the operational and square-menu modes to
        /// Magnifier, and keeps the classic menu selection in step.
        /// </summary>
        private void ShowZoomInMagnifer(Squaremenu squareMenu)
        {
            MagnifierControl mControl = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Magnifier) as MagnifierControl;
            if (mControl != null)
            {
                if (!UICanvas.Children.Contains(mControl))
                {
                    UICanvas.Children.Add(mControl);
                }
                // Only submenus other than the magnifier whose UserControl is not collapsed are
                // unloaded. This cast assumes every entry is a UserControl.
                squareMenu.subMenuControlList.ToList().ForEach(p =>
                {
                    if (p.Value != null)
                        if (p.Key != Squaremenu.SubSquareMenu.Magnifier)
                            if ((p.Value as UserControl).Visibility != Visibility.Collapsed)
                                p.Value.UnloadSubmenu();
                });
                mControl.LoadSubmenu(new Point(100, 100), 85, 85);

                SetMagnifierBackground();

                int mefault = 0;
                // The mode value is 11 only in digitizer mode when TouchPenMode is 0. Otherwise it
                // is 0.
                mefault = ((App)Application.Current).isDigitizerMode && (int)((App)Application.Current).postApplySettings.TouchPenMode == 0 ? 11 : mefault;
                SetOperationalMode(SquareMenu.SquareMenuMode.Magnifier, mefault);

                MagnifierPanel.Visibility = Visibility.Collapsed;
                squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.Magnifier, -1, false, ((SquareMenu.ISMSubmenuControl)mControl).IconImage);
                SetSquareMenuIndicatorSettings(squareMenu);

                // With BigPad2 pen on, every menu style except the classic one shows the magnifier
                // icon on all square menus.
                if (IsBigPad2PenOn && App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) != MenuStyle.ClassicMenu)
                {
                    SetAllSquaremenuMode(squareMenu, ((SquareMenu.ISMSubmenuControl)mControl).IconImage);
                }

                if (MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                {
                    PSClassicMenuControl.SelectItemFromExternalApplication(mControl as SquareMenu.ISMSubmenuControl);
                    PSClassicMenuControl.UpdateClassicMenuButtonProperties(mControl as SquareMenu.ISMSubmenuControl);

                    // If the classic menu's selected item has a mode that differs from the
                    // magnifier's, the AllFunction entry of localSquareMenu is selected in the
                    // classic menu instead.
                    if (PSClassicMenuControl.selectedListView.SelectedItem != null &&
                        PSClassicMenuControl.selectedListView.SelectedItem is ClassicMenuClass &&
                        ((ClassicMenuClass)PSClassicMenuControl.selectedListView.SelectedItem).classicmenuMode != ((SquareMenu.ISMSubmenuControl)mControl).SubmenuSquareMenuMode)
                    {
                        SquareMenu.ISMSubmenuControl sharedImagesubmenuControl = localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction];
                        if (sharedImagesubmenuControl != null)
                        {
                            PSClassicMenuControl.SelectItemFromExternalApplication(sharedImagesubmenuControl as SquareMenu.ISMSubmenuControl);
                            PSClassicMenuControl.UpdateClassicMenuButtonProperties(sharedImagesubmenuControl as SquareMenu.ISMSubmenuControl);
                        }
                    }
                }
            }

            // UpdateStickyNote runs even when no magnifier control could be created.
            UpdateStickyNote();
        }

        protected void SetMagnifierBackground()
        {
            // A screenshot is captured only in transparent mode, when the page has no background
            // image and the canvas has no background yet. While multitouchCanvas.Background is
            // non-null, later calls do nothing.
            PageData page = noteController.GetPageData(this.currentPageId);
            if (IsTransparent == true && page.Background.BgImage == null && multitouchCanvas.Background == null)
            {
                multitouchCanvas.Background = new ImageBrush(GetBoardBackgroundScreenShot(500));
            }
        }
        public void ShowSpotLight(Squaremenu squareMenu)
        {
            // Nothing happens while the window is minimized.
            if (WindowState != WindowState.Minimized)
            {
                squareMenu.subMenuControlList.ToList().ForEach(p =>
                {
                    if (p.Value != null)
                    {
                        p.Value.UnloadSubmenu();
                    }
                });
                // The menu returns to its previousMode before the spotlight starts, as in
                // UnloadSubmenuFromAllFunctions.
                squareMenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.squareMenuControl.previousMode, -1, false, null);
                try
                {
                    // Failures from RunScreenShade are swallowed, and the menu is still zoomed out
                    // and ZoomOutSubMenu is still called afterwards.
                    Globals.RunScreenShade("-spotlight", Window.GetWindow(this));
                }
                catch { }
                squareMenu.squareMenuControl.ZoomOut();
                ZoomOutSubMenu();
            }
        }
    }
}
