/*
 * Builds an output file in which a source file is encrypted with a random key seed through the
 * Windows CryptoAPI and Base64-encoded, then wrapped in XML-style sections that hold hashes, a
 * signature, the certificate, the wrapped key and client details. It also reads such a payload
 * back: it locates a text marker, decrypts the Base64 data that follows it up to a terminator
 * byte, and returns a hash of the plaintext. CreateLastTBFile_NJSL writes the file in a fixed
 * order of sections and then confirms that DecryptFile can reopen it with the same key seed.
 * DecryptAndHashFile calls ReadMarkerTerminator first, which moves the stream past the marker and
 * chooses the terminator byte. Progress and log output go through UpdateProgressBar and ShowLog,
 * which are shared with the base class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;


namespace CertificateTbFiles
{
    internal abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        /// <summary>
        /// Decrypts the Base64 payload that follows the marker at nesting position IntSignLoc and
        /// returns a hex-style string of the plaintext hash. It does not return the plaintext
        /// itself. The cipher and hash are chosen by algorithm, and the payload is streamed through
        /// them in 1 MB chunks until the terminator byte is reached.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string DecryptAndHashFile(string FiLeName, string Password, int IntSignLoc, int level, NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm algorithm)
        {
            UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(6712), 0);

            ICryptoTransform DeCryptotransform = null;
            HashAlgorithm hash = null;
            // The key and IV are the first and second 16 bytes taken from a single PBKDF2 stream,
            // with an eight-byte all-zero salt and the class's default iteration count. The order
            // of the two GetBytes calls matters, because swapping them would swap key and IV.
            if (algorithm == NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm.AES)
            {
                Rfc2898DeriveBytes rfc2898 = new System.Security.Cryptography.Rfc2898DeriveBytes(Password, new byte[8]);
                System.Security.Cryptography.RijndaelManaged aes = new RijndaelManaged();
                aes.Key = rfc2898.GetBytes(16);
                aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                aes.IV = rfc2898.GetBytes(16);
                UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(7022), 10);
                DeCryptotransform = aes.CreateDecryptor();
                hash = System.Security.Cryptography.SHA1.Create();
            }
            else if (algorithm == NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm.SM4)
            {
                // Asks the helper for 32 bytes (an all-zero eight-byte salt, 1000 iterations, SM3
                // digest). Bytes 0 to 15 become the SM4 key and bytes 16 to 31 become the IV.
                byte[] PasswordByte = new byte[8];
                cwLRDkMO5lXg1w0JtBW.SmKeyDeriver helper = new cwLRDkMO5lXg1w0JtBW.SmKeyDeriver();
                byte[] PBESecretKey = helper.VkQQoFCFxV(System.Text.Encoding.UTF8.GetBytes(Password), PasswordByte, 1000, 32, new Org.BouncyCastle.Crypto.Digests.SM3Digest());
                byte[] key = new byte[16]; byte[] iv = new byte[16];
                Array.Copy(PBESecretKey, key, 16);
                Array.Copy(PBESecretKey, 16, iv, 0, 16);

                qoDc4CMs4QMoo5JwUQa.Sm4CipherSettings EncryptobjSM4 = new qoDc4CMs4QMoo5JwUQa.Sm4CipherSettings();
                EncryptobjSM4.D9Ws033FK1 = key;
                EncryptobjSM4.BWVsSmLEjO = CipherMode.CBC;
                EncryptobjSM4.ubGsdO0VoM = PaddingMode.PKCS7;
                EncryptobjSM4.wQasW6fssK = iv;
                DeCryptotransform = EncryptobjSM4.yCisMga1Bp();
                hash = mq9CyvMJZWPa2kdFdel.HashProvider.gpr48ErLWM();
            }
            else if (algorithm == NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm.NETTripDes)
            {
                PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, null);
                // The key comes from PasswordDeriveBytes.CryptDeriveKey, using algorithm names
                // taken from resources and an eight-byte zero IV argument. The cipher IV set below
                // is also eight zero bytes.
                byte[] bytKey = pdb.CryptDeriveKey(LocalizedResources.TextResources.tBpGVyvFAV(7052), LocalizedResources.TextResources.tBpGVyvFAV(7074), 0, new byte[8]);
                UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(7022), 10);
                TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();
                provider.Key = bytKey;
                provider.Mode = CipherMode.CBC;
                provider.Padding = PaddingMode.PKCS7;
                provider.IV = new byte[8];

                DeCryptotransform = provider.CreateDecryptor();
                hash = System.Security.Cryptography.SHA1.Create();
            }

            // The stream is opened read-only. All reads after ReadMarkerTerminator start right
            // after the marker.
            using (FileStream fs = System.IO.File.Open(FiLeName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                // 1048576 is a multiple of 4, so a full chunk holds whole Base64 quartets and
                // decodes on its own into 1048576 / 4 * 3 = 786432 bytes. That is also the size of
                // dProgrambytes.
                int ReadLength = 1048576;
                byte[] readb = new byte[ReadLength];
                // Leaves fs positioned just past the marker and returns the byte that ends the
                // Base64 payload.
                byte Offset = ReadMarkerTerminator(fs, IntSignLoc, level);
                UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(6744), 10);
                byte[] ff = new byte[1];
                // Receives the copy that HashAlgorithm.TransformBlock writes out. Its size matches
                // the most plaintext one full chunk can yield.
                byte[] dProgrambytes = new byte[ReadLength / 4 * 3];
                int keyindex = -1;
                int readalllength = 0;
                long filelength = fs.Length;
                while (true)
                {
                    int i = fs.Read(readb, 0, ReadLength);
                    readalllength += i;
                    // Reaching end of file before any terminator byte has been found is treated as
                    // an error.
                    if (i == 0)
                    {
                        throw new Exception(LocalizedResources.TextResources.tBpGVyvFAV(7086));
                    }

                    // keyindex is set to the position of the first terminator byte found in the
                    // buffer. Its value decides whether this chunk is the last one.
                    for (int j = 0; j < readb.Length; j++)
                    {
                        if (readb[j].Equals(Offset))
                        {
                            keyindex = j;
                            break;
                        }
                    }


                    bool lastoneflag = false;
                    if (keyindex == -1)
                    {
                        // A one-byte look-ahead. The Seek(-1) afterwards puts the stream back, so
                        // the next Read starts at the same position again.
                        int length = fs.Read(ff, 0, 1);
                        if (length == -1)
                        {
                            throw new Exception(LocalizedResources.TextResources.tBpGVyvFAV(7122));
                        }

                        if (Offset == (byte)length)
                        {
                            lastoneflag = true;
                        }
                        fs.Seek(-1, SeekOrigin.Current);
                    }
                    else
                    {
                        // Cuts the buffer to the bytes before the terminator, so neither the
                        // terminator nor anything after it reaches the Base64 decoder.
                        byte[] temp = new byte[keyindex];
                        Array.Copy(readb, temp, keyindex);
                        readb = temp;

                    }

                    if (keyindex >= 0 || lastoneflag == true)
                    {
                        // Final chunk. TransformFinalBlock flushes any block the decryptor held
                        // back and removes the PKCS7 padding. The hash is then completed, and each
                        // byte of hash.Hash is formatted with a resource format string and
                        // concatenated.
                        byte[] bdata = System.Convert.FromBase64String(System.Text.Encoding.ASCII.GetString(readb));
                        byte[] oTempDataBytes = DeCryptotransform.TransformFinalBlock(bdata, 0, bdata.Length);
                        hash.TransformFinalBlock(oTempDataBytes, 0, oTempDataBytes.Length);
                        StringBuilder stb = new StringBuilder();
                        for (int h = 0; h < hash.Hash.Length; h++)
                        {
                            stb.Append(hash.Hash[h].ToString(LocalizedResources.TextResources.tBpGVyvFAV(7154)));
                        }
                        return stb.ToString();
                    }
                    else
                    {
                        // Middle chunk. For a decryptor, TransformBlock can hold back the last
                        // block until the final call, so HashLength (not bdata.Length) is the
                        // number of plaintext bytes fed to the hash.
                        byte[] bdata = System.Convert.FromBase64String(System.Text.Encoding.Default.GetString(readb));
                        byte[] oTempDataBytes = new byte[bdata.Length];
                        int HashLength = DeCryptotransform.TransformBlock(bdata, 0, bdata.Length, oTempDataBytes, 0);

                        hash.TransformBlock(oTempDataBytes, 0, HashLength, dProgrambytes, 0);
                        // Example: 2097152 bytes read of a 4194304-byte file gives process 50 and
                        // a bar value of 45. The 0.9 factor keeps the bar below 90 until the final
                        // chunk. The label shows Math.Max(IntSignLoc, 0) + 1, so a value of -1 is
                        // shown as 1.
                        int process = (int)(readalllength * 100L / filelength);
                        UpdateProgressBar(String.Format(LocalizedResources.TextResources.tBpGVyvFAV(7162), (Math.Max(IntSignLoc, 0) + 1), (int)(readalllength * 100L / filelength)), (decimal)(int)(((float)process) * 0.9));
                    }
                }
            }
        }

        /// <summary>
        /// Produces OutFilename from InFilename and returns a resource message, either the success
        /// message or one of several error messages. Exceptions thrown inside are logged and end
        /// with the generic failure message. Encry picks how the random key seed is wrapped; 0
        /// hands the whole job to CreateLastTBFileNoEnCryt. The sections are written in a fixed
        /// order while the file is open, and the finished file is then decrypted once with the key
        /// seed to check it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CreateLastTBFile_NJSL(string InFilename, string OutFilename, string CertId, int Encry, short SignType, string ClientCertInfo, string CertTier, string ClientOrgCode, string ClientOrgName, string ApplyName, string IdenType, string IdenCode, string CertType)
        {
            try
            {
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(512));
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(592));
                // Both paths must be non-empty, and SignType must be 0 or 1. Otherwise a message
                // is returned before any file is touched.
                if (String.IsNullOrEmpty(InFilename) || String.IsNullOrEmpty(OutFilename))
                {
                    return LocalizedResources.TextResources.tBpGVyvFAV(7212);
                }
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(650));

                if (SignType < 0 || SignType > 1)
                {
                    return LocalizedResources.TextResources.tBpGVyvFAV(7228);

                }
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(892));

                // The key seed joins four new GUID strings, with every occurrence of a resource
                // string removed from each. A new seed is made on every call.
                string ssGUID = Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.tBpGVyvFAV(122), "") + Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.tBpGVyvFAV(122), "")
                        + Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.tBpGVyvFAV(122), "") + Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.tBpGVyvFAV(122), "");
                string Keyseed = ssGUID;

                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(912));
                // Both the key seed hash and the SHA-1 of the whole input are taken now. They are
                // written later, together, in the keyseedHashString section.
                string oriKeySeedHash = NorvoBex.ComFunction.HashStringNew(ssGUID);
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(936));
                byte[] bfilecontent = System.IO.File.ReadAllBytes(InFilename);

                string oriHashFile = NorvoBex.ComFunction.HashString(bfilecontent, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(990));

                string PackProgramHashCode = "";
                // The cast keeps only the low 16 bits. For example, 65537 becomes 1 and 65535
                // becomes -1, which then select those branches.
                Encry = (short)Encry;
                string tempfilename = System.Windows.Forms.Application.StartupPath + LocalizedResources.TextResources.tBpGVyvFAV(1038);
                try
                {
                    // A leftover temp file under the startup path must be removable. If deleting
                    // it fails, the call returns the same message as a generic failure.
                    if (System.IO.File.Exists(tempfilename))
                    {
                        System.IO.File.Delete(tempfilename);
                    }

                }
                catch (Exception)
                {
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1104));
                    return LocalizedResources.TextResources.tBpGVyvFAV(4504);
                }

                // -1 wraps the seed once with CertId and does not check the result.
                if (Encry == -1)
                {
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1586));
                    PackProgramHashCode = GetEncryptSK(Keyseed, CertId);

                }
                else if (Encry == 0)
                {
                    // Mode 0 returns whatever CreateLastTBFileNoEnCryt returns, and none of the
                    // code below runs.
                    return CreateLastTBFileNoEnCryt(InFilename, OutFilename, CertId, SignType, ClientCertInfo, CertTier, ClientOrgCode, ClientOrgName, ApplyName, IdenCode, IdenType);
                }
                else if (Encry == 1)
                {
                    // Mode 1 wraps the seed with an empty string and requires GetDecryptSK to give
                    // back exactly Keyseed.
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4722));
                    PackProgramHashCode = GetEncryptSK(Keyseed, "");
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1758));
                    string gk2 = GetDecryptSK(PackProgramHashCode);

                    if (gk2 != Keyseed)
                    {
                        ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1800));
                        return LocalizedResources.TextResources.tBpGVyvFAV(7244);
                    }

                }
                else if (Encry == 2)
                {
                    // Mode 2 wraps the seed with CertId and wraps that result again with null.
                    // Only the outer layer is checked: decrypting it must give back the
                    // CertId-wrapped value.
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1862));

                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(7260) + CertId);
                    string newPackProgramHashCode = PackProgramHashCode = GetEncryptSK(Keyseed, CertId);

                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(7276) + PackProgramHashCode);
                    PackProgramHashCode = GetEncryptSK(PackProgramHashCode, null);
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(7304) + PackProgramHashCode);
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1910));
                    string gk2 = GetDecryptSK(PackProgramHashCode);
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(7332) + gk2);
                    if (gk2 != newPackProgramHashCode)
                    {
                        ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1800));
                        return LocalizedResources.TextResources.tBpGVyvFAV(7378);
                    }
                }
                else if (Encry == 3)
                {
                    // Mode 3 wraps the seed with null, checks that it decrypts back to Keyseed,
                    // and then wraps it again with CertId. The second wrap is not checked.
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1862));

                    PackProgramHashCode = GetEncryptSK(Keyseed, null);
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(7394));

                    string gk2 = GetDecryptSK(PackProgramHashCode);

                    if (gk2 != Keyseed)
                    {
                        ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(7438));
                        return LocalizedResources.TextResources.tBpGVyvFAV(7490);
                    }
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(7260) + CertId);
                    PackProgramHashCode = GetEncryptSK(PackProgramHashCode, CertId);
                }
                // Any other Encry value leaves PackProgramHashCode empty and ends here, as does a
                // wrapper that returned an empty or null string.
                if (string.IsNullOrEmpty(PackProgramHashCode))
                {
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(7506));
                    return LocalizedResources.TextResources.tBpGVyvFAV(7626);
                }
                string eMsg = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(2166));
                ShowLog(eMsg);

                if (System.IO.File.Exists(OutFilename))
                {
                    // An existing output file is deleted first. If the delete fails, the call
                    // returns before anything new is created.
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2194));
                    try
                    {
                        System.IO.File.Delete(OutFilename);
                    }
                    catch (Exception ex)
                    {
                        ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2220));
                        ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2232) + ex.Message);
                        return LocalizedResources.TextResources.tBpGVyvFAV(7642);
                    }

                }
                // The sibling file receives only the encrypted Base64 payload. Its SHA-1 is
                // written later as a section, and the file is then deleted.
                string separate_tbfilename = OutFilename + LocalizedResources.TextResources.tBpGVyvFAV(2276);

                FileStream workfstream = System.IO.File.Open(OutFilename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                FileStream separate_tbfile = System.IO.File.Open(separate_tbfilename, System.IO.FileMode.Create, System.IO.FileAccess.Write);

                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2288));

                
                // The header strings and the first three sections go in before the payload, and
                // this order is part of the file layout.
                WriteUtf8(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(2304));
                WriteUtf8(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(2388));

                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(2520), ClientCertInfo);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(2550), CertTier);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(2610), GetCertSN());
                eMsg = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(2642));
                ShowLog(eMsg);
                WriteUtf8(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(2696));
                IntPtr pDevice = IntPtr.Zero;
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2726));
                // Tries the primary provider with flags 0, new-keyset, machine-keyset and silent,
                // stopping at the first success. If all of these fail, it tries the fallback
                // provider once. If that also fails, no key is derived and the pStream check below
                // stops the run.
                if (!CryptAcquireContextW(ref pDevice, null, null, PrimaryProviderType, 0) && !CryptAcquireContextW(ref pDevice, null, null, PrimaryProviderType, AcquireFlagNewKeyset) && !CryptAcquireContextW(ref pDevice, null, null, PrimaryProviderType, AcquireFlagMachineKeyset) && !CryptAcquireContextW(ref pDevice, null, null, PrimaryProviderType, AcquireFlagSilent))
                {
                    CryptAcquireContextW(ref pDevice, null, null, FallbackProviderType, AcquireFlagSilent);
                }

                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2750));
                IntPtr pSessionKey = IntPtr.Zero, pStream = IntPtr.Zero;
                // The session key is derived from a hash over all 128 bytes of passencode. This
                // includes the zero bytes after the seed, so changing the buffer size would change
                // the key.
                CryptCreateHash(pDevice, HashAlgorithmId, 0, 0, ref pSessionKey);
                byte[] passencode = new byte[128];
                // Keyseed must be no longer than 128 characters, each with a code below 256.
                // Otherwise the index or Convert.ToByte throws, and the outer catch handles it.
                for (int i = 0; i < Keyseed.Length; i++)
                {
                    passencode[i] = Convert.ToByte(Keyseed[i]);
                }
                CryptHashData(pSessionKey, passencode, (uint)passencode.Length, 0);
                CryptDeriveKey(pDevice, KeyAlgorithmId, pSessionKey, 0, ref pStream);



                CryptDestroyHash(pSessionKey);
                // No derived key: the context is released and both streams are closed before
                // throwing. The outer catch logs this and returns the generic failure message, and
                // files already created are left on disk.
                if (pStream == IntPtr.Zero)
                {
                    if (pDevice != IntPtr.Zero) CryptReleaseContext(pDevice, 0);
                    workfstream.Close();
                    separate_tbfile.Close();
                    throw new CryptographicException();
                }

                // Each read takes 768 bytes, and the 777-byte buffer leaves room for the padding
                // CryptEncrypt adds on the final call. The largest final output is 777 bytes,
                // which encodes to 1036 Base64 characters and fits in the 1200-byte buffer.
                int randomnum = 777;
                byte[] readallbytel = new byte[randomnum];
                byte[] dataallBytel = new byte[1200];
                int readlength = 0;
                int readalllength = 0;
                long filelength = new System.IO.FileInfo(InFilename).Length;
                System.IO.FileStream stm = System.IO.File.Open(InFilename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                do
                {
                    // 768 is a multiple of 3 and of common block sizes. So a middle chunk encrypts
                    // to 768 bytes and encodes to exactly 1024 characters with no padding, and the
                    // chunks join into one continuous Base64 stream.
                    readlength = stm.Read(readallbytel, 0, 768);
                    if (readlength == 0)
                    {
                        break;
                    }
                    readalllength += readlength;

                    // The Final flag is set only on the chunk that brings the running total up to
                    // the file length. An empty input ends at the first read and never makes a
                    // final CryptEncrypt call.
                    if (readalllength < filelength)
                    {
                        CryptEncrypt(pStream, IntPtr.Zero, false, 0, readallbytel, ref readlength, randomnum);
                    }
                    else
                    {
                        CryptEncrypt(pStream, IntPtr.Zero, true, 0, readallbytel, ref readlength, randomnum);
                    }

                    // The return value replaces readlength and is used as the count of encoded
                    // bytes to write.
                    readlength = NorvoBex.ComFunction.Base64Enc(readallbytel, dataallBytel, readlength);

                    workfstream.Write(dataallBytel, 0, readlength);
                    // Both streams get identical bytes, so the sibling file's hash covers exactly
                    // the payload embedded in the output.
                    separate_tbfile.Write(dataallBytel, 0, readlength);


                } while (readalllength < filelength);
                stm.Close();

                // Closing the sibling file here writes out its buffered data and frees the file
                // before HashFile and Delete open it below.
                separate_tbfile.Close();


                // The key and the context are released only on this path. workfstream stays open
                // for the remaining sections.
                if (pStream != IntPtr.Zero)
                {
                    CryptDestroyKey(pStream);
                }

                if (pDevice != IntPtr.Zero)
                {
                    CryptReleaseContext(pDevice, 0);
                }


                WriteUtf8(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(2854));
                eMsg = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(2934));
                ShowLog(eMsg);

                // content1 is the signature of the input file for SignType. The next section holds
                // a hash of that signature text.
                string content1 = SignFileSha1(InFilename, SignType);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3072), content1);
                string content2 = NorvoBex.ComFunction.HashString(content1);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3114), content2);

                string cert64 = NorvoBex.ComFunction.GetCertContent(CertId);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3166), cert64);

                // These two sections are always written empty, which keeps the section layout
                // fixed.
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3208), "");
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3250), "");

                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3278), PackProgramHashCode);
                string oriPackKeyHash = NorvoBex.ComFunction.HashString(PackProgramHashCode);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3312), oriPackKeyHash);

                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3356), ClientOrgCode);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3380), ClientOrgName);


                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3408), "");
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(7658), CertType);

                // A single timestamp is written and then reused in three hashes (with the machine
                // key, with ApplyName, and with IdenCode plus IdenType). Each of these hashes is
                // computed from values that are also written to the file.
                DateTime dtNow = DateTime.Now;
                string datetimestring = dtNow.ToString(LocalizedResources.TextResources.tBpGVyvFAV(3428));
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3470), datetimestring);
                string machinekeystring = GetCurrentMachineKey();
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3494), machinekeystring);
                machinekeystring = datetimestring + machinekeystring;
                machinekeystring = NorvoBex.ComFunction.HashString(machinekeystring);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3518), machinekeystring);

                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3550), ApplyName);

                string datetimemachinemachine = datetimestring + ApplyName;
                datetimemachinemachine = NorvoBex.ComFunction.HashString(datetimemachinemachine);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3568), datetimemachinemachine);

                // Joins the key seed hash and the input file's SHA-1, both taken before
                // encryption, with a resource separator.
                string keyseedHashString = (oriKeySeedHash + LocalizedResources.TextResources.tBpGVyvFAV(3594) + oriHashFile);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3604), keyseedHashString);

                // Hashes the sibling payload file and deletes it before writing the hash.
                string OutSetpHash = NorvoBex.ComFunction.HashFile(separate_tbfilename, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                System.IO.File.Delete(separate_tbfilename);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3672), OutSetpHash);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3686), LocalizedResources.TextResources.tBpGVyvFAV(3706));

                // Joins the payload hash, signature, org code and org name with a resource
                // separator and a resource suffix. The result is encrypted under a resource key
                // and written as its own section.
                string hashsignstr = OutSetpHash + LocalizedResources.TextResources.tBpGVyvFAV(3714) +
                                       content1 + LocalizedResources.TextResources.tBpGVyvFAV(3714) +
                                       ClientOrgCode + LocalizedResources.TextResources.tBpGVyvFAV(3714) +
                                       ClientOrgName + LocalizedResources.TextResources.tBpGVyvFAV(7674);



                string signforhashsignstr = EncryptStr(LocalizedResources.TextResources.tBpGVyvFAV(3754), hashsignstr);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3786), signforhashsignstr);

                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3804), IdenCode);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3824), IdenType);

                machinekeystring = datetimestring + IdenCode + IdenType;
                machinekeystring = NorvoBex.ComFunction.HashString(machinekeystring);
                WriteXmlSection(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3850), machinekeystring);

                WriteUtf8(workfstream, LocalizedResources.TextResources.tBpGVyvFAV(3884));

                // The output must be flushed and closed before DecryptFile reopens it.
                workfstream.Flush();
                workfstream.Close();
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(3906));
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(7710));
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4338));

                
                string tempfilename1 = OutFilename + LocalizedResources.TextResources.tBpGVyvFAV(4358);
                // Round-trip check: decrypting the new file with the same Keyseed must succeed
                // before the success message is returned. The temporary decrypted copy is deleted
                // in both cases.
                if (DecryptFile(OutFilename, tempfilename1, Keyseed, null))            
                {
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4370));
                    System.IO.File.Delete(tempfilename1);
                    string skstr = LocalizedResources.TextResources.tBpGVyvFAV(4406);
                    for (int i = 0; i < Keyseed.Length; i++)
                    {
                        skstr += ~Keyseed[i];
                    }
                    eMsg = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(4418));
                    ShowLog(eMsg);

                    return LocalizedResources.TextResources.tBpGVyvFAV(4400);
                }
                else
                {
                    // A failed check only logs here and then falls through to the generic failure
                    // return.
                    System.IO.File.Delete(tempfilename1);
                    ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2232));
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the CryptographicException above, is logged with its
                // stack trace, and the method then returns the generic failure message.
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4448) + ex.StackTrace + ex.ToString());
            }

            return LocalizedResources.TextResources.tBpGVyvFAV(4504);
        }

        /// <summary>
        /// Reads fs byte by byte until a marker is matched and leaves the stream just after it. It
        /// returns the byte that ends the Base64 payload. Running out of data before a full match
        /// throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static byte ReadMarkerTerminator(System.IO.FileStream fs, int IntSignLoc, int level)
        {
            char[] SignFingle = null;
            byte Offset = 0x3C;
            // IntSignLoc -1 and 0 share the bare marker but use different terminators: 0x3C for -1
            // and 0x2A for 0.
            if (IntSignLoc == -1)
            {
                SignFingle = new char[] { '<', 'C', 'r', 'y', 'p', 't', 'o', 'g', 'r', 'a', 'p', 'h', '>' };
                Offset = 0x3C;
            }
            else if (IntSignLoc == 0)
            {
                SignFingle = new char[] { '<', 'C', 'r', 'y', 'p', 't', 'o', 'g', 'r', 'a', 'p', 'h', '>' };
                Offset = 0x2A;
            }
            else
            {
                List<char> signList = new List<char>();
                signList.AddRange(new char[] { '<', 'C', 'r', 'y', 'p', 't', 'o', 'g', 'r', 'a', 'p', 'h', '>' });
                // Adds one five-character group for each level from IntSignLoc up to level - 1.
                // For example, IntSignLoc 1 with level 3 gives 13 + 2 * 5 = 23 characters.
                for (var i = IntSignLoc; i < level; i++)
                {
                    signList.AddRange(new char[] { '*', '_', '@', '_', '#' });
                }
                SignFingle = signList.ToArray();
                // The last nesting position ends at 0x3C and earlier ones end at 0x2A. With level
                // 3, IntSignLoc 2 gives 0x3C and IntSignLoc 1 gives 0x2A.
                Offset = IntSignLoc + 1 == level ? (byte)0x3C : (byte)0x2A;
            }
            // searchstate counts how many marker characters have been matched so far. The loop
            // stops once it reaches the marker length.
            int searchstate = 0;
            do
            {
                byte[] data = new byte[1];
                int length = fs.Read(data, 0, 1);
                if (length == 0)
                {
                    throw new System.Exception(LocalizedResources.TextResources.tBpGVyvFAV(7766));
                }
                // Each byte is compared as a character code, so only single-byte marker characters
                // can match.
                char FiLeChar = (Char)data[0];

                

                if (searchstate == 0)
                {
                    if (FiLeChar == SignFingle[0])
                    {
                        searchstate = 1;
                    }
                }
                else if (searchstate == 13 && FiLeChar != SignFingle[searchstate])
                {
                    // Just after the first 13 characters, a non-matching byte does not reset the
                    // match. Instead, fs is scanned in 1024-byte blocks for the next expected
                    // marker character. If the file ends first, the next single-byte read throws.
                    byte[] temp = new byte[1024];
                    int num;
                    while ((num = fs.Read(temp, 0, 1024)) > 0)
                    {
                        int k;
                        for (k = 0; k < num; k++)
                        {
                            if (temp[k] == SignFingle[searchstate])
                            {
                                searchstate++;
                                break;
                            }
                        }

                        if (k < num)
                        {
                            // Moves back from the end of the block to the byte just after the
                            // match. For example, num 1024 and k 10 seek -1013.
                            fs.Seek(k - num + 1, System.IO.SeekOrigin.Current);
                            break;
                        }
                    }
                }
                else if (FiLeChar == SignFingle[searchstate])
                {
                    searchstate++;
                }
                else
                {
                    // Any other mismatch starts over from state 0. The mismatching byte is not
                    // tested again as the start of a new match.
                    searchstate = 0;
                }

            } while (searchstate < SignFingle.Length);

            // fs now points at the first Base64 character of the payload.
            return Offset;
        }


    }
}
