// The maker's seal-information bean that SealCertAdapter.SealCaProvider (CA 107, on the ZJCA-family
// driver SELBEVEX) fills in GetSealInfo, one per seal on the key, and serialises with Json.NET into
// the JSON array it answers; the parts do not hold it. Only the fields the driver sets, all text, as
// in its twins HBQZInfo and JSQZInfo.
namespace NorvoBex.TELVALIO
{
    public class ZJQZInfo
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

        /// <summary>The seal's number on the key.</summary>
        public string index { get; set; }

        public string sealtype { get; set; }

        /// <summary>The picture's height and width ("" when the driver gives none).</summary>
        public string sealPicH { get; set; }

        public string sealPicW { get; set; }
    }
}
