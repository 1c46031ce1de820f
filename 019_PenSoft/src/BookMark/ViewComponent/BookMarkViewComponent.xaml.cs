/*
 * Code-behind for a XAML-defined bookmark component; the constructor only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PenSoft.BookMark.ViewComponent
{
    /// <summary>
    /// Interaction logic for BookMarkViewComponent.xaml
    /// </summary>
    public partial class BookMarkViewComponent : UserControl
    {

        public BookMarkViewComponent()
        {
            InitializeComponent();
        }
    }
}
