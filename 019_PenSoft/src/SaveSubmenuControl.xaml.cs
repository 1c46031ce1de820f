/*
 * Builds the save submenu's list and turns a chosen entry into one SavePropertyEventArgs, which it
 * raises through OnSavePropertyChanged. The list holds four fixed entries followed by up to four
 * custom entries, read from the registry when the control is created. A press hides the panel and
 * picks the file type from the entry and the board kind. It then calls Action, which reuses the
 * last saved path, asks the save dialog, or passes on the generated name of a custom entry. The
 * same arguments object lasts for the control's life and is refilled on each save, load and close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.SHPenData.Types;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// The square menu's save tool: overwrite, save as new, PDF, image, and the custom save items
    /// configured under HKLM\Software\SHARP\PenSoftwareEx (SaveFile00..03).
    /// </summary>
    public partial class SaveSubmenuControl : SubMenuBase, ISMSubmenuControl
    {
        /// <summary>
        /// Parent key of the custom entries; InitCustomSaveItems appends SaveFile00 to SaveFile03
        /// to it.
        /// </summary>
        private const string BaseRegistryPath = @"Software\SHARP\PenSoftwareEx";

        /// <summary>
        /// What the save handler needs: file type and path, the dialog result, and for custom
        /// items the program to run.
        /// </summary>
        public class SavePropertyEventArgs : BaseSMSubmenuPropertyChangedEventArgs
        {
            /// <summary>
            /// ALL is the only value, so every save sends it.
            /// </summary>
            public enum ExchangeType
            {
                ALL,
            }

            public ExchangeType exchangeType = ExchangeType.ALL;
            public FileTypes FileType;
            public string filePath;
            /// <summary>
            /// True for the overwrite and custom entries; Action reuses the earlier path only when
            /// this is true.
            /// </summary>
            public bool canOverwrite;
            /// <summary>
            /// The dialog result handed to the window: on an overwrite, the one the file was last
            /// saved with; otherwise, the new one from the save dialog.
            /// </summary>
            public MyDialogResult CustomFileDialogResult;
            /// <summary>
            /// None for an overwrite or custom save that skips the dialog, OK after the dialog
            /// gives a file, and Cancel when it gives none.
            /// </summary>
            public System.Windows.Forms.DialogResult SaveSubmenuDialogResult = System.Windows.Forms.DialogResult.None;
            /// <summary>
            /// This and WaitCommand come from the custom entry's registry values CommandLine and
            /// WaitCommand, and are set only when a custom entry is pressed.
            /// </summary>
            public string CustomSaveExePath;
            public string WaitCommand;

            public SavePropertyEventArgs() : base(SMSubmenuEventArgsType.PropertyChange)
            {
            }
        }

        /// <summary>
        /// One entry of the save submenu.
        /// </summary>
        public class SaveTypeButton
        {
            public enum SaveKind
            {
                Overwrite,
                SaveNew,
                Pdf,
                Image,
                Custom,
            }

            public string ImagePath { get; set; }
            public string Text { get; set; }
            /// <summary>
            /// Set only for custom entries; ItemSelected reads SaveFormat, CommandLine and
            /// WaitCommand under this key.
            /// </summary>
            public string RegistryPath { get; set; }
            /// <summary>
            /// Decides which branch of the switch in ItemSelected runs.
            /// </summary>
            public SaveKind Kind { get; set; }
        }

        public event EventHandler<SavePropertyEventArgs> OnSavePropertyChanged;

        /// <summary>
        /// One instance serves every event of this control, so a handler sees the fields as the
        /// last call left them.
        /// </summary>
        public SavePropertyEventArgs savePropEventArgs = new SavePropertyEventArgs();

        public ObservableCollection<SaveTypeButton> SaveItems;

        /// <summary>
        /// These are read-only and set only by the second constructor. With the parameterless one
        /// they stay false and null, so Overwrite then always goes through the save dialog.
        /// </summary>
        private readonly bool isTransparent;
        private readonly string openedFilePath;
        private readonly MyDialogResult savedDialogResult;

        public BitmapImage IconImage { get; set; }
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }

        public SaveSubmenuControl()
        {
            InitializeComponent();
            // The fixed entries come first; the custom ones are appended after them in the order
            // SaveFile00 to SaveFile03.
            SaveItems = new ObservableCollection<SaveTypeButton>
            {
                new SaveTypeButton { ImagePath = Globals.IconImageBasePath + "Save.png", Text = Properties.Resources.ResourceManager.GetString("Save"), Kind = SaveTypeButton.SaveKind.Overwrite },
                new SaveTypeButton { ImagePath = Globals.IconImageBasePath + "SaveNew.png", Text = Properties.Resources.ResourceManager.GetString("SaveNew"), Kind = SaveTypeButton.SaveKind.SaveNew },
                new SaveTypeButton { ImagePath = Globals.IconImageBasePath + "SavePDF.png", Text = Properties.Resources.ResourceManager.GetString("SavePDF"), Kind = SaveTypeButton.SaveKind.Pdf },
                new SaveTypeButton { ImagePath = Globals.IconImageBasePath + "SaveImage.png", Text = Properties.Resources.ResourceManager.GetString("SaveImage"), Kind = SaveTypeButton.SaveKind.Image },
            };
            foreach (SaveTypeButton item in InitCustomSaveItems())
            {
                SaveItems.Add(item);
            }
            SaveTypeView.DataContext = SaveItems;

            DisplayTitle = GetTitle();
            IconImage = GetImagePath();
            SubmenuSquareMenuMode = SquareMenuMode.SaveMode;
            ShowSubmenuOnFirstClick = false;
            HasSubmenuUI = true;
            SubmenuCursor = Cursors.Arrow;
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Built with the window's state at the time: its board kind, the file last opened or saved
        /// and the dialog result and storage that file came from.
        /// </summary>
        public SaveSubmenuControl(bool isTransparent, string openedFilePath, FileTypes saveFileType, MyDialogResult savedDialogResult, Sharp.CustomDialog.DialogResult.StorageType storageType)
            : this()
        {
            // Runs after the parameterless constructor, so the list and custom entries already
            // exist; the shared arguments are seeded so they describe the opened file before the
            // first save.
            this.isTransparent = isTransparent;
            this.openedFilePath = openedFilePath;
            this.savedDialogResult = savedDialogResult;
            savePropEventArgs.FileType = saveFileType;
            savePropEventArgs.filePath = openedFilePath;
            savePropEventArgs.CustomFileDialogResult = savedDialogResult;
        }

        public static BitmapImage GetImagePath()
        {
            // A new BitmapImage is built on each call.
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "Save.png", UriKind.RelativeOrAbsolute));
        }

        public static string GetTitle()
        {
            return Properties.Resources.ResourceManager.GetString("Save");
        }

        /// <summary>
        /// The custom save items the registry configures (a key with a CommandID).
        /// </summary>
        public List<SaveTypeButton> InitCustomSaveItems()
        {
            var items = new List<SaveTypeButton>();
            // Only SaveFile00 to SaveFile03 are looked at; for example, i = 2 gives
            // Software\SHARP\PenSoftwareEx\SaveFile02.
            for (int i = 0; i < 4; i++)
            {
                string itemRegistryPath = string.Format(@"{0}\SaveFile0{1}", BaseRegistryPath, i);
                // A key with no CommandID value, or an empty one, is skipped, so numbers may have
                // gaps and an absent key adds nothing.
                if (string.IsNullOrEmpty(Globals.GetHKLMRegistryValue(itemRegistryPath, "CommandID")))
                {
                    continue;
                }
                items.Add(new SaveTypeButton
                {
                    ImagePath = Globals.GetHKLMRegistryValue(itemRegistryPath, "Icon"),
                    Text = Globals.GetHKLMRegistryValue(itemRegistryPath, "Title"),
                    RegistryPath = itemRegistryPath,
                    Kind = SaveTypeButton.SaveKind.Custom,
                });
            }
            return items;
        }

        /// <summary>
        /// Saves in the given file type. An overwrite of a file already saved, and a custom item
        /// (whose path is set), go straight to the window; otherwise the save dialog asks for the
        /// place, and a cancelled dialog closes the submenu with Cancel.
        /// </summary>
        public void Action(SavePropertyEventArgs.ExchangeType exchangeType, FileTypes fileType, bool canOverwrite, bool isCustomFile)
        {
            // These fields are set anew on each save. filePath and CustomFileDialogResult keep
            // their last value unless a branch below replaces them, and a custom save relies on
            // that for the filePath that ItemSelected set.
            savePropEventArgs.exchangeType = exchangeType;
            savePropEventArgs.FileType = fileType;
            savePropEventArgs.canOverwrite = canOverwrite;
            savePropEventArgs.IsClosing = false;
            savePropEventArgs.SaveSubmenuDialogResult = System.Windows.Forms.DialogResult.None;

            if (!isCustomFile)
            {
                // Reuse needs all three: an overwrite request, a known path, and the dialog result
                // it was saved with. If any one is missing, even the Overwrite entry falls back to
                // the dialog.
                if (canOverwrite && !string.IsNullOrEmpty(openedFilePath) && savedDialogResult != null)
                {
                    savePropEventArgs.filePath = openedFilePath;
                    savePropEventArgs.CustomFileDialogResult = savedDialogResult;
                }
                else
                {
                    // Prefers the window that hosts this control and falls back to the
                    // application's active window.
                    MainWindow mainWindow = Window.GetWindow(this) as MainWindow ?? ((App)Application.Current).ActiveWindow;
                    // The suggested name is the last file's name without folder or extension; for
                    // example, C:\docs\plan.swsx gives plan, and with no file the name is empty.
                    // The count of edited pages also goes to the dialog.
                    MyDialogResult dialogResult = Globals.SaveCustomDialog(Path.GetFileNameWithoutExtension(openedFilePath ?? string.Empty), fileType, isTransparent, mainWindow.GetEditedPages().Count);
                    // A null result, a result without a payload, or an empty file list all count
                    // as a cancel.
                    if (dialogResult == null || dialogResult.result == null || dialogResult.result.FileList.Count == 0)
                    {
                        savePropEventArgs.SaveSubmenuDialogResult = System.Windows.Forms.DialogResult.Cancel;
                        savePropEventArgs.IsClosing = true;
                        // The cancel is reported with IsClosing set, and nothing is saved.
                        OnSavePropertyChanged?.Invoke(this, savePropEventArgs);
                        return;
                    }
                    savePropEventArgs.SaveSubmenuDialogResult = System.Windows.Forms.DialogResult.OK;
                    savePropEventArgs.CustomFileDialogResult = dialogResult;
                    // Only the first chosen file is used.
                    savePropEventArgs.filePath = dialogResult.result.FileList[0];
                }
            }

            // Custom saves reach this point directly, with SaveSubmenuDialogResult still None.
            OnSavePropertyChanged?.Invoke(this, savePropEventArgs);
        }

        public void ResetSelection()
        {
            SaveTypeView.SelectedItem = null;
        }

        /// <summary>
        /// The save icon does not change, so there is nothing to update.
        /// </summary>
        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }

        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // Clears the mark left by the last press before the panel shows again.
            ResetSelection();
            savePropEventArgs.IsClosing = false;
            base.LoadSubmenu(location, refWidth, refHeight);
        }

        private void Item_PreviewClick(object sender, InputEventArgs e)
        {
            OnPress(e, () => ItemSelected(sender));
        }

        private void ItemSelected(object sender)
        {
            // The pressed element's DataContext is the bound list entry; any other object ends the
            // press.
            SaveTypeButton item = (sender as FrameworkElement).DataContext as SaveTypeButton;
            if (item == null)
            {
                return;
            }
            SaveTypeView.SelectedItem = item;
            // The panel is hidden before Action runs, so it is gone while the save dialog is open.
            UnloadSubmenu();

            // Transparent boards save as Swso and others as Swsx; Overwrite, SaveNew and custom
            // board saves use this type.
            FileTypes boardType = isTransparent ? FileTypes.Swso : FileTypes.Swsx;
            switch (item.Kind)
            {
                case SaveTypeButton.SaveKind.Overwrite:
                    Action(SavePropertyEventArgs.ExchangeType.ALL, boardType, true, false);
                    break;
                case SaveTypeButton.SaveKind.SaveNew:
                    Action(SavePropertyEventArgs.ExchangeType.ALL, boardType, false, false);
                    break;
                case SaveTypeButton.SaveKind.Pdf:
                    Action(SavePropertyEventArgs.ExchangeType.ALL, FileTypes.Pdf, false, false);
                    break;
                case SaveTypeButton.SaveKind.Image:
                    // The image format comes from the sheet settings rather than a fixed type.
                    Action(SavePropertyEventArgs.ExchangeType.ALL, App.DefaultSettings.PensoftAppSettings.SheetSettings.FileType, false, false);
                    break;
                // A SaveFormat of "0" picks PDF; any other value, including a missing one, picks
                // the board type.
                case SaveTypeButton.SaveKind.Custom:
                    // A custom item saves under a generated name and hands the file to its program.
                    FileTypes customType = Globals.GetHKLMRegistryValue(item.RegistryPath, "SaveFormat") == "0" ? FileTypes.Pdf : boardType;
                    savePropEventArgs.CustomSaveExePath = Globals.GetHKLMRegistryValue(item.RegistryPath, "CommandLine");
                    savePropEventArgs.WaitCommand = Globals.GetHKLMRegistryValue(item.RegistryPath, "WaitCommand");
                    // The path is filled before Action, which keeps it for a custom save instead
                    // of asking the dialog.
                    savePropEventArgs.filePath = Globals.GetCustomFileName(item.RegistryPath, customType);
                    // canOverwrite and isCustomFile both true send the save straight to the
                    // handler.
                    Action(SavePropertyEventArgs.ExchangeType.ALL, customType, true, true);
                    break;
            }
        }

        private void SubMenuCloseBtn_PreviewMouseUp(object sender, InputEventArgs e)
        {
            OnPress(e, CloseSubmenu);
        }

        private void CloseSubmenu()
        {
            UnloadSubmenu();
            // The close event carries IsClosing true; the other fields stay as the last save set
            // them.
            savePropEventArgs.IsClosing = true;
            OnSavePropertyChanged?.Invoke(this, savePropEventArgs);
        }
    }
}
