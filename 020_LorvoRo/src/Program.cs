/*
 * Reads the command line into one of three layouts (a centre point, a screen count with a size, or
 * a start-position flag) and opens a LibProgressWindow.FormProgress through the constructor that
 * matches that layout.
 */
using System;
using System.Windows.Forms;

namespace LorvoRo {
    static class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() {
            int iCenterX = -1;
            int iCenterY = -1;
            int iNoOfScreens = -1;
            int iWidth = -1;
            int iHeight = -1;
            bool bDefaultPos = false;
            // Index 0 holds the program path, so each flag and value pair adds two to the length.
            string[] args = Environment.GetCommandLineArgs();

            if (args.Length == 5) {
                if (args[1].ToLower() == "/centerx" && args[3].ToLower() == "/centery") {
                    // For example, "/CenterX 400 /centery 300" gives a length of 5 and the centre
                    // (400, 300). The flags are matched without regard to case, and a value that
                    // is not a number throws here before any window opens.
                    iCenterX = int.Parse(args[2]);
                    iCenterY = int.Parse(args[4]);
                }
            }
            else if (args.Length == 7) {
                if (args[1].ToLower() == "/noofscreens" && args[3].ToLower() == "/screenwidth" && args[5].ToLower() == "/screenheight") {
                    iNoOfScreens = int.Parse(args[2]);
                    iWidth = int.Parse(args[4]);
                    iHeight = int.Parse(args[6]);
                }
            }
            else if (3 == args.Length && args[1].ToLower() == "/startposition") {
                bDefaultPos = bool.Parse(args[2]);
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // This chooses on the count alone, so the form still opens with -1 values if the flag
            // names did not match. Any other count leaves Main without a window.
            switch (args.Length) {
                case 3:
                    Application.Run(new LibProgressWindow.FormProgress(bDefaultPos));
                    break;
                case 5:
                    Application.Run(new LibProgressWindow.FormProgress(iCenterX, iCenterY));
                    break;
                case 7:
                    Application.Run(new LibProgressWindow.FormProgress(iNoOfScreens, iWidth, iHeight));
                    break;
            }
        }
    }
}
