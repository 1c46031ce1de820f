/*
 * Lets the user enter one or more email addresses in a draggable dialog. On each edit the text is
 * matched against a pattern, the box is styled, and the OK button's opacity is set to 0.7 when the
 * text is invalid or 1 when it is valid. Validate then enables OK only when the opacity is 1, so
 * the opacity carries the validity state. OK starts disabled when the view loads.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Text.RegularExpressions;


namespace Libraries.ViewComponents
{
    /// <summary>
    /// Interaction logic for EnterViewComponent.xaml
    /// </summary>
    public partial class EnterViewComponent : UserControl
    {
        public EnterViewComponent()
        {
            InitializeComponent();
            this.FontFamily = new FontFamily(Libraries.ViewComponents.Properties.Resources.ResourceManager.GetString("MainFont"));
        }
        private void EnterThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Window window = Window.GetWindow(this);
            window.Left += e.HorizontalChange * Libraries.UI.Framework.Utilities.GetCurrentScalingFactorForDPI().X;
            window.Top += e.VerticalChange * Libraries.UI.Framework.Utilities.GetCurrentScalingFactorForDPI().Y;
        }

        private void Email_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!Regex.IsMatch(Email.Text, @"^([\w+-.%]+@[\w-.]+\.[A-Za-z]+;?)+$"))
            {
                OKbtn.Opacity = 0.7;
                Email.ToolTip = "Invalid Email";
                Email.BorderBrush = Brushes.Red;
                Email.BorderThickness = new Thickness(2);
            }
            else
            {
                ToolTipService.SetToolTip(Email, null);
                Email.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFABADB3");
                Email.BorderThickness = new Thickness(1);
                OKbtn.Opacity = 1;
            }
            Validate();
        }


        /// <summary>
        /// A handled Space key never reaches the email box.
        /// </summary>
        private void NoSpace_previewKeydown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            if (e.Key == System.Windows.Input.Key.Space)
            {
                e.Handled = true;
            }

        }

        /// <summary>
        /// OK is enabled only when the opacity is exactly 1, a value that only the valid branch of
        /// Email_TextChanged sets.
        /// </summary>
        private void Validate()
        {
            OKbtn.IsEnabled = 1 == OKbtn.Opacity;
        }

        /// <summary>
        /// This keeps OK off until the first edit produces valid text.
        /// </summary>
        private void enterview_Loaded(object sender, RoutedEventArgs e)
        {
            OKbtn.IsEnabled = false;
        }



    }
}
