/*
 * Builds an encrypted, signed bid file as XML. It checks the inputs and that the signing-unit and
 * enterprise certificates agree, then makes a random 128-character secret and wraps it with one or
 * two key sources chosen by EnCryptType. A CryptoAPI session key derived from a hash of that
 * secret encrypts the input file chunk by chunk. The ciphertext goes into the XML as Base64,
 * followed by a signature, certificate data, the wrapped secret and several hashes tied to the
 * creation time. Messages leave through the EndHandle label, and "1" is returned only when the
 * finished file decrypts with the same secret and its signature verifies.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using NorvoBex;
using log4net;

namespace CertificateTbFiles
{
    internal abstract partial class TbFileBuilder : CABase
    {
        /// <summary>
        /// Returns "1" on full success, a message string when an input or check is rejected, or "0"
        /// when key derivation fails, an exception is caught, or the final decrypt-and-verify does
        /// not give "1". Mode 0 instead returns whatever CreateLastTBFileNoEnCryt returns.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        [Obsolete("即将删除")]
        public override String CreateLastTBFileJSZX(String MyFilePath, String FileSavePath, String XMLTXLPath, String OrigentDocPath, int EnCryptType, Int16 SignX, String PageIndex, String PageIndex0, String PageIndex1, String PageIndex2, String PageIndex3, String PageIndex4, String ZTBTBMC)
        {
            String ShowMsg;
            String RetVal;
            String CertEncrypt;
            String CertConext;
            String CertSN;
            String KeySN;
            Stream Cert;
            String CertHash;
            FileStream OutFile, OutFile0;
            // ctx, hHash and hKey are CryptoAPI handles; the hash is destroyed right after the key
            // is derived, and the key and context are released after the encryption loop.
            IntPtr ctx;
            IntPtr hHash, hKey;
            int i, ret;
            byte[] BufEn;
            long AllBytes;
            FileStream InFile;
            decimal tempValue;


            String CertEncrypt0;
            String tempStr;
            String tempStr1;
            String tempStr2;
            String tempStr3;
            String tempStr6;
            String tempStr7;
            String tempSignature;

            try
            {

                ShowLog("======制作投标签名文件开始=========");

                ShowLog("1-判断参数是否合法>>开始");

                ShowLog("传入参数: MyFilePath=" + MyFilePath);
                // Both paths are required: MyFilePath is the plaintext to encrypt and sign, and
                // FileSavePath is the XML result.
                if (string.IsNullOrEmpty(MyFilePath) || string.IsNullOrEmpty(FileSavePath))
                {
                    RetVal = "加密起始文件和加密后保存文件名不可为空";
                    goto EndHandle;
                }

                ShowLog("1-判断参数是否合法>>2");

                // SignX is passed on to signing and to the final verification, and must be 0 or 1.
                if (SignX < 0 || SignX > 1)
                {
                    RetVal = "指定水印打印方式(SignX)应为 1 或 0";
                    goto EndHandle;
                }

                if (!File.Exists(XMLTXLPath))
                {
                    ShowLog("1-判断参数是否合法>>3");

                    RetVal = "标包文件不存在";
                    goto EndHandle;
                }

                if (!File.Exists(OrigentDocPath))
                {
                    ShowLog("1-判断参数是否合法>>3");

                    RetVal = "招标源文件不存在";
                    goto EndHandle;
                }

                // The file text is kept with '<', '>' and line breaks removed, so it can later be
                // written as the body of the XMLTXL element without adding markup.
                String PageIndex01 = File.ReadAllText(XMLTXLPath).Replace("<","").Replace(">","").Replace("\r","").Replace("\n","");
                // The mode is rejected only when it is neither 0 nor 1 and IsCertificateValid also
                // fails on the stripped text; if the text passes, modes such as -1, 2, 3 or 5 get
                // through.
                if ((EnCryptType != 0) && (EnCryptType != 1) && !IsCertificateValid(PageIndex01))
                {
                    RetVal = "加密方式(EncryptType)应为 1 或 0";
                    goto EndHandle;
                }

                String PageIndex02 = File.ReadAllText(OrigentDocPath).Replace("<", "").Replace(">", "").Replace("\r", "").Replace("\n", "");
                if ((EnCryptType != 0) && (EnCryptType != 1) && !IsCertificateValid(PageIndex02))
                {
                    RetVal = "加密方式(EncryptType)应为 1 或 0";
                    goto EndHandle;
                }
                
                ShowLog("1-判断参数是否合法>>11");

                // Four GUIDs without dashes give 32 hex characters each, so GUID is 128 ASCII
                // characters: the session secret that is wrapped per mode, hashed into FileHash
                // and fed to key derivation.
                Guid G1 = Guid.NewGuid();
                String G11 = G1.ToString().Replace("-", "");
                Guid G2 = Guid.NewGuid();
                String G22 = G2.ToString().Replace("-", "");
                Guid G3 = Guid.NewGuid();
                String G33 = G3.ToString().Replace("-", "");
                Guid G4 = Guid.NewGuid();
                String G44 = G4.ToString().Replace("-", "");
                String GUID = G11 + G22 + G33 + G44;

                ShowLog("1-判断参数是否合法>>结束");

                // Only this hash of the secret is written, in the FileHash element next to the
                // plaintext SHA-1.
                String HashTBFile = ComFunction.HashStringNew(GUID);

                ShowLog("2-计算投标文件的HASH值>>开始");

                // CertHash is the SHA-1 of the plaintext file, taken before any encryption.
                Cert = new FileStream(MyFilePath, FileMode.Open, FileAccess.Read);
                CertHash = ComFunction.Hash(Cert, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                Cert.Close();
                UpdateProgressBar("正在计算投标文件的HASH值", 5);
                ShowLog("2-计算投标文件的HASH值>>结束");

                CertEncrypt0 = "";
                EnCryptType = (short)EnCryptType;
                ShowLog("得到文件加密方式" + EnCryptType.ToString());

                // The file at this fixed path beside the executable is removed before the
                // certificate calls, so a copy found by the check after the result is written was
                // created after this point. If it cannot be deleted, the method stops before any
                // output exists.
                String tempPathSecKey = System.Windows.Forms.Application.StartupPath + "\\TempXXX.temp";

                //清理上次可能保存的临时文件
                try
                {
                    if (File.Exists(tempPathSecKey))
                    {
                        File.Delete(tempPathSecKey);
                    }
                }
                catch (Exception ex001)
                {
                    ShowLog("===临时temp文件可能被锁定不能删除");
                    RetVal = "===临时temp文件可能被锁定不能删除";
                    goto EndHandle;
                }

                // CertEncrypt is the signing-unit certificate and CertEncrypt01 what
                // AppendCertInfoToFile returns for it; modes 1, 2 and 3 wrap the secret with
                // CertEncrypt01 and require it to be non-empty.
                CertEncrypt = GetCertEncrypt();
                String CertEncrypt01 = AppendCertInfoToFile(CertEncrypt);

                CertConext = GetCertConext();
                ShowLog("企业证书上下文=" + CertConext);
                CertSN = GetCertContent(CertConext, AlvorioCAType.X509Struct.SERIALNUMBER);

                KeySN = GetCertSN();

                bool CheckCertSN;

                // KeySN is compared with the enterprise certificate serial only when this returns
                // true; dashes and case are ignored, so "0a-1b" and "0A1B" match.
                CheckCertSN = IsNeedCheckGetCertSN();

                if (CheckCertSN)
                {
                    if (CertSN.Replace("-", "").ToUpper() != KeySN.Replace("-", "").ToUpper())
                    {
                        ShowLog("===企业证书的序列号和硬件标识的序列号不一致===" + CertSN + ">>" + KeySN);
                        RetVal = "企业证书的序列号和硬件标识的序列号不一致";
                        goto EndHandle;
                    }
                }
                
                // For every mode except -1, including 0 before its hand-off, both certificates
                // must have a non-empty subject, and the two subjects must be equal as strings.
                if (EnCryptType != -1)
                {
                    tempStr1 = GetCertContent(CertEncrypt, AlvorioCAType.X509Struct.SUBJECT);
                    tempStr2 = GetCertContent(CertConext, AlvorioCAType.X509Struct.SUBJECT);

                    if (string.IsNullOrEmpty(tempStr1))
                    {
                        ShowLog("===制作单位签名证书主体信息为空");
                        RetVal = "制作单位签名证书主体信息为空";
                        goto EndHandle;
                    }

                    if (string.IsNullOrEmpty(tempStr2))
                    {
                        ShowLog("===企业证书主体信息为空");
                        RetVal = "企业证书主体信息为空";
                        goto EndHandle;
                    }

                    if (tempStr1 != tempStr2)
                    {
                        ShowLog("===证书主体信息不一致===" + tempStr1 + "     " + tempStr2);
                        RetVal = "制作单位签名证书和企业证书主体信息不一致";
                        goto EndHandle;
                    }

                }

                // Mode -1 wraps the secret with XMLTXLPath only.
                if (EnCryptType == -1)
                {
                    ShowLog("===开始对会话密钥进行加密");
                    CertEncrypt0 = GetEncryptSK(GUID, XMLTXLPath);
                    if (string.IsNullOrEmpty(CertEncrypt0))
                    {
                        ShowLog("===投标签名文件加密失败");
                        RetVal = "投标签名文件加密失败";
                        goto EndHandle;
                    }
                }


                // Mode 0 hands the whole job to CreateLastTBFileNoEnCryt and returns its result
                // unchanged; nothing below runs.
                if (EnCryptType == 0)
                {
                    RetVal = CreateLastTBFileNoEnCryt(MyFilePath, FileSavePath, XMLTXLPath, SignX, PageIndex, PageIndex0, PageIndex1, PageIndex2, PageIndex3, ZTBTBMC, PageIndex4);
                    goto EndHandle;
                }


                //1为制作单位公钥加密
                if (EnCryptType == 1)
                {
                    // Mode 1 wraps the secret with CertEncrypt01 and unwraps it again with
                    // GetDecryptSK; if the result differs from GUID, the method stops before any
                    // output is written.
                    ShowLog("CertEncrypt=" + CertEncrypt);

                    if (string.IsNullOrEmpty(CertEncrypt01))
                    {
                        ShowLog("===文件加密的公钥未读取到");
                        RetVal = "文件加密的公钥未读取到";
                        goto EndHandle;
                    }

                    CertEncrypt0 = GetEncryptSK(GUID, CertEncrypt01);
                    ShowLog("--");
                    tempStr = GetDecryptSK(CertEncrypt0);
                    if (tempStr != GUID)
                    {
                        ShowLog("===投标签名文件加密后解密验证失败");
                        RetVal = "投标签名文件加密后解密失败";
                        goto EndHandle;
                    }
                }

                //2为双重，外层使用自己企业证书加密后，使用制作单位的公钥再次加密
                if (EnCryptType == 2)
                {
                    // Mode 2 wraps the secret with XMLTXLPath and keeps that value in tempStr7,
                    // then wraps it again with CertEncrypt01. The round-trip check expects the
                    // outer unwrap to give back the inner value, not GUID.
                    ShowLog("================AA");
                    tempStr7 = CertEncrypt0 = GetEncryptSK(GUID, XMLTXLPath);
                    ShowLog("CertEncrypt=" + CertEncrypt);

                    if (string.IsNullOrEmpty(CertEncrypt0))
                    {
                        ShowLog("===投标签名文件加密失败");
                        RetVal = "投标签名文件加密失败";
                        goto EndHandle;
                    }

                    if (string.IsNullOrEmpty(CertEncrypt01))
                    {
                        ShowLog("===文件加密的公钥未读取到");
                        RetVal = "文件加密的公钥未读取到";
                        goto EndHandle;
                    }

                    CertEncrypt0 = GetEncryptSK(CertEncrypt0, CertEncrypt01);
                    ShowLog("--");
                    tempStr = GetDecryptSK(CertEncrypt0);
                    if (tempStr != tempStr7)
                    {
                        ShowLog("===投标签名文件加密后解密验证失败");
                        RetVal = "投标签名文件加密后解密失败";
                        goto EndHandle;
                    }
                }

                //3为双重，内层使用制作单位的公钥加密，外层用自己企业证书加密
                if (EnCryptType == 3)
                {
                    // Mode 3 reverses mode 2. The inner wrap uses CertEncrypt01 and is checked
                    // against GUID; the outer wrap with XMLTXLPath is only checked for being
                    // non-empty.
                    tempStr3 = "";
                    ShowLog("--");
                    ShowLog("CertEncrypt=" + CertEncrypt);

                    if (string.IsNullOrEmpty(CertEncrypt01))
                    {
                        ShowLog("===文件加密的公钥未读取到");
                        RetVal = "文件加密的公钥未读取到";
                        goto EndHandle;
                    }

                    tempStr3 = CertEncrypt0 = GetEncryptSK(GUID, CertEncrypt01);
                    ShowLog("--");

                    tempStr = GetDecryptSK(tempStr3);
                    if (tempStr != GUID)
                    {
                        ShowLog("===投标签名文件加密后解密验证失败");
                        RetVal = "投标签名文件加密后解密失败";
                        goto EndHandle;
                    }

                    CertEncrypt0 = GetEncryptSK(CertEncrypt0, XMLTXLPath);
                    if (string.IsNullOrEmpty(CertEncrypt0))
                    {
                        ShowLog("===投标签名文件加密失败");
                        RetVal = "投标签名文件加密失败";
                        goto EndHandle;
                    }
                }

                // Mode 5 wraps with XMLTXLPath, then wraps that result with OrigentDocPath, with
                // no unwrap check. A mode not handled above, such as 4, leaves CertEncrypt0 empty
                // and continues.
                if (EnCryptType == 5)
                {
                    ShowLog("===开始对投标签名文件加密");
                    CertEncrypt0 = GetEncryptSK(GUID, XMLTXLPath);
                    if (string.IsNullOrEmpty(CertEncrypt0))
                    {
                        ShowLog("===投标签名文件加密失败");
                        RetVal = "投标签名文件加密失败";
                        goto EndHandle;
                    }

                    ShowLog("===开始对源文件加密");
                    CertEncrypt0 = GetEncryptSK(CertEncrypt0, OrigentDocPath);
                    if (string.IsNullOrEmpty(CertEncrypt0))
                    {
                        ShowLog("===源文件加密失败");
                        RetVal = "源文件失败";
                        goto EndHandle;
                    }


                }

                

                UpdateProgressBar("3-得到会话密钥密文>>开始", 10);
                ShowMsg = "3-得到会话密钥密文>>结束";
                ShowLog(ShowMsg);

                // An existing result file is removed first; if it is locked, the method stops with
                // a message before opening anything.
                if (File.Exists(FileSavePath))
                {
                    ShowLog("4-1、删除预保存文件>> 存在 ");
                    try
                    {
                        File.Delete(FileSavePath);
                    }
                    catch (Exception ex)
                    {
                        ShowLog("4-1、删除预保存文件>> 失败");
                        ShowLog("4-1、删除预保存文件>> " + ex.Message + " >>" + ex.StackTrace);
                        RetVal = "投标文件被占用请释放";
                        goto EndHandle;
                    }
                }

                // The .temp file receives exactly the same Base64 ciphertext as the Signature
                // element and nothing else, so EncFileHash below covers the ciphertext alone.
                String FileSaveFileTemp = FileSavePath + ".temp";
                OutFile = File.Open(FileSavePath, FileMode.Create, FileAccess.Write);
                OutFile0 = File.Open(FileSaveFileTemp, FileMode.Create, FileAccess.Write);

                //文件头-----------------
                ShowLog("4-2、写入文件头");
                WriteUtf8(OutFile, "<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                WriteUtf8(OutFile, "<DocumentElement>");

                // PageIndex and PageIndex0 go into the header unchanged; the serial written here
                // is the hardware KeySN, not CertSN.
                WriteXmlSection(OutFile, "标包文件名", PageIndex);
                WriteXmlSection(OutFile, "标段", PageIndex0);

                ShowLog("4-3、写入证书序列号");
                WriteXmlSection(OutFile, "CertSN", KeySN);

                ShowMsg = "4-3、文件头写入结束";
                ShowLog(ShowMsg);
                // This element stays open while the encrypted body streams into it, and is closed
                // after the loop.
                WriteUtf8(OutFile, "<Signature>");

                ctx = IntPtr.Zero;
                ShowLog("4-4、获取加密上下文");
                // The primary provider is tried with no flags, then a new keyset, the machine
                // keyset and silent mode, stopping at the first success. Only if all four fail is
                // the fallback provider tried, in silent mode.
                if (!CryptAcquireContextW(ref ctx, null, null, PrimaryProviderType, 0) && !CryptAcquireContextW(ref ctx, null, null, PrimaryProviderType, AcquireFlagNewKeyset) && !CryptAcquireContextW(ref ctx, null, null, PrimaryProviderType, AcquireFlagMachineKeyset) && !CryptAcquireContextW(ref ctx, null, null, PrimaryProviderType, AcquireFlagSilent))
                {
                    CryptAcquireContextW(ref ctx, null, null, FallbackProviderType, AcquireFlagSilent);
                }

                ShowLog("4-5、生成会话密钥");
                hHash = IntPtr.Zero;
                hKey = IntPtr.Zero;
                CryptCreateHash(ctx, HashAlgorithmId, 0, 0, ref hHash);

                // GUID is 128 characters, so the loop fills the 128-byte buffer exactly; each hex
                // character becomes its ASCII byte, and all 128 bytes are hashed.
                byte[] BufTemp0 = new byte[128];
                for (i = 0; i < GUID.Length; i++)
                {
                    BufTemp0[i] = (byte)GUID[i];
                }

                CryptHashData(hHash, BufTemp0, (uint)BufTemp0.Length, 0);
                CryptDeriveKey(ctx, KeyAlgorithmId, hHash, 0, ref hKey);
                CryptDestroyHash(hHash);
                // A zero key means derivation failed; both output files are then closed and
                // deleted, and "0" is returned.
                if (hKey == IntPtr.Zero)
                {
                    if (ctx != IntPtr.Zero)
                    {
                        CryptReleaseContext(ctx, 0);
                    }
                    OutFile.Close();
                    OutFile0.Close();
                    File.Delete(FileSaveFileTemp);
                    File.Delete(FileSavePath);
                    return "0";
                }

                // Chunks of 768 bytes are read into a 777-byte buffer, and ret is passed to
                // CryptEncrypt as the buffer length, leaving room for padding on the final block.
                // Since 768 is a multiple of 3, a full chunk becomes 1024 Base64 characters, well
                // inside the 1200-byte output buffer.
                ret = 777;
                BufEn = new byte[ret];
                byte[] BufEndE0 = new byte[1200];
                int ReadNum = 0;
                int ReadNumTT = 0;

                AllBytes = new FileInfo(MyFilePath).Length;
                UpdateProgressBar("文件加密中>>开始", 20);
                InFile = File.Open(MyFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                int iTimeCounter = 0;
                do
                {
                    ReadNum = InFile.Read(BufEn, 0, 768);
                    if (ReadNum == 0)
                    {
                        break;
                    }
                    ReadNumTT = ReadNumTT + ReadNum;

                    // The final flag is set only on the chunk that brings the running total to the
                    // file length, so padding is added once at the end. An empty file never
                    // reaches CryptEncrypt, because its first read returns 0.
                    if (ReadNumTT < AllBytes)
                    {
                        CryptEncrypt(hKey, IntPtr.Zero, false, 0, BufEn, ref ReadNum, ret);
                    }
                    else
                    {
                        CryptEncrypt(hKey, IntPtr.Zero, true, 0, BufEn, ref ReadNum, ret);
                    }

                    // Each encrypted chunk is Base64-encoded on its own and written to both the
                    // result and the .temp copy.
                    ReadNum = ComFunction.Base64Enc(BufEn, BufEndE0, ReadNum);
                    OutFile.Write(BufEndE0, 0, ReadNum);
                    OutFile0.Write(BufEndE0, 0, ReadNum);

                    // Progress runs from 20 to 90 across the file: with 500000 of 1000000 bytes
                    // read, 500000 * 70 / 1000000 + 20 = 55. The bar updates on the first chunk
                    // and then every 50 chunks, and its text shows the part before '.'.
                    tempValue = ((decimal)ReadNumTT * 70.0m / (decimal)AllBytes) + 20;

                    if ((iTimeCounter % 50) == 0)
                    {
                        UpdateProgressBar("文件加密中>>" + tempValue.ToString().Split('.')[0] + "%", tempValue);
                    }

                    iTimeCounter++;
                } while (ReadNumTT < AllBytes);

                // The .temp copy is closed here so it can be hashed later; the key and context are
                // released before signing, which does not use them.
                InFile.Close();
                OutFile0.Close();

                if (hKey != IntPtr.Zero)
                {
                    CryptDestroyKey(hKey);
                }
                if (ctx != IntPtr.Zero)
                {
                    CryptReleaseContext(ctx, 0);
                }
                WriteUtf8(OutFile, "</Signature>");
                UpdateProgressBar("文件加密中>>结束", 90);
                ShowMsg = "文件加密中>>结束";
                ShowLog(ShowMsg);


                //4.加密文件下处理>>
                UpdateProgressBar("文件签名中>>开始", 92);
                ShowLog("4.1、加密文件路径>>" + MyFilePath);
                // The signature covers the plaintext file, not the ciphertext, and its hash is
                // stored right after it.
                tempSignature = SignFileSha1(MyFilePath, SignX);
                WriteXmlSection(OutFile, "Signature", tempSignature);
                tempStr = ComFunction.HashString(tempSignature);
                WriteXmlSection(OutFile, "SignatureHash", tempStr);
                WriteXmlSection(OutFile, "XMLTXL", PageIndex01);
                WriteXmlSection(OutFile, "CertEncrypt", CertEncrypt);
                WriteXmlSection(OutFile, "CertConext", CertConext);
                // SessionKey holds the secret as wrapped by the chosen mode, which is empty for
                // modes not handled above.
                WriteXmlSection(OutFile, "SessionKey", CertEncrypt0);
                tempStr = ComFunction.HashString(CertEncrypt0);
                WriteXmlSection(OutFile, "SessionKeyHash", tempStr);

                WriteXmlSection(OutFile, "PageIndex1", PageIndex1);
                WriteXmlSection(OutFile, "PageIndex2", PageIndex2);

                tempStr6 = GetCertUnitName();
                WriteXmlSection(OutFile, "UnitName", tempStr6);


                // The timestamp, in yyyy-MM-dd HH:mm:ss form, is prefixed to MachineKey, to
                // PageIndex3 and later to ZTBTBMC plus PageIndex4 before each is hashed, so all
                // three hashes depend on the same CreateTime string.
                DateTime tmpT0 = DateTime.Now;
                String tempType = tmpT0.ToString("yyyy-MM-dd HH:mm:ss");
                WriteXmlSection(OutFile, "CreateTime", tempType);
                tempStr = GetCurrentMachineKey();

                WriteXmlSection(OutFile, "MachineKey", tempStr);


                tempStr = tempType + tempStr;

                tempStr = ComFunction.HashString(tempStr);

                WriteXmlSection(OutFile, "MachineKeyHash", tempStr);

                WriteXmlSection(OutFile, "PageIndex3", PageIndex3);

                tempStr = tempType + PageIndex3;
                tempStr = ComFunction.HashString(tempStr);

                WriteXmlSection(OutFile, "PageIndex3Hash", tempStr);

                // FileHash joins the hash of the secret and the plaintext SHA-1 with "|||".
                tempStr1 = HashTBFile + "|||" + CertHash;
                WriteXmlSection(OutFile, "FileHash", tempStr1);

                UpdateProgressBar("文件摘要计算中", 94);
                // The .temp copy is hashed and then deleted, so EncFileHash is the SHA-1 of the
                // Base64 ciphertext without the XML around it; HashMode is written as a fixed
                // "01".
                String tempHashFile = ComFunction.HashFile(FileSaveFileTemp, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(FileSaveFileTemp);
                WriteXmlSection(OutFile, "EncFileHash", tempHashFile);
                WriteXmlSection(OutFile, "HashMode", "01");

                // CheckData joins the ciphertext hash, signature, PageIndex1, PageIndex2 and unit
                // name with '|' and a closing "END", then passes that string through EncryptStr
                // with a fixed first argument.
                tempStr1 = tempHashFile + "|" + tempSignature + "|" + PageIndex1 + "|" + PageIndex2 + "|" + tempStr6 + "|END";

                String tempEnCrypt = EncryptStr("AlvorioCA", tempStr1);
                WriteXmlSection(OutFile, "CheckData", tempEnCrypt);

                WriteXmlSection(OutFile, "ZTBTBMC", ZTBTBMC);
                WriteXmlSection(OutFile, "PageIndex4", PageIndex4);
                tempStr = tempType + ZTBTBMC + PageIndex4;
                tempStr = ComFunction.HashString(tempStr);
                WriteXmlSection(OutFile, "PageIndexHash", tempStr);
                WriteUtf8(OutFile, "</DocumentElement>");

                OutFile.Flush();
                OutFile.Close();
                ShowLog("4-加密投标文件并生成最终文件>>结束");

                UpdateProgressBar("文件制作中>>结束", 95);
                ShowMsg = "文件制作中>>结束";
                ShowLog(ShowMsg);

                // For modes 2 and 3 only, a temp file whose text differs from CertEncrypt ends the
                // call with "SecKeyNou", and the finished result file stays on disk. A missing
                // file is logged and accepted.
                if (EnCryptType == 2 || EnCryptType == 3)
                {
                    try
                    {
                        ShowLog("文件地址->" + tempPathSecKey);
                        if (File.Exists(tempPathSecKey))
                        {
                            ShowLog("文件存在");
                            String SourceC = File.ReadAllText(tempPathSecKey);

                            if (CertEncrypt != SourceC)
                            {
                                ShowLog("-----------进入判断密钥一致性拦截------------");
                                ShowLog("文件中存储公钥=" + SourceC);
                                ShowLog("临时取到证书公钥=" + CertEncrypt);
                                RetVal = "SecKeyNou";
                                goto EndHandle;

                            }
                        }
                        else
                        {
                            ShowLog("文件不存在");
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowLog("对临时密钥记录文件检查失败");
                        ShowLog(" " + ex.Message + " >>" + ex.StackTrace);
                        RetVal = "对临时密钥记录文件检查失败";
                        goto EndHandle;

                    }
                }


                UpdateProgressBar("文件制作完成", 100);
                ShowLog("5-最终文件>>结束");

                // The finished file is decrypted with GUID into a .VerifyFile copy, and FileVerify
                // checks it against the enterprise certificate and signature; only a "1" result
                // counts as success.
                String tempFile = FileSavePath + ".VerifyFile";
                if (DecryptFile(FileSavePath, tempFile, GUID, null))
                {
                    ShowLog("6-1、获取签名结果");
                    String result = FileVerify(tempFile, CertConext, tempSignature, SignX, null, 0, 1);
                    if (result == "1")
                    {
                        File.Delete(tempFile);
                        ShowMsg = "标签固化:";
                        ShowLog(ShowMsg);
                        RetVal = "1";
                        goto EndHandle;
                    }

                }
                // On any other outcome the copy is removed and control falls through to the "0"
                // return, leaving the result file in place.
                File.Delete(tempFile);
                ShowLog("=====================");

            }
            catch (Exception ex)
            {
                // Exceptions are logged with their stack trace and end as "0".
                ShowLog("6-验证环节>>" + ex.StackTrace + " >>" + ex.Message);
            }

            return "0";
        // Every exit with a message jumps here, as do mode 0 and the success path, and RetVal
        // becomes the result.
        EndHandle:
            return RetVal;
        }
    }
}
