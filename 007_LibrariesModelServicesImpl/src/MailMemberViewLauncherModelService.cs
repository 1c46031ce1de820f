/*
 * Opens mail-member views by fixed key through the base class's LaunchView: LaunchWindow opens
 * "sendmailview" and LaunchEnterView opens "EnterView". The constructor passes both arguments
 * straight to BaseLauncherModelService.
 */
namespace Libraries.ModelServices.Impl
{
    using System;
    using Libraries.ModelServices.Interfaces;
    using Libraries.UI.Framework;

    public class MailMemberViewLauncherModelService : BaseLauncherModelService
    {
        public MailMemberViewLauncherModelService(Action<string> viewLauncher, IService mailservice) : base(viewLauncher, mailservice)
        {
        }

        public override void LaunchWindow()
        {
            LaunchView("sendmailview");
        }

        public void LaunchEnterView()
        {
            LaunchView("EnterView");
        }
    }
}
