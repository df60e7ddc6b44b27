/*
 * Adapts a COM component, created from a CLSID, to the NorvoBex.CommonCA contract, so callers can
 * initialise a device, read certificate fields, sign, verify, and wrap or unwrap keys through one
 * interface. CAInit creates the component and stores it in _caObject. The certificate, signing,
 * verification and key methods then call it by member name through late-bound InvokeMember, so
 * CAInit must run first; only DataVerifyOnServer creates the object itself when it is missing.
 * CertInit and SignData share the _isReady flag, and CertInit and GetEncryptSK share the
 * _deviceInfo cache. Failures inside the try blocks are logged with message and stack trace and
 * turned into 0, an empty string or a fixed table string, while the remaining members return
 * constants or fixed text.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace CertificateAuthorityClient5
{
    /// <summary>
    /// Overrides that do not touch the component return the same value on every call, whatever the
    /// instance state.
    /// </summary>
    internal class ComCertificateAuthority : NorvoBex.CommonCA
    {
        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into it changes what
        /// later callers receive.
        /// </summary>
        private string[] _progIds;
        /// <summary>
        /// Created by CAInit, or on demand by DataVerifyOnServer, and cleared by CAClose; while it
        /// is null, the methods that use it throw NullReferenceException inside their try blocks
        /// and report failure instead.
        /// </summary>
        private object _caObject;
        /// <summary>
        /// Once true this stays true until CAClose; while false, CertInit and SignData ask the
        /// component again on every call.
        /// </summary>
        private bool _isReady;
        /// <summary>
        /// Caches the text returned by one component call, and empty means not yet fetched.
        /// CertInit and GetEncryptSK refill it only while it is empty, so an empty reply makes the
        /// next call ask again. CAClose does not reset it, so the value survives a close and a
        /// reopen.
        /// </summary>
        private string _deviceInfo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ComCertificateAuthority()
        {
            _progIds = new string[] { "", "" };
            _deviceInfo = "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Constant result that no argument or state of the instance affects.
            int type = 113;

            return type;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return _progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int i32CaType)
        {
            try
            {
                // new Guid throws FormatException if the table text is not a GUID.
                // GetTypeFromCLSID resolves the COM class, and CreateInstance starts it. Any
                // failure goes to the catch, which makes CAInit return 0 and leaves _caObject as
                // it was, because the assignment is not reached.
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(178300)));
                _caObject = Activator.CreateInstance(type);
            }
            catch (System.Exception ex)
            {
                // Each catch in this class logs this shape: a label, the message, a new line, a
                // second label and the stack trace, with some adding argument values at the end.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1085964) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1086000) + ex.StackTrace);
                return 0;
            }

            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Dropping the reference and clearing _isReady makes the next CertInit or SignData ask
            // the component again; _deviceInfo is kept.
            _caObject = null;
            _isReady = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int i32CaType, string devicename, string Pin)
        {
            try
            {
                // The reply is not stored, but ToString still runs on it, so a null reply throws
                // and CertInit returns 0.
                _caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(178432), BindingFlags.InvokeMethod, null, _caObject, new object[] { StringTable.StringTable.GetString2(884852) }).ToString();

                if (_isReady == false)
                {
                    // Convert.ToBoolean accepts a boxed bool or text such as "True"; a reply it
                    // cannot convert, such as "1", throws and CertInit returns 0.
                    _isReady = Convert.ToBoolean(_caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, _caObject, new object[] { "", "", "" }));
                }

                if (string.IsNullOrEmpty(_deviceInfo))
                {
                    // A null reply throws on ToString, which makes CertInit fail even though
                    // _isReady may already be true.
                    _deviceInfo = _caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, _caObject, new object[] { "", "", "" }).ToString();
                }
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1086032) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1086000) + ex.StackTrace);
                return 0;
            }

            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // The four certificate getters call the same component member and differ only in
                // the single selector argument. A null reply throws on ToString and is reported as
                // "".
                return _caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, _caObject, new object[] { StringTable.StringTable.GetString2(81956) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1086068) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1086000) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Takes the text between the first and second '@': "x@y" gives "y" and "a@b@c"
                // gives "b". A reply without '@' makes index 1 out of range, which the catch turns
                // into "".
                return _caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, _caObject, new object[] { StringTable.StringTable.GetString2(94336) }).ToString().Split('@')[1];
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1086108) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1086000) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // The component's text is returned as is, with no date parsing, so its format is
                // whatever the component produces.
                return _caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, _caObject, new object[] { StringTable.StringTable.GetString2(169374) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1086150) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1086000) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string sMag)
        {
            try
            {
                return _caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, _caObject, new object[] { StringTable.StringTable.GetString2(94454) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1086194) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1086000) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                return _caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, _caObject, new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1086238) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1086000) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string sPlainText, short iSignFlag)
        {
            try
            {
                // This is the same lazy readiness check as in CertInit, so SignData runs without a
                // prior CertInit as long as CAInit created the component.
                if (_isReady == false)
                {
                    _isReady = Convert.ToBoolean(_caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, _caObject, new object[] { "", "", "" }));
                }

                // Passes the plain text, a fixed table string and false to the signing member, and
                // returns its reply as text.
                return _caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94574), BindingFlags.InvokeMethod, null, _caObject, new object[] { sPlainText, StringTable.StringTable.GetString2(94602), false }).ToString();
            }
            catch (Exception ex)
            {
                // On failure, the log ends with the plain text that was to be signed, after a
                // label.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1086284) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1086000) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + sPlainText);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string sCertSN, string sMagCert, string sPlainText, Int16 iSignFlag, string sSignValue, short iCertFlag, short iSignType)
        {
            try
            {
                // Passes the plain text, a fixed table string and sCertSN. A true reply maps to
                // the table string at 11324, and false or any exception maps to the one at 69826.
                // Callers therefore compare against these strings rather than a bool.
                if (Convert.ToBoolean(_caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169562), BindingFlags.InvokeMethod, null, _caObject, new object[] { sPlainText, StringTable.StringTable.GetString2(169840), sCertSN })))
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
                // The log adds sCertSN, sMagCert and the plain text, each after its own label.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1086314) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1086000) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + sCertSN + StringTable.StringTable.GetString2(94774) + sMagCert + StringTable.StringTable.GetString2(94796) + sPlainText);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string sCert, string Signvalue, string PlainText)
        {
            try
            {
                // Creates the component with the same CLSID as CAInit, so this method works
                // without CAInit. The new object stays in _caObject and is reused by later calls
                // until CAClose.
                if (_caObject == null)
                {
                    Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(178300)));
                    _caObject = Activator.CreateInstance(type);
                }
                // Uses the same member and argument order as DataVerify, with sCert last. Here a
                // true reply yields the table string at 69826 and false yields 11324, and the
                // catch also returns 11324.
                if (Convert.ToBoolean(_caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169562), BindingFlags.InvokeMethod, null, _caObject, new object[] { PlainText, StringTable.StringTable.GetString2(169840), sCert })))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                else
                {
                    return StringTable.StringTable.GetString2(11324);
                }
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1086344) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1086000) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Calls a different member from the getters, passing the same selector string as
                // GetCertConext.
                return _caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, _caObject, new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1086380) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1086000) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sSymPass, string SKPath)
        {
            string result = "";

            // Chooses between two component calls. With a file at SKPath, its cleaned contents are
            // sent along with sSymPass; without one, only sSymPass is sent. File.Exists returns
            // false for null, empty or unreachable paths, so those take the second branch.
            if (System.IO.File.Exists(SKPath))
            {
                ShowLog(StringTable.StringTable.GetString2(178856));

                // The read and the Replace calls run outside the try, so an I/O error, or a file
                // removed between Exists and ReadAllText, propagates to the caller instead of
                // yielding "". Each Replace removes every occurrence of its table string from the
                // whole text.
                string erc_data = System.IO.File.ReadAllText(SKPath)
                        .Replace(StringTable.StringTable.GetString2(82702), "")
                        .Replace(StringTable.StringTable.GetString2(82760), "");

                erc_data = erc_data.Replace(StringTable.StringTable.GetString2(80340), "");
                erc_data = erc_data.Replace(StringTable.StringTable.GetString2(80346), "");

                try
                {
                    // Fills the device cache as CertInit does; the cached value is not an argument
                    // of the call below.
                    if (string.IsNullOrEmpty(_deviceInfo))
                    {
                        _deviceInfo = _caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, _caObject, new object[] { "", "", "" }).ToString();
                    }
                    // Passes the cleaned text, the same fixed string used by verification and
                    // decryption, sSymPass, and a second fixed string.
                    result = _caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169776), BindingFlags.InvokeMethod, null, _caObject, new object[] { erc_data, StringTable.StringTable.GetString2(169840), sSymPass, StringTable.StringTable.GetString2(95072) }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1086426) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1086000) + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(178918));

                try
                {
                    if (string.IsNullOrEmpty(_deviceInfo))
                    {
                        _deviceInfo = _caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, _caObject, new object[] { "", "", "" }).ToString();
                    }
                    // Uses the same trailing fixed string as the file branch, but sends only
                    // sSymPass.
                    result = _caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, _caObject, new object[] { sSymPass, StringTable.StringTable.GetString2(95072) }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1086464) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1086000) + ex.StackTrace);
                    result = "";
                }
            }

            // Holds "" after any caught failure; otherwise it holds the component's reply.
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string sCipherText)
        {
            try
            {
                // Sends the cipher text with the same fixed string used in verification and key
                // wrapping; a null reply or missing component yields "" after logging.
                return _caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95170), BindingFlags.InvokeMethod, null, _caObject, new object[] { sCipherText, StringTable.StringTable.GetString2(169840) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1086502) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1086000) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {

            // The output is the lines in append order, each followed by Environment.NewLine.
            StringBuilder sb = new StringBuilder();


                // Both branches append 22 lines. They share the first four, the thirteenth and the
                // last eight, and differ only in the lines between, so a change to a shared line
                // must be made in both branches.
                if (UseCustomLayOut == false)
                {
                    sb.AppendLine(StringTable.StringTable.GetString2(169996));
                    sb.AppendLine(StringTable.StringTable.GetString2(170066));
                    sb.AppendLine(StringTable.StringTable.GetString2(170316));
                    sb.AppendLine(StringTable.StringTable.GetString2(1086536));
                    sb.AppendLine(StringTable.StringTable.GetString2(347686));
                    sb.AppendLine(StringTable.StringTable.GetString2(348090));
                    sb.AppendLine(StringTable.StringTable.GetString2(419396));
                    sb.AppendLine(StringTable.StringTable.GetString2(419796));
                    sb.AppendLine(StringTable.StringTable.GetString2(1088118));
                    sb.AppendLine(StringTable.StringTable.GetString2(1088478));
                    sb.AppendLine(StringTable.StringTable.GetString2(1088762));
                    sb.AppendLine(StringTable.StringTable.GetString2(421200));
                    sb.AppendLine(StringTable.StringTable.GetString2(99328));
                    sb.AppendLine(StringTable.StringTable.GetString2(421596));
                    sb.AppendLine(StringTable.StringTable.GetString2(418646));
                    sb.AppendLine(StringTable.StringTable.GetString2(100616));
                    sb.AppendLine(StringTable.StringTable.GetString2(1087186));
                    sb.AppendLine(StringTable.StringTable.GetString2(101508));
                    sb.AppendLine(StringTable.StringTable.GetString2(419038));
                    sb.AppendLine(StringTable.StringTable.GetString2(102236));
                    sb.AppendLine(StringTable.StringTable.GetString2(1087586));
                    sb.AppendLine(StringTable.StringTable.GetString2(1087926));
                }
                else
                {
                    sb.AppendLine(StringTable.StringTable.GetString2(169996));
                    sb.AppendLine(StringTable.StringTable.GetString2(170066));
                    sb.AppendLine(StringTable.StringTable.GetString2(170316));
                    sb.AppendLine(StringTable.StringTable.GetString2(1086536));
                    sb.AppendLine(StringTable.StringTable.GetString2(416668));
                    sb.AppendLine(StringTable.StringTable.GetString2(416992));
                    sb.AppendLine(StringTable.StringTable.GetString2(417358));
                    sb.AppendLine(StringTable.StringTable.GetString2(417658));
                    sb.AppendLine(StringTable.StringTable.GetString2(545212));
                    sb.AppendLine(StringTable.StringTable.GetString2(172144));
                    sb.AppendLine(StringTable.StringTable.GetString2(1086920));
                    sb.AppendLine(StringTable.StringTable.GetString2(417988));
                    sb.AppendLine(StringTable.StringTable.GetString2(99328));
                    sb.AppendLine(StringTable.StringTable.GetString2(418298));
                    sb.AppendLine(StringTable.StringTable.GetString2(418646));
                    sb.AppendLine(StringTable.StringTable.GetString2(100616));
                    sb.AppendLine(StringTable.StringTable.GetString2(1087186));
                    sb.AppendLine(StringTable.StringTable.GetString2(101508));
                    sb.AppendLine(StringTable.StringTable.GetString2(419038));
                    sb.AppendLine(StringTable.StringTable.GetString2(102236));
                    sb.AppendLine(StringTable.StringTable.GetString2(1087586));
                    sb.AppendLine(StringTable.StringTable.GetString2(1087926));
                }

            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Two fixed lines, in this order, regardless of layout or component state.
            sb.AppendLine(StringTable.StringTable.GetString2(422094));
            sb.AppendLine(StringTable.StringTable.GetString2(113762));
            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Always empty, whether or not the component was created.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // A new empty builder on each call, so callers can append to it without affecting
            // others.
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string UserPin)
        {
            // Returns 2 for any UserPin, including null; the PIN never reaches the component.
            return 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, so callers may modify it freely. The
            // collection initializer uses Add, so two equal keys would throw ArgumentException.
            return new Dictionary<string, string>
            {
                {StringTable.StringTable.GetString2(122908),StringTable.StringTable.GetString2(122920)},
                {StringTable.StringTable.GetString2(122932),StringTable.StringTable.GetString2(1089112)},
                {StringTable.StringTable.GetString2(125756),StringTable.StringTable.GetString2(1092268)},
            };
        }
    }
}
