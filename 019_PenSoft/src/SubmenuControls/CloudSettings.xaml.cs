/*
 * Edits the cloud site URL and the QR-code display choice held in MainTab.currentSettings. Showing
 * the control loads the stored values into the text box and the three radio buttons, and disables
 * the host MainTab's settings tab and its Restore, OK and Cancel buttons; hiding it enables them
 * again. OK writes the text box and radio state back, then stores a new PenSoft.CloudSettings
 * built from the current one into App.DefaultSettings before hiding. The plain close button hides
 * without writing anything.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PenSoft.SubmenuControls
{
    /// <summary>
    /// Interaction logic for CloudSettings.xaml
    /// </summary>
    public partial class CloudSettings : UserControl
    {
        public CloudSettings()
        {
            InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(CloudSettings_IsVisibleChanged);
        }

        void CloudSettings_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                textBoxSiteUrl.Text = MainTab.currentSettings.PensoftAppSettings.CloudSettings.SiteURL;

                // Any value other than Link_No_Limit or Link_Limit selects btnNothing, matching
                // the fallback in OKbtn_Click.
                if (MainTab.currentSettings.PensoftAppSettings.CloudSettings.DisplayQRCode == DisplayQRCodeType.Link_No_Limit)
                {
                    btnLinkNoLimit.IsChecked = true;
                }
                else if (MainTab.currentSettings.PensoftAppSettings.CloudSettings.DisplayQRCode == DisplayQRCodeType.Link_Limit)
                {
                    btnLinkLimit.IsChecked = true;
                }
                else
                {
                    btnNothing.IsChecked = true;
                }
            }

            // Runs on both show and hide. When visible it passes false, so the host controls are
            // locked while this panel is open; when collapsed it passes true to unlock them.
            InitializeSettings(this.Visibility != Visibility.Visible);

        }

        private void InitializeSettings(bool status)
        {

            MainTab tab = GetTopParent(this) as MainTab;

            tab.tabSettings.IsEnabled = status;
            tab.btnRestore.IsEnabled = status;
            tab.btnOK.IsEnabled = status;
            tab.btnCancel.IsEnabled = status;
            
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time and stops at the first MainTab. With no
        /// MainTab above, the loop ends at the root and that element is returned.
        /// </summary>
        private DependencyObject GetTopParent(DependencyObject current)
        {
            while (System.Windows.Media.VisualTreeHelper.GetParent(current) != null)
            {
                current = System.Windows.Media.VisualTreeHelper.GetParent(current);

                if (current is MainTab)
                    break;
            }

            return current;
        }

        private void DisplayQRCodeChanged(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DisplayQRCodeChanged(sender);
        }

        private void DisplayQRCodeChanged(object sender, System.Windows.Input.StylusDownEventArgs e)
        {
            DisplayQRCodeChanged(sender);
        }

        private void DisplayQRCodeChanged(object sender, System.Windows.Input.TouchEventArgs e)
        {
            DisplayQRCodeChanged(sender);
        }

        /// <summary>
        /// Marks the pressed radio button as checked on the way down, so mouse, stylus and touch
        /// all select it the same way. This works only when the sender is a RadioButton.
        /// </summary>
        private void DisplayQRCodeChanged(object sender)
        {
            (sender as RadioButton).IsChecked = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }

        private void OKbtn_Click(object sender, RoutedEventArgs e)
        {
            MainTab.currentSettings.PensoftAppSettings.CloudSettings.SiteURL = textBoxSiteUrl.Text;

            // IsChecked is a nullable bool, so it is compared with true. When neither link button
            // is checked, the choice falls to Nothing.
            if (btnLinkNoLimit.IsChecked == true)
            {
                MainTab.currentSettings.PensoftAppSettings.CloudSettings.DisplayQRCode = DisplayQRCodeType.Link_No_Limit;
            }

            else if (btnLinkLimit.IsChecked == true)
            {
                MainTab.currentSettings.PensoftAppSettings.CloudSettings.DisplayQRCode = DisplayQRCodeType.Link_Limit;
            }
            else
            {
                MainTab.currentSettings.PensoftAppSettings.CloudSettings.DisplayQRCode = DisplayQRCodeType.Nothing;
            }

            App.DefaultSettings.PensoftAppSettings.CloudSettings = new PenSoft.CloudSettings(MainTab.currentSettings.PensoftAppSettings.CloudSettings);

            this.Visibility = Visibility.Collapsed;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void textBoxSiteUrl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetTextBoxFocus();
        }

        private void textBoxSiteUrl_StylusDown(object sender, StylusDownEventArgs e)
        {
            SetTextBoxFocus();
        }

        /// <summary>
        /// Focusable is set before Focus because Focus does not move focus to an element that is
        /// not focusable.
        /// </summary>
        private void SetTextBoxFocus()
        {
            textBoxSiteUrl.Focusable = true;
            textBoxSiteUrl.Focus();
        }

        /// <summary>
        /// Stylus input also raises promoted mouse events, whose StylusDevice is set. Returning for
        /// those leaves the keyboard call to the PreviewStylusDown handler, so it is made once per
        /// stylus press.
        /// </summary>
        private void textBoxSiteUrl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            Globals.LoadOnscreenKeyBoard();
        }

        private void textBoxSiteUrl_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            Globals.LoadOnscreenKeyBoard();
        }

    }
}
