/*
 * Wraps a set of late-bound COM objects to sign text and to check signatures for the CommonCA base
 * class. CAInit must run first: it creates the signing, signer, helper and store objects, and
 * CAClose drops them. SignData and GetCertConext share one certificate that is loaded lazily.
 * LoadCertificate finds that certificate by a subject string, which FindSigningCertSubject fills
 * in when it is still empty. HashData makes a fresh hashing object on each call, and the verify
 * methods compare the content inside a signature against a new hash of the data.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace NorvoBex.Entity.CA_JT
{
    class AlvorioCAClient : NorvoBex.CommonCA
    {
        /// <summary>
        /// Created in CAInit. SignData sets its content and signs with it. Both verify methods load
        /// a signature into it and read that content back.
        /// </summary>
        private Object signedData;
        private Object signer;
        /// <summary>
        /// Created in CAInit and cleared in CAClose like the other COM fields.
        /// </summary>
        private Object helperObject;
        /// <summary>
        /// The empty string means the subject has not been looked up yet. LoadCertificate checks
        /// for "" and not for null, so a null value would skip the lookup and pass null to the find
        /// call.
        /// </summary>
        private String certSubject;
        private Object store;
        /// <summary>
        /// Cached after the first LoadCertificate call and reused by SignData and GetCertConext
        /// until CAClose clears it.
        /// </summary>
        private Object certificate;
        /// <summary>
        /// Set in the constructor to two empty strings and returned unchanged by GetProgID.
        /// </summary>
        private String[] progIds;

        /// <summary>
        /// Returns the fixed value 145 for every instance.
        /// </summary>
        public override int CAType()
        {
            return 145;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Returns 1 only if all four objects are created. A bad GUID string or a failed
        /// CreateInstance returns 0, and any objects made before the failure stay assigned. The
        /// argument d is not read.
        /// </summary>
        public override int CAInit(int d)
        {
            try
            {
                Type signedDataType = Type.GetTypeFromCLSID(new System.Guid(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(70562)));
                signedData = Activator.CreateInstance(signedDataType);
                Type signerType = Type.GetTypeFromCLSID(new System.Guid(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(70638)));
                signer = Activator.CreateInstance(signerType);
                Type helperType = Type.GetTypeFromCLSID(new System.Guid(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(70714)));
                helperObject = Activator.CreateInstance(helperType);
                Type storeType = Type.GetTypeFromCLSID(new System.Guid(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(70790)));
                store = Activator.CreateInstance(storeType);
                return 1;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Drops the COM references but keeps certSubject. After CAInit runs again, the next
        /// LoadCertificate reuses the subject found earlier. Until then, store and signedData are
        /// null, so GetCertConext and SignData fail; DataVerifyOnServer recreates signedData
        /// itself.
        /// </summary>
        public override void CAClose()
        {
            signedData = null;
            helperObject = null;
            signer = null;
            store = null;
            certificate = null;
        }

        /// <summary>
        /// Returns 1 for any arguments, because nothing in the try block can throw.
        /// </summary>
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                return 1;
            }
            catch
            {
                return 0;
            }
        }

        public override string GetCertSN()
        {
            return "";
        }

        public override string GetCertUnitName()
        {
            try
            {
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            return "";
        }

        public override string GetCertDN(string d)
        {
            return "";
        }

        /// <summary>
        /// Unlike SignData, this method has no catch, so an AlvorioCAException from LoadCertificate
        /// reaches the caller.
        /// </summary>
        public override string GetCertConext()
        {
            if (certificate == null)
            {
                certificate = LoadCertificate();
            }
            object cert = certificate;
            object result;
            object[] exportArgs = new object[] { 0 };
            // Calls a method on the certificate with the single argument 0 and returns its result
            // as a string.
            result = cert.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(70866), System.Reflection.BindingFlags.InvokeMethod, null, cert, exportArgs);
            return result.ToString();
        }

        /// <summary>
        /// Uses a new hashing object on every call, so no state carries over between hashes. The
        /// same input is meant to give the same string, which is what lets DataVerify compare a
        /// stored hash against a fresh one.
        /// </summary>
        private string HashData(string data)
        {
            object hashedData;
            Type hashedDataType = Type.GetTypeFromCLSID(new System.Guid(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(70882)));
            hashedData = Activator.CreateInstance(hashedDataType);
            object[] algorithmArgs = new object[] { 0 };
            // Sets a property to 0 before hashing. It must come before the hash call so that call
            // uses this setting.
            hashedData.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(70958), System.Reflection.BindingFlags.SetProperty, null, hashedData, algorithmArgs);
            object[] hashArgs = new object[] { data };
            hashedData.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(70980), System.Reflection.BindingFlags.InvokeMethod, null, hashedData, hashArgs);
            // Reads the result only after the hash call. The ToString text is what SignData embeds
            // and what the verify methods compare.
            object result = hashedData.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(70992), System.Reflection.BindingFlags.GetProperty, null, hashedData, null);
            return result.ToString();
        }

        private object LoadCertificate()
        {
            // Looks up the subject only once. After FindSigningCertSubject sets certSubject, later
            // loads skip this step. The call sits outside the try, so its exception reaches the
            // caller directly instead of being wrapped again.
            if (certSubject == "")
            {
                FindSigningCertSubject();
            }
            object certificates = null;
            object matches = null;
            object result;
            try
            {
                // Opens the store with {2, the key 71018 string, 0}. The second argument differs
                // from the one FindSigningCertSubject uses, so the subject found there is looked
                // up in a store opened with other arguments.
                object[] openArgs = new object[] { 2, I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71018), 0 };
                store.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71006), System.Reflection.BindingFlags.InvokeMethod, null, store, openArgs);
                certificates = store.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71026), System.Reflection.BindingFlags.GetProperty, null, store, null);
                object[] findArgs = new object[] { 0, certSubject };
                // Filters the store's collection with {0, certSubject}, then takes index 1 of the
                // matches.
                matches = certificates.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71054), System.Reflection.BindingFlags.InvokeMethod, null, certificates, findArgs);
                object[] itemArgs = new object[] { 1 };
                // Writes the field directly as well as returning it. Callers that also assign the
                // return value end up with the same object.
                this.certificate = matches.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71066), System.Reflection.BindingFlags.GetProperty, null, matches, itemArgs);
                result = certificate;
            }
            catch
            {
                // Any failure, including no match or a missing store, becomes an
                // AlvorioCAException with code 0 and the key 71078 message. The original exception
                // is not passed on, since the third argument is null.
                throw new NorvoBex.AlvorioCAException(0, I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71078), null);
            }
            return result;
        }

        /// <summary>
        /// Sets certSubject as a side effect. LoadCertificate ignores the returned copy.
        /// </summary>
        private string FindSigningCertSubject()
        {
            object certificates = null;
            object usageMatches = null;
            object validMatches = null;
            object firstCert = null;
            string result;
            try
            {
                object[] openArgs = new object[] { 2, I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71132), 0 };
                store.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71006), System.Reflection.BindingFlags.InvokeMethod, null, store, openArgs);
                certificates = store.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71026), System.Reflection.BindingFlags.GetProperty, null, store, null);
                // Filters in two passes: first with {12, 128}, then the remaining matches with
                // {9}. Index 1 of the second result supplies the subject.
                object[] usageArgs = new object[] { 12, 128 };
                usageMatches = certificates.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71054), System.Reflection.BindingFlags.InvokeMethod, null, certificates, usageArgs);
                object[] validArgs = new object[] { 9 };
                validMatches = usageMatches.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71054), System.Reflection.BindingFlags.InvokeMethod, null, usageMatches, validArgs);
                object[] itemArgs = new object[] { 1 };
                firstCert = validMatches.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71066), System.Reflection.BindingFlags.GetProperty, null, validMatches, itemArgs);
                // Reads a property of the chosen certificate and stores its text in certSubject.
                // LoadCertificate then uses it in its own find call.
                certSubject = firstCert.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71140), System.Reflection.BindingFlags.GetProperty, null, firstCert, null).ToString();
                result = certSubject;
            }
            catch
            {
                // Throws the same exception code and message as LoadCertificate, so a caller
                // cannot tell which lookup failed.
                throw new NorvoBex.AlvorioCAException(0, I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71078), null);
            }
            return result;
        }

        /// <summary>
        /// Signs the hash of d, not d itself. For example, d = "abc" gives a hash H, H becomes the
        /// content, and the returned signature carries H. The argument e is not read. Any failure,
        /// including a certificate lookup error, is logged through ShowLog and turns into an empty
        /// string.
        /// </summary>
        public override string SignData(string d, short e)
        {
            string hash;
            object signature;
            string result;
            try
            {
                hash = HashData(d);
                object[] contentArgs = new object[] { hash };
                // Sets the content before signing. The verify methods read this same property back
                // out of a signature.
                signedData.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71164), System.Reflection.BindingFlags.SetProperty, null, signedData, contentArgs);
                if (certificate == null)
                {
                    certificate = LoadCertificate();
                }
                object[] certificateArgs = new object[] { certificate };
                // Gives the signer the cached certificate. It must come after the lazy load above,
                // or a null certificate would be set.
                signer.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71182), System.Reflection.BindingFlags.SetProperty, null, signer, certificateArgs);
                // Passes the signer with false and 0 to the sign call. The result is converted to
                // a string.
                object[] signArgs = new object[] { signer, false, 0 };
                signature = signedData.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71208), System.Reflection.BindingFlags.InvokeMethod, null, signedData, signArgs);
                result = signature.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ex.Message);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Loads the signature i, reads back the content it carries and compares it with a fresh
        /// hash of d. For example, a signature made by SignData("abc") carries H, and
        /// HashData("abc") gives H again, so the result is the key 4400 string. Data that hashes
        /// differently gives the key 4504 string.
        /// </summary>
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
        {
            string signedHash;
            string expectedHash;
            string result;
            try
            {
                object[] verifyArgs = new object[] { i, false, 0 };
                signedData.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71220), System.Reflection.BindingFlags.InvokeMethod, null, signedData, verifyArgs);
                signedHash = signedData.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71164), System.Reflection.BindingFlags.GetProperty, null, signedData, null).ToString();
                expectedHash = HashData(d);
                // Uses an exact, case-sensitive string comparison. Hash text that differs in case
                // or spacing counts as a mismatch.
                if (signedHash.Equals(expectedHash))
                {
                    result = I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(4400);
                }
                else
                {
                    result = I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(4504);
                }
            }
            catch (Exception)
            {
                // Any exception, such as an unreadable signature or a null signedData, gives the
                // same result as a mismatch.
                result = I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(4504);
            }
            return result;
        }

        /// <summary>
        /// Does the same comparison as DataVerify, except it creates signedData when it is null.
        /// That lets it run after CAClose or without CAInit, because HashData builds its own
        /// object.
        /// </summary>
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            Type signedDataType = null;
            if (signedData == null)
            {
                signedDataType = Type.GetTypeFromCLSID(new System.Guid(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(70562)));
                signedData = Activator.CreateInstance(signedDataType);
            }
            string signedHash;
            string expectedHash;
            string result;
            try
            {
                object[] verifyArgs = new object[] { i, false, 0 };
                signedData.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71220), System.Reflection.BindingFlags.InvokeMethod, null, signedData, verifyArgs);
                signedHash = signedData.GetType().InvokeMember(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71164), System.Reflection.BindingFlags.GetProperty, null, signedData, null).ToString();
                expectedHash = HashData(d);
                if (signedHash.Equals(expectedHash))
                {
                    result = I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(4400);
                }
                else
                {
                    result = I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(4504);
                }
            }
            catch (Exception)
            {
                result = I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(4504);
            }
            return result;
        }

        public override string GetCertEncrypt()
        {
            return "";
        }

        public override string GetEncryptSK(string d, string e)
        {
            return "";
        }

        public override string GetDecryptSK(string d)
        {
            return "";
        }

        /// <summary>
        /// Joins 21 stored text lines in a fixed order. AppendLine adds a line break after each
        /// one.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(71236));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(72826));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(73892));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(75160));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(76110));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(59024));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(76620));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(77088));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(77612));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(78114));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(78576));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(78930));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(80270));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(80610));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(81322));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(81606));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(82684));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(83336));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(84406));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(85438));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(85904));
            return script;
        }

        /// <summary>
        /// Joins three stored text lines, each followed by a line break.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(86110));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(86324));
            script.AppendLine(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(86526));
            return script;
        }

        /// <summary>
        /// Returns an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();
            return script;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(24144);
        }

        /// <summary>
        /// Returns 2 for any input, without checking d.
        /// </summary>
        public override int CheckUserPin(string d)
        {
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds three entries. Dictionary.Add throws on a repeated key, so the three key strings
        /// must stay distinct.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(24150), I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(24162));
            signInfo.Add(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(24174), I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(86736));
            signInfo.Add(I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(26166), I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA.yLYBDxJR3d(90276));
            return signInfo;
        }


        /// <summary>
        /// Calls DriverStartupHook.Initialize on every construction, before any field is set.
        /// Setting certSubject to "" here is what makes the first LoadCertificate look up the
        /// subject.
        /// </summary>
        public AlvorioCAClient()
        {
            StartupHooks.DriverStartupHook.Initialize();
            certSubject = "";
            progIds = new string[] { "", "" };
        }
    }
}
