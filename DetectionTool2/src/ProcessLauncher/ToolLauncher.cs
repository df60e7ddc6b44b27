/*
 * Starts executables as new processes without waiting for them or keeping the Process objects.
 * Three methods join the application's startup folder with a looked-up file name. One builds a
 * path by replacing text in the current executable's full path, and one starts whatever name the
 * caller passes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ProcessLauncher
{
    /// <summary>
    /// 应用程序启动的一些方法
    /// </summary>
    class ToolLauncher
    {
        /// <summary>
        /// 启动程序目录下的工具
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void LaunchBundledTool()
        {
            // The path is built from Application.StartupPath, so it does not depend on the current
            // working directory.
            var process = new Process
            {
                StartInfo =
                {
                    FileName =
                        Path.Combine(Application.StartupPath, ResourceStrings.StringLookup.GetString(3102))
                }
            };
            // Start throws if the file cannot be started, and nothing here catches it, so the
            // exception reaches the caller.
            process.Start();
        }

        
        /// <summary>
        /// 启动程序目录下的另一个工具
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void LaunchSecondaryTool()
        {
            var process = new Process
            {
                StartInfo =
                {
                    FileName =
                        Path.Combine(Application.StartupPath, ResourceStrings.StringLookup.GetString(2732))
                }
            };
            process.Start();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void LaunchThirdTool()
        {
            var process = new Process
            {
                StartInfo =
                {
                    FileName =
                        Path.Combine(Application.StartupPath, ResourceStrings.StringLookup.GetString(30414))
                }
            };
            process.Start();
        }

        /// <summary>
        /// 启动当前程序的另一版本
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RelaunchSelfVariant()
        {
            // Replace swaps every occurrence of the first looked-up string for the second anywhere
            // in the full path, not only in the file name, and if there is no occurrence the
            // current executable itself is started again.
            var exeFileName = Process.GetCurrentProcess().MainModule.FileName.Replace(ResourceStrings.StringLookup.GetString(4428), ResourceStrings.StringLookup.GetString(30448));
            var process = new Process();
            process.StartInfo.FileName = exeFileName;
            process.Start();

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void LaunchFile(string fileName)
        {
            var process = new Process();
            process.StartInfo.FileName = fileName;
            process.Start();
        }
    }
}
