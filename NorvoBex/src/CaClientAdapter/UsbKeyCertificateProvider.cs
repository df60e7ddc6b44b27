/*
 * Implements a certificate provider that verifies signatures on the server by loading an assembly
 * beside the web application or desktop executable and calling two of its methods by reflection,
 * and that reads a PIN check and a device serial from ActiveX controls. DataVerifyOnServer reads
 * host and port from app settings, gets the verifier type from getCallerType, calls a first method
 * with host and port, and passes that method's result as the last argument of the verify call.
 * CheckUserPin and GetDeviceNum each host a new control on a hidden Form, make one call, then
 * close the Form and dispose the control.
 */
using System;
using System.Text;
using NorvoBex;
using System.Reflection;
using CaClientAdapter;
using CaProviderBaseLib;
using StringTable;
using System.Timers;

namespace CaClientAdapter
{
    /// <summary>
    ///东奥
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class UsbKeyCertificateProvider : CaCertificateProvider3
    {
        /// <summary>
        /// The first entry is empty and the second comes from the string table; GetProgID hands out
        /// this same array, so a caller that edits it changes what later callers get.
        /// </summary>
        private string[] m_ProgID = new string[] { "", StringTable.StringTable.GetString2(265534) };

        public override int CAType()
        {
            return 63;
        }

        public override string[] GetProgID()
        {
            return m_ProgID;
        }

        private Type getCallerType()
        {
            string path = "";
            // HttpContext.Current is set only while a web request is running on this thread; there
            // MapPath turns a string-table virtual path into a physical one, and elsewhere the
            // Windows Forms startup folder is used.
            if (System.Web.HttpContext.Current != null)
            {
                path = System.Web.HttpContext.Current.Server.MapPath(StringTable.StringTable.GetString2(195178));
            }
            else
            {
                path = System.Windows.Forms.Application.StartupPath;
            }
            Assembly ass;
            try
            {
                // The file name is appended with no separator added, so the string-table suffix
                // must start with one; LoadFile also needs the result to be an absolute path.
                ass = Assembly.LoadFile(path + StringTable.StringTable.GetString2(254038));
            }
            catch
            {
                // Any load failure is replaced by a AlvorioCAException with code 0, so the
                // original exception and its message are not carried forward.
                throw new AlvorioCAException(0, StringTable.StringTable.GetString2(254098), null);
            }
            // This GetType overload returns null instead of throwing when the type is missing, and
            // that case is reported with its own string-table message.
            Type verifierType = ass.GetType(StringTable.StringTable.GetString2(254212));
            if (verifierType == null)
            {
                throw new AlvorioCAException(0, StringTable.StringTable.GetString2(195378), null);
            }

            return verifierType;
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="plainText">原文</param>
        /// <param name="signedData">签名</param>
        /// <param name="cert">证书</param>
        /// <returns>验证结果</returns>
        public override string DataVerifyOnServer(string plainText, string signedData, string cert)
        {
            try
            {
                string serverSetting = "";
                // The AppSettings indexer yields null for a missing key; that case throws here and
                // is then turned into the failure result by the catch below.
                if (System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)] != null)
                {
                    serverSetting = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
                }
                else
                {
                    throw new AlvorioCAException(0, StringTable.StringTable.GetString2(254276), null);
                }

                // The setting must be "host:port", e.g. "server:9000" gives ["server", "9000"]; a
                // missing colon makes hostAndPort[1] throw, and a non-numeric port makes
                // Convert.ToInt32 throw, both ending in the failure result.
                string[] hostAndPort = serverSetting.Split(':');

                Type verifierType = getCallerType();

                MethodInfo m = verifierType.GetMethod(StringTable.StringTable.GetString2(254356));
                if( m == null )
                {
                    throw new AlvorioCAException(0, StringTable.StringTable.GetString2(195464), null);
                }
                // Activator.CreateInstance needs a public parameterless constructor; the one
                // instance serves both reflected calls, so state left by the first call is visible
                // to the second.
                object objDll = Activator.CreateInstance(verifierType);
                object[] prmobj = { System.Convert.ToString(hostAndPort[0]), System.Convert.ToInt32(hostAndPort[1]) };

                object obj = m.Invoke(objDll, prmobj);

                MethodInfo mi = verifierType.GetMethod(StringTable.StringTable.GetString2(74376));
                if (mi == null)
                {
                    throw new AlvorioCAException(0, StringTable.StringTable.GetString2(195464), null);
                }
                // The arguments are fixed at -1 and 0, the text, its length in UTF-16 characters
                // rather than bytes, the signature, the certificate and the first call's result; a
                // null plainText throws here and yields the failure result.
                object[] prm = { -1, 0, plainText, plainText.Length, signedData, cert, obj };

                object verifyResult = mi.Invoke(objDll, prm);

                // Success needs the verify result, as a string, to equal string-table entry 69826
                // exactly; any other value, including null, gives entry 11324.
                if (verifyResult != null && (System.Convert.ToString(verifyResult) == StringTable.StringTable.GetString2(69826)))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception e)
            {
                // Every failure, from a missing setting to a load or invoke error, returns the
                // same value as a failed verification, so the log is the only way to tell them
                // apart.
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(254386) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(254418) + e.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }


        /// <summary>
        /// 客户端JS调用
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Both sequences hold sixteen lines emitted in this order; they share the first two
            // entries and the final five, so those lines are common to both layouts.
            if (UseCustomLayOut == true)
            {
                StringBuilder lbClientJS = new StringBuilder();

                lbClientJS.AppendLine(StringTable.StringTable.GetString2(199042));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(254446));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(254808));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(255260));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(255954));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(256384));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(256810));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(172144));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(257074));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(257342));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(257784));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(258412));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(258778));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(259508));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(259964));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(260256));

                return lbClientJS;
            }
            else
            {
                StringBuilder lbClientJS = new StringBuilder();
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(199042));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(254446));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(260632));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(261162));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(261908));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(262428));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(262946));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(98328));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(263300));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(263646));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(264166));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(258412));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(258778));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(259508));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(259964));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(260256));
                return lbClientJS;
            }
        }

        public override StringBuilder EpClientObj()
        {
            // The second line is the same string-table entry the software provider ends its object
            // block with.
            StringBuilder clientObj = new StringBuilder();
            clientObj.AppendLine(StringTable.StringTable.GetString2(264938));
            clientObj.AppendLine(StringTable.StringTable.GetString2(265148));
            return clientObj;
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override int CheckUserPin(string pin)
        {
            AxIWEBOALib.AxDocEdit ocx_TOCHEN = null;
            System.Windows.Forms.Form f = null;
            try
            {
                // The ActiveX control only becomes usable once it is sited in a container, so it
                // is added to a Form between BeginInit and EndInit; the Form is never shown.
                ocx_TOCHEN = new AxIWEBOALib.AxDocEdit();
                f = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(ocx_TOCHEN)).BeginInit();
                f.Controls.Add(ocx_TOCHEN);
                ((System.ComponentModel.ISupportInitialize)(ocx_TOCHEN)).EndInit();
                // The first argument is 1 and the third a string-table value; a control result of
                // 1 maps to 1, every other value to 0, and an exception to 2.
                int v = ocx_TOCHEN.CheckUserPin(1, pin, StringTable.StringTable.GetString2(265358));
                if (v == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(265460) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(254418) + e.StackTrace);
                return 2;
            }
            finally
            {
                // This cleanup runs on every path, including the early returns, so no Form or
                // control outlives the call.
                if (f != null) f.Close();
                if (ocx_TOCHEN != null) ocx_TOCHEN.Dispose();
            }
        }

        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen ocx_TOCHEN = null;
            System.Windows.Forms.Form f = null;
            try
            {
                // A different control class from CheckUserPin's is used here, and BeginInit is
                // called before the host Form is created.
                ocx_TOCHEN = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(ocx_TOCHEN)).BeginInit();
                f = new System.Windows.Forms.Form();
                f.Controls.Add(ocx_TOCHEN);
                ((System.ComponentModel.ISupportInitialize)(ocx_TOCHEN)).EndInit();
                string r = ocx_TOCHEN.ReadSerial(4);
                ocx_TOCHEN.Dispose();
                // A null serial is returned as "", so callers never receive null.
                if (r == null)
                {
                    r = "";
                }
                return r;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(265494) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(254418) + e.StackTrace);
                // Unlike CheckUserPin, errors are logged and then passed on to the caller rather
                // than turned into a return code.
                throw e;
            }
            finally
            {
                if (f != null) f.Close();
                if (ocx_TOCHEN != null) ocx_TOCHEN.Dispose();
            }
        }

        public override int GetCerType()
        {
            // Returns 1, the same value as the software provider.
            return 1;
        }
    }
}
