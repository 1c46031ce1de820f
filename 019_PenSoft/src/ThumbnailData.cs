/*
 * Bindable data behind one page thumbnail: its page number text, bitmap, overlay flag and active
 * flag. Every setter raises OnPropertyChanged only when its value changes. IsActivepage also
 * drives PageColor, which is red for the active page and black otherwise.
 */
using Sharp.RenbeTix.SHPenData;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;


namespace PenSoft
{
    public class ThumbnailData : BasenoteData
    {
        string _pageNumber;
        PageId _pageid;
        BitmapSource _imageSource;
        /// <summary>
        /// Starts black, matching the inactive state that IsActivepage maps to black.
        /// </summary>
        private Brush _pageColor = Brushes.Black;
        private bool isOverlayBoard;
        private bool isActivepage;

        public Brush PageColor
        {
            get { return _pageColor; }
            set
            {
                if (_pageColor != value)
                {
                    _pageColor = value;
                    OnPropertyChanged("PageColor");
                }
            }
        }

        public string PageNumber
        {
            get { return _pageNumber; }
            set
            {
                if (_pageNumber != value)
                {
                    _pageNumber = value;
                    OnPropertyChanged("PageNumber");
                }
            }
        }        

        public BitmapSource ImageSource
        {
            get { return _imageSource; }
            set
            {
                // Compared by reference, so assigning a different BitmapSource object with the
                // same pixels still raises a notification.
                if (_imageSource != value)
                {
                    _imageSource = value;
                    OnPropertyChanged("ImageSource");
                }
            }
        }

        public bool IsOverlayBoard
        {
            get { return isOverlayBoard; }
            set
            {
                if (value != isOverlayBoard)
                {
                    isOverlayBoard = value;
                    OnPropertyChanged("IsOverlayBoard");
                }
            }
        }

        public bool IsActivepage
        {
            get { return isActivepage; }
            set
            {
                if (value != isActivepage)
                {
                    isActivepage = value;
                    OnPropertyChanged("IsActivepage");
                }
                // Runs on every set, even when the flag is unchanged; PageColor's own equality
                // check decides whether a notification follows.
                PageColor = value ? Brushes.Red : Brushes.Black;
            }
        }

        /// <summary>
        /// PageNumber and ImageSource go through their setters, but the overlay flag is written to
        /// the field directly, so construction raises no IsOverlayBoard notification. IsActivepage
        /// starts false, with PageColor black.
        /// </summary>
        public ThumbnailData(string pageNumber, BitmapSource image, bool isoverlay)
        {
            PageNumber = pageNumber;
            ImageSource = image;
            isOverlayBoard = isoverlay;
        }
    }    
}
