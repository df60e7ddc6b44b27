/*
 * Runs one public method of DoJob, named by the first command-line argument, through reflection.
 * String and value-type parameters are filled in order from the remaining arguments with
 * Convert.ChangeType. Class and interface parameters, and parameters with no argument, are passed
 * as null. Whatever happens, the process then logs, kills processes named IPCCheckServer.exe and
 * exits with code 0.
 */
using IPCCheckServer;
using MessageObject.Helpers;
using Newtonsoft.Json;
using System;
using System.Management;

using System.Reflection;
using System.Windows.Forms;
using MessageObject;

namespace IPCCheckServer
{
    class Program
    {
        private static log4net.ILog loggerMain;
        [STAThread]
        static void Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            DoJob dj = new DoJob();
            loggerMain = dj.logger;
            try
            {
                Type tp = dj.GetType();
                if (args.Length != 0)
                {
                    // An unknown name makes GetMethod return null, so mi.GetParameters throws. The
                    // catch below logs that and calls SendExceptionKeys.
                    MethodInfo mi = tp.GetMethod(args[0]);
                    ParameterInfo[] paras = mi.GetParameters();
                    object[] newparas = new object[paras.Length];
                    for (int i = 0; i < paras.Length; i++)
                    {
                        Type curType = paras[i].ParameterType;

                        if (curType.Equals(typeof(String)) || (!curType.IsInterface && !curType.IsClass))
                        {
                            if (args.Length > (i + 1))
                                newparas[i] = Convert.ChangeType(args[i + 1], curType);
                        }

                    }
                    mi.Invoke(dj, newparas);
                }
                else
                {
                    loggerMain.Error(@"参数错误 形式为：IPCCheckServer.exe  DoCheck");
                }

            }
            catch (Exception er)
            {
                loggerMain.Error("未捕获异常", er);
                try
                {
                    dj.SendExceptionKeys(dj.obj);
                }
                catch(Exception er2)
                {
                    loggerMain.Error("发送致命异常异常", er2);
                }

            }
            loggerMain.Info("IPCCheckServer.exe 关闭.");
            // The exit code is 0 even after a caught failure.
            ProcessState.KillProce("IPCCheckServer.exe");
            Environment.Exit(0);
        }

        /// <summary>
        /// Logs the unhandled exception text and shows a message box before the runtime ends the
        /// process.
        /// </summary>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string info = e.ExceptionObject.ToString();
            loggerMain.Error("[CurrentDomain_UnhandledException]" + info);
            MessageBox.Show("程序发生内部异常，即将关闭");
        }
    }
}
