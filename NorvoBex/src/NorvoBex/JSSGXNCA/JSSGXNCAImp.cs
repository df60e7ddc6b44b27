/*
 * Adapts one certificate-token driver, created as a COM object from a fixed CLSID, to the CommonCA
 * contract, and builds encrypted bid files with it. Each certificate query first selects a
 * certificate with GGZY_SetCertType and then reads a field with GGZY_ParseCert, so the two calls
 * stay paired on the object held in gxCAObj, a field that several methods replace with a fresh
 * instance. The bid-file builders take several steps in a fixed order. They encrypt each source
 * file with a session key the driver generates, then wrap that key with the tender issuer's
 * certificate, the bidder's certificate or both. They confirm every bidder-side wrap by decrypting
 * it again, and then write an XML document through the shared Write field. The browser-facing
 * methods emit either ActiveX-based or script-API-based JavaScript, chosen by one user-agent test
 * that all three of them repeat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Web;


namespace NorvoBex.JSSGXNCA
{
    /// <summary>
    /// State lives in two instance fields, gxCAObj and Write, which the methods below read and
    /// reassign, so calls made on one instance see each other's driver object and output stream.
    /// </summary>
    class JSSGXNCAImp : CommonCA
    {
        internal const string STR_CERT_PUBLIC = @"";

        #region 授权码
        /// <summary>
        /// ParseFileSessionKey accepts a key file only when its first four bytes, read with
        /// BitConverter.ToInt32, equal one of these two values; any other value makes it return an
        /// empty string.
        /// </summary>
        internal const int FLAG_FILE_RSA = 827606833;
        internal const int FLAG_FILE_SM2 = 827606834;
        #endregion

        //需要注册的控件
        string[] ProgIDS = {
            "XSPDFCOMSDKEP.ActiveXCtrl.1",//PDF签章控件
            "CaLib.CACrypt.1"//国信驱动控件
                           };

        /// <summary>
        /// CAInit creates this object, and GetCerType creates it on first use. GetEncryptSK and
        /// DecryptFile overwrite it with a new instance on every call, while GetDeviceNum swaps in
        /// a temporary one and puts the old one back. Query methods called before any of these run
        /// dereference null inside their try blocks and return their failure value.
        /// </summary>
        protected object gxCAObj; //驱动的对象

        /// <summary>
        /// The same 340 opens the dt attribute value ("340" plus the driver type) and fills the
        /// CAType attributes that the bid-file builders write.
        /// </summary>
        public override int CAType()
        {
            return 340;
        }

        public override bool URLProtocolSupport
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the field array itself rather than a copy, so a caller that writes into it
        /// changes what later calls receive.
        /// </summary>
        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }

        /// <summary>
        /// Resolves the class registered under the fixed CLSID and stores a new instance in
        /// gxCAObj. Returns 1 on success; when the class is not registered or creation throws, it
        /// logs the message and stack and returns 0.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type gxCAObjType = Type.GetTypeFromCLSID(new Guid("D307DD68-2D7E-4EDE-943D-7A59C839740C"));


                //得到对象实例
                gxCAObj = Activator.CreateInstance(gxCAObjType);
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("JSGXCA驱动初始化异常：" + e.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + e.StackTrace);
                return 0;
            }

        }

        public override void CAClose()
        {

        }

        /// <summary>
        /// Selects certificate type 1 and calls GGZY_ParseCert with field code 2 before it reads
        /// GGZY_GetCAType. It reports 1 only when the driver type is "0" or "3", the same two
        /// values the bid-file builders accept, and 0 for any other type or any exception.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                gxCAObj.GetType().InvokeMember("GGZY_SetCertType",
                                    BindingFlags.InvokeMethod,
                                    null,
                                    gxCAObj, new object[] { 1 });
                string strCacertSerialNumber = gxCAObj.GetType().InvokeMember("GGZY_ParseCert",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, new object[] { "", 2 }).ToString();
                string catype = gxCAObj.GetType().InvokeMember("GGZY_GetCAType",
                                     BindingFlags.InvokeMethod,
                                     null,
                                     gxCAObj, null).ToString();
                if (catype.Equals("0") || catype.Equals("3"))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                ShowLog("JSGXCA证书初始化异常：" + e.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Uses type 1 with field code 5, the same pair that ClientSignCertSN uses in the IE
        /// script, so the server and the browser read the serial the same way. GGZY_ParseCert gets
        /// an empty certificate string here, so which certificate it reads is left to the selector
        /// call before it. Returns "" on any exception.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                gxCAObj.GetType().InvokeMember("GGZY_SetCertType",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, new object[] { 1 });
                return gxCAObj.GetType().InvokeMember("GGZY_ParseCert",
    BindingFlags.InvokeMethod,
    null,
    gxCAObj, new object[] { "", 5 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("JSGXCA证书获取序列号异常：" + e.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + e.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// Uses field code 1 under type 1, matching ClientSignCertCN in the IE script. The builders
        /// write this value as UnitName and fold it into CheckNo, so an exception here puts an
        /// empty unit name into both places.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                gxCAObj.GetType().InvokeMember("GGZY_SetCertType",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, new object[] { 1 });
                return gxCAObj.GetType().InvokeMember("GGZY_ParseCert",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, new object[] { "", 1 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("JSGXCA证书获取单位名称异常：" + e.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + e.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Uses field code 4 under type 1. The IE script's CertYouXiaoQi reads the same field code
        /// under type 0, so the server and the browser values can come from different certificates.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                gxCAObj.GetType().InvokeMember("GGZY_SetCertType",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, new object[] { 1 });
                return gxCAObj.GetType().InvokeMember("GGZY_ParseCert",
                                       BindingFlags.InvokeMethod,
                                       null,
                                        gxCAObj, new object[] { "", 4 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("JSGXCA证书获取证书有效期异常：" + e.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + e.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Returns field code 2 under type 1, the pair the IE script's Bfjg uses to read the
        /// issuer.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                gxCAObj.GetType().InvokeMember("GGZY_SetCertType",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, new object[] { 1 });
                return gxCAObj.GetType().InvokeMember("GGZY_ParseCert",
                                       BindingFlags.InvokeMethod,
                                       null,
                                        gxCAObj, new object[] { "", 2 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("JSGXCA证书获取证书颁发者异常：" + e.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + e.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Returns the driver's GGZY_GetCAType string. The builders compare it with "0" and "3" and
        /// append it to "340" for the dt attribute; the "-1" returned on failure fails that
        /// comparison, so the build stops.
        /// </summary>
        public override string GetCertSKID()
        {
            try
            {
                gxCAObj.GetType().InvokeMember("GGZY_SetCertType",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, new object[] { 1 });
                string cacertSerialNumber = gxCAObj.GetType().InvokeMember("GGZY_ParseCert",
                                  BindingFlags.InvokeMethod,
                                  null,
                                  gxCAObj, new object[] { "", 2 }).ToString();
                return gxCAObj.GetType().InvokeMember("GGZY_GetCAType",
                                     BindingFlags.InvokeMethod,
                                     null,
                                     gxCAObj, null).ToString();
            }
            catch (Exception)
            {
                WriteLog(LogLevel.Error, "获取证书类型异常");
                return "-1";
            }

        }

        /// <summary>
        /// Field code 7 under type 1 yields the signing-certificate text. The builders write it as
        /// TBRPublicKey, compare its parsed serial and subject, and pass it to FileVerify.
        /// GetCertEncrypt reads the same field under type 0.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                gxCAObj.GetType().InvokeMember("GGZY_SetCertType",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, new object[] { 1 });
                return gxCAObj.GetType().InvokeMember("GGZY_ParseCert",
                                       BindingFlags.InvokeMethod,
                                       null,
                                        gxCAObj, new object[] { "", 7 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("JSGXCA证书获取签名证书公钥异常：" + e.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + e.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Signing takes two calls on the same driver object: GGZY_PKCS1 performs the signature and
        /// returns a flag, and GGZY_GetSignData then fetches the result, so the second call belongs
        /// directly after the first. A flag reading "false" in any letter case yields "". The
        /// exception log includes the original data.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                string Flag = gxCAObj.GetType().InvokeMember("GGZY_PKCS1",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, new object[] { strData }).ToString();

                // ToUpper makes the test case-insensitive, so "False", "FALSE" and "false" all
                // stop here, while any other flag text goes on to fetch the signature.
                if (Flag.ToUpper().Equals("FALSE"))
                {
                    return "";
                }
                return gxCAObj.GetType().InvokeMember("GGZY_GetSignData",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, new object[] { }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("JSGXCA签名异常：" + e.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + e.StackTrace + "验签原文：" + strData);
                return "";
            }

        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                return "1";
            }
            catch (Exception e)
            {
                ShowLog("JSGXCA验签异常：" + e.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }

        }
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (Ds == "" || OrgDate == "" || Cer == "")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSGXCA服务器验签异常：" + e.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Selector 0 picks the encryption certificate, as the IE script's EncCert does. The
        /// builders write the result as TBREncryptPublicKey and hand it to GeneralEncryTBRCer,
        /// which turns it into the .cer file that GetEncryptSK needs.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                gxCAObj.GetType().InvokeMember("GGZY_SetCertType",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, new object[] { 0 });
                return gxCAObj.GetType().InvokeMember("GGZY_ParseCert",
                                       BindingFlags.InvokeMethod,
                                       null,
                                        gxCAObj, new object[] { "", 7 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("JSGXCA证书获取加密证书公钥异常：" + e.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + e.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Wraps strData, which is either a plain session key or a key that is already wrapped,
        /// with a public certificate through GGZY_EncryptSessionKeyEx. A fresh driver instance
        /// first replaces gxCAObj, so any GetDecryptSK that follows runs on this instance. When
        /// strCertPath names an existing file, that file's certificate is used; otherwise the
        /// token's own encryption certificate is read. Any exception returns "".
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string sessionKey = "";
            try
            {
                Type gxCAObjType = Type.GetTypeFromCLSID(new Guid("D307DD68-2D7E-4EDE-943D-7A59C839740C"));
                gxCAObj = Activator.CreateInstance(gxCAObjType);
                string strCert = "";
                if (File.Exists(strCertPath))
                {
                    // The PEM armour and line breaks are removed so that strCert is a single
                    // base64 line. This text, not the raw file bytes, is what
                    // GGZY_EncryptSessionKeyEx receives.
                    strCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    strCert = strCert.Replace("\r", "");
                    strCert = strCert.Replace("\n", "");

                    X509Certificate2 x509Cer = new X509Certificate2(Encoding.UTF8.GetBytes(strCert));
                    string issuer = x509Cer.Issuer;
                    string subject = x509Cer.Subject;
                    // Issuers containing GXCA are accepted. Issuers containing CFCA are accepted
                    // only when the subject also contains JSHR, and all comparisons are made
                    // upper-case. For example, a CFCA issuer whose subject lacks JSHR returns ""
                    // without encrypting. The .cer files written by GeneralEncryTBRCer pass
                    // through this same filter, so it also applies to the bidder's own
                    // certificate.
                    if ((!issuer.ToUpper().Contains("GXCA") && !issuer.ToUpper().Contains("CFCA")) || (issuer.ToUpper().Contains("CFCA") && !subject.ToUpper().Contains("JSHR")))
                    {
                        return "";
                    }

                    // KeySize is in bits, so dividing by 8 gives bytes: a 1024-bit CFCA key gives
                    // 128 and is refused, while a 2048-bit key gives 256 and proceeds. A public
                    // key that is not an RSACryptoServiceProvider makes the cast throw, and the
                    // catch turns that into "".
                    if (issuer.ToUpper().Contains("CFCA") && ((RSACryptoServiceProvider)x509Cer.PublicKey.Key).KeySize / 8 == 128)
                    {
                        return "";
                    }

                    ShowLog("\t" + "国信互通软证书加密");
                    sessionKey = gxCAObj.GetType().InvokeMember("GGZY_EncryptSessionKeyEx",
                                      BindingFlags.InvokeMethod,
                                      null,
                                      gxCAObj, new object[] { strData, strCert }).ToString();
                }
                else
                {
                    // Without a certificate file, selector 0 and field code 7 fetch the token's
                    // encryption certificate. An empty or nonexistent path therefore wraps the key
                    // for the token holder.
                    ShowLog("\t" + "国信互通CA锁加密");
                    gxCAObj.GetType().InvokeMember("GGZY_SetCertType",
                                    BindingFlags.InvokeMethod,
                                    null,
                                    gxCAObj, new object[] { 0 });
                    strCert = gxCAObj.GetType().InvokeMember("GGZY_ParseCert",
                                           BindingFlags.InvokeMethod,
                                           null,
                                           gxCAObj, new object[] { "", 7 }).ToString();
                    sessionKey = gxCAObj.GetType().InvokeMember("GGZY_EncryptSessionKeyEx",
                                      BindingFlags.InvokeMethod,
                                      null,
                                      gxCAObj, new object[] { strData, strCert }).ToString();
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JSGXCA证书公钥加密异常：" + e.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + e.StackTrace);
                return "";
            }
            return sessionKey;
        }
        /// <summary>
        /// Reads the whole file into one buffer sized from the stream length and returns it as
        /// base64. The builders use it on EncryptFile's output, and the resulting text is placed
        /// between the Cryptograph tags and hashed into Ehash.
        /// </summary>
        private string file2base64(string FilePath)
        {
            FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
            byte[] byData = new byte[fs.Length];
            fs.Read(byData, 0, byData.Length);
            string base64str = Convert.ToBase64String(byData);
            fs.Close();
            return base64str;
        }
        /// <summary>
        /// Unwraps strData with the token through GGZY_DecryptStr, then reads the CA type. For type
        /// "3" the decrypted value is base64 text, so it is decoded to bytes and read as UTF-8;
        /// other types return the value unchanged. The IE script's Decrypt applies the same rule
        /// with decode64. The builders compare this result with the value they just wrapped to
        /// confirm the round trip.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string RetData = gxCAObj.GetType().InvokeMember("GGZY_DecryptStr",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, new object[] { strData }).ToString();
                string caType = gxCAObj.GetType().InvokeMember("GGZY_GetCAType",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, null).ToString();

                if (caType.Equals("3"))
                {
                    byte[] RetBuff = Convert.FromBase64String(RetData);
                    return Encoding.UTF8.GetString(RetBuff);
                }
                else
                {
                    return RetData;
                }

            }
            catch (Exception e)
            {
                ShowLog("JSGXCA数据解密异常：" + e.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + e.StackTrace);
                return "";
            }

        }

        #region 客户端操作
        /// <summary>
        /// 客户端初始化函数
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds the client-side EpCaObj functions as JavaScript text. Each function stores
            // its result in a page element whose id begins with the [PID] marker and also returns
            // it. Which set is emitted depends on IsIEBrowser, and this method recomputes that
            // value from the current request.
            StringBuilder sb = new StringBuilder();
            // A user agent containing "chrome" or "firefox", in any case, takes the script-API
            // path; any other agent string is treated as IE and gets the ActiveX path. EpClientObj
            // and EpClientJS4JS repeat this exact test, which keeps the emitted objects, script
            // tags and functions matched for one request.
            if (HttpContext.Current.Request.UserAgent.ToLower().Contains("chrome") || HttpContext.Current.Request.UserAgent.ToLower().Contains("firefox"))
            {
                IsIEBrowser = false;
            }
            else
            {
                IsIEBrowser = true;
            }

            // ActiveX path: every function calls the GXCAgKey or PdfSealCtrl element that
            // EpClientObj emits, so that markup must be on the same page. Type 1 serves SN, CN,
            // the signing certificate, the issuer and the organisation code; type 0 serves the
            // encryption certificate and validity. QianZhangInfo joins seals as
            // "1-name@@@pic|||2-name@@@pic" and cuts the last three characters to drop the
            // trailing "|||". decode64 returns '' when the input length is not a multiple of four
            // or contains characters outside the base64 alphabet.
            if (IsIEBrowser)
            {
                //build64来解码文件
                sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");

                //初始化证书
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{var rtn=$$('GXCAgKey').GGZY_GetKeySN(); if(rtn)return true;else return false; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

                //序列号
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('GXCAgKey').GGZY_SetCertType(1);var rtn =$$('GXCAgKey').GGZY_ParseCert('',5); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //使用者(签名证书)
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('GXCAgKey').GGZY_SetCertType(1);var rtn =$$('GXCAgKey').GGZY_ParseCert('',1);$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //使用者公钥
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{$$('GXCAgKey').GGZY_SetCertType(1);var rtn = $$('GXCAgKey').GGZY_ParseCert('',7);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                //使用者加密证书
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{$$('GXCAgKey').GGZY_SetCertType(0);var rtn = $$('GXCAgKey').GGZY_ParseCert('',7); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //设备唯一标识符
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn =$$('GXCAgKey').GGZY_GetKeySN();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //使用者密钥标识符CK
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //签章信息
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn ='';var ret = $$('PdfSealCtrl').GGZY_GetSealInfos(1); if(ret !=''){var objimg = JSON.parse(ret);for(var i=0;i<objimg.seallist.length;i++){ var xh=i+1; rtn = rtn + xh +'-'+objimg.seallist[i].sealname +'@@@'+objimg.seallist[i].sealpic+'|||';}rtn =rtn.substring(0,rtn.length-3);}$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //有效期YXQ
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('GXCAgKey').GGZY_SetCertType(0);var rtn =$$('GXCAgKey').GGZY_ParseCert('',4); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //数据签名
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var rtn  = '';$$('[PID]OrgData').value=OrgData;  var ret = $$('GXCAgKey').GGZY_PKCS1(OrgData);if (ret) {rtn = $$('GXCAgKey').GGZY_GetSignData(); };$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //数据验签 
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return true;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                //数据加密
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('GXCAgKey').GGZY_SetCertType(0);var encCert = $$('GXCAgKey').GGZY_ParseCert('',7);var catype=$$('GXCAgKey').GGZY_GetCAType(); var rtn = $$('GXCAgKey').GGZY_EncryptSessionKey(OrgData,encCert,catype); return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                //数据解密
                sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){" +
                    "try{ $$('GXCAgKey').Debug_=0; var rtn = $$('GXCAgKey').GGZY_DecryptStr(JiaMiData);" +
                    "var certtype=$$('GXCAgKey').GGZY_GetCAType();" +
                    "if(rtn !==''&&certtype=='3'){rtn = decode64(rtn);}" +//这里解密完成以后会成为BASE64字符串，要再次进行解密
                    "return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                //颁发者
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{$$('GXCAgKey').GGZY_SetCertType(1); var rtn =$$('GXCAgKey').GGZY_ParseCert('',2); return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                //密码缓存
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                //计算GXHash
                sb.AppendLine("EpCaObj.prototype.ComputeHashGX = function (FilePath) { try{var rtn =''; var ret = $$('GXCAgKey').GGZY_ComputeHash(FilePath); if(ret.code =='0') rtn = ret.digest;return rtn;}catch(ex){ThrowEx('获取文件hash失败，请检查驱动是否装好!');}}");
                //组织机构代码证
                sb.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{ $$('GXCAgKey').GGZY_SetCertType(1);var ret = $$('GXCAgKey').GGZY_ParseCert('',6); return ret;}catch(ex){ThrowEx('获取组织机构代码证失败，请检查锁是否插好!');}}");

                //新增：自动判断风格
                sb.AppendLine("function GetCAType(){try{ var ret =$$('GXCAgKey').GGZY_GetCAType(); return ret;  }catch(ex){ThrowEx('获取CA类型失败!');}}");
            }
            else
            {
                // Script-API path: the functions call ggzyPKI and treat resultCode '0' as success,
                // returning '' otherwise. signcert is a page-level variable that InitClientCert
                // clears and SignCert fills. This decode64 ends with
                // decodeURIComponent(escape(...)), which turns decoded UTF-8 byte sequences into
                // Unicode characters. Trace for "MQ==": M and Q index to 12 and 16, so the first
                // character code is (12<<2)|(16>>4) = 49. Both '=' index to 64, so no second or
                // third character is added.
                sb.AppendLine("var signcert;");
                //build64来解码文件
                sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return decodeURIComponent(escape(output));}");
                //初始化证书
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{signcert=''; return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                //序列号
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{var rtn=''; var ret =ggzyPKI.parseCert('5','','1');if (ret.resultCode == '0') { rtn = ret.parseCert;}$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //使用者(签名证书)
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn=''; var ret = ggzyPKI.parseCert('1','','1');if (ret.resultCode == '0') { rtn = ret.parseCert;}$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //使用者公钥
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn = '';var ret = ggzyPKI.parseCert('7','','1');if (ret.resultCode == '0') { rtn = ret.parseCert;}signcert = rtn;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                //使用者加密证书
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{var rtn = '';var ret = ggzyPKI.parseCert('7','','0');if (ret.resultCode == '0') { rtn = ret.parseCert;} $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //设备唯一标识符
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn ='';var ret =ggzyPKI.getKeySN();if (ret.resultCode == '0') { rtn = ret.keySN;}$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //使用者密钥标识符CK
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //有效期YXQ
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var rtn=''; var ret = ggzyPKI.parseCert('4','','1');if (ret.resultCode == '0') { rtn = ret.parseCert;} $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //签章信息
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {" +
                    "try{ var res = sendAjaxData2(\"NSNscSealListAsJson\", \"GET\", \"\", undefined);" +
                    "if(res.length==2&&res[0]==\"0\"){" +
                    "var qzlist = JSON.parse(decode64(res[1]));" +
                    "if(qzlist['SealList']=='')return '';" +
                    "var qzinfo='';" +
                    "qzlist.SealList.forEach(seal => {" +
                    "if(qzinfo!='')qzinfo+='|||'+seal.SealID+'-'+seal.SealName+'@@@'+GetQZInfo(seal.SealID);" +
                    "else qzinfo+=seal.SealID+'-'+seal.SealName+'@@@'+GetQZInfo(seal.SealID);});" +
                    "return qzinfo;}else callback('');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                //数据签名
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var rtn  = ''; var ret = ggzyPKI.pkcs1(OrgData);if (ret.resultCode == '0') { rtn = ret.signData;}$$('[PID]OrgData').value=OrgData;$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //数据验签 
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return true;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                //数据加密
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var rtn  = ''; var enccert='';var retenccert = ggzyPKI.parseCert('7','','0');if (retenccert.resultCode == '0') { enccert = retenccert.parseCert;} if(enccert==''||enccert==undefined){return '';}var ret = ggzyPKI.encryptSessionKeyEx(OrgData,enccert);if (ret.resultCode == '0') { rtn = ret.encryptSessionKey;} return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                //数据解密
                sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{ var rtn =''; var ret = ggzyPKI.decryptStr(JiaMiData); if (ret.resultCode == '0') {rtn = ret.decryptStr; } return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                //颁发者
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{var rtn=''; var ret = ggzyPKI.parseCert('2','','1');if (ret.resultCode == '0') { rtn = ret.parseCert;}return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                //密码缓存
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                //计算GXHash
                sb.AppendLine("EpCaObj.prototype.ComputeHashGX = function (FilePath) { try{var rtn =''; var ret = ggzyPKI.computeHash(FilePath); if(ret.code =='0') rtn = ret.digest;return rtn;}catch(ex){ThrowEx('获取文件hash失败，请检查驱动是否装好!');}}");
                //组织机构代码证
                sb.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{ var ret =ggzyPKI.getCertInfo('',6); return ret.certinfo;}catch(ex){ThrowEx('获取组织机构代码证失败，请检查锁是否插好!');}}");
                //新增：自动判断风格
                sb.AppendLine("function GetCAType(){try{ var ret =ggzyPKI.getCAType(); return ret.caType;  }catch(ex){ThrowEx('获取CA类型失败!');}}");

                // Fetches one seal's image by POSTing SealId to NSNscSealInfoAsJson. As with the
                // list call, success is a two-element response whose first element is "0" and
                // whose second is base64 JSON read through decode64. QianZhangInfo calls this once
                // per seal, so N seals cost N+1 requests, and a failed request adds an empty image
                // to the joined string.
                sb.AppendLine("function GetQZInfo(sealid) { var res = sendAjaxData2(\"NSNscSealInfoAsJson\", \"POST\", \"SealId=\" + sealid, undefined); if (res.length == 2 && res[0] == \"0\") { var qzinfo = JSON.parse(decode64(res[1]))['SealInfo'][0]['Image']; return qzinfo; } return '';}");
            }
            return sb;



        }

        /// <summary>
        /// 客户端对象获取
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Emits the two hidden ActiveX object tags only for IE agents; for chrome and firefox
            // agents the builder comes back empty. The ids must match the GXCAgKey and PdfSealCtrl
            // names the IE script looks up, and the first CLSID is the same one the server side
            // instantiates.
            StringBuilder sb = new StringBuilder();
            if (HttpContext.Current.Request.UserAgent.ToLower().Contains("chrome") || HttpContext.Current.Request.UserAgent.ToLower().Contains("firefox"))
            {
                IsIEBrowser = false;
            }
            else
            {
                IsIEBrowser = true;
            }

            if (IsIEBrowser)
            {
                //加载DLL
                sb.AppendLine("<object classid='clsid:D307DD68-2D7E-4EDE-943D-7A59C839740C' height='0' width='0' id='GXCAgKey' ></object>");
                sb.AppendLine("<object classid='clsid:6F6DCF15-17D5-4C0F-A44D-4693EEA30C0F' height='0' width='0' id='PdfSealCtrl'  ></object>");//盖章
            }
            return sb;
        }

        /// <summary>
        /// 动态组件的名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }




        //证书类型
        public override string ZhengShuType()
        {
            return "2";
        }

        //新增：加载JS函数
        public override StringBuilder EpClientJS4JS()
        {
            // Emits script tags only for the script-API path, so IE agents get an empty builder.
            // ApplicationPath is stripped of trailing slashes and one slash is added back: "/"
            // becomes "/", and "/app" becomes "/app/". This avoids a doubled slash where the path
            // meets "JavaScript/".
            StringBuilder sb = new StringBuilder();
            if (HttpContext.Current.Request.UserAgent.ToLower().Contains("chrome") || HttpContext.Current.Request.UserAgent.ToLower().Contains("firefox"))
            {
                IsIEBrowser = false;
            }
            else
            {
                IsIEBrowser = true;
            }
            

            if (!IsIEBrowser)//谷歌和火狐使用api形式
            {
                string ApplicationPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
                sb.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/ggzy-client-kits.umd.js\"></script>");
                sb.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/gxjs/Constants.js\"></script>");
                sb.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/gxjs/BrivetorNetSeal-jsAgent.js\"></script>");
                sb.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/gxjs/INSReader.js\"></script>");
                sb.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/gxjs/jsgxNetSeal-jsAgent.js\"></script>");
                sb.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/gxjs/MD5Util.js\"></script>");
                sb.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/gxjs/NetSealClientCNGAgent.js\"></script>");
            }
            return sb;
        }

        #endregion

        /// <summary>
        /// Reads the key serial through a temporary driver instance. The current gxCAObj is saved,
        /// replaced for the call and restored in finally, so the instance other methods use is the
        /// same afterwards even when creation or the call throws. Any failure returns "".
        /// </summary>
        public override string GetDeviceNum()
        {
            object previous = gxCAObj;
            try
            {
                Type gxCAObjType = Type.GetTypeFromCLSID(new Guid("D307DD68-2D7E-4EDE-943D-7A59C839740C"));
                gxCAObj = Activator.CreateInstance(gxCAObjType);
                return gxCAObj.GetType().InvokeMember("GGZY_GetKeySN",
                                   BindingFlags.InvokeMethod,
                                   null,
                                    gxCAObj, null).ToString();
            }
            catch
            {
                return "";
            }
            finally
            {
                gxCAObj = previous;
            }
        }


        /// <summary>
        /// 检查pin码是否正确
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            return 1;
        }

        /// <summary>
        /// Creates the driver on first use when CAInit has not run. Convert.ToUInt16 rejects a CA
        /// type that is negative, above 65535 or not numeric by throwing, and nothing here catches
        /// it, so the exception reaches the caller.
        /// </summary>
        public override int GetCerType()
        {
            if (gxCAObj == null)
            {
                Type gxCAObjType = Type.GetTypeFromCLSID(new Guid("D307DD68-2D7E-4EDE-943D-7A59C839740C"));
                gxCAObj = Activator.CreateInstance(gxCAObjType);
            }
            return Convert.ToUInt16(gxCAObj.GetType().InvokeMember("GGZY_GetCAType",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, null));
        }

        /// <summary>
        /// 是否进行证书公钥检查
        /// </summary>
        /// <returns></returns>
        public override bool IsNeedCheckCertEncrypt()
        {
            // Returning false makes IsCheckZBCert skip CheckZBRCerType, because the &&
            // short-circuits.
            return false;
        }

        /// <summary>
        /// 对文件进行加密
        /// </summary>
        /// <param name="strFileName">原文件路径</param>
        /// <param name="saveFileName">加密后文件名称</param>
        /// <returns>加密后的SK</returns>
        public string EncryptFile(string strFileName, string saveFileName = "")
        {
            // Encrypts strFileName with a session key generated by the driver and returns that
            // key, or "" on failure. The output is written to the application base directory as
            // saveFileName, defaulting to outparam_jiami.xml, and the builders later read it back
            // by that same path, so the names must agree. A stale output is deleted first so that
            // the File.Exists test after encryption can only pass for a file this call wrote.
            // Exceptions are not caught here.
            ShowLog("开始文件加密");
            string curdir = AppDomain.CurrentDomain.BaseDirectory;
            string name = "outparam_jiami.xml";
            if (!string.IsNullOrEmpty(saveFileName))
            {
                name = saveFileName;
            }
            string strResultFileName = curdir + name;
            if (File.Exists(strResultFileName))
            {
                File.Delete(strResultFileName);
            }

            // Success needs both a "true" reply, in any case, and the output file on disk. Only
            // then is GGZY_GetSessionKey asked for the key of the encryption that just ran on this
            // same driver object, so no other driver call should come between the two.
            if (gxCAObj.GetType().InvokeMember("GGZY_EncryptFileBySessionKey",
                                  BindingFlags.InvokeMethod,
                                  null,
                                  gxCAObj, new object[] { strFileName, strResultFileName }).ToString().ToUpper().Equals("TRUE") && File.Exists(strResultFileName))
            {
                ShowLog("开始获取会话秘钥");
                string ret = gxCAObj.GetType().InvokeMember("GGZY_GetSessionKey",
                                   BindingFlags.InvokeMethod,
                                   null,
                                   gxCAObj, null).ToString();
                ShowLog("开始获取会话秘钥");
                return ret;
            }
            return "";
        }

        /// <summary>
        /// 从文件中解析文件的SK
        /// </summary>
        /// <param name="m_FileNameAnalizing">需要解析的包含SK的文件</param>
        /// <returns>文件解析出的SK,如果为空则表示没有获取到SK或者解析该文件不包含SK</returns>
        public static string ParseFileSessionKey(string m_FileNameAnalizing)
        {
            // Reads four bytes of type, four bytes of key length n, then n key bytes, decoding
            // both integers with BitConverter in the machine's byte order. The n bytes are
            // returned as base64; for n = 128 the result has 4 × ceil(128/3) = 172 characters. An
            // empty path, an unknown type, or any exception such as a missing file or a negative
            // length returns "".
            string sessionKey = "";

            if (string.IsNullOrEmpty(m_FileNameAnalizing))
            {
                return sessionKey;
            }

            FileStream fs = null;
            BinaryReader br = null;
            try
            {
                fs = File.OpenRead(m_FileNameAnalizing);
                br = new BinaryReader(fs);
                int intByteName = 4;

                // 读授权码类型
                int nType;
                byte[] byInt = new byte[intByteName];
                br.Read(byInt, 0, intByteName);
                nType = BitConverter.ToInt32(byInt, 0);
                if (nType != FLAG_FILE_RSA && nType != FLAG_FILE_SM2)
                {
                    // 不支持的授权码类型
                    return sessionKey;
                }

                br.Read(byInt, 0, intByteName);
                int nSKLen = BitConverter.ToInt32(byInt, 0);
                // sessionkey数据
                byte[] pSKData;
                pSKData = new byte[nSKLen];
                br.Read(pSKData, 0, nSKLen);

                string strSK = Convert.ToBase64String(pSKData);
                return strSK;
            }
            catch (Exception)
            {
                return sessionKey;
            }
            finally
            {
                if (br != null)
                {
                    // Closing the reader also closes the underlying FileStream, so the Close on fs
                    // that follows finds it already closed and has no further effect.
                    br.Close();
                    br = null;
                }
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
            }
        }

        /// <summary>
        /// 获取签名、验签测试数据
        /// </summary>
        /// <returns>数据原文、数据公钥、数据签名值</returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            
            // Returns the same three values on every call: original data, a certificate, and a
            // signature over that data. The three values belong together, so changing one of them
            // alone breaks the set. Callers look the entries up by these Chinese keys.
            return new Dictionary<string, string>()
            {
                {"数据原文","MQ==" }, //字符串1的BASE64编码
                {"数据公钥","MIIFvTCCBKWgAwIBAgIMd6YAAAAAAuaYc23nMA0GCSqGSIb3DQEBCwUAMH4xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsZ/oi4/nnIExEjAQBgNVBAcMCeWNl+S6rOW4gjEaMBgGA1UECgwR5rGf6IuP55yB5Zu95L+hQ0ExGDAWBgNVBAsMD+WuieWFqOWnlOWRmOS8mjERMA8GA1UEAwwIR1hDQV9SU0EwHhcNMTkwNTA5MTAzNTIxWhcNMjQwNjAyMTYwMDAwWjCCAVoxETAPBgNVBC0MCGVudENlcnQyMR4wHAYJKoZIhvcNAQkBFg90ZXN0M0BlbWFpbC5jb20xHjAcBgNVBAoMFeWNl+S6rOW4guWFrOWFsei1hOa6kDEbMBkGA1UEKgwSMjIyMjIyMjIyMjIyMjIyMjIyMRgwFgYDVQQfDA81NTU1NTU1NTU1NTU1NTUxGjAYBgNVBAEMETQ0NDQ0NDQ0NDQ0NDQ0NDQ0MRswGQYDVQQPDBIzNDEyMjQxOTkyMDEwMjg0NTUxEjAQBgNVBBoMCem8k+alvOWMujESMBAGA1UEBwwJ5Y2X5Lqs5biCMRIwEAYDVQQIDAnmsZ/oi4/nnIExCzAJBgNVBAYTAkNOMQwwCgYDVQRYDAMwMDExDDAKBgNVBAsMAzAwNDEwMC4GA1UEAwwndGVzdOS8geS4mua1t+azsDAwM1JTQTEwMjQo5ZCr57+U5pmf77yJMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC7psh3qYDYWw4HUJ+lSqyUM9Zi4UbWht3b//MwKlMoF58a26VNcxQ02a01pPIQREgNU0pjCoj9jUYRdZEXiFdpEg34VXNRwSYdjmTMxiXAOKDheIEgc5d/tEByCXrwUwREFtyDVt7i+AihCwIwcjGtTpmxk9D0+9aKWCsqO2t+xQIDAQABo4IB3zCCAdswEQYJYIZIAYb4QgEBBAQDAgCAMAsGA1UdDwQEAwIAwDAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYDVR0TBAUwAwEBADAfBgNVHSMEGDAWgBTiKsZTsYvTmY4PToMp8PPN5w/fRjCBpwYDVR0fBIGfMIGcMIGZoIGWoIGThoGQbGRhcDovLzE4MC45Ni4xMy4yMDA6Mzg5L0NOPUdYQ0FfUlNBLENOPUdYQ0FfUlNBLCBPVT1DUkxEaXN0cmlidXRlUG9pbnRzLCBvPWd4Y2E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MIGhBggrBgEFBQcBAQSBlDCBkTCBjgYIKwYBBQUHMAKGgYFsZGFwOi8vMTgwLjk2LjEzLjIwMDozODkvQ049R1hDQV9SU0EsQ049R1hDQV9SU0EsIE9VPWNBQ2VydGlmaWNhdGVzLCBvPWd4Y2E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwHQYDVR0OBBYEFFd3I18hl5glBhG0LKMVNEobQihWMA0GCSqGSIb3DQEBCwUAA4IBAQAT3CtuXxbZ9yZ3iP+Nr8bzdYzQSYzFWofKqscA8exdL/n15BsO68PWwBDHCOQURqN2K+L1YRWrQoGdcjzA4KxDdf2FLQ+jO6Xzb7gc+0DDlRAbhCZfi+UMuRUtaXZhnaSoFpXRJcc+/O/Si9USYWkcd8VDM6TLP+0X/s7HWojujr/tOyvQSsPelbiNnW4BM4wonEz2yM2qoUiIRnyltPJF6p1qDi3lWgudxtv/Uu/KJDqOjZKDmLe+hLTKjsNhBtfjNWQJ20EDvVSrHm6JWr/rOFHy4Cw4dkxwsWMyoImt2/HL3MozwjOMGGmKaVJ4cZ9qdQV6TnlVtVlu6Ye0k4Gn"},
                {"数据签名值","k5eJhq3Q8ExTTCgPXA8rD+DX/VB7ItqVC++K/2IeKDJIcWtq/FcHmIISFG0Ev9ZtcTT+7w5yOLaqeCAkk8izrOSiFtigBf6W4IG8Qeir8pURmE4EpNUfQwRsIdeKj4Gu3FCy7WJtrVKCwH/Dpayb2YejizXa3qKoPAfc7g4c2Ag="},//字符串1签名后的数据
                
            };
        }

        /// <summary>
        /// Builds a bid file from one source file, with plain-text fields. The source is encrypted
        /// first, producing the session key and outparam_jiami.xml; hashes are then taken, the key
        /// is wrapped according to intCryptType, and only after that is the output opened and
        /// written node by node through Write. Returns "1" on success, a TC80xx code for a specific
        /// failed check, or "0" for an unsupported CA type or any exception. Unlike
        /// CreateLastTBFile_3DES, it has no issuer-certificate check, no subject comparison and no
        /// final decrypt-and-verify pass, and it adds a CADanWei node.
        /// </summary>
        public override string CreateLastTBFile(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
        {
            try
            {
                string strFilePath = strOrgFilePath;

                ShowLog("江苏国信互联互通个性化生成");

                ShowLog("准备判断文件是否有效");
                ShowLog("投标文件路径：\r\n" + strFilePath);
                string Base64Cert = "";
                string SignCert = "";

                #region 判断参数有效性
                // TC8000 is returned for an empty source or output path, TC8001 when nDigest is
                // outside 0–1, and TC8002 when the tender issuer's certificate file is missing.
                // All three checks run before anything is encrypted or written.
                if (string.IsNullOrEmpty(strFilePath) ||
                    string.IsNullOrEmpty(strTBFilePath))
                {
                    return ("TC8000");
                }

                ShowLog("准备判断nDigest是否有效");
                if (nDigest < 0 || nDigest > 1)
                {
                    return ("TC8001");
                }

                if (!File.Exists(strCertPath))
                {
                    ShowLog("招标人加密证书不存在，加密失败！");
                    return ("TC8002");
                }
                // The tender issuer's certificate is reduced to one base64 line for the
                // ZBREncryptPublicKey node. The key-wrapping steps below pass strCertPath to
                // GetEncryptSK, which reads the file again itself.
                string strZBBase = File.ReadAllText(strCertPath);
                strZBBase = strZBBase.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");
                #endregion

                #region 加密文件
                ShowLog("准备生成加密文件的会话秘钥");
                // No name is passed, so the output is outparam_jiami.xml in the base directory,
                // the same file that is read back for the Cryptograph node. A failed encryption
                // returns "", and that empty key is what the hash and wrapping steps below then
                // receive.
                string SKStr = EncryptFile(strOrgFilePath);
                #endregion

                #region 计算hash
                ShowLog("准备生成SKhash");
                string skHash = ComFunction.HashStringNew(SKStr);
                ShowLog("准备生成不加密投标文件hash");

                //强制使用SHA-1
                AlvorioCAType.EpCreateTBFileHashMode eHashMode = AlvorioCAType.EpCreateTBFileHashMode.SHA1;
                FileStream fsOrg = new FileStream(strFilePath, FileMode.Open, FileAccess.Read);

                // OrgHash later joins the session-key hash and this SHA-1 hash of the unencrypted
                // source with "★★★", so both are computed before anything is written.
                string strHashV2 = ComFunction.Hash(fsOrg, eHashMode);
                fsOrg.Close();
                #endregion

                CABase.UpdateProgressBar("准备SK....", 5);

                ShowLog("准备生成加密后SK");
                string enSkBase64 = "";
                
                // The cast keeps only the low 16 bits before the value is stored back in the int;
                // for example 65537 becomes 1. The branch tests below compare against short enum
                // values.
                intCryptType = (short)intCryptType;
                ShowLog("标书生成采用加密次数为" + intCryptType.ToString());

                // CertContent.txt under the startup folder is deleted before the certificates are
                // read, so any copy that exists afterwards was written during this run. A failed
                // delete stops the build with TC8005.
                string strPath = Application.StartupPath + "\\NorvoBex\\CertContent.txt";
                try
                {
                    if (File.Exists(strPath))
                    {
                        File.Delete(strPath);
                    }
                }
                catch (Exception)
                {

                    ShowLog("删除CertContent.txt失败,生成投标文件失败");
                    return ("TC8005");

                }


                // The token's encryption certificate is saved as a .cer file by GeneralEncryTBRCer
                // because GetEncryptSK only accepts a path. An empty result leads to TC8011 in the
                // branches that use the bidder's certificate.
                Base64Cert = GetCertEncrypt();
                string strBaseEncryptSignCert = GeneralEncryTBRCer(Base64Cert);

                #region 获取使用者信息
                SignCert = GetCertConext();
                ShowLog("本次使用签名证书为:" + SignCert);
                string strGetEncryptCert = GetCertContent(SignCert, AlvorioCAType.X509Struct.SERIALNUMBER);

                string tbr_cert_sn = GetCertSN();
                string catype = GetCertSKID().ToString();
                // Only driver types "0" and "3" go on; GetCertSKID's failure value "-1" also ends
                // the build here, with "0".
                if (!catype.Equals("0") && !catype.Equals("3"))
                {
                    ShowLog("当前CA证书类型为" + catype + "，不支持此类锁，请检查CA锁");
                    return "0";
                }

                // For example, type "3" gives "3403" and type "0" gives "3400"; this becomes the
                // dt attribute of FileGLGuid.
                string dwlb = "340" + catype;
                // When IsNeedCheckGetCertSN is true, the serial parsed from the signing
                // certificate must equal the driver's serial once spaces are removed and case is
                // ignored, so "0A 1B" matches "0a1b". A mismatch returns TC8006.
                if (IsNeedCheckGetCertSN() && strGetEncryptCert.Replace(" ", "").ToUpper() != tbr_cert_sn.Replace(" ", "").ToUpper())
                {
                    ShowLog("签名证书中还原出的签名证书序列号为：" + strGetEncryptCert + "\r\n" + "通过CA接口获取到的签名证书序列号为：" + tbr_cert_sn);
                    return ("TC8006");
                }
                #endregion


                // Key wrapping by intCryptType. OnlyNet wraps with the issuer's certificate file
                // only. OnlyLocal wraps with the bidder's .cer and decrypts it with the token to
                // check. NetLocal wraps with the issuer, then the bidder, and checks that the
                // outer layer decrypts to the inner one. LocalNet wraps with the bidder, checks,
                // then adds the issuer layer. The round-trip check is applied only to bidder
                // layers, since GetDecryptSK decrypts with the token. A value that matches no
                // branch leaves enSkBase64 empty.
                if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.OnlyNet)
                {
                    ShowLog("采用招标人证书1重加密");
                    enSkBase64 = GetEncryptSK(SKStr, strCertPath);

                    if (string.IsNullOrEmpty(enSkBase64))
                    {
                        ShowLog("招标人证书公钥加密失败");
                        return ("TC8010");
                    }
                }
                else if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.NoEncrypt)
                {
                    // NoEncrypt hands the whole build to CreateLastTBFileNoEnCryt and returns its
                    // result, so none of the writing below runs.
                    return CreateLastTBFileNoEnCryt(strOrgFilePath, strTBFilePath, strCertPath, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strFileType, strSoftVersion);

                }
                else if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.OnlyLocal)
                {
                    ShowLog("采用投标人证书1重加密");
                    ShowLog("本次加密使用投标人证书公钥为：" + Base64Cert);
                    if (string.IsNullOrEmpty(strBaseEncryptSignCert))
                    {
                        ShowLog("生成用于加密证书公钥失败");
                        return ("TC8011");
                    }
                    enSkBase64 = GetEncryptSK(SKStr, strBaseEncryptSignCert);

                    ShowLog("准备进行对一次加密SK后的数据进行解密");
                    // The round trip must give back exactly SKStr; otherwise the build stops with
                    // TC8012.
                    if (GetDecryptSK(enSkBase64) != SKStr)
                    {
                        ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                        return ("TC8012");
                    }
                }
                else if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.NetLocal)
                {
                    ShowLog("采用先招标人加密，然后投标人加密 的2重方式");

                    // The chained assignment keeps the inner, issuer-wrapped layer in
                    // enSKBase64_first so that decrypting the bidder layer can be compared with it
                    // at TC8012.
                    string enSKBase64_first = enSkBase64 = GetEncryptSK(SKStr, strCertPath);

                    if (string.IsNullOrEmpty(enSkBase64))
                    {
                        ShowLog("招标人证书公钥加密失败");
                        return ("TC8010");
                    }

                    #region 准备是否生成的标书文件
                    ShowLog("本次加密使用投标人证书公钥为：" + Base64Cert);

                    if (string.IsNullOrEmpty(strBaseEncryptSignCert))
                    {
                        ShowLog("生成用于加密证书公钥失败");
                        return ("TC8011");
                    }
                    enSkBase64 = GetEncryptSK(enSkBase64, strBaseEncryptSignCert);

                    ShowLog("准备进行对第二次加密SK后的数据进行解密");
                    if (GetDecryptSK(enSkBase64) != enSKBase64_first)
                    {
                        ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                        return ("TC8012");
                    }

                    #endregion
                }
                else if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.LocalNet)
                {
                    string enSK_2less;
                    enSK_2less = "";
                    ShowLog("采用先投标人加密，然后招标人加密 的2重方式");

                    #region 投标人加密
                    ShowLog("本次加密使用投标人证书公钥为：" + Base64Cert);
                    if (string.IsNullOrEmpty(strBaseEncryptSignCert))
                    {
                        ShowLog("生成用于加密证书公钥失败");
                        return ("TC8011");
                    }
                    enSkBase64 = GetEncryptSK(SKStr, strBaseEncryptSignCert);
                    enSK_2less = enSkBase64;
                    ShowLog("准备进行对第一次投标人加密SK后的数据进行解密");
                    // The bidder layer is checked before the issuer layer is added on top, because
                    // after the outer wrap GetDecryptSK would be handed the issuer's layer
                    // instead.
                    if (GetDecryptSK(enSK_2less) != SKStr)
                    {
                        ShowLog("对第一次投标人加密SK后的数据进行解密后数据与源数据不一致，生成投标文件失败");
                        return ("TC8012");
                    }
                    #endregion

                    #region 招标人加密
                    enSkBase64 = GetEncryptSK(enSkBase64, strCertPath);

                    if (string.IsNullOrEmpty(enSkBase64))
                    {
                        ShowLog("招标人证书公钥加密失败");
                        return ("TC8010");
                    }

                    #endregion
                }


                CABase.UpdateProgressBar("原文数据加密中，请稍候....", 10);
                string strLogPath = string.Format("准备打开要创建的投标文件");
                ShowLog(strLogPath);
                // Any existing output is removed first; a failed delete returns TC8013 before
                // Write is opened.
                if (File.Exists(strTBFilePath))
                {
                    ShowLog("投标文件存在，先删除！");
                    try
                    {
                        File.Delete(strTBFilePath);
                    }
                    catch (Exception e)
                    {
                        ShowLog("删除失败");
                        ShowLog("生成投标文件失败" + e.Message + "\r\n" + e.StackTrace);
                        return ("TC8013");
                    }
                }
                // Write is the shared field that every node writer uses. FileMode.Create also
                // truncates a file that may have reappeared since the delete. The nodes below are
                // written in a fixed order.
                Write = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);

                ShowLog("准备写入头部");
                #region 写入头部
                WriteFileStr(Write, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(Write, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                #endregion

                #region 写入UseZBFileGuid
                WriteXMLNode(Write, "UseZBFileGuid", TBFileGuid);
                #endregion

                #region 写入FileGLGuid
                // This attribute form goes through the private WriteXMLNode below, which writes
                // through the Write field. dt carries the dwlb value, and ct carries the narrowed
                // crypt type as decimal text, for example "3" for type 3.
                WriteXMLNode("FileGLGuid ", FileGLGuid, new Dictionary<string, string>() { 
                                {"dt",dwlb},//打开CA类型
                                {"ct",intCryptType+""},//加密方式 
                                {"ht","0"},//数字信封完整性校验 
                                {"bt","0"},//加密对象数量 
                                {"xv","3.0"},//电子签名的生成格式 
                                {"ic","1"},//数字信封的打开方式 
                                {"bhn",""} //标段号
                             });
                #endregion

                #region 写入UserIdentifier
                ShowLog("写入UserIdentifier");
                // UserIdentifier records the driver's serial, the same value that was compared
                // with the serial parsed from the signing certificate.
                WriteXMLNode(Write, "UserIdentifier", tbr_cert_sn); // 编辑器使用的证书SN
                #endregion

                #region 写入原始投标文件加密内容Cryptograph
                strLogPath = string.Format("准备写入原始投标文件加密内容Cryptograph");
                ShowLog(strLogPath);
                WriteFileStr(Write, "<Cryptograph>");
                string curdir = AppDomain.CurrentDomain.BaseDirectory;
                // This path must match the default name EncryptFile used above, because the
                // Cryptograph content is read back from the file that call wrote.
                string DLLPath = curdir + "outparam_jiami.xml";
                string EnFileBase64 = file2base64(DLLPath);
                // Base64 is ASCII, so the UTF-8 byte count equals the string length. The text goes
                // straight to the stream without ReplaceXmlSpc, and base64 contains no characters
                // that need escaping.
                Write.Write(Encoding.UTF8.GetBytes(EnFileBase64), 0, Encoding.UTF8.GetByteCount(EnFileBase64));
                WriteFileStr(Write, "</Cryptograph>\r\n");
                CABase.UpdateProgressBar("正在生成其他信息，请稍候.... 90%", 90);
                #endregion

                #region 写入原始投标文件数字签名TBFileDigitalSignal
                strLogPath = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal");
                ShowLog(strLogPath);

                CABase.UpdateProgressBar("正在对原文进行签名，请稍候.... 92%", 92);
                ShowLog("签名文件路径：\r\n" + strFilePath);
                // SignFile signs the unencrypted source. The same signature text is also hashed
                // into ETBFileDigitalSignalHash and folded into CheckNo, so all three come from
                // this one value.
                string strSignFile = SignFile(strFilePath, nDigest);

                WriteXMLNode(Write, "TBFileDigitalSignal", strSignFile);
                #endregion

                #region 签名字符串hash
                string strSignFileStrHash = ComFunction.HashString(strSignFile);
                WriteXMLNode(Write, "ETBFileDigitalSignalHash", strSignFileStrHash);
                #endregion
				// ZBREncryptPublicKey
				WriteXMLNode("ZBREncryptPublicKey", strZBBase, new Dictionary<string, string>()
					{
					{"CAType","340"}
				});
				
				// TBREncryptPublicKey
				WriteXMLNode("TBREncryptPublicKey", Base64Cert, new Dictionary<string, string>()
                {
                    {"CAType","340"}
                });
                //写入使用者签名证书
                WriteXMLNode(Write, "TBRPublicKey", SignCert);
                //写入数字信封
                WriteXMLNode(Write, "DigitalEnvelope", enSkBase64);
                //数字信封hash
                string enSkBase64Hash = ComFunction.HashString(enSkBase64);
                // Each *Hash node hashes the exact text written in its partner node, here the
                // wrapped key. A value changed without its hash no longer matches it.
                WriteXMLNode(Write, "EDigitalEnvelopeHash", enSkBase64Hash);
                //写入标段编号
                WriteXMLNode(Write, "BiaoDuanNo", strBiaoDuanNo);
                //写入标段名称
                WriteXMLNode(Write, "BiaoDuanName", strBiaoDuanName);
                //写入操作者单位名称
                string optUnitName = GetCertUnitName();
                WriteXMLNode(Write, "UnitName", optUnitName);
                //写入操作时间
                string CreateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(Write, "CreateData", CreateTime);
                // MachineKeyHash hashes CreateTime followed by the machine key. VersionHash and
                // SoftVersionHash use the same CreateTime prefix, so all three depend on the
                // second-resolution timestamp written in CreateData.
                strLogPath = GetCurrentMachineKey();
                WriteXMLNode(Write, "MachineKey", strLogPath);
                strLogPath = CreateTime + strLogPath;
                strLogPath = ComFunction.HashString(strLogPath);
                WriteXMLNode(Write, "MachineKeyHash", strLogPath);

                WriteXMLNode(Write, "Version", strVersion);
                strLogPath = CreateTime + strVersion;
                strLogPath = ComFunction.HashString(strLogPath);
                WriteXMLNode(Write, "VersionHash", strLogPath);

                //写入原始投标文件hash值
                string enOrgHashs = skHash + "★★★" + strHashV2;

                // Session-key hash first, then the SHA-1 hash of the source file, separated by
                // "★★★"; a reader splits on that marker to get both parts.
                WriteXMLNode(Write, "OrgHash", enOrgHashs);

                CABase.UpdateProgressBar("正在对密文进行Hash，请稍候.... 94%", 94);

                // Ehash is the hash of the Cryptograph text exactly as written, that is, of the
                // base64 string rather than the binary encrypted file.
                string TbFileHash = ComFunction.HashString(EnFileBase64);
                WriteXMLNode(Write, "Ehash", TbFileHash);

                WriteXMLNode(Write, "SoftName", "示例软件");
                // 写入校验码，这个不是校验整个Tb文件的校验码，而是某些所需数据项的难以伪造的校验码。
                string checkNo;
                // CheckNo joins Ehash, the signature, the section number, the section name and the
                // unit name with underscores before encryption, so a change to any of those values
                // changes the stored check value.
                checkNo = TbFileHash + "_" + strSignFile + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_" + optUnitName + "_CHECKNO_KEY_PLACEHOLDER";

                string EncryptCheckNo = EncryptStr("CHECKNO_KEY_PLACEHOLDER", checkNo);
                WriteXMLNode(Write, "CheckNo", EncryptCheckNo);

                WriteXMLNode(Write, "FileType", strFileType);
                WriteXMLNode(Write, "SoftVersion", strSoftVersion);
                strLogPath = CreateTime + strFileType + strSoftVersion;
                strLogPath = ComFunction.HashString(strLogPath);
                WriteXMLNode(Write, "SoftVersionHash", strLogPath);
                // CADanWei stores GetCertSKID's result again, meaning the driver's CA type string
                // read a second time.
                WriteXMLNode(Write, "CADanWei", GetCertSKID());
                WriteFileStr(Write, "</TBFile>");

                Write.Flush();
                Write.Close();

                ShowLog("加密后投标文件已生成, 准备验证");

                CABase.UpdateProgressBar("正在验证加密证书，请稍候.... 95%", 95);

                CABase.UpdateProgressBar("加密文件生成完毕.... 100%", 100);

                return "1";
            }
            catch (Exception err)
            {
                ShowLog("*****生成投标文件失败, 出现异常*****\r\n" + err.StackTrace + "\r\n" + err.Message);
                return ("0");
            }
        }

        /// <summary>
        /// 生成投标时保存Ca锁的投标人通过证书公钥生成的加密证书
        /// </summary>
        /// <param name="str">投标人通过证书公钥生成的加密证书</param>
        /// <returns>返回证书文件路径</returns>
        private string GeneralEncryTBRCer(string str)
        {
            // Writes the base64 certificate text to StartupPath\NorvoBex\<serial>.cer and returns
            // that path. It returns "" for empty input or a failed delete. The X509Certificate2 is
            // built only to read SerialNumber for the file name, so text that will not parse
            // throws to the caller. The returned path goes to GetEncryptSK, which reads and
            // filters it like any other certificate file.
            if (str == "")
            {
                ShowLog("请选择投标人加密证书！");
                return "";
            }

            string tempArgs = "";
            // 确定用于存储的路径
            string CertPath = Application.StartupPath + "\\NorvoBex";
            // 这里是为了创建目录
            CommonCA.CreateDir(CertPath, false);

            X509Certificate2 x509cer = new X509Certificate2(Encoding.UTF8.GetBytes(str));
            string strCertSN = x509cer.SerialNumber;
            tempArgs = CertPath + "\\" + strCertSN + ".cer";
            try
            {
                if (File.Exists(tempArgs))
                {
                    File.Delete(tempArgs);
                }

            }
            catch (Exception)
            {
                ShowLog("删除cer失败,生成投标文件失败");
                return "";
            }

            //校验证书格式
            if (str.Substring(0, 27) != "-----BEGIN CERTIFICATE-----")
            {
                // Text that lacks the 27-character "-----BEGIN CERTIFICATE-----" prefix is wrapped
                // in PEM armour with Environment.NewLine breaks. Substring(0, 27) needs at least
                // 27 characters, and shorter text throws.
                str = "-----BEGIN CERTIFICATE-----" + System.Environment.NewLine + str + System.Environment.NewLine + "-----END CERTIFICATE-----";
            }
            // The file was just deleted, so FileMode.Append creates it fresh and the .cer holds
            // only this certificate.
            FileStream fs = File.Open(tempArgs, FileMode.Append, FileAccess.Write);
            byte[] bf = Encoding.UTF8.GetBytes(str);
            fs.Write(bf, 0, bf.Length);
            fs.Close();
            return tempArgs;
        }


        /// <summary>
        /// 将数据写入投标文件
        /// </summary>
        /// <param name="NodeName"></param>
        /// <param name="Value"></param>
        /// <param name="Attr"></param>
        private string WriteXMLNode(string NodeName, string Value, Dictionary<string, string> Attr = null)
        {
            // Escapes Value with ReplaceXmlSpc, then writes the open tag, the value and the close
            // tag followed by CRLF through WriteFileStr, so Write must already be open. Attributes
            // are written as key="value" pairs in dictionary order, with values as given. For
            // example, "ZBREncryptPublicKey" with {CAType: 340} gives <ZBREncryptPublicKey
            // CAType="340">…</ZBREncryptPublicKey>. The escaped value is returned.
            Value = ComFunction.ReplaceXmlSpc(Value);
            string tempData = "";
            if (Attr != null)
            {
                foreach (KeyValuePair<string, string> p in Attr)
                {
                    tempData = tempData + " " + p.Key + "=\"" + p.Value + "\"";
                }
                WriteFileStr("<" + NodeName + tempData + ">");
                WriteFileStr(Value);
                WriteFileStr("</" + NodeName + ">\r\n");
            }
            else
            {
                WriteFileStr("<" + NodeName + ">");
                WriteFileStr(Value);
                WriteFileStr("</" + NodeName + ">\r\n");
            }
            return Value;
        }

        /// <summary>
        /// 将字符串写入文件
        /// </summary>
        /// <param name="str"></param>
        private void WriteFileStr(string str)
        {
            // Encodes str as UTF-8 and appends it to the Write field; the builders open Write
            // before the first call and close it after the last.
            byte[] ss = Encoding.UTF8.GetBytes(str);
            Write.Write(ss, 0, ss.Length);
        }

        /// <summary>
        /// Output stream of the bid file being built. Each CreateLastTBFile variant assigns it with
        /// File.Open and closes it after writing &lt;/TBFile&gt;, and the private writers rely on
        /// it being open in between.
        /// </summary>
        private FileStream Write;

        /// <summary>
        /// 生成标书时，检查招制标人的证书格式
        /// </summary>
        /// <param name="strZBBase">招制标人的文件内容</param>
        /// <returns>返回检查结果</returns>
        private bool IsCheckZBCert(string strZBBase)
        {
            // Three gates on the tender issuer's certificate text. The optional type check must
            // pass, GetCertContent must be able to read a serial number, and, when IsCheckOverdue
            // is true, the NOTAFTER value must not be earlier than now. Any failed gate or
            // exception returns false, for example an expiry string that Convert.ToDateTime cannot
            // parse under the current culture; the callers map false to TC8003.
            try
            {
                //招标人证书类型检查
                if (IsNeedCheckCertEncrypt() && !CheckZBRCerType(strZBBase))
                {
                    return false;
                }
                //X509还原检查
                if (string.IsNullOrEmpty(GetCertContent(strZBBase, AlvorioCAType.X509Struct.SERIALNUMBER)))
                {
                    ShowLog("招标人证书X509还原序列号异常");
                    return false;
                }

                //检查是否过期
                if (IsCheckOverdue())
                {
                    string overTime = GetCertContent(strZBBase, AlvorioCAType.X509Struct.NOTAFTER);
                    if (string.IsNullOrEmpty(overTime))
                    {
                        ShowLog("证书X509获取有效期失败");
                        return false;
                    }
                    DateTime dtOverTime = Convert.ToDateTime(overTime);
                    // Compare returns a positive value only when now is later than the expiry, so
                    // a certificate that expires at exactly this instant still passes.
                    if (DateTime.Compare(DateTime.Now, dtOverTime) > 0)
                    {
                        ShowLog("招标人证书已过期");
                        return false;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                ShowLog("招标人证书X509转换异常" + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// 生成部分内容经3DES加密的投标文件
        /// </summary>
        /// <returns></returns>
        public override string CreateLastTBFile_3DES(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
        {
            // Builds a single-source bid file in which the identifying fields are 3DES-encrypted
            // with a key derived from the section number, then proves the file by decrypting it
            // and verifying the signature. The steps run in this order: argument checks,
            // issuer-certificate check, source encryption, certificate checks, key wrapping,
            // writing, the CertContent.txt comparison for the two-layer modes, and finally
            // DecryptFile plus FileVerify. Returns "1" only when that final verification succeeds.
            // TC80xx codes mark specific failed checks, and "0" covers exceptions and failed
            // verification.
            try
            {
                ShowLog("江苏国信互联互通个性化生成_3DES");
                ShowLog("函数：CreateLastTBFile,DLL:NorvoBex");
                ShowLog("准备判断文件是否有效");
                ShowLog("文件路径：\r\n" + strOrgFilePath);
                string SignCert = "";
                string Base64Cert = "";
                string strBaseEncryptSignCert = "";

                #region 判断参数有效性
                if (string.IsNullOrEmpty(strOrgFilePath) ||
                    string.IsNullOrEmpty(strTBFilePath))
                {
                    return ("TC8000");
                }

                ShowLog("准备判断nDigest是否有效");
                if (nDigest < 0 || nDigest > 1)
                {
                    return ("TC8001");
                }

                if (!File.Exists(strCertPath))
                {
                    ShowLog("招标人加密证书路径不存在，加密失败！");
                    return ("TC8002");
                }
                string strZBBase = File.ReadAllText(strCertPath);
                strZBBase = strZBBase.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");
                #endregion

                #region 招标人证书检查
                // Crypt types 0 and 1 skip IsCheckZBCert. Every other value must pass it, or the
                // build stops with TC8003.
                if (intCryptType != 0 && intCryptType != 1)
                {
                    if (!IsCheckZBCert(strZBBase))
                    {
                        return ("TC8003");
                    }
                }
                #endregion

                #region 加密文件
                ShowLog("准备生成原始SK");
                string SKStr = EncryptFile(strOrgFilePath);
                #endregion

                #region 计算hash
                ShowLog("准备生成SKhash");
                string skHash = ComFunction.HashStringNew(SKStr);
                ShowLog("准备生成不加密投标文件hash");

                //强制使用SHA-1
                AlvorioCAType.EpCreateTBFileHashMode eHashMode = AlvorioCAType.EpCreateTBFileHashMode.SHA1;
                FileStream fsOrg = new FileStream(strOrgFilePath, FileMode.Open, FileAccess.Read);

                string strHashV2 = ComFunction.Hash(fsOrg, eHashMode);
                fsOrg.Close();
                #endregion

                CABase.UpdateProgressBar("准备SK....", 5);

                ShowLog("准备生成加密后SK");
                string enSkBase64 = "";

                intCryptType = (short)intCryptType;
                ShowLog("标书生成采用加密次数为" + intCryptType.ToString());

                string strPath = Application.StartupPath + "\\NorvoBex\\CertContent.txt";
                try
                {
                    if (File.Exists(strPath))
                    {
                        File.Delete(strPath);
                    }
                }
                catch (Exception)
                {
                    ShowLog("删除CertContent.txt失败,生成投标文件失败");
                    return ("TC8005");
                }

                // As in CreateLastTBFile, the encryption certificate is saved as a .cer file so
                // that GetEncryptSK can wrap with it by path.
                Base64Cert = GetCertEncrypt();
                strBaseEncryptSignCert = GeneralEncryTBRCer(Base64Cert);

                #region 获取使用者信息
                SignCert = GetCertConext();
                ShowLog("本次使用签名证书为:" + SignCert);
                string strGetEncryptCert = GetCertContent(SignCert, AlvorioCAType.X509Struct.SERIALNUMBER);

                string tbr_cert_sn = GetCertSN();
                string catype = GetCertSKID().ToString();
                if (!catype.Equals("0") && !catype.Equals("3"))
                {
                    ShowLog("当前CA证书类型为" + catype + "，不支持此类锁，请检查CA锁");
                    return "0";
                }

                string dwlb = "340" + catype;
                if (IsNeedCheckGetCertSN() && strGetEncryptCert.Replace(" ", "").ToUpper() != tbr_cert_sn.Replace(" ", "").ToUpper())
                {
                    ShowLog("签名证书中还原出的签名证书序列号为：" + strGetEncryptCert + "\r\n" + "通过CA接口获取到的签名证书序列号为：" + tbr_cert_sn);
                    return ("TC8006");
                }
                #endregion

                #region 加密证书和签名证书单位名称是否一致
                // For every crypt type except -1, the subject read from the encryption certificate
                // must equal the subject read from the signing certificate. TC8007 or TC8008 is
                // returned when either subject cannot be read, and TC8009 when the two differ.
                if (intCryptType != -1)
                {
                    string strGetEncryptCorpName = GetCertContent(Base64Cert, AlvorioCAType.X509Struct.SUBJECT);
                    string strGetSignCorpName = GetCertContent(SignCert, AlvorioCAType.X509Struct.SUBJECT);
                    if (string.IsNullOrEmpty(strGetEncryptCorpName))
                    {
                        ShowLog("通过加密证书公钥返回单位名称异常！（证书格式/内容异常）");
                        return ("TC8007");
                    }
                    if (string.IsNullOrEmpty(strGetSignCorpName))
                    {
                        ShowLog("通过签名证书公钥返回单位名称异常！（证书格式/内容异常）");
                        return ("TC8008");
                    }

                    if (strGetEncryptCorpName != strGetSignCorpName)
                    {
                        ShowLog("加密证书与签名证书单位名称不一致，加密证书中还原出的单位名称为：" + strGetEncryptCorpName + "\r\n签名证书中还原出的单位名称为：" + strGetSignCorpName);
                        return ("TC8009");
                    }
                }
                #endregion

                if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.OnlyNet)
                {
                    ShowLog("采用招标人证书1重加密");
                    enSkBase64 = GetEncryptSK(SKStr, strCertPath);

                    if (string.IsNullOrEmpty(enSkBase64))
                    {
                        ShowLog("招标人证书公钥加密失败");
                        return ("TC8010");
                    }
                }
                else if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.NoEncrypt)
                {
                    return CreateLastTBFileNoEnCryt(strOrgFilePath, strTBFilePath, strCertPath, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strFileType, strSoftVersion);
                }
                else if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.OnlyLocal)
                {
                    ShowLog("采用投标人锁1重加密");
                    if (string.IsNullOrEmpty(strBaseEncryptSignCert))
                    {
                        ShowLog("生成用于加密证书公钥失败");
                        return ("TC8011");
                    }
                    enSkBase64 = GetEncryptSK(SKStr, strBaseEncryptSignCert);

                    ShowLog("准备进行对一次加密SK后的数据进行解密");
                    if (GetDecryptSK(enSkBase64) != SKStr)
                    {
                        ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                        return ("TC8012");
                    }
                }
                else if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.NetLocal)
                {
                    ShowLog("采用先招标人加密，然后投标人加密 的2重方式");

                    // If strBaseEncryptSignCert is empty here, GetEncryptSK takes its no-file
                    // branch for the second wrap and uses the token's encryption certificate read
                    // directly.
                    string enSKBase64_first = enSkBase64 = GetEncryptSK(SKStr, strCertPath);

                    if (string.IsNullOrEmpty(enSkBase64))
                    {
                        ShowLog("招标人证书公钥加密失败");
                        return ("TC8010");
                    }

                    enSkBase64 = GetEncryptSK(enSkBase64, strBaseEncryptSignCert);

                    ShowLog("准备进行对第二次加密SK后的数据进行解密");
                    if (GetDecryptSK(enSkBase64) != enSKBase64_first)
                    {
                        ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                        return ("TC8012");
                    }
                }
                else if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.LocalNet)
                {
                    string enSK_2less;
                    enSK_2less = "";
                    ShowLog("采用先投标人加密，然后招标人加密 的2重方式");

                    #region 投标人加密
                    // With an empty strBaseEncryptSignCert, GetEncryptSK takes its no-file branch
                    // and wraps with the token's encryption certificate read directly; the round
                    // trip is then checked against SKStr.
                    enSK_2less = enSkBase64 = GetEncryptSK(SKStr, strBaseEncryptSignCert);
                    ShowLog("准备进行对第一次投标人加密SK后的数据进行解密");
                    if (GetDecryptSK(enSK_2less) != SKStr)
                    {
                        ShowLog("对第一次投标人加密SK后的数据进行解密后数据与源数据不一致，生成投标文件失败");
                        return ("TC8012");
                    }
                    #endregion

                    #region 招标人加密
                    enSkBase64 = GetEncryptSK(enSkBase64, strCertPath);

                    if (string.IsNullOrEmpty(enSkBase64))
                    {
                        ShowLog("招标人证书公钥加密失败");
                        return ("TC8010");
                    }
                    #endregion
                }

                CABase.UpdateProgressBar("原文数据加密中，请稍候....", 10);
                string strLogPath = string.Format("准备打开要创建的投标文件");
                ShowLog(strLogPath);
                if (File.Exists(strTBFilePath))
                {
                    ShowLog("投标文件存在，先删除！");
                    try
                    {
                        File.Delete(strTBFilePath);
                    }
                    catch (Exception e)
                    {
                        ShowLog("删除失败");
                        ShowLog("生成投标文件失败" + e.Message + "\r\n" + e.StackTrace);
                        return ("TC8013");
                    }
                }

                #region 加密数据
                // The 3DES key is the MD5 of the section number, so an empty section number stops
                // the build with TC8016. This check runs after any older output has already been
                // deleted.
                if (string.IsNullOrEmpty(strBiaoDuanNo))
                {
                    ShowLog("标段编号不存在！！");
                    return ("TC8016");
                }
                // Every field passed through Encrypt3DES below uses this key, so a reader needs
                // the same section number to recover those fields. CheckNo and the hash nodes are
                // computed from the plaintext values.
                string EkeyStr = ComFunction.GetMD5(strBiaoDuanNo);
                #endregion

                Write = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);

                ShowLog("准备写入头部");
                #region 写入头部
                WriteFileStr(Write, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(Write, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                #endregion

                #region 写入UseZBFileGuid
                // Encrypted nodes are UseZBFileGuid, UserIdentifier, TBRPublicKey, BiaoDuanNo,
                // BiaoDuanName, UnitName, CreateData and MachineKey. FileGLGuid, both
                // encryption-certificate nodes, the envelope, the signature and every hash node
                // stay plain.
                WriteXMLNode_3DES(Write, "UseZBFileGuid", ComFunction.Encrypt3DES(TBFileGuid, EkeyStr));
                #endregion

                #region 写入FileGLGuid
                WriteXMLNode("FileGLGuid ", FileGLGuid, new Dictionary<string, string>() { 
                                {"dt",dwlb},//打开CA类型
                                {"ct",intCryptType+""},//加密方式 
                                {"ht","0"},//数字信封完整性校验 
                                {"bt","0"},//加密对象数量 
                                {"xv","3.0"},//电子签名的生成格式 
                                {"ic","1"},//数字信封的打开方式 
                                {"bhn",""} //标段号
                             });
                #endregion

                #region 写入UserIdentifier
                ShowLog("写入UserIdentifier");
                WriteXMLNode_3DES(Write, "UserIdentifier", ComFunction.Encrypt3DES(tbr_cert_sn, EkeyStr)); // 编辑器使用的证书SN
                #endregion

                #region 写入原始投标文件加密内容Cryptograph
                strLogPath = string.Format("准备写入原始投标文件加密内容Cryptograph");
                ShowLog(strLogPath);
                WriteFileStr(Write, "<Cryptograph>");
                string curdir = AppDomain.CurrentDomain.BaseDirectory;
                string DLLPath = curdir + "outparam_jiami.xml";
                string EnFileBase64 = file2base64(DLLPath);
                Write.Write(Encoding.UTF8.GetBytes(EnFileBase64), 0, Encoding.UTF8.GetByteCount(EnFileBase64));
                WriteFileStr(Write, "</Cryptograph>\r\n");
                CABase.UpdateProgressBar("正在生成其他信息，请稍候.... 90%", 90);
                #endregion

                #region 写入原始投标文件数字签名TBFileDigitalSignal
                strLogPath = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal");
                ShowLog(strLogPath);

                CABase.UpdateProgressBar("正在对原文进行签名，请稍候.... 92%", 92);
                ShowLog("签名文件路径：\r\n" + strOrgFilePath);
                string strSignFile = SignFile(strOrgFilePath, nDigest);

                WriteXMLNode(Write, "TBFileDigitalSignal", strSignFile);
                #endregion

                #region 签名字符串hash
                string strSignFileStrHash = ComFunction.HashString(strSignFile);
                WriteXMLNode(Write, "ETBFileDigitalSignalHash", strSignFileStrHash);
                #endregion

                // ZBREncryptPublicKey
                WriteXMLNode("ZBREncryptPublicKey", strZBBase, new Dictionary<string, string>()
                {
                    {"CAType","340"}
                });

                // TBREncryptPublicKey
                WriteXMLNode("TBREncryptPublicKey", Base64Cert, new Dictionary<string, string>()
                {
                    {"CAType","340"}
                });

                // The signing certificate is stored encrypted here, while the closing FileVerify
                // receives the plain SignCert held in memory.
                string SigncertbaseX = ComFunction.Encrypt3DES(SignCert, EkeyStr);
                //写入使用者签名证书
                WriteXMLNode_3DES(Write, "TBRPublicKey", SigncertbaseX);
                //写入数字信封
                WriteXMLNode(Write, "DigitalEnvelope", enSkBase64);
                //数字信封hash
                string enSkBase64Hash = ComFunction.HashString(enSkBase64);
                WriteXMLNode(Write, "EDigitalEnvelopeHash", enSkBase64Hash);
                //写入标段编号
                string BiaoDuanNo = ComFunction.Encrypt3DES(strBiaoDuanNo, EkeyStr);
                WriteXMLNode_3DES(Write, "BiaoDuanNo", BiaoDuanNo);
                //写入标段名称
                string BiaoDuanName = ComFunction.Encrypt3DES(strBiaoDuanName, EkeyStr);
                WriteXMLNode_3DES(Write, "BiaoDuanName", BiaoDuanName);
                //写入操作者单位名称
                string optUnitName = GetCertUnitName();
                string UnitName = ComFunction.Encrypt3DES(optUnitName, EkeyStr);
                WriteXMLNode_3DES(Write, "UnitName", UnitName);
                //写入操作时间
                string CreateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                string strCreateTime = ComFunction.Encrypt3DES(CreateTime, EkeyStr);
                WriteXMLNode_3DES(Write, "CreateData", strCreateTime);
                strLogPath = GetCurrentMachineKey();
                string strCurrentMackhine = ComFunction.Encrypt3DES(strLogPath, EkeyStr);
                WriteXMLNode_3DES(Write, "MachineKey", strCurrentMackhine);
                // MachineKeyHash hashes the plaintext time and machine key even though both are
                // stored encrypted, so checking it requires decrypting CreateData and MachineKey
                // first.
                strLogPath = CreateTime + strLogPath;
                strLogPath = ComFunction.HashString(strLogPath);
                WriteXMLNode(Write, "MachineKeyHash", strLogPath);

                WriteXMLNode(Write, "Version", strVersion);
                strLogPath = CreateTime + strVersion;
                strLogPath = ComFunction.HashString(strLogPath);
                WriteXMLNode(Write, "VersionHash", strLogPath);

                //写入原始投标文件hash值
                string enOrgHashs = skHash + "★★★" + strHashV2;

                WriteXMLNode(Write, "OrgHash", enOrgHashs);

                CABase.UpdateProgressBar("正在对密文进行Hash，请稍候.... 94%", 94);

                string TbFileHash = ComFunction.HashString(EnFileBase64);
                WriteXMLNode(Write, "Ehash", TbFileHash);

                WriteXMLNode(Write, "SoftName", "示例软件");
                // 写入校验码，这个不是校验整个Tb文件的校验码，而是某些所需数据项的难以伪造的校验码。
                string checkNo;
                checkNo = TbFileHash + "_" + strSignFile + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_" + optUnitName + "_CHECKNO_KEY_PLACEHOLDER";

                string EncryptCheckNo = EncryptStr("CHECKNO_KEY_PLACEHOLDER", checkNo);
                WriteXMLNode(Write, "CheckNo", EncryptCheckNo);

                WriteXMLNode(Write, "FileType", strFileType);
                WriteXMLNode(Write, "SoftVersion", strSoftVersion);
                strLogPath = CreateTime + strFileType + strSoftVersion;
                strLogPath = ComFunction.HashString(strLogPath);
                WriteXMLNode(Write, "SoftVersionHash", strLogPath);
                WriteFileStr(Write, "</TBFile>");

                Write.Flush();
                Write.Close();

                ShowLog("加密后投标文件已生成, 准备验证");

                CABase.UpdateProgressBar("正在验证加密证书，请稍候.... 95%", 95);

                strLogPath = string.Format("准备验证证书内容是否一致！");
                ShowLog(strLogPath);

                // Only the two-layer modes compare CertContent.txt, and only when the file exists.
                // Its text must equal the encryption certificate read earlier, or the build
                // returns TC8014; an exception while reading gives TC8015. The file was deleted
                // before the certificates were read, so any copy found here was written during
                // this run.
                if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.NetLocal || intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.LocalNet)
                {
                    try
                    {
                        ShowLog("文件路径：" + strPath);
                        if (File.Exists(strPath))
                        {
                            ShowLog("需要验证，准备开始验证");
                            string tempData = File.ReadAllText(strPath);
                            if (Base64Cert != tempData)
                            {
                                ShowLog("证书内容不一致，生成投标文件失败！");
                                ShowLog("CertContent：" + tempData);
                                ShowLog("EnCertContent：" + Base64Cert);
                                return ("TC8014");
                            }
                        }
                        else
                        {
                            ShowLog("文件不存在，不需要验证！");
                        }

                    }
                    catch (Exception e)
                    {
                        ShowLog("异常：");
                        ShowLog("在验证证书内容一致性的过程中出现异常，生成投标文件失败！" + e.Message + "\r\n" + e.StackTrace);
                        return ("TC8015");
                    }
                }

                CABase.UpdateProgressBar("加密文件生成完毕,准备进行自解密.... 100%", 100);

                #region 解密一次TBFile(验签使用)
                ShowLog("准备解密投标文件");
                // The new file is decrypted to <output>.DEC using the plain session key and the
                // encryption certificate, which DecryptFile uses to choose its decryptor. The
                // result is then verified against the signature written above. The .DEC file is
                // deleted on both outcomes, and File.Delete does not throw when the file is
                // missing.
                string decFileName = strTBFilePath + ".DEC";

                if (DecryptFile(strTBFilePath, decFileName, SKStr, Base64Cert))
                {
                    #region 对解密后的投标文件验签
                    ShowLog("准备对解密后的投标文件验签");
                    if (FileVerify(decFileName, SignCert, strSignFile, nDigest, null, 0, 1) == "1")
                    {
                        File.Delete(decFileName);

                        strLogPath = string.Format("验证成功,生成投标文件成功");
                        ShowLog(strLogPath);

                        return "1";
                    }
                    #endregion
                }
                File.Delete(decFileName);
                ShowLog("生成投标文件失败");
                #endregion
            }
            catch (Exception err)
            {
                ShowLog("*****生成投标文件失败, 出现异常*****\r\n" + err.StackTrace + "\r\n" + err.Message);
            }
            return ("0");
        }

        /// <summary>
        /// 打包多标段的招标文件
        /// </summary>
        /// <param name="OrgFileCountstring">原始文件的个数</param>
        /// <returns></returns>
        public override string CreateLastTBFile_3DES(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
        {
            // Builds one bid file from several source files whose paths arrive in a single string
            // joined by SPLITSTR_FILE_MULTI. Each source gets its own encrypted output
            // (outparam_jiami<i>.xml), its own session key and its own wrapped key. The per-file
            // values are then written into single nodes joined by the same separator in file
            // order, so readers split them back by position. The build ends with DecryptFileEx and
            // one FileVerify per file, and returns "1" only if every file verifies.
            string SPLITSTR_FILE_MULTI = ComFunction.SPLITSTR_FILE_MULTI;//分隔符号

            try
            {
                ShowLog("江苏国信互联互通个性化生成_双信封3DES");
                ShowLog("函数：CreateLastTBFile,DLL:NorvoBex");
                ShowLog("准备判断文件是否有效");
                string Base64Cert = "";
                string SignCert = "";
                string tbr_cert_sn = "";


                //下面是对输入数据的判定
                if (
                    string.IsNullOrEmpty(strOrgFilePath) ||
                    string.IsNullOrEmpty(strTBFilePath))
                {
                    return ("TC8000");
                }

                ShowLog("准备判断nDigest是否有效");
                if (nDigest < 0 || nDigest > 1)
                {
                    return ("TC8001");
                }

                if (!File.Exists(strCertPath))
                {
                    ShowLog("招标人加密证书路径不存在，加密失败！");
                    return ("TC8002");
                }
                string strZBBase = File.ReadAllText(strCertPath);
                strZBBase = strZBBase.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");

                #region 招标人证书检查
                if (intCryptType != 0 && intCryptType != 1)
                {
                    if (!IsCheckZBCert(strZBBase))
                    {
                        return ("TC8003");
                    }
                }
                #endregion


                #region 加密多个文件
                // Each pass takes the text before the first separator found at index > 0 and keeps
                // the rest. For "a.doc<SEP>b.doc" with a count of 2, the entries are "a.doc" and
                // "b.doc". With a count of 3, the third entry is "b.doc" again, because once no
                // separator remains each later entry receives the whole remainder.
                string[] OrigClassSK = new string[OrgFileCountstring];
                string FnameList = strOrgFilePath;
                int findnameindex;
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    findnameindex = FnameList.IndexOf(SPLITSTR_FILE_MULTI);
                    if (findnameindex > 0)
                    {
                        string tmpFileOrg = FnameList.Substring(0, findnameindex);
                        OrigClassSK[i] = tmpFileOrg;
                        FnameList = FnameList.Substring(findnameindex + SPLITSTR_FILE_MULTI.Length);
                    }
                    else
                    {
                        OrigClassSK[i] = FnameList;

                    }
                }

                // Indexes 0 and 1 are read here, so a count below 2 throws into the outer catch
                // and the method returns "0".
                ShowLog("文档路径:\r\n" + " 第一个:" + OrigClassSK[0] + "\r\n" + " 第二个:" + OrigClassSK[1]);


                //将对称密钥写入文件
                string[] SKStr = new string[OrgFileCountstring];
                string[] enSKStr = new string[OrgFileCountstring];
                string sessionKey = "";
                ShowLog("准备生成原始SK");
                //判断证书是否为一致的证书
                string strPath = Application.StartupPath + "\\NorvoBex\\CertContent.txt";
                // Unlike the single-file builders, the CA type is checked once, before the
                // per-file loop, and dwlb is built from that single reading.
                string catype = GetCertSKID().ToString();
                if (!catype.Equals("0") && !catype.Equals("3"))
                {
                    ShowLog("当前CA证书类型为" + catype + "，不支持此类锁，请检查CA锁");
                    return "0";
                }
                string dwlb = "340" + catype;
                // The certificate reads, the serial check, the subject check and the key wrapping
                // repeat for every file. Base64Cert, SignCert and tbr_cert_sn therefore end up
                // holding the last pass's values, and those are what the nodes below record.
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    // The name is relative. EncryptFile prefixes the base directory, giving the
                    // same path the Cryptograph loop later rebuilds as curdir + "outparam_jiami" +
                    // i + ".xml".
                    string strEncFilePath = "outparam_jiami" + i.ToString() + ".xml"; ;
                    sessionKey = EncryptFile(OrigClassSK[i], strEncFilePath);

                    CABase.UpdateProgressBar("准备SK....", 5);

                    ShowLog("准备生成加密后SK");
                    string enSKstr = "";
                    
                    intCryptType = (short)intCryptType;
                    try
                    {
                        if (File.Exists(strPath))
                        {
                            File.Delete(strPath);
                        }
                    }
                    catch (Exception)
                    {

                        ShowLog("删除CertContent.txt失败,生成投标文件失败");
                        return ("TC8005");

                    }

                    Base64Cert = GetCertEncrypt();
                    string strBaseEncryptSignCert = GeneralEncryTBRCer(Base64Cert);


                    SignCert = GetCertConext();
                    ShowLog("本次使用签名证书为:" + SignCert);
                    string strGetEncryptCert = GetCertContent(SignCert, AlvorioCAType.X509Struct.SERIALNUMBER);
                    tbr_cert_sn = GetCertSN();
                    if (IsNeedCheckGetCertSN() && strGetEncryptCert.Replace(" ", "").ToUpper() != tbr_cert_sn.Replace(" ", "").ToUpper())
                    {
                        ShowLog("签名证书中还原出的签名证书序列号为：" + strGetEncryptCert + "\r\n" + "通过CA接口获取到的签名证书序列号为：" + tbr_cert_sn);
                        return ("TC8006");
                    }


                    if (intCryptType != -1)
                    {
                        string strGetEncryptCorpName = GetCertContent(Base64Cert, AlvorioCAType.X509Struct.SUBJECT);
                        string strGetSignCorpName = GetCertContent(SignCert, AlvorioCAType.X509Struct.SUBJECT);
                        if (string.IsNullOrEmpty(strGetEncryptCorpName))
                        {
                            ShowLog("通过加密证书公钥返回单位名称异常！（证书格式/内容异常）");
                            return ("TC8007");
                        }
                        if (string.IsNullOrEmpty(strGetSignCorpName))
                        {
                            ShowLog("通过签名证书公钥返回单位名称异常！（证书格式/内容异常）");
                            return ("TC8008");
                        }
                        if (strGetEncryptCorpName != strGetSignCorpName)
                        {
                            ShowLog("加密证书与签名证书单位名称不一致，加密证书中还原出的单位名称为：" + strGetEncryptCorpName + "\r\n签名证书中还原出的单位名称为：" + strGetSignCorpName);
                            return ("TC8009");
                        }
                    }

                    if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.OnlyNet)
                    {
                        ShowLog("采用招标人证书1重加密");
                        enSKstr = GetEncryptSK(sessionKey, strCertPath);

                        if (string.IsNullOrEmpty(enSKstr))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return ("TC8010");
                        }
                    }
                    else if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.NoEncrypt)
                    {
                        // NoEncrypt only logs here: enSKstr stays "", and the file is still
                        // written, with an empty segment for this file in DigitalEnvelope.
                        ShowLog("不使用证书加密");

                    }
                    else if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.OnlyLocal)
                    {
                        ShowLog("采用投标人锁1重加密");
                        ShowLog("本次加密使用投标人证书公钥为：" + Base64Cert);
                        if (string.IsNullOrEmpty(strBaseEncryptSignCert))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return ("TC8011");
                        }
                        enSKstr = GetEncryptSK(sessionKey, strBaseEncryptSignCert);

                        ShowLog("准备进行对一次加密SK后的数据进行解密");
                        if (GetDecryptSK(enSKstr) != sessionKey)
                        {
                            ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                            return ("TC8012");
                        }
                    }
                    else if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.NetLocal)
                    {
                        ShowLog("采用先招标人加密，然后投标人加密 的2重方式");

                        string enSKBase64_first = enSKstr = GetEncryptSK(sessionKey, strCertPath);

                        if (string.IsNullOrEmpty(enSKstr))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return ("TC8010");
                        }

                        ShowLog("本次加密使用投标人证书公钥为：" + Base64Cert);

                        if (string.IsNullOrEmpty(strBaseEncryptSignCert))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return ("TC8011");
                        }
                        enSKstr = GetEncryptSK(enSKstr, strBaseEncryptSignCert);

                        if (GetDecryptSK(enSKstr) != enSKBase64_first)
                        {
                            ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                            return ("TC8012");
                        }
                    }
                    else if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.LocalNet)
                    {
                        string enSK_2less;
                        enSK_2less = "";
                        ShowLog("采用先投标人加密，然后招标人加密 的2重方式");

                        #region 投标人加密
                        ShowLog("本次加密使用投标人证书公钥为：" + Base64Cert);

                        if (string.IsNullOrEmpty(strBaseEncryptSignCert))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return ("TC8011");
                        }
                        enSK_2less = enSKstr = GetEncryptSK(sessionKey, strBaseEncryptSignCert);

                        if (GetDecryptSK(enSK_2less) != sessionKey)
                        {
                            ShowLog("投标人加密后数据与源数据不一致，生成投标文件失败");
                            return ("TC8012");
                        }
                        #endregion

                        #region 招标人加密
                        enSKstr = GetEncryptSK(enSKstr, strCertPath);

                        if (string.IsNullOrEmpty(enSKstr))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return ("TC8010");
                        }
                        #endregion
                    }


                    // Slot i keeps the wrapped key for DigitalEnvelope and the plain key for the
                    // session-key hash and the closing decrypt.
                    enSKStr[i] = enSKstr;
                    SKStr[i] = sessionKey;//记录对称密钥
                }

                CABase.UpdateProgressBar("原文数据加密中，请稍候....", 10);
                #endregion

                #region 验证数字证书是否是一致的
                string strLogPath = string.Format("准备打开要创建的投标文件");
                ShowLog(strLogPath);
                if (File.Exists(strTBFilePath))
                {
                    ShowLog("投标文件存在，先删除！");
                    try
                    {
                        File.Delete(strTBFilePath);
                    }
                    catch (Exception e)
                    {
                        ShowLog("删除失败");
                        ShowLog("生成投标文件失败" + e.Message + "\r\n" + e.StackTrace);
                        return ("TC8013");
                    }
                }
                Write = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);
                #endregion

                #region 加密数据
                if (string.IsNullOrEmpty(strBiaoDuanNo))
                {
                    ShowLog("标段编号不存在！！");
                    return ("TC8016");
                }
                string EkeyStr = ComFunction.GetMD5(strBiaoDuanNo);
                #endregion

                ShowLog("准备写入头部");
                #region 写入头部
                WriteFileStr(Write, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(Write, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                #endregion

                #region 写入UseZBFileGuid
                WriteXMLNode(Write, "UseZBFileGuid", ComFunction.Encrypt3DES(TBFileGuid, EkeyStr));
                #endregion

                #region 写入FileGLGuid
                WriteXMLNode("FileGLGuid ", FileGLGuid, new Dictionary<string, string>() { 
                                {"dt",dwlb},//打开CA类型
                                {"ct",intCryptType+""},//加密方式 
                                {"ht","0"},//数字信封完整性校验 
                                {"bt","0"},//加密对象数量 
                                {"xv","3.0"},//电子签名的生成格式 
                                {"ic","1"},//数字信封的打开方式 
                                {"bhn",""} //标段号
                             });
                #endregion

                #region 写入UserIdentifier
                ShowLog("写入UserIdentifier");
                WriteXMLNode(Write, "UserIdentifier", ComFunction.Encrypt3DES(tbr_cert_sn, EkeyStr)); // 编辑器使用的证书SN
                #endregion

                #region 写入原始投标文件加密内容Cryptograph
                strLogPath = string.Format("准备写入原始投标文件加密内容Cryptograph");
                ShowLog(strLogPath);
                WriteFileStr(Write, "<Cryptograph>");

                string CryText = "";
                // Cryptograph holds each encrypted output as base64, with the separator placed
                // before every part after the first. CryText collects each part's hash the same
                // way and becomes Ehash. For two files the node is "B0<SEP>B1" and Ehash is
                // "H(B0)<SEP>H(B1)", where H(B1) is taken before the separator is prefixed to B1.
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    string curdir = AppDomain.CurrentDomain.BaseDirectory;
                    string DLLPath = curdir + "outparam_jiami" + i.ToString() + ".xml";

                    string EnFileBase64 = file2base64(DLLPath);

                    if (i > 0)
                    {
                        CryText = CryText + SPLITSTR_FILE_MULTI + ComFunction.HashString(EnFileBase64);
                        EnFileBase64 = SPLITSTR_FILE_MULTI + EnFileBase64;
                    }
                    else
                    {
                        CryText = ComFunction.HashString(EnFileBase64);
                    }

                    Write.Write(Encoding.UTF8.GetBytes(EnFileBase64), 0, Encoding.UTF8.GetByteCount(EnFileBase64));


                }

                WriteFileStr(Write, "</Cryptograph>\r\n");

                CABase.UpdateProgressBar("正在生成其他信息，请稍候.... 90%", 90);
                #endregion

                #region 写入原始投标文件数字签名TBFileDigitalSignal
                strLogPath = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal");
                ShowLog(strLogPath);

                CABase.UpdateProgressBar("正在对原文进行签名，请稍候.... 92%", 92);
                // The signatures are written between hand-written tags, joined by the separator.
                // strFileHashV accumulates exactly the same text, so ETBFileDigitalSignalHash
                // hashes what the node holds.
                WriteFileStr(Write, "<TBFileDigitalSignal>");
                string[] strSignFile = new string[OrgFileCountstring];
                string strFileHashV = "";
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    if (i > 0)
                    {
                        strFileHashV = strFileHashV + SPLITSTR_FILE_MULTI;
                        WriteFileStr(Write, SPLITSTR_FILE_MULTI);
                    }

                    strSignFile[i] = SignFile(OrigClassSK[i].ToString(), nDigest);
                    ShowLog(OrigClassSK[i].ToString());

                    strFileHashV = strFileHashV + strSignFile[i];
                    WriteFileStr(Write, strSignFile[i]);
                }

                WriteFileStr(Write, "</TBFileDigitalSignal>\r\n");


                #endregion

                #region 签名字符串hash
                string strSignFileStrHash = ComFunction.HashString(strFileHashV);
                WriteXMLNode(Write, "ETBFileDigitalSignalHash", strSignFileStrHash);
                #endregion

				// In this builder ZBREncryptPublicKey is 3DES-encrypted too, unlike the
				// single-file 3DES builder; TBREncryptPublicKey stays plain.
				string ss3 = ComFunction.Encrypt3DES(strZBBase, EkeyStr);
				// ZBREncryptPublicKey
				WriteXMLNode("ZBREncryptPublicKey", ss3, new Dictionary<string, string>()
					{
					{"CAType","340"}
				});
				
				// TBREncryptPublicKey
				WriteXMLNode("TBREncryptPublicKey", Base64Cert, new Dictionary<string, string>()
                {
                    {"CAType","340"}
                });
				
                string SigncertbaseX =ComFunction.Encrypt3DES(SignCert, EkeyStr);
                //写入使用者签名证书
                WriteXMLNode(Write, "TBRPublicKey", SigncertbaseX);
                //写入数字信封
                WriteFileStr(Write, "<DigitalEnvelope>");

                string enSKStrX = "";

                // DigitalEnvelope follows the same layout: wrapped keys joined by the separator,
                // with enSKStrX holding the identical text for EDigitalEnvelopeHash.
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    if (i > 0)
                    {
                        enSKStrX = enSKStrX + SPLITSTR_FILE_MULTI;
                        WriteFileStr(Write, SPLITSTR_FILE_MULTI);

                    }

                    enSKStrX = enSKStrX + enSKStr[i];
                    WriteFileStr(Write, enSKStr[i]);
                }

                WriteFileStr(Write, "</DigitalEnvelope>\r\n");

                string strEnvelopeHash = ComFunction.HashString(enSKStrX);
                WriteXMLNode(Write, "EDigitalEnvelopeHash", strEnvelopeHash);

                //写入标段编号
                string BiaoDuanNo = ComFunction.Encrypt3DES(strBiaoDuanNo, EkeyStr);
                WriteXMLNode(Write, "BiaoDuanNo", BiaoDuanNo);
                //写入标段名称
                string BiaoDuanName = ComFunction.Encrypt3DES(strBiaoDuanName, EkeyStr);
                WriteXMLNode(Write, "BiaoDuanName", BiaoDuanName);
                //写入操作者单位名称
                string optUnitName = GetCertUnitName();
                string UnitName = ComFunction.Encrypt3DES(optUnitName, EkeyStr);
                WriteXMLNode(Write, "UnitName", UnitName);
                //写入操作时间
                string CreateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                string strCreateTime = ComFunction.Encrypt3DES(CreateTime, EkeyStr);
                WriteXMLNode(Write, "CreateData", strCreateTime);
                strLogPath = GetCurrentMachineKey();
                string strCurrentMackhine = ComFunction.Encrypt3DES(strLogPath, EkeyStr);
                WriteXMLNode(Write, "MachineKey", strCurrentMackhine);
                strLogPath = CreateTime + strLogPath;
                strLogPath = ComFunction.HashString(strLogPath);
                WriteXMLNode(Write, "MachineKeyHash", strLogPath);

                WriteXMLNode(Write, "Version", strVersion);
                strLogPath = CreateTime + strVersion;
                strLogPath = ComFunction.HashString(strLogPath);
                WriteXMLNode(Write, "VersionHash", strLogPath);

                //写入原始投标文件hash值
                string skHashStr = "";
                string SigHashStr = "";
                // OrgHash holds two separator-joined lists, key hashes first and SHA-1 file hashes
                // second, split by "★★★". The separator is appended only while i + 1 < count, so
                // neither list ends with one. Two files give "K0<SEP>K1★★★F0<SEP>F1".
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    ShowLog("准备生成不加密投标文件hash");

                    AlvorioCAType.EpCreateTBFileHashMode eHashMode = AlvorioCAType.EpCreateTBFileHashMode.SHA1;

                    byte[] fbyte = File.ReadAllBytes(OrigClassSK[i]);
                    SigHashStr = SigHashStr + ComFunction.HashString(fbyte, eHashMode);

                    ShowLog("准备生成SKhash");
                    string skHash = ComFunction.HashStringNew(SKStr[i]);
                    skHashStr = skHashStr + skHash;

                    if (i + 1 < OrgFileCountstring)
                    {
                        SigHashStr = SigHashStr + SPLITSTR_FILE_MULTI;
                        skHashStr = skHashStr + SPLITSTR_FILE_MULTI;
                    }


                }
                string enOrgHashs = skHashStr + "★★★" + SigHashStr;

                WriteXMLNode(Write, "OrgHash", enOrgHashs);

                CABase.UpdateProgressBar("正在对密文进行Hash，请稍候.... 94%", 94);

                WriteXMLNode(Write, "Ehash", CryText);

                WriteXMLNode(Write, "SoftName", "示例软件");
                // 写入校验码，这个不是校验整个Tb文件的校验码，而是某些所需数据项的难以伪造的校验码。
                string checkNo;
                // CheckNo here uses the joined Ehash text and the joined signatures in place of
                // the single values, together with the plaintext section number, section name and
                // unit name.
                checkNo = CryText + "_" + strFileHashV + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_" + optUnitName + "_CHECKNO_KEY_PLACEHOLDER";

                string EncryptCheckNo = EncryptStr("CHECKNO_KEY_PLACEHOLDER", checkNo);
                WriteXMLNode(Write, "CheckNo", EncryptCheckNo);

                WriteXMLNode(Write, "FileType", strFileType);
                WriteXMLNode(Write, "SoftVersion", strSoftVersion);
                strLogPath = CreateTime + strFileType + strSoftVersion;
                strLogPath = ComFunction.HashString(strLogPath);
                WriteXMLNode(Write, "SoftVersionHash", strLogPath);

                WriteFileStr(Write, "</TBFile>");

                Write.Flush();
                Write.Close();

                ShowLog("加密后投标文件已生成, 准备验证");

                CABase.UpdateProgressBar("正在验证加密证书，请稍候.... 95%", 95);

                strLogPath = string.Format("准备验证证书内容是否一致！");
                ShowLog(strLogPath);

                if (intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.NetLocal || intCryptType == (short)AlvorioCAType.CreateTBFile_EncryptOrder.LocalNet)
                {
                    try
                    {
                        ShowLog("文件路径：" + strPath);
                        if (File.Exists(strPath))
                        {
                            ShowLog("需要验证，准备开始验证");
                            string tempData = File.ReadAllText(strPath);
                            if (Base64Cert != tempData)
                            {
                                ShowLog("证书内容不一致，生成投标文件失败！");
                                ShowLog("CertContent：" + tempData);
                                ShowLog("EnCertContent：" + Base64Cert);
                                return ("TC8014");
                            }
                        }
                        else
                        {
                            ShowLog("文件不存在，不需要验证！");
                        }

                    }
                    catch (Exception e)
                    {
                        ShowLog("异常：");
                        ShowLog("在验证证书内容一致性的过程中出现异常，生成投标文件失败！" + e.Message + "\r\n" + e.StackTrace);
                        return ("TC8015");
                    }
                }



                CABase.UpdateProgressBar("加密文件生成完毕,准备进行自解密.... 100%", 100);

                #region 解密一次TBFile(验签使用)
                ShowLog("准备解密投标文件");
                string[] decFileNames = new string[OrgFileCountstring];
                string decFileName = ""; //新的文件名
                string TBRSK = "";//会话密钥
                // decFileName and TBRSK are parallel separator-joined lists,
                // "<out>0.DEC<SEP><out>1.DEC" and "SK0<SEP>SK1", which DecryptFileEx receives
                // together with the count. decFileNames keeps the same names as an array for the
                // per-file verification.
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    string filename = strTBFilePath + i.ToString() + ".DEC";
                    decFileNames[i] = filename;
                    decFileName = decFileName + filename;
                    TBRSK = TBRSK + SKStr[i];
                    if (i != OrgFileCountstring - 1)
                    {
                        decFileName = decFileName + SPLITSTR_FILE_MULTI;
                        TBRSK = TBRSK + SPLITSTR_FILE_MULTI;
                    }
                }


                ShowLog("数据strTBFilePath" + strTBFilePath + "\r\n DecFileNames" + decFileName + "\r\n \r\n OrgFileCountstring" + OrgFileCountstring);

                if (DecryptFileEx(strTBFilePath, decFileName, TBRSK, OrgFileCountstring, null))
                {
                    #region 对解密后的投标文件验签
                    ShowLog("准备对解密后的投标文件验签");
                    string VerifyResult = "";
                    // Each decrypted file is verified against its own signature using the last
                    // SignCert read. A verified file is deleted at once, and the first failure
                    // stops the loop, leaving that file and any later ones on disk.
                    for (int i = 0; i < OrgFileCountstring; i++)
                    {
                        VerifyResult = FileVerify(decFileNames[i], SignCert, strSignFile[i].ToString(), nDigest, null, 0, 1);

                        if (VerifyResult == "1")//验签成功
                        {
                            File.Delete(decFileNames[i]);
                        }
                        else
                        {
                            break; }//验签失败就停止下面的流程
                    }
                    if (VerifyResult == "1")
                    {
                        strLogPath = string.Format("*****验证成功,生成投标文件成功*****------%d");
                        ShowLog(strLogPath);

                        return "1";

                    }
                    #endregion
                }

                ShowLog("生成投标文件失败");
                #endregion
            }
            catch (Exception err)
            {
                ShowLog("*****生成投标文件失败, 出现异常*****\r\n" + err.StackTrace + "\r\n" + err.ToString());
            }
            return ("0");
        }


        /// <summary>
        /// Extracts the base64 text between &lt;Cryptograph&gt; and &lt;/Cryptograph&gt;, writes
        /// its bytes to a GUID-named .xml file in the base directory, and decrypts that file into
        /// strSrcFile with strSK, using a decryptor chosen from the certificate. It replaces
        /// gxCAObj with a new driver instance. Returns false for an empty certificate, for an
        /// issuer naming neither GXCA nor CFCA, for a CFCA result other than "0", and for any
        /// exception.
        /// </summary>
        public override bool DecryptFile(string strEncFile, string strSrcFile, string strSK, string certbase64)
        {
            try
            {
                FileStream fs = new FileStream(strEncFile, FileMode.Open, FileAccess.Read);
                int size = (int)fs.Length;
                byte[] byData = new byte[size];

                fs.Read(byData, 0, size);
                fs.Close();

                string tb_data = Encoding.UTF8.GetString(byData, 0, size);

                // Adding 13 skips the 13 characters of "<Cryptograph>", so the substring starts at
                // the first base64 character. A file without the tags makes Substring throw, which
                // ends in the catch with false. Only the first Cryptograph element is read.
                int nPos1 = tb_data.IndexOf("<Cryptograph>") + 13;
                int nPos2 = tb_data.IndexOf("</Cryptograph>");

                string filecode = tb_data.Substring(nPos1, (nPos2 - nPos1));

                //创建一个新的临时文件，内容为加密文件的数据部分
                string tempfilepath = AppDomain.CurrentDomain.BaseDirectory + Guid.NewGuid().ToString() + ".xml";
                if (File.Exists(tempfilepath))
                {
                    File.Delete(tempfilepath);
                }
                // Decoding restores the bytes that EncryptFile originally wrote, so the temporary
                // file matches that encrypted output and the decryptors can read it like the
                // original.
                Byte[] tempFiledata = Convert.FromBase64String(filecode);

                //写入临时文件
                FileStream tempFS = new FileStream(tempfilepath, FileMode.CreateNew);
                BinaryWriter tempFSWrite = new BinaryWriter(tempFS);
                tempFSWrite.Write(tempFiledata, 0, tempFiledata.Length);
                tempFSWrite.Close();
                fs.Close();
                tempFS.Close();

                strEncFile = tempfilepath;

                //进行数据解密
                Type gxCAObjType = Type.GetTypeFromCLSID(new Guid("D307DD68-2D7E-4EDE-943D-7A59C839740C"));
                gxCAObj = Activator.CreateInstance(gxCAObjType);
                //判断是国信锁
                string strType = gxCAObj.GetType().InvokeMember("GGZY_ParseCert", BindingFlags.InvokeMethod, null, gxCAObj, new object[] { certbase64, 2 }).ToString();
                if (string.IsNullOrEmpty(certbase64))
                {
                    WriteLog(LogLevel.Info, "当前传的证书信息为空，无法判断CA类型，请检查参数！");
                    return false;
                }
                if (strType.ToUpper().Contains("GXCA"))
                {

                    // The interop assembly is loaded by simple name, so it must be resolvable from
                    // the application's probing paths. EncryptFileWithSK is set to 0 before
                    // gxSymmetricDecryptFile, and true is returned once that call returns without
                    // throwing.
                    Type oGXCaDll = Assembly.Load("Interop.GXCAControlLib").GetType("GXCAControlLib.GX_CACryptClass");
                    object oGXCaClass = Activator.CreateInstance(oGXCaDll);
                    oGXCaClass.GetType().GetProperty("EncryptFileWithSK").SetValue(oGXCaClass, 0, null);
                    MethodInfo oGXCaMethod = oGXCaDll.GetMethod("gxSymmetricDecryptFile");
                    object[] invokeArgs = new object[] { strEncFile, strSrcFile, strSK, 0 };
                    oGXCaMethod.Invoke(oGXCaClass, invokeArgs);
                    return true;

                }
                if (strType.ToUpper().Contains("CFCA"))
                {

                    // The CFCA-side library is also loaded by simple name. Its DecryptFile result
                    // must read "0" for success; any other result falls through to false.
                    Type oCfcaDll = Assembly.Load("HenryCryptUtil").GetType("HenryCryptUtil.JszyCrypt");
                    object oCfcaClass = Activator.CreateInstance(oCfcaDll);
                    MethodInfo oCfcaMethod = oCfcaDll.GetMethod("DecryptFile");
                    object[] invokeArgs = new object[] { strEncFile, strSrcFile, strSK };
                    object result = oCfcaMethod.Invoke(oCfcaClass, invokeArgs);
                    if (result.ToString().Equals("0"))
                        return true;
                }
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "JSGXCA服务器解密文件异常：" + err.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace);
            }

            return false;
        }



    }
}
