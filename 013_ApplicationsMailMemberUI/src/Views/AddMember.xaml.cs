using System.Windows;

namespace Libraries.UI.Views
{
    /// <summary>
    /// Window of the mail program that hosts the add/edit member form (AddMailMember).
    /// </summary>
    public partial class AddMember : Window
    {
        /// <summary>
        /// Declared width of the hosted content, used to place the window on a wide board.
        /// </summary>
        public double ViewActualWidth
        {
            get { return this.addMailMemberComponent.Width; }
        }

        public double ViewActualHeight
        {
            get { return this.addMailMemberComponent.Height; }
        }

        public AddMember()
        {
            this.InitializeComponent();
        }
    }
}
