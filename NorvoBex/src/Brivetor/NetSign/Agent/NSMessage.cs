/*
 * Holds one request or reply for a remote signing service: NetSignAgent fills an NSMessage through
 * its internal setters, the processor and type set through the base class select the operation,
 * and DataSender.SendAndReceive returns the reply as the NSMessageOpt subclass. Payloads are kept
 * as raw byte arrays and certificates are named either by DER bytes or by distinguished name.
 * Callers outside the assembly only read values.
 */
using System;
using System.Security.Cryptography.X509Certificates;
namespace Brivetor.NetSign.Agent
{

	internal class NSMessage : AbstractMessage
    {
        /// <summary>
        /// Initialized to COMMUNICATE_PLAIN_MODE (1) because the int default of 0 equals
        /// COMMUNICATE_ENCRYPT_MODE, so an unset message would otherwise be taken as encrypted.
        /// </summary>
        private int communicateMode = TransUtil.COMMUNICATE_PLAIN_MODE;
        private bool zipMode = false;
        private byte[] plainText;
        /// <summary>
        /// Stored as raw bytes; the NetSignAgent verify and decrypt calls decode their Base64
        /// string input before setting it, except the RawVerify overload that already takes bytes.
        /// </summary>
        private byte[] cryptoText;
        /// <summary>
        /// Set only alongside usedTSA = true; the verify calls leave it null when the caller passes
        /// a null or empty TSA string.
        /// </summary>
        private byte[] tsaText;
        private bool usedTSA;
        private byte[] cert;
        /// <summary>
        /// Set from needCert in the verify calls, and to true whenever an encryption certificate is
        /// passed as bytes in MakeEnvelope or MakeMSEnvelope.
        /// </summary>
        private bool transCert;
        /// <summary>
        /// The subject-based envelope overloads send this name in place of certificate bytes.
        /// </summary>
        private String encCertDN;
        private String signCertDN;
        private String digestAlg;
        private String symmetricalAlg;


        public int GetCommunicateMode()
        {
            return communicateMode;
        }

        internal void SetCommunicateMode(int communicateMode)
        {
            this.communicateMode = communicateMode;
        }

        public bool IsTransCert()
        {
            return transCert;
        }

        internal void SetTransCert(bool returnCert)
        {
            this.transCert = returnCert;
        }

        internal void SetUsedTSA(bool flag)
        {
            this.usedTSA = flag;
        }

        public bool GetUsedTSA()
        {
            return usedTSA;
        }

        public bool IsZipMode()
        {
            return zipMode;
        }

        internal void SetZipMode(bool zipMode)
        {
            this.zipMode = zipMode;
        }


        public byte[] GetPlainText()
        {
            return plainText;
        }

        internal void SetPlainText(byte[] plainText)
        {
            this.plainText = plainText;
        }


        public byte[] GetCryptoText()
        {
            return cryptoText;
        }

        internal void SetCryptoText(byte[] cryptoText)
        {
            this.cryptoText = cryptoText;
        }

        public byte[] GetTSAText()
        {
            return tsaText;
        }

        internal void SetTSAText(byte[] tsaText)
        {
            this.tsaText = tsaText;
        }


        public byte[] GetCert()
        {
            return cert;
        }


        internal void SetCert(byte[] cert)
        {
            this.cert = cert;
        }

        /// <summary>
        /// Builds a new certificate object on each call from the stored bytes; the constructor
        /// throws if cert is null or not a valid certificate encoding.
        /// </summary>
        public X509Certificate GetX509Cert()
        {
            return new X509Certificate(cert);
        }

        public String GetEncCertDN()
        {
            return encCertDN;
        }

        internal void SetEncCertDN(String certDN)
        {
            this.encCertDN = certDN;
        }

        public String GetSignCertDN()
        {
            return signCertDN;
        }

        internal void SetSignCertDN(String certDN)
        {
            this.signCertDN = certDN;
        }

        public String GetDigestAlg()
        {
            return digestAlg;
        }

        internal void SetDigestAlg(String digestAlg)
        {
            this.digestAlg = digestAlg;
        }

        public String GetSymmetricalAlg()
        {
            return symmetricalAlg;
        }

        internal void SetSymmetricalAlg(String symmetricalAlg)
        {
            this.symmetricalAlg = symmetricalAlg;
        }
    }
}
