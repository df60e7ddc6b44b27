/*
 * Acts as a certificate-authority provider whose signing and encryption certificates come from a
 * selection dialog rather than a local store. ProcessTBFileRequest must succeed first: it shows
 * CertSelectForm and, on OK, copies the chosen certificates, device number, app credentials and
 * unit name from the request context into fields. The certificate getters read signCert or
 * encryptCert, so calling them before a successful selection dereferences a null certificate.
 * GetEncryptSK decrypts a value using a key file and a type loaded by reflection, and EpClientJS
 * builds script text from configuration and ExtInfo.
 */
using CaServiceBase = NorvoBex.CommonCA;
using NorvoBex.TBFile;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using o7SefpQa1WN5BjE6p7s;

namespace CaClientPlugin
{
    /// <summary>
    /// State persists across calls: fields start as constructor defaults and change only when
    /// ProcessTBFileRequest succeeds.
    /// </summary>
    internal class CaClientCertificateProvider : NorvoBex.CommonCA
    {
        private string[] reservedValues;

        /// <summary>
        /// Parsed from the selected certificate object's signcert text as UTF-8 bytes; null until a
        /// selection supplies a certificate object.
        /// </summary>
        private X509Certificate2 signCert;

        /// <summary>
        /// Parsed the same way from the decryptcert text; GetCertEncrypt exports this one.
        /// </summary>
        private X509Certificate2 encryptCert;

        private string deviceNumber;

        private string appId;

        private string appKey;

        /// <summary>
        /// Starts as a format template from the constructor; ProcessTBFileRequest fills it with the
        /// request's mp_serverurl.
        /// </summary>
        private string serviceUrl;

        private string unitOrgNum;

        private string unitName;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed provider identifier that does not depend on any state.
            return 346;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            // SerialNumber is a hex string, so lowering turns "A1B2" into "a1b2"; comparisons
            // against this value need lower-case hex.
            return this.signCert.SerialNumber.ToLower();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            return this.unitName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            // NotAfter is a local DateTime, formatted with the pattern taken from the string
            // table.
            return this.signCert.NotAfter.ToString(StringResources.StringTable.GetString(70892));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            // The result is the signing certificate's issuer name and does not depend on d.
            return this.signCert.Issuer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            // X509ContentType.Cert exports only the public certificate in DER form, which is then
            // Base64 encoded.
            return Convert.ToBase64String(this.signCert.Export(X509ContentType.Cert));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            // Same export as GetCertConext, but for the encryption certificate.
            return Convert.ToBase64String(this.encryptCert.Export(X509ContentType.Cert));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            // 执行解密
            d = EpSignature.epsignature.utils.Base64Util.encode(Encoding.UTF8.GetBytes(d));
            // e is a key file path; when the file is absent the method returns an empty string
            // without logging.
            if (File.Exists(e))
            {
                this.ShowLog(StringResources.StringTable.GetString(4086754));
                // C#反射获取动态链接库类
              try{
                // Removes four table-defined substrings from the file text, leaving the key text
                // passed to the init method and appended to the result.
                string key_tcs_text = File.ReadAllText(e).Replace(StringResources.StringTable.GetString(85544), "").Replace(StringResources.StringTable.GetString(85602), "");
                key_tcs_text = key_tcs_text.Replace(StringResources.StringTable.GetString(82296), "");
                key_tcs_text = key_tcs_text.Replace(StringResources.StringTable.GetString(82302), "");
                
                // The type is resolved at run time by assembly and type name; a failed load or a
                // null type makes a later call throw, which the catch below turns into an empty
                // result.
                Type ansyTest_HebcaSm2 = System.Reflection.Assembly.Load(StringResources.StringTable.GetString(3773218)).GetType(StringResources.StringTable.GetString(3773256));
                Object objInitKeySecert = Activator.CreateInstance(ansyTest_HebcaSm2);
                MethodInfo mt_initKeySecert = ansyTest_HebcaSm2.GetMethod(StringResources.StringTable.GetString(3773302)); 
                // The null and 0 slots are out or ref arguments; Invoke writes their results back
                // into this array, which is why index 1 is read afterwards.
                object[] param_mt_initKeySecert = new object[] { key_tcs_text, null, 0 };
                mt_initKeySecert.Invoke(objInitKeySecert, param_mt_initKeySecert);
                var retkeyseric = ((object[])param_mt_initKeySecert)[1].ToString();
                MethodInfo mt_decrypt = ansyTest_HebcaSm2.GetMethod(StringResources.StringTable.GetString(3773706));
                // Arguments are the encoded input, the key from initialisation and two output
                // slots; index 2 receives the decrypted text.
                object[] param_mt_decrypt = new object[] { d,retkeyseric, null, 0 };
                object ret_mt_decrypt = mt_decrypt.Invoke(objInitKeySecert, param_mt_decrypt);
                string info = "";
                // The output is taken only when the return value's text equals the table's success
                // code; otherwise info stays empty, but the key text is still appended.
                if (ret_mt_decrypt.ToString() == StringResources.StringTable.GetString(70480))
                {
                    info = ((object[])param_mt_decrypt)[2].ToString();

                }
                    
                
                // Result layout is decrypted text, then a separator, then the cleaned key text.
                return info + StringResources.StringTable.GetString(69448) + key_tcs_text;
                }catch (Exception ex) {
                     // Any failure while reading, loading or invoking is logged with its message
                     // and stack trace and yields an empty string.
                     this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringResources.StringTable.GetString(4086810) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(4086830) + ex.StackTrace);
                     return "";
                }
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // text falls back to a table value when the app setting is missing or empty, and a
            // matching ExtInfo key can still override it in the loop below.
            string text = ConfigurationManager.AppSettings[StringResources.StringTable.GetString(13230)];
            bool flag = string.IsNullOrEmpty(text);
            if (flag)
            {
                text = StringResources.StringTable.GetString(4086852);
            }
            string a = "";
            bool flag2 = this.ExtInfo != null;
            if (flag2)
            {
                // Each key is compared against three table names: one match sets a, another sets
                // text, and any other key is ignored.
                foreach (string key in this.ExtInfo.Keys)
                {
                    bool flag3 = key == StringResources.StringTable.GetString(99014);
                    if (flag3)
                    {
                        a = this.ExtInfo[key].ToString();
                    }
                    else
                    {
                        bool flag4 = key == StringResources.StringTable.GetString(99046);
                        if (flag4)
                        {
                            this.ExtInfo[key].ToString();
                        }
                        else
                        {
                            bool flag5 = key == StringResources.StringTable.GetString(99062);
                            if (flag5)
                            {
                                text = this.ExtInfo[key].ToString();
                            }
                        }
                    }
                }
            }
            // With a custom layout nothing is appended and an empty builder is returned.
            bool flag6 = !this.UseCustomLayOut;
            if (flag6)
            {
                stringBuilder.AppendLine(StringResources.StringTable.GetString(13278));
                // a and text are spliced into this line; the remaining lines are fixed table
                // strings.
                stringBuilder.AppendLine(StringResources.StringTable.GetString(99074) + a + StringResources.StringTable.GetString(99354) + text + StringResources.StringTable.GetString(4086878));
                stringBuilder.AppendLine(StringResources.StringTable.GetString(133320));
                stringBuilder.AppendLine(StringResources.StringTable.GetString(166220));
                stringBuilder.AppendLine(StringResources.StringTable.GetString(4115574));
                stringBuilder.AppendLine(StringResources.StringTable.GetString(2231620));
                stringBuilder.AppendLine(StringResources.StringTable.GetString(2232072));
                stringBuilder.AppendLine(StringResources.StringTable.GetString(2232502));
                stringBuilder.AppendLine(StringResources.StringTable.GetString(3153868));
                stringBuilder.AppendLine(StringResources.StringTable.GetString(2233134));
                stringBuilder.AppendLine(StringResources.StringTable.GetString(2233448));
                stringBuilder.AppendLine(StringResources.StringTable.GetString(2234088));
                stringBuilder.AppendLine(StringResources.StringTable.GetString(2234736));
                stringBuilder.AppendLine(StringResources.StringTable.GetString(2235140));
                stringBuilder.AppendLine(StringResources.StringTable.GetString(3154158));
            }
            return stringBuilder;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringResources.StringTable.GetString(70474);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override RtnMsg ProcessTBFileRequest(TBFileCAContext d)
        {
            RtnMsg result;
            try
            {
                // using disposes the form after ShowDialog returns, whatever the outcome.
                using (CertSelectForm certSelectForm = new CertSelectForm())
                {
                    certSelectForm.FormBorderStyle = FormBorderStyle.None;
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    // The ext dictionary is replaced before the form receives the context, so
                    // earlier ext entries are dropped.
                    dictionary.Add(StringResources.StringTable.GetString(98432), StringResources.StringTable.GetString(4118256));
                    d.body.qrinfo.ext = dictionary;
                    certSelectForm.StartPosition = FormStartPosition.CenterParent;
                    certSelectForm.SetContext(d);
                    // Only DialogResult.OK counts as a selection; any other result becomes a
                    // Cancelled error.
                    bool flag = certSelectForm.ShowDialog() == DialogResult.OK;
                    if (flag)
                    {
                        // If OK comes back without a certificate object, the fields keep their
                        // previous values and the result is still Good.
                        bool flag2 = d.body != null && d.body.qrinfo != null && d.body.qrinfo.certobject != null;
                        if (flag2)
                        {
                            // The certificate text is converted to UTF-8 bytes for
                            // X509Certificate2 to parse; unparsable data throws, and the outer
                            // catch returns an error with an empty code.
                            this.signCert = new X509Certificate2(Encoding.UTF8.GetBytes(d.body.qrinfo.certobject.signcert));
                            this.encryptCert = new X509Certificate2(Encoding.UTF8.GetBytes(d.body.qrinfo.certobject.decryptcert));
                            this.deviceNumber = d.body.qrinfo.certobject.devicenum;
                            this.appId = d.AppId;
                            this.appKey = d.AppKey;
                            // Substitutes the server URL into the placeholder of the current
                            // serviceUrl value.
                            this.serviceUrl = string.Format(this.serviceUrl, d.mp_serverurl);
                            try
                            {
                                // A missing unit-name key throws KeyNotFoundException, which is
                                // caught so unitName keeps its prior value.
                                this.unitName = d.body.qrinfo.ext[StringResources.StringTable.GetString(166366)];
                            }
                            catch (Exception)
                            {
                            }
                        }
                        result = RtnMsg.Good;
                    }
                    else
                    {
                        result = RtnMsg.Error(Errors.ErrorCodes.Cancelled, StringResources.StringTable.GetString(166400));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog or from parsing becomes an error whose code is
                // empty and whose text is the exception message.
                result = RtnMsg.Error("", ex.Message);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetUnitOrgNum()
        {
            // Returns the constructor default, since no shown code assigns unitOrgNum afterwards.
            return this.unitOrgNum;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaClientCertificateProvider()
        {
            // Five fields share one table default, so their getters return that value until a
            // selection replaces those set by ProcessTBFileRequest.
            this.reservedValues = new string[]
            {
                StringResources.StringTable.GetString(166406),
                StringResources.StringTable.GetString(166412)
            };
            this.deviceNumber = StringResources.StringTable.GetString(166420);
            this.appId = StringResources.StringTable.GetString(166420);
            this.appKey = StringResources.StringTable.GetString(166420);
            this.serviceUrl = StringResources.StringTable.GetString(166432);
            this.unitOrgNum = StringResources.StringTable.GetString(166420);
            this.unitName = StringResources.StringTable.GetString(166420);
        }
    }
}
