/*
 * Connects the NorvoBex.CommonCA contract to a certificate device through two objects. One is a
 * COM component created from a CLSID in the string table and called only by reflection, with its
 * member names also read from the string table. The other is an Axbase64ocx control taken from
 * SignerBridge. CAInit creates both. Most certificate methods first invoke one fixed component
 * member with providerName, then either call another component member or set Signer.cspName and
 * call Signer. Exceptions are logged and turned into an empty string or a status value.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;
using System.Collections.Generic;
using Axbase64ocxLib;
using NorvoBex;

namespace CertificateClient
{

    /// <summary>
    /// Each operation reaches the device through signatureComponent, Signer, or both. Only
    /// DataVerifyOnServer and CheckUserPin can create the component themselves, so every other
    /// device call depends on CAInit having run first.
    /// </summary>
    class CertificateAuthorityClient : NorvoBex.CommonCA
    {
        /// <summary>
        /// Typed as object and reached only through Type.InvokeMember, so member names and argument
        /// counts are checked at run time, not at compile time. It is null before CAInit and after
        /// CAClose, and a call made through it then throws inside the caller's try block.
        /// </summary>
        private object signatureComponent;

        /// <summary>
        /// Set from signerBridge.Base64Ocx in CAInit and cleared by CAClose. Every method that sets
        /// cspName or calls one of its methods needs CAInit to have run.
        /// </summary>
        public Axbase64ocx Signer;

        private SignerBridge signerBridge;
        /// <summary>
        /// GetProgID hands out this same array instance every time, so a caller that writes into it
        /// changes what later callers receive.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Read once here, but the same table entry is also read directly wherever Signer.cspName
        /// is assigned. The component and the control are therefore given the same name.
        /// </summary>
        private string providerName;

        public CertificateAuthorityClient()
        {
            // Always two elements, fixed at construction.
            progIds = new string[] { "", "" };
            providerName = ResourceStrings.StringTable.GetString(1557728);
        }

        public override int CAType()
        {
            return 56;
        }
        public override string[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// Returns 1 once both objects exist, and 0 if the CLSID text fails to parse or either
        /// object cannot be created. The argument d is not read.
        /// </summary>
        public override int CAInit(int d)
        {
            try
            {
                // GetTypeFromCLSID only builds a wrapper type. The instance is actually created on
                // the next line by Activator.CreateInstance, so a class that is not registered
                // shows up as an exception there and ends in the catch block.
                Type componentType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(2171730)));
                signatureComponent = (Activator.CreateInstance(componentType));


                signerBridge = new SignerBridge(); //驱动证书设备
                // Later Signer calls go through whatever object this property returned here.
                // signerBridge itself is not used again in this class.
                Signer = signerBridge.Base64Ocx;

                return 1;
            }
            catch (Exception ex)
            {
                // Every ShowLog message in this class has the same shape: an operation-specific
                // prefix, the exception message, a newline, a fixed label, then the stack trace.
                ShowLog(ResourceStrings.StringTable.GetString(2171806) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Only drops the references and makes no call on either object. signerBridge stays
        /// referenced. After this, methods that use the component or Signer fail inside their try
        /// blocks and return their failure value, except the two that recreate the component.
        /// </summary>
        public override void CAClose()
        {
            signatureComponent = null;


            Signer = null;
        }

        public override int CertInit(int d, string e, string i)
        {
            try
            {

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2171858) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Invokes the shared component member with providerName, then sets cspName and asks the
        /// control for the serial number. If GetSn returns null, ToString throws and the result is
        /// an empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                Type nnnn = signatureComponent.GetType();

                // The same table member is invoked with providerName at the start of GetCertSN,
                // GetCertUnitName, GetCertValidDate, GetCertConext, SignData, GetCertEncrypt and
                // CheckUserPin. Its return value is always discarded, so only its effect on the
                // component's state matters.
                nnnn.InvokeMember(ResourceStrings.StringTable.GetString(2171886), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new Object[] { providerName });

                Signer.cspName = ResourceStrings.StringTable.GetString(1557728);
                object ejgjkldfgdg = Signer.GetSn();


                string str = ejgjkldfgdg.ToString();

                return str;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2171918) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads a comma-separated text from the component and picks one field out of it. Any shape
        /// the parsing below does not expect ends in the catch block and an empty string.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                Type nnnn = signatureComponent.GetType();

                nnnn.InvokeMember(ResourceStrings.StringTable.GetString(2171886), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new Object[] { providerName });

                Type nnnn1 = signatureComponent.GetType();

                // The result is expected to be comma-separated name=value pairs, which the next
                // steps index by position.
                object ejgjkldfgdg = nnnn1.InvokeMember(ResourceStrings.StringTable.GetString(2171950), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new Object[] { providerName });

                string str = ejgjkldfgdg.ToString();

                string[] strarr = str.Split(',');

                // Takes the seventh field and returns the text between its first and second '='.
                // For example, a seventh field " O=Unit" yields "Unit". With fewer than seven
                // fields, or no '=' in that field, the index is out of range and the catch block
                // returns "". A comma inside an earlier value shifts every later field.
                string str4 = strarr[6].Split('=')[1];

                return str4;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2171982) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads a raw value from the component, then lets Signer.GetTime turn its text into the
        /// returned string. The control does the conversion, so this method does not choose the
        /// output format.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                Type nnnn = signatureComponent.GetType();

                nnnn.InvokeMember(ResourceStrings.StringTable.GetString(2171886), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new Object[] { providerName });

                Type nnnn1 = signatureComponent.GetType();

                object ejgjkldfgdg = nnnn1.InvokeMember(ResourceStrings.StringTable.GetString(2172016), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new Object[] { providerName });


                // A null from either the component call or GetTime makes ToString throw, so the
                // method returns "".
                object gjudyrye47u = Signer.GetTime(ejgjkldfgdg.ToString());


                string str = gjudyrye47u.ToString();

                return str;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2172056) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns a fixed table string whatever d holds. The catch block can only be reached if
        /// the table lookup itself throws.
        /// </summary>
        public override string GetCertDN(string d)
        {
            try
            {
                return ResourceStrings.StringTable.GetString(2172092);
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2172194) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Follows GetCertSN's pattern but returns SignCert's string directly without ToString, so
        /// a null from the control is passed on as null, not as "".
        /// </summary>
        public override string GetCertConext()
        {
            try { 
            Type nnnn2 = signatureComponent.GetType();

            nnnn2.InvokeMember(ResourceStrings.StringTable.GetString(2171886), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new Object[] { providerName });
                Signer.cspName = ResourceStrings.StringTable.GetString(1557728);
                string str = Signer.SignCert();

                return str;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2172230) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Invokes the shared member with providerName before signing, then passes providerName and
        /// the data d to the signing member and returns the result's text. On failure it returns ""
        /// and the log message also includes d.
        /// </summary>
        public override string SignData(string d, short e)
        {
            try
            {
                Type nnnn2 = signatureComponent.GetType();

                nnnn2.InvokeMember(ResourceStrings.StringTable.GetString(2171886), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new Object[] { providerName });

                Type nnnn21 = signatureComponent.GetType();

                nnnn21.InvokeMember(ResourceStrings.StringTable.GetString(2171886), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new Object[] { providerName });
                Type nnnn = signatureComponent.GetType();

                object ejgjkldfgdg = nnnn.InvokeMember(ResourceStrings.StringTable.GetString(2172268), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new Object[] { providerName, d });


                string str = ejgjkldfgdg.ToString();

                return str;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2172296) + ex.Message + Environment.NewLine
                      + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace + ResourceStrings.StringTable.GetString(32656) + d);
                return "";
            }
        }


        /// <summary>
        /// Verifies through the component with d and i. The result maps to table entry 4400 when
        /// its text equals the comparison entry and to 4504 otherwise, and an exception also gives
        /// 4504. DataVerifyOnServer applies the same comparison but maps it to the opposite
        /// entries.
        /// </summary>
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
        {
            try
            {
                Type nnnn = signatureComponent.GetType();

                object ejgjkldfgdg = nnnn.InvokeMember(ResourceStrings.StringTable.GetString(2172318), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new object[] { d, i });
                if (ejgjkldfgdg.ToString() == ResourceStrings.StringTable.GetString(2172358))
                {
                    return ResourceStrings.StringTable.GetString(4400);
                }
                return ResourceStrings.StringTable.GetString(4504);
            }
            catch (Exception ex)
            {
                // The log appends d, e and i, each after its own label, so a failed verification
                // can be traced back to its inputs.
                ShowLog(ResourceStrings.StringTable.GetString(2172372) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace + ResourceStrings.StringTable.GetString(32818) + d + ResourceStrings.StringTable.GetString(32832) + e + ResourceStrings.StringTable.GetString(32854) + i);
                return ResourceStrings.StringTable.GetString(4504);
            }
        }

        /// <summary>
        /// Creates the component when it is null, so it works without CAInit and after CAClose, and
        /// it never touches Signer. A match returns entry 4504, while a non-match or any exception
        /// returns 4400. Errors go to WriteLog at Error level, not to ShowLog.
        /// </summary>
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            try
            {
                if (signatureComponent == null)
                {
                    Type componentType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(2171730)));
                    signatureComponent = (Activator.CreateInstance(componentType));
                }

                Type nnnn = signatureComponent.GetType();

                object ejgjkldfgdg = nnnn.InvokeMember(ResourceStrings.StringTable.GetString(2172318), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new object[] { d, i });
                if (ejgjkldfgdg.ToString() == ResourceStrings.StringTable.GetString(2172358))
                {
                    return ResourceStrings.StringTable.GetString(4504);
                }
                return ResourceStrings.StringTable.GetString(4400);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(2172394) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace);
                return ResourceStrings.StringTable.GetString(4400);
            }
        }

        /// <summary>
        /// Same sequence as GetCertConext, except that the control's EncCert supplies the string.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                Type nnnn2 = signatureComponent.GetType();

                nnnn2.InvokeMember(ResourceStrings.StringTable.GetString(2171886), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new Object[] { providerName });
                Signer.cspName = ResourceStrings.StringTable.GetString(1557728);
                string str = Signer.EncCert();

                return str;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2172422) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Chooses its path by whether e names an existing file. If it does, the file text is
        /// cleaned and passed with d to a component member. Otherwise d is encrypted by
        /// Signer.TELSADEX_EnStr. Neither path invokes the shared provider member first.
        /// ReadAllText sits outside any try block, so an I/O error there reaches the caller.
        /// </summary>
        public override string GetEncryptSK(string d, string e)
        {
            if (File.Exists(e))
            {
                ShowLog(ResourceStrings.StringTable.GetString(2172460));
                // Four table strings are replaced, one after another, with the same table string,
                // and each replacement works on the output of the one before. Only the final text
                // is handed to the component.
                string str = System.IO.File.ReadAllText(e).Replace(ResourceStrings.StringTable.GetString(752), ResourceStrings.StringTable.GetString(817)).Replace(ResourceStrings.StringTable.GetString(810), ResourceStrings.StringTable.GetString(817));
                str = str.Replace(ResourceStrings.StringTable.GetString(864), ResourceStrings.StringTable.GetString(817));
                str = str.Replace(ResourceStrings.StringTable.GetString(870), ResourceStrings.StringTable.GetString(817));

                try
                {
                    Type nnnn = signatureComponent.GetType();

                    object ejgjkldfgdg = nnnn.InvokeMember(ResourceStrings.StringTable.GetString(2172488), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new Object[] { d, str });

                    string str2 = ejgjkldfgdg.ToString();

                    return str2;
                }
                catch (Exception ex)
                {
                    ShowLog(ResourceStrings.StringTable.GetString(2172528) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace);
                    return "";
                }
            }

            // Reached when File.Exists is false, which includes a null or empty e and a path that
            // cannot be accessed.
            ShowLog(ResourceStrings.StringTable.GetString(2172558));
            try
            {
                Signer.cspName = ResourceStrings.StringTable.GetString(1557728);
                string str3 = Signer.TELSADEX_EnStr(d);


                return str3;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2172586) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Uses only the control and never invokes the component, so it needs CAInit but not the
        /// provider member. It returns "" if decryption throws.
        /// </summary>
        public override string GetDecryptSK(string d)
        {
            try
            {
                Signer.cspName = ResourceStrings.StringTable.GetString(1557728);
                return Signer.TELSADEX_DeStr(d);
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2172616) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds nineteen lines of table text, chosen by the inherited UseCustomLayOut flag. Both
        /// branches share the first three and the last seven entries and differ only in the nine
        /// lines between.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder nnnn = new StringBuilder();
            if (UseCustomLayOut)
            {
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2172642));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2172748));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(62018));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2172858));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2173326));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2173732));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2174186));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(1491548));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(1210350));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2174638));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2174884));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2175338));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2175768));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2176178));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2176588));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(217480));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(278572));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2177020));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2177326));

            }
            else
            {
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2172642));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2172748));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(62018));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2177740));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2178290));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2178776));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2179324));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2179870));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(213362));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(435810));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2180226));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2180760));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2175768));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2176178));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2176588));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(217480));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(278572));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2177020));
                nnnn.AppendLine(ResourceStrings.StringTable.GetString(2177326));
            }
            return nnnn;
        }

        /// <summary>
        /// Four fixed table lines, each followed by Environment.NewLine because AppendLine is used.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder nnnn2 = new StringBuilder();
            nnnn2.AppendLine(ResourceStrings.StringTable.GetString(2181340));
            nnnn2.AppendLine(ResourceStrings.StringTable.GetString(220838));
            nnnn2.AppendLine(ResourceStrings.StringTable.GetString(220632));
            nnnn2.AppendLine(ResourceStrings.StringTable.GetString(2181550));
            return nnnn2;
        }

        public override string EpClientAxdName()
        {
            return ResourceStrings.StringTable.GetString(2185270);
        }
        /// <summary>
        /// Returns a new, empty builder on every call.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder nnnn3 = new StringBuilder();
            return nnnn3;
        }

        public override string ZhengShuType()
        {
            return ResourceStrings.StringTable.GetString(13234);
        }
        /// <summary>
        /// Returns 1 when the component's answer equals the same comparison entry DataVerify uses,
        /// 0 for any other answer, and 2 when anything throws, including failure to create the
        /// component. It creates the component on demand like DataVerifyOnServer.
        /// </summary>
        public override int CheckUserPin(string d)
        {
            try
            {
                if (signatureComponent == null)
                {
                    Type componentType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(2171730)));
                    signatureComponent = (Activator.CreateInstance(componentType));
                }

                Type nnnn = signatureComponent.GetType();

                nnnn.InvokeMember(ResourceStrings.StringTable.GetString(2171886), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new Object[] { providerName });
                Type nnnn2 = signatureComponent.GetType();

                // Passes providerName and the caller's d together, after the shared provider
                // member has been invoked on the line above.
                object ejgjkldfgdg = nnnn2.InvokeMember(ResourceStrings.StringTable.GetString(2181762), System.Reflection.BindingFlags.InvokeMethod, null, signatureComponent, new Object[] { providerName, d });
                if (ejgjkldfgdg.ToString() == ResourceStrings.StringTable.GetString(2172358))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(2181794) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(2171834) + ex.StackTrace);
                return 2;
            }
        }
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary with three table-string pairs on each call. Dictionary.Add
        /// throws ArgumentException if two of the key entries return equal text, and this method
        /// has no catch block for that.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> signinfo = new Dictionary<string, string>();
            signinfo.Add(ResourceStrings.StringTable.GetString(29190), ResourceStrings.StringTable.GetString(29202));
            signinfo.Add(ResourceStrings.StringTable.GetString(29214), ResourceStrings.StringTable.GetString(2181824));
            signinfo.Add(ResourceStrings.StringTable.GetString(31974), ResourceStrings.StringTable.GetString(2184188));
            return signinfo;
        }
    }
}
