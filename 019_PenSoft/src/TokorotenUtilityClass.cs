/*
 * Static helpers that measure monitors, place windows and store the touch-panel display layout.
 * The size methods take the primary screen's bounds and multiply them by the DPI scaling factor
 * from Globals. GetSortedScreenLayout orders every screen from left to right and numbers them from
 * 1. SetDisplaySettings turns such a list into a ConfigureDisplay and writes it to
 * UseTouchPanelSettings.xml in the app data folder, which DeSerializeSettings reads back.
 * ActivateCurrentScreen and GetWindowLeftPosition map the cursor or a long-press position to a
 * monitor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;
using ConfigureTouchPanels;

namespace PenSoft
{
    internal static class TokorotenUtilityClass
    {

        #region Monitor methods

        /// <summary>
        /// Width grows with the screen count only for exactly 2 or 3 screens, and each extra screen
        /// is assumed to be as wide as the primary. A count of 1, or 4 or more, gives a single
        /// scaled primary width. Height is always the scaled primary height, and with no primary
        /// screen the result is an empty 0x0 Size.
        /// </summary>
        internal static System.Windows.Size GetWideBoardWorkingArea()
        {
            var scalingFactor = Globals.GetCurrentScalingFactorForDPI();
            List<TokorotenScreen> allScreens = GetSortedScreenLayout();
            var screen = Screen.PrimaryScreen;
            if (screen != null)
            {
                var width = screen.Bounds.Width * scalingFactor.X;
                var height = screen.Bounds.Height * scalingFactor.Y;
                var wideBoardSize = new System.Windows.Size(width, height);
                if (allScreens.Count == 2)
                {
                    // The scaling factor is applied once on width, in wideBoardSize, so at 0.8
                    // (125% scaling) a 1920 wide primary gives 1920*0.8*2 = 3072.
                    return new System.Windows.Size(wideBoardSize.Width * 2, Screen.PrimaryScreen.Bounds.Height * scalingFactor.Y);
                }
                else if (allScreens.Count == 3)
                {
                    return new System.Windows.Size(wideBoardSize.Width * 3, Screen.PrimaryScreen.Bounds.Height * scalingFactor.Y);
                }
                else
                {
                    return new System.Windows.Size(wideBoardSize.Width, Screen.PrimaryScreen.Bounds.Height * scalingFactor.Y);
                }
            }
            return new System.Windows.Size();
        }

        internal static int GetWideBoardMonitorsCount()
        {
            var scalingFactor = Globals.GetCurrentScalingFactorForDPI();
            var allScreens = System.Windows.Forms.Screen.AllScreens;
            // Only the first entry of AllScreens is measured. Its scaled width is divided by
            // App.WIDEBOARDWIDTH and truncated by the int cast, so a width three times
            // WIDEBOARDWIDTH gives 3, and anything narrower than one WIDEBOARDWIDTH gives 0.
            int count = (int)(allScreens[0].Bounds.Width * scalingFactor.X / App.WIDEBOARDWIDTH);
            return count;
        }

        internal static List<TokorotenScreen> GetSortedScreenLayout()
        {
            List<TokorotenScreen> result = new List<TokorotenScreen>();
            System.Windows.Forms.Screen[] allScreens = System.Windows.Forms.Screen.AllScreens;
            // The query sorts by WorkingArea.Left, so ScreenId 1 is the leftmost screen. The query
            // is lazy, so Count() and ToList() run it again on every loop pass. Every entry is
            // marked as a touch screen whatever the hardware is.
            var allScreensSorted = from screen in allScreens
                                   orderby screen.WorkingArea.Left
                                   select screen;

            for (int i = 0; i < allScreensSorted.Count(); i++)
            {
                result.Add(new TokorotenScreen
                {
                    IsTouchScreen = true,
                    Screen = allScreensSorted.ToList()[i],
                    ScreenId = i + 1
                });
            }
            return result;
        }

        /// <summary>
        /// Returns a single scaled primary screen, unlike the wide-board sizing, which multiplies
        /// the width by the screen count.
        /// </summary>
        internal static System.Windows.Size GetTokorotenWorkingArea()
        {
            var scalingFactor = Globals.GetCurrentScalingFactorForDPI();
            var screen = Screen.PrimaryScreen;
            if (screen != null)
            {
                var width = screen.Bounds.Width * scalingFactor.X;
                var height = screen.Bounds.Height * scalingFactor.Y;
                return new System.Windows.Size(width, height);
            }
            return new System.Windows.Size();
        }

        /// <summary>
        /// Returns the raw primary bounds with no scaling factor applied. It returns 0x0 when there
        /// is no primary screen.
        /// </summary>
        internal static System.Windows.Size GetTokorotenSheetWorkingArea()
        {
            var screen = Screen.PrimaryScreen;
            if (screen != null)
            {
                var width = (double)screen.Bounds.Width;
                var height = (double)screen.Bounds.Height;
                return new System.Windows.Size(width, height);
            }
            return new System.Windows.Size();
        }

        internal static System.Windows.Visibility GetGridLinesVisibility()
        {
            // Collapsed, rather than Hidden, makes the grid lines take no layout space when the
            // setting is off.
            if (!App.DefaultSettings.PensoftAppSettings.ShowGridLines)
                return Visibility.Collapsed;

            return Visibility.Visible;
        }

        /// <summary>
        /// screenNo is a zero-based index into allScreens. An index outside the list makes the List
        /// indexer throw. The ref list is only read.
        /// </summary>
        internal static System.Windows.Point GetLocation(int screenNo, ref List<TokorotenScreen> allScreens)
        {
            var scalingFactor = Globals.GetCurrentScalingFactorForDPI();
            return new System.Windows.Point(allScreens[screenNo].Screen.Bounds.X * scalingFactor.X,
                                             allScreens[screenNo].Screen.Bounds.Y * scalingFactor.Y);
        }

        internal static void ActivateCurrentScreen()
        {
            // The screen under the cursor is matched to a view by comparing Bounds. Keys.ToList()
            // takes a snapshot of the keys before the dictionary is indexed.
            System.Windows.Forms.Screen currentScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y));
            foreach (TokorotenScreen screen in TokorotenMultipageController.tokorotenViews.Keys.ToList())
            {
                if (screen.Screen.Bounds == currentScreen.Bounds)
                {
                    // A valid current page activates that view and ends the loop. An invalid page
                    // activates the last view in the dictionary's enumeration order, and the loop
                    // keeps going.
                    if (TokorotenMultipageController.tokorotenViews[screen].IsCurrentPageValid(TokorotenMultipageController.tokorotenViews[screen].currentPageId))
                    {
                        TokorotenMultipageController.tokorotenViews[screen].Activate();
                        break;
                    }
                    else
                    {
                        var lastPage = TokorotenMultipageController.tokorotenViews.Values.Last();
                        lastPage.Activate();
                    }
                }
            }
        }

        /// <summary>
        /// The folder is created when it is missing, and StreamWriter overwrites any existing file.
        /// Any exception while writing is caught and dropped, so the caller gets no sign that the
        /// write failed.
        /// </summary>
        public static void SerializeSettings(ConfigureDisplay settings)
        {
            string folder = Globals.GetAppDataFolder();
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            string fileName = Path.Combine(folder, "UseTouchPanelSettings.xml");

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ConfigureDisplay));
                using (TextWriter writer = new StreamWriter(fileName))
                {
                    serializer.Serialize(writer, settings);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The folder is created here too, even though this method only reads.
        /// </summary>
        internal static ConfigureDisplay DeSerializeSettings()
        {
            ConfigureDisplay result;

            string folder = Globals.GetAppDataFolder();
            if (!System.IO.Directory.Exists(folder))
                System.IO.Directory.CreateDirectory(folder);

            string fileName = System.IO.Path.Combine(folder, "UseTouchPanelSettings.xml");

            if (System.IO.File.Exists(fileName))
            {
                try
                {
                    using (var sr = new System.IO.StreamReader(fileName))
                    {
                        XmlSerializer xmls = new XmlSerializer(typeof(ConfigureDisplay));
                        // The as cast yields null if the XML holds some other type. Together with
                        // the missing-file and parse-error branches, callers must handle a null
                        // result.
                        result = xmls.Deserialize(sr) as ConfigureDisplay;
                    }
                }
                catch (Exception)
                {
                    // The setting file is corrupt or in invalid format
                    result = null;
                }
            }
            else
            {
                result = null;
            }
            return result;
        }

        internal static void SetDisplaySettings(ref List<TokorotenScreen> allScreens)
        {
            ConfigureDisplay result = new ConfigureDisplay();
            // The list is cleared first so the result holds exactly one Display for each screen,
            // in the order of allScreens.
            result.AllDisplays.Clear();
            foreach (TokorotenScreen screen in allScreens)
            {
                result.AllDisplays.Add(
                    new Display
                    {
                        DisplayLocation = screen.Screen.Bounds.Location,
                        DisplaySize = screen.Screen.Bounds.Size,
                        IsTouchDisplay = screen.IsTouchScreen
                    }
                    );
            }
            SerializeSettings(result);
        }
        #endregion
        // Returns the left edge of the monitor under the long press, based on the current scaling factor
        public static double GetWindowLeftPosition(double parentWindowWidth, double longPressX)
        {
            // A negative press X is clamped to 0. That clamped value is also returned when the
            // press falls in no monitor band.
            double resultWindowLeftPosition = (0 > longPressX) ? 0 : longPressX;
            // The int cast applies to parentWindowWidth before the division, so the monitor count
            // is truncated.
            int monitorCount = (int)parentWindowWidth / App.WIDEBOARDWIDTH;

            for (int index = 0; index < monitorCount; index++)
            {
                // Each band [x1, x2) is one WIDEBOARDWIDTH step divided by the scaling factor. For
                // example, with a width of 1000 and a factor of 0.8, the bands are 0–1250 and
                // 1250–2500. A press at 1300 falls in index 1 and returns the unscaled left edge,
                // 1000.
                int x1 = (int)((App.WIDEBOARDWIDTH * (index)) / Globals.GetCurrentScalingFactor().X);
                int x2 = (int)((App.WIDEBOARDWIDTH * (index + 1)) / Globals.GetCurrentScalingFactor().X);

                if (longPressX >= x1 && longPressX < x2)
                {
                    resultWindowLeftPosition = App.WIDEBOARDWIDTH * (index);
                    break;
                }
            }

            return resultWindowLeftPosition;
        }
    }
}
