using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace NorvoBex.QUANORA
{
    /// <summary>
    /// Window helper QUANORAImp calls (missing from the part): gives the handle of the program's
    /// current window, which the CFCA agent takes as the owner of its certificate-selection dialog.
    /// </summary>
    static class User32API
    {
        /// <summary>
        /// The active form of the program; else the main window of the current process
        /// (IntPtr.Zero when it has none).
        /// </summary>
        public static IntPtr GetCurrentWindowHandle()
        {
            Form active = Form.ActiveForm;
            if (active != null)
                return active.Handle;
            return Process.GetCurrentProcess().MainWindowHandle;
        }
    }
}
