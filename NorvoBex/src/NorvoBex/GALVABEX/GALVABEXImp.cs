/*
 * Adapts a hosted ActiveX security control to the CommonCA contract. Most key operations open the
 * USB key with an empty password, read the certificate from it, and then query, sign, encrypt or
 * decrypt through the shared control in lib. CAInit, CheckUserPin and GetDeviceNum create a hidden
 * Form1 on demand and take its control into lib. CAClose drops both references, so later calls
 * that use lib reach their catch blocks. Failures are logged with ShowLog and turned into "" or an
 * ERRORTYPE code instead of being thrown, except for the first key read in GetEncryptSK.
 * Server-side verification builds a separate control on its own STA thread, while EpClientJS and
 * EpClientObj emit browser script and object tags that call the same control methods on the
 * client.
 */
using AxSecNdjzLib;
using System;
using System.Configuration;
using System.Text;
using System.Windows.Forms;
using System.Threading;

namespace NorvoBex.GALVABEX
{
    class GALVABEXImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this same array instance on every call, so a caller that writes into
        /// it changes what later calls see.
        /// </summary>
        String[] ProgIDS = new String[] { "SSPVIEWS.SSPViewsCtrl.1", "FJCACONTROL.vallemexControlCtrl.1" };

        /// <summary>
        /// Keeps the Form1 that parents lib referenced for as long as lib is in use; it is replaced
        /// together with lib and cleared together with it.
        /// </summary>
        private Form1 frm = null;

        /// <summary>
        /// Null until CAInit, CheckUserPin or GetDeviceNum runs, and null again after CAClose.
        /// Methods that call it without checking then throw NullReferenceException, which their
        /// catch blocks turn into "" or a failure code.
        /// </summary>
        public AxSecNdjz lib = null;

        public override int CAType() { return (int)CABase.CATYPE.GALVABEX; }

        public override String[] GetProgID() { return ProgIDS; }

        /// <summary>
        /// Creates the control only when lib is null, so a repeated call reuses the existing one.
        /// The CAType argument is not consulted. The result is OPERATE_CONTINUE on success, or
        /// NOT_CONTINUE if building Form1 or its control throws.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                if (lib == null)
                {
                    frm = new Form1();
                    lib = frm.axSecNdjz1;
                }
                return (int)CABase.ERRORTYPE.OPERATE_CONTINUE;
            }
            catch (Exception ex)
            {
                ShowLog("FJNDCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace);
                return (int)CABase.ERRORTYPE.NOT_CONTINUE;
            }
        }

        /// <summary>
        /// Only clears the references and disposes neither object. The next CAInit builds a fresh
        /// form and control pair.
        /// </summary>
        public override void CAClose()
        {
            lib = null;
            frm = null;
        }

        /// <summary>
        /// Works on whichever key is inserted and does not consult the three arguments.
        /// ReadCertFromKey runs even when opening failed, and its result is not checked, so the
        /// return code depends only on bOpenKey.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Every key open in this class passes an empty string as the password, except the
                // one in CheckUserPin.
                bool bOpenKey = lib.OpenUSBKeyWithPassword("");
                lib.ReadCertFromKey();
                if (bOpenKey)
                    return (int)CABase.ERRORTYPE.OPERATE_CONTINUE;
                else
                    return (int)CABase.ERRORTYPE.NOT_CONTINUE;
            }
            catch (Exception ex)
            {
                ShowLog("FJNDCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace);
                return (int)CABase.ERRORTYPE.NOT_CONTINUE;
            }
        }

        /// <summary>
        /// Reads the signing certificate as text, asks the control for info item 2, then removes
        /// every space. For example, a returned "1A 2B 3C" becomes "1A2B3C".
        /// </summary>
        public override String GetCertSN()
        {
            try
            {
                bool bOpenKey = lib.OpenUSBKeyWithPassword("");
                if (bOpenKey == false)
                    return "";
                lib.ReadCertFromKey();
                String SignCert = lib.GetCertData();
                return lib.SOF_GetCertInfo(SignCert, 2).Replace(" ", "");
            }
            catch (Exception ex)
            {
                ShowLog("FJNDCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Unlike the other getters, this reads the encryption certificate, not the signing one. It
        /// returns "" when ReadEncryptCertFromUsbKey reports that certificate cannot be read, and
        /// otherwise asks for info item 37.
        /// </summary>
        public override String GetCertSKID()
        {
            try
            {
                bool bOpenKey = lib.OpenUSBKeyWithPassword("");
                if (bOpenKey == false)
                    return "";
                lib.ReadCertFromKey();
                if (lib.ReadEncryptCertFromUsbKey())
                {
                    String cert = lib.GetEncryptCertData();
                    return lib.SOF_GetCertInfo(cert, 37).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("FJNDCA证书获取密钥标识符异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Follows the same open, read, fetch and query sequence as GetCertSN, but requests item 23
        /// and leaves spaces in place.
        /// </summary>
        public override String GetCertUnitName()
        {
            try
            {
                bool bOpenKey = lib.OpenUSBKeyWithPassword("");
                if (bOpenKey == false)
                    return "";
                lib.ReadCertFromKey();
                String cert = lib.GetCertData();
                return lib.SOF_GetCertInfo(cert, 23).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("FJNDCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Follows the same sequence, requesting item 18 of the signing certificate.
        /// </summary>
        public override String GetCertValidDate()
        {
            try
            {
                bool bOpenKey = lib.OpenUSBKeyWithPassword("");
                if (bOpenKey == false)
                    return "";
                lib.ReadCertFromKey();
                String cert = lib.GetCertData();
                return lib.SOF_GetCertInfo(cert, 18).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("FJNDCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Follows the same sequence, requesting item 32 of the signing certificate.
        /// </summary>
        public override String GetCertDN(String WhichDN)
        {
            try
            {
                bool bOpenKey = lib.OpenUSBKeyWithPassword("");
                if (bOpenKey == false)
                    return "";
                lib.ReadCertFromKey();
                String cert = lib.GetCertData();
                return lib.SOF_GetCertInfo(cert, 32).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("FJNDCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate text exactly as GetCertData gives it. The generated
        /// client script writes this same value into its PublicKey field.
        /// </summary>
        public override String GetCertConext()
        {
            try
            {
                bool bOpenKey = lib.OpenUSBKeyWithPassword("");
                if (bOpenKey == false)
                    return "";
                lib.ReadCertFromKey();
                return lib.GetCertData();
            }
            catch (Exception ex)
            {
                ShowLog("FJNDCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signing takes two calls on the same control. SignDataWithKey reports only success or
        /// failure, and the signature is fetched afterwards with GetSignData, so the two calls must
        /// stay in this order. A false from the first call yields "".
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                bool bOpenKey = lib.OpenUSBKeyWithPassword("");
                if (bOpenKey == false)
                    return "";
                lib.ReadCertFromKey();
                bool bSign = lib.SignDataWithKey(strData);
                if (bSign)
                    return lib.GetSignData().ToString();
                else
                    return "";
            }
            catch (Exception ex)
            {
                // The logged message includes the full original text that was to be signed.
                ShowLog("FJNDCA签名异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Uses the shared lib but never opens the key, because it needs only the supplied
        /// certificate and signature. Convert.ToBoolean turns a numeric result into true for any
        /// nonzero value, which gives "1"; zero or any exception gives "0". A null strOrgData
        /// throws on .Length and also ends as "0". The length passed is strOrgData.Length, a count
        /// of UTF-16 characters.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                bool bVerify = Convert.ToBoolean(lib.SOF_VerifySignedData(strCer, strOrgData, strOrgData.Length, StrDs));
                if (bVerify == true)
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                ShowLog("FJNDCA验签异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" +
                    strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Builds its own control instead of using lib, so it works without CAInit or CAClose. The
        /// control is created on a new STA thread because ActiveX controls need a single-threaded
        /// apartment. The result codes are the reverse of DataVerify: "0" when the signature
        /// verifies and "1" on failure or exception.
        /// </summary>
        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            // These are declared outside the lambda so the finally block can still reach the
            // control the worker thread created.
            AxSecNdjz axSecNdjz1 = null;
            Form form1 = null;
            // The worker thread writes this and the calling thread reads it only after Join. Both
            // paths inside the lambda assign it.
            String verSign = "";
            try
            {
                Thread thread = new Thread(() =>
                {
                    try
                    {
                    // The control is added to a new, never-shown Form between BeginInit and
                    // EndInit, as InitializeComponent does for Form1. This gives it a container
                    // before any of its methods are called.
                    axSecNdjz1 = new AxSecNdjz();
                    ((System.ComponentModel.ISupportInitialize)(axSecNdjz1)).BeginInit();
                    form1 = new Form();
                    form1.Controls.Add(axSecNdjz1);
                    ((System.ComponentModel.ISupportInitialize)(axSecNdjz1)).EndInit();
                    // Reads OrgDate.Length inside the thread, so a null OrgDate is caught by the
                    // inner catch and becomes "1".
                    bool bVerify = Convert.ToBoolean(axSecNdjz1.SOF_VerifySignedData(Cer, OrgDate, OrgDate.Length, Ds));
                    if (bVerify == true)
                        verSign = "0";
                    else
                        verSign = "1";
                    axSecNdjz1.Dispose();
                    System.Windows.Forms.WebBrowser webBrowser1 = new System.Windows.Forms.WebBrowser();
                    }
                    catch (Exception tex)
                    {
                        WriteLog(LogLevel.Error, "JS_FJNDCA服务器验签异常：" + tex.Message + System.Environment.NewLine + "JS_FJNDCA错误堆栈为：" + tex.StackTrace);
                        verSign = "1";
                    }
                });
                // The apartment state must be set before Start, because .NET rejects changing it
                // once the thread is running.
                thread.SetApartmentState(ApartmentState.STA);
                // Making the thread a background thread means one still blocked inside the control
                // cannot keep the process alive at exit.
                thread.IsBackground = true;
                thread.Start();
                // Join blocks until verification ends, so verSign is set before it is read. An
                // exception on the worker thread is caught and logged inside the thread.
                thread.Join();

                return verSign;
            }
            catch (Exception ex)
            {
                // Only failures while creating, configuring or joining the thread reach this
                // catch; exceptions inside the lambda are handled there.
                WriteLog(LogLevel.Error, "JS_FJNDCA服务器验签异常：" + ex.Message + System.Environment.NewLine + "JS_FJNDCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
            finally
            {
                // Runs after Join, so it does not race the worker. The form reference is simply
                // dropped.
                if (axSecNdjz1 != null)
                    axSecNdjz1.Dispose();
                form1 = null;
            }
        }

        /// <summary>
        /// Returns the encryption certificate text, or "" if the key cannot be opened or the
        /// certificate is absent. GetEncryptSK's key branch passes this value straight to the
        /// encrypt call, so an empty result there becomes an empty key argument.
        /// </summary>
        public override String GetCertEncrypt()
        {
            try
            {
                bool bOpenKey = lib.OpenUSBKeyWithPassword("");
                if (bOpenKey == false)
                    return "";
                lib.ReadCertFromKey();
                if (lib.ReadEncryptCertFromUsbKey())
                {
                    return lib.GetEncryptCertData().ToString();
                }
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog("FJNDCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses the certificate source by whether the file exists: a file at strCertPath takes
        /// priority over the key. Past the initial read, every path assigns strEncData, using "" on
        /// failure, so the method returns rather than throws.
        /// </summary>
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            // This runs outside any try, so a key failure here throws to the caller. Without a
            // control (before CAInit) the read is skipped and the encrypt calls below fail into
            // their catch.
            if (lib != null)
            {
                lib.ReadCertFromKey();
            }
            String strEncData;
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tFJNDCA使用软证书加密");
                // Removes the PEM marker lines and then the line feeds, so the control receives
                // only the body. For example, "-----BEGIN CERTIFICATE-----\nMIIB\nAb==\n-----END
                // CERTIFICATE-----" becomes "MIIBAb==".
                String cert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                cert = cert.Replace("\n", "");
                try
                {
                    strEncData = lib.SOF_PubKeyEncryptLongData(cert, strData).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("FJNDCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace);
                    strEncData = "";
                }
            }
            else
            {
                ShowLog("\tFJNDCA使用CA锁加密");
                try
                {
                    // GetCertEncrypt opens the key and rereads the certificates on its own before
                    // this encryption call.
                    String strKey = GetCertEncrypt();
                    strEncData = lib.SOF_PubKeyEncryptLongData(strKey, strData).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("FJNDCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace);
                    strEncData = "";
                }
            }
            return strEncData;
        }

        /// <summary>
        /// Decrypts with the private key held on the opened key. The first argument to
        /// SOF_PriKeyDecryptLongData is passed as an empty string, as the client-side Decrypt
        /// script also does.
        /// </summary>
        public override String GetDecryptSK(String strData)
        {
            try
            {
                bool bOpenKey = lib.OpenUSBKeyWithPassword("");
                if (bOpenKey == false)
                    return "";
                lib.ReadCertFromKey();
                return lib.SOF_PriKeyDecryptLongData("", strData).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("FJNDCA数据解密异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds script that adds methods to EpCaObj.prototype, each calling the VALLEMEXToolKits,
        /// SignKits or iWebOA objects found by id through $$. The "[PID]" text is left literally
        /// inside the field ids by this method.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder JS = new StringBuilder();
            // The setting is inserted as-is between single quotes in QianZhangInfo. If the setting
            // is missing, AppSettings returns null, Append(null) adds nothing, and remoteServer is
            // set to an empty string.
            string URL = ConfigurationManager.AppSettings["CAVerifyURL"];
            // These page-level variables are shared across the generated methods: SignCert results
            // land in strSignCert and EncCert results in strEncryptCert.
            JS.AppendLine("var strSignCert='';var strEncryptCert=''; var userPin='';");
            JS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if ($$('VALLEMEXToolKits').OpenUSBKeyWithPassword('')==false){alert('打开Key失败');}  var b =$$('VALLEMEXToolKits').ReadCertFromKey(); return b; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // The doubled backslash in this C# literal becomes a single one in the emitted script,
            // so /\s/g removes all whitespace from the serial.
            JS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ strSignCert = this.SignCert();var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 2);rtn = rtn.replace(/\\s/g, '');$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ strSignCert = this.SignCert();var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 23); $$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('VALLEMEXToolKits').GetCertData(); $$('[PID]PublicKey').value = rtn;return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ this.InitClientCert();$$('VALLEMEXToolKits').ReadEncryptCertFromUsbKey();var rtn = $$('VALLEMEXToolKits').GetEncryptCertData(); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('VALLEMEXToolKits').SOF_GetDeviceInfoOnUsbKey(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // This method goes through EncCert, which calls InitClientCert, so it opens the key by
            // itself. The signing-certificate getters call SignCert directly and do not open the
            // key.
            JS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{strEncryptCert = this.EncCert(); var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strEncryptCert, 37); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            JS.Append("EpCaObj.prototype.QianZhangInfo = function () { try{ $$('SignKits').remoteServer ='").Append(URL).AppendLine("'; $$('SignKits').backServer='NDJZ';var rtn = $$('SignKits').GetSealPic(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ strSignCert = this.SignCert();var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 18); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ ThrowEx('FJCA暂不支持公告签章。');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ this.InitClientCert();this.SignCert();$$('[PID]OrgData').value=OrgData;$$('VALLEMEXToolKits').SignDataWithKey(OrgData); var rtn = $$('VALLEMEXToolKits').GetSignData(); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns true for any nonzero result, matching DataVerify's Convert.ToBoolean on the
            // server.
            JS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('VALLEMEXToolKits').SOF_VerifySignedData(SingCerInfo, OrgData, OrgData.length, SinInfo) != 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            JS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ this.InitClientCert(); strEncryptCert = this.EncCert(); return $$('VALLEMEXToolKits').SOF_PubKeyEncryptLongData(strEncryptCert, OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ if ($$('VALLEMEXToolKits').OpenUSBKeyWithPassword('')==false){alert('打开Key失败');return'';} return  $$('VALLEMEXToolKits').SOF_PriKeyDecryptLongData('', JiaMiData);  }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            JS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ strSignCert = this.SignCert(); return $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 32);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 2 for an empty password without touching the key, 1 when the key opens, and
            // 0 when it does not.
            JS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''){return 2;} if($$('VALLEMEXToolKits').OpenUSBKeyWithPassword(pwd)){ return 1;}else {return 0;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            JS.AppendLine("EpCaObj.prototype.CPUID = function () { return $$('iWebOA').GetCPUID();}");
            JS.AppendLine("EpCaObj.prototype.HardDeskID4WMI = function (pwd) { return $$('iWebOA').GetHardDeskID4WMI();}");
            JS.AppendLine("EpCaObj.prototype.MotherBoardSerialNumber = function () { return $$('iWebOA').GetMotherBoardSerialNumber();}");
            JS.AppendLine("EpCaObj.prototype.GetMac = function (type) { return $$('iWebOA').GetMac(type); }");
            JS.AppendLine("EpCaObj.prototype.DriverVersion = function (code) { return $$('iWebOA').GetDevVersion(code); }");
            return JS;
        }

        /// <summary>
        /// Emits two zero-sized object tags. Their ids are the names that EpClientJS's script looks
        /// up with $$.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder wVALLEMEXToolKits = new StringBuilder();
            wVALLEMEXToolKits.Append("<object classid='CLSID:B5C01095-0313-4B22-93E2-CA53011CD003' height='0' width='0' id='VALLEMEXToolKits'></object>");
            wVALLEMEXToolKits.Append("<object classid='CLSID:CBF3C31F-4AAC-41A8-A68F-CC10C3A89C01' height='0' width='0' id='SignKits'></object>");
            return wVALLEMEXToolKits;
        }

        public override String EpClientAxdName() { return ""; }

        public override String ZhengShuType() { return "2"; }//2 代表签名证书

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// This is the only method here that passes a real password. It creates the control if
        /// needed, so it can run before CAInit. A wrong PIN gives NOT_CONTINUE, while an exception
        /// from the control gives EXIT, so callers can tell the two apart; success returns
        /// CONTINUE, not OPERATE_CONTINUE.
        /// </summary>
        public override int CheckUserPin(String strPwd)
        {
            try
            {
                if (lib == null)
                {
                    frm = new Form1();
                    lib = frm.axSecNdjz1;
                }
                bool bOpenKey = lib.OpenUSBKeyWithPassword(strPwd);
                if (bOpenKey == true)
                    return (int)CABase.ERRORTYPE.CONTINUE;//校验通过
                else
                    return (int)CABase.ERRORTYPE.NOT_CONTINUE;//校验失败
            }
            catch (Exception ex)
            {
                ShowLog("FJNDCA驱动密码校验失败：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace);
                return (int)CABase.ERRORTYPE.EXIT;
            }
        }

        /// <summary>
        /// Queries the device info without opening the key first, and creates the control if CAInit
        /// has not run.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                if (lib == null)
                {
                    frm = new Form1();
                    lib = frm.axSecNdjz1;
                }
                return lib.SOF_GetDeviceInfoOnUsbKey();
            }
            catch (Exception ex)
            {
                ShowLog("FJNDCA驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "FJNDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override Boolean NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Always reports the signing-certificate type, consistent with ZhengShuType returning "2".
        /// </summary>
        public override int GetCerType()
        {
            return (int)CABase.CERTTYPE.CERT_SIGN;
        }

        public override Boolean IsNeedCheckGetCertSN()
        {
            return false;
        }
    }
}
