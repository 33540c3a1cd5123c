/*
 * Checks the two CRC-32 helpers against the standard check value for "123456789", the table
 * setup's handling of column visibility and order, and the CSV join.
 */
using System.Collections.Generic;
using System.Text;
using Valrolin.mylife.Core.Common.Tables;
using Valrolin.mylife.Core.Common.Tools;
using Xunit;

namespace Valrolin.mylife.Core.Common.Tests
{
    public class cToolsAndTablesTests
    {
        [Fact]
        public void CRC32_GivesZipValue_AndTreatsArraysAsOneSequence()
        {
            Assert.Equal(0xCBF43926u, cCRC.CRC32(Encoding.ASCII.GetBytes("123456789")));
            // Several arrays count as one stream, and the array made from null adds no bytes.
            Assert.Equal(0xCBF43926u, cCRC.CRC32(Encoding.ASCII.GetBytes("1234"), cCRC.ToByteArray(null), cCRC.ToByteArray("56789")));
        }

        [Fact]
        public void PumpChecksum_IsCRC32Mpeg2()
        {
            Assert.Equal(0x0376E6E7u, cCRC32_YspopumpImport.ComputeChecksum(Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void TableSetup_UpdatesVisibilityAndPlacesShownColumnLast()
        {
            var loSetup = new cTableSetup(eTable.ePatienTable, new List<sColumnSetting>
            {
                new sColumnSetting { TableName = "ePatienTable", ColumnID = "A", Visible = true, DisplayIndex = 0 },
                new sColumnSetting { TableName = "ePatienTable", ColumnID = "B", Visible = true, DisplayIndex = 3 },
                new sColumnSetting { TableName = "ePatienTable", ColumnID = "C", Visible = false, DisplayIndex = 1 }
            });

            // C, hidden so far, becomes visible and goes one place after the highest display
            // index, 3, giving 4.
            loSetup.UpdateVisibilityToLast("C", true);
            loSetup.UpdateVisibility("A", false);
            // D is not in the list yet, so it is added, which brings the count to 4.
            loSetup.UpdateVisibility("D", true);

            Assert.True(loSetup.IsVisible("C", false));
            Assert.Equal(4, loSetup.DisplayIndexFor("C", 0));
            Assert.False(loSetup.IsVisible("A", true));
            // An unknown column answers with the given default.
            Assert.True(loSetup.IsVisible("E", true));
            Assert.Equal(4, loSetup.ColumnSettings.Count);
            Assert.Equal("ePatienTable", loSetup.ColumnSettings[3].TableName);
        }

        [Fact]
        public void ToCSV_JoinsItemsBetweenPrefixAndSuffix()
        {
            // Each item is wrapped in the prefix and suffix, and the items are joined by the
            // separator.
            Assert.Equal("'a', 'b'", cMisc.ToCSV(new[] { "a", "b" }, ", ", "'", "'"));
        }
    }
}
