/*
 * Implements the CommonCA certificate contract on top of an ActiveX security control and a second
 * device control, mapping each operation to calls on them. Most methods log a failure and return
 * an empty or zero result. CAInit must run first: it stores the security control in a static field
 * that the certificate, signing, verification and encryption methods read, so all instances share
 * one control and one opened certificate. Most certificate operations call GetCertDN2, which
 * selects and opens a certificate from the list the control reports, then reopen it by its CN
 * before reading or signing. The class also emits the browser-side script and object tags that
 * drive the same controls from a web page.
 */
using AxOCXTOCHENLib;
using System;
using System.Windows.Forms;

namespace NorvoBex.NMCA
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class NMCAImp : NorvoBex.CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID, so a caller that writes into the returned array changes
        /// what later calls return.
        /// </summary>
        private string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "OCXTOCHEN.OcxToChenCtrl.1" };
        /// <summary>
        /// Static and assigned only in CAInit, so every instance shares it; until CAInit succeeds
        /// it is null, and the methods that use it fail into their catch blocks, or propagate the
        /// failure in GetCertDN2 and GetDeviceNum's callers.
        /// </summary>
        private static AxAXSECURITYLib.AxAXSecurity axAXSecurity1;
        /// <summary>
        /// Disposed and cleared by CAClose when it is non-null.
        /// </summary>
        private static NMCAFrm frm;

        public override int CAType()
        {
            return 9;
        }

        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // The control is taken from a newly built NMCAFrm; 1 means it was obtained, 0
                // means building the form threw and the error was logged.
                NMCAFrm f = new NMCAFrm();
                axAXSecurity1 = f.axAXSecurity1;
                return 1;
            }
            catch (Exception E)
            {
                WriteLog(CABase.LogLevel.Error, "NMCA驱动初始化异常：" + E.Message + Environment.NewLine + "NMCA错误堆栈为：" + E.StackTrace);
                return 0;
            }
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The comma-split count decides which certificate opens: "A,B" gives two parts and
                // OpenCert(1, "CN=A", 1); three or more parts open with an empty name; one part,
                // including an empty list, opens nothing and returns 0.
                string[] infos = axAXSecurity1.GetAllDN(1, "", 1).Split(',');
                if (infos.Length >= 2)
                {
                    if (infos.Length == 2)
                    {
                        axAXSecurity1.OpenCert(1, "CN=" + infos[0], 1);
                    }
                    else
                    {
                        axAXSecurity1.OpenCert(0, "", 1);
                    }
                    return 1;
                }
                return 0;
            }
            catch (Exception E)
            {
                WriteLog(CABase.LogLevel.Error, "NMCA证书初始化异常：" + E.Message + Environment.NewLine + "NMCA错误堆栈为：" + E.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // The null check and reset let CAClose run more than once; only the static form is
            // disposed, not axAXSecurity1.
            if (frm != null)
            {
                frm.Dispose();
                frm = null;
            }
        }
        /// <summary>
        /// Repeats CertInit's selection, then passes the subject from GetCertInfo(1, "") with
        /// WhichDN to the inherited GetSubjectUnit. It has no catch, so control failures reach the
        /// callers below, which wrap it and prefix its result with "CN=" to build a DN. With fewer
        /// than two parts nothing is opened here, so the subject comes from whatever an earlier
        /// call left open.
        /// </summary>
        public string GetCertDN2(string WhichDN)
        {
            string[] infos = axAXSecurity1.GetAllDN(1, "", 1).Split(',');
            if (infos.Length >= 2)
            {
                if (infos.Length == 2)
                {
                    axAXSecurity1.OpenCert(1, "CN=" + infos[0], 1);
                }
                else
                {
                    axAXSecurity1.OpenCert(0, "", 1);
                }
            }
            string subject = axAXSecurity1.GetCertInfo(1, "");
            return this.GetSubjectUnit(subject, WhichDN);
        }
        public override string GetCertSN()
        {
            try
            {
                // Reopening by the resolved CN ties the value read next to that named certificate
                // even when GetCertDN2 took the empty-name branch; any failure returns "".
                string DN = "CN=" + this.GetCertDN2("CN=");
                axAXSecurity1.OpenCert(1, DN, 1);
                string sn = axAXSecurity1.GetCertInfo(2, "");
                return sn;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "NMCA证书获取序列号异常：" + e.Message + Environment.NewLine + "NMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // The unit name reported is the value GetSubjectUnit extracts for "CN=", the same
                // value the other methods turn into a DN.
                string unit = this.GetCertDN2("CN=");
                return unit;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "NMCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "NMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // Opens no certificate first, so the result depends on earlier calls such as
                // CertInit or GetCertDN2; the text is the ToString form of the control's end date.
                return axAXSecurity1.GetCertEndDate().ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "NMCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "NMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // The same fixed issuer text is returned for every WhichDN; the generated script's
                // Bfjg returns identical text.
                string subject = "CN = NMG Certificate Authority Center,O = NMG CA,C = CN";
                return subject;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "NMCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "NMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Like GetCertValidDate it opens nothing first; GetCertEncrypt reads the same
                // selector 5 after opening with third argument 2.
                return axAXSecurity1.GetCertInfo(5, "");
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "NMCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "NMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Resolves the CN, selects it as signer and signs, then reopens with third
                // argument 1 so the shared control is left in the state the other methods use. The
                // catch logs the original data along with the error.
                string DN = "CN=" + this.GetCertDN2("CN=");
                axAXSecurity1.SetSignerCert(1, DN);
                string sdata = axAXSecurity1.SignString(strData, false);
                axAXSecurity1.OpenCert(1, DN, 1);
                return sdata;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "NMCA签名异常：" + e.Message + Environment.NewLine + "NMCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Three outcomes reach the caller: "1" when VerifyString accepts, "" when it rejects,
            // and "0" when it throws. Only intSerVerify == 1 turns server verification on; 0, 2 or
            // any other value leaves it off.
            string verifyResult = "";
            try
            {
                bool serverVerify = false;
                if (intSerVerify == 1)
                {
                    serverVerify = true;
                }
                bool ok = axAXSecurity1.VerifyString(StrDs, false, serverVerify, strOrgData);
                if (ok)
                {
                    verifyResult = "1";
                }
                return verifyResult;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "NMCA验签异常：" + e.Message + Environment.NewLine + "NMCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Returns "0" for every input without calling either control.
            return "0";
        }

        public override string GetCertEncrypt()
        {
            try
            {
                string DN = "CN=" + this.GetCertDN2("CN=");
                // A false return from opening with third argument 2 yields "" instead of an
                // exception; on success the value is read and the certificate is reopened with
                // argument 1, matching the state SignData leaves behind.
                bool certOpened = axAXSecurity1.OpenCert(1, DN, 2);
                if (!certOpened)
                {
                    return "";
                }
                string cert = axAXSecurity1.GetCertInfo(5, "");
                axAXSecurity1.OpenCert(1, DN, 1);
                return cert;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "NMCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "NMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string sdata;
            // A path naming an existing file selects encryption to that certificate file; anything
            // else, including null or an empty string for which File.Exists returns false, falls
            // back to the certificate on the key. Each branch logs and yields "" on failure.
            if (System.IO.File.Exists(strCertPath))
            {
                this.ShowLog("\tNMCA使用软证书加密");
                try
                {
                    string cert = ComFunction.GetCertContent(strCertPath);
                    // Clearing the list before adding keeps certificates added by earlier calls on
                    // the shared control out of this one.
                    axAXSecurity1.RemoveAllCertEncodes();
                    axAXSecurity1.AddCertEncode(cert);
                    sdata = axAXSecurity1.PubKeyEncryptString(strData);
                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.Error, "NMCA证书公钥加密异常：" + e.Message + Environment.NewLine + "NMCA错误堆栈为：" + e.StackTrace);
                    sdata = "";
                }
            }
            else
            {
                this.ShowLog("\tNMCA使用CA锁加密");
                try
                {
                    string DN = "CN=" + this.GetCertDN2("CN=");
                    // The recipient is added by the resolved DN on each call; unlike the file
                    // branch, nothing is removed beforehand.
                    axAXSecurity1.AddRecipientCert(1, DN);
                    sdata = axAXSecurity1.EncryptString(strData);
                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.Error, "NMCA读Key加密异常：" + e.Message + Environment.NewLine + "NMCA错误堆栈为：" + e.StackTrace);
                    sdata = "";
                }
            }
            return sdata;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // No certificate is selected before decrypting; failures give "".
                string sdata = axAXSecurity1.DecryptString(strData);
                return sdata;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "NMCA数据解密异常：" + e.Message + Environment.NewLine + "NMCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so this variant contributes no script.
            System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();
            return sBuilder;
        }

        public override System.Text.StringBuilder EpClientJS()
        {
            // The generated script needs InitClientCert to run before the getters: it fills the
            // page globals SignCertSN, SignCertCN, SignCertGY and YXQ, plus EncCertGY and
            // CertSubjectKeyID only when the second OpenCert succeeds, and the getters merely copy
            // those globals into elements. Its CN parse splits the subject on ", " and then the
            // first part on "=", so "CN=Foo, O=Bar" gives "Foo". DeviceNum and QianZhangInfo read
            // the Ax control live on each call. $$, ThrowEx and EpCaObj must already exist in the
            // page.
            System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();
            sBuilder.AppendLine("var SignCertSN, SignCertCN, SignCertGY,EncCertGY,YXQ,CertSubjectKeyID;");
            sBuilder.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if($$('AXSecurity').OpenCert(0,'',1)){SignCertSN = $$('AXSecurity').GetCertInfo(2,'');var Subject = $$('AXSecurity').GetCertInfo(1,'');var Temp_Subject=Subject.split(', ');var iUserName=Temp_Subject[0].split('=');SignCertCN = iUserName[1];SignCertGY = $$('AXSecurity').GetCertInfo(5,'');YXQ = $$('AXSecurity').GetCertEndDate();if($$('AXSecurity').OpenCert(0,'',2)){EncCertGY = $$('AXSecurity').GetCertInfo(5,'');CertSubjectKeyID = $$('AXSecurity').GetCertInfo(4,'');}return true; }return false; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sBuilder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = SignCertSN;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sBuilder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = SignCertCN;$$('[PID]CN').value=rtn;return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sBuilder.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn = SignCertGY;$$('[PID]PublicKey').value=rtn;return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sBuilder.AppendLine("EpCaObj.prototype.EncCert = function () {try{var rtn = EncCertGY;$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sBuilder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sBuilder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = CertSubjectKeyID;$$('[PID]CK').value=rtn;  return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sBuilder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn;return rtn;  }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sBuilder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = YXQ;$$('[PID]YXQ').value=rtn;return rtn;  }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sBuilder.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ var rtn =$$('Ax').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // The script's SignData picks the signer by the cached SignCertSN and returns '' when
            // SetSignerCert fails; its VerifyData always passes true for server verification,
            // whereas the C# DataVerify takes that from intSerVerify.
            sBuilder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var rtn ='' ;if($$('AXSecurity').SetSignerCert(2,SignCertSN)){rtn = $$('AXSecurity').SignString(OrgData, false);}$$('[PID]DS').value=rtn;return rtn ;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sBuilder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var rtn = $$('AXSecurity').VerifyString(SinInfo, false,true, OrgData);return rtn;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sBuilder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var rtn ='';if($$('AXSecurity').AddRecipientCert(0,'')){rtn = $$('AXSecurity').EncryptString(OrgData);}return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            sBuilder.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var rtn = $$('AXSecurity').DecryptString(JiaMiData);return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            sBuilder.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = NMG Certificate Authority Center,O = NMG CA,C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // CheckPin returns 1 for any pwd, while the C# CheckUserPin returns 2 for any strPwd.
            sBuilder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return sBuilder;
        }
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // The ids AXSecurity and Ax are the names the generated script passes to $$, so these
            // tags and EpClientJS have to be emitted together on the page.
            result.AppendLine("<object classid='clsid:F5A1E785-0D4A-4E07-A3E7-15B1D3AF52E6' height='0' width='0' id='AXSecurity'></object>");
            result.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='Ax'></object>");
            return result;
        }
        public override string EpClientAxdName()
        {
            return "";
        }

        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }
        public override int GetCerType()
        {
            return 1;
        }

        public override string GetDeviceNum()
        {
            // Builds a fresh OcxToChen control on each call instead of using the shared security
            // control. BeginInit and EndInit bracket adding it to a new Form, so it is hosted in a
            // container before ReadSerial runs. Unlike the other methods, a failure here is logged
            // and rethrown to the caller.
            AxOCXTOCHENLib.AxOcxToChen axsecurity1 = null;
            try
            {
                axsecurity1 = new AxOCXTOCHENLib.AxOcxToChen();
                axsecurity1.BeginInit();
                Form con = new Form();
                con.Controls.Add(axsecurity1);
                axsecurity1.EndInit();
                string serial = axsecurity1.ReadSerial(4);
                axsecurity1.Dispose();
                return serial;
            }
            catch (Exception E)
            {
                WriteLog(CABase.LogLevel.Error, "NMCA驱动获取硬件介质号异常：" + E.Message + Environment.NewLine + "NMCA错误堆栈为：" + E.StackTrace);
                throw E;
            }
        }
    }
}
