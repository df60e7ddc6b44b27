/*
 * Verifies a signature on the server and falls back to a COM verifier when the server rejects it.
 * DataVerifyOnServer loads a driver assembly by reflection from the bin or startup folder, points
 * its web service at the host:port from app settings and asks it to check the signature value. On
 * a 200 reply it also checks the signer and compares the signed CMS content with the driver's data
 * for the original text. Otherwise VerifyEndorsement configures the shared fields and calls the
 * COM object, whose answer decides the result.
 */
using System;
using System.Reflection;
using System.Configuration;
using System.Security.Cryptography.Pkcs;
using log4net;
using System.Windows.Forms;

namespace CertificateVerification.Legacy
{
    /// <summary>
    /// Results are string-table entries rather than booleans: entry 69826 is returned by the 200
    /// path when signer and content match, and entry 11324 when they do not or when any step
    /// throws.
    /// </summary>
    class ComCaSignClient : CaVerification.CaVerifier
    {
        #region ICA 成员

        /// <summary>
        /// appId, accessMode and regionCode are read by InvokeComVerify, so SetConfig must run
        /// before it.
        /// </summary>
        string appId = "";
        string accessMode = StringTable.StringTable.GetString2(209634);
        int regionCode;

        public override Int32 CAType()
        {
            // Fixed type code reported through the CaVerifier override.
            return 212;
        }


        /// <summary> 
        /// 设置验证参数
        /// </summary> 
        private void SetConfig(string d, int e, string i)
        {

            if (d != null && d != "")
                //防止其他地方执行了赋值命令后又回到此处导致原本自己的值被清空
                appId = d;

            // An int's text is never empty, so regionCode is replaced on every call.
            if (e.ToString() != "")
                regionCode = e;
            if (i != null && i != "")
                accessMode = i;
        }

        private string InvokeComVerify(string d, string e, string i, int o)
        {
            // A new COM instance is created from the CLSID on each call, and nothing keeps it
            // between calls.
            object comObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(194496))));
            // The first call hands over the three config fields, and the second call runs the
            // check with the four arguments; its return value is turned into text for comparison.
            comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(194670), BindingFlags.InvokeMethod, null, comObject, new object[] { appId, regionCode, accessMode });
            return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(194858), BindingFlags.InvokeMethod, null, comObject, new object[] { d, e, i, o }).ToString();
        }

        /// <summary>
        /// 进行背书，同时有验章的功能。背书时需要保持原签章中的策略。
        /// </summary>
        /// <param name="d">待签名的原文</param>
        /// <param name="e">签名者证书</param>
        /// <param name="i">签名值</param>
        /// <returns>错误信息，或通过</returns>
        private string VerifyEndorsement(string d, string e, string i)
        {
            try
            {

                // Only appId changes here: region becomes 0, and the empty access mode leaves the
                // default from the field initialiser.
                SetConfig(StringTable.StringTable.GetString2(194896), 0, "");
                // The COM call takes the signature value second and the certificate third, the
                // reverse of this method's parameter order.
                if (InvokeComVerify(d, i, e, 0) == StringTable.StringTable.GetString2(69826))
                {
                    // The result is inverted here: a COM answer equal to entry 69826 yields 11324,
                    // and anything else, including an exception, yields 69826.
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3004982) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3005008) + ex.StackTrace);
                return StringTable.StringTable.GetString2(69826);
            }
        }


        /// <summary>
        /// 通过反射加载驱动类型，避免强制依赖。
        /// </summary>
        /// <returns></returns>
        private Type LoadDriverType()
        {
            // Under ASP.NET the driver is looked up in the site's bin folder, otherwise in the
            // desktop application's startup folder.
            string startupPath = System.Web.HttpContext.Current != null ? System.Web.HttpContext.Current.Server.MapPath("~\\bin") : Application.StartupPath;
            System.Reflection.Assembly driverAssembly;
            try
            {
                driverAssembly = System.Reflection.Assembly.LoadFile(startupPath + StringTable.StringTable.GetString2(195192));
            }
            catch
            {
                // Any load failure is replaced by this message, so the original exception is not
                // kept.
                throw new Exception(StringTable.StringTable.GetString2(195236));
            }
            Type driverType = driverAssembly.GetType(StringTable.StringTable.GetString2(1917480));
            if (driverType == null)
            {
                throw new Exception(StringTable.StringTable.GetString2(195378));
            }
            return driverType;
        }

        /// <summary>
        /// 服务器方面验签服务
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public override String DataVerifyOnServer(string d, string e, string i)
        {
            try
            {
                Type driverType = LoadDriverType();
                string serverSetting = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
                // The setting must be "host:port"; a missing value or a value without a colon
                // throws, and the outer catch turns that into entry 11324.
                string serverIp = serverSetting.Split(':')[0];
                string serverPort = serverSetting.Split(':')[1];
                object driverInstance = "";
                try
                {
                    driverInstance = Activator.CreateInstance(driverType);
                }
                catch (Exception)
                {
                    throw new Exception(StringTable.StringTable.GetString2(1917550));
                }

                MethodInfo getWebService = driverType.GetMethod(StringTable.StringTable.GetString2(1900530));
                if (getWebService == null)
                {
                    throw new Exception(StringTable.StringTable.GetString2(1917576));
                }

                // The web service object comes from the driver instance and gets its address and
                // port before any call is made.
                object webService = getWebService.Invoke(driverInstance, new object[0]);
                webService.GetType().GetProperty(StringTable.StringTable.GetString2(195434)).SetValue(webService, serverIp, null);
                webService.GetType().GetProperty(StringTable.StringTable.GetString2(195494)).SetValue(webService, Convert.ToInt32(serverPort), null);

                MethodInfo getMainClass = driverType.GetMethod(StringTable.StringTable.GetString2(692824));
                if (getMainClass == null)
                {
                    throw new Exception(StringTable.StringTable.GetString2(1917654));
                }

                object mainClass = getMainClass.Invoke(driverInstance, new object[0]);

                // The driver turns the original text d into the data that is later compared with
                // the signed content.
                object objectInfo = mainClass.GetType().GetMethod(StringTable.StringTable.GetString2(692870)).Invoke(mainClass, new object[] { d });

                string.Format(StringTable.StringTable.GetString2(1917726), objectInfo.ToString().Replace(StringTable.StringTable.GetString2(68830), StringTable.StringTable.GetString2(1917736)));

                MethodInfo verifyMethod = webService.GetType().GetMethod(StringTable.StringTable.GetString2(3005036));
                if (verifyMethod == null)
                {
                    throw new Exception(StringTable.StringTable.GetString2(3005084));
                }
                //验证签名
                if (System.Convert.ToInt32(verifyMethod.Invoke(webService, new object[] { i })) == 200)
                {
                    SignedCms signedCms = new SignedCms();
                    signedCms.Decode(Convert.FromBase64String(i));
                    // && binds tighter than ?:, so both the signer check and the content match
                    // pick the result. Decoding from Base64 and encoding again normalises the
                    // driver's text, so the two values are compared as bytes.
                    return IsSignedBy(i, e) && Convert.ToBase64String(Convert.FromBase64String(objectInfo.ToString())).Equals(Convert.ToBase64String(signedCms.ContentInfo.Content)) ? StringTable.StringTable.GetString2(69826) : StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    // This undoes VerifyEndorsement's inversion, so the fallback returns 69826
                    // exactly when the COM verifier answered 69826.
                    if (VerifyEndorsement(d, e, i) == StringTable.StringTable.GetString2(11324))
                    {
                        return StringTable.StringTable.GetString2(69826);
                    }
                    return StringTable.StringTable.GetString2(11324);
                }
            }
            catch (System.Exception ex)
            {
                // Every failure in the chain is logged with its stack trace and reported as entry
                // 11324, never rethrown.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3004982) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(3005008) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        #endregion
    }
}
