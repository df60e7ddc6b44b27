using System.Runtime.InteropServices;

namespace NorvoBex
{
    /// <summary>
    /// The 512-byte sector a drive answers to the IDENTIFY command, the data part of
    /// SendCmdOutParams (DataTypes.cs). Nothing reads single fields of it, so it is kept whole.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct IdSector
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public byte[] Data;
    }
}
