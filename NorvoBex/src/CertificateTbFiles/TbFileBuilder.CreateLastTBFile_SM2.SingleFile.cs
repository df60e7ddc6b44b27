/*
 * Builds an encrypted envelope file from a source file and returns a localized result message. It
 * checks the arguments and reads a key text from the path in strEncodePri. It then makes a
 * 32-character hex key from a new GUID and seals that key according to algType. The output is a
 * header, then the source file encrypted with a CryptoAPI key derived from the GUID text and
 * written as Base64, then a trailer of signature, certificates, sealed key, hashes and a
 * timestamp. A temporary copy of the Base64 body is hashed for the trailer and then deleted. Last,
 * the new file is decrypted with the GUID and its signature is checked before success is reported.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using TextResources = CertificateTbFiles.LocalizedResources.TextResources;

namespace CertificateTbFiles
{
    //sm2
    internal abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        /// <summary>
        /// Every path returns a message string. Validation failures return specific messages, and
        /// algType 0 hands the whole job to CreateLastTBFileNoEnCryt. Success returns the same
        /// string that FileVerify returned. A caught exception or a failed final verification ends
        /// in the general failure message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CreateLastTBFile_SM2(string filename, string newFileName, string strEncodePri, int algType, short bDetach, string unitName,
                                                                string userName, string wxUserID, string strOAReceriverCode, string strGWMessageID,
                                                                string strGWSender, string strSignComment)
        {
            // Any exception below is logged with its stack trace and then falls through to the
            // general failure return at the end.
            try
            {
                ShowLog(Resources.GetResourceString("Create_DigitalEnvelope"));
                ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Step1"));

                ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_fileName") + filename);

                string strSealer = "";
                string strSingerCert = "";

                // Both file names must be non-empty before anything else is checked.
                if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(newFileName))
                {
                    return Resources.GetResourceString("Create_DigitalEnvelope_Falied_Parameter"); //"参数错误."
                }
                ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_paraCheckOK"));
                // Only 0 and 1 are accepted; the value is later passed to SignFileSha1 and
                // FileVerify.
                if (bDetach < 0 || bDetach > 1)
                {
                    return Resources.GetResourceString("Create_DigitalEnvelope_Falied_SignType"); //"签名类型错误."
                }

                // strEncodePri is treated as a file path here. The same string is later passed to
                // GetEncryptSK as the sealing key for modes -1, 2 and 3, and to
                // CreateLastTBFileNoEnCryt.
                if (!File.Exists(strEncodePri))
                {
                    ShowLog("Value can't be null: wxUserID!");
                    return Resources.GetResourceString("Create_DigitalEnvelope_Falied_WXUserID_null");
                }
                // All carriage returns, line feeds, tabs and spaces are stripped, so "AB CD\r\n"
                // becomes "ABCD". The result is written into the trailer near the end.
                string wxUserIDNew = File.ReadAllText(strEncodePri).Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace(" ", "");

                // Modes 0 and 1 skip this validity check; every other algType value must pass
                // IsCertificateValid.
                if (algType != 0 && algType != 1 && !IsCertificateValid(wxUserIDNew))
                    return Resources.GetResourceString("Create_DigitalEnvelope_Falied_WXUserID");

                //随机产生一个密钥

                ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_randomKey"));

                Guid guid = Guid.NewGuid();
                // With the dashes removed the GUID is 32 hex characters. This text is the session
                // key: it is hashed here, sealed below, used to derive the CryptoAPI key and used
                // again to decrypt the result for verification.
                string strGUID = guid.ToString().Replace("-", "");


                ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_randomKeyOK"));
                // hashGUID is later combined with the plaintext digest in the digest-info field.
                string hashGUID = NorvoBex.ComFunction.HashStringNew(strGUID);

                //计算文档摘要
                ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_SHA1"));
                // The plaintext digest is taken and the stream closed before any output file is
                // opened.
                FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                string strDigist = NorvoBex.ComFunction.Hash(fs, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);

                fs.Close();

                UpdateProgressBar(Resources.GetResourceString("Create_DigitalEnvelope_SHA1End"), 5m);

                ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_UserCert"));
                string strCipherCert = "";
                // The cast narrows to short and widens back, so values inside the short range,
                // including -1 to 3, pass unchanged.
                algType = (short)algType;
                ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_UploadMode") + algType.ToString());


                // The file is deleted up front, so anything found at this path in the later
                // comparison was created after this point.
                string exportCert = System.Windows.Forms.Application.StartupPath + @"\Log\DC2F1BE4DFB449C099A52AB8EBF37CBF.txt";
                try
                {
                    if (File.Exists(exportCert))
                    {
                        File.Delete(exportCert);
                    }
                }
                catch (Exception)
                {
                    ShowLog(Resources.GetResourceString("The_user_has_no_read_and_write_permissions)"));
                    return Resources.GetResourceString("The_user_has_no_read_and_write_permissions");
                }



                // strCipherCert is the value that is logged, written to the trailer and compared
                // with the exported file. cipherCert, returned by AppendCertInfoToFile, is what
                // modes 1 to 3 encrypt with.
                strCipherCert = GetCertEncrypt();


                string cipherCert = AppendCertInfoToFile(strCipherCert);


                strSingerCert = GetCertConext();

                ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_ReadCert_Sign") + strSingerCert);

                // The signing certificate's serial is compared with GetCertSN only when
                // IsNeedCheckGetCertSN says so. Spaces and case are ignored, so "0a 1B" matches
                // "0A1b".
                string strSealerSN = GetCertContent(strSingerCert, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);
                string strCertSN = GetCertSN();

                bool bNeedCheckCertSn = IsNeedCheckGetCertSN();
                if (bNeedCheckCertSn && strSealerSN.Replace(" ", "").ToUpper() != strCertSN.Replace(" ", "").ToUpper())
                {
                    ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_ReadCert_SN") + strSealerSN+ ", != " + strCertSN);
                    return Resources.GetResourceString("Create_DigitalEnvelope_ReadCert_SN_Compared2Server_Failed");
                }

                // For every mode except -1, including 0 before it delegates, both subjects must be
                // non-empty and identical.
                if (algType != -1)
                {
                    string certCipher = GetCertContent(strCipherCert, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                    string certSigner = GetCertContent(strSingerCert, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);

                    if (string.IsNullOrEmpty(certCipher))
                    {
                        ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Falied_Enchiper"));
                        return Resources.GetResourceString("Create_DigitalEnvelope_GetCertConextEnchiper_Failed");
                    }
                    else if (string.IsNullOrEmpty(certSigner))
                    {
                        ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Falied_Singer"));
                        return Resources.GetResourceString("Create_DigitalEnvelope_GetCertConextSinger_Failed");
                    }
                    else
                    {
                        if (certCipher != certSigner)
                        {
                            ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Falied_Signer2Enchiper") + " " + certCipher + ", != " + certSigner);
                            return Resources.GetResourceString("Create_DigitalEnvelope_SinerIsNotSameComparedWithEnchipered");
                        }
                    }
                }


                //密钥信封
                if (algType == -1)
                {
                    ////获取数字信封
                    ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Key_new"));
                    // In mode -1 the GUID is sealed only with strEncodePri. An empty result
                    // aborts.
                    strSealer = GetEncryptSK(strGUID, strEncodePri);

                    if (string.IsNullOrEmpty(strSealer))
                    {
                        ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Key_error"));
                        return Resources.GetResourceString("Create_DigitalEnvelope_Key_encodError");
                    }
                }
                else if (algType == 0)
                {
                    // No envelope is built in this method for mode 0; the callee's message is
                    // returned as is.
                    return CreateLastTBFileNoEnCryt(filename, newFileName, strEncodePri, bDetach, unitName, userName, wxUserID, strOAReceriverCode, strGWMessageID, strSignComment, strGWSender);
                }
                else if (algType == 1)
                {
                    ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_UploadMode2"));
                    ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Cert_File") + strCipherCert);

                    if (string.IsNullOrEmpty(cipherCert))
                    {
                        ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Cert_Erro"));
                        return Resources.GetResourceString("Create_DigitalEnvelope_ErrCertCont");
                    }
                    else //用USB Key证书加密
                    {
                        // The GUID is sealed with the certificate content. It is then decrypted
                        // straight back and must equal the GUID, or the method stops before
                        // writing any output.
                        strSealer = GetEncryptSK(strGUID, cipherCert);

                        ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Cert_Decodechipertext"));
                        string str = GetDecryptSK(strSealer);
                        if (str != strGUID)
                        {
                            ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_DecodechipertextError"));
                            return Resources.GetResourceString("Create_DigitalEnvelope_GUI_encodError");
                        }
                    }
                }
                else if (algType == 2) //两者兼用 32位密钥
                {
                    ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Key32_new"));

                    // Mode 2 seals in two layers: first with strEncodePri, then that result with
                    // the certificate. The round-trip check compares against the first layer, not
                    // against the GUID.
                    string strSealerGUID = strSealer = GetEncryptSK(strGUID, strEncodePri);
                    if (string.IsNullOrEmpty(strSealer))
                    {
                        ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Key_error"));
                        return Resources.GetResourceString("Create_DigitalEnvelope_Key_encodError");
                    }
                    //用USB Key证书加密32位密钥
                    ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Cert_File") + strCipherCert);
                    if (string.IsNullOrEmpty(cipherCert))
                    {
                        ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Cert_Erro"));
                        return Resources.GetResourceString("Create_DigitalEnvelope_ErrCertCont");
                    }

                    strSealer = GetEncryptSK(strSealerGUID, cipherCert);
                    ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Cert_Decodechipertext"));
                    string str = GetDecryptSK(strSealer);
                    if (str != strSealerGUID)
                    {
                        ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_DecodechipertextError"));
                        return Resources.GetResourceString("Create_DigitalEnvelope_GUI_encodError");
                    }
                }
                else if (algType == 3) //用证书和信封密钥同时加密GUID，增加密钥的安全性
                {
                    string strCert = "";

                    ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_UploadMode4_Cert"));
                    ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Cert_File") + strCipherCert);

                    if (string.IsNullOrEmpty(cipherCert))
                    {
                        ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Cert_Erro"));
                        return Resources.GetResourceString("Create_DigitalEnvelope_ErrCertCont");
                    }
                    // Mode 3 reverses the order: the GUID is first sealed with the certificate and
                    // checked by a round trip. That sealed value is then wrapped again with
                    // strEncodePri. Any algType outside -1 to 3 reaches the writing stage with
                    // strSealer still empty.
                    strCert = strSealer = GetEncryptSK(strGUID, cipherCert);
                    ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Cert_Decodechipertext"));
                    string str = GetDecryptSK(strCert);
                    if (str != strGUID)
                    {
                        ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_DecodechipertextError"));
                        return Resources.GetResourceString("Create_DigitalEnvelope_GUI_encodError");
                    }
                    //密钥信封加密证书
                    strSealer = GetEncryptSK(strSealer, strEncodePri);
                    if (string.IsNullOrEmpty(strSealer))
                    {
                        ShowLog(Resources.GetResourceString("Create_DigitalEnvelope_Key_error"));
                        return Resources.GetResourceString("Create_DigitalEnvelope_Key_encodError");
                    }
                }

                UpdateProgressBar(TextResources.GetString(2132), 10m);
                string strMsg = string.Format(TextResources.GetString(2166));
                ShowLog(strMsg);
                // An existing output file is removed first; if it can't be deleted the method
                // returns before creating anything.
                if (File.Exists(newFileName))
                {
                    ShowLog(TextResources.GetString(2194));
                    try
                    {
                        File.Delete(newFileName);
                    }
                    catch (Exception deleteEx)
                    {
                        ShowLog(TextResources.GetString(2220));
                        ShowLog(TextResources.GetString(2232) + deleteEx.Message + "\r\n" + deleteEx.StackTrace);
                        return TextResources.GetString(2260);
                    }
                }
                // The temporary file receives exactly the same Base64 body as the output, so its
                // hash can be taken later without the header or trailer.
                string tempFileName = newFileName + TextResources.GetString(2276);
                FileStream outStream = File.Open(newFileName, FileMode.Create, FileAccess.Write);
                FileStream tempStream = File.Open(tempFileName, FileMode.Create, FileAccess.Write);
                ShowLog(TextResources.GetString(2288));
                // The header fields are written before the encrypted body.
                WriteUtf8(outStream, TextResources.GetString(2304));
                WriteUtf8(outStream, TextResources.GetString(2388));
                WriteXmlSection(outStream, TextResources.GetString(2520), unitName);
                WriteXmlSection(outStream, TextResources.GetString(2550), userName);
                ShowLog(TextResources.GetString(2574));
                WriteXmlSection(outStream, TextResources.GetString(2610), strCertSN);
                strMsg = string.Format(TextResources.GetString(2642));
                ShowLog(strMsg);
                WriteUtf8(outStream, TextResources.GetString(2696));

                //加密文件内容
                IntPtr hProv = IntPtr.Zero;
                ShowLog(TextResources.GetString(2726));
                // PrimaryProviderType is tried with flags 0, new keyset, machine keyset and
                // silent, in that order, stopping at the first success. If all four fail,
                // FallbackProviderType is tried once. That last result isn't checked here; a
                // failure shows up as a zero hKey below.
                if (!CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, 0u)
                    && !CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, AcquireFlagNewKeyset)
                    && !CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, AcquireFlagMachineKeyset)
                    && !CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, AcquireFlagSilent))
                {
                    CryptAcquireContextW(ref hProv, null, null, FallbackProviderType, AcquireFlagSilent);
                }
                ShowLog(TextResources.GetString(2750));
                IntPtr hHash = IntPtr.Zero;
                IntPtr hKey = IntPtr.Zero;
                // The key is derived from a hash of the GUID text, not from the text itself.
                CryptCreateHash(hProv, HashAlgorithmId, 0u, 0u, ref hHash);
                byte[] keyBytes = new byte[strGUID.Length];
                // Each hex character is ASCII, so the 32 characters become 32 bytes.
                for (int k = 0; k < strGUID.Length; k++)
                {
                    keyBytes[k] = (byte)strGUID[k];
                }
                CryptHashData(hHash, keyBytes, (uint)keyBytes.Length, 0u);
                CryptDeriveKey(hProv, KeyAlgorithmId, hHash, 0u, ref hKey);
                // The hash handle is no longer needed once the key exists; the key handle stays
                // valid on its own.
                CryptDestroyHash(hHash);
                // With no key, the provider is released and both streams are closed. Both partial
                // files are deleted before returning.
                if (hKey == IntPtr.Zero)
                {
                    if (hProv != IntPtr.Zero)
                    {
                        CryptReleaseContext(hProv, 0u);
                    }
                    outStream.Close();
                    tempStream.Close();
                    File.Delete(tempFileName);
                    File.Delete(newFileName);
                    return Resources.GetResourceString("Create_DigitalEnvelope_Falied");
                }

                // Reads fill at most 768 bytes, but 777 is passed to CryptEncrypt as the buffer
                // length. That leaves 9 spare bytes for what encryption adds on the final call.
                int bufferSize = 777;
                byte[] readBuffer = new byte[bufferSize];
                // Standard Base64 of 777 bytes is 4 × 259 = 1036 characters, which fits in 1200.
                byte[] base64Buffer = new byte[1200];
                int bytesRead = 0;
                int totalRead = 0;
                // The file length decides which read is the final one and scales the progress bar.
                long fileLength = new FileInfo(filename).Length;
                UpdateProgressBar(TextResources.GetString(2774), 20m);
                FileStream inStream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                int blockCount = 0;
                do
                {
                    // 768 is a multiple of 3. A non-final chunk that stays 768 bytes after
                    // encryption encodes to exactly 1024 Base64 characters with no '=' padding, so
                    // the chunks join into one continuous encoding.
                    bytesRead = inStream.Read(readBuffer, 0, 768);
                    // An empty source gives a length of 0. The first read then returns 0 and the
                    // loop exits without any final encrypt call, leaving the body empty.
                    if (bytesRead == 0)
                    {
                        break;
                    }
                    totalRead += bytesRead;
                    // The final flag is set on the read that reaches the file length. For a
                    // 2000-byte file the reads are 768, 768 (total 1536) and then 464, and only
                    // the last is final.
                    if (totalRead < fileLength)
                    {
                        CryptEncrypt(hKey, IntPtr.Zero, false, 0, readBuffer, ref bytesRead, bufferSize);
                    }
                    else
                    {
                        CryptEncrypt(hKey, IntPtr.Zero, true, 0, readBuffer, ref bytesRead, bufferSize);
                    }
                    // bytesRead is reused to hold the Base64 length that both streams write.
                    bytesRead = NorvoBex.ComFunction.Base64Enc(readBuffer, base64Buffer, bytesRead);
                    outStream.Write(base64Buffer, 0, bytesRead);
                    tempStream.Write(base64Buffer, 0, bytesRead);
                    // Progress runs from 20 to 90. At 1536 of 2000 bytes it is 1536 × 70 / 2000 +
                    // 20 = 73.76, which the label shows as "73" by cutting at the '.'.
                    decimal progress = (decimal)totalRead * 70.0m / fileLength + 20m;
                    // The bar updates on the first block and then on every 50th block.
                    if (blockCount % 50 == 0)
                    {
                        UpdateProgressBar(TextResources.GetString(2810) + progress.ToString().Split('.')[0] + TextResources.GetString(2848), progress);
                    }
                    blockCount++;
                } while (totalRead < fileLength);
                inStream.Close();
                // The temporary file is closed here so it can be hashed after the trailer fields
                // are written.
                tempStream.Close();
                if (hKey != IntPtr.Zero)
                {
                    CryptDestroyKey(hKey);
                }
                if (hProv != IntPtr.Zero)
                {
                    CryptReleaseContext(hProv, 0u);
                }
                // This is written after the body and before the trailer fields.
                WriteUtf8(outStream, TextResources.GetString(2854));
                UpdateProgressBar(TextResources.GetString(2890), 90m);
                strMsg = string.Format(TextResources.GetString(2934));
                ShowLog(strMsg);

                //签名及附加信息
                UpdateProgressBar(TextResources.GetString(3004), 92m);
                ShowLog(TextResources.GetString(3050) + filename);
                // The signature covers the original plaintext file, attached or detached according
                // to bDetach.
                string strSignature = SignFileSha1(filename, bDetach);
                WriteXmlSection(outStream, TextResources.GetString(3072), strSignature);
                string signatureHash = NorvoBex.ComFunction.HashString(strSignature);
                WriteXmlSection(outStream, TextResources.GetString(3114), signatureHash);
                WriteXmlSection(outStream, TextResources.GetString(3166), wxUserIDNew);
                WriteXmlSection(outStream, TextResources.GetString(3208), strCipherCert);
                WriteXmlSection(outStream, TextResources.GetString(3250), strSingerCert);
                WriteXmlSection(outStream, TextResources.GetString(3278), strSealer);
                string sealerHash = NorvoBex.ComFunction.HashString(strSealer);
                WriteXmlSection(outStream, TextResources.GetString(3312), sealerHash);
                WriteXmlSection(outStream, TextResources.GetString(3356), wxUserID);
                WriteXmlSection(outStream, TextResources.GetString(3380), strOAReceriverCode);
                string certUnitName = GetCertUnitName();
                WriteXmlSection(outStream, TextResources.GetString(3408), certUnitName);
                DateTime now = DateTime.Now;
                string strTime = now.ToString(TextResources.GetString(3428));
                WriteXmlSection(outStream, TextResources.GetString(3470), strTime);
                // Each timestamped field below is followed by a hash of strTime joined with its
                // value, which ties those values to the recorded time.
                strMsg = GetCurrentMachineKey();
                WriteXmlSection(outStream, TextResources.GetString(3494), strMsg);
                strMsg = strTime + strMsg;
                strMsg = NorvoBex.ComFunction.HashString(strMsg);
                WriteXmlSection(outStream, TextResources.GetString(3518), strMsg);
                WriteXmlSection(outStream, TextResources.GetString(3550), strGWMessageID);
                strMsg = strTime + strGWMessageID;
                strMsg = NorvoBex.ComFunction.HashString(strMsg);
                WriteXmlSection(outStream, TextResources.GetString(3568), strMsg);
                // The digest-info field joins the GUID hash and the plaintext SHA1 digest with a
                // resource-string separator.
                string digestInfo = hashGUID + TextResources.GetString(3594) + strDigist;
                WriteXmlSection(outStream, TextResources.GetString(3604), digestInfo);
                UpdateProgressBar(TextResources.GetString(3622), 94m);
                // This is the SHA1 of the Base64 body bytes exactly as written; the temporary file
                // is deleted once it has been hashed.
                string contentHash = NorvoBex.ComFunction.HashFile(tempFileName, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(tempFileName);
                WriteXmlSection(outStream, TextResources.GetString(3672), contentHash);
                WriteXmlSection(outStream, TextResources.GetString(3686), TextResources.GetString(3706));
                // The content hash, signature, wxUserID, receiver code and certificate unit name
                // are joined with separators. They are encrypted with EncryptStr and stored as one
                // field.
                string checkText = string.Concat(new string[]
                {
                    contentHash, TextResources.GetString(3714),
                    strSignature, TextResources.GetString(3714),
                    wxUserID, TextResources.GetString(3714),
                    strOAReceriverCode, TextResources.GetString(3714),
                    certUnitName, TextResources.GetString(3720)
                });
                string checkCipher = EncryptStr(TextResources.GetString(3754), checkText);
                WriteXmlSection(outStream, TextResources.GetString(3786), checkCipher);
                WriteXmlSection(outStream, TextResources.GetString(3804), strSignComment);
                WriteXmlSection(outStream, TextResources.GetString(3824), strGWSender);
                strMsg = strTime + strSignComment + strGWSender;
                strMsg = NorvoBex.ComFunction.HashString(strMsg);
                WriteXmlSection(outStream, TextResources.GetString(3850), strMsg);
                WriteUtf8(outStream, TextResources.GetString(3884));
                // The output is flushed and closed before verification, because DecryptFile reads
                // it back from disk.
                outStream.Flush();
                outStream.Close();
                ShowLog(TextResources.GetString(3906));
                UpdateProgressBar(TextResources.GetString(3942), 95m);
                strMsg = string.Format(TextResources.GetString(3986));
                ShowLog(strMsg);

                //核对导出的加密证书
                if (algType == 2 || algType == 3)
                {
                    try
                    {
                        ShowLog(TextResources.GetString(4016) + exportCert);
                        if (File.Exists(exportCert))
                        {
                            ShowLog(TextResources.GetString(4030));
                            string exportedCert = File.ReadAllText(exportCert);
                            if (strCipherCert != exportedCert)
                            {
                                ShowLog(TextResources.GetString(4056));
                                ShowLog(TextResources.GetString(4094) + exportedCert);
                                ShowLog(TextResources.GetString(4122) + strCipherCert);
                                return TextResources.GetString(4154);
                            }
                        }
                        else
                        {
                            ShowLog(TextResources.GetString(4170));
                        }
                    }
                    catch (Exception checkEx)
                    {
                        ShowLog(TextResources.GetString(4198));
                        ShowLog(TextResources.GetString(4208) + checkEx.Message + "\r\n" + checkEx.StackTrace);
                        return TextResources.GetString(4268);
                    }
                }

                //解密并验证生成的文件
                UpdateProgressBar(TextResources.GetString(4284), 100m);
                ShowLog(TextResources.GetString(4338));
                string verifyFileName = newFileName + TextResources.GetString(4358);
                // The new file is decrypted with the GUID into a sibling file, whose signature is
                // then checked. Only a matching FileVerify result deletes that file and returns
                // success.
                if (DecryptFile(newFileName, verifyFileName, strGUID, (string)null))
                {
                    ShowLog(TextResources.GetString(4370));
                    string verifyResult = FileVerify(verifyFileName, strSingerCert, strSignature, bDetach, null, 0, 1);
                    if (verifyResult == TextResources.GetString(4400))
                    {
                        File.Delete(verifyFileName);
                        strMsg = string.Format(TextResources.GetString(4418));
                        ShowLog(strMsg);
                        return TextResources.GetString(4400);
                    }
                }
                // If decryption or verification fails, the verify file is deleted and control
                // falls to the general failure return. The encrypted output file stays on disk.
                File.Delete(verifyFileName);
                ShowLog(TextResources.GetString(2232));
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown, so the caller sees only the failure
                // message below.
                ShowLog(Resources.GetResourceString("encodeFileCmdAlgorithmID") + ex.StackTrace + "\r\n" + ex.Message);
            }
            return Resources.GetResourceString("Create_DigitalEnvelope_Falied"); //创建数字信封失败
        }
    }
}
