using System.Windows.Controls;
using System.Windows.Input;

namespace Libraries.ViewComponents
{
    /// <summary>
    /// Text box of the mail views: selects all of its text when it gets the focus, and opens the
    /// touch keyboard (when the pen program asked for it) on a pen or touch tap.
    /// </summary>
    public class SELSALIOTextBox : TextBox
    {
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            SelectAll();
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The first click only focuses, so the selection made on focus stays.
            if (!IsKeyboardFocusWithin)
            {
                Focus();
                e.Handled = true;
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewStylusDown(StylusDownEventArgs e)
        {
            base.OnPreviewStylusDown(e);
            Libraries.UI.Framework.Utilities.LoadOnscreenKeyBoard();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            Libraries.UI.Framework.Utilities.SoftKeyboardOff();
        }
    }
}
