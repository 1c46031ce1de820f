/*
 * Lets the user enter or edit one external application entry (display name, executable path and
 * parameter string) and passes the result back through the OnExternalControlsAttributeChanged
 * event. The index constructor prefills the fields from the App's externalApplicationList and
 * stores the index in one shared ExternalEventArgs. HandleOk fills that same object, raises the
 * event and then closes the window. The mouse, stylus and Click handlers of each button lead to
 * HandleBrowse, HandleOk or Close, and pressing a text box opens the on-screen keyboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for AddExternalApplication.xaml
    /// </summary>
    public partial class AddExternalApplication : Window
    {

        #region Events
        /// <summary>
        /// Raised by HandleOk with externalArgs, so subscribers get the index given to the
        /// constructor together with the new values.
        /// </summary>
        public event EventHandler<ExternalEventArgs> OnExternalControlsAttributeChanged;
        ExternalEventArgs externalArgs = new ExternalEventArgs();
        #endregion Events

        #region Constructor

        public AddExternalApplication()
        {
            // After the XAML sizes load, width and height are multiplied by the per-axis scaling
            // factor; e.g. a 400 wide window at an X factor of 1.5 becomes 600.
            InitializeComponent();

            //resolution adjustment
            this.Width = this.Width * Globals.GetCurrentScalingFactor().X;
            this.Height = this.Height * Globals.GetCurrentScalingFactor().Y;
        }

        /// <summary>
        /// Chains to the default constructor first, so scaling is already applied. A negative
        /// index, an index not in the list or a null entry leaves the text boxes as the XAML
        /// defines them, which is how a new entry is started.
        /// </summary>
        public AddExternalApplication(int appIndex) : this()
        {
            this.Title = Properties.Resources.ApplicationTitle;

            // Outside WideBoard mode the window starts centred on screen; in WideBoard mode
            // AddExtApp_Loaded places it.
            if (App.AppMode.WideBoard != ((App)Application.Current).ApplicationMode)
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
            }
            this.ShowInTaskbar = false;
            externalArgs.SelectedAppIndex = appIndex;
            if (0 <= appIndex && ((App)Application.Current).externalApplicationList.ContainsKey(appIndex))
            {
                if (((App)Application.Current).externalApplicationList[appIndex] != null)
                {
                    txtName.Text = ((App)Application.Current).externalApplicationList[appIndex].ExternalAppName;
                    txtPath.Text = ((App)Application.Current).externalApplicationList[appIndex].ExternalAppPath;
                    txtParameter.Text = ((App)Application.Current).externalApplicationList[appIndex].ExternalAppParameters;
                }
            }    
        }
        #endregion Constructor

        #region External app events
        private void btn_browse_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            HandleBrowse();
            // Marking the preview event handled stops its routing, so the button does not also
            // process this press.
            e.Handled = true;
        }

        /// <summary>
        /// Shows a WinForms dialog over all files. On OK the name box gets the file name without
        /// extension, cut to MaxLength (MaxLength 10 turns MyPresentationTool.exe into MyPresenta),
        /// and the path box gets the full path. On Cancel both boxes keep their text, and any
        /// exception ends the method without a message.
        /// </summary>
        private void HandleBrowse()
        {
            try
            {
                using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
                {
                    openFileDialog.FileName = string.Empty;
                    openFileDialog.DefaultExt = "*.*";
                    openFileDialog.Filter = "All Files (*.*)|*.*";

                    if (System.Windows.Forms.DialogResult.OK == openFileDialog.ShowDialog())
                    {
                        txtName.Text = System.IO.Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                        if (txtName.Text.Length > txtName.MaxLength)
                        {
                            txtName.Text = txtName.Text.Substring(0, txtName.MaxLength);
                        }
                        txtPath.Text = System.IO.Path.GetFullPath(openFileDialog.FileName);
                    }
                    else
                    {
                        return;
                    }
                }
            }
            catch { }
        }

        private void btn_Ok_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            HandleOk();
            e.Handled = true;
        }

        /// <summary>
        /// A blank or whitespace-only path, or a path to a file that does not exist, shows a
        /// message and leaves the window open. Only when both checks pass are the values copied and
        /// the event raised.
        /// </summary>
        private void HandleOk()
        {
            if (string.IsNullOrEmpty(txtPath.Text) || string.IsNullOrWhiteSpace(txtPath.Text))
            {
                Globals.ShowPensoftMessage(Properties.Resources.EmptyPath, MessageBoxButton.OK, MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
                return;
            }

            if (!System.IO.File.Exists(txtPath.Text))
            {
                Globals.ShowPensoftMessage(Properties.Resources.FileNotExist, MessageBoxButton.OK, MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
                return;
            }

            try
            {
                // A blank name falls back to the file name without extension, cut to MaxLength and
                // trimmed, as HandleBrowse would have filled it.
                if (string.IsNullOrEmpty(txtName.Text.Trim()))
                {
                    txtName.Text = System.IO.Path.GetFileNameWithoutExtension(txtPath.Text);
                    if (txtName.Text.Length > txtName.MaxLength)
                    {
                        txtName.Text = txtName.Text.Substring(0, txtName.MaxLength).Trim();
                    }
                }
                // Name and path are trimmed, but the parameter string is passed exactly as typed.
                externalArgs.ExternalAppName = txtName.Text.Trim();
                externalArgs.ExternalAppPath = txtPath.Text.Trim();
                externalArgs.ExternalAppParameter = txtParameter.Text;
                // If raising the event throws, the catch below swallows it and Close is skipped,
                // so the window stays open.
                OnExternalControlsAttributeChanged(this, externalArgs);
                this.Close();
            }
            catch { }
        }

        private void btn_Cancel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
            e.Handled = true;
        }

        private void btn_Ok_PreviewMouseDown(object sender, StylusDownEventArgs e)
        {
            HandleOk();
            e.Handled = true;
        }

        private void btn_Cancel_PreviewMouseDown(object sender, StylusDownEventArgs e)
        {
            this.Close();
            e.Handled = true;
        }

        private void btn_browse_PreviewMouseDown(object sender, StylusDownEventArgs e)
        {
            HandleBrowse();
            e.Handled = true;
        }

        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            HandleOk();
            e.Handled = true;
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            e.Handled = true;
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            HandleBrowse();
            e.Handled = true;
        }

        /// <summary>
        /// A mouse event that carries a StylusDevice was promoted from pen input. It is marked
        /// handled and ignored because the stylus handler has already focused the box and loaded
        /// the keyboard. txtPath and txtParameter follow the same pattern.
        /// </summary>
        private void txtName_PreviewMouseDown_1(object sender, MouseButtonEventArgs e)
        {
            if ((object)e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }
            Globals.LoadOnscreenKeyBoard();
        }

        /// <summary>
        /// Focus is set here because the promoted mouse press that would normally focus the box is
        /// swallowed.
        /// </summary>
        private void txtName_PreviewStylusDown_1(object sender, StylusDownEventArgs e)
        {
            txtName.Focus();
            Globals.LoadOnscreenKeyBoard();
        }

        private void txtPath_PreviewMouseDown_1(object sender, MouseButtonEventArgs e)
        {
            if ((object)e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }
            Globals.LoadOnscreenKeyBoard();
        }

        private void txtPath_PreviewStylusDown_1(object sender, StylusDownEventArgs e)
        {
            txtPath.Focus();
            Globals.LoadOnscreenKeyBoard();
        }

        private void txtParameter_PreviewMouseDown_1(object sender, MouseButtonEventArgs e)
        {
            if ((object)e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }
            Globals.LoadOnscreenKeyBoard();
        }

        private void txtParameter_PreviewStylusDown_1(object sender, StylusDownEventArgs e)
        {
            txtParameter.Focus();
            Globals.LoadOnscreenKeyBoard();
        }

        /// <summary>
        /// ActualWidth and ActualHeight are known only after layout, so positioning happens here.
        /// Outside WideBoard mode only Left changes, which centres the dialog over Owner, so Owner
        /// must be set. In WideBoard mode the dialog is centred in the WIDEBOARDWIDTH by
        /// WIDEBOARDHEIGHT area, offset by the PSNoteManager left margin; e.g. margin 100, width
        /// 1920 and dialog 400 give Left 860.
        /// </summary>
        private void AddExtApp_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.AppMode.WideBoard != ((App)Application.Current).ApplicationMode)
            {
                this.Left = this.Owner.Left + (this.Owner.Width - this.ActualWidth) / 2;
            }
            else
            {
                MainWindow rw = (MainWindow)((App)Application.Current).ActiveWindow;
                this.Left = rw.PSNoteManager.Margin.Left + (App.WIDEBOARDWIDTH - this.ActualWidth) / 2;
                this.Top = 0 + (App.WIDEBOARDHEIGHT - this.ActualHeight) / 2;
            }
        }
        #endregion External app events
    }
}
