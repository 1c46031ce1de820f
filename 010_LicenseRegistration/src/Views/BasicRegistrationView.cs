/*
 * A WPF window that loads its markup on construction and exposes the set width and height of its
 * basicRegistrationView element.
 */
using LicenseRegistration.ViewComponents;
using System.Windows;

namespace LicenseRegistration.Views
{
    /// <summary>
    /// Interaction logic for BasicRegistrationView.xaml
    /// </summary>
    public partial class BasicRegistrationView : Window
    {
        public double ViewActualWidth
        {
            // Returns the Width value that was set, which WPF leaves as NaN unless it is set
            // explicitly.
            get { return this.basicRegistrationView.Width; }
        }

        public double ViewActualHeight
        {
            get { return this.basicRegistrationView.Height; }
        }

        public BasicRegistrationView()
        {
            // This must run before either size property is read, because it loads the markup that
            // assigns basicRegistrationView.
            InitializeComponent();
        }
    }
}
