/*
 * Produces an encrypted, signed seal file from a source file and returns "0" on success or a
 * message string on any failure. It validates the inputs and the seal and position files, then
 * checks that the certificate in use matches the one selected earlier. It builds a SIGNFLAG value
 * by chaining GetEncryptSK over a 128-character random secret according to signDatatype; type 0 is
 * handed off wholly to CreateLastTBFileNoEnCryt. The source is then encrypted in chunks with a
 * CryptoAPI key derived from the same secret, encoded by Base64Enc and written between body
 * markers, followed by a trailer of named sections holding hashes, certificate data and
 * identifiers. Finally the written file is decrypted again with the secret and checked by
 * FileVerify before success is reported.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace CaContracts
{
    internal abstract partial class TbFileBuilder : NorvoBex.CABase
    {    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
[Obsolete("即将删除")]
public override string CreateLastTBFileJSZX(string fileWantToSign, string fileName, string qzFilePath, string fileLocation, int signDatatype, short qzType, string remark, string keywordCoordinate, string keywordstr, string keywordstrb, string keywordstrc, string encryptAd, string certinfo)
{
    // Each failure inside the try returns its own message string; an exception is logged by the
    // catch and ends in the generic failure text returned at the end.
    try
    {
        ShowLog("进入制作电子印章签名文件函数，进入CreateLastTBFileJSZX方法");
        ShowLog("CreateLastTBFileJSZX方法已废弃，请按最新标准改用CreateLastTBFile方法");
        ShowLog("迭代1，欲签名文件（原完整路径）为：" + fileWantToSign);
        string certencpt;
        string certinfotemp = "";
        if (string.IsNullOrEmpty(fileWantToSign) || string.IsNullOrEmpty(fileName))
        {
            return "欲签名文件或签名文件路径不能为空！";
        }
        ShowLog("迭代2");
        // qzType accepts only 0 and 1; any other value is rejected before any file is read.
        if (qzType < 0 || qzType > 1)
        {
            return "sealdev:参数qzType仅支持类型：0（只有文字的电子印章）;1（只有印章的电子印章）";
        }
        if (!File.Exists(qzFilePath))
        {
            ShowLog("印章文件不存在！");
            return "印章文件无效！";
        }
        if (!File.Exists(fileLocation))
        {
            ShowLog("位置坐标文件不存在！");
            return "位置坐标文件无效！";
        }
        // Strips the four wrapper tags from the seal file text; the remaining text is validated
        // here and later written unchanged as the FILEHASH section.
        string keywordsA = File.ReadAllText(qzFilePath).Replace("<JianZhangXinXi>", "").Replace("</JianZhangXinXi>", "").Replace("<印章证书信息>", "").Replace("</印章证书信息>", "");
        // For signDatatype values other than 0 and 1, the stripped seal text must pass
        // IsCertificateUsable; types 0 and 1 skip this check.
        if (signDatatype != 0 && signDatatype != 1 && !IsCertificateUsable(keywordsA))
        {
            return "sealdev:参数signDatatype为4时，electronicFile节点的PictureProperty节点的GetRawData节点的PictureDataSign节点值不能为空！";
        }
        // The position file text gets the same tag stripping and check but is used only for this
        // validation; type 5 later passes the file path, not this text.
        string keywordsB = File.ReadAllText(fileLocation).Replace("<JianZhangXinXi>", "").Replace("</JianZhangXinXi>", "").Replace("<印章证书信息>", "").Replace("</印章证书信息>", "");
        if (signDatatype != 0 && signDatatype != 1 && !IsCertificateUsable(keywordsB))
        {
            return "sealdev:参数signDatatype为4时，weizhiFile节点的PictureProperty节点的GetRawData节点的PictureDataSign节点值不能为空！";
        }
        ShowLog("迭代3");
        // Four GUIDs without dashes give 4 × 32 = 128 hex characters. This secret seeds the
        // symmetric key, the SIGNFLAG chain and the final decryption check.
        string rand = Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "");
        ShowLog("迭代4");
        // hash_sK and hash_file are joined later into ENCRYPTPARA1.
        string hash_sK = NorvoBex.ComFunction.HashStringNew(rand);
        ShowLog("迭代5");
        // The stream is opened only to take the SHA1 of the source and is closed right after; the
        // source is reopened later for encryption.
        FileStream stream = new FileStream(fileWantToSign, FileMode.Open, FileAccess.Read);
        string hash_file = NorvoBex.ComFunction.Hash(stream, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
        stream.Close();
        NorvoBex.CABase.UpdateProgressBar("获取文件HASH值完成！", 5);
        ShowLog("迭代7");
        string returnValue = "";
        signDatatype = (short)signDatatype;
        ShowLog("迭代7.1，signDatatype = " + signDatatype.ToString());
        // The binding cache file in the start folder is deleted up front, so any file found there
        // after signing was created after this point. If the deletion throws, the call stops.
        string hkfilepath = Application.StartupPath + @"\certbindfp.hk";
        try
        {
            if (File.Exists(hkfilepath))
            {
                File.Delete(hkfilepath);
            }
        }
        catch (Exception)
        {
            ShowLog("删除旧的证书绑定缓存文件异常！将重新进行证书绑定");
            return "删除旧的证书绑定缓存文件异常！";
        }
        // certencpt and certinfotemp are both handled as certificate data: their subjects are
        // compared below and both are written to the trailer as FILESOURCEFLAG and FILESIGNLIST.
        // bindhkfp, derived from certencpt, is the key the binding types pass to GetEncryptSK.
        certencpt = GetCertEncrypt();
        string bindhkfp = GeneralEncryTBRCer(certencpt);
        certinfotemp = GetCertConext();
        ShowLog("取得的证书对象为：" + certinfotemp);
        string currentSN = GetCertContent(certinfotemp, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);
        string certSN = GetCertSN();
        // Serial numbers are compared with spaces removed and upper-cased, so "0a 1b" and "0A1B"
        // match. The whole check is skipped when IsNeedCheckGetCertSN returns false.
        if (IsNeedCheckGetCertSN() && currentSN.Replace(" ", "").ToUpper() != certSN.Replace(" ", "").ToUpper())
        {
            ShowLog("当前获取到的SN【" + currentSN + "】与选择时选择的SN【" + certSN + "】不匹配");
            return "当前获取到的SN与选择时选择的SN不匹配,请按流程重新操作！";
        }
        // For every type except -1, both subjects must be non-empty and equal as exact strings.
        if (signDatatype != -1)
        {
            string subject1 = GetCertContent(certencpt, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
            string subject2 = GetCertContent(certinfotemp, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
            if (string.IsNullOrEmpty(subject1))
            {
                ShowLog("选择证书对象为空！");
                return "选择证书对象无效！";
            }
            if (string.IsNullOrEmpty(subject2))
            {
                ShowLog("签名证书对象为空！");
                return "签名证书对象无效！";
            }
            if (subject1 != subject2)
            {
                ShowLog("选择证书对象【" + subject1 + "】与想签名时使用对象【" + subject2 + "】不匹配");
                return "选择证书对象与想签名时使用对象不匹配！";
            }
        }
        // This chain builds returnValue, later written as SIGNFLAG. Binding steps are verified by
        // decrypting with GetDecryptSK and comparing with their input. Values not handled here,
        // such as 4, pass through with returnValue empty.
        if (signDatatype == -1)
        {
            ShowLog("签名数据类型为-1");
            // Type -1 wraps the secret with the seal file path only, with no certificate binding.
            returnValue = GetEncryptSK(rand, qzFilePath);
            if (string.IsNullOrEmpty(returnValue))
            {
                ShowLog("changhuahou：为空");
                return "获取传后值失败！";
            }

        }
        else
        {
            if (signDatatype == 0)
            {

                // Type 0 returns CreateLastTBFileNoEnCryt's result directly, so none of the
                // encryption, trailer or verification steps below run for it.
                return CreateLastTBFileNoEnCryt(fileWantToSign, fileName, qzFilePath, qzType, remark, keywordCoordinate, keywordstr, keywordstrb, keywordstrc, certinfo, encryptAd);
            }
            else if (signDatatype == 1)
            {
                ShowLog("绑定证书：" + certencpt);

                if (string.IsNullOrEmpty(bindhkfp))
                {
                    ShowLog("获取证书指纹信息失败！");
                    return "获取证书指纹信息失败！";
                }
                // Type 1 wraps the secret with the certificate fingerprint only and requires the
                // round trip to give back rand.
                returnValue = GetEncryptSK(rand, bindhkfp);
                ShowLog("对证书加密完成！");
                if (GetDecryptSK(returnValue) != rand)
                {
                    ShowLog("解密后的证书当初加密信息查出错！");
                    return "解密后的证书当初加密信息查出错！";
                }
            }
            else if (signDatatype == 2)
            {
                ShowLog("签名数据类型为2");
                // Type 2 wraps with the seal file first and keeps that intermediate in keywordsDD,
                // then wraps it with the fingerprint. The round trip is compared with the
                // intermediate, not with rand.
                string keywordsDD = returnValue = GetEncryptSK(rand, qzFilePath);
                ShowLog("绑定证书：" + certencpt);
                if (string.IsNullOrEmpty(returnValue))
                {
                    ShowLog("changhuahou：为空");
                    return "获取传后值失败！";
                }
                if (string.IsNullOrEmpty(bindhkfp))
                {
                    ShowLog("获取证书指纹信息失败！");
                    return "获取证书指纹信息失败！";
                }
                returnValue = GetEncryptSK(returnValue, bindhkfp);
                ShowLog("对证书加密完成！");
                if (GetDecryptSK(returnValue) != keywordsDD)
                {
                    ShowLog("解密后的证书当初加密信息查出错！");
                    return "解密后的证书当初加密信息查出错！";
                }
            }
            else if (signDatatype == 3)
            {
                string keywordNewB = "";
                ShowLog("=====进行扩展选择的数据类型,为防替换签名===");
                ShowLog("绑定证书：" + certencpt);
                if (string.IsNullOrEmpty(bindhkfp))
                {
                    ShowLog("获取证书指纹信息失败！");
                    return "获取证书指纹信息失败！";
                }
                // Type 3 reverses type 2's order: fingerprint first, with the round trip checked
                // against rand, then the seal file path.
                keywordNewB = returnValue = GetEncryptSK(rand, bindhkfp);
                ShowLog("对证书加密完成！");
                if (GetDecryptSK(keywordNewB) != rand)
                {
                    ShowLog("解密后的证书当初加密信息查出错！");
                    return "解密后的证书当初加密信息查出错！";
                }
                returnValue = GetEncryptSK(returnValue, qzFilePath);
                if (string.IsNullOrEmpty(returnValue))
                {
                    ShowLog("changhuahou：为空");
                    return "获取传后值失败！";
                }
            }
            else if (signDatatype == 5)
            {
                ShowLog("进入不绑定证书数据类型(5)");
                // Type 5 binds no certificate. The secret is wrapped with the seal file path, then
                // with the position file path, and each result must be non-empty.
                returnValue = GetEncryptSK(rand, qzFilePath);
                if (string.IsNullOrEmpty(returnValue))
                {
                    ShowLog("changhuahou：为空");
                    return "获取传后值失败！";
                }
                ShowLog("开始打包weizhiFile数据");
                returnValue = GetEncryptSK(returnValue, fileLocation);
                if (string.IsNullOrEmpty(returnValue))
                {
                    ShowLog("changhuahou3：为空");
                    return "获取传后值失败！";
                }
            }
        }
        NorvoBex.CABase.UpdateProgressBar("前期处理完毕！", 10);
        string downinfo = string.Format("进入生成签名文件函数", new object[0]);
        ShowLog(downinfo);
        // An existing target is deleted first; if it is held open, the call stops with a message
        // asking to close it.
        if (File.Exists(fileName))
        {
            ShowLog("目标签名文件路径存在，删除该文件。");
            try
            {
                File.Delete(fileName);
            }
            catch (Exception ex)
            {
                ShowLog("删除签名文件失败。请关闭该文件，重新签名。");
                ShowLog("异常的原因信息：" + ex.Message + "；堆栈：" + ex.StackTrace);
                return "删除签名文件失败。请关闭该文件，重新签名。";
            }
        }
        // The _tmp companion receives exactly the same encoded body as the main file, so the body
        // alone can be hashed into FileSign later.
        string fileTmpName = fileName + "_tmp";
        FileStream signFS = File.Open(fileName, System.IO.FileMode.Create, FileAccess.Write);
        FileStream tempSignFS = File.Open(fileTmpName, System.IO.FileMode.Create, FileAccess.Write);
        ShowLog("文件对象已创建");
        // Header order: two marker strings, version sections from remark and keywordCoordinate,
        // the selected serial number, then the body start marker.
        WriteUtf8Text(signFS, "EPDATAFLAG_TF01");
        WriteUtf8Text(signFS, "EPDATASTARTFLAG");
        WriteXmlSection(signFS, "SIGNVersion", remark);
        WriteXmlSection(signFS, "EPFVersion", keywordCoordinate);
        ShowLog("已写入签名版本信息");
        WriteXmlSection(signFS, "SealSN", certSN);
        downinfo = string.Format("已保存证书SN", new object[0]);
        ShowLog(downinfo);
        WriteUtf8Text(signFS, "REAL_DATA_BEGIN");
        nint hProv = (nint)0;
        ShowLog("调用函数EZAPP_SOF_Initialize，加载当前证书！");
        // Short-circuit && stops at the first successful CryptAcquireContextW. AcquireFlagsPrimary
        // is tried as the provider type with flags 0, then with the three fallback flag values.
        // Only if all four fail is FallbackProviderType tried with the third fallback flags.
        if (!CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, (uint)0) && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne) && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo) && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
        {
            if (!CryptAcquireContextW(ref hProv, null, null, FallbackProviderType, AcquireFlagsFallbackThree))
            {
                signFS.Close();
                tempSignFS.Close();
                ShowLog("初始化软证书签名失败！");
                return "生成签名文件失败！";
            }
        }
        ShowLog("初始化软证书签名完成！");
        nint hHash = (nint)0;
        nint hKey = (nint)0;
        // The 128 secret characters are copied one per byte into passwordB, filling it exactly,
        // then hashed with HashAlgorithmId. CryptDeriveKey then makes a KeyAlgorithmId key from
        // that hash. Each step runs only if the previous one succeeded.
        bool keyReady = CryptCreateHash(hProv, HashAlgorithmId, (uint)0, (uint)0, ref hHash);
        byte[] passwordB = new byte[128];
        for (int i = 0; i < rand.Length; i++)
        {
            passwordB[i] = (byte)rand[i];
        }
        keyReady = keyReady && CryptHashData(hHash, passwordB, (uint)passwordB.Length, 0) && CryptDeriveKey(hProv, KeyAlgorithmId, hHash, 0, ref hKey);
        // The hash object is destroyed whether or not derivation succeeded. On failure, the
        // context and both output streams are closed before returning.
        CryptDestroyHash(hHash);
        if (!keyReady)
        {
            CryptReleaseContext(hProv, (uint)0);
            signFS.Close();
            tempSignFS.Close();
            ShowLog("生成签名密钥失败！");
            return "生成签名文件失败！";
        }
        // Chunks of 768 bytes are read into a 777-byte buffer, and 777 is passed to CryptEncrypt
        // as the buffer size. This leaves it room beyond the plaintext for output growth on the
        // final block.
        int timeSize = 777;
        byte[] fromBuffer = new byte[timeSize];
        byte[] toBuffer = new byte[1200];
        int bytesRead = 0;
        int bytesReadTotal = 0;
        long hkFileLength = new FileInfo(fileWantToSign).Length;
        NorvoBex.CABase.UpdateProgressBar("【签名】开始进入签名流程", 20);
        FileStream infoFileStream = File.Open(fileWantToSign, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read);
        int i_5 = 0;
        do
        {
            bytesRead = infoFileStream.Read(fromBuffer, 0, 768);
            if (bytesRead == 0)
            {
                break;
            }
            bytesReadTotal += bytesRead;
            bool encrypted;
            // Final is true only on the chunk that brings the running total to the file length, so
            // the cipher is finalized once. For example, a 2000-byte file reads 768, 768 and 464
            // bytes, and only the third chunk is final. An empty file breaks at once and writes no
            // body.
            if (bytesReadTotal < hkFileLength)
            {
                encrypted = CryptEncrypt(hKey, (nint)0, false, 0, fromBuffer, ref bytesRead, timeSize);
            }
            else
            {
                encrypted = CryptEncrypt(hKey, (nint)0, true, 0, fromBuffer, ref bytesRead, timeSize);
            }
            // On failure, the source stream, both outputs, the key and the context are all
            // released before returning.
            if (!encrypted)
            {
                infoFileStream.Close();
                tempSignFS.Close();
                signFS.Close();
                CryptDestroyKey(hKey);
                CryptReleaseContext(hProv, (uint)0);
                ShowLog("签名数据加密失败！");
                return "生成签名文件失败！";
            }
            // bytesRead is reused for the encoded length returned by Base64Enc, and that many
            // bytes of toBuffer go to both outputs.
            bytesRead = NorvoBex.ComFunction.Base64Enc(fromBuffer, toBuffer, bytesRead);
            signFS.Write(toBuffer, 0, bytesRead);
            tempSignFS.Write(toBuffer, 0, bytesRead);
            // new decimal(700,0,0,false,1) is 70.0, so progress runs from 20 to 90 across the
            // file. At 1000 of 2000 bytes: 1000 × 70.0 / 2000 + 20 = 55. The bar updates on the
            // first chunk and every 50th after, and the label drops the fractional part.
            decimal progress = (decimal)bytesReadTotal * new decimal(700, 0, 0, false, 1) / (decimal)hkFileLength + new decimal(20);
            if (i_5 % 50 == 0)
            {
                NorvoBex.CABase.UpdateProgressBar("【签名】签名完成[" + progress.ToString().Split('.')[0] + "%]", progress);
            }
            i_5++;
        } while (bytesReadTotal < hkFileLength);
        // tempSignFS is closed here so its content is complete before HashFile reads it; signFS
        // stays open for the trailer.
        infoFileStream.Close();
        tempSignFS.Close();
        if (hKey != (nint)0)
        {
            CryptDestroyKey(hKey);
        }
        if (hProv != (nint)0)
        {
            CryptReleaseContext(hProv, (uint)0);
        }
        WriteUtf8Text(signFS, "REAL_DATA_END");
        NorvoBex.CABase.UpdateProgressBar("【签名】数据已本地签名完成，现填充其他信息", 90);
        downinfo = string.Format("已保存签名信息", new object[0]);
        ShowLog(downinfo);
        NorvoBex.CABase.UpdateProgressBar("【签名】已校验、验签通过签名信息", 92);
        ShowLog("非标准分割线--------------" + fileWantToSign);
        // The trailer starts with FileSourceInfo from SignFileWithSha1 and its HashString, then
        // the stripped seal text, both certificate strings, and SIGNFLAG with its hash.
        string fileSourceInfo = SignFileWithSha1(fileWantToSign, qzType);
        WriteXmlSection(signFS, "FileSourceInfo", fileSourceInfo);
        string fileSourceHashValue = NorvoBex.ComFunction.HashString(fileSourceInfo);
        WriteXmlSection(signFS, "FileSourceHashValue", fileSourceHashValue);
        WriteXmlSection(signFS, "FILEHASH", keywordsA);
        WriteXmlSection(signFS, "FILESOURCEFLAG", certencpt);
        WriteXmlSection(signFS, "FILESIGNLIST", certinfotemp);
        WriteXmlSection(signFS, "SIGNFLAG", returnValue);
        string hkearuu = NorvoBex.ComFunction.HashString(returnValue);
        WriteXmlSection(signFS, "SIGNFLAGI", hkearuu);
        WriteXmlSection(signFS, "SIGNFILECLIENTID", keywordstr);
        WriteXmlSection(signFS, "SIGNFILEFILEID", keywordstrb);
        string unitname = GetCertUnitName();
        WriteXmlSection(signFS, "SIGNFILEFILEUNITNAME", unitname);
        // signtime is a 14-digit local timestamp. It is stored once and prefixed to the inputs of
        // SIGNFLAGII, SIGNFLAGIII and SIGNFLAGIV, so those hashes depend on the exact stored
        // value.
        string signtime = System.DateTime.Now.ToString("yyyyMMddHHmmss");
        WriteXmlSection(signFS, "SIGNFILEFILEDATE", signtime);
        downinfo = GetCurrentMachineKey();
        WriteXmlSection(signFS, "SIGNEPVERSION", downinfo);
        downinfo = signtime + downinfo;
        downinfo = NorvoBex.ComFunction.HashString(downinfo);
        WriteXmlSection(signFS, "SIGNFLAGII", downinfo);
        WriteXmlSection(signFS, "SIGNFILERANDOM", keywordstrc);
        downinfo = signtime + keywordstrc;
        downinfo = NorvoBex.ComFunction.HashString(downinfo);
        WriteXmlSection(signFS, "SIGNFLAGIII", downinfo);
        // ENCRYPTPARA1 joins the hash of the secret and the SHA1 of the source with the fixed
        // separator string that signinfo also uses.
        string SignInfoAll = hash_sK + "w2s5kikch7ypi4uexlp3p9zkchi3zjmymy9yzi4st4" + hash_file;
        WriteXmlSection(signFS, "ENCRYPTPARA1", SignInfoAll);
        NorvoBex.CABase.UpdateProgressBar("【签名】本地签名完成", 94);
        // FileSign is the SHA1 of the encoded body alone, read from the temporary copy, which is
        // deleted right after.
        string str_sk = NorvoBex.ComFunction.HashFile(fileTmpName, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
        File.Delete(fileTmpName);
        WriteXmlSection(signFS, "FileSign", str_sk);
        WriteXmlSection(signFS, "CONTENTVERSION", "电子印章控件1.0");
        // signinfo joins FileSign, FileSourceInfo, the two identifiers and the unit name with the
        // separator and ends with SIGNINFO_END. It is stored encrypted by EncryptStr as
        // ENCRYPTPARA2.
        string signinfo = str_sk + "w2s5kikch7ypi4uexlp3p9zkchi3zjmymy9yzi4st4" + fileSourceInfo + "w2s5kikch7ypi4uexlp3p9zkchi3zjmymy9yzi4st4" + keywordstr + "w2s5kikch7ypi4uexlp3p9zkchi3zjmymy9yzi4st4" + keywordstrb + "w2s5kikch7ypi4uexlp3p9zkchi3zjmymy9yzi4st4" + unitname + "SIGNINFO_END";
        string certinfo2 = EncryptStr("ENCRYPT_KEY_PLACEHOLDER", signinfo);
        WriteXmlSection(signFS, "ENCRYPTPARA2", certinfo2);
        WriteXmlSection(signFS, "FILENEW_KEYWORDSTRa", certinfo);
        WriteXmlSection(signFS, "FILENEW_KEYWORDSTRB", encryptAd);
        downinfo = signtime + certinfo + encryptAd;
        downinfo = NorvoBex.ComFunction.HashString(downinfo);
        WriteXmlSection(signFS, "SIGNFLAGIV", downinfo);
        WriteUtf8Text(signFS, "SIGNENDSTART");
        // Flushed and closed here so DecryptFile can read the finished file back by path.
        signFS.Flush();
        signFS.Close();
        ShowLog("关闭签名文件");
        NorvoBex.CABase.UpdateProgressBar("【签名】签名文件关闭", 95);
        downinfo = string.Format("结束生成签名文件函数", new object[0]);
        ShowLog(downinfo);
        // Types 2 and 3 compare the cache file, if it now exists, with certencpt as an exact
        // string. A mismatch or read error fails the call even though the signed file is already
        // written; a missing cache file is only logged.
        if (signDatatype == 2 || signDatatype == 3)
        {
            try
            {
                ShowLog("检测到按指定证书签名标记，进入证书绑定信息检查！绑定文件路径：" + hkfilepath);
                if (File.Exists(hkfilepath))
                {
                    ShowLog("移除证书绑定缓存文件成功失败");
                    string hkDSp = File.ReadAllText(hkfilepath);
                    if (certencpt != hkDSp)
                    {
                        ShowLog("缓存中的证书指纹信息与加密绑定的不同！");
                        ShowLog("缓存中的证书指纹信息：" + hkDSp);
                        ShowLog("加密绑定的证书指纹信息：" + certencpt);
                        return "指定时的证书与绑定想签名的不一致！请重启签名程序进行重试！";
                    }
                }
                else
                {
                    ShowLog("缓存证书绑定文件不存在！");
                }
            }
            catch (Exception ex2)
            {
                ShowLog("证书绑定检测异常");
                ShowLog("异常信息：" + ex2.Message + "；堆栈：" + ex2.StackTrace);
                return "证书绑定检测异常！";
            }
        }
        NorvoBex.CABase.UpdateProgressBar("验签通过，签名制作完毕！", 100);
        ShowLog("myenFlag=true;===隐藏前保存数据库信息===");
        string outFileName = fileName + "_tmp2";
        // In this self-check, fileName is decrypted with rand into _tmp2 and passed to FileVerify
        // with the in-use certificate and FileSourceInfo. Only a "0" result deletes the decrypted
        // copy and returns "0".
        if (DecryptFile(fileName, outFileName, rand, (string)null))
        {
            ShowLog("#######文件.{0}.解密成功########");
            if (FileVerify(outFileName, certinfotemp, fileSourceInfo, qzType, null, 0, 1) == "0")
            {
                File.Delete(outFileName);
                downinfo = string.Format("解密后的文本校验通过", new object[0]);
                ShowLog(downinfo);
                return "0";
            }
        }
        // A failed decryption or verification deletes the decrypted copy and falls through to the
        // generic failure message; the signed file stays in place.
        File.Delete(outFileName);
        ShowLog("异常的原因信息：");
    }
    catch (Exception ex3)
    {
        // Exceptions from any step, including file I/O and the CryptoAPI calls, end here and lead
        // to the generic failure text below.
        ShowLog("生成电子签章文件的过程中发生异常" + ex3.StackTrace + "；堆栈：" + ex3.Message);
    }
    return "生成签名文件失败！";
}
    }
}
