/*
 * Supplies an obsolete certificate-authority provider whose server-side verification loads an
 * assembly from disk at run time and drives it through reflection instead of a compile-time
 * reference. DataVerifyOnServer reads a host:port setting from the application config and calls
 * GetVerifyType to find the assembly and type. It then invokes a connect method and passes the
 * returned object on to a verify method. Any failure along that path is logged and turned into the
 * failure string. The other overrides return fixed values, or script lines taken from the string
 * table, for the page to emit.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.Reflection;
using System.Web;
using NorvoBex;
namespace CaProviders2
{
    [Obsolete("作废，具体咨询CA组")]
    internal class LegacyCaProvider : CaProviderBaseLib.CaCertificateProvider3
    {
        /// <summary>
        /// Filled with two string-table identifiers in the constructor and returned as the same
        /// array instance by GetProgID, so a caller that writes into it changes what later calls
        /// see.
        /// </summary>
        private string[] progID;

        public LegacyCaProvider()
        {
            progID = (new string[]{ StringTable.StringTable.GetString2(277736), StringTable.StringTable.GetString2(265534)});
        }
        public override int CAType()
        {
            // Fixed type code for this provider; ComDocEditCaProvider returns 38 instead.
            return 32;
        }

        public override string[] GetProgID()
        {
            return progID;
        }

        /// <summary>
        /// Picks the directory to load from, then appends the file name by plain concatenation, so
        /// any path separator must already be part of one of the two string-table values. A load
        /// failure of any kind is replaced by an AlvorioCAException with code 0, and the original
        /// error is not kept. A type that cannot be found also throws, so callers never receive
        /// null.
        /// </summary>
        private Type GetVerifyType()
        {
            string path = "";
            // HttpContext.Current is null outside a web request, so the Windows Forms startup
            // folder is used there instead of a mapped server path.
            if (HttpContext.Current != null)
            {
                path = HttpContext.Current.Server.MapPath(StringTable.StringTable.GetString2(195178));
            }
            else
            {
                path = System.Windows.Forms.Application.StartupPath;
            }
            Assembly assembly;
            try
            {
                assembly = Assembly.LoadFile(path + StringTable.StringTable.GetString2(254038));
            }
            catch
            {
                throw new AlvorioCAException(0, StringTable.StringTable.GetString2(254098), null);
            }
            Type type = assembly.GetType(StringTable.StringTable.GetString2(254212));
            if (type == null)
            {
                throw new AlvorioCAException(0, StringTable.StringTable.GetString2(195378), null);
            }
            return type;
        }

        /// <summary>
        /// Returns one of two string-table values: the success value only when the verify call's
        /// result, as a string, equals it, and the other value for every other outcome. Exceptions
        /// are logged here and not rethrown.
        /// </summary>
        public override string DataVerifyOnServer(string signedPic, string oldPic, string certSN)
        {
            try
            {
                string serverAddress = "";
                // A missing setting throws inside the try, so it ends up in the log and in the
                // failure return like every other error.
                if (ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)] != null)
                {
                    serverAddress = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
                }
                else
                {
                    throw new AlvorioCAException(0, StringTable.StringTable.GetString2(254276), null);
                }
                // The setting is split on ':' into host and port, e.g. "host:9000" gives "host"
                // and 9000. A value without a colon makes addressParts[1] throw
                // IndexOutOfRangeException, and a non-numeric port makes ToInt32 throw
                // FormatException; both are caught below.
                string[] addressParts = serverAddress.Split(new char[] { ':' });
                Type type = GetVerifyType();
                // GetMethod looks up by name alone, so an overloaded name makes it throw
                // AmbiguousMatchException, which the catch turns into the failure return.
                MethodInfo connectMethod = type.GetMethod(StringTable.StringTable.GetString2(254356));
                if (connectMethod == null)
                {
                    throw new AlvorioCAException(0, StringTable.StringTable.GetString2(195464), null);
                }
                // A new instance is created on every call, so no connection is shared between
                // verifications. The type needs a public parameterless constructor.
                object service = Activator.CreateInstance(type);
                object[] connectArgs = new object[] { Convert.ToString(addressParts[0]), Convert.ToInt32(addressParts[1]) };
                // The connect result is not inspected; it is passed through as the last verify
                // argument.
                object connection = connectMethod.Invoke(service, connectArgs);
                MethodInfo verifyMethod = type.GetMethod(StringTable.StringTable.GetString2(74376));
                if (verifyMethod == null)
                {
                    throw new AlvorioCAException(0, StringTable.StringTable.GetString2(195464), null);
                }
                // Arguments are positional and must match the target's parameter list exactly: -1
                // and 0, the signed data and its length in characters, the original data, the
                // certificate serial, and the connection. A null signedPic makes .Length throw,
                // which is caught below.
                object[] verifyArgs = new object[] { -1, 0, signedPic, signedPic.Length, oldPic, certSN, connection };
                object result = verifyMethod.Invoke(service, verifyArgs);
                if (result != null && Convert.ToString(result) == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception Eep) { WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(928812) + Eep.Message + Environment.NewLine + StringTable.StringTable.GetString2(928844) + Eep.StackTrace); return StringTable.StringTable.GetString2(11324); }
        }

        /// <summary>
        /// Each call builds a new script from string-table lines. Both branches share their first
        /// two lines and their last five lines and differ only in the block between them.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strB_js = new StringBuilder();
            if (UseCustomLayOut)
            {
                strB_js.AppendLine(StringTable.StringTable.GetString2(199042));
                strB_js.AppendLine(StringTable.StringTable.GetString2(254446));
                strB_js.AppendLine(StringTable.StringTable.GetString2(254808));
                strB_js.AppendLine(StringTable.StringTable.GetString2(255260));
                strB_js.AppendLine(StringTable.StringTable.GetString2(255954));
                strB_js.AppendLine(StringTable.StringTable.GetString2(256384));
                strB_js.AppendLine(StringTable.StringTable.GetString2(240914));
                strB_js.AppendLine(StringTable.StringTable.GetString2(172144));
                strB_js.AppendLine(StringTable.StringTable.GetString2(241632));
                strB_js.AppendLine(StringTable.StringTable.GetString2(257342));
                strB_js.AppendLine(StringTable.StringTable.GetString2(257784));
                strB_js.AppendLine(StringTable.StringTable.GetString2(258412));
                strB_js.AppendLine(StringTable.StringTable.GetString2(258778));
                strB_js.AppendLine(StringTable.StringTable.GetString2(259508));
                strB_js.AppendLine(StringTable.StringTable.GetString2(259964));
                strB_js.AppendLine(StringTable.StringTable.GetString2(412698));
                return strB_js;
            }
            else
            {
                strB_js.AppendLine(StringTable.StringTable.GetString2(199042));
                strB_js.AppendLine(StringTable.StringTable.GetString2(254446));
                strB_js.AppendLine(StringTable.StringTable.GetString2(260632));
                strB_js.AppendLine(StringTable.StringTable.GetString2(261162));
                strB_js.AppendLine(StringTable.StringTable.GetString2(261908));
                strB_js.AppendLine(StringTable.StringTable.GetString2(262428));
                strB_js.AppendLine(StringTable.StringTable.GetString2(245638));
                strB_js.AppendLine(StringTable.StringTable.GetString2(98328));
                strB_js.AppendLine(StringTable.StringTable.GetString2(277324));
                strB_js.AppendLine(StringTable.StringTable.GetString2(263646));
                strB_js.AppendLine(StringTable.StringTable.GetString2(264166));
                strB_js.AppendLine(StringTable.StringTable.GetString2(258412));
                strB_js.AppendLine(StringTable.StringTable.GetString2(258778));
                strB_js.AppendLine(StringTable.StringTable.GetString2(259508));
                strB_js.AppendLine(StringTable.StringTable.GetString2(259964));
                strB_js.AppendLine(StringTable.StringTable.GetString2(412698));
                return strB_js;
            }
        }

        /// <summary>
        /// Returns two fixed string-table lines, whatever the layout setting.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strB_js = new StringBuilder();
            strB_js.AppendLine(StringTable.StringTable.GetString2(264938));
            strB_js.AppendLine(StringTable.StringTable.GetString2(247480));
            return strB_js;
        }

        /// <summary>
        /// No handler name is supplied for this provider.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strB_js = new StringBuilder();
            return strB_js;
        }

        /// <summary>
        /// The PIN is ignored and 2 is always returned; in ComDocEditCaProvider, 2 is the value
        /// returned when the PIN check throws.
        /// </summary>
        public override int CheckUserPin(string strPin)
        {
            return 2;
        }

        /// <summary>
        /// A new dictionary of three string-table pairs is built on each call. The initializer uses
        /// Add, so a repeated key would throw ArgumentException.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(928872) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(932268) }
            };
        }

    }
}
