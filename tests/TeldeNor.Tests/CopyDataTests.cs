using System;
using System.Runtime.InteropServices;
using Xunit;

namespace TeldeNor.Tests
{
    public class CopyDataTests
    {
        [Fact]
        public void CopyDataMatchesTheReceiversLayout()
        {
            // The pen program reads a pointer-sized dwData, then cbData, then lpData.
            Assert.Equal(IntPtr.Size, Marshal.OffsetOf(typeof(User32.COPYDATASTRUCT), "cbData").ToInt32());
        }
    }
}
