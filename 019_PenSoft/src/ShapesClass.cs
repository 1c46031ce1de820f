using System.ComponentModel;

namespace PenSoft
{
    /// <summary>
    /// Base of the items the shape submenu lists: a caption and an image, with change notice.
    /// </summary>
    public class ShapesClass : INotifyPropertyChanged
    {
        public string Text { get; set; }
        public string ImagePath { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Base of the items the shape property submenu (context menu) lists.
    /// </summary>
    public class ShapesClassProp : ShapesClass
    {
    }
}
