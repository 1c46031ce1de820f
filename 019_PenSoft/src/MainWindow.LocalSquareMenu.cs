/*
 * Adds context-menu actions that turn selected ink objects into text objects and paste copied
 * objects near the selection. It also builds and wires up this window's local square menu and
 * routes that menu's events. contextMenu_CreateText asks objectCanvas to re-analyze the selection
 * and builds a TextInfoData per object with GetFontSize and CalculateTextRect. It then passes a
 * map of ids to TextConvertInfo to ConvertTextObjects. CreateSquareMenuControlLocal builds
 * localSquareMenu only once, and on every call sets its visibility, registers it per window,
 * reparents it and re-subscribes its events. The handlers pass mode changes to SetOperationalMode
 * with a device id adjusted for pad and digitizer modes, and RetrieveSquareMenu maps a device id
 * back to a square menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        #region Create Text

        /// <summary>
        /// For analyzing and updating Text/converting to Text
        /// </summary>
        private void contextMenu_CreateText()
        {
            // With nothing selected there is nothing to convert, so the method returns without
            // touching either canvas.
            if (drawingCanvas.selectedObjectList.Count == 0)
                return;

            // The loops below run over this copy rather than over
            // drawingCanvas.selectedObjectList, so calls made inside them cannot change the
            // sequence being enumerated.
            Dictionary<ObjectInfoData, ObjectSelectionControl.SelectionControl> selectItem = new Dictionary<ObjectInfoData, ObjectSelectionControl.SelectionControl>(drawingCanvas.selectedObjectList);
            Dictionary<ObjectInfoData, TextInfoData> textInfoList = new Dictionary<ObjectInfoData, TextInfoData>();

            try
            {
                // Gathers the id of every selected object so the analysis can be refreshed for all
                // of them in one call.
                List<ObjectId> objectIdList = new List<ObjectId>();
                selectItem.ToList().ForEach(curSelectionItem =>
                {
                    objectIdList.Add(curSelectionItem.Key.Id);
                });

                if (0 < objectIdList.Count)
                {
                    // Runs once, before the loop that reads recognized text for these same ids
                    // through GetRecognizedText and GetFontSize.
                    objectCanvas.UpdateAnalyzedText(objectIdList);
                }

                foreach (var textrect in selectItem)
                {
                    var text = new TextInfoData();
                    // Starts from a fresh DrawingAttributes, so an object without a pen property
                    // gets that default color as its font color.
                    var attr = new System.Windows.Ink.DrawingAttributes();
                    var objPenProp = objectCanvas.GetObjectPenProperty(textrect.Key.Id);

                    if (objPenProp != null)
                    {
                        attr = objPenProp.Attribute;
                    }

                    // The background is transparent and the underline, italic, bold and font name
                    // come from the app-wide font settings, not from the ink. Only the color is
                    // taken from the object's pen.
                    text.BackgroundColor = System.Windows.Media.Colors.Transparent;
                    text.FontColor = attr.Color;
                    text.FontUnderline = App.DefaultSettings.PensoftAppSettings.FontSettings.FontUnderline;
                    text.FontItalic = App.DefaultSettings.PensoftAppSettings.FontSettings.FontItalic;
                    text.FontBold = App.DefaultSettings.PensoftAppSettings.FontSettings.FontBlock;
                    text.FontName = App.DefaultSettings.PensoftAppSettings.FontSettings.FontName;
                    // The size comes from the object's rectangle height divided among its
                    // recognized lines; see GetFontSize.
                    text.FontSize = GetFontSize(textrect.Key);
                    text.Text = objectCanvas.GetRecognizedText(textrect.Key.Id);
                    // The font alpha is forced to full. Ink whose alpha is below 255 is shown
                    // translucent through Opacity 0.5 instead, so the text never gets a double
                    // fade.
                    text.FontColor.A = byte.MaxValue;
                    if (attr.Color.A != 255)
                    {
                        text.Opacity = 0.5d;
                    }
                    else
                    {
                        text.Opacity = 1;
                    }
                    // Each selected object gets at most one entry in textInfoList.
                    if (textInfoList != null && !textInfoList.ContainsKey(textrect.Key))
                    {
                        // The measured text box is anchored at the object's top-left corner. The
                        // same Rect is written to both the ObjectInfoData and the TextInfoData, so
                        // the object's old rectangle is overwritten before conversion.
                        Rect itemRect = CalculateTextRect(text, App.DefaultSettings.PensoftAppSettings.FontSettings, textrect.Key);
                        textrect.Key.Rectangle = text.Rectangle = itemRect;
                        textInfoList.Add(textrect.Key, text);
                    }
                }

                // Errors raised during conversion are handled here, so the selection is still
                // cleared. Errors from the setup pass above go to the outer catch, which leaves
                // the selection unchanged.
                try
                {
                    // Check Text information list.
                    if (textInfoList != null)
                    {
                        // Maps each object id to the text info and the rectangle computed above.
                        // ConvertTextObjects receives the whole map after the loop.
                        Dictionary<ObjectId, TextConvertInfo> convertInfo = new Dictionary<ObjectId, TextConvertInfo>();
                        foreach (KeyValuePair<ObjectInfoData, TextInfoData> textInfo in textInfoList)
                        {
                            TextConvertInfo itemTextConvert = new TextConvertInfo(textInfo.Value, textInfo.Key.Rectangle);
                            convertInfo.Add(textInfo.Key.Id, itemTextConvert);

                            // idList holds only the id just added, so UpdateAnalyzedText runs once
                            // more for each object as it enters the map.
                            var idList = convertInfo.Where(item => item.Key == textInfo.Key.Id).Select(item => item.Key);
                            objectCanvas.UpdateAnalyzedText(idList);
                        }

                        objectCanvas.ConvertTextObjects(convertInfo);
                    }

                    //deselect existing selected objects
                    RemovedObjectsFromCanvas(true);
                }
                catch (SHPenException Pe)
                {
                    // The selection is cleared before any message is shown. An UnRecognition error
                    // is swallowed silently, and every other error code is reported to the user.
                    RemovedObjectsFromCanvas(true);
                    if (Pe.ErrorCode != SHPenException.Errors.UnRecognition)
                    {
                        Globals.ShowPensoftMessage(Pe.Message, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow, -1);
                    }
                }
            }
            catch (SHPenException Pe)
            {
                // Failures while analysing or measuring are reported, but no objects are
                // deselected or converted.
                Globals.ShowPensoftMessage(Pe.Message, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow, -1);
            }
        }

        /// <summary>
        /// Gets font size for midway conversion
        /// </summary>
        /// <param name="penItem"></param>
        /// <returns></returns>
        public double GetFontSize(ObjectInfoData penItem)
        {
            // The result is the object's rectangle height divided by its recognized line count,
            // times 0.8. For example, height 120 with text "ab\ncd" gives 2 lines, 120 / 2 = 60,
            // and 60 * 0.8 = 48.
            double averageHeight = 0.0;
            int count = 0;
            var objPropData = objectCanvas.GetObjectPenProperty(penItem.Id);

            System.Collections.ObjectModel.Collection<ObjectId> selectedId = new System.Collections.ObjectModel.Collection<ObjectId>();
            selectedId.Add(penItem.Id);
            Sharp.RenbeTix.ElnoVo.Note.OperationObjects operationObjectData = new Sharp.RenbeTix.ElnoVo.Note.OperationObjects();
            // The empty collection built on the line above is replaced by the result of this call.
            operationObjectData = objectCanvas.GetOperationObject(selectedId);

            ObjectInfoData data;

            // The first operation object returned for the id is used when there is one; otherwise
            // the passed item's own rectangle and id are used.
            if (null != operationObjectData && operationObjectData.Count != 0)
            {
                data = operationObjectData.First();
            }
            else
            {
                data = penItem;
            }


            // "\r\n" is normalized first so a Windows line break counts as one line. An empty
            // string still splits into one element, so lineCount is at least 1.
            string[] convertText = objectCanvas.GetRecognizedText(data.Id).Replace("\r\n", "\n").Split(new[] { '\n' });
            int lineCount = 0;
            foreach (var line in convertText)
            {
                lineCount++;
            }

            if (lineCount != 0)
            {
                averageHeight = averageHeight + (data.Rectangle.Height / lineCount);
            }

            // count is always 1 here, so dividing by it leaves the per-line height unchanged
            // before the 0.8 factor.
            count++;
            averageHeight = (averageHeight / count) * .8; // .8 helps font resize so it fits rect
            count = 0;

            return averageHeight;

        }

        /// <summary>
        ///  IM:Calculates the rectangle based on the TextInfoData.
        /// </summary>
        /// <param name="setText"></param>
        /// <param name="fontEventArgs"></param>
        /// <param name="selectedRect"></param>
        /// <returns>Rectangle.</returns>
        public System.Windows.Rect CalculateTextRect(TextInfoData setText, FontSettings fontEventArgs, ObjectInfoData selectedRect)
        {


            // The text is measured as bold and expanded whatever the settings say, then scaled by
            // the canvas scale.
            Size newTextSize = Globals.MeasureString(setText.Text, new FontFamily(setText.FontName),
                FontStyles.Normal, FontWeights.Bold, FontStretches.Expanded, setText.FontSize);
            double scale = objectCanvas.GetScale();
            double height = newTextSize.Height * scale;
            double width = (newTextSize.Width * scale);


            // The padding uses the unscaled font size. Example at size 40 and scale 1: a 200x50
            // measurement becomes 202x52, italic adds 10 more width (212), and underline adds 2
            // more height.
            width += setText.FontSize * .05;
            height += setText.FontSize * .05;

            if (fontEventArgs.FontBlock)
            {
                width += setText.FontSize * .1;
            }
            if (fontEventArgs.FontItalic)
            {
                width += setText.FontSize * .25;
            }
            if (fontEventArgs.FontUnderline)
            {
                height += setText.FontSize * .05;
            }

            // Only the size is computed here; the position is copied from the selected object's
            // rectangle. The result is also stored on setText as a side effect.
            Point itemPoint = new Point(selectedRect.Rectangle.X, selectedRect.Rectangle.Y);
            var _rect = new System.Windows.Rect(itemPoint.X, itemPoint.Y, width, height);
            setText.Rectangle = _rect;
            return _rect;
        }

        #endregion

        #region Paste

        /// <summary>
        /// IM:Okay, so this orchestrates the context menus paste activities.  Unfortunately, there are multiple ways
        /// to paste an object, so all those entry points need this routine.
        /// </summary>
        private void contextMenu_PasteUpdate()
        {
            // Without a selection the paste lands at (100,100). Otherwise it goes 25 units right
            // and down from the top-left of the first selected object, so the copy does not cover
            // the original.
            var pasteLocation = new Point(100, 100);
            if (drawingCanvas.selectedObjectList.Count > 0)
            {
                pasteLocation = drawingCanvas.selectedObjectList.Keys.First().Rectangle.Location;
                pasteLocation.X += 25;
                pasteLocation.Y += 25;
            }
            objectCanvas.PasteObject(pasteLocation);
            // ToList on the next line materializes this query, so removing controls from Children
            // inside the loop does not alter the sequence being enumerated.
            var contentControls = from o in drawingCanvas.Children.OfType<ContentControl>()
                                  where o.Tag != null
                                  select o;

            var deleteObjects = contentControls.ToList();

            Sharp.RenbeTix.ElnoVo.Note.OperationObjects hitObject = new Sharp.RenbeTix.ElnoVo.Note.OperationObjects();

            // The selected keys are appended to hitObject on every pass, and the first of them
            // names the object whose entries are dropped from lstObjColection. Each tagged
            // ContentControl is removed from the canvas only while a selection exists.
            foreach (ContentControl o in deleteObjects)
            {
                if (drawingCanvas.selectedObjectList.Count != 0)
                {
                    drawingCanvas.selectedObjectList.Keys.ToList().ForEach(curHitObject =>
                    {
                        hitObject.Add(curHitObject);
                    });

                    ObjectInfoData data = hitObject.First();

                    drawingCanvas.Children.Remove(o);
                    // ToList copies the matches first so lstObjColection can be modified while
                    // iterating.
                    foreach (var oc in lstObjColection.Where(item => item.cc.Id.Equals(data.Id)).ToList())
                    {
                        lstObjColection.Remove(oc);
                    }

                }
            }

            // Deselects everything once the paste and cleanup are done.
            RemovedObjectsFromCanvas(true);
        }

        #endregion

        #region Local Squaremenu

        /// <summary>
        /// IM:Creates a square menu for local usage
        /// </summary>
        /// <param name="position">The position.</param>
        public void CreateSquareMenuControlLocal(Point position)
        {

            // Only the exact setting string "Large" selects large icons.
            bool isLargeIcon = false;
            if (App.DefaultSettings.PensoftAppSettings.IconSize == "Large")
            {
                isLargeIcon = true;
            }

            // The menu is constructed only on the first call. Later calls reuse it and only
            // reapply visibility, registration, parenting and handlers.
            if (localSquareMenu == null)
            {
                // When position saving is on, the saved position replaces the position argument.
                if (App.DefaultSettings.PensoftAppSettings.SaveSquareMenuPosition)
                {
                    position = App.DefaultSettings.PensoftAppSettings.SquareMenuPosition;
                }
                SquareMenu.Globals.MenuSize4K actualMenuSize4k = ((App)Application.Current).ActualMenuSize4k;
                // The mouse id is the default device. With the BigPad1 pen on and non-finger
                // input, the id becomes 1 if BigPad1 is connected.
                int deviceid = ((App)Application.Current).MOUSE_ID;

                if (IsBigPad1PenOn && !drawingCanvas.GetIsFingerOrOther())
                {
                    deviceid = App.IsBigPad1Connected ? 1 : ((App)Application.Current).MOUSE_ID;
                }

                localSquareMenu = new Squaremenu(position, SquareMenu.DeviceType.Stylus, deviceid, isLargeIcon, actualMenuSize4k, App.IsSapphireConnected, App.DefaultSettings.PensoftAppSettings.SaveSquareMenuPosition);
                localSquareMenu.squareMenuControl.IsBigPad2PenOn = IsBigPad2PenOn;
                SetSquareMenuIcons(localSquareMenu);
                SetSquareMenuDummyButtons(localSquareMenu);

                // True if any menu registered in the app's squareMenuList is currently in
                // EraseMode.
                bool IsOtherSquaremenuisEraser = (from p in ((App)Application.Current).squareMenuList where (p.Value != null && p.Value.squareMenuControl.Mode == SquareMenu.SquareMenuMode.EraseMode) select p).Any();

                if (IsBigPad2PenOn && IsOtherSquaremenuisEraser && localSquareMenu.squareMenuControl.Mode != SquareMenu.SquareMenuMode.EraseMode && Globals.IsSquaremenu())
                {
                    // This writes the window-level primarySquareMenuMode field, so the switch to
                    // EraseMode outlasts this call.
                    primarySquareMenuMode = SquareMenu.SquareMenuMode.EraseMode;
                }

                // Mode and PrimaryMode are set together to the same value.
                localSquareMenu.squareMenuControl.Mode = localSquareMenu.squareMenuControl.PrimaryMode = primarySquareMenuMode;

                if (drawingCanvas.GetIsFingerOrOther() && localSquareMenu != null)
                {
                    var colorValue = localSquareMenu.squaremenuProperties.PenAttributes.PenColor;
                    // For finger or other input, the LED pen found through GetLedPenIndex(0x00) is
                    // set to the menu's pen color.
                    drawingCanvas.SetLEDPenColor(drawingCanvas.GetLedPenIndex(0x00), colorValue);
                }

            }

            // The menu is shown only when no BigPad2 pen, digitizer mode or BigPad1 pen is active
            // and the menu style allows it; otherwise it is hidden.
            if (!IsBigPad2PenOn && !((App)Application.Current).isDigitizerMode && !IsBigPad1PenOn && ((string)Application.Current.Resources["StrSquareMenu"] == null || MenuStyle.SquareMenu != MainTab.currentSettings.PensoftAppSettings.MenuStyle))
            {
                localSquareMenu.squareMenuControl.Visibility = Visibility.Visible;
                localSquareMenu.squareMenuControl.indicatorVisibility = true; //to show indicator for square menu in big/small menu switch

                if (((string)Application.Current.Resources["StrSquareMenu"] != null || MenuStyle.ClassicMenu == MainTab.currentSettings.PensoftAppSettings.MenuStyle) && (MenuStyle.SquareMenu != App.DefaultSettings.PensoftAppSettings.MenuStyle))
                {
                    // Shows the default indicator at (100,100) when a StrSquareMenu resource
                    // exists or the current style is classic, and the default style is not
                    // SquareMenu.
                    localSquareMenu.squareMenuControl.ShowDefaultIndicator(new Point(100, 100));
                }
            }
            else
            {
                localSquareMenu.squareMenuControl.Visibility = Visibility.Hidden;
            }
            localSquareMenu.squareMenuControl.IsBigPad2PenOn = IsBigPad2PenOn;
            ((App)Application.Current).squareMenuWindowList[this.windowNumber] = (localSquareMenu);
            localSquareMenu.squareMenuControl.ChangePosition = MainTab.currentSettings.PensoftAppSettings.ChangePosition;
            localSquareMenu.squareMenuControl.LongPressAnimationDuration = MainTab.currentSettings.PensoftAppSettings.LongPressAnimationDuration;

            if (this.settingsForCurrentWindow.PensoftAppSettings.getMenuStyle() == MenuStyle.ClassicMenu)
            {
                // A WPF element can have only one parent, so a control still hosted by another
                // MainWindow is unregistered and removed there before being added to this
                // UICanvas. Add would fail otherwise.
                if (!this.UICanvas.Children.Contains(localSquareMenu.squareMenuControl))
                {
                    if (localSquareMenu.squareMenuControl.Parent != null
                        && localSquareMenu.squareMenuControl.Parent != this.UICanvas)
                    {
                        MainWindow parentWindow = Window.GetWindow(localSquareMenu.squareMenuControl.Parent) as MainWindow;

                        if (parentWindow != null)
                        {
                            parentWindow.UnRegisterSquarMenuAndSubMenus(localSquareMenu);
                            parentWindow.UICanvas.Children.Remove(localSquareMenu.squareMenuControl);
                        }
                    }
                    this.UICanvas.Children.Add(localSquareMenu.squareMenuControl);
                }
                localSquareMenu.firstTimeLaunch = true;
            }
            else if (MenuStyle.SquareMenu == this.settingsForCurrentWindow.PensoftAppSettings.getMenuStyle() || MenuStyle.SquareMenu == this.settingsForCurrentWindow.PensoftAppSettings.getMenuStyle())
            {
                localSquareMenu.firstTimeLaunch = false;
            }

            // Removing each handler before adding it keeps a single subscription for these
            // handlers across repeated calls to this method.
            localSquareMenu.squareMenuControl.OnSHSquareMenuClick -= new EventHandler<SquareMenu.SHSquareMenuEventArgs>(SquareMenuControl_OnSHSquareMenuClick);
            localSquareMenu.squareMenuControl.OnSHSquareMenuClick += new EventHandler<SquareMenu.SHSquareMenuEventArgs>(SquareMenuControl_OnSHSquareMenuClick);

            localSquareMenu.squareMenuControl.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(squareMenuControl_PropertyChanged);
            localSquareMenu.squareMenuControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(squareMenuControl_PropertyChanged);

            localSquareMenu.squareMenuControl.OnLongPressIndicatorShown -= new EventHandler<SquareMenu.SHSquareMenuEventArgs>(squareMenuControl_OnLongPressIndicatorShown);
            localSquareMenu.squareMenuControl.OnLongPressIndicatorShown += new EventHandler<SquareMenu.SHSquareMenuEventArgs>(squareMenuControl_OnLongPressIndicatorShown);

            localSquareMenu.squareMenuControl.OnindicatorUp += new EventHandler<EventArgs>(squareMenuControl_OnindicatorClick);
            localSquareMenu.squareMenuControl.IndicatorStylusUp -= new SquareMenu.SquareMenuMainControl.IndicatorStylusUpDelegate(squareMenuControl_IndicatorStylusUp);
            localSquareMenu.squareMenuControl.IndicatorStylusUp += new SquareMenu.SquareMenuMainControl.IndicatorStylusUpDelegate(squareMenuControl_IndicatorStylusUp);

            localSquareMenu.squareMenuControl.OnIndicatorStylusUp -= new EventHandler<StylusEventArgs>(squareMenuControl_OnIndicatorStylusUp);
            localSquareMenu.squareMenuControl.OnIndicatorStylusUp += new EventHandler<StylusEventArgs>(squareMenuControl_OnIndicatorStylusUp);

            localSquareMenu.squareMenuControl.MenuModeChanged -= new SquareMenu.SquareMenuMainControl.MenuModeChange(squareMenuControl_MenuModeChanged);
            localSquareMenu.squareMenuControl.MenuModeChanged += new SquareMenu.SquareMenuMainControl.MenuModeChange(squareMenuControl_MenuModeChanged);

            localSquareMenu.squareMenuControl.LongPressChanged -= new SquareMenu.SquareMenuMainControl.LongPressChange(squareMenuControl_LongPressChanged);
            localSquareMenu.squareMenuControl.LongPressChanged += new SquareMenu.SquareMenuMainControl.LongPressChange(squareMenuControl_LongPressChanged);
            // Gives the usage log this menu to report through.
            App.UsageLog.VoidFunc = localSquareMenu; // IM: Added for UsageLogging.

            // Final override: with the IsMichigan2STB check true and a transparent window, the
            // menu is hidden whatever was decided above.
            if (Globals.IsMichigan2STB() && ((MainWindow)GetWindow(this)).IsTransparent)
            {
                localSquareMenu.squareMenuControl.Visibility = Visibility.Hidden;
            }


        }

        private void squareMenuControl_LongPressChanged(int squareMenuID, bool longpressValue)
        {
            // Passes the long-press state to the canvas, keyed by the id of the square menu that
            // raised it.
            drawingCanvas.SetIsLongPressStatus(squareMenuID, longpressValue);
        }

        private void squareMenuControl_MenuModeChanged(SquareMenu.SquareMenuMode menuMode, int deviceID)
        {
            if (inputdynamicRenderer != null)
            {
                // Sapphire pen values are reset before every mode change.
                inputdynamicRenderer.ResetSapphirePenValues();
            }

            // The digitizer check runs second, so 0x0B overrides the BigPad1 substitution whenever
            // both apply.
            if (IsBigPad1PenOn && !drawingCanvas.GetIsFingerOrOther())
            {
                deviceID = App.IsBigPad1Connected ? 1 : deviceID;
            }
            if (!drawingCanvas.GetIsFingerOrOther() && ((App)Application.Current).isDigitizerMode)
            {
                deviceID = 0x0B;
            }

            SetOperationalMode(menuMode, deviceID);
        }

        /// <summary>
        /// Occurs when the stylus is lifted from the square menu indicator.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.StylusEventArgs"/> instance containing the event data.</param>
        private void squareMenuControl_OnIndicatorStylusUp(object sender, StylusEventArgs e)
        {
            // Expects the sender to be a SquareMenuMainControl; its device id and mode drive the
            // rest of the handler.
            SquareMenu.SquareMenuMainControl squareMenu = sender as SquareMenu.SquareMenuMainControl;
            int deviceID = squareMenu.DeviceId;

            if (IsBigPad1PenOn && !drawingCanvas.GetIsFingerOrOther())
            {
                deviceID = App.IsBigPad1Connected ? 1 : deviceID;
            }
            if (!drawingCanvas.GetIsFingerOrOther() && ((App)Application.Current).isDigitizerMode)
            {
                deviceID = 0x0B;
            }

            SetOperationalMode(squareMenu.Mode, deviceID);

            Point eventInkpoint = e.GetPosition(drawingCanvas);

            // The output control is looked up on the active window's renderer by stylus device id,
            // which need not be this window.
            Sharp.RenbeTix.ElnoVo.MisaZo.OutputControl outputControl = ((App)Application.Current).ActiveWindow.inputdynamicRenderer.GetOutputControl(e.StylusDevice.Id);

            // In Line mode with points pending, lifting over the indicator adds the lift point as
            // the last point. It then pushes the stroke to the ink presenter and starts the pen
            // timer.
            if (squareMenu.Mode == SquareMenu.SquareMenuMode.Line && outputControl != null && outputControl.st.Count > 0)
            {
                outputControl.st.Add(new System.Windows.Input.StylusPoint(eventInkpoint.X, eventInkpoint.Y));
                outputControl.SetCurrentStrokeToInkPresenter(true);
                Sharp.RenbeTix.ElnoVo.MisaZo.PenTimer.StartTimer(outputControl, drawingCanvas, deviceID);
            }
            // Pending points are discarded unless an eraser stroke had started, and the
            // EraserStarted flag is reset to 0 either way.
            if (outputControl != null && outputControl.EraserStarted == 0)
                outputControl.st.Clear();
            if (outputControl != null)
                outputControl.EraserStarted = 0;


            // The condition checks the output control's renderer, but the reset to -1 is applied
            // to this window's inputdynamicRenderer.
            if (outputControl != null && outputControl.EraserFlag == 1 && outputControl.inputdynamicRenderer.EraserUsedBy != -1)
            {
                inputdynamicRenderer.EraserUsedBy = -1;
            }

            if (IsBigPad2PenOn)
            {
                // With the BigPad2 pen on, sheet-property submenus are unloaded from every
                // registered menu whose DeviceId is above 0.
                foreach (Squaremenu sm in ((App)Application.Current).squareMenuList.Values)
                {
                    if (sm != null && sm.squareMenuControl != null && sm.squareMenuControl.DeviceId > 0 && sm.subMenuControlList.Count > 0)
                    {
                        sm.subMenuControlList.Values.ToList().ForEach(submenu =>
                        {
                            if (submenu != null && submenu is SheetPropertySubmenuControl)
                            {
                                submenu.UnloadSubmenu();
                            }
                        });
                    }
                }
            }

            // The local menu's sheet-property submenus are unloaded in every case, whatever the
            // pad mode.
            if (this.localSquareMenu != null && this.localSquareMenu.squareMenuControl != null && this.localSquareMenu.subMenuControlList.Count > 0)
            {
                this.localSquareMenu.subMenuControlList.Values.ToList().ForEach(submenu =>
                  {
                      if (submenu != null && submenu is SheetPropertySubmenuControl)
                      {
                          submenu.UnloadSubmenu();
                      }
                  });
            }
        }

        private void squareMenuControl_OnindicatorClick(object sender, EventArgs e)
        {
            // Lifting from the indicator is handled as the pointer leaving the eraser.
            EraserMouseLeave();
        }

        /// <summary>
        /// Zooms out or unloads the open submenus when the stylus leaves the indicator.
        /// </summary>
        void squareMenuControl_IndicatorStylusUp()
        {
            // Only with the BigPad2 pen on outside digitizer mode are the submenus zoomed out;
            // otherwise UnloadClassicSubmenu(null) runs.
            if (IsBigPad2PenOn && !((App)Application.Current).isDigitizerMode)
                ZoomOutAllSubmenu();
            else
                UnloadClassicSubmenu(null);
        }

        #endregion

        #region Retrieving Squaremenu For Input Mode

        /// <summary>
        /// Gets the square menu.
        /// </summary>
        /// <param name="Id">The id.</param>
        /// <returns></returns>
        public Squaremenu RetrieveSquareMenu(int Id)
        {
            // In BigPad1 or digitizer mode the local menu is returned for any id.
            if (IsBigPad1PenOn || ((App)Application.Current).isDigitizerMode)
            {
                return localSquareMenu;
            }

            Squaremenu menu;

            if (Application.Current == null)
                return null;

            // With OnlyOneSquareMenu set, every id maps to 0, so any id gives the local menu when
            // MOUSE_ID is 0.
            if (((App)Application.Current).OnlyOneSquareMenu)
                Id = 0;

            // The mouse id always gets this window's local menu rather than an entry from
            // squareMenuList.
            if (((App)Application.Current).MOUSE_ID == Id)
            {
                return localSquareMenu;
            }

            ((App)Application.Current).squareMenuList.TryGetValue(Id, out menu);
            // The second lookup repeats the first. The result is null when the id is not
            // registered, or whatever value the list stores for it.
            if (menu == null)
            {
                Squaremenu outMenu = null;
                if (!((App)Application.Current).squareMenuList.TryGetValue(Id, out outMenu))
                {
                    return null;
                }

                return outMenu;
            }
            return menu;
        }
        #endregion

        #region Update Squaremenu For Translate Regualr Squaremenu

        private static void UpdateDynamicSquaremenu(int _Id, Squaremenu dynamicSquaremenu)
        {
            // Assigns _Id to the menu's DynamicSettings submenu; a null entry there is left
            // unchanged.
            SubMenuBase submenu = (SubMenuBase)dynamicSquaremenu.subMenuControlList[Squaremenu.SubSquareMenu.DynamicSettings];

            if (submenu != null)
            {
                submenu.Id = _Id;
            }

        }

        #endregion
    }
}
