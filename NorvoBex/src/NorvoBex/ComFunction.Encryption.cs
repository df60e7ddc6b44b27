using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NorvoBex.TBFile;

namespace NorvoBex
{
    /// <summary>
    /// ComFunction, continued: symmetric helpers for session keys, certificate helpers and machine
    /// details (see ComFunction.cs).
    /// </summary>
    public static partial class ComFunction
    {
        /// <summary>Logs every parameter of a bid-file request through the driver's log.</summary>
        public static void LogParam(CABase ca, Dictionary<string, string> dicParam)
        {
            if (dicParam == null)
            {
                return;
            }
            foreach (KeyValuePair<string, string> item in dicParam)
            {
                ca.ShowLog(item.Key + "=" + item.Value);
            }
        }

        /// <summary>
        /// Base64 of the first length bytes of source, written as ASCII into target; returns the
        /// number of bytes written. Callers read 768 bytes at a time so that no padding falls
        /// inside the stream.
        /// </summary>
        public static int Base64Enc(byte[] source, byte[] target, int length)
        {
            byte[] encoded = Encoding.ASCII.GetBytes(Convert.ToBase64String(source, 0, length));
            Array.Copy(encoded, target, encoded.Length);
            return encoded.Length;
        }

        /// <summary>3DES (ECB, key = MD5 of the UTF-8 key text) of the text, in Base64.</summary>
        public static string Encrypt3DES(string sourceData, string strKey)
        {
            using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
            using (MD5 md5 = MD5.Create())
            {
                des.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(strKey));
                des.Mode = CipherMode.ECB;
                byte[] bytes = Encoding.UTF8.GetBytes(sourceData);
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>Reverse of Encrypt3DES.</summary>
        public static string Decrypt3DES(string sourceData, string strKey)
        {
            using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
            using (MD5 md5 = MD5.Create())
            {
                des.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(strKey));
                des.Mode = CipherMode.ECB;
                byte[] bytes = Convert.FromBase64String(sourceData);
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>A new session key: 32 hex digits, 16 bytes.</summary>
        public static string GetSK()
        {
            return Guid.NewGuid().ToString("N").ToUpper();
        }

        /// <summary>Encrypts a session key (or any text) under a PIN; DecSkByPin gives it back.</summary>
        public static string EncrySkByPin(string sk, string pin)
        {
            return Encrypt3DES(sk, pin);
        }

        public static string DecSkByPin(string encryptedSk, string pin)
        {
            return Decrypt3DES(encryptedSk, pin);
        }

        /// <summary>Removes the characters that XML 1.0 does not allow in text.</summary>
        public static string ReplaceXmlSpc(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == 0x9 || c == 0xA || c == 0xD || (c >= 0x20 && c <= 0xD7FF) || (c >= 0xE000 && c <= 0xFFFD) || char.IsSurrogate(c))
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// The certificate in a file as one line of Base64, whether the file holds DER or PEM/Base64
        /// text; "" when the file is not there.
        /// </summary>
        public static string GetCertContent(string strCertPath)
        {
            if (!File.Exists(strCertPath))
            {
                return "";
            }
            byte[] raw = File.ReadAllBytes(strCertPath);
            if (raw.Length > 0 && raw[0] == 0x30)
            {
                return Convert.ToBase64String(raw);
            }
            return FormatCertText(Encoding.ASCII.GetString(raw));
        }

        /// <summary>Base64 certificate text without PEM lines and line breaks.</summary>
        public static string FormatCertText(string cert)
        {
            return cert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")
                .Replace("\r", "").Replace("\n", "").Trim();
        }

        /// <summary>The key usages a certificate declares, as their names ("" when none).</summary>
        public static string GetCertUsageType(byte[] bysCert)
        {
            X509Certificate2 cert = new X509Certificate2(bysCert);
            foreach (X509Extension extension in cert.Extensions)
            {
                X509KeyUsageExtension usage = extension as X509KeyUsageExtension;
                if (usage != null)
                {
                    return usage.KeyUsages.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Checks that the tenderee's signing and encryption certificates (Base64) belong
        /// together: both readable, with the same subject and issuer. The driver logs the reason
        /// when they do not.
        /// </summary>
        public static RtnMsg CheckCertIsSymmetric(CABase ca, string signCert, string encryptCert, string userIdentifier)
        {
            try
            {
                X509Certificate2 sign = new X509Certificate2(Convert.FromBase64String(FormatCertText(signCert)));
                X509Certificate2 encrypt = new X509Certificate2(Convert.FromBase64String(FormatCertText(encryptCert)));
                if (sign.Subject != encrypt.Subject || sign.Issuer != encrypt.Issuer)
                {
                    ca.ShowLog("signing and encryption certificates differ: " + sign.Subject + " / " + encrypt.Subject + " (" + userIdentifier + ")");
                    return RtnMsg.Error("1", "签名证书与加密证书不匹配");
                }
                return RtnMsg.Good;
            }
            catch (Exception ex)
            {
                ca.ShowLog("certificate check failed: " + ex.Message);
                return RtnMsg.Error("1", ex.Message);
            }
        }

        /// <summary>
        /// The MAC addresses of the machine's adapters that are up, joined by ","; mode "1" takes
        /// every such adapter, any other mode the first one.
        /// </summary>
        public static string GetMac(string mode)
        {
            List<string> macs = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(m => m.Length > 0)
                .ToList();
            if (macs.Count == 0)
            {
                return "";
            }
            return mode == "1" ? string.Join(",", macs) : macs[0];
        }

        /// <summary>The IPv4 address of the first adapter that is up and has a gateway; "" when none.</summary>
        public static string GetActiveIp()
        {
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                IPInterfaceProperties properties = adapter.GetIPProperties();
                if (adapter.OperationalStatus != OperationalStatus.Up || properties.GatewayAddresses.Count == 0)
                {
                    continue;
                }
                foreach (UnicastIPAddressInformation address in properties.UnicastAddresses)
                {
                    if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        return address.Address.ToString();
                    }
                }
            }
            return "";
        }

        /// <summary>The IPv4 addresses of every adapter that is up (not loopback), joined by ",".</summary>
        public static string GetiWebOAIp()
        {
            return string.Join(",", NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                .Select(a => a.Address.ToString()));
        }

        /// <summary>The MAC addresses as GetMac gives them, for the iWebOA pages.</summary>
        public static string GetiWebOAMac(string mode)
        {
            return GetMac(mode);
        }

        /// <summary>Serial numbers of every disk (WMI), joined by ","; "" where WMI is not there.</summary>
        public static string GetiWeboaHDAll()
        {
            return ReadWmi("Win32_DiskDrive", "SerialNumber");
        }

        /// <summary>Processor ids (WMI), joined by ","; "" where WMI is not there.</summary>
        public static string GetiWeboaCPUIDAll()
        {
            return ReadWmi("Win32_Processor", "ProcessorId");
        }

        /// <summary>The main board's serial number (WMI); "" where WMI is not there.</summary>
        public static string GetiWeboaMotherBoardSerialNumber()
        {
            return ReadWmi("Win32_BaseBoard", "SerialNumber");
        }

        /// <summary>The first disk's serial number (WMI); "" where WMI is not there.</summary>
        public static string GetHardDiskID()
        {
            return ReadWmi("Win32_DiskDrive", "SerialNumber").Split(',')[0];
        }

        private static string ReadWmi(string wmiClass, string property)
        {
            try
            {
                List<string> values = new List<string>();
                using (ManagementClass management = new ManagementClass(wmiClass))
                {
                    foreach (ManagementObject item in management.GetInstances())
                    {
                        object value = item[property];
                        if (value != null && value.ToString().Trim().Length > 0)
                        {
                            values.Add(value.ToString().Trim());
                        }
                    }
                }
                return string.Join(",", values);
            }
            catch (Exception ex)
            {
                ShowLog(CABase.LogLevel.Warn, wmiClass + "." + property + ": " + ex.Message);
                return "";
            }
        }
    }
}
