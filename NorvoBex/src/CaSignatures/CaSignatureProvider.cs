/*
 * Implements a CA adapter that reports a fixed CA type code, verifies signatures on the server and
 * supplies a template for signature result fields. Verification creates a COM component by CLSID
 * and drives it through late-bound reflection calls. It reads a host and port setting and
 * configures a client object with them. It packs the original data with an envelope object, then
 * passes the signature, public key and packed value to Verify.
 */
namespace CaSignatures
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using NorvoBex;
    using System.Security.Cryptography.X509Certificates;
    #endregion

    /// <summary> CA文件 </summary>
    internal class CaSignatureProvider : CertEncapsulation.CertificateAdapter8
    {
        #region CA类型
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        /// <summary> CA类型 </summary>
        public override int CAType()
        {
            return 161;
        }
        #endregion

        #region 服务器端验证数据
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        /// <summary>
        /// 服务器端验证数据
        /// </summary>
        /// <param name="originalData">原始数据</param>
        /// <param name="signData">签名数据</param>
        /// <param name="publicKey">公钥信息</param>
        /// <returns>成功返回 "成功"，失败返回 "失败"</returns>
        public override string DataVerifyOnServer(string originalData, string signData, string publicKey)
        {
            try
            {
                // Expected as "host:port"; if the setting is missing, host is null and the Split
                // below throws, so the catch returns failure.
                string host = System.Configuration.ConfigurationManager.AppSettings["ServerUrl"];
                Type componentType = Type.GetTypeFromCLSID(new Guid("30bcd7fd-ac97-440c-9680-cb6baab7cb9f"));
                object component = Activator.CreateInstance(componentType);
                // InitMys yields the client object that must receive HostName and Port before
                // Verify is called on it.
                object verifyClient = component.GetType().InvokeMember("InitMys", System.Reflection.BindingFlags.InvokeMethod, null, component, new object[0]);
                verifyClient.GetType().InvokeMember("HostName", System.Reflection.BindingFlags.SetProperty, null, verifyClient, new object[] { host.Split(':')[0] });
                // For a value like "name:8000", HostName gets "name" and Port gets the string
                // "8000"; without a colon, index 1 throws into the catch.
                verifyClient.GetType().InvokeMember("Port", System.Reflection.BindingFlags.SetProperty, null, verifyClient, new object[] { host.Split(':')[1] });
                object encryptObj = component.GetType().InvokeMember("EnvelopeStructure", System.Reflection.BindingFlags.InvokeMethod, null, component, new object[0]);
                string PackValue = encryptObj.GetType().InvokeMember("StructureP7Signdata", System.Reflection.BindingFlags.InvokeMethod, null, encryptObj, new object[] { originalData }).ToString();
                // Only a Verify result whose string form is exactly "0" counts as success; any
                // other value fails.
                if (verifyClient.GetType().InvokeMember("Verify", System.Reflection.BindingFlags.InvokeMethod, null, verifyClient, new object[] { signData, publicKey, PackValue }).ToString() == "0")
                {
                    return "成功";
                }
                else
                {
                    return "失败";
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with message and stack trace, then reported with the same
                // failure string as a rejected signature.
                this.WriteLog(CABase.LogLevel.Error, "数据验签发生异常: " + ex.Message + Environment.NewLine + "[StackTrace]: " + ex.StackTrace);
                return "失败";
            }
        }
        #endregion

        #region 签名结果信息Hashtable
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        /// <summary> 签名结果信息Hashtable </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Each call builds a new dictionary with these three keys, all set to empty strings.
            return new Dictionary<string, string>()
            {
                { "unitName", ""},
                { "userName", ""},
                { "dateTimeSign", ""}
            };
        }
        #endregion
    }

}
