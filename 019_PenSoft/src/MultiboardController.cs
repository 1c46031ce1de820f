/*
 * Reports where each screen starts and how large the primary screen is. Both take Windows Forms
 * screen bounds and multiply each axis by the factor that Globals.GetCurrentScalingFactorForDPI
 * returns.
 */
using ConfigureTouchPanels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;

namespace PenSoft
{
    public class MultiboardController : TokorotenMultipageController
    {
        public override Point GetLocation (int screenNo, ref List<TokorotenScreen> allScreens)
        {
            Point scaling = Globals.GetCurrentScalingFactorForDPI();
            // Uses the top-left corner of the chosen screen's bounds, so screenNo must be a valid
            // index into allScreens.
            return new Point (allScreens[screenNo].Screen.Bounds.X * scaling.X,
                allScreens[screenNo].Screen.Bounds.Y * scaling.Y);
        }

        public override Size GetTokorotenWorkingArea ()
        {
            Point scaling = Globals.GetCurrentScalingFactorForDPI();
            
            if(Screen.PrimaryScreen != null)
            {
                return new Size (Screen.PrimaryScreen.Bounds.Width * scaling.X,
                    Screen.PrimaryScreen.Bounds.Height * scaling.Y);
            }
            else
            {
                // With no primary screen, an empty zero-by-zero size is returned instead of
                // reading bounds.
                return new Size ();
            }            
        }
    }
}
