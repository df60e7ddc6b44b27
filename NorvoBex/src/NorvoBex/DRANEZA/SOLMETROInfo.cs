/*
 * Groups thirteen public string fields with no methods, constructor or validation, so each field
 * stays null until it is assigned.
 */
namespace NorvoBex.DRANEZA
{
    public class SOLMETROInfo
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
        /// sealPicH and sealPicW are stored as text, not numbers, so any code that uses them must
        /// parse them first.
        /// </summary>
        public string sealPicH;
        public string sealPicW;
    }
}
