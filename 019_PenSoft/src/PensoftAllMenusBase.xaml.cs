/*
 * Places a menu control on a canvas, fades it in or out with storyboards taken from resources, and
 * after the fade-in moves it back inside the window's usable area. LoadSubmenu stores the
 * requested location, drops any running Canvas.Top/Left animations, sets the position, and starts
 * "SubmenuFadein". When that storyboard completes, context menus are first centred on the sender
 * and kept clear of the classic menu bar, and then CheckBoundsSubmenu runs. CheckBoundsSubmenu
 * compares the control's scaled size and Canvas position with the content area, which excludes the
 * note manager and, in classic style, the bar. It queues corrections on the shared stBoundAnim
 * storyboard and writes them back as local Canvas values when that storyboard completes.
 * IsAnimationComplete and stBoundAnim carry state between calls, so a pending correction is
 * stopped and cleared before a new one is built.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Drawing.Printing;
using Microsoft.Win32;

namespace PenSoft
{
    /// <summary>
    /// PensoftAllMenusBase class is used to set load and Unload functionality for all menu
    /// </summary>
    public class PensoftAllMenusBase : UserControl
    {
        /// <summary>
        /// This member is used to hold the menu loading location in screen
        /// </summary>
        public Point submenuLocation = new Point(0.0, 0.0);
        /// <summary>
        /// Set to false when a bounds storyboard is started and to true in its completion handler;
        /// CheckBoundsSubmenu stops and clears stBoundAnim only while this is false and children
        /// remain.
        /// </summary>
        public bool IsAnimationComplete;
        /// <summary>
        /// Default sender size used by LoadSubmenu when the caller passes no reference width or
        /// height; both constants are 85, so either can serve as either default.
        /// </summary>
        public const double kSenderheight = 85.0;
        public const double kSenderwidth = 85.0;
        /// <summary>
        /// This member is used to animate the menu bounds
        /// </summary>
        public Storyboard stBoundAnim = new Storyboard();

        /// <summary>
        /// This method is used for menu unloading functionality
        /// </summary>
        public virtual void UnloadSubmenu()
        {
            // The element is collapsed at once and the fade-out storyboard is then started on it;
            // FindResource throws if no "SubmenuFadeout" resource can be found up the tree.
            PensoftAllMenusBase elmnt = this;
            // FindResource retrieves the specified storyboard
            Storyboard stFinishEntering = (Storyboard)elmnt.FindResource("SubmenuFadeout");
            // The storyboard comes from resources and has no target of its own, so it must be
            // bound to this instance before Begin.
            Storyboard.SetTarget(stFinishEntering, elmnt);
            elmnt.Visibility = Visibility.Collapsed;
            stFinishEntering.Begin();
        }

        /// <summary>
        /// this method is used for menu loading functionality.
        /// </summary>
        public virtual void LoadSubmenu(Point location, double refWidth = kSenderheight, double refHeight = kSenderwidth)
        {
            // Stored in a field because the fade-in completion handler and CheckBoundsSubmenu read
            // submenuLocation later, not this parameter.
            submenuLocation = location;
            var elmnt = this;
            // Passing null removes any animation still applied to Canvas.Top/Left, such as a held
            // bounds correction; an animated value would otherwise hide the SetTop/SetLeft values
            // below.
            elmnt.BeginAnimation(Canvas.TopProperty, null);
            elmnt.BeginAnimation(Canvas.LeftProperty, null);
            Canvas.SetTop(elmnt, location.Y);
            Canvas.SetLeft(elmnt, location.X);

            // Made visible before the fade-in, because a collapsed element reports zero
            // ActualWidth/ActualHeight, and the completion code sizes the menu from those values.
            elmnt.Visibility = Visibility.Visible;
            // FindResource retrieves the specified storyboard
            Storyboard stLoad = (Storyboard)elmnt.FindResource("SubmenuFadein");
            Storyboard.SetTarget(stLoad, elmnt);
            // Declared as null first so that the lambda can refer to itself and unsubscribe. A
            // resource storyboard can be reused by later calls, so a lingering handler would rerun
            // with old refWidth/refHeight values.
            EventHandler action_Comleted = null;
            action_Comleted = (sendera, ea) =>
            {
                stLoad.Completed -= action_Comleted;
                // The sender of Completed is the storyboard's Clock; its Timeline is the
                // storyboard, and GetTarget returns the element set just above.
                if ((sendera is Clock) && ((Clock)sendera).Timeline != null)
                {
                    var elmnt1 = (PensoftAllMenusBase)Storyboard.GetTarget(((Clock)sendera).Timeline);
                    if (elmnt1 != null)
                    {
                        // Only context menus are re-centred horizontally on the sender: left =
                        // location.X − refWidth/2 − scaledWidth/2. For example, X 400, refWidth
                        // 85, ActualWidth 100 at factor 2 gives 400 − 42.5 − 100 = 257.5.
                        if (elmnt1 is ContextMenuControl)
                        {
                            var width = elmnt1.ActualWidth * Globals.GetCurrentScalingFactor().X;
                            double leftpos = (elmnt1.submenuLocation.X - (refWidth / 2)) - (width / 2);
                            // In classic style, the left position is clamped so that the context
                            // menu does not overlap the classic menu bar on whichever side that
                            // bar is aligned.
                            if ((MenuStyle)App.DefaultSettings.PensoftAppSettings.MenuStyle == MenuStyle.ClassicMenu)
                            {
                                var window = (MainWindow)Window.GetWindow(elmnt1);
                                if (window != null)
                                {
                                    if (window.PSClassicMenuControl.HorizontalAlignment == HorizontalAlignment.Left)
                                    {
                                        // Left-aligned bar: a position within the scaled bar width
                                        // plus 10 snaps to the bar's edge. With a bar width of 60
                                        // at factor 1, leftpos 65 is below 70 and becomes 60.
                                        if (leftpos < (window.PSClassicMenuControl.ActualWidth * Globals.GetCurrentScalingFactor().X) + 10)
                                        {
                                            leftpos = window.PSClassicMenuControl.ActualWidth * Globals.GetCurrentScalingFactor().X;
                                        }
                                    }

                                    if (window.PSClassicMenuControl.HorizontalAlignment == HorizontalAlignment.Right)
                                    {
                                        // Right-aligned bar: if the menu's right edge would pass
                                        // the bar, the menu is pushed left to touch it. With
                                        // window 1000, menu 200 and bar 60, leftpos 800 exceeds
                                        // 740 and becomes 740.
                                        if (leftpos > (window.ActualWidth - width) - (window.PSClassicMenuControl.ActualWidth * Globals.GetCurrentScalingFactor().X))
                                        {
                                            leftpos = (window.ActualWidth - window.PSClassicMenuControl.ActualWidth * Globals.GetCurrentScalingFactor().X) - width;
                                        }
                                    }
                                }
                            }
                            Canvas.SetLeft(elmnt1, leftpos);
                        }

                        // Runs after the context-menu Left is set, so the bounds check measures
                        // the adjusted position.
                        CheckBoundsSubmenu(new Size(refWidth, refHeight));
                    }
                }
            };
            // Subscribed before Begin so that the completion event cannot be missed.
            stLoad.Completed += action_Comleted;
            stLoad.Begin();
        }

        /// <summary>
        /// This method is used to menu bounds animation
        /// </summary>
        public void CheckBoundsSubmenu(Size referenceSize, bool referenceSizeStatus = false, bool isNotFromSubmenu = false)
        {
            // referenceSize is the sender's unscaled size. referenceSizeStatus and
            // isNotFromSubmenu skip the classic-style narrowing of the canvas width, and
            // referenceSizeStatus also selects other horizontal targets further down.
            var currentScalingFactor = Globals.GetCurrentScalingFactor();
            var chkElmnt = this;
            if (chkElmnt != null)
            {
                try
                {
                    // A correction that is still pending is stopped and emptied so that a new run
                    // does not add animations on top of the old ones.
                    if (!chkElmnt.IsAnimationComplete && chkElmnt.stBoundAnim.Children.Count != 0)
                    {
                        chkElmnt.stBoundAnim.Stop();
                        chkElmnt.stBoundAnim.Children.Clear();
                    }

                    // Nothing is checked or published while the control is not hosted in a window.
                    var MyApplication = (MainWindow)Window.GetWindow(chkElmnt);
                    if (MyApplication == null)
                    {
                        return;
                    }
                    // The menu size is scaled by the current factor. The usable height is the
                    // content height minus the note manager height, both converted to whole
                    // numbers.
                    var menuheight = chkElmnt.ActualHeight * Globals.GetCurrentScalingFactor().Y;
                    var menuwidth = chkElmnt.ActualWidth * Globals.GetCurrentScalingFactor().X;
                    var canvasheight = Convert.ToInt32(((UIElement)MyApplication.Content).RenderSize.Height) - Convert.ToInt32(MyApplication.PSNoteManager.GetNoteMangerHeight());
                    var canvaswidth = Convert.ToInt32(((UIElement)MyApplication.Content).RenderSize.Width);
                    // With the sheet list open, the note manager height is divided by the Y factor
                    // first. For content 900, note manager 200 and Y 2, the height becomes 800
                    // instead of 700.
                    if (MyApplication.PSNoteManager.PageThumbnailsControl.IsSheetListOpen)
                    {
                        canvasheight = Convert.ToInt32(((UIElement)MyApplication.Content).RenderSize.Height) - Convert.ToInt32(MyApplication.PSNoteManager.GetNoteMangerHeight() / Globals.GetCurrentScalingFactor().Y);
                    }
                    // Classic style narrows the width for ordinary submenus. With a right-aligned
                    // bar it becomes content − (scaled bar − 20); for 1200 and a bar of 60 at
                    // factor 1 that is 1160, and 60 more is removed when the factor is below 1.
                    // With a left-aligned bar it becomes the left-of-sender position.
                    if ((MenuStyle)App.DefaultSettings.PensoftAppSettings.MenuStyle == MenuStyle.ClassicMenu &&
                        !(chkElmnt is ShapeSubmenuControl) && !(chkElmnt is ContextMenuControl) && !(chkElmnt is SheetPropertySubmenuControl) && !referenceSizeStatus && !isNotFromSubmenu)
                    {
                        if (MyApplication.PSClassicMenuControl.HorizontalAlignment == HorizontalAlignment.Right)
                        {
                            canvaswidth = Convert.ToInt32(((UIElement)MyApplication.Content).RenderSize.Width - ((MyApplication.PSClassicMenuControl.ActualWidth * Globals.GetCurrentScalingFactor().X) - 20));
					        canvaswidth = 1.0 > Globals.GetCurrentScalingFactor().X ? canvaswidth - 60 : canvaswidth;
                        }
                        else
                        {
                            canvaswidth = Convert.ToInt32(CalculateWidth(chkElmnt.submenuLocation.X - menuwidth - (10 + referenceSize.Width * Globals.GetCurrentScalingFactor().X)));
                        }
                    }
                    // The completion handler removes itself, copies each animation's To value into
                    // Canvas.Top or Canvas.Left so that the position persists, clears the
                    // children, marks completion, and forces full opacity.
                    EventHandler animCompleted = null;
                    animCompleted = (sendera, ea) =>
                    {
                        chkElmnt.stBoundAnim.Completed -= animCompleted;
                        if ((sendera is Clock) && ((Clock)sendera).Timeline != null)
                        {
                            var elmnt = (PensoftAllMenusBase)Storyboard.GetTarget(((Clock)sendera).Timeline);
                            if (elmnt != null)
                            {
                                if (elmnt.stBoundAnim != null)
                                {
                                    foreach (var a in elmnt.stBoundAnim.Children.OfType<DoubleAnimation>())
                                    {
                                        var to = (double)a.To;
                                        // The name of the animated attached property, lowercased,
                                        // selects the Canvas setter. Only Top and Left are ever
                                        // animated by this method.
                                        switch (Storyboard.GetTargetProperty(a).PathParameters[0].ToString().ToLower())
                                        {
                                            case "top":
                                                Canvas.SetTop(elmnt, to);
                                                break;
                                            case "bottom":
                                                Canvas.SetTop(elmnt, to);
                                                break;
                                            case "left":
                                                Canvas.SetLeft(elmnt, to);
                                                break;
                                            case "right":
                                                Canvas.SetLeft(elmnt, to);
                                                break;
                                        }
                                    }
                                    elmnt.stBoundAnim.Children.Clear();
                                    elmnt.IsAnimationComplete = true;
                                }
                                // Clearing the opacity animation lets the local value 1.0 take
                                // effect, so the menu ends fully opaque whatever the fade-in left
                                // behind.
                                elmnt.BeginAnimation(UIElement.OpacityProperty, null);
                                elmnt.Opacity = 1.0;
                            }
                        }
                    };
                    chkElmnt.stBoundAnim.Completed += animCompleted;
                    // Every correction has zero duration and a 0.5 s BeginTime, so the menu jumps
                    // to its target half a second after Begin.
                    double animDurTm = 0.0;
                    bool boundAnimFlag = false;
                    // A menu above the canvas top is moved to 10.
                    if (0 > Convert.ToInt32(Canvas.GetTop(chkElmnt)))
                    {
                        DoubleAnimation verAnimTop = new DoubleAnimation
                        {
                            To = 10.0,
                            Duration = new Duration(TimeSpan.FromSeconds(animDurTm)),
                            BeginTime = new TimeSpan?(TimeSpan.FromSeconds(0.5)),
                            DecelerationRatio = 0.9
                        };

                        Storyboard.SetTargetName(verAnimTop, chkElmnt.Name);
                        Storyboard.SetTarget(chkElmnt.stBoundAnim, chkElmnt);
                        Storyboard.SetTargetProperty(verAnimTop, new PropertyPath(Canvas.TopProperty));
                        chkElmnt.stBoundAnim.Children.Add(verAnimTop);
                        boundAnimFlag = true;
                    }
                    // Bottom overflow: the default target places the menu above the sender, at
                    // location.Y − menuheight − 10 − refHeight, with negatives turned into 10. For
                    // Y 600, menu 300 and ref 85, the target is 205.
                    if (canvasheight < Convert.ToInt32(Canvas.GetTop(chkElmnt) + menuheight))
                    {
                        double verAnimHeight = CalculateHeight(chkElmnt.submenuLocation.Y - menuheight - 10 - referenceSize.Height);
                        if (!(chkElmnt is AllFunctionControl))
                        {
                            // When the menu would overflow from its stored location, non-context
                            // menus are aligned 20 above the usable bottom, so canvas 700 gives
                            // 380. Sheet property menus are placed at location.Y − menuheight
                            // instead.
                            if ((chkElmnt.submenuLocation.Y + menuheight) > canvasheight)
                            {
                                if (!(chkElmnt is ContextMenuControl))
                                {
                                    verAnimHeight = CalculateHeight(canvasheight - (menuheight + 20));
                                }
                                if (chkElmnt is SheetPropertySubmenuControl)
                                {
                                    verAnimHeight = CalculateHeight(submenuLocation.Y - menuheight);
                                }
                            }
                        }

                        DoubleAnimation verticalAnimationHeight = new DoubleAnimation
                        {
                            To = verAnimHeight,
                            Duration = new Duration(TimeSpan.FromSeconds(animDurTm)),
                            BeginTime = new TimeSpan?(TimeSpan.FromSeconds(0.5)),
                            DecelerationRatio = 0.9
                        };
                        Storyboard.SetTargetName(verticalAnimationHeight, chkElmnt.Name);
                        Storyboard.SetTarget(chkElmnt.stBoundAnim, chkElmnt);
                        Storyboard.SetTargetProperty(verticalAnimationHeight, new PropertyPath(Canvas.TopProperty));
                        chkElmnt.stBoundAnim.Children.Add(verticalAnimationHeight);
                        boundAnimFlag = true;
                    }

                    // A menu left of the canvas edge is moved to 10.
                    if (0 > Convert.ToInt32(Canvas.GetLeft(chkElmnt)))
                    {
                        DoubleAnimation horAnimationLeft = new DoubleAnimation
                        {
                            To = 10.0,
                            Duration = new Duration(TimeSpan.FromSeconds(animDurTm)),
                            BeginTime = new TimeSpan?(TimeSpan.FromSeconds(0.5)),
                            DecelerationRatio = 0.9
                        };
                        Storyboard.SetTargetName(horAnimationLeft, chkElmnt.Name);
                        Storyboard.SetTarget(chkElmnt.stBoundAnim, chkElmnt);
                        Storyboard.SetTargetProperty(horAnimationLeft, new PropertyPath(Canvas.LeftProperty));
                        chkElmnt.stBoundAnim.Children.Add(horAnimationLeft);
                        boundAnimFlag = true;
                    }

                    // A correction is also forced when the menu fits, if
                    // CheckIsMenuSizeLargeForClassicMenuRightOrientation returns true.
                    if (canvaswidth < Convert.ToInt32(Canvas.GetLeft(chkElmnt) + menuwidth) || (CheckIsMenuSizeLargeForClassicMenuRightOrientation() && canvaswidth > Convert.ToInt32(Canvas.GetLeft(chkElmnt) + menuwidth)))
                    {
                        double horAnimWidth = 0.0;
                        // Context and sheet property menus default to flush right in the window
                        // (window width − menuwidth). An overflowing sheet property menu goes left
                        // of the sender: X − menuwidth − scaled ref − 20×factor, so 900 − 200 − 85
                        // − 20 = 595 at factor 1.
                        if (chkElmnt is ContextMenuControl || chkElmnt is SheetPropertySubmenuControl)
                        {
                            horAnimWidth = CalculateWidth(MyApplication.ActualWidth - menuwidth);
                            if (submenuLocation.X + menuwidth > canvaswidth && !(chkElmnt is ContextMenuControl))
                            {
                                horAnimWidth = (submenuLocation.X - chkElmnt.ActualWidth * Globals.GetCurrentScalingFactor().X) - referenceSize.Width * Globals.GetCurrentScalingFactor().X - 20 * Globals.GetCurrentScalingFactor().X;
                                if (MyApplication.PSClassicMenuControl.HorizontalAlignment == HorizontalAlignment.Right)
                                {
                                    // With a right-aligned bar, a target whose right edge passes
                                    // the bar is moved left by half the scaled bar width.
                                    if (horAnimWidth + menuwidth > MyApplication.Width - (MyApplication.PSClassicMenuControl.ActualWidth * Globals.GetCurrentScalingFactor().X))
                                    {
                                        horAnimWidth -= (MyApplication.PSClassicMenuControl.ActualWidth * Globals.GetCurrentScalingFactor().X) / 2;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Other menus go left of the sender with a gap of 10: for X 900, menu
                            // 200 and ref 85, the target is 605.
                            horAnimWidth = CalculateWidth(chkElmnt.submenuLocation.X - menuwidth - (10 + referenceSize.Width * currentScalingFactor.X));
                        }

                        // In classic style without referenceSizeStatus, a target under a left bar
                        // moves to bar + 20 (scaled). With a right bar, ordinary menus sit 20 left
                        // of the bar. With referenceSizeStatus, the right-bar target also
                        // subtracts the sender width.
                        if ((MenuStyle)App.DefaultSettings.PensoftAppSettings.MenuStyle == MenuStyle.ClassicMenu)
                        {
                            if (!referenceSizeStatus)
                            {
                                if (horAnimWidth < MyApplication.PSClassicMenuControl.ActualWidth && MyApplication.PSClassicMenuControl.HorizontalAlignment == HorizontalAlignment.Left)
                                {
                                    horAnimWidth = (MyApplication.PSClassicMenuControl.ActualWidth + 20) * (double)currentScalingFactor.X;
                                }
                                else if (MyApplication.PSClassicMenuControl.HorizontalAlignment == HorizontalAlignment.Right && !(chkElmnt is ContextMenuControl) && !(chkElmnt is SheetPropertySubmenuControl))
                                {
                                    horAnimWidth = ((UIElement)MyApplication.Content).RenderSize.Width - (MyApplication.PSClassicMenuControl.ActualWidth * (double)currentScalingFactor.X) - (chkElmnt.RenderSize.Width * currentScalingFactor.X) - (20 * (double)currentScalingFactor.X);
                                }
                            }
                            else
                            {
                                if (MyApplication.PSClassicMenuControl.HorizontalAlignment == HorizontalAlignment.Left)
                                {
                                    horAnimWidth = (MyApplication.PSClassicMenuControl.ActualWidth + 20) * (double)currentScalingFactor.X;
                                }
                                else
                                {
                                    horAnimWidth = ((UIElement)MyApplication.Content).RenderSize.Width - (MyApplication.PSClassicMenuControl.ActualWidth * (double)currentScalingFactor.X) - (chkElmnt.RenderSize.Width * currentScalingFactor.X) - (20 * (double)currentScalingFactor.X) - (referenceSize.Width * currentScalingFactor.X);
                                }
                            }
                        }
                        else
                        {
                            // Floating style: a vertical bar places the menu left of the sender
                            // with extra margins of 20 and 30×factor, while a horizontal bar puts
                            // it flush against the usable right edge.
                            if (App.DefaultSettings.PensoftAppSettings.MenuStyle == MenuStyle.FloatingMenu &&
                                    !(chkElmnt is SheetPropertySubmenuControl) && !(chkElmnt is ContextMenuControl))
                            {
                                if (!referenceSizeStatus)
                                {
                                    if (!MyApplication.PSClassicMenuControl.IsHorizontal())
                                    {
                                        horAnimWidth = CalculateWidth(submenuLocation.X - menuwidth - 20 - (referenceSize.Width * Globals.GetCurrentScalingFactor().X) - (30 * Globals.GetCurrentScalingFactor().X));
                                    }
                                    else
                                    {
                                        horAnimWidth = CalculateWidth(canvaswidth - menuwidth);
                                    }
                                }
                                else
                                {
                                    horAnimWidth = CalculateWidth(submenuLocation.X - menuwidth - (referenceSize.Width * Globals.GetCurrentScalingFactor().X));
                                }
                            }
                            else if (App.DefaultSettings.PensoftAppSettings.MenuStyle == MenuStyle.SquareMenu && referenceSizeStatus)
                            {
                                // Square style changes the target only when referenceSizeStatus is
                                // set; otherwise the left-of-sender value computed above stands.
                                horAnimWidth = CalculateWidth(submenuLocation.X - (menuwidth + (referenceSize.Width * Globals.GetCurrentScalingFactor().X)));
                            }
                        }
                        DoubleAnimation horAnimationWidth = new DoubleAnimation
                        {
                            To = horAnimWidth,
                            Duration = new Duration(TimeSpan.FromSeconds(animDurTm)),
                            BeginTime = new TimeSpan?(TimeSpan.FromSeconds(0.5)),
                            DecelerationRatio = 0.9
                        };
                        Storyboard.SetTargetName(horAnimationWidth, chkElmnt.Name);
                        Storyboard.SetTarget(chkElmnt.stBoundAnim, chkElmnt);
                        Storyboard.SetTargetProperty(horAnimationWidth, new PropertyPath(Canvas.LeftProperty));
                        chkElmnt.stBoundAnim.Children.Add(horAnimationWidth);
                        boundAnimFlag = true;
                    }
                    // The storyboard starts only if some correction was queued; otherwise the menu
                    // is simply made fully opaque.
                    if (boundAnimFlag)
                    {
                        chkElmnt.IsAnimationComplete = false;
                        chkElmnt.stBoundAnim.Begin(chkElmnt, true);
                    }
                    else
                    {
                        if (chkElmnt != null)
                        {
                            chkElmnt.BeginAnimation(UIElement.OpacityProperty, null);
                            chkElmnt.Opacity = 1.0;
                        }
                    }
                    // PublishEvent is called while corrections may still be pending, since they
                    // apply 0.5 s after Begin; the base implementation does nothing.
                    PublishEvent();
                }
                catch (Exception ex) { }
            }
        }

        /// <summary>
        /// Publishing events to Native
        /// </summary>
        public virtual void PublishEvent()
        {

        }

        /// <summary>
        /// Turns negative targets into 10 and passes zero and positive values through: −40 gives
        /// 10, and 0 stays 0.
        /// </summary>
        private static double CalculateWidth(double toPosition)
        {
            double to = toPosition;
            if (0.0 > toPosition)
            {
                to = 10.0;
            }
            return to;
        }

        /// <summary>
        /// Same rule as CalculateWidth, applied to vertical targets.
        /// </summary>
        private static double CalculateHeight(double toPosition)
        {
            double to = toPosition;
            if (toPosition < 0.0)
            {
                to = 10.0;
            }
            return to;
        }
        //This function is added to check the size of the menu is large enough in Left side so that it will be displayed in Right side.
        public bool CheckIsMenuSizeLargeForClassicMenuRightOrientation()
        {
            // True only when the X factor is exactly 2, the classic bar is right-aligned, and this
            // control is a selection, insert image or print submenu. Without a window the result
            // is false.
            var currentScalingFactor = Globals.GetCurrentScalingFactor();
            PensoftAllMenusBase chkElmnt = this;
            var MyApplication = (MainWindow)Window.GetWindow(chkElmnt);
            if (chkElmnt != null && MyApplication != null && currentScalingFactor.X == 2 && MyApplication.PSClassicMenuControl.HorizontalAlignment == HorizontalAlignment.Right
                && ((chkElmnt is SelectionSubmenuControl) || (chkElmnt is InsertImageControl) || (chkElmnt is PrintSubmenuControl)))
            {
                return true;
            }
            return false;
        }

    }
}
