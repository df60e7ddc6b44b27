/*
 * Adapts a certificate library, loaded by reflection, to the NorvoBex.CommonCA contract. CAInit
 * loads the assembly, resolves five types and registers a license string, and the certificate
 * methods then work only through those cached Type objects. CertInit fills certInfo (signing) and
 * certEncrypt (encryption), either with one shared object or with two separate loads, and the
 * getters call LoadSignCert or LoadEncryptCert themselves when the field is still null. Signing,
 * verification and key-wrapping methods wrap bytes in library objects and return Base64 or table
 * strings; most of them log through ShowLog and return an empty string on failure. The remaining
 * overrides return fixed values or build script and markup text.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using System.Windows.Forms;
using System.ComponentModel;

using System.Web;
using System.Configuration;
using System.Text;
using ThoughtWorks.QRCode;

using System.Net.Sockets;
using CaContracts;

namespace CertificateBridge22
{
    class CaCertificateProvider3 : NorvoBex.CommonCA
    {

        /// <summary>
        /// Two empty strings set in the constructor. GetProgID hands out this same array instance,
        /// so a caller that writes into it changes what later calls return.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Library object for the signing certificate. It is set by CertInit or LoadSignCert, and
        /// read by the getters, SignData and DataVerify's callers. When a single certificate serves
        /// both roles it is the same reference as certEncrypt.
        /// </summary>
        private System.Object certInfo;
        /// <summary>
        /// Library object for the encryption certificate. It is set by CertInit or LoadEncryptCert
        /// and read by GetCertEncrypt.
        /// </summary>
        private System.Object certEncrypt;

        /// <summary>
        /// Assembly and type handles filled by CAInit. Until CAInit succeeds they are null, and
        /// every reflective call through them throws inside its caller's try block and ends in the
        /// logged empty or zero result.
        /// </summary>
        private System.Reflection.Assembly SignatureAssembly;

        private System.Type SignatureConfCertListMgr;
        private System.Type SignatureConfCertInfo;
        private System.Type SignatureConfCertExtension;
        private System.Type SignatureConfCertDigest;
        private System.Type SignatureConfCertPart;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaCertificateProvider3()
        {
            this.progIds = new string[] { "", "" };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType() {
            return 229;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckPinLevel() {
            return 1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return this.progIds;
        }


        /// <summary>
        /// Must run before CertInit and the certificate methods, since it is the only place the
        /// assembly and type fields are assigned. Returns 1 on success and 0 after logging any
        /// exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int result)
        {
            try
            {

                string productCode = StringTable.StringTable.GetString2(2575510);

                // License text is assembled from three table strings, with the product code in the
                // middle, and passed to the list manager below as its single argument.
                string licstr = StringTable.StringTable.GetString2(2581370) + productCode + StringTable.StringTable.GetString2(2581404);
                
                SignatureAssembly = Assembly.Load(StringTable.StringTable.GetString2(1877410));
                // Assembly.GetType returns null for a name it cannot find, so a missing type
                // surfaces later as a NullReferenceException at its first GetMethod call, not
                // here.
                SignatureConfCertListMgr = SignatureAssembly.GetType(StringTable.StringTable.GetString2(1877440));
                SignatureConfCertInfo = SignatureAssembly.GetType(StringTable.StringTable.GetString2(1877478));
                SignatureConfCertExtension = SignatureAssembly.GetType(StringTable.StringTable.GetString2(1877528));
                SignatureConfCertDigest = SignatureAssembly.GetType(StringTable.StringTable.GetString2(1877574));
                SignatureConfCertPart = SignatureAssembly.GetType(StringTable.StringTable.GetString2(1877628));

                // Static call: the null target means the library method is invoked without an
                // instance, with the license string as its only parameter.
                SignatureConfCertListMgr.GetMethod(StringTable.StringTable.GetString2(1877670)).Invoke(null, new object[] { licstr  });

                return 1;
            }
            catch (Exception ex)
            {

                ShowLog(StringTable.StringTable.GetString2(2581612) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2581646) + ex.StackTrace);

                return 0;
            }
        }

        /// <summary>
        /// Decides how many certificate objects to hold. Returns 1 when certInfo (and certEncrypt)
        /// were set, 0 otherwise. The local named certInfo shadows the field, so the field is
        /// written only through this.certInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int result, string sn, string password)
        {
            try
            {

                // A static parameterless method of SignatureConfCertInfo supplies the list object
                // that the SignatureConfCertExtension methods below are invoked on.
                object certListInfo = SignatureConfCertInfo.GetMethod(StringTable.StringTable.GetString2(1883904)).Invoke(null, null);
                // The empty Type array picks the parameterless overload. Its return value is not
                // kept here, whereas LoadSignCert and LoadEncryptCert continue from it.
                SignatureConfCertExtension.GetMethod(StringTable.StringTable.GetString2(2581676),new Type[] { }, new ParameterModifier[] { }).Invoke(certListInfo, null);
              
                 object Signcount1=SignatureConfCertExtension.GetMethod(StringTable.StringTable.GetString2(1588922)).Invoke(certListInfo, null);

                // Takes element 0 of the list. Its string list from SignatureConfCertDigest
                // decides, together with the count, which branch follows.
                object certInfo = SignatureConfCertExtension.GetMethod(StringTable.StringTable.GetString2(1271466)).Invoke(certListInfo, new object[] { 0 });
                object certValidList = SignatureConfCertDigest.GetMethod(StringTable.StringTable.GetString2(2581700)).Invoke(certInfo, null);


                // Convert.ToInt16 throws OverflowException for counts outside the Int16 range, and
                // the cast on the next line throws InvalidCastException if the library returns
                // anything other than a List<string>. Both end in the catch and a 0 result.
                int  cert_count =Convert.ToInt16(Signcount1);
                List<string> certlist = (List<string>)certValidList;

                // Example: a count of 1 with two strings in the list makes element 0 serve both
                // roles. A count of 1 with any other list size returns 0.
                if (cert_count == 1 && certlist.Count == 2)
                {
                    this.certInfo = certInfo;
                    this.certEncrypt = certInfo; //签名和加密用一张证书


                }
                else
                {
                    if (cert_count == 2)
                    {
                        // With two certificates the element 0 fetched above is not kept. Each
                        // loader fetches its own list, and both must succeed for a result of 1.
                        return LoadSignCert() && LoadEncryptCert() ? 1 : 0;
                    }
                    return 0;
                }

                return 1;
            }
            catch (Exception ex)
            {

                ShowLog(StringTable.StringTable.GetString2(2581720) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2581646) + ex.StackTrace);

                return 0;
            }
        }


        /// <summary>
        /// Fetches a fresh list, filters it through the int overload with argument 128 and stores
        /// element 0 in certInfo. It differs from LoadEncryptCert only in that argument and in the
        /// field it writes. Any exception gives false and leaves certInfo at its previous value,
        /// because the assignment comes last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool LoadSignCert()
        {
            try
            {
                object _certListInfo = SignatureConfCertInfo.GetMethod(StringTable.StringTable.GetString2(1883904)).Invoke(null, null);
                object _syncedList = SignatureConfCertExtension.GetMethod(StringTable.StringTable.GetString2(2581676),new Type[] { }, new ParameterModifier[] { }).Invoke(_certListInfo, null);
                
                // The Type array containing typeof(int) selects the single-int overload.
                // _syncedList, the result of the parameterless call, is the target.
                object _certInfoList = SignatureConfCertExtension.GetMethod(StringTable.StringTable.GetString2(2581754), new Type[] { typeof(int) }, new ParameterModifier[] { }).Invoke(_syncedList, new object[] { 128 });

                MethodInfo _certInfo = SignatureConfCertExtension.GetMethod(StringTable.StringTable.GetString2(1271466));
                certInfo = _certInfo.Invoke(_certInfoList, new object[] { 0 });

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same steps as LoadSignCert, but with argument 32, writing certEncrypt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool LoadEncryptCert()
        {
            try
            {
                object _certListInfo = SignatureConfCertInfo.GetMethod(StringTable.StringTable.GetString2(1883904)).Invoke(null, null);
                object _syncedList = SignatureConfCertExtension.GetMethod(StringTable.StringTable.GetString2(2581676),new Type[] { }, new ParameterModifier[] { }).Invoke(_certListInfo, null);


                object _certInfoList = SignatureConfCertExtension.GetMethod(StringTable.StringTable.GetString2(2581754), new Type[] { typeof(int) }, new ParameterModifier[] { }).Invoke(_syncedList, new object[] { 32 });

                MethodInfo _certInfo = SignatureConfCertExtension.GetMethod(StringTable.StringTable.GetString2(1271466));
                certEncrypt = _certInfo.Invoke(_certInfoList, new object[] { 0 });


            }
            catch
            {
                return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {

        }





        /// <summary>
        /// Each getter loads the signing certificate on demand and does not check LoadSignCert's
        /// result. Any exception from the reflective call that follows is logged, and the getter
        /// returns an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                if (certInfo == null)
                {
                    LoadSignCert();
                }

                string sn = SignatureConfCertDigest.GetMethod(StringTable.StringTable.GetString2(1271320)).Invoke(certInfo, null).ToString();

                return sn;
            }
            catch (Exception ex)
            {

                ShowLog(StringTable.StringTable.GetString2(2581778) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2581646) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Issuer text passes through a table regular expression whose first capture group is the
        /// result. The issuer has a table suffix appended so the pattern can also match at the end
        /// of the text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (certInfo == null)
                {
                    LoadSignCert();
                }
                MethodInfo methIssuer = SignatureConfCertDigest.GetMethod(StringTable.StringTable.GetString2(676498));
                object objIssuer = methIssuer.Invoke(certInfo, null);

                // Despite the variable names, this looks up the same library method GetCertDN
                // uses, and its text decides whether the '@' split below applies.
                MethodInfo methExpiredDate = SignatureConfCertDigest.GetMethod(StringTable.StringTable.GetString2(591246));
                object objUniqueIDDN = methExpiredDate.Invoke(certInfo, null);


                Regex regexOU = new Regex(StringTable.StringTable.GetString2(2581816));
                string certDN = regexOU.Match(objIssuer.ToString() + StringTable.StringTable.GetString2(81702)).Groups[1].Value;
                if (objUniqueIDDN.ToString().ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
                {
                    // Needs at least three '@'-separated parts. For example "a@b@c" yields "c".
                    // Fewer parts throw IndexOutOfRangeException, which the catch turns into an
                    // empty string.
                    certDN = certDN.Split('@')[2];
                }
                return certDN;

            }
            catch (Exception ex)
            {

                ShowLog(StringTable.StringTable.GetString2(2581838) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2581646) + ex.StackTrace);

                return "";

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (certInfo == null)
                {
                    LoadSignCert();
                }

                MethodInfo methExpiredDate = SignatureConfCertDigest.GetMethod(StringTable.StringTable.GetString2(1884102));
                object objExpiredDate = methExpiredDate.Invoke(certInfo, null);


                // The library's text has one table string replaced by another before
                // DateTime.Parse, which reads it using the current culture. Unparseable text goes
                // to the catch.
                DateTime dt_enddate = DateTime.Parse(objExpiredDate.ToString().Replace(StringTable.StringTable.GetString2(676594), StringTable.StringTable.GetString2(80896)));

                // Parts are joined without zero padding. A month of 3 contributes "3", not "03",
                // so the string length varies. The same table separator is used between year,
                // month and day, and another between hour, minute and second.
                string flv1 = dt_enddate.Year.ToString() + StringTable.StringTable.GetString2(188912) + dt_enddate.Month.ToString() + StringTable.StringTable.GetString2(188912) + dt_enddate.Day.ToString() + StringTable.StringTable.GetString2(80896) + dt_enddate.Hour.ToString() + StringTable.StringTable.GetString2(80512) + dt_enddate.Minute.ToString() + StringTable.StringTable.GetString2(80512) + dt_enddate.Second.ToString();

                return flv1;
            }
            catch (Exception ex)
            {

                ShowLog(StringTable.StringTable.GetString2(2581878) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2581646) + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string key)
        {



            try
            {
                if (certInfo == null)
                {
                    LoadSignCert();
                }

                MethodInfo methodCertDN = SignatureConfCertDigest.GetMethod(StringTable.StringTable.GetString2(591246));
                object objCertDN = methodCertDN.Invoke(certInfo, null);


                return objCertDN.ToString();

            }
            catch (Exception ex)
            {

                ShowLog(StringTable.StringTable.GetString2(2581920) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2581646) + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Returns the signing certificate's text through the same library method that DataVerify
        /// and GetCertEncrypt use to read a certificate, so their outputs can be compared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (certInfo == null)
                {
                    LoadSignCert();
                }


                MethodInfo methInfoData = SignatureConfCertDigest.GetMethod(StringTable.StringTable.GetString2(1884202));

                string inf2 = methInfoData.Invoke(certInfo, null).ToString();

                return inf2;
            }
            catch (Exception ex)
            {

                ShowLog(StringTable.StringTable.GetString2(2581962) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2581646) + ex.StackTrace);
                return "";
            }
        }




        /// <summary>
        /// Unlike the getters, this does not load certInfo itself. It relies on CertInit or an
        /// earlier getter having set the field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string m_InData, short lSrcType)
        {
            try
            {

                // Encoding the UTF-8 bytes to Base64 and decoding them again gives back the same
                // bytes, so the library receives the UTF-8 form of m_InData.
                byte[] arrayInData1 = Convert.FromBase64String(Convert.ToBase64String(Encoding.UTF8.GetBytes(m_InData)));

                return Convert.ToBase64String((byte[])SignatureConfCertDigest.GetMethod(StringTable.StringTable.GetString2(1884264), new Type[] { typeof(byte[]) }, new ParameterModifier[] { }).Invoke(certInfo, new object[] { arrayInData1 }));
            }
            catch (Exception ex)
            {

                ShowLog(StringTable.StringTable.GetString2(2582006) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2581646) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + m_InData);

                return "";

            }
        }

        /// <summary>
        /// Returns table string 11324 when the certificate embedded in the signature matches
        /// certBase64 after both go through NormalizeCer, table string 69826 when it does not, and
        /// an empty string on any exception, such as invalid Base64 in m_SignData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string m_InData, string certBase64, string m_SignData, Int16 flag, string caCert, Int16 sourceType, Int16 base64Type)
        {


            try
            {
                byte[] arrayListInfo1 = Convert.FromBase64String(m_SignData);
                // The SignatureConfCertPart constructor takes the decoded signature bytes. The
                // parameterless method below yields the signer certificate object, or null, which
                // leads to the mismatch result.
                object certDataCheckErr1 = Activator.CreateInstance(SignatureConfCertPart, new object[] { arrayListInfo1 });
                object signerCert = SignatureConfCertPart.GetMethod(StringTable.StringTable.GetString2(1884306), new Type[] { }, new ParameterModifier[] { }).Invoke(certDataCheckErr1, null);
                if (signerCert != null && NormalizeCer(SignatureConfCertDigest.GetMethod(StringTable.StringTable.GetString2(1884202)).Invoke(signerCert, null).ToString()) == NormalizeCer(certBase64))
                {
                    return StringTable.StringTable.GetString2(11324);
                }

                return StringTable.StringTable.GetString2(69826);

            }
            catch (Exception ex)
            {

                ShowLog(StringTable.StringTable.GetString2(2582034) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2581646) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + m_InData + StringTable.StringTable.GetString2(94774) + certBase64 + StringTable.StringTable.GetString2(94796) + m_SignData);
                return "";

            }

        }

        /// <summary>
        /// Returns the same table string that DataVerify returns on a mismatch, without inspecting
        /// its arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string m_InData, string certBase64, string m_SignData)
        {
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// Loads certEncrypt on demand, ignoring LoadEncryptCert's result, and returns the
        /// certificate text that EncryptWithCert can be constructed from.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {

                if (certEncrypt == null)
                {

                    LoadEncryptCert();

                }

                return SignatureConfCertDigest.GetMethod(StringTable.StringTable.GetString2(1884202)).Invoke(certEncrypt, null).ToString();

            }
            catch (Exception ex)
            {

                ShowLog(StringTable.StringTable.GetString2(2582062) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2581646) + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Builds a SignatureConfCertDigest from certificate text, passes the UTF-8 bytes of sk to
        /// a byte-array overload, and Base64-encodes the returned bytes. It has no try block, so
        /// both callers in GetEncryptSK catch its exceptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string EncryptWithCert(string inf2,string sk)


        {

            object certDigest = Activator.CreateInstance(SignatureConfCertDigest, new object[] { inf2 });
            byte[] arr1 = Encoding.UTF8.GetBytes(sk);

            return Convert.ToBase64String((byte[])SignatureConfCertDigest.GetMethod(StringTable.StringTable.GetString2(1884422), new Type[] { typeof(byte[]) }, new ParameterModifier[] { }).Invoke(certDigest, new object[] { arr1 }));

        }


        /// <summary>
        /// Picks the certificate text used to encrypt sk. A file at keybackfile takes precedence,
        /// otherwise the encryption certificate is used. File.Exists is false for a null or empty
        /// path, so such a value falls through to the certificate branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sk, string keybackfile)
        {
            string dataenvelop;


            if (System.IO.File.Exists(keybackfile))
            {
                
                ShowLog(StringTable.StringTable.GetString2(2582106));
                // ReadAllText sits outside the try below, so a read failure propagates to the
                // caller instead of producing an empty string. Five table strings are stripped
                // from the file text before it is used as the certificate.
                dataenvelop = System.IO.File.ReadAllText(keybackfile).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                dataenvelop = dataenvelop.Replace(StringTable.StringTable.GetString2(80340), "");
                dataenvelop = dataenvelop.Replace(StringTable.StringTable.GetString2(80346), "");

                try
                {
                    return EncryptWithCert(dataenvelop, sk);

                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(2582138) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2581646) + ex.StackTrace);
                    return "";

                }



            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(2582174));

                try
                {

                    // GetCertEncrypt returns an empty string on failure, and that empty text is
                    // still handed to EncryptWithCert.
                    string inf2 = GetCertEncrypt(); //取公钥

                    return EncryptWithCert(inf2, sk);

                }
                catch (Exception ex)
                {

                    ShowLog(StringTable.StringTable.GetString2(2582206) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2581646) + ex.StackTrace);
                    return "";

                }


            }

        }


        /// <summary>
        /// Reverse path of GetEncryptSK. Base64 input is wrapped in a SignatureConfCertPart, a
        /// parameterless method yields the plain bytes, and these are read as UTF-8. Invalid Base64
        /// raises FormatException, which is logged, giving an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string cipherText)
        {
            try
            {
                byte[] listCertInfo1 = Convert.FromBase64String(cipherText);
                object certDigestCipher1 = System.Activator.CreateInstance(SignatureConfCertPart, new object[] { listCertInfo1 });
                byte[] listInfoData1 = (byte[])SignatureConfCertPart.GetMethod(StringTable.StringTable.GetString2(1272776), new Type[] { }, new ParameterModifier[] { }).Invoke(certDigestCipher1, null);
                return Encoding.UTF8.GetString(listInfoData1);

            }
            catch (Exception ex)
            {


                ShowLog(StringTable.StringTable.GetString2(2582242) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2581646) + ex.StackTrace);

                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // If the application setting is missing or empty, a table default is used. The chosen
            // value is inserted twice into each of two script lines further down.
            string flv0 = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1982464)];
            if (string.IsNullOrEmpty(flv0))
            {
                flv0 = StringTable.StringTable.GetString2(2582274);
            }

            // Lines are emitted in a fixed order, one AppendLine each, and the caller receives the
            // builder itself.
            script.AppendLine(StringTable.StringTable.GetString2(2582838));
            script.AppendLine(StringTable.StringTable.GetString2(2583212));
            script.AppendLine(StringTable.StringTable.GetString2(1566132));
            script.AppendLine(StringTable.StringTable.GetString2(2583434));
            script.AppendLine(StringTable.StringTable.GetString2(2583982));
            script.AppendLine(StringTable.StringTable.GetString2(2584316));
            script.AppendLine(StringTable.StringTable.GetString2(2584668));
            script.AppendLine(StringTable.StringTable.GetString2(2585052));
            script.AppendLine(StringTable.StringTable.GetString2(98328));
            script.AppendLine(StringTable.StringTable.GetString2(349376) + flv0 + StringTable.StringTable.GetString2(1985068) + flv0 + StringTable.StringTable.GetString2(1985214));
            script.AppendLine(StringTable.StringTable.GetString2(1358264) + flv0 + StringTable.StringTable.GetString2(1985068) + flv0 + StringTable.StringTable.GetString2(1985476));
            script.AppendLine(StringTable.StringTable.GetString2(1568534));
            script.AppendLine(StringTable.StringTable.GetString2(1568966));
            script.AppendLine(StringTable.StringTable.GetString2(1569432));
            script.AppendLine(StringTable.StringTable.GetString2(2585478));
            script.AppendLine(StringTable.StringTable.GetString2(1570142));
            script.AppendLine(StringTable.StringTable.GetString2(1570524));
            script.AppendLine(StringTable.StringTable.GetString2(2585790));
            script.AppendLine(StringTable.StringTable.GetString2(1575180));
            script.AppendLine(StringTable.StringTable.GetString2(682690));
            script.AppendLine(StringTable.StringTable.GetString2(2585994));
            script.AppendLine(StringTable.StringTable.GetString2(2586658));
            script.AppendLine(StringTable.StringTable.GetString2(2587006));
        

          

            return script;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder htmlObject = new StringBuilder();


            // A single table line is the whole markup result.
            htmlObject.AppendLine(StringTable.StringTable.GetString2(570830));


            return htmlObject;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // HttpContext.Current is null outside a request, which throws a NullReferenceException
            // here that this method does not catch. The path gets a table separator appended so
            // each line below is prefix, path, suffix.
            string ApplicationPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);

            StringBuilder htmlScript = new StringBuilder();


            htmlScript.AppendLine(StringTable.StringTable.GetString2(188918) + ApplicationPath + StringTable.StringTable.GetString2(1661834));

            htmlScript.AppendLine(StringTable.StringTable.GetString2(188918) + ApplicationPath + StringTable.StringTable.GetString2(1661908));
            htmlScript.AppendLine(StringTable.StringTable.GetString2(188918) + ApplicationPath + StringTable.StringTable.GetString2(1661968));
            htmlScript.AppendLine(StringTable.StringTable.GetString2(188918) + ApplicationPath + StringTable.StringTable.GetString2(1662042));

            htmlScript.AppendLine(StringTable.StringTable.GetString2(188918) + ApplicationPath + StringTable.StringTable.GetString2(684412));
            return htmlScript;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(11324);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string userpin)
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            return StringTable.StringTable.GetString2(11324);



        }

        /// <summary>
        /// Hosts the ActiveX control on a new Form so BeginInit and EndInit can complete, registers
        /// the soft license, then reads serial 4. A null serial becomes an empty string. Unlike
        /// most methods here, exceptions are logged and then rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string soft)
        {
         
            
            AxOCXTOCHENLib.AxOcxToChen axOcxTochen1 = null;
           
            try
            {

                axOcxTochen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxTochen1)).BeginInit();
                Form form1 = new Form();
             
                form1.Controls.Add(axOcxTochen1);
  
                ((System.ComponentModel.ISupportInitialize)(axOcxTochen1)).EndInit();
                axOcxTochen1.XSAddAboutLicense(soft);
                string result = axOcxTochen1.ReadSerial(4);
                // The control is disposed before the null check, so only the string already read
                // is used afterwards.
                axOcxTochen1.Dispose();
               
                if(result==null)
                {
                    result = "";

                }
            

                return result;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2587344) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2581646) + ex.StackTrace);
                throw ex;
            }
            finally
            { 
            

           }


           
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Builds a new dictionary on every call with three table keys. Only the first has a
        /// non-empty value, and the other two map to empty strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string,string> T_SignInfo()
        {
            
           return new Dictionary<string, string>() { { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) }, { StringTable.StringTable.GetString2(122932), "" }, { StringTable.StringTable.GetString2(125756), "" }};
          
        }
    }
}
