/*
 * Collects a name and email for a new contact. Each time the control becomes visible it blanks
 * both text boxes. OK appends a Contact built from them to the shared MainTab.currentSettings
 * mailing list and hides the control, while Cancel only hides it. Each button has separate mouse,
 * stylus and touch preview-up handlers that do the same work.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PenSoft.SubmenuControls
{
    /// <summary>
    /// Interaction logic for AddressSettings.xaml
    /// </summary>
    public partial class AddressSettings : UserControl
    {
        public AddressSettings()
        {
            InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(AddressSettings_IsVisibleChanged);
        }

        /// <summary>
        /// This checks Visibility rather than the event args. Clearing here means every opening
        /// starts empty, so text typed before a Cancel is not shown again.
        /// </summary>
        void AddressSettings_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                txtEmail.Text = string.Empty;
                txtName.Text = string.Empty;
            }
        }

        private void ButtonCancel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }

        private void ButtonCancel_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }

        private void ButtonCancel_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// No check is made on the text, so empty names or addresses and repeated contacts go into
        /// the list exactly as typed.
        /// </summary>
        private void ButtonOk_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            MainTab.currentSettings.PensoftAppSettings.MailingList.Add(new Contact(txtName.Text, txtEmail.Text));
            this.Visibility = Visibility.Collapsed;
        }

        private void ButtonOk_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            MainTab.currentSettings.PensoftAppSettings.MailingList.Add(new Contact(txtName.Text, txtEmail.Text));
            this.Visibility = Visibility.Collapsed;
       }

        private void ButtonOk_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            MainTab.currentSettings.PensoftAppSettings.MailingList.Add(new Contact(txtName.Text, txtEmail.Text));
            this.Visibility = Visibility.Collapsed;
        }
    }
}
