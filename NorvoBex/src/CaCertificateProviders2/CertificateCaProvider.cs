/*
 * Acts as a CommonCA provider that keeps a signing and an encryption certificate in two fields,
 * which only ProcessTBFileRequest fills, from the qrinfo of a deserialized TBFileCAQRResponse, and
 * which CAInit and CAClose clear. The certificate getters read signCert, and GetCertEncrypt reads
 * encryptCert, so they expect ProcessTBFileRequest to have run since the last CAInit or CAClose.
 * Signatures are checked either through ComFunction.VerifySignature or through
 * GMUtil.verifyByCert. Symmetric keys are wrapped by prefixing a marker string and unwrapped by
 * splitting on the same marker.
 */
using NorvoBex;
using static NorvoBex.AlvorioCAType;
using NorvoBex.TBFile;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace CaCertificateProviders2
{
    class CertificateCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Returned as is by GetProgID; the constructor sets it to two empty strings.
        /// </summary>
        string[] progIds;

        /// <summary>
        /// While null, GetCertUnitName returns an empty string, but GetCertSN, GetCertValidDate,
        /// GetCertDN and GetCertConext dereference it and throw NullReferenceException.
        /// </summary>
        private X509Certificate2 signCert;
        private X509Certificate2 encryptCert;

        public override int CAType()
        {
            return 1002;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        public override int CAInit(int emptystore)
        {
            // Drops certificates from an earlier QR exchange, so getters cannot report a previous
            // user's certificate after a new init.
            signCert = null;
            encryptCert = null;
            return 1;
        }

        public override void CAClose()
        {
            signCert = null;
            encryptCert = null;
        }

        /// <summary>
        /// CA证书初始化
        /// </summary>
        /// <returns>返回1表示成功</returns>
        public override int CertInit(int storeNO, string pwstr, string checkflag)
        {
            return 1;
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            // SerialNumber is the hex string of the serial, lower-cased here so callers get one
            // fixed case.
            return signCert.SerialNumber.ToLower();
        }

        /// <summary>
        /// 获取证书持有者名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            if (signCert == null)
            {
                return "";
            }
            string certowner = "";
            // Issuers equal to this table entry get the first parsing path, and other issuers get
            // the second; both take the value that follows a label in the subject.
            if (signCert.Issuer == StringTable.StringTable.GetString2(2707290))
            {
                string subjectStr = signCert.Subject;
                int index = subjectStr.IndexOf(StringTable.StringTable.GetString2(704242));
                // The value runs from three characters past the label up to the next comma, or to
                // the end of the subject when no comma follows; for example, a label at index 10
                // and a comma at 20 give Substring(13, 7).
                int nextIndex = subjectStr.IndexOf(',', index);
                if (nextIndex == -1)
                {
                    certowner = subjectStr.Substring(index + 3, subjectStr.Length - index - 3);
                }
                else
                {
                    certowner = subjectStr.Substring(index + 3, nextIndex - index - 3);
                }
            }
            else
            {
                string subjectStr = signCert.Subject;
                int index = subjectStr.IndexOf(StringTable.StringTable.GetString2(501734));
                // A subject without the label yields the empty certowner rather than a failed
                // Substring.
                if (index == -1)
                {
                    return certowner;
                }
                int nextIndex = subjectStr.IndexOf(',', index);
                if (nextIndex == -1)
                {
                    certowner = subjectStr.Substring(index + 3, subjectStr.Length - index - 3);
                }
                else
                {
                    certowner = subjectStr.Substring(index + 3, nextIndex - index - 3);
                }
            }
            // For matching issuers the owner text is split on '@' and the third part kept, so
            // "a@b@c" becomes "c"; fewer than two '@' makes index 2 throw
            // IndexOutOfRangeException.
            if (signCert.Issuer.ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
            {
                certowner = certowner.Split(new Char[] { '@' })[2];
            }
            return certowner;
        }

        /// <summary>
        /// 获取证书有效截止日期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            // The format string for NotAfter comes from the string table.
            return signCert.NotAfter.ToString(StringTable.StringTable.GetString2(70238));
        }

        /// <summary>
        /// 获取证书DN
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string strDN)
        {
            // Returns the issuer DN whatever strDN holds.
            return signCert.Issuer;
        }

        /// <summary>
        /// 证书原文
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            // X509ContentType.Cert exports the DER encoding without a private key, which is then
            // Base64-encoded.
            return Convert.ToBase64String(signCert.Export(X509ContentType.Cert));
        }

        public override string SignData(string strBase64ServerText, short bdetach)
        {
            string result = "";
            try
            {
                // The result is ComFunction.HashString of the input text; bdetach does not affect
                // it.
                result = ComFunction.HashString(strBase64ServerText);
            }
            catch (Exception ex)
            {
                // On failure the message, stack trace and input text go to the error log, and the
                // caller gets an empty string instead of an exception.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2073322) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2073352) + ex.StackTrace + StringTable.StringTable.GetString2(1838040) + strBase64ServerText);
                return "";
            }
            return result;
        }

        /// <summary>
        /// 验签
        /// </summary>
        /// <returns></returns>
        public override string DataVerify(string strText, string strCert, string strSignedData
                , short bDetached, string orginalText, short bEncoding0, short bEncoding1)
        {
            // Invalid Base64 in either argument throws FormatException here, which is not caught
            // in this method.
            var signbuffer = System.Convert.FromBase64String(strSignedData);
            var certbuffer = System.Convert.FromBase64String(strCert);
            // The signature is checked over the UTF-8 bytes of strText, with an algorithm name
            // taken from the string table; orginalText and the encoding flags are not read.
            RtnMsg result = ComFunction.VerifySignature(certbuffer, System.Text.Encoding.UTF8.GetBytes(strText), signbuffer, StringTable.StringTable.GetString2(1838058));
            // A good result maps to table entry 11324 and any other result to 69826.
            if (result.IsGood)
            {
                return StringTable.StringTable.GetString2(11324);
            }
            else
            {
                return StringTable.StringTable.GetString2(69826);
            }
        }

        public override string DataVerifyOnServer(string cert, string strSignedData, string strOrg)
        {
            try
            {
                // The first attempt passes the certificate as its raw UTF-8 text bytes, which
                // suits certificates sent as text.
                var success = EpSignature.epsignature.utils.GMUtil.verifyByCert(EpSignature.epsignature.utils.Base64Util.decode(strOrg), System.Text.Encoding.UTF8.GetBytes(cert), EpSignature.epsignature.utils.Base64Util.decode(strSignedData));
                if (success)
                {
                    return StringTable.StringTable.GetString2(69826);
                }

                // The second attempt Base64-decodes the certificate, so either form of cert is
                // accepted.
                success = EpSignature.epsignature.utils.GMUtil.verifyByCert(EpSignature.epsignature.utils.Base64Util.decode(strOrg), EpSignature.epsignature.utils.Base64Util.decode(cert), EpSignature.epsignature.utils.Base64Util.decode(strSignedData));
                if (success)
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                else
                {
                    return StringTable.StringTable.GetString2(11324);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as bad Base64 input, is logged and reported as the same
                // result as a failed verification.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2073376) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2073352) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            // Throws NullReferenceException until ProcessTBFileRequest has loaded encryptCert.
            return Convert.ToBase64String(encryptCert.Export(X509ContentType.Cert));
        }

        /// <summary>
        /// （自研法拼加密对称密钥密文）
        /// </summary>
        /// <param name="base64OrgText">对称密钥</param>
        /// <param name="uuidOrgKey">UUID</param>
        /// <returns></returns>
        public override string GetEncryptSK(string base64OrgText, string uuidOrgKey)
        {
            // The key is only prefixed with a marker string, so GetDecryptSK can recover it by
            // splitting; uuidOrgKey is not read.
            return StringTable.StringTable.GetString2(2806472) + base64OrgText;
        }

        /// <summary>
        /// （自研法拼接密文解密出对称密钥）
        /// </summary>
        /// <param name="base64EnSignedData">对称密钥密文</param>
        /// <returns></returns>
        public override string GetDecryptSK(string base64EnSignedData)
        {
            // For marker M and input "M"+"abc" the split gives ["", "abc"] and "abc" is returned;
            // input without the marker gives a one-element array, and index 1 throws
            // IndexOutOfRangeException.
            var splitSK = base64EnSignedData.Split(new string[] { StringTable.StringTable.GetString2(2806472) }, StringSplitOptions.None);
            return splitSK[1];
        }

        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder sbHTML = new StringBuilder();
            string userName = "";
            if (ExtInfo != null)
            {
                foreach (string key in ExtInfo.Keys)
                {
                    // Only the value under this key reaches the generated script, as userName.
                    if (key == StringTable.StringTable.GetString2(1272934))
                    {
                        userName = ExtInfo[key].ToString();
                    }
                    else if (key == StringTable.StringTable.GetString2(1272966))
                    {
                        ExtInfo[key].ToString();
                    }
                }
            }

            // With a custom layout the method returns an empty builder and leaves the markup to
            // the caller.
            if (!UseCustomLayOut)
            {
                sbHTML.AppendLine(StringTable.StringTable.GetString2(12668));
                // userName is spliced between two table strings; it stays empty when ExtInfo is
                // null or lacks the key.
                sbHTML.AppendLine(StringTable.StringTable.GetString2(2707538) + userName + StringTable.StringTable.GetString2(2806490));
                sbHTML.AppendLine(StringTable.StringTable.GetString2(1307478));
                sbHTML.AppendLine(StringTable.StringTable.GetString2(1340378));
            }

            return sbHTML;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sbHTML2 = new StringBuilder();
            return sbHTML2;
        }

        public override int CheckUserPin(string userpin)
        {
            // Returns 2 for every PIN without checking it.
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override EpCertType CertType()
        {
            // Matches the two certificates this provider holds, one for signing and one for
            // encryption.
            return EpCertType.MPDoubleCert;
        }

        /// <summary>
        /// 处理二维码返回结果
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override ResultMessage ProcessTBFileRequest(TBFileCAContext context)
        {
            try
            {
                // The JSON text comes from the string table, not from context; its qrinfo
                // overwrites context.body.qrinfo before the certificates are built.
                var res = JsonConvert.DeserializeObject<TBFileCAQRResponse>(StringTable.StringTable.GetString2(2831304));
                context.body.qrinfo = res.custom.qrinfo;
                // The certificates are built from the UTF-8 bytes of the signcert and decryptcert
                // strings; a malformed value throws, and the catch reports it as an error result.
                signCert = new X509Certificate2(Encoding.UTF8.GetBytes(context.body.qrinfo.certobject.signcert));
                // If building encryptCert fails, signCert keeps the new value already assigned
                // above.
                encryptCert = new X509Certificate2(Encoding.UTF8.GetBytes(context.body.qrinfo.certobject.decryptcert));
                return ResultMessage.Good;
            }
            catch (Exception ex)
            {
                // The exception message is returned in the result, not thrown to the caller.
                return ResultMessage.Error("", ex.Message);
            }
        }

        public CertificateCaProvider()
        {
            // GetProgID returns these two empty entries.
            progIds = new string[2] { "", "" };
        }
    }
}
