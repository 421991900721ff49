/*
 * Delegate signatures for updating, inserting into or showing a tags table, by flag, tag or four
 * strings.
 */
namespace CysaRel
{
    public delegate void TagsTableUpdateUnsafe(bool flag);
    public delegate void TagsTableInsertTagUnsafe(TagInfo tag);
    public delegate void TagsTableInsertStringUnsafe(string pc, string epc, string ant, string rssi);
    public delegate void TagsTableShowUnsafe(bool flag);
}
