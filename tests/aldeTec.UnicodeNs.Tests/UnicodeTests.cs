/*
 * NameOf gives the constant name of a character defined in Unicode.Z and throws
 * KeyNotFoundException for any other character, such as 'a'.
 */
using System.Collections.Generic;
using aldeTec.UnicodeNs;
using Xunit;

namespace aldeTec.UnicodeNs.Tests
{
    public class UnicodeTests
    {
        [Fact]
        public void NameOfGivesTheNameOfADefinedCharacterAndThrowsForAnUnknownOne()
        {
            Assert.Equal("ZERO_WIDTH_SPACE", Unicode.NameOf(Unicode.Z.ZERO_WIDTH_SPACE));
            Assert.Throws<KeyNotFoundException>(() => Unicode.NameOf('a'));
        }
    }
}
