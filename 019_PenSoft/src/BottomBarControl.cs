using System.Windows.Controls;
using System.Windows.Media;

namespace PenSoft
{
    /// <summary>
    /// The band along the bottom of the wide board behind the note manager; it stands over the
    /// whole board width so pen input there is caught (WideboardWindow.CommonControls_StylusDown)
    /// instead of drawing.
    /// </summary>
    public class BottomBarControl : Border
    {
        public BottomBarControl(double width)
        {
            Width = width;
            Background = new SolidColorBrush(Color.FromRgb(0xF0, 0xF0, 0xF0));
        }
    }
}
