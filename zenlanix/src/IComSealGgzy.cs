/*
 * Defines the COM contract for the seal-signing component. Each member carries a fixed DispId, so
 * late-bound callers such as scripts reach it by number, and ComSealGgzy implements every member.
 */
using System;
using System.Runtime.InteropServices;

namespace zenlanix
{
    /// <summary>
    /// This Guid is the interface's IID. With no InterfaceType attribute the interface is dual, so
    /// vtable callers depend on member order and dispatch callers depend on the DispIds below.
    /// </summary>
    [Guid("4C57C12A-A114-472D-9391-3792F270228F")]
    [ComVisible(true)]
    public interface IComSealGgzy
    {
        /// <summary>
        /// DispIds run from 1 to 24 without gaps. Changing or reusing a number breaks callers
        /// written against the old mapping, so a new member should take the next free number and
        /// existing members should stay in place.
        /// </summary>
        [DispId(1)]
        int Plus(Int32 one, Int32 two);
        [DispId(2)]
        String GetSignQr(String result);      
        [DispId(3)]
        int AddWatermarkToPdf(String strFilePath, String strftransparency, String strText);
        [DispId(4)]
        int SetCertBase64(String strCertbase64, String strSkfName, Int32 iKeyType);
        [DispId(5)]
        int SetSignedData(String strIn, String strFileNameOnly, String strMsgParam, String strCn);
        [DispId(6)]
        String VerifySignature(String strFilePath);
        [DispId(7)]
        String GetAllPageWidth(String strFilePath);
        [DispId(8)]
        String GetSignQrByHis();
        [DispId(9)]
        String GetPositionByKeyWord(String strPdfInfo);
        /// <summary>
        /// Returns nothing, so dispatch callers get no status from clearing the PIN.
        /// </summary>
        [DispId(10)]
        void HxClearPin();
        [DispId(11)]
        int HxGetPageCount(String strPdfFileName);
        /// <summary>
        /// Only the file name crosses the COM boundary; the implementing class supplies the
        /// engine's other argument itself.
        /// </summary>
        [DispId(12)]
        int GetPdfSignatureCount(String strPdfFileName);
        [DispId(13)]
        bool VerifySM2SignedData(String pubKey, String msg, String signdata);
        [DispId(14)]
        String GetAnnotation(String p_strPdfFileName);
        [DispId(15)]
        int SavePDF(String fielpath, String strMsgParam);
        [DispId(16)]
        String VerifySignatureWithSealName(String strFilePath, String strSealName);
        [DispId(17)]
        String RemoveSignature(String p_strFileName);
        [DispId(18)]
        int InitProject(String strIn);
        /// <summary>
        /// os8和os9读取ggzy服务器印章图片
        /// </summary>
        /// <param name="strServerUrl">http://203.0.113.41:8081/Prod/Default/GetSeal</param>
        /// <returns></returns>
        [DispId(19)]
        String GetSealImg(String strServerUrl);
        /// <summary>
        /// 获取ggzy服务器二维码id
        /// </summary>
        /// <param name="qrcodeid"></param>
        /// <param name="strServerUrl"></param>
        /// <returns></returns>
        [DispId(20)]
        String GetQrResult(String qrcodeid,String strServerUrl);

        /// <summary>
        /// 上传签名后文件到ggzy服务器
        /// </summary>
        /// <param name="tobesign">文件签名后的tobesign串</param>
        /// <param name="strServerUrl">http://seal-server.example:6080/QrSign</param>
        /// <returns></returns>
        [DispId(21)]
        String CreateQr(String tobesign, String strServerUrl);
        /// <summary>
        /// 骑缝章骑缝章
        /// </summary>
        /// <param name="sealid">印章SealID</param>
        /// <param name="begin">起始页，从0开始，默认0</param>
        /// <param name="end"></param>
        /// <returns>返回pdf骑缝章图片的base64编码</returns>
        [DispId(22)]
        String GetQfImg(String sealid, Int32 begin,Int32 end);

        /// <summary>
        /// 关键字定位签章
        /// </summary>
        /// <param name="strParam"></param>
        /// <returns></returns>
        [DispId(23)]
        String KeywordSign(String strParam);

        /// <summary>
        /// 释放内存空间，关闭文件流或者删除临时文件
        /// </summary>
        [DispId(24)]
        void FreeFileClose();
    }
}
