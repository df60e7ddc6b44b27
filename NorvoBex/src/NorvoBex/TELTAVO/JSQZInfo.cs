/*
 * Mutable holder of thirteen public string fields, with no methods or checks; unset fields stay
 * null.
 */
namespace NorvoBex.TELTAVO
{
    public class JSQZInfo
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
        /// Stored as text like every field here, so any numeric use needs parsing by the reader.
        /// </summary>
        public string sealPicH;
        public string sealPicW;
    }
}
