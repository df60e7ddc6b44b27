/*
 * Builds an encrypted, signed bid file from a source file and checks it by decrypting and
 * verifying it again. CreateLastTBFileMore makes a 128-character random secret and wraps it as a
 * session key with GetEncryptSK, in a way chosen by encrypyType. It then derives a CryptoAPI key
 * from the secret, writes the Base64 ciphertext of the source file between XML-like tags, and
 * appends hash, certificate, time and machine fields. The remaining members are overrides that
 * throw AlvorioCAException or return empty values, plus an obsolete wrapper. TbFileBuilder is
 * abstract, so these virtual calls reach whatever a derived type overrides.
 */
using System;
using System.Diagnostics;
using System.Text;
using Microsoft.Win32;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using NorvoBex;
using System.Runtime.CompilerServices;

namespace CertificateTbFiles
{
    abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CreateLastTBFileMore(string sourceFile, string tbFile, string cert, int encrypyType, short certType, string userName,
            string idCard, string orgName, string orgCode, string orgCodeEx, string orgIdcard, string businessType, string applyDatetime)
        {
            // Every outcome is returned as a message string; only the exact text "签名文件验证正确" means
            // success. Any exception thrown inside the body is caught below, logged, and turned
            // into the generic failure string.
            try
            {
                ShowLog("正在创建投标文件，这可能需要一点时间");
                ShowLog("检查输入参数");
                // Both paths are required; an empty string counts as missing, just like null.
                if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(tbFile))
                {
                    return "输入参数为 null";
                }
                ShowLog("检查输入参数");
                // Only 0 and 1 are accepted. The value is later passed to SignFileSha1 and
                // FileVerify, so it must match what they expect.
                if (certType < 0 || certType > 1)
                {
                    return "certType 只能支持 0,1 ";
                }

                ShowLog("正在生成SK");
                // Four GUIDs with the hyphens removed give 4 × 32 = 128 hex characters. This
                // secret is wrapped as the session key, hashed into SignValue, used to derive the
                // file key, and used again by DecryptFile for the round-trip check.
                string GUID = Guid.NewGuid().ToString().Replace("-", "") +
                Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "");
                ShowLog("生成HashData");
                string hashData = ComFunction.HashStringNew(GUID);


                ShowLog("生成SourceFile HashString");
                byte[] SourceFileBytes = File.ReadAllBytes(sourceFile);
                // The whole source is read into memory only to hash it; the encryption further
                // down reads the file again as a stream.
                string sourceHash = ComFunction.HashString(SourceFileBytes, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);

                ShowLog("读取签名证书SN");
                string SignCertSn = "";

                // The cast keeps only the low 16 bits, so for example 65537 becomes 1 and is
                // handled as the second mode.
                encrypyType = (short)encrypyType;
                // The "~ss" file in the start-up folder is deleted here so that the MachineKey
                // check near the end only sees a file written during this call.
                string sskKey = System.Windows.Forms.Application.StartupPath + "\\~ss";
                try
                {
                    if (File.Exists(sskKey))
                    {
                        File.Delete(sskKey);
                    }
                }
                catch (Exception ex1)
                {
                    ShowLog("删除 ~ss 临时文件失败");
                    return "创建投标文件失败";
                }

                // Modes: -1 wraps the secret with cert. 0 hands off to the unencrypted builder. 1
                // and 3 wrap without a certificate and check that unwrapping gives back the
                // secret; 3 then wraps that result again with cert. 2 wraps with cert, wraps again
                // without one, and checks the outer layer. Any other value leaves SignCertSn empty
                // and returns "SignCertSn 为空".
                if (encrypyType == -1)
                {
                    ShowLog("第一种加密");

                    SignCertSn = GetEncryptSK(GUID, cert);
                }
                else if (encrypyType == 0)
                {
                    return CreateLastTBFileNoEnCryt(sourceFile, tbFile, cert, certType, userName, idCard, orgName, orgCode, orgCodeEx, businessType, orgIdcard);
                }
                else if (encrypyType == 1)
                {
                    ShowLog("第二种加密");

                    SignCertSn = GetEncryptSK(GUID, "");
                    ShowLog("尝试解密密钥协议");
                    string TmpSK = GetDecryptSK(SignCertSn);
                    if (TmpSK != GUID)
                    {
                        ShowLog("非对称加解密失败");
                        return "非对称加解密失败去验证失败";
                    }

                }
                else if (encrypyType == 2)
                {
                    ShowLog("第三种加密");

                    ShowLog("先临时的 GetEncryptSK 返回的 " + cert);
                    string ret = GetEncryptSK(GUID, cert);
                    SignCertSn = ret;
                    ShowLog("临时的 GetEncryptSK 返回的 " + SignCertSn);
                    // The second wrap uses the first result as its input. The check below
                    // therefore compares against ret, not against GUID.
                    SignCertSn = GetEncryptSK(SignCertSn, null);
                    ShowLog("临时解密密钥协议" + SignCertSn);
                    ShowLog("尝试解密密钥协议");
                    string SKK = GetDecryptSK(SignCertSn);
                    ShowLog("临时解密密钥协议返回 " + SKK);
                    if (SKK != ret)
                    {
                        ShowLog("非对称加解密失败");
                        return "非对称加解密失败去验证失败";
                    }
                }
                else if (encrypyType == 3)
                {
                    ShowLog("第三种加密");

                    // 这种情况是 先加密再解密之后再重新加密

                    string R = SignCertSn = GetEncryptSK(GUID, null);
                    ShowLog("加密之后 ");
                    string SKK = GetDecryptSK(R);
                    if (SKK != GUID)
                    {
                        ShowLog("非对称加解密失败");
                        return "非对称加解密失败去验证失败";
                    }
                    else
                    {
                        ShowLog("先临时的 GetEncryptSK 返回的 " + cert);
                        // The value written as <SessionKey> is the certificate wrap of the
                        // uncertified ciphertext R, not of GUID itself.
                        SignCertSn = GetEncryptSK(SignCertSn, cert);
                    }
                }

                if (string.IsNullOrEmpty(SignCertSn))
                {
                    ShowLog("SignCertSn 为空 返回");
                    return "SignCertSn 为空";
                }
                string ret1;
                ret1 = string.Format("");
                ShowLog(ret1);

                ret1 = string.Format("");
                ShowLog(ret1);

                // An existing output file is deleted before writing. If that fails, the call
                // returns before any stream is opened.
                if (File.Exists(tbFile))
                {
                    ShowLog("投标文件存在");
                    try
                    {
                        File.Delete(tbFile);
                    }
                    catch (Exception ex1)
                    {
                        ShowLog("删除投标文件存在失败");
                        ShowLog("删除投标文件存在失败 E = " + ex1.Message);
                        return "删除投标文件存在失败";
                    }
                }

                // The companion ".tmppath" file gets exactly the same Base64 ciphertext as the
                // body, so AllFileHash can be computed from it later.
                string AllFileHashPath = tbFile + ".tmppath";

                FileStream fs = File.Open(tbFile, FileMode.Create, System.IO.FileAccess.Write);
                FileStream Allfile = File.Open(AllFileHashPath, FileMode.Create, System.IO.FileAccess.Write);

                ShowLog("初始化 FileStream Write");

                // The header elements are written first. The Base64 ciphertext is then streamed
                // directly inside <HashInfo>, before any of its child elements.
                WriteUtf8(fs, "<Base64EncodedBinarySignature>\r\n");
                WriteUtf8(fs, "<SignInfo>\r\n");
                WriteXmlSection(fs, "<Version>2.4.0.0</Version>\r\n", userName);
                WriteXmlSection(fs, "<CertType>", idCard);

                WriteXmlSection(fs, "<SN>", GetCertSN());

                ret1 = string.Format("</Certificate>\r\n");
                ShowLog(ret1);

                WriteUtf8(fs, "<HashInfo>");

                IntPtr hProv = new IntPtr();

                ShowLog("获取 hProv");

                // Acquisition is tried with PrimaryProviderType using four flag values in turn,
                // and the first that succeeds stops the chain. If none succeeds,
                // FallbackProviderType with the silent flag is tried. hProv stays zero if every
                // attempt fails.
                if (CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, 0))
                {

                }
                else if (CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, AcquireFlagNewKeyset))
                {

                }
                else if (CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, AcquireFlagMachineKeyset))
                {

                }
                else if (CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, AcquireFlagSilent))
                {

                }
                else
                {
                    uint dwFlags = AcquireFlagSilent;

                    CryptAcquireContextW(ref hProv, null, null, FallbackProviderType, dwFlags);
                }

                ShowLog("生成 HashHandle ");
                IntPtr HashHandle = new IntPtr();

                // The secret is hashed with HashAlgorithmId, and CryptDeriveKey turns that hash
                // into a session key of type KeyAlgorithmId. Anyone deriving the same key must
                // hash the same 128 bytes.
                CryptCreateHash(hProv, HashAlgorithmId, 0, 0, ref HashHandle);

                // The buffer is sized to the 128-character secret, so each character fills one
                // byte with no zero tail; the loop narrows each char to its low byte.
                byte[] data = new byte[128];

                for (int i = 0; i < GUID.Length; ++i)
                    data[i] = (byte)GUID[i];

                bool hashed = CryptHashData(HashHandle, data, (uint)data.Length, 0);

                IntPtr hKey = new IntPtr();

                if (hashed)
                    CryptDeriveKey(hProv, KeyAlgorithmId, HashHandle, 0, ref hKey);

                // The hash object is only needed to derive the key, so it is destroyed here,
                // whether or not the derivation worked.
                CryptDestroyHash(HashHandle);

                // A zero key handle means hashing or derivation failed. The provider is released,
                // both streams are closed and the path file is removed before returning the
                // failure string.
                if (hKey == IntPtr.Zero)
                {
                    if (hProv != IntPtr.Zero)
                    {
                        CryptReleaseContext(hProv, 0);
                    }
                    fs.Close();
                    Allfile.Close();
                    File.Delete(AllFileHashPath);
                    return "创建投标文件失败";
                }

                // 768 bytes are read per chunk. The extra 9 bytes in the 777-byte buffer give the
                // final CryptEncrypt call room to grow count by adding padding.
                int BUFSIZE = 777;

                byte[] source = new byte[BUFSIZE];
                // Base64 of at most 777 bytes is 4 × 259 = 1036 characters, so 1200 leaves
                // headroom if Base64Enc emits plain Base64.
                byte[] dest = new byte[1200];
                int count = 0;
                int SourceReadCount = 0;
                long SourceFileLen = new FileInfo(sourceFile).Length;

                FileStream SourceFile = File.Open(sourceFile, FileMode.Open, System.IO.FileAccess.Read);
                bool encrypt_failed = false;

                do
                {
                    // 768 is a multiple of 3, 8 and 16. Each non-final chunk therefore
                    // Base64-encodes without '=' padding, and the chunks join into one valid
                    // stream. Block ciphers also accept it without holding back a partial block.
                    count = SourceFile.Read(source, 0, 768);
                    if (count == 0)
                        break;
                    SourceReadCount += count;
                    bool encrypted;
                    // The Final flag is passed only when the bytes read so far reach the length
                    // measured before the loop. For example, a 1000-byte file is read as 768 bytes
                    // (not final) and then 232 bytes (final, padded).
                    if (SourceReadCount < SourceFileLen)
                    {
                        encrypted = CryptEncrypt(hKey, IntPtr.Zero, false, 0, source, ref count, BUFSIZE);
                    }
                    else
                    {
                        encrypted = CryptEncrypt(hKey, IntPtr.Zero, true, 0, source, ref count, BUFSIZE);
                    }
                    // If encryption fails, the loop stops without writing the failed chunk;
                    // cleanup below then deletes both output files.
                    if (!encrypted)
                    {
                        encrypt_failed = true;
                        break;
                    }

                    count = ComFunction.Base64Enc(source, dest, count);
                    fs.Write(dest, 0, count);
                    Allfile.Write(dest, 0, count);

                } while (SourceReadCount < SourceFileLen);

                SourceFile.Close();

                // The path file must be closed here so that HashFile can read it fully further
                // down.
                Allfile.Close();

                if (hKey != IntPtr.Zero)
                    CryptDestroyKey(hKey);
                if (hProv != IntPtr.Zero)
                    CryptReleaseContext(hProv, 0);
                if (encrypt_failed)
                {
                    fs.Close();
                    File.Delete(AllFileHashPath);
                    File.Delete(tbFile);
                    return "创建投标文件失败";
                }

                WriteUtf8(fs, "<HashValue></HashValue>\r\n");

                ret1 = string.Format("");
                ShowLog(ret1);

                // This certificate-type-dependent hash of the source is written as FileHashValue,
                // included in OrgInfoString, and passed to FileVerify in the final check.
                string SourceFileHashValue = SignFileSha1(sourceFile, certType);

                WriteXmlSection(fs, "<FileHashValue>", SourceFileHashValue);
                // The tag text comes from TextResources by index; its value is the hash of
                // SourceFileHashValue.
                WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3114), NorvoBex.ComFunction.HashString(SourceFileHashValue));

                string CertMed5 = NorvoBex.ComFunction.GetCertContent(cert);

                WriteXmlSection(fs, "<MD5HashValue>", CertMed5);

                string CertEncrypt = GetCertEncrypt();

                WriteXmlSection(fs, "<EncryptHash>", CertEncrypt);

                string CertConext = GetCertConext();
                WriteXmlSection(fs, "<ConextHash>", CertConext);

                WriteXmlSection(fs, "<SessionKey>", SignCertSn);
                WriteXmlSection(fs, "<SessionKeyHash>", NorvoBex.ComFunction.HashString(SignCertSn));

                WriteXmlSection(fs, "<ApplyDatetime>", orgName);

                WriteXmlSection(fs, "<AuthorizeCode>", orgCode);

                string CertOrgName = GetCertUnitName();
                WriteXmlSection(fs, "<CertOrgName>", CertOrgName);
                WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(7658), applyDatetime);

                // Time is in local time and is written as SignDatetime. It is also concatenated
                // before hashing for SignedMachineKey, SignedTSA and SignSessionKey, so these
                // three are tied to this exact string.
                string Time = DateTime.Now.ToString("yyyy年MM月dd日 HH:mm:ss");
                WriteXmlSection(fs, "<SignDatetime>", Time);
                string MachineKey = GetCurrentMachineKey();
                WriteXmlSection(fs, "<MachineKey>", MachineKey);
                ret1 = Time + MachineKey;
                ret1 = NorvoBex.ComFunction.HashString(ret1);
                WriteXmlSection(fs, "<SignedMachineKey>", ret1);

                WriteXmlSection(fs, "<TimeStampAuthority>", orgCodeEx);
                ret1 = Time + orgCodeEx;
                ret1 = NorvoBex.ComFunction.HashString(ret1);

                WriteXmlSection(fs, "<SignedTSA>", ret1);

                // SignValue joins the secret's hash and the SHA1 source hash with a literal
                // "<Digest>" separator.
                string HashValueString = hashData + "<Digest>" + sourceHash;

                WriteXmlSection(fs, "<SignValue>", HashValueString);

                // The ciphertext copy is hashed and then deleted, so the ".tmppath" file does not
                // outlive a successful write.
                string AllHashVaue = NorvoBex.ComFunction.HashFile(AllFileHashPath, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);

                System.IO.File.Delete(AllFileHashPath);

                WriteXmlSection(fs, "<AllFileHash>", AllHashVaue);

                WriteXmlSection(fs, "<PolicyId>", LocalizedResources.TextResources.tBpGVyvFAV(3706));


                // These fields are joined with ':' and end with ":}". The result is encrypted with
                // EncryptStr under a fixed literal key and written as OrgInfoString.
                string HashString2 = AllHashVaue + ":" + SourceFileHashValue + ":" + orgName + ":" + orgCode + ":" + CertOrgName + ":" + "}";

                string HashString3 = EncryptStr("passworrddd", HashString2);

                WriteXmlSection(fs, "<OrgInfoString>", HashString3);

                WriteXmlSection(fs, "<DeptCode>", businessType);

                WriteXmlSection(fs, "<DeptName>", orgIdcard);

                // Time是时间戳
                string HashValue2 = Time + businessType + orgIdcard;
                HashValue2 = NorvoBex.ComFunction.HashString(HashValue2);
                WriteXmlSection(fs, "<SignSessionKey>", HashValue2);

                WriteUtf8(fs, "</HashInfo>\r\n</SignInfo>\r\n");

                fs.Flush();
                // The bid file is complete and closed at this point; the checks that follow only
                // read it back.
                fs.Close();

                ShowLog("投标文件创建完成");

                ret1 = string.Format("");
                ShowLog(ret1);

                try
                {
                    ShowLog("准备验证 MachineKey 是否相同，MachineKey 路径为 " + sskKey);

                    // If the file was written during this call, its text must equal the encryption
                    // certificate. If it is absent, the check is logged and skipped rather than
                    // failed.
                    if (File.Exists(sskKey))
                    {
                        ShowLog("开始读取 MachineKey ");

                        string machinekey = File.ReadAllText(sskKey);
                        if (CertEncrypt != machinekey)
                        {
                            ShowLog("当前 MachineKey 与临时文件中 MachineKey 不相同");
                            return "当前 MachineKey 与临时文件中 MachineKey 不相同";
                        }
                    }
                    else
                    {
                        ShowLog("验证 MachineKey 失败");
                    }
                }
                catch (Exception zf)
                {

                    ShowLog("验证 MachineKey 失败");
                    ShowLog("验证 MachineKey 失败 " + zf.Message + "\r\n" + zf.StackTrace);
                    return "验证 MachineKey 失败";
                }

                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(7710));

                string certEncry = CertEncrypt;

                string cert1 = CertConext;

                string testCert1 = "";
                string testCert2 = "";

                // Both certificate strings are parsed from UTF-8 bytes, and their subjects must
                // match. A parse error is caught here and returns its own message, not the generic
                // one.
                try
                {
                    ShowLog("开始验证加密证书 " + cert1);
                    byte[] myCertBuffer = System.Text.Encoding.UTF8.GetBytes(cert1);

                    X509Certificate2 x509_1 = new X509Certificate2(myCertBuffer);
                    testCert1 = x509_1.Subject;

                    byte[] myCertBuffer1 = System.Text.Encoding.UTF8.GetBytes(certEncry);
                    X509Certificate2 x509_2 = new X509Certificate2(myCertBuffer1);
                    testCert2 = x509_2.Subject;

                    if (testCert1 != testCert2)
                    {
                        ShowLog("读取上下文证书和加密证书主体名称不相同");
                        return "读取上下文证书和加密证书主体名称不相同";
                    }
                }
                catch (Exception ex1)
                {
                    ShowLog("读取上下文证书和加密证书出差 " + ex1.Message + "\r\n" + ex1.StackTrace);
                    return "读取上下文证书和加密证书出差";
                }

                ShowLog("开始解密并验签 tbFile ");
                // The suffix is appended without a separator, so for example "bid.tb" gives
                // "bid.tbtempDecry.dat".
                string tbTempFile = tbFile + "tempDecry.dat";


                // The round trip decrypts with the same GUID the key was derived from. FileVerify
                // then checks the result against the context certificate and the
                // SourceFileHashValue written above.
                if (DecryptFile(tbFile, tbTempFile, GUID, (string)null))
                {
                    ShowLog("解密完成并且 UNzipFileToDir 成功");
                    string VerfiyRet = FileVerify(tbTempFile, CertConext, SourceFileHashValue, certType, null, 0, 1);
                    if (VerfiyRet == "签名文件验证正确")
                    {
                        File.Delete(tbTempFile);

                        ret1 = string.Format("SKO = ");
                        ShowLog(ret1);
                        return "签名文件验证正确";
                    }
                }
                // This line is reached when decryption fails or the verifier returns any other
                // text. The temporary file is removed and control falls through to the generic
                // failure return.
                File.Delete(tbTempFile);
                ShowLog("删除投标文件存在失败 E = ");

            }
            catch (Exception exx)
            {
                ShowLog("投标文件创建失败" + exx.StackTrace + exx.ToString());
            }


            return "创建投标文件失败";
        }



        /// <summary>
        /// In this class, every override from here through GetDecryptSK throws AlvorioCAException
        /// with code 0, an empty message and null. CreateLastTBFileMore's calls to GetEncryptSK,
        /// GetDecryptSK, GetCertSN, GetCertConext, GetCertEncrypt and GetCertUnitName therefore
        /// rely on a derived type's override.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsPersionalKey()
        {

            throw (new AlvorioCAException(0, "", null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int dispid)
        {

            throw (new AlvorioCAException(0, "", null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {

            throw (new AlvorioCAException(0, "", null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int index, string userPin, string certPath)
        {

            throw (new AlvorioCAException(0, "", null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {

            throw (new AlvorioCAException(0, "", null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string DNId)
        {

            throw (new AlvorioCAException(0, "", null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {

            throw (new AlvorioCAException(0, "", null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {

            throw (new AlvorioCAException(0, "", null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {

            throw (new AlvorioCAException(0, "", null));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {

            throw (new AlvorioCAException(0, "", null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string sourData, short type)
        {

            throw (new AlvorioCAException(0, "", null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string strSourData, string strSignData, string cert, short iDataType, string cert1, short iDigestType, short iSignType)
        {

            throw (new AlvorioCAException(0, "", null));
        }

        /// <summary>
        /// CreateLastTBFileMore calls this with cert, with "", or with null. An override must
        /// return a non-empty string, or the builder returns "SignCertSn 为空".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string SK, string cert)
        {

            throw (new AlvorioCAException(0, "", null));
        }

        /// <summary>
        /// An override must invert GetEncryptSK exactly; the builder compares its result by string
        /// equality with the value that was wrapped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string SignCertSn)
        {

            throw (new AlvorioCAException(0, "", null));
        }

        /// <summary>
        /// These client-script hooks return a new empty StringBuilder on each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {
            return new System.Text.StringBuilder();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientObj()
        {
            return new System.Text.StringBuilder();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new System.Text.StringBuilder();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Obsolete makes the compiler warn at every call site; the method itself returns an empty
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("这个以后不许用了,都用CertType方法")]
        public override string ZhengShuType()
        {
            return "";
        }

        /// <summary>
        /// The arguments are ignored, and the method always returns an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string p_base64_source, string p_base64_signvalue, string cert)
        {
            return "";
        }

        /// <summary>
        /// This forwards to ExportSignedFile, adding two empty strings as the last arguments. Its
        /// parameter order differs from CreateLastTBFileMore: encrypyType comes after orgName, and
        /// server and SSL addresses are included.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("应该用新的了，联系1000")]
        public int CreateLastTBFileLegacy(string sourceFile, string tbFile, string cert, string serverAddress, string sslAddress, string userName, string idCard,
            string orgName, int encrypyType, string orgCode, string orgCodeEx, string orgIdcard, string businessType, string applyDatetime
            )
        {
            return ExportSignedFile(sourceFile, tbFile, cert, serverAddress, sslAddress, userName, idCard,
               orgName, encrypyType, orgCode, orgCodeEx, orgIdcard, businessType, applyDatetime, "", "");
        }
    }
}
