/*
 * Packs a source file into an encrypted container. It makes a random 128-character session key,
 * wraps that key under one or two certificates according to isCertContent, and encrypts the file
 * body in blocks through the CryptoAPI imports. It then appends a trailer of certificates, hashes
 * and signed fields. The body goes both to OutFile and to a side file, and the side file's hash
 * goes into the trailer. Before returning success it decrypts its own output with the same key and
 * runs FileVerify on the result. Mode 0 hands the whole job to CreateLastTBFileNoEnCryt instead.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using NorvoBex;

namespace CertificateTbFiles
{
    abstract partial class TbFileBuilder : CABase
    {
		/// <summary>
		/// Returns enErrType.ERR_STORE_OK on success and otherwise a message string. Each early
		/// check returns its own message, while a failed self-check or any caught exception ends in
		/// "Error:CreateLastTBFile". CertInfo is a path to a file, not certificate text.
		/// isCertContent selects the key-wrapping mode, and -1, 0, 1, 2 and 3 are handled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public override string CreateLastTBFile(string SourceFile, string OutFile, string CertInfo, int isCertContent, Int16 HashMode, string XingMingCnInfo, string ShenZhengHaoInfo, string ZuZhiJiGouDaiMaInfo, string FaRenDaiMaInfo, string FaRenInfo, string Backup, string BackupSignMsg)
        {
            try
            {
                ShowLog("CreateLastTBFile in Forest");
                ShowLog("接收到参数：参数1-需要封装的源文件");
                ShowLog("接收到参数：目的文件   SourceFile=" + SourceFile);
                string certEncrypt = "", certSignContent = "";
                if (string.IsNullOrEmpty(SourceFile) || string.IsNullOrEmpty(OutFile))
                    return "参数为空";
                ShowLog("检查参数：通过");
                // HashMode must be 0 or 1; it is passed on to SignFileSha1,
                // CreateLastTBFileNoEnCryt and FileVerify.
                if (HashMode < 0 || HashMode > 1)
                    return "参数isCertContent不是0或1";

                string certText;
                if (!File.Exists(CertInfo))
                {
                    ShowLog("CertInfo文件不存在");
                    return "CertInfo文件不存在";
                }
                else
                {
                    // Carriage returns, line feeds, tabs and NUL characters are stripped so the
                    // certificate text is a single line before it is validated and later written
                    // into the trailer.
                    certText = File.ReadAllText(CertInfo).Replace("\r", "").Replace("\0","").Replace("\n", "").Replace("\t", "");
                    // Only modes outside 0 and 1 require the file to hold a valid certificate; for
                    // modes 0 and 1 its content is not checked here.
                    if (isCertContent != 0 && isCertContent != 1)
                    {
                        if (!IsCertificateValid(certText))
                        {
                            return "第四个参数为缺省或者为非0非1的时候，一定要确认第三个参数所指向的文件内容是正确的BASE64编码证书，如果不能确认，那么就确定不要改这个第四个参数";
                        }
                    }
                }
                ShowLog("生成临时密钥");
                //生成临时对称密钥K
                Guid guid1 = Guid.NewGuid();
                string part1 = guid1.ToString().Replace("-", "");
                Guid guid2 = Guid.NewGuid();
                string part2 = guid2.ToString().Replace("-", "");
                Guid guid3 = Guid.NewGuid();
                string part3 = guid3.ToString().Replace("-", "");
                Guid guid4 = Guid.NewGuid();
                // Each GUID without hyphens is 32 hex characters, so K is always 128 characters,
                // which exactly fills the 128-byte key buffer used later.
                string K = part1 + part2 + part3 + guid4.ToString().Replace("-", "");

                ShowLog("计算杂凑");
                
                // Hex is a hash of K; it is stored near the end of the trailer together with
                // SourceFileHash.
                string Hex = ComFunction.HashStringNew(K);

                string SourceFileHash;
            ShowLog("计算原文件hash");
            //原文件杂凑
            Stream fl = new System.IO.FileStream(SourceFile, FileMode.Open, FileAccess.Read);
                SourceFileHash = ComFunction.Hash(fl,AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                fl.Close();
                CABase.UpdateProgressBar("创建加密文件", 5);
                //检测证书类型
                string P7;
            ShowLog("检测证书类型");
                string hh = "";//对称密文 
                int encstate = isCertContent;
                encstate = (short)encstate;
                ShowLog("encstate：" + encstate.ToString());
                //根据需要杀死印章进程
                string FilePath = Application.StartupPath + "\\" + "ReloadKeytask";
                try
                {
                    if (File.Exists(FilePath))
                    {
                        File.Delete(FilePath);
                    }
                }
                catch (Exception)
                {
                    ShowLog("杀死印章进程 失败，请手动关闭印章");
                    return "杀死印章进程失败，请手动关闭印章";
                }
                // certEncrypt is the encryption certificate and P7 its processed form used to wrap
                // keys. certSignContent is the signing certificate that the final FileVerify
                // checks against.
                certEncrypt = GetCertEncrypt();//获取加密证书
                P7 = AppendCertInfoToFile(certEncrypt);//加密证书值
                certSignContent = GetCertConext();//获取用于签名的证书
                ShowLog("-----------获取用于签名的证书base64为-----------"+certSignContent);
                //获取签名证书的序列号
                string certSN = GetCertContent(certSignContent, AlvorioCAType.X509Struct.SERIALNUMBER);
                //获取加密证书的序列号
                string SNCodeForEncCert = GetCertSN();
                bool ifCheckGetCertSn = IsNeedCheckGetCertSN();
                // Serial numbers are compared without hyphens and case, so "0a-1b" and "0A1B"
                // count as equal. The check runs only when IsNeedCheckGetCertSN returns true.
                if (ifCheckGetCertSn && certSN.Replace("-","").ToUpper() != SNCodeForEncCert.Replace("-", "").ToUpper())
                {
                    ShowLog("----------证书id不一致---------"+certSN+"-----------------"+ SNCodeForEncCert);
                    return "印章证书与程序使用证书不一致，请核查印章证书和单位UKEY证书，保证两个证书一致，且在信任列表内。";
                }

                //如果有证书，判断证书是否相等
                if (encstate != -1)
                {
                    //判断签名证书和加密证书的主题是否一致
                    //获取加密证书的主题
                    string PC_SZSCertKey = GetCertContent(certEncrypt, AlvorioCAType.X509Struct.SUBJECT);
                    //获取签名证书的主题
                    string QM_SZSCertKey = GetCertContent(certSignContent, AlvorioCAType.X509Struct.SUBJECT);
                    if (PC_SZSCertKey == null || PC_SZSCertKey == "")
                    {
                        ShowLog("获取加密证书主题主题为空");
                        return "送签证书不符合要求，签名证书主题为空，请检查";
                    }
                    else if (QM_SZSCertKey == null || QM_SZSCertKey == "")
                    {
                        ShowLog("获取签名证书主题主题空");
                        return "送签证书不符合要求，加密证书主题为空，请检查";
                    }
                    else
                    {
                        if (PC_SZSCertKey != QM_SZSCertKey)
                        {
                            ShowLog("加密证书主题为：" + PC_SZSCertKey + "签名证书主题为：" + QM_SZSCertKey);
                            return "送签证书不符合要求，签名证书和加密证书不匹配，请检查";
                        }
                    }
                }
                // hh becomes the wrapped session key that is written into the trailer. For a mode
                // value not listed below no branch runs, hh stays empty and the file is still
                // written.
                if (encstate == -1)
                {
                    ShowLog("特殊处理，先将原文件密文");
                    //特殊处理先将原文件密文
                    hh = GetEncryptSK(K, CertInfo);
                    if (string.IsNullOrEmpty(hh))
                    {
                        ShowLog("密文为空");
                        return "封装处理错误:01";
                    }
                }
                else if (encstate == 0)
                {
                    // Mode 0 returns the result of the unencrypted builder directly; nothing below
                    // runs.
                    return CreateLastTBFileNoEnCryt(SourceFile, OutFile, CertInfo, HashMode, XingMingCnInfo, ShenZhengHaoInfo, ZuZhiJiGouDaiMaInfo, FaRenDaiMaInfo, FaRenInfo, BackupSignMsg, Backup);
                }
                else if (encstate == 1)
                {
                    ShowLog("证书不为空,进行对称密钥的密文外加密");
                    ShowLog("P7:  " + certEncrypt);
                    if (string.IsNullOrEmpty(P7))
                    {
                        ShowLog("AppendCertInfoToFile结果为空");
                        return "获取密文失败";
                    }
                    else
                    {
                        // Mode 1 wraps K with P7 and decrypts it back through GetDecryptSK; any
                        // difference from K aborts with error 02.
                        hh = GetEncryptSK(K, P7);
                        ShowLog("明文加密明文对称密钥");
                        //核查是不是解密明文是否相同
                        string sRet = GetDecryptSK(hh);
                        if (sRet != K)
                        {
                            ShowLog("密文解密明文不匹配");
                            return "封装处理错误:02";
                        }
                    }

                }
                else if (encstate == 2)
                {
                    ShowLog("先将原文件加密，再对称密钥的密文外加密");
                    // Mode 2 wraps K with CertInfo first, then wraps that result with P7. The
                    // round-trip check compares against the inner layer pc_K, not K.
                    string pc_K = hh = GetEncryptSK(K, CertInfo);
                    if (string.IsNullOrEmpty(hh))
                    {
                        ShowLog("密文为空");
                        return "封装处理错误:01";
                    }
                    ShowLog("P7:  " + certEncrypt);
                    if (string.IsNullOrEmpty(P7))
                    {
                        ShowLog("AppendCertInfoToFile结果为空");
                        return "获取密文失败";
                    }
                    else
                    {
                        hh = GetEncryptSK(hh, P7);
                        ShowLog("对称密钥的密文外加密");
                        //核查是不是解密明文是否相同
                        string sRet = GetDecryptSK(hh);
                        if (sRet != pc_K)
                        {
                            ShowLog("密文解密明文不匹配");
                            return "封装处理错误:02";
                        }
                    }
                }
                else if (encstate == 3)//kg存储
                {
                    string signSecret = "";
                    ShowLog("先将原文件加密对称密钥的密文对称密钥的密文外加密");
                    ShowLog("P7:  " + certEncrypt);
                    if (string.IsNullOrEmpty(P7))
                    {
                        ShowLog("AppendCertInfoToFile结果为空");
                        return "获取密文失败";
                    }
                    else
                    {
                        // Mode 3 reverses the order of mode 2: P7 is the inner layer, checked
                        // against K, and CertInfo the outer layer.
                        signSecret = hh = GetEncryptSK(K, P7);
                        ShowLog("对称密钥的密文外加密");
                        //核查是不是解密明文是否相同
                        string sRet = GetDecryptSK(signSecret);
                        if (sRet != K)
                        {
                            ShowLog("密文解密明文不匹配");
                            return "封装处理错误:02";
                        }
                        hh = GetEncryptSK(hh, CertInfo);
                        if (string.IsNullOrEmpty(hh))
                        {
                            ShowLog("密文为空");
                            return "封装处理错误:01";
                        }
                    }

                }
                CABase.UpdateProgressBar("封装完成开始生成文件", 10);

                /*生成文件*/
                string logMessage = string.Format("创建加密文件");
                ShowLog(logMessage);
                // An existing OutFile is deleted first. If that fails, for example because the
                // file is in use, the call stops with a message instead of writing.
                if (File.Exists(OutFile))//判断是否已经存在加密文件
                {
                    ShowLog("存在加密文件删除原来的.对象");
                    try
                    {
                        File.Delete(OutFile);
                    }
                    catch (Exception e2)
                    {
                        ShowLog("存在原来的加密文件，但是删除失败无法重新生成，推荐是用户发生可能的原因被占用或等原因，请解除占用后重试");
                        ShowLog("错误" + e2.Message + "\r\n堆栈" + e2.StackTrace);
                        return "存在原来的加密文件，但是删除失败无法重新生成，推荐是用户发生可能的原因被占用或等原因，请解除占用后重试";
                    }
                }

                // The side file receives exactly the same base64 body as OutFile. Only its SHA1
                // hash is kept in the trailer, and the file is deleted afterwards.
                string HeaderTwoFilePath = OutFile + "oneHeaderFile";
                //创建文件流
                FileStream WF = File.Open(OutFile, FileMode.Create, FileAccess.Write);
                FileStream HDWF = File.Open(HeaderTwoFilePath, FileMode.Create, FileAccess.Write);
                ShowLog("1、文件开始");
                //第一次写头
                WriteUtf8(WF, "加密文件\r\n");
                WriteUtf8(WF, "58,0,0\r\n");
                WriteXmlSection(WF, "0,", XingMingCnInfo);
                WriteXmlSection(WF, "0,", ShenZhengHaoInfo);
                ShowLog("*2、写入证书");
                WriteXmlSection(WF, "1,", SNCodeForEncCert);
                logMessage = string.Format("经过判断，写入了第3个文件");
                ShowLog(logMessage);
                //写入加密文件分隔符
                WriteUtf8(WF, "\r\n");
                /*初始化加密函数*/
                IntPtr m_Wnd = IntPtr.Zero;
                ShowLog("3、读取原文件杂凑");
                //初始化设备
                if (!CryptAcquireContextW(ref m_Wnd, null, null, PrimaryProviderType, 0))
                    if (!CryptAcquireContextW(ref m_Wnd, null, null, PrimaryProviderType, AcquireFlagNewKeyset))
                        if (!CryptAcquireContextW(ref m_Wnd, null, null, PrimaryProviderType, AcquireFlagMachineKeyset))
                            if (!CryptAcquireContextW(ref m_Wnd, null, null, PrimaryProviderType, AcquireFlagSilent))
                                CryptAcquireContextW(ref m_Wnd, null, null, FallbackProviderType, AcquireFlagSilent);

                //创建哈希对象
                ShowLog("4、创建哈希对象");
                IntPtr Hash_Handle = IntPtr.Zero;
                IntPtr aKey = IntPtr.Zero;
                CryptCreateHash(m_Wnd, HashAlgorithmId, 0, 0, ref Hash_Handle);
                // The session key comes from hashing the 128 ASCII bytes of K with HashAlgorithmId
                // and deriving a KeyAlgorithmId key from that hash. The hash object is destroyed
                // once the key exists.
                byte[] asbKy = new byte[128];
                //临时对称密钥作为密钥数据
                for (int s = 0; s < K.Length; s++)
                {
                    asbKy[s] = (byte)(K[s]);
                }
                //密钥数据输入
                CryptHashData(Hash_Handle, asbKy, (uint)asbKy.Length, 0);
                //创建会话密钥
                CryptDeriveKey(m_Wnd, KeyAlgorithmId, Hash_Handle, 0, ref aKey);
                CryptDestroyHash(Hash_Handle);
                // If derivation failed, both output streams are closed and both partial files
                // deleted before returning.
                if (aKey == IntPtr.Zero)
                {
                    if (m_Wnd != IntPtr.Zero)
                        CryptReleaseContext(m_Wnd, 0);
                    WF.Close();
                    HDWF.Close();
                    File.Delete(HeaderTwoFilePath);
                    File.Delete(OutFile);
                    return "Error:CreateLastTBFile";
                }
                // Up to 768 plaintext bytes are read per block into a 777-byte buffer. The spare 9
                // bytes, passed as the buffer length to CryptEncrypt, leave room for padding on
                // the final block. Each block is base64-encoded on its own: 777 bytes give at most
                // 1036 characters, which fits the 1200-byte wBuf.
                int iReadLen = 777;
                //读取文件缓冲块
                byte[] rBuf = new byte[iReadLen];
                byte[] wBuf = new byte[1200];
                int cur = 0, cursize = 0;
                long flen = new System.IO.FileInfo(SourceFile).Length;
                CABase.UpdateProgressBar("读取源文件", 20);
                System.IO.FileStream FRF = System.IO.File.Open(SourceFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                int idx = 0;
                do
                {
                    cursize = FRF.Read(rBuf, 0, 768);
                    // An empty source file reads 0 bytes at once and leaves the loop without any
                    // CryptEncrypt call.
                    if (cursize == 0)
                        break;
                    cur += cursize;
                    // Final=true is passed only for the block that brings cur up to the file
                    // length, so only that block is padded.
                    if (cur < flen)
                        CryptEncrypt(aKey, IntPtr.Zero, false, 0, rBuf, ref cursize, iReadLen);
                    else
                        CryptEncrypt(aKey, IntPtr.Zero, true, 0, rBuf, ref cursize, iReadLen);
                    //要转码
                    cursize = ComFunction.Base64Enc(rBuf, wBuf, cursize);
                    WF.Write(wBuf, 0, cursize);
                    HDWF.Write(wBuf, 0, cursize);
                    // Progress runs from 20 to 90: halfway through a file gives 0.5 × 70 + 20 =
                    // 55. The bar is refreshed on blocks 0, 50, 100 and so on, showing only the
                    // integer part.
                    decimal progress = (decimal)cur * 70.0m / flen + 20;

                    if (idx % 50 == 0)
                        CABase.UpdateProgressBar("读取源文件" + progress.ToString().Split('.')[0] + "%", progress);
                    idx++;
                } while (cur < flen);
                FRF.Close();
                HDWF.Close();
                //关闭对象
                if (aKey != IntPtr.Zero)
                    CryptDestroyKey(aKey);
                if (m_Wnd != IntPtr.Zero)
                    CryptReleaseContext(m_Wnd, 0);
                // EOF closes the base64 body; everything written after it is trailer.
                WriteUtf8(WF, EOF);//写结束符
                CABase.UpdateProgressBar("读取源文件完成", 90);
                logMessage = string.Format("经过判断，写入了第4个文件");
                ShowLog(logMessage);
                CABase.UpdateProgressBar("创建第5个文件", 92);
                /*读取原始文件*/
                ShowLog("7、读取原始文件:" + SourceFile);
                // The trailer follows in a fixed order. Sections carry only a prefix and no name,
                // so their position alone tells them apart. Several fields are followed by a hash
                // of themselves or of the timestamp joined with them.
                string pOriginFileHash = SignFileSha1(SourceFile, HashMode);
                WriteXmlSection(WF, "1,", pOriginFileHash);
                string hashOrigin = ComFunction.HashString(pOriginFileHash);
                WriteXmlSection(WF, "1,", hashOrigin);

                WriteXmlSection(WF, "1,", certText);
                WriteXmlSection(WF, "1,", certEncrypt);
                WriteXmlSection(WF, "1,", certSignContent);
                WriteXmlSection(WF, "1,", hh);
                string hashhh = ComFunction.HashString(hh);
                WriteXmlSection(WF, "1,", hashhh);
                WriteXmlSection(WF, "1,", ZuZhiJiGouDaiMaInfo);
                WriteXmlSection(WF, "1,", FaRenDaiMaInfo);
                string certUnitName = GetCertUnitName();
                WriteXmlSection(WF, "1,", certUnitName);
                DateTime now = DateTime.Now;
                // Local time as 14 digits. It is prefixed to the machine key, to FaRenInfo and to
                // the backup values before each of these is hashed.
                string nowTime = now.ToString("yyyyMMddHHmmss");
                WriteXmlSection(WF, "1,", nowTime);
                logMessage = GetCurrentMachineKey();//获取当前计算机信息
                WriteXmlSection(WF, "1,", logMessage);
                logMessage = nowTime + logMessage;//获取当前计算机信息并计算杂凑
                logMessage = ComFunction.HashString(logMessage);
                WriteXmlSection(WF, "1,", logMessage);
                WriteXmlSection(WF, "1,", FaRenInfo);
                logMessage = nowTime + FaRenInfo;
                logMessage = ComFunction.HashString(logMessage);
                WriteXmlSection(WF, "1,", logMessage);
                string keyAndSourceHash = Hex + "\r\n" + SourceFileHash;
                WriteXmlSection(WF, "1,", keyAndSourceHash);
                CABase.UpdateProgressBar("计算第二文件杂凑", 94);
                // The side file holds the same body bytes as OutFile, so this hash covers the
                // encrypted body. It is also the first field of the signed string.
                string HeaderTwoFileHash = ComFunction.HashFile(HeaderTwoFilePath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);//hash文件
                File.Delete(HeaderTwoFilePath);
                WriteXmlSection(WF, "1,", HeaderTwoFileHash);
                WriteXmlSection(WF, "1,", "加密文件头2");
                // SplitStr follows each of the five fields, including the last one.
                string signSource = HeaderTwoFileHash + SplitStr + pOriginFileHash + SplitStr + ZuZhiJiGouDaiMaInfo + SplitStr + FaRenDaiMaInfo + SplitStr + certUnitName + SplitStr;
                string signReturnStr = EncryptStr("ENCRYPTION_KEY_PLACEHOLDER", signSource);
                WriteXmlSection(WF, "1,", signReturnStr);//给签名数据回写
                WriteXmlSection(WF, "1,", BackupSignMsg);
                WriteXmlSection(WF, "1,", Backup);
                logMessage = nowTime + BackupSignMsg + Backup;
                logMessage = ComFunction.HashString(logMessage);
                WriteXmlSection(WF, "1,", logMessage);
                WriteUtf8(WF, "\r\n");
                WF.Flush();
                WF.Close();
                ShowLog("加密文件已生成");
                CABase.UpdateProgressBar("加密文件已生成", 95);
                /*进行解密验证*/
                logMessage = string.Format("验证加密文件是否创建成功");
                ShowLog(logMessage);
                // Only modes 2 and 3 check the marker file again. A missing file is only logged,
                // but text that differs from certEncrypt, or a read error, fails the call after
                // OutFile is already written.
                if (encstate == 2 || encstate == 3)
                {
                    try
                    {
                        ShowLog("证书临时文件名：" + FilePath);
                        if (File.Exists(FilePath))
                        {
                            ShowLog("已找到证书临时文件");
                            string txtRead = File.ReadAllText(FilePath);
                            if (certEncrypt != txtRead)
                            {
                                ShowLog("证书临时文件内容与程序中的证书不匹配，读写错误");
                                ShowLog("临时文件的内容：" + txtRead);
                                ShowLog("程序中的证书内容：" + certEncrypt);
                                return "请联系管理员处理：读取证书临时文件失败";
                            }
                        }
                        else
                        {
                            ShowLog("未找到证书临时文件");
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowLog("读取杀死印章临时文件发生异常");
                        ShowLog("错误" + ex.Message + "\r\n堆栈" + ex.StackTrace);
                        return "请联系管理员处理：读取证书临时文件异常";
                    }
                }
                CABase.UpdateProgressBar("解密验证", 100);
                ShowLog("开始解密验证");
                // The self-check decrypts OutFile with K into OutFile + ".TBCode" and verifies it
                // against the signing certificate and pOriginFileHash. The decrypted copy is
                // deleted whether verification succeeds or not.
                string pDstTBCode = OutFile + ".TBCode";
                if (DecryptFile(OutFile, pDstTBCode, K, null))
                {
                    ShowLog("解密成功,开始验证加密文件内容");
                    string pFileSign = FileVerify(pDstTBCode, certSignContent, pOriginFileHash, HashMode, null, 0, 1);
                    if (pFileSign == enErrType.ERR_STORE_OK)
                    {
                        File.Delete(pDstTBCode);
                        logMessage = string.Format("创建加密文件完成，优灵终端版ver3.8.28.4，临时对称密钥加密签名杂凑计算方法修改为Hex杂凑");
                        ShowLog(logMessage);
                        return enErrType.ERR_STORE_OK;
                    }
                }
                File.Delete(pDstTBCode);
                ShowLog("错误");
            }
            catch (Exception ex)
            {
                // Exceptions from any step end up here and are only logged; the call then returns
                // the generic error.
                ShowLog("发生异常" + ex.StackTrace + "\r\n堆栈" + ex.Message);
            }
            return "Error:CreateLastTBFile";
        }

    }
    
}
