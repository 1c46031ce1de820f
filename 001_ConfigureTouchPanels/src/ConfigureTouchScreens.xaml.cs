/*
 * Lists the connected screens from left to right and lets the user tick which ones are touch
 * panels, saving the ticks to the settings XML file. On opening, the window reads the saved
 * settings. If there are none, or their display count differs from the screens now connected, it
 * saves defaults in which every screen is ticked. OK saves only when two or three panels are
 * ticked, Cancel All clears every tick without saving, and Cancel reloads the saved ticks and
 * closes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ConfigureTouchPanels
{
    /// <summary>
    /// Interaction logic for ConfigureTouchScreens.xaml
    /// </summary>
    public sealed partial class ConfigureTouchScreens : Window
    {
        /// <summary>
        /// ShowAllAvailableScreens replaces this collection, so the empty instance created here is
        /// discarded during construction.
        /// </summary>
        ObservableCollection<TokorotenScreen> screens = new ObservableCollection<TokorotenScreen>();

        public ConfigureTouchScreens()
        {
            this.InitializeComponent();
            // This must run before ItemsSource is set, because it swaps in a new collection and
            // the list has to bind to the filled one.
            this.ShowAllAvailableScreens();
            TokorotenScreenList.ItemsSource = screens;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// Shows all the screen identifiers in the screen selection window.
        /// </summary>
        private void ShowAllAvailableScreens()
        {
            ConfigureDisplay serializedDisplaySettings = TouchPanelUtilityClass.DeSerializeSettings();
            screens = ConfigureDisplay.GetSortedScreenLayout();

            // When the user opens the screen for the first time or if the same monitors are no more connected then prepare the default settings.
            if (serializedDisplaySettings == null || serializedDisplaySettings.AllDisplays.Count != screens.Count)
            {
                // For example, if two displays were saved and three are now connected, three
                // entries are written and all of them are flagged as touch displays.
                this.SetDisplaySettings(ref screens);
                return;
            }

            if (serializedDisplaySettings.AllDisplays.Count == screens.Count)
            {
                for (int i = 0; i < serializedDisplaySettings.AllDisplays.Count; i++)
                {
                    // Saved flags are matched by position in the left-to-right order, not by
                    // location. Saved [true, false] ticks the leftmost screen only.
                    screens[i].IsTouchScreen = serializedDisplaySettings.AllDisplays[i].IsTouchDisplay;
                }
            }
        }

        /// <summary>
        /// Serializes the display settings to get a proper layout.
        /// </summary>
        /// <param name="allScreens"></param>
        internal void SetDisplaySettings(ref ObservableCollection<TokorotenScreen> allScreens)
        {
            ConfigureDisplay configureDisplay = new ConfigureDisplay();
            configureDisplay.AllDisplays.Clear();

            // The file is rebuilt entirely from the current collection, so stale entries never
            // survive.
            foreach (var screen in allScreens)
            {
                configureDisplay.AllDisplays.Add(new Display()
                {
                    DisplayLocation = screen.Screen.Bounds.Location,
                    DisplaySize = screen.Screen.Bounds.Size,
                    IsTouchDisplay = screen.IsTouchScreen,
                });
            }

            TouchPanelUtilityClass.SerializeSettings(configureDisplay);
        }

        /// <summary>
        /// Copies the checkbox state into the flag of the bound screen item.
        /// </summary>
        private void IsTouchScreenCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            ((sender as CheckBox).DataContext as TokorotenScreen).IsTouchScreen = (sender as CheckBox).IsChecked.Value;
        }

        private void ConfigurationButton_OnOkClick(object sender, RoutedEventArgs e)
        {
            // With one or four ticked panels, an error box is shown, nothing is saved and the
            // window stays open.
            if (!TouchPanelUtilityClass.IsTouchPanelCountValid(screens))
            {
                TouchPanelUtilityClass.ShowPensoftMessage(Properties.Resources.ErrorMessage, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            this.SetDisplaySettings(ref screens);
            this.Close();
        }

        private void ConfigurationButton_OnCancelAllClick(object sender, RoutedEventArgs e)
        {
            // These ticks change only in memory and are written to the file only when OK is
            // pressed.
            foreach (var screen in screens)
            {
                screen.IsTouchScreen = false;
            }
        }

        private void ConfigurationButton_OnCancelClick(object sender, RoutedEventArgs e)
        {
            // Unsaved ticks are discarded by reloading from the file. If the file is missing or
            // mismatched, this also writes the defaults.
            this.ShowAllAvailableScreens();
            this.Close();
        }
    }
}
