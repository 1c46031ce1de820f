/*
 * Shows a fixed-size modal text prompt whose prompt and title come from the constructor.
 * ShowInputBox blocks until the window closes and returns the text accepted by OK, or an empty
 * string otherwise. OK first validates the text with the current storage's illegal-character
 * check, and for local storage it also rejects names that are blank before the extension. When a
 * check fails, a message box shows and the dialog stays open. OK is enabled only while the text
 * box holds text.
 */
using Sharp.CustomDialog.GallaVanUtility;
using Sharp.CustomDialog.ZenriZa;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using static Sharp.CustomDialog.DialogResult;

namespace Sharp.CustomDialog.SHDialog
{
    /// <summary>
    /// InputBox.xaml の相互作用ロジック
    /// </summary>
    public partial class InputBox : Window
    {
        public string TitleText { get; set; }
        public string PromptText { get; set; }
        /// <summary>
        /// Starts empty and is assigned only by a successful OK, so closing the window any other
        /// way returns an empty string.
        /// </summary>
        private string inputText = string.Empty;
        public InputBox(string prompt, string title = null)
        {
            InitializeComponent();
            SetFileDialogSize();
            PromptText = prompt;
            TitleText = title;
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

        /// <summary>
        /// 文字入力ダイアログ
        /// </summary>
        /// <returns>入力された文字　キャンセルしたら空文字</returns>
        public string ShowInputBox()
        {
            this.ShowDialog();
            return inputText;
        }

        /// <summary>
        /// PromptText and TitleText raise no change notification, so they must be set before this
        /// point; the constructor does that before Loaded fires.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ラベルのContent,ウィンドウタイトルをBinding
            this.DataContext = this;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // A result other than Error_None shows the storage's message for that code and keeps
            // the dialog open.
            var reason = FileDataControl.GetInstance().Information.Storage.CheckIllegalCharactor(InputText.Text, true);
            if (reason != Sharp.DaldaDor.ErrorCode.Error_None)
            {
                GallaVanUtility.Utility.ShowMessageBox(FileDataControl.GetInstance().Information.Storage.GetErrorMessage(reason), null, MessageBoxButton.OK, MessageBoxImage.Exclamation, null, -1d);
            }
            else
            {
                //ローカルフォルダ作成時 名前が空白文字の場合、処理を行わない
                if (FileDataControl.GetInstance().Information.StorageType == StorageType.LocalStorage)
                {
                    // For "   .txt" the name is "   ", and for ".txt" it is "", so both are
                    // rejected.
                    var name = System.IO.Path.GetFileNameWithoutExtension(InputText.Text);
                    if (String.IsNullOrWhiteSpace(name))
                    {
                        GallaVanUtility.Utility.ShowMessageBox(global::GallaVan.Properties.Resources.DialogMessageCannotUseOnlySpace, null, MessageBoxButton.OK, MessageBoxImage.Exclamation, null, -1d);
                        return;
                    }
                }
                // The text is stored only after every check passes.
                inputText = InputText.Text;
                Close();
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            inputText = string.Empty;
            Close();
        }

        private void InputText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // ボタンを押せなち
            ButtonOK.IsEnabled = false;

            // If the sender is not an SFKTextBox, OK stays disabled.
            SFKTextBox textBox = sender as SFKTextBox;
            if (textBox != null)
            {
                if (!string.IsNullOrEmpty(textBox.Text))
                {
                    // ボタンを押せるに
                    ButtonOK.IsEnabled = true;
                }
            }
        }
    }
}
