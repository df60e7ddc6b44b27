/*
 * Encodes a packet as a flat sequence of fields and decodes such bytes into a scan record. Each
 * field is a tag byte, a type byte, a 12-digit zero-padded decimal length in Encoding.Default,
 * then that many value bytes. Serialize writes tags in a fixed order and omits null strings and
 * arrays, while Deserialize takes fields in whatever order they arrive, keyed on the tag, and
 * skips unknown ones by their length. Both sides must share the same Encoding.Default code page,
 * since lengths count encoded bytes rather than characters.
 */
using System.Text;
using System.IO;

namespace Serialization
{
    class PacketSerializer
    {
        /// <summary>
        /// Builds the whole packet in a MemoryStream and returns its bytes; the field order is 1,
        /// 2, 6, 7, 10, 11, 12, 13, 16, 17, 18, 19, 14, 15, with 6, 7, 13 and 15 always present.
        /// </summary>
        internal static byte[] Serialize(AgentProtocol.AgentPacket packet)
        {
            MemoryStream output = new MemoryStream();
            // A null name writes nothing at all, while an empty name still writes tag, type and
            // length 000000000000 with no value bytes.
            if (packet.GetName() != null)
            {
                string fieldValue = packet.GetName();
                output.WriteByte(1);
                output.WriteByte(83);
                // The length comes from the encoded bytes, not the string, so characters that
                // encode to more than one byte each give a length above the character count.
                byte[] bytes = Encoding.Default.GetBytes(fieldValue);
                int length = bytes.Length;
                // D12 pads any non-negative int to 12 digits, so writing exactly 12 bytes covers
                // the whole length field; 5 value bytes give 000000000005.
                output.Write(EncodeLength(length), 0, 12);
                output.Write(bytes, 0, length);
            }
            if (packet.GetLabel() != null)
            {
                string fieldValue = packet.GetLabel();
                output.WriteByte(2);
                output.WriteByte(83);
                byte[] bytes = Encoding.Default.GetBytes(fieldValue);
                int length = bytes.Length;
                output.Write(EncodeLength(length), 0, 12);
                output.Write(bytes, 0, length);
            }
            // The version field is always written, with length 1 and a single value byte.
            output.WriteByte(6);
            output.WriteByte(98);
            output.Write(EncodeLength(1), 0, 12);
            // The cast keeps only the low 8 bits, so a Version2 of 300 is written as 44 and read
            // back as 44.
            output.WriteByte((byte)packet.GetVersion2());
            output.WriteByte(7);
            output.WriteByte(66);
            output.Write(EncodeLength(1), 0, 12);
            // Written as one byte, 1 for true and 0 for false, which matches the value == 1 test
            // in Deserialize.
            if (packet.GetEphemeral())
            {
                output.WriteByte(1);
            }
            else
            {
                output.WriteByte(0);
            }
            // Byte-array fields are written as they are with no text encoding; an empty array
            // gives a zero length and no value bytes.
            if (packet.GetPayload() != null)
            {
                byte[] bytes = packet.GetPayload();
                output.WriteByte(10);
                output.WriteByte(98);
                int length = bytes.Length;
                output.Write(EncodeLength(length), 0, 12);
                output.Write(bytes, 0, length);
            }
            if (packet.GetCipherText() != null)
            {
                byte[] bytes = packet.GetCipherText();
                output.WriteByte(11);
                output.WriteByte(98);
                int length = bytes.Length;
                output.Write(EncodeLength(length), 0, 12);
                output.Write(bytes, 0, length);
            }
            if (packet.GetAuxiliaryData() != null)
            {
                byte[] bytes = packet.GetAuxiliaryData();
                output.WriteByte(12);
                output.WriteByte(98);
                int length = bytes.Length;
                output.Write(EncodeLength(length), 0, 12);
                output.Write(bytes, 0, length);
            }
            // Tag 13 is always written like tag 7, with length 1 and a 1 or 0 byte.
            output.WriteByte(13);
            output.WriteByte(66);
            output.Write(EncodeLength(1), 0, 12);
            if (packet.GetArmored())
            {
                output.WriteByte(1);
            }
            else
            {
                output.WriteByte(0);
            }
            // String fields 16 to 19 follow the same layout as the name field, encoded with
            // Encoding.Default.
            if (packet.GetPassphrase() != null)
            {
                string fieldValue = packet.GetPassphrase();
                output.WriteByte(16);
                output.WriteByte(83);
                byte[] bytes = Encoding.Default.GetBytes(fieldValue);
                int length = bytes.Length;
                output.Write(EncodeLength(length), 0, 12);
                output.Write(bytes, 0, length);
            }
            if (packet.GetNonce() != null)
            {
                string fieldValue = packet.GetNonce();
                output.WriteByte(17);
                output.WriteByte(83);
                byte[] bytes = Encoding.Default.GetBytes(fieldValue);
                int length = bytes.Length;
                output.Write(EncodeLength(length), 0, 12);
                output.Write(bytes, 0, length);
            }
            if (packet.GetSignature() != null)
            {
                string fieldValue = packet.GetSignature();
                output.WriteByte(18);
                output.WriteByte(83);
                byte[] bytes = Encoding.Default.GetBytes(fieldValue);
                int length = bytes.Length;
                output.Write(EncodeLength(length), 0, 12);
                output.Write(bytes, 0, length);
            }
            if (packet.GetDescription() != null)
            {
                string fieldValue = packet.GetDescription();
                output.WriteByte(19);
                output.WriteByte(83);
                byte[] bytes = Encoding.Default.GetBytes(fieldValue);
                int length = bytes.Length;
                output.Write(EncodeLength(length), 0, 12);
                output.Write(bytes, 0, length);
            }
            // The certificate bytes go out as tag 14 after tags 16 to 19, so tags are not
            // ascending on the wire; Deserialize does not depend on their order.
            if (packet.GetCertificateBytes() != null)
            {
                byte[] bytes = packet.GetCertificateBytes();
                output.WriteByte(14);
                output.WriteByte(98);
                int length = bytes.Length;
                output.Write(EncodeLength(length), 0, 12);
                output.Write(bytes, 0, length);
            }
            output.WriteByte(15);
            output.WriteByte(66);
            output.Write(EncodeLength(1), 0, 12);
            // Unlike tags 7 and 13, this flag is written as 49 or 48, and Deserialize has no case
            // for tag 15, so its default branch reads and discards it.
            if (packet.GetCompressed())
            {
                output.WriteByte(49);
            }
            else
            {
                output.WriteByte(48);
            }
            // ToArray copies only the bytes written, not the stream's whole internal buffer.
            return output.ToArray();
        }
        /// <summary>
        /// Formats the length as a 12-digit zero-padded decimal string and encodes it; 1 becomes
        /// 000000000001 and 1234 becomes 000000001234.
        /// </summary>
        private static byte[] EncodeLength(int length)
        {
            string lengthText = length.ToString("D12");
            return Encoding.Default.GetBytes(lengthText);
        }
        /// <summary>
        /// Checks a parsed length against the bytes left after the current position and returns it
        /// unchanged, so the caller can size its buffer in the same expression. Example: a 40-byte
        /// stream at position 28 has 12 bytes left, so a length of 12 passes and 13 throws
        /// InvalidDataException. A negative length, which int.Parse accepts from text such as
        /// -00000000001, is rejected too.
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
        /// Reads fields and fills a new ScanRecord through its setters; a tag seen twice overwrites
        /// the earlier value, and tags Serialize never writes, such as 4, 5 and 20 to 30, are also
        /// accepted.
        /// </summary>
        internal static ScanRecords.ScanRecord Deserialize(byte[] data)
        {
            // Reads straight from the caller's array; an empty or one-byte array skips the loop
            // and returns an empty record.
            MemoryStream input = new MemoryStream(data);
            ScanRecords.ScanRecord record = new ScanRecords.ScanRecord();
            // The loop stops once one byte or fewer remains, so a lone trailing byte is never read
            // as a tag; output from Serialize ends right after the tag 15 value byte, which leaves
            // the position at the end.
            while (input.Position < data.Length - 1)
            {
                // At least two bytes remain here, so ReadByte cannot return -1 and the cast always
                // sees a real byte.
                byte tag = (byte)input.ReadByte();
                switch (tag)
                {
                    case 1:
                        {
                            // The type byte is skipped without being checked; each case decides
                            // from the tag alone how to read the value.
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            // Reads the 12-byte decimal length written by EncodeLength; int.Parse
                            // then turns text such as 000000000007 into 7, throws FormatException
                            // on text that is not a number, and throws OverflowException above
                            // int.MaxValue.
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            // CheckLength runs before the allocation, so a length larger than the
                            // remaining input throws instead of allocating a buffer that large.
                            byte[] buffer = new byte[CheckLength(input, length)];
                            // Because CheckLength made sure that many bytes remain, this read from
                            // the MemoryStream fills the whole buffer.
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetName(value);
                            break;
                        }
                    case 2:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            // Tag 2 fills the label the same way tag 1 fills the name.
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetLabel(value);
                            break;
                        }
                    case 4:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            // Tag 4 carries its version as decimal text, so a version of 12
                            // arrives as length 2 and the two digit bytes; non-numeric text throws
                            // FormatException.
                            int value = int.Parse(Encoding.Default.GetString(buffer));
                            record.SetVersion(value);
                            break;
                        }
                    case 5:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetTag(value);
                            break;
                        }
                    case 6:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            // The length field is read only to move past it; the value is always
                            // the single next byte, matching the length 1 written by Serialize.
                            input.Read(lengthBytes, 0, 12);
                            // ReadByte gives 0 to 255, or -1 if the input ends right after the
                            // length field.
                            int value = input.ReadByte();
                            record.SetVersion2(value);
                            break;
                        }
                    case 7:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            // As for tag 6, the 12 length bytes are read only to move past them.
                            input.Read(lengthBytes, 0, 12);
                            int value = input.ReadByte();
                            // Only the byte value 1 counts as true; 0 or any other byte, including
                            // the -1 returned at the end of input, sets false.
                            record.SetEphemeral(value == 1);
                            break;
                        }
                    case 10:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            // The buffer itself is handed to the record and holds exactly length
                            // bytes; a zero length gives an empty array rather than null.
                            record.SetPayload(buffer);
                            break;
                        }
                    case 11:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            // Tags 11 and 12 likewise hand their raw buffers to the record.
                            record.SetCipherText(buffer);
                            break;
                        }
                    case 12:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            record.SetAuxiliaryData(buffer);
                            break;
                        }
                    case 13:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int value = input.ReadByte();
                            // Same single-byte flag rule as tag 7.
                            record.SetArmored(value == 1);
                            break;
                        }
                    case 14:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            record.SetCertificateBytes(buffer);
                            break;
                        }
                    case 16:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            // Tags 16 to 19 decode back to strings with Encoding.Default, so text
                            // encoded under a different default code page may not round-trip.
                            record.SetPassphrase(value);
                            break;
                        }
                    case 17:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetNonce(value);
                            break;
                        }
                    case 18:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetSignature(value);
                            break;
                        }
                    case 19:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetDescription(value);
                            break;
                        }
                    // Tags 20 to 30 use the same string layout, though Serialize writes none of
                    // them.
                    case 20:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetTitle(value);
                            break;
                        }
                    case 21:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            // Each of these cases reads the full length, so an empty value arrives
                            // as an empty string.
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetAuthor(value);
                            break;
                        }
                    case 22:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetSource(value);
                            break;
                        }
                    case 23:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetStartOffset(value);
                            break;
                        }
                    case 24:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetEndOffset(value);
                            break;
                        }
                    case 25:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetCategory(value);
                            break;
                        }
                    case 26:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetLocation(value);
                            break;
                        }
                    case 27:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            // Tag 27 calls the SetVersion overload taking the text itself, while
                            // tag 4 parses a number first, so the record can receive the version
                            // in two forms.
                            record.SetVersion(value);
                            break;
                        }
                    case 28:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetChecksum(value);
                            break;
                        }
                    case 29:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetTag2(value);
                            break;
                        }
                    case 30:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            string value = Encoding.Default.GetString(buffer);
                            record.SetNotes(value);
                            break;
                        }
                    // Unknown tags, including 3, 8, 9 and 15, are skipped by parsing their length
                    // and reading past the value, which keeps the position on the next tag; a
                    // skipped value still has to pass CheckLength.
                    default:
                        {
                            input.ReadByte();
                            byte[] lengthBytes = new byte[12];
                            input.Read(lengthBytes, 0, 12);
                            int length = int.Parse(Encoding.Default.GetString(lengthBytes));
                            byte[] buffer = new byte[CheckLength(input, length)];
                            input.Read(buffer, 0, length);
                            break;
                        }
                }
            }
            // Fields that never appeared keep whatever defaults ScanRecord gives them.
            return record;
        }
    }
}
