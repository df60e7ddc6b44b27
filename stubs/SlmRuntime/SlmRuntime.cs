// Stands in for the licence runtime (SlmRuntime: the dongle's licence service API with its init, login
// and user-data structures) that 007's Sense5 calls. The vendor's runtime and its native library are not
// here. As on a machine with no dongle plugged in, the runtime starts but lists no device; there is no key
// to log in to, so every login, licence and data call fails with NoDevice. It never grants a licence.
using System;
using System.Runtime.InteropServices;

namespace Alvorio.QB.ZLGLSenDog5
{
    /// <summary>The runtime's message callback (device plugged in or out).</summary>
    public delegate uint callback(uint message, UIntPtr wparam, UIntPtr lparam);

    public struct ST_INIT_PARAM
    {
        public uint version;
        public uint flag;
        public callback pfn;
        public byte[] password;
    }

    public struct ST_LOGIN_PARAM
    {
        public uint size;
        public uint license_id;
        public uint login_mode;
        public uint login_flag;
        public byte[] sn;
    }

    public enum INFO_FORMAT_TYPE
    {
        JSON = 2,
        STRUCT = 3
    }

    public enum INFO_TYPE
    {
        LICENSE_INFO = 3
    }

    public enum LIC_USER_DATA_TYPE
    {
        ROM = 0,
        RAW = 1,
        PUB = 2
    }

    public static class SlmRuntime
    {
        /// <summary>Result of every call that needs a key: no device is plugged in.</summary>
        public const uint NoDevice = 0x13000003;

        private static bool initialised;

        public static uint EPslm_init(ref ST_INIT_PARAM initParam)
        {
            initialised = true;
            return 0;
        }

        /// <summary>Lists the plugged-in devices as a JSON array: none.</summary>
        public static uint EPslm_enum_device(ref IntPtr deviceInfo)
        {
            if (!initialised)
            {
                return NoDevice;
            }
            deviceInfo = Marshal.StringToHGlobalAnsi("[]");
            return 0;
        }

        public static uint EPslm_enum_license_id(string deviceInfo, ref IntPtr licenseIds)
        {
            return NoDevice;
        }

        public static uint EPslm_login(ref ST_LOGIN_PARAM loginParam, INFO_FORMAT_TYPE format, ref uint handle, IntPtr auxData)
        {
            handle = 0;
            return NoDevice;
        }

        public static uint EPslm_logout(uint handle)
        {
            return NoDevice;
        }

        public static uint EPslm_get_info(uint handle, INFO_TYPE type, INFO_FORMAT_TYPE format, ref IntPtr result)
        {
            return NoDevice;
        }

        public static uint EPslm_user_data_getsize(uint handle, LIC_USER_DATA_TYPE type, ref uint size)
        {
            size = 0;
            return NoDevice;
        }

        public static uint EPslm_user_data_read(uint handle, LIC_USER_DATA_TYPE type, byte[] buffer, uint offset, uint length)
        {
            return NoDevice;
        }

        /// <summary>Writes an upgrade (d2c) file to the key with this serial: no key, so one error entry.</summary>
        public static uint EPslm_update_ex(byte[] sn, string d2cFile, ref IntPtr result)
        {
            result = Marshal.StringToHGlobalAnsi("[{\"ERROR\":\"" + NoDevice + "\"}]");
            return NoDevice;
        }

        public static uint EPslm_free(IntPtr buffer)
        {
            if (buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(buffer);
            }
            return 0;
        }
    }
}
