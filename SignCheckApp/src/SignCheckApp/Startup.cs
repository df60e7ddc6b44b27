/*
 * Starts the Windows Forms app. It sets the UI culture from the first command-line argument,
 * copies INI settings into the shared DetectionContext instance, and then runs the main form.
 * ReadConfigure runs before the form is created, so the context is filled before the form starts.
 * Any exception during startup ends Main silently.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Security;

namespace SignCheckApp
{
    internal static class Startup
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                string cultureName;
                // With no arguments the culture defaults to zh-CN, and "en-US" as the first
                // argument selects US English. An unknown name makes the CultureInfo constructor
                // throw, and the catch below ends the app.
                if (args.Length == 0)

                    cultureName = "zh-CN";
                else
                    cultureName = args[0];
                // This is set before any form exists, so resource lookups that pass a null culture
                // use it.
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(cultureName);

                //读取配置文件
                ReadConfigure();

                //设置界面皮肤
                System.Windows.Forms.Application.EnableVisualStyles();
                // This must run before the first window is created, or Windows Forms throws
                // InvalidOperationException.
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

                Initialization.AppInitializer.Initialize();

                System.Windows.Forms.Application.Run(new ShowSignPage.Form1());
            }
            catch (Exception)
            {

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ReadConfigure()
        {
            ShowSignPage.Bizlogic.Ini iniFile = new ShowSignPage.Bizlogic.Ini();

            // Fields are filled in this order, so an exception here leaves the later fields unset
            // and the form never shown.
            MessageObject.DetectionContext.Instance.CAType = iniFile.GetValue("Setup", "CAType").ToString();
            MessageObject.DetectionContext.Instance.KeyType = iniFile.GetValue("Setup", "KeyType").ToString();
            MessageObject.DetectionContext.Instance.CSPName = iniFile.GetValue("Setup", "CSPName").ToString();
            MessageObject.DetectionContext.Instance.TrueWebAddress = iniFile.GetEntryNames("ServerAddress");
            MessageObject.DetectionContext.Instance.Login_Url = iniFile.GetValue("Login", "URL").ToString();
            MessageObject.DetectionContext.Instance.PersonalCA = iniFile.GetValue("Setup", "PersonalCA").ToString();
            MessageObject.DetectionContext.Instance.SAddress = iniFile.GetValue("Setup", "sAddress").ToString();
            MessageObject.DetectionContext.Instance.LAddress = iniFile.GetValue("Setup", "lAddress").ToString();
            MessageObject.DetectionContext.Instance.CheckControls = iniFile.GetDicts("INIT_DATA");
            MessageObject.DetectionContext.Instance.Controls = iniFile.GetDicts("Setup");
            MessageObject.DetectionContext.Instance.SignatureName = iniFile.GetValue("SignCtrl", "Name").ToString();
            MessageObject.DetectionContext.Instance.Versions = iniFile.GetDicts("SignCtrlWindow");
            MessageObject.DetectionContext.Instance.DriverVersions = iniFile.GetValue("Setup", "DriverVersions").ToString();
            // DeviceNum is cleared rather than read from the file.
            MessageObject.DetectionContext.Instance.DeviceNum = "";
            MessageObject.DetectionContext.Instance.ControlType = iniFile.GetValue("Setup", "ControlType").ToString();
            MessageObject.DetectionContext.Instance.RegisterKey = iniFile.GetValue("Setup", "RegisterKey").ToString();
        }
    }
}
