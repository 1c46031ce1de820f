/*
 * Forwards the note manager's sheet-list calls to its PageThumbnailsControl child, which owns the
 * thumbnail list, its selection and its layout modes. Only ToggleSheetList adds work of its own:
 * it closes the classic submenu and all context menus before the child switches layout, then
 * raises SwitchSheetEditModeEvent with the same arguments.
 */
using Sharp.RenbeTix.SHPenData;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PenSoft
{
    public partial class NoteManagerControl
    {
        private int copiedPageId = 0;

        public void ToggleSheetList(RoutedEventArgs eventArgument)
        {
            // The classic submenu is unloaded only when a parent window is set, but the context
            // menus are hidden either way so no popup stays open over the list while it changes
            // layout.
            if (this.parentWindow != null)
                this.parentWindow.UnloadClassicSubmenu(null);
            this.HideAllContextMenus();

            this.PageThumbnailsControl.ToggleSheetList(eventArgument);
            FireEvent(eventArgument, this.SwitchSheetEditModeEvent);
        }

        public void SetThumbnails(Collection<BitmapSource> thumbnails, bool isoverlay)
        {
            PageThumbnailsControl.SetThumbnails(thumbnails, isoverlay);
        }

        public void UpdateThumbnail(BitmapSource thumbnail, int pageIndex)
        {
            this.PageThumbnailsControl.UpdateThumbnail(thumbnail, pageIndex);
        }

        public void SetSelection(int pageIndex)
        {
            PageThumbnailsControl.SetSelection(pageIndex);
        }

        /// <summary>
        /// pageIndex is the zero-based slot; the child inserts at list index pageIndex * 2 and adds
        /// nothing when the list is shorter than that.
        /// </summary>
        public void AddThumbnail(BitmapSource thumbnail, int pageIndex, string pageNumberStr, bool isoverlay)
        {
            PageThumbnailsControl.AddThumbnail(thumbnail, pageIndex, pageNumberStr, isoverlay);
        }

        public void RemoveThumbnail(int pageIndex, bool isMultiPageDelete = false)
        {
            PageThumbnailsControl.RemoveThumbnail(pageIndex, isMultiPageDelete);
        }

        internal void UpdatePageNumbers(bool isMultiPageDelete = false)
        {
            PageThumbnailsControl.UpdatePageNumbers(isMultiPageDelete);
        }

        public void SetRestoreModeSheetList(bool hideMenu = true)
        {
            // With hideMenu false nothing happens. Otherwise a NextSheetMode of
            // SingleRowThumbnails opens the full-screen layout and FullScreenThumbnails opens the
            // single-row layout.
            if (hideMenu == true)
            {
                if (PageThumbnailControl.NoteManagerSheetMode.SingleRowThumbnails == PageThumbnailsControl.NextSheetMode)
                {
                    PageThumbnailsControl.FullScreenMode();
                }
                else if (PageThumbnailControl.NoteManagerSheetMode.FullScreenThumbnails == PageThumbnailsControl.NextSheetMode)
                    PageThumbnailsControl.SingleRowMode();
                else if (PageThumbnailControl.NoteManagerSheetMode.SingleRowThumbnails == PageThumbnailsControl.NextSheetMode && PageThumbnailsControl.IsSheetListOpen)
                    PageThumbnailsControl.HiddenMode();
            }
        }

        public void SelectPageThumbnail(int pageIndex)
        {
            this.PageThumbnailsControl.SelectPageThumbnail(pageIndex);
        }

        /// <summary>
        /// Copies the selected items items.
        /// </summary>
        public void CopySelectedItems()
        {
            PageThumbnailsControl.CopySelectedItems();
        }

        public void SetAreaWRTClassicMenuForSingleRowMode()
        {
            PageThumbnailsControl.SetAreaWRTClassicMenuForSingleRowMode();
        }

        public void ResetMargin()
        {
            PageThumbnailsControl.ResetMargin();
        }

    }
}
