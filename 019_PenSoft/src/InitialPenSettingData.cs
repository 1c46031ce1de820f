/*
 * Holds the pen ID, tab name and icon images for one pen settings entry, and tells bound UI when
 * an icon changes. The three pen icons and the eraser icon share one lock and raise
 * PropertyChanged only when their value changes. SapphirePenImage is a plain auto-property and
 * raises nothing when assigned. The constructor sets the icons through those setters and handles
 * the "2 mm" and "4 mm" tabs in a special way.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media.Animation;

namespace PenSoft
{
    //Initial Pen settings
    public class InitialPenSettingData: INotifyPropertyChanged
    {    
        public int PenId { get; set; }
        /// <summary>
        /// Stays null when the constructor receives "2 mm" or "4 mm".
        /// </summary>
        public string TabName { get; set; }  

        /// <summary>
        /// One lock is shared by all four notifying icon properties, so reading any of them waits
        /// while any other is being written. Change events are raised while the lock is held.
        /// </summary>
        object  locker = new object();

        BitmapImage pen1; // Variable to hold your pen1IconImage
        public BitmapImage Pen1IconImage
        {  
            get { 
                lock (locker) 
                    { return pen1; }
            }
            set { 
                lock (locker) 
                { 
                    // Assigning a value equal to the current one, including null over null, stores
                    // nothing and raises no event.
                    if (Object.Equals(pen1, value)) return;
                    pen1 = value;                  
                    OnPropertyChanged("Pen1IconImage");
                }
            }
        }

        BitmapImage pen2; // Variable to hold your pen2IconImage
        public BitmapImage Pen2IconImage
        {  
            get {
                lock (locker)
                {
                    return pen2;
                }
            }
            set
            {
                lock (locker)
                {
                    if (Object.Equals(pen2, value)) return;
                    pen2 = value;
                    OnPropertyChanged("Pen2IconImage");
                }
            }
        }

        BitmapImage pen3; // Variable to hold your pen3IconImage
        public BitmapImage Pen3IconImage
        {  
            get { 
                lock (locker) 
                    { return pen3; }
            }
            set { 
                lock (locker) 
                { 
                    if (Object.Equals(pen3, value)) return;
                    pen3 = value;                   
                    OnPropertyChanged("Pen3IconImage");
                }
            }
        }

        /// <summary>
        /// Setting this after construction raises no PropertyChanged, so bindings are not told of
        /// the new image.
        /// </summary>
        public BitmapImage SapphirePenImage
        { get; set; }

        BitmapImage eraser; // Variable to hold your eraserIconImage
         public BitmapImage EraserIconImage
         {  
             get { 
                 lock (locker) 
                     { return eraser; }
             }
             set { 
                 lock (locker) 
                 { 
                     if (Object.Equals(eraser, value)) return;
                     eraser = value;                    
                     OnPropertyChanged("EraserIconImage");
                 }
             }
         }

        public event PropertyChangedEventHandler PropertyChanged; // event to notify UIElements that an icon image has changed.
        protected virtual void OnPropertyChanged(string propertyName) 
        {
            // Names outside these five are dropped without notice. A new notifying property must
            // be added here or its changes never reach the UI.
            if (PropertyChanged != null)
                if ((propertyName == "Pen1IconImage") || (propertyName == "Pen2IconImage") ||
                   (propertyName == "Pen3IconImage") || (propertyName == "EraserIconImage") || (propertyName == "SapphirePenImage"))
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
        }


        public InitialPenSettingData(int penId, string tabname, BitmapImage pen1Image, BitmapImage pen2Image, BitmapImage pen3Image,  
                BitmapImage eraserImage, BitmapImage sapphirePenImage)
        {
            this.PenId = penId;
            // A null tabname throws here. For "2 mm" or "4 mm", TabName keeps its default null,
            // while "1 mm" would be stored as given.
            if ((tabname.Equals("2 mm") == false) && (tabname.Equals("4 mm") == false))
                this.TabName = tabname;
            Pen1IconImage = pen1Image;
            Pen2IconImage = pen2Image;
            Pen3IconImage = pen3Image;
            EraserIconImage = eraserImage;
            // For the two tip-size tabs, the passed sapphirePenImage is replaced by a pen-tip icon
            // from the application's resources. Other tabs keep the argument.
            if (tabname.Equals("2 mm"))
            {
                sapphirePenImage = new BitmapImage(new Uri("/SHPenSoftware;component/UserControls/Resources/Icons/PenTip_2mm_Settings.png", 
                    UriKind.RelativeOrAbsolute)); 
            }
            else if (tabname.Equals("4 mm"))
            {
                sapphirePenImage = new BitmapImage(new Uri("/SHPenSoftware;component/UserControls/Resources/Icons/PenTip_4mm_Settings.png", 
                    UriKind.RelativeOrAbsolute));
            }
            SapphirePenImage = sapphirePenImage;
            // Raised by hand because the auto-property setter does not notify.
            OnPropertyChanged("SapphirePenImage");
        }    
    } 
}
