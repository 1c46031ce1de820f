using System.Windows.Media;

namespace PenSoft
{
    /// <summary>
    /// One board in the board list: its thumbnail, its id, whether it is the overlay board and
    /// whether the entry is the "new board" button.
    /// </summary>
    public class BoardListThumbnail
    {
        public ImageSource ImageSource { get; set; }
        public bool Isoverlay { get; set; }
        public int BoardId { get; set; }
        public bool IsNewBoard { get; set; }
    }
}
