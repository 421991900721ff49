/*
 * Builds and parses byte frames made of a six-byte header (preamble, two address bytes, code,
 * type, payload length), a payload and a checksum byte that makes the frame's byte sum zero modulo
 * 256. Outgoing frames are filled by BuildCmdPacketByte, which sets the fields, computes the
 * checksum and serializes through ToArray. Incoming frames are loaded by Append. ProtocolEventArgs
 * carries a raw frame with an id and a direction flag, and parses it into a ProtocolPacket on each
 * read of Protocol.
 */
using System;
using System.Collections.Generic;


namespace CysaRel
{
    public class ProtocolEventArgs : EventArgs
    {
        public int Id { get; set; } = 0;
        public bool IsRx { get; set; } = true;

        public ProtocolEventArgs(int id, byte[] iData)
        {
            this.Id = id;
            this.Data = iData;
        }

        /// <summary>
        /// Leaves Id at 0 and IsRx at true.
        /// </summary>
        public ProtocolEventArgs(byte[] iData)
        {
            this.Data = iData;
        }
        public byte[] Data { get; }
        /// <summary>
        /// Parses Data anew on every access, so each read returns a separate packet object, and
        /// throws if Data is too short for the header and checksum.
        /// </summary>
        public ProtocolPacket Protocol { get { return new ProtocolPacket(Data); } }
    }

    public class ProtocolPacket
    {
        /// <summary>
        /// 헤더
        /// </summary>
        public byte Preamble { get; set; } = 0x7C;
        /// <summary>
        /// 어드레스
        /// </summary>
        public byte[] Address { get; set; } = { 0xFF, 0xFF };
        /// <summary>
        /// 코드
        /// </summary>
        public byte Code { get; set; } = 0x00;
        /// <summary>
        /// 타입
        /// </summary>
        public byte Type { get; set; } = 0x00;
        /// <summary>
        /// 길이
        /// </summary>
        public byte Length { get; set; } = 0x00;
        /// <summary>
        /// 페이로드
        /// </summary>
        public byte[] Payload { get; set; } = new byte[255];
        /// <summary>
        /// 체크섬
        /// </summary>
        public byte Checksum { get; set; } = 0x00;

        public ProtocolPacket() { }
        public ProtocolPacket(byte[] iData)
        {
            Append(iData);
        }
        /// <summary>
        /// Constructors without an address argument use 0xFFFF, and those without a head argument
        /// keep the default preamble 0x7C.
        /// </summary>
        public ProtocolPacket(byte nCode, byte nType)
        {
            BuildCmdPacketByte(Preamble, 0xFFFF, nCode, nType, null);
        }
        public ProtocolPacket(byte nCode, byte nType, byte[] ArgByte)
        {
            BuildCmdPacketByte(Preamble, 0xFFFF, nCode, nType, ArgByte);
        }
        public ProtocolPacket(int nAddr, byte nCode, byte nType)
        {
            BuildCmdPacketByte(Preamble, nAddr, nCode, nType, null);
        }
        public ProtocolPacket(int nAddr, byte nCode, byte nType, byte[] ArgByte)
        {
            BuildCmdPacketByte(Preamble, nAddr, nCode, nType, ArgByte);
        }
        public ProtocolPacket(byte nHead, int nAddr, byte nCode, byte nType, byte[] ArgByte)
        {
            BuildCmdPacketByte(nHead, nAddr, nCode, nType, ArgByte);
        }
        /// <summary>
        /// 리더 커맨드 바이트배열을 생성한다.
        /// </summary>
        /// <param name="nHead">프로토콜 헤더</param>
        /// <param name="nAddr">프로토콜 어드레스</param>
        /// <param name="nCode">프로토콜 코드</param>
        /// <param name="nType">프로토콜 타입</param>
        /// <param name="ArgByte">프로토콜 페이로드</param>
        /// <returns>프로토콜 바이트배열</returns>
        public byte[] BuildCmdPacketByte(byte nHead, int nAddr, byte nCode, byte nType, byte[] ArgByte)
        {
            Preamble = nHead;
            // Address is stored big-endian: 0x1234 gives Address[0]=0x12 and Address[1]=0x34, and
            // bits above the low 16 are dropped.
            Address[0] = (byte)(nAddr >> 8);
            Address[1] = (byte)(nAddr);
            Code = nCode;
            Type = nType;
            if (ArgByte != null)
            {
                // The cast keeps only the low eight bits, so a 256-byte argument gives Length 0
                // and copies nothing, and Payload holds at most 255 bytes.
                Length = (byte)ArgByte.Length;
            }
            else
            {
                Length = 0;
            }
            for (int i = 0; i < Length; i++)
                Payload[i] = ArgByte[i];
            // The checksum must be computed after every field is set, because it covers the header
            // and the first Length payload bytes.
            Checksum = CheckSum();
            return ToArray();
        }

        private byte CheckSum()
        {
            byte bCSRes = 0;
            // Compound addition on a byte wraps modulo 256.
            bCSRes += Preamble;
            bCSRes += Address[0];
            bCSRes += Address[1];
            bCSRes += Code;
            bCSRes += Type;
            bCSRes += Length;
            for (int i = 0; i < Length; i++)
                bCSRes += this.Payload[i];
            // Takes the two's complement of the sum so that sum plus checksum is 0 mod 256; for
            // example, the header 7C FF FF 10 01 00 sums to 0x8B and gives checksum 0x75.
            return Convert.ToByte((~bCSRes + 1) & 0xFF);
        }

        /// <summary>
        /// 리더 커맨드 체크섬을 계산한다.
        /// </summary>
        /// <param name="btAryBuffer">바이트 배열</param>
        /// <param name="nStartPos">시작 위치</param>
        /// <param name="nLen">길이</param>
        /// <returns>체크섬 데이터</returns>
        public byte CheckSum(Byte[] btAryBuffer, int nStartPos, int nLen)
        {
            // Applies the same rule as the private CheckSum to any slice, and nStartPos+nLen must
            // not pass the end of the buffer.
            byte bCSRes = 0;

            for (int i = nStartPos; i < nStartPos + nLen; i++)
            {
                bCSRes = (byte)(bCSRes + btAryBuffer[i]);
            }
            return Convert.ToByte((~bCSRes + 1) & 0xFF);
        }
        public void Append(byte[] iDataArray)
        {
            int pos = 0;
            int len = iDataArray.Length;
            try
            {
                // Reads the six header bytes in order; an array that is too short throws
                // IndexOutOfRangeException, and fields read before that point stay overwritten.
                this.Preamble = iDataArray[pos++];
                this.Address[0] = iDataArray[pos++];
                this.Address[1] = iDataArray[pos++];
                this.Code = iDataArray[pos++];
                this.Type = iDataArray[pos++];
                this.Length = iDataArray[pos++];
                // pos is 6 here, so the checksum is read at index 6+Length; for example, Length 2
                // reads index 8.
                this.Checksum = iDataArray[pos + Length];
                // Copies every byte from index 6 to the end of the array, or up to index 254, into
                // Payload starting at 0, so Payload also receives the checksum byte and any bytes
                // after it.
                for (; pos < (len > 255 ? 255 : len); pos++)
                    this.Payload[pos - 6] = iDataArray[pos];
            }
            catch (Exception e)
            {
                // The exception reaches the caller, and the packet keeps whatever fields were
                // already read.
                throw e;
            }
        }

        public byte[] ToArray()
        {
            List<byte> output = new List<byte>();
            output.Add(Preamble);
            output.AddRange(Address);
            output.Add(Code);
            output.Add(Type);
            output.Add(Length);
            // For code 0x11 with a first payload byte of 0x0E, the payload is written as
            // Length*14+1 bytes and no checksum follows; for example, Length 3 writes 43 payload
            // bytes.
            if (Code == 0x11 &&
                Payload[0] == 0x0E)
            {
                int i = 0;
                while (i < ((Length * 14) + 1))
                {
                    try
                    {
                        // When Length*14+1 exceeds 255 (Length 19 or more), reads past the end of
                        // Payload throw and are caught and logged, so at most 255 payload bytes
                        // are emitted.
                        output.Add(Payload[i]);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                    i++;
                }
            }
            else
            {
                int i = 0;
                while (i < Length)
                {
                    try
                    {
                        output.Add(Payload[i]);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                    i++;
                }
                // Length is at most 255 here, so every index stays inside Payload; the stored
                // Checksum is not recomputed, so a default-constructed packet emits 0x00.
                output.Add(Checksum);
            }
            return output.ToArray();
        }
    }


}
