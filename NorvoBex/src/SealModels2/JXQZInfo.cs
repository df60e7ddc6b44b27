/*
 * Same thirteen string fields in the same order as JSQZInfo, but a separate type, so moving data
 * between them means copying each field.
 */
namespace SealModels2
{
    public class JXQZInfo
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
        /// <summary>
        /// Also plain text, so the reader must parse it.
        /// </summary>
        public string sealPicH;
        public string sealPicW;
    }
}
