/*
 * Checks a signature over source data and supplies the browser script that produces such
 * signatures. The script passes the signed data to a page-level RequestFunction.
 * DataVerifyOnServer tries a local certificate check first, then a remote PKCS#7 verification
 * service, and then the local check again if the service fails. It reports the outcome as the
 * string "true" or "false" instead of a bool.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Management;
using System.Runtime.CompilerServices;
using System.Configuration;
using CertificateLib;
using System.Windows.Forms;
using System.Data;

namespace SccaVerification
{
    /// <summary>
    /// Overrides the base client's members to provide a type code, the client script and
    /// server-side verification.
    /// </summary>
    class SccaSignatureVerifier : CertificateAuthority6.CertificateAuthorityClient6
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 290;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();

            // The generated function only works on a page that defines Scca, layer and
            // RequestFunction.
            sb.AppendLine("function sccaGetSign(plainText) {							");
            sb.AppendLine("    Scca.scca_uap_getSignature(plainText, function (res) {	");
            // The signed data is also compared with the text 'null', so a result holding that
            // string counts as a failure.
            sb.AppendLine("		if (res != null && res.signedData != null && res.signedData != 'null') {");
            // signeddata is not declared inside the function, so this writes to a variable from
            // the enclosing page scope.
            sb.AppendLine("			signeddata=res.signedData;					");
            sb.AppendLine("            RequestFunction(signeddata);						");
            sb.AppendLine("        }								");
            sb.AppendLine("		else if (res.code != null) {							");
            sb.AppendLine("            layer.msg('签名失败:' + res.code + ',' + res.message);	");
            sb.AppendLine("        }								");
            sb.AppendLine("        else {								");
            sb.AppendLine("            layer.msg('签名失败:' + res);					");
            sb.AppendLine("        }								");
            sb.AppendLine("    });										");
            sb.AppendLine("}											");

            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string sourcedata, string vCert, string signeddata)
        {
            try
            {
                // The certificate text is turned into bytes with the default code page before it
                // is parsed.
                X509Certificate2 x509Cert = new X509Certificate2(Encoding.Default.GetBytes(vCert));

                // The local PKCS#1 check runs only when the issuer contains this name and
                // X509Certificate2.Verify passes the chain. Otherwise control falls through to the
                // remote service.
                if (x509Cert.Issuer.Contains("CN=SCCA-G2-CA100000000000002rootca") && x509Cert.Verify())
                {
                    CertificateXClass rootCert = (CertificateXClass)new CertificateCollectionXClass().CreateCertificateBase64(vCert);
                    if (rootCert.PKCS1Verify(signeddata, sourcedata).ToString() == "true")
                    {
                        return "true";
                    }
                }

                // All three settings must be non-empty, or the method returns "false" without
                // calling the service.
                string AppId = ConfigurationManager.AppSettings["SccaAppId"];
                string AppKey = ConfigurationManager.AppSettings["SccaAppKey"];
                string EpToolQuarzToken = ConfigurationManager.AppSettings["SccaQuarzToken"];

                if (string.IsNullOrEmpty(AppId) || string.IsNullOrEmpty(EpToolQuarzToken) || string.IsNullOrEmpty(AppKey))
                {
                    // Logs the AppId value, but only masks or blanks the key and token.
                    WriteLog(NorvoBex.CABase.LogLevel.Info, "省CA_Server获取取配置信息失败," + "[AppId]：" + AppId + "，[AppKey]：" + (string.IsNullOrEmpty(AppKey) ? "" : "******") + "，[EpToolQuarzToken]：" + (string.IsNullOrEmpty(EpToolQuarzToken) ? "" : "******"));
                    return "false";
                }

                Scca.Api.ISccaClient sccaClient = new Scca.Api.DefaultSccaClient(AppId, AppKey, EpToolQuarzToken);
                Scca.Api.Request.SccaUapVerifypkcs7Request sccaRequest = new Scca.Api.Request.SccaUapVerifypkcs7Request();
                sccaRequest.toSign = sourcedata;
                sccaRequest.signedData = signeddata;

                Scca.Api.Response.SccaUapVerifypkcs7Response apiResponse = sccaClient.Execute(sccaRequest);

                // Any non-error response counts as verified.
                if (!apiResponse.IsError)
                {
                    return "true";
                }
                else if (apiResponse.code == 501)
                {
                    // Code 501 ends with "false" and skips the local fallback.
                    WriteLog(NorvoBex.CABase.LogLevel.Info, "省CA_Server验签异常：调用国密CA验签服务异常");
                    return "false";
                }
                else
                {
                    // For other error codes, a second local check is made. It has no issuer
                    // condition and returns "true" if the chain and PKCS#1 checks both pass.
                    CertificateXClass x = (CertificateXClass)new CertificateCollectionXClass().CreateCertificateBase64(vCert);
                    if (x509Cert.Verify() && x.PKCS1Verify(signeddata, sourcedata).ToString() == "true")
                    {
                        return "true";
                    }
                    WriteLog(NorvoBex.CABase.LogLevel.Info, "省CA_Server验签异常：" + apiResponse.message);
                    return "false";
                }
            }
            catch (Exception err)
            {
                // Any exception, including a parse failure of vCert, is logged and reported as
                // "false".
                WriteLog(NorvoBex.CABase.LogLevel.Error, "省CA_Server验签异常：" + err.Message);
                return "false";
            }
        }
    }
}
