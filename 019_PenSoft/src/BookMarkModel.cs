/*
 * Keeps ten bookmark slots for the pen note and mirrors changes to them into the note controller.
 * The constructor fills every slot from a shared default template. A caller first stages a
 * bookmark with InitializeBookMarkOperation, then calls InsertBookmark or ModifyBookMark to copy
 * it into a slot, set the slot's thumbnail and send the data to the controller. DeleteBookMark
 * stages the slot's own data, tells the controller to delete it, and refills that slot from the
 * template.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo.Note;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace PenSoft
{
    public class BookMarkModel
    {
        #region Public Variables

        /// <summary>
        /// Handed to every slot when it is created, so it must be set before the slots are built.
        /// </summary>
        public Action<int> BookMarkModifyOperation;
        public ObservableCollection<BookMarkData> BookMarkCollection
        {
            get { return lstOfBookMarkData; }
            set { lstOfBookMarkData = value; }
        }

        #endregion

        #region Private Variables

        private ObservableCollection<BookMarkData> lstOfBookMarkData;
        /// <summary>
        /// Template for emptied slots, copied after the icons and visibility have been set on the
        /// default bookmark.
        /// </summary>
        private BookMarkData defaultBookMarkData;
        private SHPenNoteController noteController;
        /// <summary>
        /// Bookmark staged by InitializeBookMarkOperation; InsertBookmark and ModifyBookMark read
        /// it, so calling either while it is null throws.
        /// </summary>
        private BookMarkData newBookMarkData;

        #endregion

        #region ctor

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="penNoteController"></param>
        public BookMarkModel(SHPenNoteController penNoteController, BookMarkData defaultBookmark)
        {
            noteController = penNoteController;
            //To intialize the bookmark collection.
            BookMarkModifyOperation = ModifyBookMark;
            InitializeDefaultBookMarkData(defaultBookmark);
            defaultBookMarkData = new BookMarkData(defaultBookmark);
        }

        private void InitializeDefaultBookMarkData(BookMarkData defaultBookmark)
        {
            lstOfBookMarkData = new ObservableCollection<BookMarkData>();
            // Fixed at ten slots, indexed 0 to 9.
            for (int index = 0; index < 10; index++)
            {
                // Sets the same values on the caller's object in each pass, so defaultBookMarkData
                // later copies them too.
                defaultBookmark.BookMarkImage = new BitmapImage(new Uri("pack://application:,,,/UserControls/Resources/Icons/Add_Bookmark.png"));
                defaultBookmark.BookMarkSelectionImage = new BitmapImage(new Uri("pack://application:,,,/SubmenuControls/Resources/Icons/Favorite.png"));
                defaultBookmark.ModifyBookmarkVisibility = Visibility.Collapsed;
                lstOfBookMarkData.Add(new BookMarkData(index, defaultBookmark, BookMarkModifyOperation));
            }
        }

        /// <summary>
        /// ModifyBookMark
        /// </summary>
        /// <param name="selectedIndex"></param>
        public void ModifyBookMark(int selectedIndex = 0)
        {
            BookMarkCollection[selectedIndex].UpdateBookMarkData(newBookMarkData.BookMarkPageID, newBookMarkData.Scalefactor, newBookMarkData.Position, newBookMarkData.BookMarkImage);

            // The controller numbers thumbnails from 1, so slot 0 becomes thumbnail 1.
            noteController.SetBookMarkPageThumbnail(newBookMarkData.BookMarkPageID, newBookMarkData.BookMarkImage, selectedIndex + 1);
            // The casts drop fractions, so a position of (12.7, 3.2) is sent as (12, 3).
            noteController.UpdateBookmarkData(new BookmarkData(selectedIndex, newBookMarkData.BookMarkPageID.Value.ToString(),
                    (long)newBookMarkData.Position.X, (long)newBookMarkData.Position.Y, newBookMarkData.Scalefactor));
        }

        public void InsertBookmark(int selectedIndex = 0)
        {
            BookMarkCollection[selectedIndex].UpdateBookMarkData(newBookMarkData.BookMarkPageID, newBookMarkData.Scalefactor, newBookMarkData.Position, newBookMarkData.BookMarkImage);

            noteController.SetBookMarkPageThumbnail(newBookMarkData.BookMarkPageID, newBookMarkData.BookMarkImage, selectedIndex + 1);
            // Differs from ModifyBookMark only here, calling SetBookmarkData instead of
            // UpdateBookmarkData.
            noteController.SetBookmarkData(new BookmarkData(selectedIndex, newBookMarkData.BookMarkPageID.Value.ToString(),
                (long)newBookMarkData.Position.X, (long)newBookMarkData.Position.Y, newBookMarkData.Scalefactor));
        }

        public void DeleteBookMark(int selectedIndex)
        {
            // Stages the slot's current data so the delete request names its page, position and
            // scale.
            InitializeBookMarkOperation(lstOfBookMarkData[selectedIndex]);
            noteController.DeleteBookmarkData(new BookmarkData(selectedIndex, newBookMarkData.BookMarkPageID.Value.ToString(),
                  (long)newBookMarkData.Position.X, (long)newBookMarkData.Position.Y, newBookMarkData.Scalefactor));


            newBookMarkData = null;
            // Removing and re-inserting keeps the index and raises collection-change events; an
            // index outside 0 to 9 throws.
            lstOfBookMarkData.RemoveAt(selectedIndex);
            lstOfBookMarkData.Insert(selectedIndex, new BookMarkData(selectedIndex, defaultBookMarkData, BookMarkModifyOperation));
        }



        /// <summary>
        /// InitializeBookMarkOperation
        /// </summary>
        public void InitializeBookMarkOperation(BookMarkData bookMarkData = null)
        {
            newBookMarkData = bookMarkData;
        }

        #region Utility Functions

        public void ResetBookMarkData(int bookMarkIndex)
        {
            // Re-sends the slot's stored values to the controller without changing the slot.
            noteController.UpdateBookmarkData(new BookmarkData(bookMarkIndex, BookMarkCollection[bookMarkIndex].BookMarkPageID.Value.ToString(),
                  (long)BookMarkCollection[bookMarkIndex].Position.X, (long)BookMarkCollection[bookMarkIndex].Position.Y, BookMarkCollection[bookMarkIndex].Scalefactor));
        }

        #endregion

        #endregion
    }
}
