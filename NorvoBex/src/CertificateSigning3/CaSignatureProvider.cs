/*
 * Implements the CertificateSigner overrides for one signing device. It creates a COM object from
 * a fixed class ID, then reaches it by late binding with Type.InvokeMember for certificate
 * queries, seal lookup, signature checks and envelope decryption. caObject is set by CAInit, and
 * lazily by DataVerifyOnServer, so CAInit must run before the other instance calls. certImported
 * and encryptCert carry state from one call to the next. Most failures are logged and turned into
 * "" or 0. EpClientJS and EpClientObj build the browser-side script and object tags, and
 * CheckUserPin and GetDeviceNum host ActiveX controls inside a Form that is never shown.
 */
using AxiSignaturePortal_GTXDLib;
using CertificateBridge5;
using NorvoBex;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace CertificateSigning3
{
    /// <summary>
    /// Every call to the device object goes through reflection by method name, so a misspelled name
    /// or a wrong argument count only fails at run time, inside each method's catch.
    /// </summary>
    class CaSignatureProvider : CertificateSigner
    {
        /// <summary>
        /// GetProgID returns this array itself, not a copy, so a caller that writes into it changes
        /// what later calls see.
        /// </summary>
        string[] progIds = new string[2] { "", "" };
        /// <summary>
        /// Late-bound device object; it stays null until CAInit or DataVerifyOnServer creates it,
        /// and CAClose sets it back to null.
        /// </summary>
        object caObject;
        /// <summary>
        /// Once the import call returns true, CertInit and SignData no longer repeat it; a false
        /// result leaves it to be tried again on the next call.
        /// </summary>
        bool certImported = false;
        /// <summary>
        /// Cached encryption certificate in Base64; it is fetched only while empty, so the first
        /// successful fetch is kept for the life of the instance.
        /// </summary>
        string encryptCert = "";
        public CaSignatureProvider()
            : base()
        {

        }

        /// <summary>
        /// Returns a fixed code that depends on no state and no device call.
        /// </summary>
        public override int CAType()
        {
            return 62;//设备类型(1、动态cousec,2、金格,3、易通宝,4、易登,5、万达,6、上海CA,7、 10、数安时代,11、德卡1，12、德卡2,13、国税,14、吉大正元,20、渝安信通,21、天威诚信22、网龙网络23、CCA江苏金鼎，30、兆日CA，31、吉林新中数安您行，32、杭州天谷信息科技，33、福建省电子认证 38、泛网安测高科）
        }

        public override string[] GetProgID()
        {
            return progIds;//插件对应的标志
        }

        //初始化加解密服务，返回初始化结果，1：成功，0失败
        public override int CAInit(int slotNum)
        {
            try
            {
                // Resolves the COM class by CLSID; this throws if the class is not registered on
                // the machine, and the catch turns that into 0.
                Type CAType = Type.GetTypeFromCLSID(new Guid("66df20f9-add4-47de-936f-96a9eeb55f26"));
                caObject = Activator.CreateInstance(CAType);
                return 1;
            }
            catch (Exception ex)
            {
                // The message, a newline and the stack trace are shown together, and the caller
                // only sees the 0 return.
                ShowLog("初始化加解密服务失败，原因为：" + ex.Message+Environment.NewLine+"堆栈："+ex.StackTrace);
                return 0;
            }
        }
        //关闭加解密服务
        public override void CAClose()
        {
            // Only the reference is dropped; certImported and encryptCert keep their values, so
            // after a later CAInit the import is not run again if it had already succeeded.
            caObject = null;
        }
        //证书初始化
        public override int CertInit(int iconindex, string pin, string certContain)
        {
            try
            {
                // If CAInit has not run, caObject is null, GetType throws NullReferenceException,
                // and the catch returns 0.
                if (!certImported)
                {                   
                    //统一建设导入证书
                    certImported = Convert.ToBoolean(caObject
                        .GetType()
                        .InvokeMember("WebImportCert", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "", "", "" }));

                }
                // The encryption certificate is fetched whether or not the import succeeded, and a
                // null result from the device makes ToString throw, which also lands in the catch.
                if (string.IsNullOrEmpty(encryptCert))
                {
                    var encrypt = caObject
                        .GetType()
                        .InvokeMember("GetCertEncryptBase64", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "", "", "" }).ToString();
                    encryptCert = encrypt;
                }
                // The result depends only on the import flag, so a failed certificate fetch above
                // still returns 1 when the import had succeeded earlier.
                return certImported ? 1 : 0;
            }
            catch (Exception ex)
            {
                ShowLog("证书初始化失败，原因为：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return 0;
            }
        }
        //获取证书序列号 
        public override string GetCertSN()
        {
            try
            {
                // Each certificate getter asks GetSignCertInfo for one named field; this one
                // passes "SerialNumber" and returns the device's text unchanged.
                return caObject
                    .GetType()
                    .InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "SerialNumber" })
                    .ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取“证书序列号”失败" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }
        //获取证书持有者
        public override string GetCertUnitName()
        {
            try
            {
                // Keeps the second '@'-separated part of the subject CN; for "abc@Unit@x" that is
                // "Unit". A CN with no '@' makes index 1 throw, and the catch returns "".
                return caObject
                    .GetType()
                    .InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "SubjectCN" })
                    .ToString().Split(new char[] { '@' })[1];
            }
            catch (Exception ex)
            {
                ShowLog("获取证书持有者失败，原因为：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }
        //返回证书有效期
        public override string GetCertValidDate()
        {
            try
            {
                // Asks for "notAfter", so the result is the expiry end of validity, in whatever
                // text format the device returns.
                return caObject
                    .GetType()
                    .InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "notAfter" })
                    .ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书有效期失败，原因为：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }
        //获取证书提出者
        public override string GetCertDN(string mode)
        {
            try
            {
                // The mode argument is not passed on; the issuer DN is returned for any mode.
                return caObject
                    .GetType()
                    .InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "IssuerDN" })
                    .ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书DN值失败，原因为：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }
        //获取证书内容
        public override string GetCertConext()
        {
            try
            {
                // "Encode" asks GetSignCertInfo for the whole certificate as a Base64 string
                // rather than one field.
                return caObject
                    .GetType()
                    .InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "Encode" })
                    .ToString();//证书编码指要求证书为Base64编码的字符串
            }
            catch (Exception ex)
            {
                ShowLog("获取“CA硬件证书内容”失败" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        //使用证书印章在线签名签名，返回签名结果
        public override string SignData(string sealName, short UseType)
        {
            try
            {
                // Runs the same one-time import as CertInit, so SignData also works when CertInit
                // was skipped; the seal lookup below runs whatever the import returns.
                if (!certImported)
                {
                    certImported = Convert.ToBoolean(caObject
                        .GetType()
                        .InvokeMember("WebImportCert", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "", "", "" }));
                }
                // Returns the seal information string for sealName with a fixed style text and
                // false as the third argument; UseType does not affect the call.
                var varIconBmp = caObject
                   .GetType()
                   .InvokeMember("GetCurUserPDFOCXSealInfo", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { sealName, "白名黑底", false })
                   .ToString();
                return varIconBmp;
            }
            catch (Exception ex)
            {
                ShowLog("获取“印章”失败，原因为：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace+ Environment.NewLine + "印章名：" + sealName);
                return "";
            }
        }
        //验证数据的合法性
        public override string DataVerify(string certContent, string signedData, string originData, short Type, string pin, short IconIndex, short mode)
        {
            try
            {
                // Passes originData first and certContent third to WebIfSigned, with
                // "WebBase64Data" between them; the boolean result maps to one of two fixed
                // messages.
                if (Convert.ToBoolean(caObject.GetType().InvokeMember("WebIfSigned", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { originData, "WebBase64Data", certContent })))
                {
                    return "验签成功！";
                }
                return "验签失败！";
            }
            catch (Exception ex)
            {
                ShowLog("验签失败！原因：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace + Environment.NewLine + "证书序列号:" + certContent + Environment.NewLine + "原文：" + signedData + Environment.NewLine + "签名值:" + originData);
                return "验签失败！";
            }
        }
        /// <summary>
        /// 服务器验签前的数据处理，验签用到了ActiveXobject,在服务器后台运行时，提示类型未注册，所以用C#重写方法
        /// </summary>
        /// <param name="signedData"></param>
        /// <param name="src"></param>
        /// <param name="certInfo"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string signedData, string src, string certInfo)
        {
            try
            {
                // Creates the COM object here too, from the same CLSID as CAInit, so this method
                // works when CAInit was never called.
                if (caObject == null)
                {
                    Type CAType = Type.GetTypeFromCLSID(new Guid("66df20f9-add4-47de-936f-96a9eeb55f26"));
                    this.caObject = Activator.CreateInstance(CAType);
                }
                // Unlike DataVerify, the argument order here is certInfo, then "WebBase64Data",
                // then signedData, and src is not passed.
                if (Convert.ToBoolean(caObject.GetType().InvokeMember("WebIfSigned", System.Reflection.BindingFlags.InvokeMethod, null, this.caObject, new object[] { certInfo, "WebBase64Data", signedData })))
                {
                    return "验签成功！";
                }
                return "验签失败！";
            }
            catch (Exception ex)
            {
                // Logs through WriteLog at Error level instead of ShowLog, and the caller still
                // gets the same failure text as a plain mismatch.
                WriteLog(CABase.LogLevel.Error, "验签失败！原因：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "验签失败！";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Same as GetCertConext, but reads the encryption certificate through
                // GetEncryptCertInfo instead of the signing certificate.
                return caObject
                    .GetType()
                    .InvokeMember("GetEncryptCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "Encode" })
                    .ToString();//证书编码指要求证书为Base64编码的字符串
            }
            catch (Exception ex)
            {
                ShowLog("获取“CA加密证书内容”失败" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetEncryptSK(string certContain, string FilePath)
        {
            // A null or missing FilePath makes File.Exists return false, so control goes to the
            // second branch and certContain is decoded directly.
            if (System.IO.File.Exists(FilePath))
            {
                try
                {
                    ShowLog("文件路径:");
                    // Strips the CMS header, footer and line breaks. "-----BEGIN
                    // CMS-----\r\nMIIB\r\nAQ==\r\n-----END CMS-----" becomes "MIIBAQ==", a single
                    // Base64 line for the device.
                    var data = System.IO.File.ReadAllText(FilePath).Replace("-----BEGIN CMS-----", "").Replace("-----END CMS-----", "");
                    data = data.Replace("\r", "");
                    data = data.Replace("\n", "");
                    // Fills the encryption certificate cache before decryption if it is still
                    // empty; a failure here aborts the decryption through the catch.
                    if (string.IsNullOrEmpty(encryptCert))
                    {
                        var ProveCert = caObject
                     .GetType()
                     .InvokeMember("GetCertEncryptBase64", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "", "", "" }).ToString();
                        encryptCert = ProveCert;
                    }

                    // Opens the file's envelope with certContain as the third argument and
                    // "GB18030" as the text encoding, and returns the device result as a string.
                    return caObject
                        .GetType()
                        .InvokeMember("DigEnvelopVerifyAndDeEnvelop", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { data, "WebBase64Data", certContain, "GB18030" })
                        .ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("获取“秘钥”失败" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                    return "";
                }
            }
            try
            {
                // Branch taken when no file exists at FilePath; certContain itself is the encoded
                // data here.
                ShowLog("加密串:");
                if (string.IsNullOrEmpty(encryptCert))
                {
                    var ProveCert = caObject
                 .GetType()
                 .InvokeMember("GetCertEncryptBase64", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "", "", "" }).ToString();
                    encryptCert = ProveCert.ToString();
                }
                // Decodes and verifies certContain as GB18030 text with a different device method
                // than the file branch, so the two paths can differ in what they accept.
                return caObject
                    .GetType()
                    .InvokeMember("SKey_PersonalSeal_DecodeAndVerify", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { certContain, "GB18030" })
                    .ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取“秘钥”失败" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetDecryptSK(string encrypedSK)
        {
            try
            {
                // Opens an envelope given directly as a Base64 string, with no file and no
                // certificate argument, and returns the result or "" on failure.
                return caObject
                    .GetType()
                    .InvokeMember("WebDigEnvelopDeEnvelop", System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { encrypedSK, "WebBase64Data" })
                    .ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取解密秘钥失败" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// The emitted function takes the method name as its first argument and any further values
        /// after it. The function drives the element with id epObject that EpClientObj writes, so
        /// both outputs have to end up on the same page.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // Both branches emit the same function and differ only in the WebOpenDevice case near
            // its end.
            if (UseCustomLayOut) //自定义印章布局
            {
                // The function name is fixed text that the page's callers must use exactly as
                // written.
                script.AppendLine("function kAfEsa5Ua6XzaLuITA3(scriptMethodName) {");
                script.AppendLine("var rtn = {");
                script.AppendLine("SealType: 23,");
                script.AppendLine("SignData:\"\",");
                script.AppendLine("ErrMsg: \"\",");
                script.AppendLine("ErrCodeHex: \"\",");
                script.AppendLine("ErrCodeDex: \"\" ");
                script.AppendLine("};");
                // This first switch only filters names. ConfigActiveX returns at once, the four
                // listed names go on to the device call, and WebGenSeal_SignData needs at least
                // one value after the name.
                script.AppendLine("switch (scriptMethodName) {");
                script.AppendLine("case \"ConfigActiveX\":");
                script.AppendLine("return rtn;");
                script.AppendLine("case \"Init\":");
                script.AppendLine("case \"GetDeviceNum\":");
                script.AppendLine("case \"CheckUserPin\":");
                script.AppendLine("case \"WebOpenDevice\":");
                script.AppendLine("break;");
                script.AppendLine("case \"WebGenSeal_SignData\":");
                // arguments.length counts the method name too, so WebGenSeal_SignData("x") with no
                // value gives 1 and returns the count error.
                script.AppendLine("if (arguments.length < 2) {");
                script.AppendLine("rtn.ErrMsg = \"参数个数不对: \" + scriptMethodName + \"(需要2个，实有\" + arguments.length + \"个)\";");
                script.AppendLine("return rtn;");
                script.AppendLine("}");
                script.AppendLine("break;");
                // CloseDevice and FormatCert report code 0 without touching the device; any other
                // unlisted name returns an error message with SealType changed to 20.
                script.AppendLine("default:");
                script.AppendLine("if (scriptMethodName == \"CloseDevice\") {");
                script.AppendLine("rtn.ErrCodeHex = 0;");
                script.AppendLine("return rtn;");
                script.AppendLine("}");
                script.AppendLine("if (scriptMethodName == \"FormatCert\") {");
                script.AppendLine("rtn.ErrCodeHex = 0;");
                script.AppendLine("return rtn;");
                script.AppendLine("}");
                script.AppendLine("rtn.ErrMsg=\"不存在此控件方法: \" + scriptMethodName + \"(GTXD)\";");
                script.AppendLine("rtn.SealType = 20;");
                script.AppendLine("return rtn;");
                script.AppendLine("}");
                // Drops the method name, so a call with ("Init", a, b) passes [a, b] on to
                // SignTools.
                script.AppendLine("var paras = Array.prototype.slice.call(arguments, 1);");
                script.AppendLine("var rtnValue = EpSignTools.SignTools(epObject, scriptMethodName, paras); ");
                // A string result shaped like "~~method~~<id>:Name(args)" is treated as a redirect
                // to another tool method, not as an error message.
                script.AppendLine("if (typeof (rtnValue) == \"string\" && /~~method~~<([\\d\\w_]*)>:(\\w+)(\\((.*?)\\)){0,1}/g.test(rtnValue)) {");
                // Example: "~~method~~<x>:Foo(1,'a')" gives $4 = "1,'a'" and $2 = "Foo", so paras
                // becomes [1,'a'] and EpSignTools.Foo(epObject, paras) is called. The legacy
                // RegExp.$ values come from the test just above, so nothing may run another regex
                // in between.
                script.AppendLine("paras = new Function(\"return [\" + RegExp.$4 + \"];\")();");
                script.AppendLine("rtnValue = eval(\"EpSignTools.\" + RegExp.$2 + \"(epObject,paras)\");");
                script.AppendLine("}");
                // Normalises the result by its type. A number ≤ 0 becomes hex 0xfffffffe and
                // decimal -2, the 32-bit unsigned and signed forms of the same value; a positive
                // number becomes 0.
                script.AppendLine("switch (typeof (rtnValue)) {");
                script.AppendLine("case \"number\":");
                script.AppendLine("if (rtnValue <= 0) {");
                script.AppendLine("rtn.ErrCodeHex = 0xfffffffe");
                script.AppendLine("rtn.ErrCodeDex = -2");
                script.AppendLine("} else {");
                script.AppendLine("rtn.ErrCodeHex = 0");
                script.AppendLine("rtn.ErrCodeDex = 0");
                script.AppendLine("}");
                script.AppendLine("break;");
                // Only these three names get ErrCode parsed into hex and decimal; every object
                // result has its ErrMsg passed through hexBstr.
                script.AppendLine("case \"object\":");
                script.AppendLine("if (scriptMethodName == \"GetDeviceNum\" ||");
                script.AppendLine("scriptMethodName == \"CheckUserPin\" ||");
                script.AppendLine("scriptMethodName == \"WebGetBase64Data\") {");
                script.AppendLine("var dex = parseInt(rtnValue.ErrCode,10);");
                script.AppendLine("if (dex < 0) {");
                // Turns a negative code into its 32-bit unsigned hex form: -2 + 4294967295 + 1 =
                // 4294967294, printed as "fffffffe". A code of 5 stays "5".
                script.AppendLine("rtnValue.ErrCodeHex = (dex + 0xffffffff + 1).toString(16);");
                script.AppendLine("rtnValue.ErrCodeDex = dex;");
                script.AppendLine("} else {");
                script.AppendLine("rtnValue.ErrCodeHex = dex.toString(16);");
                script.AppendLine("rtnValue.ErrCodeDex = dex;");
                script.AppendLine("}");
                script.AppendLine("}");
                script.AppendLine("rtnValue.ErrMsg = Epoints.Utils.Http.hexBstr(rtnValue.ErrMsg);");
                script.AppendLine("break;");
                // A string result that was not a redirect is returned as the error message, and
                // SignData stays empty.
                script.AppendLine("case \"string\":");
                script.AppendLine("rtn.ErrMsg = rtnValue");
                script.AppendLine("return rtn");
                script.AppendLine("default:");
                script.AppendLine("rtn.ErrMsg = \"未知返回值类型\";");
                script.AppendLine("return rtn;");
                script.AppendLine("}");
                // Copies the codes from the device result into the reply object before the
                // per-method handling below.
                script.AppendLine("rtn.ErrCodeHex = rtnValue.ErrCodeHex;");
                script.AppendLine("rtn.ErrCodeDex = rtnValue.ErrCodeDex;");
                // Only these cases fill SignData: GetDeviceNum copies Result, and CheckUserPin
                // turns Result into true only when it equals 1.
                script.AppendLine("switch (scriptMethodName) {");
                script.AppendLine("case \"GetDeviceNum\":");
                script.AppendLine("rtn.SignData = rtnValue.Result;");
                script.AppendLine("break;");
                script.AppendLine("case \"CheckUserPin\":");
                // CheckUserPin always reports ErrCodeHex 4, whatever code was copied from the
                // device just above.
                script.AppendLine("var bln = 1 == rtnValue.Result;");
                script.AppendLine("rtn.ErrCodeHex = 4;");
                script.AppendLine("rtn.SignData = bln;");
                script.AppendLine("break;");
                script.AppendLine("case \"WebOpenDevice\":");
                // In the custom layout, WebOpenDevice reads a value for index 2 through getValue,
                // with a default text supplied. It stores that value in a script-local variable
                // also named script.
                script.AppendLine("script = Epoints.Utils.getValue(arguments, 2, \"用印\");");
                script.AppendLine("if (arguments.length == 3) {");
                // Only a call with exactly two values after the name fetches data. The read value
                // plus "$#$" goes to WebGetBase64Data, and the ErrCode of that result is converted
                // the same way as above.
                script.AppendLine("var cmdResult = new String(script + \"$#$\");");
                script.AppendLine("var base64Data = epObject.WebGetBase64Data(cmdResult);");
                script.AppendLine("var dex = parseInt(base64Data.ErrCode, 10);");
                script.AppendLine("if (dex < 0) {");
                script.AppendLine("base64Data.ErrCodeHex = (dex + 0xffffffff + 1).toString(16);");
                script.AppendLine("base64Data.ErrCodeDex = dex;");
                script.AppendLine("} else {");
                script.AppendLine("base64Data.ErrCodeHex = dex.toString(16);");
                script.AppendLine("base64Data.ErrCodeDex = dex;");
                script.AppendLine("}");
                script.AppendLine("rtn.ErrCodeHex = base64Data.ErrCodeHex;");
                script.AppendLine("rtn.ErrCodeDex = base64Data.ErrCodeDex;");
                script.AppendLine("rtn.ErrMsg = base64Data.ErrMsg;");
                script.AppendLine("rtn.SignData = base64Data.Result;");
                script.AppendLine("}");
                script.AppendLine("break;");
                script.AppendLine("}");
                script.AppendLine("return rtn;");
                script.AppendLine("}");              
            }
            else
            {
                // Standard layout: the same function text as the custom branch up to the final
                // switch.
                script.AppendLine("function kAfEsa5Ua6XzaLuITA3(scriptMethodName) {");
                script.AppendLine("var rtn = {");
                script.AppendLine("SealType: 23,");
                script.AppendLine("SignData:\"\",");
                script.AppendLine("ErrMsg: \"\",");
                script.AppendLine("ErrCodeHex: \"\",");
                script.AppendLine("ErrCodeDex: \"\" ");
                script.AppendLine("};");
                script.AppendLine("switch (scriptMethodName) {");
                script.AppendLine("case \"ConfigActiveX\":");
                script.AppendLine("return rtn;");
                script.AppendLine("case \"Init\":");
                script.AppendLine("case \"GetDeviceNum\":");
                script.AppendLine("case \"CheckUserPin\":");
                script.AppendLine("case \"WebOpenDevice\":");
                script.AppendLine("break;");
                script.AppendLine("case \"WebGenSeal_SignData\":");
                script.AppendLine("if (arguments.length < 2) {");
                script.AppendLine("rtn.ErrMsg = \"参数个数不对: \" + scriptMethodName + \"(需要2个，实有\" + arguments.length + \"个)\";");
                script.AppendLine("return rtn;");
                script.AppendLine("}");
                script.AppendLine("break;");
                script.AppendLine("default:");
                script.AppendLine("if (scriptMethodName == \"CloseDevice\") {");
                script.AppendLine("rtn.ErrCodeHex = 0;");
                script.AppendLine("return rtn;");
                script.AppendLine("}");
                script.AppendLine("if (scriptMethodName == \"FormatCert\") {");
                script.AppendLine("rtn.ErrCodeHex = 0;");
                script.AppendLine("return rtn;");
                script.AppendLine("}");
                script.AppendLine("rtn.ErrMsg=\"不存在此控件方法: \" + scriptMethodName + \"(GTXD)\";");
                script.AppendLine("rtn.SealType = 20;");
                script.AppendLine("return rtn;");
                script.AppendLine("}");
                script.AppendLine("var paras = Array.prototype.slice.call(arguments, 1);");
                script.AppendLine("var rtnValue = EpSignTools.SignTools(epObject, scriptMethodName, paras); ");
                script.AppendLine("if (typeof (rtnValue) == \"string\" && /~~method~~<([\\d\\w_]*)>:(\\w+)(\\((.*?)\\)){0,1}/g.test(rtnValue)) {");
                script.AppendLine("paras = new Function(\"return [\" + RegExp.$4 + \"];\")();");
                script.AppendLine("rtnValue = eval(\"EpSignTools.\" + RegExp.$2 + \"(epObject,paras)\");");
                script.AppendLine("}");
                script.AppendLine("switch (typeof (rtnValue)) {");
                script.AppendLine("case \"number\":");
                script.AppendLine("if (rtnValue <= 0) {");
                script.AppendLine("rtn.ErrCodeHex = 0xfffffffe");
                script.AppendLine("rtn.ErrCodeDex = -2");
                script.AppendLine("} else {");
                script.AppendLine("rtn.ErrCodeHex = 0");
                script.AppendLine("rtn.ErrCodeDex = 0");
                script.AppendLine("}");
                script.AppendLine("break;");
                script.AppendLine("case \"object\":");
                script.AppendLine("if (scriptMethodName == \"GetDeviceNum\" ||");
                script.AppendLine("scriptMethodName == \"CheckUserPin\" ||");
                script.AppendLine("scriptMethodName == \"WebGetBase64Data\") {");
                script.AppendLine("var dex = parseInt(rtnValue.ErrCode,10);");
                script.AppendLine("if (dex < 0) {");
                script.AppendLine("rtnValue.ErrCodeHex = (dex + 0xffffffff + 1).toString(16);");
                script.AppendLine("rtnValue.ErrCodeDex = dex;");
                script.AppendLine("} else {");
                script.AppendLine("rtnValue.ErrCodeHex = dex.toString(16);");
                script.AppendLine("rtnValue.ErrCodeDex = dex;");
                script.AppendLine("}");
                script.AppendLine("}");
                script.AppendLine("rtnValue.ErrMsg = Epoints.Utils.Http.hexBstr(rtnValue.ErrMsg);");
                script.AppendLine("break;");
                script.AppendLine("case \"string\":");
                script.AppendLine("rtn.ErrMsg = rtnValue");
                script.AppendLine("return rtn");
                script.AppendLine("default:");
                script.AppendLine("rtn.ErrMsg = \"未知返回值类型\";");
                script.AppendLine("return rtn;");
                script.AppendLine("}");
                script.AppendLine("rtn.ErrCodeHex = rtnValue.ErrCodeHex;");
                script.AppendLine("rtn.ErrCodeDex = rtnValue.ErrCodeDex;");
                script.AppendLine("switch (scriptMethodName) {");
                script.AppendLine("case \"GetDeviceNum\":");
                script.AppendLine("rtn.SignData = rtnValue.Result;");
                script.AppendLine("break;");
                script.AppendLine("case \"CheckUserPin\":");
                script.AppendLine("var bln = 1 == rtnValue.Result;");
                script.AppendLine("rtn.ErrCodeHex = 4;");
                script.AppendLine("rtn.SignData = bln;");
                script.AppendLine("break;");
                // Without a custom layout, WebOpenDevice returns only the codes copied above and
                // leaves SignData empty.
                script.AppendLine("case \"WebOpenDevice\":");
                script.AppendLine("break;");
                script.AppendLine("}");
                script.AppendLine("return rtn;");
                script.AppendLine("} ");
            }
            // Returns the builder unflattened so the caller decides where the script text goes.
            return script;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            // Writes three 1×1 object tags. Only epObject is used by the EpClientJS function; the
            // other two ids do not appear in it.
            script.AppendLine("<object id=\"epObject\" width=1 height=1 classid=\"clsid:D7E42A4E-8E6B-4BB9-AFE1-21E01FEDA4F2\"></object>");
            script.AppendLine("<object id=\"poiteasysignFormat\" classid=\"clsid:4AEBCB68-F29F-800C-9BB0-DC23EC1D5F5F\" width=\"1\" height=\"1\"");
            script.AppendLine("ViewAstext>");
            script.AppendLine("</object>");
            script.AppendLine("<object id=\"poiteasysignRead\" classid=\"clsid:2F47E8BE-F3B9-8B23-8DDB-60B7336AE742\" width=\"1\" height=\"1\">");
            script.AppendLine("</object>");
            return script;
        }

        public override int CheckUserPin(string slotNum)
        {
            // This uses a different ActiveX control from the COM object the other methods use, so
            // the PIN check does not depend on CAInit.
            AxIWEBOALib.AxDocEdit axDocEdit1 = null;
            try
            {
                axDocEdit1 = new AxIWEBOALib.AxDocEdit();
                // Adding the control to a Form gives it a container between BeginInit and EndInit.
                // The form is never shown, and nothing here disposes the form or the control.
                Form hostForm = new Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).BeginInit();
                hostForm.Controls.Add(axDocEdit1);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).EndInit();

                // Passes the fixed first argument 4, the slot and the fixed "#ACTIVEDOC#" text;
                // only a control result of exactly 1 counts as a correct PIN.
                if (axDocEdit1.CheckUserPin(4, slotNum, "#ACTIVEDOC#") == 1)
                    return 1;
                else
                    return 0;
            }
            catch
            {
                // Any exception, including a control that is not registered, gives 2, so callers
                // can tell errors apart from a wrong PIN (0).
                return 2;
            }
            finally
            {
                axDocEdit1 = null;
            }
        }
        public override string GetDeviceNum()
        {
            // Hosted like the control in CheckUserPin, but this one is disposed in finally on both
            // success and failure.
            AxiSignaturePortal_GTXD axiGTXD = null;
            try
            {
                axiGTXD = new AxiSignaturePortal_GTXD();
                ((System.ComponentModel.ISupportInitialize)(axiGTXD)).BeginInit();
                Form hostForm = new Form();
                hostForm.Controls.Add(axiGTXD);
                ((System.ComponentModel.ISupportInitialize)(axiGTXD)).EndInit();

                // Turns off the control's own messages before reading the key serial number, which
                // is returned unchanged.
                axiGTXD.WebShowInternalMsg(false);
                return axiGTXD.WebGetKeySn();
            }
            catch (Exception ex)
            {
                // Unlike most methods here, failures are not logged or converted; the exception
                // reaches the caller.
                throw ex;
            }
            finally
            {
                if (axiGTXD != null)
                    axiGTXD.Dispose();
            }
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call with three fixed entries: the provider code, a
            // display name and a version string.
            Dictionary<string, string> pInfo = new Dictionary<string, string>();
            pInfo.Add("provider", "GTXD");
            pInfo.Add("providerName", "飞天诚信-GTXD(指纹)");
            pInfo.Add("version", "2.0.0.0");
            return pInfo;
        }
    }
}
