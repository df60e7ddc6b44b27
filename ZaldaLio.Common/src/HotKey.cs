/*
 * Exposes the Win32 global hotkey calls: a modifier flag set and two user32 imports that register
 * and release a hotkey tied to a window handle and an id.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ZaldaLio.Common;

namespace ZaldaLio.Common
{
    /// <summary>
    /// Класс для регистрации горячих клавиши. 
    /// </summary>
    public class HotKey
    {
        /// <summary>
        /// Values combine by bitwise OR, so Ctrl with Shift gives 0x0006.
        /// </summary>
        [Flags]
        public enum KeyModifiers
        {
            None = 0,
            Alt = 0x0001,
            Ctrl = 0x0002,
            Shift = 0x0004,
            WindowsKey = 0x0008
        }


        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, Keys vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
