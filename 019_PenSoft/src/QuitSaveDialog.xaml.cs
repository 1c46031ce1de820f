/*
 * A quit prompt with three choices (save and exit, exit without saving, cancel) that turns button
 * releases into plain C# events for its host. Each button swallows its press, then raises its
 * event once on release: from the stylus-up handler for pen input, or from the mouse-up handler
 * for a real mouse only. The save-and-exit and cancel paths then collapse the control; the
 * exit-without-saving path leaves it visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Drawing.Imaging;
using System.Security;
using System.Windows.Ink;
using System.Windows.Automation;
using System.Media;
using System.Windows.Media.Effects;
using System.Windows.Media;
using ElnoVo;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for QuitSaveDialog.xaml
    /// </summary>
    public partial class QuitSaveDialog : UserControl
    {
        /// <summary>
        /// Subscribers are told which choice was made; each event is raised once per release, from
        /// either the stylus path or the mouse path.
        /// </summary>
        public event EventHandler SaveandExitClick;
        public event EventHandler ExitWithoutSavingClick;
        public event EventHandler CancelClick;

        public QuitSaveDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The null check lets a button be pressed with no subscriber attached; the routed args are
        /// passed on as the event's EventArgs.
        /// </summary>
        private void PublishEvent(RoutedEventArgs eventArgs, EventHandler eventHandler)
        {
            if (eventHandler != null)
                eventHandler(this, eventArgs);
        }

        private void QuitDialogBox_Loaded(object sender, RoutedEventArgs e)
        {
            // A non-null brush makes the whole control area take part in hit testing, so clicks
            // between the buttons stop here instead of reaching what lies behind.
            this.Background = new SolidColorBrush(System.Windows.Media.Colors.Gray);
            // An opacity of 0.01 keeps that hit-testable backdrop almost invisible.
            this.Background.Opacity = 0.01;
        }

        /// <summary>
        /// Handling the press stops it from reaching the button's own click logic and anything
        /// beneath; the action runs on release instead.
        /// </summary>
        private void BtnSaveandExit_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void BtnSaveandExit_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            //exit stylus event if it was an actual Stylus (we do not want Stylus events)
            var stylusDevice = e.StylusDevice;

            // WPF also raises mouse events promoted from stylus input, and those carry a
            // StylusDevice. They are skipped because the stylus-up handler has already published,
            // so one pen tap fires the event only once.
            if (stylusDevice == null)
            {
                PublishEvent(e, SaveandExitClick);
                
                // Collapsing comes after publishing, so subscribers run while the dialog is still
                // shown.
                this.Visibility = Visibility.Collapsed;
                e.Handled = true;
                return;
            }
            else
            {
                e.Handled = true;
                return;
            }

        }

        private void BtnSaveandExit_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Pen release publishes directly; the promoted mouse-up that follows is ignored by the
        /// check above.
        /// </summary>
        private void BtnSaveandExit_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            PublishEvent(e, SaveandExitClick);

            this.Visibility = Visibility.Collapsed;
            e.Handled = true;
        }

        private void BtnExitWithoutSaving_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }


        private void BtnExitWithoutSaving_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            e.Handled = true;
        }

        private void BtnExitWithoutSaving_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            //exit stylus event if it was an actual Stylus (we do not want Stylus events)
            var stylusDevice = e.StylusDevice;

            if (stylusDevice == null)
            {
                // Unlike the other two buttons, this path does not collapse the dialog.
                PublishEvent(e, ExitWithoutSavingClick);

                e.Handled = true;
                return;
            }
            else
            {
                e.Handled = true;
                return;
            }
        }
        private void BtnExitWithoutSaving_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            PublishEvent(e, ExitWithoutSavingClick);

            e.Handled = true;
        }

        private void BtnCancel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void btnCancel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            //exit stylus event if it was an actual Stylus (we do not want Stylus events)
            var stylusDevice = e.StylusDevice;

            if (stylusDevice == null)
            {
                PublishEvent(e, CancelClick);

                this.Visibility = Visibility.Collapsed;
                e.Handled = true;
                return;
            }
            else
            {
                e.Handled = true;
                return;
            }
        }

        private void BtnCancel_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// This matches the save-and-exit stylus path: publish, then collapse.
        /// </summary>
        private void btnCancel_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            PublishEvent(e, CancelClick);

            this.Visibility = Visibility.Collapsed;
            e.Handled = true;
        }
    }
}
