/*
 * Pastes clipboard content onto the current note page and opens submenus chosen from the "All
 * Function" menu. PerformPasteOperation asks SHPenController which kind of clipboard data is held.
 * It then builds a text object, an image object or a pasted object set at the point from
 * PasteImageAtCurrentDisplay, narrows hitObjects to the new objects and passes them to
 * TransformSelectedObject. The all-function handler moves the chosen submenu onto UICanvas,
 * unloads the other submenus, works out where the submenu should appear, loads it and updates the
 * owning square menu's mode. objectCanvas, hitObjects and the square menus are window state that
 * both paths read and change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using LibDCOSetting;
using LibProgressWindow;
using PenSoft.Properties;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using SquareMenu;
using WPAPI = System.Windows.Automation;
using Point = System.Windows.Point;
using Clipboard = System.Windows.Clipboard;
using Vector = System.Windows.Vector;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {

        /// <summary>
        /// Pastes at the current display position using the square menu's font settings for text,
        /// then selects the created objects and stops the pen timers.
        /// </summary>
        private void PerformPasteOperation(Squaremenu squareMenu)
        {


            // Nothing is pasted while the canvas reports a page index of zero or less.
            if (0 >= objectCanvas.GetPageIndex())
            {
                return;
            }

            // These are declared outside the switch because the selection step below reads
            // objectIds and may need objectId to remove a text object that was just created.
            Rect rect = new Rect();
            Collection<ObjectId> objectIds = null;
            ObjectId objectId = null;

            Point pTextPasteLoc = new Point();
            // Each case also checks that the system clipboard holds the matching format; if it
            // does not, nothing is created and objectIds stays null.
            switch (SHPenController.GetInstance().GetClipboardDataType())
            {
                case ClipboardDataTypes.Text:
                    if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Text))
                    {
                        // When the square menu carries no font settings, a default
                        // FontPropertyEventArgs supplies them.
                        FontPropertyEventArgs args = squareMenu.fontPropertyEventArgs ?? new FontPropertyEventArgs();
                        var textContent = SHPenController.GetInstance().GetClipboardTextData();
                        var textInfo = new TextInfoData();
                        textInfo.FontName = args.fontName;
                        textInfo.FontColor = args.fontColor;
                        textInfo.FontSize = args.fontSize;
                        textInfo.BackgroundColor = args.fontBackgroundColor;
                        textInfo.FontItalic = args.fontItalic;
                        textInfo.FontBold = args.fontBlock;
                        textInfo.FontUnderline =  args.fontUnderline;
                        textInfo.Opacity = args.fontOpacity;
                        textInfo.Text = textContent;
                        // The text is always measured with bold weight and expanded stretch,
                        // whatever the chosen style, and that measured size is the base of the
                        // box.
                        Size tbsize = Globals.MeasureString(textInfo.Text, new FontFamily(textInfo.FontName), FontStyles.Normal, FontWeights.Bold, FontStretches.Expanded, textInfo.FontSize);
                        var pageSize = noteController.GetPageData(currentPageId).PageSize;
                        var realScale = objectCanvas.GetScale();

                        // The measured size is scaled by the canvas scale and then padded by
                        // fractions of the font size. For example, 100x30 at scale 1 with size 20
                        // gives 110 wide and 44 high; bold adds 2 and italic adds 5 to the width,
                        // and underline adds 1 to the height.
                        var realObjectHeight = tbsize.Height * realScale;
                        var realObjectWidth = tbsize.Width * realScale;

                        realObjectHeight += args.fontSize * 0.7;
                        realObjectWidth += args.fontSize * 0.5;

                        if (args.fontBlock)
                        {
                            realObjectWidth += args.fontSize * 0.1;
                        }
                        if (args.fontItalic)
                        {
                            realObjectWidth += args.fontSize * 0.25;
                        }

                        if (args.fontUnderline)
                        {
                            realObjectHeight += args.fontSize * 0.05;
                        }

                        // The same paste point routine places all three kinds of content.
                        pTextPasteLoc = PasteImageAtCurrentDisplay();

                        try
                        {
                            // Only the height is checked against the page. A box taller than the
                            // page shows an error and returns before any object is created.
                            if (realObjectHeight > pageSize.Height)
                            {
                                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.TextPasteErrorMsg, MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }

                            rect = new Rect(pTextPasteLoc.X, pTextPasteLoc.Y, realObjectWidth, realObjectHeight);
                            textInfo.Rectangle = rect;
                              // The text object is created with the padded rectangle, which is
                              // also stored in textInfo.
                              objectId = objectCanvas.CreateTextObject(textInfo, rect);
                            objectIds = new Collection<ObjectId>();
                            objectIds.Add(objectId);
                        }
                        catch (Exception ex)
                        {

                        }


                    }
                    // Any exception while creating the text is swallowed, which leaves objectIds
                    // null.
                    break;

                case ClipboardDataTypes.Bitmap:
                    if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Bitmap))
                    {
                        // Asks whether one more image object may be created; otherwise the image
                        // limit message is shown.
                        if (objectCanvas.CanCreateImageObject(1))
                        {
                            BitmapSource bitmapSource = Clipboard.GetImage();

                            // The clipboard bitmap is re-encoded as JPEG into memory. BitmapImage
                            // then reads from a new MemoryStream over a copy of those bytes, so
                            // closing memoryStream afterwards leaves the image's own stream open.
                            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                            MemoryStream memoryStream = new MemoryStream();
                            BitmapImage bImg = new BitmapImage();

                            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                            encoder.Save(memoryStream);

                            bImg.BeginInit();
                            bImg.StreamSource = new MemoryStream(memoryStream.ToArray());
                            bImg.EndInit();

                            memoryStream.Close();

                            // WaitCursor is shown while the image object is built and is disposed
                            // when the block ends.
                            using (new WaitCursor())
                            {
                                try
                                {

                                    double imageScale = objectCanvas.GetScale();
                                    pTextPasteLoc = PasteImageAtCurrentDisplay();

                                    // The scale comes from the page size and canvas scale. The
                                    // target rectangle is the pixel size times that scale, so an
                                    // 800x600 image at 0.5 becomes 400x300 at the paste point. The
                                    // clipping rectangle covers every pixel, so the whole image is
                                    // shown.
                                    double bscale = Globals.GetBitmapScale(bImg, objectCanvas.GetPageSize(), imageScale, false);

                                    var rectangle = new Rect(new Point(pTextPasteLoc.X, pTextPasteLoc.Y), new System.Windows.Size(bImg.PixelWidth * bscale, bImg.PixelHeight * bscale));
                                    var clippingRectangle = new Rect(new Point(0, 0), new System.Windows.Size(bImg.PixelWidth, bImg.PixelHeight));
                                    ImageInfoData imageInfo = new ImageInfoData(rectangle, bscale, bscale, clippingRectangle);

                                    objectIds = new Collection<ObjectId>();

                                    objectIds.Add(objectCanvas.CreateImageObject(imageInfo, bImg, true, true));
                                }
                                catch (Exception ex)
                                {

                                }
                            }


                        }
                        else
                        {
                            // Display Error
                            Globals.ShowPensoftMessage(PenSoft.Properties.Resources.MaxImageLimitReached, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    // Exceptions from image creation are swallowed, which leaves objectIds null or
                    // empty.
                    break;
                // Objects are pasted at the paste point, and the canvas returns the ids of the
                // copies.
                case ClipboardDataTypes.Object:
                    {
                        try
                        {
                            pTextPasteLoc = PasteImageAtCurrentDisplay();
                            objectIds = objectCanvas.PasteObject(pTextPasteLoc);
                        }
                        catch (SHPenException spe)
                        {
                            // Only ObjectCountOver is reported, after the progress window is
                            // hidden. Other SHPenException codes are ignored, and exceptions of
                            // other types propagate.
                            if (SHPenException.Errors.ObjectCountOver == spe.ErrorCode)
                            {
                                LibProgressWindow.LibProgressWindow.HideProgressWindow(true);
                                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.MaxImageLimitReached, MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                    break;

            }
            try
            {
                // hitObjects is replaced only when at least one object was created; otherwise it
                // keeps its earlier content.
                if (objectIds != null && objectIds.Count > 0)
                    hitObjects = objectCanvas.GetOperationObject(objectIds);
            }
            catch (Exception ex)
            {
                // If selecting a new text object fails, that object is removed again and an error
                // is shown. Failures for other kinds are ignored and processing continues.
                if (SHPenController.GetInstance().GetClipboardDataType() == ClipboardDataTypes.Text)
                {
                    objectCanvas.RemoveObject(new Collection<ObjectId> { objectId });
                    Globals.ShowPensoftMessage(PenSoft.Properties.Resources.TextPasteErrorMsg, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            // With several hit objects, only the first is kept when there are no new ids.
            // Otherwise only objects whose Id is among the new ids are kept, so entries A, B and C
            // with new ids {B} leave just B.
            if (hitObjects.Count > 1)
            {
                if (objectIds == null)
                {
                    ObjectInfoData objectdata = new ObjectInfoData();
                    objectdata = hitObjects[0];
                    hitObjects.Clear();
                    hitObjects.Add(objectdata);
                }
                else
                {
                    List<ObjectInfoData> Hitobjectslist = new List<ObjectInfoData>();
                    foreach (ObjectInfoData data in hitObjects)
                    {
                        if (objectIds.Contains(data.Id))
                            Hitobjectslist.Add(data);
                    }
                    hitObjects.Clear();
                    foreach (ObjectInfoData data in Hitobjectslist)
                    {
                        hitObjects.Add(data);
                    }
                }
            }
            // The result is handed to TransformSelectedObject with the square menu's device id,
            // then the paste is logged and all pen timers are stopped.
            TransformSelectedObject(objectIds, squareMenu.squareMenuControl.DeviceId);
            App.UsageLog.TrackGeneric("\"Paste\" is executed");
            StopAllPenTimers(true);

        }


        #region ViewModeControls_Event_handlers

        /// <summary>
        /// When a view mode property changes, the pending strokes are committed
        /// to the canvas and the square menu is zoomed out
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ViewModeControl_OnViewModePropertyChanged(object sender, ViewModeControlEventArgs e)
        {
            // The square menu bound to the mouse id is used; if none exists, the handler does
            // nothing.
            Squaremenu squareMenu = RetrieveSquareMenu(((App)System.Windows.Application.Current).MOUSE_ID);

            if (squareMenu != null)
            {
                var control = squareMenu.squareMenuControl;
                // Temporary strokes are taken from the output control of that menu's device.
                PenTimer.StopTimerAndSetTemporaryStrokesToCanvas(inputdynamicRenderer.GetOutputControl(squareMenu.squareMenuControl.DeviceId), objectCanvas.drawingCanvas, null, true);
                squareMenu.squareMenuControl.ZoomOut();
            }

        }

        #endregion


        #region Squaremenu_event_handlers

        /// <summary>
        /// Defined as an event in Squaremenu Control. This is called when a menu in 
        /// "All Function" is selected. Once we select a menu in all function, then only
        /// the corresponding submenu control as it's parameter will be loaded into the canvas.
        /// In the case of this event as it's sender we will be getting a icon image. A list
        /// containing all submenus is also passed and so as pos-y which is nothing but position
        /// for header in submenu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="squareMenuControlList"></param>
        /// <param name="SelectedSubmenuControl"></param>
        /// <param name="posy"></param>
        void SquareMenuControl_OnallfunctionsubmenuClick(object sender, IDictionary<Squaremenu.SubSquareMenu, SquareMenu.ISMSubmenuControl> squareMenuControlList, ISMSubmenuControl SelectedSubmenuControl, double posy, int id = 0)
        {

            // The width used to place the submenu starts as the all-function menu's width and may
            // be widened for PDF option items below.
            double submenuWidth = (sender as FrameworkElement).ActualWidth;

            if (SelectedSubmenuControl != null)
            {

                FrameworkElement SubMenu = SelectedSubmenuControl as FrameworkElement;
                // With BigPad2 on, a submenu hosted in another panel is detached first, because a
                // WPF element may have only one parent. It is then added to UICanvas only if
                // absent, so repeated selections do not add it twice.
                if (IsBigPad2PenOn && SubMenu.Parent != null && SubMenu.Parent != UICanvas)
                {

                    ((Panel)SubMenu.Parent).Children.Remove(SubMenu);

                }

                if (!this.UICanvas.Children.Contains(SubMenu))
                {
                    this.UICanvas.Children.Add(SubMenu);
                }
                // IsSaveQuit is cleared whenever a submenu is selected.
                IsSaveQuit = false;
                // Every other loaded submenu except the all-function one is unloaded, working on a
                // snapshot of the dictionary.
                squareMenuControlList.ToList().ForEach(p =>
                {

                    if (p.Value != null && p.Value != SelectedSubmenuControl &&
                    p.Key != Squaremenu.SubSquareMenu.AllFunction)
                    {

                        p.Value.UnloadSubmenu();

                    }
                });


                SetCursor(SelectedSubmenuControl.SubmenuCursor);
                Point cursorPos = new Point();
                // The anchor is the right edge of the all-function menu at height posy. It is
                // transformed to the active window when BigPad2 is on, and to this window
                // otherwise.
                if (IsBigPad2PenOn)
                {
                    cursorPos = (sender as UIElement).TransformToAncestor(((App)System.Windows.Application.Current).ActiveWindow).Transform(new
               Point((sender as FrameworkElement).ActualWidth, posy));
                }
                else
                {
                    cursorPos = (sender as UIElement).TransformToAncestor(this).Transform(new
               Point((sender as FrameworkElement).ActualWidth, posy));
                }
                // The classic menu style needs its own horizontal placement for dynamic forms and
                // PDF option items.
                if (settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                {


                    double viewportWidth = SubGrid.ActualWidth;

                    // A dynamic form is hidden at first. Its X is set to the right of the
                    // all-function menu when the classic menu sits in the left half, or to its
                    // left by the scaled form width when that width is already known.
                    if (SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.DynamicStringForm)
                    {
                        FrameworkElement allFunctionControl = sender as FrameworkElement;
                        FrameworkElement dynamicControl = SelectedSubmenuControl as FrameworkElement;
                        dynamicControl.Visibility = Visibility.Hidden;
                        if (checkClassicMenuLeft())
                        {
                            cursorPos.X = Canvas.GetLeft(allFunctionControl) + (allFunctionControl.ActualWidth * Globals.GetCurrentScalingFactor().X);
                        }
                        else if (dynamicControl.ActualWidth != 0)
                        {
                            cursorPos.X = Canvas.GetLeft(allFunctionControl) - (dynamicControl.ActualWidth * Globals.GetCurrentScalingFactor().X);
                        }

                        SizeChangedEventHandler dynamicSettingsSizeChanged = null;
                        // The handler is declared before it is assigned so that it can unsubscribe
                        // itself. Its first run after the form is loaded places the form 20 units
                        // beside the all-function menu, and it then stops listening.
                        dynamicSettingsSizeChanged = (control, e) =>
                        {

                            if (dynamicControl.IsLoaded)
                            {
                                dynamicControl.SizeChanged -= dynamicSettingsSizeChanged;

                                if (checkClassicMenuLeft())
                                {
                                    Canvas.SetLeft(dynamicControl, Canvas.GetLeft(allFunctionControl) + (allFunctionControl.ActualWidth) + 20);
                                }
                                else
                                {
                                    Canvas.SetLeft(dynamicControl, Canvas.GetLeft(allFunctionControl) - (dynamicControl.ActualWidth * Globals.GetCurrentScalingFactor().X) - 20);
                                }


                            }
                        };

                        dynamicControl.SizeChanged += dynamicSettingsSizeChanged;



                    }


                    // For a child PDF option item, a right-aligned classic menu puts the submenu
                    // 20 units to its left. Otherwise it goes 20 units right of the root grid,
                    // centred vertically, with the width widened by 40. The flag is cleared so
                    // this happens once.
                    if (SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.PDFOptionItem01 && IsChildSubmenu)
                    {

                        if (PSClassicMenuControl.HorizontalAlignment == System.Windows.HorizontalAlignment.Right)
                            cursorPos.X = Canvas.GetLeft(PSClassicMenuControl) - 20;
                        else
                        {
                            cursorPos.X = Canvas.GetLeft(PSClassicMenuControl.ClassicmenurootGrid) + PSClassicMenuControl.ClassicmenurootGrid.ActualWidth + 20;
                            cursorPos.Y = Canvas.GetTop(PSClassicMenuControl.ClassicmenurootGrid) + (PSClassicMenuControl.ClassicmenurootGrid.ActualHeight / 2);
                            submenuWidth = PSClassicMenuControl.ClassicmenurootGrid.ActualWidth + 40;
                        }

                        IsChildSubmenu = false;
                    }

                }



                // The owning square menu is found by the submenu's Id. If it is missing, the
                // method returns after the submenu has been added and the others unloaded, and the
                // property submenu is not unloaded.
                Squaremenu squareMenu = RetrieveSquareMenu(((SubMenuBase)SelectedSubmenuControl).Id);
                if (squareMenu == null || squareMenu.squareMenuControl == null)
                {
                    return;
                }
                /// In the case of Dynamic Menu. we need to display 
                /// the dynamic submenu properly in terms of button list and their
                /// default position
                if (SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.DynamicStringForm)
                {

                    // Dynamic menus build their buttons, then their submenu list, then refresh
                    // their control list. For the square menu style the X position is truncated to
                    // a whole number.
                    IDynamicmenuControl dynamicMenuControl = SelectedSubmenuControl as IDynamicmenuControl;

                    dynamicMenuControl.InitDynamicmenuButtons();

                    dynamicMenuControl.InitSubmenuList();
                    
                    dynamicMenuControl.UpdateControlList();

                    if (settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) == MenuStyle.SquareMenu)
                    {
                        cursorPos.X = (int)(cursorPos.X);
                    }

                }

                // The helper loads and positions the submenu at the computed point and width.
                Globals.LoadAllFunctionSubmenuHelper(SelectedSubmenuControl as PensoftAllMenusBase, cursorPos, submenuWidth, posy);



                // A print submenu records that it was opened from All Function, along with the
                // menu width and its location.
                if (SelectedSubmenuControl as PrintSubmenuControl != null)
                {

                    (SelectedSubmenuControl as PrintSubmenuControl).isFromAllFunction = true;
                    (SelectedSubmenuControl as PrintSubmenuControl).allFunctionwidth = (sender as FrameworkElement).ActualWidth;
                    (SelectedSubmenuControl as PrintSubmenuControl).submenulocation = cursorPos;
                }
                /// When Pen submenu is selected from "All Functions", as like normal selection,
                /// pen color changes need to be maintained

                if (SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.PenMode && squareMenu.squareMenuControl != null)
                {
                    // The pen submenu is recorded on the square menu so that pen color changes
                    // carry over as in normal selection.
                    squareMenu.squareMenuControl.SelectedPenSubmenuControl = SelectedSubmenuControl;

                }

                // For these modes the square menu returns to its previous mode instead of
                // switching. Any other mode becomes current with the submenu's icon, and is
                // mirrored on localSquareMenu for BigPad2 with the square menu style.
                if (SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.EraseObjects
                    || SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.TextMode
                    || SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.StickyNoteMode
                    || SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.PDFOptionItem01
                    || SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.DynamicStringForm
                    || SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.MoveObject
                    || SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.ZoomSubmenuMode
                    || SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.ViewMode
                    || SquareMenu.SquareMenuMode.Stamp == SelectedSubmenuControl.SubmenuSquareMenuMode
                     || SquareMenu.SquareMenuMode.Image == SelectedSubmenuControl.SubmenuSquareMenuMode)
                {
                    squareMenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.squareMenuControl.previousMode);
                }
                else
                {
                    squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SelectedSubmenuControl.SubmenuSquareMenuMode, iconImage: SelectedSubmenuControl.IconImage);

                    if (localSquareMenu != null && IsBigPad2PenOn && MenuStyle.SquareMenu == settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true))
                    {
                        localSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(SelectedSubmenuControl.SubmenuSquareMenuMode);
                    }
                }
                if (SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.PenMode)
                {

                    // The submenu's pen attributes are copied into both the square menu properties
                    // and the output control's drawing attributes. Thickness sets both width and
                    // height, and the renderer receives a clone of the updated attributes.
                    OutputControl oc = inputdynamicRenderer.GetOutputControl(((SubMenuBase)SelectedSubmenuControl).Id);

                    if (oc != null)
                    {

                        var submenuAttributes = (SelectedSubmenuControl as PenSubmenuControl).CurrentPenAttributes;

                        squareMenu.squaremenuProperties.PenAttributes.PenColor = oc.da.Color = submenuAttributes.PenColor;
                        squareMenu.squaremenuProperties.PenAttributes.PenThickness = oc.da.Height = oc.da.Width = submenuAttributes.PenThickness;
                        squareMenu.squaremenuProperties.PenAttributes.PenType = submenuAttributes.PenType;
                        squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent = submenuAttributes.IsPenTranslucent;
                        squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing = oc.da.FitToCurve = submenuAttributes.IsPenSmoothing;
                        squareMenu.squaremenuProperties.PenAttributes.IgnorePressure = oc.da.IgnorePressure = submenuAttributes.IgnorePressure;
                        oc.dr.DrawingAttributes = oc.da.Clone();
                    }
                    this.UpdateForBigPad2SpecialModes(squareMenu);

                }
                else if (SelectedSubmenuControl.SubmenuSquareMenuMode == SquareMenu.SquareMenuMode.EraseMode)
                {
                    this.UpdateForBigPad2SpecialModes(squareMenu);
                }

                // RemovedObjectsFromCanvas(false) runs unless the square menu is in PDF open, save
                // or page setup mode, or in paste mode.
                if (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.PDFOpen
                   && squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.PDFSave
                   && squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.PDFPageSetup)
                {
                    if (squareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.PasteMode)
                        RemovedObjectsFromCanvas(false);
                }
                // Choosing the bookmark control launches the bookmarks and hides the all-function
                // menu. The classic menu mode is restored when the default style is not square,
                // then pen mode, the pen cursor and the sticky note are set up again.
                if (SelectedSubmenuControl as BookMarkControl != null)
                {
                    FrameworkElement UIElementt = sender as FrameworkElement;
                    this.LaunchBookMark();
                    UIElementt.Visibility = Visibility.Collapsed;
                    RetrieveSquareMenu();
                    if (MenuStyle.SquareMenu != App.DefaultSettings.PensoftAppSettings.getMenuStyle(true))
                    {
                        SetClassicMenuMode(localSquareMenu.previousMode);
                    }
                    squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenu.SquareMenuMode.PenMode);
                    SetCursor(System.Windows.Input.Cursors.Pen, squareMenu);
                    this.UpdateStickyNote();
                }

                // The square menu indicator is refreshed after every successful selection.
                SetSquareMenuIndicatorSettings(squareMenu);
            }
            // The property submenu is unloaded even when no submenu was selected.
            contextMenu.UnloadPropertySubmenu();
        }

        /// <summary>
        /// Returns true when the classic menu thumb's centre lies left of SubGrid's middle. For
        /// example, with SubGrid 1000 wide and a 40-wide thumb at X 300, the centre 320 is below
        /// 500, so the result is true.
        /// </summary>
        private bool checkClassicMenuLeft()
        {

            Point classicMenuLocation = PSClassicMenuControl.ClassicmenuThumb.TranslatePoint(new Point(0, 0), this);
            if ((SubGrid.ActualWidth / 2) > (classicMenuLocation.X + ((PSClassicMenuControl.ClassicmenuThumb).ActualWidth / 2)))
                return true;
            return false;
        }


        #endregion

    }
}
