/*
 * Implements the NorvoBex.CommonCA contract on top of a COM signing component that is created from
 * a CLSID held in the string table, and forwards each certificate operation to it as a late-bound
 * reflection call. CAInit, or CheckUserPin and GetDeviceNum lazily, create that object and keep it
 * in signClient. CAClose drops it, and later direct calls then fail inside their try blocks and
 * return "" or a failure value. CheckCertificateStatus is the shared gate used by CertInit,
 * GetCertEncrypt, CheckUserPin and GetDeviceNum. Server-side verification does not use the COM
 * object: it loads a separate assembly from disk. Two methods emit page script and object markup
 * built from string-table lines and an app setting.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Configuration;
using System.Collections.Generic;
using System.IO;
using System.Web;

namespace CertificateComBridge
{
    /// <summary>
    /// Most overrides catch every exception, write the message and stack trace through ShowLog, and
    /// return "", 0 or a fixed failure string instead of throwing. A caller therefore has to check
    /// return values, because no exception reaches it.
    /// </summary>
    internal class CertificateComProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Holds the late-bound COM instance and stays null until CAInit, CheckUserPin or
        /// GetDeviceNum creates it. Every InvokeMember call begins with signClient.GetType(), so a
        /// null here surfaces as a NullReferenceException in the caller's catch block.
        /// </summary>
        private Object signClient;
        /// <summary>
        /// Set true by CertInit when CheckCertificateStatus reports 1; nothing in this class sets
        /// it back.
        /// </summary>
        private bool certInitialized;

        public override int CAType()
        {
            return 44;
        }
        /// <summary>
        /// Returns the two-entry array initialised in the private region at the bottom of the
        /// class.
        /// </summary>
        public override string[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// Resolves the COM class from its CLSID string and instantiates it. The result is 1 on
        /// success, or 0 after logging when the GUID text is malformed or the instance cannot be
        /// created.
        /// </summary>
        public override int CAInit(int nAuthType)
        {
            try
            {
                //使用COM组件调用控件
                Type t = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(370372)));
                // Each successful call replaces any instance created earlier, so calling CAInit
                // twice leaves only the newer object in use.
                signClient = System.Activator.CreateInstance(t);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(370448) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only clears the reference and makes no explicit COM release, so the component stays
        /// alive until the runtime collects it.
        /// </summary>
        public override void CAClose()
        {
            if (signClient != null)
            {
                signClient = null;
            }
        }

        /// <summary>
        /// The outcome rests entirely on CheckCertificateStatus: 1 sets certInitialized and returns
        /// 1, and 0 returns 0. The file name and message arguments are not consulted.
        /// </summary>
        public override int CertInit(int nAuthType, string sInFileName, string sPerMessage)
        {
            try
            {
                if (CheckCertificateStatus() == 1)
                {
                    certInitialized = true;
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(370508) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace);
                return 0;
            }
        }

        //判断认证是否成功
        public int CheckCertificateStatus()
        {
            // Invokes one COM member with a single string argument and, if that is rejected,
            // invokes it again with a second string. A result of 1 means either attempt succeeded;
            // 0 means both were rejected or the call threw.
            try
            {
                // Convert.ToBoolean maps a COM boolean or a nonzero number to true and a null
                // return to false. Text other than "True" or "False" raises a FormatException,
                // which the catch below turns into 0.
                if (Convert.ToBoolean(signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(370540), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[] { StringTable.StringTable.GetString2(370570) })))
                {
                    return 1;
                }
                else
                {
                    // Reached only when the first argument was rejected. A true here returns the
                    // same 1, so callers cannot tell which of the two arguments was accepted.
                    if (Convert.ToBoolean(signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(370540), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[] { StringTable.StringTable.GetString2(370614) })))//使用默认口令访问未初始化UK
                    {
                        return 1;
                    }

                    return 0;
                }
            }
            catch (Exception)
            {
                // Any failure, including a null signClient, yields 0 without writing to the log.
                // That makes this the one method whose errors leave no trace in ShowLog.
                return 0;
            }
        }

        //获取证书序列号
        public override string GetCertSN()
        {
            try
            {
                // The COM return value is converted with ToString. A null return throws, and the
                // catch logs it and yields "".
                return signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(370652), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[] { }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(370694) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Follows the same pattern as GetCertSN: a no-argument COM call whose result is
                // stringified, with "" on any failure.
                return signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(370730), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[] { }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(370760) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace);
                return "";
            }
        }

        //获取证书截至日期
        public override string GetCertValidDate()
        {
            try
            {
                return signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(72590), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[] { }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(370798) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace);
                return "";
            }
        }

        //获取证书颁发者DN或者签名者DN
        public override string GetCertDN(string nType)
        {
            try
            {
                // The member is invoked with an empty argument list, so the value of nType never
                // reaches the component.
                return signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(370838), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[] { }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(370868) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace);
                return "";
            }
        }

        //获取证书上下文
        public override string GetCertConext()
        {
            try
            {
                // This member is shared with GetCertEncrypt and GetEncryptSK, which pass 1 where
                // this method passes 2. Unlike GetCertEncrypt, this method does not consult
                // CheckCertificateStatus first.
                return signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(370908), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[] { 2 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(370938) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace);
                return "";
            }
        }
        public override string SignData(string sPlainData, short nSignType)
        {
            try
            {
                // Only the plain text is forwarded; nSignType does not reach the component. The
                // returned signature is whatever the COM result's ToString produces.
                return signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(370980), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[] { sPlainData }).ToString();
            }
            catch (Exception ex)
            {
                // The failure log appends the full plain text after the stack trace.
                ShowLog(StringTable.StringTable.GetString2(371008) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + sPlainData);
                return "";
            }
        }
        public override string DataVerify(string sPlainData, string sCert, string sSignatureData, short nSignType, string strIdCard, short nCertType, short sourcetype)
        {
            // The COM member takes its arguments in the order plain text, signature, certificate,
            // which differs from this method's parameter order. strIdCard, the type codes and
            // sourcetype are not forwarded. The integer result is compared with 0, and 0 selects
            // the 11324 entry while anything else selects 69826.
            try
            {
                //0表示成功
                if (Convert.ToInt32(signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(371034), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[] { sPlainData, sSignatureData, sCert })) == 0)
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
                // The same 69826 entry is returned on exceptions, so callers cannot distinguish a
                // rejected signature from a failed call. The log includes the plain text,
                // certificate and signature.
                ShowLog(StringTable.StringTable.GetString2(371074) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + sPlainData + StringTable.StringTable.GetString2(94774) + sCert + StringTable.StringTable.GetString2(94796) + sSignatureData);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        //获取加密证书
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns "" at once when neither status argument is accepted, so no certificate
                // fetch is attempted on an unauthenticated device.
                if (CheckCertificateStatus() == 0)
                    return "";
                return signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(370908), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[] { 1 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(371100) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace);
                return "";
            }
        }

        //获取加密后的对称密钥
        public override string GetEncryptSK(string eCert, string n3DESKeyPath)
        {
            // Two paths produce the key. If the file at n3DESKeyPath exists, its cleaned text is
            // passed with eCert to the COM member. Otherwise a certificate is fetched from the
            // component with argument 1 and passed instead. A null COM result leaves _key as "".
            string _key = "";
            // File.Exists and ReadAllText sit outside any try block, so an I/O error while reading
            // the file propagates to the caller instead of returning "".
            if (System.IO.File.Exists(n3DESKeyPath))
            {
                ShowLog(StringTable.StringTable.GetString2(371142));
                string skey = System.IO.File.ReadAllText(n3DESKeyPath);

                // Each Replace removes every occurrence of its string-table entry. Together the
                // four calls strip those substrings from the file text before it is sent to the
                // component.
                skey = skey.Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");

                skey = skey.Replace(StringTable.StringTable.GetString2(80340), "");
                skey = skey.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    object objSkey = signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(371174), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[2] { eCert, skey });
                    if (objSkey != null)
                    {
                        _key = objSkey.ToString();
                    }
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(371192) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(371226));
                try
                {
                    // The certificate object returned here is passed unconverted as the second
                    // argument below, whereas the file branch passes a string.
                    object objCert = signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(370908), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[1] { 1 });
                    object objSkey = signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(371174), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[2] { eCert, objCert });
                    if (objSkey != null)
                    {
                        _key = objSkey.ToString();
                    }
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(371258) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace);
                    return "";
                }
            }

            return _key;
        }

        //解密 3DESKey
        public override string GetDecryptSK(string e3DESKeyCert)
        {
            try
            {
                // The encrypted key text is passed straight through, and the COM result is
                // stringified, with "" on any failure.
                return signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(371292), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[] { e3DESKeyCert }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(371310) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace);
                return "";
            }
        }

        //加载安全客户端js文件
        public override StringBuilder EpClientJS()
        {
            var sbEpClientJS = new StringBuilder();

#region 应用安全配置
            // The five empty defaults keep fileOcx[0] and fileOcx[1] valid when the app setting is
            // missing or empty.
            string[] fileOcx = new string[5] { "", "", "", "", "" };
            string fileSecurityOcx = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
            if (!string.IsNullOrEmpty(fileSecurityOcx))
            {
                // Split(':') replaces the defaults with one element per colon-separated part, so
                // "a:b" gives ["a","b"]. A value without a colon yields a single element, and the
                // later fileOcx[1] access then throws IndexOutOfRangeException, which this method
                // does not catch.
                fileOcx = fileSecurityOcx.Split(':');
            }
#endregion

            // The script is assembled as fixed string-table lines appended in a set order. The
            // 371372 entry is appended twice, here and near the end.
            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(371340));
            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(371372));

            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(371838));

            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(372250));

            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(372500));

            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(372878));

            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(373406));
            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(373756));
            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(374104));

            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(374474));

            // This is the only line that splices in configuration: fileOcx[0] and fileOcx[1] are
            // placed between three fixed pieces.
            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(374840) + fileOcx[0] + StringTable.StringTable.GetString2(375312) + fileOcx[1] + StringTable.StringTable.GetString2(375334));

            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(375720));

            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(376072));
            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(376492));
            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(376886));
            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(377234));
            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(377672));

            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(377932));

            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(378338));

            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(379114));

            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(371372));
            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(379494));
            sbEpClientJS.AppendLine(StringTable.StringTable.GetString2(379742));

            return sbEpClientJS;
        }

        //加载安全客户端 object 元素
        public override StringBuilder EpClientObj()
        {
            // Builds three fixed lines with no configuration input, producing the same text on
            // every call.
            var sbEpClientObj = new StringBuilder();

            sbEpClientObj.AppendLine(StringTable.StringTable.GetString2(379854));
            sbEpClientObj.AppendLine(StringTable.StringTable.GetString2(380068));
            sbEpClientObj.AppendLine(StringTable.StringTable.GetString2(380386));

            return sbEpClientObj;
        }

        //页面中引用类库的名字
        public override string EpClientAxdName()
        {
            return "";
        }

        //证书类型
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }


#region 服务端使用HB证书验证签名
        //服务端，验证签名者信息
        public override string DataVerifyOnServer(string sPlainData, string sCert, string sSignatureData)
        {
            try
            {
                // Loads the verifier type on every call and creates a fresh instance of it,
                // independent of signClient and of any device state.
                Type t = GetVerifierType();

                // The lookup is by public method name alone. If the type overloads that name,
                // GetMethod throws an AmbiguousMatchException, which is caught below and reported
                // as failure.
                System.Reflection.MethodInfo method = t.GetMethod(StringTable.StringTable.GetString2(371034));
                if (method == null)
                {
                    throw new Exception(StringTable.StringTable.GetString2(195464));
                }
                object sealObj = System.Activator.CreateInstance(t);
                object[] paraList = new object[] { sPlainData, sSignatureData, sCert };
                object resultObj = method.Invoke(sealObj, paraList);
                // Only a non-null result whose text equals the 69826 entry counts as failure. Any
                // other result, null included, returns the 11324 entry.
                if (resultObj != null && resultObj.ToString() == StringTable.StringTable.GetString2(69826))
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
                // Missing assemblies, types or methods and exceptions thrown by the verifier all
                // end here, are logged, and return the 69826 entry.
                ShowLog(StringTable.StringTable.GetString2(380810) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace);
                return StringTable.StringTable.GetString2(69826);
            }
        }
#endregion

        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so this provider contributes no script text.
            var sbEpClientJS = new StringBuilder();
            return sbEpClientJS;
        }

        /// <summary>
        /// Returns 1 when the status check passes and the COM PIN member returns 0. It returns 0
        /// when the check fails or the PIN is rejected, and 2 for an empty PIN or any exception.
        /// </summary>
        public override int CheckUserPin(string sCertPin)
        {
            try
            {
                //使用COM组件调用控件
                if (signClient == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(370372)));
                    signClient = System.Activator.CreateInstance(t);
                }

                // Only an empty string is caught here. A null PIN passes this test and is sent on
                // to the component.
                if (sCertPin == "")
                {
                    return 2;
                }
                if (CheckCertificateStatus() == 1)
                {
                    if (Convert.ToInt32(signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(380842), System.Reflection.BindingFlags.InvokeMethod, null, signClient, new Object[] { sCertPin })) == 0)
                    {
                        return 1;
                    }
                    return 0;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(380870) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace);
                return 2;
            }
        }

        public override string GetDeviceNum()
        {
            try
            {
                //使用COM组件调用控件
                if (signClient == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(370372)));
                    signClient = System.Activator.CreateInstance(t);
                }

                if (CheckCertificateStatus() == 1)
                {
                    // A null args array invokes the member with no arguments. If the result itself
                    // is null, its ToString throws, and the catch logs the error and returns "".
                    object deviceNum = signClient.GetType().InvokeMember(StringTable.StringTable.GetString2(380904), System.Reflection.BindingFlags.InvokeMethod, null, signClient, null);
                    if (string.IsNullOrEmpty(deviceNum.ToString()))
                    {
                        return "";
                    }
                    else
                    {
                        return deviceNum.ToString();
                    }
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(380944) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(370480) + ex.StackTrace);
                return "";
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call holding three fixed string-table pairs, so
            // callers can modify the result without affecting later calls.
            Dictionary<string, string> _dicInfo = new Dictionary<string, string>();
            _dicInfo.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            _dicInfo.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(380984));
            _dicInfo.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(384668));
            return _dicInfo;
        }

#region private
        private string[] progIds = { StringTable.StringTable.GetString2(385016), StringTable.StringTable.GetString2(385040) };
        private Type GetVerifierType()
        {
            // The base directory comes from MapPath when running inside an HTTP request, and from
            // the WinForms startup folder otherwise. The assembly file name is appended by plain
            // concatenation, so any separator must come from one of the two pieces.
            string path = "";
            if (HttpContext.Current != null)
            {
                path = HttpContext.Current.Server.MapPath(StringTable.StringTable.GetString2(195178));
            }
            else
            {
                path = System.Windows.Forms.Application.StartupPath;
            }

            System.Reflection.Assembly hebcaAssembly;
            try
            {
                // Assembly.LoadFile requires an absolute path. Any load error is rethrown as a
                // generic exception carrying a fixed message, and the original exception is
                // discarded.
                hebcaAssembly = System.Reflection.Assembly.LoadFile(path + StringTable.StringTable.GetString2(380606));
            }
            catch
            {
                throw new Exception(StringTable.StringTable.GetString2(380654));
            }
            // Assembly.GetType returns null rather than throwing when the name is absent, which
            // the check below turns into an exception.
            Type laSVSClienttype = hebcaAssembly.GetType(StringTable.StringTable.GetString2(380750));

            if (laSVSClienttype == null)
            {
                throw new Exception(StringTable.StringTable.GetString2(195378));
            }
            return laSVSClienttype;
        }
#endregion
    }


}
