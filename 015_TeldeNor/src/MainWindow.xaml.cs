/*
 * Keeps one capture-area window on screen and hands command-line arguments to the UI thread.
 * ArgumentMessage is a remotable object that queues the given arguments to a handler on a stored
 * dispatcher. The MainWindow constructor makes sure the temp directory and the settings file
 * exist, and asks the application to shut down if either cannot be created. Each
 * ShowGrabAreaWindow variant closes any existing GrabAreaWindow before it creates and positions a
 * new one.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace TeldeNor
{
    public class ArgumentMessage : MarshalByRefObject
    {
        public System.Windows.Threading.Dispatcher dispacher;
        public HandleArgument handler;
        /// <summary>
        /// BeginInvoke queues the handler on the dispatcher's thread and returns without waiting,
        /// so both fields must be set before any call.
        /// </summary>
        public void RaisHandler(string[] args)
        {
            this.dispacher.BeginInvoke(this.handler, new object[] { args });
        }
        /// <summary>
        /// A null lifetime lease keeps this remoted object from expiring after the default lease
        /// time.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
    public delegate void HandleArgument(string[] args);
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        private GrabAreaWindow m_grabWindow;

        public MainWindow()
        {
            InitializeComponent();

            String curPath = Settings.GetSelfPath();
            String settingPath = Settings.GetSettingsFilePath();
            String tempPath = Settings.GetCreateTempPath();

            if(!Directory.Exists(tempPath))
            {
                try
                {
                    Directory.CreateDirectory(tempPath);
                }
                catch
                {
                    // Shutdown only requests exit, so the constructor still goes on to the
                    // settings check.
                    App.Current.Shutdown();
                }
            }
            
            if (!File.Exists(settingPath))
            {
                try
                {
                    // Copies the file at GetSelfPath to the settings location, but only the first
                    // time, when none exists yet.
                    File.Copy(curPath, settingPath);
                }
                catch
                {
                    App.Current.Shutdown();
                }
            }
        }

        public void ShowGrabAreaWindow(System.Windows.Point dispPoint, Types.StartType type = Types.StartType.Desktop)
        {
            // At most one grab window is kept, and an older one is closed first.
            if (m_grabWindow != null)
                m_grabWindow.TryClose();
            m_grabWindow = new GrabAreaWindow(type, (CaptureDialog)null);

            this.InitializeGrabWindow(dispPoint);
        }

        private void InitializeGrabWindow(System.Windows.Point dispPoint)
        {
            System.Drawing.Rectangle bounds= Utility.GetScreenRect(dispPoint.X, dispPoint.Y, this);
            this.m_grabWindow.Left = bounds.X;
            this.m_grabWindow.Top = bounds.Y;
            this.m_grabWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.m_grabWindow.Show();
            // Setting Normal and then Maximized makes the window maximize on the screen where Left
            // and Top placed it.
            this.m_grabWindow.WindowState = System.Windows.WindowState.Normal;
            this.m_grabWindow.WindowState = System.Windows.WindowState.Maximized;
        }

        public void ShowGrabAreaWindow(System.Windows.Point dispPoint, int windowID, Types.StartType type = Types.StartType.Desktop)
        {
            if (m_grabWindow != null)
                m_grabWindow.TryClose();
            m_grabWindow = new GrabAreaWindow(type, windowID, (CaptureDialog)null);
    
            this.InitializeGrabWindow(dispPoint);
        }

        /// <summary>
        /// Takes its start type from the App and uses the given location as is, without maximizing.
        /// </summary>
        public void ShowGrabAreaWindowForWideBoard(System.Windows.Point location, int windowID)
        {
            if (m_grabWindow != null)
                m_grabWindow.TryClose();
            m_grabWindow = new GrabAreaWindow(((App)App.Current).Starttype, windowID, (CaptureDialog)null);

            this.m_grabWindow.Left = location.X;
            this.m_grabWindow.Top = location.Y;
            this.m_grabWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.m_grabWindow.Show();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }
    }
}
