/*
 * Checks version comparison and the per-model firmware thresholds that decide whether a lamp has
 * the secure web interface.
 */
using System;
using GalteNo.Utils;
using Xunit;

namespace GalteNo.Tests
{
    public class FirmwareCheckTests
    {
        /// <summary>
        /// B passes when it is equal to or newer than A: 2.8.0 and 2.7.1 pass against 2.7.1, while
        /// 2.7.0 fails.
        /// </summary>
        [Theory]
        [InlineData("2.7.1", "2.8.0", true)]
        [InlineData("2.7.1", "2.7.1", true)]
        [InlineData("2.7.1", "2.7.0", false)]
        public void VersionBMatchesAOrNewer(string a_VersionA, string a_VersionB, bool a_Expected)
        {
            Assert.Equal(a_Expected, VersionUtils.VersionBMatchesAOrNewer(ref a_VersionA, ref a_VersionB));
        }

        /// <summary>
        /// The method takes both versions by ref, so they are held in locals; a two-part version or
        /// a non-numeric part throws ArgumentException instead of returning false.
        /// </summary>
        [Fact]
        public void VersionsOfOtherLengthsOrFormatsThrow()
        {
            string l_Min = "2.7.1";
            string l_Short = "2.7";
            string l_Bad = "2.7.x";
            Assert.Throws<ArgumentException>(() => VersionUtils.VersionBMatchesAOrNewer(ref l_Min, ref l_Short));
            Assert.Throws<ArgumentException>(() => VersionUtils.VersionBMatchesAOrNewer(ref l_Min, ref l_Bad));
        }

        /// <summary>
        /// Each model has its own threshold, and each pair of rows sits just on and just below it;
        /// for example, hy12 passes at 3.6.9 and fails at 3.6.8.
        /// </summary>
        [Theory]
        [InlineData("vario12", "2.7.1", true)]
        [InlineData("vario12", "2.7.0", false)]
        [InlineData("vario16", "6.2.0", true)]
        [InlineData("vario16", "6.1.9", false)]
        [InlineData("hy12", "3.6.9", true)]
        [InlineData("hy12", "3.6.8", false)]
        [InlineData("hy16", "7.2.0", true)]
        [InlineData("hy16", "7.1.9", false)]
        public void SecureWebInterfaceFollowsModelThresholds(string a_Model, string a_Firmware, bool a_Expected)
        {
            Assert.Equal(a_Expected, VarioIPSecureWebCheck.HasSecureWebInterface(a_Model, a_Firmware));
        }
    }
}
