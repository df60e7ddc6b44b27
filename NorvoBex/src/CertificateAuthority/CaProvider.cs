/*
 * Implements one certificate-authority provider for the NorvoBex common CA base: it verifies
 * signatures on the server and supplies the client-side script and object markup that pages embed.
 * Server verification parses the certificate and sends those whose issuer contains a specific
 * provincial CA name to a remote service proxy for a PKCS#7 check. All other certificates are
 * checked locally with a PKCS#1 verify through EpCertToolLib. Both paths map success to "0000",
 * and failure or any exception to "0005". The client members build script text from looked-up
 * resource strings plus a license value, the application path and a configurable server address,
 * while the remaining overrides return fixed values.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using Helpers;

namespace CertificateAuthority
{
    class CaProvider : NorvoBex.CommonCA
    {
        private string strValue;
        /// <summary>
        /// Filled once in the constructor; GetProgID hands out this same array instance on every
        /// call, so a caller that changes its elements changes what later callers see.
        /// </summary>
        private string[] progIds;

        public CaProvider()
        {
            strValue = "";
            progIds = new string[] { ResourceStrings.StringLookup.YuuP4f5KU1T(475460), ResourceStrings.StringLookup.YuuP4f5KU1T(726754) };
        }

        public override  int CAType()
        {
            return 0x008B;
        }
        public override string[] GetProgID()
        {
            return progIds;
        }
        public override  string DataVerifyOnServer(string strOri, string strCert, string strSign)
        {
            try
            {
                // strCert is turned into UTF-8 bytes before parsing, so it must be text that
                // X509Certificate2 accepts as raw bytes; malformed input throws and ends in the
                // catch with "0005".
                X509Certificate2 pCert = new X509Certificate2(Encoding.UTF8.GetBytes(strCert));

                // string.Contains is an ordinal substring match, so any issuer whose name includes
                // this text takes the remote path and never reaches the local check below.
                if (pCert.Issuer.Contains("省数字安全证书认证中心"))
                {
                    NorvoBex.SNNCAService.CertificateAuthorityServices pCAService
                      = new NorvoBex.SNNCAService.CertificateAuthorityServices();
                    // Timeout is in milliseconds; a reply slower than 5 seconds throws, and the
                    // catch turns it into "0005".
                    pCAService.Timeout = 5000;
                    string strWebURI = System.Configuration.ConfigurationManager.AppSettings["SNNCAServiceUrl"];
                    // The configured URL replaces the proxy's default only when the setting is
                    // present and non-empty.
                    if (!string.IsNullOrEmpty(strWebURI))
                    {
                        pCAService.Url = strWebURI;
                    }
                    bool bIsVerify, bTimeStamp;
                    // Only strSign is sent here, not strOri, and the verdict depends on bIsVerify
                    // alone.
                    pCAService.checkSNCAPKCS7Certificate(strSign, out bIsVerify, out bTimeStamp);
                    if (bIsVerify)
                    {
                        return "0000";
                    }
                    return "0005";
                }

                EpCertToolLib.CertificateCollectionX pCerts = null;
                if (pCerts == null)
                {
                    pCerts = new EpCertToolLib.CertificateCollectionXClass();
                }
                // Here strCert is read as base64, and the verify result is compared by its string
                // form; only a result whose text is "0" counts as valid, and every other value
                // gives "0005".
                if (pCerts.CreateCertificateBase64(strCert).PKCS1Verify(strSign, strOri).ToString() == "0")
                {
                    return "0000";
                }
                return "0005";
            }
            catch (Exception ex)
            {
                // The log entry includes the original data, so failed verifications can be matched
                // to their input.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "服务器验签异常" + ex.Message + System.Environment.NewLine + ResourceStrings.StringLookup.YuuP4f5KU1T(2351016) + ex.StackTrace + "——-\n" + strOri);
                return "0005";
            }
        }
        #region 实现接口

        public override StringBuilder EpClientJS()
        {
            StringBuilder stringBuilder = new StringBuilder();
            string strGetGUIDJS = "";
            // Outside a web request there is no HttpContext, so strGetGUIDJS stays empty and the
            // script gets an empty value where the path would be.
            if (System.Web.HttpContext.Current != null)
            {
                // Millisecond is only the 0–999 part of the current time; at 12:00:00.347 it adds
                // "347", so consecutive requests usually produce different URLs.
                strGetGUIDJS = System.Web.HttpContext.Current.Request.ApplicationPath + ResourceStrings.StringLookup.YuuP4f5KU1T(350258) + DateTime.Now.Millisecond.ToString() + ResourceStrings.StringLookup.YuuP4f5KU1T(350298);
            }
            string strGetLicense = ResourceStrings.StringLookup.YuuP4f5KU1T(2351042);
            string jinglingServerUrl = System.Configuration.ConfigurationManager.AppSettings["JinglingServerUrl"];
            if (string.IsNullOrEmpty(jinglingServerUrl))
            {
                // Without the setting, the script targets a fixed loopback address and port.
                jinglingServerUrl = "127.0.0.1:64443";
            }
            // Lines are emitted in a fixed order; the computed values are spliced between fixed
            // pieces only at the license, server address and path lines below.
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2355630));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2355862));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(1711690));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(1545874) + strGetLicense + ResourceStrings.StringLookup.YuuP4f5KU1T(1546312));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(1546990) + strGetLicense + ResourceStrings.StringLookup.YuuP4f5KU1T(1547426));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2355940));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2356444));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2357094));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2357614));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2358192));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2358776));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2359474));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2360202) + jinglingServerUrl + ResourceStrings.StringLookup.YuuP4f5KU1T(2360370));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2360888));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2361684));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2363184));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2364164));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2364888));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2365826));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2366178));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2366676) + strGetGUIDJS + ResourceStrings.StringLookup.YuuP4f5KU1T(2251756));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2366994));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2367404));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2367738));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2369852));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2370410));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2256478));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2370646));
            stringBuilder.AppendLine(ResourceStrings.StringLookup.YuuP4f5KU1T(2371110));
            return stringBuilder;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            // Zero-size object markup; scripts that address the control by the id "alvoRioCA"
            // depend on this id staying as written.
            script.AppendLine("<OBJECT classid=\"clsid:859C40EF-2A36-44a6-BA76-8FAE418E483B\"");
            script.AppendLine("        codebase=\"HWSignClient.dll#version=1,0,0,0\"");
            script.AppendLine("        id=\"alvoRioCA\" width=0  height=0 VIEWASTEXT>");
            script.AppendLine("</OBJECT>");
            return script;
        }

        /// <summary>
        /// This provider supplies no separate control name and no extra script, so these two
        /// overrides return empty results.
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
            return ResourceStrings.StringLookup.YuuP4f5KU1T(70508);
        }
        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }

        /// <summary>
        /// Returns 1 for every Context; no PIN is checked here.
        /// </summary>
        public override int CheckUserPin(string Context)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("镜灵 CheckUserPin异常:" + ex.Message + System.Environment.NewLine + ResourceStrings.StringLookup.YuuP4f5KU1T(2351016) + ex.StackTrace);
                return 2;
            }
        }
        public override int GetCerType()
        {
            return 1;
        }

        public override string GetSignatureInfo(string strBase64Cert)
        {
            try
            {
                // Any failure while building or reading the signer yields an empty string, so
                // callers must treat "" as no information.
                SignatureSigner signer = new SignatureSigner(false);
                return signer.Dyo2TV8ARb(strBase64Cert);
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion

    }
}
