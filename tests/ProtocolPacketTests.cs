/*
 * Checks the frame layout used for commands and replies: preamble, two address bytes, code, type,
 * length, payload and a checksum byte that brings the byte sum to zero modulo 256. Frames are
 * built from fields, parsed back field by field, and written out again unchanged.
 */
using System;
using Xunit;

namespace CysaRel.Tests
{
    public class ProtocolPacketTests
    {
        // 7C+FF+FF+21+00+01+01 = 0x29D, so the checksum is 0x100 - 0x9D = 0x63.
        private static readonly byte[] Frame = { 0x7C, 0xFF, 0xFF, 0x21, 0x00, 0x01, 0x01, 0x63 };

        [Fact]
        public void BuildsCommandFrames()
        {
            Assert.Equal(Frame, new ProtocolPacket(0x21, 0x00, new byte[] { 0x01 }).ToArray());
            // 7C+00+01+10+00+00 = 0x8D: checksum 0x73.
            Assert.Equal(new byte[] { 0x7C, 0x00, 0x01, 0x10, 0x00, 0x00, 0x73 }, new ProtocolPacket(0x0001, 0x10, 0x00).ToArray());
            // CC+12+34+22+01+02+AA+55 = 0x236: checksum 0xCA.
            byte[] built = new ProtocolPacket().BuildCmdPacketByte(0xCC, 0x1234, 0x22, 0x01, new byte[] { 0xAA, 0x55 });
            Assert.Equal(new byte[] { 0xCC, 0x12, 0x34, 0x22, 0x01, 0x02, 0xAA, 0x55, 0xCA }, built);
        }

        [Fact]
        public void ParsesReceivedFrame()
        {
            ProtocolPacket packet = new ProtocolEventArgs(3, Frame).Protocol;
            Assert.Equal(0x7C, packet.Preamble);
            Assert.Equal(new byte[] { 0xFF, 0xFF }, packet.Address);
            Assert.Equal(0x21, packet.Code);
            Assert.Equal(0x00, packet.Type);
            Assert.Equal(1, packet.Length);
            Assert.Equal(0x01, packet.Payload[0]);
            Assert.Equal(0x63, packet.Checksum);
            // Parsing and then calling ToArray gives back the input bytes.
            Assert.Equal(Frame, packet.ToArray());
        }

        [Fact]
        public void InventoryFrameIsWrittenBackWithoutChecksum()
        {
            // Code 0x11, payload[0] 0x0E, length 1: 14 * 1 + 1 payload bytes and nothing after them.
            byte[] frame = { 0x7C, 0xFF, 0xFF, 0x11, 0x00, 0x01, 0x0E, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14 };
            // ToArray returns all 21 bytes as given, with no checksum byte appended.
            Assert.Equal(frame, new ProtocolPacket(frame).ToArray());
        }

        [Fact]
        public void ShortFrameThrows()
        {
            // Two bytes end inside the address, so reading the header runs past the array.
            Assert.Throws<IndexOutOfRangeException>(() => new ProtocolPacket(new byte[] { 0x7C, 0xFF }));
            // Length 2 but one payload byte and no checksum.
            Assert.Throws<IndexOutOfRangeException>(() => new ProtocolPacket(new byte[] { 0x7C, 0xFF, 0xFF, 0x21, 0x00, 0x02, 0x01 }));
        }

        [Fact]
        public void ChecksumOfBufferRange()
        {
            byte[] buffer = new byte[Frame.Length + 1];
            Array.Copy(Frame, 0, buffer, 1, Frame.Length);
            ProtocolPacket packet = new ProtocolPacket();
            // Summing the seven bytes before the checksum, starting at index 1, gives 0x63; adding
            // the checksum byte makes 0x300, so the result is 0x00, which is how a complete frame
            // can be checked.
            Assert.Equal(0x63, packet.CheckSum(buffer, 1, Frame.Length - 1));
            Assert.Equal(0x00, packet.CheckSum(buffer, 1, Frame.Length));
        }
    }
}
