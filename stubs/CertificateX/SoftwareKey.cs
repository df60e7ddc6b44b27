// The USB port of the certificate-SDK stand-ins in this folder (CertificateLib, EpCertToolLib,
// HSICCERTXLib, NetONEX, UCAPICOMLib: interop names of the vendors' "CertificateX" key SDK). By default no key is
// plugged in, as on a machine without one. A test's own call (SoftwareKey.PlugIn) or the appSettings
// key "SoftwareUsbKey.Pfx" (a PFX file, its password after "##") plugs in a software key: a
// certificate with its private key, made at run time or read from the file.
using System;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;

namespace SoftwareUsbKey
{
    public static class SoftwareKey
    {
        private static X509Certificate2 plugged;
        private static string pluggedPin;

        /// <summary>Plugs in a key holding cert (with its private key), protected by pin.</summary>
        public static void PlugIn(X509Certificate2 cert, string pin)
        {
            plugged = cert;
            pluggedPin = pin ?? "";
        }

        public static void Unplug()
        {
            plugged = null;
            pluggedPin = null;
        }

        /// <summary>The certificate on the plugged key, or null.</summary>
        public static X509Certificate2 Current
        {
            get
            {
                if (plugged == null)
                {
                    string setting = ConfigurationManager.AppSettings["SoftwareUsbKey.Pfx"];
                    if (!string.IsNullOrEmpty(setting))
                    {
                        string[] parts = setting.Split(new[] { "##" }, StringSplitOptions.None);
                        string pin = parts.Length > 1 ? parts[1] : "";
                        PlugIn(new X509Certificate2(parts[0], pin, X509KeyStorageFlags.Exportable), pin);
                    }
                }
                return plugged;
            }
        }

        /// <summary>The PIN of the plugged key, or null without a key.</summary>
        public static string Pin
        {
            get { return Current == null ? null : pluggedPin; }
        }
    }
}
