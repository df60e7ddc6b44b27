/*
 * Adapts a COM certificate component to the CommonCA contract. CAInit creates the component from a
 * CLSID, and each later operation calls one of its methods by name through reflection, turning the
 * result into a string or int. The shared certobj field links them, so CAInit must succeed before
 * anything else works. After CAClose, or a failed CAInit, each call throws NullReferenceException,
 * which its catch block logs before returning an empty or failure value. Several readers first
 * call the method keyed 104928 with an integer argument before reading a value. The same class
 * also assembles client-side script text from string-table lines.
 */
using NorvoBex;
using CaContracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using CertificateBridge21;
namespace CertificateBridge21
{
    class ComCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Null until CAInit succeeds and again after CAClose; each member that dereferences it
        /// depends on its own try/catch to absorb the resulting NullReferenceException.
        /// </summary>
        private Object certobj;
        /// <summary>
        /// Resolved from the string table once per instance when the field initializer runs;
        /// GetProgID hands out this same array, not a copy.
        /// </summary>
        private string[] ProgId = { StringTable.StringTable.GetString2(474270), StringTable.StringTable.GetString2(474336) };
        
        
        
        /// <summary>
        /// Fixed code that does not depend on certobj or initialization state.
        /// </summary>
        public override int CAType()
        {
            return 79;
        }

        public override string[] GetProgID()
        {
            return ProgId;
        }

        /// <summary>
        /// Type.GetTypeFromCLSID returns a type even for an unregistered class, so a missing
        /// component shows up as a COMException from Activator.CreateInstance, which is logged and
        /// turned into 0.
        /// </summary>
        public override int CAInit(int showMessage)
        {
            try
            {
                Type WP_typeHCSP = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
                certobj = Activator.CreateInstance(WP_typeHCSP);
                return 1;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(612990) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(613018) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the reference; the COM object is released when the runtime collects its
        /// wrapper, not at this call.
        /// </summary>
        public override void CAClose()
        {
            certobj = null;
        }

        /// <summary>
        /// Convert.ToBoolean maps a nonzero number or "True" to 1 and zero or "False" to 0, while
        /// any other string throws FormatException, which is logged and also gives 0. ShowMessage,
        /// jarURL and trustCertPath are not used.
        /// </summary>
        public override int CertInit(int ShowMessage, string jarURL, string trustCertPath)
        {
            try
            {
                if (Convert.ToBoolean(certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(104928),System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[]{1})))
                    return 1;
                else
                    return 0;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(613042) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(613018) + ex.StackTrace);
            }
            // Reached only from the catch block, since both branches of the try return.
            return 0;
        }

        /// <summary>
        /// Repeats the call CertInit makes with argument 1, discarding its result, then returns the
        /// string form of a second method's result. A null result makes ToString throw, so it ends
        /// up as "" through the catch.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(104928),System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[]{1});
                return certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(104982), System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(613070) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(613018) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Unlike GetCertSN, there is no preceding call with argument 1, so the value comes from
        /// whatever state the COM object already holds.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                return certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(105038), System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(613102) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(613018) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Like GetCertUnitName, it reads without the preceding call; a null result or a missing
        /// member gives "" after logging.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(105108), System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(613136) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(613018) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The field argument is ignored, so every field name gets the same string back.
        /// </summary>
        public override string GetCertDN(string field)
        {
            try
            {
                certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(104928),System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[]{1});
                return certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(613172), System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(613198) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(613018) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads the method keyed 552046 after the call with argument 1. GetCertEncrypt reads the
        /// same method after passing 2, so that integer alone decides which of the two values comes
        /// back.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(104928),System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[]{1});
                return certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(552046), System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(613234) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(613018) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// digestAlg is ignored and 0 is always passed as the second argument. On failure, the
        /// input data is appended to the error log entry.
        /// </summary>
        public override string SignData(string oriData, short digestAlg)
        {
            try
            {
                return certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(105314),System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[]{oriData,0}).ToString();
                
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(613272) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(613018) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + oriData);
                return "";
            }
        }

        /// <summary>
        /// Only oriData, signData and certBase64String reach the component, followed by the fixed
        /// values 1, 0, 0, 0; flag, verUrl, digestAlg and encoding are ignored. The result is
        /// inverted against one constant: if the component returns the string keyed 69826, the
        /// method returns the one keyed 11324, and for any other reply it returns the 69826 string.
        /// The catch returns 69826 as well, so a thrown error looks the same to callers as a
        /// non-matching reply.
        /// </summary>
        public override string DataVerify(string oriData, string signData, string certBase64String, short flag, string verUrl, short digestAlg, short encoding)
        {
            {
                try
                {
                    if (certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(105358), System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { oriData, signData, certBase64String, 1, 0, 0, 0 }).ToString() == StringTable.StringTable.GetString2(69826))
                        return StringTable.StringTable.GetString2(11324);
                    else
                        return StringTable.StringTable.GetString2(69826);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(613294) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(613018) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + oriData + StringTable.StringTable.GetString2(94774) + signData + StringTable.StringTable.GetString2(94796) + certBase64String);
                    return StringTable.StringTable.GetString2(69826);
                }
            }
        }

        /// <summary>
        /// Same read as GetCertConext, but the preceding call passes 2 instead of 1.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try {
                certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(104928),
                System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { 2 });
                return certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(552046),
                    System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(613316) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(613018) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Two paths, chosen by whether tempFile exists. File.Exists returns false for null or
        /// empty paths, so those go down the second path and call a one-argument method with data
        /// alone. Either path yields "" when the component call or the file read throws.
        /// </summary>
        public override string GetEncryptSK(string data, string tempFile)
        {
            string Back;
            if (File.Exists(tempFile))
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(613354));
                    String enpuklikey;
                    // Each Replace removes every occurrence of its string-table value. The
                    // stripped file text becomes the first of four arguments, with data third and
                    // fixed zeros second and fourth.
                    enpuklikey = File.ReadAllText(tempFile).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                    Back = certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(105620), System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { enpuklikey, 0, data, 0 }).ToString();
                    
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(613382) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(613018) + ex.StackTrace);
                    Back = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(613412));
                try
                {
                    // Used when no file is present, so the result depends only on data and the
                    // component's own state.
                    Back = certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(105716),
                        System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { data }).ToString();
                        
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(613440) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(613018) + ex.StackTrace);
                    Back = "";
                }
            }
            return Back;
        }

        /// <summary>
        /// The component's reply is checked against eight string-table values, and any match is
        /// treated as a failure reply: it is logged through ShowLog and turned into "". For
        /// example, a reply equal to the 11324 string returns "", while any other non-null reply is
        /// passed back unchanged. A null reply throws in ToString and also becomes "" through the
        /// catch.
        /// </summary>
        public override string GetDecryptSK(string Value)
        {
            try
            {
                Object tempBack = certobj.GetType().InvokeMember(StringTable.StringTable.GetString2(74504), System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { Value });
                if (tempBack.ToString() == StringTable.StringTable.GetString2(81660) || tempBack.ToString() == StringTable.StringTable.GetString2(11324) ||
                    tempBack.ToString() == StringTable.StringTable.GetString2(69820) || tempBack.ToString() == StringTable.StringTable.GetString2(144) ||
                    tempBack.ToString() == StringTable.StringTable.GetString2(68712) || tempBack.ToString() == StringTable.StringTable.GetString2(69794) ||
                    tempBack.ToString() == StringTable.StringTable.GetString2(613470) || tempBack.ToString() == StringTable.StringTable.GetString2(613480))
                {
                    ShowLog(StringTable.StringTable.GetString2(613490));
                    return "";
                }
                else
                {
                    return tempBack.ToString();
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(613504) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(613018) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Both layouts emit 16 lines. They share the first line, the tenth and the last five, and
        /// differ in the rest according to UseCustomLayOut from the base class.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sp = new StringBuilder();
            if (UseCustomLayOut)
            {
                sp.AppendLine(StringTable.StringTable.GetString2(613530));
                sp.AppendLine(StringTable.StringTable.GetString2(613800));
                sp.AppendLine(StringTable.StringTable.GetString2(614126));
                sp.AppendLine(StringTable.StringTable.GetString2(614406));
                sp.AppendLine(StringTable.StringTable.GetString2(614722));
                sp.AppendLine(StringTable.StringTable.GetString2(615036));
                sp.AppendLine(StringTable.StringTable.GetString2(615378));
                sp.AppendLine(StringTable.StringTable.GetString2(615646));
                sp.AppendLine(StringTable.StringTable.GetString2(615916));
                sp.AppendLine(StringTable.StringTable.GetString2(616194));
                sp.AppendLine(StringTable.StringTable.GetString2(616434));
                sp.AppendLine(StringTable.StringTable.GetString2(616712));
                sp.AppendLine(StringTable.StringTable.GetString2(617170));
                sp.AppendLine(StringTable.StringTable.GetString2(617448));
                sp.AppendLine(StringTable.StringTable.GetString2(618002));
                sp.AppendLine(StringTable.StringTable.GetString2(118890));
            }
            else
            {
                sp.AppendLine(StringTable.StringTable.GetString2(613530));
                sp.AppendLine(StringTable.StringTable.GetString2(618256));
                sp.AppendLine(StringTable.StringTable.GetString2(618656));
                sp.AppendLine(StringTable.StringTable.GetString2(619010));
                sp.AppendLine(StringTable.StringTable.GetString2(619414));
                sp.AppendLine(StringTable.StringTable.GetString2(619818));
                sp.AppendLine(StringTable.StringTable.GetString2(620232));
                sp.AppendLine(StringTable.StringTable.GetString2(620586));
                sp.AppendLine(StringTable.StringTable.GetString2(620926));
                sp.AppendLine(StringTable.StringTable.GetString2(616194));
                sp.AppendLine(StringTable.StringTable.GetString2(621278));
                sp.AppendLine(StringTable.StringTable.GetString2(616712));
                sp.AppendLine(StringTable.StringTable.GetString2(617170));
                sp.AppendLine(StringTable.StringTable.GetString2(617448));
                sp.AppendLine(StringTable.StringTable.GetString2(618002));
                sp.AppendLine(StringTable.StringTable.GetString2(118890));
                // The else branch returns early; the custom branch reaches the same result through
                // the final return.
                return sp;
            }
            return sp;
        }
        /// <summary>
        /// Plain public helper, not part of the CommonCA overrides.
        /// </summary>
        public string GetEmptyText() {
            return "";
        }

        /// <summary>
        /// Returns the same constant that DataVerify gives when the component reply matches the
        /// 69826 string.
        /// </summary>
        public string GetDefaultResult() {
            return StringTable.StringTable.GetString2(11324);
        }

        /// <summary>
        /// Two fixed lines, built separately from EpClientJS; neither method calls the other.
        /// </summary>
        public StringBuilder BuildClientScriptHeader() {
            StringBuilder sp = new StringBuilder();
            sp.AppendLine(StringTable.StringTable.GetString2(621702));
            sp.AppendLine(StringTable.StringTable.GetString2(265148));
            return sp;
        }


        /// <summary>
        /// Always empty, whatever UseCustomLayOut says.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns 2 without looking at pin or touching certobj.
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            return 2;
        }

        /// <summary>
        /// Constant, independent of the COM component.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new three-entry dictionary on each call. The collection initializer uses Add,
        /// so two keys that resolve to the same string would throw ArgumentException.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string> { { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) } , { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(621910)} , { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(624354)} };
        }
    }
}
