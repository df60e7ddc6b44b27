/*
 * Adapts certificate-authority type 134 to the NorvoBex.CommonCA contract. Most overrides return
 * fixed results: 1 for the init calls, empty strings for the certificate, signing and key calls,
 * and fixed codes for the PIN and type queries. The try/catch wrappers log failures through
 * WriteLog using text from StringTable. The path that does real work is DataVerifyOnServer: it
 * reads a service URL from appSettings, hex-encodes its three inputs with ToHexString and sends
 * them through PostRequest, which returns the response body as text. EpClientJS builds the
 * client-side script from string-table lines, picking one of two variants by UseCustomLayOut.
 */
using System;
using System.Text;
using CaContracts;
using NorvoBex;
using System.Configuration;
using System.IO;
using System.Net;
using System.Web;
using System.Security.Cryptography;

namespace CaClient6
{
    /// <summary>
    /// The Obsolete attribute makes the compiler warn at every use of this class; its message says
    /// the class is void and refers questions to the CA group.
    /// </summary>
    [System.Obsolete("作废，具体咨询CA组")]
    class CertificateAuthorityAdapter4 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set once in the constructor to two entries. GetProgID hands out this same array, so a
        /// caller that changes an element changes it for all later callers.
        /// </summary>
        string[] progIds;




        public CertificateAuthorityAdapter4()
        {
            //CAType=134
            this.progIds = new string[] { "", "" };
        }



        /// <summary>
        /// The value 134 matches the CAType noted in the constructor.
        /// </summary>
        public override int CAType()
        {
            return 134;
        }


        public override string[] GetProgID()
        {
            return this.progIds;
        }


        /// <summary>
        /// Returns 1 whatever type is passed. The catch returns 0, which keeps the 1/0 success
        /// convention that CertInit also uses.
        /// </summary>
        public override int CAInit(int type)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2168022) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2168054) + ex.StackTrace);
                return 0;
            }
        }


        public override void CAClose()
        {
        }


        /// <summary>
        /// Accepts any type, path and password and returns 1 without opening a certificate.
        /// </summary>
        public override int CertInit(int type, string certPath, string pwd)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2168082) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2168054) + ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// This getter and the other certificate getters below all return an empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2168114) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2168054) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2168150) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2168054) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2168188) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2168054) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string field)
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2168228) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2168054) + ex.StackTrace);
                return "";
            }
        }


        public override string GetCertConext()
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2168268) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2168054) + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Returns an empty signature for any input and arcType. The catch adds the unsigned inData
        /// to the log entry.
        /// </summary>
        public override string SignData(string inData, short arcType)
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2168310) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2168054) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + inData);
                return "";
            }
        }


        /// <summary>
        /// The normal path returns an empty string. The catch returns a separate string-table value
        /// and logs the signature, the PKCS#7 message and the input data.
        /// </summary>
        public override string DataVerify(string signatureStr, string p7SignMsg, string inData, short arcType, string curIP, short port, short certid)
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2168336) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2168054) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + signatureStr + StringTable.StringTable.GetString2(94774) + p7SignMsg + StringTable.StringTable.GetString2(94796) + inData);
                return StringTable.StringTable.GetString2(69826);
            }
        }


        /// <summary>
        /// Unlike the other overrides, this has no try/catch of its own. A missing setting throws
        /// out to the caller. PostRequest handles only WebException, so any other failure also
        /// reaches the caller.
        /// </summary>
        public override string DataVerifyOnServer(string signatureStr, string p7SignMsg, string inData)
        {
            string serviceUrl = "";
            // The setting is looked up twice, first to test for null and then to read it. A
            // missing key takes the throw branch, which stops the request before it starts.
            if (ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)] != null)
            {
                serviceUrl = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
            }
            else
            {
                throw new Exception(StringTable.StringTable.GetString2(591818));
            }
            // Builds the request body by joining three string-table prefixes with the hex form of
            // each field. For example, an inData of "A" contributes "41" after its per-byte
            // prefix.
            string param = StringTable.StringTable.GetString2(2168362) + CertificateAuthorityAdapter4.ToHexString(signatureStr) + StringTable.StringTable.GetString2(1176868) + CertificateAuthorityAdapter4.ToHexString(p7SignMsg) + StringTable.StringTable.GetString2(2168404) + CertificateAuthorityAdapter4.ToHexString(inData);
            return this.PostRequest(serviceUrl, param);
        }


        /// <summary>
        /// Sends param to url with a 10000 ms (10-second) timeout and an HTTP method taken from the
        /// string table. It returns the whole response body, or a fixed string-table value when the
        /// request fails with a WebException.
        /// </summary>
        private string PostRequest(string url, string param)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 10000;
                request.Method = StringTable.StringTable.GetString2(82436);
                // ContentLength is the UTF-8 byte count of param, so the writer below must put
                // exactly that many bytes into the request stream.
                request.ContentLength = (long)Encoding.UTF8.GetByteCount(param);
                StreamWriter requestWriter = new StreamWriter(request.GetRequestStream(), Encoding.GetEncoding(StringTable.StringTable.GetString2(2140222)));
                requestWriter.Write(param);
                // Closing the writer flushes and ends the request body. This must come before
                // GetResponse, which needs the request stream closed first.
                requestWriter.Close();
                Stream responseStream = ((HttpWebResponse)request.GetResponse()).GetResponseStream();
                // The response is decoded with an encoding named in the string table, which can be
                // a different name from the one used for writing.
                StreamReader responseReader = new StreamReader(responseStream, Encoding.GetEncoding(StringTable.StringTable.GetString2(1520566)));
                string result = responseReader.ReadToEnd();
                responseReader.Close();
                responseStream.Close();
                return result;
            }
            catch (WebException ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2168424) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2168054) + ex.StackTrace);
                // Only WebException is caught here; other exceptions from creating or sending the
                // request propagate to DataVerifyOnServer's caller.
                return StringTable.StringTable.GetString2(11324);
            }
        }


        /// <summary>
        /// Encodes str as UTF-8 and writes each byte in base 16, putting a string-table prefix
        /// before each one. Convert.ToString gives lowercase hex without leading zeros. For
        /// example, "é" gives bytes 0xC3 0xA9, written as "c3" and "a9", while a byte of 10 is
        /// written as the single digit "a". An empty string gives an empty result.
        /// </summary>
        public static string ToHexString(string str)
        {
            StringBuilder hex = new StringBuilder();
            byte[] utf8Bytes = Encoding.UTF8.GetBytes(str);
            for (int i = 0; i < utf8Bytes.Length; i++)
            {
                hex.Append(StringTable.StringTable.GetString2(85406) + Convert.ToString(utf8Bytes[i], 16));
            }
            return hex.ToString();
        }


        /// <summary>
        /// Returns an empty string; there is no encryption certificate data for this type.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2168456) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2168054) + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Returns an empty string for any SymID and IntPointval.
        /// </summary>
        public override string GetEncryptSK(string SymID, string IntPointval)
        {
            File.Exists(IntPointval);
            return "";
        }


        /// <summary>
        /// Returns an empty string for any SymID.
        /// </summary>
        public override string GetDecryptSK(string SymID)
        {
            return "";
        }


        /// <summary>
        /// Returns a fresh builder on each call, so the caller owns it and may append to it.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            string clsidSetupPath = "";
            // Outside an HTTP request HttpContext.Current is null and the path stays empty. Inside
            // one, the path combines the application path with the current millisecond (0–999), so
            // consecutive calls usually produce different paths.
            if (HttpContext.Current != null)
            {
                clsidSetupPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(143346);
            }
            // Both branches start with the same two lines and end with the same five. They differ
            // only in the middle lines and in the text around clsidSetupPath.
            if (this.UseCustomLayOut)
            {
                js.AppendLine(StringTable.StringTable.GetString2(2168498));
                js.AppendLine(StringTable.StringTable.GetString2(199042));
                js.AppendLine(StringTable.StringTable.GetString2(2168650));
                js.AppendLine(StringTable.StringTable.GetString2(2169728));
                js.AppendLine(StringTable.StringTable.GetString2(2170802));
                js.AppendLine(StringTable.StringTable.GetString2(2171854));
                js.AppendLine(StringTable.StringTable.GetString2(2172890));
                js.AppendLine(StringTable.StringTable.GetString2(2173220));
                js.AppendLine(StringTable.StringTable.GetString2(2174192));
                js.AppendLine(StringTable.StringTable.GetString2(2174412));
                js.AppendLine(StringTable.StringTable.GetString2(2175492) + clsidSetupPath + StringTable.StringTable.GetString2(2175618));
                js.AppendLine(StringTable.StringTable.GetString2(2176864));
                js.AppendLine(StringTable.StringTable.GetString2(2177118));
                js.AppendLine(StringTable.StringTable.GetString2(2177310));
                js.AppendLine(StringTable.StringTable.GetString2(2177520));
                js.AppendLine(StringTable.StringTable.GetString2(118890));
            }
            else
            {
                js.AppendLine(StringTable.StringTable.GetString2(2168498));
                js.AppendLine(StringTable.StringTable.GetString2(199042));
                js.AppendLine(StringTable.StringTable.GetString2(2178594));
                js.AppendLine(StringTable.StringTable.GetString2(2179754));
                js.AppendLine(StringTable.StringTable.GetString2(2180908));
                js.AppendLine(StringTable.StringTable.GetString2(2182052));
                js.AppendLine(StringTable.StringTable.GetString2(2183184));
                js.AppendLine(StringTable.StringTable.GetString2(2183500));
                js.AppendLine(StringTable.StringTable.GetString2(2183708));
                js.AppendLine(StringTable.StringTable.GetString2(2184006));
                js.AppendLine(StringTable.StringTable.GetString2(2185168) + clsidSetupPath + StringTable.StringTable.GetString2(2185362));
                js.AppendLine(StringTable.StringTable.GetString2(2176864));
                js.AppendLine(StringTable.StringTable.GetString2(2177118));
                js.AppendLine(StringTable.StringTable.GetString2(2177310));
                js.AppendLine(StringTable.StringTable.GetString2(2177520));
                js.AppendLine(StringTable.StringTable.GetString2(118890));
            }
            return js;
        }


        /// <summary>
        /// Returns an empty builder, so no object markup is emitted for this type.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            return new StringBuilder();
        }


        /// <summary>
        /// Returns an empty name for this type.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }


        /// <summary>
        /// Returns a fixed string-table value whatever the certificate state is.
        /// </summary>
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }


        /// <summary>
        /// Returns an empty builder, so no script is produced for the JS-to-JS variant.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }


        /// <summary>
        /// Returns 2 for every password, including null or empty; the password is never checked.
        /// </summary>
        public override int CheckUserPin(string password)
        {
            return 2;
        }


        /// <summary>
        /// Always reports certificate type 1.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
