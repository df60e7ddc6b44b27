/*
 * Supplies the browser script and the server-side routines for one certificate-device type by
 * overriding members of the inherited CFCA implementation. EpClientJS emits JavaScript that adds
 * methods to EpCaObj.prototype. Each of those methods calls a page control looked up by id and
 * turns any exception into a ThrowEx message. The other methods do matching work in .NET through
 * late-bound COM calls: GetCertUnitName uses the inherited g_clsCFSign object, DataVerifyOnServer
 * creates a verifier on first use and keeps it in g_clsCFVerify, and CheckUserPin hosts its own
 * control on every call. Failures are logged and mapped to fallback return values instead of being
 * thrown.
 */
using System;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.DORSARIO
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>

    [System.Obsolete("作废，具体咨询CA组")]
    class DORSARIOImp : CFCA.CFCAImp
    {
        /// <summary>
        /// Control ProgIDs this type reports. GetProgID returns this same array instance on every
        /// call, so any change a caller makes to it persists.
        /// </summary>
        private string[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3", "DECRYPTAX.DeCryptAxCtrl.1" };
        public override int CAType()
        {
            return 38;
        }
    
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
    
        /// <summary>
        /// Builds the client script with one line per prototype method, and both branches define
        /// the same sixteen methods. When UseCustomLayOut is false, most getters and SignData also
        /// copy their result into a page element whose id is the [PID] token followed by a suffix
        /// such as SN or CN. The strings must keep that token exactly as written.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder rtn = new StringBuilder();
            if (UseCustomLayOut)
            {

                // InitClientCert performs no device check and simply reports success.
                rtn.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Reads made after SelectCert(1) use one certificate on the device, and reads made
                // after SelectCert(2) use the other. The script methods depend on this selection
                // order.
                rtn.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertSn(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // The script's sTemp2 is an index into the substring that starts at CN=, so sTemp1
                // is added to it to get an end index into the full DN.
                rtn.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1);var sCertDN=$$('DigitalSignOCX').GetCertDN();if(sCertDN.indexOf('@')>0){return $$('DigitalSignOCX').GetCertUnitName()}else{var sTemp1,sTemp2;sTemp1=sCertDN.indexOf('CN=');sTemp2=sCertDN.substring(sTemp1,sCertDN.length);sTemp2=sTemp2.indexOf(',');sCertCN=sCertDN.substring(sTemp1+3,sTemp2<0?sCertDN.length:sTemp1+sTemp2);if(sCertCN.length>6)if(!isNaN(sCertCN.substring(sCertCN.length-6,sCertCN.length)))sCertCN=sCertCN.substring(0,sCertCN.length-6);return sCertCN}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertConext();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertEncrypt();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('CFAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertKeyID();}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('CFAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // CertYouXiaoQi calls no SelectCert, so the certificate whose validity it reads is
                // whichever one the last getter selected.
                rtn.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('DigitalSignOCX').GetCertValidDate();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('DigitalSignOCX').SignData(OrgData, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // VerifyData yields true only when the control returns the string '1'.
                // DataVerifyOnServer below passes the same seven arguments to the same method
                // name.
                rtn.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 2) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                rtn.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                // Bfjg returns a fixed issuer string and never touches the device.
                rtn.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // CheckPin first calls CheckUserPin(27, ...) with the named provider string. Only
                // when that result is not 1 does it call CheckUserPin(26, ...) with an empty
                // provider, and it returns that second result. CheckUserPin on the server follows
                // the same order.
                rtn.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var rtn=  $$('iWebOA').CheckUserPin(27, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0'); if(rtn!=1){ var rtn= $$('iWebOA').CheckUserPin(26, pwd, ''); return rtn;}return rtn; }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                rtn.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // In this branch each value is written to its [PID] element before it is returned,
                // so the page field and the return value always match.
                rtn.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1);var sCertDN=$$('DigitalSignOCX').GetCertDN();if(sCertDN.indexOf('@')>0){var rtn = $$('DigitalSignOCX').GetCertUnitName();$$('[PID]CN').value=rtn; return rtn;}else{var sTemp1,sTemp2;sTemp1=sCertDN.indexOf('CN=');sTemp2=sCertDN.substring(sTemp1,sCertDN.length);sTemp2=sTemp2.indexOf(',');sCertCN=sCertDN.substring(sTemp1+3,sTemp2<0?sCertDN.length:sTemp1+sTemp2);if(sCertCN.length>6)if(!isNaN(sCertCN.substring(sCertCN.length-6,sCertCN.length)))sCertCN=sCertCN.substring(0,sCertCN.length-6);$$('[PID]CN').value=sCertCN; return sCertCN}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // ReadQianZhangInfo, VerifyData, Encrypt, Decrypt, Bfjg and CheckPin write no page
                // fields in either branch.
                rtn.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The original data is stored in [PID]OrgData before signing, so it is recorded
                // even if the signing call then throws.
                rtn.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 2) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                rtn.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                rtn.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                rtn.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var rtn=  $$('iWebOA').CheckUserPin(27, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0'); if(rtn!=1){ var rtn= $$('iWebOA').CheckUserPin(26, pwd, ''); return rtn;}return rtn; }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }

            return rtn;
        }

        /// <summary>
        /// Server counterpart of the script's ClientSignCertCN. It selects certificate 1 on
        /// g_clsCFSign, reads the DN and then either asks the control for the unit name or cuts the
        /// CN value out of the DN. Any exception, including one raised because g_clsCFSign is null,
        /// is logged and yields an empty string.
        /// </summary>
        public override string GetCertUnitName()
        {
            string rtn;
            try
            {
                g_clsCFSign.GetType().InvokeMember("SelectCert",
                BindingFlags.InvokeMethod, null,
                g_clsCFSign,
                new object[] { 1 });

                string sCertDN = g_clsCFSign.GetType().InvokeMember("GetCertDN",BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] {}).ToString();
                // The test is IndexOf > 0, so an '@' at the very first position does not count and
                // the CN path is taken instead.
                if (sCertDN.IndexOf("@") > 0)
                {
                    rtn = g_clsCFSign.GetType().InvokeMember("GetCertUnitName",BindingFlags.InvokeMethod, null, g_clsCFSign,new object[] {}).ToString();
                }
                else
                {
                    // Example: for the DN "CN=Alpha123456,O=X", sTemp1 is 0 and sTemp3 is 14,
                    // which gives sCertCN "Alpha123456". The numeric six-character tail is then
                    // stripped, leaving "Alpha". If "CN=" is absent, or no comma follows it, a
                    // Substring argument goes negative and the call throws into the catch.
                    int sTemp1 = sCertDN.IndexOf("CN=");
                    string sTemp2 = sCertDN.Substring(sTemp1, sCertDN.Length - sTemp1);
                    int sTemp3 = sTemp2.IndexOf(",");
                    string sCertCN = sTemp2.Substring(3, sTemp3 - 3);
                    if (sCertCN.Length > 6)
                    {
                        string deviceId = sCertCN.Substring(sCertCN.Length - 6, 6);
                        int id = 0;
                        // int.TryParse accepts a leading sign and surrounding spaces, so a tail
                        // such as "-12345" is also stripped. A tail that is not numeric leaves the
                        // CN whole.
                        if (int.TryParse(deviceId, out id))
                        {
                            sCertCN = sCertCN.Substring(0, sCertCN.Length - 6);
                        }
                    }
                    rtn = sCertCN;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "AHHFCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "AHHFCA错误堆栈为：" + ex.StackTrace);
                rtn = "";
            }
            return rtn;
        }

        /// <summary>
        /// Verifies a signature with a COM object created from a fixed CLSID on the first call and
        /// reused afterwards through g_clsCFVerify. The result is inverted compared with the
        /// script. "0" means the control returned "1", which the script treats as valid. "1" means
        /// any other result or an exception. For example, a control result of "0" yields "1" here.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (g_clsCFVerify == null)
                {
                    Type verifyType = Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                    g_clsCFVerify = Activator.CreateInstance(verifyType);
                }

                object outValue = g_clsCFVerify.GetType().InvokeMember("DataVerify",
                         BindingFlags.InvokeMethod, null,
                         g_clsCFVerify,
                         new object[] { OrgDate, Cer, Ds, 0,"", 0, 2 }).ToString();
                if (outValue != null && Convert.ToString(outValue) == "1")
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
                WriteLog(LogLevel.Error, "AHHFCA服务器验签异常：" + ex.Message + Environment.NewLine + "AHHFCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Returns an empty builder, so this type contributes no script through this path.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Creates a new DocEdit ActiveX control for each call and adds it to a fresh Form inside
        /// the ISupportInitialize BeginInit/EndInit sequence before calling it. Returns 1 if either
        /// PIN check returns 1, 0 if neither does, and 2 if any step throws, with the exception
        /// logged.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                Form f = new Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                f.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();

                // Same order as the script's CheckPin: the named provider string first, then an
                // empty provider. The second check runs only when the first does not return 1.
                if (axDocEdit.CheckUserPin(27, strPwd, "CIDC Cryptographic Service Provider For CFCA v1.0") == 1)
                {
                    return 1;
                }
                else if (axDocEdit.CheckUserPin(26, strPwd, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "AHHFCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "AHHFCA错误堆栈为：" + ex.StackTrace);

                return 2;
            }
        }

        /// <summary>
        /// Fixed certificate type code reported for this implementation.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
