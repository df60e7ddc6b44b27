/*
 * Builds a timestamp package from an input file and checks it before returning. The method
 * validates its arguments and reads the XML file, then hashes the original file. It checks the
 * signing certificate's serial number and, in most modes, the certificate subjects. It wraps a
 * random code into EncryptSK in the mode chosen by IsPdfformat. That same code seeds a CryptoAPI
 * key, which encrypts the file chunk by chunk into a base64 text container, followed by hashed
 * sections and a signature. A side copy of the ciphertext supplies its hash. The finished package
 * is then decrypted and verified, and that result decides the return value.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace CaContracts
{
    using StringTable = global::StringTable.StringTable;
    internal abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        /// <summary>
        /// 制作时间戳文件
        /// </summary>
        /// <param name="InFilePath">原文件</param>
        /// <param name="OutFilePath">制作时间戳文件生成的路径及文件名称</param>
        /// <param name="XmlFilePath">制作时间戳信息的XML文件路径</param>
        /// <param name="IsPdfformat">是否转换成PDF格式</param>
        /// <param name="IsEncrypt">是否加密</param>
        /// <param name="AdditionInformation">附加信息（转化附加信息）</param>
        /// <param name="txt01">自定义附加信息</param>
        /// <param name="txt02">自定义附加信息</param>
        /// <param name="txt03">自定义附加信息</param>
        /// <param name="txt04">自定义附加信息</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CreateLastTBFile_SM2(string InFilePath, string OutFilePath, string XmlFilePath, int IsPdfformat, Int16 IsEncrypt, string AdditionInformation, string Seal, string txt01, string txt02, string txt03, string txt04, string txt05)
        {
            // Any exception in the body is caught below, logged, and the method then falls through
            // to return "#E1999#".
            try
            {
                ShowLog("CreateLastTBFile_SM2");
                ShowLog("");
                ShowLog("InFilePath=" + InFilePath);
                string EncCert = "";
                string SignCert = "";

                // Only the input and output paths are checked for emptiness here; XmlFilePath is
                // checked just for existence further down.
                if (string.IsNullOrEmpty(InFilePath) || string.IsNullOrEmpty(OutFilePath))
                {
                    return ("#E21#");
                }

                ShowLog("传入的文件完整路径：");

                // IsEncrypt must be 0 or 1; the value is later passed on to
                // CreateLastTBFileNoEnCryt, SignFileWithSha1 and FileVerify.
                if (IsEncrypt < 0 || IsEncrypt > 1)
                {
                    return ("#E6#");
                }
                if (!File.Exists(XmlFilePath))
                {
                    ShowLog("文件不存在");
                    return ("#E19#");
                }
                // AddStr is the XML text with CR LF pairs, spaces and tabs removed, plus one fixed
                // phrase; it is written later as the "SignCert: " section.
                string AddStr = File.ReadAllText(XmlFilePath).Replace("\r\n", "").Replace(" ", "").Replace("	", "").Replace("维护人民警察职业道德规范！不 ", "");
                // The certificate check runs only when IsPdfformat is neither 0 nor 1: with 2 and
                // IsCertificateUsable false the result is "#E20#", while 0 and 1 skip the check.
                if (IsPdfformat != 0 && IsPdfformat != 1 && !IsCertificateUsable(AddStr))
                {
                    return ("#E20#");
                }
                ShowLog("解密、验签、验章 通过");

                // TimeStampCode is a GUID with its hyphens removed, 32 hex characters. It seeds
                // the symmetric key derived below, is the plaintext wrapped into EncryptSK, and is
                // passed to DecryptFile in the final check.
                String TimeStampCode = System.Guid.NewGuid().ToString().Replace("-", "");

                ShowLog("时间戳唯一标识 = ");
                // This hash becomes the part of the rawFileHash section before the hyphen.
                String TimeStampCodeHash = NorvoBex.ComFunction.HashStringNew(TimeStampCode);
                ShowLog("时间戳唯一标识的Hash值 = ");

                // 首先计算原始文件Hash
                FileStream fss = new FileStream(InFilePath, FileMode.Open, FileAccess.Read);
                // The SHA1 of the original file is taken before any encryption and becomes the
                // part of rawFileHash after the hyphen.
                String orgHash = NorvoBex.ComFunction.Hash(fss, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                fss.Close();
                UpdateProgressBar("原始文件Hash计算完毕", 5);
                ShowLog("原始文件 hash =");

                String EncryptSK = "";
                IsPdfformat = (short)IsPdfformat; //强制转化成short类型

                ShowLog("对原文件加密以及生成带签名信息的PDF转换始开始........... " + IsPdfformat.ToString());

                // p11file.txt next to the executable is deleted up front, so the comparison for
                // modes 2 and 3 near the end only sees a file written after this point.
                string p11PathAndFile = Application.StartupPath + "\\p11file.txt";
                try
                {
                    if (File.Exists(p11PathAndFile))
                    {
                        File.Delete(p11PathAndFile);
                    }
                }
                catch (Exception)
                {
                    ShowLog("清理p11文件失败");
                    return "对原文件加密及生成带签名信息的PDF转换失败！";
                }

                // EncCert comes from GetCertEncrypt, and SealCert, derived from it, is what modes
                // 1, 2 and 3 wrap with. SignCert is the signing certificate.
                EncCert = GetCertEncrypt();
                string SealCert = ConvertEncCertToSealCert(EncCert);
                SignCert = GetCertConext();
                ShowLog(StringTable.GetString2(83752) + SignCert);

                string SignCertSN = GetCertContent(SignCert, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);
                string CurrentCertSN = GetCertSN();
                // When IsNeedCheckGetCertSN() is true, both serial numbers are compared after one
                // table string is removed and both are upper-cased, so a case-only difference
                // still passes. CurrentCertSN is also written later under "InFileName: ".
                if (IsNeedCheckGetCertSN() && SignCertSN.Replace(StringTable.GetString2(80896), "").ToUpper() != CurrentCertSN.Replace(StringTable.GetString2(80896), "").ToUpper())
                {
                    ShowLog(StringTable.GetString2(83776) + SignCertSN + StringTable.GetString2(83816) + CurrentCertSN);
                    return StringTable.GetString2(83862);
                }

                // 如果是签章PDF则需要校验签章证书B与签名证书是否一致
                if (IsPdfformat != -1)
                {
                    // Every mode except -1 requires EncCert and SignCert to have non-empty and
                    // identical subjects.
                    string SealSubject = GetCertContent(EncCert, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                    string SignSubject = GetCertContent(SignCert, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                    if (string.IsNullOrEmpty(SealSubject))
                    {
                        ShowLog("获取Seal证书中的DN失败");
                        return "获取印章证书中的DN失败";
                    }
                    if (string.IsNullOrEmpty(SignSubject))
                    {
                        ShowLog("获取签名证书中的DN失败");
                        return "获取签名证书中的DN失败";
                    }
                    if (SealSubject != SignSubject)
                    {
                        ShowLog("签名证书和印章证书不一致 >>>>signHash=" + SealSubject + "////sealHash=" + SignSubject);
                        return "签名证书和印章证书不一致";
                    }
                }

                // Mode -1 wraps TimeStampCode with the XML file path and only checks that the
                // result is non-empty.
                if (IsPdfformat == -1)
                {
                    ShowLog("基于私钥客户端加密");

                    EncryptSK = GetEncryptSK(TimeStampCode, XmlFilePath);
                    if (string.IsNullOrEmpty(EncryptSK))
                    {
                        ShowLog("加密验证 SK error");
                        return "加密系统子密钥异常";
                    }
                }
                else if (IsPdfformat == 0)
                {
                    // Mode 0 hands the work to CreateLastTBFileNoEnCryt and returns its result;
                    // nothing below runs.
                    return CreateLastTBFileNoEnCryt(InFilePath, OutFilePath, XmlFilePath, IsEncrypt, AdditionInformation, Seal, txt01, txt02, txt03, txt05, txt04);
                }
                else if (IsPdfformat == 1)
                {
                    // Mode 1 wraps TimeStampCode with SealCert and checks the round trip:
                    // GetDecryptSK must give back TimeStampCode exactly.
                    ShowLog("基于数字证书与PDF印章加密");
                    ShowLog("印章证书图片的Base64:" + EncCert);

                    if (string.IsNullOrEmpty(SealCert))
                    {
                        ShowLog("获取印章证书失败mygflag:");
                        return "获取PDF印章证书失败";
                    }
                    EncryptSK = GetEncryptSK(TimeStampCode, SealCert);
                    ShowLog("验证EncryptSK");

                    if (GetDecryptSK(EncryptSK) != TimeStampCode)
                    {
                        ShowLog("验证PDF印章证书及图片加密的 API error1.");
                        return "验证PDF印章证书及图片加密的 API error1.";
                    }
                }
                else if (IsPdfformat == 2)
                {
                    ShowLog("基于私钥客户端加密和数字证书与PDF印章双层加密");
                    // Mode 2 wraps twice. The XML path layer comes first and is kept in
                    // EncryptSKTemp, then SealCert wraps that result. The round-trip check removes
                    // only the outer layer, so it compares against EncryptSKTemp, not
                    // TimeStampCode.
                    string EncryptSKTemp = EncryptSK = GetEncryptSK(TimeStampCode, XmlFilePath);
                    if (string.IsNullOrEmpty(EncryptSK))
                    {
                        ShowLog("加密验证 SK error");
                        return "加密系统子密钥异常";
                    }
                    ShowLog("印章证书图片的Base64:" + EncCert);

                    if (string.IsNullOrEmpty(SealCert))
                    {
                        ShowLog("获取印章证书失败mygflag:");
                        return "获取PDF印章证书失败";
                    }
                    EncryptSK = GetEncryptSK(EncryptSK, SealCert);
                    ShowLog("验证EncryptSK");

                    if (GetDecryptSK(EncryptSK) != EncryptSKTemp)
                    {
                        ShowLog("验证PDF印章证书及图片加密的 API error1.");
                        return "验证PDF印章证书及图片加密的 API error1.";
                    }
                }
                else if (IsPdfformat == 3)
                {
                    // Mode 3 reverses mode 2's layering. The SealCert layer comes first and is
                    // checked against TimeStampCode, then the XML path layer is added and only
                    // checked for being non-empty.
                    string Test = "";
                    ShowLog("创建带有加密P7和签名的P7");
                    ShowLog("印章证书图片的Base64:" + EncCert);
                    if (string.IsNullOrEmpty(SealCert))
                    {
                        ShowLog("获取印章证书失败mygflag:");
                        return "获取PDF印章证书失败";
                    }
                    Test = EncryptSK = GetEncryptSK(TimeStampCode, SealCert);
                    ShowLog("验证EncryptSK");
                    if (GetDecryptSK(Test) != TimeStampCode)
                    {
                        ShowLog("验证 API error1.");
                        return "验证PDF印章证书及图片加密的 API error1.";
                    }
                    EncryptSK = GetEncryptSK(EncryptSK, XmlFilePath);
                    if (string.IsNullOrEmpty(EncryptSK))
                    {
                        ShowLog("加密验证 SK error");
                        return "加密系统子密钥异常";
                    }
                }
                // If IsPdfformat matches no branch, EncryptSK stays empty and the package is still
                // written with that empty value.
                UpdateProgressBar("对原文件加密及生成带签名信息的PDF转换完毕！", 10);
                string strmsg = string.Format("对原文件加密及生成带签名信息的PDF转换完毕！");
                ShowLog(strmsg);
                // An existing output file is removed before anything is opened. If that fails, the
                // method returns "时间戳生成失败".
                if (File.Exists(OutFilePath))
                {
                    ShowLog("删除已有的最终时间戳数据包");
                    try
                    {
                        File.Delete(OutFilePath);
                    }
                    catch (Exception exp)
                    {
                        ShowLog("删除时间戳数据包失败");
                        ShowLog(StringTable.GetString2(84798) + exp.Message + "\r\n" + exp.StackTrace);
                        return "时间戳生成失败";
                    }
                }

                //备份一个文件用于验证 返回值
                string OutFilePath2 = OutFilePath + ".test";

                // outFp receives the whole package, while outFp2 (OutFilePath + ".test") receives
                // only the base64 ciphertext. This lets the ciphertext be hashed on its own later.
                FileStream outFp = File.Open(OutFilePath, FileMode.Create, FileAccess.Write);
                FileStream outFp2 = File.Open(OutFilePath2, FileMode.Create, FileAccess.Write);
                ShowLog("创建最终时间戳压缩包");

                // Header order: begin marker, "1.0", AdditionInformation, Seal, CurrentCertSN
                // under "InFileName: ", then the data label.
                WriteUtf8Text(outFp, "-----BEGIN FILE-----");
                WriteUtf8Text(outFp, "1.0");
                WriteXmlSection(outFp, "AdditionInformation: ", AdditionInformation);
                WriteXmlSection(outFp, "Seal: ", Seal);
                ShowLog("=====================写入原文件名称");
                WriteXmlSection(outFp, "InFileName: ", CurrentCertSN);
                strmsg = string.Format("result = Initialize;");
                ShowLog(strmsg);
                WriteUtf8Text(outFp, "InFileData-base64:");

                IntPtr hProv = IntPtr.Zero;
                ShowLog(StringTable.GetString2(85284));
                // The primary provider type is tried with four flag values in turn, stopping at
                // the first success. Only if all four fail is FallbackProviderType tried, and that
                // attempt's result is not checked, so hProv can remain zero.
                if (!CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, 0u)
                    && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne)
                    && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo)
                    && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
                {
                    CryptAcquireContextW(ref hProv, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
                }
                ShowLog(StringTable.GetString2(85308));
                IntPtr hHash = IntPtr.Zero;
                IntPtr lKey = IntPtr.Zero;
                // The hash object is fed TimeStampCode's characters narrowed to one byte each, 32
                // bytes for 32 hex characters. CryptDeriveKey turns that hash into the session
                // key, and the hash object is destroyed right after.
                CryptCreateHash(hProv, HashAlgorithmId, 0u, 0u, ref hHash);
                byte[] pbyP11Key = new byte[TimeStampCode.Length];
                for (int pdfMarkisBase64 = 0; pdfMarkisBase64 < TimeStampCode.Length; pdfMarkisBase64++)
                {
                    pbyP11Key[pdfMarkisBase64] = (byte)TimeStampCode[pdfMarkisBase64];
                }
                CryptHashData(hHash, pbyP11Key, (uint)pbyP11Key.Length, 0u);
                CryptDeriveKey(hProv, KeyAlgorithmId, hHash, 0u, ref lKey);
                CryptDestroyHash(hHash);
                // If no key was derived, AbandonTBFile receives the provider, both open streams
                // and both paths, and its return value becomes the method's result.
                if (lKey == IntPtr.Zero)
                {
                    return AbandonTBFile(hProv, outFp, outFp2, OutFilePath2, OutFilePath, "#E1999#");
                }
                // pInArr is 777 bytes, and that size is passed to CryptEncrypt as the buffer
                // length, so a chunk can grow when final padding is added. pOutArr holds the
                // base64 text: 777 bytes encode to 1036 characters (777 / 3 * 4).
                int uiMACLen = 777;
                byte[] pInArr = new byte[uiMACLen];
                byte[] pOutArr = new byte[1200];
                int lActualReadNum = 0;
                int llTotalReadNum = 0;
                long fLen = new FileInfo(InFilePath).Length;

                //处理前置数据
                UpdateProgressBar("开始生成时间戳密文包", Convert.ToDecimal(20));
                FileStream inFp = File.Open(InFilePath, FileMode.Open, FileAccess.Read);
                int count = 0;
                do
                {
                    // Each pass reads up to 768 bytes, encrypts them in place, and writes the
                    // base64 text to both streams. For an empty input the first read returns 0 and
                    // the loop ends without any encryption call.
                    lActualReadNum = inFp.Read(pInArr, 0, 768);
                    if (lActualReadNum == 0)
                        break;
                    llTotalReadNum += lActualReadNum;
                    // Final is true only once the running total reaches fLen, so only the last
                    // chunk receives the cipher's finalisation.
                    if (llTotalReadNum < fLen)
                    {
                        CryptEncrypt(lKey, IntPtr.Zero, false, 0, pInArr, ref lActualReadNum, uiMACLen);
                    }
                    else
                    {
                        CryptEncrypt(lKey, IntPtr.Zero, true, 0, pInArr, ref lActualReadNum, uiMACLen);
                    }
                    // Base64Enc returns the encoded length, which replaces lActualReadNum as the
                    // number of bytes to write.
                    lActualReadNum = NorvoBex.ComFunction.Base64Enc(pInArr, pOutArr, lActualReadNum);
                    outFp.Write(pOutArr, 0, (int)lActualReadNum);
                    outFp2.Write(pOutArr, 0, (int)lActualReadNum);
                    // Progress maps the bytes read into the range 20 to 90. For example, 384 of
                    // 768 bytes gives 384*70/768+20 = 55, shown as "55%" after cutting at the
                    // decimal point.
                    decimal process = (decimal)llTotalReadNum * 70.0m / fLen + 20;

                    // The bar is refreshed only on chunks 0, 50, 100 and so on.
                    if (count % 50 == 0)
                    {
                        UpdateProgressBar("时间戳对称加密中" + process.ToString().Split('.')[0] + "%", process);
                    }
                    count++;

                }
                while (llTotalReadNum < fLen);
                inFp.Close();
                // outFp2 is closed here so HashFile can read it later, while outFp stays open for
                // the trailer.
                outFp2.Close();
                // The key and the provider are released once every chunk has been encrypted.
                if (lKey != IntPtr.Zero)
                {
                    CryptDestroyKey(lKey);
                }
                if (hProv != IntPtr.Zero)
                {
                    CryptReleaseContext(hProv, 0u);
                }
                WriteUtf8Text(outFp, "-----END INFILEDATA-----");
                UpdateProgressBar("时间戳密文包生成完毕", Convert.ToDecimal(90));
                strmsg = string.Format("生成时间戳密文包完毕; result = Success");
                ShowLog(strmsg);
                UpdateProgressBar("生成附加信息doseal", 92);
                ShowLog("strFilePath>>>>>>>>>>>>>>>>>>>>>>>>>>>" + InFilePath);
                // ExpandString, from SignFileWithSha1 over the original file, is written both raw
                // and hashed. It also enters the signed string and the final FileVerify call.
                string ExpandString = SignFileWithSha1(InFilePath, IsEncrypt);
                WriteXmlSection(outFp, "Expand: ", ExpandString);
                string ExpandStringStrHash = NorvoBex.ComFunction.HashString(ExpandString);
                WriteXmlSection(outFp, "ExpandHash: ", ExpandStringStrHash);
                // The cleaned XML text goes under "SignCert: ", while the signing certificate
                // itself goes under a label taken from the table.
                WriteXmlSection(outFp, "SignCert: ", AddStr);
                WriteXmlSection(outFp, "EncCert: ", EncCert);//印章
                WriteXmlSection(outFp, StringTable.GetString2(85808), SignCert);
                WriteXmlSection(outFp, "SecuritykeyEncrypt: ", EncryptSK); // 密钥加密后的Base64
                string SecuritykeyEncryptHash = NorvoBex.ComFunction.HashString(EncryptSK);
                WriteXmlSection(outFp, "SecuritykeyEncryptHash: ", SecuritykeyEncryptHash); //密钥加密字符串的哈希值

                WriteXmlSection(outFp, "txt01: ", txt01);
                WriteXmlSection(outFp, "txt02: ", txt02);
                string CertFile = GetCertUnitName();
                WriteXmlSection(outFp, StringTable.GetString2(85966), CertFile);

                // sNow is local time to the second. It is prefixed to MachineKey, to txt03, and to
                // txt05 plus txt04 before each of those is hashed, so all three hashes depend on
                // the creation time written here.
                string sNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                WriteXmlSection(outFp, "TimeOfCreate: ", sNow);

                string CurrentMachineKey = GetCurrentMachineKey();
                WriteXmlSection(outFp, "MachineKey: ", CurrentMachineKey);
                strmsg = sNow + CurrentMachineKey;
                strmsg = NorvoBex.ComFunction.HashString(strmsg);
                WriteXmlSection(outFp, "MachineKeyHash: ", strmsg);

                // txt03 is written under the "txt02: " label, and its hash with sNow under
                // "txt02Hash: ".
                WriteXmlSection(outFp, "txt02: ", txt03);

                strmsg = sNow + txt03;
                strmsg = NorvoBex.ComFunction.HashString(strmsg);
                WriteXmlSection(outFp, "txt02Hash: ", strmsg);
                // Example shape: the code's hash, a hyphen, then the file's SHA1.
                string rawFileHash = TimeStampCodeHash + "-" + orgHash;
                WriteXmlSection(outFp, "rawFileHash: ", rawFileHash);

                UpdateProgressBar(StringTable.GetString2(86180), 94);
                // EncryptedDataHash is the SHA1 of the .test copy, which holds only the base64
                // ciphertext; the copy is deleted right after.
                string EncryptedDataHash = NorvoBex.ComFunction.HashFile(OutFilePath2, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(OutFilePath2);
                WriteXmlSection(outFp, StringTable.GetString2(86230), EncryptedDataHash);
                WriteXmlSection(outFp, StringTable.GetString2(86244), StringTable.GetString2(86264));

                // The signed string joins EncryptedDataHash, ExpandString, txt01, txt02 and
                // CertFile with one table separator and ends with a table suffix. EncryptStr turns
                // it into the Signature section.
                string Sm2DataExcludeSignString1 = EncryptedDataHash + StringTable.GetString2(68794) + ExpandString + StringTable.GetString2(68794) + txt01 + StringTable.GetString2(68794) + txt02 + StringTable.GetString2(68794) + CertFile + StringTable.GetString2(86272);
                string SignatureData = EncryptStr(StringTable.GetString2(86306), Sm2DataExcludeSignString1);
                WriteXmlSection(outFp, "Signature: ", SignatureData); //上面所有结果的签名结果
                // txt05 is written under "txt04: " and txt04 under "txt05: ". The hash below uses
                // sNow, then txt05, then txt04.
                WriteXmlSection(outFp, "txt04: ", txt05);
                WriteXmlSection(outFp, "txt05: ", txt04);
                strmsg = sNow + txt05 + txt04;
                strmsg = NorvoBex.ComFunction.HashString(strmsg);
                WriteXmlSection(outFp, StringTable.GetString2(86402), strmsg);
                WriteUtf8Text(outFp, "-----END FILE-----");
                // The package is flushed and closed before the p11 check and the decryption step
                // open it again.
                outFp.Flush();
                outFp.Close();
                ShowLog("生成最终密文包结束");
                UpdateProgressBar("生成最终密文包结束", 95);
                strmsg = string.Format("文件加密及生成最终密文包结束; result = Success;");
                ShowLog(strmsg);
                // For modes 2 and 3, if p11file.txt exists again, its whole text must equal
                // EncCert. Otherwise the method returns early and the written package stays on
                // disk. A missing file is only logged.
                if (IsPdfformat == 2 || IsPdfformat == 3)
                {
                    try
                    {
                        ShowLog("strDllPath:" + p11PathAndFile);
                        if (File.Exists(p11PathAndFile))
                        {
                            ShowLog("path是否存在:" + "存在");
                            string oldpath = File.ReadAllText(p11PathAndFile);
                            if (EncCert != oldpath)
                            {
                                ShowLog("pdfMarkisBase64 pdfMarkisBase64 pdfMarkisBase64 pdfMarkisBase64");
                                ShowLog("oldpath:" + oldpath);
                                ShowLog("pdfMarkisBase64:" + EncCert);
                                return "pdfMarkisBase64 pdfMarkisBase64";
                            }
                        }
                        else
                        {
                            ShowLog("path是否存在:" + "不存在");
                        }
                    }
                    catch (Exception exp)
                    {
                        ShowLog("删除p11.dll文件失败");
                        ShowLog(StringTable.GetString2(86760) + exp.Message + "\r\n" + exp.StackTrace);
                        return "删除p11.dll文件失败";
                    }
                }
                UpdateProgressBar("验证时间戳包完成", 100);
                ShowLog("验证时间戳及验章开始");
                // The package is decrypted with TimeStampCode into DecFilePath, then FileVerify
                // checks it against SignCert and ExpandString. Table string 11324 is returned only
                // if both succeed, and that is the value FileVerify must also return.
                string DecFilePath = OutFilePath + StringTable.GetString2(86910);
                if (DecryptFile(OutFilePath, DecFilePath, TimeStampCode, (string)null))
                {
                    ShowLog(StringTable.GetString2(86922));
                    if (FileVerify(DecFilePath, SignCert, ExpandString, IsEncrypt, null, 0, 1) == StringTable.GetString2(11324))
                    {
                        File.Delete(DecFilePath);
                        strmsg = string.Format(StringTable.GetString2(86964));
                        ShowLog(strmsg);
                        return StringTable.GetString2(11324);
                    }
                }
                // Any failure in decryption or verification lands here: the decrypted file is
                // deleted, the package stays on disk, and "#E1999#" is returned below.
                File.Delete(DecFilePath);
                ShowLog(StringTable.GetString2(84798));
            }
            catch (Exception e)
            {
                // Exceptions are only logged, so the method still returns "#E1999#".
                ShowLog("CreateLastTBFile_SM2" + e.StackTrace + "\r\n" + e.Message);
            }

            return ("#E1999#");
        }
    }
}
