using System;
using System.Windows.Ink;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.SHPenControl;
using System.IO;
using System.Collections.Generic;
using System.Xml.Linq;
using Point = System.Windows.Point;


namespace Sharp.RenbeTix.SHPenObject
{
    /// <summary>
    /// Make a UpdateBlock instance in using section, the control might automatically update after using section. 
    /// </summary>
    internal class UpdateBlock : IDisposable
    {
        private INoteOperator control;

        /// <summary>
        /// Construction when enter the block, the control might be update.
        /// </summary>
        public UpdateBlock(INoteOperator control)
        {
            this.control = control;
            if (control != null)
            {
                control.HoldingUpdate = true;
            }
        }

        /// <summary>
        /// When leave the block, the control might be update.
        /// </summary>
        public void Dispose()
        {
            if (control != null)
            {
                // Always sets false, not the earlier value, so nested blocks release the hold when
                // the inner one ends.
                control.HoldingUpdate = false;
            }
        }
    }


    /// <summary>
    /// Base for drawn items. Every setter writes the cached detail under the lock and then saves a
    /// copy with only the changed columns named, so each property change is one write to storage.
    /// </summary>
    internal abstract class BaseObject : Notable
    {
        /// <summary>
        /// ID of class instance.
        /// </summary>
        protected ObjectId id;

        /// <summary>
        /// object data
        /// </summary>
        private ObjectDetail data;

        /// <summary>
        /// Get data of the object.
        /// </summary>
        /// <param name="isReference">true to get a reference.</param>
        /// <returns>data of the object.</returns>
        public abstract BaseData GetData(bool isReference = true);

        /// <summary>
        /// Guards the cached detail; the save runs outside the lock on a copy taken after the
        /// write.
        /// </summary>
        private Object locker = new Object();


        /// <summary>
        /// Build instance an the detail from data base queryable class.
        /// </summary>
        /// <param name="connection">Connection object.</param>
        /// <param name="id">ID of the object.</param>
        /// <param name="item">Queryable class with detail information.</param>
        protected BaseObject(DataConnection connection, ObjectId id, ObjectDetail item)
            : base(connection)
        {
            this.id = id;
            this.data = item;
        }

        /// <summary>
        /// Build new data and record it into database.
        /// </summary>
        /// <param name="connection">Connection object.</param>
        /// <param name="parent">ID of parent, the page id that the object belong to.</param>
        /// <param name="data">Data of the object.</param>
        /// <param name="type">Type of object</param>
        /// <param name="id">ID of object, if null then auto generate.</param>
        protected BaseObject(DataConnection connection, PageId parent, BaseData data, ObjectTypes type, ObjectId id = null)
            : base(connection)
        {
            
            // A null id makes a new one from the page and type; a given id is kept, as when
            // restoring an item.
            if (id == null)
            {
                this.id = new ObjectId(parent, type);
                

            }
            else
            {
                this.id = id;
            }

            this.data = new ObjectDetail(this.id, data, "");
            // Creating through this constructor writes the row at once, so the object is always
            // stored.
            InsertObject(this.data);
        }


        /// <summary>
        /// Get tempropy folder path.
        /// </summary>
        /// <returns>path of tempropy folder.</returns>
        public string GetTempFolderPath()
        {
            return connection.TempFolderPath;
        }

        /// <summary>
        /// Get note id in the instance of ID.
        /// </summary>
        protected override string noteId
        {
            get
            {
                // The note id is two levels up: item to page to note.
                return this.ID.ParentId.ParentId.Value .ToString();
            }
        }

        /// <summary>
        /// Get page id in the instance of ID.
        /// </summary>
        protected string pageId
        {
            get
            {
                return this.ID.ParentId.Value.ToString();
            }
        }

        /// <summary>
        /// ID of the object, include page and note information.
        /// </summary>
        public ObjectId ID
        {
            get 
            {
                return this.id; 
            }
        }
        
        /// <summary>
        /// Type of the object.
        /// </summary>
        public ObjectTypes ObjectType
        {
            get
            {
                return this.id.ObjectType;
            }
        }

        /// <summary>
        /// Actual screen area of the object
        /// </summary>
        protected Rect ObjectRect
        {
            get
            {
                lock (locker)
                {
                    // Built from two corners, so Rect normalises the points if right is less than
                    // left or bottom is less than top.
                    return new Rect(new Point(data.Left, data.Top), new Point(data.Right, data.Bottom));
                }
            }
            set
            {
                lock (locker)
                {
                    data.Left = value.Left;
                    data.Top = value.Top;
                    data.Right = value.Right;
                    data.Bottom = value.Bottom;
                }

                // The four edges are saved together so storage never holds a half-moved rectangle.
                this.UpdateObject(data.Clone() as ObjectDetail,
                    ObjectDetail.Selector.left,
                    ObjectDetail.Selector.top,
                    ObjectDetail.Selector.right,
                    ObjectDetail.Selector.bottom);
            }
        }

        /// <summary>
        /// Magnification of the object.
        /// </summary>
        public Dimension Magnification
        {
            get
            {
                lock (locker)
                {
                    return new Dimension(data.ScaleX, data.ScaleY);
                }
            }
            set
            {
                // Null is rejected before the lock, so the cached data stays unchanged.
                if (value == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                lock (locker)
                {
                    data.ScaleX = value.X;
                    data.ScaleY = value.Y;
                }

                this.UpdateObject(data.Clone() as ObjectDetail,
                    ObjectDetail.Selector.scale_x,
                    ObjectDetail.Selector.scale_y);
            }
        }

        /// <summary>
        /// Rotation of the object in degree.
        /// </summary>
        public double Rotation
        {
            get
            {
                lock (locker)
                {
                    return data.Angle;
                }
            }
            set
            {
                lock (locker)
                {
                    data.Angle = value;
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.angle);
            }
        }

        /// <summary>
        /// Z-order of the object.
        /// </summary>
        public int Order
        {
            get
            {
                lock (locker)
                {
                    return data.GroupOrder;
                }
            }
            set
            {
                lock (locker)
                {
                    data.GroupOrder = value;
                }

                // Only the order changes here, so the copy leaves out the strokes to save copying
                // them.
                this.UpdateObject(data.CloneWithoutStroke(), ObjectDetail.Selector.group_order);
            }
        }

        /// <summary>
        /// Opacity of all componment in the object.
        /// </summary>
        public double Opacity
        {
            get
            {
                lock (locker)
                {
                    return data.Opacity;
                }
            }
            set
            {
                lock (locker)
                {
                    data.Opacity = value;
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.opacity);
            }
        }

        /// <summary>
        /// Create time of the object.
        /// </summary>
        public long CreateDate
        {
            get
            {
                lock (locker)
                {
                    return data.CreateDate;
                }
            }
            set
            {
                lock (locker)
                {
                    data.CreateDate = value;
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.create_date);
            }
        }

        /// <summary>
        /// Center of the object.
        /// </summary>
        public Point Center
        {
            get
            {
                // ObjectRect takes the same lock again; C# locks are re-entrant, so this does not
                // deadlock. With left 10, width 20 the centre X is 20.
                lock (locker)
                {
                    return new Point(ObjectRect.Left + ObjectRect.Width / 2, ObjectRect.Top + ObjectRect.Height / 2);
                }
            }
        }


        /// <summary>
        /// For kind of stroke object, circle, triangle, square etc, and text, image, 
        /// mean the sub type of the object.
        /// </summary>
        protected int AuxType
        {
            get
            {
                lock (locker)
                {
                    return data.AuxType;
                }
            }
            set
            {
                lock (locker)
                {
                    data.AuxType = value;
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.aux_type);
            }
        }

        /// <summary>
        /// Ink strokes of the object.
        /// </summary>
        protected StrokeData Strokes
        {
            get
            {
                lock (locker)
                {
                    if (data.Strokes == null)
                    {
                        return null;
                    }
                    // A fresh wrapper is returned each time, so changes to it do not reach the
                    // saved data until written back through the setter.
                    return new StrokeData(data.Strokes);
                }
            }
            set
            {
                lock (locker)
                {
                    if (value != null)
                    {
                        // The caller's strokes are cloned so later edits by the caller cannot
                        // change the stored value.
                        data.Strokes = new StrokeData(value.Clone());
                    }
                    else
                    {
                        data.Strokes = null;
                    }
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.strokes);
            }
        }

        /// <summary>
        /// Line thickness.
        /// </summary>
        protected double Thickness
        {
            get
            {
                lock (locker)
                {
                    return this.data.LineThickness;
                }
            }

            set
            {
                lock (locker)
                {
                    this.data.LineThickness = value;
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.line_thickness);
            }
        }

        /// <summary>
        /// Color of line.
        /// </summary>
        protected ColorData LineColor
        {
            get
            {
                lock (locker)
                {
                    return new ColorData(data.LineColor);
                }
            }
            set
            {
                if (value == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                lock (locker)
                {
                    // Colours are stored as their string form and parsed again by ColorData on
                    // read.
                    data.LineColor = value.Color.ToString();
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.line_color);
            }
        }

        /// <summary>
        /// Color to fill the object.
        /// </summary>
        protected ColorData FillColor
        {
            get
            {
                lock (locker)
                {
                    return new ColorData(data.FillColor);
                }
            }
            set
            {
                if (value == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                lock (locker)
                {
                    data.FillColor = value.Color.ToString();
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.fill_color);
            }
        }

        /// <summary>
        /// The component background color.
        /// </summary>
        protected ColorData BackgroundColor
        {
            get
            {
                lock (locker)
                {
                    return new ColorData(data.BackgroundColor);
                }
            }
            set
            {
                if (value == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                lock (locker)
                {
                    data.BackgroundColor = value.Color.ToString();
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.background_color);
            }
        }

        /// <summary>
        /// Style in the middle, like dash or dot.
        /// </summary>
        protected List<double> StyleMiddle
        {
            get
            {
                lock (locker)
                {
                    // A missing dash list throws rather than returning empty, so readers must only
                    // call this once a dash list is set.
                    if (data.LineDash == null)
                    {
                        throw new SHPenException(SHPenException.Errors.Parameter);
                    }
                    return new List<double>(data.LineDash);
                }
            }
            set
            {
                if (value == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                lock (locker)
                {
                    // The list is copied so the caller cannot change the stored dashes afterwards.
                    data.LineDash = new List<double>(value);
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.line_dash);
            }
        }

        /// <summary>
        /// Style of start.
        /// </summary>
        protected PointStyleTypes StyleStart
        {
            get
            {
                lock (locker)
                {
                    // A stored number is cast back with no range check, so values outside the enum
                    // come back as unnamed members.
                    return (PointStyleTypes)data.LineStartCap;
                }
            }
            set
            {
                lock (locker)
                {
                    data.LineStartCap = (int)value;
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.line_startcap);
            }
        }

        /// <summary>
        /// Style of end.
        /// </summary>
        protected PointStyleTypes StyleEnd
        {
            get
            {

                lock (locker)
                {
                    return (PointStyleTypes)data.LineEndCap;
                }
            }
            set
            {
                lock (locker)
                {
                    data.LineEndCap = (int)value;
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.line_endcap);
            }
        }

        /// <summary>
        /// Name of font.
        /// </summary>
        protected string FontName
        {
            get
            {
                lock (locker)
                {
                    return data.FontName;
                }
            }
            set
            {

                lock (locker)
                {
                    data.FontName = value;
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.font_name);
            }
        }

        /// <summary>
        /// Size of font.
        /// </summary>
        protected double FontSize
        {
            get
            {
                lock (locker)
                {
                    return data.FontSize;
                }
            }
            set
            {

                lock (locker)
                {
                    data.FontSize = value;
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.font_size);
            }
        }

        /// <summary>
        /// Color of font.
        /// </summary>
        protected ColorData FontColor
        {
            get
            {
                lock (locker)
                {
                    return new ColorData(data.FontColor);
                }
            }
            set
            {
                if (value == null)
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
                lock (locker)
                {
                    data.FontColor = value.Color.ToString();
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.font_color);
            }
        }

        /// <summary>
        /// Font style, if bold or not.
        /// </summary>
        protected bool FontBold
        {
            get
            {
                lock (locker)
                {
                    // Any non-zero stored value reads as true; writes always store 1 or 0.
                    return (data.TextBold == 0 ? false : true);
                }
            }
            set
            {

                lock (locker)
                {
                    data.TextBold = (value ? 1 : 0);
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.text_bold);
            }
        }

        /// <summary>
        /// Font style, if italic or not.
        /// </summary>
        protected bool FontItalic
        {
            get
            {
                lock (locker)
                {
                    return (data.TextItalic == 0 ? false : true);
                }
            }
            set
            {

                lock (locker)
                {
                    data.TextItalic = (value ? 1 : 0);
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.text_italic);
            }
        }

        /// <summary>
        /// Font style, if underline or not.
        /// </summary>
        protected bool FontUnderline
        {
            get
            {
                lock (locker)
                {
                    return (data.TextUnderline == 0 ? false : true);
                }
            }
            set
            {

                lock (locker)
                {
                    data.TextUnderline = (value ? 1 : 0);
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.text_underline);
            }
        }

        /// <summary>
        /// Allign of the component.
        /// </summary>
        protected AlignTypes AlignType
        {
            get
            {
                lock (locker)
                {
                    return (AlignTypes)data.TextAlign;
                }
            }
            set
            {

                lock (locker)
                {
                    data.TextAlign = (int)value;
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.text_align);
            }
        }

        /// <summary>
        /// Text in the component.
        /// </summary>
        protected string Text
        {
            get
            {
                lock (locker)
                {
                    return data.Text;
                }
            }
            set
            {

                lock (locker)
                {
                    // Null is stored as an empty string, so the getter never returns null after a
                    // set.
                    data.Text = ((value == null) ? string.Empty : value);
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.text);
            }
        }

        /// <summary>
        /// Image file name of the component.
        /// </summary>
        protected string ImageFileName
        {
            get
            {
                // This getter reads without the lock, unlike most other getters.
                return data.Image;
            }
            set
            {
                lock (locker)
                {
                    data.Image = ((value == null) ? string.Empty : value); ;
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.image_filename);
            }
        }

        /// <summary>
        /// Trimmed image file name of the component.
        /// </summary>
        protected string TrimedFileName
        {
            get
            {
                return data.TrimImage;
            }

            set
            {
                lock (locker)
                {
                    data.TrimImage = (value == null ? string.Empty : value);
                }

                this.UpdateObject(data.Clone() as ObjectDetail,
                    ObjectDetail.Selector.trim_filename);
            }
        }

        /// <summary>
        /// The trimmed area of image in the component.
        /// </summary>
        protected Rect TrimedRect
        {
            get
            {
                lock (locker)
                {
                    return new Rect(new Point(data.TrimLeft, data.TrimTop), new Point(data.TrimRight, data.TrimBottom));
                }
            }
            set
            {
                lock (locker)
                {
                    data.TrimLeft = value.Left;
                    data.TrimTop = value.Top;
                    data.TrimRight = value.Right;
                    data.TrimBottom = value.Bottom;
                }

                this.UpdateObject(data.Clone() as ObjectDetail,
                    ObjectDetail.Selector.trim_left,
                    ObjectDetail.Selector.trim_top,
                    ObjectDetail.Selector.trim_right,
                    ObjectDetail.Selector.trim_bottom);
            }
        }

        /// <summary>
        /// Group id of the object, which be generated from system, hide to user.
        /// User could not edit it.
        /// </summary>
        public string GroupId
        {
            get
            {
                lock (locker)
                {
                    return data.GroupId;
                }
            }

            set
            {
                lock (locker)
                {
                    data.GroupId = value;
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.group_id);
            }
        }

        /// <summary>
        /// Fit to the curves of strokes.
        /// </summary>
        protected bool FitToCurve
        {
            get
            {
                lock (locker)
                {
                    return data.StorokeFitToCurve;
                }
            }
            set
            {
                lock (locker)
                {
                    data.StorokeFitToCurve = value;
                }

                this.UpdateObject(data.Clone() as ObjectDetail, ObjectDetail.Selector.stroke_fittocurve);
            }
        }

        /// <summary>
        /// Get the rectangle in screen occupied by object.
        /// </summary>
        public Rect GetObjectRect()
        {
            return ObjectRect;
        }

        /// <summary>
        /// Set the rectangle in screen occupied by object.
        /// </summary>
        public void SetObjectRect(Rect rect)
        {
            ObjectRect = rect;
        }

        /// <summary>
        /// Delete attachments, image file of the object.
        /// </summary>
        public void RemoveAttachments()
        {
            string pidstr = this.ID.Value.ToString();
            // Removes every file named with the OBJ_ prefix and this item id, using a wildcard, in
            // the note's data folder.
            DataUtility.DeleteFiles(Path.GetDirectoryName(this.NoteDataPath), ImageUtility.GetFileName("OBJ_", pidstr, "*", false));
        }
    }

}
