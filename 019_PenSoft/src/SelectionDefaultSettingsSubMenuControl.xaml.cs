/*
 * Lets the user pick a default selection mode (rectangle or lasso) from a list and stores the
 * choice in application settings. LoadSubmenu places the hidden control through a shared helper
 * and sets the list to match the current setting. A list selection change writes the mode to
 * App.DefaultSettings, and a tap on an item also writes it to MainTab.currentSettings. Closing
 * raises OnSelectPropertyChanged before the base unload.
 */
using System.Linq;

namespace PenSoft {
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Input;

    public partial class SelectionDefaultSettingsSubmenuControl : PensoftAllMenusBase {

        public delegate void SelectionChangedEventHandler(object sender);
        public event SelectionChangedEventHandler OnSelectPropertyChanged;
        public ObservableCollection<SelectionButton> SelectionItemTypes;
        
        /// <summary>
        /// InitIcons runs twice here, once directly and once through InitSelectionProperty, so the
        /// collection is rebuilt and its first item is selected again. The control starts hidden
        /// until LoadSubmenu shows it. Removing the handler before adding it leaves exactly one
        /// subscription.
        /// </summary>
        public SelectionDefaultSettingsSubmenuControl() {
            InitializeComponent();
            InitIcons();
            InitSelectionProperty();
            this.Visibility = Visibility.Hidden;
            
            SelectionType.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(SelectionType_SelectionChanged);
            SelectionType.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(SelectionType_SelectionChanged);
        }


        /// <summary>
        /// Builds a new two-entry collection, binds it to the list and preselects the rectangle
        /// entry.
        /// </summary>
        private void InitIcons() {
            SelectionItemTypes = new ObservableCollection<SelectionButton>();
            SelectionItemTypes.Add(new SelectionButton {
                ImagePath = "../../SubmenuControls/Resources/Icons/Marquee.png",
                Text = PenSoft.Properties.Resources.ResourceManager.GetString("RectangleSelection"),
                TypeOfSelection = SelectMode.RectSelect
            });

            SelectionItemTypes.Add(new SelectionButton {
                ImagePath = "../../SubmenuControls/Resources/Icons/Lasso.png",
                Text = PenSoft.Properties.Resources.ResourceManager.GetString("LassoSelection"),
                TypeOfSelection = SelectMode.LassoSelect
            });

            SelectionType.DataContext = SelectionItemTypes;
            if (SelectionType.DataContext != null) {
                SelectionType.SelectedItem = SelectionItemTypes[0];
            }
        }

        public override void LoadSubmenu(Point location, double refWidth = 85d, double refHeight = 85d) {
            Globals.LoadDefaultSubMenuHelper(this, location);
            InitSelectionPropertyValue();
        }

        /// <summary>
        /// If the stored mode matches no entry, for example PointSelect, FirstOrDefault returns
        /// null and the list shows nothing selected.
        /// </summary>
        public void InitSelectionPropertyValue() {
            SelectionType.SelectedItem = SelectionItemTypes.FirstOrDefault(p => p.TypeOfSelection == MainTab.currentSettings.PensoftAppSettings.SelectType);
        }
        
        /// <summary>
        /// Subscribers are notified on every close, whether or not the mode changed.
        /// </summary>
        public override void UnloadSubmenu() {
            if (OnSelectPropertyChanged != null) {
                OnSelectPropertyChanged(this);
            }
            base.UnloadSubmenu();
        }

        public void InitSelectionProperty() {
            InitIcons();
            SelectionType.DataContext = SelectionItemTypes;
        }

        private void btnPointSelect_Click(object sender, MouseButtonEventArgs e) {
            App.DefaultSettings.PensoftAppSettings.SelectType = SelectMode.PointSelect;
        }

        private void btnRectSelect_Click(object sender, MouseButtonEventArgs e) {
            App.DefaultSettings.PensoftAppSettings.SelectType = SelectMode.RectSelect;
        }

        private void btnLassoSelect_Click(object sender, MouseButtonEventArgs e) {
            App.DefaultSettings.PensoftAppSettings.SelectType = SelectMode.LassoSelect;
        }

        private void SubMenuCloseBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            this.UnloadSubmenu();
            e.Handled = true;
        }

        private void SelectionType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            // This guard keeps selections made while the list is not loaded or hidden from writing
            // to App.DefaultSettings. Selections made by code, such as the preselection during
            // construction, are therefore ignored.
            if (SelectionType.IsLoaded && SelectionType.IsVisible) {
                if (SelectionType.SelectedItem is SelectionButton selectionButton) {
                    App.DefaultSettings.PensoftAppSettings.SelectType = selectionButton.TypeOfSelection;
                }
            }
        }
        
        /// <summary>
        /// Setting SelectedItem also raises SelectionChanged, so a tap on a visible list updates
        /// both App.DefaultSettings and MainTab.currentSettings.
        /// </summary>
        private void ItemSelected(object sender) {
            var o = (sender as FrameworkElement).DataContext;
            if (o is SelectionButton) {
                SelectionType.SelectedItem = SelectionItemTypes[SelectionItemTypes.IndexOf(o as SelectionButton)];
                MainTab.currentSettings.PensoftAppSettings.SelectType = (o as SelectionButton).TypeOfSelection;    
            }
        }
        
        private void Rectangle_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Mouse events that come from a stylus are swallowed without selecting, because the
            // stylus overloads handle pen input. This keeps a single pen tap from selecting twice.
            if (e.StylusDevice != null) {
                e.Handled = true;
                return;
            }
            ItemSelected(sender);
            e.Handled = true;
        }
        /// <summary>
        /// Touch and stylus overloads share ItemSelected and mark the event handled so it does not
        /// reach other elements.
        /// </summary>
        private void Rectangle_PreviewMouseLeftButtonDown(object sender, TouchEventArgs e) {
            ItemSelected(sender);
            e.Handled = true;
        }
        private void Rectangle_PreviewMouseLeftButtonDown(object sender, StylusDownEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }
        private void Rectangle_PreviewMouseLeftButtonDown(object sender, StylusEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }
        
        /// <summary>
        /// Touch and stylus close paths use the same unload as the mouse path, so each one raises
        /// OnSelectPropertyChanged.
        /// </summary>
        private void SubMenuCloseBtn_PreviewMouseDown(object sender, TouchEventArgs e) {
            this.UnloadSubmenu();
            e.Handled = true;
        }
        private void SubMenuCloseBtn_PreviewMouseDown(object sender, StylusEventArgs e) {
            this.UnloadSubmenu();
            e.Handled = true;
        }
    }
}
