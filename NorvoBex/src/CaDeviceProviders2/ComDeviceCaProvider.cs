/*
 * Adapts a signing device reached through a COM component, plus a remote verification service, to
 * the CaCertificateProvider3 contract. DataVerifyOnServer reads the service location from the
 * OnlineCASrv app setting and registers it with Sealing.PayloadCodec. It then opens the Base64
 * sign result and compares the recovered payload with the original text. CheckUserPin and
 * GetDeviceNum each create a fresh COM instance into the obj field, call SelKeyType on it, then
 * make one late-bound query through reflection. The other overrides return fixed markup,
 * string-table text and constant codes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using NorvoBex;
using System.IO;
using System.Diagnostics;

namespace CaDeviceProviders2
{
    /// <summary>
    /// Has the same base type and override set as DefaultCaProvider, and adds server verification,
    /// device number lookup, a root-check answer and a PIN level.
    /// </summary>
    internal class ComDeviceCaProvider : CertificateClient4.CaCertificateProvider3
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int CAType()
        {
            return 146;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string DataVerifyOnServer(string originalData, string utf8SignedData, string signResult)
        {
            // Returns "1" only when the decoded payload equals originalData. It returns "-4" in
            // every other case: a mismatch, a record version of zero or less, or any exception,
            // which is logged first. This includes the exception thrown below for a missing
            // setting.
            try
            {
                string host = "127.0.0.1";
                int port = 50010;
                string result = signResult;
                if (System.Configuration.ConfigurationManager.AppSettings["OnlineCASrv"] != null)
                {
                    // The setting is split on ':' into host and port. A value with no colon makes
                    // opts[1] throw IndexOutOfRangeException, and a non-numeric port makes
                    // Convert.ToInt32 throw FormatException; both end in the catch with "-4".
                    string[] opts = System.Configuration.ConfigurationManager.AppSettings["OnlineCASrv"].Split(':');
                    host = opts[0];
                    port = Convert.ToInt32(opts[1]);
                }
                else
                {
                    // The Chinese message tells the operator to add an OnlineCASrv entry to the
                    // client configuration. It is caught below and turned into "-4" like any other
                    // failure.
                    throw new AlvorioCAException(0, "在线验证过程中，需要在客户端配置<add key=\"OnlineCASrv\" value=\"192.168.1.160:50010\" />,以验证服务的地址！", null);
                }
                // Registers the connection to the configured host and port with PayloadCodec
                // before the result is opened on the next line.
                Sealing.PayloadCodec.RecordSession(Connections.ConnectionOptions.Create(host, port));
                ScanRecords.ScanRecord ExtractResultToUnicode = Sealing.PayloadCodec.OpenFromBase64(result, "", false);
                // A version above zero is taken as a successfully opened record. Its payload bytes
                // are decoded with Encoding.Default, so the match depends on that encoding
                // agreeing with how the signed text was encoded.
                if (ExtractResultToUnicode.GetVersion() > 0)
                {
                    byte[] binSigncert = ExtractResultToUnicode.GetPayload();
                    string A_1 = Encoding.Default.GetString(binSigncert);
                    // string.Equals compares ordinally and case-sensitively, so "abc" against a
                    // decoded "ABC" gives "-4". A null originalData throws NullReferenceException,
                    // which the catch also turns into "-4".
                    if (originalData.Equals(A_1))
                    {
                        return "1";
                    }
                    else
                    {
                        return "-4";
                    }
                }
                else
                {
                    return "-4";

                }
            }
            catch (System.Exception ex)
            {
                // Records the message and stack trace at Error level before returning the failure
                // code.
                WriteLog(LogLevel.Error, "在线验证异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "-4";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();

            // Appends twenty-three string-table lines in a fixed order. Several entries, such as
            // 196114, 199042, 199726, 707750 and 204862, also appear in DefaultCaProvider's
            // script.
            sb.AppendLine(StringTable.StringTable.GetString2(2308888));
            sb.AppendLine(StringTable.StringTable.GetString2(196114));
            sb.AppendLine(StringTable.StringTable.GetString2(2226004));
            sb.AppendLine(StringTable.StringTable.GetString2(2226628));
            sb.AppendLine(StringTable.StringTable.GetString2(2309022));
            sb.AppendLine(StringTable.StringTable.GetString2(2309644));
            sb.AppendLine(StringTable.StringTable.GetString2(199042));
            sb.AppendLine(StringTable.StringTable.GetString2(2230754));
            sb.AppendLine(StringTable.StringTable.GetString2(199726));
            sb.AppendLine(StringTable.StringTable.GetString2(2231212));
            sb.AppendLine(StringTable.StringTable.GetString2(2231586));
            sb.AppendLine(StringTable.StringTable.GetString2(2231956));
            sb.AppendLine(StringTable.StringTable.GetString2(2232426));
            sb.AppendLine(StringTable.StringTable.GetString2(201698));
            sb.AppendLine(StringTable.StringTable.GetString2(2232736));
            sb.AppendLine(StringTable.StringTable.GetString2(707750));
            sb.AppendLine(StringTable.StringTable.GetString2(2310162));
            sb.AppendLine(StringTable.StringTable.GetString2(2310616));
            sb.AppendLine(StringTable.StringTable.GetString2(2234270));
            sb.AppendLine(StringTable.StringTable.GetString2(2234700));
            sb.AppendLine(StringTable.StringTable.GetString2(204862));
            sb.AppendLine(StringTable.StringTable.GetString2(2310974));
            sb.AppendLine(StringTable.StringTable.GetString2(1674600));

            return sb;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // One literal carries the OBJECT element with inline onerror and onreadystatechange
            // handlers. On ready state 4, the handler navigates to a fixed page and passes the
            // first form's action as returnUrl. Changing that page or its parameter means editing
            // this literal.
            sb.AppendLine("<OBJECT ID=\"TSignControl\" CLASSID=\"CLSID:BA3E1ED1-3BF7-4F71-BC64-BAE36EA2B15D\" Class=\"Hidden\" name=\"controldemo\" onerror=\"location.reload();\" onreadystatechange=\"if(this.readyState==4){location.href = '/sddpvm12/jsp/index/sddpl.jsp?returnUrl='+encodeURIComponent(document.forms[0].action);};\">");
            sb.AppendLine("                <param name=\"eventSrc\" value=\"TSignControl\" />");
            sb.AppendLine("                </OBJECT>");

            return sb;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override StringBuilder EpClientJS4JS()
        {
            // Empty builder, as in DefaultCaProvider.
            return new StringBuilder();

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string EpClientAxdName()
        {
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int CheckUserPin(string pin)
        {
            // Created outside the try, so an exception from GetTypeFromCLSID or CreateInstance
            // reaches the caller. Only failures in the two late-bound calls below map to 2.
            Type type = Type.GetTypeFromCLSID(new Guid("{9BFE19B9-C559-4D04-A2BA-9066865CAE7C}"));
            this.obj = Activator.CreateInstance(type);
            try
            {
                // 1.  设置使用的KEY类型
                obj.GetType().InvokeMember("SelKeyType", System.Reflection.BindingFlags.InvokeMethod, null, this.obj, new Object[] { "2", 0, "" });

                // 2.  校验用户口令
                if (obj.GetType().InvokeMember("CheckPIN", System.Reflection.BindingFlags.InvokeMethod, null, this.obj, new Object[] { pin }).ToString() == "1")
                {
                    // Returns 1 when CheckPIN answers "1", 0 for any other answer, and 2 when
                    // either late-bound call throws. The query is made only after SelKeyType has
                    // been called with "2", 0 and an empty string on the same new instance.
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (System.Exception err)
            {
                WriteLog(LogLevel.Error, "holies检查证书密码正确性调用异常！" + err.Message + Environment.NewLine + "StackTrace:" + err.StackTrace);
                return 2;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int GetCerType()
        {
            // Returns 1, matching DefaultCaProvider.
            return 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override bool NeedRootCheck()
        {
            // Answers false unconditionally.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetDeviceNum()
        {
            // Follows the same create, SelKeyType and query sequence as CheckUserPin, but inside
            // the try. Creation failures are therefore logged too and produce an empty string.
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid("{9BFE19B9-C559-4D04-A2BA-9066865CAE7C}"));
                this.obj = Activator.CreateInstance(type);
                // 1.  设置使用的KEY类型
                obj.GetType().InvokeMember("SelKeyType", System.Reflection.BindingFlags.InvokeMethod, null, this.obj, new Object[] { "2", 0, "" });

                // 2.  获取Key序列号
                return obj.GetType().InvokeMember("GetKeyBH", System.Reflection.BindingFlags.InvokeMethod, null, this.obj, new Object[0]).ToString().ToString();
            }
            catch (System.Exception e)
            {
                // An empty string stands for any failure. A successful call returns whatever
                // ToString gives for GetKeyBH's result.
                WriteLog(LogLevel.Error, "holies获取key编号调用异常！" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
            finally
            {
                // Drops the field's reference on every path, including after the return inside the
                // try.
                this.obj = null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override Dictionary<string, string> T_SignInfo()
        {

            // Uses the same three keys and first value as DefaultCaProvider, with
            // provider-specific values for the second and third entries. A new dictionary is built
            // on each call.
            return new Dictionary<string, string>()
            {
                {StringTable.StringTable.GetString2(122908),          StringTable.StringTable.GetString2(122920)},
                {StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(2311444)},
                {StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2313312)}
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckPinLevel()
        {
            // Returns the fixed level 9; DefaultCaProvider does not override this member.
            return 9;
        }

        /// <summary>
        /// Holds the late-bound COM instance for CheckUserPin and GetDeviceNum. Each of them
        /// replaces it with a newly created instance on entry.
        /// </summary>
        private object obj;
    }
}
