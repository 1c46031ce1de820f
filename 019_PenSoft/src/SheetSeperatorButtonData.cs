/*
 * A BasenoteData list item marked as a button through IsButton, carrying a Tag string that raises
 * OnPropertyChanged only when the new text differs.
 */
namespace PenSoft
{
    public class SheetSeperatorButtonData : BasenoteData
    {
        private string tag = "";

        public string Tag
        {
            get { return tag; }
            set
            {
                if (tag != value)
                {
                    tag = value;
                    OnPropertyChanged("Tag");
                }
            }
        }

        public SheetSeperatorButtonData()
        {
            IsButton = true;
        }
    }
}
