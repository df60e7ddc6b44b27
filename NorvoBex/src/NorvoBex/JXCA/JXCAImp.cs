/*
 * Adapts an ActiveX signing control, borrowed from a Form1 instance, to the CommonCA contract.
 * Each native method selects a certificate slot through SetCert, then reads a field, signs,
 * verifies, encrypts or decrypts, and turns the control's status values into the base class's
 * numeric or string results. Nearly every call goes through the shared axJITDSign2 field, so
 * CAInit or CheckCert must run first, and CAClose clears it again. Most failures are logged
 * through ShowLog and reported as 0, "0" or an empty string rather than thrown. EpClientObj and
 * EpClientJS emit the matching browser-side object tags and JavaScript, which repeat the same
 * SetCert-then-read sequences against the page's JITDSignOcx element.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;

namespace NorvoBex.JXCA
{
    class JXCAImp : CommonCA
    {
        /// <summary>
        /// Returns the ProgIDS array itself rather than a copy, so a caller that changes an element
        /// changes what every later call returns.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Holds the Form1 created by CAInit or CheckCert; only its axJITDSign2 control is used,
        /// and it is replaced on each CAInit call.
        /// </summary>
        private Form1 frm;

        /// <summary>
        /// Shared by every certificate method. It stays null until CAInit or CheckCert runs and is
        /// nulled by CAClose. Except for CheckCert and the soft-certificate branch of GetEncryptSK,
        /// no method recreates it, so calls made while it is null throw and end in that method's
        /// failure value.
        /// </summary>
        public AxJITDSIGNLib_JXCA.AxJITDSign axJITDSign2;

        public override int CAType()
        {
            return 12;
        }

        private string[] ProgIDS = { "iWebPDF.PDFReader", "JITCERTTOOLKITS.JITCertToolkitsCtrl.1" };


        /// <summary>
        /// Treats the item-0 DN text as belonging to an organisation when it contains "O=". For
        /// example, "C=CN, O=Acme, CN=Bob" gives false and "C=CN, CN=Bob" gives true. There is no
        /// try/catch, so a null control or COM error reaches the caller. It makes no SetCert call
        /// of its own; GetCertUnitName calls it right after one.
        /// </summary>
        public override bool IsPersionalKey()
        {
            if (axJITDSign2.GetCertInfo("SC", 0, "").ToString().Contains("O="))
            {
                return false;
            }
            else
            {
                return true;
            }
      
        }
        /// <summary>
        /// The CAType argument is not read. Each call builds a new Form1 and takes its control,
        /// returning 1 on success and 0 after logging any exception.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                frm = new Form1();
                axJITDSign2 = frm.axJITDSign2;
                return 1;

            }
            catch (Exception e)
            {
                ShowLog("JXCA驱动初始化异常：" + e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops only the control reference; frm keeps the form. Later calls then depend on CAInit
        /// or CheckCert being run again.
        /// </summary>
        public override void CAClose()
        {
            axJITDSign2 = null;
        }

        /// <summary>
        /// None of the three parameters is read. SetCert returns 0 when the "SC" certificate
        /// matching the fixed issuer DN is selected, and 0 maps to the result 1. Any non-zero
        /// status maps to 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {

                // Called before SetCert here, and in the same order in the client-side
                // InitClientCert and Encrypt functions.
                axJITDSign2.SetCertChooseType(1);
                if (!Convert.ToBoolean(axJITDSign2.SetCert("SC", "", "", "", "C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA", "")))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                ShowLog("JXCA证书初始化异常：" + e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Selects the "SC" slot with the same fixed issuer DN as CertInit, then returns item 2 of
        /// that slot. A non-zero SetCert status or an exception gives "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (!Convert.ToBoolean(axJITDSign2.SetCert("SC", "", "", "", "C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA", "")))
                {
                    return axJITDSign2.GetCertInfo("SC", 2, "").ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                ShowLog("JXCA证书获取序列号异常：" + e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Selects the "SC" slot, then cuts a name out of the item-0 DN text. For organisation keys
        /// it takes the O value; otherwise it takes everything after CN=. A selection failure or
        /// exception yields "".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (!Convert.ToBoolean(axJITDSign2.SetCert("SC", "", "", "", "C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA", "")))
                {
                    object WS = axJITDSign2.GetCertInfo("SC", 0, "");
                    if (!IsPersionalKey())
                    {
                        // For "C=CN, O=Acme, OU=X, CN=Bob", IndexOf("O=") is 5, so pos is 7.
                        // Substring(7) is "Acme, OU=X, CN=Bob", and the first comma-split piece is
                        // "Acme".
                        int pos = (WS.ToString().IndexOf("O=")) + 2;
                        string content = WS.ToString().Substring(pos).Split(',')[0];
                        return content;
                    }
                    else
                    {
                        // Unlike the organisation branch, no comma split is applied, so the result
                        // runs from just after "CN=" to the end of the DN text.
                        int pos = (WS.ToString().IndexOf("CN=")) + 3;
                        string content = WS.ToString().Substring(pos);
                        return content;
                    }
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                ShowLog("JXCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Reads item 6 of the "SC" slot directly, with no preceding SetCert call.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return axJITDSign2.GetCertInfo("SC", 6, "").ToString();
            }
            catch (Exception e)
            {
                ShowLog("JXCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the same fixed issuer string as the client-side Bfjg function for every WhichDN
        /// value; the return of a constant cannot throw.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return "CN = JXCA OU = JiangXi Certificate Authority O = JiangXi Information Center L = NanChang S = JiangXi C = CN";
            }
            catch (Exception e)
            {
                ShowLog("JXCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns item 8 of the "SC" slot after selecting it. The client-side SignCert function
        /// returns the same item.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (!Convert.ToBoolean(axJITDSign2.SetCert("SC", "", "", "", "C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA", "")))
                {
                    return axJITDSign2.GetCertInfo("SC", 8, "").ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                ShowLog("JXCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// nDigest is not read. The control produces a detached signature over strData with an
        /// empty first argument, and DataVerify checks values in this form.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {

                if (!Convert.ToBoolean(axJITDSign2.SetCert("SC", "", "", "", "C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA", "")))
                {
                    return axJITDSign2.DetachSign("", strData).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                // The log entry includes the full text that was being signed.
                ShowLog("JXCA签名异常：" + e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Only StrDs and strOrgData are used; the certificate, digest, address, port and server
        /// flag are ignored. The control's status "0" is reported as "1" (verified), while any
        /// other status or an exception gives "0". The control takes the signature first and the
        /// data second.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {

                if (axJITDSign2.VerifyDetachedSign(StrDs, strOrgData).ToString().Equals("0"))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception e)
            {
                ShowLog("JXCA验签异常：" + e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }



        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                return "0";
            }
            catch (Exception)
            {
                return "1";
            }
        }

        /// <summary>
        /// Does for the "DC" slot what GetCertConext does for "SC": select it, then return item 8.
        /// The hardware branch of GetEncryptSK uses this value as the recipient certificate.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (!Convert.ToBoolean(axJITDSign2.SetCert("DC", "", "", "", "C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA", "")))
                {
                    return axJITDSign2.GetCertInfo("DC", 8, "").ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                ShowLog("JXCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses the recipient by whether strCertPath names an existing file. If it does, the
        /// file's certificate is used; otherwise the key's own "DC" certificate is used. Either way
        /// the text is loaded into the "EC" slot and EncryptEnvelop produces the result. Any
        /// failure returns "".
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string rtn;
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tJXCA使用软证书加密");
                // Removing the PEM markers and all CR/LF leaves the Base64 body as one line. For
                // example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAAAA\r\n-----END
                // CERTIFICATE-----" becomes "MIIBAAAA", which is passed as the last SetCert
                // argument.
                string sCerCon = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                sCerCon = sCerCon.Replace("\r", "");
                sCerCon = sCerCon.Replace("\n", "");
                try
                {
                    // Only this branch initialises the control on demand. CAInit ignores its
                    // argument, so -1 has no effect on the result.
                    if (axJITDSign2 == null)
                    {
                        CAInit(-1);
                    }
                    // A non-zero status means the file's certificate was not loaded into "EC", so
                    // nothing is encrypted.
                    if (axJITDSign2.SetCert("EC", "", "", "", "", sCerCon) != 0)
                    {
                        return "";
                    }
                    rtn = axJITDSign2.EncryptEnvelop("", strData).ToString();
                }
                catch (Exception e)
                {
                    ShowLog("JXCA证书公钥加密异常：" + e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tJXCA使用CA锁加密");
                try
                {
                    // The return value of the "DC" SetCert call is not tested here; the later "EC"
                    // SetCert status decides whether encryption goes ahead. If the control is
                    // null, the first call throws and the catch returns "".
                    axJITDSign2.SetCertChooseType(1);
                    axJITDSign2.SetCert("DC", "", "", "", "", "");
                    object pubkey = axJITDSign2.GetCertInfo("DC", 8, "");
                    if (axJITDSign2.SetCert("EC", "", "", "", "", pubkey.ToString()) != 0) return "";
                    rtn = axJITDSign2.EncryptEnvelop("", strData).ToString();
                }
                catch (Exception e)
                {
                    ShowLog("JXCA读Key加密异常：" + e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            // Reached only after EncryptEnvelop has assigned rtn in one of the two branches, since
            // every other path returns early.
            return rtn;
        }

        /// <summary>
        /// Decryption takes two steps: DecryptEnvelop reports a status, and the plaintext is then
        /// fetched with GetData from the same control. Only the status "0" leads to GetData; any
        /// other status is logged and returns "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (axJITDSign2.DecryptEnvelop(strData).ToString().Equals("0"))
                {
                    return axJITDSign2.GetData();
                }
                else
                {
                    ShowLog("解密失败！！！");
                    return "";
                }

            }
            catch (Exception e)
            {
                ShowLog("JXCA数据解密异常：" + e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }



        /// <summary>
        /// Builds the client-side EpCaObj prototype methods plus the helper ReadSealInfo as one
        /// JavaScript line each. The two branches define the same functions.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strBldRnt = new StringBuilder();
            // When UseCustomLayOut is set, the functions only return their values. In the other
            // branch, most of them also write the value into page elements whose ids contain the
            // literal token [PID].
            if (UseCustomLayOut)
            {
                // SetCert returns 0 on success, so a falsy status gives true; any thrown error is
                // passed to ThrowEx.
                strBldRnt.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('JITDSignOcx').SetCertChooseType(1);if($$('JITDSignOcx').SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){return false;}else{return true;} }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var eng = $$('JITDSignOcx');if(!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){return eng.getCertInfo('SC', 2, '').toLowerCase();} }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Picks the O or CN value from the DN. For "C=CN, O=Acme, OU=GGZY01, CN=Bob",
                // 'OU=GGZY' and 'O=' are both present, so GetValue(..., 'O=', '') returns "Acme".
                // A DN without the GGZY marker but containing 'GTZY!FR个人' or '管理员' returns the CN
                // value instead.
                strBldRnt.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var OrgDN = this.GetOrgDN();var DN = '';if (OrgDN.indexOf('OU=GGZY') >= 0) {if (OrgDN.indexOf('O=') >= 0) {DN = this.GetValue(OrgDN, 'O=','');}else {DN = this.GetValue(OrgDN, 'CN=', '');}}else {if (OrgDN.indexOf('GTZY!FR个人') >= 0) {DN = this.GetValue(OrgDN, 'CN=', '');}else {if (OrgDN.indexOf('管理员') >= 0) {DN = this.GetValue(OrgDN, 'CN=', '');}else {DN = this.GetValue(OrgDN, 'O=', '');}}}return DN;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                // Mirrors ClientSignCertCN with a second value. For the GGZY example with O
                // present it returns the CN value "Bob". Without O, it returns the first OU value
                // that does not contain 'GGZY'.
                strBldRnt.AppendLine("EpCaObj.prototype.ClientSignCertCN2 =function () {try{ var OrgDN = this.GetOrgDN();var OU = '';if (OrgDN.indexOf('OU=GGZY') >= 0) {if (OrgDN.indexOf('O=') >= 0) {OU = this.GetValue(OrgDN, 'CN=','');}else {OU = this.GetValue(OrgDN, 'OU=', 'GGZY');}}else {if (OrgDN.indexOf('GTZY!FR个人') >= 0) {OU = this.GetValue(OrgDN, 'OU=', 'GTZY');}else {if (OrgDN.indexOf('管理员') >= 0) {OU = this.GetValue(OrgDN, 'OU=', 'GTZY');}else {OU = this.GetValue(OrgDN, 'CN=','');}}}return OU;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.SignCert = function () {try{var eng = $$('JITDSignOcx');if(!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){ return eng.getCertInfo('SC', 8, '');}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                // Besides returning item 8 of the "DC" slot, it assigns the same value to the
                // global EncSn.
                strBldRnt.AppendLine("EpCaObj.prototype.EncCert = function () {try{ if(!$$('JITDSignOcx').SetCert('DC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){EncSn=$$('JITDSignOcx').getCertInfo('DC', 8, '');return $$('JITDSignOcx').getCertInfo('DC', 8, '');}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // Reads from the pExt object emitted by EpClientObj, rather than from JITDSignOcx.
                strBldRnt.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var eng = $$('JITDSignOcx'); return eng.getCertInfo('SC', 6, '');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The SetCert status is not tested before DetachSign, unlike in SignCert or
                // GetOrgDN.
                strBldRnt.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { var eng;try{eng = $$('JITDSignOcx');eng.SetCert('SC','','','','C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '');return eng.DetachSign('', OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('JITDSignOcx').VerifyDetachedSign(SinInfo,OrgData) == '0';}catch(ex){ThrowEx('数据验签出现异常!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {var eng;try{eng = $$('JITDSignOcx');eng.SetCertChooseType(1); eng.SetCert('DC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '');var certCon = eng.getCertInfo('DC', 8, '');eng.SetCert('EC', '', '', '', '', certCon);return eng.EncryptEnvelop('', OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // rtn is declared with var inside try, so it is hoisted and still readable in
                // catch, where one specific return code gets its own message. A non-zero status is
                // turned into a thrown Error carrying that status.
                strBldRnt.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('JITDSignOcx').DecryptEnvelop(JiaMiData);if(rtn==0){return $$('JITDSignOcx').GetData()}else{throw(new Error(-1,rtn));}}catch(ex){if(rtn==\"-10101022\") ThrowEx('解密使用的CA锁可能与生成文件的CA锁不一致！'); else ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                strBldRnt.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = JXCA OU = JiangXi Certificate Authority O = JiangXi Information Center L = NanChang S = JiangXi C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // With xh set to -1, every seal is read; otherwise only index xh is read. Each
                // entry becomes "n-name@@@data|||", with the first 65 characters of ImgValue
                // dropped before the decode and re-encode. One seal named "A" with data "xyz"
                // gives "1-A@@@xyz|||" (12 characters, more than 10), which is trimmed to
                // "1-A@@@xyz". Short results give "".
                strBldRnt.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                strBldRnt.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(6, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                // Splits the DN on ', ' and returns the text after '=' in the first OU component
                // that contains GGZY, or GTZY when the DN lacks 'OU=GGZY'. If none matches, it
                // returns ''.
                strBldRnt.AppendLine("EpCaObj.prototype.GetCertOU = function () {try{  var OrgDN = this.GetOrgDN();var OU = '';if (OrgDN.indexOf('OU=GGZY') >= 0) {var strs = new Array();strs = OrgDN.split(', ');for (i = 0; i < strs.length ; i++) {if (strs[i].toUpperCase().indexOf('OU=') >= 0 && strs[i].toUpperCase().indexOf('GGZY') >= 0) {OU = strs[i].split('=')[1];break;} }}else {var strs = new Array();strs = OrgDN.split(', ');for (i = 0; i < strs.length ; i++) {if (strs[i].toUpperCase().indexOf('OU=') >= 0 && strs[i].toUpperCase().indexOf('GTZY') >= 0) {OU = strs[i].split('=')[1]; break;}}}return OU;}catch(ex){ThrowEx('读取证书OU信息出现异常，请检查锁是否插好!');}}");
                // The comparison upper-cases each component but not Item, so callers pass
                // upper-case keys. For "C=CN, OU=GGZY01, OU=Dept" with Item 'OU=' and Exclude
                // 'GGZY', the first match is skipped and "Dept" is returned. If nothing matches,
                // it shows an alert and returns ''.
                strBldRnt.AppendLine("EpCaObj.prototype.GetValue = function (OrgDN, Item,Exclude) {var strs= new Array(); strs=OrgDN.split(', '); for (i = 0; i < strs.length ; i++) {if (strs[i].toUpperCase().indexOf(Item) >= 0) {var rtn = strs[i].split('=')[1];if (Exclude != '' && rtn.indexOf(Exclude) >= 0) {continue;}return rtn;} }alert('证书格式不正确！！'); return '';}");
                // Returns '' when the "SC" selection fails, so the callers above see no markers
                // and fall through to their final branch.
                strBldRnt.AppendLine("EpCaObj.prototype.GetOrgDN = function () {var eng = $$('JITDSignOcx');var OrgDN ='';if (!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){OrgDN = eng.getCertInfo('SC', 0, '');}return OrgDN;}");
            }
            else
            {
                // Same function set as above. Here SignData, SignCert, EncCert, DeviceNum,
                // QianZhangInfo, CertYouXiaoQi, CertSubjectKeyID and the CN functions also store
                // their value in the matching [PID] element.
                strBldRnt.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('JITDSignOcx').SetCertChooseType(1);if($$('JITDSignOcx').SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){return false;}else{return true;} }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var eng = $$('JITDSignOcx');if(!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){var rtn = eng.getCertInfo('SC', 2, '').toLowerCase();$$('[PID]SN').value = rtn; return rtn;} }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var OrgDN = this.GetOrgDN();var DN = '';if (OrgDN.indexOf('OU=GGZY') >= 0) {if (OrgDN.indexOf('O=') >= 0) {DN = this.GetValue(OrgDN, 'O=','');}else {DN = this.GetValue(OrgDN, 'CN=', '');}}else {if (OrgDN.indexOf('GTZY!FR个人') >= 0) {DN = this.GetValue(OrgDN, 'CN=', '');}else {if (OrgDN.indexOf('管理员') >= 0) {DN = this.GetValue(OrgDN, 'CN=', '');}else {DN = this.GetValue(OrgDN, 'O=', '');}}}$$('[PID]CN').value = DN;return DN;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.ClientSignCertCN2 =function () {try{ var OrgDN = this.GetOrgDN();var OU = '';if (OrgDN.indexOf('OU=GGZY') >= 0) {if (OrgDN.indexOf('O=') >= 0) {OU = this.GetValue(OrgDN, 'CN=','');}else {OU = this.GetValue(OrgDN, 'OU=', 'GGZY');}}else {if (OrgDN.indexOf('GTZY!FR个人') >= 0) {OU = this.GetValue(OrgDN, 'OU=', 'GTZY');}else {if (OrgDN.indexOf('管理员') >= 0) {OU = this.GetValue(OrgDN, 'OU=', 'GTZY');}else {OU = this.GetValue(OrgDN, 'CN=','');}}}$$('[PID]CN').value = OU;return OU;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.SignCert = function () {try{var eng = $$('JITDSignOcx');if(!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){ var rtn = eng.getCertInfo('SC', 8, ''); $$('[PID]PublicKey').value=rtn;return rtn; }}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.EncCert = function () {try{ if(!$$('JITDSignOcx').SetCert('DC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){EncSn=$$('JITDSignOcx').getCertInfo('DC', 8, '');var rtn = $$('JITDSignOcx').getCertInfo('DC', 8, ''); $$('[PID]EPublicKey').value=rtn; return rtn ;}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn ='';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var eng = $$('JITDSignOcx'); var rtn = eng.getCertInfo('SC', 6, '');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // OrgData is written to its field before the try, so that write happens even if
                // signing later throws.
                strBldRnt.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { $$('[PID]OrgData').value=OrgData;var eng;try{eng = $$('JITDSignOcx');eng.SetCert('SC','','','','C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '');var rtn = eng.DetachSign('', OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('JITDSignOcx').VerifyDetachedSign(SinInfo,OrgData) == '0';}catch(ex){ThrowEx('数据验签出现异常!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {var eng;try{eng = $$('JITDSignOcx');eng.SetCertChooseType(1); eng.SetCert('DC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '');var certCon = eng.getCertInfo('DC', 8, '');eng.SetCert('EC', '', '', '', '', certCon);return eng.EncryptEnvelop('', OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('JITDSignOcx').DecryptEnvelop(JiaMiData);if(rtn==0){return $$('JITDSignOcx').GetData()}else{throw(new Error(-1,rtn));}}catch(ex){if(rtn==\"-10101022\") ThrowEx('解密使用的CA锁可能与生成文件的CA锁不一致！'); else ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                strBldRnt.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = JXCA OU = JiangXi Certificate Authority O = JiangXi Information Center L = NanChang S = JiangXi C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                strBldRnt.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(6, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.GetCertOU = function () {try{  var OrgDN = this.GetOrgDN();var OU = '';if (OrgDN.indexOf('OU=GGZY') >= 0) {var strs = new Array();strs = OrgDN.split(', ');for (i = 0; i < strs.length ; i++) {if (strs[i].toUpperCase().indexOf('OU=') >= 0 && strs[i].toUpperCase().indexOf('GGZY') >= 0) {OU = strs[i].split('=')[1];break;} }}else {var strs = new Array();strs = OrgDN.split(', ');for (i = 0; i < strs.length ; i++) {if (strs[i].toUpperCase().indexOf('OU=') >= 0 && strs[i].toUpperCase().indexOf('GTZY') >= 0) {OU = strs[i].split('=')[1]; break;}}}return OU;}catch(ex){ThrowEx('读取证书OU信息出现异常，请检查锁是否插好!');}}");
                strBldRnt.AppendLine("EpCaObj.prototype.GetValue = function (OrgDN, Item,Exclude) {var strs= new Array(); strs=OrgDN.split(', '); for (i = 0; i < strs.length ; i++) {if (strs[i].toUpperCase().indexOf(Item) >= 0) {var rtn = strs[i].split('=')[1];if (Exclude != '' && rtn.indexOf(Exclude) >= 0) {continue;}return rtn;} }alert('证书格式不正确！！'); return '';}");
                strBldRnt.AppendLine("EpCaObj.prototype.GetOrgDN = function () {var eng = $$('JITDSignOcx');var OrgDN ='';if (!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){OrgDN = eng.getCertInfo('SC', 0, '');}return OrgDN;}");
            }
            return strBldRnt;
        }
        /// <summary>
        /// Emits three zero-size object tags whose ids (JITDSignOcx, pObj, pExt) are the names the
        /// generated JavaScript looks up.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strBldRnt = new StringBuilder();
            strBldRnt.AppendLine("<object classid='clsid:06CA9432-D9BD-4867-8475-770B131E1759' width='0' height='0' id='JITDSignOcx'></object>");
            strBldRnt.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            strBldRnt.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return strBldRnt;
        }
        public override string EpClientAxdName()
        {
            return "";
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            StringBuilder strBldRnt = new StringBuilder();
            return strBldRnt;
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Hosts a new DocEdit ActiveX control in a hidden Form; it is added between BeginInit and
        /// EndInit so the control is created before CheckUserPin is called. The control's result 1
        /// maps to 1, any other value maps to 0, and an exception maps to 2.
        /// </summary>
        public override int CheckUserPin(String strPwd)
        {
            try
            {
                AxIWEBOALib.AxDocEdit vaxDocEdit = new AxIWEBOALib.AxDocEdit();
                Form vForm = new Form();
                ((System.ComponentModel.ISupportInitialize)vaxDocEdit).BeginInit();
                vForm.Controls.Add((Control)vaxDocEdit);
                ((System.ComponentModel.ISupportInitialize)vaxDocEdit).EndInit();
                if (vaxDocEdit.CheckUserPin(6, strPwd, "") == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                ShowLog("JXCA驱动密码校验失败："+ e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
        }


        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Hosts a fresh signature-portal control in a hidden Form in the same way, turns off its
        /// internal messages, and then reads the key serial number.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxiSignaturePortalLib.AxiSignaturePortal axiSignaturePortal1 = null;
            try
            {
                axiSignaturePortal1 = new AxiSignaturePortalLib.AxiSignaturePortal();
                ((System.ComponentModel.ISupportInitialize)(axiSignaturePortal1)).BeginInit();
                Form instanceForm = new Form();
                instanceForm.Controls.Add(axiSignaturePortal1);
                ((System.ComponentModel.ISupportInitialize)(axiSignaturePortal1)).EndInit();
                axiSignaturePortal1.WebShowInternalMsg(false);
                return axiSignaturePortal1.WebGetKeySn();
            }
            catch (Exception e)
            {
                ShowLog("JXCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "JXCA错误堆栈为：" + e.StackTrace);
                // Unlike the other methods, this one rethrows after logging, so callers must
                // handle the failure themselves.
                throw e;
            }finally{
                // Runs on both success and failure, so each call disposes the control it created.
                if (axiSignaturePortal1 != null)
                {
                    axiSignaturePortal1.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates the form and control itself when the field is null, so it can run without
        /// CAInit. It returns "1" only when the "SC" slot is selected and its DN contains "OU=GGZY"
        /// or "GTZY!FR". Every other outcome, exceptions included, returns "0".
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                if (axJITDSign2 == null)
                {
                    frm = new Form1();
                    axJITDSign2 = frm.axJITDSign2;
                }
                axJITDSign2.SetCertChooseType(1);
                if (!Convert.ToBoolean(axJITDSign2.SetCert("SC", "", "", "", "C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA", "")))
                {
                    string st= axJITDSign2.GetCertInfo("SC", 0, "").ToString();
                    if (st.Contains("OU=GGZY") || st.Contains("GTZY!FR"))
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception)
            {
                return "0";
            }

        }


        /// <summary>
        /// Returns a new dictionary with three fixed Base64 strings, keyed by labels for original
        /// data, public key and signature value. Each call builds a fresh instance.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> w = new Dictionary<string, string>();
            w.Add("数据原文", "MQ==");
            w.Add("数据公钥", "MIIDVjCCAr+gAwIBAgIQcaJTbgBpBhfQ7vwe7EWqejANBgkqhkiG9w0BAQUFADCBjjELMAkGA1UEBhMCQ04xEDAOBgNVBAgMB0ppYW5nWGkxETAPBgNVBAcMCE5hbkNoYW5nMSMwIQYDVQQKDBpKaWFuZ1hpIEluZm9ybWF0aW9uIENlbnRlcjEmMCQGA1UECwwdSmlhbmdYaSBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAMMBEpYQ0EwHhcNMTcwNjI2MDIyNzUzWhcNMTgwNjI2MDIyNzUzWjB8MQswCQYDVQQGEwJDTjESMBAGA1UECAwJ5rGf6KW/55yBMRIwEAYDVQQHDAnljZfmmIzluIIxFTATBgNVBAoMDOWNleS9jeWQjeensDEQMA4GA1UECwwHR0daWTAwMTEcMBoGA1UEAwwT5L+h55So5Luj56CB6K+B5Y+3MTCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAwATzoeOhUWXxAO3OJz4pV16SPOc2308iPU8uzBAZcccFJxvAOQr5iVVE71Js2FRWEqHCnNPxxmxozskGXMQrbgjvMqbIjHUZXhw+t0DJUbS53IKZ+TRF+kCAkPLu6LbOkZPScRjgves4Q95thx6KvR06205U8qoQ/Wjx92WIqZUCAwEAAaOBxTCBwjAfBgNVHSMEGDAWgBTBjC/eykbmT/JegG7q/aeJgcR7jzBwBgNVHR8EaTBnMESgQqBApD4wPDELMAkGA1UEBhMCQ04xDDAKBgNVBAoMA0pJVDEQMA4GA1UECwwHQUREMkNSTDENMAsGA1UEAwwEY3JsMDAfoB2gG4YZaHR0cDovLzEyNy4wLjAuMS9jcmwwLmNybDAOBgNVHQ8BAf8EBAMCBsAwHQYDVR0OBBYEFOKjPYBtObvq3ebpHQ3A7Td83yZmMA0GCSqGSIb3DQEBBQUAA4GBAK/G6SeLQJ0mXMM+WpdSsK6oQz1FUqpOKMm0QkYLrPvxpTklAT9wz7pq/xammd0EQk+gWBGuMobPDbMYvtU6GoviUtfby+ddYYZZsCVWwWfQ3rkNKU9K+gySUd6YHw1gR+liwWj7N9T1PgWqyvEYoRZxU1TylnXH6WN5VX6jD8F+");
            w.Add("数据签名值", "MIIE3AYJKoZIhvcNAQcCoIIEzTCCBMkCAQExCzAJBgUrDgMCGgUAMAsGCSqGSIb3DQEHAaCCA1owggNWMIICv6ADAgECAhBxolNuAGkGF9Du/B7sRap6MA0GCSqGSIb3DQEBBQUAMIGOMQswCQYDVQQGEwJDTjEQMA4GA1UECAwHSmlhbmdYaTERMA8GA1UEBwwITmFuQ2hhbmcxIzAhBgNVBAoMGkppYW5nWGkgSW5mb3JtYXRpb24gQ2VudGVyMSYwJAYDVQQLDB1KaWFuZ1hpIENlcnRpZmljYXRlIEF1dGhvcml0eTENMAsGA1UEAwwESlhDQTAeFw0xNzA2MjYwMjI3NTNaFw0xODA2MjYwMjI3NTNaMHwxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsZ/opb/nnIExEjAQBgNVBAcMCeWNl+aYjOW4gjEVMBMGA1UECgwM5Y2V5L2N5ZCN56ewMRAwDgYDVQQLDAdHR1pZMDAxMRwwGgYDVQQDDBPkv6HnlKjku6PnoIHor4Hlj7cxMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDABPOh46FRZfEA7c4nPilXXpI85zbfTyI9Ty7MEBlxxwUnG8A5CvmJVUTvUmzYVFYSocKc0/HGbGjOyQZcxCtuCO8ypsiMdRleHD63QMlRtLncgpn5NEX6QICQ8u7ots6Rk9JxGOC96zhD3m2HHoq9HTrbTlTyqhD9aPH3ZYiplQIDAQABo4HFMIHCMB8GA1UdIwQYMBaAFMGML97KRuZP8l6Abur9p4mBxHuPMHAGA1UdHwRpMGcwRKBCoECkPjA8MQswCQYDVQQGEwJDTjEMMAoGA1UECgwDSklUMRAwDgYDVQQLDAdBREQyQ1JMMQ0wCwYDVQQDDARjcmwwMB+gHaAbhhlodHRwOi8vMTI3LjAuMC4xL2NybDAuY3JsMA4GA1UdDwEB/wQEAwIGwDAdBgNVHQ4EFgQU4qM9gG05u+rd5ukdDcDtN3zfJmYwDQYJKoZIhvcNAQEFBQADgYEAr8bpJ4tAnSZcwz5al1KwrqhDPUVSqk4oybRCRgus+/GlOSUBP3DPumr/FqaZ3QRCT6BYEa4yhs8Nsxi+1Toai+JS19vL511hhlmwJVbBZ9DeuQ0pT0r6DJJR3pgfDWBH6WLBaPs31PU+BarK8RihFnFTVPKWdcfpY3lVfqMPwX4xggFKMIIBRgIBATCBozCBjjELMAkGA1UEBhMCQ04xEDAOBgNVBAgMB0ppYW5nWGkxETAPBgNVBAcMCE5hbkNoYW5nMSMwIQYDVQQKDBpKaWFuZ1hpIEluZm9ybWF0aW9uIENlbnRlcjEmMCQGA1UECwwdSmlhbmdYaSBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAMMBEpYQ0ECEHGiU24AaQYX0O78HuxFqnowCQYFKw4DAhoFADANBgkqhkiG9w0BAQEFAASBgHkI4nhEPghdpC9zXijq0NrChiMPbrMv8epGihfUQLCJIJ4XExGnogGGvmPEhGtSc7atITx2nxjsDAtxFkBzUIGE5wY6KGTV34Q8ldAXwzly0UFm6S+futPdHUW7ERHU8Gx/RBbQ0oVxPRmo+Y29OX5mAepsThzGwKraofIJ8lAY");
            return w;
        }
    }
}
