/*
 * Provides one certificate-authority back end for the BRARERENImp base. On the server it verifies
 * attached signatures through the NetSign agent, and it reaches a client security control through
 * COM late binding to check PINs and read the device number. For the browser it emits script text
 * and ActiveX object tags. DataVerifyOnServer reads the verification host from configuration
 * before it connects. CheckUserPin and GetDeviceNum each create a fresh control in the shared
 * TCSafeTool field and select the provider before any other call. The emitted script needs the
 * tags from EpClientObj on the page, because it finds controls by the ids SecCtrl, pObj and KG
 * that those tags declare.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

namespace NorvoBex.HNXYCA
{
    class HNXYCAImp : BRAREREN.BRARERENImp
    {
       /// <summary>
       /// Holds the COM control created by CheckUserPin or GetDeviceNum. Each call overwrites it,
       /// and GetDeviceNum sets it back to null in its finally block.
       /// </summary>
       private object TCSafeTool;

       public override int CAType()
       {
           return 146;
       }

       private string[] ProgIDS = new string[] { "iWebPDF.PDFReader", "SecCtrl.CACtrlCom.1" };

       /// <summary>
       /// Returns "0" only when the agent reports a positive result for the attached signature Ds
       /// and the plaintext inside it equals OrgDate. A non-positive result, a mismatch or any
       /// exception yields "1". Cer is not read here.
       /// </summary>
       public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
       {
           try
           {

               string strIP = "203.0.113.10";
               int nPort = 50010;
               string strSign = Ds;

               if (System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"] != null)
               {
                   // CAVerifyURL must have the form host:port; for "host:50010", url[0] is the
                   // host and url[1] parses to 50010. A value with no colon makes url[1] throw,
                   // and a non-numeric port makes Convert throw; both end in the catch and return
                   // "1".
                   string[] url = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"].Split(':');
                   strIP = url[0];
                   nPort = Convert.ToInt32(url[1]);
               }
               else
               {
                   // Thrown inside the try, so the catch below handles it: the missing setting is
                   // logged and the method returns "1" instead of propagating.
                   throw new AlvorioCAException(0, "配置文件中CAVerifyURL未做配置，请仔细查阅部署要求或咨询CA岗位!", null);
               }


               // Initializes the agent with the configured endpoint on every call, before the
               // verification request is made.
               Brivetor.NetSign.Agent.NetSignAgent.Initialize(
                   Brivetor.NetSign.Agent.ConnectionParameter.GetInstance(strIP, nPort));


               // Verifies Ds as an attached signature, so the plaintext is read back from the
               // result instead of being passed in.
               Brivetor.NetSign.Agent.NSMessageOpt msgOpt = Brivetor.NetSign.Agent.NetSignAgent.AttachedVerify(strSign, "", false);
               if (msgOpt.GetResult() > 0)
               {
                   byte[] pbvPlainText = msgOpt.GetPlainText();
                   // Decoded with the process default code page. Equals then compares ordinally
                   // and case-sensitively against OrgDate.
                   string oring = System.Text.Encoding.Default.GetString(pbvPlainText);
                   if (OrgDate.Equals(oring))
                   {
                       return "0";
                   }
                   else
                   {
                       return "1";
                   }
               }
               else
               {
                   return "1";
               }
           }
           catch (Exception exp)
           {
               WriteLog(LogLevel.Error, "HNXYCA服务器验签失败：" + exp.Message + Environment.NewLine + "HNXYCA错误堆栈为：" + exp.StackTrace);
               return "1";
           }
       }

       /// <summary>
       /// Builds the client script as plain text. It contains helper functions around SecCtrl,
       /// EpCaObj prototype methods that fill page fields and return values, and ReadSealInfo for
       /// the pObj control. The helpers select provider 'XACA' before each control call and report
       /// control errors with alert.
       /// </summary>
       public override StringBuilder EpClientJS()
       {
           StringBuilder sb = new StringBuilder();
           sb.AppendLine("var ks_provider = ''; var ks_path = 'C:\\\\CONT\\\\?';var ks_alg = 0;  ");
           sb.AppendLine("function XINANinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}}");
           // GetCert returns '' if provider selection fails. Callers pass 2 for the signing
           // certificate and 1 for the encryption certificate.
           sb.AppendLine("function GetCert(type) { var result ='';var lRet = $$('SecCtrl').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('SecCtrl').KS_GetLastErrorMsg()); return result;} result = $$('SecCtrl').KS_GetCert(type); if($$('SecCtrl').KS_GetLastErrorCode() != 0){alert($$('SecCtrl').KS_GetLastErrorMsg());} return result; }");
           // The item codes callers use are 2 for the SN field, 15 for CN, 12 for the validity
           // field and 20 for the issuer result.
           sb.AppendLine("function GetCertInfo(cert, item){ var result = ''; var lRet = $$('SecCtrl').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('SecCtrl').KS_GetLastErrorMsg()); return result;} result = $$('SecCtrl').KS_GetCertInfo(cert, item); if($$('SecCtrl').KS_GetLastErrorCode() != 0){ alert($$('SecCtrl').KS_GetLastErrorMsg()); } return result;}");
           // The return value of provider selection is not examined here, so errors surface only
           // through the last-error check after signing.
           sb.AppendLine("function SignDataByP7(indata, hashAlg){ var lRet = $$('SecCtrl').KS_SetProv('XACA', 0,''); var result = '';$$('SecCtrl').KS_SetParam('signtype','pksc7');result = $$('SecCtrl').KS_SignData(indata, hashAlg);if($$('SecCtrl').KS_GetLastErrorCode()!=0) { alert($$('SecCtrl').KS_GetLastErrorMsg());} return result;}");
           sb.AppendLine("function VerifySignDataByP7(p7data){ var lRet = $$('SecCtrl').KS_SetProv('XACA', 0,''); var result = '';result = $$('SecCtrl').KS_VerifyP7SignData(p7data);if($$('SecCtrl').KS_GetLastErrorCode()!=0){alert($$('SecCtrl').KS_GetLastErrorMsg());} return result;}");

           sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
           // The value is written to the element whose id is the literal text [PID] followed by a
           // suffix, here [PID]SN; the methods below follow the same pattern.
           sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 2);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
           sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 15);$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
           sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{  XINANinit('XACA','',''); var rtn = GetCert(2); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
           sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ XINANinit('XACA','','');var rtn =  GetCert(1); $$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
           sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{  $$('SecCtrl').KS_SetProv('XACA', 0,''); var rtn = $$('SecCtrl').KS_GetDeviceSerialNumber(); $$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
           sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = '';$$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
           sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn =  $$('KG').ReadSignature(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
           // Takes the first six characters of item 12, prefixes '20' and inserts dashes, so six
           // digits yyMMdd become '20yy-MM-dd'.
           sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ XINANinit('XACA','','');var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var rtn=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
           sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
           // Writes both the original text and the signature to the page, in [PID]OrgData and
           // [PID]DS.
           sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ XINANinit('XACA',0,0); var rtn = SignDataByP7(OrgData, 0);$$('[PID]OrgData').value=OrgData;$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
           // Only the signature is checked on the client; OrgData and SingCerInfo are not
           // compared. Returns true when the control's result equals 0.
           sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ XINANinit('XACA','',''); return VerifySignDataByP7(SinInfo)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
           // Wraps the data in an envelope for the token's own encryption certificate, fetched
           // with GetCert(1).
           sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{XINANinit('XACA','','');var bstrBase64Cert = GetCert(1); return $$('SecCtrl').KS_MakeEnvelope(OrgData, bstrBase64Cert); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
           // An empty result from the control is treated as failure: it raises an alert and
           // returns ''.
           sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{  $$('SecCtrl').KS_SetProv('XACA', 0,''); var jiedata = $$('SecCtrl').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
           sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
           // Uses the same mapping as CheckUserPin on the server: a control result of 0 gives 1,
           // anything else gives 0.
           sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ $$('SecCtrl').KS_SetProv('XACA',0,'');var temp=$$('SecCtrl').KS_CheckPIN(pwd);if(temp==0){return 1}else{return 0}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
           

           // For each seal, or only index xh when xh is not -1, it appends 'n-name@@@data|||'. The
           // data drops the first 65 characters of ImgValue, is decoded with the seal's serial
           // number, then re-encoded with the given alphabet. If the text is longer than 10
           // characters the last three are removed. For example, one seal gives '1-A@@@xyz|||' (12
           // characters), which becomes '1-A@@@xyz'. Shorter text, or a true result from
           // LoadSignature, returns ''.
           sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '';}");
           return sb;
       }

       /// <summary>
       /// Emits zero-size object tags for SecCtrl, pObj and KG. The SecCtrl class id is the same
       /// one that CheckUserPin and GetDeviceNum instantiate on the server.
       /// </summary>
       public override StringBuilder EpClientObj()
       {
           StringBuilder sb = new StringBuilder();
           sb.AppendLine("<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B6A' width='0' height='0' id='SecCtrl' ></object>");
           sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pObj' ></object>");
           sb.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG' ></object>");
           return sb;
       }


       /// <summary>
       /// This back end adds no second script block and names no control archive.
       /// </summary>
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
       /// Returns 1 when the control reports 0 for the PIN, 0 for any other control result, and 2
       /// when a control call inside the try throws.
       /// </summary>
       public override int CheckUserPin(string strPwd)
       {
           // The control is created before the try, so a failure to resolve or instantiate it goes
           // to the caller instead of returning 2.
           Type tX509ProtectedObj = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
           TCSafeTool = (object)Activator.CreateInstance(tX509ProtectedObj);

           try
           {
               // The provider must be selected before the PIN check; the return value of this call
               // is not examined.
               TCSafeTool.GetType().InvokeMember("KS_SetProv", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { "XACA", 0, "" });
               // The late-bound return value is compared through its string form, so an integer 0
               // matches "0".
               if (TCSafeTool.GetType().InvokeMember("KS_CheckPIN", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strPwd }).ToString() == "0")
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
               WriteLog(LogLevel.Error, "密码错误：" + ex.Message + Environment.NewLine + "错误堆栈为：" + ex.StackTrace);
               return 2;
           }
       }

       public override int GetCerType()
       {
           return 1;
       }

       public override bool NeedRootCheck()
       {
           return false;
       }

       /// <summary>
       /// Returns the device serial number as text, or "" after logging when any step throws.
       /// </summary>
       public override string GetDeviceNum()
       {
           try
           {
               Type tX509ProtectedObj = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
               TCSafeTool = Activator.CreateInstance(tX509ProtectedObj);
               TCSafeTool.GetType().InvokeMember("KS_SetProv", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { "XACA", 0, "" });
               return TCSafeTool.GetType().InvokeMember("KS_GetDeviceSerialNumber", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new object[]{}).ToString().ToString();
           }
           catch (Exception ex)
           {
               WriteLog(LogLevel.Error, "HNXYCA驱动获取签硬件介质号异常：" + ex.Message + Environment.NewLine + "HNXYCA错误堆栈为：" + ex.StackTrace);
               return "";

           }
           finally
           {
               // Runs on both the success and failure paths, so the field never keeps this call's
               // instance.
               TCSafeTool = null;
           }
       }
       /// <summary>
       /// Returns fixed sample entries keyed by original data, public certificate and signature
       /// value, each held as base64 text.
       /// </summary>
       public override Dictionary<string, string> T_SignInfo()
       {
           return new Dictionary<string, string> { { "数据原文", "MQ==" }, { "数据公钥", "MIICtTCCAligAwIBAgIEALKElDAMBggqgRzPVQGDdQUAMIGKMQswCQYDVQQGEwJDTjEOMAwGA1UECAwFSGVOYW4xEjAQBgNVBAcMCVpoZW5nWmhvdTE3MDUGA1UECgwuSGVOYW4gUHJvdmluY2UgSW5mb3JtYXRpb24gRGV2ZWxvcG1lbnQgQ28uIEx0ZDEPMA0GA1UECwwGSE5YQUNBMQ0wCwYDVQQDDARYQUNBMB4XDTE3MTAxMzA1MjgyMloXDTE4MTAxMzA1MjgyMlowfzELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCeays+WNl+ecgTESMBAGA1UEBwwJ6YOR5bee5biCMRUwEwYDVQQKDAzmtYvor5XlupTnlKgxHDAaBgNVBAsME+a1i+ivleaKleagh+WNleS9jTIxEzARBgNVBAMMCjExMTExMTExLTIwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAARDCKaxv1o+juXQEosD3dE2FIkAcNm3wtcIdm6E/Ww1RF1CiG+RIowpxmT34fmLcxWMBiTETNFWFKlKBXseERjlo4GzMIGwMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDATAfBgNVHSMEGDAWgBRs8004Sr8JshO2b6a8S1ySOIFaWzA3BgNVHR8EMDAuMCygKqAohiZodHRwOi8vY3JsLmhueGFjYS5jb20vY3JsL3hhY2Ffc20yLmNybDALBgNVHQ8EBAMCBsAwHQYDVR0OBBYEFH3Uek+ZhIxtoktxh3NhY6swTVSJMAkGA1UdEwQCMAAwDAYIKoEcz1UBg3UFAANJADBGAiEAxLiO49DXNCE2fLOXhizOtjAGay+bMHNjY2ZjYhwLtXgCIQC/UkJQs/33nTnhDlFnpXhAL+KEU14KA7BffO/S4ki8rg==" }, { "数据签名值", "MIID/wYKKoEcz1UGAQQCAqCCA+8wggPrAgEBMQ4wDAYIKoEcz1UBgxEFADAUBgoqgRzPVQYBBAIBoAYEBE1RPT2gggK5MIICtTCCAligAwIBAgIEALKElDAMBggqgRzPVQGDdQUAMIGKMQswCQYDVQQGEwJDTjEOMAwGA1UECAwFSGVOYW4xEjAQBgNVBAcMCVpoZW5nWmhvdTE3MDUGA1UECgwuSGVOYW4gUHJvdmluY2UgSW5mb3JtYXRpb24gRGV2ZWxvcG1lbnQgQ28uIEx0ZDEPMA0GA1UECwwGSE5YQUNBMQ0wCwYDVQQDDARYQUNBMB4XDTE3MTAxMzA1MjgyMloXDTE4MTAxMzA1MjgyMlowfzELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCeays+WNl+ecgTESMBAGA1UEBwwJ6YOR5bee5biCMRUwEwYDVQQKDAzmtYvor5XlupTnlKgxHDAaBgNVBAsME+a1i+ivleaKleagh+WNleS9jTIxEzARBgNVBAMMCjExMTExMTExLTIwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAARDCKaxv1o+juXQEosD3dE2FIkAcNm3wtcIdm6E/Ww1RF1CiG+RIowpxmT34fmLcxWMBiTETNFWFKlKBXseERjlo4GzMIGwMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDATAfBgNVHSMEGDAWgBRs8004Sr8JshO2b6a8S1ySOIFaWzA3BgNVHR8EMDAuMCygKqAohiZodHRwOi8vY3JsLmhueGFjYS5jb20vY3JsL3hhY2Ffc20yLmNybDALBgNVHQ8EBAMCBsAwHQYDVR0OBBYEFH3Uek+ZhIxtoktxh3NhY6swTVSJMAkGA1UdEwQCMAAwDAYIKoEcz1UBg3UFAANJADBGAiEAxLiO49DXNCE2fLOXhizOtjAGay+bMHNjY2ZjYhwLtXgCIQC/UkJQs/33nTnhDlFnpXhAL+KEU14KA7BffO/S4ki8rjGCAQEwgf4CAQEwgZMwgYoxCzAJBgNVBAYTAkNOMQ4wDAYDVQQIDAVIZU5hbjESMBAGA1UEBwwJWmhlbmdaaG91MTcwNQYDVQQKDC5IZU5hbiBQcm92aW5jZSBJbmZvcm1hdGlvbiBEZXZlbG9wbWVudCBDby4gTHRkMQ8wDQYDVQQLDAZITlhBQ0ExDTALBgNVBAMMBFhBQ0ECBACyhJQwDAYIKoEcz1UBgxEFADANBgkqgRzPVQGCLQEFAARGMEQCIBFeAksWYkFUz/Y2EEwhVbInx1dgTfLu03btuhMFSAZPAiAqpMZUNX2ommvKgaEYumY2wDjB4wj+mnHRURnZBE6DGQ==" } };
       
       }

       public override int CheckPinLevel()
       {
           return 9;
       }
    }
}
