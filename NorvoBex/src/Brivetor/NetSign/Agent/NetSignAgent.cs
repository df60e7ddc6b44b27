using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Brivetor.NetSign.Agent
{

    /// <summary>
    /// Static facade that builds one NSMessage per call and sends it to the server configured by
    /// Initialize; every request method needs Initialize to have run first, because execute reads
    /// cp.ip and cp.port.
    /// </summary>
    internal class NetSignAgent
    {
        private const String version = "NetSignAgent.NET V5.2.25.6 Build:201012061400";
        internal static ConnectionParameter cp;
        private static bool setPara = false;
        public static string GetVersion()
        {
            return NetSignAgent.version;
        }

        /// <summary>
        /// Copies the parameters, so later changes to cp1 do not affect cp. Calling this again
        /// replaces cp and the pool limit, but the resources file is written only on the first
        /// call.
        /// </summary>
        public static void Initialize(ConnectionParameter cp1)
        {
            cp = new ConnectionParameter(cp1);
            ConnectionPool.SetMaxConnections(cp1.getMaxConnections());

            //write parameters to a file
            if (!setPara)
            {
                // The flag is set before the write, so a failed write is never retried on later
                // calls.
                setPara = true;
                try
                {
                    // The path is relative, so the file lands in the process's current working
                    // directory. Any IO failure is swallowed and does not stop initialization.
                    System.IO.File.WriteAllLines("NetSignApi.resources", new String[]{
                        "ip="+cp1.ip,
                        "port="+cp1.port,
                        "maxConnections="+cp1.getMaxConnections()
                    });
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// A null request throws before any connection is attempted. Anything else goes to
        /// DataSender with the shared static parameters.
        /// </summary>
        private static NSMessageOpt execute(NSMessage req)
        {
            if (req == null)
            {
                throw new NetSignAgentException("REQUEST_IS_EMPTY");
            }
            return DataSender.SendAndReceive(cp.ip, cp.port, req);
        }

        public static ConnectionParameter getConnectionParameter()
        {
            return cp;
        }

        /// <summary>
        /// Get the attached-Signature
        /// </summary>
        /// <param name="plainText">To be signed plaintext</param>
        /// <returns> Encapsulated Signature</returns>
        /// <exception cref="NetSignAgentException"> interface return errors, or a connection error </exception>
        public static NSMessageOpt AttachedSignature(byte[] plainText, String subject, String digestAlg, bool uSetSA)
        {
            NSMessage req = new NSMessage();
            req.SetType(TransUtil.REQUEST);
            req.SetProcessor(TransUtil.ATTACHED_SIGN);
            req.SetPlainText(plainText);
            req.SetUsedTSA(uSetSA);
            req.SetSignCertDN(subject);
            req.SetDigestAlg(digestAlg);
            return execute(req);
        }



        /// <summary>
        /// The acquisition of detached-Signature
        /// </summary>
        /// <param name="plainText">To be signed plaintext</param>
        /// <returns> Detached Signature</returns>
        /// <exception cref="NetSignAgentException"> interface return errors, or a connection error </exception>
        public static NSMessageOpt DetachedSignature(byte[] plainText, String subject, String digestAlg, bool uSetSA)
        {
            NSMessage req = new NSMessage();
            req.SetType(TransUtil.REQUEST);
            req.SetProcessor(TransUtil.DETACHED_SIGN);
            req.SetPlainText(plainText);
            req.SetUsedTSA(uSetSA);
            req.SetSignCertDN(subject);
            req.SetDigestAlg(digestAlg);
            return execute(req);
        }

        /// <summary>
        /// To obtain the original text of the signature
        /// </summary>
        /// <param name="plainText">Signature raw text</param>
        /// <returns>Signature Value</returns> 
        /// <exception cref="NetSignAgentException"></exception>
        public static NSMessageOpt RawSignature(byte[] plainText, String subject, bool uSetSA)
        {
            NSMessage req = new NSMessage();
            req.SetType(TransUtil.REQUEST);
            req.SetProcessor(TransUtil.RAW_SIGN);
            req.SetPlainText(plainText);
            req.SetUsedTSA(uSetSA);
            req.SetSignCertDN(subject);
            return execute(req);
        }

        /// <summary>
        /// Verify attached-Signature, and take the (need) Signature cert
        /// </summary>
        /// <param name="signedText">attached-Signature</param>
        /// <param name="needCert">Whether you need to return the signature certificate</param>
        /// <returns>oDERText TSA time stamp challenge token</returns> 
        /// <exception cref="NetSignAgentException"> interface return errors, or a connection error, such as certificate has expired, CRL status is revoked, etc.</exception>
        public static NSMessageOpt AttachedVerify(String signedText, String tsaText, bool needCert)
        {
            NSMessage req = new NSMessage();
            req.SetType(TransUtil.REQUEST);
            req.SetProcessor(TransUtil.ATTACHED_VERIFY);
            // signedText must be Base64. A null value or bad Base64 throws here, before any
            // network call.
            req.SetCryptoText(Convert.FromBase64String(signedText));
            // A null or empty tsaText means no timestamp is sent. Any other value must be Base64
            // and switches the TSA flag on.
            if (tsaText == null || "".Equals(tsaText))
            {
                req.SetUsedTSA(false);
            }
            else
            {
                req.SetUsedTSA(true);
                req.SetTSAText(Convert.FromBase64String(tsaText));
            }
            req.SetTransCert(needCert);
            return execute(req);
        }

        /// <summary>
        /// Verify the detached-Signature, and take the (need) Signature cert
        /// </summary>
        /// <param name="plainText">Detached-Signature the original data</param>
        /// <param name="signedText">detached-Signature</param>
        /// <param name="needCert">Whether you need to return the signature certificate</param>
        /// <returns>oDERText TSA time stamp challenge token</returns> 
        /// <exception cref="NetSignAgentException"> interface return errors, or a connection error, such as certificate has expired, CRL status is revoked, etc.</exception>
        public static NSMessageOpt DetachedVerify(byte[] plainText, String signedText, String tsaText, bool needCert)
        {
            NSMessage req = new NSMessage();
            req.SetType(TransUtil.REQUEST);
            req.SetProcessor(TransUtil.DETACHED_VERIFY);
            req.SetPlainText(plainText);
            req.SetCryptoText(Convert.FromBase64String(signedText));
            if (tsaText == null || "".Equals(tsaText))
            {
                req.SetUsedTSA(false);
            }
            else
            {
                req.SetUsedTSA(true);
                req.SetTSAText(Convert.FromBase64String(tsaText));
            }
            req.SetTransCert(needCert);
            return execute(req);
        }

        /// <summary>
        /// Raw signature value to verify the validity of the signature, and take out the signature key certificate
        /// </summary>
        /// <param name="plainText">Plaintext</param>
        /// <param name="signedText">Signature value</param>
        /// <param name="tsaText">TSA Challenge</param>
        /// <param name="cert">certificate</param>
        /// <returns>Returns plaintext, result, and a checklist certificate (prior input certificate is empty) and TSA Time</returns>
        public static NSMessageOpt RawVerify(byte[] plainText, String signedText, String tsaText, byte[] cert)
        {
            NSMessage req = new NSMessage();
            req.SetType(TransUtil.REQUEST);
            req.SetProcessor(TransUtil.RAW_Verify);
            req.SetPlainText(plainText);
            // This overload takes the signature as Base64. The byte[] overload below sends it
            // unchanged.
            req.SetCryptoText(Convert.FromBase64String(signedText));
            if (tsaText == null || "".Equals(tsaText))
            {
                req.SetUsedTSA(false);
            }
            else
            {
                req.SetUsedTSA(true);
                req.SetTSAText(Convert.FromBase64String(tsaText));
            }
            req.SetCert(cert);
            return execute(req);
        }

        /// <summary>
        /// Raw signature value to verify the validity of the signature, and take out the signature key certificate
        /// </summary>
        /// <param name="plainText">plaintext</param>
        /// <param name="signedBytes">Signature value</param>
        /// <param name="tsaText">TSA Challenge</param>
        /// <param name="cert">certificate</param>
        /// <returns>returns plaintext, result and a checklist certificate (prior input certificate is empty) and TSA Time</returns> 
        public static NSMessageOpt RawVerify(byte[] plainText, byte[] signedBytes, String tsaText, byte[] cert)
        {
            NSMessage req = new NSMessage();
            req.SetType(TransUtil.REQUEST);
            req.SetProcessor(TransUtil.RAW_Verify);
            req.SetPlainText(plainText);
            req.SetCryptoText(signedBytes);
            if (tsaText == null || "".Equals(tsaText))
            {
                req.SetUsedTSA(false);
            }
            else
            {
                req.SetUsedTSA(true);
                req.SetTSAText(Convert.FromBase64String(tsaText));
            }
            req.SetCert(cert);
            return execute(req);
        }

        /// <summary>
        /// To obtain the original text of the encapsulated information
        /// </summary>
        /// <param name="encCert">Encrypted certificate</param>
        /// <param name="plainText">Enveloped to be encrypted Data such as plaintext session symmetric key, an exception will be thrown in <code> null </code> time. Maximum value is 2k- 256 of </param>
        /// <returns>Encoded information</returns> 
        public static NSMessageOpt MakeEnvelope(byte[] encCert, String sAlg, byte[] plainText)
        {
            NSMessage req = new NSMessage();
            req.SetType(TransUtil.REQUEST);
            req.SetProcessor(TransUtil.MAKE_ENVELOPE);
            req.SetPlainText(plainText);
            // This overload passes the encryption certificate itself, so the cert-transfer flag is
            // set. The subject-based overload leaves it false.
            req.SetTransCert(true);
            req.SetCert(encCert);
            req.SetSymmetricalAlg(sAlg);
            return execute(req);
        }

        /// <summary>
        /// To obtain a digital enveloped information
        /// </summary>
        /// <param name="plainText">To be encrypted to plain text, an exception will be thrown in <code> null </code> time. Maximum value is 2k- 512 places</param>
        /// <param name="subject">Recipient's certificate to find the certificate chain (Chinese to represent 2 bytes)</param>
        /// <returns>PKCS7 envelope</returns> 
        public static NSMessageOpt MakeEnvelope(byte[] plainText, String subject, String sAlg)
        {
            NSMessage req = new NSMessage();
            req.SetType(TransUtil.REQUEST);
            req.SetProcessor(TransUtil.MAKE_ENVELOPE);
            req.SetPlainText(plainText);
            req.SetEncCertDN(subject);
            req.SetSymmetricalAlg(sAlg);
            return execute(req);
        }

        /// <summary>
        /// To obtain a PKCS7 digital envelope information
        /// </summary>
        /// <param name="signSubject">Sender's certificate to verify the certificate chain to (Chinese two bytes)</param>
        /// <param name="encCert">Encrypted certificate</param>
        /// <param name="digestAlg">Digital Summary Algorithm, allowable values:
        /// MD2withRSA
        /// MD5withRSA
        /// SHA1withRSA</param>
        /// <param name="sAlg">Symmetric encryption algorithm, allowable values:
        /// DES
        /// 3DES
        /// RC2
        /// RC4
        /// AES128
        /// AES192
        /// AES256</param>
        /// <param name="plainText">To be encrypted to plain text, an exception will be thrown in <code> null </code> time. Maximum value is 2k- 512 places</param>
        /// <returns>PKCS7 envelope</returns> 
        public static NSMessageOpt MakeMSEnvelope(String signSubject, byte[] encCert, String digestAlg,
                                                 String sAlg, byte[] plainText)
        {
            NSMessage req = new NSMessage();
            req.SetType(TransUtil.REQUEST);
            req.SetProcessor(TransUtil.MAKE_MS_ENVELOPE);
            req.SetPlainText(plainText);
            req.SetTransCert(true);
            req.SetCert(encCert);
            req.SetSignCertDN(signSubject);
            req.SetSymmetricalAlg(sAlg);
            req.SetDigestAlg(digestAlg);
            return execute(req);
        }

        /// <summary>
        /// To obtain a digital enveloped information
        /// </summary>
        /// <param name="plainText">To be encrypted to plain text, an exception will be thrown in <code> null </code> time. Maximum value is 2k- 512 places</param>
        /// <param name="signSubject">Sender's certificate to verify the certificate chain to (Chinese two bytes)</param>
        /// <param name="encSubject">Recipient's certificate to find the certificate chain (Chinese two bytes)</param>
        /// <param name="digestAlg">Digital Summary Algorithm, allowable values:
        /// MD2withRSA
        /// MD5withRSA
        /// SHA1withRSA</param>
        /// <param name="sAlg">Symmetric encryption algorithm, allowable values:
        /// DES
        /// 3DES
        /// RC2
        /// RC4
        /// AES128
        /// AES192
        /// AES256</param>
        /// <returns>PKCS7 envelope</returns> 
        public static NSMessageOpt MakeMSEnvelope(byte[] plainText, String signSubject, String encSubject, String digestAlg, String sAlg)
        {
            NSMessage req = new NSMessage();
            req.SetType(TransUtil.REQUEST);
            req.SetProcessor(TransUtil.MAKE_MS_ENVELOPE);
            req.SetPlainText(plainText);
            req.SetEncCertDN(encSubject);
            req.SetSignCertDN(signSubject);
            req.SetSymmetricalAlg(sAlg);
            req.SetDigestAlg(digestAlg);
            return execute(req);
        }

        /// <summary>
        /// To access to the encapsulated plaintext information
        /// </summary>
        /// <param name="encText">Encrypted envelope</param>
        /// <returns> original text</returns>
        public static NSMessageOpt DecryptEnvelope(String encText, String subject)
        {
            NSMessage req = new NSMessage();
            req.SetType(TransUtil.REQUEST);
            req.SetProcessor(TransUtil.DECRYPT_ENVELOPE);
            req.SetCryptoText(Convert.FromBase64String(encText));
            req.SetEncCertDN(subject);
            return execute(req);
        }

        /// <summary>
        /// To acquire plaintext message from digital envelope
        /// </summary>
        /// <param name="encText">encode information</param>
        /// <returns> decrypted plaintext</returns> 
        public static NSMessageOpt DecryptMSEnvelope(String encText, String subject)
        {
            NSMessage req = new NSMessage();
            req.SetType(TransUtil.REQUEST);
            req.SetProcessor(TransUtil.DECRYPT_MS_ENVELOPE);
            req.SetCryptoText(Convert.FromBase64String(encText));
            req.SetEncCertDN(subject);
            return execute(req);
        }

        /// <summary>
        /// Access Response message of all file content to form a thread
        /// </summary>
        /// <param name="byteResults">Processing result</param>
        /// <returns>Hashtable file content</returns>
        public static Hashtable GetFileItems(byte[] byteResults)
        {
            Hashtable re = new Hashtable();
            // The buffer begins with an 8-character decimal length of the form section. Files
            // start after that section plus 16 more header bytes; for example, a length field of
            // "00000040" means the first file starts at index 56.
            int begin = TransUtil.Bytes2int(byteResults, 0, 8) + 16;//Buffer start index

            // Each entry is an 8-character item length, then an 8-character name length, then the
            // name, then the content. The item length counts the name-length field, the name and
            // the content, so content size = itemLength - nameLength - 8.
            while (begin < byteResults.Length)
            {
                int itemLength = TransUtil.Bytes2int(byteResults, begin, 8);
                begin = begin + 8;

                int nameLength = TransUtil.Bytes2int(byteResults, begin, 8);
                begin = begin + 8;

                // Names are decoded with the machine's default ANSI code page.
                String fileName = Encoding.Default.GetString(byteResults, begin, nameLength);
                begin = begin + nameLength;

                var file = new byte[itemLength - nameLength - 8];
                Array.Copy(byteResults, begin, file, 0, itemLength - nameLength - 8);
                begin = begin + itemLength - nameLength - 8;

                // Hashtable.Add throws on a duplicate file name. A truncated or inconsistent
                // length field makes Array.Copy throw.
                re.Add(fileName, file);
            }
            return re;
        }

        /// <summary>
        /// Get Response message form all the file content, taking file content, the file name as key
        /// </summary>
        /// <param name="byteResults">Processing result</param>
        /// <returns>Hashtable file content.
        ///         key for the file name, the value of the file contents of 
        ///         for textual form (classfilename, classfilecontent), etc., do not know what file names, but the file key name and file content 
        ///         for the value form (filenamedata, data), etc.
        ///</returns>
        public static Hashtable GetFileItemsBytes(byte[] byteResults)
        {
            Hashtable re = new Hashtable();
            int begin = TransUtil.Bytes2int(byteResults, 0, 8) + 16;//Buffer start index

            while (begin < byteResults.Length)
            {
                int itemLength = TransUtil.Bytes2int(byteResults, begin, 8);
                begin = begin + 8;

                int nameLength = TransUtil.Bytes2int(byteResults, begin, 8);
                begin = begin + 8;

                byte[] fileName = new byte[nameLength];

                Array.Copy(byteResults, begin, fileName, 0, nameLength);
                begin = begin + nameLength;

                var file = new byte[itemLength - nameLength - 8];

                Array.Copy(byteResults, begin, file, 0, itemLength - nameLength - 8);
                begin = begin + itemLength - nameLength - 8;

                // The keys are byte arrays, which compare by reference. Lookup therefore needs the
                // same array instance, and duplicate names never collide.
                re.Add(fileName, file);
            }
            return re;
        }

        /// <summary>
        /// Access to all the general form of the message from the response
        /// </summary>
        /// <param name="byteResults">Processing result</param>
        /// <returns>String form</returns>
        public static String[] GetFormItems(byte[] byteResults)
        {
            ArrayList re = new ArrayList();
            int begin = 0;

            // The first 8 characters give the end offset of the form section. Parsing runs while
            // begin < length, so a value of 0 yields no form items.
            int length = TransUtil.Bytes2int(byteResults, begin, 8);//The entire response string form length = Pack form of the content length (exclusive total size 4 bytes)
            begin = begin + 8;

            if (length != 0 && begin <= length + 7)
            {
                while (begin < length)
                {//Note that < = k - 1 indicates Read removed 4-byte location identifier header buffer length, begin parameter offset starts reading buffer position
                    // Each form item is an 8-character decimal length followed by that many bytes.
                    int itemLength = TransUtil.Bytes2int(byteResults, begin, 8);
                    begin = begin + 8;

                    byte[] item = new byte[itemLength];

                    Array.Copy(byteResults, begin, item, 0, itemLength);
                    re.Add(Encoding.Default.GetString(item));
                    begin = begin + itemLength;
                }
            }
            // Null is returned, not an empty array, when the response has no form items.
            if (re.Count == 0) return null;
            String[] results = new String[re.Count];
            IEnumerator i = re.GetEnumerator();
            for (int x = 0, k = results.Length; x < k; x++)
            {
                i.MoveNext();
                results[x] = (String)i.Current;
            }

            return results;
        }

        /// <summary>
        /// Access to all the general form of the message from the response
        /// </summary>
        /// <param name="byteResults"> Processing Results </param>
        /// <returns>byte array form returns</returns>
        public static byte[][] GetFormItemsBytes(byte[] byteResults)
        {
            ArrayList re = new ArrayList();
            int begin = 0;
            int length = TransUtil.Bytes2int(byteResults, begin, 8);//The entire response string form length = Pack form of the content length (exclusive total size 4 bytes)
            begin = begin + 8;

            if (length != 0 && begin <= length + 7)
            {
                while (begin < length)
                {//Note that < = k - 1 indicates Read removed 4-byte location identifier header buffer length, begin parameter offset starts reading buffer position
                    int itemLength = TransUtil.Bytes2int(byteResults, begin, 8);
                    begin = begin + 8;

                    byte[] item = new byte[itemLength];

                    Array.Copy(byteResults, begin, item, 0, itemLength);
                    re.Add(item);
                    begin = begin + itemLength;
                }
            }
            // Null is returned, not an empty array, when the response has no form items.
            if (re.Count == 0) return null;
            byte[][] results = new byte[re.Count][];
            IEnumerator i = re.GetEnumerator();
            for (int x = 0, k = results.Length; x < k; x++)
            {
                i.MoveNext();
                results[x] = (byte[])i.Current;
            }
            return results;
        }

        /// <summary>
        /// Parses DER (or other formats X509Certificate accepts). Malformed input throws
        /// CryptographicException.
        /// </summary>
        public static X509Certificate DER2Certificate(byte[] cert)
        {

            return new X509Certificate(cert);
        }
    }

    /// <summary>
    /// Error code defaults to 0 unless it is given explicitly.
    /// </summary>
    internal class NetSignAgentException : Exception
    {
        private int errorCode = 0;
        public NetSignAgentException()
        {
        }

        public NetSignAgentException(String msg)
            : base(msg)
        {
        }

        public NetSignAgentException(int errorCode, String msg)
            : base(msg)
        {
            this.errorCode = errorCode;
        }

        public int GetErrorCode()
        {
            return errorCode;
        }
    }

}
