using System.Text;
using System.IO;

namespace Serialization
{
    /// <summary>
    /// Encodes a packet into a tag/type/length/value byte stream and decodes reply bytes back into
    /// a record.
    /// </summary>
    class PacketSerializer
    {
        /// <summary>
        /// Each field is written as one tag byte, one type byte, a 12-byte decimal length and then
        /// the value bytes. Null strings and arrays are left out entirely, while the fields with
        /// tags 6, 7, 13 and 15 are always written.
        /// </summary>
        internal static byte[] Serialize(AgentProtocol.AgentPacket packet)
        {
            MemoryStream memoryStream = new MemoryStream();
            if (packet.GetName() != null)
            {
                string fieldValue = packet.GetName();
                memoryStream.WriteByte(1);
                // Type byte 83 marks a string field; 98 marks a byte-array or small-integer field
                // and 66 a boolean one.
                memoryStream.WriteByte(83);
                // The length counts encoded bytes rather than characters, so a multi-byte
                // character in the platform's default code page makes the length larger than the
                // string's Length.
                byte[] bytes = Encoding.Default.GetBytes(fieldValue);
                int length = bytes.Length;
                memoryStream.Write(EncodeLength(length), 0, 12);
                memoryStream.Write(bytes, 0, length);
            }
            if (packet.GetLabel() != null)
            {
                string fieldValue = packet.GetLabel();
                memoryStream.WriteByte(2);
                memoryStream.WriteByte(83);
                byte[] bytes = Encoding.Default.GetBytes(fieldValue);
                int length = bytes.Length;
                memoryStream.Write(EncodeLength(length), 0, 12);
                memoryStream.Write(bytes, 0, length);
            }
            memoryStream.WriteByte(6);
            memoryStream.WriteByte(98);
            memoryStream.Write(EncodeLength(1), 0, 12);
            // The value is cast to a byte, so only its low 8 bits go out; 300, for example, is
            // sent as 44.
            memoryStream.WriteByte((byte)packet.GetVersion2());
            memoryStream.WriteByte(7);
            memoryStream.WriteByte(66);
            memoryStream.Write(EncodeLength(1), 0, 12);
            // Booleans are written as the raw bytes 1 and 0, unlike tag 15 below.
            if (packet.GetEphemeral())
            {
                memoryStream.WriteByte(1);
            }
            else
            {
                memoryStream.WriteByte(0);
            }
            if (packet.GetPayload() != null)
            {
                byte[] bytes = packet.GetPayload();
                memoryStream.WriteByte(10);
                memoryStream.WriteByte(98);
                int length = bytes.Length;
                memoryStream.Write(EncodeLength(length), 0, 12);
                memoryStream.Write(bytes, 0, length);
            }
            if (packet.GetCipherText() != null)
            {
                byte[] bytes = packet.GetCipherText();
                memoryStream.WriteByte(11);
                memoryStream.WriteByte(98);
                int length = bytes.Length;
                memoryStream.Write(EncodeLength(length), 0, 12);
                memoryStream.Write(bytes, 0, length);
            }
            if (packet.GetAuxiliaryData() != null)
            {
                byte[] bytes = packet.GetAuxiliaryData();
                memoryStream.WriteByte(12);
                memoryStream.WriteByte(98);
                int length = bytes.Length;
                memoryStream.Write(EncodeLength(length), 0, 12);
                memoryStream.Write(bytes, 0, length);
            }
            memoryStream.WriteByte(13);
            memoryStream.WriteByte(66);
            memoryStream.Write(EncodeLength(1), 0, 12);
            if (packet.GetArmored())
            {
                memoryStream.WriteByte(1);
            }
            else
            {
                memoryStream.WriteByte(0);
            }
            if (packet.GetPassphrase() != null)
            {
                string fieldValue = packet.GetPassphrase();
                memoryStream.WriteByte(16);
                memoryStream.WriteByte(83);
                byte[] bytes = Encoding.Default.GetBytes(fieldValue);
                int length = bytes.Length;
                memoryStream.Write(EncodeLength(length), 0, 12);
                memoryStream.Write(bytes, 0, length);
            }
            if (packet.GetNonce() != null)
            {
                string fieldValue = packet.GetNonce();
                memoryStream.WriteByte(17);
                memoryStream.WriteByte(83);
                byte[] bytes = Encoding.Default.GetBytes(fieldValue);
                int length = bytes.Length;
                memoryStream.Write(EncodeLength(length), 0, 12);
                memoryStream.Write(bytes, 0, length);
            }
            if (packet.GetSignature() != null)
            {
                string fieldValue = packet.GetSignature();
                memoryStream.WriteByte(18);
                memoryStream.WriteByte(83);
                byte[] bytes = Encoding.Default.GetBytes(fieldValue);
                int length = bytes.Length;
                memoryStream.Write(EncodeLength(length), 0, 12);
                memoryStream.Write(bytes, 0, length);
            }
            if (packet.GetDescription() != null)
            {
                string fieldValue = packet.GetDescription();
                memoryStream.WriteByte(19);
                memoryStream.WriteByte(83);
                byte[] bytes = Encoding.Default.GetBytes(fieldValue);
                int length = bytes.Length;
                memoryStream.Write(EncodeLength(length), 0, 12);
                memoryStream.Write(bytes, 0, length);
            }
            if (packet.GetCertificateBytes() != null)
            {
                byte[] bytes = packet.GetCertificateBytes();
                memoryStream.WriteByte(14);
                memoryStream.WriteByte(98);
                int length = bytes.Length;
                memoryStream.Write(EncodeLength(length), 0, 12);
                memoryStream.Write(bytes, 0, length);
            }
            // Tag 15 must stay last in the stream, because Deserialize stops once fewer than two
            // bytes remain.
            memoryStream.WriteByte(15);
            memoryStream.WriteByte(66);
            memoryStream.Write(EncodeLength(1), 0, 12);
            // This flag goes out as the ASCII digits '1' (49) and '0' (48), not as raw 1 and 0.
            if (packet.GetCompressed())
            {
                memoryStream.WriteByte(49);
            }
            else
            {
                memoryStream.WriteByte(48);
            }
            return memoryStream.ToArray();
        }
        /// <summary>
        /// Produces exactly 12 bytes for any non-negative length: 5 becomes "000000000005". A
        /// negative length gives 13 characters, but only 12 are written.
        /// </summary>
        private static byte[] EncodeLength(int length)
        {
            string s = length.ToString("D12");
            return Encoding.Default.GetBytes(s);
        }
        /// <summary>
        /// Rejects a declared length that is negative or runs past the end of the buffer, before
        /// any buffer of that size is allocated.
        /// </summary>
        private static int CheckLength(MemoryStream stream, int length)
        {
            if (length < 0 || length > stream.Length - stream.Position)
            {
                throw new InvalidDataException("Invalid field length: " + length);
            }
            return length;
        }
        /// <summary>
        /// Reads fields in any order until fewer than two bytes remain; when a tag repeats, the
        /// later value overwrites the earlier one.
        /// </summary>
        internal static ScanRecords.ScanRecord Deserialize(byte[] data)
        {
            MemoryStream memoryStream = new MemoryStream(data);
            ScanRecords.ScanRecord record = new ScanRecords.ScanRecord();
            // The loop runs while at least two bytes remain, so a single trailing byte is ignored.
            while (memoryStream.Position < data.Length - 1)
            {
                byte tag = (byte)memoryStream.ReadByte();
                switch (tag)
                {
                    case 1:
                        {
                            // The type byte is skipped and not checked; each tag decides on its
                            // own how its value is read.
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            // int.Parse throws FormatException if the 12 bytes are not decimal
                            // digits, and OverflowException if the value does not fit in an int.
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetName(value);
                            break;
                        }
                    case 2:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetLabel(value);
                            break;
                        }
                    case 4:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            // The version under tag 4 arrives as decimal text and is parsed, so
                            // text that is not a number throws.
                            int value = int.Parse(Encoding.Default.GetString(buffer));
                            record.SetVersion(value);
                            break;
                        }
                    case 5:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetTag(value);
                            break;
                        }
                    case 6:
                        {
                            // Fixed one-byte fields skip their length prefix and read exactly one
                            // byte, whatever length is declared. At the end of the stream ReadByte
                            // returns -1, which is stored as is.
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int value = memoryStream.ReadByte();
                            record.SetVersion2(value);
                            break;
                        }
                    case 7:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int value = memoryStream.ReadByte();
                            // Only the raw byte 1 counts as true here; tag 15 is written as
                            // '1'/'0' but has no case of its own, so the default branch reads it
                            // and discards it.
                            record.SetEphemeral(value == 1);
                            break;
                        }
                    case 10:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            record.SetPayload(buffer);
                            break;
                        }
                    case 11:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            record.SetCipherText(buffer);
                            break;
                        }
                    case 12:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            record.SetAuxiliaryData(buffer);
                            break;
                        }
                    case 13:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int value = memoryStream.ReadByte();
                            record.SetArmored(value == 1);
                            break;
                        }
                    case 14:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            record.SetCertificateBytes(buffer);
                            break;
                        }
                    case 16:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetPassphrase(value);
                            break;
                        }
                    case 17:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetNonce(value);
                            break;
                        }
                    case 18:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetSignature(value);
                            break;
                        }
                    case 19:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetDescription(value);
                            break;
                        }
                    case 20:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetTitle(value);
                            break;
                        }
                    case 21:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetAuthor(value);
                            break;
                        }
                    case 22:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetSource(value);
                            break;
                        }
                    case 23:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetStartOffset(value);
                            break;
                        }
                    case 24:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetEndOffset(value);
                            break;
                        }
                    case 25:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetCategory(value);
                            break;
                        }
                    case 26:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetLocation(value);
                            break;
                        }
                    case 27:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetVersion(value);
                            break;
                        }
                    case 28:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetChecksum(value);
                            break;
                        }
                    case 29:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetTag2(value);
                            break;
                        }
                    case 30:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetNotes(value);
                            break;
                        }
                    // Unknown tags are read as length-prefixed values and skipped, so a new field
                    // does not break the reader.
                    default:
                        {
                            memoryStream.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            memoryStream.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(memoryStream, length)];
                            memoryStream.Read(buffer, 0, length);
                            break;
                        }
                }
            }
            return record;
        }
    }
}
