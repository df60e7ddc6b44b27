/*
 * Decrypts payloads stored inside a text container, where each encrypted payload follows a marker
 * string, and writes the plaintext to an output file. The key is derived by the Windows CryptoAPI
 * from a hash of a password. The public DecryptFile entry point chooses a route by algorithm and
 * index: index -1 goes to DecryptLegacyFile, other indexes go to the index-aware DecryptFile
 * overload, and other algorithms go to DecryptAndHashFile; the first two routes return the SHA-1
 * hash of the output. The single-output routines read the payload in 1024-byte chunks, decrypt
 * each chunk, carry up to two trailing bytes into the next write, and finish when a terminator
 * character is met. DecryptFileEx splits lists of output paths and passwords on ContainerName and
 * decrypts one payload per part, after checking an existing output against hashes stored in the
 * source XML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using NorvoBex.Bizlogic;
using System.Runtime.CompilerServices;
using NorvoBex;

namespace CertificateTbFiles
{
    /// <summary>
    /// 加密数据库中的文件操作相关
    /// </summary>
    abstract partial class TbFileBuilder : CABase
    {
        /// <summary>
        /// Gets the ICreateTBFile implementation that EpNetFileFactory selects for these parameters
        /// and calls its Create with this builder as the first argument; the RtnMsg it produces is
        /// returned unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override NorvoBex.TBFile.RtnMsg CreateTBFile(Dictionary<string, string> param)
        {
            NorvoBex.TBFile.ICreateTBFile factory = NorvoBex.Bizlogic.EpNetFileFactory.GetTBFileFactory(param);
            NorvoBex.TBFile.RtnMsg result = factory.Create(this, param);
            return result;
        }

        /// <summary>
        /// For the TripDes value, returns the SHA-1 hash of the decrypted output, or an empty
        /// string when decryption fails; totalEncFiles is only passed on in the default branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DecryptFile(string encFilePath, string decFilePath, string password, AlvorioCAType.EpCreateTBFileAlgorithm algorithm, int encIndex, int totalEncFiles)
        {
            switch (algorithm)
            {
                case AlvorioCAType.EpCreateTBFileAlgorithm.TripDes:
                    {
                        // Index -1 means a container with a single payload, handled by
                        // DecryptLegacyFile; any other index goes through the overload that
                        // locates the payload by index.
                        if (encIndex == -1)
                        {
                            string outputFile = decFilePath;
                            // An empty decFilePath means only the hash is wanted: a temporary path
                            // is built from encFilePath, the index and a resource suffix (for
                            // "data.tb" and index -1 it starts with "data.tb-1"), and that file is
                            // deleted after hashing.
                            if (decFilePath == "")
                            {
                                outputFile = encFilePath + encIndex + LocalizedResources.TextResources.tBpGVyvFAV(6700);
                            }
                            bool decrypted = DecryptLegacyFile(encFilePath, outputFile, password);
                            string fileHash = "";
                            if (decrypted)
                            {
                                // Hashing only happens on success, so a failed decryption leaves
                                // the returned hash empty.
                                fileHash = ComFunction.HashFile(outputFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                                if (decFilePath == "")
                                {
                                    System.IO.File.Delete(outputFile);
                                }
                            }
                            return fileHash;
                        }
                        string indexedOutputFile = decFilePath;
                        if (decFilePath == "")
                        {
                            indexedOutputFile = encFilePath + encIndex + LocalizedResources.TextResources.tBpGVyvFAV(6700);
                        }
                        // An existing output is removed first because the indexed overload, when
                        // decFile already exists, hashes it and compares the result with values
                        // stored in the source XML; deleting it here makes that overload go
                        // straight to decryption.
                        if (System.IO.File.Exists(indexedOutputFile))
                        {
                            System.IO.File.Delete(indexedOutputFile);
                        }
                        // sealSn is passed empty; the indexed overload never reads it.
                        bool indexedDecrypted = DecryptFile(encFilePath, indexedOutputFile, password, "", encIndex);
                        string indexedHash = "";
                        if (indexedDecrypted)
                        {
                            indexedHash = ComFunction.HashFile(indexedOutputFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                            if (decFilePath == "")
                            {
                                System.IO.File.Delete(indexedOutputFile);
                            }
                        }
                        return indexedHash;
                    }
                default:
                    {
                        // Every other algorithm, together with totalEncFiles, is handled by
                        // DecryptAndHashFile.
                        return DecryptAndHashFile(encFilePath, password, encIndex, totalEncFiles, algorithm);
                    }
            }
        }

        /// <summary>
        /// Forwards to DecryptLegacyFile and ignores sealSn.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("不要用这个代码了,但是注意线程安全，所有不要用static")]
        public override bool DecryptFile(string sourceFile, string decFile, string password, string sealSn)
        {
            return DecryptLegacyFile(sourceFile, decFile, password);
        }

        /// <summary>
        /// Decrypts the one payload that starts 13 characters after a marker in the first 1024
        /// bytes and ends at the first '&lt;'. Returns true only when that terminator is reached.
        /// An empty argument, a missing marker, a failed key derivation or reaching end of file
        /// without the terminator all give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("不应该用这个了以后")]
        bool DecryptLegacyFile(string sourceFile, string decFile, string password)
        {
            // Progress starts at 0 and is raised to 10 once the payload offset is known.
            NorvoBex.CABase.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(6712), 0);
            if (string.IsNullOrEmpty(sourceFile))
            {
                return false;
            }
            if (string.IsNullOrEmpty(decFile))
            {
                return false;
            }
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            FileStream outStream = null;
            FileStream inStream = null;
            // The source is opened before any key work, so every later return path closes it.
            inStream = File.Open(sourceFile, FileMode.Open, FileAccess.Read);

            nint provider = IntPtr.Zero;
            // Tries the primary provider type with no flags, then with the new-keyset,
            // machine-keyset and silent flags, and finally the fallback provider type with the
            // silent flag; the chain stops at the first call that returns true.
            if (!CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, 0))
            {
                if (!CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, AcquireFlagNewKeyset))
                {
                    if (!CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, AcquireFlagMachineKeyset))
                    {
                        if (!CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, AcquireFlagSilent))
                        {
                            CryptAcquireContextW(ref provider, null, null, FallbackProviderType, AcquireFlagSilent);
                        }
                    }
                }
            }
            if (provider == IntPtr.Zero)
            {
                inStream.Close();
            }
            nint hash = IntPtr.Zero;
            nint key = IntPtr.Zero;
            // The key is derived by hashing the password bytes with HashAlgorithmId and turning
            // that hash into a KeyAlgorithmId key; the hash object is destroyed right after
            // CryptDeriveKey because the key no longer depends on it.
            CryptCreateHash(provider, HashAlgorithmId, 0, 0, ref hash);
            // Each character is narrowed to its low byte: 'A' (0x41) stays 0x41, while U+4E2D
            // becomes 0x2D. Only the low 8 bits of each character reach the hash.
            byte[] passwordBytes = new byte[password.Length];
            for (int index = 0; index < password.Length; index++)
            {
                passwordBytes[index] = (byte)password[index];
            }
            CryptHashData(hash, passwordBytes, (uint)passwordBytes.Length, 0);
            CryptDeriveKey(provider, KeyAlgorithmId, hash, 0, ref key);
            CryptDestroyHash(hash);
            hash = IntPtr.Zero;
            if (key == IntPtr.Zero)
            {
                CryptReleaseContext(provider, 0);
                inStream.Close();
                return false;
            }
            // The buffer is 1200 bytes but every read asks for at most 1024; this first read only
            // fills the header used to find the marker.
            byte[] buffer = new byte[1200];
            inStream.Read(buffer, 0, 1024);
            string text = UTF8Encoding.UTF8.GetString(buffer);
            // IndexOf returns -1 when the marker is absent, which becomes 12 after adding 13, so
            // the start < 13 test catches a missing marker; a marker at index 40 puts the payload
            // at offset 53.
            int start = text.IndexOf(LocalizedResources.TextResources.tBpGVyvFAV(2696)) + 13;
            if (start < 13)
            {
                buffer = null;
                CryptDestroyKey(key);
                CryptReleaseContext(provider, 0);
                inStream.Close();
                return false;
            }
            // Seeking to the absolute offset discards the header bytes already read, so the first
            // chunk in the loop begins exactly at the payload.
            inStream.Seek(start, SeekOrigin.Begin);
            // FileMode.Create replaces any existing output file.
            outStream = File.Open(decFile, FileMode.Create, FileAccess.Write);

            // plain receives each decoded and decrypted chunk; pendingFirst and pendingSecond hold
            // bytes kept back from the end of the previous chunk, and zero means nothing is
            // pending.
            byte[] plain = new byte[776];
            byte pendingFirst = 0;
            byte pendingSecond = 0;
            NorvoBex.CABase.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(6744), 10);
            int blockCount = 0;
            while (true)
            {
                int length = inStream.Read(buffer, 0, 1024);
                // Progress maps the read position onto 10 to 100 percent. Position 5000 of 10000
                // bytes gives 5000 * 90 / 10000 + 10 = 55. The bar is refreshed on the first chunk
                // and then every 50th, and Split('.')[0] drops the fraction from the text, so 55.5
                // shows as 55.
                decimal position = new decimal(inStream.Position);
                decimal percent = (position * 90 / inStream.Length) + (10);
                if (blockCount % 50 == 0)
                    CABase.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(6776) + percent.ToString().Split('.')[0] + LocalizedResources.TextResources.tBpGVyvFAV(2848), percent);
                blockCount++;
                // A read of 0 means end of file with no terminator found, which leads to the false
                // return after the loop.
                if (length == 0)
                    break;
                // The chunk is scanned for the first '<', which marks the end of the payload.
                start = -1;
                for (int index = 0; index < buffer.Length; index++)
                {
                    if (buffer[index] == '<')
                    {
                        start = index;
                        break;
                    }
                }
                bool isEncryptEnd = false;
                // No terminator in this chunk: one byte is peeked and the position is restored. If
                // that next byte is '<', this chunk is the last one. If nothing could be read,
                // nextByte[0] stays 0 and the chunk is treated as a middle chunk.
                if (start < 0)
                {
                    byte[] nextByte = new byte[1];
                    int nextRead = inStream.Read(nextByte, 0, 1);
                    if (nextRead != 0)
                    {
                        inStream.Seek(-1, SeekOrigin.Current);
                    }
                    if (nextByte[0] == '<')
                    {
                        isEncryptEnd = true;
                    }
                    nextByte = null;
                }
                else
                {
                    // Only the text before the terminator is kept and turned back into bytes; the
                    // byte index found above is used as a character index, which lines up while
                    // the preceding bytes are single-byte UTF-8.
                    text = UTF8Encoding.UTF8.GetString(buffer);
                    text = text.Substring(0, start);
                    buffer = UTF8Encoding.UTF8.GetBytes(text);
                }
                // Final chunk: it is decrypted with the final flag set so CryptDecrypt treats it
                // as the last block, pending bytes are written before it, and all handles and
                // streams are released before returning true.
                if (start >= 0 || isEncryptEnd)
                {
                    // Math.Min caps the decode length at the truncated buffer size: a terminator
                    // at index 300 of a 1024-byte read decodes only 300 bytes.
                    length = NorvoBex.ComFunction.Base64Dec(buffer, plain, Math.Min(length, buffer.Length), 0);
                    CryptDecrypt(key, IntPtr.Zero, true, 0, plain, ref length);
                    // Bytes kept back from the previous chunk are written first; pendingSecond is
                    // only written together with pendingFirst.
                    if (pendingFirst != 0)
                    {
                        outStream.WriteByte(pendingFirst);
                    }
                    if (pendingFirst != 0 && pendingSecond != 0)
                    {
                        outStream.WriteByte(pendingSecond);
                    }
                    outStream.Write(plain, 0, length);
                    plain = null;
                    buffer = null;
                    CryptDestroyKey(key);
                    CryptReleaseContext(provider, 0);
                    inStream.Close();
                    outStream.Close();
                    string.Format(LocalizedResources.TextResources.tBpGVyvFAV(6810));
                    return true;
                }
                // Middle chunk: decrypted with the final flag cleared, so the CryptoAPI key keeps
                // its chaining state for the next chunk.
                length = NorvoBex.ComFunction.Base64Dec(buffer, plain, length, 0);
                CryptDecrypt(key, IntPtr.Zero, false, 0, plain, ref length);
                if (pendingFirst != 0)
                {
                    outStream.WriteByte(pendingFirst);
                }
                if (pendingFirst != 0 && pendingSecond != 0)
                {
                    outStream.WriteByte(pendingSecond);
                }
                // Counts consecutive bytes with the high bit set, scanning backwards from
                // plain[length + 1] and stopping above index 1, so at most length bytes are
                // examined.
                int highBitCount = 0;
                for (int index = length + 1; index > 1; index -= 1)
                {
                    if ((plain[index] & 0x80) == 0)
                    {
                        break;
                    }
                    highBitCount++;
                }
                // The count modulo 3 decides how many trailing bytes are kept back. Four high-bit
                // bytes give remainder 1, so plain[length + 1] goes to pendingSecond and length -
                // 1 bytes are written. Five give remainder 2, which keeps plain[length] and
                // plain[length + 1] and writes length - 2. A multiple of 3, including 0, clears
                // both and writes everything.
                int heldBack = 0;
                int remainder = highBitCount % 3;
                if (remainder == 0)
                {
                    pendingSecond = 0;
                    pendingFirst = 0;
                    heldBack = 0;
                }
                else if (remainder == 1)
                {
                    pendingSecond = plain[length + 1];
                    pendingFirst = 0;
                    heldBack = 1;
                }
                else
                {
                    pendingSecond = plain[length + 1];
                    pendingFirst = plain[length];
                    heldBack = 2;
                }
                outStream.Write(plain, 0, length - heldBack);
            }
            // Reached only when the input ends without a terminator; progress is set to 100 and
            // resources are released, but the result is false.
            NorvoBex.CABase.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(6844), 100);
            LogInfo(LocalizedResources.TextResources.tBpGVyvFAV(6882));
            plain = null;
            buffer = null;
            CryptDestroyKey(key);
            CryptReleaseContext(provider, 0);
            inStream.Close();
            outStream.Close();
            return false;
        }

        /// <summary>
        /// Works like DecryptLegacyFile but selects the payload by encIndex. Index 0 starts 13
        /// characters after the marker and ends at '*'. Any other index starts 5 characters after
        /// the first ContainerName that follows the marker and ends at '&lt;'. An existing decFile
        /// is checked against the source XML first, and sealSn is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("以后不要用了")]
        internal override bool DecryptFile(string sourceFile, string decFile, string password, string sealSn, int encIndex)
        {
            NorvoBex.CABase.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(6712), 0);
            // When the output already exists, its SHA-1 hash and the HashString value of the
            // password are compared with values stored in the source XML. Any mismatch returns
            // false, while a match still goes on to decrypt and overwrite the file.
            if (System.IO.File.Exists(decFile))
            {
                string fileHash = NorvoBex.ComFunction.HashFile(decFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                using (XmlReader reader = XmlReader.Create(sourceFile))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals(LocalizedResources.TextResources.tBpGVyvFAV(3604)))
                        {
                            // The element text holds two parts split on a resource separator: file
                            // hashes first, password hashes second. Each part is split again on
                            // ContainerName; index 0 takes the first entry and every other index
                            // takes the second.
                            string token = reader.ReadInnerXml();
                            string hashPart = token.Split(new string[] { LocalizedResources.TextResources.tBpGVyvFAV(3594) }, StringSplitOptions.None)[0];
                            string passwordPart = token.Split(new string[] { LocalizedResources.TextResources.tBpGVyvFAV(3594) }, StringSplitOptions.None)[1];
                            string passwordHash = NorvoBex.ComFunction.HashString(password);
                            string expectedHash = "";
                            string expectedPasswordHash = "";
                            if (encIndex == 0)
                            {
                                expectedHash = hashPart.Split(new string[] { ContainerName }, StringSplitOptions.None)[0];
                                expectedPasswordHash = passwordPart.Split(new string[] { ContainerName }, StringSplitOptions.None)[0];
                            }
                            else
                            {
                                expectedHash = hashPart.Split(new string[] { ContainerName }, StringSplitOptions.None)[1];
                                expectedPasswordHash = passwordPart.Split(new string[] { ContainerName }, StringSplitOptions.None)[1];
                            }
                            // Each mismatch is logged on its own before the combined test returns
                            // false, so both can appear in the log for one call.
                            if (expectedHash != fileHash)
                            {
                                LogInfo(LocalizedResources.TextResources.tBpGVyvFAV(6908));
                            }
                            if (passwordHash != expectedPasswordHash)
                            {
                                LogInfo(LocalizedResources.TextResources.tBpGVyvFAV(6938));
                            }
                            if (expectedHash != fileHash || passwordHash != expectedPasswordHash)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            // File.Exists returns false for a null or empty path, so for such paths the hash check
            // above is skipped and these tests reject the call.
            if (string.IsNullOrEmpty(sourceFile))
            {
                return false;
            }
            if (string.IsNullOrEmpty(decFile))
            {
                return false;
            }
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            FileStream outStream = null;
            FileStream inStream = null;
            LogInfo(LocalizedResources.TextResources.tBpGVyvFAV(6962) + sourceFile);
            inStream = File.Open(sourceFile, FileMode.Open, FileAccess.Read);

            // Same provider chain as in DecryptLegacyFile, stopping at the first call that
            // succeeds.
            nint provider = IntPtr.Zero;
            if (!CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, 0))
            {
                if (!CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, AcquireFlagNewKeyset))
                {
                    if (!CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, AcquireFlagMachineKeyset))
                    {
                        if (!CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, AcquireFlagSilent))
                        {
                            CryptAcquireContextW(ref provider, null, null, FallbackProviderType, AcquireFlagSilent);
                        }
                    }
                }
            }
            if (provider == IntPtr.Zero)
            {
                LogInfo(LocalizedResources.TextResources.tBpGVyvFAV(6982));
                inStream.Close();
            }
            nint hash = IntPtr.Zero;
            nint key = IntPtr.Zero;
            // The key is derived from the low bytes of the password exactly as in
            // DecryptLegacyFile, so the same password gives the same key in both routines.
            CryptCreateHash(provider, HashAlgorithmId, 0, 0, ref hash);
            byte[] passwordBytes = new byte[password.Length];
            for (int index = 0; index < password.Length; index++)
            {
                passwordBytes[index] = (byte)password[index];
            }
            CryptHashData(hash, passwordBytes, (uint)passwordBytes.Length, 0);
            CryptDeriveKey(provider, KeyAlgorithmId, hash, 0, ref key);
            CryptDestroyHash(hash);
            hash = IntPtr.Zero;
            if (key == IntPtr.Zero)
            {
                CryptReleaseContext(provider, 0);
                inStream.Close();
                return false;
            }
            byte[] buffer = new byte[1200];
            inStream.Read(buffer, 0, 1024);
            string text = UTF8Encoding.UTF8.GetString(buffer);
            // content is sized to the whole file and filled only for non-zero indexes, where the
            // marker and separator are searched over the full text rather than the first 1024
            // bytes.
            byte[] content = new byte[inStream.Length];
            int start;
            if (encIndex == 0)
            {
                inStream.Seek(0, SeekOrigin.Begin);
                // For index 0, a missing marker gives -1 + 13 = 12, which fails the < 13 test.
                start = text.IndexOf(LocalizedResources.TextResources.tBpGVyvFAV(2696)) + 13;
                if (start < 13)
                {
                    buffer = null;
                    CryptDestroyKey(key);
                    CryptReleaseContext(provider, 0);
                    inStream.Close();
                    return false;
                }
            }
            else
            {
                inStream.Seek(0, SeekOrigin.Begin);
                inStream.Read(content, 0, content.Length);
                string contentText = UTF8Encoding.UTF8.GetString(content);
                start = contentText.IndexOf(LocalizedResources.TextResources.tBpGVyvFAV(2696));
                // A missing marker is forced to -1. Otherwise the first ContainerName after the
                // marker is found and 5 is added, so a missing separator gives -1 + 5 = 4, which
                // the < 5 test rejects along with a missing marker.
                start = start < 0 ? -1 : contentText.IndexOf(ContainerName, start) + 5;
                if (start < 5)
                {
                    buffer = null;
                    CryptDestroyKey(key);
                    CryptReleaseContext(provider, 0);
                    inStream.Close();
                    return false;
                }
            }
            // Both branches rewound to the start, so this seek moves the stream to the absolute
            // payload offset.
            inStream.Seek(start, SeekOrigin.Begin);
            LogInfo(LocalizedResources.TextResources.tBpGVyvFAV(7002) + decFile);
            // FileMode.Create truncates any existing output, including one that just passed the
            // hash check.
            outStream = File.Open(decFile, FileMode.Create, FileAccess.Write);

            int length;
            byte[] plain = new byte[776];
            byte pendingFirst = 0;
            byte pendingSecond = 0;
            NorvoBex.CABase.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(6744), 10);
            int blockCount = 0;
            while (true)
            {
                length = inStream.Read(buffer, 0, 1024);
                decimal position = new decimal(inStream.Position);
                // Progress is computed as in DecryptLegacyFile: 10 plus 90 times the fraction of
                // the file read, shown every 50th chunk.
                decimal percent = (position * 90 / inStream.Length) + (10);
                if (blockCount % 50 == 0)
                    CABase.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(6776) + percent.ToString().Split('.')[0] + LocalizedResources.TextResources.tBpGVyvFAV(2848), percent);
                blockCount++;
                if (length == 0)
                    break;
                // Index 0 ends at the first '*', other indexes at the first '<'; the input is
                // closed as soon as the terminator is found because no more reads follow.
                start = -1;
                for (int index = 0; index < buffer.Length; index++)
                {
                    if (encIndex == 0)
                    {
                        if (buffer[index] == '*')
                        {
                            start = index;
                            inStream.Close();
                            break;
                        }
                        continue;
                    }
                    if (buffer[index] == '<')
                    {
                        start = index;
                        inStream.Close();
                        break;
                    }
                }
                bool isEncryptEnd = false;
                // Text before the terminator is kept and re-encoded, so the final decode sees only
                // payload characters.
                if (start >= 0)
                {
                    text = UTF8Encoding.UTF8.GetString(buffer);
                    text = text.Substring(0, start);
                    buffer = UTF8Encoding.UTF8.GetBytes(text);
                }
                // Final chunk: decrypted with the final flag set, written after any pending bytes,
                // and all handles are released before returning true.
                if (start >= 0 || isEncryptEnd)
                {
                    length = NorvoBex.ComFunction.Base64Dec(buffer, plain, Math.Min(length, buffer.Length), 0);
                    CryptDecrypt(key, IntPtr.Zero, true, 0, plain, ref length);
                    if (pendingFirst != 0)
                    {
                        outStream.WriteByte(pendingFirst);
                    }
                    if (pendingFirst != 0 && pendingSecond != 0)
                    {
                        outStream.WriteByte(pendingSecond);
                    }
                    outStream.Write(plain, 0, length);
                    plain = null;
                    buffer = null;
                    CryptDestroyKey(key);
                    CryptReleaseContext(provider, 0);
                    inStream.Close();
                    outStream.Close();
                    string.Format(LocalizedResources.TextResources.tBpGVyvFAV(6810));
                    return true;
                }
                // Middle chunk: the final flag stays cleared so decryption state carries into the
                // next chunk.
                length = NorvoBex.ComFunction.Base64Dec(buffer, plain, length, 0);
                CryptDecrypt(key, IntPtr.Zero, false, 0, plain, ref length);
                if (pendingFirst != 0)
                {
                    outStream.WriteByte(pendingFirst);
                }
                if (pendingFirst != 0 && pendingSecond != 0)
                {
                    outStream.WriteByte(pendingSecond);
                }
                // Same backward high-bit count and hold-back rule as in DecryptLegacyFile, keeping
                // one or two trailing bytes for the next write when the count is not a multiple of
                // 3.
                int highBitCount = 0;
                for (int index = length + 1; index > 1; index -= 1)
                {
                    if ((plain[index] & 0x80) == 0)
                    {
                        break;
                    }
                    highBitCount++;
                }
                int heldBack = 0;
                int remainder = highBitCount % 3;
                if (remainder == 0)
                {
                    pendingSecond = 0;
                    pendingFirst = 0;
                    heldBack = 0;
                }
                else if (remainder == 1)
                {
                    pendingSecond = plain[length + 1];
                    pendingFirst = 0;
                    heldBack = 1;
                }
                else
                {
                    pendingSecond = plain[length + 1];
                    pendingFirst = plain[length];
                    heldBack = 2;
                }
                outStream.Write(plain, 0, length - heldBack);
            }
            // Reached when the input ends before any terminator; streams and crypto handles are
            // released and false is returned.
            inStream.Close();
            outStream.Close();
            NorvoBex.CABase.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(6844), 100);
            LogInfo(LocalizedResources.TextResources.tBpGVyvFAV(6882));
            plain = null;
            buffer = null;
            CryptDestroyKey(key);
            CryptReleaseContext(provider, 0);
            return false;
        }

        /// <summary>
        /// Decrypts splitCount payloads from one source into separate outputs, each with its own
        /// password; decFiles and passwords are lists joined by ContainerName. Returns true only
        /// when every part reached its terminator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("应该用通用的DecryptFile")]
        public override bool DecryptFileEx(string sourceFile, string decFiles, string passwords, int splitCount, string sealSn)
        {
            // This check treats decFiles as one path and compares the whole stored hash and
            // password-hash parts without splitting them on ContainerName.
            if (System.IO.File.Exists(decFiles))
            {
                string fileHash = NorvoBex.ComFunction.HashFile(decFiles, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                XmlReader reader = XmlReader.Create(sourceFile);
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals(LocalizedResources.TextResources.tBpGVyvFAV(3604)))
                    {
                        string token = reader.ReadInnerXml();
                        string expectedHash = token.Split(new string[] { LocalizedResources.TextResources.tBpGVyvFAV(3594) }, StringSplitOptions.None)[0];
                        string expectedPasswordHash = token.Split(new string[] { LocalizedResources.TextResources.tBpGVyvFAV(3594) }, StringSplitOptions.None)[1];
                        string passwordHash = NorvoBex.ComFunction.HashString(passwords);
                        if (expectedHash != fileHash)
                        {
                            LogInfo(LocalizedResources.TextResources.tBpGVyvFAV(6908));
                        }
                        if (passwordHash != expectedPasswordHash)
                        {
                            LogInfo(LocalizedResources.TextResources.tBpGVyvFAV(6938));
                        }
                        if (expectedHash != fileHash || passwordHash != expectedPasswordHash)
                        {
                            return false;
                        }
                    }
                }
                reader.Close();
            }
            if (string.IsNullOrEmpty(sourceFile))
            {
                return false;
            }
            if (string.IsNullOrEmpty(decFiles))
            {
                return false;
            }
            if (string.IsNullOrEmpty(passwords))
            {
                return false;
            }
            // Splits decFiles into splitCount entries. With a.bin, the separator, b.bin and
            // splitCount 3, the result is a.bin, b.bin, b.bin, because once no separator is left
            // every remaining slot gets the rest of the string. A separator at position 0 counts
            // as absent because of the > 0 test.
            string[] outputFiles = new string[splitCount];
            string remainingFiles = decFiles;
            for (int part = 0; part < splitCount; part++)
            {
                int separatorIndex = remainingFiles.IndexOf(ContainerName);
                if (separatorIndex > 0)
                {
                    string item = remainingFiles.Substring(0, separatorIndex);
                    outputFiles[part] = item;
                    remainingFiles = remainingFiles.Substring(separatorIndex + ContainerName.Length);
                }
                else
                {
                    outputFiles[part] = remainingFiles;
                }
            }
            // Passwords are split the same way, so entry i of the password list pairs with entry i
            // of the output list.
            string[] partPasswords = new string[splitCount];
            string remainingPasswords = passwords;
            for (int part = 0; part < splitCount; part++)
            {
                int separatorIndex = remainingPasswords.IndexOf(ContainerName);
                if (separatorIndex > 0)
                {
                    string item = remainingPasswords.Substring(0, separatorIndex);
                    partPasswords[part] = item;
                    remainingPasswords = remainingPasswords.Substring(separatorIndex + ContainerName.Length);
                }
                else
                {
                    partPasswords[part] = remainingPasswords;
                }
            }
            FileStream outStream = null;
            FileStream inStream = null;
            // Same provider chain as the single-output routines; one provider serves every part.
            nint provider = IntPtr.Zero;
            if (!CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, 0))
            {
                if (!CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, AcquireFlagNewKeyset))
                {
                    if (!CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, AcquireFlagMachineKeyset))
                    {
                        if (!CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, AcquireFlagSilent))
                        {
                            CryptAcquireContextW(ref provider, null, null, FallbackProviderType, AcquireFlagSilent);
                        }
                    }
                }
            }
            if (provider == IntPtr.Zero)
            {
                LogInfo(LocalizedResources.TextResources.tBpGVyvFAV(6982));
                inStream.Close();
            }
            // success tracks the current part and allSucceeded collects every part, so one failed
            // part makes the method return false even if later parts succeed.
            bool success = false;
            bool allSucceeded = true;
            nint hash = IntPtr.Zero;
            nint key = IntPtr.Zero;
            for (int part = 0; part < splitCount; part++)
            {
                try
                {
                    // The source is reopened for every part, so each part starts reading from the
                    // beginning of the file before ReadMarkerTerminator runs.
                    inStream = File.Open(sourceFile, FileMode.Open, FileAccess.Read);
                }
                catch
                {
                    inStream.Close();
                    inStream = File.Open(sourceFile, FileMode.Open, FileAccess.Read);
                }
                success = false;
                // A fresh key is derived from this part's password, using the same low-byte
                // conversion as the single-output routines.
                CryptCreateHash(provider, HashAlgorithmId, 0, 0, ref hash);
                byte[] passwordBytes = new byte[partPasswords[part].Length];
                for (int index = 0; index < partPasswords[part].Length; index++)
                {
                    passwordBytes[index] = (byte)partPasswords[part][index];
                }
                CryptHashData(hash, passwordBytes, (uint)passwordBytes.Length, 0);
                CryptDeriveKey(provider, KeyAlgorithmId, hash, 0, ref key);
                CryptDestroyHash(hash);
                hash = IntPtr.Zero;
                if (key == IntPtr.Zero)
                {
                    CryptReleaseContext(provider, 0);
                    inStream.Close();
                    return false;
                }
                // ReadMarkerTerminator receives the stream, the part index and the part count. Its
                // result, cast to char, is the terminator searched for in every chunk, and reading
                // continues from wherever that call leaves the stream.
                char terminator = (char)ReadMarkerTerminator(inStream, part, splitCount);
                byte[] buffer = new byte[1200];
                string text = "";
                int end = 0;
                // This part's output is created or truncated before any chunk is read.
                outStream = File.Open(outputFiles[part], FileMode.Create, FileAccess.Write);
                byte[] plain = new byte[776];
                while (true)
                {
                    int length = inStream.Read(buffer, 0, 1024);
                    if (length == 0)
                    {
                        break;
                    }
                    // The terminator is searched in the decoded text, and decrypted bytes are
                    // written whole, with no bytes carried over between chunks as in the
                    // single-output routines.
                    text = UTF8Encoding.UTF8.GetString(buffer);
                    end = text.IndexOf(terminator);
                    bool isEncryptEnd = false;
                    // No terminator in this chunk: end of file right after it marks the part as
                    // failed. Otherwise one byte is peeked and the position restored, and a
                    // terminator there makes this chunk the final one.
                    if (end < 0)
                    {
                        byte[] nextByte = new byte[1];
                        int nextRead = inStream.Read(nextByte, 0, 1);
                        if (nextRead == 0)
                        {
                            success = false;
                            break;
                        }
                        inStream.Seek(-1, SeekOrigin.Current);
                        if (nextByte[0] == terminator)
                        {
                            isEncryptEnd = true;
                        }
                        nextByte = null;
                    }
                    else
                    {
                        text = text.Substring(0, end);
                        buffer = UTF8Encoding.UTF8.GetBytes(text);
                    }
                    if (end >= 0 || isEncryptEnd)
                    {
                        // Final chunk for this part: the decode length is capped at the truncated
                        // buffer, the final flag is set, and the part is marked as successful.
                        length = NorvoBex.ComFunction.Base64Dec(buffer, plain, Math.Min(length, buffer.Length), 0);
                        CryptDecrypt(key, IntPtr.Zero, true, 0, plain, ref length);
                        outStream.Write(plain, 0, length);
                        plain = null;
                        buffer = null;
                        string.Format(LocalizedResources.TextResources.tBpGVyvFAV(6810));
                        success = true;
                        break;
                    }
                    length = NorvoBex.ComFunction.Base64Dec(buffer, plain, length, 0);
                    CryptDecrypt(key, IntPtr.Zero, false, 0, plain, ref length);
                    outStream.Write(plain, 0, length);
                }
                // The output is flushed and closed for every part, whether or not that part
                // succeeded.
                outStream.Flush();
                outStream.Close();
                allSucceeded = allSucceeded && success;
            }
            inStream.Close();
            CryptDestroyKey(key);
            CryptReleaseContext(provider, 0);
            // success is the result of the last part, which allSucceeded already includes.
            return success && allSucceeded;
        }
    }
}
