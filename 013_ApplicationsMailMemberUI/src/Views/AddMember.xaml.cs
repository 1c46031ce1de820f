using System.Windows;

namespace Libraries.UI.Views
{
    /// <summary>
    /// Window of the mail program that hosts the add/edit member form (AddMailMember).
    /// </summary>
    public partial class AddMember : Window
    {
        public AddMember()
        {
            this.InitializeComponent();
        }
    }
}
