using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Windows;

namespace ConfigureTouchPanels
{
    /// <summary>
    /// Class which loads the first window at Pensoft Start Up.Also sets the culture info.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // Set Culture Info.
            ExternalCultureSetting.SetCultureInfo();
        }

        /// <summary>
        /// Raises the Startup event.
        /// </summary>
        /// <param name="e">A StartupEventArgs that contains the event data.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Process proc = Process.GetCurrentProcess();
            try
            {
                // Only instances started earlier than this one count, so of two racing launches
                // only the later one backs off.
                System.Collections.Generic.IEnumerable<Process> otherInstances = Process.GetProcesses().Where(p => p.ProcessName == proc.ProcessName && proc.Id != p.Id && proc.StartTime > p.StartTime);
                string currenUser = Environment.UserDomainName + "\\" + Environment.UserName;
                if (0 < otherInstances.Count())
                {
                    otherInstances = otherInstances.OrderBy(p => p.StartTime);
                    DateTime lastStartTime = otherInstances.ElementAt(otherInstances.Count() - 1).StartTime;
                    // A launch within 4 seconds of the newest earlier instance is treated as a
                    // repeated start and exits without activating anything.
                    if ((proc.StartTime - lastStartTime) < TimeSpan.FromSeconds(4))
                    {
                        Current.Shutdown();
                        return;
                    }
                    else
                    {
                        // The oldest instance is the one checked for ownership.
                        Process existingProcess = otherInstances.ElementAt(0);

                        string processOwner = SingleInstance.GetProcessOwner(existingProcess.Id);
                        
                        // Check if the owner is not blank. If the app is running as admin and "currentUser" is not admin it causes issues so check if owner exists.
                        // processOwner will not contain owner name only when it has been elevated by an admin, and "currentUser" is non-admin.
                        if (processOwner != "NO OWNER")
                        {
                            // If user initiated process has it's instance running then activate only that instance
                            if (string.Compare(currenUser, processOwner, true) == 0)
                            {
                                SingleInstance.ActivateApp(existingProcess.ProcessName);
                            }
                        }

                        Current.Shutdown();
                        return;
                    }
                }
            }
            catch
            {
            }

            ConfigureTouchScreens window = new ConfigureTouchScreens();
            window.Show();
        }
    }
}
