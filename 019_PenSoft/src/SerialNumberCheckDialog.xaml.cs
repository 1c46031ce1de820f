/*
 * Asks for a serial number, validates it, and reports the outcome through two static properties
 * rather than the window's own DialogResult. The result starts as Cancel. Only the OK button,
 * after the text passes App.CheckSerialPattern, switches the result to OK and stores the text;
 * every other way of closing leaves Cancel. The system menu is removed from the window style,
 * which also removes the title-bar close box.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Sharp.RenbeTix.SHPenData;

namespace PenSoft
{
    /// <summary>
    /// Dialog for the Serial Number
    /// </summary>
    public partial class SerialNumberCheckDialog : System.Windows.Window
    {
        /// <summary>
        /// These are static, so they outlive the dialog instance and can be read after it closes.
        /// Each new dialog resets the result to Cancel.
        /// </summary>
        internal static System.Windows.Forms.DialogResult ReturnDialogResult { get; private set; }
        internal static string SerialNumberString { get; set; }

        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x80000;
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The window handle exists only once the source is initialized, so the style is edited
            // here. Only the WS_SYSMENU bit is cleared from GWL_STYLE; every other style bit is
            // kept.
            IntPtr wndHandle = new WindowInteropHelper(this).Handle;
            int wndLongVal = GetWindowLong(wndHandle, GWL_STYLE);
            wndLongVal = wndLongVal & (~WS_SYSMENU);
            SetWindowLong(wndHandle, GWL_STYLE, wndLongVal);
        }

        /// <summary>
        /// Constructor for SerialNumberDialog 
        /// </summary>
        public SerialNumberCheckDialog()
        {
            InitializeComponent();

            this.TextBoxForSerialNumber.Focus();

            SerialNumberCheckDialog.ReturnDialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Closed += new EventHandler(this.SerialDialog_Closed);
        }

        /// <summary>
        /// After Closing the Window It sets the Return Value to Cancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SerialDialog_Closed(Object sender, System.EventArgs e)
        {
            // OK is kept only if the OK handler set it before closing; any other value is forced
            // to Cancel.
            if (SerialNumberCheckDialog.ReturnDialogResult != System.Windows.Forms.DialogResult.OK)
            {
                SerialNumberCheckDialog.ReturnDialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Set OK Button and SerialNumberString value.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SerialNumberCheckOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string number = string.Empty;

            if (!string.IsNullOrEmpty(this.TextBoxForSerialNumber.Text))
            {
                // The pattern check sees the NFKC form, so full-width digits and letters are
                // compared as their ASCII forms. SerialNumberString, however, stores the text as
                // typed.
                number = this.TextBoxForSerialNumber.Text.Normalize(System.Text.NormalizationForm.FormKC);
            }
            else
            {
                // Empty input shows a message and returns with the dialog still open and the
                // result unchanged.
                MessageBox.Show(PenSoft.Properties.Resources.SerialNumberInputNull, "", MessageBoxButton.OK);
                this.TextBoxForSerialNumber.Focus();
                return;
            }

            if (App.CheckSerialPattern(number))
            {
                SerialNumberCheckDialog.SerialNumberString = this.TextBoxForSerialNumber.Text;
            }
            else
            {
                MessageBox.Show(PenSoft.Properties.Resources.SerialNumberInputMiss, "", MessageBoxButton.OK);
                this.TextBoxForSerialNumber.Focus();
                return;
            }

            // OK is set before Close so the Closed handler sees it and leaves it in place.
            SerialNumberCheckDialog.ReturnDialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Sets the dialog result to cancel and closes the dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SerialNumberCheckCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SerialNumberCheckDialog.ReturnDialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }
    }
}
