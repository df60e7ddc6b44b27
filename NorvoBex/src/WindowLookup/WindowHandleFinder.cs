/*
 * Finds the main top-level window of the current process by enumerating top-level windows and
 * taking the first unparented one owned by this process id. The handle is cached per process id in
 * a static Hashtable and reused while IsWindow still accepts it; otherwise enumeration runs again
 * and refreshes the cache.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace WindowLookup
{
    internal class WindowHandleFinder
    {
        [DllImport("user32.dll", EntryPoint = "EnumWindows", SetLastError = true)]
        public static extern bool EnumWindows(WindowEnumProc p0, UInt32 p1);
        [DllImport("user32.dll", EntryPoint = "GetParent", SetLastError = true)]
        public static extern IntPtr GetParent(IntPtr p0);
        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId")]
        public static extern UInt32 GetWindowThreadProcessId(IntPtr p0, ref UInt32 p1);
        [DllImport("user32.dll", EntryPoint = "IsWindow")]
        public static extern bool IsWindow(IntPtr p0);
        [DllImport("Kernel32.dll", EntryPoint = "SetLastError")]
        public static extern void SetLastError(UInt32 p0);

        /// <summary>
        /// The second argument carries the process id to match.
        /// </summary>
        public delegate Boolean WindowEnumProc(IntPtr hwnd, UInt32 lParam);
        static Hashtable windowHandles;
        static WindowHandleFinder()
        {
            if (windowHandles == null)
            {
                windowHandles = new Hashtable();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public static IntPtr GetMainWindowHandle()
        {
            IntPtr d = IntPtr.Zero;
            UInt32 e = (UInt32)System.Diagnostics.Process.GetCurrentProcess().Id;
            // A cached handle that no longer names a window is dropped, so a fresh enumeration
            // replaces it.
            object i = windowHandles[e];
            if (i != null)
            {
                d = (IntPtr)i;
                if (d != IntPtr.Zero && IsWindow(d)) return d;
                d = IntPtr.Zero;
            }
            // EnumWindows returns false both when the callback stops it and when it fails. The
            // callback clears the last error before stopping, so false with error 0 means a match
            // was stored. A full pass with no match returns true and leaves the result
            // IntPtr.Zero.
            if (!EnumWindows(new WindowEnumProc(EnumWindowCallback), e) && Marshal.GetLastWin32Error() == 0)
            {
                i = windowHandles[e];
                if (i != null)
                {
                    d = (IntPtr)i;
                }
            }
            return d;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private static bool EnumWindowCallback(IntPtr d, UInt32 e)
        {
            UInt32 i = 0;
            // Windows with a parent are skipped; only parentless windows owned by the target
            // process qualify.
            if (GetParent(d) == IntPtr.Zero)
            {
                GetWindowThreadProcessId(d, ref i);
                if (i == e)
                {
                    windowHandles[i] = d;
                    SetLastError(0);
                    return false;
                }
            }
            return true;
        }
    }
}
