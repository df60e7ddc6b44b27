/*
 * Implements a CommonCA driver that, on the server, calls a COM plugin through late-bound
 * reflection and, for the browser, emits the JavaScript and object tags that do the same
 * operations. On the server, CAInit first creates the plugin into LongmaiPlugin. CertInit then
 * stores a device ID and a certificate in szDevID and certInfo, which the certificate queries,
 * signing and encryption reuse. Signing and decryption go through IsLogin, which may show a modal
 * PIN form. Plugin failures are caught, logged through WriteLog and turned into 0 or an empty
 * string. CheckUserPin and GetDeviceNumWithLic create their own COM objects and do not touch that
 * shared state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AxOCXTOCHENLib;
using System.Windows.Forms;
using System.Reflection;
using System.Configuration;
using System.IO;
using System.Web;

namespace NorvoBex.HLJSCA
{
    /// <summary>
    /// 哈尔滨CA驱动
    /// </summary>
    class HLJSCAImp : CommonCA
    {
        /// <summary>
        /// 设备id
        /// </summary>
        private string szDevID = "";
        /// <summary>
        /// 签名证书
        /// </summary>
        private string certInfo = "";
        /// <summary>
        /// 长脉接口定义
        /// </summary>
        private object LongmaiPlugin;

        #region 前台与后台使用的CA驱动标识

        /// <summary>
        /// 控件名称
        /// </summary>
        private string[] ProgIDS = new string[] { "XSPDFCOMSDKEP.ActiveXCtrl.1", "LongmaiPlugin.LMPlugin" };

        /// <summary>
        /// 返回CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed identifier for this driver; nothing else in this class reads it.
            return 235;
        }

        /// <summary>
        /// 获取驱动控件名称，用来前台创建CA驱动对象
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the field's array itself, so a caller writing into it changes what later
            // calls return. The second entry is the ProgID that the generated script passes to
            // ActiveXObject.
            return ProgIDS;
        }

        #endregion

        #region 用于后台的CA登录，使用前台GetName控件
        /// <summary>
        /// CA驱动初始化，用于后台
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID does not fail for an unregistered class. A missing component
                // instead surfaces as an exception from CreateInstance, and the catch then returns
                // 0.
                Type T = Type.GetTypeFromCLSID(new System.Guid("AA591034-80A8-4E23-BB87-E1ADAD95C61C"));
                LongmaiPlugin = Activator.CreateInstance(T);
                // CertInit and the certificate, signing, verification and encryption methods all
                // call through the instance stored here.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HLJSCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// 关闭驱动
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference, and szDevID and certInfo keep their values. Later plugin
            // calls throw NullReferenceException until CAInit runs again, and the catch blocks
            // turn that into 0 or empty results.
            LongmaiPlugin = null;
        }

        /// <summary>
        /// 初始化证书信息
        /// </summary>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Needs CAInit first, since a null LongmaiPlugin makes the reflection call throw and
            // the method return 0. LM_EnumDev takes no arguments, and its text becomes the device
            // ID for all later calls. A null result makes ToString throw and lands in the catch.
            try
            {
                //读取设备列表
                szDevID = LongmaiPlugin.GetType().InvokeMember("LM_EnumDev", BindingFlags.InvokeMethod, null, LongmaiPlugin, null).ToString();
                // An empty device ID stops here with 0, leaving certInfo as any earlier call set
                // it.
                if (string.IsNullOrEmpty(szDevID))
                {
                    return 0;
                }

                //获取签名证书
                certInfo = LongmaiPlugin.GetType().InvokeMember("LM_ReadCert", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, 1 }).ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HLJSCA证书初始化异常：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 检查signcertinfo的缓存
        /// </summary>
        /// <param name="certInfo"></param>
        /// <returns></returns>
        private bool checkCertInfo(string certInfo)
        {
            // The parameter hides the field, and callers pass the field, so this tests the cached
            // certificate. Only an empty one triggers a new LM_ReadCert on szDevID. Exceptions
            // from that call propagate to the caller's catch.
            if (string.IsNullOrEmpty(certInfo))
            {
                certInfo = LongmaiPlugin.GetType().InvokeMember("LM_ReadCert", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, 1 }).ToString();
                if (!string.IsNullOrEmpty(certInfo))
                {
                    // Assigning only the parameter would be lost, so the field is written
                    // explicitly. Callers read this.certInfo again in their next plugin call and
                    // so pass the refreshed value.
                    this.certInfo = certInfo;
                    return true;
                }
                // A false result makes every caller return an empty string.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取签名证书序列号,用于后台
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                if (checkCertInfo(certInfo))
                {
                    // Passes selector 2 to LM_GetCertInfo. GetCertUnitName, GetCertValidDate and
                    // GetCertDN make the same call with 49, 6 and 33.
                    return LongmaiPlugin.GetType().InvokeMember("LM_GetCertInfo", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { certInfo, 2 }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HLJSCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书单位标识,用于后台
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (checkCertInfo(certInfo))
                {
                    return LongmaiPlugin.GetType().InvokeMember("LM_GetCertInfo", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { certInfo, 49 }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HLJSCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书有效期信息,用于后台
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (checkCertInfo(certInfo))
                {
                    return LongmaiPlugin.GetType().InvokeMember("LM_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { certInfo, 6 }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HLJSCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书颁发者信息
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (checkCertInfo(certInfo))
                {
                    return LongmaiPlugin.GetType().InvokeMember("LM_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { certInfo, 33 }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HLJSCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace);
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
                    // Returns the cached certificate text exactly as read from the device, not a
                    // value extracted from it.
                    return certInfo;
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HLJSCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名值
        /// </summary>
        /// <param name="strData">欲进行签名值的数据</param>
        /// <param name="nDigest">签名所使用的摘要算法</param>
        /// <returns></returns>
        public override string SignData(string strData, Int16 nDigest)
        {
            try
            {
                // Signing needs the PIN verified on the device. IsLogin may block on a modal
                // dialog, and a cancelled or wrong PIN yields an empty signature.
                if (IsLogin())
                {
                    // Signs with the device ID stored by CertInit.
                    return LongmaiPlugin.GetType().InvokeMember("LM_Sign", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, strData }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                // The failure log records the data being signed along with the stack trace.
                WriteLog(CABase.LogLevel.Error, "HLJSCA签名异常：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 判断是否登录
        /// </summary>
        /// <returns></returns>
        private bool IsLogin()
        {
            // Convert.ToBoolean accepts a bool or numeric plugin result, so nonzero counts as
            // verified. A string result other than True or False would throw into the caller's
            // catch.
            if (Convert.ToBoolean(LongmaiPlugin.GetType().InvokeMember("LM_IsVerifyPIN", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID })))
            {
                return true;
            }

            //弹出登录页面
            frmPassWord ff = new frmPassWord();
            // Cancelling or closing the form returns false without trying a PIN, and SignData and
            // GetDecryptSK then return empty strings.
            if (ff.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            string pwd = ff.passText;

            // The plugin signals a correct PIN with the string "0". Any other result shows a
            // message box and returns false, with no second attempt.
            if (LongmaiPlugin.GetType().InvokeMember("LM_VerifyUserPin", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, pwd }).ToString() == "0")
            {
                return true;
            }
            MessageBox.Show("您当前密码输入错误！！");
            return false;
        }

        /// <summary>
        /// 获取验签结果
        /// </summary>
        /// <param name="strOrgData">待验签数据</param>
        /// <param name="strCer">验签数据使用的证书，为BASE64串</param>
        /// <param name="StrDs">进行验签操作的签名值</param>
        /// <param name="nDigest">签名值所使用的摘要算法</param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // Works only from the supplied certificate, data and signature, so it needs CAInit
                // but not CertInit or a PIN. A plugin result of "0" maps to "1" (valid). Anything
                // else maps to "0", including null, which Convert.ToString turns into an empty
                // string.
                if (Convert.ToString(LongmaiPlugin.GetType().InvokeMember("LM_VerifySignEx", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { strCer, strOrgData, StrDs })) == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                // Logs the original data, certificate and signature value with the exception.
                WriteLog(CABase.LogLevel.Error, "HLJSCA验签异常：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 获取二代证书的服务端验签结果
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Returns "0" without calling the plugin.
            return "0";
        }


        /// <summary>
        /// 获取加密证书的公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Reads with selector 0 and does not cache the result, so each call goes to the
                // device. No PIN check is made.
                return LongmaiPlugin.GetType().InvokeMember("LM_ReadCert", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HLJSCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数字信封加密
        /// </summary>
        /// <param name="strData">待加密的对称密钥</param>
        /// <param name="strCertPath">软证书路径，看情况要不要</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Each 200-character piece is encrypted separately. For length 450, 450/200 is 2,
            // giving pieces at 0 and 200; because 400 < 450, Substring(400, 50) becomes a third
            // piece. Exactly 400 gives two pieces. A length of 200 or less, including empty, stays
            // one piece. A null strData throws here, outside any try block.
            List<string> src = new List<string>();
            if (strData.Length > 200)
            {
                string tmp = "";
                for (int i = 0; i < strData.Length / 200; i++)
                {
                    tmp = strData.Substring(i * 200, 200);
                    src.Add(tmp);
                }
                // Integer division drops the remainder, so multiplying back by 200 shows whether a
                // shorter tail is left.
                if (((strData.Length / 200) * 200) < strData.Length)
                {
                    tmp = strData.Substring(((strData.Length / 200) * 200), strData.Length - ((strData.Length / 200) * 200));
                    src.Add(tmp);
                }
            }
            else
            {
                src.Add(strData);
            }
            string result = "";

            //检查软证书是否存在
            if (File.Exists(strCertPath))
            {
                // An existing file at strCertPath selects encryption with that certificate. A
                // missing, null or empty path falls through to encryption with the device key.
                ShowLog("\tHLJSCA使用软证书加密");
                // Strips the PEM header, footer and line breaks so only the Base64 body reaches
                // LM_EncryptByPubKeyEx. ReadAllText runs outside the try, so an unreadable file
                // throws to the caller.
                string cer = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                cer = cer.Replace("\r", "");
                cer = cer.Replace("\n", "");
                try
                {
                    foreach (string s in src)
                    {
                        // Each piece's ciphertext is followed by ★, the separator that
                        // GetDecryptSK and the script's Decrypt split on. TrimEnd then removes the
                        // trailing one, so three pieces give c1★c2★c3.
                        result += LongmaiPlugin.GetType().InvokeMember("LM_EncryptByPubKeyEx", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { s, cer }).ToString() + "★";
                    }
                    return result.TrimEnd(new char[] { '★' });
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "HLJSCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
                finally
                {
                    // Runs on success and on failure, deleting enc.cer in the application startup
                    // folder. File.Delete does not throw when that file is absent.
                    File.Delete(Application.StartupPath + "\\enc.cer");
                }
            }
            else
            {
                ShowLog("\tHLJSCA使用CA锁加密");
                try
                {
                    foreach (string s in src)
                    {
                        // Encrypts each piece with the device ID from CertInit, passing 0 as the
                        // script's Encrypt does. No PIN is needed on this path.
                        result += LongmaiPlugin.GetType().InvokeMember("LM_EncryptByPubKey", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, s, 0 }).ToString() + "★";
                    }
                    return result.TrimEnd(new char[] { '★' });
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "HLJSCA读Key加密异常：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }
        /// <summary>
        /// 数字信封解密
        /// </summary>
        /// <param name="strData">待解密的对称密钥。</param>
        /// <returns>返回解密后的数据原文</returns>
        public override string GetDecryptSK(string strData)
        {
            string prv = "";
            string result = "";
            try
            {
                // Decryption uses the private key, so the PIN must first be verified through
                // IsLogin.
                if (IsLogin())
                {
                    // Splits on the ★ separator written by GetEncryptSK and concatenates each
                    // piece's plaintext in order. An empty input still yields one empty piece,
                    // which is sent to the plugin. An empty piece result does not stop the loop,
                    // unlike in the script's Decrypt.
                    foreach (string s in strData.Split(new string[] { "★" }, StringSplitOptions.None))
                    {
                        prv = LongmaiPlugin.GetType().InvokeMember("LM_DecryptByPrvKey", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, s, 0 }).ToString();
                        result += prv;
                    }
                    return result;
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HLJSCA数据解密异常：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 用于前台的用户交互动作，使用前台SignInfo控件

        /// <summary>
        /// 客户端CA操作 Js
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            string page = ""; //获取密码页面
            // Reads the key from the strHLJSLicenseKey app setting, substituting a fixed literal
            // when it is missing or empty. The key is embedded verbatim in the generated DeviceNum
            // and QianZhangInfo.
            string strLicKey = System.Configuration.ConfigurationManager.AppSettings["strHLJSLicenseKey"]; //获取客户专用的LicenseKey
            if (string.IsNullOrEmpty(strLicKey))
            {
                strLicKey = "YOUR_LICENSE_KEY";
            }
            //获取pwd路径
            if (System.Web.HttpContext.Current != null)
            {
                // The PIN page URL is built only when an HTTP request is current; otherwise page
                // stays empty and the script's IsLogin opens an empty URL. The millisecond (0 to
                // 999) is appended as an id query, so the URL varies between requests.
                page = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString();
            }
            StringBuilder sub = new StringBuilder();
            // These script globals are shared by every generated method: cercom holds the plugin,
            // SN the device ID, and certinfo and certinfo1 the two certificates. InitClientCert
            // therefore has to run before the others.
            sub.AppendLine("var cercom;var token;var SN='';var certinfo='';var certinfo1='';var strPin='';");
            // Mirrors CertInit in the browser, reading certificate 1 into certinfo and 0 into
            // certinfo1. It also creates mToken, whose SGD_ constants the query methods pass to
            // LM_GetCertInfo.
            sub.AppendLine("EpCaObj.prototype.InitClientCert = function () {cercom = new ActiveXObject(\"LongmaiPlugin.LMPlugin\"); SN=cercom.LM_EnumDev(); token = new mToken();certinfo =cercom.LM_ReadCert(SN, 1);certinfo1 = cercom.LM_ReadCert(SN, 0);return true;}");
            sub.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = cercom.LM_GetCertInfo(certinfo,token.SGD_CERT_SERIAL); $$('[PID]SN').value = rtn ;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sub.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = cercom.LM_GetCertInfo(certinfo,token.SGD_CERT_SUBJECT_CN);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sub.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = certinfo; $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sub.AppendLine("EpCaObj.prototype.EncCert = function(){try{ var rtn = certinfo1; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            // Adds the licence to the JSAx object only when it is neither 'null' nor empty.
            // ReadSerial(4) is the same call GetDeviceNumWithLic makes on the server.
            sub.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var licensekey = '" + strLicKey + "';if(licensekey!='null' && licensekey!='')$$('JSAx').XSAddAboutLicense(licensekey); var rtn =$$('JSAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Reads from the encryption certificate, certinfo1, with the numeric selector 49153
            // rather than a token constant.
            sub.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = cercom.LM_GetCertInfo(certinfo1,49153); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
            // Unlike DeviceNum, adds the licence without checking its value.
            sub.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ $$('JSAx').XSAddAboutLicense('" + strLicKey + "');var rtn = $$('JSAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sub.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = cercom.LM_GetCertInfo(certinfo,token.SGD_CERT_VALID_TIME); $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Writes the original data into the page field before the PIN check, so a failed login
            // leaves DS empty while OrgData is filled.
            sub.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var rtn ='';$$('[PID]OrgData').value=OrgData;if(IsLogin()) rtn =cercom.LM_Sign(SN,OrgData);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            sub.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var rtn = cercom.LM_VerifySignEx(SingCerInfo,OrgData,SinInfo);return rtn ==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // For 450 characters the loop runs while i < 1.25, taking 0–200 and 200–400, and the
            // statement after it takes 400–450. For exactly 400 it runs once and the tail takes
            // 200–400. The pieces therefore match GetEncryptSK, and the last character removed is
            // the trailing ★.
            sub.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{  var SingLstSingLst = new Array(); if(OrgData.length>200){ var Small =''; for(var i = 0;i<OrgData.length/200-1;i++){ Small = OrgData.substring(i * 200, i * 200+200); SingLstSingLst[i] = Small;} Small = OrgData.substring(i * 200, OrgData.length); SingLstSingLst[i] = Small;} else SingLstSingLst[0] = OrgData; var rtn =''; for (var j=0;j<SingLstSingLst.length;j++) {var rtn1 = cercom.LM_EncryptByPubKey(SN,SingLstSingLst[j],0); rtn = rtn+rtn1+'★';} rtn = rtn.substring(0,rtn.length - 1); return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Returns '' for empty input, a failed login, or any piece that decrypts to ''.
            sub.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{if (JiaMiData == ''||!IsLogin())return '';var OrgstrData = new Array(); OrgstrData = JiaMiData.split('★');var rtn = ''; var result = '';for (var i = 0; i< OrgstrData.length; i++){var basertn = cercom.LM_DecryptByPrvKey(SN,OrgstrData[i],0);if (basertn == '')return '';result += basertn;}return result;} catch(ex) { ThrowEx('解密过程出现异常');}}");
            sub.AppendLine("EpCaObj.prototype.Bfjg = function () { var rtn = cercom.LM_GetCertInfo(certinfo,token.SGD_CERT_ISSUER_CN);return rtn;}");
            // Creates a fresh plugin and re-reads SN, overwriting the globals that InitClientCert
            // set. Returns 1 or 0, as the server's CheckUserPin does.
            sub.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {cercom = new ActiveXObject(\"LongmaiPlugin.LMPlugin\"); SN=cercom.LM_EnumDev(); var rtn = cercom.LM_VerifyUserPin(SN, pwd);if(rtn==0){return 1;}return 0;}");
            // Treats LM_IsVerifyPIN == 1 as already logged in. Otherwise it opens the PIN page
            // built above as a modal dialog and verifies whatever that dialog returns, with 0
            // meaning success.
            sub.AppendLine("function IsLogin(){ if(cercom.LM_IsVerifyPIN(SN)==1)return true;var url='" + page + "';strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');var rtn = cercom.LM_VerifyUserPin(SN, strPin);if(rtn==0){return true;}return false; }");

            return sub;
        }

        /// <summary>
        /// 客户端CA操作 HTMLObject
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sub = new StringBuilder();
            // Both objects are zero-size. The script reaches the second through $$('JSAx'), while
            // cercom comes from ActiveXObject rather than from the CerCom tag.
            sub.AppendLine("<object classid='clsid:80E05AD8-46F6-4A45-942E-667010B2E10B' height='0' width='0' id='CerCom' ></object>");
            sub.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='JSAx'></object>");
            return sub;
        }

        /// <summary>
        /// 客户端动态创建的控件名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 获取证书类型。返回2代证。
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed value that does not depend on the device.
            return "2";
        }

        /// <summary>
        /// 客户端JSP页面上输出JavaScript代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sub = new StringBuilder();
            // Requires a current HTTP request, because HttpContext.Current is used here without a
            // null check.
            string appPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            // mToken.js supplies the mToken constructor that InitClientCert in EpClientJS calls,
            // so this tag must be on the page before that script runs.
            sub.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/mToken.js\"></script>");
            return sub;
        }

        /// <summary>
        /// 用于后台的检查口令方法
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                object LongmaiPlugin;
                // A local plugin and device ID shadow the fields, so this works without CAInit or
                // CertInit and leaves the driver's state untouched.
                Type T = Type.GetTypeFromCLSID(new System.Guid("AA591034-80A8-4E23-BB87-E1ADAD95C61C"));
                LongmaiPlugin = Activator.CreateInstance(T);
                //读取设备列表
                string szDevID = LongmaiPlugin.GetType().InvokeMember("LM_EnumDev", BindingFlags.InvokeMethod, null, LongmaiPlugin, null).ToString();
                if (string.IsNullOrEmpty(szDevID))
                {
                    return 0;
                }
                // A plugin result of "0" maps to 1; any other result, an empty device list or an
                // exception gives 0.
                string strret = LongmaiPlugin.GetType().InvokeMember("LM_VerifyUserPin", BindingFlags.InvokeMethod, null, LongmaiPlugin, new object[] { szDevID, strPwd }).ToString();
                if (strret.Equals("0"))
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
                WriteLog(CABase.LogLevel.Error, "HLJSCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 取得硬件介质号方法（不依赖客户端控件），传入客户专用licensekey
        /// </summary>
        /// <param name="licence">客户专用licencekey</param>
        /// <returns></returns>
        public override string GetDeviceNumWithLic(string licence)
        {
            AxOcxToChen ocx = null;
            try
            {
                // Hosts the ActiveX wrapper on a newly created Form, between BeginInit and
                // EndInit, before any of its methods are called.
                ocx = new AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(ocx)).BeginInit();
                Form CreatedForm = new Form();
                CreatedForm.Controls.Add(ocx);
                ((System.ComponentModel.ISupportInitialize)(ocx)).EndInit();

                // Adds the licence before ReadSerial(4), in the same order as the script's
                // DeviceNum.
                ocx.XSAddAboutLicense(licence);
                string rtn = ocx.ReadSerial(4);
                // A null or empty serial is returned as an empty string.
                if (string.IsNullOrEmpty(rtn))
                {
                    return "";
                }
                else
                {
                    return rtn;
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HLJSCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "HLJSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                // ocx stays null only if its constructor threw, so this check guards Dispose in
                // that case.
                if (ocx != null)
                {
                    ocx.Dispose();
                }
            }
        }


        /// <summary>
        /// 获取证书BS/CS参数,用于在登录从CS专向BS的识别
        /// </summary>
        /// <returns>1=CS,2=BS</returns>
        public override int GetCerType()
        {
            // Reports 2, matching the BS value in the return description, regardless of the
            // device.
            return 2;
        }

        /// <summary>
        /// 在一次调用中的schema:SignedStepIndexXML中返回多个签名时，需要通过字段名找到具体数据
        /// </summary>
        /// <returns>string</returns>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call with three fixed entries, keyed by field label:
            // original data, public key and signature value. The values are constant Base64 text
            // embedded here.
            return new Dictionary<string, string> { 
                {"数据原文","MQ=="}, 
                {"数据公钥","MIIC4TCCAoegAwIBAgIIIBkEFgAiAUMwCgYIKoEcz1UBg3UwgdcxITAfBgNVBAMMGEhlaUxvbmdKaWFuZyBzZWN1cml0eSBDQTE9MDsGA1UECww0SGVpTG9uZ0ppYW5nIFByb3ZpbmNpYWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IGNvLkx0ZDE9MDsGA1UECgw0SGVpTG9uZ0ppYW5nIFByb3ZpbmNpYWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IGNvLkx0ZDEQMA4GA1UEBwwHSGFFckJpbjEVMBMGA1UECAwMSGVpTG9uZ0ppYW5nMQswCQYDVQQGEwJDTjAeFw0xOTA0MTYwMTIxMDhaFw0yMDA0MTYwMTIxMDhaMIHCMSowKAYDVQQDDCHlhpzlnqbph4fotK3mi5vmoIfkuK3lv4PmtYvor5XkuowxKjAoBgNVBAsMIeWGnOWepumHh+i0reaLm+agh+S4reW/g+a1i+ivleS6jDEqMCgGA1UECgwh5Yac5Z6m6YeH6LSt5oub5qCH5Lit5b+D5rWL6K+V5LqMMRgwFgYDVQQHDA/pvZDpvZDlk4jlsJTluIIxFTATBgNVBAgMDOm7kem+meaxn+ecgTELMAkGA1UEBhMCQ04wWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAATil+z06uigc/socK3XGty1mXV5LmpOvjaOQjlWfsZnDiwWCRsBeq+iP/2MNziGbcx7jcLjmcutYx192WsFk1vTo1AwTjAMBgNVHQ8EBQMDB/+AMB0GA1UdDgQWBBQJrZYrXz0EdOX3VCnJXSe6F9WayzAfBgNVHSMEGDAWgBRq1E2wYHiacreV4+VrXwjlzF0TAzAKBggqgRzPVQGDdQNIADBFAiBjLjBDIc+i3TC6wxMTQmZgnN5EV15peI7eYjYfSMaECwIhAIc6lzhH2edgai/f1MOetTchzFdhKxAmH9K0WJjTp7at"}, 
                {"数据签名值","MEQaIDiXztVJummg4UXM7cviHUxU7qERtF1yc4i+2OyoD+6/GiCA/SzPG8+Hf8i8uG30ZwzcHxRvxR/u2VdwRtUxruKovA=="} 
            };
        }

        /// <summary>
        /// 是否检验证书是否过期
        /// </summary>
        /// <returns>bool</returns>
        public override bool IsCheckOverdue()
        {
            // Tells the caller to check certificate expiry; this class itself performs no date
            // comparison.
            return true;
        }

        /// <summary>
        /// 驱动是否需要支持RootCert.cer CA根证书校验
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Tells the caller not to validate against the RootCert.cer root certificate for this
            // driver.
            return false;
        }

        #endregion
    }
}
