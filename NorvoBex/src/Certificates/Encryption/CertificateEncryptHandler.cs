/*
 * Encrypts a user's sign code through a COM object created from a CLSID, and emits the client
 * markup, script and script include for provider type 285. GetEncryptSK decodes base64 text, taken
 * either from the file named by P10 or from GetCertEncrypt, and turns the bytes into a hex string
 * with BytesToHexString. It then passes that string to a late-bound COM method with the arguments
 * 1, UserName, the hex string and 3. EpClientJS fills an organisation id and an app id into the
 * script from configuration and ExtInfo, unless UseCustomLayOut is set. EpClientJS4JS needs a live
 * HttpContext.
 */
using NorvoBex;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using Certificates.Encryption;
using CertificateAdapter2;
using StringTable;
using System.Runtime.CompilerServices;

namespace Certificates.Encryption
{
    class CertificateEncryptHandler : CaCertificateProvider3
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public override int CAType() { return 285; }

        /// <summary>
        /// P10 is treated as a file path. If that file exists its contents are used; otherwise the
        /// base class's GetCertEncrypt supplies the base64 text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public override string GetEncryptSK(string UserName, string P10)
        {
            //加密SignCode
            string SignCodeSK = "";

            // The COM object is created before both try blocks. A failure in GetTypeFromCLSID or
            // CreateInstance therefore propagates to the caller instead of producing an empty
            // string.
            object RadServer = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1903238))));
            string result = "";
            if (File.Exists(P10))
            {
                ShowLog(StringTable.StringTable.GetString2(2509760));
                // Four string-table substrings are stripped from the file text before decoding.
                // Any character left that is not base64 makes FromBase64String throw, and the
                // catch below turns that into an empty result.
                string P1 = File.ReadAllText(P10).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                P1 = P1.Replace(StringTable.StringTable.GetString2(80340), "");
                P1 = P1.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    SignCodeSK = BytesToHexString(Convert.FromBase64String(P1));
                    // The method is invoked by name through reflection. Any exception from the COM
                    // call, or from ToString on a null return, is caught and logged.
                    result = RadServer.GetType().InvokeMember(StringTable.StringTable.GetString2(2509796), BindingFlags.InvokeMethod, null, RadServer, new object[] { 1, UserName, SignCodeSK, 3 }).ToString();
                }
                catch (Exception ex)
                {
                    // The log entry combines the message and the stack trace, and an empty string
                    // is returned instead of rethrowing.
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2509848) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2509886) + ex.StackTrace);
                    return "";
                }

            }
            else
            {
                //使用独立证书加密
                ShowLog(StringTable.StringTable.GetString2(2509918));
                try
                {
                    // Same call and arguments as the file branch; only the source of the base64
                    // text differs.
                    SignCodeSK = BytesToHexString(Convert.FromBase64String(GetCertEncrypt()));
                    result = RadServer.GetType().InvokeMember(StringTable.StringTable.GetString2(2509796), BindingFlags.InvokeMethod, null, RadServer, new object[] { 1, UserName, SignCodeSK, 3 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2509954) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2509886) + ex.StackTrace);
                    return "";
                }

            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public override StringBuilder EpClientJS()
        {
            StringBuilder sba = new StringBuilder();
            // A missing or empty app setting falls back to a string-table default. An ExtInfo
            // entry with the matching key can still override either value.
            string eappId = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(12620)];
            if (string.IsNullOrEmpty(eappId))
            {
                eappId = StringTable.StringTable.GetString2(12644);
            }
            string orgid = "";
            if (ExtInfo != null)
            {
                // Only three keys are examined; all other entries in ExtInfo are ignored.
                foreach (string key in ExtInfo.Keys)
                {
                    if (key == StringTable.StringTable.GetString2(1272934))
                    {
                        orgid = ExtInfo[key].ToString();
                    }
                    else if (key == StringTable.StringTable.GetString2(1272966))
                    {
                        string cutomerId = ExtInfo[key].ToString();
                    }
                    else if (key == StringTable.StringTable.GetString2(1272982))
                    {
                        eappId = ExtInfo[key].ToString();
                    }

                }
            }
            // With UseCustomLayOut set, the builder is returned empty and the ExtInfo values are
            // not used.
            if (!UseCustomLayOut)
            {
                sba.AppendLine(StringTable.StringTable.GetString2(12668));
                sba.AppendLine(StringTable.StringTable.GetString2(2509992));
                // orgid is inserted once and eappId twice, both concatenated as-is between
                // string-table fragments.
                sba.AppendLine(StringTable.StringTable.GetString2(2073398) + orgid + StringTable.StringTable.GetString2(2073696) + eappId + StringTable.StringTable.GetString2(2073730) + eappId + StringTable.StringTable.GetString2(2510440));
                sba.AppendLine(StringTable.StringTable.GetString2(2517880));
                sba.AppendLine(StringTable.StringTable.GetString2(2518548));
                sba.AppendLine(StringTable.StringTable.GetString2(1307478));
                sba.AppendLine(StringTable.StringTable.GetString2(1340378));
            }
            return sba;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public override StringBuilder EpClientObj()
        {
            StringBuilder sbo = new StringBuilder();
            sbo.AppendLine(StringTable.StringTable.GetString2(1914312));
            return sbo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbo = new StringBuilder();
            // HttpContext.Current must be non-null, so this works only while a request is being
            // handled. The URL is the application path followed by a fixed fragment.
            string jsurl = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            sbo.AppendLine(StringTable.StringTable.GetString2(188918) + jsurl + StringTable.StringTable.GetString2(1914756));
            return sbo;
        }

        /// <summary>
        /// Null or zero-length input yields an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private string BytesToHexString(byte[] bytes)
        {
            // 字节数组到字符数组
            string PFXConvert = "";
            if (bytes != null)
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Every byte is formatted with the same string-table format string and
                    // appended in input order.
                    PFXConvert += bytes[i].ToString(StringTable.StringTable.GetString2(80332));
                }
            return PFXConvert;
        }
    }
}
