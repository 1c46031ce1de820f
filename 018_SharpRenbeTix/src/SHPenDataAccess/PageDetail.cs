/*
 * Maps one page between the in-memory PageData model and a row of the page table. One constructor
 * builds the row values from a PageData and rejects incomplete backgrounds; the other reads them
 * back from a database record. ToDb and ToNewDB turn the values into column-name dictionaries, and
 * GetData rebuilds a PageData, loading any background image from a directory. The instance field
 * swsxVersion decides whether scaling, display-position and sticky-note columns are read and
 * written. The static IsOlderVersion decides which column names GetNames returns. Colums lists
 * only the ten base columns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data;
using System.Linq;
using System.IO;

using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    /// <summary>
    /// ページデータ
    /// </summary>
    [Serializable]
    internal class PageDetail : BaseEntity
    {
        /// <summary>
        /// Both other constructors chain here, so these defaults hold whenever the version branches
        /// below are skipped; ParentPageID starts empty rather than null.
        /// </summary>
        public PageDetail()
        {
            Scalefactor = 1;
            PageType = 0;
            ZIndex = 0;
            ParentPageID = string.Empty;
        }
        /// <summary>
        /// 取得列
        /// </summary>
        public static readonly string[] Colums = new string[] {
            PageDetail.Selector.page_id.ToString() + " text primary key",
            PageDetail.Selector.page_index.ToString() + " integer not null",
            PageDetail.Selector.page_width.ToString() + " real not null",
            PageDetail.Selector.page_height.ToString() + " real not null",
            PageDetail.Selector.create_date.ToString() + " integer not null",
            PageDetail.Selector.removed.ToString() + " integer not null",
            PageDetail.Selector.board_type.ToString() + " integer not null",
            PageDetail.Selector.background_color.ToString() + " text",
            PageDetail.Selector.background_fittype.ToString() + " integer",
            PageDetail.Selector.background_filename.ToString() + " text"
        };
        /// <summary>
        /// テーブル名
        /// </summary>
        public const string TableName = "page_table";
        /// <summary>
        /// 付箋テーブル名
        /// </summary>
         public const string StickyNoteTableName = "stickyNote_page_table";
        /// <summary>
        /// ページID
        /// </summary>
        public string PageId { get; set; }

        /// <summary>
        /// Three file-format levels compared against swsxVersion and IsOlderVersion: no extra
        /// columns, scaling and display-position columns, and scaling plus sticky-note columns.
        /// </summary>
        public enum SWSXVersion
        {
            OldVersion,
            VersionWithScaling,
            VersionWithStickyNotes
        }
        /// <summary>
        /// 列
        /// </summary>
        public enum Selector
        {
            /// <summary>
            /// Member names are used as column names through ToString and are in the same order as
            /// the definitions in Colums.
            /// </summary>
            page_id,
            page_index,
            page_width,
            page_height,
            create_date,
            removed,
            board_type,
            background_color,
            background_fittype,
            background_filename
        }

        /// <summary>
        /// ページIndex
        /// </summary>
        public  int PageIndex { get; set; }

        /// <summary>
        /// ページ幅
        /// </summary>
        public double PageWidth { get; set; }

        /// <summary>
        /// ページ高
        /// </summary>
        public double PageHeight { get; set; }

        /// <summary>
        /// 作成日
        /// </summary>
        public long CreateDate { get; set; }

        /// <summary>
        /// 削除フラグ（0:非削除、1:削除済）
        /// </summary>
        public int Removed { get; set; }

        /// <summary>
        /// 背景タイプ
        /// </summary>
        public int BoardType { get; set; }

        /// <summary>
        /// 背景色
        /// </summary>
        public string BackgroundColor { get; set; }

        /// <summary>
        /// 背景画像フィットタイプ
        /// </summary>
        public int BackgroundFitType { get; set; }

        /// <summary>
        /// 背景画像名
        /// </summary>
        public string BackgroundImage { get; set; }

        /// <summary>
        /// 拡大縮小率
        /// </summary>
        public double Scalefactor { get; set; }
        /// <summary>
        /// 表示位置X
        /// </summary>
        public double DisplayPointX { get; set; }
        /// <summary>
        /// 表示位置Y
        /// </summary>
        public double DisplayPointY { get; set; }
        /// <summary>
        /// ページ種別（1:付箋 0:通常ページ）
        /// </summary>
        public int PageType { get; set; }
        /// <summary>
        /// 重なり順
        /// </summary>
        public int ZIndex { get; set; }

         /// <summary>
        /// PageIdの親付箋
        /// </summary>
        public string ParentPageID { get; set; }
              

        /// <summary>
        /// Extra column names that GetNames adds for the VersionWithScaling level.
        /// </summary>
        public enum SelectorScalingVersion
        {
            scalefactor,
            displaypoint_x,
            displaypoint_y
        }

        public enum SelectorStickyNoteVersion
        {
            scalefactor,
            displaypoint_x,
            displaypoint_y,
            pageType,
            parentPageId
        }

        /// <summary>
        /// Public field that starts at VersionWithStickyNotes; nothing in this class changes it, so
        /// the OldVersion checks below pass unless a caller sets it.
        /// </summary>
        public SWSXVersion swsxVersion = SWSXVersion.VersionWithStickyNotes;

        /// <summary>
        /// 列 (sxcファイルV2.0)
        /// </summary>
        public enum NewSelector
        {
            /// <summary>
            /// Names of the extra columns read by the record constructor and written by ToDb and
            /// ToNewDB; GetNames adds all six for VersionWithStickyNotes.
            /// </summary>
            scalefactor,
            displaypoint_x,
            displaypoint_y,
            pageType,
            zindex,
            parentPageId
        }

        /// <summary>
        /// 付箋情報特有の列
        /// </summary>
        public enum SelectorWithStickyNote
        {
            pageType,
            parentPageId
        }

        /// <summary>
        /// コンストラクタ（GetDataで使用）
        /// </summary>
        /// <param name="id">ページID</param>
        /// <param name="data">ページデータ</param>
        public PageDetail(PageId id, PageData data) : this()
        {
            // Validation happens before any property is set, so a bad PageData throws with nothing
            // copied.
            if (this.IsErrorParam(data))
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }

            this.PageId = id.Value.ToString();
            this.PageWidth = data.PageSize.Width;
            this.PageHeight = data.PageSize.Height;
            this.PageIndex = data.PageIndex;


            // Scaling and display position are copied only from a non-OldVersion entity; otherwise
            // Scalefactor keeps its default 1 and both display positions stay 0.
            if (this.swsxVersion != PageDetail.SWSXVersion.OldVersion)
            {
                //拡大縮小率
                this.Scalefactor = data.Scalefactor;
                //表示位置
                this.DisplayPointX = data.DisplayPointX;
                this.DisplayPointY = data.DisplayPointY;
            }
               
            //付箋情報
            if (this.swsxVersion != PageDetail.SWSXVersion.OldVersion)
            {
                //1:付箋 0:通常ページ
                PageType = data.PageType;
                ZIndex = data.ZIndex;
                // A null parent id is stored as an empty string, matching the default.
                ParentPageID = (null != data.ParentPageID) ? data.ParentPageID : string.Empty;
            }

            // The creation date is the current UTC time in ticks, not a value from data, so every
            // construction from PageData gets a new timestamp.
            this.CreateDate = DateTime.UtcNow.Ticks;
            this.Removed = 0;

            // Background type and fit type are stored as the int values of their enums;
            // GetBackgroundData casts them back.
            this.BoardType = (int)data.Background.BackgroundType;
            this.BackgroundFitType = (int)data.Background.BgFitType;

            // A file name is stored only when a fit type is set; IsErrorParam has already checked
            // that such a background has an image.
            if (data.Background.BgFitType != FitTypes.NONE)
            {
                this.BackgroundImage = data.Background.GetImageFileName(this.PageId, false);
            }

            // Only a white background has a color; for other types BackgroundColor stays null.
            if (data.Background is BackgroundSettingWhite)
            {
                var d = data.Background as BackgroundSettingWhite;
                this.BackgroundColor = d.GetColor().Color.ToString();
            }
        }

        /// <summary>
        /// コンストラクタ（SelectRecordで使用）
        /// </summary>
        /// <param name="item">読込みデータアイテム</param>   
        /// <param name="directory">ディレクトリ</param>
        public PageDetail(IDataRecord item, string directory) : this()
        {
            // Reads the ten base columns; the version-dependent ones follow below.
            this.PageId = this.GetText(item, Selector.page_id.ToString());
            this.PageWidth = this.GetDouble(item, Selector.page_width.ToString());
            this.PageHeight = this.GetDouble(item, Selector.page_height.ToString());
            this.PageIndex = this.GetInt(item, Selector.page_index.ToString());
            this.CreateDate = this.GetLong(item, Selector.create_date.ToString());
            this.Removed = this.GetInt(item, Selector.removed.ToString());
            this.BoardType = this.GetInt(item, Selector.board_type.ToString());
            this.BackgroundColor = this.GetText(item, Selector.background_color.ToString());
            this.BackgroundFitType = this.GetInt(item, Selector.background_fittype.ToString());
            this.BackgroundImage = this.GetText(item, Selector.background_filename.ToString());

            // In OldVersion mode the extra columns are not read, and the defaults from the
            // parameterless constructor remain.
            if (this.swsxVersion != PageDetail.SWSXVersion.OldVersion )
            {
                this.Scalefactor = this.GetDouble(item, PageDetail.NewSelector.scalefactor.ToString());
                this.DisplayPointX = this.GetDouble(item, PageDetail.NewSelector.displaypoint_x.ToString());
                this.DisplayPointY = this.GetDouble(item, PageDetail.NewSelector.displaypoint_y.ToString());
            }

            if (this.swsxVersion != PageDetail.SWSXVersion.OldVersion)
            {
                //付箋情報
                //1:付箋 0:通常ページ
                this.PageType = this.GetInt(item, NewSelector.pageType.ToString());
                this.ZIndex = this.GetInt(item, NewSelector.zindex.ToString());
                this.ParentPageID = this.GetText(item, NewSelector.parentPageId.ToString());
            }
        }

        /// <summary>
        /// DB登録用のデータを作成
        /// </summary>
        /// <param name="keys">キー</param>
        /// <returns>登録データ</returns>
        public Dictionary<string, object> ToDb(Selector[] keys = null)
        {
            // Holds all ten base columns before the keys filter is applied.
            var values = new Dictionary<Selector, object>()
            {
                { Selector.page_id, this.PageId },
                { Selector.page_width, this.PageWidth },
                { Selector.page_height, this.PageHeight },
                { Selector.page_index, this.PageIndex },
                { Selector.create_date, this.CreateDate },
                { Selector.removed, this.Removed },
                { Selector.board_type, this.BoardType },
                { Selector.background_color, this.BackgroundColor },
                { Selector.background_fittype, this.BackgroundFitType },
                { Selector.background_filename, this.BackgroundImage }
            };
            // The keys argument is passed to PickDb to narrow the ten base entries.
            var results = this.PickDb(values, keys);

            // Extra columns are added only when keys is null, so an update limited to chosen
            // selectors never writes scale, position or sticky-note columns.
            if (this.swsxVersion != PageDetail.SWSXVersion.OldVersion && keys == null)
            {  
                results.Add(PageDetail.NewSelector.scalefactor.ToString(), this.Scalefactor);
                results.Add(PageDetail.NewSelector.displaypoint_x.ToString(), this.DisplayPointX);
                results.Add(PageDetail.NewSelector.displaypoint_y.ToString(), this.DisplayPointY);
            }

            // Only the sticky-note level adds these three; at VersionWithScaling, a full ToDb gets
            // just the three scale and position entries.
            if (this.swsxVersion == PageDetail.SWSXVersion.VersionWithStickyNotes && keys == null)
            {
                //付箋情報
                results.Add(PageDetail.NewSelector.pageType.ToString(), this.PageType);
                results.Add(PageDetail.NewSelector.zindex.ToString(), this.ZIndex);
                results.Add(PageDetail.NewSelector.parentPageId.ToString(), this.ParentPageID);
            }

            return results;
        }

        /// <summary>
        /// パラメタエラー／否 
        /// </summary>
        /// <param name="data">チェック対象（称：ページデータ）</param>
        /// <returns>判定結果（真：異常、偽：正常）</returns>
        private bool IsErrorParam(PageData data)
        {
            // The three checks mirror what the constructor later reads: a background must exist, a
            // fitted background must have an image, and a white background must have a color.
            if (data.Background == null)
            {
                return true;
            }

            if (data.Background.BgFitType != FitTypes.NONE && data.Background.BgImage == null)
            {
                return true;
            }

            if (data.Background is BackgroundSettingWhite && (data.Background as BackgroundSettingWhite).GetColor() == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ページデータを返却
        /// </summary>
        /// <param name="directory">ディレクトリ</param>
        /// <param name="isReference">参照フラグ</param>
        /// <returns>ページデータ</returns>
        public PageData GetData(string directory, bool isReference = true)
        {
            // The stored CreateDate is passed back, unlike the constructor from PageData, which
            // sets a new one.
            return new PageData(this.PageIndex,
                    new Size(this.PageWidth, this.PageHeight),
                    this.GetBackgroundData(directory, isReference),
                    this.CreateDate,
                    this.Scalefactor,
                    this.DisplayPointX,
                    this.DisplayPointY,
                    this.PageType,
                    this.ZIndex,
                    ParentPageID);
        }
        /// <summary>
        /// 背景データを作成
        /// </summary>
        /// <param name="directory">ディレクトリ名</param>
        /// <param name="isReference">参照判定</param>
        /// <returns>背景オブジェクト</returns>
        public BackgroundSetting GetBackgroundData(string directory, bool isReference = true)
        {
            BackgroundSetting background = null;

            // Only White and Transparent map to a background object; for any other BoardType the
            // method returns null.
            if (this.BoardType == (int)BackgroundTypes.White)
            {
                background = new BackgroundSettingWhite();
                (background as BackgroundSettingWhite).SetColor(new ColorData(this.BackgroundColor));
            }
            else if (this.BoardType == (int)BackgroundTypes.Transparent)
            {
                background = new BackgroundSettingTransparent();
            }

            if (background != null)
            {
                // The fit type is set on the new background before deciding whether an image must
                // be loaded.
                background.BgFitType = (FitTypes)this.BackgroundFitType;

                if (background.BgFitType != FitTypes.NONE)
                {
                    // LoadImage returns null when no file name is stored, so BgImage can be null
                    // here even with a fit type set.
                    background.BgImage = this.LoadImage(directory, isReference);
                }
            }

            return background;
        }

        /// <summary>
        /// 背景画像を作成
        /// </summary>
        /// <param name="directory">ディレクトリ</param>
        /// <param name="isReference">参照フラグ</param>
        /// <returns>背景画像</returns>
        protected BitmapData LoadImage(string directory, bool isReference = true)
        {
            BitmapData brst = null;
            // Example: directory "d" and name "bg.png" give the path Path.Combine("d", "bg.png");
            // a blank name gives null.
            if (!string.IsNullOrWhiteSpace(this.BackgroundImage))
            {
                var path = Path.Combine(directory, this.BackgroundImage);
                // isReference chooses between a BitmapReference and a BitmapEntity built from the
                // same path.
                if (isReference)
                {
                    brst = new BitmapReference(path);
                }
                else
                {
                    brst = new BitmapEntity(path);
                }
            }
            return brst;
        }
        

        /// <summary>
        /// new DB登録用のデータを作成
        /// </summary>
        /// <param name="keys">キー</param>
        /// <returns>登録データ</returns>
        public Dictionary<string, object> ToNewDB(NewSelector[] keys = null)
        {
            Dictionary<string, object> results;
            // Returns null in OldVersion mode, so callers must check the result before using it.
            if (this.swsxVersion == PageDetail.SWSXVersion.OldVersion)
            {
                return null;
            }
            else
            {
                // Only four NewSelector columns go in here; pageType and parentPageId are written
                // only by ToDb.
                var values = new Dictionary<NewSelector, object>()
                    {
                        { NewSelector.scalefactor, this.Scalefactor },
                        { NewSelector.displaypoint_x, this.DisplayPointX },
                        { NewSelector.displaypoint_y, this.DisplayPointY },
                        { NewSelector.zindex, this.ZIndex }
                    };
                results = this.PickDb(values, keys);
            }

            return results;
        }

        /// <summary>
        /// ファイルのバージョン
        /// </summary>
        public static SWSXVersion IsOlderVersion = SWSXVersion.OldVersion;
        /// <summary>
        /// ファイルのバージョンに応じた列名の取得
        /// </summary>
        /// <returns>列名</returns>
        public static string[] GetNames()
        {
            // The ten base Selector names always come first; for example, OldVersion yields 10
            // names, VersionWithScaling 13 and VersionWithStickyNotes 16.
            List<string> names = new List<string>();

            names.AddRange(System.Enum.GetNames(typeof(Selector)));

            // The two checks exclude each other, so at most one set of extra names is added.
            if (PageDetail.IsOlderVersion == SWSXVersion.VersionWithScaling)
            {
                names.AddRange(System.Enum.GetNames(typeof(SelectorScalingVersion)));
            }

            if (PageDetail.IsOlderVersion == SWSXVersion.VersionWithStickyNotes)
            {
                names.AddRange(System.Enum.GetNames(typeof(NewSelector)));
            }

            return names.ToArray();
        }

    }
}
