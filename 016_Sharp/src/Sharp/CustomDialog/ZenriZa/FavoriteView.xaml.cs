/*
 * Shows the saved favorite folders in a list and lets the user add, edit, delete and open them.
 * Reading and writing go through the favoriteListOperate object assigned from outside; while it is
 * null the list stays empty and changes are not stored. Each change is confirmed by a dialog or
 * message box before saving. After every save the list is reloaded so each row's Id again matches
 * its stored position. Selecting a row raises DoubleClick with that folder's path.
 */
using Sharp.CustomDialog.SHDialog;
using GallaVan;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Sharp.CustomDialog.ZenriZa
{
    public class FavoriteEventArgs : EventArgs
    {
        public string FilePath { get; set; }
        public FavoriteEventArgs(string path) : base() { FilePath = path; }
    }

    public partial class FavoriteView : UserControl
    {
        /// <summary>
        /// Supplies the entry the add dialog starts from; it must be assigned before the add button
        /// is clicked, since AddFavoriteBtn_Click calls it directly.
        /// </summary>
        public delegate FavoriteListData AddFavoriteBtnClick();
        /// <summary>
        /// Raised from ListViewItem_Selected with the selected folder's path; it is invoked
        /// directly, so a handler must be subscribed first.
        /// </summary>
        public event EventHandler<FavoriteEventArgs> DoubleClick;

        public AddFavoriteBtnClick ClickHandler = null;
        public IFavoriteListOperate favoriteListOperate;

        public FavoriteView()
        {
            InitializeComponent();
        }

        private void OnItemSelected(object sender)
        {
            this.Visibility = Visibility.Collapsed;
        }

        private void AddFavoriteBtn_Click(object sender, RoutedEventArgs e)
        {

            FavoriteListData data = ClickHandler();

            Window window = Window.GetWindow(this);
            AddFavoriteDialog addFavoriteDialog = new AddFavoriteDialog(data);
            if (window != null)
            {
                addFavoriteDialog.Owner = window;
            }

            // ShowDialog returns a nullable bool, so only an explicit true result saves;
            // cancelling or closing the dialog changes nothing.
            if (addFavoriteDialog.ShowDialog() == true)
            {
                data.FolderDispName = addFavoriteDialog.FavoriteName;
                data.FolderPath = addFavoriteDialog.FavoritePath;
                SaveFavoriteList(data, FavoriteOparate.Add);
                FavoriteList.ItemsSource = SetList();
            }
        }

        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the row's FavoriteListData, whose Id is the settings index
            // that will be removed.
            Button btn = (Button)(e.OriginalSource);
            FavoriteListData data = (FavoriteListData)btn.Tag;

            MessageBoxResult ret = MessageBox.Show(
                string.Format(GallaVan.Properties.Resources.DialogMessageFavoriteDelete, data.FolderDispName),
                "",
                MessageBoxButton.YesNo,
                MessageBoxImage.Exclamation
            );

            if (ret ==  MessageBoxResult.Yes)
            {
                SaveFavoriteList(data, FavoriteOparate.Delete);
                // Reloading renumbers the remaining rows, so an Id taken before the delete would
                // point at the wrong entry afterwards.
                FavoriteList.ItemsSource = SetList();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            FavoriteList.ItemsSource = SetList();
        }

        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)(e.OriginalSource);
            // The row's own data object is modified, and Edit then replaces the stored entry at
            // its Id.
            FavoriteListData data = (FavoriteListData)btn.Tag;

            Window window = Window.GetWindow(this);
            AddFavoriteDialog addFavoriteDialog = new AddFavoriteDialog(data);
            if (window != null)
            {
                addFavoriteDialog.Owner = window;
            }

            if (addFavoriteDialog.ShowDialog() == true)
            {
                data.FolderDispName = addFavoriteDialog.FavoriteName;
                data.FolderPath = addFavoriteDialog.FavoritePath;
                SaveFavoriteList(data, FavoriteOparate.Edit);
                FavoriteList.ItemsSource = SetList();
            }
        }

        /// <summary>
        /// Returning null when no operator is set leaves the list without items rather than
        /// failing.
        /// </summary>
        private Collection<FavoriteListData> SetList()
        {
            if (favoriteListOperate != null)
            {
                return favoriteListOperate.GetFavoriteList();
            }

            return null;
        }

        private void SaveFavoriteList(FavoriteListData data, FavoriteOparate operate)
        {
            if (favoriteListOperate != null)
            {
                favoriteListOperate.SaveFavoriteList(data, operate);
            }
        }

        private void ListViewItem_Selected(object sender, RoutedEventArgs e)
        {
            FavoriteListData data = null;
            if (sender is ListViewItem)
            {
                data = ((ListViewItem)sender).DataContext as FavoriteListData;
            }

            if (data != null)
            {
                // Only rows whose DataContext is a FavoriteListData reach this call.
                DoubleClick(sender, new FavoriteEventArgs(data.FolderPath));
            }
        }
    }
}
