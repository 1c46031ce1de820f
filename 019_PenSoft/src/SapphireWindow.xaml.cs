/*
 * Handles clicks on square menu buttons in the main window. The handler finds the submenu assigned
 * to the clicked button, or builds it from the settings when the slot is empty or holds a dummy.
 * It gates ConvertInk behind the license check and switches the square menu and drawing canvas
 * into the submenu's mode. It then opens or closes the submenu with animation, using
 * ShowSubmenuOnFirstClick flags on the current and previous submenus so repeated clicks toggle it.
 * A second phase applies the mode's side effects to the square menu that owns the submenu: cursor,
 * stylus, pen attributes, magnifier and selection cleanup. The helpers place submenu elements on
 * UICanvas, refresh the sheet property view, sync BigPad2 special modes across menus, fit a
 * submenu inside the window and log pen settings when a pen submenu closes.
 */
namespace PenSoft
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using ConfigureTouchPanels;
    using ElnoVo;
    using Sharp.RenbeTix.ElnoVo.Note;
    using Sharp.RenbeTix.SHPenData;
    using SquareMenu;
    using System.Windows.Interop;
    using Microsoft.Win32;
    using LibDCOSetting;
    using LibProgressWindow;
    using System.Management;
    using System.Security.Principal;
    using System.DirectoryServices;
    using System.Xml.Linq;
    using System.Windows.Media.Effects;
    using System.Runtime.CompilerServices;

    #endregion
    #region Partial Class MainWindow
    public partial class MainWindow : PensoftWindow
    {
        #region GlobalMembers

        /// <summary>
        /// Runs in two phases. The first runs only when e.UIElement is set, resolves and opens or
        /// closes the clicked button's submenu, and stores it in e.SelectedSubmenuControl. The
        /// second acts on whatever submenu ends up in e and applies its mode. Several early returns
        /// skip all later steps, including the stroke commit and magnifier handling at the end.
        /// </summary>
        internal void SquareMenuControl_OnSHSquareMenuClick(object sender, SHSquareMenuEventArgs e)
        {
            // The pen values are reset before the window check, so this also happens for clicks
            // raised from square menus hosted in other windows.
            if (inputdynamicRenderer != null)
            {
                inputdynamicRenderer.ResetSapphirePenValues();
            }
            // Only square menus hosted in this window are handled here. Events from other windows
            // stop after the pen reset.
            if (Window.GetWindow(((System.Windows.DependencyObject)(sender))) != this)
            {
                return;
            }

            // Starts empty and is replaced only when the selected submenu is an
            // InsertImageControl. The MultiInkSelect zoom-out checks further down rely on this.
            ObservableCollection<InsertImageClass> getInsertImageCollection = new ObservableCollection<InsertImageClass>();

            if (e.UIElement != null)
            {
                // The square menu is looked up by the device id of the control that raised the
                // click. Each input device can own its own square menu.
                Squaremenu squareMenu = RetrieveSquareMenu(e.squareMenuMainControl.DeviceId);
                // The button Tag holds the slot key as text. If no key matches, FirstOrDefault
                // returns a default pair whose Value is null, and the next check handles that.
                ISMSubmenuControl selectedSubmenuControl = e.squareMenuMainControl.SquareMenuButtonAssignmentList.Where(p => p.Key.ToString() == (e.UIElement as Button).Tag.ToString()).FirstOrDefault().Value;

                // An empty or dummy slot is filled lazily. Slot keys start at 1 and
                // dynamicSettingsList starts at 0, so Tag "3" builds from dynamicSettingsList[2]
                // and stores the result under key 3.
                if (selectedSubmenuControl == null || selectedSubmenuControl is DummySubmenuControl)
                {
                    if (settings != null)
                    {
                        selectedSubmenuControl = CreateSubmenuControl(squareMenu, settings.dynamicSettingsList[Convert.ToInt32((e.UIElement as Button).Tag) - 1]);
                        e.squareMenuMainControl.SquareMenuButtonAssignmentList[Convert.ToInt32((e.UIElement as Button).Tag)] = selectedSubmenuControl;
                    }
                }

                e.SelectedSubmenuControl = selectedSubmenuControl;

                // ConvertInk needs a license. If UpdateLicense reports a change and the user
                // answers Yes to the restart prompt, the click is dropped before any mode is
                // changed.
                if (SquareMenuMode.ConvertInk == e.SelectedSubmenuControl.SubmenuSquareMenuMode)
                {
                    if (((App)Application.Current).licenseContoller.UpdateLicense(Window.GetWindow(this), PSNoteManager.Margin.Left, IsWideBoard()))
                    {
                        if (MessageBoxResult.Yes == MainTab.RestartLicenseModule(Window.GetWindow(this) as MainWindow))
                        {
                            return;
                        }
                    }
                    // With no valid license, the menu falls back to sticky note mode and e
                    // receives a fresh PenSubmenuControl. The return skips the second phase for
                    // this click, so the ConvertInk submenu is never opened.
                    if (((App)Application.Current).licenseContoller.GetIsLicenseValid() == false)
                    {
                        SetStickynoteSquareMenuMode(squareMenu);
                        e.SelectedSubmenuControl = new PenSubmenuControl();
                        return;
                    }
                }

                // The mode is set on the square menu control and on the device before any submenu
                // is opened, so the submenu loads with the new mode already active.
                squareMenu.squareMenuControl.Mode = e.SelectedSubmenuControl.SubmenuSquareMenuMode;
                SetOperationalMode(e.SelectedSubmenuControl.SubmenuSquareMenuMode, squareMenu.squareMenuControl.DeviceId);
                if (e.SelectedSubmenuControl is SelectionSubmenuControl)
                {
                    // For these two selection modes the submenu opens on the first click instead
                    // of waiting for a second one.
                    if (squareMenu.squareMenuControl.Mode == SquareMenuMode.MagicVanish || squareMenu.squareMenuControl.Mode == SquareMenuMode.ColorSelectiveErase)
                    {
                        e.SelectedSubmenuControl.ShowSubmenuOnFirstClick = true;
                    }
                }

                if (selectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.PenMode)
                {
                    // Update the reference pen
                    squareMenu.squareMenuControl.SelectedPenSubmenuControl = selectedSubmenuControl;
                }
                // Index of the Select entry in the zero-based settings list. Adding 1 gives its
                // slot key, the same mapping used above.
                int selectionIndex = settings.dynamicSettingsList.FindIndex(p => p == Squaremenu.SubSquareMenu.Select);

                // These modes need a point-select slot on the menu. If none is assigned, one is
                // created from the Select setting in its usual slot.
                if (selectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.PinchZoomText || selectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.ColorMarker || selectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.SpotLightMode || selectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.MultiInkSelect)
                {
                    if (e.squareMenuMainControl.SquareMenuButtonAssignmentList.Values.Where(p => p.SubmenuSquareMenuMode == SquareMenuMode.PointSelect || p.SubmenuSquareMenuMode == SquareMenuMode.PointSelect || p.SubmenuSquareMenuMode == SquareMenuMode.PointSelect).FirstOrDefault() == null)
                    {
                        e.squareMenuMainControl.SquareMenuButtonAssignmentList[selectionIndex + 1] = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Select);
                    }
                }

                // The comparison ignores case and tests whether this click hits a different button
                // from the last one. Switching buttons resets the previous submenu's first-click
                // flag for these modes, so returning to it does not pop its submenu open straight
                // away.
                if (string.Compare(squareMenu.squareMenuControl.previousSquareMenuButtonIndex, (e.UIElement as Button).Tag.ToString(), true) != 0)
                {
                    if (squareMenu.squareMenuControl.previousSelectedSubmenu != null && (squareMenu.squareMenuControl.previousSelectedSubmenu.SubmenuSquareMenuMode == SquareMenuMode.PenMode ||
                        squareMenu.squareMenuControl.previousSelectedSubmenu.SubmenuSquareMenuMode == SquareMenuMode.PinchZoomText || squareMenu.squareMenuControl.previousSelectedSubmenu.SubmenuSquareMenuMode == SquareMenuMode.EraseMode ||
                        squareMenu.squareMenuControl.previousSelectedSubmenu.SubmenuSquareMenuMode == SquareMenuMode.MagicVanish || squareMenu.squareMenuControl.previousSelectedSubmenu.SubmenuSquareMenuMode == SquareMenuMode.ColorSelectiveErase))
                    {
                        squareMenu.squareMenuControl.previousSelectedSubmenu.ShowSubmenuOnFirstClick = false;
                    }
                }
                else
                {
                    // The same button was clicked again, so the previous submenu is armed to open
                    // on this click. PinchZoomText and ConvertInk are the exception: they are only
                    // disarmed, and only when the menu's previous mode was one of the four listed.
                    if (squareMenu.squareMenuControl.previousSelectedSubmenu != null)
                    {
                        if (squareMenu.squareMenuControl.previousSelectedSubmenu != null && (squareMenu.squareMenuControl.previousSelectedSubmenu.SubmenuSquareMenuMode != SquareMenuMode.PinchZoomText && squareMenu.squareMenuControl.previousSelectedSubmenu.SubmenuSquareMenuMode != SquareMenuMode.ConvertInk))
                        {
                            squareMenu.squareMenuControl.previousSelectedSubmenu.ShowSubmenuOnFirstClick = true;
                        }
                        else
                        {
                            if (squareMenu.squareMenuControl.previousMode == SquareMenuMode.PointSelect || squareMenu.squareMenuControl.previousMode == SquareMenuMode.MagicVanish || squareMenu.squareMenuControl.previousMode == SquareMenuMode.ColorSelectiveErase || squareMenu.squareMenuControl.previousMode == SquareMenuMode.PenMode)
                            {
                                if (squareMenu.squareMenuControl.previousSelectedSubmenu.SubmenuSquareMenuMode == SquareMenuMode.PinchZoomText || squareMenu.squareMenuControl.previousSelectedSubmenu.SubmenuSquareMenuMode == SquareMenuMode.ConvertInk)
                                {
                                    squareMenu.squareMenuControl.previousSelectedSubmenu.ShowSubmenuOnFirstClick = false;
                                }
                            }
                        }
                    }
                }
                if (squareMenu.squareMenuControl.SqmenuState == SquareMenuMainControl.SquaremenuState.ZoomedIn
                    || SquareMenuMainControl.SquaremenuState.ZoomedIn == squareMenu.squareMenuControl.SqmenuState)
                {
                    // Usage is logged only while the square menu is zoomed in.
                    App.UsageLog.TrackSquareMenuUsage(e.SelectedSubmenuControl.DisplayTitle, e.SelectedSubmenuControl.SubmenuSquareMenuMode, squareMenu);
                }

                // Open / Close the Selected Submenu
                if ((selectedSubmenuControl as UIElement).Visibility == Visibility.Collapsed)
                {
                    // A collapsed submenu opens only when its flag is armed and the menu was not
                    // opened by a zoom tap. Otherwise the else branch only arms it, so the next
                    // click opens it.
                    if (selectedSubmenuControl.ShowSubmenuOnFirstClick && squareMenu.squareMenuControl.SqmenuState != SquareMenuMainControl.SquaremenuState.OpenedByZoomTap)
                    {
                        if (selectedSubmenuControl.HasSubmenuUI)
                        {
                            squareMenu.squareMenuControl.StartSubMenuAnimation(((FrameworkElement)e.UIElement).Name);
                        }


                        // The image-edit modes (trimming, brightness, partial, contrast, recognize
                        // area) re-arm the previous submenu, so going back to it opens its submenu
                        // on the first click.
                        if ((SquareMenuMode.PictureTrimming == selectedSubmenuControl.SubmenuSquareMenuMode
                            || SquareMenuMode.Brightness == selectedSubmenuControl.SubmenuSquareMenuMode || SquareMenuMode.Partial == selectedSubmenuControl.SubmenuSquareMenuMode
                            || SquareMenuMode.Contrast == selectedSubmenuControl.SubmenuSquareMenuMode || SquareMenuMode.RecognizeArea == selectedSubmenuControl.SubmenuSquareMenuMode)
                            && squareMenu.squareMenuControl.previousSelectedSubmenu != null)
                        {
                            squareMenu.squareMenuControl.previousSelectedSubmenu.ShowSubmenuOnFirstClick = true;
                        }
                        if (selectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.MultiInkSelect
                            || selectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.FunctionList)
                        {
                            if (squareMenu.squareMenuControl.previousSelectedSubmenu != null)
                            {
                                squareMenu.squareMenuControl.previousSelectedSubmenu.ShowSubmenuOnFirstClick = true;
                            }
                        }
                        // ToList takes a snapshot of the assignments before any are unloaded.
                        // Every other visible, non-dummy submenu is closed so only the new one
                        // stays open.
                        squareMenu.squareMenuControl.SquareMenuButtonAssignmentList.ToList().ForEach(p =>
                                                                       {
                                                                           if (!(p.Value is DummySubmenuControl) && p.Value != selectedSubmenuControl && (p.Value as UIElement).Visibility == Visibility.Visible)
                                                                           {
                                                                               p.Value.UnloadSubmenu();
                                                                           }
                                                                       });
                        // && binds tighter than ||, so this reads as (non-null and SheetProperty)
                        // or AllFunction. In both cases, sheet property submenus still visible on
                        // the mouse's square menu are closed.
                        if (e.SelectedSubmenuControl != null && e.SelectedSubmenuControl is SheetPropertySubmenuControl
                            || e.SelectedSubmenuControl is AllFunctionControl)
                        {
                            RetrieveSquareMenu(((App)Application.Current).MOUSE_ID).subMenuControlList.ToList().ForEach(p =>
                            {
                                if (p.Value is SheetPropertySubmenuControl && (p.Value as UIElement).Visibility == Visibility.Visible)
                                {
                                    p.Value.UnloadSubmenu();
                                }
                            });
                        }
                        if (e.SelectedSubmenuControl != null && e.SelectedSubmenuControl is InsertImageControl)
                        {
                            getInsertImageCollection = (e.SelectedSubmenuControl as InsertImageControl).InitCustomInsertItems();
                        }

                        // With MultiInkSelect on Michigan2STB, the menu zooms out unless the
                        // insert image collection was filled above.
                        if (SquareMenuMode.MultiInkSelect == selectedSubmenuControl.SubmenuSquareMenuMode && Globals.IsMichigan2STB())
                        {
                            if (getInsertImageCollection.Count.Equals(0))
                            {
                                squareMenu.squareMenuControl.ZoomOut();
                            }
                        }
                        if (selectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.SheetProperty)
                        {
                            SheetPropertyUpdatefromMenu(selectedSubmenuControl);
                        }

                        // In Tokoroten mode the submenu is moved onto UICanvas. A WPF element can
                        // have only one parent, so it is first removed from any other panel before
                        // it is added.
                        if (App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode
                            && !(selectedSubmenuControl is DummySubmenuControl))
                        {
                            FrameworkElement subMenuFrameworkElement = selectedSubmenuControl as FrameworkElement;
                            if (subMenuFrameworkElement != null)
                            {
                                if (subMenuFrameworkElement.Parent != null && subMenuFrameworkElement.Parent != UICanvas)
                                {
                                    (subMenuFrameworkElement.Parent as Panel).Children.Remove(subMenuFrameworkElement);
                                }
                            }
                            if (!(UICanvas.Children.Contains(selectedSubmenuControl as FrameworkElement)))
                            {
                                UICanvas.Children.Add(selectedSubmenuControl as FrameworkElement);
                            }
                        }
                        // The button's bottom-right corner, from its Width and Height, is
                        // converted to window coordinates and used as the anchor for the submenu.
                        Point buttonPosition = e.UIElement.TransformToAncestor(this).Transform(new Point(((FrameworkElement)e.UIElement).Width, ((FrameworkElement)e.UIElement).Height));
                        selectedSubmenuControl.LoadSubmenu(buttonPosition, 85, 85);
                        // When an exit submenu was loaded and the window is no longer active, the
                        // handler stops here and skips the remaining steps.
                        if (selectedSubmenuControl is ExitControl)
                        {
                            if (IsActive == false)
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        // The submenu is not opened on this click. It is armed for the next click
                        // and the menu is marked ZoomedIn, with a zoom-in animation first when the
                        // menu was opened by a zoom tap.
                        if (squareMenu.squareMenuControl.SqmenuState == SquareMenuMainControl.SquaremenuState.OpenedByZoomTap)
                        {
                            squareMenu.squareMenuControl.StartSubMenuAnimationZoomIn(((FrameworkElement)e.UIElement).Name);
                        }
                        selectedSubmenuControl.ShowSubmenuOnFirstClick = true;
                        squareMenu.squareMenuControl.SqmenuState = SquareMenuMainControl.SquaremenuState.ZoomedIn;
                    }
                    // With no previous submenu recorded, the previous button's slot is looked up
                    // by its Tag. That slot stays armed only when the new mode is one of the
                    // image-edit modes.
                    if (squareMenu.squareMenuControl.previousSelectedSubmenu == null
                        && squareMenu.squareMenuControl.previousSelectedButton != null)
                    {

                        ISMSubmenuControl prevSelectedButtonSubMenu = squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[Convert.ToInt16(squareMenu.squareMenuControl.previousSelectedButton.Tag)];
                        if (prevSelectedButtonSubMenu != null)
                        {
                            if ((SquareMenuMode.PictureTrimming == selectedSubmenuControl.SubmenuSquareMenuMode || SquareMenuMode.Brightness == selectedSubmenuControl.SubmenuSquareMenuMode
                            || SquareMenuMode.Partial == selectedSubmenuControl.SubmenuSquareMenuMode || SquareMenuMode.Contrast == selectedSubmenuControl.SubmenuSquareMenuMode
                            || SquareMenuMode.RecognizeArea == selectedSubmenuControl.SubmenuSquareMenuMode))
                            {
                                prevSelectedButtonSubMenu.ShowSubmenuOnFirstClick = true;
                            }
                            else
                            {
                                prevSelectedButtonSubMenu.ShowSubmenuOnFirstClick = false;
                            }
                        }
                    }

                }
                else
                {
                    // The submenu is already visible, so this click closes it and animates the
                    // menu back in.
                    squareMenu.squareMenuControl.isSqmenuClicked = false;
                    squareMenu.squareMenuControl.StartSubMenuAnimationZoomIn(((FrameworkElement)e.UIElement).Name);
                    selectedSubmenuControl.UnloadSubmenu();
                }

                // Except for the image-edit modes, the control recalculates the first-click flag
                // for the selected button once a previous submenu exists.
                if ((squareMenu.squareMenuControl.previousSelectedSubmenu != null && squareMenu.squareMenuControl.selectedButton != null
                    && (selectedSubmenuControl.SubmenuSquareMenuMode != SquareMenuMode.PictureTrimming) &&
                    (selectedSubmenuControl.SubmenuSquareMenuMode != SquareMenuMode.Brightness) &&
                    (selectedSubmenuControl.SubmenuSquareMenuMode != SquareMenuMode.Partial) &&
                    (selectedSubmenuControl.SubmenuSquareMenuMode != SquareMenuMode.Contrast) &&
                    (selectedSubmenuControl.SubmenuSquareMenuMode != SquareMenuMode.RecognizeArea)))
                {
                    squareMenu.squareMenuControl.ModifyShowSubmenuOnFirstClickValue(Convert.ToInt16(squareMenu.squareMenuControl.selectedButton.Tag));
                }
                SetSquareMenuIndicatorSettings(squareMenu);
            }
            // The second phase also runs when e.UIElement is null, as long as the caller supplied
            // a real submenu in e.
            if (e.SelectedSubmenuControl != null && !(e.SelectedSubmenuControl is DummySubmenuControl))
            {
                ClearSearch();
                FrameworkElement subMenuFrameworkElement = e.SelectedSubmenuControl as FrameworkElement;
                // With BigPad2 pen on, the element is detached from any other panel first, so
                // InsertSubmenuElement can add it to UICanvas.
                if (IsBigPad2PenOn)
                {
                    if (subMenuFrameworkElement.Parent != null && subMenuFrameworkElement.Parent != UICanvas)
                    {
                        (subMenuFrameworkElement.Parent as Panel).Children.Remove(subMenuFrameworkElement);
                    }
                }
                InsertSubmenuElement(subMenuFrameworkElement);
                // A negative Id means the submenus are not yet tied to a device. The menu and
                // every submenu in its slots take the raising control's DeviceId, so the lookup
                // below finds the right square menu.
                if (((SubMenuBase)e.SelectedSubmenuControl).Id < 0 && e.squareMenuMainControl != null && e.squareMenuMainControl.DeviceId >= 0)
                {
                    e.squareMenuMainControl.UpdateSquaremenuId(e.squareMenuMainControl.DeviceId);
                    foreach (var submenu in e.squareMenuMainControl.SquareMenuButtonAssignmentList.Values)
                    {
                        ((SubMenuBase)submenu).Id = e.squareMenuMainControl.DeviceId;
                    }
                }
                Squaremenu squaremenu = RetrieveSquareMenu(((SubMenuBase)e.SelectedSubmenuControl).Id);
                // If no square menu exists for the submenu's Id, all remaining mode side effects
                // and the final cleanup are skipped.
                if (squaremenu == null || squaremenu.squareMenuControl == null)
                {
                    return;
                }
                squaremenu.squareMenuControl.Mode = e.SelectedSubmenuControl.SubmenuSquareMenuMode;

                SetModeToDrawingCanvas(squaremenu);
                // In square menu style only the selected submenu stays loaded. Every other submenu
                // of this menu is unloaded.
                if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.SquareMenu) //remove unwanted menu
                {
                    // unload all submenu controls of the calling square menu
                    squaremenu.subMenuControlList.ToList().ForEach(p =>
                        {
                            if (p.Value != null && p.Value != e.SelectedSubmenuControl)
                            {
                                p.Value.UnloadSubmenu();
                            }
                        });
                }


                // These three pen modes keep the cursor they already have. Every other mode gets
                // its cursor from SetCursorByMode.
                if ((squaremenu.squareMenuControl.Mode != SquareMenuMode.TrueColorPen) && (squaremenu.squareMenuControl.Mode != SquareMenuMode.Highlighter)
                                                                                        && (squaremenu.squareMenuControl.Mode != SquareMenuMode.WhitePen))
                {

                    SetCursorByMode(squaremenu, e.SelectedSubmenuControl);

                }

                // Sound playback is the only mode that disengages the stylus. Choosing any other
                // mode engages it again.
                if (SquareMenuMode.SoundPlayback == e.SelectedSubmenuControl.SubmenuSquareMenuMode)
                {
                    DisEngaugeStylus();
                }
                else
                {
                    EngaugeStylus();
                }


                // The cast assumes PenMode submenus are PenSubmenuControl. The submenu's current
                // attributes are copied field by field into the menu's properties before the
                // canvas mode is refreshed.
                if (e.SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.PenMode)
                {
                    PenSubmenuControlAttributes currentState = (e.SelectedSubmenuControl as PenSubmenuControl).CurrentPenAttributes;
                    squaremenu.squaremenuProperties.PenAttributes.PenColor = currentState.PenColor;
                    squaremenu.squaremenuProperties.PenAttributes.PenThickness = currentState.PenThickness;
                    squaremenu.squaremenuProperties.PenAttributes.IgnorePressure = currentState.IgnorePressure;
                    squaremenu.squaremenuProperties.PenAttributes.PenType = currentState.PenType;
                    squaremenu.squaremenuProperties.PenAttributes.IsPenTranslucent = currentState.IsPenTranslucent;
                    squaremenu.squaremenuProperties.PenAttributes.IsPenSmoothing = currentState.IsPenSmoothing;

                    this.SetCursor(System.Windows.Input.Cursors.Pen, null);

                    // Update the reference pen
                    squaremenu.squareMenuControl.SelectedPenSubmenuControl = e.SelectedSubmenuControl;
                    SetModeToDrawingCanvas(squaremenu);
                }
                else
                {
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                }

                // The magnifier is unloaded unless the mode is Magnifier and the previous mode was
                // not. For example, Pen to Magnifier keeps it, and Magnifier to Magnifier unloads
                // it.
                if (squaremenu.previousMode == SquareMenuMode.Magnifier
                    || squaremenu.squareMenuControl.Mode != SquareMenuMode.Magnifier)
                {
                    (CreateSubmenuControl(squaremenu, Squaremenu.SubSquareMenu.Magnifier) as MagnifierControl).UnloadSubmenu();
                }

                // Leaving the selection, marker and delete modes clears the selected objects. When
                // nothing stays selected, the shape's decorated line is also removed from the
                // canvas.
                if (squaremenu.squareMenuControl.Mode != SquareMenuMode.PointSelect && squaremenu.squareMenuControl.Mode != SquareMenuMode.MagicVanish && squaremenu.squareMenuControl.Mode != SquareMenuMode.ColorSelectiveErase)
                {
                    if (squaremenu.squareMenuControl.Mode != SquareMenuMode.ColorMarker && squaremenu.squareMenuControl.Mode != SquareMenuMode.MultiInkSelect && squaremenu.squareMenuControl.Mode != SquareMenuMode.DeleteInk)
                    {
                        RemovedObjectsFromCanvas(false);

                        if (drawingCanvas.selectedObjectList.Count == 0 && squaremenu.decoratedLineForShape != null && drawingCanvas.Children.Contains(squaremenu.decoratedLineForShape))
                        {
                            drawingCanvas.Children.Remove(squaremenu.decoratedLineForShape);
                        }
                    }
                }
                // Without inserted images, MultiInkSelect on Michigan2STB is undone. The menu
                // returns to its previous mode, resets its cursor and zooms out.
                if (SquareMenuMode.MultiInkSelect == squaremenu.squareMenuControl.Mode && Globals.IsMichigan2STB())
                {
                    if (getInsertImageCollection.Count.Equals(0))
                    {
                        squaremenu.squareMenuControl.SetSquareMenuCurrentMode(squaremenu.squareMenuControl.previousMode);
                        this.SetCursor(null, squaremenu);
                        squaremenu.squareMenuControl.ZoomOut();
                    }
                }
                // With BigPad2 pen on, ColorMarker is replaced by PointSelect and the menu zooms
                // out.
                if (SquareMenuMode.ColorMarker == squaremenu.squareMenuControl.Mode && IsBigPad2PenOn)
                {
                    squaremenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.PointSelect);
                    this.SetCursor(null, squaremenu);
                    squaremenu.squareMenuControl.ZoomOut();
                }
                // The canvas mode is refreshed again because the blocks above can change the menu
                // mode after the earlier update.
                SetModeToDrawingCanvas(squaremenu);

                // Outside digitizer mode, the same submenu type is placed into the matching slot
                // of every square menu whose slot still holds a dummy. Menus currently in pen or
                // erase mode are left alone.
                if (IsBigPad2PenOn && !((App)Application.Current).isDigitizerMode)
                {
                    Squaremenu.SubSquareMenu type = squaremenu.subMenuControlList.Where(p => p.Value == e.SelectedSubmenuControl).FirstOrDefault().Key;
                    foreach (KeyValuePair<int, Squaremenu> sqmenu in ((App)Application.Current).squareMenuList)
                    {
                        if (e.UIElement != null && sqmenu.Value.squareMenuControl.SquareMenuButtonAssignmentList.ContainsKey(Convert.ToInt32(((FrameworkElement)e.UIElement).Tag)))
                        {
                            if (sqmenu.Value.squareMenuControl.SquareMenuButtonAssignmentList[Convert.ToInt16((e.UIElement as Button).Tag)] is DummySubmenuControl)
                            {
                                if (sqmenu.Value.squareMenuControl.Mode != SquareMenuMode.PenMode && sqmenu.Value.squareMenuControl.Mode != SquareMenuMode.EraseMode)
                                {
                                    sqmenu.Value.squareMenuControl.SquareMenuButtonAssignmentList[Convert.ToInt32(((FrameworkElement)e.UIElement).Tag)] = CreateSubmenuControl(sqmenu.Value, type);
                                }
                            }
                        }
                    }
                }

                SetAllSquaremenuMode(squaremenu);
                // Outside the magnifier modes, the magnifier brush and the multitouch canvas
                // background are cleared.
                if (squaremenu.squareMenuControl.Mode != SquareMenuMode.ContinusMagnifier
                    && squaremenu.squareMenuControl.Mode != SquareMenuMode.Magnifier)
                {
                    MagnifierBrush.Visual = null;
                    multitouchCanvas.Background = null;
                }
                if (e.SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.PenMode)
                {
                    UpdateForBigPad2SpecialModes(squaremenu);
                }
                SetSquareMenuIndicatorSettings(squaremenu);


            }
            // Strokes for the raising device are committed whenever its menu is in pen mode,
            // including when the click only reopened the pen.
            if (e.squareMenuMainControl != null && e.squareMenuMainControl.DeviceId >= 0 && e.squareMenuMainControl.Mode == SquareMenuMode.PenMode)
            {
                CommitStrokes(e.squareMenuMainControl.DeviceId);
            }
            RemoveShapeRectangle();
            contextMenu.UnloadPropertySubmenu();

            if (localSquareMenu != null && localSquareMenu.squareMenuControl.Mode != SquareMenuMode.Magnifier && !IsBigPad2PenOn)
            {
                SetMagnifierVisibility(false);
            }
            // Pen mode combined with a dummy selection restores the center icon from the stored
            // reference pen and hides the magnifier.
            if (e.squareMenuMainControl != null && e.squareMenuMainControl.Mode == SquareMenuMode.PenMode
                && e.SelectedSubmenuControl is DummySubmenuControl && e.squareMenuMainControl.SelectedPenSubmenuControl != null)
            {
                e.squareMenuMainControl.SetSelectedCenterIcon(e.squareMenuMainControl.SelectedPenSubmenuControl.IconImage);
                SetMagnifierVisibility(false);
            }
        }

        /// <summary>
        /// Adds the element only in Normal mode and only when UICanvas does not already hold it.
        /// Tokoroten mode is handled in the click handler instead. Derived windows can override
        /// this.
        /// </summary>
        protected virtual void InsertSubmenuElement(FrameworkElement subMenuFrameworkElement)
        {
            if (App.AppMode.Normal == ((App)Application.Current).ApplicationMode
                            && !(UICanvas.Children.Contains(subMenuFrameworkElement)))
            {
                UICanvas.Children.Add(subMenuFrameworkElement);
            }
        }

        /// <summary>
        /// Limits the sheet selection to the current page and reopens that page so the canvas is
        /// rebuilt. When the sheet is not transparent, its background is read as
        /// BackgroundSettingWhite and the submenu's background index is synced to that color.
        /// </summary>
        private void SheetPropertyUpdatefromMenu(SquareMenu.ISMSubmenuControl submenucontrol)
        {

            selectedSheets = new Collection<PageId> { currentPageId };
            currentPageId = selectedSheets.Last();
            objectCanvas.ClosePage(true);
            objectCanvas.OpenPage(currentPageId);
            ResetCanvasSize();
            if (((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten)
            {
                HandleMultiSheetOpenInTokorotenMode();
            }
            if (!isTransparent)
            {
                System.Windows.Media.Color sheetBackgroundColor = ((BackgroundSettingWhite)noteController.GetPageData(currentPageId).Background).GetColor().Color;
                (submenucontrol as SheetPropertySubmenuControl).SetSheetbackgroundIndex(sheetBackgroundColor);
            }
            ResetSheetPropertySubMenuControl(submenucontrol);
        }

        /// <summary>
        /// Acts only with BigPad2 pen on. It counts square menus with a positive key until the
        /// first one in a special mode, then refreshes all menus. Example: keys 0, 1 and 2 with key
        /// 1 in a special mode stop at count 1, so both branches run.
        /// </summary>
        private void UpdateForBigPad2SpecialModes(Squaremenu squareMenu)
        {
            if (IsBigPad2PenOn)
            {
                bool isSpecialModeActivated = false;
                int strokeMenuCount = 0;
                foreach (KeyValuePair<int, Squaremenu> sqmenu in ((App)Application.Current).squareMenuList)
                {
                    if (sqmenu.Key > 0)
                    {
                        strokeMenuCount++;
                    }
                    if (sqmenu.Key > 0 && (IsBigPad2SpecialMode(sqmenu.Value.squareMenuControl.Mode)))
                    {
                        isSpecialModeActivated = true;
                        break;
                    }
                }
                if (isSpecialModeActivated)
                {
                    UpdateAllSquareMenu(squareMenu);
                }
                if (strokeMenuCount == 1)
                {
                    LoadAllSubmenuControl(null);
                    UpdateAllSquareMenu(squareMenu);
                }
            }
        }


        ///// <summary>
        ///// For non-Squaremenu controls
        ///// Gets the submenu location from button and location.
        ///// </summary>
        ///// <param name="sourceSender">The source sender.</param>
        ///// <param name="userControl">The user control.</param>
        ///// <returns>Point equal to the location of the submenu</returns>
        public Point GetSubmenuLocation(FrameworkElement sourceSender, FrameworkElement userControl)
        {
            // Places the menu at the sender's bottom-right corner, then flips it to the left or
            // upward when it would overflow the window, and clamps negative values to 10. Example:
            // window width 1000, sender at X 900 with width 50, control width 200 gives 950 + 200
            // > 1000, so X becomes 700.
            Window WindowClass = GetWindow(this);
            Int32 windowHeight = Convert.ToInt32(((UIElement)(WindowClass.Content)).RenderSize.Height);
            Int32 windowWidth = Convert.ToInt32(((UIElement)(WindowClass.Content)).RenderSize.Width);
            Point currentLocation = sourceSender.TransformToAncestor(this).Transform(new Point(0, 0));
            Point submenuLocation = new Point(currentLocation.X + sourceSender.ActualWidth, currentLocation.Y + sourceSender.ActualHeight);
            if (windowWidth < Convert.ToInt32(submenuLocation.X + userControl.ActualWidth))
            {
                submenuLocation.X = currentLocation.X - userControl.ActualWidth;
            }
            if (0 > submenuLocation.X)
            {
                submenuLocation.X = 10;
            }
            if (windowHeight < Convert.ToInt32(submenuLocation.Y + userControl.ActualHeight))
            {
                submenuLocation.Y = currentLocation.Y - userControl.ActualHeight;
            }
            if (0 > submenuLocation.Y)
            {
                submenuLocation.Y = 10;
            }

            return submenuLocation;
        }

        /// <summary>
        /// When a pen submenu closes, its final attributes are logged against the square menu found
        /// by the control's Id.
        /// </summary>
        private void PenSubmenuControl_OnSubMenuClosed(object sender, EventArgs e)
        {
            // The direct cast throws if the sender is not a PenSubmenuControl. The null check
            // below only covers a null sender.
            PenSubmenuControl ctrl = (PenSubmenuControl)sender;
            if (ctrl != null)
            {
                Squaremenu sqmenu = RetrieveSquareMenu(ctrl.Id);
                App.UsageLog.TrackPenSettings(ctrl.CurrentPenAttributes, sqmenu);
            }
        }
        #endregion
    }
    #endregion
}
