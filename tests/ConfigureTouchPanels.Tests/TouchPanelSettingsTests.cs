/*
 * Checks that touch panel settings written to the application data folder read back with each
 * screen's size, location and touch flag in the same order, and that the panel count check accepts
 * only two or three ticked panels. The constructor points XDG_DATA_HOME at one fixed temp folder
 * that both tests share.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ConfigureTouchPanels.Tests
{
    // Needs a display (the screens come from Xvfb): run under xvfb-run.
    public class TouchPanelSettingsTests
    {
        public TouchPanelSettingsTests()
        {
            // Under Mono the local application data folder follows XDG_DATA_HOME.
            string home = Path.Combine(Path.GetTempPath(), "ConfigureTouchPanels.Tests");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
        }

        [Fact]
        public void SettingsFileRoundTripKeepsEveryScreen()
        {
            var screens = ConfigureDisplay.GetSortedScreenLayout();
            var settings = new ConfigureDisplay();
            foreach (var screen in screens)
            {
                settings.AllDisplays.Add(new Display { DisplayLocation = screen.Screen.Bounds.Location, DisplaySize = screen.Screen.Bounds.Size, IsTouchDisplay = false });
            }

            TouchPanelUtilityClass.SerializeSettings(settings);
            ConfigureDisplay read = TouchPanelUtilityClass.DeSerializeSettings();

            Assert.True(File.Exists(Path.Combine(TouchPanelUtilityClass.GetAppDataFolder(), "UseTouchPanelSettings.xml")));
            Assert.NotEmpty(screens);
            // Assert.Equal on sequences compares element by element, so the displays must read
            // back in the same order GetSortedScreenLayout gave them.
            Assert.Equal(screens.Select(s => s.Screen.Bounds.Size), read.AllDisplays.Select(d => d.DisplaySize));
            Assert.Equal(screens.Select(s => s.Screen.Bounds.Location), read.AllDisplays.Select(d => d.DisplayLocation));
            Assert.All(read.AllDisplays, d => Assert.False(d.IsTouchDisplay));
        }

        [Fact]
        public void OkAcceptsOnlyTwoOrThreePanels()
        {
            var screens = ConfigureDisplay.GetSortedScreenLayout();
            // Pads the list to four screens with extra TokorotenScreen objects whose ids follow
            // the real ones; with one real screen, ids 2, 3 and 4 are added.
            for (int i = screens.Count; i < 4; i++)
            {
                screens.Add(new TokorotenScreen { ScreenId = i + 1 });
            }

            foreach (var screen in screens)
            {
                screen.IsTouchScreen = false;
            }

            bool[] valid = new bool[5];
            // Each pass records the result before ticking the next screen, so valid[k] holds the
            // check with k screens ticked: 0 to 4, of which only 2 and 3 should pass.
            for (int ticked = 0; ticked <= 4; ticked++)
            {
                valid[ticked] = TouchPanelUtilityClass.IsTouchPanelCountValid(screens);
                if (ticked < 4)
                {
                    screens[ticked].IsTouchScreen = true;
                }
            }

            Assert.Equal(new[] { false, false, true, true, false }, valid);
        }
    }
}
