/*
 * CaVerifier fills in a CaCertificateProvider3 with a type code, server-side checking of signed
 * data, client-side script and ActiveX markup, and a device number read from a COM component.
 * DataVerifyOnServer reads "host:port" from the EpDotNetCert app setting and passes it to
 * Sealing.PayloadCodec.RecordSession. It then picks a path by whether certSN looks like JSON, and
 * each path returns "verify" or "invalid". On any exception it runs one fallback check that uses
 * certSN as a tag, and it logs and returns "invalid" if that also fails. GetDeviceNum creates,
 * uses and clears the COM object held in the certAdmin field.
 */
using System;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;
using NorvoBex;

namespace CaVerification
{
    class CaVerifier : CertificateClient4.CaCertificateProvider3
    {

        string[] errorMessages = new string[] { "没有找到当前页面相关信息", "请确认页面上签章控件正确传入参数" };

        /// <summary>
        /// EpClientJS resolves these ids through StringTable.GetString2, and each one becomes one
        /// output line in array order.
        /// </summary>
        private static readonly int[] ClientScriptLineIds = new int[]
        {
            2308888, 196114, 196562, 197216, 2318208, 2318860, 199042, 2230754,
            199726, 2319402, 2231586, 200924, 2232426, 201698, 2232736, 2319772,
            2310162, 2310616, 203866, 204302, 204862, 205220, 1674600
        };

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 204;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsJson(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                value = value.Trim(new char[] { '\r', '\n', ' ' });
                if (value.Length > 1)
                {
                    char first = value[0];
                    char last = value[value.Length - 1];
                    return (first == '{' && last == '}') || (first == '[' && last == ']');
                }
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string rawdata, string signData, string certSN)
        {            string IP = "127.0.0.1";
            int Port = 50010;
            string certsn = certSN;
            ScanRecords.ScanRecord result = null;
            string issuerDN;
            string ret;
            try
            {
                // The setting must be "host:port". If it is missing, the throw lands in the outer
                // catch like any other error. A value without ':' throws IndexOutOfRangeException
                // on ipPort[1] and takes the same path.
                if (System.Configuration.ConfigurationManager.AppSettings["EpDotNetCert"] != null)
                {
                    string[] ipPort = System.Configuration.ConfigurationManager.AppSettings["EpDotNetCert"].Split(':');
                    IP = ipPort[0];
                    Port = Convert.ToInt32(ipPort[1]);
                }
                else
                {
                    throw new AlvorioCAException(0, "读取配置文件错误", null);
                }

                // This runs before every PayloadCodec call below. When the configuration read
                // throws, it is skipped, so the catch-block fallback then runs without it.
                Sealing.PayloadCodec.RecordSession(Connections.ConnectionOptions.Create(IP, Port));


                // For the JSON form, the payload opened from "d" must equal rawdata exactly, and
                // then the decoded signData is checked against those bytes with "sn" as the tag. A
                // missing key makes the indexer return null, so ToString throws and control goes
                // to the catch.
                if (IsJson(certSN))
                {
                    Newtonsoft.Json.Linq.JObject jsonObj = Newtonsoft.Json.Linq.JObject.Parse(certSN);
                    issuerDN = jsonObj["d"].ToString();
                    string serialNumber = jsonObj["sn"].ToString();
                    result = Sealing.PayloadCodec.OpenFromBase64(issuerDN, "", false);
                    // A negative version means failure here, but zero passes. The non-JSON branch
                    // requires a version greater than zero.
                    if (Convert.ToInt32(result.GetVersion()) < 0)
                    {
                        ret = "invalid";
                        return ret;
                    }

                    byte[] certBytes = result.GetPayload();
                    // Encoding.Default is the server's ANSI code page on .NET Framework, so this
                    // comparison depends on machine settings. A null rawdata throws on Equals, and
                    // in the catch GetBytes(null) throws again, which ends in "invalid".
                    string certBase64 = System.Text.Encoding.Default.GetString(certBytes);
                    if (!rawdata.Equals(certBase64))
                    {
                        ret = "invalid";
                        return ret;
                    }
                    // The bytes passed on are the default-code-page encoding of the matched text,
                    // so they are rawdata's bytes and not necessarily certBytes.
                    byte[] baseCert = System.Text.Encoding.Default.GetBytes(certBase64);

                    // Malformed Base64 throws FormatException. The fallback decodes signData the
                    // same way, so it throws again, logs that inner error and returns "invalid".
                    byte[] sign = Convert.FromBase64String(signData);
                    result = Sealing.PayloadCodec.OpenPayloadWithTag(baseCert, serialNumber, null, sign);
                    if (Convert.ToInt32(result.GetVersion()) < 0)
                    {
                        ret = "invalid";
                        return ret;
                    }
                    else
                    {
                        ret = "verify";
                        return ret;
                    }
                }
                else
                {
                    // For the plain form, certSN itself is opened. Success needs a version above
                    // zero and payload text equal to rawdata, and signData is not consulted on
                    // this path.
                    result = Sealing.PayloadCodec.OpenFromBase64(certsn, "", false);
                    if (result.GetVersion() > 0)
                    {
                        byte[] certBytes = result.GetPayload();
                        string certBase64 = System.Text.Encoding.Default.GetString(certBytes);
                        if (rawdata.Equals(certBase64))
                        {
                            ret = "verify";
                            return ret;
                        }
                        else
                        {
                            ret = "invalid";
                            return ret;
                        }
                    }
                    else
                    {
                        ret = "invalid";
                        return ret;
                    }
                 }
            }
            catch (Exception ex1)
            {

                // The fallback verifies signData over rawdata's default-code-page bytes with
                // certsn as the tag. A version of zero or less falls through, logs the original
                // ex1 and returns "invalid".
                try
                {
                    byte[] rawBytes = System.Text.Encoding.Default.GetBytes(rawdata);
                    string rawText = System.Text.Encoding.Default.GetString(rawBytes);
                    byte[] data = System.Text.Encoding.Default.GetBytes(rawText);

                    byte[] sign = Convert.FromBase64String(signData);
                    result = Sealing.PayloadCodec.OpenPayloadWithTag(data, certsn, null, sign);
                    if (Convert.ToInt32(result.GetVersion()) > 0)
                    {
                        ret = "verify";
                        return ret;
                    }
                }
                catch (Exception ex)
                {               WriteLog(LogLevel.Error, "验证时,系统异常:" + ex.Message + Environment.NewLine + "" + ex.StackTrace);

                                ret = "invalid";

                                return ret;

                    }
                WriteLog(LogLevel.Error, "验证时,系统异常:" + ex1.Message + Environment.NewLine + "" + ex1.StackTrace);

                ret = "invalid";
            }
            return ret;
        }


        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The current tick count is placed between two string-table entries, so the text
            // differs on each call.
            long ticks = DateTime.Now.Ticks;
            foreach (int lineId in ClientScriptLineIds)
            {
                sb.AppendLine(StringTable.StringTable.GetString2(lineId));
            }
            sb.AppendLine(StringTable.StringTable.GetString2(2320086) + ticks.ToString() + StringTable.StringTable.GetString2(2320230));
            sb.AppendLine(StringTable.StringTable.GetString2(2320444));
            return sb;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sOut = new System.Text.StringBuilder();
            // This is a zero-size object element naming the ActiveX control by class id. The
            // trailing "\r" plus AppendLine ends each line with CR followed by
            // Environment.NewLine.
            sOut.AppendLine("<object  id=\"mFoxLicClientAx\" style=\"HEIGHT: 0px; WIDTH: 0px\" height=\"0px\" width=\"0px\" classid=\"CLSID: EA09E9E5-E281-48B3-A219-124B2FF13A47\">\r");
            sOut.AppendLine("</object>\r");
            return sOut;
        }

        /// <summary>
        /// This holds the COM instance only while GetDeviceNum runs, because its finally block
        /// resets it to null.
        /// </summary>
        object certAdmin;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                // The COM class is late-bound by CLSID, and InitEnv is invoked with empty strings
                // and zero before GetDeviceNum.
                Type t_CCertAdminX = Type.GetTypeFromCLSID(new Guid("BE7D5F1C-E7D3-11FE-9FB2-00C069D91A26"));
                certAdmin = Activator.CreateInstance(t_CCertAdminX);
                certAdmin.GetType().InvokeMember(
                "InitEnv",
                BindingFlags.InvokeMethod,
                null,
                certAdmin,
                new object[] { "", 0, "" });
                String SNNo_CCADM = certAdmin.GetType().InvokeMember("GetDeviceNum", BindingFlags.InvokeMethod, null, certAdmin, new object[] { }).ToString().ToString();
                return SNNo_CCADM;
            }       
            catch (Exception)
            {
                // An unregistered class, a missing member or a null result from GetDeviceNum all
                // end here, so callers see "" for both failure and an empty number.
                return "";

            }
            finally
             {       certAdmin = null;

            }
        }

    }
}
