/*
 * Wraps an ActiveX crypto control and a native signature-verification library behind the CommonCA
 * overrides, so callers can read certificate fields, sign, verify, encrypt and decrypt through one
 * interface. CAInit must run first: it builds the control and keeps it in a field that most other
 * methods call through, and CAClose drops it again. Two integer flags remember whether the signing
 * and encryption certificates were selected, and several methods share them. Server-side
 * verification goes through the DLL export rather than the control. EpClientObj and EpClientJS
 * emit page markup and script that repeat the same control calls in the browser.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using log4net;
using log4net.Config;

namespace NorvoBex.BRAVOTIA
{
    /// <summary>
    /// Most overrides catch every exception, log it, and return an empty string, 0 or "1", so
    /// callers see failure only through the return value.
    /// </summary>
    class BRAVOTIAImp : CommonCA
    {
        /// <summary>
        /// Created by CAInit and cleared by CAClose; any method that uses it before CAInit or after
        /// CAClose hits a NullReferenceException, which its catch block turns into the failure
        /// return.
        /// </summary>
        AxCryptoKitYTSCtrlLib.AxCryptoKitYTSCtrl CryptoAgent;
        /// <summary>
        /// Holds the result of SelectCertificate for the signing certificate; 0 means no selection
        /// has succeeded yet.
        /// </summary>
        int Istrue=0;
        /// <summary>
        /// Holds the result of SelectEncryptCertificate; GetEncryptSK and GetDecryptSK overwrite it
        /// on every call, unlike the methods that only select while it is 0.
        /// </summary>
        int Istrue1 = 0;
        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into it changes what
        /// later calls see.
        /// </summary>
        private string[] ProgIDS = { "", "" };

        /// <summary>
        /// YTCFCA服务器端验签
        /// </summary>
        /// <param name="strAlgorithm">签名算法</param>
        /// <param name="pbySourceData">原文数据</param>
        /// <param name="nSourceSize">原文数据长度</param>
        /// <param name="strBase64CertContent">签名证书</param>
        /// <param name="strHashAlg">签名采用的杂凑算法</param>
        /// <param name="strBase64PKCS1Signature">签名值</param>
        /// <returns>	0：验证签名成功
        //	S_ERR_FILE ：文件读写失败
        //	S_ERR_NULLPOINTER ：空指针
        //	S_ERR_WEAKMEMORY ：内存不足
        //	S_ERR_INVDATA ：数据格式错误
        //	E_ERR_NOTSUPPORTALGORITHM ：不支持的算法
        //	S_ERR_PARSECERT ：证书解析失败
        //	S_ERR_BA64CODEERROR ：Base64编码错误
        //	S_ERR_OPENSSL ：OpenSSL调用失败
        //	S_ERR_GETSIGNINFO ：获取PKCS7签名信息失败
        //	S_ERR_CERTNOTINSIGN ：签名证书不合法
        //	S_ERR_GETSIGNALG ：获取签名算法失败
        //	S_ERR_USEDBFOREUSE ：组件尚未初始化
        //	E_ERR_UNKNOWMECHANISM ：不支持的Hash算法
        //	S_ERR_NOROOTCA ：根证书不存在
        //	S_ERR_VERIFYCERTCHAIN ： 验证证书信任链失败
        //	S_ERR_OCSPOVERDUE ： OCSP查询结果已经过期
        //	S_ERR_OCSPUNKNOW ： OCSP查询结果未知
        //	S_ERR_OCSPNOTAUTH ： OCSP查询发生错误，原因为发送的OCSP请求未授权
        //  S_ERR_CERTREVOKED ：OSCP查询检验不通过,证书已作废
        //  S_ERR_DATACOMPRESS ：数据压缩失败
        //  S_ERR_CERTNOTFOUND ： 在P7包中没有找到签名证书
        //  S_ERR_DATAFORMAT
        // </returns>
        [DllImport("SADK.Standard.x86.dll",EntryPoint = "VerifyDataSignature_PKCS1")]
        public static extern int VerifyDataSignature_PKCS1(string strAlgorithm, byte[] pbySourceData, int nSourceSize, string strBase64CertContent,
            string strHashAlg, string strBase64PKCS1Signature);

        public override int CAType()
        {
            return 230;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// The CAType argument is not read; the control is always built the same way.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // The control is placed on a new Form between BeginInit and EndInit so the ActiveX
                // object is created and hosted before any method is called on it. The Form is
                // never shown.
                CryptoAgent = new AxCryptoKitYTSCtrlLib.AxCryptoKitYTSCtrl();
                System.Windows.Forms.Form frm = new Form();
                System.ComponentModel.ISupportInitialize initCrypto = (System.ComponentModel.ISupportInitialize)(this.CryptoAgent);
                initCrypto.BeginInit();
                frm.Controls.Add(this.CryptoAgent);
                initCrypto.EndInit();
                // Returns 1 on success and 0 when construction throws, for example when the
                // control is not registered on the machine.
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("YTCFCA驱动初始化异常：" + e.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }


        public override void CAClose()
        {
            // After this, CertInit and SignData select again, because both flags are back to 0.
            CryptoAgent = null;
            Istrue = 0;
            Istrue1 = 0;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Istrue and Istrue1 stay 0 until a selection returns non-zero, and after that
                // only CAClose resets them. CertInit, SignData, CheckUserPin and GetDeviceNum share
                // them, so once they are set a later call skips selection.
                if (Istrue == 0)
                {
                    Istrue = CryptoAgent.SelectCertificate("", "", "");
                }
                if (Istrue1 == 0)
                {
                    Istrue1 = CryptoAgent.SelectEncryptCertificate("", "", "");
                }
                // Returns 1 even when both selections returned 0; only an exception gives 0.
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("YTCFCA证书初始化异常：" + e.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        public override string GetCertSN()
        {
            try
            {
                // Reads the serial number straight from the selected signing certificate; an
                // exception, including a null control, yields "".
                return CryptoAgent.GetSignCertInfo("SerialNumber");
            }
            catch (Exception e)
            {
                ShowLog("YTCFCA证书获取序列号异常：" + e.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + e.StackTrace);

                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // The subject CN has its first three characters dropped. If the issuer DN equals
                // one of the three listed strings, only the part after the first '@' is kept.
                // Example: "abcNAME@UNIT@ID" becomes "NAME@UNIT@ID", then "UNIT".
                string cn = CryptoAgent.GetSignCertInfo("SubjectCN");
                string rtn = cn.Substring(3, cn.Length - 3);
                string dn = CryptoAgent.GetSignCertInfo("IssuerDN");
                if (dn == "C=CN, O=China Financial Certification Authority, CN=CFCA TEST SM2 OCA11, " ||
                    dn == "C=CN, O=China Financial Certification Authority, CN=CFCA SM2 OCA11, " ||
                    dn == "C=CN, O=China Financial Certification Authority, CN=CFCA CS SM2 OCA11, ")
                {
                    // With no '@' in the text, Split returns one element and index 1 throws; the
                    // catch then returns "". A CN shorter than three characters throws earlier in
                    // Substring, with the same result.
                    rtn = rtn.Split('@')[1];
                }
                return rtn;
            }
            catch (Exception e)
            {
                ShowLog("YTCFCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                string rtn = CryptoAgent.GetSignCertInfo("CertTimeOut");
                // Drops the last four characters of the control's timeout text. A value shorter
                // than four characters makes Substring throw, which returns "".
                rtn = rtn.Substring(0, rtn.Length-4);
                return rtn; 
            }
            catch (Exception e)
            {
               ShowLog("YTCFCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Always reads the issuer DN, whatever WhichDN holds.
                string rtn = CryptoAgent.GetSignCertInfo("IssuerDN");
                // The issuer DNs compared in GetCertUnitName end in ", ", so cutting two
                // characters removes that trailing separator. Example: "C=CN, O=X, CN=Y, " becomes
                // "C=CN, O=X, CN=Y".
                rtn= rtn.Substring(0, rtn.Length - 2);
                return rtn;               
            }
            catch (Exception e)
            {
                ShowLog("YTCFCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                return CryptoAgent.GetSignCertInfo("CertContent");
            }
            catch (Exception e)
            {
                ShowLog("YTCFCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Selects the signing certificate only when no earlier call has succeeded, so the
                // first signature may prompt and later ones reuse the selection.
                if (Istrue == 0)
                {
                    Istrue = CryptoAgent.SelectCertificate("", "", "");
                }
                // Returns the control's PKCS#1 signature of strData; nDigest is not passed on.
                return CryptoAgent.SignMsgPKCS1(strData);
            }
            catch (Exception e)
            {
                // The log line includes the full original text, so long inputs produce long log
                // entries.
                ShowLog("YTCFCA签名异常：" + e.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only the control's result is used; the digest, address, port and server-verify
                // arguments are not read. "0" means the signature verified, and "1" covers both a
                // failed check and an exception.
                if (CryptoAgent.VerifyMsgSignaturePKCS1(StrDs, strOrgData, strCer) == 0)
                    return "0";
                return "1";
            }
            catch (Exception e)
            {
                ShowLog("YTCFCA验签异常：" + e.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "1";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // The text is converted to UTF-8 bytes before hashing, so the signer must have
                // signed the same UTF-8 encoding for verification to return 0.
                byte[] srcData = Encoding.UTF8.GetBytes(OrgDate);
                // Fixes the algorithms to SM2 with SM3. Any non-zero code from the table in the
                // doc comment, such as a chain or OCSP failure, collapses to "1".
                int lenth = VerifyDataSignature_PKCS1("SM2", srcData, srcData.Length, Cer, "SM3", Ds);
                
                if (lenth ==  0)
                    return "0";
                else
                    return "1";
            }
            catch (Exception e)
            {
                // Logs through WriteLog at error level instead of ShowLog, because this runs on
                // the server side without the control.
                WriteLog(LogLevel.Error, "YTCFCA服务器验签异常：" + e.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + e.StackTrace);
                return "1";
            }

        }

        public override string GetCertEncrypt()
        {
            try
            {
                return CryptoAgent.GetEncryptCertInfo("CertContent");
            }
            catch (Exception e)
            {
                ShowLog("YTCFCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // A certificate file at strCertPath means encrypt to that certificate. Otherwise the
            // encryption certificate on the device is used.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tYTCFCA使用软证书加密");
                // Removes the PEM header, footer and line breaks, leaving one base64 line for the
                // control. This file read sits outside the try, so a read failure propagates to
                // the caller instead of returning "".
                string cercontent = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                cercontent = cercontent.Replace("\r", "");
                cercontent = cercontent.Replace("\n", "");
                try
                {
                    // Selection runs on every call here, not only when the flag is 0, and its
                    // result overwrites the shared flag.
                    Istrue1 = CryptoAgent.SelectEncryptCertificate("", "", "");
                    return CryptoAgent.EncryptMsgCMSEnvelopeEx(strData, cercontent);
                }
                catch (Exception e)
                {
                    ShowLog("YTCFCA证书公钥加密异常：" + e.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tYTCFCA使用CA锁加密");
                try
                {
                    Istrue1 = CryptoAgent.SelectEncryptCertificate("", "", "");
                    // Encrypts to the device's own encryption certificate, so only the same device
                    // can decrypt the envelope with GetDecryptSK.
                    string encFlag = CryptoAgent.GetEncryptCertInfo("CertContent");
                    return CryptoAgent.EncryptMsgCMSEnvelopeEx(strData, encFlag);
                }
                catch (Exception e)
                {
                    ShowLog("YTCFCA读Key加密异常：" + e.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Selects the encryption certificate before decrypting so the control uses its
                // private key to open the CMS envelope.
                Istrue1 = CryptoAgent.SelectEncryptCertificate("", "", "");
                return CryptoAgent.DecryptMsgCMSEnvelopeEx(strData);
            }
            catch (Exception e)
            {
                ShowLog("YTCFCA数据解密异常：" + e.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Produces page script that uses the elements emitted by EpClientObj through their ids
        /// CryptoAgent and pObj. It calls $$, ThrowEx and EpCaObj by name, so those must exist in
        /// the page, and the "[PID]" prefix in element ids is emitted as is.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder rtn = new StringBuilder();
            // The browser keeps its own selection flags. Unlike the C# side, istrue1 starts as an
            // empty string and is compared with ''.
            rtn.AppendLine("var istrue = false;var istrue1= '';");
            rtn.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
            rtn.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");

            rtn.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit();EncryInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，插入激活CA锁并确保驱动已正确安装！');}}");
            rtn.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber');$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Repeats the CN rule from GetCertUnitName in script; the issuer strings must stay
            // identical in both places.
            rtn.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var rtn = cn.substr(3,cn.length-3);var dn = $$('CryptoAgent').GetSignCertInfo('IssuerDN'); if (dn == 'C=CN, O=China Financial Certification Authority, CN=CFCA TEST SM2 OCA11, ' || dn == 'C=CN, O=China Financial Certification Authority, CN=CFCA SM2 OCA11, ' || dn == 'C=CN, O=China Financial Certification Authority, CN=CFCA CS SM2 OCA11, '){rtn = rtn.split('@')[1]; }$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            rtn.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            rtn.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            rtn.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('CryptoAgent').GetDevKeyNumInfo();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Always writes and returns an empty key identifier.
            rtn.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = ''; $$('[PID]CK').value=rtn ;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            rtn.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            rtn.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');rtn = rtn.substr(0,rtn.length-4);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            rtn.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            rtn.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS1(OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            rtn.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('CryptoAgent').VerifyMsgSignaturePKCS1(SinInfo,OrgData,SingCerInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            rtn.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,this.EncCert());}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            rtn.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit(); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            rtn.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('IssuerDN');rtn = rtn.substr(0,rtn.length-2);return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // An empty PIN returns 2 without calling the control; otherwise 1 when verifyPIN
            // returns true and 0 when not. This mapping differs from CheckUserPin on the C# side.
            rtn.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''){return 2;} var rtn = $$('CryptoAgent').verifyPIN(pwd);if(rtn == true){return 1;} return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // For each seal the page object reports, or only index xh when xh is not -1, this
            // appends "number-name@@@" and a re-encoded image. The first 65 characters of the
            // image value are dropped, the rest is decoded with the seal's serial number and
            // re-encoded with the given alphabet, and entries are joined by "|||". The trailing
            // separator is cut, and results of ten characters or fewer give ''.
            rtn.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            return rtn;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder rtn = new StringBuilder();
            // Both objects have zero size, so they do not show on the page.
            rtn.AppendLine("<object classid='clsid:E26F6F19-7CA8-4992-9BAA-03ED99E1C474' width='0' height='0' id='CryptoAgent' ></object>");
            rtn.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            return rtn;
        }

        public override string EpClientAxdName()
        {
            return "";
        }
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder rtn = new StringBuilder();
            return rtn;
        }

        public override string ZhengShuType()
        {
            return "2";
        }
        public override string DecryptDataOnServer(string strdata)
        {
            return "";
        }
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Uses its own newly hosted control, held in a local variable that shadows the field, so
        /// it works without CAInit. The selection results still go into the shared flags.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxCryptoKitYTSCtrlLib.AxCryptoKitYTSCtrl CryptoAgent = null;
            try
            {
                CryptoAgent = new AxCryptoKitYTSCtrlLib.AxCryptoKitYTSCtrl();
                System.Windows.Forms.Form frm = new Form();
                System.ComponentModel.ISupportInitialize initCrypto = (System.ComponentModel.ISupportInitialize)(CryptoAgent);
                initCrypto.BeginInit();
                frm.Controls.Add(CryptoAgent);
                initCrypto.EndInit();

                if (Istrue == 0)
                {
                    Istrue = CryptoAgent.SelectCertificate("", "", "");
                }
                if (Istrue1 == 0)
                {
                    Istrue1 = CryptoAgent.SelectEncryptCertificate("", "", "");
                }
                // Returns 1 when verifyPIN returns -1, 0 for any other value, and 2 when anything
                // throws, including control creation.
                if (CryptoAgent.verifyPIN(strPwd) == -1)
                    return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                ShowLog("YTCFCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Clearing the local variable leaves the field untouched.
                CryptoAgent = null;
            }
        }

        /// <summary>
        /// Like CheckUserPin, this builds a separate control and may set the shared flags from its
        /// selections.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxCryptoKitYTSCtrlLib.AxCryptoKitYTSCtrl CryptoAgent = null;
            try
            {
                CryptoAgent = new AxCryptoKitYTSCtrlLib.AxCryptoKitYTSCtrl();
                System.Windows.Forms.Form frm = new Form();
                System.ComponentModel.ISupportInitialize initCrypto = (System.ComponentModel.ISupportInitialize)(CryptoAgent);
                initCrypto.BeginInit();
                frm.Controls.Add(CryptoAgent);
                initCrypto.EndInit();

                if (Istrue == 0)
                {
                    Istrue = CryptoAgent.SelectCertificate("", "", "");
                }
                if (Istrue1 == 0)
                {
                    Istrue1 = CryptoAgent.SelectEncryptCertificate("", "", "");
                }
                // A null or empty identifier is returned as "", the same result as an exception.
                string unBiaoshi = CryptoAgent.GetDevKeyNumInfo();
                if (!string.IsNullOrEmpty(unBiaoshi))
                {
                    return unBiaoshi;
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("YTCFCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "YTCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                CryptoAgent = null;
            }
        }

        public override string CheckCert()
        {
            try
            {
                // Always returns "1"; nothing in the try block can throw.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// Returns a new dictionary on each call holding a fixed sample: base64 original data, a
        /// base64 signing certificate and a base64 signature value, keyed by Chinese labels.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() {
                {"数据原文","MQ=="},
                {"数据公钥","MIIC7jCCApKgAwIBAgIFIClllTMwDAYIKoEcz1UBg3UFADBdMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRwwGgYDVQQDDBNDRkNBIFRFU1QgU00yIE9DQTExMB4XDTE5MTIxMzA3MzgzMloXDTIwMTIxMzA3MzgzMlowgZExCzAJBgNVBAYTAkNOMRUwEwYDVQQKDAxDRkNBIFRFU1QgQ0ExDjAMBgNVBAsMBVpaSlhXMRUwEwYDVQQLDAxJbmRpdmlkdWFsLTIxRDBCBgNVBAMMOzA1MUDng5/lj7DlhazlhbHotYTmupDkuKrkurrmtYvor5XkuIlAMDM3MDk4NzE5NjUxMjAxMjM0N0AxMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAE5+MzzkxPeR7DtvTAQS3BMkcf8FZ/dMTLSPvIRyCFxSZiPbpgetCBh7Ny+8r27zVisgvDuj3FPLV2jPztOihyMaOCAQYwggECMB8GA1UdIwQYMBaAFL6mfk09fI+gVebBLwkuLCBDs0J/MAwGA1UdEwEB/wQCMAAwSAYDVR0gBEEwPzA9BghggRyG7yoBAjAxMC8GCCsGAQUFBwIBFiNodHRwOi8vd3d3LmNmY2EuY29tLmNuL3VzL3VzLTE1Lmh0bTA5BgNVHR8EMjAwMC6gLKAqhihodHRwOi8vMjEwLjc0LjQyLjMvT0NBMTEvU00yL2NybDI4ODAuY3JsMA4GA1UdDwEB/wQEAwIGwDAdBgNVHQ4EFgQUmbiM9VI+u0AjGC6VXb6LF1IRc+QwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAwGCCqBHM9VAYN1BQADSAAwRQIgGwp+e1zBqzhw0mIdx1iNEzslZqzpmI2vp2VDDIisr7ACIQCOQe58j0pJskuPFIomLTB662w/x3nMC1IBjKDO80mUOw=="},
                {"数据签名值","MEQCIEv22uQ/svvHQEoUaGQXo+BzcQdjofzXmNuHkaEoq2lyAiB7mKnoflJHs30QP3PuOBf23oBmXf4edeshteaazKo4MQ=="}
            };
        }
    }
}
