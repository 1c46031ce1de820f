/*
 * Shows a fixed-size modal dialog asking for a user name and password and returning the choice
 * through DialogResult. OK and Cancel close it with true or false. Pressing Enter accepts only
 * when both fields hold text. When the password box gains focus, the soft keyboard is turned on if
 * IsDispSoftwareKeyboard is set, and it is turned off whenever keyboard focus is lost.
 */
using Sharp.CustomDialog.ZenriZa;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sharp.CustomDialog.SHDialog
{
    /// <summary>
    /// SHInputPasswordDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class SHInputPasswordDialog : Window
    {
        /// <summary>
        /// A caller can set this to false before showing the dialog to keep the soft keyboard from
        /// appearing.
        /// </summary>
        public bool IsDispSoftwareKeyboard = true;
        public SHInputPasswordDialog()
        {
            InitializeComponent();
            SetFileDialogSize();
        }
        private void SetFileDialogSize()
        {
            double Size = 0.0;
            this.MaxWidth = Size = Globals.GetFileDialogSize().X;
            this.MinWidth = Size;
            this.Width = Size;
            this.MaxHeight = Size = Globals.GetFileDialogSize().Y;
            this.MinHeight = Size;
            this.Height = Size;
        }
        private void ButtonOK_Click_1(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void ButtonCancel_Click_1(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Turns the keyboard off on every focus loss, whatever IsDispSoftwareKeyboard holds.
        /// </summary>
        private void OnLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            //ソフトキーボード
            base.OnLostKeyboardFocus(e);
            SoftKeyboard.SoftKeyboardOff();
        }

        private void InputPassword_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {

            base.OnGotKeyboardFocus(e);
            // パスワードの箇所でフォーカスが当たった時
            SoftKeyboardStart(new Point(100,100));
        }

        private void SoftKeyboardStart(Point pos)
        {
            // ウィンドウの位置を確認
            Rect windowRect = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
            // Rect.Contains includes the edges, so the point (100,100) passed in is inside only
            // when the window's actual width and height are both at least 100.
            if (windowRect.Contains(pos))
            {
                // 何もしない時、ソフトキーボードISONの時
                if (IsDispSoftwareKeyboard)
                {
                    //ソフトキーボードON
                    SoftKeyboard.SoftKeyboardOn();
                }
            }
        }

        private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Other keys are ignored; with either field empty, Enter leaves the dialog open.
            if (e.Key == Key.Return)
            {
                // パスワードの箇所でエンターキーを押した時
                if (!string.IsNullOrEmpty(InputUserName.Text) && !string.IsNullOrEmpty(InputPassword.Password))
                {
                    DialogResult = true;
                    Close();
                }
            }
        }
    }
}
