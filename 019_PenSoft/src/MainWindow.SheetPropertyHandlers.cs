/*
 * Handles property-change events from the pen, group, eraser, recycle, magnifier and
 * sheet-property submenus and applies each choice to the canvas, the renderer and the menu state.
 * Most handlers resolve the sender's id to a Squaremenu through RetrieveSquareMenu, and where
 * needed to an OutputControl through inputdynamicRenderer. An IsClosing flag on the event args
 * usually makes the handler zoom the menu out instead of applying attributes. Sheet changes either
 * preview on the current page or loop over selectedSheets, closing and opening each page in turn,
 * which rewrites the shared currentPageId. In Tokoroten mode that loop sits between CloseallPages
 * and HandleMultiSheetOpenInTokorotenMode.
 */
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.SHPenData;
using SquareMenu;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xaml;
using System.Xml.XPath;
using Microsoft.Win32;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Builds drawing attributes from the pen choice (tip, colour with alpha, thickness,
        /// smoothing, pressure) and writes them to the output control for this menu id. It then
        /// mirrors them into both the submenu's current attributes and the square menu's stored
        /// properties, and refreshes icons and menu state. Returns without effect if no square menu
        /// exists for the id; if the output control is missing, only the PenMode switch has already
        /// happened.
        /// </summary>
        private void PenSubmenuControl_OnPenPropertyAttributeChanged(object sender, BaseSMSubmenuPropertyChangedEventArgs e)
        {
            // Both casts use `as`, so this handler needs a PenPropertyEventArgs and a
            // PenSubmenuControl; any other type gives null and throws at the first member access.
            PenPropertyEventArgs penAttr = e as PenPropertyEventArgs;
            PenSubmenuControl penSubMenu = sender as PenSubmenuControl;
            Squaremenu squaremenu = RetrieveSquareMenu(penSubMenu.Id);
            if (squaremenu == null || squaremenu.squareMenuControl == null)
            {
                return;
            }
            // A closing notification only zooms the menu out and clears the flag on the args
            // object, so no attributes are applied in that case.
            if (penAttr.IsClosing)
            {
                squaremenu.squareMenuControl.ZoomOut();
                penAttr.IsClosing = false;
                return;
            }
            SquareMenuMainControl squareMenuControl2 = squaremenu.squareMenuControl;
            squareMenuControl2.Mode = SquareMenuMode.PenMode;
            System.Windows.Media.Color color = penAttr.PenAttributes.PenColor;
            // Pen.png is the default icon; the switch further down replaces it for Brush, Marker
            // and Figure, and every other pen type keeps it.
            string path = Globals.IconImageBasePath + "Pen.png";
            Globals.GetPenThicknessValue((float)penAttr.PenAttributes.PenThickness);
            System.Windows.Media.Color color2 = penAttr.PenAttributes.PenColor;
            color2.A = byte.MaxValue;
            // Choosing the Figure pen type always resets the square menu's figure type to Square.
            if (penAttr.PenAttributes.PenType == PenPropertyEventArgs.PenType.Figure)
            {
                squaremenu.figureType = Sharp.RenbeTix.SHPenData.Types.FigureTypes.Square;
            }
            // Translucent pens take their alpha from Globals.GetAlphaValue; otherwise the alpha is
            // forced to 255, so a colour arriving with A=128 is drawn fully opaque when
            // translucency is off.
            if (penAttr.PenAttributes.IsPenTranslucent)
            {
                color.A = Globals.GetAlphaValue();
            }
            else
            {
                color.A = byte.MaxValue;
            }
            OutputControl outputControl = inputdynamicRenderer.GetOutputControl(penSubMenu.Id);
            if (outputControl == null)
            {
                return;
            }
            // GetStylusTip gives a rectangular tip for Marker and an elliptical tip for every
            // other type.
            outputControl.da.StylusTip = GetStylusTip(penAttr.PenAttributes.PenType);
            outputControl.da.Color = color;
            // Width and Height both receive the thickness, so a thickness of 3.0 yields a 3×3 tip.
            outputControl.da.Height = (outputControl.da.Width = (float)penAttr.PenAttributes.PenThickness);
            outputControl.da.FitToCurve = penAttr.PenAttributes.IsPenSmoothing;
            // Each chained assignment stores the same value in the submenu's current attributes
            // and in the square menu's properties; the square menu copy is what the pressure check
            // below reads.
            penSubMenu.CurrentPenAttributes.PenColor = squaremenu.squaremenuProperties.PenAttributes.PenColor = color;
            penSubMenu.CurrentPenAttributes.PenThickness = (squaremenu.squaremenuProperties.PenAttributes.PenThickness = penAttr.PenAttributes.PenThickness);
            penSubMenu.CurrentPenAttributes.PenType = (squaremenu.squaremenuProperties.PenAttributes.PenType = penAttr.PenAttributes.PenType);
            penSubMenu.CurrentPenAttributes.IsPenTranslucent = (squaremenu.squaremenuProperties.PenAttributes.IsPenTranslucent = penAttr.PenAttributes.IsPenTranslucent);
            penSubMenu.CurrentPenAttributes.IsPenSmoothing = (squaremenu.squaremenuProperties.PenAttributes.IsPenSmoothing = penAttr.PenAttributes.IsPenSmoothing);
            // Pressure is honoured only for PressureSensitive and Brush pens; every other type
            // sets IgnorePressure to true in both attribute copies.
            if (squaremenu.squaremenuProperties.PenAttributes.PenType == PenPropertyEventArgs.PenType.PressureSensitive || squaremenu.squaremenuProperties.PenAttributes.PenType == PenPropertyEventArgs.PenType.Brush)
            {
                penSubMenu.CurrentPenAttributes.IgnorePressure = (squaremenu.squaremenuProperties.PenAttributes.IgnorePressure = false);
            }
            else
            {
                penSubMenu.CurrentPenAttributes.IgnorePressure = (squaremenu.squaremenuProperties.PenAttributes.IgnorePressure = true);
            }
            // IgnorePressure is set on da before the clone, so the renderer's attributes (dr)
            // receive a separate copy with every field set above; later edits to da do not reach
            // dr until the next clone.
            outputControl.da.IgnorePressure = (penSubMenu.CurrentPenAttributes.IgnorePressure = squaremenu.squaremenuProperties.PenAttributes.IgnorePressure);
            outputControl.dr.DrawingAttributes = outputControl.da.Clone();
            switch (penSubMenu.CurrentPenAttributes.PenType)
            {
                case PenPropertyEventArgs.PenType.Brush:
                    path = Globals.IconImageBasePath + "Brush.png";
                    break;
                case PenPropertyEventArgs.PenType.Marker:
                    path = Globals.IconImageBasePath + "Marker.png";
                    break;
                case PenPropertyEventArgs.PenType.Figure:
                    path = Globals.IconImageBasePath + "PentypeFigure.png";
                    break;
            }
            penSubMenu.CurrentPenAttributes.PenImage = path;
            // RelativeOrAbsolute lets IconImageBasePath be either a relative or an absolute path;
            // the same path string is stored in CurrentPenAttributes.PenImage.
            penSubMenu.IconImage = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
            penSubMenu.SetSquaremenuIcon(System.Windows.Media.Brushes.Black);
            // The buttons are rebuilt first, then the centre icon is set from the new pen icon,
            // then the indicator is refreshed from the square menu's updated properties.
            squareMenuControl2.InitButtonUserControls();
            squareMenuControl2.SetSelectedCenterIcon(penSubMenu.IconImage);
            SetSquareMenuIndicatorSettings(squaremenu);
            // This check reads the application default settings, while the next one reads the
            // settings of the current window.
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle() == MenuStyle.ClassicMenu)
            {
                PSClassicMenuControl.UpdateClassicMenuButtonProperties(penSubMenu);
            }
            // In classic menu style with the BigPad2 pen on, every square menu is switched to
            // PenMode using these pen properties.
            if (settingsForCurrentWindow.PensoftAppSettings.getMenuStyle() == MenuStyle.ClassicMenu && IsBigPad2PenOn)
            {
                SetAllSquaremenuMode(SquareMenuMode.PenMode, squaremenu.squaremenuProperties);
            }
            UpdateStickyNote();
        }

        private static StylusTip GetStylusTip(PenPropertyEventArgs.PenType penType)
        {
            if (penType == PenPropertyEventArgs.PenType.Marker)
            {
                return StylusTip.Rectangle;
            }
            return StylusTip.Ellipse;
        }

        /// <summary>
        /// Unloads the submenu from all functions whenever a square menu exists for the sender,
        /// even when the event is neither closing nor a custom item. A closing event then zooms out
        /// all submenus and clears the flag; otherwise a custom item runs its linkage command with
        /// the item's registry path.
        /// </summary>
        private void GroupControl_OnGroupPropertyChanged(object sender, GroupPropertyEventAgs e)
        {
            GroupPropertyEventAgs custproperty = e;
            Squaremenu squaremenu = RetrieveSquareMenu((sender as GroupSubmenuControl).GetID());
            if (squaremenu != null)
            {
                UnloadSubmenuFromAllFunctions(squaremenu);
                if (custproperty.IsClosing)
                {
                    ZoomOutAllSubmenu();
                    custproperty.IsClosing = false;
                }
                else if (custproperty.isCustomitem)
                {
                    ExecuteCustomLinkageCommand(custproperty.customRegistryPath);
                }
            }
        }

        /// <summary>
        /// Handles eraser size changes, and also the sheet-clear request that arrives as an eraser
        /// size of -1.0. Sizes from the submenu are scaled by the current X scaling factor before
        /// they are stored on the square menu.
        /// </summary>
        private void EraserPropertySubMenu_EraserSizeChanged(object sender, BaseSMSubmenuPropertyChangedEventArgs e)
        {
            EraserEventArgs eraserAttr = e as EraserEventArgs;
            EraserSubmenuControl eraserSubMenu = sender as EraserSubmenuControl;
            // In classic menu style the window's local square menu is used; in any other style the
            // menu is looked up by the eraser submenu's id.
            Squaremenu squaremenu = localSquareMenu;
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle() != MenuStyle.ClassicMenu)
            {
                squaremenu = RetrieveSquareMenu(eraserSubMenu.GetID());
            }
            if (squaremenu == null || squaremenu.squareMenuControl == null)
            {
                return;
            }
            if (eraserAttr.IsClosing)
            {
                squaremenu.squareMenuControl.ZoomOut();
                eraserAttr.IsClosing = false;
                return;
            }
            SquareMenuMainControl squareMenuControl = squaremenu.squareMenuControl;
            squareMenuControl.Mode = squareMenuControl.Mode = SquareMenuMode.EraseMode;
            OutputControl outputControl = inputdynamicRenderer.GetOutputControl(eraserSubMenu.GetID());
            // A size of -1.0 runs the sheet clear instead of a resize. It then writes a real size
            // back into the args: the stored size as is if IsSizeExists accepts it, otherwise the
            // stored size divided by the scaling factor. For example, a stored 20 at scale 2 that
            // is not accepted becomes 10.
            if (eraserAttr.EraserSize == -1.0)
            {
                UnloadSubmenuFromAllFunctions(squaremenu);
                PerformClearSheet(outputControl);
                eraserAttr.EraserSize = eraserAttr.IsSizeExists(squaremenu.squaremenuProperties.EraserSize) ? squaremenu.squaremenuProperties.EraserSize : (squaremenu.squaremenuProperties.EraserSize / Globals.GetCurrentScalingFactor().X);
                return;
            }
            // The stored size is the submenu size times the X scaling factor, so 10 at a scale of
            // 1.5 stores 15 as both the current and the default eraser size.
            squaremenu.squaremenuProperties.EraserSize = eraserAttr.EraserSize * Globals.GetCurrentScalingFactor().X;
            squaremenu.squaremenuProperties.DefaultEraserSize = eraserAttr.EraserSize * Globals.GetCurrentScalingFactor().X;
            eraserSubMenu.SetSquaremenuIcon(System.Windows.Media.Brushes.Black, updateSquaremenuIcon: true);
            squareMenuControl.InitButtonUserControls();
            squareMenuControl.SetSelectedCenterIcon(eraserSubMenu.IconImage);
            SetSquareMenuIndicatorSettings(squaremenu);
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle() == MenuStyle.ClassicMenu)
            {
                PSClassicMenuControl.UpdateClassicMenuButtonProperties(eraserSubMenu);
            }
            // The eraser size is recomputed against the multitouch canvas's current X scale after
            // the stored size has changed.
            UpdateEraserSize(multitouchCanvas.GetCurrentScaleFactorX());
            // When an output control exists, its EraserUsedBy is non-zero, and neither BigPad pen
            // mode is on, EraserUsedBy is reset to -1.
            if (outputControl != null && outputControl.inputdynamicRenderer.EraserUsedBy != 0 && !IsBigPad2PenOn && !IsBigPad1PenOn)
            {
                outputControl.inputdynamicRenderer.EraserUsedBy = -1;
            }
            // The indicator settings are applied a second time after setDefaultSqareMenuSettings,
            // so the indicator matches the state those defaults leave behind.
            setDefaultSqareMenuSettings();
            SetSquareMenuIndicatorSettings(squaremenu);
        }

        /// <summary>
        /// Clears the current page only after the user answers Yes. Any other result, including
        /// closing the dialog, returns with nothing removed. The clear deletes the page's sticky
        /// notes, closes the open note, removes all canvas objects, logs usage, leaves search mode
        /// if results are active, and cancels any stroke in progress.
        /// </summary>
        private void PerformClearSheet(OutputControl outCtrl)
        {
            if (Globals.ShowPensoftMessage(PenSoft.Properties.Resources.ClearAllMsg, MessageBoxButton.YesNo, MessageBoxImage.Question, ((App)Application.Current).ActiveWindow) != MessageBoxResult.Yes)
            {
                return;
            }
            stickyNoteController.DeleteStickyNotesOnPage(currentPageId);
            CloseStickyNote();
            objectCanvas.RemoveAllObject();
            App.UsageLog.TrackGeneric("\"Sheet clear\" is executed");
            if (searchResultData != null)
            {
                ExitSearch();
            }
            // A null output control is accepted; the page is still cleared, but no stroke is
            // cancelled.
            if (outCtrl != null)
            {
                outCtrl.CancelCurrentStroke();
            }
        }

        /// <summary>
        /// Runs the sheet clear for the recycle menu. In square menu style the menu is then zoomed
        /// out whether or not the user confirmed the clear. Unlike the other handlers, this one
        /// does not null-check the square menu before the zoom.
        /// </summary>
        private void clearSheet_OnClearSheetSelected(object sender, BaseSMSubmenuPropertyChangedEventArgs e)
        {
            RecyclemenuControl recyclemenu = sender as RecyclemenuControl;
            OutputControl outputControl = inputdynamicRenderer.GetOutputControl(recyclemenu.Id);
            PerformClearSheet(outputControl);
            Squaremenu squaremenu = RetrieveSquareMenu(recyclemenu.Id);
            if (MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.getMenuStyle())
            {
                squaremenu.squareMenuControl.ZoomOut();
            }
        }

        /// <summary>
        /// Closing hides the magnifier. Otherwise the background is refreshed, and then either the
        /// ratio and size are applied and the menu zooms out, or the magnifier is hidden when
        /// showMagnifier is false. This path does not itself make the panel visible.
        /// </summary>
        private void magnifierControl_OnMagnifierPropertyChanged(object sender, BaseSMSubmenuPropertyChangedEventArgs e)
        {
            MagnifierControl magnifier = sender as MagnifierControl;
            MagnifierControl.MagnifierPropertyEventArgs magnifierProp = e as MagnifierControl.MagnifierPropertyEventArgs;
            Squaremenu squaremenu = RetrieveSquareMenu(magnifier.Id);
            if (squaremenu == null || squaremenu.squareMenuControl == null)
            {
                return;
            }
            if (magnifierProp.IsClosing)
            {
                SetMagnifierVisibility(visibilityFlag: false);
            }
            else
            {
                SetMagnifierBackground();
                if ((e as MagnifierControl.MagnifierPropertyEventArgs).showMagnifier)
                {
                    SetMagnifierRatio();
                    SetMagnifierSize();
                    squaremenu.squareMenuControl.ZoomOut();
                }
                else
                {
                    SetMagnifierVisibility(visibilityFlag: false);
                }
            }
        }

        /// <summary>
        /// Does nothing when MagnifierPanel or MagnifierBrush is null, and any exception inside
        /// ends the method silently. A true flag shows the magnifier; a false flag restores the
        /// menus' modes and hides it.
        /// </summary>
        private void SetMagnifierVisibility(bool visibilityFlag)
        {
            try
            {
                if (MagnifierPanel != null && MagnifierBrush != null)
                {
                    // Showing sets Magnifier as the operational mode, disables the area eraser,
                    // refreshes the background and points the brush at multitouchCanvas, so the
                    // magnifier renders that canvas.
                    if (visibilityFlag)
                    {
                        MagnifierPanel.Visibility = Visibility.Visible;
                        SetOperationalMode(SquareMenuMode.Magnifier, 0);
                        drawingCanvas.SetIsAreaEraserEnabled(false);
                        SetMagnifierBackground();
                        MagnifierBrush.Visual = multitouchCanvas;
                        // Only the mouse's square menu receives the Magnifier mode and the
                        // magnifier submenu's icon; the -1 and false arguments are passed as they
                        // stand.
                        Squaremenu squaremenu = RetrieveSquareMenu(((App)Application.Current).MOUSE_ID);
                        if (squaremenu != null)
                        {
                            squaremenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.Magnifier, -1, false, squaremenu.subMenuControlList[Squaremenu.SubSquareMenu.Magnifier].IconImage);
                        }
                        return;
                    }
                    Squaremenu squaremenu2 = RetrieveSquareMenu(((App)Application.Current).MOUSE_ID);
                    // With the BigPad2 pen on, and either the panel visible or any listed menu
                    // still in Magnifier mode, every menu with a positive key re-applies its own
                    // current mode. A local menu in Magnifier mode takes the mode of each such
                    // menu in turn, so it ends with the mode of the last one visited.
                    if (IsBigPad2PenOn && (MagnifierPanel.Visibility == Visibility.Visible || (from p in ((App)Application.Current).squareMenuList
                                                                                                where p.Value != null && p.Value.squareMenuControl.Mode == SquareMenuMode.Magnifier
                                                                                                select p).Any()))
                    {
                        foreach (KeyValuePair<int, Squaremenu> squareMenu in ((App)Application.Current).squareMenuList)
                        {
                            if (squareMenu.Key > 0 && squareMenu.Value != null)
                            {
                                squareMenu.Value.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.Value.squareMenuControl.Mode);
                                if (localSquareMenu != null && localSquareMenu.squareMenuControl.Mode == SquareMenuMode.Magnifier)
                                {
                                    localSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.Value.squareMenuControl.Mode);
                                }
                            }
                        }
                    }
                    else if (squaremenu2 != null && squaremenu2.squareMenuControl != null && MagnifierPanel.Visibility == Visibility.Visible && squaremenu2.squareMenuControl.Mode != SquareMenuMode.PreviousMode)
                    {
                        squaremenu2.squareMenuControl.SetSquareMenuCurrentMode(squaremenu2.squareMenuControl.Mode);
                    }
                    // Hiding reverses the show steps: the panel collapses, the area eraser is
                    // enabled again and the brush is detached from the canvas.
                    MagnifierPanel.Visibility = Visibility.Collapsed;
                    drawingCanvas.SetIsAreaEraserEnabled(true);
                    MagnifierBrush.Visual = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Dispatches on the sheet property type. Colour, image and size changes do nothing unless
        /// at least one sheet is selected. A non-closing event previews on the current page only; a
        /// closing event applies to every selected sheet. After the switch, every event refreshes
        /// the page index, the current page thumbnail and the cache.
        /// </summary>
        private void SheetPropertySubmenuControl_OnSheetPropertyAttributeChanged(object sender, BaseSMSubmenuPropertyChangedEventArgs e)
        {
            SheetPropertyEventArgs sheetPropEventArgs = e as SheetPropertyEventArgs;
            SheetPropertySubmenuControl sheetpropertySubMenuControl = sender as SheetPropertySubmenuControl;
            Squaremenu squaremenu = RetrieveSquareMenu((sender as SheetPropertySubmenuControl).Id);
            switch (sheetPropEventArgs.sheetpropertytype)
            {
                case SheetPropertyEventArgs.SheetPropertyType.None:
                    // A closing event with no property type zooms the menu out, except in the two
                    // background-image modes, where the menu stays as it is.
                    if (sheetPropEventArgs.IsClosing && squaremenu.squareMenuControl.Mode != SquareMenuMode.SheetBackgroundImageMode && squaremenu.squareMenuControl.Mode != SquareMenuMode.SheetBackgroundImageOpened)
                    {
                        squaremenu.squareMenuControl.ZoomOut();
                    }
                    break;
                case SheetPropertyEventArgs.SheetPropertyType.SheetBgColor:
                    if (selectedSheets != null && selectedSheets.Count > 0)
                    {
                        // On close the colour is written to every selected sheet; in Tokoroten
                        // mode all pages are closed first and the multi-sheet view is reopened
                        // afterwards.
                        if (sheetPropEventArgs.IsClosing)
                        {
                            if (((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten)
                            {
                                CloseallPages();
                                SetSheetBackgroundColor(sheetPropEventArgs);
                                HandleMultiSheetOpenInTokorotenMode();
                            }
                            else
                            {
                                SetSheetBackgroundColor(sheetPropEventArgs);
                            }
                        }
                        else
                        {
                            // A non-closing colour change is a preview on the current page: the
                            // canvas, the sticky-note preview and the page thumbnail are updated.
                            objectCanvas.SetBackgroundColor(sheetPropEventArgs.BackgroundSelectedColor);
                            noteController.UpdateStickynoteImagePreview(currentPageId);
                            PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize), objectCanvas.GetPageIndex());
                        }
                        squaremenu.squareMenuControl.ZoomOut();
                    }
                    break;
                case SheetPropertyEventArgs.SheetPropertyType.SheetBgImage:
                    // Transparent mode with screen capture unchecked removes the background image
                    // by setting it to null with Center fit. On close this happens on each
                    // selected sheet, and otherwise on the current page.
                    if (IsTransparent && !sheetpropertySubMenuControl.BgScreenCaptureCheckbox.IsChecked.Value)
                    {
                        if (selectedSheets != null && selectedSheets.Count > 0)
                        {
                            if (sheetPropEventArgs.IsClosing)
                            {
                                foreach (PageId item2 in selectedSheets)
                                {
                                    objectCanvas.ClosePage(true);
                                    currentPageId = item2;
                                    objectCanvas.OpenPage(currentPageId);
                                    objectCanvas.SetBackgroundImage(null, Sharp.RenbeTix.SHPenData.Types.FitTypes.Center);
                                    PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(item2, pageThumbnailSize), objectCanvas.GetPageIndex());
                                }
                            }
                            else
                            {
                                objectCanvas.SetBackgroundImage(null, Sharp.RenbeTix.SHPenData.Types.FitTypes.Center);
                                PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize), objectCanvas.GetPageIndex());
                            }
                            squaremenu.squareMenuControl.ZoomOut();
                        }
                    }
                    else if (!IsTransparent && !sheetpropertySubMenuControl.BgImageCheckbox.IsChecked.Value)
                    {
                        RetainBackgroundImage();
                        _ = App.DefaultSettings.PensoftAppSettings.ShowGridLines;
                        BackgroundSettingWhite white = new BackgroundSettingWhite(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground);
                        // The default background is used when the chosen colour is (254,254,254)
                        // and equals the default, or when it is fully transparent (ARGB 0,0,0,0);
                        // any other choice is used directly. For example, a transparent selection
                        // falls back to the default background.
                        if ((sheetPropEventArgs.BackgroundSelectedColor == System.Windows.Media.Color.FromRgb(254, 254, 254) && System.Windows.Media.Color.FromRgb(254, 254, 254) == App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground) || sheetPropEventArgs.BackgroundSelectedColor == System.Windows.Media.Color.FromArgb(0, 0, 0, 0))
                        {
                            white = new BackgroundSettingWhite(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground);
                        }
                        else
                        {
                            white = new BackgroundSettingWhite(sheetPropEventArgs.BackgroundSelectedColor);
                        }
                        if (selectedSheets != null && selectedSheets.Count > 0)
                        {
                            // On close every selected sheet is cleared to the whiteboard and the
                            // menu zooms out; a non-closing event only previews on the current
                            // page, and the menu stays open.
                            if (sheetPropEventArgs.IsClosing)
                            {
                                if (((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten)
                                {
                                    CloseallPages();
                                    ClearBackgroundImageForWhiteboard(white);
                                    HandleMultiSheetOpenInTokorotenMode();
                                }
                                else
                                {
                                    ClearBackgroundImageForWhiteboard(white);
                                }
                                squaremenu.squareMenuControl.ZoomOut();
                            }
                            else
                            {
                                objectCanvas.SetWhiteBoard(white);
                                PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize), objectCanvas.GetPageIndex());
                            }
                        }
                    }
                    else if (selectedSheets != null && selectedSheets.Count > 0)
                    {
                        // In the remaining cases an image is applied. On close it goes to every
                        // selected sheet, the menu zooms out, and the background image is checked
                        // again.
                        if (sheetPropEventArgs.IsClosing)
                        {
                            if (((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten)
                            {
                                CloseallPages();
                                SetBackgroundImageForWhiteBoard(sheetPropEventArgs, sheetpropertySubMenuControl);
                                HandleMultiSheetOpenInTokorotenMode();
                            }
                            else
                            {
                                SetBackgroundImageForWhiteBoard(sheetPropEventArgs, sheetpropertySubMenuControl);
                            }
                            squaremenu.squareMenuControl.ZoomOut();
                            CheckForBackGroundImage();
                        }
                        else if (IsTransparent && !sheetpropertySubMenuControl.BgImageCheckbox.IsChecked.Value && selectedSheets != null && selectedSheets.Count > 0)
                        {
                            SetBackgroundImageForWhiteBoard(sheetPropEventArgs, sheetpropertySubMenuControl);
                        }
                        else
                        {
                            UpdateSheetBackgroundImage(sheetPropEventArgs, sheetpropertySubMenuControl, currentPageId);
                        }
                    }
                    // Sheet expansion is enabled exactly when the image checkbox is unchecked, and
                    // this runs for every image event, even when no sheets are selected.
                    EnableOrDisableSheetExpansionFeature(!sheetpropertySubMenuControl.BgImageCheckbox.IsChecked.Value);
                    break;
                case SheetPropertyEventArgs.SheetPropertyType.SheetSize:
                    // The new size must be a number, not double.MaxValue, and positive on both
                    // axes; for example, a 0×600 size or a NaN height is ignored.
                    if (selectedSheets != null && selectedSheets.Count > 0 && !double.IsNaN(sheetPropEventArgs.NewSheetSize.Width) && !double.IsNaN(sheetPropEventArgs.NewSheetSize.Height) && sheetPropEventArgs.NewSheetSize.Width != double.MaxValue && sheetPropEventArgs.NewSheetSize.Height != double.MaxValue && sheetPropEventArgs.NewSheetSize.Width > 0.0 && sheetPropEventArgs.NewSheetSize.Height > 0.0)
                    {
                        if (sheetPropEventArgs.IsClosing)
                        {
                            if (((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten)
                            {
                                CloseallPages();
                                SetSheetSizeForWhiteBoard(sheetPropEventArgs);
                                HandleMultiSheetOpenInTokorotenMode();
                            }
                            else
                            {
                                SetSheetSizeForWhiteBoard(sheetPropEventArgs);
                            }
                            squaremenu.squareMenuControl.ZoomOut();
                        }
                        else
                        {
                            // In preview, the current page's bookmark size is reset only when the
                            // page size actually changes, and the canvas is then expanded and
                            // rescaled.
                            if (!noteController.GetPageData(currentPageId).PageSize.Equals(sheetPropEventArgs.NewSheetSize))
                            {
                                bookMarkController.ResetBookMarkSize(currentPageId);
                            }
                            panWindowCtrl_ExpandSheetSizeChanged(sheetPropEventArgs);
                            multitouchCanvas.RescaleCanvasVisaully();
                        }
                        if (!sheetPropEventArgs.IsClosing)
                        {
                            // In preview, each sticky note is shifted by PageOffset. A note at or
                            // past the top or left edge, or whose left/top plus 300 exceeds the
                            // new size, is moved to a diagonal slot at 35 times the counter, and
                            // the counter increases per move. The first moved note goes to (35,35)
                            // and the second to (70,70). Both checks can fire for one note, using
                            // two slots.
                            int stickyNoteIndex = 1;
                            (from PenSoft.StickyNotes.View.StickyNoteView view in multitouchCanvas.Children.OfType<PenSoft.StickyNotes.View.StickyNoteView>() select view).ToList().ForEach(delegate (PenSoft.StickyNotes.View.StickyNoteView stickynoteView)
                            {
                                double left = Canvas.GetLeft(stickynoteView);
                                double top = Canvas.GetTop(stickynoteView);
                                left += sheetPropEventArgs.PageOffset.X;
                                top += sheetPropEventArgs.PageOffset.Y;
                                int newSheetSize;
                                if (left <= 0.0 || top <= 0.0)
                                {
                                    left = 35 * stickyNoteIndex;
                                    top = 35 * stickyNoteIndex;
                                    newSheetSize = stickyNoteIndex;
                                    stickyNoteIndex = newSheetSize + 1;
                                }
                                if (left + 300.0 > sheetPropEventArgs.NewSheetSize.Width || top + 300.0 > sheetPropEventArgs.NewSheetSize.Height)
                                {
                                    left = 35 * stickyNoteIndex;
                                    top = 35 * stickyNoteIndex;
                                    newSheetSize = stickyNoteIndex;
                                    stickyNoteIndex = newSheetSize + 1;
                                }
                                Canvas.SetLeft(stickynoteView, left);
                                Canvas.SetTop(stickynoteView, top);
                                // The note's new canvas position is written back to the sticky
                                // note controller so the stored data matches the view.
                                stickyNoteController.SetStickyNotePositionData(stickynoteView);
                            });
                        }
                    }
                    break;
                case SheetPropertyEventArgs.SheetPropertyType.SheetPropWinDragStarted:
                    // The drawing canvas is disabled while the sheet property window is dragged
                    // and enabled again when the drag completes.
                    drawingCanvas.IsEnabled = false;
                    break;
                case SheetPropertyEventArgs.SheetPropertyType.SheetPropWinDragCompleted:
                    drawingCanvas.IsEnabled = true;
                    break;
                case SheetPropertyEventArgs.SheetPropertyType.Close:
                    CheckForBackGroundImage();
                    break;
            }
            sheetPropEventArgs = null;
            UpdatePageIndexDetails();
            // The thumbnail is refreshed with a default (0×0) size for a valid current page; in
            // transparent mode this is skipped while createNewWindow is set.
            if (IsTransparent)
            {
                if (IsCurrentPageValid(currentPageId) && !createNewWindow)
                {
                    System.Windows.Size pageSize = default(System.Windows.Size);
                    PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(currentPageId, pageSize), objectCanvas.GetPageIndex());
                }
            }
            else if (IsCurrentPageValid(currentPageId))
            {
                System.Windows.Size pageSize = default(System.Windows.Size);
                PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(currentPageId, pageSize), objectCanvas.GetPageIndex());
            }
            CreateCacheWithoutErasableImage();
        }

        /// <summary>
        /// Resizes each selected sheet whose size differs from the new size and skips the rest. For
        /// each resized sheet it opens the page, sets the size with the origin at the negated
        /// PageOffset, updates the thumbnail, and reopens the page before resetting and rescaling
        /// the canvas. An offset of (20,10) gives an origin of (-20,-10). currentPageId ends at the
        /// last resized sheet, or stays unchanged if none differ.
        /// </summary>
        private void SetSheetSizeForWhiteBoard(SheetPropertyEventArgs sheetPropEventArgs)
        {
            foreach (PageId item in selectedSheets)
            {
                if (noteController.GetPageData(item).PageSize == sheetPropEventArgs.NewSheetSize)
                {
                    continue;
                }
                objectCanvas.ClosePage(true);
                currentPageId = item;
                objectCanvas.OpenPage(currentPageId);
                objectCanvas.SetPageSize(new System.Windows.Point(-sheetPropEventArgs.PageOffset.X, -sheetPropEventArgs.PageOffset.Y), sheetPropEventArgs.NewSheetSize);
                PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(item, pageThumbnailSize), objectCanvas.GetPageIndex());
                objectCanvas.ClosePage(true);
                objectCanvas.OpenPage(currentPageId);
                ResetCanvasSize();
                multitouchCanvas.RescaleCanvasVisaully();
            }
        }

        /// <summary>
        /// Opens each selected sheet and applies the image to it. The loop stops at the first sheet
        /// for which UpdateSheetBackgroundImage returns false, which happens on the temp-file
        /// restore path. Later sheets are left untouched, and currentPageId stays at the sheet
        /// where the loop stopped.
        /// </summary>
        private void SetBackgroundImageForWhiteBoard(SheetPropertyEventArgs sheetPropEventArgs, SheetPropertySubmenuControl sheetpropertySubMenuControl)
        {
            foreach (PageId selectedSheet in selectedSheets)
            {
                objectCanvas.ClosePage(true);
                currentPageId = selectedSheet;
                objectCanvas.OpenPage(currentPageId);
                if (!UpdateSheetBackgroundImage(sheetPropEventArgs, sheetpropertySubMenuControl, currentPageId))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Opens each selected sheet in turn, sets the whiteboard background on it and refreshes
        /// its thumbnail; currentPageId ends at the last selected sheet.
        /// </summary>
        private void ClearBackgroundImageForWhiteboard(BackgroundSettingWhite white)
        {
            foreach (PageId selectedSheet in selectedSheets)
            {
                objectCanvas.ClosePage(true);
                currentPageId = selectedSheet;
                objectCanvas.OpenPage(currentPageId);
                objectCanvas.SetWhiteBoard(white);
                PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(selectedSheet, pageThumbnailSize), objectCanvas.GetPageIndex());
            }
        }

        /// <summary>
        /// Opens each selected sheet in turn and sets the colour, then refreshes that sheet's
        /// sticky-note preview and thumbnail.
        /// </summary>
        private void SetSheetBackgroundColor(SheetPropertyEventArgs sheetPropEventArgs)
        {
            foreach (PageId selectedSheet in selectedSheets)
            {
                objectCanvas.ClosePage(true);
                currentPageId = selectedSheet;
                objectCanvas.OpenPage(currentPageId);
                objectCanvas.SetBackgroundColor(sheetPropEventArgs.BackgroundSelectedColor);
                noteController.UpdateStickynoteImagePreview(selectedSheet);
                PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(selectedSheet, pageThumbnailSize), objectCanvas.GetPageIndex());
            }
        }

        /// <summary>
        /// Checks its cases in order: a new image with a non-zero fit is applied; a temp file with
        /// no page image is restored and deleted; an existing page image is re-applied; with
        /// neither, the preview is cleared. The temp lookup and page data use currentPageId, not
        /// the id argument. Only the temp-file path returns false, and it skips the preview and
        /// thumbnail updates.
        /// </summary>
        private bool UpdateSheetBackgroundImage(SheetPropertyEventArgs sheetPropEventArgs, SheetPropertySubmenuControl sheetpropertySubMenuControl, PageId id)
        {
            try
            {
                // A page with no temp-file entry throws on the dictionary lookup, and the path
                // becomes null; File.Exists(null) returns false, so the temp-file branches are
                // skipped.
                tempPath = lstOfTempFiles[currentPageId.Value.ToString()].ImageFilePath;
            }
            catch
            {
                tempPath = null;
            }
            PageData pageData = noteController.GetPageData(currentPageId);
            if (sheetPropEventArgs.SheetBgImage != null && sheetPropEventArgs.BackgroundSelectedImage != 0)
            {
                objectCanvas.SetBackgroundImage(sheetPropEventArgs.SheetBgImage, sheetPropEventArgs.BackgroundSelectedImage);
            }
            else if (File.Exists(tempPath) && pageData.Background.BgImage == null)
            {
                using (FileStream fs = new FileStream(tempPath, FileMode.Open))
                {
                    BitmapImage img = new BitmapImage();
                    img.BeginInit();
                    // OnLoad makes the bitmap read the whole stream during EndInit, so the image
                    // stays usable after the using block closes the file.
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.StreamSource = fs;
                    img.EndInit();
                    bgFitType = lstOfTempFiles[currentPageId.Value.ToString()].ImageFitType;
                    // The fit-type index and image are set between the unregister and register
                    // calls, so the selection-changed handler is detached while the code changes
                    // the index.
                    sheetpropertySubMenuControl.UnRegisterSelectionChangedFitType();
                    sheetpropertySubMenuControl.SetSheetBackGroundImageIndex(bgFitType);
                    objectCanvas.SetBackgroundImage(img, bgFitType);
                    sheetpropertySubMenuControl.imgBackgroundImage.Source = img;
                    sheetpropertySubMenuControl.RegisterSelectionChangedFitType();
                }
                try
                {
                    // The dictionary entry is removed only if the file is really gone after
                    // Delete; any failure is rethrown as a System SHPenException.
                    if (File.Exists(tempPath))
                    {
                        File.Delete(tempPath);
                        if (!File.Exists(tempPath))
                        {
                            lstOfTempFiles.Remove(currentPageId.Value.ToString());
                        }
                    }
                }
                catch (Exception inner)
                {
                    throw new SHPenException(SHPenException.Errors.System, inner.InnerException);
                }
                return false;
            }
            else if (pageData != null && pageData.Background.BgImage != null)
            {
                sheetpropertySubMenuControl.ImageTextBox.Text = "";
                sheetpropertySubMenuControl.UnRegisterSelectionChangedFitType();
                // A non-zero selected fit overrides the page's stored fit; zero means the image is
                // re-applied with the fit already stored on the page.
                if (sheetPropEventArgs.BackgroundSelectedImage != 0)
                {
                    objectCanvas.SetBackgroundImage(pageData.Background.BgImage.Bitmap, sheetPropEventArgs.BackgroundSelectedImage);
                    sheetpropertySubMenuControl.SetSheetBackGroundImageIndex(sheetPropEventArgs.BackgroundSelectedImage);
                }
                else
                {
                    objectCanvas.SetBackgroundImage(pageData.Background.BgImage.Bitmap, pageData.Background.BgFitType);
                    sheetpropertySubMenuControl.SetSheetBackGroundImageIndex(pageData.Background.BgFitType);
                }
                sheetpropertySubMenuControl.RegisterSelectionChangedFitType();
            }
            else if (!File.Exists(tempPath) && pageData.Background.BgImage == null)
            {
                sheetpropertySubMenuControl.imgBackgroundImage.Source = null;
            }
            // Every path except the temp-file restore ends here, updating the sticky-note preview
            // and thumbnail for the id argument.
            noteController.UpdateStickynoteImagePreview(id);
            PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(id, pageThumbnailSize), objectCanvas.GetPageIndex());
            return true;
        }
    }
}
