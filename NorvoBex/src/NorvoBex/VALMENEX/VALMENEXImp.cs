/*
 * Supplies a certificate-authority variant on top of GSNHTCAImp: a type code, browser script that
 * reads machine details from a local helper service, and server-side signature checking.
 * DataVerifyOnServer tries up to three checks in order: a local PKCS#1 check for Operation CA2
 * certificates, a remote PKCS#7 check through the Scca client configured from app settings, then
 * the local check again. It returns "0" as soon as one passes. Failures, including exceptions, are
 * logged and returned as "1" rather than thrown.
 */
using NorvoBex.GSNHTCA;
using System;
using System.Linq;
using System.Text;
using CertificateLib;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
namespace NorvoBex.VALMENEX
{
    class VALMENEXImp:GSNHTCAImp
    {
        /// <summary>
        /// 甘肃互认
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Callers use the code 290 to identify this implementation; its meaning is not defined
            // here.
            return 290;
        }


        /// <summary>
        /// 客户端脚本
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // Every function in the script shares these globals; port stays undefined until init
            // finds a helper that answers.
            sb.AppendLine(@"var url = ""helper.example""; var port; var certreq; var isInit = false; ");
            // Probes ports 11345, 11346 and 11347 with blocking POSTs and keeps the first that
            // succeeds; while port is unset, each later call repeats the probe.
            sb.AppendLine(@"function init(){ if(!port){ var startport = 11345; for(var p = startport; p < startport + 3; p++){ $.ajax({ async: false, url: ""http://helper.example:"" + p, type: ""post"", contentType: ""application/json"", dateType: ""json"", success: function(result){ port = p; }, error: function(result){ } }); if(port) break; }}}");
            // The request is synchronous, so the callback has filled compinfo before the calling
            // accessor reads it; errors are ignored.
            sb.AppendLine(@"function sendReq(body,callback){ $.ajax({ url: ""http://helper.example:"" + port, type: ""post"", contentType: ""application/json"", dateType: ""text"", async: false, data: JSON.stringify(body), success: function(result){ callback(result); }, error: function(result){}});}");
            sb.AppendLine(@"var compinfo;");
            // Each accessor below calls this afresh, so every property read makes a new round trip
            // to the helper.
            sb.AppendLine(@"function gethardware(){init(); var body = {""body"":{""qrinfo"":{""qrcodetype"":""GetCompInfo""}}}; sendReq(body, ciCallback); }");
            sb.AppendLine(@"function ciCallback(result){ compinfo = JSON.parse(result); }");
            // Values come from the parsed reply under body.qrinfo.ext; the type argument is not
            // used.
            sb.AppendLine(@"EpCaObj.prototype.MacAddress = function(type){ gethardware(); return compinfo.body.qrinfo.ext['macaddress']; }");
            sb.AppendLine(@"EpCaObj.prototype.IP = function(){ gethardware(); return compinfo.body.qrinfo.ext['ip']; }");
            sb.AppendLine(@"EpCaObj.prototype.HostName = function(){ gethardware(); return compinfo.body.qrinfo.ext['pcname']; }");
            sb.AppendLine(@"EpCaObj.prototype.HardID = function(){ gethardware(); return compinfo.body.qrinfo.ext['hdserial']; }");
            return sb;
        }


        /// <summary>  
        /// 服务器端验证数据  
        /// </summary> 
        /// <param name="OrgDate">源数据</param> 
        /// <param name="Cer">证书</param> 
        /// <param name="Ds">签名</param> 
        /// <returns>成功返回0，失败返回1</returns> 
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // The certificate string is turned into bytes with the platform default encoding
                // before parsing; a parse failure lands in the catch and yields "1".
                X509Certificate2 objcert1 = new X509Certificate2(Encoding.Default.GetBytes(Cer));
                // The && short-circuits, so the chain and PKCS#1 checks run here only for
                // certificates whose issuer contains Operation CA2.
                if (objcert1.Issuer.Contains("Operation CA2") && objcert1.Verify()
                    && ((CertificateXClass)new CertificateCollectionXClass().CreateCertificateBase64(Cer)).PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    return "0";
                }

                // Settings for the remote service; when logged below, the secret is masked with
                // asterisks.
                string sccaUrl = ConfigurationManager.AppSettings["uapServerUrl"];
                string appKey = ConfigurationManager.AppSettings["uapAppkey"];
                string secret = ConfigurationManager.AppSettings["uapSecret"];

                // If any setting is empty, verification ends with "1" before the remote call.
                if (sccaUrl == "" || secret == "" || appKey == "")
                {
                    WriteLog(LogLevel.Info, "甘肃互认验签失败，请检查服务器配置！当前配置：uapServerUrl=" + sccaUrl + "uapAppkey = " + appKey + "uapSecret =" + (string.IsNullOrEmpty(secret) ? "" : "******"));
                    return "1";
                }

                // The remote check sends the original data and the signature as a PKCS#7
                // verification request.
                Scca.Api.DefaultSccaClient client = new Scca.Api.DefaultSccaClient(sccaUrl, appKey, secret);
                Scca.Api.Request.SccaUapVerifypkcs7Request request = new Scca.Api.Request.SccaUapVerifypkcs7Request();
                request.toSign = OrgDate;
                request.signedData = Ds;
                Scca.Api.Response.SccaUapVerifypkcs7Response response = client.Execute(request);
                if (response.IsError == false)
                {
                    return "0";
                }
                else
                {
                    // Code 501 is logged as an expired certificate and ends without the local
                    // fallback; other error codes fall through.
                    if (response.code == 501)
                    {
                        WriteLog(LogLevel.Info, "甘肃互认验签失败，证书已过期！");
                        return "1";
                    }
                }
                //最终尝试手动验签
                CertificateCollectionXClass collection = new CertificateCollectionXClass();
                // Repeats the chain and PKCS#1 checks without the issuer condition, so
                // certificates from other issuers can still pass here.
                CertificateXClass excert = (CertificateXClass)collection.CreateCertificateBase64(Cer);

                if (objcert1.Verify() && excert.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    return "0";
                }
                else
                {
                    // The logged reason is the remote service's message, although the local check
                    // also failed.
                    WriteLog(LogLevel.Info, "甘肃互认验签失败，错误信息：" + response.message);
                    return "1";
                }

            }

            catch (Exception NOE)
            {
                // Exceptions from parsing, configuration or the remote call are logged at Error
                // level and reported as failure.
                WriteLog(LogLevel.Error, "甘肃互认验签失败，错误信息：" + NOE.Message);
                return "1";
            }
        }
    }
}
