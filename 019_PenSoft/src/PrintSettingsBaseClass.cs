using System;

namespace PenSoft
{
    /// <summary>
    /// One choice of the print style list (single sided, horizontal or vertical duplex): its
    /// caption and image from SheetPropertyClassBase, the image shown while chosen, the value it
    /// stands for and whether it is the chosen one.
    /// </summary>
    public class PrintSettingsBaseClass : SheetPropertyClassBase
    {
        private bool isChecked;

        public String SelectedImagePath
        {
            get;
            set;
        }

        public String TagValue
        {
            get;
            set;
        }

        public bool IsChecked
        {
            get { return this.isChecked; }
            set
            {
                if (value != this.isChecked)
                {
                    this.isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }
    }
}
