using System.Windows;

namespace Libraries.UI.Views
{
    /// <summary>
    /// Window of the mail program that hosts the address book list and its buttons (AddressBookDetails).
    /// </summary>
    public partial class AddressBookView : Window
    {
        /// <summary>
        /// Declared height of the hosted content, used to place the window on a wide board.
        /// </summary>
        public double ViewActualHeight
        {
            get { return this.viewRoot.Height; }
        }

        public AddressBookView()
        {
            this.InitializeComponent();
        }
    }
}
