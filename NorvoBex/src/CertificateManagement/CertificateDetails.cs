/*
 * Holds certificate data as plain mutable values with no validation: an integer type code, a
 * common name, and one string reached only through the GetDescription and SetDescription methods.
 */
namespace CertificateManagement
{
    internal class CertificateDetails
    {
        private int certType;
        public int CertType
        {
            get { return this.certType; }
            set { this.certType = value; }
        }
        private string commonName;
        public string CommonName
        {
            get { return this.commonName; }
            set { this.commonName = value; }
        }
        /// <summary>
        /// Written by SetDescription and returned unchanged by GetDescription; it stays null until
        /// set.
        /// </summary>
        private string identityNumber;
        public string GetDescription()
        {
            return this.identityNumber;
        }
        public void SetDescription(string value)
        {
            this.identityNumber = value;
        }
    }
}
