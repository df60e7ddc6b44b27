/*
 * Adapts a COM key-device plugin to the CommonCA contract so the rest of the program can read
 * certificates, sign, verify, encrypt and decrypt through one interface, and also emits browser
 * script and object markup that drive the same plugin through ActiveX. On the desktop side, CAInit
 * creates the COM instance held in LongmaiPlugin. CertInit then enumerates the device into szDevID
 * and caches the signing certificate in certInfo, and the getters, signing and crypto methods call
 * the plugin late-bound through InvokeMember using that shared state. Calls before CAInit or after
 * CAClose reach a null plugin, which the try blocks log and turn into an empty string or 0.
 * Signing and decryption go through IsLogin, which prompts for the PIN with a modal form when the
 * device reports it is not yet verified, and long plaintext is split into 200-character chunks
 * joined with '★', the separator decryption splits on.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Reflection;

using NorvoBex.HLJHRBCA;
using System.Collections.Generic;
using System.IO;

namespace NorvoBex.HLJHRBCA
{
    /// <summary>
    /// 黑龙江省人民政府证书中心主要用于电子政务项目
    /// </summary>
    internal class HLJHRBCAImp : CommonCA
    {
        /// <summary>
        /// 返回控件的ProgId
        /// </summary>
        private string[] ProgIDS = new string[] { "XSPDFCOMSDKEP.ActiveXCtrl.1", "LongmaiPlugin.LMPlugin" };
        /// <summary>
        /// Device identifier returned by LM_EnumDev and the signing certificate read for it.
        /// CertInit fills both and later plugin calls reuse them, and checkCertInfo can refill
        /// certInfo lazily when it is empty.
        /// </summary>
        private string szDevID = "", certInfo = "";
        /// <summary>
        /// Late-bound COM instance that CAInit creates and CAClose clears. The certificate,
        /// signing, verification and crypto methods reach the device through it.
        /// </summary>
        private object LongmaiPlugin = null;

        public override int CAType()
        {
            // Fixed type code for this implementation; it does not depend on any state.
            return 232;
        }
        /// <summary>
        /// 返回控件的ProgId
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the field array itself, so a caller that writes into it changes what later
            // calls return.
            return ProgIDS;
        }

        /// <summary>
        /// 控件初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The COM class is resolved by CLSID rather than by the ProgIDs listed above, and
                // every call on it goes through reflection, so no interop types are needed.
                Type longmaiPluginType = Type.GetTypeFromCLSID(new Guid("AA591034-80A8-4E23-BB87-E1ADAD95C61C"));
                LongmaiPlugin = Activator.CreateInstance(longmaiPluginType);
                // 1 means success and 0 failure, the same convention CertInit and CheckUserPin
                // follow.
                return 1;
            }
            catch (Exception ex)
            {
                // A missing or unregistered COM class surfaces here as an exception from
                // CreateInstance; LongmaiPlugin stays null and later calls fail into their own
                // catch blocks.
                WriteLog(LogLevel.Error, "HLJHRBCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 关闭控件
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference; later calls that reach the plugin throw and are caught,
            // returning empty or 0 until CAInit runs again.
            LongmaiPlugin = null;
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // LM_EnumDev takes no arguments, and its result becomes the device id that later
                // calls pass as their first argument. Calling this before CAInit leaves
                // LongmaiPlugin null, and the catch returns 0.
                szDevID = LongmaiPlugin.GetType().InvokeMember("LM_EnumDev", BindingFlags.InvokeMethod, null, LongmaiPlugin, null).ToString();
                // An empty device id means no device was found, so initialisation fails before any
                // certificate is read.
                if (string.IsNullOrEmpty(szDevID))
                {
                    return 0;
                }
                // The second argument 1 selects the signing certificate; GetCertEncrypt reads the
                // same device with 0 for the encryption certificate.
                certInfo = LongmaiPlugin.GetType().InvokeMember("LM_ReadCert", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, 1 }).ToString();
                // Success is reported even if the certificate read back is empty; checkCertInfo
                // repeats the read on demand in that case.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJHRBCA证书初始化异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 判断证书是否存在
        /// </summary>
        /// <param name="certInfo"></param>
        /// <returns></returns>
        private bool checkCertInfo(string certInfo)
        {
            // The parameter hides the field of the same name. Callers pass the field, so an empty
            // cached certificate triggers one fresh read from the device.
            if (string.IsNullOrEmpty(certInfo))
            {
                certInfo = LongmaiPlugin.GetType().InvokeMember("LM_ReadCert", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, 1 }).ToString();
                // Writes the fresh read back to the field so later getters reuse it. An empty read
                // leaves the field empty, and the next call tries again.
                this.certInfo = certInfo;
                if (!string.IsNullOrEmpty(certInfo))
                {
                    return true;
                }
                return false;
            }
            // A non-empty cached value counts as present without the device being queried.
            return true;
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                if (checkCertInfo(certInfo))
                {
                    // LM_GetCertInfo takes the cached certificate string and an E_CERT_ATTR value
                    // that selects the field, here the serial number. The sibling getters differ
                    // only in the attribute they pass.
                    return LongmaiPlugin.GetType().InvokeMember("LM_GetCertInfo", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { certInfo, (int)E_CERT_ATTR.SGD_CERT_SERIAL }).ToString();
                }
                else
                {
                    // An empty string signals a missing certificate, and exceptions produce the
                    // same value, so callers cannot tell the two apart.
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJHRBCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书使用者名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (checkCertInfo(certInfo))
                {
                    // Requests the subject common name, which this method returns as the unit
                    // name.
                    return LongmaiPlugin.GetType().InvokeMember("LM_GetCertInfo", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { certInfo, (int)E_CERT_ATTR.SGD_CERT_SUBJECT_CN }).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJHRBCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (checkCertInfo(certInfo))
                {
                    // Requests the validity attribute; the string comes back in whatever format
                    // the plugin produces.
                    return LongmaiPlugin.GetType().InvokeMember("LM_GetCertInfo", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { certInfo, (int)E_CERT_ATTR.SGD_CERT_VALID_TIME }).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJHRBCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书发行者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (checkCertInfo(certInfo))
                {
                    // The attribute is fixed to the issuer common name, so the result is the same
                    // for any WhichDN value.
                    return LongmaiPlugin.GetType().InvokeMember("LM_GetCertInfo", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { certInfo, (int)E_CERT_ATTR.SGD_CERT_ISSUER_CN }).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJHRBCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (checkCertInfo(certInfo))
                {
                    // Returns the cached signing certificate string as LM_ReadCert produced it
                    // with index 1.
                    return certInfo;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJHRBCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // IsLogin may open a modal PIN form, so this call can block on user input; a
                // rejected PIN yields an empty signature.
                if (IsLogin())
                {
                    // The plugin signs with the key on the device named by szDevID. nDigest is not
                    // passed, so the digest choice rests with the plugin.
                    return LongmaiPlugin.GetType().InvokeMember("LM_Sign", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, strData }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                // The log entry includes the original text that was being signed.
                WriteLog(LogLevel.Error, "HLJHRBCA签名异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 检查Pin是否登录
        /// </summary>
        /// <returns></returns>
        private bool IsLogin()
        {
            // The plugin's answer goes through Convert.ToBoolean, so a nonzero number or true
            // counts as already verified and skips the prompt.
            bool isLogin = Convert.ToBoolean(LongmaiPlugin.GetType().InvokeMember("LM_IsVerifyPIN", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID }));
            if (isLogin)
            {
                return true;
            }
            else
            {
                frmPassWord frm = new frmPassWord();
                // ShowDialog blocks until the form closes, and passText is then read however the
                // form was closed.
                frm.ShowDialog();
                string PIN = frm.passText;
                // A return of "0" from LM_VerifyUserPin means the PIN matched, the same test
                // CheckUserPin uses.
                if (LongmaiPlugin.GetType().InvokeMember("LM_VerifyUserPin", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, PIN }).ToString() == "0")
                {
                    return true;
                }
                else
                {
                    // This method has no try of its own, so exceptions from the plugin calls
                    // propagate to the catch block of SignData or GetDecryptSK.
                    System.Windows.Forms.MessageBox.Show("您当前密码输入错误！！");
                    return false;
                }
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Verification uses the certificate passed in strCer, not the one cached from the
            // device, so it needs CAInit but not CertInit. The address, port and server flags take
            // no part here.
            try
            {
                // LM_VerifySignEx returning "0" means the signature is valid, and this method maps
                // that to "1". Callers compare against the strings "1" and "0", not booleans.
                if (LongmaiPlugin.GetType().InvokeMember("LM_VerifySignEx", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { strCer, strOrgData, StrDs }).ToString() == "0")
                {
                    return "1";
                }
                // Any other return value reports the signature as invalid.
                return "0";
            }
            catch (Exception ex)
            {
                // The log records the original text, certificate and signature value so a failing
                // case can be reproduced.
                WriteLog(LogLevel.Error, "HLJHRBCA验签异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 数据验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Server-side verification always answers "0", the same string DataVerify returns for
            // an invalid signature.
            return "0";
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Index 0 reads the encryption certificate. Unlike the signing certificate, it is
                // not cached and is read from the device on each call.
                return LongmaiPlugin.GetType().InvokeMember("LM_ReadCert", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJHRBCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Chunking happens outside any try, so a null strData throws to the caller instead of
            // returning an empty string.
            List<string> listData = new List<string>();
            if (strData.Length > 200)
            {
                string chunk = "";
                int i = 0;
                // Full 200-character chunks are cut first. For example, 450 characters give 450 /
                // 200 = 2 chunks, [0,200) and [200,400), leaving i at 2.
                for (i = 0; i < strData.Length / 200; i++)
                {
                    chunk = strData.Substring(i * 200, 200);
                    listData.Add(chunk);
                }
                // The remainder check then adds [400,450) as a third chunk of 50 characters. For
                // exactly 400 characters, i * 200 equals the length and no extra chunk is added.
                if (i * 200 < strData.Length)
                {
                    chunk = strData.Substring((i) * 200, strData.Length - i * 200);
                    listData.Add(chunk);
                }
            }
            else
            {
                // Input of 200 characters or fewer, including an empty string, becomes a single
                // chunk.
                listData.Add(strData);
            }
            string strEnc = "";
            // A path to an existing file selects software-certificate encryption. Anything else,
            // including a path to a missing file, falls back to the device's own encryption
            // certificate.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tHLJHRBCA使用软证书加密");
                string certBase64 = File.ReadAllText(strCertPath);
                // Removing the PEM markers and line breaks leaves only the base64 body, which is
                // what gets passed to LM_EncryptByPubKeyEx.
                certBase64 = certBase64.Replace("-----BEGIN CERTIFICATE-----", "");
                certBase64 = certBase64.Replace("-----END CERTIFICATE-----", "");
                certBase64 = certBase64.Replace("\r", "");
                certBase64 = certBase64.Replace("\n", "");
                try
                {
                    foreach (string item in listData)
                    {
                        // Each chunk's ciphertext is followed by '★'. GetDecryptSK splits on the
                        // same character, so the chunk order carries through to the plaintext.
                        strEnc = strEnc + LongmaiPlugin.GetType().InvokeMember("LM_EncryptByPubKeyEx", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { item, certBase64 }).ToString() + "★";
                    }
                    // TrimEnd drops the trailing separator so the result ends with the last
                    // ciphertext.
                    return strEnc.TrimEnd(new char[] { '★' });
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HLJHRBCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
                finally
                {
                    // Runs after either the return or the catch on this branch and deletes enc.cer
                    // from the application start-up folder.
                    File.Delete(Application.StartupPath + "\\enc.cer");
                }
            }
            else
            {
                ShowLog("\tHLJHRBCA使用CA锁加密");
                try
                {
                    foreach (string item in listData)
                    {
                        // The device path encrypts under the device named by szDevID, so CertInit
                        // must have set it first. The trailing 0 matches the flag that
                        // LM_DecryptByPrvKey receives.
                        strEnc = strEnc + LongmaiPlugin.GetType().InvokeMember("LM_EncryptByPubKey", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, item, 0 }).ToString() + "★";
                    }
                    return strEnc.TrimEnd(new char[] { '★' });
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HLJHRBCA读Key加密异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }
        /// <summary>
        /// 证书解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            string szPlain = "";
            string outBuf = "";//解密出来的数据
            try
            {
                // The PIN check comes before any decryption; a failed PIN returns an empty string.
                if (IsLogin())
                {
                    // Splitting on '★' reverses the joining done by GetEncryptSK. For example,
                    // "A★B" decrypts A and then B and concatenates the plaintexts in that order,
                    // and input without a separator is decrypted as one chunk.
                    string[] listData = strData.Split(new string[] { "★" }, StringSplitOptions.None);
                    foreach (string item in listData)
                    {
                        szPlain = LongmaiPlugin.GetType().InvokeMember("LM_DecryptByPrvKey", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, item, 0 }).ToString();
                        // An empty plaintext from one chunk is simply concatenated, whereas the
                        // browser Decrypt returns '' as soon as any chunk decrypts to ''.
                        outBuf = outBuf + szPlain;
                    }
                    return outBuf;
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJHRBCA数据解密异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        ///  获取ActiveX控件的HTML代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            string SrcUrl = "";
            // Outside a web request there is no HttpContext, so SrcUrl stays empty and the
            // generated IsLogin script receives an empty dialog URL.
            if (System.Web.HttpContext.Current != null)
            {
                // The current millisecond becomes the id query value, so the dialog URL changes
                // between calls; Title and Info are passed to the page as written.
                SrcUrl = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond + "&Title=输入口令&Info=请输入设备的用户口令:";
            }

            StringBuilder js = new StringBuilder();
            // These page globals mirror the desktop state: cercom holds the ActiveX plugin, SN the
            // device id, certinfo the signing certificate (index 1) and certinfo1 the encryption
            // certificate (index 0).
            js.AppendLine("var cercom;var token;var SN='';var certinfo='';var certinfo1='';var strPin='';");
            // InitClientCert has to run first, because the other methods use cercom, SN and the
            // cached certificates; the token object it builds supplies the attribute constants.
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () {cercom = new ActiveXObject(\"LongmaiPlugin.LMPlugin\"); SN=cercom.LM_EnumDev(); token = new mToken();certinfo =cercom.LM_ReadCert(SN, 1);certinfo1 = cercom.LM_ReadCert(SN, 0);return true;}");
            // Each getter reads one attribute from a cached certificate, copies it into a page
            // field named with the [PID] prefix, returns it, and turns any exception into a
            // ThrowEx message.
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = cercom.LM_GetCertInfo(certinfo,token.SGD_CERT_SERIAL); $$('[PID]SN').value = rtn ;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = cercom.LM_GetCertInfo(certinfo,token.SGD_CERT_SUBJECT_CN);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = certinfo; $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.EncCert = function(){try{ var rtn = certinfo1; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{  var rtn =cercom.LM_EnumDev(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Passes the attribute as the raw number 49153 and reads it from the encryption
            // certificate certinfo1, unlike the other getters.
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = cercom.LM_GetCertInfo(certinfo1,49153); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
            // Always stores and returns an empty string.
            js.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn = '';$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = cercom.LM_GetCertInfo(certinfo,token.SGD_CERT_VALID_TIME); $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Signs only if IsLogin succeeds; otherwise an empty signature is written to the DS
            // field and returned.
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var rtn ='';$$('[PID]OrgData').value=OrgData;if(IsLogin()) rtn =cercom.LM_Sign(SN,OrgData);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            // Returns the boolean rtn == 0, whereas the C# DataVerify returns the strings "1" and
            // "0".
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var rtn = cercom.LM_VerifySignEx(SingCerInfo,OrgData,SinInfo);return rtn ==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // The loop bound OrgData.length/200-1 stops one chunk short, and the tail is taken
            // after the loop. For example, 450 characters give [0,200) and [200,400) inside the
            // loop and [400,450) after it, the same chunks as GetEncryptSK, and substring cuts the
            // final '★'.
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{  var SingLstSingLst = new Array(); if(OrgData.length>200){ var Small =''; for(var i = 0;i<OrgData.length/200-1;i++){ Small = OrgData.substring(i * 200, i * 200+200); SingLstSingLst[i] = Small;} Small = OrgData.substring(i * 200, OrgData.length); SingLstSingLst[i] = Small;} else SingLstSingLst[0] = OrgData; var rtn =''; for (var j=0;j<SingLstSingLst.length;j++) {var rtn1 = cercom.LM_EncryptByPubKey(SN,SingLstSingLst[j],0); rtn = rtn+rtn1+'★';} rtn = rtn.substring(0,rtn.length - 1); return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Empty input or a failed PIN returns '', and any chunk that decrypts to '' makes the
            // whole result ''.
            js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{if (JiaMiData == ''||!IsLogin())return '';var OrgstrData = new Array(); OrgstrData = JiaMiData.split('★');var rtn = ''; var result = '';for (var i = 0; i< OrgstrData.length; i++){var basertn = cercom.LM_DecryptByPrvKey(SN,OrgstrData[i],0);if (basertn == '')return '';result += basertn;}return result;} catch(ex) { ThrowEx('解密过程出现异常');}}");
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { var rtn = cercom.LM_GetCertInfo(certinfo,token.SGD_CERT_ISSUER_CN);return rtn;}");
            // Creates its own plugin and re-enumerates SN, so it works before InitClientCert; it
            // maps a 0 return code to 1.
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {cercom = new ActiveXObject(\"LongmaiPlugin.LMPlugin\"); SN=cercom.LM_EnumDev(); var rtn = cercom.LM_VerifyUserPin(SN, pwd);if(rtn==0){return 1;}return 0;}");
            // Unlike the C# IsLogin, this treats only a result equal to 1 as already verified, and
            // otherwise prompts through a modal dialog at SrcUrl.
            js.AppendLine("function IsLogin(){ if(cercom.LM_IsVerifyPIN(SN)==1)return true;var url='" + SrcUrl + "';strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');var rtn = cercom.LM_VerifyUserPin(SN, strPin);if(rtn==0){return true;}return false; }");
            return js;
        }

        /// <summary>
        /// 获取ActiveX控件Object
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Both objects are sized zero, so they take no space on the page.
            html.AppendLine("<object classid='clsid:80E05AD8-46F6-4A45-942E-667010B2E10B' height='0' width='0' id='CerCom' ></object>");
            html.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='JSAx'></object>");
            return html;
        }
        /// <summary>
        /// 获取ActiveX控件名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 获取ActiveX类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// 获取客户端使用的JS代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strJs = new StringBuilder();
            // Requires a current HTTP request. The path is built from the application root, so a
            // root of "/app" gives "/app/JavaScript/mToken.js" and a root of "/" gives
            // "/JavaScript/mToken.js".
            string path = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            strJs.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/mToken.js\"></script>");
            return strJs;
        }

        /// <summary>
        /// 密码验证
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Creates a separate instance in a local that hides the field, so this works
                // without CAInit and leaves the shared plugin and device id untouched.
                Type longmaiPluginType = Type.GetTypeFromCLSID(new Guid("AA591034-80A8-4E23-BB87-E1ADAD95C61C"));
                object LongmaiPlugin = Activator.CreateInstance(longmaiPluginType);
                string szDevID = LongmaiPlugin.GetType().InvokeMember("LM_EnumDev", BindingFlags.InvokeMethod, null, LongmaiPlugin, null).ToString();
                if (string.IsNullOrEmpty(szDevID))
                {
                    return 0;
                }
                string RET = LongmaiPlugin.GetType().InvokeMember("LM_VerifyUserPin", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, strPwd }).ToString();
                // A plugin result of "0" means the PIN matched and becomes 1; any other code gives
                // 0.
                if (RET.Equals("0"))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJHRBCA数据解密异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }

        }
        /// <summary>
        /// 获取设备编号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // Uses its own instance as CheckUserPin does, and returns the device id freshly
                // enumerated rather than the cached szDevID.
                Type longmaiPluginType = Type.GetTypeFromCLSID(new Guid("AA591034-80A8-4E23-BB87-E1ADAD95C61C"));
                object LongmaiPlugin = Activator.CreateInstance(longmaiPluginType);
                string szDevID = LongmaiPlugin.GetType().InvokeMember("LM_EnumDev", BindingFlags.InvokeMethod, null, LongmaiPlugin, null).ToString();
                if (string.IsNullOrEmpty(szDevID))
                {
                    return "";
                }
                return szDevID;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJHRBCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "HLJHRBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // ZhengShuType returns the string "2", while this returns the integer 2.
            return 2;
        }
        /// <summary>
        /// 测试时的签名、公钥和签名原文
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary with three fixed entries on each call, so a caller may
            // change it without affecting later calls.
            Dictionary<string, string> listData = new Dictionary<string, string>();
            listData.Add("数据原文", "MQ==");
            listData.Add("数据公钥", "MIIC4TCCAoegAwIBAgIIIBkEFgAiAUMwCgYIKoEcz1UBg3UwgdcxITAfBgNVBAMMGEhlaUxvbmdKaWFuZyBzZWN1cml0eSBDQTE9MDsGA1UECww0SGVpTG9uZ0ppYW5nIFByb3ZpbmNpYWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IGNvLkx0ZDE9MDsGA1UECgw0SGVpTG9uZ0ppYW5nIFByb3ZpbmNpYWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IGNvLkx0ZDEQMA4GA1UEBwwHSGFFckJpbjEVMBMGA1UECAwMSGVpTG9uZ0ppYW5nMQswCQYDVQQGEwJDTjAeFw0xOTA0MTYwMTIxMDhaFw0yMDA0MTYwMTIxMDhaMIHCMSowKAYDVQQDDCHlhpzlnqbph4fotK3mi5vmoIfkuK3lv4PmtYvor5XkuowxKjAoBgNVBAsMIeWGnOWepumHh+i0reaLm+agh+S4reW/g+a1i+ivleS6jDEqMCgGA1UECgwh5Yac5Z6m6YeH6LSt5oub5qCH5Lit5b+D5rWL6K+V5LqMMRgwFgYDVQQHDA/pvZDpvZDlk4jlsJTluIIxFTATBgNVBAgMDOm7kem+meaxn+ecgTELMAkGA1UEBhMCQ04wWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAATil+z06uigc/socK3XGty1mXV5LmpOvjaOQjlWfsZnDiwWCRsBeq+iP/2MNziGbcx7jcLjmcutYx192WsFk1vTo1AwTjAMBgNVHQ8EBQMDB/+AMB0GA1UdDgQWBBQJrZYrXz0EdOX3VCnJXSe6F9WayzAfBgNVHSMEGDAWgBRq1E2wYHiacreV4+VrXwjlzF0TAzAKBggqgRzPVQGDdQNIADBFAiBjLjBDIc+i3TC6wxMTQmZgnN5EV15peI7eYjYfSMaECwIhAIc6lzhH2edgai/f1MOetTchzFdhKxAmH9K0WJjTp7at");
            listData.Add("数据签名值", "MEQaIDiXztVJummg4UXM7cviHUxU7qERtF1yc4i+2OyoD+6/GiCA/SzPG8+Hf8i8uG30ZwzcHxRvxR/u2VdwRtUxruKovA==");
            return listData;
        }

        public override bool IsCheckOverdue()
        {
            // Answers true unconditionally, independent of any certificate state.
            return true;
        }

        /// <summary>
        /// Answers false unconditionally.
        /// </summary>
        public override bool NeedRootCheck() { return false; }
    }
}
