/*
 * Adapts a USB-key signing driver, reached as a late-bound COM object, to the CommonCA contract.
 * CAInit creates the object, and most public certificate, signing and envelope methods first call
 * init to fill the provider, algorithm and path fields. A private helper then passes those fields
 * to KS_SetProv before the actual KS_ call. The shared TCSafeTool field carries the object between
 * calls, so CAInit must run before those methods; CheckUserPin replaces the object and
 * GetDeviceNum swaps it only for the call. Server-side verification goes through NetSignAgent
 * instead of the key, and the remaining methods emit the browser script and object tags that
 * repeat the key calls on the client.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using static NorvoBex.CABase;
using System.Web.Security;
using System.Security.Cryptography.X509Certificates;
using System.Configuration;
using System.Web;
using System.Runtime.InteropServices;
using System.Management;
using System.Security.Principal;
using System.Data;
using System.Web.SessionState;
using Alvorio.Ebpu.Api;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Web.UI.HtmlControls;
using Newtonsoft.Json.Linq;
using System.Net;
using Newtonsoft.Json;
namespace NorvoBex.HNZMXACA
{
    /// <summary>
    /// Most overrides report results as strings or int codes and turn exceptions into a log entry
    /// plus an empty string, "0" or a failure code rather than rethrowing.
    /// </summary>
    internal class HNZMXACAImp : CommonCA
    {
        /// <summary>
        /// Fixed type code this adapter reports; CAInit receives a type value but does not read it.
        /// </summary>
        public override int CAType()
        {
            return 231;
        }

        /// <summary>
        /// Returns the ProgIDS array itself, so a caller that writes into it changes the field for
        /// later calls.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Every KS_ call goes through Type.InvokeMember on this object, so member names and
        /// argument types are checked only at run time. It is null until CAInit succeeds and again
        /// after CAClose; then the callers' GetType() throws and their catch blocks return empty
        /// results.
        /// </summary>
        object TCSafeTool = null;
        /// <summary>
        /// Holds the assembly loaded by GetDynCAType.
        /// </summary>
        System.Reflection.Assembly ass;
        private string[] ProgIDS = { "iWebPDF.PDFReader", "TCSAFETOOL.TCSafeToolCtrl.1" };

        //①输入设备
        private string ks_provider = "";
        //②算法标识
        private int ks_alg;
        //①设置目录
        private string ks_path = @"C:\CONT\?";

        /// <summary>
        /// Creates the driver object from its CLSID, which is the same CLSID the TCSafeTool object
        /// tag in EpClientObj uses. Returns 1 on success, or logs the exception and returns 0.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID does not fail for an unregistered CLSID; the failure appears in
                // CreateInstance, and the catch turns it into 0.
                Type myObj = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                TCSafeTool = System.Activator.CreateInstance(myObj);
               
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HNZMXACA驱动初始化异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops the reference only, without calling the driver; methods that need the object fail
        /// until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            TCSafeTool = null;
        }
        /// <summary>
        /// Accepts any arguments and reports 1 without touching the driver; the getter methods read
        /// the certificates from the key when they need them.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HNZMXACA证书初始化异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="p_provider">①设置设备名称</param>
        /// <param name="p_alg">②设置设备标识类型，参见TCsafetool.dll说明文档，
        ///       SM2算法设备系列：KS_PUBKEY_SM2_256，KS_PUBKEY_SM2_1024</param>
        /// <param name="p_path">①设置设备挂载的目录
        ///        说明：设备名称，设备标识类型，设备挂载的目录。可同时传入多个参数，以;分割，
        /// （1）设备名称，通过KS_GetProvList列举，目前版本支持XACA；
        /// （2）设备标识类型目前包括：KS_PUBKEY_SM2_256,KS_PUBKEY_RSA_1024,KS_PUBKEY_SM2_1024,KS_PUBKEY_RSA_2048；
        /// （3）设备挂载的目录格式：隐藏帆软生成EPK文件目录/Key型/EPK文件名，用8.3标准格式化目录名，盘符后加“?”，
        /// 如：D:\\?\\?\\?\\Device1.epk或D:\\TONGCHENG~1\\?\\?\\Device1.epk；
        ///（4）当有多个参数时需要用;分割，如XACA;KS_PUBKEY_SM2_1024;D:\\TONGCHENG~1\\?\\?\\Device1.epk；
        /// </param>
        private void init(string p_provider,int p_alg,string p_path)
        {
            // Null or empty provider and path keep the previous field values. Every call in this
            // class passes an empty path, so ks_path stays at its initial C:\CONT\? value.
            if (p_provider != null && p_provider != "")
            {
                //①指定调用的产品类型为“XACA”
                ks_provider = p_provider;
            }
            // An int always has a non-empty string form, so ks_alg takes p_alg on every call;
            // callers here pass 0.
            if (p_alg.ToString() != "")
            {
                //②指定算法标识类型KS_PUBKEY_SM2_256，该标识为签章和加密均使用的根证书的算法标识
                // KS_PUBKEY_RSA_1024;KS_PUBKEY_SM2_1024;KS_PUBKEY_RSA_2048;KS_PUBKEY_SM2_256
                ks_alg = p_alg;
            }
            if (p_path != null && p_path != "")
            {
                //③指定设备挂载的目录
                ks_path = p_path;
            }
        }
        /// <summary>
        /// 获取证书 
        /// </summary>
        /// <param name="type">获取类型（0.获取所有证书、1.获取加密证书、2.获取签名证书）</param>
        /// <returns>result证书</returns>
        private string GetCert(int type)
        {
            // Starts as an empty string, so each early exit returns "" rather than null.
            object result = "";
            //2.设置参数
            //①设置设备名称、②设置设备标识类型参见TCsafetool.dll说明文档，SM2算法设备系列：KS_PUBKEY_SM2_256，KS_PUBKEY_SM2_1024
            object lRet = TCSafeTool.GetType().InvokeMember("KS_SetProv"
                , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                new object[] { ks_provider, ks_alg, ks_path});
            // A nonzero KS_SetProv return ends the call with an empty string before any
            // certificate is read.
            if (Convert.ToInt32(lRet) != 0)
            {
                object msg = (object)TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg"
                    , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null); 
                return result.ToString();
            }

            // The certificate comes back as a string, which GetCertSN hands to KS_GetCertInfo and
            // GetEncryptSK hands to KS_MakeEnvelope.
            result = TCSafeTool.GetType().InvokeMember("KS_GetCert"
                , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { type });

            // A nonzero last error code does not stop the method; the result still goes through
            // the filter below.
            if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_GetLastErrorCode", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null)) != 0)
            {
                object msg = (object)TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg"
                    , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null);
            }
            // A certificate whose item-20 field (the value GetCertDN returns) contains "HBCA" is
            // replaced by "", so every getter built on GetCert then sees an empty certificate.
            // GetCertInfo runs KS_SetProv again with the same fields before reading the item.
            if (GetCertInfo(result.ToString(), 20).Contains("HBCA"))
            {
                result = "";
            }

            return result.ToString();
        }

        /// <summary>
        /// 获取证书信息
        /// </summary>
        /// <param name="cert">cer证书</param>
        /// <param name="item">item类型</param>
        /// <returns>返回结果</returns>
        private string GetCertInfo(string cert,int item)
        {
            // Uses the same sequence as GetCert: select the provider, stop with "" on a nonzero
            // return, then query. The callers here use item 2 in GetCertSN, 12 in
            // GetCertValidDate, 15 in GetCertUnitName, and 20 in GetCertDN and the certificate
            // filters.
            object result = "";
            //2.设置参数
            //①设置设备名称、②设置设备标识类型，参见TCsafetool.dll说明文档，SM2算法设备系列：KS_PUBKEY_SM2_256，KS_PUBKEY_SM2_1024
            object lRet = TCSafeTool.GetType().InvokeMember("KS_SetProv"
                , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                new object[] {ks_provider, ks_alg, ks_path });
            if (Convert.ToInt32(lRet) != 0)
            {
                object msg = (object)TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg"
                    , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null);
                return result.ToString();
            }

            // An empty certificate from a failed GetCert is passed to the driver unchanged.
            result = (object)TCSafeTool.GetType().InvokeMember("KS_GetCertInfo"
                , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { cert, item });

            if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_GetLastErrorCode", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null)) != 0)
            {
                object msg = (object)TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg"
                    , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null);
            }

            return result.ToString();
        }

        /// <summary>
        ///  XA签名
        /// </summary>
        /// <param name="indata">原文</param>
        /// <param name="hashAlg">算法标识</param>
        /// <returns>签名返回结果</returns>
        private string XASignData(string indata, int hashAlg)
        {
            // Selects the provider from the shared fields and then signs indata with KS_SignData;
            // a provider failure yields "". hashAlg is passed through as given, and SignData
            // passes 0.
            object result = "";
            //2.设置参数
            //①设置设备名称、②设置设备标识类型，参见TCsafetool.dll说明文档，SM2算法设备系列：KS_PUBKEY_SM2_256，KS_PUBKEY_SM2_1024
            object lRet = TCSafeTool.GetType().InvokeMember("KS_SetProv"
                , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                new object[] {ks_provider, ks_alg, ks_path });
            if (Convert.ToInt32(lRet) != 0)
            {
                object msg = (object)TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg"
                    , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null);
                return result.ToString();
            }
            //4.签名
            result = TCSafeTool.GetType().InvokeMember("KS_SignData"
                , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { indata, hashAlg });

            // A nonzero error code here still returns whatever KS_SignData produced.
            if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_GetLastErrorCode", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null)) != 0)
            {
                object msg = (object)TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg"
                    , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null);
            }


            return result.ToString();
        }

        /// <summary>
        /// XA验签
        /// </summary>
        /// <param name="indata">原文</param>
        /// <param name="signdata">signdata签名</param>
        /// <param name="cert">cert证书</param>
        /// <param name="hashAlg">算法标识</param>
        /// <returns>验签结果</returns>
        private string XAVerifySignData(string indata,string signdata,string cert,int hashAlg)
        {       
            // Returns the driver's verification code as text, and DataVerify treats "0" as a valid
            // signature. A null driver return would make ToString throw, and DataVerify's catch
            // turns that into "0".
            object lRet = TCSafeTool.GetType().InvokeMember("KS_SetProv"
                , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                new object[] { ks_provider, ks_alg, ks_path});
           return TCSafeTool.GetType().InvokeMember("KS_VerifySignData"
                , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                new object[] {indata, signdata,cert,hashAlg }).ToString();
        }

        public override string GetCertSN()
        {
            try
            {
                // Reads the signing certificate (type 2) and then its item 2; an empty certificate
                // goes straight to "" without a second driver query.
                init("XACA", 0, "");
                object signCert = GetCert(2);
                if (signCert.ToString() != "")
                {
                    return GetCertInfo(signCert.ToString(), 2);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("HNZMXACA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // There is no empty check here, unlike GetCertSN, so an empty certificate still
                // reaches KS_GetCertInfo with item 15.
                init("XACA", 0, "");
                object signCert = GetCert(2);
                return GetCertInfo(signCert.ToString(), 15);
            }
            catch (Exception ex)
            {
                ShowLog("HNZMXACA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                init("XACA", 0, "");
                object signCert = GetCert(2);
                // The first six characters of the item-12 text are taken as yymmdd. Text shorter
                // than six characters makes Substring throw, and the catch turns that into "".
                string s = GetCertInfo(signCert.ToString(), 12).Substring(0, 6);
                String su = "20" + s;
                // Example: leading characters "yymmdd" become "20yymmdd" and then "20yy-mm-dd";
                // the century is fixed at 20.
                String endDate = su.Substring(0, 4) + "-" + su.Substring(4, 2) + "-" + su.Substring(6, 2);//获得证书终止日期
                return endDate;
            }
            catch (Exception ex)
            {
                ShowLog("HNZMXACA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is not read; the item-20 field of the signing certificate is returned. A
        /// certificate removed by GetCert's HBCA filter leaves the result of querying an empty
        /// certificate.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                init("XACA", 0, "");
                object signCert = GetCert(2);
                return GetCertInfo(signCert.ToString(), 20);
            }
            catch (Exception ex)
            {
                ShowLog("HNZMXACA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate string itself, or "" when provider selection fails or
        /// the HBCA filter applies.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                init("XACA", 0, "");
                return GetCert(2);
            }
            catch (Exception ex)
            {
                ShowLog("HNZMXACA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// strData is signed with hash algorithm 0 whatever nDigest holds. An exception is logged
        /// together with the original text and gives "".
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                init("XACA", 0, "");
                return XASignData(strData,0);
            }
            catch (Exception ex)
            {
                ShowLog("HNZMXACA签名异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Only the original data, signature and certificate are used; the digest, address, port
        /// and server-verify arguments are not read. The driver's "0" becomes "1" (valid), and any
        /// other answer or an exception becomes "0".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                init("XACA", 0, "");
               if ( XAVerifySignData(strOrgData,StrDs,strCer,0)=="0")
               {
                   return "1";
               }
                return "0";
                
            }
            catch (Exception ex)
            {
                ShowLog("HNZMXACA验签异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

       

        /// <summary>
        /// Finds Interop.NetONEX.dll in the site's bin folder when an HttpContext exists, otherwise
        /// in the application startup folder. It loads the assembly into ass and returns its
        /// SVSClientXClass type. A load failure becomes an AlvorioCAException without the original
        /// exception, and a missing type throws one too.
        /// </summary>
        private Type GetDynCAType()
        {
            string RunPath = "";
            if (System.Web.HttpContext.Current != null)
                RunPath = System.Web.HttpContext.Current.Server.MapPath(@"~\bin");
            else
                RunPath = System.Windows.Forms.Application.StartupPath;

            try
            {
                ass = System.Reflection.Assembly.LoadFile(RunPath + @"\Interop.NetONEX.dll");
            }
            catch
            {
                throw new AlvorioCAException(0, "CA模块文件[Interop.NetONEX.dll]丢失，请从DllImport获取。");
            }

            Type cl = ass.GetType("NetONEX.SVSClientXClass");

            if (cl == null)
                throw new AlvorioCAException(0, "CA模块丢失，请检查。");

            return cl;
        }

        /// <summary>
        /// Checks only the outer characters after trimming CR, LF and spaces, without parsing. "
        /// {..}\r\n" and "[x]" pass, "{" fails for being one character, "{]" fails for mismatched
        /// ends, and a string that starts with a tab fails because tabs are not trimmed.
        /// </summary>
        private bool IsJsonStart(string json)
        {
            if (!string.IsNullOrEmpty(json))
            {
                json = json.Trim(new char[] { '\r', '\n', ' ' });
                if (json.Length > 1)
                {
                    char firstChar = json[0];
                    char lastChar = json[json.Length - 1];
                    if (((firstChar == '{') && (lastChar == '}')) || ((firstChar == '[') && (lastChar == ']')))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Returns "0" for a valid signature and "1" otherwise, which is the reverse of
        /// DataVerify's codes. Ds is either a bare attached signature or a JSON object with
        /// KEYSIGNDATA and DATAFORAUTH. Any exception, including a missing setting, leads to a
        /// local RawVerify with the caller's certificate.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // These defaults are replaced by the configured host and port. When the setting is
            // absent, the method throws before Initialize, so these values are never sent.
            string IPAddress = "203.0.113.10";
            int Port = 50010;
            string keysigndata = Ds;

            Brivetor.NetSign.Agent.NSMessageOpt optObject = null;
            string ds = "";
            string dataFromAuth = "";
            string result;
            try
            {

                if (ConfigurationManager.AppSettings["ZMCAVerifyURL"] != null)
                {
                    // The setting is split on ':' into host and port, as in "host:port", and parts
                    // after a second colon are ignored. A value without a colon makes index 1
                    // throw, and a non-numeric port makes Convert throw; both land in the fallback
                    // catch.
                    string[] StrVerifyURL = ConfigurationManager.AppSettings["ZMCAVerifyURL"].Split(':');

                    IPAddress = StrVerifyURL[0];
                    Port = Convert.ToInt32(StrVerifyURL[1]);
                }
                else
                {
                    // This method's own catch handles the exception, so a missing setting leads to
                    // the local fallback instead of reaching the caller.
                    throw new AlvorioCAException(0, "配置文件中CAVerifyURL未做配置，请仔细查阅部署要求或咨询CA岗位!");
                }

                Brivetor.NetSign.Agent.NetSignAgent.Initialize(Brivetor.NetSign.Agent.ConnectionParameter.GetInstance(IPAddress, Port));

                // In the JSON form, KEYSIGNDATA is an attached signature whose embedded plaintext
                // must equal OrgDate. DATAFORAUTH is a raw signature over that same plaintext,
                // checked against the certificate fixed below. A missing key makes ToString throw
                // and sends the call to the fallback.
                if (IsJsonStart(Ds))
                {
                    JObject jo = JObject.Parse(Ds);
                    ds = jo["KEYSIGNDATA"].ToString();
                    dataFromAuth = jo["DATAFORAUTH"].ToString();

                    optObject = Brivetor.NetSign.Agent.NetSignAgent.AttachedVerify(ds, "", false);

                    // A negative result fails the attached check; zero or a positive result
                    // continues to the content comparison.
                    if (Convert.ToInt32(optObject.GetResult()) < 0)
                    {
                        result = "1";
                    }
                    else
                    {


                        byte[] data2 = optObject.GetPlainText();
                        // The plaintext bytes are decoded with Encoding.Default, the system code
                        // page, before the comparison. They are re-encoded the same way for
                        // RawVerify.
                        string StrPointData = Encoding.Default.GetString(data2);

                        // A mismatch returns "1" directly, without reaching the RawVerify step.
                        if (!OrgDate.Equals(StrPointData))
                        {
                            return "1";
                        }

                        byte[] data1 = Encoding.Default.GetBytes(StrPointData);

                        // Cer is overwritten here, so this branch does not use the caller's
                        // certificate.
                        Cer = "MIIC8zCCApigAwIBAgIEAVLkTDAMBggqgRzPVQGDdQUAMIGKMQswCQYDVQQGEwJDTjEOMAwGA1UECAwFSGVOYW4xEjAQBgNVBAcMCVpoZW5nWmhvdTE3MDUGA1UECgwuSGVOYW4gUHJvdmluY2UgSW5mb3JtYXRpb24gRGV2ZWxvcG1lbnQgQ28uIEx0ZDEPMA0GA1UECwwGSE5YQUNBMQ0wCwYDVQQDDARYQUNBMB4XDTE5MTAxNzAyNTE1NFoXDTI0MTAxNzAyNTE1NFowgb4xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsrPljZfnnIExEjAQBgNVBAcMCemDkeW3nuW4gjE/MD0GA1UECgw2OTE0MTAwMDA2OTIxNTIzMzhB5rKz5Y2X55yB5L+h5oGv5YyW5Y+R5bGV5pyJ6ZmQ5YWs5Y+4MS0wKwYDVQQLDCTmsrPljZfnnIHkv6Hmga/ljJblj5HlsZXmnInpmZDlhazlj7gxFzAVBgNVBAMMDjQxMDAwMDAwMDAzOTk3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEsG/FbEIMh9MVmmnEbw6y/IPrfYlQEZrodkjaOdlKkvuSsdWY0JXbbyGHfa57oBKehNCdfhZnrzVYHpvF848646OBszCBsDAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwEwHwYDVR0jBBgwFoAUbPNNOEq/CbITtm+mvEtckjiBWlswNwYDVR0fBDAwLjAsoCqgKIYmaHR0cDovL2NybC5obnhhY2EuY29tL2NybC94YWNhX3NtMi5jcmwwCwYDVR0PBAQDAgbAMB0GA1UdDgQWBBSPGV3jhg2T3tk86DqDkpkTxBWdmzAJBgNVHRMEAjAAMAwGCCqBHM9VAYN1BQADRwAwRAIgEO0ai7pLUfk8FqHPFMX3XDx/ybY3dAz/ZUIQjrRCLW4CIAjcK23cidL/ZC5xyalr5spqe8JytOaRPJMW8hFXUVnN";

                        byte[] cer3 = Convert.FromBase64String(Cer);
                        // Checks DATAFORAUTH against the plaintext bytes and the decoded
                        // certificate; a negative result gives "1", and zero or a positive result
                        // gives "0".
                        optObject = Brivetor.NetSign.Agent.NetSignAgent.RawVerify(data1, dataFromAuth, null, cer3);
                        if (Convert.ToInt32(optObject.GetResult()) < 0)
                        {
                            result = "1";
                        }
                        else
                        {
                            result = "0";
                        }
                    }
                }
                else
                {
                    // For a bare signature, only the attached check and the plaintext comparison
                    // decide. Here the result must be strictly positive, so zero counts as
                    // failure, while the JSON branch fails only on negative results.
                    optObject = Brivetor.NetSign.Agent.NetSignAgent.AttachedVerify(keysigndata, "", false);

                    if (optObject.GetResult() > 0)
                    {
                        byte[] data2 = optObject.GetPlainText();
                        string StrPointData = Encoding.Default.GetString(data2);

                        if (OrgDate.Equals(StrPointData))
                        {
                            result = "0";
                        }
                        else
                        {
                            result = "1";
                        }
                    }
                    else
                    {
                        result = "1";
                    }
                }
            }
            catch (Exception ex)
            {
                //验签服务器异常或不可达时，请不要影响业务正常处理，因此使用原文、证书、签名信息进行验签。
                try
                {
                    // Encoding OrgDate, decoding it and encoding it again gives the bytes that
                    // RawVerify checks against keysigndata and the caller's Base64 certificate. In
                    // the JSON case, keysigndata is the whole JSON text of Ds.
                    byte[] data1 = Encoding.Default.GetBytes(OrgDate);

                    string StrPointData = Encoding.Default.GetString(data1);

                    byte[] data = Encoding.Default.GetBytes(StrPointData);

                    byte[] cer1 = Convert.FromBase64String(Cer);
                    optObject = Brivetor.NetSign.Agent.NetSignAgent.RawVerify(data, keysigndata, null, cer1);

                    // Only a positive result returns "0". Zero or a negative result leaves the
                    // inner try, logs the first exception and returns "1".
                    if (Convert.ToInt32(optObject.GetResult()) > 0)
                    {
                        result = "0";
                        return result;
                    }
                }
                catch (Exception ex1)
                {
                    // An exception inside the fallback logs that exception and returns "1"; the
                    // first exception is then not logged.
                    WriteLog(CABase.LogLevel.Error, "HNZMXACA服务器验签失败：" + ex1.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex1.StackTrace);
                    result = "1";
                    return result;
                }

                WriteLog(CABase.LogLevel.Error, "HNZMXACA服务器验签失败：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                result = "1";
               
            }

            return result;
        }

        /// <summary>
        /// Same as GetCertConext but reads type 1, the encryption certificate according to
        /// GetCert's summary.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                init("XACA", 0, "");
                return GetCert(1);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HNZMXACA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// An existing file at strCertPath is read as PEM certificate text; otherwise the
        /// encryption certificate on the key is used. Both routes wrap strData with KS_MakeEnvelope
        /// and return "" on exceptions.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (File.Exists(strCertPath))
            {
                ShowLog("\tHNZMXACA使用软证书加密");

                // Removing the PEM header and footer and then CR and LF leaves only the Base64
                // body on one line. Other whitespace, such as spaces or tabs, stays.
                string strB64Cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strB64Cert = strB64Cert.Replace("\r", "");
                strB64Cert = strB64Cert.Replace("\n", "");
               
                try
                {
                    // This branch does not call init, so GetCertInfo uses whatever provider fields
                    // are already set. A certificate whose item 20 contains "HBCA" is refused with
                    // "".
                    if (GetCertInfo(strB64Cert, 20).Contains("HBCA"))
                    {
                        ShowLog("此证书为湖北CA证书，证书选择错误，不能用此方法加密！");
                        return "";
                    }
                    else
                    {
                        return TCSafeTool.GetType().InvokeMember("KS_MakeEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                        new object[] { strData, strB64Cert }).ToString();
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "HNZMXACA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tHNZMXACA使用CA锁加密");
                try
                {
                    init("XACA", 0, "");
                    // If GetCert returns "" because of a provider failure or the HBCA filter, the
                    // empty string still goes to KS_MakeEnvelope.
                    string bstrBase64Cert = GetCert(1).ToString();
                    return TCSafeTool.GetType().InvokeMember("KS_MakeEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                     new object[] { strData, bstrBase64Cert }).ToString();
                    
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "HNZMXACA读Key加密异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// KS_OpenEnvelope is called without init or KS_SetProv in this method. A null return makes
        /// ToString throw and gives "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                
                return TCSafeTool.GetType().InvokeMember("KS_OpenEnvelope"
                    , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strData }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HNZMXACA数据解密异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the browser script as text. It contains client-side copies of init, GetCert and
        /// GetCertInfo, plus EpCaObj prototype methods that call the TCSafeTool page object and
        /// write results into page fields named with the [PID] prefix.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder jsb = new StringBuilder();             
            // Each doubled backslash pair in the C# literal becomes one escaped backslash in the
            // script, so the script's ks_path default equals the C# field's C:\CONT\? value.
            jsb.AppendLine("var ks_provider = ''; var ks_path = 'C:\\\\CONT\\\\?';var ks_alg = 0;  ");
            // In the script, a null or '' alg keeps the old ks_alg, and so does 0, because 0 != ''
            // is false in JavaScript.
            jsb.AppendLine("function XINANinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}}");
            // The script's GetCert passes 'XACA', 0 and an empty path to KS_SetProv directly, not
            // the variables set by XINANinit. It shows the driver's error text in an alert, where
            // the C# version returns silently.
            jsb.AppendLine("function GetCert(type) { var result ='';var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCert(type); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){alert($$('TCSafeTool').KS_GetLastErrorMsg());}if(GetCertInfo(result, 20).indexOf('HBCA') != -1) return '';else return result; }");
            jsb.AppendLine("function GetCertInfo(cert, item){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCertInfo(cert, item); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result;}");
            // The script sets the signtype parameter before signing; the C# SignData does not set
            // it.
            jsb.AppendLine("function SignDataByP7(indata, hashAlg){ var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); var result = '';$$('TCSafeTool').KS_SetParam('signtype','pksc7');result = $$('TCSafeTool').KS_SignData(indata, hashAlg);if($$('TCSafeTool').KS_GetLastErrorCode()!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result;}");
            // The script verifies with KS_VerifyP7SignData on the signature alone, and VerifyData
            // compares its result with 0.
            jsb.AppendLine("function VerifySignDataByP7(p7data){ var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); var result = '';result = $$('TCSafeTool').KS_VerifyP7SignData(p7data);if($$('TCSafeTool').KS_GetLastErrorCode()!=0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result;}");

            jsb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each reader writes its result into a page field such as [PID]SN or [PID]CN and also
            // returns it; [PID] appears literally in this text.
            jsb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 2);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            jsb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 15);$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            jsb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ XINANinit('XACA','','');var rtn = GetCert(2); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            jsb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ XINANinit('XACA','','');var rtn =  GetCert(1); $$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            jsb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var rtn = $$('TCSafeTool').KS_GetAllDeviceSerialNumber(); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Stores and returns an empty string without calling the driver.
            jsb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = '';$$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            jsb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Script version of GetCertValidDate, with the same six-character slice and '20'
            // prefix.
            jsb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ XINANinit('XACA','','');var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var rtn=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            jsb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            jsb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ XINANinit('XACA',0,0); var rtn = SignDataByP7(OrgData, 0);$$('[PID]OrgData').value=OrgData;$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            jsb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ XINANinit('XACA','',''); return VerifySignDataByP7(SinInfo)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            jsb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ XINANinit('XACA','','');var bstrBase64Cert = GetCert(1); return $$('TCSafeTool').KS_MakeEnvelope(OrgData, bstrBase64Cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            jsb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var jiedata = $$('TCSafeTool').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            jsb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // CheckPin asks another page object first. Result 2 returns at once; result 1 still
            // runs KS_CheckPIN but returns 1 whatever it answers; any other result returns 1 only
            // when KS_CheckPIN gives 0.
            jsb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var ret=$$('iWebOA').CheckUserPin(21, pwd, '');if(ret == 2) return ret; else if(ret==1){ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_CheckPIN(pwd);return ret; }else{ $$('TCSafeTool').KS_SetProv('XACA', 0,'');var temp = $$('TCSafeTool').KS_CheckPIN(pwd);if(temp == 0){return 1;}else{return 0;} }}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // When LoadSignature(true) returns false, ReadSealInfo walks the signatures in pObj,
            // either all of them (xh = -1) or only index xh. It joins the entries as
            // 'n-name@@@data' separated by '|||' and cuts the last three characters. A result of
            // 10 characters or fewer, or a true LoadSignature, returns ''.
            jsb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '';}");

            // Ticks are read once, when this script is built, so every TYSignData call from that
            // page sends the same number as its random code.
            long ticks = DateTime.Now.Ticks;
            jsb.AppendLine("EpCaObj.prototype.TYSignData = function (areacode) { try{ var random='"+ticks.ToString()+"';var ret = TYlogin(areacode,random.toString());return ret; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // TYlogin calls XINANinit, sets signtype and returns KS_SysLoginGenCode's output for
            // the area code and that number.
            jsb.AppendLine("function TYlogin(systemId, randomCode) {var result = \"\";XINANinit('XACA','','');$$('TCSafeTool').KS_SetParam(\"signtype\", \"pksc7\");var results = $$('TCSafeTool').KS_SysLoginGenCode(systemId, randomCode);result=results;return result; }");
            return jsb;
        }

        /// <summary>
        /// Emits two zero-size object tags. TCSafeTool uses the CLSID that CAInit uses and is what
        /// the script's $$('TCSafeTool') calls reach; pObj is the object ReadSealInfo reads.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder jsb = new StringBuilder();
            jsb.AppendLine("<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B6A' height='0' width='0' id='TCSafeTool'></object>");
            jsb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            return jsb;
        }

        /// <summary>
        /// This adapter adds no extra script, so an empty builder is returned.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder jsb = new StringBuilder();
          
            return jsb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            // 证书类型，1：加密证书
            return "2"; // 签名证书
        }

        /// <summary>
        /// Replaces TCSafeTool with a new driver instance before the try. A creation failure
        /// therefore reaches the caller instead of returning 2, and the new instance stays in the
        /// field afterwards. Returns 1 when KS_CheckPIN returns 0, 0 for any other answer, and 2
        /// after an exception.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            Type myObj = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
            TCSafeTool = System.Activator.CreateInstance(myObj);
            try
            {
                //设置参数
                TCSafeTool.GetType().InvokeMember("KS_SetProv"
                    , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
                    new object[] { "XACA", 0, ""});
                if (TCSafeTool.GetType().InvokeMember("KS_CheckPIN"
                    , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strPwd }).ToString() == "0")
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
                WriteLog(CABase.LogLevel.Error, "HNZMXACA驱动密码校验失败：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        //SM2 CA证书类型 获取设备唯一标识符类型
        public override int GetCerType()
        {
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns a fixed sample of original data, certificate and signature value keyed by
        /// Chinese labels. The values are constants in the code and are not produced by the key.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() {
                    { "数据原文", "MQ==" },
                    { "数据公钥", "MIIDvjCCAqagAwIBAgIEANsnNDANBgkqhkiG9w0BAQUFADCBjDELMAkGA1UEBhMCQ04xDjAMBgNVBAgMBUhlTmFuMRIwEAYDVQQHDAlaaGVuZ1pob3UxNzA1BgNVBAoMLkhlTmFuIFByb3ZpbmNlIEluZm9ybWF0aW9uIERldmVsb3BtZW50IENvLixMdGQxDzANBgNVBAsMBkhOWEFDQTEPMA0GA1UEAwwGSE5YQUNBMB4XDTE4MTIxOTA2NDMzOVoXDTE5MTIxOTA2NDMzOVowgYIxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsrPljZfnnIExEjAQBgNVBAcMCemDkeW3nuW4gjEVMBMGA1UECgwM5rWL6K+V5bqU55SoMR8wHQYDVQQLDBbmlrDngrnlm73ms7BSU0HmtYvor5U1MRMwEQYDVQQDDAoxMTExMTExMS01MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCcQPWQnqQZwxIkV/gfxy2jQ6Eg6Tnih66LlAMR3nUjMQRc2A4PKij8S1ZukfHf81ZqahiCLdLlLjmZic6geomAxNWAElY8+e3LB2+hLdQopPDNlpONGsHQ5FF44baEChAVcidaWZhYjRrGZgrSHq7DDc/ELzQxAcius8GDnAJBDQIDAQABo4GzMIGwMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDATAfBgNVHSMEGDAWgBQEhDacvGPItV3ca7PhkcdAJVW6EDA3BgNVHR8EMDAuMCygKqAohiZodHRwOi8vY3JsLmhueGFjYS5jb20vY3JsL3hhY2FfcnNhLmNybDALBgNVHQ8EBAMCBsAwHQYDVR0OBBYEFML1ZpYPyUhCIAn47nVtSL/5KAEqMAkGA1UdEwQCMAAwDQYJKoZIhvcNAQEFBQADggEBADq9wW6aiSCvBlafw3aUUHxFasi2uHsYyLAKk2AaSud8if82dSom1YancnukJMuFUsdNdzsoGPcNAkm8e2BdWn3rHi4jRqhhHtgdfqHDTKblAqMRyhaVGSwczkhy3FqCfZpV8F20gB4ywYReB+XKFtOTHjXmpk01h1vOvO3EElQjb4xmzDv3m8nwxGpqtp4Z1tTORhtN6+X1oRHWaCYC+5CW/FvUPCKaRhj/bs0ZDprZ/0Z5QQwRQ55NZLVzxTtDQ4hNWj6hXbY52v760LbgMb+y2zrGhZfDTEL42FBQixLWSQ5UnE1xsFPdbO1esv8v4r+kxdjipVoU3fv2cbfsQb0=" },
                    { "数据签名值", "NnfKqFErtHb3FTgUtDrYSuLuRMpFLTT7rASelmjbbbnKVE5bxaxd9FnPrvpcuG1KKQghTm1rKX0msW1HxqH2znONnXmZnH263I9h/vAsdj2lug45MEDbHxcidHsAJ+HvHb1ybrp2k12xO7MQMjc+gxGTR9ZkeLkGmQAme/zkzbk=" }};
        }
        public override String GetDeviceNum()
        {
            // A fresh driver instance does the work, and the finally block puts the previous
            // object back. The shared field is therefore unchanged after the call, whether it
            // succeeds or returns "" after an exception.
            object prevTool = TCSafeTool;
            try
            {
                Type myObj = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                TCSafeTool = System.Activator.CreateInstance(myObj);

                //获取设备唯一标识符
                TCSafeTool.GetType().InvokeMember("KS_SetProv"
               , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
               new object[] { "XACA", 0, "" });
                return TCSafeTool.GetType().InvokeMember("KS_GetAllDeviceSerialNumber"
                , System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool,
               new object[] { }).ToString().ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HNZMXACA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                TCSafeTool = prevTool;
            }
        }
    }
}
