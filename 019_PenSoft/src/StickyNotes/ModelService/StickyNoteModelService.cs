/*
 * Builds a sticky note's view and view model together and prepares them for display. The
 * constructor first creates the view model. Depending on the state, it then creates a new page
 * under the parent, opens an existing page, or loads a copy made by the controller.
 * InitializeStickyNotepageControl runs only after that, because it reads the page's background,
 * size and id. It recomputes the drag-area color from the stored background, binds the view model
 * as the view's DataContext, and sizes canvas and note from the page size plus thumb and border.
 * It then opens the page in the view's canvas and sets its background grid.
 */
using Sharp.RenbeTix.SHPenData;
using System.Windows;
using System.Windows.Media;
using Sharp.RenbeTix.ElnoVo.Note;
using PenSoft.StickyNote.Model;
using PenSoft.StickyNotes.StickyNoteViewComponent;
using PenSoft.StickyNotes.View;

namespace PenSoft.StickyNotes.ModelService
{
    public class StickyNoteModelService
    {
        #region ::Variables::

        private StickyNoteView stickyNoteView;

        private StickyNoteViewModel stickyNoteViewModel;
        #endregion

        #region ::Properties::

        public StickyNoteView StickyNoteViewControl => stickyNoteView;

        public StickyNoteViewModel StickyNoteViewModelObject => stickyNoteViewModel;
        #endregion

        #region ::Constructor::

        /// <summary>
        /// parentpageId and stickyNoteLocation are used only by Create, and pageId only by Open and
        /// Duplicate. A state outside these three cases loads no page before initialization reads
        /// it.
        /// </summary>
        public StickyNoteModelService(SHPenNoteController shPenNoteController, PageId parentpageId, StickyNoteColor stickyNoteColor, StickyNoteState stickyNoteState, PageId pageId = null, Point stickyNoteLocation = new Point())
        {
            this.stickyNoteView = new StickyNoteView();

            this.stickyNoteViewModel = new StickyNoteViewModel(shPenNoteController, stickyNoteColor);
            
            switch (stickyNoteState)
            {
                case StickyNoteState.Create:
                    stickyNoteViewModel.StickyNotePage.CreatePageData(parentpageId,stickyNoteLocation);
                    break;
                case StickyNoteState.Open:
                    stickyNoteViewModel.StickyNotePage.LoadPageData(pageId);
                    break;
                case StickyNoteState.Duplicate:
                    // DuplicatePage returns the copy's id, so the service wraps the copy, not the
                    // source page.
                    stickyNoteViewModel.StickyNotePage.LoadPageData(shPenNoteController.DuplicatePage(pageId, 0));
                    break;
            }

            this.InitializeStickyNotepageControl();
        }
        #endregion

        #region ::Methods::
        private void InitializeStickyNotepageControl()
        {
            // Re-derives the drag color from the page's stored background, since an opened or
            // duplicated page may differ from the constructor's color. The background must be a
            // BackgroundSettingWhite whose color is in the table; for example, (165,232,200) maps
            // to Green and gives the drag color (97,219,180).
            this.stickyNoteViewModel.DragAreaColor = new SolidColorBrush(new StickyNoteColorValue(((BackgroundSettingWhite)this.stickyNoteViewModel.StickyNotePage.StickyNotePageDataInfo.Background).onGetColor().Color).GetDragAreaColor());
            // DragAreaColor raises no change notification itself, so it is set before DataContext
            // so that bindings pick up the final brush.
            this.stickyNoteView.DataContext = this.stickyNoteViewModel;

            this.SetStickyNoteSize();

            // Opening the page and setting its grid come last, after the canvas has been given the
            // page size.
            this.stickyNoteView.SDKCanvasCtrl.OpenPage(this.stickyNoteViewModel.StickyNotePage.PageID);
            this.stickyNoteViewModel.StickyNotePage.NoteController.SetStickyNotePageBackgroundGrid(this.stickyNoteViewModel.StickyNotePage.PageID);
        }

        /// <summary>
        /// Adds the note's thumb and borders to the page size. With a 30-unit thumb and 1-unit
        /// borders on every side, a 300 by 300 page gives a ThumbHeight of 32, a BorderWidth of 2,
        /// and a note 302 wide by 332 high.
        /// </summary>
        private void SetStickyNoteSize()
        {
            stickyNoteViewModel.StickyNoteThumbHeight = this.stickyNoteView.stickyThumb.Height + this.stickyNoteView.mainBorder.BorderThickness.Top + this.stickyNoteView.mainBorder.BorderThickness.Bottom;

            stickyNoteViewModel.StickyNoteBorderWidth = this.stickyNoteView.mainBorder.BorderThickness.Right + this.stickyNoteView.mainBorder.BorderThickness.Left;

            this.stickyNoteView.sdkCanvas.Height = this.stickyNoteViewModel.StickyNotePage.StickyNotePageDataInfo.PageSize.Height;

            this.stickyNoteView.sdkCanvas.Width = this.stickyNoteViewModel.StickyNotePage.StickyNotePageDataInfo.PageSize.Width;

            stickyNoteViewModel.Height = this.stickyNoteViewModel.StickyNotePage.StickyNotePageDataInfo.PageSize.Height + stickyNoteViewModel.StickyNoteThumbHeight;

            stickyNoteViewModel.Width = this.stickyNoteViewModel.StickyNotePage.StickyNotePageDataInfo.PageSize.Width + stickyNoteViewModel.StickyNoteBorderWidth;
        }
        #endregion
    }
}
