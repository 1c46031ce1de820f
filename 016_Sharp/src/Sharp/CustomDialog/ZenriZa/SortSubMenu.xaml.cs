/*
 * A popup menu of four radio buttons lets the user pick a file sort order and reports the choice
 * through ClickHandler. CheckSortButton moves the check to match a sort type chosen elsewhere. The
 * click and preview-mouse-down handlers close the popup, map the pressed button to its sort type
 * and pass that type to ClickHandler. LocalizationProvider is stored both in its field and under
 * the ResourcesInstance resource key.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Data;

namespace Sharp.CustomDialog.ZenriZa
{
    /// <summary>
    /// SortSubMenu.xaml の相互作用ロジック
    /// </summary>
    internal partial class SortSubMenu : UserControl
    {
        public delegate void SortBtnClick(CustomFileDialog.FileSortType type);
        /// <summary>
        /// Callers assign this delegate. Both button handlers invoke it directly, so it must be set
        /// before the menu is used.
        /// </summary>
        public SortBtnClick ClickHandler = null;
        
        private ObjectDataProvider localizationProvider;

        public ObjectDataProvider LocalizationProvider
        {
            get { return localizationProvider; }
            set
            {
                localizationProvider = value;
                // Writing the resource along with the field keeps lookups by the ResourcesInstance
                // key in step with the property.
                Resources["ResourcesInstance"] = value;
            }
        }

        public SortSubMenu()
        {
            InitializeComponent();
            // Copies the property's value at construction; setting LocalizationProvider later
            // updates this resource through its setter.
            Resources["ResourcesInstance"] = LocalizationProvider;
            //最初はByDateDescend
            Button1.IsChecked = true;
        }

        public void CheckSortButton(CustomFileDialog.FileSortType type)
        {
            // Only these four sort types move the check. Any other value leaves the current
            // selection as it is.
            switch(type)
            {
                case CustomFileDialog.FileSortType.ByDateDescend:
                    Button1.IsChecked = true;
                    break;
                case CustomFileDialog.FileSortType.ByDate:
                    Button2.IsChecked = true;
                    break;
                case CustomFileDialog.FileSortType.ByName:
                    Button3.IsChecked = true;
                    break;
                case CustomFileDialog.FileSortType.ByNameDescend:
                    Button4.IsChecked = true;
                    break;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            CustomFileDialog.FileSortType type = CustomFileDialog.FileSortType.ByName;

            // The popup is closed first, so it is already dismissed when ClickHandler runs.
            popup.IsOpen = false;
           
            // Any other sender falls through to ByNameDescend. This includes a null from a sender
            // that is not a RadioButton.
            if (Button1 == button)
            {
                type = CustomFileDialog.FileSortType.ByDateDescend;
            }
            else if (Button2 == button)
            {
                type = CustomFileDialog.FileSortType.ByDate;
            }
            else if (Button3 == button)
            {
                type = CustomFileDialog.FileSortType.ByName;
            }
            else
            {
                type = CustomFileDialog.FileSortType.ByNameDescend;
            }
            ClickHandler(type);
        }
        private void Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            CustomFileDialog.FileSortType type = CustomFileDialog.FileSortType.ByName;

            popup.IsOpen = false;

            if (Button1 == button)
            {
                Button1.IsChecked = true;
                type = CustomFileDialog.FileSortType.ByDateDescend;
            }
            else if (Button2 == button)
            {
                Button2.IsChecked = true;
                type = CustomFileDialog.FileSortType.ByDate;
            }
            else if (Button3 == button)
            {
                Button3.IsChecked = true;
                type = CustomFileDialog.FileSortType.ByName;
            }
            else
            {
                Button4.IsChecked = true;
                type = CustomFileDialog.FileSortType.ByNameDescend;
            }
            ClickHandler(type);
            // Marking the preview event handled keeps the press from reaching the button itself,
            // which is why this handler sets IsChecked explicitly.
            e.Handled = true;
        }

    }
}
