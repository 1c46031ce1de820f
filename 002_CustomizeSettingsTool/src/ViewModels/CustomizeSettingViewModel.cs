using CustomizeSettingsTool.Framework;
using Libraries.UI.Framework;
using CustomizeSettingsTool.Models;
using CustomizeSettingsTool.ViewModelService;
using System.Windows;
using System.Windows.Input;

namespace CustomizeSettingsTool.ViewModels
{
    public class CustomizeSettingViewModel: BaseEntity
    {

        #region private fields
        private CustomSettings customizeSettingsData;
        private ICommand restoreCmd;
        private ICommand closeCmd;
        private ICommand saveCmd;
        #endregion

        #region public fields
        /// <summary>
        /// customize setting: settings data
        /// </summary>
        public CustomSettings CustomizeSettingsData
        {
            get
            {
                return customizeSettingsData;
            }

            set
            {
                customizeSettingsData = value;
                Notify("CustomizeSettingsData");
            }
        }

        /// <summary>
        /// command invoker: for restore button click
        /// </summary>
        public ICommand RestoreCmd
        {
            get
            {
                return restoreCmd;
            }

            set
            {
                restoreCmd = value;
                Notify("RestoreCmd");
            }
        }

        /// <summary>
        /// Command invoker: For close button click.
        /// </summary>
        public ICommand CloseCmd
        {
            get
            {
                return closeCmd;
            }

            set
            {
                closeCmd = value;
                Notify("CloseCmd");
            }
        }

        /// <summary>
        /// Command invoker: For Save button click.
        /// </summary>
        public ICommand SaveCmd
        {
            get
            {
                return saveCmd;
            }

            set
            {
                saveCmd = value;
                Notify("SaveCmd");
            }
        }
        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CustomizeSettingViewModel()
        {
            this.CustomizeSettingsData = new CustomSettings();
            this.InitializeCommand();
        }

        /// <summary>
        /// customize setting constructor.
        /// </summary>
        /// <param name="customSettingsData">customize setting data</param>
        public CustomizeSettingViewModel(CustomSettings customSettingsData)
        {
            // The loaded settings are copied, so edits stay on this copy until Save writes it out.
            this.CustomizeSettingsData = new CustomSettings(customSettingsData);
            this.InitializeCommand();
        }

        /// <summary>
        /// Initialize Command.
        /// </summary>
        private void InitializeCommand()
        {
            // Restore replaces the whole settings object, and the setter raises a change so every
            // binding reads the default values again.
            this.restoreCmd = new DelegateCommand(parameter =>
             {
                 //set default setting data if user clicks on restore button.
                 this.CustomizeSettingsData = new CustomSettings();
             }, null);

            this.closeCmd = new DelegateCommand(parameter =>
            {
                //close the application if user clicks on close button.
                Application.Current.MainWindow.Close();
            }, null);

            // Saving happens before closing; a failed write is shown to the user and the window
            // stays open.
            this.saveCmd = new DelegateCommand(parameter =>
            {
                //serialize object and save it to location
                try
                {
                    SettingsUtilities.SerializeSettings(this.CustomizeSettingsData);
                }
                catch (System.Exception ex)
                {
                    SettingsUtilities.ShowPensoftMessage(ex.Message, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }
                //close the application after saving.
                closeCmd.Execute(null);
            }, null);
        }
    }


}
