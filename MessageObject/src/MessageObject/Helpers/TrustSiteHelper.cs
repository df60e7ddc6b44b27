using System;
using Microsoft.Win32;

namespace MessageObject.Helpers
{
    /// <summary>
    /// Puts the bid platform's addresses into Internet Explorer's trusted-sites zone (zone 2)
    /// of the current user, takes them out and checks them. An address is a host name or an URL
    /// ("http://host:port/path"); the zone entry is made for its host, under the scheme it
    /// names (both http and https when it names none).
    /// </summary>
    public class TrustSiteHelper
    {
        private const string DomainsPath = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains";

        private const int TrustedZone = 2;

        public static void addTrustSite(string address)
        {
            string host;
            string[] schemes;
            Split(address, out host, out schemes);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(DomainsPath + @"\" + host))
            {
                foreach (string scheme in schemes)
                {
                    key.SetValue(scheme, TrustedZone, RegistryValueKind.DWord);
                }
            }
        }

        public static void deleteTrustSite(string address)
        {
            string host;
            string[] schemes;
            Split(address, out host, out schemes);
            using (RegistryKey domains = Registry.CurrentUser.OpenSubKey(DomainsPath, true))
            {
                if (domains != null)
                {
                    domains.DeleteSubKeyTree(host, false);
                }
            }
        }

        /// <summary>
        /// True when every scheme of the address is in the trusted zone for its host.
        /// </summary>
        public static bool CheckTrustSite(string address)
        {
            string host;
            string[] schemes;
            Split(address, out host, out schemes);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(DomainsPath + @"\" + host))
            {
                if (key == null)
                {
                    return false;
                }
                foreach (string scheme in schemes)
                {
                    object zone = key.GetValue(scheme);
                    if (zone == null || Convert.ToInt32(zone) != TrustedZone)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private static void Split(string address, out string host, out string[] schemes)
        {
            string url = address.Trim();
            int sep = url.IndexOf("://", StringComparison.Ordinal);
            if (sep > 0)
            {
                schemes = new string[] { url.Substring(0, sep).ToLower() };
                url = url.Substring(sep + 3);
            }
            else
            {
                schemes = new string[] { "http", "https" };
            }
            int end = url.IndexOfAny(new char[] { '/', ':', '?' });
            host = end >= 0 ? url.Substring(0, end) : url;
            if (host == "")
            {
                throw new ArgumentException("no host in address: " + address);
            }
        }
    }
}
