/*
 * Adapts a late-bound COM signing component to the NorvoBex CommonCA contract. Each operation
 * calls a COM method by name through InvokeMember and parses the string result as JSON with
 * Newtonsoft. CAInit must run first to create the object. CertInit then stores the container id
 * that the certificate, signing, verification and decryption calls pass back to the component. A
 * PIN is cached in userPin after a dialog prompt and is cleared whenever a sign or decrypt
 * response reports one of three error statuses. Most members log exceptions and return "" or 0;
 * GetDeviceNum rethrows. The class also emits client-side script and markup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using CaContracts;
using NorvoBex;

using Newtonsoft.Json.Linq;
using System.Web;


namespace CertSignature
{
    /// <summary>
    /// Each instance owns its COM object, container id, cached certificate JSON and PIN. The two
    /// selector fields are static, so they are shared by every instance.
    /// </summary>
    class CertSignProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Passed as the selector argument to FetchCertInfo to read the signing certificate; the
        /// static constructor sets it to 1. It is public and not readonly, so a change affects all
        /// instances.
        /// </summary>
        public static int SignCertSelector;
        /// <summary>
        /// Selector for the encryption certificate, set to 2 by the static constructor.
        /// GetCertEncrypt and the device branch of GetEncryptSK use it.
        /// </summary>
        public static int EncryptCertSelector;
        /// <summary>
        /// Created in CAInit and nulled in CAClose. Calling a COM-backed member outside that window
        /// makes GetType() throw NullReferenceException, which the surrounding catch logs before
        /// returning the empty result.
        /// </summary>
        object signComObject;

        /// <summary>
        /// Set once in the constructor and passed first to the sign, verify and decrypt calls.
        /// FetchCertInfo passes the same string-table entry directly rather than reading this
        /// field.
        /// </summary>
        String appCode;
        /// <summary>
        /// Stays "" until CertInit succeeds, so COM calls made before that receive an empty
        /// container id.
        /// </summary>
        String containerId;
        /// <summary>
        /// Overwritten on every FetchCertInfo call. Each getter reads it immediately afterwards, so
        /// it holds whichever certificate was fetched last.
        /// </summary>
        JObject certInfo;
        /// <summary>
        /// "" means no PIN is cached. SignData and GetDecryptSK prompt when it is "" and reset it
        /// to "" on a PIN-related error status, so the next call prompts again.
        /// </summary>
        String userPin;
        /// <summary>
        /// Filled in the constructor. GetProgID returns this same array instance rather than a
        /// copy.
        /// </summary>
        String[] progIds;

        public override int CAType()
        {
            return 149;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// The flag argument is ignored. Returns 1 once the COM instance exists, or 0 after
        /// logging. A malformed GUID string fails in the Guid constructor. An unregistered CLSID
        /// usually fails at CreateInstance, because GetTypeFromCLSID still returns a type.
        /// </summary>
        public override int CAInit(Int32 flag)
        {
            try
            {
                int result;
                Type oType;
                oType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1994160)));
                signComObject = Activator.CreateInstance(oType);
                result = 1;
                return result;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1994236) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1994268) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Only drops the reference and leaves the COM object to garbage collection. Later
        /// COM-backed calls fail until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            signComObject = null;
        }

        /// <summary>
        /// All three parameters are unused. The certificate list comes from a parameterless COM
        /// method. The list JSON holds one property whose value is itself text, which is cleaned
        /// and parsed a second time to reach the container id. Returns 1, or 0 after logging any
        /// parse or lookup failure.
        /// </summary>
        public override int CertInit(Int32 certType, String certId, String password)
        {
            try
            {
                JObject certList = JObject.Parse(signComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1994296), BindingFlags.InvokeMethod, null, signComObject, null).ToString());
                // Two substrings are removed from the inner text before reparsing. Without that
                // step this text does not parse as a JSON object here. A missing key makes the
                // indexer return null, so ToString throws and the method returns 0.
                certList = JObject.Parse(certList[StringTable.StringTable.GetString2(1994326)].ToString().Replace(StringTable.StringTable.GetString2(1272738), "").Replace(StringTable.StringTable.GetString2(1272744), ""));
                containerId = certList[StringTable.StringTable.GetString2(1994344)].ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1994372) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1994268) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Has no try/catch, so COM or JSON errors propagate. Every caller wraps this call in its
        /// own catch. The selector is passed as the third COM argument.
        /// </summary>
        public void FetchCertInfo(Int32 selector)
        {
            object result = signComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10724), BindingFlags.InvokeMethod, null, signComObject, new Object[] { StringTable.StringTable.GetString2(1994404), containerId, selector });
            certInfo = JObject.Parse(result.ToString());
        }
        public override String GetCertSN()
        {
            try
            {
                FetchCertInfo(SignCertSelector);
                return certInfo[StringTable.StringTable.GetString2(1994468)].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1994486) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1994268) + ex.StackTrace);
                return "";
            }
        }
        public override String GetCertUnitName()
        {
            try
            {
                FetchCertInfo(SignCertSelector);
                // Splits one certificate field on '&', takes the fifth segment (index 4), then
                // returns the text after its first '='. For "a=1&b=2&c=3&d=4&e=Unit" the result is
                // "Unit". Fewer than five segments, or a fifth segment with no '=', throws
                // IndexOutOfRangeException, which is logged and returns "". A value containing a
                // second '=' is cut at that sign.
                return certInfo[StringTable.StringTable.GetString2(1994522)].ToString().Split('&')[4].Split('=')[1].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1994540) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1994268) + ex.StackTrace);
                return "";
            }
        }
        public override String GetCertValidDate()
        {
            try
            {
                FetchCertInfo(SignCertSelector);
                return certInfo[StringTable.StringTable.GetString2(1994578)].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1994598) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1994268) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Ignores field and returns a fixed string-table value. Only the string lookup can fail
        /// here.
        /// </summary>
        public override String GetCertDN(String field)
        {
            try
            {
                return StringTable.StringTable.GetString2(1994638);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1995002) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1994268) + ex.StackTrace);
                return "";
            }
        }
        public override String GetCertConext()
        {
            try
            {
                // Reads the signing certificate; GetCertEncrypt reads the same key from the
                // encryption certificate.
                FetchCertInfo(SignCertSelector);
                return certInfo[StringTable.StringTable.GetString2(1995042)].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1995060) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1994268) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// signType is unused. The PIN, once entered, is reused for later calls until an error
        /// status clears it. The COM call receives appCode, containerId, the PIN and data, in that
        /// order.
        /// </summary>
        public override String SignData(String data, Int16 signType)
        {
            try
            {
                JObject response;
                if (userPin == "")
                {
                    PinDialogs.PinDialog pinDialog;
                    pinDialog = new PinDialogs.PinDialog();
                    pinDialog.ShowDialog();
                    userPin = pinDialog.GetPin();
                }
                response = JObject.Parse(signComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1995102), BindingFlags.InvokeMethod, null, signComObject, new Object[] { appCode, containerId, userPin, data }).ToString());
                // The status field is compared against four error values. The first two show a
                // message that embeds another response field; the others show fixed messages.
                // Every error branch clears the cached PIN and returns "". If the status key is
                // missing, ToString on null throws and the catch returns "".
                if (response[StringTable.StringTable.GetString2(1995118)].ToString() == StringTable.StringTable.GetString2(1995136) || response[StringTable.StringTable.GetString2(1995118)].ToString() == StringTable.StringTable.GetString2(1995160))
                {
                    MessageBox.Show(StringTable.StringTable.GetString2(1995184) + response[StringTable.StringTable.GetString2(1995216)].ToString() + StringTable.StringTable.GetString2(1995234));
                    userPin = "";
                    return "";
                }
                else if (response[StringTable.StringTable.GetString2(1995118)].ToString() == StringTable.StringTable.GetString2(1995252))
                {
                    MessageBox.Show(StringTable.StringTable.GetString2(1995276));
                    userPin = "";
                    return "";
                }
                else if (response[StringTable.StringTable.GetString2(1995118)].ToString() == StringTable.StringTable.GetString2(1995306))
                {
                    MessageBox.Show(StringTable.StringTable.GetString2(1995330));
                    userPin = "";
                    return "";
                }
                // Any other status, including unrecognised ones, falls through to return this
                // field as the result.
                return response[StringTable.StringTable.GetString2(1995358)].ToString();


            }
            catch (Exception ex)
            {
                // The input data is appended to the logged error.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1995376) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1994268) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }

        }
        /// <summary>
        /// Only data and signature reach the component. cert, extra and the three options are
        /// unused, and the check runs against the stored containerId. When the status equals the
        /// compared value, a different string-table value is returned. Every other status, and any
        /// exception, returns the compared value itself.
        /// </summary>
        public override String DataVerify(String data, String cert, String signature, Int16 option1, String extra, Int16 option2, Int16 option3)
        {
            try
            {
                var response = JObject.Parse(signComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1995402), BindingFlags.InvokeMethod, null, signComObject, new Object[] { appCode, containerId, data, signature }).ToString());
                if (response[StringTable.StringTable.GetString2(1995118)].ToString() == StringTable.StringTable.GetString2(69826))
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
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1995430) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1994268) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signature);
                return StringTable.StringTable.GetString2(69826);
            }
        }
        /// <summary>
        /// Performs no check and returns the same value DataVerify returns on a non-matching status
        /// or failure.
        /// </summary>
        public override String DataVerifyOnServer(String data, String cert, String signature)
        {
            return StringTable.StringTable.GetString2(69826);
        }

        public override String GetCertEncrypt()
        {
            try
            {
                FetchCertInfo(EncryptCertSelector);
                return certInfo[StringTable.StringTable.GetString2(1995042)].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1995456) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1994268) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Takes one of two paths to a certificate, then encrypts sessionKey with it through the
        /// COM component. Both paths return the response's result field, or "" after logging.
        /// </summary>
        public override String GetEncryptSK(String sessionKey, String certFile)
        {
            if (File.Exists(certFile))
            {
                ShowLog(StringTable.StringTable.GetString2(1995498));
                // Four string-table substrings are stripped so that only Base64 text is left for
                // Convert.FromBase64String. Invalid Base64 throws FormatException inside the try.
                String certText = File.ReadAllText(certFile).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    byte[] certBytes = Convert.FromBase64String(certText);
                    // The output path is a fixed string-table value, relative paths resolving
                    // against the process working directory. FileMode.Create truncates any
                    // existing file there, so every call writes to the same file.
                    FileStream certStream = new FileStream(StringTable.StringTable.GetString2(1995530), FileMode.Create);
                    certStream.Write(certBytes, 0, certBytes.Length);
                    certStream.Flush();
                    certStream.Close();
                    // The component loads the certificate from the file just written, so the
                    // stream must be flushed and closed before this call.
                    JObject response = JObject.Parse(signComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1995548), BindingFlags.InvokeMethod, null, signComObject, new Object[] { StringTable.StringTable.GetString2(1995530) }).ToString());
                    // The certificate content is taken from the same key the device branch reads
                    // from certInfo, then passed with sessionKey to the encryption method.
                    response = JObject.Parse(signComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1995578), BindingFlags.InvokeMethod, null, signComObject, new Object[] { response[StringTable.StringTable.GetString2(1995600)].ToString(), sessionKey }).ToString());
                    String encryptedKey = response[StringTable.StringTable.GetString2(1995358)].ToString();
                    return encryptedKey;
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1995616) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1994268) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                // No file at certFile: the encryption certificate is read from the device through
                // FetchCertInfo instead.
                ShowLog(StringTable.StringTable.GetString2(1995650));
                try
                {
                    FetchCertInfo(EncryptCertSelector);
                    String certContent = certInfo[StringTable.StringTable.GetString2(1995600)].ToString();
                    JObject response = JObject.Parse(signComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1995578), BindingFlags.InvokeMethod, null, signComObject, new Object[] { certContent, sessionKey }).ToString());
                    String encryptedKey = response[StringTable.StringTable.GetString2(1995358)].ToString();
                    return encryptedKey;
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1995682) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1994268) + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Mirrors SignData's PIN prompt and status handling against a different COM method. Here
        /// the PIN follows encryptedKey in the argument list, and the result is read from a
        /// different field.
        /// </summary>
        public override String GetDecryptSK(String encryptedKey)
        {
            try
            {
                JObject response;
                if (userPin == "")
                {
                    PinDialogs.PinDialog pinDialog;
                    pinDialog = new PinDialogs.PinDialog();
                    pinDialog.ShowDialog();
                    userPin = pinDialog.GetPin();
                }

                response = JObject.Parse(signComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(371292), BindingFlags.InvokeMethod, null, signComObject, new Object[] { appCode, containerId, encryptedKey, userPin }).ToString());
                if (response[StringTable.StringTable.GetString2(1995118)].ToString() == StringTable.StringTable.GetString2(1995136) || response[StringTable.StringTable.GetString2(1995118)].ToString() == StringTable.StringTable.GetString2(1995160))
                {
                    MessageBox.Show(StringTable.StringTable.GetString2(1995184) + response[StringTable.StringTable.GetString2(1995216)].ToString() + StringTable.StringTable.GetString2(1995234));
                    userPin = "";
                    return "";
                }
                else if (response[StringTable.StringTable.GetString2(1995118)].ToString() == StringTable.StringTable.GetString2(1995252))
                {
                    MessageBox.Show(StringTable.StringTable.GetString2(1995276));
                    userPin = "";
                    return "";
                }
                else if (response[StringTable.StringTable.GetString2(1995118)].ToString() == StringTable.StringTable.GetString2(1995306))
                {
                    MessageBox.Show(StringTable.StringTable.GetString2(1995330));
                    userPin = "";
                    return "";
                }
                // Read only when none of the three error statuses matched; a missing key throws
                // and returns "".
                return response[StringTable.StringTable.GetString2(1995716)].ToString();


            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1995734) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1994268) + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Assembles client script from string-table lines. basePath is filled only inside an
        /// ASP.NET request (HttpContext.Current non-null); otherwise it stays "" and is still
        /// spliced into the script. The current millisecond, 0 to 999, is inserted between two
        /// table strings.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            String basePath = "";
            if (HttpContext.Current != null)
            {
                basePath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(143346);
            }
            StringBuilder script = new StringBuilder();
            // UseCustomLayOut is inherited. Both branches share their first two and last six lines
            // and differ in the middle lines and in the template around basePath.
            if (UseCustomLayOut)
            {//调用自定义布局
                script.AppendLine(StringTable.StringTable.GetString2(1995764));

                script.AppendLine(StringTable.StringTable.GetString2(1996048));

                script.AppendLine(StringTable.StringTable.GetString2(1996532));

                script.AppendLine(StringTable.StringTable.GetString2(1996950));

                script.AppendLine(StringTable.StringTable.GetString2(1997250));

                script.AppendLine(StringTable.StringTable.GetString2(1997730));

                script.AppendLine(StringTable.StringTable.GetString2(1998006));

                script.AppendLine(StringTable.StringTable.GetString2(1998278));

                script.AppendLine(StringTable.StringTable.GetString2(1998510));

                script.AppendLine(StringTable.StringTable.GetString2(1998820));


                script.AppendLine(StringTable.StringTable.GetString2(1999104));

                script.AppendLine(StringTable.StringTable.GetString2(1999396) + basePath + StringTable.StringTable.GetString2(1999526));

                script.AppendLine(StringTable.StringTable.GetString2(2000806));

                script.AppendLine(StringTable.StringTable.GetString2(2001292));

                script.AppendLine(StringTable.StringTable.GetString2(2001804) + basePath + StringTable.StringTable.GetString2(2001936));

                script.AppendLine(StringTable.StringTable.GetString2(2003452));

                script.AppendLine(StringTable.StringTable.GetString2(2004828));

                script.AppendLine(StringTable.StringTable.GetString2(2005292));
            }
            else
            {//默认布局

                script.AppendLine(StringTable.StringTable.GetString2(1995764));

                script.AppendLine(StringTable.StringTable.GetString2(1996048));

                script.AppendLine(StringTable.StringTable.GetString2(2005410));

                script.AppendLine(StringTable.StringTable.GetString2(2005860));

                script.AppendLine(StringTable.StringTable.GetString2(2006242));

                script.AppendLine(StringTable.StringTable.GetString2(2006764));

                script.AppendLine(StringTable.StringTable.GetString2(2007136));

                script.AppendLine(StringTable.StringTable.GetString2(2007504));

                script.AppendLine(StringTable.StringTable.GetString2(2007828));

                script.AppendLine(StringTable.StringTable.GetString2(2008218));

                script.AppendLine(StringTable.StringTable.GetString2(2008578));

                script.AppendLine(StringTable.StringTable.GetString2(2008952) + basePath + StringTable.StringTable.GetString2(2009150));


                script.AppendLine(StringTable.StringTable.GetString2(2000806));

                script.AppendLine(StringTable.StringTable.GetString2(2001292));

                script.AppendLine(StringTable.StringTable.GetString2(2001804) + basePath + StringTable.StringTable.GetString2(2001936));

                script.AppendLine(StringTable.StringTable.GetString2(2003452));

                script.AppendLine(StringTable.StringTable.GetString2(2004828));

                script.AppendLine(StringTable.StringTable.GetString2(2005292));
            }

            return script;
        }

        /// <summary>
        /// Returns two fixed markup lines from the string table.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder objectMarkup = new StringBuilder();
            objectMarkup.AppendLine(StringTable.StringTable.GetString2(2010510));
            objectMarkup.AppendLine(StringTable.StringTable.GetString2(369008));
            return objectMarkup;
        }

        public override string EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Accepts any pin without touching userPin. The PIN is actually checked by the component
        /// inside SignData and GetDecryptSK, through the status they inspect.
        /// </summary>
        public override Int32 CheckUserPin(string pin)
        {
            return 1;
        }

        /// <summary>
        /// Reads the key serial through a separate ActiveX wrapper, not signComObject. The control
        /// is added to a new Form between BeginInit and EndInit before its methods are called.
        /// WebShowInternalMsg is called with false before WebGetKeySn.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxiSignaturePortalLib.AxiSignaturePortal axiSignaturePortal1 = null;
            try
            {
                axiSignaturePortal1 = new AxiSignaturePortalLib.AxiSignaturePortal();
                ((System.ComponentModel.ISupportInitialize)(axiSignaturePortal1)).BeginInit();
                Form f1 = new Form();
                f1.Controls.Add(axiSignaturePortal1);
                ((System.ComponentModel.ISupportInitialize)(axiSignaturePortal1)).EndInit();
                axiSignaturePortal1.WebShowInternalMsg(false);
                return axiSignaturePortal1.WebGetKeySn();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2010722) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1994268) + ex.StackTrace);
                // throw ex restarts the exception's stack trace at this method, so the original
                // location survives only in the log entry written just above.
                throw ex;
            }
            finally
            {
                // Runs on success and on failure, so the control is disposed either way.
                if (axiSignaturePortal1 != null)
                {
                    axiSignaturePortal1.Dispose();
                }
            }
        }

        public override Int32 GetCerType()
        {
            return 2;
        }
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with three string-table key/value pairs is built on every call.
            return new Dictionary<string, string>()
				{
					{StringTable.StringTable.GetString2(122908),StringTable.StringTable.GetString2(122920)},
					{StringTable.StringTable.GetString2(122932),StringTable.StringTable.GetString2(2010762)},
					{StringTable.StringTable.GetString2(125756),StringTable.StringTable.GetString2(2012550)}
				};

        }
        public override bool IsCheckOverdue()
        {
            //检测是否过期
            return true;
        }
        public override bool NeedRootCheck()
        {
            //检测是否root/越狱
            return false;
        }

        /// <summary>
        /// Seeds the fields that the "" comparisons depend on. containerId stays "" until CertInit,
        /// and userPin starts "" so the first sign or decrypt call prompts.
        /// </summary>
        public CertSignProvider()
        {
            appCode = StringTable.StringTable.GetString2(1994404);
            containerId = "";
            userPin = "";
            progIds = new String[] {
                StringTable.StringTable.GetString2(554286),
                StringTable.StringTable.GetString2(299186)
            };
        }

        /// <summary>
        /// Runs before first use of the class and sets the selectors that FetchCertInfo callers
        /// pass: 1 for signing, 2 for encryption.
        /// </summary>
        static CertSignProvider() {
            SignCertSelector = 1;
            EncryptCertSelector = 2;
        }
    }
}
