namespace PenSoft
{
    /// <summary>
    /// Opens the directory address book window.
    /// </summary>
    public interface IUILauncher
    {
        /// <summary>
        /// Launches the ui.
        /// </summary>
        void LaunchLDAPMainView();
    }
}
