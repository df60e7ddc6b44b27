/*
 * Wraps a DS20SignCtlClass signing control behind the NorvoBex.CommonCA provider contract.
 * Certificates are loaded through an issuer filter and split into two lists by a usage property.
 * Serial number, unit name, validity, DN, certificate content, signing, envelope encryption and
 * decryption are then served from the first entry of those lists. CAInit must run first, since it
 * creates the control held in v6, and CertInit (or GetCertEncrypt / GetDecryptSK, which repeat its
 * split) must run before any getter that indexes v5Certs[0] or v6Certs[0]. Certificate members are
 * reached by late-bound reflection, with member names taken from StringTable, and most failures
 * are logged and turned into an empty string, 0 or a status string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using CaContracts;
using System.Windows.Forms;
using AxIWEBOALib;
using AxHWNJPOSTILLib;
using DS20SignLib;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using NorvoBex;

namespace CertSigning2
{
    using Certificates = DS20SignLib.Certificates;
    /// <summary>
    /// Provider object whose state (the control in v6 and the two certificate lists) persists
    /// between calls, so results depend on which of CAInit, CertInit and the reload methods ran
    /// last.
    /// </summary>
    class SignCaProvider : NorvoBex.CommonCA
    {
        //证书类型数组，用于记录用户证书和加密证书
        ArrayList v5Certs = new ArrayList();
        /// <summary>
        /// Receives every certificate whose usage property is null or does not equal StringTable
        /// entry 69820; GetCertEncrypt and GetEncryptSK read only its first element.
        /// </summary>
        ArrayList v6Certs = new ArrayList();

        /// <summary>
        /// GetProgID hands out this same array instance, so a caller that changes an element
        /// changes what later calls return.
        /// </summary>
        string[] Cvrs = { "", "" };

        /// <summary>
        /// Null until CAInit succeeds and again after CAClose; only DataVerifyOnServer creates it
        /// on demand, so other methods reach their catch blocks (or propagate, for SetFilter and
        /// LoadCertificates) when it is null.
        /// </summary>
        DS20SignCtlClass v6 = null;

        /// <summary>
        /// NoInlining keeps each method as its own JIT frame, so the stack traces written to the
        /// logs below name the method that failed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code; it does not depend on any instance state.
            return 95;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return Cvrs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckKey()
        {
            // No key check is performed; callers always receive null.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int iFlag)
        {
            try
            {
                // Constructing the COM class throws if the control cannot be created, which the
                // catch turns into a return of 0 instead of an exception.
                v6 = new DS20SignCtlClass();
                return 1;
            }
            catch (System.Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(319580) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only the reference is dropped; until CAInit runs again, methods that use v6 fail
            // into their handlers.
            v6 = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int iFlag, string lpszCertSubject, string lpszCertSN)
        {
            try
            {
                // The split below works on whatever collection the issuer filter left active after
                // the three attempts in LoadCertificates.
                LoadCertificates();

                Certificates cs = v6.Certificates;
                int cCount = cs.Count;
                if (cCount == 0)
                {
                    // Returning here happens before the Clear calls, so v5Certs and v6Certs keep
                    // the contents of the previous successful load.
                    return 0;
                }
                v5Certs.Clear();
                v6Certs.Clear();
                for (int i = 0; i < cCount; i++)
                {
                    Object o = cs[i];
                    // A certificate that lacks the property named by entry 319636 makes
                    // InvokeMember throw, which abandons the loop with the lists only partly
                    // filled and returns 0.
                    Object useType = o.GetType().InvokeMember(StringTable.StringTable.GetString2(319636), BindingFlags.GetProperty, null, o, null);
                    // Example: three certificates whose usage values are entry 69820, some other
                    // value and null put one certificate in v5Certs and two in v6Certs.
                    if (useType != null && useType.ToString().Equals(StringTable.StringTable.GetString2(69820)))
                    {
                        v5Certs.Add(cs[i]);
                    }
                    else
                        v6Certs.Add(cs[i]);
                }
                return 1;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(319654) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace);
                return 0;
            }
        }

        #region  设置过滤器
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetFilter(string lpszCertIssuer, string lpszCertSubject, string lpszCertSN)
        {
            // The filter is cleared first, so criteria from an earlier call never carry over; only
            // non-null arguments are set afterwards.
            Filter filter = v6.Filter;
            filter.Clear();
            if (lpszCertIssuer != null)
            {
                filter.Issuer = lpszCertIssuer;
            }
            if (lpszCertSubject != null)
            {
                // An empty string is not null, so SetIssuerFilter's "" arguments are assigned as
                // subject and serial number rather than left unset.
                filter.Subject = lpszCertSubject;
            }
            if (lpszCertSN != null)
            {
                filter.SerialNumber = lpszCertSN;
            }
        }
        #endregion

        #region 过滤单位
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetIssuerFilter(String fiterName)
        {
            // fiterName must be non-null; the comma-separated parts are joined in reverse order,
            // each followed by the separator from entry 81702.
            string[] unitName = fiterName.ToString().Split(',');
            string unit = "";
            for (int i = unitName.Length - 1; i >= 0; i--)
            {
                unit += unitName[i] + StringTable.StringTable.GetString2(81702);
            }
            // Drops the final character, which is the trailing separator when that separator is
            // one character long. Example: "A,B,C" with separator s gives "CsBsAs" and then
            // "CsBsA".
            unit = unit.Substring(0, unit.Length - 1);
            SetFilter(unit, "", "");
        }
        #endregion

        #region 按单位过滤证书

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadCertificates()
        {
            // Three issuer names are tried in fixed order, and the first one that yields any
            // certificate ends the search.
            string filiterName = StringTable.StringTable.GetString2(319684);
            // Each SetIssuerFilter call clears the filter before setting it. The first issuer whose
            // filter finds certificates stays active when callers read v6.Certificates afterwards.
            this.SetIssuerFilter(filiterName);
            // This reads the collection while the first issuer filter is in place.
            Certificates cs = v6.Certificates;
            // Count is read from the collection returned after the filter was set, so an early
            // return leaves that issuer's filter in place for the caller's next read.
            if (cs.Count > 0)
                return;
            filiterName = StringTable.StringTable.GetString2(319898);
            this.SetIssuerFilter(filiterName);
            cs = v6.Certificates;
            if (cs.Count > 0)
                return;
            // The third issuer uses entry 320050, the same entry that GetEncryptSK accepts as
            // caIssue2. Its result is not checked here, and callers test Count themselves.
            filiterName = StringTable.StringTable.GetString2(320050);
            this.SetIssuerFilter(filiterName);
            cs = v6.Certificates;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // An empty v5Certs makes this index throw ArgumentOutOfRangeException, and a null
                // property value makes ToString throw; both end in the log call and an empty
                // string.
                Object os = v5Certs[0];
                string SN = os.GetType().InvokeMember(StringTable.StringTable.GetString2(81956), BindingFlags.GetProperty, null, os, null).ToString();
                return SN;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(320250) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Same pattern as GetCertSN: the first v5Certs entry, the property named by entry
                // 320292, and "" on any failure.
                Object os = v5Certs[0];
                string unitName = os.GetType().InvokeMember(StringTable.StringTable.GetString2(320292), BindingFlags.GetProperty, null, os, null).ToString();
                return unitName;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(320316) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // The validity value is returned exactly as the certificate object's ToString
                // renders it, with no date parsing.
                Object os = v5Certs[0];
                string validTime = os.GetType().InvokeMember(StringTable.StringTable.GetString2(320352), BindingFlags.GetProperty, null, os, null).ToString();
                return validTime;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(320370) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string itemid)
        {
            try
            {
                // Reads the property named by entry 10094 from the first v5Certs entry; failures
                // return "".
                Object os = v5Certs[0];
                string subjectDN = os.GetType().InvokeMember(StringTable.StringTable.GetString2(10094), BindingFlags.GetProperty, null, os, null).ToString();
                return subjectDN;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(320404) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                Object os = v5Certs[0];
                // BindingFlags.InvokeMethod calls a parameterless method rather than reading a
                // property; GetCertEncrypt calls the same method on v6Certs[0].
                string b64EncodeCertContex = os.GetType().InvokeMember(StringTable.StringTable.GetString2(320442), BindingFlags.InvokeMethod, null, os, null).ToString();
                return b64EncodeCertContex;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(320474) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string SourceData, short type)
        {
            try
            {
                Object os = v5Certs[0];
                // SourceData is passed as the single argument of the method named by entry 320514
                // on the first v5Certs certificate.
                string Sign = os.GetType().InvokeMember(StringTable.StringTable.GetString2(320514), BindingFlags.InvokeMethod, null, os, new object[] { SourceData }).ToString();
                return Sign;
            }
            catch (Exception e)
            {
                // The failure log also appends SourceData, so the data being signed ends up in the
                // log.
                ShowLog(StringTable.StringTable.GetString2(320540) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace + StringTable.StringTable.GetString2(94638) + SourceData);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string CASubject, string CaCert, string SourceData, short charset, string propertyName, short type, short pdfFlag)
        {
            try
            {
                // A non-null VerifyMsg result maps to entry 11324, and null maps to entry 69826.
                // The catch also returns 69826, so an exception and a null result look the same to
                // the caller.
                if (v6.VerifyMsg(SourceData, 0, CASubject) != null)
                    return StringTable.StringTable.GetString2(11324);
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(320564) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace + StringTable.StringTable.GetString2(94760) + CASubject + StringTable.StringTable.GetString2(94774) + CaCert + StringTable.StringTable.GetString2(94796) + SourceData);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string CaCert, string SourceData, string resultCert)
        {
            try
            {
                // Creating the control here lets server-side verification run without a prior
                // CAInit. The instance is stored in v6, so it is reused afterwards.
                if (v6 == null)
                    v6 = new DS20SignCtlClass();
                // Here the entries are returned the other way round from DataVerify: non-null
                // yields 69826, while null or an exception yields 11324. Note that resultCert, not
                // SourceData, is the message passed in.
                if (v6.VerifyMsg(resultCert, 0, CaCert) != null)
                    return StringTable.StringTable.GetString2(69826);
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(320588) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Repeats CertInit's load and split, so a call refreshes both lists for later
                // getters as a side effect.
                LoadCertificates();
                Certificates cs = v6.Certificates;
                int cCount = cs.Count;
                if (cCount == 0)
                {
                    return "";
                }
                v5Certs.Clear();
                v6Certs.Clear();
                for (int i = 0; i < cCount; i++)
                {
                    Object o = cs[i];
                    Object useType = o.GetType().InvokeMember(StringTable.StringTable.GetString2(319636), BindingFlags.GetProperty, null, o, null);
                    if (useType != null && useType.ToString().Equals(StringTable.StringTable.GetString2(69820)))
                    {
                        v5Certs.Add(cs[i]);
                    }
                    else
                        v6Certs.Add(cs[i]);
                }
                // If every certificate matched entry 69820, v6Certs is empty, this index throws,
                // and the method returns "" through the catch.
                Object oj = v6Certs[0];
                string encryptCert = oj.GetType().InvokeMember(StringTable.StringTable.GetString2(320442), BindingFlags.InvokeMethod, null, oj, null).ToString();
                return encryptCert;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(320618) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string PlainText, string etcFileFullName)
        {
            // File.Exists returns false for a null or empty path, which sends such calls to the
            // branch that encrypts with the loaded certificate.
            if (File.Exists(etcFileFullName))
            {
                string caIssue0 = StringTable.StringTable.GetString2(320658);
                string caIssue1 = StringTable.StringTable.GetString2(320858);
                string caIssue2 = StringTable.StringTable.GetString2(320050);
                ShowLog(StringTable.StringTable.GetString2(320996));
                // Four StringTable substrings are removed from the file text before import, and
                // the stripped text is also what ExCertEncrypt receives.
                string EnvelopCert = File.ReadAllText(etcFileFullName).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                EnvelopCert = EnvelopCert.Replace(StringTable.StringTable.GetString2(80340), "");
                EnvelopCert = EnvelopCert.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    X509Certificate2 x509 = new X509Certificate2();
                    // The remaining text is converted to UTF-8 bytes and handed to
                    // X509Certificate2.Import; unparsable content throws and returns "" via the
                    // catch.
                    byte[] b64EncodeEnvlopCert = Encoding.UTF8.GetBytes(EnvelopCert);
                    x509.Import(b64EncodeEnvlopCert);
                    String issue = x509.Issuer;
                    // Issuer is compared by exact, case-sensitive string equality with three
                    // entries, and any other issuer returns "" without encrypting.
                    if (issue.Equals(caIssue0) || issue.Equals(caIssue1)
                        || issue.Equals(caIssue2))
                    {
                        return v6.ExCertEncrypt(EnvelopCert, PlainText).ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception e)
                {
                    ShowLog(StringTable.StringTable.GetString2(321026) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(321058));
                try
                {
                    // This branch does not reload certificates, so v6Certs must already be filled
                    // by CertInit, GetCertEncrypt or GetDecryptSK; otherwise the index throws and
                    // "" is returned.
                    Object os = v6Certs[0];
                    // The second argument is the length of PlainText after entries 321130 and
                    // 321144 are each replaced with entry 321136. Only that length is passed,
                    // together with the unmodified PlainText.
                    string Scasign = os.GetType().InvokeMember(StringTable.StringTable.GetString2(321088), BindingFlags.InvokeMethod, null, os, new object[] { PlainText, PlainText.Replace(StringTable.StringTable.GetString2(321130), StringTable.StringTable.GetString2(321136)).Replace(StringTable.StringTable.GetString2(321144), StringTable.StringTable.GetString2(321136)).Length }).ToString();
                    return Scasign;
                }
                catch (Exception e)
                {
                    ShowLog(StringTable.StringTable.GetString2(321170) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace);
                    return "";
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string CryptedText)
        {
            try
            {
                // Reloads and re-splits the certificates exactly as CertInit does before
                // decrypting.
                LoadCertificates();
                Certificates cs = v6.Certificates;
                int cCount = cs.Count;
                if (cCount == 0)
                {
                    return "";
                }
                v5Certs.Clear();
                v6Certs.Clear();
                for (int i = 0; i < cCount; i++)
                {
                    Object o = cs[i];
                    Object useType = o.GetType().InvokeMember(StringTable.StringTable.GetString2(319636), BindingFlags.GetProperty, null, o, null);
                    if (useType != null && useType.ToString().Equals(StringTable.StringTable.GetString2(69820)))
                    {
                        v5Certs.Add(cs[i]);
                    }
                    else
                        v6Certs.Add(cs[i]);
                }
                // Indexing v6Certs[0] throws when no certificate fell into that list, so the
                // method returns "" in that case before EnvelopedDecryptMsg is called.
                Object oj = v6Certs[0];
                // The length argument is computed with the same replacements as in GetEncryptSK,
                // while CryptedText itself is passed unchanged.
                return v6.EnvelopedDecryptMsg(CryptedText, CryptedText.Replace(StringTable.StringTable.GetString2(321130), StringTable.StringTable.GetString2(321136)).Replace(StringTable.StringTable.GetString2(321144), StringTable.StringTable.GetString2(321136)).Length).ToString();
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(321202) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // A new builder is returned on each call, holding 23 StringTable entries appended as
            // separate lines in this fixed order.
            StringBuilder retStr = new StringBuilder();
            retStr.AppendLine(StringTable.StringTable.GetString2(321234));
            retStr.AppendLine(StringTable.StringTable.GetString2(321494));
            retStr.AppendLine(StringTable.StringTable.GetString2(322384));
            retStr.AppendLine(StringTable.StringTable.GetString2(322942));
            retStr.AppendLine(StringTable.StringTable.GetString2(323518));
            retStr.AppendLine(StringTable.StringTable.GetString2(323972));
            retStr.AppendLine(StringTable.StringTable.GetString2(324958));
            retStr.AppendLine(StringTable.StringTable.GetString2(325720));
            retStr.AppendLine(StringTable.StringTable.GetString2(326090));
            retStr.AppendLine(StringTable.StringTable.GetString2(326448));
            retStr.AppendLine(StringTable.StringTable.GetString2(326816));
            retStr.AppendLine(StringTable.StringTable.GetString2(327186));
            retStr.AppendLine(StringTable.StringTable.GetString2(327792));
            retStr.AppendLine(StringTable.StringTable.GetString2(328108));
            retStr.AppendLine(StringTable.StringTable.GetString2(328514));
            retStr.AppendLine(StringTable.StringTable.GetString2(328894));
            retStr.AppendLine(StringTable.StringTable.GetString2(329266));
            retStr.AppendLine(StringTable.StringTable.GetString2(329500));
            retStr.AppendLine(StringTable.StringTable.GetString2(329936));
            retStr.AppendLine(StringTable.StringTable.GetString2(330382));
            retStr.AppendLine(StringTable.StringTable.GetString2(330772));
            retStr.AppendLine(StringTable.StringTable.GetString2(331308));
            retStr.AppendLine(StringTable.StringTable.GetString2(331562));
            return retStr;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder retStr = new StringBuilder();
            // Two StringTable entries, each appended as its own line, in this order.
            retStr.AppendLine(StringTable.StringTable.GetString2(332306));
            retStr.AppendLine(StringTable.StringTable.GetString2(332520));
            return retStr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Returns an empty name; no control name is supplied.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Returns entry 69820, the same value CertInit uses to decide which certificates go
            // into v5Certs.
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string Passwd)
        {
            // Three checks run in order, and the first success returns 1. Returns 0 if all three
            // fail, or 2 on any exception.
            AxDocEdit docEditor = null;
            Form frmDocEditor = null;
            DS20SignCtlClass v6Verify = null;
            try
            {
                docEditor = new AxDocEdit();
                frmDocEditor = new Form();
                // The ActiveX control is wrapped in BeginInit/EndInit and added to a hidden Form,
                // so it can be created and used without the form being shown.
                docEditor.BeginInit();
                frmDocEditor.Controls.Add(docEditor);
                docEditor.EndInit();
                // For this control a return value of 1 means success, whereas VerifyPin below
                // signals success with 0.
                int v6Ret = docEditor.CheckUserPin(12, Passwd, StringTable.StringTable.GetString2(332726));
                if (v6Ret == 1)
                {
                    return 1;
                }
                v6Verify = new DS20SignCtlClass();
                // A fresh DS20SignCtlClass is used here instead of v6, so the PIN check does not
                // require CAInit.
                int ret = v6Verify.VerifyPin(StringTable.StringTable.GetString2(332812), Passwd);
                if (ret == 0)
                {
                    return 1;
                }
                // Second VerifyPin attempt with a different StringTable entry, tried only after
                // the first has failed.
                ret = v6Verify.VerifyPin(StringTable.StringTable.GetString2(332840), Passwd);
                if (ret == 0)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(332868) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace);
                return 2;
            }
            finally
            {
                // Runs on every path, including the early returns, closing the temporary form and
                // disposing the hosted control.
                if (frmDocEditor != null)
                    frmDocEditor.Close();
                v6Verify = null;
                if (docEditor != null)
                    docEditor.Dispose();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxHWNJPostil axPostil = null;
            Form frmPostil = null;
            try
            {
                // Hosts the control on a temporary Form in the same way CheckUserPin does, before
                // reading the value named by entry 332896.
                axPostil = new AxHWNJPostil();
                axPostil.BeginInit();
                frmPostil = new Form();
                frmPostil.Controls.Add(axPostil);
                axPostil.EndInit();
                string devNum = axPostil.GetValue(StringTable.StringTable.GetString2(332896));
                // When the value matches the pattern from entry 332940, its first two characters
                // are removed. Example: a matching "XY1234" becomes "1234".
                Regex r = new Regex(StringTable.StringTable.GetString2(332940));
                if (r.IsMatch(devNum))
                {
                    devNum = devNum.Substring(2, devNum.Length - 2);
                }
                axPostil.Dispose();
                if (devNum == null)
                    devNum = "";
                return devNum;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(332978) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(319610) + e.StackTrace);
                // After logging, the exception is rethrown to the caller instead of being
                // converted to a default value, and the finally block still closes the form.
                throw e;
            }
            finally
            {
                if (frmPostil != null)
                    frmPostil.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Constant certificate-type value, independent of any loaded certificate.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Always false for this provider, regardless of state.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on every call, so a caller may modify it without affecting
            // later results. It holds three key/value pairs taken from StringTable.
            return new Dictionary<string,string>()
            {
                {StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                {StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(333012) },
                {StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(338352) }
            };
        }
    }
}
