/*
 * Implements a certificate-authority driver on top of CommonCA, with server-side verification and
 * browser-side script generation. CertInit creates a COM object from a fixed CLSID and stores it
 * in g_clsCFVerify, which DataVerifyOnServer then reuses, so CertInit must run first. DataVerify
 * instead loads an interop assembly from the site's bin folder through GetDynCAType and calls it
 * by reflection on every request. EpClientObj emits the object tags whose ids (SDK, JSAx,
 * IBTrusSignActiveX) the script from EpClientJS reaches through $$. Most accessors wrap their body
 * in a try/catch that logs and returns a fixed fallback value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorvoBex;
using System.Web;
namespace NorvoBex.XSCA
{
    class XSCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID hands out this same array instance, and readonly guards only the reference, so
        /// a caller that writes into the returned array changes what every later caller sees.
        /// </summary>
        private readonly string[] ProgIDS = new string[] {"",""};
        /// <summary>
        /// Holds the COM instance created by CertInit. It stays null until CertInit succeeds, and a
        /// later CertInit call replaces the earlier instance.
        /// </summary>
        private object g_clsCFVerify = null;
        public override int CAType()
        {
            return 188;
        }
        /// <summary>
        /// The CAType argument is not read. The method returns 1 unless the try block throws, in
        /// which case the exception message and stack trace go to ShowLog and the result is 0.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
               
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("XSCA驱动初始化异常：" + ex.Message + Environment.NewLine + "XSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        public override void CAClose()
        {
            
        }
        /// <summary>
        /// None of the three arguments is read. Success depends only on whether the COM class
        /// behind the fixed CLSID can be created, giving 1 on success and 0 after logging.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // GetTypeFromCLSID does not check registration here. If the class is missing, the
                // failure surfaces when Activator.CreateInstance runs and is caught below.
                Type dynCAType = System.Type.GetTypeFromCLSID(new Guid("3619FBE4-481E-47D9-923F-E15250DDC8AD"));
                g_clsCFVerify = Activator.CreateInstance(dynCAType);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("XSCA证书初始化异常：" + ex.Message + Environment.NewLine + "XSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Like the other certificate accessors, a failure is logged through ShowLog with the
        /// message and stack trace, and the caller gets an empty string rather than an exception.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("XSCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "XSCA错误堆栈为：" + ex.StackTrace);
                return "";
            
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("XSCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "XSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
               
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("XSCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "XSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("XSCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "XSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
               
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("XSCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "XSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                
                return "";
            }
            catch (Exception ex)
            {
                // Besides the stack trace, the log entry appends the data that was being signed,
                // so log contents include caller input.
                ShowLog("XSCA签名异常：" + ex.Message + Environment.NewLine + "XSCA错误堆栈为：" + ex.StackTrace+"签名原文："+strData);
                return "";
            }
        }
        /// <summary>
        /// Only strOrgData through intSerVerify are forwarded, in this order, to the reflected
        /// DataVerify. The result is normalised to the string "1" or "0".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                Type caType = GetDynCAType();
                // GetMethod looks the method up by name only. It returns null when the method is
                // absent, which is turned into an exception, and it throws if several overloads
                // share the name; both cases end in the catch below.
                System.Reflection.MethodInfo mi = caType.GetMethod("DataVerify");
                if (mi == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }
                // A fresh instance is created for each verification, so no state carries over
                // between calls.
                object caObj = Activator.CreateInstance(caType);
                object result = mi.Invoke(caObj, new object[] { strOrgData, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify });
                // Anything other than a non-null result whose string form is exactly "1" counts as
                // failure. For example, a return of 1 becomes "1", while 0, "true" or null all
                // become "0".
                return (result != null && Convert.ToString(result) == "1") ? "1" : "0";
            }
            catch (Exception ex)
            {
                // The log includes the original data, the certificate and the signature value, so
                // all three verification inputs appear in the log.
                ShowLog("XSCA验签异常：" + ex.Message + Environment.NewLine + "XSCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// This reuses g_clsCFVerify and needs CertInit to have run first. If the field is still
        /// null, the resulting exception lands in the catch below. Only OrgDate and Ds are passed
        /// to P7VerifyMessage.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                
                // The call is late-bound by name through InvokeMember. Whatever the COM method
                // returns is converted with ToString and passed back unchanged, so callers receive
                // the component's own result code.
                string verifyrs= g_clsCFVerify.GetType().InvokeMember("P7VerifyMessage", System.Reflection.BindingFlags.InvokeMethod, null, g_clsCFVerify, new Object[] { OrgDate, Ds }).ToString();
                return verifyrs;
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this one writes through WriteLog at Error level
                // instead of ShowLog.
                WriteLog(LogLevel.Error, "XSCA服务器验签异常：" + ex.Message + Environment.NewLine + "XSCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Resolves the reflected verifier type for DataVerify. Any failure throws, so callers must
        /// catch.
        /// </summary>
        private System.Type GetDynCAType()
        {
            // HttpContext.Current is null outside an ASP.NET request. In that case this line
            // throws before any file is touched, so DataVerify only works during a web request.
            string path = HttpContext.Current.Server.MapPath("~\\bin");
            System.Reflection.Assembly DLL;
            try
            {
                // Any load failure, such as a missing file or a bad image, is replaced by one
                // fixed message, and the original exception detail is dropped.
                DLL = System.Reflection.Assembly.LoadFile(path + "\\Interop.DSVERIFYLib.Dll");
            }
            catch
            {
                throw new Exception("CA模块文件[Interop.DSVERIFYLib.dll]丢失，请从DllImport获取。");
            }
            // The type is looked up by its full name. If the assembly loads but lacks this type,
            // GetType returns null and a separate exception is raised.
            Type dynCAType = DLL.GetType("DSVERIFYLib.verifyClass");
            if (dynCAType == null)
            {
                throw new Exception("CA模块丢失，请检查。");
            }
            return dynCAType;
        }
        public override string GetCertEncrypt()
        {
            try
            {
                
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("XSCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "XSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// The branch is chosen by File.Exists on strCertPath. An existing file takes the
        /// soft-certificate path; a missing file, an invalid path or a null path all give false and
        /// take the key-device path. Each path logs which one ran, and both yield an empty string,
        /// including after an exception.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string returnStr = "";
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tXSCA使用软证书加密");
                try
                {
                    
                    returnStr = "";
                }
                catch(Exception ex)
                {
                    ShowLog("XSCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "XSCA错误堆栈为：" + ex.StackTrace);
                    returnStr = "";
                }
            }
            else
            {
                ShowLog("\tXSCA使用CA锁加密");
                try
                {
                    
                    returnStr = "";
                }
                catch (Exception ex)
                {
                    ShowLog("XSCA读Key加密异常：" + ex.Message + Environment.NewLine + "XSCA错误堆栈为：" + ex.StackTrace);
                    returnStr = "";
                }
            }
            return returnStr;
        }
        public override string GetDecryptSK(string strData)
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("XSCA数据解密异常：" + ex.Message + Environment.NewLine + "XSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the script that adds certificate methods to EpCaObj.prototype. It relies on the
        /// elements from EpClientObj and on the page-side helpers $$ and ThrowEx. The [PID] token
        /// inside element ids is emitted exactly as written.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder rtnBuilder = new StringBuilder();
            // SnCert and EnCert cache the chosen signing and encryption certificates for the
            // page's lifetime. InitClientCert clears both, which forces the next call to prompt
            // again.
            rtnBuilder.AppendLine("var SnCert='';var EnCert='';");
            rtnBuilder.AppendLine("EpCaObj.prototype.InitClientCert = function () { SnCert=''; EnCert='';return true;}");
            // The signing certificate is selected once with SelectCertificate(1, '', '') and
            // reused. An empty selection raises the select-certificate error; otherwise property 7
            // is read, written into the [PID]SN field and returned.
            rtnBuilder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}var rtn = $$('SDK').GetCertificateProp(SnCert, 7);$$('[PID]SN').value=rtn;return rtn ;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // The holder name comes from property 6 (fname) and property 3 (dn). For example, if
            // fname contains '@' and dn lacks the marker text, a property 4 of "a@b@c" is cut at
            // its last '@' to "a@b", and the text after the remaining last '@' gives "b". The
            // other branches slice fname between fixed tags, and the last branch also overwrites
            // fname.
            rtnBuilder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn='';if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}var fname = $$('SDK').GetCertificateProp(SnCert, 6);var dn =$$('SDK').GetCertificateProp(SnCert,3);if(fname.lastIndexOf('@')>0&&dn.lastIndexOf('CA中心')<0){var temp=$$('SDK').GetCertificateProp(SnCert,4);var stop=temp.lastIndexOf('@');temp=temp.substring(0,stop);stop=temp.lastIndexOf('@');rtn = temp.substring(stop+1,temp.length)}else if(dn.lastIndexOf('CA中心')>=0){rtn=$$('SDK').GetCertificateProp(SnCert,4);}else if(fname.lastIndexOf('T=')>0){rtn = fname.substring(fname.lastIndexOf('T=')+2,fname.lastIndexOf(', CN='))}else if(fname.lastIndexOf('OID.2.5.4.45=entCert2')>0){rtn = fname.substring(fname.lastIndexOf('O=')+2,fname.lastIndexOf(', L='))}else{rtn = fname=fname.substring(fname.lastIndexOf('G=')+2,fname.lastIndexOf(', OU='))}$$('[PID]CN').value= rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            rtnBuilder.AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(SnCert==''){ SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}var rtn = SnCert;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            // This mirrors SignCert but selects with type 2 and caches the result in EnCert, so
            // the signing and encryption choices are independent.
            rtnBuilder.AppendLine("EpCaObj.prototype.EncCert = function () {try{if(EnCert==''){ EnCert=$$('SDK').SelectCertificate(2, '', '');}if(EnCert==''){ThrowEx('请选择证书!');}var rtn = EnCert;$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // The serial is read from JSAx first. Only when that returns an empty string is
            // IBTrusSignActiveX asked, and whichever value results is stored in [PID]DeviceNum.
            rtnBuilder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('JSAx').ReadSerial(4); if(rtn==\"\"){rtn =$$('IBTrusSignActiveX').GetUSBKeySN(0);}$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            rtnBuilder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            rtnBuilder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn ='';$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            rtnBuilder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}var rtn =  $$('SDK').GetCertificateProp(SnCert, 2); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The original data is copied into [PID]OrgData before signing. The P7SignMessage
            // result then goes to [PID]DS, so both fields hold the pair the server later verifies.
            rtnBuilder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}var rtn= $$('SDK').P7SignMessage(SnCert,OrgData,'');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // This returns true only when P7VerifyMessage returns 0. The SingCerInfo argument is
            // not passed to it.
            rtnBuilder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('SDK').P7VerifyMessage(OrgData, SinInfo)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            rtnBuilder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return '';}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            rtnBuilder.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return '';}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Unlike the other accessors, this one has no try/catch and no check for an empty
            // selection, so errors from the SDK object reach the caller unwrapped.
            rtnBuilder.AppendLine("EpCaObj.prototype.Bfjg = function () {if(SnCert==''){ SnCert=$$('SDK').SelectCertificate(1, '', '');}return $$('SDK').GetCertificateProp(SnCert,3);}");
            rtnBuilder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return rtnBuilder;
        }
        /// <summary>
        /// The ids SDK, JSAx and IBTrusSignActiveX must stay in step with the $$ lookups in
        /// EpClientJS. Each object is rendered with zero size so it takes no room on the page.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder rtnBuilder = new StringBuilder();
            // This is the same CLSID that CertInit instantiates on the server, so browser signing
            // and server-side P7VerifyMessage use the same component.
            rtnBuilder.AppendLine("<object classid='clsid:3619FBE4-481E-47D9-923F-E15250DDC8AD' height='0' width='0' id='SDK'  ></object>");
            rtnBuilder.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");//用来读取USB序列号
            rtnBuilder.AppendLine("<object classid='clsid:FA9AC7E4-D34C-4EF4-BA7E-ABB7940F3FCB' width='0' height='0' id='IBTrusSignActiveX'></object>");
            return rtnBuilder;
        }
        /// <summary>
        /// The builder is returned empty.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder rtnBuilder = new StringBuilder();
            return rtnBuilder;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType()
        {
            return "2";
        }
        public override int CheckUserPin(string  strPwd)
        {
            return 1;
        }
        public override string GetDeviceNum()
        {
          return "";
        }
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Returns three fixed entries: original data, public-key certificate and signature value,
        /// in that order. Each is a literal string, so every call yields the same set, and callers
        /// get a new dictionary each time.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add("数据原文", "MQ==");
            signInfo.Add("数据公钥", "MIIEXjCCA8egAwIBAgIIIBgGEwQWcxUwDQYJKoZIhvcNAQEFBQAwgY4xDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBmxfgs93ATEPMA0GA1UEBx4GU1dOrF4CMS8wLQYDVQQKHiZsX4LPdwF1NVtQVUZSoYvBTmaLpIvBTi1fw2cJllCNI077UWxT+DERMA8GA1UECx4IAEoAUwBDAEExFzAVBgNVBAMeDgBKAFMAQwBBAF8AQwBBMB4XDTE4MDYxMTE2MDAwMFoXDTE5MDYxMTE2MDAwMFowggE1MQ4wDAYDVQRYDAUwMDAwMjEPMA0GA1UEGh4GXgKPllM6MS0wKwYDVQQPHiQAOQAxADMAMwAxADAAMAAwADAAMAA1ADAAMAAwADAAMAAwADIxLTArBgNVBAEeJAA5ADEAMwAzADEAMAAwADAAMAAwADUAMAAwADAAMAAwADAAMjEZMBcGA1UELR4QAGUAbgB0AEMAZQByAHQAMjEtMCsGA1UEHx4kADkAMQAzADMAMQAwADAAMAAwADAANQAwADAAMAAwADAAMAAyMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZsX4LPdwExDzANBgNVBAceBlNXTqxeAjETMBEGA1UECh4KTwFOGm1Li9VOjDEPMA0GA1UECx4GADYAMQA0MRMwEQYDVQQDHgpPAU4abUuL1U6MMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDwxh0tMnau2kAMB7Yz42JvrnR0JnVtOIMUNBYR6IXxZtNXM4cRaLnPHYZA7MSojPNeQG4FN4K855bJFmJxes57m596Y2gtl4maUBmU/wBo2vIAf6LaxYqkrmnQUz56DUGAypQdoCevtsqeUMo6tvy1T0JU2eJ3ICr6YpB8IiyqIwIDAQABo4IBGTCCARUwCQYDVR0TBAIwADALBgNVHQ8EBAMCBsAwMQYDVR0lBCowKAYIKwYBBQUHAwIGCCsGAQUFBwMIBggrBgEFBQcDBAYIKwYBBQUHAwgwHwYDVR0jBBgwFoAUVsDIEVRVNgZKfe0mUOiIvbejegkwRwYIKwYBBQUHAQEEOzA5MDcGCCsGAQUFBzACgStodHRwOi8vMTAuMTA4LjUuMjo4ODgwL2Rvd25sb2FkL0pTQ0FfQ0EuY2VyMD8GA1UdHwQ4MDYwNKAyoDCGLmh0dHA6Ly93d3cuanNjYS5jb20uY24vY3JsZG93bmxvYWQvSlNDQV9DQS5jcmwwHQYDVR0OBBYEFD2uaOmKhmtid9EHm6nP7rc5vTPVMA0GCSqGSIb3DQEBBQUAA4GBAIcEmmuOE0D2CaU/PZbGqUim3xr4otEmsY9nW++4cuGud/etEbHrKbON/kRVfDcFpVlR0KyzmfnW1uf7gAXkfEbwNsb+CM8pwoZuDadL9+hUZqV1SrNNmWMPD+6tNVdNMEpIb7nRJCKDFR9VdBsHEg2V+kjmxkrD0sjUw0rlazZR");
            signInfo.Add("数据签名值", "NzM4NDFCREMzNTQ1MkRBNzI2MEJDMUJFOENEMzU4NkN8MIIGCAYJKoZIhvcNAQcCoIIF+TCCBfUCAQExDzANBgkqhkiG9w0BAQUFADAvBgkqhkiG9w0BBwGgIgQgQ0REOTZEM0NDNzNEMURCREFGRkEwM0NDNkNENzMzOUKgggRiMIIEXjCCA8egAwIBAgIIIBgGEwQWcxUwDQYJKoZIhvcNAQEFBQAwgY4xDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBmxfgs93ATEPMA0GA1UEBx4GU1dOrF4CMS8wLQYDVQQKHiZsX4LPdwF1NVtQVUZSoYvBTmaLpIvBTi1fw2cJllCNI077UWxT+DERMA8GA1UECx4IAEoAUwBDAEExFzAVBgNVBAMeDgBKAFMAQwBBAF8AQwBBMB4XDTE4MDYxMTE2MDAwMFoXDTE5MDYxMTE2MDAwMFowggE1MQ4wDAYDVQRYDAUwMDAwMjEPMA0GA1UEGh4GXgKPllM6MS0wKwYDVQQPHiQAOQAxADMAMwAxADAAMAAwADAAMAA1ADAAMAAwADAAMAAwADIxLTArBgNVBAEeJAA5ADEAMwAzADEAMAAwADAAMAAwADUAMAAwADAAMAAwADAAMjEZMBcGA1UELR4QAGUAbgB0AEMAZQByAHQAMjEtMCsGA1UEHx4kADkAMQAzADMAMQAwADAAMAAwADAANQAwADAAMAAwADAAMAAyMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZsX4LPdwExDzANBgNVBAceBlNXTqxeAjETMBEGA1UECh4KTwFOGm1Li9VOjDEPMA0GA1UECx4GADYAMQA0MRMwEQYDVQQDHgpPAU4abUuL1U6MMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDwxh0tMnau2kAMB7Yz42JvrnR0JnVtOIMUNBYR6IXxZtNXM4cRaLnPHYZA7MSojPNeQG4FN4K855bJFmJxes57m596Y2gtl4maUBmU/wBo2vIAf6LaxYqkrmnQUz56DUGAypQdoCevtsqeUMo6tvy1T0JU2eJ3ICr6YpB8IiyqIwIDAQABo4IBGTCCARUwCQYDVR0TBAIwADALBgNVHQ8EBAMCBsAwMQYDVR0lBCowKAYIKwYBBQUHAwIGCCsGAQUFBwMIBggrBgEFBQcDBAYIKwYBBQUHAwgwHwYDVR0jBBgwFoAUVsDIEVRVNgZKfe0mUOiIvbejegkwRwYIKwYBBQUHAQEEOzA5MDcGCCsGAQUFBzACgStodHRwOi8vMTAuMTA4LjUuMjo4ODgwL2Rvd25sb2FkL0pTQ0FfQ0EuY2VyMD8GA1UdHwQ4MDYwNKAyoDCGLmh0dHA6Ly93d3cuanNjYS5jb20uY24vY3JsZG93bmxvYWQvSlNDQV9DQS5jcmwwHQYDVR0OBBYEFD2uaOmKhmtid9EHm6nP7rc5vTPVMA0GCSqGSIb3DQEBBQUAA4GBAIcEmmuOE0D2CaU/PZbGqUim3xr4otEmsY9nW++4cuGud/etEbHrKbON/kRVfDcFpVlR0KyzmfnW1uf7gAXkfEbwNsb+CM8pwoZuDadL9+hUZqV1SrNNmWMPD+6tNVdNMEpIb7nRJCKDFR9VdBsHEg2V+kjmxkrD0sjUw0rlazZRMYIBRjCCAUICAQEwgZswgY4xDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBmxfgs93ATEPMA0GA1UEBx4GU1dOrF4CMS8wLQYDVQQKHiZsX4LPdwF1NVtQVUZSoYvBTmaLpIvBTi1fw2cJllCNI077UWxT+DERMA8GA1UECx4IAEoAUwBDAEExFzAVBgNVBAMeDgBKAFMAQwBBAF8AQwBBAgggGAYTBBZzFTANBgkqhkiG9w0BAQUFADANBgkqhkiG9w0BAQEFAASBgEmdUsHL83dSvj8Bb46D5XycSD1Py6c09GE93qP/cRxAIHVrhS+GvW4erhhMJ6u0z/spgQJ1eBnbTNnInB8GBm76fgIuhO8OmeshaUYuxSXDQOilsvmJRiVyVIqaKNX2OIxAagWaoEBIbnTzIAqnPt1J5BA63JxHzaMob2ggTus9");
            return ((Dictionary<string, string>)signInfo);
        }
    }
}
