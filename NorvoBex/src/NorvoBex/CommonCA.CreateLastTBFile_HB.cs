/*
 * Builds an encrypted bid file and returns a status code, "1" on success and "0" or a "TC…" code
 * otherwise. It checks the inputs and certificates, then creates a random session key and wraps it
 * in a digital envelope according to intCryptType. It encrypts the source file chunk by chunk with
 * a 3DES key that CryptoAPI derives from that session key, and writes an XML document holding the
 * ciphertext, the signature of the plain file, the certificates, the envelope and several hashes.
 * The envelope must be built before the output file is opened. The temporary ciphertext copy must
 * be closed before it is hashed, and the main stream must be closed before the self-check decrypts
 * and verifies the new file. CertContent.txt under the startup folder is deleted at the start and
 * checked afterwards for types 2 and 3.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Web;
using System.Security.Cryptography;

namespace NorvoBex
{
    internal abstract partial class CommonCA : CaContracts.TbFileBuilder
    {







        /// <summary>

        /// CryptHashData函数的功能：CryptHashData函数将一段缓冲区的数据加入散列对象，生成散列值

        /// </summary>

        /// <param name="hHash">哈希句柄，由 CryptCreateHash() 或 CryptDuplicateHash() 返回</param>

        /// <param name="pbData">待添加的数据。内存大小应是 dwDataLen</param>

        /// <param name="dwDataLen">待添加的数据长度</param>

        /// <param name="dwFlags">标志，通常设置为 0</param>




        /// <summary>

        /// CryptDeriveKey函数的功能是：利用散列值对象里的hBase_Data，动态创建一个对称密钥。

        ///    参数：

        ///      hProv: CSP对象句柄

        ///      AlgID：密钥类型标志

        ///    hBase_Data：键散列对象的句柄

        ///    dwFlags：该参数必须为零

        ///    phKey：指向产生的密钥句柄的指针

        /// </summary>






        /// <summary>

        /// 功能：加密一段指定长度的数据

        ///   hKey：加密密钥的句柄

        ///   hHash：散列对象的句柄

        ///   Final：这是数据流的最后一段，则为true，否则为false

        ///   dwFlags：标志

        ///   pbData：数据

        ///   pdwDataLen：加密前数据的长度(单位是字节)

        ///   dwBufLen：密文缓冲区大小（带加密算法的加密或非对称加密）

        /// </summary>






        /// <summary>

        /// CryptDestroyKey函数的功能：用于释放密钥句柄

        /// </summary>




        /// <summary>

        /// 功能：CryptReleaseContext用于释放CSP context

        /// </summary>




        /// <summary>

        /// 证书类型

        /// </summary>

        public static uint PROV_RSA_SCHANNEL = 12;



        /// <summary>

        /// 新建密钥集

        /// </summary>

        public static uint CRYPT_NEWKEYSET = 0x00000008;



        /// <summary>

        /// 机读密钥集

        /// </summary>

        public static uint CRYPT_MACHINE_KEYSET = 0x00000020;



        /// <summary>

        /// 校验密钥

        /// </summary>

        public static uint CRYPT_VERIFYCONTEXT = 0xF0000000;



        /// <summary>

        /// 证书类型

        /// </summary>

        public static uint PROV_DH_SCHANNEL = 18;





        /// <summary>

        /// Hash签名算法

        /// </summary>

        public static uint CALG_SHA1 = 32772;



        /// <summary>

        /// 散列密钥3DES

        /// </summary>

        public static uint CALG_3DES = 26115;





        /// <summary>

        /// 生成加密投标文件，指名加密次数

        /// </summary>

        /// <param name="strOrgFilePath">原始投标文件路径</param>

        /// <param name="strTBFilePath">加密后投标文件路径</param>

        /// <param name="strPwd">用户投标密码(只大写)</param>

        /// <param name="strCertPath">招标证书路径，没有公钥路径的用*代替</param>

        /// <param name="intCryptType">加密类型[0：无加密，1：投标人证书1重加密，2：先招标人证书加密再投标人证书加密，3：投标人证书加密再招标人证书加密，-1：招标人证书1重加密]</param>

        /// <param name="nDigest">签名类型[0:国信安签名，1：上海CA签名]，对交易文件CreateLastTBFile()函数一样使用换返回值来区分，1对应上海CA签名</param>

        /// <param name="TBFileGuid">UDDI注册的数字GUID</param>

        /// <param name="FileGLGuid">投标文件关联GUID</param>

        /// <param name="strBiaoDuanNo">标段编号</param>

        /// <param name="strBiaoDuanName">标段名称</param>

        /// <param name="strVersion">投标文件的制作工具版本</param>

        /// <param name="strSoftVersion">生成投标文件的软件版本</param>

        /// <param name="strFileType">文件类型(1：技术标，2：商务标，3：工程量清单，4：报价文件，5：图形化)</param>

        /// <returns>1：成功；0：失败；TC800：文件路径为空；TC801：签名类型不正确；TC802：招标人证书路径不存在或一次加密后解密不一致；TC8003：招标人证书不正确；TC8011：生成用于加密的投标人证书公钥失败；TC803：第二次加密与解密不一致；TC804：投标人加密后解密不一致；TC806：没法创建投标文件；TC807：证书内容不一致；TC808：验证证书内容时出现异常</returns>

        public override string CreateLastTBFile_HB(string strOrgFilePath, string strTBFilePath, string strPwd, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
        {
            // Every failure path returns a string code rather than throwing; any exception not
            // caught by an inner block lands in the outer catch, and the method then returns "0".
            try
            {
                ShowLog("函数：CreateLastTBFile,DLL:NorvoBex");
                ShowLog("准备判断文件是否有效");
                ShowLog("文件路径：\r\n" + strOrgFilePath);
                string strLog;
                string strCertEnc = "";
                string strCertSign = "";
                // An empty strOrgFilePath or strTBFilePath yields "TC800" before any certificate
                // work starts.
                if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strTBFilePath))
                {
                    return "TC800";
                }

                ShowLog("准备判断nDigest是否有效");
                // nDigest is accepted only as 0 or 1; it is later passed unchanged to SignFile and
                // FileVerify.
                if (nDigest < 0 || nDigest > 1)
                {
                    return "TC801";
                }

                // Types 0 and 1 never use the tenderer certificate, so its file must exist only
                // for types -1, 2 and 3; for those, a missing file returns "TC802".
                if (intCryptType != 0 && intCryptType != 1 && !File.Exists(strCertPath))
                {
                    ShowLog("招标人加密证书路径不存在，加密失败！");
                    return "TC802";
                }


                // When the file is absent, which is allowed for types 0 and 1, strCert stays empty
                // and is still written later as the ZBREncryptPublicKey node.
                string strCertSource = File.Exists(strCertPath) ? File.ReadAllText(strCertPath) : "";
                // Removing the PEM armour lines leaves the Base64 body with its line breaks; that
                // body is what IsCheckZBCert checks and what goes into the file.
                string strCert = strCertSource.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");

                // The tenderer certificate is validated only for the types that encrypt with it.
                if (intCryptType != 0 && intCryptType != 1)
                {


                    if (!IsCheckZBCert(strCert))
                    {
                        return "TC8003";
                    }
                }

                ShowLog("准备生成原始SK");
                // The session key is a new GUID without hyphens, so it is always 32 hexadecimal
                // characters; it keys the file encryption and is what the digital envelope
                // protects.
                string original_SK = System.Guid.NewGuid().ToString().Replace("-", "");//标书文件的原始SK
                string original_MD5 = "";
                try
                {
                    // A password is required for every type, including those that never use
                    // original_MD5; an empty one returns "0".
                    if (!string.IsNullOrEmpty(strPwd))
                    {
                        original_MD5 = ComFunction.GetMD5(strPwd);

                        // The loop swaps only the first and last characters of the digest and
                        // copies the rest, so "9a…c3" becomes "3a…c9"; a one-character string
                        // comes through unchanged because index 0 takes the first branch.
                        char[] a = original_MD5.ToCharArray();
                        char[] b = new char[a.Length];
                        for (int i = 0; i < a.Length; i++)
                        {
                            if (i == 0)
                            {
                                b[i] = a[a.Length - 1];
                            }
                            else
                            {
                                if (i == System.Convert.ToInt32(a.Length) - 1)
                                {
                                    b[i] = a[0];
                                }
                                else
                                {
                                    b[i] = a[i];
                                }
                            }
                        }
                        // The swapped digest is used only as the 3DES key in encryption type 2.
                        original_MD5 = new string(b);
                    }
                    else
                    {
                        ShowLog("密码未传入，生成失败！！");
                        return "0";
                    }
                }
                catch (Exception ex)
                {
                    ShowLog("MD5值生成失败：" + ex.ToString());
                    return "0";
                }

            ShowLog("准备生成SKhash");
                // Both hashes are taken before encryption and are later joined in the OrgHash
                // node.
                string original_sk_hash = ComFunction.HashStringNew(original_SK);
                ShowLog("准备生成不加密投标文件hash");
                // The plain file is opened only to hash it and is closed right away, so the
                // encryption loop can open it again.
                FileStream fMd_Sign = new FileStream(strOrgFilePath, FileMode.Open, FileAccess.Read);
                string original_file_hash = ComFunction.Hash(fMd_Sign, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                fMd_Sign.Close();


                CABase.UpdateProgressBar("准备SK....", 5);

                ShowLog("准备生成加密后SK");
                string encrypt_SK = "";

                // The cast narrows to 16 bits and back; the documented values -1 to 3 pass through
                // unchanged.
                intCryptType = (short)intCryptType;
                ShowLog("标书生成采用加密次数为" + intCryptType.ToString());
                string certContentPath = System.Windows.Forms.Application.StartupPath + @"\NorvoBex\CertContent.txt";
                try
                {
                    // Deleting the file up front means that a CertContent.txt found at the later
                    // check for types 2 and 3 was written during this run and not left from an
                    // earlier one; if the deletion fails, the method stops with "0".
                    if (File.Exists(certContentPath))
                    { File.Delete(certContentPath); }
                }
                catch (Exception ex)
                {
                    ShowLog("删除CertContent.txt失败,生成投标文件失败");
                    return "0";
                }



                    // strCertEnc is the bidder's encryption certificate; it is logged, compared by
                    // subject, written as TBREncryptPublicKey and, for types 2 and 3, compared
                    // with CertContent.txt.
                    strCertEnc = GetCertEncrypt();
                     

                // The derived key is computed for every type, but only types 1, 2 and 3 check and
                // use it; an empty result for them returns "TC8011".
                string strEnCertTmp = GeneralEncryTBRCer(strCertEnc);


                strCertSign = GetCertConext();
                ShowLog("本次使用签名证书为:" + strCertSign);

                // The serial number read from the signing certificate is compared with the one
                // from GetCertSN, ignoring spaces and case, but only when IsNeedCheckGetCertSN
                // returns true; a mismatch returns "0". strCertEncSN is also written as the
                // UserIdentifier node.
                string strCertSignSN = GetCertContent(strCertSign, AlvorioCAType.X509Struct.SERIALNUMBER);

                string strCertEncSN = GetCertSN();

                if (IsNeedCheckGetCertSN() && strCertSignSN.Replace(" ", "").ToUpper() != strCertEncSN.Replace(" ", "").ToUpper())
                {
                    ShowLog("签名证书中还原出的签名证书序列号为：" + strCertSignSN + "\r\n通过CA接口获取到的签名证书序列号为：" + strCertEncSN);
                    return "0";
                }


                // Except for type -1, the encryption and signing certificates must both yield a
                // non-empty subject and the two subjects must match exactly, otherwise "0"; type 0
                // passes through this check too before it branches away.
                if (intCryptType != -1)
                {
                    string strCertSign_Enc = GetCertContent(strCertEnc, AlvorioCAType.X509Struct.SUBJECT);
                    string strCertSign_Sign = GetCertContent(strCertSign, AlvorioCAType.X509Struct.SUBJECT);
                    if (string.IsNullOrEmpty(strCertSign_Enc))
                    {
                        ShowLog("通过加密证书公钥返回单位名称异常！（证书格式/内容异常）");
                        return "0";
                    }
                    if (string.IsNullOrEmpty(strCertSign_Sign))
                    {
                        ShowLog("通过签名证书公钥返回单位名称异常！（证书格式/内容异常）");
                        return "0";
                    }
                    if (strCertSign_Enc != strCertSign_Sign)
                    {
                        ShowLog("加密证书与签名证书单位名称不一致，加密证书中还原出的单位名称为：" + strCertSign_Enc + "\r\n签名证书中还原出的单位名称为：" + strCertSign_Sign);
                        return "0";
                    }
                }


                if (intCryptType == -1)
                {
                    ShowLog("采用招标人证书1重加密");
                    // Type -1 wraps the session key with the tenderer certificate only; no round
                    // trip is attempted, and only an empty result counts as failure.
                    encrypt_SK = GetEncryptSK(original_SK, strCertPath);
                    if (encrypt_SK == "")
                    {
                        ShowLog("招标人证书公钥加密失败");
                        return "0";
                    }
                }
                else
                {
                    // Type 0 hands everything to CreateLastTBFileNoEnCryt and returns its result,
                    // so nothing below runs for it and the password is not passed on.
                    if (intCryptType == 0)
                    {
                        //无加密方式
                        return CreateLastTBFileNoEnCryt(strOrgFilePath, strTBFilePath, strCertPath, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strFileType, strSoftVersion);

                    }

                    else
                    {
                        if (intCryptType == 1)
                        {
                            ShowLog("采用投标人锁1重加密");
                            ShowLog("本次加密使用投标人证书公钥为：" + strCertEnc);



                            if (string.IsNullOrEmpty(strEnCertTmp))
                            {
                                ShowLog("生成用于加密证书公钥失败");
                                return "TC8011";
                            }
                             
                            // The bidder-wrapped envelope is decrypted again through GetDecryptSK
                            // and must give back the original session key, otherwise "TC802".
                            encrypt_SK = GetEncryptSK(original_SK, strEnCertTmp);
                            ShowLog("准备进行对一次加密SK后的数据进行解密");
                            if (GetDecryptSK(encrypt_SK) != original_SK)
                            {
                                ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                                return "TC802";
                            }
                        }

                        else
                        {
                            if (intCryptType == 2)
                            {
                                ShowLog("采用先招标人加密，然后投标人加密 的2重方式");

                                // step1 keeps the tenderer-wrapped key, which is needed both for
                                // the password-encrypted copy and as the expected value of the
                                // bidder round trip.
                                string step1 = encrypt_SK = GetEncryptSK(original_SK, strCertPath);
                                if (encrypt_SK == "")
                                {
                                    ShowLog("招标人证书公钥加密失败");
                                    return "0";
                                }
                                // The tenderer layer is also 3DES-encrypted with the swapped
                                // password digest, so it can be recovered with the bid password as
                                // well as through the bidder key.
                                string encrypt1_Key = ComFunction.Encrypt3DES(step1, original_MD5);
                                ShowLog("本次加密使用投标人证书公钥为：" + strCertEnc);

                                if (string.IsNullOrEmpty(strEnCertTmp))
                                {
                                    ShowLog("生成用于加密证书公钥失败");
                                    return "TC8011";
                                }

                                encrypt_SK = GetEncryptSK(encrypt_SK, strEnCertTmp);
                                ShowLog("准备进行对第二次加密SK后的数据进行解密");
                                // Only the outer bidder layer can be undone here, so the result is
                                // compared with step1 and not with the session key; a mismatch
                                // returns "TC803".
                                if (GetDecryptSK(encrypt_SK) != step1)
                                {
                                    ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                                    return "TC803";
                                }
                                // For type 2 the stored envelope is the bidder-wrapped text, then
                                // "☆", then the password-encrypted tenderer layer.
                                encrypt_SK = encrypt_SK + "☆" + encrypt1_Key;
                            }
                            else if (intCryptType == 3)
                            {
                                string encrypt_SK1Till;
                                ShowLog("采用先投标人加密，然后招标人加密 的2重方式");

                                ShowLog("本次加密使用投标人证书公钥为：" + strCertEnc);
                                if (string.IsNullOrEmpty(strEnCertTmp))
                                {
                                    ShowLog("生成用于加密证书公钥失败");
                                    return "TC8011";
                                }

                                // encrypt_SK1Till holds the inner bidder layer, so its round trip
                                // can be checked before the tenderer layer is added; a mismatch
                                // returns "TC804".
                                encrypt_SK1Till =encrypt_SK= GetEncryptSK(original_SK, strEnCertTmp);
                                  ShowLog("准备进行对第一次投标人加密SK后的数据进行解密");
                                if (GetDecryptSK(encrypt_SK1Till) != original_SK)
                                {
                                    ShowLog("对第一次投标人加密SK后的数据进行解密后数据与源数据不一致，生成投标文件失败");
                                    return "TC804";
                                }
                                // The outer tenderer layer is checked only for an empty result.
                                encrypt_SK = GetEncryptSK(encrypt_SK, strCertPath);
                                if (encrypt_SK == "")
                                {
                                    ShowLog("招标人证书公钥加密失败");
                                    return "0";
                                }
                            }
                        }
                    }
                }

              



                CABase.UpdateProgressBar("原文数据加密中，请稍候....", 10);

                strLog = string.Format("准备打开要创建的投标文件");
                ShowLog(strLog);
                // An existing output file is deleted first; if that fails, the method returns
                // "TC806" before either file is opened.
                if (File.Exists(strTBFilePath))
                {
                    ShowLog("投标文件存在，先删除！");
                    try
                    {
                        File.Delete(strTBFilePath);

                    }
                    catch (System.Exception ex)
                    {
                        ShowLog("删除失败");
                        ShowLog("生成投标文件失败" + ex.Message + "\r\n" + ex.StackTrace);
                        return "TC806";
                    }
                }



                // The temporary file receives exactly the same encoded ciphertext bytes as the
                // Cryptograph node, so its hash later covers the ciphertext alone, without the XML
                // around it.
                string strTBFilePath_tmp = strTBFilePath + ".tmp";

                FileStream FSTBFile = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);

                FileStream FSTmpFile = File.Open(strTBFilePath_tmp, FileMode.Create, FileAccess.Write);

               

                //插入格式符
                ShowLog("准备写入头部");
                // The XML is written as raw text, which lets the ciphertext be streamed into the
                // Cryptograph element chunk by chunk.
                WriteFileStr(FSTBFile, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(FSTBFile, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                WriteXMLNode(FSTBFile, "UseZBFileGuid", TBFileGuid);
                WriteXMLNode(FSTBFile, "FileGLGuid", FileGLGuid);

                ShowLog("写入UserIdentifier");
                WriteXMLNode(FSTBFile, "UserIdentifier", strCertEncSN);

                strLog = string.Format("准备写入原始投标文件加密内容Cryptograph");
                ShowLog(strLog);
                WriteFileStr(FSTBFile, "<Cryptograph>");


                // Each CryptAcquireContext call runs only if the one before it failed. The order
                // is the default container of the RSA SChannel provider, then a new key set, then
                // the machine key set, then a verify-only context, and last the DH SChannel
                // provider with a verify-only context, whose result is not checked.
                IntPtr hProv = IntPtr.Zero;
                ShowLog("准备连接缺省的CSP");
                if (!CryptAcquireContext(

                ref hProv, null, null, PROV_RSA_SCHANNEL, 0
                ))
                {

                    if (!CryptAcquireContext(
                ref hProv, null, null, PROV_RSA_SCHANNEL, CRYPT_NEWKEYSET
                ))
                    {


                        if (!CryptAcquireContext(

                   ref hProv, null, null, PROV_RSA_SCHANNEL, CRYPT_MACHINE_KEYSET

                   ))
                        {

                            if (!CryptAcquireContext(
                   ref hProv, null, null, PROV_RSA_SCHANNEL, CRYPT_VERIFYCONTEXT

                   ))
                            {

                                CryptAcquireContext(

                                ref hProv, null, null, PROV_DH_SCHANNEL, CRYPT_VERIFYCONTEXT

                                );

                            }

                        }

                    }

                }





                ShowLog("准备从散列表派生密钥");
                IntPtr hHash = IntPtr.Zero;
                IntPtr phKey = IntPtr.Zero;

                // The return values of CryptCreateHash, CryptHashData and CryptDeriveKey are not
                // checked; the only test is whether phKey is still zero after derivation.
                CryptCreateHash(hProv, CALG_SHA1, 0, 0, ref hHash);


                byte[] bPwd;
                bPwd = new byte[original_SK.Length];
                // Each character of the hex session key becomes one ASCII byte, so 32 bytes are
                // hashed with SHA-1; the same bytes give the same derived 3DES key.
                for (int i = 0; i < original_SK.Length; i++)
                {
                    bPwd[i] = (byte)(original_SK[i]);
                }

                CryptHashData(hHash, bPwd, (uint)bPwd.Length, 0);

                CryptDeriveKey(hProv, CALG_3DES, hHash, 0, ref phKey);


                CryptDestroyHash(hHash);
                // Without a key, AbandonTBFile receives the provider handle, both open streams and
                // both paths, with "0" as the result to return.
                if (phKey == IntPtr.Zero)
                {
                    return AbandonTBFile(hProv, FSTBFile, FSTmpFile, strTBFilePath_tmp, strTBFilePath, "0");
                }




                // Chunks are read as 768 bytes, a multiple of the 8-byte 3DES block, so non-final
                // CryptEncrypt calls need no padding. The final call may add up to 8 bytes, giving
                // at most 776, which fits the 777-byte buffer length passed as intNum.
                int intNum = 777;
                byte[] readBytes = new byte[intNum];
                // newBytes holds the encoded form of one encrypted chunk; Base64Enc returns how
                // many of its bytes to write.
                byte[] newBytes = new byte[1200];



                int byteLength = 0;


                int cryptTotalLen = 0;
                long orgFileLen;

                // The file length decides which chunk is final and drives the progress percentage.
                orgFileLen = new FileInfo(strOrgFilePath).Length;

                CABase.UpdateProgressBar("正在生成加密信息，请稍候....", 20);

                FileStream fsSource = File.Open(strOrgFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                int intCircle = 0;
                // The loop ends when Read returns 0 or when the bytes read reach the file length.
                // An empty file breaks out on the first read, so CryptEncrypt is never called and
                // the Cryptograph element stays empty.
                do
                {
                    byteLength = fsSource.Read(readBytes, 0, 768);
                    if (byteLength == 0)
                    {
                        break;
                    }

                    cryptTotalLen += byteLength;
                    // Final is true for the chunk that brings the running total to the file
                    // length, also when that length is an exact multiple of 768. For a 1000-byte
                    // file, a non-final 768-byte chunk is followed by a final 232-byte chunk,
                    // which is padded to 240.
                    if (cryptTotalLen < orgFileLen)
                    {
                        CryptEncrypt(
                       phKey, IntPtr.Zero, false, 0, readBytes, ref byteLength, intNum
                       );
                    }
                    else
                    {

                        CryptEncrypt(
                        phKey, IntPtr.Zero, true, 0, readBytes, ref byteLength, intNum
                        );
                    }

                    byteLength = ComFunction.Base64Enc(readBytes, newBytes, byteLength);
                    FSTBFile.Write(newBytes, 0, byteLength);
                    // The same encoded bytes go to both streams, which keeps the temporary file an
                    // exact copy of the Cryptograph content.
                    FSTmpFile.Write(newBytes, 0, byteLength);

                    // Encryption fills 20 to 90 percent of the bar. For a 1000-byte file after the
                    // first chunk, 768 × 70 / 1000 + 20 = 73.76, which is shown as "73%" by
                    // cutting at the decimal point.
                    decimal percent = (Convert.ToDecimal(cryptTotalLen) * 70) / Convert.ToDecimal(orgFileLen) + 20;
                    // The bar is refreshed on the first chunk and then on every 50th.
                    if (intCircle % 50 == 0)
                    {
                        CABase.UpdateProgressBar("正在生成加密信息，请稍候.... " + percent.ToString().Split('.')[0] + "%", percent);
                    }

                    intCircle++;
                } while (cryptTotalLen < orgFileLen);

                fsSource.Close();
                // The temporary file is closed here so that it can be hashed and deleted further
                // down; the main stream stays open for the remaining nodes.
                FSTmpFile.Close();


                // The key and the provider context are released on this path once the ciphertext
                // is complete.
                if (phKey != IntPtr.Zero)
                {
                    CryptDestroyKey(phKey);
                }
                if (hProv != IntPtr.Zero)
                {
                    CryptReleaseContext(hProv, 0);
                }



                //插入格式符
                WriteFileStr(FSTBFile, "</Cryptograph>\r\n");


                CABase.UpdateProgressBar("正在生成其他信息，请稍候.... 90%", 90);


                strLog = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal");
                ShowLog(strLog);

                CABase.UpdateProgressBar("正在对原文进行签名，请稍候.... 92%", 92);

                ShowLog("签名文件路径：\r\n" + strOrgFilePath);
                // The signature covers the plain source file, not the ciphertext; nDigest selects
                // the kind of signature.
                string original_sign = SignFile(strOrgFilePath, nDigest);//原始文档的签名
                WriteXMLNode(FSTBFile, "TBFileDigitalSignal", original_sign);

                string original_sign_hash = ComFunction.HashString(original_sign);//原始文档签名的hash
                WriteXMLNode(FSTBFile, "ETBFileDigitalSignalHash", original_sign_hash);

                //招标人证书用于加密的证书公钥
                WriteXMLNode(FSTBFile, "ZBREncryptPublicKey", strCert);

                //投标人用于加密的证书公钥
                WriteXMLNode(FSTBFile, "TBREncryptPublicKey", strCertEnc);

                //投标人用于签名的证书公钥
                WriteXMLNode(FSTBFile, "TBRPublicKey", strCertSign);

                // encrypt_SK is the envelope built for type -1, 1, 2 or 3; for type 2 it contains
                // the "☆" separator and the password-encrypted part.
                WriteXMLNode(FSTBFile, "DigitalEnvelope", encrypt_SK);


                string encrypt_SK_hash = ComFunction.HashString(encrypt_SK);//加密后SK的hash
                WriteXMLNode(FSTBFile, "EDigitalEnvelopeHash", encrypt_SK_hash);


                WriteXMLNode(FSTBFile, "BiaoDuanNo", strBiaoDuanNo);
                WriteXMLNode(FSTBFile, "BiaoDuanName", strBiaoDuanName);
                string strUnitName = GetCertUnitName();
                WriteXMLNode(FSTBFile, "UnitName", strUnitName);

                string strTime = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(FSTBFile, "CreateData", strTime);

                string strMachineKey = GetCurrentMachineKey();
                WriteXMLNode(FSTBFile, "MachineKey", strMachineKey);

                // MachineKeyHash, VersionHash and SoftVersionHash each hash the CreateData
                // timestamp, in "yyyy-MM-ddTHH:mm:ss" form, put in front of their value, which
                // ties every one of them to that exact timestamp string.
                strMachineKey = strTime + strMachineKey;
                strMachineKey = ComFunction.HashString(strMachineKey);
                WriteXMLNode(FSTBFile, "MachineKeyHash", strMachineKey);


                //版本号
                WriteXMLNode(FSTBFile, "Version", strVersion);
                strVersion = strTime + strVersion;
                strVersion = ComFunction.HashString(strVersion);
                WriteXMLNode(FSTBFile, "VersionHash", strVersion);


                // OrgHash joins the session-key hash and the SHA-1 hash of the plain file with
                // "★★★".
                WriteXMLNode(FSTBFile, "OrgHash", original_sk_hash + "★★★" + original_file_hash);

                //HashStr只是密文的Hash
                CABase.UpdateProgressBar("正在对密文进行Hash，请稍候.... 94%", 94);
                // The hash is taken only after FSTmpFile was closed, and the temporary file is
                // deleted right after, so Ehash covers the encoded ciphertext only.
                string ehash = ComFunction.HashFile(strTBFilePath_tmp, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(strTBFilePath_tmp);
                WriteXMLNode(FSTBFile, "Ehash", ehash);


                WriteXMLNode(FSTBFile, "SoftName", "belrevio");

                // CheckNo joins the ciphertext hash, the signature, the section number and name,
                // and the unit name with underscores, and ends with the same literal that is then
                // passed as the first argument of EncryptStr.
                string strCHECKNO = ehash + "_" + original_sign + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_" + strUnitName + "_" + "CHECKNO_KEY_PLACEHOLDER";
                string strCHECKNO2 = EncryptStr("CHECKNO_KEY_PLACEHOLDER", strCHECKNO);
                WriteXMLNode(FSTBFile, "CheckNo", strCHECKNO2);


                WriteXMLNode(FSTBFile, "FileType", strFileType);

                WriteXMLNode(FSTBFile, "SoftVersion", strSoftVersion);

                // The soft-version hash also puts the file type between the timestamp and the
                // version.
                strSoftVersion = strTime + strFileType + strSoftVersion;
                strSoftVersion = ComFunction.HashString(strSoftVersion);
                WriteXMLNode(FSTBFile, "SoftVersionHash", strSoftVersion);



                //插入文件格式结束
                WriteFileStr(FSTBFile, "</TBFile>");
                // The output file is closed before the self-check below, which reads it again
                // through DecryptFile.
                FSTBFile.Flush();
                FSTBFile.Close();


                ShowLog("加密后投标文件已生成, 准备验证");
                CABase.UpdateProgressBar("正在验证加密证书，请稍候.... 95%", 95);


                // Only types 2 and 3 compare against CertContent.txt. When the file exists, its
                // whole text must equal strCertEnc exactly, otherwise "TC807"; a missing file
                // skips the check, and an exception while reading returns "TC808".
                strLog = string.Format("准备验证证书内容是否一致！");
                ShowLog(strLog);
                //验证证书是否一致
                if (intCryptType == 2 || intCryptType == 3)
                {
                    try
                    {
                        ShowLog("文件路径：" + certContentPath);
                        if (File.Exists(certContentPath))
                        {

                            ShowLog("需要验证，准备开始验证");

                            string CertContent = File.ReadAllText(certContentPath);
                            if (strCertEnc != CertContent)
                            {
                                ShowLog("证书内容不一致，生成投标文件失败！");
                                ShowLog("CertContent：" + CertContent);
                                ShowLog("EnCertContent：" + strCertEnc);
                                return "TC807";
                            }
                        }
                        else
                        {
                            ShowLog("文件不存在，不需要验证！");
                        }

                    }
                    catch (System.Exception ex)
                    {
                        ShowLog("异常：");
                        ShowLog("在验证证书内容一致性的过程中出现异常，生成投标文件失败！" + ex.Message + "\r\n" + ex.StackTrace);

                        return "TC808";
                    }
                }

                CABase.UpdateProgressBar("加密文件生成完毕,准备进行自解密.... 100%", 100);


                //解密方法测试
                ShowLog("准备解密投标文件");
                // The self-check decrypts the new file into a ".DEC" file beside it with the
                // session key, then verifies the decrypted content against the signature using the
                // signing certificate; "1" is returned only when both steps succeed.
                string dec_file = strTBFilePath + ".DEC";
                if (DecryptFile(strTBFilePath, dec_file, original_SK, null))
                {
                    ShowLog("准备对解密后的投标文件验签");
                    if (FileVerify(dec_file, strCertSign, original_sign, nDigest, null, 0, 1) == "1")
                    {
                        File.Delete(dec_file);
                        string str111 = "验证码;";
                        for (int i = 0; i < original_SK.Length; i++)
                        {
                            str111 += (~original_SK[i]).ToString();
                        }


                        {
                            strLog = string.Format("验证成功,生成投标文件成功");
                            ShowLog(strLog);
                            return "1";
                        }
                    }
                }
                // After a failed self-check the decrypted copy is removed and the method falls
                // through to return "0", while the generated bid file is left in place.
                File.Delete(dec_file);
                ShowLog("生成投标文件失败");
            }
            catch (System.Exception ex)
            {
                ShowLog("*****生成投标文件失败, 出现异常*****\r\n" + ex.StackTrace + "\r\n" + ex.Message);
            }
            // Reached after a failed self-check or any exception caught by the outer block.
            return "0";
        }



    }
}
