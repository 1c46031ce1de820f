/*
 * Starts the settings tool by first checking for another running copy with the same process name,
 * then applying the culture from the language file, loading the saved settings and showing the
 * main window bound to a view model built from them. When loading returns null, a default
 * CustomSettings is passed in its place.
 */
using CustomizeSettingsTool.Framework;
using CustomizeSettingsTool.Main;
using CustomizeSettingsTool.Models;
using CustomizeSettingsTool.ViewModels;
using CustomizeSettingsTool.ViewModelService;
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Windows;
using System.Xml.Serialization;

namespace CustomizeSettingsTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region protected methods

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            //Code To restrict the Application to run one copy at a time.
            Process proc = Process.GetCurrentProcess();
            // Any exception raised during the instance check is swallowed, and startup goes on as
            // a normal launch.
            try
            {
                // Only processes with the same name that started earlier than this one count, so
                // the earliest instance is the one that keeps running.
                var oldProcesses =
                    from p in Process.GetProcesses()
                    where p.ProcessName == proc.ProcessName && proc.Id != p.Id && proc.StartTime > p.StartTime
                    select p;

                string currentUserWithDomain = Environment.UserDomainName + @"\" + Environment.UserName;
                if (0 < oldProcesses.Count())
                {
                    oldProcesses = oldProcesses.OrderBy(p => p.StartTime);
                    DateTime latestOldProcessStartTime = oldProcesses.ElementAt(oldProcesses.Count() - 1).StartTime;
                    // If the most recent earlier instance started less than four seconds ago, this
                    // one quits without activating anything. For example, an earlier start at 10.0
                    // s and this one at 13.0 s gives 3 s, so it exits silently.
                    if ((proc.StartTime - latestOldProcessStartTime) < TimeSpan.FromSeconds(4))
                    {
                        Application.Current.Shutdown();
                        return;
                    }

                    Process firstOldProcess = oldProcesses.ElementAt(0);
                    string ownerofExistingprocess = SingleInstance.GetProcessOwner(firstOldProcess.Id);
                    if (ownerofExistingprocess != "NO OWNER" && (string.Compare(currentUserWithDomain, ownerofExistingprocess, true) == 0))
                    {
                        // Brings to Front the Existing instance of Application
                        SingleInstance.ActivateApp(firstOldProcess.ProcessName);
                    }

                    Application.Current.Shutdown();
                    return;
                }
            }
            catch { }

            // The culture is set before the window is created, so the window is built under the
            // culture read from the language file.
            ExternalCultureSetting.SetCultureInfo();
            CustomSettings customSetting = SettingsUtilities.DeSerializeSettings();

            CustomizeSettingsMainWin window = new CustomizeSettingsMainWin()
            {
                DataContext = new CustomizeSettingViewModel(customSetting ?? new CustomSettings())
            };
            Application.Current.MainWindow = window;
            Application.Current.MainWindow.Show();
        }
        #endregion
    }
}
