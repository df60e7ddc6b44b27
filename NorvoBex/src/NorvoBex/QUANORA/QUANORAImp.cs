/*
 * Adapts a hardware-key signing driver to CommonCA by routing each operation to one of two back
 * ends: COM objects created from fixed CLSIDs and called by name through reflection, and a
 * CryptoKitLib agent that holds the selected certificates. CAInit must run before the signing and
 * verification paths because they use the COM objects it creates. CertInit selects the sign and
 * encryption certificates on the agent, and the certificate-info, encryption and decryption
 * methods then read from that agent. SignData and DataVerify probe for a hardware key on every
 * call and take the GX path only when a key ID is found, otherwise the CFCA path. EpClientJS and
 * EpClientObj emit browser script and object tags that make the same two-way choice on the client
 * side, and failures in the CA operations are logged and mapped to "", "0" or 0.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Reflection;


namespace NorvoBex.QUANORA
{
    /// <summary>
    /// Implements the CommonCA overrides the base type calls; CFCACertInit, CFCASignData and
    /// CFCADataVerify are also public and bypass the hardware-key probe when called directly.
    /// </summary>
    internal class QUANORAImp : CommonCA
    {
        /// <summary>
        /// Late-bound COM objects, filled by CAInit and invoked only by member name through
        /// InvokeMember, so a wrong method name or argument type surfaces as an exception at call
        /// time rather than at compile time.
        /// </summary>
        private object GXCAControl;
        private object JSsign;
        private object JSverify;
        private object JsEnDecrypt;
        private object g_clsCFVerify;
        private object g_clsCFSign;
        private object g_clsCFEncryptData;
        private object CFCANew;
        private object CFCAEnNew;
        /// <summary>
        /// Set by deviceNum to the serial control of a newly created Form2, and still points at
        /// that control after the method returns.
        /// </summary>
        protected AxGetHTSerierLib.AxGetHTSerier Serier;
        /// <summary>
        /// Holds the result of deviceNum as stored by DataVerify: -1 before any verification, then
        /// 1 when a key ID was found, 2 when it was empty, or 0 when reading it threw.
        /// </summary>
        private int devicenum = -1;
        /// <summary>
        /// Created with the instance and shared by certificate selection, certificate-info reads,
        /// key-based encryption and decryption; the file branch of GetEncryptSK uses its own agent
        /// instead.
        /// </summary>
        private CryptoKitLib.ICryptoAgent cryptAgent = new CryptoKitLib.CryptoAgentClass();
        private string[] ProgIDS = new string[] { "XSPDFCOMSDKEP.ActiveXCtrl.1", "CaLib.CACrypt.1" };

        public override int CAType()
        {
            return 270;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Creates the COM objects one after another in a fixed order. If a CLSID is not registered
        /// or creation fails, the exception is logged and 0 returned; objects created before the
        /// failing one stay assigned and later ones stay null.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type comType = Type.GetTypeFromCLSID(new Guid("CDA91627-B66A-4F69-A3B6-94612F6D9A96"));
                GXCAControl = Activator.CreateInstance(comType);
                comType = Type.GetTypeFromCLSID(new Guid("438165E9-3044-4F18-887C-A39135933215"));
                JSsign = Activator.CreateInstance(comType);
                comType = Type.GetTypeFromCLSID(new Guid("89649286-8C66-49FF-8BFC-2EC61E0476AB"));
                JSverify = Activator.CreateInstance(comType);
                comType = Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                g_clsCFVerify = Activator.CreateInstance(comType);
                comType = Type.GetTypeFromCLSID(new Guid("5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA"));
                g_clsCFSign = Activator.CreateInstance(comType);
                comType = Type.GetTypeFromCLSID(new Guid("0316BA2A-ED6C-45A3-996C-407E44976EAE"));
                g_clsCFEncryptData = Activator.CreateInstance(comType);
                comType = Type.GetTypeFromCLSID(new Guid("8C932452-BE12-4A3E-B809-2388E5CEF9C0"));
                CFCANew = Activator.CreateInstance(comType);
                comType = Type.GetTypeFromCLSID(new Guid("C8B0B436-C163-4EC7-BD79-8908EF49A41D"));
                CFCAEnNew = Activator.CreateInstance(comType);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA驱动初始化异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Drops only the references to the late-bound COM objects; cryptAgent and Serier are left
        /// as they are. A later call that reaches a cleared object calls GetType on null, which
        /// that method's catch turns into its failure value ("" or "0") until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            GXCAControl = null;
            JSsign = null;
            JSverify = null;
            JsEnDecrypt = null;
            g_clsCFVerify = null;
            g_clsCFSign = null;
            g_clsCFEncryptData = null;
            CFCANew = null;
            CFCAEnNew = null;
        }
        /// <summary>
        /// Certificate setup always goes through CFCACertInit and the agent's selection calls;
        /// GXCertInit runs only later, from SignData and DataVerify, when a hardware key ID is
        /// found.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return CFCACertInit();
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA证书初始化异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Asks GXCAControl to enumerate certificates and then reads its CertsCN property, in the
        /// same order as the browser-side gxInit script. Returns 1 for a non-empty value and 0 for
        /// an empty one; a null property value makes ToString throw, which the catch also turns
        /// into 0.
        /// </summary>
        private int GXCertInit()
        {
            try
            {
                GXCAControl.GetType().InvokeMember("gxEnumAllCerts",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, GXCAControl, null);

                var cn_t = GXCAControl.GetType().InvokeMember("CertsCN",
                    System.Reflection.BindingFlags.GetProperty,
                    null, GXCAControl, null).ToString();

                if (!string.IsNullOrEmpty(cn_t))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA证书初始化异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Passes the current window handle as a 64-bit value to both selection calls, choosing the
        /// sign certificate first and then the encryption certificate.
        /// </summary>
        public int CFCACertInit()
        {
            try
            {
                IntPtr handle = User32API.GetCurrentWindowHandle();
                string selected = cryptAgent.SelectSignCert("", "", "", handle.ToInt64()).ToString();
                cryptAgent.SelectEncryptCert("", "", "", handle.ToInt64());
                // Only the sign-certificate result decides the return, compared as text after
                // ToUpper, so "True" or "true" give 1 and anything else gives 0; the encryption
                // selection's result is not checked.
                if (selected.ToUpper() == "TRUE")
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA证书初始化异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Returns 1 when the key ID is non-empty, 2 when it is empty or null, and 0 when reading
        /// it throws. SignData and DataVerify treat only 1 as the GX path, so both 0 and 2 lead to
        /// the CFCA path.
        /// </summary>
        private int deviceNum()
        {
            // Form2 is built outside the try, so an exception from its constructor is not turned
            // into 0 here and reaches the caller's catch instead.
            Form2 form2 = new Form2();
            try
            {
                Serier = form2.axGetHTSerier1;
                if (!string.IsNullOrEmpty(Serier.GetKeyID()))
                {
                    return 1;
                }
                return 2;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "QUANORA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
            finally
            {
                // Clears only the local variable; the form is not closed or disposed here.
                form2 = null;
            }
        }
        /// <summary>
        /// Reads from the sign certificate selected on cryptAgent by CFCACertInit; any exception is
        /// logged and gives "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return cryptAgent.GetSignCertInfo("SerialNumber");
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA证书获取序列号异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// A subject CN containing '@' is split on it and the third piece taken: "a@b@c@d" splits
        /// into a, b, c, d and gives "c". With a single '@' there are only two pieces, index 2
        /// throws, and the catch logs it and returns "". A CN without '@' is returned whole.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string unitName = "";
                string subjectCN = cryptAgent.GetSignCertInfo("SubjectCN");
                if (subjectCN.Contains("@"))
                {
                    unitName = subjectCN.Split(new char[] { '@' })[2];
                }
                else
                {
                    unitName = subjectCN;
                }
                return unitName;
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the agent's CertTimeOut text unchanged, without parsing it as a date.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return cryptAgent.GetSignCertInfo("CertTimeOut");
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Reads IssuerDN from the sign certificate selected by CFCACertInit and returns it as the
        /// agent's text.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return cryptAgent.GetSignCertInfo("IssuerDN");
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// CertContent of the sign certificate; GetCertEncrypt reads the same field from the
        /// encryption certificate.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return cryptAgent.GetSignCertInfo("CertContent");
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Runs the hardware-key probe on each call. With a key ID (1) it enumerates certificates
        /// through GXCertInit and signs with CXSignData, which takes no digest argument; with 2, or
        /// 0 after a failed probe, CFCASignData signs using nDigest. Unlike DataVerify, the probe
        /// result is not stored in devicenum.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (deviceNum() == 1)
                {
                    GXCertInit();
                    return CXSignData(strData);
                }
                return CFCASignData(strData, nDigest);
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA签名异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// Calls SignData on g_clsCFSign by name with the text and nDigest as a short, and returns
        /// the COM result as text. A null result makes ToString throw, which is logged and gives
        /// "".
        /// </summary>
        public string CFCASignData(string strData, short nDigest)
        {
            try
            {
                Object signed = (g_clsCFSign).GetType().InvokeMember("SignData",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, g_clsCFSign, new object[] { strData, nDigest });
                return signed.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA签名异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// Signs in two steps on JSsign: gxPKCS1 with flag 1, whose result as text must be "0", and
        /// only then a read of the B64Signature property. Any other result returns "" without
        /// reading the property; the browser gxSignData script follows the same order.
        /// </summary>
        private string CXSignData(string strData)
        {
            try
            {
                if (Convert.ToString(JSsign.GetType().InvokeMember("gxPKCS1",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, JSsign, new object[] { strData, 1 })) == "0")
                {
                    var pkcs = JSsign.GetType().InvokeMember("B64Signature",
                        System.Reflection.BindingFlags.GetProperty,
                        null, JSsign, new object[0]).ToString();
                    return pkcs;
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA签名异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// Probes for the key, stores the result in devicenum and picks the path. On 1, GXCertInit
        /// runs and GXDataVerify gets only the text, certificate and signature; on any other value
        /// every argument, including server address, port and server-verify flag, goes to
        /// CFCADataVerify.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                devicenum = deviceNum();
                if (devicenum == 1)
                {
                    GXCertInit();
                    return GXDataVerify(strOrgData, strCer, StrDs);
                }
                return CFCADataVerify(strOrgData, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify);
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA验签异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Passes all seven arguments unchanged and in this order to DataVerify on g_clsCFVerify,
        /// returning its result as text, so the success value is whatever that COM object reports;
        /// exceptions give "0".
        /// </summary>
        public string CFCADataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                Object verifyResult = (g_clsCFVerify).GetType().InvokeMember("DataVerify",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, g_clsCFVerify, new object[] { strOrgData, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify });
                return verifyResult.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA验签异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Maps the COM result to this class's convention: gxVerifySignatrue with flag 1 returning
        /// 0 becomes "1", and any other return becomes "0". For example a return of -1 converts to
        /// "-1", which is not "0", so "0" is returned.
        /// </summary>
        private string GXDataVerify(string strOrgData, string strCer, string StrDs)
        {
            try
            {
                if (Convert.ToString(JSverify.GetType().InvokeMember("gxVerifySignatrue",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, JSverify, new object[] { strOrgData, strCer, StrDs, 1 })) == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA验签异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Returns "0" for every input without contacting any service.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }
        /// <summary>
        /// Certificate content of the encryption certificate selected on cryptAgent in
        /// CFCACertInit; errors give "".
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return cryptAgent.GetEncryptCertInfo("CertContent");
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Drives g_clsCFSign in a fixed sequence, GetSelCertSign, then SelectCert with 2, then
        /// GetCertConext, and returns the last call's result as text; errors are logged and give
        /// "".
        /// </summary>
        public string CFCAGetCertEncrypt()
        {
            try
            {
                (g_clsCFSign).GetType().InvokeMember("GetSelCertSign",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, g_clsCFSign, new object[0]);
                (g_clsCFSign).GetType().InvokeMember("SelectCert",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, g_clsCFSign, new object[] { 2 });
                return (g_clsCFSign).GetType().InvokeMember("GetCertConext",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, g_clsCFSign, new object[0]).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("DYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "DYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Picks the recipient by whether strCertPath names an existing file. If it does, a fresh
        /// agent loads that certificate file, so the shared agent's selection is left unchanged;
        /// otherwise the shared cryptAgent uses the encryption certificate chosen in CFCACertInit.
        /// A null or empty path fails File.Exists and takes the key branch, and both branches log
        /// errors and return "".
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string result;
            if (File.Exists(strCertPath))
            {
                ShowLog("\tQUANORA使用软证书加密");
                try
                {
                    CryptoKitLib.ICryptoAgent fileAgent = new CryptoKitLib.CryptoAgentClass();
                    fileAgent.SelectEncryptCertByFile(strCertPath);
                    // Output is a CMS envelope made with 3DES. GetDecryptSK opens such envelopes
                    // with DecryptMsgCMSEnvelope on the agent.
                    result = fileAgent.EncryptMsgCMSEnvelope(strData, "3DES");
                }
                catch (Exception ex)
                {
                    ShowLog("QUANORA证书公钥加密异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog("\tQUANORA使用CA锁加密");
                try
                {
                    result = cryptAgent.EncryptMsgCMSEnvelope(strData, "3DES");
                }
                catch (Exception ex)
                {
                    ShowLog("QUANORA读Key加密异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                    result = "";
                }
            }
            return result;
        }
        /// <summary>
        /// Opens the envelope through the shared cryptAgent, the same agent on which CFCACertInit
        /// selected certificates; errors are logged and give "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                return cryptAgent.DecryptMsgCMSEnvelope(strData);
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA数据解密异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Builds script that adds methods to EpCaObj.prototype, each branching on the global
        /// device variable that InitClientCert sets from the script's own deviceNum. Before
        /// InitClientCert runs, device is 0, no branch matches and those methods return undefined.
        /// Each piece is spliced into its function's try block, so an error in either branch
        /// surfaces as that method's ThrowEx message. Ids such as GXCAControl, SDK and
        /// CFCADecryptNew name object tags emitted by EpClientObj, so renaming one side requires
        /// renaming the other.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            // Device-1 setup does the same as GXCertInit: enumerate certificates, then report
            // false when CertsCN is empty.
            string gxInit = " $$('GXCAControl').gxEnumAllCerts();var rtn = $$('GXCAControl').CertsCN; if(rtn =='')return false;return true; ";
            // Each GX getter sets CertType (1 here, 0 in gxEncCert), calls gxGetCertInfo with a
            // field selector, reads the answer from the CertInfo property and copies it into the
            // element whose id is [PID] plus a suffix.
            string gxSignCertSN = " $$('GXCAControl').CertType = 1; var ret = $$('GXCAControl').gxGetCertInfo(7);var rtn = $$('GXCAControl').CertInfo;$$('[PID]SN').value=rtn; return rtn; ";
            string gxSignCertCN = "  $$('GXCAControl').CertType = 1; var ret = $$('GXCAControl').gxGetCertInfo(2);var rtn = $$('GXCAControl').CertInfo;$$('[PID]CN').value=rtn; return rtn;";
            string gxSignCert = " $$('GXCAControl').CertType = 1; var ret = $$('GXCAControl').gxGetCertInfo(8);var rtn = $$('GXCAControl').CertInfo;$$('[PID]PublicKey').value=rtn; return rtn;";
            string gxEncCert = "$$('GXCAControl').CertType =0; var ret = $$('GXCAControl').gxGetCertInfo(8);var rtn = $$('GXCAControl').CertInfo;$$('[PID]EPublicKey').value=rtn; return rtn;";
            string gxDeviceNum = "var rtn =$$('GXCAGetSer').GetKeyID();$$('[PID]DeviceNum').value=rtn; return rtn;";
            string gxValidDate = "$$('GXCAControl').CertType = 1; var ret = $$('GXCAControl').gxGetCertInfo(5);var rtn = $$('GXCAControl').CertInfo;$$('[PID]YXQ').value=rtn; return rtn;";
            // Stores the original text in the [PID]OrgData element before signing. When gxPKCS1
            // does not return 0, it writes and returns an empty string, so the DS element is
            // cleared rather than left holding an older signature.
            string gxSignData = "  $$('[PID]OrgData').value=OrgData; var b = $$('JSsign').gxPKCS1(OrgData, 1); var rtn=''; if (b == 0) { rtn=$$('JSsign').B64Signature; $$('[PID]DS').value=rtn; return rtn; }else {$$('[PID]DS').value=rtn; return rtn; }";
            // Sets Debug_ to 0 before verifying and returns true only when gxVerifySignatrue
            // returns 0.
            string gxVerifyData = " $$('JSverify').Debug_ = 0; return ($$('JSverify').gxVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);";
            string gxIssuer = "$$('GXCAControl').CertType = 1; var ret = $$('GXCAControl').gxGetCertInfo(3);var rtn = $$('GXCAControl').CertInfo; return rtn;";
            // ClientOrganizationID has no device branch and always queries GXCAControl by OID
            // 2.5.4.1.
            js.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{$$('GXCAControl').CertType = 1; var ret = $$('GXCAControl').gxGetCertInfoByOid(\"2.5.4.1\");var rtn = $$('GXCAControl').CertInfo;return rtn;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Page-level caches for the selected certificates. Each CF getter calls
            // SelectCertificate only while its cache is empty, and cfInit empties both, so the
            // next call prompts again.
            js.AppendLine("var SnCert='';var EnCert='';");
            string cfInit = " SnCert=''; EnCert='';return true;";
            // If SelectCertificate still returns an empty string, the getter throws its own
            // select-certificate message instead of reading a property.
            string cfSignCertSN = " if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}var rtn = $$('SDK').GetCertificateProp(SnCert, 7);$$('[PID]SN').value=rtn;return rtn ;";
            // Chooses the unit name by a chain of checks in this order. First, when property 6 has
            // an '@' past position 0 and property 3 lacks CA中心, it takes property 4, cuts at the
            // last '@', then keeps what follows the new last '@': "a@b@c" becomes "a@b" and then
            // "b". Next, when property 3 contains CA中心, property 4 is returned whole. Then come
            // the text between 'T=' and ', CN=', then, when the OID.2.5.4.45=entCert2 marker is
            // present, between 'O=' and ', L=', and otherwise between 'G=' and ', OU='.
            string cfSignCertCN = " var rtn='';if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}var fname = $$('SDK').GetCertificateProp(SnCert, 6);var dn =$$('SDK').GetCertificateProp(SnCert,3);if(fname.lastIndexOf('@')>0&&dn.lastIndexOf('CA中心')<0){var temp=$$('SDK').GetCertificateProp(SnCert,4);var stop=temp.lastIndexOf('@');temp=temp.substring(0,stop);stop=temp.lastIndexOf('@');rtn = temp.substring(stop+1,temp.length)}else if(dn.lastIndexOf('CA中心')>=0){rtn=$$('SDK').GetCertificateProp(SnCert,4);}else if(fname.lastIndexOf('T=')>0){rtn = fname.substring(fname.lastIndexOf('T=')+2,fname.lastIndexOf(', CN='))}else if(fname.lastIndexOf('OID.2.5.4.45=entCert2')>0){rtn = fname.substring(fname.lastIndexOf('O=')+2,fname.lastIndexOf(', L='))}else{rtn = fname=fname.substring(fname.lastIndexOf('G=')+2,fname.lastIndexOf(', OU='))}$$('[PID]CN').value= rtn;return rtn;";
            string cfSignCert = "if(SnCert==''){ SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}var rtn = SnCert;$$('[PID]PublicKey').value=rtn; return rtn;";
            string cfEncCert = "if(EnCert==''){ EnCert=$$('SDK').SelectCertificate(2, '', '');}if(EnCert==''){ThrowEx('请选择证书!');}var rtn = EnCert;$$('[PID]EPublicKey').value=rtn; return rtn;";
            // Reads the serial from JSAx first and calls GetUSBKeySN on IBTrusSignActiveX only
            // when that returns an empty string.
            string cfDeviceNum = " var rtn = $$('JSAx').ReadSerial(4); if(rtn==\"\"){rtn =$$('IBTrusSignActiveX').GetUSBKeySN(0);}$$('[PID]DeviceNum').value=rtn;return rtn;";
            // Builds "n-name@@@pic" entries joined by '|||' and drops the final three characters:
            // two seals A/p and B/q give "1-A@@@p|||2-B@@@q". A successful ReadSignature then
            // replaces that list, and ReadSealInfo is tried only while the result is still empty.
            // Each source is in its own try that swallows errors.
            string sealInfo = "var rtn = '';try{var ret = $$('PdfSealCtrl').GGZY_GetSealInfos();if(ret !=''){var objimg = JSON.parse(ret);for(var i=0;i<objimg.seallist.length;i++){ var xh=i+1; rtn = rtn + xh +'-'+objimg.seallist[i].sealname +'@@@'+objimg.seallist[i].sealpic+'|||';}rtn =rtn.substring(0,rtn.length-3);}}catch(e){}try{rtn = $$('KG_HADR_FACE').ReadSignature();}catch(e){}try{if(rtn == '') rtn = $$('JSAx').ReadSealInfo();}catch(e){} $$('[PID]QZ').value=rtn; return rtn;";
            string cfValidDate = "if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}var rtn =  $$('SDK').GetCertificateProp(SnCert, 2); $$('[PID]YXQ').value=rtn; return rtn;";
            // Signs with P7SignMessage using the cached sign certificate and an empty third
            // argument, after storing the original text in [PID]OrgData.
            string cfSignData = " $$('[PID]OrgData').value=OrgData;if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}var rtn= $$('SDK').P7SignMessage(SnCert,OrgData,'');$$('[PID]DS').value=rtn; return rtn;";
            // Returns true only when P7VerifyMessage returns 0; this branch passes only the text
            // and the signature.
            string cfVerifyData = " return $$('SDK').P7VerifyMessage(OrgData, SinInfo)==0;";
            // Decrypt has no device branch and always uses CFCADecryptNew, whose CLSID is the same
            // one CAInit creates as CFCAEnNew.
            string cfDecrypt = " var rtn = $$('CFCADecryptNew').decryptMsgCMSEnvelope(JiaMiData);return rtn;";
            // Unlike the other CF getters, this one does not throw when SelectCertificate returns
            // empty; the empty value is passed on to GetCertificateProp.
            string cfIssuer = " if(SnCert==''){ SnCert=$$('SDK').SelectCertificate(1, '', '');}return $$('SDK').GetCertificateProp(SnCert,3);";
            js.AppendLine("var gxca_dev = ''; var cfca_dev = '';var device = 0;");
            // Uses the same 1/2 rule as the C# deviceNum, and also treats a null key ID as no key.
            js.AppendLine("function deviceNum() { gxca_dev = $$('GXCAGetSer').GetKeyID(); if(gxca_dev!='' && gxca_dev!=null){return 1;}else{return 2;} }");
            // gxInit and cfInit contain their own return statements, so for device 1 the result is
            // gxInit's CertsCN check and for device 2 it is true; the trailing return true runs
            // only for other device values.
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () {try{ device = deviceNum(); if(device == 1){" + gxInit + "}else if(device == 2){" + cfInit + "} return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{if(device == 1){" + gxSignCertSN + "}else if(device == 2){" + cfSignCertSN + "}}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ if(device == 1){" + gxSignCertCN + "}else if(device == 2){" + cfSignCertCN + "}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
            js.AppendLine("EpCaObj.prototype.SignCert = function () { try{ if(device == 1){" + gxSignCert + "}else if(device == 2){" + cfSignCert + "}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
            js.AppendLine("EpCaObj.prototype.EncCert = function () { try{ if(device == 1){" + gxEncCert + "}else if(device == 2){" + cfEncCert + "}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ if(device == 1){" + gxDeviceNum + "}else if(device == 2){" + cfDeviceNum + "}}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
            // Always writes an empty string to [PID]CK and returns it.
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{  var rtn = ''; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
            // QianZhangInfo has no device branch; the seal script runs the same way for both
            // devices.
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{  " + sealInfo + " }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');} }");
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ if(device == 1){" + gxValidDate + "}else if(device == 2){" + cfValidDate + "}}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ if(device == 1){" + gxSignData + "}else if(device == 2){" + cfSignData + "}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(device == 1){" + gxVerifyData + "}else if(device == 2){" + cfVerifyData + "}} catch(ex) { ThrowEx('验证签名失败！');} }");
            // Encrypt returns an empty string for every input on the client side.
            js.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) { try{ return ''; }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try{ " + cfDecrypt + "}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(device == 1){" + gxIssuer + "}else if(device == 2){" + cfIssuer + "}}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // CheckPin returns 1 for any input, as CheckUserPin does on the server side.
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return js;
        }
        /// <summary>
        /// Emits hidden 0x0 object tags whose ids are the names the EpClientJS script looks up. The
        /// tags GXCAControl, JSsign, JSverify and CFCADecryptNew use the same CLSIDs that CAInit
        /// creates as GXCAControl, JSsign, JSverify and CFCAEnNew.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder objects = new StringBuilder();
            objects.AppendLine("<object classid='clsid:22FDF216-5E16-4BFE-BF0E-BDC358D3C28E' height='0' width='0' id='GXCAGetSer' ></object>");
            objects.AppendLine("<object classid='clsid:3619FBE4-481E-47D9-923F-E15250DDC8AD' height='0' width='0' id='SDK'  ></object>");
            objects.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            objects.AppendLine("<object classid='clsid:FA9AC7E4-D34C-4EF4-BA7E-ABB7940F3FCB' width='0' height='0' id='IBTrusSignActiveX'></object>");
            objects.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            objects.AppendLine("<object classid='clsid:CDA91627-B66A-4F69-A3B6-94612F6D9A96' height='0' width='0' id='GXCAControl' ></object>");
            objects.AppendLine("<object classid='clsid:438165E9-3044-4F18-887C-A39135933215' height='0' width='0' id='JSsign' ></object>");
            objects.AppendLine("<object classid='clsid:89649286-8C66-49FF-8BFC-2EC61E0476AB' height='0' width='0' id='JSverify' ></object>");
            objects.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE' ></object>");
            objects.AppendLine("<object classid='clsid:4211CB88-6C1F-4F7F-A9EA-375DB18D34C4' height='0' width='0' id='JsEnDecrypt' ></object>");
            objects.AppendLine("<object classid='clsid:C8B0B436-C163-4EC7-BD79-8908EF49A41D' height='0' width='0' id='CFCADecryptNew' ></object>");
            return objects;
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
        /// Returns a new empty builder, so no extra script is emitted by this method.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            return js;
        }
        /// <summary>
        /// Calls gxGetKeySN on an object created from its CLSID and falls back to GetDeviceNumXS
        /// only when that returns null or empty. If creating the object fails, or a null return
        /// makes ToString throw, the fallback is skipped and "" is returned. A failure inside the
        /// fallback is logged there, rethrown, logged again here and turned into "".
        /// </summary>
        public override string GetDeviceNum()
        {
            Object keyObj;
            try
            {
                keyObj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("4CF35A11-AA4C-4E61-996F-C0AC4A3AEBD6")));
                string keySN = "";
                keySN = keyObj.GetType().InvokeMember("gxGetKeySN",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, keyObj, null).ToString();
                if (string.IsNullOrEmpty(keySN))
                {
                    keySN = GetDeviceNumXS();
                }
                return keySN;
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA获取介质号异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                keyObj = null;
            }
        }
        /// <summary>
        /// Hosts the AxOcxToChen ActiveX control on a Form that is never shown, adding it between
        /// BeginInit and EndInit as Windows Forms does for ActiveX hosts, then reads the serial
        /// with selector 4. A null serial becomes "", and the finally closes the form and disposes
        /// the control on every path.
        /// </summary>
        private string GetDeviceNumXS()
        {
            AxOCXTOCHENLib.AxOcxToChen ocx = null;
            Form hostForm = null;
            try
            {
                ocx = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)ocx).BeginInit();
                hostForm = new Form();
                hostForm.Controls.Add(ocx);
                ((System.ComponentModel.ISupportInitialize)ocx).EndInit();
                string serial = ocx.ReadSerial(4);
                ocx.Dispose();
                if (serial == null)
                {
                    serial = "";
                }
                return serial;
            }
            catch (Exception ex)
            {
                ShowLog("QUANORA获取介质号异常：" + ex.Message + Environment.NewLine + "QUANORA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (hostForm != null)
                {
                    hostForm.Close();
                }
                if (ocx != null)
                {
                    ocx.Dispose();
                }
            }
        }
        /// <summary>
        /// Returns 1 for every PIN without consulting any device, matching the browser CheckPin.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 1;
        }
        public override int GetCerType()
        {
            return 0;
        }
        /// <summary>
        /// Builds a new dictionary on each call holding fixed Base64 values under three keys:
        /// original data, certificate and signature value. Changes a caller makes to the returned
        /// dictionary do not affect later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                { "数据原文", "MQ==" },
                { "数据公钥", "MIIFvTCCBKWgAwIBAgIMd6YAAAAAAuaYc23nMA0GCSqGSIb3DQEBCwUAMH4xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsZ/oi4/nnIExEjAQBgNVBAcMCeWNl+S6rOW4gjEaMBgGA1UECgwR5rGf6IuP55yB5Zu95L+hQ0ExGDAWBgNVBAsMD+WuieWFqOWnlOWRmOS8mjERMA8GA1UEAwwIR1hDQV9SU0EwHhcNMTkwNTA5MTAzNTIxWhcNMjQwNjAyMTYwMDAwWjCCAVoxETAPBgNVBC0MCGVudENlcnQyMR4wHAYJKoZIhvcNAQkBFg90ZXN0M0BlbWFpbC5jb20xHjAcBgNVBAoMFeWNl+S6rOW4guWFrOWFsei1hOa6kDEbMBkGA1UEKgwSMjIyMjIyMjIyMjIyMjIyMjIyMRgwFgYDVQQfDA81NTU1NTU1NTU1NTU1NTUxGjAYBgNVBAEMETQ0NDQ0NDQ0NDQ0NDQ0NDQ0MRswGQYDVQQPDBIzNDEyMjQxOTkyMDEwMjg0NTUxEjAQBgNVBBoMCem8k+alvOWMujESMBAGA1UEBwwJ5Y2X5Lqs5biCMRIwEAYDVQQIDAnmsZ/oi4/nnIExCzAJBgNVBAYTAkNOMQwwCgYDVQRYDAMwMDExDDAKBgNVBAsMAzAwNDEwMC4GA1UEAwwndGVzdOS8geS4mua1t+azsDAwM1JTQTEwMjQo5ZCr57+U5pmf77yJMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC7psh3qYDYWw4HUJ+lSqyUM9Zi4UbWht3b//MwKlMoF58a26VNcxQ02a01pPIQREgNU0pjCoj9jUYRdZEXiFdpEg34VXNRwSYdjmTMxiXAOKDheIEgc5d/tEByCXrwUwREFtyDVt7i+AihCwIwcjGtTpmxk9D0+9aKWCsqO2t+xQIDAQABo4IB3zCCAdswEQYJYIZIAYb4QgEBBAQDAgCAMAsGA1UdDwQEAwIAwDAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYDVR0TBAUwAwEBADAfBgNVHSMEGDAWgBTiKsZTsYvTmY4PToMp8PPN5w/fRjCBpwYDVR0fBIGfMIGcMIGZoIGWoIGThoGQbGRhcDovLzE4MC45Ni4xMy4yMDA6Mzg5L0NOPUdYQ0FfUlNBLENOPUdYQ0FfUlNBLCBPVT1DUkxEaXN0cmlidXRlUG9pbnRzLCBvPWd4Y2E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MIGhBggrBgEFBQcBAQSBlDCBkTCBjgYIKwYBBQUHMAKGgYFsZGFwOi8vMTgwLjk2LjEzLjIwMDozODkvQ049R1hDQV9SU0EsQ049R1hDQV9SU0EsIE9VPWNBQ2VydGlmaWNhdGVzLCBvPWd4Y2E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwHQYDVR0OBBYEFFd3I18hl5glBhG0LKMVNEobQihWMA0GCSqGSIb3DQEBCwUAA4IBAQAT3CtuXxbZ9yZ3iP+Nr8bzdYzQSYzFWofKqscA8exdL/n15BsO68PWwBDHCOQURqN2K+L1YRWrQoGdcjzA4KxDdf2FLQ+jO6Xzb7gc+0DDlRAbhCZfi+UMuRUtaXZhnaSoFpXRJcc+/O/Si9USYWkcd8VDM6TLP+0X/s7HWojujr/tOyvQSsPelbiNnW4BM4wonEz2yM2qoUiIRnyltPJF6p1qDi3lWgudxtv/Uu/KJDqOjZKDmLe+hLTKjsNhBtfjNWQJ20EDvVSrHm6JWr/rOFHy4Cw4dkxwsWMyoImt2/HL3MozwjOMGGmKaVJ4cZ9qdQV6TnlVtVlu6Ye0k4Gn" },
                { "数据签名值", "k5eJhq3Q8ExTTCgPXA8rD+DX/VB7ItqVC++K/2IeKDJIcWtq/FcHmIISFG0Ev9ZtcTT+7w5yOLaqeCAkk8izrOSiFtigBf6W4IG8Qeir8pURmE4EpNUfQwRsIdeKj4Gu3FCy7WJtrVKCwH/Dpayb2YejizXa3qKoPAfc7g4c2Ag=" }
            };
        }
    }
}
