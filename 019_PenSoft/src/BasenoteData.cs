using System.ComponentModel;

namespace PenSoft
{
    /// <summary>
    /// Common binding data of the sheet list entries (page thumbnails and the separator buttons
    /// between them), raising change notifications so the list view updates.
    /// </summary>
    public class BasenoteData : INotifyPropertyChanged
    {
        private bool isButton;
        private bool isFullScreen;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True for a separator button, false for a page.
        /// </summary>
        public bool IsButton
        {
            get { return isButton; }
            set
            {
                if (isButton != value)
                {
                    isButton = value;
                    OnPropertyChanged("IsButton");
                }
            }
        }

        /// <summary>
        /// True while the sheet list covers the board.
        /// </summary>
        public bool IsFullScreen
        {
            get { return isFullScreen; }
            set
            {
                if (isFullScreen != value)
                {
                    isFullScreen = value;
                    OnPropertyChanged("IsFullScreen");
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
