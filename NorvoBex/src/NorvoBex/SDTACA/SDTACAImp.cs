/*
 * Supplies one certificate-authority implementation on top of SDLWCAImp, with server-side calls
 * and generated browser code for the same key. CertInit reads the user list from the inherited
 * g_clsGALNEVO object through late-bound InvokeMember calls and stores the chosen entry in
 * ClientID. GetDecryptSK later passes that ClientID back to the same object, so CertInit has to
 * run first. DataVerifyOnServer loads an interop assembly only at run time, points its
 * verification client at the "host:port" in the CAVerifyURL setting and maps the reply to "0" or
 * "1". EpClientObj emits the page objects, and EpClientJS emits script that calls them by the same
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Management;
using System.ComponentModel;


using log4net;
using log4net.Config;
using NorvoBex.SDLWCA;
/// <summary>
/// 调用方式
/// *********************************
/// SDTACA
/// *********************************
/// </summary>

namespace NorvoBex.SDTACA
{
    /// <summary>
    /// 山东天安合成
    /// </summary>
    class SDTACAImp:SDLWCAImp
    {
        /// <summary>
        /// ProgIDs reported by GetProgID; the same array instance is returned on every call.
        /// </summary>
        private string[] ProgIDS = new string[2] {
            "PDFREADER_OCX.PDFReader_OCXCtrl.1",
            "SDCASecurityClient.CASecurityClient.1" 
        };
        public override int CAType()
        {
            return 186;
        }
        public override  string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// CertType, szSignCert and szEncCert are not read; the result comes only from the COM
        /// object's user list, and the method returns 1 on success or 0 after logging any
        /// exception.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The value returned by this call is discarded; only an exception from it stops
                // initialisation.
                g_clsGALNEVO.GetType().InvokeMember("SOF_InitialVar", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { "CERTID", "KeyLoginPolicy", "0" });
                object L_objTemp = g_clsGALNEVO.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { });
              
                // The check is greater than zero, not at least zero, so a list that begins with
                // "&&&" (index 0) or has no separator skips splitting and is stored whole as
                // ClientID. A null result throws here and ends in the catch, returning 0.
                if (L_objTemp.ToString().IndexOf("&&&") > 0)
                { 
                    String[] clientIds = Regex.Split(L_objTemp.ToString(), "&&&", RegexOptions.IgnoreCase);
                    // Only the first entry that appears twice in a row is used. For example
                    // "A&&&A&&&B" splits into "A", "A", "B", so ClientID becomes "A". If no two
                    // neighbouring entries match, the first entry is used.
                    ClientID = clientIds[0];
                    for (int i = 0; i + 1 < clientIds.Length; i++)
                    {
                        if (clientIds[i] == clientIds[i + 1])
                        {
                            ClientID = clientIds[i];
                            break;
                        }
                    }
                }
                else
                {
                    // Single-user case: the whole returned text, even an empty one, becomes
                    // ClientID.
                    ClientID = L_objTemp.ToString();
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("SDTACA证书初始化异常：" + ex.Message + Environment.NewLine + "SDTACA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 动态加载com对象。
        /// </summary>
        /// <returns>返回Type类。</returns>
        private Type GetDynCAType()
        {
            String szRoot = System.Web.HttpContext.Current != null ? System.Web.HttpContext.Current.Server.MapPath("~\\bin") : System.Windows.Forms.Application.StartupPath;
            System.Reflection.Assembly oAssembly;
            try
            {
                // The interop assembly is loaded from the web application's bin folder when hosted
                // by a web server, otherwise from the application's startup folder. Any
                // load failure is replaced by a fixed message, and the original exception is not
                // kept.
                oAssembly = System.Reflection.Assembly.LoadFile(szRoot + "\\Interop.NetONEX.dll");
            }
            catch
            {
                throw new Exception("CA模块文件[Interop.NetONEX.dll]丢失，请从DllImport获取。");
            }
            // A null type means the assembly loaded but has no class with that full name, which is
            // reported separately from a failed load.
            System.Type oType = oAssembly.GetType("NetONEX.MainXClass");
            if (oType == null)
            {
                throw new Exception("CA模块丢失，请检查。");
            }
            return oType;
        }
        /// <summary>
        /// 解密。
        /// </summary>
        /// <param name="strData">strData</param>
        /// <returns>返回String对象。</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decrypts with the ClientID chosen by CertInit. Any exception, including a null
                // result from the COM call, is logged and turned into an empty string.
                return g_clsGALNEVO.GetType().InvokeMember("SOF_DecodeP7EnvelopedData",BindingFlags.InvokeMethod,null,g_clsGALNEVO,new object[]{ClientID,strData}).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("SDTACA数据解密异常：" + ex.Message + Environment.NewLine + "SDTACA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 服务器端验签。
        /// </summary>
        /// <param name="OrgDate">OrgDate</param>
        /// <param name="Cer">Cer</param>
        /// <param name="Ds">Ds</param>
        /// <returns>返回String对象。</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                //-------------------------------------------------
                //  注意：以下代码必须在运行时动态加载对象，否则会导致安装程序在没有安装CA驱动的机器上安装不成功！
                //-------------------------------------------------
                System.Object oSvs;
                System.Object oBase64;
                // The interop types are resolved through GetDynCAType on every call; nothing is
                // cached between verifications.
                Type oSvsType = GetDynCAType();
                String CAVerifyURL = ConfigurationManager.AppSettings["CAVerifyURL"];
                String CAVerifyURL_Address = CAVerifyURL.Split(':')[0];
                String CAVerifyURL_Port = CAVerifyURL.Split(':')[1];
                // Starts as an empty string only so the variable is assigned; it is replaced by
                // the created instance or the method throws.
                System.Object oNetOne = "";
                try
                {
                    oNetOne = Activator.CreateInstance(oSvsType);
                }
                catch (System.Exception)
                {
                    throw new System.Exception("创建CA模块实例失败。");
                }
                System.Reflection.MethodInfo oSvsMethod = oSvsType.GetMethod("CreateSVSClientXInstance");
                if (oSvsMethod == null)
                {
                    throw new Exception("CA模块函数CreateSVSClientXInstance丢失，请检查。");
                }
                // The SVS client comes from the main object, and its address and port must be set
                // before SVSVerifyPKCS1 is called. A port that is not a number makes
                // Convert.ToInt32 throw, which ends as "1".
                oSvs = oSvsMethod.Invoke(oNetOne, new object[] { });
                oSvs.GetType().GetProperty("ServerAddress").SetValue(oSvs, CAVerifyURL_Address, null);
                oSvs.GetType().GetProperty("ServerPort").SetValue(oSvs, Convert.ToInt32(CAVerifyURL_Port), null);

                System.Reflection.MethodInfo oBase64Method = oSvsType.GetMethod("CreateBase64XInstance");
                if (oBase64Method == null)
                {
                    throw new Exception("CA模块函数CreateBase64XInstance丢失，请检查。");
                }
                // A second helper, the Base64 encoder, is created from the same main instance.
                oBase64 = oBase64Method.Invoke(oNetOne, new object[] { });

                // The original data is sent to the verifier in Base64 form, not as plain text.
                System.Object strTemp = oBase64.GetType().GetMethod("EncodeString").Invoke(oBase64, new object[] { OrgDate });

                // Each single quote is doubled. For example, "a'b" becomes "a''b". The format call
                // only copies the text.
                string t = string.Format("{0}", strTemp.ToString().Replace("\'", "\'\'"));
                System.Reflection.MethodInfo oMethodSvsVertPKCS1 = oSvs.GetType().GetMethod("SVSVerifyPKCS1");
                if (oMethodSvsVertPKCS1 == null)
                {
                    throw new Exception("CA模块函数SVSVerifyPKCS1丢失，请检查。");
                }
                // Arguments go in the order certificate, signature, encoded data. Only a reply of
                // 200 counts as verified ("0"); every other number gives "1".
                if (Convert.ToInt32(oMethodSvsVertPKCS1.Invoke(oSvs, new object[]{
                    Cer,
                    Ds,
                    t })) == 200)
                {
                    return "0";
                }
                else
                    return "1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SDTACA服务器验签异常：" + ex.Message + Environment.NewLine + "SDTACA错误堆栈为：" + ex.StackTrace);
                return "1";//验证通过返回0,验证失败返回非零值
            }
        }
        /// <summary>
        /// 客户端的JS
        /// </summary>
        /// <returns>返回StringBuilder对象。</returns>
        public override StringBuilder EpClientJS()
        {

            // The script relies on $$, ThrowEx and EpCaObj, which it does not define. It reads the
            // page objects with ids 'CASecurityClient' and 'Ax' that EpClientObj writes. The
            // '[PID]' parts of element ids stay literal in this text.
            StringBuilder builder = new StringBuilder();
            //初始化CA控件
            builder.AppendLine("var clientID='';");
            // GetCertID repeats CertInit's rule with one difference: when no two neighbouring
            // entries match, clientID stays '' instead of taking the first entry.
            builder.AppendLine("function GetCertID() {"
             + "try{"
           + "$$('CASecurityClient').SOF_InitialVar('CERTID', 'KeyLoginPolicy', '0');"
            + "var userlist=$$('CASecurityClient').SOF_GetUserList();"
            +"var temp=userlist.indexOf('&&&');if(temp>0){"
            +"var list=userlist.split('&&&');for(var x=0;x<list.length;x++){if(list[x]==list[x+1]){clientID=list[x];break}}}else{clientID=$$('CASecurityClient').SOF_GetUserList()}"
           + "}catch(ex){"
           + "ThrowEx('读取锁信息出错！');"
           + "}"
          + "}");

            // InitClientCert clears clientID and reads it again. Every later prototype method uses
            // clientID, so this must be called first. Only Decrypt calls GetCertID on its own when
            // clientID is still empty.
            builder.AppendLine("EpCaObj.prototype.InitClientCert = function () { "
            +"try{ clientID=''; GetCertID();return true;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            //获取客户端证书的唯一识别码
            builder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {"
            + "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);"
             + "var keyCertSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000002'));"
            + "var rtn= keyCertSerial;$$('[PID]SN').value=rtn; return rtn; "
            + "}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            //获取客户端证书的使用者信息
            builder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {"
            + "try{ "
            + "var userid=$$('CASecurityClient').SOF_GetUserInfo(clientID,parseInt('1'));"
            + "$$('[PID]CN').value=userid; return userid;"
            + "}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //读取签名证书
            builder.AppendLine("EpCaObj.prototype.SignCert = function () {"
            + "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);"
            + "$$('[PID]PublicKey').value=signcertview; return signcertview;"
            + "}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            //读取加密证书
            builder.AppendLine("EpCaObj.prototype.EncCert = function () {"
            + "try{ var encertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);"
            + "$$('[PID]EPublicKey').value=encertview;return encertview;"
            + "}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
           //读取硬件介质号
            builder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{"
+"var rtn= $$('Ax').GetKeyID();$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //获取使用者密钥标识符
            builder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {"
            + "try{var signcertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);"
             + "var userSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000025'));$$('[PID]CK').value=userSerial;return userSerial;"
            + "}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //获取印章信息
            builder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {"
            + "try{ var rtn= $$('Ax').GetSignImage(3,'');"
            + "$$('[PID]QZ').value=rtn; return rtn;"
            + "}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            //读取证书有效期
            builder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {"
            + "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);"
            + "var validate=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000012'));"
            + "$$('[PID]YXQ').value=validate; return validate;"
            + "}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //签名方法
            builder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {"
            +"try{ $$('[PID]OrgData').value=OrgData;"
            + "var signValue=$$('CASecurityClient').SOF_SignData(clientID,OrgData);"
            +"$$('[PID]DS').value=signValue;"
            +"return signValue;"
            +"}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
           //验签方法
            builder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {"
            + "try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);"
             +"return flag;"
             +"}catch(ex){ThrowEx('数据验签出现异常!');}}");
            //加密方法
            builder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ "
            + "var encert=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);"
            +"var cipherText=$$('CASecurityClient').SOF_EncodeP7EnvelopedData(encert,OrgData);"
            +"return cipherText;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            //解密方法
            builder.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData){try{ "
            + "if(clientID==''){GetCertID();};"
            +"var res=$$('CASecurityClient').SOF_DecodeP7EnvelopedData(clientID,JiaMiData);"
            +"return res;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            //读取签名证书的颁发者
            builder.AppendLine("EpCaObj.prototype.Bfjg = function () { "
            + "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);"
             +"var issuerDN=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000020'));"
             +"return issuerDN;"
            + "}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
   //驱动密码校验接口    
            builder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ "
            +"return $$('iWebOA').CheckUserPin(16, pwd, 'HSIC SKF CSP For HD Provider');"
            +"}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // The builder is returned as it is, so a caller can append more script before writing
            // it out.
            return builder;

        }
        /// <summary>
        /// 客户端的对象
        /// </summary>
        /// <returns>返回StringBuilder对象。</returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            // The ids in these two tags must stay equal to those used in EpClientJS. The sizes of
            // 1 and 0 pixels keep the controls out of view.
            builder.AppendLine("<object classid='clsid:F8119DB1-73CB-49F7-8559-2B5EDD869D2A' width='1' height='1' id='CASecurityClient'></object>");
            builder.AppendLine("<object classid='clsid:3BCB99FC-44E6-407A-ACE8-9E20BFAA1A0F' width='0' height='0' id='Ax' ></object>");
            return builder;
        }
        public override string EpClientAxdName()
        {
            // An empty name is returned, and EpClientJS4JS below returns an empty builder, so this
            // implementation adds nothing through those paths.
            return "";
        }
        /// <summary>
        /// 客户端的对象
        /// </summary>
        /// <returns>返回StringBuilder对象。</returns>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            // The certificate type is returned as the text "2", not as a number.
            return "2";
        }

        public override int CheckUserPin(string strPwd)
        {
            // The ActiveX control is placed in a Form between BeginInit and EndInit so that it is
            // set up before CheckUserPin is called. It is disposed in finally on both success and
            // failure.
            AxIWEBOALib.AxDocEdit axDocEdit=null;
            try{
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                Form p = new Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                p.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();
                
                // The slot value 16 and the provider name are passed as they stand, the same as in
                // the script's CheckPin. Only a result of 1 counts as a match.
                if (axDocEdit.CheckUserPin(16, strPwd, "HSIC SKF CSP For HD Provider") ==1)
                {
                    return 1;
                }
                else
                    return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SDTACA驱动密码校验失败：" + ex.Message + Environment.NewLine + "SDTACA错误堆栈为：" + ex.StackTrace);
                // Returns 2 on an exception, so callers can tell an error apart from a wrong PIN
                // (0).
                return 2;
            }finally{
                 if (axDocEdit != null)
                {
                    axDocEdit.Dispose();
                }
                
            }
        }

        public override string GetDeviceNum()
        {
            // The same hosting pattern as CheckUserPin is used to read the key ID from the device.
            AxAnyPDFActiveXLib.AxAnyPDFActiveX axObj=new AxAnyPDFActiveXLib.AxAnyPDFActiveX();
               
            try
            {
                ((System.ComponentModel.ISupportInitialize)(axObj)).BeginInit();
                Form p=new Form();
                p.Controls.Add(axObj);
                ((System.ComponentModel.ISupportInitialize)(axObj)).EndInit();
             
                string EncCertBase64=axObj.GetKeyID();
      
                axObj.Dispose();
                // A null or empty key ID is returned as an empty string.
                if (String.IsNullOrEmpty(EncCertBase64))
                {
                    return "";
                }
                return EncCertBase64;
            }
            catch (Exception ex)
            {
                // Unlike the other methods here, a failure is logged and then thrown again instead
                // of being turned into a return value.
                WriteLog(LogLevel.Error, "SDTACA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SDTACA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }finally{
                if (axObj != null)
                {
                    axObj.Dispose();
                }
            }
        }
        /// <summary>
        /// Returns a fixed set of three labelled Base64 values: original data, certificate and
        /// signature value. A new dictionary is built on each call, so a caller that changes it
        /// does not affect later calls.
        /// </summary>
        public override Dictionary<string,string> T_SignInfo()
        {
            Dictionary<string, string> temp = new Dictionary<string, string>();
            temp.Add("数据原文", "MQ==");
            temp.Add("数据公钥", "MIIDRDCCAq2gAwIBAgIQOkhDziQMeY2mRsn9GBgYIDANBgkqhkiG9w0BAQUFADAfMQswCQYDVQQGEwJDTjEQMA4GA1UEAxMHR09MRCBDQTAeFw0xNzA2MTIwMjEzNDlaFw0xODA2MTIwMjEzNDlaMGcxCzAJBgNVBAYTAkNOMQswCQYDVQQIEwJTRDEOMAwGA1UEBxMFamluYW4xETAPBgNVBAoeCFFsUXGNRG6QMRMwEQYDVQQLEwpBMDAwMDAwMDAyMRMwEQYDVQQDHgqDsYKcTwFOGk6MMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDHYmcXNBnUzSULmuTd/C3Or2GAz1dTbmn/msOYgWRgXOOshYN0qUP9WV6Wr/DCllnO6R54MRf/jPinrJVJnQseS0BNaY9IsSeLXHjSSwuL3QaAbtIECWbNHEGVcluiaUobg3ca6MVaBZFxohU/eVpyCugAWLVTC2J7m/jkTGvwTQIDAQABo4IBNzCCATMwHwYDVR0jBBgwFoAUOl6rwnTM/EkMofUqtWpsGPUmVA0wHQYDVR0OBBYEFFW+Fga4Pz9JrQseaRWRgYCjFKfaMAsGA1UdDwQEAwIHgDAMBgNVHRMEBTADAQEAMIHVBgNVHR8Egc0wgcowR6BFoEOkQTA/MQswCQYDVQQGEwJDTjEQMA4GA1UEAxMHR09MRCBDQTEMMAoGA1UECxMDQ1JMMRAwDgYDVQQDEwdjcmw1XzExMH+gfaB7hnlsZGFwOi8vMjIxLjIxNC41LjgwOjM5MC9DTj1jcmw1XzExLE9VPUNSTCxDTj1HT0xEIENBLEM9Q04/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MA0GCSqGSIb3DQEBBQUAA4GBAE+ZyKkHCr4n+HkXVIWbOR10VYNR1QdRK5Q8kWFsFsGowYfAnowT3jWOf/ln7qysK/LPFvv1F3754fyHF+uE8s5zr+G+AQZ2778YhelqQTRSdsIn+RTzmQ0NzmkiPZpWbZu9g87pdV1JIpF/CU9EkBCSTArCYZo81bfjEM6opOh/"); 
            temp.Add("数据签名值", "r9SxGBz/UuOWH6hz5A4bc2kfyArMYLCKDgarU0zj6A51OeHq3c7BnBphkYZJVb4mudq598hXRts+FTelGojkIzMBzaeRW2z2xRXqFxt5At4McORoNgqoYNjqcodVnLh4rwPrt9wolFhVk0TuFxAF17f2h/AlaZ3NwUduzibOmBg=");
            return temp;
        }
        
    }
}
