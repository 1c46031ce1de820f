using Libraries.ModelServices.Impl;

namespace Applications.MailMemberUI.Interface
{ 
    /// <summary>
    /// Interface for launching different views
    /// </summary>
    public interface IViewLauncher
    {
        /// <summary>
        /// Service provided by the viewlauncher
        /// </summary>
        BaseLauncherModelService Service { get; set; }

    }
}
