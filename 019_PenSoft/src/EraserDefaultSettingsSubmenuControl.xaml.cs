/*
 * Lets the user pick an eraser size from four fixed presets and saves the choice to the app
 * settings when the submenu closes. The constructor builds the preset list and binds it to
 * EraserView. One of the InitEraserPropertyValue overloads must then load the stored size, select
 * the matching preset and hook the selection handler. Mouse, touch and stylus taps on an item
 * change the list selection, and the selection handler copies that preset's size into mEraserSize.
 * UnloadSubmenu writes mEraserSize either to the global setting or to one pen tab's setting,
 * chosen by mTabIndex, and raises OnEraserSizeChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace PenSoft
{
    public partial class EraserDefaultSettingsSubmenuControl : PensoftAllMenusBase 
    {

        /// <summary>
        /// Working size, in the same units as EraserSizeClass.EraserSize; the init overloads and
        /// the selection handler set it, and it is written back on unload.
        /// </summary>
        private double mEraserSize = 40;
        public delegate void EraserEventHandler(object sender);
        public event EraserEventHandler OnEraserSizeChanged;
        public ObservableCollection<EraserSizeClass> EraserItemsList;

        /// <summary>
        /// -1 selects the global setting; zero or more indexes IndividualPenSettings.Setting.
        /// Whichever InitEraserPropertyValue overload ran last decides it.
        /// </summary>
        public int mTabIndex = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        public EraserDefaultSettingsSubmenuControl()
            : base()
        {
            InitializeComponent();

            InitEraserProperty();

        }

        /// <summary>
        /// Loads the Eraser submenu
        /// </summary>
        /// <param name="location"></param> location of the submenu
        /// <param name="refWidth"></param> eraser submenu width
        /// <param name="refHeight"></param> eraser submenu height
        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            Globals.LoadDefaultSubMenuHelper(this, location);
        }

        /// <summary>
        /// Initializes the eraser size value.
        /// </summary>
        public void InitEraserPropertyValue()
        {
            //Init the eraser size value
            mEraserSize = MainTab.currentSettings.PensoftAppSettings.EraserSize;
            mTabIndex = -1;
            // If the stored size matches no preset (say 50), FirstOrDefault gives null and nothing
            // is selected, but mEraserSize stays 50, so closing without a pick saves 50 unchanged.
            EraserView.SelectedItem = EraserItemsList.FirstOrDefault(p => p.EraserSize == mEraserSize);

            // Removing before adding keeps a single subscription however often the menu is
            // initialized; otherwise each reopen would attach one more handler.
            EraserView.SelectionChanged -= EraserView_SelectionChanged;
            EraserView.SelectionChanged += EraserView_SelectionChanged;

        }

        public void InitEraserPropertyValue(int tabIndex)
        {
            //Init the eraser size value
            mEraserSize = MainTab.currentSettings.PensoftAppSettings.IndividualPenSettings.Setting[tabIndex].EraserSize;
            mTabIndex = tabIndex;
            EraserView.SelectedItem = EraserItemsList.FirstOrDefault(p => p.EraserSize == mEraserSize);

            EraserView.SelectionChanged -= EraserView_SelectionChanged;
            EraserView.SelectionChanged += EraserView_SelectionChanged;

        }
        /// <summary>
        /// Unloads the Eraser submenu
        /// </summary>
        public override void UnloadSubmenu()
        {
            // Settings are saved only when the submenu is visible, so unloading an already hidden
            // submenu neither overwrites settings nor raises the event.
            if (this.Visibility == Visibility.Visible)
            {
                if (mTabIndex < 0)
                {
                    MainTab.currentSettings.PensoftAppSettings.EraserSize = mEraserSize;
                }
                else
                {
                    MainTab.currentSettings.PensoftAppSettings.IndividualPenSettings.Setting[mTabIndex].EraserSize = mEraserSize;
                }
                // Invoked without a null check, so a subscriber must be attached before the
                // submenu is closed while visible.
                OnEraserSizeChanged(this);
            }
            base.UnloadSubmenu();
        }

        /// <summary>
        /// Initializes the properties for eraser submenu control.
        /// </summary>
        public void InitEraserProperty()
        {
            InitEraserMenu();
            EraserView.DataContext = EraserItemsList;
        }

        /// <summary>
        /// Gets the current eraser size.
        /// </summary>
        /// <returns></returns>
        public double GetEraserSize()
        {
            return mEraserSize;
        }

        /// <summary>
        /// Initializes the eraser menu.
        /// </summary>
        private void InitEraserMenu()
        {
            this.EraserItemsList = new ObservableCollection<EraserSizeClass>();
            // Preset sizes are 20, 40, 60 and 80; the field's starting value of 40 is the Small
            // preset. Labels come from the resource table, so they follow the current UI culture.
            EraserItemsList.Add(new EraserSizeClass() { ImagePath = "../../SubmenuControls/Resources/Icons/eraser-extrasmall.png", Text = Properties.Resources.ResourceManager.GetString("ExtraSmall"), EraserSize = 20 });
            EraserItemsList.Add(new EraserSizeClass() { ImagePath = "../../SubmenuControls/Resources/Icons/eraser-small.png", Text = Properties.Resources.ResourceManager.GetString("Small"), EraserSize = 40 });
            EraserItemsList.Add(new EraserSizeClass() { ImagePath = "../../SubmenuControls/Resources/Icons/eraser-medium.png", Text = Properties.Resources.ResourceManager.GetString("Medium"), EraserSize = 60 });
            EraserItemsList.Add(new EraserSizeClass() { ImagePath = "../../SubmenuControls/Resources/Icons/eraser-large.png", Text = Properties.Resources.ResourceManager.GetString("Large"), EraserSize = 80 });
        }


        private void Item_PreviewClick(object sender, MouseButtonEventArgs e)
        {
            // In WPF a stylus tap also raises promoted mouse events with StylusDevice set; these
            // are swallowed so that only the stylus handler handles the tap.
            if (e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }
            ItemSelected(sender);
            e.Handled = true;
        }

        private void Item_PreviewClick(object sender, System.Windows.Input.TouchEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }

        private void Item_PreviewClick(object sender, System.Windows.Input.StylusEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Called when [EraserView selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        void EraserView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes made while the list is not loaded or not visible are ignored,
            // leaving mEraserSize as loaded from settings.
            if (EraserView.IsLoaded && EraserView.IsVisible)
            {
                EraserSizeClass item = EraserView.SelectedItem as EraserSizeClass;
                if (item != null)
                    mEraserSize = item.EraserSize;
            }
        }

        /// <summary>
        /// Items the selected.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void ItemSelected(object sender)
        {
            // The sender must be a FrameworkElement whose DataContext is the preset it displays;
            // an item with EraserSize -1 is never selected.
            object selectedItem = (sender as FrameworkElement).DataContext;

            if (selectedItem != null && (selectedItem as EraserSizeClass).EraserSize != -1)
                EraserView.SelectedItem = EraserItemsList[EraserItemsList.IndexOf(selectedItem as EraserSizeClass)];
        }

        private void SubMenuCloseBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The close button saves through UnloadSubmenu; the touch and stylus overloads below
            // do the same.
            UnloadSubmenu();
            e.Handled = true;
        }

        private void SubMenuCloseBtn_PreviewMouseDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            UnloadSubmenu();
            e.Handled = true;
        }

        private void SubMenuCloseBtn_PreviewMouseDown(object sender, System.Windows.Input.StylusEventArgs e)
        {
            UnloadSubmenu();
            e.Handled = true;
        }
    }
}
