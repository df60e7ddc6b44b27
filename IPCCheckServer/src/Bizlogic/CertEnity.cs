/*
 * Holds one device's number together with its signature and encryption certificate strings; each
 * property is a plain get and set over its own field, with no checks or conversion.
 */
namespace IPCCheckServer.Bizlogic
{
    class CertEnity
    {
        private string _deviceNum;

        public string deviceNum
        {
            get { return _deviceNum; }
            set { _deviceNum = value; }
        }

        private string _signatureCert;

        public string signatureCert
        {
            get { return _signatureCert; }
            set { _signatureCert = value; }
        }

        private string _encryptionCert;

        public string encryptionCert
        {
            get { return _encryptionCert; }
            set { _encryptionCert = value; }
        }

    } 
}
