/*
 * A copy-count panel: the plus and minus images step a number in the txtNo text box, and a close
 * image hides the control. The constructor loads three icons from relative paths and assigns them
 * to the Add, Subtract and closeicon images. Load places the control at a point through Canvas
 * attached properties and shows it. Unload and the close handler only hide it, so the typed count
 * is kept.
 */
using PenSoft;
using PenSoft.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PenSoft
{
    /// <summary>
    /// SubprintControl.xaml の相互作用ロジック
    /// </summary>

    public partial class SubprintControl : UserControl
    {
        BitmapImage add;
        BitmapImage subtract;
        BitmapImage closeicn;

        public SubprintControl()
        {
            // InitializeComponent creates the named XAML elements; subPrinterinit dereferences
            // them, so it must run after this call.
            this.InitializeComponent();
            this.initPrintView();
        }
       
        private void initPrintView()
        {
            add = new BitmapImage(new Uri("../SubmenuControls/Resources/Icons/plus3.png", UriKind.RelativeOrAbsolute));
            subtract = new BitmapImage(new Uri("../SubmenuControls/Resources/Icons/minus3.png", UriKind.RelativeOrAbsolute));
            closeicn = new BitmapImage(new Uri("../SubmenuControls/Resources/Icons/Close.png", UriKind.RelativeOrAbsolute));

            subPrinterinit();
        }

        private void subPrinterinit() 
        {
            Add.Source = add;
            Subtract.Source = subtract;
            closeicon.Source = closeicn;
        }
        /// <summary>
        /// Raises the copy count by one. A count below 1 is reset to 1 instead of being
        /// incremented. Text that is not a whole number is also reset to 1.
        /// </summary>
        private void AddMouseUp(object sender, MouseButtonEventArgs e)
        {
            int val;
            int.TryParse(txtNo.Text.ToString(), out val);
            if(val >= 1)
            {
                val += 1;
                txtNo.Text = Convert.ToString(val++);
            }
            else
            {
                txtNo.Text = Properties.Resources.DigitOne;
            }
        }
      
        /// <summary>
        /// Lowers the count by one while it is above 1. A count of 1, zero, a negative number, or
        /// text that does not parse (TryParse yields 0) is set to the DigitOne resource. Example:
        /// "5" becomes "4", and "1" is set to DigitOne.
        /// </summary>
        private void SubtractMouseUp(object sender, MouseButtonEventArgs e)
        {
            int val;
            int.TryParse(txtNo.Text.ToString(), out val);
            if (val > 1)
            {
                val -= 1;
                txtNo.Text = Convert.ToString(val);
            }
            else
            {
                txtNo.Text = Properties.Resources.DigitOne;
            }
        }
        private void close(object sender, RoutedEventArgs e)
        {
            Visibility = System.Windows.Visibility.Hidden;
        }
        internal void Load(Point pLoc)
        {
            // Canvas.Top and Canvas.Left only take effect when the parent panel is a Canvas.
            Canvas.SetTop(this, pLoc.Y);
            Canvas.SetLeft(this, pLoc.X);
            Visibility = System.Windows.Visibility.Visible;
        }
        internal void Unload()
        {
            Visibility = System.Windows.Visibility.Hidden;
        }

    }
}
