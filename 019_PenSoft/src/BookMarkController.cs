using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using PenSoft.BookMark.View;

namespace PenSoft
{
    /// <summary>
    /// The bookmarks of the open note: holds their view model (which reads the note's stored
    /// bookmarks), hands out the bookmark view, and keeps the slots in step when pages are
    /// deleted or resized.
    /// </summary>
    public class BookMarkController
    {
        private BookMarkViewModel bookMarkViewModel;

        public BookMarkController(SHPenNoteController noteController, BookMarkData defaultBookMarkData)
        {
            this.bookMarkViewModel = new BookMarkViewModel(noteController, defaultBookMarkData);
        }

        /// <summary>
        /// A bookmark view over the note's slots; the given data (the current page, its zoom and
        /// display point) is what a chosen empty slot stores.
        /// </summary>
        public BookMarkView LaunchBookMark(BookMarkData currentBookMarkData)
        {
            this.bookMarkViewModel.InitializeBookMarkOperation(currentBookMarkData);

            BookMarkView bookMarkView = new BookMarkView();
            bookMarkView.DataContext = this.bookMarkViewModel;
            bookMarkView.lstViewBookMark.ItemsSource = this.bookMarkViewModel.BookMarkCollection;
            bookMarkView.lstViewBookMark.SetBinding(Selector.SelectedIndexProperty, new Binding("BookMarkSelectedIndex") { Mode = BindingMode.TwoWay });
            bookMarkView.lstViewBookMark.SelectionChanged += (sender, e) =>
            {
                this.bookMarkViewModel.BookMarkSelectionChanged.Execute(bookMarkView);
            };
            return bookMarkView;
        }

        public BookMarkOperationType GetBookMarkType()
        {
            return this.bookMarkViewModel.BookMarkOperationtype;
        }

        /// <summary>
        /// The slot chosen in the given view to go to, or null when none was chosen.
        /// </summary>
        public BookMarkData GetBookMarkData(BookMarkView bookMarkView)
        {
            BookMarkViewModel viewModel = bookMarkView.DataContext as BookMarkViewModel;
            return viewModel == null ? null : viewModel.ExportBookMarkData;
        }

        /// <summary>
        /// Clears every slot that points at the page.
        /// </summary>
        public void DeleteBookMark(PageId pageId)
        {
            for (int index = 0; index < this.bookMarkViewModel.BookMarkCollection.Count; index++)
            {
                if (pageId.Equals(this.bookMarkViewModel.BookMarkCollection[index].BookMarkPageID))
                {
                    this.bookMarkViewModel.DeleteBookMarkData(index);
                }
            }
        }

        /// <summary>
        /// After the page's size changed, its slots drop their zoom and display point (scale -1)
        /// so that going to them keeps the page as it is.
        /// </summary>
        public void ResetBookMarkSize(PageId pageId)
        {
            for (int index = 0; index < this.bookMarkViewModel.BookMarkCollection.Count; index++)
            {
                if (pageId.Equals(this.bookMarkViewModel.BookMarkCollection[index].BookMarkPageID))
                {
                    this.bookMarkViewModel.ResetBookMarkPosition(index);
                }
            }
        }
    }
}
