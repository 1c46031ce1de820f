using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.SHPenObject;
using Sharp.RenbeTix.SHPenUtility;
using Point = System.Windows.Point;

namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// One page of a note: its stored properties (PageProperties), the controls of its objects
    /// and, while open, its visual (PageCanvas). Object changes go through the controls, which
    /// store them and record undo steps; creating and deleting objects is recorded here.
    /// </summary>
    internal class Page : IUndoable
    {
        /// <summary>Undo record of a page-level object change (the object's data and, for a delete, its group).</summary>
        [Serializable]
        public class UndoStructure : BaseControl.UndoStructureObject
        {
            public UndoStructure(ObjectId id, string tempDirectory, BaseData data = null, object option = null)
                : base(id, tempDirectory, data, option)
            {
            }
        }

        /// <summary>
        /// Previews render at 96 DPI, so one device-independent unit is one pixel; sizes are
        /// rounded up, so a page 100.2 wide renders 101 pixels wide.
        /// </summary>
        private const double PreviewDpi = 96;

        private readonly Note note;
        private readonly DataConnection connection;
        private readonly PageProperties properties;
        private readonly PageId id;
        /// <summary>
        /// Null while the page is closed. Holds top-level objects only, keyed by id; group members
        /// live under their group's children.
        /// </summary>
        private Dictionary<ObjectId, IObjectControl> controls;
        private readonly Dictionary<ObjectId, Brush> highlights = new Dictionary<ObjectId, Brush>();
        private PageCanvas canvas;
        private BitmapSource drawBitmap;
        private double gridInterval;
        private List<double> gridDash = new List<double>();
        /// <summary>
        /// Number of OpenPage calls not yet matched by ClosePage.
        /// </summary>
        private int openCount;

        /// <summary>Raised after objects of the page changed; the sender is the page.</summary>
        public event EventHandler<PageEventArg> PageUpdated;

        /// <summary>True once the eraser's image of the page needs rebuilding.</summary>
        public bool IsUpdateEraserImage { get; set; }

        /// <summary>IsUpdateEraserImage as 1 or 0.</summary>
        public int IsUpdateEraserImageInt { get { return IsUpdateEraserImage ? 1 : 0; } }

        public bool IsOpened { get { return openCount > 0; } }

        public Page(Note note, DataConnection connection, PageData data, PageId id, bool isLoadBackup)
        {
            if (note == null || connection == null || data == null || id == null)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            this.note = note;
            this.connection = connection;
            this.id = id;
            // The stored properties are created at once, so size, background and object count are
            // available before the page is opened.
            this.properties = new PageProperties(connection, data, id, isLoadBackup);
        }

        #region page data

        public PageId GetPageId() { return id; }

        public int GetPageIndex() { return properties.PageIndex; }

        public void SetPageIndex(int index) { properties.PageIndex = index; }

        public PageData GetPageData(bool isReference = true) { return properties.GetData(isReference); }

        public Size GetPageSize() { return properties.GetPageSize(); }

        /// <summary>
        /// Gives the page a new size; objects move by -rect.Location so what was at that point is
        /// at the page's origin afterwards. Recorded as one Resize step.
        /// </summary>
        public void SetPageSize(Rect rect)
        {
            Size old = GetPageSize();
            // Opening loads the controls so objects can be shifted; closing afterwards releases
            // them again unless the page was already open elsewhere.
            using (new OpenScope(this))
            {
                ApplyPageRect(rect);
            }
            // The old value is the inverse rectangle, so undo runs ApplyPageRect backwards.
            // Example: from 600 x 800, rect (10, 20, 500, 400) shifts objects by (-10, -20); undo
            // applies (-10, -20, 600, 800), shifting them by (+10, +20) and restoring 600 x 800.
            PushUndo(OperationTypes.Operation.Resize, new Rect(-rect.X, -rect.Y, old.Width, old.Height), rect);
            OnUpdated();
        }

        /// <summary>
        /// Objects move by -rect.Location; the page and its canvas take rect's size.
        /// </summary>
        private void ApplyPageRect(Rect rect)
        {
            // When the origin stays put, only the size changes and no object moves.
            if (rect.X != 0 || rect.Y != 0)
            {
                // Only top-level objects are shifted; group members are placed relative to their
                // group.
                foreach (var control in controls.Values)
                {
                    Rect r = control.GetObjectRect();
                    r.Offset(-rect.X, -rect.Y);
                    control.Move(r, true);
                }
            }
            properties.SetPageSize(rect.Size);
            if (canvas != null)
            {
                canvas.SetSize(rect.Size);
            }
        }

        public void SetPageData(double scalefactor, Point displayPosition, int pageType, int zindex, bool isToUpdate = false)
        {
            properties.SetPageData(scalefactor, displayPosition, pageType, zindex, isToUpdate);
        }

        public void UpdatePageDataParentID(string parentId)
        {
            properties.ParentPageID = parentId;
        }

        public BackgroundSetting GetBackGround() { return properties.GetBackground(); }

        public void SetBackground(BackgroundSetting background)
        {
            // Captured before replacement so the undo step can restore it.
            BackgroundSetting old = GetBackGround();
            properties.SetBackground(background);
            if (canvas != null)
            {
                canvas.SetBackground(GetBackGround());
            }
            PushUndo(OperationTypes.Operation.Property, old, background);
        }

        public void SetBackgroundColor(ColorData color)
        {
            BackgroundSetting old = GetBackGround();
            // When this returns false, the canvas is left alone and no undo step is recorded.
            if (properties.SetBackgroundColor(color))
            {
                if (canvas != null)
                {
                    canvas.SetBackground(GetBackGround());
                }
                PushUndo(OperationTypes.Operation.Property, old, GetBackGround());
            }
        }

        /// <summary>A white background with the image placed by the fit type (no image clears it).</summary>
        public void SetBackgroundImage(BitmapData image, FitTypes type)
        {
            BackgroundSetting current = GetBackGround();
            // Keeps the current colour, falling back to white when there is no background or
            // colour.
            ColorData color = current != null && current.GetColor() != null ? current.GetColor() : new ColorData(Colors.White);
            // Without an image the fit type is NONE, whatever type was asked for.
            SetBackground(new BackgroundSettingWhite(color.Color, image == null ? FitTypes.NONE : type, image));
        }

        /// <summary>Grid lines every interval (0 for none) with the dash pattern.</summary>
        public void SetBackgroundGrid(double interval, List<double> dash)
        {
            // Kept on the page so a canvas built later by OpenPage gets the same grid; grid
            // changes record no undo step.
            gridInterval = interval;
            gridDash = dash ?? new List<double>();
            if (canvas != null)
            {
                canvas.SetGrid(gridInterval, gridDash);
            }
        }

        public Visibility BackgroundGridVisibility
        {
            // With no canvas this reports Visible, and assignments are dropped.
            get { return canvas == null ? Visibility.Visible : canvas.GridVisibility; }
            set { if (canvas != null) canvas.GridVisibility = value; }
        }

        public void ChangeScale(double scale)
        {
            if (canvas != null)
            {
                // LayoutTransform, unlike RenderTransform, changes the size the canvas takes in
                // layout, so scrolling follows the zoom.
                canvas.LayoutTransform = new ScaleTransform(scale, scale);
            }
        }

        public void RemovePageAttachments()
        {
            foreach (var control in AllControls())
            {
                control.RemoveAttachments();
            }
            properties.RemoveAttachments();
        }

        #endregion

        #region open / close

        /// <summary>
        /// Loads the page's objects into controls (once) and, with attach, builds the page's visual.
        /// Calls nest: the page stays open until every OpenPage is matched by ClosePage.
        /// </summary>
        public void OpenPage(bool attach)
        {
            // Controls are loaded once per open period and shared by nested opens.
            if (controls == null)
            {
                controls = LoadControls();
            }
            // Only the first attach builds the canvas; a later OpenPage(true) reuses it, and
            // OpenPage(false) never builds one.
            if (attach && canvas == null)
            {
                canvas = new PageCanvas(GetPageSize(), GetBackGround(), 0);
                canvas.SetGrid(gridInterval, gridDash);
                foreach (var control in controls.Values.OrderBy(x => x.GetOrder()))
                {
                    Attach(control);
                }
            }
            openCount++;
        }

        /// <summary>Ends one OpenPage; the last one releases the visual, optionally saving a thumbnail first.</summary>
        public void ClosePage(bool createThumbnail)
        {
            // An unmatched ClosePage is ignored, so the count never goes negative.
            if (openCount == 0)
            {
                return;
            }
            // Taken before the count drops, so every close that asks for a thumbnail saves one,
            // not only the last; only Normal pages get thumbnails.
            if (createThumbnail && canvas != null && GetPageData(true).PageType == PageTypes.Normal)
            {
                note.SetPageThumbnail(id, GetDrawBitmap());
            }
            openCount--;
            // The last close releases every visual, detaches the canvas from its panel and drops
            // the controls, so the next open reloads them from storage.
            if (openCount == 0)
            {
                if (controls != null)
                {
                    foreach (var control in controls.Values)
                    {
                        control.ReleaseUIElement();
                    }
                }
                if (canvas != null)
                {
                    canvas.EditLayer.Children.Clear();
                    var parent = canvas.Parent as Panel;
                    if (parent != null)
                    {
                        parent.Children.Remove(canvas);
                    }
                }
                canvas = null;
                controls = null;
            }
        }

        public UIElement GetUIElement()
        {
            return canvas;
        }

        /// <summary>Rebuilds the visual of every object from its data.</summary>
        public void UpdateCanvas()
        {
            if (canvas == null)
            {
                return;
            }
            // Cleared first because Attach skips elements that are already children.
            canvas.EditLayer.Children.Clear();
            canvas.SetBackground(GetBackGround());
            foreach (var control in controls.Values.OrderBy(x => x.GetOrder()))
            {
                Attach(control);
            }
        }

        private Dictionary<ObjectId, IObjectControl> LoadControls()
        {
            var result = new Dictionary<ObjectId, IObjectControl>();
            foreach (ObjectDetail item in properties.GetObjects())
            {
                IObjectControl control = LoadControl(item);
                if (control != null)
                {
                    // A duplicate id keeps the later control.
                    result[control.GetObjectId()] = control;
                }
            }
            return result;
        }

        private IObjectControl LoadControl(ObjectDetail item)
        {
            var type = (ObjectTypes)item.ObjectType;
            var objectId = new ObjectId(id, type, item.ObjectId);
            switch (type)
            {
                case ObjectTypes.Pen: return new PenControl(connection, objectId, item, false);
                case ObjectTypes.Line: return new LineControl(connection, objectId, item, false);
                // Extracted text is handled by the same control as typed text.
                case ObjectTypes.Text:
                case ObjectTypes.ExtractedText: return new TextControl(connection, objectId, item, false);
                case ObjectTypes.Image: return new ImageControl(connection, objectId, item, false);
                case ObjectTypes.Figure: return new FigureControl(connection, objectId, item, false);
                case ObjectTypes.Group:
                    var group = new GroupControl(connection, objectId, item, false);
                    // Members are loaded unattached and added to the group; nested groups recurse
                    // through LoadControl.
                    foreach (ObjectDetail child in properties.GetGroupObjects(objectId))
                    {
                        IObjectControl childControl = LoadControl(child);
                        if (childControl != null)
                        {
                            group.SetChild(childControl, false);
                        }
                    }
                    return group;
                default:
                    // Unknown types get no control, so those objects stay stored but are neither
                    // drawn nor listed among the controls.
                    return null;
            }
        }

        private void Attach(IObjectControl control)
        {
            if (canvas == null)
            {
                return;
            }
            if (control.GetUIElement() == null)
            {
                control.CreateUIElement();
            }
            UIElement element = control.GetUIElement();
            // Adding an element that is already a child would throw, so elements already present
            // are skipped.
            if (element != null && !canvas.EditLayer.Children.Contains(element))
            {
                // Z-index follows the drawing order, so stacking is right whatever order the
                // children were added in.
                Panel.SetZIndex(element, control.GetOrder());
                canvas.EditLayer.Children.Add(element);
            }
        }

        private void Detach(IObjectControl control)
        {
            UIElement element = control.GetUIElement();
            if (canvas != null && element != null)
            {
                canvas.EditLayer.Children.Remove(element);
            }
        }

        /// <summary>Keeps the page open for the length of a block.</summary>
        private class OpenScope : IDisposable
        {
            private readonly Page page;
            /// <summary>
            /// Opens without a canvas: controls are loaded, but no visuals are built.
            /// </summary>
            public OpenScope(Page page) { this.page = page; page.OpenPage(false); }
            public void Dispose() { page.ClosePage(false); }
        }

        #endregion

        #region objects

        private IEnumerable<IObjectControl> AllControls()
        {
            // Flat list of the top-level objects and, through GetAllObjects, their group members.
            var all = new Collection<IObjectControl>();
            if (controls != null)
            {
                foreach (var control in controls.Values)
                {
                    control.GetAllObjects(ref all);
                }
            }
            return all;
        }

        /// <summary>The control of an object anywhere on the page (inside groups too), or null.</summary>
        public IObjectControl GetObjectControl(ObjectId objectId)
        {
            return AllControls().FirstOrDefault(x => x.GetObjectId().Equals(objectId));
        }

        /// <summary>Controls of the object (matched anywhere, groups included) mapped to their group, or null at the top level.</summary>
        public Dictionary<IObjectControl, IObjectControl> GetObjectControlInAllObject(ObjectId objectId)
        {
            var result = new Dictionary<IObjectControl, IObjectControl>();
            if (controls == null)
            {
                return result;
            }
            foreach (var control in controls.Values)
            {
                Collect(control, null, objectId, result);
            }
            return result;
        }

        private static void Collect(IObjectControl control, IObjectControl parent, ObjectId objectId, Dictionary<IObjectControl, IObjectControl> result)
        {
            if (control.GetObjectId().Equals(objectId))
            {
                // Maps each match to its parent group, or to null at the top level; the same id
                // can match more than one control.
                result[control] = parent;
            }
            foreach (var child in control.GetChildren().Values)
            {
                Collect(child, control, objectId, result);
            }
        }

        /// <summary>The object whose visual is the element (or contains it), or null.</summary>
        public ObjectId GetObjectId(UIElement element)
        {
            var control = FindControl(element);
            return control == null ? null : control.GetObjectId();
        }

        private IObjectControl FindControl(UIElement element)
        {
            DependencyObject current = element;
            while (current != null)
            {
                // Climbs the visual tree from the element until it reaches an object's own visual.
                var match = AllControls().FirstOrDefault(x => ReferenceEquals(x.GetUIElement(), current));
                if (match != null)
                {
                    // the outermost control that owns the element
                    var owner = controls.Values.FirstOrDefault(x => ReferenceEquals(x, match) || ContainsControl(x, match));
                    return owner ?? match;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }

        private static bool ContainsControl(IObjectControl group, IObjectControl control)
        {
            return group.GetChildren().Values.Any(x => ReferenceEquals(x, control) || ContainsControl(x, control));
        }

        public Collection<ObjectId> GetObjectIds(SortTypes sort)
        {
            using (new OpenScope(this))
            {
                IEnumerable<IObjectControl> list = controls.Values;
                if (sort == SortTypes.Ascending)
                {
                    // With neither sort type, the dictionary's own order is kept.
                    list = list.OrderBy(x => x.GetOrder());
                }
                else if (sort == SortTypes.Descending)
                {
                    list = list.OrderByDescending(x => x.GetOrder());
                }
                // ToList runs inside the scope, because closing may drop the controls before a
                // lazy query is read.
                return new Collection<ObjectId>(list.Select(x => x.GetObjectId()).ToList());
            }
        }

        /// <summary>Objects on the page, group members counted and groups not.</summary>
        public int GetObjectCount()
        {
            if (controls == null)
            {
                // A closed page is counted from storage without loading controls.
                return properties.GetObjectCount();
            }
            return AllControls().Count(x => x.GetObjectType() != ObjectTypes.Group);
        }

        /// <summary>Objects on the page, groups counted together with their members.</summary>
        public int GetObjectCountWithGroup()
        {
            using (new OpenScope(this))
            {
                return AllControls().Count();
            }
        }

        public bool IsEmpty()
        {
            using (new OpenScope(this))
            {
                return controls.Count == 0;
            }
        }

        /// <summary>The drawing order for a new top-level object (one above the highest).</summary>
        public int GetNextOrder()
        {
            using (new OpenScope(this))
            {
                // Example: orders 1, 2 and 5 give 6; an empty page gives 1.
                return controls.Count == 0 ? 1 : controls.Values.Max(x => x.GetOrder()) + 1;
            }
        }

        /// <summary>
        /// Creates the object's control (storing the object) and records its creation: a pen's
        /// strokes one undo step each unless disableUndoSplitStroke, any other object as one step.
        /// </summary>
        public IObjectControl CreateObject(BaseData data, bool disableUndoSplitStroke = false)
        {
            // A pen is recorded stroke by stroke, so the single Create step is turned off for it.
            bool splitStrokes = data is PenData && !disableUndoSplitStroke;
            IObjectControl control = CreateObject(data, null, true, !splitStrokes);
            if (splitStrokes)
            {
                ((PenControl)control).PushUndoStroke(connection.TempFolderPath);
            }
            return control;
        }

        private IObjectControl CreateObject(BaseData data, ObjectId objectId, bool isAttached, bool isUndo)
        {
            if (data == null)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            using (new OpenScope(this))
            {
                // Attaching needs an open canvas; otherwise the control is created without a
                // visual.
                bool attach = isAttached && canvas != null;
                IObjectControl control = NewControl(data, objectId, attach);
                // The id is read back from the control, since a new one is given when objectId is
                // null.
                controls[control.GetObjectId()] = control;
                if (attach)
                {
                    Attach(control);
                }
                if (isUndo)
                {
                    PushUndo(control.GetObjectId(), OperationTypes.Operation.Create, null, new UndoStructure(control.GetObjectId(), connection.TempFolderPath, control.GetObjectData(false)));
                }
                // Every object change marks the eraser image for rebuilding.
                IsUpdateEraserImage = true;
                OnUpdated();
                return control;
            }
        }

        private IObjectControl NewControl(BaseData data, ObjectId objectId, bool attach)
        {
            if (data is PenData) return new PenControl(connection, id, (PenData)data, objectId, attach);
            if (data is LineData) return new LineControl(connection, id, (LineData)data, objectId, attach);
            if (data is TextData) return new TextControl(connection, id, (TextData)data, objectId, attach);
            if (data is ImageData) return new ImageControl(connection, id, (ImageData)data, objectId, attach);
            if (data is FigureData) return new FigureControl(connection, id, (FigureData)data, objectId, attach);
            if (data is GroupData) return new GroupControl(connection, id, (GroupData)data, objectId, attach);
            throw new SHPenException(SHPenException.Errors.Parameter);
        }

        /// <summary>Creates an object with its group members from an ObjectValue (a copy); the new object gets a new id.</summary>
        public ObjectId CreateObjectFromObjectValue(ObjectValue value, bool isAttached, bool isUndo)
        {
            if (value == null || value.Data == null)
            {
                return null;
            }
            using (new OpenScope(this))
            {
                IObjectControl control = BuildFromValue(value, isAttached && canvas != null);
                controls[control.GetObjectId()] = control;
                if (isAttached)
                {
                    Attach(control);
                }
                if (isUndo)
                {
                    ObjectValue created = control.GetObjectValue(false);
                    PushUndo(control.GetObjectId(), OperationTypes.Operation.Create, null, new UndoStructure(control.GetObjectId(), connection.TempFolderPath, created.Data, created));
                }
                IsUpdateEraserImage = true;
                OnUpdated();
                return control.GetObjectId();
            }
        }

        /// <summary>Builds an object with its group members; keepIds recreates them under their old ids (undo).</summary>
        private IObjectControl BuildFromValue(ObjectValue value, bool attach, bool keepIds = false)
        {
            // Data is cloned so the new control does not share it with the value; without keepIds
            // the id is null and a new one is given.
            IObjectControl control = NewControl(value.Data.Clone() as BaseData, keepIds ? value.ID : null, attach && !(value.Data is GroupData));
            foreach (ObjectValue child in value.Group)
            {
                // Members are built unattached; only the outermost call can create a group's
                // visual.
                control.SetChild(BuildFromValue(child, false, keepIds), false);
            }
            if (attach && value.Data is GroupData)
            {
                control.CreateUIElement();
            }
            return control;
        }

        /// <summary>Adds copies of the objects (a pasted page's objects) without undo steps.</summary>
        public void PasteObjects(Collection<ObjectValue> objects, bool isAttached)
        {
            if (objects == null)
            {
                return;
            }
            // Ordered by each value's lowest order so pasted objects keep their stacking.
            foreach (ObjectValue value in objects.OrderBy(x => x.GetMinOrder()))
            {
                CreateObjectFromObjectValue(value, isAttached, false);
            }
        }

        /// <summary>The page with copies of its objects (references to the stored data when isReference).</summary>
        public PageDataObject Copy(bool isReference)
        {
            using (new OpenScope(this))
            {
                var copy = new PageDataObject() { PageId = id, PageData = GetPageData(isReference) };
                foreach (var control in controls.Values.OrderBy(x => x.GetOrder()))
                {
                    copy.Objects.Add(control.GetObjectValue(isReference));
                }
                return copy;
            }
        }

        public ObjectValue GetObjectValue(IObjectControl control)
        {
            return control == null ? null : control.GetObjectValue(false);
        }

        /// <summary>Deletes one object, recording a Delete step unless isUndo is false.</summary>
        public void DeleteObject(ObjectId objectId, bool isUndo = true)
        {
            if (isUndo)
            {
                DeleteObject(new Collection<ObjectId> { objectId });
                return;
            }
            // Without undo, recording is paused around the delete and resumed in finally, even if
            // the delete throws.
            UndoManager.Page().PauseOperation();
            try
            {
                DeleteObject(new Collection<ObjectId> { objectId });
            }
            finally
            {
                UndoManager.Page().ResumeOperation();
            }
        }

        /// <summary>Deletes the objects (top level or inside groups), recording a Delete step for each.</summary>
        public void DeleteObject(Collection<ObjectId> ids)
        {
            if (ids == null)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            using (new OpenScope(this))
            {
                foreach (ObjectId objectId in ids)
                {
                    foreach (var pair in GetObjectControlInAllObject(objectId))
                    {
                        // The value is read before removal, while the control still holds it.
                        ObjectValue value = pair.Key.GetObjectValue(false);
                        PushUndo(objectId, OperationTypes.Operation.Delete, new UndoStructure(objectId, connection.TempFolderPath, value.Data, value), null);
                        RemoveControl(pair.Key, pair.Value);
                    }
                }
                IsUpdateEraserImage = true;
                OnUpdated();
            }
        }

        private void RemoveControl(IObjectControl control, IObjectControl parent)
        {
            if (parent != null)
            {
                // A member leaves its group; a top-level object leaves the canvas and the
                // dictionary.
                parent.RemoveChild(control);
            }
            else
            {
                Detach(control);
                controls.Remove(control.GetObjectId());
            }
            // The stored records of the object and all of its members are removed.
            var all = new Collection<IObjectControl>();
            control.GetAllObjects(ref all);
            foreach (var item in all)
            {
                properties.Remove(item.GetObjectId());
            }
            control.ReleaseUIElement();
        }

        /// <summary>Removes a member from its group (the control stays where the caller put it).</summary>
        public void DeleteObjectFromControl(IObjectControl item, ObjectId parentId)
        {
            IObjectControl parent = GetObjectControl(parentId);
            if (item == null || parent == null)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            RemoveControl(item, parent);
            OnUpdated();
        }

        /// <summary>Moves a top-level object into a group.</summary>
        public void MoveCanvasToControl(IObjectControl control, ObjectId parentId)
        {
            IObjectControl parent = GetObjectControl(parentId);
            if (control == null || parent == null)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            Detach(control);
            // Moving into a group records no undo step here.
            controls.Remove(control.GetObjectId());
            parent.SetChild(control, canvas != null);
            OnUpdated();
        }

        /// <summary>Dissolves a group: its members become top-level objects. Returns their ids.</summary>
        public Collection<ObjectId> CancelGroup(ObjectId groupId)
        {
            var result = new Collection<ObjectId>();
            IObjectControl group;
            // Only a top-level group can be dissolved; anything else returns an empty list.
            if (controls == null || !controls.TryGetValue(groupId, out group))
            {
                return result;
            }
            var value = group.GetObjectValue(false);
            // Recorded before dissolving, with the full group value, so undo can rebuild the group
            // with its members.
            PushUndo(groupId, OperationTypes.Operation.CancelGroup, new UndoStructure(groupId, connection.TempFolderPath, value.Data, value), null);
            Detach(group);
            controls.Remove(groupId);
            // ToList copies the members, since RemoveChild changes the dictionary being walked.
            foreach (var child in group.GetChildren().Values.ToList())
            {
                // The absolute rectangle is read while the member is still in the group and
                // reapplied afterwards, so the member stays where it was on the page.
                Rect move = child.GetAbsoluteMove();
                group.RemoveChild(child);
                child.ReleaseUIElement();
                child.SetGroupId(string.Empty);
                child.Move(move, true);
                controls[child.GetObjectId()] = child;
                Attach(child);
                result.Add(child.GetObjectId());
            }
            // Only the group's own record goes; its members stay stored with an empty group id.
            properties.Remove(groupId);
            OnUpdated();
            return result;
        }

        /// <summary>
        /// Places grouped members relative to the group's bounding rectangle (their absolute
        /// rectangles move by -bounds.Location).
        /// </summary>
        public void ConvertRelativePositionInGroup(Rect bounds, Collection<ObjectId> ids, bool force)
        {
            foreach (ObjectId objectId in ids)
            {
                IObjectControl control = GetObjectControl(objectId);
                if (control == null)
                {
                    continue;
                }
                Rect r = control.GetObjectRect();
                r.Offset(-bounds.X, -bounds.Y);
                control.MoveControl(r);
                control.Move(r, force);
            }
        }

        /// <summary>Replaces an object's data (its properties) through its control.</summary>
        public void UpdateObject(ObjectId objectId, BaseData data)
        {
            IObjectControl control = GetObjectControl(objectId);
            if (control == null || data == null)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            control.SetObjectData(data);
            control.UpdateControl(data);
            IsUpdateEraserImage = true;
            OnUpdated();
        }

        /// <summary>Applies a move/rotate/rescale to an object.</summary>
        public void OperateObject(ObjectInfoData info)
        {
            IObjectControl control = GetObjectControl(info.Id);
            if (control == null)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            // An empty rectangle means no move.
            if (!info.Rectangle.IsEmpty)
            {
                control.Move(info.Rectangle, false);
            }
            if (info.Rotate != control.GetRotation())
            {
                control.Rotate(info.Rotate);
            }
            Dimension mag = control.GetMagnification();
            // A control without magnification is always rescaled.
            if (mag == null || mag.X != info.ScaleX || mag.Y != info.ScaleY)
            {
                control.Rescale(new Dimension(info.ScaleX, info.ScaleY), false);
            }
            IsUpdateEraserImage = true;
            OnUpdated();
        }

        /// <summary>Clamps the operation's scale so the object keeps the minimum size and font size.</summary>
        public void CheckScaleValue(ObjectInfoData info, double minWidth, double minHeight, double minFontSize)
        {
            IObjectControl control = GetObjectControl(info.Id);
            if (control == null)
            {
                return;
            }
            double scaleX = info.ScaleX, scaleY = info.ScaleY;
            // Only the scale is adjusted; the rectangle is passed as it is.
            control.CheckScaleValue(info.Rectangle, minWidth, minHeight, minFontSize, ref scaleX, ref scaleY);
            info.ScaleX = scaleX;
            info.ScaleY = scaleY;
        }

        /// <summary>Moves the objects to the front/back keeping their relative order.</summary>
        public void ReorderingObject(Collection<IObjectControl> sorted, OrderTypes orderType)
        {
            using (new OpenScope(this))
            {
                // Objects not being moved keep their current order; the moved ones keep the order
                // the caller sorted them in.
                var others = controls.Values.Where(x => !sorted.Contains(x)).OrderBy(x => x.GetOrder()).ToList();
                var moved = sorted.ToList();
                List<IObjectControl> order;
                switch (orderType)
                {
                    case OrderTypes.Forefront:
                        order = others.Concat(moved).ToList();
                        break;
                    case OrderTypes.Rearmost:
                        order = moved.Concat(others).ToList();
                        break;
                    default:
                        order = controls.Values.OrderBy(x => x.GetOrder()).ToList();
                        // Front walks the moved objects from the top down so neighbours do not
                        // leap over each other; each moves one step and stops at an edge or at
                        // another moved object. Example: A, B, C, D with B and C sent to Front
                        // gives A, B, D, C, then A, D, B, C.
                        foreach (var control in (orderType == OrderTypes.Front ? Enumerable.Reverse(moved) : moved))
                        {
                            int index = order.IndexOf(control);
                            int target = orderType == OrderTypes.Front ? index + 1 : index - 1;
                            if (target >= 0 && target < order.Count && !moved.Contains(order[target]))
                            {
                                order.RemoveAt(index);
                                order.Insert(target, control);
                            }
                        }
                        break;
                }
                // Orders are renumbered 1 to n; only changed ones call Reordering, but every
                // visual gets its z-index. Example: orders 2, 5, 9 become 1, 2, 3.
                for (int i = 0; i < order.Count; i++)
                {
                    if (order[i].GetOrder() != i + 1)
                    {
                        order[i].Reordering(i + 1);
                    }
                    UIElement element = order[i].GetUIElement();
                    if (element != null)
                    {
                        Panel.SetZIndex(element, i + 1);
                    }
                }
                OnUpdated();
            }
        }

        /// <summary>Runs handwriting recognition again for the pen objects and stores the text.</summary>
        public void UpdateAnalyzedText(IEnumerable<ObjectId> ids)
        {
            foreach (ObjectId objectId in ids)
            {
                var pen = GetObjectControl(objectId) as PenControl;
                if (pen != null)
                {
                    pen.ReanalyzeText();
                }
            }
        }

        public bool IsHighlight(ObjectId objectId)
        {
            return highlights.ContainsKey(objectId);
        }

        public void SetHighlight(bool highlight, Dictionary<ObjectId, Brush> targets)
        {
            // Ids with no control on the page are skipped and not tracked.
            foreach (var pair in targets)
            {
                IObjectControl control = GetObjectControl(pair.Key);
                if (control == null)
                {
                    continue;
                }
                control.SetHighlight(highlight);
                if (highlight)
                {
                    highlights[pair.Key] = pair.Value;
                }
                else
                {
                    highlights.Remove(pair.Key);
                }
            }
        }

        public void CancelAllHighlight()
        {
            // Iterates a copy, because SetHighlight removes entries from highlights.
            SetHighlight(false, new Dictionary<ObjectId, Brush>(highlights));
        }

        public ObjectInfoData GetObjectInfoData(ObjectId objectId)
        {
            IObjectControl control = GetObjectControl(objectId);
            if (control == null)
            {
                return null;
            }
            var info = GetObjectInfoData(control);
            var image = control as ImageControl;
            if (image != null)
            {
                info.OriginalImage = image.GetOriginalImage();
            }
            return info;
        }

        public ObjectInfoData GetObjectInfoDataWithoutImage(UIElement element)
        {
            IObjectControl control = FindControl(element);
            return control == null ? null : GetObjectInfoData(control);
        }

        private static ObjectInfoData GetObjectInfoData(IObjectControl control)
        {
            // A missing magnification is reported as 1 on both axes.
            Dimension mag = control.GetMagnification();
            return new ObjectInfoData()
            {
                Id = control.GetObjectId(),
                Rectangle = control.GetObjectRect(),
                ScaleX = mag == null ? 1 : mag.X,
                ScaleY = mag == null ? 1 : mag.Y,
                Rotate = control.GetRotation(),
            };
        }

        public BitmapImage GetImageObjectOriginalImage(ObjectId objectId)
        {
            var image = GetObjectControl(objectId) as ImageControl;
            return image == null ? null : image.GetOriginalImage();
        }

        /// <summary>Search hits of this page ordered by the drawing order of their objects; hits of other pages keep their place at the end.</summary>
        public Collection<SearchResultData> GetSortedSearchResultData(Collection<SearchResultData> data)
        {
            if (data == null)
            {
                return null;
            }
            using (new OpenScope(this))
            {
                // OrderBy is stable: hits without an object on this page sort last with
                // int.MaxValue and keep their original order.
                return new Collection<SearchResultData>(data
                    .OrderBy(x => x.ObjectId == null ? int.MaxValue : (GetObjectControl(x.ObjectId) == null ? int.MaxValue : GetObjectControl(x.ObjectId).GetOrder()))
                    .ToList());
            }
        }

        #endregion

        #region bitmaps

        /// <summary>The page as drawn (background and objects), from the preview when the page is not shown.</summary>
        public BitmapSource GetDrawBitmap()
        {
            if (canvas != null)
            {
                // An open page is rendered afresh on each call; a closed page returns the last
                // render or the bitmap set through SetDrawBitmap, which may be null.
                drawBitmap = Render(canvas, GetPageSize());
            }
            return drawBitmap;
        }

        public BitmapSource GetDrawBitmapWithHighlight()
        {
            return GetDrawBitmap();
        }

        public void SetDrawBitmap(BitmapSource bitmap)
        {
            drawBitmap = bitmap;
        }

        public void ClearPreview()
        {
            drawBitmap = null;
        }

        /// <summary>Redraws the preview and tells the viewers.</summary>
        public void UpdatePreview()
        {
            UpdatePreview(null, null);
        }

        /// <summary>Redraws the preview after a change of the object; viewers get the scroll offset when given.</summary>
        public void UpdatePreview(Point? offset, ObjectId objectId)
        {
            if (canvas != null)
            {
                drawBitmap = Render(canvas, GetPageSize());
            }
            OnUpdated(offset);
        }

        public void UpdateImagePreview()
        {
            UpdatePreview();
            if (GetPageData(true).PageType == PageTypes.Normal)
            {
                note.SetPageThumbnail(id, drawBitmap);
            }
        }

        public void UpdateStickynoteImagePreview()
        {
            UpdatePreview();
        }

        /// <summary>The page drawn without the objects the eraser may remove (pen strokes).</summary>
        public BitmapSource GetPreviewWithoutErasableObject()
        {
            return RenderObjects(AllTopLevel().Where(x => x.GetObjectType() != ObjectTypes.Pen), true);
        }

        /// <summary>The page for printing: the background colour only when asked, over the capture when given, then the background image.</summary>
        public BitmapSource GetPrintImage(bool withBackgroundColor, BitmapData capture)
        {
            using (new OpenScope(this))
            {
                Size size = GetPageSize();
                var visual = new DrawingVisual();
                using (var dc = visual.RenderOpen())
                {
                    // Layers: a capture, or else the background colour when asked, or else white;
                    // then the background image; then the objects in drawing order.
                    if (capture != null && capture.Bitmap != null)
                    {
                        dc.DrawImage(capture.Bitmap, new Rect(size));
                    }
                    else if (withBackgroundColor && GetBackGround() != null && GetBackGround().GetColor() != null)
                    {
                        dc.DrawRectangle(new SolidColorBrush(GetBackGround().GetColor().Color), null, new Rect(size));
                    }
                    else
                    {
                        dc.DrawRectangle(Brushes.White, null, new Rect(size));
                    }
                    // A throwaway canvas is used only to draw the background image.
                    new PageCanvas(size, GetBackGround(), 0).DrawBackgroundImage(dc);
                    foreach (var control in controls.Values.OrderBy(x => x.GetOrder()))
                    {
                        BitmapSource image = control.GetDrawBitmap();
                        if (image != null)
                        {
                            // Each object is drawn into its rotated bounding rectangle.
                            dc.DrawImage(image, control.GetRotateRect());
                        }
                    }
                }
                return RenderVisual(visual, size);
            }
        }

        public BitmapSource GetObjectsImage(Collection<ObjectId> ids)
        {
            // Group members are found too; ids with no control are skipped.
            return RenderObjects(ids.Select(GetObjectControl).Where(x => x != null), false);
        }

        public BitmapSource GetObjectsImageWithBGWhite(Collection<ObjectId> ids)
        {
            BitmapSource image = GetObjectsImage(ids);
            // The white fill uses the same DPI the objects were rendered at.
            return image == null ? null : ImageUtility.GetWhiteBackgroundBitmapSource(image, PreviewDpi, PreviewDpi);
        }

        private IEnumerable<IObjectControl> AllTopLevel()
        {
            // A closed page yields nothing here, so callers that do not open the page draw no
            // objects.
            return controls == null ? Enumerable.Empty<IObjectControl>() : controls.Values;
        }

        private BitmapSource RenderObjects(IEnumerable<IObjectControl> list, bool withBackground)
        {
            Size size = GetPageSize();
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                if (withBackground && GetBackGround() != null && GetBackGround().GetColor() != null)
                {
                    dc.DrawRectangle(new SolidColorBrush(GetBackGround().GetColor().Color), null, new Rect(size));
                }
                if (withBackground)
                {
                    new PageCanvas(size, GetBackGround(), 0).DrawBackgroundImage(dc);
                }
                foreach (var control in list.OrderBy(x => x.GetOrder()))
                {
                    BitmapSource image = control.GetDrawBitmap();
                    if (image != null)
                    {
                        dc.DrawImage(image, control.GetRotateRect());
                    }
                }
            }
            return RenderVisual(visual, size);
        }

        private static BitmapSource Render(FrameworkElement element, Size size)
        {
            // RenderTargetBitmap needs a positive pixel size, so an empty page yields null
            // instead.
            if (size.Width <= 0 || size.Height <= 0)
            {
                return null;
            }
            // Layout runs here because the canvas may not be part of a shown window; without it
            // the canvas may render empty.
            element.Measure(size);
            element.Arrange(new Rect(size));
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height), PreviewDpi, PreviewDpi, PixelFormats.Pbgra32);
            bitmap.Render(element);
            // Frozen so the bitmap can be read from other threads.
            bitmap.Freeze();
            return bitmap;
        }

        private static BitmapSource RenderVisual(Visual visual, Size size)
        {
            if (size.Width <= 0 || size.Height <= 0)
            {
                return null;
            }
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height), PreviewDpi, PreviewDpi, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }

        #endregion

        #region undo

        private void PushUndo(OperationTypes.Operation type, object oldParam, object newParam)
        {
            // Page-level steps report 0 as their data size.
            UndoManager.Page().PushOperation(new UndoData(id.ParentId, id, type, oldParam, newParam, 0));
        }

        /// <summary>
        /// Records a create/delete/ungroup of an object as a step of the page (the target is the
        /// page; the structure names the object), the form PenControl records a new pen in.
        /// </summary>
        private void PushUndo(ObjectId target, OperationTypes.Operation type, UndoStructure oldParam, UndoStructure newParam)
        {
            BaseData data = (oldParam ?? newParam).data;
            // The size of the recorded object data is passed on to the undo manager, or 0 when
            // there is none.
            UndoManager.Page().PushOperation(new UndoData(id.ParentId, id, type, oldParam, newParam, data == null ? 0 : MonitorManager.GetObjectByte(data)));
        }

        /// <summary>Reverts one step: object creates and deletes here, other object changes through the control, page changes on the page.</summary>
        public void Undo(UndoData ud)
        {
            Apply(ud, true);
        }

        public void Redo(UndoData ud)
        {
            Apply(ud, false);
        }

        private void Apply(UndoData ud, bool undo)
        {
            if (ud == null)
            {
                return;
            }
            // Paused so the creates, deletes and ungroups done while applying record no new steps;
            // finally resumes recording even on failure.
            UndoManager.Page().PauseOperation();
            try
            {
                using (new OpenScope(this))
                {
                    var objectId = ud.Target as ObjectId;
                    // NewParam is tried first: a Create record carries only new data, while Delete
                    // and CancelGroup carry only old.
                    var structure = (ud.NewParam ?? ud.OldParam) as UndoStructure;
                    // Object creates, deletes and ungroups are redone here from the structure;
                    // other page steps go to ApplyToPage, and object-targeted steps go to that
                    // object's control.
                    if (objectId == null && structure != null && (ud.Type == OperationTypes.Operation.Create || ud.Type == OperationTypes.Operation.Delete || ud.Type == OperationTypes.Operation.CancelGroup))
                    {
                        ApplyToObject(ud.Type, structure, undo);
                    }
                    else if (objectId == null)
                    {
                        ApplyToPage(ud, undo);
                    }
                    else
                    {
                        IObjectControl control = GetObjectControl(objectId);
                        if (control != null)
                        {
                            if (undo) control.Undo(ud); else control.Redo(ud);
                        }
                    }
                    IsUpdateEraserImage = true;
                }
            }
            finally
            {
                UndoManager.Page().ResumeOperation();
            }
        }

        /// <summary>Reverts or repeats the creation, deletion or ungrouping of the structure's object.</summary>
        private void ApplyToObject(OperationTypes.Operation type, UndoStructure structure, bool undo)
        {
            ObjectId objectId = structure.id;
            if (type == OperationTypes.Operation.CancelGroup)
            {
                // undo rebuilds the group from its members; redo dissolves it again
                if (undo)
                {
                    // Undoing an ungroup removes the members now at top level and rebuilds the
                    // group under its old ids from the saved value.
                    var value = structure.option as ObjectValue;
                    foreach (var member in value.Group)
                    {
                        IObjectControl c;
                        if (controls.TryGetValue(member.ID, out c))
                        {
                            RemoveControl(c, null);
                        }
                    }
                    Recreate(objectId, structure);
                }
                else
                {
                    // CancelGroup pushes its own undo step; Apply runs it with recording paused.
                    CancelGroup(objectId);
                }
            }
            else if ((type == OperationTypes.Operation.Create) == undo)
            {
                foreach (var pair in GetObjectControlInAllObject(objectId))
                {
                    RemoveControl(pair.Key, pair.Value);
                }
            }
            else
            {
                Recreate(objectId, structure);
            }
        }

        private void Recreate(ObjectId objectId, UndoStructure structure)
        {
            var value = structure.option as ObjectValue;
            IObjectControl control;
            // Groups are rebuilt with their members under the original ids; a single object is
            // recreated from the structure's data under its own id.
            if (value != null && value.Group.Count > 0)
            {
                control = BuildFromValue(value, canvas != null, true);
            }
            else
            {
                // Cloned so the record stays intact for the next undo or redo.
                control = NewControl(structure.data.Clone() as BaseData, objectId, canvas != null);
            }
            controls[control.GetObjectId()] = control;
            Attach(control);
        }

        private void ApplyToPage(UndoData ud, bool undo)
        {
            object param = undo ? ud.OldParam : ud.NewParam;
            switch (ud.Type)
            {
                case OperationTypes.Operation.Resize:
                    {
                        // For undo this is the inverse rectangle built in SetPageSize.
                        ApplyPageRect((Rect)param);
                    }
                    break;
                case OperationTypes.Operation.Property:
                    {
                        var background = param as BackgroundSetting;
                        if (background != null)
                        {
                            properties.SetBackground(background);
                            if (canvas != null)
                            {
                                canvas.SetBackground(GetBackGround());
                            }
                        }
                    }
                    break;
            }
        }

        #endregion

        private void OnUpdated(Point? offset = null)
        {
            // Copied to a local so a handler removed between the check and the call cannot leave
            // it null.
            var handler = PageUpdated;
            if (handler != null)
            {
                handler(this, new PageEventArg() { offset = offset });
            }
        }
    }
}
