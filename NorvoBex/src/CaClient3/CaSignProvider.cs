/*
 * Acts as a certificate provider for the NorvoBex.CommonCA base. ProcessTBFileRequest shows a PIN
 * dialog and, when the dialog returns OK with a certificate object, stores the signing and
 * encryption certificates plus unit and service values in instance fields. The getters then read
 * those fields, so they depend on that call having succeeded first. GetEncryptSK and GetDecryptSK
 * send the cached serviceId and a key value as JSON to a service whose base address comes from app
 * settings, through PostJsonRequest. The two methods form a round trip: the base64 envelope built
 * by one is unpacked by the other.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Net;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using NorvoBex.TBFile;
using System.Configuration;
namespace CaClient3
{
    /// <summary>
    /// Every field is per instance and starts empty or null, so one instance carries the state of
    /// one completed PIN dialog.
    /// </summary>
    class CaSignProvider : NorvoBex.CommonCA
    {
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CaSignProvider() { }
        public override int CAType()
        {
            return 398;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override string GetCertSN()
        {

            // signCert stays null until ProcessTBFileRequest stores a certificate, so calling this
            // earlier throws NullReferenceException. The same holds for the other certificate
            // getters. The serial is the certificate's hex string, lowercased.
            return signCert.SerialNumber.ToLower();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override string GetCertUnitName()
        {

            return unitName;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override string GetCertValidDate()
        {
            // The expiry date is formatted with a pattern taken from the string table, so changing
            // that table entry changes the text callers receive.
            return signCert.NotAfter.ToString(ResourceHost.StringTable.t6FpsLk51uC(70926));
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override string GetCertDN(string strCertB64)
        {

            return signCert.Issuer;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override string GetCertConext()
        {
            // Returns the DER encoding of the signing certificate, without a private key, as
            // base64.
            return Convert.ToBase64String(signCert.Export(X509ContentType.Cert));
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override string GetCertEncrypt()
        {
            // Same as GetCertConext, but for the encryption certificate that ProcessTBFileRequest
            // builds from the decryptcert value.
            return Convert.ToBase64String(encryptCert.Export(X509ContentType.Cert));
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override string DataVerifyOnServer(string strCertB64, string p7base64Data, string strOldData)
        {
            // Returns a fixed string-table value without looking at any argument.
            return ResourceHost.StringTable.t6FpsLk51uC(11968);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override string GetEncryptSK(string skey, string businessid)
        {
            // Stays empty unless the success branch runs, so every failure path returns "".
            var result = "";
            try
            {
                // The endpoint is the configured base address plus a fixed path suffix, and
                // GetDecryptSK uses a different suffix. If the setting is missing, only the suffix
                // is left, and WebRequest.Create throws into the catch below.
                string url = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.t6FpsLk51uC(4004362)] + ResourceHost.StringTable.t6FpsLk51uC(4004376);
                JObject json1 = new JObject();
                json1.Add(ResourceHost.StringTable.t6FpsLk51uC(1242486), serviceId);
                json1.Add(ResourceHost.StringTable.t6FpsLk51uC(3007652), skey);
                string postdata = json1.ToString();
                // PostJsonRequest returns null when no request stream or no response could be
                // obtained. Any HTTP response body, including an error status, arrives here as
                // text.
                string encryptresult = PostJsonRequest(url, postdata);
                if (encryptresult == null)
                {
                    ShowLog(ResourceHost.StringTable.t6FpsLk51uC(4004418));
                    return "";
                }
                JObject encryptResult = JObject.Parse(encryptresult);
                // The status field is compared with a fixed table value. Both this comparison and
                // the lookups below throw if a field is missing, and the catch turns that into "".
                if (encryptResult[ResourceHost.StringTable.t6FpsLk51uC(1242248)].ToString() == ResourceHost.StringTable.t6FpsLk51uC(70514))
                {
                    var encryptModelInt = new JObject();
                    encryptModelInt.Add(ResourceHost.StringTable.t6FpsLk51uC(1242486), serviceId);
                    // The envelope holds serviceId and the service's returned value under the same
                    // key that GetDecryptSK reads back.
                    encryptModelInt.Add(ResourceHost.StringTable.t6FpsLk51uC(4004462), encryptResult[ResourceHost.StringTable.t6FpsLk51uC(1242290)].ToString());
                    string result3 = encryptModelInt.ToString();
                    // The result is the JSON envelope as UTF-8 bytes, then base64. For example, an
                    // envelope text of {} becomes "e30=".
                    result = Convert.ToBase64String(Encoding.UTF8.GetBytes(result3));
                }
                else
                {
                    ShowLog(ResourceHost.StringTable.t6FpsLk51uC(4004488) + encryptResult[ResourceHost.StringTable.t6FpsLk51uC(3555322)].ToString());
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Logs the message, the stack trace and the partial result, which is still ""
                // unless the failure came after the success branch.
                base.ShowLog(ResourceHost.StringTable.t6FpsLk51uC(4004526) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(4004564) + ex.StackTrace + ResourceHost.StringTable.t6FpsLk51uC(4004604) + "***" + ResourceHost.StringTable.t6FpsLk51uC(171938) + result);
                return "";
            }
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override string GetDecryptSK(string encryptSkey)
        {
            string decryptskey = "";
            try
            {
                string url = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.t6FpsLk51uC(4004362)] + ResourceHost.StringTable.t6FpsLk51uC(4004618);
                JObject json1 = new JObject();
                // Reverses the last step of GetEncryptSK: base64 to UTF-8 text to JSON. Input that
                // is not valid base64 or JSON throws FormatException or a parse error, which the
                // catch turns into "".
                byte[] data = Convert.FromBase64String(encryptSkey);
                JObject jsonDATA = JObject.Parse(Encoding.UTF8.GetString(data));
                // serviceId comes from this instance's field, not from the envelope, so it is the
                // value set by the last successful ProcessTBFileRequest.
                json1.Add(ResourceHost.StringTable.t6FpsLk51uC(1242486), serviceId);
                json1.Add(ResourceHost.StringTable.t6FpsLk51uC(4004462), jsonDATA[ResourceHost.StringTable.t6FpsLk51uC(4004462)].ToString());
                string postdata = json1.ToString();
                string decryptresult = PostJsonRequest(url, postdata);
                if (decryptresult == null)
                {
                    ShowLog(ResourceHost.StringTable.t6FpsLk51uC(4004660));
                    return "";
                }
                JObject decryptResult = JObject.Parse(decryptresult);
                if (decryptResult[ResourceHost.StringTable.t6FpsLk51uC(1242248)].ToString() == ResourceHost.StringTable.t6FpsLk51uC(70514))
                {
                    // The decrypted key is the data field of the response, taken as text without
                    // further decoding.
                    decryptskey = decryptResult[ResourceHost.StringTable.t6FpsLk51uC(1242290)].ToString();
                }
                else
                {
                    ShowLog(ResourceHost.StringTable.t6FpsLk51uC(4004704) + decryptResult[ResourceHost.StringTable.t6FpsLk51uC(3555322)].ToString());
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Unlike GetEncryptSK, this log also includes the encrypted input.
                base.ShowLog(ResourceHost.StringTable.t6FpsLk51uC(4004742) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(4004564) + ex.StackTrace + ResourceHost.StringTable.t6FpsLk51uC(4004780) + encryptSkey + ResourceHost.StringTable.t6FpsLk51uC(171938) + decryptskey);
                return "";
            }
            return decryptskey;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override string ZhengShuType()
        {
            return ResourceHost.StringTable.t6FpsLk51uC(70508);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // When the app setting is missing or empty, a string-table default is used instead.
            string epverify = ConfigurationManager.AppSettings[ResourceHost.StringTable.t6FpsLk51uC(13264)];
            if (string.IsNullOrEmpty(epverify))
            {
                epverify = ResourceHost.StringTable.t6FpsLk51uC(3587372);
            }
            // Always empty here, so the script line below joins the table fragments with only
            // epverify inserted.
            string epverifyjs = "";
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(13312));
            // Builds one script line by joining fixed fragments around the configured or default
            // epverify value.
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(104242) + epverifyjs + ResourceHost.StringTable.t6FpsLk51uC(104522) + epverify + ResourceHost.StringTable.t6FpsLk51uC(3587392));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(138488));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(142522));
            sb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(171388));
            return sb;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override StringBuilder EpClientObj()
        {
            // Returns an empty builder, so this provider adds no object markup.
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override string DataVerify(string strCertB64, string p7base64Data, string strOldData, short hashmode, string cert, short verifytext, short isverifycert)
        {
            // Like DataVerifyOnServer, this returns the same fixed value and does no verification.
            return ResourceHost.StringTable.t6FpsLk51uC(11968);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override RtnMsg ProcessTBFileRequest(TBFileCAContext context)
        {
            try
            {
                // The using block disposes the dialog on every return path, including the
                // exception path.
                using (PinDialog frm = new PinDialog())
                {
                    frm.FormBorderStyle = FormBorderStyle.None;
                    Dictionary<string, string> exts = new Dictionary<string, string>();
                    // The ext dictionary is replaced with a single table entry before the dialog
                    // receives the context.
                    exts.Add(ResourceHost.StringTable.t6FpsLk51uC(103600), ResourceHost.StringTable.t6FpsLk51uC(4004794));
                    context.body.qrinfo.ext = exts;
                    frm.StartPosition = FormStartPosition.CenterParent;
                    context.AppName = ResourceHost.StringTable.t6FpsLk51uC(4004804);
                    // Hands the prepared context to the dialog before it is shown. After OK, the
                    // fields below are read back from the same context.
                    frm.HZ0p9ZE62TE(context);
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        // If the body, the QR info or the certificate object is missing, no fields
                        // change, yet the call still returns Good.
                        if (context.body != null && context.body.qrinfo != null && context.body.qrinfo.certobject != null)
                        {
                            // The certificate text is passed in as UTF-8 bytes, so the constructor
                            // must accept that text form, such as base64 or PEM. Otherwise it
                            // throws, and the outer catch returns an error.
                            signCert = new X509Certificate2(Encoding.UTF8.GetBytes(context.body.qrinfo.certobject.signcert));
                            encryptCert = new X509Certificate2(Encoding.UTF8.GetBytes(context.body.qrinfo.certobject.decryptcert));
                            deviceNum = context.body.qrinfo.certobject.devicenum;
                            contextId = context.EEDJe0kBe5;
                            contextToken = context.NPiJ0gweev;
                            // A failed lookup here or on the next line, such as a missing key,
                            // goes to the outer catch. By then the certificates and tokens are
                            // already replaced.
                            unitName = context.body.qrinfo.ext[ResourceHost.StringTable.t6FpsLk51uC(171534)];
                            serviceId = context.body.qrinfo.ext[ResourceHost.StringTable.t6FpsLk51uC(1241886)];
                            try
                            {
                                // This key is optional: any failure is swallowed, and unitOrgNum
                                // keeps its previous value, which is "" on a new instance.
                                unitOrgNum = context.body.qrinfo.ext[ResourceHost.StringTable.t6FpsLk51uC(2302598)];
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        return RtnMsg.Good;
                    }
                    else
                    {
                        // Cancelling or closing the dialog without OK returns this error and
                        // leaves all fields unchanged.
                        return RtnMsg.Error(ErrorCodes.R4HLVe3EZ2, ResourceHost.StringTable.t6FpsLk51uC(171568));
                    }
                }
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are returned as an error with an empty code and the
                // exception message.
                return RtnMsg.Error("", ex.Message);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override string GetUnitOrgNum()
        {
            // Returns "" until a PIN dialog has supplied the optional organisation number.
            return unitOrgNum;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public override bool IsNeedTestDecrypt()
        {
            // Returns false only when the setting exactly equals the table value; a missing, empty
            // or different value gives true.
            string isNeedTestDecrypt = ConfigurationManager.AppSettings[ResourceHost.StringTable.t6FpsLk51uC(3668448)];
            if (!string.IsNullOrEmpty(isNeedTestDecrypt) && isNeedTestDecrypt.Equals(ResourceHost.StringTable.t6FpsLk51uC(70514)))
            {
                return false;
            }
            return true;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public static string PostJsonRequest(string url, string dataStr)
        {
            // The HTTP method and content type come from the string table. The length is set from
            // the UTF-8 byte count, so multi-byte characters are counted correctly.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = ResourceHost.StringTable.t6FpsLk51uC(87968);
            request.ContentType = ResourceHost.StringTable.t6FpsLk51uC(87980);
            var values = dataStr;
            byte[] dataBytes = Encoding.UTF8.GetBytes(values);
            request.ContentLength = dataBytes.Length;
            // Any failure to open the request stream is turned into a null return instead of an
            // exception.
            Stream newStream = null;
            try
            {
                newStream = request.GetRequestStream(); //创建输入流
            }
            catch (Exception e)
            {
                newStream = null;
            }
            if (newStream == null)
            {
                return null;
            }
            newStream.Write(dataBytes, 0, dataBytes.Length);  //写数据
            newStream.Close();
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse(); //获取响应
            }
            catch (WebException ex)
            {
                // For HTTP error statuses, WebException carries the server's response, so its body
                // is still read and returned. Only failures with no response at all give null.
                response = ex.Response as HttpWebResponse;
            }
            if (response == null)
            {
                return null;
            }
            // The body is read with StreamReader's default UTF-8 decoding. The response object
            // itself is not closed here.
            StreamReader sr = new StreamReader(response.GetResponseStream());
            string text = sr.ReadToEnd();
            sr.Close();

            return text;
        }
        private string[] reservedValues = new string[] { "", "" };
        /// <summary>
        /// Both certificates stay null until a successful PIN dialog provides a certificate object.
        /// </summary>
        private X509Certificate2 signCert, encryptCert;
        private string deviceNum = "";
        /// <summary>
        /// Filled by ProcessTBFileRequest, and later read by the getters and by the key encrypt and
        /// decrypt calls.
        /// </summary>
        private string contextId = "", contextToken = "", unitOrgNum = "", unitName = "", serviceId = "";
    }
}
