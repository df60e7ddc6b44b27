// The maker's reader of electronic seals (EpSignature.epsignature.asn1.check), which no part holds;
// written from its callers: NorvoBex's HNSSCA driver reads a seal's name from the seal file on the
// key, and the PDF web control the seal picture of a seal a server sends. A seal is the DER
// structure SES_Seal of the electronic-seal standard (GM/T 0031), in Base64:
//   SES_Seal     ::= SEQUENCE { esealInfo SES_SealInfo, signInfo ... }
//   SES_SealInfo ::= SEQUENCE { header, esID, property SES_ESPropertyInfo, picture SES_ESPictrueInfo, ... }
//   property     ::= SEQUENCE { type INTEGER, name UTF8String, ... }
//   picture      ::= SEQUENCE { type IA5String, data OCTET STRING, width INTEGER, height INTEGER }
// Only the members the callers use.
using System;
using Org.BouncyCastle.Asn1;

namespace EpSignature.epsignature.asn1.check
{
    /// <summary>What GetSeal reads from a seal.</summary>
    public class EpStampInfo
    {
        /// <summary>The seal's name (property.name), e.g. "公章".</summary>
        public string sealname;
    }

    public class EpStampCheckApi
    {
        /// <summary>Reads the seal (Base64 SES_Seal); throws ArgumentException when it is not one.</summary>
        public EpStampInfo GetSeal(string sealBase64)
        {
            Asn1Sequence property = Field(SealInfo(sealBase64), 2, "property");
            IAsn1String name = property.Count > 1 ? property[1] as IAsn1String : null;
            if (name == null)
                throw new ArgumentException("the seal's property holds no name");
            return new EpStampInfo { sealname = name.GetString() };
        }

        /// <summary>The seal's picture (picture.data) in Base64; throws ArgumentException when sealBase64 is not a seal.</summary>
        public string GetStampBase64(string sealBase64)
        {
            Asn1Sequence picture = Field(SealInfo(sealBase64), 3, "picture");
            Asn1OctetString data = picture.Count > 1 ? picture[1] as Asn1OctetString : null;
            if (data == null)
                throw new ArgumentException("the seal's picture holds no data");
            return Convert.ToBase64String(data.GetOctets());
        }

        private static Asn1Sequence SealInfo(string sealBase64)
        {
            Asn1Sequence seal;
            try
            {
                seal = Asn1Object.FromByteArray(Convert.FromBase64String((sealBase64 ?? "").Trim())) as Asn1Sequence;
            }
            catch (Exception ex) when (ex is FormatException || ex is System.IO.IOException)
            {
                throw new ArgumentException("not a seal: " + ex.Message, ex);
            }
            if (seal == null || seal.Count < 1)
                throw new ArgumentException("not a seal");
            return Field(seal, 0, "esealInfo");
        }

        private static Asn1Sequence Field(Asn1Sequence sequence, int index, string name)
        {
            Asn1Sequence field = sequence.Count > index ? sequence[index] as Asn1Sequence : null;
            if (field == null)
                throw new ArgumentException("the seal has no " + name);
            return field;
        }
    }
}
