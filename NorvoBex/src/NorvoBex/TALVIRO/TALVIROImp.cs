/*
 * Drives a hardware key for CA type 298 from .NET through an AxRacloudSecCtrl control taken from a
 * hidden Form1, and also emits page script and object tags for the browser. Most operations first
 * call cainit, or repeat its logic, and that code creates the form and control only while lib is
 * null. CAClose and DataVerifyOnServer set lib and frm back to null, so the next call builds a
 * fresh pair. Signing, decryption, the device number and some certificate exports log in with an
 * empty PIN before acting, while other certificate readers export directly. Most failures are
 * caught, logged with their stack trace, and turned into "" or a 0/"0" result.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace NorvoBex.TALVIRO
{
    internal class TALVIROImp : CommonCA
    {
        /// <summary>
        /// GetProgID hands out this same array instance, so writes by a caller persist across
        /// calls.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "", "" };
        /// <summary>
        /// frm owns the control that lib points at, and the two are always set and cleared
        /// together.
        /// </summary>
        private Form1 frm;
        /// <summary>
        /// Creation depends only on whether lib is null: while it is non-null, the existing control
        /// is reused.
        /// </summary>
        public AxRacloudSecCtrlLib.AxRacloudSecCtrl lib;

        public override int CAType()
        {
            return 298;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            // The CAType argument is not read. The result is 1 once the control exists, or 0 with
            // a log entry if building Form1 throws.
            try
            {
                cainit();

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("TALVIRO驱动初始化异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public void cainit()
        {
            // Repeated calls reuse one form and control until CAClose or DataVerifyOnServer clears
            // lib.
            if (lib == null)
            {
                frm = new Form1();
                lib = frm.axRacloudSecCtrl1;
            }
        }

        public override void CAClose()
        {
            // Clearing lib makes the next cainit build a new Form1.
            lib = null;
            frm = null;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                cainit();

                // None of the three arguments is read, so success means only that SOF_Login with
                // an empty PIN returned true.
                if (lib.SOF_Login("", ""))
                {
                    return 1;
                }
                ShowLog("打开key失败");
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("TALVIRO证书初始化异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                cainit();

                if (lib.SOF_Login("", ""))
                {
                    string sCert = lib.SOF_ExportUserCert("");
                    string certSN = lib.SOF_GetCertInfo(sCert, 2);
                    // Only ASCII spaces are removed, so "1A 2B 3C" becomes "1A2B3C". The script's
                    // ClientSignCertSN strips every whitespace character with /\s/g instead.
                    certSN = certSN.Replace(" ", "");
                    return certSN;
                }
                // A failed login returns "" with no log entry, whereas GetCertConext logs one.
                return "";

            }
            catch (Exception ex)
            {
                ShowLog("TALVIRO证书获取序列号异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertSKID()
        {
            try
            {
                cainit();
                // Reads code 18 without logging in first. GetCertUnitName, GetCertValidDate and
                // GetCertDN likewise read the signing certificate with no login.
                string sCert = lib.SOF_ExportExChangeUserCert("");
                string sValue = lib.SOF_GetCertInfo(sCert, 18).ToString();

                return sValue;
            }
            catch (Exception ex)
            {
                ShowLog("TALVIRO证书获取密钥标识符异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                cainit();
                string sValue;
                string sCert = lib.SOF_ExportUserCert("");
                // Code 23 from the signing certificate, the same code the script's
                // ClientSignCertCN reads.
                sValue = lib.SOF_GetCertInfo(sCert, 23).ToString();

                return sValue;
            }
            catch (Exception ex)
            {
                ShowLog("TALVIRO证书获取单位名称异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Deletes the last bracketed span, treating ASCII and full-width brackets alike. It finds
        /// the last opening bracket, then the first closing bracket at or after it, and removes
        /// both and everything between them. For "AB(CD)" the opening bracket is at 2 and the
        /// closing one at 5, so Remove(2, 4) gives "AB", and "A(B)C" gives "AC". A null input
        /// throws.
        /// </summary>
        public static string RemoveLastBrackets(string input)
        {
            // Find the last occurrence of an opening bracket
            int lastIndex = input.LastIndexOfAny(new char[] { '(', '（' });

            // If the last index is not found, no brackets to remove, return the original string
            if (lastIndex < 0)
                return input;

            // Remove the bracketed part starting from the last opening bracket
            while (true)
            {
                // The search starts at the opening bracket itself, so closeIndex is either -1 or
                // past lastIndex. For "AB(CD" it is -1, so the string comes back unchanged.
                // Brackets of different widths still pair, so "X(Y）" becomes "X".
                int closeIndex = input.IndexOfAny(new char[] { ')', '）' }, lastIndex);
                if (closeIndex > lastIndex)
                {
                    // A count of closeIndex - lastIndex + 1 removes both brackets. Both branches
                    // break, so each call removes at most one span.
                    input = input.Remove(lastIndex, closeIndex - lastIndex + 1);
                    break;
                }
                else
                    break;
            }

            return input;
        }

        public override string GetCertValidDate()
        {
            try
            {
                cainit();
                string sValue;
                string sCert = lib.SOF_ExportUserCert("");
                // Code 162 from the signing certificate, the same code the script's CertYouXiaoQi
                // reads, returned exactly as the control gives it.
                sValue = lib.SOF_GetCertInfo(sCert, 162).ToString();
                return sValue;
            }
            catch (Exception ex)
            {
                ShowLog("TALVIRO证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                cainit();
                string sValue;
                string sCert = lib.SOF_ExportUserCert("");
                // WhichDN is not read: code 8 from the signing certificate is returned whatever
                // the caller asks for.
                sValue = lib.SOF_GetCertInfo(sCert, 8).ToString();
                return sValue;
            }
            catch (Exception ex)
            {
                ShowLog("TALVIRO证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                cainit();
                if (!lib.SOF_Login("", ""))   //开启加密、签名设备句柄
                {
                    ShowLog("打开Key失败");
                    return "";
                }
                else
                {
                    // Returns the exported signing certificate, the same value the script's
                    // SignCert writes into the [PID]PublicKey field.
                    string cert = lib.SOF_ExportUserCert("");
                    return cert;
                }
            }
            catch (Exception ex)
            {
                ShowLog("TALVIRO证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                cainit();
                string sValue;
                if (!lib.SOF_Login("", ""))   //开启加密、签名设备句柄
                {
                    ShowLog("打开Key失败");
                    return "";
                }
                else
                {
                    // nDigest is not read. As in the script's SignData, the control receives an
                    // empty first argument and the raw data.
                    sValue = lib.SOF_SignData("", strData);
                }

                return sValue;
            }
            catch (Exception ex)
            {
                ShowLog("TALVIRO签名异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                cainit();
                bool bValidate;
                // Only the three strings reach the control, and nDigest, strAddress, intPort and
                // intSerVerify are not read. An exception also returns "0", so the result alone
                // does not tell a failed check from an error.
                bValidate = lib.SOF_VerifySignedData(strCer, strOrgData, StrDs);
                if (bValidate)
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                ShowLog("TALVIRO验签异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Returns "0" without calling the control. The finally block still clears lib and
                // frm, so the next cainit call builds a new Form1.
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "TALVIRO服务器验签异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                return "1";
            }
            finally
            {
                lib = null;
                frm = null;
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                cainit();
                string strBackup;
                if (!lib.SOF_Login("", ""))   //开启加密、签名设备句柄
                {
                    ShowLog("打开Key失败");
                    return "";
                }
                else
                {
                    // GetEncryptSK relies on this export when no certificate file is found.
                    strBackup = lib.SOF_ExportExChangeUserCert("");
                }

                return strBackup;
            }
            catch (Exception ex)
            {
                ShowLog("TALVIRO证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // cainit and File.ReadAllText sit outside any try, so their exceptions reach the
            // caller. Failures in the encryption calls below are logged and give "" instead.
            cainit();
            string strEnvelopData;
            // A path that is null, empty or names no existing file falls back to the key's
            // exchange certificate.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tTALVIRO使用软证书加密");
                string strEncrpytCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // After the PEM BEGIN/END markers and all CR and LF characters are removed, the
                // Base64 body sits on one line for SOF_PubKeyEncryptLongData.
                strEncrpytCert = strEncrpytCert.Replace("\n", "").Replace("\r", "");
                try
                {
                    strEnvelopData = lib.SOF_PubKeyEncryptLongData(strEncrpytCert, strData);
                }
                catch (Exception ex)
                {
                    ShowLog("TALVIRO证书公钥加密异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                    strEnvelopData = "";
                }
            }
            else
            {
                ShowLog("\tTALVIRO使用CA锁加密");
                try
                {
                    // If the login fails, GetCertEncrypt logs it and returns "", and that empty
                    // string is passed on as the certificate.
                    string sValue = GetCertEncrypt();
                    strEnvelopData = lib.SOF_PubKeyEncryptLongData(sValue, strData);
                }
                catch (Exception ex)
                {
                    ShowLog("TALVIRO读Key加密异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                    strEnvelopData = "";
                }
            }
            return strEnvelopData;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                cainit();
                string sValue;
                if (!lib.SOF_Login("", ""))   //开启加密、签名设备句柄
                {
                    ShowLog("打开Key失败");
                    return "";
                }
                else
                {
                    // SOF_PriKeyDecryptLongData gets an empty first argument. An empty result is
                    // returned as is, with no retry through GALVABEXToolKits as the script's
                    // Decrypt does.
                    sValue = lib.SOF_PriKeyDecryptLongData("", strData);
                }
                return sValue;
            }
            catch (Exception ex)
            {
                ShowLog("TALVIRO数据解密异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The generated script looks up the page objects by the ids VALLEMEXToolKits, SZQZToolKits and
        /// GALVABEXToolKits, and these must match the tags produced by EpClientObj. The [PID]
        /// placeholder inside the element ids is left in the text here. It also calls an iWebOA
        /// object that EpClientObj does not emit.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sItem = new System.Text.StringBuilder();
            // Functions built on SignCert leave its output in strSignCert, and CertSubjectKeyID
            // and Encrypt leave EncCert's output in strEncryptCert.
            sItem.AppendLine("var strSignCert='';var strEncryptCert=''; var userPin='';");
            // Logs in with an empty PIN and returns false after an alert if the login fails.
            sItem.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  if(!$$('VALLEMEXToolKits').SOF_Login('','')){alert('打开Key失败');return false;}return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // The C# literal "\\s" reaches the page as \s, so the replace drops every whitespace
            // character: "1A 2B\t3C" becomes "1A2B3C".
            sItem.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ strSignCert = this.SignCert();var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 2);rtn = rtn.replace(/\\s/g, '');$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ strSignCert = this.SignCert();var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 23); $$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('VALLEMEXToolKits').SOF_ExportUserCert('');$$('[PID]PublicKey').value = rtn;return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.EncCert = function () {try{var rtn = $$('VALLEMEXToolKits').SOF_ExportExChangeUserCert(''); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('VALLEMEXToolKits').SOF_GetDeviceInfo(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{strEncryptCert = this.EncCert(); var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strEncryptCert, 18); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Only this function uses the SZQZToolKits object.
            sItem.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('SZQZToolKits').GetStampStrs();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ strSignCert = this.SignCert();var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 162); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ ThrowEx('FJCA暂不支持公告签章。');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ this.InitClientCert();this.SignCert();$$('[PID]OrgData').value=OrgData;var rtn = $$('VALLEMEXToolKits').SOF_SignData('',OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('VALLEMEXToolKits').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sItem.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ this.InitClientCert(); strEncryptCert = this.EncCert(); var rtn = $$('VALLEMEXToolKits').SOF_PubKeyEncryptLongData(strEncryptCert, OrgData); return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // If decryption through VALLEMEXToolKits returns "", Decrypt retries once through the
            // GALVABEXToolKits object.
            sItem.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ if (!$$('VALLEMEXToolKits').SOF_Login('','')){alert('打开Key失败');return'';} var rtn = $$('VALLEMEXToolKits').SOF_PriKeyDecryptLongData('', JiaMiData);if(rtn=='') rtn = this.Decrypt1(JiaMiData);return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            sItem.AppendLine("EpCaObj.prototype.Decrypt1 = function (JiaMiData) {try{ if ($$('GALVABEXToolKits').OpenUSBKeyWithPassword('')==false){alert('打开Key失败');return'';} return  $$('GALVABEXToolKits').SOF_PriKeyDecryptLongData('', JiaMiData);  }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            sItem.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ strSignCert = this.SignCert(); return $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 8);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // An empty pwd returns 2 before any key call, a successful login returns 1, and a
            // failed one returns 0 after SOF_Reset.
            sItem.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''){return 2;} if($$('VALLEMEXToolKits').SOF_Login('',pwd)){ return 1;}else {$$('VALLEMEXToolKits').SOF_Reset();return 0;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.CPUID = function () { return $$('iWebOA').GetCPUID();}");
            sItem.AppendLine("EpCaObj.prototype.HardDeskID4WMI = function (pwd) { return $$('iWebOA').GetHardDeskID4WMI();}");
            sItem.AppendLine("EpCaObj.prototype.MotherBoardSerialNumber = function () { return $$('iWebOA').GetMotherBoardSerialNumber();}");
            sItem.AppendLine("EpCaObj.prototype.GetMac = function (type) { return $$('iWebOA').GetMac(type); }");
            sItem.AppendLine("EpCaObj.prototype.DriverVersion = function (code) { return $$('iWebOA').GetDevVersion(code); }");
            return sItem;
        }

        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sItem = new System.Text.StringBuilder();
            // These ids must match the $$ lookups in EpClientJS, or the matching script calls
            // fail.
            sItem.AppendLine("<object classid='clsid:ACD21A1B-CF6F-4AA4-94A5-56A5C90F896A' height='0' width='0' id='VALLEMEXToolKits' ></object>");
            sItem.AppendLine("<object classid='clsid:9FF53C16-609D-4727-803A-F5DA20CFC3CF' height='0' width='0' id='SZQZToolKits' ></object>");
            sItem.AppendLine("<object classid='CLSID:B5C01095-0313-4B22-93E2-CA53011CD003' height='0' width='0' id='GALVABEXToolKits'></object>");
            return sItem;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new System.Text.StringBuilder();
        }

        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Creates the control the same way cainit does. Returns 1 on a successful login
                // with strPwd, 0 after SOF_Reset on a failed one, and 2 if anything throws. An
                // empty strPwd is still passed to SOF_Login, whereas the script's CheckPin returns
                // 2 for it without touching the key.
                if (lib == null)
                {
                    frm = new Form1();
                    lib = frm.axRacloudSecCtrl1;
                }
                if (lib.SOF_Login("", strPwd))
                {
                    return 1;
                }
                else
                {
                    lib.SOF_Reset();
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ShowLog("TALVIRO驱动密码校验失败：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        public override string GetDeviceNum()
        {
            try
            {
                string strRet = "";
                if (lib == null)
                {
                    frm = new Form1();
                    lib = frm.axRacloudSecCtrl1;
                }
                if (lib.SOF_Login("", ""))
                {
                    // The device number is read only after a successful empty-PIN login, and
                    // otherwise "" is returned with no log entry.
                    strRet = lib.SOF_GetDeviceInfo();
                }

                return strRet;
            }
            catch (Exception ex)
            {
                ShowLog("TALVIRO驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "TALVIRO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }
    }
}
