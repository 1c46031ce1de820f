/*
 * Keeps a sticky note color per id and uses an SHPenNoteController to create, open, count,
 * duplicate and delete sticky note pages, turning each page into a StickyNoteView. Each created or
 * opened note is built through a StickyNoteModelService, and SetStickyNoteData places its view on
 * the canvas from the page's stored X, Y and ZIndex. SetZIndexForAll raises a note above its
 * siblings, writes the new ZIndex back into the page data, and then has UpdatePageData send
 * position and ZIndex to the note's own drawing canvas. SetStickyNotePositionData works the other
 * way, copying the view's Canvas position back into the page data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PenSoft.StickyNote.Model;
using PenSoft.StickyNotes.View;
using Sharp.RenbeTix.ElnoVo.Note;
using PenSoft.StickyNotes.ModelService;
using Sharp.RenbeTix.SHPenData;
using PenSoft.StickyNotes.StickyNoteViewComponent;

namespace PenSoft.StickyNotes
{
    public class StickyNoteController
    {
        /// <summary>
        /// Color per id. An id not present yet gets stickyNoteColortype, the color last set, the
        /// first time GetStickynoteColor sees it.
        /// </summary>
        public Dictionary<int, StickyNoteColor> lstOfSelectedStickynoteColortype = new Dictionary<int, StickyNoteColor>();
        private SHPenNoteController noteController;
        /// <summary>
        /// Shared current color. Every SetStickynoteColor call overwrites it, so it becomes the
        /// default for any id that has no entry yet.
        /// </summary>
        private StickyNoteColor stickyNoteColortype;

        public bool isStickyNoteMaxLimitExceeds = false;

        public StickyNoteColor StickyNoteColorType
        {
            get
            {
                return this.stickyNoteColortype;
            }
            set
            {
                this.stickyNoteColortype = value;
            }
        }
        /// <summary>
        /// Return the device wise stickynote color.
        /// </summary>
        /// <param name="stickynoteId"></param>
        /// <returns>Stickynote colortype</returns>
        public StickyNoteColor GetStickynoteColor(int stickynoteId)
        {
            // An unknown id is stored with the shared current color, so its color stays fixed
            // after that. For example, after SetStickynoteColor(1, Blue), GetStickynoteColor(2)
            // stores Blue for id 2 and returns it.
            if (lstOfSelectedStickynoteColortype.Keys.Contains(stickynoteId))
            {
                return lstOfSelectedStickynoteColortype[stickynoteId];
            }
            else
            {
                lstOfSelectedStickynoteColortype.Add(stickynoteId, stickyNoteColortype);
                return lstOfSelectedStickynoteColortype[stickynoteId];
            }
        }
        /// <summary>
        /// Set the stickynotes color to deviceid  wise in dictionary list.
        /// </summary>
        /// <param name="stickynoteId"></param>
        /// <param name="stickyNoteColor"></param>
        public void SetStickynoteColor(int stickynoteId, StickyNoteColor stickyNoteColor)
        {
            // The shared color is updated first so that this color also becomes the default for
            // ids without an entry.
            stickyNoteColortype = stickyNoteColor;
            if (lstOfSelectedStickynoteColortype.Keys.Contains(stickynoteId))
            {
                lstOfSelectedStickynoteColortype[stickynoteId] = stickyNoteColor;
            }
            else
            {
                lstOfSelectedStickynoteColortype.Add(stickynoteId, stickyNoteColor);
            }
        }
        public StickyNoteController(SHPenNoteController shPenNoteController, StickyNoteColor stickynotecolorType)
        {
            this.noteController = shPenNoteController;
            stickyNoteColortype = stickynotecolorType;
            // Seeds id 0 so it has an entry from the start.
            SetStickynoteColor(0, stickynotecolorType);
        }

        public Sharp.RenbeTix.ElnoVo.SHPenException.Errors IsStickyNoteMaxCountExceeded { get; set; } = Sharp.RenbeTix.ElnoVo.SHPenException.Errors.None;

        public ObservableCollection<StickyNoteView> CreateStickyNote
            (PageId currentPageID, Point stickyNoteLocation, int stickynoteDeviceId, StickyNoteColor defaultStickyNoteColor = StickyNoteColor.Yellow)
        {
            // The color comes from the per-id table keyed by stickynoteDeviceId; the first call
            // for a new id also stores the shared current color for it.
            StickyNoteColor stickynoteColor = GetStickynoteColor(stickynoteDeviceId);
            StickyNoteModelService stickyNoteModelService = new StickyNoteModelService(noteController, currentPageID,
                  stickynoteColor, StickyNoteState.Create, null, stickyNoteLocation);
            // Places the new view on its canvas from the page data before it is returned as a
            // one-item collection.
            SetStickyNoteData(stickyNoteModelService);
            return new ObservableCollection<StickyNoteView>(new List<StickyNoteView>
            { stickyNoteModelService.StickyNoteViewControl });
        }

        public ObservableCollection<StickyNoteView> OpenStickyNote(PageId openPageId)
        {
            ObservableCollection<StickyNoteView> lstOfStickyNoteViews = new ObservableCollection<StickyNoteView>();
            // An exception stops the loop, and the views added before it are still returned by the
            // final return.
            try
            {
                noteController.GetStickyNotePages(openPageId).ToList().ForEach(stickyNotePageID =>
                {
                    // Each child page of openPageId becomes one view, built in Open state with
                    // Yellow and an empty Point; SetStickyNoteData then positions it from the page
                    // data.
                    StickyNoteModelService stickyNoteModelService = new StickyNoteModelService(noteController, openPageId,
                    StickyNoteColor.Yellow, StickyNoteState.Open, stickyNotePageID, new Point());
                    SetStickyNoteData(stickyNoteModelService);
                    lstOfStickyNoteViews.Add(stickyNoteModelService.StickyNoteViewControl);
                });
                return lstOfStickyNoteViews;
            }
            catch (Exception ex)
            {

            }
            return lstOfStickyNoteViews;
        }

        public int GetStickynotesCount(PageId pageId)
        {
            return noteController.GetStickyNotePages(pageId).ToList().Count;
        }

        public int GetTotalStickynoteCount()
        {
            return noteController.GetStickyNotePageCount();
        }

        public void DuplicateStickyNotes(PageId originalPageId, PageId duplicatePageId)
        {
            foreach (PageId stickyPageId in noteController.GetStickyNotePages(originalPageId).ToList())
            {
                // Each child note page is copied, and the copy is reparented to duplicatePageId,
                // whose Value is passed as a string.
                PageId stickyDuplicatePageId = noteController.DuplicatePage(stickyPageId, 0);
                noteController.UpdateStickyNotePageParentID(stickyDuplicatePageId, duplicatePageId.Value.ToString());
            }
        }

        public void InitializeStickyNotePosition(StickyNoteView stickyNoteView)
        {
            // Tag carries the StickyNoteModelService. If it holds anything else, the as cast gives
            // null and SetStickyNoteData throws when it reads the service's properties.
            StickyNoteModelService stickyNoteModelService = stickyNoteView.Tag as StickyNoteModelService;
            SetStickyNoteData(stickyNoteModelService);
            SetZIndexForAll(stickyNoteView);
            // Clearing Tag matters because StickyNoteView.OnVisualParentChanged asks MainWindow to
            // initialize the note only while Tag is non-null, so later reparenting does not repeat
            // that step.
            stickyNoteView.Tag = null;
        }

        public void DeleteStickyNotesOnPage(PageId stickyNoteParentPageId)
        {
            noteController.GetStickyNotePages(stickyNoteParentPageId).ToList().
                ForEach(stickyPageID =>
                {
                    noteController.DeletePage(stickyPageID);
                });
        }

        public void SetStickyNoteData(StickyNoteModelService stickyNoteModelService)
        {
            // Copies the page's stored X, Y and ZIndex onto the view as Canvas and Panel attached
            // properties; SetStickyNotePositionData does the reverse for X and Y.
            Canvas.SetLeft(stickyNoteModelService.StickyNoteViewControl, stickyNoteModelService.StickyNoteViewModelObject.StickyNotePage.StickyNotePageDataInfo.DisplayPointX);
            Canvas.SetTop(stickyNoteModelService.StickyNoteViewControl, stickyNoteModelService.StickyNoteViewModelObject.StickyNotePage.StickyNotePageDataInfo.DisplayPointY);
            Panel.SetZIndex(stickyNoteModelService.StickyNoteViewControl, stickyNoteModelService.StickyNoteViewModelObject.StickyNotePage.StickyNotePageDataInfo.ZIndex);
        }

        public void SetZIndexForAll(StickyNoteView stickyNoteView)
        {
            // A note that is not inside a Panel keeps its ZIndex unchanged.
            Panel panel = stickyNoteView.Parent as Panel;
            if (panel == null)
                return;

            // If the note is the only child, the sequence is empty and 0 is used as the maximum.
            var maxZIndex = panel.Children
                .OfType<UIElement>()
                .Where(x => x != stickyNoteView)
                .Select(x => Panel.GetZIndex(x))
                .DefaultIfEmpty()
                .Max();
            ((StickyNoteViewModel)stickyNoteView.DataContext).StickyNotePage.StickyNotePageDataInfo.ZIndex = maxZIndex + 1;
            // The note is placed one above the highest sibling, so siblings at 2 and 5 give 6. The
            // value is stored in the page data as well as applied, and UpdatePageData then sends
            // it to the note's canvas.
            Panel.SetZIndex(stickyNoteView, maxZIndex + 1);
            UpdatePageData(stickyNoteView);
        }

        public void UpdatePageData(StickyNoteView stickyNoteView)
        {
            StickyNoteViewModel stickyNoteViewModel = (StickyNoteViewModel)stickyNoteView.DataContext;
            // Sends the page data's position and ZIndex to the note's own drawing canvas.
            stickyNoteView.sdkCanvas.SetPageData(1, new Point(stickyNoteViewModel.StickyNotePage.StickyNotePageDataInfo.DisplayPointX, stickyNoteViewModel.StickyNotePage.StickyNotePageDataInfo.DisplayPointY),
                                    1, stickyNoteViewModel.StickyNotePage.StickyNotePageDataInfo.ZIndex, true);
        }

        public void SetStickyNotePositionData(StickyNoteView stickyNoteView)
        {
            StickyNoteViewModel stickyNoteViewModel = (StickyNoteViewModel)stickyNoteView.DataContext;
            // Reads the view's current Canvas.Left and Canvas.Top back into the page data.
            stickyNoteViewModel.StickyNotePage.StickyNotePageDataInfo.DisplayPointX = Canvas.GetLeft(stickyNoteView);
            stickyNoteViewModel.StickyNotePage.StickyNotePageDataInfo.DisplayPointY = Canvas.GetTop(stickyNoteView);
        }

        public Point GetStickyNotePosition(Point position, Size referrence, Size rootGirdSize, Point offset, double noteManagerHeight)
        {
            if (!referrence.Equals(position))
            {
                position.X = position.X - offset.X;
                position.Y = position.Y - offset.Y;
            }
            position.X = position.X + offset.X;
            position.Y = position.Y + offset.Y;
            return position;
        }

        /// <summary>
        /// Hands the view to the view model's StickyNoteDragCompleted command, which does the work.
        /// </summary>
        public void UpdateStickyNotePosition(StickyNoteView stickyNoteView)
        {
            ((StickyNoteViewModel)stickyNoteView.DataContext).StickyNoteDragCompleted.Execute(stickyNoteView);
        }
    }
}
