/*
 * Adapts a certificate-device PKI library to the NorvoBex.CommonCA contract. It mounts the device
 * certificates, picks a signing certificate and a matching encryption certificate from a store,
 * and then answers certificate queries, signs, verifies, envelopes and opens data with them.
 * Loading is lazy: most public methods read the configured name, call LoadCertificates when the
 * cached certificate field is null, and then read one numbered info field or run one crypto call.
 * The four certificate fields are the only shared state, and CAClose clears them so the next call
 * reloads. Most failures are logged and returned as an empty string, 0 or a fixed result string
 * instead of being thrown.
 */
using CaContracts;
using NorvoBex;
using NorvoBex.PELTAVIA;
using log4net;
using NetcaPkiLib;
using NETCA;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;

namespace CertificateAuthority.Plugin
{
    /// <summary>
    /// Holds each certificate in two forms: the Netca.Pki object found by store selection, and a
    /// NetcaPkiLib object rebuilt from its encoding, which is the form the NetcaPKI helper calls
    /// take.
    /// </summary>
    class CertificateAuthorityProvider2 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Returned as the same array instance by GetProgID; the constructor fills it with two
        /// empty strings.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Null until LoadCertificates gets this far and again after CAClose; most methods test it
        /// to decide whether to load first.
        /// </summary>
        private NetcaPkiLib.Certificate signCert;
        /// <summary>
        /// Tested instead of signCert by GetCertEncrypt and by the local branch of GetEncryptSK.
        /// </summary>
        private NetcaPkiLib.Certificate encryptCert;
        /// <summary>
        /// Selection results kept beside the converted copies; after loading, only CAClose touches
        /// them.
        /// </summary>
        private Netca.Pki.Certificate pkiSignCert;
        private Netca.Pki.Certificate pkiEncryptCert;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CertificateAuthorityProvider2()
        {
            progIds = new string[] { "", "" };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code reported to the host; nothing else in this class reads it.
            return 0x121;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Gives back the field's own array, so a caller that writes into it changes what later
            // calls return.
            return progIds;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            // Does no work and always reports success with 1; certificate loading is deferred to
            // CertInit or to the first method that needs a certificate.
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1397624) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1397654) + ex.StackTrace);
                return 0;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Clearing the converted certificates is what makes the next getter, signer or
            // CertInit call run LoadCertificates again.
            signCert = null;
            encryptCert = null;

            pkiSignCert = null;
            pkiEncryptCert = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LoadCertificates(string pin)
        {
            // The order matters: the device certificates are unmounted and remounted with the pin
            // before the store is searched, and the encryption filter is built from the signing
            // certificate, so the encryption certificate can only be found after the signing one.
            try
            {
                //连接并打开证书机构
                NetcaYSTInterop.UnMountCloudKey();
                // Short 10 ms pauses separate the unmount, mount and store search.
                Thread.Sleep(10);
                NetcaYSTInterop.MountAllYSTCerts(pin);
                
                Thread.Sleep(10);

                string storeName = StringTable.StringTable.GetString2(68870);
                string signFilter = StringTable.StringTable.GetString2(1397680);
                // 读取证书
                pkiSignCert = Netca.Pki.Certificate.SelectCert(storeName, signFilter);

                if (pkiSignCert == null)
                {
                    // Returning here leaves signCert and encryptCert untouched, so after an
                    // earlier successful load the old converted certificates stay cached while
                    // pkiSignCert is now null.
                    return false;
                }
                // Converts the selected certificate through its encoding into the NetcaPkiLib type
                // that the NetcaPKI helpers accept.
                signCert = NetcaPKI.getX509Certificate(pkiSignCert.Encode(3).ToString());

                // Info field 13 of the signing certificate is placed between two fixed pieces to
                // form the encryption filter, tying the encryption certificate to the signing one.
                string certInfo = NetcaPKI.getX509CertificateInfo(signCert, 13);
                string encryptFilter = StringTable.StringTable.GetString2(1397800) + certInfo + StringTable.StringTable.GetString2(1397810);

                pkiEncryptCert = Netca.Pki.Certificate.SelectCert(storeName, encryptFilter);

                if (pkiEncryptCert == null)
                {
                    // signCert is already set at this point, so methods that only test signCert
                    // will not retry loading even though no encryption certificate was found.
                    return false;
                }
                encryptCert = NetcaPKI.getX509Certificate(pkiEncryptCert.Encode(3).ToString());
                return true;
            }
            catch (Exception)
            {
                // Any exception, including one from mounting, is reported only as false; fields
                // assigned before the throw keep their new values.
                return false;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetConfiguredCertName()
        {
            // Reads an appSettings entry; a missing key and an empty value are treated alike and
            // replaced by a fixed default.
            string certName = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1397932)];
            if (string.IsNullOrEmpty(certName))
            {
                certName = StringTable.StringTable.GetString2(1397956);
            }
            return certName;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string f, string g)
        {
            // The configured name is what gets passed as the pin argument of LoadCertificates.
            string serialNumber = GetConfiguredCertName();
            try
            {
                // Loads only when no signing certificate is cached; if one is, it returns 1
                // without checking encryptCert.
                if (signCert == null)
                {
                    if (!LoadCertificates(serialNumber))
                    {
                        return 0;
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1397986) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1397654) + ex.StackTrace);
                return 0;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // The result of LoadCertificates is not checked here; if loading fails, the
                // outcome rests on how the info call handles the unchanged field, and any
                // exception is logged and mapped to an empty string.
                string serialNumber = GetConfiguredCertName();
                if (signCert == null)
                {
                    LoadCertificates(serialNumber);
                }
                return NetcaPKI.getX509CertificateInfo(signCert, 2).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1398016) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1397654) + ex.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Same lazy-load pattern as GetCertSN, reading info field 11 of the signing
                // certificate.
                string serialNumber = GetConfiguredCertName();
                if (signCert == null)
                {
                    LoadCertificates(serialNumber);
                }
                return NetcaPKI.getX509CertificateInfo(signCert, 11).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1398050) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1397654) + ex.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // Same lazy-load pattern as GetCertSN, reading info field 6.
                string serialNumber = GetConfiguredCertName();
                if (signCert == null)
                {
                    LoadCertificates(serialNumber);
                }
                return NetcaPKI.getX509CertificateInfo(signCert, 6).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1398086) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1397654) + ex.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string S)
        {
            try
            {
                // Same lazy-load pattern, reading info field 4; the S argument does not affect the
                // result.
                string serialNumber = GetConfiguredCertName();
                if (signCert == null)
                {
                    LoadCertificates(serialNumber);
                }
                return NetcaPKI.getX509CertificateInfo(signCert, 4).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1398124) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1397654) + ex.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Same lazy-load pattern, reading info field 0, the field DataVerify also compares
                // against.
                string serialNumber = GetConfiguredCertName();
                if (signCert == null)
                {
                    LoadCertificates(serialNumber);
                }
                return NetcaPKI.getX509CertificateInfo(signCert, 0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1398162) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1397654) + ex.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string inData, short outType)
        {
            try
            {
                // Signs with the cached signing certificate, loading it first if needed; on
                // failure the input data is appended to the error log line and an empty string is
                // returned.
                string serialNumber = GetConfiguredCertName();
                if (signCert == null)
                {
                    LoadCertificates(serialNumber);
                }
                return NetcaPKI.signedDataByCertificate(signCert, inData, false, "").ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1398202) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1397654) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + inData);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string inData, string certData, string signature, short inType, string certData2, short inType1, short inType2)
        {
            try
            {
                // Removes the same two fixed substrings from both the data and the signature
                // before verification, so both reach the verifier in stripped form.
                inData = inData.Replace(StringTable.StringTable.GetString2(80340), "");
                inData = inData.Replace(StringTable.StringTable.GetString2(80346), "");
                signature = signature.Replace(StringTable.StringTable.GetString2(80340), "");
                signature = signature.Replace(StringTable.StringTable.GetString2(80346), "");

                // Success needs both a signer recovered from the signature and that signer's info
                // field 0 equal to certData once both pass through NormalizeCer; inType,
                // certData2, inType1 and inType2 are not read.
                NetcaPkiLib.Certificate signer = NetcaPKI.verifySignedData(inData, signature);
                if (signer != null && NormalizeCer(NetcaPKI.getX509CertificateInfo(signer, 0)) == NormalizeCer(certData))
                {
                    // Here entry 11324 is the match result, and 69826 is returned for a mismatch,
                    // a null signer or an exception.
                    return StringTable.StringTable.GetString2(11324);
                }

                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                // The error log line carries the stripped data, the certificate string and the
                // stripped signature.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1398226) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1397654) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + inData + StringTable.StringTable.GetString2(94774) + certData + StringTable.StringTable.GetString2(94796) + signature);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string inData, string certData, string signature)
        {
            try
            {
                inData = inData.Replace(StringTable.StringTable.GetString2(80340), "");
                inData = inData.Replace(StringTable.StringTable.GetString2(80346), "");
                signature = signature.Replace(StringTable.StringTable.GetString2(80340), "");
                signature = signature.Replace(StringTable.StringTable.GetString2(80346), "");

                NetcaPkiLib.Certificate signer = NetcaPKI.verifySignedData(inData, signature);
                // Same check as DataVerify, but the outcomes map the other way round: 69826 on
                // match, 11324 on mismatch and on exceptions, so callers of the two methods must
                // read the results differently.
                if (signer != null && NormalizeCer(NetcaPKI.getX509CertificateInfo(signer, 0)) == NormalizeCer(certData))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1398250) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1397654) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                string serialNumber = GetConfiguredCertName();
                // Tests encryptCert rather than signCert, so it also triggers a reload when an
                // earlier load found only the signing certificate.
                if (encryptCert == null)
                {
                    LoadCertificates(serialNumber);
                }
                return NetcaPKI.getX509CertificateInfo(encryptCert, 0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1398280) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1397654) + ex.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string certificate)
        {
            string P7Data;
            // A path to an existing file selects the recipient certificate read from that file;
            // any other value enciphers for this provider's own encryption certificate.
            if (File.Exists(certificate))
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(1398320));
                    // The file text has five fixed substrings removed before it is parsed as a
                    // certificate.
                    Certificate cert2 = NetcaPKI.getX509Certificate(File.ReadAllText(certificate).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "").Replace(StringTable.StringTable.GetString2(80340), "").Replace(StringTable.StringTable.GetString2(80346), ""));
                    byte[] dataBytes = NetcaPKI.convertByte(data);
                    // The data is converted to bytes and wrapped as enveloped data for the chosen
                    // certificate.
                    P7Data = NetcaPKI.envelopedData(cert2, dataBytes);
                }
                catch (Exception ex)
                {
                    // Failures in the file branch go to ShowLog and those in the local branch to
                    // WriteLog; both yield an empty string.
                    ShowLog(StringTable.StringTable.GetString2(1398350) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1398382) + ex.StackTrace);
                    P7Data = "";
                }
            }
            else
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(1398408));
                    string serialNumber = GetConfiguredCertName();
                    if (encryptCert == null)
                    {
                        LoadCertificates(serialNumber);
                    }
                    byte[] dataBytes1 = NetcaPKI.convertByte(data);
                    P7Data = NetcaPKI.envelopedData(encryptCert, dataBytes1);
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1398438) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1397654) + ex.StackTrace);
                    P7Data = "";
                }
            }
            return P7Data;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string data)
        {
            string serialNumber = GetConfiguredCertName();

            try
            {
                // Unlike the getters, this reloads on every call, unmounting and remounting the
                // device; the return value is ignored and the decrypt call itself takes no
                // certificate argument.
                LoadCertificates(serialNumber);
                return NetcaPKI.convertString(NetcaPKI.developedData(data));
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1398470) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1397654) + ex.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Returns a new builder of fixed script lines; only the second line varies, with the
            // configured name inserted between two fixed pieces.
            StringBuilder strLoad = new StringBuilder();
            string serialNumber = GetConfiguredCertName();

            //实例化控件
            strLoad.AppendLine(StringTable.StringTable.GetString2(1398498));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1398958) + serialNumber + StringTable.StringTable.GetString2(1399134));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1399186));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1399474));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1399754));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1400066));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1400446));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1400816));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1401182));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1401546));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1401864));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1402418));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1403152));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1403524));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1404870));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1406264));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1406896));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1407846));
            strLoad.AppendLine(StringTable.StringTable.GetString2(1408034));
            return strLoad;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // A new builder with one fixed line is returned on each call.
            StringBuilder strLoad = new StringBuilder();
            //实例化控件
            strLoad.AppendLine(StringTable.StringTable.GetString2(1408298));
            return strLoad;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // The path is built from HttpContext.Current, which is null outside an ASP.NET
            // request, so this method can only be used while handling one; both emitted lines
            // share the same fixed prefix and path.
            StringBuilder strLoad = new StringBuilder();
            //使用本地路径可兼容任何接口形式引用文本
            string path = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            //引用客户端公用接口
            strLoad.AppendLine(StringTable.StringTable.GetString2(188918) + path + StringTable.StringTable.GetString2(1408524));
            //引用本接口
            strLoad.AppendLine(StringTable.StringTable.GetString2(188918) + path + StringTable.StringTable.GetString2(603810));
            return strLoad;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // Returns the fixed code 2 without examining the pin.
            return 0x2;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                // Same lazy-load pattern, reading info field 9; unlike the other getters, errors
                // here go to ShowLog rather than WriteLog.
                string serialNumber = GetConfiguredCertName();
                if (signCert == null)
                {
                    LoadCertificates(serialNumber);
                }
                return NetcaPKI.getX509CertificateInfo(signCert, 9).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1408604) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1397654) + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Fixed certificate type value; no other method reads it.
            return 1;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {

            // Three fixed key/value pairs are built fresh on each call; Dictionary.Add would throw
            // if two of the keys were equal.
            Dictionary<string, string> strDic = new Dictionary<string, string>();
            strDic.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            strDic.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1097792));
            strDic.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1408642));
            return strDic;
        }
    }
}
