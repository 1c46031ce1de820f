/*
 * Shows the contact list panel. The add-contact button makes the addAddress element visible and
 * the cancel button collapses this control, each through separate mouse, touch and stylus
 * preview-up handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PenSoft.SubmenuControls
{
    /// <summary>
    /// Interaction logic for ContactList.xaml
    /// </summary>
    public partial class ContactList : UserControl
    {
        public ContactList()
        {
            InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ContactList_IsVisibleChanged);
        }

        void ContactList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only addAddress is made visible; this panel is left visible as it is.
        /// </summary>
        private void ButtonAddContact_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            addAddress.Visibility = Visibility.Visible;
        }

        private void ButtonAddContact_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            addAddress.Visibility = Visibility.Visible;
        }

        private void ButtonAddContact_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            addAddress.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Collapsing is the whole cancel; nothing in the settings is changed here.
        /// </summary>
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
    }
}
