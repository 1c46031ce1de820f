/*
 * Shows a list of five sticky note colours and keeps the saved default sticky note colour in the
 * app settings in step with the list. The constructor builds the list, binds it to the list view
 * and selects its first entry. It also hides the control and hooks up the selection handler. Each
 * time the submenu opens, LoadSubmenu positions it and then selects the entry that matches the
 * saved colour. Mouse, stylus and touch clicks on an item, as well as selection changes while the
 * control is shown, write the chosen colour back to the settings.
 */
using PenSoft.StickyNotes.ModelService;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PenSoft
{
    public partial class StickyNoteDefaultSettingsSubMenuControl : PensoftAllMenusBase
    {
        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // The menu is positioned first. The selection is then reset from the saved setting, so
            // every opening reflects the current default.
            Globals.LoadDefaultSubMenuHelper(this, location);
            InitStickyNotePropertyValue();
        }

        /// <summary>
        /// FirstOrDefault returns null when no entry matches the saved colour, and then no entry
        /// stays selected.
        /// </summary>
        public void InitStickyNotePropertyValue()
        {
            //initialize sticky note color list view
            StickyNoteColorView.SelectedItem = StickynoteColorList.FirstOrDefault(p => p.StickyNoteColorType == MainTab.currentSettings.PensoftAppSettings.StickyNoteColorValue);
        }

        public ObservableCollection<StickyNoteColorMenuItem> StickynoteColorList;

        /// <summary>
        /// The order fixes the indexes, so Red at index 0 is what the constructor selects.
        /// </summary>
        private void InitStickyNoteColorMenu()
        {
            StickynoteColorList = new ObservableCollection<StickyNoteColorMenuItem>
            {
                new StickyNoteColorMenuItem() { StickyNoteColorType = StickyNoteColor.Red},
                new StickyNoteColorMenuItem() { StickyNoteColorType = StickyNoteColor.Blue},
                new StickyNoteColorMenuItem() { StickyNoteColorType = StickyNoteColor.Green},
                new StickyNoteColorMenuItem() { StickyNoteColorType = StickyNoteColor.Yellow},
                new StickyNoteColorMenuItem() { StickyNoteColorType = StickyNoteColor.White},
            };
        }


        private void Item_PreviewClick(object sender, MouseButtonEventArgs e)
        {
            // Mouse events raised from a stylus carry a StylusDevice. They are swallowed here
            // because the stylus handler already selects the item for that tap.
            if (e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }

            ItemSelected(sender);
            e.Handled = true;
        }



        private void Item_PreviewClick(object sender, StylusEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }

        private void Item_PreviewClick(object sender, TouchEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }


        public void ItemSelected(object sender)
        {
            // The clicked element's DataContext is its bound list entry; anything that is not a
            // colour entry is ignored.
            var item = (sender as FrameworkElement).DataContext;
            if (item is StickyNoteColorMenuItem)
            {
                StickyNoteColorView.SelectedItem = StickynoteColorList[StickynoteColorList.IndexOf(item as StickyNoteColorMenuItem)];
                MainTab.currentSettings.PensoftAppSettings.StickyNoteColorValue = (item as StickyNoteColorMenuItem).StickyNoteColorType;
            }
        }



        #region Title Button Pressed

        private void SubMenuCloseBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            UnloadSubmenu();
            e.Handled = true;
        }

        private void SubMenuCloseBtn_PreviewMouseDown(object sender, StylusEventArgs e)
        {
            UnloadSubmenu();
            e.Handled = true;
        }

        private void SubMenuCloseBtn_PreviewMouseDown(object sender, TouchEventArgs e)
        {
            UnloadSubmenu();
            e.Handled = true;
        }

        #endregion

        public void StickyNoteColorView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This guard keeps selection changes made before the view is loaded, such as the
            // constructor's initial pick of Red, from overwriting the saved colour.
            if (StickyNoteColorView.IsLoaded && StickyNoteColorView.IsVisible)
            {
                // SelectedItem is null when the saved colour matched no entry.
                if (StickyNoteColorView.SelectedItem == null)
                    return;
                var item = StickyNoteColorView.SelectedItem as StickyNoteColorMenuItem;
                var color = item.StickyNoteColorType;
                MainTab.currentSettings.PensoftAppSettings.StickyNoteColorValue = color;
            }
        }

        public StickyNoteDefaultSettingsSubMenuControl()
        {
            InitializeComponent();

            InitStickyNoteColorMenu();

            StickyNoteColorView.DataContext = StickynoteColorList;
            if (StickyNoteColorView.DataContext != null)
            {
                StickyNoteColorView.SelectedItem = StickynoteColorList[0];
            }

            // The control starts hidden, so nothing appears on screen until the submenu is loaded.
            this.Visibility = Visibility.Hidden;

            // Removing the handler before adding it leaves exactly one subscription.
            StickyNoteColorView.SelectionChanged -= StickyNoteColorView_SelectionChanged;
            StickyNoteColorView.SelectionChanged += StickyNoteColorView_SelectionChanged;
        }

        public override void UnloadSubmenu()
        {
            base.UnloadSubmenu();
        }
    }
}
