/*
 * Adapts an ActiveX PKI control, hosted on Form1, to the CommonCA interface. CAInit must run
 * first: it creates the form and keeps its control, and later methods drive that control. Most
 * certificate, signing, encryption and decryption methods first pick a certificate with a filter
 * string and a key-store call, then read data from it. Control calls sit in try blocks that log
 * through ShowLog and return an empty string or a failure code instead of throwing. Server-side
 * verification uses a separate COM object that is created on first use, and the class also emits
 * the browser-side script and object tags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;

//深证

namespace NorvoBex.SZCA
{
        /// <summary>
        /// Holds three pieces of state: the control reference set by CAInit, the form that hosts
        /// it, and the COM object used by DataVerifyOnServer. No locking is done, so calls that
        /// change the control's selected certificate should not overlap.
        /// </summary>
        class SZCAImp : CommonCA
        {
            /// <summary>
            /// Late-bound COM instance used only by DataVerifyOnServer. It stays null until the
            /// first server verification succeeds in creating it, and is then reused for every
            /// later call.
            /// </summary>
            private object SZCAOcx;
            /// <summary>
            /// Set by CAInit from the control on the form and set back to null by CAClose. While it
            /// is null, every method that uses it hits a NullReferenceException, which its catch
            /// block logs before returning "" or a failure code.
            /// </summary>
            public AxSZCAPKIALib2.AxSZCAPKIA axSZCAPKIA2;
            /// <summary>
            /// Keeps the form alive after CAInit, so the control borrowed from it is not left
            /// without its host.
            /// </summary>
            private Form1 frm;
            /// <summary>
            /// Filter passed to AxSetCertFilterStr before AxSetKeyStore whenever the signing
            /// certificate must be the selected one.
            /// </summary>
            private string Sign = "sc;szca;#;#;#;";
            /// <summary>
            /// Filter for the encryption certificate. It goes through the plain selector in
            /// GetCertEncrypt and through the P1 selector in GetEncryptSK and GetDecryptSK.
            /// </summary>
            private string En = "ec;szca;#;#;#";
            /// <summary>
            /// Returned as-is by GetProgID; nothing in this class reads it.
            /// </summary>
            private string[] ProgIDS = new string[] { "", "" };
            public override int CAType() { return 57; }
            public override string[] GetProgID() { return ProgIDS; }
            /// <summary>
            /// Returns 1 once the form and its control are built, and 0 if construction throws. The
            /// CAType argument is not used by this method.
            /// </summary>
            public override int CAInit(int CAType)
            {
                try
                {                   
                    // Building the form is what creates the hosted control; the next line only
                    // copies the reference out of it.
                    frm = new Form1();
                    axSZCAPKIA2 = frm.axSZCAPKIA1;

                    return 1;
                }
                catch (Exception ex)
                {
                    ShowLog("SZCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SZCA错误堆栈为：" + ex.StackTrace);
                    return 0;
                }
            }
            //停止驱动程序
            public override void CAClose()
            {
                // Only the control reference is dropped; frm is kept. Calling CAInit again
                // replaces both.
                axSZCAPKIA2 = null;
            }
            //初始化证书
            public override int CertInit(int CertType, string szSignCert, string szEncCert)
            {
                try
                {
                    // AxInit returns an object, so Convert.ToBoolean turns it into the 1/0 result;
                    // an exception is logged and also yields 0.
                    if (Convert.ToBoolean(axSZCAPKIA2.AxInit()))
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
                    ShowLog("SZCA证书初始化异常：" + ex.Message + Environment.NewLine + "SZCA错误堆栈为：" + ex.StackTrace);
                    return 0;
                }
            }
            //读取对应签名证书的单位名称
            public override string GetCertUnitName()
            {
                try
                {
                    // The filter has to be set before AxSetKeyStore, because the store call
                    // selects the certificate matching the current filter. Each getter repeats
                    // this pair, so no method relies on an earlier one's selection.
                    axSZCAPKIA2.AxSetCertFilterStr(Sign);
                    object Temp = axSZCAPKIA2.AxSetKeyStore();
                    object result = "";
                    // When no certificate is selected, result keeps its initial "" and the method
                    // returns an empty string instead of failing.
                    if (Convert.ToBoolean(Temp))
                    {
                        // The subject DN is split on commas. For "C=CN, O=Org, CN=Alice" the parts
                        // are "C=CN", " O=Org" and " CN=Alice"; the last contains "CN=", and
                        // splitting it on '=' gives "Alice" at index 1.
                        string[] names = axSZCAPKIA2.AxGetCertInfo("DN").ToString().Split(',');
                        // The loop never breaks, so when several parts contain "CN=" the last one
                        // wins. Any text after a second '=' inside that part is dropped.
                        for (int i = 0; i < names.Length; i++)
                        {
                            if (names[i].IndexOf("CN=") > -1)
                            {
                                result = names[i].Split('=')[1];
                            }
                        }
                    }
                    return result.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("SZCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SZCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            //读取证书序列号
            public override string GetCertSN()
            {
                try
                {
                    axSZCAPKIA2.AxSetCertFilterStr(Sign);
                    object Temp = axSZCAPKIA2.AxSetKeyStore();
                    object result = "";
                    if (Convert.ToBoolean(Temp))
                    {
                        // The control returns an object, and ToString below turns it into the
                        // serial-number string. A null return throws there and ends up as ""
                        // through the catch block.
                        result = axSZCAPKIA2.AxGetCertInfo("SN");
                    }
                    return result.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("SZCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SZCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            //获取卡的有效期
            public override string GetCertValidDate()
            {
                try
                {
                    axSZCAPKIA2.AxSetCertFilterStr(Sign);
                    object Temp = axSZCAPKIA2.AxSetKeyStore();
                    object result = "";
                    if (Convert.ToBoolean(Temp))
                    {
                        // Passes the control's own info key for the validity field and returns
                        // whatever text the control formats; no date parsing happens here.
                        result = axSZCAPKIA2.AxGetCertInfo("TIMEE");
                    }
                    return result.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("SZCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SZCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            //读取对应签名证书DN
            public override string GetCertDN(string WhichDN)
            {
                try
                {
                    object result = "";
                    axSZCAPKIA2.AxSetCertFilterStr(Sign);
                    if (Convert.ToBoolean(axSZCAPKIA2.AxSetKeyStore()))
                    {
                        // Returns the full DN string of the signing certificate without splitting
                        // it; GetCertUnitName is the method that extracts only the CN part.
                        result = axSZCAPKIA2.AxGetCertInfo("DN");
                    }
                    return result.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("SZCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SZCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            //获取签名证书公钥
            public override string GetCertConext()
            {
                try
                {
                    object result = "";
                    axSZCAPKIA2.AxSetCertFilterStr(Sign);
                    if (Convert.ToBoolean(axSZCAPKIA2.AxSetKeyStore()))
                    {
                        // AxGetCertData is read after the signing filter is selected, so this
                        // returns the signing certificate's data. GetCertEncrypt makes the same
                        // call after selecting the encryption filter instead.
                        result = axSZCAPKIA2.AxGetCertData();
                    }
                    return result.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("SZCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SZCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            //签名
            public override string SignData(string strData, short nDigest)
            {
                try
                {
                    object result = "";
                    axSZCAPKIA2.AxSetCertFilterStr(Sign);
                    if (Convert.ToBoolean(axSZCAPKIA2.AxSetKeyStore()))
                    {
                        // Detached mode is switched on before each signature, so the output does
                        // not embed strData and the verifier must receive the original text
                        // separately.
                        axSZCAPKIA2.AxSetDetach(true);
                        // When no signing certificate can be selected, no signature is attempted
                        // and the result is "".
                        result = axSZCAPKIA2.AxSign(strData);
                    }
                    return result.ToString();
                }
                catch (Exception ex)
                {
                    // The failure log includes the full original text, so large inputs produce
                    // large log entries.
                    ShowLog("SZCA签名异常：" + ex.Message + Environment.NewLine + "SZCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                    return "";
                }
            }
            //验签
            public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
            {
                try
                {
                    // The signature goes first and the original data second, the same order the
                    // client-side VerifyData script uses. No certificate is selected beforehand,
                    // and strCer is not passed to the control.
                    object Temp = axSZCAPKIA2.AxVerifyDetach(StrDs, strOrgData);
                    // Any non-empty return counts as a successful check ("1"); an empty string or
                    // an exception gives "0".
                    if (Temp.ToString() != "")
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
                    ShowLog("SZCA验签异常：" + ex.Message + Environment.NewLine + "SZCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                    return "0";
                }
            }
            //服务器端验签
            public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
            {
                try
                {
                    if (SZCAOcx == null)
                    {
                        // The COM type is looked up by CLSID. If the class is not registered,
                        // CreateInstance throws, SZCAOcx stays null, and the next call tries
                        // again.
                        Type szcaOcxType = Type.GetTypeFromCLSID(new Guid("CFD8258D-24C3-418A-9279-6D1268FB7F2C"));
                        SZCAOcx = Activator.CreateInstance(szcaOcxType);
                    }
                    string strRev = "";
                    // The method is called by name through reflection with arguments (signature,
                    // original data, an empty output string), so a wrong name or wrong argument
                    // count only shows up at run time as an exception.
                    object Temp = SZCAOcx.GetType().InvokeMember("Adv_VerifyDetachB64",
                        BindingFlags.InvokeMethod,
                        null,
                        SZCAOcx,
                        new object[] { Ds, OrgDate, strRev });
                    // A success needs three things: a non-null return, a return that converts to
                    // 1, and IsSignedBy(Ds, Cer) being true. Because of short-circuiting,
                    // IsSignedBy runs only after the COM check returns 1.
                    if (Temp != null && Convert.ToInt32(Temp) == 1 && IsSignedBy(Ds, Cer))
                    {
                        // In this method "0" means both checks passed and "1" means anything else,
                        // the reverse of DataVerify, where "1" is success.
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }
                }
                catch (Exception ex)
                {
                    ShowLog("SZCA服务器验签异常：" + ex.Message + Environment.NewLine + "SZCA错误堆栈为：" + ex.StackTrace);
                    return "1";
                }
            }
            //加密证书
            public override string GetCertEncrypt()
            {
                try
                {
                    object result = "";
                    // Same pattern as GetCertConext, but with the encryption filter, so the
                    // returned data belongs to the encryption certificate.
                    axSZCAPKIA2.AxSetCertFilterStr(En);
                    if (Convert.ToBoolean(axSZCAPKIA2.AxSetKeyStore()))
                    {
                        result = axSZCAPKIA2.AxGetCertData();
                    }
                    return result.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("SZCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SZCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            //加密
            public override string GetEncryptSK(string strData, string strCertPath)
            {
                string Result;
                // Chooses the source of the recipient certificate. An existing file means a
                // certificate file on disk; anything else, including a null or missing path (for
                // which File.Exists returns false), means the certificate on the key.
                if (File.Exists(strCertPath))     //使用软证书（公钥证书、加密证书）进行加密
                {
                    ShowLog("\tSZCA使用软证书加密");
                    //从文件中获取字符串
                    string strCert =
                        System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace(
                            "-----END CERTIFICATE-----", "");
                    // Removing the PEM markers and line breaks leaves a single line of base64
                    // body, the form passed to AxSetCert.
                    strCert = strCert.Replace("\r", "");
                    strCert = strCert.Replace("\n", "");
                    try
                    {
                        // When the control rejects the certificate, no envelope is made and Result
                        // becomes "".
                        bool certAccepted = axSZCAPKIA2.AxSetCert(strCert);
                        object result = "";
                        if (Convert.ToBoolean(certAccepted))
                        {
                            result = axSZCAPKIA2.AxEnvelopP1(strData);
                        }
                        Result = result.ToString();
                    }
                    catch (Exception ex)
                    {
                        ShowLog("SZCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SZCA错误堆栈为：" + ex.StackTrace);
                        Result = "";
                    }
                }
                else
                {
                    ShowLog("\tSZCA使用CA锁加密");
                    try
                    {
                        object result = "";
                        // The key path uses the P1 selector pair instead of AxSetCertFilterStr and
                        // AxSetKeyStore, the same pair GetDecryptSK uses, so both directions go
                        // through one selection path.
                        axSZCAPKIA2.AxSetCertFilterStrP1(En);
                        if (Convert.ToBoolean(axSZCAPKIA2.AxSetKeyStoreP1()))
                        {
                            result = axSZCAPKIA2.AxEnvelopP1(strData);
                        }
                        Result = result.ToString();
                    }
                    catch (Exception ex)
                    {
                        ShowLog("SZCA读Key加密异常：" + ex.Message + Environment.NewLine + "SZCA错误堆栈为：" + ex.StackTrace);
                        Result = "";
                    }
                }
                return Result;
            }
            //解密
            public override string GetDecryptSK(string strData)
            {
                try
                {
                    object result = "";
                    axSZCAPKIA2.AxSetCertFilterStrP1(En);
                    if (Convert.ToBoolean(axSZCAPKIA2.AxSetKeyStoreP1()))
                    {
                        // Decryption runs only when the encryption certificate can be selected;
                        // otherwise the method returns "" just as it does after an exception.
                        result = axSZCAPKIA2.AxDecodeP1(strData);
                    }
                    return result.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("SZCA数据解密异常：" + ex.Message + Environment.NewLine + "SZCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }

            //读客户端所需JS
            public override StringBuilder EpClientJS()
            {
                // Builds script text that adds methods to EpCaObj.prototype. The methods reach the
                // page objects with ids 'SZCAOcx' and 'SZCASealOcx' through $$, so those ids must
                // match the tags written by EpClientObj.
                StringBuilder sbJs = new StringBuilder();
                // In the custom-layout branch the methods only return their values. The other
                // branch also writes each value into a page element whose id starts with the
                // literal text "[PID]", which this method leaves as it is.
                if (UseCustomLayOut)
                {
                    // Use is a page-level flag, so IsUse sets the CSP only on the first call in a
                    // page; CheckPin checks the same flag.
                    sbJs.AppendLine("var Use = 0;");
                    sbJs.AppendLine(
                        "function IsUse(){if(Use==0){$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');Use =1;} };");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.InitClientCert = function () { try{ IsUse();return  $$('SZCAOcx').AxInit(); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                    // The script carries its own literal filter strings instead of the Sign and En
                    // fields, so editing those fields does not change behaviour in the browser.
                    sbJs.AppendLine(
                        "EpCaObj.prototype.ClientSignCertSN = function() { try{$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if(flag) return $$('SZCAOcx').AxGetCertInfo('SN'); else return '';}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                    // Unlike GetCertUnitName, this returns the first part containing CN= instead
                    // of the last. When the key store cannot be selected, the function ends
                    // without a return and yields undefined.
                    sbJs.AppendLine(
                        "EpCaObj.prototype.ClientSignCertCN = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag){var subject = $$('SZCAOcx').AxGetCertInfo('DN');var items = subject.split(','); for (var i = 0; i < items.length ; i++) {if (items[i].indexOf('CN=') > -1) { CN = items[i].split('=')[1]; return CN;}} return '';}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.SignCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); if (flag) return $$('SZCAOcx').AxGetCertData();else return '';}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.EncCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) return $$('SZCAOcx').AxGetCertData(); else return '';}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                    // DeviceNum sets the CSP on every call without checking or setting Use.
                    sbJs.AppendLine(
                        "EpCaObj.prototype.DeviceNum = function () { try{ $$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');return  $$('SZCAOcx').AxGetKeySeriesNumber();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                    // CertSubjectKeyID always returns an empty string, and ReadQianZhangInfo
                    // further down does the same.
                    sbJs.AppendLine(
                        "EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.QianZhangInfo = function () { try{ return $$('SZCASealOcx').SZCA_GetSealDataFromKey();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.CertYouXiaoQi = function () { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) return $$('SZCAOcx').AxGetCertInfo('TIMEE'); else return '';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                    // Mirrors SignData on the server: signing filter, key-store selection,
                    // detached mode, then AxSign, returning '' when no certificate is selected.
                    sbJs.AppendLine(
                        "EpCaObj.prototype.SignData = function (OrgData){ try{ var signedData = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); if (flag){$$('SZCAOcx').AxSetDetach(true); signedData = $$('SZCAOcx').AxSign(OrgData); } return signedData; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                    // The arguments are passed as (signature, original), and SingCerInfo is not
                    // used; a non-empty result maps to true.
                    sbJs.AppendLine(
                        "EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var result = false; var data = $$('SZCAOcx').AxVerifyDetach(SinInfo,OrgData);if (data != '') return true; else return result;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                    // Encrypt and Decrypt use the P1 selector pair, matching GetEncryptSK's key
                    // path and GetDecryptSK.
                    sbJs.AppendLine(
                        "EpCaObj.prototype.Encrypt = function (OrgData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1(); if (flag) result = $$('SZCAOcx').AxEnvelopP1(OrgData);return result;} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1();if (flag) result =  $$('SZCAOcx').AxDecodeP1(JiaMiData);return result;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.Bfjg = function () { try{ var DN = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { DN = $$('SZCAOcx').AxGetCertInfo('DN'); } return DN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                    // CheckPin sets the CSP once per page through Use, then asks a separate page
                    // object to check the PIN; it does not call CheckUserPin on this class.
                    sbJs.AppendLine(
                        "EpCaObj.prototype.CheckPin = function (pwd) { try{ if(Use==0) {$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');Use =1;}return $$('iWebOA').CheckUserPin(23, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                }
                else
                {
                    // This branch mirrors the custom one line for line. The only difference is
                    // that values are also written into the "[PID]"-prefixed fields.
                    sbJs.AppendLine("var Use = 0;");
                    sbJs.AppendLine(
                        "function IsUse(){if(Use==0){$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');Use =1;} };");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.InitClientCert = function () { try{ IsUse();return  $$('SZCAOcx').AxInit(); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.ClientSignCertSN = function() { try{$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn ='';if(flag) rtn= $$('SZCAOcx').AxGetCertInfo('SN'); else rtn= ''; $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                    // The CN field is written in both outcomes, the matching CN or '' when no part
                    // matches. When the key store cannot be selected, the field is left unchanged
                    // and the function returns undefined.
                    sbJs.AppendLine(
                        "EpCaObj.prototype.ClientSignCertCN = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag){var subject = $$('SZCAOcx').AxGetCertInfo('DN');var items = subject.split(','); var rtn1=''; for (var i = 0; i < items.length ; i++) {if (items[i].indexOf('CN=') > -1) { CN = items[i].split('=')[1]; rtn1 = CN; $$('[PID]CN').value=rtn1; return rtn1; }} rtn1= '';$$('[PID]CN').value=rtn1; return rtn1;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.SignCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn2 =''; if (flag) rtn2= $$('SZCAOcx').AxGetCertData();else rtn2= ''; $$('[PID]PublicKey').value=rtn2; return rtn2;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.EncCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn3 ='';if (flag) rtn3= $$('SZCAOcx').AxGetCertData(); else rtn3= '';$$('[PID]EPublicKey').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.DeviceNum = function () { try{ var rtn4 ='';$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');rtn4=  $$('SZCAOcx').AxGetKeySeriesNumber(); $$('[PID]DeviceNum').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn5 = '';$$('[PID]CK').value=rtn5; return rtn5;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn6 = $$('SZCASealOcx').SZCA_GetSealDataFromKey();$$('[PID]QZ').value=rtn6; return rtn6;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.CertYouXiaoQi = function () { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn7='';if (flag) rtn7= $$('SZCAOcx').AxGetCertInfo('TIMEE'); else rtn7= '';$$('[PID]YXQ').value=rtn7; return rtn7;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                    // The original text is written to its field before signing, so the page keeps
                    // it even when signing later throws.
                    sbJs.AppendLine(
                        "EpCaObj.prototype.SignData = function (OrgData){ try{ $$('[PID]OrgData').value=OrgData; var signedData = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); var rtn8='';if (flag){$$('SZCAOcx').AxSetDetach(true); signedData = $$('SZCAOcx').AxSign(OrgData);} rtn8 =  signedData;$$('[PID]DS').value=rtn8; return rtn8; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                    // VerifyData, Encrypt, Decrypt, Bfjg and CheckPin write no page fields in
                    // either branch.
                    sbJs.AppendLine(
                        "EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var result = false; var data = $$('SZCAOcx').AxVerifyDetach(SinInfo,OrgData);if (data != '') return true; else return result;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.Encrypt = function (OrgData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1(); if (flag) result = $$('SZCAOcx').AxEnvelopP1(OrgData);return result;} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1();if (flag) result =  $$('SZCAOcx').AxDecodeP1(JiaMiData);return result;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.Bfjg = function () { try{ var DN = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { DN = $$('SZCAOcx').AxGetCertInfo('DN'); } return DN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                    sbJs.AppendLine(
                        "EpCaObj.prototype.CheckPin = function (pwd) { try{ if(Use==0) {$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');Use =1;}return $$('iWebOA').CheckUserPin(23, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                }
                return sbJs;
            }

            //写客户端所需对象
            public override StringBuilder EpClientObj()
            {
                // Emits two zero-size object tags. Their ids are the names the generated script
                // looks up, so renaming either id breaks every script method that uses it.
                StringBuilder sbObj = new StringBuilder();
                sbObj.AppendLine(
                    "<object classid='CLSID:31D9C2D1-3BEC-4B25-87D6-16F6C3D75DE6' height='0' width='0' id='SZCAOcx' ></object>");
                sbObj.AppendLine(
                    "<object classid='CLSID:27DD22AC-F026-49FB-8733-AABB4DA82B8C' height='0' width='0' id='SZCASealOcx' ></object>");
                return sbObj;
            }

            public override string EpClientAxdName()
            {
                return "";
            }

            /// <summary>
            /// Returns a new empty builder, so this class adds no script through this path.
            /// </summary>
            public override StringBuilder EpClientJS4JS()
            {
                return new StringBuilder();
            }

            //证书类型 1个人 2单位
            public override string ZhengShuType()
            {
                return "2";
            }

            /// <summary>
            /// Returns the constant 2 without checking strPwd or calling the control.
            /// </summary>
            public override int CheckUserPin(string strPwd)
            {
                return 2;
            }

            //返回硬CA
            public override int GetCerType()
            {
                return 1;
            }
            /// <summary>
            /// Builds a new dictionary on each call with three fixed base64 values, labelled
            /// original data, public key certificate and signature value. The labels match the
            /// original-data, certificate and signature arguments of the verify methods, and
            /// because the keys are distinct, Add never throws here.
            /// </summary>
            public override Dictionary<string, string> T_SignInfo()
            {
                Dictionary<string, string> sigTestdictionary = new Dictionary<string, string>();
                sigTestdictionary.Add("数据原文", "MQ==");
                sigTestdictionary.Add("数据公钥", "MIIEujCCBCOgAwIBAgIILCy+B/IcaJ4wDQYJKoZIhvcNAQEFBQAwezELMAkGA1UEBhMCQ04xEjAQBgNVBAgTCUd1YW5nZG9uZzERMA8GA1UEBxMIU2hlbnpoZW4xJzAlBgNVBAoTHlNoZW5aaGVuIENlcnRpZmljYXRlIEF1dGhvcml0eTENMAsGA1UECxMEc3pjYTENMAsGA1UEAxMEU1pDQTAeFw0xNzEwMTIwNzExMTdaFw0yMDEwMTEwNzExMTdaMIGWMQswCQYDVQQGEwJDTjESMBAGA1UECAwJ6LS15bee55yBMRIwEAYDVQQHDAnotLXpmLPluIIxHzAdBgNVBAoMFua1i+aVsOeUqOaKleagh+WNleS9jUQxCjAIBgNVBAsTAVQxETAPBgNVBAsTCDUzMDEwMS00MR8wHQYDVQQDDBbmtYvmlbDnlKjmipXmoIfljZXkvY1EMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC3cSIfAgIzR9G7pIyv897C4vW2uZKx+Dua9SL8/3l+XD7RDJQ9Fl4Y5OJt9k3HjumSye7W4w/7Rx+kKa+AyI3qUEsi1z0zk83ADi0gw0RHfH25hhLfbgiL+/wsy9oGumzMixREP0Hj5hY02U1lEe6IPnQ+Ku1qfL9QqjvJpTKazQIDAQABo4ICKTCCAiUwFgYIKlYLB4PM6gwECgwINTMwMTAxLTQwFAYIKlYLB4PM6gUECAwGR0FKSlpYMA8GCCpWCweDzOoDBAMMAVQwDwYIKlYLB4PM6gIEAwwBRTALBgNVHQ8EBAMCBsAwIAYDVR0OAQH/BBYEFOLSHYWAVWlsLgPtNEqBnStRe0NBMCIGA1UdIwEB/wQYMBaAFKUFO0g2YnKelTwISvZBp/Dg6z7SMIHVBgNVHSAEgc0wgcowMgYEVR0gADAqMCgGCCsGAQUFBwIBFhxodHRwOi8vMTkyLjE2OC45LjE0OS9jcHMuaHRtMEkGCmCBHIJTAQEBAgEwOzA5BggrBgEFBQcCARYtaHR0cDovL3d3dy5zemNhLmNvbS5jbi9kb3duZmlsZS9jcHMveWdjcHMucGRmMEkGCmCBHIJTAQECAgEwOzA5BggrBgEFBQcCARYtaHR0cDovL3d3dy5zemNhLmNvbS5jbi9kb3duZmlsZS9jcHMveWdjcHMucGRmMIGnBgNVHR8EgZ8wgZwwcqBwoG6GbGxkYXA6Ly9zemNhLmR5bmRucy5vcmcvY249Y3JsMTQ1LE9VPUNSTCxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDAmoCSgIoYgaHR0cDovLzE5Mi4xNjguMTAwLjIxL2NybDE0NS5jcmwwDQYJKoZIhvcNAQEFBQADgYEABkeXa5zbp4V6JfvWaz//CUGch5mj7GUf8nhdKsufP5y8etNF8v/uxDpKE0gMfrxzyYojfl84Q2CWdbPXeVt0vQQbrvDzNZS/iAsZWOgt6t4Xhm5//hZPpoHHNPxFK3URbGDv5y9RN/2BhKWI5jJw2NhqILlsIcK1FLuHjtjNqlM=");
                sigTestdictionary.Add("数据签名值", "MIIGJAYJKoZIhvcNAQcCoIIGFTCCBhECAQExCzAJBgUrDgMCGgUAMAsGCSqGSIb3DQEHAaCCBL4wggS6MIIEI6ADAgECAggsLL4H8hxonjANBgkqhkiG9w0BAQUFADB7MQswCQYDVQQGEwJDTjESMBAGA1UECBMJR3Vhbmdkb25nMREwDwYDVQQHEwhTaGVuemhlbjEnMCUGA1UEChMeU2hlblpoZW4gQ2VydGlmaWNhdGUgQXV0aG9yaXR5MQ0wCwYDVQQLEwRzemNhMQ0wCwYDVQQDEwRTWkNBMB4XDTE3MTAxMjA3MTExN1oXDTIwMTAxMTA3MTExN1owgZYxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnotLXlt57nnIExEjAQBgNVBAcMCei0temYs+W4gjEfMB0GA1UECgwW5rWL5pWw55So5oqV5qCH5Y2V5L2NRDEKMAgGA1UECxMBVDERMA8GA1UECxMINTMwMTAxLTQxHzAdBgNVBAMMFua1i+aVsOeUqOaKleagh+WNleS9jUQwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBALdxIh8CAjNH0bukjK/z3sLi9ba5krH4O5r1Ivz/eX5cPtEMlD0WXhjk4m32TceO6ZLJ7tbjD/tHH6Qpr4DIjepQSyLXPTOTzcAOLSDDREd8fbmGEt9uCIv7/CzL2ga6bMyLFEQ/QePmFjTZTWUR7og+dD4q7Wp8v1CqO8mlMprNAgMBAAGjggIpMIICJTAWBggqVgsHg8zqDAQKDAg1MzAxMDEtNDAUBggqVgsHg8zqBQQIDAZHQUpKWlgwDwYIKlYLB4PM6gMEAwwBVDAPBggqVgsHg8zqAgQDDAFFMAsGA1UdDwQEAwIGwDAgBgNVHQ4BAf8EFgQU4tIdhYBVaWwuA+00SoGdK1F7Q0EwIgYDVR0jAQH/BBgwFoAUpQU7SDZicp6VPAhK9kGn8ODrPtIwgdUGA1UdIASBzTCByjAyBgRVHSAAMCowKAYIKwYBBQUHAgEWHGh0dHA6Ly8xOTIuMTY4LjkuMTQ5L2Nwcy5odG0wSQYKYIEcglMBAQECATA7MDkGCCsGAQUFBwIBFi1odHRwOi8vd3d3LnN6Y2EuY29tLmNuL2Rvd25maWxlL2Nwcy95Z2Nwcy5wZGYwSQYKYIEcglMBAQICATA7MDkGCCsGAQUFBwIBFi1odHRwOi8vd3d3LnN6Y2EuY29tLmNuL2Rvd25maWxlL2Nwcy95Z2Nwcy5wZGYwgacGA1UdHwSBnzCBnDByoHCgboZsbGRhcDovL3N6Y2EuZHluZG5zLm9yZy9jbj1jcmwxNDUsT1U9Q1JMLEM9Q04/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MCagJKAihiBodHRwOi8vMTkyLjE2OC4xMDAuMjEvY3JsMTQ1LmNybDANBgkqhkiG9w0BAQUFAAOBgQAGR5drnNunhXol+9ZrP/8JQZyHmaPsZR/yeF0qy58/nLx600Xy/+7EOkoTSAx+vHPJiiN+XzhDYJZ1s9d5W3S9BBuu8PM1lL+ICxlY6C3q3heGbn/+Fk+mgcc0/EUrdRFsYO/nL1E3/YGEpYjmMnDY2GoguWwhwrUUu4eO2M2qUzGCAS4wggEqAgEBMIGHMHsxCzAJBgNVBAYTAkNOMRIwEAYDVQQIEwlHdWFuZ2RvbmcxETAPBgNVBAcTCFNoZW56aGVuMScwJQYDVQQKEx5TaGVuWmhlbiBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAsTBHN6Y2ExDTALBgNVBAMTBFNaQ0ECCCwsvgfyHGieMAkGBSsOAwIaBQAwDQYJKoZIhvcNAQEBBQAEgYCEUbOp3hIqmgkDnRybLF9QSJi+C2LJLrGOgAYmEhLsbUEoWU2sEF1mc8ZaJRC2oNc9PCgxSgioD92MppwqjZAEw8187G+zPOJ2k+e5v7wYEHKUfiGhKx7jo57bKgU8tnMdJJzAGFuH83KgqMIR5s4WqfSKSq9jiEMkS2Vo3fxe6g==");
                return sigTestdictionary;
            }
            
        }

}
