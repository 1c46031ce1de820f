/*
 * Shows the mail settings view through the base launcher: opening the window passes an empty
 * string to the view launcher, and mail module requests do nothing.
 */
using Libraries.ModelServices.Interfaces;
using System;

namespace Libraries.ModelServices.Impl
{
    public class MailSettingsLauncherModelService : BaseLauncherModelService
    {
        public MailSettingsLauncherModelService(Action<string> viewLauncher, IService mailservice)
            : base(viewLauncher, mailservice)
        {

        }

        public override void LaunchWindow()
        {
            LaunchView(string.Empty);
        }
        public override void LaunchMailModule(string mailModuleType)
        {            
        }
    }
}
