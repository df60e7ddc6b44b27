/*
 * Adapts two late-bound COM components into the CommonCA contract, so the host can read
 * certificate details, sign, verify and encrypt or decrypt keys through one class. CAInit creates
 * both objects by CLSID and must run before the other members, because every call reaches them
 * only through the two fields, and CAClose drops them. The seal object reports reader status,
 * turns a certificate into an info string, signs and verifies, while the cert object reports
 * signer status, exports certificates and wraps or unwraps keys. Most operations compare a status
 * string with a fixed success value and return "" on mismatch or on a logged exception.
 * Certificate fields are cut from the info string by finding marker substrings and skipping fixed
 * character counts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorvoBex;
using CertificateBridge52;
using Strings = StringTable.StringTable;

namespace CertificateBridge52
{
    class CertificateComClient : NorvoBex.CommonCA
    {
        /// <summary>
        /// Created in CAInit and used by GetReaderStatus, the certificate-info parsing, SignData
        /// and DataVerify; null before CAInit and after CAClose.
        /// </summary>
        private object sealComObject = null;

        /// <summary>
        /// Created in CAInit and used for signer status, exporting the sign and encrypt
        /// certificates, and the key wrap and unwrap calls.
        /// </summary>
        private object certComObject = null;

        /// <summary>
        /// Returned as-is by GetProgID, so a caller that writes into the array changes what later
        /// calls get.
        /// </summary>
        private String[] progIds = { EnginePart.SM_2_HEBCA_1_FLAG, EnginePart.SM_2_HEBCA_6_FLAG };

        public override int CAType()
        {
            return 153;
        }
        /// <summary>
        /// The argument is ignored; returns 1 only when both COM objects were created, else logs
        /// and returns 0.
        /// </summary>
        public override int CAInit(int d)
        {
            try
            {
                // new Guid throws FormatException on malformed text, and Activator.CreateInstance
                // throws when the class is not registered; both are caught below. If this first
                // object is created but the second fails, sealComObject stays set while
                // certComObject stays null.
                Type type = Type.GetTypeFromCLSID(new Guid(Strings.GetString2(2346024)));
                sealComObject = Activator.CreateInstance(type);

                Type type2 = Type.GetTypeFromCLSID(new Guid(Strings.GetString2(2346100)));
                certComObject = Activator.CreateInstance(type2);

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, Strings.GetString2(2346176) + ex.Message + Environment.NewLine + Strings.GetString2(2346208) + ex.StackTrace);
                return 0;
            }
        }
        public override String[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// Only clears the references; later calls will throw NullReferenceException, which the
        /// methods with try blocks turn into "".
        /// </summary>
        public override void CAClose()
        {
            sealComObject = null;
            certComObject = null;
        }
        /// <summary>
        /// Arguments are ignored; succeeds only when both the signer status and the reader status
        /// match the success string.
        /// </summary>
        public override int CertInit(int d, String e, String i)
        {
            try
            {
                Object signerStatus = certComObject.GetType().InvokeMember(Strings.GetString2(1581512), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { });
                Object readerStatus = sealComObject.GetType().InvokeMember(Strings.GetString2(2346236), System.Reflection.BindingFlags.InvokeMethod, null, sealComObject, new object[] { });
                // Both statuses must match the same success string; a null result from either call
                // makes ToString throw, which lands in the catch and returns 0.
                if (signerStatus.ToString() != Strings.GetString2(69826) || readerStatus.ToString() != Strings.GetString2(69826))
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception err)
            {
                WriteLog(CABase.LogLevel.Error, Strings.GetString2(2346254) + err.Message + Environment.NewLine + Strings.GetString2(2346208) + err.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// No try block, so any COM failure or a null result propagates to the caller; the guarded
        /// methods below rely on their own catch.
        /// </summary>
        public String GetReaderStatus()
        {
            Object readerStatus = sealComObject.GetType().InvokeMember(Strings.GetString2(2346236), System.Reflection.BindingFlags.InvokeMethod, null, sealComObject, new object[] { });
            return readerStatus.ToString();
        }
        public String GetSignerStatus()
        {
            Object signerStatus = certComObject.GetType().InvokeMember(Strings.GetString2(1581512), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { });
            return signerStatus.ToString();
        }
        /// <summary>
        /// The same COM method serves both certificates, selected by its argument: 0 here for
        /// signing, 1 in GetEncryptCertificate.
        /// </summary>
        public String GetSignCertificate()
        {
            Object signCert = certComObject.GetType().InvokeMember(Strings.GetString2(2346286), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { 0 });
            return signCert.ToString();
        }
        public String GetEncryptCertificate()
        {
            Object encryptCert = certComObject.GetType().InvokeMember(Strings.GetString2(2346286), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { 1 });
            return encryptCert.ToString();
        }
        /// <summary>
        /// Returns the text found between two markers in the info string of the card's sign
        /// certificate, or "" when the reader status is not the success value or parsing fails.
        /// </summary>
        public override String GetCertSN()
        {
            try
            {
                if (GetReaderStatus() != Strings.GetString2(69826))
                {
                    return "";
                }
                String CertType = GetSignCertificate();
                // The exported sign certificate text is handed to the seal object, which returns
                // the info string that all the field parsers below scan.
                Object certInfoObject = sealComObject.GetType().InvokeMember(Strings.GetString2(10724), System.Reflection.BindingFlags.InvokeMethod, null, sealComObject, new object[] { CertType });
                String CertInfo = certInfoObject.ToString();
                // Length is the end-marker index minus the start-marker index minus 11, and the
                // substring starts 11 characters after the start marker; with the start at 20 and
                // the end at 45, len is 14 and the text is taken from index 31. A missing marker
                // gives -1 from IndexOf, so Substring usually throws and the catch yields "".
                int len = CertInfo.IndexOf(Strings.GetString2(2346308)) - CertInfo.IndexOf(Strings.GetString2(2346336)) - 11;
                return CertInfo.Substring(CertInfo.IndexOf(Strings.GetString2(2346336)) + 11, len).ToString();
            }
            catch (Exception err)
            {
                WriteLog(CABase.LogLevel.Error, Strings.GetString2(2346362) + err.Message + Environment.NewLine + Strings.GetString2(2346208) + err.StackTrace);
            }
            return "";
        }
        /// <summary>
        /// Extracts one field from the info string and, if that comes out empty, falls back to a
        /// second pair of markers.
        /// </summary>
        public override String GetCertUnitName()
        {
            try
            {
                if (GetReaderStatus() != Strings.GetString2(69826))
                {
                    return "";
                }
                String CertType = GetSignCertificate();
                Object certInfoObject = sealComObject.GetType().InvokeMember(Strings.GetString2(10724), System.Reflection.BindingFlags.InvokeMethod, null, sealComObject, new object[] { CertType });
                String CertInfo = certInfoObject.ToString();
                // Each IndexOf(m, IndexOf(m) + 7) finds the next occurrence of a marker at least 7
                // characters past its first one, so the field is cut from the second occurrences.
                // Example: start marker first at 10 and again at 60, end marker second at 90,
                // gives len 90 - 60 - 7 = 23 and a substring from 67.
                int len = CertInfo.IndexOf(Strings.GetString2(2346398), CertInfo.IndexOf(Strings.GetString2(2346398)) + 7) - CertInfo.IndexOf(Strings.GetString2(2346418), CertInfo.IndexOf(Strings.GetString2(2346418)) + 7) - 7;
                object unitName = CertInfo.Substring(CertInfo.IndexOf(Strings.GetString2(2346418), CertInfo.IndexOf(Strings.GetString2(2346418)) + 7) + 7, len);
                // The fallback runs only for an empty result; it uses the same second-occurrence
                // search with an offset of 6, and its start marker is the one GetCertDN uses for
                // CommonName.
                if (unitName.ToString() == "" || unitName.ToString() == null)
                {
                    len = CertInfo.IndexOf(Strings.GetString2(2346436), CertInfo.IndexOf(Strings.GetString2(2346436)) + 6) - CertInfo.IndexOf(Strings.GetString2(2346454), CertInfo.IndexOf(Strings.GetString2(2346454)) + 6) - 6;
                    unitName = CertInfo.Substring(CertInfo.IndexOf(Strings.GetString2(2346454), CertInfo.IndexOf(Strings.GetString2(2346454)) + 6) + 6, len);
                }
                return unitName.ToString();
            }
            catch (Exception err)
            {
                WriteLog(CABase.LogLevel.Error, Strings.GetString2(2346470) + err.Message + Environment.NewLine + Strings.GetString2(2346208) + err.StackTrace);
            }
            return "";
        }
        /// <summary>
        /// Returns the text between two markers, skipping 10 characters past the start marker, or
        /// "" on status mismatch or error.
        /// </summary>
        public override String GetCertValidDate()
        {
            try
            {
                if (GetReaderStatus() != Strings.GetString2(69826))
                {
                    return "";
                }
                String CertType = GetSignCertificate();
                Object certInfoObject = sealComObject.GetType().InvokeMember(Strings.GetString2(10724), System.Reflection.BindingFlags.InvokeMethod, null, sealComObject, new object[] { CertType });
                String CertInfo = certInfoObject.ToString();
                int len = CertInfo.IndexOf(Strings.GetString2(2346508)) - CertInfo.IndexOf(Strings.GetString2(2346534)) - 10;
                // The first two table strings are both replaced by the same string and the third
                // is removed; the Replace calls run in that order on the cut text.
                return CertInfo.Substring(CertInfo.IndexOf(Strings.GetString2(2346534)) + 10, len).Replace(Strings.GetString2(676634), Strings.GetString2(68788)).Replace(Strings.GetString2(676640), Strings.GetString2(68788)).Replace(Strings.GetString2(676646), "");
            }
            catch (Exception err)
            {
                WriteLog(CABase.LogLevel.Error, Strings.GetString2(2346558) + err.Message + Environment.NewLine + Strings.GetString2(2346208) + err.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// The argument is ignored; six fields are cut from the sign certificate's info string,
        /// each as the text between a start and an end marker with a fixed skip of 6 or 7
        /// characters.
        /// </summary>
        public override String GetCertDN(String d)
        {
            try
            {
                if (GetReaderStatus() != Strings.GetString2(69826))
                {
                    return "";
                }
                String CertType = GetSignCertificate();
                Object certInfoObject = sealComObject.GetType().InvokeMember(Strings.GetString2(10724), System.Reflection.BindingFlags.InvokeMethod, null, sealComObject, new object[] { CertType });
                String CertInfo = certInfoObject.ToString();
                int len = CertInfo.IndexOf(Strings.GetString2(2346598)) - CertInfo.IndexOf(Strings.GetString2(2346616)) - 6;
                String Email = CertInfo.Substring(CertInfo.IndexOf(Strings.GetString2(2346616)) + 6, len);
                int len2 = CertInfo.IndexOf(Strings.GetString2(2346632)) - CertInfo.IndexOf(Strings.GetString2(2346650)) - 6;
                String Locality = CertInfo.Substring(CertInfo.IndexOf(Strings.GetString2(2346650)) + 6, len2);
                int len3 = CertInfo.IndexOf(Strings.GetString2(2346666)) - CertInfo.IndexOf(Strings.GetString2(2346684)) - 6;
                String Province = CertInfo.Substring(CertInfo.IndexOf(Strings.GetString2(2346684)) + 6, len3);
                int len4 = CertInfo.IndexOf(Strings.GetString2(2346598)) - CertInfo.IndexOf(Strings.GetString2(2346616)) - 6;
                String CommonName = CertInfo.Substring(CertInfo.IndexOf(Strings.GetString2(2346454)) + 6, len4);
                int len5 = CertInfo.IndexOf(Strings.GetString2(2346700)) - CertInfo.IndexOf(Strings.GetString2(2346720)) - 7;
                String Ou = CertInfo.Substring(CertInfo.IndexOf(Strings.GetString2(2346720)) + 7, len5);
                int len6 = CertInfo.IndexOf(Strings.GetString2(2346398)) - CertInfo.IndexOf(Strings.GetString2(2346418)) - 7;
                String Org = CertInfo.Substring(CertInfo.IndexOf(Strings.GetString2(2346418)) + 7, len6);
                // Output order is a prefix, then Org, Ou, CommonName, Province, Locality and
                // Email, each led by its own separator from the string table.
                return Strings.GetString2(501734) + Org + Strings.GetString2(2346738) + Ou + Strings.GetString2(2346752) + CommonName + Strings.GetString2(2346764) + Province + Strings.GetString2(2346776) + Locality + Strings.GetString2(2346788) + Email;
            }
            catch (Exception err)
            {
                WriteLog(CABase.LogLevel.Error, Strings.GetString2(2346800) + err.Message + Environment.NewLine + Strings.GetString2(2346208) + err.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the exported sign certificate text unchanged, guarded by the reader status
        /// check.
        /// </summary>
        public override String GetCertConext()
        {
            try
            {
                if (GetReaderStatus() != Strings.GetString2(69826))
                {
                    return "";
                }
                String SignCertStr = GetSignCertificate();
                return SignCertStr;
            }
            catch (Exception err)
            {
                WriteLog(CABase.LogLevel.Error, Strings.GetString2(2346840) + err.Message + Environment.NewLine + Strings.GetString2(2346208) + err.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Only d reaches the COM call; the short argument is not used.
        /// </summary>
        public override String SignData(String d, short e)
        {
            try
            {
                if (GetReaderStatus() != Strings.GetString2(69826))
                {
                    return "";
                }
                // The seal object signs d with the two fixed arguments 32772 and 0, and its result
                // is returned as text without being checked.
                Object signature = sealComObject.GetType().InvokeMember(Strings.GetString2(105314), System.Reflection.BindingFlags.InvokeMethod, null, sealComObject, new object[] { d, 32772, 0 });
                return signature.ToString();
            }
            catch (Exception ex)
            {
                // The logged message carries the input data d after the stack trace.
                WriteLog(CABase.LogLevel.Error, Strings.GetString2(2346882) + ex.Message + Environment.NewLine + Strings.GetString2(2346208) + ex.StackTrace + Strings.GetString2(94638) + d);
                return "";
            }
        }
        /// <summary>
        /// Only d, e and i are used; the remaining arguments do not affect the call.
        /// </summary>
        public override String DataVerify(String d, String e, String i, short o, String p, short t, short a3)
        {
            try
            {
                if (GetReaderStatus() != Strings.GetString2(69826))
                {
                    return "";
                }
                // A null or empty e falls back to the card's own sign certificate, so callers can
                // verify against an external certificate or against the inserted one.
                String SignCertStr = String.IsNullOrEmpty(e) ? GetSignCertificate() : e;
                // Arguments go in the order certificate, d, i, 32772, 0; the verify result is
                // passed back as text, so callers must compare it with the success value
                // themselves.
                Object verifyResult = sealComObject.GetType().InvokeMember(Strings.GetString2(74376), System.Reflection.BindingFlags.InvokeMethod, null, sealComObject, new object[] { SignCertStr, d, i, 32772, 0 });
                return verifyResult.ToString();
            }
            catch (Exception err)
            {
                WriteLog(CABase.LogLevel.Error, Strings.GetString2(2346908) + err.Message + Environment.NewLine + Strings.GetString2(2346208) + err.StackTrace + Strings.GetString2(94760) + d + Strings.GetString2(94774) + e + Strings.GetString2(94796) + i);
                return "";
            }
        }
        /// <summary>
        /// Returns the same success string the status checks compare against, without calling
        /// either COM object.
        /// </summary>
        public override String DataVerifyOnServer(String d, String e, String i)
        {
            return Strings.GetString2(69826);
        }
        /// <summary>
        /// Returns the certificate exported with argument 1, guarded by the reader status check.
        /// </summary>
        public override String GetCertEncrypt()
        {
            try
            {
                if (GetReaderStatus() != Strings.GetString2(69826))
                {
                    return "";
                }
                return GetEncryptCertificate();
            }
            catch (Exception err)
            {
                WriteLog(CABase.LogLevel.Error, Strings.GetString2(2346934) + err.Message + Environment.NewLine + Strings.GetString2(2346208) + err.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// d is the data to wrap and e a path to a certificate file; when that file exists its
        /// contents are used, otherwise the card's encrypt certificate.
        /// </summary>
        public override String GetEncryptSK(String d, String e)
        {
            // This check sits outside any try block, so a COM failure here reaches the caller
            // instead of returning "".
            if (GetSignerStatus() != Strings.GetString2(69826))
            {
                return "";
            }


            string EncString = "";

            string sRet = "";
            // File.Exists returns false for a null, empty or unreadable path, which sends the call
            // to the card certificate branch.
            if (System.IO.File.Exists(e))
            {
                ShowLog(Strings.GetString2(2346976));
                string CertBase64String = System.IO.File.ReadAllText(e);
                // Four table strings are stripped from the file text before it is passed to the
                // COM call.
                String certificateString = CertBase64String.Replace(Strings.GetString2(82702), "").Replace(Strings.GetString2(82760), "");

                certificateString = certificateString.Replace(Strings.GetString2(80340), "");
                certificateString = certificateString.Replace(Strings.GetString2(80346), "");
                try
                {
                    // The return value of this call is discarded; the result is read by the
                    // following parameterless call, so the two must stay in this order and on the
                    // same object.
                    certComObject.GetType().InvokeMember(Strings.GetString2(300018), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { certificateString, 26115, d, EncString });
                    EncString = certComObject.GetType().InvokeMember(Strings.GetString2(2347008), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { }).ToString();
                    sRet = EncString;
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, Strings.GetString2(2347034) + ex.Message + Environment.NewLine + Strings.GetString2(2346208) + ex.StackTrace);
                    sRet = "";
                }
            }
            else
            {
                ShowLog(Strings.GetString2(2347068));
                string certificateString = "";
                try
                {
                    // Here the certificate comes from the card, and a failure to export it is
                    // caught by the same handler as the wrap.
                    certificateString = GetEncryptCertificate();
                    certComObject.GetType().InvokeMember(Strings.GetString2(300018), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { certificateString, 26115, d, EncString });

                    EncString = certComObject.GetType().InvokeMember(Strings.GetString2(2347008), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { }).ToString();
                    sRet = EncString;
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, Strings.GetString2(2347100) + ex.Message + Environment.NewLine + Strings.GetString2(2346208) + ex.StackTrace);
                    sRet = "";
                }
            }
            return sRet;
        }
        /// <summary>
        /// Unwraps d with the cert object and returns the plain result, or "" when the signer
        /// status or the unwrap status is not the success value.
        /// </summary>
        public override String GetDecryptSK(String d)
        {
            try
            {
                if (GetSignerStatus() != Strings.GetString2(69826))
                {
                    return "";
                }

                string PtSym = "";
                // The unwrap call's own return must equal the success string; only then is the
                // result fetched by a separate parameterless call below.
                if (certComObject.GetType().InvokeMember(Strings.GetString2(300190), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { d, PtSym }).ToString().ToString() != Strings.GetString2(69826))
                {
                    return "";
                }
                PtSym = certComObject.GetType().InvokeMember(Strings.GetString2(2347134), System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { }).ToString();
                return PtSym;

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, Strings.GetString2(2347166) + ex.Message + Environment.NewLine + Strings.GetString2(2346208) + ex.StackTrace);
                return "";
            }


        }
        /// <summary>
        /// Builds the client script from 18 table strings, one per line, in fixed order.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine(Strings.GetString2(2347196));
            script.AppendLine(Strings.GetString2(199042));
            script.AppendLine(Strings.GetString2(2347696));
            script.AppendLine(Strings.GetString2(2348058));
            script.AppendLine(Strings.GetString2(2348196));
            script.AppendLine(Strings.GetString2(2348774));
            script.AppendLine(Strings.GetString2(2349780));
            script.AppendLine(Strings.GetString2(2350094));
            script.AppendLine(Strings.GetString2(2350408));
            script.AppendLine(Strings.GetString2(2350716));
            script.AppendLine(Strings.GetString2(2351336));
            script.AppendLine(Strings.GetString2(2351628));
            script.AppendLine(Strings.GetString2(2352346));
            script.AppendLine(Strings.GetString2(2353056));
            script.AppendLine(Strings.GetString2(2353722));
            script.AppendLine(Strings.GetString2(2354458));
            script.AppendLine(Strings.GetString2(118890));
            script.AppendLine(Strings.GetString2(2355210));
            return script;
        }
        /// <summary>
        /// Two table strings, each on its own line.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder objectTags = new StringBuilder();
            objectTags.AppendLine(Strings.GetString2(2356666));
            objectTags.AppendLine(Strings.GetString2(2356878));
            return objectTags;
        }
        /// <summary>
        /// Returns an empty builder and adds nothing.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();
            return script;
        }
        public override String EpClientAxdName()
        {
            return "";
        }

        public override String ZhengShuType()
        {
            return Strings.GetString2(69820);
        }
        /// <summary>
        /// Ignores the PIN and always returns 2.
        /// </summary>
        public override int CheckUserPin(String d)
        {
            return 2;
        }
        public override int GetCerType()
        {
            return 1;
        }
        public override String GetDeviceNum()
        {
            return "";
        }
        /// <summary>
        /// Builds three fixed key/value pairs with the indexer, so a repeated key would keep only
        /// its last value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dir = new Dictionary<string, string>();
            dir[Strings.GetString2(122908)] = Strings.GetString2(122920);
            dir[Strings.GetString2(122932)] = Strings.GetString2(2357090);
            dir[Strings.GetString2(125756)] = Strings.GetString2(2359758);
            return dir;
        }
    }
}
