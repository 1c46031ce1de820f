/*
 * Shows a fixed-size modal dialog for editing a favorite's display name and path, pre-filled from
 * a FavoriteListData and bound to the window's own properties. Each property setter silently
 * ignores null, empty or unchanged values, and rejects a value starting with a space with a
 * message box, so the previous value stays. Valid changes raise PropertyChanged so the bound text
 * boxes update. OK closes with DialogResult true only when both text boxes hold text, and Cancel
 * closes with false.
 */
using Sharp.CustomDialog.ZenriZa;
using System.Windows;
using System.Windows.Controls;

namespace Sharp.CustomDialog.SHDialog
{
    /// <summary>
    /// Interaction logic for AddFavoriteDialog.xaml
    /// </summary>
    public partial class AddFavoriteDialog : Window, System.ComponentModel.INotifyPropertyChanged
    {
        private string favoriteName;
        private string favoritePath;
        public string FavoriteName
        {
            get { return favoriteName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    return;
                // An unchanged value returns early, so no PropertyChanged is raised for it.
                if (object.Equals(favoriteName,value))
                    return;
                //先頭が空白文字の場合は許可しない
                if (value.StartsWith(" "))
                {
                    System.Windows.MessageBox.Show("Name should not start with empty space", "Pensoft", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                favoriteName = value;
                OnPropertyChanged(nameof(FavoriteName));
            }
        }

        public string FavoritePath
        {
            get { return favoritePath; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    return;
                if (object.Equals(favoritePath, value))
                    return;
                //先頭が空白文字の場合は許可しない
                if (value.StartsWith(" "))
                {
                    System.Windows.MessageBox.Show("Path should not start with empty space", "Pensoft", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                favoritePath = value;
                OnPropertyChanged(nameof(FavoritePath));
            }
        }


        public AddFavoriteDialog(FavoriteListData data)
        {
            InitializeComponent();
            SetFileDialogSize();
            // The properties are set before DataContext, so the first binding reads the initial
            // values; an empty FolderDispName or FolderPath leaves the field null.
            FavoriteName = data.FolderDispName;
            FavoritePath = data.FolderPath;
            this.DataContext = this;
        }


        private void SetFileDialogSize()
        {
            // Minimum, maximum and actual size are all set to the same value, so the user cannot
            // resize the window; X gives the width and Y the height.
            double Size = 0.0;
            this.MaxWidth = Size = Globals.GetFileDialogSize().X;
            this.MinWidth = Size;
            this.Width = Size;
            this.MaxHeight = Size = Globals.GetFileDialogSize().Y;
            this.MinHeight = Size;
            this.Height = Size;
        }

        private void ButtonOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reads the text boxes directly; if either is empty the click does nothing and the
            // dialog stays open.
            if (!string.IsNullOrEmpty(InputFavoriteName.Text) && !string.IsNullOrEmpty(InputFavoritePath.Text))
            {
                DialogResult = true;
                Close();
            }
        }

        private void ButtonCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        #region INotifyPropertyChanged
        // INotifyPropertyChangedの実装

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string name)
        {
            // With no subscribers, raising the event is skipped.
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
