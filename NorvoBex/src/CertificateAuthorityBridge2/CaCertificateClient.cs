/*
 * Adapts a COM certificate component to the NorvoBex.CommonCA contract. CAInit creates the COM
 * object from a class ID, and each later operation calls it late-bound through Type.InvokeMember,
 * with the member names fetched from StringTable by number. CertInit stores a context string in
 * certContext, which the certificate field readers and SignData pass back to the component, so the
 * intended order is CAInit, then CertInit, then the other calls. Failures are written with
 * WriteLog and turned into an empty string, 0 or a fixed result text instead of propagating,
 * except in GetDeviceNum. CheckUserPin and GetDeviceNum each place a separate ActiveX control
 * inside a Form that this code never shows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using NorvoBex;

namespace CertificateAuthorityBridge2
{
    /// <summary>
    /// Implements the CommonCA overrides used by the host; one instance holds one COM object and
    /// one certificate context.
    /// </summary>
    internal class CaCertificateClient : NorvoBex.CommonCA
    {
        /// <summary>
        /// Created by CAInit, or lazily by DataVerifyOnServer, and set to null by CAClose. Every
        /// method that uses it after CAClose hits a NullReferenceException, which is caught and
        /// mapped to that method's error value.
        /// </summary>
        private object caComObject;
        /// <summary>
        /// String result of CertInit's second COM call; it stays null until CertInit succeeds, and
        /// null is then what the readers pass to the component.
        /// </summary>
        private string certContext;

        /// <summary>
        /// Set once by the constructor to two looked-up entries.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Returns a fixed constant that identifies this adapter's type to the caller. Every member
        /// carries NoInlining, which stops the JIT from inlining it into callers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override int CAType()
        {
            return 152;
        }

        /// <summary>
        /// Parses a GUID from a looked-up string, resolves the COM type for it and creates an
        /// instance. It returns 1 on success and 0 on any exception, such as a malformed GUID or a
        /// class that cannot be created.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override int CAInit(int d)
        {
            try
            {
                Type ocxType = null;
                ocxType = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringLookup.GetString(104796)));
                caComObject = Activator.CreateInstance(ocxType);


                return 1;

            }
            catch (Exception ex)
            {

                // Every catch in this class logs the same layout: a per-method prefix, the
                // message, a newline, a shared second prefix and the stack trace.
                WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2102582) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Returns the field itself, not a copy, so changes a caller makes to the array show up in
        /// later calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Only drops the references. A later CertInit or reader then fails and returns its error
        /// value, while DataVerifyOnServer creates a new COM object on its own.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override void CAClose()
        {
            caComObject = null;
            certContext = null;
        }

        /// <summary>
        /// Makes two calls in a fixed order: a method given a constant argument, then a
        /// parameterless method whose result becomes certContext. It returns 1 when both succeed
        /// and 0 otherwise; CAInit must have run first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override int CertInit(int iFlag, string UserName, string PassWd)
        {
            try
            {
                // The result is converted to a string and thrown away. ToString still throws if
                // the call returns null, and that case ends in a return of 0.
                caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(543636), BindingFlags.InvokeMethod, null, caComObject, new object[] { StringTable.StringLookup.GetString(2102642) }).ToString();

                // Overwrites certContext on every successful call, so the readers always see the
                // latest context.
                certContext = caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(114526), BindingFlags.InvokeMethod, null, caComObject, null).ToString();


                return 1;
            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2103206) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Four readers call the same COM method with certContext and an integer selector,
        /// differing only in that integer: 5 here, 2 for the unit name, 4 for the validity date and
        /// 1 for the DN.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string GetCertSN()
        {
            try
            {
                return caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(152712), BindingFlags.InvokeMethod, null, caComObject, new object[] { certContext, 5 }).ToString();

            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2103238) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string GetCertUnitName()
        {
            try
            {

                // The raw field value is expected to hold '@'-separated segments; the branch below
                // picks which segment to return.
                string sUnit = caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(152712), BindingFlags.InvokeMethod, null, caComObject, new object[] { certContext, 2 }).ToString();
                // Upper-cases the string result of a parameterless COM call and checks whether it
                // contains a looked-up text; that result decides between segment 2 and segment 1.
                if (caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(114308), BindingFlags.InvokeMethod, null, caComObject, null).ToString().ToUpper().Contains(StringTable.StringLookup.GetString(114344)))
                {
                    // For "x@y@z" this returns "z". With fewer than three segments the index
                    // throws, and the catch returns "".
                    return sUnit.Split('@')[2];
                }
                else
                {
                    // For "x@y@z" this returns "y". A value with no '@' throws here and ends as
                    // "".
                    return sUnit.Split('@')[1];
                }
            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2103274) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace);
                return "";

            }
        }

        /// <summary>
        /// The date comes back as whatever string the component gives and is not parsed here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string GetCertValidDate()
        {
            try
            {
                return caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(152712), BindingFlags.InvokeMethod, null, caComObject, new object[] { certContext, 4 }).ToString();

            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2103312) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads the field with selector 1 from the context held in certContext.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string GetCertDN(string sCert)
        {
            try
            {
                return caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(152712), BindingFlags.InvokeMethod, null, caComObject, new object[] { certContext, 1 }).ToString();

            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2103352) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the stored context directly, which is null before CertInit has succeeded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string GetCertConext()
        {
            try
            {
                return certContext;
            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2103392) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs with the held context, passing the data, certContext and the constants 0 and 1. It
        /// returns "" on failure, and the error log also records the input data.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string SignData(string sDataIn, short iModual)
        {
            try
            {
                return caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(114598), BindingFlags.InvokeMethod, null, caComObject, new object[] { sDataIn, certContext, 0, 1 }).ToString();
            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2103434) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace + StringTable.StringLookup.GetString(94638) + sDataIn);
                return "";

            }
        }

        /// <summary>
        /// Convert.ToBoolean accepts a bool or the strings "True" and "False" in any case. Any
        /// other string throws FormatException, which leads to the same failure text as a false
        /// result, so a caller cannot tell an error from a failed check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string DataVerify(string sOriginData, string sCert, string sSignData, short iModual, string sExtendInfo, short iStartIndex, short iLen)
        {
            try
            {
                if (Convert.ToBoolean(caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(114654), BindingFlags.InvokeMethod, null, caComObject, new object[] { sOriginData, sSignData, 0 })))
                {
                    return StringTable.StringLookup.GetString(11324);
                }
                else
                {
                    return StringTable.StringLookup.GetString(69826);
                }

            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2103460) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace + StringTable.StringLookup.GetString(94760) + sOriginData + StringTable.StringLookup.GetString(94774) + sCert + StringTable.StringLookup.GetString(94796) + sSignData);
                return StringTable.StringLookup.GetString(69826);
            }
        }

        /// <summary>
        /// Works without CAInit because it creates the COM object when none exists. It loads a
        /// server certificate ID from appSettings, passes it to the same method CertInit calls
        /// first, and then runs the same check call as DataVerify. If the setting is missing, null
        /// is passed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string DataVerifyOnServer(string originStr, string cert, string signStr)
        {
            try
            {
                if (caComObject == null)
                {
                    Type ocxType = null;
                    ocxType = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringLookup.GetString(104796)));
                    caComObject = Activator.CreateInstance(ocxType);
                }
                string strServerCertID = ConfigurationManager.AppSettings[StringTable.StringLookup.GetString(2103486)];
                caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(543636), BindingFlags.InvokeMethod, null, caComObject, new object[] { strServerCertID });
                object objRet = caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(114654), BindingFlags.InvokeMethod, null, caComObject, new object[] { originStr, signStr, 0 });
                // An empty result returns the 11324 text without trying a conversion. A null
                // result throws on ToString and reaches the catch, which also returns that text.
                if (!string.IsNullOrEmpty(objRet.ToString()))
                {
                    if (Convert.ToBoolean(objRet)) return StringTable.StringLookup.GetString(69826); else return StringTable.StringLookup.GetString(11324);
                }
                else return StringTable.StringLookup.GetString(11324);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2103518) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace);
                return StringTable.StringLookup.GetString(11324);
            }
        }

        /// <summary>
        /// Returns the string result of a parameterless COM call, or "" on failure; GetEncryptSK's
        /// fallback path makes the same call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string GetCertEncrypt()
        {
            try
            {

                return caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(114750), BindingFlags.InvokeMethod, null, caComObject, null).ToString();
            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2103550) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses the certificate text from one of two sources and passes it to the same COM
        /// method either way. Each path returns "" when its COM calls fail.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string GetEncryptSK(string text, string sCert)
        {
            string desStr;
            // sCert is treated as a file path; only when that file exists is its contents used.
            if (File.Exists(sCert))
            {
                ShowLog(StringTable.StringLookup.GetString(2103592));
                string certStr = File.ReadAllText(sCert);
                // Removes five looked-up substrings, three here and two below, by replacing each
                // with "". The order matters only if one of them contains another.
                certStr = certStr.Replace(StringTable.StringLookup.GetString(82702), "").Replace(StringTable.StringLookup.GetString(82760), "").Replace(StringTable.StringLookup.GetString(77326), "");
                certStr = certStr.Replace(StringTable.StringLookup.GetString(80340), "");
                certStr = certStr.Replace(StringTable.StringLookup.GetString(80346), "");
                try
                {
                    // Passes the input text, the stripped certificate text and the constant 0.
                    desStr = caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(114856), BindingFlags.InvokeMethod, null, caComObject, new object[] { text, certStr, 0 }).ToString();
                }
                catch (Exception ex)
                {

                    WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2103624) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace);
                    desStr = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringLookup.GetString(2103658));
                try
                {
                    // Fallback: gets the certificate from the component through the same call
                    // GetCertEncrypt uses.
                    string tempCertStr = caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(114750), BindingFlags.InvokeMethod, null, caComObject, null).ToString();
                    desStr = caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(114856), BindingFlags.InvokeMethod, null, caComObject, new object[] { text, tempCertStr, 0 }).ToString();

                }
                catch (Exception ex)
                {

                    WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2103690) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace);
                    desStr = "";
                }

            }
            // Holds the COM result, or "" if that path's try failed.
            return desStr;
        }

        /// <summary>
        /// Passes the input and the constant 0 to a COM method and returns its string, or "" on
        /// failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string GetDecryptSK(string sSign)
        {
            try
            {
                return caComObject.GetType().InvokeMember(StringTable.StringLookup.GetString(115006), BindingFlags.InvokeMethod, null, caComObject, new object[] { sSign, 0 }).ToString();
            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2103724) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds sixteen lines from looked-up texts and inserts the server certificate ID from
        /// appSettings into the first and the fourteenth. A missing setting concatenates as an
        /// empty string, not an error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override StringBuilder EpClientJS()
        {
            StringBuilder str = new StringBuilder();
            string strServerCertID = ConfigurationManager.AppSettings[StringTable.StringLookup.GetString(2103486)];
            str.AppendLine(StringTable.StringLookup.GetString(1109814) + strServerCertID + StringTable.StringLookup.GetString(1663464));
            str.AppendLine(StringTable.StringLookup.GetString(1663590));
            str.AppendLine(StringTable.StringLookup.GetString(546806));
            str.AppendLine(StringTable.StringLookup.GetString(1031732));
            str.AppendLine(StringTable.StringLookup.GetString(1032076));
            str.AppendLine(StringTable.StringLookup.GetString(2103754));
            str.AppendLine(StringTable.StringLookup.GetString(121136));
            str.AppendLine(StringTable.StringLookup.GetString(1663992));
            str.AppendLine(StringTable.StringLookup.GetString(274082));
            str.AppendLine(StringTable.StringLookup.GetString(268398));
            str.AppendLine(StringTable.StringLookup.GetString(122220));
            str.AppendLine(StringTable.StringLookup.GetString(1664346));
            str.AppendLine(StringTable.StringLookup.GetString(1664678));
            str.AppendLine(StringTable.StringLookup.GetString(1034834) + strServerCertID + StringTable.StringLookup.GetString(1665062));
            str.AppendLine(StringTable.StringLookup.GetString(1087586));
            str.AppendLine(StringTable.StringLookup.GetString(1665314));
            return str;
        }

        /// <summary>
        /// Returns a new builder holding two looked-up lines.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override StringBuilder EpClientObj()
        {
            StringBuilder str = new StringBuilder();
            str.AppendLine(StringTable.StringLookup.GetString(554006));
            str.AppendLine(StringTable.StringLookup.GetString(1665612));
            return str;
        }



        /// <summary>
        /// Always an empty builder.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder str = new StringBuilder();
            return str;
        }



        /// <summary>
        /// Always returns "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Creates a separate ActiveX control and adds it to a Form between BeginInit and EndInit,
        /// so it is initialized before use. It then calls CheckUserPin on the control with the
        /// constant 19, the PIN and a looked-up text. A control result of 1 returns 1, any other
        /// result returns 0, and an exception returns 2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override int CheckUserPin(string PINValue)
        {
            try
            {
                AxIWEBOALib.AxDocEdit DocumentEdit1 = new AxIWEBOALib.AxDocEdit();
                Form private_baseform001 = new Form();
                ((ISupportInitialize)(DocumentEdit1)).BeginInit();
                private_baseform001.Controls.Add(DocumentEdit1);
                ((ISupportInitialize)(DocumentEdit1)).EndInit();
                int _CheckUserPin = DocumentEdit1.CheckUserPin(19, PINValue, StringTable.StringLookup.GetString(884852));
                if (_CheckUserPin == 1)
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

                WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2104112) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Always returns 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new three-entry dictionary on each call, so a caller can change its copy
        /// without affecting later calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>{{StringTable.StringLookup.GetString(122908),StringTable.StringLookup.GetString(122920)},
{StringTable.StringLookup.GetString(122932),StringTable.StringLookup.GetString(2104146) },
{StringTable.StringLookup.GetString(125756),StringTable.StringLookup.GetString(2106958) } };
        }

        /// <summary>
        /// Places a separate ActiveX control in a Form the same way and returns the result of
        /// ReadSerial(4), disposing the control after the read. Unlike the other members, it logs
        /// an exception and then rethrows it instead of returning a fallback value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen1 = null;
            try
            {
                axOcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).BeginInit();
                Form 账户登录01 = new Form();
                账户登录01.Controls.Add(axOcxToChen1);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).EndInit();

                string ret = axOcxToChen1.ReadSerial(4);
                axOcxToChen1.Dispose();
                return ret;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringLookup.GetString(2110866) + ex.Message + Environment.NewLine + StringTable.StringLookup.GetString(2102614) + ex.StackTrace);
                throw ex;
            }
            finally
            {
                
            }
        }


        /// <summary>
        /// Fills progIds so that GetProgID returns the two entries without needing CAInit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public CaCertificateClient()
        {
            progIds = new string[] { StringTable.StringLookup.GetString(874370), StringTable.StringLookup.GetString(882970) };
        }
    }
}
