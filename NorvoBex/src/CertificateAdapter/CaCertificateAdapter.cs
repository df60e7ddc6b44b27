/*
 * Implements the NorvoBex.CommonCA contract mostly with fixed answers: initialisation reports 1,
 * certificate queries and signing return empty strings, and verification reports "9017".
 * DataVerifyOnServer does the only network work: it reads a URL from app settings, hex-encodes the
 * three inputs with ToHexString and posts them through PostDataToWebUrl, but the reply never
 * changes its result. EpClientJS emits one of two client-side scripts, chosen by the inherited
 * UseCustomLayOut flag. No method here depends on another being called first, and the only
 * instance state set here is the ProgID array from the constructor.
 */
using System;
using System.Linq;
using System.Text;
using static NorvoBex.CABase;
using System.Configuration;
using System.IO;
using System.Net;
using System.Windows.Forms;

using System.Web;

namespace CertificateAdapter
{
    /// <summary>
    /// 已经过时，由于没有需求考虑，咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class CaCertificateAdapter : NorvoBex.CommonCA
    {
        /// <summary>
        /// GetProgID returns this array itself, not a copy, so a caller that writes into it changes
        /// what later calls see.
        /// </summary>
        private string[] _ProgID;

        public CaCertificateAdapter()
        {
            // Two empty entries; nothing in this class resizes or fills the array afterwards.
            _ProgID = new string[] { "", "" };
        }

        public override int CAType()
        {
            return 134;
        }

        public override string[] GetProgID()
        {
            return _ProgID;
        }

        /// <summary>
        /// Ignores lLogSeverity and reports success with 1; 0 is the failure value and is returned
        /// only from the catch, after logging.
        /// </summary>
        public override int CAInit(int lLogSeverity)
        {
            try
            {

                return 1;
            }
            catch (Exception e)
            {
                base.WriteLog(LogLevel.ERROR, "CAInit执行失败。" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return 0;
            }
        }



        public override void CAClose()
        {

        }


        /// <summary>
        /// Does not read the init type, file or serial number, or app id, and reports 1; no
        /// certificate is loaded, so the getters below return empty strings whether or not this
        /// ran.
        /// </summary>
        public override int CertInit(int lInitType, String strInFileOrSN, String szAppID)
        {
            try
            {
                return 1;
            }
            catch (Exception e)
            {
                base.WriteLog(LogLevel.ERROR, "CertInit执行失败。" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return 0;
            }
        }

        public override String GetCertSN()
        {
            try
            {

                return "";
            }
            catch (Exception e)
            {
                base.WriteLog(LogLevel.ERROR, "GetCertSN执行失败。" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }

        public override String GetCertUnitName()
        {
            try
            {

                return "";
            }
            catch (Exception e)
            {
                base.WriteLog(LogLevel.ERROR, "GetCertUnitName执行失败。" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }

        public override String GetCertValidDate()
        {
            try
            {

                return "";
            }
            catch (Exception e)
            {
                base.WriteLog(LogLevel.ERROR, "GetCertValidDate执行失败。" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// strInFileOrSN is not read; the result is "" for any input.
        /// </summary>
        public override String GetCertDN(String strInFileOrSN)
        {

            try
            {
                return "";
            }
            catch (Exception e)
            {
                base.WriteLog(LogLevel.ERROR, "GetCertDN执行失败。" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }


        public override String GetCertConext()
        {

            try
            {
                return "";
            }
            catch (Exception e)
            {
                base.WriteLog(LogLevel.ERROR, "GetCertConext执行失败。" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Produces no signature: the result is "" for any data and attach_attr, and the error path
        /// appends the input data to the log message.
        /// </summary>
        public override string SignData(string to_be_signed_data, short attach_attr)
        {
            try
            {
                return "";
            }
            catch (Exception e)
            {
                base.WriteLog(LogLevel.ERROR, "SignData执行失败。" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace + "数据:" + to_be_signed_data);
                return "";
            }
        }

        /// <summary>
        /// Every path returns "9017", whatever certificate, data or signature is passed; cert_type,
        /// time_check and the other flags are not read.
        /// </summary>
        public override String DataVerify(String user_cert, String src_data, String sign_value, short cert_type, String verify_content, short attach_attr, short time_check)
        {
            try
            {
                return "9017";
            }
            catch (Exception e)
            {
                base.WriteLog(LogLevel.ERROR, "DataVerify执行失败。" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace
                    + "user_cert:" + user_cert + "src_data:" + src_data + "sign_value:" + sign_value);
                return "9017";
            }
        }


        /// <summary>
        /// Requires the AlvorioCaDataVerifyWebUrl app setting; without it a plain Exception is
        /// thrown before any request is made.
        /// </summary>
        public override String DataVerifyOnServer(String user_cert, String src_data, String sign_value)
        {
            string dataVerifyWebUrl = "";
            if (ConfigurationManager.AppSettings["AlvorioCaDataVerifyWebUrl"] != null)
            {
                dataVerifyWebUrl = ConfigurationManager.AppSettings["AlvorioCaDataVerifyWebUrl"];
            }
            else
            {
                throw new Exception("未找到配置DataVerifyWebUrl。");
            }

            // Callers pass (original data, certificate, signature), in that order, whatever the parameter names say.
            string requestString = "sign_value=" + ToHexString(sign_value) + "&src_data=" + ToHexString(user_cert) + "&user_cert=" + ToHexString(src_data);
            // The server's reply is discarded, and a WebException during the post only produces a
            // log entry, so this method returns "9017" either way.
            PostDataToWebUrl(dataVerifyWebUrl, requestString);

            return "9017";
        }

        /// <summary>
        /// Sends data as a UTF-8 POST body to webPath and returns the reply as text; on a
        /// WebException it logs and returns "0000", while any other exception type propagates to
        /// the caller.
        /// </summary>
        private string PostDataToWebUrl(string webPath, string data)
        {
            try
            {
                HttpWebRequest myHttpWebRequest = (HttpWebRequest)WebRequest.Create(webPath);
                // Ten seconds, covering both GetRequestStream and GetResponse; a timeout surfaces
                // as a WebException and so ends in "0000".
                myHttpWebRequest.Timeout = 10000;
                myHttpWebRequest.Method = "POST";
                // Counts bytes, not characters: "é" is one character but 2 bytes in UTF-8.
                myHttpWebRequest.ContentLength = Encoding.UTF8.GetByteCount(data);
                Stream newStream = myHttpWebRequest.GetRequestStream();
                //开始请求
                StreamWriter requestWriter = new StreamWriter(newStream, Encoding.GetEncoding("UTF-8"));
                requestWriter.Write(data);
                // Closing flushes the writer's buffer into the request stream; without it the
                // buffered text would not reach the server before GetResponse.
                requestWriter.Close();
                // 获得响应流
                HttpWebResponse response = (HttpWebResponse)myHttpWebRequest.GetResponse();
                Stream responseStream = response.GetResponseStream();
                // The reply is decoded as GBK regardless of any charset the server declares.
                StreamReader responseReader = new StreamReader(responseStream, Encoding.GetEncoding("GBK"));
                string responseResult = responseReader.ReadToEnd();
                responseReader.Close();
                responseStream.Close();
                return responseResult;
            }
            catch (WebException e)
            {
                base.WriteLog(LogLevel.ERROR, "PostDataToWebUrl执行失败。" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                // Fixed value returned in place of a reply when the request or the response fails
                // at the network level.
                return "0000";
            }
        }

       
        /// <summary>
        /// Turns each UTF-8 byte into "0x" followed by its lowercase hex digits, with no padding or
        /// separator: "A\n" gives bytes 65 and 10 and produces "0x410xa", and an empty string gives
        /// "". The output holds only '0', 'x' and hex digits, so it can go into the form body
        /// without escaping.
        /// </summary>
        public static string ToHexString(string s)
        {
            StringBuilder sb = new StringBuilder();
            byte[] ba = Encoding.UTF8.GetBytes(s);

            for (int i = 0; i < ba.Length; i++)
            {

                // Convert.ToString with base 16 drops leading zeros, so bytes below 16 take one
                // digit, and a multi-byte character such as "é" appears as two entries,
                // "0xc30xa9".
                sb.Append("0x" + Convert.ToString(ba[i], 16));

            }
            return sb.ToString();



        }

        public override string GetCertEncrypt()
        {
            try
            {
                return "";
            }
            catch (Exception e)
            {
                base.WriteLog(LogLevel.ERROR, "GetCertEncrypt执行失败。" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }

        public override String GetEncryptSK(String in_data, String out_file)
        {
            if (File.Exists(out_file))
                return "";
            else
                return "";
        }

        public override string GetDecryptSK(string data)
        {
            return "";
        }

        /// <summary>
        /// Both script variants define csLoadFjzj, which looks up three elements by name. editType
        /// 6 shows the download element and hides the upload element; any other value does the
        /// reverse; the new-table element is hidden in every case.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbJs = new StringBuilder();
            string sAddTime = "";
            if (HttpContext.Current != null)
            {
                sAddTime = HttpContext.Current.Request.ApplicationPath + "/f_m/epclient.exe?reqid=" + DateTime.Now.Millisecond;
            }

            // The custom layout only switches visibility; the default layout also rewrites the
            // innerHTML of the element whose id is txtYs_huanjing_newfjMoreLi, and its function
            // takes an extra toUploadExecuteFun argument.
            if (this.UseCustomLayOut)
            {
                // (char)34 is the double quote, so this writes language="javascript".
                sbJs.AppendLine("<script language=" + (char)34 + "javascript" + (char)34 + ">");
                sbJs.AppendLine("function csLoadFjzj(txtbind_id,txtYs_huanjing_newfjMoreLi,txtFjUploadLi,txtFjDownLoadLi, panNewTable,editType){");
                sbJs.AppendLine("var objDownload = document.getElementsByName(txtFjDownLoadLi);");
                sbJs.AppendLine("var objUpload = document.getElementsByName(txtFjUploadLi);");
                sbJs.AppendLine("var objNewTable = document.getElementsByName(panNewTable);");
                sbJs.AppendLine("if(editType==6){");
                sbJs.AppendLine("if(objDownload.length >0){");
                sbJs.AppendLine("objDownload[0].style.display = '';}");
                sbJs.AppendLine("if(objUpload.length >0){");
                sbJs.AppendLine("objUpload[0].style.display = 'none';}");
                sbJs.AppendLine("if(objNewTable.length >0){");
                sbJs.AppendLine("objNewTable[0].style.display = 'none';}");
                sbJs.AppendLine("}else{");
                sbJs.AppendLine("if(objDownload.length > 0 ){");
                sbJs.AppendLine("objDownload[0].style.display = 'none';}");
                sbJs.AppendLine("if(objUpload.length > 0 ){");
                sbJs.AppendLine("objUpload[0].style.display = '';}");
                sbJs.AppendLine("if(objNewTable.length > 0){");
                sbJs.AppendLine("objNewTable[0].style.display = 'none';}");
                sbJs.AppendLine("}");
                sbJs.AppendLine("}");
                sbJs.AppendLine("</script>");
            }
            else
            {
                sbJs.AppendLine("<script language=" + (char)34 + "javascript" + (char)34 + ">");
                sbJs.AppendLine("function csLoadFjzj(txtbind_id,txtYs_huanjing_newfjMoreLi,txtFjUploadLi,txtFjDownLoadLi, panNewTable,editType,toUploadExecuteFun){");
                sbJs.AppendLine("var objDownload = document.getElementsByName(txtFjDownLoadLi);");
                sbJs.AppendLine("var objUpload = document.getElementsByName(txtFjUploadLi);");
                sbJs.AppendLine("var objNewTable = document.getElementsByName(panNewTable);");
                sbJs.AppendLine("if(editType==6){");
                sbJs.AppendLine("if(objDownload.length >0 ) {");
                sbJs.AppendLine("objDownload[0].style.display = '';");
                sbJs.AppendLine("var adjunctHaveHrefAstring='';");
                // Relies on a getAdjunctShowAndSelectAction function provided by the page and on
                // an element named by txtbind_id; if either is absent, the script fails in the
                // browser at this point.
                sbJs.AppendLine("adjunctHaveHrefAstring=(getAdjunctShowAndSelectAction(txtYs_huanjing_newfjMoreLi,null,document.getElementsByName(txtbind_id)[0].value,'resdyeset','black','13px'));");
                sbJs.AppendLine("document.getElementById(txtYs_huanjing_newfjMoreLi).innerHTML=adjunctHaveHrefAstring;");
                sbJs.AppendLine("}");
                sbJs.AppendLine("if(objUpload.length >0 ){");
                sbJs.AppendLine("objUpload[0].style.display = 'none';}");
                sbJs.AppendLine("if(objNewTable.length >0 ){");
                sbJs.AppendLine("objNewTable[0].style.display = 'none';}");
                sbJs.AppendLine("}else{");
                sbJs.AppendLine("if(objDownload.length >0 ){");
                sbJs.AppendLine("objDownload[0].style.display = 'none';}");
                sbJs.AppendLine("if(objUpload.length >0 ) {");
                sbJs.AppendLine("objUpload[0].style.display = '';");
                sbJs.AppendLine(" var adjunctHaveHrefAstring1 = '';");
                // Edit types other than 6 use the nocopy variant and pass toUploadExecuteFun
                // through to it.
                sbJs.AppendLine(" adjunctHaveHrefAstring1 = (getAdjunctShowAndSelectActionnocopy(txtYs_huanjing_newfjMoreLi, document.getElementsByName(txtbind_id)[0].value, 'resdyeset', 'black', '13px', toUploadExecuteFun));");
                sbJs.AppendLine(" document.getElementById(txtYs_huanjing_newfjMoreLi).innerHTML = adjunctHaveHrefAstring1;");
                sbJs.AppendLine("}");
                sbJs.AppendLine("if(objNewTable.length >0 ){");
                sbJs.AppendLine("objNewTable[0].style.display = 'none';");
                // This is the same call as for the upload element, so when both elements exist the
                // list is rendered twice and the second result replaces the first.
                sbJs.AppendLine(" var adjunctHaveHrefAstring1 = '';");
                sbJs.AppendLine(" adjunctHaveHrefAstring1 = (getAdjunctShowAndSelectActionnocopy(txtYs_huanjing_newfjMoreLi, document.getElementsByName(txtbind_id)[0].value, 'resdyeset', 'black', '13px', toUploadExecuteFun));");
                sbJs.AppendLine(" document.getElementById(txtYs_huanjing_newfjMoreLi).innerHTML = adjunctHaveHrefAstring1;");
                sbJs.AppendLine("}");
                sbJs.AppendLine("}");
                sbJs.AppendLine("}");
                sbJs.AppendLine("</script>");
            }
            return sbJs;
        }

        /// <summary>
        /// Returns an empty builder; no object markup is emitted.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbObj = new StringBuilder();


            return sbObj;
        }

        public override String EpClientAxdName() { return ""; }

        public override String ZhengShuType() { return "HEB"; }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbJs = new StringBuilder();

            return sbJs;
        }

        /// <summary>
        /// Returns 2 for any pin without examining it.
        /// </summary>
        public override int CheckUserPin(string strPin)
        {
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }
    }
}
