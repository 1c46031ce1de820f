/*
 * Builds a group submenu from registry data and runs the action of the item the user picks.
 * InitGroupProperty reads up to nine item slots from the group key, keeps the items whose subkeys
 * have a CommandID, sorts them by subkey name into custom, open, save and insert-image kinds, and
 * binds the resulting list to GroupItemView. A selection, made through SelectionChanged or a
 * stylus preview click, first closes the submenu and raises a closing event. It then branches on
 * the item kind: open and save items hand data to an external program through per-user registry
 * values, and insert-image items collect image paths. Afterwards OnGroupPropertyChanged is raised
 * with the shared propEventArgs and the selection is cleared.
 */
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using SquareMenu;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace PenSoft
{
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for GroupSubmenuControl.xaml
    /// </summary>
    public partial class GroupSubmenuControl :SubMenuBase, ISMSubmenuControl
    {
        /// <summary>
        /// Raised twice around a selection. The first time carries a fresh args object with
        /// IsClosing set; the second carries the shared propEventArgs after the item's action.
        /// </summary>
        public event EventHandler<GroupPropertyEventAgs> OnGroupPropertyChanged;
        /// <summary>
        /// Raised by PerformSave for a SaveFile item, but only when a save actually goes ahead.
        /// </summary>
        public event EventHandler<SaveSubmenuControl.SavePropertyEventArgs> OnGroupSavePropertyChanged;
        /// <summary>
        /// Raised by PerformOpen once for each returned file whose extension is recognised. It
        /// carries the file type and the current merge flag.
        /// </summary>
        public event EventHandler<FolderSubmenuControl.FolderPropertyEventAgs> OnGroupFolderPropertyChanged;
        /// <summary>
        /// Recreated by InitGroupProperty and set as the DataContext of GroupItemView. The stylus
        /// click handler looks items up in it by reference.
        /// </summary>
        public ObservableCollection<GroupTypeButton> GroupItemsList;
        /// <summary>
        /// Raised by PerformInsertImage with the image paths that Globals.PerformCustomInsertImage
        /// returns for the item.
        /// </summary>
        public event EventHandler<InsertImageControlEventArgs> OnGroupInsertImageChanged;


        /// <summary>
        /// Get/Set the button UIElement.
        /// </summary>
        public UIElement ButtonContent
        {
            get;
            set;
        }

        // <summary>
        /// get the Image of the Submenu.
        /// </summary>
        public BitmapImage IconImage
        {
            get;
            set;
        }
        public bool HasSubmenuUI
        {
            get;
            set;
        }

        /// <summary>
        /// Get/Set the submenu cursor.
        /// </summary>
        public System.Windows.Input.Cursor SubmenuCursor
        {
            get;
            set;
        }

        public SquareMenuMode SubmenuSquareMenuMode
        {
            get;
            set;
        }
        public bool ShowSubmenuOnFirstClick
        {
            get;
            set;
        }

        public string GroupId
        {
            get;
            set;
        }

        /// <summary>
        /// Shared by every selection. ItemSelected sets its flags for each item kind before raising
        /// it. isMerge is written only by open items, so other kinds leave it at its last value.
        /// </summary>
        public GroupPropertyEventAgs propEventArgs = new GroupPropertyEventAgs();

        /// <summary>
        /// Runs InitGroupProperty while GroupId is still null. string.Format turns the null into an
        /// empty string, so the group key becomes the base key followed by a backslash. The title
        /// here comes from resources.
        /// </summary>
        public GroupSubmenuControl()
        {
            InitializeComponent();
            InitGroupProperty();
            DisplayTitle = PenSoft.Properties.Resources.ResourceManager.GetString("Group");
            SubmenuSquareMenuMode = SquareMenuMode.GroupMode;
            ShowSubmenuOnFirstClick = true;
            this.Visibility = System.Windows.Visibility.Collapsed;
            this.HasSubmenuUI = true;


            // Removing the handler before adding it leaves exactly one subscription, even if the
            // same handler was already attached.
            GroupItemView.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(GroupType_SelectionChanged);
            GroupItemView.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(GroupType_SelectionChanged);
        }
        public GroupSubmenuControl(string groupId)
        {
            InitializeComponent();
            // GroupId has to be assigned before InitGroupProperty runs, because that method builds
            // the group key from it.
            GroupId = groupId;
            InitGroupProperty();

            string BaseRegistryPath = @"Software\SHARP\PenSoftwareEx";
            // For example, a groupId of "Tools" gives the base path followed by "\Tools"; the
            // title and icon are read from that key.
            string GroupRegistryPath = string.Format(@"{0}\{1}", BaseRegistryPath, groupId);

            DisplayTitle = Globals.GetHKLMRegistryValue(GroupRegistryPath, "Title");
            // GetImage falls back to an empty BitmapImage when the Icon value does not name an
            // existing file.
            IconImage = GetImage(groupId);

            SubmenuSquareMenuMode = SquareMenuMode.GroupMode;
            ShowSubmenuOnFirstClick = true;
            this.Visibility = System.Windows.Visibility.Collapsed;
            this.HasSubmenuUI = true;


            GroupItemView.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(GroupType_SelectionChanged);
            GroupItemView.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(GroupType_SelectionChanged);
        }
        /// <summary>
        /// Rebuilds GroupItemsList from the registry and rebinds it. Item subkeys are resolved
        /// under the base key, not under the group key.
        /// </summary>
        private void InitGroupProperty()
        {

            GroupItemsList = new ObservableCollection<GroupTypeButton>();

            string BaseRegistryPath = @"Software\SHARP\PenSoftwareEx";
            string GroupRegistryPath = string.Format(@"{0}\{1}", BaseRegistryPath, GroupId);
            System.Collections.Generic.IDictionary<string, string> GroupRegDict = new System.Collections.Generic.Dictionary<string, string>();

            string GroupItemNamePrefix = "Item0";
            // Produces the value names "Item00" through "Item08": the prefix "Item0" plus 0 to 8,
            // nine slots in all.
            for (int iGroupItemNamePostfix = 0; iGroupItemNamePostfix < 9; ++iGroupItemNamePostfix)
            {
                String ValueName = string.Empty;

                ValueName = GroupItemNamePrefix + iGroupItemNamePostfix;
                GroupRegDict.Add(ValueName, Globals.GetHKLMRegistryValue(GroupRegistryPath, ValueName));
            }

            foreach (System.Collections.Generic.KeyValuePair<string, string> GroupRegPair in GroupRegDict)
            {
                // Empty slots are skipped. A non-empty slot value names the item's subkey, for
                // example "OpenFile01" becomes the base path plus "\OpenFile01".
                if (!string.IsNullOrEmpty(GroupRegPair.Value))
                {
                    string ItemRegistryPath = string.Empty;
                    ItemRegistryPath = string.Format(@"{0}\{1}", BaseRegistryPath, GroupRegPair.Value);
                    // An item whose subkey has no CommandID value is left out of the list
                    // entirely.
                    if (!string.IsNullOrEmpty(Globals.GetHKLMRegistryValue(ItemRegistryPath, "CommandID")))
                    {
                        // The kind is chosen by an exact match on the subkey name. Names outside
                        // these cases, such as "Custom05" or "OpenFile04", reach default and are
                        // not shown.
                        switch (GroupRegPair.Value)
                        {
                            case "Custom00":
                            case "Custom01":
                            case "Custom02":
                            case "Custom03":
                            case "Custom04":
                                {
                                    GroupItemsList.Add(new GroupTypeButton()
                                    {
                                        ImagePath = Globals.GetHKLMRegistryValue(ItemRegistryPath, "Icon"),
                                        SmallIconPath = Globals.GetHKLMRegistryValue(ItemRegistryPath, "SmallIcon"),
                                        Text = Globals.GetHKLMRegistryValue(ItemRegistryPath, "Title"),
                                        type = GroupItemType.Custom,
                                        ItemRegistryPath = ItemRegistryPath
                                    });
                                    break;

                                }
                            case "OpenFile00":
                            case "OpenFile01":
                            case "OpenFile02":
                            case "OpenFile03":
                                // An OpenMode of "0" gives a plain open. Any other value,
                                // including an empty one, gives OpenandMerge.
                                GroupItemsList.Add(new GroupTypeButton()
                                {
                                    ImagePath = Globals.GetHKLMRegistryValue(ItemRegistryPath, "Icon"),
                                    SmallIconPath = Globals.GetHKLMRegistryValue(ItemRegistryPath, "SmallIcon"),
                                    Text = Globals.GetHKLMRegistryValue(ItemRegistryPath, "Title"),
                                    type = (Globals.GetHKLMRegistryValue(ItemRegistryPath, "OpenMode") == "0") ? GroupItemType.Open : GroupItemType.OpenandMerge,
                                    ItemRegistryPath = ItemRegistryPath
                                });
                                break;
                            case "SaveFile00":
                            case "SaveFile01":
                            case "SaveFile02":
                            case "SaveFile03":
                                GroupItemsList.Add(new GroupTypeButton()
                                {
                                    ImagePath = Globals.GetHKLMRegistryValue(ItemRegistryPath, "Icon"),
                                    SmallIconPath = Globals.GetHKLMRegistryValue(ItemRegistryPath, "SmallIcon"),
                                    Text = Globals.GetHKLMRegistryValue(ItemRegistryPath, "Title"),
                                    type = GroupItemType.Save,
                                    ItemRegistryPath = ItemRegistryPath
                                });
                                break;
                            case "InsertImage00":
                            case "InsertImage01":
                            case "InsertImage02":
                            case "InsertImage03":
                                // Insert-image items are filtered against the transparent state of
                                // the window that is active when the list is built. The list
                                // therefore depends on that window at construction time.
                                bool isTransparentActive = ((App)Application.Current).ActiveWindow.IsTransparent;
                                if ( (string.IsNullOrEmpty(ItemRegistryPath)) || (Globals.IsCustomInsertImageItemAllowed(ItemRegistryPath, isTransparentActive)) )
                                {
                                    // IsDeleteFile is true only when the DeleteFile value is
                                    // exactly "1".
                                    GroupItemsList.Add(new GroupTypeButton()
                                    {
                                        ImagePath = Globals.GetHKLMRegistryValue(ItemRegistryPath, "Icon"),
                                        SmallIconPath = Globals.GetHKLMRegistryValue(ItemRegistryPath, "SmallIcon"),
                                        Text = Globals.GetHKLMRegistryValue(ItemRegistryPath, "Title"),
                                        type = GroupItemType.InsertImage,
                                        ItemRegistryPath = ItemRegistryPath,
                                        IsDeleteFile = 1 == ((Globals.GetHKLMRegistryValue(ItemRegistryPath, "DeleteFile") == "1") ? 1 : 0)
                                    });
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // GroupItemView displays whatever GroupItemsList holds at this point.
            GroupItemView.DataContext = GroupItemsList;
        }

        /// <summary>
        /// Launches the program named in an item's CommandLine value, passing filePath in place of
        /// %f. The caller later reads the chosen file back from the per-user Open value.
        /// </summary>
        private static void ExecuteCustomOpen(string CustomOpenExePath, string filePath)
        {
            // for swsx and sws file save filter
            string SwsSaveFilter = ".swsx|.sws";
            // The extension filter handed to the program is ".swso" when the active window is
            // transparent and ".swsx|.sws" otherwise.
            if (((App)Application.Current).ActiveWindow.IsTransparent)
            {
                SwsSaveFilter = ".swso";
            }

            // PerformOpen reads this same per-user value back after the launch, so it both carries
            // the filter out and carries the result in.
            Globals.CreateHKCURegistryValue(@"Software\SHARP\PenSoftware\Open");
            Globals.SetHKCURegistryValue(@"Software\SHARP\PenSoftware\Open", SwsSaveFilter);

            string exePath = string.Empty;
            string exeArgument = string.Empty;
            try
            {
                // The command is split at ".exe". For example, `C:\app\tool.exe -o %f` gives the
                // path `C:\app\tool.exe` and the argument ` -o "<filePath>"`. Without ".exe",
                // index 1 throws: exePath keeps the whole text plus ".exe" and the argument stays
                // empty.
                string[] splitResult = CustomOpenExePath.Split(new string[] { ".exe" }, StringSplitOptions.None);
                exePath = splitResult[0] + ".exe";
                exeArgument = splitResult[1];
                exeArgument = exeArgument.Replace("%f", string.Format("\"{0}\"",filePath));
            }
            catch (Exception)
            { }
            Globals.RunExternalAppProcess(exePath, exeArgument, "1", "Open", false);
        }

        private void GroupType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The event is marked handled so the selection change does not bubble to parent
            // selectors.
            ItemSelected(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Closes the submenu, runs the action for the selected item's kind, then reports through
        /// OnGroupPropertyChanged. It also runs when the selection becomes null; then only the
        /// closing steps and the property event happen.
        /// </summary>
        private void ItemSelected(object sender)
        {
            GroupTypeButton groupTypeButton = GroupItemView.SelectedItem as GroupTypeButton;

            // The submenu is closed and the closing event sent before any action runs, so handlers
            // see the closing event first.
            UnloadSubmenu();
            PublishClosingEvent();

            if (groupTypeButton != null)
            {
                switch(groupTypeButton.type)
                {
                    case GroupItemType.Custom:
                        // Custom items run nothing here. Subscribers receive isCustomitem set and
                        // the item's registry path through OnGroupPropertyChanged.
                        propEventArgs.isCustomitem = true;
                        propEventArgs.customRegistryPath = groupTypeButton.ItemRegistryPath;
                        break;
                    case GroupItemType.Save:
                        propEventArgs.isCustomitem = false;
                        PerformSave(sender, groupTypeButton);
                        break;
                    case GroupItemType.Open:
                        propEventArgs.isCustomitem = false;
                        propEventArgs.isMerge = false;
                        PerformOpen(sender, groupTypeButton);
                        break;
                    case GroupItemType.OpenandMerge:
                        propEventArgs.isCustomitem = false;
                        propEventArgs.isMerge = true;
                        PerformOpen(sender, groupTypeButton);
                        break;
                    case GroupItemType.InsertImage:
                        propEventArgs.isCustomitem = false;
                        PerformInsertImage(sender, groupTypeButton);
                        break;
                    default:
                        break;
                }
            }

            // isCustomitem is reset after raising so the shared args are not still marked custom
            // on the next raise.
            if (OnGroupPropertyChanged != null)
            {
                OnGroupPropertyChanged(this, propEventArgs);
                propEventArgs.isCustomitem = false;
            }
            // Clearing the selection lets the same item be picked again. The change fires
            // SelectionChanged once more, and that re-entry has a null item.
            GroupItemView.SelectedItem = null;
        }

        /// <summary>
        /// Collects the image paths for the item and raises OnGroupInsertImageChanged. The args
        /// carry the item's registry path and the InsertCustomImageFiles type.
        /// </summary>
        private void PerformInsertImage(object sender, GroupTypeButton groupTypeButton)
        {
            System.Collections.Generic.List<string> ImageFilePaths = new System.Collections.Generic.List<string>();
            ImageFilePaths = Globals.PerformCustomInsertImage(groupTypeButton.ItemRegistryPath);
            InsertImageControlEventArgs e = new InsertImageControlEventArgs();
            e.insertImageMenuType = InsertImageControlEventArgs.InsertImageMenuType.InsertCustomImageFiles;
            e.ImageFilePaths = ImageFilePaths;
            e.CustomInsertImageRegPath = groupTypeButton.ItemRegistryPath;
            if (OnGroupInsertImageChanged != null)
            {
                OnGroupInsertImageChanged(this, e);
            }
        }

        /// <summary>
        /// Runs the item's external open command, takes the file path it leaves in the per-user
        /// Open value, and raises OnGroupFolderPropertyChanged for that file. The merge flag comes
        /// from propEventArgs, which ItemSelected sets first.
        /// </summary>
        private void PerformOpen(object sender, GroupTypeButton groupTypeButton)
        {
            System.Collections.ObjectModel.Collection<string> openFileResult = new System.Collections.ObjectModel.Collection<string>();
            string executableCommandWithArgument = Globals.GetHKLMRegistryValue(groupTypeButton.ItemRegistryPath, "CommandLine");
            // The FilePath value replaces %f in the CommandLine value; it is passed on as the
            // launch argument, not used as a filter.
            string fileFilter = Globals.GetHKLMRegistryValue(groupTypeButton.ItemRegistryPath, "FilePath");

            ExecuteCustomOpen(executableCommandWithArgument, fileFilter);
            // The result is read from the same per-user value and then deleted, so the next open
            // begins without a leftover result.
            string openResult = Globals.GetHKCURegistryValue(@"Software\SHARP\PenSoftware\Open");
            Globals.DeleteHKCURegistryValue(@"Software\SHARP\PenSoftware\Open");
            // Only a path to an existing file is accepted. Otherwise the collection stays empty
            // and no event is raised.
            if (File.Exists(openResult))
            {
                openFileResult = new System.Collections.ObjectModel.Collection<string>();
                openFileResult.Add(openResult);
            }

            string fileToOpen = null;
            if(openFileResult != null)
            for (int iFileIndex = 0; iFileIndex < openFileResult.Count; iFileIndex++)
            {
                fileToOpen = openFileResult[iFileIndex];
                string extensionType = System.IO.Path.GetExtension(fileToOpen);
                if (extensionType != null)
                {
                    // Extensions are compared in lower case. ".jpeg" and ".jpg" both map to JPG,
                    // ".tif" and ".tiff" both map to TIFF, and any other extension is ignored.
                    switch (extensionType.ToLower())
                    {
                        case ".jpeg":
                            OnGroupFolderPropertyChanged(this, new FolderSubmenuControl.FolderPropertyEventAgs(fileToOpen, FolderSubmenuControl.FileTypeToOpen.JPG, propEventArgs.isMerge, true));
                            break;
                        case ".jpg":
                            OnGroupFolderPropertyChanged(this, new FolderSubmenuControl.FolderPropertyEventAgs(fileToOpen, FolderSubmenuControl.FileTypeToOpen.JPG, propEventArgs.isMerge, true));
                            break;
                        case ".tif":
                        case ".tiff":
                            OnGroupFolderPropertyChanged(this, new FolderSubmenuControl.FolderPropertyEventAgs(fileToOpen, FolderSubmenuControl.FileTypeToOpen.TIFF, propEventArgs.isMerge, true));
                            break;
                        case ".png":
                            OnGroupFolderPropertyChanged(this, new FolderSubmenuControl.FolderPropertyEventAgs(fileToOpen, FolderSubmenuControl.FileTypeToOpen.PNG, propEventArgs.isMerge, true));
                            break;
                        case ".bmp":
                            OnGroupFolderPropertyChanged(this, new FolderSubmenuControl.FolderPropertyEventAgs(fileToOpen, FolderSubmenuControl.FileTypeToOpen.BMP, propEventArgs.isMerge, true));
                            break;
                        case ".pdf":
                            OnGroupFolderPropertyChanged(this, new FolderSubmenuControl.FolderPropertyEventAgs(fileToOpen, FolderSubmenuControl.FileTypeToOpen.PDF, propEventArgs.isMerge, true));
                            break;
                        case ".sws":
                            OnGroupFolderPropertyChanged(this, new FolderSubmenuControl.FolderPropertyEventAgs(fileToOpen, FolderSubmenuControl.FileTypeToOpen.SWS, propEventArgs.isMerge, true));
                            break;
                        case ".swso":
                            OnGroupFolderPropertyChanged(this, new FolderSubmenuControl.FolderPropertyEventAgs(fileToOpen, FolderSubmenuControl.FileTypeToOpen.SWSO, propEventArgs.isMerge, true));
                            break;
                        case ".swsx":
                            OnGroupFolderPropertyChanged(this, new FolderSubmenuControl.FolderPropertyEventAgs(fileToOpen, FolderSubmenuControl.FileTypeToOpen.SWSX, propEventArgs.isMerge, true));
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds save arguments from the item's registry values and raises
        /// OnGroupSavePropertyChanged. This happens only when CheckIsEmptyPage on the hosting
        /// MainWindow returns at least one entry.
        /// </summary>
        private void PerformSave(object sender, GroupTypeButton groupTypeButton)
        {
            SaveSubmenuControl.SavePropertyEventArgs saveArgs = new SaveSubmenuControl.SavePropertyEventArgs();

            MainWindow mainWindow = Window.GetWindow(this) as MainWindow;

            Collection<PageId> emptyPageList = new Collection<PageId>();
            emptyPageList = mainWindow.CheckIsEmptyPage();
            // With an empty collection, no save arguments are raised and the resource message
            // keyed "Empty" is shown instead.
            if (emptyPageList.Count > 0)
            {
                bool isTransparentActive = mainWindow.IsTransparent;
                string extensionID = string.Empty;
                // A SaveFormat of "0" always saves PDF. Otherwise the format is SWSO for a
                // transparent window and SWSX for any other.
                if (Globals.GetHKLMRegistryValue(groupTypeButton.ItemRegistryPath, "SaveFormat").ToString() == "0")
                {
                    extensionID = ".pdf";
                    saveArgs.FileType = FileTypes.Pdf;
                }
                else if (isTransparentActive)
                {
                    extensionID = ".swso";
                    saveArgs.FileType = FileTypes.Swso;
                }
                else
                {
                    extensionID = ".swsx";
                    saveArgs.FileType = FileTypes.Swsx;
                }

                // sets sws file save filter
                Globals.CreateHKCURegistryValue(@"Software\SHARP\PenSoftware\Save");
                // The chosen extension is written to the per-user Save value before subscribers
                // receive the arguments.
                Globals.SetHKCURegistryValue(@"Software\SHARP\PenSoftware\Save", extensionID);

                saveArgs.CustomSaveExePath = Globals.GetHKLMRegistryValue(groupTypeButton.ItemRegistryPath, "CommandLine");
                // The target file name is built from the item's registry key and the FileType
                // chosen above.
                saveArgs.filePath = Globals.GetCustomFileName(groupTypeButton.ItemRegistryPath, saveArgs.FileType);
                saveArgs.canOverwrite = true;

                saveArgs.WaitCommand = Globals.GetHKLMRegistryValue(groupTypeButton.ItemRegistryPath, "WaitCommand");
                MyDialogResult activeCustomDialog = new MyDialogResult();
                // Wraps the single target path in a DialogResult with local storage and two empty
                // strings, so subscribers get it in dialog-result form.
                activeCustomDialog.result = new Sharp.CustomDialog.DialogResult(
                    new Collection<string>() { saveArgs.filePath },
                    Sharp.CustomDialog.DialogResult.StorageType.LocalStorage,
                    "",
                    "");
                saveArgs.CustomFileDialogResult = activeCustomDialog;
                saveArgs.IsClosing = false;
                if (OnGroupSavePropertyChanged != null)
                {
                    OnGroupSavePropertyChanged(this, saveArgs);
                }
            }
            else
            {
                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.ResourceManager.GetString("Empty"), MessageBoxButton.OK, MessageBoxImage.Information, ((App)Application.Current).ActiveWindow, -1);
            }
        }
        #region ISMSubmenuControl Interface

        /// <summary>
        /// Sets the ID of the Submenu.
        /// </summary>
        /// <param name="id">ID to be set.</param>
        public void SetID(int id)
        {
            // Stores the id in the Id member that GetID returns.
            this.Id = id;
        }

        /// <summary>
        /// Retrieves the ID of the Submenu control.
        /// </summary>
        /// <returns>ID for the Submenu.</returns>
        public int GetID()
        {
            return this.Id;
        }
        public void SetSquaremenuIcon(System.Windows.Media.Brush titleColor, bool updateSquaremenuIcon)
        {
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// The mouse, touch and stylus overloads all do the same thing: close the submenu and send
        /// the closing event.
        /// </summary>
        private void SubMenuCloseBtn_PreviewClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
        }

        private void SubMenuCloseBtn_PreviewClick(object sender, System.Windows.Input.TouchEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
        }

        private void SubMenuCloseBtn_PreviewClick(object sender, System.Windows.Input.StylusEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
        }

        /// <summary>
        /// Uses a new args object with IsClosing set, so the shared propEventArgs is left
        /// untouched.
        /// </summary>
        private void PublishClosingEvent()
        {
            GroupPropertyEventAgs closingPropEventArgs = new GroupPropertyEventAgs();
            closingPropEventArgs.IsClosing = true;
            closingPropEventArgs.isCustomitem = false;
            if (OnGroupPropertyChanged != null)
            {
                OnGroupPropertyChanged(this, closingPropEventArgs);
            }
        }
        #endregion

        private void Item_PreviewClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Selects the GroupTypeButton bound to the tapped element. Setting SelectedItem raises
        /// SelectionChanged, which runs ItemSelected.
        /// </summary>
        private void Item_PreviewClick(object sender, StylusEventArgs e)
        {
            FrameworkElement FrameworkElement = sender as FrameworkElement;
            if (null == FrameworkElement)
            {
                return;
            }
            object dataContent = FrameworkElement.DataContext;
            if (dataContent != null)
            {
                if (dataContent is GroupTypeButton)
                {
                    // Looking the item up in GroupItemsList by index selects the same instance
                    // that is bound to the element.
                    GroupItemView.SelectedItem = this.GroupItemsList[this.GroupItemsList.IndexOf(dataContent as GroupTypeButton)];
                }
            }
            // The stylus event is marked handled even when no item was found.
            e.Handled = true;
        }
        #region

        /// <summary>
        /// Returns the image named by the group key's Icon value. When that value is not an
        /// existing file, it returns an empty BitmapImage instead.
        /// </summary>
        internal static BitmapImage GetImage(string groupId)
        {
            string BaseRegistryPath = @"Software\SHARP\PenSoftwareEx";
            string GroupRegistryPath = string.Format(@"{0}\{1}", BaseRegistryPath, groupId);

            BitmapImage IconImage = new BitmapImage();

            string imagepath = Globals.GetHKLMRegistryValue(GroupRegistryPath, "Icon");
            if (File.Exists(imagepath))
            {
                IconImage = new BitmapImage(new Uri(imagepath, UriKind.RelativeOrAbsolute));
            }


            return IconImage;
        }

        /// <summary>
        /// Reads the same Title value that the groupId constructor uses for DisplayTitle.
        /// </summary>
        internal static string GetTitle(string groupId)
        {
            string BaseRegistryPath = @"Software\SHARP\PenSoftwareEx";
            string GroupRegistryPath = string.Format(@"{0}\{1}", BaseRegistryPath, groupId);
            return Globals.GetHKLMRegistryValue(GroupRegistryPath, "Title");
        }
        #endregion
    }

    /// <summary>
    /// Arguments for OnGroupPropertyChanged, created with the PropertyButtonView event type. A
    /// custom item sets isCustomitem and customRegistryPath. isMerge records whether the last open
    /// was a merge.
    /// </summary>
    public class GroupPropertyEventAgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        public bool isCustomitem
        {
            get;
            set;

        }
        public bool isMerge
        {
            get;
            set;

        }
        public string customRegistryPath
        {
            get;
            set;

        }
        public GroupPropertyEventAgs()
            : base(SMSubmenuEventArgsType.PropertyButtonView)
        {
        }
    }

    /// <summary>
    /// One entry of the group list, filled from an item's registry subkey. type selects the action,
    /// and ItemRegistryPath is the key the actions read their settings from.
    /// </summary>
    public class GroupTypeButton
    {
        public string Text { get; set; }
        public string ImagePath { get; set; }
        public string SmallIconPath { get; set; }
        public GroupItemType type { get; set; }
        public string ItemRegistryPath { get; set; }
        public bool IsDeleteFile { get; set; }
        public GroupTypeButton() { }
        public GroupTypeButton(string text, string imgpath)
        {
            Text = text;
            ImagePath = imgpath;
        }
    }
}
