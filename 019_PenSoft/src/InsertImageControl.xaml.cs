/*
 * Builds the insert-image submenu and turns a tap on one of its entries into an
 * OnInsertImageChanged event. The list holds two fixed entries (image file and screen capture)
 * followed by up to four custom entries read from the registry, and it is bound to
 * InsertImageView. Choosing an entry selects it, unloads the submenu, and then raises the event
 * with arguments that depend on the entry's menu type. The close button raises the same event with
 * IsClosing set instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Sent by the insert-image submenu: files to insert, a screen capture, or the files of a
    /// custom insert item; or the closing of the submenu.
    /// </summary>
    public class InsertImageControlEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        /// <summary>
        /// The menu type decides which argument fields ItemSelected fills: only paths for a file
        /// insertion, nothing for a capture, and paths plus registry key for a custom item.
        /// </summary>
        public enum InsertImageMenuType
        {
            GraphicsFileInsertion,
            ScreenCapture,
            InsertCustomImageFiles,
        }

        public InsertImageMenuType insertImageMenuType;
        public List<string> ImageFilePaths;
        public string CustomInsertImageRegPath;

        /// <summary>
        /// Every instance carries the ImportImage event type, including the one sent on closing.
        /// </summary>
        public InsertImageControlEventArgs() : base(SMSubmenuEventArgsType.ImportImage)
        {
        }
    }

    /// <summary>
    /// One entry of the insert-image submenu; custom entries keep their registry key.
    /// </summary>
    public class InsertImageClass
    {
        public string ImagePath { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Only custom entries get a RegistryPath. It stays null for the two fixed entries and is
        /// handed to PerformCustomInsertImage on a click.
        /// </summary>
        public string RegistryPath { get; set; }
        public InsertImageControlEventArgs.InsertImageMenuType MenuType { get; set; }
    }

    /// <summary>
    /// The square menu's insert-image tool: an image file, a screen capture, or the custom insert
    /// items configured under HKLM\Software\SHARP\PenSoftwareEx (InsertImage00..03).
    /// </summary>
    public partial class InsertImageControl : SubMenuBase, ISMSubmenuControl
    {
        /// <summary>
        /// This is a relative key. InitCustomInsertItems appends "\InsertImage0N" to it for each
        /// slot.
        /// </summary>
        private const string BaseRegistryPath = @"Software\SHARP\PenSoftwareEx";

        public event EventHandler<InsertImageControlEventArgs> OnInsertImageChanged;

        public ObservableCollection<InsertImageClass> InsertImageItems;

        public BitmapImage IconImage { get; set; }
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }

        public InsertImageControl()
        {
            InitializeComponent();
            // The fixed entries come first and custom entries are appended after them. The menu
            // order is therefore: file, capture, then custom slots in index order.
            InsertImageItems = new ObservableCollection<InsertImageClass>
            {
                new InsertImageClass { ImagePath = Globals.IconImageBasePath + "InsertImage.png", Text = Properties.Resources.ResourceManager.GetString("InsertImgfile"), MenuType = InsertImageControlEventArgs.InsertImageMenuType.GraphicsFileInsertion },
                new InsertImageClass { ImagePath = Globals.IconImageBasePath + "ScreenCapture.png", Text = Properties.Resources.ResourceManager.GetString("ScreenCapture"), MenuType = InsertImageControlEventArgs.InsertImageMenuType.ScreenCapture },
            };
            // Within this class, the registry and the board's transparency are read only here at
            // construction. Later changes don't reach the list.
            foreach (InsertImageClass item in InitCustomInsertItems())
            {
                InsertImageItems.Add(item);
            }
            InsertImageView.DataContext = InsertImageItems;

            DisplayTitle = GetTitle();
            IconImage = GetImagePath();
            SubmenuSquareMenuMode = SquareMenuMode.InsertImage;
            ShowSubmenuOnFirstClick = false;
            HasSubmenuUI = true;
            SubmenuCursor = Cursors.Arrow;
            Visibility = Visibility.Collapsed;
        }

        public static BitmapImage GetImagePath()
        {
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "InsertImage.png", UriKind.RelativeOrAbsolute));
        }

        public static string GetTitle()
        {
            return Properties.Resources.ResourceManager.GetString("InsertImage");
        }

        /// <summary>
        /// The custom insert items the registry configures (a key with a CommandID), leaving out
        /// those whose Hide value hides them on the current board.
        /// </summary>
        public ObservableCollection<InsertImageClass> InitCustomInsertItems()
        {
            var items = new ObservableCollection<InsertImageClass>();
            // When there is no App instance or no active window, the items are filtered as if the
            // board were not transparent.
            bool isTransparent = false;
            if (Application.Current is App app && app.ActiveWindow != null)
            {
                isTransparent = app.ActiveWindow.IsTransparent;
            }
            // Slots 0 to 3 give the key names InsertImage00 to InsertImage03. For example, i = 2
            // gives Software\SHARP\PenSoftwareEx\InsertImage02.
            for (int i = 0; i < 4; i++)
            {
                string itemRegistryPath = string.Format(@"{0}\InsertImage0{1}", BaseRegistryPath, i);
                // A slot with no CommandID is skipped without ending the loop, so gaps are
                // allowed. If slots 0 and 2 are configured, two entries are added.
                if (string.IsNullOrEmpty(Globals.GetHKLMRegistryValue(itemRegistryPath, "CommandID")))
                {
                    continue;
                }
                if (!Globals.IsCustomInsertImageItemAllowed(itemRegistryPath, isTransparent))
                {
                    continue;
                }
                items.Add(new InsertImageClass
                {
                    ImagePath = Globals.GetHKLMRegistryValue(itemRegistryPath, "Icon"),
                    Text = Globals.GetHKLMRegistryValue(itemRegistryPath, "Title"),
                    RegistryPath = itemRegistryPath,
                    MenuType = InsertImageControlEventArgs.InsertImageMenuType.InsertCustomImageFiles,
                });
            }
            return items;
        }

        /// <summary>
        /// Asks for image files and hands them to the window; a cancelled dialog sends nothing.
        /// The sender is the control the window knows the square menu by (or null).
        /// </summary>
        public void OnOpenImage(object sender)
        {
            // Multiselect lets FileNames return several paths, which all travel in one event.
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = true,
                Filter = "Image files|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff|All files|*.*",
            };
            // ShowDialog returns a nullable bool, so both false and null count as a cancel.
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            var args = new InsertImageControlEventArgs
            {
                insertImageMenuType = InsertImageControlEventArgs.InsertImageMenuType.GraphicsFileInsertion,
                ImageFilePaths = dialog.FileNames.ToList(),
            };
            // A null sender falls back to this control, so handlers always receive a non-null
            // sender.
            OnInsertImageChanged?.Invoke(sender ?? this, args);
        }

        public void ResetSelection()
        {
            InsertImageView.SelectedItem = null;
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }

        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // The selection is cleared before the base loads the submenu, so the entry chosen last
            // time is not shown as selected when the submenu reopens.
            ResetSelection();
            base.LoadSubmenu(location, refWidth, refHeight);
        }

        private void Item_PreviewClick(object sender, InputEventArgs e)
        {
            OnPress(e, () => ItemSelected(sender));
        }

        private void ItemSelected(object sender)
        {
            // The entry is taken from the DataContext of the clicked element. An element whose
            // context is not an InsertImageClass is ignored.
            InsertImageClass item = (sender as FrameworkElement).DataContext as InsertImageClass;
            if (item == null)
            {
                return;
            }
            // The submenu is unloaded before the dialog opens, the capture is requested, or the
            // custom command runs.
            InsertImageView.SelectedItem = item;
            UnloadSubmenu();
            switch (item.MenuType)
            {
                case InsertImageControlEventArgs.InsertImageMenuType.GraphicsFileInsertion:
                    OnOpenImage(this);
                    break;
                case InsertImageControlEventArgs.InsertImageMenuType.ScreenCapture:
                    // A screen capture carries no paths. ImageFilePaths and
                    // CustomInsertImageRegPath stay null.
                    OnInsertImageChanged?.Invoke(this, new InsertImageControlEventArgs { insertImageMenuType = item.MenuType });
                    break;
                case InsertImageControlEventArgs.InsertImageMenuType.InsertCustomImageFiles:
                    // PerformCustomInsertImage runs at click time, before the event is raised. Its
                    // returned paths travel with the registry key that produced them.
                    OnInsertImageChanged?.Invoke(this, new InsertImageControlEventArgs
                    {
                        insertImageMenuType = item.MenuType,
                        ImageFilePaths = Globals.PerformCustomInsertImage(item.RegistryPath),
                        CustomInsertImageRegPath = item.RegistryPath,
                    });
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
            // Only IsClosing is set, so the menu type keeps its default value
            // GraphicsFileInsertion and the paths stay null. A handler that reads the type without
            // checking IsClosing would see a file insertion with no files.
            OnInsertImageChanged?.Invoke(this, new InsertImageControlEventArgs { IsClosing = true });
        }
    }
}
