using System.Windows;

namespace CustomizeSettingsTool.Main
{
    /// <summary>
    /// Interaction logic for CustomizeSettingsMainWin.xaml: the administrator's settings window.
    /// Its DataContext is the CustomizeSettingViewModel that App sets.
    /// </summary>
    public partial class CustomizeSettingsMainWin : Window
    {
        public CustomizeSettingsMainWin()
        {
            InitializeComponent();
            this.Title = Properties.Resources.Title;
        }
    }
}
