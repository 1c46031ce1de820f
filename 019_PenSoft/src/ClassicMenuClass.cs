using System.ComponentModel;
using System.Windows.Media.Imaging;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// One button of the classic menu: the tool it stands for, the submenu control that carries
    /// the tool, and the icon and title the list shows.
    /// </summary>
    public class ClassicMenuClass : INotifyPropertyChanged
    {
        private BitmapImage image;
        private string text;

        public event PropertyChangedEventHandler PropertyChanged;

        public ClassicMenuClass(Squaremenu.SubSquareMenu classicsubmenu, ISMSubmenuControl classicSubmenuCtrl)
        {
            this.classicsubmenu = classicsubmenu;
            ClassicSubmenuCtrl = classicSubmenuCtrl;
            if (classicSubmenuCtrl != null)
            {
                classicmenuMode = classicSubmenuCtrl.SubmenuSquareMenuMode;
                image = classicSubmenuCtrl.IconImage;
                text = classicSubmenuCtrl.DisplayTitle;
            }
        }

        public Squaremenu.SubSquareMenu classicsubmenu { get; set; }

        public SquareMenuMode classicmenuMode { get; set; }

        public ISMSubmenuControl ClassicSubmenuCtrl { get; set; }

        /// <summary>
        /// Height of one menu button; submenus open at multiples of it.
        /// </summary>
        public double MenuButtonHeight { get; set; }

        public BitmapImage Image
        {
            get { return image; }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
