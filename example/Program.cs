/*
 * Demonstrates the path from frame bytes to table rows: a command frame is built and printed as
 * hex, a reply frame is parsed into its fields, its payload fills a TagInfo, and reads are added
 * to a TagsTable whose rows and counters are printed.
 */
using System;
using System.Data;

namespace CysaRel.Example
{
    public static class Program
    {
        public static void Main()
        {
            // Gives 7C FF FF 21 00 01 01 63, the same frame the packet tests check.
            byte[] command = new ProtocolPacket(0x21, 0x00, new byte[] { 0x01 }).ToArray();
            Console.WriteLine("command:  " + TagInfo.ByteArrayToHexString(command));

            // A reply with PC 3000 and EPC E2000001.
            byte[] reply = { 0x7C, 0xFF, 0xFF, 0x22, 0x01, 0x06, 0x30, 0x00, 0xE2, 0x00, 0x00, 0x01, 0x4A };
            ProtocolPacket packet = new ProtocolEventArgs(reply).Protocol;
            Console.WriteLine("reply:    address {0} code {1:X2} type {2:X2} length {3} payload {4} checksum {5:X2}",
                TagInfo.ByteArrayToHexString(packet.Address), packet.Code, packet.Type, packet.Length,
                TagInfo.ByteArrayToHexString(packet.Payload, 0, packet.Length), packet.Checksum);

            TagInfo tag = new TagInfo();
            tag.SetPCData(packet.Payload, 0, 2);
            // The EPC is the payload after the two PC bytes: 6 - 2 = 4 bytes.
            tag.SetEPCBytes(packet.Payload, 2, packet.Length - 2);
            Console.WriteLine("tag:      PC {0} EPC {1}", tag.PCString, tag.EPCString);

            TagsTable table = new TagsTable();
            tag.Antenna = 1;
            table.TagsTableInsert(tag);
            // The same object is inserted again with another antenna, so the read merges into the
            // first row, which reaches COUNT 2.
            tag.Antenna = 2;
            table.TagsTableInsert(tag);
            table.TagsTableInsert("3000", "E2000002", "2", "-58");
            table.TagsTableInsert("3000", "E2000002", "2", "-57");
            foreach (DataRow row in table.Table.Rows)
            {
                Console.WriteLine("row:      EPC {0} COUNT {1} ANTSTRING {2}", row["EPC"], row["COUNT"], row["ANTSTRING"]);
            }
            // Prints 2 rows and 4 reads.
            Console.WriteLine("InventoryTags {0}, AllTags {1}", table.InventoryTags, table.AllTags);
        }
    }
}
