/*
 * Builds a mail-member service from command-line paths and opens dialog windows by name. The
 * constructor wraps that service, with LaunchView as its callback, in a
 * MailMemberViewLauncherModelService, and gives it to the select view model. Every window opened
 * here uses that view model as its DataContext. The send-mail window becomes the application main
 * window and is stored in mainwindowView, which later owns the enter window.
 */
using Libraries.ModelServices.Impl;
using Libraries.UI.ViewModels;
using Libraries.UI.Views;
using System;
using System.Windows;
using System.Windows.Interop;
using Applications.MailMemberUI.Interface;
using Libraries.UI.Framework;

namespace Applications.MailMemberUI.Implementation
{
    /// <summary>
    /// Launches views to display when in Mail-Member Mode
    /// </summary>
    public class MailViewLauncher : BaseViewLauncher
    {
        /// <summary>
        /// Constructor for handling commandline arguements
        /// </summary>
        /// <param name="cmdLineArguements">object of type commandlineArgHandler class</param>
        public MailViewLauncher(CommandlineArgHandler cmdLineArguements) : base(cmdLineArguements)
        {
            // Passing LaunchView as a callback lets the service request further views by name.
            Service =
                new MailMemberViewLauncherModelService(LaunchView,
                 new MailMemberService(cmdLineArguements.addressBookPath, cmdLineArguements.settingsPath,cmdLineArguements.attatchmentPath));
            launcherViewModel = new MailMemberSelectViewModel(Service);
        }
        /// <summary>
        /// Launches view with viewname
        /// </summary>
        /// <param name="viewName">view to be launched</param>
        public override void LaunchView(string viewName = null)
        {
            // A null name becomes null here and falls to default, so nothing opens. Lowercasing
            // makes matching case-insensitive: "SendMailView" matches "sendmailview".
            switch (viewName?.ToLower())
            {
                case "addmailmember":
                    LaunchAddMailMemberView();
                    break;
                case "enterview":
                    LaunchEnterView();
                    break;
                case "authenticationview":
                    LaunchAuthenticationView();
                    break;
                case "gmialauthenticationview":
                    LaunchAuthenticationView(true);
                    break;
                // Both names open the same view.
                case "ldapview":
                case "gmailview":
                    LaunchLDAPView();
                    break;
                case "sendmailview":
                    LaunchSendmailView();
                    break;
                default:
                    break;
            }
		}

        /// <summary>
        /// Launches SendMailView
        /// </summary>
        private void LaunchSendmailView()
        {
            SendMailView smview = new SendMailView();
            smview.DataContext = launcherViewModel;
            // A monitor index of -1 keeps the default startup location.
            if (commandlineArgHandler.monitorIndex != -1)
            {
                smview.WindowStartupLocation = WindowStartupLocation.Manual;
                // Centres the scaled view on the chosen board. With board width 1000, index 2,
                // view width 400 and scale 1.5: 2000 + (1000 - 600) / 2 = 2200.
                smview.Left = Globals.WIDEBOARDWIDTH * commandlineArgHandler.monitorIndex + (Globals.WIDEBOARDWIDTH - (smview.ViewActualWidth * Globals.GetCurrentScalingFactor().X)) / 2;
                smview.Top = (Globals.WIDEBOARDHEIGHT - (smview.ViewActualHeight * Globals.GetCurrentScalingFactor().Y)) / 2;
            }
            Application.Current.MainWindow = smview;
            // Sets the native parent window handle as the dialog's owner.
            new WindowInteropHelper(smview).Owner = this.commandlineArgHandler.parentWindow;
            mainwindowView = smview;
            Utilities.ActiveWindow = smview;
            // ShowDialog blocks until the window closes.
            Application.Current.MainWindow.ShowDialog();
            // Runs only after the modal window closes, handing ActiveWindow back to its Owner
            // property.
            Utilities.ActiveWindow = smview.Owner;
        }

        /// <summary>
        /// Launches EnterView 
        /// </summary>
        private void LaunchEnterView()
        {
            EnterView enterview = new EnterView();
            // The owner is whatever mainwindowView holds at this moment, such as the send-mail
            // window.
            enterview.Owner = this.mainwindowView;
            enterview.DataContext = launcherViewModel;
            if (commandlineArgHandler.monitorIndex != -1)
            {
                enterview.WindowStartupLocation = WindowStartupLocation.Manual;
                enterview.Left = (Globals.WIDEBOARDWIDTH * commandlineArgHandler.monitorIndex) + (Globals.WIDEBOARDWIDTH - (enterview.ViewActualWidth * Globals.GetCurrentScalingFactor().X)) / 2;
                enterview.Top = (Globals.WIDEBOARDHEIGHT - (enterview.ViewActualHeight * Globals.GetCurrentScalingFactor().Y)) / 2;
            }
            
            enterview.ShowDialog();
        }
    }
}
