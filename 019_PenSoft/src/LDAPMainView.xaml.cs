/*
 * WPF window whose XAML hosts a user control, exposed publicly so other code can reach it.
 */
using System.Windows;
using System.Windows.Controls;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for LDAPMainView.xaml
    /// </summary>
    public partial class LDAPMainView : Window
    {
        public LDAPMainView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns the XAML element named LDAPView as a UserControl, valid once the constructor has
        /// run.
        /// </summary>
        public UserControl LDAPControlView
        {
            get { return this.LDAPView; }
        }

    }
}
