/*
 * Wraps a COM signing component, created from a class ID, to meet the base certificate-agent
 * contract. CAInit creates the component and stores it in clt. CertInit then configures it and
 * caches the string returned by a second call in SignInfo. Most query, sign and key methods hand
 * SignInfo back to the component through late-bound InvokeMember calls, log any exception and
 * return an empty string or a zero code. PIN checks and device reads instead host ActiveX controls
 * in temporary forms. CAInit and CertInit must run before the other component calls, and CAClose
 * clears both fields.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AxIWEBOALib;


namespace CertificateAgent2
{
    /// <summary>
    /// Fills the base class's provider hooks; several hooks simply return constants or empty
    /// results.
    /// </summary>
    class ComCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound COM instance. It is null until CAInit or DataVerifyOnServer creates it, and
        /// null again after CAClose, so calls made in between throw a NullReferenceException that
        /// their catch blocks turn into empty or zero results.
        /// </summary>
        private object clt = null;
        /// <summary>
        /// String fetched from the component in CertInit and passed as the certificate argument to
        /// later queries and signing; null before CertInit succeeds.
        /// </summary>
        private string SignInfo = null;
        /// <summary>
        /// Two empty entries returned by GetProgID; every caller gets this same array instance.
        /// </summary>
        private string[] progIds = new string[] { "", "" };

        /// <summary>
        /// Fixed type code reported to the base class.
        /// </summary>
        public override int CAType()
        {
            return 169;
        }


        /// <summary>
        /// Resolves the COM class from a class ID held in the string table and instantiates it.
        /// Returns 1 on success; if resolving or creating throws, it logs the message and stack
        /// trace and returns 0.
        /// </summary>
        public override int CAInit(int d)
        {
            try
            {
                var t = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
                clt = Activator.CreateInstance(t);

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2214558) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                return 0;
            }

        }

        public override string[] GetProgID()
        {
            return progIds;

        }

        public override void CAClose()
        {
            clt = null;
            SignInfo = null;
        }
        /// <summary>
        /// Must follow CAInit. It makes two calls in a fixed order: the first configures the
        /// component with a table string, the same default DataVerifyOnServer falls back to, and
        /// the second returns the value cached in SignInfo.
        /// </summary>
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                // The result is converted to a string but not kept; only the call's effect on the
                // component matters. A null return would throw here and make CertInit return 0.
                clt.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), BindingFlags.InvokeMethod, null, clt, new object[] { StringTable.StringTable.GetString2(2214618) }).ToString();
                SignInfo = clt.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), BindingFlags.InvokeMethod, null, clt, null).ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2215182) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                return 0;
            }

        }
        /// <summary>
        /// One component method answers several queries through a numeric selector: 5 here, 2 for
        /// the unit name, 4 for the validity date and 1 for the DN, each paired with SignInfo.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return clt.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, clt, new object[] { SignInfo, 5 }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2215218) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Returns one field of an '@'-separated value fetched with selector 2. The field index
        /// depends on a second component query.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string a = clt.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, clt, new object[] { SignInfo, 2 }).ToString();
                // If the upper-cased result of a parameterless component call contains a table
                // string, the third field is used; otherwise the second. For example "x@y@z" gives
                // "z" in the first case and "y" in the second.
                if (clt.GetType().InvokeMember(StringTable.StringTable.GetString2(114308), BindingFlags.InvokeMethod, null, clt, null).ToString().ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
                {
                    return a.Split('@')[2];
                }
                else
                {
                    // A value with too few '@' separators throws IndexOutOfRangeException, which
                    // is logged and yields an empty string.
                    return a.Split('@')[1];
                }
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2215262) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Selector 4 with the cached SignInfo; any failure returns an empty string.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return clt.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, clt, new object[] { SignInfo, 4 }).ToString();


            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2215300) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Selector 1 with the cached SignInfo field.
        /// </summary>
        public override string GetCertDN(string signInfo)
        {
            try
            {
                return clt.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, clt, new object[] { SignInfo, 1 }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2215340) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the cached value directly, so it is null before CertInit and after CAClose
        /// rather than an empty string.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return SignInfo;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2215380) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Signs a against the cached certificate information, passing fixed option values 0 and 1,
        /// and returns the component's string result.
        /// </summary>
        public override string SignData(string a, short b)
        {
            try
            {
                string str = clt.GetType().InvokeMember(StringTable.StringTable.GetString2(114598), BindingFlags.InvokeMethod, null, clt, new object[] { a, SignInfo, 0, 1 }).ToString();
                return str;
            }
            catch (Exception ex)
            {
                // On failure the log also records the input data a.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2215422) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + a);
                return "";
            }
        }

        /// <summary>
        /// Asks the component to verify c against d with option 0 and maps the boolean outcome to
        /// one of two table strings. A result that cannot convert to bool throws and returns an
        /// empty string.
        /// </summary>
        public override string DataVerify(string c, string b, string d, short e, string f, short g, short h)
        {
            try
            {
                bool a = Convert.ToBoolean(clt.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), BindingFlags.InvokeMethod, null, clt, new object[] { c, d, 0 }));
                if (a)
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
                // c, b and d are all written to the log on failure.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2215448) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + c + StringTable.StringTable.GetString2(94774) + b + StringTable.StringTable.GetString2(94796) + d);
                return "";
            }
        }

        /// <summary>
        /// Unlike the other component calls, this works without CAInit, because it creates the
        /// component when clt is null. It reconfigures the shared instance with an endpoint before
        /// every verification, so later calls on clt see that setting.
        /// </summary>
        public override string DataVerifyOnServer(string c, string b, string d)
        {
            try
            {
                if (clt == null)
                {
                    var t = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
                    clt = Activator.CreateInstance(t);
                }
                // AppSettings yields null for a missing key, so the IsNullOrEmpty check covers
                // both a missing and a blank setting.
                string url = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2215474)];
                if (string.IsNullOrEmpty(url))
                {
                    url = StringTable.StringTable.GetString2(2214618);
                }
                clt.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), BindingFlags.InvokeMethod, null, clt, new object[] { url });
                var t1 = clt.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), BindingFlags.InvokeMethod, null, clt, new object[] { c, d, 0 });

                // An empty result skips Convert.ToBoolean, which would throw a FormatException on
                // an empty string, and returns the same table string as the false branch. A null
                // result would throw at ToString and fall into the catch.
                if (!string.IsNullOrEmpty(t1.ToString()))
                {
                    if (Convert.ToBoolean(t1))
                    {
                        return StringTable.StringTable.GetString2(69826);
                    }
                    else
                    {
                        return StringTable.StringTable.GetString2(11324);
                    }

                }
                else
                {
                    return StringTable.StringTable.GetString2(11324);
                }
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2215506) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the string from a parameterless component call; GetEncryptSK uses the same call
        /// when no certificate file is found.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                var t = clt.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), BindingFlags.InvokeMethod, null, clt, null);
                return t.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2215542) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Encrypts s for a certificate. If certb64 names an existing file, that file's text is the
        /// certificate; otherwise the path is ignored and the component's own encryption
        /// certificate is fetched. Both branches call the same component method with option 0 and
        /// return an empty string on failure.
        /// </summary>
        public override string GetEncryptSK(string s, string certb64)
        {
            string rtn;
            if (File.Exists(certb64))
            {
                ShowLog(StringTable.StringTable.GetString2(2215584));

                string s4 = File.ReadAllText(certb64);
                // Removes five table-defined substrings in turn, leaving only the text handed to
                // the component as the certificate.
                s4 = s4.Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");

                s4 = s4.Replace(StringTable.StringTable.GetString2(80340), "");
                s4 = s4.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    rtn = clt.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), BindingFlags.InvokeMethod, null, clt, new object[] { s, s4, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2215616) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                    rtn = "";
                }
            }
            else
            {
                // Fallback path: two component calls in sequence, the first supplying the key
                // argument for the second.
                ShowLog(StringTable.StringTable.GetString2(2215650));
                try
                {
                    var enckey = clt.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), BindingFlags.InvokeMethod, null, clt, null).ToString();
                    rtn = clt.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), BindingFlags.InvokeMethod, null, clt, new object[] { s, enckey, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2215682) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                    rtn = "";
                }
            }
            return rtn;
        }

        /// <summary>
        /// Passes s with option 0 to a component method and returns its string; a failure is logged
        /// and gives an empty string.
        /// </summary>
        public override string GetDecryptSK(string s)
        {
            try
            {
                return clt.GetType().InvokeMember(StringTable.StringTable.GetString2(115006), BindingFlags.InvokeMethod, null, clt, new object[] { s, 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2215716) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Assembles client script text from string-table fragments, one AppendLine per output line
        /// in this order. It splices in the same appSettings URL DataVerifyOnServer reads, but with
        /// its own fallback. The URL is inserted six times across four lines.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder returnstr = new StringBuilder();
            string url = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2215474)];
            if (string.IsNullOrEmpty(url))
            {
                url = StringTable.StringTable.GetString2(2215742);
            }
            returnstr.AppendLine(StringTable.StringTable.GetString2(1109814) + url + StringTable.StringTable.GetString2(1663464));

            returnstr.AppendLine(StringTable.StringTable.GetString2(1663590));

            returnstr.AppendLine(StringTable.StringTable.GetString2(546806));

            returnstr.AppendLine(StringTable.StringTable.GetString2(1031732));

            returnstr.AppendLine(StringTable.StringTable.GetString2(1032076));

            // The URL appears twice in this line and twice in the next URL line.
            returnstr.AppendLine(StringTable.StringTable.GetString2(2213532) + url + StringTable.StringTable.GetString2(999404) + url + StringTable.StringTable.GetString2(2216306));
            returnstr.AppendLine(StringTable.StringTable.GetString2(121136));

            returnstr.AppendLine(StringTable.StringTable.GetString2(1663992));

            returnstr.AppendLine(StringTable.StringTable.GetString2(1358264) + url + StringTable.StringTable.GetString2(999404) + url + StringTable.StringTable.GetString2(1383246));

            returnstr.AppendLine(StringTable.StringTable.GetString2(268398));

            returnstr.AppendLine(StringTable.StringTable.GetString2(122220));
            returnstr.AppendLine(StringTable.StringTable.GetString2(1664346));
            returnstr.AppendLine(StringTable.StringTable.GetString2(1664678));
            returnstr.AppendLine(StringTable.StringTable.GetString2(1034834) + url + StringTable.StringTable.GetString2(1665062));
            returnstr.AppendLine(StringTable.StringTable.GetString2(1665314));
            returnstr.AppendLine(StringTable.StringTable.GetString2(1087586));

            return returnstr;
        }

        /// <summary>
        /// Returns two fixed table strings as separate lines.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder returnstr = new StringBuilder();

            returnstr.AppendLine(StringTable.StringTable.GetString2(1361930));

            returnstr.AppendLine(StringTable.StringTable.GetString2(1665612));

            return returnstr;
        }

        /// <summary>
        /// No script is produced for this hook; callers get an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder returnstr = new StringBuilder();

            return returnstr;
        }

        /// <summary>
        /// This provider reports no control name.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Hosts a document-edit ActiveX control in a temporary form and asks it to check password,
        /// with fixed first argument 19 and a table string. Returns 1 when the control reports 1, 0
        /// for any other result, and 2 when hosting or the call throws.
        /// </summary>
        public override int CheckUserPin(string password)
        {
            AxDocEdit docEditCtrl = null;
            Form f1 = null;
            try
            {
                docEditCtrl = new AxDocEdit();
                f1 = new Form();
                // The control joins a container between BeginInit and EndInit, following the
                // AxHost initialisation order, before any method is called on it.
                docEditCtrl.BeginInit();
                f1.Controls.Add(docEditCtrl);
                docEditCtrl.EndInit();
                var rtn = docEditCtrl.CheckUserPin(19, password, StringTable.StringTable.GetString2(884852));

                if (rtn == 1)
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
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2216574) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Runs on every path, so the form is closed and the control disposed whether the
                // check succeeds or throws.
                if (f1 != null)
                {
                    f1.Close();
                }
                if (docEditCtrl != null)
                {
                    docEditCtrl.Dispose();
                }
            }
        }

        /// <summary>
        /// Constant certificate type; no component call is made.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Reads a serial from a second ActiveX control, hosted the same way as in CheckUserPin,
        /// with argument 4. Unlike the component methods, a failure is logged and then rethrown to
        /// the caller.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen touch = null;
            Form f1 = null;
            try
            {
                touch = new AxOCXTOCHENLib.AxOcxToChen();
                touch.BeginInit();
                f1 = new Form();
                f1.Controls.Add(touch);
                touch.EndInit();

                string rtn = touch.ReadSerial(4);
                touch.Dispose();
                // A null serial becomes an empty string, so callers never receive null on success.
                if (rtn == null)
                {
                    rtn = "";
                }
                return rtn;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2216608) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (f1 != null)
                {
                    f1.Close();
                }
                if (touch != null)
                {
                    touch.Dispose();
                }
            }
        }

        /// <summary>
        /// Same as GetDeviceNum, except that XSLic is registered with the control before the serial
        /// is read.
        /// </summary>
        public override string GetDeviceNumWithLic(string XSLic)
        {
            AxOCXTOCHENLib.AxOcxToChen touch = null;
            Form f1 = null;
            try
            {
                touch = new AxOCXTOCHENLib.AxOcxToChen();
                touch.BeginInit();
                f1 = new Form();
                f1.Controls.Add(touch);
                touch.EndInit();
                touch.XSAddAboutLicense(XSLic);
                string rtn = touch.ReadSerial(4);
                touch.Dispose();
                if (rtn == null)
                {
                    rtn = "";
                }
                return rtn;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2216608) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2214590) + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (f1 != null)
                {
                    f1.Close();
                }
                if (touch != null)
                {
                    touch.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds a new three-entry map of table strings on each call, so a caller changing it does
        /// not affect later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>{
                {StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920)},
                {StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(2216644)},
                {StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2219456)}
            };
        }
        /// <summary>
        /// Constant PIN level reported to the base class; no device or component is queried.
        /// </summary>
        public override int CheckPinLevel()
        {
            return 9;
        }
    }
}
