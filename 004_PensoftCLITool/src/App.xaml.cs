/*
 * Runs as a command-line exporter. The first argument picks PDF or board-file output, the second
 * gives the target path, and then every stored note is written out and the process exits. Startup
 * sets the culture, prepares the app data folders and initializes the pen controller. The
 * controller supplies the notes, sorted by update date with the oldest first, and a note
 * controller that SaveNote uses to open, save and close each note in turn. One
 * GettingFileExtension instance is shared across the loop and works out each note's output path
 * from its background type. Exporting runs on a background task whose continuation finishes the
 * controller and exits with code 0 or 1.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo.Note;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using Sharp.RenbeTix.SHPenData.Types;
using System.Globalization;

namespace PensoftCLITool
{
    public partial class App : System.Windows.Application
    {
        private SHPenController controller;
        private SHPenNoteController noteController;
        /// <summary>
        /// Starts empty and is replaced by the controller's sorted list in InitialiseSettings;
        /// SaveNote walks it in that order.
        /// </summary>
        private Collection<NoteId> ListofNoteIds = new Collection<NoteId>();

        /// <summary>
        /// Built from the command-line arguments before any note is saved. It holds the white-note
        /// counter, so output names depend on the order of ListofNoteIds.
        /// </summary>
        GettingFileExtension gettingFileExtension;
        /// <summary>
        /// Any exception during setup ends the application with a non-zero exit code, without
        /// exporting.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {

            base.OnStartup(e);
            string[] args = e.Args;
            // With fewer than two arguments, setup and exporting are both skipped and no
            // Environment.Exit call is made here.
            if (args.Count() > 1)
            {
                try
                {
                    gettingFileExtension = new GettingFileExtension(args);
                    InitialiseSettings();
                    // With no stored notes no task starts, so Finish is called directly.
                    if (ListofNoteIds.Count > 0)
                    {
                        // SaveNote runs on a thread-pool task, so its exceptions never reach the
                        // catch below; they show up only through IsFaulted in the continuation.
                        var taskTeam = Task.Factory.StartNew(() =>
                         {
                             SaveNote();
                         });
                        // The controller is always finished; the process exits with code 1 if
                        // SaveNote threw and with code 0 otherwise.
                        taskTeam.ContinueWith(result =>
                        {
                            if (result.IsFaulted)
                            {
                                this.controller.Finish();
                                Environment.Exit(1);
                            }
                            Finish();
                        });

                    }
                    else
                    {
                        Finish();
                    }
                }
                catch (Exception)
                {
                    // Reached only when the argument parsing or InitialiseSettings throws; Finish
                    // is not called on the controller on this path.
                    Environment.Exit(1);
                }
            }
        }
        /// <summary>
        /// Ends the controller's session before exiting with code 0. Environment.Exit does not
        /// return, so nothing after a call to Finish runs.
        /// </summary>
        private void Finish()
        {
            this.controller.Finish();
            Environment.Exit(0);
        }
        /// <summary>
        /// Notes are handled one at a time: each is opened, saved and closed before the next is
        /// opened.
        /// </summary>
        private void SaveNote()
        {
            foreach (NoteId noteId in ListofNoteIds)
            {
                BackgroundTypes backgroundTypes = noteController.GetDefaultPageData(noteId).Background.BackgroundType;
                // Must run before the save, because it sets SavingFilePath and the extension for
                // this note and deletes any file already at that path.
                gettingFileExtension.InitializeFileExtension(backgroundTypes);
                
                Collection<PageId> pageIds = noteController.OpenNote(noteId);
                // Only a transparent note exported as PDF gets a screen capture passed as its
                // backdrop; every other case passes null.
                var boardBackgroundScreenShot = backgroundTypes == BackgroundTypes.Transparent && FileTypes.Pdf == gettingFileExtension.TypeofFile ? GetBoardBackgroundScreenShot() : null;
                noteController.SaveTransparentBoardNote(gettingFileExtension.SavingFilePath, gettingFileExtension.TypeofFile, pageIds, boardBackgroundScreenShot, true);
                noteController.CloseNote(); 
            }
        }
        /// <summary>
        /// Must run before any note is read. It sets the thread culture, creates the tempDB and
        /// tempForSave folders if missing, and initializes the controller before asking it for the
        /// notes and a note controller.
        /// </summary>
        private void InitialiseSettings()
        {            
            string currentLanguage = "en-US";

            // The culture name read from lang.ini replaces the en-US default. It may be empty, and
            // new CultureInfo with an empty name gives the invariant culture.
            currentLanguage = ExternalCultureSettings.SetCultureInfo();
            controller = SHPenController.GetInstance();
            string appDataFolder = Globals.GetAppDataFolder(); 
            string preBootupDBfolder = System.IO.Path.Combine(appDataFolder, "tempDB");
            string tempFolder = System.IO.Path.Combine(appDataFolder, "tempForSave");
            string app_data_type_value = Globals.GetHKLMRegistryValue("Software\\SHARP\\PenSoftware", "AppDataType");
            if (!(System.IO.Directory.Exists(preBootupDBfolder)))
            {
                System.IO.Directory.CreateDirectory(preBootupDBfolder);
            }
            if (!(System.IO.Directory.Exists(tempFolder)))
            {
                System.IO.Directory.CreateDirectory(tempFolder);
            }
            System.Windows.Size migratedThumbnailSize = new System.Windows.Size(Limit.MIN_OBJECT_SIZE, Limit.MIN_OBJECT_SIZE);
            // tempDB is passed for two of the folder arguments, and the application's dispatcher
            // and the limits from Limit and Globals are handed to the controller.
            Sharp.RenbeTix.ElnoVo.BasicInfoData basicInfo = new Sharp.RenbeTix.ElnoVo.BasicInfoData(preBootupDBfolder, tempFolder, preBootupDBfolder, false, Globals.MaxNumberOfSheets, Limit.MAX_STICKY_NOTE_LIMIT_PER_SHEET, Limit.BASIC_INFO_MAX_OBJECT_COUNT, Limit.BASIC_INFO_MAX_IMAGE_OBJECT_COUNT, Limit.BASIC_INFO_MAX_UNDO, false, Application.Current.Dispatcher, new System.Drawing.Size(Limit.THUMBNAIL_SIZE, Limit.THUMBNAIL_SIZE), migratedThumbnailSize, new System.Windows.Size(Limit.MAX_PAGE_WIDTH, Limit.MAX_PAGE_HEIGHT), Limit.MIN_FONT_SIZE, new CultureInfo(currentLanguage), false);
            controller.Initialize(basicInfo);
            // Ascending update date means the least recently updated note is exported first and,
            // among white notes, gets the file name without a number suffix.
            ListofNoteIds = controller.GetSortedNotes(NoteSortTypes.UpdateDateAscending);
            noteController= controller.CreateNoteController();
        }
        /// <summary>
        /// Captures the working area of the screen that shows a window of a process named
        /// SHPenSoftware. If several such processes run, the main window handle of the last one in
        /// the list is used.
        /// </summary>
        internal BitmapImage GetBoardBackgroundScreenShot()
        {
            Process[] processes = Process.GetProcessesByName("SHPenSoftware");
            IntPtr ptr = new IntPtr();
            foreach (Process p in processes)
            {
                ptr = p.MainWindowHandle;
            }
            BitmapImage bitmapImage = new BitmapImage();
            try
            {
                // The working area excludes taskbars and docked bars, so those regions are left
                // out of the capture.
                var Screen2 = System.Windows.Forms.Screen.FromHandle(ptr);
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(Screen2.WorkingArea.Width, Screen2.WorkingArea.Height);

                using (System.Drawing.Graphics gfxScreenshot = System.Drawing.Graphics.FromImage(bitmap))
                {
                    gfxScreenshot.CopyFromScreen(Screen2.WorkingArea.X,
                                 Screen2.WorkingArea.Y,
                                 0,
                                 0,
                                 new System.Drawing.Size(Screen2.WorkingArea.Width, Screen2.WorkingArea.Height),
                                 System.Drawing.CopyPixelOperation.SourceCopy);
                }

                using (var memory = new System.IO.MemoryStream())
                {
                    bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Jpeg);
                    bitmapImage.BeginInit();
                    // The image reads from a new stream holding a copy of the encoded bytes,
                    // because the stream in the using block is disposed when the block ends.
                    bitmapImage.StreamSource = new System.IO.MemoryStream(memory.ToArray());
                    bitmapImage.EndInit();
                    // Freezing lets the image be used from the export task's thread.
                    bitmapImage.Freeze();
                }
            }
            catch (Exception)
            {
            }

            // If anything above throws, the returned BitmapImage has never been initialized, but
            // it is not null.
            return bitmapImage;
        }
    }
}
