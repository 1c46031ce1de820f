/*
 * Applies commands from an external application to the pen tools, and handles lasso selection and
 * straight-line drawing for each input event. The pen handlers follow the same sequence. They
 * commit pending strokes for the menu's device and load its submenu controls. They find or create
 * the pen submenu, then work out colour alpha and the smoothing and translucency flags from the
 * pen type. They push those values into the live renderer, the pen submenu and
 * squaremenuProperties.PenAttributes, then switch to pen mode and resync the square or classic
 * menu UI. Shared window state includes daMain, inputdynamicRenderer, PSClassicMenuControl,
 * localSquareMenu, hitObjects and the drawing canvases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Microsoft.Win32;
using Sharp.RenbeTix;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenData.Types;
using SquareMenu;
using Sharp.RenbeTix.ElnoVo;
using System.Windows.Threading;
using PenSoft.UtilityWindows;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {     
        /// <summary>
        /// Handles an external "change Pen1 width" command. The colour alpha is chosen from the
        /// incoming externalPenProperties.currentType, while the translucency and smoothing flags
        /// end up following the Pen1 submenu's own pen type. The new thickness comes from
        /// externalPenProperties.PenThickness. Any exception in the body is caught and discarded,
        /// so the method simply returns.
        /// </summary>
        private void HandleExternalAppCmdChangePen1Width(ExternalPenProperties externalPenProperties, ExternalPenProperties.CurrentColorType currentColorType, Squaremenu squareMenu)
        {
            try
            {
                // A null menu ends the command before anything is committed or changed.
                if (squareMenu == null)
                    return;
                // Strokes for this menu's device are committed before any pen attribute below is
                // changed.
                CommitStrokes(squareMenu.squareMenuControl.DeviceId);

                // Submenu controls are loaded before the search, so an existing Pen1 control can
                // be found; only if none matches is a new one created.
                LoadAllSubmenuControl(squareMenu);

                // A match needs a non-null value, key Pen1 and PenMode. ForEach over a list copy
                // does not stop early, so if several entries matched, the last one would win.
                PenSubmenuControl penSubmenu = null;

                (squareMenu.subMenuControlList.ToList()).ForEach(p =>
                {
                    if ((p.Value != null) && (p.Value.SubmenuSquareMenuMode == SquareMenuMode.PenMode) && (p.Key == Squaremenu.SubSquareMenu.Pen1))
                    {
                        penSubmenu = p.Value as PenSubmenuControl;
                    }
                });


                // When no Pen1 control is found in PenMode, one is created for this menu.
                if (penSubmenu == null)
                {
                    penSubmenu = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Pen1) as PenSubmenuControl;
                }


                // Color is a struct, so newColor is a copy; changing its alpha does not touch the
                // submenu's stored colour until it is written back through the submenu call.
                Color newColor = penSubmenu.CurrentPenAttributes.PenColor;
                SquareMenuMainControl squareMenuMainControl = squareMenu.squareMenuControl;
                // A Marker gets the alpha from Globals.GetAlphaValue() and is made translucent
                // without smoothing; every other type gets full opacity (255). For example, opaque
                // blue stays A=255 for Normal but takes the global alpha for Marker.
                if (externalPenProperties.currentType == PenPropertyEventArgs.PenType.Marker)
                {
                    newColor.A = Globals.GetAlphaValue();
                    squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent = true;
                    squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing = false;
                }
                else
                {
                    newColor.A = 255;
                }
                // The adjusted colour is stored on externalPenProperties so that
                // SetPenPropertiesFromExternalAppForChangingPenWidth receives it.
                externalPenProperties.currentColor = newColor;

                // The type is replaced only after the alpha was chosen. If the incoming type was
                // Marker but the submenu holds Normal, the colour keeps the marker alpha while the
                // flags below reset translucency to false and smoothing to true.
                externalPenProperties.currentType = penSubmenu.CurrentPenAttributes.PenType;
                // Normal and Brush draw smoothed and opaque. Marker and PressureSensitive keep
                // whatever flags were set earlier.
                if (externalPenProperties.currentType == PenPropertyEventArgs.PenType.Normal ||
                    externalPenProperties.currentType == PenPropertyEventArgs.PenType.Brush)
                {
                    squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent = false;
                    squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing = true;
                }
                // Figure disables both smoothing and translucency.
                if (externalPenProperties.currentType == PenPropertyEventArgs.PenType.Figure)
                {
                    squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent = false;
                    squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing = false;
                }


                // The output control is looked up by the pen submenu's Id. When none exists,
                // neither it nor daMain is updated here.
                Sharp.RenbeTix.ElnoVo.MisaZo.OutputControl outputControl = inputdynamicRenderer.GetOutputControl(penSubmenu.Id);
                if (outputControl != null)
                {
                    // Set the appropriate drawing attributes for the
                    // input renderer.
                    outputControl.da.Height = daMain.Height = daMain.Width = (float)externalPenProperties.PenThickness;
                    outputControl.da.Width = outputControl.da.Height;
                    outputControl.da.FitToCurve = daMain.FitToCurve = true;
                }
                // The cursor is switched to the pen submenu's cursor before its properties are
                // updated.
                SetCursor(penSubmenu.SubmenuCursor);
                penSubmenu.SetPenPropertiesFromExternalAppForChangingPenWidth(externalPenProperties, currentColorType, squareMenu);

                // The submenu's flags are taken from the menu-level flags computed above, after
                // the submenu has applied the external properties.
                penSubmenu.CurrentPenAttributes.IsPenTranslucent = squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent;
                penSubmenu.CurrentPenAttributes.IsPenSmoothing = squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing;
                // Brings the submenu's checkboxes and per-item flags in line with the menu-level
                // flags.
                SetPenTransProp(externalPenProperties, squareMenu, penSubmenu);
                // The menu-level attributes mirror the submenu's results, except that thickness is
                // taken directly from the external request.
                squareMenu.squaremenuProperties.PenAttributes.PenColor = penSubmenu.CurrentPenAttributes.PenColor;
                squareMenu.squaremenuProperties.PenAttributes.PenThickness = externalPenProperties.PenThickness;
                squareMenu.squaremenuProperties.PenAttributes.PenType = penSubmenu.CurrentPenAttributes.PenType;
                squareMenu.squaremenuProperties.PenAttributes.IgnorePressure = penSubmenu.CurrentPenAttributes.IgnorePressure;
                squareMenu.squareMenuControl.SelectedPenSubmenuControl = penSubmenu;

                // Pen mode is entered only after the selected pen submenu is set, so the mode
                // switch and the indicators use the updated pen.
                squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.PenMode);
                SetSquareMenuIndicatorSettings(squareMenu);
                EngaugeStylus();
                penSubmenu.SetSquaremenuIcon(Brushes.Black);
                SetBtnBackGroundFromExtApp(penSubmenu, squareMenu);
                // This check reads the menu style from App.DefaultSettings, while the BigPad2
                // check below reads settingsForCurrentWindow.
                if (App.DefaultSettings.PensoftAppSettings.getMenuStyle() == MenuStyle.ClassicMenu)
                {
                    PSClassicMenuControl.UpdateClassicMenuButtonProperties(penSubmenu);
                }
                // Button controls are re-initialised with false after all attribute and icon
                // changes are in place.
                squareMenuMainControl.InitButtonUserControls(false);

                // With the classic menu and IsBigPad2PenOn, every square menu is put into pen mode
                // with this menu's properties.
                if (settingsForCurrentWindow.PensoftAppSettings.getMenuStyle() == MenuStyle.ClassicMenu && IsBigPad2PenOn)
                {
                    SetAllSquaremenuMode(SquareMenuMode.PenMode, squareMenu.squaremenuProperties);
                }
                // When the classic list shows an item other than Pen1, the AllFunction entry of
                // localSquareMenu (not the menu passed in) is selected and its button refreshed.
                if (PSClassicMenuControl.selectedListView.SelectedItem != null && PSClassicMenuControl.selectedListView.SelectedItem is ClassicMenuClass && (PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).classicsubmenu != Squaremenu.SubSquareMenu.Pen1)
                {
                    SquareMenu.ISMSubmenuControl allfunctionSubmenu = localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction];
                    if (allfunctionSubmenu != null)
                    {
                        PSClassicMenuControl.SelectItemFromExternalApplication(allfunctionSubmenu);
                        PSClassicMenuControl.UpdateClassicMenuButtonProperties(allfunctionSubmenu);
                    }
                }

            }
            catch (Exception ex)
            {
                
            }
        }
        /// <summary>
        /// Handles an external "change Pen1 type" command. The menu-level pen type, colour alpha,
        /// smoothing, translucency and pressure handling follow the requested
        /// externalPenProperties.PenType, and the icon image is chosen from it. The current Pen1
        /// thickness is kept by passing it back in externalPenProperties.currentThickness. Any
        /// exception is caught and discarded.
        /// </summary>
        private void HandleExternalAppCmdChangePen1Type(ExternalPenProperties externalPenProperties, ExternalPenProperties.CurrentColorType currentColorType, Squaremenu squareMenu)
        {
            try
            {                
                if (squareMenu == null)
                    return;
                // Pending strokes for the device are committed before the pen type changes.
                CommitStrokes(squareMenu.squareMenuControl.DeviceId);

                // Loading submenus first lets the search below reuse an existing Pen1 control.
                LoadAllSubmenuControl(squareMenu);

                PenSubmenuControl penSubmenu = null;

                (squareMenu.subMenuControlList.ToList()).ForEach(p =>
                {
                    if ((p.Value != null) && (p.Value.SubmenuSquareMenuMode == SquareMenuMode.PenMode) && (p.Key == Squaremenu.SubSquareMenu.Pen1))
                    {
                        penSubmenu = p.Value as PenSubmenuControl;
                    }
                });


                // A Pen1 control is created only if the search found no PenMode entry under key
                // Pen1.
                if (penSubmenu == null)
                {
                    penSubmenu = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Pen1) as PenSubmenuControl;
                }

                SquareMenuMainControl squareMenuMainControl = squareMenu.squareMenuControl;

                // This is a copy of the submenu's colour; only its alpha is changed below.
                Color newColor = penSubmenu.CurrentPenAttributes.PenColor;
                // The requested type is written to the menu attributes at once, and the pressure
                // rule further down reads it from there.
                squareMenu.squaremenuProperties.PenAttributes.PenType = externalPenProperties.PenType;
                // Marker uses the global alpha with translucency and no smoothing; every other
                // type is forced opaque with A=255.
                if (externalPenProperties.PenType == PenPropertyEventArgs.PenType.Marker)
                {
                    newColor.A = Globals.GetAlphaValue();
                    squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing = false;
                    squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent = true;
                }
                else
                {
                    newColor.A = 255;
                }
                // The menu colour is set here and overwritten later with the submenu's resulting
                // colour.
                squareMenu.squaremenuProperties.PenAttributes.PenColor = newColor;
                // Normal and Brush are smoothed and opaque.
                if (externalPenProperties.PenType == PenPropertyEventArgs.PenType.Normal ||
                    externalPenProperties.PenType == PenPropertyEventArgs.PenType.Brush)
                {
                    squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing = true;
                    squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent = false;
                }

                // Figure disables both smoothing and translucency; PressureSensitive keeps the
                // flags from the Marker/else branch above.
                if (externalPenProperties.PenType == PenPropertyEventArgs.PenType.Figure)
                {
                    squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing = false;
                    squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent = false;
                }

                // The adjusted colour and the submenu's existing thickness go to the submenu call,
                // so a type change keeps the current width.
                externalPenProperties.currentColor = newColor;
                externalPenProperties.currentThickness = penSubmenu.CurrentPenAttributes.PenThickness;

                // The live renderer for this pen gets the tip chosen by GetStylusTip, the new
                // colour and curve fitting. The same values are written to daMain.
                Sharp.RenbeTix.ElnoVo.MisaZo.OutputControl outputControl = inputdynamicRenderer.GetOutputControl(penSubmenu.Id);
                if (outputControl != null)
                {
                    // Set the appropriate drawing attributes for the
                    // input renderer.
                    outputControl.da.StylusTip = daMain.StylusTip = GetStylusTip(externalPenProperties.PenType);
                    outputControl.da.Color = daMain.Color = newColor;
                    outputControl.da.FitToCurve = daMain.FitToCurve = true;
                    // The renderer's attributes are refreshed with a clone made after the tip,
                    // colour and curve settings, so it draws with the new values.
                    outputControl.dr.DrawingAttributes = outputControl.da.Clone();
                }

                // Only PressureSensitive and Brush respond to pressure; Normal, Marker and Figure
                // set IgnorePressure to true.
                if (squareMenu.squaremenuProperties.PenAttributes.PenType == PenPropertyEventArgs.PenType.PressureSensitive || squareMenu.squaremenuProperties.PenAttributes.PenType == PenPropertyEventArgs.PenType.Brush)
                {
                    squareMenu.squaremenuProperties.PenAttributes.IgnorePressure = false;
                }
                else
                {
                    squareMenu.squaremenuProperties.PenAttributes.IgnorePressure = true;
                }
                // The icon path stays empty for any type without a case below, such as
                // PressureSensitive.
                string imageFile = string.Empty;

                // Each listed type maps to one icon file under Globals.IconImageBasePath.
                switch (externalPenProperties.PenType)
                {
                    case PenPropertyEventArgs.PenType.Normal:
                        imageFile = Globals.IconImageBasePath + "Pen.png";
                        break;
                    case PenPropertyEventArgs.PenType.Brush:
                        imageFile = Globals.IconImageBasePath + "Brush.png";
                        break;
                    case PenPropertyEventArgs.PenType.Marker:
                        imageFile = Globals.IconImageBasePath + "Marker.png";
                        break;
                    case PenPropertyEventArgs.PenType.Figure:
                        imageFile = Globals.IconImageBasePath + "PentypeFigure.png";
                        break;
                }

                // The pressure and flag values are copied into the submenu before
                // SetPenPropertiesFromExternalAppForChangingPenType runs, so that call sees them.
                penSubmenu.CurrentPenAttributes.IgnorePressure = squareMenu.squaremenuProperties.PenAttributes.IgnorePressure;
                SetCursor(penSubmenu.SubmenuCursor);
                penSubmenu.CurrentPenAttributes.IsPenTranslucent = squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent;
                penSubmenu.CurrentPenAttributes.IsPenSmoothing = squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing;
                penSubmenu.SetPenPropertiesFromExternalAppForChangingPenType(externalPenProperties, currentColorType, squareMenu);
                
                SetPenTransProp(externalPenProperties, squareMenu, penSubmenu);
                // PenImage is set even when the path is empty, but the icon bitmap is replaced
                // only when a path exists.
                penSubmenu.CurrentPenAttributes.PenImage = imageFile;
                if (!string.IsNullOrEmpty(imageFile))
                {
                    // RelativeOrAbsolute accepts the base path whether or not it is an absolute
                    // URI.
                    penSubmenu.IconImage = new BitmapImage(new Uri(imageFile, UriKind.RelativeOrAbsolute));
                }
                // The menu attributes mirror the submenu's results, while the type comes from the
                // request.
                squareMenu.squaremenuProperties.PenAttributes.PenColor = penSubmenu.CurrentPenAttributes.PenColor;
                squareMenu.squaremenuProperties.PenAttributes.PenThickness = penSubmenu.CurrentPenAttributes.PenThickness;
                squareMenu.squaremenuProperties.PenAttributes.PenType = externalPenProperties.PenType;
                squareMenu.squaremenuProperties.PenAttributes.IgnorePressure = penSubmenu.CurrentPenAttributes.IgnorePressure;
                squareMenu.squareMenuControl.SelectedPenSubmenuControl = penSubmenu;

                // Switches to pen mode, refreshes the indicators, engages the stylus and draws the
                // icon in black, in the same order as the width handler.
                squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.PenMode);
                SetSquareMenuIndicatorSettings(squareMenu);
                
                EngaugeStylus();
                penSubmenu.SetSquaremenuIcon(Brushes.Black);
                SetBtnBackGroundFromExtApp(penSubmenu, squareMenu);
                // This classic-menu button refresh uses App.DefaultSettings for the style check.
                if (App.DefaultSettings.PensoftAppSettings.getMenuStyle() == MenuStyle.ClassicMenu)
                {
                    PSClassicMenuControl.UpdateClassicMenuButtonProperties(penSubmenu);
                }
                squareMenuMainControl.InitButtonUserControls(false);

                // With the classic menu and BigPad2 pen on, all square menus switch to pen mode.
                if (settingsForCurrentWindow.PensoftAppSettings.getMenuStyle() == MenuStyle.ClassicMenu && IsBigPad2PenOn)
                {
                    SetAllSquaremenuMode(SquareMenuMode.PenMode, squareMenu.squaremenuProperties);
                }
                // When the classic list selection is not Pen1, selection moves to
                // localSquareMenu's AllFunction entry.
                if (PSClassicMenuControl.selectedListView.SelectedItem != null && PSClassicMenuControl.selectedListView.SelectedItem is ClassicMenuClass && (PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).classicsubmenu != Squaremenu.SubSquareMenu.Pen1)
                {
                    SquareMenu.ISMSubmenuControl allfunctionSubmenu = localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction];
                    if (allfunctionSubmenu != null)
                    {
                        PSClassicMenuControl.SelectItemFromExternalApplication(allfunctionSubmenu);
                        PSClassicMenuControl.UpdateClassicMenuButtonProperties(allfunctionSubmenu);
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
        }
        /// <summary>
        /// Copies the menu-level smoothing and translucency flags to the submenu's checkboxes. It
        /// then resets each pen item's own flags from its type: Normal and Brush are smoothed and
        /// opaque, Marker is translucent and unsmoothed, Figure has neither, and PressureSensitive
        /// items are left as they are.
        /// </summary>
        private void SetPenTransProp(ExternalPenProperties externalPenProperties, Squaremenu squareMenu, PenSubmenuControl penSubmenu)
        {
            penSubmenu.IsSmoothingCheck = squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing;
            penSubmenu.IsTranslucentCheck = squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent;
            (penSubmenu.PenItemsList).ToList().ForEach(penItem =>
            {
                // Items whose type has no case here keep their current flags.
                switch (penItem.SelectedPen)
                {
                    case PenPropertyEventArgs.PenType.Normal:
                    case PenPropertyEventArgs.PenType.Brush:
                        penItem.IsSmoothing = true;
                        penItem.IsTranslucent = false;
                        break;
                    case PenPropertyEventArgs.PenType.Marker:
                        penItem.IsSmoothing = false;
                        penItem.IsTranslucent = true;
                        break;
                    case PenPropertyEventArgs.PenType.Figure:
                        penItem.IsTranslucent = false;
                        penItem.IsSmoothing = false;
                        break;
                    case PenPropertyEventArgs.PenType.PressureSensitive:
                        break;

                }
            });
        }
        /// <summary>
        /// Acts only while SaveExitControl is visible: it hides the control and sends message 1
        /// through ExternalAppCmdHandlerSendMessage. Hidden keeps the control's layout space,
        /// unlike Collapsed.
        /// </summary>
        private void HandleExternalAppSendMessage()
        {
            if (SaveExitControl.Visibility == Visibility.Visible)
            {
                SaveExitControl.Visibility = System.Windows.Visibility.Hidden;
                ExternalAppCmdHandlerSendMessage(1);
            }

        }
        /// <summary>
        /// Selects Pen1, Pen2 or Pen3 on the given menu for an external command. It finds or
        /// creates the matching pen submenu and applies its stored attributes through
        /// SetPenAttributesFromExternalApp. In classic menu style it also moves the classic
        /// selection to AllFunction and names the chosen pen there. Any other subSquareMenu value
        /// leaves penSubmenu null, so no attributes are applied.
        /// </summary>
        private void HandleExternalAppSelectPen(Squaremenu.SubSquareMenu subSquareMenu, Squaremenu squareMenu)
        {
            try
            {
                if (squareMenu == null)
                    return;
                // penId starts at 0 and is replaced by GetPenIndex after the switch.
                int penId = 0;
                CommitStrokes(squareMenu.squareMenuControl.DeviceId);
                LoadAllSubmenuControl(squareMenu);
                PenSubmenuControl penSubmenu = null;
                switch (subSquareMenu)
                {
                    case Squaremenu.SubSquareMenu.Pen1:
                        // Unlike the ForEach searches above, this loop stops at the first PenMode
                        // entry with the requested key.
                        foreach (var p in squareMenu.subMenuControlList)
                        {
                            if ((p.Value != null) && (p.Value.SubmenuSquareMenuMode == SquareMenuMode.PenMode) && (p.Key == Squaremenu.SubSquareMenu.Pen1))
                            {
                                penSubmenu = p.Value as PenSubmenuControl;
                                break;
                            }
                        }
                        if (penSubmenu == null)
                        {
                            penSubmenu = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Pen1) as PenSubmenuControl;
                        }
                        break;

                    case Squaremenu.SubSquareMenu.Pen2:

                        foreach (var p in squareMenu.subMenuControlList)
                        {
                            if ((p.Value != null) && (p.Value.SubmenuSquareMenuMode == SquareMenuMode.PenMode) && (p.Key == Squaremenu.SubSquareMenu.Pen2))
                            {
                                penSubmenu = p.Value as PenSubmenuControl;
                                break;
                            }
                        }
                        if (penSubmenu == null)
                        {
                            penSubmenu = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Pen2) as PenSubmenuControl;
                        }
                        break;
                    case Squaremenu.SubSquareMenu.Pen3:

                        foreach (var p in squareMenu.subMenuControlList)
                        {
                            if ((p.Value != null) && (p.Value.SubmenuSquareMenuMode == SquareMenuMode.PenMode) && (p.Key == Squaremenu.SubSquareMenu.Pen3))
                            {
                                penSubmenu = p.Value as PenSubmenuControl;
                                break;
                            }
                        }
                        if (penSubmenu == null)
                        {
                            penSubmenu = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Pen3) as PenSubmenuControl;
                        }
                        break;

                }
                // The index is computed before the null check, so GetPenIndex also receives the
                // null case.
                penId = GetPenIndex(squareMenu, penSubmenu);
                if (penSubmenu != null)
                {
                    SetPenAttributesFromExternalApp(squareMenu, penSubmenu, penId);
                    // The style here comes from settingsForCurrentWindow.
                    if (settingsForCurrentWindow.PensoftAppSettings.getMenuStyle() == MenuStyle.ClassicMenu)
                    {
                        // The classic selection is moved only when it currently shows a different
                        // submenu from the one requested.
                        if (PSClassicMenuControl.selectedListView.SelectedItem != null && PSClassicMenuControl.selectedListView.SelectedItem is ClassicMenuClass && (PSClassicMenuControl.selectedListView.SelectedItem as ClassicMenuClass).classicsubmenu != subSquareMenu)
                        {
                            SquareMenu.ISMSubmenuControl allfunctionSubmenu = localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction];
                            if (allfunctionSubmenu != null)
                            {
                                PSClassicMenuControl.SelectItemFromExternalApplication(allfunctionSubmenu);
                                PSClassicMenuControl.UpdateClassicMenuButtonProperties(allfunctionSubmenu);
                                // The AllFunction arguments carry pen mode plus the pen number:
                                // Pen1 maps to Firstpen, Pen2 to Secondpen and Pen3 to Thirdpen.
                                AllFunctionControlEventArgs allfuctionargs = new AllFunctionControlEventArgs();
                                allfuctionargs.Mode = SquareMenuMode.PenMode;

                                switch (subSquareMenu)
                                {
                                    case Squaremenu.SubSquareMenu.Pen1:
                                        allfuctionargs.SelectedAllFunctionSubmenuItem = AllFunctionSubmenuItems.Firstpen;
                                        break;
                                    case Squaremenu.SubSquareMenu.Pen2:
                                        allfuctionargs.SelectedAllFunctionSubmenuItem = AllFunctionSubmenuItems.Secondpen;
                                        break;
                                    case Squaremenu.SubSquareMenu.Pen3:
                                        allfuctionargs.SelectedAllFunctionSubmenuItem = AllFunctionSubmenuItems.Thirdpen;
                                        break;

                                }
                                // Applies the AllFunction selection after the AllFunction item has
                                // been selected and its buttons refreshed.
                                PSClassicMenuControl.SetSelectionFromAllFunction(allfuctionargs);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                
            }
        }
        /// <summary>
        /// Opens the zoom-in magnifier for the menu returned by
        /// HandleExternalAppCmdRetrieveSquareMenu. The menu's primary mode is set to the
        /// magnifier's mode, an arrow cursor is shown, and the use is logged as "Zoom In" under
        /// DisplaySelect. Nothing happens if there is no menu or the created control is not a
        /// MagnifierControl.
        /// </summary>
        private void HandleExternalAppZoomInmMagnifier()
        {
            Squaremenu squareMenu = HandleExternalAppCmdRetrieveSquareMenu();
            if (squareMenu == null)
                return;
            MagnifierControl m = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Magnifier) as MagnifierControl;
            if (m != null)
            {
                squareMenu.squareMenuControl.PrimaryMode = m.SubmenuSquareMenuMode;
                SetCursor(System.Windows.Input.Cursors.Arrow);

                ShowZoomInMagnifer(squareMenu);
                EngaugeStylus();
                App.UsageLog.TrackSquareMenuUsage("Zoom In", SquareMenuMode.DisplaySelect, squareMenu);
            }
        }       
        /// <summary>
        /// Simulates a left click on the sheet-list button. It focuses the button, then raises a
        /// preview mouse-down followed by a preview mouse-up with timestamp 0. Only handlers
        /// listening to these preview events react, and the down must precede the up for them to
        /// see a full press.
        /// </summary>
        private void HandleExternalAppSheetList(ExternalAppCommandHandler.ExternalAppCommands externalcommand = ExternalAppCommandHandler.ExternalAppCommands.None)
        {
            PSNoteManager.BtnShowList.Focus();
            PSNoteManager.BtnShowList.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseDownEvent });
            PSNoteManager.BtnShowList.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseUpEvent });
            return;
        } 
        /// <summary>
        /// Toggles the menu for device id between its pen and eraser tools on an external command.
        /// It picks a default submenu from the current mode or classic selection and lets
        /// ToggleExternalApplication fill in either a pen or an eraser control. It then applies the
        /// matching attributes and, for a pen coming out of a BigPad2 special mode, syncs the other
        /// devices' menus. Exceptions are caught and discarded.
        /// </summary>
        private void HandleExternalAppToggle(int id)
        {
            try
            {
                Squaremenu squareMenu = null;
                // With BigPad2 pen on and square menu style, the menu is looked up by id alone;
                // otherwise the lookup passes the current sheet centre, translated from
                // drawingCanvas to UICanvas coordinates, as a keyboard mouse-down.
                if (IsBigPad2PenOn && MenuStyle.SquareMenu == MainTab.currentSettings.PensoftAppSettings.getMenuStyle())
                {
                    squareMenu = RetrieveSquareMenu(id);
                }
                else
                {
                    squareMenu = RetrieveSquareMenu(id, drawingCanvas.TranslatePoint(GetCurrentSheetCenterPoint(), UICanvas), SquareMenu.DeviceType.Keyboard, MainWindow.EventType.MouseDown);
                }

                if (squareMenu == null)
                    return;
                // Square menu style commits only this device's strokes, while the classic style
                // stops every pen stroke.
                if (MenuStyle.SquareMenu == MainTab.currentSettings.PensoftAppSettings.getMenuStyle())
                {
                    CommitStrokes(squareMenu.squareMenuControl.DeviceId);
                }
                else
                {
                    StopAllPenStrokes();
                }
                SquareMenu.ISMSubmenuControl menuItemDefault = null;
                PenSubmenuControl penSubmenuControl = null;
                EraserSubmenuControl eraserSubmenuControl = null;
                int penId = 0;
                List<SquareMenu.ISMSubmenuControl> controlsCollection = new List<SquareMenu.ISMSubmenuControl>(squareMenu.subMenuControlList.Values);

                if (MenuStyle.SquareMenu == MainTab.currentSettings.PensoftAppSettings.getMenuStyle())
                {
                    // In pen mode, the default is the selected pen, or a new Pen1 control when the
                    // selection is a DummySubmenuControl; in any other mode the default is the
                    // eraser.
                    if (squareMenu.squareMenuControl.Mode == SquareMenuMode.PenMode)
                    {
                        if (squareMenu.squareMenuControl.SelectedPenSubmenuControl is DummySubmenuControl)
                        {
                            menuItemDefault = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Pen1);
                        }
                        else
                        {
                            menuItemDefault = squareMenu.squareMenuControl.SelectedPenSubmenuControl;
                        }
                    }
                    else
                    {
                        menuItemDefault = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Eraser);
                    }
                }
                else
                {
                    // In classic style, the default is the control behind the current classic
                    // selection, or a new Pen1 control when nothing is selected.
                    if (PSClassicMenuControl.currentSelected == null)
                    {
                        menuItemDefault = CreateSubmenuControl(squareMenu, Squaremenu.SubSquareMenu.Pen1);
                    }
                    else
                    {
                        menuItemDefault = PSClassicMenuControl.currentSelected.ClassicSubmenuCtrl;
                    }
                }

                // Checks whether any assigned square menu button has the menu's current mode.
                bool exist = false;
                foreach (SquareMenu.ISMSubmenuControl submenu in squareMenu.squareMenuControl.SquareMenuButtonAssignmentList.Values)
                {
                    if (submenu.SubmenuSquareMenuMode == squareMenu.squareMenuControl.Mode)
                    {
                        exist = true;
                        break;
                    }
                }
                // When no button matches the current mode, the default becomes the last EraseMode
                // entry found in the submenu list.
                if (!exist)
                {
                    (squareMenu.subMenuControlList.ToList()).ForEach(p =>
                    {
                        if ((p.Value != null) && (p.Value.SubmenuSquareMenuMode == SquareMenuMode.EraseMode))
                        {
                            menuItemDefault = p.Value as EraserSubmenuControl;
                        }
                    });
                }

                // The key is found by reference equality on the value. If no entry holds
                // menuItemDefault, FirstOrDefault yields the enum's default value as the key.
                Squaremenu.SubSquareMenu subsquaremenuitem = squareMenu.subMenuControlList.FirstOrDefault(x => x.Value == menuItemDefault).Key;


                // ToggleExternalApplication fills penSubmenuControl or eraserSubmenuControl
                // through ref, and the branch below depends on which one is set.
                ToggleExternalApplication(squareMenu, ref penSubmenuControl, ref eraserSubmenuControl, subsquaremenuitem);
                penId = GetPenIndex(squareMenu, penSubmenuControl);
                if (penSubmenuControl != null)
                {
                    // The previous mode is read before SetPenAttributesFromExternalApp runs, and
                    // the special-mode check uses that earlier value.
                    SquareMenuMode previousMode = squareMenu.squareMenuControl.previousMode;
                    SetPenAttributesFromExternalApp(squareMenu, penSubmenuControl, penId);
                    if (IsBigPad2SpecialMode(previousMode))
                    {
                        // Entries are keyed by device id and key 0 is skipped. The toggled
                        // device's menu gets the selected pen, while every other device's menu
                        // goes back to its SecondPreviousMode.
                        foreach (KeyValuePair<int, Squaremenu> keyValue in (Application.Current as App).squareMenuList)
                        {
                            if (keyValue.Key == 0)
                                continue;
                            Squaremenu windowsquaremenu = keyValue.Value;
                            if (keyValue.Key == squareMenu.squareMenuControl.DeviceId)
                            {
                                windowsquaremenu.squareMenuControl.SelectedPenSubmenuControl = squareMenu.squareMenuControl.SelectedPenSubmenuControl;

                            }
                            else
                            {
                                windowsquaremenu.squareMenuControl.SetSquareMenuCurrentMode(windowsquaremenu.squareMenuControl.SecondPreviousMode);
                            }
                        }
                    }

                }
                else
                {
                    // Without a pen control, strokes are stopped and the eraser is selected using
                    // the eraser control's stored size.
                    StopAllPenStrokes();
                    HandleExternalAppCmdSelectEraser(eraserSubmenuControl.eraserArgs.EraserSize, squareMenu);
                }
                // Classic menu properties are refreshed after either branch.
                SetClassicmenuProperties();
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Routes one input event to the lasso: down starts the selection at position, move extends
        /// its bounds, and up completes it, hit-tests drawingCanvas into hitObjects and transforms
        /// the selection for this device. The result is true when hitObjects is non-empty. Because
        /// hitObjects is a field, down and move events report the count left by the last completed
        /// selection.
        /// </summary>
        private bool HandleLassoSelect(MainWindow.EventType eventType, Point position, Squaremenu squareMenu, object source)
        {
            switch (eventType)
            {
                case MainWindow.EventType.MouseDown:
                case MainWindow.EventType.StylusDown:
                    UICanvas.InitilizeLassoSelection(squareMenu, position);
                    break;
                case MainWindow.EventType.MouseMove:
                case MainWindow.EventType.StylusMove:
                    UICanvas.SetLassoSelectionBoundries(position, squareMenu);
                    break;
                case MainWindow.EventType.MouseUp:
                case MainWindow.EventType.StylusUp:
                    // If completing or transforming throws, the exception is discarded and
                    // hitObjects keeps whatever value it held when the throw happened.
                    try
                    {
                        hitObjects = drawingCanvas.GetHitObject(UICanvas.CompleteLassoSelection(squareMenu));
                        TransformSelectedObject(source, squareMenu.squareMenuControl.DeviceId);
                    }
                    catch (Exception ex)
                    {
                        
                    }
                    break;
            }
            if (hitObjects.Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Draws a straight line in three phases. Down creates a preview DecoratedLine on
        /// drawingCanvas, move drags its end point, and up turns it into a line object on
        /// objectCanvas and removes the preview. squareMenu.isDrawingShape gates move and up, so
        /// events arriving without a prior down are ignored.
        /// </summary>
        private void HandleLine(MainWindow.EventType eventType, Point position, Squaremenu squareMenu)
        {
            switch (eventType)
            {
                case MainWindow.EventType.MouseDown:
                case MainWindow.EventType.StylusDown:
                    Sharp.RenbeTix.ElnoVo.MisaZo.OutputControl outputControl = inputdynamicRenderer.GetOutputControl(squareMenu.squareMenuControl.DeviceId);
                    // The start point and flag are stored on the menu, so each device draws its
                    // own line independently.
                    squareMenu.ShapeStartPoint = position;
                    squareMenu.isDrawingShape = true;
                    squareMenu.decoratedLineForShape = new DecoratedLine();
                    // One brush is shared by Stroke and Fill, both in the figure's line colour.
                    squareMenu.decoratedLineForShape.Stroke = squareMenu.decoratedLineForShape.Fill=new SolidColorBrush(squareMenu.figureData.LineColor);
                    squareMenu.decoratedLineForShape.LineThickness = squareMenu.figureData.Thickness;
                    squareMenu.decoratedLineForShape.SetStyleMiddle(StyleMiddle.Solid);
                    // The middle is solid and the end is a circle; the start style is not set
                    // here.
                    squareMenu.decoratedLineForShape.SetStyleEnd(Sharp.RenbeTix.SHPenData.Types.PointStyleTypes.Circle);
                    squareMenu.decoratedLineForShape.SetStartPoint(squareMenu.ShapeStartPoint);
                    // Start and end both begin at the press point, giving a zero-length line until
                    // the first move.
                    squareMenu.decoratedLineForShape.SetEndPoint(squareMenu.ShapeStartPoint);                 
                    drawingCanvas.Children.Add(squareMenu.decoratedLineForShape);


                    break;
                case MainWindow.EventType.MouseMove:
                case MainWindow.EventType.StylusMove:
                    if (squareMenu.isDrawingShape)
                    {
                        squareMenu.decoratedLineForShape.SetEndPoint(position);
                    }
                    break;
                case MainWindow.EventType.MouseUp:
                case MainWindow.EventType.StylusUp:
                    if (squareMenu.isDrawingShape)
                    {
                        // The flag is cleared first, so repeated up events do not create a second
                        // object.
                        squareMenu.isDrawingShape = false;
                        Point point = position;
                        squareMenu.decoratedLineForShape.SetEndPoint(point);

                        // The line object is built from the preview before the preview is removed
                        // from drawingCanvas and released.
                        objectCanvas.CreateLineObject(squareMenu.decoratedLineForShape);

                        drawingCanvas.Children.Remove(squareMenu.decoratedLineForShape);
                        squareMenu.decoratedLineForShape = null;
                        // Unless finger selection is active, the menu is put back into Line mode
                        // so the next press starts another line.
                        if (IsSelectWithFinger() == false)
                        {
                            squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.Line);
                        }
                    }

                    break;
            }
        }


    }
}
