/*
 * Checks that Util.FormatKeyForUI dashes only twelve-character keys.
 */
using Xunit;

namespace NDT.Tests
{
    public class UtilTests
    {
        [Fact]
        public void FormatKeyForUI_DashesTwelveCharacterKeyInGroupsOfThree()
        {
            Assert.Equal("ABC-DEF-GHI-JKL", Util.FormatKeyForUI("ABCDEFGHIJKL"));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("ABC-DEF-GHI-JKL")]
        public void FormatKeyForUI_OtherLengthsGiveNull(string key)
        {
            // Null and an already dashed fifteen-character key both give null.
            Assert.Null(Util.FormatKeyForUI(key));
        }
    }
}
