/*
 * Holds a sheet's text and image path for data binding, and raises PropertyChanged only when Text
 * changes to a different value; setting ImagePath notifies no one.
 */
using System;
using System.ComponentModel;

namespace PenSoft
{
    // 公開クラス
    public class SheetPropertyClassBase : INotifyPropertyChanged
    {
        private String text;        // シート内容
        public String Text
        {
            get { return (this.text); }
            set 
            {
                // Assigning an equal string skips the event, so repeated sets do not trigger view
                // refreshes.
                if (value != this.text )
                {
                    this.text = value;
                    OnPropertyChanged ("Text");
                }
            }
        }
        public String ImagePath
        {
            get;
            set;
        }

        public SheetPropertyClassBase(String text, String Image)
        {
            // Goes through the property, but no handler can be attached yet during construction.
            this.Text = text;
            this.ImagePath = Image;
        }
        public SheetPropertyClassBase()
        {
        }
        #region "NotifyProperty"
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged (String propertyName)
        {
            // The event is null when nobody has subscribed, so raising it unchecked would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs (propertyName ));
            }
        }
        #endregion
    }
}
