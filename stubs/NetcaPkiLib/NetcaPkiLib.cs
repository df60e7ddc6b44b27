// Stands in for the interop assembly "NetcaPkiLib" of the NETCA PKI COM control, which the drivers
// use to find the plugged USB keys (Utilities.CreateDeviceSetObject, DeviceSet.GetAllDevice), check a
// key's password and read certificates. This machine has no key plugged in: every device set is
// empty. A certificate read from its encoding (NETCA.NetcaPKI.getX509Certificate) is real: its
// digest, RSA signature checks and chain building (CertPath.Build) are done for real; OCSP and CRL
// status queries say they are not available. Only the members the drivers call.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NetcaPkiLib
{
    /// <summary>The encodings of ICertificate.Encode.</summary>
    public static class X509Encoding
    {
        public const int DER = 1;
    }

    public interface ICertificate
    {
        /// <summary>1: the DER bytes; any other type: the Base64 text.</summary>
        object Encode(int type);
    }

    [ComImport]
    [Guid("6F2A1C3E-8D4B-4E7A-9C15-2B3D4E5F6A71")]
    [CoClass(typeof(CertificateClass))]
    public interface Certificate : ICertificate
    {
        DateTime ValidToDate { get; }
        /// <summary>The digest of the certificate's DER encoding; algorithm 0x2000 is SHA-1.</summary>
        byte[] get_ThumbPrint(int algorithm);
        /// <summary>
        /// Checks signature over data with the certificate's public key: algorithm 2 is SHA-1 with RSA
        /// (PKCS#1); 25, SM3 with SM2, is not on this machine.
        /// </summary>
        bool VerifyEx(int algorithm, byte[] data, byte[] signature, bool hashed);
    }

    public class CertificateClass : Certificate
    {
        internal X509Certificate2 Cert;

        internal X509Certificate2 Required
        {
            get
            {
                if (Cert == null)
                    throw new COMException("NETCA: no certificate", unchecked((int)0x80004005));
                return Cert;
            }
        }

        public DateTime ValidToDate { get { return Required.NotAfter; } }

        public object Encode(int type)
        {
            if (type == 1)
                return Required.RawData;
            return Convert.ToBase64String(Required.RawData);
        }

        public byte[] get_ThumbPrint(int algorithm)
        {
            if (algorithm != 0x2000)
                throw new COMException("NETCA: unknown digest algorithm " + algorithm, unchecked((int)0x80070057));
            using (SHA1 sha1 = SHA1.Create())
                return sha1.ComputeHash(Required.RawData);
        }

        public bool VerifyEx(int algorithm, byte[] data, byte[] signature, bool hashed)
        {
            if (algorithm != 2)
                throw new COMException("NETCA: signature algorithm " + algorithm + " is not available", unchecked((int)0x80090008));
            using (RSA rsa = Required.GetRSAPublicKey())
            {
                if (rsa == null)
                    return false;
                return hashed
                    ? rsa.VerifyHash(data, signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1)
                    : rsa.VerifyData(data, signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            }
        }
    }

    /// <summary>The certificate chain of a certificate, built from the machine's certificate stores.</summary>
    public interface CertPath
    {
        bool Build(Certificate cert);
        int VerifyWithOCSP(Certificate cert, string ocspUrl, Certificate ocspCert);
        int VerifyWithCRL(Certificate cert, object crl);
    }

    public class CertPathClass : CertPath
    {
        private X509Chain chain;

        /// <summary>Builds cert's chain up to a root; false when no chain can be built.</summary>
        public bool Build(Certificate cert)
        {
            CertificateClass c = cert as CertificateClass;
            if (c == null)
                throw new COMException("NETCA: no certificate", unchecked((int)0x80004005));
            chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            return chain.Build(c.Required) && chain.ChainElements.Count > 0;
        }

        /// <summary>Status queries to an OCSP responder are not made by this stand-in: it says so.</summary>
        public int VerifyWithOCSP(Certificate cert, string ocspUrl, Certificate ocspCert)
        {
            throw new COMException("NETCA: OCSP status queries are not available here", unchecked((int)0x80004001));
        }

        /// <summary>The CRL object (CRLCOM.CRL) of the NETCA control is not here: it says so.</summary>
        public int VerifyWithCRL(Certificate cert, object crl)
        {
            throw new COMException("NETCA: CRL checks are not available here", unchecked((int)0x80004001));
        }
    }

    /// <summary>A USB key found by GetAllDevice.</summary>
    public interface Device
    {
        string SerialNumber { get; }
        int Type { get; }
        bool VerifyPwd(string password, int type);
    }

    public interface IDeviceSet
    {
        int Count { get; }
        /// <summary>1-based.</summary>
        Device this[int index] { get; }
        void GetAllDevice(int type, int flag);
    }

    [ComImport]
    [Guid("6F2A1C3E-8D4B-4E7A-9C15-2B3D4E5F6A72")]
    [CoClass(typeof(DeviceSetClass))]
    public interface DeviceSet : IDeviceSet
    {
    }

    public class DeviceSetClass : DeviceSet
    {
        private readonly List<Device> devices = new List<Device>();

        public int Count { get { return devices.Count; } }

        public Device this[int index]
        {
            get
            {
                if (index < 1 || index > devices.Count)
                    throw new COMException("NETCA: no device at " + index, unchecked((int)0x80070057));
                return devices[index - 1];
            }
        }

        /// <summary>Finds the plugged keys: none, no key is plugged in.</summary>
        public void GetAllDevice(int type, int flag)
        {
            devices.Clear();
        }
    }

    public interface IUtilities
    {
        DeviceSet CreateDeviceSetObject();
        void MonitorDevice(int type);
    }

    [ComImport]
    [Guid("6F2A1C3E-8D4B-4E7A-9C15-2B3D4E5F6A73")]
    [CoClass(typeof(UtilitiesClass))]
    public interface Utilities : IUtilities
    {
    }

    public class UtilitiesClass : Utilities
    {
        /// <summary>The text in code page codePage (65001: UTF-8).</summary>
        public object Encode(string text, int codePage)
        {
            return System.Text.Encoding.GetEncoding(codePage).GetBytes(text);
        }

        /// <summary>The bytes that hexadecimal text stands for.</summary>
        public byte[] HexToBinary(string hex)
        {
            if (hex == null || hex.Length % 2 != 0)
                throw new COMException("NETCA: not hexadecimal text", unchecked((int)0x80070057));
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return bytes;
        }

        public DeviceSet CreateDeviceSetObject()
        {
            return new DeviceSetClass();
        }

        /// <summary>Starts watching for keys being plugged in or pulled out: nothing to watch here.</summary>
        public void MonitorDevice(int type)
        {
        }
    }
}
