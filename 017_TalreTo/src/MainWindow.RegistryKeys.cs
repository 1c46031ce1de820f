/*
 * Holds the registry locations and fixed values that the window's startup code uses. Two
 * HKEY_LOCAL_MACHINE product keys are read for install and data folders. For each of Excel,
 * PowerPoint and Word there is an HKEY_CURRENT_USER add-in key path, with the description,
 * friendly name, load behavior and manifest path that get written under it. It also declares the
 * flag the constructor uses to report whether startup succeeded.
 */
using System.IO.Pipes;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Timers;

namespace TalreTo
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Opened by getApplicationPath: DataFolder is read when writing SG2SGD.dat, and
        /// InstallFolder when launching the target.
        /// </summary>
        private const string RegKeyPenSoft = @"SOFTWARE\SHARP\PenSoftware";
        private const string RegKeyPenMobile = @"SOFTWARE\SHARP\PenMobile";

        private const string RegKeyAddinExcel = @"SOFTWARE\Microsoft\Office\Excel\Addins\PenSoftExcelAddIn";
        private const string RegExcel_Description = @"PenSoft OfficeAddIn for Excel";
        private const string RegExcel_FriendlyName = @"PenSoftExcelAddIn";
        private const int RegExcel_LoadBehavior = 3;
        /// <summary>
        /// Relative to the 32-bit Common Program Files folder; the add-in is registered only if the
        /// combined path names an existing file.
        /// </summary>
        private const string RegExcel_Manifest = @"ExampleVendor/PenSoftExcelAddin/PenSoftExcelAddIn.vsto";

        private const string RegKeyAddinPowerPoint = @"SOFTWARE\Microsoft\Office\PowerPoint\Addins\PenSoftPowerPointAddIn";
        private const string RegPowerPoint_Description = @"PenSoft OfficeAddIn for PowerPoint";
        private const string RegPowerPoint_FriendlyName = @"PenSoftPowerPointAddIn";
        private const int RegPowerPoint_LoadBehavior = 3;
        private const string RegPowerPoint_Manifest = @"ExampleVendor/PenSoftPowerPointAddIn/PenSoftPowerPointAddIn.vsto";

        private const string RegKeyAddinWord = @"SOFTWARE\Microsoft\Office\Word\Addins\PenSoftWordAddIn";
        private const string RegWord_Description = @"PenSoft OfficeAddIn for Word";
        private const string RegWord_FriendlyName = @"PenSoftWordAddIn";
        private const int RegWord_LoadBehavior = 3;
        private const string RegWord_Manifest = @"ExampleVendor/PenSoftWordAddIn/PenSoftWordAddIn.vsto";

        /// <summary>
        /// Set true once setup is constructed and cleared by the constructor's catch on any later
        /// exception; it stays true when setup.Setting() returns false and the window closes.
        /// </summary>
        public bool IsCreatedDirectory;

    }
}
