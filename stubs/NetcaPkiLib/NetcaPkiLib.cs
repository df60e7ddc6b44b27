// Stands in for the interop assembly "NetcaPkiLib" of the NETCA PKI COM control, which the drivers
// use to find the plugged USB keys (Utilities.CreateDeviceSetObject, DeviceSet.GetAllDevice), check a
// key's password and read certificates. This machine has no key plugged in: every device set is
// empty. A certificate read from its encoding (NETCA.NetcaPKI.getX509Certificate) is real.
// Only the members the drivers call.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace NetcaPkiLib
{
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
