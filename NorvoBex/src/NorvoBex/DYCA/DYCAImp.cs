/*
 * Puts a set of COM signing, verification and encryption components behind the CommonCA contract,
 * so callers can sign, verify, encrypt and decrypt with a key device or a certificate file. CAInit
 * must run first: it creates the three COM objects by CLSID and a hidden Form1 whose ActiveX
 * control does decryption and pulls certificates out of encrypted results. Every later call
 * reaches those objects through late-bound InvokeMember. Several methods select certificate slot 1
 * or 2 first, because the slot is state kept inside the one shared signing object. Most failures
 * are logged and turned into a fallback value; the device-number methods rethrow instead.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;
using System.IO;
namespace NorvoBex.DYCA
{
    /// <summary>
    /// DYCA数字证书接口类。 
    /// </summary> 
    [System.Obsolete("作废，具体咨询CA组")]
    class DYCAImp : CommonCA
    {
        // 新的接口类		    
        private object g_clsCFSign;
        /// <summary>
        /// Created in CAInit. DataVerifyOnServer also creates it when it is null, so server-side
        /// verification does not depend on CAInit.
        /// </summary>
        private object g_clsCFVerify;
        /// <summary>
        /// Used only by GetEncryptSK, and only in its file and key-device encryption calls.
        /// </summary>
        private object g_clsCFEncryptData;

        /// <summary>
        /// Copied from the hidden form in CAInit, so it is null until CAInit succeeds and again
        /// after CAClose. GetEncryptSK's key-device branch and GetDecryptSK both depend on it.
        /// </summary>
        public AxDECRYPTAXLib.AxDeCryptAx axDeCryptAx1;
        /// <summary>
        /// GetProgID hands out this same array instance, so a caller that changes an element
        /// changes what this object reports afterwards.
        /// </summary>
        private string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "DECRYPTAX.DeCryptAxCtrl.1" };

        /// <summary>
        /// Holds the form that owns the decryption control, so the control keeps its parent after
        /// CAInit returns.
        /// </summary>
        private Form1 frm;

        /// <summary>哪家CA
        /// 
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 37;
        }
        /// <summary>获取ProgID
        /// 
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>初始化Ca驱动
        /// 
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // 初始化新引进的 dll 
            try
            {
                // A1
                System.Type t1 = System.Type.GetTypeFromCLSID(new Guid("5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA"));
                // An unregistered CLSID makes this call throw. The catch below logs the error and
                // makes CAInit return 0. Objects created before the failure stay assigned.
                this.g_clsCFSign = Activator.CreateInstance(t1);
                ShowLog("g_clsCFSign完成");

                // B3
                System.Type t3 = System.Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                this.g_clsCFVerify = Activator.CreateInstance(t3);
                ShowLog("g_clsCFVerify完成");

                // B4
                System.Type t4 = System.Type.GetTypeFromCLSID(new Guid("0316BA2A-ED6C-45A3-996C-407E44976EAE"));
                this.g_clsCFEncryptData = Activator.CreateInstance(t4);
                ShowLog("g_clsCFEncryptData完成");

                // The Form1 constructor runs InitializeComponent, and that is what creates and
                // initialises the decryption control the next line borrows.
                frm = new Form1();
                axDeCryptAx1 = this.frm.axDeCryptAx1;
                ShowLog("axDeCryptAx1完成");

                // 1 means all four components were created; 0 means one of them failed.
                return 1;
            }
            catch (Exception em)
            {
                ShowLog("DYCA驱动初始化异常：" + em.Message + Environment.NewLine + "DYCA错误堆栈为：" + em.StackTrace);
                return 0;
            }
        }
        /// <summary>关闭Ca驱动
        /// 
        /// </summary>
        public override void CAClose()
        {
            // Only the references are cleared. A later call other than DataVerifyOnServer then
            // hits a null object and returns its own fallback value from its catch block.
            g_clsCFSign = null;
            g_clsCFVerify = null;
            g_clsCFEncryptData = null;
            axDeCryptAx1 = null;

        }
        /// <summary>初始化签名证书
        /// 
        /// </summary>
        /// <param name="CertType"></param>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The result depends only on GetSelCertSign. An empty string gives 0 and any other
                // text gives 1. A null return throws on ToString and also ends as 0 through the
                // catch.
                string result = g_clsCFSign.GetType().InvokeMember("GetSelCertSign", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFSign, new object[] { }).ToString();
                if (result == "")
                    return 0;
                else
                    return 1;
            }
            catch (Exception em)
            {
                ShowLog("DYCA证书初始化异常：" + em.Message + Environment.NewLine + "DYCA错误堆栈为：" + em.StackTrace);
                return 0;
            }
        }
        /// <summary>获取签名证书序列号
        /// 
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Slot 1 is selected before every read here, since GetCertEncrypt may have left
                // the shared signing object on slot 2.
                g_clsCFSign.GetType().InvokeMember("SelectCert", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFSign, new object[] { 1 });
                return g_clsCFSign.GetType().InvokeMember("GetCertSN", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFSign, new object[] { }).ToString();
            }
            catch (System.Exception em)
            {
                ShowLog("DYCA证书获取序列号异常：" + em.Message + Environment.NewLine + "DYCA错误堆栈为：" + em.StackTrace);
                return "";
            }
        }
        /// <summary>获取签名证书单位名称
        /// 
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // No slot is selected here, so the name comes from whichever slot the signing
                // object last had.
                string strUnitName = g_clsCFSign.GetType().InvokeMember("GetCertUnitName", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFSign, new object[] { }).ToString();
                if (strUnitName == "")
                {
                    object CertDN = g_clsCFSign.GetType().InvokeMember("GetCertDN", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFSign, new object[] { });
                    // Used only when the component gives no unit name. If the DN carries the
                    // marker (found after index 0), the text between the last "O=" and the last ",
                    // L=" is returned. For "CN=x, O=Acme, L=Town, OID.2.5.4.45=entCert2" that is
                    // "Acme". Without the marker, "CN=x, G=Bob, OU=Dept" gives "Bob". If an end
                    // label comes before its start label, Substring throws and the catch returns
                    // "".
                    if (CertDN.ToString().LastIndexOf("OID.2.5.4.45=entCert2") > 0)
                        return CertDN.ToString().Substring(CertDN.ToString().LastIndexOf("O=") + 2, CertDN.ToString().LastIndexOf(", L=") - CertDN.ToString().LastIndexOf("O=") - 2);
                    return CertDN.ToString().Substring(CertDN.ToString().LastIndexOf("G=") + 2, CertDN.ToString().LastIndexOf(", OU=") - CertDN.ToString().LastIndexOf("G=") - 2);
                }
                return strUnitName;
            }
            catch (System.Exception em)
            {
                ShowLog("DYCA证书获取单位名称异常：" + em.Message + Environment.NewLine + "DYCA错误堆栈为：" + em.StackTrace);
                return "";
            }
        }
        /// <summary>签名证书有效期
        /// 
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // The date text is passed through exactly as the component formats it. No slot is
                // selected first.
                return g_clsCFSign.GetType().InvokeMember("GetCertValidDate", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFSign, new object[] { }).ToString();
            }
            catch (System.Exception em)
            {
                ShowLog("DYCA证书获取证书有效期异常：" + em.Message + Environment.NewLine + "DYCA错误堆栈为：" + em.StackTrace);
                return "";
            }
        }
        /// <summary>签名证书DN属性
        /// 
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Returns the whole DN string from the signing object. WhichDN is not passed on,
                // so every call gives the same text.
                return g_clsCFSign.GetType().InvokeMember("GetCertDN", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFSign, new object[] { }).ToString();

            }
            catch (System.Exception em)
            {
                ShowLog("DYCA证书获取证书颁发者异常：" + em.Message + Environment.NewLine + "DYCA错误堆栈为：" + em.StackTrace);
                return "";
            }
        }
        /// <summary>获取签名证书数据
        /// 
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                g_clsCFSign.GetType().InvokeMember("SelectCert", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFSign, new object[] { 1 });
                // The same GetCertConext call serves GetCertEncrypt. Only the slot chosen just
                // before decides which certificate comes back.
                return g_clsCFSign.GetType().InvokeMember("GetCertConext", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFSign, new object[] { }).ToString();
            }
            catch (System.Exception em)
            {
                ShowLog("DYCA证书获取签名证书公钥异常：" + em.Message + Environment.NewLine + "DYCA错误堆栈为：" + em.StackTrace);
                return "";
            }
        }
        /// <summary>签名
        /// 
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                g_clsCFSign.GetType().InvokeMember("SelectCert", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFSign, new object[] { 1 });
                // strData and nDigest go unchanged to the component after slot 1 is selected. An
                // empty string marks failure to the caller.
                return g_clsCFSign.GetType().InvokeMember("SignData", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFSign, new object[] { strData, nDigest }).ToString();
            }
            catch (System.Exception em)
            {
                ShowLog("DYCA签名异常：" + em.Message + Environment.NewLine + "DYCA错误堆栈为：" + em.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>验证签名
        /// 
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // All seven arguments are passed in order. The component's result text is returned
                // unchanged; DataVerifyOnServer reads "1" as verified.
                return g_clsCFVerify.GetType().InvokeMember("DataVerify", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFVerify, new object[] { strOrgData, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify }).ToString();
            }
            catch (System.Exception em)
            {
                ShowLog("DYCA验签异常：" + em.Message + Environment.NewLine + "DYCA错误堆栈为：" + em.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // "0" is the same value the component uses for a failed verification, so callers
                // cannot tell an exception from a failed signature.
                return "0";
            }
        }
        /// <summary>获取加密证书数据
        /// 
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Slot 2 is selected before GetCertConext and is left selected, which is why the
                // signing-side methods select slot 1 again.
                g_clsCFSign.GetType().InvokeMember("SelectCert", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFSign, new object[] { 2 });
                return g_clsCFSign.GetType().InvokeMember("GetCertConext", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFSign, new object[] { }).ToString();
            }
            catch (System.Exception em)
            {
                ShowLog("DYCA证书获取加密证书公钥异常：" + em.Message + Environment.NewLine + "DYCA错误堆栈为：" + em.StackTrace);
                return "";
            }
        }
        /// <summary>加密
        /// 
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strSK = "";

            // A path to an existing file picks file-based encryption. A null, empty or missing
            // path falls to the key-device branch, because File.Exists returns false for all of
            // these.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tCFCA使用软证书加密");
                try
                {
                    // The file branch returns the component's result as is and writes no
                    // certificate file.
                    strSK = g_clsCFEncryptData.GetType().InvokeMember("GetEnCryptSKEx", System.Reflection.BindingFlags.InvokeMethod, null, g_clsCFEncryptData, new object[] { strData, strCertPath }).ToString();
                }
                catch (System.Exception em)
                {
                    ShowLog("DYCA证书公钥加密异常：" + em.Message + Environment.NewLine + "DYCA错误堆栈为：" + em.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tCFCA使用CA锁加密");
                try
                {
                    strSK = g_clsCFEncryptData.GetType().InvokeMember("GetEnCryptSK", System.Reflection.BindingFlags.InvokeMethod, null, g_clsCFEncryptData, new object[] { strData }).ToString();
                    // Needs CAInit to have set axDeCryptAx1. The certificate is pulled out of the
                    // result just produced and saved by WriteCert. Any throw here, including from
                    // WriteCert, discards the encrypted value and returns "".
                    String ClientNetCert = axDeCryptAx1.GetCertFromTwiceEncryptedSK(strSK);
                    WriteCert(ClientNetCert);
                }
                catch (System.Exception em)
                {
                    ShowLog("DYCA读Key加密异常：" + em.Message + Environment.NewLine + "DYCA错误堆栈为：" + em.StackTrace);
                    return "";
                }
            }
            // strSK stays "" only if a branch returned early; on success it holds the component's
            // output.
            return strSK;
        }
        /// <summary>解密
        /// 
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decryption goes through the hidden form's ActiveX control, not the COM objects,
                // so it fails into the catch if CAInit has not run.
                return axDeCryptAx1.GetDeCryptSK(strData);
            }
            catch (System.Exception em)
            {
                ShowLog("DYCA数据解密异常：" + em.Message + Environment.NewLine + "DYCA错误堆栈为：" + em.StackTrace);
                return "";
            }
        }
        /// <summary>客户端加载script
        /// 
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds prototype methods for the browser-side EpCaObj. They follow the server side:
            // slot 1 for the signing certificate and slot 2 for the encryption certificate.
            // "[PID]" is left as literal text; this method does not replace it.
            StringBuilder JsInClient = new StringBuilder();
            JsInClient.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            JsInClient.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            JsInClient.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertUnitName();$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            JsInClient.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            JsInClient.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            JsInClient.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            JsInClient.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            JsInClient.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            JsInClient.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            JsInClient.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // The client signs with digest '0' and stores both the original text and the signature
            // in page fields before returning the signature.
            JsInClient.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Uses the same fixed arguments as DataVerifyOnServer and turns the component's text
            // into a boolean by comparing it with '1'.
            JsInClient.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            JsInClient.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            JsInClient.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            JsInClient.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            JsInClient.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return JsInClient;
        }
        /// <summary>客户端加载js代码
        /// 
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // The ids given here are the names the script from EpClientJS looks up with $$. The
            // first three CLSIDs are the same ones CAInit creates on the server.
            StringBuilder JsObj = new StringBuilder();
            JsObj.AppendLine("<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>");
            JsObj.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
            JsObj.AppendLine("<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>");
            JsObj.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            JsObj.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
            return JsObj;
        }
        /// <summary>获取服务器上的驱动axd名称
        /// 
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // An empty name means no server-side driver file is offered to the client.
            return "";
        }
        /// <summary>
        /// 标书加密使用的证书类型
        /// 1：使用加密证书进行加密
        /// 2：使用签名证书进行加密
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            //--------------------证书极限特殊处理--------------------
            return "2";
        }
        /// <summary>服务器验签
        /// 
        /// </summary>
        /// <param name="OrgDate">源数据</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">签名值</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Created lazily so this method works before CAInit and after CAClose.
                if (this.g_clsCFVerify == null)
                {
                    System.Type t3 = System.Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                    this.g_clsCFVerify = Activator.CreateInstance(t3);
                }
                // Uses fixed arguments: digest 0, empty address, port 0 and flag 1, the same
                // values as the client-side VerifyData. A null return throws on ToString and ends
                // in the catch.
                object result = g_clsCFVerify.GetType().InvokeMember("DataVerify", System.Reflection.BindingFlags.InvokeMethod, null, this.g_clsCFVerify, new object[] { OrgDate, Cer, Ds, 0, "", 0, 1 }).ToString();
                //返回值为（0：验证不通过  1：验证通过  2：证书链错误）
                if (result != null && Convert.ToString(result) == "1")
                {
                    // The meaning is inverted compared with the component: "0" here means
                    // verified. The component's "0", "2" or any other text all become "1". For
                    // example, a chain error "2" gives "1".
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (System.Exception em)
            {
                // Server-side failures go to WriteLog at error level, not ShowLog, and count as a
                // failed verification.
                WriteLog(CABase.LogLevel.Error, "DYCA服务器验签异常：" + em.Message + Environment.NewLine + "DYCA错误堆栈为：" + em.StackTrace);
                return "1";
            }
        }
        /// <summary>写出证书文件
        /// 
        /// </summary>
        /// <param name="CertContent"></param>
        private void WriteCert(string CertContent)
        {
            string CertDir = "";
            try
            {
                // StartupPath is tried first. If it throws, the catch falls back to the web
                // application's root. Outside a request HttpContext.Current is null, and that
                // exception escapes WriteCert to its caller.
                CertDir = Application.StartupPath + "\\NorvoBex";
                if (!Directory.Exists(CertDir))
                {
                    Directory.CreateDirectory(CertDir);
                }
            }
            catch (Exception)   //Winform、Windows服务下无法使用
            {
                CertDir = System.Web.HttpContext.Current.Server.MapPath("~");
                if (!Directory.Exists(CertDir))
                {
                    Directory.CreateDirectory(CertDir);
                }
            }

            // The file name is fixed, so each key-device encryption replaces the certificate saved
            // by the previous one.
            string CertPath = CertDir + "\\CertContent.txt";

            try
            {
                // The file is deleted first so that the Append below starts an empty file. If the
                // delete fails, it is only logged, and the new certificate is then added after the
                // old content.
                if (File.Exists(CertPath))
                {
                    File.Delete(CertPath);
                }
            }
            catch (Exception)
            {
                ShowLog("删除CertContent.txt失败,生成投标文件失败");
            }

            // Append creates the file when it is missing and otherwise writes at its end.
            FileStream fs4 = System.IO.File.Open(CertPath, FileMode.Append, FileAccess.Write);//打开已有的数据文件
            // Encoding.UTF8.GetBytes adds no byte-order mark, so the file holds only the
            // certificate text.
            Byte[] writeBytes = Encoding.UTF8.GetBytes(CertContent);//将字符串转换为数组进行写入
            fs4.Write(writeBytes, 0, writeBytes.Length);
            fs4.Close();
        }
        /// <summary>
        /// 客户端加载js代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // An empty builder means there is no extra script for this provider.
            return new StringBuilder();
        }
        /// <summary>
        /// 检查PIN是否已被缓存
        /// </summary>
        /// <param name="strPwd">PIN码</param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            //--------------------证书极限特殊处理--------------------
            return 1;
        }
        /// <summary>
        /// 获取设备唯一标识号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen g_OcxToChen = null;
            try
            {
                // A new control is made on each call. It has to be placed in a form between
                // BeginInit and EndInit before ReadSerial can be used.
                g_OcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((ISupportInitialize)(g_OcxToChen)).BeginInit();
                Form s_OcxForm = new Form();
                s_OcxForm.Controls.Add(g_OcxToChen);
                ((ISupportInitialize)(g_OcxToChen)).EndInit();
                // The argument 4 matches the client-side DeviceNum script, so server and browser
                // read the same identifier.
                string strDeviceNum = g_OcxToChen.ReadSerial(4);
                // Null and empty both come back as "", so callers only need to test for an empty
                // string.
                if (string.IsNullOrEmpty(strDeviceNum))
                {
                    return "";
                }
                else
                {
                    return strDeviceNum;
                }
            }
            catch(Exception em)
            {
                WriteLog(CABase.LogLevel.Error, "DYCA驱动获取硬件介质号异常："
                       + em.Message + Environment.NewLine
                       + "DYCA错误堆栈为：" + em.StackTrace);
                // Logged and then rethrown, so callers get the exception instead of a fallback
                // value, unlike the other methods here.
                throw em;
            }
            finally
            {
                if(g_OcxToChen!=null)
                {
                    // Runs on both success and failure, so each temporary control is disposed.
                    g_OcxToChen.Dispose();
                }
            }
        }

        /// <summary>
        /// Follows the same steps and returns the same value as GetDeviceNum. Its only difference
        /// is that it rethrows without logging.
        /// </summary>
        public override string GetDeviceNumWithLic(string licence)
        {
            AxOCXTOCHENLib.AxOcxToChen g_OcxToChen = null;
            try
            {
                g_OcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((ISupportInitialize)(g_OcxToChen)).BeginInit();
                Form s_OcxForm = new Form();
                s_OcxForm.Controls.Add(g_OcxToChen);
                ((ISupportInitialize)(g_OcxToChen)).EndInit();
                string strDeviceNum = g_OcxToChen.ReadSerial(4);
                if(string.IsNullOrEmpty(strDeviceNum))
                {
                    return "";
                }
                else
                {
                    return strDeviceNum;
                }

            }
            catch(Exception em)
            {
                throw em;
            }
            finally
            {
                if (g_OcxToChen != null)
                {
                    g_OcxToChen.Dispose();
                }
            }
        }
        /// <summary>
        /// 获取锁类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
