using System.Windows;
using System.Windows.Controls;

namespace PenSoft
{
    /// <summary>
    /// The button a board shows in place of its docked classic menu once the menu was closed; it
    /// brings the menu and the note manager back.
    /// </summary>
    public partial class ClassicMenuNavigationButton : UserControl
    {
        public ClassicMenuNavigationButton()
        {
            InitializeComponent();
        }

        private MainWindow ParentMainWindow
        {
            get { return Window.GetWindow(this) as MainWindow; }
        }

        /// <summary>
        /// Shown only for the docked classic menu while that menu is closed.
        /// </summary>
        public void SetVisibility()
        {
            MainWindow window = ParentMainWindow;
            if (window == null || window.PSClassicMenuControl == null)
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            bool isClassic = MenuStyle.ClassicMenu == App.DefaultSettings.PensoftAppSettings.getMenuStyle(true);
            bool menuClosed = window.PSClassicMenuControl.Visibility != Visibility.Visible
                || window.PSClassicMenuControl.ClassicmenurootGrid.Visibility != Visibility.Visible;
            Visibility = (isClassic && !window.PSClassicMenuControl.IsFloating() && menuClosed) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the classic menu and the note manager again and hides this button.
        /// </summary>
        public void NavigateClassicMenu()
        {
            MainWindow window = ParentMainWindow;
            if (window == null)
            {
                return;
            }
            window.PSClassicMenuControl.Visibility = Visibility.Visible;
            window.PSClassicMenuControl.ShowClassicMenu(true);
            window.PSNoteManager.ShowNoteManager();
            window.PSClassicMenuControl.StartClassicMenuTimer();
            SetVisibility();
        }

        private void BtnClassicMenuNavigation_Click(object sender, RoutedEventArgs e)
        {
            NavigateClassicMenu();
        }
    }
}
