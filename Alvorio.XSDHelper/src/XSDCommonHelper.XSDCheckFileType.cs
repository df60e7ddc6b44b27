namespace Alvorio.XSDHelper
{
    public partial class XSDCommonHelper
    {
        /// <summary>
        /// The maker's file kinds of an XSD check (missing from the first commit; 007 passes one as the list
        /// type). The value is the file-kind code XSDCheckHelper.XsdCheck hands the region plug-in.
        /// </summary>
        public enum XSDCheckFileType
        {
            招标文件 = 1,
        }
    }
}
