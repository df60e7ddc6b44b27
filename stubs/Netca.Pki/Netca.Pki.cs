// Stands in for NETCA's .NET PKI library "Netca.Pki", whose Certificate.SelectCert picks a certificate
// on a plugged USB key by a filter. This machine has no key plugged in: SelectCert finds none.
// Only the members the drivers call.
namespace Netca.Pki
{
    public class Certificate
    {
        private readonly byte[] der;

        private Certificate(byte[] der)
        {
            this.der = der;
        }

        /// <summary>The certificate on the device that matches filter, or null: no key is plugged in.</summary>
        public static Certificate SelectCert(string deviceName, string filter)
        {
            return null;
        }

        /// <summary>1: the DER bytes; any other type: the Base64 text.</summary>
        public object Encode(int type)
        {
            if (type == 1)
                return der;
            return System.Convert.ToBase64String(der);
        }
    }
}
