/*
 * Builds a signed, encrypted package at e from the source file d and returns a string-table entry
 * that tells the caller whether it succeeded. It checks the inputs and makes a one-time random
 * password. Depending on mode p, it wraps that password into an encrypted SK value, or for mode 0
 * hands the whole job to CreateLastTBFileNoEnCryt. The source is read in blocks, encrypted with a
 * CryptoAPI key derived from the random password, Base64-encoded and written both to e and to a
 * temporary file whose hash goes into the package. Signature, certificates, hashes and caller
 * metadata follow as sections, and the finished package is decrypted and verified before success
 * is returned.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Web;

namespace CaContracts
{
    abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        #region ----------创建签章封包----------
        /***
         * 说明：通过该方法完成各类证书规则检查，如SM2多证书，加密证书 与 签名证书不匹配等情况
         * 输入参数：
         * 	              d：待封包文件物理路径（原文）
         *                e：封包后文件
         *                i：验证口令
         *                o：SK文件路径
         *                p：加密证书与签名证书不匹配的处理模式
         *                    0 不需对SK文件进行再加密，由预制签批环境直接调用的处理模式
         *                    1 单加密证书单签名证书，对SK文件加密，空口令
         *                    2 单加密证书单签名证书，对SK文件加密，非空口令，和文件验证时的口令一致
         *                    3 加密和签名是不同证书，对SK文件进行加密时的加密证书与SK文件的加密证书不同
         *                    
         *                    -1 SM2多证书，用已有的SK文件进行签章，无需读取UsbKey，根据o的值指定SK文件路径
         *                t：签名原文类型，0：摘要签名值，1：非摘要签名值
         *               as：时间戳值，时间戳为空时，传入值为”“，不可为null
         *               bs：参考时间戳值，参考时间戳为空时，传入值为”“，不可为null
         *               bt：时间脱密关键字，为空时，传入“”,不可为null
         *               bu：数据脱密关键字，为空时，传入“”,不可为null
         *               bv：机器ID值，为空时，传入“”,不可为null
         *               bw：签名人姓名，为空时，传入""，不可为null，将写入到TB文件的相应位置备查
         *               bx：签批意见或原因，为空时，传入""，不可为null
         *                   
         ***/
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CreateLastTBFile_HB(string d, string e, string i, string o, int p, short t, string @as, string bs, string bt, string bu, string bv, string bw, string bx)
        {
            // Failures are reported as string-table return values rather than thrown. An exception
            // anywhere below is logged and ends in the generic failure value returned after the
            // catch.
            try
            {
                ShowLog(StringTable.StringTable.GetString2(83208));
                ShowLog(StringTable.StringTable.GetString2(83288));
                // d is only logged and checked for emptiness here. Opening it later throws if it
                // does not exist, and the outer catch turns that into the generic failure.
                ShowLog(StringTable.StringTable.GetString2(83312) + d);

                string text;
                string encryptCert = "";
                string signCert = "";

                // Both paths are required before anything else runs, because d is read twice and e
                // is overwritten later.
                if (string.IsNullOrEmpty(d) || string.IsNullOrEmpty(e))
                {
                    return StringTable.StringTable.GetString2(88924);
                }

                // The checks that follow stop at the first failure: first the range of t, then,
                // only for modes other than 0 and 1, whether the SK file exists and whether its
                // content is usable.
                ShowLog(StringTable.StringTable.GetString2(83346));
                //签名原文类型检查
                if (t < 0 || t > 1)
                {
                    // t is passed unchanged to SignFileWithSha1 and FileVerify, so only 0 and 1
                    // get past this point.
                    return StringTable.StringTable.GetString2(88938);
                }
                //控件签名时数字签名文件是否存在
                if (p != 0 && p != 1 && !System.IO.File.Exists(o))
                {
                    // Modes 0 and 1 may run without an SK file. Every other value of p, including
                    // values with no branch of their own, needs o to name an existing file.
                    ShowLog(StringTable.StringTable.GetString2(87286));
                    return StringTable.StringTable.GetString2(88952);
                }
                //模式为2、3或-1时检查证书是否可用
                string skFileContent = (System.IO.File.Exists(o) ? System.IO.File.ReadAllText(o) : "").Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                // The SK text is empty when o does not exist, and otherwise has two string-table
                // substrings removed. Whatever it holds is written into the package later for
                // every mode that gets that far.
                if (p != 0 && p != 1 && !IsCertificateUsable(skFileContent))
                {
                    return StringTable.StringTable.GetString2(83448);
                }


                ShowLog(StringTable.StringTable.GetString2(83464));

                //创建临时随机口令,作为文件的签名口令
                string randomPassword = System.Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "");
                // Only mode 2 uses passwordDigest. Even so, an empty i is rejected here for every
                // mode, including mode 0, before any mode-specific work begins.
                string passwordDigest = "";
                try
                {
                    if (!string.IsNullOrEmpty(i))
                    {
                        passwordDigest = NorvoBex.ComFunction.GetMD5(i);
                        //交换MD5值的头尾字符
                        char[] digestChars = passwordDigest.ToCharArray();
                        // The MD5 text of i has its first and last characters exchanged and the
                        // middle left untouched. For example, "abcd" becomes "dbca", and a
                        // one-character digest maps to itself.
                        char[] swappedChars = new char[digestChars.Length];
                        for (int charIndex = 0; charIndex < digestChars.Length; charIndex++)
                        {
                            if (charIndex == 0)
                            {
                                // 首字符
                                swappedChars[charIndex] = digestChars[digestChars.Length - 1];
                            }
                            else if (charIndex == System.Convert.ToInt32(digestChars.Length) - 1)
                            {
                                // 尾字符
                                swappedChars[charIndex] = digestChars[0];
                            }
                            else
                            {
                                swappedChars[charIndex] = digestChars[charIndex];
                            }
                        }
                        passwordDigest = new string(swappedChars);
                    }
                    else
                    {
                        ShowLog(StringTable.StringTable.GetString2(88966));
                        return StringTable.StringTable.GetString2(69826);
                    }
                }
                catch (Exception exception)
                {
                    // An exception while computing the digest is logged and reported as the
                    // generic failure. Nothing has been written to disk yet at this point.
                    ShowLog(StringTable.StringTable.GetString2(88994) + exception.ToString());
                    return StringTable.StringTable.GetString2(69826);
                }


                ShowLog(StringTable.StringTable.GetString2(83484));
                //(XP)计算随机口令的哈希值
                string passwordHash = NorvoBex.ComFunction.HashStringNew(randomPassword);

                // passwordHash and fileDigest are computed now but only used near the end, where
                // they are joined into a single section value.
                ShowLog(StringTable.StringTable.GetString2(83508));
                //（XP/HB） 计算原文件的摘要值（摘要〃摘要长度）
                FileStream sourceStream = new FileStream(d, FileMode.Open, FileAccess.Read);
                // The source is hashed in SHA1 mode through its own stream. That stream is closed
                // before the file is reopened for encryption.
                string fileDigest = NorvoBex.ComFunction.Hash(sourceStream, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                sourceStream.Close();

                UpdateProgressBar(StringTable.StringTable.GetString2(83542), 5);

                ShowLog(StringTable.StringTable.GetString2(83562));
                string encryptedSk = "";
                p = (short)p;
                ShowLog(StringTable.StringTable.GetString2(83584) + p.ToString());

                //删除原有的克隆验签文件
                string cloneCertPath = System.Windows.Forms.Application.StartupPath + StringTable.StringTable.GetString2(83610);
                // The clone file is removed before any certificate work. Any file found at this
                // path during the later comparison for modes 2 and 3 was therefore created after
                // this point. If it cannot be removed, the call fails at once.
                try
                {
                    if (System.IO.File.Exists(cloneCertPath))
                    {
                        System.IO.File.Delete(cloneCertPath);
                    }
                }
                catch (Exception)
                {
                    ShowLog(StringTable.StringTable.GetString2(83676));
                    return StringTable.StringTable.GetString2(69826);
                }

                /**
                 * p 的取值含义：
                 *  0 不需对SK文件进行再加密，由预制签批环境直接调用的处理模式
                 *  1 单加密证书单签名证书，对SK文件加密用的空口令
                 *  2 单加密证书单签名证书，对SK文件加密用的非空口令和文件验证时的口令一致
                 *  3 加密和签名是不同证书，对SK文件进行加密时的加密证书与SK文件的加密证书不同
                 *  
                 *  -1 SM2多证书，用已有的SK文件进行签章，无需读取UsbKey，根据o的值指定SK文件路径
                 *  
                 **/
                encryptCert = GetCertEncrypt();
                // certKey comes from the encryption certificate and is what modes 1, 2 and 3
                // encrypt with. Those modes fail with their own message when it is empty, while
                // mode -1 does not use it.
                string certKey = GetCertEncodedKey(encryptCert);
                signCert = GetCertConext();
                ShowLog(StringTable.StringTable.GetString2(83752) + signCert);

                //签章时，验证USB key里的签名证书序列号是否是当前证书的序列号
                string signCertSerial = GetCertContent(signCert, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);

                string keyCertSerial = GetCertSN();
                // The serial comparison strips a string-table substring from both values and
                // ignores letter case. It runs only when IsNeedCheckGetCertSN allows it, but
                // keyCertSerial is written into the package either way.
                if (this.IsNeedCheckGetCertSN())
                {
                    if (signCertSerial.Replace(StringTable.StringTable.GetString2(80896), "").ToUpper() != keyCertSerial.Replace(StringTable.StringTable.GetString2(80896), "").ToUpper())
                    {
                        ShowLog(StringTable.StringTable.GetString2(83776) + signCertSerial + StringTable.StringTable.GetString2(83816) + keyCertSerial);
                        return StringTable.StringTable.GetString2(69826);
                    }
                }

                // Every mode except -1 needs both certificate subjects to be present and equal
                // before branching. This includes mode 0 and values of p with no branch of their
                // own.
                if (p != -1)
                {
                    string encryptSubject = GetCertContent(encryptCert, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                    string signSubject = GetCertContent(signCert, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                    if (string.IsNullOrEmpty(encryptSubject))
                    {
                        ShowLog(StringTable.StringTable.GetString2(83878));
                        return StringTable.StringTable.GetString2(69826);
                    }

                    if (string.IsNullOrEmpty(signSubject))
                    {
                        ShowLog(StringTable.StringTable.GetString2(83954));
                        return StringTable.StringTable.GetString2(69826);
                    }

                    if (encryptSubject != signSubject)
                    {
                        // On a mismatch, both subjects are logged before the generic failure is
                        // returned.
                        ShowLog(StringTable.StringTable.GetString2(84030) + encryptSubject + StringTable.StringTable.GetString2(84098) + signSubject);
                        return StringTable.StringTable.GetString2(69826);
                    }
                }


                if (p == -1)
                {
                    //-1 SM2多证书，用已有的SK文件进行签章，无需读取UsbKey，根据o的值指定SK文件路径
                    ShowLog(StringTable.StringTable.GetString2(84152));
                    //二次加密
                    encryptedSk = GetEncryptSK(randomPassword, o);
                    // In mode -1, GetEncryptSK gets the SK file path o as its second argument. An
                    // empty result counts as failure, as it does later in modes 2 and 3.
                    if (encryptedSk == "")
                    {
                        ShowLog(StringTable.StringTable.GetString2(84178));
                        return StringTable.StringTable.GetString2(69826);
                    }
                }
                else
                {
                    // Mode 0 returns whatever CreateLastTBFileNoEnCryt returns, with bx passed
                    // before bw. Values of p outside -1 to 3 match no branch, leave encryptedSk
                    // empty, and still go on to build the package.
                    if (p == 0)
                    {
                        //预制签批环境下的签章处理
                        return CreateLastTBFileNoEnCryt(d, e, o, t, @as, bs, bt, bu, bv, bx, bw);
                    }
                    else if (p == 1)
                    {
                        //客户端的处理模式
                        /***
                         *  客户端加密模式 p=1 处理程序，加密证书和签名证书 不可转换的情况
                         *  情况：加密证书和签名证书 一一对应，签名口令，加密口令为空
                         *  结果：使用加密证书对SK文件进行      空口令加密
                         *  
                         * ***/
                        ShowLog(StringTable.StringTable.GetString2(87262));

                        ShowLog(StringTable.StringTable.GetString2(84246) + encryptCert);
                        if (string.IsNullOrEmpty(certKey))
                        {
                            // A missing certKey returns its own failure entry instead of the
                            // generic one. The same check is repeated in modes 2 and 3.
                            ShowLog(StringTable.StringTable.GetString2(84280));
                            return StringTable.StringTable.GetString2(84308);
                        }
                        //用编码值加密SK-base64
                        encryptedSk = GetEncryptSK(randomPassword, certKey);
                        ShowLog(StringTable.StringTable.GetString2(84324));
                        // Mode 1 proves the wrapping by decrypting it with GetDecryptSK and
                        // requiring the random password back. A mismatch stops before the output
                        // file is touched.
                        if (GetDecryptSK(encryptedSk) != randomPassword)
                        {
                            ShowLog(StringTable.StringTable.GetString2(84366));
                            return StringTable.StringTable.GetString2(88952);
                        }
                    }
                    else if (p == 2)
                    {
                        /***
                         * 客户端加密模式 p=2 处理程序，加密证书和签名证书 不可转换的情况
                         * 情况：加密证书和签名证书 一一对应，签名口令不为空，加密口令与文件验证口令相同
                         * 结果：使用 加密证书 对文件验证口令加密：EP|签名口令加密后的Base64编码 对SK文件加密：EP|文件验证口令加密后的Base64编码
                        */

                        ShowLog(StringTable.StringTable.GetString2(84428));

                        // 获取SK原值
                        string originalSk = encryptedSk = GetEncryptSK(randomPassword, o);
                        // Mode 2 uses three layers. The random password is first encrypted with o.
                        // That result is 3DES-encrypted under passwordDigest into a separate
                        // value, and is also encrypted again with certKey.
                        if (encryptedSk == "")
                        {
                            ShowLog(StringTable.StringTable.GetString2(84178));
                            return StringTable.StringTable.GetString2(69826);
                        }
                        //==============================
                        //加密口令

                        string encryptedPassword = NorvoBex.ComFunction.Encrypt3DES(encryptedSk, passwordDigest);
                        //===============================

                        ShowLog(StringTable.StringTable.GetString2(84246) + encryptCert);
                        if (string.IsNullOrEmpty(certKey))
                        {
                            ShowLog(StringTable.StringTable.GetString2(84280));
                            return StringTable.StringTable.GetString2(84308);
                        }

                        //二次加密
                        encryptedSk = GetEncryptSK(encryptedSk, certKey);

                        ShowLog(StringTable.StringTable.GetString2(84476));
                        //测试二次加密是否成功
                        if (GetDecryptSK(encryptedSk) != originalSk)
                        {
                            // The check expects GetDecryptSK to undo only the certKey layer. It
                            // must return the o-encrypted value, not the random password.
                            ShowLog(StringTable.StringTable.GetString2(84366));
                            return StringTable.StringTable.GetString2(89016);
                        }
                        // The stored SK value is the certKey-wrapped value, then a string-table
                        // separator, then the 3DES-encrypted copy.
                        encryptedSk = encryptedSk + StringTable.StringTable.GetString2(89030) + encryptedPassword;
                    }
                    else if (p == 3)
                    {
                        string firstEncryptedSk = "";
                        /***
                        * 客户端加密模式 p=3 处理程序，加密证书和签名证书 可转换的情况
                        * 情况：加密证书和签名证书 可一一对应，签名口令不为空，加密口令为空
                        * 结果：使用 签名证书对签名口令加密（左移后） 对SK文件加密：空口令
                        */

                        ShowLog(StringTable.StringTable.GetString2(84520));

                        ShowLog(StringTable.StringTable.GetString2(84246) + encryptCert);
                        if (string.IsNullOrEmpty(certKey))
                        {
                            ShowLog(StringTable.StringTable.GetString2(84280));
                            return StringTable.StringTable.GetString2(84308);
                        }

                        //使用口令进行加密--ASCII码转换后加密
                        firstEncryptedSk = encryptedSk = GetEncryptSK(randomPassword, certKey);
                        // Mode 3 reverses the order used in mode 2. It encrypts with certKey first
                        // and checks this by decrypting back to the random password. Only then
                        // does it encrypt the result again with o.
                        ShowLog(StringTable.StringTable.GetString2(84568));
                        if (GetDecryptSK(firstEncryptedSk) != randomPassword)
                        {
                            ShowLog(StringTable.StringTable.GetString2(84618));
                            // A failed round trip in mode 3 returns a failure entry distinct from
                            // those of modes 1 and 2.
                            return StringTable.StringTable.GetString2(89036);
                        }
                        // 使用空口令加密
                        encryptedSk = GetEncryptSK(encryptedSk, o);
                        if (encryptedSk == "")
                        {
                            ShowLog(StringTable.StringTable.GetString2(84178));
                            return StringTable.StringTable.GetString2(69826);
                        }
                    }

                }

                // Progress moves through 5, 10 and 20, climbs from 20 to 90 during encryption, and
                // then steps from 90 to 100.
                UpdateProgressBar(StringTable.StringTable.GetString2(84698), 10);

                text = string.Format(StringTable.StringTable.GetString2(84732), new object[0]);
                ShowLog(text);

                // An existing package at e is deleted first. If deletion fails, a distinct failure
                // entry is returned before any new file is opened.
                if (File.Exists(e))
                {
                    ShowLog(StringTable.StringTable.GetString2(84760));
                    //删除原来的TB封包文件
                    try
                    {
                        File.Delete(e);
                    }
                    catch (Exception deleteException)
                    {
                        ShowLog(StringTable.StringTable.GetString2(84786));
                        ShowLog(StringTable.StringTable.GetString2(84798) + deleteException.Message + StringTable.StringTable.GetString2(77326)
                                        + deleteException.StackTrace);
                        return StringTable.StringTable.GetString2(89050);
                    }
                }

                //打开封包文件的输出
                string tempFilePath = e + StringTable.StringTable.GetString2(84834);
                // tempFilePath is e plus a suffix, so it sits beside the package. It receives only
                // the Base64 ciphertext and exists so that ciphertext can be hashed.
                FileStream outputStream = File.Open(e, FileMode.Create, FileAccess.Write);
                FileStream tempStream = File.Open(tempFilePath, FileMode.Create,FileAccess.Write);
                ShowLog(StringTable.StringTable.GetString2(84846));

                // The header text and the first sections go only into e. The temporary file never
                // holds anything but ciphertext.
                WriteUtf8Text(outputStream, StringTable.StringTable.GetString2(84862));
                WriteUtf8Text(outputStream, StringTable.StringTable.GetString2(84946));
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85078), @as);
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85108), bs);
                //==========================================================
                ShowLog(StringTable.StringTable.GetString2(85132));
                // The serial written here comes from the key-side GetCertSN, not from the signing
                // certificate.
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85168), keyCertSerial);

                text = string.Format(StringTable.StringTable.GetString2(85200), new object[0]);
                ShowLog(text);
                WriteUtf8Text(outputStream, StringTable.StringTable.GetString2(85254));

                // The acquisition below tries AcquireFlagsPrimary with four flag values in turn
                // and stops at the first success through short-circuit evaluation. It falls back
                // to FallbackProviderType only when all four fail.
                IntPtr provider = IntPtr.Zero;


                /********************************
                 * 初始化算法提供器 开始  *
                 * ******************************/
                ShowLog(StringTable.StringTable.GetString2(85284));
                //创建算法提供器
                if (!CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, 0) && !CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne) && !
                    CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo) && !CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
                {
                    //使用备用算法提供器
                    CryptAcquireContextW(ref provider, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
                }
                /********************************
                 * 初始化算法提供器 结束  *
                 * ******************************/

                ShowLog(StringTable.StringTable.GetString2(85308));

                // hash and key start at zero, so the zero-key test after derivation catches a
                // derivation that produced nothing.
                IntPtr hash = IntPtr.Zero;
                IntPtr key = IntPtr.Zero;

                //由随机口令派生加密密钥
                CryptCreateHash(provider, HashAlgorithmId, 0u, 0, ref hash);


                //设置摘要值
                byte[] passwordBytes = new byte[randomPassword.Length];
                // Each password character is stored as one byte. GUID text is all ASCII, so the
                // cast loses nothing.
                for (int byteIndex = 0; byteIndex < randomPassword.Length; byteIndex++)
                {
                    passwordBytes[byteIndex] = (byte)randomPassword[byteIndex];
                }

                CryptHashData(hash, passwordBytes, (uint)passwordBytes.Length, 0);
                // The key comes from the hash of the random password bytes, which is why the
                // closing check passes randomPassword to DecryptFile. The hash object is destroyed
                // once the key exists.
                CryptDeriveKey(provider, KeyAlgorithmId, hash, 0, ref key);
                CryptDestroyHash(hash);
                if (key == IntPtr.Zero)
                {
                    // Without a key, the open provider, both streams and both paths are handed to
                    // AbandonTBFile, and its return value becomes the result.
                    return AbandonTBFile(provider, outputStream, tempStream, tempFilePath, e, StringTable.StringTable.GetString2(69826));
                }

                // CryptEncrypt is told the buffer holds 777 bytes, while reads take at most 768.
                // That leaves 9 bytes for what the final encryption call may add. The 1200-byte
                // base64Buffer holds the 1036 Base64 characters of a full 777-byte block.
                int blockSize = 777;
                byte[] readBuffer = new byte[blockSize];
                byte[] base64Buffer = new byte[1200];

                int bytesRead = 0;
                int totalRead = 0;
                // fileLength is read once before the loop. It decides both when the loop stops and
                // which block gets the final flag.
                Int64 fileLength = new FileInfo(d).Length;

                UpdateProgressBar(StringTable.StringTable.GetString2(85332), 20);

                FileStream inputStream = File.Open(d, FileMode.Open, FileAccess.Read, FileShare.Read);
                int blockCount = 0;
                do
                {
                    bytesRead = inputStream.Read(readBuffer, 0, 768);
                    // A zero-byte read ends the loop. For an empty file, nothing is ever encrypted
                    // or written between the surrounding sections.
                    if (bytesRead == 0)
                    {
                        break;
                    }
                    totalRead += bytesRead;
                    // The block that brings totalRead up to fileLength is encrypted with the final
                    // flag set, and every earlier block with it clear. For example, a 2000-byte
                    // file is read as 768, 768 and 464 bytes, and only the 464-byte block is
                    // final.
                    if (totalRead < fileLength)
                    {
                        CryptEncrypt(key, IntPtr.Zero, false, 0, readBuffer, ref bytesRead, blockSize);
                    }
                    else
                    {
                        CryptEncrypt(key, IntPtr.Zero, true, 0, readBuffer, ref bytesRead, blockSize);
                    }
                    // bytesRead is reused: first for the ciphertext length, then for the Base64
                    // length returned by Base64Enc, which is the number of bytes written.
                    bytesRead = NorvoBex.ComFunction.Base64Enc(readBuffer, base64Buffer, bytesRead);
                    outputStream.Write(base64Buffer, 0, bytesRead);

                    // The same Base64 bytes go to e and to the temp file, so the temp file's hash
                    // covers exactly the ciphertext section of e.
                    tempStream.Write(base64Buffer, 0, bytesRead);

                    // new decimal(700,0,0,false,1) is 70.0, so progress runs from 20 to 90.
                    // Halfway through a file it is 20 + 35 = 55.
                    decimal progress = ((decimal)totalRead * new decimal(700, 0, 0, false, 1)) / ((decimal)fileLength) + new decimal(20);

                    // Progress is reported on the first block and then on every 50th block. The
                    // text shows only the part before the decimal point.
                    if (blockCount % 50 == 0)
                    {
                        UpdateProgressBar(StringTable.StringTable.GetString2(85368) + progress.ToString().Split(new char[] { '.' })[0] +
                                             StringTable.StringTable.GetString2(85406), (progress));
                    }
                    blockCount++;
                } while (totalRead < fileLength);
                inputStream.Close();
                // The temp file is closed here so it can be hashed and deleted later, while e
                // stays open for the trailing sections.
                tempStream.Close();

                // The key and provider are released once encryption ends, and none of the
                // remaining steps use CryptoAPI handles.
                if (key != IntPtr.Zero)
                {
                    CryptDestroyKey(key);
                }

                if (provider != IntPtr.Zero)
                {
                    CryptReleaseContext(provider, 0);
                }
                WriteUtf8Text(outputStream, StringTable.StringTable.GetString2(85412));
                UpdateProgressBar(StringTable.StringTable.GetString2(85448), 90);
                text = string.Format(StringTable.StringTable.GetString2(85492), new object[0]);
                ShowLog(text);

                UpdateProgressBar(StringTable.StringTable.GetString2(85562), 92);
                ShowLog(StringTable.StringTable.GetString2(85608) + d);

                // The signature covers the plaintext source d under mode t, not the encrypted
                // data. The closing check verifies it against the decrypted copy.
                string fileSignature = SignFileWithSha1(d, t);

                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85630), fileSignature);

                // Several values are written next to a hash of themselves. Here and for
                // encryptedSk the hash covers the value alone, while further down each hash covers
                // signTime joined with the value.
                string fileSignatureHash = NorvoBex.ComFunction.HashString(fileSignature);
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85672), fileSignatureHash);
                // The SK file text read at the start is written here even in mode 1, where o plays
                // no part in the wrapping.
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85724), skFileContent);

                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85766), encryptCert);           //写加密证书
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85808), signCert);           //写签名证书

                // encryptedSk is empty here for values of p that matched no branch.
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85836), encryptedSk);
                string encryptedSkHash = NorvoBex.ComFunction.HashString(encryptedSk);
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85870), encryptedSkHash);
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85914), bt);
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85938), bu);

                string unitName = GetCertUnitName();
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85966), unitName);
                // signTime uses a string-table format and the local clock. It is computed once and
                // reused as the prefix of three hashes, so all of them share the same time.
                string signTime = System.DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86028), signTime);

                text = GetCurrentMachineKey(); ;
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86052), text);

                // The machine key is written, then hashed together with signTime, so the stored
                // hash depends on both values.
                text = signTime + text;
                text = NorvoBex.ComFunction.HashString(text);
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86076), text);

                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86108), bv);
                // bv is paired with signTime in the same way as the machine key above.
                text = signTime + bv;
                text = NorvoBex.ComFunction.HashString(text);
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86126), text);

                // digestInfo joins the random password's hash and the source file's SHA1 digest
                // with a string-table separator.
                string digestInfo = passwordHash + StringTable.StringTable.GetString2(86152) + fileDigest;
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86162), digestInfo);

                //==========================================================
                UpdateProgressBar(StringTable.StringTable.GetString2(86180), 94);

                // The temp file is hashed and then deleted. This hash is the only trace of it in
                // the package.
                string tempFileHash = NorvoBex.ComFunction.HashFile(tempFilePath, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);

                System.IO.File.Delete(tempFilePath);

                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86230), tempFileHash);

                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));
                // plainCheck joins tempFileHash, fileSignature, bt, bu and unitName with one
                // separator and adds a trailing string-table suffix. EncryptStr then encrypts it
                // under a string-table key.
                string plainCheck = tempFileHash + StringTable.StringTable.GetString2(68794) + fileSignature + StringTable.StringTable.GetString2(68794) + bt + StringTable.StringTable.GetString2(68794) + bu + StringTable.StringTable.GetString2(68794) + unitName + StringTable.StringTable.GetString2(86272);
                string encryptedCheck = EncryptStr(StringTable.StringTable.GetString2(86306), plainCheck);
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86338), encryptedCheck);
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86356), bx);
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86376), bw);
                // bx and bw are hashed together with signTime, in that order.
                text = signTime + bx + bw;
                text = NorvoBex.ComFunction.HashString(text);
                WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86402), text);

                //==========================================================

                WriteUtf8Text(outputStream, StringTable.StringTable.GetString2(86436));
                // e is flushed and closed before the clone check and before DecryptFile reopens
                // it.
                outputStream.Flush();
                outputStream.Close();

                ShowLog(StringTable.StringTable.GetString2(86458));

                UpdateProgressBar(StringTable.StringTable.GetString2(86494), 95);
                text = string.Format(StringTable.StringTable.GetString2(86538), new object[0]);
                ShowLog(text);

                /********************************
                 * 增加克隆验签文件的比对校验                *
                 * ******************************/

                if (p == 2 || p == 3)
                {
                    /******************************** 
                     * 增加克隆验签文件的比对校验 开始 *
                     * ******************************/

                    try
                    {
                        ShowLog(StringTable.StringTable.GetString2(86568) + cloneCertPath);
                        // In modes 2 and 3, a clone file at cloneCertPath must contain exactly the
                        // encryption certificate text. If no such file exists, the check is
                        // skipped with a log entry. A mismatch or a read error returns failure and
                        // leaves the finished package at e on disk.
                        if (System.IO.File.Exists(cloneCertPath))
                        {
                            ShowLog(StringTable.StringTable.GetString2(86582));
                            string cloneCert = System.IO.File.ReadAllText(cloneCertPath);
                            if (encryptCert != cloneCert)
                            {
                                ShowLog(StringTable.StringTable.GetString2(86608));
                                ShowLog(StringTable.StringTable.GetString2(86646) + cloneCert);
                                ShowLog(StringTable.StringTable.GetString2(86674) + encryptCert);
                                return StringTable.StringTable.GetString2(89064);
                            }
                        }
                        else
                        {
                            ShowLog(StringTable.StringTable.GetString2(86722));
                        }
                    }
                    catch (System.Exception cloneException)
                    {
                        ShowLog(StringTable.StringTable.GetString2(86750));
                        ShowLog(StringTable.StringTable.GetString2(86760) + cloneException.Message + StringTable.StringTable.GetString2(77326)
                                        + cloneException.StackTrace);
                        return StringTable.StringTable.GetString2(89078);
                    }

                    /********************************
                    * 增加克隆验签文件的比对校验 结束 *
                    * ******************************/
                }

                /********************************
                 *  封文件完成后自动检查文件是否可打开        *
                 * ******************************/

                UpdateProgressBar(StringTable.StringTable.GetString2(86836), 100);
                //验证封包是否成功 begin
                ShowLog(StringTable.StringTable.GetString2(86890));
                //========================================
                string decryptedPath = e + StringTable.StringTable.GetString2(86910);
                // The package is decrypted to a sibling path using the random password, and the
                // result is verified against signCert and fileSignature. Success is returned only
                // when both steps pass.
                if (DecryptFile(e, decryptedPath, randomPassword,null))
                {
                    ShowLog(StringTable.StringTable.GetString2(86922));
                    // The success value expected from FileVerify is the same string-table entry
                    // this method returns on success.
                    if (FileVerify(decryptedPath, signCert, fileSignature, t, null, 0, 1) == StringTable.StringTable.GetString2(11324))
                    {
                        System.IO.File.Delete(decryptedPath);
                        text = string.Format(StringTable.StringTable.GetString2(86964), new object[0]);
                        ShowLog(text);
                        return StringTable.StringTable.GetString2(11324);
                    }
                }
                // The decrypted copy is deleted on this failure path as well as on success, while
                // the package at e stays in place.
                System.IO.File.Delete(decryptedPath);
                ShowLog(StringTable.StringTable.GetString2(84798));
                //===================================================================
            }
            catch (Exception exception)
            {
                // Both the stack trace and the message are logged, and control then reaches the
                // generic failure return.
                ShowLog(StringTable.StringTable.GetString2(86994) + exception.StackTrace + StringTable.StringTable.GetString2(77326)
                                + exception.Message);
            }

            // This line is reached after a failed closing check or any caught exception.
            return (StringTable.StringTable.GetString2(69826));
        }
        #endregion
    }
}
