/*
 * Implements a CommonCA provider that gets its certificates and related values through a modal
 * SignDialog fed with a TBFileCAContext, not from a local store. ProcessTBFileRequest must run
 * first: it keeps the context, shows the dialog, and on OK copies the signing and decryption
 * certificates, device number, account, token, server URL, unit name and organisation number into
 * fields. The certificate getters and GetUnitOrgNum then read that shared state. GetEncryptSK
 * reuses the stored context for a second dialog that returns an encrypted value. Several
 * verification and decryption overrides return fixed strings.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using static NorvoBex.CABase;
using NorvoBex.TBFile;

namespace CaProviders.TbFile
{
    using StringTable = global::ResourceStrings.StringTable;
    class TbFileCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Both certificates stay null until ProcessTBFileRequest ends with OK and a certobject, so
        /// the getters that read them throw NullReferenceException if called before that.
        /// </summary>
        private X509Certificate2 m_cert;
        private X509Certificate2 m_enCert;
        private string m_orgNum = "";
        private string m_deviceNum = "";
        private string m_mpAccount = "";
        private string m_mpToken = "";
        /// <summary>
        /// Holds a format pattern from the table until ProcessTBFileRequest substitutes
        /// context.mp_serverurl into it with string.Format.
        /// </summary>
        private string m_serverUrl = StringTable.Get(165010);
        /// <summary>
        /// Set by ProcessTBFileRequest and reused by GetEncryptSK, which writes its request fields
        /// into the same object.
        /// </summary>
        private TBFileCAContext m_context;
        private string m_unitName = "";

        public override int CAType()
        {
            return 387;
        }
        public override string GetCertSN()
        {
           // The serial is lower-cased, so a serial of 1A2B comes back as 1a2b.
           return m_cert.SerialNumber.ToLower();
        }
        public override string GetCertUnitName()
        {
            return m_unitName;
        }
        public override string GetCertValidDate()
        {
            
            // Uses NotAfter, the expiry moment, written as a four-digit year, two-digit month and
            // two-digit day separated by hyphens.
            return m_cert.NotAfter.ToString("yyyy-MM-dd");
        }
        public override string GetCertDN(string certID)
        {
            
            return m_cert.Issuer;
        }
        public override string GetCertConext()
        {
            // Exports only the public certificate in DER form and Base64-encodes it.
            return Convert.ToBase64String(m_cert.Export(X509ContentType.Cert));
        }
        public override string GetCertEncrypt()
        {
            return Convert.ToBase64String(m_enCert.Export(X509ContentType.Cert));
        }
        public override string DataVerifyOnServer(string p7string, string orgdata, string orgcode)
        {
            try
            {
                return StringTable.Get(70232);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.Get(3922416) + ex.Message + Environment.NewLine + StringTable.Get(3922446) + ex.StackTrace);

                return StringTable.Get(11686);
            }
        }
        public override string GetEncryptSK(string orgcode, string flag)
        {
            string encryptstr = "";
            try
            {
                using (SignDialog dialog = new SignDialog())
                {
                    dialog.FormBorderStyle = FormBorderStyle.None;
                    // Replaces the context's ext map with a fresh four-entry one, discarding
                    // whatever the earlier dialog left there.
                    Dictionary<string, string> ext = new Dictionary<string, string>();
                    ext.Add(StringTable.Get(97010), StringTable.Get(3922478));
                    ext.Add(StringTable.Get(3922488), StringTable.Get(3922514));
                    ext.Add(StringTable.Get(3922528), StringTable.Get(3922514));
                    ext.Add(StringTable.Get(1533472), StringTable.Get(3922514));
                    m_context.body.qrinfo.ext = ext;
                    dialog.StartPosition = FormStartPosition.CenterParent;
                    m_context.AppName = StringTable.Get(3922554);
                    m_context.body.qrinfo.qrcodetype = StringTable.Get(69118);
                    m_context.body.qrinfo.des = StringTable.Get(3922570);
                    // A single decrypt object carries the organisation code to the dialog, and
                    // after OK the result is read back from its encryed field.
                    DecryBean bean = new DecryBean();
                    bean.desc = StringTable.Get(3922570);
                    bean.org = orgcode;
                    List<DecryBean> beans = new List<DecryBean>();
                    beans.Add(bean);
                    m_context.body.qrinfo.decryptobjects = beans;
                    dialog.SetContext(m_context);
                    // A non-OK result, or a body, qrinfo or decryptobjects cleared during the
                    // dialog, leaves encryptstr empty; an empty decryptobjects list throws and
                    // ends in the catch, which also returns an empty string.
                    if (dialog.ShowDialog() == DialogResult.OK && m_context.body != null && m_context.body.qrinfo != null && m_context.body.qrinfo.decryptobjects != null)
                    {
                        encryptstr = m_context.body.qrinfo.decryptobjects[0].encryed;
                    }
                    return encryptstr;
                }
            }
            catch (Exception ex)
            {
                // Failures, including a null m_context when ProcessTBFileRequest has not run, are
                // logged with message and stack trace and reported as an empty string.
                WriteLog(LogLevel.Error, StringTable.Get(3922582) + ex.Message + Environment.NewLine + StringTable.Get(3922446) + ex.StackTrace);
                return "";
            }
        }
        public override string GetDecryptSK(string cert)
        {
            return "";
        }
        public override string ZhengShuType()
        {
            return StringTable.Get(70226);
        }
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();

            // Defaults apply when ExtInfo is null or lacks a key: the setup URL from the table and
            // an empty appid.
            string downloadurlforsetup = StringTable.Get(3922612);
            string appid = "";
            if (ExtInfo != null)
            {
                foreach (string key in ExtInfo.Keys)
                {
                    if (key == "appid")
                    {
                        appid = ExtInfo[key].ToString();
                    }
                    else if (key == "org")
                    {
                        ExtInfo[key].ToString();
                    }
                    else if (key == "downloadurlforsetup")
                    {
                        downloadurlforsetup = ExtInfo[key].ToString();
                    }

                }
            }

            // With a custom layout the builder comes back empty; otherwise five lines are emitted,
            // the second splicing appid and the setup URL between table fragments.
            if (!UseCustomLayOut)
            {
                sb.AppendLine(StringTable.Get(13030));
                sb.AppendLine(StringTable.Get(97652) + appid + StringTable.Get(97932) + downloadurlforsetup + StringTable.Get(3922638));
                sb.AppendLine(StringTable.Get(131898));
                sb.AppendLine(StringTable.Get(135932));
                sb.AppendLine(StringTable.Get(164798));
            }
            return sb;
        }

        /// <summary>
        /// 网页端需要嵌入object的部分
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        public override string DataVerify(string p7string, string p, string originalData, short originalDataEncodeType, string orgcode, short originalDataHashType, short p_2)
        {
            return StringTable.Get(11686);
        }

        public override RtnMsg ProcessTBFileRequest(TBFileCAContext context)
        {
            // Stored before the try so GetEncryptSK can reuse this context even if the dialog is
            // cancelled or throws.
            m_context = context;
            try
            {
                using (SignDialog dialog = new SignDialog())
                {
                    dialog.FormBorderStyle = FormBorderStyle.None;
                    Dictionary<string, string> ext = new Dictionary<string, string>();
                    ext.Add(StringTable.Get(97010), StringTable.Get(3922478));
                    // Overwrites any ext map the caller put on the context with a single-entry one
                    // before the dialog sees it.
                    context.body.qrinfo.ext = ext;
                    dialog.StartPosition = FormStartPosition.CenterParent;
                    context.AppName = StringTable.Get(3922554);
                    dialog.SetContext(context);
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // An OK with a missing body, qrinfo or certobject still returns Good but
                        // leaves the certificate fields unset.
                        if (context.body != null && context.body.qrinfo != null && context.body.qrinfo.certobject != null)
                        {
                            // Each certificate string is turned into UTF-8 bytes and parsed by
                            // X509Certificate2; a malformed value throws and is returned as an
                            // error message.
                            m_cert = new X509Certificate2(Encoding.UTF8.GetBytes(context.body.qrinfo.certobject.signcert));
                            m_enCert = new X509Certificate2(Encoding.UTF8.GetBytes(context.body.qrinfo.certobject.decryptcert));
                            m_deviceNum = context.body.qrinfo.certobject.devicenum;
                            m_mpAccount = context.MpAccount;
                            m_mpToken = context.MpToken;
                            m_serverUrl = string.Format(m_serverUrl, context.mp_serverurl);
                            // The first unit-name key found wins; if neither is present m_unitName
                            // keeps its earlier value, which starts empty.
                            if (context.body.qrinfo.ext.ContainsKey(StringTable.Get(4008292)))
                            {
                                m_unitName = context.body.qrinfo.ext[StringTable.Get(4008292)];
                            }
                            else if (context.body.qrinfo.ext.ContainsKey(StringTable.Get(4008314)))
                            {
                                m_unitName = context.body.qrinfo.ext[StringTable.Get(4008314)];
                            }
                            if (context.body.qrinfo.ext.ContainsKey(StringTable.Get(97200)))
                            {
                                // m_context and context are the same object here because it was
                                // assigned on entry; a missing key leaves m_orgNum unchanged.
                                m_orgNum = m_context.body.qrinfo.ext[StringTable.Get(97200)];
                            }
                        }
                        return RtnMsg.Good;
                    }
                    return RtnMsg.Error(ErrorCodes.UserCancelled, StringTable.Get(164978));
                }
            }
            catch (Exception ex)
            {
                // Exceptions become an error with an empty code and only the exception message.
                return RtnMsg.Error("", ex.Message);
            }
        }

        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }

        public override bool IsNeedTestDecrypt()
        {
            return false;
        }
        public override string GetUnitOrgNum()
        {
            return m_orgNum;
        }
    }


}
