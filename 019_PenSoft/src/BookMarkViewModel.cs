using System;
using System.Linq;
using System.Windows;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData.Types;
using System.Collections.ObjectModel;
using Sharp.RenbeTix.SHPenData;
using System.Windows.Input;
using PenSoft.BookMark.View;

namespace PenSoft
{
    /// <summary>
    /// Holds the bookmark list for the open note and the operation in progress when the user picks
    /// one from the bookmark view.
    /// </summary>
    public class BookMarkViewModel : BaseEntity
    {

        #region :: Private ::
        //BookMarkModel object to get the corresponding ObservableCollection of BookMarkData
        private BookMarkModel bookMarkModel;

        private string bookMarkWindowTitle;
        //Bookmark operation currently performed
        private BookMarkOperationType bookMarkOperationType;
        //Bookmark export operation clause check variable
        private BookMarkData exportBookMarkData;

        //command for double click selectionchanged
        private ICommand bookMarkSelectionChanged;
        //command for closing bookMark flyout
        private ICommand closeBookMarkControl;
         

        #endregion

        #region :: Public  ::
        public string BookMarkWindowTitle
        {
            get
            {
                return bookMarkWindowTitle;
            }
            set
            {
                this.bookMarkWindowTitle = value;
                Notify("BookMarkWindowTitle");
            }
        }

        public BookMarkOperationType BookMarkOperationtype
        {
            get
            {

                return bookMarkOperationType;
            }
            set
            {
                bookMarkOperationType = value;
            }
        }

        public int BookMarkSelectedIndex
        {
            get;
            set;
        }

        public BookMarkData ExportBookMarkData
        {
            get {
                return exportBookMarkData;
            }
        }


        public ObservableCollection<BookMarkData> BookMarkCollection
        {
            get
            {
                //Returns the Bookmark Observable Collection from the Bookmarkmodel
                return this.bookMarkModel.BookMarkCollection;
            }
            set
            {
                this.bookMarkModel.BookMarkCollection = value;
            }
        }
        public ICommand BookMarkSelectionChanged
        {
            get
            {
                return bookMarkSelectionChanged;
            }
            set
            {
                bookMarkSelectionChanged = value;
            }
        }
        public ICommand CloseBookMarkControl
        {
            get
            {
                return closeBookMarkControl;
            }
            set
            {
                closeBookMarkControl = value;
            }
        }
        #endregion

        #region :: PUBLIC FUNCTIONS  ::

        public BookMarkViewModel(SHPenNoteController noteController, BookMarkData defaultBookmarkData)
        {
            // Starts at -1 so that no slot counts as selected until the view sets the index.
            this.BookMarkSelectedIndex = -1;
            Notify("BookMarkSelectedIndex");

            this.bookMarkModel = new BookMarkModel(noteController, defaultBookmarkData);

            // The command parameter has to be the BookMarkView, because the lambda reads its
            // ListView and hides it.
            this.bookMarkSelectionChanged = new DelegateCommand((parameter) => {
                //Get the BootMarkWindowObject that is transfered from the ListView 
                System.Windows.Controls.ListView senderObj = (parameter as BookMarkView).lstViewBookMark;

                //Handle the bookmark operation selectionchanged event only when the bookmark is selected atleast once
                if (-1 == senderObj.SelectedIndex)
                {
                    return;
                }

                //In bookmark operation mode, if the bookmark is selected, change the operation type to ExportBookMark 
                if (this.bookMarkModel.BookMarkCollection[this.BookMarkSelectedIndex].IsBookMarkInitialized)
                {
                    this.bookMarkOperationType = BookMarkOperationType.ExportBookMark;
                }

                //Call Operation Method
                PerformBookMarkOperation(noteController, this.BookMarkSelectedIndex);

                (parameter as BookMarkView).Visibility = System.Windows.Visibility.Hidden;

                this.BookMarkSelectedIndex = -1;
                Notify("BookMarkSelectedIndex");

                // Resets the mode after every selection, so an export choice never carries over to
                // the next opening of the view.
                if (BookMarkOperationType.None != this.bookMarkOperationType)
                {
                    this.bookMarkOperationType = BookMarkOperationType.None;
                }

            }, null);

            this.closeBookMarkControl = new DelegateCommand((parameter) => {
                // Closing during an export clears the chosen data, so callers read
                // ExportBookMarkData as null when nothing was picked.
                if (BookMarkOperationType.ExportBookMark == this.bookMarkOperationType)
                {
                    this.exportBookMarkData = null;
                }

                (parameter as BookMarkView).Visibility = System.Windows.Visibility.Hidden;

            }, null);

            this.InitializeBookMark(noteController);
        }

        /// <summary>
        /// Method to initialize the Bookmark for the file that was opened
        /// </summary>
        private void InitializeBookMark(SHPenNoteController noteController)
        {
            // Fills in the fixed slots from the bookmarks stored in the note; a bookmark whose
            // page is no longer in the note is skipped.
            noteController.GetBookmarkData().ToList().ForEach((BookmarkData bookMarkInfo) =>
            {
                PageId matchedPage = noteController.GetSortedPages(SortTypes.Ascending).ToList().Find((pageItem) =>
                {
                    // Compares the page IDs as strings, so both types only need matching ToString
                    // output.
                    return pageItem.Value.ToString().Equals(bookMarkInfo.PageID.ToString());
                });

 
                if (null != matchedPage)
                {
                    // Position is used as a zero-based slot index, but the preview call gets
                    // Position + 1; for example slot 0 asks for preview 1.
                    this.bookMarkModel.BookMarkCollection[bookMarkInfo.Position].UpdateBookMarkData(matchedPage, bookMarkInfo.PageScale, new Point(bookMarkInfo.PageX, bookMarkInfo.PageY), noteController.GetBookMarkPreview(matchedPage, bookMarkInfo.Position + 1));
                }
            });

        }

        /// <summary>
        /// Method to Initialize the bookmark operations when the bookmark window is opened
        /// </summary>
        public void InitializeBookMarkOperation(BookMarkData bookMarkData = null)
        {
            this.bookMarkModel.InitializeBookMarkOperation(bookMarkData);
        }


        #endregion

        #region :: PRIVATE FUNCTIONS  ::

        /// <summary>
        /// With no mode set, choosing a slot creates a bookmark there; in export mode it only
        /// records the slot's data. Other modes do nothing.
        /// </summary>
        private void PerformBookMarkOperation(SHPenNoteController noteController, int selectedIndex)
        {
            switch (this.BookMarkOperationtype)
            {
                //OPeration for creating the bookmark
                case BookMarkOperationType.None:

                    this.bookMarkModel.InsertBookmark(selectedIndex);
                    break;

                //Operation for the Selected Bookmark position
                case BookMarkOperationType.ExportBookMark:
                    this.exportBookMarkData = this.bookMarkModel.BookMarkCollection[selectedIndex];
                    break;
            }
        }

        public void DeleteBookMarkData(int bookMarkDataIndex)
        {
            this.bookMarkModel.DeleteBookMark(bookMarkDataIndex);
        }

        public void ResetBookMarkPosition(int bookMarkDataIndex)
        {
            // Sets the scale to -1 before the model reset runs, so the reset sees this slot's
            // scale as cleared.
            this.bookMarkModel.BookMarkCollection[bookMarkDataIndex].Scalefactor = -1;
            this.bookMarkModel.ResetBookMarkData(bookMarkDataIndex);
        }
        #endregion
    }
}
