/*
 * Implements a certificate provider that gets its signing and encryption certificates through a
 * selection dialog. ProcessTBFileRequest stores the incoming request context and shows
 * CertSelectForm. On OK it reads the signing certificate, unit name and legal code from that
 * context. GetCertEncrypt later reuses the same stored context in a second dialog to fetch the
 * encryption certificate and the extra values that GetEncryptSK packs into its JSON result. The
 * serial-number, issuer and certificate-content getters read the signing certificate, so
 * ProcessTBFileRequest must have succeeded first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Windows.Forms;
using NorvoBex;
namespace CertProvider
{
    using NorvoBex.ZZXMPCA;
    using NorvoBex.TBFile;
    using System.Runtime.CompilerServices;
    internal class CertificateCaProvider : NorvoBex.CommonCA
    {
        private string[] reservedValues;
        /// <summary>
        /// Set only by ProcessTBFileRequest after the dialog returns OK with a certificate object,
        /// and null before that, so GetCertSN, GetCertDN and GetCertConext need a processed request
        /// first.
        /// </summary>
        private X509Certificate2 signCertificate;
        /// <summary>
        /// Cached by GetCertEncrypt, and GetEncryptSK uses it to avoid a second dialog when no
        /// server certificate file exists.
        /// </summary>
        private X509Certificate2 encryptCertificate;
        /// <summary>
        /// This field and the five below it are filled from the ext dictionary by GetCertEncrypt
        /// and copied into the ZZXEncryData fields by GetEncryptSK. They stay empty until
        /// GetCertEncrypt succeeds.
        /// </summary>
        private string idCardHash;
        private string userType;
        private string encCertSn;
        private string caOrgType;
        private string algorithmType;
        /// <summary>
        /// Also written by ProcessTBFileRequest when its ext holds the matching key, and returned
        /// by GetUnitOrgNum.
        /// </summary>
        private string legalCode;
        private string deviceNum;
        private string contextToken;
        private string contextKey;
        /// <summary>
        /// Starts as a format template from the string table. ProcessTBFileRequest overwrites it
        /// with the formatted result, so a later call formats that result rather than the original
        /// template.
        /// </summary>
        private string serviceUrl;
        /// <summary>
        /// Context from the latest ProcessTBFileRequest call. GetCertEncrypt modifies and shows
        /// this same object again.
        /// </summary>
        private TBFileCAContext requestContext;
        private string unitName;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateCaProvider()
        {
            // String fields start empty rather than null, so GetEncryptSK and GetUnitOrgNum yield
            // empty values, not null, when no dialog has filled them.
            reservedValues = new string[] { "", "" };
            idCardHash = "";
            userType = "";
            encCertSn = "";
            caOrgType = "";
            algorithmType = "";
            legalCode = "";
            deviceNum = "";
            contextToken = "";
            contextKey = "";
            serviceUrl = StringResources.StringTable.dxdjKx0orZx(166432);
            unitName = "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 332;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            // SerialNumber is upper-case hex, so a serial of 0A1B is reported as 0a1b.
            return signCertificate.SerialNumber.ToLower();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            return unitName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string signcode)
        {
            // Returns the issuer name, not the subject, and ignores signcode.
            return signCertificate.Issuer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            // DER bytes of the signing certificate, Base64-encoded.
            return Convert.ToBase64String(signCertificate.Export(X509ContentType.Cert));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Reuses requestContext stored by ProcessTBFileRequest. If none was stored, the
                // first property access throws and the catch returns an empty string.
                using (CertSelectForm Form1 = new CertSelectForm())
                {
                    Form1.FormBorderStyle = FormBorderStyle.None;
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add(StringResources.StringTable.dxdjKx0orZx(98432), StringResources.StringTable.dxdjKx0orZx(98454));
                    // Replaces whatever ext the context held with a one-entry dictionary, dropping
                    // keys left from the signing dialog.
                    requestContext.body.qrinfo.ext = dictionary;
                    Form1.StartPosition = FormStartPosition.CenterParent;
                    requestContext.AppName = StringResources.StringTable.dxdjKx0orZx(98464);
                    // Unlike ProcessTBFileRequest, this request also sets the QR code type and
                    // description before the form receives the context.
                    requestContext.body.qrinfo.qrcodetype = StringResources.StringTable.dxdjKx0orZx(69366);
                    requestContext.body.qrinfo.des = StringResources.StringTable.dxdjKx0orZx(98486);
                    Form1.tnojVCA6kpL(requestContext);
                    if (Form1.ShowDialog() == DialogResult.OK)
                    {
                        if (requestContext.body != null && requestContext.body.qrinfo != null && requestContext.body.qrinfo.certobject != null)
                        {
                            // Each ext key is read with the indexer. A missing key throws
                            // KeyNotFoundException, the catch logs it and the method returns an
                            // empty string, while encryptCertificate keeps the value just
                            // assigned.
                            encryptCertificate = new X509Certificate2(Encoding.UTF8.GetBytes(requestContext.body.qrinfo.certobject.decryptcert));
                            idCardHash = requestContext.body.qrinfo.ext[StringResources.StringTable.dxdjKx0orZx(98506)];
                            userType = requestContext.body.qrinfo.ext[StringResources.StringTable.dxdjKx0orZx(98528)];
                            encCertSn = requestContext.body.qrinfo.ext[StringResources.StringTable.dxdjKx0orZx(98548)];
                            caOrgType = requestContext.body.qrinfo.ext[StringResources.StringTable.dxdjKx0orZx(98570)];
                            algorithmType = requestContext.body.qrinfo.ext[StringResources.StringTable.dxdjKx0orZx(98592)];
                            legalCode = requestContext.body.qrinfo.ext[StringResources.StringTable.dxdjKx0orZx(98622)];
                        }
                        // When the certobject check fails, this exports whatever certificate an
                        // earlier call cached.
                        return Convert.ToBase64String(encryptCertificate.Export(X509ContentType.Cert));
                    }
                    // Cancelling the dialog yields an empty string and leaves the cached
                    // certificate and ext-derived fields unchanged.
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringResources.StringTable.dxdjKx0orZx(98644) + ex.Message + Environment.NewLine + StringResources.StringTable.dxdjKx0orZx(98678) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string xml, string capacodeid, string signcode)
        {
            try
            {
                // Returns one fixed table entry without using its arguments. The catch returns the
                // same entry DataVerify returns.
                return StringResources.StringTable.dxdjKx0orZx(70480);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringResources.StringTable.dxdjKx0orZx(98706) + ex.Message + Environment.NewLine + StringResources.StringTable.dxdjKx0orZx(98678) + ex.StackTrace);
                return StringResources.StringTable.dxdjKx0orZx(11934);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string serCertpath)
        {
            string pubkey = "";
            // Public key priority: the server certificate file when it exists, then the cached
            // encryption certificate, then a fresh GetCertEncrypt dialog, which also fills the
            // ext-derived fields.
            if (File.Exists(serCertpath))
            {
                // The file text is stripped of four fixed table strings, and what remains becomes
                // pubkey.
                pubkey = File.ReadAllText(serCertpath).Replace(StringResources.StringTable.dxdjKx0orZx(85544), "").Replace(StringResources.StringTable.dxdjKx0orZx(85602), "");
                pubkey = pubkey.Replace(StringResources.StringTable.dxdjKx0orZx(82296), "");
                pubkey = pubkey.Replace(StringResources.StringTable.dxdjKx0orZx(82302), "");
            }
            else if (encryptCertificate != null)
            {
                // On this path and the file path, the JSON identity fields hold whatever an
                // earlier GetCertEncrypt stored, or stay empty.
                pubkey = Convert.ToBase64String(encryptCertificate.Export(X509ContentType.Cert));
            }
            else
            {
                pubkey = GetCertEncrypt();
            }
            try
            {
                ShowLog(StringResources.StringTable.dxdjKx0orZx(98732));
                // Creates a COM object from a CLSID held in the string table and calls its methods
                // by name through late binding.
                object obj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringResources.StringTable.dxdjKx0orZx(98754))));
                // The first call takes pubkey and, lower-cased, must equal the expected table
                // value. Any other result returns an empty string before any encryption.
                if (!obj.GetType().InvokeMember(StringResources.StringTable.dxdjKx0orZx(98830), System.Reflection.BindingFlags.InvokeMethod, null, obj, new object[] { pubkey }).ToString().ToLower().Equals(StringResources.StringTable.dxdjKx0orZx(718)))
                {
                    return "";
                }
                // The second call receives the data and a fixed table argument, and its result
                // becomes encryptStr.
                object obj2 = obj.GetType().InvokeMember(StringResources.StringTable.dxdjKx0orZx(98862), System.Reflection.BindingFlags.InvokeMethod, null, obj, new object[2]
                {
                    data,
                    StringResources.StringTable.dxdjKx0orZx(98908)
                });
                // Combines the encrypted string with the identity fields cached by GetCertEncrypt
                // into one JSON object. idCardHash is written under the idCardMD5 property.
                return Newtonsoft.Json.JsonConvert.SerializeObject(new ZZXEncryData
                {
                    algorithmType = algorithmType,
                    caOrgType = caOrgType,
                    encCertSn = encCertSn,
                    idCardMD5 = idCardHash,
                    userType = userType,
                    legalCode = legalCode,
                    encryptStr = obj2.ToString()
                });
            }
            catch (Exception ex)
            {
                // Any failure, including a COM class that cannot be created, is logged and
                // returned as an empty string, the same value a rejected key gives.
                WriteLog(CABase.LogLevel.Error, StringResources.StringTable.dxdjKx0orZx(98920) + ex.Message + Environment.NewLine + StringResources.StringTable.dxdjKx0orZx(98954) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string data)
        {
            // Decryption is not provided, and every input yields an empty string.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringResources.StringTable.dxdjKx0orZx(70474);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Default for text unless ExtInfo supplies the third recognized key. text2 stays empty
            // unless the first key is present.
            string text = StringResources.StringTable.dxdjKx0orZx(98982);
            string text2 = "";
            if (ExtInfo != null)
            {
                // Keys other than the three compared below are ignored.
                foreach (string key in ExtInfo.Keys)
                {
                    if (key == StringResources.StringTable.dxdjKx0orZx(99014))
                    {
                        text2 = ExtInfo[key].ToString();
                    }
                    else if (key == StringResources.StringTable.dxdjKx0orZx(99046))
                    {
                        ExtInfo[key].ToString();
                    }
                    else if (key == StringResources.StringTable.dxdjKx0orZx(99062))
                    {
                        text = ExtInfo[key].ToString();
                    }
                }
            }
            // With UseCustomLayOut set, the builder is returned empty. Otherwise five lines are
            // appended in fixed order, the second placing text2 and then text between table
            // strings.
            if (!UseCustomLayOut)
            {
                stringBuilder.AppendLine(StringResources.StringTable.dxdjKx0orZx(13278));
                stringBuilder.AppendLine(StringResources.StringTable.dxdjKx0orZx(99074) + text2 + StringResources.StringTable.dxdjKx0orZx(99354) + text + StringResources.StringTable.dxdjKx0orZx(99384));
                stringBuilder.AppendLine(StringResources.StringTable.dxdjKx0orZx(133320));
                stringBuilder.AppendLine(StringResources.StringTable.dxdjKx0orZx(137354));
                stringBuilder.AppendLine(StringResources.StringTable.dxdjKx0orZx(166220));
            }
            return stringBuilder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string xml, string xmldata, string signcode, short hashtype, string pOrgData, short b64, short iSignType)
        {
            // Performs no check and returns the same fixed table entry for every input.
            return StringResources.StringTable.dxdjKx0orZx(11934);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override RtnMsg ProcessTBFileRequest(TBFileCAContext context)
        {
            // Stored before anything can fail, so GetCertEncrypt can reuse this context even if
            // the dialog is cancelled or throws.
            requestContext = context;
            try
            {
                using (CertSelectForm Form1 = new CertSelectForm())
                {
                    Form1.FormBorderStyle = FormBorderStyle.None;
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add(StringResources.StringTable.dxdjKx0orZx(98432), StringResources.StringTable.dxdjKx0orZx(98454));
                    // The incoming ext dictionary is replaced by a one-entry dictionary before the
                    // form sees the context.
                    context.body.qrinfo.ext = dictionary;
                    Form1.StartPosition = FormStartPosition.CenterParent;
                    context.AppName = StringResources.StringTable.dxdjKx0orZx(98464);
                    Form1.tnojVCA6kpL(context);
                    if (Form1.ShowDialog() == DialogResult.OK)
                    {
                        // If the dialog returns OK without a certificate object, the method still
                        // returns RtnMsg.Good and leaves every stored field unchanged.
                        if (context.body != null && context.body.qrinfo != null && context.body.qrinfo.certobject != null)
                        {
                            signCertificate = new X509Certificate2(Encoding.UTF8.GetBytes(context.body.qrinfo.certobject.signcert));
                            deviceNum = context.body.qrinfo.certobject.devicenum;
                            contextToken = context.qoQD7yswZs;
                            contextKey = context.zmnDzN6NCE;
                            serviceUrl = string.Format(serviceUrl, context.mp_serverurl);
                            // The unit name comes from the first key when present, else from the
                            // second. If neither exists, the indexer throws and the catch returns
                            // an error with an empty code.
                            if (context.body.qrinfo.ext.ContainsKey(StringResources.StringTable.dxdjKx0orZx(166366)))
                            {
                                unitName = context.body.qrinfo.ext[StringResources.StringTable.dxdjKx0orZx(166366)];
                            }
                            else
                            {
                                unitName = context.body.qrinfo.ext[StringResources.StringTable.dxdjKx0orZx(166386)];
                            }
                            if (context.body.qrinfo.ext.ContainsKey(StringResources.StringTable.dxdjKx0orZx(98622)))
                            {
                                // Reads through requestContext, which refers to the same object as
                                // context here.
                                legalCode = requestContext.body.qrinfo.ext[StringResources.StringTable.dxdjKx0orZx(98622)];
                            }
                        }
                        return RtnMsg.Good;
                    }
                    // Cancelling or closing the dialog yields an error with a fixed code and
                    // message.
                    return RtnMsg.Error(Errors.ErrorCodes.n1HVNh426A, StringResources.StringTable.dxdjKx0orZx(166400));
                }
            }
            catch (Exception ex)
            {
                return RtnMsg.Error("", ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedTestDecrypt()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetUnitOrgNum()
        {
            // Holds whichever legal code ProcessTBFileRequest or GetCertEncrypt wrote last, and is
            // empty if neither did.
            return legalCode;
        }
    }
}
