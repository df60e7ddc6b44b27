// The maker's seal-information bean of the ZJ driver CertificateIntegration.CertificateProvider, which
// fills one per seal on the key in GetSealInfo and serialises it with Json.NET into the JSON array it
// answers; the parts do not hold it. The fields it sets, all text, in the order it sets them (the
// same bean as NorvoBex.TELROVIK.HBQZInfo of the HEBCA drivers).
namespace NorvoBex.ZJCQCA
{
    public class ZJQZInfo
    {
        /// <summary>The certificate holder's unit name.</summary>
        public string certname { get; set; }

        /// <summary>The signing certificate.</summary>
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
