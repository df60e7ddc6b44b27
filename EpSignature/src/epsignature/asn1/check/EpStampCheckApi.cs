// The maker's EpSignature (asn1.check.EpStampCheckApi): reads an electronic seal (the ASN.1 seal
// structure of GM/T 0031, SES_Seal, which a seal service hands out Base64-encoded) and gives its
// picture. Done with BouncyCastle's ASN.1 reader.
using System;
using Org.BouncyCastle.Asn1;

namespace EpSignature.epsignature.asn1.check
{
    public class EpStampCheckApi
    {
        /// <summary>
        /// The picture of the seal <paramref name="sealBase64"/> (SES_Seal, Base64 of its DER), Base64
        /// encoded: the data of its SES_ESPictrueInfo (type, data, width, height). Throws
        /// FormatException when the value is no seal or holds no picture.
        /// </summary>
        public string GetStampBase64(string sealBase64)
        {
            Asn1Object seal;
            try
            {
                seal = Asn1Object.FromByteArray(Convert.FromBase64String(sealBase64));
            }
            catch (System.IO.IOException ex)
            {
                throw new FormatException("The value is not an ASN.1 electronic seal.", ex);
            }
            byte[] picture = FindPicture(seal);
            if (picture == null)
            {
                throw new FormatException("The electronic seal holds no picture.");
            }
            return Convert.ToBase64String(picture);
        }

        /// <summary>The data of the first SEQUENCE { type string, data OCTET STRING, width INTEGER, height INTEGER }.</summary>
        private static byte[] FindPicture(Asn1Object node)
        {
            Asn1Sequence seq = node as Asn1Sequence;
            if (seq == null)
            {
                Asn1TaggedObject tagged = node as Asn1TaggedObject;
                return tagged != null ? FindPicture(tagged.GetObject()) : null;
            }
            if (seq.Count >= 4 && seq[0] is IAsn1String && seq[1] is Asn1OctetString
                && seq[2] is DerInteger && seq[3] is DerInteger)
            {
                return ((Asn1OctetString)seq[1]).GetOctets();
            }
            foreach (Asn1Encodable child in seq)
            {
                byte[] found = FindPicture(child.ToAsn1Object());
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
