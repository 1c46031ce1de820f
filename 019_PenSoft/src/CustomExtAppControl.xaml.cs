/*
 * Builds a square-menu entry for an externally configured custom application, identified by a
 * custom id. The title and icon path come from values under a registry subkey made by appending
 * the id to a fixed base path. The static GetTitle and GetImagePath read the same values without
 * an instance, and the id constructor stores the subkey in customRegistryPath. LoadSubmenu raises
 * OnCustomPropertyChanged instead of opening a UI. The file also defines the event args for this
 * entry and SubmenuTypeEventargs, which carries a button-assignment map and a submenu type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for CustomExtAppControl.xaml
    /// </summary>
    public partial class CustomExtAppControl : SubMenuBase, ISMSubmenuControl
    {
        public event EventHandler<CustomExtAppEventArgs> OnCustomPropertyChanged;

        //Property implementation of Submenu Interface
        public new UIElement ButtonContent { get; set; }
        public new BitmapImage IconImage { get; set; }
        public new SquareMenuMode SubmenuSquareMenuMode { get; set; }

        public new bool ShowSubmenuOnFirstClick { get; set; }

        public new bool HasSubmenuUI { get; set; }

        public new Cursor SubmenuCursor { get; set; }

        /// <summary>
        /// Set only by the id constructor; the parameterless constructor leaves this field and
        /// customRegistryPath null.
        /// </summary>
        public string CustomId { get; set; }

        public string customRegistryPath { get; set; }
        public void SetID(int id)
        {
            this.Id = id;
        }

        public int GetID()
        {
            return this.Id;
        }

        public static string GetTitle(string customId)
        {
            string customSubMenuRegPath = "Software\\SHARP\\PenSoftwareEx";
            // For a customId of "App1", this gives the base path followed by a backslash and App1,
            // the same subkey that GetImagePath and the id constructor build.
            customSubMenuRegPath = string.Format("{0}\\{1}", customSubMenuRegPath, customId);

            return Globals.GetHKLMRegistryValue(customSubMenuRegPath, "Title");
        }

        public static BitmapImage GetImagePath(string customId)
        {
            string customSubMenuRegPath = "Software\\SHARP\\PenSoftwareEx";
            customSubMenuRegPath = string.Format("{0}\\{1}", customSubMenuRegPath, customId);

            BitmapImage tempIcon = new BitmapImage();
            string exIconPath = Globals.GetHKLMRegistryValue(customSubMenuRegPath, "Icon");

            // File.Exists returns false for a null, empty or missing path, so an absent Icon value
            // gives an empty BitmapImage rather than an exception.
            if (System.IO.File.Exists(exIconPath))
            {
                tempIcon = new BitmapImage(new Uri(exIconPath, UriKind.RelativeOrAbsolute));
            }
            
            return tempIcon;
        }

        /// <summary>
        /// Sets only the behaviour flags; the title, icon, mode and visibility keep their default
        /// values.
        /// </summary>
        public CustomExtAppControl()
        {
            InitializeComponent();

            ShowSubmenuOnFirstClick = true;
            HasSubmenuUI = false;
            SubmenuCursor = Cursors.Arrow;
        }

        public CustomExtAppControl(string customId)
        {
            InitializeComponent();
            CustomId = customId;

            // Set the properties of SquareMenu submenu interface.
            string customSubMenuRegPath = "Software\\SHARP\\PenSoftwareEx";
            customSubMenuRegPath = string.Format("{0}\\{1}", customSubMenuRegPath, customId);
            customRegistryPath = customSubMenuRegPath;

            // Reads through the stored customRegistryPath, while GetImagePath rebuilds the same
            // subkey from customId.
            DisplayTitle = Globals.GetHKLMRegistryValue(customRegistryPath, "Title");
            IconImage = CustomExtAppControl.GetImagePath(customId);

            SubmenuSquareMenuMode = SquareMenuMode.CustomExtAppMode;

            ShowSubmenuOnFirstClick = true;
            HasSubmenuUI = false;
            SubmenuCursor = Cursors.Arrow;
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Interface API, to display the submenu.
        /// </summary>
        /// <param name="location">Location where submenu should be loaded</param>
        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // Location and sizes are ignored, and the args carry only the custom-application event
            // type, so a handler must use the sender to tell which custom entry fired.
            if (OnCustomPropertyChanged != null)
            {
                OnCustomPropertyChanged(this, new CustomExtAppEventArgs());
            }
        }

        public void SetSquaremenuIcon(Brush titleColor,bool updateSquaremenuIcon)
        {

        }
    }

    public class CustomExtAppEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        public CustomExtAppEventArgs()
            : base(SMSubmenuEventArgsType.CustomExtAppSubMenu)
        {
        }
    }

    public class SubmenuTypeEventargs : BaseSMSubmenuPropertyChangedEventArgs
    {
        public Squaremenu.SubSquareMenu SubSquareMenuType;
        /// <summary>
        /// Holds the reference passed to the constructor, not a copy, so later changes to that
        /// dictionary show up here.
        /// </summary>
        public System.Collections.Generic.IDictionary<int, Squaremenu.SubSquareMenu> UpdatedButtonAssignmentList { get; set; }
        public SubmenuTypeEventargs(System.Collections.Generic.IDictionary<int, Squaremenu.SubSquareMenu> ButtonAssignmentList,Squaremenu.SubSquareMenu type)
            : base(SMSubmenuEventArgsType.PrintSubmenuControl)
        {
            this.UpdatedButtonAssignmentList = ButtonAssignmentList;
            SubSquareMenuType = type;
        }
        /// <summary>
        /// Leaves UpdatedButtonAssignmentList null and SubSquareMenuType at 0, which is Pen1; both
        /// constructors tag the args as PrintSubmenuControl.
        /// </summary>
        public SubmenuTypeEventargs()
            : base(SMSubmenuEventArgsType.PrintSubmenuControl)
        {

        }
    }
}
