/*
 * Handles the square context menu's actions for the main window. It applies line properties from
 * the shape property submenu to the selected object, and it reorders, rotates, cuts, groups,
 * ungroups, deletes, copies and duplicates the current selection. Each action reads
 * drawingCanvas.selectedObjectList, whose keys are ObjectInfoData and whose values are selection
 * controls, and sends object ids or objects to objectCanvas to do the work. The shared hitObjects
 * collection holds the objects last acted on: rotation, group and ungroup replace it, and the
 * reorder handlers reuse it. Duplicate keeps duplicateObjectLocation and selectedObjectLocation
 * between calls so that repeated duplicates of the same object step outward.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using PenSoft.Properties;

using Sharp.RenbeTix.ElnoVo.Note;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using Sharp.RenbeTix.SHPenData.Types;
using LibDCOSetting;
using System.Windows.Interop;

#endregion using

namespace PenSoft
{
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Has two paths. In PropertiesLine mode, on a property change that also changes visibility
        /// with a stored entry, the stored line property is written back and the selection box is
        /// refreshed. In every other case the event's values are copied into the menu and applied
        /// to the first selected object, which is then stored for the first path.
        /// </summary>
        private void lineProp_OnShapeSelection(object sender, PropShapePropertyEventArgs e)
        {

            PropShapePropertyEventArgs ev = (PropShapePropertyEventArgs)e;

            ShapePropertySubmenuControl shapeProperty = sender as ShapePropertySubmenuControl;
            // The menu is found by the submenu's ID, and both the menu and its squareMenuControl
            // must exist before anything is changed.
            Squaremenu menu = RetrieveSquareMenu(shapeProperty.GetID());

            if (menu == null || menu.squareMenuControl == null) { return; }

            if (contextMenuMode == ContextMenuMode.PropertiesLine && ev.isPropertyChange && ev.visibilityChange && menu.contextMenuSelectedLineObjectList.Keys.Count() > 0)
            {
                objectCanvas.SetObjectLineProperty(menu.contextMenuSelectedLineObjectList.First().Key, menu.contextMenuSelectedLineObjectList.First().Value);
                // ev is the same instance as e, so these flags are cleared on the event argument
                // object itself.
                ev.visibilityChange = false;
                ev.isPropertyChange = false;
                if (this.drawingCanvas.selectedObjectList.Count > 0)
                {
                    // Only the first selected object's selection control is refreshed.
                    KeyValuePair<ObjectInfoData, ObjectSelectionControl.SelectionControl> insertedSelection = this.drawingCanvas.selectedObjectList.First();
                    // The object is fetched again from objectCanvas by id so its rectangle and
                    // image reflect the property just applied.
                    OperationObjects objects = objectCanvas.GetOperationObject(new Collection<ObjectId>() { insertedSelection.Key.Id });
                    if (objects != null)
                    {
                        ObjectInfoData objectinfo = objects[0];
                        Point padding = new Point(0, 0);
                        // Pads small objects so a 20-unit area is centred on them. For example, X
                        // 100 and width 8 give padding.X (20 − 8) / 2 = 6 and location X 94. The
                        // span 94–114 shares the centre 104 with the object's span 100–108. Sizes
                        // of 20 or more get no padding.
                        if (objectinfo.Rectangle.Width < 20) { padding.X = (20 - objectinfo.Rectangle.Width) / 2; }
                        if (objectinfo.Rectangle.Height < 20) { padding.Y = (20 - objectinfo.Rectangle.Height) / 2; }

                        Point updatedLocation = new Point(objectinfo.Rectangle.Location.X - padding.X, objectinfo.Rectangle.Location.Y - padding.Y);
                        // The selection key's rectangle is synced to the canvas copy so later
                        // handlers, such as duplicate, see the new bounds.
                        insertedSelection.Key.Rectangle = objectinfo.Rectangle;
                        insertedSelection.Value.UpdateSelectionControl(objectinfo.OriginalImage,objectinfo.Rectangle.Height,objectinfo.Rectangle.Width, updatedLocation);
                    }
                }
                return;
            }

            // Raw submenu values are kept on the menu. The drawing-type copies in
            // contextMenulineData are converted below.
            menu.SelectedColor = ev.SelectedBorderLineColor;
            menu.SelectedThickness = ev.SelectedThickness;
            menu.PointLineStartStyle = ev.SelectedLinePointStartStyle;
            menu.PointLineEndStyle = ev.SelectedLinePointEndStyle;

            menu.contextMenulineData.StyleMiddle = GetShapeBorderLineStyle(ev.SelectedBorderLineStyle);
            // Color is a value type, so the alpha changes below affect only
            // contextMenulineData.LineColor and not menu.SelectedColor.
            menu.contextMenulineData.LineColor = menu.SelectedColor;
            menu.contextMenulineData.Thickness = menu.SelectedThickness;
            menu.contextMenulineData.StyleEnd = GetLinePointStyle(menu.PointLineEndStyle);
            menu.contextMenulineData.StyleStart = GetLinePointStyle(menu.PointLineStartStyle);

            // Translucent shapes take the alpha from Globals.GetAlphaValue(), and all others are
            // forced fully opaque. A colour equal to Colors.Transparent keeps its own alpha in
            // both cases.
            if (ev.ShapeTranslucent && ev.SelectedBorderLineColor != Colors.Transparent)
                menu.contextMenulineData.LineColor.A = Globals.GetAlphaValue();
            else if (ev.SelectedBorderLineColor != Colors.Transparent)
                menu.contextMenulineData.LineColor.A = 255;

            // Only the first selected object receives the new line settings, even when several are
            // selected.
            if (this.drawingCanvas.selectedObjectList.Count() != 0)
            {
                ObjectInfoData selectedObjectInfo = this.drawingCanvas.selectedObjectList.First().Key;
                LineInfoData selectedObjectProperty = objectCanvas.GetObjectLineProperty(selectedObjectInfo.Id);
                // If the canvas returns no line property for the object, nothing is drawn and the
                // stored list keeps its previous entry.
                if (selectedObjectProperty != null)
                {
                    selectedObjectProperty.LineColor = menu.contextMenulineData.LineColor;
                    selectedObjectProperty.Thickness = menu.contextMenulineData.Thickness;
                    selectedObjectProperty.StyleMiddle = menu.contextMenulineData.StyleMiddle;
                    selectedObjectProperty.StyleEnd = menu.contextMenulineData.StyleEnd;
                    selectedObjectProperty.StyleStart = menu.contextMenulineData.StyleStart;
                    objectCanvas.DrawLinePropertyChange(this.drawingCanvas.selectedObjectList.First().Key.Id, selectedObjectProperty);
                    // Clearing first keeps exactly one entry: the object just edited and its
                    // property, which the PropertiesLine path at the top reads back.
                    menu.contextMenuSelectedLineObjectList.Clear();
                    ObjectId lastObjectId = this.drawingCanvas.selectedObjectList.First().Key.Id;
                    menu.contextMenuSelectedLineObjectList.Add(lastObjectId, selectedObjectProperty);
                    ev.visibilityChange = false;
                }
            }
        }

        /// <summary>
        /// Maps the submenu's end-point style to the drawing type. Flat and any unlisted value both
        /// map to Flat.
        /// </summary>
        private PointStyleTypes GetLinePointStyle(ShapePropertySubmenuControl.LinePointStyleProp LinePointStyle)
        {
            PointStyleTypes objNewtype = PointStyleTypes.Flat;

            switch (LinePointStyle)
            {
                case ShapePropertySubmenuControl.LinePointStyleProp.Flat:
                    objNewtype = PointStyleTypes.Flat;
                    break;
                case ShapePropertySubmenuControl.LinePointStyleProp.Arrow1:
                    objNewtype = PointStyleTypes.Arrow1;
                    break;
                case ShapePropertySubmenuControl.LinePointStyleProp.Arrow2:
                    objNewtype = PointStyleTypes.Arrow2;
                    break;
                case ShapePropertySubmenuControl.LinePointStyleProp.Circle:
                    objNewtype = PointStyleTypes.Circle;
                    break;
                case ShapePropertySubmenuControl.LinePointStyleProp.Rhombus:
                    objNewtype = PointStyleTypes.Rhombus;
                    break;
                case ShapePropertySubmenuControl.LinePointStyleProp.Square:
                    objNewtype = PointStyleTypes.Square;
                    break;
                // Unknown passes through as Unknown instead of falling back to Flat.
                case ShapePropertySubmenuControl.LinePointStyleProp.Unknown:
                    objNewtype = PointStyleTypes.Unknown;
                    break;
                default:
                    break;
            }

            return objNewtype;
        }

        /// <summary>
        /// The four reorder handlers differ only in the OrderTypes value. Each acts on hitObjects
        /// and fills it from the current selection only when it is empty. A non-empty hitObjects
        /// left by an earlier rotate, group or ungroup is used as is, even if it no longer matches
        /// the selection.
        /// </summary>
        private void contextMenu_BringForwardUpdate()
        {
            if (hitObjects.Count == 0) { drawingCanvas.selectedObjectList.Keys.ToList().ForEach(p => { hitObjects.Add(p); }); }
            objectCanvas.ReorderObject(hitObjects.GetObjectIds(), OrderTypes.Front);
        }

        private void contextMenu_SendBackwardUpdate()
        {
            if (hitObjects.Count == 0) { drawingCanvas.selectedObjectList.Keys.ToList().ForEach(p => { hitObjects.Add(p); }); }
            // Rear is the one-step counterpart of Rearmost below, as Front is to Forefront.
            objectCanvas.ReorderObject(hitObjects.GetObjectIds(), OrderTypes.Rear);
        }

        private void contextMenu_BringtoFrontUpdate()
        {
            if (hitObjects.Count == 0) { drawingCanvas.selectedObjectList.Keys.ToList().ForEach(p => { hitObjects.Add(p); }); }
            objectCanvas.ReorderObject(hitObjects.GetObjectIds(), OrderTypes.Forefront);
        }

        private void contextMenu_SendToBackUpdate()
        {
            if (hitObjects.Count == 0) { drawingCanvas.selectedObjectList.Keys.ToList().ForEach(p => { hitObjects.Add(p); }); }
            objectCanvas.ReorderObject(hitObjects.GetObjectIds(), OrderTypes.Rearmost);
        }

        /// <summary>
        /// Rotation changes the selected ObjectInfoData keys in place, so the selection's own data
        /// carries the new angle. hitObjects is rebuilt from the selection so a later reorder acts
        /// on the same objects.
        /// </summary>
        private void contextMenu_RotateRightUpdate()
        {
            if (this.drawingCanvas.selectedObjectList.Count > 0)
            {
                OperationObjects objects = new OperationObjects();
                hitObjects.Clear();
                foreach (ObjectInfoData hitItem in drawingCanvas.selectedObjectList.Keys)
                {
                    // The angle is not wrapped here: 270 plus 90 gives 360.
                    hitItem.Rotate += 90.0;
                    objects.Add(hitItem);
                    hitObjects.Add(hitItem);
                }
                objectCanvas.Operate(objects);
            }
        }

        private void contextMenu_RotateLeftUpdate()
        {
            if (this.drawingCanvas.selectedObjectList.Count > 0)
            {
                OperationObjects objects = new OperationObjects();
                hitObjects.Clear();

                foreach (ObjectInfoData hitItem in drawingCanvas.selectedObjectList.Keys)
                {
                    // Left rotation adds −90. For example, 0 becomes −90 with no wrapping.
                    hitItem.Rotate += -90.0;
                    objects.Add(hitItem);
                    hitObjects.Add(hitItem);
                }
                objectCanvas.Operate(objects);
            }
        }

        /// <summary>
        /// Same pattern as the other rotations with a fixed 180-degree step.
        /// </summary>
        private void contextMenu_Rotate180degreesUpdate(int DeviceId)
        {
            if (this.drawingCanvas.selectedObjectList.Count > 0)
            {
                OperationObjects objects = new OperationObjects();
                hitObjects.Clear();

                foreach (ObjectInfoData hitItem in drawingCanvas.selectedObjectList.Keys)
                {
                    hitItem.Rotate += 180.0;
                    objects.Add(hitItem);
                    hitObjects.Add(hitItem);
                }
                objectCanvas.Operate(objects);
            }
        }

        private void contextMenu_RotateInputdegreesUpdate(double rotateDegrees)
        {
            if (this.drawingCanvas.selectedObjectList.Count > 0)
            {
                OperationObjects objects = new OperationObjects();
                hitObjects.Clear();

                foreach (ObjectInfoData hitItem in drawingCanvas.selectedObjectList.Keys)
                {
                    hitItem.Rotate += rotateDegrees;
                    objects.Add(hitItem);
                    hitObjects.Add(hitItem);
                }
                // The custom angle is recorded only when at least one object was rotated, since
                // this line is inside the selection check.
                lastrotateangle = rotateDegrees;
                objectCanvas.Operate(objects);
            }
        }

        /// <summary>
        /// Cut, delete and copy each gather the selected ids into one collection before calling
        /// objectCanvas. Cut and delete then call RemovedObjectsFromCanvas(true), while copy does
        /// not.
        /// </summary>
        private void contextMenu_CutUpdate()
        {
            if (this.drawingCanvas.selectedObjectList.Count > 0)
            {
                Collection<ObjectId> items = new Collection<ObjectId>();
                foreach (KeyValuePair<ObjectInfoData, ObjectSelectionControl.SelectionControl> selObject in drawingCanvas.selectedObjectList)
                {
                    items.Add(selObject.Key.Id);
                }
                objectCanvas.CutObject(items);

                RemovedObjectsFromCanvas(true);
                
            }
        }

        /// <summary>
        /// Ungrouping sends all selected ids, including any that are not groups, to
        /// CancelGroupObject.
        /// </summary>
        private void contextMenu_UnGroupUpdate()
        {
            if (this.drawingCanvas.selectedObjectList.Count > 0)
            {
                Collection<ObjectId> objects = new Collection<ObjectId>();

                foreach(KeyValuePair<ObjectInfoData,ObjectSelectionControl.SelectionControl> item in drawingCanvas.selectedObjectList)
                {
                    ObjectInfoData hitItem = item.Key;
                    objects.Add(hitItem.Id);
                }
                // The ids returned by CancelGroupObject are used below to rebuild hitObjects from
                // fresh canvas data.
                Collection<ObjectId> items = objectCanvas.CancelGroupObject(objects);

                RemovedObjectsFromCanvas(true);

                // After the call, hitObjects holds the objects that came out of the ungroup, so a
                // following reorder acts on them rather than on the old selection.
                hitObjects = objectCanvas.GetOperationObject(items);


            }
        }

        private void contextMenu_GroupUpdate()
        {
            // Grouping needs at least two selected objects, and a single selection does nothing.
            if (this.drawingCanvas.selectedObjectList.Count > 1)
            {
                Collection<ObjectId> objects = new Collection<ObjectId>();
                foreach (KeyValuePair<ObjectInfoData, ObjectSelectionControl.SelectionControl> item in drawingCanvas.selectedObjectList)
                {
                    ObjectInfoData hitItem = item.Key;
                    objects.Add(hitItem.Id);
                }
                // CreateGroupObject returns one id for the new group. It is wrapped in a
                // collection only because GetOperationObject takes a collection.
                ObjectId items = objectCanvas.CreateGroupObject(objects);

                RemovedObjectsFromCanvas(true);

                Collection<ObjectId> collectionItems = new Collection<ObjectId>();
                collectionItems.Add(items);

                // hitObjects now holds just the new group.
                hitObjects = objectCanvas.GetOperationObject(collectionItems);
            }
        }

        private void contextMenu_DeleteUpdate()
        {
            if (this.drawingCanvas.selectedObjectList.Count > 0)
            {
                Collection<ObjectId> items = new Collection<ObjectId>();
                foreach (KeyValuePair<ObjectInfoData, ObjectSelectionControl.SelectionControl> selObject in drawingCanvas.selectedObjectList)
                {
                    items.Add(selObject.Key.Id);
                }
                objectCanvas.RemoveObject(items);

                RemovedObjectsFromCanvas(true);
            }
        }

        /// <summary>
        /// Copy leaves the selection and canvas unchanged and only passes the ids to
        /// objectCanvas.CopyObject.
        /// </summary>
        private void contextMenu_CopyUpdate()
        {
            if (this.drawingCanvas.selectedObjectList.Count > 0)
            {
                Collection<ObjectId> items = new Collection<ObjectId>();
                foreach (KeyValuePair<ObjectInfoData, ObjectSelectionControl.SelectionControl> selObject in drawingCanvas.selectedObjectList)
                {
                    items.Add(selObject.Key.Id);
                }

                objectCanvas.CopyObject(items);
            }
        }

        /// <summary>
        /// Duplicated objects are placed 25 units right and down from a base point. The base is
        /// either the first selected object's location or the previous copy's location.
        /// </summary>
        private void contextMenu_DuplicateUpdate()
        {
            try
            {
                if (this.drawingCanvas.selectedObjectList.Count > 0)
                {
                    Collection<ObjectId> items = new Collection<ObjectId>();
                    foreach (KeyValuePair<ObjectInfoData, ObjectSelectionControl.SelectionControl> selObject in drawingCanvas.selectedObjectList)
                    {
                        items.Add(selObject.Key.Id);
                    }

                    // The starting value (100, 100) is always replaced, because both branches
                    // below assign location.
                    Point location = new Point(100, 100);
                    // Steps from the object's own location when there is no record, the record is
                    // for another object, or the object has moved since the last duplicate. For
                    // example, an object at (50, 50) gives (75, 75), and a second duplicate
                    // without moving gives (100, 100) from the stored point.
                    if (duplicateObjectLocation.Count == 0 || duplicateObjectLocation.ContainsKey(this.drawingCanvas.selectedObjectList.First().Key.Id) == false || this.drawingCanvas.selectedObjectList.First().Key.Rectangle.Location != selectedObjectLocation)
                    {
                        location = this.drawingCanvas.selectedObjectList.First().Key.Rectangle.Location;
                        // The base is stored before the 25-unit offset, so the move check above
                        // compares against the object's location, not the copy's.
                        selectedObjectLocation = location;
                        location.X += 25;
                        location.Y += 25;
                    }
                    else
                    {
                        location = duplicateObjectLocation[this.drawingCanvas.selectedObjectList.First().Key.Id];
                        location.X += 25;
                        location.Y += 25;
                    }

                    // After each call the dictionary holds a single entry, keyed by the first
                    // selected object's id.
                    duplicateObjectLocation.Clear();
                    duplicateObjectLocation.Add(this.drawingCanvas.selectedObjectList.First().Key.Id, location);
                    // All selected ids are duplicated, but only the first selected object's
                    // position decides where the copies go.
                    objectCanvas.DuplicateObject(duplicateObjectLocation[this.drawingCanvas.selectedObjectList.First().Key.Id], items);
                }
            }
            catch(SHPenException ex)
            {
                if(SHPenException.Errors.ImageObjectCountOver == ex.ErrorCode)
                {
                    // The progress window is hidden before the message box is shown.
                    LibProgressWindow.LibProgressWindow.HideProgressWindow(true);

                    Globals.ShowPensoftMessage(Properties.Resources.MaxImageLimitReached, MessageBoxButton.OK, MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1d);
                }
            }
        }
    }
}
