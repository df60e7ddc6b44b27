/*
 * Provider type 0x40 verifies data by loading a session type through reflection from an assembly
 * beside the application, which may be a web application or a desktop one. DataVerifyOnServer
 * creates a session, connects to a host and port read from app settings, and logs in only if the
 * connect call returns 0. It then verifies and maps the result to one of two table strings. Every
 * load, lookup, configuration or call error becomes the same failure string. The script, markup
 * and sign-info overrides return fixed table content.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;
using System.Reflection;
using System.Text;
using System.Management;
using NorvoBex;
using App.LegacyCa;
using Bootstrap;
using CaCertificateService = NorvoBex.TALBEZA.TALBEZAImp;


namespace App.LegacyCa
{
    /// <summary>
    /// Marked Obsolete, so any code that refers to this class gets a compiler warning.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class LegacyCaProvider : CaCertificateService
    {
        public LegacyCaProvider()
        {
            NoOpHelper.Initialize();
        }

        public override int CAType() { return 0x40; }

        /// <summary>
        /// Loads a fresh assembly reference on each call. A failed load or a missing type throws
        /// AlvorioCAException with code 0 and no inner exception, so the original cause is lost
        /// here.
        /// </summary>
        Type LoadSessionType()
        {
            string 下载 = "";
            // HttpContext.Current is non-null only during a web request; there the folder comes
            // from MapPath, and outside a request it is the executable's startup folder.
            if (System.Web.HttpContext.Current != null)
            {
                下载 = System.Web.HttpContext.Current.Server.MapPath(StringTable.StringTable.GetString2(195178));
            }
            else
            {
                下载 = Application.StartupPath;
            }

            Assembly asm;
            try
            {
                // The file name is appended with no separator, so the path depends on how the
                // folder and the table string meet. Assembly.LoadFile needs an absolute path,
                // which both branches give.
                asm = Assembly.LoadFile(下载 + StringTable.StringTable.GetString2(238442));
            }
            catch
            {
                throw new NorvoBex.AlvorioCAException(0, StringTable.StringTable.GetString2(238504), null);
            }

            Type sessionType = asm.GetType(StringTable.StringTable.GetString2(238620));
            if (sessionType == null)
                throw new NorvoBex.AlvorioCAException(0, StringTable.StringTable.GetString2(195378), null);
            return sessionType;
        }

        public override string DataVerifyOnServer(string data, string p7, string p10)
        {
            try
            {
                Type sessionType = LoadSessionType();
                // Needs a public parameterless constructor; each verification gets its own session
                // object.
                object session = Activator.CreateInstance(sessionType);
                MethodInfo method = null;
                method = sessionType.GetMethod(StringTable.StringTable.GetString2(238688));
                if (method == null)
                    throw new NorvoBex.AlvorioCAException(0, StringTable.StringTable.GetString2(195378), null);
                // The setting must look like "host:8000": element 0 is the host and element 1 the
                // port. A missing setting or a value without a colon throws, and the catch turns
                // that into the failure result.
                string[] hostAndPort = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)].Split(':');
                object[] connectArgs = { hostAndPort[0], Convert.ToInt32(hostAndPort[1]), StringTable.StringTable.GetString2(238726), 30 };
                // Convert.ToInt32 turns a null result into 0, so a connect call that returns null
                // is still followed by the login. With any nonzero status the login is skipped,
                // but verification is still attempted.
                if (Convert.ToInt32(method.Invoke(session, connectArgs)) == 0)
                {
                    method = sessionType.GetMethod(StringTable.StringTable.GetString2(238766));
                    if (method == null)
                        throw new NorvoBex.AlvorioCAException(0, StringTable.StringTable.GetString2(195378), null);
                    object[] loginArgs = { StringTable.StringTable.GetString2(69926) };
                    method.Invoke(session, loginArgs);
                }

                method = sessionType.GetMethod(StringTable.StringTable.GetString2(238804));
                // Only p10 is passed to the verify call.
                object[] verifyArgs = { p10 };
                if (method == null)
                    throw new NorvoBex.AlvorioCAException(0, StringTable.StringTable.GetString2(195378), null);
                // Success needs the verify call to return a status of 0; null or any other
                // status is a failure.
                object status = method.Invoke(session, verifyArgs);
                if (status != null && Convert.ToInt32(status) == 0)
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                else
                {
                    return StringTable.StringTable.GetString2(11324);
                }
            }
            catch (Exception e)
            {
                // Logged at error level; the caller gets the same failure string as for a nonzero
                // verify status, so the two cases look identical from outside.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(238858) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(238886) + e.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sb = new StringBuilder();
            // Both layouts begin with the same three entries, from 199042, and end with the same
            // five, from 242280; only the middle lines differ.
            if (UseCustomLayOut)
            {
                sb.AppendLine(StringTable.StringTable.GetString2(199042));
                sb.AppendLine(StringTable.StringTable.GetString2(238910));
                sb.AppendLine(StringTable.StringTable.GetString2(239296));
                sb.AppendLine(StringTable.StringTable.GetString2(239682));
                sb.AppendLine(StringTable.StringTable.GetString2(240002));
                sb.AppendLine(StringTable.StringTable.GetString2(240316));
                sb.AppendLine(StringTable.StringTable.GetString2(240614));
                sb.AppendLine(StringTable.StringTable.GetString2(240914));
                sb.AppendLine(StringTable.StringTable.GetString2(172144));
                sb.AppendLine(StringTable.StringTable.GetString2(241216));
                sb.AppendLine(StringTable.StringTable.GetString2(241632));
                sb.AppendLine(StringTable.StringTable.GetString2(241968));
                sb.AppendLine(StringTable.StringTable.GetString2(242280));
                sb.AppendLine(StringTable.StringTable.GetString2(242608));
                sb.AppendLine(StringTable.StringTable.GetString2(242930));
                sb.AppendLine(StringTable.StringTable.GetString2(243364));
                sb.AppendLine(StringTable.StringTable.GetString2(243756));
            }
            else
            {
                sb.AppendLine(StringTable.StringTable.GetString2(199042));
                sb.AppendLine(StringTable.StringTable.GetString2(238910));
                sb.AppendLine(StringTable.StringTable.GetString2(239296));
                sb.AppendLine(StringTable.StringTable.GetString2(244070));
                sb.AppendLine(StringTable.StringTable.GetString2(244466));
                sb.AppendLine(StringTable.StringTable.GetString2(244858));
                sb.AppendLine(StringTable.StringTable.GetString2(245246));
                sb.AppendLine(StringTable.StringTable.GetString2(245638));
                sb.AppendLine(StringTable.StringTable.GetString2(98328));
                sb.AppendLine(StringTable.StringTable.GetString2(246030));
                sb.AppendLine(StringTable.StringTable.GetString2(246418));
                sb.AppendLine(StringTable.StringTable.GetString2(246822));
                sb.AppendLine(StringTable.StringTable.GetString2(242280));
                sb.AppendLine(StringTable.StringTable.GetString2(242608));
                sb.AppendLine(StringTable.StringTable.GetString2(242930));
                sb.AppendLine(StringTable.StringTable.GetString2(243364));
                sb.AppendLine(StringTable.StringTable.GetString2(243756));
            }
            return sb;
        }
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sb = new StringBuilder();
            // Same two markup lines on every call, whatever the layout setting.
            sb.AppendLine(StringTable.StringTable.GetString2(247276));
            sb.AppendLine(StringTable.StringTable.GetString2(247480));
            return sb;
        }
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            // Returns the same table entry as CaClientProvider.ZhengShuType.
            return StringTable.StringTable.GetString2(69820);
        }
        public override int CheckUserPin(String PinValue)
        {
            // Returns 2 for any input, without reading the PIN.
            return 2;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Built anew on each call. The keys and first value match CaClientProvider; the second
            // and third values belong to this provider.
            return new Dictionary<string, string>
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920)},
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(247686) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(250322) },
            };
        }
    }
}
