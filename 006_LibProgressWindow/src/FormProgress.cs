/*
 * Shows a small borderless, see-through window with a loader image while a caller-supplied handler
 * runs on a background thread, then returns the handler's integer result. WithProgress builds the
 * form, places it relative to a parent or display area and blocks in ShowDialog. The form's Load
 * starts a timer whose first tick makes the form opaque and launches the worker thread. The worker
 * stores the result through SetResult and marshals CloseDialog back to the UI thread, which ends
 * ShowDialog so WithProgress can read GetResult. The handler-less constructors build a topmost
 * window that a message filter closes on message 32768.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using LibProgressWindow.Win32;

namespace LibProgressWindow
{
    public class FormProgress : Form
    {
        /// <summary>
        /// Worker thread started by timer_Tick; it is a background thread, so it does not keep the
        /// process alive on exit.
        /// </summary>
        private Thread m_thread;
        /// <summary>
        /// Written by the worker thread and read by WithProgress only after ShowDialog returns;
        /// stays 0 if the handler throws or is null.
        /// </summary>
        private int m_nResult;
        private RequestedHandler m_funcRequestedHandler;
        private object m_requestHandlerParameter;
        /// <summary>
        /// Number of equal-width columns that each get one loader image in FormProgress_Load; 0
        /// leaves only the designer's image.
        /// </summary>
        private int noOfScreens;

        private delegate Boolean CloseDelegate();
        private IWin32Window m_parent = null;
        public delegate Int32 RequestedHandler(object parameter);
        /// <summary>
        /// Despite the name, timer_Tick sets the loader image's Visible to this value, so the
        /// default true shows it.
        /// </summary>
        private bool hideProgressBar = true;
        /// <summary>
        /// Standalone variant with no handler: it hides the mouse cursor and relies on the message
        /// filter or an outside Close to end.
        /// </summary>
        public FormProgress(int centerx, int centery)
        {
            InitializeComponent();
            this.SetStyle(ControlStyles.Selectable, false);
            Cursor.Hide();
            Application.AddMessageFilter(new MyMessageFilter(this));
            if (centerx > 0 && centery > 0)
            {
                this.StartPosition = FormStartPosition.Manual;
                // Centers on the given point, e.g. centerx 960 with Width 151 gives Left 960 - 75
                // = 885; either coordinate at 0 or below falls back to screen centering.
                this.Location = new Point(centerx - this.Width / 2, centery - this.Height / 2);
            }
            else
            {
                this.StartPosition = FormStartPosition.CenterScreen;
            }

            this.TopMost = true;
        }

        public int NoOfScreens { get { return noOfScreens; } set { noOfScreens = value; } }
        public int ScreenWidth { set { this.Width = value; } }
        public int ScreenHeight { set { this.Height = value; } }
        /// <summary>
        /// Sizes the form to span several screens; FormProgress_Load then lays out one loader per
        /// screen column.
        /// </summary>
        public FormProgress(int noOfscreens, int screenWidth, int screenHeight)
        {
            InitializeComponent();
            this.noOfScreens = noOfscreens;
            this.Width = screenWidth;
            this.Height = screenHeight;
            Application.AddMessageFilter(new MyMessageFilter(this));
            this.TopMost = true;
        }

        /// <summary>
        /// Chains to one 200x200 screen, so Load centers a single loader within that area.
        /// </summary>
        public FormProgress(bool isStartCenterScreen = false) : this(1, 200, 200)
        {
            if (isStartCenterScreen)
            {
                this.StartPosition = FormStartPosition.CenterScreen;
            }
        }

        /// <summary>
        /// Handler-driven variant used by WithProgress; unlike the standalone constructors it adds
        /// no message filter and does not set TopMost.
        /// </summary>
        public FormProgress(IWin32Window parent, RequestedHandler handler, object handlerParameter)
        {
            InitializeComponent();
            this.SetStyle(ControlStyles.Selectable, false);
            m_parent = parent;
            m_funcRequestedHandler = handler;
            m_requestHandlerParameter = handlerParameter;
        }

        public FormProgress(IWin32Window parent, RequestedHandler handler, object handlerParameter, bool hideProgress = true) : this(parent, handler, handlerParameter)
        {
            hideProgressBar = hideProgress;
        }

        public static int WithProgress(IWin32Window parent, RequestedHandler handler, Object handlerParameter, bool hideProgressBar = true)
        {
            return WithProgress(parent, Rectangle.Empty, handler, handlerParameter, 0, hideProgressBar);
        }

        /// <summary>
        /// With a non-empty displayArea and noOfScreens 0, Left is Width + (Left - form width) / 2,
        /// e.g. Width 1920, Left 0, form width 151 gives 1920 + (-75) = 1845, since integer
        /// division truncates toward zero.
        /// </summary>
        public static int WithProgress(IWin32Window parent, Rectangle displayArea, RequestedHandler handler, Object handlerParameter, int noOfScreens = 0, bool hideProgressbar = true)
        {
            int nResult = 0;

            using (FormProgress progress = new FormProgress(parent, handler, handlerParameter, hideProgressbar))
            {
                progress.Visible = false;
                if (parent != null)
                {
                    if (!displayArea.IsEmpty)
                    {
                        if (noOfScreens == 0)
                        {
                            progress.StartPosition = FormStartPosition.Manual;
                            progress.Left = displayArea.Width + (displayArea.Left - progress.Width) / 2;
                            progress.Top = (displayArea.Top - progress.Height) / 2;
                        }
                        else
                        {
                            progress.NoOfScreens = noOfScreens;
                            progress.ScreenWidth = displayArea.Width;
                            progress.ScreenHeight = displayArea.Height;
                        }
                    }
                    else
                    {
                        progress.StartPosition = FormStartPosition.CenterParent;
                    }

                    // Blocks until the worker invokes CloseDialog, which is what lets GetResult
                    // below see the handler's value.
                    progress.ShowDialog(parent);
                    // erase area left behind by form (IE: when form below specified a display area -1919, 50. This ensures that area gets cleared)
                    User32.RECT rc;
                    rc.left = progress.Location.X;
                    rc.right = progress.Location.X + progress.Width;
                    rc.top = progress.Location.Y;
                    rc.bottom = progress.Location.Y + progress.Height;
                    // The rectangle is built from the form's location and size; the false argument
                    // marks it for repaint without erasing the background first.
                    User32.InvalidateRect(parent.Handle, out rc, false);
                }
                else
                {
                    progress.StartPosition = FormStartPosition.CenterScreen;
                    progress.ShowDialog();
                }

                nResult = progress.GetResult();
            }

            return nResult;
        }

        /// <summary>
        /// Thread entry point receiving the form itself; it runs the handler off the UI thread, so
        /// UI access goes through Invoke.
        /// </summary>
        static void ExecuteHandler(Object parameter)
        {
            FormProgress self = (FormProgress)parameter;

            try
            {
                RequestedHandler funcHandler = self.GetHandler();
                
                if (funcHandler != null)
                {
                    int ret = funcHandler.Invoke(self.GetHanlderParameter());
                    self.SetResult(ret);
                }

                Thread.Sleep(125); /** too fast close can occur flickering at parent form. */

                // ensure the form has a handle before calling close. There's still a race condition between IsHandleCreated and Invoke, but this should
                // hopefully lessen it as much as possible.
                if (self.IsHandleCreated)
                {
                    // Invoke is required because Close must run on the thread that owns the form's
                    // handle.
                    self.Invoke(new CloseDelegate(self.CloseDialog));
                }
            }
            catch (Exception)
            {
                // in case of error, lets close dialog.
                if (self.IsHandleCreated)
                {
                    // Closing on failure keeps ShowDialog in WithProgress from blocking forever;
                    // the result keeps its earlier value.
                    self.Invoke(new CloseDelegate(self.CloseDialog));
                }
            }
        }

        #region Delegate Interface
        public Int32 GetResult()
        {
            return m_nResult;
        }

        public void SetResult(Int32 nResult)
        {
            m_nResult = nResult;
        }

        public RequestedHandler GetHandler()
        {
            return m_funcRequestedHandler;
        }

        public Object GetHanlderParameter()
        {
            return m_requestHandlerParameter;
        }
        #endregion


        /// <summary>
        /// The form starts at opacity 0.001, so making it Visible here still shows nothing until
        /// timer_Tick raises opacity.
        /// </summary>
        private void FormProgress_Load(object sender, EventArgs e)
        {
            this.Visible = true;
            timer.Interval = 250;
            timer.Enabled = true;
            if (noOfScreens >= 1)
            {
                List<Point> pointlist = new List<Point>();
                // Splits the width evenly, e.g. Width 3840 and 2 screens give 1920 per column;
                // with a 128x128 image and Height 1080 the first loader sits at (896, 476) and the
                // next at (2816, 476).
                int addwidth = this.Width / noOfScreens;
                pictureBoxLoader.Location = new Point((addwidth - pictureBoxLoader.Width) / 2, (this.Height - pictureBoxLoader.Height) / 2);
                pictureBoxLoader.Visible = true;
                pointlist.Add(new Point(pictureBoxLoader.Location.X + addwidth, (this.Height - pictureBoxLoader.Height) / 2));
                for (int screenEach = 1; screenEach < noOfScreens; screenEach++)
                {
                    // Each extra loader loads the same embedded image resource the designer uses
                    // for pictureBoxLoader.
                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormProgress));
                    PictureBox pictureBoxLoader0 = new PictureBox();

                    pictureBoxLoader0.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxLoader.Image")));
                    pictureBoxLoader0.Size = new System.Drawing.Size(128, 128);
                    pictureBoxLoader0.TabIndex = 0;

                    pictureBoxLoader0.Location = new Point(pointlist[screenEach - 1].X, pointlist[screenEach - 1].Y);
                    pictureBoxLoader0.Visible = true;
                    pointlist.Add(new Point(pictureBoxLoader0.Location.X + addwidth, (this.Height - pictureBoxLoader0.Height) / 2));
                    this.Controls.Add(pictureBoxLoader0);
                }
            }
        }
        public bool CloseDialog()
        {
            Close();
            return true;
        }
        /// <summary>
        /// Disabling the timer first makes this a one-shot, so only one worker thread is ever
        /// started per form.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            timer.Enabled = false;
            pictureBoxLoader.Visible = hideProgressBar;
            this.Opacity = 1;
            if (m_funcRequestedHandler != null)
            {
                m_thread = new Thread(ExecuteHandler);
                m_thread.IsBackground = true;
                m_thread.Start(this);
            }
        }

        public class MyMessageFilter : IMessageFilter
        {
            private FormProgress m_formEventReceiver;

            public MyMessageFilter(FormProgress formEventReceiver)
            {
                m_formEventReceiver = formEventReceiver;
            }

            public bool PreFilterMessage(ref Message m)
            {
                // Any message with this number reaching the application's message loop closes the
                // form; returning false still lets the message be dispatched normally.
                if (m.Msg == 32768)
                {
                    m_formEventReceiver.Close();
                }

                return false;
            }
        }
        /// <summary>
        /// Runs the handler synchronously on the caller's thread with no window; if the handler
        /// throws, it calls LibProgressWindow.HideProgressWindow(true) and returns 0.
        /// </summary>
        public static int ExecuteHandler(RequestedHandler handler, Object handlerParameter)
        {
            int withresult=0;
            try
            {
                if (handler != null)
                {
                    withresult=handler(handlerParameter);
                }
            }
            catch (Exception)
            {
                LibProgressWindow.HideProgressWindow(true);
            }
            return withresult;
        }
        #region Windows Forms Code
        private System.ComponentModel.IContainer components = null;
        private PictureBox pictureBoxLoader;
        private System.Windows.Forms.Timer timer;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Background and TransparencyKey are both DeepPink, so the form's surface is see-through
        /// and only the loader image appears; starting opacity is 0.001.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormProgress));
            this.pictureBoxLoader = new System.Windows.Forms.PictureBox();
            this.timer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLoader)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxLoader
            // 
            this.pictureBoxLoader.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxLoader.ErrorImage = null;
            this.pictureBoxLoader.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxLoader.Image")));
            this.pictureBoxLoader.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pictureBoxLoader.InitialImage = null;
            this.pictureBoxLoader.Location = new System.Drawing.Point(12, 12);
            this.pictureBoxLoader.Name = "pictureBoxLoader";
            this.pictureBoxLoader.Size = new System.Drawing.Size(128, 128);
            this.pictureBoxLoader.TabIndex = 2;
            this.pictureBoxLoader.TabStop = false;
            this.pictureBoxLoader.Visible = false;
            // 
            // timer
            // 
            this.timer.Interval = 500;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // FormProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DeepPink;
            this.ClientSize = new System.Drawing.Size(151, 153);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBoxLoader);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProgress";
            this.Opacity = 0.001D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TransparencyKey = System.Drawing.Color.DeepPink;
            this.Load += new System.EventHandler(this.FormProgress_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLoader)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
