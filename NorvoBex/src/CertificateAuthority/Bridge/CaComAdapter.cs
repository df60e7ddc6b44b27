/*
 * Wraps a COM signing component, created from a CLSID held in the string table, behind the
 * CommonCA overrides so callers can initialise it, read fields of the chosen certificate, sign and
 * verify data, and encrypt or decrypt keys. CAInit creates the component; CertInit then stores the
 * certificate text in certContext, which the field readers and SignData hand back to the
 * component. Every call on the component is late-bound through InvokeMember by method name. Most
 * failures are logged with WriteLog and become an empty string, 0, 2 or the failure string, but
 * the device-number methods rethrow. EpClientJS and EpClientObj build page script text from
 * string-table entries and the license app setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NorvoBex;
using System.Windows.Forms;
using System.Configuration;
using System.Reflection;

namespace CertificateAuthority.Bridge
{
    /// <summary>
    /// Holds a single COM instance in signObject that is shared by every method except the script
    /// builders, GetCertConext and the ActiveX-based PIN and device methods.
    /// </summary>
    class CaComAdapter : NorvoBex.CommonCA
    {
        /// <summary>
        /// Created by CAInit, or lazily by DataVerifyOnServer, and set to null by CAClose. While it
        /// is null, a call through it throws NullReferenceException, which each method's catch
        /// block logs and turns into its failure value.
        /// </summary>
        private object signObject;
        /// <summary>
        /// Text returned by the component during CertInit. It stays null until CertInit succeeds
        /// and again after CAClose; field reads and SignData pass it back to the component as-is.
        /// </summary>
        private String certContext;
        /// <summary>
        /// Returned by reference from GetProgID, so any change a caller makes to the array is seen
        /// by every later caller.
        /// </summary>
        private String[] progIds;

        public CaComAdapter()
        {
            // Two empty entries.
            progIds = new string[] { "", "" };
        }

        public override Int32 CAType()
        {
            // Returns the same constant regardless of initialisation state.
            return 154;
        }

        /// <summary>
        /// nMode is ignored. Returns 1 once the component is created, or 0 after logging the error.
        /// </summary>
        public override Int32 CAInit(Int32 nMode)
        {
            try
            {
                #region 初始化WEB签名OCX

                // The Guid constructor throws FormatException if the table entry is not a GUID,
                // and CreateInstance fails if the class is not registered; both end in the catch
                // and return 0.
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
                // Any earlier instance is replaced without being released.
                signObject = Activator.CreateInstance(type);
                #endregion

                return 1;
            }
            catch (Exception e)
            {
                // The log line is a prefix, the message, a newline, a second prefix and the stack
                // trace; every catch in the class uses the same layout.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2212392) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + e.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// CA关闭
        /// </summary>
        public override void CAClose()
        {
            signObject = null;
            certContext = null;
        }

        /// <summary>
        /// CertDevice, UserPin and uSign are not used. The first call passes the same string-table
        /// value that EpClientJS falls back to as a license; the second call's string result
        /// becomes certContext.
        /// </summary>
        public override int CertInit(int CertDevice, string UserPin, string uSign)
        {
            try
            {
                // The result is discarded, but ToString still runs, so a null return throws and
                // CertInit returns 0 before certContext is touched.
                signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { StringTable.StringTable.GetString2(2212452) }).ToString();
                // certContext changes only when this call succeeds; on an exception the previous
                // value is kept.
                certContext = signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), System.Reflection.BindingFlags.InvokeMethod, null,
                   signObject, null).ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2213016) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// The certificate field readers call the same component method with certContext and a
        /// numeric selector: 1 in GetCertDN, 2 in GetCertUnitName, 4 in GetCertValidDate and 5
        /// here.
        /// </summary>
        public override String GetCertSN()
        {
            try
            {
                return signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { certContext, 5 /*VSecure_Certificate_SERIALNUMBER*/ }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2213048) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取单位名称信息
        /// </summary>
        public override String GetCertUnitName()
        {
            try
            {
                // Reads selector 2, which is expected to hold '@'-separated segments.
                String sSetStr = signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { certContext,
                    2 /*VSecure_Certificate_CN*/}).ToString();
                // Upper-cases the result of a second, argument-less call and tests it for a
                // string-table substring to choose the segment. For "a@b@c", a match returns "c"
                // and no match returns "b". For "a@b" with a match, index 2 is out of range, and
                // the IndexOutOfRangeException is caught, giving "".
                if (signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114308), System.Reflection.BindingFlags.InvokeMethod, null, signObject, null).ToString().ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
                {
                    return sSetStr.Split('@')[2];

                }
                else
                {
                    return sSetStr.Split('@')[1];
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2213084) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        public override String GetCertValidDate()
        {
            try
            {
                return signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { certContext, 4 /*VSecure_Certificate_DATE*/}).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2213122) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The Unit argument is not used; selector 1 is read.
        /// </summary>
        public override String GetCertDN(String Unit)
        {
            try
            {
                return signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { certContext, 1 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2213162) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the stored field directly, so the result is null, not "", before CertInit or
        /// after CAClose.
        /// </summary>
        public override String GetCertConext()
        {
            try
            {
                return certContext;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2213202) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The Exception argument is not used. The component receives the data, certContext and the
        /// fixed flags 0 and 1, and its result is returned as text.
        /// </summary>
        public override String SignData(String data, Int16 Exception)
        {
            try
            {
                return signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114598), System.Reflection.BindingFlags.InvokeMethod, null,
                                               signObject, new Object[] { data, certContext, 0, 1 }).ToString();
            }
            catch (Exception ex)
            {
                // The input data is appended to the error log.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2213244) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }

        /// <summary>
        /// Only Source and Cert reach the component; sDProtected and the flag arguments appear only
        /// in the error log. A true result gives the success string (entry 11324) and false gives
        /// the failure string (entry 69826), the same pair DataVerifyOnServer returns.
        /// </summary>
        public override String DataVerify(String Source, String sDProtected, String Cert, Int16 ExceptionFlags, String pCertInfo, Int16 Flags, Int16 Exception)
        {
            try
            {
                // Convert.ToBoolean accepts a bool or a "True"/"False" string; any other value
                // throws and is caught, giving the failure string.
                if (Convert.ToBoolean(signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), BindingFlags.InvokeMethod, null,
                                signObject, new object[] { Source, Cert, 0 })))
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
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2213270) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + Source + StringTable.StringTable.GetString2(94774) + sDProtected + StringTable.StringTable.GetString2(94796) + Cert);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Works without CAInit because it creates the component itself when signObject is null.
        /// Before verifying, it passes the configured license to the same method CertInit calls
        /// with the default value.
        /// </summary>
        public override string DataVerifyOnServer(string Source, string sDProtected, string Cert)
        {
            try
            {

                if (signObject == null)
                {
                    Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
                    signObject = Activator.CreateInstance(type);
                }
                // AppSettings returns null for a missing key, and that null is passed to the
                // component unchanged.
                string gzt5LicenseKey = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2205842)];
                (signObject).GetType().InvokeMember(StringTable.StringTable.GetString2(543636), System.Reflection.BindingFlags.InvokeMethod, null, signObject, new Object[] { gzt5LicenseKey });

                // Source and Cert are checked with the fixed flag 0. A null result makes
                // isok.ToString() throw, which is caught and gives the failure string.
                object isok = signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), BindingFlags.InvokeMethod, null,
                          signObject, new object[] { Source, Cert, 0 });
                // An empty result is treated as failure before any boolean conversion is tried. A
                // non-empty string that is not "True" or "False" throws in Convert.ToBoolean and
                // also ends in failure.
                if (!string.IsNullOrEmpty(isok.ToString()))
                {
                    if (Convert.ToBoolean(isok))
                    {
                        return StringTable.StringTable.GetString2(11324);
                    }
                    else
                    {
                        return StringTable.StringTable.GetString2(69826);
                    }
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2213296) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Calls the argument-less method that GetEncryptSK also uses to get a public key when no
        /// key file exists.
        /// </summary>
        public override String GetCertEncrypt()
        {
            try
            {
                return signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod, null,
                 signObject, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2213328) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// pubEx is a file path. File.Exists returns false for null, empty or missing paths, so
        /// those fall through to the component's own certificate. Either key is passed with data
        /// and flag 0 to the encryption method, and errors give "".
        /// </summary>
        public override string GetEncryptSK(string data, string pubEx)
        {
            string returnStr = "";

            if (File.Exists(pubEx))
            {
                // Logs that the key comes from the file.
                ShowLog(StringTable.StringTable.GetString2(2213370));
                // The read is outside the try, so an I/O error here reaches the caller instead of
                // returning "".
                string publicKey = File.ReadAllText(pubEx);
                // Each Replace removes every occurrence of a string-table marker, leaving only the
                // key body, which the encryption method receives.
                publicKey = publicKey.Replace(StringTable.StringTable.GetString2(82702), "")
                    .Replace(StringTable.StringTable.GetString2(82760), "")
                    .Replace(StringTable.StringTable.GetString2(77326), "");
                publicKey = publicKey.Replace(StringTable.StringTable.GetString2(80340), "");
                publicKey = publicKey.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {

                    returnStr = signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod, null,
                       signObject, new object[] { data, publicKey, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2213402) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace);
                    returnStr = "";
                }
            }
            else
            {
                // Logs that the key comes from the component.
                ShowLog(StringTable.StringTable.GetString2(2213436));
                try
                {
                    // Uses the same call as GetCertEncrypt; if it fails, the encryption is skipped
                    // and "" is returned.
                    string publicKey = signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod, null,
                       signObject, null).ToString();
                    returnStr = signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod, null,
                       signObject, new object[] { data, publicKey, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2213468) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace);
                    returnStr = "";
                }
            }
            return returnStr;
        }

        public override String GetDecryptSK(string data)
        {
            try
            {
                // Passes the data with the fixed flag 0 and returns the component's text result,
                // or "" after logging an error.
                return signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(115006), System.Reflection.BindingFlags.InvokeMethod, null,
                 signObject, new object[] { data, 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2213502) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace);
                return "";
            }



        }
        /// <summary>
        /// js返回对应的语句
        /// </summary>
        public override StringBuilder EpClientJS()
        {

            // Each AppendLine ends its entry with Environment.NewLine, so the fragments come out
            // one per line in the order shown.
            StringBuilder sb = new StringBuilder();
            string license = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2205842)];
            // An empty or missing setting falls back to the same default that CertInit passes to
            // the component.
            if (string.IsNullOrEmpty(license))
            {
                license = StringTable.StringTable.GetString2(2212452);
            }
            // The license is placed between fixed fragments here and again in three later lines.
            sb.AppendLine(StringTable.StringTable.GetString2(1109814) + license + StringTable.StringTable.GetString2(1663464));
            sb.AppendLine(StringTable.StringTable.GetString2(1663590));
            sb.AppendLine(StringTable.StringTable.GetString2(546806));
            sb.AppendLine(StringTable.StringTable.GetString2(1031732));
            sb.AppendLine(StringTable.StringTable.GetString2(1032076));
            sb.AppendLine(StringTable.StringTable.GetString2(2213532) + license + StringTable.StringTable.GetString2(2213668));
            sb.AppendLine(StringTable.StringTable.GetString2(121136));

            sb.AppendLine(StringTable.StringTable.GetString2(1663992));
            sb.AppendLine(StringTable.StringTable.GetString2(2214016) + license + StringTable.StringTable.GetString2(2214160));
            sb.AppendLine(StringTable.StringTable.GetString2(268398));
            sb.AppendLine(StringTable.StringTable.GetString2(122220));


            sb.AppendLine(StringTable.StringTable.GetString2(1664346));
            sb.AppendLine(StringTable.StringTable.GetString2(1664678));
            sb.AppendLine(StringTable.StringTable.GetString2(1034834) + license + StringTable.StringTable.GetString2(1665062));
            sb.AppendLine(StringTable.StringTable.GetString2(1087586));
            sb.AppendLine(StringTable.StringTable.GetString2(1665314));

            return sb;
        }

        /// <summary>
        /// 返回单独使用不依赖EpClientJS的OBJ对象，如果不存在设置为“”
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder _script = new StringBuilder();
            // Two fixed lines that do not depend on configuration.
            _script.AppendLine(StringTable.StringTable.GetString2(554006));
            _script.AppendLine(StringTable.StringTable.GetString2(1665612));
            return _script;
        }

        /// <summary>
        /// 返回单独使用不依赖EpClientJS的JS，如果不存在设置为“”
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            // An empty builder rather than null, so callers can append or print it directly.
            return new StringBuilder();
        }
        /// <summary>
        /// 如果对实现类的标签名有要求在jsp页面就使用此函数进行调用，如果无要求则返回空
        /// </summary>
        public override string EpClientAxdName()
        {
            // An empty name, so no particular tag name is required.
            return "";
        }

        /// <summary>
        /// 验证PIN码的合法性
        /// </summary>
        /// <returns>1：合法；0：非法；2、异常</returns>
        public override Int32 CheckUserPin(string strPIN)
        {
            try
            {
                // The ActiveX wrapper is put through BeginInit, added to a Form that is never
                // shown, then EndInit, so it is sited in a container before its method is called.
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                Form f = new Form();
                axDocEdit.BeginInit();
                f.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                // Only a result of exactly 1 counts as valid; any other value returns 0, and an
                // exception returns 2.
                int result = axDocEdit.CheckUserPin(19, strPIN, StringTable.StringTable.GetString2(884852));
                if (result == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2214484) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// USBKye的索引号返回
        /// </summary>
        public override int GetCerType()
        {
            // A fixed index regardless of the device present.
            return 1;
        }

        /// <summary>
        /// 返回需要的信息的字典，key为要返回的类型，value为转出的字符
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with three fixed string-table pairs is built on every call, so
            // callers may change it freely.
            return new Dictionary<string, string>() {
                {StringTable.StringTable.GetString2(122908),StringTable.StringTable.GetString2(122920)},
                {StringTable.StringTable.GetString2(122932),StringTable.StringTable.GetString2(1665852) },
                {StringTable.StringTable.GetString2(125756),StringTable.StringTable.GetString2(1668664) }
            };

        }

        /// <summary>
        /// 读取设备编号
        /// </summary>
        public override string GetDeviceNum()
        {
            // The control is built through the same sited-in-a-hidden-Form sequence as
            // CheckUserPin, read once with argument 4, and then disposed.
            AxOCXTOCHENLib.AxOcxToChen gzttsongbase = null;
            try
            {

                gzttsongbase = new AxOCXTOCHENLib.AxOcxToChen();
                gzttsongbase.BeginInit();
                Form f = new Form();
                f.Controls.Add(gzttsongbase);
                gzttsongbase.EndInit();
                string result = gzttsongbase.ReadSerial(4);
                gzttsongbase.Dispose();
                // A null serial is returned as-is here, unlike GetDeviceNumWithLic, which turns it
                // into "".
                return result;


            }
            catch (Exception ex)
            {
                // Logs the error and then rethrows, so callers get an exception instead of an
                // empty value.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2214518) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// 获取设备编号之前先加载授权
        /// </summary>
        public override string GetDeviceNumWithLic(string licence)
        {
            AxOCXTOCHENLib.AxOcxToChen gzttsongbase = null;
            try
            {

                gzttsongbase = new AxOCXTOCHENLib.AxOcxToChen();
                gzttsongbase.BeginInit();
                Form f = new Form();
                f.Controls.Add(gzttsongbase);
                gzttsongbase.EndInit();
                // The license is loaded into the control before the serial is read.
                gzttsongbase.XSAddAboutLicense(licence);
                string result = gzttsongbase.ReadSerial(4);
                gzttsongbase.Dispose();
                // A null serial becomes "", so callers always get a string when no exception
                // occurs.
                if (result == null)
                {
                    result = "";
                }
                return result;


            }
            catch (Exception ex)
            {
                // Uses the same log prefix as GetDeviceNum and also rethrows the exception.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2214518) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2212424) + ex.StackTrace);
                throw ex;
            }
        }
    }


}
