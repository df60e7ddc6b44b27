/*
 * Implements the CommonCA contract for one certificate driver, but nearly every server-side member
 * returns a fixed value: initialization reports 1, certificate queries and signing return empty
 * strings, and local verification returns "0". The working paths are server verification and
 * client script generation. DataVerifyOnServer reads the verification endpoint from application
 * settings, percent-encodes the original text, certificate and signature with UrlEncode, and
 * passes the form body to HttpPost, which returns the service's reply or "1" on a web error.
 * EpClientJS emits browser JavaScript that defines methods on EpCaObj.prototype around ActiveX key
 * objects. That script's page-level variables are shared by those methods, so a PIN entered once
 * is reused.
 */
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System;
using System.Text;
using System.Net;

namespace NorvoBex.DRAMEVEX
{
    /// <summary>
    /// The attribute raises compiler warnings wherever this class is referenced; its message marks
    /// the class as void and directs questions to the CA group.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class DRAMEVEXImp:CommonCA
    {
        /// <summary>
        /// GetProgID hands out this same two-entry array instance, so changes made through a
        /// returned reference persist for this object.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        public override int CAType()
        {
            // A fixed type code; it is not derived from anything in this class.
            return 134;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// CA初始化
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Returns 1 for any CAType argument; 0 is the value the catch path returns after
                // logging the message and stack trace.
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNJZCA驱动初始化异常：" + e.Message + Environment.NewLine + "LNJZCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// CA关闭
        /// </summary>
        public override void CAClose()
        { 
        }
        /// <summary>
        /// 本地证书初始化
        /// </summary>
        /// <param name="CertType">USB证书或是服务器证书类型1USB2服务器</param>
        /// <param name="szSignCert">如果是服务器证书、本地证书的路径或者证书对象（IE），如果为USB证书，则传空值</param>
        /// <param name="szEncCert">如果是服务器证书、本地证书的路径或者证书对象（IE），如果为USB证书，则传空值</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Returns 1 for every CertType and ignores both certificate arguments, so the USB
                // and server certificate modes behave the same here.
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNJZCA证书初始化异常：" + e.Message + Environment.NewLine + "LNJZCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获得证书序列号（SN）
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Returns an empty string on both the normal path and the exception path.
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNJZCA证书获取序列号异常：" + e.Message + Environment.NewLine + "LNJZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获得单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNJZCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "LNJZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获得有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNJZCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "LNJZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNJZCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "LNJZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获得证书公钥（签名用）
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNJZCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "LNJZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData">签名原文</param>
        /// <param name="nDigest">签名算法 sgd_sm3_sm2_v2=7; sgd_sm3_sm2_v3;视具体情况而定</param>
        /// <returns></returns>
        override public string SignData(string strData, short nDigest)
        {
            try
            {
                // Returns an empty string for any input and digest; signing in this driver happens
                // in the browser script's SignData.
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNJZCA签名异常：" + e.Message + Environment.NewLine + "LNJZCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Ignores all seven arguments, including the address, port and server-verify flag, and
        /// returns the string "0"; the server round trip is in DataVerifyOnServer.
        /// </summary>
        override public string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                return "0";
            }
            catch (Exception e)
            {
                // The error log on this path includes the original text, the certificate and the
                // signature value in full.
                WriteLog(LogLevel.Error, "LNJZCA验签异常：" + e.Message + Environment.NewLine + "LNJZCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 服务器验签
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">签名值</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            string serveurl = "";
            // The setting is looked up twice, once for the null test and once for the value. A
            // missing CAVerifyURL key throws before any network call, so callers get an exception
            // rather than HttpPost's "1" result.
            if (System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"] != null)
            {
                serveurl = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];//验签服务路径
            }
            else
            {
                throw new Exception("配置文件未做配置!");
            }
            // Builds the form body for the verification service, with cmd fixed to verifysm2. The
            // three values are percent-encoded byte by byte, so characters such as '+', '/' and
            // '=' reach the server intact; for example, a signature "ab=" is sent as
            // signed=%61%62%3d.
            string postDataStr = "cmd=verifysm2&text=" + UrlEncode(OrgDate) + "&cert=" + UrlEncode(Cer) + "&signed=" + UrlEncode(Ds);//签名值中有特殊字符需要特别处理后传递
            // The reply text is returned unchanged. Because HttpPost turns a WebException into
            // "1", a "1" can be either a server answer or a failed request.
            string ret = HttpPost(serveurl, postDataStr);
            return ret;
        }

        /// <summary>
        /// 写入数据到服务器
        /// </summary>
        /// <param name="Url">服务器地址</param>
        /// <param name="postDataStr">待写入数据</param>
        /// <returns>服务端返回结果</returns>
        private string HttpPost(string Url, string postDataStr)
        {
            try
            {
                // A URL that cannot be parsed throws here with an exception other than
                // WebException, which the catch below does not handle.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                // Timeout is in milliseconds. Waiting in GetRequestStream or GetResponse fails
                // after ten seconds with a WebException, which the catch turns into "1".
                request.Timeout = 10000;
                request.Method = "POST";
                // ContentLength must be set before the request stream is opened. Bodies built by
                // DataVerifyOnServer contain only ASCII characters, so this UTF-8 count matches
                // the bytes the gb2312 writer produces.
                request.ContentLength = Encoding.UTF8.GetByteCount(postDataStr);
                StreamWriter writer = new StreamWriter(request.GetRequestStream(), Encoding.GetEncoding("gb2312"));
                writer.Write(postDataStr);
                // Closing the writer closes the request stream and completes the body, so
                // GetResponse must come after it.
                writer.Close();
                // GetResponse throws WebException for non-success HTTP statuses as well as for
                // connection failures, so an error status from the service also yields "1".
                Stream s = ((HttpWebResponse)request.GetResponse()).GetResponseStream();
                // The reply is decoded as UTF-8 regardless of any charset the server declares.
                StreamReader sRead = new StreamReader(s, Encoding.GetEncoding("utf-8"));
                string postContent = sRead.ReadToEnd();
                sRead.Close();
                s.Close();
                return postContent;
            }
            catch (WebException e)
            {
                WriteLog(LogLevel.Error, "LNJZCA服务器验签异常：" + e.Message + Environment.NewLine + "LNJZCA错误堆栈为：" + e.StackTrace);
                // Only WebException is caught; its message and stack are logged, and the fixed
                // string "1" is returned in place of a reply.
                return "1";
            }
        }

        /// <summary>
        /// Percent-encodes every UTF-8 byte of the input, letters and digits included, so the
        /// output is three characters per byte. For example, "A中" gives bytes 41 e4 b8 ad and the
        /// result "%41%e4%b8%ad". A null argument throws from GetBytes, and an empty string yields
        /// an empty result.
        /// </summary>
        public static string UrlEncode(string str)
        {
            StringBuilder sb = new StringBuilder();
            byte[] byStr = System.Text.Encoding.UTF8.GetBytes(str);
            for (int i = 0; i < byStr.Length; i++)
            {
                // Convert.ToString with base 16 gives lowercase hex without leading zeros, so
                // PadLeft restores the missing digit: byte 10 becomes "a", then "%0a".
                sb.Append("%" + Convert.ToString(byStr[i], 16).PadLeft(2, '0'));
            }
            return (sb.ToString());
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "LNJZCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "LNJZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns an empty string whatever the data and whether or not the certificate path
        /// exists.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            File.Exists(strCertPath);
            return "";
        }
        /// <summary>
        ///  解密会话密钥
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // Returns an empty string for any input.
            return "";
        }
        /// <summary>
        /// 获取客户端校验JS代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // The script is built fresh on each call. Both branches define the same set of
            // EpCaObj.prototype methods and differ only in whether results are also written into
            // page fields.
            StringBuilder script = new StringBuilder();
            string url = "";
            // Without a current HTTP context, url keeps its initial value, and the generated
            // SignData embeds that value as its PIN dialog address.
            if (System.Web.HttpContext.Current != null)
            {
                // Builds the PIN page address under the application root; TrimEnd avoids a double
                // slash. For example, ApplicationPath "/" gives "/pages/pwd.htm?..." and "/app"
                // gives "/app/pages/pwd.htm?...". The id is the current millisecond (0 to 999),
                // and Title and Info are placed in the query unencoded.
                url = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }

            // When UseCustomLayOut is true, the methods only return values; otherwise each getter
            // also stores its result in a page element selected with $$('[PID]...').
            if (UseCustomLayOut)
            {
                // All generated methods share these variables: km and ks hold the key manager and
                // key store, SignCert and EncCert the chosen certificates, and strPin the PIN
                // cached after the first prompt.
                script.AppendLine("var km=''; var ks = ''; var SignCert = ''; var EncCert = '';var strPin='';");
                script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // This selection logic is used by most getters. With more than two certificates,
                // ShowCertsDlg lets the user pick one. With one or two, the loop takes the first
                // certificate whose CertUsage is 1 and binds ks to its index; for example, if
                // index 0 has usage 2 and index 1 has usage 1, the loop stops at i = 1. Each call
                // creates new ActiveX objects and overwrites the shared variables.
                script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ km = new ActiveXObject(\"JHKey.KeyManager\"); ks = new ActiveXObject(\"JHKey.KeyStore\"); SignCert = new ActiveXObject(\"JHKey.Cert\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2)  { isSel = km.ShowCertsDlg(3,1); km.GetSelectedCert(SignCert);} else { for(i = 0; i < km.GetCertCount(); i++) { SignCert.SetCert(km.GetCert(i)); if((SignCert.CertUsage == 1)) { km.InitKeyStoreByIndex(i,ks); break;}}}return SignCert.CertSN; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ km = new ActiveXObject(\"JHKey.KeyManager\"); ks = new ActiveXObject(\"JHKey.KeyStore\"); SignCert = new ActiveXObject(\"JHKey.Cert\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2)  { isSel = km.ShowCertsDlg(3,1); km.GetSelectedCert(SignCert);} else { for(i = 0; i < km.GetCertCount(); i++) { SignCert.SetCert(km.GetCert(i)); if((SignCert.CertUsage == 1)) { km.InitKeyStoreByIndex(i,ks); break;}}}return SignCert.CertCN; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.SignCert = function () {try{ km = new ActiveXObject(\"JHKey.KeyManager\"); ks = new ActiveXObject(\"JHKey.KeyStore\"); SignCert = new ActiveXObject(\"JHKey.Cert\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2)  { isSel = km.ShowCertsDlg(3,1); km.GetSelectedCert(SignCert);} else { for(i = 0; i < km.GetCertCount(); i++) { SignCert.SetCert(km.GetCert(i)); if((SignCert.CertUsage == 1)){ km.InitKeyStoreByIndex(i,ks); break;}}} return SignCert.Body; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                // Uses the same selection as the signing getters but matches CertUsage 2, passes 2
                // to ShowCertsDlg, stores the certificate in EncCert and returns its Body.
                script.AppendLine("EpCaObj.prototype.EncCert = function(){try{ km = new ActiveXObject(\"JHKey.KeyManager\"); ks = new ActiveXObject(\"JHKey.KeyStore\"); EncCert = new ActiveXObject(\"JHKey.Cert\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2)  { isSel = km.ShowCertsDlg(3,2); km.GetSelectedCert(EncCert);} else { for(i = 0; i < km.GetCertCount(); i++) { EncCert.SetCert(km.GetCert(i)); if((EncCert.CertUsage == 2)){ km.InitKeyStoreByIndex(i,ks); break;}}}return EncCert.Body; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                // Reads the key serial from a newly created key store without enumerating or
                // selecting a certificate.
                script.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{  ks = new ActiveXObject(\"JHKey.KeyStore\"); return ks.GetKeySN(); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // Unlike its neighbours, this method has no try/catch, so an ActiveX failure
                // surfaces as a raw script error instead of going through ThrowEx.
                script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { km = new ActiveXObject(\"JHKey.KeyManager\"); ks = new ActiveXObject(\"JHKey.KeyStore\"); EncCert = new ActiveXObject(\"JHKey.Cert\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2)  { isSel = km.ShowCertsDlg(3,2); km.GetSelectedCert(EncCert);} else { for(i = 0; i < km.GetCertCount(); i++) { EncCert.SetCert(km.GetCert(i)); if((EncCert.CertUsage == 2)){ km.InitKeyStoreByIndex(i,ks); break;}}}return EncCert.CertPubKey; }");
                script.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return ''; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ km = new ActiveXObject(\"JHKey.KeyManager\"); ks = new ActiveXObject(\"JHKey.KeyStore\"); SignCert = new ActiveXObject(\"JHKey.Cert\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2)  { isSel = km.ShowCertsDlg(3,1); km.GetSelectedCert(SignCert);} else { for(i = 0; i < km.GetCertCount(); i++) { SignCert.SetCert(km.GetCert(i)); if((SignCert.CertUsage == 1)) { km.InitKeyStoreByIndex(i,ks); break;}}} return SignCert.CertNotAfter;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // The PIN dialog opens only while strPin is empty, so the first PIN entered is
                // reused for every later call on the page. SignCert and ks are not created here,
                // so an earlier getter such as SignCert or ClientSignCertSN must have assigned
                // them. A truthy result from ks.SignData is treated as failure, which alerts and
                // returns an empty string; otherwise GetSignData supplies the signature.
                script.AppendLine("EpCaObj.prototype.SignData = function(OrgData){try{ var url='" + url + "'; if(strPin ==''){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes')}km = new ActiveXObject(\"JHKey.KeyManager\"); ks1 = new ActiveXObject(\"JHKey.KeyStore\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2) { isSel = km.ShowCertsDlg(3,1); km.GetSelectedCert(SignCert); } else{ for(i = 0; i < km.GetCertCount(); i++){ SignCert.SetCert(km.GetCert(i)); if( (SignCert.CertUsage == 1)){ km.InitKeyStoreByIndex(i,ks); break;}}} ks.SetWorkPin(strPin); if(ks.SignData(OrgData)){ alert(\"签名失败\"); return ''; } return ks.GetSignData(); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // Returns true for any arguments without using the device.
                script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return true; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Encrypt and Decrypt have empty bodies and return undefined.
                script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{ }catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{km = new ActiveXObject(\"JHKey.KeyManager\"); ks = new ActiveXObject(\"JHKey.KeyStore\"); SignCert = new ActiveXObject(\"JHKey.Cert\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2)  { isSel = km.ShowCertsDlg(3,1); km.GetSelectedCert(SignCert);} else { for(i = 0; i < km.GetCertCount(); i++) { SignCert.SetCert(km.GetCert(i)); if((SignCert.CertUsage == 1)){ km.InitKeyStoreByIndex(i,ks); break;}}} return SignCert.CertIssuerSubject;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Returns 1 for any password without touching the device.
                script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else//自动调用
            {
                // Automatic mode uses the same variables and methods, but each getter also writes
                // its result into a page element selected by '[PID]' followed by a field name such
                // as SN, CN or DS.
                script.AppendLine("var km=''; var ks = ''; var SignCert = ''; var EncCert = '';var strPin='';");
                script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Uses the same selection as the custom branch and stores the serial number in the
                // SN field before returning it.
                script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ km = new ActiveXObject(\"JHKey.KeyManager\"); ks = new ActiveXObject(\"JHKey.KeyStore\"); SignCert = new ActiveXObject(\"JHKey.Cert\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2)  { isSel = km.ShowCertsDlg(3,1); km.GetSelectedCert(SignCert);} else { for(i = 0; i < km.GetCertCount(); i++) { SignCert.SetCert(km.GetCert(i)); if((SignCert.CertUsage == 1)) { km.InitKeyStoreByIndex(i,ks); break;}}} var rtn = SignCert.CertSN; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ km = new ActiveXObject(\"JHKey.KeyManager\"); ks = new ActiveXObject(\"JHKey.KeyStore\"); SignCert = new ActiveXObject(\"JHKey.Cert\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2)  { isSel = km.ShowCertsDlg(3,1); km.GetSelectedCert(SignCert);} else { for(i = 0; i < km.GetCertCount(); i++) { SignCert.SetCert(km.GetCert(i)); if((SignCert.CertUsage == 1)) { km.InitKeyStoreByIndex(i,ks); break;}}} var rtn = SignCert.CertCN; $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.SignCert = function () {try{ km = new ActiveXObject(\"JHKey.KeyManager\"); ks = new ActiveXObject(\"JHKey.KeyStore\"); SignCert = new ActiveXObject(\"JHKey.Cert\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2)  { isSel = km.ShowCertsDlg(3,1); km.GetSelectedCert(SignCert);} else { for(i = 0; i < km.GetCertCount(); i++) { SignCert.SetCert(km.GetCert(i)); if((SignCert.CertUsage == 1)){ km.InitKeyStoreByIndex(i,ks); break;}}} var rtn = SignCert.Body; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.EncCert = function(){try{ km = new ActiveXObject(\"JHKey.KeyManager\"); ks = new ActiveXObject(\"JHKey.KeyStore\"); EncCert = new ActiveXObject(\"JHKey.Cert\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2)  { isSel = km.ShowCertsDlg(3,2); km.GetSelectedCert(EncCert);} else { for(i = 0; i < km.GetCertCount(); i++) { EncCert.SetCert(km.GetCert(i)); if((EncCert.CertUsage == 2)){ km.InitKeyStoreByIndex(i,ks); break;}}} var rtn = EncCert.Body; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                // In this mode, DeviceNum, CertSubjectKeyID and QianZhangInfo write and return an
                // empty string without contacting the device.
                script.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = ''; $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}");
                script.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ''; $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ km = new ActiveXObject(\"JHKey.KeyManager\"); ks = new ActiveXObject(\"JHKey.KeyStore\"); SignCert = new ActiveXObject(\"JHKey.Cert\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2)  { isSel = km.ShowCertsDlg(3,1); km.GetSelectedCert(SignCert);} else { for(i = 0; i < km.GetCertCount(); i++) { SignCert.SetCert(km.GetCert(i)); if((SignCert.CertUsage == 1)) { km.InitKeyStoreByIndex(i,ks); break;}}} var rtn = SignCert.CertNotAfter; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Copies the original text into the OrgData field before prompting, then writes
                // the DS field on both outcomes: empty after a failed signing, the signature
                // otherwise. The shared-variable requirements of the custom SignData apply here
                // too.
                script.AppendLine("EpCaObj.prototype.SignData = function(OrgData){try{ $$('[PID]OrgData').value=OrgData; var url='" + url + "'; if(strPin ==''){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes')}km = new ActiveXObject(\"JHKey.KeyManager\"); ks1 = new ActiveXObject(\"JHKey.KeyStore\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2) { isSel = km.ShowCertsDlg(3,1); km.GetSelectedCert(SignCert); } else{ for(i = 0; i < km.GetCertCount(); i++){ SignCert.SetCert(km.GetCert(i)); if( (SignCert.CertUsage == 1)){ km.InitKeyStoreByIndex(i,ks); break;}}} ks.SetWorkPin(strPin); var rtn = ''; if(ks.SignData(OrgData)){ alert(\"签名失败\"); $$('[PID]DS').value=rtn; return rtn;} rtn = ks.GetSignData(); $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return true; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{ }catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                // Bfjg and CheckPin are identical in both modes and write no page field.
                script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{km = new ActiveXObject(\"JHKey.KeyManager\"); ks = new ActiveXObject(\"JHKey.KeyStore\"); SignCert = new ActiveXObject(\"JHKey.Cert\"); km.EnumKeyStore(); var count = km.GetCertCount(); if(count > 2)  { isSel = km.ShowCertsDlg(3,1); km.GetSelectedCert(SignCert);} else { for(i = 0; i < km.GetCertCount(); i++) { SignCert.SetCert(km.GetCert(i)); if((SignCert.CertUsage == 1)){ km.InitKeyStoreByIndex(i,ks); break;}}} return SignCert.CertIssuerSubject;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            // The caller receives the builder itself and can append further script to it.
            return script;
        }

        /// <summary>
        /// Returns a new, empty builder on each call.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 获取证书类型
        /// 0未定义
        /// 1个人
        /// 2设备
        /// 3业务
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Per the summary above, "2" stands for a device certificate; the value is fixed and
            // not read from any certificate.
            return "2";
        }
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        /// <summary>
        /// Returns 2 for any password, independent of strPwd.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }
        /// <summary>
        /// Returns the fixed certificate type 1 on every call.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
