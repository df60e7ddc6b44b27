/*
 * Finds a top-level window that belongs to the current process; CryptoAgentCertProvider passes it
 * to the agent's certificate selection calls. FindProcessWindow first tries a handle cached per
 * process id and checks that it still exists. Otherwise it walks the top-level windows with
 * EnumWindows, and the callback caches the first parentless window of the process and stops the
 * walk. A zero handle means none was found.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace NativeWindowInterop
{
    class NativeWindowFinder
    {
        public delegate bool EnumWindowCallback(IntPtr hwnd, uint lParam);

        /// <summary>
        /// Keys are boxed uint process ids, so lookups must also use uint; an int key of the same
        /// value would not match.
        /// </summary>
        private static Hashtable windowHandles;

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool EnumWindows(EnumWindowCallback p0, uint p1);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetParent(IntPtr p0);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr p0, ref uint p1);

        [DllImport("user32.dll")]
        public static extern bool IsWindow(IntPtr p0);

        [DllImport("Kernel32.dll")]
        public static extern void SetLastError(uint p0);

        static NativeWindowFinder()
        {
            if (windowHandles == null)
            {
                windowHandles = new Hashtable();
            }
        }

        public static IntPtr FindProcessWindow()
        {
            IntPtr windowHandle = IntPtr.Zero;
            uint uCurProcessID = (uint) Process.GetCurrentProcess().Id;
            object cachedHandle = windowHandles[uCurProcessID];
            if (cachedHandle != null)
            {
                windowHandle = (IntPtr) cachedHandle;
                // A cached handle is reused only while IsWindow confirms it still exists; a closed
                // window falls through to a new enumeration.
                if (windowHandle != IntPtr.Zero && IsWindow(windowHandle))
                {
                    return windowHandle;
                }
                windowHandle = IntPtr.Zero;
            }
            // When the callback finds a match it returns false and sets the last error to 0. So
            // false from EnumWindows together with error 0 means a window was found and cached; a
            // full walk returns true and leaves the zero handle.
            if (!EnumWindows(EnumWindowProc, uCurProcessID) &&
                Marshal.GetLastWin32Error() == 0)
            {
                cachedHandle = windowHandles[uCurProcessID];
                if (cachedHandle != null)
                {
                    windowHandle = (IntPtr) cachedHandle;
                }
            }
            return windowHandle;
        }

        private static bool EnumWindowProc(IntPtr hwnd, uint lParam)
        {
            uint processId = 0u;
            // Only windows with no parent count, so child windows of the process are skipped.
            if (GetParent(hwnd) == IntPtr.Zero)
            {
                GetWindowThreadProcessId(hwnd, ref processId);
                if (processId == lParam)
                {
                    windowHandles[processId] = hwnd;
                    // Clearing the error lets FindProcessWindow tell this deliberate stop apart
                    // from a failure of EnumWindows.
                    SetLastError(0u);
                    return false;
                }
            }
            return true;
        }
    }
}
