/*
 * Adapts a COM object, created from a CLSID in CAInit, to the CommonCA provider contract. Most
 * methods call a method on that object by name through late-bound reflection, passing lookup
 * strings from StringTable, and turn any exception into a logged error plus an empty string, 0 or
 * a fixed failure string. CAInit must run first, because the other calls dereference
 * interfaceInstance, and CAClose drops the object again. HaveUsbKey and MailEncrCert are cached
 * between calls: CertInit and SignData fill the key flag while it is false, and CertInit,
 * GetEncryptSK and GetDecryptSK write MailEncrCert. CheckUserPin and GetDeviceNum do not use the
 * COM object; each places an ActiveX control on a Form that is never shown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using AxAnyPDFActiveXLib;
using CaContracts;
using NorvoBex;
namespace CertificateBridge25
{
    /// <summary>
    /// Provider behind the CommonCA overrides. Several members return fixed values rather than
    /// asking the device: CAType gives 81, GetCerType gives 1, CheckCert always takes its try path,
    /// and the EpClient members build text only from StringTable entries.
    /// </summary>
    class ComCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Two empty strings set by the constructor. GetProgID hands back this same array instance,
        /// so a caller that writes into it changes what later callers see.
        /// </summary>
        private string[] ProgIDs;

        /// <summary>
        /// COM object created by CAInit. It is null before CAInit and after CAClose, and every
        /// reflective call below does GetType().InvokeMember on it, so in that state the call
        /// throws and lands in the method's catch block.
        /// </summary>
        private object interfaceInstance;
        /// <summary>
        /// Once a key-presence call returns true, the flag stays true and is not queried again
        /// until CAClose resets it.
        /// </summary>
        private bool HaveUsbKey;//是否插入USBKEY
        /// <summary>
        /// Certificate text returned by the COM object. CertInit fills it only while it is empty,
        /// while GetEncryptSK and GetDecryptSK overwrite it on every call.
        /// </summary>
        private string MailEncrCert;

        public ComCertificateProvider()
        {
            ProgIDs = new string[] { "", "" };
            MailEncrCert = "";
        }

        public override int CAType()
        {
            return 81;
        }

        public override string[] GetProgID()
        {
            return ProgIDs;
        }

        public override int CAInit(int tvAreaId)
        {
            try
            {
                // The CLSID text comes from the string table. A string that is not a GUID, or a
                // class that cannot be instantiated, throws inside the try, so CAInit returns 0
                // and the log gets the message and stack trace.
                Type _type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(94008)));
                interfaceInstance = System.Activator.CreateInstance(_type);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(533332) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace);
                return 0;
            }

        }

        public override void CAClose()
        {
            // Both fields are cleared so the next CertInit creates no stale state and re-queries
            // the key. MailEncrCert is not cleared, so its cached text survives a close and
            // reopen.
            interfaceInstance = null;
            HaveUsbKey = false;
        }

        public override int CertInit(int tvAreaId, string webPath2, string webPath)
        {
            try
            {
                // Convert.ToBoolean turns a null return into false and throws on text that is not
                // a boolean. That exception is caught below, and the method returns 0.
                if (!HaveUsbKey)
                {
                    HaveUsbKey = Convert.ToBoolean(interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { "", "", "" }));
                }
                // If the COM call returns null, ToString throws and CertInit returns 0 even when
                // the key flag was already set to true above.
                if (string.IsNullOrEmpty(MailEncrCert))
                {
                    MailEncrCert = interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { "", "", "" }).ToString();
                }

                // 1 means a key was detected at some point since the last CAClose; the certificate
                // fetch above does not affect this value.
                return HaveUsbKey ? 1 : 0;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(533392) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace);
                return 0;
            }


        }

        public override string GetCertSN()
        {
            try
            {
                // GetCertSN, GetCertUnitName, GetCertValidDate, GetCertDN and GetCertConext all
                // call the same COM method. They differ only in the single string argument, so
                // that argument selects which certificate field comes back.
                object SNStr = interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { StringTable.StringTable.GetString2(81956) });
                // An empty result and a failed call both reach the caller as "", so callers cannot
                // tell a missing serial number from an error.
                if (!string.IsNullOrEmpty(SNStr.ToString()))
                {
                    return SNStr.ToString();
                }
                else
                {
                    return "";
                }

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(533424) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace);
                return "";

            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                string UnitName = interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { StringTable.StringTable.GetString2(94336) }).ToString();
                // The unit name is taken from between the first '@' and the next '|', dropping one
                // leading character. For example "A@ Unit|x" splits to " Unit|x", then " Unit",
                // then "Unit". With no '@', or nothing between '@' and '|', the indexing or
                // Substring throws and the method returns "".
                return UnitName.Split('@')[1].Split('|')[0].ToString().Substring(1);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(533460) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // The raw field text is returned unparsed, so its date format is whatever the COM
                // object produces.
                return interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { StringTable.StringTable.GetString2(94392) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(533498) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string webPath)
        {
            try
            {
                // The path argument is not passed on; the field selector alone decides the result.
                return interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { StringTable.StringTable.GetString2(94454) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(533538) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                return interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(533578) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string tvStrSource, short tvArea)
        {
            try
            {
                if (!HaveUsbKey)
                {
                    HaveUsbKey = Convert.ToBoolean(interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { "", "", "" }));
                }
                // The key flag is refreshed as in CertInit, but this signing call runs whatever
                // the flag holds. The call gets the source text, a fixed table string and true,
                // and its result is returned as text.
                return interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(94574), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { tvStrSource, StringTable.StringTable.GetString2(94602), true }).ToString();
            }
            catch (Exception ex)
            {
                // The source text is appended after the stack trace, so the log records which
                // input failed to sign.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(533620) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + tvStrSource);
                return "";
            }
        }

        public override string DataVerify(string tvStrSource, string tvSignedMessage, string tvwebPath, short tvAreaId, string webPath2, short tvwenztishi, short tvSetDNFlag)
        {
            try
            {
                // Only tvwebPath and a fixed table string reach the COM call. A true result maps
                // to the table string at 11324, and false maps to the one at 69826. Those two
                // strings are the same pair that CheckCert and DataVerifyOnServer return, so
                // callers compare against them.
                if (Convert.ToBoolean(interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(94672), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { tvwebPath, StringTable.StringTable.GetString2(94812) })))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(533646) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + tvStrSource + StringTable.StringTable.GetString2(94774) + tvSignedMessage + StringTable.StringTable.GetString2(94796) + tvwebPath);
                // An exception yields the same string as a false result, so a failed verification
                // and a failed call look alike to the caller.
                return StringTable.StringTable.GetString2(69826);
            }
        }


        public override string DataVerifyOnServer(string tvStrSource, string tvSignedMessage, string tvwebPath)
        {
            // Always returns the same string as DataVerify's false branch, without contacting
            // anything.
            return StringTable.StringTable.GetString2(69826);
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Uses a different COM method from the field getters but the same selector string
                // as GetCertConext.
                return interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(533672) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace);
                return "";

            }
        }


        public override string GetEncryptSK(string tvStrSource, string webPath)
        {
            String sPRSK;
            // File.Exists is false for null or empty paths as well, so those inputs take the
            // second branch and read the certificate from the COM object instead of a file.
            if (File.Exists(webPath))
            {
                ShowLog(StringTable.StringTable.GetString2(533714));
                // Reading and stripping run before the try, so an I/O error while reading the file
                // reaches the caller instead of being logged. Four table strings are removed from
                // the file text before it is handed to the COM call.
                String certstr = File.ReadAllText(webPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certstr = certstr.Replace(StringTable.StringTable.GetString2(80340), "");
                certstr = certstr.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // The stripped file text and a fixed table string go to one COM method, and
                    // its result replaces MailEncrCert before the session-key call that follows.
                    MailEncrCert = interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(94956), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { certstr, StringTable.StringTable.GetString2(94812) }).ToString();
                    sPRSK = interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { tvStrSource, StringTable.StringTable.GetString2(95072) }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(533746) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace);
                    sPRSK = "";
                }
            }
            else
            {
                // Each branch writes its own ShowLog line, so the UI log shows whether the file or
                // the device supplied the certificate.
                ShowLog(StringTable.StringTable.GetString2(533780));
                try
                {
                    // Same certificate fetch as in CertInit, but here it runs unconditionally and
                    // overwrites the cache.
                    MailEncrCert = interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { "", "", "" }).ToString();
                    sPRSK = interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { tvStrSource, StringTable.StringTable.GetString2(95072) }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(533812) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace);
                    sPRSK = "";
                }
            }
            // Both branches end with the same session-key call on tvStrSource; "" means either
            // branch failed.
            return sPRSK;
        }

        public override string GetDecryptSK(string tvStrSource)
        {

            try
            {
                // The cached certificate is refreshed first, as in GetEncryptSK's second branch.
                // An exception from that fetch skips the decryption call and returns "".
                MailEncrCert = interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { "", "", "" }).ToString();
                return interfaceInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(95170), BindingFlags.InvokeMethod, null, interfaceInstance, new object[] { tvStrSource, StringTable.StringTable.GetString2(94812) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(533846) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            // A new builder is returned on each call, holding table lines in this fixed order,
            // each ending in Environment.NewLine; callers may modify it freely.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(95246));
            sb.AppendLine(StringTable.StringTable.GetString2(170066));
            sb.AppendLine(StringTable.StringTable.GetString2(170316));
            sb.AppendLine(StringTable.StringTable.GetString2(95964));
            sb.AppendLine(StringTable.StringTable.GetString2(96216));
            sb.AppendLine(StringTable.StringTable.GetString2(96618));
            sb.AppendLine(StringTable.StringTable.GetString2(97148));
            sb.AppendLine(StringTable.StringTable.GetString2(97542));
            sb.AppendLine(StringTable.StringTable.GetString2(147342));
            sb.AppendLine(StringTable.StringTable.GetString2(98328));
            sb.AppendLine(StringTable.StringTable.GetString2(533876));
            sb.AppendLine(StringTable.StringTable.GetString2(98936));
            sb.AppendLine(StringTable.StringTable.GetString2(99328));
            sb.AppendLine(StringTable.StringTable.GetString2(99612));
            sb.AppendLine(StringTable.StringTable.GetString2(534222));
            sb.AppendLine(StringTable.StringTable.GetString2(101508));
            sb.AppendLine(StringTable.StringTable.GetString2(534594));
            sb.AppendLine(StringTable.StringTable.GetString2(102236));
            sb.AppendLine(StringTable.StringTable.GetString2(103716));
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Two table lines, built fresh on each call.
            sb.AppendLine(StringTable.StringTable.GetString2(104042));
            sb.AppendLine(StringTable.StringTable.GetString2(534978));
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        //使用client_eservice签名时调用
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        public override int CheckUserPin(string pin)
        {
            //session_id, 0-SIM，1-UKEY; user_pin, 用户口令; message
            AxIWEBOALib.AxDocEdit docEdit1 = null;
            Form f1 = null;
            try
            {
                // The control is placed on a Form between BeginInit and EndInit, the pattern used
                // to set up a hosted ActiveX control outside the designer, before CheckUserPin is
                // called on it.
                docEdit1 = new AxIWEBOALib.AxDocEdit();
                f1 = new Form();

                ((System.ComponentModel.ISupportInitialize)(docEdit1)).BeginInit();
                f1.Controls.Add(docEdit1);
                ((System.ComponentModel.ISupportInitialize)(docEdit1)).EndInit();

                // The first argument is 4 and the third is a table string. Only a return of
                // exactly 1 counts as success, so any other value gives 0.
                if (docEdit1.CheckUserPin(4, pin, StringTable.StringTable.GetString2(104678)) == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(535182) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace);
                // 2 sets an error apart from 0, a rejected PIN, so callers can tell the two
                // outcomes apart.
                return 2;
            }
            finally
            {
                // The finally block closes the form and disposes the control on every path,
                // including an early return.
                if (f1 != null)
                {
                    f1.Close();
                }

                if (docEdit1 != null)
                {
                    docEdit1.Dispose();
                }

            }

        }

        public override string GetDeviceNum()
        {
            AxAnyPDFActiveX axDocEdit1 = new AxAnyPDFActiveXLib.AxAnyPDFActiveX();

            try
            {
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).BeginInit();

                Form form = new Form();
                form.Controls.Add(axDocEdit1);

                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).EndInit();

                // The key id comes from the control's GetKeyID, and a null or empty id is
                // normalised to "".
                string deviceNum = axDocEdit1.GetKeyID();
                axDocEdit1.Dispose();
                if (string.IsNullOrEmpty(deviceNum))
                {
                    return "";
                }
                return deviceNum;

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(535216) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(533364) + ex.StackTrace);
                // Unlike the other members, this one logs and then rethrows, so the caller sees
                // the exception instead of an empty string.
                throw ex;
            }
            finally
            {
                if (axDocEdit1 != null)
                {
                    axDocEdit1.Dispose();
                }
            }

        }

        public override string CheckCert()
        {
            try
            {
                // Nothing in the try can throw, so this always returns the table string at 11324,
                // the same one DataVerify returns on success.
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception)
            {
                return StringTable.StringTable.GetString2(69826);
            }
        }

        public override int GetCerType()
        {
            return 1;//试用证书返回3，非试用证书返回1
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with three fixed entries, keys and values all from the table, is
            // built on each call, so a caller's edits do not carry over to later calls.
            return new Dictionary<string, string> { { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) }, { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(535256) }, { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(538092) } };
        }

    }
}
