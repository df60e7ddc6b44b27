/*
 * Adapts a set of late-bound COM components to the CommonCA contract, both on the server and in
 * generated browser script. CertInit creates four COM objects, held in the gxcaCert, gxcaSign,
 * gxcaVerify and gxcaCrypt fields, and registers each issuer name with the certificate object. The
 * certificate, signing, verification and encryption methods then drive those objects through
 * reflection and read results back from their properties, and CAClose drops them. Signing,
 * verification and crypto calls treat a component return of "0" as success; other codes and
 * exceptions become empty strings or fixed codes, and exceptions are logged. EpClientObj emits
 * object tags whose ids EpClientJS's script looks up, so a page can make the same calls in the
 * browser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Reflection;
using System.Windows.Forms;
using System.Configuration;

namespace NorvoBex.JSGXCA
{
    class JSGXCAImp : CommonCA
    {

        /// <summary>
        /// Semicolon-separated issuer names. CertInit splits them on ';' and passes each piece, in
        /// order, to gxSetIssuer, so a name may not itself contain ';'. EpClientJS places this text
        /// inside a single-quoted script literal unless the Issuer app setting overrides it, so it
        /// must not contain a single quote.
        /// </summary>
        private const string Issuer = "GXCA;JSCA;CFCA OCA1;CFCA SM2 OCA1;CFCA Operation CA2;CA中心";


        #region 接口实现
        public override int CAType()
        {
            return 221;
        }

        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                return 1;
            }
            catch (Exception err)
            {
                ShowLog("JSGXCA驱动初始化异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops the four COM references, so later calls that use them fall into their catch blocks
        /// until CertInit runs again. The cached SignCert is left as is, so GetCertConext can still
        /// return a certificate it read earlier.
        /// </summary>
        public override void CAClose()
        {
            gxcaCert = null;
            gxcaSign = null;
            gxcaVerify = null;
            gxcaCrypt = null;
        }

        /// <summary>
        /// Creates the four COM objects from fixed class ids and must run before any method that
        /// uses them. If any creation or issuer call throws, it logs, returns 0 and leaves any
        /// fields already assigned in place.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                Type ocaType = Type.GetTypeFromCLSID(new Guid("CDA91627-B66A-4F69-A3B6-94612F6D9A96"));
                gxcaCert = Activator.CreateInstance(ocaType);

                ocaType = Type.GetTypeFromCLSID(new Guid("438165E9-3044-4F18-887C-A39135933215"));
                gxcaSign = Activator.CreateInstance(ocaType);

                ocaType = Type.GetTypeFromCLSID(new Guid("89649286-8C66-49FF-8BFC-2EC61E0476AB"));
                gxcaVerify = Activator.CreateInstance(ocaType);

                ocaType = Type.GetTypeFromCLSID(new Guid("4211CB88-6C1F-4F7F-A9EA-375DB18D34C4"));
                gxcaCrypt = Activator.CreateInstance(ocaType);

                // One gxSetIssuer call per name, in list order; an exception on any name stops the
                // loop and fails the whole init.
                string[] issuers = Issuer.Split(';');
                for (int i = 0; i < issuers.Length; i++)
                {
                    gxcaCert.GetType().InvokeMember("gxSetIssuer", BindingFlags.InvokeMethod, null, gxcaCert, new object[] { issuers[i] });
                }
                // Clears the cached signing certificate so the next GetCertConext reads it again
                // from the newly created certificate object.
                SignCert = "";
                return 1;
            }
            catch (Exception err)
            {
                ShowLog("JSGXCA证书初始化异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// The four certificate info getters here share one two-step pattern: gxGetCertInfo with a
        /// selector loads one field, then the CertInfo property returns it. The selector here, 7,
        /// is the one ClientSignCertSN uses in the page script.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                gxcaCert.GetType().InvokeMember("gxGetCertInfo", BindingFlags.InvokeMethod, null, gxcaCert, new object[] { 7 });
                return gxcaCert.GetType().InvokeMember("CertInfo", BindingFlags.GetProperty, null, gxcaCert, new object[0]).ToString();
            }
            catch (Exception err)
            {
                ShowLog("JSGXCA证书获取序列号异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same two-step read with selector 2, which ClientSignCertCN also uses, but without the
        /// '@' splitting that the script function applies to CFCA issuers.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                gxcaCert.GetType().InvokeMember("gxGetCertInfo", BindingFlags.InvokeMethod, null, gxcaCert, new object[] { 2 });
                return gxcaCert.GetType().InvokeMember("CertInfo", BindingFlags.GetProperty, null, gxcaCert, new object[0]).ToString();
            }
            catch (Exception err)
            {
                ShowLog("JSGXCA证书获取单位名称异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Selector 5 matches CertYouXiaoQi in the page script; the value is returned as the
        /// component's text, not parsed into a date.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                gxcaCert.GetType().InvokeMember("gxGetCertInfo", BindingFlags.InvokeMethod, null, gxcaCert, new object[] { 5 });
                return gxcaCert.GetType().InvokeMember("CertInfo", BindingFlags.GetProperty, null, gxcaCert, new object[0]).ToString();
            }
            catch (Exception err)
            {
                ShowLog("JSGXCA证书获取证书有效期异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads selector 3, the same value the page script's Bfjg returns and ClientSignCertCN
        /// checks for 'CFCA'.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                gxcaCert.GetType().InvokeMember("gxGetCertInfo", BindingFlags.InvokeMethod, null, gxcaCert, new object[] { 3 });
                return gxcaCert.GetType().InvokeMember("CertInfo", BindingFlags.GetProperty, null, gxcaCert, new object[0]).ToString();
            }
            catch (Exception err)
            {
                ShowLog("JSGXCA证书获取证书颁发者异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The first non-empty read is cached in SignCert and reused until CertInit clears it. An
        /// empty result is stored but not treated as cached, so the next call reads again. The read
        /// selects with gxGetCertInfo(0) and then takes the certificate from gxGetSelectCert.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (string.IsNullOrEmpty(SignCert))
                {
                    gxcaCert.GetType().InvokeMember("gxGetCertInfo", BindingFlags.InvokeMethod, null, gxcaCert, new object[] { 0 });
                    SignCert = gxcaCert.GetType().InvokeMember("gxGetSelectCert", BindingFlags.InvokeMethod, null, gxcaCert, new object[0]).ToString();
                }
                return SignCert;
            }
            catch (Exception err)
            {
                ShowLog("JSGXCA证书获取签名证书公钥异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Passes 1 as gxPKCS1's second argument, as the page script's SignData does. On a "0"
        /// return the Base64 signature is read from B64Signature; any other code yields an empty
        /// string, and an exception is logged together with the original text.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (Convert.ToString(gxcaSign.GetType().InvokeMember("gxPKCS1", BindingFlags.InvokeMethod, null, gxcaSign, new object[] { strData, 1 })) == "0")
                {
                    return gxcaSign.GetType().InvokeMember("B64Signature", BindingFlags.GetProperty, null, gxcaSign, new object[0]).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception err)
            {
                ShowLog("JSGXCA签名异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Returns "1" only when gxVerifySignatrue returns "0". Any other code, or an exception,
        /// gives "0"; a null return becomes an empty string through Convert.ToString and also
        /// counts as failure.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if ((Convert.ToString(gxcaVerify.GetType().InvokeMember("gxVerifySignatrue", BindingFlags.InvokeMethod, null, gxcaVerify, new object[] { strOrgData, strCer, StrDs, 1 }))) == "0")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception err)
            {
                ShowLog("JSGXCA验签异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Returns "0" for a valid signature and "1" otherwise, including a null return and any
        /// exception, so callers must test for "0", the reverse of DataVerify. It creates the
        /// verification object itself when CertInit has not run or CAClose has cleared it. Errors
        /// go to WriteLog at error level rather than ShowLog.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (gxcaVerify == null)
                {
                    Type ocaType = Type.GetTypeFromCLSID(new Guid("89649286-8C66-49FF-8BFC-2EC61E0476AB"));
                    gxcaVerify = Activator.CreateInstance(ocaType);
                }

                object verifyResult = gxcaVerify.GetType().InvokeMember("gxVerifySignatrue", BindingFlags.InvokeMethod, null, gxcaVerify, new object[] { OrgDate, Cer, Ds, 1 });
                if ((verifyResult != null) && (verifyResult.ToString() == "0"))
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception err)
            {
                this.WriteLog(CABase.LogLevel.Error, "JSGXCA服务器验签异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Unlike GetCertConext, the result is not cached. If the read throws, the reset to
        /// CertType 1 is skipped and the certificate object stays at 0 until something sets it
        /// again.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                gxcaCert.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, gxcaCert, new object[] { 0 });

                gxcaCert.GetType().InvokeMember("gxGetCertInfo", BindingFlags.InvokeMethod, null, gxcaCert, new object[] { 0 });
                string result = gxcaCert.GetType().InvokeMember("gxGetSelectCert", BindingFlags.InvokeMethod, null, gxcaCert, new object[0]).ToString();

                gxcaCert.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, gxcaCert, new object[] { 1 });

                return result;
            }
            catch (Exception err)
            {
                ShowLog("JSGXCA证书获取加密证书公钥异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses the certificate by whether strCertPath names an existing file. If it does, the
        /// file's certificate is loaded into Base64Certificate before encrypting. Otherwise
        /// gxEncryptStr runs with whatever certificate the crypt object already holds. A null or
        /// empty path makes File.Exists false, so such a call takes the second branch.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (File.Exists(strCertPath))
            {
                ShowLog("\tJSGXCA使用软证书加密");

                try
                {
                    string EncCertContent = File.ReadAllText(strCertPath);
                    // Strips the PEM armour and line breaks to leave bare Base64: a file holding
                    // '-----BEGIN CERTIFICATE-----\r\nMIIB...\r\n-----END CERTIFICATE-----'
                    // becomes 'MIIB...'.
                    EncCertContent = EncCertContent.Replace("-----BEGIN CERTIFICATE-----", "");
                    EncCertContent = EncCertContent.Replace("-----END CERTIFICATE-----", "");
                    EncCertContent = EncCertContent.Replace("\r", "");
                    EncCertContent = EncCertContent.Replace("\n", "");

                    //给CaLib加密提供实体装要加密证书内容
                    gxcaCrypt.GetType().InvokeMember("Base64Certificate", BindingFlags.SetProperty, null, gxcaCrypt, new object[] { EncCertContent });
                    // A "0" return means success, and the ciphertext is then read from
                    // B64Encrypted; any other code yields an empty string.
                    string code = Convert.ToString(gxcaCrypt.GetType().InvokeMember("gxEncryptStr", BindingFlags.InvokeMethod, null, gxcaCrypt, new object[] { strData }));
                    if (code == "0")
                    {
                        object result = gxcaCrypt.GetType().InvokeMember("B64Encrypted", BindingFlags.GetProperty, null, gxcaCrypt, new object[0]).ToString();
                        //加密完成后，需要将Base64Certificate设置为空
                        gxcaCrypt.GetType().InvokeMember("Base64Certificate", BindingFlags.SetProperty, null, gxcaCrypt, new object[] { "" });
                        return result.ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception err)
                {
                    ShowLog("JSGXCA证书公钥加密异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tJSGXCA使用CA锁加密");
                try
                {
                    string code = Convert.ToString(gxcaCrypt.GetType().InvokeMember("gxEncryptStr", BindingFlags.InvokeMethod, null, gxcaCrypt, new object[] { strData }));
                    if (code == "0")
                    {
                        string result = gxcaCrypt.GetType().InvokeMember("B64Encrypted", BindingFlags.GetProperty, null, gxcaCrypt, new object[0]).ToString();
                        return result.ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception err)
                {
                    ShowLog("JSGXCA读Key加密异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// On a "0" return the plaintext is read from the StrData property; other codes give an
        /// empty string. If gxcaCrypt is null because CertInit has not run, the call throws, is
        /// logged and also yields an empty string.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string code = Convert.ToString(gxcaCrypt.GetType().InvokeMember("gxDecryptStr", BindingFlags.InvokeMethod, null, gxcaCrypt, new object[] { strData }));
                if (code == "0")
                {
                    string result = gxcaCrypt.GetType().InvokeMember("StrData", BindingFlags.GetProperty, null, gxcaCrypt, new object[0]).ToString();
                    return result.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception err)
            {
                ShowLog("JSGXCA数据解密异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the browser counterpart of this class as script text. Most EpCaObj.prototype
        /// functions call the page objects that EpClientObj declares, looked up by id through $$,
        /// so the ids here and there must match. The [PID] text in field ids is emitted literally.
        /// Failures inside each function are passed to ThrowEx with a message for the user.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // A non-empty Issuer app setting replaces the built-in list in the script only;
            // CertInit on the server always uses the constant.
            string tmpIssuer = ConfigurationManager.AppSettings["Issuer"];
            if (string.IsNullOrEmpty(tmpIssuer))
            {
                tmpIssuer = Issuer;
            }

            StringBuilder js = new StringBuilder();

            // Page-level variable that InitClientCert resets and SignCert fills, mirroring the
            // SignCert field on the server.
            js.AppendLine("var signcert ='';");
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{signcert ='';var strIssuer = new Array();var OrgstrData = '" + tmpIssuer + "'; strIssuer = OrgstrData.split(';');for (var i=0;i<strIssuer.length;i++) {var rtn1 = $$('gxcaCert').gxSetIssuer(strIssuer[i]);} return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('gxcaCert').gxGetCertInfo(7);var rtn = $$('gxcaCert').CertInfo; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Reads the name with selector 2 and the issuer with selector 3. When 'CFCA' occurs in
            // the upper-cased issuer at a position above 0, the name is cut to its third
            // '@'-separated part, so 'a@b@c' becomes 'c'. A 'CFCA' only at position 0 does not
            // trigger the cut, and a name with fewer than two '@' gives undefined.
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('gxcaCert').gxGetCertInfo(2);var rtn = $$('gxcaCert').CertInfo;$$('gxcaCert').gxGetCertInfo(3);var dn = $$('gxcaCert').CertInfo;if(dn.toUpperCase().lastIndexOf('CFCA')>0)rtn = rtn.split('@')[2]; $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Besides returning the certificate, it loads it into the sign object's B64Certificate
            // and the PublicKey field.
            js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('gxcaCert').gxGetCertInfo(0);var rtn = $$('gxcaCert').gxGetSelectCert(); signcert=rtn;$$('gxcaSign').B64Certificate=signcert;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Sets CertType to 0 and, like GetCertEncrypt, sets it back to 1 after reading, so
            // later certificate reads on the page see the signing certificate.
            js.AppendLine("EpCaObj.prototype.EncCert = function () {try{$$('gxcaCert').CertType=0; $$('gxcaCert').gxGetCertInfo(0);var rtn = $$('gxcaCert').gxGetSelectCert(); $$('gxcaCert').CertType=1; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Uses the GXCAgKey page object, which has the same class id that GetDeviceNum creates
            // on the server.
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn =$$('GXCAgKey').gxGetKeySN();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Always writes an empty string to the CK field and returns it.
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('gxcaCert').gxGetCertInfo(5);var rtn = $$('gxcaCert').CertInfo;  $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Returns the JSAx result for the given index directly and, unlike QianZhangInfo,
            // writes no field.
            js.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('JSAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // The loose comparison with 0 counts a numeric 0 or the string '0' as success. The
            // original text and the signature are also written to the OrgData and DS fields; the
            // signature is empty on failure.
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;  var b = $$('gxcaSign').gxPKCS1(OrgData, 1);  var rtn=''; if (b == 0) { rtn=$$('gxcaSign').B64Signature; }$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns a boolean, not the "1"/"0" strings of the server-side DataVerify.
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return ($$('gxcaVerify').gxVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypts with whatever certificate the page crypt object holds; there is no
            // file-based branch as in GetEncryptSK.
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if ($$('gxcaCrypt').gxEncryptStr(OrgData) == 0) {return $$('gxcaCrypt').B64Encrypted;}else {return '';}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('gxcaCrypt').gxDecryptStr(JiaMiData);if(rtn==0){return $$('gxcaCrypt').StrData;}else{return '';}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ $$('gxcaCert').gxGetCertInfo(3);var rtn = $$('gxcaCert').CertInfo; return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Accepts any password and returns 1, as CheckUserPin does on the server.
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            return js;
        }

        /// <summary>
        /// Emits zero-size object tags whose ids are the names EpClientJS looks up. The sign,
        /// verify and crypt class ids equal those CertInit creates on the server, and GXCAgKey's
        /// equals the one GetDeviceNum uses.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();

            script.AppendLine("<object classid='clsid:124162E5-D0AC-4257-ACBF-B4CE10EE3AAB' height='0' width='0' id='gxcaCert' ></object>");

            script.AppendLine("<object classid='clsid:438165E9-3044-4F18-887C-A39135933215' height='0' width='0' id='gxcaSign' ></object>");

            script.AppendLine("<object classid='clsid:89649286-8C66-49FF-8BFC-2EC61E0476AB' height='0' width='0' id='gxcaVerify' ></object>");

            script.AppendLine("<object classid='clsid:4211CB88-6C1F-4F7F-A9EA-375DB18D34C4' height='0' width='0' id='gxcaCrypt' ></object>");

            script.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");

            script.AppendLine("<object classid='clsid:4CF35A11-AA4C-4E61-996F-C0AC4A3AEBD6' height='0' width='0' id='GXCAgKey' ></object>");
            return script;
        }

        //获取ActiveX控件的程序集名
        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }
        #endregion

        #region 自定义函数

        /// <summary>
        /// 存储文件
        /// </summary>
        /// <param name="CertContent"></param>
        private void WriteCert(string CertContent)
        {
            // A NorvoBex subfolder of the application start-up folder is tried first. If building
            // or creating it throws, the web application root from HttpContext is used instead;
            // outside a request HttpContext.Current is null and that fallback throws.
            string CertFileFolderPath = "";
            //读取EXE根目录-可读可写
            try
            {
                CertFileFolderPath = Application.StartupPath + "\\NorvoBex";
                if (!(Directory.Exists(CertFileFolderPath)))
                {
                    Directory.CreateDirectory(CertFileFolderPath);
                }
            }
            catch (Exception)
            {
                //若当前登录账户权限过低,读取WEB根目录

                CertFileFolderPath = HttpContext.Current.Server.MapPath("~");
                if (!(Directory.Exists(CertFileFolderPath)))
                {
                    Directory.CreateDirectory(CertFileFolderPath);
                }
            }

            // An old CertContent.txt is deleted first so the Append mode below starts a fresh
            // file. If the delete fails, the failure is only logged and the new content is
            // appended after the old.
            string FilePath = CertFileFolderPath + "\\CertContent.txt";
            try
            {
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
            }
            catch (Exception)
            {
                this.ShowLog("删除CertContent.txt失败,生成投标文件失败");
            }

            // The content is written as UTF-8 bytes, and Encoding.UTF8.GetBytes adds no byte order
            // mark. Errors opening or writing the file are not caught here and reach the caller.
            FileStream fs = System.IO.File.Open(FilePath, System.IO.FileMode.Append, System.IO.FileAccess.Write);
            byte[] bytess = Encoding.UTF8.GetBytes(CertContent);
            fs.Write(bytess, 0, bytess.Length);
            fs.Close();

        }

        #endregion

        #region 电子件交易系统代码
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            return js;
        }

        /// <summary>
        /// Creates its own COM instance on each call instead of using the fields, so it works
        /// before CertInit. gxGetKeySN is invoked with a null argument array, which means no
        /// arguments.
        /// </summary>
        public override string GetDeviceNum()
        {
            object gxcaObject = null;
            try
            {
                Type ocaType = Type.GetTypeFromCLSID(new Guid("4CF35A11-AA4C-4E61-996F-C0AC4A3AEBD6"));
                gxcaObject = Activator.CreateInstance(ocaType);
                return gxcaObject.GetType().InvokeMember("gxGetKeySN", BindingFlags.InvokeMethod, null, gxcaObject, null).ToString();
            }
            catch (Exception err)
            {
                ShowLog("JSGXCA驱动获取硬件介质号异常：" + err.Message + Environment.NewLine + "JSGXCA错误堆栈为：" + err.StackTrace);
                return "";
            }
            finally
            {
                gxcaObject = null;
            }
        }

        public override int CheckUserPin(string strPwd)
        {
            return 1;
        }

        public override int GetCerType()
        {
            return 0;
        }

        /// <summary>
        /// Returns a new dictionary on each call, holding three fixed literal entries keyed by
        /// labels for original data, public key and signature value. The values are the same on
        /// every call.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> PID_Info = new Dictionary<string, string>();
            PID_Info.Add("数据原文", "MQ==");
            PID_Info.Add("数据公钥", "MIIFvTCCBKWgAwIBAgIMd6YAAAAAAuaYc23nMA0GCSqGSIb3DQEBCwUAMH4xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsZ/oi4/nnIExEjAQBgNVBAcMCeWNl+S6rOW4gjEaMBgGA1UECgwR5rGf6IuP55yB5Zu95L+hQ0ExGDAWBgNVBAsMD+WuieWFqOWnlOWRmOS8mjERMA8GA1UEAwwIR1hDQV9SU0EwHhcNMTkwNTA5MTAzNTIxWhcNMjQwNjAyMTYwMDAwWjCCAVoxETAPBgNVBC0MCGVudENlcnQyMR4wHAYJKoZIhvcNAQkBFg90ZXN0M0BlbWFpbC5jb20xHjAcBgNVBAoMFeWNl+S6rOW4guWFrOWFsei1hOa6kDEbMBkGA1UEKgwSMjIyMjIyMjIyMjIyMjIyMjIyMRgwFgYDVQQfDA81NTU1NTU1NTU1NTU1NTUxGjAYBgNVBAEMETQ0NDQ0NDQ0NDQ0NDQ0NDQ0MRswGQYDVQQPDBIzNDEyMjQxOTkyMDEwMjg0NTUxEjAQBgNVBBoMCem8k+alvOWMujESMBAGA1UEBwwJ5Y2X5Lqs5biCMRIwEAYDVQQIDAnmsZ/oi4/nnIExCzAJBgNVBAYTAkNOMQwwCgYDVQRYDAMwMDExDDAKBgNVBAsMAzAwNDEwMC4GA1UEAwwndGVzdOS8geS4mua1t+azsDAwM1JTQTEwMjQo5ZCr57+U5pmf77yJMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC7psh3qYDYWw4HUJ+lSqyUM9Zi4UbWht3b//MwKlMoF58a26VNcxQ02a01pPIQREgNU0pjCoj9jUYRdZEXiFdpEg34VXNRwSYdjmTMxiXAOKDheIEgc5d/tEByCXrwUwREFtyDVt7i+AihCwIwcjGtTpmxk9D0+9aKWCsqO2t+xQIDAQABo4IB3zCCAdswEQYJYIZIAYb4QgEBBAQDAgCAMAsGA1UdDwQEAwIAwDAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYDVR0TBAUwAwEBADAfBgNVHSMEGDAWgBTiKsZTsYvTmY4PToMp8PPN5w/fRjCBpwYDVR0fBIGfMIGcMIGZoIGWoIGThoGQbGRhcDovLzE4MC45Ni4xMy4yMDA6Mzg5L0NOPUdYQ0FfUlNBLENOPUdYQ0FfUlNBLCBPVT1DUkxEaXN0cmlidXRlUG9pbnRzLCBvPWd4Y2E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MIGhBggrBgEFBQcBAQSBlDCBkTCBjgYIKwYBBQUHMAKGgYFsZGFwOi8vMTgwLjk2LjEzLjIwMDozODkvQ049R1hDQV9SU0EsQ049R1hDQV9SU0EsIE9VPWNBQ2VydGlmaWNhdGVzLCBvPWd4Y2E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwHQYDVR0OBBYEFFd3I18hl5glBhG0LKMVNEobQihWMA0GCSqGSIb3DQEBCwUAA4IBAQAT3CtuXxbZ9yZ3iP+Nr8bzdYzQSYzFWofKqscA8exdL/n15BsO68PWwBDHCOQURqN2K+L1YRWrQoGdcjzA4KxDdf2FLQ+jO6Xzb7gc+0DDlRAbhCZfi+UMuRUtaXZhnaSoFpXRJcc+/O/Si9USYWkcd8VDM6TLP+0X/s7HWojujr/tOyvQSsPelbiNnW4BM4wonEz2yM2qoUiIRnyltPJF6p1qDi3lWgudxtv/Uu/KJDqOjZKDmLe+hLTKjsNhBtfjNWQJ20EDvVSrHm6JWr/rOFHy4Cw4dkxwsWMyoImt2/HL3MozwjOMGGmKaVJ4cZ9qdQV6TnlVtVlu6Ye0k4Gn");
            PID_Info.Add("数据签名值", "k5eJhq3Q8ExTTCgPXA8rD+DX/VB7ItqVC++K/2IeKDJIcWtq/FcHmIISFG0Ev9ZtcTT+7w5yOLaqeCAkk8izrOSiFtigBf6W4IG8Qeir8pURmE4EpNUfQwRsIdeKj4Gu3FCy7WJtrVKCwH/Dpayb2YejizXa3qKoPAfc7g4c2Ag=");
            return PID_Info;
        }
        #endregion

        /// <summary>
        /// GetProgID returns this same array instance.
        /// </summary>
        private string[] ProgIDS = new string[] { "XSPDFCOMSDKEP.ActiveXCtrl.1", "CaLib.CACrypt.1" };
        /// <summary>
        /// The four COM objects are null until CertInit creates them and are set to null again by
        /// CAClose. Only DataVerifyOnServer recreates its object, so other methods called outside
        /// that window throw inside their try and return their failure value.
        /// </summary>
        private object gxcaCert = null;
        private object gxcaSign = null;
        private object gxcaVerify = null;
        private object gxcaCrypt = null;
        /// <summary>
        /// 缓存签名证书公钥，获取信息较慢
        /// </summary>
        private string SignCert = "";
    }
}
