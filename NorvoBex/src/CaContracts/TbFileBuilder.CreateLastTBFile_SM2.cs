/*
 * Builds an encrypted, signed package file at TBBagPath from the input files listed in
 * MessageDigestStringList, then checks that the package can be read back. It first validates the
 * inputs and the seal file, then splits the list and creates a random key per document. Each key
 * is wrapped according to SignFlag, using the seal file, the certificate file or both. It then
 * writes XML-style sections, the encrypted and Base64-encoded file bodies, per-file signatures,
 * hashes and metadata into the package. Finally it decrypts the package with DecryptFileEx and
 * runs FileVerify on every extracted file. It returns the string at StringTable entry 11324 only
 * when every step succeeds, and the entry 69826 string on derivation failure, verification failure
 * or any exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace CaContracts
{
    using StringTable = global::StringTable.StringTable;
    internal abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        /// <param name="MessageDigestStringList">摘要字符串列表</param>
        /// <param name="MessageDigetLength">摘要字符串列表长度</param>
        /// <param name="TBBagPath">TB文件路径</param>
        /// <param name="SealPath">印章文件路径</param>
        /// <param name="SignFlag">签名标志</param>
        /// <param name="SignAlgorithmType">签名算法类型</param>
        /// <param name="TBPassword">TB密码</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CreateLastTBFile_SM2
        (
            string MessageDigestStringList, int MessageDigetLength, string TBBagPath,
            string SealPath, int SignFlag, Int16 SignAlgorithmType, string TBPassword,
            string FJName, string GWName, string DigestSignTime,
            string DigestSignTimeSignature, string SignTimeNotNull, string SignatureHashControlChar
        )
        {
            try
            {
                ShowLog(StringTable.GetString2(83208));
                ShowLog(StringTable.GetString2(83288));
                string ErrMsg;
                string szSignCert = "";
                string szSignCertSn = "";
                string szSignCertSubjectDN = "";

                // Both the list and the output path are required; an empty list makes the method
                // return before any file is touched.
                if (string.IsNullOrEmpty(MessageDigestStringList) || string.IsNullOrEmpty(TBBagPath))
                {
                    return StringTable.GetString2(83330);
                }

                ShowLog(StringTable.GetString2(83346));
                // Only algorithm types 0 and 1 are accepted, and the value is passed on unchanged
                // to SignFileWithSha1 and FileVerify later.
                if (SignAlgorithmType < 0 || SignAlgorithmType > 1)
                {
                    return StringTable.GetString2(83380);
                }

                if (!File.Exists(SealPath))
                {
                    ShowLog(StringTable.GetString2(87286));
                    return StringTable.GetString2(83432);
                }

                // The seal text has four substrings removed before use. The same cleaned text,
                // DecSealPd, is later written into the package verbatim.
                string DecSealPd = File.ReadAllText(SealPath).Replace(StringTable.GetString2(82702), "").Replace(StringTable.GetString2(82760), "").Replace(StringTable.GetString2(80340), "").Replace(StringTable.GetString2(80346), "");
                // Certificate usability is checked only when SignFlag is neither 0 nor 1; flags 0
                // and 1 skip this check entirely.
                if (SignFlag != 0 && SignFlag != 1 && !IsCertificateUsable(DecSealPd))
                {
                    return StringTable.GetString2(83448);
                }
                // Splits the list into exactly MessageDigetLength paths. When no separator is
                // found, or one sits at index 0, the whole remainder is stored and repeats for the
                // remaining slots. With separator S, "aSb" and a count of 3 gives a, b, b.
                string[] TBFileInfo = new string[MessageDigetLength];
                string MsgDigtestSplit = MessageDigestStringList;
                for (int i = 0; i < MessageDigetLength; i++)
                {
                    int IsOK = MsgDigtestSplit.IndexOf(ListSeparator);
                    if (IsOK > 0)
                    {
                        string TmpMsgDig = MsgDigtestSplit.Substring(0, IsOK);
                        TBFileInfo[i] = TmpMsgDig;
                        MsgDigtestSplit = MsgDigtestSplit.Substring(IsOK + ListSeparator.Length);
                    }
                    else
                    {
                        TBFileInfo[i] = MsgDigtestSplit;
                    }
                }
                // Logs at most the first two paths and guards each index, so a count of 0 or 1
                // does not throw here.
                ShowLog(StringTable.GetString2(87326) + (MessageDigetLength > 0 ? TBFileInfo[0] : "") + StringTable.GetString2(87354) + (MessageDigetLength > 1 ? TBFileInfo[1] : ""));
                // FileRandKey holds the plain per-document keys and FileEncData the wrapped ones,
                // index-aligned with TBFileInfo.
                string[] FileRandKey = new string[MessageDigetLength];
                string[] FileEncData = new string[MessageDigetLength];
                string szFileRandKey = "";
                ShowLog(StringTable.GetString2(83464));
                // CertFile is a fixed path under the application start directory. It is cleared on
                // every iteration below and compared against szSignCert near the end for flags 2
                // and 3.
                string CertFile = System.Windows.Forms.Application.StartupPath + StringTable.GetString2(83610);
                for (int i = 0; i < MessageDigetLength; i++)
                {
                    // Each document gets its own key, taken from a fresh GUID string with one
                    // substring removed.
                    szFileRandKey = System.Guid.NewGuid().ToString().Replace(StringTable.GetString2(68788), "");
                    NorvoBex.CABase.UpdateProgressBar(StringTable.GetString2(83542), 5);
                    ShowLog(StringTable.GetString2(83562));

                    string FileEncRec = "";
                    SignFlag = (short)SignFlag;
                    try
                    {
                        // A stale certificate file must not survive into this iteration. If it
                        // cannot be deleted, the method stops with an error.
                        if (File.Exists(CertFile))
                        {
                            File.Delete(CertFile);
                        }
                    }
                    catch (Exception)
                    {
                        ShowLog(StringTable.GetString2(83676));
                        return StringTable.GetString2(83736);
                    }

                    // The certificate, its subject DN and its serial number are fetched again on
                    // every iteration. Values from the last iteration are the ones later written
                    // into the package.
                    szSignCert = GetCertEncrypt();
                    string SealCertFile = SaveSealCertFile(szSignCert);

                    szSignCertSubjectDN = GetCertConext();
                    ShowLog(StringTable.GetString2(83752) + szSignCertSubjectDN);
                    string CBSN = GetCertContent(szSignCertSubjectDN, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);
                    szSignCertSn = GetCertSN();
                    // The serial number parsed from the certificate must equal the one reported by
                    // GetCertSN, ignoring case and one removed substring. This comparison runs
                    // only when IsNeedCheckGetCertSN returns true.
                    if (IsNeedCheckGetCertSN() && CBSN.Replace(StringTable.GetString2(80896), "").ToUpper() !=
                    szSignCertSn.Replace(StringTable.GetString2(80896), "").ToUpper())
                    {
                        ShowLog(StringTable.GetString2(83776) + CBSN + StringTable.GetString2(83816) + szSignCertSn);
                        return StringTable.GetString2(83862);
                    }
                    // For every flag except -1, the subject taken from szSignCert must be
                    // non-empty and identical to the subject parsed from szSignCertSubjectDN.
                    if (SignFlag != -1)
                    {
                        string SealSubjectDN = GetCertContent(szSignCert, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                        string CertSubjectDN = GetCertContent(szSignCertSubjectDN, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                        if (string.IsNullOrEmpty(SealSubjectDN))
                        {

                            ShowLog(StringTable.GetString2(83878));
                            return StringTable.GetString2(83938);
                        }

                        if (string.IsNullOrEmpty(CertSubjectDN))
                        {

                            ShowLog(StringTable.GetString2(83954));
                            return StringTable.GetString2(84014);
                        }
                        if (SealSubjectDN != CertSubjectDN)
                        {
                            ShowLog(StringTable.GetString2(84030) + SealSubjectDN + StringTable.GetString2(84098) + CertSubjectDN);
                            return StringTable.GetString2(84136);
                        }
                    }

                    // Flag -1 wraps the key with the seal file only, and an empty result aborts
                    // the method.
                    if (SignFlag == -1)
                    {
                        ShowLog(StringTable.GetString2(84152));
                        FileEncRec = GetEncryptSK(szFileRandKey, SealPath);
                        if (string.IsNullOrEmpty(FileEncRec))
                        {
                            ShowLog(StringTable.GetString2(84178));
                            return StringTable.GetString2(84204);
                        }
                    }
                    else if (SignFlag == 0)
                    {
                        ShowLog(StringTable.GetString2(87372));
                    }
                    else if (SignFlag == 1)
                    {
                        ShowLog(StringTable.GetString2(87262));
                        ShowLog(StringTable.GetString2(84246) + szSignCert);
                        if (string.IsNullOrEmpty(SealCertFile))
                        {
                            ShowLog(StringTable.GetString2(84280));
                            return StringTable.GetString2(84308);
                        }
                        FileEncRec = GetEncryptSK(szFileRandKey, SealCertFile);
                        ShowLog(StringTable.GetString2(84324));
                        if (GetDecryptSK(FileEncRec) != szFileRandKey)
                        {
                            ShowLog(StringTable.GetString2(84366));
                            return StringTable.GetString2(84412);
                        }
                    }
                    else if (SignFlag == 2)
                    {
                        ShowLog(StringTable.GetString2(84428));
                        string FileEncRecSeal = FileEncRec = GetEncryptSK(szFileRandKey, SealPath);
                        ShowLog(StringTable.GetString2(84246) + szSignCert);
                        if (string.IsNullOrEmpty(SealCertFile))
                        {
                            ShowLog(StringTable.GetString2(84280));
                            return StringTable.GetString2(84308);
                        }
                        FileEncRec = GetEncryptSK(FileEncRec, SealCertFile);
                        if (string.IsNullOrEmpty(FileEncRec))
                        {
                            ShowLog(StringTable.GetString2(84178));
                            return StringTable.GetString2(84204);
                        }
                        if (GetDecryptSK(FileEncRec) != FileEncRecSeal)
                        {
                            ShowLog(StringTable.GetString2(84366));
                            return StringTable.GetString2(84412);
                        }
                    }
                    else if (SignFlag == 3)
                    {
                        string FileEncRecCert = "";
                        ShowLog(StringTable.GetString2(84520));
                        ShowLog(StringTable.GetString2(84246) + szSignCert);
                        if (string.IsNullOrEmpty(SealCertFile))
                        {
                            ShowLog(StringTable.GetString2(84280));
                            return StringTable.GetString2(84308);
                        }
                        FileEncRecCert = FileEncRec = GetEncryptSK(szFileRandKey, SealCertFile);
                        /// 校验使用
                        if (GetDecryptSK(FileEncRecCert) != szFileRandKey)
                        {
                            /// 私钥错误
                            ShowLog(StringTable.GetString2(87390));
                            return StringTable.GetString2(84412);
                        }
                        FileEncRec = GetEncryptSK(FileEncRec, SealPath);
                        if (string.IsNullOrEmpty(FileEncRec))
                        {
                            ShowLog(StringTable.GetString2(84178));
                            return StringTable.GetString2(84204);
                        }
                    }
                    // Stores this document's wrapped and plain keys at the same index as its path.
                    FileEncData[i] = FileEncRec;
                    FileRandKey[i] = szFileRandKey;
                }

                NorvoBex.CABase.UpdateProgressBar(StringTable.GetString2(84698), 10);
                ErrMsg = string.Format(StringTable.GetString2(84732));
                ShowLog(ErrMsg);

                // An existing package is removed first. If the delete fails, the error is logged
                // with its stack trace and the method returns.
                if (File.Exists(TBBagPath))
                {
                    ShowLog(StringTable.GetString2(84760));
                    try
                    {
                        File.Delete(TBBagPath);
                    }
                    catch (Exception exc)
                    {
                        ShowLog(StringTable.GetString2(84786));
                        ShowLog(StringTable.GetString2(84798) + exc.Message + StringTable.GetString2(77326) + exc.StackTrace);
                        return StringTable.GetString2(84818);
                    }
                }

                // The package stream stays open until its final Close, and every section below is
                // appended to it in order.
                FileStream tmp_tbfile = File.Open(TBBagPath, FileMode.Create, FileAccess.Write);
                ShowLog(StringTable.GetString2(84846));
                WriteUtf8Text(tmp_tbfile, StringTable.GetString2(84862));
                WriteUtf8Text(tmp_tbfile, StringTable.GetString2(84946));
                // Password and attachment name are the first named sections, followed by the
                // certificate serial number of the last iteration.
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(85078), TBPassword);
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(85108), FJName);

                ShowLog(StringTable.GetString2(85132));
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(85168), szSignCertSn);
                ErrMsg = string.Format(StringTable.GetString2(85200));
                ShowLog(ErrMsg);
                WriteUtf8Text(tmp_tbfile, StringTable.GetString2(85254));
                IntPtr EnvHandle = IntPtr.Zero;

                ShowLog(StringTable.GetString2(85284));
                // Tries the primary provider with each flag variant in turn and stops at the first
                // one that succeeds. The outcome is checked through the derived keys below.
                if ((!CryptAcquireContextW(ref EnvHandle, null, null, AcquireFlagsPrimary, 0))
                    && (!CryptAcquireContextW(ref EnvHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne))
                    && (!CryptAcquireContextW(ref EnvHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo))
                    && (!CryptAcquireContextW(ref EnvHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree)))
                {
                    // This is the last resort after all four flag variants fail: a different
                    // provider type with the third fallback flag. Its result is not checked here.
                    CryptAcquireContextW(ref EnvHandle, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
                }

                ShowLog(StringTable.GetString2(85308));

                IntPtr KeyHandle = IntPtr.Zero, EnvelopHandle = IntPtr.Zero;
                IntPtr[] EnvelopedHandle = new IntPtr[MessageDigetLength];
                for (int i = 0; i < MessageDigetLength; i++)
                {
                    // Derives one session key per document. The document's plain key characters
                    // are hashed and passed to CryptDeriveKey, and the hash is destroyed whether
                    // or not derivation succeeded.
                    CryptCreateHash(EnvHandle, HashAlgorithmId, 0, 0, ref KeyHandle);
                    byte[] szPassWDArray = new byte[szFileRandKey.Length];
                    for (int j = 0; j < FileRandKey[i].Length; j++)
                    {
                        // Each character is cast to a byte, keeping only its low 8 bits.
                        szPassWDArray[j] = (byte)FileRandKey[i][j];
                    }
                    CryptHashData(KeyHandle, szPassWDArray, (uint)szPassWDArray.Length, 0);

                    bool keyDerived = CryptDeriveKey(EnvHandle, KeyAlgorithmId, KeyHandle, 0, ref EnvelopHandle);

                    CryptDestroyHash(KeyHandle);
                    // On derivation failure, the context is released and the package stream closed
                    // before returning. The partially written package is left on disk.
                    if (!keyDerived)
                    {
                        if (EnvHandle != IntPtr.Zero)
                        {
                            CryptReleaseContext(EnvHandle, 0);
                        }
                        tmp_tbfile.Close();
                        return StringTable.GetString2(69826);
                    }

                    EnvelopedHandle[i] = EnvelopHandle;

                }
                // A companion file at TBBagPath plus a suffix receives the same encoded body bytes
                // as the package. It exists only so it can be hashed at the end and then deleted.
                string TBBag = TBBagPath + StringTable.GetString2(84834);
                FileStream FsEnv = File.Open(TBBag, FileMode.Create, FileAccess.Write);
                for (int i = 0; i < MessageDigetLength; i++)
                {
                    // Documents are separated by ListSeparator in both streams, but there is no
                    // separator before the first document.
                    if (i > 0)
                    {
                        byte[] symbol = Encoding.UTF8.GetBytes(ListSeparator);
                        FsEnv.Write(symbol, 0, symbol.Length);
                        WriteUtf8Text(tmp_tbfile, ListSeparator);
                    }
                    // Reads take at most 768 bytes, but 777 is passed to CryptEncrypt as the
                    // buffer size, leaving 9 bytes of room for growth when the final block is
                    // encrypted. Standard Base64 of a full 777-byte block is 1036 bytes, which
                    // fits within OutBuff's 1200.
                    int mBlockSize = 777;
                    byte[] InBuff = new byte[mBlockSize];
                    byte[] OutBuff = new byte[1200];
                    int TmpLen = 0;
                    int Encode64Len = 0;
                    // The file length is taken once before reading. It decides both when the
                    // final-block flag is set and when the loop ends.
                    long ReadFileLen = new FileInfo(TBFileInfo[i]).Length;
                    NorvoBex.CABase.UpdateProgressBar(StringTable.GetString2(85332), 20);
                    FileStream ReadInDat = File.Open(TBFileInfo[i], FileMode.Open, FileAccess.Read, FileShare.Read);
                    int ReadCount = 0;
                    do
                    {
                        TmpLen = ReadInDat.Read(InBuff, 0, 768);
                        // A zero-byte read ends the loop. For an empty file this happens before
                        // the progress division, so ReadFileLen is never zero there.
                        if (TmpLen == 0)
                        {
                            break;
                        }
                        Encode64Len += TmpLen;
                        // The final-block flag is passed only on the read that brings the running
                        // total up to the file length. A 1000-byte file encrypts 768 bytes as
                        // non-final, then 232 bytes as final.
                        if (Encode64Len < ReadFileLen)
                        {
                            CryptEncrypt(EnvelopedHandle[i], IntPtr.Zero, false, 0, InBuff, ref TmpLen, mBlockSize);
                        }
                        else
                        {
                            CryptEncrypt(EnvelopedHandle[i], IntPtr.Zero, true, 0, InBuff, ref TmpLen, mBlockSize);
                        }
                        // TmpLen now holds the ciphertext length and is replaced with the encoded
                        // length, so exactly the encoded bytes are written to both streams.
                        TmpLen = NorvoBex.ComFunction.Base64Enc(InBuff, OutBuff, TmpLen);
                        tmp_tbfile.Write(OutBuff, 0, TmpLen);
                        FsEnv.Write(OutBuff, 0, TmpLen);
                        // Progress runs from 20 to 90 in proportion to bytes read; half of a file
                        // gives 55. The bar is updated on the first block and then every 50th, and
                        // the label keeps only the text before the first dot.
                        decimal progressLen = Encode64Len * 70.0m / ReadFileLen + 20m;
                        if (ReadCount % 50 == 0)
                        {
                            NorvoBex.CABase.UpdateProgressBar
                            (
                                StringTable.GetString2(85368) + progressLen.ToString().Split('.')[0] + StringTable.GetString2(85406),
                                progressLen
                            );
                        }
                        ReadCount++;
                    }
                    while (Encode64Len < ReadFileLen);
                    ReadInDat.Close();
                }
                // The companion file is closed before it is hashed below, and the CryptoAPI key
                // and context are released here.
                FsEnv.Close();
                if (EnvelopHandle != IntPtr.Zero)
                {
                    CryptDestroyKey(EnvelopHandle);
                }
                if (EnvHandle != IntPtr.Zero)
                {
                    CryptReleaseContext(EnvHandle, 0);
                }
                WriteUtf8Text(tmp_tbfile, StringTable.GetString2(85412));
                NorvoBex.CABase.UpdateProgressBar(StringTable.GetString2(85448), 90);
                ErrMsg = string.Format(StringTable.GetString2(85492));
                ShowLog(ErrMsg);

                NorvoBex.CABase.UpdateProgressBar(StringTable.GetString2(85562), 92);
                // Each file's signature from SignFileWithSha1 goes into the package in document
                // order. The signatures are also concatenated into MsgDigtestSplitFileName, which
                // is hashed next and reused in MacInStr and for verification.
                WriteUtf8Text(tmp_tbfile, StringTable.GetString2(87442));
                string[] FileNameSplitString = new string[MessageDigetLength];
                string MsgDigtestSplitFileName = "";
                for (int i = 0; i < MessageDigetLength; i++)
                {
                    if (i > 0)
                    {
                        MsgDigtestSplitFileName += ListSeparator;
                        WriteUtf8Text(tmp_tbfile, ListSeparator);
                    }
                    FileNameSplitString[i] = SignFileWithSha1(TBFileInfo[i].ToString(), SignAlgorithmType);
                    ShowLog(TBFileInfo[i].ToString());
                    MsgDigtestSplitFileName += FileNameSplitString[i];
                    WriteUtf8Text(tmp_tbfile, FileNameSplitString[i]);
                }
                WriteUtf8Text(tmp_tbfile, StringTable.GetString2(87488));
                string HashFileNameList1 = NorvoBex.ComFunction.HashString(MsgDigtestSplitFileName);
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(85672), HashFileNameList1);
                // The cleaned seal text, the certificate and its subject DN from the last
                // iteration are stored as separate sections.
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(85724), DecSealPd);
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(85766), szSignCert);
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(85808), szSignCertSubjectDN);
                WriteUtf8Text(tmp_tbfile, StringTable.GetString2(87540));
                // The wrapped keys are written separator-joined, and their concatenation is hashed
                // into its own section so the list can be checked as a whole.
                string FileRandKeyList = "";
                for (int i = 0; i < MessageDigetLength; i++)
                {
                    if (i > 0)
                    {
                        FileRandKeyList += ListSeparator;
                        WriteUtf8Text(tmp_tbfile, ListSeparator);
                    }
                    FileRandKeyList += FileEncData[i];
                    WriteUtf8Text(tmp_tbfile, FileEncData[i]);
                }
                WriteUtf8Text(tmp_tbfile, StringTable.GetString2(87578));
                string HashFileNameList2 = NorvoBex.ComFunction.HashString(FileRandKeyList);
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(85870), HashFileNameList2);
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(85914), GWName);
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(85938), DigestSignTime);
                string UnitName = GetCertUnitName();
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(85966), UnitName);
                // The signing time is local time formatted with a table-supplied pattern. It is
                // combined with the machine key, DigestSignTimeSignature and, later, the control
                // strings, and each combination is hashed into its own section.
                string SignDateTime = DateTime.Now.ToString(StringTable.GetString2(85986));
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(86028), SignDateTime);
                ErrMsg = GetCurrentMachineKey();
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(86052), ErrMsg);
                ErrMsg = SignDateTime + ErrMsg;
                ErrMsg = NorvoBex.ComFunction.HashString(ErrMsg);
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(86076), ErrMsg);
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(86108), DigestSignTimeSignature);
                ErrMsg = SignDateTime + DigestSignTimeSignature;
                ErrMsg = NorvoBex.ComFunction.HashString(ErrMsg);
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(86126), ErrMsg);
                // CertSN collects HashStringNew of each plain key, and MessageDigest collects each
                // file's SHA-1 hash. Both are separator-joined in document order and written
                // together in one section.
                string CertSN = "";
                string MessageDigest = "";
                for (int i = 0; i < MessageDigetLength; i++)
                {
                    ShowLog(StringTable.GetString2(83508));
                    byte[] tmparray = File.ReadAllBytes(TBFileInfo[i]);
                    MessageDigest += NorvoBex.ComFunction.HashString(tmparray, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                    ShowLog(StringTable.GetString2(83484));
                    CertSN += NorvoBex.ComFunction.HashStringNew(FileRandKey[i]);
                    if (i + 1 < MessageDigetLength)
                    {
                        MessageDigest += ListSeparator;
                        CertSN += ListSeparator;
                    }
                }
                ErrMsg = CertSN + StringTable.GetString2(86152) + MessageDigest;
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(86162), ErrMsg);
                NorvoBex.CABase.UpdateProgressBar(StringTable.GetString2(86180), 94);
                // The companion file's SHA-1 hash is computed before the file is deleted. It is
                // written as a section and also leads the MacInStr input.
                string FileHash = NorvoBex.ComFunction.HashFile(TBBag, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                //创建完整性摘要后删除临时文件
                if (File.Exists(TBBag))
                {
                    File.Delete(TBBag);
                }
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(86230), FileHash);
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(86244), StringTable.GetString2(86264));

                // MacInStr joins the body hash, the signature list, GWName, DigestSignTime and
                // UnitName with a table separator and a trailing table string. It is encrypted
                // with EncryptStr under a table-supplied value.
                string MacInStr = FileHash + StringTable.GetString2(68794) + MsgDigtestSplitFileName + StringTable.GetString2(68794) + GWName + StringTable.GetString2(68794) + DigestSignTime + StringTable.GetString2(68794) + UnitName + StringTable.GetString2(86272);

                string EncStr = EncryptStr(StringTable.GetString2(86306), MacInStr);
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(86338), EncStr);

                WriteXmlSection(tmp_tbfile, StringTable.GetString2(86356), SignatureHashControlChar);
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(86376), SignTimeNotNull);
                // The last hash covers the signing time together with both control strings, and
                // the closing text is then written before the stream is flushed and closed.
                ErrMsg = SignDateTime + SignatureHashControlChar + SignTimeNotNull;
                ErrMsg = NorvoBex.ComFunction.HashString(ErrMsg);
                WriteXmlSection(tmp_tbfile, StringTable.GetString2(86402), ErrMsg);
                WriteUtf8Text(tmp_tbfile, StringTable.GetString2(86436));
                tmp_tbfile.Flush();
                tmp_tbfile.Close();
                ShowLog(StringTable.GetString2(86458));
                NorvoBex.CABase.UpdateProgressBar(StringTable.GetString2(86494), 95);
                ErrMsg = string.Format(StringTable.GetString2(86538));
                ShowLog(ErrMsg);
                // For flags 2 and 3, a certificate file present at CertFile must hold exactly
                // szSignCert. It was removed before each certificate fetch, so any copy found here
                // was written after that, and a mismatch fails the whole call.
                if (SignFlag == 2 || SignFlag == 3)
                {
                    try
                    {
                        ShowLog(StringTable.GetString2(86568) + CertFile);
                        if (File.Exists(CertFile))
                        {
                            ShowLog(StringTable.GetString2(86582));
                            string TmpSealFile = File.ReadAllText(CertFile);
                            if (szSignCert != TmpSealFile)
                            {
                                ShowLog(StringTable.GetString2(86608));
                                ShowLog(StringTable.GetString2(86646) + TmpSealFile);
                                ShowLog(StringTable.GetString2(86674) + szSignCert);
                                return StringTable.GetString2(86706);
                            }
                        }
                        else
                        {
                            ShowLog(StringTable.GetString2(86722));
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowLog(StringTable.GetString2(86750));
                        ShowLog(StringTable.GetString2(86760) + ex.Message + StringTable.GetString2(77326) + ex.StackTrace);
                        return StringTable.GetString2(86820);
                    }
                }
                NorvoBex.CABase.UpdateProgressBar(StringTable.GetString2(86836), 100);

                ShowLog(StringTable.GetString2(86890));
                string[] TBBagName = new string[MessageDigetLength];
                string strTB = "";
                string strPassWd = "";
                // Output paths are TBBagPath plus the document index plus a table suffix. The
                // plain keys are joined in the same order, so DecryptFileEx receives matching
                // paths and passwords.
                for (int i = 0; i < MessageDigetLength; i++)
                {
                    string vTB = TBBagPath + i.ToString() + StringTable.GetString2(86910);
                    TBBagName[i] = vTB;
                    strTB += vTB;
                    strPassWd += FileRandKey[i];
                    if (i != MessageDigetLength - 1)
                    {
                        strTB += ListSeparator;
                        strPassWd += ListSeparator;
                    }
                }
                ShowLog(StringTable.GetString2(87622) + TBBagPath + StringTable.GetString2(87656) + strTB + StringTable.GetString2(87690) + MessageDigetLength.ToString());
                // The new package is decrypted straight back into those paths to prove it can be
                // read.
                if (DecryptFileEx(TBBagPath, strTB, strPassWd, MessageDigetLength, null))
                {
                    ShowLog(StringTable.GetString2(86922));
                    string errMsg = "";
                    bool allVerified = true;
                    for (int i = 0; i < MessageDigetLength; i++)
                    {
                        // A decrypted file is deleted only when it verifies. The overall result
                        // requires every document to verify.
                        errMsg = FileVerify(TBBagName[i], szSignCertSubjectDN, FileNameSplitString[i].ToString(), SignAlgorithmType, null, 0, 1);
                        if (errMsg == StringTable.GetString2(11324))
                        {
                            File.Delete(TBBagName[i]);
                        }
                        else
                        {
                            allVerified = false;
                        }
                    }
                    // errMsg holds only the last document's result, so allVerified is what carries
                    // the outcome of all the earlier ones.
                    if (allVerified && errMsg == StringTable.GetString2(11324))
                    {
                        ErrMsg = string.Format(StringTable.GetString2(87742));
                        ShowLog(ErrMsg);
                        return StringTable.GetString2(11324);
                    }
                }
                // Reached when decryption or any verification fails, and leads to the
                // failure return.
                ShowLog(StringTable.GetString2(84798));
            }
            catch (Exception exc)
            {
                // Any exception is logged with its stack trace and then falls through to the
                // common failure return.
                ShowLog(StringTable.GetString2(86994) + exc.StackTrace + StringTable.GetString2(77326) + exc.ToString());
            }
            // Every path that does not return the success string ends here with the same failure
            // string used for a failed key derivation.
            return StringTable.GetString2(69826);
        }
    }
}
