/*
 * Holds a certificate's numeric type, common name and alias as mutable fields, each read and
 * written through a plain property.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Certificates
{
    class CertificateInfo
    {
        /// <summary>
        /// Setters store any value unchecked, including null strings.
        /// </summary>
        private int certType;
        private string commonName;
        private string alias;

        public int CertType
        {
            get { return certType; } set { certType = value; }
        }

        public String CommonName
        {
            get { return commonName; } set { commonName = value; }
        }

        public String Alias
        {
            get { return alias; } set { alias = value; }
        }
    }
}
