/*
 * Verifies signatures on the server through a NetSign agent, and produces the browser script and
 * ActiveX object tags that a page uses to read certificates and sign with a hardware key.
 * DataVerifyOnServer reads host:port from the CAVerifyURL app setting and initializes the agent.
 * It then checks either a JSON envelope or a plain P7 signature, and compares the recovered
 * plaintext with the original. Results are string codes, "0" for pass and "1" for fail. The script
 * from EpClientJS reaches the controls through the ids TCSafeTool and KG, which EpClientObj
 * declares, and GetDeviceNum creates the same control on the server by CLSID.
 */
using System;
using System.Diagnostics;
using System.Configuration;
using NorvoBex.BRAREREN;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using Brivetor.NetSign.Agent;
using System.Data.SqlClient;
using System.Security.Cryptography;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto;

namespace NorvoBex.HNXAYQCA
{
    /// <summary>
    /// Overrides the provider members of BRARERENImp for this signing device; the only instance
    /// state is the transient TCSafeTool field.
    /// </summary>
    class HNXAYQCAImp : BRARERENImp
    {
        public override int CAType()
        {
            return 204;

        }

        /// <summary>
        /// Returns true when the trimmed text starts with '{' and ends with '}', or starts with '['
        /// and ends with ']'. For example " {\"a\":1}\n" gives true, while "{" gives false because
        /// at least two characters must remain after trimming.
        /// </summary>
        private bool IsJsonStart(string json)
        {
            if (!string.IsNullOrEmpty(json))
            {
                json = json.Trim('\r', '\n', ' ');
                if (json.Length > 1)
                {
                    var start = json[0];
                    var end = json[json.Length - 1];
                    return (start == '{' && end == '}') || (start == '[' && end == ']');
                }
            }
            return false;
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // These defaults never reach Initialize: a present setting overwrites both values, and
            // a missing one throws before the agent is set up.
            string CAVerifyURL = "203.0.113.10";
            int CAVerifyPort = 50010;
            string P7SignData = Ds;
            NSMessageOpt nsMessageOpt = null;

            string result;

            try
            {
                if (ConfigurationManager.AppSettings["CAVerifyURL"] != null)
                {
                    string[] strarr = ConfigurationManager.AppSettings["CAVerifyURL"].Split(':');
                    CAVerifyURL = strarr[0];
                    CAVerifyPort = Convert.ToInt32(strarr[1]);
                }
                else
                {
                    throw new AlvorioCAException(0, "配置文件中CAVerifyURL未做配置，请仔细查阅部署要求或咨询CA岗位!", null);
                }
                // The agent is initialized again on every call with the configured endpoint.
                NetSignAgent.Initialize(Brivetor.NetSign.Agent.ConnectionParameter.GetInstance(CAVerifyURL, CAVerifyPort));
                // An array-shaped string also passes this test, but JObject.Parse then throws and
                // control goes to the catch block.
                if (IsJsonStart(Ds))
                {
                    // The envelope must carry KEYSIGNDATA, the attached P7 signature, and
                    // DATAFORAUTH, a raw signature over the recovered plaintext. If either key is
                    // absent, the ToString call throws.
                    var jsonObj = JObject.Parse(Ds);
                    string ds = jsonObj["KEYSIGNDATA"].ToString();
                    string testValue = jsonObj["DATAFORAUTH"].ToString();
                    nsMessageOpt = NetSignAgent.AttachedVerify(ds, "", false);
                    // In this branch a negative agent result fails, and zero or above goes on to
                    // the second check.
                    if (Convert.ToInt32(nsMessageOpt.GetResult()) < 0)
                    {
                        result = "1";
                    }
                    else
                    {
                        byte[] content = nsMessageOpt.GetPlainText();
                        // The plaintext bytes are decoded with the system default code page. The
                        // same string is compared with OrgDate, and its re-encoded bytes are what
                        // RawVerify checks.
                        string base64Msg = Encoding.Default.GetString(content);
                        byte[] plainmessage = Encoding.Default.GetBytes(base64Msg);

                        // This branch replaces the caller's Cer with a fixed certificate, so the
                        // raw check always uses that certificate here.
                        Cer = "MIIC8zCCApigAwIBAgIEAVLkTDAMBggqgRzPVQGDdQUAMIGKMQswCQYDVQQGEwJDTjEOMAwGA1UECAwFSGVOYW4xEjAQBgNVBAcMCVpoZW5nWmhvdTE3MDUGA1UECgwuSGVOYW4gUHJvdmluY2UgSW5mb3JtYXRpb24gRGV2ZWxvcG1lbnQgQ28uIEx0ZDEPMA0GA1UECwwGSE5YQUNBMQ0wCwYDVQQDDARYQUNBMB4XDTE5MTAxNzAyNTE1NFoXDTI0MTAxNzAyNTE1NFowgb4xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsrPljZfnnIExEjAQBgNVBAcMCemDkeW3nuW4gjE/MD0GA1UECgw2OTE0MTAwMDA2OTIxNTIzMzhB5rKz5Y2X55yB5L+h5oGv5YyW5Y+R5bGV5pyJ6ZmQ5YWs5Y+4MS0wKwYDVQQLDCTmsrPljZfnnIHkv6Hmga/ljJblj5HlsZXmnInpmZDlhazlj7gxFzAVBgNVBAMMDjQxMDAwMDAwMDAzOTk3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEsG/FbEIMh9MVmmnEbw6y/IPrfYlQEZrodkjaOdlKkvuSsdWY0JXbbyGHfa57oBKehNCdfhZnrzVYHpvF848646OBszCBsDAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwEwHwYDVR0jBBgwFoAUbPNNOEq/CbITtm+mvEtckjiBWlswNwYDVR0fBDAwLjAsoCqgKIYmaHR0cDovL2NybC5obnhhY2EuY29tL2NybC94YWNhX3NtMi5jcmwwCwYDVR0PBAQDAgbAMB0GA1UdDgQWBBSPGV3jhg2T3tk86DqDkpkTxBWdmzAJBgNVHRMEAjAAMAwGCCqBHM9VAYN1BQADRwAwRAIgEO0ai7pLUfk8FqHPFMX3XDx/ybY3dAz/ZUIQjrRCLW4CIAjcK23cidL/ZC5xyalr5spqe8JytOaRPJMW8hFXUVnN";
                        byte[] certByte = Convert.FromBase64String(Cer);


                        nsMessageOpt = NetSignAgent.RawVerify(plainmessage, testValue, null, certByte);

                        // Passing needs both a non-negative raw verify result and an exact,
                        // case-sensitive match between OrgDate and the recovered text.
                        if (Convert.ToInt32(nsMessageOpt.GetResult()) < 0 || !string.Equals(OrgDate, base64Msg))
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
                    nsMessageOpt = NetSignAgent.AttachedVerify(P7SignData, "", false);
                    // Unlike the JSON branch, this branch requires a strictly positive result, so
                    // a zero result fails.
                    if (nsMessageOpt.GetResult() > 0)
                    {
                        byte[] data = nsMessageOpt.GetPlainText();
                        String op_data_str = System.Text.Encoding.Default.GetString(data);
                        if (OrgDate.Equals(op_data_str))
                        {
                            //解出来的明文和原文一致则通过认证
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
                /**
				 处理验签失败信息
				 如果P7验证失败，则对明文和签名值使用ns验签工具结合证书进行验签
				 此方法适用于客户端直接签名验签
				 */
                try
                {
                    // Fallback path: the original text goes through a default-encoding round trip,
                    // and Ds is treated as a raw signature checked against the caller's Cer. A
                    // positive result returns "0" directly, without logging the first exception.
                    byte[] src = Encoding.Default.GetBytes(OrgDate);
                    String b64src = Encoding.Default.GetString(src);
                    byte[] plainMessage = Encoding.Default.GetBytes(b64src);
                    byte[] certByte = Convert.FromBase64String(Cer);
                    nsMessageOpt = NetSignAgent.RawVerify(plainMessage, P7SignData, null, certByte);
                    if (Convert.ToInt32(nsMessageOpt.GetResult()) > 0)
                    {
                        return "0";
                    }

                }
                catch (Exception ex2)
                {
                    // If the fallback itself throws, only the second exception is logged, and the
                    // method returns "1".
                    WriteLog(CABase.LogLevel.Error, "HNXAYQCA服务器验签失败：" + ex2.Message + Environment.NewLine + "HNXAYQCA错误堆栈为：" + ex2.StackTrace);
                    return "1";
                }
                // Reached when the fallback ran but did not return a positive result; the first
                // exception is logged.
                WriteLog(CABase.LogLevel.Error, "HNXAYQCA服务器验签失败：" + ex.Message + Environment.NewLine + "HNXAYQCA错误堆栈为：" + ex.StackTrace);
                result = "1";
            }
            return result;
        }
        public override StringBuilder EpClientJS()
        {
            StringBuilder jsbulider = new StringBuilder();
            // The tick count at generation time is embedded in TYSignData as its random code, so
            // every generated script carries a different value.
            long ver = DateTime.Now.Ticks;
            // The C# literal becomes 'C:\\CONT\\?' in the script source, which JavaScript reads as
            // C:\CONT\?. XINANinit overwrites these defaults only with non-null, non-empty
            // arguments.
            jsbulider.AppendLine("var ks_provider = ''; var ks_path = 'C:\\\\CONT\\\\?';var ks_alg = 0;  ");
            jsbulider.AppendLine("function XINANinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}}");
            // Selects the provider first. If that fails, it alerts and returns an empty string;
            // otherwise it returns the certificate and alerts on any later error code.
            jsbulider.AppendLine("function GetCert(type) { var result ='';var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCert(type); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result; }");
            jsbulider.AppendLine("function GetCertInfo(cert, item){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCertInfo(cert, item); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result;}");
            // Sets the sign type before signing, and ignores the provider call's return value.
            jsbulider.AppendLine("function SignDataByP7(indata, hashAlg){ var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); var result = '';$$('TCSafeTool').KS_SetParam('signtype','pksc7');result = $$('TCSafeTool').KS_SignData(indata, hashAlg);if($$('TCSafeTool').KS_GetLastErrorCode()!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result;}");
            jsbulider.AppendLine("function VerifySignDataByP7(p7data){ var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); var result = '';result = $$('TCSafeTool').KS_VerifyP7SignData(p7data);if($$('TCSafeTool').KS_GetLastErrorCode()!=0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result;}");
            jsbulider.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each accessor writes its value into a page element whose id carries the literal
            // [PID] token, then returns the same value.
            jsbulider.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 2);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            jsbulider.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 15);$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            jsbulider.AppendLine("EpCaObj.prototype.SignCert = function () {try{ XINANinit('XACA','','');var rtn = GetCert(2); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            jsbulider.AppendLine("EpCaObj.prototype.EncCert = function () {try{ XINANinit('XACA','','');var rtn =  GetCert(1); $$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            jsbulider.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var rtn = $$('TCSafeTool').KS_GetAllDeviceSerialNumber(); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            jsbulider.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = '';$$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            jsbulider.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn =  $$('KG').ReadSignature(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Takes the first six characters of item 12, prefixes them with "20" and inserts
            // dashes, so a value shaped YYMMDD... becomes 20YY-MM-DD.
            jsbulider.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ XINANinit('XACA','','');var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var rtn=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            jsbulider.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{  var rtn =  $$('KG').ReadSignature(); return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // This is the only accessor that passes numeric 0 arguments to XINANinit. It stores
            // both the input and the signature in page fields.
            jsbulider.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ XINANinit('XACA',0,0); var rtn = SignDataByP7(OrgData, 0);$$('[PID]OrgData').value=OrgData;$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns true only when the client-side P7 check reports 0.
            jsbulider.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ XINANinit('XACA','',''); return VerifySignDataByP7(SinInfo)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            jsbulider.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ XINANinit('XACA','','');var bstrBase64Cert = GetCert(1); return $$('TCSafeTool').KS_MakeEnvelope(OrgData, bstrBase64Cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            jsbulider.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var jiedata = $$('TCSafeTool').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            jsbulider.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // A CheckUserPin result of 2 is returned as is. A result of 1 also runs KS_CheckPIN
            // and returns 1. Otherwise the KS_CheckPIN result is mapped, with 0 becoming 1 and
            // anything else becoming 0.
            jsbulider.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var ret=$$('iWebOA').CheckUserPin(21, pwd, '');if(ret == 2) return ret; else if(ret==1){ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_CheckPIN(pwd);return ret; }else{ $$('TCSafeTool').KS_SetProv('XACA', 0,'');var temp = $$('TCSafeTool').KS_CheckPIN(pwd);if(temp == 0){return 1;}else{return 0;} }}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // An xh of -1 collects every seal; any other value keeps only that index. Each entry
            // is "n-name@@@data|||", where the first 65 characters of ImgValue are dropped before
            // re-encoding. The trailing "|||" is cut only when the total exceeds ten characters.
            jsbulider.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '';}");

            jsbulider.AppendLine("EpCaObj.prototype.TYSignData = function (areacode) { try{ var random='"+ver.ToString()+ "';var ret = TYlogin(areacode,random.toString());return ret; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Signs a login code in pkcs7 mode from the system id and the random code; areacode
            // arrives as systemId.
            jsbulider.AppendLine("function TYlogin(systemId, randomCode) {var result = \"\";XINANinit('XACA','','');$$('TCSafeTool').KS_SetParam(\"signtype\", \"pksc7\");var results = $$('TCSafeTool').KS_SysLoginGenCode(systemId, randomCode);result=results;return result; }");
            return jsbulider;

        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Both controls are zero-sized. Their ids must match the $$('TCSafeTool') and $$('KG')
            // lookups in the script from EpClientJS.
            html.AppendLine(@"<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B6A' height='0' width='0' id='TCSafeTool'></object>");
            html.AppendLine(@"<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG' ></object>");

            return html;
        }
        private string[] ProgIDS = new string[]{"iWebPDF.PDFReader",

		"TCSAFETOOL.TCSafeToolCtrl.1"};

        public override string GetDeviceNum()
        {
            try
            {
                // Uses the same CLSID as the TCSafeTool object tag. An unregistered control, or
                // any failing call, yields an empty string through the catch block.
                Type type = System.Type.GetTypeFromCLSID(System.Guid.Parse("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                TCSafeTool = System.Activator.CreateInstance(type);
                TCSafeTool.GetType().InvokeMember("KS_SetProv", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { "XACA", 0, "" });
                // A null return from the control would throw on ToString, which also ends in the
                // empty-string result.
                object m1 = TCSafeTool.GetType().InvokeMember("KS_GetAllDeviceSerialNumber", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { }).ToString();
                return m1.ToString();
            }
            catch (System.Exception)
            {
                return "";
            }
            finally
            {
                // Clears the field on every exit path, so the COM instance lives only for the
                // duration of one call.
                TCSafeTool = null;
            }
        }
        /// <summary>
        /// Holds the control only while GetDeviceNum runs; at all other times it is null.
        /// </summary>
        private object TCSafeTool;
    }
}
