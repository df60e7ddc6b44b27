/*
 * Adapts a device object, held in caObject and reached only through late-bound reflection calls,
 * to the CommonCA contract. Most certificate, signing, verification and key methods build an
 * argument array, invoke a member named by a string-table entry on caObject, and cast or parse the
 * reply. Exceptions are logged rather than rethrown, and the method then returns an empty string,
 * 0, 2 or a failure string-table value. Several device members answer with JSON text, which the
 * key and device-number methods unwrap when a status field reads as 1. SM3 hashing is done locally
 * with BouncyCastle and never touches caObject.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Alvorio.Ebpu.Api;
using log4net;
using NorvoBex;
using System.Reflection;
using Org.BouncyCastle.Crypto.Digests;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;

namespace ZhengdaCa
{
    class ZhengdaCaProvider : NorvoBex.CommonCA
    {
           /// <summary>
           /// Late-bound device object that the reflective calls run against. It is typed as
           /// Object, so each member is resolved by name at run time through InvokeMember. CAClose
           /// sets it back to null.
           /// </summary>
           private Object caObject = null;
           /// <summary>
           /// GetProgID returns this array as it is. The constructor fills it with two elements.
           /// </summary>
           private string[] progIds = null;

        /// <summary>
        /// Fixed provider type code. EpClientJS also splices this number into the first script line
        /// it builds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType() { return 430; }
        /// <summary>
        /// Reports 1 without touching caObject. The 0 result can come only from the catch block.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int CAInit(int flag) { try { return 1; } catch (Exception ex) { ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3006692) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3006724) + ex.StackTrace); return 0; } }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID() { return progIds; }
        /// <summary>
        /// Reports 1 like CAInit. It ignores flag, sealId and certSN.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int CertInit(int flag, string sealId, string certSN) { try { return 1; } catch (Exception ex) { ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3006752) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3006724) + ex.StackTrace); return 0; } }
        /// <summary>
        /// Drops the device reference. Any later reflective call then throws inside its try block,
        /// and that method returns its failure value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose() { caObject = null; }
        /// <summary>
        /// Passes a two-slot argument array (empty string, 0) and casts the reply to string. A
        /// reply that is not a string raises InvalidCastException, which the catch logs and turns
        /// into an empty result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetCertSN() { try { object[] args = new object[] { "", 0 }; return (string)(caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3006784), BindingFlags.InvokeMethod, null, caObject, args)); } catch (Exception ex) { ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3006842) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3006724) + ex.StackTrace); return ""; } }
        /// <summary>
        /// Uses the same call shape as GetCertSN with a different member. Failures go to WriteLog
        /// at Error level instead of ShowLog.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetCertUnitName() { try { object[] args = new object[] { "", 0 }; return (string)(caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3006880), BindingFlags.InvokeMethod, null, caObject, args)); } catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3006842) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3006724) + ex.StackTrace); return ""; } }
        /// <summary>
        /// Adds a third, string-table argument after the usual empty string and 0 before invoking
        /// the device member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetCertValidDate() { try { object[] args = new object[] { "", 0, ResourceHost.StringTable.t6FpsLk51uC(3006928) }; return (string)(caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3006970), BindingFlags.InvokeMethod, null, caObject, args)); } catch (Exception ex) { ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3007034) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3006724) + ex.StackTrace); return ""; } }
        /// <summary>
        /// The CADN parameter is not forwarded. The device call receives only the empty string and
        /// 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetCertDN(string CADN) { try { object[] args = new object[] { "", 0 }; return (string)(caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3007074), BindingFlags.InvokeMethod, null, caObject, args)); } catch (Exception ex) { ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3007120) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3006724) + ex.StackTrace); return ""; } }
        /// <summary>
        /// Invokes with a single empty-string argument. Any failure is logged and yields an empty
        /// string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetCertConext() { try { object[] args = new object[] { "" }; return (string)(caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3007156), BindingFlags.InvokeMethod, null, caObject, args)); } catch (Exception ex) { ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3007224) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3006724) + ex.StackTrace); return ""; } }
        /// <summary>
        /// Sends an empty string followed by sourceData. hashAlgorithmId is not forwarded. On
        /// failure, the log line also carries sourceData after a separator string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string SignData(string sourceData, short hashAlgorithmId) { try { object[] args = new object[] { "", sourceData }; return (string)(caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3007266), BindingFlags.InvokeMethod, null, caObject, args)); } catch (Exception ex) { ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3007294) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3006724) + ex.StackTrace + ResourceHost.StringTable.t6FpsLk51uC(266666) + sourceData); return ""; } }
        /// <summary>
        /// Only sourceData and signedData reach the device member, and its boolean reply picks one
        /// of two string-table results. The catch returns the same value as a false reply, after
        /// logging all three inputs, including inSealInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string DataVerify(string sourceData, string inSealInfo, string signedData, short hashAlgorithmId, string inCertInfo, short ts, short needBase64) { try { object[] args = new object[] { sourceData, signedData }; if ((bool)(caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3007320), BindingFlags.InvokeMethod, null, caObject, args))) { return ResourceHost.StringTable.t6FpsLk51uC(11968); } else { return ResourceHost.StringTable.t6FpsLk51uC(70514); } } catch (Exception ex) { ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3007352) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3006724) + ex.StackTrace + ResourceHost.StringTable.t6FpsLk51uC(266666) + sourceData + ResourceHost.StringTable.t6FpsLk51uC(266680) + inSealInfo + ResourceHost.StringTable.t6FpsLk51uC(266702) + signedData); return ResourceHost.StringTable.t6FpsLk51uC(70514); } }
        /// <summary>
        /// Makes no device call and returns the same string-table value that DataVerify returns for
        /// a false reply. None of the three parameters affect the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string DataVerifyOnServer(string sourceData, string signUserName, string signedData) { try { return ResourceHost.StringTable.t6FpsLk51uC(70514); } catch (Exception ex) { ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3007352) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3006724) + ex.StackTrace + ResourceHost.StringTable.t6FpsLk51uC(266666) + sourceData + ResourceHost.StringTable.t6FpsLk51uC(266680) + signUserName + ResourceHost.StringTable.t6FpsLk51uC(266702) + signedData); return ResourceHost.StringTable.t6FpsLk51uC(11968); } }
        /// <summary>
        /// Single empty-string argument and a string cast of the reply. Any exception is logged and
        /// gives an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetCertEncrypt() { try { object[] args = new object[] { "" }; return (string)(caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3007378), BindingFlags.InvokeMethod, null, caObject, args)); } catch (Exception ex) { ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3007452) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3006724) + ex.StackTrace); return ""; } }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string certSN, string logFile)
        {
            // Both branches of this check run the same device call and the same JSON handling, so
            // the result is the same whether or not logFile exists.
            if (File.Exists(logFile))
            {
                try
                {
                    // certSN goes in the middle slot, between two empty strings.
                    object[] args = new object[] { "", certSN, "" };
                    // The null-conditional ToString keeps a null reply as null, so the next check
                    // returns an empty string instead of throwing.
                    string result = caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3007494), BindingFlags.InvokeMethod, null, caObject, args)?.ToString();
                    if (string.IsNullOrEmpty(result))
                    {
                        return "";
                    }

                    // JObject.Parse throws on text that is not a JSON object. The catch then logs
                    // the error and returns an empty string.
                    JObject jsonObj = JObject.Parse(result);
                    // The status field must read as integer 1 and the value field must exist. A
                    // reply with status 1 and the field returns just that field's text. Status 0,
                    // or a missing field, falls through. A status that cannot convert to int
                    // throws and ends in the catch.
                    if (jsonObj[ResourceHost.StringTable.t6FpsLk51uC(2909102)]?.Value<int>() == 1 && jsonObj[ResourceHost.StringTable.t6FpsLk51uC(3007538)] != null)
                    {
                        return jsonObj[ResourceHost.StringTable.t6FpsLk51uC(3007538)].ToString();
                    }

                    // Whenever the status or field test fails, the caller gets the raw JSON text.
                    // It must therefore tell that apart from a bare key value.
                    return result;

                }
                catch (Exception e)
                {
                    ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3007574) + e.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3006724) + e.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    object[] args = new object[] { "", certSN, "" };
                    string result = caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3007494), BindingFlags.InvokeMethod, null, caObject, args)?.ToString();
                    if (string.IsNullOrEmpty(result))
                    {
                        return "";
                    }
                    JObject jsonObj = JObject.Parse(result);
                    if (jsonObj[ResourceHost.StringTable.t6FpsLk51uC(2909102)]?.Value<int>() == 1 && jsonObj[ResourceHost.StringTable.t6FpsLk51uC(3007538)] != null)
                    {
                        return jsonObj[ResourceHost.StringTable.t6FpsLk51uC(3007538)].ToString();
                    }

                    return result;
                }
                catch (Exception e)
                {
                    ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3007574) + e.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3006724) + e.StackTrace);
                    return "";
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encrypt)
        {
            try
            {
                object[] args = new object[] { "", encrypt };
                // encrypt goes in the second slot after an empty string. The reply is handled as
                // in GetEncryptSK, but it is unwrapped from a different field.
                string result = caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3007608), BindingFlags.InvokeMethod, null, caObject, args)?.ToString();
                if (string.IsNullOrEmpty(result))
                {
                    return "";
                }
                JObject jsonObj = JObject.Parse(result);
                // Same status-1 rule as GetEncryptSK. With status 1 and the field present, only
                // that field's text is returned. Otherwise the whole reply string is returned.
                if (jsonObj[ResourceHost.StringTable.t6FpsLk51uC(2909102)]?.Value<int>() == 1 && jsonObj[ResourceHost.StringTable.t6FpsLk51uC(3007652)] != null)
                {
                    return jsonObj[ResourceHost.StringTable.t6FpsLk51uC(3007652)].ToString();
                }

                return result;
            }
            catch (Exception e)
            {
                ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3007674) + e.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3006724) + e.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds client script text by appending fixed string-table lines in the order they
            // appear. Only the first line varies, because it has CAType() spliced into it.
            // Reordering these AppendLine calls changes the emitted text.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3007704) + CAType().ToString() + ResourceHost.StringTable.t6FpsLk51uC(3007764));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3007772));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3007802));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3008990));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3009278));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3009640));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3009988));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3010348));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3010718));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3011324));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3011708));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3012112));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3012452));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3012880));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3013300));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3013852));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3014368));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3014658));
            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // A single string-table line, followed by the newline that AppendLine adds.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3014912));
            return sb;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder rather than null, so callers can append to it or read it
            // directly.
            return new StringBuilder();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType() { return ResourceHost.StringTable.t6FpsLk51uC(70508); }

        /// <summary>
        /// Makes two device calls in order. The first passes pin and discards its reply. The second
        /// takes no arguments and must return a boolean. The result is 1 only when that boolean is
        /// true; 2 covers both false and any exception, so the result alone does not separate a
        /// rejected PIN from a failed call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int CheckUserPin(string pin) { try { object[] args = new object[] { pin }; caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3015206), BindingFlags.InvokeMethod, null, caObject, args); args = new object[] { }; bool pinVerified = (bool)(caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3015238), BindingFlags.InvokeMethod, null, caObject, args)); if (pinVerified) { return 1; } return 2; } catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(1829516) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1829560) + ex.StackTrace); return 2; } }
        /// <summary>
        /// Invokes with a null argument list. The JSON reply must have status 1 and a non-empty
        /// value under the container field, and only its first element is returned. For example, a
        /// field holding two entries yields the first entry's text. If the field is not indexable
        /// by position, the indexer throws and the catch returns an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetDeviceNum() { try { string result = caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3015276), BindingFlags.InvokeMethod, null, caObject, null)?.ToString(); if (string.IsNullOrEmpty(result)) { return ""; } JObject jsonObj = JObject.Parse(result); if (jsonObj[ResourceHost.StringTable.t6FpsLk51uC(2909102)]?.Value<int>() == 1 && jsonObj[ResourceHost.StringTable.t6FpsLk51uC(3015316)] != null && jsonObj[ResourceHost.StringTable.t6FpsLk51uC(3015316)].HasValues) { return jsonObj[ResourceHost.StringTable.t6FpsLk51uC(3015316)][0].ToString(); } return ""; } catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(1829592) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1829632) + ex.StackTrace); return ""; } }
        /// <summary>
        /// Runs exactly the same call and parsing as GetDeviceNum. The licence parameter is not
        /// used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetDeviceNumWithLic(string licence) { try { string result = caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3015276), BindingFlags.InvokeMethod, null, caObject, null)?.ToString(); if (string.IsNullOrEmpty(result)) { return ""; } JObject jsonObj = JObject.Parse(result); if (jsonObj[ResourceHost.StringTable.t6FpsLk51uC(2909102)]?.Value<int>() == 1 && jsonObj[ResourceHost.StringTable.t6FpsLk51uC(3015316)] != null && jsonObj[ResourceHost.StringTable.t6FpsLk51uC(3015316)].HasValues) { return jsonObj[ResourceHost.StringTable.t6FpsLk51uC(3015316)][0].ToString(); } return ""; } catch (Exception ex) { WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(1829592) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1829632) + ex.StackTrace); return ""; } }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType() { return 1; }

        /// <summary>
        /// Returns, without any device call, the string-table value that DataVerify uses for a true
        /// reply.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CheckCert() { try { return ResourceHost.StringTable.t6FpsLk51uC(11968); } catch (Exception) { return ResourceHost.StringTable.t6FpsLk51uC(70514); } }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck() { return false; }
        /// <summary>
        /// Unlike the other getters, it converts the reply with ToString and maps null to an empty
        /// string, so a reply that is not a string does not throw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSKID() { try { object[] args = new object[] { "", 0 }; string result = caObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(3015328), BindingFlags.InvokeMethod, null, caObject, args)?.ToString() ?? ""; return result; } catch (Exception ex) { ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3015402) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3015448) + ex.StackTrace); return ""; } }

        /// <summary>
        ///  对数据进行 sm3 哈希计算，得到hash值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SM3Data(string rawdata)
        {
            // Hashes the UTF-8 bytes of rawdata and renders the 32-byte SM3 digest as text. A null
            // rawdata makes GetBytes throw ArgumentNullException, which nothing here catches.
            return hexString(sm3(rawdata));
        }

        /// <summary>
        /// 进行sm3 哈希计算
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static byte[] sm3(string data)
        {
            // UTF-8 fixes the byte input, so the same text always gives the same digest,
            // regardless of the platform's default encoding.
            byte[] dd = Encoding.UTF8.GetBytes(data);
            SM3Digest sm3 = new SM3Digest();
            sm3.BlockUpdate(dd, 0, dd.Length);

            // GetDigestSize sizes the buffer to the digest length, which is 32 for SM3.
            byte[] result = new byte[sm3.GetDigestSize()];
            // DoFinal writes the digest at offset 0 and resets the digest object. This instance is
            // local, so it is discarded afterwards anyway.
            sm3.DoFinal(result, 0);
            return result;
        }

        /// <summary>
        /// byte[] 转16进制字符串
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static String hexString(byte[] data)
        {
            StringBuilder builder = new StringBuilder();
            foreach (byte bt in data)
            {
                // Each byte is formatted with the same string-table format string, and the pieces
                // are joined in input order with no separator. The output length is therefore
                // fixed by that format and the 32-byte input.
                builder.Append(bt.ToString(ResourceHost.StringTable.t6FpsLk51uC(1832354)));
            }
            return builder.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ZhengdaCaProvider()
        {
            // Gives progIds two elements, so GetProgID returns a non-null two-element array.
            // caObject is left null here.
            progIds = new string[2] { "", "" };
        }

    }
}
