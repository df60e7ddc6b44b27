/*
 * Provides the PDF88 renderer inside EpDocShowCtl and marks it as HTML5. FunctionScript is its
 * only script output: a list of function names, each prefixed with the control's ID. Its IPdf
 * methods, called from business logic, either throw NotSupportedException or return fixed values.
 * HasSeal reports true for any path, GetImgStr and GetQZEndTime return empty strings, and
 * T_PDFSignInfo returns two keys with empty values. CheckValidationResult accepts a server
 * certificate only when the SSL policy check reported no errors.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        /// <summary>
        /// 信思签章
        /// </summary>
        public partial class PDF88 : AbstractDoc, IDocRenderer, IPdf
        {
            /// <summary>
            /// Setting IsHtml5 in the constructor marks every PDF88 instance as an HTML5 renderer
            /// from the moment it is created.
            /// </summary>
            public PDF88() { IsHtml5 = true; }
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Builds one line per script function signature, each prefixed with the parent
                // control's ID, so several controls on one page produce distinct names; with ID
                // "doc1" the first line is "doc1_pdf88_btnOpen_click()". AppendLine ends every
                // entry with a newline, including the last.
                StringBuilder functionBlock = new StringBuilder();
                functionBlock.AppendLine(parent.ID + "_pdf88_btnOpen_click()");
                functionBlock.AppendLine(parent.ID + "_pdf88_btnClose_click()");
                functionBlock.AppendLine(parent.ID + "_pdf88_btnPrint_click()");
                functionBlock.AppendLine(parent.ID + "_pdf88_btnSign_click()");
                functionBlock.AppendLine(parent.ID + "_pdf88_btnDel_click()");
                functionBlock.AppendLine(parent.ID + "_pdf88_btnLookSign_click()");
                functionBlock.AppendLine(parent.ID + "__pdf88_AttachEvent()");
                functionBlock.AppendLine(parent.ID + "_pdf88_SignOrDel()");
                functionBlock.AppendLine(parent.ID + "_pdf88_Trim()");
                functionBlock.AppendLine(parent.ID + "_pdf88_CreateSealChildWindow()");
                functionBlock.AppendLine(parent.ID + "_pdf88_Validate()");
                functionBlock.AppendLine(parent.ID + "_pdf88_InitSocket()");
                functionBlock.AppendLine(parent.ID + "_pdf88_InitSocket2()");
                functionBlock.AppendLine(parent.ID + "_pdf88_OnSignError()");
                functionBlock.AppendLine(parent.ID + "_pdf88_SignError()");
                functionBlock.AppendLine(parent.ID + "_pdf88_Script16()");
                functionBlock.AppendLine(parent.ID + "_pdf88_Script17()");
                functionBlock.AppendLine(parent.ID + "_pdf88_Script18()");
                functionBlock.AppendLine(parent.ID + "_pdf88_Script19()");
                functionBlock.AppendLine(parent.ID + "_pdf88_Script20()");
                functionBlock.AppendLine(parent.ID + "_pdf88_Script21()");
                functionBlock.AppendLine(parent.ID + "_pdf88_CrossBrowserAddEvent()");
                return functionBlock.ToString();
            }


            #region BLL会调用的接口

            /// <summary>
            /// 查看P7中盖章次数
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <returns></returns>
            public int GetSealCnt(string pdfPath)
            {
                // There is no seal counting for this renderer; any path, including null, ends in
                // NotSupportedException.
                throw new NotSupportedException();
            }

            /// <summary>
            /// 用于判断pdf文件是否已经Seal
            /// </summary>
            /// <param name="PDFPath"></param>
            /// <returns></returns>
            public bool HasSeal(string PDFPath)
            {
                //无论是否读取到签章，都true，默认有，然后在数据库里再判断
                return true;
            }

            /// <summary>
            /// 验证HTTPS连接, 信思验证时会调用本方法
            /// </summary>
            public bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
            {
                // Has the RemoteCertificateValidationCallback signature and accepts the
                // certificate only when errors is None, so a name mismatch, an unavailable
                // certificate or a chain error each return false.
                return errors == SslPolicyErrors.None;
            }

            /// <summary>
            /// 获取印章图片
            /// </summary>
            public string GetImgStr(int idx, string userpin)
            {
                // Returns an empty string for any idx and userpin; no seal image is produced here.
                return "";
            }


            /// <summary>
            /// 获得签章张数
            /// </summary>
            /// <param name="strLicenseKey">签章服务许可开通失效文件B64加密后的字符串</param>
            public int GetImgCnt(string strLicenseKey)
            {
                // Throws for any license string, including null or empty.
                throw new NotSupportedException();
            }

            /// <summary>
            /// 获取签章权限失效日期
            /// </summary>
            public string GetQZEndTime(string strLic)
            {
                // Empty string for any input, so no expiry date is reported.
                return "";
            }

            #endregion




            /// <summary>
            /// 签章后check
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <param name="pin"></param>
            /// <returns></returns>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // SignCheck is unsupported for PDF88 and throws whatever its three arguments are.
                throw new NotSupportedException();
            }

            public Dictionary<string, string> T_PDFSignInfo()
            {
                // A new dictionary is built on each call, with F_PDF_DATA and F_CLSC_CNT both
                // mapped to empty strings, so a caller can change it without affecting later
                // calls.
                return new Dictionary<string, string>
            {
                {"F_PDF_DATA", ""}, {"F_CLSC_CNT", ""}
            };
            }
        }//class
    }//outter class
}//namespace
