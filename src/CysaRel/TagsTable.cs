/*
 * Keeps a DataTable with one row per distinct tag, so a repeated read updates counters instead of
 * adding a row. Each insert finds matching rows with DataTable.Select, then either adds a row with
 * COUNT 1 and a 1 in the reading antenna's column, or increments COUNT and that antenna's column
 * on the match. Counters are stored as strings and parsed back with Convert.ToInt32 on each
 * update. The TagInfo overload matches on EPC and PC and also counts reads in AllTags; the string
 * overloads match on EPC alone. MaxAntNum, shared by all inserts, sets how many antenna counts the
 * ANTSTRING summary lists.
 */
using System;
using System.Data;


namespace CysaRel
{
    public class TagsTable : System.ICloneable
    {
        public DataTable Table { get; } = new DataTable();
        /// <summary>
        /// Counts every TagsTableInsert(TagInfo) call, repeats included; the string overloads don't
        /// add to it. Clear resets it to 0.
        /// </summary>
        public int AllTags { get; set; } = 0;
        /// <summary>
        /// Highest antenna number seen, at most 16; it never decreases, and Clear leaves it as it
        /// is.
        /// </summary>
        public int MaxAntNum { get; protected set; } = 0;

        public TagsTable()
        {
            if (Table != null)
            {
                Table.Rows.Clear();
                Table.Dispose();
            }
            // The insert methods write by column position, so this order is fixed: 0 ADDRESS, 1
            // LENGTH, 2 PC, 3 EPC, 4 CRC, 5 DATA, 6 COUNT, 7 RSSI, 8 to 24 ANT00 to ANT16, 25
            // ANTSTRING.
            Table = new DataTable();
            Table.Columns.Add("ADDRESS", typeof(string));
            Table.Columns.Add("LENGTH", typeof(string));
            Table.Columns.Add("PC", typeof(string));
            Table.Columns.Add("EPC", typeof(string));
            Table.Columns.Add("CRC", typeof(string));
            Table.Columns.Add("DATA", typeof(string));
            Table.Columns.Add("COUNT", typeof(string));
            Table.Columns.Add("RSSI", typeof(string));
            Table.Columns.Add("ANT00", typeof(string));
            Table.Columns.Add("ANT01", typeof(string));
            Table.Columns.Add("ANT02", typeof(string));
            Table.Columns.Add("ANT03", typeof(string));
            Table.Columns.Add("ANT04", typeof(string));
            Table.Columns.Add("ANT05", typeof(string));
            Table.Columns.Add("ANT06", typeof(string));
            Table.Columns.Add("ANT07", typeof(string));
            Table.Columns.Add("ANT08", typeof(string));
            Table.Columns.Add("ANT09", typeof(string));
            Table.Columns.Add("ANT10", typeof(string));
            Table.Columns.Add("ANT11", typeof(string));
            Table.Columns.Add("ANT12", typeof(string));
            Table.Columns.Add("ANT13", typeof(string));
            Table.Columns.Add("ANT14", typeof(string));
            Table.Columns.Add("ANT15", typeof(string));
            Table.Columns.Add("ANT16", typeof(string));
            Table.Columns.Add("ANTSTRING", typeof(string));
        }

        /// <summary>
        /// Distinct tags, one per row, unlike AllTags, which counts every read.
        /// </summary>
        public int InventoryTags
        {
            get { return Table.Rows.Count; }
        }
        /// <summary>
        /// With MaxAntNum 0 the result is just ANT00's count. Otherwise it lists ANT01 to
        /// ANT{MaxAntNum}, each padded to 4 characters and joined by " / "; e.g. MaxAntNum 2, ANT01
        /// "3", ANT02 "12" gives "   3 /   12". A row's string is rebuilt only when that row is
        /// written.
        /// </summary>
        private string GetAntString(System.Data.DataRow curRow)
        {
            string Ants = curRow["ANT00"].ToString();
            if (MaxAntNum > 0)
            {
                Ants = curRow["ANT01"].ToString().PadLeft(4,' ');
                for (int i = 1; i < MaxAntNum; i++)
                {
                    Ants = Ants + " / " + curRow["ANT" + (i + 1).ToString().PadLeft(2, '0')].ToString().PadLeft(4, ' ');
                }
            }
            return Ants;
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside the quoted literal of a Select filter;
        /// e.g. O'B becomes O''B, and null becomes empty.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        public void Clear()
        {
            AllTags = 0;
            Table.Rows.Clear();
        }

        /// <summary>
        /// Returns true only when a new row was added.
        /// </summary>
        public bool TagsTableInsert(TagInfo tag)
        {
            DataRow[] Rows = Table.Select(string.Format("EPC = '{0}' and PC = '{1}'", EscapeFilterValue(tag.EPCString), EscapeFilterValue(tag.PCString)));
            bool isInsert = false;
            this.AllTags += 1;

            // Writes the clamped antenna back into the caller's TagInfo, so it can index ANT00 to
            // ANT16 (columns 8 to 24).
            tag.Antenna = Math.Min(tag.Antenna, 16);
            if (tag.Antenna > MaxAntNum)
            {
                MaxAntNum = tag.Antenna;
            }
            if (Rows.Length == 0)
            {
                DataRow Row = Table.NewRow();
                Row[0] = tag.Address;
                Row[1] = tag.Length;
                Row[2] = tag.PCString;
                Row[3] = tag.EPCString;
                Row[4] = tag.CRCString;
                Row[5] = tag.DataString;
                Row[6] = "1";
                Row[7] = tag.RssiString;
                // Every antenna counter starts at "0" so the later Convert.ToInt32 increments have
                // a number to parse.
                for (int i = 0; i <= 16; i++) Row[8 + i] = "0";
                Row[8 + tag.Antenna] = "1";
                Row[25] = GetAntString(Row);
                Table.Rows.Add(Row);
                Table.AcceptChanges();
                isInsert = true;
            }
            else
            {
                // On a match, PC, EPC and LENGTH keep their first values, while address, CRC, data
                // and RSSI take the latest read. AcceptChanges afterwards commits the edits.
                foreach (DataRow Row in Rows)
                {
                    Row.BeginEdit();
                    Row[0] = tag.Address;
                    Row[4] = tag.CRCString;
                    Row[5] = tag.DataString;
                    Row[6] = (System.Convert.ToInt32(Row[6]) + 1).ToString();
                    Row[7] = tag.RssiString;
                    Row[8 + tag.Antenna] = (System.Convert.ToInt32(Row[8 + tag.Antenna]) + 1).ToString();
                    Row[25] = GetAntString(Row);
                    Row.EndEdit();
                }
                Table.AcceptChanges();
            }
            return isInsert;
        }

        /// <summary>
        /// CRC and DATA default to "/", the same no-value marker TagInfo uses.
        /// </summary>
        public bool TagsTableInsert(string pc, string epc, string ant, string rssi)
        {
            return TagsTableInsert(pc, epc, "/", "/", ant, rssi);
        }

        public bool TagsTableInsert(string pc, string epc, string crc, string ant, string rssi)
        {
            return TagsTableInsert(pc, epc, crc, "/", ant, rssi);
        }

        /// <summary>
        /// Matches on EPC alone. A new row gets ADDRESS "65535" and LENGTH set to the EPC byte
        /// count from its hex digits, e.g. 24 digits gives 12. Does not change AllTags.
        /// </summary>
        public bool TagsTableInsert(string pc, string epc, string crc, string data, string ant, string rssi)
        {
            DataRow[] Rows = Table.Select(string.Format("EPC = '{0}'", EscapeFilterValue(epc)));
            bool isInsert = false;
            // Convert.ToInt32 throws on non-numeric text before the table is touched.
            int AntNO = Math.Min(System.Convert.ToInt32(ant), 16);

            MaxAntNum = Math.Max(AntNO, MaxAntNum);

            if (Rows.Length == 0)
            {
                DataRow Row = Table.NewRow();
                Row[0] = "65535";
                Row[1] = epc.Length / 2;
                Row[2] = pc;
                Row[3] = epc;
                Row[4] = crc;
                Row[5] = data;
                Row[6] = "1";
                Row[7] = rssi;
                for (int i = 0; i <= 16; i++) Row[8 + i] = "0";
                Row[8 + AntNO] = "1";
                Row[25] = GetAntString(Row);
                Table.Rows.Add(Row);
                Table.AcceptChanges();
                isInsert = true;
            }
            else
            {
                // Only COUNT, RSSI, the antenna counter and ANTSTRING change; PC, CRC and DATA
                // keep the values from the first insert.
                foreach (DataRow Row in Rows)
                {
                    Row.BeginEdit();
                    Row[6] = (System.Convert.ToInt32(Row[6]) + 1).ToString();
                    Row[7] = rssi;
                    Row[8 + AntNO] = (System.Convert.ToInt32(Row[8 + AntNO]) + 1).ToString();
                    Row[25] = GetAntString(Row);
                    Row.EndEdit();
                }
                Table.AcceptChanges();
            }
            return isInsert;
        }
        /// <summary>
        /// Shallow copy: the clone shares the same DataTable, so rows added through either one show
        /// in both.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
