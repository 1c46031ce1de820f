/*
 * Manages the in-place text editor on the drawing canvas. SetTextBox opens an EditTextBoxForText
 * over the first selected text object: it hides that object and loads its font settings into the
 * box. When editing ends (editText_OnEditingCompleted) or is closed by RemoveTextObject,
 * CreateObjectCanvasText turns the box into TextInfoData through GetTextInfoData. It then creates
 * a new object or updates the edited one, drops the text if it is empty, and removes the box from
 * UICanvas. The square menu's editText, textBox, editTextobjectInfo, textData and isTextUpdate,
 * plus isObjectTextBoxCreated and objIds, carry state between these calls, so SetTextBox must run
 * before an edit box is committed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PenSoft;
using SquareMenu;
using Sharp.RenbeTix.ElnoVo.Note;
using ObjectSelectionControl;
using ConfigureTouchPanels;
using System.Collections.ObjectModel;
using Sharp.RenbeTix.SHPenData;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Image = System.Windows.Controls.Image;
using System.Linq;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Commits the text held in a box. force bypasses the isObjectTextBoxCreated check.
        /// iSCreating picks creating a new object or updating squareMenu.editTextobjectInfo.
        /// isNavigating skips the hit test, rotation and mode changes. Setting textBox to null
        /// clears only this parameter, so callers clear their own squareMenu.textBox or editText.
        /// </summary>
        private void CreateObjectCanvasText(EditTextBoxForText textBox, Squaremenu squareMenu, Point position, double rotation, bool isNavigating, bool force = false, bool iSCreating = true)
        {
            bool newObjectCondition = isObjectTextBoxCreated;
            if (force)
                newObjectCondition = true;
            bool selectWithFinger = IsSelectWithFinger();
            if (newObjectCondition == true)
            {
                TextInfoData textData = GetTextInfoData(textBox, squareMenu);
                if (textData == null)
                    return;
                // Nothing is committed while the square menu marks a text update or a context menu
                // is selected; in that case the box stays on UICanvas.
                if (squareMenu.isTextUpdate == false && !isContextMenuSelected)
                {
                    // Empty text keeps no object. The ids in objIds, which SetTextBox fills with
                    // the hidden object being edited, are removed from objectCanvas, so clearing
                    // an existing text deletes it.
                    if (String.IsNullOrEmpty(textData.Text))
                    {
                        // The menu returns to point select only for a pen commit that is not part
                        // of navigation.
                        if (!isNavigating && !selectWithFinger)
                        {
                            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                            {
                                PSClassicMenuControl.setSelectSubMenu();
                            }

                            SetAllSquaremenuMode(SquareMenu.SquareMenuMode.PointSelect);
                        }


                        this.drawingCanvas.selectedTextObjectList.Clear();
                        if (objIds != null && objIds.Count > 0)
                            //remove the above created selection 
                            this.objectCanvas.RemoveObject(objIds);
                        
                        // Handlers are detached before the box leaves UICanvas so a discarded box
                        // cannot raise textBox_SizeChanged or a second commit.
                        textBox.SizeChanged -= new System.Windows.SizeChangedEventHandler(this.textBox_SizeChanged);
                        textBox.OnEditingCompleted -= new EditTextBoxForText.EditingCompletedHandler(editText_OnEditingCompleted);
                        this.UICanvas.Children.Remove(textBox);
                        textBox = null;
                        squareMenu.editTextobjectInfo = null;
                        squareMenu.editText = null;
                        isContextMenuSelected = false;
                        squareMenu.isTextUpdate = false;
                        return;
                    }
                    else
                    {
                        // GetTextInfoData centres the rectangle on the origin; the caller's
                        // position replaces that with the real top-left corner.
                        textData.Rectangle.X = position.X;
                        textData.Rectangle.Y = position.Y;
                        //set maximun bounds
                        
                        double ang = rotation;
                        // The size is clamped to the canvas, for example width 1200 on a 1000-wide
                        // canvas becomes 1000. The position is not moved, so a clamped text can
                        // still reach past the edge.
                        if (textData.Rectangle.Width > this.drawingCanvas.ActualWidth)
                        {
                            textData.Rectangle.Width = this.drawingCanvas.ActualWidth;
                        }
                        if (textData.Rectangle.Height > this.drawingCanvas.ActualHeight)
                        {
                            textData.Rectangle.Height = this.drawingCanvas.ActualHeight;
                        }
                        ObjectId objid;
                        // New boxes create an object. Edit boxes reuse the object that SetTextBox
                        // collapsed.
                        if (iSCreating)
                        {
                            objid = objectCanvas.CreateTextObject(textData, textData.Rectangle);
                        }
                        else
                        {
                            // The text property is rewritten only when the edited text differs
                            // from the textData captured in SetTextBox, using a case-sensitive
                            // comparison. Visibility is restored in either case because SetTextBox
                            // collapsed the object.
                            if (String.Compare(squareMenu.textData.Text, squareMenu.editText.Text, false) != 0)
                            {
                                objectCanvas.SetObjectTextProperty(squareMenu.editTextobjectInfo.Id, textData);
                            }
                            objectCanvas.SetObjectVisibility(squareMenu.editTextobjectInfo.Id, Visibility.Visible);
                            objid = squareMenu.editTextobjectInfo.Id;
                        }
                        // Centre of the committed rectangle: a rectangle at (100,50) sized 80x30
                        // gives (140,65).
                        Point po = new Point(textData.Rectangle.X + textData.Rectangle.Width / 2, textData.Rectangle.Y + textData.Rectangle.Height / 2);

                        if (!isNavigating)
                        {
                            //hit the center of the text, not the start of it.
                            hitObjects = objectCanvas.GetHitObject(po, hitObjectDiameter);

                            Collection<ObjectId> idList = new Collection<ObjectId>();

                            if (hitObjects != null)
                            {
                                idList = hitObjects.GetObjectIds();
                                //more than one object may be hit, but only the created text is kept
                                if (hitObjects.Count > 1)
                                {
                                    List<ObjectInfoData> cl = new List<ObjectInfoData>();
                                    foreach (ObjectInfoData oid in hitObjects)
                                    {
                                        if (objid != null && oid.Id == objid)
                                        {
                                            cl.Add(oid);
                                        }
                                    }
                                    hitObjects.Clear();
                                    foreach (var obj in cl)
                                    {
                                        obj.Rotate = ang;
                                        OperationObjects hitObject = new OperationObjects();
                                        hitObject.Add(obj);
                                        objectCanvas.Operate(hitObject);
                                        hitObjects.Add(obj);
                                    }
                                }
                                else
                                {
                                    // With a single hit the rotation is applied to whatever object
                                    // was hit. Each object goes through objectCanvas.Operate in
                                    // its own OperationObjects.
                                    foreach (ObjectInfoData obj in hitObjects)
                                    {
                                        obj.Rotate = ang;
                                        OperationObjects hitObject = new OperationObjects();
                                        hitObject.Add(obj);
                                        objectCanvas.Operate(hitObject);
                                    }
                                }
                            }
                            // In finger-select mode the pen does not transform the new selection;
                            // otherwise the square menu's device id is passed on.
                            if (!selectWithFinger)
                            {
                                TransformSelectedObject(null, squareMenu.squareMenuControl.DeviceId);
                            }
                        }


                        if (!selectWithFinger && !isNavigating)
                        {
                            SetAllSquaremenuMode(SquareMenu.SquareMenuMode.PointSelect);
                        }

                        // Remembers where the last text was committed.
                        contextTextSubmenuPosition = position;
                    }
                    // Same teardown as the empty-text branch, run after a successful create or
                    // update.
                    this.drawingCanvas.selectedTextObjectList.Clear();

                    textBox.SizeChanged -= new System.Windows.SizeChangedEventHandler(this.textBox_SizeChanged);
                    textBox.OnEditingCompleted -= new EditTextBoxForText.EditingCompletedHandler(editText_OnEditingCompleted);
                    this.UICanvas.Children.Remove(textBox);

                    squareMenu.editTextobjectInfo = null;
                    squareMenu.editText = null;
                    isContextMenuSelected = false;
                    squareMenu.isTextUpdate = false;
                    textBox = null;
                }
            }
        }

        /// <summary>
        /// Finger selection is on in two cases. The first is digitizer mode with the
        /// SelectWithFinger setting and the touch pen active. The second is either big pad pen on
        /// with SelectWithFinger set. The result is also pushed into drawingCanvas on every call,
        /// so calling this is not read-only.
        /// </summary>
        public bool IsSelectWithFinger()
        {
            bool selectWithFinger = false;
            if (((App)System.Windows.Application.Current).isDigitizerMode)
            {
                if (MainTab.currentSettings.PensoftAppSettings.SelectWithFinger)
                {
                    if (App.DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.UseTouchPen)
                    {
                        selectWithFinger = true;
                    }
                }
            }
            if (IsBigPad2PenOn || IsBigPad1PenOn)
            {
                if (MainTab.currentSettings.PensoftAppSettings.SelectWithFinger)
                {
                    {
                        selectWithFinger = true;
                    }
                }
            }
            drawingCanvas.SetIsSelectWithFinger(selectWithFinger);
            return selectWithFinger;
        }

        /// <summary>
        /// Force-commits any open text boxes. remove is passed as isNavigating, so a true value
        /// commits without hit testing or mode changes. force is false, so nothing is committed
        /// unless isObjectTextBoxCreated is set.
        /// </summary>
        public void RemoveTextObject(bool remove)
        {
            // With the second big pad pen on, every square menu registered in the App is checked,
            // not just the local one.
            if (IsBigPad2PenOn)
            {
                foreach (var value in ((App)System.Windows.Application.Current).squareMenuList.Values)
                {
                    if (value.textBox != null)
                    {
                        ObjectInfoData textData = (ObjectInfoData)value.textBox.objectInfoForNewTextBox;
                        // New boxes commit at the top-left of their stored rectangle with no
                        // rotation and create an object.
                        CreateObjectCanvasText(value.textBox, value, new Point(textData.Rectangle.X, textData.Rectangle.Y), 0, remove, false, true);
                        value.textBox = null;
                        if (!IsSelectWithFinger())
                        {
                            SetAllSquaremenuMode(SquareMenuMode.PointSelect);
                            SetClassicMenuMode();
                        }
                    }
                    if (value.editText != null && value.editTextobjectInfo != null)
                    {
                        // Edit boxes commit at editPoint, saved by SetTextBox, and keep the edited
                        // object's rotation.
                        CreateObjectCanvasText(value.editText, value, new Point(value.editPoint.X, value.editPoint.Y), value.editTextobjectInfo.Rotate, remove, false, false);
                        value.editText = null;
                        if (!IsSelectWithFinger())
                        {
                            SetAllSquaremenuMode(SquareMenuMode.PointSelect);
                            SetClassicMenuMode();
                        }
                    }
                }
            }
            // The local square menu gets the same two checks after the loop. It also requires
            // objectInfoForNewTextBox to be set before casting it.
            Squaremenu squareMenu = localSquareMenu;
            if (squareMenu!=null && squareMenu.textBox != null && squareMenu.textBox.objectInfoForNewTextBox != null)
            {
                ObjectInfoData textData = (ObjectInfoData)squareMenu.textBox.objectInfoForNewTextBox;
                CreateObjectCanvasText(squareMenu.textBox, squareMenu, new Point(textData.Rectangle.X, textData.Rectangle.Y), 0, remove, false, true);
                squareMenu.textBox = null;
                if (!IsSelectWithFinger())
                {
                    squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.PointSelect);
                    SetClassicMenuMode();
                }
            }
            if (squareMenu!=null && squareMenu.editText != null && squareMenu.editTextobjectInfo != null)
            {
                CreateObjectCanvasText(squareMenu.editText, squareMenu, new Point(squareMenu.editPoint.X, squareMenu.editPoint.Y), squareMenu.editTextobjectInfo.Rotate, remove, false, false);
                squareMenu.editText = null;
                if (!IsSelectWithFinger())
                {
                    squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.PointSelect);
                    SetClassicMenuMode();
                }
            }
        }

        /// <summary>
        /// Builds TextInfoData from a text box's appearance and measured size. Both brushes are
        /// cast to SolidColorBrush, and any other brush type makes the cast throw. Only Oblique
        /// counts as italic, which matches what SetTextBox writes. Underline comes from
        /// squareMenu.isFontUnderline rather than the box's decorations.
        /// </summary>
        private TextInfoData GetTextInfoData(TextBox textBoxData, Squaremenu squareMenu)
        {
            TextInfoData textInfoData = new TextInfoData();
            textInfoData.FontColor = ((SolidColorBrush)textBoxData.Foreground).Color;
            textInfoData.FontName = textBoxData.FontFamily.Source;
            textInfoData.FontSize = textBoxData.FontSize;
            textInfoData.BackgroundColor = ((SolidColorBrush)textBoxData.Background).Color;
            textInfoData.Opacity = textBoxData.Opacity;
            if (textBoxData.FontStyle == FontStyles.Oblique)
            {
                textInfoData.FontItalic = true;
            }
            else
            {
                textInfoData.FontItalic = false;
            }
            if (textBoxData.FontWeight == FontWeights.Bold)
            {
                textInfoData.FontBold = true;
            }
            else
            {
                textInfoData.FontBold = false;
            }

            if (squareMenu.isFontUnderline)
            {
                textInfoData.FontUnderline = true;
            }
            else
            {
                textInfoData.FontUnderline = false;
            }

            double scale = this.objectCanvas.GetScale();

            // Measures the untrimmed text. Trailing spaces still widen the rectangle even though
            // the stored text is trimmed below.
            Size size = Globals.MeasureString(textBoxData.Text, textBoxData.FontFamily, textBoxData.FontStyle, textBoxData.FontWeight, textBoxData.FontStretch, textInfoData.FontSize);

            // X and Y become minus half the scaled size, centring the rectangle on the origin.
            // CreateObjectCanvasText overwrites them with the commit position.
            Point point = new Point(0, 0);
            point.X -= size.Width * scale / 2.0;
            point.Y -= size.Height * scale / 2.0;

            // The width of "0" is measured at FontSize divided by currentSclaefactor, undoing the
            // zoom that SetTextBox applies to the box through its LayoutTransform.
            Size EMsize = Globals.MeasureString("0", textBoxData.FontFamily, textBoxData.FontStyle, textBoxData.FontWeight, textBoxData.FontStretch, textBoxData.FontSize / currentSclaefactor);
            double expandheight = size.Height * scale + 15;

            double expandWidth = 0;
            // Small fonts, below 18 after that division, get 10 extra units of width. Example:
            // measured 100x20, scale 2, zero-width 10, size 12: width = 100 + 7 + 10 = 117, height
            // = 20*2 + 15 = 55, X = -100, Y = -20.
            if (textBoxData.FontSize / currentSclaefactor < 18)
            {
                expandWidth = size.Width + EMsize.Width * 0.7 + 10;
            }
            else
            {
                expandWidth = size.Width + EMsize.Width * 0.7;
            }

            // The width and height set just after rect are replaced by the expanded values at the
            // end. Only textInfoData carries the result; rect is local.
            Rect rect = new Rect(point, new Size(size.Width * scale, size.Height * scale));
            textInfoData.Rectangle.Height = expandheight;
            textInfoData.Rectangle.Width = size.Width * scale;
            textInfoData.Rectangle.X = rect.X;
            textInfoData.Rectangle.Y = rect.Y;
            textInfoData.Text = textBoxData.Text.TrimEnd();
            rect.Height = expandheight;
            rect.Width = expandWidth;
            textInfoData.Rectangle.Height = expandheight;
            textInfoData.Rectangle.Width = expandWidth;
            return textInfoData;
        }

        /// <summary>
        /// Opens an edit box over the first selected object. It returns null when nothing is
        /// selected or when reading the selection throws. If that object has no text data, the
        /// method continues with the squareMenu.textData already present, and op stays (0,0).
        /// </summary>
        private TextBox SetTextBox(Point position, double rotationAngle, Squaremenu squareMenu)
        {
            // p starts in UICanvas coordinates. It is then replaced by the object's canvas-space
            // corner for the box constructor, while op holds that corner translated into UICanvas
            // for placement.
            Point p = this.drawingCanvas.TranslatePoint(position, this.UICanvas);
            Point op = new Point(0, 0);
            
            try
            {
                if (this.drawingCanvas.selectedObjectList.Count() > 0)
                {
                    TextInfoData textInfodata = this.objectCanvas.GetObjectTextProperty(this.drawingCanvas.selectedObjectList.First().Key.Id);
                    if (textInfodata != null)
                    {
                        p = new Point(textInfodata.Rectangle.X, textInfodata.Rectangle.Y);
                        op = this.drawingCanvas.TranslatePoint(p, this.UICanvas);
                        // The original is collapsed while it is edited. objIds then holds only its
                        // id, which the empty-text commit removes.
                        this.objectCanvas.SetObjectVisibility(this.drawingCanvas.selectedObjectList.First().Key.Id, Visibility.Collapsed);
                        objIds.Clear();
                        objIds.Add(this.drawingCanvas.selectedObjectList.First().Key.Id);
                        squareMenu.textData = textInfodata;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
            double scale = this.objectCanvas.GetScale();
            squareMenu.editText = new global::SquareMenu.EditTextBoxForText(this.drawingCanvas,this, squareMenu, p,rotationAngle);
            // Scales the box to the current zoom so it overlays the object at the same visual
            // size.
            squareMenu.editText.LayoutTransform = new ScaleTransform(currentSclaefactor, currentSclaefactor);

            if (this.drawingCanvas.selectedObjectList.Count() > 0)
            {
                squareMenu.editTextobjectInfo = this.drawingCanvas.selectedObjectList.First().Key;
            }
            else
            {
                squareMenu.editTextobjectInfo = new ObjectInfoData();
            }
            // Same bound that CreateObjectCanvasText clamps the committed rectangle to.
            squareMenu.editText.MaxHeight = this.drawingCanvas.ActualHeight;
            squareMenu.editText.MaxWidth = this.drawingCanvas.ActualWidth;
           
            squareMenu.editText.MaxLength = App.DefaultSettings.PensoftAppSettings.FontSettings.MaximumInputLength;
            // These subscriptions are undone in CreateObjectCanvasText and
            // editText_OnEditingCompleted.
            squareMenu.editText.SizeChanged += new System.Windows.SizeChangedEventHandler(this.textBox_SizeChanged);
            squareMenu.editText.OnEditingCompleted += new EditTextBoxForText.EditingCompletedHandler(editText_OnEditingCompleted);
            squareMenu.editText.AcceptsReturn = true;
           
            squareMenu.editText.Focusable = true;

            squareMenu.editText.FontSize = squareMenu.textData.FontSize;
            squareMenu.editText.FontFamily = new FontFamily(squareMenu.textData.FontName);
            squareMenu.editText.Foreground = new SolidColorBrush(squareMenu.textData.FontColor);
            squareMenu.editText.Background = new SolidColorBrush(squareMenu.textData.BackgroundColor);
            // The underline flag is kept on the square menu because GetTextInfoData reads it from
            // there on commit.
            if (squareMenu.textData.FontUnderline)
            {
                squareMenu.isFontUnderline = true;
                TextDecoration td=new TextDecoration();
                td.Location = TextDecorationLocation.Underline;
                squareMenu.editText.TextDecorations.Add(td);
            }
            else {
                squareMenu.isFontUnderline = false;
                squareMenu.editText.TextDecorations.Clear();
            }
            if (squareMenu.textData.FontItalic)
            {
                squareMenu.editText.FontStyle = FontStyles.Oblique;
            }
            else
            {
                squareMenu.editText.FontStyle = FontStyles.Normal;
            }
            if (squareMenu.textData.FontBold)
            {
                squareMenu.editText.FontWeight = FontWeights.Bold;
            }
            else
            {
                squareMenu.editText.FontWeight = FontWeights.Normal;
            }

            squareMenu.editText.Opacity = squareMenu.textData.Opacity;
            
            squareMenu.editText.Text = squareMenu.textData.Text;
            
            //hide object from canvas
            RemovedObjectsFromCanvas(false);

            //initialize rect object
            Rect rect1 = new Rect(squareMenu.textData.Rectangle.X, squareMenu.textData.Rectangle.Y, squareMenu.textData.Rectangle.Width, squareMenu.textData.Rectangle.Height);
            // editTextobjectInfo is the selected object's own ObjectInfoData when a selection
            // exists. Its rectangle comes from the stored text data, its rotation from the
            // argument, and its scale is reset to 1.
            squareMenu.editTextobjectInfo.Rectangle = rect1;
            squareMenu.editTextobjectInfo.Rotate = rotationAngle;
            squareMenu.editTextobjectInfo.ScaleX = 1.0;
            squareMenu.editTextobjectInfo.ScaleY = 1.0;

            //select text so that to reset the cursor position
            squareMenu.editText.Select(squareMenu.editText.Text.Length, 0);

            squareMenu.editText.Visibility = Visibility.Visible;

            squareMenu.editText.HorizontalAlignment = HorizontalAlignment.Stretch;
            squareMenu.editText.VerticalAlignment = VerticalAlignment.Stretch;
            // editPoint lets RemoveTextObject commit the box at the object's original corner.
            squareMenu.editPoint.X = rect1.X;
            squareMenu.editPoint.Y = rect1.Y;
            Canvas.SetLeft(squareMenu.editText, op.X);
            Canvas.SetTop(squareMenu.editText, op.Y);
            // WPF throws if the same element is added to a collection twice, so the box is
            // inserted only once, at the bottom of the child order.
            if (!this.UICanvas.Children.Contains(squareMenu.editText))
            {
                this.UICanvas.Children.Insert(0, squareMenu.editText);
            }
            // Enables the non-forced commit in CreateObjectCanvasText.
            isObjectTextBoxCreated = true;

            squareMenu.isTextUpdate = false;
            Globals.LoadOnscreenKeyBoard();

            return squareMenu.editText;
        }

        /// <summary>
        /// Runs when a box reports editing is done. It detaches itself first so the commit cannot
        /// fire it again. An edit box updates its object at the reported location, and a new box
        /// creates one at its stored rectangle. Both are forced, so isObjectTextBoxCreated does not
        /// matter here.
        /// </summary>
        private void editText_OnEditingCompleted(object sender, object squarMenuObj, Point location, double rotation)
        {
            EditTextBoxForText textBox = (EditTextBoxForText)sender;
            textBox.OnEditingCompleted -= new EditTextBoxForText.EditingCompletedHandler(editText_OnEditingCompleted);
            if (squarMenuObj != null)
            {
                Squaremenu squaremenu = (Squaremenu)squarMenuObj;
                bool isTextUpdated = false;
                if (sender == squaremenu.editText)
                {
                    CreateObjectCanvasText(squaremenu.editText, squaremenu, location, rotation, false, true, false);
                    squaremenu.editText = null;
                    isTextUpdated = true;
                }
                else if (sender == squaremenu.textBox)
                {
                    ObjectInfoData textData = (ObjectInfoData)squaremenu.textBox.objectInfoForNewTextBox;
                    CreateObjectCanvasText(squaremenu.textBox, squaremenu, new Point(textData.Rectangle.X, textData.Rectangle.Y), rotation, false, true, true);
                    squaremenu.textBox = null;
                    isTextUpdated = true;
                }
                if (isTextUpdated)
                {
                    // With the second big pad pen on, any square menu still holding a box is
                    // switched to point select.
                    if (IsBigPad2PenOn)
                    {
                        foreach (var value in ((App)System.Windows.Application.Current).squareMenuList.Values)
                        {
                            if (value.textBox != null)
                            {
                                value.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.PointSelect);
                            }
                            if (value.editText != null && value.editTextobjectInfo != null)
                            {
                                value.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.PointSelect);
                            }
                        }
                    }
                    // The mouse square menu returns to the active selection submenu's mode. With
                    // no submenu, the default SelectType picks RectSelect or SelectInk. This is
                    // skipped in finger-select mode.
                    Squaremenu squareMenu = RetrieveSquareMenu(((App)System.Windows.Application.Current).MOUSE_ID);
                    if (squareMenu != null && squareMenu.squareMenuControl != null && !IsSelectWithFinger())
                    {
                        ISMSubmenuControl selectionSubmenu = SetSelectedSelectionMode();
                        if (selectionSubmenu == null)
                        {
                            squareMenu.squareMenuControl.Mode = (App.DefaultSettings.PensoftAppSettings.SelectType == SelectMode.RectSelect) ? SquareMenu.SquareMenuMode.RectSelect : SquareMenu.SquareMenuMode.SelectInk;
                        }
                        else
                        {
                            squareMenu.squareMenuControl.SetSquareMenuCurrentMode(selectionSubmenu.SubmenuSquareMenuMode);
                        }
                    }
                }
            }
        }
    }
}
