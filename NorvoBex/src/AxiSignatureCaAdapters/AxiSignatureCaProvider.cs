/*
 * Implements a certificate-authority provider on CertAuthBridge.CertAuthProvider that is marked
 * obsolete, and most of its overrides return fixed values. EpClientObj emits the ActiveX object
 * tags with the ids zkeySign and AxiSed. EpClientJS emits hidden form fields and a script that
 * fills them from a tcassignjson array and from zkeySign.sealData, so the object markup has to be
 * on the page before that script runs. DataVerifyOnServer and CheckUserPin report success without
 * reading their arguments. GetDeviceNum is the one member that uses the signing control: it hosts
 * an AxiSignaturePortal on a throwaway Form to read a key serial.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using NorvoBex;
using AxiSignaturePortalLib;
using System.Windows.Forms;
namespace AxiSignatureCaAdapters
{
    /// <summary>
    /// 文献法院深圳CA   不在支持
    /// </summary>	
    [Obsolete("作废，具体咨询CA组")]
    class AxiSignatureCaProvider : CertAuthBridge.CertAuthProvider
    {
        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Returns the constant 70 on every call; ReflectiveCaProvider returns 64.
            return 70;
        }
        /// <summary>
        /// 服务端验证
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="certData"></param>
        /// <param name="signedData"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string sourceData, string certData, string signedData)
        {
            try
            {
                // Returns the success constant for any sourceData, certData and signedData, since
                // none of the three is read, so server-side verification passes whatever the
                // input.
                return AlvorioConstant.signTure;
            }
            catch (Exception ex)
            {
                return AlvorioConstant.signFalse;
            }
        }
        /// <summary>
        /// 网页签章方式
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strBuilder = new StringBuilder();
            // UseCustomLayOut is inherited; both branches append the same lines, so its value does
            // not change the returned markup.
            if (UseCustomLayOut)
            {
                // The [#MSG_NO#] and [#T_CASignJSON#] placeholders are emitted verbatim and are
                // not filled here; the script then overwrites MSG_NO, CA_TXT_SIGN and
                // CA_SIGN_SIGNDATE from tcassignjson[0] and ZXSEALDATA from zkeySign, so in the
                // browser it fails if tcassignjson is empty or zkeySign is absent.
                strBuilder.AppendLine("<!--@NAME:CABegin-->");
                strBuilder.AppendLine("<input id=\"MSG_NO\" name=\"MSG_NO\" type=\"hidden\" value=\"[#MSG_NO#]\">");
                strBuilder.AppendLine("<input id=\"CA_TXT_SIGN\" name=\"CA_TXT_SIGN\" type=\"hidden\" value=\"[#T_CASignJSON#]\">");
                // CA_SIGN_TEXT, CA_SIGN_DEVICESN, CA_SIGN_KEYSN and CA_SIGN_CERT are emitted empty
                // and the script below never assigns them.
                strBuilder.AppendLine("<input id=\"CA_SIGN_TEXT\" name=\"CA_SIGN_TEXT\" type=\"hidden\">");
                strBuilder.AppendLine("<input id=\"CA_SIGN_SIGNDATE\" name=\"CA_SIGN_SIGNDATE\" type=\"hidden\">");
                strBuilder.AppendLine("<input id=\"CA_SIGN_DEVICESN\" name=\"CA_SIGN_DEVICESN\" type=\"hidden\">");
                strBuilder.AppendLine("<input id=\"CA_SIGN_KEYSN\" name=\"CA_SIGN_KEYSN\" type=\"hidden\">");
                strBuilder.AppendLine("<input id=\"CA_SIGN_CERT\" name=\"CA_SIGN_CERT\" type=\"hidden\">");
                strBuilder.AppendLine("<input id=\"ZXSEALDATA\" name=\"ZXSEALDATA\" type=\"hidden\">");
                strBuilder.AppendLine("<script>");
                strBuilder.AppendLine("document.getElementById('MSG_NO').value = tcassignjson[0].MSG_NO;");
                strBuilder.AppendLine("document.getElementById('CA_TXT_SIGN').value = tcassignjson[0].CA_TXT_SIGN;");
                strBuilder.AppendLine("document.getElementById('CA_SIGN_SIGNDATE').value = tcassignjson[0].CA_SIGN_SIGNDATE;");
                strBuilder.AppendLine("document.getElementById('ZXSEALDATA').value = zkeySign.sealData;");
                strBuilder.AppendLine("</script>");
                strBuilder.AppendLine("<!--@NAME:CAEnd-->");
            }
            else {
                strBuilder.AppendLine("<!--@NAME:CABegin-->");
                strBuilder.AppendLine("<input id=\"MSG_NO\" name=\"MSG_NO\" type=\"hidden\" value=\"[#MSG_NO#]\">");
                strBuilder.AppendLine("<input id=\"CA_TXT_SIGN\" name=\"CA_TXT_SIGN\" type=\"hidden\" value=\"[#T_CASignJSON#]\">");
                strBuilder.AppendLine("<input id=\"CA_SIGN_TEXT\" name=\"CA_SIGN_TEXT\" type=\"hidden\">");
                strBuilder.AppendLine("<input id=\"CA_SIGN_SIGNDATE\" name=\"CA_SIGN_SIGNDATE\" type=\"hidden\">");
                strBuilder.AppendLine("<input id=\"CA_SIGN_DEVICESN\" name=\"CA_SIGN_DEVICESN\" type=\"hidden\">");
                strBuilder.AppendLine("<input id=\"CA_SIGN_KEYSN\" name=\"CA_SIGN_KEYSN\" type=\"hidden\">");
                strBuilder.AppendLine("<input id=\"CA_SIGN_CERT\" name=\"CA_SIGN_CERT\" type=\"hidden\">");
                strBuilder.AppendLine("<input id=\"ZXSEALDATA\" name=\"ZXSEALDATA\" type=\"hidden\">");
                strBuilder.AppendLine("<script>");
                strBuilder.AppendLine("document.getElementById('MSG_NO').value = tcassignjson[0].MSG_NO;");
                strBuilder.AppendLine("document.getElementById('CA_TXT_SIGN').value = tcassignjson[0].CA_TXT_SIGN;");
                strBuilder.AppendLine("document.getElementById('CA_SIGN_SIGNDATE').value = tcassignjson[0].CA_SIGN_SIGNDATE;");
                strBuilder.AppendLine("document.getElementById('ZXSEALDATA').value = zkeySign.sealData;");
                strBuilder.AppendLine("</script>");
                strBuilder.AppendLine("<!--@NAME:CAEnd-->");            
            }
            return strBuilder;
        }
        public override StringBuilder EpClientObj() {
			StringBuilder strBuilder = new StringBuilder();			
            // The id zkeySign must match the name the EpClientJS script reads sealData from.
            strBuilder.AppendLine(" <object classid=\"clsid:05ec457f-2863-4507-bf1f-4a64e4af1722\" id=\"zkeySign\" codebase=\"/AxClient/zkeySign.exe#version=4,5,0,0\" style=\"display:none\">");
			strBuilder.AppendLine(" <object CLASSID=\"clsid:A1ECE15E-0674-4369-B68E-E70CF792886F\" id=\"AxiSed\" codebase=\"/AxClient/AxiSignatureXP.exe#version=6,0,0,2\" style=\"display:none\">");
			strBuilder.AppendLine(" </object>");
            return strBuilder;
        }
        public override StringBuilder EpClientJS4JS()
        {
            // This override and EpClientAxdName supply nothing: an empty builder and an empty
            // name.
            StringBuilder sqlBuilder = new StringBuilder();
            return sqlBuilder;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns>文本类CA或图片类CA</returns>
        public override string ZhengShuType()
        {
            return CAZhengShuType.TEXT_CA;
        }
        /// <summary>
        /// 检测证书口令是否连续错三次
        /// </summary>
        /// <param name="password"></param>
        /// <returns>返回 0：连续错三次  1：口令或证书错误  2：成功</returns>
        public override int CheckUserPin(string password)
        {
            // Returns 2 for any password without opening the key, so the PIN is never checked by
            // this provider.
            return 2;
        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns>获取索引</returns>
        public override string GetDeviceNum()
        {
            AxiSignaturePortal sign = null;
            Form myForm = null;
            try
            {
                // BeginInit, adding the control to a Form, then EndInit gives the ActiveX control
                // a container before WebShowInternalMsg and WebGetKeySn are called; the Form is
                // never shown.
                sign = new AxiSignaturePortal();
                sign.BeginInit();
                myForm = new Form();
                myForm.Controls.Add(sign);
                sign.EndInit();
                sign.WebShowInternalMsg(false);
                string index = sign.WebGetKeySn();
                return index;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally {
                // Only the control is disposed, and the Form reference is just dropped; an
                // exception from the try block still passes through this cleanup before it
                // propagates.
                if (sign != null) { sign.Dispose(); }
                myForm = null;
            }
        }
    }
}
