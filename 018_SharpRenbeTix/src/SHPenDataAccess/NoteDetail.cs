/*
 * Converts a note's metadata and its default page settings to and from one row of note_table. A
 * NoteDetail is built from a NoteData with an optional PageData, from a database record, or from
 * raw column values. ToDb turns it back into a column-name-to-value map, GetData rebuilds the
 * NoteData, and MakeDefaultPageData rebuilds a PageData. The page background is flattened into
 * plain fields: a white background keeps its colour, its fit type and a file name for its image,
 * while any other background type is stored as transparent. Column names come from the Selector
 * enum, so the enum, Colums, the record constructor and ToDb must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Media;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenUtility;
namespace Sharp.RenbeTix.SHPenDataAccess
{
    [Serializable]
    class NoteDetail : BaseEntity
    {
        /// <summary>
        /// Each member's name is used as the column name, both in Colums and when reading or
        /// writing a row, so renaming a member renames its column.
        /// </summary>
        public enum Selector
        {
            note_id,
            note_name,
            note_index,
            version,
            original_type,
            original_filename,
            edited,
            removed,
            create_date,
            view_date,
            update_date,
            pagedefault_bg_type,
            pagedefault_width,
            pagedefault_height,
            pagedefault_grid_interval,
            pagedefault_grid_dash,
            pagedefault_bg_color,
            pagedefault_bg_fittype,
            pagedefault_bg_filename,
        }
        /// <summary>
        /// Each entry is a Selector name followed by its SQL type and constraints. The order
        /// differs from the enum, which does no harm because values are always looked up by name.
        /// </summary>
        public static readonly string[] Colums = new string[]
        {
            Selector.note_id.ToString() + " text primary key",
            Selector.note_name.ToString() + " text not null",
            Selector.note_index.ToString() + " integer not null",
            Selector.version.ToString() + " text not null",
            Selector.edited.ToString() + " integer not null",
            Selector.removed.ToString() + " integer not null",
            Selector.original_type.ToString() + " integer not null",
            Selector.original_filename.ToString() + " text",
            Selector.create_date.ToString() + " integer not null",
            Selector.view_date.ToString() + " integer not null",
            Selector.update_date.ToString() + " integer not null",
            Selector.pagedefault_bg_type.ToString() + " integer not null",
            Selector.pagedefault_width.ToString() + " real",
            Selector.pagedefault_height.ToString() + " real",
            Selector.pagedefault_grid_interval.ToString() + " integer",
            Selector.pagedefault_grid_dash.ToString() + " text",
            Selector.pagedefault_bg_color.ToString() + " text",
            Selector.pagedefault_bg_fittype.ToString() + " integer",
            Selector.pagedefault_bg_filename.ToString() + " text",
        };
        public const string TableName = "note_table";
        public string NoteId { get; set; }
        public string NoteName { get; set; }
        public int NoteIndex { get; set; }
        public string Version { get; set; }
        public int Edited { get; set; }
        public int Removed { get; set; }
        public int OriginalType { get; set; }
        public string OriginalFileName { get; set; }
        public long CreateDate { get; set; }
        public long ViewDate { get; set; }
        public long UpdateDate { get; set; }
        public int PageDefaultBgType { get; set; }
        public double PageDefaultWidth { get; set; }
        public double PageDefaultHeight { get; set; }
        public double PageDefaultGridInterval { get; set; }
        public string PageDefaultGridDash { get; set; }
        public string PageDefaultBgColor { get; set; }
        public int PageDefaultBgFitType { get; set; }
        public string PageDefaultBgFileName { get; set; }
        protected NoteDetail() { }

        public NoteDetail(Sharp.RenbeTix.SHPenData.NoteId id, NoteData data, PageData pageData)
        {
            // The id's value is stored as text because note_id is a text primary key.
            this.NoteId = id.Value.ToString();
            this.NoteName = data.NoteName;
            this.NoteIndex = data.NoteIndex;
            // The version comes from the base class's SwsxVersion, not from the note data.
            this.Version = SwsxVersion;
            this.OriginalType = (int)data.OriginalType;
            this.OriginalFileName = data.OriginalFileName;
            // The integer column stores the flag as 1 or 0. GetData turns it back into a bool and
            // treats any nonzero value as true.
            this.Edited = (data.isEdit ? 1 : 0);
            // Rows built from note data always start as not removed.
            this.Removed = 0;
            this.CreateDate = data.CreateDate;
            this.ViewDate = data.ViewDate;
            this.UpdateDate = data.UpdateDate;
            // With no page data, the row gets a white background, a zero page size and empty
            // strings for the grid and background fields.
            if (pageData == null)
            {
                this.PageDefaultBgType = (int)Sharp.RenbeTix.SHPenData.Types.BackgroundTypes.White;
                this.PageDefaultWidth = 0;
                this.PageDefaultHeight = 0;
                this.PageDefaultGridInterval = 0;
                this.PageDefaultGridDash = "";
                this.PageDefaultBgColor = "";
                this.PageDefaultBgFitType = 0;
                this.PageDefaultBgFileName = "";
            }
            else
            {
                this.PageDefaultWidth = pageData.PageSize.Width;
                this.PageDefaultHeight = pageData.PageSize.Height;
                this.PageDefaultBgType = (int)pageData.Background.BackgroundType;
                // Only a white background keeps its own settings. Every other background type
                // takes the default branch and is saved as transparent.
                switch (pageData.Background.BackgroundType)
                {
                    case Sharp.RenbeTix.SHPenData.Types.BackgroundTypes.White:
                        {
                            var bs = pageData.Background as Sharp.RenbeTix.SHPenData.BackgroundSettingWhite;
                            // If the background reports White but is not a BackgroundSettingWhite,
                            // this block is skipped. The grid, colour, fit and file fields then
                            // keep their defaults: 0 for numbers and null for strings.
                            if (bs != null)
                            {
                                this.PageDefaultGridInterval = 0;
                                // A white background has no grid, so the dash text is whatever
                                // DataUtility.ListStyleToText returns for a null style.
                                this.PageDefaultGridDash = DataUtility.ListStyleToText(null);
                                // WPF Color.ToString gives "#AARRGGBB" text, for example
                                // "#FFFFFFFF" for opaque white. MakeDefaultPageData parses this
                                // text back through ColorData.
                                this.PageDefaultBgColor = bs.GetColor().Color.ToString();
                                this.PageDefaultBgFitType = (int)bs.BgFitType;
                                if (bs.BgImage == null)
                                {
                                    this.PageDefaultBgFileName = string.Empty;
                                }
                                else
                                {
                                    var ext = Sharp.RenbeTix.SHPenUtility.ImageUtility.GetExtention(bs.BgImage.ImageType);
                                    // Only a file name is stored, not the image itself. The
                                    // extension follows the image type, and MakeDefaultPageData
                                    // later looks for a file of this name under the note path.
                                    this.PageDefaultBgFileName = "DEFAULT_TMEPLATE" + ext;
                                }
                            }
                        }
                        break;
                    default:
                        {
                            this.PageDefaultGridInterval = 0;
                            this.PageDefaultGridDash = "";
                            // Colors.Transparent gives "#00FFFFFF".
                            this.PageDefaultBgColor = Colors.Transparent.ToString();
                            this.PageDefaultBgFitType = 0;
                            this.PageDefaultBgFileName = "";
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Every value is read by its Selector column name, so the query must return all nineteen
        /// columns under exactly these names.
        /// </summary>
        public NoteDetail(IDataRecord item)
        {
            NoteId = GetText(item, Selector.note_id.ToString());
            NoteName = GetText(item, Selector.note_name.ToString());
            NoteIndex = GetInt(item, Selector.note_index.ToString());
            Version = GetText(item, Selector.version.ToString());
            OriginalType = GetInt(item, Selector.original_type.ToString());
            OriginalFileName = GetText(item, Selector.original_filename.ToString());
            Edited = GetInt(item, Selector.edited.ToString());
            Removed = GetInt(item, Selector.removed.ToString());
            CreateDate = GetLong(item, Selector.create_date.ToString());
            ViewDate = GetLong(item, Selector.view_date.ToString());
            UpdateDate = GetLong(item, Selector.update_date.ToString());
            PageDefaultBgType = GetInt(item, Selector.pagedefault_bg_type.ToString());
            PageDefaultWidth = GetDouble(item, Selector.pagedefault_width.ToString());
            PageDefaultHeight = GetDouble(item, Selector.pagedefault_height.ToString());
            // The grid interval is read as a double even though its column is declared integer.
            PageDefaultGridInterval = GetDouble(item, Selector.pagedefault_grid_interval.ToString());
            PageDefaultGridDash = GetText(item, Selector.pagedefault_grid_dash.ToString());
            PageDefaultBgColor = GetText(item, Selector.pagedefault_bg_color.ToString());
            PageDefaultBgFitType = GetInt(item, Selector.pagedefault_bg_fittype.ToString());
            PageDefaultBgFileName = GetText(item, Selector.pagedefault_bg_filename.ToString());
        }
        /// <summary>
        /// Assigns every column value exactly as given, with no conversion or checks.
        /// </summary>
        public NoteDetail(string noteId, string noteName, int noteIndex, string version, int originalType, string originalFileName, int edited, int removed, long createDate, long viewDate, long updateDate, int pageDefaultBgType, double pageDefaultWidth, double pageDefaultHeight, double pageDefaultGridInterval, string pageDefaultGridDash, string pageDefaultBgColor, int pageDefaultBgFitType, string pageDefaultBgFileName)
        {
            this.NoteId = noteId;
            this.NoteName = noteName;
            this.NoteIndex = noteIndex;
            this.Version = version;
            this.OriginalType = originalType;
            this.OriginalFileName = originalFileName;
            this.Edited = edited;
            this.Removed = removed;
            this.CreateDate = createDate;
            this.ViewDate = viewDate;
            this.UpdateDate = updateDate;
            this.PageDefaultBgType = pageDefaultBgType;
            this.PageDefaultWidth = pageDefaultWidth;
            this.PageDefaultHeight = pageDefaultHeight;
            this.PageDefaultGridInterval = pageDefaultGridInterval;
            this.PageDefaultGridDash = pageDefaultGridDash;
            this.PageDefaultBgColor = pageDefaultBgColor;
            this.PageDefaultBgFitType = pageDefaultBgFitType;
            this.PageDefaultBgFileName = pageDefaultBgFileName;
            return;
        }

        /// <summary>
        /// Builds the full map of all nineteen columns, then passes it and keys, which is null by
        /// default, to the base class's PickDb.
        /// </summary>
        public Dictionary<string, object> ToDb(Selector[] keys = null)
        {
            var recs = new Dictionary<Selector, object>()
            {
                {Selector.note_id, NoteId},
                {Selector.note_name, NoteName},
                {Selector.note_index, NoteIndex},
                {Selector.version, Version},
                {Selector.original_type, OriginalType},
                {Selector.original_filename, OriginalFileName},
                {Selector.edited, Edited},
                {Selector.removed, Removed},
                {Selector.create_date, CreateDate},
                {Selector.view_date, ViewDate},
                {Selector.update_date, UpdateDate},
                {Selector.pagedefault_bg_type, PageDefaultBgType},
                {Selector.pagedefault_width, PageDefaultWidth},
                {Selector.pagedefault_height, PageDefaultHeight},
                {Selector.pagedefault_grid_interval, PageDefaultGridInterval},
                {Selector.pagedefault_grid_dash, PageDefaultGridDash},
                {Selector.pagedefault_bg_color, PageDefaultBgColor},
                {Selector.pagedefault_bg_fittype, PageDefaultBgFitType},
                {Selector.pagedefault_bg_filename, PageDefaultBgFileName},
            };
            // PickDb receives the full map; only the column set it returns leaves this method.
            return this.PickDb(recs, keys);
        }

        public NoteData GetData()
        {
            // OriginalType is cast straight back to FileTypes. The page-default fields are not
            // part of NoteData and are only used by MakeDefaultPageData.
            var value = new NoteData(this.NoteName, this.NoteIndex, this.CreateDate, this.ViewDate, this.UpdateDate, (FileTypes)this.OriginalType, this.OriginalFileName);
            value.isEdit = (this.Edited == 0 ? false : true);
            return value;
        }
        /// <summary>
        /// Pads the id to ten digits after the prefix, for example prefix "n" and id 42 give
        /// "n0000000042". The prefix becomes part of the format string.
        /// </summary>
        public static string GetFileName(int noteId, string prefix)
        {
            return string.Format(prefix + "{0:D10}", noteId);
        }


        public PageData MakeDefaultPageData(string notePath)
        {
            BitmapData bitmapData = null;
            BackgroundSetting backgroundSetting = null;
            // Only a white background restores its colour, fit type and image. Any other stored
            // type becomes a plain transparent background.
            if (this.PageDefaultBgType == (int)BackgroundTypes.White)
            {
                if (!string.IsNullOrEmpty(this.PageDefaultBgFileName))
                {
                    // An image is loaded only when a file name is stored and the fit type is not
                    // NONE. Otherwise the background gets a null bitmap even if a file name
                    // exists.
                    if (this.PageDefaultBgFitType != (int)FitTypes.NONE)
                    {
                        var filePath = System.IO.Path.Combine(notePath, this.PageDefaultBgFileName);
                        try
                        {
                            // The image path is the stored file name joined to notePath, for
                            // example notePath "C:\n" and "x.png" give "C:\n\x.png".
                            bitmapData = new BitmapReference(filePath);
                        }
                        catch (SHPenException)
                        {
                            // If loading throws SHPenException, the page is still built with no
                            // background image. Other exception types are not caught here.
                            bitmapData = null;
                        }
                    }
                }
                // Parses the stored colour text, such as "#FFFFFFFF", back into a Color for the
                // background.
                var colorData = new ColorData(this.PageDefaultBgColor);
                backgroundSetting = new Sharp.RenbeTix.SHPenData.BackgroundSettingWhite(colorData.Color, (Sharp.RenbeTix.SHPenData.Types.FitTypes)this.PageDefaultBgFitType, bitmapData);
            }
            else
            {
                backgroundSetting = new Sharp.RenbeTix.SHPenData.BackgroundSettingTransparent();
            }
            
            // The page size comes from the stored width and height, which are 0 by 0 when the row
            // was saved without page data.
            var pageData = new PageData(0, new System.Windows.Size(this.PageDefaultWidth, this.PageDefaultHeight), backgroundSetting, 0);
            return pageData;
        }
    }
}
