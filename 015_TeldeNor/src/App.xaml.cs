/*
 * Runs the screen-grab tool as one instance per user account. The first launch takes a named
 * mutex, publishes an ArgumentMessage object over a per-user IPC remoting channel, shows the main
 * window and tray icon, and opens a grab window as its arguments ask. Later launches fail to take
 * the mutex, so they connect to that channel and pass their own arguments, which reach startUpNext
 * in the first instance, then exit. Options are parsed by CheckStartupEvent into shared fields
 * (DispX, DispY, windowID, Starttype, screen size), which the launch paths read right after each
 * parse.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Reflection;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;


namespace TeldeNor
{
    public partial class App : Application
    {
        /// <summary>
        /// The user name prefix gives each account its own IPC port, while the mutex name has no
        /// prefix.
        /// </summary>
        static string ipcName = Environment.UserName + KEY_NAME;
        private const string KEY_NAME = "TeldeNor";
        static Mutex mutex = new Mutex(false, KEY_NAME);

        MainWindow window = new MainWindow();
        public Types.StartType Starttype = Types.StartType.Desktop;
        public int ScreenWidth = 0;
        public int ScreenHeight = 0;
        public double StartDispX { get; set; }
        public double StartDispY { get; set; }
        public double DispX { get; set; }
        public double DispY { get; set; }
        private int windowID = 0;

        static LinkageMsgWindow captoolMsgWindow = null;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The app has to outlive its windows while it sits in the tray, so it ends only when
            // Shutdown is called.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            DispX = DispY = 0;

            Types.StartType startupArgType = CheckStartupEvent(e.Args);
            bool isSingleStart = false;

            try
            {
                // A zero timeout returns at once: true means this process now owns the mutex and
                // is the first instance.
                isSingleStart = mutex.WaitOne(0, false);
            }
            catch (AbandonedMutexException ex)
            {
                // The previous owner ended without releasing the mutex, so this thread now holds
                // it; it releases and closes it and quits instead of starting.
                var releaseMutex = ex.Mutex;
                if (releaseMutex != null)
                {
                    releaseMutex.ReleaseMutex();
                    releaseMutex.Close();
                }
                else
                {
                    mutex.ReleaseMutex();
                    mutex.Close();
                    mutex = null;
                }

                Shutdown();
                return;
            }

            // An -auto run, even as the first instance, skips the server setup and goes to the
            // one-shot capture in the switch below.
            if (isSingleStart && Types.StartType.Auto != startupArgType)
            {
                // A shutdown request with no running instance has nothing to stop. The mutex stays
                // held here and is released in Application_Exit.
                if (startupArgType == Types.StartType.ShutdownTools)
                {
                    Shutdown();
                    return;
                }

                IDictionary channelProperties = new Hashtable();
                channelProperties["portName"] = ipcName;
                channelProperties["exclusiveAddressUse"] = true;
                using (WindowsIdentity currentUser = WindowsIdentity.GetCurrent())
                {
                    // Only the current account may connect to the channel.
                    channelProperties["authorizedGroup"] = currentUser.User.Translate(typeof(NTAccount)).Value;
                }

                BinaryServerFormatterSinkProvider sinkProvider = new BinaryServerFormatterSinkProvider();
                sinkProvider.TypeFilterLevel = TypeFilterLevel.Low;

                ChannelServices.RegisterChannel(new IpcServerChannel(channelProperties, sinkProvider), true);

                RemotingServices.Marshal(
                    new ArgumentMessage
                    {
                        dispacher = Dispatcher,

                        // Delay time is needed to complete startup of second application 
                        // after showing of 1st application window, because of SnippingWindow.
                        handler = (args) => { Thread.Sleep(100);  startUpNext(args); } 
                    }, 
                    "Message");

                initApplication(startupArgType);

                // Saved after initApplication so the tray Open item reuses the first launch's
                // position, even after later launches overwrite DispX and DispY.
                StartDispX = DispX;
                StartDispY = DispY;
                return;
            }

            // Reached by a later instance, or by a first instance started with -auto.
            switch (startupArgType)
            {
                case Types.StartType.Clipboard:
                case Types.StartType.Desktop:
                case Types.StartType.Wideboard:
                    {
                        ChannelServices.RegisterChannel(new IpcClientChannel(), true);

                        var argument =
                            (ArgumentMessage)RemotingServices.Connect(
                                typeof(ArgumentMessage), $"ipc://{ipcName}/Message");

                        // Passes this process's raw arguments to the first instance, which parses
                        // them again in startUpNext.
                        argument.RaisHandler(e.Args);
                    }
                    break;

                // Sends the message to the capture tool's window if one is found; a zero handle
                // means none.
                case Types.StartType.ShutdownTools:
                    int CaptureToolHwnd = SendMessage.FindWindow(Types.AppTypes.CaptureTool);
                    if (CaptureToolHwnd != 0)
                    {
                        SendMessage.Send(CaptureToolHwnd, SendMessage.SEND_MESSAGE);
                    }
                    break;

                case Types.StartType.Auto:
                    GrabAreaWindow ga = new GrabAreaWindow(startupArgType, null);


                    ga.setDesktopImageCommand();
                    System.Windows.Media.Imaging.BitmapSource captureImage = ga.FullScreenCaptureToPensoft();

                    CaptureDialog d = new CaptureDialog(captureImage, startupArgType);
                    d.SendCaptureToPensoft(captureImage);

                    break;

                case Types.StartType.Normal:
                default:
                    // Only a later launch reaches this: with no mode option there is nothing to
                    // forward, so the user is told the app is already running.
                    MessageBox.Show(TeldeNor.Properties.Resources.strRunningApplication);
                    break;
            }

            // This process either never owned the mutex or is ending after an -auto capture.
            // Nulling it stops Application_Exit from releasing it.
            mutex.Close();
            mutex = null;

            this.Shutdown();
        }

        Types.StartType CheckStartupEvent(string[] args)
        {
            // Reset on every parse because the first instance calls this again for each forwarded
            // launch.
            windowID = 0;
            int argCount = args.Count();
            if (argCount <= 0)
                return Types.StartType.Normal;

            Types.StartType stype = Types.StartType.Normal;
            bool bDispX = false; bool bDispY = false;
            for (int i = 0; i < argCount; ++i)
            {
                string value = (string)args.GetValue(i);
                // Two-character switches are uppercased and matched on their second letter after
                // '-' or '/': "-d" or "/D" gives Desktop, "-c" gives Clipboard, and any other
                // letter is ignored. Longer options are matched case-sensitively.
                if (value.Length == 2)
                {
                    value = value.ToUpper();
                    if ((value.IndexOf('-') == 0) || (value.IndexOf('/') == 0))
                    {
                        if (value.IndexOf('D') == 1) //第二レター
                            stype = Types.StartType.Desktop;
                        else if (value.IndexOf('C') == 1)
                            stype = Types.StartType.Clipboard;
                    }
                }
                else
                {
                    if(value.Equals("-ShutdownTools") || value.Equals("/ShutdownTools"))
                    {
                        // Returns at once, so later options are not read and the DispX/DispY reset
                        // below is skipped.
                        return Types.StartType.ShutdownTools;
                    }
                    if (value.Equals("-displayX") || value.Equals("/displayX"))
                    {
                        // Options that take a value consume the next argument; if it is missing,
                        // GetValue throws, and if it is not a number, Parse throws.
                        value = (string)args.GetValue(++i);
                        DispX = double.Parse(value);
                        bDispX = true;
                    }
                    else if (value.Equals("-displayY") || value.Equals("/displayY"))
                    {
                        value = (string)args.GetValue(++i);
                        DispY = double.Parse(value);
                        bDispY = true;
                    }
                    else if (value.Equals("-WB") || value.Equals("/WB"))
                    {
                        stype = Types.StartType.Wideboard;
                        // Also kept in Starttype so the tray Open item can reopen in wide-board
                        // mode.
                        Starttype = stype;
                    }
                    else if (value.Equals("-width") || value.Equals("/width"))
                    {
                        value = (string)args.GetValue(++i);
                        ScreenWidth = int.Parse(value);
                    }
                    else if (value.Equals("-height") || value.Equals("/height"))
                    {
                        value = (string)args.GetValue(++i);
                        ScreenHeight = int.Parse(value);
                    }
                    else if (value.Equals("-windowId") || value.Equals("/windowId"))
                    {
                        value = (string)args.GetValue(++i);
                        windowID = int.Parse(value);
                    }
                    else if(value.Equals("-auto"))
                    {
                        stype = Types.StartType.Auto;
                    }
                }
            }

            // Clears any position left from an earlier parse. Example: "-d -displayX 100" gives
            // Desktop, DispX 100, DispY 0.
            DispX = bDispX ? DispX : 0;
            DispY = bDispY ? DispY : 0;

            return stype;
        }

        void initApplication(Types.StartType type)
        {
            Utility.SetCultureInfo();
            setNotifyIcon();
            window.Show();
            // A Normal or Auto type shows the main window without opening any grab window.
            switch (type)
            {
                case Types.StartType.Desktop:
                case Types.StartType.Clipboard:
                    LaunchGrabAreaWindow(new System.Windows.Point(DispX, DispY), type);
                    break;
                case Types.StartType.Wideboard:
                    window.ShowGrabAreaWindowForWideBoard(new System.Windows.Point(DispX, DispY), windowID);
                    break;
            }

            // The static field ensures at most one linkage window is created.
            if (captoolMsgWindow == null)
            {
                captoolMsgWindow = new LinkageMsgWindow(SendMessage.CAPTOOL_CLASSNAME, SendMessage.CAPTOOL_WINDOWNAME);
            }
        }

        private void LaunchGrabAreaWindow(Point displayPoint, Types.StartType startType)
        {
            window.ShowGrabAreaWindow(displayPoint, windowID, startType);
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Null when this process never kept the mutex (a later instance or an -auto run), so
            // ReleaseMutex is called only by the owner.
            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex.Close();
                mutex.Dispose();
                mutex = null;
            }
        }

        void setNotifyIcon()
        {
            System.Windows.Forms.NotifyIcon notifyIcon = new System.Windows.Forms.NotifyIcon();

            notifyIcon.Text = TeldeNor.Properties.Resources.strApplicationName;

            // The icon is read from NotifyIcon.ico beside the executing assembly, and constructing
            // the Icon throws if that file cannot be loaded.
            string imgPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "NotifyIcon.ico");
            notifyIcon.Icon = new System.Drawing.Icon(imgPath);

            notifyIcon.Visible = true;

            System.Windows.Forms.ContextMenuStrip ctxMenu = new System.Windows.Forms.ContextMenuStrip();
            System.Windows.Forms.ToolStripMenuItem menuOpen = new System.Windows.Forms.ToolStripMenuItem();
            menuOpen.Text = TeldeNor.Properties.Resources.strShowApplication;
            menuOpen.Click += new EventHandler(menuOpen_Click);
            System.Windows.Forms.ToolStripMenuItem menuClose = new System.Windows.Forms.ToolStripMenuItem();
            menuClose.Text = TeldeNor.Properties.Resources.strClose;
            menuClose.Click += new EventHandler(menuClose_Click);

            ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[]{
                menuOpen, menuClose
            });

            notifyIcon.ContextMenuStrip = ctxMenu;
        }

        void menuOpen_Click(object sender, EventArgs e)
        {
            if (window == null)
                window = new MainWindow();

            // Reopening always uses window 0 and the position saved at first startup, not the
            // values from the most recent forwarded launch.
            windowID = 0;
            if (Starttype == Types.StartType.Wideboard && !String.IsNullOrEmpty(Starttype.ToString()))
            {
                Starttype = Types.StartType.Wideboard;
                window.ShowGrabAreaWindowForWideBoard(new Point(StartDispX, StartDispY), windowID);
            }
            else
            {
                Starttype = Types.StartType.Desktop;
                LaunchGrabAreaWindow(new Point(StartDispX, StartDispY), Starttype);
            }
        }

        void menuClose_Click(object sender, EventArgs e)
        {
            // Because of OnExplicitShutdown, this menu item and a forwarded -ShutdownTools are the
            // paths in this code that end a running first instance.
            window.Close();
            this.Shutdown();
        }

        void startUpNext(string[] args)
        {
            // Runs in the first instance for each later launch. It rewrites the shared DispX,
            // DispY and windowID fields before they are read below.
            Types.StartType st = CheckStartupEvent(args);

            switch (st)
            {
                case Types.StartType.Desktop:
                case Types.StartType.Clipboard:
                    {
                        LaunchGrabAreaWindow(new System.Windows.Point(DispX, DispY), st);
                    }
                    break;

                case Types.StartType.Wideboard:
                    window.ShowGrabAreaWindowForWideBoard(new Point(DispX, DispY), windowID);
                    break;

                case Types.StartType.ShutdownTools:
                    window.Close();
                    this.Shutdown();
                    break;
                // Normal and Auto arguments forwarded from a later launch are ignored here.
                default:
                    break;
            }
        }
    }
}
