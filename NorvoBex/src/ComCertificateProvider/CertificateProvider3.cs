/*
 * Wraps a COM control created from a fixed CLSID and exposes it through the CommonCA overrides for
 * certificate lookup, signing, verification and key encryption and decryption. CAInit must run
 * first to put the control in csp. CertInit then asks the control for a value kept in _pinNo and
 * uses it to fetch a certificate string kept in certSN. The certificate getters reuse certSN
 * through CheckPinNo, and signing and decryption first pass DoPIN, which may open a PIN dialog.
 * CheckUserPin and GetDeviceNumWithLic create their own control instances and leave the shared
 * fields alone.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Configuration;
using NorvoBex;

namespace ComCertificateProvider
{
    internal class CertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set by the first control call in CertInit and passed as the first argument to most later
        /// control calls. An empty value makes CertInit return 0.
        /// </summary>
        string _pinNo = "";

        /// <summary>
        /// Created by CAInit and set to null by CAClose. A call made while it is null throws, and
        /// the calling method's catch logs the error and returns that method's failure value.
        /// </summary>
        object csp;//控件

        /// <summary>
        /// Certificate string fetched in CertInit with selector 1, refilled by CheckPinNo when
        /// empty, passed to the detail lookups and returned unchanged by GetCertConext.
        /// </summary>
        string certSN = "";//签名证书
        /// <summary>
        /// GetProgID returns this array itself, so a caller that writes into it changes it for this
        /// instance.
        /// </summary>
        string[] _progID = { ResourceStrings.StringTable.uxNGTSVKIAB(44538), ResourceStrings.StringTable.uxNGTSVKIAB(44596) };

        public override int CAType()
        {
            return 235;
        }

        public override string[] GetProgID()
        {
            return _progID;
        }

        /// <summary>
        /// Resolves the COM type from a table-held CLSID and creates an instance. Returns 1 on
        /// success. Returns 0 after logging if the class is not registered or creation fails.
        /// </summary>
        public override int CAInit(int isShowExitSignout)
        {
            try
            {
                Type offcn = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.uxNGTSVKIAB(32184)));
                csp = Activator.CreateInstance(offcn);
                return 1;
            }
            catch (Exception ex)
            {
                // The log entry is the exception message, a newline, a table label and the stack
                // trace. The other catch blocks below build their entries the same way, each with
                // its own leading label.
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(295940) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Later calls that use csp need CAInit to run again first.
        /// </summary>
        public override void CAClose()
        {
            csp = null;
        }

        /// <summary>
        /// Two control calls run in order. The first takes no arguments and must return a non-empty
        /// value, otherwise the method returns 0. That value is then passed with selector 1 to
        /// fetch certSN. A null result from either call makes ToString throw, which the catch turns
        /// into 0.
        /// </summary>
        public override int CertInit(int type, string pinNo, string context)
        {
            try
            {
                _pinNo = csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32316), BindingFlags.InvokeMethod, null, csp, null).ToString();
                if (String.IsNullOrEmpty(_pinNo))
                {
                    return 0;
                }

                // GetCertEncrypt calls this same control method with selector 0 instead of 1.
                certSN = csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32340), BindingFlags.InvokeMethod, null, csp, new object[] { _pinNo, 1 }).ToString();

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(296000) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 检测PinNO
        /// </summary>
        /// <returns></returns>
        bool CheckPinNo(string strSN)
        {
            // A non-empty strSN returns true without asking the control. Only an empty value
            // triggers a fresh lookup, and that result is kept in certSN and then tested.
            if(String.IsNullOrEmpty(strSN))
            {
                // Same call and selector as in CertInit, so an emptied certSN can be refilled
                // without running CertInit again. _pinNo must already be set by CertInit.
                strSN = csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32340), BindingFlags.InvokeMethod, null, csp, new object[] { _pinNo, 1 }).ToString();
                certSN = strSN;

                if (!String.IsNullOrEmpty(strSN))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取证书唯一标识(SN)
        /// </summary>
        /// <returns>返回用户证书唯一标识(不可为空)</returns>
        public override string GetCertSN()
        {
            try
            {
                // Asks the control's detail method for selector 2 of certSN. The getters below use
                // the same method and differ only in the selector: 49, 6 and 33.
                if (CheckPinNo(certSN))
                {
                    return csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32396), BindingFlags.InvokeMethod, null, csp, new object[] { certSN, 2 }).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(296032) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns>返回用户证书单位名称</returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (CheckPinNo(certSN))
                {
                    // Same lookup as GetCertSN, with selector 49.
                    return csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32396), BindingFlags.InvokeMethod, null, csp, new object[] { certSN, 49 }).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(296068) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (CheckPinNo(certSN))
                {
                    // Same lookup as GetCertSN, with selector 6.
                    return csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32396), BindingFlags.InvokeMethod, null, csp, new object[] { certSN, 6 }).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(296106) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string context)
        {
            try
            {
                if (CheckPinNo(certSN))
                {
                    // Same lookup as GetCertSN, with selector 33.
                    return csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32396), BindingFlags.InvokeMethod, null, csp, new object[] { certSN, 33 }).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(296146) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns certSN itself once it is non-empty, not a field looked up from it.
                if (CheckPinNo(certSN))
                {
                    return certSN;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(296186) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// DoPIN must succeed before the control signs sDoc with _pinNo. If the PIN is refused or
        /// the dialog is cancelled, the method returns an empty string and does not sign.
        /// </summary>
        public override string SignData(string sDoc, short sType)
        {
            try
            {
                if (DoPIN())
                {
                    return csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32614), BindingFlags.InvokeMethod, null, csp, new object[] { _pinNo, sDoc }).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                // The log entry ends with the full sDoc text after the stack trace.
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(296228) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace + ResourceStrings.StringTable.uxNGTSVKIAB(32656) + sDoc);

                return "";
            }
        }

        /// <summary>
        /// Asks the control whether _pinNo is already unlocked and converts the result with
        /// Convert.ToBoolean. If it is unlocked, no dialog appears. If not, the user gets one PIN
        /// entry per call, with no retry loop. A cancelled dialog or a wrong PIN returns false.
        /// </summary>
        bool DoPIN()
        {
            bool b = Convert.ToBoolean(csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32670), BindingFlags.InvokeMethod, null, csp, new object[] { _pinNo }));
            if (b)
            {
                return true;
            }
            else
            {
                PinDialogs.PinEntryDialog ss = new PinDialogs.PinEntryDialog();
                // ShowDialog blocks until the dialog closes. The PIN is read afterwards only if
                // the dialog was confirmed.
                if (ss.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                string pin = ss.GetPin();
                // The control's PIN check returns a string. Only a value equal to table entry 4504
                // counts as correct, and anything else is treated as a wrong PIN.
                string re = csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32702), BindingFlags.InvokeMethod, null, csp, new object[] { _pinNo, pin }).ToString();
                if (re == ResourceStrings.StringTable.uxNGTSVKIAB(4504))
                {
                    return true;
                }
                else
                {
                    // Modal message box, shown before returning false so the user sees why the
                    // operation stopped.
                    MessageBox.Show(ResourceStrings.StringTable.uxNGTSVKIAB(32738));
                    return false;
                }
            }
        }

        /// <summary>
        /// Sends _pinNo, cert and sign to the control. A control result equal to entry 4504 maps to
        /// entry 4400. Any other result, and any exception, maps to entry 4504. Callers must
        /// therefore test against these two entries, not against the control's raw values.
        /// </summary>
        public override string DataVerify(string cert, string src, string sign, short srcType, string context, short signType, short outSignType)
        {
            try
            {
                string r = csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32764), BindingFlags.InvokeMethod, null, csp, new object[] { _pinNo, cert, sign }).ToString();
                if (r == ResourceStrings.StringTable.uxNGTSVKIAB(4504))
                {
                    return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
                }
                else
				 {
                    return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(296254) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace + ResourceStrings.StringTable.uxNGTSVKIAB(32818) + cert + ResourceStrings.StringTable.uxNGTSVKIAB(32832) + src + ResourceStrings.StringTable.uxNGTSVKIAB(32854) + sign);
                return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
            }
        }

        /// <summary>
        /// Returns entry 4504, the same value DataVerify returns for a non-matching result.
        /// </summary>
        public override string DataVerifyOnServer(string cert, string sign, string source)
        {
            return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
        }

        /// <summary>
        /// 获取加密证书(如果存在)
        /// <returns>返回加密的证书内容进行字符串形式base64编码的结果,出错返回空字符串</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Does not go through CheckPinNo or DoPIN. It relies on _pinNo having been set by
                // CertInit.
                return csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32340), BindingFlags.InvokeMethod, null, csp, new object[] { _pinNo, 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(296280) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取加密的密钥
        /// <param name="keyValue"></param>
        /// <param name="key"></param>
        /// <returns></returns> 
        public override string GetEncryptSK(string keyValue, string key)
        {
            //结果
            List<string> ls = new List<string>();
            //分段内容
            string seDstr = "";
            // Input is split into 200-character chunks, each sent to the control separately and
            // joined with the separator in order. For 450 characters, k = 2, giving chunks of 200,
            // 200 and 50. Exactly 200 characters skips this branch and stays one chunk. For 400
            // characters no remainder chunk is added. keyValue
            // must not be null: this runs outside any try, so a null throws to the caller.
            if (keyValue.Length > 200)
            {
                //完整的200字符段数
                int k = keyValue.Length / 200;
                //每200个字符取出放在列表里
                for (int i = 0; i < k; i++)
                {
                    seDstr = keyValue.Substring(i * 200, 200);
                    ls.Add(seDstr);
                }
                //剩余的位数
                if (k * 200 < keyValue.Length)
                {
                    seDstr = keyValue.Substring(k * 200, keyValue.Length - k * 200);
                    ls.Add(seDstr);
                }
            }
            else
            {
                ls.Add(keyValue);
            }

            // Two paths follow. If key names an existing file, its text is cleaned and passed with
            // each chunk to one control method. Otherwise each chunk goes to a different control
            // method with _pinNo and 0. File.Exists returns false for a null or invalid path, so
            // such keys take the second path.
            string BZJSK = "";
            if (System.IO.File.Exists(key))
            {
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(296322));
                // Despite its name, filepath holds the file's contents with four table strings
                // removed, not a path.
                string filepath = System.IO.File.ReadAllText(key).Replace(ResourceStrings.StringTable.uxNGTSVKIAB(752), "").Replace(ResourceStrings.StringTable.uxNGTSVKIAB(810), "");
                filepath = filepath.Replace(ResourceStrings.StringTable.uxNGTSVKIAB(864), "");
                filepath = filepath.Replace(ResourceStrings.StringTable.uxNGTSVKIAB(870), "");

                try
                {
                    foreach (var chunk in ls)
                    {
                        // Each chunk's result is followed by separator entry 32984. GetDecryptSK
                        // splits on that same entry, so both methods must keep using it.
                        BZJSK += csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32940), BindingFlags.InvokeMethod, null, csp, new object[]
                             {chunk,filepath }).ToString() + ResourceStrings.StringTable.uxNGTSVKIAB(32984);
                    }
                    // TrimEnd removes every trailing '★' character, so a final chunk result that
                    // ends in that character loses it as well.
                    return BZJSK.TrimEnd(new char[] { '★' });
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(296354) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace);
                    return "";
                }
                finally
                {
                    // Runs after both the return and the catch. It deletes a file built from
                    // Application.StartupPath and a table string, not the file named by key.
                    // File.Delete does nothing if that file does not exist.
                    System.IO.File.Delete(Application.StartupPath + ResourceStrings.StringTable.uxNGTSVKIAB(33022));
                }

            }
            // Reached only when key is not an existing file.
            ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(296388));


            try
            {
                foreach (var chunk in ls)
                {
                    // This path calls the control with _pinNo directly and does not go through
                    // DoPIN first.
                    BZJSK += csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(33072), BindingFlags.InvokeMethod, null, csp, new object[]
                        { _pinNo, chunk,0 }).ToString() + ResourceStrings.StringTable.uxNGTSVKIAB(32984);
                }
                // Same trailing-character trim as in the file path above.
                return BZJSK.TrimEnd('★');
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(296420) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 根据加密的密钥取得明文钥
        /// <param name="BZJSK"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string BZJSK)
        {
            // Reverses GetEncryptSK. After DoPIN succeeds, the input is split on separator entry
            // 32984 and each piece is decrypted in order, and the results are joined with no
            // separator. StringSplitOptions.None keeps empty pieces, so input holding two
            // separators yields three control calls. A null BZJSK throws in Split, and the catch
            // returns an empty string.
            string aa = "";
            string sz = "";
            string[] st = null;
            try
            {
                if (DoPIN())
                {
                    st = BZJSK.Split(new string[] { ResourceStrings.StringTable.uxNGTSVKIAB(32984) }, StringSplitOptions.None);
                    foreach (string chunk in st)
                    {
                        aa = csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(33144), BindingFlags.InvokeMethod, null, csp, new object[]
                        { _pinNo, chunk, 0 }).ToString();
                        sz += aa;
                    }
                    return sz;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(296454) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds client script lines from table strings. The app setting named by entry 296484
        /// supplies epClientUrl, with a table default when it is missing or empty. epJS stays empty
        /// outside an HTTP request.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            string epJS = "";
            string epClientUrl = System.Configuration.ConfigurationManager.AppSettings[ResourceStrings.StringTable.uxNGTSVKIAB(296484)];
            if (string.IsNullOrEmpty(epClientUrl))
            {
                epClientUrl = ResourceStrings.StringTable.uxNGTSVKIAB(296522);
            }
            if (HttpContext.Current != null)
            {
                // Appends the current millisecond (0 to 999), so the generated reference usually
                // differs between calls.
                epJS = HttpContext.Current.Request.ApplicationPath + ResourceStrings.StringTable.uxNGTSVKIAB(33814) + DateTime.Now.Millisecond;
            }
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(33914));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(34074));

            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(34546));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(34962));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(35376));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(35692));

            // epClientUrl is spliced into this line and the line two below it.
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(36006) + epClientUrl + ResourceStrings.StringTable.uxNGTSVKIAB(36142));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(36570));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(36962) + epClientUrl + ResourceStrings.StringTable.uxNGTSVKIAB(37132));

            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(37376));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(37790));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(38242));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(38602));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(39796));


            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(40578));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(40818));
            // When HttpContext.Current was null, the empty epJS is inserted here.
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(41216) + epJS + ResourceStrings.StringTable.uxNGTSVKIAB(41366));
            return sb;
        }

        /// <summary>
        /// Returns two fixed table lines and builds a new builder on each call.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(41726));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(41938));
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return ResourceStrings.StringTable.uxNGTSVKIAB(13234);
        }

        /// <summary>
        /// Unlike EpClientJS, this reads HttpContext.Current without a null check, so it must run
        /// during an HTTP request or it throws NullReferenceException.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();

            string strApp = System.Web.HttpContext.Current.Request.ApplicationPath + ResourceStrings.StringTable.uxNGTSVKIAB(42144);
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(42150) + strApp + ResourceStrings.StringTable.uxNGTSVKIAB(42226));

            return sb;
        }

        /// <summary>
        /// 验证PIN码
        /// <param name="strPIN"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPIN)
        {
            // Creates its own control instance. The locals csp and _pinNo hide the fields, so the
            // shared state is left unchanged and CAInit is not needed. No dialog is shown. The
            // method returns 1 only when the control's PIN check result equals entry 4504, and 0
            // on any other result or exception.
            try
            {
                Type offcn = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.uxNGTSVKIAB(32184)));
                object csp = Activator.CreateInstance(offcn);
                string _pinNo = csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32316), BindingFlags.InvokeMethod, null, csp, null).ToString();
                if (string.IsNullOrEmpty(_pinNo))
                {
                    return 0;
                }
                string rePin = csp.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(32702), BindingFlags.InvokeMethod, null, csp, new object[] { _pinNo, strPIN }).ToString();
                if (rePin.Equals(ResourceStrings.StringTable.uxNGTSVKIAB(4504)))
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
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(297086) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace);
                return 0;
            }

        }

        public override string GetDeviceNumWithLic(string license)
        {
            AxOCXTOCHENLib.AxOcxToChen ocx = null;
            Form frmOCX = null;
            try
            {
                // The ActiveX wrapper is added to a new Form between BeginInit and EndInit,
                // following the designer pattern for hosting such wrappers.
                ocx = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(ocx)).BeginInit();
                frmOCX = new Form();
                frmOCX.Controls.Add(ocx);
                ((System.ComponentModel.ISupportInitialize)(ocx)).EndInit();
                // The license must be applied before ReadSerial is called. ReadSerial is passed a
                // fixed argument of 4.
                ocx.XSAddAboutLicense(license);
                string serial = ocx.ReadSerial(4);
                // A null or empty serial both return an empty string.
                if (string.IsNullOrEmpty(serial))
                {
                    return "";
                }
                return serial;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(297120) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(295972) + ex.StackTrace);
                return "";
            }
            finally
            {
                if (ocx != null)
                {
                    // Runs on every exit path, so the control is disposed whether the serial was
                    // read, was empty or an exception was thrown.
                    ocx.Dispose();
                }
                frmOCX = null;
            }
        }

        public override int GetCerType()
        {
            return 2;
        }

        /// <summary>
        /// Builds a new dictionary on each call with three fixed table pairs. Dictionary.Add throws
        /// if two of the keys are ever equal.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add(ResourceStrings.StringTable.uxNGTSVKIAB(29190), ResourceStrings.StringTable.uxNGTSVKIAB(29202));
            dic.Add(ResourceStrings.StringTable.uxNGTSVKIAB(29214), ResourceStrings.StringTable.uxNGTSVKIAB(42362));
            dic.Add(ResourceStrings.StringTable.uxNGTSVKIAB(31974), ResourceStrings.StringTable.uxNGTSVKIAB(44342));

            return dic;
        }

        /// <summary>
        /// 是否需要检测CA有效期
        /// </summary>
        /// <returns></returns>
        public override bool IsCheckOverdue()
        {
            return true;
        }

        /// <summary>
        /// 是否需要检测Root
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            return false;
        }
    }
}
