/*
 * Sets up the note that this window shows and handles the square-menu and note-manager actions
 * around it. InitializeNoteManager opens the note from one of three sources, in this order: the
 * given file, a stored backup note, or a new one-page note. For an overlay window the new note is
 * transparent; otherwise it is white. It then calls PageSetup, which opens the first page on the
 * canvas and subscribes the note-manager events. The currentPageId setter keeps the thumbnail
 * selection in step with the page being shown. OnSwitching steps the touch mode in both
 * App.DefaultSettings and MainTab.currentSettings, and UpdateSwitchButtonImage then refreshes the
 * switch button on every open board window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Linq;


namespace PenSoft
{
   using Sharp.RenbeTix.ElnoVo.Note;
   using Sharp.RenbeTix.SHPenData;

   using Sharp.RenbeTix.SHPenData.Types;
 
   using Application = System.Windows.Application;
   using ContextMenu = System.Windows.Controls.ContextMenu;
   using Matrix = System.Windows.Media.Matrix;
   using MenuItem = System.Windows.Controls.MenuItem;
   using MessageBox = System.Windows.MessageBox;
   using Point = System.Windows.Point;
   using ElnoVo = Sharp.RenbeTix.ElnoVo;
   using SystemColors = System.Windows.SystemColors;
   using TabControl = System.Windows.Controls.TabControl;
   using UserControl = System.Windows.Controls.UserControl;
   using Cursor = System.Windows.Input.Cursor;
   using Cursors = System.Windows.Input.Cursors;
   using Clipboard = System.Windows.Clipboard;

   /// <summary>
   /// Interaction logic for MainWindow.xaml
   /// </summary>
   public partial class MainWindow : PensoftWindow
   {
      #region public function

      /// <summary>
      /// Does nothing while the window is minimized. Otherwise it unloads every loaded submenu and
      /// collapses the square menu and its submenus, then starts the screen shade with this window
      /// as owner. Any exception from RunScreenShade is swallowed, so the menus stay collapsed even
      /// if the shade never appears.
      /// </summary>
      public void ShowScreenShade(Squaremenu squareMenu)
      {
         if (this.WindowState != WindowState.Minimized)
         {
            // ToList takes a snapshot of the dictionary entries before the loop. Null values are
            // submenus that were never created, and they are skipped.
            squareMenu.subMenuControlList.ToList().ForEach(p =>
              {
                 if (p.Value != null)
                 {
                    p.Value.UnloadSubmenu();
                 }
              });
            squareMenu.squareMenuControl.ZoomOut();
            ZoomOutSubMenu();
            try
            {
               Globals.RunScreenShade("-screenshade", Window.GetWindow(this));
            }
            catch
            {
            }
         }
      }

      /// <summary>
      /// Creates the pen submenu on first use, so each pen type has a single control per square
      /// menu. It turns the pen type into a pen index of 0 to 2 and puts the control into a
      /// square-menu button slot. It then opens it through the all-function click handler at
      /// positiony and collapses the square menu.
      /// </summary>
      private void CreatePen(object sender, Squaremenu.SubSquareMenu pentype, double positiony, Squaremenu squareMenu)
      {
         // Squaremenu squaremenu object must have only one Pen1,Pen2 and Pen3 instance.
         if (squareMenu.subMenuControlList[pentype] == null)
         {
            squareMenu.subMenuControlList[pentype] = CreateSubmenuControl(squareMenu, pentype);
         }
         int index;
         // Example: Pen2 gives index 1. Any type other than the three pens falls to the default
         // and uses index 0, the same as Pen1.
         switch (pentype)
         {
            case Squaremenu.SubSquareMenu.Pen1:
               index = 0;
               break;
            case Squaremenu.SubSquareMenu.Pen2:
               index = 1;
               break;
            case Squaremenu.SubSquareMenu.Pen3:
               index = 2;
               break;
            default:
               index = 0;
               break;
         }
         // btnIndex is the position of this pen type in the dynamic settings list. It is -1 when
         // the pen is absent, and then the slot written below is 0.
         int btnIndex = settings.dynamicSettingsList.IndexOf(pentype);
         (squareMenu.subMenuControlList[pentype] as PenSubmenuControl).SetSquaremenuIcon(Brushes.Black, true);
         // The buttons are re-initialised before the pen control is written into its slot, so the
         // slot assignment below is applied to the re-initialised list.
         squareMenu.squareMenuControl.InitButtonUserControls(false);
         // Slots are offset by one from the settings list position. Example: a pen at position 2
         // in dynamicSettingsList is placed in slot 3.
         squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[btnIndex + 1] = squareMenu.subMenuControlList[pentype];
         SquareMenuControl_OnallfunctionsubmenuClick(sender, squareMenu.subMenuControlList, squareMenu.subMenuControlList[pentype], positiony, index);
         squareMenu.squareMenuControl.ZoomOut();
      }

      /// <summary>
      /// Shows the Empty resource text as an OK-only information message, owned by the app's active
      /// window.
      /// </summary>
      private static void ShowNoContentMsg()
      {
         Globals.ShowPensoftMessage(PenSoft.Properties.Resources.Empty, MessageBoxButton.OK, MessageBoxImage.Asterisk, ((App)Application.Current).ActiveWindow);
      }

      /// <summary>
      /// Returns the same object as the objectCanvas property, typed as SHCanvas.
      /// </summary>
      public Sharp.RenbeTix.ElnoVo.Note.SHCanvas ObjectCanvas()
      {
         return objectCanvas;
      }

      /// <summary>
      /// objectCanvas is only an alias for the drawingCanvas field. Setting either one changes what
      /// both return.
      /// </summary>
      public SDKCanvas objectCanvas
      {
         get
         {
            return drawingCanvas;
         }
         set
         {
            drawingCanvas = value;

         }

      }

      /// <summary>
      /// Switches the window into one of the selection modes. It sets a cross cursor and the
      /// square-menu mode, then writes the matching SelectMode into the Select submenu's event args
      /// and the submenu itself. It closes the AllFunction submenu and finally calls the selection
      /// handler directly with those args. Both the Select and AllFunction entries must already
      /// exist in subSquareMenuList.
      /// </summary>
      private void SetSelectMode(Squaremenu squareMenu, IDictionary<Squaremenu.SubSquareMenu, SquareMenu.ISMSubmenuControl> subSquareMenuList, SquareMenu.SquareMenuMode mode)
      {
         SetCursor(Cursors.Cross, null);
         // The -1 and false arguments are passed unchanged from here; the mode is the one the
         // caller chose.
         squareMenu.squareMenuControl.SetSquareMenuCurrentMode(mode, -1, false);
         ((SelectionSubmenuControl) (subSquareMenuList[Squaremenu.SubSquareMenu.Select] as SelectionSubmenuControl)).selectionEventArgs.IsClosing = false;
         // The args are reset to a non-closing state first, so the handler call at the end
         // receives an opening selection.
         switch (mode)
         {
            case SquareMenu.SquareMenuMode.PointSelect:
               ((SelectionSubmenuControl) (subSquareMenuList[Squaremenu.SubSquareMenu.Select] as SelectionSubmenuControl)).selectionEventArgs.selectEventMode = SelectMode.PointSelect;
               ((SelectionSubmenuControl) (subSquareMenuList[Squaremenu.SubSquareMenu.Select] as SelectionSubmenuControl)).SetSelection(SelectMode.PointSelect);
               break;
            case SquareMenu.SquareMenuMode.RectSelect:
               ((SelectionSubmenuControl) (subSquareMenuList[Squaremenu.SubSquareMenu.Select] as SelectionSubmenuControl)).selectionEventArgs.selectEventMode = SelectMode.RectSelect;
               ((SelectionSubmenuControl) (subSquareMenuList[Squaremenu.SubSquareMenu.Select] as SelectionSubmenuControl)).SetSelection(SelectMode.RectSelect);
               break;
            case SquareMenu.SquareMenuMode.LassoSelect:
               ((SelectionSubmenuControl) (subSquareMenuList[Squaremenu.SubSquareMenu.Select] as SelectionSubmenuControl)).selectionEventArgs.selectEventMode = SelectMode.LassoSelect;
               ((SelectionSubmenuControl) (subSquareMenuList[Squaremenu.SubSquareMenu.Select] as SelectionSubmenuControl)).SetSelection(SelectMode.LassoSelect);
               break;
            // Any mode other than the three selection modes falls back to point selection.
            default:
               ((SelectionSubmenuControl) (subSquareMenuList[Squaremenu.SubSquareMenu.Select] as SelectionSubmenuControl)).selectionEventArgs.selectEventMode = SelectMode.PointSelect;
               ((SelectionSubmenuControl) (subSquareMenuList[Squaremenu.SubSquareMenu.Select] as SelectionSubmenuControl)).SetSelection(SelectMode.PointSelect);
               break;
         }
         ((SelectionSubmenuControl) (subSquareMenuList[Squaremenu.SubSquareMenu.Select] as SelectionSubmenuControl)).SetSquaremenuIcon(Brushes.Black, true);
         // The AllFunction submenu is unloaded before the selection handler runs.
         subSquareMenuList[Squaremenu.SubSquareMenu.AllFunction].UnloadSubmenu();
         // The handler is called synchronously, with the Select submenu as sender, just as if that
         // control had raised the event.
         SelectPropertySubMenu_SelectPropertyChanged(subSquareMenuList[Squaremenu.SubSquareMenu.Select], ((SelectionSubmenuControl) (subSquareMenuList[Squaremenu.SubSquareMenu.Select] as SelectionSubmenuControl)).selectionEventArgs);
      }

      ////Board Related functions
      ////Functions defined for Board List control

      protected void CreateBoardListControl()
      {
         // The handler is detached from the previous board list control before it is replaced, so
         // the old instance no longer calls into this window.
         if (BoardListctrl != null)
         {
            BoardListctrl.WindowButtonClicked -= new EventHandler(BoardListctrl_WindowButtonClicked);
         }

         BoardListctrl = new BoardListControl();



         // Removing before adding keeps a single subscription. On a freshly created control the
         // removal has no effect.
         BoardListctrl.WindowButtonClicked -= new EventHandler(BoardListctrl_WindowButtonClicked);
         BoardListctrl.WindowButtonClicked += new EventHandler(BoardListctrl_WindowButtonClicked);
         // The new board list control starts hidden.
         BoardListctrl.Visibility = Visibility.Collapsed;
      }



      /// <summary>
      /// Acts only when the web search submenu reports that it is closing. It then restores the
      /// square menu's previous mode and cursor and collapses the menu. The square menu is looked
      /// up by the sender's Id; when no menu is found, nothing is restored.
      /// </summary>
      private void websearchControl_OnWebSearchPropertyChanged(object sender, SquareMenu.BaseSMSubmenuPropertyChangedEventArgs e)
      {
         WebSearchControlEventArgs args = e as WebSearchControlEventArgs;
         WebSearchControl webSearchControl = sender as WebSearchControl;
         Squaremenu squareMenu = RetrieveSquareMenu(webSearchControl.Id);
         if (args.IsClosing)
         {
            if (squareMenu != null)
            {
               squareMenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.squareMenuControl.previousMode, -1, false);
               SetCursor(null, squareMenu);
               squareMenu.squareMenuControl.ZoomOut();
            }
         }
      }

      /// <summary>
      /// Thin relay from the switch button event to OnSwitching.
      /// </summary>
      private void switchButton_OnSwitching(object sender, SwitchButtonEventArgs e)
      {
         OnSwitching();
      }

      #endregion public function

      #region *********************** setter & getter ***********************

      /// <summary>
      /// Backing field for currentPageId. The setter below compares against it to detect a change.
      /// </summary>
      private PageId _currentPageId;

      /// <summary>
      /// Gets or sets the current page identifier.
      /// </summary>
      /// <value>
      /// The current page identifier.
      /// </value>
      public PageId currentPageId
      {
         get
         {
            return _currentPageId;
         }

         set
         {
            // Assigning the id that is already current does nothing, so the thumbnail update runs
            // only on a real change.
            if (this._currentPageId != value)
            {
               this._currentPageId = value;

                // A null id is stored without touching the thumbnails. Otherwise the page data for
                // the new id is fetched and its PageIndex is marked as selected in the note
                // manager.
                if (null != value)
                {
               // update thumbnail
               PageData pageData = noteController.GetPageData(currentPageId);
               PSNoteManager.UpdateSheetSelected(pageData.PageIndex);
                }
            }
         }
      }
      #endregion

      #region *********************** private function ***********************

      #region Sheet Process

      /// <summary>
      /// Tries the sources in a fixed order and returns as soon as one succeeds. First it opens
      /// fileName when fileName is not an image file. Next it restores a backup note of the same
      /// background kind. Last it creates a new note, importing fileName into it as an image when a
      /// name is given. If opening fails with an exception, an error message is shown and the
      /// window closes.
      /// </summary>
      private void InitializeNoteManager(bool isOverlay, string fileName, FileTypes fileType, OpenTypes openType)
      {
         CreateBoardListControl();

         
         // When only one whiteboard is allowed, the board list grid is hidden from the note
         // manager.
         if (App.DefaultSettings.PensoftAppSettings.MaxWhiteBoards == 1)
         {
            PSNoteManager.BoardListGrid.Visibility = Visibility.Collapsed;
         }

         

         // Image file types skip this block. They fall through to a new blank note, and the image
         // is imported into it at the end of the method.
         if (fileType != FileTypes.Png &&
             fileType != FileTypes.Bmp &&
             fileType != FileTypes.Jpeg &&
             fileType != FileTypes.Tiff)
         {
            try
            {
               // The file is opened only when a name is given and CheckForBackUpNote finds no
               // backup set to restore. Otherwise control moves on to the backup block.
               if (!string.IsNullOrEmpty(fileName) && !CheckForBackUpNote())
               {
                  // The progress window is owned by this window's handle when it has one, else by
                  // the process main window. When both handles are zero, no progress window is
                  // shown.
                  var window = new LibProgressWindow.WindowWrapper(new WindowInteropHelper(this).Handle);
                  if (window.Handle == IntPtr.Zero)
                  {
                     window = new LibProgressWindow.WindowWrapper(Process.GetCurrentProcess().MainWindowHandle);
                  }

                  if (window.Handle != IntPtr.Zero)
                  {
                     LibProgressWindow.LibProgressWindow.ShowProgressWindow(window);
                  }

                  // The two sizes and FitSheet are passed to OpenNote unchanged. The result is the
                  // note's page id list.
                  pages = noteController.OpenNote(fileName, fileType, openType, new Size(768, 768),
                                                  new Size(3840, 2160), FitTypes.FitSheet, null);


                  // When OpenNote returns null, PageSetup is skipped, but the file information is
                  // still recorded and the method still returns here.
                  if (pages != null)
                  {
                     PageSetup();
                  }

                  SetOpenedFileInformation(fileName, fileType);
                  ShowNavigationControl();
                  LibProgressWindow.LibProgressWindow.HideProgressWindow(true);
                  // Returning here means the backup and new-note paths never run for an opened
                  // file.
                  return;
               }
            }
            catch (ElnoVo.SHPenException e)
            {
               LibProgressWindow.LibProgressWindow.HideProgressWindow(true);

               // hide splash window if it is still visible
               LibSHSplashWindow.LibSHSplashWindow.HideSplashWindow();

               // The DBVersionUnknown error code gets the UpdateRequired message. Every other
               // SHPenException code gets InvalidFileFormat.
               if (e.ErrorCode == ElnoVo.SHPenException.Errors.DBVersionUnknown)
               {
                  Globals.ShowPensoftMessage(PenSoft.Properties.Resources.UpdateRequired, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow);
               }
               else
               {
                  Globals.ShowPensoftMessage(PenSoft.Properties.Resources.InvalidFileFormat, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow);
               }

               // The window is flagged as abruptly closed before Close is called.
               AbruptlyClosed = true;
               this.Close();
               return;
            }
            catch (Exception)
            {
               // Any other exception is treated like a bad file: the progress and splash windows
               // are hidden, an error is shown and the window closes.
               LibProgressWindow.LibProgressWindow.HideProgressWindow(true);

               // hide splash window if it is still visible
               LibSHSplashWindow.LibSHSplashWindow.HideSplashWindow();

               Globals.ShowPensoftMessage(PenSoft.Properties.Resources.InvalidFileFormat, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow);
               AbruptlyClosed = true;
               this.Close();
               return;
            }
         }

         // Backup restore only runs while the app still has backup notes pending.
         if (((App)Application.Current).isBackUpFile)
         {
            // Takes the first backup note whose default page background matches this window.
            // Normal windows take White, overlay windows take Transparent. Notes with no default
            // page data are skipped.
            NoteId backUpNote = null;
            foreach (var id in ((App)Application.Current).BackUpNotes)
            {
               var backUpPage = noteController.GetDefaultPageData(id);
               if (backUpPage != null)
               {
                  if (backUpPage.Background.BackgroundType == BackgroundTypes.White && !isOverlay)
                  {
                     backUpNote = id;
                     break;
                  }
                  else if (backUpPage.Background.BackgroundType == BackgroundTypes.Transparent && isOverlay)
                  {
                     // When IsMichigan2STB is true, a matching transparent backup is removed from
                     // the list instead of being opened. The loop stops, backUpNote stays null,
                     // and a new note is created below.
                     if (!Globals.IsMichigan2STB())
                     {
                        backUpNote = id;
                        break;
                     }
                     else
                     {
                        ((App)Application.Current).BackUpNotes.Remove(id);
                        break;
                     }
                  }
               }
            }

            if (backUpNote != null)
            {
               // Any exception while restoring is swallowed, and control falls through to creating
               // a new note.
               try
               {
                  pages = noteController.OpenNote((backUpNote));
                  if (pages == null)
                  {
                     // A null page list returns at once; the new-note path below is not reached.
                     return;
                  }

                  PageSetup();

                  SetOpenedFileInformation(fileName, fileType);

                  // The restored note is removed from the pending list so it is not offered again.
                  // Once the list is empty, isBackUpFile is cleared for the whole app.
                  if (backUpNote != null)
                  {
                     ((App)Application.Current).BackUpNotes.Remove(backUpNote);
                  }

                  ShowNavigationControl();

                  if (((App)Application.Current).BackUpNotes.Count == 0)
                  {
                     ((App)Application.Current).isBackUpFile = false;
                  }

                  return;
               }
               catch (Exception)
               {
               }
            }
         }

         // The page size defaults to the working area. An overlay replaces it with its monitor's
         // working area scaled by the DPI factor.
         Size size = GetWorkingArea();

         BackgroundSetting backgroundSetting = new BackgroundSettingTransparent();
         if (isOverlay)
         {
            backgroundSetting = new BackgroundSettingTransparent();

            var primaryScreen = Globals.GetMonitor(Left, Top, this);

            Point dpi = Globals.GetCurrentScalingFactorForDPI();

            if (primaryScreen != null)
            {
               // Example: a 1920 x 1040 working area with a scaling factor of 1.25 gives a page of
               // 2400 x 1300.
               size = new Size(primaryScreen.WorkingArea.Width * dpi.X, primaryScreen.WorkingArea.Height * dpi.Y);
            }

            // This overrides the caller's fileType. Overlay notes become Swso with a transparent
            // background; normal notes become Swsx.
            fileType = FileTypes.Swso;
         }
         else
         {
            fileType = FileTypes.Swsx;

            Color bgColor = App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground;

         // The white background uses the default colour from the sheet settings.
         backgroundSetting = new BackgroundSettingWhite(bgColor);
        }

         // The single new page is page 1, timestamped with the current UTC ticks.
         PageData pageData = new PageData(1, size, backgroundSetting, DateTime.UtcNow.Ticks);

         // The default background image applies only to non-overlay pages, and only when the
         // configured path exists on disk.
         if (!string.IsNullOrEmpty(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage) && !isOverlay)
         {
            if (File.Exists(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage))
            {
               BitmapReference bgImgWhenNewPage = new BitmapReference(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage);
               if (bgImgWhenNewPage != null)
               {
                  pageData.Background.BgImage = bgImgWhenNewPage;

                  // A FileFitType of 0 is treated as unset and replaced with FitSheet.
                  if (App.DefaultSettings.PensoftAppSettings.SheetSettings.FileFitType != 0)
                  {
                     pageData.Background.BgFitType = App.DefaultSettings.PensoftAppSettings.SheetSettings.FileFitType;
                  }
                  else
                  {
                     pageData.Background.BgFitType = FitTypes.FitSheet;
                  }
               }
            }
         }

         // Creates a one-page note with an empty name; each timestamp is a separate UtcNow read.
         NoteData noteData = new NoteData(string.Empty, 1, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, fileType, string.Empty);
         this.noteController.CreateNote(noteData, pageData, 1);

         // The page list is re-read from the controller in ascending order rather than built here.
         this.pages = this.noteController.GetSortedPages(SortTypes.Ascending);

         if (this.pages != null)
         {
            this.PageSetup();
         }

         // A file name that reaches this point is imported as an image into the new note. The
         // extension picks the fileType recorded for saving.
         if (!string.IsNullOrEmpty(fileName))
         {
            var window = new LibProgressWindow.WindowWrapper(new WindowInteropHelper(this).Handle);
            // Unlike the open path, the progress window here is shown without checking for a zero
            // handle.
            LibProgressWindow.LibProgressWindow.ShowProgressWindow(window);
            var files = new List<string>();
            files.Add(fileName);
            // An extension not listed here leaves fileType at the Swso or Swsx value set above.
            switch (System.IO.Path.GetExtension(fileName).ToLowerInvariant())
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
                  fileType = FileTypes.Jpeg;
                  break;

               case ".bmp":
                  fileType = FileTypes.Bmp;
                  break;
            }

            ImportImageFiles(files, null, true, false, 0);
            SetOpenedFileInformation(fileName, fileType);
            LibProgressWindow.LibProgressWindow.HideProgressWindow(true);
         }
      }

      /// <summary>
      /// Decides whether pending backups should replace opening the given file. Notes with no
      /// default page data are ignored. Transparent pages are counted in whiteNoteCounter and all
      /// others in transparantNoteCounter. With no pending backups it returns false.
      /// </summary>
      protected bool CheckForBackUpNote()
      {
         bool ret = false;
         if (((App)Application.Current).isBackUpFile)
         {
            int whiteNoteCounter = 0;
            int transparantNoteCounter = 0;
            foreach (var id in ((App)Application.Current).BackUpNotes)
            {
               var backUpPage = noteController.GetDefaultPageData(id);
               if (backUpPage != null)
               {
                  if (backUpPage.Background.BackgroundType == BackgroundTypes.Transparent)
                  {
                     whiteNoteCounter++;
                  }
                  else
                  {
                     transparantNoteCounter++;
                  }
               }
            }

            // Example: a non-transparent window with MaximumNoOfWhiteBoards = 2 and backups of two
            // white notes and one transparent note. transparantNoteCounter is 2, so this returns
            // true.
            if (IsTransparent && whiteNoteCounter == 1)
            {
               return ret = true;
            }
            else if (!IsTransparent && transparantNoteCounter == MaximumNoOfWhiteBoards)
            {
               return ret = true;
            }

         }

         return ret;
      }

      /// <summary>
      /// Records the path and type used for later saves, together with a saved dialog result
      /// holding that single path. Storage is LocalStorage unless the file's directory exactly
      /// equals a removable-storage access folder path, in which case it is USBStorage.
      /// </summary>
      internal void SetOpenedFileInformation(string fileName, FileTypes fileType)
      {
         this.saveFileType = fileType;
         this.openedfilePath = fileName;
         this.storageType = Sharp.CustomDialog.DialogResult.StorageType.LocalStorage;
         List<Sharp.CustomDialog.ZenriZa.AccessPointData.AccessPointFolderData> btnSources = Globals.GetRemovableStorageList();

         if (!string.IsNullOrEmpty(this.openedfilePath))
         {
            string dir = Path.GetDirectoryName(this.openedfilePath);

            foreach (var item in btnSources)
            {
               // The match is an exact string comparison, so a file in a subfolder of a removable
               // drive stays LocalStorage.
               if (item.AccessFolderPath == dir)
               {
                  this.storageType = Sharp.CustomDialog.DialogResult.StorageType.USBStorage;
                  break;
               }
            }
         }

         this.savedCustomFileDialogResult = new MyDialogResult();
         // An empty openedfilePath is still wrapped in the collection, so the dialog result always
         // holds exactly one entry.
         this.savedCustomFileDialogResult.result = new Sharp.CustomDialog.DialogResult(new Collection<string> { this.openedfilePath }, this.storageType, string.Empty, string.Empty);
      }

      /// <summary>
      /// Opens the first page of pages on the canvas and connects the window to the note. pages[0]
      /// is read before the Count check, so the list must hold at least one id.
      /// </summary>
      protected void PageSetup()
      {
         // Each dimension is raised to its minimum independently. Example: a width below
         // MinimumSheetWidth becomes MinimumSheetWidth, while an adequate height is kept.
         Size size = Globals.GetCurrentMonitorWorkSize();
         if (size.Width < Constants.MinimumSheetWidth)
         {
            size.Width = Constants.MinimumSheetWidth;
         }

         if (size.Height < Constants.MinimumSheetHeight)
         {
            size.Height = Constants.MinimumSheetHeight;
         }

         // Set the current page identifier.
         this.currentPageId = this.pages[0];

         this.objectCanvas.Visibility = Visibility.Visible;
         this.objectCanvas.Background = new SolidColorBrush(Colors.Transparent);

         // Only stores the handler, without subscribing it here. When run, it refreshes the page
         // thumbnail if a note controller exists, and always refreshes the pan image.
         this.canvasUpdatedEvent = (sender, e) =>
         {
            if (this.noteController != null)
            {
               this.UpdatePageThumbnail();
            }
            this.UpdatePanImage();
         };

         // The canvas is resized to the clamped monitor size, not to the page size.
         this.drawingCanvas.ReSize(size);

         if (pages.Count > 0)
         {
            // This repeats the id set above, so the setter does nothing; OpenPage is what loads
            // the page onto the canvas.
            currentPageId = pages[0];
            objectCanvas.OpenPage(currentPageId);
         }

         // Bindings inside SubGrid resolve against this window's properties.
         SubGrid.DataContext = this;

         this.RegisterNotemanagerEvents();

         this.UpdatePageIndexDetails();
      }

      #endregion Sheet Process

      #region Note Manager Events

      /// <summary>
      /// Subscribes this window's handlers to the note manager and its thumbnail control.
      /// Thumbnails are loaded only when the list is still empty, using this window's transparency
      /// flag.
      /// </summary>
      private void RegisterNotemanagerEvents()
      {
         this.PSNoteManager.AddPageClick += this.PSNoteManager_NoteManagerAddClick;
         this.PSNoteManager.PreviousPageClick += this.PSNoteManager_PreviousPageClick;
         this.PSNoteManager.NextPageClick += this.PSNoteManager_NextPageClick;
         this.PSNoteManager.PageThumbnailsControl.ShowThumbnailClick += this.PSNoteManager_ShowThumbnailClick;
         this.PSNoteManager.PageThumbnailsControl.PageClicked += this.PSNoteManager_PageClicked;
         this.PSNoteManager.PageThumbnailsControl.MultiOperationSelected += this.PSNoteManager_MultiOperationSelected;
         this.PSNoteManager.MinimizeClick += this.PSNoteManager_MinimizeClick;
         this.PSNoteManager.RestoreDown += this.PSNoteManager_RestoreDownClick;
         this.PSNoteManager.ExitClick += this.PSNoteManager_ExitClick;

         //Register events for board list button
         this.PSNoteManager.BoardListClicked += new EventHandler(this.PSNoteManager_BoardListClicked);

         //Register for quick search events

         this.PSNoteManager.SearchButtonClick += PSNoteManager_SearchButtonClick;
         this.PSNoteManager.ExitSearchButtonClick += PSNoteManager_ExitSearchButtonClick;
         this.PSNoteManager.SearchNextClick += PSNoteManager_SearchNextClick;
         this.PSNoteManager.SearchPreviousClick += PSNoteManager_SearchPreviousClick;
         this.PSNoteManager.SearchTextBoxFocus += PSNoteManager_SearchTextBoxFocus;
         this.PSNoteManager.SettingsNoteManager += PSNoteManager_SettingsNoteManager;
         this.PSNoteManager.SWitchButtonClick += PSNoteManager_SWitchButtonClick;
         this.PSNoteManager.OnNoteManagerMouseUp += PSNoteManager_OnNoteManagerMouseUp;

         if (this.PSNoteManager.NoteThumbnailList.Items.Count == 0)
         {
            this.PSNoteManager.SetThumbnails(this.noteController.GetPageThumbnails(this.pageThumbnailSize), this.isTransparent);
         }
      }

      /// <summary>
      /// The eraser cursor is reset whenever the mouse is released over the note manager.
      /// </summary>
      void PSNoteManager_OnNoteManagerMouseUp(object sender, EventArgs e)
      {
         // Reset the eraser cursor
         this.EraserMouseLeave();
      }

      #endregion Note Manager Events

      /// <summary>
      /// Sets the switch button in screenshade or classic view
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void PSNoteManager_SWitchButtonClick(object sender, EventArgs e)
      {
         // Needs a local square menu with its control. It creates the SwitchButton submenu, loads
         // it at the origin at 85 by 85, and then copies the primary square menu's mode so both
         // stay in step.
         if (localSquareMenu != null && localSquareMenu.squareMenuControl != null)
         {
            SwitchButton switchButtonSubmenu = CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.SwitchButton) as SwitchButton;
            if (switchButtonSubmenu != null)
            {
               switchButtonSubmenu.LoadSubmenu(new Point(), 85, 85);
            }
            //Keep the squaremenu current mode update with the primarySquareMenu
            localSquareMenu.squareMenuControl.Mode = this.primarySquareMenuMode;
         }
      }

      /// <summary>
      /// //Performs button switch and picture replacement
      /// </summary>
      private void OnSwitching()
      {
         // Steps the touch mode and writes the same pair of values to both App.DefaultSettings and
         // MainTab.currentSettings. With active pen A or B on BigPad2, the mode toggles between
         // both-off and dual-touch. Without an active pen, it moves from both-off to multi-touch
         // and then alternates between multi and dual. Any other pen mode changes nothing but
         // still refreshes.
         if (App.DefaultSettings.PensoftAppSettings.ActivePenMode is UseActivePen.UseActivePenA or UseActivePen.UseActivePenB && IsBigPad2PenOn)
         {
            // From both-off the mode turns on dual touch. Any other state turns both off.
            if (!App.DefaultSettings.PensoftAppSettings.DualTouch && !App.DefaultSettings.PensoftAppSettings.MultiTouch)
            {
               App.DefaultSettings.PensoftAppSettings.DualTouch = true;
               App.DefaultSettings.PensoftAppSettings.MultiTouch = false;
               MainTab.currentSettings.PensoftAppSettings.DualTouch = true;
               MainTab.currentSettings.PensoftAppSettings.MultiTouch = false;
            }
            else
            {
               App.DefaultSettings.PensoftAppSettings.DualTouch = false;
               App.DefaultSettings.PensoftAppSettings.MultiTouch = false;
               MainTab.currentSettings.PensoftAppSettings.DualTouch = false;
               MainTab.currentSettings.PensoftAppSettings.MultiTouch = false;
            }
         }
         else if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.DonotUseActivePen)
         {
            // Example: both-off becomes multi, multi becomes dual, and dual becomes multi again.
            // Both-on becomes both-off.
            if (!App.DefaultSettings.PensoftAppSettings.DualTouch && !App.DefaultSettings.PensoftAppSettings.MultiTouch)
            {
               App.DefaultSettings.PensoftAppSettings.DualTouch = false;
               App.DefaultSettings.PensoftAppSettings.MultiTouch = true;
               MainTab.currentSettings.PensoftAppSettings.DualTouch = false;
               MainTab.currentSettings.PensoftAppSettings.MultiTouch = true;
            }
            else if (App.DefaultSettings.PensoftAppSettings.DualTouch && !App.DefaultSettings.PensoftAppSettings.MultiTouch)
            {
               App.DefaultSettings.PensoftAppSettings.DualTouch = false;
               App.DefaultSettings.PensoftAppSettings.MultiTouch = true;
               MainTab.currentSettings.PensoftAppSettings.DualTouch = false;
               MainTab.currentSettings.PensoftAppSettings.MultiTouch = true;
            }
            else if (!App.DefaultSettings.PensoftAppSettings.DualTouch && App.DefaultSettings.PensoftAppSettings.MultiTouch)
            {
               App.DefaultSettings.PensoftAppSettings.DualTouch = true;
               App.DefaultSettings.PensoftAppSettings.MultiTouch = false;
               MainTab.currentSettings.PensoftAppSettings.DualTouch = true;
               MainTab.currentSettings.PensoftAppSettings.MultiTouch = false;
            }
            else
            {
               App.DefaultSettings.PensoftAppSettings.DualTouch = false;
               App.DefaultSettings.PensoftAppSettings.MultiTouch = false;
               MainTab.currentSettings.PensoftAppSettings.DualTouch = false;
               MainTab.currentSettings.PensoftAppSettings.MultiTouch = false;
            }
         }
         // The new values are pushed to MainTab and applied before the switch button images are
         // refreshed.
         MainTab.SetBigPadVariableValues(App.DefaultSettings.PensoftAppSettings.ActivePenMode, App.DefaultSettings.PensoftAppSettings.MultiTouch);
         SettingChanged_DualTouch_OR_IsDualTouchOn_IsGestureOn_MultiTouch(App.DefaultSettings.PensoftAppSettings);
         UpdateSwitchButtonImage();
      }

      /// <summary>
      /// Runs under a wait cursor and updates the switch button on every whiteboard and transparent
      /// board window. Each window's SwitchButton submenu is created if it is missing and given the
      /// current icon. The square-menu and classic-menu buttons are then updated to match, and on
      /// BigPad2 the app's other square menus are updated as well.
      /// </summary>
      private void UpdateSwitchButtonImage()
      {
         using (WaitCursor wait = new WaitCursor())
         {
            // Get all the windows.
            List<MainWindow> pensoftWindows = ((App)System.Windows.Application.Current).whiteBoardList.Values.ToList();

            if (((App)System.Windows.Application.Current).transparentBoardList.Count() > 0)
            {
               pensoftWindows.AddRange(((App)System.Windows.Application.Current).transparentBoardList.Values);
            }

            // The current classic button list is written back into both settings objects as the
            // same list instance.
            List<Squaremenu.SubSquareMenu> currentClassicMenu = MainTab.currentSettings.PensoftAppSettings.DynamicClassicSettings.Button;
            MainTab.currentSettings.PensoftAppSettings.DynamicClassicSettings.Button = currentClassicMenu;
            App.DefaultSettings.PensoftAppSettings.DynamicClassicSettings.Button = currentClassicMenu;
            foreach (MainWindow w in pensoftWindows)
            {
               if (w.localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.SwitchButton] == null)
               {
                  w.localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.SwitchButton] = CreateSubmenuControl(w.localSquareMenu, Squaremenu.SubSquareMenu.SwitchButton);
               }

               if (w.localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.SwitchButton] != null)
               {
                  w.localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.SwitchButton].IconImage = SwitchButton.GetImage();
                  // The refresh uses this window's classic menu control rather than w's, so it
                  // runs once per window on the same control.
                  if (currentClassicMenu.IndexOf(Squaremenu.SubSquareMenu.SwitchButton) >= 0)
                  {
                     if (PSClassicMenuControl.IsLargeMode())
                     {
                        PSClassicMenuControl.ClassicMenuLargeView.Items.Refresh();
                     }
                     else
                     {
                        PSClassicMenuControl.ClassicMenuSmallView.Items.Refresh();
                     }
                  }

                  // The classic button properties are updated on w only when the current menu
                  // style is not the square menu.
                  if (MenuStyle.SquareMenu != settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true))
                  {
                     w.PSClassicMenuControl.UpdateClassicMenuButtonProperties(w.localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.SwitchButton]);
                  }

                  if (!IsBigPad2PenOn)
                  {
                     // The icon and title are updated at the button's position in
                     // dynamicSettingsList. A missing button gives -1 and skips the update.
                     int btnIndex = settings.dynamicSettingsList.FindIndex(p => p == Squaremenu.SubSquareMenu.SwitchButton);
                     if (btnIndex >= 0)
                     {
                        w.localSquareMenu.squareMenuControl.UpdateDefaultSquaremenuIcon(btnIndex, SwitchButton.GetImage());
                        w.localSquareMenu.squareMenuControl.UpdateDefaultSquaremenuTitle(btnIndex, SwitchButton.GetTitle());

                        // Example: with DualTouch and MultiTouch both false, reverse is true when
                        // the buttons are re-initialised.
                        bool reverse = App.DefaultSettings.PensoftAppSettings.DualTouch == false && App.DefaultSettings.PensoftAppSettings.MultiTouch == false;
                        w.localSquareMenu.squareMenuControl.InitButtonUserControls(reverse);
                     }

                     // The display title is set whenever the SwitchButton key exists in the
                     // submenu dictionary.
                     if (w.localSquareMenu.subMenuControlList.Keys.Contains(Squaremenu.SubSquareMenu.SwitchButton))
                     {
                        w.localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.SwitchButton].DisplayTitle = SwitchButton.GetTitle();
                     }
                  }
               }
            }

            //Update the values in MainTab as well.
            if (IsBigPad2PenOn)
            {
               // On BigPad2 every square menu in the app's list except key 0 is updated. The icon
               // and title are written only when the button index is above 0, and the buttons are
               // re-initialised with reverse false.
               if (((App)System.Windows.Application.Current).squareMenuList != null)
               {
                  foreach (KeyValuePair<int, Squaremenu> item in ((App)System.Windows.Application.Current).squareMenuList)
                  {
                     if (item.Key != 0)
                     {
                        if (item.Value.subMenuControlList[Squaremenu.SubSquareMenu.SwitchButton] == null)
                        {
                           item.Value.subMenuControlList[Squaremenu.SubSquareMenu.SwitchButton] = CreateSubmenuControl(item.Value, Squaremenu.SubSquareMenu.SwitchButton);
                        }
                        item.Value.subMenuControlList[Squaremenu.SubSquareMenu.SwitchButton].IconImage = SwitchButton.GetImage();
                        int btnIndex = settings.dynamicSettingsList.FindIndex(p => p == Squaremenu.SubSquareMenu.SwitchButton);
                        if (btnIndex > 0)
                        {
                           item.Value.squareMenuControl.UpdateDefaultSquaremenuIcon(btnIndex, SwitchButton.GetImage());
                           item.Value.squareMenuControl.UpdateDefaultSquaremenuTitle(btnIndex, SwitchButton.GetTitle());

                           const bool reverse = false;
                           item.Value.squareMenuControl.InitButtonUserControls(reverse);
                        }
                        if (item.Value.subMenuControlList.Keys.Contains(Squaremenu.SubSquareMenu.SwitchButton))
                        {
                           item.Value.subMenuControlList[Squaremenu.SubSquareMenu.SwitchButton].DisplayTitle = SwitchButton.GetTitle();
                        }
                     }
                  }
               }
            }
         }
      }
      #endregion private function
   }
}
