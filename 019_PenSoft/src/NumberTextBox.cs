using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace PenSoft
{
    /// <summary>
    /// A text box that takes digits only (typed text; pasting is left to the page that uses it).
    /// </summary>
    public class NumberTextBox : TextBox
    {
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!e.Text.All(char.IsDigit))
            {
                e.Handled = true;
                return;
            }
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // A space does not come through as text input, so it is refused here.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
