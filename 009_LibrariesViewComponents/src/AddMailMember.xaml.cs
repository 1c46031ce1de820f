/*
 * Checks a form for adding a mail member, with a required first name, an optional last name and a
 * required email address. Each TextChanged handler first calls SetDefaultSettingsToControl, which
 * clears the error styling and recomputes whether OK is enabled. It then calls ShowErrorMessage
 * for bad input, which marks the box red and disables OK again. The lost-focus handlers flag
 * required fields left empty even when nothing was typed. Dragging the thumb moves the host
 * window.
 */
using System.Text;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace Libraries.ViewComponents
{
    /// <summary>
    /// Interaction logic for AddMailMember.xaml
    /// </summary>
    public partial class AddMailMember : UserControl
    {
        private System.Resources.ResourceManager resourceMgr = new System.Resources.ResourceManager("Libraries.ViewComponents.Properties.Resources", System.Reflection.Assembly.Load("Libraries.ViewComponents"));
        public AddMailMember()
        {
            InitializeComponent();
            this.FontFamily = new FontFamily(Libraries.ViewComponents.Properties.Resources.ResourceManager.GetString("MainFont"));
        }

        /// <summary>
        /// DragDelta reports movement in device-independent units, so each axis is scaled by the
        /// current DPI factor. For example, a HorizontalChange of 10 with an X factor of 1.5 moves
        /// Left by 15.
        /// </summary>
        private void mailmemberThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Window window = Window.GetWindow(this);
            window.Left += e.HorizontalChange * Libraries.UI.Framework.Utilities.GetCurrentScalingFactorForDPI().X;
            window.Top += e.VerticalChange * Libraries.UI.Framework.Utilities.GetCurrentScalingFactorForDPI().Y;
        }

        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The reset runs first because it re-enables OK when the fields pass. The error calls
            // after it must come later so they can turn OK off again.
            SetDefaultSettingsToControl(txtEmail);
            bool isValidEmail = Libraries.UI.Framework.Utilities.IsValidEmail(txtEmail.Text);
            // Empty text is flagged and returns early, so only non-empty text reaches the format
            // check below.
            if (txtEmail.Text == string.Empty)
            {
                ShowErrorMessage(txtEmail);
                return;
            }
            if (!isValidEmail)
                ShowErrorMessage(txtEmail);
        }

        /// <summary>
        /// Last name is never flagged, but the reset still recomputes the OK state.
        /// </summary>
        private void txtLastName_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetDefaultSettingsToControl(txtLastName);
        }

        private void txtFirstName_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetDefaultSettingsToControl(txtFirstName);
            // IsNullOrWhiteSpace also covers the empty case. A first name of only spaces passes
            // ValidateMailMember, but this error call then turns OK off.
            if (string.IsNullOrEmpty(txtFirstName.Text) || string.IsNullOrWhiteSpace(txtFirstName.Text))
            {
                ShowErrorMessage(txtFirstName);
            }

        }
        /// <summary>
        /// The border goes back to width 1 with the fixed default brush, and the tooltip is
        /// removed. Only then is the OK state recomputed.
        /// </summary>
        private void SetDefaultSettingsToControl(TextBox txtmailMemberControl)
        {
            txtmailMemberControl.BorderThickness = new Thickness(1);
            txtmailMemberControl.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFABADB3");
            ToolTipService.SetToolTip(txtmailMemberControl, null);
            ValidateMailMember();
        }
        /// <summary>
        /// Unlike the authentication form, no tooltip is set and the border keeps width 1, so only
        /// the red color marks the error.
        /// </summary>
        private void ShowErrorMessage(TextBox txtName)
        {
            OKbtn.IsEnabled = false;
            txtName.BorderBrush = Brushes.Red;
            txtName.BorderThickness = new Thickness(1);
        }
        private void ValidateMailMember()
        {
            // Last name is optional; email format is checked here as well as in txtEmail_TextChanged.
            OKbtn.IsEnabled = !string.IsNullOrEmpty(txtEmail.Text) && !string.IsNullOrEmpty(txtFirstName.Text)
                && Libraries.UI.Framework.Utilities.IsValidEmail(txtEmail.Text);
        }
        /// <summary>
        /// Running the validation on load leaves OK disabled while the required fields start empty.
        /// </summary>
        private void AddMailMember_Loaded(object sender, RoutedEventArgs e)
        {
            txtFirstName.Focus();
            ValidateMailMember();
        }

        /// <summary>
        /// Marking a Space key press as handled keeps the text box from ever receiving it.
        /// </summary>
        private void NoSpace_previewKeydown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space)
            {
                e.Handled = true;
            }

        }

        /// <summary>
        /// This flags an untouched empty first name when the user tabs away, because TextChanged
        /// never fired for it.
        /// </summary>
        private void txtFirstName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtFirstName.Text))
            {
                ShowErrorMessage(txtFirstName);
            }
        }

        private void txtEmail_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtEmail.Text))
            {
                ShowErrorMessage(txtEmail);
            }
        }
    }
}
