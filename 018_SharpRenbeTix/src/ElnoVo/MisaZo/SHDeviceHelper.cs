using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Sharp.RenbeTix.PenPressureLib;

namespace Sharp.RenbeTix.ElnoVo.MisaZo
{
    /// <summary>
    /// Helper class for Device Management.
    /// Through this the current device specific details can be retrieved.
    /// </summary>
    public static class SHDeviceHelper
    {
        #region varialbes
        //AreaEraser BIGPAD1, 11.6 INCH
        public static double AreaEraserRatioX = 0.7;           //X移動比率 BIGPAD
        /// <summary>
        /// Defaults only; the area-eraser detection call can overwrite these five values in place
        /// through its ref parameters.
        /// </summary>
        public static double AreaEraserRatioY = 0.7;           //Y移動比率 BIGPAD
        public static double AreaEraserThresh = 170;        //閾値 BIGPAD
        /// <summary>
        /// Panel size in pixels used by the area eraser unless the device reports its own.
        /// </summary>
        public static int AreaEraserPanelWidth = 1920;
        public static int AreaEraserPanelHeight = 1080;
        //AreaEraser End

        // Specifies the folder containing the data files.
        private static string AppFolderPath = string.Empty;

        // Status of device: if Touchpanel is connected to the Pc or not
        private static bool _isBigpad1TouchPanelConnected;
        private static bool _isBigpad2TouchPanelConnected;
        private static bool _isDigitizerTouchPanelConnected;

        private static bool _isAreaEraserTouchpanelConnected;
        private static bool _isBigpad1TypeAreaEraserTouchPanelConnected;

        private static bool _isMultiBoardsAreConnected;

        // Status of device: if Touchpanel is operated with pen or finger
        private static bool _isStandardMode;           
        private static bool _isPenDigitizerMode;

        private static bool _isSapphireTouchPanelConnected;

        /// <summary>
        /// Stays null until CheckForTouchPanelDevices is called.
        /// </summary>
        public static List<int> PenDigIdList = null;

        // Input modes of the touch panel
        private const int INPUT_MODE_STANDARD = 0;
        private const int INPUT_MODE_FINGER = 1;
        private const int INPUT_MODE_PENONLY = 2;
        #endregion
        /// <summary>
        /// 接続デバイスに関する情報を取得する
        /// </summary>
        static SHDeviceHelper()
        {
            // Runs once per process on first use of the class, so the connection and mode flags
            // are not refreshed if hardware changes later.
            CheckForTouchPanelDevice();
            // Must follow device detection because the mode check reads the connection flags.
            CheckForTouchPanelDeviceMode();
        }


        #region Touchpanel DllImports
        /// <summary>
        /// <para>Determines whether Touchpanel is connected for Bigpad1 Board.</para>
        /// <para>BIGPAD1デバイスの接続状態チェック</para>
        /// </summary>
        /// <returns>Status of Touchpanel connection</returns>
        [DllImport("CheckTouchPanel.dll")]
        private static extern bool IsBIGPAD1Connected();

        /// <summary>
        /// <para>Determines whether Touchpanel is connected for Bigpad2 Board.</para>
        /// <para>BIGPAD2デバイスの接続状態チェック</para>
        /// </summary>
        /// <returns>Status of Touchpanel connection</returns>
        [DllImport("CheckTouchPanel.dll")]
        private static extern bool IsBIGPAD2Connected();

        /// <summary>
        /// Determines whether Touchpanel is connected for Sapphremelt device.
        /// </summary>
        /// <returns></returns>
        [DllImport("CheckTouchPanel.dll")]
        public static extern bool IsSapphireConnected();

        /// <summary>
        /// Determines whether THAMES Touchpanel is connected.
        /// </summary>
        /// <returns></returns>
        [DllImport("CheckTouchPanel.dll")]
        private static extern bool IsPenDigitizerTouchPanelConnected();
        /// <summary>
        /// Determines whether the area eraser device is currently connected.
        /// </summary>
        /// <param name="ratioX"></param>
        /// <param name="ratioY"></param>
        /// <param name="thresh"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns>True, if the area eraser device is connected.</returns>
        [DllImport("CheckTouchPanel.dll", CallingConvention = CallingConvention.StdCall)]
        static extern bool IsAreaEraserTouchPanelConnected(ref double ratioX, ref double ratioY, ref double thresh, ref int width, ref int height);

        /// <summary>
        /// Reports whether the area eraser in use is of the BIGPAD1 type.
        /// </summary>
        [DllImport("CheckTouchPanel.dll")]
        static extern bool CheckUsingBIGPAD1AreaEraser();

        /// <summary>
        /// Reports whether more than one board is available.
        /// </summary>
        [DllImport("CheckTouchPanel.dll")]
        static extern bool CheckMultiBoardAvailable();
        #endregion

        #region Touchpanel control API
        /// <summary>
        /// Retrieve the name of Touchpanel model name that is connected.
        /// </summary>
        [DllImport("TouchPanelControl.dll")]
        private static extern int TPCTRL_GetModelName(StringBuilder s, ref int size);

        /// <summary>
        /// Retrieve the version of the utility tool software.
        /// </summary>
        [DllImport("TouchPanelControl.dll")]
        private static extern int TPCTRL_GetUtilityVersion(StringBuilder s, ref int size);

        /// <summary>
        /// Retrieve the version of the Touchpanel firmware software.
        /// </summary>
        [DllImport("TouchPanelControl.dll")]
        private static extern int TPCTRL_GetFirmwareVersion(StringBuilder s, ref int size);

        /// <summary>
        /// Returns 0 on success and writes the region size into the ref arguments.
        /// </summary>
        [DllImport("TouchPanelControl.dll")]
        private static extern int TPCTRL_GetRegionMultiDisplay(ref int nWidth, ref int nHeight, int nScreenWidth, int nScreenHeight);
        /// <summary>
        /// Returns 0 on success; fills the input mode and touch mode.
        /// </summary>
        [DllImport("TouchPanelControl.dll")]
        private static extern int TPCTRL_GetMode(ref int nInputMode, ref int nTouchMode);
        #endregion

        #region Properties

        /// <summary>
        /// Get the status of Bigpad type of Touchpanel connection
        /// </summary>
        public static bool IsBigpad1TouchPanelConnected
        {
            get { return SHDeviceHelper._isBigpad1TouchPanelConnected; }
            private set { SHDeviceHelper._isBigpad1TouchPanelConnected = value; }
        }

        /// <summary>
        /// Get the status of Bigpad2 type of Touchpanel connection
        /// </summary>
        public static bool IsBigpad2TouchPanelConnected
        {
            get { return SHDeviceHelper._isBigpad2TouchPanelConnected; }
            private set { SHDeviceHelper._isBigpad2TouchPanelConnected = value; }
        }

        /// <summary>
        /// Get the status of Digitizer type of Touchpanel connection
        /// </summary>
        public static bool IsDigitizerTouchPanelConnected
        {
            get { return SHDeviceHelper._isDigitizerTouchPanelConnected; }
            private set { SHDeviceHelper._isDigitizerTouchPanelConnected = value; }
        }

        /// <summary>
        /// Get the value of IsAreaEraserTouchpanelConnected
        /// </summary>
        public static bool IsAreaEraserTouchpanelConnected
        {
            get { return SHDeviceHelper._isAreaEraserTouchpanelConnected; }
            private set { SHDeviceHelper._isAreaEraserTouchpanelConnected = value; }
        }

        /// <summary>
        /// Get the status of Touchpanel connection
        /// </summary>
        public static bool IsBigpad1TypeAreaEraserTouchPanelConnected
        {
            get { return SHDeviceHelper._isBigpad1TypeAreaEraserTouchPanelConnected; }
            private set { SHDeviceHelper._isBigpad1TypeAreaEraserTouchPanelConnected = value; }
        }

        /// <summary>
        /// Get whether multiple boards are connected
        /// </summary>
        public static bool IsMultiboardsAreConnected
        {
            get { return SHDeviceHelper._isMultiBoardsAreConnected; }
            private set { SHDeviceHelper._isMultiBoardsAreConnected = value; }
        }

        /// <summary>
        /// Status of device: if Touchpanel is operated with pen or finger
        /// </summary>
        public static bool IsStandardMode
        {
            get { return SHDeviceHelper._isStandardMode; }
            private set { SHDeviceHelper._isStandardMode = value; }
        }

        /// <summary>
        /// Status of device: if Touchpanel is operated in pen digitizer mode
        /// </summary>
        public static bool IsPenDigitizerMode
        {
            get { return SHDeviceHelper._isPenDigitizerMode; }
            private set { SHDeviceHelper._isPenDigitizerMode = value; }
        }

        /// <summary>
        /// Set at startup from the native check or a sapphire.cnf file in the app data folder.
        /// </summary>
        public static bool IsSapphireTouchPanelConnected
        {
            get { return SHDeviceHelper._isSapphireTouchPanelConnected; }
            private set { SHDeviceHelper._isSapphireTouchPanelConnected = value; }
        }
        #endregion

        #region methodsserver
        /// <summary>
        /// Set "The Folder this dll is"
        /// Ex. PSChooser.exe is in this folder.
        /// </summary>
        /// <param name="path"></param>
        public static void SetAppFolderPath(string path)
        {
            // An empty or null path makes GetAppFolderPath fall back to its defaults.
            AppFolderPath = path;
        }

        /// <summary>
        /// <para>Retrieve the path of the Application Data folder in which the Data files</para>
        /// <para>are kept for this application.</para>
        /// </summary>
        /// <returns>Directory path</returns>
        private static String GetAppFolderPath()
        {
            String folderPath = String.Empty;

            // The local app data folder is preferred when it exists, then the folder holding this
            // assembly.
            if (String.IsNullOrEmpty(AppFolderPath))
            {
                if (new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Sharp\Pensoftware")).Exists)
                {
                    folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Sharp\Pensoftware");
                }
                else
                {
                    //execute on this .dll location.
                    folderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
            }
            else
            {
                folderPath = AppFolderPath;
            }
            return folderPath;
        }

        /// <summary>
        /// Determines the connection status of each supported touch panel device.
        /// </summary>
        private static void CheckForTouchPanelDevice()
        {
            // A .cnf marker file in the app data folder counts as connected even if the native
            // check fails.
            IsBigpad1TouchPanelConnected = (IsBIGPAD1Connected() || System.IO.File.Exists(System.IO.Path.Combine(Globals.GetAppDataFolder(), "bigpad1.cnf")));
            IsBigpad2TouchPanelConnected = (IsBIGPAD2Connected() || System.IO.File.Exists(System.IO.Path.Combine(Globals.GetAppDataFolder(), "bigpad2.cnf")));
            IsDigitizerTouchPanelConnected = (IsPenDigitizerTouchPanelConnected() || System.IO.File.Exists(System.IO.Path.Combine(Globals.GetAppDataFolder(), "Thames.cnf")));
            // Overwrites the area eraser ratios, threshold and panel size as a side effect.
            IsAreaEraserTouchpanelConnected = IsAreaEraserTouchPanelConnected(ref AreaEraserRatioX, ref AreaEraserRatioY, ref AreaEraserThresh, ref AreaEraserPanelWidth, ref AreaEraserPanelHeight);
            IsBigpad1TypeAreaEraserTouchPanelConnected = CheckUsingBIGPAD1AreaEraser();
            IsMultiboardsAreConnected = CheckMultiBoardAvailable();
            IsSapphireTouchPanelConnected = (IsSapphireConnected() || System.IO.File.Exists(System.IO.Path.Combine(Globals.GetAppDataFolder(), "sapphire.cnf")));
        }

        /// <summary>
        /// Check for the availability of Touchpanel Device Modes.
        /// </summary>
        private static void CheckForTouchPanelDeviceMode()
        {
            // Only one device family decides the mode, checked in the order BIGPAD2, BIGPAD1,
            // digitizer.
            if (IsBigpad2TouchPanelConnected)
            {
                uint uiMode = 0;
                // Zero means success; other input modes leave both flags unchanged.
                if (0 == PenIODllAPI.GetInputMode(ref uiMode))
                {
                    switch (uiMode)
                    {
                        //Finger mode
                        case 0: //INPUT_MODE_STANDARD
                            IsStandardMode = true;
                            IsPenDigitizerMode = false;
                            break;
                        //Pen only mode
                        case 3: //DIGITIZER_MODE
                            IsPenDigitizerMode = true;
                            IsStandardMode = false;
                            break;
                    }
                }
                else
                {
                    // If reading the mode fails, a connected Sapphire panel is treated as pen
                    // digitizer mode.
                    if (IsSapphireTouchPanelConnected)
                    {
                        IsPenDigitizerMode = true;
                        IsStandardMode = false;
                    }
                }
            }
            else if (IsBigpad1TouchPanelConnected)
            {
                int inputMode = 0; int touchMode = 0;
                // Only input mode 0 sets standard mode; other values and failures leave the flags
                // false.
                if (GetMode(ref inputMode, ref touchMode))
                {
                    if (0 == inputMode)
                    {
                        IsStandardMode = true;
                        IsPenDigitizerMode = false;
                    }
                }
            }
            else if (IsDigitizerTouchPanelConnected)
            {
                // A digitizer panel is always treated as pen-only.
                IsPenDigitizerMode = true;
                IsStandardMode = false;
            }
        }

        /// <summary>
        /// Create a TabletDevice list which is connected to host PC.
        /// </summary>
        public static void CheckForTouchPanelDevices()
        {
            // Rebuilt on every call, listing only stylus-type tablet ids.
            PenDigIdList = new List<int>();

            foreach (TabletDevice td in Tablet.TabletDevices)
            {
                if (td.Type == TabletDeviceType.Stylus)
                {
                    PenDigIdList.Add(td.Id);
                }
            }
        }

        /// <summary>
        /// Retrieve the model name of the currently connected Touchpanel.
        /// </summary>
        /// <returns>Model name of the currently connected Touchpanel</returns>
        public static String GetModelName()
        {
            // Buffer capacity in characters; the native call receives it by reference alongside
            // the buffer.
            Int32 size = 256;
            StringBuilder model = new StringBuilder(size);

            if (0 != SHDeviceHelper.TPCTRL_GetModelName(model, ref size))
            {
                //There was some issue getting the Model Name.
                return String.Empty;
            }

            return model.ToString();
        }
        /// <summary>
        /// Set the model name of the currently connected Touchpanel.
        /// <param name="modelName">String containing the touchpanel's model name</param>
        /// </summary>
        /// <returns>Value to indicate whether the mode is retrieved or not</returns>
        public static Int32 GetModelName(ref String modelName)
        {
            // Returns the native result code and leaves modelName untouched on failure.
            Int32 size = 256;
            StringBuilder model = new StringBuilder(size);

            Int32 ret = SHDeviceHelper.TPCTRL_GetModelName(model, ref size);

            if (0 == ret)
            {
                modelName = model.ToString();
            }
            return ret;
        }

        /// <summary>
        /// Retrieve the version of the utility tool software of currently connected Touchpanel.
        /// </summary>
        /// <returns>Utility version number of the currently connected Touchpanel</returns>
        public static String GetUtilityVersion()
        {
            Int32 size = 256;
            StringBuilder versionNumber = new StringBuilder(size);

            if (0 != SHDeviceHelper.TPCTRL_GetUtilityVersion(versionNumber, ref size))
            {
                //There was some issue getting the UtilityToolSoftware Version.
                return String.Empty;
            }

            return versionNumber.ToString();
        }

        /// <summary>
        /// Retrieve the version of the utility tool software of currently connected Touchpanel.
        /// </summary>
        /// <param name="verNum">String containing the utility version number of the currently connected Touchpanel</param>
        /// <returns>Value to indicate whether the utility version is retrieved or not</returns>
        public static Int32 GetUtilityVersion(ref String verNum)
        {
            // Nonzero return means failure and verNum keeps its old value.
            Int32 size = 256;
            StringBuilder versionNumber = new StringBuilder(size);

            Int32 ret = SHDeviceHelper.TPCTRL_GetUtilityVersion(versionNumber, ref size);

            if (0 == ret)
            {
                verNum = versionNumber.ToString();
            }
            return ret;
        }

        /// <summary>
        /// Retrieve the version of the firmware of currently connected Touchpanel
        /// </summary>
        /// <returns>Version of the firmware of currently connected Touchpanel</returns>
        public static String GetFirmwareVersion()
        {
            Int32 size = 256;
            StringBuilder versionNumber = new StringBuilder(size);

            if (0 != SHDeviceHelper.TPCTRL_GetFirmwareVersion(versionNumber, ref size))
            {
                //There was some issue getting the TouchpanelFirmware Version.
                return String.Empty;
            }

            return versionNumber.ToString();
        }

        /// <summary>
        /// Get received number by extracting the numbers from the string.
        /// </summary>
        /// <param name="strVer">Received string</param>
        /// <param name="ver">Received number</param>
        /// <returns>If "strVer" contains a number "ver" is replaced with received number and return true.</returns>
        public static Boolean GetVersionNumber(String strVer, ref int[] ver)
        {
            Boolean ret = false;

            try
            {
                // Every slot is zeroed first, so missing parts read as 0; e.g. "v2.5" into a
                // three-slot array gives 2, 5, 0.
                for (int i = 0; i < ver.Count(); i++)
                {
                    ver[i] = 0;
                }

                MatchCollection matches = Regex.Matches(strVer, @"\d+");
                // Extra numbers beyond the array length are ignored.
                for (int i = 0; i < matches.Count && i < ver.Count(); i++)
                {
                    if (matches[i].Success)
                    {
                        ver[i] = Convert.ToInt32(matches[i].Value);
                        ret = true;
                    }
                }
            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// Retrieve the width and the height of MultiDisplay
        /// 
        /// If nWidth and nHeight are 0, width of region = width of screen.
        ///                            height of region = height of screen 
        /// </summary>
        /// <param name="width">[out]The width of MultiDisplay</param>
        /// <param name="height">[out]The height of MultiDisplay</param>
        /// <param name="screenWidth">[in] The width of screen</param>
        /// <param name="screenHeight">[in] The height of screen</param>
        /// <returns>True if the connected regions are found otherwise false</returns>
        public static bool GetRegionForBIGPAD1AreaEraser(ref int width, ref int height, int screenWidth, int screenHeight)
        {
            // Copies keep the caller's values unchanged when the native call fails.
            int w = width;
            int h = height;
            if (0 == SHDeviceHelper.TPCTRL_GetRegionMultiDisplay(ref w, ref h, screenWidth, screenHeight))
            {
                width = w;
                height = h;

                return true;
            }

            return false;
        }

        /// <summary>
        /// BIGPAD2 only API
        /// <para>PCに接続されたデバイスの現在動作モードを取得する</para>
        /// </summary>
        /// <param name="nInputMode">
        /// INPUT_MODE_STANDARD = 0 : Standard Mode, 
        /// INPUT_MODE_FINGER = 1   : Finger Mode,
        /// INPUT_MODE_PENONLY = 2  : Pen only Mode
        /// </param>
        /// <param name="nTouchMode"></param>
        /// <returns>true if no error</returns>
        public static bool GetMode(ref int nInputMode, ref int nTouchMode)
        {
            int result = 0;
            // A native call failure leaves result at 0, so this method then returns true.
            try
            {
                result = SHDeviceHelper.TPCTRL_GetMode(ref nInputMode, ref nTouchMode);
            }

            catch
            {
                
            }

            if (0 != result)
            {
                return false;
            }
            return true;
        }


        #endregion

    }
}
