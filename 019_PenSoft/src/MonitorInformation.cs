using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace PenSoft
{
    /// <summary>
    /// Names of the connected monitors for the system information in the trace log, read through
    /// WMI: from Windows 7 on the EDID name each monitor reports (WmiMonitorID), on older systems
    /// the desktop monitor names.
    /// </summary>
    internal static class MonitorInformation
    {
        internal static List<string> GetFriendlyNamesForMonitorMethod_Windows7Andabove()
        {
            List<string> names = new List<string>();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\wmi", "SELECT UserFriendlyName FROM WmiMonitorID"))
            {
                foreach (ManagementBaseObject monitor in searcher.Get())
                {
                    // The name comes as an array of character codes padded with zeros.
                    ushort[] codes = monitor["UserFriendlyName"] as ushort[];
                    if (codes != null)
                    {
                        names.Add(new string(codes.TakeWhile(code => code != 0).Select(code => (char)code).ToArray()));
                    }
                }
            }
            return names;
        }

        internal static List<string> GetFriendlyNamesForMonitorMethod_OldOS()
        {
            List<string> names = new List<string>();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_DesktopMonitor"))
            {
                foreach (ManagementBaseObject monitor in searcher.Get())
                {
                    names.Add(Convert.ToString(monitor["Name"]));
                }
            }
            return names;
        }
    }
}
