namespace App.Certificates3
{
    /// <summary>
    /// Holds a certificate's type code, common name and description as plain mutable values,
    /// storing whatever is assigned with no checks, so any int or string, including null, passes
    /// through unchanged.
    /// </summary>
    internal class CertificateInfo
    {
        private int certType;

        /// <summary>
        /// Both string fields stay null and certType stays zero until set.
        /// </summary>
        private string commonName;

        private string description;

        public int CertType
        {
            get
            {
                return certType;
            }

            set
            {
                certType = value;
            }
        }

        public string CommonName
        {
            get
            {
                return commonName;
            }

            set
            {
                commonName = value;
            }
        }

        /// <summary>
        /// The description has no property, so callers read and write it only through
        /// GetDescription and SetDescription.
        /// </summary>
        public string GetDescription()
        {
            return description;
        }

        public void SetDescription(string d)
        {
            description = d;
        }
    }
}
