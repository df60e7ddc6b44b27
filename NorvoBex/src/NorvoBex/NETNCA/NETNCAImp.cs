/*
 * Verifies signatures on the server and builds the browser markup and script that drive a
 * client-side crypto control for one certificate authority type. DataVerifyOnServer calls a COM
 * component late-bound through reflection. It checks a Base64 signature against the UTF-8 bytes of
 * the original text, then checks the certificate with IsSignedBy. EpClientObj emits the object
 * elements, EpClientJS4JS adds a script include, and EpClientJS adds EpCaObj prototype methods
 * that find those elements by id through $$. The script therefore only works on a page that also
 * carries the EpClientObj markup. Each client method writes its result into a hidden field whose
 * id starts with the literal [PID] token, and also returns it.
 */
using System;
using System.Text;
using System.Web;
using System.Reflection;
using System.Diagnostics;
using NETCAImp = CertificateBridge46.NetcaCertificateProvider;
using static NorvoBex.CABase;
using Alvorio.WebSite.ACL;

namespace NorvoBex.NETNCA
{
    /// <summary>
    /// Overrides the base provider's members; the type code and certificate kind it reports come
    /// from CA.CA_NETNCA and CAConstant.ZHENGSHUTYPE_DOUBLE.
    /// </summary>
    class NETNCAImp : NETCAImp
    {
        /// <summary>
        /// COM utility object created by the first DataVerifyOnServer call and reused by later
        /// calls on the same instance; it stays null until then.
        /// </summary>
        private object NETUtilObj1;

        #region 继承自父类接口的方法

        public override int CAType()
        {
            return (int)CA.CA_NETNCA;
        }
        /// <summary>
        /// Returns "0" only when the signature verifies and IsSignedBy accepts Ds for Cer.
        /// Otherwise it returns "1", and any exception is logged and also gives "1", so callers
        /// cannot tell a bad signature from a failed call.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (NETUtilObj1 == null)
                {
                    Type objClassType1 = Type.GetTypeFromCLSID(new Guid("FD4D8357-45B2-4321-B4B9-E722E98549ED"));  //创建COM组件实例
                    NETUtilObj1 = Activator.CreateInstance(objClassType1);
                }

                // The check runs on UTF-8 bytes because the client SignData encodes the text that
                // way before signing; bytes in another charset would differ for non-ASCII text and
                // never match.
                object UtfOrgData = NETUtilObj1.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, NETUtilObj1, new object[] { OrgDate, (int)Enums.Charset.csUTF8 });
                // decode base64-encoded signvalue
                object signValue = NETUtilObj1.GetType().InvokeMember("Base64Decode", BindingFlags.InvokeMethod, null, NETUtilObj1, new object[] { Ds, 0 });

                //创建签名对象
                object signdataobject = NETUtilObj1.GetType().InvokeMember("CreateSignedDataObject", BindingFlags.InvokeMethod, null, NETUtilObj1, new object[] { });
                // Certificate validity checking is turned off, so an expired signer certificate
                // does not by itself fail this step.
                signdataobject.GetType().InvokeMember("SetVerifyValidity", BindingFlags.InvokeMethod, null, signdataobject, new object[] { false });
                // Late-bound calls return boxed objects, and a boxed true prints as "True"; the
                // string comparisons here and below rely on that.
                string IsDetach = signdataobject.GetType().InvokeMember("IsDetachedSign", BindingFlags.InvokeMethod, null, signdataobject, new object[] { signValue }).ToString();
                object retvalue = false;
                // A detached signature has no content, so the original bytes are passed in. An
                // attached one yields its embedded content from Verify, which must equal the
                // original byte for byte. Example: an attached signature over "abc" checked
                // against OrgDate "abd" verifies cryptographically, but ByteArrayCompare gives
                // false, so the result is "1".
                if (IsDetach == "True")
                {
                    retvalue = signdataobject.GetType().InvokeMember("DetachedVerify", BindingFlags.InvokeMethod, null, signdataobject, new object[] { UtfOrgData, signValue, false });

                }
                else
                {

                    object temp = signdataobject.GetType().InvokeMember("Verify", BindingFlags.InvokeMethod, null, signdataobject, new object[] { signValue, false });
                    retvalue = NETUtilObj1.GetType().InvokeMember("ByteArrayCompare", BindingFlags.InvokeMethod, null, NETUtilObj1, new object[] { UtfOrgData, temp });

                }
                // The && short-circuits, so IsSignedBy runs only after the signature itself checks
                // out. It receives the Base64 text Ds, not the decoded bytes.
                if (retvalue.ToString().Equals("True") && IsSignedBy(Ds, Cer))
                {
                    retvalue = "0";
                }
                else
                {
                    retvalue = "1";
                }
                return retvalue.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "NETNCA服务器验签异常：" + ex.Message + Environment.NewLine + "NETNCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Every prototype method reads the signature certificate with GetUserCert(2, sigfilter) or
        /// the encryption certificate with GetUserCert(1, encfilter) from the cryptoUtilObj
        /// element, and reports failures through ThrowEx.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // ischeckpin sets the global checkpin flag that Decrypt tests. A MonitorDevice
            // exception clears the flag, except for one specific error number, which leaves the
            // previous value.
            sb.AppendLine("function ischeckpin() {try {$$('cryptoUtilObj').MonitorDevice();checkpin = true; }catch (ex) { if (ex.number != -2147044358) checkpin = false;}}");
            // Both filters accept only a currently valid certificate of the given type whose
            // issuer CN contains NETCA.
            sb.AppendLine("var signCert = null; var enCert = null; var checkpin = true; var sigfilter = \"InValidity='True'&&CertType='Signature'&&(IssuerCN~'NETCA')\"; var encfilter = \"InValidity='True'&&CertType='Encrypt'&&(IssuerCN~'NETCA')\";var requestIdIndex = 0;");
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ ischeckpin();signCert = null;enCert = null;return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function (){ try { var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var rtn = signCert.SerialNumber;$$('[PID]SN').value=rtn; return rtn; } catch (ex) { ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!'); } }");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try {var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter);var rtn = signCert.SubjectCN; $$('[PID]CN').value=rtn;return rtn; } catch (ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!'); }}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try { var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var rtn = signCert.Encode(3);$$('[PID]PublicKey').value=rtn;  return rtn; } catch (ex) { ThrowEx('读取证书编码出现异常，请检查锁是否插好!'); } }");
            sb.AppendLine("EpCaObj.prototype.EncCert = function (){try {var enCert = $$('cryptoUtilObj').GetUserCert(1, encfilter);var rtn = enCert.Encode(3); $$('[PID]EPublicKey').value=rtn; return rtn; } catch (ex) {ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');} }");
            // Reads the first device found. A trailing "::NETCA" (7 characters) is cut off when it
            // appears after position 0. Example: "AB12::NETCA" becomes "AB12".
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try { var rtn =''; var deviceSet = $$('cryptoUtilObj').CreateDeviceSetObject(); deviceSet.GetAllDevice(-1, 0);if (deviceSet.Count > 0) { var deviceObj = deviceSet.Item(1);rtn = deviceObj.SerialNumber;} if(rtn.indexOf('::NETCA')>0){rtn = rtn.substr(0,rtn.length-7);} $$('[PID]DeviceNum').value=rtn;return rtn; }catch (ex) { ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!'); } }");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try {var cert = $$('cryptoUtilObj').GetUserCert(1, encfilter);var oidValue = cert.GetExtension('2.5.29.14');var rtn = $$('cryptoUtilObj').BinaryToHex(oidValue, false).substr(4); $$('[PID]CK').value=rtn;return rtn; } catch (ex) {ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!'); } }");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('MX').GetSealsInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // The first eight characters of the returned string are split as 4+2+2. Example:
            // "yyyyMMdd…" becomes "yyyy - MM - dd".
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try {var oCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter);var endTime = oCert.GetStringInfo(31); var certInfo = endTime.substring(0, 4); certInfo += ' - '; certInfo += endTime.substring(4, 6);certInfo += ' - '; certInfo += endTime.substring(6, 8); var rtn = certInfo; $$('[PID]YXQ').value=rtn; return rtn } catch (ex) {ThrowEx('读取有效期信息出现异常，请检查锁是否插好!'); } }");
            // Produces an attached signature (Detached = 0), which is what the non-detached branch
            // of DataVerifyOnServer checks. The algorithm depends on the key: PublicKeyAlgorithm 1
            // selects 4, and any other value selects 25.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try { ischeckpin();$$('[PID]OrgData').value=OrgData;var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var signDataObj = $$('cryptoUtilObj').CreateSignedDataObject(); var publicAlgo = signCert.PublicKeyAlgorithm; var signAlgo = 0; if (publicAlgo == 1) { signAlgo = 4; }else{ signAlgo = 25; }var utf8Content = $$('cryptoUtilObj').Encode(OrgData, 65001);var rv = signDataObj.SetSignCertificate(signCert,'', true);signDataObj.Detached = 0;rv =signDataObj.SetSignAlgorithm(1, signAlgo);var signContent = signDataObj.Sign(utf8Content, 1);var rtn = $$('cryptoUtilObj').Base64Encode(signContent, 0);$$('[PID]DS').value=rtn; return rtn;}catch (ex) {ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Follows the same detached/attached logic as DataVerifyOnServer but skips the
            // IsSignedBy step, and returns the raw boolean instead of "0"/"1".
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try {var oData = $$('cryptoUtilObj').Encode(OrgData, 65001);var signValue= $$('cryptoUtilObj').Base64Decode(SinInfo, 0);var signDataObj=$$('cryptoUtilObj').CreateSignedDataObject();var rv =signDataObj.SetVerifyValidity(false);var isDetach =signDataObj.IsDetachedSign(signValue);var ret=false; if(isDetach==true){ret= signDataObj.DetachedVerify(oData,signValue,false);}else{var clear = signDataObj.Verify(signValue,false);ret=$$('cryptoUtilObj').ByteArrayCompare(oData,clear);}return ret}catch (ex) { ThrowEx('数据验签出现异常!'); } }");
            // The Base64 mode 1 used here is the same mode Decrypt passes to Base64Decode, so the
            // two pair up.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try {var enCert = $$('cryptoUtilObj').GetUserCert(1, encfilter);var oData = $$('cryptoUtilObj').Encode(OrgData, 65001);var oEncryStr = $$('cryptoUtilObj').EnvelopedDataEncrypt(enCert, oData);var result = $$('cryptoUtilObj').Base64Encode(oEncryStr, 1); return result; } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); } }");
            // Returns '' without touching the device when checkpin is false. Otherwise it picks
            // the encryption certificate through Select and decodes the plaintext as UTF-8.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ischeckpin();if(!checkpin)return '';var oData = $$('cryptoUtilObj').Base64Decode(JiaMiData, 1); var cert = $$('cryptoUtilObj').CreateCertificateObject(); var par1 = '{\"UIFlag\":\"default\", \"Type\":\"encrypt\" , \"Method\":\"device\", \"Value\":\"any\"}'; var certfilter =\"CertType='Encrypt'&&(IssuerCN~'NETCA')\"; cert.Select(par1, certfilter); var rv = $$('cryptoUtilObj').EnvelopedDataSetDecryptCert(cert); var oContent = $$('cryptoUtilObj').EnvelopedDataDecrypt(oData); var strContent = $$('cryptoUtilObj').Decode(oContent, 65001); return strContent; } catch (ex) { ThrowEx('解密过程出现异常，可能的原因：' + ex.description); } }");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var rtn = signCert.issuer; return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // Returns 0 when no device is present; otherwise it returns the first device's
            // VerifyPwd result.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ ischeckpin();var rtn=0;var deviceSet=$$('cryptoUtilObj').CreateDeviceSetObject();deviceSet.GetAllDevice(-1,0);if(deviceSet.Count==0){return rtn;}var deviceObj=deviceSet.Item(1);rtn=deviceObj.VerifyPwd(pwd);return rtn;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbJS = new StringBuilder();
            // TrimEnd followed by "/" always leaves exactly one trailing slash. Example: "/" gives
            // "/", and "/app" or "/app/" gives "/app/". This reads the current request, so it must
            // run during one.
            string ApplicationPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sbJS.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/NetcaPDFReader.js\"></script>");
            return sbJS;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();

            // The ids are what EpClientJS looks up through $$: cryptoUtilObj for all crypto calls
            // and MX for QianZhangInfo. The zero size keeps the controls invisible.
            sb.AppendLine("<object classid='CLSID:FD4D8357-45B2-4321-B4B9-E722E98549ED' height='0' width='0' id='cryptoUtilObj'></object>");
            sb.AppendLine("<object classid='clsid:16650C25-F55E-40E7-9786-CFF7727509D8' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            sb.AppendLine("<object classid='clsid:E9005900-E4C6-4BEC-B229-EAA03347E43C' width='0' height='0' id='MX'></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return CAConstant.ZHENGSHUTYPE_DOUBLE;
        }
        #endregion
    }
}
