/*
 * Selects the address book view for the shared launcher: the constructor only hands the delegate
 * and service to the base class, and LaunchWindow invokes that delegate with the view's name.
 */
using System;

using Libraries.Models;
using Libraries.ModelServices.Interfaces;
using Libraries.UI.Framework;

namespace Libraries.ModelServices.Impl
{
    public class AddressViewLauncherModelService : BaseLauncherModelService
    {
        #region Public Methods

        public AddressViewLauncherModelService(Action<string> viewLauncher, IService mailservice) : base(viewLauncher, mailservice)
        {            
        }

        public override void LaunchWindow()
        {            
            LaunchView.Invoke("addressbookview");
        }
        #endregion
    }
}
