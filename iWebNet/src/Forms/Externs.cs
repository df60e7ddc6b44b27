/*
 * Exposes the Windows spooler call that changes the system default printer.
 */
using System;
using System.Runtime.InteropServices;

namespace iWebNet.Forms
{
    public class Externs
    {
        [DllImport("winspool.drv")]
        public static extern bool SetDefaultPrinter(String Name);
    }
}
