/*
 * Drives the device library by reflection. CAInit loads the SXHTCA assembly, creates an SXHT
 * instance and calls initCA, and every other method then looks up one of that type's methods by
 * name and invokes it on the same instance. deviceType and instance are set only by CAInit, so
 * calling anything else first throws. The method field is overwritten by each call and carries
 * nothing between calls. DN-based values are cut out of tagged text by ExtractTagValue.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Reflection;

namespace NorvoBex.CertDevice
{
    /// <summary>
    /// 类名：CA介质对象操作类
    /// 功能：主要是提供CA介质的操作函数
    /// </summary>
    public class CertDeviceClient2
    {
        private Type deviceType;
        private MethodInfo method;
        private object instance;
        /// <summary>
        /// Returns 1 only when initCA's return value converts to true. Load, lookup or invocation
        /// errors give 0, though deviceType and instance may already be set if the failure comes
        /// after them.
        /// </summary>
        public int CAInit()
        {
            try
            {
                Assembly assembly = Assembly.Load("SXHTCA");
                deviceType = assembly.GetType("SXHTCA.SXHT");
                method = deviceType.GetMethod("initCA");
                instance = Activator.CreateInstance(deviceType);
                if (Convert.ToBoolean(method.Invoke(instance, new Object[] { "CaServerAddress=http://ca-server.example:8080/ekey/services/service" })))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        public int CertInit()
        {
            return 1;
        }
        public string GetCertSN()
        {
            method = deviceType.GetMethod("getCertSN");
            return method.Invoke(instance, new Object[] { "" }).ToString();
        }
        /// <summary>
        /// Fetches the full DN text and returns the contents of its first OU element.
        /// GetCertValidDate and GetCertDN do the same with the validDate and CN elements.
        /// </summary>
        public string GetCertUnitName()
        {
            method = deviceType.GetMethod("getCertDN");
            string dnStr = method.Invoke(instance, null).ToString();
            return ExtractTagValue(dnStr, "OU");
        }
        public string GetCertValidDate()
        {
            method = deviceType.GetMethod("getCertDN");
            string dnStr = method.Invoke(instance, null).ToString();

            return ExtractTagValue(dnStr, "validDate");

        }
        public string GetCertDN()
        {
            method = deviceType.GetMethod("getCertDN");
            string dnStr = method.Invoke(instance, null).ToString();

            return ExtractTagValue(dnStr, "CN");
        }
        /// <summary>
        /// Differs from GetCertEncrypt only in passing true instead of false as the first argument.
        /// </summary>
        public string GetCertConext()
        {
            method = deviceType.GetMethod("getCertContext");
            return method.Invoke(instance, new Object[] { true, "" }).ToString();
        }
        public string SignData(string strData)
        {
            method = deviceType.GetMethod("signData");
            return method.Invoke(instance, new Object[] { strData, "", "" }).ToString();
        }
        public string DataVerify(string strOrgData, string StrDs)
        {
            method = deviceType.GetMethod("verifyData");
            if (Convert.ToBoolean(method.Invoke(instance, new Object[] { strOrgData, StrDs, "" })))
            {
                return "VerifySuccess";
            }
            else
            {
                return "VerifyFailed";
            }
        }
        public string GetCertEncrypt()
        {
            method = deviceType.GetMethod("getCertContext");
            return method.Invoke(instance, new Object[] { false, "" }).ToString();
        }
        /// <summary>
        /// After the call, slots 2 and 1 are read back, and they hold new values only if
        /// encryptData takes them by reference. The result is slot 2 + "sign" + slot 1, so "AB" and
        /// "CD" give "ABsignCD".
        /// </summary>
        public string GetEncryptSK(string strData)
        {
            string outp = string.Empty;
            string inP = string.Empty;
            object[] ParamValues = new object[] { strData, inP, outp, "", "" };

            method = deviceType.GetMethod("encryptData");
            method.Invoke(instance, ParamValues);
            return ParamValues[2]?.ToString() + "sign" + ParamValues[1]?.ToString();
        }
        public string GetDecryptSK(string strData)
        {
            string outp = string.Empty;
            // Only the first two pieces are used. The part after the first "sign" goes second and
            // the part before it goes third, so "ABsignCD" passes "CD" then "AB". Input without
            // "sign" throws on inP[1].
            string[] inP = strData.Split(new string[] { "sign" }, StringSplitOptions.None);
            object[] ParamValues = new object[] { outp, inP[1], inP[0], "", "" };
            method = deviceType.GetMethod("decryptData");
            method.Invoke(instance, ParamValues);
            return Convert.ToString(ParamValues[0]);
        }
        /// <summary>
        /// Returns 1 when verifyCertPassword's return value converts to true, otherwise 0.
        /// </summary>
        public int CheckUserPin(string pwd)
        {
            int result = 0;
            object[] ParamValues = new object[] { pwd, result, "" };

            method = deviceType.GetMethod("verifyCertPassword");
            if (Convert.ToBoolean(method.Invoke(instance, ParamValues)))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Reruns CAInit every time, which recreates the reflected instance. If that initialisation
        /// fails before deviceType is set, the lookup below throws.
        /// </summary>
        public string GetDeviceNum()
        {
            CAInit();
            method = deviceType.GetMethod("getCertSN");
            return method.Invoke(instance, new Object[] { "" }).ToString();
        }
        #region 辅助方法

        /// <summary>
        /// First finds the initial &lt;tag&gt;…&lt;/tag&gt; with a lazy, case-insensitive match. It
        /// then takes the first run from '&gt;' to '&lt;' inside it and strips the brackets, so
        /// "&lt;OU&gt;Unit A&lt;/OU&gt;" with tag "OU" gives "Unit A". No match yields an empty
        /// string.
        /// </summary>
        private string ExtractTagValue(string source, string tagName)
        {
            MatchCollection matches = new Regex(@"<" + tagName + ">[\\d\\D]*?</" + tagName + ">", RegexOptions.Compiled | RegexOptions.IgnoreCase).Matches(source);
            string result = "";
            if (matches.Count > 0)
            {
                MatchCollection ms = new Regex(">[\\d\\D]*?<", RegexOptions.Compiled | RegexOptions.IgnoreCase).Matches(matches[0].Value);
                result = ms[0].Value.Substring(1, ms[0].Value.IndexOf('<') - 1);
            }
            return result;
        }
        #endregion
    }
}
