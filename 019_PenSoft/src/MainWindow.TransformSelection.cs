/*
 * Turns the current hit-test result in hitObjects into on-canvas selection controls, sets the
 * context menu's panels from the selected object types, and writes moves, rotations and resizes
 * made on those controls back to the object model. TransformSelectedObject is the entry point: it
 * clears the old selection controls, creates one SelectionControl per newly hit object and records
 * it in drawingCanvas.selectedObjectList, keyed by the object's data. For objects that are already
 * in that list it calls UpdateSelectionControlObjects instead. That method derives each object's
 * new location, rotation and scale from its control, applies them through objectCanvas.Operate,
 * and refreshes the controls from the re-rendered objects. hitObjects, selectedObjectList and
 * contextMenu are the state these methods share; the two SetClassicMenuMode overloads keep the
 * classic menu's selected item in step with the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Printing;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;
using System.Windows.Threading;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenData;
using CustomizeSettingsTool;
using System.Windows.Shell;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.TextFormatting;
using Microsoft.Win32;
using System.IO.Compression;
using System.Windows.Ink;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// The type of source decides two things: whether the existing entries in
        /// selectedObjectList survive (they do when the call comes from a SelectionControl), and
        /// whether already-selected objects are updated from their controls or the selection is
        /// removed. deviceId is passed on to UpdateSelectionControlObjects.
        /// </summary>
        public void TransformSelectedObject(object source, int deviceId)
        {
            if (hitObjects.Count() != 0)
            {
                UnloadClassicSubmenu(null);
                SetContextMenuItems();
                // Every existing control is taken off the canvas before the rebuild. When source
                // is a SelectionControl the dictionary keeps its entries, so the check further
                // down finds them and takes the update path rather than creating new controls.
                foreach (var pair in this.drawingCanvas.selectedObjectList)
                {
                    var selectionControl = pair.Value;
                    drawingCanvas.Children.Remove(selectionControl);

                }
                if (!(source is ObjectSelectionControl.SelectionControl))
                {
                    this.drawingCanvas.selectedObjectList.Clear();
                }
                // Resets panel visibility to its defaults before the per-type loop, which may
                // switch individual panels back on.
                contextMenu.ConvertTextPanelVisiblity = false;
                contextMenu.PropertyPanelVisiblity = true;
                contextMenu.OrderPanelVisiblity = false;

                contextMenu.TrimmingButtonlVisiblity = false;
                contextMenu.WebSearchButtonlVisiblity = false;
                if (hitObjects.Count > 1)
                {
                    contextMenu.OrderPanelVisiblity = true;
                }

                // The loop runs over a new OperationObjects built from a list copy of hitObjects.
                OperationObjects hitObjects1 = new OperationObjects(hitObjects.ToList());
                // Counts pen objects whose pen property has PenType Figure. Example: three pens,
                // one of them a Figure pen, gives 1, so the convert-to-text panel and web search
                // stay hidden for every pen in the loop.
                int convertToTextCount = hitObjects1.ToList().Where(p => p.Id.ObjectType == ObjectTypes.Pen).ToList().Where(p => objectCanvas.GetObjectPenProperty(p.Id) != null && objectCanvas.GetObjectPenProperty(p.Id).PenType == PenTypes.Figure).Count();

                foreach (var data in hitObjects1)
                {
                    // If the window is unloaded part-way through, the method returns without
                    // running SimilarObjects, SetClassicMenuMode or
                    // CreateCacheWithoutErasableImage.
                    if (!this.IsLoaded)
                    {
                        return;
                    }
                    // Each iteration overwrites contextMenuMode, so after the loop it reflects the
                    // type of the last object processed.
                    switch (data.Id.ObjectType)
                    {
                        case ObjectTypes.Pen:
                            contextMenuMode = ContextMenuMode.PropertiesPen;
                            // Text conversion is offered only when no Figure pen is among the
                            // hits; web search is offered only when exactly one object is hit.
                            if (convertToTextCount < 1)
                            {
                                contextMenu.ConvertTextPanelVisiblity = true;
                                if (hitObjects.Count == 1)
                                {
                                    contextMenu.WebSearchButtonlVisiblity = true;
                                }
                            }
                            else
                            {
                                contextMenu.ConvertTextPanelVisiblity = false;
                                contextMenu.WebSearchButtonlVisiblity = false;
                            }
                            break;
                        case ObjectTypes.Figure:
                            contextMenuMode = ContextMenuMode.PropertiesShape;
                            break;
                        case ObjectTypes.Line:
                            contextMenuMode = ContextMenuMode.PropertiesLine;
                            break;
                        case ObjectTypes.Text:
                            contextMenuMode = ContextMenuMode.PropertiesText;

                            if (hitObjects.Count == 1)
                            {
                                contextMenu.WebSearchButtonlVisiblity = true;
                            }
                            break;
                        case ObjectTypes.Group:
                            contextMenuMode = ContextMenuMode.GroupMode;
                            // A group enables the order panel even when it is the only hit object.
                            contextMenu.OrderPanelVisiblity = true;
                            break;
                        case ObjectTypes.Image:
                            contextMenuMode = ContextMenuMode.PropertiesImage;
                            // Images hide the property panel, and trimming is offered only for a
                            // single image. SimilarObjects below can also hide the property panel.
                            contextMenu.PropertyPanelVisiblity = false;
                            if (hitObjects.Count == 1)
                            {
                                contextMenu.TrimmingButtonlVisiblity = true;
                            }
                            break;
                    }

                    // Objects are matched by Id. Only objects without an entry in
                    // selectedObjectList get a new control; the rest go to the update or removal
                    // branch.
                    if (drawingCanvas.selectedObjectList.Where(z => z.Key.Id == data.Id).ToList().Count == 0)
                    {
                        contextMenu.UnloadSubmenu();

                        ObjectSelectionControl.SelectionControl rect = null;
                        // Lines and texts get their own SelectionObjectType; every other type,
                        // including unlisted ones, uses Object.
                        switch (data.Id.ObjectType)
                        {
                            case ObjectTypes.Pen:
                                rect = new ObjectSelectionControl.SelectionControl(data.OriginalImage, data.Rectangle.Size.Height, data.Rectangle.Size.Width, ObjectSelectionControl.SelectionObjectType.Object);
                                break;
                            case ObjectTypes.Line:
                                rect = new ObjectSelectionControl.SelectionControl(data.OriginalImage, data.Rectangle.Size.Height, data.Rectangle.Size.Width, ObjectSelectionControl.SelectionObjectType.Line);
                                break;
                            case ObjectTypes.Text:
                                rect = new ObjectSelectionControl.SelectionControl(data.OriginalImage, data.Rectangle.Size.Height, data.Rectangle.Size.Width, ObjectSelectionControl.SelectionObjectType.Text);
                                break;
                            case ObjectTypes.Image:
                                rect = new ObjectSelectionControl.SelectionControl(data.OriginalImage, data.Rectangle.Size.Height, data.Rectangle.Size.Width, ObjectSelectionControl.SelectionObjectType.Object);
                                break;
                            case ObjectTypes.Figure:
                                rect = new ObjectSelectionControl.SelectionControl(data.OriginalImage, data.Rectangle.Size.Height, data.Rectangle.Size.Width, ObjectSelectionControl.SelectionObjectType.Object);
                                break;
                            case ObjectTypes.Group:
                                rect = new ObjectSelectionControl.SelectionControl(data.OriginalImage, data.Rectangle.Size.Height, data.Rectangle.Size.Width, ObjectSelectionControl.SelectionObjectType.Object);
                                break;
                            default:
                                rect = new ObjectSelectionControl.SelectionControl(data.OriginalImage, data.Rectangle.Size.Height, data.Rectangle.Size.Width, ObjectSelectionControl.SelectionObjectType.Object);
                                break;
                        }
                        rect.MinWidth = 20;
                        rect.MinHeight = 20;
                        System.Windows.Point thicknessForSelectionControl = new System.Windows.Point(0, 0);
                        // Lines thinner than the 20-unit minimum get an offset of half the
                        // shortfall, so the control is centred on the line. Example: a horizontal
                        // line with a 100×4 rectangle gives Y = (20 − 4) / 2 = 8, and the
                        // control's top is placed 8 above the line's top.
                        if (data.Id.ObjectType == ObjectTypes.Line)
                        {
                            if (data.Rectangle.Width < 20)
                            {
                                thicknessForSelectionControl.X = (20 - data.Rectangle.Width) / 2;
                            }
                            if (data.Rectangle.Height < 20)
                            {
                                thicknessForSelectionControl.Y = (20 - data.Rectangle.Height) / 2;
                            }
                        }
                        rect.IsManipulationEnabled = true;
                        rect.RotateAngle = data.Rotate;
                        // Dispatcher.Invoke returns only after RotateCursor has run, so the cursor
                        // already matches the angle before the control is added.
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            rect.RotateCursor(rect.RotateAngle);
                        }), DispatcherPriority.Normal, null);
                        // The angle is stored as a RotateTransform, which
                        // UpdateSelectionControlObjects reads back through RenderTransform.
                        RotateTransform rotate = new RotateTransform(rect.RotateAngle);
                        rect.RenderTransform = rotate;
                        rect.Loaded += new RoutedEventHandler(selectionControl_Loaded);
                        if (!drawingCanvas.Children.Contains(rect))
                        {
                            this.drawingCanvas.Children.Add(rect);
                        }

                        // The context menu is added to UICanvas only once, however many objects
                        // are selected.
                        contextMenu.isContextmenuLoaded = true;
                        if (!this.UICanvas.Children.Contains(contextMenu))
                        {
                            this.UICanvas.Children.Add(contextMenu);
                        }
                        Selector.SetIsSelected(rect, true);
                        Panel.SetZIndex(rect, 1);
                        // Subtracts the padding computed for thin lines so that the padded control
                        // stays centred on the object.
                        Canvas.SetLeft(rect, data.Rectangle.Location.X - thicknessForSelectionControl.X);
                        Canvas.SetTop(rect, data.Rectangle.Location.Y - thicknessForSelectionControl.Y);
                        // Records the mapping from object data to control that later lookups by Id
                        // depend on.
                        this.drawingCanvas.selectedObjectList[data] = rect;
                    }
                    else
                    {
                        // Runs once for each already-selected object in the loop. A
                        // SelectionControl source pushes the control geometry to the objects; any
                        // other source removes the selection.
                        if (source is ObjectSelectionControl.SelectionControl)
                        {
                            UpdateSelectionControlObjects(true, deviceId);
                        }
                        else
                        {
                            RemovedObjectsFromCanvas(false);
                        }
                    }
                }

                // When the hit objects are not considered alike, the property and convert panels
                // are hidden whatever the loop set.
                if (!SimilarObjects())
                {
                    contextMenu.PropertyPanelVisiblity = false;
                    contextMenu.ConvertTextPanelVisiblity = false;
                }
                SetClassicMenuMode();
            }
            else
            {
                UnloadClassicSubmenu(null);
                if (source is ObjectSelectionControl.SelectionControl)
                {
                    UpdateSelectionControlObjects(false, deviceId);
                }
                else
                {
                    RemovedObjectsFromCanvas(false);
                }
            }
            // Reached on every path except the early return taken when the window is unloaded.
            CreateCacheWithoutErasableImage();
        }

        /// <summary>
        /// Selects the classic menu item that matches squareMenuMode. In Properties mode an item
        /// matches when its Text equals the DisplayTitle of the selected pen submenu; otherwise it
        /// matches by classicmenuMode. If several items match, the last one processed stays
        /// selected. currentSelected must be non-null, because its submenu Id is read first.
        /// </summary>
        public void SetClassicMenuMode(SquareMenu.SquareMenuMode squareMenuMode)
        {
            Squaremenu squablockselectionmodemenu = RetrieveSquareMenu(((SubMenuBase)PSClassicMenuControl.currentSelected.ClassicSubmenuCtrl).Id);
            foreach (ClassicMenuClass classicSubmenuControl in PSClassicMenuControl.ClassicMenuItemsList.Where(p => ((squareMenuMode == SquareMenu.SquareMenuMode.Properties) ? p.Text == squablockselectionmodemenu.squareMenuControl.SelectedPenSubmenuControl.DisplayTitle : p.classicmenuMode == squareMenuMode)).ToList())
            {
                if (PSClassicMenuControl.IsLargeMode())
                {
                    PSClassicMenuControl.ClassicMenuLargeView.SelectedItem = classicSubmenuControl;
                }
                else
                {
                    PSClassicMenuControl.ClassicMenuSmallView.SelectedItem = classicSubmenuControl;
                }
                PSClassicMenuControl.currentSelected = classicSubmenuControl;
                // secondPreviousSelected ends up referring to the same item as currentSelected.
                PSClassicMenuControl.secondPreviousSelected = PSClassicMenuControl.currentSelected;
                SetAllSquaremenuMode(PSClassicMenuControl.currentSelected.classicmenuMode, null, true);
                SetCursor(null, squablockselectionmodemenu);
            }
        }

        /// <summary>
        /// Does nothing when selection is made with a finger, when the menu style is not classic,
        /// or when no classic item is selected yet. Otherwise it selects the item whose submenu is
        /// Select.
        /// </summary>
        private void SetClassicMenuMode()
        {
            if (IsSelectWithFinger())
            {
                return;
            }
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu && PSClassicMenuControl.currentSelected != null)
            {
                // The square menu is looked up from the submenu selected before the loop changes
                // currentSelected, so SetCursor receives that earlier square menu.
                Squaremenu squablockselectionmodemenu = RetrieveSquareMenu(((SubMenuBase)PSClassicMenuControl.currentSelected.ClassicSubmenuCtrl).Id);
                if (PSClassicMenuControl.IsLargeMode())
                {
                    // In both branches the inner IsLargeMode check decides which view, large or
                    // small, receives the selected item.
                    foreach (ClassicMenuClass classicSubmenuControl in PSClassicMenuControl.ClassicMenuItemsList.Where(p => p.classicsubmenu == Squaremenu.SubSquareMenu.Select))
                    {
                        if (PSClassicMenuControl.IsLargeMode())
                        {
                            PSClassicMenuControl.ClassicMenuLargeView.SelectedItem = classicSubmenuControl;
                        }
                        else
                        {
                            PSClassicMenuControl.ClassicMenuSmallView.SelectedItem = classicSubmenuControl;
                        }
                        PSClassicMenuControl.currentSelected = classicSubmenuControl;
                        PSClassicMenuControl.secondPreviousSelected = PSClassicMenuControl.currentSelected;
                        SetAllSquaremenuMode(PSClassicMenuControl.currentSelected.classicmenuMode, null, true);
                        SetCursor(null, squablockselectionmodemenu);
                    }
                }
                else
                {
                    foreach (ClassicMenuClass classicSubmenuControl in PSClassicMenuControl.ClassicMenuItemsList.Where(p => p.classicsubmenu == Squaremenu.SubSquareMenu.Select))
                    {
                        if (PSClassicMenuControl.IsLargeMode())
                        {
                            PSClassicMenuControl.ClassicMenuLargeView.SelectedItem = classicSubmenuControl;
                        }
                        else
                        {
                            PSClassicMenuControl.ClassicMenuSmallView.SelectedItem = classicSubmenuControl;
                        }
                        PSClassicMenuControl.currentSelected = classicSubmenuControl;
                        PSClassicMenuControl.secondPreviousSelected = PSClassicMenuControl.currentSelected;
                        SetAllSquaremenuMode(PSClassicMenuControl.currentSelected.classicmenuMode, null, true);
                        SetCursor(null, squablockselectionmodemenu);
                    }
                }
            }
        }
        /// <summary>
        /// Returns true for an empty hit list or a single non-group object. Otherwise it returns
        /// false unless the first object is an Image, and then requires all types to be equal.
        /// Examples: [Image, Image] gives true; [Image, Pen] gives false; [Pen, Pen] gives false; a
        /// lone Group gives false.
        /// </summary>
        private bool SimilarObjects()
        {
            ObjectTypes tempType = ObjectTypes.Image;
            bool isFirst = true;
            if (hitObjects != null && hitObjects.Count() != 0)
            {
                if (hitObjects.Count() == 1 && hitObjects.First().Id.ObjectType != ObjectTypes.Group)
                    return true;
                else if (hitObjects.First().Id.ObjectType != ObjectTypes.Image)
                    return false;
            }
            foreach (var oprObjt in hitObjects.Reverse())
            {
                if (isFirst)
                {
                    // The initial Image value is replaced by the first visited type before any
                    // comparison is made.
                    tempType = oprObjt.Id.ObjectType;
                    isFirst = false;
                }
                else if (tempType != oprObjt.Id.ObjectType)
                {
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// For each selection control it derives the object's new location, rotation and scale,
        /// collects the changed objects, applies them with Operate, and refreshes the controls.
        /// When isReducingSize is true, it also re-attaches the Loaded handler and puts the control
        /// back on the canvas.
        /// </summary>
        internal void UpdateSelectionControlObjects(bool isReducingSize, int deviceID)
        {

            OperationObjects updateOprObjs = new OperationObjects();
            Collection<ObjectId> updatedObjIds = new Collection<ObjectId>();
            ObjectInfoData updateObject = null;
            foreach (var pair in this.drawingCanvas.selectedObjectList)
            {
                var selectionControl = pair.Value;
                // The control's position is read before its size is clamped to the 20-unit
                // minimum.
                Point selectionControlPoint = new Point(Canvas.GetLeft(selectionControl), Canvas.GetTop(selectionControl));

                if (selectionControl.ActualWidth < 20)
                {
                    selectionControl.Width = 20;
                }
                if (selectionControl.ActualHeight < 20)
                {
                    selectionControl.Height = 20;
                }
                if (isReducingSize)
                {
                    // Removing the handler before adding it keeps a single subscription to
                    // selectionControl_Loaded, however often this runs.
                    selectionControl.Loaded -= new RoutedEventHandler(selectionControl_Loaded);
                    selectionControl.Loaded += new RoutedEventHandler(selectionControl_Loaded);
                    selectionControl.RotateAngle = pair.Key.Rotate;
                    if (!drawingCanvas.Children.Contains(selectionControl))
                    {
                        drawingCanvas.Children.Add(selectionControl);
                    }
                }
                updateObject = pair.Key;
                Point objectPoint = updateObject.Rectangle.Location;
                double prevRotate = updateObject.Rotate;
                updateObject.Rotate = selectionControl.RotateAngle;
                Point newLocation = new Point();
                // The offset from the object's position to the control's is added to the object's
                // position, so newLocation ends up equal to the control's position. Example:
                // object X 100 and control X 130 give 100 + 30 = 130; control X 80 gives 100 − 20
                // = 80.
                if (selectionControlPoint.X > objectPoint.X)
                {
                    newLocation.X = updateObject.Rectangle.Location.X + Math.Abs(selectionControlPoint.X - objectPoint.X);
                }
                else
                {
                    newLocation.X = updateObject.Rectangle.Location.X - Math.Abs(selectionControlPoint.X - objectPoint.X);
                }
                if (selectionControlPoint.Y > objectPoint.Y)
                {
                    newLocation.Y = updateObject.Rectangle.Location.Y + Math.Abs(selectionControlPoint.Y - objectPoint.Y);
                }
                else
                {
                    newLocation.Y = updateObject.Rectangle.Location.Y - Math.Abs(selectionControlPoint.Y - objectPoint.Y);
                }

                // If the control carries a RotateTransform, its angle replaces the RotateAngle
                // value set above.
                RotateTransform rotate = pair.Value.RenderTransform as RotateTransform;
                if (rotate != null)
                {
                    updateObject.Rotate = rotate.Angle;
                }
                double prevScaleX = updateObject.ScaleX;
                double prevScaleY = updateObject.ScaleY;
                // The factor from CalculateSacleFactor is multiplied into the object's accumulated
                // ScaleX and ScaleY.
                Point scale = CalculateSacleFactor(updateObject, pair.Value);
                updateObject.ScaleX *= scale.X;
                updateObject.ScaleY *= scale.Y;
                // For lines the Y scale is divided back out, keeping only the X stretch. Y moves
                // down by half the height difference, which undoes the centring padding: a 20-high
                // control over a 4-high line adds 8.
                if (updateObject.Id.ObjectType == ObjectTypes.Line)
                {
                    if(selectionControl.ActualHeight != updateObject.Rectangle.Height)
                    {
                        newLocation.Y += (selectionControl.ActualHeight - updateObject.Rectangle.Height) / 2;
                    }
                    updateObject.ScaleY /= scale.Y;
                }
                updateObject.Rectangle.Location = newLocation;
                updateOprObjs.Add(updateObject);
                // The control's bounds in UICanvas coordinates place the context menu at their
                // bottom-right corner.
                Rect Enclosedbounds = selectionControl.GetEnclosedBounds(this.UICanvas);

                if (ObjectTypes.Text == updateObject.Id.ObjectType)
                {

                    // The text property's rectangle takes the control's size and new location.
                    TextInfoData updateText = objectCanvas.GetObjectTextProperty(updateObject.Id);

                    if (updateText != null)
                    {
                        updateText.Rectangle.Height = selectionControl.ActualHeight;
                        updateText.Rectangle.Width = selectionControl.ActualWidth;
                        updateText.Rectangle.Location = newLocation;
                    }
                    // Text objects are always marked as updated. Removing and re-adding moves the
                    // object to the end of updateOprObjs. rotate.Angle is read here without a null
                    // check.
                    updateObject.Rotate = rotate.Angle;
                    updateObject.Rectangle.X = newLocation.X;
                    updateObject.Rectangle.Y = newLocation.Y;
                    updatedObjIds.Add(updateObject.Id);
                    updateOprObjs.Remove(updateObject);
                    updateOprObjs.Add(updateObject);
                }
                else if (!Globals.IsDoubleValuesSame(objectPoint.X, selectionControlPoint.X) ||
                        !Globals.IsDoubleValuesSame(objectPoint.Y, selectionControlPoint.Y) ||
                        !Globals.IsDoubleValuesSame(prevRotate, updateObject.Rotate) ||
                        !Globals.IsDoubleValuesSame(prevScaleX, updateObject.ScaleX) ||
                        !Globals.IsDoubleValuesSame(prevScaleY, updateObject.ScaleY))
                {
                    // A change in position, rotation or either scale, compared through
                    // IsDoubleValuesSame, marks the object as updated.
                    updatedObjIds.Add(updateObject.Id);
                }
                else
                {
                    // When nothing changed, the context menu is shown and the method returns at
                    // once, so Operate is not reached in this call.
                    contextMenu.DeviceId = deviceID;
                    contextMenu.LoadSubmenu(Enclosedbounds.BottomRight, Enclosedbounds.Width, Enclosedbounds.Height);
                    return;
                }
                // A figure whose control is no thicker than the stroke thickness in either
                // dimension is removed instead. Example: with thickness 25, a 20-wide control
                // meets the condition.
                Squaremenu squareMenu = RetrieveSquareMenu(deviceID);
                if (ObjectTypes.Figure == updateObject.Id.ObjectType)
                {
                    if (selectionControl.ActualHeight <= squareMenu.figureData.Thickness || selectionControl.ActualWidth <= squareMenu.figureData.Thickness)
                    {
                        RemovedObjectsFromCanvas(true);
                        return;
                    }
                }

                // Reloaded for each control, so the menu ends up placed at the last control's
                // bounds.
                contextMenu.DeviceId = deviceID;
                contextMenu.LoadSubmenu(Enclosedbounds.BottomRight, Enclosedbounds.Width, Enclosedbounds.Height);
            }
            objectCanvas.CancelAllHighlightObject();

            try
            {
                // updateObject holds the last object processed, so that object's type decides
                // between this path and the text path below. After Operate, each updated object is
                // re-fetched and its control gets the new image, size and location.
                if (updateObject != null && updateObject.Id.ObjectType != ObjectTypes.Text)
                {
                    objectCanvas.Operate(updateOprObjs);
                    foreach (var updatedObjectId in updatedObjIds)
                    {
                        Collection<ObjectId> updatedObjIdcollection = new Collection<ObjectId>();
                        updatedObjIdcollection.Add(updatedObjectId);
                        OperationObjects oprObjt = objectCanvas.GetOperationObject(updatedObjIdcollection);
                        var pair = drawingCanvas.selectedObjectList.Where(p => p.Key.Id == oprObjt[0].Id).FirstOrDefault();
                        pair.Value.UpdateSelectionControl(oprObjt[0].OriginalImage, oprObjt[0].Rectangle.Height, oprObjt[0].Rectangle.Width, oprObjt[0].Rectangle.Location);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception here drops the selection, warns the user and forces a garbage
                // collection.
                RemovedObjectsFromCanvas(false);
                Globals.ShowPensoftMessage("System is running on very less virtual memory.\n Please select less number of objects to continue with the operation.", MessageBoxButton.OK, MessageBoxImage.Warning);
                GC.Collect();
            }

            if (updateObject != null && updateObject.Id.ObjectType == ObjectTypes.Text)
            {
                // For each updated text object that still has a control and a text property, an
                // AutoResizeText is constructed with UpdateCalculatedSizeForTextObjectResize as
                // its callback.
                objectCanvas.Operate(updateOprObjs);
                foreach (var updatedTextObj in updateOprObjs.Where(p => p.Id.ObjectType == ObjectTypes.Text))
                {

                    var updatedObjs = drawingCanvas.selectedObjectList.Where(p => p.Key.Id == updatedTextObj.Id);
                    if (0 < updatedObjs.Count())
                    {
                        var selectedObject = updatedObjs.First();
                        var updateObject1 = selectedObject.Key;
                        var textInfo = objectCanvas.GetObjectTextProperty(updateObject1.Id);
                        if (textInfo != null)
                        {


                            new AutoResizeText(this.UICanvas, drawingCanvas, updateObject1, textInfo, new AutoResizeText.OnTextAreaCalculated(UpdateCalculatedSizeForTextObjectResize));
                        }
                    }

                }
            }

        }
    }
}
