// The maker's seal-information bean that the HEBCA-family drivers (TELROVIK, HBSJCA and their
// renamed twin CertSealBridge.ComCertProvider) fill in GetSealInfo, one per seal on the key, and
// serialise with Json.NET into the JSON array they answer; the parts do not hold it. Only the
// fields the drivers set, all text, in the order TELROVIK sets them.
namespace NorvoBex.TELROVIK
{
    public class HBQZInfo
    {
        /// <summary>The certificate holder's unit name.</summary>
        public string certname { get; set; }

        /// <summary>The signing certificate (Base64).</summary>
        public string signcert { get; set; }

        /// <summary>The certificate's validity date.</summary>
        public string sealtime { get; set; }

        /// <summary>The seal picture (Base64).</summary>
        public string sealimg { get; set; }

        public string sealname { get; set; }

        /// <summary>The seal's number on the key, from 1.</summary>
        public string index { get; set; }

        public string sealtype { get; set; }

        /// <summary>The picture's height and width ("" when the driver gives none).</summary>
        public string sealPicH { get; set; }

        public string sealPicW { get; set; }
    }
}
