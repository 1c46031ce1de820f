/*
 * A user control on the main window's canvas that shows an image and passes pen input on it to the
 * main window's square-menu lookup. When loaded, it sizes its grid from the square menu retrieved
 * for MOUSE_ID and the IconSize setting. It then places itself either at the point given to the
 * constructor or, when that point is (0,0), at an offset from the bottom of UICanvas scaled by the
 * current scaling factor. Stylus down, move and up each call RetrieveSquareMenu with the stylus
 * id, a point derived from the control's canvas position, and the matching event type. Mouse and
 * stylus down also show the note manager and, under the classic menu style, the classic menu, but
 * only while the relevant pen mode flags on the parent window are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using PenSoft;
using Sharp.RenbeTix.ElnoVo.Note;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for DefaultIndicator.xaml
    /// </summary>
    public partial class DefaultIndicator : UserControl
    {
        /// <summary>
        /// Supplies the square menus, UICanvas, note manager and mode flags; the load and stylus
        /// handlers dereference it without a null check.
        /// </summary>
        MainWindow parentWindow;

        SHCanvas drawingCanvas;

        /// <summary>
        /// Position asked for by the creator; the Loaded handler treats exactly (0,0) as "no
        /// position" and replaces it with a default.
        /// </summary>
        Point indicatorPosition;

        public bool IsDisplayed = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public DefaultIndicator(SHCanvas drawingCanvas, Point position, MainWindow parentWindow)
        {
            this.parentWindow = parentWindow;
            this.drawingCanvas = drawingCanvas;

            InitializeComponent();
            // Placement waits for Loaded because the default position depends on
            // UICanvas.ActualHeight, which has no value until layout has run.
            this.Loaded += DefaultIndicator_Loaded;
            indicatorPosition = position;
        }

        /// <summary>
        /// Event when indicator is loaded
        /// </summary>
        void DefaultIndicator_Loaded(object sender, RoutedEventArgs e)
        {
            Squaremenu t = parentWindow.RetrieveSquareMenu(((App)Application.Current).MOUSE_ID);
            if (t != null)
            {
                // Picks the first button assignment whose control is a PenSubmenuControl; if there
                // is none, FirstOrDefault yields a pair with key 0 and a null value.
                KeyValuePair<int, ISMSubmenuControl> penMenu = t.squareMenuControl.SquareMenuButtonAssignmentList.Where(p => p.Value as PenSubmenuControl != null).FirstOrDefault();

                t.squareMenuControl.SquareMenuLocation.X = 00;
                t.squareMenuControl.SquareMenuLocation.Y = 00;

                //Set default indicator size based on the size of the square menu
                if (App.DefaultSettings.PensoftAppSettings.IconSize == "Large")
                {
                    // Any IconSize other than the exact, case-sensitive string "Large" gets the
                    // small indicator size.
                    Indicatorgrid.Height = Indicatorgrid.Width = t.squareMenuControl.indicatorlargeSize;
                }else
                {
                    Indicatorgrid.Height = Indicatorgrid.Width  = t.squareMenuControl.indicatorSmallSize;
                }
            }

            if (indicatorPosition == new Point(0, 0))
            {
                if (App.DefaultSettings.PensoftAppSettings.IconSize == "Large")
                {
                    // Top is measured up from the bottom of UICanvas, and both offsets use the X
                    // component of the scaling factor; for example, with a factor of 1.5 and a
                    // canvas height of 1000, top is 1000 - 735 = 265 and left is 105.
                    Canvas.SetTop(this, parentWindow.UICanvas.ActualHeight - (490 * Globals.GetCurrentScalingFactor().X));
                    Canvas.SetLeft(this, 70 * Globals.GetCurrentScalingFactor().X);
                }
                else
                {
                    Canvas.SetTop(this, parentWindow.UICanvas.ActualHeight - (482 * Globals.GetCurrentScalingFactor().X));
                    Canvas.SetLeft(this, 75 * Globals.GetCurrentScalingFactor().X);
                }                    
            }
            else
            {
                // A supplied position is used unchanged, with no scaling applied.
                Canvas.SetTop(this, indicatorPosition.Y);
                Canvas.SetLeft(this, indicatorPosition.X);
            }
            
        }


        public void ShowRealSquarMenu(int deviceID)
        {
        }

        public void ChangeIndicatorImage(BitmapImage indicatorBitMap)
        {
            ImgCenter.Source = indicatorBitMap;
        }

        #region EventHandler For MouseDown
        /// <summary>
        /// Mouse presses act only in BigPad2 pen mode, and this handler reads the menu style
        /// through getMenuStyle(true), whereas the stylus handler reads the MenuStyle property.
        /// </summary>
        private void Indicatorgrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (parentWindow != null && parentWindow.IsBigPad2PenOn == true)
            {
                parentWindow.PSNoteManager.ShowNoteManager();
                if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                {
                    parentWindow.PSClassicMenuControl.ShowClassicMenu(true);
                }
            }
        }
        #endregion EventHandler For MouseDown

        #region EventHandler For StylusDown
        private void Indicatorgrid_PreviewStylusDown(object sender, System.Windows.Input.StylusDownEventArgs e)
        {
            // The point passed is the control's canvas position shifted up and left by half its
            // rendered size; for example, at left 100 and top 200 with a 60×60 size it is (70,
            // 170). The lookup runs whatever the pen mode.
            Squaremenu t = parentWindow.RetrieveSquareMenu(e.StylusDevice.Id, new Point(Canvas.GetLeft(this) - ActualWidth/2, Canvas.GetTop(this) - ActualHeight/2), DeviceType.Stylus, MainWindow.EventType.StylusDown);

            // Unlike the mouse handler, a stylus press also acts in digitizer mode or BigPad1 pen
            // mode.
            if (parentWindow != null && (parentWindow.IsBigPad2PenOn == true
                || ((App)Application.Current).isDigitizerMode == true || parentWindow.IsBigPad1PenOn == true))
            {
                if (t != null && t.squareMenuControl != null)
                {
                    // ZoomIn(0) runs only when the lookup returned a menu that has a control.
                    t.squareMenuControl.ZoomIn(0);
                }
                parentWindow.PSNoteManager.ShowNoteManager();
                if (App.DefaultSettings.PensoftAppSettings.MenuStyle == MenuStyle.ClassicMenu)
                {
                    parentWindow.PSClassicMenuControl.ShowClassicMenu(true);
                }
            }
            // Marks the press handled even when no mode matched, so routing of this stylus-down
            // event stops here.
            e.Handled = true;
        }
        #endregion EventHandler For StylusDown

        #region EventHandler For StylusMove
        /// <summary>
        /// Event for while indicator stylus device is moving 
        /// </summary>
        /// <param name="sender">Represents that it is called from parent component</param>
        /// <param name="e">Action for stylus move</param>
        private void Indicatorgrid_PreviewStylusMove(object sender, System.Windows.Input.StylusEventArgs e)
        {
            Squaremenu t = parentWindow.RetrieveSquareMenu(e.StylusDevice.Id, new Point(Canvas.GetLeft(this) - ActualWidth/2, Canvas.GetTop(this) - ActualHeight/2), DeviceType.Stylus, MainWindow.EventType.StylusMove);
            //To add crossbar image on center of square menu when indicator is moved
            if (t != null && t.squareMenuControl != null)
            {
                // Every move event sets the IsMoveOnIndicator mode for the device id of the
                // returned menu's control.
                parentWindow.SetOperationalMode(SquareMenuMode.IsMoveOnIndicator, t.squareMenuControl.DeviceId);
            }
        }
        #endregion EventHandler For StylusMove

        #region EventHandler For StylusUp
        /// <summary>
        /// Event for after indicator stylus device is up
        /// </summary>
        /// <param name="sender">Represents that it is called from parent component</param>
        /// <param name="e">Stylus up action</param>
        private void Indicatorgrid_PreviewStylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            // Only notifies the main window of the lift; the returned menu is not used.
            parentWindow.RetrieveSquareMenu(e.StylusDevice.Id, new Point(Canvas.GetLeft(this) - ActualWidth / 2, Canvas.GetTop(this) - ActualHeight / 2), DeviceType.Stylus, MainWindow.EventType.StylusUp);
        }
        #endregion EventHandler For StylusUp

        #region EventHandler for TouchDown
        private void Indicatorgrid_PreviewTouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            var touchDevice = e.TouchDevice;
        }
        #endregion EventHandler for TouchDown

    }
}
