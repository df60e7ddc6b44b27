/*
 * Starts the driver installer in the CIM_WASM folder under the application's startup path, passes
 * it the driver versions from the shared detection context as its arguments, and waits for it to
 * exit.
 */
namespace DriverUpdate
{
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using MessageObject;

    internal class DriverLauncher
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LaunchDriver()
        {
            var executablePath = Path.Combine(Application.StartupPath, "CIM_WASM/InstallDrv.exe");
            var drvsPak = DetectionContext.Instance.DriverVersions;
            // WaitForExit blocks the calling thread until the installer ends.
            using (var setupInstallDriver = Process.Start(executablePath, drvsPak))
                setupInstallDriver.WaitForExit();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DriverLauncher()
        {
        }
    }
}
