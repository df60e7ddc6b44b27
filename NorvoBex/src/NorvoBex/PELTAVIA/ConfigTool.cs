using System;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace NorvoBex.PELTAVIA
{
    public class ConfigTool
    {
        /// <summary>
        /// Returns null for a missing key; callers such as verifyCert then see an empty server
        /// certificate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getAppSettings(string skey)
        {
            try
            {
                return ConfigurationManager.AppSettings[skey];
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getDefaultServerCert()
        {
            // Used when a caller passes no server certificate; verifies the validation server's
            // signed replies.
            return getAppSettings("DEFAULT_SERVERCERT");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getOCSPUrl()
        {
            return getAppSettings("OCSPURL");
        }
    }
}
