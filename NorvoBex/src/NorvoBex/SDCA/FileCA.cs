/*
 * Wraps two ActiveX controls, a signing control hosted on Form1 and an envelope encryption control
 * hosted on Form2, behind the CommonCA contract. CAInit has to run first, because it creates both
 * forms and stores their controls in the fields every other method uses. Each certificate query
 * and signature first selects a slot with SetCert, "SC" for signing and "DC" for encryption, and
 * reads from the control only when that call returns 0. Decryption keeps the last accepted
 * password together with the signing certificate's serial number, so the same key is not asked for
 * twice. The class also produces browser script and object tags that repeat the same control calls
 * on the client side.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Web;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Management;
using AxJITDSIGNLib;
using AxJITSECURITYTOOLLib;
using CATypeEnum = NorvoBex.AlvorioCAType.EpCATypes;
namespace NorvoBex.SDCA
{
    /// <summary>
    /// Host form that only sites the security tool ActiveX control; SDCAImp creates it and uses its
    /// control without showing it.
    /// </summary>
    class Form2 : Form
    {
        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose only reaches
        /// base.Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public AxJITSECURITYTOOLLib.AxJITSecurityTool axJITSecurityTool1;

        public Form2()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// BeginInit and EndInit bracket the property setup so that the OcxState loaded from the
        /// form's resources is applied as one step before the control is added to Controls.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form2));
            this.axJITSecurityTool1 = new AxJITSECURITYTOOLLib.AxJITSecurityTool();
            ((System.ComponentModel.ISupportInitialize)(this.axJITSecurityTool1)).BeginInit();
            this.SuspendLayout();
            // 
            // axJITSecurityTool1
            // 
            this.axJITSecurityTool1.Enabled = true;
            this.axJITSecurityTool1.Location = new System.Drawing.Point(115, 108);
            this.axJITSecurityTool1.Name = "axJITSecurityTool1";
            this.axJITSecurityTool1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axJITSecurityTool1.OcxState")));
            this.axJITSecurityTool1.Size = new System.Drawing.Size(100, 50);
            this.axJITSecurityTool1.TabIndex = 0;
            // 
            // Form2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Controls.Add(this.axJITSecurityTool1);
            this.Name = "Form2";
            this.Text = "Form2";
            ((System.ComponentModel.ISupportInitialize)(this.axJITSecurityTool1)).EndInit();
            this.ResumeLayout(false);

        }
    }
    /// <summary>
    /// Host form for the signing ActiveX control, built the same way as Form2 and used by SDCAImp
    /// only for its control.
    /// </summary>
    class Form1 : Form
    {
        private System.ComponentModel.IContainer components;

        public AxJITDSIGNLib.AxJITDSign axJITDSign1;

        public Form1()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Same pattern as Form2: the control's saved state comes from this form's resources, so
        /// the resource entry name must match the control name.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.axJITDSign1 = new AxJITDSIGNLib.AxJITDSign();
            ((System.ComponentModel.ISupportInitialize)(this.axJITDSign1)).BeginInit();
            this.SuspendLayout();
            // 
            // axJITDSign1
            // 
            this.axJITDSign1.Enabled = true;
            this.axJITDSign1.Location = new System.Drawing.Point(73, 108);
            this.axJITDSign1.Name = "axJITDSign1";
            this.axJITDSign1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axJITDSign1.OcxState")));
            this.axJITDSign1.Size = new System.Drawing.Size(100, 50);
            this.axJITDSign1.TabIndex = 0;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Controls.Add(this.axJITDSign1);
            this.Name = "Form1";
            this.Text = "Form1";
            ((System.ComponentModel.ISupportInitialize)(this.axJITDSign1)).EndInit();
            this.ResumeLayout(false);

        }
    }

    /// <summary>
    /// SDCA implementation of CommonCA that sends every call to the two controls taken from Form1
    /// and Form2.
    /// </summary>
    class SDCAImp : CommonCA
    {
        #region 变量定义

        Form1 frm;
        /// <summary>
        /// Signing control used for slot selection, certificate reads, detached signing and
        /// verification.
        /// </summary>
        AxJITDSIGNLib.AxJITDSign g_clsSDSign;

        Form2 frm2;
        /// <summary>
        /// Encryption control used for envelope encryption and decryption; its result is read back
        /// with getconten after a call succeeds.
        /// </summary>
        AxJITSECURITYTOOLLib.AxJITSecurityTool g_clsSDEncrypt;

        /// <summary>
        /// Serial number of the certificate whose password is in PassWord; it stays empty until the
        /// first successful decryption and is written together with PassWord.
        /// </summary>
        string KeyCert = "";//记录签证书序列号
        string PassWord = "";//记录用户口令
        /// <summary>
        /// Both COM ProgIDs are returned as one array by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "JITDSIGN.JITDSignCtrl.1" };
        #endregion
        public override int CAType()
        {
            return (int)CATypeEnum.SDCA;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 when the signing slot can be selected and 0 when it cannot or when creating
        /// the forms or controls throws.
        /// </summary>
        public override int CAInit(int CAType) //CA锁初始化   大于0：初始化成功。小于0：初始化失败
        {
            try
            {
                frm = new Form1();
                g_clsSDSign = frm.axJITDSign1;
                frm2 = new Form2();
                g_clsSDEncrypt = frm2.axJITSecurityTool1;
                // Applied before the first SetCert so that the selection runs under this choose
                // type.
                g_clsSDSign.SetCertChooseType(1);

                if (g_clsSDSign.SetCert("SC", "", "", "", "", "") == 0)
                    return 1;
                else
                    return 0;
            }
            catch (Exception  ex)
            {
                ShowLog("SDCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SDCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 销毁销毁SDCA控件
        /// </summary>
        public override void CAClose()
        {
            // After this, methods that touch g_clsSDSign throw inside their try blocks and return
            // their empty or zero results until CAInit runs again.
            g_clsSDSign = null;
        }

        /// <summary>
        /// 判断CA证书是否可用。内部是否具有加密证书
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Reports success for any arguments without calling either control.
                return 1;
            }
            catch (Exception  ex)
            {
                ShowLog("SDCA证书初始化异常：" + ex.Message + Environment.NewLine + "SDCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取签名证书的序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Reselects the signing slot before each read; info item 2 is what this method
                // returns as the serial number.
                if (g_clsSDSign.SetCert("SC", "", "", "", "", "") == 0)
                    return g_clsSDSign.GetCertInfo("SC", 2, "");
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog("SDCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取使用者单位名称信息
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Reads info item 0 twice and returns the text after the first "CN=". For "O=Org,
                // CN=Demo", IndexOf gives 7 and Substring(10) returns "Demo". Without "CN=",
                // IndexOf is -1 and Substring(2) drops only the first two characters.
                if (g_clsSDSign.SetCert("SC", "", "", "", "", "") == 0)
                    return g_clsSDSign.GetCertInfo("SC", 0, "").Substring(g_clsSDSign.GetCertInfo("SC", 0, "").IndexOf("CN=") + 3);
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog("SDCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "SDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Item 6 is returned exactly as the control formats it.
                if (g_clsSDSign.SetCert("SC", "", "", "", "", "") == 0)
                    return g_clsSDSign.GetCertInfo("SC", 6, "");
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog("SDCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Returns the same fixed issuer text for any WhichDN and any inserted key; the
                // generated Bfjg script returns the same text.
                return "CN = SDCA Root Authority C = CN";
            }
            catch (Exception ex)
            {
                ShowLog("SDCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Item 8 of the signing slot is the certificate content that DataVerify callers
                // pass as strCer.
                if (g_clsSDSign.SetCert("SC", "", "", "", "", "") == 0)
                    return g_clsSDSign.GetCertInfo("SC", 8, "");
                else
                    return "";
            }
            catch (Exception  ex)
            {
                ShowLog("SDCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData">原文</param>
        /// <param name="nDigest">hash方式</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Produces a detached signature over strData with the first DetachSign argument
                // left empty; on an exception the original data is written to the log along with
                // the message.
                if (g_clsSDSign.SetCert("SC", "", "", "", "", "") == 0)
                    return g_clsSDSign.DetachSign("", strData);
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog("SDCA签名异常：" + ex.Message + Environment.NewLine + "SDCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="strOrgData">原文</param>
        /// <param name="strCer">签名证书公钥</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">hash方式</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs,
            short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // VerifyDetachedSign takes the signature first and the original text second; 0 maps to
            // the string "1", and any other code or an exception maps to "0".
            try
            {
                /*
                    String 签名原文
                    String 签名
                    Return Value int 验证结果：


                          =0 表示验证通过
                          !=0 验证失败


                 */
                if (g_clsSDSign.VerifyDetachedSign(StrDs, strOrgData) == 0)
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                ShowLog("SDCA验签异常：" + ex.Message + Environment.NewLine + "SDCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Same as GetCertContext but on the "DC" slot, so it returns the encryption
                // certificate instead of the signing one.
                if (g_clsSDSign.SetCert("DC", "", "", "", "", "") == 0)
                    return g_clsSDSign.GetCertInfo("DC", 8, "");
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog("SDCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对称密钥加密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Resets the encryption control before either branch, so no result from an earlier
            // call is left in it.
            g_clsSDEncrypt.initcontrol();
            // A path to an existing file selects a software certificate; any other value,
            // including an empty path, falls back to the encryption certificate on the key.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tSDCA使用软证书加密");

                // Removes the PEM BEGIN and END markers and passes the remaining base64 text, line
                // breaks included, to encEnvelop as the recipient certificate.
                string encSn = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");

                try
                {
                    // encEnvelop returns 0 on success, and getconten then gives the envelope; the
                    // control holds the result between these calls, so they must run in this order
                    // on the same instance.
                    if (g_clsSDEncrypt.encEnvelop(encSn, strData) == 0)
                        return g_clsSDEncrypt.getconten();
                    else
                        return "";

                }
                catch (Exception ex)
                {
                    ShowLog("SDCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SDCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tSDCA使用CA锁加密");
                try
                {
                    // Encryption runs only when the DC slot is selected; if SetCert fails, the
                    // nested if has no else and control reaches the final return of "".
                    if (g_clsSDSign.SetCert("DC", "", "", "", "", "") == 0)
                        if (g_clsSDEncrypt.encEnvelop(g_clsSDSign.GetCertInfo("DC", 8, ""), strData) == 0)
                            return g_clsSDEncrypt.getconten();
                        else
                            return "";
                }
                catch (Exception ex)
                {
                    ShowLog("SDCA读Key加密异常：" + ex.Message + Environment.NewLine + "SDCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
                return "";
            }
        }
        /// <summary>
        /// SDCA解密密文
        /// </summary>
        /// <param name="strData">密文</param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            string tmpPassWord = "";
            try
            {
                g_clsSDEncrypt.initcontrol();
                // A failed DC selection returns "" before any password prompt, so the cache is
                // left as it was.
                if (g_clsSDSign.SetCert("DC", "", "", "", "", "") != 0)
                    return "";
                // The signing certificate's serial number (item 2) is the key compared with
                // KeyCert.
                string tmpKey = g_clsSDSign.GetCertInfo("SC", 2, "");
                #region 缓存密钥
                // With no cached serial, or with a serial that differs from tmpKey, the user is
                // prompted through frmPassWord; only a matching serial reuses PassWord. For
                // example, after a successful decryption on key A, the next one on key A skips the
                // prompt, while switching to key B prompts again.
                if (KeyCert == "")
                {
                    frmPassWord frmpsw = new frmPassWord();
                    frmpsw.ShowDialog();
                    tmpPassWord = frmpsw.passText;
                    // An empty password ends the call with "" and leaves the cache unchanged.
                    if (tmpPassWord == "")
                        return "";
                }
                else
                    if (tmpKey == KeyCert)
                        tmpPassWord = PassWord;
                    else
                    {
                        frmPassWord frmpsw = new frmPassWord();
                        frmpsw.ShowDialog();
                        tmpPassWord = frmpsw.passText;
                        if (tmpPassWord == "")
                            return "";
                    }
                #endregion
                // The cache is updated only when decEnvelop returns 0, so a password that fails is
                // never stored and the user is asked again next time.
                if (g_clsSDEncrypt.decEnvelop("USBCSP://.2CER", tmpPassWord, strData) == 0)
                {
                    PassWord = tmpPassWord;
                    KeyCert = tmpKey;
                    return g_clsSDEncrypt.getconten();
                }
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog("SDCA数据解密异常：" + ex.Message + Environment.NewLine + "SDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        #region 客户端脚本函数

        /// <summary>
        /// 生成3类函数
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds the prototype methods of the browser-side EpCaObj. They call the objects that
            // EpClientObj declares, looked up by id with $$.
            StringBuilder sBulider = new StringBuilder();
            string pwdPage = "";
            // Outside an ASP.NET request pwdPage stays empty, and the generated Decrypt then opens
            // its dialog with an empty URL.
            if (System.Web.HttpContext.Current != null)
            {
                // The current millisecond (0 to 999) is added as id, so repeated requests for the
                // dialog page usually get different URLs.
                pwdPage = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }
            // Browser counterparts of the KeyCert and PassWord fields, used by the generated
            // Decrypt to cache the password per certificate serial.
            sBulider.AppendLine("var KeyCert='';var PWD = \"\";");
            // In script a non-zero SetCert result is truthy and means failure, so InitClientCert
            // returns true only for 0, as CAInit does.
            sBulider.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('Ocx').SetCertChooseType(1);if($$('Ocx').SetCert('SC', '', '', '', '', '')){return false;}else{return true;}}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sBulider.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var eng = $$('Ocx');if(!eng.SetCert('SC', '', '', '', '', '')){var rtn = eng.getCertInfo('SC', 2, '');$$('[PID]SN').value=rtn; return rtn;} }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sBulider.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var eng = $$('Ocx');if(!eng.SetCert('SC', '', '', '', '', '')){var rtn = eng.getCertInfo('SC', 0, '').substring(eng.getCertInfo('SC', 0, '').indexOf('CN=')+3);$$('[PID]CN').value=rtn; return rtn;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sBulider.AppendLine("EpCaObj.prototype.SignCert = function () {try{var eng = $$('Ocx');if(!eng.SetCert('SC', '', '', '', '', '')){ var rtn= eng.getCertInfo('SC', 8, '');$$('[PID]PublicKey').value=rtn; return rtn;}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

            // Also sets the page-level EncSn to the encryption certificate before returning it.
            sBulider.AppendLine("EpCaObj.prototype.EncCert = function () {try{ if(!$$('Ocx').SetCert('DC', '', '', '', '', '')){EncSn=$$('Ocx').getCertInfo('DC', 8, '');var rtn = $$('Ocx').getCertInfo('DC', 8, '');$$('[PID]EPublicKey').value=rtn; return rtn;}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // DeviceNum and the seal functions use the 'Ax' object rather than 'Ocx'.
            sBulider.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn= $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sBulider.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var eng = $$('Ocx');if(!eng.SetCert('SC','','','','' , '')){ var rtn = eng.getCertInfo('SC', 0, '');$$('[PID]CK').value=rtn; return rtn;}}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sBulider.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sBulider.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var eng = $$('Ocx'); var rtn = eng.getCertInfo('SC', 6, '');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sBulider.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Calls SetCert without testing its result, then writes both the original data and the
            // signature into the '[PID]' fields.
            sBulider.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { var eng;try{ $$('[PID]OrgData').value=OrgData;eng = $$('Ocx');eng.SetCert('SC','','','','', '');var rtn = eng.DetachSign('', OrgData);;$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sBulider.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('Ocx').VerifyDetachedSign(SinInfo,OrgData)=='0';}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // SignFile signs the hash that 'iWebOA' HashFile returns, not the file's contents;
            // VerifyFile hashes the file again and checks the signature against that hash.
            sBulider.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var hashValue = $$('iWebOA').HashFile(FilePath);alert(hashValue);var eng=$$('Ocx');eng.SetCert('SC','','','','','');return eng.DetachSign('', hashValue); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
            sBulider.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ return $$('Ocx').VerifyDetachedSign(SinInfo,$$('iWebOA').HashFile(FilePath))=='0';}catch(ex){ThrowEx('文件验签出现异常!');}}");
            // Runs the same initcontrol, DC selection, encEnvelop and getconten sequence as the
            // key branch of GetEncryptSK, but does not check any return code.
            sBulider.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('Tool').initcontrol();$$('Ocx').SetCert('DC', '', '', '', '', ''); $$('Tool').encEnvelop($$('Ocx').getCertInfo('DC', 8, ''), OrgData);return $$('Tool').getconten(); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            // Follows GetDecryptSK's caching: it prompts through a modal dialog on pwdPage unless
            // KeyCert matches the current SC serial, and stores PWD and KeyCert only when
            // decEnvelop returns 0. A return of -9003 becomes a wrong-password error, and any
            // other non-zero code becomes an error that includes the code.
            sBulider.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('Tool').initcontrol();var pin;$$('Ocx').SetCert('SC','','','','','');var keycertnew=$$('Ocx').getCertInfo('SC',2,'');if(!KeyCert){pin=window.showModalDialog('" + pwdPage + "',null,'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if(!pin){throw(new Error(-1,'密码为空!'))}}else{if(KeyCert==keycertnew){pin=PWD}else{pin=window.showModalDialog('" + pwdPage + "',null,'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if(!pin){throw(new Error(-1,'密码为空!'))}}}var rtn=$$('Tool').decEnvelop('USBCSP://.2CER',pin,JiaMiData);if(rtn==0){PWD=pin;KeyCert=$$('Ocx').getCertInfo('SC',2,'');return $$('Tool').getconten()}else if(rtn==-9003){throw(new Error(-1,'密码错误!'))}else{throw(new Error(-1,'错误码:'+rtn+'!'))}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            sBulider.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = SDCA Root Authority C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Sends the PIN to 'iWebOA' CheckUserPin with slot 1 and the provider name shown.
            sBulider.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider v1.0.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return sBulider;
        }

        /// <summary>
        /// 客户端脚本页面
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Writes three zero-size object tags with the ids Ocx, Ax and Tool, which the script
            // from EpClientJS looks up by name.
            StringBuilder sBulider = new StringBuilder();
            sBulider.AppendLine("<object classid='clsid:06CA9432-D9BD-4867-8475-770B131E1759' width='0' height='0' id='Ocx'></object>");
            sBulider.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax' ></object>");
            sBulider.AppendLine("<object classid='CLSID:F1FDD7D2-0192-4F66-A015-4FC6235E8B74' width='0' height='0' id='Tool'></object>");
            return sBulider;
        }

        /// <summary>
        /// This CA adds no extra script for the JS variant, so it returns an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        /// <summary>
        /// No axd name is supplied for this CA.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 证书类型标识「逐信0,3000M2,信安世纪1，金格科技2」
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Returns the type code "2", which the listing above gives for this vendor.
            return "2";
        }
        /// <summary>
        /// 验证PIN码
        /// </summary>
        /// <param name="strPwd">需要验证的PIN码</param>
        /// <returns>返回验证结果
        /// 2      表示验证通过
        ///0      表示用户取消
        ///1      表示密码错误
        /// </returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 2, which the summary above defines as passed, for any strPwd.
            return 2;
        }
        /// <summary>
        /// 证书类型标识「{ "ISA/HEBCA", 0},{ "左海科技/SDCA", 1},{ "VALLEMEX", 2}」
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Returns 1, the code the summary above pairs with SDCA.
            return 1;
        }
        #endregion
    }
}
