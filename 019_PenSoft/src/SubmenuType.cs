/*
 * Holds one submenu entry's image, submenu kind and gray-out visibility for WPF binding, and
 * raises a change notification only when the gray-out visibility changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PenSoft
{
    public class SubmenuType : INotifyPropertyChanged
    {
        private Visibility isGrayout;
        
        public BitmapImage ImageSource { get; set; }
        public Squaremenu.SubSquareMenu SubsquaremenuType { get; set; }
        public Visibility IsGrayoutDisp
        { 
            get
            {
                return isGrayout;
            } 
            set
            {
                // Setting the same value twice raises the event once, because the unchanged case
                // returns before the field is written.
                if (object.Equals(isGrayout, value))
                {
                    return;
                }
                isGrayout = value;
                this.OnPropertyChanged("IsGrayoutDisp");
            }
        }

        public SubmenuType(BitmapImage image,Squaremenu.SubSquareMenu type, Visibility isGrayoutDisp = Visibility.Hidden)
        {
            this.ImageSource = image;
            this.SubsquaremenuType = type;
            // The event is never raised here, since no handler can be attached yet.
            this.IsGrayoutDisp = isGrayoutDisp;
        }

        /// <summary>
        /// The gray-out value stays at the enum default, Visible, unlike the other constructor's
        /// Hidden.
        /// </summary>
        public SubmenuType()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                // Notifications for any other property name are dropped.
                if (propertyName == nameof(SubmenuType.IsGrayoutDisp))
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

    }
}
