using System.Windows;
using Libraries.UI.Framework;
using Libraries.UI.ViewModels;
namespace Libraries.UI.Views
{
    /// <summary>
    /// Window of the mail program that hosts the mail server settings (MailSettingsViewModel).
    /// </summary>
    public partial class MailSettingsView : Window
    {
        /// <summary>
        /// Declared width of the hosted content, used to place the window on a wide board.
        /// </summary>
        public double ViewActualWidth
        {
            get { return this.settingsContent.Width; }
        }

        public double ViewActualHeight
        {
            get { return this.settingsContent.Height; }
        }

        public MailSettingsView()
        {
            this.InitializeComponent();
            this.Loaded += this.MailSettingsView_Loaded;
            this.pwdBx.PasswordChanged += (s, e) => (this.DataContext as MailSettingsViewModel)?.UpdatePasswordData.Execute(this.pwdBx);
        }

        private void MailSettingsView_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as MailSettingsViewModel;
            if (viewModel == null)
                return;
            viewModel.PasswordLoadedCommand.Execute(this.pwdBx);
            bool isOAuth2 = viewModel.MailSettingsData.MailProtocol == Utilities.eMAILSERVER.GOOGLE;
            this.rbOAuth2.IsChecked = isOAuth2;
            this.rbSmtp.IsChecked = !isOAuth2;
        }
    }
}
