/*
 * Adapts a certificate-manager COM object, created by CLSID and driven entirely through reflection
 * InvokeMember calls, to the CommonCA contract. It covers reading fields of the device's first
 * certificate, signing, verifying, PKCS#7 enveloping and PIN checks. CAInit creates the shared
 * g_clsHEBCA instance; CheckUserPin, GetDeviceNum and CheckCert each replace it with a fresh one,
 * and CertInit and SignData refresh SelectSignCert. EpClientJS and EpClientObj emit page-side
 * JavaScript and object tags that repeat the same operations in the browser. GetSealInfo reads
 * seal pictures from an AxWebPDFCtrl control, calls Repair4D2 to post unseen seals to an HTTP
 * service and cache a hash-to-type map under HKLM, then reads that cache back.
 */
using NorvoBex;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Security;
using System.Windows.Forms;

namespace NorvoBex.TELROVIK
{
    class TELROVIKImp : CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID; the entries are only data here and nothing in this class
        /// creates objects from them.
        /// </summary>
        string[] ProgIDS = new string[] { "iWebPDF.PDFReader", "HebcaP11X.CertMgr.1" };
        string qzinfo = "";
        string devicenum = "";
        string clientcertsn = "";
        /// <summary>
        /// MD5 of the seal string, set by Repair4D2 and used by GetSealInfo as the last segment of
        /// the registry cache path.
        /// </summary>
        string sealinfosmd5 = "";
        /// <summary>
        /// MD5 of serial plus device number, set by Repair4D2 and used by GetSealInfo as the middle
        /// segment of the registry cache path.
        /// </summary>
        string sninfomd5 = "";

        /// <summary>
        /// Late-bound certificate manager instance; every certificate, PKCS#7 and device call in
        /// this class goes through it, so it must be set before any of them run.
        /// </summary>
        private Object g_clsHEBCA;
        /// <summary>
        /// Certificate object last chosen through the manager's SelectSignCert. CertInit, SignData
        /// and CheckCert assign it, and LogCirculation logs it out.
        /// </summary>
        private Object SelectSignCert;

        public override int CAType()
        {
            return 66;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                Type type;
                // Resolves the COM class registered under this CLSID. It is the same CLSID that
                // EpClientObj emits for the page's certMgrObj, so server and browser drive the
                // same component.
                type = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9"));
                g_clsHEBCA = Activator.CreateInstance(type);
                // The licence property is set before any other call on the new instance;
                // CheckUserPin, GetDeviceNum and CheckCert repeat this step when they create their
                // own instances.
                type.InvokeMember("Licence", System.Reflection.BindingFlags.SetProperty, null, g_clsHEBCA, new object[] { "YOUR_HEBCA_LICENCE_KEY" });

                // Returns 1 on success and 0 after logging any failure, for example when the class
                // is not registered and CreateInstance throws.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HBNCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        private void LogCirculation()
        {
            try
            {
       
                // Reads the Logined property and logs out only if a session is open. If
                // SelectSignCert is still null, the resulting exception is logged and swallowed.
                if (Convert.ToBoolean(SelectSignCert.GetType().InvokeMember("Logined", System.Reflection.BindingFlags.GetProperty, null, SelectSignCert, new object[] { })))
                {
                    SelectSignCert.GetType().InvokeMember("Logout", System.Reflection.BindingFlags.InvokeMethod, null, SelectSignCert, new object[] { });
                }
            }
            catch (Exception ex)
            {
                ShowLog("HBNCA驱动LogCirculation异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);

            }
        }

        public override void CAClose()
        {
            // Only drops the references; later calls that use g_clsHEBCA fail inside their own
            // catch blocks until CAInit runs again.
            SelectSignCert = null;
            g_clsHEBCA = null;
        }
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Asks the manager to pick the signing certificate and keeps it in SelectSignCert
                // for LogCirculation and later calls.
                SelectSignCert = g_clsHEBCA.GetType().InvokeMember("SelectSignCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });

                // When DetectionTool2.exe sits next to the application, the existing login session
                // is left as it is. Otherwise any open session is closed first. Both paths return
                // 1.
                if (File.Exists(Application.StartupPath + "\\DetectionTool2.exe"))//华北证书检测工具
                {
                    return 1;
                }
                else
                {
                    LogCirculation();
                }
                return 1;
            }

            catch (Exception ex)
            {
                ShowLog("HBNCA证书初始化异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }


        public override string GetCertSN()
        {
            try
            {
                // Takes the signing certificate at index 0 of the manager. If that call or the
                // serial lookup throws, or returns null so ToString throws, the catch returns an
                // empty string.
                Object oSignCert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });
                Object strSn = oSignCert.GetType().InvokeMember("GetSerialNumberHex", System.Reflection.BindingFlags.InvokeMethod, null, oSignCert, new object[] { });
                return strSn.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HBNCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                Object oSignCert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });
                // Subject item 0 of the first signing certificate is returned as the unit name.
                Object strSn = oSignCert.GetType().InvokeMember("GetSubjectItem", System.Reflection.BindingFlags.InvokeMethod, null, oSignCert, new object[] { 0 });
                return strSn.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HBNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // The expiry comes from the NotAfter property of the first encryption certificate,
                // not the signing certificate, and is returned in whatever text form the COM
                // value's ToString gives.
                Object oSignCert = g_clsHEBCA.GetType().InvokeMember("GetEncryptCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });
                Object strSn = oSignCert.GetType().InvokeMember("NotAfter", System.Reflection.BindingFlags.GetProperty, null, oSignCert, new object[] { });
                return strSn.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HBNCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <param name="WhichDN">1:颁发者；0：使用者</param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                Object oSignCert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });
                // Returns the issuer of the first signing certificate.
                Object strSn = oSignCert.GetType().InvokeMember("GetIssuer", System.Reflection.BindingFlags.InvokeMethod, null, oSignCert, new object[] { });
                return strSn.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HBNCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                Object oSignCert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });
                // Returns the first signing certificate encoded as Base64; DataVerify accepts this
                // form through CreateCertFromB64.
                Object strSn = oSignCert.GetType().InvokeMember("GetCertB64", System.Reflection.BindingFlags.InvokeMethod, null, oSignCert, new object[] { });
                return strSn.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HBNCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The signing certificate is chosen again on every call, and the result overwrites
                // the SelectSignCert field shared with LogCirculation.
                SelectSignCert = g_clsHEBCA.GetType().InvokeMember("SelectSignCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });
                // SignText receives the caller's text and the flag 1; nDigest is not passed
                // through. The returned signature's string form is the result.
                Object strSn = SelectSignCert.GetType().InvokeMember("SignText", System.Reflection.BindingFlags.InvokeMethod, null, SelectSignCert, new object[] { strData, 1 });
                return strSn.ToString();
            }
            catch (Exception ex)
            {
                // On failure the log entry also contains the full original text that was to be
                // signed.
                ShowLog("HBNCA签名异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Builds a certificate object from the Base64 signing certificate, as produced by
                // GetCertConext.
                Object oCert = g_clsHEBCA.GetType().InvokeMember("CreateCertFromB64", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { strCer });
                // Success is judged only by whether the call throws: a return without exception
                // gives "1", and any exception, including a bad certificate or signature, gives
                // "0" after logging all three inputs.
                oCert.GetType().InvokeMember("VerifySignatureText", System.Reflection.BindingFlags.InvokeMethod, null, oCert, new object[] { strOrgData, StrDs, 1 });
                return "1";
            }
            catch (Exception ex)
            {
                ShowLog("HBNCA验签异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // The original text is encoded with Encoding.ASCII, which turns each non-ASCII
                // character into '?'. A VerifyCertSign result of 0 maps to "0" and any other value
                // to "1".
                if (EpSignature.SvsManager.VerifyCertSign(Encoding.ASCII.GetBytes(OrgDate), Cer, Ds) == 0)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this failure goes through WriteLog at Error level
                // rather than ShowLog.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "HBNCA服务器验签异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);
                return "0";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the first encryption certificate as Base64, the counterpart of
                // GetCertConext for the signing certificate.
                Object oSignCert = g_clsHEBCA.GetType().InvokeMember("GetEncryptCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });
                Object strSn = oSignCert.GetType().InvokeMember("GetCertB64", System.Reflection.BindingFlags.InvokeMethod, null, oSignCert, new object[] { });
                return strSn.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HBNCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string dataout = "";
            // File.Exists returns false for a null, empty or missing path, so any such value falls
            // through to the device certificate branch.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\t" + "HBNCA使用软证书加密");
                try
                {
                    // Strips the PEM header, footer and line breaks so only the bare Base64 body
                    // remains, which is the form AddRecipientCert is given in the device branch
                    // too.
                    string cert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    cert = cert.Replace("\r", "");
                    cert = cert.Replace("\n", "");
                    Object pkcs7 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, null);
                    pkcs7.GetType().InvokeMember("AddRecipientCert", System.Reflection.BindingFlags.InvokeMethod, null, pkcs7, new object[] { cert });
                    // Envelopes the data for the single recipient certificate and returns the
                    // Base64 result. The second argument 0 is passed unchanged in both branches.
                    dataout = pkcs7.GetType().InvokeMember("EnvelopB64", System.Reflection.BindingFlags.InvokeMethod, null, pkcs7, new object[] { strData, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("HBNCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\t" + "HBNCA使用CA锁加密");
                try
                {
                    // Without a certificate file, the encryption certificate is picked from the
                    // inserted device and its Base64 form becomes the recipient.
                    Object oSignCert2 = g_clsHEBCA.GetType().InvokeMember("SelectEncryptCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, null);
                    Object strCertB64 = oSignCert2.GetType().InvokeMember("GetCertB64", System.Reflection.BindingFlags.InvokeMethod, null, oSignCert2, null);
                    Object pkcs72 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, null);
                    pkcs72.GetType().InvokeMember("AddRecipientCert", System.Reflection.BindingFlags.InvokeMethod, null, pkcs72, new object[] { strCertB64.ToString() });
                    dataout = pkcs72.GetType().InvokeMember("EnvelopB64", System.Reflection.BindingFlags.InvokeMethod, null, pkcs72, new object[] { strData, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("HBNCA读Key加密异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            // Reached only when the chosen branch succeeded; both catches return an empty string
            // directly.
            return dataout;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // A fresh PKCS#7 object un-envelopes the Base64 data; decryption relies on the
                // manager finding the matching private key itself, since no certificate is passed.
                Object pkcs7 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, null);
                Object strDataout = pkcs7.GetType().InvokeMember("UnEnvelopB64", System.Reflection.BindingFlags.InvokeMethod, null, pkcs7, new object[] { strData });
                return strDataout.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("CFCA数据解密异常：" + ex.Message + Environment.NewLine + "CFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder rtn = new StringBuilder();
            //获取配置文件中的lincesekey
            string hbnLicenseKey = ConfigurationManager.AppSettings["HBNLicenseKey"];
            if (string.IsNullOrEmpty(hbnLicenseKey))
            {
                hbnLicenseKey = "YOUR_HEBCA_LICENCE_KEY";
            }
            rtn.AppendLine("var CertMgr = null;");
            // Adds a Date.format helper that replaces y+ with the year's last digits and the other
            // tokens with zero-padded fields. For a month of 3, 'MM' becomes ('00'+3).substr(1) =
            // "03", while a single 'M' gives 3 unpadded.
            rtn.AppendLine("Date.prototype.format = function (fmt){ var o = { 'M+': this.getMonth() + 1, 'd+': this.getDate(), 'h+': this.getHours(), 'm+': this.getMinutes(), 's+': this.getSeconds(),  'q+': Math.floor((this.getMonth() + 3) / 3), 'S': this.getMilliseconds()}; if (/(y+)/.test(fmt)) fmt = fmt.replace(RegExp.$1, (this.getFullYear() + '').substr(4 - RegExp.$1.length));  for (var k in o) if (new RegExp('(' + k + ')').test(fmt)) fmt = fmt.replace(RegExp.$1, (RegExp.$1.length == 1) ? (o[k]) : (('00' + o[k]).substr(('' + o[k]).length))); return fmt;}");
            string Hbjtindex = ConfigurationManager.AppSettings["HBJTIndex"];
            // With HBJTIndex set, the generated InitClientCert applies the same subject filter as
            // CheckCert. The setting's first ';'-separated part is the subject item index, and the
            // rest are accepted values, so "3;A;B" accepts a certificate whose item "3" equals A
            // or B.
            if (!string.IsNullOrEmpty(Hbjtindex))
            {
                // This branch sets the licence to the literal placeholder instead of
                // hbnLicenseKey. Both branches throw if more than one device is present and report
                // a missing driver through ThrowEx.
                rtn.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{$$('certMgrObj').Licence='YOUR_HEBCA_LICENCE_KEY';var specialIs='" + Hbjtindex+ "';var flag=false;if(specialIs.length!=0){var HBJTIndex=specialIs.split(';');if(HBJTIndex.length!=0){"
              + "var cert=$$('certMgrObj').SelectSignCert();var content=cert.GetSubjectItem(HBJTIndex[0]);for(var i=1;i<HBJTIndex.length;i++){if(HBJTIndex[i]==content){flag=true;}}}}else{flag=true;}if($$('certMgrObj').GetDeviceCount()>1)ThrowEx('当前插入了两把锁，请拔掉其中一把后重试');return flag;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            }else
            {
                rtn.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('certMgrObj').Licence = '" + hbnLicenseKey + "';if($$('certMgrObj').GetDeviceCount()>1) ThrowEx('当前插入了两把锁，请拔掉其中一把后重试');return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            }
            // Each generated reader copies its result into a page element whose id starts with the
            // literal [PID] token, and reports device errors through ThrowEx.
            rtn.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('certMgrObj').GetSignCert(0).GetSerialNumberHex();$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            rtn.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('certMgrObj').GetSignCert(0).GetSubjectItem(0);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            rtn.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('certMgrObj').GetSignCert(0).GetCertB64();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            rtn.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('certMgrObj').GetEncryptCert(0).GetCertB64();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Subject item 7 is treated as the device number. When the COM error message says the
            // item does not exist, the function returns an empty string instead of throwing.
            rtn.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('certMgrObj').GetSignCert(0).GetSubjectItem(7);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){if(ex.message=='指定的证书项目不存在') return '';else ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            rtn.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('certMgrObj').SelectEncryptCert().GetCertExtensionByOid('2.5.29.14'); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Formats the encryption certificate's NotAfter with the Date.format helper defined
            // above, in the 'yyyy-MM-dd' pattern.
            rtn.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var d2 = new Date($$('certMgrObj').GetEncryptCert(0).NotAfter); var rtn = d2.format('yyyy-MM-dd');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Seal pictures are read from HBObjNew first, with HBObj as the fallback. The string
            // starts with '|||', which substr(3) removes, so a single seal yields
            // "1-name@@@picture". A missing-data error returns an empty string.
            rtn.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ try{var picObj = eval('(' + $$('HBObjNew').GetAllSealPicB64() + ')');}catch(e){var picObj = eval('(' + $$('HBObj').GetAllSealPicB64() + ')'); }var strPic='|||'; for(var i=0;i<picObj.sealPicInfo.length;i++) { if(picObj.sealPicInfo.length==1) strPic += eval(i+1)+'-'+picObj.sealPicInfo[i].sealName+'@@@'+picObj.sealPicInfo[i].sealPic; else strPic += eval(i+1)+'-'+picObj.sealPicInfo[i].sealName+'@@@'+picObj.sealPicInfo[i].sealPic+ strPic; } var rtn = strPic.substr(3);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){if(ex.message=='指定的数据不存在') return '';else ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // A user cancel, detected by the COM error message text, stores and returns an empty
            // signature instead of throwing; any other error goes to ThrowEx.
            rtn.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; $$('certMgrObj').Licence = '" + hbnLicenseKey + "';var cert = $$('certMgrObj').SelectSignCert(); var rtn = cert.SignText(OrgData,1);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ if(ex.message=='用户取消操作') {var rtn2 = '';$$('[PID]DS').value=rtn2; return rtn2;} else ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // As on the server, verification counts as passed when VerifySignatureText does not
            // throw; the returned r is ignored.
            rtn.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ $$('certMgrObj').Licence = '" + hbnLicenseKey + "';var c = $$('certMgrObj').CreateCertFromB64(SingCerInfo); var r = c.VerifySignatureText(OrgData,SinInfo,1);return true;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            rtn.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('certMgrObj').Licence = '" + hbnLicenseKey + "';var c=$$('certMgrObj').GetEncryptCertCount();var pkcs7 = $$('certMgrObj').CreatePkcs7();pkcs7.AddRecipientCert($$('certMgrObj').SelectEncryptCert().GetCertB64());return pkcs7.EnvelopB64(OrgData, 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            rtn.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('certMgrObj').Licence = '" + hbnLicenseKey + "';var pkcs7 = $$('certMgrObj').CreatePkcs7();return pkcs7.UnEnvelopB64(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            // Returns 2 for an empty PIN, 1 when logging in succeeds, and 0 on any error. The
            // login, logout and login sequence leaves certificate 0 logged in afterwards.
            rtn.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{if(pwd=='')return 2;this.InitClientCert(); $$('certMgrObj').GetCert(0).Login(pwd);$$('certMgrObj').GetCert(0).Logout();$$('certMgrObj').GetCert(0).Login(pwd); return 1; }catch(ex){ return 0;}}");

            rtn.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ this.InitClientCert();return $$('certMgrObj').GetSignCert(0).GetIssuer();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            return rtn;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder rtn = new StringBuilder();
            // The ids HBObj, HBObjNew and certMgrObj are the names the generated JavaScript looks
            // up through $$, so they must stay in step with EpClientJS.
            rtn.AppendLine("<object classid='CLSID:6EE0E832-A96C-480C-AE0A-EB35A9BB9651' width='0' height='0' id='HBObj'></object>");
            rtn.AppendLine("<object classid='CLSID:6EE0E832-A96C-480C-AE0A-EB35A9BB9652' width='0' height='0' id='HBObjNew'></object>");
            rtn.AppendLine("<object classid='CLSID:59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9' width='0' height='0' id='certMgrObj'></object>");
            return rtn;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder rtn = new StringBuilder();
            return rtn;
        }


        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        public override int CheckUserPin(string strPwd)
        {
            try
            {
                Type type;
                type = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9"));
                g_clsHEBCA = Activator.CreateInstance(type);
                type.InvokeMember("Licence", System.Reflection.BindingFlags.SetProperty, null, g_clsHEBCA, new object[] { "YOUR_HEBCA_LICENCE_KEY" });

                Object oSignCert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });
                oSignCert.GetType().InvokeMember("Login", System.Reflection.BindingFlags.InvokeMethod, null, oSignCert, new object[] { strPwd });
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HBNCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }


        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample set keyed by Chinese labels for original data, signing certificate and
            // signature value, each held as a Base64 string.
            Dictionary<string, string> signInfo = new Dictionary<string, string>() 
            {
                    {"数据原文","MQ=="},
                    {"数据公钥","MIIDRTCCAumgAwIBAgIIdB8A+AAh2CgwDAYIKoEcz1UBg3UFADBmMQswCQYDVQQGEwJDTjEOMAwGA1UECAwFaGViZWkxFTATBgNVBAcMDHNoaWppYXpodWFuZzEOMAwGA1UECgwFaGViY2ExDjAMBgNVBAsMBWhlYmNhMRAwDgYDVQQDDAdIQlNNMkNBMB4XDTE3MDgyMTAxMzg1NloXDTIwMDgyMTAxMzg1NlowgcgxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsrPljJfnnIExDjAMBgNVBAoMBWhlYmNhMQ4wDAYDVQQLDAVoZWJjYTEKMAgGA1UECwwBMDE2MDQGA1UEKgwt6KGh5rC05biC55S15a2Q5oub5oqV5qCH5rWL6K+V5Y2V5L2N5LiANDMyOTU0MQ8wDQYIKoEchu9KAQMMATAxMDAuBgNVBAMMJ+ihoeawtOW4gueUteWtkOaLm+aKleagh+a1i+ivleWNleS9jeS4gDBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABOTzrHEknZZ5wD3UEIR50hEMZsskil1k/UM5y8psZ/65SEkPIo41TNIQ2TqIPDXPBkfwsldcU736xevVseT8re6jggEaMIIBFjAMBgNVHRMEBTADAQEAMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDALBgNVHQ8EBAMCAMAwEQYJYIZIAYb4QgEBBAQDAgCAMB8GA1UdIwQYMBaAFHowvaXh9jXCrV0PZtV1Wbo+hZUdMD0GA1UdHwQ2MDQwMqAwoC6GLGh0dHA6Ly9jcmwuaGViY2EuY29tL2NybGRvd25sb2FkL0hCU00yQ0EuY3JsMEgGCCsGAQUFBwEBBDwwOjA4BggrBgEFBQcwAoYsaHR0cDovL2NybC5oZWJjYS5jb20vY3JsZG93bmxvYWQvSEJTTTJDQS5jZXIwHQYDVR0OBBYEFFvzYC47qudrce3LHFZBK3EQ7YloMAwGCCqBHM9VAYN1BQADSAAwRQIhALG/cNoOtt0duNblQ9S0XzRC3/wp5bWb/Yupo44/2bQRAiA/xR+kvmsUaP89bHOYNFb61rWuVsbAPNsKumTaeXCO0A=="},
                    {"数据签名值","MEQCIGFrscHq3RlikrvSywhokVUsc9khmUsCUgyrzwnQNc05AiBsBySaI1v8q6+wrKRSs9BXQVrhsDtMoaO5orK4qB/BXw=="}
            };
            return signInfo;
        }
        public override string GetDeviceNum()
        {
            try
            {
                Type type1;
                Object signCert;
                type1 = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9"));
                // Replaces the shared manager instance with a new licensed one before reading, so
                // later calls on g_clsHEBCA use this instance.
                g_clsHEBCA = Activator.CreateInstance(type1);
                type1.InvokeMember("Licence", System.Reflection.BindingFlags.SetProperty, null, g_clsHEBCA, new object[] { "YOUR_HEBCA_LICENCE_KEY" });
                signCert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });

                // The device number is the hex serial of the first signing certificate, the same
                // value GetCertSN returns. A null result is mapped to an empty string explicitly.
                Object deviceNum = signCert.GetType().InvokeMember("GetSerialNumberHex", System.Reflection.BindingFlags.InvokeMethod, null, signCert, new object[] { });
                if (deviceNum == null)
                {
                    return "";
                }
                return deviceNum.ToString();
            }

            catch (Exception ex)
            {
                ShowLog("HBNCA读取介质号异常：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        public override string CheckCert()//特定证书可判断
        {
            Type type1;
            try
            {
                type1 = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9"));
                g_clsHEBCA = Activator.CreateInstance(type1);
                type1.InvokeMember("Licence", System.Reflection.BindingFlags.SetProperty, null, g_clsHEBCA, new object[] { "YOUR_HEBCA_LICENCE_KEY" });
                // Selecting the signing certificate stores it in the shared SelectSignCert field
                // as well as using it for the filter below.
                SelectSignCert = g_clsHEBCA.GetType().InvokeMember("SelectSignCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });
                string Hbjtindex = ConfigurationManager.AppSettings["HBJTIndex"];
                string certMatched = "0";
                if (!string.IsNullOrEmpty(Hbjtindex))
                {
                    // Same rule as the generated InitClientCert. Element 0 is the subject item
                    // index and the rest are accepted values, so "3;A;B" returns "1" only when
                    // item "3" equals A or B. An empty setting accepts every certificate.
                    string[] HBJTIndex = Hbjtindex.Split(';');
                    if (HBJTIndex.Length != 0)
                    {
                        string content = SelectSignCert.GetType().InvokeMember("GetSubjectItem", System.Reflection.BindingFlags.InvokeMethod, null, SelectSignCert, new object[] { HBJTIndex[0] }).ToString();
                        for (int i = 1; i < HBJTIndex.Length; i++)
                        {
                            if (content.Equals(HBJTIndex[i]))
                            {
                                certMatched = "1";
                            }
                        }
                    }
                }
                else
                {
                    certMatched = "1";
                }
                return certMatched;
            }
            catch (Exception)
            {
                // Any failure, including a missing device or a subject item lookup that throws,
                // counts as no match and is not logged.
                return "0";
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override string GetSignatureInfo(string licence = "")
        {
            // Clears the cached seal string first, so a failed read leaves qzinfo empty rather
            // than stale.
            qzinfo = "";
            Form f = new Form();

            // The host form is fully transparent, borderless, absent from the taskbar and placed
            // far off-screen, yet Visible is true, so the ActiveX control lives in a shown window
            // that the user does not see.
            f.Opacity = 0;
            f.FormBorderStyle = FormBorderStyle.None;
            f.Location = new Point(-22000, -22000);
            f.ShowInTaskbar = false;
            f.Visible = true;
            try
            {
                AxWebPDFLib.AxWebPDFCtrl PDFControl = new AxWebPDFLib.AxWebPDFCtrl();

                #region  将控件添加到窗体Form内

                PDFControl.Dock = DockStyle.Fill;
                PDFControl.Location = new System.Drawing.Point(0, 0);
                PDFControl.Name = "getAllSealPicB641";
                f.Controls.Add(PDFControl);

                #endregion

              
                // The control returns JSON whose sealPicInfo array carries sealType, sealName and
                // sealPic for each seal.
                Newtonsoft.Json.Linq.JObject responseData = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(PDFControl.GetAllSealPicB64());
                Newtonsoft.Json.Linq.JArray List = Newtonsoft.Json.Linq.JArray.Parse(responseData["sealPicInfo"].ToString());
                string sealtype = "";
                string content = "";
                string sealname = "";

              
                string qzqzinfo = "";
                for (int i = 0; i < List.Count; i++)
                {
                    sealtype = List[i]["sealType"].ToString();
                    sealname = List[i]["sealName"].ToString();
                    content = List[i]["sealPic"].ToString();
                    // Builds "type-name@@@picture|||" per seal. For two seals the loop gives
                    // "A-N1@@@P1|||B-N2@@@P2|||", and the trim below removes the final three
                    // characters.
                    qzqzinfo += sealtype + "-" + sealname + "@@@" + content + "|||";
                }
                // With no seals the string is empty, Substring(0, -3) throws
                // ArgumentOutOfRangeException, and the catch returns an empty string.
                qzqzinfo = qzqzinfo.Substring(0, qzqzinfo.Length - 3);
                return qzqzinfo;
            }
            catch (Exception ex)
            {
                ComFunction.ShowLog("HBNCA获取签章信息失败：" + ex.Message);
                return "";
            }
            finally
            {
                if (f != null)
                {
                    // The form, and with it the hosted control, is disposed on every path,
                    // including the early return from the try block.
                    f.Dispose();
                }
                f = null;
            }
        }

        public override string GetSealInfo(string index)
        {

            try
            {
                ComFunction.ShowLog("HBNCA获取签章信息");
                // Certificate fields are read once and shared by every seal entry built below.
                string SerialNumber = GetCertSN();

                string SignCert = GetCertConext();
                string ValidityperiodTime = GetCertValidDate();
                string unitName = GetCertUnitName();

                Newtonsoft.Json.Linq.JArray sealInfos = new Newtonsoft.Json.Linq.JArray();
                HBQZInfo qzInfo = new HBQZInfo();
                qzInfo.certname = unitName;
                qzInfo.signcert = SignCert;
                qzInfo.sealtime = ValidityperiodTime;
                string sw = "";
                string sh = "";

                string qzinfopic = "";
                // The seal string is stored in qzinfo before Repair4D2 runs so that Repair4D2
                // reuses it instead of reading the control again.
                qzinfopic = GetSignatureInfo("");
                qzinfo = qzinfopic;

                // Must run before the registry read below, because it sets sninfomd5 and
                // sealinfosmd5, which form the key path, and may create that key from the service
                // response.
                Repair4D2(1); //修复

                string[] sealinfosImages = System.Text.RegularExpressions.Regex.Split(qzinfopic, "\\|\\|\\|");
                if (sealinfosImages.Length == 0)
                {
                    return "";
                }

                var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                try
                {
                    // Values under this key map seal hash (value name) to seal type (value data),
                    // as written by ParseResponseAndWriteToRegistry; the "ts" value holds the
                    // write time.
                    string keyPath = $@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\DetectionTool4QZ\{sninfomd5}\{sealinfosmd5}";

                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, false))
                    {
                        if (key != null)
                        {
                            foreach (string valueName in key.GetValueNames())
                            {
                                // 跳过 ts 值
                                if (valueName == "ts") continue;

                                object value = key.GetValue(valueName);
                                if (value != null)
                                {
                                    dict[valueName] = value.ToString();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A registry read failure is only logged, so the seals are still returned,
                    // each with an empty seal type.
                    ComFunction.ShowLog("加载数据错误: " + ex.Message);
                }


                int tt = 1;
                foreach (string item in sealinfosImages)
                {
                    // Each item has the form "type-name@@@picture". An empty item, which an empty
                    // seal string produces, has no '-', so Substring(0, -1) throws and the outer
                    // catch returns an empty string.
                    string[] zhwInfo = System.Text.RegularExpressions.Regex.Split(item, "@@@");
                    int i = zhwInfo[0].IndexOf('-');
                    string sealtype1 = zhwInfo[0].Substring(0, i);
                    string sealname = zhwInfo[0].Substring(i + 1);
                    qzInfo.sealimg = zhwInfo[1];
                    qzInfo.sealname = sealname;

                    MemoryStream mstream = new MemoryStream(EpSignature.epsignature.utils.Base64Util.decode(qzInfo.sealimg));

                    // Decodes the picture bytes as an image. Data that is not a valid image throws
                    // here and abandons the whole result through the outer catch.
                    Image myImage = Image.FromStream(mstream);

                    // Only the second seal gets a width and height of 78. Every other seal gets
                    // empty size strings.
                    if (tt == 2)
                    {
                        sw = Convert.ToInt32(78).ToString();
                        sh = Convert.ToInt32(78).ToString();
                    }
                    else
                    {
                        sw = "";
                        sh = "";
                    }
                    qzInfo.index = tt.ToString(); ;
                    tt++;
                    // The hash is computed with the same GetMD5Hash1 used when Repair4D2 sent the
                    // seals, so it matches the value names the service response produced.
                    string hash = GetMD5Hash1(qzInfo.sealimg);

                    string sealType = "";
                    if (dict.TryGetValue(hash, out sealType))
                    {
                        qzInfo.sealtype = sealType;
                    }
                    else
                    {
                        qzInfo.sealtype = "";
                    }

                    qzInfo.sealPicH = sh;
                    qzInfo.sealPicW = sw;   
                    // The single qzInfo object is reused across iterations. Serializing and
                    // re-parsing it on each pass stores a separate snapshot, so later changes do
                    // not alter earlier array entries.
                    sealInfos.Add(Newtonsoft.Json.JsonConvert.DeserializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(qzInfo)));
                }

                ComFunction.ShowLog("最终数据" + sealInfos.ToString());
                return sealInfos.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "HBNCA获取签章信息失败：" + ex.Message + Environment.NewLine + "HBNCA错误堆栈为：" + ex.StackTrace);
            }

            return "";
        }

        private static bool CheckRegistryExists(string snmd5, string sealmd5)
        {
            // Checks the serial-hash key and then the seal-hash subkey under HKLM; true only when
            // both exist.
            using (RegistryKey key = Registry.LocalMachine)
            {
                string path1 = $@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\DetectionTool4QZ\{snmd5}";
                using (RegistryKey subKey = key.OpenSubKey(path1, false))
                {
                    if (subKey == null)
                        return false;
                }

                string path2 = $@"{path1}\{sealmd5}";
                using (RegistryKey subKey = key.OpenSubKey(path2, false))
                {
                    if (subKey == null)
                        return false;
                }
            }
            return true;
        }

        private void ParseResponseAndWriteToRegistry(string jsonReq, string jsonResponse)
        {
            try
            {
                // 1. 解析请求参数
                Newtonsoft.Json.Linq.JObject request = Newtonsoft.Json.Linq.JObject.Parse(jsonReq);
                // These locals hide the fields of the same name, so the fields are not changed
                // here.
                string clientcertsn = request["params"]["clientcertsn"].ToString();
                string devicenum = request["params"]["devicenum"].ToString();
                string sealmd5 = request["params"]["sealmd5"].ToString();

                // 2. 计算注册表路径
                string snmd5 = ComFunction.GetMD5(clientcertsn + devicenum);
                string keyPath = $@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\DetectionTool4QZ\{snmd5}\{sealmd5}";

                // 3. 写入注册表
                using (RegistryKey key = Registry.LocalMachine)
                {
                    // 创建父级键
                    string parentPath = $@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\DetectionTool4QZ\{snmd5}";
                    // CreateSubKey under HKLM throws without write access. The exception lands in
                    // the catch below and is logged, and nothing is cached.
                    using (RegistryKey parentKey = key.CreateSubKey(parentPath))
                    {
                        if (parentKey != null)
                        {
                            // 创建最终键
                            using (RegistryKey subKey = key.CreateSubKey(keyPath))
                            {
                                if (subKey != null)
                                {
                                    string ts = DateTime.Now.ToString("yyyyMMddHHmmss");
                                    // Stores the write time as yyyyMMddHHmmss under "ts"; readers
                                    // skip this value name when building their hash maps.
                                    subKey.SetValue("ts", ts, RegistryValueKind.String);
                                    // 4. 解析响应数据
                                    Newtonsoft.Json.Linq.JObject response = Newtonsoft.Json.Linq.JObject.Parse(jsonResponse);
                                    Newtonsoft.Json.Linq.JArray sealTypeList = Newtonsoft.Json.Linq.JArray.Parse(response["params"]["sealtypelist"].ToString());



                                    // 5. 遍历数据并写入子键
                                    foreach (Newtonsoft.Json.Linq.JToken item in sealTypeList)
                                    {
                                        string keyName = item["sealtype"].ToString();
                                        string value = item["sealhash"].ToString();

                                        if (!string.IsNullOrEmpty(keyName) && !string.IsNullOrEmpty(value))
                                        {
                                            // The value name is the seal hash and the data is the
                                            // seal type. An entry with an empty type or hash is
                                            // skipped, and a repeated hash overwrites the earlier
                                            // one.
                                            subKey.SetValue(value, keyName, RegistryValueKind.String);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ComFunction.ShowLog("签章数据设置失败: " + ex.Message);
            }
        }

        private string GetMD5Hash1(string str)
        {
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                // Decodes the Base64 input, hashes the bytes with MD5 and re-encodes the 16-byte
                // digest as a 24-character Base64 string. Input that is not valid Base64 throws
                // FormatException.
                return Convert.ToBase64String(md5.ComputeHash(Convert.FromBase64String(str)));
            }
        }

        private static List<string> ExtractSealImages(string input)
        {
            List<string> sealImages = new List<string>();

            // 1. 按 ||| 分割字符串
            string[] parts = input.Split(new[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string part in parts)
            {
                // 2. 按 @@@ 分割每个部分
                string[] items = part.Split(new[] { "@@@" }, StringSplitOptions.RemoveEmptyEntries);

                // 3. 提取 sealpig（第二个元素）
                if (items.Length >= 2)
                {
                    sealImages.Add(items[1]);
                }
            }

            return sealImages;
        }

        public override int Repair4D2(int repairType)
        {

            try
            {
                // 设备号
                string devicenum = GetDeviceNum();
                this.devicenum = devicenum;

                // 序列号
                string clientcertsn = GetCertSN();
                this.clientcertsn = clientcertsn;
  

                // 印章信息
                string sealinfos = this.qzinfo;
                if (string.IsNullOrEmpty(sealinfos))
                {
                    sealinfos = GetSignatureInfo("");
                }

                // 印章信息MD5
                string sealinfosmd = ComFunction.GetMD5(sealinfos);
                this.sealinfosmd5 = sealinfosmd;
                // 拼接后 MD5
                string snmd = ComFunction.GetMD5(clientcertsn + devicenum);
                this.sninfomd5 = snmd;
             

                // 检测注册表是否存在
                if (CheckRegistryExists(snmd, sealinfosmd))
                {
                    return 0;
                }

                // Platform code, secret and service base address each fall back to placeholder
                // literals when the app setting is empty or missing.
                string epointplatformcode = ConfigurationManager.AppSettings["epointplatformcodeHB"];
                if (string.IsNullOrEmpty(epointplatformcode))
                {
                    epointplatformcode = "YOUR_PLATFORM_CODE";
                }

                string epointsecret = ConfigurationManager.AppSettings["epointsecretHB"];
                if (string.IsNullOrEmpty(epointsecret))
                {
                    epointsecret = "YOUR_PLATFORM_SECRET";
                }

                string epointbusinessweb = ConfigurationManager.AppSettings["epointcabusinesswebHB"];
                if (string.IsNullOrEmpty(epointbusinessweb))
                {
                    epointbusinessweb = "https://sealservice.example/EpQzService";
                }

                // The service path is appended to whatever base address was configured, so the
                // setting must not already end with this path.
                epointbusinessweb += "/rest/epqzservice/v3/seal/identityseal";

                long ts = ComFunction.GetUTCTime();
                // The token is built from the platform code and the UTF-8 bytes of the secret; the
                // lifetime argument is 2 * 60 = 120.
                string token = AlvorioServiceSecurity.Auth.TokenAuth.CreateToken(
                    new AlvorioServiceSecurity.Util.Mac(epointplatformcode,
                        System.Text.Encoding.UTF8.GetBytes(epointsecret)), 2 * 60);


                List<string> images = ExtractSealImages(sealinfos);


                // 构建JSON
                StringBuilder jsonBuilder = new StringBuilder();
                StringBuilder sealListBuilder = new StringBuilder();

                // 构建sealist数组
                    foreach (string img in images)
                    {
                        // Each image is sent with the same hash that GetSealInfo later computes to
                        // look up its type.
                        string hashHex = GetMD5Hash1(img);

                        // 添加逗号分隔符（非空时）
                        if (sealListBuilder.Length > 0) sealListBuilder.Append(",");

                        sealListBuilder.Append("{");
                        // Values are inserted into the JSON text without escaping. The Base64
                        // pictures and hashes contain no quotes, so the array parses as long as
                        // that holds.
                        sealListBuilder.AppendFormat("\"sealimg\":\"{0}\",", img);
                        sealListBuilder.AppendFormat("\"sealhash\":\"{0}\"", hashHex);
                        sealListBuilder.Append("}");
                    }
                
                

                jsonBuilder.Append("{");
                jsonBuilder.Append("\"reqid\":\"" + Guid.NewGuid().ToString() + "\",");
                jsonBuilder.Append("\"platformcode\":\"" + epointplatformcode + "\",");
                jsonBuilder.Append("\"timestamp\":\"" + ts.ToString() + "\",");
                jsonBuilder.Append("\"token\":\"" + token + "\",");
                jsonBuilder.Append("\"params\":{");
                jsonBuilder.Append("\"devicenum\":\"" + devicenum + "\",");
                jsonBuilder.Append("\"sealmd5\":\"" + sealinfosmd + "\",");
                jsonBuilder.Append("\"clientcertsn\":\"" + clientcertsn + "\",");
                jsonBuilder.AppendFormat("\"sealist\":[{0}]", sealListBuilder.ToString());
                jsonBuilder.Append("}");
                jsonBuilder.Append("}");

                string jsonReq = jsonBuilder.ToString();

                // 发送请求
                string res = HttpPost(epointbusinessweb, jsonBuilder.ToString());
                Newtonsoft.Json.Linq.JObject data = Newtonsoft.Json.Linq.JObject.Parse(res);     
           
                // A code of "0" counts as failure. The request is logged with the token masked as
                // *** and nothing is written to the registry.
                if (data["code"].ToString().Equals("0"))
                {
                    ComFunction.ShowLog("失败...." + (string.IsNullOrEmpty(token) ? jsonReq : jsonReq.Replace(token, "***")));
                    ComFunction.ShowLog("失败...." + res);
                    return 0;
                }

                // Passes the request text too, because the registry path is derived from the
                // serial, device number and seal hash inside it.
                ParseResponseAndWriteToRegistry(jsonReq, res);

                return 0;
            }
            catch (Exception ex)
            {

                ComFunction.ShowLog("操作失败...." + ex.Message);
                return 0;
            }

        }
        public  string GetSealType(string sealhash)
        {
            string tt = "";
            var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // Reads a fixed path whose last two segments are the literals "A" and "B", skipping
            // "ts" and returning the type stored for the given hash, or an empty string.
            string keyPath = $@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\DetectionTool4QZ\{"A"}\{"B"}";
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, false))
                {
                    if (key != null)
                    {
                        foreach (string valueName in key.GetValueNames())
                        {
                            // 跳过 ts 值
                            if (valueName == "ts") continue;

                            object value = key.GetValue(valueName);
                            if (value != null)
                            {
                                dict[valueName] = value.ToString();
                            }
                        }
                    }
                }
                if (dict.TryGetValue(sealhash, out tt))
                {
                    return tt;
                }
                else
                {
                    return "";
                }

            }
            catch (Exception ex)
            {
                ComFunction.ShowLog("加载数据错误: " + ex.Message);

                return "";
            }


        }
        
   

        static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // Accepts the server certificate only when the platform reports no SSL policy errors.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

private string HttpPost(string Uri, string JsonStr)
{
    try
    {
        // 全局设置
        ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3;
        ServicePointManager.CheckCertificateRevocationList = false;
        ServicePointManager.DefaultConnectionLimit = 100;
        ServicePointManager.Expect100Continue = true;
        // This second assignment replaces the Ssl3 value set above, leaving TLS 1.0, 1.1 and 1.2
        // enabled.
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

        // 创建请求
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Uri);
        request.Method = "POST";
        request.ContentType = "application/json";
        request.Proxy = null;
        request.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 6.1; zh-CN; rv:1.9.2.13) Gecko/20101203 Firefox/3.6.13";
        request.Headers.Add("Accept-Language", "zh-cn,en-us;q=0.8,zh-hk;q=0.6,ja;q=0.4,zh;q=0.2");
        request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
        // Both the connect and read/write timeouts are 2000 milliseconds; a slower service makes
        // the call fail and return an empty string.
        request.Timeout = 2000;
        request.ReadWriteTimeout = 2000;
        // 发送数据
        if (!string.IsNullOrEmpty(JsonStr))
        {
            using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
            {
                writer.Write(JsonStr);
                writer.Flush();
                writer.Close();
            }
        }

        // 获取响应
        using (StreamReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()))
        {
            return reader.ReadToEnd();
        }
    }
    catch (Exception ex)
    {
        ComFunction.ShowLog("请求异常: " + ex.Message);
        return "";
    }
}
    }
}
