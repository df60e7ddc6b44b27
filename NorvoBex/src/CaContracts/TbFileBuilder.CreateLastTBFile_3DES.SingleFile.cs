/*
 * Builds a sealed output file from a source file: it wraps a random session passphrase according
 * to createType, encrypts the source file into a Base64 content section, then writes sealing,
 * certificate and hash fields around that section. The path runs from parameter and certificate
 * checks, through session-key wrapping, then the Windows CryptoAPI encryption loop and the header
 * fields. It ends with a round trip: DecryptFile and FileVerify must reproduce the expected result
 * before success is returned. Success returns an empty string; every failure returns one of the
 * inherited error strings.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using NorvoBex;
using System.Windows.Forms;
namespace CaContracts
{
	internal abstract partial class TbFileBuilder:CABase
	{
        /// <summary>
        /// 制作最终版TBFile(发送给中心的可进行后续解密文件)
        /// </summary>
        /// <param name="sourceFile">原文件</param>
        /// <param name="outFile">生成文件</param>
        /// <param name="sealFile">印章图片，PNG格式文件，也可只加签</param>
        /// <param name="createType">创建文件类型</param>
        /// <param name="isCreatePreview">是否生成预览图，1 生成，0 是 不生成</param>
        /// <param name="pageString">第几页</param>
        /// <param name="sealX">印章的 X 坐标，值得含义为所加印章左上角的 X 坐标值</param>
        /// <param name="sealY">印章的 Y 坐标，值得含义为所加印章左上角的 Y 坐标值</param>
        /// <param name="signStringTemplate">签名原文格式</param>
        /// <param name="timeStringTemplate">签名时间原文格式</param>
        /// <param name="timeStringValueTemplate">签名时间原文值格式	</param>
        /// <param name="checkSignString2">签名值校验串</param>
        [MethodImpl(MethodImplOptions.NoInlining)]

        [Obsolete("即将删除，不推荐使用")]
        public override string CreateLastTBFile_3DES(string sourceFile, string outFile, string sealFile, int createType, short isCreatePreview, string pageString, string sealX, string sealY, string signStringTemplate,
            string timeStringTemplate, string timeStringValueTemplate, string checkSignString2)
        {
            try
            {
                ShowLog("---------------------------------ActiveX 服务器：生成tbfile文件开始-------------------------------------");
                ShowLog("SealSignActiveX.dll Version=");
                ShowLog("创建文件类型 createType=" + sourceFile);

                string cert = "";
                string encryptTwice = "";
                if (string.IsNullOrEmpty(outFile)|| string.IsNullOrEmpty(sourceFile))
                {
                    return errorMessageSealSignFileParam;
                }
                ShowLog("检验完毕外部参数");
                if (isCreatePreview < 0 || isCreatePreview > 1)
                {
                    return errorMessageSealSignIsCreatePreview;

                }
                if (!File.Exists(sealFile))
                {
                    
                    ShowLog("确认是否是文件，但是失败，可能不是文件");
                    return errorMessageSealSignSealFile;

                }
                // Strips the four tag forms from the seal file text, so "<img>ABC</img>" becomes
                // "ABC". This text feeds IsCertificateUsable and is later stored, 3DES-encrypted,
                // as SealPicData.
                string Image = File.ReadAllText(sealFile).Replace("<Image>", "").Replace("</Image>", "").Replace("<img>", "").Replace("</img>", "");

                // Types 0 and 1 skip the usability check on the seal text. Every other createType
                // value, including -1, 2 and 3, must pass IsCertificateUsable or the call ends
                // here.
                if (!((createType == 0 || createType == 1 )) && !IsCertificateUsable(Image))
                {
                    return errorParamCreateTypeNot0and1or2or3;
                }

                ShowLog("确认是否是文件结束");

                //产生会话密钥
                string passPhrase = System.Guid.NewGuid().ToString().Replace("-", "") + System.Guid.NewGuid().ToString().Replace("-", "") + System.Guid.NewGuid().ToString().Replace("-", "") + System.Guid.NewGuid().ToString().Replace("-", "");

                //会话密钥加密后的字符串
                ShowLog("会话密钥加密后的字符串");
                // Only this hash of the passphrase is written out, joined with the source file
                // hash into SealPicData17; the passphrase itself never appears in the header.
                string passPhraseHash = ComFunction.HashStringNew(passPhrase);

                ShowLog("签章前的原文");
                // The SHA1 of the untouched source is taken before any encryption and stored later
                // in SealPicData17. The stream is closed at once, before the source is reopened
                // for the encryption loop.
                FileStream fileStreamSource = new FileStream(sourceFile, FileMode.Open, FileAccess.Read);
                string sourceFileHash = ComFunction.Hash(fileStreamSource, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                fileStreamSource.Close();
                
                
                 
                UpdateProgressBar("开始生成会话密钥相关数据", 5);
                
                ShowLog("准备使用会话密钥");

                string DecryptKey = "";
                createType =(short) createType;

                ShowLog("加密类型：" + createType.ToString());

                string directoryTemp=System.Windows.Forms.Application.StartupPath  + "\\";

                // Whatever sits at directoryTemp is removed before the key wrapping starts. If the
                // delete throws, the call aborts before any output file is created.
                try
                {
                    if (File.Exists(directoryTemp))
                    {
                        File.Delete(directoryTemp);
                    }
                }
                catch (Exception)
                {
                    ShowLog("删除临时的SessionKey文件失败，可能需要权限");
                    return errorDeleteSessionKeyTempFile;
                }

                //如果是文件已经加密，则取文件内容
                encryptTwice = GetCertEncrypt();
                // The certificate text from GetCertConext is used several times. It supplies the
                // serial number and subject checks below, is stored encrypted as SealPicData3, and
                // is passed to FileVerify in the final round trip.
                cert = GetCertConext();

                ShowLog("证书内容:" + cert);

                //3签名数字证书序列号
                string certSerialNumber = GetCertContent(cert, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);

                string certSerialNumberSign = GetCertSN();
                // The serial numbers are compared after removing colons and uppercasing both
                // sides, so "0A:1B" and "0a1b" match. The check runs only when
                // IsNeedCheckGetCertSN allows it.
                if (IsNeedCheckGetCertSN())
                {
                    if (certSerialNumber.Replace(":", "").ToUpper() != certSerialNumberSign.Replace(":", "").ToUpper())
                    {
                        ShowLog("证书序列号比对不通过：" + certSerialNumber + " 文件中读取的序列号：" + certSerialNumberSign);
                        return errorCheckCertSN;
                    }
                }
               
                ////获取加密证书中的使用者，并比对
                string certSubjectEncrypt = "";
                // Every type except -1 requires the encryption certificate and the signing
                // certificate to carry the same non-empty subject. This includes type 0, which is
                // checked here before it is delegated.
                if (createType != -1)
                {
                    certSubjectEncrypt = GetCertContent(encryptTwice, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                    string certSubjectNormal = GetCertContent(cert, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                    if (string.IsNullOrEmpty(certSubjectEncrypt))
                    {
                        ShowLog("加密证书使用者信息为空");
                        return errorNoEncCerSubject;
                    }
                    if (string.IsNullOrEmpty(certSubjectNormal))
                    {
                        ShowLog("普通证书使用者信息为空");
                        return errorNoCerSubject;
                    }
                    if (certSubjectEncrypt != certSubjectNormal)
                    {
                        ShowLog("比对证书中的使用者 加密证书使用者：" + certSubjectEncrypt + "   pdf中的加密证书使用者:" + certSubjectNormal);
                        return errorEncDescNoCompare;
                    }
                }

                // Each branch wraps the passphrase in its own way into DecryptKey, which is
                // written as SealPicData4. Type -1 wraps once with sealFile. Type 1 wraps once
                // with "" and checks that GetDecryptSK restores the passphrase. Type 2 wraps with
                // sealFile, then with "". Type 3 does the same two wraps in the reverse order. Any
                // other value passes through with DecryptKey still empty.
                if (createType == -1)//加密版
                {
                    ShowLog("加密版本前的预留文件：");
                    DecryptKey = GetEncryptSK(passPhrase, sealFile);
                    if (string.IsNullOrEmpty(DecryptKey))
                    {

                        ShowLog("会话密钥加密后为空");
                        return errorReturnResult;
                    }
                }
                else if (createType == 0)
                {
                    // Type 0 hands the whole job to the unencrypted builder and returns its result
                    // unchanged; none of the steps below run for it.
                    return CreateLastTBFileNoEnCryt(sourceFile, outFile, sealFile, isCreatePreview, pageString, sealX, sealY, signStringTemplate, timeStringTemplate, checkSignString2,
                        timeStringValueTemplate);
                }
                else if (createType == 1)
                {
                    ShowLog("行政执法加密版本前的加密方式METAStringAES3DES：");
                    DecryptKey = GetEncryptSK(passPhrase, "");
                    ShowLog("然后解密，看解密的结果会话密钥是不是可以匹配");
                    if (GetDecryptSK(DecryptKey) != passPhrase)
                    {
                        ShowLog("重新解密的结果会话密钥不能匹配，返回空");
                        return errorEncryptNotCompare;
                    }
                }
                else if (createType == 2)
                {
                    ShowLog("内部版本前的加密方式META NEI String：");
                    // tempPassPhase keeps the inner, sealFile-wrapped value. The round trip
                    // therefore checks that undoing the outer "" wrap gives back this inner layer,
                    // not the raw passphrase.
                    string tempPassPhase = DecryptKey = GetEncryptSK(passPhrase, sealFile);
                    if (string.IsNullOrEmpty(DecryptKey))
                    {

                        ShowLog("会话密钥加密后为空");
                        return errorReturnResult;
                    }
                    DecryptKey = GetEncryptSK(DecryptKey, "");
                    ShowLog("然后解密，看解密的结果会话密钥是不是可以匹配");
                    if (GetDecryptSK(DecryptKey) != tempPassPhase)
                    {
                        ShowLog("重新解密的结果会话密钥不能匹配，返回空");
                        return errorEncryptNotCompare;
                    }
                }
                else if (createType == 3)
                {
                    string passPhraseWAI = "";
                    ShowLog("外部版本前的加密方式METAStringWAI String：");
                    // Here the "" wrap is the inner layer and is checked first. Only after that
                    // check is the value wrapped again with sealFile.
                    passPhraseWAI = DecryptKey = GetEncryptSK(passPhrase, "");
                    ShowLog("然后解密，看解密的结果会话密钥是不是可以匹配");
                    if (GetDecryptSK(passPhraseWAI) != passPhrase)
                    {
                        ShowLog("重新解密的结果会话密钥不能匹配，返回空");
                        return errorEncryptNotCompare;
                    }
                    DecryptKey = GetEncryptSK(DecryptKey, sealFile);
                    if (string.IsNullOrEmpty(DecryptKey))
                    {
                        ShowLog("会话密钥加密后为空");
                        return errorReturnResult;
                    }
                }

                String signStringTemp = "";

                UpdateProgressBar("读取签章前的会话密钥成功", 10);

                signStringTemp = string.Format(msgSealSignGetSessionkeySuccess);
                ShowLog(signStringTemp);
                //如果 outFile 存在，则先删除
                if (File.Exists(outFile))
                {
                    ShowLog("要创建的输出文件已存在，删除掉");
                    try
                    {
                        File.Delete(outFile);
                    }
                    catch (System.Exception ex)
                    {
                        ShowLog("删除要创建的tbfile文件出错");
                        ShowLog("返回错误信息：" + ex.Message + "#" + ex.StackTrace);
                        return errorReturnResult;
                    }

                }

                

                // The .txt companion receives exactly the same Base64 content bytes as outFile. It
                // exists only so that the content section can be hashed on its own into
                // SealPicData18, after which it is deleted.
                string tbfileBinaryPath = outFile + ".txt";

                FileStream fileStreamBinary = File.Open(outFile, FileMode.Create, FileAccess.Write);
                FileStream fileStreamBase64 = File.Open(tbfileBinaryPath, FileMode.Create, FileAccess.Write);

                // This check runs after both output files have been created, so an empty sealY
                // returns with both files left on disk, empty.
                if (string.IsNullOrEmpty(sealY))
                {
                    ShowLog("没有图片的Image");
                    fileStreamBinary.Close();
                    fileStreamBase64.Close();
                    return errorSealNoImage;
                }

                // The MD5 of sealY serves as the key for every Encrypt3DES field in the header. A
                // reader therefore needs sealY, which is also stored in SealPicData6, to recover
                // those fields.
                string base64Image = ComFunction.GetMD5(sealY);

                ShowLog("文件创建成功");

                //开始操作 ini 配置文件里面的值

                // 1.0 协议头
                WriteUtf8Text(fileStreamBinary, "[HEADER]\r\n");
                // The header opens with Version, then the encrypted page string (Session), the raw
                // sealX (Image) and the encrypted serial number from GetCertSN (CheckCertContext).
                // After these comes the [CONTENT] marker.
                WriteUtf8Text(fileStreamBinary, "Version=" + TbFileVersion + "\r\n");
                WriteXmlSectionAlt(fileStreamBinary, "Session=", ComFunction.Encrypt3DES(pageString, base64Image));
                WriteXmlSection(fileStreamBinary, "Image=", sealX);
                ShowLog("设置签名校验串：signStringTemp=");
                WriteXmlSectionAlt(fileStreamBinary, "CheckCertContext=", ComFunction.Encrypt3DES(certSerialNumberSign, base64Image));

                signStringTemp = string.Format("");
                ShowLog(signStringTemp);

                WriteUtf8Text(fileStreamBinary, "[CONTENT]\r\n");

                IntPtr hash = IntPtr.Zero;

                ShowLog("HP_CERT_HASH开始 GetHash，开始取HP_CERT_HASH的hash值，获取sessionkey进行签名，得到sessionkey的签名值，用于后面内容解密校验");

                // Each call tries the provider type AcquireFlagsPrimary with a different flag, and
                // && stops at the first one that succeeds. Only when all four fail is
                // FallbackProviderType tried. Success is judged solely by whether the hash context
                // handle is non-zero.
                if (!CryptAcquireContextW(ref hash, null, null, AcquireFlagsPrimary, 0)
                    && !CryptAcquireContextW(ref hash, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne)
                    && !CryptAcquireContextW(ref hash, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo)
                    && !CryptAcquireContextW(ref hash, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree)
                    )
                {
                    CryptAcquireContextW(ref hash, null, null, FallbackProviderType, AcquireFlagsFallbackThree);

                }

                if (hash == IntPtr.Zero)
                {
                    fileStreamBinary.Close();
                    fileStreamBase64.Close();
                    return errorReturnResult;
                }

                ShowLog("HP_CERT_HASH结束 GetHash，开始取HP_CERT_HASH的hash值，获取sessionkey进行签名，得到sessionkey的签名值，用于后面内容解密校验");


                IntPtr signHash = IntPtr.Zero;
                IntPtr signature = IntPtr.Zero;
                // The content key is derived from a hash of the passphrase. The four GUIDs without
                // dashes give 4 × 32 = 128 characters, which fills bytesData exactly, one byte per
                // character. The same passphrase goes to DecryptFile at the end, so the round trip
                // derives the same key.
                CryptCreateHash(hash, HashAlgorithmId, 0, 0, ref signHash);
                byte[] bytesData = new byte[128];

                for (int i = 0; i < passPhrase.Length; i++)
                {
                    bytesData[i] = (byte)passPhrase[i];
                }

                CryptHashData(signHash, bytesData, (uint)bytesData.Length, 0);

                CryptDeriveKey(hash, KeyAlgorithmId, signHash, 0, ref signature);

                // The hash object is needed only to derive the key, so it is destroyed right after
                // CryptDeriveKey. If no key was produced, the context and both streams are
                // released before the error return.
                CryptDestroyHash(signHash);

                if (signature == IntPtr.Zero)
                {
                    CryptReleaseContext(hash, 0);
                    fileStreamBinary.Close();
                    fileStreamBase64.Close();
                    return errorReturnResult;
                }


                int collectedBytesLength = 777;

                // Each read takes 128 × 6 = 768 bytes, but the buffer and the length passed to
                // CryptEncrypt are 777. This leaves room for the final call to grow the last
                // chunk. fileStringBase64 receives the encoded form of each chunk.
                byte[] buffer = new byte[collectedBytesLength];
                byte[] fileStringBase64 = new byte[1200];
                int bytesRead = 0;
                int bytesSoFar = 0;


                long ls_len = new System.IO.FileInfo(sourceFile).Length;

                UpdateProgressBar("已经取出文件，准备与密钥签名", 20);

                FileStream fileStreamBigfile = File.Open(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                int j = 0;

                do
                {
                    // An empty source returns 0 on the first read and breaks out at once. In that
                    // case CryptEncrypt is never called with final set, and the content section
                    // stays empty.
                    bytesRead = fileStreamBigfile.Read(buffer, 0, 128 * 6);

                    if (bytesRead == 0)
                    {
                        break;
                    }

                    bytesSoFar = bytesSoFar + bytesRead;
                    // The final flag is set only for the chunk that brings bytesSoFar to the file
                    // length, so finishing happens exactly once, on the last chunk. bytesRead is
                    // then reused to hold the encoded length that Base64Enc returns.
                    if (bytesSoFar < ls_len)

                    {
                        CryptEncrypt(signature, IntPtr.Zero, false, 0, buffer, ref bytesRead, collectedBytesLength);
                    }
                    else
                    {
                        CryptEncrypt(signature, IntPtr.Zero, true, 0, buffer, ref bytesRead, collectedBytesLength);
                    }


                    bytesRead = ComFunction.Base64Enc(buffer, fileStringBase64, bytesRead);

                    fileStreamBinary.Write(fileStringBase64, 0, bytesRead);
                    fileStreamBase64.Write(fileStringBase64, 0, bytesRead);
                    // Progress runs from 20 to 90, because the decimal built here is 70.0. For a
                    // 1000-byte file after 500 bytes, 500 × 70.0 / 1000 + 20 = 55. The bar is
                    // updated only on chunks 0, 50, 100 and so on.
                    decimal percent = ((((decimal)bytesSoFar * (new decimal(700, 0, 0, false, 1))) / (decimal)ls_len) + (new decimal(20)));
                    
                    if(j%50==0)
                        UpdateProgressBar("源文件开始第" + percent.ToString().Split('.')[0] + "次进度条取出文件，准备与密钥签名", percent);
                    
                    j++;
                }
                while (bytesSoFar < ls_len);

                fileStreamBigfile.Close();
                // The .txt copy is closed here, after the last chunk, so that HashFile can read it
                // further down. outFile stays open for the trailing fields.
                fileStreamBase64.Close();

                if (signature != IntPtr.Zero)
                {
                    CryptDestroyKey(signature);
                }
                if (hash != IntPtr.Zero)
                {
                    CryptReleaseContext(hash, 0);
                }

                WriteUtf8Text(fileStreamBinary, "[CONTENT_END]\r\n");
                UpdateProgressBar("文件生成完毕，准备写入  signStringTemp ", 90);
                signStringTemp = string.Format(msgSealSignTableSigned);

                ShowLog(signStringTemp);

                UpdateProgressBar("文件生成完毕，写入  signStringTemp ", 92);

                ShowLog("开始设置原文值项：signStringTemp="+ sourceFile);

                //4 原文
                string originStringFake = SignFileWithSha1(sourceFile, isCreatePreview);

                WriteXmlSection(fileStreamBinary, "OriginString=", originStringFake);

                string originHashString = ComFunction.HashString(originStringFake);

                WriteXmlSection(fileStreamBinary, "OriginHashAlg=", originHashString);


                //7 印章图片
                //#印章图片.( PNG格式。 当 PageBlock=0 时，印章图片以原图大小的 50% 编码，当 PageBlock=1 时，以原图大小编码)
                //	#印章图片.印章图片 Base64编码
                String encriptString = ComFunction.Encrypt3DES(Image, base64Image);
                WriteXmlSectionAlt(fileStreamBinary, "SealPicData=", encriptString);


                String encriptEncryptedString = ComFunction.Encrypt3DES(encryptTwice, base64Image);
                WriteXmlSectionAlt(fileStreamBinary, "SealPicData2=", encriptEncryptedString);


                String encriptCertContext = ComFunction.Encrypt3DES(cert, base64Image);
                WriteXmlSectionAlt(fileStreamBinary, "SealPicData3=", encriptCertContext);

                //9 会话密钥，用加密证书中的公钥加密

                WriteXmlSection(fileStreamBinary, "SealPicData4=", DecryptKey);

                String DecryptKeyHas = ComFunction.HashString(DecryptKey);
                WriteXmlSection(fileStreamBinary, "SealPicData5=", DecryptKeyHas);


                String encriptStringSign = ComFunction.Encrypt3DES(sealY, base64Image);
                WriteXmlSectionAlt(fileStreamBinary, "SealPicData6=", encriptStringSign);

                String encriptEncryptedStringSign = ComFunction.Encrypt3DES(signStringTemplate, base64Image);
                WriteXmlSectionAlt(fileStreamBinary, "SealPicData7=", encriptEncryptedStringSign);

                //# 单位信息
                String certUnitName = GetCertUnitName();
                String certUnitNameEncrypt = ComFunction.Encrypt3DES(certUnitName, base64Image);
                WriteXmlSectionAlt(fileStreamBinary, "SealPicData11=", certUnitNameEncrypt);

                //获取印章时间
                string time = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                string timeEncrypt = ComFunction.Encrypt3DES(time, base64Image);
                WriteXmlSectionAlt(fileStreamBinary, "SealPicData12=", timeEncrypt);

                //15 机器码
                string currentGuid = GetCurrentMachineKey();
                string currentGuidEncrypt = ComFunction.Encrypt3DES(currentGuid, base64Image);
                WriteXmlSectionAlt(fileStreamBinary, "SealPicData13=", currentGuidEncrypt);


                // SealPicData14 binds the signing time to the machine key by hashing their
                // concatenation, time first.
                currentGuid = time + currentGuid;

                //签章文件时间+机器码
                string signTimeAndMachineKey = ComFunction.HashString(currentGuid);

                WriteXmlSection(fileStreamBinary, "SealPicData14=", signTimeAndMachineKey);



                //17 签名值标准的hash值
                //    签名时间字符串又hash值
                WriteXmlSection(fileStreamBinary, "SealPicData15=", timeStringTemplate);


                string signOrHashString = time + timeStringTemplate;
                signOrHashString = ComFunction.HashString(signOrHashString);

                WriteXmlSection(fileStreamBinary, "SealPicData16=", signOrHashString);

                //18 印章校验信息
                string SealSignXmlContext = passPhraseHash + FileHashChar + sourceFileHash;
                WriteXmlSection(fileStreamBinary, "SealPicData17=", SealSignXmlContext);

                UpdateProgressBar("文件校验用一个hash值", 94);

                //20 文件校验信息
                string signHashString = ComFunction.HashFile(tbfileBinaryPath, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(tbfileBinaryPath);

                WriteXmlSection(fileStreamBinary, "SealPicData18=", signHashString);


                WriteXmlSection(fileStreamBinary, "[CheckValue]\r\n", "");


                // Verify encrypts, with VerifyKey, the content hash, the origin string, sealY, the
                // sign template and the unit name, joined by FileHashChar in that order.
                string snBuilder = signHashString + FileHashChar + originStringFake + FileHashChar + sealY + FileHashChar + signStringTemplate + FileHashChar + certUnitName;
                string verifyString = EncryptStr(VerifyKey, snBuilder);

                WriteXmlSection(fileStreamBinary, "Verify=", verifyString);



                WriteXmlSection(fileStreamBinary, "AppVersion=", checkSignString2);
                WriteXmlSection(fileStreamBinary, "AppBinary=", timeStringValueTemplate);


                string tempString = (time + checkSignString2 + timeStringValueTemplate);
                tempString = ComFunction.HashString(tempString);
                WriteXmlSection(fileStreamBinary, "AppBinaryHash=", tempString);

                WriteUtf8Text(fileStreamBinary, "[HEADER_END]\r\n");

                // outFile must be flushed and closed here, because DecryptFile reopens it below.
                fileStreamBinary.Flush();
                fileStreamBinary.Close();
                ShowLog("文件生成成功");


                UpdateProgressBar("文件生成成功", 95);

                signStringTemp = string.Format(msgSealSignSealFinish);

                ShowLog(signStringTemp);

                string keyReturn = "";


                // For types 2 and 3, the text stored at directoryTemp, when present, must equal
                // encryptTwice. The check runs after outFile is complete, so a mismatch returns an
                // error while outFile stays on disk.
                if (createType == 2 || createType == 3)
                {
                    try
                    {
                        ShowLog("读取预留文件：" + directoryTemp);

                        if (File.Exists(directoryTemp))
                        {
                            ShowLog("预留文件存在");

                            string encryptTwiceTemp = File.ReadAllText(directoryTemp);

                            if (encryptTwice != encryptTwiceTemp)
                            {
                                ShowLog("两个加密路径不相同");
                                ShowLog("从文件中得到的加密证书路径：" + encryptTwiceTemp);
                                ShowLog("从证书中得到的加密证书路径：" + encryptTwice);
                                return errorCervantsNotCompare;
                            }
                        }
                        else
                        { 
                            ShowLog("预留文件不存在");
                        }

                    }
                    catch (System.Exception ex)
                    {
                        ShowLog("");
                        ShowLog("返回错误信息：" + ex.Message + "#" + ex.StackTrace);
                        return errorReturnResult;
                    }
                }


                UpdateProgressBar("文件生成成功", 100);

                ShowLog("----------------准备解密文件并校验--------------");
                string tbFilePassSign = outFile + ".pass";

                // Success requires decrypting the new file with the same passphrase into the .pass
                // file and FileVerify returning the same empty string as keyReturn. The .pass file
                // is deleted on both paths.
                if (DecryptFile(outFile, tbFilePassSign, passPhrase, (string)null))
                {
                    ShowLog("");
                    if (FileVerify(tbFilePassSign, cert, originStringFake, isCreatePreview, null, 0, 1) == keyReturn)
                    {
                        File.Delete(tbFilePassSign);
                        signStringTemp = string.Format(msgSealSignCheckTbFileFinish);
                        ShowLog(signStringTemp);

                        return keyReturn;
                    }
                }

                File.Delete(tbFilePassSign);

                ShowLog("返回错误信息：");

            }
            catch (Exception ex)
            {
                ShowLog("返回错误信息：" + ex.StackTrace + "#" + ex.Message);
            }

            // Reached when DecryptFile fails, when FileVerify returns anything other than the
            // empty string, or when any step throws.
            return errorReturnResult;
           
        }
       
	}
}
