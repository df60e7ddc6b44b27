/*
 * Adapts a COM crypto component to the CommonCA interface. The component is created from its CLSID
 * and driven through late-bound InvokeMember calls. It selects the signing and encryption
 * certificates on a hardware key, reads certificate fields, and signs, verifies, encrypts and
 * decrypts, mostly returning an empty string or 0 after logging a failure. CAInit must run before
 * the reader, signing and crypto methods, since they call the CryptoAgent field it fills; CAClose
 * clears that field and both selection flags. The class also emits browser-side JavaScript and
 * object tags that repeat the same component calls on the client, and checks a PIN through a
 * hosted ActiveX control.
 */
using NorvoBex.WHCFCA;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.WHCFCA
{
    /// <summary>
    /// Most overrides either forward to the CryptoAgent COM object or return a fixed value.
    /// Exceptions inside their try blocks are logged through ShowLog with the message and stack
    /// trace, then turned into an empty string, "0" or 0 rather than rethrown.
    /// </summary>
    class WHCFCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this array by reference, so a caller that writes into it changes what
        /// later calls see.
        /// </summary>
        private String[] ProgIDS = { "", "" };


        /// <summary>
        /// Null until CAInit succeeds and again after CAClose. While it is null, every InvokeMember
        /// call below throws NullReferenceException, and the method falls into its catch and
        /// returns its failure value.
        /// </summary>
        private Object CryptoAgent;
        /// <summary>
        /// Becomes true once SelectCertificate has returned true, and from then on CAInit, SignData
        /// and GetDeviceNum skip the selection call. Only CAClose sets it back to false.
        /// </summary>
        private bool Istrue = false;

        public override int CAType()
        {
            return 197;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates the COM object from its CLSID and sets the CSP list to the fixed provider name.
        /// It then selects the signing certificate unless Istrue is already set, and the encryption
        /// certificate unless Istrue1 already holds a result. Returns 1 on success and 0 if any
        /// step throws, for example when Activator.CreateInstance fails because the component is
        /// not registered.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type cryptoAgentType = Type.GetTypeFromCLSID(new Guid("88BE7301-91C1-4DD7-9705-44C782273E07"));
                CryptoAgent = Activator.CreateInstance(cryptoAgentType);
                // The CSP list is set before the selection calls, the same order the client script
                // uses in SignInit and EncryInit.
                CryptoAgent.GetType().InvokeMember("SetSM2CSPList", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CFCA FOR UKEY CSP v1.1.0" });
                if (!Istrue)
                {
                    // Convert.ToBoolean turns the COM return into a bool. A false result leaves
                    // Istrue false, so the next CAInit, SignData or GetDeviceNum call tries the
                    // selection again.
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }
                if (String.IsNullOrEmpty(Istrue1))
                {
                    Object sec =CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" });
                    // If the selection returns null, ToString throws and CAInit returns 0, even
                    // though the signing selection above may already have succeeded and set
                    // Istrue.
                    Istrue1 = sec.ToString();
                }

                return 1;
            }
            catch (System.Exception ex)
            {
                ShowLog("WHCFCA驱动初始化异常：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// Dropping the COM reference and resetting both flags makes the next CAInit perform a
        /// fresh selection of both certificates.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
        }

        /// <summary>
        /// Returns 1 without contacting the device; certificate selection happens in CAInit.
        /// </summary>
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            try
            {
                return 1;
            }
            catch (System.Exception ex)
            {
                ShowLog("WHCFCA证书初始化异常：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads the signing certificate's SerialNumber field. An empty serial and any failure both
        /// return an empty string, so only the log tells the two apart.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                Object SN = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" });
                if (!String.IsNullOrEmpty(SN.ToString()))
                {
                    return SN.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("WHCFCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Takes the text after the first '@' up to the next '|', then drops its first character.
        /// For example, "a@Xname|rest" splits into "a" and "Xname|rest", which cuts to "Xname" and
        /// then "name". A SubjectCN with no '@' throws IndexOutOfRangeException, and an empty
        /// segment makes Substring(1) throw; both end in the catch and return "".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                String cn = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" }).ToString();
                return cn.Split('@')[1].Split('|')[0].ToString().Substring(1);
            }
            catch (System.Exception ex)
            {
                ShowLog("WHCFCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the CertTimeOut field exactly as the component formats it; no date parsing
        /// happens here.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                String certTimeOut = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeOut" }).ToString();
                return certTimeOut;
            }
            catch (System.Exception ex)
            {
                ShowLog("WHCFCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the IssuerDN field of the signing certificate, the same value the client
        /// script's Bfjg reads.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                String issuerDN = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" }).ToString();
                return issuerDN;
            }
            catch (System.Exception ex)
            {
                ShowLog("WHCFCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's CertContent field, the same value the client script's
        /// SignCert writes into its PublicKey input.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                String certContent = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
                return certContent;
            }
            catch (System.Exception ex)
            {
                ShowLog("WHCFCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// If Istrue is still false, selects the signing certificate first, then calls SignMsgPKCS7
        /// with the data, the literal SHA-1 and true, and returns the result as a string. A false
        /// selection result does not stop the signing call. Any exception is logged along with the
        /// original data and yields an empty string.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }
                Object ob = CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SHA-1", true });
                return ob.ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("WHCFCA签名异常：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// The component receives the signature value StrDs with the literal SM2. Returns "1" when
        /// its result converts to true and "0" otherwise; an exception also gives "0", after
        /// logging the original data, certificate and signature.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                Object ob = CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, "SM2" });
                if (Convert.ToBoolean(ob))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("WHCFCA验签异常：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Reports "0" without contacting any server.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// Reads CertContent from the encryption certificate, not the signing one, matching the
        /// client script's EncCert.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                String encCertContent = CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
                return encCertContent;
            }
            catch (System.Exception ex)
            {
                ShowLog("WHCFCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Holds the string result of the latest encryption-certificate selection, taken either
        /// from the device or, in GetEncryptSK, from a certificate file; empty means nothing is
        /// selected. CAClose resets it.
        /// </summary>
        private String Istrue1 = "";
        /// <summary>
        /// Chooses the recipient certificate by path. When strCertPath names an existing file, that
        /// PEM file's body is used; otherwise, including for a null or empty path where File.Exists
        /// is false, the device's certificate is selected. Both branches then wrap strData with
        /// EncryptMsgCMSEnvelopeEx and the literal RC4, returning "" on failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (File.Exists(strCertPath))
            {
                ShowLog("\tWHCFCA使用软证书加密");
                // Removing the BEGIN and END lines and then every CR and LF leaves only the base64
                // body on one line. For example, a header, two body lines and a footer become the
                // two body lines joined together.
                String strCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    // Replaces whatever selection was made before, so Istrue1 now reflects the
                    // file certificate rather than the device one.
                    Object ob1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate_ByCert", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strCert, "SM2" });
                    Istrue1 = ob1.ToString();
                    Object ob = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" });
                    return ob.ToString();
                }
                catch (System.Exception ex)
                {
                    ShowLog("WHCFCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tWHCFCA使用CA锁加密");
                try
                {
                    Object ob1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" });
                    Istrue1 = ob1.ToString();
                    Object ob = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" });
                    return ob.ToString();
                }
                catch (System.Exception ex)
                {
                    ShowLog("WHCFCA读Key加密异常：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Reselects the device's encryption certificate on every call, whatever Istrue1 holds,
        /// then opens the envelope with DecryptMsgCMSEnvelopeEx and the literal SM2. A file
        /// certificate chosen earlier in GetEncryptSK therefore never carries over into decryption.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                Object sec = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" });
                Istrue1 = sec.ToString();
                Object ob = CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SM2" });
                return ob.ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("WHCFCA数据解密异常：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the client script line by line. Its istrue and istrue1 variables mirror the
        /// Istrue and Istrue1 fields, and SignInit and EncryInit repeat CAInit's order: set the CSP
        /// list, then select, calling ThrowEx if selection fails. The prototype methods use the
        /// element with id CryptoAgent and copy their results into inputs whose ids begin with the
        /// literal [PID] token. $$, ThrowEx and EpCaObj are not defined in this script.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("var istrue = false;var istrue1= '';");
            sb.AppendLine("function SignInit(){if(!istrue){$$('CryptoAgent').SetSM2CSPList('CFCA FOR UKEY CSP v1.1.0');istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
            sb.AppendLine("function EncryInit(){if(istrue1==''){$$('CryptoAgent').SetSM2CSPList('CFCA FOR UKEY CSP v1.1.0');istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");

            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit();EncryInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，插入激活CA锁并确保驱动已正确安装！');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Uses the same split as GetCertUnitName, so the server and the browser derive the
            // same unit name from SubjectCN.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var cn1 = cn.split('@')[1].split('|')[0]; var rtn = cn1.substring(1);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // DeviceNum reads from the second object emitted by EpClientObj, XACAtlCtrl, whereas
            // the server's GetDeviceNum returns the signing certificate's serial number.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('XACAtlCtrl').GetUkeySN();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = $$('CryptoAgent').GetEncryptCertInfo('SubjectKeyID'); $$('[PID]CK').value=rtn ;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Writes and returns an empty string without calling any object.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn= ''; $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // SignData calls SignInit first, as Encrypt and Decrypt call EncryInit. The first use
            // on a page therefore triggers selection, and later calls reuse it while the page's
            // istrue or istrue1 stays set.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo,'SM2' );}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit(); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 2 for an empty password before calling the control, the same value the
            // server's CheckUserPin returns when it throws.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''){return 2;} return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return sb;
        }


        /// <summary>
        /// Emits two zero-size object tags. The first uses the same CLSID string that CAInit and
        /// GetDeviceNum instantiate, and its id CryptoAgent is the one the EpClientJS script looks
        /// up.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("<object classid='clsid:88BE7301-91C1-4DD7-9705-44C782273E07' width='0' height='0' id='CryptoAgent' ></object>");
            sb.AppendLine("<object classid='clsid:57618A3D-7655-4C46-83B5-6FAAF215F458' width='0' height='0' id='XACAtlCtrl' ></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns a new empty builder on each call; this implementation's script comes from
        /// EpClientJS.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns an empty string; decryption goes through GetDecryptSK.
        /// </summary>
        public override string DecryptDataOnServer(string strdata)
        {
            return "";
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Places the control on a new Form between BeginInit and EndInit, which gives the AxHost
        /// wrapper a container before its underlying control is created. Returns 1 when the
        /// control's CheckUserPin reports 1 and 0 for any other result. Returns 2 when creation or
        /// the call throws, for example when the control is not registered.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                AxIWEBOALib.AxDocEdit iWebOa = new AxIWEBOALib.AxDocEdit();
                Form frm = new Form();
                iWebOa.BeginInit();
                frm.Controls.Add(iWebOa);
                iWebOa.EndInit();
                if (iWebOa.CheckUserPin(4, strPwd, "CFCA FOR UKEY CSP v1.1.0") == 1)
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
                ShowLog("WHCFCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Creates its own local COM instance, which hides the CryptoAgent field, so it works
        /// without CAInit and leaves the field untouched; the finally clears only the local. It
        /// still reads and sets the shared Istrue and Istrue1 flags, so a selection recorded here
        /// makes CAInit and SignData skip theirs. Returns the signing certificate's SerialNumber,
        /// or "" when that is empty or any step throws.
        /// </summary>
        public override string GetDeviceNum()
        {
            Object CryptoAgent = null;
            try
            {
                Type cryptoAgentType = Type.GetTypeFromCLSID(new Guid("88BE7301-91C1-4DD7-9705-44C782273E07"));
                CryptoAgent = Activator.CreateInstance(cryptoAgentType);
                CryptoAgent.GetType().InvokeMember("SetSM2CSPList", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CFCA FOR UKEY CSP v1.1.0" });
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }
                if (String.IsNullOrEmpty(Istrue1))
                {
                    Object sec = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" });
                    Istrue1 = sec.ToString();
                }
                String serNum = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" }).ToString();
                if (serNum != "")
                {
                    return serNum;
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("WHCFCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "WHCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                CryptoAgent = null;
            }
        }

        /// <summary>
        /// Reports "1" without inspecting any certificate.
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Returns three fixed base64 strings, keyed by Chinese labels for the original data, the
        /// public key and the signature value. A new dictionary is built on each call, so callers
        /// may change it without affecting later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIIDBzCCAqqgAwIBAgIFIDR2lAMwDAYIKoEcz1UBg3UFADBbMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENTIFNNMiBPQ0ExMTAeFw0xODExMjcwNzE5MTBaFw0xOTExMjcwNzE5MTBaMIGmMQswCQYDVQQGEwJDTjEaMBgGA1UECgwRQ0ZDQSBDUyBTTTIgT0NBMTExDjAMBgNVBAsMBVpaSlhXMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0yMVAwTgYDVQQDDEcwNTFATua1i+aVsOeUqOaKleagh+WNleS9jUV8WOWogea1t+WFrOWFsei1hOa6kHxVNzEwMDIwMTR8R0A3MjEwMTExLTVAMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABFOxZViMmTR5gaRendI/s+4gE5I/1EUZCMe9la632fEtgY8v27/fFCJWtMdSsDIaFVe7KV++jUnLc9tt0uO3nc2jggELMIIBBzAfBgNVHSMEGDAWgBRCyiGJj6I6nUsUGD2kzOhQiHDiETAMBgNVHRMBAf8EAjAAMEgGA1UdIARBMD8wPQYIYIEchu8qAQIwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wPgYDVR0fBDcwNTAzoDGgL4YtaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2ExMS9TTTIvY3JsMTExNjguY3JsMA4GA1UdDwEB/wQEAwIGwDAdBgNVHQ4EFgQUFD2cBbxPlWGv2hmIcmNQmCjqt0AwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAwGCCqBHM9VAYN1BQADSQAwRgIhAOQpv/fPh7TtKWqZy2uRcvDA64fjAdDVrb6vGpnGssWXAiEAnszW6P5dHObGnJRA0hZlbwM1QSlhvTQyrNr3RS60UaU=");
            dic.Add("数据签名值", "MIIEIQYKKoEcz1UGAQQCAqCCBBEwggQNAgEBMQ4wDAYIKoEcz1UBgxEFADAUBgoqgRzPVQYBBAIBoAYEBE1RPT2gggMLMIIDBzCCAqqgAwIBAgIFIDR2lAMwDAYIKoEcz1UBg3UFADBbMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENTIFNNMiBPQ0ExMTAeFw0xODExMjcwNzE5MTBaFw0xOTExMjcwNzE5MTBaMIGmMQswCQYDVQQGEwJDTjEaMBgGA1UECgwRQ0ZDQSBDUyBTTTIgT0NBMTExDjAMBgNVBAsMBVpaSlhXMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0yMVAwTgYDVQQDDEcwNTFATua1i+aVsOeUqOaKleagh+WNleS9jUV8WOWogea1t+WFrOWFsei1hOa6kHxVNzEwMDIwMTR8R0A3MjEwMTExLTVAMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABFOxZViMmTR5gaRendI/s+4gE5I/1EUZCMe9la632fEtgY8v27/fFCJWtMdSsDIaFVe7KV++jUnLc9tt0uO3nc2jggELMIIBBzAfBgNVHSMEGDAWgBRCyiGJj6I6nUsUGD2kzOhQiHDiETAMBgNVHRMBAf8EAjAAMEgGA1UdIARBMD8wPQYIYIEchu8qAQIwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wPgYDVR0fBDcwNTAzoDGgL4YtaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2ExMS9TTTIvY3JsMTExNjguY3JsMA4GA1UdDwEB/wQEAwIGwDAdBgNVHQ4EFgQUFD2cBbxPlWGv2hmIcmNQmCjqt0AwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAwGCCqBHM9VAYN1BQADSQAwRgIhAOQpv/fPh7TtKWqZy2uRcvDA64fjAdDVrb6vGpnGssWXAiEAnszW6P5dHObGnJRA0hZlbwM1QSlhvTQyrNr3RS60UaUxgdIwgc8CAQEwZDBbMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENTIFNNMiBPQ0ExMQIFIDR2lAMwDAYIKoEcz1UBgxEFADANBgkqgRzPVQGCLQEFAARHMEUCIQDleRmI27FzZdZ4Zk5XiLkdqbwG+1+YBNtgUxPBB/mq9wIgRtmYClVbQ0xD5HW6D1n9rmGvoPzv7AXU+i8A/pZhlZU=");
            return dic;
        }
    }
}
