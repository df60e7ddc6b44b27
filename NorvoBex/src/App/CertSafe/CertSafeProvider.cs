/*
 * Wraps a COM signing control, hosted on an invisible WinForms form, so that it can serve as the
 * provider behind the NorvoBex.CommonCA base class. CAInit creates the control. CertInit then
 * reads the user list to get certSN and fetches two Base64 certificates: type 1 goes into
 * certContent and type 2 into certEncrypt. The info getters parse certContent, signing and
 * decryption use certSN, and encryption uses either a PEM file's key or certEncrypt. Every control
 * call returns JSON whose ErrCode is "0" on success, with the data in a Response object.
 * EpClientJS and EpClientObj emit the matching browser-side script and object tags, and CAClose
 * clears the cached state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Forms;
using AxRS_CertSafeLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CaContracts;

namespace App.CertSafe
{
    internal class CertSafeProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// This field is null until CAInit runs, and it is null again after CAClose or
        /// CheckUserPin. Calls made while it is null throw, and each public method's catch turns
        /// that into its failure value.
        /// </summary>
        AxRS_CertSafe RS_CertSafe_Client_skf;
        /// <summary>
        /// Identifier of the user's certificate, taken from the user list by LoadUserCertId and
        /// passed to every key operation (status, login, sign, decrypt, device info). It stays
        /// empty until LoadUserCertId succeeds.
        /// </summary>
        string certSN = "";
        /// <summary>
        /// Base64 of the certificate fetched with type 1. ReadCertInfo parses it for every info
        /// getter, and GetCertConext returns it as is.
        /// </summary>
        string certContent = "";
        /// <summary>
        /// Base64 of the certificate fetched with type 2. GetEncryptSK uses it as the envelope key
        /// when no public key file exists, and GetCertEncrypt returns it.
        /// </summary>
        string certEncrypt = "";

        /// <summary>
        /// GetProgID hands out this same array instance on each call, so a caller that writes into
        /// it changes what later callers see.
        /// </summary>
        string[] CA054CProgID = { "", "" };

        /// <summary>
        /// Every member carries NoInlining, so the JIT never folds these methods into their callers
        /// and each one appears as its own frame in the stack traces that ShowLog records.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code reported to the base class; it matches the 054 in the ProgID field's
            // name.
            return 54;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return CA054CProgID;
        }

        /// <summary>
        /// vPort is not used. Returns 1 once the control has been created and configured, and 0 if
        /// creating or configuring it throws; the exception text and stack trace are logged in that
        /// case.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int vPort)
        {
            try
            {
                // Must succeed before any method that touches RS_CertSafe_Client_skf; until then
                // those calls throw and fall into their catch blocks.
                InitCertSafe();

                return 1;
            }
            catch (Exception e)
            {
                ShowLog("加载示例CA证书失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Resets all three cached strings to empty, so GetCertConext and GetCertEncrypt return ""
        /// and certSN is empty until CertInit runs again after a new CAInit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            certSN = "";
            certContent = "";
            certEncrypt = "";
            RS_CertSafe_Client_skf = null;
        }

        /// <summary>
        /// Creates a new control each time it is called and replaces the field, so any earlier
        /// control is no longer referenced from here. Adding the control to a Form inside the
        /// BeginInit/EndInit pair gives the AxHost a parent container when initialisation ends. The
        /// form itself is never shown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitCertSafe()
        {
            RS_CertSafe_Client_skf = new AxRS_CertSafe();
            Form Frm_ocx = new Form();
            ((System.ComponentModel.ISupportInitialize)(RS_CertSafe_Client_skf)).BeginInit();
            Frm_ocx.Controls.Add(RS_CertSafe_Client_skf);
            ((System.ComponentModel.ISupportInitialize)(RS_CertSafe_Client_skf)).EndInit();
            // Both settings are applied to every fresh control, so the controls built by CAInit,
            // CheckUserPin and GetDeviceNum all start with the same configuration. The server
            // address points at the local machine.
            RS_CertSafe_Client_skf.RS_ConfigParameters("LogStatus", "0");
            RS_CertSafe_Client_skf.RS_ConfigParameters("DcerSvrAddr", "127.0.0.1");
        }

        /// <summary>
        /// Returns false, leaving certSN unchanged, when ErrCode is not "0". When the reply has no
        /// ErrCode key, J["ErrCode"] is null and ToString throws a NullReferenceException, which
        /// reaches the caller's catch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LoadUserCertId()
        {
            JObject J = (JObject)JsonConvert.DeserializeObject(RS_CertSafe_Client_skf.RS_GetUserList());
            if (J["ErrCode"].ToString() == "0")
            {
                // The Response field is split on a separator string, and RemoveEmptyEntries drops
                // the empty pieces between adjacent separators first. A value that splits into X,
                // Y and Z therefore yields Y, and the same happens when an extra separator sits
                // between X and Y.
                string[] parts = J["Response"][StringTable.StringTable.GetString2(3365488)].ToString().Split(new string[] { StringTable.StringTable.GetString2(450390) }, StringSplitOptions.RemoveEmptyEntries);
                // The second piece is taken. If the value splits into fewer than two pieces,
                // parts[1] throws IndexOutOfRangeException, and CertInit, CheckUserPin or
                // GetDeviceNum turns that into its failure value.
                certSN = parts[1];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requires certSN from LoadUserCertId. It fetches type 1 and then type 2, and stops at the
        /// first non-zero ErrCode. If type 1 succeeds and type 2 fails, certContent already holds
        /// the new value while certEncrypt keeps its old one, yet the method returns false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LoadCertificates()
        {
            JObject J = (JObject)JsonConvert.DeserializeObject(RS_CertSafe_Client_skf.RS_GetCertBase64String(certSN, 1));
            if (J["ErrCode"].ToString() == "0")
            {
                certContent = J["Response"][StringTable.StringTable.GetString2(2706890)].ToString();
            }
            else
            {
                return false;
            }
            J = (JObject)JsonConvert.DeserializeObject(RS_CertSafe_Client_skf.RS_GetCertBase64String(certSN, 2));
            if (J["ErrCode"].ToString() == "0")
            {
                certEncrypt = J["Response"][StringTable.StringTable.GetString2(2706890)].ToString();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks the control to parse certContent for the field named by infoType, and returns the
        /// Response entry named by the string table. It returns "" on a non-zero ErrCode.
        /// Exceptions (null control, missing keys) are not caught here, so each public getter's
        /// catch handles them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ReadCertInfo(string infoType)
        {
            JObject J = (JObject)JsonConvert.DeserializeObject(RS_CertSafe_Client_skf.RS_GetCertInfo(certContent, infoType));
            if (J["ErrCode"].ToString() == "0")
            {
                return J["Response"][StringTable.StringTable.GetString2(1503788)].ToString();
            }
            return "";
        }

        /// <summary>
        /// True only when the reply's ErrCode is exactly "0"; any other code counts as not ready.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsKeyStatusOk()
        {
            if (((JObject)JsonConvert.DeserializeObject(RS_CertSafe_Client_skf.RS_KeyStatus(certSN)))["ErrCode"].ToString() == "0")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This performs a login with an empty PIN rather than just querying state. It is true only
        /// when that login returns ErrCode "0".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsCertLoggedIn()
        {
            if (((JObject)JsonConvert.DeserializeObject(RS_CertSafe_Client_skf.RS_CertLogin(certSN, "")))["ErrCode"].ToString() == "0")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// port, sitename and siteoid are not used. The &amp;&amp; short-circuits, so no
        /// certificate is requested when reading the user list fails. The method returns 1 only
        /// when both certificates were loaded, 0 otherwise, and also 0 after logging any exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int port, string sitename, string siteoid)
        {
            try
            {
                if (LoadUserCertId()
                    && LoadCertificates())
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
                ShowLog("证书初始化失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// The value is read out of certContent, not taken from the certSN field, and it is
        /// lowercased: for example "0A1B" becomes "0a1b". The same string-table key is what
        /// ZhengShuType returns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                return ReadCertInfo(StringTable.StringTable.GetString2(69820)).ToLower();
            }
            catch (Exception e)
            {
                ShowLog("获取证书序列号失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns "" when the control reports an error, and also after logging an exception such
        /// as a missing control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                return ReadCertInfo(StringTable.StringTable.GetString2(1520580));
            }
            catch (Exception e)
            {
                ShowLog("获取证书签发单位失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Regex.Split on the literal "至" splits the validity text into two parts, and the part
        /// after it is returned: "X至Y" gives "Y". When the separator is absent (including for "" on
        /// error), index 1 throws, and the catch logs the exception and returns "". When there are
        /// several separators, only the second piece is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                string retDate = Regex.Split(ReadCertInfo(StringTable.StringTable.GetString2(1520588)), "至", RegexOptions.IgnoreCase)[1];
                return retDate;
            }
            catch (Exception e)
            {
                ShowLog("获取证书有效截止日期失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The certSN parameter hides the field and is not read; the DN always comes from
        /// certContent. Replace removes every case-sensitive "C=CN, ", so "C=CN, O=X, CN=Y" becomes
        /// "O=X, CN=Y", while a DN ending in "C=CN" with no trailing comma keeps it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string certSN)
        {
            try
            {
                return ReadCertInfo(StringTable.StringTable.GetString2(69794)).Replace("C=CN, ", "");
            }
            catch (Exception e)
            {
                ShowLog("获取证书DN失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the type 1 certificate cached by LoadCertificates. It is "" before CertInit and
        /// after CAClose.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                return certContent;
            }
            catch (Exception e)
            {
                ShowLog("获取证书内容失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// type is not used. The guard returns "" only when both checks fail. Because &amp;&amp;
        /// short-circuits, a key whose status is already ok skips the empty-PIN login, and
        /// otherwise that login is attempted. The signature comes back as the RawSignature field.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string rawString, short type)
        {
            try
            {
                if (!IsKeyStatusOk() && !IsCertLoggedIn())
                {
                    return "";
                }
                // The control takes the text first and the certificate identifier second. If the
                // reply is not a JSON object, "as" yields null, the next line throws, and the
                // catch returns "".
                JObject J = JsonConvert.DeserializeObject(RS_CertSafe_Client_skf.RS_KeySignByP1(rawString, certSN)) as JObject;

                if (J["ErrCode"].ToString() == "0")
                {
                    return J["Response"]["RawSignature"].ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                ShowLog("签名失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace + " 内容:" + rawString);
                return "";
            }
        }

        /// <summary>
        /// Only certBase64Str, SignDataBase64Str and rawString reach the control; algID, subDN,
        /// certType and detectValidTime are ignored. The result is the string "true" or "false",
        /// and "false" is also returned when anything throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string certBase64Str, string SignDataBase64Str, string rawString, short algID, string subDN, short certType, short detectValidTime)
        {
            try
            {
                // The control takes its arguments in the order signature, certificate, raw text,
                // which differs from this method's parameter order.
                JObject J = JsonConvert.DeserializeObject(RS_CertSafe_Client_skf.RS_VerifySignByP1(SignDataBase64Str, certBase64Str, rawString)) as JObject;

                // ErrCode为0时是验证通过
                if (J["ErrCode"].ToString() == "0")
                {
                    return "true";
                }
                else
                {
                    return "false";
                }
            }
            catch (Exception e)
            {
                ShowLog("签名验证失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace + " 验证结果:" + certBase64Str + " 签名值:" + SignDataBase64Str + " 原文:" + rawString);
                return "false";
            }
        }

        /// <summary>
        /// Returns "false" for any input; no server call is made here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string certBase64Str, string SignDataBase64Str, string rawString)
        {
            try
            {
                return "false";
            }
            catch (Exception)
            {
                return "true";
            }
        }

        /// <summary>
        /// Returns the type 1 or type 2 cache filled by LoadCertificates; here it is the type 2
        /// certificate. It is "" before CertInit and after CAClose.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                return certEncrypt;
            }
            catch (Exception e)
            {
                ShowLog("获取证书版本失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts rawString into a digital envelope. When pubkeyPath names an existing file, the
        /// key comes from that file. Otherwise, including when pubkeyPath is null or empty
        /// (File.Exists is false for those), the cached type 2 certificate is used. The envelope is
        /// returned as EncString, or "" on error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string rawString, string pubkeyPath)
        {
            if (File.Exists(pubkeyPath))
            {
                ShowLog("切换公钥");
                // Reading the file sits outside the try, so an IOException or access error while
                // reading propagates to the caller instead of returning "".
                string pubkeyContent = File.ReadAllText(pubkeyPath).Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "");

                // Removing the PEM markers and line breaks leaves only the Base64 body:
                // "-----BEGIN PUBLIC KEY-----\nABCD\nEFGH\n-----END PUBLIC KEY-----" becomes
                // "ABCDEFGH". Spaces and tabs are not removed.
                pubkeyContent = pubkeyContent.Replace("\r", "");
                pubkeyContent = pubkeyContent.Replace("\n", "");

                try
                {
                    JObject J = JsonConvert.DeserializeObject(RS_CertSafe_Client_skf.RS_KeyEncryptDataByDigitalEnvelope(rawString, pubkeyContent)) as JObject;

                    if (J["ErrCode"].ToString() == "0")
                    {
                        return J["Response"]["EncString"].ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception e)
                {
                    ShowLog("加密失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("没有发现公钥文件，切换内置秘钥");
                try
                {
                    // This path needs CertInit to have filled certEncrypt; otherwise the control
                    // is given an empty key.
                    JObject J = JsonConvert.DeserializeObject(RS_CertSafe_Client_skf.RS_KeyEncryptDataByDigitalEnvelope(rawString, certEncrypt)) as JObject;
                    if (J["ErrCode"].ToString() == "0")
                    {
                        return J["Response"]["EncString"].ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception e)
                {
                    ShowLog("加密失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Uses the same status-or-login guard as SignData, then decrypts with the key identified
        /// by certSN and returns the DecString field. It returns "" on a failed guard, a non-zero
        /// ErrCode or any exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string rawString)
        {
            try
            {
                if (!IsKeyStatusOk()
                    && !IsCertLoggedIn())
                {
                    return "";
                }
                JObject J = JsonConvert.DeserializeObject(RS_CertSafe_Client_skf.RS_KeyDecryptDataByDigitalEnvelope(rawString, certSN)) as JObject;

                if (J["ErrCode"].ToString() == "0")
                {
                    return J["Response"]["DecString"].ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                ShowLog("解密失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Emits one script block that defines the svsInterface constructor and its methods, ending
        /// with a statement that creates an instance. Each method finds its control with
        /// document.getElementById(this.target), so setPropertyParams must be called first to set
        /// target. Replies are parsed with eval. On a non-zero ErrCode most methods call the
        /// control a second time just to pass the reply to errorInfo, and then return "", '' or -1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder xmlb = new StringBuilder();

            xmlb.AppendLine("<script language=\"javascript\" type=\"text/javascript\">");
            xmlb.AppendLine("//操作类封装");
            xmlb.AppendLine("function svsInterface()");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    this.svsObj                 = null;");
            xmlb.AppendLine("    /*配置接口*/");
            xmlb.AppendLine("    this.ConfigParams           = svsInterface_ConfigParams;");
            xmlb.AppendLine("    this.GetUserList            = svsInterface_GetUserList;");
            xmlb.AppendLine("    /*证书接口*/");
            xmlb.AppendLine("    this.CertLogin              = svsInterface_CertLogin;");
            xmlb.AppendLine("    this.KeyStatus              = svsInterface_KeyStatus;");
            xmlb.AppendLine("    this.GetUserInfo            = svsInterface_GetUserInfo;");
            xmlb.AppendLine("    this.GetCertInfo            = svsInterface_GetCertInfo;");
            xmlb.AppendLine("    this.GetCertInfoByOID       = svsInterface_GetCertInfoByOID;");
            xmlb.AppendLine("    this.GetCertBase64          = svsInterface_GetCertBase64;");
            xmlb.AppendLine("    this.VerifyCertChain        = svsInterface_VerifyCertChain;");
            xmlb.AppendLine("    /*印章相关*/");
            xmlb.AppendLine("    this.GetSealBase64          = svsInterface_GetSealBase64;");
            xmlb.AppendLine("    this.GetSealPicture         = svsInterface_GetSealPicture;");
            xmlb.AppendLine("    this.GetSealInfo            = svsInterface_GetSealInfo;");
            xmlb.AppendLine("    this.GetSealType            = svsInterface_GetSealType;");
            xmlb.AppendLine("    this.GetSealName            = svsInterface_GetSealName;");
            xmlb.AppendLine("    this.GetSealVersion         = svsInterface_GetSealVersion;");
            xmlb.AppendLine("    this.GetSealValidityTime    = svsInterface_GetSealValidityTime;");
            xmlb.AppendLine("    this.GetSealUnit            = svsInterface_GetSealUnit;");
            xmlb.AppendLine("    this.GetSealUintType        = svsInterface_GetSealUintType;");
            xmlb.AppendLine("    this.GetSealCertBase64      = svsInterface_GetSealCertBase64;");
            xmlb.AppendLine("    this.GetSealDCertBase64     = svsInterface_GetSealDCertBase64;");
            xmlb.AppendLine("    this.GetSealSignature       = svsInterface_GetSealSignature;");
            xmlb.AppendLine("    /*签名验证接口*/");
            xmlb.AppendLine("    this.SignDataByP7           = svsInterface_SignDataByP7;");
            xmlb.AppendLine("    this.VerifySignByP7         = svsInterface_VerifySignByP7;");
            xmlb.AppendLine("    this.SignDataByP1           = svsInterface_SignDataByP1;");
            xmlb.AppendLine("    this.VerifySignByP1         = svsInterface_VerifySignByP1;");
            xmlb.AppendLine("    this.SignData               = svsInterface_SignData;");
            xmlb.AppendLine("    this.VerifySignData         = svsInterface_VerifySignData;");
            xmlb.AppendLine("    /*数字信封接口*/");
            xmlb.AppendLine("    this.EncryptData            = svsInterface_EncryptData;");
            xmlb.AppendLine("    this.DecryptData            = svsInterface_DecryptData;");
            xmlb.AppendLine("    /*印章相关*/");
            xmlb.AppendLine("    this.CreateOriSignature     = svsInterface_CreateOriSignature;");
            xmlb.AppendLine("    this.VerifyOriSignature     = svsInterface_VerifyOriSignature;");
            xmlb.AppendLine("    this.CreateSignatureEx      = svsInterface_CreateSignatureEx;");
            xmlb.AppendLine("    this.CreateSignature        = svsInterface_CreateSignature;");
            xmlb.AppendLine("    this.CreateSignature_X      = svsInterface_CreateSignature_X;");
            xmlb.AppendLine("    this.CreateSignatureDetach  = svsInterface_CreateSignatureDetach;");
            xmlb.AppendLine("    this.VerifySignature        = svsInterface_VerifySignature;");
            xmlb.AppendLine("    this.VerifySignature_X      = svsInterface_VerifySignature_X;");
            xmlb.AppendLine("    this.VerifySignatureDetach  = svsInterface_VerifySignatureDetach;");
            xmlb.AppendLine("    /*印章图片操作*/");
            xmlb.AppendLine("    this.GetSealImage           = svsInterface_GetSealImage;");
            xmlb.AppendLine("    this.GetSignatureImage      = svsInterface_GetSignatureImage;");
            xmlb.AppendLine("    this.DrawSLE                = svsInterface_DrawSLE;");
            xmlb.AppendLine("    this.DrawSignatureEx        = svsInterface_DrawSignatureEx;");
            xmlb.AppendLine("    this.DrawSignature          = svsInterface_DrawSignature;");
            xmlb.AppendLine("    this.GetSignaturePos        = svsInterface_GetSignaturePos;");
            xmlb.AppendLine("    this.RawSignature           = svsInterface_RawSignature;");
            xmlb.AppendLine("    this.NoMarkSignature        = svsInterface_NoMarkSignature;");
            xmlb.AppendLine("    /*私有方法*/");
            xmlb.AppendLine("    this.setPropertyParams      = SessionCatch_setParams;");
            xmlb.AppendLine("    this.toString               = SessionCatch_toString;");
            xmlb.AppendLine("    this.errorInfo              = SessionCatch_Error;");
            xmlb.AppendLine("}");
            xmlb.AppendLine("//错误码查询");
            xmlb.AppendLine("function SessionCatch_Error(res)");
            xmlb.AppendLine("{");
            // Joins the code and message with four bars: ErrCode 5 with ErrMsg "x" gives "5||||x".
            // The callers in this script discard the returned string.
            xmlb.AppendLine("   var o = eval('('+res+')');");
            xmlb.AppendLine("    var p = o['ErrCode']+'||||'+o['ErrMsg'];");
            xmlb.AppendLine("    return p;");
            xmlb.AppendLine("}");
            // Builds the element id from d, so that passing '_SVS' selects
            // "RS_CertSafe_SVS_Client" from EpClientObj. The id always ends in '_Client'. It
            // returns this, so calls can be chained.
            xmlb.AppendLine("function SessionCatch_setParams(d)        { this.target = 'RS_CertSafe'+d+'_Client'; return this; }");
            xmlb.AppendLine("function SessionCatch_toString()          { return document.getElementById(this.target); }");
            xmlb.AppendLine("function svsInterface_ConfigParams(k,v)   { document.getElementById(this.target).RS_ConfigParameters(k,v); }");


            xmlb.AppendLine("function svsInterface_GetUserList()");
            xmlb.AppendLine("{");
            // The user list call is made again on the error path, and the success path returns the
            // Response entry under key '0'.
            xmlb.AppendLine("    var o2 = eval('('+document.getElementById(this.target).RS_GetUserList()+')');");
            xmlb.AppendLine("    if(o2['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RS_GetUserList()); return \"\"; }");
            xmlb.AppendLine("    var p = o2['Response']['0'];");
            xmlb.AppendLine("    return p;");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_CertLogin(id,pwd)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_CertLogin(id,pwd)+')');");
            // Returns -1 on failure, and otherwise the ErrCode itself, which is the string '0'.
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RS_CertLogin(id,pwd)); return -1; }");
            xmlb.AppendLine("    return o['ErrCode'];");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_KeyStatus(id)");
            xmlb.AppendLine("{");
            // Same shape as CertLogin: -1 when the key status is not ok, otherwise '0'.
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_KeyStatus(id)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RS_KeyStatus(id)); return -1; }");
            xmlb.AppendLine("    return o['ErrCode'];");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetUserInfo(id,k)");
            xmlb.AppendLine("{");
            // Returns the Response entry whose key equals the requested field name k, the same
            // name that was sent to the control.
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_GetUserInfo(id,k)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RS_GetUserInfo(id,k)); return \"\"; }");
            xmlb.AppendLine("    var p = o['Response'][k];");
            xmlb.AppendLine("    return p;");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetCertInfo(cert,k)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_GetCertInfo(cert,k)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RS_GetCertInfo(cert,k)); return \"\"; }");
            xmlb.AppendLine("    var p = o['Response'][k];");
            xmlb.AppendLine("    return p;");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetCertInfoByOID(cert,k)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    return this.GetCertInfo(cert,k);");
            xmlb.AppendLine("}");

            xmlb.AppendLine("function svsInterface_GetCertBase64(id,k)");
            xmlb.AppendLine("{");
            // k is both the certificate type sent to the control and the Response key read back.
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_GetCertBase64String(id,k)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RS_GetCertBase64String(id,k)); return \"\"; }");
            xmlb.AppendLine("    var p = o['Response'][k];");
            xmlb.AppendLine("    return p;");
            xmlb.AppendLine("}");

            xmlb.AppendLine("function svsInterface_VerifyCertChain(cert)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    return '';");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetSealBase64(id,sn)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_GetSealBase64(id,sn)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RS_GetSealBase64(id,sn)); return \"\"; }");
            // Seal data comes back under Base64SealData, and GetSealPicture reads Path instead.
            xmlb.AppendLine("    var p = o['Response']['Base64SealData'];");
            xmlb.AppendLine("    return p;");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetSealPicture(id,sn)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_GetSealPicture(id,sn)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RS_GetSealPicture(id,sn)); return \"\"; }");
            xmlb.AppendLine("    var p = o['Response']['Path'];");
            xmlb.AppendLine("    return p;");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetSealInfo(id,sn,k)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_GetSealInfo(id,sn)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RS_GetSealInfo(id,sn)); return \"\"; }");
            // Walks SealList and returns field k of the first seal whose SealID equals sn. A seal
            // also matches when its SealID equals what RS_GetSealPicture returns on the fixed
            // element 'RS_CertSafe_SVS_Client', rather than on this.target. It returns '' when no
            // seal matches.
            xmlb.AppendLine("    for(var i=0;i<o['Response']['SealList'].length;i++)");
            xmlb.AppendLine("    {");
            xmlb.AppendLine("        var p = o['Response']['SealList'][i];");
            xmlb.AppendLine("        if(p['SealID'] == sn || p['SealID'] == document.getElementById('RS_CertSafe_SVS_Client').RS_GetSealPicture(id,p['SealID']))");
            xmlb.AppendLine("        {");
            xmlb.AppendLine("            return p[k];");
            xmlb.AppendLine("        }");
            xmlb.AppendLine("    }");
            xmlb.AppendLine("    return '';");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetSealType(id,sn)");
            xmlb.AppendLine("{");
            // The seal getters from here on are thin wrappers that pass a fixed field name to
            // GetSealInfo.
            xmlb.AppendLine("    return this.GetSealInfo(id,sn,'SealType');");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetSealName(id,sn)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    return this.GetSealInfo(id,sn,'SealName');");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetSealVersion(id,sn)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    return this.GetSealInfo(id,sn,'SealVersion');");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetSealValidityTime(id,sn)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    return this.GetSealInfo(id,sn,'SealValidityTime');");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetSealUnit(id,sn)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    return this.GetSealInfo(id,sn,'SealUnit');");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetSealUintType(id,sn)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    return this.GetSealInfo(id,sn,'SealUintType');");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetSealCertBase64(id,sn)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    return this.GetSealInfo(id,sn,'SealCertBase64');");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetSealDCertBase64(id,sn)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    var c = this.GetSealInfo(id,sn,'SealDCertBase64');");
            xmlb.AppendLine("    if(c == '')return '';");
            xmlb.AppendLine("    return c;");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_GetSealSignature(id,sn,plainText,alg)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_GetSealSignature(id,sn,plainText,alg)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RS_GetSealSignature(id,sn,plainText,alg)); return '';}");
            xmlb.AppendLine("    return o['Response']['SealSignature'];");
            xmlb.AppendLine("}");

            xmlb.AppendLine("function svsInterface_SignDataByP7(text)");
            xmlb.AppendLine("{");
            // P7 signing goes through SignData with an empty picode as the certificate argument.
            xmlb.AppendLine("    return this.SignData('', text);");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_VerifySignByP7(p7,plainText)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_VerifySignByP7(p7,plainText)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ return -1; }");
            xmlb.AppendLine("    return o['ErrCode'];");
            xmlb.AppendLine("}");

            /********************************P1验签名*************************************/

            xmlb.AppendLine("function svsInterface_SignDataByP1(picode,rawString)");
            xmlb.AppendLine("{");
            // The control receives the text first and picode second, the reverse of this
            // function's parameter order.
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_KeySignByP1(rawString,picode)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RS_KeySignByP1(rawString,picode)); return \"\"; }");
            xmlb.AppendLine("    var p = o['Response']['RawSignature'];");
            xmlb.AppendLine("    return p;");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_VerifySignByP1(certdata,rawString,signatureData,type)");
            xmlb.AppendLine("{");
            // The arguments reach the control as signature, raw text, certificate. The function
            // returns -1 on failure and '0' on success, and calls no errorInfo.
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_VerifySignByP1(signatureData,rawString,certdata)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ return -1; }");
            xmlb.AppendLine("    return o['ErrCode'];");
            xmlb.AppendLine("}");

            xmlb.AppendLine("function svsInterface_SignData(picode,rawString)");
            xmlb.AppendLine("{");
            // Same as SignDataByP1 but through the P6 sign call, with the result still read from
            // RawSignature.
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_KeySignByP6(rawString,picode)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RS_KeySignByP6(rawString,picode)); return ''; }");
            xmlb.AppendLine("    return o['Response']['RawSignature'];");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_VerifySignData(certdata,rawString,signatureData,type)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_VerifySignByP6(signatureData,rawString,certdata)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ return -1; }");
            xmlb.AppendLine("    return o['ErrCode'];");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_EncryptData(DecryptCert, signCert, cert, data, alg)");
            xmlb.AppendLine("{");
            // Only cert and data are passed on; DecryptCert, signCert and alg are ignored.
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RS_KeyEncryptDataByDigitalEnvelope(data,cert)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RS_KeyEncryptDataByDigitalEnvelope(data,cert)); return '';}");
            xmlb.AppendLine("    return o['Response']['EncString'];");
            xmlb.AppendLine("}");


            xmlb.AppendLine("function svsInterface_DecryptData(cert,data)");
            xmlb.AppendLine("{");
            // cert is ignored; the decrypt call takes only the enveloped data.
            xmlb.AppendLine("    var o = eval('('+document.getElementById(this.target).RSDecryptDataByDigitalEnvelopeForJson(data)+')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RSDecryptDataByDigitalEnvelopeForJson(data)); return ''; }");
            xmlb.AppendLine("    return o['Response']['DecString'];");
            xmlb.AppendLine("}");

            // These two are stubs that return an empty string for any input.
            xmlb.AppendLine("function svsInterface_CreateOriSignature(certB64, strB64) { return ''; }");
            xmlb.AppendLine("function svsInterface_VerifyOriSignature(certB64, strB64, oriSign) { return ''; }");

            xmlb.AppendLine("function svsInterface_CreateSignatureEx(certB64, cert, strB64, str, strType, isShowScope)");
            xmlb.AppendLine("{");
            xmlb.AppendLine("    var o = eval('(' + document.getElementById(this.target).RS_CreateSignatureEx(certB64, strB64, isShowScope) + ')');");
            xmlb.AppendLine("    if(o['ErrCode'] != '0'){ this.errorInfo(document.getElementById(this.target).RS_CreateSignatureEx(certB64, strB64, isShowScope)); return '';}");
            xmlb.AppendLine("    return o['Response']['Signature'];");
            xmlb.AppendLine("}");

            xmlb.AppendLine("function svsInterface_CreateSignature(certB64, strB64, nFileData) { return this.CreateSignaturelDetach(certB64, strB64, 0, ''); }");

            xmlb.AppendLine("function svsInterface_CreateSignature_X(cert, str, type) {");
            // svsInterface_SignData declares two parameters, so the third argument is dropped. An
            // empty result is mapped to the string '-1'.
            xmlb.AppendLine("    var result = this.SignData(cert, str, 6);");
            xmlb.AppendLine("    return result == '' ? '-1' : result;");
            xmlb.AppendLine("}");

            xmlb.AppendLine("function svsInterface_CreateSignatureDetach(certB64, strB64) { var path = this.GdiGetFilePath(string); return this.CreateSignaturelDetach(certB64, strB64, 1, path); }");
            xmlb.AppendLine("function svsInterface_VerifySignature(certB64, strB64, sigB64) { return ''; }");
            xmlb.AppendLine("function svsInterface_VerifySignatureDetach(certB64, strB64, sigB64, detach, path) { return ''; }");
            xmlb.AppendLine("function svsInterface_VerifySignature_X(Cert, Str, Sig, type) { var result = this.RS_VerifyData(Str, Sig); return result == '' ? '-1' : result; }");
            // Only img and sn are used; the size and placement arguments are ignored.
            xmlb.AppendLine("function svsInterface_GetSealImage(img, sn, sp, width, hight, location, domid) { return this.GetSealPicture(img, sn); }");

            xmlb.AppendLine("function svsInterface_GetSignatureImage(imgStr, hQRForm)");
            xmlb.AppendLine("{");
            // Sets the form's IsPopupWindow field to 'false' before the image is requested.
            xmlb.AppendLine("    hQRForm.IsPopupWindow.value = 'false';");
            xmlb.AppendLine("    return this.RS_GetQRImage(imgStr, 0.3, 150, 150);");
            xmlb.AppendLine("}");


            // DrawSLE returns its input unchanged, and DrawSignatureEx, DrawSignature and
            // NoMarkSignature all delegate to GetSignatureImage.
            xmlb.AppendLine("function svsInterface_DrawSLE(imgStr) { return imgStr; }");
            xmlb.AppendLine("function svsInterface_DrawSignatureEx(imgStr, hQRForm) { return this.GetSignatureImage(imgStr, hQRForm); }");
            xmlb.AppendLine("function svsInterface_DrawSignature(imgStr, hQRForm) { return this.GetSignatureImage(imgStr, hQRForm); }");
            xmlb.AppendLine("function svsInterface_GetSignaturePos() { return ''; }");
            xmlb.AppendLine("function svsInterface_RawSignature() { return ''; }");
            xmlb.AppendLine("function svsInterface_NoMarkSignature(imgStr, hQRForm) { return this.GetSignatureImage(imgStr, hQRForm); }");
            // Runs when the script loads. At the top level of a classic script, this is window, so
            // svsObj becomes a global.
            xmlb.AppendLine("this.svsObj = new svsInterface();");
            xmlb.AppendLine("</script>");

            return xmlb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder xmlb = new StringBuilder();

            // Emits two object tags. The first is shown at 170 by 455 pixels, and the second is
            // sized 0 by 0. Their ids are the ones the script looks up: the SVS id through
            // setPropertyParams('_SVS') and directly inside GetSealInfo.
            xmlb.Append("<div align=\"center\"><object id=\"RS_CertSafe_Client_skf\" classid=\"clsid:C34A349F-F617-4832-976A-2D773A8B0FA4\" codebase=\"RS_CertSafe.cab#version=2,2,0,0\"width=\"170\" height=\"455\"></object></div><br><div align=\"center\"><object id=\"RS_CertSafe_SVS_Client\" classid=\"clsid:98F9D1D5-C33C-4FAC-9567-299C30536355\" codebase=\"RS_CertSafe_SVS.cab#version=1,2,3,0\" width=\"0\" height=\"0\"></object></div>");

            return xmlb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Returns an empty name for any caller.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Same string-table key that GetCertSN passes to ReadCertInfo.
            return StringTable.StringTable.GetString2(69820);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new empty builder on each call, so no extra script is contributed.
            return new StringBuilder();
        }

        /// <summary>
        /// Returns 1 when the user list loads and the login with pin gives ErrCode "0". It returns
        /// 0 when either step fails, and 2 after logging an exception. The &amp;&amp;
        /// short-circuits, so no login is attempted without a certSN.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            AxRS_CertSafe previousClient = RS_CertSafe_Client_skf;
            try
            {
                // The control is built fresh here, not reused from CAInit; finally puts back the
                // control it found (or keeps the new one when there was none).
                InitCertSafe();
                // LoadUserCertId overwrites certSN here, and that value outlives the call.
                if (LoadUserCertId() && ((JObject)JsonConvert.DeserializeObject(RS_CertSafe_Client_skf.RS_CertLogin(certSN, pin)))["ErrCode"].ToString() == "0")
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
                ShowLog("PIN码校验失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace);
                return 2;
            }
            finally
            {
                // Only the control reference is restored; certSN keeps whatever LoadUserCertId
                // wrote during the try block.
                RS_CertSafe_Client_skf = previousClient ?? RS_CertSafe_Client_skf;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Always reports 1 to the caller.
            return 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxRS_CertSafe previousClient = RS_CertSafe_Client_skf;
            try
            {
                // This method also builds its own control, the same way CheckUserPin does, but
                // finally puts back the control it found (or keeps the new one when there was
                // none). It reloads certSN as a side effect, and certSN keeps the new value after
                // the method returns.
                InitCertSafe();
                if (LoadUserCertId())
                {
                    // The device info is requested for the freshly loaded certSN, with a field
                    // name from the string table. If the reply is not a JSON object, R is null and
                    // the catch returns "".
                    JObject R = JsonConvert.DeserializeObject(RS_CertSafe_Client_skf.RS_KeyGetDeviceInfo(certSN, StringTable.StringTable.GetString2(11324))) as JObject;
                    if (R["ErrCode"].ToString() == "0")
                    {
                        // The returned Response field uses the same string-table key that
                        // ReadCertInfo reads.
                        return R["Response"][StringTable.StringTable.GetString2(1503788)].ToString();
                    }
                }
                return "";

            }
            catch (Exception e)
            {
                ShowLog("获取硬件信息失败:" + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(3365462) + e.StackTrace);
                return "";
            }
            finally
            {
                RS_CertSafe_Client_skf = previousClient ?? RS_CertSafe_Client_skf;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Always returns false, so the caller is told this provider needs no root check.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new three-entry dictionary on each call from string-table pairs. If two
            // keys resolved to the same text, the collection initializer's Add would throw an
            // ArgumentException.
            return new Dictionary<string, string>() { 
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(3361400) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(3365084) }
            };
        }
    }
}
