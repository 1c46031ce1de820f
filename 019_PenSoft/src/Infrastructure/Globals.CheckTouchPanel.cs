using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PenSoft
{
    public static partial class Globals
    {
        /// <summary>
        /// The touch panel driver's detection and control calls (CheckTouchPanel.dll and
        /// TouchPanelControl.dll, installed with the panel driver).
        /// </summary>
        public static class CheckTouchPanel
        {
            private const int TextBufferSize = 256;

            [DllImport("CheckTouchPanel.dll")]
            public static extern bool IsBIGPAD1Connected();

            [DllImport("CheckTouchPanel.dll")]
            public static extern bool IsBIGPAD2Connected();

            [DllImport("CheckTouchPanel.dll")]
            public static extern bool IsSapphireConnected();

            [DllImport("CheckTouchPanel.dll")]
            public static extern bool IsPenDigitizerTouchPanelConnected();

            [DllImport("CheckTouchPanel.dll", CallingConvention = CallingConvention.StdCall)]
            public static extern bool IsAreaEraserTouchPanelConnected(ref double ratioX, ref double ratioY, ref double thresh, ref int width, ref int height);

            [DllImport("CheckTouchPanel.dll")]
            public static extern bool CheckUsingBIGPAD1AreaEraser();

            [DllImport("CheckTouchPanel.dll")]
            public static extern bool CheckMultiBoardAvailable();

            [DllImport("TouchPanelControl.dll")]
            private static extern int TPCTRL_GetModelName(StringBuilder s, ref int size);

            [DllImport("TouchPanelControl.dll")]
            private static extern int TPCTRL_GetUtilityVersion(StringBuilder s, ref int size);

            [DllImport("TouchPanelControl.dll")]
            private static extern int TPCTRL_GetFirmwareVersion(StringBuilder s, ref int size);

            [DllImport("TouchPanelControl.dll")]
            private static extern int TPCTRL_GetMode(ref int nInputMode, ref int nTouchMode);

            /// <summary>
            /// The connected panel's model name; 0 when the driver answered.
            /// </summary>
            public static int GetModelName(ref string modelName)
            {
                return ReadText(TPCTRL_GetModelName, ref modelName);
            }

            /// <summary>
            /// The panel utility's version text ("2.3.2.5"); 0 when the driver answered.
            /// </summary>
            public static int GetUtilityVersion(ref string version)
            {
                return ReadText(TPCTRL_GetUtilityVersion, ref version);
            }

            /// <summary>
            /// The panel firmware's version text; empty when the driver does not answer.
            /// </summary>
            public static string GetFirmwareVersion()
            {
                string version = string.Empty;
                return ReadText(TPCTRL_GetFirmwareVersion, ref version) == 0 ? version : string.Empty;
            }

            /// <summary>
            /// The input mode and touch mode of the panel; false when the driver does not answer.
            /// </summary>
            public static bool GetMode(ref int inputMode, ref int touchMode)
            {
                return TPCTRL_GetMode(ref inputMode, ref touchMode) == 0;
            }

            /// <summary>
            /// Splits a dotted version text into the numbers the array has room for: "1.06" into
            /// {1, 6}, "2.3.2.5" into {2, 3, 2, 5}. False when a part is missing or not a number.
            /// </summary>
            public static bool GetVersionNumber(string version, ref int[] numbers)
            {
                if (string.IsNullOrEmpty(version) || numbers == null)
                    return false;
                string[] parts = version.Split('.');
                if (parts.Length < numbers.Length)
                    return false;
                for (int i = 0; i < numbers.Length; i++)
                {
                    if (!int.TryParse(parts[i].Trim(), out numbers[i]))
                        return false;
                }
                return true;
            }

            private delegate int TextCall(StringBuilder text, ref int size);

            private static int ReadText(TextCall call, ref string text)
            {
                int size = TextBufferSize;
                var buffer = new StringBuilder(size);
                int result = call(buffer, ref size);
                if (result == 0)
                    text = buffer.ToString();
                return result;
            }
        }

        /// <summary>
        /// A panel whose pens carry their own ids (BIGPAD2, pen digitizer or Sapphire) is
        /// connected, or its .cnf marker is in the data folder.
        /// </summary>
        public static bool IsActivePenModelConnected()
        {
            bool marker = System.IO.File.Exists(System.IO.Path.Combine(GetAppDataFolder(), "bigpad2.cnf"))
                || System.IO.File.Exists(System.IO.Path.Combine(GetAppDataFolder(), "Thames.cnf"))
                || System.IO.File.Exists(System.IO.Path.Combine(GetAppDataFolder(), "sapphire.cnf"));
            try
            {
                return marker || CheckTouchPanel.IsBIGPAD2Connected() || CheckTouchPanel.IsPenDigitizerTouchPanelConnected() || CheckTouchPanel.IsSapphireConnected();
            }
            catch (DllNotFoundException)
            {
                // No panel driver installed: only the markers count.
                return marker;
            }
        }
    }
}
