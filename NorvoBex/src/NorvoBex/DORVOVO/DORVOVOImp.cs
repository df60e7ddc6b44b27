/*
 * Wraps a certificate ActiveX control behind the CommonCA contract. CAInit creates a hidden form
 * and keeps its control in a static field. CertInit opens the default certificate and caches its
 * subject CN. The certificate, signing, verifying and encryption methods then call that control,
 * most of them first refilling the cached CN when it is empty. Most of these operations catch
 * exceptions, log them with WriteLog and return a failure value instead of throwing. The class
 * also emits the browser-side JavaScript and object tags that drive the same control from a web
 * page.
 */
using System;
using AxAXSECURITYLib.JL;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using AXSecurityLib;
using System.Text;
using System.IO;

namespace NorvoBex.DORVOVO
{
    /// <summary>
    /// The control lives in static fields, so there is one per process, while the cached CN in
    /// Theme belongs to each instance.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class DORVOVOImp : CommonCA
    {
        /// <summary>
        /// Shared by every instance: CAInit sets it from the form's control and CAClose sets it to
        /// null. After CAClose, any call that reaches it throws NullReferenceException, which the
        /// surrounding try blocks log and turn into their failure value.
        /// </summary>
        static AxAXSecurity AXSecurity;
        /// <summary>
        /// Holds the subject CN segment of the current certificate with its 'CN=' prefix kept, e.g.
        /// 'CN=abc@Dept'. Empty means it has not been read yet or no CN was found, and methods that
        /// see it empty call GetCN. Only GetCN assigns it, and CertInit calls GetCN after each
        /// successful open.
        /// </summary>
        string Theme = "";
        /// <summary>
        /// Two empty entries. GetProgID hands out this same array rather than a copy, so a caller
        /// that writes into it changes what later calls return.
        /// </summary>
        private string[] ProgIDS = new string[2] { "", "" };
        /// <summary>
        /// Keeps the form that owns the control. CAClose clears only AXSecurity, so this reference
        /// stays set.
        /// </summary>
        static JLFrm frm;
        /// <summary>
        /// 获取CA厂家
        /// </summary>
        /// <returns>CA类型</returns>
        public override int CAType()
        {
            // Fixed identifier 40, returned for any state.
            return 40;
        }
        /// <summary>
        /// 得到证书编号
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        #region CA初始化及关闭
        /// <summary> 
        /// 初始化CA所需资源,系统启动时调用一次
        /// </summary>
        /// <param name="CAType">CA类型</param>
        /// <returns>Success返回1，Error返回0</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Any exception from creating the form or reading its control goes to the catch,
                // returns 0 and leaves AXSecurity unchanged.
                frm = new JLFrm();
                AXSecurity = frm.axAXSecurity1;
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLCA驱动初始化异常：" + ex.Message + Environment.NewLine + "JLCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// 释放系统所占的CA组件
        /// </summary>
        public override void CAClose()
        {

            AXSecurity = null;

        }

        /// <summary>
        /// 证书及介质初始化
        /// </summary>
        /// <param name="CertType">证书类型，支持1，2，3</param>
        /// <param name="szSignCert">证书验证码</param>
        /// <param name="szEncCert">加密证书验证码</param>
        /// <returns>Success返回1，Error返回0</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // All three parameters are ignored and the control is opened with fixed arguments.
                // Only a successful open refreshes the cached CN, so a failed open returns 0
                // without logging and leaves Theme as it was.
                if (AXSecurity.OpenCert(0, "", 1))
                {
                    GetCN();
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLCA证书初始化异常：" + ex.Message + Environment.NewLine + "JLCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 初始化CN
        /// </summary>
        public void GetCN()
        {
            // Keeps the DN text from 'CN=' up to the next comma or the end. For 'O=Org,
            // CN=abc@Dept, C=XX' the slice from 'CN=' is 'CN=abc@Dept, C=XX', its comma is at 11,
            // so Theme becomes 'CN=abc@Dept'. There is no try here, so a null control or a null DN
            // throws to the caller.
            string tempdn = AXSecurity.GetCertInfo(1, "");
            int start = tempdn.IndexOf("CN=");
            // With no 'CN=' the cache is reset to empty, so the next method that needs it calls
            // GetCN again.
            if (start < 0) { Theme = ""; return; }
            string tempdn2 = tempdn.Substring(start, tempdn.Length - start);
            int end = tempdn2.IndexOf(",");
            // No comma means CN is the last component, so the rest of the string is kept whole.
            if (end < 0) end = tempdn2.Length;
            Theme = tempdn2.Substring(0, end);
        }

        /// <summary>
        /// 获取证书序列号 
        /// </summary>
        /// <returns>证书序列号</returns>
        public override string GetCertSN()
        {
            try
            {
                // The certificate is reopened by the cached CN before the serial is read, so the
                // result does not depend on what the control had open before. The result of that
                // open is ignored.
                if (Theme == "") { GetCN(); }
                AXSecurity.OpenCert(1, Theme, 1);
                return AXSecurity.GetCertInfo(2, "").ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "JLCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns>证书单位名称</returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (Theme == "") { GetCN(); }
                if (Theme.Contains("@"))
                {
                    // Theme still carries 'CN=', so the prefix is cut first. With '@' present, the
                    // text between the first and any second '@' is returned: 'CN=abc@Dept' gives
                    // 'Dept', and 'CN=a@b@c' gives 'b'.
                    return Theme.Substring(Theme.IndexOf("CN=") + 3, Theme.Length - Theme.IndexOf("CN=") - 3).Split('@')[1];
                }
                else
                {
                    // Without '@' the whole CN value is returned. If Theme is still empty after
                    // GetCN, IndexOf gives -1 and Substring(2, -2) throws, so the catch returns
                    // ''.
                    return Theme.Substring(Theme.IndexOf("CN=") + 3, Theme.Length - Theme.IndexOf("CN=") - 3);
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "JLCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>证书有效期yyyy/MM/dd HH:mm:ss</returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Nothing is reopened by Theme here, so this reports the end date of whatever
                // certificate the control has open, with a fixed ' 00:00:00' appended.
                return (AXSecurity.GetCertEndDate() + " 00:00:00").ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "JLCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书的颁发者信息
        /// </summary>
        /// <returns>证书的颁发者信息</returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is ignored, and the same fixed query is returned for any argument.
                return AXSecurity.GetCertInfo(3, "").ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "JLCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 从证书中获取签名证书Base64后的公钥
        /// </summary>
        /// <returns>Base64后的公钥</returns>
        public override string GetCertConext()
        {
            try
            {
                // Reads from the certificate currently open, without reopening it. SignData and
                // GetCertEncrypt both end by opening with the same arguments GetCertSN uses, so
                // after them this reads from that state.
                return AXSecurity.GetCertInfo(5, "");
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "JLCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 对数据进行签名
        /// </summary>
        /// <param name="strData">原文</param>
        /// <param name="nDigest">摘要算法：1md5，2sha1</param>
        /// <returns>签名值</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // nDigest is ignored, and the signer is chosen by the cached CN. After signing,
                // the certificate is opened again with the arguments GetCertSN uses. The signature
                // is returned even if that reopen fails.
                if (Theme == "") { GetCN(); }

                AXSecurity.SetSignerCert(1, Theme);
                string retstr = AXSecurity.SignString(strData, false);
                AXSecurity.OpenCert(1, Theme, 1);
                return retstr;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLCA签名异常：" + ex.Message + Environment.NewLine + "JLCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 对数据原文、签名证书进行验签
        /// </summary>
        /// <param name="strOrgData">原文数据</param>
        /// <param name="strCer">证书公钥</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">摘要算法：1：md5，2：sha1</param>
        /// <param name="strAddress">服务器ip</param>
        /// <param name="intPort">服务器端口</param>
        /// <param name="intSerVerify">是否使用服务器验签：0：不需要，1：需要</param>
        /// <returns>Success返回"1"，Error返回"0"</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)//服务端要求返回0，1
        {
            // Succeeds only if the control accepts StrDs and DataVerifyOnServer then returns '0';
            // the && skips the second check when the first fails. strCer reaches only the second
            // check, while nDigest, strAddress, intPort and intSerVerify are unused. The codes are
            // reversed between the two methods: here '1' means success.
            try
            {
                // 1.验签
                if (AXSecurity.VerifyString(StrDs, false, false, "") && DataVerifyOnServer(strOrgData, strCer, StrDs) == "0")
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
                WriteLog(LogLevel.Error, "JLCA验签异常：" + ex.Message + Environment.NewLine + "JLCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 服务端验签
        /// </summary>
        /// <param name="OrgDate">原文数据</param>
        /// <param name="Cer">证书公钥</param>
        /// <param name="Ds">签名值</param>
        /// <returns>Success返回"0"，Error返回"1"</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Detached is false, so the signed data is expected inside Ds and is read back
                // from SignedContent once the signature verifies.
                SignedMessage sm = new SignedMessage();
                sm.Detached = false;
                sm.CheckedCertificates = false;
                if (sm.VerifyString(Ds, ""))
                {
                    X509Certificate2 signcer = sm.SignerCertificate;
                    byte[] orgData = sm.SignedContent;
                    // Both checks must match for '0'. The thumbprint of Cer must equal the
                    // embedded signer's thumbprint, compared ignoring case. The embedded content,
                    // decoded with the system default code page, must equal OrgDate by ordinal,
                    // case-sensitive comparison.
                    string orgDataString = System.Text.Encoding.Default.GetString(orgData);
                    // Cer is turned into bytes with the system default code page before
                    // X509Certificate2 parses it, so it must be certificate text that constructor
                    // accepts in that form.
                    X509Certificate2 certer = new X509Certificate2(System.Text.Encoding.Default.GetBytes(Cer));
                    string certinfo = certer.Thumbprint;
                    string certinfo2 = signcer.Thumbprint;
                    if (certinfo.Equals(certinfo2, StringComparison.OrdinalIgnoreCase) && OrgDate.Equals(orgDataString))
                    {
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLCA服务器验签异常：" + ex.Message + Environment.NewLine + "JLCA错误堆栈为：" + ex.StackTrace);
                // Any parse or verify exception counts as a failed check and yields '1'.
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns>加密证书公钥，Error返回""</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                if (Theme == "") { GetCN(); }

                // Opens by the cached CN with third argument 2 instead of 1, and returns ''
                // straight away if that open fails. On success the key text is read, then the
                // certificate is reopened with argument 1, the state the other getters use; that
                // reopen's result is ignored.
                if (!AXSecurity.OpenCert(1, Theme, 2)) return "";
                string retStr = AXSecurity.GetCertInfo(5, "");
                AXSecurity.OpenCert(1, Theme, 1);
                return retStr;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "JLCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据原文+密钥加密
        /// </summary>
        /// <param name="strData">数据原文</param>
        /// <param name="strCertPath">密钥证书</param>
        /// <returns>Success返回加密后的数据，Error返回""</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            /*
             * begin cert等清除
             */
            if (File.Exists(strCertPath))
            {
                ShowLog("\tJLCA使用软证书加密");
                // Strips the PEM header and footer and then every CR and LF, leaving only the
                // Base64 body. For example, a three-line file 'BEGIN / AAAA / END' becomes 'AAAA'.
                // Reading the file happens before the try, so an I/O error propagates to the
                // caller.
                string dercert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                dercert = dercert.Replace("\r", "");
                dercert = dercert.Replace("\n", "");

                try
                {
                    // Clearing the control's certificate list first makes the file's certificate
                    // the only one added for this encryption.
                    AXSecurity.RemoveAllCertEncodes();
                    AXSecurity.AddCertEncode(dercert);
                    return AXSecurity.PubKeyEncryptString (strData);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JLCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "JLCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            // Reached when strCertPath names no existing file, including null or empty paths, for
            // which File.Exists returns false.
            ShowLog("\tJLCA使用CA锁加密");
            string retStr = "";
            try
            {
                if (Theme == "") { GetCN(); }

                // The recipient is picked by the cached CN; an exception here logs and returns ''.
                AXSecurity.AddRecipientCert(1, Theme);
                retStr = AXSecurity.EncryptString(strData);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLCA读Key加密异常：" + ex.Message + Environment.NewLine + "JLCA错误堆栈为：" + ex.StackTrace);
                return "";
            }


            return retStr;
        }



        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData">待解密数据</param>
        /// <returns>Success返回明文，Error返回""</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // No CN lookup or reopen happens first, so decryption runs against whatever state
                // the control is in.
                return AXSecurity.DecryptString(strData);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JLCA数据解密异常：" + ex.Message + Environment.NewLine + "JLCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        /// <summary>
        /// Builds script that defines methods on EpCaObj.prototype, each calling page objects found
        /// by $$ and reporting failures through ThrowEx. A page-level Theme is set by
        /// InitClientCert and passed to later OpenCert calls, so InitClientCert must run first.
        /// Unlike the server field, the script keeps only the text after 'CN=': for 'CN=abc@Dept,
        /// C=XX' it takes substring(3, 11), giving 'abc@Dept'.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // With UseCustomLayOut the methods only return values. The other branch also writes
            // each result into a page field whose id starts with the literal '[PID]' text, and its
            // InitClientCert has no try block.
            if (UseCustomLayOut)
            {
                #region 自定义内容
                sb.AppendLine("var Theme;");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ var ret=$$('AXSecurity').OpenCert(0,'',1);var temp=$$('AXSecurity').GetCertInfo(1,'');var start=temp.indexOf('CN='); var temp2=temp.substring(start,temp.length);var stop=temp2.indexOf(','); Theme=temp2.substring(3,stop);return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('AXSecurity').OpenCert(1,Theme,1);return $$('AXSecurity').GetCertInfo(2,'');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('AXSecurity').OpenCert(1,Theme,1);var temp=$$('AXSecurity').GetCertInfo(1,'');var start=temp.indexOf('CN='); var temp2=temp.substring(start,temp.length);var stop=temp2.indexOf(','); var rtn = temp2.substring(3,stop);if(rtn.indexOf('@')>0) return rtn.split('@')[1]; else return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{$$('AXSecurity').OpenCert(1,Theme,1);return $$('AXSecurity').GetCertInfo(5,'');}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{$$('AXSecurity').OpenCert(1,Theme,2);return $$('AXSecurity').GetCertInfo(5,''); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('BCCom').GetDeviceNum();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // CertSubjectKeyID returns an empty string in both branches.
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{return $$('BCCom').GetDeviceSealImg();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('AXSecurity').OpenCert(1,Theme,1);var date= $$('AXSecurity').GetCertEndDate();return date+' 00:00:00';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('AXSecurity').SetSignerCert(1,Theme);return $$('AXSecurity').SignString(OrgData,false );}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // VerifyData passes OrgData to the control as a separate argument and does not use
                // SingCerInfo.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('AXSecurity').VerifyString(SinInfo,false,true, OrgData);}catch(ex){ThrowEx('数据签名验证出现异常，请检查锁是否插好!')}}");
                // Encrypt adds the recipient with (0, ''), not by Theme as the server-side
                // GetEncryptSK does.
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('AXSecurity').AddRecipientCert(0,'');return  $$('AXSecurity').EncryptString(OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{return $$('AXSecurity').DecryptString(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('AXSecurity').GetCertInfo(3,'');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // CheckPin forwards 12, the PIN and a fixed provider name to the 'iWebOA' object.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(12, pwd, 'FEITIAN ePassNG RSA Cryptographic Service Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                #endregion
            }
            else
            {
                #region DEMO自带页面
                sb.AppendLine("var Theme;");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {var ret=$$('AXSecurity').OpenCert(0,'',1);var temp=$$('AXSecurity').GetCertInfo(1,'');var start=temp.indexOf('CN='); var temp2=temp.substring(start,temp.length);var stop=temp2.indexOf(','); Theme=temp2.substring(3,stop);return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('AXSecurity').OpenCert(1,Theme,1);var rtn= $$('AXSecurity').GetCertInfo(2,'');$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('AXSecurity').OpenCert(1,Theme,1);var temp=$$('AXSecurity').GetCertInfo(1,'');var start=temp.indexOf('CN='); var temp2=temp.substring(start,temp.length);var stop=temp2.indexOf(',');var rtn=''; if(temp2.indexOf('@')>0) rtn= temp2.substring(3,stop).split('@')[1]; else rtn= temp2.substring(3,stop); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{$$('AXSecurity').OpenCert(1,Theme,1);var rtn= $$('AXSecurity').GetCertInfo(5,'');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{$$('AXSecurity').OpenCert(1,Theme,2);var rtn= $$('AXSecurity').GetCertInfo(5,'');$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn= $$('BCCom').GetDeviceNum();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value= '';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn= $$('BCCom').GetDeviceSealImg();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('AXSecurity').OpenCert(1,Theme,1);var date= $$('AXSecurity').GetCertEndDate();var rtn= date+' 00:00:00';$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; $$('AXSecurity').SetSignerCert(1,Theme);var rtn= $$('AXSecurity').SignString(OrgData,false );$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('AXSecurity').VerifyString(SinInfo,false,true, OrgData);}catch(ex){ThrowEx('数据签名验证出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('AXSecurity').AddRecipientCert(0,'');return  $$('AXSecurity').EncryptString(OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{return $$('AXSecurity').DecryptString(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('AXSecurity').GetCertInfo(3,'');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(12, pwd, 'FEITIAN ePassNG RSA Cryptographic Service Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                #endregion
            }

            return sb;
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // These ids are the ones the generated script looks up with $$('AXSecurity') and
            // $$('BCCom'). Width and height 0 keep both objects invisible on the page.
            sb.AppendLine("<object classid='clsid:F5A1E785-0D4A-4E07-A3E7-15B1D3AF52E6' width='0' height='0' id='AXSecurity' ></object>");
            sb.AppendLine("<object classid='clsid:7E1D09A7-A45A-4324-82A5-297D105A5882' width='0' height='0' id='BCCom' ></object>");
            return sb;
        }
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 金联的证书类型是2
        /// </summary>
        public override string ZhengShuType()
        {
            // Fixed '2' for every call.
            return "2";
        }

        /// <summary>
        /// JLCA不需要客户端JS优化
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            // A new empty builder is returned each time, so callers can append to it without
            // affecting later calls.
            return new StringBuilder();
        }

        /// <summary>
        /// JLCA不支持
        /// </summary>
        /// <param name="strPwd"></param>
        public override int CheckUserPin(string strPwd)
        {
            // Any PIN, including null, yields 2 without touching the control.
            return 2;
        }

        public override int GetCerType()
        {
            // Fixed 1, separate from CAType's 40 and ZhengShuType's '2'.
            return 1;
        }
    }
}
