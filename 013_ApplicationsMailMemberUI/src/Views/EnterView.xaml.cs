using System.Windows;

namespace Libraries.UI.Views
{
    /// <summary>
    /// Window of the mail program that hosts the address entry of the send-mail view (EnterViewComponent).
    /// </summary>
    public partial class EnterView : Window
    {
        /// <summary>
        /// Declared width of the hosted content, used to place the window on a wide board.
        /// </summary>
        public double ViewActualWidth
        {
            get { return this.enterComponent.Width; }
        }

        public double ViewActualHeight
        {
            get { return this.enterComponent.Height; }
        }

        public EnterView()
        {
            this.InitializeComponent();
        }
    }
}
