/*
 * Wraps an ActiveX security control as a certificate provider. CAInit builds a JLFrm and stores
 * its control in a static field, and most later methods call that control. CertInit opens a
 * certificate, and LoadCertInfo caches a name cut from its info text in certName. Signing, serial
 * lookup, unit name and encryption reload that name when it is empty, then reopen the certificate
 * by it. Failures are caught and logged, and the method returns 0, an empty string or a
 * string-table result instead of throwing. The EpClient methods assemble client script text from
 * string-table entries.
 */
using System;
using System.Text;
using System.Windows.Forms;
using NorvoBex.DORVOVO;
using CaContracts;
using AxAXSECURITYLib.JL;
using LogLevel = NorvoBex.CABase.LogLevel;

namespace CertificateAdapters4{
	/// <summary>
	/// The attribute makes the compiler warn at every use of this type.
	/// </summary>
	[System.Obsolete("作废，具体咨询CA组")]
    class JlCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Static, so every instance shares one control, and a later CAInit replaces it for all of
        /// them.
        /// </summary>
        private static AxAXSecurity security;
        /// <summary>
        /// Keeps the hosting form referenced while its control is in use. The form is only created
        /// here and is never shown.
        /// </summary>
        private static JLFrm form;
        /// <summary>
        /// An empty string means the name is not loaded yet. LoadCertInfo also stores an empty
        /// string when the marker is missing, so the next call tries the load again.
        /// </summary>
        private string certName;

        /// <summary>
        /// The constructor fills this with two empty strings, and GetProgID returns it unchanged.
        /// </summary>
        private string[] progIds;

        public override int CAType()
        { return 40; }

        public override string[] GetProgID()
        { return progIds; }

        /// <summary>
        /// The mode argument is ignored. Returns 1 once the form and control exist, and 0 after
        /// logging any exception raised while constructing them.
        /// </summary>
        public override int CAInit(int mode)
        {
            try
            {
                form = new JLFrm();
                security = form.axAXSecurity1;

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(664684) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(664712) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only clears the shared reference. After this, any call that uses the control throws a
        /// NullReferenceException, which that call's catch block logs before it returns its failure
        /// value.
        /// </summary>
        public override void CAClose()
        {
            security = null;
        }

        /// <summary>
        /// The certType, certKey and password arguments are not used. The name is cached only when
        /// OpenCert reports success, and the method returns 1 only in that case.
        /// </summary>
        public override int CertInit(int certType, string certKey, string password)
        {
            try
            {
                if (security.OpenCert(0, "", 1))
                {
                    LoadCertInfo();
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(664736) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(664712) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// This method has no try block, so exceptions from the control reach the caller, and every
        /// caller shown wraps the call in its own try. The cached name keeps the start marker
        /// itself, because it is cut from the marker's index. For example, with start marker M and
        /// end marker ";", the info text "abcMdef;g" gives certName "Mdef".
        /// </summary>
        public void LoadCertInfo()
        {
            string certInfo = security.GetCertInfo(1, "");

            int start = certInfo.IndexOf(StringTable.StringTable.GetString2(501734));
            if (start < 0) { certName = ""; return; }
            // Takes everything from the start marker to the end of the text.
            string subject = certInfo.Substring(start, certInfo.Length - start);

            int end = subject.IndexOf(StringTable.StringTable.GetString2(81702));
            // Without an end marker, the name runs to the end of the subject text.
            if (end < 0) end = subject.Length;
            certName = subject.Substring(0, end);
        }

        /// <summary>
        /// Reopens the cached certificate by name with mode 1, then reads info kind 2. Returns an
        /// empty string after logging a failure.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (certName == "")
                    LoadCertInfo();
                // The result of OpenCert is not checked here. If the open fails, the next line
                // reads whatever the control currently holds.
                security.OpenCert(1, certName, 1);
                return security.GetCertInfo(2, "").ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(664764) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(664712) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Skips three characters starting at the start marker's position. When certName contains
        /// the second string-table marker, the method also splits on '@' and returns the second
        /// piece, so a name without '@' throws and falls into the catch, which returns an empty
        /// string. An empty certName also ends up there: IndexOf gives -1, and Substring(2, -2)
        /// throws.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (certName == "")
                    LoadCertInfo();

                if (certName.Contains(StringTable.StringTable.GetString2(81668)))
                {
                    return certName.Substring(certName.IndexOf(StringTable.StringTable.GetString2(501734)) + 3, certName.Length - certName.IndexOf(StringTable.StringTable.GetString2(501734)) - 3).Split('@')[1];
                }
                else
                {
                    return certName.Substring(certName.IndexOf(StringTable.StringTable.GetString2(501734)) + 3, certName.Length - certName.IndexOf(StringTable.StringTable.GetString2(501734)) - 3);
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(664796) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(664712) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The end date from the control is returned with a fixed string-table suffix appended.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return security.GetCertEndDate() + StringTable.StringTable.GetString2(664830);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(664852) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(664712) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The certKey argument is ignored, and the method reads info kind 3 from the certificate
        /// that is currently open.
        /// </summary>
        public override string GetCertDN(string certKey)
        {
            try
            {
                return security.GetCertInfo(3, "").ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(664888) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(664712) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads info kind 5 from whichever certificate is open at the time. GetCertEncrypt reads
        /// the same kind after opening with mode 2.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return security.GetCertInfo(5, "");
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(664924) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(664712) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The signType argument is ignored. After signing, the method reopens the certificate by
        /// name with mode 1, the same state that GetCertSN and GetCertEncrypt leave behind. On
        /// failure, the log includes the input data.
        /// </summary>
        public override string SignData(string data, short signType)
        {
            try
            {
                if(certName=="")
                    LoadCertInfo();

                security.SetSignerCert(1, certName);
                string signature = security.SignString(data, false);

                security.OpenCert(1, certName, 1);
                return signature;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(664962) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(664712) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }

        /// <summary>
        /// The two string-table results swap roles between methods. DataVerifyOnServer returns
        /// entry 69826 on a match, while this method returns 11324 only when both checks pass, and
        /// 69826 otherwise, including on an exception. Because of the &amp;&amp;, the server check
        /// runs only when local verification succeeds. The signType, option, flag1 and flag2
        /// arguments are unused.
        /// </summary>
        public override string DataVerify(string original, string cert, string signedData, short signType, string option, short flag1, short flag2)
        {
            try
            {
                if (security.VerifyString(signedData, false, false, "") && DataVerifyOnServer(original, cert, signedData) == StringTable.StringTable.GetString2(69826))
                    return StringTable.StringTable.GetString2(11324);
                else
                    return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(664984) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(664712) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + original + StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signedData);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Verifies signedData with SignedMessage and then matches it against the supplied
        /// certificate and original text. It returns 69826 only when the serial numbers match
        /// exactly, the thumbprints match ignoring case, and the signed content equals original. A
        /// failed verification, any mismatch or any exception returns 11324.
        /// </summary>
        public override string DataVerifyOnServer(string original, string cert, string signedData)
        {
            try
            {
                SignedMessage o_signedMessage = new SignedMessage();
                o_signedMessage.Detached = false; //是否原文和签名分离签名
                o_signedMessage.CheckedCertificates = false; //是否验证证书串
                if (o_signedMessage.VerifyString(signedData, ""))
                {
                    System.Security.Cryptography.X509Certificates.X509Certificate2 signerCert = o_signedMessage.SignerCertificate;

                    byte[] oldcontent = o_signedMessage.SignedContent;
                    // Encoding.Default decodes with the system code page, so the match below
                    // succeeds only if original was signed as bytes in that encoding.
                    string SignContent = System.Text.Encoding.Default.GetString(oldcontent);

                    // The certificate text is turned into bytes with the same default encoding
                    // before parsing. Text that does not parse throws into the catch and yields
                    // 11324.
                    System.Security.Cryptography.X509Certificates.X509Certificate2 oldCert = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.Default.GetBytes(cert));

                    string oldSerialNumber = oldCert.SerialNumber;
                    string newSerialNumber = signerCert.SerialNumber;
                    string oldThumbprint = oldCert.Thumbprint;
                    string newThumbprint = signerCert.Thumbprint;

                    // The serial number comparison is ordinal and case-sensitive, while the
                    // thumbprint comparison ignores case. A null original throws here and lands in
                    // the catch.
                    if (oldSerialNumber.Equals(newSerialNumber) && string.Equals(oldThumbprint, newThumbprint, StringComparison.OrdinalIgnoreCase) && original.Equals(SignContent))
                        return StringTable.StringTable.GetString2(69826);
                    else
                        return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(665006) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(664712) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        /// Returns an empty string if the certificate cannot be opened with mode 2. After reading
        /// kind 5, the method reopens it with mode 1, so later calls see the same open state that
        /// SignData leaves.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if(certName=="")
                    LoadCertInfo();

                if (!security.OpenCert(1, certName, 2))
                    return "";
                string cert = security.GetCertInfo(5, "");
                security.OpenCert(1, certName, 1);

                return cert;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(665034) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(664712) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Has two paths. If a certificate file exists, the method strips four string-table
        /// substrings from its text and public-key encrypts with that certificate. Otherwise, it
        /// encrypts to the cached certificate as recipient. The ShowLog calls and the file read sit
        /// outside the try blocks, so their exceptions reach the caller.
        /// </summary>
        public override string GetEncryptSK(string data, string certPath)
        {
            string encrypted = "";
            if (System.IO.File.Exists(certPath))
            {
                ShowLog(StringTable.StringTable.GetString2(665072));
                string certContent = System.IO.File.ReadAllText(certPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certContent = certContent.Replace(StringTable.StringTable.GetString2(80340), "");
                certContent = certContent.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // Runs before AddCertEncode so the encode list starts from this file's
                    // certificate alone.
                    security.RemoveAllCertEncodes();
                    security.AddCertEncode(certContent);
                    return security.PubKeyEncryptString(data);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(665100) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(664712) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(665130));
                try
                {
                    // The cached name is needed to pick the recipient certificate, so it is loaded
                    // first when empty.
                    if (certName == "")
                        LoadCertInfo();
                    security.AddRecipientCert(1, certName);
                    encrypted = security.EncryptString(data);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(665158) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(664712) + ex.StackTrace);
                    return "";
                }
                return encrypted;
            }
        }

        /// <summary>
        /// Decrypts through the control and returns an empty string after logging a failure.
        /// </summary>
        public override string GetDecryptSK(string encrypted)
        {
            try
            {
                return security.DecryptString(encrypted);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(665188) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(664712) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Both branches begin with entry 665214 and end with the same five entries, 669058 through
        /// 670382. They differ only in the lines between. UseCustomLayOut comes from the base
        /// class.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder epClientJS = new StringBuilder();
            if (UseCustomLayOut)
            {
                epClientJS.AppendLine(StringTable.StringTable.GetString2(665214));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(665238));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(665906));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(666274));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(667048));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(667392));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(667734));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(172144));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(668000));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(668272));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(668682));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(669058));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(669436));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(669804));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(670110));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(670382));
            }
            else
            {
                epClientJS.AppendLine(StringTable.StringTable.GetString2(665214));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(670762));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(671328));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(671772));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(672650));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(673084));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(673518));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(673874));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(674158));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(674506));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(674994));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(669058));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(669436));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(669804));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(670110));
                epClientJS.AppendLine(StringTable.StringTable.GetString2(670382));
            }

            return epClientJS;
        }

        /// <summary>
        /// Returns a fixed two-line object snippet from the string table.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(675514));
            sb.AppendLine(StringTable.StringTable.GetString2(675734));
            return sb;
        }

        /// <summary>
        /// No control name is supplied for this provider.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        /// <summary>
        /// Ignores the PIN and always returns 2.
        /// </summary>
        public override int CheckUserPin(string strPINPwd)
        { return 2; }

        public override int GetCerType()
        { return 1; }

        /// <summary>
        /// Starting certName as an empty string makes the first call that needs the name run
        /// LoadCertInfo.
        /// </summary>
        public JlCertificateProvider()
        {
            certName = "";
            progIds = new string[] { "", "" };
        }
    }
}
