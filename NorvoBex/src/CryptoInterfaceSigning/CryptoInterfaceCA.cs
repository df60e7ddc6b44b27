/*
 * Adapts a certificate-collection COM component to the NorvoBex.CommonCA contract. It finds a
 * signing certificate and an encryption certificate through one shared collection, then answers
 * certificate queries, signs and verifies data, and seals and opens session keys. It also reads a
 * device number and checks a PIN through separate COM objects. CAInit must run first, since every
 * certificate load and GetEncryptSK's file branch go through the collection it creates; CertInit
 * then loads both certificates, and the query and signing methods load the signing one on demand
 * while it is still null. The overridden methods that call COM objects catch failures, log the
 * message and stack trace, and return an empty string, 0, 2 or a fixed table string instead of
 * throwing.
 */
namespace CryptoInterfaceSigning
{
    using System;
    using System.Runtime.CompilerServices;
    using CaContracts;
    using NorvoBex;
    using System.Text;
    using CertificateLib;
    using AxIWEBOALib;
    using System.Configuration;
    using HSICCERTXLib;
    using System.ComponentModel;
    using System.Windows.Forms;
    using StringTable;

    internal class CryptoInterfaceCA : NorvoBex.CommonCA
    {
        /// <summary>
        /// Cached signing certificate: null until LoadSignCert stores one, and set back to null by
        /// CAClose. Every signing-side method tries to load it again while it is null.
        /// </summary>
        private CertificateXClass signCert;
        /// <summary>
        /// Cached encryption certificate: GetCertEncrypt loads it only while it is null, but
        /// GetEncryptSK's fallback branch and GetDecryptSK reload it on every call.
        /// </summary>
        private CertificateXClass encryptCert;
        /// <summary>
        /// One collection serves both loads, so each load rewrites its filter properties and the
        /// last filter applied is the one in effect. It is null before CAInit and after CAClose,
        /// and any load then throws NullReferenceException.
        /// </summary>
        private CertificateCollectionXClass certCollection;
        /// <summary>
        /// Filled once by the constructor and returned by reference from GetProgID.
        /// </summary>
        private string[] progIds;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 162;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int type)
        {
            try
            {
                // Only the collection is created here; no certificate is read until CertInit or a
                // getter calls a load method. The type argument is not used.
                certCollection = new CertificateCollectionXClass();

                return 1;
            }
            catch (Exception e)
            {
                // If creation throws, the error is logged, 0 is returned, and certCollection keeps
                // its previous value, which is null on a first call.
                this.WriteLog(LogLevel.Error, StringTable.GetString2(2204760) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace);

                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the same array instance each time, so a caller that writes into it changes
            // what later callers see.
            return progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // After this, loads throw until CAInit runs again; the getters catch that and return
            // empty strings.
            certCollection = null;
            signCert = null;
            encryptCert = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadSignCert()
        {
            // The filters are set again on every call because LoadEncryptCert shares the
            // collection and overwrites them.
            certCollection.Quiet = 1;
            certCollection.CryptoInterface = 3;
            certCollection.ProviderModuleName = StringTable.GetString2(1223034);
            // Key-usage filter 32 is the only setting that differs from LoadEncryptCert, which
            // uses 16; both take the issuer filter from the same table entry.
            certCollection.CF_KeyUsage = 32;
            certCollection.CF_Issuer_Contains = StringTable.GetString2(2204820);
            // The return code drives the branches. 0 returns false and leaves signCert as it was,
            // 1 takes the first entry without asking, and any other value opens the selection
            // dialog.
            int iLoadCode = certCollection.Load();
            if (iLoadCode == 0)
            {
                return false;
            }
            if (iLoadCode == 1)
            {
                signCert = (CertificateXClass)certCollection.GetAt(0);

                return true;
            }
            // True is returned once the dialog returns, without inspecting what it gave back.
            signCert = (CertificateXClass)certCollection.SelectCertificateDialog();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadEncryptCert()
        {
            certCollection.Quiet = 1;
            certCollection.CryptoInterface = 3;
            certCollection.ProviderModuleName = StringTable.GetString2(1223034);
            // Same steps as LoadSignCert with key-usage filter 16, storing the result in
            // encryptCert instead.
            certCollection.CF_KeyUsage = 16;
            certCollection.CF_Issuer_Contains = StringTable.GetString2(2204820);
            int iLoadCode = certCollection.Load();
            if (iLoadCode == 0)
            {
                return false;
            }
            if (iLoadCode == 1)
            {
                encryptCert = (CertificateXClass)certCollection.GetAt(0);

                return true;
            }
            encryptCert = (CertificateXClass)certCollection.SelectCertificateDialog();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int index, string param1, string param2)
        {
            try
            {
                // The && short-circuits, so if no signing certificate is found the encryption load
                // is skipped and 0 is returned. Exceptions from either load also end in 0. index,
                // param1 and param2 are not used.
                if (LoadSignCert() && LoadEncryptCert())
                {
                    return 1;
                }

                return 0;
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(2205358) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace);

                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // LoadSignCert's result is not checked. When it finds nothing, signCert stays
                // null, the next line throws NullReferenceException, and the catch returns an
                // empty string. The getters below follow the same pattern.
                if (signCert == null)
                {
                    LoadSignCert();
                }

                return signCert.SerialNumber;
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(2205390) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCert();
                }

                return signCert.FriendlyName;
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(2205426) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCert();
                }

                // Returns NotAfterSystemTime as the component formats it; nothing is parsed here.
                return signCert.NotAfterSystemTime;
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(2205464) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string field)
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCert();
                }

                // Returns the whole issuer string of the signing certificate, whatever field is
                // passed.
                return signCert.Issuer;
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(2205504) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCert();
                }

                return signCert.Content;
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(2205544) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short signType)
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCert();
                }

                // Signing is done entirely by the component's SKF_SignMessageUseGMT00092012 on the
                // signing certificate; signType is not used.
                return signCert.SKF_SignMessageUseGMT00092012(data);
            }
            catch (Exception e)
            {
                // The log line ends with the input data, so the text being signed is written to
                // the error log when signing fails.
                this.WriteLog(LogLevel.Error, StringTable.GetString2(2205586) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace + StringTable.GetString2(94638) + data);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string cert, string signedData, short option1, string option2, short option3, short option4)
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCert();
                }

                // The verify result is compared by its string form with table entry 69826. A match
                // returns entry 11324; any other result returns 69826, the same value the catch
                // returns. The check always runs against signCert, and cert plus the option
                // parameters are not used.
                if (signCert.SKF_VerifyMessageUseGMT00092012(signedData, data).ToString() == StringTable.GetString2(69826))
                {
                    return StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.GetString2(69826);
                }
            }
            catch (Exception e)
            {
                // Logs data, cert and signedData after the stack trace.
                this.WriteLog(LogLevel.Error, StringTable.GetString2(2205612) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace + StringTable.GetString2(94760) + data + StringTable.GetString2(94774) + cert + StringTable.GetString2(94796) + signedData);
                return StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string cert, string signedData)
        {
            // Performs no check and always returns table entry 69826.
            return StringTable.GetString2(69826);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Loaded only while null; when nothing is found, the Content access throws and the
                // catch returns an empty string.
                if (encryptCert == null)
                {
                    LoadEncryptCert();
                }

                return encryptCert.Content;
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(2205638) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace);

                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string key, string certPath)
        {
            string retData = "";

            // The sealing certificate comes from the file at certPath when that file exists,
            // otherwise from the encryption certificate found by LoadEncryptCert.
            if (System.IO.File.Exists(certPath))
            {
                ShowLog(StringTable.GetString2(2205680));
                // Five table strings are removed from the file text before it goes to
                // CreateCertificateBase64; three removals are chained here and two more follow.
                string CertStr = System.IO.File.ReadAllText(certPath).Replace(StringTable.GetString2(82702), "").Replace(StringTable.GetString2(82760), "").Replace(StringTable.GetString2(77326), "");
                CertStr = CertStr.Replace(StringTable.GetString2(80340), "");
                CertStr = CertStr.Replace(StringTable.GetString2(80346), "");
                try
                {
                    // Uses certCollection only to create the certificate object, so CAInit must
                    // have run. The file certificate is not stored in encryptCert.
                    CertificateXClass fileCert = (CertificateXClass)certCollection.CreateCertificateBase64(CertStr);
                    retData = fileCert.EnvSeal(key);
                }
                catch (Exception e)
                {
                    this.WriteLog(LogLevel.Error, StringTable.GetString2(2205712) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace);

                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.GetString2(2205746));
                try
                {
                    // Reloads on every call instead of using the cached encryptCert, so a load
                    // code other than 0 or 1 opens the selection dialog again. If the load returns
                    // 0, the previous encryptCert is used, and a null one ends in the catch.
                    LoadEncryptCert();
                    retData = encryptCert.EnvSeal(key);
                }
                catch (Exception e)
                {
                    this.WriteLog(LogLevel.Error, StringTable.GetString2(2205778) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace);

                    return "";
                }
            }

            return retData;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptedKey)
        {
            try
            {
                // Reloads on every call. If none is found, the previous encryptCert is used, and a
                // null one throws into the catch.
                LoadEncryptCert();

                // EnvOpen's result is decoded as Base64 and the bytes read as UTF-8. A result that
                // is not valid Base64 raises FormatException, which the catch turns into an empty
                // string.
                byte[] by = Convert.FromBase64String(encryptCert.EnvOpen(encryptedKey));

                return Encoding.UTF8.GetString(by);
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(2205812) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace);

                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Each setting falls back in turn: first key, then second key, then a built-in
            // default. Empty values count as missing.
            string LocalDownload = ConfigurationManager.AppSettings[StringTable.GetString2(2205842)];
            if (string.IsNullOrEmpty(LocalDownload))
            {
                LocalDownload = ConfigurationManager.AppSettings[StringTable.GetString2(2103486)];//软件下载地址
            }
            if (string.IsNullOrEmpty(LocalDownload))
            {
                LocalDownload = StringTable.GetString2(2205874);//默认地址
            }
            string ServiceUrl = ConfigurationManager.AppSettings[StringTable.GetString2(2207002)];
            if (string.IsNullOrEmpty(ServiceUrl))
            {
                ServiceUrl = StringTable.GetString2(2207030);
            }

            string objName = ConfigurationManager.AppSettings[StringTable.GetString2(2207594)];
            if (string.IsNullOrEmpty(objName))
            {
                // The default object name is the same table entry that both certificate loads use
                // as their issuer filter.
                objName = StringTable.GetString2(2204820);
            }


            // The output is a fixed sequence of table lines, with objName, LocalDownload and
            // ServiceUrl inserted between fixed prefixes and suffixes in the order appended.
            sb.AppendLine(StringTable.GetString2(1224254));
            sb.AppendLine(StringTable.GetString2(846156));

            sb.AppendLine(StringTable.GetString2(2207612) + objName + StringTable.GetString2(2039096));
            sb.AppendLine(StringTable.GetString2(2208206) + objName + StringTable.GetString2(1958096));
            sb.AppendLine(StringTable.GetString2(1345148));
            sb.AppendLine(StringTable.GetString2(1740586));
            sb.AppendLine(StringTable.GetString2(1740934));
            sb.AppendLine(StringTable.GetString2(1346122));
            sb.AppendLine(StringTable.GetString2(1346454));
            sb.AppendLine(StringTable.GetString2(1346788));
            sb.AppendLine(StringTable.GetString2(1741838));
            sb.AppendLine(StringTable.GetString2(1347530));
            sb.AppendLine(StringTable.GetString2(1961920));
            sb.AppendLine(StringTable.GetString2(2208798));
            sb.AppendLine(StringTable.GetString2(2209252));
            sb.AppendLine(StringTable.GetString2(1231034));
            sb.AppendLine(StringTable.GetString2(2209716));

            sb.AppendLine(StringTable.GetString2(2210466));
            sb.AppendLine(StringTable.GetString2(2210806) + LocalDownload + StringTable.GetString2(1665062));
            sb.AppendLine(StringTable.GetString2(2210926) + ServiceUrl + StringTable.GetString2(2211042));
            sb.AppendLine(StringTable.GetString2(2211782));
            sb.AppendLine(StringTable.GetString2(1233652));
            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();

            // Fixed lines only; unlike EpClientJS, nothing here depends on configuration.
            sb.AppendLine(StringTable.GetString2(1235036));
            sb.AppendLine(StringTable.GetString2(113762));
            sb.AppendLine(StringTable.GetString2(1038612));
            sb.AppendLine(StringTable.GetString2(2212092));
            sb.AppendLine(StringTable.GetString2(1494008));
            sb.AppendLine(StringTable.GetString2(1665612));
            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Always an empty builder.
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                // A new CertXClass is created on each call. Device index 0 is read and its value
                // converted with ToString.
                CertXClass mycert = new CertXClass();
                return mycert.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(2212318) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace);
                return "";
            }
            finally
            {

            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            try
            {

                // The control is added to a new Form between BeginInit and EndInit so that it is
                // sited in a container and initialized before its CheckUserPin method is used.
                AxDocEdit vdoc = new AxDocEdit();

                Form vcontrol = new Form();
                ((ISupportInitialize)(vdoc)).BeginInit();
                vcontrol.Controls.Add(vdoc);
                ((ISupportInitialize)(vdoc)).EndInit();

                // Three-way result: 1 when the component returns 1, 0 for any other reply, and 2
                // when an exception is caught. The arguments 28 and the empty string are passed as
                // they stand.
                if (vdoc.CheckUserPin(28, pin, "") == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, StringTable.GetString2(2212358) + e.Message + Environment.NewLine + StringTable.GetString2(2204792) + e.StackTrace);

                return 2;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            try
            {
                // Performs no check and always returns table entry 11324.
                return StringTable.GetString2(11324);
            }
            catch (Exception)
            {
                return StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary of three fixed table-string pairs is built on each call, so a
            // caller's changes do not carry over to later calls.
            return new System.Collections.Generic.Dictionary<string, string>
            {
                { StringTable.GetString2(122908), StringTable.GetString2(122920) },
                { StringTable.GetString2(122932), StringTable.GetString2(799300) },
                { StringTable.GetString2(125756), StringTable.GetString2(802280) }
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CryptoInterfaceCA()
        {
            // The two entries are the same table entries that DataVerify returns for its two
            // outcomes.
            progIds = new string[]
            {
              StringTable.GetString2(11324),
              StringTable.GetString2(69826)
            };
        }
    }
}
