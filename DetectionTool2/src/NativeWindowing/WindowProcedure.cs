/*
 * Delegate shape for a native window procedure receiving a handle, a message and its parameters.
 */
using System;

namespace NativeWindowing
{
    internal delegate IntPtr WindowProcedure(IntPtr hWnd, uint msg,
        IntPtr wParam, IntPtr lParam);
}
