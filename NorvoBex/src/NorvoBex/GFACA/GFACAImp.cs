/*
 * Adapts a COM signing control to the CommonCA interface. CertInit creates the control, narrows
 * its certificate store by issuer, and sorts the certificates into a signing list and an
 * encryption list. The getter, signing and encryption methods then read index 0 of those lists,
 * reaching certificate members late-bound through reflection because the lists hold plain objects.
 * Verification and soft-certificate encryption create the control when none exists, so they can
 * run without CertInit, while the key-based calls need a successful CertInit first. Most failure
 * paths log and return an empty string or a fixed status code, and EpClientJS and EpClientObj emit
 * the equivalent browser-side script and object tags.
 */
using System;
using System.Collections;
using System.Management;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;
using System.Text;

namespace NorvoBex.GFACA
{
    /// <summary>
    /// Plain holder of three auto-properties with no behaviour of its own.
    /// </summary>
    class ClientSert
    {
        public int CertType
        {

            get;

            set;
        }
        public string CommonName
        {

            get;

            set;

        }

        public string CRLUrl
        {

            get;

            set;
        }
    }

    class GFACAImp : CommonCA
    {
        /// <summary>
        /// Holds the signing certificates from the last CertInit: those whose KeySpec reads as "2",
        /// in the control's enumeration order. Every signing getter and SignData read only the
        /// first entry.
        /// </summary>
        ArrayList clientSignCerts = new ArrayList();
        /// <summary>
        /// Holds every certificate that was not put in the signing list, including ones whose
        /// KeySpec is null. GetCertEncrypt and the key-based encryption path read its first entry.
        /// </summary>
        ArrayList clientEncCerts = new ArrayList();
        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into it changes what
        /// later callers see.
        /// </summary>
        private string[] ProgIDS = { "", "" };
        /// <summary>
        /// CertInit replaces this control on each call, DataVerifyOnServer and GetEncryptSK create
        /// it only when it is null, and CAClose drops it. DataVerify and GetDecryptSK use it
        /// without a null check, so after CAClose they fall into their catch blocks and report
        /// failure.
        /// </summary>
        private DS20SignLib.DS20SignCtlClass objectGFA;

        public override int CAType()
        {
            return 58;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns null rather than an empty string, so callers must handle null.
        /// </summary>
        public override string CheckKey()
        {
            return null;
        }

        /// <summary>
        /// The try block only returns 1, so initialisation always reports success and creates
        /// nothing; the control is built in CertInit.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog("GFACA驱动初始化异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Releases only the control reference. The certificate lists keep their entries, so the
        /// getters that read the lists still answer after close.
        /// </summary>
        public override void CAClose()
        {
            objectGFA = null;

        }

        /// <summary>
        /// Returns 1 whenever the filtered store holds at least one certificate, even if they all
        /// land in one list. The getters for the other list then index an empty ArrayList, which
        /// throws and is caught, so they return empty strings. Any exception from creating the
        /// control, filtering or enumerating returns 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Each call builds a fresh control and empties both lists, so index 0 is the
                // certificate found on the latest call.
                objectGFA = new DS20SignLib.DS20SignCtlClass();
                // Clearing happens after the new control is built, so if its constructor throws,
                // the lists keep the certificates from the previous call.
                clientSignCerts.Clear();
                clientEncCerts.Clear();
                // The filter must be set before Certificates is read. createList sets it twice,
                // and SetFilters clears it each time, so only the second issuer (the root
                // one) stays in effect.
                createList();

                DS20SignLib.Certificates objCerts = objectGFA.Certificates;
                int intCertCount = objCerts.Count;
                // The count is logged before the zero check, so an empty store still shows in the
                // log.
                ShowLog("certCount" + intCertCount.ToString());


                // Both lists were already cleared, so an empty store leaves them empty and every
                // list-based getter returns an empty string.
                if (intCertCount == 0)
                {
                    return 0;
                }
                for (int idx = 0; idx < intCertCount; idx++)
                {
                    object objCert = objCerts[idx];
                    // KeySpec is read by name and its ToString is compared with "2", so a numeric
                    // 2 and the string "2" both count as a signing key. A null or any other value
                    // sends the certificate to the encryption list.
                    object KeyType = objCert.GetType().InvokeMember("KeySpec", BindingFlags.GetProperty, null, objCert, null);
                    if (KeyType != null && KeyType.ToString().Equals("2"))
                    {
                        clientSignCerts.Add(objCerts[idx]);
                    }
                    else
                    {
                        clientEncCerts.Add(objCerts[idx]);
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("GFACA证书初始化异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Each call starts from a cleared filter, so conditions from earlier calls never combine
        /// with the new ones. A null argument leaves that condition unset, while any non-null
        /// value, including an empty string, is assigned as it is.
        /// </summary>
        public void SetFilters(string varIssuerDn, string varSubjectDn, string varSn)
        {
            //获取Filter对象
            DS20SignLib.Filter objFilter = objectGFA.Filter;
            //清空所有条件
            objFilter.Clear();

            //如果参数varIssuerDn不为空，则设置颁发者为此参数值
            if (varIssuerDn != null)
            {
                objFilter.Issuer = varIssuerDn;
            }

            //如果参数varSubjectDn不为空，则设置使用者为此参数值
            if (varSubjectDn != null)
            {
                objFilter.Subject = varSubjectDn;
            }

            //如果参数varSn不为空，则设置这个证书序列号为此参数值
            if (varSn != null)
            {

                objFilter.SerialNumber = varSn;
            }

        }

        /// <summary>
        /// Reverses the order of the comma-separated parts and keeps each part's own spacing, so "A
        /// = 1,B = 2,C = 3" becomes "C = 3,B = 2,A = 1". An empty dnCfg splits into one empty part:
        /// the loop gives "," and the cut below gives "". A null dnCfg throws at ToString.
        /// </summary>
        public void Issuer(string dnCfg)
        {
            string[] strDn = dnCfg.ToString().Split(new char[] { ',' });
            string issuerDN = "";
            for (int i = strDn.Length - 1; i >= 0; i--)
            {
                issuerDN += strDn[i] + ",";
            }
            // Removes the comma left by the last loop pass. Split always returns at least one
            // element, so the loop has run at least once and the string is never empty here.
            issuerDN = issuerDN.Substring(0, issuerDN.Length - 1);
            // Subject and serial number are passed as empty strings, not null, so SetFilters
            // assigns them as well as the issuer.
            SetFilters(issuerDN, "", "");
        }

        public void createList()
        {
            string issuerDN = "CN = Demo_RSASign,E = demo@ec.com.cn,OU = CIECC,O = GFA,S = BEIJING,C = CN";
            Issuer(issuerDN);
            // The collections read here are discarded. CertInit reads Certificates again after
            // this method returns, so only the filter state left behind matters to it.
            DS20SignLib.Certificates objCerts = objectGFA.Certificates;
            issuerDN = "CN = ROOT CERTIFICATE FOR GFA TRUST NETWORK,OU = GFA TRUST NETWORK,O = CIECC,L = BETDA,S = BEIJING,C = CN";
            Issuer(issuerDN);
            objCerts = objectGFA.Certificates;

        }

        /// <summary>
        /// Each certificate getter follows one pattern: take clientSignCerts[0], read a member by
        /// name through InvokeMember and return its ToString. An empty list, a missing member or a
        /// null value throws inside the try, is logged, and yields an empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                object objCert = clientSignCerts[0];
                return objCert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null,
               objCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GFACA证书获取签名证书序列号异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                object objCert = clientSignCerts[0];
                return objCert.GetType().InvokeMember("CommonName", BindingFlags.GetProperty, null,
                    objCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GFACA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// ValidTo is returned through ToString, so its format depends on the value's type and, for
        /// a date, on the current culture. This differs from the script's formatDate.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                object objCert = clientSignCerts[0];
                return objCert.GetType().InvokeMember("ValidTo", BindingFlags.GetProperty, null,
                    objCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GFACA证书获取有效期异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// An empty WhichDN, or one that is a substring of "G=" such as "G", returns the whole
        /// subject. Any other value is parsed as a zero-based index into the comma-separated parts.
        /// A null WhichDN makes Contains throw, and a non-numeric or out-of-range one makes the
        /// parse or index throw; each of these returns an empty string.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                object objCert = clientSignCerts[0];
                object dn = objCert.GetType().InvokeMember("Subject", BindingFlags.GetProperty, null,
                    objCert, null);
                if (WhichDN == "" || "G=".Contains(WhichDN))
                {
                    return dn.ToString();
                }
                else
                {
                    // Returns the piece after the first '=' of the chosen part. For example,
                    // subject "CN=Name, O=Org" with WhichDN "1" selects " O=Org" and returns
                    // "Org". A part with no '=' throws on index 1 and is caught.
                    return dn.ToString().Split(new char[] { ',' })[Convert.ToInt32(WhichDN)].Split(new char[] { '=' })[1].ToString();
                }

            }
            catch (Exception ex)
            {
                ShowLog("GFACA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// GetEncodedCert is invoked as a method, not read as a property, and its result is
        /// returned as text. The script's SignCert makes the same call.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                object objCert = clientSignCerts[0];
                return objCert.GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null,
                    objCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GFACA证书获取签名证书内容异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                object objCert = clientSignCerts[0];
                // Signs through the certificate's own SignMessage with the data as its only
                // argument. On failure, the log entry also carries the original data.
                return objCert.GetType().InvokeMember("SignMessage", BindingFlags.InvokeMethod, null,
                    objCert, new Object[] { strData }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GFACA签名异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            } 
        }

        /// <summary>
        /// Returns "1" only when VerifyMsg yields a signer and IsSigner accepts it against strCer.
        /// A null signer, a rejection or any exception gives "0". VerifyMsg takes the signature
        /// first and the original data third, the same order the script's VerifyData uses.
        /// </summary>
        public override string DataVerify(String strOrgData, String strCer, String StrDs, short nDigest, String strAddress, short intPort, short intSerVerify)
        {
            try
            {
                object signer = objectGFA.VerifyMsg(StrDs, 0, strOrgData);
                if (signer != null && IsSigner(signer, strCer))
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
                ShowLog("GFACA验签异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData+ "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Uses the opposite codes from DataVerify: "0" means verified and "1" means rejected or
        /// failed. It builds the control when none exists, so it works without CertInit, and it
        /// logs through WriteLog rather than ShowLog.
        /// </summary>
        public override string DataVerifyOnServer(String OrgDate,String Cer,String Ds)
        {
            try
            {
                if (objectGFA == null)
                {
                    objectGFA= new DS20SignLib.DS20SignCtlClass();
                }

                object signer = objectGFA.VerifyMsg(Ds, 0, OrgDate);
                if (signer != null && IsSigner(signer, Cer))
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, "GFACA服务器验签异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// Same pattern as GetCertConext, but reads the first encryption certificate; an empty list
        /// gives an empty string.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                object objCert = clientEncCerts[0];
                return objCert.GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null,
                    objCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GFACA证书获取加密证书内容异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// An existing file at strCertPath selects encryption with that certificate file; otherwise
        /// the first encryption certificate from the key is used. The file is read before any try
        /// block, so an error while reading it propagates to the caller instead of returning an
        /// empty string.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (File.Exists(strCertPath))
            {
                // These strings are compared with exact Equals against X509Certificate2.Issuer.
                // The spacing after each comma and the order of the parts must therefore match
                // exactly. A certificate whose issuer differs gives an empty string without
                // encrypting.
                string GFA_CA = "CN=ROOT CERTIFICATE FOR GFA TRUST NETWORK, OU=GFA TRUST NETWORK, O=CIECC, L=BETDA, S=BEIJING, C=CN";
                string GFA_TEST_CA = "CN=Demo_RSASign, E=demo@ec.com.cn, OU=CIECC, O=GFA, S=BEIJING, C=CN";
                ShowLog("\tGFACA使用软证书加密");
                // Strips the PEM header and footer, and then the line breaks, leaving one
                // continuous body. That same text is both parsed below and handed to
                // ExCertEncrypt.
                string certBase = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certBase = certBase.Replace("\r", "");
                certBase = certBase.Replace("\n", "");
                try
                {
                    if (objectGFA == null)
                    {
                        objectGFA = new DS20SignLib.DS20SignCtlClass();
                    }

                    // The certificate is parsed here only to read its issuer. An exception from
                    // Import is caught and returns an empty string.
                    X509Certificate2 x509Cert = new X509Certificate2();
                    byte[] publicKeyPem = System.Text.Encoding.UTF8.GetBytes(certBase);
                    x509Cert.Import(publicKeyPem);
                    string issUser = x509Cert.Issuer;
                    ShowLog("\tGFACAissUser：" + issUser);

                    if (issUser.Equals(GFA_CA) || issUser.Equals(GFA_TEST_CA))
                    {
                        ShowLog("\tcertBase：" + certBase);
                        ShowLog("\tobjectGFA：" + objectGFA.ToString());

                        return objectGFA.ExCertEncrypt(certBase, strData).ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception ex)
                {
                    ShowLog("GFACA证书公钥加密异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tGFACA使用CA锁加密");
                try
                {
                    object objCert = clientEncCerts[0];
                    // The length argument counts each "×" as two characters because it is replaced
                    // by "**" first, so "a×b" gives 4, not 3. String.Replace matches text
                    // literally, so the second Replace changes the count only if that exact
                    // character sequence occurs in the data.
                    return objCert.GetType().InvokeMember("EnvelopedEncryptMsg", BindingFlags.InvokeMethod, null,
                        objCert, new Object[] { strData, strData.Replace("×", "**").Replace("/[^(\0-ÿ)]/g", "**").Length }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("GFACA读Key加密异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                object objCert = clientEncCerts[0];
                // Decrypts through the control rather than the certificate object, with the same
                // length rule as GetEncryptSK. Reading clientEncCerts[0] first makes the call fall
                // into the catch, returning an empty string, when CertInit found no encryption
                // certificate. A null control fails the same way.
                return objectGFA.EnvelopedDecryptMsg(strData, strData.Replace("×", "**").Replace("/[^(\0-ÿ)]/g", "**").Length).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GFACA证书数据解密异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds a script that repeats the C# flow in the page against the DtsSign and DJAx
        /// controls from EpClientObj. DN applies the issuer filters, CertInit and InitClientCert
        /// split certificates by KeySpec, and the EpCaObj prototype methods read index 0 of the
        /// arrays. Those methods write results into fields whose ids carry the literal text [PID]
        /// and report errors through ThrowEx.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            // These globals persist for the page's lifetime. CertInit and InitClientCert push
            // without emptying the arrays, so repeated calls append, and index 0 stays the first
            // certificate pushed.
            js.AppendLine("var clientCerts; var clientSignCerts = new Array(); var clientEncCerts = new Array();var varIssuerDn;var varSubjectDn;var varSn;");
            // Pads each month, day, hour, minute and second below 10 with a leading zero, so 9
            // becomes "09". The parts are joined as year-month-day hour:minute:second.
            js.AppendLine("function formatDate(v) {{v = new Date(v); if (v instanceof Date) {var y = v.getFullYear();var m = v.getMonth() + 1;if(m < 10)m = '0' + m;}var d = v.getDate();if(d < 10){d = '0' + d ;}var h = v.getHours();if(h < 10){h = '0' + h ;}var minute = v.getMinutes();if(minute < 10){minute = '0' + minute ;}var second = v.getSeconds();if(second < 10){second = '0' + second ;}return y + '-' + m + '-' + d+ ' ' + h+ ':' + minute+ ':' + second;}return '';}");
            // The script's CertInit returns nothing and ignores an empty store. InitClientCert
            // does the same work but returns false for an empty store and true otherwise.
            js.AppendLine("function CertInit(){DN(); clientCerts = $$('DtsSign').Certificates; var certCount = clientCerts.Count;if(certCount == 0){}else {for (var i = 0; i < certCount; i++){ if(clientCerts(i).KeySpec==2) clientSignCerts.push(clientCerts(i)); else clientEncCerts.push(clientCerts(i));}}}");
            js.AppendLine("function SetFilters(varIssuerDn, varSubjectDn, varSn) {var certFilter = $$('DtsSign').Filter;certFilter.Clear();if (varIssuerDn != null) {certFilter.Issuer = varIssuerDn;}if(varSubjectDn != null) {certFilter.subject = varSubjectDn;}if (varSn != null) {certFilter.SerialNumber = varSn;}}");
            js.AppendLine("function Issuer(dnCfg) {var strDn = dnCfg.split(',');var issuerDN = '';for(var i = strDn.length - 1; i >= 0; i--){issuerDN += strDn[i] + ',';}issuerDN = issuerDN.substring(0, issuerDN.length - 1);SetFilters(issuerDN,'', '');}");
            // The script applies the issuers in the same order as createList, so the root
            // issuer is the filter left in effect in the browser.
            js.AppendLine("function DN(){var issuerDN = 'CN=Demo_RSASign, E=demo@ec.com.cn, OU=CIECC, O=GFA, S=BEIJING, C=CN';Issuer(issuerDN);var certs = $$('DtsSign').Certificates;var issuerDN = 'CN=ROOT CERTIFICATE FOR GFA TRUST NETWORK,OU=GFA TRUST NETWORK, O=CIECC, L=BETDA, S=BEIJING, C=CN';Issuer(issuerDN);certs = $$('DtsSign').Certificates;}");
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{DN(); clientCerts = $$('DtsSign').Certificates; var certCount = clientCerts.Count;if(certCount == 0) return false; else {for (var i = 0; i < certCount; i++){ if(clientCerts(i).KeySpec==2) clientSignCerts.push(clientCerts(i)); else clientEncCerts.push(clientCerts(i));}return true;}}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ var rtn = clientSignCerts[0].SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn = clientSignCerts[0].CommonName;$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.SignCert = function() { try{ var rtn = clientSignCerts[0].GetEncodedCert();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.EncCert = function() { try{ var rtn =  clientEncCerts[0].GetEncodedCert();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn= ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn=  $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn= formatDate(clientSignCerts[0].ValidTo);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ $$('[PID]OrgData').value=OrgData; var rtn= clientSignCerts[0].SignMessage(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // The signer may come back as a string or as a certificate object, whose
            // GetEncodedCert is then called. The check passes only if the result equals
            // SingCerInfo once all whitespace is removed from both. The C# literal writes \\s so
            // that the script receives \s.
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var signcert = $$('DtsSign').VerifyMsg(SinInfo, 0,OrgData); if(signcert==null) return false; var c = typeof(signcert)=='string' ? signcert : signcert.GetEncodedCert(); return c.replace(/\\s/g,'')==SingCerInfo.replace(/\\s/g,'');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypt and Decrypt call CertInit each time before reading clientEncCerts[0], and
            // they pass the plain text length rather than the adjusted length used by GetEncryptSK
            // and GetDecryptSK. Decrypt also raises an alert when the result is empty.
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{CertInit(); var cert = clientEncCerts[0]; return cert.EnvelopedEncryptMsg(OrgData,OrgData.length);} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{CertInit(); var cert = clientEncCerts[0]; var rtn = $$('DtsSign').EnvelopedDecryptMsg(JiaMiData,JiaMiData.length); if(rtn=='') alert('解密失败！！'); return rtn;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return clientSignCerts[0].Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 0 for an empty or null password without calling the control. Otherwise it
            // makes the same CheckUserPin call, with 22 as the first argument, that the C#
            // CheckUserPin makes.
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''|| pwd == null){ return 0;} return $$('iWebOA').CheckUserPin(22, pwd, ''); }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return js;
        }

        /// <summary>
        /// Writes two zero-sized object tags whose ids, DtsSign and DJAx, are the names the
        /// EpClientJS script looks up.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine("<object classid='clsid:717F80ED-822C-4490-8F4D-9E8981277B17' width='0' height='0' id='DtsSign' ></object>");
            html.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
            return html;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        /// <summary>
        /// 验pwd是否正确
        /// </summary>
        /// <param name="strPwd">密码</param>
        /// <returns>1密码正确0密码错误2其他错误</returns>
        public override int CheckUserPin(string strPwd)
        {
            // The control is placed in a Form that is never shown, between BeginInit and EndInit,
            // before CheckUserPin is called on it. Any result other than 1 maps to 0, and any
            // exception maps to 2. The finally block closes the form and disposes the control on
            // every path.
            AxIWEBOALib.AxDocEdit axDocEdit1 = null;
            Form form1 = null;
            try
            {
                axDocEdit1 = new AxIWEBOALib.AxDocEdit();
                form1 = new Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).BeginInit();
                form1.Controls.Add(axDocEdit1);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).EndInit();
                if (axDocEdit1.CheckUserPin(22, strPwd, "") == 1)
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
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GFACA密码校验异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                if (form1 != null)
                    form1.Close();
                if (axDocEdit1 != null)
                    axDocEdit1.Dispose();
            }
        }

        public override string GetDeviceNum()
        {
            // Reads the key serial number through a second control, hosted the same way as in
            // CheckUserPin. A null result becomes an empty string. Unlike most members here, an
            // exception is logged and then rethrown to the caller.
            AxHWPOSTILLib.AxHWPostil axHWPostil1 = null;
            Form form1 = null;
            try
            {
                axHWPostil1 = new AxHWPOSTILLib.AxHWPostil();
                ((System.ComponentModel.ISupportInitialize)(axHWPostil1)).BeginInit();
                form1 = new Form();
                form1.Controls.Add(axHWPostil1);
                ((System.ComponentModel.ISupportInitialize)(axHWPostil1)).EndInit();
                string retStr = axHWPostil1.GetValue("GET_KEY_SERIALNUMBER");
                axHWPostil1.Dispose();
                if (retStr == null)
                    retStr = "";
                return retStr;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GFACA读取硬件介质号异常：" + ex.Message + Environment.NewLine + "GFACA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (form1 != null)
                    form1.Close();
                if (axHWPostil1 != null)
                    axHWPostil1.Dispose();
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }


        /// <summary>
        /// Returns a new dictionary on each call, holding three fixed encoded strings labelled
        /// original data, public key and signature value. Callers can change their copy without
        /// affecting later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() { { "数据原文", "MQ==" }, { "数据公钥", "MIIE3TCCA8WgAwIBAgIQTPccjTnSBebvC2pmdxyySjANBgkqhkiG9w0BAQsFADCBjDELMAkGA1UEBhMCQ04xEDAOBgNVBAgMB0JFSUpJTkcxDjAMBgNVBAcMBUJFVERBMQ4wDAYDVQQKDAVDSUVDQzEaMBgGA1UECwwRR0ZBIFRSVVNUIE5FVFdPUksxLzAtBgNVBAMMJlJPT1QgQ0VSVElGSUNBVEUgRk9SIEdGQSBUUlVTVCBORVRXT1JLMB4XDTE4MDUwMjA1MzAwMloXDTE5MDcyNTA2MjcxNFowTDELMAkGA1UEBhMCQ04xEDAOBgNVBAoMB1NJTk9QRUMxEjAQBgNVBAsMCeW3peeoi+mDqDEXMBUGA1UEAwwO5Zu95rOw5rWL6K+VLTMwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQDDsUocaUk/PShzZH4hD9m7tVyme7sSXtXlv/MtzM+MthcNO+YUnlCiYSlpmi3rUxyvtRMGnqfdTfZAiNSujwaIrG+r7pccBbjBZ/S881U8PKEyJm0iztYk3v9pO47QlmRB6ZxiElIKuxQTiJScK4Fv1gxceOO4XvZAiXQktrQqZ4BU62+ZQM34DX98HWuDoXNQ76leaCuX3bgwRD8KK9wp8r2LjQBNUEIpw1ZEV3QJAjJoPxnIiSfQN/+/QRn15keInOk9fCVaqWiw2Z8jBmwFFwiAKuZp8oQQQnI07rq5EpR1uKGvq+k4v5v8fgjsymMMllDSIpm/xXXMlAsZNISrAgMBAAGjggF4MIIBdDCCASMGA1UdHwSCARowggEWMIGGoIGDoIGAhn5Db21wbGV0ZVVyaTp7UlNBOmh0dHA6Ly9nZmFjYS5nZmFwa2kuY29tLmNuL2dmYS9jcmwvY3JsMzAuY3JsO1NNMjpodHRwOi8vZ2ZhY2EuZ2ZhcGtpLmNvbS5jbi9nZmEvY3JsL2NybDMwU00yLmNybH0vUlNBL2NybC5jcmwwgYqggYeggYSGgYFDb21wbGV0ZVVyaTp7UlNBOmh0dHA6Ly9nZmFjYS5nZmFwa2kuY29tLmNuL2dmYS9jcmwvY3JsMzAuY3JsO1NNMjpodHRwOi8vZ2ZhY2EuZ2ZhcGtpLmNvbS5jbi9nZmEvY3JsL2NybDMwU00yLmNybH0vUlNBL2NybDg5NC5jcmwwHQYDVR0OBBYEFJqp0IB0QLiVve1LmUqMfF8ZhK7DMB8GA1UdIwQYMBaAFJinRRwpAa8KCfiSHFueC7R83XlOMAsGA1UdDwQEAwIGwDANBgkqhkiG9w0BAQsFAAOCAQEAaZykqcQCJ0RhJKScyLjTxD9LbeN02l27Wodju3uabzeCId9xefOEvpoBCPQpBEbm5mEhdqjr6LReYFx1liZ1jTtIvWy49+ZIOvciL1OAG3WRjfdJXUEbkKQq/NqhbeKB5ZnJOVwno5vnMwXYBItpynTXlctbIGQdEubstqvjK/U3w+VzKwlB9c0hVIjDr/S79+Tx7zjGhhlSdxMMkPyY67xFxRonxUFWKyPOp43dr5tFRX3Bg6yeudbcbaXzjlw7JASkY+R0jV92qNzsBPHbVHA2ll0mIE/C1gTYivmas8p1DZv0whl87G8BvWJMSx834/sLAHjDXzWaOak8oO2D4g==" }, { "数据签名值", "MIIG6AYJKoZIhvcNAQcCoIIG2TCCBtUCAQExDjAMBggqhkiG9w0CBQUAMAsGCSqGSIb3DQEHAaCCBOEwggTdMIIDxaADAgECAhBM9xyNOdIF5u8LamZ3HLJKMA0GCSqGSIb3DQEBCwUAMIGMMQswCQYDVQQGEwJDTjEQMA4GA1UECAwHQkVJSklORzEOMAwGA1UEBwwFQkVUREExDjAMBgNVBAoMBUNJRUNDMRowGAYDVQQLDBFHRkEgVFJVU1QgTkVUV09SSzEvMC0GA1UEAwwmUk9PVCBDRVJUSUZJQ0FURSBGT1IgR0ZBIFRSVVNUIE5FVFdPUkswHhcNMTgwNTAyMDUzMDAyWhcNMTkwNzI1MDYyNzE0WjBMMQswCQYDVQQGEwJDTjEQMA4GA1UECgwHU0lOT1BFQzESMBAGA1UECwwJ5bel56iL6YOoMRcwFQYDVQQDDA7lm73ms7DmtYvor5UtMzCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAMOxShxpST89KHNkfiEP2bu1XKZ7uxJe1eW/8y3Mz4y2Fw075hSeUKJhKWmaLetTHK+1Ewaep91N9kCI1K6PBoisb6vulxwFuMFn9LzzVTw8oTImbSLO1iTe/2k7jtCWZEHpnGISUgq7FBOIlJwrgW/WDFx447he9kCJdCS2tCpngFTrb5lAzfgNf3wda4Ohc1DvqV5oK5fduDBEPwor3CnyvYuNAE1QQinDVkRXdAkCMmg/GciJJ9A3/79BGfXmR4ic6T18JVqpaLDZnyMGbAUXCIAq5mnyhBBCcjTuurkSlHW4oa+r6Ti/m/x+COzKYwyWUNIimb/FdcyUCxk0hKsCAwEAAaOCAXgwggF0MIIBIwYDVR0fBIIBGjCCARYwgYaggYOggYCGfkNvbXBsZXRlVXJpOntSU0E6aHR0cDovL2dmYWNhLmdmYXBraS5jb20uY24vZ2ZhL2NybC9jcmwzMC5jcmw7U00yOmh0dHA6Ly9nZmFjYS5nZmFwa2kuY29tLmNuL2dmYS9jcmwvY3JsMzBTTTIuY3JsfS9SU0EvY3JsLmNybDCBiqCBh6CBhIaBgUNvbXBsZXRlVXJpOntSU0E6aHR0cDovL2dmYWNhLmdmYXBraS5jb20uY24vZ2ZhL2NybC9jcmwzMC5jcmw7U00yOmh0dHA6Ly9nZmFjYS5nZmFwa2kuY29tLmNuL2dmYS9jcmwvY3JsMzBTTTIuY3JsfS9SU0EvY3JsODk0LmNybDAdBgNVHQ4EFgQUmqnQgHRAuJW97UuZSox8XxmErsMwHwYDVR0jBBgwFoAUmKdFHCkBrwoJ+JIcW54LtHzdeU4wCwYDVR0PBAQDAgbAMA0GCSqGSIb3DQEBCwUAA4IBAQBpnKSpxAInRGEkpJzIuNPEP0tt43TaXbtah2O7e5pvN4Ih33F584S+mgEI9CkERubmYSF2qOvotF5gXHWWJnWNO0i9bLj35kg69yIvU4AbdZGN90ldQRuQpCr82qFt4oHlmck5XCejm+czBdgEi2nKdNeVy1sgZB0S5uy2q+Mr9TfD5XMrCUH1zSFUiMOv9Lv35PHvOMaGGVJ3EwyQ/JjrvEXFGifFQVYrI86njd2vm0VFfcGDrJ651txtpfOOXDskBKRj5HSNX3ao3OwE8dtUcDaWXSYgT8LWBNiK+ZqzynUNm/TCGXzsbwG9YkxLHzfj+wsAeMNfNZo5qTyg7YPiMYIBzDCCAcgCAQEwgaEwgYwxCzAJBgNVBAYTAkNOMRAwDgYDVQQIDAdCRUlKSU5HMQ4wDAYDVQQHDAVCRVREQTEOMAwGA1UECgwFQ0lFQ0MxGjAYBgNVBAsMEUdGQSBUUlVTVCBORVRXT1JLMS8wLQYDVQQDDCZST09UIENFUlRJRklDQVRFIEZPUiBHRkEgVFJVU1QgTkVUV09SSwIQTPccjTnSBebvC2pmdxyySjAMBggqhkiG9w0CBQUAMA0GCSqGSIb3DQEBAQUABIIBABMbWJ85xY4zuXQ9ZgECbl9vmvMyethMGxpZyH5lhxcgoxrBk7HBcCEVKOk1PaveatdJ20nQ0eSS+sNihUkjQq+qXeU3nWB289epEJXpUolKZTQugXHN8k+ar6vLoyJZMb0w4EfQ5aab3jvGB7qVmRDsx1lbP46GbqTnk7aVHGv8Cp9o5muKI1JByq4YxKHsheIpPjdBQg4Td0L+LczE0TqR/A6S23U9n2WFhn4QcB3A6vg1axDotWIolOSQx6gGBoq8tJxKBT1z9phEYXuuvm1nknFdNIz7VVWB9X4q+j7PMO1LKaVA8KW6S0bUGEhI5g8qlCqF1JsWC02++GCf66Y=" } };
        }
    }


}
