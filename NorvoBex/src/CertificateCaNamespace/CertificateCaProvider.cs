/*
 * Implements the NorvoBex CommonCA provider contract on top of a modal QrLoginForm dialog.
 * ProcessTBFileRequest shows the dialog and, when it closes with OK, loads the signing and
 * encryption certificates from the request context into the two shared fields. CAInit and CAClose
 * clear those fields. The certificate getters read the fields without loading anything themselves,
 * so a successful request must come first. Signing, verification and encryption are handed to
 * ComFunction and the GMUtil helpers, and EpClientJS builds client script lines from configuration
 * and ExtInfo.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Security;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Management;
using System.Configuration;
using NorvoBex;
using CertificateCaNamespace;
using CaContracts;
using QrLogin;
using TBFile = NorvoBex.TBFile;

namespace CertificateCaNamespace
{
    class CertificateCaProvider : NorvoBex.CommonCA
    {
        public CertificateCaProvider()
        {
            // GetProgID returns this same array instance, so callers share the two entries set
            // here.
            progIds = new string[] { "", "" };
        }

        #region TbFileBuilder 成员
        private String[] progIds;
        public override int CAType()
        {
            return 274;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        public override int CAInit(int d)
        {
            // Both certificates are cleared so that getters cannot read certificates from an
            // earlier session; only ProcessTBFileRequest fills them again.
            signCert = null;
            encryptCert = null;
            return (int)1;
        }

        public override void CAClose()
        {
            signCert = null;
            encryptCert = null;
        }

        public override int CertInit(int d, string e, string i)
        {
            return (int)1;
        }

        /// <summary>
        /// Set together in ProcessTBFileRequest and cleared together in CAInit and CAClose.
        /// GetCertSN, GetCertValidDate, GetCertDN and GetCertConext dereference signCert directly,
        /// and GetCertEncrypt dereferences encryptCert, so these getters need a prior request that
        /// carried a certobject.
        /// </summary>
        private X509Certificate2 signCert = null;
        private X509Certificate2 encryptCert = null;
        public override string GetCertSN()
        {
            return signCert.SerialNumber.ToLower();
        }

        public override string GetCertUnitName()
        {
            if (signCert == null)
                return "";
            
            String d = "";
            // Three ways of finding the unit name are chosen by issuer and subject. In the first
            // and third, the value starts three characters after the key's match and ends at the
            // next comma or at the end of the subject. For example, a match at index 10 and a
            // comma at 25 give Substring(13, 12).
            if (signCert.Issuer == StringTable.StringTable.GetString2(2707290))
            {

                String e = signCert.Subject;
                int i = e.IndexOf(StringTable.StringTable.GetString2(704242));
                int o = e.IndexOf(',', i);
                if (o == -1)
                {
                    d = e.Substring(i + 3, e.Length - i - 3);
                }
                else
                {
                    d = e.Substring(i + 3, o - i - 3);
                }
            }
            else if (signCert.Subject.Contains(StringTable.StringTable.GetString2(2073264)) || signCert.Issuer.ToUpper().Contains(StringTable.StringTable.GetString2(395480)))
            {
                // The extension lookup falls back to GetUnitNameFromSubject when it finds nothing.
                d = GetUnitNameFromExtensions();

            }
            else
            {
                String p = signCert.Subject;
                int t = p.IndexOf(StringTable.StringTable.GetString2(501734));
                if (t == -1)
                {
                    // If the key is missing from the subject, the method returns the empty string.
                    return d;
                }
                int k = p.IndexOf(',', t);
                if (k == -1)
                {
                    d = p.Substring(t + 3, p.Length - t - 3);
                }
                else
                {
                    d = p.Substring(t + 3, k - t - 3);
                }
            }
            // This step runs after whichever branch set d, including the extension branch, and
            // keeps the third '@'-separated part. For example, "a@b@c" becomes "c".
            if (signCert.Issuer.ToUpper().Contains(StringTable.StringTable.GetString2(114344)) && !signCert.Subject.Contains(StringTable.StringTable.GetString2(2073264)))
            {
                d = d.Split(new char[] { '@' })[2];
            }

            return d;
        }

        public override string GetCertValidDate()
        {
            // The expiry date (NotAfter) is formatted with a pattern taken from the string table.
            return signCert.NotAfter.ToString(StringTable.StringTable.GetString2(70238));
        }

        public override string GetCertDN(String d)
        {
            // Returns the issuer name whatever d holds.
            return signCert.Issuer;
        }

        public override string GetCertConext()
        {
            // Exports the DER form of the signing certificate as Base64. GetUnitNameFromExtensions
            // rebuilds a certificate from this text.
            return Convert.ToBase64String(signCert.Export(X509ContentType.Cert));
        }

        public override String SignData(String d, short e)
        {
            string s = "";
            try
            {
                // No key is used here; the result is whatever ComFunction.HashString produces for
                // the text. If that call fails, the error is logged together with the input and
                // the method returns an empty string.
                s = ComFunction.HashString(d);
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2707424) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2707460) + ex.StackTrace + StringTable.StringTable.GetString2(1838040) + d);
                return "";
            }
            return s;
        }

        public override String DataVerify(String d, String e, String i, short o, String p, short t, short _)
        {
            // d is hashed as UTF-8 text, while e and i must be Base64. Invalid Base64 throws from
            // Convert.FromBase64String, and this method does not catch it. The remaining
            // parameters are ignored.
            TBFile.RtnMsg rtnMsg = ComFunction.VerifySignature(Convert.FromBase64String(e), Encoding.UTF8.GetBytes(d), Convert.FromBase64String(i), StringTable.StringTable.GetString2(1838058));
            if (rtnMsg.IsGood)
            {
                return StringTable.StringTable.GetString2(11324);
            }
            else
            {
                return StringTable.StringTable.GetString2(69826);
            }
        }

        public override String DataVerifyOnServer(String d, String e, String i)
        {
            try
            {
                // The first attempt treats d as UTF-8 text. If that does not verify, the second
                // attempt treats d as Base64-encoded bytes. If d is not valid Base64, the second
                // decode throws, and the catch logs the error and returns the failure string.
                bool result = EpSignature.epsignature.utils.GMUtil.verifyByCert(EpSignature.epsignature.utils.Base64Util.decode(i), Encoding.UTF8.GetBytes(d), EpSignature.epsignature.utils.Base64Util.decode(e));
                if (result)
                    return StringTable.StringTable.GetString2(69826);
                result = EpSignature.epsignature.utils.GMUtil.verifyByCert(EpSignature.epsignature.utils.Base64Util.decode(i), EpSignature.epsignature.utils.Base64Util.decode(d), EpSignature.epsignature.utils.Base64Util.decode(e));
                if (result)
                    return StringTable.StringTable.GetString2(69826);
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2707490) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2707460) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        public override string GetCertEncrypt()
        {
            return Convert.ToBase64String(encryptCert.Export(X509ContentType.Cert));
        }

        public override string GetEncryptSK(String d, String e)
        {
            // e is a file path whose bytes are used as the certificate, and d is the plaintext. A
            // missing file throws from File.ReadAllBytes without being caught. If ComFunction
            // reports failure, the method returns an empty string.
            TBFile.RtnMsg rt = ComFunction.EncryptWithCert(File.ReadAllBytes(e), Encoding.UTF8.GetBytes(d));
            if (rt.IsGood)
            {
                return rt.RtnContent;
            }
            return "";
        }

        public override string GetDecryptSK(String d)
        {
            return "";            
        }
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // The app setting supplies eappId, and a fixed string is used when the setting is
            // absent or empty. A matching ExtInfo key is read afterwards, so it overrides both.
            string eappId = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(12620)];
            if (string.IsNullOrEmpty(eappId))
            {
                eappId = StringTable.StringTable.GetString2(2707518);
            }
            string empty = string.Empty;
            if (ExtInfo != null)
            {
                foreach (string key in ExtInfo.Keys)
                {
                    if (key == StringTable.StringTable.GetString2(1272934))
                    {
                        empty = ExtInfo[key].ToString();
                    }
                    else if (key == StringTable.StringTable.GetString2(1272966))
                    {
                        var s = ExtInfo[key].ToString();
                    }
                    else if (key == StringTable.StringTable.GetString2(1272982))
                    {
                        eappId = ExtInfo[key].ToString();
                    }
                }
            }
            // With UseCustomLayOut set, the builder is returned empty. Otherwise four lines are
            // appended, and the second line embeds the ExtInfo value once and eappId twice.
            if (!UseCustomLayOut)
            {
                script.AppendLine(StringTable.StringTable.GetString2(12668));
                script.AppendLine(StringTable.StringTable.GetString2(2707538) + empty + StringTable.StringTable.GetString2(2073696) + eappId + StringTable.StringTable.GetString2(2073730) + eappId + StringTable.StringTable.GetString2(2707624));
                script.AppendLine(StringTable.StringTable.GetString2(1307478));
                script.AppendLine(StringTable.StringTable.GetString2(1340378));
            }
            return script;
        }

        public override StringBuilder EpClientObj()
        {
            return new StringBuilder();
        }

        public override int CheckUserPin(String d)
        {
            // Always reports the same code without checking the PIN passed in.
            return (int)2;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override AlvorioCAType.EpCertType CertType()
        {
            return AlvorioCAType.EpCertType.MPDoubleCert;
        }

        public override TBFile.RtnMsg ProcessTBFileRequest(TBFile.TBFileCAContext r)
        {
            try
            {
                // The using block disposes the form on every path, including when ShowDialog
                // throws.
                using (QrLoginForm frm = new QrLoginForm())
                {
                    frm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                    frm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                    frm.SetContext(r);

                    if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // If the dialog returns OK but any link down to certobject is null, the
                        // method still returns Good and leaves both certificate fields as they
                        // were.
                        if (r.body != null && r.body.qrinfo != null && r.body.qrinfo.certobject != null)
                        {
                            // Each certificate is built from the UTF-8 bytes of its text field in
                            // the context.
                            signCert = new X509Certificate2(Encoding.UTF8.GetBytes(r.body.qrinfo.certobject.signcert));
                            encryptCert = new X509Certificate2(Encoding.UTF8.GetBytes(r.body.qrinfo.certobject.decryptcert));
                        }
                        return TBFile.RtnMsg.Good;
                    }
                    else
                    {
                        // Any dialog result other than OK counts as a failed login and returns an
                        // error with a fixed message.
                        return TBFile.RtnMsg.Error("", StringTable.StringTable.GetString2(2101974));
                    }
                }
            }
            catch(Exception ex)
            {
                return TBFile.RtnMsg.Error("",ex.Message);
            }
        }

        #endregion

        String GetUnitNameFromExtensions()
        {
            try
            {
                String result = "";
                // The certificate is rebuilt from the Base64 export text rather than using
                // signCert directly. This method is reached only from GetCertUnitName after its
                // null check.
                X509Certificate2 cert = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
                if (cert.Subject.Contains(StringTable.StringTable.GetString2(114344))
                    && cert.Subject.Contains(StringTable.StringTable.GetString2(2102006)))
                {
                    foreach (X509Extension extension in cert.Extensions)
                    {
                        // If the extension appears more than once, the last match wins. Its raw
                        // bytes are read as UTF-8 and the first two characters are dropped, so
                        // "xxName" becomes "Name".
                        if (extension.Oid.Value == StringTable.StringTable.GetString2(2102030))
                        {
                            result = Encoding.UTF8.GetString(extension.RawData);
                            result = result.Substring(2);
                        }
                    }
                }
                else
                {
                    string oidValue = "";
                    foreach (X509Extension extension in cert.Extensions)
                    {
                        if (extension.Oid.Value == StringTable.StringTable.GetString2(782320))
                        {
                            oidValue = Encoding.UTF8.GetString(extension.RawData);
                        }
                    }

                    // The subject is searched only when the extension text contains the marker.
                    // The value is taken after the first occurrence of the separator string in the
                    // matching part, and the last matching part wins.
                    if (oidValue.Contains(StringTable.StringTable.GetString2(1397014)))
                    {
                        foreach (string subjectPart in cert.Subject.Split(',' ))
                        {
                            if (subjectPart.Trim().StartsWith(StringTable.StringTable.GetString2(1161598)))
                            {
                                result = subjectPart.Trim().Substring(subjectPart.Trim().IndexOf(StringTable.StringTable.GetString2(1161592)) + 1);
                            }
                        }
                    }
                }

                // An empty result from either branch falls through to the subject parser.
                if (result == "")
                {
                    result = GetUnitNameFromSubject();
                }
                return result;

            }
            catch (Exception ex)
            {
                // Any failure, including one in the fallback, is logged and returns an empty
                // string.
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2733418) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2733462) + ex.StackTrace);
                return "";
            }
        }

        String GetUnitNameFromSubject()
        {
            try
            {
                if (signCert == null)
                {
                    return "";
                }
                string s = "";
                string subject = signCert.Subject;
                // This branch uses the same three-character offset as GetCertUnitName but returns
                // the second '@'-separated part, so "a@b@c" gives "b".
                if (signCert.Issuer.ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
                {
                    int n = subject.IndexOf(StringTable.StringTable.GetString2(501734));
                    int j = subject.IndexOf(',', n);
                    if (j == -1)
                    {
                        s = subject.Substring(n + 3, subject.Length - n - 3);
                    }
                    else
                    {
                        s = subject.Substring(n + 3, j - n - 3);
                    }
                    return s.Split(new char[] { '@' })[1];
                }
                // Here the value starts two characters after the match. For example, a match at 0
                // and a comma at 15 give Substring(2, 13).
                int start = subject.IndexOf(StringTable.StringTable.GetString2(293046));
                int end = subject.IndexOf(',', start);
                if (end == -1)
                {
                    s = subject.Substring(start + 2, subject.Length - start - 2);
                }
                else
                {
                    s = subject.Substring(start + 2, end - start - 2);
                }
                return s;
            }
            catch (Exception ex)
            {
                // Parsing failures, such as a missing '@' part, are logged and return an empty
                // string.
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2733496) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2733546) + ex.StackTrace);
                return "";
            }
        }
    }
}
