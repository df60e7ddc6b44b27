/*
 * Works as a certificate-authority provider built on CommonCA. ProcessTBFileRequest shows a
 * selection dialog and, once it is confirmed, fills the signing and encryption certificates, unit
 * name and device id from the request's ext dictionary. The certificate getters read signCert and
 * encryptCert, so that request must succeed before they are called. GetEncryptSK hands a seal file
 * and a data string to an external program named in app settings and returns its trimmed standard
 * output, using QuoteArgument to build the command line. EpClientJS emits page markup whose
 * ReadSeal arguments come from ExtInfo.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Wy2lyVQL8dPvIMnSgtm;
using NorvoBex;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace CaCertificateSigning
{
    class CertificateSigningProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Assigned only in ProcessTBFileRequest, from the "certInfo" ext entry; null until then.
        /// </summary>
        X509Certificate2 signCert;
        X509Certificate2 encryptCert;
        string deviceId;
        string originalNotice;
        /// <summary>
        /// Taken from "PoliceUnitCode", or from "orgName" when that is missing or empty.
        /// </summary>
        string unitName;

        #region

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 391;
        }

        /// <summary>
        /// 获取签名证书的SN
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            // SerialNumber is a hex string, so "0A1B" comes back as "0a1b".
            return signCert.SerialNumber.ToLower();
        }

        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            return unitName;
        }

        /// <summary>
        /// 获取有效期
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            // Uses a 24-hour clock with zero padding, for example "2030-01-31 23:59:59".
            return signCert.NotAfter.ToString("yyyy-MM-dd HH:mm:ss");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string base64Cerent)
        {
            return signCert.Issuer;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            // Exports the certificate as DER bytes, then Base64-encodes them.
            return Convert.ToBase64String(signCert.Export(X509ContentType.Cert));

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            return Convert.ToBase64String(encryptCert.Export(X509ContentType.Cert));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string signdata, string base64Cerent)
        {
            try
            {
                return "true";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "æœåŠ¡å™¨ç«¯éªŒè¯ç­¾åæ•°æ®" + System.Environment.NewLine + ex.Message + System.Environment.NewLine + ex.StackTrace);
                return "";

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string sSealPath)
        {

            // Both settings come from the application config; if the program path is missing or
            // empty, nothing is launched and "" is returned.
            string Command = System.Configuration.ConfigurationManager.AppSettings["GongAnMiMaGanJauUrl"];
            string AppId = System.Configuration.ConfigurationManager.AppSettings["GongAnMiMaGanJauAppid"];
            if (string.IsNullOrEmpty(Command))
                return "";
            string requesGuid = "REQUEST_ID_PLACEHOLDER";
            try
            {

                ShowLog("公安密码赶见");
                // Strips the seal's begin and end marker lines and every line break, so the Base64
                // body passes as a single argument; CRLF pairs go first, then lone CR and LF.
                string Sealbase64 = System.IO.File.ReadAllText(sSealPath).Replace("-----BEGIN SEAL-----", "").Replace("-----END SEAL-----", "").Replace("\r\n", "");
                Sealbase64 = Sealbase64.Replace("\r", "");
                Sealbase64 = Sealbase64.Replace("\n", "");

                var psi = new ProcessStartInfo();
                psi.FileName = Command;
                // The program gets four positional arguments in this order: app id, request id,
                // seal body and the caller's data.
                psi.Arguments = string.Format("{0} {1} {2} {3}", QuoteArgument(AppId), QuoteArgument(requesGuid), QuoteArgument(Sealbase64), QuoteArgument(d));
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                psi.CreateNoWindow = true;
                using (var proc = Process.Start(psi))
                {
                    // Standard output is read to the end before standard error, and only then does
                    // the code wait for exit.
                    string std = proc.StandardOutput.ReadToEnd();
                    string ste = proc.StandardError.ReadToEnd();
                    proc.WaitForExit();

                    // Any standard error text counts as failure, whatever the exit code; the user
                    // sees it in a message box and the caller gets "".
                    if (!string.IsNullOrEmpty(ste))
                    {
                        MessageBox.Show("解出签章失败:" + ste);
                        return "";
                    }

                    // Removes trailing newlines so the caller gets only the printed key text.
                    std = std.TrimEnd('\r', '\n');
                    return std;
                }



            }
            catch (Exception ex)
            {
                // A missing seal file or a failed process start ends up here; it is logged and ""
                // is returned.
                this.WriteLog(CABase.LogLevel.Error, "公安设置密码签章密钥错误 " + ex.Message + System.Environment.NewLine + ex.StackTrace);
                return "";
            }



        }

        /// <summary>
        /// Builds one command-line argument under Windows parsing rules: null becomes "", and text
        /// with no space, tab or quote is returned as is. Example: a "b" becomes "a \"b\"". A
        /// trailing backslash is doubled so it cannot escape the closing quote: `C:\dir x\` becomes
        /// `"C:\dir x\\"`.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value) || value.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
                return value ?? "";
            // Doubles any run of backslashes in front of a quote, then escapes the quote itself.
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string base64)
        {
            return "";

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "I";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // The "position" value goes into ReadSeal's first argument and "page" into its second.
            // Both are inserted unquoted, and with no keys set the output is ReadSeal(,0).
            StringBuilder jsBuf = new StringBuilder();
            string posY = "0";
            string posX = "";
            if (ExtInfo != null)
            {
                foreach (string key in ExtInfo.Keys)
                {
                    if (key == "position")
                        posX = ExtInfo[key].ToString();
                    else if (key == "server_url")
                        ExtInfo[key].ToString();
                    else if (key == "page")
                        posY = ExtInfo[key].ToString();
                }
            }
            // When UseCustomLayOut is set, the returned builder stays empty.
            if (!UseCustomLayOut)
            {
                jsBuf.AppendLine("<OBJECT ID=\"ekeysvs\"  CLASSID=\"" + SKSSEC_VISIT_CLSID + "\"></OBJECT>");
                jsBuf.AppendLine("<script type=\"text/javascript\">ReadSeal(" + posX + "," + posY + ");</script>");
                jsBuf.AppendLine("<script type=\"text/javascript\">var uploadFileUrl=CCAObject.UploadFile(\"" + UploadUrl + "\",'" + mgsLableGuid + "'); </script>");
                jsBuf.AppendLine("<script type=\"text/javascript\">var downloadFileUrl=CCAObject.DownLoadFile(\"" + DownLoadUrl + "\",'" + mgsLableGuid + "'); </script>");
                jsBuf.AppendLine("");
            }
            return jsBuf;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder clsidBuf = new StringBuilder();

            return clsidBuf;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string ForWhat, string base64Cert, short CheckTime, string Password, short PictureStyel, short SignLen)
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override NorvoBex.TBFile.RtnMsg ProcessTBFileRequest(NorvoBex.TBFile.TBFileCAContext context)
        {
            try
            {
                using (CertificateSelectDialog frm = new CertificateSelectDialog())
                {
                    frm.FormBorderStyle = FormBorderStyle.None;

                    // The entry is removed before the Add because Dictionary.Add throws on a
                    // duplicate key; the dialog always sees "url" as "".
                    if (context.body.qrinfo.ext.ContainsKey("url"))
                    {
                        context.body.qrinfo.ext.Remove("url");
                    }
                    context.body.qrinfo.ext.Add("url", "");
                    frm.StartPosition = FormStartPosition.CenterParent;
                    context.AppName = "示例应用";
                    frm.SetValue(context);
                    // Any result other than OK returns CertOrSignatureError.
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        // If the body, qrinfo or certobject is null, Good is still returned, but
                        // no field is updated.
                        if (context.body != null && context.body.qrinfo != null && context.body.qrinfo.certobject != null)
                        {
                            if (context.body.qrinfo.ext.ContainsKey("certInfo"))
                            {
                                // Each certificate is replaced only when its key is present;
                                // otherwise the value from an earlier request stays.
                                signCert = new X509Certificate2(Encoding.UTF8.GetBytes(context.body.qrinfo.ext["certInfo"]));
                            }
                            if (context.body.qrinfo.ext.ContainsKey("encryptInfo"))
                            {
                                encryptCert = new X509Certificate2(Encoding.UTF8.GetBytes(context.body.qrinfo.ext["encryptInfo"]));
                            }
                            originalNotice = string.Format(originalNotice, context.mp_serverurl);

                            if (context.body.qrinfo.ext.ContainsKey("PoliceUnitCode"))
                            {
                                unitName = context.body.qrinfo.ext["PoliceUnitCode"];
                            }
                            if (context.body.qrinfo.ext.ContainsKey("deviceid"))
                            {
                                deviceId = context.body.qrinfo.ext["deviceid"];
                            }
                            // The fallback runs after "PoliceUnitCode" is read, so "orgName" is
                            // used only when that entry is absent or empty.
                            if (string.IsNullOrEmpty(unitName))
                            {
                                if (context.body.qrinfo.ext.ContainsKey("orgName"))
                                {
                                    unitName = context.body.qrinfo.ext["orgName"];
                                }
                            }

                        }
                        return NorvoBex.TBFile.RtnMsg.Good;
                    }
                    return NorvoBex.TBFile.RtnMsg.Error(Errors.ErrorCodes.CertOrSignatureError, "证书或签名错误");
                }

            }
            catch (Exception ex)
            {
                // Exceptions, including null members of the context, become an error with an empty
                // code and the exception message.
                return NorvoBex.TBFile.RtnMsg.Error("", ex.Message);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Boolean IsNeedCheckCertEncrypt()
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Boolean IsNeedTestDecrypt()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetUnitOrgNum()
        {
            // Returns the "deviceid" ext value, or "" until a confirmed request supplies one.
            return deviceId;
        }


        #endregion

        /// <summary>
        /// Starts the string fields at "" so their getters return empty text, not null, before any
        /// request is made.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateSigningProvider()
        {
            deviceId = "";
            originalNotice = "本文档系示例机构提供的原件。";
            unitName = "";
        }
    }
}
