/*
 * Exercises the customize-settings file and model. A missing file is created with the defaults,
 * and a saved object reads back with every public property equal. A failed write reaches the
 * caller, paired flags stay opposite, and the view model's restore command resets to the defaults.
 * xUnit builds a new instance for each test, and each instance points XDG_DATA_HOME at its own
 * GUID-named temp folder, so every test starts without a settings file.
 */
using System;
using System.IO;
using CustomizeSettingsTool.Models;
using CustomizeSettingsTool.ViewModels;
using CustomizeSettingsTool.ViewModelService;
using Xunit;

namespace CustomizeSettingsTool.Tests
{
    public class CustomSettingsTests
    {
        private readonly string settingsFile;

        public CustomSettingsTests()
        {
            // Under Mono the local application data folder follows XDG_DATA_HOME.
            string home = Path.Combine(Path.GetTempPath(), "CustomizeSettingsTool.Tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            // Taken after the variable is set, so the path lies under this test's own folder.
            settingsFile = Path.Combine(SettingsUtilities.GetAppDataFolder(), "CustomizeSettings.xml");
        }

        [Fact]
        public void MissingFileIsCreatedWithTheDefaults()
        {
            Assert.False(File.Exists(settingsFile));

            CustomSettings settings = SettingsUtilities.DeSerializeSettings();

            Assert.True(File.Exists(settingsFile));
            // Each default checked true here is the opposite of one checked false on the next
            // line.
            Assert.True(settings.DisplaySettingsIcon && settings.IsBackUpDataDiscarded && settings.IsDataToBeRemoved);
            Assert.False(settings.HideSettingsIcon || settings.DisableToOpenBackUpData || settings.ConfirmToSaveDiscarded);
        }

        [Fact]
        public void SavedSettingsReadBackTheSame()
        {
            var saved = new CustomSettings
            {
                HideSettingsIcon = true,
                DisableToOpenBackUpData = true,
                IsBackUpDataOpened = true,
                DisableToSaveSwsxORSwso = true,
                ConfirmToSaveDiscarded = true,
                IsDataNotToBeRemoved = true,
                ConfirmToDisableHardwareAccelaration = true,
            };

            SettingsUtilities.SerializeSettings(saved);
            CustomSettings read = SettingsUtilities.DeSerializeSettings();

            // Reflection covers every public property, derived ones included. object.Equals
            // compares the boxed values by value, and the property name becomes the failure
            // message.
            foreach (var property in typeof(CustomSettings).GetProperties())
            {
                Assert.True(Equals(property.GetValue(saved), property.GetValue(read)), property.Name);
            }
        }

        [Fact]
        public void SaveThatCannotWriteReachesTheCaller()
        {
            // A directory at the settings file's path makes writing the file fail, and the test
            // requires that failure to surface as an exception rather than be swallowed.
            Directory.CreateDirectory(settingsFile);

            Assert.ThrowsAny<Exception>(() => SettingsUtilities.SerializeSettings(new CustomSettings()));
        }

        [Fact]
        public void LinkedFlagsStayOpposite()
        {
            // Setting these five flags to true should turn their linked counterparts false.
            var settings = new CustomSettings { HideSettingsIcon = true, DisableToOpenBackUpData = true, IsBackUpDataOpened = true, ConfirmToSaveDiscarded = true, IsDataNotToBeRemoved = true };

            Assert.False(settings.DisplaySettingsIcon);
            Assert.False(settings.IsBackUpDataDiscarded);
            Assert.False(settings.IsDataToBeRemoved);

            // Switching the parent option off falls back to discarding and removing.
            settings.DisableToOpenBackUpData = false;
            settings.ConfirmToSaveDiscarded = false;

            Assert.True(settings.IsBackUpDataDiscarded && !settings.IsBackUpDataOpened);
            Assert.True(settings.IsDataToBeRemoved && !settings.IsDataNotToBeRemoved);
        }

        [Fact]
        public void RestoreBringsBackTheDefaults()
        {
            // Starts from non-default values so that the restore's effect shows.
            var viewModel = new CustomizeSettingViewModel(new CustomSettings { HideSettingsIcon = true, DisableToSaveFileInPC = true });
            string changed = null;
            viewModel.PropertyChanged += (s, e) => changed = e.PropertyName;

            viewModel.RestoreCmd.Execute(null);

            // changed keeps only the last name raised, so this checks that the final notification
            // is for the whole settings object, which restore replaces.
            Assert.Equal("CustomizeSettingsData", changed);
            Assert.True(viewModel.CustomizeSettingsData.DisplaySettingsIcon);
            Assert.False(viewModel.CustomizeSettingsData.DisableToSaveFileInPC);
        }
    }
}
