/*
 * Checks how TagsTable turns reads into rows: one row per tag, a read count, per-antenna counts
 * and an ANTSTRING summary, "/" for fields not given, and the InventoryTags (rows), AllTags
 * (reads) and MaxAntNum counters, plus Clone and Clear.
 */
using System.Data;
using Xunit;

namespace CysaRel.Tests
{
    public class TagsTableTests
    {
        /// <summary>
        /// Builds a tag whose EPC is E2 followed by the given byte, read on the given antenna.
        /// </summary>
        private static TagInfo Tag(string pc, byte epc, int antenna)
        {
            TagInfo tag = new TagInfo();
            tag.SetPCString(pc);
            tag.SetEPCBytes(new byte[] { 0xE2, epc }, 0, 2);
            tag.Antenna = antenna;
            return tag;
        }

        [Fact]
        public void CountsReadsPerTagAndAntenna()
        {
            TagsTable table = new TagsTable();
            // True means a new row; the second read of the same PC and EPC on antenna 2 returns
            // false and adds to that row.
            Assert.True(table.TagsTableInsert(Tag("3000", 0x01, 1)));
            Assert.False(table.TagsTableInsert(Tag("3000", 0x01, 2)));
            Assert.Equal(2, table.AllTags);
            // The string overloads take PC, EPC, then optionally CRC and Data, then antenna and
            // RSSI.
            Assert.True(table.TagsTableInsert("3000", "E202", "2", "-60"));
            Assert.True(table.TagsTableInsert("3000", "E203", "ABCD", "1", "-61"));
            Assert.True(table.TagsTableInsert("3000", "E204", "ABCD", "0011", "2", "-62"));

            Assert.Equal(4, table.InventoryTags);
            Assert.Equal(2, table.MaxAntNum);
            DataRowCollection rows = table.Table.Rows;
            Assert.Equal("E201", rows[0]["EPC"]);
            Assert.Equal("2", rows[0]["COUNT"]);
            // Holds counts for antennas 1 up to MaxAntNum, each right-aligned to four places and
            // joined by " / ".
            Assert.Equal("   1 /    1", rows[0]["ANTSTRING"]);
            // LENGTH is the EPC size in bytes: E202 is 2.
            Assert.Equal("2", rows[1]["LENGTH"]);
            Assert.Equal("/", rows[1]["CRC"]);
            Assert.Equal("-60", rows[1]["RSSI"]);
            Assert.Equal("   0 /    1", rows[1]["ANTSTRING"]);
            Assert.Equal("ABCD", rows[2]["CRC"]);
            Assert.Equal("/", rows[2]["DATA"]);
            Assert.Equal("0011", rows[3]["DATA"]);

            Assert.Equal(4, ((TagsTable)table.Clone()).InventoryTags);
            table.Clear();
            Assert.Equal(0, table.InventoryTags);
            Assert.Equal(0, table.AllTags);
        }

        [Fact]
        public void TagReadMergesOnEpcAndPcStringReadOnEpc()
        {
            TagsTable table = new TagsTable();
            table.TagsTableInsert(Tag("3000", 0x01, 1));
            // Same EPC, new PC: a TagInfo read adds a row, while the string reads below merge on
            // EPC alone and keep the latest RSSI.
            Assert.True(table.TagsTableInsert(Tag("3400", 0x01, 1)));
            table.TagsTableInsert("3000", "E301", "1", "-50");
            Assert.False(table.TagsTableInsert("3400", "E301", "1", "-51"));
            Assert.Equal(3, table.InventoryTags);
            Assert.Equal("1", table.Table.Rows[1]["COUNT"]);
            Assert.Equal("2", table.Table.Rows[2]["COUNT"]);
            Assert.Equal("-51", table.Table.Rows[2]["RSSI"]);
        }

        [Fact]
        public void AntStringListsUpToHighestAntenna()
        {
            TagsTable table = new TagsTable();
            table.TagsTableInsert("3000", "E201", "0", "-50");
            // With only antenna 0 seen, ANTSTRING is the bare count; once antenna 3 appears it
            // lists ANT1 to ANT3, and the antenna 0 read is in none of them.
            Assert.Equal("1", table.Table.Rows[0]["ANTSTRING"]);
            table.TagsTableInsert("3000", "E201", "3", "-50");
            Assert.Equal("   0 /    0 /    1", table.Table.Rows[0]["ANTSTRING"]);
        }

        [Fact]
        public void EpcHoldingQuoteIsFound()
        {
            TagsTable table = new TagsTable();
            table.TagsTableInsert("3000", "AB'CD", "1", "-50");
            // An EPC with a single quote is still matched on the second insert.
            Assert.False(table.TagsTableInsert("3000", "AB'CD", "1", "-50"));
            Assert.Equal(1, table.InventoryTags);
            Assert.Equal("2", table.Table.Rows[0]["COUNT"]);
        }

        [Fact]
        public void AntennaAbove16CountsUnderAnt16()
        {
            TagsTable table = new TagsTable();
            // Antennas above 16 are counted in ANT16, and MaxAntNum stops at 16.
            table.TagsTableInsert("3000", "EE01", "20", "-50");
            table.TagsTableInsert("3000", "EE01", "20", "-50");
            table.TagsTableInsert(Tag("3000", 0x01, 17));
            Assert.Equal(2, table.InventoryTags);
            Assert.Equal(16, table.MaxAntNum);
            Assert.Equal("2", table.Table.Rows[0]["COUNT"]);
            Assert.Equal("2", table.Table.Rows[0]["ANT16"]);
            Assert.Equal("1", table.Table.Rows[1]["ANT16"]);
        }
    }
}
