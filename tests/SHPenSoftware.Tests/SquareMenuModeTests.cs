using SquareMenu;
using Xunit;

namespace SHPenSoftware.Tests
{
    /// <summary>
    /// The canvas handlers (WPF, not run here) read some tool modes under other names than the
    /// menus set them; each read name must be the mode the menus set.
    /// </summary>
    public class SquareMenuModeTests
    {
        [Fact]
        public void ModesReadByTheHandlersAreTheModesTheMenusSet()
        {
            Assert.Equal(SquareMenuMode.RectSelect, SquareMenuMode.SelectionShape);
            Assert.Equal(SquareMenuMode.RectSelect, SquareMenuMode.ObjectScaling);
            Assert.Equal(SquareMenuMode.ShapeMode, SquareMenuMode.ObjectCreation);
            Assert.Equal(SquareMenuMode.StickyNoteMode, SquareMenuMode.CreateStickyNote);
            Assert.Equal(SquareMenuMode.TextMode, SquareMenuMode.FontControl);
            Assert.Equal(SquareMenuMode.AreaZoomMode, SquareMenuMode.selectarea);
        }
    }
}
