using System;
using System.Drawing;
using System.Windows.Forms;

namespace DisplaySelector
{
    /// <summary>
    /// The screen the full-screen board is to open on.
    /// </summary>
    public class ScreenCaptureInfo
    {
        /// <summary>
        /// Bounds of the chosen screen; empty when none was chosen.
        /// </summary>
        public Rectangle SelectedScreenSize { get; set; }
    }

    /// <summary>
    /// Asks which screen the board opens on: each screen shows a button naming it, and the one
    /// pressed is taken. With a single screen it is taken without asking.
    /// </summary>
    public class ScreenCaptureViewModel : IDisposable
    {
        public ScreenCaptureInfo ScreenCaptureInfo { get; private set; }

        public ScreenCaptureViewModel()
        {
            ScreenCaptureInfo = new ScreenCaptureInfo();
        }

        public void ChooseScreen()
        {
            Screen[] screens = Screen.AllScreens;
            if (screens.Length == 1)
            {
                ScreenCaptureInfo.SelectedScreenSize = screens[0].Bounds;
                return;
            }

            ScreenCaptureInfo.SelectedScreenSize = Rectangle.Empty;
            var forms = new Form[screens.Length];
            for (int i = 0; i < screens.Length; i++)
            {
                Screen screen = screens[i];
                var form = new Form
                {
                    FormBorderStyle = FormBorderStyle.FixedToolWindow,
                    StartPosition = FormStartPosition.Manual,
                    Size = new Size(320, 140),
                    TopMost = true,
                    Text = "Pen Software",
                };
                form.Location = new Point(screen.Bounds.X + (screen.Bounds.Width - form.Width) / 2, screen.Bounds.Y + (screen.Bounds.Height - form.Height) / 2);
                var button = new Button { Dock = DockStyle.Fill, Text = string.Format("{0} ({1} x {2})", i + 1, screen.Bounds.Width, screen.Bounds.Height) };
                button.Click += (sender, e) =>
                {
                    ScreenCaptureInfo.SelectedScreenSize = screen.Bounds;
                    foreach (Form other in forms)
                        other.Close();
                };
                form.Controls.Add(button);
                // Closing any one of them without a choice ends the choice for all.
                form.FormClosed += (sender, e) =>
                {
                    foreach (Form other in forms)
                    {
                        if (other != null && !other.IsDisposed && other.Visible)
                            other.Close();
                    }
                };
                forms[i] = form;
            }
            for (int i = 1; i < forms.Length; i++)
                forms[i].Show();
            forms[0].ShowDialog();
        }

        public void Dispose()
        {
        }
    }
}
