using Valrolin.mylife.WebService.Data.Helper;
using Xunit;
using static Valrolin.mylife.WebService.Data.Helper.cCompatibleDeviceHelper;

namespace Valrolin.mylife.WebService.Data.Tests
{
    public class cCompatibleDeviceHelperTests
    {
        private static cSemanticOsVersion V(string ptVersion) => cSemanticOsVersion.ParseVersionStringToSemanticalVersionObject(ptVersion);

        /// <summary>
        /// "a-b" is closed, "a-" unlimited, "a" a single version, "*" all versions.
        /// </summary>
        private static cSemanticOsVersionIntervall I(string ptInterval)
        {
            if (ptInterval == "*")
            {
                return new cSemanticOsVersionIntervall { AllVersions = true };
            }
            // "12.0-" splits into "12.0" and an empty part, which marks the upper end as
            // unlimited; "12.0" yields one part, so ToVersion stays null without being unlimited
            // and the interval is that single version.
            string[] laParts = ptInterval.Split('-');
            return new cSemanticOsVersionIntervall
            {
                FromVersion = V(laParts[0]),
                ToVersion = laParts.Length > 1 && laParts[1] != "" ? V(laParts[1]) : null,
                ToVersionIsUnlimited = laParts.Length > 1 && laParts[1] == ""
            };
        }

        [Fact]
        public void VersionStringsParseIntoMainSubAndSub2()
        {
            var loVersion = V("14.2.1");
            Assert.Equal((14, 2, (int?)1), (loVersion.Main, loVersion.Sub, loVersion.Sub2));
            // A missing third component parses as 0, and an empty string yields null.
            Assert.Equal(0, V("14.2").Sub2);
            Assert.Null(V(""));
        }

        [Theory]
        [InlineData("9.3", "10.0", -1)]
        [InlineData("10.1", "10.0.5", 1)]
        [InlineData("10.0.2", "10.0.10", -1)]
        [InlineData("10.0", "10.0.0", 0)]
        public void VersionsOrderByMainThenSubThenSub2(string ptLeft, string ptRight, int piExpected)
        {
            // Components compare as numbers, so "10.0.2" against "10.0.10" gives -1 (2 < 10), and
            // "10.0" equals "10.0.0" because the missing Sub2 is 0.
            Assert.Equal(piExpected, V(ptLeft).CompareTo(V(ptRight)));
        }

        [Theory]
        [InlineData("10.0-12.0", "12.0-13.0", true)]
        [InlineData("10.0-11.0", "12.0-13.0", false)]
        [InlineData("12.0-13.0", "10.0-11.0", false)]
        [InlineData("12.0-", "10.0-11.0", false)]
        [InlineData("12.0-", "10.0-12.0", true)]
        [InlineData("12.0-", "13.0", true)]
        [InlineData("12.0-", "11.0", false)]
        [InlineData("12.0", "12.0", true)]
        [InlineData("12.0", "12.1", false)]
        [InlineData("12.5", "12.0-13.0", true)]
        [InlineData("*", "1.0", true)]
        public void IntervalsIntersectWhenTheyShareAVersion(string ptFirst, string ptSecond, bool pbExpected)
        {
            // Checked in both directions, so intersection must be symmetric; a shared endpoint
            // counts, as "12.0-" with "10.0-12.0" shares 12.0 and gives true.
            Assert.Equal(pbExpected, I(ptFirst).HasIntersection(I(ptSecond)));
            Assert.Equal(pbExpected, I(ptSecond).HasIntersection(I(ptFirst)));
        }
    }
}
