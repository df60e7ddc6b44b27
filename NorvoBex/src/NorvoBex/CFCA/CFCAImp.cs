/*
 * Wraps a set of registered COM and ActiveX certificate controls behind the CommonCA overrides.
 * CAInit creates sign, verify and encrypt objects by CLSID, and borrows the decrypt control from a
 * hidden Form1. The other methods call members on those objects by late binding through
 * InvokeMember. Most failures are logged and turned into a fallback value such as "", "0", 0 or 2.
 * GetCertConext, SignData, DataVerify and DataVerifyOnServer re-create their object when it is
 * null; the other methods that use these objects need CAInit to have run first. The class also
 * emits the HTML object tags and JavaScript that browser clients use to reach the same controls by
 * element id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using System.Diagnostics;
using System.Management;
using System.Web;
using AxDECRYPTAXLib;

namespace NorvoBex.CFCA
{
    /// <summary>
    /// Identifies itself to callers by CAType 2, ZhengShuType "2" and GetCerType 1.
    /// </summary>
    class CFCAImp : NorvoBex.CommonCA
    {
        /// <summary>
        /// Returned unchanged by GetProgID as the set of controls this implementation depends on.
        /// </summary>
        string[] ProgIDS = { "XSPDFCOMSDKEP.ActiveXCtrl.1", "DECRYPTAX.DeCryptAxCtrl.1" };
        /// <summary>
        /// Set by CAInit and cleared by CAClose. GetCertConext and SignData re-create it when it is
        /// null, so those two also work before CAInit or after CAClose.
        /// </summary>
        protected object g_clsCFSign;//签名对象
        /// <summary>
        /// Created by CAInit, or on demand by DataVerify and DataVerifyOnServer when null.
        /// </summary>
        protected object g_clsCFVerify;//验签对象
        /// <summary>
        /// Only CAInit creates this object, so GetEncryptSK fails until CAInit has succeeded.
        /// </summary>
        protected object g_clsCFEncryptData;//加密对象
        /// <summary>
        /// Taken from Form1 in CAInit rather than created by CLSID. It is used by the key-device
        /// branch of GetEncryptSK and by GetDecryptSK.
        /// </summary>
        protected AxDECRYPTAXLib.AxDeCryptAx axDeCryptAx1;
        /// <summary>
        /// Kept as a field so the form hosting axDeCryptAx1 stays referenced while the control is
        /// in use. The form is never shown here.
        /// </summary>
        Form1 frm;
        /// <summary>
        /// 返回加密版本类型，用于区分各加密版本的操作上的差异
        /// </summary>
        public override int CAType()
        {
            return 2;
        }

        /// <summary>
        /// 返回该加密版本依赖的控件集
        /// </summary>
        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }
        /// <summary>
        /// 初始化CA驱动
        /// </summary>
        /// <param name="CAType">加密类型</param>
        /// <returns>状态码，1：成功，0：失败</returns>
        public override int CAInit(int CAType)
        {

            // All objects are created inside one try. If a CLSID is not registered, the remaining
            // steps are skipped, the error is logged and 0 is returned. Fields assigned before the
            // failure stay set.
            try
            {
                // GetTypeFromCLSID resolves the registered COM class and Activator.CreateInstance
                // instantiates it. There is no typed interop for these objects, so every later
                // call goes through reflection.
                Type _sign = Type.GetTypeFromCLSID(new Guid("5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA"));
                g_clsCFSign = Activator.CreateInstance(_sign);


                Type _verify = Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                g_clsCFVerify = Activator.CreateInstance(_verify);

                Type _encrypt = Type.GetTypeFromCLSID(new Guid("0316BA2A-ED6C-45A3-996C-407E44976EAE"));
                g_clsCFEncryptData = Activator.CreateInstance(_encrypt);
                // Form1's constructor runs InitializeComponent, which loads the control's OcxState
                // and completes BeginInit/EndInit. That makes axDeCryptAx1 usable without
                // displaying the form.
                frm = new Form1();
                axDeCryptAx1 = frm.axDeCryptAx1;

                return 1;
            }
            catch (Exception e1)
            {
                this.ShowLog("CFCA驱动初始化异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 关闭CA连接
        /// </summary>
        public override void CAClose()
        {
            // Only drops the references; nothing is disposed or released, and frm stays assigned.
            // After this, methods without on-demand creation throw inside their try and return
            // their fallback value.
            g_clsCFSign = null;
            g_clsCFVerify = null;
            g_clsCFEncryptData = null;
            axDeCryptAx1 = null;
        }
        /// <summary>
        /// 初始化证书
        /// </summary>
        /// <param name="CertType">证书类型，暂为预留，目前不区分证书类型，初始化为签名证书</param>
        /// <param name="szSignCert">签名证书存放路径</param>
        /// <param name="szEncCert">加密证书存放路径</param>
        /// <returns>状态码，1：成功，0：失败</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // CertType, szSignCert and szEncCert are not consulted. Success means
                // GetSelCertSign returned a non-empty string; any exception, including a null
                // result reaching ToString, gives 0.
                string _rtn = g_clsCFSign.GetType().InvokeMember("GetSelCertSign", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString();
                if (_rtn != "")
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception e1)
            {
                this.ShowLog("CFCA证书初始化异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // SelectCert(1) picks the signing certificate before reading. GetCertConext and
                // GetCertEncrypt make the same GetCertConext call and differ only in the
                // SelectCert argument, so the selection is state held by the sign object.
                g_clsCFSign.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { 1 });
                return g_clsCFSign.GetType().InvokeMember("GetCertSN", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString();
            }
            catch (Exception e1)
            {
                this.ShowLog("CFCA证书获取序列号异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书单位
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                // No SelectCert call precedes this read, so it uses whatever selection earlier
                // calls left on the sign object.
                return g_clsCFSign.GetType().InvokeMember("GetCertUnitName", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString();
            }
            catch (Exception e1)
            {
                this.ShowLog("CFCA证书获取单位名称异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                // Like GetCertUnitName, this reads without selecting a certificate first. An
                // exception yields an empty string.
                return g_clsCFSign.GetType().InvokeMember("GetCertValidDate", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString();
            }
            catch (Exception e1)
            {
                this.ShowLog("CFCA证书获取证书有效期异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取颁发者dn
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Called with no arguments, so every call asks the sign object for the same DN.
                return g_clsCFSign.GetType().InvokeMember("GetCertDN", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString();
            }
            catch (Exception e1)
            {
                this.ShowLog("CFCA证书获取证书颁发者异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名证书公钥，读取签名证书的 Base64 编码, CA接口（若相应电子印章系统没有集成PDF类控件，则需要读取该CA接口））
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                // Creates the sign object on demand so the public key can be read without CAInit.
                if (g_clsCFSign == null)
                {
                    Type _sign = Type.GetTypeFromCLSID(new Guid("5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA"));
                    g_clsCFSign = Activator.CreateInstance(_sign);
                }
                //1-签名证书 2-加密证书
                g_clsCFSign.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { 1 });
                // Returns the Base64 text for the certificate selected on the previous line. Any
                // failure, including a missing device, yields "".
                return g_clsCFSign.GetType().InvokeMember("GetCertConext", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString();
            }
            catch (Exception e1)
            {
                this.ShowLog("CFCA证书获取签名证书公钥异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 数据签名,对数据海量数据strData做签名摘要运算和签名，返回签名结果数据Base64字符串，整数nDigest决定采用SHA-1或者MD5摘要算法<br>
        /// </summary>  
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Same on-demand creation as GetCertConext, so signing also works without CAInit.
                if (g_clsCFSign == null)
                {
                    Type _sign = Type.GetTypeFromCLSID(new Guid("5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA"));
                    g_clsCFSign = Activator.CreateInstance(_sign);
                }
                // Always signs with the signing certificate, whatever an earlier call selected.
                g_clsCFSign.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { 1 });
                // strData and nDigest are passed through unchanged, with nDigest kept as a short
                // so the late-bound call receives that type. The browser-side SignData script
                // passes '0' for the same argument.
                return g_clsCFSign.GetType().InvokeMember("SignData", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { strData, nDigest }).ToString();
            }
            catch (Exception e1)
            {
                // The log message includes the original data, so the log holds whatever was being
                // signed.
                this.ShowLog("CFCA签名异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验签CA接口, strOrgData原文Base64字符串，strCer签名公钥证书Base64字符串，StrDs签名值Base64字符串，性采用SHA-1或者MD5摘要算法，目前接口不支持摘要算法类型
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Creates the verify object on demand, so verification does not depend on CAInit.
                if (g_clsCFVerify == null)
                {
                    Type _verify = Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                    g_clsCFVerify = Activator.CreateInstance(_verify);
                }
                // Returns the control's result string as-is. The exception path returns "0", which
                // DataVerifyOnServer treats as a failed check.
                return g_clsCFVerify.GetType().InvokeMember("DataVerify", BindingFlags.InvokeMethod, null, g_clsCFVerify, new object[] { strOrgData, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify }).ToString();
            }
            catch (Exception e1)
            {
                this.ShowLog("CFCA验签异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Inverts the verify result into a status code. A control result of "1" becomes "0";
        /// anything else, and any exception, becomes "1". For example, a valid signature gives "1"
        /// from DataVerify and "0" from here, while a mismatch giving "0" becomes "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (g_clsCFVerify == null)
                {
                    Type _verify = Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                    g_clsCFVerify = Activator.CreateInstance(_verify);
                }
                // Uses the fixed arguments 0, "", 0 and 1 for digest, address, port and the last
                // flag. These are the same values the VerifyData script in EpClientJS passes.
                object CFCARtn = g_clsCFVerify.GetType().InvokeMember("DataVerify", BindingFlags.InvokeMethod, null, g_clsCFVerify, new object[] { OrgDate, Cer, Ds, (short)0, "", (short)0, (short)1 }).ToString();
                if (CFCARtn != null && Convert.ToString(CFCARtn) == "1")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception e1)
            {
                // Written through WriteLog at Error level, unlike the ShowLog calls elsewhere.
                this.WriteLog(LogLevel.Error, "CFCA服务器验签异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// 加密证书公钥，读取加密证书的 Base64 编码, CA接口（若相应电子印章系统没有集成PDF类控件，则需要读取该CA接口签名证书公钥：读取签名证书的）
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                // SelectCert(2) selects the encryption certificate, then the same GetCertConext
                // member returns its Base64 text. There is no on-demand creation here, so CAInit
                // must have run.
                g_clsCFSign.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { 2 });
                return g_clsCFSign.GetType().InvokeMember("GetCertConext", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString();
            }
            catch (Exception e1)
            {
                this.ShowLog("CFCA证书获取加密证书公钥异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The source is chosen by File.Exists(strCertPath). An existing file is encrypted through
        /// GetEnCryptSKEx with that path. A null, empty or missing path takes the key-device
        /// branch, whose result is also passed to axDeCryptAx1 and saved by WriteCert. The
        /// encrypted string is returned.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string rtnData = "";
            if (File.Exists(strCertPath))
            {
                this.ShowLog("\tCFCA使用软证书加密");
                try
                {
                    // An exception here is logged and "" is returned instead of partial output.
                    rtnData = g_clsCFEncryptData.GetType().InvokeMember("GetEnCryptSKEx", BindingFlags.InvokeMethod, null, g_clsCFEncryptData, new object[] { strData, strCertPath }).ToString();
                }
                catch (Exception e1)
                {
                    this.ShowLog("CFCA证书公钥加密异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                    return "";
                }
            }
            else//读CA锁里面的加密证书
            {
                this.ShowLog("\tCFCA使用CA锁加密");
                rtnData = g_clsCFEncryptData.GetType().InvokeMember("GetEnCryptSK", BindingFlags.InvokeMethod, null, g_clsCFEncryptData, new object[] { strData }).ToString();
                try
                {
                    // Extracts certificate content from the device-encrypted result and saves it
                    // through WriteCert. If either step throws, the already computed rtnData is
                    // discarded and "" is returned.
                    string CertContent = axDeCryptAx1.GetCertFromTwiceEncryptedSK(rtnData);
                    this.WriteCert(CertContent);
                }
                catch (Exception e1)
                {
                    this.ShowLog("CFCA读Key加密异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                    return "";
                }
            }
            return rtnData;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decryption goes through the form-hosted control. If CAInit has not run,
                // axDeCryptAx1 is null and the catch returns "".
                return axDeCryptAx1.GetDeCryptSK(strData);
            }
            catch (Exception e1)
            {
                this.ShowLog("CFCA数据解密异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取证书的使用者秘钥标识符
        /// </summary>
        public override string GetCertSKID()
        {
            try
            {
                // The key identifier is read from the encryption certificate (SelectCert 2),
                // matching the CertSubjectKeyID script in EpClientJS.
                g_clsCFSign.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { 2 });
                return g_clsCFSign.GetType().InvokeMember("GetCertKeyID", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString();
            }
            catch (Exception e1)
            {
                this.ShowLog("CFCA证书获取加密证书使用者秘钥标识符异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 使用客户端脚本读取硬件信息,存放在$$('[PID]PublicKey') $$('[PID]CN') $$('[PID]SN') $$('[PID]DeviceNum')等字段
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // Builds JavaScript source, one EpCaObj prototype method per line. The methods reach
            // controls through $$ by element id, mostly the ids EpClientObj declares. The [PID]
            // token is emitted unchanged inside the field ids.
            StringBuilder sb = new StringBuilder();
            // InitClientCert returns true unconditionally; its catch branch only reports a setup
            // problem.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each certificate getter follows one pattern: select the certificate, read the value,
            // copy it into the matching [PID] field, and return it. Any exception goes to ThrowEx
            // with a user-facing message.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertUnitName();$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Reads the device number through the CFAx control with ReadSerial(4), the same call
            // GetDeviceNum makes on the server side.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Stores the original data in the [PID]OrgData field before signing, so both the
            // original and the signature end up in form fields.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns true only when DataVerify returns '1', using the same fixed arguments as
            // DataVerifyOnServer.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Returns a constant issuer string instead of reading it from the device.
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Mirrors CheckUserPin: tries provider type 1, and only when that returns 2 retries
            // with provider type 19, returning the second result.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var res = $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');if(res==2) res = $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');return res;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return sb;
        }

        /// <summary>
        /// 返回证书驱动对象HTML
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Zero-size object tags whose ids are the names the EpClientJS scripts look up. The
            // first three CLSIDs are the same ones CAInit instantiates for signing, verifying and
            // encrypting.
            sb.AppendLine("<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>");
            sb.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Saves CertContent as UTF-8 in CertContent.txt. The file goes in a NorvoBex folder under
        /// the application startup path, or in the web application root when that folder cannot be
        /// made.
        /// </summary>
        public void WriteCert(string CertContent)
        {
            string dir = "";
            try
            {
                dir = Application.StartupPath + "\\NorvoBex";
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
            catch (Exception)
            {
                // This fallback reads HttpContext.Current, which is null outside an ASP.NET
                // request; an exception here reaches the caller.
                dir = System.Web.HttpContext.Current.Server.MapPath("~");
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
            string st = dir + "\\CertContent.txt";
            try
            {
                // Deleting first means the Append open below effectively starts a new file. If the
                // delete fails, the failure is only logged and the new text is appended after the
                // old content.
                if (File.Exists(st))
                {
                    File.Delete(st);
                }
            }
            catch (Exception)
            {
                this.ShowLog("删除CertContent.txt失败,生成投标文件失败");
            }

            FileStream fs = File.Open(st, FileMode.Append, FileAccess.Write);
            // Written as raw UTF-8 bytes with no byte-order mark.
            byte[] info = System.Text.Encoding.UTF8.GetBytes(CertContent);
            fs.Write(info, 0, info.Length);
            fs.Close();

        }

        /// <summary>
        /// 用于校验软盾的密码，返回2表式密码错误
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {


                //CFCA软硬盾使用的activeX不一样
                AxIWEBOALib.AxDocEdit alibOcx = new AxIWEBOALib.AxDocEdit();
                // The control is added to a form between BeginInit and EndInit before any method
                // is called, the same hosting steps the designer uses for Form1. The form is never
                // shown.
                Form frm = new Form();
                ((System.ComponentModel.ISupportInitialize)(alibOcx)).BeginInit();
                frm.Controls.Add(alibOcx);
                ((System.ComponentModel.ISupportInitialize)(alibOcx)).EndInit();

                // Provider type 1 is tried first. A result of 2 triggers a retry with the same PIN
                // against provider type 19, and that second result is returned as-is. For example,
                // 2 then 0 returns 0, while 2 then 2 returns 2.
                int ret = alibOcx.CheckUserPin(1, strPwd, "CIDC Cryptographic Service Provider For CFCA v1.0");
                if (ret == 2)
                {
                    ret = alibOcx.CheckUserPin(19, strPwd, "USBKey SKF CSP For XS Provider");
                }
                return ret;
            }
            catch (Exception e1)
            {
                this.ShowLog("CFCA校验PIN码异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                // An exception also returns 2, so callers see it the same way as a wrong PIN.
                return 2;
            }
        }

        /// <summary>
        /// 获取设备号
        /// </summary>
        public override string GetDeviceNum()
        {
            // Hosts the device-reading control on a temporary form as CheckUserPin does, and reads
            // the device number with ReadSerial(4). A null result becomes "". Unlike most methods
            // here, an exception is logged and rethrown instead of mapped to a fallback.
            AxOCXTOCHENLib.AxOcxToChen OcxToChen1 = null;
            Form frm = null;
            try
            {
                OcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(OcxToChen1)).BeginInit();
                frm = new System.Windows.Forms.Form();
                frm.Controls.Add(OcxToChen1);
                ((System.ComponentModel.ISupportInitialize)(OcxToChen1)).EndInit();

                string rt = OcxToChen1.ReadSerial(4);
                OcxToChen1.Dispose();
                if (rt == null)
                {
                    rt = "";
                }
                return rt;
            }
            catch (Exception e1)
            {
                this.ShowLog("CFCA获取介质号异常：" + e1.Message + Environment.NewLine + "CFCA错误堆栈为：" + e1.StackTrace);
                throw e1;
            }
            finally
            {
                // The finally block closes the form whether or not the read succeeded.
                if (frm != null)
                {
                    frm.Close();
                }
                if (OcxToChen1 != null)
                {
                    OcxToChen1.Dispose();
                }
            }
        }

        /// <summary>
        /// 通过传入序列号 来获取对应介质
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            // Registers lic with the control first, then reads the device number with
            // ReadSerial(4) as GetDeviceNum does. Exceptions from the read are rethrown without
            // logging.
            AxOCXTOCHENLib.AxOcxToChen OcxToChen1 = null;
            try
            {
                OcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(OcxToChen1)).BeginInit();
                Form frm = new System.Windows.Forms.Form();
                frm.Controls.Add(OcxToChen1);
                ((System.ComponentModel.ISupportInitialize)(OcxToChen1)).EndInit();
                try
                {
                    // A failure to register the license is swallowed, so the serial read is still
                    // attempted.
                    OcxToChen1.XSAddAboutLicense(lic);
                }
                catch (Exception) { }
                string rt = OcxToChen1.ReadSerial(4);
                OcxToChen1.Dispose();
                if (rt == null)
                {
                    rt = "";
                }
                return rt;
            }
            catch (Exception e1)
            {
                throw e1;
            }
            finally
            {
            }
        }


        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 通用组件设置测试环境的加签的原文、公钥、签名值
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a fixed set for test checks: original data, signing certificate and
            // signature value as Base64 strings. The keys are the Chinese labels callers look up,
            // and the three values are meant to be used together, for example as DataVerify's
            // first three arguments.
            return new Dictionary<string, string>()
            {
                {"数据原文","MQ=="},
                {"数据公钥","MIIDvTCCAyagAwIBAgIQXFl8q0LBAObdjvVTKNVfajANBgkqhkiG9w0BAQUFADAqMQswCQYDVQQGEwJDTjEbMBkGA1UEChMSQ0ZDQSBPcGVyYXRpb24gQ0EyMB4XDTE3MDUxNzA3MzAwMloXDTE4MDUxNzA3MzAwMlowgbAxCzAJBgNVBAYTAkNOMRswGQYDVQQKExJDRkNBIE9wZXJhdGlvbiBDQTIxEjAQBgNVBAsTCXNoYXJlIHN1bjEbMBkGA1UECxMSQnVzaW5lc3MgQ3VzdG9tZXJzMVMwUQYDVQQDHkoAMAA0ADEAQAAwADQAMQAxADMAMgAzADEAOQA5ADQAMAAzADAAOAA1ADgAMwA4AEBowG1Li6SLwQBAADAAMAAwADAAMAAwADAAMjCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAs1c+R1+wSi56DhoOG8Tc6KH2GY1N8Dr2Pf9hO3s+fEbyTLcL4LO4yh6mXuvQ//EMLJ8LUnA3t+K7+y2aUCZB+3J++qkEGqfSX4EoPLzxBdhmR16clGbVpn78LHUA6wl72TUni7MYZPfVVkBNeYgu3FORF90rs9YUiOWQ5BcukD0CAwEAAaOCAVswggFXMB8GA1UdIwQYMBaAFPCN7bNBu/vvCB5VAsMxN+88FE7NMB0GA1UdDgQWBBQLd7l+2iplGoDcKx1MnkdWYprNUjALBgNVHQ8EBAMCB4AwDAYDVR0TBAUwAwEBADCB+QYDVR0fBIHxMIHuMFSgUqBQpE4wTDELMAkGA1UEBhMCQ04xGzAZBgNVBAoTEkNGQ0EgT3BlcmF0aW9uIENBMjEMMAoGA1UECxMDQ1JMMRIwEAYDVQQDEwljcmwxMDNfODcwgZWggZKggY+GgYxsZGFwOi8vY2VydDg2My5jZmNhLmNvbS5jbjozODkvQ049Y3JsMTAzXzg3LE9VPUNSTCxPPUNGQ0EgT3BlcmF0aW9uIENBMixDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDANBgkqhkiG9w0BAQUFAAOBgQBYaDFrb+lZwX5O0G/fHuCTSG/urrU5hP1xKa0cuhljSbyLkISCwQUGkevGdfXH/5uxlmfK5NymE0oJCskLXRP9KgrZBWKUzV0jgzDmoHsvr5vAlZuQKIvhEUw0RA/JssjkCbE1dH89JTz2CeyNitZaTk+ZIVpghd2m34fKhdgy2A=="},
                {"数据签名值","qW3yigXWcGqB5YtJ73RDdeIOullYz8ccRGs/M8rbfR0yakjcS8hoJZJm5zrrtu82De4uSnv58GqCTCDed/Z2DGDtwH/obrSK2Ebbebynf60LEnKqrNnee3giv34ucZQebHNExCG+HTaZEElOSQd2g8KJtWgLmEDQdBoKBSiXbdg="}
            };
        }
    }

}
