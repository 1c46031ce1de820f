/*
 * Provides a square-menu entry for importing images that has no submenu UI of its own. When the
 * menu loads the submenu, the control only raises OnImagepropertyChanged with fresh arguments. A
 * mouse or stylus release, or a touch contact, calls ImportImageToPensoft. That method raises
 * OnImageAdded with the shared importImage arguments only if their PasteType is filled in, then
 * clears PasteType and collapses the control. A mouse press from a stylus is left unhandled, while
 * other presses are marked handled.
 */
using SquareMenu;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.SHPenData.Types;


namespace PenSoft
{
   
    /// <summary>
    /// Interaction logic for ImportImage.xaml
    /// </summary>
    public partial class ImportImages : SubMenuBase, ISMSubmenuControl
    {


        /// <summary>
        /// Raised with the shared importImage, and only when its PasteType is not empty.
        /// </summary>
        public event EventHandler<ImportImageEventArgs> OnImageAdded;
        /// <summary>
        /// Raised with a new, empty args object each time LoadSubmenu is called.
        /// </summary>
        public event EventHandler<ImportImageEventArgs> OnImagepropertyChanged;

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

        #region ISMSubmenuControl Interface

        /// <summary>
        /// Sets the ID of the Submenu.
        /// </summary>
        /// <param name="id">ID to be set.</param>
        public void SetID(int id)
        {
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

        public static string GetTitle()
        {
            return PenSoft.Properties.Resources.ResourceManager.GetString("ImportImages");
        }
        public static BitmapImage GetImagePath()
        {
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "Import image.png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Shared across imports. A non-empty PasteType allows OnImageAdded, and PasteType is
        /// cleared after each raise so the same request is not sent twice.
        /// </summary>
        public ImportImageEventArgs importImage = new ImportImageEventArgs();

        public ImportImages()
        {
            InitializeComponent();
            DisplayTitle = PenSoft.Properties.Resources.ResourceManager.GetString("ImportImages");
            IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Import image.png", UriKind.RelativeOrAbsolute));

            this.SubmenuSquareMenuMode = SquareMenuMode.ImportImages;
            this.ShowSubmenuOnFirstClick = true;
            this.HasSubmenuUI = false;
            this.SubmenuCursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Shows nothing and ignores the location and size arguments; it only notifies subscribers.
        /// </summary>
        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            if (OnImagepropertyChanged != null)
                OnImagepropertyChanged(this, new ImportImageEventArgs());
        }

        /// <summary>
        ///  Unload the sub menu.
        /// </summary>
        public override void UnloadSubmenu()
        {

        }
        #endregion

        public void SetSquaremenuIcon(System.Windows.Media.Brush titleColor, bool updateSquaremenuIcon)
        {
            
        }
       
        #region Events
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse events promoted from a stylus carry a StylusDevice. They are left unhandled
            // because the stylus handlers deal with that input.
            if (e.StylusDevice != null) //Stylus actions are handled differntly
            {
                return;
            }
            e.Handled = true;
        }

        private void UserControl_StylusDown(object sender, StylusDownEventArgs e)
        {
            e.Handled = true;
        }
        private void UserControl_StylusUp(object sender, StylusEventArgs e)
        {
            ImportImageToPensoft(sender);
            e.Handled = true;
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ImportImageToPensoft(sender);
            e.Handled = true;
        }


        /// <summary>
        /// Touch starts the import on contact, while mouse and stylus wait for release. The touch
        /// event is not marked handled.
        /// </summary>
        private void UserControl_TouchDown(object sender, TouchEventArgs e)
        {
            ImportImageToPensoft(sender);
        }

        #endregion

        #region Private Methods
        private void ImportImageToPensoft(object sender)
        {
            if (OnImageAdded != null && !string.IsNullOrEmpty(importImage.PasteType))
            {
                OnImageAdded(sender, importImage);
                importImage.PasteType = string.Empty;
            }
            this.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion
    }
    /// <summary>
    /// Event args for Import Images submenu control.
    /// </summary>
    public class ImportImageEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        /// <summary>
        /// ImageList and DeleteFileList are not set anywhere in this control. PasteType starts
        /// empty, which keeps OnImageAdded from being raised until it is filled in.
        /// </summary>
        public List<string> ImageList;
        public List<string> DeleteFileList;
        public string PasteType = string.Empty;
        public FitTypes fitType;
        public ImportImageEventArgs(): base(SMSubmenuEventArgsType.ImportImage)
        {
        }
    }
}
