/*
 * Wraps one sticky-note page held by an SHPenNoteController. It either creates a new PageData and
 * registers it with the controller, or loads an existing one by id. It then exposes the page's
 * display position and z-order by reading and writing that PageData directly. pageData and pageID
 * are unset until CreatePageData or LoadPageData runs, so the position and ZIndex properties and
 * DeletePageData depend on one of those being called first.
 */
using PenSoft.StickyNotes.ModelService;
using Sharp.RenbeTix.SHPenData;
using System;
using System.Windows;
using Sharp.RenbeTix.ElnoVo.Note;


namespace PenSoft.StickyNote.Model
{
    public class StickyNotePageData
    {
        #region ::Variables ::

        private SHPenNoteController noteController;

        private PageData pageData;

        private PageId pageID;

        private StickyNoteColor stickyNoteColor;
        #endregion

        #region ::Properties::
        public SHPenNoteController NoteController => noteController;


        public PageData StickyNotePageDataInfo => pageData;

        public double DisplayPointX
        {
            get
            {
                return this.pageData.DisplayPointX;
            }
            set
            {
                this.pageData.DisplayPointX = value;
            }
        }

        public double DisplayPointY
        {
            get
            {
                return this.pageData.DisplayPointY;
            }

            set
            {
                this.pageData.DisplayPointY = value;
            }
        }


        public int ZIndex
        {
            get
            {
                return this.pageData.ZIndex;
            }
            set
            {
                this.pageData.ZIndex = value;
            }
        }

        /// <summary>
        /// PageId
        /// </summary>
        public PageId PageID => pageID;

        /// <summary>
        /// StickyNoteColorType
        /// </summary>
        public StickyNoteColor StickyNoteColorType => stickyNoteColor;

        /// <summary>
        /// ParentPageId
        /// </summary>
        public PageId ParentPageId { get ; set ; }
        #endregion

        #region ::Constructor ::

        /// <summary>
        /// Only stores the controller and the color; no page exists yet.
        /// </summary>
        public StickyNotePageData(SHPenNoteController shPenNoteController, StickyNoteColor noteColor)
        {
            this.stickyNoteColor = noteColor;

            this.noteController = shPenNoteController;
        }

        #endregion

        #region :: Methods ::

        /// <summary>
        /// The default location is (0,0), so an explicit (0,0) is treated the same and becomes
        /// (100,10).
        /// </summary>
        public void CreatePageData(PageId parentId, Point stickyNoteLocation = new Point())
        {
            this.ParentPageId = parentId;

            if(new Point() == stickyNoteLocation)
            {
                stickyNoteLocation = new Point(100, 10);
            }

            // The background is the table color for the note's color; for example, Yellow gives
            // (231,232,165).
            BackgroundSetting backgroundSetting = new BackgroundSettingWhite(new StickyNoteColorValue(stickyNoteColor).GetBackgroundColor());

            // Builds a new 300 by 300 page at the chosen location. It is stamped with the current
            // UTC ticks and carries the parent page id as text.
            this.pageData = new PageData(0,
                            new Size(300, 300),
                            backgroundSetting,
                            DateTime.UtcNow.Ticks, 1, stickyNoteLocation.X, stickyNoteLocation.Y,
                            1,
                            0,
                            parentId.Value.ToString()
                             );

            // The id returned by the controller is kept for DeletePageData and for opening the
            // page in the view.
            this.pageID = noteController.AddPage(pageData, pageData.PageIndex);
        }

        public void DeletePageData()
        {
            this.NoteController.DeletePage(this.pageID);
        }

        /// <summary>
        /// Replaces the page data with the controller's and keeps the id. The constructor's color
        /// and ParentPageId are left as they were.
        /// </summary>
        public void LoadPageData(PageId pageId)
        {
            this.pageData = NoteController.GetPageData(pageId);

            this.pageID = pageId;
        }
        #endregion
    }
}
