using System.Windows;

namespace Libraries.UI.Views
{
    /// <summary>
    /// Window of the mail program that hosts the recipients of the PDF mail (MailMemberSelectViewModel).
    /// </summary>
    public partial class SendMailView : Window
    {
        /// <summary>
        /// Declared width of the hosted content, used to place the window on a wide board.
        /// </summary>
        public double ViewActualWidth
        {
            get { return this.viewRoot.Width; }
        }

        public double ViewActualHeight
        {
            get { return this.viewRoot.Height; }
        }

        public SendMailView()
        {
            this.InitializeComponent();
        }
    }
}
