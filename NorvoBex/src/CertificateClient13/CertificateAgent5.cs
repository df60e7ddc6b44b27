/*
 * Adapts a remote certificate service to the NorvoBex.CommonCA contract, obtaining the certificate
 * through an HTTP session instead of reading it locally. CertInit, or any certificate getter
 * called while no certificate content is held, runs InitializeSession: it opens a session keyed by
 * the current time, saves a Base64 image returned by the server, and records a request id.
 * StartWaiting then shows a splash form on a second thread while WaitForCertificateData polls the
 * same URL every two seconds. Polling stops when a response no longer matches a fixed pattern or
 * the form is closed. The final response supplies the certificate text, a sign token and a licence
 * id, which SignData, DataVerify and GetCertEncrypt later send back along with the session id.
 * Key-envelope operations go through a COM component created from a CLSID and through web-service
 * envelope classes.
 */
namespace CertificateClient13
{
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Security.Policy;
    using System.Text;
    using System.Net;
    using System.Reflection;
    using System.Runtime.Remoting;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Runtime.InteropServices;


    using System.Security.Cryptography.X509Certificates;
    using System.Runtime.CompilerServices;
    using NorvoBex;
    using CaContracts;
    using SplashApp;






    /// <summary>
    /// Certificate adapter whose state is filled in two stages: InitializeSession sets sessionId,
    /// imageData and requestId, and WaitForCertificateData sets certificateContent, signToken,
    /// licenceId and certificate. Members that read this state assume the earlier stage has already
    /// run.
    /// </summary>
    internal class CertificateAgent5 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set once in the constructor to a one-element array and returned as is by GetProgID.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// COM instance created by CAInit and cleared by CAClose. GetEncryptSK and
        /// DecryptDataOnServer each create their own instance from the same CLSID entry instead of
        /// reading this field.
        /// </summary>
        private object comObject;
        /// <summary>
        /// Taken from the final polling response and sent both in SignData's request and to the web
        /// service in GetCertEncrypt.
        /// </summary>
        private string licenceId;
        private string signToken;
        /// <summary>
        /// Certificate text from the final polling response. An empty value is what makes the
        /// getters start a new session, so resetting it to "" forces the whole session and polling
        /// sequence to run again.
        /// </summary>
        private string certificateContent;
        /// <summary>
        /// Current local time rendered by DateTime.ToString when a session starts. It identifies
        /// the session in every later request, so a new session replaces it.
        /// </summary>
        private string sessionId;
        private string imageData;
        /// <summary>
        /// First regex match in the session-start response, or "" when nothing matches. The empty
        /// value is still sent while polling.
        /// </summary>
        private string requestId;
        private string subject;
        private X509Certificate2 certificate;
        /// <summary>
        /// Loop flag for WaitForCertificateData. StartWaiting sets it to true, and OnWaitFormClosed
        /// clears it from the form's thread, which ends polling early.
        /// </summary>
        private bool waiting;
        /// <summary>
        /// Splash form shown during polling. It is created in the constructor and replaced in
        /// ShowWaitForm once CloseWaitForm has disposed it.
        /// </summary>
        private SplashForm waitForm;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code that identifies this adapter to the CommonCA framework.
            return 185;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return this.progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int option)
        {
            // Returns 1 when the COM object is created and 0 after logging the message and stack
            // trace. A CLSID that is not registered fails inside GetTypeFromCLSID or
            // CreateInstance and ends up in the catch.
            try
            {
                Type componentType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2404626)));
                this.comObject = Activator.CreateInstance(componentType);
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog(StringTable.StringTable.GetString2(2404702) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2404738) + exception.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only drops the reference. The fields that hold session and certificate data keep
            // their values.
            this.comObject = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // No device number is reported, and the result is always the empty string.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int option, string firstArg, string secondArg)
        {
            try
            {
                // Clears the certificate state from any earlier session so the new session starts
                // empty. requestId is not cleared here because InitializeSession resets it before
                // matching.
                this.licenceId = "";
                this.signToken = "";
                this.certificateContent = "";
                this.sessionId = "";
                this.imageData = "";
                this.subject = "";
                // On success this call blocks: StartWaiting keeps polling on the caller's thread
                // until the certificate data arrives or the wait form is closed. The method
                // returns 1 only after that.
                if (this.InitializeSession())
                {
                    this.StartWaiting();
                }
                else
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog(StringTable.StringTable.GetString2(2404770) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2404738) + exception.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InitializeSession()
        {
            // The session key is the local time in the current culture's default format, so two
            // sessions started within the same second get the same id.
            this.sessionId = System.DateTime.Now.ToString();
            string requestData = StringTable.StringTable.GetString2(2404806) + this.sessionId + StringTable.StringTable.GetString2(1270404);
            // A null or empty response (PostRequest returns null on any exception) makes the
            // method return false before anything is saved.
            string response = PostRequest(StringTable.StringTable.GetString2(2405216), requestData);
            if (!string.IsNullOrEmpty(response))
            {
                this.imageData = ExtractValue(response, StringTable.StringTable.GetString2(1270544));
                if (!string.IsNullOrEmpty(this.imageData))
                {
                    // The image is written to a fixed file name under the application's startup
                    // folder. The File.Exists check that follows is what decides success, so a
                    // file left there by an earlier run also passes.
                    this.SaveImageFile(this.imageData);
                    if (File.Exists(System.Windows.Forms.Application.StartupPath + StringTable.StringTable.GetString2(2405344)))
                    {
                        this.requestId = "";
                        // Only the first match is kept. With no match requestId stays "" and the
                        // method still returns true.
                        Regex regex2 = new Regex(StringTable.StringTable.GetString2(2405370), RegexOptions.IgnoreCase | RegexOptions.Compiled);
                        MatchCollection matchs = regex2.Matches(response);
                        if (matchs.Count > 0)
                        {
                            this.requestId = matchs[0].Value;
                        }
                        return true;
                    }
                    // Reached when the saved image file cannot be found. The outer returns cover
                    // an empty image field and an empty response.
                    return false;
                }
                return false;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WaitForCertificateData()
        {
            // Polls the server with the request and session ids. Each pass sleeps 0x7d0 = 2000 ms
            // before posting, so even an immediate answer takes at least two seconds.
            int count = 0;
            string response = "";
            do
            {
                System.Threading.Thread.Sleep(0x7d0);
                string requestData = StringTable.StringTable.GetString2(2405414) + this.requestId + StringTable.StringTable.GetString2(2405756) + this.sessionId + StringTable.StringTable.GetString2(1270404);
                response = PostRequest(StringTable.StringTable.GetString2(2405216), requestData);
                Regex regex = new Regex(StringTable.StringTable.GetString2(2405848), RegexOptions.IgnoreCase | RegexOptions.Compiled);
                // A match count of 1 or more keeps the loop going while waiting is still true.
                // Zero matches, or closing the form (which clears waiting), ends the loop after
                // the current pass.
                count = regex.Matches(response).Count;
            }
            while (this.waiting && (count >= 1));
            // Runs on the polling thread and closes the form that ShowWaitForm opened on its own
            // thread, which ends that thread's ShowDialog call.
            this.CloseWaitForm();
            // The three fields come from the last response fetched, so they are extracted even
            // when the loop ended because the user closed the form. A missing field yields "".
            this.certificateContent = ExtractValue(response, StringTable.StringTable.GetString2(1680182));
            this.signToken = ExtractValue(response, StringTable.StringTable.GetString2(2405890));
            this.licenceId = ExtractValue(response, StringTable.StringTable.GetString2(1813288));
            // The certificate text is parsed as UTF-8 bytes, so it has to be in a form
            // X509Certificate2 accepts, such as PEM or Base64 text. Empty or unparseable text
            // throws to the calling getter or CertInit, which logs it.
            this.certificate = new X509Certificate2(Encoding.UTF8.GetBytes(this.certificateContent));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartWaiting()
        {
            // Must be set before the form thread starts, because closing the form is the only
            // other way the flag changes.
            this.waiting = true;
            // The form runs modally on a separate thread so that polling on the current thread is
            // not blocked by ShowDialog.
            Thread thread = new Thread(this.ShowWaitForm);
            thread.Start();
            this.WaitForCertificateData();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowWaitForm()
        {
            // After CloseWaitForm has disposed the previous form, it cannot be shown again, so a
            // fresh SplashForm takes its place.
            if (this.waitForm.IsDisposed)
            {
                this.waitForm = new SplashForm();
            }
            // The handler is what links the form to the polling loop: when the user closes the
            // dialog, waiting becomes false.
            this.waitForm.FormClosed += this.OnWaitFormClosed;
            this.waitForm.ShowDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseWaitForm()
        {
            // Close raises FormClosed, so OnWaitFormClosed also clears waiting. Dispose then
            // leaves the form for ShowWaitForm to replace next time.
            this.waitForm.Close();
            this.waitForm.Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnWaitFormClosed(object sender, FormClosedEventArgs e)
        {
            // Stops WaitForCertificateData after its current request completes.
            this.waiting = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string PostRequest(string url, string requestData)
        {
            try
            {
                // Sends requestData with a 15-second timeout and returns the response body as
                // text. Any exception, including a timeout or an HTTP error status, yields null
                // instead of throwing.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = StringTable.StringTable.GetString2(82436);
                request.Timeout = 15000;
                request.ContentType = StringTable.StringTable.GetString2(1270608);
                // The length is counted as UTF-8 bytes to match the writer below.
                // UTF8Encoding(false) writes no byte-order mark, which would otherwise add three
                // bytes beyond the declared length.
                request.ContentLength = Encoding.UTF8.GetByteCount(requestData);
                StreamWriter writer = new StreamWriter(request.GetRequestStream(), new UTF8Encoding(false));
                writer.Write(requestData);
                writer.Flush();
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // The response's Content-Encoding header value is used as the name of the text
                // encoding, with a fixed table entry as the fallback when the header is absent or
                // empty.
                String encoding = response.ContentEncoding;
                if (encoding == null || encoding.Length < 1)
                {
                    encoding = StringTable.StringTable.GetString2(1270678);
                }
                return new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding)).ReadToEnd();
            }
            catch (Exception)
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ExtractValue(string content, string name)
        {
            // The pattern is the field name placed between a fixed prefix and suffix. The name is
            // inserted without escaping, so any regex metacharacters in it take effect.
            Regex regex = new Regex(StringTable.StringTable.GetString2(2405910) + name + StringTable.StringTable.GetString2(2405924), RegexOptions.IgnoreCase | RegexOptions.Compiled);
            MatchCollection matchs = regex.Matches(content);
            string value = "";
            if (matchs.Count > 0)
            {
                // Uses the first match only and cuts it at the first occurrence of a fixed marker
                // string. If there is no match, the result is "".
                value = matchs[0].Value;
                if (value.Contains(StringTable.StringTable.GetString2(81638)))
                {
                    value = value.Substring(0, value.IndexOf(StringTable.StringTable.GetString2(81638)));
                }
            }
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveImageFile(string zs)
        {
            // Decodes the Base64 image text and overwrites the image file in the startup folder.
            // An empty string writes nothing, and invalid Base64 throws a FormatException to the
            // caller.
            new StringBuilder();
            if (zs != "")
            {
                byte[] bytes = Convert.FromBase64String(zs);
                File.WriteAllBytes(System.Windows.Forms.Application.StartupPath + StringTable.StringTable.GetString2(2405344), bytes);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // This same lazy-start block opens each certificate getter: with no certificate
                // held, it runs the full session and blocking poll first and returns "" if the
                // session cannot start.
                if (string.IsNullOrEmpty(this.certificateContent))
                {
                    if (this.InitializeSession())
                    {
                        this.StartWaiting();
                    }
                    else
                    {
                        return "";
                    }
                }
                // Reads the serial number from the certificate text through the base class's
                // GetCertContent.
                return this.GetCertContent(this.certificateContent, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);
            }
            catch (Exception exception9)
            {
                this.ShowLog(StringTable.StringTable.GetString2(2405952) + exception9.Message + Environment.NewLine + StringTable.StringTable.GetString2(2404738) + exception9.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (string.IsNullOrEmpty(this.certificateContent))
                {
                    if (this.InitializeSession())
                    {
                        this.StartWaiting();
                    }
                    else
                    {
                        return "";
                    }
                }
                // The subject is cached in the field as well as returned. SignData recomputes it
                // anyway.
                this.subject = this.GetCertContent(this.certificateContent, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                return this.subject;
            }
            catch (Exception exception10)
            {
                this.ShowLog(StringTable.StringTable.GetString2(2405992) + exception10.Message + Environment.NewLine + StringTable.StringTable.GetString2(2404738) + exception10.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (string.IsNullOrEmpty(this.certificateContent))
                {
                    if (this.InitializeSession())
                    {
                        this.StartWaiting();
                    }
                    else
                    {
                        return "";
                    }
                }
                // Returns the NOTAFTER field, the end of the certificate's validity period.
                return this.GetCertContent(this.certificateContent, NorvoBex.AlvorioCAType.X509Struct.NOTAFTER);
            }
            catch (Exception exception8)
            {
                this.ShowLog(StringTable.StringTable.GetString2(2406034) + exception8.Message + Environment.NewLine + StringTable.StringTable.GetString2(2404738) + exception8.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// signCert is not read. The issuer of the held certificate is returned regardless of its
        /// value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string signCert)
        {
            try
            {
                if (string.IsNullOrEmpty(this.certificateContent))
                {
                    if (this.InitializeSession())
                    {
                        this.StartWaiting();
                    }
                    else
                    {
                        return "";
                    }
                }
                return this.GetCertContent(this.certificateContent, NorvoBex.AlvorioCAType.X509Struct.ISSUER);
            }
            catch (Exception exception4)
            {
                this.ShowLog(StringTable.StringTable.GetString2(2406078) + exception4.Message + Environment.NewLine + StringTable.StringTable.GetString2(2404738) + exception4.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (string.IsNullOrEmpty(this.certificateContent))
                {
                    if (this.InitializeSession())
                    {
                        this.StartWaiting();
                    }
                    else
                    {
                        return "";
                    }
                }
                // Returns the raw certificate text as received from the server.
                return this.certificateContent;
            }
            catch (Exception exception4)
            {
                this.ShowLog(StringTable.StringTable.GetString2(2406122) + exception4.Message + Environment.NewLine + StringTable.StringTable.GetString2(2404738) + exception4.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string inData, short arith)
        {
            try
            {
                // Assumes a certificate is already held. Unlike the getters, it does not start a
                // session when certificateContent is empty.
                this.subject = this.GetCertContent(this.certificateContent, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                // inData appears twice in the request, together with the session id, sign token,
                // subject and licence id from the polling stage.
                string requestData = StringTable.StringTable.GetString2(2406168) + inData + StringTable.StringTable.GetString2(2406414) + this.sessionId + StringTable.StringTable.GetString2(2406514) + this.signToken + StringTable.StringTable.GetString2(2406546) + inData + StringTable.StringTable.GetString2(2406582) + this.subject + StringTable.StringTable.GetString2(1813118) + this.licenceId + StringTable.StringTable.GetString2(2406646);
                string address = PostRequest(StringTable.StringTable.GetString2(2405216), requestData);
                // The signature field is returned only when the status field equals table entry
                // 69826. Any other status returns "". A null response makes the regex call throw,
                // and the catch logs and returns "".
                if (ExtractValue(address, StringTable.StringTable.GetString2(1270692)) == StringTable.StringTable.GetString2(69826))
                {
                    address = ExtractValue(address, StringTable.StringTable.GetString2(2406684));
                    return address;
                }
                return "";
            }
            catch (Exception exception5)
            {
                this.ShowLog(StringTable.StringTable.GetString2(2406706) + exception5.Message + Environment.NewLine + StringTable.StringTable.GetString2(2404738) + exception5.StackTrace + StringTable.StringTable.GetString2(94638) + inData);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string inData, string cert, string signValue, short inDateType, string user_Certificate, short certInDateType, short isStamp)
        {
            try
            {
                // Sends the signature, the held certificate text, the data and the session id. The
                // cert and user_Certificate parameters and the type flags are not used in the
                // request.
                string requestData = StringTable.StringTable.GetString2(2406736) + signValue + StringTable.StringTable.GetString2(2406990) + this.certificateContent + StringTable.StringTable.GetString2(2407090) + inData + StringTable.StringTable.GetString2(2407116) + signValue + StringTable.StringTable.GetString2(2407148) + this.sessionId + StringTable.StringTable.GetString2(2407212);
                string verifyResult = PostRequest(StringTable.StringTable.GetString2(2405216), requestData);
                verifyResult = ExtractValue(verifyResult, StringTable.StringTable.GetString2(2407222));
                // The return value is inverted relative to the comparison: a result equal to entry
                // 69826 returns entry 11324, and every other result, including an exception,
                // returns entry 69826.
                if (verifyResult == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (System.Exception exception7)
            {
                this.ShowLog(StringTable.StringTable.GetString2(2407232) + exception7.Message + Environment.NewLine + StringTable.StringTable.GetString2(2404738) + exception7.StackTrace + StringTable.StringTable.GetString2(94760) + inData + StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signValue);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string inData, string cert, string signValue)
        {
            try
            {
                // No server call is made. The method always returns table entry 69826.
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception exception)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2407262) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2404738) + exception.StackTrace);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                NorvoBex.DZYYSJService.BusinesslicEnvelopeService service = new NorvoBex.DZYYSJService.BusinesslicEnvelopeService();
                // Asks the web service for an encryption key tied to the licence id from the
                // polling stage. Before a session has run, the id is "".
                return service.BusinessLicenceExportEncKey(this.licenceId);
            }
            catch (System.Exception exception4)
            {
                this.ShowLog(StringTable.StringTable.GetString2(2407298) + exception4.Message + Environment.NewLine + StringTable.StringTable.GetString2(2404738) + exception4.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string in_pinCode, string save_path)
        {
            string str;
            // Missing files are logged and give "". Otherwise the file text is read, four fixed
            // substrings are stripped, and the rest is passed to the COM component along with the
            // PIN.
            if (File.Exists(save_path))
            {
                this.ShowLog(StringTable.StringTable.GetString2(2407344));
                str = File.ReadAllText(save_path);
                str = str.Replace(StringTable.StringTable.GetString2(82702), "");
                str = str.Replace(StringTable.StringTable.GetString2(82760), "");
                str = str.Replace(StringTable.StringTable.GetString2(80340), "");
                str = str.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    object target = null;
                    target = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2404626))));
                    // The first COM call is made with argument 1 before the key call. Its result
                    // is converted to a string and discarded.
                    target.GetType().InvokeMember(StringTable.StringTable.GetString2(2407380), BindingFlags.InvokeMethod, null, target, new object[] { 1 }).ToString();
                    // Fixed algorithm identifier and length passed to the COM key call;
                    // DecryptDataOnServer passes the same pair as 0x20100 and 0x401 (1025).
                    int dwEncryptSKAlg = 0x20100;
                    int key_length = 1025;
                    str = target.GetType().InvokeMember(StringTable.StringTable.GetString2(2407408), BindingFlags.InvokeMethod, null, target, new object[] { in_pinCode, str, "", dwEncryptSKAlg, key_length }).ToString();
                }
                catch (Exception exception7)
                {
                    this.ShowLog(StringTable.StringTable.GetString2(2407434) + exception7.Message + Environment.NewLine + StringTable.StringTable.GetString2(2404738) + exception7.StackTrace);
                    // A COM failure is logged and turns into "" instead of propagating.
                    str = "";
                }
            }
            else
            {
                this.ShowLog(StringTable.StringTable.GetString2(2407472));
                try
                {
                    // The only assignment here cannot throw, so the missing-file path always
                    // returns "".
                    str = "";
                }
                catch (Exception exception8)
                {
                    this.ShowLog(StringTable.StringTable.GetString2(2407508) + exception8.Message + Environment.NewLine + StringTable.StringTable.GetString2(2404738) + exception8.StackTrace);
                    str = "";
                }
            }
            return str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string in_pinCode)
        {
            try
            {
                // No key is decrypted. The method always returns "".
                return "";
            }
            catch (Exception exception4)
            {
                this.ShowLog(StringTable.StringTable.GetString2(2407546) + exception4.Message + Environment.NewLine + StringTable.StringTable.GetString2(2404738) + exception4.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds client-side script as fixed table lines, each followed by a line break, in
            // the order shown.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(StringTable.StringTable.GetString2(2407580));
            builder.AppendLine(StringTable.StringTable.GetString2(2407622));
            builder.AppendLine(StringTable.StringTable.GetString2(2407848));
            builder.AppendLine(StringTable.StringTable.GetString2(2408126));
            builder.AppendLine(StringTable.StringTable.GetString2(2408398));
            builder.AppendLine(StringTable.StringTable.GetString2(2408672));
            builder.AppendLine(StringTable.StringTable.GetString2(2408946));
            builder.AppendLine(StringTable.StringTable.GetString2(420586));
            builder.AppendLine(StringTable.StringTable.GetString2(2409226));
            builder.AppendLine(StringTable.StringTable.GetString2(2409426));
            builder.AppendLine(StringTable.StringTable.GetString2(2409694));
            builder.AppendLine(StringTable.StringTable.GetString2(2387784));
            builder.AppendLine(StringTable.StringTable.GetString2(2410024));
            builder.AppendLine(StringTable.StringTable.GetString2(1466752));
            builder.AppendLine(StringTable.StringTable.GetString2(2390406));
            builder.AppendLine(StringTable.StringTable.GetString2(118890));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            // Returns a single fixed table line with a trailing line break.
            builder.AppendLine(StringTable.StringTable.GetString2(2410234));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Fixed certificate-type label from the string table.
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // No script is supplied for this variant, only an empty builder.
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DecryptDataOnServer(string InData)
        {
            // The steps form a chain: the first COM result is passed into the second call, whose
            // output and 33772 are passed into the third, and those results feed the service
            // calls. None of the calls is wrapped in try/catch, so any COM or service failure
            // propagates to the caller.
            object target = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2404626))));
            string ztm1 = target.GetType().InvokeMember(StringTable.StringTable.GetString2(2410452), BindingFlags.InvokeMethod, null, target, new object[0]).ToString();
            string envelopedData = target.GetType().InvokeMember(StringTable.StringTable.GetString2(2410472), BindingFlags.InvokeMethod, null, target, new object[] { ztm1, StringTable.StringTable.GetString2(1680126) }).ToString();
            string cert = target.GetType().InvokeMember(StringTable.StringTable.GetString2(2410510), BindingFlags.InvokeMethod, null, target, new object[] { envelopedData, 33772 }).ToString();
            NorvoBex.PHIDService.BusinesslicEnvelopeService service = new NorvoBex.PHIDService.BusinesslicEnvelopeService();
            // The unenvelop result is overwritten by the register call on the next line. Only the
            // register call's return value is passed on to the COM component.
            string str4 = service.BusinessLicenceUnenvelop(ztm1, envelopedData, cert);
            str4 = service.BusinessLicenceRegisterandGetPubkey(ztm1, cert);
            target.GetType().InvokeMember(StringTable.StringTable.GetString2(2410530), BindingFlags.InvokeMethod, null, target, new object[] { str4 });
            string str5 = target.GetType().InvokeMember(StringTable.StringTable.GetString2(2410566), BindingFlags.InvokeMethod, null, target, new object[0]).ToString();
            // Same COM method as in GetEncryptSK, but with the literal 12345 in the position where
            // that method passes the PIN.
            string keyid = target.GetType().InvokeMember(StringTable.StringTable.GetString2(2407408), BindingFlags.InvokeMethod, null, target, new object[] { 12345, str5, ztm1, 0x20100, 0x401 }).ToString();
            return service.BusinessLicenceUnenvelop(ztm1, cert, keyid);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string fPin)
        {
            // The PIN is not checked. The method always reports 1.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Returns false, so callers are not asked to check the certificate against a root.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with three fixed table key/value pairs is built on each call, so
            // callers can change it without affecting later calls.
            return new Dictionary<string, string> {
            { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
            { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1340524) },
            { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1340776) }
        };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateAgent5()
        {
            // Every string field starts as "" rather than null, which the string.IsNullOrEmpty
            // checks and the request concatenations rely on.
            this.progIds = new string[] { StringTable.StringTable.GetString2(1340972) };
            this.licenceId = "";
            this.signToken = "";
            this.certificateContent = "";
            this.sessionId = "";
            this.imageData = "";
            this.requestId = "";
            this.subject = "";
            // Created here so ShowWaitForm's first IsDisposed check has an object to test.
            this.waitForm = new SplashForm();
        }
    }
}
