/*
 * Declares a COM interface, identified by a fixed Guid, whose members expose PDF operations by
 * name through numbered dispatch ids: loading, signing, reading and deleting signatures,
 * conversion, watermarks, QR codes, comments, passwords and bookmarks. Every parameter and result
 * is a string, int, float or bool, which COM marshals directly. Members with no file argument,
 * such as GetFileContent, GetOutputB64 and GetMergeHash, can only act on state the implementing
 * object kept from earlier calls, so clients must call members in the right order.
 */
using System.Runtime.InteropServices;

namespace LanvaNia
{
    /// <summary>
    /// The Guid is the interface's identity in COM. If it changes, existing registrations and
    /// compiled clients look for an interface that no longer exists.
    /// </summary>
    [Guid("2E84F04E-8BEF-4c82-A9C4-F38512722333")]
    public interface PDFSignInterface
    {
        /// <summary>
        /// No ComInterfaceType attribute is set, so the interface is dual. Script callers bind
        /// through these dispatch ids, and early-bound callers bind through each method's position
        /// in declaration order.
        /// </summary>
        [DispId(1)]
        int SetReader(string srcFile, string srcPwd);
        [DispId(2)]
        int SetSignatureInfo(string xmlInfo);
        [DispId(3)]
        int CreateSignStamper();
        [DispId(4)]
        string GetFileContent();
        [DispId(5)]
        int AddSignData(string signResultB64, string hashB64);
        [DispId(6)]
        string GetOutputB64();
        [DispId(7)]
        int SetReaderByte(string srcByteB64);
        [DispId(8)]
        string GetSignDate();
        [DispId(9)]
        string SearchKeyword(string fileName, string keyword);
        /// <summary>
        /// Float parameters cross COM as 4-byte single-precision values, so any double a client
        /// passes is rounded.
        /// </summary>
        [DispId(10)]
        string GenerateImage(string textContent, int fontType, float fontSize, string color, float imgWidth, float imgHeight);
        [DispId(11)]
        string GetAllSignature(string filePath);
        [DispId(12)]
        int IsSignature(string filePath, int xrefId);
        [DispId(13)]
        string GetSignatureInfo(string filePath, int xrefId);
        [DispId(14)]
        string GetSignCert(string filePath, int xrefId);
        [DispId(15)]
        int DeleteSignature(string filePath, int xrefId, string certB64);
        [DispId(16)]
        string AddQRCode(string filePath, string text, int page, float posX, float posY, int xrefId);
        [DispId(17)]
        int ConvertWordToPdf(string srcFilePath, string dstFilePath);
        [DispId(18)]
        int ConvertWordToPdfByPlugin(string sourceFilePath, string destFilePath); 
        [DispId(19)]
        int ConvertTifToPdf(string sourceFilePath, string destFilePath); 
        [DispId(20)]
        int ConvertPicToPdf(string sourceFilePath, string destFilePath);
        [DispId(21)]
        int ConvertWPSToPdf(string sourceFilePath, string destFilePath);
        [DispId(22)]
        string GetFileContentHash();
        [DispId(23)]
        string GetSignatureByFilter(string filePath, string page, string type);
        [DispId(24)]
        int AddWaterMark (string fileName, string outPath, string imgB64, int x, int y);
        [DispId(25)]
        string GetMergeInfo();
        [DispId(26)]
        int ClearMergeInfo();
        [DispId(27)]
        int mergePdf(string fileName, string password, string mergeInfo, string resulFilePath);

        //添加时间戳增加两个接口
        [DispId(28)]
        int MergePdfFile(string srcFile1, string srcFile2, string dstFile);
        [DispId(29)]
        string AddTimestamp(string signRes, string tsURL);
        [DispId(30)]
        string GetMergeHash();
        [DispId(31)]
        int AddMergeSignData(string signResult);

        //获取PDF文件有多少页
        [DispId(32)]
        int GetPageNum(string filePath);

        //返回老版格式
        [DispId(33)]
        string GetAllSignatureOld(string filePath);

        //获取PDF文件所有签名域
        [DispId(34)]
        string GetAllSignatureField(string filePath);
        //获取进度状态
        [DispId(35)]
        int GetSignatureProgress();
        [DispId(36)]
        int SetOutputToPdf(string pdfpath);

        #region 原有接口增加和变化的声明
        [DispId(37)]
        int DeleteAllSignature(string filePath, string xrefIds);
        [DispId(38)]
        int AddSignImage(string sourceFilePath, string despeFilePath, string infos);
        [DispId(39)]
        int SetFingerSign(string sourceFilePath, string despeFilePath, string picPath, string contact, int pageNo, int posX, int posY, int width, int height);
        [DispId(40)]
        string GetFingerTemplate(string filePath, int xrefId);
        [DispId(41)]
        int DeleteFingerSign(string filePath, int xrefId);
        [DispId(42)]
        int GetSignNum(string filePath);
        /// <summary>
        /// A bool result crosses COM as a VARIANT_BOOL, where true is -1, not 1.
        /// </summary>
        [DispId(43)]
        bool MakeOutputB64AndLoad2Reader();
        [DispId(44)]
        int SetPdfPassword(string password, string filepath);
        /// <summary>
        /// The permissions value is a plain int, so the implementing object decides how to read any
        /// flag combination it holds.
        /// </summary>
        [DispId(45)]
        int ChangePdfPassword(string sourcepath, string sourcepsw, string desppath, string desppsw, string despownerpsw, int permissions);
        [DispId(47)]
        string GetFileContentEx(string filePath, int xrefId);
        [DispId(48)]
        string GetFileContentHashEx(string filePath, int xrefId);
        [DispId(49)]
        string GetSignResult(string filePath, int xrefId);
        [DispId(50)]
        int SetProjectFlag(int nFlag);
        [DispId(51)]
        int GetSealNumByFilter(string filePath, string page, string type);
        [DispId(52)]
        bool IsQRCode(string filePath);
        [DispId(53)]
        int AddWaterMarkByPage(string fileName, string outPath, string imgB64, int x, int y, int page, float alpha, int rotate);
        [DispId(54)]
        string AddQRCodeSG(string filePath, string text, int page, float x, float y, int xrefId, float alpha, float fZoom, int rotate);
        [DispId(55)]
        int AddComment(string srcFilePath, string despFilePath, int page, int posX, int posY, string content, string author, string date);
        [DispId(56)]
        string GetComment(string filePath);
        [DispId(57)]
        string RemoveComment(string srcFilePath, string despFilePath, int id, int page);
        [DispId(58)]
        int mergeComment(string fileName, string despFilePath, string password, string mergeInfo);
        [DispId(59)]
        int ConvertPicToPdfEx(string srcFilePath, string pdfFilePath, float pageWidth, float pageHeight, int picTrans, int nFlag);
        [DispId(62)]
        int  SetDeviation(int x);
        /// <summary>
        /// Dispatch ids do not have to follow declaration order. Late-bound calls use the number,
        /// while early-bound clients of the dual interface use the declaration position. Moving a
        /// member therefore changes its vtable slot even when its id stays the same.
        /// </summary>
        [DispId(60)]
        string GetMergeInfoEx(int nFlag);
        [DispId(61)]
        int AddSignDataEx(string signResultB64, string hashB64, bool isMergePDF);
        [DispId(62)]
        int AddPDFBookmark(string filePath, string password, string bookmark);
        [DispId(63)]
        int DeletePDFBookmark(string filePath, string password, string bookmark);
        #endregion
    }
}
