/*
 * Adapts CommonCA to a smart-card certificate driver reached through NetONEX COM objects.
 * SignCertInit and EncryCertInit load a signing and an encryption certificate from the smart-card
 * interface into fields, and the getters then read properties off those stored objects. SignData
 * and the key branch of GetEncryptSK ask for a PIN once through frmPassWord and keep it in pin for
 * later calls. Verification and file-based encryption build a temporary certificate from Base64
 * text and do not touch the stored ones. EpClientObj and EpClientJS emit HTML object tags and
 * JavaScript that repeat the same operations in the browser. Most calls into certificates catch
 * exceptions, log them through WriteLog and, where a value is due, return a fallback such as "",
 * "0" or 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NetONEX;
using System.IO;
using SOFSDK;

namespace NorvoBex.GZLCA
{
    /// <summary>
    /// Instance state is shared across calls: Signcrtx, Encrycrtx and pin survive from one call to
    /// the next, so CertInit (or SignCertInit/EncryCertInit) must run before the getters return
    /// anything but "".
    /// </summary>
    class GZLCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this array itself, not a copy, so a caller that changes an element
        /// changes what every later call sees.
        /// </summary>
        private string[] ProgIDS = new string[] { "NetONEX.SealControlX.1", "HAPI.Application.20120111" };
        /// <summary>
        /// An empty string means no PIN has been entered yet. SignData and GetEncryptSK prompt only
        /// while it is empty and reuse the stored value afterwards. SignData resets it to "" on any
        /// failure; CAClose does not reset it.
        /// </summary>
        private string pin = "";
        /// <summary>
        /// Assigned by SignCertInit and cleared by CAClose and CertInit. While it is null, every
        /// getter that reads it throws NullReferenceException, and that method's catch turns the
        /// exception into "" or, in CheckUserPin, into 2.
        /// </summary>
        private NetONEX.CertificateX Signcrtx = null;
        /// <summary>
        /// Overwritten by EncryCertInit, by the key branch of GetEncryptSK and by GetDecryptSK, so
        /// GetCertEncrypt returns whichever certificate was selected last.
        /// </summary>
        private NetONEX.CertificateX Encrycrtx = null;
        /// <summary>
        /// Each method that needs Base64 conversion creates a new instance here, so no call depends
        /// on a value left by an earlier call.
        /// </summary>
        private NetONEX.Base64XClass b64x = null;

        #region 实现的接口
        /// <summary>
        /// Returns the same constant for every call. Nothing in this class reads it back.
        /// </summary>
        public override int CAType()
        {
            return 163;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        #endregion

        /// <summary>
        /// 初始化GZLCA签名证书
        /// </summary>
        public void SignCertInit()
        {
            // Selects the signing certificate. When Load returns 1, the only entry is taken
            // without any UI; any other result, including 0, opens the selection dialog. If
            // anything throws, the error is logged and shown, and Signcrtx keeps whatever it held
            // before the failing step.
            try
            {
                //***********获取签名证书*********
                NetONEX.CertificateCollectionXClass colx = new NetONEX.CertificateCollectionXClass();

                // The key-usage and crypto-interface filters are set before Load so that the
                // loaded collection reflects them.
                colx.CF_KeyUsage = (int)NetONEX.CertificateUsageFlagsX.CF_SIGNING_CERT;
                //设置存储格式为硬证书
                colx.CryptoInterface = (uint)NetONEX.CryptoInterfaceIdentifierX.SCCI_SMARTCARD_CRYPTO_INTERFACE;
                int state = colx.Load();
                if (state == 1)
                {
                    Signcrtx = colx.GetAt(0);
                }
                else
                {
                    Signcrtx = colx.SelectCertificateDialog();
                    // Quiet is set only on the dialog path; a certificate taken through GetAt(0)
                    // keeps the library default.
                    Signcrtx.Quiet = 1;
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, so callers must check Signcrtx for null rather
                // than rely on an exception.
                WriteLog(LogLevel.Error, "GZLCA签名证书初始化异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace);
                ShowLog(ex.Message);
            }
        }
        /// <summary>
        /// 初始化GZLCA加密证书
        /// </summary>
        public void EncryCertInit()
        {
            // Same selection rule as SignCertInit, but it filters on encryption usage and stores
            // the result in Encrycrtx.
            try
            {
                //***********获取加密证书**********

                NetONEX.CertificateCollectionXClass colx = new NetONEX.CertificateCollectionXClass();
                colx.CF_KeyUsage = (int)CertificateUsageFlagsX.CF_ENCRYPT_CERT;
                colx.CryptoInterface = (uint)NetONEX.CryptoInterfaceIdentifierX.SCCI_SMARTCARD_CRYPTO_INTERFACE;
                int state = colx.Load();
                if (state == 1)
                {
                    Encrycrtx = colx.GetAt(0);
                }
                else
                {
                    Encrycrtx = colx.SelectCertificateDialog();
                    Encrycrtx.Quiet = 1;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZLCA加密证书初始化异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace);
                ShowLog(ex.Message);
            }
        }

        /// <summary>
        /// CA初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // Returns 1 for any CAType without touching the device. Certificates are loaded later
            // by CertInit.
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZLCA驱动初始化异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace);
                ShowLog(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// CA关闭
        /// </summary>
        public override void CAClose()
        {
            // Only the certificate and Base64 references are dropped. The cached pin stays, so a
            // later SignData or GetEncryptSK reuses it without prompting.
            Signcrtx = null;
            Encrycrtx = null;
            b64x = null;
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Clears both fields first so that a failure inside either init, which is swallowed,
            // shows up as null and gives 0 instead of leaving a stale certificate in place. The
            // signing certificate is selected before the encryption one, and each may open a
            // dialog. CertType, szSignCert and szEncCert are not read.
            try
            {
                Signcrtx = null;
                Encrycrtx = null;
                this.SignCertInit();
                this.EncryCertInit();
                if (Signcrtx == null || Encrycrtx == null)
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZLCA证书初始化异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Reads the serial of the signing certificate only. Before CertInit the field is
                // null, and the catch returns "".
                return Signcrtx.SerialNumber; ;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZLCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书的单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Splits Subject on commas, takes the last piece and returns the text after its
                // first '='. For example, a Subject ending in ", CN=Example" gives " CN=Example",
                // which splits into [" CN", "Example"] and returns "Example". A last piece with no
                // '=' makes index 1 throw, and the method returns "".
                string[] Issu = Signcrtx.Subject.Split(',');
                string[] Issu1 = Issu[Issu.Length - 1].Split('=');
                return Issu1[1].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZLCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace);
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
                // Passes on the NotAfterSystemTime text exactly as the library formats it; nothing
                // is parsed here.
                return Signcrtx.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZLCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is ignored, and the signing certificate's Issuer is returned for any
                // argument.
                return Signcrtx.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZLCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace);
                return ""; ;
            }
        }

        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the Content property of the signing certificate, not that of the
                // encryption certificate.
                return Signcrtx.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZLCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// PKCS1签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Re-selects the signing certificate on every call, so a dialog can appear each
                // time when Load does not return 1. Because SignCertInit swallows its errors,
                // Signcrtx may still hold an earlier certificate or null at this point. nDigest is
                // not read.
                this.SignCertInit();
                // A blank entry leaves pin as "", so the next call prompts again.
                if (pin == "")
                {
                    frmPassWord frm = new frmPassWord();
                    frm.ShowDialog();
                    pin = frm.passText;
                }
                // The PIN is set on the certificate object before PKCS1String so that the
                // private-key operation can use it.
                Signcrtx.UserPIN = pin;
                return Signcrtx.PKCS1String(strData).ToString();
            }
            catch (Exception ex)
            {
                // Clearing the cached PIN on any failure means a wrong PIN is not reused; the next
                // call prompts again.
                pin = "";
                WriteLog(LogLevel.Error, "GZLCA签名异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// PKCS1验签
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Builds a certificate from the Base64 text in strCer and checks the PKCS1 signature
            // StrDs against the Base64 encoding of strOrgData. It returns "1" only when
            // PKCS1Verify returns 0. A bad certificate string and a failed signature both give
            // "0", so callers cannot tell them apart. nDigest, strAddress, intPort and
            // intSerVerify are not read.
            try
            {
                NetONEX.CertificateCollectionXClass colx = new NetONEX.CertificateCollectionXClass();
                NetONEX.CertificateX verifyCrtx = colx.CreateCertificateBase64(strCer);
                b64x = new NetONEX.Base64XClass();
                // The original text is Base64-encoded before verification. The generated
                // VerifyData and VerifyFile script functions do the same, so client and server
                // check the same input.
                if (verifyCrtx.PKCS1Verify(StrDs, b64x.EncodeString(strOrgData)) == 0)
                {

                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZLCA验签异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 服务端验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Returns "0" for any input, so callers always see a failed check.
            return "0";
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns Content of the encryption certificate selected most recently by any of
                // the three methods that assign Encrycrtx.
                return Encrycrtx.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZLCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 公钥加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // The path is chosen by whether strCertPath names an existing file. The file branch
            // seals with that certificate and needs no PIN or device. The other branch selects the
            // encryption certificate from the smart card, sets the cached PIN and seals with it.
            // Either branch returns "" on failure.
            string strEncryptSK = "";
            if (File.Exists(strCertPath))
            {
                ShowLog("\tGZLCA使用软证书加密");
                try
                {
                    string TempStr = System.IO.File.ReadAllText(strCertPath);
                    // Removes the PEM armour and line breaks to leave one Base64 body. For
                    // example, "-----BEGIN CERTIFICATE-----\r\nMIIB...\r\n-----END
                    // CERTIFICATE-----" becomes "MIIB...", which CreateCertificateBase64 accepts.
                    TempStr = TempStr.Replace("-----BEGIN CERTIFICATE-----", "");
                    TempStr = TempStr.Replace("-----END CERTIFICATE-----", "");
                    TempStr = TempStr.Replace("\r", "");
                    TempStr = TempStr.Replace("\n", "");
                    b64x = new NetONEX.Base64XClass();
                    NetONEX.CertificateCollectionXClass colx = new NetONEX.CertificateCollectionXClass();
                    NetONEX.CertificateX fileCrtx = colx.CreateCertificateBase64(TempStr);
                    // The data is Base64-encoded before EnvSeal. GetDecryptSK decodes after
                    // EnvOpen, so the two methods form a matching pair.
                    strEncryptSK = fileCrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GZLCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tGZLCA使用CA锁加密");
                try
                {
                    NetONEX.CertificateCollectionXClass colx = new NetONEX.CertificateCollectionXClass();
                    b64x = new NetONEX.Base64XClass();
                    colx.CF_KeyUsage = (int)NetONEX.CertificateUsageFlagsX.CF_ENCRYPT_CERT;
                    colx.CryptoInterface = (uint)NetONEX.CryptoInterfaceIdentifierX.SCCI_SMARTCARD_CRYPTO_INTERFACE;
                    // Uses the same one-entry-or-dialog rule as EncryCertInit, and it overwrites
                    // Encrycrtx, which changes what GetCertEncrypt returns afterwards.
                    if (colx.Load() == 1)
                    {
                        Encrycrtx = colx.GetAt(0);
                    }
                    else
                    {
                        Encrycrtx = colx.SelectCertificateDialog();
                        Encrycrtx.Quiet = 1;
                    }
                    // Shares the cached PIN with SignData, so a PIN entered for signing is reused
                    // here and the reverse. A failure in this branch does not clear it.
                    if (pin == "")
                    {
                        frmPassWord frm = new frmPassWord();
                        frm.ShowDialog();
                        pin = frm.passText;
                    }
                    Encrycrtx.UserPIN = pin;
                    strEncryptSK = Encrycrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GZLCA读Key加密异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return strEncryptSK;
        }

        /// <summary>
        /// 私钥解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // Opens the envelope with the encryption certificate and then Base64-decodes the
            // result, reversing both steps of GetEncryptSK. The cached pin is not assigned to
            // UserPIN here.
            try
            {
                NetONEX.CertificateCollectionXClass colx = new NetONEX.CertificateCollectionXClass();
                b64x = new NetONEX.Base64XClass();
                colx.CF_KeyUsage = (int)NetONEX.CertificateUsageFlagsX.CF_ENCRYPT_CERT;
                colx.CryptoInterface = (uint)NetONEX.CryptoInterfaceIdentifierX.SCCI_SMARTCARD_CRYPTO_INTERFACE;
                // The return value of Load is discarded, so the selection dialog opens even when
                // exactly one certificate is present, unlike EncryCertInit.
                colx.Load();
                Encrycrtx =colx.SelectCertificateDialog ();
                Encrycrtx.Quiet = 1;
                string cipherdata = Encrycrtx.EnvOpen(strData);
                return b64x.DecodeString(cipherdata);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZLCA数据解密异常：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// pdf签名进行客户端验证
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so no script is emitted through this entry point.
            return new StringBuilder();
        }

        /// <summary>
        /// pdf签名进行客户端验证
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // UseCustomLayOut picks between two scripts that are identical except that the
            // non-custom one adds SignFile and VerifyFile, so any change to a shared function must
            // be made in both branches. The script uses EpCaObj, $$ and ThrowEx without defining
            // them, so the page must provide them before it runs.
            StringBuilder sbScript = new StringBuilder();
            if (UseCustomLayOut)
            {

                // These page-level variables are shared across the script functions: the init
                // functions set Signcrtx, Encrycrtx, colx and b64x, and SealType sets obj, which
                // QianZhangInfo tests against ''.
                sbScript.AppendLine("var Signcrtx = ''; var Encrycrtx=''");
                sbScript.AppendLine("var colx=''; var b64x =''; var obj ='';");
                sbScript.AppendLine("var id = ''; var info = ''; ");
                // Appends " GMT" to the given text so the Date constructor reads it as UTC, then
                // formats it in the browser's local date and time.
                sbScript.AppendLine("function gmtTime2LocalTime(gmtTime){ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt); return localTime.toLocaleDateString() +' '+ localTime.toLocaleTimeString(); } ");

                sbScript.AppendLine(" function SealType () ");
                sbScript.AppendLine(" { ");
                // Checks AlvorioPDFControl1_obj1 to obj6 in order. Each one is hidden, and the
                // first that getSealObject reports ready is shown, stored in obj and ends the
                // loop. When none is ready, obj stays ''.
                sbScript.AppendLine(" for (var i = 1; i < 7; i++) ");
                sbScript.AppendLine(" { ");
                sbScript.AppendLine(" id = \"AlvorioPDFControl1_obj\" + i; ");
                sbScript.AppendLine(" document.getElementById(\"AlvorioPDFControl1_obj\" + i).style.display = \"none\"; ");
                sbScript.AppendLine(" if (getSealObject(\"AlvorioPDFControl1_obj\" + i)) ");
                sbScript.AppendLine(" { ");
                sbScript.AppendLine(" document.getElementById(\"AlvorioPDFControl1_obj\" + i).style.display = \"block\"; ");
                sbScript.AppendLine(" obj=document.getElementById(\"AlvorioPDFControl1_obj\" + i); ");
                sbScript.AppendLine(" break; ");
                sbScript.AppendLine(" } ");
                sbScript.AppendLine(" } ");
                sbScript.AppendLine(" } ");

                sbScript.AppendLine(" function getSealObject(id) ");
                sbScript.AppendLine(" {var sealObj = '';  ");
                // Only the obj6 id contains '6' after its first character, so only obj6 is checked
                // through the TZKeyOcx element instead of itself. A missing element, a false
                // USBKeyReady result or any exception all give false.
                sbScript.AppendLine(" if (document.getElementById(id).id.indexOf('6') > 0) ");
                sbScript.AppendLine(" sealObj = document.getElementById('TZKeyOcx'); ");
                sbScript.AppendLine(" else sealObj = document.getElementById(id); ");
                sbScript.AppendLine(" if (!sealObj) {return false;} try { if (sealObj.USBKeyReady()) return true;  ");
                sbScript.AppendLine("else return false;} catch (e) { return false; } ");
                sbScript.AppendLine(" } ");

                sbScript.AppendLine("function SpecialSealComp (obj) ");
                sbScript.AppendLine("{ ");
                // Maps the classid of the chosen control to the strings '1', '2' or '3' and
                // returns the number 4 otherwise. QianZhangInfo compares against the strings, so
                // any other control falls to its final else branch.
                sbScript.AppendLine("if (obj.classid == 'CLSID:07EF1325-D04C-406A-9521-6556DF3E26D8') {return '1';} ");
                sbScript.AppendLine("else if (obj.classid == 'CLSID:358327D8-B2C5-402F-B1F5-DD89FAA68B63') {return '2';} ");
                sbScript.AppendLine("else if (obj.classid == 'CLSID:39E08D82-C8AC-4934-BE07-F6E816FD47A5') {  return '3';} ");
                sbScript.AppendLine("else return 4;} ");

                // Unlike the C# SignCertInit, the script version always opens the selection
                // dialog. Key usage and crypto interface are written as literal numbers.
                sbScript.AppendLine("EpCaObj.prototype.SignCertInit = function () { colx = $$('netonex').CreateCertificateCollectionXInstance();colx.CF_KeyUsage=32;colx.CryptoInterface = 3;colx.load();Signcrtx = colx.SelectCertificateDialog();Signcrtx.Quiet = 1;}");
                sbScript.AppendLine("EpCaObj.prototype.EncryCertInit = function () { colx = $$('netonex').CreateCertificateCollectionXInstance();colx.CF_KeyUsage=16;colx.CryptoInterface = 3;colx.load();Encrycrtx = colx.SelectCertificateDialog();Encrycrtx.Quiet = 1; }");
                sbScript.AppendLine("EpCaObj.prototype.SignInit = function () {b64x=$$('netonex').CreateBase64XInstance();colx = $$('netonex').CreateCertificateCollectionXInstance();colx.CF_KeyUsage=32;colx.CryptoInterface = 3;colx.load();}");
                // Selects the signing certificate first, then the encryption certificate. On
                // success it returns true; any exception goes to ThrowEx.
                sbScript.AppendLine("EpCaObj.prototype.InitClientCert = function () {  try{ this.SignCertInit();this.EncryCertInit();return true;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sbScript.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {  try{ return Signcrtx.SerialNumber;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Returns the part of Subject between the first 'CN=' and the next 'CN=' or the
                // end. For example, "C=CN, O=Org, CN=Name" gives "Name". A Subject with no 'CN='
                // gives undefined.
                sbScript.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {  try{ var rtn = Signcrtx.Subject;return rtn.split('CN=')[1];}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbScript.AppendLine("EpCaObj.prototype.SignCert = function () { try{  return Signcrtx.Content;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
                sbScript.AppendLine("EpCaObj.prototype.EncCert = function () {  try{  return Encrycrtx.Content;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
                // Returns the signing certificate serial, the same value as ClientSignCertSN.
                sbScript.AppendLine("EpCaObj.prototype.DeviceNum = function () {  try{ return Signcrtx.SerialNumber;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // Always returns an empty string.
                sbScript.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {  try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // Calls SealType and returns '' when no control is ready. Type '1' retries
                // ReadSealInfoBase64 up to five times until it returns a non-empty result. Type
                // '2' calls FX_SignPDF_AddAboutLicense with the embedded string before each read,
                // also up to five times. Type '3' switches obj to the KG_HADR_FACE element and
                // reads once. Any other type reads once.
                sbScript.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {  try{ SealType(); if(obj==''){return '';}if (SpecialSealComp(obj) == '1') { for (var i = 0; i < 5; i++) { info = obj.ReadSealInfoBase64(); if (info != '') break; } } else if(SpecialSealComp(obj)=='2') {  for (var i = 0; i < 5; i++) { obj.FX_SignPDF_AddAboutLicense(\"3LKzp8gknhTBrYi1xoUCHJs3rdbeMSjTabufvyVSkis5s/47y9PRwnoy923L09tYjUhxtrGxXLDV1lAGAP5t7r/LlRKM3xe39elUfaQOkJrpwBYB5ZK4aWKS7bgkuKGXIP7v+XxFp9rIWv8JothGtVr7J1JUUX4tBHj6pyYLGZhI7CTszRbhDgZla7kdKPXghzCfbK8ZdKHhh+B+XD+qXTohr5XECgzqdqkP+4ghMTxkJZ8BAtf9jxzoJknPNEnZMVBp4HGYkqPiZhuwNpR57g==\");   info = obj.ReadSealInfoBase64();   if (info != '')   break; } }else if(SpecialSealComp(obj)=='3') { obj = document.getElementById(\"KG_HADR_FACE\");  info = obj.ReadSealInfoBase64(); }else{ info = obj.ReadSealInfoBase64(); }; var rtn =info;return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sbScript.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{  return Signcrtx.NotAfterSystemTime;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Signs with whichever certificate InitClientCert or SignCertInit last stored in
                // Signcrtx; no PIN is set here.
                sbScript.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {  try{ return Signcrtx.PKCS1String(OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // SignInit supplies fresh colx and b64x objects. The original is Base64-encoded
                // before PKCS1Verify, as in the C# DataVerify, and the function returns true only
                // when the result is 0.
                sbScript.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {  try{ this.SignInit();var verCrtx = colx.CreateCertificateBase64(SingCerInfo);return verCrtx.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;} catch(ex) { ThrowEx('验证签名失败！');}}"); 
                // After selection, a new certificate object is created from Encrycrtx.Content and
                // replaces Encrycrtx, so sealing works the way the file branch of GetEncryptSK
                // does, including the Base64 step.
                sbScript.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {  try{ this.EncryCertInit();b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance();  var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue);  return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Re-selects the encryption certificate and opens the envelope with it, then
                // Base64-decodes to reverse Encrypt. The error message appends ex.description.
                sbScript.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {  try{ this.EncryCertInit();colx = $$('netonex').CreateCertificateCollectionXInstance();b64x = $$('netonex').CreateBase64XInstance();colx.CF_KeyUsage=16;colx.CryptoInterface = 3;colx.load();var cipherData = Encrycrtx.EnvOpen(JiaMiData);return b64x.DecodeString(cipherData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sbScript.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Signcrtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Loads without any usage filter and picks a certificate only when Load returns 1.
                // Otherwise crtx is undefined, VerifyPIN throws and ThrowEx runs. The function
                // returns 1 when VerifyPIN gives 0 and undefined for any other result.
                sbScript.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {  try{ colx = $$('netonex').CreateCertificateCollectionXInstance();var crtxNumber = colx.Load();if(crtxNumber==1){var crtx = colx.GetAt(0);}if(crtx.VerifyPIN(pwd)==0){return 1;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                sbScript.AppendLine("var Signcrtx = ''; var Encrycrtx=''");
                sbScript.AppendLine("var colx=''; var b64x =''; var obj ='';");
                sbScript.AppendLine("var id = ''; var info = ''; ");
                sbScript.AppendLine("function gmtTime2LocalTime(gmtTime){ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt); return localTime.toLocaleDateString() +' '+ localTime.toLocaleTimeString(); } ");

                sbScript.AppendLine(" function SealType () ");
                sbScript.AppendLine(" { ");
                sbScript.AppendLine(" for (var i = 1; i < 7; i++) ");
                sbScript.AppendLine(" { ");
                sbScript.AppendLine(" id = \"AlvorioPDFControl1_obj\" + i; ");
                sbScript.AppendLine(" document.getElementById(\"AlvorioPDFControl1_obj\" + i).style.display = \"none\"; ");
                sbScript.AppendLine(" if (getSealObject(\"AlvorioPDFControl1_obj\" + i)) ");
                sbScript.AppendLine(" { ");
                sbScript.AppendLine(" document.getElementById(\"AlvorioPDFControl1_obj\" + i).style.display = \"block\"; ");
                sbScript.AppendLine(" obj=document.getElementById(\"AlvorioPDFControl1_obj\" + i); ");
                sbScript.AppendLine(" break; ");
                sbScript.AppendLine(" } ");
                sbScript.AppendLine(" } ");
                sbScript.AppendLine(" } ");

                sbScript.AppendLine(" function getSealObject(id) ");
                sbScript.AppendLine(" {var sealObj = '';  ");
                sbScript.AppendLine(" if (document.getElementById(id).id.indexOf('6') > 0) ");
                sbScript.AppendLine(" sealObj = document.getElementById('TZKeyOcx'); ");
                sbScript.AppendLine(" else sealObj = document.getElementById(id); ");
                sbScript.AppendLine(" if (!sealObj) {return false;} try { if (sealObj.USBKeyReady()) return true;  ");
                sbScript.AppendLine("else return false;} catch (e) { return false; } ");
                sbScript.AppendLine(" } ");

                sbScript.AppendLine("function SpecialSealComp (obj) ");
                sbScript.AppendLine("{ ");
                sbScript.AppendLine("if (obj.classid == 'CLSID:07EF1325-D04C-406A-9521-6556DF3E26D8') {return '1';} ");
                sbScript.AppendLine("else if (obj.classid == 'CLSID:358327D8-B2C5-402F-B1F5-DD89FAA68B63') {return '2';} ");
                sbScript.AppendLine("else if (obj.classid == 'CLSID:39E08D82-C8AC-4934-BE07-F6E816FD47A5') {  return '3';} ");
                sbScript.AppendLine("else return 4;} ");

                sbScript.AppendLine("EpCaObj.prototype.SignCertInit = function () { colx = $$('netonex').CreateCertificateCollectionXInstance();colx.CF_KeyUsage=32;colx.CryptoInterface = 3;colx.load();Signcrtx = colx.SelectCertificateDialog();Signcrtx.Quiet = 1;}");
                sbScript.AppendLine("EpCaObj.prototype.EncryCertInit = function () { colx = $$('netonex').CreateCertificateCollectionXInstance();colx.CF_KeyUsage=16;colx.CryptoInterface = 3;colx.load();Encrycrtx = colx.SelectCertificateDialog();Encrycrtx.Quiet = 1; }");
                sbScript.AppendLine("EpCaObj.prototype.SignInit = function () {b64x=$$('netonex').CreateBase64XInstance();colx = $$('netonex').CreateCertificateCollectionXInstance();colx.CF_KeyUsage=32;colx.CryptoInterface = 3;colx.load();}");
                sbScript.AppendLine("EpCaObj.prototype.InitClientCert = function () {  try{ this.SignCertInit();this.EncryCertInit();return true;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sbScript.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {  try{ return Signcrtx.SerialNumber;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sbScript.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {  try{ var rtn = Signcrtx.Subject;return rtn.split('CN=')[1];}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbScript.AppendLine("EpCaObj.prototype.SignCert = function () { try{  return Signcrtx.Content;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
                sbScript.AppendLine("EpCaObj.prototype.EncCert = function () {  try{  return Encrycrtx.Content;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
                sbScript.AppendLine("EpCaObj.prototype.DeviceNum = function () {  try{ return Signcrtx.SerialNumber;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sbScript.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {  try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sbScript.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {  try{ SealType(); if(obj==''){return '';}if (SpecialSealComp(obj) == '1') { for (var i = 0; i < 5; i++) { info = obj.ReadSealInfoBase64(); if (info != '') break; } } else if(SpecialSealComp(obj)=='2') {  for (var i = 0; i < 5; i++) { obj.FX_SignPDF_AddAboutLicense(\"3LKzp8gknhTBrYi1xoUCHJs3rdbeMSjTabufvyVSkis5s/47y9PRwnoy923L09tYjUhxtrGxXLDV1lAGAP5t7r/LlRKM3xe39elUfaQOkJrpwBYB5ZK4aWKS7bgkuKGXIP7v+XxFp9rIWv8JothGtVr7J1JUUX4tBHj6pyYLGZhI7CTszRbhDgZla7kdKPXghzCfbK8ZdKHhh+B+XD+qXTohr5XECgzqdqkP+4ghMTxkJZ8BAtf9jxzoJknPNEnZMVBp4HGYkqPiZhuwNpR57g==\");   info = obj.ReadSealInfoBase64();   if (info != '')   break; } }else if(SpecialSealComp(obj)=='3') { obj = document.getElementById(\"KG_HADR_FACE\");  info = obj.ReadSealInfoBase64(); }else{ info = obj.ReadSealInfoBase64(); }; var rtn =info;return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sbScript.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{  return Signcrtx.NotAfterSystemTime;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sbScript.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {  try{ return Signcrtx.PKCS1String(OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sbScript.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {  try{ this.SignInit();var verCrtx = colx.CreateCertificateBase64(SingCerInfo);return verCrtx.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;} catch(ex) { ThrowEx('验证签名失败！');}}"); 
                // Hashes the file through the iWebOA element and signs the hash text directly with
                // Signcrtx.
                sbScript.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {   try{ var hashValue = $$('iWebOA').HashFile(FilePath);return Signcrtx.PKCS1String(hashValue);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                // Verifies the Base64 encoding of the file hash, matching how VerifyData treats
                // its original, so the result is true only when PKCS1Verify returns 0.
                sbScript.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try{  var hashValue = $$('iWebOA').HashFile(FilePath);this.SignInit(); var verCrtx = colx.CreateCertificateBase64(SingCerInfo);return verCrtx.PKCS1Verify(SinInfo, b64x.EncodeString(hashValue)) ==0;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sbScript.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {  try{ this.EncryCertInit();b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance();  var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue);  return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sbScript.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {  try{ this.EncryCertInit();colx = $$('netonex').CreateCertificateCollectionXInstance();b64x = $$('netonex').CreateBase64XInstance();colx.CF_KeyUsage=16;colx.CryptoInterface = 3;colx.load();var cipherData = Encrycrtx.EnvOpen(JiaMiData);return b64x.DecodeString(cipherData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sbScript.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Signcrtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sbScript.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {  try{ colx = $$('netonex').CreateCertificateCollectionXInstance();var crtxNumber = colx.Load();if(crtxNumber==1){var crtx = colx.GetAt(0);}if(crtx.VerifyPIN(pwd)==0){return 1;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }

            return sbScript;
        }
        /// <summary>
        /// 客户端组件坏境准备
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Emits zero-size object tags whose ids the script depends on: 'netonex' is used by
            // every $$('netonex') call, obj1 to obj6 by SealType, KG_HADR_FACE by QianZhangInfo
            // type '3', and TZKeyOcx by the obj6 readiness check.
            StringBuilder Signobj = new StringBuilder();
            Signobj.AppendLine(@"<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            Signobj.AppendLine(@"<object classid='CLSID:07EF1325-D04C-406A-9521-6556DF3E26D8' PDFType='4' id='AlvorioPDFControl1_obj1' width='0' height='0'></object>");
            Signobj.AppendLine(@"<object classid='CLSID:358327D8-B2C5-402F-B1F5-DD89FAA68B63' PDFType='9'  id='AlvorioPDFControl1_obj2' width='0' height='0'></object>");
            Signobj.AppendLine(@"<object classid='CLSID:39E08D82-C8AC-4934-BE07-F6E816FD47A5' PDFType='2'  id='AlvorioPDFControl1_obj3' width='0' height='0'></object>");
            Signobj.AppendLine(@"<object classid='CLSID:101718EA-1CBC-41F4-9198-3E365FF77EA8' id='KG_HADR_FACE' width='0' height='0'></object>");
            Signobj.AppendLine(@"<object classid='CLSID:6E5DE5B4-D52D-4B5D-ACA7-AF0BBAF85332' PDFType='13'  id='AlvorioPDFControl1_obj4' width='0' height='0'></object>");
            Signobj.AppendLine(@"<object classid='CLSID:27DD22AC-F026-49FB-8733-AABB4DA82B8C' PDFType='16'  id='AlvorioPDFControl1_obj5' width='0' height='0'></object>");
            Signobj.AppendLine(@"<object classid='CLSID:8537D1E8-73B4-4060-8AC5-8817E3344C8E' PDFType='27'  id='AlvorioPDFControl1_obj6' width='0' height='0'></object>");
            Signobj.AppendLine(@"<object classid='CLSID:748c3084-813e-4f3a-b6e1-335040958025' id='TZKeyOcx' width='0' height='0'  ></object>");
            return Signobj;
        }

        /// <summary>
        /// 获取客户端要用到的axd文件名
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns an empty name for any call.
            return "";
        }

       //返回证书类型
        /// <summary>
        /// GZLCA返回证书类型为2
        /// </summary>
        /// <returns></returns>
        public override String ZhengShuType()
        {
            // Returns a constant that does not depend on the loaded certificates.
            return "2";
        }

        /// <summary>
        /// 校验用户密码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Returns 1 when VerifyPIN gives 0 and 0 for any other result. Any exception,
                // including a null Signcrtx before CertInit, returns 2. A PIN that passes is not
                // stored in the pin field.
                if (Signcrtx.VerifyPIN(strPwd) == 0)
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
                WriteLog(LogLevel.Error, "GZLCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "GZLCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// CA证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Returns a constant that is separate from the value CAType returns.
            return 1;
        }

        /// <summary>
        /// 客户端签章验证单元测试
        /// </summary>
        /// <returns></returns>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // Each call builds a new dictionary, so callers may change it freely. The fixed keys
            // label the original data, the certificate and the signature value, and all three
            // values are Base64 text.
            Dictionary<string, string> sign = new Dictionary<string, string> ();
            sign.Add("数据原文", "MQ==");
            sign.Add("数据公钥", "MIIDZTCCAk2gAwIBAgIPBwAFIBgDIBEAAAAAJolIMA0GCSqGSIb3DQEBBQUAME8xCzAJBgNVBAYTAkNOMTEwLwYDVQQKDChHVUlaSE9VIEVMRUNUUk9OSUMgQ0VSVElGSUNBVEVTIENPLixMVEQuMQ0wCwYDVQQDDARHWkNBMB4XDTE4MDMxOTE2MDAwMFoXDTE5MDMxOTE2MDAwMFowgYgxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnotLXlt57nnIExEjAQBgNVBAcMCei0temYs");
            sign.Add("数据签名值", "jBwKCQ8X5GpsXgikREnYKAPVqHsoZgMyDuzf9sVdYDL1nJsASr4nIA7DTXX03d2bl8nPb/O+gqsp3h0JZJk5k3M7+lOVzUjsrBOuXC7jVNNWdtndODhlSnO199oLrbeNGx0YpEklUcbRXERSSxpeuZ6w98HDuUIVVcMiJC/YWr0=");
            return sign;
        }

       
    }
}
