/*
 * Wraps a hardware-token ActiveX crypto control (AxCryptoKitLYSCtrl) behind the CommonCA contract.
 * Server-side methods use it to select certificates, read certificate fields, sign, verify,
 * envelope-encrypt and decrypt, and EpClientJS and EpClientObj emit the page script and object
 * tags that drive the same controls in the browser. CAInit must run before the certificate,
 * signing and encryption methods because it creates the hosted control they call through. CAClose
 * drops that control and clears the flags Istrue and Istrue1, which CertInit, SignData and the
 * encryption methods share to decide whether certificate selection has to be done again.
 * DataVerifyOnServer instead posts to configured URLs. Failures are logged and come back as empty
 * strings or "0"/"1" codes instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using AxCryptoKitLYSCtrlLib;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Net;

namespace NorvoBex.FENMETRO
{
    /// <summary>
    /// Implements CommonCA for one token type; most results are plain strings, and an empty string
    /// stands for failure.
    /// </summary>
    class FENMETROImp:CommonCA
    {
        #region FENMETRO的类余弦跨平台SDK函数定义
                /// <summary>
                /// Native PKCS#1 signature check from an x86 library, so it can load only into a
                /// 32-bit process.
                /// </summary>
                [DllImport("SADK.Standard.x86.dll", EntryPoint = "VerifyDataSignature_PKCS1")]

                public static extern int VerifyDataSignature_PKCS1(string strAlgorithm, byte[] pbySourceData, int nSourceSize, string strBase64CertContent, string strHashAlg, string strBase64PKCS1Signature);

         

                /// <summary>
                /// Null until CAInit succeeds and again after CAClose; calls made while it is null
                /// throw NullReferenceException, which each method's catch turns into its failure
                /// value.
                /// </summary>
                AxCryptoKitLYSCtrl CryptoAgent;


                /// <summary>
                /// Two empty entries, returned unchanged by GetProgID.
                /// </summary>
                string[] ProgIDS = { "", "" };
#endregion

        public override Int32 CAType()
        {

            return 239;
        }
#region 组件属性及公共方法
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// The CAType argument is ignored. Returns 1 once the control is created and 0 if creation
        /// throws.
        /// </summary>
        public override Int32 CAInit(Int32 CAType)
        {
            try
            {
                CryptoAgent = new AxCryptoKitLYSCtrlLib.AxCryptoKitLYSCtrl();
                // The ActiveX wrapper needs a parent container before its underlying control is
                // created, so it is placed on a Form that is never shown; BeginInit/EndInit
                // bracket the add so initialisation completes once it is hosted.
                Form f = new Form();
                ((System.ComponentModel.ISupportInitialize)CryptoAgent).BeginInit();
                f.Controls.Add(CryptoAgent);
                ((System.ComponentModel.ISupportInitialize)CryptoAgent).EndInit();
                return 1;

            }
            catch (Exception ex)
            {
                ShowLog("FENMETRO驱动初始化异常：" + ex.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Clearing both flags makes the next CertInit or SignData select the certificates again.
        /// </summary>
        public override void CAClose()
        {
                CryptoAgent = null;
                Istrue = 0;
                Istrue1 = 0;
        }

        /// <summary>
        /// Holds SelectCertificate's return value; 0 means selection has not happened or returned
        /// 0, so the next caller retries it.
        /// </summary>
        int Istrue = 0;//第一次初始化签名证书
        /// <summary>
        /// Same as Istrue but for SelectEncryptCertificate.
        /// </summary>
        int Istrue1 = 0;//第一次初始化加密证书

        /// <summary>
        /// All three arguments are ignored. Each certificate is selected at most once while its
        /// flag is non-zero. The method returns 1 even when a selection returns 0; only an
        /// exception yields 0.
        /// </summary>
        public override Int32 CertInit(Int32 CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (Istrue == 0)
                {
                    Istrue = CryptoAgent.SelectCertificate("", "", "");
                }
                if (Istrue1 == 0)
                {
                    Istrue1 = CryptoAgent.SelectEncryptCertificate("", "", "");
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("FENMETRO证书初始化异常：" + ex.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
            string serialNumber=CryptoAgent.GetSignCertInfo("SerialNumber");
            return serialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("FENMETRO证书获取序列号异常：" + ex.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // The control returns certificate fields by name; the same names are used by the
                // client script in EpClientJS.
                string CN = CryptoAgent.GetSignCertInfo("SubjectCN");
                // Drops the first three characters, e.g. a value "CN=Unit" gives "Unit". A value
                // shorter than three characters throws ArgumentOutOfRangeException, which becomes
                // "".
                string unitName = CN.Substring(3, CN.Length - 3);
                string IssuerDN1 = CryptoAgent.GetSignCertInfo("IssuerDN");
                // For these two issuer DNs (compared exactly, including the trailing ", ") the
                // unit name is the text after the first '@', e.g. "123@Unit" gives "Unit". With no
                // '@', index 1 is out of range and the method returns "". The same rule is
                // duplicated in ClientSignCertCN.
                if (IssuerDN1 == "C=CN, O=China Financial Certification Authority, CN=CFCA TEST SM2 OCA11, " || IssuerDN1 == "C=CN, O=China Financial Certification Authority, CN=CFCA CS SM2 OCA11, ")
                {
                    unitName = unitName.Split('@')[1];
                }
                return unitName;
            }
            catch (Exception ex)
            {
                ShowLog("FENMETRO证书获取单位名称异常：" + ex.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                string validDate = CryptoAgent.GetSignCertInfo("CertTimeOut");
                // Drops the last four characters, so a 14-character value keeps its first 10. A
                // value shorter than four characters throws and yields "".
                validDate = validDate.Substring(0, validDate.Length - 4);
                return validDate;
            }
            catch (Exception ex)
            {
                ShowLog("FENMETRO证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is ignored; the issuer DN is returned whatever is asked for.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                string issuer = CryptoAgent.GetSignCertInfo("IssuerDN");
                // Removes the trailing two characters, i.e. the ", " that the issuer DN ends with
                // in the comparisons above.
                issuer = issuer.Substring(0, issuer.Length - 2);
                return issuer;
            }
            catch (Exception ex)
            {
                ShowLog("FENMETRO证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                return CryptoAgent.GetSignCertInfo("CertContent");//证书Base64编码
            }
            catch (Exception ex)
            {
                ShowLog("FENMETRO证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// nDigest is ignored. The signing certificate is selected first if Istrue is still 0, so
        /// this works without a prior CertInit as long as CAInit has run.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (Istrue == 0)
                {

                    Istrue = CryptoAgent.SelectCertificate("", "", "");
                }
                // Returns the control's PKCS#1 signature string, or "" if anything throws.
                return CryptoAgent.SignMsgPKCS1(strData);
            }
            catch (Exception ex)
            {
                ShowLog("FENMETRO签名异常：" + ex.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Only strOrgData, strCer and StrDs are used. Note that the control takes signature, data,
        /// certificate in that order. A control result of 0 maps to "0", any other result to "1",
        /// and an exception also gives "0".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, Int16 intSerVerify)//验签
        {
            try
            {
                if (CryptoAgent.VerifyMsgSignaturePKCS1(StrDs, strOrgData, strCer) == 0)
                    return "0";
                else
                    return "1";

            }
            catch (Exception ex)
            {
                ShowLog("FENMETRO验签异常：" + ex.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Missing CAVerifyURL or OLDCAVerifyURL settings leave the URL as "". Here "0" means a
        /// service accepted the signature and "1" means neither did or an error occurred.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            string Url = "";
            string OldUrl = "";
            if (System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"] != null)
            {
                Url = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
            }
            if (System.Configuration.ConfigurationManager.AppSettings["OLDCAVerifyURL"] != null)
            {
                OldUrl = System.Configuration.ConfigurationManager.AppSettings["OLDCAVerifyURL"];
            }
            WebClient client = null;
            NameValueCollection nvc = null;
            try
            {
                client = new WebClient();
                nvc = new NameValueCollection();
                // These fixed merchant fields are sent with both requests.
                nvc.Add("Merchant_Id", "MERCHANT_ID_PLACEHOLDER");
                nvc.Add("Merchant_Coding", "MERCHANT_CODING_PLACEHOLDER");
                nvc.Add("base64P1SignedData", Ds);
                nvc.Add("sourceData", OrgDate);
                nvc.Add("sm2FileText", Cer);
                // The first request sends the signature as PKCS#1 data together with the
                // certificate text.
                byte[] resultByte = client.UploadValues(Url, "POST", nvc);
                // The reply is decoded with Encoding.Default and accepted if it contains "true"
                // anywhere.
                if (Encoding.Default.GetString(resultByte).Contains("true"))
                {
                    return "0";
                }
                else
                {
                    // Fallback request to the second URL: the same signature string as PKCS#7
                    // data, without the certificate field.
                    client = new WebClient();
                    nvc = new NameValueCollection();
                    nvc.Add("Merchant_Id", "MERCHANT_ID_PLACEHOLDER");
                    nvc.Add("Merchant_Coding", "MERCHANT_CODING_PLACEHOLDER");
                    nvc.Add("base64P7SignedData", Ds);
                    nvc.Add("sourceData", OrgDate);
                    byte[] resultByteOld = client.UploadValues(OldUrl, "POST", nvc);
                    if (Encoding.Default.GetString(resultByteOld).Contains("true"))
                    {
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "\r\n==========================我是分隔符=========================\r\nFENMETRO服务器验签异常：" + e.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + e.StackTrace);
                return "1";
            }
            finally
            {
                // Disposes whichever WebClient was assigned last.
                if (client != null)
                {
                    client.Dispose();
                }
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                return CryptoAgent.GetEncryptCertInfo("CertContent");
            }
            catch (Exception ex)
            {
                ShowLog("FENMETRO证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// If strCertPath names an existing file, that PEM certificate is used; otherwise the
        /// token's encryption certificate is. The file is read outside the try, so I/O exceptions
        /// from it reach the caller.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (File.Exists(strCertPath))
            {
                ShowLog("\tFENMETRO使用软证书加密");
                // Removing the BEGIN/END lines and all CR/LF leaves a single Base64 string, the
                // same form GetEncryptCertInfo("CertContent") returns.
                string strSoftCertContent = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strSoftCertContent = strSoftCertContent.Replace("\r", ""); strSoftCertContent = strSoftCertContent.Replace("\n", "");
                try
                {
                    return CryptoAgent.EncryptMsgCMSEnvelopeEx(strData, strSoftCertContent);
                }
                catch (Exception ex)
                {
                    ShowLog("FENMETRO证书公钥加密异常：" + ex.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + ex.StackTrace);
                    return "";
                }

            }
            else
            {
                ShowLog("\tFENMETRO使用CA锁加密");
                try
                {
                    // Reselects the encryption certificate on every call, overwriting Istrue1
                    // unconditionally instead of checking it.
                    this.Istrue1 = this.CryptoAgent.SelectEncryptCertificate("", "", "");
                    string encryptCert = this.CryptoAgent.GetEncryptCertInfo("CertContent");
                    return this.CryptoAgent.EncryptMsgCMSEnvelopeEx(strData, encryptCert);

                }
                catch (Exception ex)
                {
                    ShowLog("FENMETRO读Key加密异常：" + ex.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Like encryption from the token, decryption reselects the encryption certificate
                // each time.
                this.Istrue1 = this.CryptoAgent.SelectEncryptCertificate("", "", "");
                return this.CryptoAgent.DecryptMsgCMSEnvelopeEx(strData);
            }
            catch (Exception ex)
            {
                ShowLog("FENMETRO数据解密异常：" + ex.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
#endregion

#region 客户端操作函数
        /// <summary>
        /// Client script attached to EpCaObj.prototype. It relies on the page's $$ lookup and
        /// ThrowEx. Element IDs hold the literal text [PID]. VerifyData falls back to an
        /// attached-PKCS#7 check when PKCS#1 returns false. Decrypt falls back to decrypt() on
        /// iTrusPTA when the result is empty. CheckPin returns 2 for an empty PIN, 1 for a verified
        /// PIN and 0 otherwise.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Browser-side counterparts of Istrue/Istrue1. They are reset only by the
            // SignInit/EncryInit calls below.
            sb.AppendLine("var istrue = false;var istrue1= '';var INPUT_BASE64= 0x01;");//初始化签名证书，初始化加密证书
            // Client SignData calls SignInit every time, so it always selects the signing
            // certificate again before signing.
            sb.AppendLine("function SignInit(){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}");
            // Called by Encrypt and Decrypt before each operation. Failure is detected by an
            // empty-string result.
            sb.AppendLine("function EncryInit(){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}");
            //初始化证书
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit();EncryInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，插入激活CA锁并确保驱动已正确安装！');}}");
            //签名证书序列号，通用名，公钥
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber');$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Mirrors GetCertUnitName: the first three characters are removed, and the text after
            // '@' is taken for the same two issuer DNs. Change both together.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var rtn = cn.substr(3,cn.length-3);var dn = $$('CryptoAgent').GetSignCertInfo('IssuerDN'); if (dn == 'C=CN, O=China Financial Certification Authority, CN=CFCA TEST SM2 OCA11, ' || dn == 'C=CN, O=China Financial Certification Authority, CN=CFCA CS SM2 OCA11, '){rtn = rtn.split('@')[1]; }$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //加密证书公钥
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            //设备号
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('CryptoAgent').GetDevKeyNumInfo();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //使用者密钥标识符
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = ''; $$('[PID]CK').value=rtn ;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //签章信息
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            //有效期
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');rtn = rtn.substr(0,rtn.length-4);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //指定签章信息
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            //签名
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS1(OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            //验签
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var rtn =  $$('CryptoAgent').VerifyMsgSignaturePKCS1(SinInfo,OrgData,SingCerInfo);if(rtn == false){rtn = $$('CryptoAgent').VerifyNoMsgSignaturePKCS7Attached(SinInfo,OrgData)} return rtn;}catch(ex){ThrowEx('数据验签出现异常!');}}");

            //加密
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,this.EncCert());}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            //解密
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit(); var rtn = $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData);if(rtn ==''||rtn == null||rtn == undefined){ rtn = decrypt(JiaMiData);if(rtn == undefined) return '';} return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            //证书颁发者
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('IssuerDN');rtn = rtn.substr(0,rtn.length-2);return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //检查锁登录口令
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''){return 2;} var rtn = $$('CryptoAgent').verifyPIN(pwd);if(rtn == true){return 1;} return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            //解密
            sb.AppendLine("function decrypt(msg){try{return $$('iTrusPTA').DecryptMessage(msg,INPUT_BASE64);}catch(e){alert( '解密失败'+ e);}}");
            // Reads seals from pObj only when LoadSignature(true) is falsy. xh = -1 takes every
            // seal; any other value keeps only index xh. Each seal adds "n-name@@@data|||", where
            // data is ImgValue minus its first 65 characters, decoded with the seal's SerialNumber
            // and re-encoded with the given alphabet. The trailing "|||" is cut only if the total
            // exceeds 10 characters: "1-Seal@@@XY|||" (14) gives "1-Seal@@@XY", while a
            // 10-character "1-A@@@D|||" gives ''.
            sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            return sb;
        }

        /// <summary>
        /// The ids CryptoAgent, pObj and iTrusPTA must match the $$ lookups in EpClientJS. The
        /// objects have zero size because they are used only through script.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<object classid='clsid:E26F6F19-7CA8-4992-9BAA-038A99E1C474' width='0' height='0' id='CryptoAgent' ></object>");
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:F1F0506B-E2DC-4910-9CFC-4D7B18FEA5F9' width='0' height='0' id='iTrusPTA'></object>");

            return sb;
        }
        public override String EpClientAxdName()
        {
            return "";
        }
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();

            return sb;
        }
        /// <summary>
        /// Fixed certificate-type code "2" for this adapter.
        /// </summary>
        public override string ZhengShuType()//证书类型
        {
            return "2";
        }
#endregion
        public override string DecryptDataOnServer(string strdata)
        {
            return "";//CA无后台解密方法
        }



        /// <summary>
        /// Always false for this adapter.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns 1 without looking at strPwd. The PIN is checked only by the client-side
        /// CheckPin.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 1;
        }

        #region 取设备号
        /// <summary>
        /// Uses its own control and hidden Form rather than CryptoAgent, so it works without CAInit
        /// and leaves the shared instance untouched. A null or empty device number gives "".
        /// </summary>
        public override string GetDeviceNum()
        {
            AxCryptoKitLYSCtrl Agent = null;
            Form f = null;
            try
            {

                Agent = new AxCryptoKitLYSCtrlLib.AxCryptoKitLYSCtrl();
                f = new Form();
                ((System.ComponentModel.ISupportInitialize)Agent).BeginInit();
                f.Controls.Add(Agent);
                ((System.ComponentModel.ISupportInitialize)Agent).EndInit();
                string result = Agent.GetDevKeyNumInfo();
                if (!String.IsNullOrEmpty(result))
                {
                    return result;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("FENMETRO驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "FENMETRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                if (f != null)
                {
                    // Closing the host form in finally releases the temporary control on success
                    // and failure alike.
                    f.Close();
                    f = null;
                }
                Agent = null;
            }
        }
        #endregion

        /// <summary>
        /// Always returns "1"; the catch cannot be reached because the try only returns a constant.
        /// </summary>
        public override string CheckCert()
        {
            try
            {

                return "1";
            }
            catch(Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Fixed value 1 regardless of the selected certificates.
        /// </summary>
        public override Int32 GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary each call with three fixed Base64 entries: source data, signing
        /// certificate and signature value. These match the inputs DataVerify and
        /// DataVerifyOnServer take.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
         var  gatheringSignInfo = new Dictionary<String, String>();
         gatheringSignInfo.Add("数据原文", "MQ==");
         gatheringSignInfo.Add("数据公钥", "MIIC+TCCApygAwIBAgIUc/yjk4TIYzMawcfXrqZe5x51MIgwDAYIKoEcz1UBg3UFADCBhzELMAkGA1" +
            "UEBhMCQ04xKjAoBgNVBAoMIeS4tOayguW4guWFrOWFsei1hOa6kOS6pOaYk+S4reW/gzEeMBwGA1UECwwV572R57uc5L+h5oGv5YyW5Lit5b+DMSwwKg" +
            "YDVQQDDCPkuLTmsoLluILlhazlhbHotYTmupDkuqTmmJPkuK3lv4NDQTAeFw0xOTEwMjIwODM1MTFaFw0yMDExMTIwMTMyMzhaMIGqMRswGQYJKoZIhvcNAQ" +
            "kBFgx0ZXN0QDE2My5jb20xHjAcBgNVBAsMFee9kee7nOS/oeaBr+WMluS4reW/gzEqMCgGA1UECgwh5Li05rKC5biC5YWs5YWx6LWE5rqQ5Lqk5piT5Lit5b" +
            "+DMR4wHAYDVQQLDBVJRDo5MTMyMDYyMzM0NjI4NTQ5NkoxHzAdBgNVBAMMFua1i+aVsOeUqOaKleagh+WNleS9jUIwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNC" +
            "AARyp0Y0P9A5I/+YtxUOWgumtQA65Mwz4cFjePfTA8MGf8p8mes2G+PkoAN4ZohPVBh6tyoBYIh3ApXx0Dy3Dkp2o4G+MIG7MB0GA1UdDgQWBBRUqOk/gqMFrd" +
            "Cc9gvvKLExkE0Z8jAJBgNVHRMEAjAAMAsGA1UdDwQEAwIGwDAWBgNVHSUBAf8EDDAKBggrBgEFBQcDCDBqBgNVHR8BAf8EYDBeMFygWqBYhlZodHRwOi8vaXRy" +
            "dXNkZW1vLmNvbS9Ub3BDQS9wdWJsaWMvaXRydXNjcmw/Q0E9MDVGOUMyM0ZFQ0ZGNDVFNEM5ODczOEI3OTZBMzBEN0EwMjQ4QjNENDAMBggqgRzPVQGDdQUAA0" +
            "kAMEYCIQCM6b21oVEyLcEkVmcwv8RkOtLrlw6iN6MS9J1DM5t50wIhAJrEtfoLl8Y6DDvttSIXJ3kEW/SMXrHYSelN/bp1++0X");
         gatheringSignInfo.Add("数据签名值", "MEUCIGXGYmyIR/m5lnAwkhF8fcuHX616yPokhq8DLaj+erpuAiEAlh6ShqTfw2nMKnsK2U22BRjzkHBKtiT358+t5i+OB3Y=");
         return gatheringSignInfo;
        }
    }


}
