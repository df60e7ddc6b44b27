/*
 * Plain data holder for one seal record. Every field is a public string with no validation, so
 * even the picture height and width are kept as text.
 */
namespace NorvoBex.Seal
{
    public class SealInfo
    {
        public string index;
        public string sealname;
        public string sealimg;
        public string sealtype;
        public string sealdata;
        public string sealguid;
        public string encrypttype;
        public string signcert;
        public string dealimgtype;
        public string sealtime;
        public string certname;
        public string sealPicH;
        public string sealPicW;

    }
}
