/*
 * Wraps a COM certificate library so the host can read, sign with, verify against, seal to and
 * open with certificates held on a key, all through the CommonCA overrides. CAInit creates a COM
 * object that only GetUserPin uses, to read a PIN and a status code. CertInit then fills the
 * signCert and encryptCert fields. For each, it takes the single matching certificate, or
 * otherwise asks the user to pick one. The query methods only read those fields, so before
 * CertInit they log the error and return "". SignData, GetDecryptSK and the key branch of
 * GetEncryptSK reload their certificate on every call and overwrite the fields. CheckUserPin and
 * GetDeviceNum create their own COM or ActiveX objects per call and share no state with the rest.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using NetONEX;
using System.IO;
using System.Runtime.InteropServices;
using static NorvoBex.CABase;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Management;
using Microsoft.Win32;


namespace CertificateProvider5
{
    /// <summary>
    /// Marked Obsolete without the error flag, so code that references this class still builds; the
    /// message string is kept as it stands.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// GetProgID returns this array as it is; it holds two empty strings and nothing here
        /// changes it.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Signing certificate, which every certificate query and SignData read.
        /// LoadSignCertificate fills it and CAClose clears it.
        /// </summary>
        CertificateX signCert;
        /// <summary>
        /// Certificate for sealing and opening. It is filled by LoadEncryptCertificate and replaced
        /// again by GetEncryptSK's key branch and by GetDecryptSK.
        /// </summary>
        CertificateX encryptCert;
        /// <summary>
        /// Each method that needs base64 work replaces this with a new instance, so no encoding
        /// state carries over between calls.
        /// </summary>
        Base64XClass base64;
        /// <summary>
        /// Late-bound COM object created by CAInit. GetUserPin calls it by name, so GetUserPin
        /// throws until CAInit has succeeded.
        /// </summary>
        object pinComObject;
        /// <summary>
        /// Last PIN obtained. It starts as "" and every GetUserPin call overwrites it, including
        /// with "" on the error path.
        /// </summary>
        string userPin;

        /// <summary>
        /// Nothing is created here; the COM object and both certificates stay null until CAInit and
        /// CertInit run.
        /// </summary>
        public CaCertificateProvider3()
        {
            progIds = new string[] { "", "" };
            userPin = "";
        }

        public override int CAType()
        {
            // Constant type code for this provider; nothing else in this class reads it.
            return 108;
        }
        public string GetUserPin()
        {
            // Both COM calls go through reflection with no try block here, so a failure reaches
            // the caller; SignData and GetDecryptSK catch it and return "".
            userPin = pinComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1044512), System.Reflection.BindingFlags.InvokeMethod, null, pinComObject, new object[] { }).ToString();
            string getcode = pinComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1044540), System.Reflection.BindingFlags.InvokeMethod, null, pinComObject, new object[] { }).ToString();

            // Three outcomes. If the status matches the first code and the COM object gave an
            // empty PIN, a dialog asks the user. If it matches the second code, a message is shown
            // and "" is returned. In every other case the PIN read from the object is returned
            // unchanged.
            if (getcode == StringTable.StringTable.GetString2(81660) && "" == userPin)
            {
                PinDialogs.PinDialog tempf = new PinDialogs.PinDialog();
                // ShowDialog blocks until the dialog closes, so GetPin reads whatever was entered
                // at that point.
                tempf.ShowDialog();
                userPin = tempf.GetPin();
                return userPin;
            }
            else if (getcode == StringTable.StringTable.GetString2(1044572))
            {
                ShowLog(StringTable.StringTable.GetString2(1044580));
                return "";
            }
            return userPin;
        }
        public override string[] GetProgID()
        {
            return progIds;
        }
        public void LoadSignCertificate()
        {
            // Filters on key usage 32, crypto interface 3 and an issuer substring; the same issuer
            // string is used by every certificate lookup in this class.
            CertificateCollectionXClass certs = new CertificateCollectionXClass();
            certs.CF_KeyUsage = 32;
            certs.CryptoInterface = 3;
            certs.CF_Issuer_Contains = StringTable.StringTable.GetString2(1044624);
            // Exactly one match is taken directly. Zero or several matches go to the selection
            // dialog, and Quiet is set to 1 only on that path.
            if (certs.Load() == 1)
            {
                signCert = certs.GetAt(0);
            }
            else
            {
                signCert = certs.SelectCertificateDialog();
                signCert.Quiet = 1;

            }
        }
        /// <summary>
        /// Same selection as LoadSignCertificate; only the key-usage filter and the field written
        /// differ.
        /// </summary>
        public void LoadEncryptCertificate()
        {
            CertificateCollectionXClass certs = new CertificateCollectionXClass();
            certs.CF_KeyUsage = 16; //加密证书
            certs.CryptoInterface = 3;
            certs.CF_Issuer_Contains = StringTable.StringTable.GetString2(1044624);
            if (certs.Load() == 1)
            {
                encryptCert = certs.GetAt(0);
            }
            else
            {
                encryptCert = certs.SelectCertificateDialog();
                encryptCert.Quiet = 1;
            }
        }
        /// <summary>
        /// icFlag is not read. Only the PIN COM object is created here; certificates come later
        /// from CertInit. Returns 1 on success, or logs and returns 0 when creating the COM
        /// instance throws.
        /// </summary>
        public override int CAInit(int icFlag)
        {
            try
            {
                Type objType;
                objType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1044632)));
                pinComObject = Activator.CreateInstance(objType);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1044708) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// pinComObject is not cleared, so GetUserPin still has its COM object after CAClose.
        /// </summary>
        public override void CAClose()
        {
            signCert = null;
            encryptCert = null;
            base64 = null;
        }

        /// <summary>
        /// icMode, csP12Path and csPin are not read. Each certificate is loaded only while its
        /// field is null, so repeated calls keep the earlier choice and show no dialog again.
        /// Returns 0 if either load throws.
        /// </summary>
        public override int CertInit(int icMode, string csP12Path, string csPin)
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCertificate();
                }
                if (encryptCert == null)
                {
                    LoadEncryptCertificate();
                }
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1044768) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // If CertInit has not run, signCert is null; the exception is caught, logged, and
                // "" is returned.
                return signCert.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1044800) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Slices the Subject: it starts at the first marker, skips two characters and
                // stops at the second marker found from there. For example, if the slice from the
                // first marker is "ABxyz," with the second marker at index 5, the result is "xyz".
                // If either marker is missing, IndexOf gives -1, Substring throws, and the method
                // logs and returns "".
                int fisrti = signCert.Subject.IndexOf(StringTable.StringTable.GetString2(293116));
                string fidna = signCert.Subject.Substring(fisrti);
                int sexti = fidna.IndexOf(StringTable.StringTable.GetString2(81702));
                string ajer = fidna.Substring(2, sexti - 2);
                return ajer;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1044836) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // The library's NotAfterSystemTime string is returned unchanged; no parsing or
                // formatting happens here.
                return signCert.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1044874) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// enOrCN is not read; the result is always the signing certificate's Issuer.
        /// </summary>
        public override string GetCertDN(string enOrCN)
        {
            try
            {
                return signCert.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1044914) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the signing certificate's Content as the library gives it.
                return signCert.Content;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1044954) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// shType is not read.
        /// </summary>
        public override string SignData(string sdSeal1, short shType)
        {
            try
            {
                // Reloads even when CertInit already set signCert, so the field is replaced on
                // every call and the dialog can appear again when one certificate does not match
                // exactly.
                LoadSignCertificate();
                // No PIN is fetched when the algorithm equals the marker string. For any other
                // algorithm, the PIN is obtained and assigned to UserPIN before PKCS1String signs.
                if (signCert.Algorithm != StringTable.StringTable.GetString2(94812))
                {
                    userPin = GetUserPin();
                    signCert.UserPIN = userPin;
                }

                return signCert.PKCS1String(sdSeal1).ToString();
            }
            catch (Exception ex)
            {
                // The input text is appended to the error log along with the exception.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1044996) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + sdSeal1);
                return "";
            }
        }

        /// <summary>
        /// The verifying certificate is built from sOriginalData in a local variable, and signCert,
        /// the certificate loaded from the key, is left alone. The signed message is base64-encoded
        /// before the check, and only a PKCS1Verify
        /// result of 0 maps to the first result string. Any other result, and any exception, maps
        /// to the second.
        /// </summary>
        public override string DataVerify(string sdSignedMessage, string sOriginalData, string sCertStr, short icType, string sKey, short keyType, short isBolen)
        {
            try
            {
                // sCertStr is passed as PKCS1Verify's first argument; icType, sKey, keyType and
                // isBolen are not read.
                NetONEX.CertificateCollectionXClass certs = new CertificateCollectionXClass();
                CertificateX verifyCert = certs.CreateCertificateBase64(sOriginalData);
                base64 = new Base64XClass();

                if (verifyCert.PKCS1Verify(sCertStr, base64.EncodeString(sdSignedMessage)) == 0)
                    return StringTable.StringTable.GetString2(11324);
                else
                    return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                // All three string inputs are written to the error log.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1045022) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + sdSignedMessage + StringTable.StringTable.GetString2(94774) + sOriginalData + StringTable.StringTable.GetString2(94796) + sCertStr);
                return StringTable.StringTable.GetString2(69826);
            }
        }
        /// <summary>
        /// None of the arguments is read; the try body always returns the same string that
        /// DataVerify returns for a failed check.
        /// </summary>
        public override string DataVerifyOnServer(string sdSignedMessage, string sOriginalData, string sCertStr)
        {
            try
            {
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1045048) + ex.ToString() + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1045090) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        /// Reads encryptCert as last set by CertInit, GetEncryptSK's key branch or GetDecryptSK;
        /// while it is null, the error is logged and "" is returned.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return encryptCert.Content;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1045120) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The plain text is base64-encoded before sealing, and GetDecryptSK decodes after opening,
        /// so the two methods must stay paired. The file branch seals with a local certificate,
        /// the other loads the encryptCert field. Any failure returns "" and logs it.
        /// </summary>
        public override string GetEncryptSK(string originalText, string certPath)
        {
            // Each branch returns "" on its own failure, so strEnc is returned only after a seal
            // has run.
            string strEnc = "";
            // An existing file at certPath selects the file branch. Any other value, including
            // null or "" (for which File.Exists is false), uses the certificate on the key.
            if (File.Exists(certPath))
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(1045162));
                    string certText = File.ReadAllText(certPath);
                    // Removes four fixed substrings from the file text before it is parsed as
                    // base64 certificate content.
                    certText = certText.Replace(StringTable.StringTable.GetString2(82702), "");
                    certText = certText.Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(80340), "");
                    certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                    base64 = new Base64XClass();
                    NetONEX.CertificateCollectionXClass certs = new CertificateCollectionXClass();
                    // The certificate parsed from the file stays local; neither certificate field
                    // is changed in this branch.
                    CertificateX fileCert = certs.CreateCertificateBase64(certText);
                    strEnc = fileCert.EnvSeal(base64.EncodeString(originalText));
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1045194) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(1045228));


                    // Repeats LoadEncryptCertificate's selection inline and writes encryptCert, so
                    // a later GetCertEncrypt returns this certificate. No PIN is fetched, since
                    // sealing uses only the public certificate.
                    NetONEX.CertificateCollectionXClass certs = new CertificateCollectionXClass();
                    base64 = new Base64XClass();
                    certs.CF_KeyUsage = 16; //加密证书
                    certs.CryptoInterface = 3;
                    certs.CF_Issuer_Contains = StringTable.StringTable.GetString2(1044624);
                    if (certs.Load() == 1)
                    {
                        encryptCert = certs.GetAt(0);
                    }
                    else
                    {
                        encryptCert = certs.SelectCertificateDialog();
                        encryptCert.Quiet = 1;
                    }

                    CertificateX cxzsxData = encryptCert;
                    // Seals the base64 form of the text, the form that GetDecryptSK decodes after
                    // opening.
                    strEnc = cxzsxData.EnvSeal(base64.EncodeString(originalText));
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1045260) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace);
                    return "";
                }
            }

            return strEnc;
        }

        public override string GetDecryptSK(string encodeText)
        {

            try
            {
                // Reloads encryptCert on every call, like SignData does for signCert, so the
                // dialog may appear again.
                NetONEX.CertificateCollectionXClass certs = new CertificateCollectionXClass();
                base64 = new Base64XClass();
                certs.CF_KeyUsage = 16; //加密证书
                certs.CryptoInterface = 3;
                certs.CF_Issuer_Contains = StringTable.StringTable.GetString2(1044624);
                if (certs.Load() == 1)
                {
                    encryptCert = certs.GetAt(0);
                }
                else
                {
                    encryptCert = certs.SelectCertificateDialog();
                    encryptCert.Quiet = 1;
                }

                // Same PIN rule as SignData: the PIN is set only when the algorithm differs from
                // the marker string, and it must be set before EnvOpen runs.
                if (encryptCert.Algorithm != StringTable.StringTable.GetString2(94812))
                {
                    userPin = GetUserPin();
                    encryptCert.UserPIN = userPin;
                }

                string fatText = encryptCert.EnvOpen(encodeText);

                // Decoding reverses the encoding GetEncryptSK applies before sealing.
                return base64.DecodeString(fatText);

            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1045294) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder; nothing is appended.
            return new StringBuilder();
        }
        public override StringBuilder EpClientJS()
        {
            // Appends 22 fixed table strings, one per line, in this order; the result is just
            // their concatenation.
            StringBuilder strInstall = new StringBuilder();
            strInstall.AppendLine(StringTable.StringTable.GetString2(1045324));
            strInstall.AppendLine(StringTable.StringTable.GetString2(958872));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1045540));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1046308));
            strInstall.AppendLine(StringTable.StringTable.GetString2(960152));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1047078));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1047630));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1047978));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1048660));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1048994));
            strInstall.AppendLine(StringTable.StringTable.GetString2(327186));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1049336));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1049804));
            strInstall.AppendLine(StringTable.StringTable.GetString2(982308));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1050214));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1050772));
            strInstall.AppendLine(StringTable.StringTable.GetString2(963928));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1051312));
            strInstall.AppendLine(StringTable.StringTable.GetString2(965444));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1052318));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1052800));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1053224));
            return strInstall;
        }

        public override StringBuilder EpClientObj()
        {
            // Appends three fixed table strings, one per line.
            StringBuilder strInstall = new StringBuilder();
            strInstall.AppendLine(StringTable.StringTable.GetString2(973066));
            strInstall.AppendLine(StringTable.StringTable.GetString2(332520));
            strInstall.AppendLine(StringTable.StringTable.GetString2(1054750));
            return strInstall;
        }

        public override string EpClientAxdName()
        {
            // Returns the issuer filter string that every certificate lookup in this class uses.
            return StringTable.StringTable.GetString2(1044624);
        }

        public override string ZhengShuType()
        {
            // Returns a fixed table string.
            return StringTable.StringTable.GetString2(69820);
        }

        public override int CheckUserPin(string sPin)
        {
            // Creating the COM object happens outside the try, so a failure here reaches the
            // caller instead of returning 2. Results are 1 for a passing PIN, 0 for no certificate
            // or a failing PIN, and 2 for any other exception.
            Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(691944)));
            Object DynAPIControl3Class = Activator.CreateInstance(type);

            Object jj = null;
            Object BuildCertListobj = null;
            Object KeyHandleobj = null;
            int BuildListRet = 0;
            try
            {

                // Builds a certificate list through late-bound calls. It sets three properties
                // (32, 2 and the issuer filter), then reads the list count; a count below 1
                // returns 0.
                BuildCertListobj = DynAPIControl3Class.GetType().InvokeMember(StringTable.StringTable.GetString2(692112), System.Reflection.BindingFlags.InvokeMethod, null, DynAPIControl3Class, new Object[] { });//创建ActiveX对象实例
                BuildCertListobj.GetType().InvokeMember(StringTable.StringTable.GetString2(692188), System.Reflection.BindingFlags.SetProperty, null, BuildCertListobj, new Object[] { 32 });

                BuildCertListobj.GetType().InvokeMember(StringTable.StringTable.GetString2(1054968), System.Reflection.BindingFlags.SetProperty, null, BuildCertListobj, new Object[] { 2 });

                BuildCertListobj.GetType().InvokeMember(StringTable.StringTable.GetString2(692250), System.Reflection.BindingFlags.SetProperty, null, BuildCertListobj, new Object[] { StringTable.StringTable.GetString2(1044624) });

                BuildListRet = Convert.ToInt32(BuildCertListobj.GetType().InvokeMember(StringTable.StringTable.GetString2(692408), System.Reflection.BindingFlags.InvokeMethod, null, BuildCertListobj, new Object[] { }).ToString());
                if (BuildListRet < 1)
                {
                    return 0;
                }

                // A single certificate is taken at index 0; with more than one, a selection method
                // is called instead.
                if (BuildListRet == 1) //只有一张证书
                {
                    jj = BuildCertListobj.GetType().InvokeMember(StringTable.StringTable.GetString2(692482), System.Reflection.BindingFlags.InvokeMethod, null, BuildCertListobj, new Object[] { 0 });
                }
                else //多张证书，弹出选择界面
                {

                    jj = BuildCertListobj.GetType().InvokeMember(StringTable.StringTable.GetString2(1054978), System.Reflection.BindingFlags.InvokeMethod, null, BuildCertListobj, new Object[] { });
                }

                // Sets a property to 1, then checks sPin. An exception from the check returns 0
                // without logging.
                jj.GetType().InvokeMember(StringTable.StringTable.GetString2(692222), System.Reflection.BindingFlags.SetProperty, null, jj, new Object[] { 1 });
                int tm = 0;
                try
                {
                    tm = Convert.ToInt32(jj.GetType().InvokeMember(StringTable.StringTable.GetString2(9940), System.Reflection.BindingFlags.InvokeMethod, null, jj, new Object[] { sPin }).ToString());
                }
                catch (Exception)
                {
                    return 0;
                }

                // This property is compared with the same marker that SignData checks the
                // algorithm against.
                string ss = jj.GetType().InvokeMember(StringTable.StringTable.GetString2(1055028), System.Reflection.BindingFlags.GetProperty, null, jj, new Object[] { }).ToString();

                // Marker and non-marker cases both return 0 for tm == -1 and for tm > 0, so the
                // property doesn't change the result. Only tm == 0 or tm below -1 reaches 1. For
                // example, tm = 3 gives 0 and tm = 0 gives 1.
                if (ss == StringTable.StringTable.GetString2(94812) && tm == -1)
                {
                    return 0;
                }
                else if (ss == StringTable.StringTable.GetString2(94812) && tm > 0)
                {
                    return 0;
                }

                if (ss != StringTable.StringTable.GetString2(94812) && tm == -1)
                {
                    return 0;
                }
                else if (ss != StringTable.StringTable.GetString2(94812) && tm > 0)
                {
                    return 0;
                }

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1055050) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace);
                return 2;
            }
            finally
            {
                // These lines only drop the local references.
                jj = null;
                BuildCertListobj = null;
                DynAPIControl3Class = null;
            }
        }
        public override string GetDeviceNum()
        {
            //设备序列号
            AxHWNJPOSTILLib.AxHWNJPostil hwnjpostil1 = new AxHWNJPOSTILLib.AxHWNJPostil();
            // BeginInit and EndInit bracket the ActiveX setup; EndInit runs only after the control
            // has been placed on a new, unshown Form.
            hwnjpostil1.BeginInit();
            try
            {
                Form aForm = new Form();
                aForm.Controls.Add(hwnjpostil1);
                hwnjpostil1.EndInit();
                // Reads a value by a fixed table key, then disposes the control before returning
                // it; any failure is logged and "" is returned.
                string value = hwnjpostil1.GetValue(StringTable.StringTable.GetString2(332896));

                hwnjpostil1.Dispose();
                return value;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1055084) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1044740) + ex.StackTrace);
                return "";
            }
            finally
            {
                hwnjpostil1 = null;
            }
        }

        public override int GetCerType()
        {
            // Constant certificate type code.
            return 1;
        }
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds three fixed key/value pairs. Dictionary.Add throws on a duplicate key, so the
            // three keys must stay distinct.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920)); dic.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1055124));
            dic.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1058296));
            return dic;

        }
        public override int CheckPinLevel()
        {
            // Constant PIN level.
            return 2;
        }
    }
}
