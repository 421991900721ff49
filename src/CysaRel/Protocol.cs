/*
 * Models one tag read as TagInfo and supplies static helpers that move between byte arrays, hex
 * strings, decimal strings and ulong values. Each Set...Bytes method copies a slice of the
 * caller's buffer and keeps a matching uppercase hex string, falling back to "/" when conversion
 * throws. Plain helpers read bytes most significant first; the "Reverse" variants read or write
 * least significant first. Many helpers swallow exceptions and return zeros, zero-filled buffers
 * or shorter strings instead of throwing. The static constructor registers code-page encodings,
 * which the gb2312 decoder needs.
 */
using System;
using System.IO;
using System.Text;

namespace CysaRel
{
    /// <summary>
    /// Delegate to describe the callback in asynchronous mode
    /// </summary>
    public delegate void ProtocolEventHandler(object sender, ProtocolEventArgs e);
    public enum TagType
    {
        TYPE_6B = 1,
        TYPE_6C = 2
    }

    /// <summary>
    /// Properties with private setters change only through the Set... methods, which keep each byte
    /// array and its hex string in step; the rest are plain settable values.
    /// </summary>
    public class TagInfo : ICloneable
    {
        public int ID { get; set; } = 0;

        public string Name { get; set; } = "";

        /// <summary>
        /// Held as an int, not as the TagType enum; the default is the TYPE_6C value 2.
        /// </summary>
        public int TagType { get; set; } = (int)CysaRel.TagType.TYPE_6C;

        public DateTime DateTime { get; set; } = DateTime.Now;

        public int Antenna { get; set; } = 0;

        public int Address { get; set; } = 65535;

        public int CID { get; set; } = 0;

        public int Alarm { get; set; } = 0;

        public int Count { get; set; } = 0;

        public int Length { get; set; } = 0;

        public byte[] CRCBytes { get; private set; } = null;

        /// <summary>
        /// "/" marks a string with no value: every ...String property starts with it, and the
        /// setters fall back to it when hex conversion throws.
        /// </summary>
        public string CRCString { get; private set; } = "/";

        public byte[] PCBytes { get; private set; } = null;

        public string PCString { get; private set; } = "/";

        public byte[] EPCBytes { get; private set; } = null;

        public string EPCString { get; private set; } = "/";

        public byte[] DataBytes { get; private set; } = null;

        public string DataString { get; private set; } = "/";

        public byte[] TIDBytes { get; private set; } = null;

        public string TIDString { get; private set; } = "/";

        public byte[] ACCESSBytes { get; private set; } = null;

        public string ACCESSString { get; private set; } = "/";

        public byte[] USERBytes { get; private set; } = null;

        public string USERString { get; private set; } = "/";

        public string RssiString { get; set; } = "/";

        public int Rssi { get; set; } = 65535;

        public TagInfo() { }

        public TagInfo(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Runs once before TagInfo is first used; without this registration,
        /// Encoding.GetEncoding("gb2312") in ByteArrayToChnString cannot find that code page on
        /// .NET Core.
        /// </summary>
        static TagInfo()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Copies the slice through GetData, so the property owns its own array; e.g. value
        /// {0xAA,0x12,0x34}, start 1, length 2 gives CRCBytes {0x12,0x34} and CRCString "1234". The
        /// other Set...Bytes methods follow the same pattern.
        /// </summary>
        public void SetCRCBytes(byte[] value, int start, int length)
        {
            CRCBytes = GetData(value, start, length);
            try
            {
                CRCString = ByteArrayToHexString(CRCBytes);
            }
            catch
            {
                CRCString = "/";
            }
        }

        /// <summary>
        /// Sets only the text; CRCBytes keeps its earlier value, so after this call the two fields
        /// can disagree.
        /// </summary>
        public void SetCRCString(string crc)
        {
            try
            {
                CRCString = crc;
            }
            catch
            {
                CRCString = "/";
            }
        }

        /// <summary>
        /// PCString, with EPCString, makes up the key that TagsTable uses to match an existing row.
        /// </summary>
        public void SetPCData(byte[] value, int start, int length)
        {
            PCBytes = GetData(value, start, length);
            try
            {
                PCString = ByteArrayToHexString(PCBytes);
            }
            catch
            {
                PCString = "/";
            }
        }

        /// <summary>
        /// As with SetCRCString, PCBytes is left unchanged.
        /// </summary>
        public void SetPCString(string pc)
        {
            try
            {
                PCString = pc;
            }
            catch
            {
                PCString = "/";
            }
        }

        /// <summary>
        /// TagsTable looks up rows by the EPCString produced here.
        /// </summary>
        public void SetEPCBytes(byte[] value, int start, int length)
        {
            EPCBytes = GetData(value, start, length);
            try
            {
                EPCString = ByteArrayToHexString(EPCBytes);
            }
            catch
            {
                EPCString = "/";
            }
        }

        public void SetDataBytes(byte[] value, int start, int length)
        {
            DataBytes = GetData(value, start, length);
            try
            {
                DataString = ByteArrayToHexString(DataBytes);
            }
            catch
            {
                DataString = "/";
            }
        }

        public void SetTIDBytes(byte[] value, int start, int length)
        {
            TIDBytes = GetData(value, start, length);
            try
            {
                TIDString = ByteArrayToHexString(TIDBytes);
            }
            catch
            {
                TIDString = "/";
            }
        }

        public void SetACCESSBytes(byte[] value, int start, int length)
        {
            ACCESSBytes = GetData(value, start, length);
            try
            {
                ACCESSString = ByteArrayToHexString(ACCESSBytes);
            }
            catch
            {
                ACCESSString = "/";
            }
        }

        public void SetUSERBytes(byte[] value, int start, int length)
        {
            USERBytes = GetData(value, start, length);
            try
            {
                USERString = ByteArrayToHexString(USERBytes);
            }
            catch
            {
                USERString = "/";
            }
        }

        public override string ToString()
        {
            return Name;
        }

        #region --- gatdata as bytes ---
        /// <summary>
        /// Always returns a new array of exactly length bytes. If the range runs past the end of
        /// bytArray, or bytArray is null, Array.Copy throws before copying anything; the empty
        /// catch swallows it and the buffer comes back all zeros.
        /// </summary>
        public static byte[] GetData(byte[] bytArray, int start, int length)
        {
            byte[] buffer = new byte[length];
            try
            {
                Array.Copy(bytArray, start, buffer, 0, length);
            }
            catch { }
            return buffer;
        }
        #endregion

        #region --- hex string to byte[] list string ---
        /// <summary>
        /// True only for one or more hex digits and nothing else, so an empty string, spaces or a
        /// "0x" prefix all give false; callers strip spaces first.
        /// </summary>
        public static bool IsHex(string input)
        {
            string pattern = @"^[A-Fa-f0-9]+$";
            System.Text.RegularExpressions.Regex r = new
            System.Text.RegularExpressions.Regex(pattern);
            return r.IsMatch(input);
        }

        /// <summary>
        /// Walks from the last byte of the window back to start; e.g. {0x12,0x34}, start 0, length
        /// 2 gives "3412". Indexes outside the array are skipped.
        /// </summary>
        public static string ByteArrayToHexStringReverse(byte[] bytArray, int start, int length)
        {
            StringBuilder stringBuilder = new StringBuilder(bytArray.Length * 2);
            int i = length + start - 1;
            for (; i >= start; i--)
            {
                try
                {
                    stringBuilder.Append(Convert.ToString(bytArray[i], 16).PadLeft(2, '0'));
                }
                catch { }
            }
            return stringBuilder.ToString().ToUpper();
        }

        /// <summary>
        /// Writes two digits per byte; an index outside the array is skipped by the empty catch, so
        /// a 2-byte array with start 1, length 2 yields only the second byte's two digits.
        /// </summary>
        public static string ByteArrayToHexString(byte[] bytArray, int start, int length)
        {
            StringBuilder stringBuilder = new StringBuilder(bytArray.Length * 2);
            int i = start;
            for (; i < length + start; i++)
            {
                try
                {
                    stringBuilder.Append(Convert.ToString(bytArray[i], 16).PadLeft(2, '0'));
                }
                catch { }
            }
            return stringBuilder.ToString().ToUpper();
        }

        public static string ByteArrayToHexString(byte[] bytArray)
        {
            return ByteArrayToHexString(bytArray, 0, bytArray.Length);
        }

        /// <summary>
        /// Skips start bytes and takes at most length more; e.g. "A1B2C3", start 1, length 5: len =
        /// 3 - 1 = 2, giving {0xB2,0xC3}. Non-hex or empty input returns null.
        /// </summary>
        public static byte[] HexStringToByteArray(string hexStr, int start, int length)
        {
            hexStr = hexStr.Replace(" ", "");

            if (!IsHex(hexStr))
                return null;
            // Integer division drops a trailing odd digit, so "ABC" yields only {0xAB}.
            int len = hexStr.Length / 2;
            len -= start;
            len = len > length ? length : len;

            byte[] bytArray = new byte[len];
            int j = 0;
            for (; j < len; j++)
            {
                try
                {
                    bytArray[j] = Convert.ToByte(hexStr.Substring((j + start) * 2, 2), 16);
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine(ex.ToString());
                }
            }
            return bytArray;
        }

        /// <summary>
        /// The length argument is counted before spaces are removed, so it is never smaller than
        /// the real byte count and the whole string is converted.
        /// </summary>
        public static byte[] HexStringToByteArray(string hexStr)
        {
            return HexStringToByteArray(hexStr, 0, hexStr.Length / 2);
        }

        /// <summary>
        /// Takes the same window as HexStringToByteArray, in reverse order; e.g. "A1B2C3", start 0,
        /// length 3: j=0 reads offset (3-0+0-1)*2 = 4, "C3", giving {0xC3,0xB2,0xA1}.
        /// </summary>
        public static byte[] HexStringToByteArrayReverse(string hexStr, int start, int length)
        {
            hexStr = hexStr.Replace(" ", "");

            if (!IsHex(hexStr))
                return null;

            int len = hexStr.Length / 2;
            len -= start;
            len = len > length ? length : len;

            byte[] bytArray = new byte[len];
            int j = 0;
            for (; j < len; j++)
            {
                try
                {
                    bytArray[j] = Convert.ToByte(hexStr.Substring((len - j + start - 1) * 2, 2), 16);
                }
                catch { }
            }
            return bytArray;
        }

        public static byte[] HexStringToByteArrayReverse(string hexStr)
        {
            return HexStringToByteArrayReverse(hexStr, 0, hexStr.Length / 2);
        }

        /// <summary>
        /// The result is BinaryFormatter's serialized form of the string, with header and record
        /// framing, not the text in any character encoding; only ByteArrayToChnString(byte[]) reads
        /// it back.
        /// </summary>
        public static byte[] ChnStringToByteArray(string chnStr)
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            byte[] rebytArray;
            MemoryStream stream = new MemoryStream();

            formatter.Serialize(stream, chnStr);
            stream.Seek(0, SeekOrigin.Begin);
            rebytArray = stream.ToArray();
            stream.Close();

            return rebytArray;
        }

        /// <summary>
        /// Reverses ChnStringToByteArray. The binder makes Deserialize throw SerializationException
        /// for any record whose type name is not System.String.
        /// </summary>
        public static string ByteArrayToChnString(byte[] bytArray)
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Binder = new StringOnlyBinder();

            MemoryStream stream = new MemoryStream();

            stream.Write(bytArray, 0, bytArray.Length);
            stream.Seek(0, SeekOrigin.Begin);

            string chnStr = (string)formatter.Deserialize(stream);

            stream.Close();

            return chnStr;
        }

        private sealed class StringOnlyBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(string).FullName)
                    return typeof(string);
                throw new System.Runtime.Serialization.SerializationException("Only strings may be deserialized.");
            }
        }

        /// <summary>
        /// Clamps the size to the bytes that remain; e.g. a 10-byte array, start 4, size 10 decodes
        /// only bytes 4..9 as gb2312.
        /// </summary>
        public static string ByteArrayToChnString(byte[] iData, int iStart, int iSize)
        {
            if (iData.Length >= iStart + iSize)
                return Encoding.GetEncoding("gb2312").GetString(iData, iStart, iSize);
            else
                return Encoding.GetEncoding("gb2312").GetString(iData, iStart, iData.Length - iStart);
        }

        /// <summary>
        /// Clamps the size the same way as the gb2312 overload, then decodes as UTF-8.
        /// </summary>
        public static string ByteArrayToUTF8String(byte[] iData, int iStart, int iSize)
        {
            if (iData.Length >= iStart + iSize)
                return Encoding.UTF8.GetString(iData, iStart, iSize);
            else
                return Encoding.UTF8.GetString(iData, iStart, iData.Length - iStart);
        }

        /// <summary>
        /// e.g. "4869" becomes bytes {0x48,0x69} and decodes to "Hi".
        /// </summary>
        public static string HexStringToUTF8String(string hexStr)
        {
            byte[] byt = HexStringToByteArray(hexStr);
            return ByteArrayToUTF8String(byt, 0, byt.Length);
        }

        // 校验hex字符串
        public static string CheckHexString(string hexStr)
        {
            // Removes spaces and hyphens and upper-cases; an odd count is left-padded with "0", so
            // "A-BC" becomes "0ABC". No other character is checked or removed.
            hexStr = hexStr.Replace(" ", "").ToUpper();
            hexStr = hexStr.Replace("-", "").ToUpper();
            if (hexStr.Length % 2 == 1)
            {
                hexStr = "0" + hexStr;
            }
            return hexStr;
        }
        #endregion

        #region --- conversion functions ---
        /// <summary>
        /// Big-endian read of at most 8 bytes; e.g. {0x01,0x02}, start 0, length 2 gives 0x0102 =
        /// 258. Returns 0 when fewer than length bytes remain after start.
        /// </summary>
        public static ulong ByteArrayToDecLong(byte[] bytArray, int start, int length)
        {
            ulong returnValue = 0;
            if (length > 8) length = 8;
            try
            {
                if (bytArray.Length - start < length)
                    return 0;
                for (int j = 0; j < length; j++)
                {
                    returnValue += (ulong)bytArray[start + j] << ((length - j - 1) * 8);
                }
            }
            catch { }
            return returnValue;
        }

        /// <summary>
        /// Byte start+k is shifted by k*8, i.e. least significant first; {0x01,0x02} gives 0x0201 =
        /// 513.
        /// </summary>
        public static ulong ByteArrayToDecLongReverse(byte[] bytArray, int start, int length)
        {
            ulong returnValue = 0;
            if (length > 8) length = 8;
            if (bytArray.Length - start < length)
                return 0;
            try
            {
                for (int j = 0; j < length; j++)
                {
                    returnValue += (ulong)bytArray[start + length - j - 1] << ((length - j - 1) * 8);
                }
            }
            catch { }
            return returnValue;
        }

        /// <summary>
        /// Clamps to the largest value that fits in length digits, then zero-pads; e.g. 12345 with
        /// length 3 gives "999", 7 with length 3 gives "007". A length of 0 returns the plain
        /// digits.
        /// </summary>
        public static string DecLongToDecString(ulong decLng, int length)
        {
            ulong returnValue = decLng;

            string decString = decLng.ToString();
            if (length == 0)
                return decString;
            try
            {
                if (returnValue > (ulong)(Math.Pow(10.0, length) - 1)) returnValue = (ulong)(Math.Pow(10.0, length) - 1);
            }
            catch { }
            decString = returnValue.ToString();

            if (decString.Length > length)
                decString = decString.Substring(decString.Length - length, length);
            else
                decString = decString.PadLeft(length, '0');
            return decString;
        }

        /// <summary>
        /// Length 2 reads a big-endian 16-bit value. Length 4 reads the first byte pair times
        /// 100000 plus the second pair; e.g. {0x00,0x0C,0x30,0x39} gives 12*100000 + 12345 =
        /// 1212345. Any other length of at least 2 uses only three bytes: byte0*100000 plus the
        /// next pair. Returns 0 when length is under 2 or the array is too short.
        /// </summary>
        public static ulong ByteArrayToWGLong(byte[] bytArray, int start, int length)
        {
            if (length < 2)
                return 0;
            if (bytArray.Length < length + start)
                return 0;

            ulong returnValue;

            if (length == 2)
            {
                returnValue = (ulong)bytArray[start] << 8;
                returnValue += bytArray[start + 1];
            }
            else if (length == 4)
            {
                returnValue = (ulong)bytArray[start] << 8;
                returnValue += bytArray[start + 1];
                returnValue *= 100000;
                returnValue += (ulong)bytArray[start + 2] << 8;
                returnValue += bytArray[start + 3];
            }
            else
            {
                returnValue = (ulong)bytArray[start] * 100000;
                returnValue += (ulong)bytArray[start + 1] << 8;
                returnValue += bytArray[start + 2];
            }
            return returnValue;
        }

        /// <summary>
        /// Big-endian into exactly length bytes, dropping higher bytes: 258 with length 2 gives
        /// {0x01,0x02}, with length 1 gives {0x02}.
        /// </summary>
        public static byte[] DecLongToByteArray(ulong decLng, int length)
        {
            byte[] bytArray = new byte[length];

            for (int j = 0; j < length; j++)
            {
                bytArray[j] = (byte)(decLng >> ((length - j - 1) * 8));
            }
            return bytArray;
        }

        /// <summary>
        /// Counts how many bytes the value needs before writing it big-endian; 258 gives
        /// {0x01,0x02}, and 0 gives an empty array.
        /// </summary>
        public static byte[] DecLongToByteArray(ulong decLng)
        {
            //默认转换可以字节长度不满8字节
            int len = 0;
            ulong t = decLng;
            while (t != 0)
            {
                len++;
                t >>= 8;
            }
            byte[] bytArray = new byte[len];
            for (int j = 0; j < len; j++)
            {
                bytArray[j] = (byte)(decLng >> ((len - j - 1) * 8));
            }
            return bytArray;
        }

        /// <summary>
        /// Least significant byte first; 258 with length 2 gives {0x02,0x01}.
        /// </summary>
        public static byte[] DecLongToByteArrayReverse(ulong decLng, int length)
        {
            byte[] bytArray = new byte[length];

            for (int j = 0; j < length; j++)
            {
                bytArray[j] = (byte)(decLng >> (j * 8));
            }
            return bytArray;
        }

        /// <summary>
        /// Normalizes, drops start bytes, then left-pads or truncates to length bytes (at most 8)
        /// before a big-endian read; e.g. "0102FF", start 1, length 1 keeps "02" and returns 2. A
        /// start past the end leaves an all-zero string and returns 0.
        /// </summary>
        public static ulong HexStringToDecLong(string hexStr, int start, int length)
        {
            hexStr = CheckHexString(hexStr);
            string tempHex = "";
            if (start * 2 < hexStr.Length)
                tempHex = hexStr.Substring(start * 2, hexStr.Length - start * 2);
            if (length > 8) length = 8;
            if (length * 2 > tempHex.Length)
                tempHex = tempHex.PadLeft(length * 2, '0');
            else
                tempHex = tempHex.Substring(0, length * 2);

            byte[] bytArray = HexStringToByteArray(tempHex);

            return ByteArrayToDecLong(bytArray, 0, length);
        }

        /// <summary>
        /// Uses the same windowing as HexStringToDecLong, then ByteArrayToWGLong; e.g. "000C3039",
        /// start 0, length 4 gives 1212345.
        /// </summary>
        public static ulong HexStringToWGLong(string hexStr, int start, int length)
        {
            hexStr = CheckHexString(hexStr);
            string tempHex = "";
            if (start * 2 < hexStr.Length)
                tempHex = hexStr.Substring(start * 2, hexStr.Length - start * 2);
            if (length > 8) length = 8;
            if (length * 2 > tempHex.Length)
                tempHex = tempHex.PadLeft(length * 2, '0');
            else
                tempHex = tempHex.Substring(0, length * 2);

            byte[] bytArray = HexStringToByteArray(tempHex);

            return ByteArrayToWGLong(bytArray, 0, length);
        }

        /// <summary>
        /// e.g. "1A" with length 4 gives 26, padded to "0026"; inputs longer than 8 bytes are cut
        /// to their first 8 bytes.
        /// </summary>
        public static string HexStringToDecString(string hexStr, int length)
        {
            hexStr = CheckHexString(hexStr);
            string decStr = HexStringToDecLong(hexStr, 0, hexStr.Length / 2).ToString();
            if (length > decStr.Length)
                decStr = decStr.PadLeft(length, '0');
            return decStr;
        }

        /// <summary>
        /// Any parse failure, such as letters, a sign or overflow, gives 0.
        /// </summary>
        public static ulong DecStringToDecLong(string decStr)
        {
            ulong ret;
            try
            {
                ret = Convert.ToUInt64(decStr);
            }
            catch
            {
                ret = 0;
            }
            return ret;

        }

        /// <summary>
        /// e.g. 258 with length 2 gives "0102"; higher bytes that don't fit are dropped.
        /// </summary>
        public static string DecLongToHexString(ulong decLng, int length)
        {
            byte[] byt = DecLongToByteArray(decLng, length);
            return ByteArrayToHexString(byt).Replace(" ", "").ToUpper();
        }

        /// <summary>
        /// Unparseable decimal text becomes 0, so it gives "0000" for length 2.
        /// </summary>
        public static string DecStringToHexString(string decStr, int length)
        {
            ulong decLng = DecStringToDecLong(decStr);
            return DecLongToHexString(decLng, length);
        }

        public static string DecLongToDecString(ulong decLng)
        {
            return decLng.ToString();
        }
        #endregion

        #region --- increase/decrease functions ---
        /// <summary>
        /// Adds one in place with carry from the last byte, changing and returning the caller's
        /// array; {0x00,0xFF} becomes {0x01,0x00}, and all 0xFF wraps to all zeros.
        /// </summary>
        public static byte[] PlusByteArray(byte[] bytArray)
        {
            for (int j = bytArray.Length - 1; j >= 0; j--)
            {
                int value = bytArray[j];
                if (value + 1 == 256)
                {
                    bytArray[j] = 0;
                }
                else
                {
                    bytArray[j] = (byte)(bytArray[j] + 1);
                    break;
                }
            }
            return bytArray;
        }

        /// <summary>
        /// Subtracts one in place with borrow; {0x01,0x00} becomes {0x00,0xFF}, and all zeros wraps
        /// to all 0xFF.
        /// </summary>
        public static byte[] MinusByteArray(byte[] bytArray)
        {
            for (int j = bytArray.Length - 1; j >= 0; j--)
            {
                int value = bytArray[j];
                if (value == 0)
                {
                    bytArray[j] = 255;
                }
                else
                {
                    bytArray[j] = (byte)(bytArray[j] - 1);
                    break;
                }
            }
            return bytArray;
        }

        /// <summary>
        /// Normalizes as CheckHexString does, then increments as bytes; e.g. "0FF" is padded to
        /// "00FF" and returns "0100".
        /// </summary>
        public static string PlusHexString(string hexStr)
        {
            hexStr = hexStr.Replace(" ", "").ToUpper();
            hexStr = hexStr.Replace("-", "").ToUpper();
            if (hexStr.Length % 2 == 1)
            {
                hexStr = "0" + hexStr;
            }
            return ByteArrayToHexString(PlusByteArray(HexStringToByteArray(hexStr))).ToUpper();
        }

        /// <summary>
        /// Same normalization as PlusHexString, then decrements with borrow.
        /// </summary>
        public static string MinusHexString(string hexStr)
        {
            hexStr = hexStr.Replace(" ", "").ToUpper();
            hexStr = hexStr.Replace("-", "").ToUpper();
            if (hexStr.Length % 2 == 1)
            {
                hexStr = "0" + hexStr;
            }
            return ByteArrayToHexString(MinusByteArray(HexStringToByteArray(hexStr))).ToUpper();
        }

        /// <summary>
        /// Keeps the digit count fixed and wraps past the largest value: "099" becomes "100", "999"
        /// becomes "000". Hyphens are removed first, so "-5" counts as 5; unparseable text counts
        /// as 0.
        /// </summary>
        public static string PlusDecString(string decStr)
        {
            decStr = decStr.Replace(" ", "").ToUpper();
            decStr = decStr.Replace("-", "").ToUpper();
            int length = decStr.Length;
            ulong value;
            try
            {
                value = Convert.ToUInt64(decStr);
            }
            catch
            {
                value = 0;
            }
            if (value < (ulong)(Math.Pow(10.0, length) - 1))
                value++;
            else
                value = 0;

            return value.ToString().PadLeft(length, '0');
        }

        /// <summary>
        /// Unlike PlusDecString, nothing is stripped first. 0 or unparseable text wraps to all
        /// nines of the input width, e.g. "000" becomes "999"; "100" becomes "099".
        /// </summary>
        public static string MinusDecString(string decStr)
        {
            int length = decStr.Length;
            ulong value;
            try
            {
                value = Convert.ToUInt64(decStr);
            }
            catch
            {
                value = 0;
            }
            if (value == 0)
                value = (ulong)(Math.Pow(10.0, length) - 1);
            else
                value--;
            return value.ToString().PadLeft(length, '0');
        }
        #endregion

        /// <summary>
        /// Shallow copy: the clone and the original share the same byte arrays.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
