using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.SHPenData;

namespace PenSoft
{
    /// <summary>
    /// One bookmark slot of the bookmark view: the page it points at, the zoom (-1 for none) and
    /// display point to restore, its preview, and the images and modify button the slot shows.
    /// A slot without a page is empty.
    /// </summary>
    public class BookMarkData : BaseEntity
    {
        private PageId bookMarkPageID;
        private double scalefactor;
        private Point position;
        private BitmapSource bookMarkImage;
        private BitmapSource bookMarkSelectionImage;
        private Visibility modifyBookmarkVisibility;

        public BookMarkData(PageId pageId, double scalefactor, Point position, BitmapSource bookMarkImage)
        {
            this.bookMarkPageID = pageId;
            this.scalefactor = scalefactor;
            this.position = position;
            this.bookMarkImage = bookMarkImage;
        }

        public BookMarkData(BookMarkData source)
            : this(source.BookMarkPageID, source.Scalefactor, source.Position, source.BookMarkImage)
        {
            this.bookMarkSelectionImage = source.BookMarkSelectionImage;
            this.modifyBookmarkVisibility = source.ModifyBookmarkVisibility;
        }

        /// <summary>
        /// A slot of the list at the given index, copied from the default slot; its modify
        /// command hands the index to the given operation.
        /// </summary>
        public BookMarkData(int index, BookMarkData source, Action<int> modifyOperation)
            : this(source)
        {
            this.ModifyBookMark = new DelegateCommand((parameter) => modifyOperation(index));
        }

        public PageId BookMarkPageID
        {
            get { return bookMarkPageID; }
        }

        public double Scalefactor
        {
            get { return scalefactor; }
            set
            {
                scalefactor = value;
                Notify("Scalefactor");
            }
        }

        public Point Position
        {
            get { return position; }
        }

        public BitmapSource BookMarkImage
        {
            get { return bookMarkImage; }
            set
            {
                bookMarkImage = value;
                Notify("BookMarkImage");
            }
        }

        public BitmapSource BookMarkSelectionImage
        {
            get { return bookMarkSelectionImage; }
            set
            {
                bookMarkSelectionImage = value;
                Notify("BookMarkSelectionImage");
            }
        }

        public Visibility ModifyBookmarkVisibility
        {
            get { return modifyBookmarkVisibility; }
            set
            {
                modifyBookmarkVisibility = value;
                Notify("ModifyBookmarkVisibility");
            }
        }

        public ICommand ModifyBookMark
        {
            get;
            private set;
        }

        public bool IsBookMarkInitialized
        {
            get { return bookMarkPageID != null; }
        }

        /// <summary>
        /// Points the slot at a page; a slot holding a page offers its modify button.
        /// </summary>
        public void UpdateBookMarkData(PageId pageId, double scalefactor, Point position, BitmapSource bookMarkImage)
        {
            this.bookMarkPageID = pageId;
            this.position = position;
            Scalefactor = scalefactor;
            BookMarkImage = bookMarkImage;
            ModifyBookmarkVisibility = Visibility.Visible;
            Notify("BookMarkPageID");
            Notify("Position");
        }
    }
}
