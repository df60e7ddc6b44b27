/*
 * Adapts one hardware-token CA to the NorvoBex.CommonCA contract by driving COM objects through
 * late-bound InvokeMember calls. CAInit creates the main token object from a CLSID. Most
 * certificate, signing, verifying and envelope members then call into that object, first resolving
 * the token's certificate id through GetCachedCertId, which enumerates it once and keeps it in a
 * field. DataVerifyOnServer uses a second COM object that it creates on first use, while PIN
 * checking and device-number reading host ActiveX controls on a temporary form. CAClose drops both
 * objects and the cached id. Failures are mostly logged and returned as empty strings or "0"
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

using AxIWEBOALib;
using AxHWPOSTILLib;

using NorvoBex;
using CaContracts;

namespace CertAdapter2
{
    /// <summary>
    /// All state lives in instance fields, so each adapter instance has its own token objects and
    /// its own cached certificate id.
    /// </summary>
    internal class CertificateAdapter8 : NorvoBex.CommonCA
    {
        #region 上海CA

        /// <summary>
        /// 上海CA
        /// </summary>
        private string CA_Shanghai_UniKey_Device = "";
        /// <summary>
        /// Main token COM object, created by CAInit and used by every late-bound call except
        /// server-side verification. While it is null, the ((object)null).GetType() calls throw
        /// NullReferenceException, which each member catches and turns into its failure value.
        /// </summary>
        private object CA_Shanghai_UniKey_Obj = null;
        /// <summary>
        /// Separate verification object, created lazily by DataVerifyOnServer from its own CLSID
        /// and kept until CAClose sets it back to null.
        /// </summary>
        private object CA_Shanghai_UniKey_Obj4Verify = null;
        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into it changes what
        /// later calls see.
        /// </summary>
        private string[] progIDs = { "UnionKeytek.Universal_UniKey.3", "UnionKeytek.Universal_UniKey.0" };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 61;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIDs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int nType)
        {
            // Each successful call replaces any earlier token object. The cached certificate id is
            // not cleared here, only in CAClose, so an id read before a re-init is still reused.
            try
            {
                // GetTypeFromCLSID only maps the fixed CLSID to a COM type. If the class is not
                // registered, the CreateInstance call is where the failure shows up, and the catch
                // block reports it.
                Type secuCtlType = Type.GetTypeFromCLSID(new Guid("911805E6-16B2-4A81-9CEA-DBC1341D732F"));
                CA_Shanghai_UniKey_Obj = Activator.CreateInstance(secuCtlType);

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CAInit() ex: " + ex.Message
                    + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace
                    );

                // 0 means the token object could not be created and 1 means it was. Callers must
                // check this before using the certificate members.
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Clearing all three fields together makes the next GetCachedCertId enumerate again
            // and the next DataVerifyOnServer create a fresh verification object.
            CA_Shanghai_UniKey_Obj = null;
            CA_Shanghai_UniKey_Obj4Verify = null;
            CA_Shanghai_UniKey_Device = "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int nCertType, string strPath, string Path1)
        {
            try
            {

                // Reports success with 1 without touching the token object or any of its
                // arguments.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CertInit() ex: " + ex.Message
                    + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace
                    );

                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCachedCertId()
        {
            ShowLog("CA.cs - 获取证书序列号()");
            try
            {
                // The id is enumerated once and cached until CAClose clears it, so after a later
                // CAInit it is enumerated again.
                if (string.IsNullOrEmpty(CA_Shanghai_UniKey_Device))
                {
                    // EnumCert is called with no arguments, and its result is turned into text. If
                    // it returns null, ToString throws, the exception is caught, and the method
                    // returns "".
                    string strCerts = ((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("EnumCert", BindingFlags.Default | BindingFlags.InvokeMethod, null, CA_Shanghai_UniKey_Obj, new object[] { }).ToString();
                    ShowLog("获取证书序列号() - strCerts: " + strCerts);

                    // Only the first entry before "|" is used. If there is no "|", IndexOf gives
                    // -1, Substring(0, -1) throws ArgumentOutOfRangeException, and the method
                    // returns "" without caching anything.
                    int indx = strCerts.IndexOf("|");
                    string strCertss = strCerts.Substring(0, indx);

                    // Keeps everything from two characters after the first "@" to the end of that
                    // entry. For "ab@xcert1|next", the part before "|" is "ab@xcert1", "@" is at
                    // index 2, the start is 4 and the length is 9 - 2 - 2 = 5, giving "cert1". If
                    // there is no "@", the start becomes 1 and only the first character is
                    // dropped.
                    CA_Shanghai_UniKey_Device = strCertss.Substring(strCertss.IndexOf("@") + 2, strCertss.Length - strCertss.IndexOf("@") - 2);
                }

                // Because only a non-empty id is stored, a failed or empty parse is retried on the
                // next call.
                return CA_Shanghai_UniKey_Device;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书序列号()_失败: " + ex.Message);
                // An empty return is passed straight on as the id argument by callers such as
                // GetCert, SignedData and DevelopByCert. No caller checks it first.
                return "";
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                //数字签名证书
                object oCert = ((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("GetCert",
                                                                                       BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                                       null,
                                                                                       CA_Shanghai_UniKey_Obj,
                                                                                       new object[] { GetCachedCertId() });
                // The certificate object is checked through its text form. An empty result ends
                // the lookup with "", and a null result throws inside ToString and takes the catch
                // path instead.
                if (oCert.ToString() == "")
                {
                    ShowLog("[获取证书序列号] 未寻找到数字签名证书");

                    return "";
                }
                // GetCertInfoByOID is called with the certificate object and the selector 2, and
                // its result is returned as text.
                object value = ((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("GetCertInfoByOID",
                                                                                       BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                                       null,
                                                                                       CA_Shanghai_UniKey_Obj,
                                                                                       new object[] { oCert, 2 });
                return value.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书序列号_异常: "
                    + ex.Message
                    + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace
                    );
                // Token errors, a missing token object and parse failures all give the same empty
                // string, so callers cannot tell them apart.
                return "";
            }
        }

        /// <summary>
        /// 获取证书中单位名称
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            // Same GetCert lookup as GetCertSN, with a different selector for the field that is
            // read.
            try
            {
                //数字签名证书
                object oCert = ((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("GetCert",
                                                                                       BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                                       null,
                                                                                       CA_Shanghai_UniKey_Obj,
                                                                                       new object[] { GetCachedCertId() });

                if (oCert.ToString() == "")
                {
                    ShowLog("[获取证书单位名称] 未寻找到数字签名证书");

                    return "";
                }
                // Selector 17 is passed with the certificate object, and the returned value is
                // converted to text unchanged.
                object value = ((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("GetCertInfoByOID",
                                                                                       BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                                       null,
                                                                                       CA_Shanghai_UniKey_Obj,
                                                                                       new object[] { oCert, 17 });
                return value.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书单位名称_异常: "
                    + ex.Message
                    + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace
                    );
                return "";
            }
        }

        /// <summary>
        /// 取得数字证书有效起始日期
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                //签名证书
                object oCert = ((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("GetCert",
                                                                                       BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                                       null,
                                                                                       CA_Shanghai_UniKey_Obj,
                                                                                       new object[] { GetCachedCertId() });

                // Logs and returns "" when the token reports no certificate for the cached id.
                if (oCert.ToString() == "")
                {
                    ShowLog("[获取指定证书有效起始日期] 未寻找到数字签名证书");

                    return "";
                }
                // Selector 12 returns a compact date whose first eight characters are read as
                // year, month and day.
                object oDate = ((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("GetCertInfoByOID",
                                                                                       BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                                       null,
                                                                                       CA_Shanghai_UniKey_Obj,
                                                                                       new object[] { oCert, 12 });
                // The date text is split by fixed positions. For "12345678..." the year is "1234",
                // the month is "56" and the day is "78". Text shorter than eight characters makes
                // Substring throw, and the method then returns "".
                string sYear = oDate.ToString().Substring(0, 4);
                string sMonth = oDate.ToString().Substring(4, 2);
                string sDay = oDate.ToString().Substring(6, 2);
                // Only the dash-joined date part is returned, and anything after the eighth
                // character is dropped.
                return sYear + "-" + sMonth + "-" + sDay;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书有效起始日期_异常: "
                    + ex.Message
                    + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace
                    );
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string strKey)
        {
            try
            {
                // The result is the StringTable text for entry 918304. The token object is not
                // queried.
                return StringTable.StringTable.GetString2(918304);
            }
            catch (Exception ex)
            {
                ShowLog("上海CA_GetCertInfo_异常: "
                    + ex.Message
                    + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace
                    );
                return "";
            }
        }

        /// <summary>
        /// 获取证书信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Returns the token's Base64 form of the certificate for the cached id, exactly as
                // GetCertBase64 produces it.
                return ((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("GetCertBase64",
                                                                               BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                               null,
                                                                               CA_Shanghai_UniKey_Obj,
                                                                               new object[] { GetCachedCertId() })
                    .ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GetCertConext_异常: "
                    + ex.Message
                    + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace
                    );
                return "";
            }
        }

        /// <summary>
        /// 普通RSA数据签名,获取签名值
        /// </summary>
        /// <param name="strData"></param>
        /// <returns>base64编码签名值</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string strData, short nlen)
        {
            try
            {
                // SignedData receives the cached certificate id and the data, in that order. The
                // signature text comes back from the token, and nlen is not passed along.
                return ((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("SignedData",
                                                                               BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                               null,
                                                                               CA_Shanghai_UniKey_Obj,
                                                                               new object[] { GetCachedCertId(), strData })
                    .ToString();
            }
            catch (Exception ex)
            {
                // The failure log includes the data that was being signed.
                ShowLog("SignData_异常: "
                    + ex.Message
                    + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace
                    + "参数: strData- " + strData);
                return "";
            }
        }

        /// <summary>
        /// 验证普通数据签名
        /// </summary>
        /// <param name="strOriginalText">原文的base64编码值</param>
        /// <param name="strSignedText">签名值的base64编码值</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string strOriginalText,
                                          string strSignedText,
                                          string strCert,
                                          short nLen,
                                          string strSN,
                                          short nErrorNum,
                                          short nEncType)
        {
            try
            {
                // P1VerifyByCert takes the signature first, then the original text, then the
                // certificate, which is the reverse of this method's parameter order.
                // Convert.ToBoolean turns a non-zero number or a true bool into true. A string
                // such as "1" makes it throw FormatException, which ends up as "0".
                if (Convert.ToBoolean(((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("P1VerifyByCert",
                                                                                                          BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                                                          null,
                                                                                                          CA_Shanghai_UniKey_Obj,
                                                                                                          new object[] { strSignedText, strOriginalText, strCert })))
                {
                    // Results are the strings "1" and "0", not a bool.
                    return "1";
                }

                return "0";
            }
            catch (Exception ex)
            {
                ShowLog("DataVerify_异常: "
                    + ex.Message
                    + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace
                    + "参数: strOriginalText- " + strOriginalText
                    + "参数: strSignedText- " + strSignedText
                    + "参数: strCert- " + strCert);
                // An exception also gives "0", so an error looks the same to the caller as a
                // failed check.
                return "0";
            }
        }

        /// <summary>
        /// 验证普通数据签名(服务器端)
        /// </summary>
        /// <param name="oriText">原文的base64编码值</param>
        /// <param name="signedText">签名值的base64编码值</param>
        /// <param name="cert">证书base64编码值</param>
        /// <returns>验证失败返回 0，否则返回 1</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string oriText, string signedText, string cert)
        {
            try
            {
                // The verification object comes from its own CLSID and is created once per adapter
                // lifetime, on first use, so server-side checks need no CAInit.
                if (CA_Shanghai_UniKey_Obj4Verify == null)
                {
                    Type secuCtlType = Type.GetTypeFromCLSID(new Guid("5E24435B-2B42-4355-88EB-D4FD7E8AC4B2"));
                    CA_Shanghai_UniKey_Obj4Verify = Activator.CreateInstance(secuCtlType);
                }

                // Argument order matches DataVerify: signature, original text, certificate.
                object oUnikey = CA_Shanghai_UniKey_Obj4Verify.GetType().InvokeMember("P1VerifyByCert",
                                                                                      BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                                      null,
                                                                                      CA_Shanghai_UniKey_Obj4Verify,
                                                                                      new object[] { signedText, oriText, cert });

                // The reply is normalised in three steps: null becomes "0", a bool maps directly,
                // and anything else is compared as trimmed text.
                if (oUnikey == null) return "0";

                if (oUnikey is bool) return (bool)oUnikey ? "1" : "0";

                string strResult = oUnikey.ToString().Trim();
                // A reply of " True " trims to "True" and gives "1", while "-1", "0" or "yes" give
                // "0".
                if (strResult == "1" || string.Equals(strResult, "true", StringComparison.OrdinalIgnoreCase)) return "1";

                return "0";
            }
            catch (Exception ex)
            {
                // This path logs at Error level through WriteLog, not through ShowLog like most
                // members here.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "DataVerifyOnServer_异常: " + ex.Message
                    + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace);
                return "0";
            }
        }

        /// <summary>
        /// 取得数字证书公钥Base64编码
        /// </summary>
        /// <returns>公钥Base64编码</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                return ((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("GetCert",
                                                                               BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                               null,
                                                                               CA_Shanghai_UniKey_Obj,
                                                                               new object[] { GetCachedCertId() })
                    .ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GetCertPriKey_异常: "
                    + ex.Message
                    + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace
                    );
                return "";
            }
        }

        /// <summary>
        /// 数字信封，发送方获取数字信封中的对称密钥
        /// </summary>
        /// <returns>加密的对称密钥base64编码值</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string strData, string strCertFilePath)
        {
            // File.Exists is false for a null or empty path, so such calls take the
            // token-certificate branch below.
            if (File.Exists(strCertFilePath))
            {
                ShowLog(@"[GetEncryptSK] 通过重庆CA发送的证书传入对称密钥并进行加密!");
                //  发送方通过检索文件系统获取经过base64编码的证书
                string strCert = File.ReadAllText(strCertFilePath).Replace(@"-----BEGIN CERTIFICATE-----", "").Replace(@"-----END CERTIFICATE-----", "");
                // Also strips a form of the markers padded with spaces. Line breaks and any other
                // whitespace stay in the text handed to EnvelopByCert.
                strCert = strCert.Replace(@"    BEGIN CERTIFICATE    ", "");
                strCert = strCert.Replace(@"    END CERTIFICATE    ", "");

                try
                {
                    // EnvelopByCert receives the certificate text first and the data second. The
                    // envelope result is returned as text.
                    return ((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("EnvelopByCert",
                                                                                   BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                                   null,
                                                                                   CA_Shanghai_UniKey_Obj,
                                                                                   new object[] { strCert, strData }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("[重庆CA_异常]EnvelopByCert: "
                        + ex.Message
                        + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(@"[GetEncryptSK] 直接通过控件读取证书数据并进行加密!");

                try
                {
                    // Without a certificate file, the recipient is the token's own certificate for
                    // the cached id. The object GetCert returns is passed on unchanged to
                    // EnvelopByCert.
                    object oCert = ((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("GetCert",
                                                                                           BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                                           null,
                                                                                           CA_Shanghai_UniKey_Obj,
                                                                                           new object[] { GetCachedCertId() });

                    return ((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("EnvelopByCert",
                                                                                   BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                                   null,
                                                                                   CA_Shanghai_UniKey_Obj,
                                                                                   new object[] { oCert, strData })
                        .ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("[重庆CA_异常]EnvelopByCert: "
                        + ex.Message
                        + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 数字信封，接收方获取数字信封中的对称密钥
        /// </summary>
        /// <returns>数字信封对称密钥数据</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Opens an envelope with the key of the certificate selected by the cached id. The
                // data goes second, after the id.
                return ((object)CA_Shanghai_UniKey_Obj).GetType().InvokeMember("DevelopByCert",
                                                                               BindingFlags.Default | BindingFlags.InvokeMethod,
                                                                               null,
                                                                               CA_Shanghai_UniKey_Obj,
                                                                               new object[] { GetCachedCertId(), strData })
                    .ToString();
            }
            catch (Exception ex)
            {
                ShowLog("[重庆CA_异常]DevelopByCert: "
                    + ex.Message
                    + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace
                    );
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds the text line by line from 31 StringTable entries. Each AppendLine adds a
            // line break, and the order of the entries is the order of the output.
            StringBuilder str = new StringBuilder();
            str.AppendLine(StringTable.StringTable.GetString2(2237810));
            str.AppendLine(StringTable.StringTable.GetString2(2237882));
            str.AppendLine(StringTable.StringTable.GetString2(199042));
            str.AppendLine(StringTable.StringTable.GetString2(3455348));
            str.AppendLine(StringTable.StringTable.GetString2(3456040));
            str.AppendLine(StringTable.StringTable.GetString2(3456738));
            str.AppendLine(StringTable.StringTable.GetString2(2243172));
            str.AppendLine(StringTable.StringTable.GetString2(3457326));
            str.AppendLine(StringTable.StringTable.GetString2(98328));
            str.AppendLine(StringTable.StringTable.GetString2(306164));
            str.AppendLine(StringTable.StringTable.GetString2(3457980));
            str.AppendLine(StringTable.StringTable.GetString2(2244754));
            str.AppendLine(StringTable.StringTable.GetString2(1127008));
            str.AppendLine(StringTable.StringTable.GetString2(1128280));
            str.AppendLine(StringTable.StringTable.GetString2(1128730));
            str.AppendLine(StringTable.StringTable.GetString2(924614));
            str.AppendLine(StringTable.StringTable.GetString2(3458692));
            str.AppendLine(StringTable.StringTable.GetString2(2302036));
            str.AppendLine(StringTable.StringTable.GetString2(2302236));
            str.AppendLine(StringTable.StringTable.GetString2(2302414));
            str.AppendLine(StringTable.StringTable.GetString2(2302638));
            str.AppendLine(StringTable.StringTable.GetString2(2302826));
            str.AppendLine(StringTable.StringTable.GetString2(3459072));
            str.AppendLine(StringTable.StringTable.GetString2(3459252));
            str.AppendLine(StringTable.StringTable.GetString2(3459904));
            str.AppendLine(StringTable.StringTable.GetString2(3460160));
            str.AppendLine(StringTable.StringTable.GetString2(3461856));
            str.AppendLine(StringTable.StringTable.GetString2(3462758));
            str.AppendLine(StringTable.StringTable.GetString2(3463090));
            str.AppendLine(StringTable.StringTable.GetString2(3463668));
            str.AppendLine(StringTable.StringTable.GetString2(3464028));

            return str;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Builds the text from six StringTable entries, one per line, in the order shown.
            StringBuilder str = new StringBuilder();
            str.AppendLine(StringTable.StringTable.GetString2(247480));
            str.AppendLine(StringTable.StringTable.GetString2(1361718));
            str.AppendLine(StringTable.StringTable.GetString2(2303020));
            str.AppendLine(StringTable.StringTable.GetString2(3464514));
            str.AppendLine(StringTable.StringTable.GetString2(3464740));
            str.AppendLine(StringTable.StringTable.GetString2(3464952));
            return str;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // The text for this value comes from StringTable entry 69820.
            return StringTable.StringTable.GetString2(69820);
        }
        #endregion

        #region 解密方法 - DecryptDataOnServer

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DecryptDataOnServer(string strEncryptData)
        {
            return "";
        }

        #endregion

        #region 校验用户口令(16).CheckUserPin

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string strPin)
        {
            try
            {
                // A new AxDocEdit control is created and hosted on each call.
                AxDocEdit iSignatureHTML2 = new AxDocEdit();
                //【必须添加才能正确访问控件接口】
                // 创建新窗口用于控件对象
                System.Windows.Forms.Form oForm = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(iSignatureHTML2)).BeginInit();
                // The control goes onto the form between BeginInit and EndInit so that its
                // interface can be used, as the comment above requires.
                oForm.Controls.Add(iSignatureHTML2); // 向新窗口添加控件
                ((System.ComponentModel.ISupportInitialize)(iSignatureHTML2)).EndInit();

                // Calls the control with the fixed mode 11, the PIN, and an empty third argument.
                // Only a reply of exactly 1 counts as correct.
                if (iSignatureHTML2.CheckUserPin(11, strPin, "") == 1)
                {
                    return 1;
                }

                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CheckUserPin() ex: "
                    + ex.Message
                    + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace);

                // The method has three results: 1 for a correct PIN, 0 for any other reply, and 2
                // when the control could not be created or the call threw.
                return 2;
            }
        }

        #endregion

        #region 读取硬件设备序列号(17).GetDeviceNum

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxHWPostil oObj = null;
            System.Windows.Forms.Form oForm = null;
            try
            {
                // The postil control must be wrapped in BeginInit, added to a form, and closed
                // with EndInit before GetValue can be called.
                oObj = new AxHWPostil();

                ((System.ComponentModel.ISupportInitialize)(oObj)).BeginInit();
                oForm = new System.Windows.Forms.Form();
                oForm.Controls.Add(oObj); // 向新窗口添加控件
                ((System.ComponentModel.ISupportInitialize)(oObj)).EndInit();

                // 获取硬件序列号
                string strDevNo = oObj.GetValue("DevNo");

                oObj.Dispose();

                // A null "DevNo" value is returned as an empty string, so callers get a string
                // back unless an exception occurs.
                if (strDevNo == null) strDevNo = "";
                return strDevNo;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GetDeviceNum() ex: "
                    + ex.Message
                    + System.Environment.NewLine + "ex.StackTrace:" + ex.StackTrace);
                // Unlike most members here, errors are logged and then thrown on to the caller
                // instead of becoming an empty result.
                throw ex;
            }
            finally
            {
                // The finally block closes the temporary form and disposes the control on both the
                // success path and the failure path.
                if (oForm != null) oForm.Close();
                if (oObj != null) oObj.Dispose();
            }
        }

        #endregion

        #region 取得企业CA证书类型（在3种企业CA证书类型中返回其中一种当前可用的证书类型）

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Always reports certificate type 1 and does not check the token.
            return 1;
        }

        #endregion

        #region 印章信息（BSZZJS）

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Maps three StringTable texts to the tokens "#SignInfo", "#SignID" and "#SignData".
            // If two of the texts were equal, the collection initializer would throw
            // ArgumentException.
            return new Dictionary<string, string>()
            { 
               {StringTable.StringTable.GetString2(122908),"#SignInfo"} ,
               {StringTable.StringTable.GetString2(122932),"#SignID"}, 
               {StringTable.StringTable.GetString2(125756),"#SignData"}
            };

        }

        #endregion
    }
}
