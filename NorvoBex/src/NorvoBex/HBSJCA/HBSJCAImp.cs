/*
 * Wraps a COM certificate manager that is created from a CLSID and driven entirely through
 * late-bound reflection calls, and exposes its signing, verification, envelope encryption and
 * decryption, certificate field reads and PIN checks as CommonCA overrides. CAInit, or any of
 * CheckUserPin, GetDeviceNum and CheckCert (each of which recreates the manager), must run before
 * the other methods, because they all call into g_clsHEBCA. CertInit or CheckCert fills
 * SelectSignCert, which SignData and LogCirculation then use. GetEncryptSK envelopes data for the
 * local certificate and for a second certificate fetched over HTTP, and packs both results into
 * one JSON string that GetDecryptSK and the emitted browser script read back. GetSealInfo collects
 * seal images through a hidden ActiveX form and then calls Repair4D2, which posts the seal hashes
 * to a service and caches the returned seal types under HKLM. GetSealInfo then reads that cache
 * using the MD5 keys that Repair4D2 leaves in fields.
 */
using System;
using EpSignature;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using NorvoBex.TBFile;
using System.Windows.Forms;
using System.Configuration;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;

namespace NorvoBex.HBSJCA
{
    /// <summary>
    /// The failure value of each override is 0, "0" or an empty string, so callers can tell failure
    /// apart without exceptions: every member that talks to COM, the registry or the network
    /// catches its own exceptions and logs them.
    /// </summary>
    class HBSJCAImp : CommonCA
    {
        public HBSJCAImp()
        {

        }
        /// <summary>
        /// Returned as-is by GetProgID; the array holds two ProgID strings.
        /// </summary>
        private string[] ProgIDS = new string[2] { "iWebPDF.PDFReader", "HebcaP11X.CertMgr.1" };

        /// <summary>
        /// Manager instance that nearly every method calls into. It is null until CAInit,
        /// CheckUserPin, GetDeviceNum or CheckCert creates it, and CAClose sets it back to null;
        /// calls made while it is null throw and land in each method's catch.
        /// </summary>
        private object g_clsHEBCA = null;

        /// <summary>
        /// Certificate object the user picked in CertInit or CheckCert; SignData and LogCirculation
        /// need it set, otherwise they fail into their catch blocks.
        /// </summary>
        private object SelectSignCert;

        //签章信息，用于注册表存储
		private string qzinfo = "";
		/// <summary>
		/// Set by Repair4D2 from GetDeviceNum and GetCertSN; in the shown code both read
		/// GetSerialNumberHex of signing certificate 0, so they hold the same value.
		/// </summary>
		private string devicenum = "";
		private string clientcertsn = "";
		/// <summary>
		/// The two MD5 strings computed in Repair4D2 form the two registry subkey levels that
		/// GetSealInfo reads after calling Repair4D2.
		/// </summary>
		private string sealinfosmd5 = "";
		private string sninfomd5 = "";

        public override int CAType()
        {
            return 338;
        }



        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 once the manager object exists and its Licence property is set, and 0 after
        /// logging if the class cannot be created or the property set throws.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID does not itself fail for an unregistered class;
                // Activator.CreateInstance then throws a COMException, which the catch turns into
                // 0.
                Type type = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9")); //"HebcaP11X.CertMgr"
                g_clsHEBCA = Activator.CreateInstance(type);
                type.InvokeMember("Licence", BindingFlags.SetProperty, null, g_clsHEBCA, new object[] { "YOUR_HEBCA_LICENCE" });
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("HBSJCA驱动初始化异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        #region 检查操作锁


        /// <summary>
        /// Logs the selected certificate out only when its Logined property converts to true; any
        /// error, including a null SelectSignCert, is logged and swallowed.
        /// </summary>
        private void LogCirculation()
        {
            try
            {
                if (Convert.ToBoolean(SelectSignCert.GetType().InvokeMember("Logined", BindingFlags.GetProperty, null, SelectSignCert, new object[] { })))
                {
                    SelectSignCert.GetType().InvokeMember("Logout", BindingFlags.InvokeMethod, null, SelectSignCert, new object[] { });
                }
            }
            catch (Exception e)
            {
                ShowLog("HBSJCA驱动LogCirculation异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
            }
        }
        #endregion


        /// <summary>
        /// Only drops the references; every later call into the manager fails into its catch until
        /// CAInit or a recreating method runs again.
        /// </summary>
        public override void CAClose()
        {
            SelectSignCert = null;
            g_clsHEBCA = null;
        }

        /// <summary>
        /// Prompts for the signing certificate through the manager's SelectSignCert, then applies
        /// the optional HBJTIndex rule before returning 1.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                SelectSignCert = g_clsHEBCA.GetType().InvokeMember("SelectSignCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });      // 选择签名证书
                // HBJTIndex has the form "item;expected": for "2;X", GetSubjectItem("2") must
                // equal "X" exactly, else the method returns 0. A value without ';' makes
                // arrzanghao[1] throw, and the catch then returns 0.
                string hbjtindex = ConfigurationManager.AppSettings["HBJTIndex"];
                if (!string.IsNullOrEmpty(hbjtindex))
                {
                    string[] arrzanghao = hbjtindex.Split(';');
                    if (arrzanghao.Length > 0)
                    {
                        if (!SelectSignCert.GetType().InvokeMember("GetSubjectItem", BindingFlags.InvokeMethod, null, SelectSignCert, new object[] { arrzanghao[0] }).ToString().Equals(arrzanghao[1]))
                        {
                            return 0;
                        }
                    }
                }
                // When DetectionTool2.exe sits beside the application, the method returns success
                // without touching the login state of the selected certificate.
                if (File.Exists(Application.StartupPath + "\\DetectionTool2.exe"))
                {
                    return 1;
                }
                // Otherwise a logged-in selected certificate is logged out before success is
                // reported.
                LogCirculation();
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("HBSJCA证书初始化异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads signing certificate at index 0 from the manager, not SelectSignCert, so it works
        /// after CAInit alone.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                object signCert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });       // 选择签名证书
                return signCert.GetType().InvokeMember("GetSerialNumberHex", BindingFlags.InvokeMethod, null, signCert, new object[] { }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("HBSJCA证书获取序列号异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Subject item 0 of signing certificate 0 is used as the unit name.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                object signCert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });       // 选择签名证书
                return signCert.GetType().InvokeMember("GetSubjectItem", BindingFlags.InvokeMethod, null, signCert, new object[] { 0 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("HBSJCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Validity comes from NotAfter of encryption certificate 0, and ToString of the returned
        /// COM value decides its format.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                object encCert = g_clsHEBCA.GetType().InvokeMember("GetEncryptCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });       // 选择加密证书
                return encCert.GetType().InvokeMember("NotAfter", BindingFlags.GetProperty, null, encCert, new object[] { }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("HBSJCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Returns the full issuer string of signing certificate 0; GetEncryptSK splits it to pick
        /// out the CN part.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                object signCert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });       // 选择签名证书
                return signCert.GetType().InvokeMember("GetIssuer", BindingFlags.InvokeMethod, null, signCert, new object[] { }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("HBSJCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Base64 of signing certificate 0; GetEncryptSK sends it in its request body and
        /// GetSealInfo stores it per seal.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                object signCert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });       // 选择签名证书
                return signCert.GetType().InvokeMember("GetCertB64", BindingFlags.InvokeMethod, null, signCert, new object[] { }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("HBSJCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs with SelectSignCert, so CertInit or CheckCert must have run first. The second
        /// argument is always 1, whatever nDigest is, and the original text is written to the log
        /// on failure.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                return SelectSignCert.GetType().InvokeMember("SignText", BindingFlags.InvokeMethod, null, SelectSignCert, new object[] { strData, 1 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("HBSJCA签名异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// The value returned by VerifySignatureText is not inspected, so "1" means only that both
        /// calls completed without throwing, and any exception yields "0".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                object cert = g_clsHEBCA.GetType().InvokeMember("CreateCertFromB64", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { strCer });
                cert.GetType().InvokeMember("VerifySignatureText", BindingFlags.InvokeMethod, null, cert, new object[] { strOrgData, StrDs, 1 });
                return "1";
            }
            catch (Exception e)
            {
                ShowLog("HBSJCA验签异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Encoding.ASCII turns every non-ASCII character into '?', so only ASCII original text is
        /// checked byte for byte; a zero result from VerifyCertSign maps to "0" and anything else
        /// to "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (SvsManager.VerifyCertSign(Encoding.ASCII.GetBytes(OrgDate), Cer, Ds) == 0)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception e)
            {
                this.WriteLog(CABase.LogLevel.Error, "HBSJCA服务器验签异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
                return "0";
            }
        }

        /// <summary>
        /// Base64 of encryption certificate 0.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                object encCert = g_clsHEBCA.GetType().InvokeMember("GetEncryptCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });       // 选择加密证书
                return encCert.GetType().InvokeMember("GetCertB64", BindingFlags.InvokeMethod, null, encCert, new object[] { }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("HBSJCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Produces a JSON holding two envelopes of strData: CAKey for a local certificate and ZJB
        /// for a certificate fetched from the configured server. An empty string is returned if
        /// either the local envelope or the packing step throws.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Both branches either assign CAKeyVal or return, which keeps it definitely assigned
            // for the JSON built further down.
            string CAKeyVal;
            string ZJBVal;
            //============================================================================
            if (File.Exists(strCertPath))        //如果指纹办此参数存在文件，那么使用软证书加密
            {
                ShowLog("\tHBSJCA使用软证书加密");
                //指尖办公钥还是用非指尖办让用户选择那个CA藐视的，所以采用人家默认的加密方式
                try
                {
                    // Strips the PEM header, footer and line breaks so that only the bare Base64
                    // body reaches AddRecipientCert.
                    string SoftCert = File.ReadAllText(strCertPath);
                    SoftCert = SoftCert.Replace("-----BEGIN CERTIFICATE-----", "");
                    SoftCert = SoftCert.Replace("-----END CERTIFICATE-----", "");
                    SoftCert = SoftCert.Replace("\r", "");
                    SoftCert = SoftCert.Replace("\n", "");

                    object pkcs7 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7", BindingFlags.InvokeMethod, null, g_clsHEBCA, null);
                    pkcs7.GetType().InvokeMember("AddRecipientCert", BindingFlags.InvokeMethod, null, pkcs7, new object[] { SoftCert });
                    // EnvelopB64 with flag 0 returns the Base64 envelope for the one recipient
                    // added above.
                    CAKeyVal = pkcs7.GetType().InvokeMember("EnvelopB64", BindingFlags.InvokeMethod, null, pkcs7, new object[] { strData, 0 }).ToString();
                }
                catch (Exception e)
                {
                    ShowLog("HBSJCA证书公钥加密异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else           //如果指纹办此参数不存在文件，那么使用CA锁加密
            {
                //============================================================================
                ShowLog("\tHBSJCA使用CA锁加密");
                try
                {
                    // SelectEncryptCert may prompt the user; its Base64 becomes the sole recipient
                    // of this envelope.
                    object m_EncCert = g_clsHEBCA.GetType().InvokeMember("SelectEncryptCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, null);        // 选择加密证书
                    m_EncCert = m_EncCert.GetType().InvokeMember("GetCertB64", BindingFlags.InvokeMethod, null, m_EncCert, null);
                    object pkcs7 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7", BindingFlags.InvokeMethod, null, g_clsHEBCA, null);
                    pkcs7.GetType().InvokeMember("AddRecipientCert", BindingFlags.InvokeMethod, null, pkcs7, new object[] { m_EncCert.ToString() });
                    CAKeyVal = pkcs7.GetType().InvokeMember("EnvelopB64", BindingFlags.InvokeMethod, null, pkcs7, new object[] { strData, 0 }).ToString();
                }
                catch (Exception e)
                {
                    ShowLog("HBSJCA读Key加密异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            //============================================================================
            try
            {
                // Body is built by concatenation without escaping, which works here because Base64
                // output holds no quote or backslash. If GetCertConext failed, an empty
                // certificate is sent.
                string strParam = "{\"signCertB64\":\"" + GetCertConext() + "\"}";
                string strGETENCCERT = "";
                try
                {
                    // A missing key makes the indexer return null and ToString throw; the empty
                    // catch leaves the string empty so that the fallback below applies.
                    strGETENCCERT = ConfigurationManager.AppSettings["HBSJUrl"].ToString();
                }
                catch (Exception)
                {
                }
                if (string.IsNullOrEmpty(strGETENCCERT))
                {
                    strGETENCCERT = "https://cloud.hebca.com:8990";
                }
                // GETENCCERT is appended to the base address; RtnCode "1" marks a request that got
                // a reply.
                var objRtn = ComFunction.PostMsg(strGETENCCERT + GETENCCERT, Encoding.UTF8.GetBytes(strParam));
                string zjb = "";
                if (objRtn.RtnCode == "1")        // 调用请求申请成功
                {
                    JObject jObj = JObject.Parse(objRtn.RtnContent.ToString());           // 获取字符串为对象

                    // Code "0" means the server found a certificate at data.encCertB64. A reply
                    // without "code" or "data" throws, and the outer catch returns an empty
                    // string.
                    if (jObj["code"].ToString() == "0")       // 请求返回值为0说明且结果为成功
                    {
                        zjb = jObj["data"]["encCertB64"].ToString();
                        ShowLog("HBSJCA 获取指尖办证书成功，证书为：" + zjb);
                    }
                    else        // 请求错误码非0则为申请失败
                    {
                        ShowLog("HBSJCA 获取指尖办证书异常，errorcode：" + jObj["code"].ToString());
                    }
                }
                else
                {
                    ShowLog("HBSJCA 获取指尖办证书异常，服务器请求异常");
                }
                // ZJB stays empty when no certificate came back, and the result still carries both
                // entries, with an empty ZJB EnCrypted.
                string ZJB = "";
                if (!string.IsNullOrEmpty(zjb))
                {
                    object m_EncCert1 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7", BindingFlags.InvokeMethod, null, g_clsHEBCA, null);        // 选择加密证书
                    m_EncCert1.GetType().InvokeMember("AddRecipientCert", BindingFlags.InvokeMethod, null, m_EncCert1, new object[] { zjb.ToString() });
                    ZJB = m_EncCert1.GetType().InvokeMember("EnvelopB64", BindingFlags.InvokeMethod, null, m_EncCert1, new object[] { strData, 0 }).ToString();
                }

                string GovName = "";
                string rtnGovName = "";
                try
                {
                    // The issuer is split on commas, and the text after '=' of the last part
                    // containing "CN=" is kept; for example "C=CN, O=Org, CN=Root" gives "Root",
                    // and a value that itself holds '=' is cut at it.
                    GovName = GetCertDN("");
                    string[] Norole = GovName.Split(',');
                    for (int i = 0; i < Norole.Length; i++)
                    {
                        if (Norole[i].ToString().Contains("CN="))
                        {
                            rtnGovName = Norole[i].ToString().Split('=')[1].ToString();
                        }
                    }
                    if (string.IsNullOrEmpty(rtnGovName))
                    {
                        ShowLog("\tHBSJCA获取证书CA标识异常，颁发者DN项为：" + GovName);
                    }
                }
                catch (Exception)
                {
                    ShowLog("\tHBSJCA 获取证书CA标识异常");
                }
                // Final shape is
                // {"CAKey":[{"EnCrypted":...,"Ext":""}],"ZJB":[{"EnCrypted":...,"Ext":CN}]};
                // values are inserted unescaped, and GetDecryptSK and the script Decrypt read
                // CAKey[0].EnCrypted.
                strData = "{\"CAKey\":[{\"EnCrypted\":\"" + CAKeyVal + "\",\"Ext\":\"\"}],\"ZJB\":[{\"EnCrypted\":\"" + ZJB + "\",\"Ext\":\"" + rtnGovName + "\"}]}";
            }
            catch (Exception e)
            {
                ShowLog("HBSJCA 指尖办加密异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
                return "";
            }
            return strData;
        }

        /// <summary>
        /// Accepts either the JSON written by GetEncryptSK or a bare Base64 envelope, and unwraps
        /// it with the key held by the device.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string oriValue = "";
                try
                {
                    // Input that is not JSON, or that lacks CAKey, throws here, and the catch
                    // falls back to treating the whole input as the envelope.
                    oriValue = JObject.Parse(strData)["CAKey"].ToString();
                    if (oriValue != null)
                    {
                        // If CAKey held several entries, the EnCrypted value of the last one is
                        // kept.
                        foreach (JToken row in JArray.Parse(oriValue))
                        {
                            oriValue = ((JObject)row).GetValue("EnCrypted").ToString();
                        }
                    }
                }
                catch (Exception)
                {
                    oriValue = strData;
                }
                object pkcs7 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7", BindingFlags.InvokeMethod, null, g_clsHEBCA, null);
                return pkcs7.GetType().InvokeMember("UnEnvelopB64", BindingFlags.InvokeMethod, null, pkcs7, new object[] { oriValue }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("HBSJCA数据解密异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }



        /// <summary>
        /// Builds browser script that defines EpCaObj prototype methods calling the page object
        /// certMgrObj, which uses the same CLSID as CAInit. The licence comes from HBNLicenseKey or
        /// a built-in default and is pasted into single-quoted script literals without escaping.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strScript = new StringBuilder();
            string strLicence = ConfigurationManager.AppSettings["HBNLicenseKey"];
            if (string.IsNullOrEmpty(strLicence))
            {
                strLicence = "YOUR_HEBCA_LICENCE";
            }
            strScript.AppendLine("var CertMgr = null;");
            // Adds a Date.format helper; CertYouXiaoQi uses it to render NotAfter as yyyy-MM-dd.
            strScript.AppendLine("Date.prototype.format = function (fmt){ var o = { 'M+': this.getMonth() + 1, 'd+': this.getDate(), 'h+': this.getHours(), 'm+': this.getMinutes(), 's+': this.getSeconds(),  'q+': Math.floor((this.getMonth() + 3) / 3), 'S': this.getMilliseconds()}; if (/(y+)/.test(fmt)) fmt = fmt.replace(RegExp.$1, (this.getFullYear() + '').substr(4 - RegExp.$1.length));  for (var k in o) if (new RegExp('(' + k + ')').test(fmt)) fmt = fmt.replace(RegExp.$1, (RegExp.$1.length == 1) ? (o[k]) : (('00' + o[k]).substr(('' + o[k]).length))); return fmt;}");
            string strhbjtindex = ConfigurationManager.AppSettings["HBJTIndex"];
            if (!string.IsNullOrEmpty(strhbjtindex))
            {
                string[] arrzanghao = strhbjtindex.Split(';');
                // Mirrors the CertInit HBJTIndex rule in the browser, so arrzanghao needs both
                // parts here too. It also raises an error when more than one device is plugged in.
                strScript.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('certMgrObj').Licence = '" + strLicence + "';var index= '" + arrzanghao[0] + "'; var cert  =$$('certMgrObj').SelectSignCert();var content = cert.GetSubjectItem(index); if(content !='" + arrzanghao[1] + "')return false;if($$('certMgrObj').GetDeviceCount()>1) ThrowEx('当前插入了两把锁，请拔掉其中一把后重试');return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            }
            else
            {
                strScript.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('certMgrObj').Licence = '" + strLicence + "';if($$('certMgrObj').GetDeviceCount()>1) ThrowEx('当前插入了两把锁，请拔掉其中一把后重试');return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            }
            // Used by Decrypt to decide whether its input is the JSON from GetEncryptSK; a
            // non-string input yields undefined, which is falsy.
            strScript.AppendLine("function isJSON(str) {if (typeof str == 'string'){try { var obj=JSON.parse(str); if(typeof obj == 'object' && obj){ return true;}else{ return false; }}catch(e){ return false; }}}");
            // Each getter also writes its result into a page field, and raises a readable error
            // when the device cannot be read.
            strScript.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('certMgrObj').GetSignCert(0).GetSerialNumberHex();$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            strScript.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('certMgrObj').GetSignCert(0).GetSubjectItem(0);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strScript.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('certMgrObj').GetSignCert(0).GetCertB64();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            strScript.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('certMgrObj').GetEncryptCert(0).GetCertB64();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Subject item 7 serves as the device number; only the "item does not exist" message
            // is turned into an empty result.
            strScript.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('certMgrObj').GetSignCert(0).GetSubjectItem(7);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){if(ex.message=='指定的证书项目不存在') return '';else ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strScript.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('certMgrObj').SelectEncryptCert().GetCertExtensionByOid('2.5.29.14'); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strScript.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var d2 = new Date($$('certMgrObj').GetEncryptCert(0).NotAfter); var rtn = d2.format('yyyy-MM-dd');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Reads seal pictures from HBObjNew first and falls back to HBObj when that call
            // throws; a "data does not exist" error yields an empty string.
            strScript.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ try{var picObj = eval('(' + $$('HBObjNew').GetAllSealPicB64() + ')');}catch(e){var picObj = eval('(' + $$('HBObj').GetAllSealPicB64() + ')'); }var strPic='|||'; for(var i=0;i<picObj.sealPicInfo.length;i++) { if(picObj.sealPicInfo.length==1) strPic += eval(i+1)+'-'+picObj.sealPicInfo[i].sealName+'@@@'+picObj.sealPicInfo[i].sealPic; else strPic += eval(i+1)+'-'+picObj.sealPicInfo[i].sealName+'@@@'+picObj.sealPicInfo[i].sealPic+ strPic; } var rtn = strPic.substr(3);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){if(ex.message=='指定的数据不存在') return '';else ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // A user cancel stores and returns an empty signature instead of raising an error.
            strScript.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; $$('certMgrObj').Licence = '" + strLicence + "';var cert = $$('certMgrObj').SelectSignCert(); var rtn = cert.SignText(OrgData,1);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ if(ex.message=='用户取消操作') {var rtn2 = '';$$('[PID]DS').value=rtn2; return rtn2;} else ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            strScript.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ $$('certMgrObj').Licence = '" + strLicence + "';var c = $$('certMgrObj').CreateCertFromB64(SingCerInfo); var r = c.VerifySignatureText(OrgData,SinInfo,1);return true;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            strScript.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('certMgrObj').Licence = '" + strLicence + "';var c=$$('certMgrObj').GetEncryptCertCount();var pkcs7 = $$('certMgrObj').CreatePkcs7();pkcs7.AddRecipientCert($$('certMgrObj').SelectEncryptCert().GetCertB64());return pkcs7.EnvelopB64(OrgData, 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Takes CAKey[0].EnCrypted from JSON input, or the raw text otherwise; empty or null
            // input returns an empty string before the device is used.
            strScript.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ if(JiaMiData==''|| JiaMiData == null) return ''; var istrue = isJSON(JiaMiData); var EncKey = ''; if(istrue){ var jsonObj = JSON.parse(JiaMiData); EncKey = jsonObj['CAKey'][0].EnCrypted;} else{ EncKey = JiaMiData; } $$('certMgrObj').Licence = '" + strLicence + "';var pkcs7 = $$('certMgrObj').CreatePkcs7();return pkcs7.UnEnvelopB64(EncKey);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            // Returns 2 for an empty PIN, 1 when login succeeds and 0 on any error. The login,
            // logout, login order leaves the certificate logged in.
            strScript.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{if(pwd=='')return 2;this.InitClientCert(); $$('certMgrObj').GetCert(0).Login(pwd);$$('certMgrObj').GetCert(0).Logout();$$('certMgrObj').GetCert(0).Login(pwd); return 1; }catch(ex){ return 0;}}");

            strScript.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ this.InitClientCert();return $$('certMgrObj').GetSignCert(0).GetIssuer();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            return strScript;
        }

        /// <summary>
        /// HBObj and HBObjNew back the QianZhangInfo script, and certMgrObj backs every other
        /// script method.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strObj = new StringBuilder();
            strObj.AppendLine("<object classid='CLSID:6EE0E832-A96C-480C-AE0A-EB35A9BB9651' width='0' height='0' id='HBObj'></object>");
            strObj.AppendLine("<object classid='CLSID:6EE0E832-A96C-480C-AE0A-EB35A9BB9652' width='0' height='0' id='HBObjNew'></object>");
            strObj.AppendLine("<object classid='CLSID:59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9' width='0' height='0' id='certMgrObj'></object>");
            return strObj;
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// Replaces any existing manager with a fresh one, then reports 1 when Login on signing
        /// certificate 0 does not throw; the session is left logged in.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9")); //"HebcaP11X.CertMgr"
                g_clsHEBCA = Activator.CreateInstance(type);
                type.InvokeMember("Licence", BindingFlags.SetProperty, null, g_clsHEBCA, new object[] { "YOUR_HEBCA_LICENCE" });
                object cert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });
                cert.GetType().InvokeMember("Login", BindingFlags.InvokeMethod, null, cert, new object[] { strPwd });

                return 1;
            }
            catch (Exception e)
            {
                ShowLog("HBNCA驱动密码校验失败：" + e.Message + Environment.NewLine + "HBNCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// Returns a new dictionary of three fixed Base64 values, labelled original data,
        /// certificate and signature value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                {"数据原文","MQ=="},
                {"数据公钥","MIIDRTCCAumgAwIBAgIIdB8A+AAh2CgwDAYIKoEcz1UBg3UFADBmMQswCQYDVQQGEwJDTjEOMAwGA1UECAwFaGViZWkxFTATBgNVBAcMDHNoaWppYXpodWFuZzEOMAwGA1UECgwFaGViY2ExDjAMBgNVBAsMBWhlYmNhMRAwDgYDVQQDDAdIQlNNMkNBMB4XDTE3MDgyMTAxMzg1NloXDTIwMDgyMTAxMzg1NlowgcgxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsrPljJfnnIExDjAMBgNVBAoMBWhlYmNhMQ4wDAYDVQQLDAVoZWJjYTEKMAgGA1UECwwBMDE2MDQGA1UEKgwt6KGh5rC05biC55S15a2Q5oub5oqV5qCH5rWL6K+V5Y2V5L2N5LiANDMyOTU0MQ8wDQYIKoEchu9KAQMMATAxMDAuBgNVBAMMJ+ihoeawtOW4gueUteWtkOaLm+aKleagh+a1i+ivleWNleS9jeS4gDBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABOTzrHEknZZ5wD3UEIR50hEMZsskil1k/UM5y8psZ/65SEkPIo41TNIQ2TqIPDXPBkfwsldcU736xevVseT8re6jggEaMIIBFjAMBgNVHRMEBTADAQEAMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDALBgNVHQ8EBAMCAMAwEQYJYIZIAYb4QgEBBAQDAgCAMB8GA1UdIwQYMBaAFHowvaXh9jXCrV0PZtV1Wbo+hZUdMD0GA1UdHwQ2MDQwMqAwoC6GLGh0dHA6Ly9jcmwuaGViY2EuY29tL2NybGRvd25sb2FkL0hCU00yQ0EuY3JsMEgGCCsGAQUFBwEBBDwwOjA4BggrBgEFBQcwAoYsaHR0cDovL2NybC5oZWJjYS5jb20vY3JsZG93bmxvYWQvSEJTTTJDQS5jZXIwHQYDVR0OBBYEFFvzYC47qudrce3LHFZBK3EQ7YloMAwGCCqBHM9VAYN1BQADSAAwRQIhALG/cNoOtt0duNblQ9S0XzRC3/wp5bWb/Yupo44/2bQRAiA/xR+kvmsUaP89bHOYNFb61rWuVsbAPNsKumTaeXCO0A=="},
                {"数据签名值","MEQCIGFrscHq3RlikrvSywhokVUsc9khmUsCUgyrzwnQNc05AiBsBySaI1v8q6+wrKRSs9BXQVrhsDtMoaO5orK4qB/BXw=="}
            };
        }

        /// <summary>
        /// Also recreates the manager, so any earlier SelectSignCert stays bound to the previous
        /// instance.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9")); //"HebcaP11X.CertMgr"
                g_clsHEBCA = Activator.CreateInstance(type);
                type.InvokeMember("Licence", BindingFlags.SetProperty, null, g_clsHEBCA, new object[] { "YOUR_HEBCA_LICENCE" });
                object cert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { 0 });
                object serialNumber = cert.GetType().InvokeMember("GetSerialNumberHex", BindingFlags.InvokeMethod, null, cert, new object[] { });
                if (serialNumber == null)
                {
                    return "";
                }
                else
                {
                    return serialNumber.ToString();
                }
            }
            catch (Exception e)
            {
                ShowLog("HBSJCA读取介质号异常：" + e.Message + Environment.NewLine + "HBSJCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Recreates the manager and reselects the signing certificate. It returns "0" when the
        /// HBJTIndex subject check fails or on any exception.
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9")); //"HebcaP11X.CertMgr"
                g_clsHEBCA = Activator.CreateInstance(type);
                type.InvokeMember("Licence", BindingFlags.SetProperty, null, g_clsHEBCA, new object[] { "YOUR_HEBCA_LICENCE" });
                // Same HBJTIndex rule as CertInit; a missing second part throws and ends up as "0"
                // through the catch.
                SelectSignCert = g_clsHEBCA.GetType().InvokeMember("SelectSignCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });      // 选择签名证书
                string hbjtindex = System.Configuration.ConfigurationManager.AppSettings["HBJTIndex"];
                if (!string.IsNullOrEmpty(hbjtindex))
                {
                    string[] arrzanghao = hbjtindex.Split(';');
                    if (arrzanghao.Length > 0)
                    {
                        if (!SelectSignCert.GetType().InvokeMember("GetSubjectItem", BindingFlags.InvokeMethod, null, SelectSignCert, new object[] { arrzanghao[0] }).ToString().Equals(arrzanghao[1]))
                        {
                            return "0";
                        }
                    }
                }
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        public override string GetSignatureInfo(string licence = "")
        {
            // The cached string is cleared first, so a failed read does not leave stale seal data
            // for Repair4D2.
            qzinfo = "";
            // The control is hosted on a shown, transparent, off-screen form before its method is
            // called; the finally block disposes the form together with the control it contains.
            Form form = new Form()
            {
                Opacity = 0,
                FormBorderStyle = FormBorderStyle.None,//窗体为无边框格式
                Location = new System.Drawing.Point(-22000, -22000),
                ShowInTaskbar = false,
                Visible = true
            };
            try
            {
                AxWebPDFLib.AxWebPDFCtrl axWebPDFCtrl = new AxWebPDFLib.AxWebPDFCtrl();
                axWebPDFCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
                axWebPDFCtrl.Location = new System.Drawing.Point(0, 0);
                axWebPDFCtrl.Name = "getAllSealPicB641";
                form.Controls.Add(axWebPDFCtrl);
                // The control returns JSON with a sealPicInfo array whose items carry sealType,
                // sealName and sealPic.
                var msg = JsonConvert.DeserializeObject(axWebPDFCtrl.GetAllSealPicB64());
                JArray msgarry = JArray.Parse(((JObject)msg)["sealPicInfo"].ToString());
                string strhex = "";
                string picSeal = "";
                string signatureInfo = "";
                string careName = "";
                for (int i = 0; i < msgarry.Count; i++)
                {
                    strhex = msgarry[i]["sealType"].ToString();
                    careName = msgarry[i]["sealName"].ToString();
                    picSeal = msgarry[i]["sealPic"].ToString();
                    signatureInfo = signatureInfo + strhex + "-" + careName + "@@@" + picSeal + "|||";
                }
                // Removes the trailing "|||"; with no seals the string is empty, Substring
                // receives a negative length, and the catch returns an empty string.
                signatureInfo = signatureInfo.Substring(0, signatureInfo.Length - 3);
                return signatureInfo;
            }
            catch (Exception ex)
            {
                ComFunction.ShowLog("HBNCA获取签章信息失败：" + ex.Message);
                return "";
            }
            finally
            {
                if (form != null)
                    form.Dispose();
                form = null;
            }
        }
        /// <summary>
        /// 获取签章信息
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override string GetSealInfo(string index)
        {
            try
            {
                // Returns a JSON array with one object per seal, filled with certificate fields,
                // the image, the position index, an optional size and the seal type cached in the
                // registry.
                ComFunction.ShowLog("HBNCA获取签章信息");
                // These getters return empty strings on failure, so their fields are then empty
                // rather than ending the method.
                string signcert = GetCertSN();
                string signcertpub = GetCertConext();
                string caidate = GetCertValidDate();
                string signcertname = GetCertUnitName();
                JArray arry = new JArray();
                // A single instance is reused across the loop; the serialize and deserialize round
                // trip below stores a separate snapshot in the array on each pass.
                NorvoBex.TELROVIK.HBQZInfo quInfo = new NorvoBex.TELROVIK.HBQZInfo();
                quInfo.certname = signcertname;
                quInfo.signcert = signcertpub;
                quInfo.sealtime = caidate;

                string picH = "";
                string PicW = "";

                string strhex = "";
                string picSeal = "";
                string signatureInfo = "";
                signatureInfo = GetSignatureInfo("");
                // Caching the string lets Repair4D2 reuse it instead of reading the control a
                // second time.
                qzinfo = signatureInfo;
                // Repair4D2 fills sninfomd5 and sealinfosmd5, which form the registry path below,
                // and may create that key first; its return value is ignored.
                Repair4D2(1);
                string[] signatures = System.Text.RegularExpressions.Regex.Split(signatureInfo, "\\|\\|\\|");
                if (signatures.Length == 0)
                { return ""; }
                Dictionary<string, string> dataDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                 try
                 {
                     // A missing key leaves the dictionary empty, so every seal gets an empty
                     // sealtype.
                     string registryPath = string.Format(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\DetectionTool4QZ\{0}\{1}", sninfomd5,sealinfosmd5);

					using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryPath,false))
					{
						if (key != null)
						{
							string[] valueNames = key.GetValueNames();
							foreach (string valueName in valueNames)
							{
                                // "ts" holds the write time set by ParseResponseAndWriteToRegistry
                                // and is not a seal hash.
                                if (valueName != "ts")
                                {
									object value = key.GetValue(valueName);
									if (value != null)
									{
										dataDictionary[valueName] = value.ToString();
									}
								}
                            }
						}
					}
				}
				 catch (Exception ex)
				 {
					 ComFunction.ShowLog("加载数据错误: " + ex.Message);
				 }
				int index1 = 1;
                foreach (string strTemp in signatures)
                {
                    // Empty signature text splits into one empty record, so strarry[1] throws and
                    // the outer catch makes the method return an empty string.
                    string[] strarry = System.Text.RegularExpressions.Regex.Split(strTemp, "@@@");
                    // The prefix is cut at the first '-': "A-n1" gives the name "n1". A record
                    // without '-' makes Substring throw.
                    int pos = strarry[0].IndexOf('-');
                    string firstPart = strarry[0].Substring(0, pos);
                    string secondPart = strarry[0].Substring(pos + 1);
                    quInfo.sealimg = strarry[1];
                    quInfo.sealname = secondPart;
                    // The image is decoded from Base64; data that does not decode as an image
                    // throws and makes the whole method return an empty string.
                    System.Drawing.Image image = System.Drawing.Image.FromStream(new System.IO.MemoryStream(EpSignature.epsignature.utils.Base64Util.decode(quInfo.sealimg)));
                    // Only the second seal gets the 78 by 78 size strings; every other seal gets
                    // empty ones.
                    if (index1 == 2)
                    {
                        PicW = Convert.ToInt32(78).ToString();
                        picH = Convert.ToInt32(78).ToString();
                    }
                    else
                    {
                        PicW = "";
                        picH = "";
                    }
                    quInfo.index = index1.ToString();
                    index1++;
                    // This Base64 MD5 of the image bytes is the same sealhash that Repair4D2
                    // sends, which is why it can serve as the registry value name.
                    string sealimgmd5 = GetMD5Hash1(quInfo.sealimg);
                    string strType="";
					if (dataDictionary.TryGetValue(sealimgmd5, out strType))
					{
                        quInfo.sealtype = strType;
					}
                    else
                    {
						quInfo.sealtype = "";
					}
					quInfo.sealPicH = picH;
                    quInfo.sealPicW = PicW;
                    arry.Add(JsonConvert.DeserializeObject(JsonConvert.SerializeObject(quInfo)));
                }
                ComFunction.ShowLog("最终签章数据为：" + arry.ToString());
                return arry.ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "HBNCA获取签章信息失败：" + e.Message + Environment.NewLine + "HBNCA错误堆栈为：" + e.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Returns true only when the device subkey and the seal subkey under it both exist under
        /// HKLM.
        /// </summary>
        private static bool CheckRegistryExists(string snmd5, string sealmd5)
		{
			using (RegistryKey local = Microsoft.Win32.Registry.LocalMachine)
			{
				string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\DetectionTool4QZ\" + snmd5;

				// 检查第一级目录
				using (RegistryKey parentKey = local.OpenSubKey(keyPath, false))
				{
					if (parentKey == null)
						return false; // 根节点不存在
				}

				// 检查第二级节点
				using (RegistryKey childKey = local.OpenSubKey(keyPath + @"\" + sealmd5, false))
				{
					if (childKey == null)
						return false; // 子节点不存在

					return true; // 两级均存在
				}
			}
		}

		// 解析接口返回数据并写入注册表
		private void ParseResponseAndWriteToRegistry(string jsonReq, string jsonResponse)
		{
			// Rebuilds the registry path from the request's own params, using the same MD5 of
			// clientcertsn plus devicenum that Repair4D2 computes. Failures, including missing
			// write access to HKLM, are logged and swallowed.
			try
			{
				JObject reqObj =JObject.Parse(jsonReq);
				string clientcertsn = reqObj["params"]["clientcertsn"].ToString();
				string devicenum = reqObj["params"]["devicenum"].ToString();
				string sealmd5 = reqObj["params"]["sealmd5"].ToString();
				// 拼接注册表路径
				string snmd5 = ComFunction.GetMD5(clientcertsn+ devicenum);
				string registryPath = string.Format(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\DetectionTool4QZ\{0}\{1}", snmd5, sealmd5);

                // 写入注册表
				using (RegistryKey local = Microsoft.Win32.Registry.LocalMachine)
				{
					string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\DetectionTool4QZ\" + snmd5;

					// 检查第一级目录是否存在
					using (RegistryKey parentKey = local.CreateSubKey(keyPath))
					{
						if (parentKey != null)
						{
							// 检查第二级节点是否存在
							using (RegistryKey childKey = local.CreateSubKey(registryPath))
							{
								if (childKey != null)
								{
                                    string time = System.DateTime.Now.ToString("yyyyMMddHHmmss");
									// Stamps the key with the local write time in yyyyMMddHHmmss
									// form; readers skip this value.
									childKey.SetValue("ts", time, Microsoft.Win32.RegistryValueKind.String);
                                    // The response is expected to carry params.sealtypelist, an
                                    // array of items with sealtype and sealhash.
                                    JArray dataArray = JArray.Parse(JObject.Parse(jsonResponse)["params"]["sealtypelist"].ToString());
									// 遍历数组元素
									foreach (JToken item in dataArray)
									{
                                        string sealtype = item["sealtype"].ToString();
										string hash = item["sealhash"].ToString();
										
                                        // 写入键值对（键：hash，值：sealtype）
                                        if (!string.IsNullOrEmpty(sealtype) && !string.IsNullOrEmpty(hash))
										{
											// Each non-empty pair becomes a string value named by
											// the hash; an existing value of the same name is
											// overwritten.
											childKey.SetValue(hash, sealtype, Microsoft.Win32.RegistryValueKind.String);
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


		/// <summary>
		/// Decodes Base64 input to bytes and returns the Base64 form of their MD5 hash, always 24
		/// characters. Input that is not valid Base64 throws FormatException to the caller.
		/// </summary>
		private string GetMD5Hash1(string str)
        {
            using (System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
            {
                return Convert.ToBase64String(md5.ComputeHash(Convert.FromBase64String(str)));
            }
        }
        static List<string> ExtractSealImages(string input)
        {
            List<string> sealPicList = new List<string>();

            // 分割总数据（按|||分割）
            string[] records = input.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string record in records)
            {
                // 分割单条记录（按@@@分割）
                string[] parts = record.Split(new string[] { "@@@" }, StringSplitOptions.RemoveEmptyEntries);

                if (parts.Length >= 2)
                {
                    sealPicList.Add(parts[1]); // 第二个元素就是sealPic
                }
            }

            return sealPicList;
        }
        /// <summary>
        /// Makes sure the registry holds seal types for the current certificate and seal set, and
        /// asks the service only when the two-level key is missing. Every path returns 0.
        /// </summary>
        public override int Repair4D2(int repairType)
		{
			try
			{
				// GetDeviceNum recreates the manager before GetCertSN reads from it.
				string devicenum = GetDeviceNum();
				this.devicenum = devicenum;
				string clientcertsn = GetCertSN();
				this.clientcertsn = clientcertsn;
				// Uses the seal string cached by GetSealInfo when present, otherwise reads it
				// again from the control.
				var qzinfo = this.qzinfo;
				if (string.IsNullOrEmpty(qzinfo))
				{
					qzinfo = GetSignatureInfo("");
				}
				string sealinfosmd5 = ComFunction.GetMD5(qzinfo);
				this.sealinfosmd5 = sealinfosmd5;
				// The device key is the MD5 of the serial and the device number joined without a
				// separator; the seal key is the MD5 of the whole seal string, so any change to a
				// seal gives a new subkey.
				string sninfomd5 = ComFunction.GetMD5(clientcertsn + devicenum);
				this.sninfomd5 = sninfomd5;
				// A cached entry for this device and seal set skips the network call entirely.
				if (CheckRegistryExists(sninfomd5, sealinfosmd5))
				{
					return 0;
				}
				// Platform code, secret and service base address come from configuration, each
				// with a built-in fallback.
				string platformcode = ConfigurationManager.AppSettings["epointplatformcodeHB"];
				if (string.IsNullOrEmpty(platformcode))
				{
					platformcode = "YOUR_PLATFORM_CODE";

				}
				string secret = ConfigurationManager.AppSettings["epointsecretHB"];
				if (string.IsNullOrEmpty(secret))
				{
					secret = "YOUR_PLATFORM_SECRET";
                }
				string url = ConfigurationManager.AppSettings["epointcabusinesswebHB"];
				if (string.IsNullOrEmpty(url))
				{
					url = "https://seal-service.example/EpQzService";
				}
				url = url + "/rest/epqzservice/v3/seal/identityseal";
				long timestamp = ComFunction.GetUTCTime();
				// The request token is derived from the platform code and the UTF-8 bytes of the
				// secret.
				string token = AlvorioServiceSecurity.Auth.TokenAuth.CreateToken(new AlvorioServiceSecurity.Util.Mac(platformcode, Encoding.UTF8.GetBytes(secret)), (long)120);
				List<string> sealimgs = NorvoBex.HBSJCA.HBSJCAImp.ExtractSealImages(qzinfo);
				StringBuilder sb = new StringBuilder();
				StringBuilder sealsb = new StringBuilder();

				// Each seal becomes {"sealimg":...,"sealhash":...}, with a comma written before
				// every entry except the first.
				foreach (string sealimg in sealimgs)
				{
					string sealhash = GetMD5Hash1(sealimg);
					if (sealsb.Length > 0)
					{
						sealsb.Append(",");
                    }
					sealsb.Append("{");
					sealsb.AppendFormat("\"sealimg\":\"{0}\",", sealimg);
					sealsb.AppendFormat("\"sealhash\":\"{0}\"", sealhash);
                    sealsb.Append("}");
				}

				// The body is concatenated by hand; the registry writer later reads devicenum,
				// sealmd5 and clientcertsn back from this same text.
				sb.Append("{");
				sb.Append("\"reqid\":\"" + System.Guid.NewGuid().ToString() + "\",");
				sb.Append("\"platformcode\":\"" + platformcode + "\",");
				sb.Append("\"timestamp\":\"" +timestamp.ToString() + "\",");
				sb.Append("\"token\":\"" + token + "\",");
				sb.Append("\"params\":{");
				sb.Append("\"devicenum\":\"" + devicenum + "\",");
				sb.Append("\"sealmd5\":\"" + sealinfosmd5 + "\",");
				sb.Append("\"clientcertsn\":\"" + clientcertsn + "\",");
				sb.AppendFormat("\"sealist\":[{0}]", sealsb.ToString());
				sb.Append("}");
				sb.Append("}");
				var postdata  = sb.ToString();
				// 调用接口
				var rstr = HttpPost(url, sb.ToString());
				// HttpPost returns an empty string on failure, so Parse throws here and the outer
				// catch logs the error; a reply without "code" fails the same way.
				JObject json = JObject.Parse(rstr);
                string code = json["code"].ToString();
                // Here code "0" is handled as failure and logged with the token masked; any other
                // code goes on to the registry write.
                if (code.Equals("0"))
                {
                    ComFunction.ShowLog("失败...." + (string.IsNullOrEmpty(token) ? postdata : postdata.Replace(token, "***")));
					ComFunction.ShowLog("失败...." + rstr);
                    return 0;
                }
                // 解析返回数据并写入注册表
                this.ParseResponseAndWriteToRegistry(postdata,rstr);
				return 0;
			}
			catch (Exception ex)
			{
				ComFunction.ShowLog("操作失败...." + ex.Message);
				return 0;
			}
		}

		/// <summary>
		/// 根据hash获取句柄编码
		/// </summary>
		/// <param name="sealhash"></param>
		/// <returns></returns>
		public string GetSealType(string sealhash)
        {
            string sealtype = "";
            Dictionary<string, string> dataDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string registryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\DetectionTool4QZ\A\B";

            try
            {
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryPath, false))
                {
                    if (key != null)
                    {
                        string[] valueNames = key.GetValueNames();
                        foreach (string valueName in valueNames)
                        {
                            if (valueName != "ts")
                            {
                                object value = key.GetValue(valueName);
                                if (value != null)
                                {
                                    dataDictionary[valueName] = value.ToString();
                                }
                            }
                        }
                    }
                }
                if (dataDictionary.TryGetValue(sealhash, out sealtype))
                {
                    return sealtype;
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
        /// <summary>
        /// Posts JSON and returns the response body, or an empty string on any error; GetResponse
        /// throws for error status codes, so those also yield an empty string.
        /// </summary>
        private string HttpPost(string Uri, string JsonStr)
        {
            try
            {
                // These ServicePointManager settings are process-wide and affect every later HTTP
                // request in the application; the callback accepts a server certificate only when
                // there are no policy errors.
                ServicePointManager.ServerCertificateValidationCallback =
    new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3;
                ServicePointManager.CheckCertificateRevocationList = false;
                ServicePointManager.DefaultConnectionLimit = 100;
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                HttpWebRequest wbRequest = (HttpWebRequest)WebRequest.Create(Uri);
                wbRequest.Method = "POST";
                wbRequest.ContentType = "application/json";
                wbRequest.Proxy = null;
                wbRequest.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 6.1; zh-CN; rv:1.9.2.13) Gecko/20101203 Firefox/3.6.13";
                wbRequest.Headers.Add("Accept-Language", "zh-cn,en-us;q=0.8,zh-hk;q=0.6,ja;q=0.4,zh;q=0.2");
                wbRequest.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                // Both the connection and the stream operations give up after 2000 ms.
                wbRequest.Timeout = 2000;
                wbRequest.ReadWriteTimeout = 2000;

                // An empty body sends the POST without writing a request stream.
                if (!string.IsNullOrEmpty(JsonStr))
                {
                    using (StreamWriter swrequest = new StreamWriter(wbRequest.GetRequestStream()))
                    {
                        swrequest.Write(JsonStr);
                        swrequest.Flush();
                        swrequest.Close();
                    }

                }
                HttpWebResponse wbResponse = (HttpWebResponse)wbRequest.GetResponse();
                using (StreamReader swresponse = new StreamReader(wbResponse.GetResponseStream()))
                {
                    string ResponseResult = swresponse.ReadToEnd();

                    return ResponseResult;
                }
            }
            catch (Exception e)
            {
                ComFunction.ShowLog("请求异常: " + e.Message);
                return "";
            }
        }
        private static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Path appended to the configured base address when GetEncryptSK requests the second
        /// recipient certificate.
        /// </summary>
        private static string GETENCCERT = "/cert/api/list";
    }
}
