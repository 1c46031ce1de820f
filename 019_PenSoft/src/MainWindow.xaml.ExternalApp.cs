/*
 * Carries out commands from an external application against the main window's square menu, its
 * submenu controls, the note manager and the canvas. Most handlers start by fetching the active
 * square menu from HandleExternalAppCmdRetrieveSquareMenu and return at once if there is none.
 * They then either create one submenu control with CreateSubmenuControl or load all of them and
 * search subMenuControlList by mode. After that they invoke the matching action, switch the menu's
 * primary mode, set the cursor and update button backgrounds. The print and save-exit paths attach
 * one-shot IsVisibleChanged handlers that run follow-up work once the submenu is hidden. Two
 * helpers check file extensions for incoming save and add-to-sheet requests.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using System.Windows.Ink;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Sharp.RenbeTix.ElnoVo.Note;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// To Open Folder Control From External application menu
        /// </summary>
        /// <param name="openControlType"></param>
        private void HandleExternalAppCmdOpen(FolderSubmenuControl.OpenControlType openControlType)
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }

            // The Folder submenu backs all three open variants. If the cast fails, the call does
            // nothing.
            FolderSubmenuControl folderSubmenuControl = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Folder) as FolderSubmenuControl;

            if (folderSubmenuControl != null)
            {
                switch (openControlType)
                {
                    case FolderSubmenuControl.OpenControlType.CreateNew:
                        folderSubmenuControl.OnOpenNew(null);
                        break;
                    // OpenNewly and Merge both call OnOpenFiles. They differ only in the IsMerge
                    // flag, which must be set on propEventArgs before the call so the open step
                    // knows whether to replace or merge.
                    case FolderSubmenuControl.OpenControlType.OpenNewly:
                        folderSubmenuControl.propEventArgs.IsMerge = false;
                        folderSubmenuControl.OnOpenFiles(null);
                        break;
                    case FolderSubmenuControl.OpenControlType.Merge:
                        folderSubmenuControl.propEventArgs.IsMerge = true;
                        folderSubmenuControl.OnOpenFiles(null);
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// To save from External Application menu
        /// </summary>
        /// <param name="allFunctionSubmenuItems"></param>
        private void HandleExternalAppCmdSave(AllFunctionSubmenuItems allFunctionSubmenuItems)
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }

            // Strokes for the menu's DeviceId are committed before the save control is built. This
            // runs even when the control or its savePropEventArgs turns out to be null and no save
            // branch is taken.
            CommitStrokes(squareMenu.squareMenuControl.DeviceId);

            SaveSubmenuControl saveSubmenuControl = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Save) as SaveSubmenuControl;
            // Every save branch needs savePropEventArgs, so both the control and its arguments
            // must be non-null. Values outside the four listed items fall to the empty default.
            if (saveSubmenuControl != null && saveSubmenuControl.savePropEventArgs != null)
            {
                switch (allFunctionSubmenuItems)
                {
                    case AllFunctionSubmenuItems.SaveNew:
                        PerformSaveNew(squareMenu, saveSubmenuControl.savePropEventArgs);
                        break;
                    case AllFunctionSubmenuItems.Overwrite:
                        PerformSaveOverWrite(squareMenu, saveSubmenuControl.savePropEventArgs);
                        break;
                    case AllFunctionSubmenuItems.SavePDF:
                        PerformSavePdf(squareMenu, saveSubmenuControl.savePropEventArgs);
                        break;
                    case AllFunctionSubmenuItems.SaveImage:
                        PerformSaveImage(squareMenu, saveSubmenuControl.savePropEventArgs);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true if validation for external application file passes
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="filetype"></param>
        /// <returns></returns>
        private bool CheckExtForCopyDataCmdSave(string filePath, FileTypes filetype)
        {
            // For a null or empty path the IsNullOrEmpty test short-circuits, so extn is never
            // dereferenced.
            string extn = Path.GetExtension(filePath);
            // Because && binds tighter than ||, the extension list is read as "(not .swsx and not
            // .swso) and not .pdf". A path with no extension gives extn "", which matches that
            // clause and returns false before Remove(0, 1) is reached. Example: "a.SWSX" with
            // filetype Swsx and isTransparent false passes every clause, since "swsx" equals
            // "swsx". The same path with isTransparent true fails on the Swsx-with-transparent
            // clause.
            if (string.IsNullOrEmpty(filePath)
                    || (filetype == FileTypes.Swso && !isTransparent)
                    || (filetype == FileTypes.Swsx && isTransparent)
                    || (!extn.ToLower().Equals(".swsx")
                            && !extn.ToLower().Equals(".swso"))
                    && !extn.ToLower().Equals(".pdf")
                    || extn.Remove(0, 1).ToLower().ToString() != filetype.ToString().ToLower())
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true if validation for external application file passes
        /// </summary>
        /// <param name="filePath"></param>
        private bool CheckExtForAddToSheetCmd(string filePath)
        {
            // An empty extension is rejected before any Remove(0, 1) call, so the leading-dot
            // removal never runs on "".
            string extn = Path.GetExtension(filePath);
            // Rejects .swso when not transparent and .swsx when transparent. The left side of each
            // of those comparisons is lowered, while the extension from the path is used as
            // written. The long && chain rejects any extension outside the listed note, PDF and
            // image types. Example: "photo.JPG" lowers to ".jpg", so it is accepted.
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(extn) ||
                    (FileTypes.Swso.ToString().ToLower() == extn.Remove(0, 1) && !IsTransparent)
                    || (FileTypes.Swsx.ToString().ToLower() == extn.Remove(0, 1) && IsTransparent)
                    || !extn.ToLower().Equals(".swsx")
                    && !extn.ToLower().Equals(".swso")
                    && !extn.ToLower().Equals(".pdf")
                    && !extn.ToLower().Equals(".png")
                    && !extn.ToLower().Equals(".tif")
                    && !extn.ToLower().Equals(".tiff")
                    && !extn.ToLower().Equals(".jpg")
                    && !extn.ToLower().Equals(".jpeg")
                    && !extn.ToLower().Equals(".bmp")
                    && !extn.ToLower().Equals(".sws"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// To WM copy data command save
        /// </summary> 
        /// <param name="filePath"></param>
        /// <param name="externalAppCmdEventArgs"></param>
        /// <param name="sender"></param>
        private void HandleWMCopyDataCmdSave(object sender, string filePath, ExternalAppCommandHandlerEventArgs externalAppCmdEventArgs, FileTypes filetype)
        {
            // Nothing is saved unless CheckIsEmptyPage returns at least one page.
            Collection<PageId> pages = CheckIsEmptyPage();
            if (pages.Count > 0)
            {
                try
                {
                    // CaptureBackgroundForTransparent runs before either save path. The
                    // transparent path also takes the board background screenshot from
                    // GetBoardBackgroundScreenShotFromNavigation(0).
                    CaptureBackgroundForTransparent();
                    if (!IsTransparent)
                    {
                        ProgreessForSaveNote(filePath, filetype, pages, true);
                    }
                    else
                    {
                        ProgreessForSaveTransparentBoardNote(filePath, filetype, pages, GetBoardBackgroundScreenShotFromNavigation(0), true);
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// To send an e-mail from an External Application
        /// </summary>
        private void HandleExternalAppSendEmail()
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }
            PerformSendEmailWthProgress(squareMenu);
        }

        private void HandleExternalAppCmdInsertImage1stlevel(string insertImageMenuType)
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }
            // All submenu controls are loaded so the list can be searched by mode rather than by
            // key. If several controls report InsertImage mode, the last one in the list is kept.
            LoadAllSubmenuControl(squareMenu);

            InsertImageControl insertImageControl = null;
            squareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null && p.Value.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.InsertImage)
                {
                    insertImageControl = p.Value as InsertImageControl;
                }
            });

            if (insertImageControl != null)
            {
                // The command arrives as a plain string. Only "InsertImage", "InsertImageFile" and
                // "ScreenCapture" do anything, and any other value is ignored. ScreenCapture still
                // needs the InsertImage control to have been found.
                switch (insertImageMenuType)
                {
                    case "InsertImage":
                        if (insertImageControl != null)
                        {
                            ShowSubmenuFromExternalApplication(squareMenu, insertImageControl);
                        }
                        break;
                    case "InsertImageFile":
                        insertImageControl.OnOpenImage(null);
                        break;
                    case "ScreenCapture":
                        ScreenCapture(squareMenu);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// To Maximize Window
        /// </summary>
        private void HandleExternalAppCmdMaximizeWindow()
        {
            // The restore button in the note manager is refreshed only in the non-transparent
            // mode.
            WindowStateChanged();
            if (!isTransparent)
            {
                PSNoteManager.SetRestoreButtonState();
            }
        }

        /// <summary>
        /// To Show WebSearch from an External Application
        /// </summary>
        private void HandleExternalAppCmdWebSearch()
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }
            WebSearchControl webSearchControl = this.CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.WebSearch) as WebSearchControl;
            if (webSearchControl != null)
            {
                ShowSubmenuFromExternalApplication(squareMenu, webSearchControl);
            }
        }

        /// <summary>
        /// To start Area Zoom from an External Application
        /// </summary>
        private void HandleExternalAppCmdAreaZoom()
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }
            AreazoomControl areazoomControl = this.CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.AreaZoom) as AreazoomControl;
            if (areazoomControl != null)
            {
                // The area zoom starts first, then the menu's primary mode is switched to the
                // control's mode, and the stylus is engaged last.
                PerformAreaZoom(squareMenu, squareMenu.subMenuControlList);
                squareMenu.squareMenuControl.PrimaryMode = areazoomControl.SubmenuSquareMenuMode;
                this.EngaugeStylus();
            }
            // With the classic menu style, the classic menu is pointed at the area zoom item. If
            // its list then shows a different mode as selected, the All Function submenu of
            // localSquareMenu (not the retrieved menu) is selected instead.
            if (MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu && areazoomControl != null)
            {
                PSClassicMenuControl.SelectItemFromExternalApplication(areazoomControl);
                PSClassicMenuControl.UpdateClassicMenuButtonProperties(areazoomControl);
                if (PSClassicMenuControl.selectedListView.SelectedItem != null && PSClassicMenuControl.selectedListView.SelectedItem is ClassicMenuClass && (PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).classicmenuMode != areazoomControl.SubmenuSquareMenuMode)
                {
                    SquareMenu.ISMSubmenuControl all = localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction];
                    if (all != null)
                    {
                        this.PSClassicMenuControl.SelectItemFromExternalApplication(all);
                        PSClassicMenuControl.UpdateClassicMenuButtonProperties(all);
                    }
                }
            }

            // The cursor is reset with null arguments on every path past the null menu check,
            // including when no area zoom control was created.
            base.SetCursor(null, null);
        }

        /// <summary>
        /// To Show BoardList through an External Application
        /// </summary>
        private void HandleExternalAppCmdBoardList()
        {
            // Raises a preview mouse down followed by a preview mouse up on the board list button,
            // so its handlers see a full left click. The up event must follow the down event.
            PSNoteManager.BtnBoardList.RaiseEvent(new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, 0, System.Windows.Input.MouseButton.Left) { RoutedEvent = System.Windows.Input.Mouse.PreviewMouseDownEvent });
            PSNoteManager.BtnBoardList.RaiseEvent(new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, 0, System.Windows.Input.MouseButton.Left) { RoutedEvent = System.Windows.Input.Mouse.PreviewMouseUpEvent });
        }

        /// <summary>
        /// To start Screenshade from an External Application
        /// </summary>
        /// <returns></returns>
        private void HandleExternalAppCmdScreenShade()
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }
            ShowScreenShade(squareMenu);
        }

        /// <summary>
        /// To Start Spot light from an External Application
        /// </summary>
        /// <returns></returns>
        private void HandleExternalAppCmdSpotLight()
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }
            ShowSpotLight(squareMenu);
        }

        /// <summary>
        /// To perform ZoomOut through an External Application
        /// </summary>
        private void HandleExternalAppCmdZoomOut()
        {
            // Page zoom out is applied to the multitouch canvas only outside transparent mode. In
            // transparent mode the command is ignored.
            if (!IsTransparent)
            {
                multitouchCanvas.ExternalAppCmdPageZoomOut();
            }
        }

        /// <summary>
        /// To Undo through an External Application
        /// </summary>
        private void HandleExternalAppCmdUndo()
        {
            this.PerformUndoOperation();
        }

        /// <summary>
        /// To Redo through an External Application
        /// </summary>
        private void HandleExternalAppCmdRedo()
        {
            this.PerformRedoOperation();
        }

        /// <summary>
        /// To pin or unpin through an External Application
        /// </summary> 
        private void HandleExternalAppCmdPinOrUnpin()
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }
            // Every loaded submenu except View is unloaded before objects are removed from the
            // canvas and the pin state is switched.
            squareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null && p.Key != Squaremenu.SubSquareMenu.View)
                {
                    p.Value.UnloadSubmenu();
                }
            });
            RemovedObjectsFromCanvas(false);
            PSNoteManager.SetBoardPinState();
            // The note manager is shown again only when the new state is pinned.
            if (App.IsPinned)
            {
                PSNoteManager.ShowNoteManager();
            }
        }

        /// <summary>
        /// To perform selection through an External Application
        /// </summary> 
        private SelectionSubmenuControl HandleExternalAppCmdSelection()
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return null;
            }
            LoadAllSubmenuControl(squareMenu);
            // The selection control's current mode picks the SelectMode passed to the overload,
            // and the overload's result replaces the control that is returned. For any other mode,
            // the control found here is returned unchanged. Null comes back when there is no menu
            // or no selection control.
            SelectionSubmenuControl selectionSubMenuControl = GetSelectionControlFromSquaremenu(squareMenu);
            if (selectionSubMenuControl == null)
            {
                return null;
            }
            switch (selectionSubMenuControl.SubmenuSquareMenuMode)
            {
                case SquareMenu.SquareMenuMode.PointSelect:
                    selectionSubMenuControl = HandleExternalAppCmdSelection(SelectMode.PointSelect);
                    break;
                case SquareMenu.SquareMenuMode.RectSelect:
                    selectionSubMenuControl = HandleExternalAppCmdSelection(SelectMode.RectSelect);
                    break;
                case SquareMenu.SquareMenuMode.LassoSelect:
                    selectionSubMenuControl = HandleExternalAppCmdSelection(SelectMode.LassoSelect);
                    break;
                default:
                    break;
            }
            return selectionSubMenuControl;
        }

        /// <summary>
        /// To drag through an External Application
        /// </summary> 
        private void HandleExternalAppCmdViewMode()
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }
            ViewModeControl viewModeControl = this.CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.View) as ViewModeControl;
            if (viewModeControl != null)
            {
                // The menu is put into Cursor mode with index -1 before the other submenus are
                // unloaded. This leaves View as the only loaded submenu and makes it the primary
                // mode.
                squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.Cursor, -1);
                base.SetCursor(viewModeControl.SubmenuCursor, null);
                squareMenu.subMenuControlList.ToList().ForEach(p =>
                {
                    if (p.Value != null && p.Key != Squaremenu.SubSquareMenu.View)
                    {
                        p.Value.UnloadSubmenu();
                    }
                });
                squareMenu.squareMenuControl.PrimaryMode = viewModeControl.SubmenuSquareMenuMode;
                SetBtnBackGroundFromExtApp(viewModeControl, squareMenu);
            }
            // With BigPad2Pen on and a non-classic menu style, every square menu is switched to
            // Cursor mode. This check runs even when no View control was created.
            if (IsBigPad2PenOn && App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) != MenuStyle.ClassicMenu)
            {
                SetAllSquaremenuMode(SquareMenu.SquareMenuMode.Cursor);
            }
        }

        /// <summary>
        /// Method to open submenu from external application
        /// </summary>
        private void HandleExternalAppCmdOpenSubMenu()
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }

            FolderSubmenuControl folderSubmenuControl = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Folder) as FolderSubmenuControl;
            if (folderSubmenuControl != null)
            {
                ShowSubmenuFromExternalApplication(squareMenu, folderSubmenuControl);
            }
        }

        /// <summary>
        /// Method to open submenu from external application
        /// </summary>
        ///<param name="saveExitClick"></param>
        private void HandleExternalAppCmdSaveSubMenu(bool saveExitClick = false)
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                // Unlike most handlers here, a missing retrieved menu falls back to
                // localSquareMenu instead of returning.
                squareMenu = localSquareMenu;
            }

            SaveSubmenuControl saveSubmenuControl = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Save) as SaveSubmenuControl;
            if (saveSubmenuControl != null)
            {
                ShowSubmenuFromExternalApplication(squareMenu, saveSubmenuControl);
            }
            if (saveExitClick)
            {
                // IsCancelMessageNeeded is raised before the handler is attached. Code elsewhere
                // can clear it while the save submenu is open, which stops the cancel click.
                IsCancelMessageNeeded = true;
                DependencyPropertyChangedEventHandler saveEvent = null;
                // The handler detaches itself the first time the save submenu goes from visible to
                // hidden. If IsCancelMessageNeeded is still true at that moment, it raises a click
                // on the save-exit Cancel button.
                saveEvent = (sender, e) =>
                {
                    if ((bool)e.OldValue && !(bool)e.NewValue)
                    {
                        saveSubmenuControl.IsVisibleChanged -= saveEvent;
                        if (IsCancelMessageNeeded)
                        {
                            SaveExitControl.btnCancel.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                        }
                    }
                };
                saveSubmenuControl.IsVisibleChanged -= saveEvent;
                saveSubmenuControl.IsVisibleChanged += saveEvent;
            }
        }

        /// <summary>
        /// To open SHeet property dialog from extrenal application
        /// </summary>
        private void HandleExternalAppCmdOpensSeetPropertyDialog()
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }
            // Requires a non-zero NextSheetMode and a Background submenu control that could be
            // created. The sheet properties operation is then run on a one-item list holding the
            // current page index.
            if (PSNoteManager.PageThumbnailsControl.NextSheetMode != 0 && CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Background) != null)
            {
                List<int> pageNos = new List<int>();

                pageNos.Add(objectCanvas.GetPageIndex());
                if (pageNos != null && pageNos.Count >= 1)
                {
                    PSNoteManager_MultiOperationSelected(pageNos, "PageProperties");
                }
            }
        }

        /// <summary>
        /// To Import the images to sheet
        /// </summary>
        private void HandleExternalAppCmdImportImages()
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }
            PerformImportImages(squareMenu);
        }

        /// <summary>
        /// To Print the current Sheet from External Application
        /// </summary>
        /// <param name="printRange"></param>
        private void HandleExternalAppCmdPrintSheet(System.Drawing.Printing.PrintRange printRange)
        {
            // Printing from this command always uses horizontal duplex, one copy and color. Only
            // the page range varies: AllPages sets PrintAll, and every other range prints the
            // current sheet.
            PrintSubmenuControl.PrintEventArgs printItems = new PrintSubmenuControl.PrintEventArgs()
            {
                PrintStyle = PrintStyleSettings.HorizontalDuplex,
                NoOfCopies = 1,
                ColorMode = ColorModeSettings.Color,
                PrintAll = printRange == System.Drawing.Printing.PrintRange.AllPages ? true : false
            };
            PrintSheet(printItems);
        }

        /// <summary>
        /// To Print from an External Application
        /// </summary>
        /// <param name="items"></param>

        private void HandleExternalAppCmdPrint(System.Drawing.Printing.PrintRange items)
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }
            PrintSubmenuControl printSubmenuControl = null;
            // An existing control in PrintMode is reused, with the last match kept. Only when none
            // is found is the Print submenu created.
            squareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null && p.Value.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.PrintMode)
                {
                    printSubmenuControl = p.Value as PrintSubmenuControl;
                }
            });
            if (printSubmenuControl == null)
            {
                printSubmenuControl = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Print) as PrintSubmenuControl;
            }

            if (printSubmenuControl != null)
            {
                // The square menu state for the mouse device is set before the print settings are
                // shown.
                this.SetSquareMenuState(((App)Application.Current).MOUSE_ID, false);
                this.IsChildSubmenu = true;
                printSubmenuControl.ShowPrintSettings();
                switch (items)
                {
                    case System.Drawing.Printing.PrintRange.AllPages:
                        printSubmenuControl.isPrintallSelected = true;
                        break;
                    case System.Drawing.Printing.PrintRange.CurrentPage:
                        printSubmenuControl.isPrintallSelected = false;
                        break;
                    // Ranges other than AllPages and CurrentPage return here. The menu state
                    // change and ShowPrintSettings have already run, but the control is not yet
                    // placed on the canvas or loaded.
                    default:
                        return;
                }

                // The control is added to UICanvas only if it is not already a child, so repeated
                // print commands do not add it twice.
                if (!this.UICanvas.Children.Contains(printSubmenuControl))
                {
                    this.UICanvas.Children.Add(printSubmenuControl);
                }
                var buttonPosition = this.GetsubmenuPosition(squareMenu, printSubmenuControl);
                printSubmenuControl.LoadSubmenu(buttonPosition);
                RemovedObjectsFromCanvas(false);
                // All other submenus are unloaded so Print is the only loaded one when it becomes
                // the primary mode.
                squareMenu.subMenuControlList.ToList().ForEach(p =>
                {
                    if (p.Value != null && p.Key != Squaremenu.SubSquareMenu.Print)
                    {
                        p.Value.UnloadSubmenu();
                    }
                });
                squareMenu.squareMenuControl.PrimaryMode = printSubmenuControl.SubmenuSquareMenuMode;
                this.HandlePrintOperationFromExternalApp(squareMenu, printSubmenuControl);
            }
        }

        public void HandlePrintOperationFromExternalApp(Squaremenu squareMenu, PrintSubmenuControl printSubmenuControl)
        {
            if (squareMenu != null && printSubmenuControl != null)
            {
                System.Windows.DependencyPropertyChangedEventHandler printEvent = null;
                // One-shot handler: when the print submenu goes from visible to hidden, it
                // detaches itself and restores the menu to previousSelectedSubmenu.
                printEvent = (sender, e) =>
                {
                    if ((bool)e.OldValue && !(bool)e.NewValue)
                    {
                        printSubmenuControl.IsVisibleChanged -= printEvent;
                        SetPreviousModeFromExternalApplication(squareMenu, squareMenu.squareMenuControl.previousSelectedSubmenu);
                    }

                };
                printSubmenuControl.IsVisibleChanged += printEvent;
                SetBtnBackGroundFromExtApp(printSubmenuControl, squareMenu);
            }
        }

        public void HandleExternalAppCmdNavigateToNextPage(bool addNewPage = false)
        {
            // If the current page is invalid, or the canvas or note controller is missing, a page
            // is added through AddNewPageinDummyPage instead of navigating.
            if (!IsCurrentPageValid(currentPageId) || objectCanvas == null || noteController == null)
            {
                AddNewPageinDummyPage();
                return;
            }
            int currentPageIndex = objectCanvas.GetPageIndex();
            Collection<PageId> pages = noteController.GetSortedPages(SortTypes.Ascending);
            // A new page is appended only when addNewPage is set and the index from GetPageIndex
            // equals the page count, for example index 5 with 5 sorted pages. In every other case,
            // including a null page list, the call navigates to the next page.
            if ((pages != null && currentPageIndex == pages.Count) && addNewPage)
            {
                AddNewPage();
            }
            else
            {
                NavigateToNextPage();
            }
        }

        /// <summary>
        /// To insert a shape from an External Application
        /// </summary>
        private void HandleExternalAppCmdInsertShape()
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
            {
                return;
            }
            LoadAllSubmenuControl(squareMenu);
            ShapeSubmenuControl shapeSubmenuControl = null;
            squareMenu.subMenuControlList.ToList().ForEach(p =>
            {
                if (p.Value != null && p.Value.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.ShapeMode)
                {
                    shapeSubmenuControl = p.Value as ShapeSubmenuControl;
                }
            });

            if (shapeSubmenuControl != null)
            {
                // The control's mode is set to ShapeMode before the menu mode, cursor, button
                // background and primary mode are taken from it.
                shapeSubmenuControl.SubmenuSquareMenuMode = SquareMenu.SquareMenuMode.ShapeMode;
                squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.ShapeMode, -1);

                base.SetCursor(shapeSubmenuControl.SubmenuCursor, null);
                SetBtnBackGroundFromExtApp(shapeSubmenuControl, squareMenu);
                squareMenu.squareMenuControl.PrimaryMode = shapeSubmenuControl.SubmenuSquareMenuMode;
                // With BigPad2Pen on, all square menus move to ShapeMode and the stylus is
                // engaged, but only if localSquareMenu is currently in Cursor mode.
                if (IsBigPad2PenOn)
                {
                    if (localSquareMenu != null && localSquareMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.Cursor)
                    {
                        SetAllSquaremenuMode(SquareMenu.SquareMenuMode.ShapeMode);
                        EngaugeStylus();
                    }
                }
            }
        }

        /// <summary>
        /// To Figure WriteMode from external application  &  Changing the Pen Mode dynamically
        /// </summary>
        /// <param name="squareMenu"></param>
        private void HandleExternalAppCmdFigurePenWithPen1(Squaremenu squareMenu)
        {
            try
            {
                if (squareMenu == null)
                {
                    return;
                }
                LoadAllSubmenuControl(squareMenu);

                PenSubmenuControl penSubmenuControl = null;
                // Load Pen1 submenu
                squareMenu.subMenuControlList.ToList().ForEach(p =>
                {
                    if (p.Value != null && p.Value.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.PenMode && p.Key == Squaremenu.SubSquareMenu.Pen1)
                    {
                        penSubmenuControl = p.Value as PenSubmenuControl;
                    }
                });
                if (penSubmenuControl == null)
                {
                    penSubmenuControl = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Pen1) as PenSubmenuControl;
                }

                var squareMenuControl = squareMenu.squareMenuControl;
                var color = penSubmenuControl.CurrentPenAttributes.PenColor;
                squareMenu.figureType = Sharp.RenbeTix.SHPenData.Types.FigureTypes.Unknown;
                // A translucent pen gets the alpha from Globals.GetAlphaValue, and any other pen
                // is made fully opaque with alpha 255. The color is a copy taken from the pen
                // attributes, so the pen's own color is not changed here.
                if (penSubmenuControl.CurrentPenAttributes.IsPenTranslucent)
                {
                    color.A = Globals.GetAlphaValue();
                }
                else
                {
                    color.A = 255;
                }
                // The dynamic renderer's output for this pen id gets the pen's tip, color and
                // thickness, with curve fitting on. Width and height are both set to the
                // thickness.
                var oOutputControl = inputdynamicRenderer.GetOutputControl(penSubmenuControl.Id);
                if (oOutputControl != null)
                {
                    oOutputControl.da.StylusTip = GetStylusTip(penSubmenuControl.CurrentPenAttributes.PenType);
                    oOutputControl.da.Color = color;
                    oOutputControl.da.Height = oOutputControl.da.Width = (float)penSubmenuControl.CurrentPenAttributes.PenThickness;
                    oOutputControl.da.FitToCurve = true;
                }

                squareMenu.squaremenuProperties.PenAttributes.PenColor = color;
                squareMenu.squaremenuProperties.PenAttributes.PenThickness = penSubmenuControl.CurrentPenAttributes.PenThickness;
                // PenType is set to Figure just above, so the pressure test that follows never
                // matches. IgnorePressure therefore always ends up true on this path.
                squareMenu.squaremenuProperties.PenAttributes.PenType = PenPropertyEventArgs.PenType.Figure;
                squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent = penSubmenuControl.CurrentPenAttributes.IsPenTranslucent;
                squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing = false;
                if (squareMenu.squaremenuProperties.PenAttributes.PenType == PenPropertyEventArgs.PenType.PressureSensitive ||
                        squareMenu.squaremenuProperties.PenAttributes.PenType == PenPropertyEventArgs.PenType.Brush)
                {
                    squareMenu.squaremenuProperties.PenAttributes.IgnorePressure = false;
                }
                else
                {
                    squareMenu.squaremenuProperties.PenAttributes.IgnorePressure = true;
                }
                this.EngaugeStylus();

                string penListImage = Globals.IconImageBasePath + "PentypeFigure.png";
                // The submenu's attributes take the same IgnorePressure value as the menu
                // properties. Its icon is then switched to the figure pen image under
                // IconImageBasePath.
                penSubmenuControl.CurrentPenAttributes.IgnorePressure = squareMenu.squaremenuProperties.PenAttributes.IgnorePressure;
                base.SetCursor(penSubmenuControl.SubmenuCursor, null);
                penSubmenuControl.SetPenPropertiesFromExternalApp(PenPropertyEventArgs.PenType.Figure);
                penSubmenuControl.CurrentPenAttributes.PenImage = penListImage;
                penSubmenuControl.IconImage = new BitmapImage(new Uri(penListImage, UriKind.RelativeOrAbsolute));
                penSubmenuControl.SetSquaremenuIcon(Brushes.Black);
                SetBtnBackGroundFromExtApp(penSubmenuControl, squareMenu);

                squareMenu.squareMenuControl.SelectedPenSubmenuControl = penSubmenuControl;
                // The pen's index in the menu is passed with PenMode so the square menu selects
                // this specific pen slot.
                int penIndex = GetPenIndex(squareMenu, penSubmenuControl);
                squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.PenMode, penIndex);
            }
            catch (Exception e)
            {
                App.TraceLog.Trace(e.ToString());
            }
        }
    }
}
