/*
 * Checks TagInfo: filling its fields from ranges of a reply buffer, cloning, and its static
 * helpers that convert between hex text, decimal text, byte arrays, numbers and tag text,
 * including how they treat bad input, widths and wrap-around.
 */
using Xunit;

namespace CysaRel.Tests
{
    public class TagInfoTests
    {
        [Fact]
        public void FillsTagFromReplyBytes()
        {
            byte[] reply = { 0x30, 0x00, 0xE2, 0x00, 0x00, 0x01, 0x12, 0x34 };
            TagInfo tag = new TagInfo("T1");
            // Ranges may overlap: bytes 0-1 give PC, 2-5 EPC, 6-7 CRC, 4-5 Data, 2-3 TID, byte 0
            // ACCESS and byte 7 USER.
            tag.SetPCData(reply, 0, 2);
            tag.SetEPCBytes(reply, 2, 4);
            tag.SetCRCBytes(reply, 6, 2);
            tag.SetDataBytes(reply, 4, 2);
            tag.SetTIDBytes(reply, 2, 2);
            tag.SetACCESSBytes(reply, 0, 1);
            tag.SetUSERBytes(reply, 7, 1);
            Assert.Equal("3000", tag.PCString);
            Assert.Equal("E2000001", tag.EPCString);
            Assert.Equal(new byte[] { 0xE2, 0x00, 0x00, 0x01 }, tag.EPCBytes);
            Assert.Equal("1234", tag.CRCString);
            Assert.Equal("0001", tag.DataString);
            Assert.Equal("E200", tag.TIDString);
            Assert.Equal("30", tag.ACCESSString);
            Assert.Equal("34", tag.USERString);

            // The clone's PC and CRC change without touching the original, and its EPC and name
            // carry over.
            TagInfo copy = (TagInfo)tag.Clone();
            copy.SetPCString("3400");
            copy.SetCRCString("ABCD");
            Assert.Equal("3400", copy.PCString);
            Assert.Equal("ABCD", copy.CRCString);
            Assert.Equal("3000", tag.PCString);
            Assert.Equal("E2000001", copy.EPCString);
            Assert.Equal("T1", copy.ToString());
            // A range past the end leaves a zeroed buffer of the asked length.
            Assert.Equal(new byte[] { 0, 0, 0 }, TagInfo.GetData(reply, 6, 3));
        }

        [Fact]
        public void ConvertsHexTextAndBytes()
        {
            Assert.True(TagInfo.IsHex("0aF9"));
            // Characters that are not hex are dropped, the rest are upper-cased, and an odd count
            // is padded with a leading zero: "abc" becomes "0ABC".
            Assert.Equal("0ABC", TagInfo.CheckHexString("a b-c"));
            Assert.Equal(new byte[] { 0x12, 0xAB }, TagInfo.HexStringToByteArray("12 AB"));
            // Start 1 skips the byte 12, and with only two bytes left the count of 5 yields just
            // AB 34.
            Assert.Equal(new byte[] { 0xAB, 0x34 }, TagInfo.HexStringToByteArray("12AB34", 1, 5));
            Assert.Equal(new byte[] { 0x34, 0xAB, 0x12 }, TagInfo.HexStringToByteArrayReverse("12AB34"));
            // Takes the first two bytes, 12 AB, and reverses them.
            Assert.Equal(new byte[] { 0xAB, 0x12 }, TagInfo.HexStringToByteArrayReverse("12AB34", 0, 2));
            Assert.Equal("0AFF", TagInfo.ByteArrayToHexString(new byte[] { 0x0A, 0xFF }));
            Assert.Equal("FF0A", TagInfo.ByteArrayToHexStringReverse(new byte[] { 0x0A, 0xFF }, 0, 2));
        }

        [Fact]
        public void TextThatIsNotHexGivesNull()
        {
            Assert.False(TagInfo.IsHex("0G"));
            // Bad text gives null rather than an exception.
            Assert.Null(TagInfo.HexStringToByteArray("XY"));
            Assert.Null(TagInfo.HexStringToByteArrayReverse("12Z4"));
        }

        [Fact]
        public void ConvertsNumbers()
        {
            byte[] bytes = { 0x01, 0x02, 0x03 };
            // Bytes read high first give 0x010203; the Reverse form reads them low first.
            Assert.Equal(0x010203UL, TagInfo.ByteArrayToDecLong(bytes, 0, 3));
            Assert.Equal(0x030201UL, TagInfo.ByteArrayToDecLongReverse(bytes, 0, 3));
            Assert.Equal(258UL, TagInfo.HexStringToDecLong("0102", 0, 2));
            // 0x0100 = 256, then * 100000 + 0x0002.
            Assert.Equal(25600002UL, TagInfo.HexStringToWGLong("01000002", 0, 4));
            // The width counts decimal digits: 255 is padded to five.
            Assert.Equal("00255", TagInfo.HexStringToDecString("FF", 5));
            Assert.Equal(1234UL, TagInfo.DecStringToDecLong("1234"));
            // Text that is not a decimal number gives 0.
            Assert.Equal(0UL, TagInfo.DecStringToDecLong("abc"));
            Assert.Equal("42", TagInfo.DecLongToDecString(42));
            // Here the width counts bytes, so 3 gives six hex digits.
            Assert.Equal("000102", TagInfo.DecLongToHexString(258, 3));
            Assert.Equal("00FF", TagInfo.DecStringToHexString("255", 2));
            // Without a width, 0x010203 comes back as three bytes with no leading zero bytes.
            Assert.Equal(bytes, TagInfo.DecLongToByteArray(0x010203));
            Assert.Equal(new byte[] { 0x00, 0x01, 0x02 }, TagInfo.DecLongToByteArray(258, 3));
            Assert.Equal(new byte[] { 0x02, 0x01, 0x00 }, TagInfo.DecLongToByteArrayReverse(258, 3));
        }

        [Fact]
        public void DecStringIsClampedToWidth()
        {
            // A value too wide for the width is clamped to all nines, a narrower one is
            // zero-padded, and width 0 leaves it as is.
            Assert.Equal("9999", TagInfo.DecLongToDecString(123456, 4));
            Assert.Equal("0012", TagInfo.DecLongToDecString(12, 4));
            Assert.Equal("123456", TagInfo.DecLongToDecString(123456, 0));
        }

        [Fact]
        public void WiegandByLength()
        {
            // Two bytes are read as one plain number.
            Assert.Equal(0x1234UL, TagInfo.ByteArrayToWGLong(new byte[] { 0x12, 0x34 }, 0, 2));
            // 3 bytes: first * 100000 + next two (0x0102 = 258).
            Assert.Equal(500258UL, TagInfo.ByteArrayToWGLong(new byte[] { 0x05, 0x01, 0x02 }, 0, 3));
            // 4 bytes: first two (0x0007) * 100000 + last two (0x0009).
            Assert.Equal(700009UL, TagInfo.ByteArrayToWGLong(new byte[] { 0x00, 0x07, 0x00, 0x09 }, 0, 4));
            // One byte gives 0.
            Assert.Equal(0UL, TagInfo.ByteArrayToWGLong(new byte[] { 0x12 }, 0, 1));
        }

        [Fact]
        public void StepsNumbers()
        {
            // A step carries or borrows across bytes: 00FF + 1 is 0100.
            Assert.Equal(new byte[] { 0x01, 0x00 }, TagInfo.PlusByteArray(new byte[] { 0x00, 0xFF }));
            Assert.Equal(new byte[] { 0x00, 0xFF }, TagInfo.MinusByteArray(new byte[] { 0x01, 0x00 }));
            // Hex text is upper-cased and padded to four digits; decimal text keeps its width.
            Assert.Equal("0200", TagInfo.PlusHexString("1ff"));
            Assert.Equal("01FF", TagInfo.MinusHexString("0200"));
            Assert.Equal("0100", TagInfo.PlusDecString("0099"));
            Assert.Equal("0099", TagInfo.MinusDecString("0100"));
        }

        [Fact]
        public void StepsWrapAround()
        {
            // The width stays fixed, so stepping past the top wraps to zero and stepping below
            // zero wraps to all F or all 9.
            Assert.Equal("0000", TagInfo.PlusHexString("FFFF"));
            Assert.Equal("FFFF", TagInfo.MinusHexString("0000"));
            Assert.Equal("000", TagInfo.PlusDecString("999"));
            Assert.Equal("999", TagInfo.MinusDecString("000"));
        }

        [Fact]
        public void TextFromTagBytes()
        {
            // UTF-8: 'A' = 41, 'é' = C3 A9.
            byte[] utf8 = { 0x41, 0xC3, 0xA9 };
            Assert.Equal("Aé", TagInfo.ByteArrayToUTF8String(utf8, 0, 3));
            // A count past the end decodes only the bytes that remain, here C3 A9.
            Assert.Equal("é", TagInfo.ByteArrayToUTF8String(utf8, 1, 10));
            Assert.Equal("Aé", TagInfo.HexStringToUTF8String("41C3A9"));
            // gb2312: 你 = C4 E3, 好 = BA C3.
            byte[] gb = { 0xC4, 0xE3, 0xBA, 0xC3 };
            Assert.Equal("你好", TagInfo.ByteArrayToChnString(gb, 0, 4));
            // gb2312 text behaves the same way, and ChnStringToByteArray gives bytes that decode
            // back to the same text.
            Assert.Equal("好", TagInfo.ByteArrayToChnString(gb, 2, 10));
            Assert.Equal("你好", TagInfo.ByteArrayToChnString(TagInfo.ChnStringToByteArray("你好")));
        }
    }
}
