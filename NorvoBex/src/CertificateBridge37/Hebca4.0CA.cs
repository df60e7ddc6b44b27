/*
 * Adapts a COM signing component to the NorvoBex.CommonCA contract. The component is created from
 * a registered class ID and driven only through late-bound InvokeMember calls by method name.
 * CAInit, or CheckUserPin when nothing is loaded yet, stores the instance in m_oEpCA. The other
 * methods read or reuse the token serial in CertificateId and pass it to the component to look up
 * certificates, sign, verify, and encrypt or decrypt session keys. Exceptions inside their try
 * blocks are logged through WriteLog and turned into "", "1", 0 or 2 instead of being thrown. The
 * class also emits page JavaScript and an object tag that drive a browser plugin through the same
 * CA type.
 */
using System;
using System.Management;
using System.IO;
using System.Text;
using System.Reflection;
using CaContracts;
namespace CertificateBridge37
{
    class ComCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound COM instance that every component call goes through; it is null before CAInit
        /// and after CAClose, and a call made then throws and ends in that method's failure value.
        /// </summary>
        protected object m_oEpCA;
        /// <summary>
        /// Empty array; GetProgID hands back this same instance on every call.
        /// </summary>
        string[] strArrProgID = new string[0];
        /// <summary>
        /// Token serial cached by LoadCertificateId. GetCertSN, GetCertUnitName, GetCertValidDate,
        /// GetCertDN, GetCertConext and GetCertEncrypt use whatever value is cached, so they rely
        /// on an earlier CertInit. SignData, CheckUserPin and the fallback branch of GetEncryptSK
        /// refresh it first.
        /// </summary>
        public string CertificateId;
        public override int CAType()
        {
            // The emitted JavaScript tests CAType=="82", so this value and the script strings must
            // change together.
            return 82;//CA type
        }
        public override string[] GetProgID()
        {
            return strArrProgID;
        }
        /// <summary>
        /// Resolves the COM type from its class ID and instantiates it. Returns 1 on success, or 0
        /// after logging if the class cannot be resolved or created.
        /// </summary>
        public override int CAInit(int nAppID)
        {
            try
            {
                System.Type is_type = System.Type.GetTypeFromCLSID(new Guid("{671C345E-3494-4AA8-AE0C-B0C5B9E52C58}"));
                m_oEpCA = System.Activator.CreateInstance(is_type);
                return (1);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CAInit（） Error：" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return (0);
            }
        }
        public override void CAClose()
        {
            // Only drops the reference and makes no explicit COM release. Later component calls
            // fail until CAInit runs again or CheckUserPin recreates the instance.
            m_oEpCA = null;
        }
        /// <summary>
        /// Has no try/catch, so a failing component call, or a null result before ToString, raises
        /// to the caller. It writes the field and also returns it, so callers that assign the
        /// result store the same value twice.
        /// </summary>
        public string LoadCertificateId()
        {
            CertificateId = m_oEpCA.GetType().InvokeMember("getPb10TokenSerial", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { }).ToString();
            return CertificateId;
        }
        /// <summary>
        /// Reads the token serial into CertificateId; if that read throws, the error is logged and
        /// 0 is returned.
        /// </summary>
        public override int CertInit(int nCertSource, string strContainerName, string strCSPName)
        {
            try
            {
                CertificateId = LoadCertificateId();
                if (CertificateId != "" || CertificateId == null)
                {
                    return (1);
                }
                else
                {
                    return (0);
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CertInit（） Error：" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return (0);
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Two-step lookup: findCert turns the serial into a certificate handle, then
                // getCertData reads field selector 2 from that handle. GetCertValidDate repeats
                // this with selector 18.
                string uduid = m_oEpCA.GetType().InvokeMember("findCert", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { CertificateId }).ToString();
                return m_oEpCA.GetType().InvokeMember("getCertData", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { uduid, 2 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetCertSN（） Error：" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                // Unlike GetCertSN, this queries getCertInfo directly with the serial and selector
                // 1, with no findCert handle.
                return m_oEpCA.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { CertificateId, 1 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetCertUnitName（） Error：" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                string uduid = m_oEpCA.GetType().InvokeMember("findCert", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { CertificateId }).ToString();
                return m_oEpCA.GetType().InvokeMember("getCertData", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { uduid, 18 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetCertValidDate（） Error：" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string uduid)
        {
            try
            {
                // Uses the cached CertificateId with getCertInfo selector 4.
                return m_oEpCA.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { CertificateId, 4 }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetCertDN（） Error：" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the raw findCert handle for the cached serial, the same value GetCertSN
                // and GetCertValidDate compute before reading a field.
                return m_oEpCA.GetType().InvokeMember("findCert", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { CertificateId }).ToString(); ;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetCertConext（） Error：" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strOriginalString, short lHashMethod)
        {
            try
            {
                // The serial is re-read so that signing uses the token inserted now, even if it
                // changed after CertInit. On failure the original text is written to the log.
                CertificateId = LoadCertificateId();
                return m_oEpCA.GetType().InvokeMember("SignatureSignString", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { CertificateId, strOriginalString }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SignData（） Error：" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace + Environment.NewLine + strOriginalString);
                return "";
            }
        }
        public override string DataVerify(string strOriginalString, string strCert, string strSignatureValue, short lSignType, string strContainerName, short lEncodeType, short lHashMethod)
        {
            try
            {
                // The component's answer is upper-cased, so "T" or "t" counts as valid. Note the
                // inverted codes: "0" means the signature checked out, and "1" covers both a
                // failed check and an exception.
                if (m_oEpCA.GetType().InvokeMember("veriSignString", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { strCert, strOriginalString, strSignatureValue }).ToString().ToUpper() == "T")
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
                WriteLog(LogLevel.Error, "DataVerify（） Error：" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace +
                    Environment.NewLine + "原文：" + strOriginalString + Environment.NewLine + "证书：“" + strCert + Environment.NewLine + "签名值：” + strSignatureValue" + strSignatureValue);
                return "1";
            }
        }
        public override string DataVerifyOnServer(string strOriginalString, string strSignatureValue, string strCert)
        {
            // Always returns "1", the same code DataVerify uses for a failed check.
            return "1";
        }
        public override string GetCertEncrypt()
        {
            try
            {
                // getCertInfo is called with the serial alone and no selector. GetEncryptSK uses
                // the same call as its fallback recipient certificate.
                return m_oEpCA.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { CertificateId }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetCertEncrypt（） Error：" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Picks the recipient certificate for encryptForSignServer from one of two sources. If the
        /// file exists, its PEM text is used; otherwise the token's own certificate is fetched
        /// after refreshing the serial. Either way an exception from the component returns "".
        /// File.ReadAllText sits outside the try, so a read error raises to the caller.
        /// </summary>
        public override string GetEncryptSK(string strData, string strSignServerCertFile)
        {
            string strSkey = "";
            if (File.Exists(strSignServerCertFile))
            {
                ShowLog("signserver证书：");
                // Only the BEGIN/END marker text is removed; line breaks around the base64 body
                // remain in the string passed to the component.
                string certSingServer = File.ReadAllText(strSignServerCertFile).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                try
                {
                    strSkey = m_oEpCA.GetType().InvokeMember("encryptForSignServer", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { strData, certSingServer }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GetEncryptSK()1:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("strSignServerCertFile：没有找到");
                try
                {
                    CertificateId = LoadCertificateId();
                    string certSingServer = m_oEpCA.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { CertificateId }).ToString();
                    strSkey = m_oEpCA.GetType().InvokeMember("encryptForSignServer", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { strData, certSingServer }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GetEncryptSK()2:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                    return "";
                }
            }
            return strSkey;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // decryptSKString takes only the data and no serial, so it does not depend on
                // CertificateId being loaded.
                return m_oEpCA.GetType().InvokeMember("decryptSKString", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { strData }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetDecryptSK() Error：" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }
        public override StringBuilder EpClientJS()
        {
            StringBuilder mSbHtml = new StringBuilder();
            if (UseCustomLayOut)
            {
                mSbHtml.AppendLine("function EpPicObj(id,uniqueGuid,cloudUrl){");
                mSbHtml.AppendLine("    if(CAType==\"82\"){");

                // When the plugin reports no token serial, the page redirects to the hwsign
                // scheme, sets CaSignPic true with an empty P7SignatureNode, and returns.
                // Otherwise a non-empty getPictureData result goes into the EpPIC element and
                // computeSignaturePlugin builds mXmlDoc with CaSignPic false.
                mSbHtml.AppendLine("          CertListLength=0;var plugin;plugin=document.getElementById(id);var na=plugin.getPb10TokenSerial;if(na==\"\"||na==undefined){");
                mSbHtml.AppendLine("window.location.href=window.location.href.replace(\"http://\",\"hwsign://\").replace(\"https://\",\"hwsign://\");");
                mSbHtml.AppendLine("                        CaSignPic = true;mXmlDoc = parseXML(\"<P7SignatureNode />\");return;}else{");
                mSbHtml.AppendLine("                      var connAdd=plugin.getConnAddress;var picHTML=plugin.getPictureData(4560,2880);if(picHTML.length>0){");
                mSbHtml.AppendLine("                        document.getElementById(\"EpPIC\").value=picHTML;mXmlDoc = computeSignaturePlugin();CaSignPic = false;}");
                mSbHtml.AppendLine(" else{CaSignPic = true;mXmlDoc = parseXML(\"<P7SignatureNode />\");}}}");
                // This closing else handles any CAType other than "82": no plugin call is made,
                // and the script falls back to an empty P7SignatureNode with CaSignPic true.
                mSbHtml.AppendLine("                        else{CaSignPic = true;mXmlDoc = parseXML(\"<P7SignatureNode />\");}}");
            }
            else
            {
                mSbHtml.AppendLine("function EpPicObj(id,uniqueGuid,cloudUrl){");
                mSbHtml.AppendLine("    if(CAType==\"82\"){");
                mSbHtml.AppendLine("            CertListLength=0;");
                mSbHtml.AppendLine("            var plugin;");
                mSbHtml.AppendLine("            plugin=document.getElementById(id);");
                mSbHtml.AppendLine("            var na=plugin.getPb10TokenSerial;");
                mSbHtml.AppendLine("            if(na==\"\"||na==undefined){");
                mSbHtml.AppendLine("                window.location.href=\"hwsign://\"+window.location.href;");
                mSbHtml.AppendLine("                CaSignPic = true;");
                mSbHtml.AppendLine("                mXmlDoc = parseXML(\"<P7SignatureNode />\");");
                mSbHtml.AppendLine("                return;");
                mSbHtml.AppendLine("            }");
                mSbHtml.AppendLine("            var connAdd=plugin.getConnAddress;");
                mSbHtml.AppendLine("            var picHTML=plugin.getPictureData(4560,2880);");
                mSbHtml.AppendLine("            if(picHTML.length>0){");
                mSbHtml.AppendLine("                document.getElementById(\"EpPIC\").value=picHTML;");
                mSbHtml.AppendLine("                mXmlDoc = computeSignaturePlugin();");
                mSbHtml.AppendLine("                CaSignPic = false;");
                mSbHtml.AppendLine("            }");
                mSbHtml.AppendLine("            else");
                mSbHtml.AppendLine("            {");
                mSbHtml.AppendLine("                CaSignPic = true;");
                mSbHtml.AppendLine("                mXmlDoc = parseXML(\"<P7SignatureNode />\");");
                mSbHtml.AppendLine("            }");
                mSbHtml.AppendLine("    }");
                mSbHtml.AppendLine("    else{");
                mSbHtml.AppendLine("        CaSignPic = true;");
                mSbHtml.AppendLine("        mXmlDoc = parseXML(\"<P7SignatureNode />\");");
                mSbHtml.AppendLine("    }");
                mSbHtml.AppendLine("}");
            }
            return mSbHtml;
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder mSbHtml = new StringBuilder();
            // The emitted lines read a JavaScript variable named id from the surrounding script.
            // They create an OBJECT element with this type and class ID and append it next to the
            // element that has that id.
            mSbHtml.AppendLine("    var NewPicOcxObj = document.createElement(\"<OBJECT type=\\\"application/x-itst-activex\\\" clsid=\\\"{62738F21-50DB-44EB-BEE1-5660098BBA05}\\\" id=\\\"\" + id + \"\\\"></OBJECT>\");");
            mSbHtml.AppendLine("    document.getElementById(id).parentNode.appendChild(NewPicOcxObj);");
            return mSbHtml;
        }
        /// <summary>
        /// Constant answers: no axd name, empty JS4JS script, and "0" for ZhengShuType.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        public override string ZhengShuType()
        {
            return "0";
        }
        /// <summary>
        /// Creates the component itself when m_oEpCA is null, so it works without CAInit, and the
        /// instance stays set afterward. It returns 1 when veriPin answers "1", 0 for any other
        /// answer, and 2 when anything throws, so callers can tell a wrong PIN from a component
        /// error.
        /// </summary>
        public override int CheckUserPin(string sUserPin)
        {
            try
            {
                if (m_oEpCA == null)
                {
                    System.Type is_type = System.Type.GetTypeFromCLSID(new Guid("{671C345E-3494-4AA8-AE0C-B0C5B9E52C58}"));
                    m_oEpCA = System.Activator.CreateInstance(is_type);
                }
                LoadCertificateId();
                if (m_oEpCA.GetType().InvokeMember("veriPin", BindingFlags.InvokeMethod, null, m_oEpCA, new object[] { CertificateId, sUserPin }).ToString() == "1")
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
                WriteLog(LogLevel.Error, "CertInit（） Error：" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return 2;
            }
        }
        public override int GetCerType()
        {
            // Constant value; it does not query the component or the token.
            return 1;
        }
    }
}
