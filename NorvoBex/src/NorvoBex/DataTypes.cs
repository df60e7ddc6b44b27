using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace NorvoBex
{
    /// <summary>
    /// Pack = 1 keeps every field at its declared byte offset with no padding. The unmanaged size
    /// is 1 + 1 + 2 + 2×4 = 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DriverStatus
    {
        public byte bDriverError;
        public byte bIDEStatus;       //IDE状态寄存器值
        /// <summary>
        /// ByValArray fields are marshalled inline as exactly SizeConst elements. These counts, not
        /// the arrays assigned at runtime, set the struct's unmanaged size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] bReserved;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] dwReserved;
    };

    /// <summary>
    /// Four single bytes, one uint and 4×4 reserved bytes give 24 bytes with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct GetVersionOutParams
    {
        public byte bVersion;  // Binary driver version.
        public byte bRevision;   // Binary driver revision.
        public byte bReserved;   // Not used.
        public byte bIDEDeviceMap;  // Bit map of IDE devices
        public uint fCapabilities;  // Bit mask of driver capabilities.
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] dwReserved;// For future use.
    }
    [Serializable]
    public struct HardDiskInfo
    {
        public string ModuleNumber;//型号
        public string Firmware;//版本
        public string SerialNumber;//序列号
        public uint Capacity;//容量
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct IdeRegs
    {
        public byte bFeaturesReg;     // Used for specifying SMART "commands".
        public byte bSectorCountReg;  // IDE sector count register
        public byte bSectorNumberReg; // IDE sector number register
        public byte bCylLowReg;       // IDE low order cylinder value
        public byte bCylHighReg;      // IDE high order cylinder value
        public byte bDriveHeadReg;    // IDE drive/head register
        public byte bCommandReg;      // Actual IDE command.
        public byte bReserved;      // reserved for future use.  Must be zero.
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct SendCmdInParams
    {
        public uint cBufferSize;         // Buffer size in bytes
        public IdeRegs irDriveRegs;     // Structure with drive register values.
        public byte bDriveNumber;        // Physical drive number to send
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public
        byte[] bReserved;
        // Reserved for future expansion.
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] dwReserved; // For future use.
        /// <summary>
        /// A single byte marks where the variable-length data buffer starts. With Pack = 1 the
        /// struct is 4 + 8 + 1 + 3 + 16 + 1 = 33 bytes.
        /// </summary>
        public byte bBuffer;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct SendCmdOutParams
    {
        public uint cBufferSize;              // Size of bBuffer in bytes
        public DriverStatus DriverStatus;     // Driver status structure.
        public IdSector bBuffer;               // Buffer of arbitrary length in which to store the data read from the                                                       // drive.
    }
}
