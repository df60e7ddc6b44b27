/*
 * Exposes a PDF seal-signing engine to COM clients by wrapping one HxPdfSign instance and
 * forwarding each call to it, mostly passing the engine's result back unchanged. Each COM object
 * creates its own engine when it is constructed. Whatever state that engine keeps between calls,
 * such as the certificate handed over by SetCertBase64, is shared by every call on that object and
 * by no other object. Most methods are one-line pass-throughs, so any parsing, validation or error
 * codes come from the engine, not from this class.
 */
using System;
using System.Runtime.InteropServices;
using HxPdfSignLib;

namespace zenlanix
{
    /// <summary>
    /// The fixed Guid becomes the class's CLSID, so registration and existing clients keep finding
    /// the class across rebuilds. ClassInterfaceType.None means no automatic class interface is
    /// generated, and clients reach the members only through IComSealGgzy.
    /// </summary>
    [Guid("D76B97FD-C350-48F8-B2F4-4232AB41D962")]
    [ClassInterface(ClassInterfaceType.None)]

    public class ComSealGgzy : IComSealGgzy
    {
        /// <summary>
        /// The field is created once per object and never reassigned, so FreeFileClose closes this
        /// instance and any later call still goes to it.
        /// </summary>
        HxPdfSign g_hps = new HxPdfSign();

        /// <summary>
        /// Adds two 32-bit integers without touching the engine: Plus(2, 3) returns 5. In C#'s
        /// default unchecked context an overflowing sum wraps instead of throwing.
        /// </summary>
        public int Plus(Int32 a, Int32 b)
        {
            return a + b;
        }

        /// <summary>
        /// 准备印章证书
        /// </summary>
        /// <param name="strCertbase64">印章证书base64</param>
        /// <param name="strSkfName">文件名(盘符+路径+文件名),PIN码以末尾双#号作为分隔符</param>
        /// <param name="iKeyType">1:key盘,2:盘符,3:密码</param>
        /// <returns></returns>
        public int SetCertBase64(String strCertbase64, String strSkfName, Int32 iKeyType)
        {
            Int32 iRet = -1;
            // All three arguments reach the engine untouched, so splitting off the PIN after the
            // trailing double # and interpreting the key type happen inside the engine, not here.
            iRet = g_hps.SetCertbase64(strCertbase64, strSkfName, iKeyType);
            return iRet;
        }

        /// <summary>
        /// PDF签章
        /// </summary>
        /// <param name="strIn">输入pdf路径+文件全名</param>
        /// <param name="strFileNameOnly">输出pdf路径+文件名</param>
        /// <param name="strMsgParam">签章参数json串</param>
        /// <param name="strCn">印章证书cn项</param>
        /// <returns></returns>
        public int SetSignedData(String strIn, String strFileNameOnly, String strMsgParam, String strCn)
        {
            return g_hps.SetSignedData(strIn);
        }

        /// <summary>
        /// 二维码签章,包括验证二维码和印章2个图形
        /// </summary>
        /// <param name="strjsonParamIn">二维码URL参数json串</param>
        /// <returns></returns>
        public String GetSignQr(String strjsonParamIn)
        {
            // The JSON goes to the engine's GetHashdata, and that method's string is returned as
            // the QR result.
            return g_hps.GetHashdata(strjsonParamIn);
        }

        /// <summary>
        /// 添加PDF水印
        /// </summary>
        /// <param name="strFilePath">PDF文件</param>
        /// <param name="strftransparency">暂时弃用 -100~-1；0~1；-1透明度</param>
        /// <param name="strText">水印文本</param>
        /// <returns></returns>
        public Int32 AddWatermarkToPdf(String strFilePath, String strftransparency, String strText)
        {
            return g_hps.PDFWatermark(strFilePath, strftransparency, strText);
        }

        /// <summary>
        /// 获取pdf整个文档页面的尺寸(WIDTH.HEIGHT,像素)
        /// </summary>
        /// <param name="strFilePath">PDF文件</param>
        /// <returns></returns>
        public String GetAllPageWidth(String strFilePath)
        {
            return g_hps.GetAllPageWidth(strFilePath);
        }

        /// <summary>
        /// 获取验证二维码的URL(历史兼容)
        /// </summary>
        /// <returns></returns>
        public String GetSignQrByHis()
        {
            return g_hps.GetSignQrByHis();
        }
        /// <summary>
        /// The PDF information string goes to the engine's keyword search as is, and its answer
        /// string comes back with no parsing on this side.
        /// </summary>
        public String GetPositionByKeyWord(String strPdfInfo)
        {
            String strRet = g_hps.GetPositionByKeyWord(strPdfInfo);
            return strRet;
        }
        /// <summary>
        /// 清除内存key的PIN码
        /// </summary>
        public void HxClearPin()
        {
            // Clears the PIN held by this object's engine only; other COM objects have their own
            // engines and are not affected.
            g_hps.ClearKeyPin();
        }
        /// <summary>
        /// 获取PDF的文件页数，兼容公版接口
        /// </summary>
        /// <param name="strPdfFileName"></param>
        /// <returns></returns>
        public Int32 HxGetPageCount(String strPdfFileName)
        {
            return g_hps.HxGetPageCount(strPdfFileName);
        }
        /// <summary>
        /// 获取文件的已签名次数
        /// </summary>
        /// <param name="strPdfFileName"></param>
        /// <returns></returns>
        public Int32 GetPdfSignatureCount(String strPdfFileName)
        {
            // Passes null as the engine's second argument, so only the file name comes from the
            // caller.
            return g_hps.GetPdfSignatureCount(strPdfFileName, null);
        }
        /// <summary>
        /// SM2验签原文签名
        /// </summary>
        /// <param name="pubKey"></param>
        /// <param name="msg"></param>
        /// <param name="signdata"></param>
        /// <returns></returns>
        public bool VerifySM2SignedData(String pubKey, String msg, String signdata)
        {
            return g_hps.VerifySM2SignedData(pubKey, msg, signdata);
        }
        public String GetAnnotation(String p_strPdfFileName)
        {
            return "";
        }

        /// <summary>
        /// 外置监管确认书,编制方案确认书，编制文件离线签章确认书等家不动产签名接口
        /// </summary>
        /// <param name="fielpath">PDF文件路径全名</param>
        /// <param name="strMsgParam">签章参数json串</param>
        /// <returns></returns>
        public Int32 SavePDF(String fielpath, String strMsgParam)
        {
            return -1;
        }
        public String VerifySignatureWithSealName(String strFilePath, String strSealName)
        {
            String strRetMsg = "";
            // The engine's Boolean result in bRet is not passed back, so callers must judge the
            // outcome from the returned message alone.
            Boolean bRet = g_hps.VerifyPdfSignature(strFilePath, "123456", strSealName, out strRetMsg);
            return strRetMsg;
        }

        /// <summary>
        /// 清空已有印章
        /// </summary>
        /// <param name="p_strFileName"></param>
        /// <returns></returns>
        public String RemoveSignature(String p_strFileName)
        {
            return g_hps.RemoveSignature(p_strFileName);
        }

        /// <summary>
        /// KEY模式下使用
        /// </summary>
        /// <param name="strIn">输入库名</param>
        /// <returns></returns>
        public int InitProject(String strIn)
        {
            // The library name goes straight to the engine, and its integer code is returned as
            // is.
            return  g_hps.InitProject(strIn);
        }
        /// <summary>
        /// 读取ggzy服务器印章图片
        /// </summary>
        /// <param name="strServerUrl">http://seal-server.example:6080/Default/GetSeal</param>
        /// <returns></returns>
        public String GetSealImg(String strServerUrl)
        {
            return g_hps.GetSesealGgzy(strServerUrl);
        }
        /// <summary>
        /// 获取ggzy服务器二维码id
        /// </summary>
        /// <param name="qrcodeid"></param>
        /// <param name="strServerUrl">http://seal-server.example:6080/QrSign</param>
        /// <returns></returns>
        public String GetQrResult(String qrcodeid, String strServerUrl)
        {
            return g_hps.GetQrResult(qrcodeid, strServerUrl);
        }
        /// <summary>
        /// 回传签名后数据
        /// </summary>
        /// <param name="tobesign">tobesign</param>
        /// <param name="strServerUrl">服务器URL"http://seal-server.example:6080/QrSign"</param>
        /// <returns></returns>
        public String CreateQr(String tobesign, String strServerUrl)
        {
            return g_hps.CreateQr(tobesign, strServerUrl);
        }
        /// <summary>
        /// PDF验签
        /// </summary>
        /// <param name="strFilePath">PDF全路径起名</param>
        /// <returns>JSON</returns>
        public String VerifySignature(String strFilePath)
        {
            String strRetMsg = "";
            // Passing true selects the Boolean overload of VerifyPdfSignature rather than the
            // seal-name overload used above. Its return value is dropped, and the message text,
            // documented as JSON, is all the caller receives.
            g_hps.VerifyPdfSignature(strFilePath, "123456", true, out strRetMsg);
            return strRetMsg;
        }
        /// <summary>
        /// 获取骑缝章骑缝章JPG或.PNG图片(BASE64位)
        /// </summary>
        /// <param name="sealid">印章ID</param>
        /// <param name="begin">开始页</param>
        /// <param name="end">结束页</param>
        /// <returns></returns>
        public String GetQfImg(String sealid, int begin, int end)
        {
            String strBase64 = "";
            // begin and end are forwarded with no range check; the interface documents begin as
            // zero-based, with a default of 0.
            strBase64 = g_hps.GetQfImg(sealid, begin, end);
            return strBase64;
        }

        public string KeywordSign(String strParam)
        {
            return g_hps.doKeywordSign(strParam);
        }

        /// <summary>
        /// 释放内存资源
        /// 添加这个方法是为了提醒调用方,使用完本对象后释放资源,如果前台由于其他窗口也使用,请退出本界面后调用。
        /// </summary>
        public void FreeFileClose()
        {
            // Closes the engine held in g_hps. Because the field is never replaced, this should be
            // the last call made on the object.
            g_hps.close();
        }
    }
}
