/*
 * Adapts a COM component, created from a CLSID in CAInit, to the overridable CommonCA interface.
 * Every certificate call on that component is late-bound through InvokeMember on caComObject, and
 * its method names and fixed arguments come from StringTable.GetString2 lookups. CAInit must
 * succeed before the certificate, signing and encryption methods run, because they all dereference
 * caComObject. CertInit, SignData, GetEncryptSK and GetDecryptSK share the signAttributeSet and
 * signCert state, and CAClose resets part of it. Failures are logged through ShowLog and turned
 * into 0, an empty string or a table string. CheckUserPin and the device-number methods host
 * ActiveX wrappers in a temporary Form instead.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Configuration;
using System.Reflection;
using System.Runtime.CompilerServices;
using AxIWEBOALib;
using AxOCXTOCHENLib;

namespace CertificateClient2
{
    /// <summary>
    /// Each override either forwards to caComObject, hosts an ActiveX wrapper, or returns fixed
    /// values and script text taken from the string table.
    /// </summary>
    internal class CertificateClientImpl : NorvoBex.CommonCA
    {
        /// <summary>
        /// Holds two entries. GetProgID hands out this same array instance, so anything a caller
        /// writes into it shows up in later calls.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Stays null until CAInit succeeds and is set back to null by CAClose. Calling GetType on
        /// a null reference throws NullReferenceException, which each caller's catch logs before
        /// returning its failure value.
        /// </summary>
        private Object caComObject;
        /// <summary>
        /// Shared by CertInit and SignData, so the attribute call on the COM object is repeated
        /// only while an earlier attempt has not returned true. CAClose clears it.
        /// </summary>
        private bool signAttributeSet;
        /// <summary>
        /// Set by CertInit, but GetEncryptSK and GetDecryptSK overwrite it on every call, so its
        /// content depends on which of these ran last.
        /// </summary>
        private string signCert;
        /// <summary>
        /// Written only by CertInit and never cleared, not even by CAClose. After the first
        /// successful selection, later CertInit calls skip the COM work entirely, including calls
        /// made after a new CAInit.
        /// </summary>
        private bool certSelected;

        /// <summary>
        /// Like every member here, this is marked NoInlining, so the JIT keeps a separate frame for
        /// it and the stack traces logged through ShowLog show these methods by name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateClientImpl()
        {
            // Both program identifiers are empty strings, never null, so callers of GetProgID can
            // read either entry without a null check.
            progIds = new string[2] { "", "" };
            // Starting from an empty string is what makes the IsNullOrEmpty test in CertInit fetch
            // the certificate on the first selection.
            signCert = "";
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // A fixed value that identifies this implementation to the base class's callers. No
            // logic depends on it inside this class.
            return 252;
        }

        /// <summary>
        /// 控件标识
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String[] GetProgID()
        {
            return this.progIds;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="numOfCerts"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int numOfCerts)
        {
            try
            {
                // The CLSID text comes from the string table. A malformed string makes the Guid
                // constructor throw FormatException, and an unregistered class makes
                // CreateInstance fail. Both land in the catch and give 0.
                Type TXTModuleType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(178300)));
                // Calling CAInit again replaces the existing object with a new instance. Nothing
                // else is reset here, so signAttributeSet, signCert and certSelected keep their
                // values.
                this.caComObject = Activator.CreateInstance(TXTModuleType);
                return 1;
            }
            catch (Exception exception)
            {
                // Logs the exception message and stack trace between two fixed table prefixes. The
                // 1379178 prefix is reused by nearly every catch in this class.
                ShowLog(StringTable.StringTable.GetString2(1379146) + exception.Message + Environment.NewLine +
                          StringTable.StringTable.GetString2(1379178) + exception.StackTrace);

                return 0;
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Dropping the reference leaves the COM instance to be released by the runtime. Any
            // method called before the next CAInit then fails and returns its failure value.
            caComObject = null;
            // Forces SignData or a later CertInit to send the attribute call again. certSelected
            // and signCert are left unchanged.
            signAttributeSet = false;
        }

        /// <summary>
        /// 选择证书
        /// </summary>
        /// <param name="numOfCerts"></param>
        /// <param name="caCn"></param>
        /// <param name="appName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int numOfCerts, String caCn, String appName)
        {
            try
            {
                
                // With certSelected already true, the method returns 1 at once. If the selection
                // call returns false, all three steps still run on this call and the next call
                // retries the selection.
                if (certSelected == false)//只能选择一次证书
                {
                    // Convert.ToBoolean treats a null return as false and parses a string such as
                    // "True". A string it cannot parse throws FormatException, which the catch
                    // turns into 0.
                    certSelected = Convert.ToBoolean(caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(178432)
                                                                                            , BindingFlags.InvokeMethod
                                                                                            , null
                                                                                            , caComObject
                                                                                            , new object[] { StringTable.StringTable.GetString2(104678) }));
                    // This sits inside the selection block, so the attribute call runs only on
                    // calls where selection was still pending.
                    if (signAttributeSet == false)
                    {
                        // The same method and arguments are used in SignData. A true result is
                        // kept, so that step is not repeated there.
                        signAttributeSet = Convert.ToBoolean(caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136)
                                                                              , BindingFlags.InvokeMethod
                                                                              , null
                                                                              , caComObject
                                                                              , new object[] { StringTable.StringTable.GetString2(1379206), "", "" }));
                    }

                    // Fetches the certificate only while no value is cached. Because of the
                    // enclosing block, this happens only on selection attempts; GetEncryptSK and
                    // GetDecryptSK may replace the value later.
                    if (string.IsNullOrEmpty(signCert))
                    {
                        // Calling ToString on a null COM result throws NullReferenceException,
                        // which is caught and gives 0, leaving signCert empty.
                        signCert = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190)
                                                                              , BindingFlags.InvokeMethod
                                                                              , null
                                                                              , caComObject
                                                                              , new object[] { StringTable.StringTable.GetString2(1379206), "", "" }).ToString();
                    }
                }

                // 1 means no exception was thrown. It does not mean the selection returned true,
                // so a caller must not read it as proof that a certificate was chosen.
                return 1;
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(1379218) + exception.Message + Environment.NewLine +
                          StringTable.StringTable.GetString2(1379178) + exception.StackTrace);

                return 0;
            }
        }

        /// <summary>
        /// 获得证书SN
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // The same COM method serves GetCertSN, GetCertUnitName, GetCertValidDate,
                // GetCertDN and GetCertConext. Only the table string passed as its single argument
                // differs.
                object certSn = (object)caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270)
                                                                                     , BindingFlags.InvokeMethod
                                                                                     , null
                                                                                     , caComObject
                                                                                     , new object[] { StringTable.StringTable.GetString2(81956) });

                // A null result throws here and is caught, so both a null and an empty result end
                // as an empty string.
                if (!string.IsNullOrEmpty(certSn.ToString()))
                {
                    return certSn.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(1379250) + exception.Message + Environment.NewLine +
                          StringTable.StringTable.GetString2(1379178) + exception.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// 获得证书的CN值
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Returns the text between the first and second '@'. For example, "a@B@c" gives
                // "B". A result with no '@' makes index 1 go out of range, which the catch turns
                // into an empty string. Substring(0) returns the same text.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270)
                                                                                     , BindingFlags.InvokeMethod
                                                                                     , null
                                                                                     , caComObject
                                                                                     , new object[] { StringTable.StringTable.GetString2(94336) }).ToString().Split('@')[1].ToString().Substring(0);

            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(1379286) + exception.Message + Environment.NewLine +
                          StringTable.StringTable.GetString2(1379178) + exception.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// 获得证书有效截至日期
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // Returns the COM result's ToString unchanged, with no date parsing, so its format
                // is whatever the component produces.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270)
                                                                                     , BindingFlags.InvokeMethod
                                                                                     , null
                                                                                     , caComObject
                                                                                     , new object[] { StringTable.StringTable.GetString2(169374) }).ToString();
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(1379324) + exception.Message + Environment.NewLine +
                          StringTable.StringTable.GetString2(1379178) + exception.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// 获得证书DN
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(String certItem)
        {
            try
            {
                // The COM call takes only a fixed table string, so every call returns the same
                // item of the selected certificate.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270)
                                                                                     , BindingFlags.InvokeMethod
                                                                                     , null
                                                                                     , caComObject
                                                                                     , new object[] { StringTable.StringTable.GetString2(94454) }).ToString();
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(1379364) + exception.Message + Environment.NewLine +
                          StringTable.StringTable.GetString2(1379178) + exception.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// 获取证书扩展属性
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // The same table string is sent by GetCertEncrypt, but to a different COM method.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270)
                                                                                     , BindingFlags.InvokeMethod
                                                                                     , null
                                                                                     , caComObject
                                                                                     , new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(1379404) + exception.Message + Environment.NewLine +
                          StringTable.StringTable.GetString2(1379178) + exception.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// 电子签名
        /// PlainText为编码后的数据串
        /// </summary> 
        /// <returns></returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(String PlainText, short signFlag)
        {
            try
            {
                // Sends the attribute call that CertInit normally makes, in case CertInit never
                // ran or its call did not return true.
                if (signAttributeSet == false)
                {
                    signAttributeSet = Convert.ToBoolean(caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136)
                                                                      , BindingFlags.InvokeMethod
                                                                      , null
                                                                      , caComObject
                                                                      , new object[] { StringTable.StringTable.GetString2(1379206), "", "" }));
                }

                // The plain text is signed together with an empty string and true, and the COM
                // result's ToString is returned. A null result throws and is caught, giving an
                // empty string.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94574)
                                                                                     , BindingFlags.InvokeMethod
                                                                                     , null
                                                                                     , caComObject
                                                                                     , new object[] { PlainText, "", true }).ToString();
            }
            catch (Exception exception)
            {
                // On failure this log entry also contains the full PlainText, after an extra table
                // prefix, so large inputs produce large log entries.
                ShowLog(StringTable.StringTable.GetString2(1379446) + exception.Message + Environment.NewLine +
                          StringTable.StringTable.GetString2(1379178) + exception.StackTrace + StringTable.StringTable.GetString2(94638) + PlainText);

                return "";
            }
        }

        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="PlainText"></param>
        /// <param name="SignedData"></param>
        /// <param name="SignCert"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(String PlainText, string SignedData, string SignCert, short verifyFlag, string extraData, short option1, short option2)
        {
            try
            {

                // The outcome rests on one COM call, passed SignCert and the fixed table string
                // that is also used for encryption and decryption. A true result maps to the 11324
                // table string and anything else to the 69826 one.
                if (Convert.ToBoolean(caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94672)
                                                                                     , BindingFlags.InvokeMethod
                                                                                     , null
                                                                                     , caComObject
                                                                                     , new object[] { SignCert, StringTable.StringTable.GetString2(169840) })))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception exception)
            {
                // The failure log contains PlainText, SignedData and SignCert, each after its own
                // table prefix.
                ShowLog(StringTable.StringTable.GetString2(1379472) + exception.Message + Environment.NewLine +
                          StringTable.StringTable.GetString2(1379178) + exception.StackTrace + StringTable.StringTable.GetString2(94760) + PlainText + StringTable.StringTable.GetString2(94774) + SignedData + StringTable.StringTable.GetString2(94796) + SignCert);

                // An exception gives the same string as a failed check, so callers cannot tell an
                // error from a rejected signature.
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Always returns the 69826 table string, the same value DataVerify gives for a failed or
        /// broken check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(String PlainText, string SignedData, string SignCert)
        {
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// 获得加密证书
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Calls a different COM method from the Get... accessors above, with the table
                // string that GetCertConext also passes.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94850)
                                                                                     , BindingFlags.InvokeMethod
                                                                                     , null
                                                                                     , caComObject
                                                                                     , new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(1379498) + exception.Message + Environment.NewLine +
                          StringTable.StringTable.GetString2(1379178) + exception.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="PublicEncCert"></param>
        /// <param name="certFilePath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string PublicEncCert, string certFilePath)
        {
            string certContent;
            // File.Exists gives false for a null, empty or unreadable path, so those cases take
            // the second branch without throwing.
            if (File.Exists(certFilePath))
            {
                // Strips four fixed table strings from the file text before handing it to the COM
                // object. The file is read before the try, so an I/O exception here reaches the
                // caller instead of being logged.
                certContent = File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");

                certContent = certContent.Replace(StringTable.StringTable.GetString2(80340), "");
                certContent = certContent.Replace(StringTable.StringTable.GetString2(80346), "");

                try
                {
                    ShowLog(StringTable.StringTable.GetString2(1379540));
                    // The encryption result is stored in signCert as well as returned, replacing
                    // whatever certificate CertInit cached.
                    signCert = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169776)
                                                                              , BindingFlags.InvokeMethod
                                                                              , null
                                                                              , caComObject
                                                                              , new object[] { certContent, StringTable.StringTable.GetString2(169840), PublicEncCert, "" }).ToString();
                    return signCert;
                }
                catch (Exception exception)
                {
                    ShowLog(StringTable.StringTable.GetString2(1379566) + exception.Message + Environment.NewLine +
                              StringTable.StringTable.GetString2(1379178) + exception.StackTrace);

                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(1379600));
                    // Fetches the certificate again with the same call CertInit uses, then passes
                    // only the public certificate and an empty string to a separate COM method,
                    // whose result is returned.
                    signCert = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190)
                                                                              , BindingFlags.InvokeMethod
                                                                              , null
                                                                              , caComObject
                                                                              , new object[] { StringTable.StringTable.GetString2(1379206), "", "" }).ToString();

                    return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95022)
                                                                                      , BindingFlags.InvokeMethod
                                                                                      , null
                                                                                      , caComObject
                                                                                      , new object[] { PublicEncCert, "" }).ToString();
                }
                catch (Exception exception)
                {
                    ShowLog(StringTable.StringTable.GetString2(1379630) + exception.Message + Environment.NewLine +
                              StringTable.StringTable.GetString2(1379178) + exception.StackTrace);

                    return "";
                }
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="EncContent"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string EncContent)
        {
            try
            {
                // Refreshes signCert with the same call CertInit uses before decrypting. Its
                // return value is not part of the result.
                signCert = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190)
                                                                          , BindingFlags.InvokeMethod
                                                                          , null
                                                                          , caComObject
                                                                          , new object[] { StringTable.StringTable.GetString2(1379206), "", "" }).ToString();

                // Decrypts with the same fixed table string that DataVerify and GetEncryptSK pass,
                // and returns the COM result's ToString.
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95170)
                                                                                      , BindingFlags.InvokeMethod
                                                                                      , null
                                                                                      , caComObject
                                                                                      , new object[] { EncContent, StringTable.StringTable.GetString2(169840) }).ToString();
                

            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(1379664) + exception.Message + Environment.NewLine +
                          StringTable.StringTable.GetString2(1379178) + exception.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// 预加载的4JS的js内容
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbCode = new StringBuilder();

            // The setting key is a table string. A missing or empty setting falls back to a fixed
            // table default, so dmName is never null or empty when it is spliced in below.
            string dmName = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1379694)];
            if (string.IsNullOrEmpty(dmName))
            {
                dmName = StringTable.StringTable.GetString2(1379730);
            }

            // Appends each fragment as its own line in this fixed order. The result is script text
            // assembled from table strings, and only dmName varies from call to call.
            sbCode.AppendLine(StringTable.StringTable.GetString2(1380294));
            sbCode.AppendLine(StringTable.StringTable.GetString2(1380492));
            sbCode.AppendLine(StringTable.StringTable.GetString2(1380780));
            sbCode.AppendLine(StringTable.StringTable.GetString2(1381038));
            sbCode.AppendLine(StringTable.StringTable.GetString2(1381356));
            sbCode.AppendLine(StringTable.StringTable.GetString2(347686));
            sbCode.AppendLine(StringTable.StringTable.GetString2(1381638));
            sbCode.AppendLine(StringTable.StringTable.GetString2(1382168));
            sbCode.AppendLine(StringTable.StringTable.GetString2(1382558));
            // dmName is inserted twice, between fixed fragments. The line at 484 repeats this with
            // different surrounding fragments.
            sbCode.AppendLine(StringTable.StringTable.GetString2(349376) + dmName + StringTable.StringTable.GetString2(999404) + dmName + StringTable.StringTable.GetString2(1382980));
            sbCode.AppendLine(StringTable.StringTable.GetString2(98328));
            sbCode.AppendLine(StringTable.StringTable.GetString2(1358264) + dmName + StringTable.StringTable.GetString2(999404) + dmName + StringTable.StringTable.GetString2(1383246));
            sbCode.AppendLine(StringTable.StringTable.GetString2(1383490));
            sbCode.AppendLine(StringTable.StringTable.GetString2(99328));
            sbCode.AppendLine(StringTable.StringTable.GetString2(1383880));
            sbCode.AppendLine(StringTable.StringTable.GetString2(1384360));
            sbCode.AppendLine(StringTable.StringTable.GetString2(1384732));
            sbCode.AppendLine(StringTable.StringTable.GetString2(1385076));
            sbCode.AppendLine(StringTable.StringTable.GetString2(102236));
            sbCode.AppendLine(StringTable.StringTable.GetString2(103716));

            // A new builder is returned on each call, so callers can append to it without
            // affecting later results.
            return sbCode;
        }


        /// <summary>
        /// 预加载的4JS的object控件内容
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbCode = new StringBuilder();
            // Two fixed table lines make up the whole result, with no configuration input.
            sbCode.AppendLine(StringTable.StringTable.GetString2(1361930));
            sbCode.AppendLine(StringTable.StringTable.GetString2(1385460));
            return sbCode;
        }

        /// <summary>
        /// 预加载的4JS的axd控件名
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // An empty name is returned rather than null.
            return "";
        }

        /// <summary>
        /// 预加载的4CS的js内容（字符串）
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty but non-null builder, so callers can append to or ToString it
            // without a null check.
            StringBuilder sbCode = new StringBuilder();

            return sbCode;
        }

        /// <summary>
        /// 证书管理接口需要显示的证书后缀
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // A fixed table string, with no dependency on the certificate or the COM object.
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// 验证PIN码
        /// </summary>
        /// <param name="PIN">pin码</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string PIN)
        {
            AxIWEBOALib.AxDocEdit axDocEdit1=null;
            System.Windows.Forms.Form form=null;
            try
            {
                // The AxDocEdit wrapper is created and placed in a new, never-shown Form between
                // BeginInit and EndInit. This gives the ActiveX control a container, which
                // AxHost-based controls need before their methods can be called.
                axDocEdit1 = new AxIWEBOALib.AxDocEdit();
                form = new Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).BeginInit();
                form.Controls.Add(axDocEdit1);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).EndInit();

                // The PIN goes straight to the control together with 4 and the same table string
                // CertInit sends when selecting. caComObject is not used here.
                int iRet = axDocEdit1.CheckUserPin(4,PIN, StringTable.StringTable.GetString2(104678));

                // Only a return of exactly 1 counts as a match. Every other value from the control
                // becomes 0, and an exception becomes 2.
                if (iRet == 1)
                    {
                        return 1;
                    }

                    return 0;
             
            }
            catch (Exception exception)
            {
                ShowLog(StringTable.StringTable.GetString2(1385680) + exception.Message + Environment.NewLine +
                          StringTable.StringTable.GetString2(1379178) + exception.StackTrace);
                // CA控件有异常报错时返回2
                return 2;

            }
            finally
            {
                // The finally block runs on all three return paths, so the form is closed and the
                // control disposed even after a successful check or an exception.
                if (form != null)
                {
                    form.Close();
                }
                if (axDocEdit1 != null)
                {
                    axDocEdit1.Dispose();
                }
            }
        }

        /// <summary>
        /// 授权 GetDeviceNum
        /// </summary>
        /// <param name="strOfflineLic"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string strOfflineLic)
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            try
            {
                // Hosts the AxOcxToChen wrapper in a new Form in the same way as CheckUserPin, so
                // the control has a container before its methods are called.
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
                Form form = new Form();
                form.Controls.Add(axOcxToChen);

                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();
                // The offline license is passed to the control before the serial is read.
                // GetDeviceNum does the same read without this step.
                axOcxToChen.XSAddAboutLicense(strOfflineLic);
                string sDeviceNum = axOcxToChen.ReadSerial(4);
                axOcxToChen.Dispose();
                // A null serial becomes an empty string, so callers get "" both when the control
                // returns nothing and when an exception is caught.
                if (sDeviceNum == null)
                {
                    sDeviceNum = "";
                }
                return sDeviceNum;
            }
            catch (Exception exception)
            {

                ShowLog(StringTable.StringTable.GetString2(1385714) + exception.Message + Environment.NewLine +
                          StringTable.StringTable.GetString2(1379178) + exception.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// 授权
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
           
            // The form is held outside the try so the finally block can close it, whichever path
            // leaves the method.
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen1=null;
            Form form=null;
            try
            {
                axOcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).BeginInit();
                form = new Form();
                form.Controls.Add(axOcxToChen1);
                
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).EndInit();

                // Reads the serial with the same argument as GetDeviceNumWithLic, but without
                // passing a license first.
                string sDeviceNum = axOcxToChen1.ReadSerial(4);
                axOcxToChen1.Dispose();
                if (sDeviceNum == null)
                {
                    sDeviceNum = "";
                }
                return sDeviceNum;
            }
            catch (Exception exception)
            {
                // Uses its own table prefix before the stack trace, unlike the 1379178 prefix
                // shared by the other catches.
                ShowLog(StringTable.StringTable.GetString2(1385754) + exception.Message + Environment.NewLine +
                          StringTable.StringTable.GetString2(1385778) + exception.StackTrace);

                // Unlike the other methods here, this one rethrows after logging, so callers see
                // the failure as an exception instead of an empty string.
                throw exception;
            }
            finally {
                // Closes the form and disposes the control on both the normal and the exception
                // path.
                if (form != null)
                {
                    form.Close();
                }
                if (axOcxToChen1 != null)
                {
                    axOcxToChen1.Dispose();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            try
            {
                // Returns the 11324 table string, the same value DataVerify gives on success,
                // without touching the COM object.
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception) {
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // A fixed value with no dependency on the loaded certificate.
            return 1;
        }

        /// <summary>
        /// 电子签章验证数据签名
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {

            // Builds a new dictionary of three fixed table key-value pairs on each call, so
            // callers may change it without affecting later calls. Each key is distinct.
            return new Dictionary<string, string>() {
                        { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920)},
                        { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1385794)},
                        { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1388062)}};
        }

        /// <summary>
        /// Always returns false, with no dependency on state or configuration.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }
    }
}
