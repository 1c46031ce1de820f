/*
 * Shows a WPF message box for the mail views: a local icon enum is mapped onto WPF's
 * MessageBoxImage, and the box is owned by Utilities.ActiveWindow when that window is loaded,
 * otherwise it is shown without an owner.
 */
using System.Windows;

namespace Libraries.UI.Framework
{
    /// <summary>
    /// Icons the mail views show in their message boxes.
    /// </summary>
    public enum MessageBoxImage
    {
        None,
        Error,
        Exclamation,
        Information,
        Warning
    }

    /// <summary>
    /// Message box of the mail views, owned by the window that is active at the time.
    /// </summary>
    public static class CustomMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            System.Windows.MessageBoxImage image;
            // Each named value maps to the WPF icon of the same name; None and any value outside
            // the enum, such as (MessageBoxImage)9, fall to the default and show no icon.
            switch (icon)
            {
                case MessageBoxImage.Error:
                    image = System.Windows.MessageBoxImage.Error;
                    break;
                case MessageBoxImage.Exclamation:
                    image = System.Windows.MessageBoxImage.Exclamation;
                    break;
                case MessageBoxImage.Information:
                    image = System.Windows.MessageBoxImage.Information;
                    break;
                case MessageBoxImage.Warning:
                    image = System.Windows.MessageBoxImage.Warning;
                    break;
                default:
                    image = System.Windows.MessageBoxImage.None;
                    break;
            }

            Window owner = Utilities.ActiveWindow;
            // A null or not yet loaded window is not used as owner; the box is then shown without
            // one.
            if (owner != null && owner.IsLoaded)
            {
                return MessageBox.Show(owner, messageBoxText, caption, button, image);
            }

            return MessageBox.Show(messageBoxText, caption, button, image);
        }
    }
}
