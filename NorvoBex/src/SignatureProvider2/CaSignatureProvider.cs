/*
 * Adapts a COM component created from a CLSID to the abstract members of NorvoBex.CommonCA.
 * Certificate queries, signing, verification and key operations are forwarded to one shared
 * instance through late-bound InvokeMember calls. CAInit must run first to create that instance.
 * CertInit and SignData run a PIN check lazily and cache a success in userPinVerified until
 * CAClose; decryptedSymmetricKey is shared by CertInit, GetEncryptSK and GetDecryptSK. Other
 * members build browser script and markup from configuration, or host ActiveX controls in a hidden
 * Form to check a PIN or read a device number, and most members log failures via ShowLog and
 * return an empty or zero value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace SignatureProvider2
{
    //数字签名
    class CaSignatureProvider : NorvoBex.CommonCA
    {
        //ProgID
        private string[] progIds;
        //COM类实例
        private object caComObject;
        //是否已经验证过UserPIN
        private bool userPinVerified = false;
        //解密后对称密钥
        private string decryptedSymmetricKey = "";

        /// <summary>
        /// 获取CA证书类型
        /// </summary>
        /// <returns>
        /// CA证书类型
        /// </returns>
        public override int CAType()
        {
            // Constant type code that reads no instance state, so it can be asked for before
            // CAInit.
            return 183;
        }

        /// <summary>
        /// 获取ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the array built in the constructor itself, not a copy, so a caller that
            // writes into it changes what later calls see.
            return this.progIds;
        }

        /// <summary>
        /// 证书服务初始化
        /// </summary>
        /// <param name="initType"></param>
        /// <returns></returns>
        public override int CAInit(int initType)
        {
            try
            {
                // The CLSID text comes from the string table; GetTypeFromCLSID gives the COM type
                // and CreateInstance makes the object. Every COM-backed member dereferences
                // caComObject inside its try, so calling one before a successful CAInit throws
                // NullReferenceException and takes that member's failure path. initType does not
                // affect the result.
                Type t = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(94008)));
                caComObject = Activator.CreateInstance(t);

                // 1 means success and 0 failure, the same int convention CertInit returns.
                return 1;
            }
            catch (Exception ex)
            {
                // Failure is logged with message and stack trace, not rethrown; caComObject keeps
                // whatever value it had before this call.
                ShowLog(StringTable.StringTable.GetString2(1928266) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 证书服务关闭
        /// </summary>
        public override void CAClose()
        {
            // Dropping the reference leaves release of the COM object to the runtime.
            // decryptedSymmetricKey is not cleared here, so after a reopen CertInit skips
            // refetching it while it is non-empty.
            caComObject = null;
            // Resetting the flag makes the next CertInit or SignData repeat the PIN check.
            userPinVerified = false;
        }

        /// <summary>
        /// 证书配置信息读取
        /// </summary>
        /// <param name="initType"></param>
        /// <param name="certSource"></param>
        /// <param name="certParam"></param>
        /// <returns></returns>
        public override int CertInit(int initType, string certSource, string certParam)
        {
            try
            {
                // The check runs only until it has once succeeded; a true flag stays true until
                // CAClose, so repeated CertInit calls do not check again, while a false result is
                // retried on the next call.
                if (!userPinVerified)
                {
                    // The COM method is invoked by name with three empty strings;
                    // Convert.ToBoolean turns its return into the flag and throws if the value
                    // cannot be converted.
                    userPinVerified = Convert.ToBoolean(caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                        "",
                        "",
                        ""
                    }));
                }


                // The key is fetched once and then reused; an empty result leaves the field empty,
                // so the fetch repeats on the next call.
                if (string.IsNullOrEmpty(decryptedSymmetricKey))
                {
                    // A null return throws at ToString, which lands in the catch and makes
                    // CertInit return 0 even when the PIN check above succeeded.
                    decryptedSymmetricKey = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                        "",
                        "",
                        ""
                    }).ToString();
                }
                // The result reflects only the PIN state: a passed check with an empty key still
                // returns 1. initType, certSource and certParam are not read.
                return userPinVerified ? 1 : 0;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1928334) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // GetCertSN, GetCertUnitName, GetCertValidDate, GetCertDN and GetCertConext all
                // call the same COM method name; only the single string argument differs between
                // them.
                object SN = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                    StringTable.StringTable.GetString2(81956)
                });
                // Callers get an empty string both for an empty result and, through the catch, for
                // a null one that throws at ToString.
                if (!string.IsNullOrEmpty(SN.ToString()))
                {
                    return SN.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1928370) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // The result is split on '@' and the second segment is returned; Substring(0)
                // leaves it unchanged. For example "a@b@c" gives "b", while a value with no '@'
                // throws IndexOutOfRangeException, which is logged and becomes an empty string.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                    StringTable.StringTable.GetString2(94336)
                }).ToString().Split('@')[1].ToString().Substring(0);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1928410) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期至
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Returned exactly as the component formats it; no date parsing happens here.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                    StringTable.StringTable.GetString2(94392)
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1928452) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书DN
        /// </summary>
        /// <param name="certSN"></param>
        /// <returns></returns>
        public override string GetCertDN(string certSN)
        {
            try
            {
                // certSN is not passed to the component; the DN comes from the same query method
                // with a fixed argument from the string table.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                    StringTable.StringTable.GetString2(94454)
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1928496) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书关联信息
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Uses the same argument string as GetCertEncrypt but a different COM method name.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                    StringTable.StringTable.GetString2(94510)
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1928540) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="signType"></param>
        /// <returns></returns>
        public override string SignData(string sourceData, short signType)
        {
            try
            {
                // Same lazy PIN check as CertInit, so signing works after CAInit even if CertInit
                // was never called. A false result does not stop the signing call below.
                if (!userPinVerified)
                {
                    userPinVerified = Convert.ToBoolean(caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                        "",
                        "",
                        ""
                    }));
                }

                // The component receives the data, a fixed string from the table and true; its
                // result is converted to a string unchanged. signType is not forwarded.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94574), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                    sourceData,
                    StringTable.StringTable.GetString2(94602),
                    true
                }).ToString();
            }
            catch (Exception ex)
            {
                // The log line also appends sourceData, so the data being signed is written to the
                // log on failure.
                ShowLog(StringTable.StringTable.GetString2(1928586) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + sourceData);
                return "";
            }
        }

        /// <summary>
        /// 证书验签
        /// </summary>
        /// <param name="destData"></param>
        /// <param name="destSignValue"></param>
        /// <param name="sIdCertValue"></param>
        /// <param name="verifyType"></param>
        /// <param name="result"></param>
        /// <param name="option"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public override string DataVerify(string destData, string destSignValue, string sIdCertValue, short verifyType, string result, short option, short flag)
        {
            try
            {
                // Only sIdCertValue and a fixed string reach the component; destData and
                // destSignValue appear only in the error log. The boolean result picks one of two
                // table strings.
                if (Convert.ToBoolean(caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94672), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                    sIdCertValue,
                    StringTable.StringTable.GetString2(169840)
                })))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    // This string is also the catch value, so an exception and a negative result
                    // look the same to the caller.
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1928616) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + destData + StringTable.StringTable.GetString2(94774) + destSignValue + StringTable.StringTable.GetString2(94796) + sIdCertValue);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 在线验证数据签名原文/签名值
        /// </summary>
        /// <param name="destData"></param>
        /// <param name="destSignValue"></param>
        /// <param name="verifyResult"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string destData, string destSignValue, string verifyResult)
        {
            // Makes no call and always returns the same string DataVerify uses for a negative
            // result.
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// 获取加密证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // A COM method distinct from the certificate query method, with the same argument
                // GetCertConext passes.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                    StringTable.StringTable.GetString2(94510)
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1928646) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取加密对称密钥
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="cerFilePath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string sourceData, string cerFilePath)
        {
            string sCertdata = "", sReturn = "";
            // Two paths: with an existing file, its text is stripped of four table strings and
            // handed to the component; otherwise the key comes from the three-empty-string call
            // CertInit uses. Both then pass sourceData to the same COM method with different
            // second arguments. File.Exists is false for null or empty paths, which send them to
            // the second path.
            if (File.Exists(cerFilePath))
            { 
                ShowLog(StringTable.StringTable.GetString2(1928692));
                // ReadAllText and the Replace calls sit outside any try, so an I/O error while
                // reading propagates to the caller instead of being logged.
                sCertdata = File.ReadAllText(cerFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                sCertdata = sCertdata.Replace(StringTable.StringTable.GetString2(80340), "");
                sCertdata = sCertdata.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // Overwrites the shared key field before sourceData is processed; if the next
                    // call throws, the field keeps this new value.
                    decryptedSymmetricKey = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94956), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                        sCertdata,
                        StringTable.StringTable.GetString2(169840)
                    }).ToString();
                    sReturn = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                        sourceData,
                        StringTable.StringTable.GetString2(1928728)
                    }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(1928738) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace);
                    sReturn = "";
                }
            }
            else
            {
                // This log entry is written before the try, so it appears even when the COM calls
                // then fail.
                ShowLog(StringTable.StringTable.GetString2(1928776));
                try
                {
                    // Refreshes the shared key field on every call in this branch, unlike
                    // CertInit, which fills it only while it is empty.
                    decryptedSymmetricKey = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                        "",
                        "",
                        ""
                    }).ToString();
                    sReturn = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                        sourceData,
                        StringTable.StringTable.GetString2(95072)
                    }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(1928812) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace);
                    sReturn = "";
                }
            }
            // An empty string signals failure on either path.
            return sReturn;
        }

        /// <summary>
        /// 解密对称密钥
        /// </summary>
        /// <param name="destData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string destData)
        {
            try
            {
                // The shared key field is refreshed before every decryption, although the call
                // below receives only destData and a fixed table string.
                decryptedSymmetricKey = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                    "",
                    "",
                    ""
                }).ToString();
                // A null return from the component throws at ToString and comes back as an empty
                // string through the catch.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95170), BindingFlags.InvokeMethod, null, caComObject, new object[] {
                    destData,
                    StringTable.StringTable.GetString2(169840)
                }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1928850) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder ssb = new StringBuilder();
            // When the setting is missing or empty, a default name from the string table is used;
            // the name is then inserted twice into each of two script lines.
            string projectname = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1928884)];
            string url = "";
            string ServerID = "";
            string AppID = "";
            string GroupID = "";
            string Appearance = "";
            string SignType = "";
            string Logo = "";
            string color = "";
            if (string.IsNullOrEmpty(projectname))
            {
                projectname = StringTable.StringTable.GetString2(1928930);
            }
            // The setting holds eight '@'-separated fields in fixed order. For example
            // "u@s@a@g@p@t@l@c" sets url to "u" and color to "c". Fewer than eight fields throws
            // IndexOutOfRangeException, which nothing here catches; extra fields are ignored. With
            // no setting all eight values stay empty.
            string hebcSetting = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1929494)];
            if (!string.IsNullOrEmpty(hebcSetting))
            {
                // Each line splits the same string again, so every field index reads from
                // identical array contents.
                url = hebcSetting.Split('@')[0];
                ServerID = hebcSetting.Split('@')[1];
                AppID = hebcSetting.Split('@')[2];
                GroupID = hebcSetting.Split('@')[3];
                Appearance = hebcSetting.Split('@')[4];
                SignType = hebcSetting.Split('@')[5];
                Logo = hebcSetting.Split('@')[6];
                color = hebcSetting.Split('@')[7];
            }
            // Lines are appended in a fixed order; only projectname and the eight setting values
            // vary between calls.
            ssb.AppendLine(StringTable.StringTable.GetString2(95246));
            ssb.AppendLine(StringTable.StringTable.GetString2(170066));
            ssb.AppendLine(StringTable.StringTable.GetString2(170316));
            ssb.AppendLine(StringTable.StringTable.GetString2(95964));
            ssb.AppendLine(StringTable.StringTable.GetString2(347686));
            ssb.AppendLine(StringTable.StringTable.GetString2(1381638));
            ssb.AppendLine(StringTable.StringTable.GetString2(1382168));
            ssb.AppendLine(StringTable.StringTable.GetString2(1382558));
            ssb.AppendLine(StringTable.StringTable.GetString2(349376) + projectname + StringTable.StringTable.GetString2(999404) + projectname + StringTable.StringTable.GetString2(1382980));
            ssb.AppendLine(StringTable.StringTable.GetString2(98328));
            ssb.AppendLine(StringTable.StringTable.GetString2(1358264) + projectname + StringTable.StringTable.GetString2(999404) + projectname + StringTable.StringTable.GetString2(1383246));
            ssb.AppendLine(StringTable.StringTable.GetString2(98936));
            ssb.AppendLine(StringTable.StringTable.GetString2(99328));
            ssb.AppendLine(StringTable.StringTable.GetString2(1929526));
            ssb.AppendLine(StringTable.StringTable.GetString2(1384360));
            ssb.AppendLine(StringTable.StringTable.GetString2(1384732));
            ssb.AppendLine(StringTable.StringTable.GetString2(1385076));
            ssb.AppendLine(StringTable.StringTable.GetString2(102236));
            ssb.AppendLine(StringTable.StringTable.GetString2(103716));
            ssb.AppendLine(StringTable.StringTable.GetString2(1930016));
            // url, ServerID and AppID are joined by the same table separator; the next line
            // carries the other five values.
            ssb.AppendLine(StringTable.StringTable.GetString2(1930564) + url + StringTable.StringTable.GetString2(1930722) + ServerID + StringTable.StringTable.GetString2(1930722) + AppID + StringTable.StringTable.GetString2(1930734));
            ssb.AppendLine(StringTable.StringTable.GetString2(1930830) + GroupID + StringTable.StringTable.GetString2(1931068) + Appearance + StringTable.StringTable.GetString2(1931222) + SignType + StringTable.StringTable.GetString2(1931380) + Logo + StringTable.StringTable.GetString2(1931634) + color + StringTable.StringTable.GetString2(1931684));
            ssb.AppendLine(StringTable.StringTable.GetString2(1932542));

            return ssb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder ssb = new StringBuilder();
            // Fixed markup from three table strings; no configuration or instance state is used.
            ssb.AppendLine(StringTable.StringTable.GetString2(1361930));
            ssb.AppendLine(StringTable.StringTable.GetString2(1932810));
            ssb.AppendLine(StringTable.StringTable.GetString2(1933030));
            return ssb;
        }

        public override string EpClientAxdName()
        {
            // This provider returns an empty name.
            return "";
        }

        /// <summary>
        /// 客户端JS文件引入
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder ssb = new StringBuilder();
            // Needs a live HttpContext: outside a web request HttpContext.Current is null and this
            // throws, since nothing here catches it. The table suffix is appended directly to
            // ApplicationPath.
            string virtualpath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            ssb.AppendLine(StringTable.StringTable.GetString2(188918) + virtualpath + StringTable.StringTable.GetString2(1933250));
            return ssb;
        }

        /// <summary>
        /// 正式和测试给页面使用的类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed table string, independent of configuration or state.
            return StringTable.StringTable.GetString2(69820);
        }

        public override int CheckUserPin(string certdata)
        {
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            Form container = null;
            try
            {

                // The control is placed in a Form that is never shown, added between BeginInit and
                // EndInit, the usual AxHost setup, before any of its methods are called.
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                container = new Form();
                ((ISupportInitialize)(axDocEdit)).BeginInit();
                container.Controls.Add(axDocEdit);
                ((ISupportInitialize)(axDocEdit)).EndInit();
                // Only a return of exactly 1 counts as verified. Results: 1 verified, 0 for any
                // other return, 2 when an exception occurs, so callers can tell a failed check
                // from a failure to run it.
                if (axDocEdit.CheckUserPin(4, certdata, StringTable.StringTable.GetString2(104678)) == 1)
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
                ShowLog(StringTable.StringTable.GetString2(1933324) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace);
                return 2;
            }
            finally
            {
                // This cleanup runs on every path, including the early returns inside the try.
                if (container != null)
                {
                    container.Close();
                }
                if (axDocEdit != null)
                {
                    ((Component)axDocEdit).Dispose();
                }
            }
        }

        public override string GetDeviceNumWithLic(string LIC)
        {
            AxOCXTOCHENLib.AxOcxToChen axOCXTOCHENLib = null;
            try
            {
                // Same hosting steps as CheckUserPin; the license string is registered with the
                // control before the serial is read.
                axOCXTOCHENLib = new AxOCXTOCHENLib.AxOcxToChen();
                ((ISupportInitialize)(axOCXTOCHENLib)).BeginInit();
                Form container = new Form();
                container.Controls.Add(axOCXTOCHENLib);
                ((ISupportInitialize)(axOCXTOCHENLib)).EndInit();
                axOCXTOCHENLib.XSAddAboutLicense(LIC);
                // Reads with argument 4, the same value GetDeviceNum uses; a null result becomes
                // an empty string.
                string returnValue = axOCXTOCHENLib.ReadSerial(4);
                ((Component)axOCXTOCHENLib).Dispose();
                if (returnValue == null)
                {
                    returnValue = "";
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1933362) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace);
                // Unlike most members, errors are rethrown after logging; throw ex restarts the
                // exception's stack trace here, though the logged trace keeps the original.
                throw ex;
            }
            finally
            {
            }
        }

        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen axOCXTOCHENLib = null; Form container = null;
            try
            {
                axOCXTOCHENLib = new AxOCXTOCHENLib.AxOcxToChen();
                ((ISupportInitialize)(axOCXTOCHENLib)).BeginInit();
                container = new Form();
                container.Controls.Add(axOCXTOCHENLib);
                ((ISupportInitialize)(axOCXTOCHENLib)).EndInit();
                // Same read as GetDeviceNumWithLic but without registering a license first.
                string returnValue = axOCXTOCHENLib.ReadSerial(4);
                ((Component)axOCXTOCHENLib).Dispose();
                if (returnValue == null)
                {
                    returnValue = "";
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1933362) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1928302) + ex.StackTrace);
                // Rethrown after logging, as in GetDeviceNumWithLic; the finally below still runs
                // first.
                throw ex;
            }
            finally
            {
                // The form is closed and the control disposed even when ReadSerial throws.
                if (container != null)
                {
                    container.Close();
                }
                if (axOCXTOCHENLib != null)
                {
                    ((Component)axOCXTOCHENLib).Dispose();
                }
            }
        }

        public override string CheckCert()
        {
            try
            {
                // Returns the same string as a positive DataVerify without inspecting any
                // certificate.
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception)
            {
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;//单证书
        }

        /// <summary>
        /// 签名相关信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Three fixed key/value pairs from the string table; a new dictionary is built on each
            // call, so changes by a caller do not affect later calls.
            return new Dictionary<string, string>
            {
                {StringTable.StringTable.GetString2(122908),StringTable.StringTable.GetString2(122920)},
                {StringTable.StringTable.GetString2(122932),StringTable.StringTable.GetString2(1933402)},
                {StringTable.StringTable.GetString2(125756),StringTable.StringTable.GetString2(1935398)}
            };
        }

        /// <summary>
        /// 是否需要Root证书检验
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            return false;
        }

        public CaSignatureProvider()
        {
            // GetProgID returns these two ProgIDs; CAInit does not use them and creates the COM
            // object from a CLSID instead.
            progIds = new string[2] {
                "WorkSDMSF.WorkSFMS.7",
                "WorkSDMSF.WorkSFMS.93"
            };
            // Starts empty, so the first CertInit fetches the key; the field initializer has
            // already set the same value.
            decryptedSymmetricKey = "";
        }
    }
}
