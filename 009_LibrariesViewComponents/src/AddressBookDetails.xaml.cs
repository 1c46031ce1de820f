/*
 * Shows the address book details panel inside a window that the user drags by its thumb. When the
 * panel loads, it sets the lock icons on the LDAP and Gmail options from the current license type.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Libraries.ViewComponents
{
    /// <summary>
    /// Interaction logic for AddressBookDetails.xaml
    /// </summary>
    public partial class AddressBookDetails : UserControl
    {
        public AddressBookDetails()
        {
            InitializeComponent();
            this.FontFamily = new FontFamily(Libraries.ViewComponents.Properties.Resources.ResourceManager.GetString("MainFont"));
        }

        /// <summary>
        /// The drag delta is scaled per axis by the DPI factor before the host window's position is
        /// moved.
        /// </summary>
        private void addressbookThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Window window = Window.GetWindow(this);
            window.Left += e.HorizontalChange * Libraries.UI.Framework.Utilities.GetCurrentScalingFactorForDPI().X;
            window.Top += e.VerticalChange * Libraries.UI.Framework.Utilities.GetCurrentScalingFactorForDPI().Y;
        }
        private void addressBookDetails_Loaded(object sender, RoutedEventArgs e)
        {
            // The license string is lower-cased before matching, so "Trial" and "TRIAL" select the
            // same case.
            switch (Libraries.UI.Framework.Utilities.LicenseType.ToLower())
            {
                // "basic" and "trialexpired" both show a closed lock on the two options.
                case "basic":
                case "trialexpired":
                    imgLdap.Source = new BitmapImage(new Uri("Resources/lock_close.png", UriKind.RelativeOrAbsolute));
                    imgGmail.Source = new BitmapImage(new Uri("Resources/lock_close.png", UriKind.RelativeOrAbsolute));
                    break;
                // "trial" shows an open lock instead.
                case "trial":
                    imgLdap.Source = new BitmapImage(new Uri("Resources/lock_open.png", UriKind.RelativeOrAbsolute));
                    imgGmail.Source = new BitmapImage(new Uri("Resources/lock_open.png", UriKind.RelativeOrAbsolute));
                    break;
                // Any other license value hides both lock icons completely.
                default:
                    imgLdap.Visibility = Visibility.Collapsed;
                    imgGmail.Visibility = Visibility.Collapsed;
                    break;
            }

        }
    }
}
