using SquareMenu;
using Xunit;

namespace SquareMenu.Tests
{
    public class GlobalTests
    {
        [Fact]
        public void IsDoubleValuesSame_IgnoresRoundingButNotRealDifferences()
        {
            // 0.1 + 0.2 is 0.30000000000000004 in binary floating point.
            Assert.True(Global.IsDoubleValuesSame(0.1 + 0.2, 0.3));
            // A drag of a tenth of a pixel is a real movement.
            Assert.False(Global.IsDoubleValuesSame(0.1, 0));
        }
    }
}
