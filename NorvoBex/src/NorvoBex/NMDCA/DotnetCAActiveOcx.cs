/*
 * Wraps a COM certificate component, created from a fixed CLSID and called only through late-bound
 * reflection, behind the CommonCA operations for reading certificate details, signing, verifying,
 * and envelope encryption and decryption. CAInit must run first, because it creates the shared CAx
 * instance that the certificate methods call through. CertInit then registers a license on that
 * instance, and CAClose drops it. The methods that call the component, apart from getSignCert and
 * getExCert, catch exceptions, log them with the stack trace, and return "", "0" or 0 instead of
 * throwing. EpClientObj and EpClientJS emit browser markup and script that repeat the same
 * component calls on the client side, so a change to a call's arguments usually needs a matching
 * change in both places.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using AlvorioServiceSecurity;
using System.IO;
using System.Configuration;
using log4net;


namespace NorvoBex.NMDCA
{
    /// <summary>
    /// Designer-built form that hosts an AxActiveX control whose initial state is loaded from the
    /// form's resources; the public axActiveX1 field gives callers access to that control.
    /// </summary>
    class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Designer container for components. InitializeComponent here never assigns it, so it
        /// stays null and the check in Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Windows 窗体设计器生成的代码
        public Form1()
        {
            InitializeComponent();
        }
        
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on the explicit disposing path; base.Dispose
            // still runs in both cases so the window handle and hosted control are cleaned up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// OcxState has to be assigned between BeginInit and EndInit so the ActiveX control is
        /// created with the saved state; SuspendLayout/ResumeLayout keep layout from running until
        /// every property is set.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.axActiveX1 = new AxXSPDFComSDKEpLib.AxActiveX();
            ((System.ComponentModel.ISupportInitialize)(this.axActiveX1)).BeginInit();
            this.SuspendLayout();
            // 
            // axActiveX1
            // 
            this.axActiveX1.Enabled = true;
            this.axActiveX1.Location = new System.Drawing.Point(216, 27);
            this.axActiveX1.Name = "axActiveX1";
            this.axActiveX1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axActiveX1.OcxState")));
            this.axActiveX1.Size = new System.Drawing.Size(400, 200);
            this.axActiveX1.TabIndex = 0;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.axActiveX1);
            this.Name = "Form1";
            this.Text = "Form1";
            ((System.ComponentModel.ISupportInitialize)(this.axActiveX1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public AxXSPDFComSDKEpLib.AxActiveX axActiveX1;
        #endregion

    }

    
    /// <summary>
    /// 翎安驱动（证书类型为2）
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class NMDCAImp : CommonCA
    {
        /// <summary>
        /// Late-bound COM instance shared by all certificate methods; it is null before CAInit and
        /// after CAClose, and calls made while it is null throw NullReferenceException, which the
        /// guarded methods catch and log.
        /// </summary>
        private Object CAx;


        public override int CAType()
        {
            return 160;
        }

        /// <summary>
        /// The CAType argument is not consulted; the CLSID is the same one EpClientObj gives the
        /// browser object with id 'CAx'. Returns 1 once the instance exists, or 0 if creation
        /// throws, for example when the class is not registered.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type caxType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                CAx = Activator.CreateInstance(caxType);
                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "NMDCA驱动初始化异常：" + ex.Message + Environment.NewLine +
                    @"NMDCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Returns the same ProgIDS array instance on every call, so a caller that edits its
        /// entries changes what later callers receive.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// After this call, CAInit has to run again before any certificate method; until then those
        /// methods fail on the null reference and return their empty fallback values.
        /// </summary>
        public override void CAClose()
        {
            CAx = null;
        }


        /// <summary>
        /// Only registers the license on CAx, whatever certificate type or strings are passed; it
        /// needs CAInit to have run, otherwise the null CAx throws and 0 is returned.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                string strLicense = @"<NMD_LICENSE_KEY>";
                // InvokeMethod on a COM object dispatches by member name at run time, so a
                // misspelled name or wrong argument count surfaces only as an exception here.
                CAx.GetType().InvokeMember("AddLicense", System.Reflection.BindingFlags.InvokeMethod, null, CAx, new object[] { strLicense });
                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "NMDCA证书初始化异常：" + ex.Message + Environment.NewLine +
                    @"NMDCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// Asks the component for the signing certificate on every call, with no caching and no
        /// try/catch; exceptions, including a null result reaching ToString, propagate to the
        /// calling method's handler.
        /// </summary>
        public string getSignCert()
        {
            return CAx.GetType().InvokeMember("ESSSignCert", System.Reflection.BindingFlags.InvokeMethod, null, CAx, new object[] { }).ToString();
        }

        /// <summary>
        /// Same pattern as getSignCert but for the encryption certificate, used by GetCertEncrypt
        /// and by the device branch of GetEncryptSK.
        /// </summary>
        public string getExCert()
        {
            return CAx.GetType().InvokeMember("ESSEncCert", System.Reflection.BindingFlags.InvokeMethod, null, CAx, new object[] { }).ToString();
        }


        public override string GetCertSN()
        {
            try
            {
                // Looks up item code 5 of the current signing certificate, the same lookup the
                // client-side ClientSignCertSN script performs.
                object j = CAx.GetType().InvokeMember("ESSGetCertItemInfo", System.Reflection.BindingFlags.InvokeMethod, null, CAx, new object[] { getSignCert(), 5 });

                return j.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "NMDCA证书获取序列号异常：" + ex.Message + Environment.NewLine +
                    @"NMDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        public override string GetCertUnitName()
        {
            try
            {
                // Unlike the other detail lookups, this takes no certificate argument; the
                // component resolves the signing certificate itself.
                object j = CAx.GetType().InvokeMember("ESSClientSignCertCN", System.Reflection.BindingFlags.InvokeMethod, null, CAx, new object[] { });
                return j.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "NMDCA证书获取单位名称异常：" + ex.Message + Environment.NewLine +
                    @"NMDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                object j = CAx.GetType().InvokeMember("ESSGetCertItemInfo", System.Reflection.BindingFlags.InvokeMethod, null, CAx, new object[] { getSignCert(), 4 });
                // Keeps only the text before the first space: a returned value "A B" yields "A",
                // and a value with no space comes back whole. The client-side CertYouXiaoQi trims
                // the same way.
                return j.ToString().Split(' ')[0];
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "NMDCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine +
                    @"NMDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Reads item code 1 of the signing certificate, the same lookup the client-side
                // Bfjg function makes.
                object j = CAx.GetType().InvokeMember("ESSGetCertItemInfo", System.Reflection.BindingFlags.InvokeMethod, null, CAx, new object[] { getSignCert(), 1 });
                return j.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "NMDCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine +
                    @"NMDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the same text as getSignCert; the wrapper adds only the logging and the
                // "" fallback.
                return getSignCert();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "NMDCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine +
                    @"NMDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Fetches the signing certificate again for each signature and passes the same
                // trailing constants as the client-side SignData script, so server and browser
                // signatures come from the same call shape. On failure, the log entry includes the
                // original text.
                object j = CAx.GetType().InvokeMember("ESSSignData", System.Reflection.BindingFlags.InvokeMethod, null, CAx, new object[] { strData, getSignCert(), 0, 1 });
                return j.ToString();
                
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "NMDCA签名异常：" + ex.Message + Environment.NewLine +
                    @"NMDCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }


        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only the original data and the signature value are given to ESSVerifyData. The
                // result is matched against the exact string "True", so a COM boolean true becomes
                // "1" and any other value becomes "0". Because exceptions also return "0", callers
                // cannot tell a failed call from a rejected signature.
                object j = CAx.GetType().InvokeMember("ESSVerifyData", System.Reflection.BindingFlags.InvokeMethod, null, CAx, new object[] { strOrgData, StrDs, 0 });
                if (j.ToString() == "True")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "NMDCA验签异常：" + ex.Message + Environment.NewLine +
                    @"NMDCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Reports "0" for any input without contacting the component.
            return "0";
        }

        public override string GetCertEncrypt()
        {
            try
            {
                return getExCert();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "NMDCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine +
                    @"NMDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 判断证书公钥加密还是key加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string _base64enccert;
            string retEncData;


            // A path that names an existing file selects the software-certificate branch. Anything
            // else, including a null or empty path (File.Exists returns false for these), falls
            // through to the encryption certificate on the device.
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tNMDCA使用软证书加密");
                    // Reduces the PEM file to its Base64 body on one line. For example,
                    // "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAbCd\r\n-----END CERTIFICATE-----"
                    // becomes "MIIBAbCd" once the markers here and the CR and LF characters below
                    // are removed; other whitespace is left in place.
                    _base64enccert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    retEncData = "";

                    _base64enccert = _base64enccert.Replace("\r", "");
                    _base64enccert = _base64enccert.Replace("\n", "");
                    retEncData = CAx.GetType().InvokeMember("ESSEnvelopEncData", System.Reflection.BindingFlags.InvokeMethod, null, CAx, new object[] { strData, _base64enccert, 0 }).ToString();
                    // Only this branch writes the resulting ciphertext through ShowLog; the device
                    // branch returns it without logging.
                    ShowLog(retEncData);
                    return retEncData;
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, "NMDCA证书公钥加密异常：" + ex.Message + Environment.NewLine +
                          @"NMDCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tNMDCA使用CA锁加密");
                    // Reads the encryption certificate from the device on each call and envelopes
                    // strData to it with the same trailing constant as the file branch.
                    retEncData = CAx.GetType().InvokeMember("ESSEnvelopEncData", System.Reflection.BindingFlags.InvokeMethod, null, CAx, new object[] { strData, getExCert(), 0 }).ToString();
                    return retEncData;
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, "NMDCA读Key加密异常：" + ex.Message + Environment.NewLine +
                        @"NMDCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decryption needs no certificate argument; the component uses the key it holds
                // itself. The trailing constant matches the client-side Decrypt script.
                return CAx.GetType().InvokeMember("ESSEnvelopDecData", System.Reflection.BindingFlags.InvokeMethod, null, CAx, new object[] { strData, 0 }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "NMDCA数据解密异常：" + ex.Message + Environment.NewLine +
                    @"NMDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds script that adds methods to EpCaObj.prototype. Each method looks up the 'CAx' or
        /// 'Ax' object emitted by EpClientObj and usually writes its result into an element whose
        /// id contains the [PID] token. The license is read from appSettings "NMDLicenseKey" on
        /// every call; if the key is absent, the null value concatenates as an empty string.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            string NMDLicense = System.Configuration.ConfigurationManager.AppSettings["NMDLicenseKey"];
            // Client-side counterpart of CertInit; Encrypt and Decrypt below add the license again
            // themselves, so they do not depend on this having run first.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('CAx').AddLicense('" + NMDLicense + "');return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{var rtn=$$('CAx').ESSGetCertItemInfo($$('CAx').ESSSignCert(), 5);$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!' + ex);}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn=$$('CAx').ESSClientSignCertCN();$$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn=$$('CAx').ESSSignCert();$$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{var rtn=$$('CAx').ESSEncCert();$$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            // DeviceNum and QianZhangInfo call the 'Ax' object rather than 'CAx'; ReadSerial(4) is
            // the same call GetDeviceNum makes on the server.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn=$$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn=$$('CAx').ESSGetCertItemInfo($$('CAx').ESSEncCert(),6);$$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn=$$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var rtn=$$('CAx').ESSGetCertItemInfo($$('CAx').ESSSignCert(),4).split(' ')[0];$$('[PID]YXQ').value=rtn;return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // CertificateValid, ReadQianZhangInfo, CheckPin and VerifyCerDate return fixed values
            // without touching either control, so their catch blocks never run.
            sb.AppendLine("EpCaObj.prototype.CertificateValid = function () {try{return '';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn=$$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn;return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('CAx').AddLicense('" + NMDLicense + "');return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{$$('CAx').AddLicense('" + NMDLicense + "');return $$('CAx').ESSEnvelopDecData(JiaMiData, 0);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CAx').ESSGetCertItemInfo($$('CAx').ESSSignCert(), 1);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.VerifyCerDate = function (){ return '';};");
            return sb;
        }

        /// <summary>
        /// Emits three zero-size object tags. Their ids 'Ax' and 'CAx' are the names the EpClientJS
        /// script looks up, and the 'CAx' CLSID matches the one CAInit instantiates on the server.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='Ax'  ></object>");
            sb.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx' ></object>");
            sb.AppendLine("<object classid='clsid:358327D8-B2C5-402F-B1F5-DD89FAA68BFF' width='0' height='0' id='ShareSunReaderSDK' ></object>");
            return sb;

        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }


        /// <summary>
        /// Two empty entries, returned as-is by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[2] { "", "" };


        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 验证介质口令
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 for any password without asking the device; the client-side CheckPin
            // likewise returns a constant.
            return 2;
        }

        /// <summary>
        /// 取得设备唯一标识符
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Creates a Form2 only to reach its axOcxToChen1 control, then reads the serial with
            // argument 4, as the client-side DeviceNum does.
            Form2 form = new Form2();
            AxOCXTOCHENLib.AxOcxToChen ax = null;
            try
            {
                ax = form.axOcxToChen1;

                return ax.ReadSerial(4).ToString();

            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "NMDCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine +
                    @"NMDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                // The control is disposed whether ReadSerial succeeds or throws; if getting the
                // control failed, ax is still null and nothing is disposed.
                if (ax != null)
                {
                    ax.Dispose();
                }
                form = null;
            }
        }



        /// <summary>
        /// 1:IC间,2:IC卡
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            return "1";
        }

        /// <summary>
        /// 从P7签名报文获取数据时的特定标记
        /// </summary>
        /// <returns></returns>
        public override Dictionary<String, String> T_SignInfo()
        {
            // Builds a new dictionary on every call, mapping three labels to fixed Base64 strings,
            // so a caller that changes its copy does not affect later calls.
            return new Dictionary<string, string>()
            {
                {"数据原文","MQ=="},
                {"数据公钥","MIIDDTCCAnagAwIBAgIQQEe9MslaQkY/Lr/hH9kOkDANBgkqhkiG9w0BAQUFADBJMQswCQYDVQQGEwJDTjEPMA0GA1UEChMGTk1HIENBMSkwJwYDVQQDEyBOTUcgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IENlbnRlcjAeFw0xNzExMTMwMTU5MjdaFw0yNzExMTEwMTU5MjdaMFMxCzAJBgNVBAYTAkNOMQ8wDQYDVQQKEwZOTUcgQ0ExDzANBgNVBAgeBlGFhJlT5DENMAsGA1UECx4ETipOujETMBEGA1UEAx4KUwVZNG1Li9UAMTCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEA9yu4Eo6OSt0/0tq+6nRtIo3DGyvSztCnYjoKCRDj1kr8Be7g1eaz6nQ/zybfE7RvMbMEnVZa9X1+TT6+VmeGCWW1UNLoWPcnjMAOmAwocEl6rFM5cbeWTasf5pgP/qHXlTIaJJBSfU1zHPEHNXzRMWbowV0TklODNJ3jh8QhU+ECAwEAAaOB6zCB6DAfBgNVHSMEGDAWgBRYcwX3NE02aHahEcXcmpK4RWC0ADAdBgNVHQ4EFgQUgJmy5S97AlbpQVmjImAmZBDOCWMwCwYDVR0PBAQDAgeAMAwGA1UdEwQFMAMBAQAwKQYDVR0lBCIwIAYIKwYBBQUHAwIGCCsGAQUFBwMEBgorBgEEAYI3FAICMD0GA1UdHwQ2MDQwMqAwoC6GLGh0dHA6Ly9jb25uZWN0b3IuYW54aW5jYS5jb20vbmVpbWVuZy9jcmwuY3JsMCEGBSpWCwcBBBgxFqEUExIxMTExMTExMTExMTExMTExMTEwDQYJKoZIhvcNAQEFBQADgYEAahxUkXc8ip9jD4oo4+LwpvKm6qnpxWWxKJdntkwn86qXwJfKBIJ8q48nXJDy1u+UIyC3uOgyjQHbkqBixs7oe0ggiprPWsYEK+hit0TMli7fgtD63lDoUJ7/jpe30RRbcz/Nc0gYlSMupu9tKkBYAybZkHLJMsAo/AkjlL/prao="},
                {"数据签名值","MIIEXAYJKoZIhvcNAQcCoIIETTCCBEkCAQExDzANBgkqhkiG9w0BAQUFADATBgkqhkiG9w0BBwGgBgQETVE9PaCCAxEwggMNMIICdqADAgECAhBAR70yyVpCRj8uv+Ef2Q6QMA0GCSqGSIb3DQEBBQUAMEkxCzAJBgNVBAYTAkNOMQ8wDQYDVQQKEwZOTUcgQ0ExKTAnBgNVBAMTIE5NRyBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgQ2VudGVyMB4XDTE3MTExMzAxNTkyN1oXDTI3MTExMTAxNTkyN1owUzELMAkGA1UEBhMCQ04xDzANBgNVBAoTBk5NRyBDQTEPMA0GA1UECB4GUYWEmVPkMQ0wCwYDVQQLHgROKk66MRMwEQYDVQQDHgpTBVk0bUuL1QAxMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQD3K7gSjo5K3T/S2r7qdG0ijcMbK9LO0KdiOgoJEOPWSvwF7uDV5rPqdD/PJt8TtG8xswSdVlr1fX5NPr5WZ4YJZbVQ0uhY9yeMwA6YDChwSXqsUzlxt5ZNqx/mmA/+odeVMhokkFJ9TXMc8Qc1fNExZujBXROSU4M0neOHxCFT4QIDAQABo4HrMIHoMB8GA1UdIwQYMBaAFFhzBfc0TTZodqERxdyakrhFYLQAMB0GA1UdDgQWBBSAmbLlL3sCVulBWaMiYCZkEM4JYzALBgNVHQ8EBAMCB4AwDAYDVR0TBAUwAwEBADApBgNVHSUEIjAgBggrBgEFBQcDAgYIKwYBBQUHAwQGCisGAQQBgjcUAgIwPQYDVR0fBDYwNDAyoDCgLoYsaHR0cDovL2Nvbm5lY3Rvci5hbnhpbmNhLmNvbS9uZWltZW5nL2NybC5jcmwwIQYFKlYLBwEEGDEWoRQTEjExMTExMTExMTExMTExMTExMTANBgkqhkiG9w0BAQUFAAOBgQBqHFSRdzyKn2MPiijj4vCm8qbqqenFZbEol2e2TCfzqpfAl8oEgnyrjydckPLW75QjILe46DKNAduSoGLGzuh7SCCKms9axgQr6GK3RMyWLt+C0PreUOhQnv+Ol7fRFFtzP81zSBiVIy6m720qQFgDJtmQcskywCj8CSOUv+mtqjGCAQcwggEDAgEBMF0wSTELMAkGA1UEBhMCQ04xDzANBgNVBAoTBk5NRyBDQTEpMCcGA1UEAxMgTk1HIENlcnRpZmljYXRlIEF1dGhvcml0eSBDZW50ZXICEEBHvTLJWkJGPy6/4R/ZDpAwDQYJKoZIhvcNAQEFBQAwDQYJKoZIhvcNAQEBBQAEgYAXlXOM1/yx5oa7AlJETnKxgqsh0tx3B5atXYfVzR6Ra5IQQ3Sh1fTgUGwCV21fjUuY+ONC/S8yW/bRIuVdsbBXVBy5Id+A0EldH4r60rJOJVXyjSHIie0TJU9TIgiwDTfarM4VPrGcafnDEoaYfQN69q4Rh48YH+UXyumUZFphow=="}
            };
        }
    }





}
