/*
 * Wraps a COM security component, created from a CLSID read from the string table, to give the
 * NorvoBex.CommonCA base class certificate reading, signing, signature verification, PIN checking
 * and chunked encryption and decryption. CAInit creates the component. Most other members reach it
 * through late-bound InvokeMember calls, so CAInit, or a method that creates the component itself,
 * has to run before them. The signing and encryption certificates are fetched once and cached in
 * fields until CAClose clears them. The certificate-detail getters load the signing certificate
 * before they query it. Most failures are logged through WriteLog and turned into an empty string
 * or a status code instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Configuration;
using System.IO;


namespace CertificateProvider13
{
    internal class CaCertificateClient
        : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set by the constructor to two empty strings and handed out by GetProgID as the same
        /// array instance, so a caller that writes into it changes this field.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// The late-bound COM component. CAInit sets it, and DataVerifyOnServer and CheckUserPin
        /// also set it when it is null. CAClose clears it. Every InvokeMember call in this class
        /// goes through it, so a call made while it is null throws NullReferenceException.
        /// </summary>
        private object caComObject;
        /// <summary>
        /// Cached result of the certificate query with index 0, filled on first use by
        /// LoadCertInfo. It is also passed back into the component as an argument by the detail
        /// getters.
        /// </summary>
        private object signCert;
        /// <summary>
        /// Cached result of the same certificate query with index 1, filled on first use by
        /// LoadEncryptCert and used as the public key when no key file is given to GetEncryptSK.
        /// </summary>
        private object encryptCert;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 105;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            var ids = progIds;
            return ids;
        }
        /// <summary>
        /// Creates the COM component from the CLSID in the string table. Returns 1 on success. On
        /// any failure, such as an unregistered class, it logs the message and stack trace and
        /// returns 0, leaving caComObject unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int certType)
        {
            try
            {
                Type t = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1007836)));
                caComObject = Activator.CreateInstance(t);

                return 1;
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1007912) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Drops both cached certificates along with the component, so that after a later CAInit
        /// the next Load call queries the new component instead of returning stale values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            signCert = null;
            encryptCert = null;
            caComObject = null;
        }
        /// <summary>
        /// Lazily fetches the signing certificate. The first call invokes the component with index
        /// 0, a fixed string from the table and an empty string, and caches the result. Later calls
        /// return the cached value's text without calling the component again until CAClose resets
        /// the field. It does not catch exceptions, so its callers wrap it in try/catch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadCertInfo()
        {
            if (signCert == null)
            {
                signCert = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1007972), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { 0, StringTable.StringTable.GetString2(1008020), "" });
                return signCert.ToString();
            }
            return signCert.ToString();
        }
        /// <summary>
        /// Same lazy pattern as LoadCertInfo, calling the same component method with index 1
        /// instead of 0, and caching in encryptCert.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadEncryptCert()
        {
            if (encryptCert == null)
            {
                encryptCert = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1007972), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { 1, StringTable.StringTable.GetString2(1008020), "" });
                return encryptCert.ToString();
            }
            return encryptCert.ToString();
        }
        /// <summary>
        /// Scans a comma-separated list of key=value pairs and returns the value of the first pair
        /// whose trimmed key equals key. Only the key is trimmed, not the value. For example, with
        /// "CN=a, O=b" and key "O", the second piece " O=b" splits into " O" and "b", " O" trims to
        /// "O", and "b" is returned. If no key matches, including when subject is empty, the result
        /// is "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetFieldValue(string subject, string key)
        {
            string Print = "";
            string[] splitList = subject.Split(new char[] { ',' });
            foreach (string s in splitList)
            {
                string[] subItem = s.Split(new char[] { '=' });
                if (subItem[0].Trim() == key)
                {
                    Print = subItem[1];
                    return Print;
                }
            }
            return Print;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ExtractBetweenMarkers(string strValue)
        {
            try
            {
                int i = strValue.IndexOf(StringTable.StringTable.GetString2(1008032)) + StringTable.StringTable.GetString2(1008032).Length;
                int j = strValue.IndexOf(StringTable.StringTable.GetString2(1008058)) - i;
                string o = strValue.Substring(i, j);
                return o;
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1008086) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Removes every match of two regular expressions from the string table, in turn. The
        /// second pattern runs on the output of the first, so it also sees any text the first
        /// removal brings together.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string StripHeaderLines(string inbase64str)
        {
            string reStr = inbase64str;
            Regex r = new Regex(StringTable.StringTable.GetString2(1008128));
            reStr = r.Replace(reStr, "");
            Regex r1 = new Regex(StringTable.StringTable.GetString2(1008136));
            reStr = r1.Replace(reStr, "");
            return reStr;
        }
        /// <summary>
        /// Splits data into pieces of at most 117 characters, encrypts each with EncryptBlock and
        /// concatenates the outputs without a separator.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string EncryptInChunks(string data, string strPubKey)
        {
            string reStr = "";
            double chunkSize = 117;
            // chunkCount is a double, so the loop runs ceiling(length / 117) times. For 250
            // characters, 250/117 ≈ 2.14, so i takes 0, 1 and 2, giving chunks of 117, 117 and 16.
            // Exactly 117 characters gives one pass, and empty data gives none, returning "".
            double chunkCount = data.Length / chunkSize;
            for (double i = 0; i < chunkCount; i++)
            {
                string inData = data;
                // On the last pass the remaining text is no longer than 117 characters, so it is
                // used whole instead of being cut.
                if (data.Length > Convert.ToInt32(chunkSize))
                {
                    inData = data.Substring(0, Convert.ToInt32(chunkSize));
                    // Only the leading chunk is removed, so a later copy of the same text is kept
                    // and the remaining length shrinks by exactly one chunk.
                    data = data.Substring(Convert.ToInt32(chunkSize));
                }
                string inreStr = EncryptBlock(inData, strPubKey);
                reStr += inreStr;
            }
            return reStr;
        }
        /// <summary>
        /// Invokes one component method by name with a plaintext piece and the key string, and
        /// returns the result as text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string EncryptBlock(string inData, string strPubKey)
        {
            return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1008144), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { inData, strPubKey }).ToString();
        }
        /// <summary>
        /// Decrypts input made of fixed 172-character blocks, concatenating each block's plaintext.
        /// It first removes two strings from the string table everywhere in the input so that they
        /// do not count toward block boundaries.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string DecryptInChunks(string inResult, string strPassWord, string strKeyName)
        {
            inResult = inResult.Replace(StringTable.StringTable.GetString2(80340), "").Replace(StringTable.StringTable.GetString2(80346), "");
            string reStr = "";
            string inreStr = "";
            int blockSize = 172;
            // Integer division drops any tail shorter than a block. For example, 350 characters
            // gives 2 blocks, and the last 6 characters are never decrypted. Input shorter than
            // 172 characters returns "".
            int blockCount = inResult.Length / blockSize;
            for (int i = 0; i < blockCount; i++)
            {
                string inData = inResult.Substring(0, blockSize);
                // Replace strips every copy of this block's text from the rest of the input, not
                // just the first 172 characters.
                inResult = inResult.Replace(inData, "");
                inreStr = DecryptBlock(inData, strPassWord, strKeyName);
                // An empty result for any block ends the whole call with "", discarding the blocks
                // already decrypted.
                if (inreStr == "")
                {
                    return "";
                }
                reStr += inreStr;
            }
            return reStr;
        }
        /// <summary>
        /// Invokes one component method by name with a ciphertext block, a password and a key name,
        /// and returns the result as text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string DecryptBlock(string inData, string strPassWord, string strKeyName)
        {
            return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1008180), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { inData, strPassWord, strKeyName }).ToString();
        }
        /// <summary>
        /// Reports success with 1 without using mode or either argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int mode, string firstArg, string secondArg)
        {
            try
            {
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1008222) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Loads the signing certificate first, which needs caComObject, then asks the component
        /// for the serial number with the same arguments used to load the certificate. An empty
        /// result, or a null result that makes ToString throw and is caught, comes back as "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                LoadCertInfo();
                var result = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1008254), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { 0, StringTable.StringTable.GetString2(1008020), "" });
                if (!string.IsNullOrEmpty(result.ToString()))
                {
                    return result.ToString();
                }
                return "";
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1008294) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Asks the component for detail field 4 of the signing certificate, the same call
        /// GetCertDN makes, and then uses GetFieldValue to pick out the single entry whose key is a
        /// fixed string from the table. An absent entry gives "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                LoadCertInfo();
                var result = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1008330), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { signCert, 4 });
                return GetFieldValue(result.ToString(), StringTable.StringTable.GetString2(743222));
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1008352) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Same component call as GetCertDN, but with field index 2. The raw text is returned
        /// unparsed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                LoadCertInfo();
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1008330), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { signCert, 2 }).ToString();

            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1008390) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the whole field-4 text for the signing certificate. certOid is not used, so
        /// every caller gets the same value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string certOid)
        {
            try
            {
                LoadCertInfo();
                return caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1008330), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { signCert, 4 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1008430) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the cached signing certificate text, loading it on first use.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                return LoadCertInfo();

            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1008086) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Signs orgData through the component with the same fixed string used to load
        /// certificates. The raw output is trimmed to the part between the markers, and the header
        /// patterns are then removed from it. mode is not used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string orgData, short mode)
        {
            try
            {
                var signResult = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1008470), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { orgData, StringTable.StringTable.GetString2(1008020), "" });
                return StripHeaderLines(ExtractBetweenMarkers(signResult.ToString()).ToString());
            }
            catch (Exception e)
            {
                // The error log entry includes the full input data after a label from the table.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1008496) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace + StringTable.StringTable.GetString2(94638) + orgData);
                return "";
            }
        }
        /// <summary>
        /// Wraps cert and signedData between three fixed strings from the table into one input and
        /// passes it, together with origData, to the component's verify method. When the component
        /// returns the string at entry 69826, this method returns the string at entry 11324. For
        /// any other result it returns the string at 69826, which is also returned when an
        /// exception is caught. The three short flags and extra are not used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string origData, string signedData, string cert, short flag1, string extra, short flag2, short flag3)
        {
            try
            {
                var verifyInput = StringTable.StringTable.GetString2(1008522) + cert + StringTable.StringTable.GetString2(1008582) + signedData + StringTable.StringTable.GetString2(1008636);
                if (caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(386332), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { verifyInput, origData }).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception e)
            {
                // The log entry records origData, signedData and cert, each after its own label.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1008704) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace + StringTable.StringTable.GetString2(94760) + origData + StringTable.StringTable.GetString2(94774) + signedData + StringTable.StringTable.GetString2(94796) + cert);
                return StringTable.StringTable.GetString2(69826);
            }
        }
        /// <summary>
        /// Builds the same verify input as DataVerify but creates the component first if none
        /// exists, so it works without CAInit. When the component returns the string at entry 69826
        /// it returns that same string, and for any other result it returns the string at 11324,
        /// which is also returned on any exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string origdata, string signedData, string cert)
        {
            try
            {
                if (caComObject == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1007836)));
                    caComObject = Activator.CreateInstance(t);
                }

                var verifyInput = StringTable.StringTable.GetString2(1008522) + cert + StringTable.StringTable.GetString2(1008582) + signedData + StringTable.StringTable.GetString2(1008636);
                if (caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(386332), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { verifyInput, origdata }).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1008730) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }
        /// <summary>
        /// Returns the cached encryption certificate text, loading it on first use. A failure is
        /// logged and returned as "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                return LoadEncryptCert();
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1008762) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Encrypts data with a public key. When keyFilePath names an existing file, the key text
        /// is read from it and four fixed strings from the table are removed from it first.
        /// Otherwise, including for a null or empty path, since File.Exists then returns false, the
        /// encryption certificate is loaded and its text is used as the key. Either way, the
        /// chunked output has the header patterns removed, and a failure in either branch is logged
        /// and returned as "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string keyFilePath)
        {
            string reStr;
            if (File.Exists(keyFilePath))
            {
                ShowLog(StringTable.StringTable.GetString2(1008804));
                string inKey = File.ReadAllText(keyFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                inKey = inKey.Replace(StringTable.StringTable.GetString2(80340), "");
                inKey = inKey.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    reStr = StripHeaderLines(EncryptInChunks(data, inKey));
                }
                catch (Exception e)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1008836) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                    reStr = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(1008870));
                try
                {
                    LoadEncryptCert();
                    reStr = StripHeaderLines(EncryptInChunks(data, encryptCert.ToString()));
                }
                catch (Exception e)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1008902) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                    reStr = "";
                }
            }
            return reStr;
        }
        /// <summary>
        /// Decrypts with the fixed password string used elsewhere for certificate calls and an
        /// empty key name. If any block fails, the result is "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptedData)
        {
            try
            {
                return DecryptInChunks(encryptedData, StringTable.StringTable.GetString2(1008020), "");
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1008936) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // The app setting may be absent or empty. In both cases a fixed default from the table
            // is used, so the value put into the output is never null.
            string securityApp = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1008966)];
            if (string.IsNullOrEmpty(securityApp))
            {
                securityApp = StringTable.StringTable.GetString2(1008998);
            }
            sb.AppendLine(StringTable.StringTable.GetString2(1010126));
            sb.AppendLine(StringTable.StringTable.GetString2(1010214));
            sb.AppendLine(StringTable.StringTable.GetString2(1010392));
            sb.AppendLine(StringTable.StringTable.GetString2(1010574));
            sb.AppendLine(StringTable.StringTable.GetString2(1010848));
            sb.AppendLine(StringTable.StringTable.GetString2(1011284));
            sb.AppendLine(StringTable.StringTable.GetString2(1011414));
            sb.AppendLine(StringTable.StringTable.GetString2(1011564));
            sb.AppendLine(StringTable.StringTable.GetString2(1012030));
            sb.AppendLine(StringTable.StringTable.GetString2(1012266));
            sb.AppendLine(StringTable.StringTable.GetString2(1012902));
            sb.AppendLine(StringTable.StringTable.GetString2(95964));
            sb.AppendLine(StringTable.StringTable.GetString2(1013174));
            sb.AppendLine(StringTable.StringTable.GetString2(1013568));
            sb.AppendLine(StringTable.StringTable.GetString2(1013996));
            sb.AppendLine(StringTable.StringTable.GetString2(1014318));
            sb.AppendLine(StringTable.StringTable.GetString2(1014672));
            sb.AppendLine(StringTable.StringTable.GetString2(1015034));
            // The chosen setting value is placed between two fixed fragments on this single output
            // line.
            sb.AppendLine(StringTable.StringTable.GetString2(1015450) + securityApp + StringTable.StringTable.GetString2(1015600));
            sb.AppendLine(StringTable.StringTable.GetString2(1016116));
            sb.AppendLine(StringTable.StringTable.GetString2(1016488));
            sb.AppendLine(StringTable.StringTable.GetString2(1017242));
            sb.AppendLine(StringTable.StringTable.GetString2(1017826));
            sb.AppendLine(StringTable.StringTable.GetString2(1018116));
            sb.AppendLine(StringTable.StringTable.GetString2(1018634));
            sb.AppendLine(StringTable.StringTable.GetString2(102530));
            sb.AppendLine(StringTable.StringTable.GetString2(1018912));
            return sb;
        }
        /// <summary>
        /// Returns five fixed lines from the table, each followed by a newline, as a new builder on
        /// each call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(1019470));
            sb.AppendLine(StringTable.StringTable.GetString2(104264));
            sb.AppendLine(StringTable.StringTable.GetString2(104472));
            sb.AppendLine(StringTable.StringTable.GetString2(265148));
            sb.AppendLine(StringTable.StringTable.GetString2(369008));
            return sb;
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
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        /// <summary>
        /// Creates the component if needed, so this works without CAInit, and passes the PIN to the
        /// component's check method. A result code of 0 maps to 1, and any other code maps to 0. An
        /// exception, including a result that Convert.ToInt32 cannot convert, is logged and returns
        /// 2, so callers can tell failure to check apart from a rejected PIN.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            try
            {
                if (caComObject == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1007836)));
                    caComObject = Activator.CreateInstance(t);
                }
                var pinResult = caComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1019680), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { pin });
                var pinCode = Convert.ToInt32(pinResult);
                if (pinCode == 0)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1019700) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                return 2;
            }
        }
        /// <summary>
        /// Returns a fixed string without consulting the component. It is the same string
        /// DataVerify returns when the component reports the value at entry 69826.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            return StringTable.StringTable.GetString2(11324);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }
        /// <summary>
        /// Reads the serial number from a separately created CWCATSALib component, not from
        /// caComObject. If the number equals a fixed string from the table, the result is "";
        /// otherwise the serial number is returned. GetSerialNum is called a second time for the
        /// returned value. Unlike the other methods, a failure is logged and then rethrown to the
        /// caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            CWCATSALib.CWCATSAClass cwcatsaClass = null;
            try
            {
                cwcatsaClass = new CWCATSALib.CWCATSAClass();
                if (cwcatsaClass.GetSerialNum().ToString() == StringTable.StringTable.GetString2(1019734))
                {
                    return "";
                }
                return cwcatsaClass.GetSerialNum().ToString();
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1019740) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1007944) + e.StackTrace);
                throw e;
            }
            finally
            {
                cwcatsaClass = null;
            }

        }
        /// <summary>
        /// Builds a new dictionary with three fixed key/value pairs from the table on every call,
        /// so a caller can change the returned dictionary without affecting later calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> signInfo = new Dictionary<string, string>
        {
            {
                StringTable.StringTable.GetString2(122908),
                StringTable.StringTable.GetString2(122920)
            },
            {
                StringTable.StringTable.GetString2(122932),
                StringTable.StringTable.GetString2(1019780)
            },
            {
                StringTable.StringTable.GetString2(125756),
                StringTable.StringTable.GetString2(1021672)
            },
        };
            return signInfo;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CaCertificateClient()
        {
            progIds = new string[] { "", "" };
        }

    }
}
