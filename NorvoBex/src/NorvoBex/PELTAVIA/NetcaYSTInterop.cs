/*
 * Wraps native cloud-key and certificate-selection exports in static methods that marshal strings
 * and buffers and turn failures into exceptions. MountAllYSTCerts builds a project string from two
 * GetString2 entries placed around the caller's code. It passes that string as UTF-8 bytes to the
 * native mount call. A result other than 1 makes GetLastErrorMessage copy the library's last error
 * text, free the native buffer and hand the text back to be thrown. Native memory is copied byte
 * by byte with Marshal.ReadByte and released with NetcaYSTCloudKeyFreeMemory.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Runtime.CompilerServices;

namespace NorvoBex.PELTAVIA
{
    public static class NetcaYSTInterop
    {
       
        /// <summary>
        /// Callers treat a return of 1 as success; the out pointer is native memory, the int is its
        /// length in bytes, and the buffer is released through NetcaYSTCloudKeyFreeMemory.
        /// </summary>
        [DllImport("NetcaYSTCloudKey.dll", CallingConvention = CallingConvention.StdCall)]
        internal extern static int NetcaYSTCloudKeyLastErrorMessage(out IntPtr p0, out int p1);
        [DllImport("NetcaYSTCloudKey.dll", CallingConvention = CallingConvention.StdCall)]
        internal extern static int NetcaYSTCloudKeyLastErrorCode();
        [DllImport("NetcaYSTCloudKey.dll", CallingConvention = CallingConvention.StdCall)]
        internal extern static int NetcaYSTCloudKeyFreeMemory(IntPtr p0);
        [DllImport("NetcaYSTCloudKey.dll", CallingConvention = CallingConvention.StdCall)]
        internal extern static int NetcaYSTMountAllCloudKeyWithNoLogin(byte[] p0, int p1, out IntPtr p2, out int p3);
        [DllImport("NetcaYSTCloudKey.dll", CallingConvention = CallingConvention.StdCall)]
        internal extern static int NetcaYSTUnMountCloudKey();

        //声明类：位于NETCA_CRYPTO.dll的一个非托管函数
        [DllImport("NETCA_CRYPTO.dll", CallingConvention = CallingConvention.StdCall)]
        internal extern static int NetcaPKISelectCert([MarshalAs(UnmanagedType.LPArray)] byte[] p0, [MarshalAs(UnmanagedType.LPArray)] byte[] p1, out IntPtr p2);
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetStringLength(IntPtr d)//本地函数
        {
            // Counts bytes up to the first zero byte with no upper bound, so d must point at a
            // zero-terminated buffer; for bytes 41 42 00 the result is 2.
            int r = 0;
            while (true)
            {
                if (System.Runtime.InteropServices.Marshal.ReadByte(d, r) == 0)
                {
                    break;
                }
                r++;
            }
            return r;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string PtrToUtf8String(IntPtr d)
        {
            int r;

            // The terminator is not included in the length, so ReadUtf8String never decodes the
            // zero byte.
            r = GetStringLength(d);

            return ReadUtf8String(d, r);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReadUtf8String(IntPtr d, int r)
        {
            // A zero length returns an empty string without touching d, so this path is taken even
            // when d is a null pointer.
            if (r == 0)
            {
                return "";
            }

            byte[] bytes = new byte[r];
            for (int i = 0; i < r; i++)
            {
                bytes[i] = System.Runtime.InteropServices.Marshal.ReadByte(d, i);
            }

            // A default UTF8Encoding does not throw on malformed input; it substitutes replacement
            // characters instead.
            return (new UTF8Encoding()).GetString(bytes);

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] ReadBytes(IntPtr d, int r)
        {

            // r must be non-negative, since allocating an array with a negative size throws.
            byte[] bytes = new byte[r];
            for (int i = 0; i < r; i++)
            {
                bytes[i] = System.Runtime.InteropServices.Marshal.ReadByte(d, i);
            }

            return bytes;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnMountCloudKey()
        {
            NetcaYSTUnMountCloudKey();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MountAllYSTCerts(string PrjCode)
        {
            // The caller's code sits between two string-table entries, and the joined string is
            // what reaches the native mount call.
            string prefix = global::StringTable.StringTable.GetString2(1397486);
            MountAllCloudKeys(prefix + PrjCode + global::StringTable.StringTable.GetString2(1272004));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetLastErrorMessage()
        {
            // This default text is returned whenever the native call does not return 1 or yields a
            // null pointer.
            string message = global::StringTable.StringTable.GetString2(1397578);
            IntPtr Value = IntPtr.Zero;
            int messageLength = 0;
            if (NetcaYSTCloudKeyLastErrorMessage(out Value, out messageLength) == 1 &&
                IntPtr.Zero != Value)
            {
                // Any exception while reading is swallowed, so the message keeps its default and
                // the buffer is still freed below.
                try
                {
                    // Reads exactly messageLength bytes rather than scanning for a terminator, so the
                    // message need not end in a zero byte.
                    message = ReadUtf8String(Value, messageLength);
                }
                catch
                {

                }
                // The buffer is released only on the path where the native call succeeded and
                // returned a non-null pointer.
                NetcaYSTCloudKeyFreeMemory(Value);
            }
            return message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetCloudKeyLastErrorCode()
        {
            return NetcaYSTCloudKeyLastErrorCode();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void MountAllCloudKeys(string PrjCode)
        {
            // The bytes are passed with an explicit length, so no terminating zero byte is
            // appended.
            byte[] bytes = Encoding.UTF8.GetBytes(PrjCode);
            if (null == bytes)
            {
                throw new Exception(global::StringTable.StringTable.GetString2(1397596));
            }

            int mountResult;
            IntPtr pwzErrInfo;
            int errInfoLength;
            mountResult = NetcaYSTInterop.NetcaYSTMountAllCloudKeyWithNoLogin(bytes, bytes.Length, out pwzErrInfo, out errInfoLength);
            if (1 != mountResult)
            {
                // The exception text comes from the library's last-error export, not from
                // pwzErrInfo.
                throw new Exception(GetLastErrorMessage());
            }
            // pwzErrInfo is never read here; on success it is only released when non-null.
            if (pwzErrInfo != IntPtr.Zero)
            {
                NetcaYSTInterop.NetcaYSTCloudKeyFreeMemory(pwzErrInfo);
            }

           
        }

    }
}
