/*
 * Wraps a CA security client COM object to read certificate details from a key, sign, verify,
 * encrypt and decrypt data, calling it by name through reflection. It also builds the page script
 * and object tags that do the same work in the browser. The expected order is CAInit, which
 * creates the COM instance held in g_clsGALNEVO, then CertInit, which picks ClientID from the
 * key's user list. Every later key operation passes that ClientID to the COM object, and CAClose
 * drops the instance. Most failures are logged through ShowLog and turned into 0 or an empty
 * string, while the device number readers log and rethrow.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Configuration;
using System.Text.RegularExpressions;
namespace NorvoBex.SDDYCA
{
    internal class SDDYCAImp : CommonCA
    {
        /// <summary>
        /// COM instance created by CAInit and cleared by CAClose. Every key method calls into it
        /// through InvokeMember. If CAInit was not called or failed, GetType on the null reference
        /// throws inside each method's try, and the method returns its failure value.
        /// </summary>
        private Object g_clsGALNEVO = null;
        /// <summary>
        /// Key user identifier chosen by CertInit and passed as the first argument to the export,
        /// user info, sign and decrypt calls. It stays null until CertInit or a caller sets it.
        /// </summary>
        public String ClientID;

        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into it changes what
        /// later calls see.
        /// </summary>
        private string[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3", "SDCASecurityClient.CASecurityClient.1" };
        /// <summary>
        /// Fixed type code, returned without any lookup.
        /// </summary>
        public override int CAType()
        {
            return 194;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /**
       * 初始化CA的客户端控件
       * @param CAType
       * @return
       */
        public override int CAInit(int CAType)
        {
            // Creates the COM object from its CLSID and keeps it for every later key call. Returns
            // 1 on success, or 0 after logging if creation throws, for example because the class
            // is not registered.
            try
            {
                Type Sddd = Type.GetTypeFromCLSID(new Guid("F8119DB1-73CB-49F7-8559-2B5EDD869D2A"));
                g_clsGALNEVO = Activator.CreateInstance(Sddd);
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("SDDYCA驱动初始化异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 父类回调方法，关闭CA
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference, so any key method called afterwards fails the same way it
            // would before CAInit.
            g_clsGALNEVO = null;
        }

        /**
      * 证书初始化
      * @param CertType
      * @return
      */
        public override int CertInit(int CertType, string szSignCert, String szEncCert)
        {
            // Sets KeyLoginPolicy to "0" on the COM object, then reads the key's user list.
            // Returns 1 once ClientID is set. Returns 0 after logging if either call throws or the
            // list comes back null, and ClientID then keeps its previous value.
            try
            {
                Object objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_InitialVar", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new string[] { "CERTID", "KeyLoginPolicy", "0" });
                objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { });
                // The split path is taken only when the separator appears after position 0. A list
                // with no separator, or one that starts with "&&&", is stored whole as ClientID;
                // for example "&&&A" gives ClientID "&&&A".
                if (objRet.ToString().IndexOf("&&&") > 0)
                {
                    // Splits on the literal separator; IgnoreCase changes nothing for "&&&". A
                    // trailing separator yields an empty last entry, so "A&&&" splits into "A" and
                    // "".
                    String[] clientIds = System.Text.RegularExpressions.Regex.Split(objRet.ToString(), "&&&", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                    ClientID = clientIds[0];
                    for (int x = 0; x < clientIds.Length - 1; x++)
                    {
                        // ClientID is taken from the first entry that equals the entry right after
                        // it. The key list comes back joined by "&&&". For example, "A&&&A&&&B"
                        // gives ClientID "A". If no pair matches, the first entry is used.
                        if (clientIds[x] == clientIds[x + 1])
                        {
                            ClientID = clientIds[x];
                            break;
                        }
                    }

                }
                else
                {
                    ClientID = objRet.ToString();
                }
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("SDDYCA证书初始化异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /**
       * 获取证书序列号
       * @return
       */
        public override string GetCertSN()
        {
            // Exports the signing certificate for ClientID, then asks SOF_GetCertInfo for info
            // code 2 of that text. The page script ClientSignCertSN passes the same code written
            // as 0x00000002. Any failure is logged and gives an empty string.
            try
            {
                Object objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new string[] { ClientID });

                object sn = g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { objRet.ToString(), 2 });
                return sn.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDYCA证书获取序列号异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /**
       * 获取证书单位名称
       * @return
       */
        public override string GetCertUnitName()
        {
            // Reads user info code 1 for ClientID directly, without exporting the certificate
            // first. The page script ClientSignCertCN makes the same call with parseInt('1').
            try
            {
                Object objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_GetUserInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID, 1 });

                return objRet.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDYCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /**
       * 获取证书有效期
       * @return
       */
        public override string GetCertValidDate()
        {
            // Uses the same export-then-query path as GetCertSN, with info code 18. That is
            // 0x00000012, as the page script CertYouXiaoQi writes it.
            try
            {
                Object objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new string[] { ClientID });

                object sn = g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { objRet.ToString(), 18 });
                return sn.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDYCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /**
       * 得证书颁发者
       * @return
       */
        public override string GetCertDN(string WhichDN)
        {
            // Uses the same export-then-query path as GetCertSN, with info code 32. That is
            // 0x00000020 in the page script Bfjg.
            try
            {
                Object objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new string[] { ClientID });

                object sn = g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { objRet.ToString(), 32 });
                return sn.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDYCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /**
       * 获取证书公钥
       * @return
       */
        public override string GetCertConext()
        {
            // Returns the exported signing certificate text itself, as SignCert does in the page
            // script. GetCertSN, GetCertValidDate and GetCertDN each run this same export before
            // querying it.
            try
            {
                Object objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new string[] { ClientID });

                return objRet.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDYCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /**
       * 签名数据
       * @param strData
       * @param nDigest
       * @return
       */
        public override string SignData(String strData, Int16 nDigest)
        {
            // Signs strData with the key for ClientID and returns the COM result as a string. On
            // failure, the log line also carries the original data so it can be matched to the
            // call.
            try
            {
                Object objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_SignData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID, strData });

                return objRet.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDYCA签名异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /**
       * 验签名证书
       * @param strData
       * @param strCer//签名证书公钥信息
       * @param StrDs//签名值信息
       * @param nDigest
       * @param strAddress//在线查询的IP地址
       * @param intPort//在线查询的端口
       * @param intSerVerify//是否使用在线查询
       * @return 1 验签通过，0 验签失败
       */
        public override string DataVerify(string strOrgData, string strCer, String StrDs,
            Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            // Passes the certificate, original data and signature in that order, the same order
            // the page script VerifyData uses. Returns "1" for true and "0" for false. Any
            // exception, including a non-bool result failing the cast, also yields "0", so an
            // error reads the same as a rejected signature.
            try
            {
                Object objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { strCer, strOrgData, StrDs });

                if ((bool)objRet)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception e)
            {
                ShowLog("SDDYCA验签异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 在服务器端调用中间件验签
        /// </summary>
        /// <param name="OrgDate">源文</param>
        /// <param name="Cer">证书公钥</param>
        /// <param name="Ds">签名</param>
        /// <returns>0：验证成功，1：验证失败</returns>
        public override String DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Uses the opposite convention to DataVerify: "0" means the signature verified, and
            // "1" means it did not or an error occurred.
            try
            {
                // This local shadows the field, so the method works without CAInit and leaves
                // g_clsGALNEVO and ClientID untouched. A new COM object is created on every call.
                object g_clsGALNEVO = null;
                Type Sddd = Type.GetTypeFromCLSID(new Guid("F8119DB1-73CB-49F7-8559-2B5EDD869D2A"));
                g_clsGALNEVO = Activator.CreateInstance(Sddd);

                Object objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { Cer, OrgDate, Ds });

                if ((bool)objRet)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception e)
            {
                // Logs through WriteLog at error level rather than ShowLog, and still answers "1".
                WriteLog(LogLevel.Error, "SDDYCA服务器验签异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }

        /**
       * 获取证书公钥，加密用
       * @return
       */
        public override string GetCertEncrypt()
        {
            // Exports the exchange certificate, not the signing one. GetEncryptSK's key path uses
            // this same export as the envelope's recipient.
            try
            {
                Object objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new string[] { ClientID });

                return objRet.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDYCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密
        /// strCertPath有值时，表示从软证书文件中取公钥加密，为空时，表示从KEY中获取公钥加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override String GetEncryptSK(String strData, string strCertPath)
        {
            //---如果存在软证书文件，使用软证书文件中的公钥加密
            if (File.Exists(strCertPath))
            {
                // File.Exists returns false for a null or empty path, so those cases take the key
                // path below.
                ShowLog("\tSDDYCA使用软证书加密");
                // Removes only the PEM header and footer lines and keeps the base64 body with its
                // line breaks; a file holding the BEGIN line, MIIB..., and the END line becomes
                // the body with its surrounding line endings. The read happens before the try, so
                // an I/O error here reaches the caller instead of being logged.
                String cer = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");

                try
                {
                    // Sets a method code on the COM object before enveloping strData for the
                    // file's certificate text. The envelope is returned as a string, and any COM
                    // failure is logged and gives an empty string.
                    g_clsGALNEVO.GetType().InvokeMember("SOF_SetSignMethod", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { 0x00001002 });
                    Object objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { cer, strData });

                    return objRet.ToString();
                }
                catch (Exception e)
                {
                    ShowLog("SDDYCA证书公钥加密异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            //---如果没有软证书文件，采用CA的Key中的证书开始加密
            else
            {
                // In the key path, the exchange certificate for ClientID is both the recipient of
                // the envelope and the source of info code 3, whose value picks the encryption
                // method code.
                ShowLog("\tSDDYCA使用CA锁加密");
                try
                {
                    Object objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new string[] { ClientID });
                    object zsjg = g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { objRet.ToString(), 3 });
                    // Only an exact string match selects 0x00000101. Any other value of info code
                    // 3, including an empty one, selects 0x00000311. Both branches then envelope
                    // strData for the same exported certificate.
                    if (zsjg.ToString() == "1.2.156.10197.1.501")
                    {
                        g_clsGALNEVO.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { 0x00000101 });
                        objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { objRet.ToString(), strData });
                    }
                    else
                    {
                        g_clsGALNEVO.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { 0x00000311 });
                        objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { objRet.ToString(), strData });
                    }
                    return objRet.ToString();
                }
                catch (Exception e)
                {
                    ShowLog("SDDYCA读Key加密异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 读key解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override String GetDecryptSK(String strData)
        {
            // Opens the envelope with the key for ClientID. The page script Decrypt passes an
            // empty string in that position instead.
            try
            {
                Object objRet = g_clsGALNEVO.GetType().InvokeMember("SOF_DecodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID, strData });

                return objRet.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDYCA数据解密异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            // Builds script that defines EpCaObj.prototype functions for the page. They reach the
            // 'CASecurityClient', 'Ax' and 'iWebOA' elements through $$, write results into
            // elements whose ids start with the literal [PID] token, and report failures through
            // ThrowEx.
            StringBuilder sb = new StringBuilder();

            // If the setting is missing or empty, the fixed text below is used, so the generated
            // DeviceNum never gets an empty key from this code. The value is placed between single
            // quotes in the DeviceNum script, which skips XSAddAboutLicense only when it sees
            // 'null' or ''.
            string strSDRCLicenseKey = ConfigurationManager.AppSettings["strSDRCLicenseKey"];
            if (String.IsNullOrEmpty(strSDRCLicenseKey))
            {
                strSDRCLicenseKey = "YOUR_SDRC_LICENSE_KEY";
            }

            // Page-level clientID shared by every generated function and filled by InitClientCert.
            // Until then, those functions pass an empty string. InitClientCert repeats CertInit's
            // pairing rule but has no first-entry default, so "A&&&B" leaves clientID empty where
            // CertInit picks "A".
            sb.AppendLine("var clientID='';");
            //判断驱动是否安装
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ var userlist=$$('CASecurityClient').SOF_GetUserList();var temp=userlist.indexOf('&&&');if(temp>0){var list=userlist.split('&&&');for(var x=0;x<list.length;x++){if(list[x]==list[x+1]){clientID=list[x];break}}}else{clientID=$$('CASecurityClient').SOF_GetUserList()}return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            //获取证书序列号
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var keyCertSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000002'));var rtn= keyCertSerial;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //获取证书公用名
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var userid=$$('CASecurityClient').SOF_GetUserInfo(clientID,parseInt('1'));$$('[PID]CN').value=userid; return userid;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //签名证书
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);$$('[PID]PublicKey').value=signcertview; return signcertview;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            //加密证书
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var encertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);$$('[PID]EPublicKey').value=encertview;return encertview;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            //读取序列号
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var licensekey = '" + strSDRCLicenseKey + "';if(licensekey!='null' && licensekey!='')$$('Ax').XSAddAboutLicense(licensekey); var rtn= $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //使用者密钥标识符
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);var userSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000025'));$$('[PID]CK').value=userSerial;return userSerial;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //读取签章信息
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            //有效期
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var validate=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000012'));$$('[PID]YXQ').value=validate; return validate;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //读取指定签章信息
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            //数据签名
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var signValue=$$('CASecurityClient').SOF_SignData(clientID,OrgData);$$('[PID]DS').value=signValue; return signValue;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            //数据验签
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);return flag;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            //文件原文签名
            sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var hashValue = $$('iWebOA').HashFile(FilePath);var signValue=$$('CASecurityClient').SOF_SignData(clientID,hashValue);return signValue;}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
            //文件原文验签
            sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,$$('iWebOA').HashFile(FilePath),SinInfo); return flag;}catch(ex){ThrowEx('文件验签出现异常!');}}");
            //加密
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var encert=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);var cipherText=$$('CASecurityClient').SOF_EncodeP7EnvelopedData(encert,OrgData);return cipherText;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            //解密
            sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData){try{ var res=$$('CASecurityClient').SOF_DecodeP7EnvelopedData('',JiaMiData);return res;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            //获取证书颁发者
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var issuerDN=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000020'));return issuerDN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //用于检测PIN码有效性
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(33, pwd, 'HSIC SKF CSP For HD Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Nothing is cached, so each call builds a fresh script with the current license
            // setting.
            return sb;
        }
        public override StringBuilder EpClientObj()
        {
            // Emits the two object tags whose ids match the $$ lookups in EpClientJS. The first
            // uses the same CLSID as CAInit, so page and server code drive the same COM class.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<object classid='clsid:F8119DB1-73CB-49F7-8559-2B5EDD869D2A' width='1' height='1' id='CASecurityClient'></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax' ></object>");

            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so this implementation adds no script through this hook.
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// 校验PIN码有效性
        /// </summary>
        /// <returns></returns>
        public override int CheckUserPin(String strPwd)
        {
            // The control is created, initialized between BeginInit and EndInit, and added to a
            // Form that is never shown, so it is hosted before CheckUserPin is called on it.
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            try
            {
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                //设置手工关闭控件，销毁控件需  axDocEdit.Dispose();
                Form frm = new Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                frm.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();


                // Uses the same arguments, 33 and the provider name, as the page script CheckPin.
                // Returns 1 only when the control returns 1 and 0 for any other result. Returns 2
                // when creating or calling the control throws, so callers can tell a wrong PIN
                // from a failure.
                if (axDocEdit.CheckUserPin(33, strPwd, "HSIC SKF CSP For HD Provider") == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                ShowLog("SDDYCA驱动密码校验失败：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
            finally
            {
                // Runs on every path, so the control is disposed even after an exception.
                if (axDocEdit != null)
                    axDocEdit.Dispose();
            }
        }

        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen AxOcxToChen1 = null;
            try
            {
                // Hosts the control the same way as CheckUserPin, then reads the serial with
                // argument 4. This is the same call the page script DeviceNum makes, but without
                // adding a license first.
                AxOcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(AxOcxToChen1)).BeginInit();
                Form frm = new Form();
                frm.Controls.Add(AxOcxToChen1);
                ((System.ComponentModel.ISupportInitialize)(AxOcxToChen1)).EndInit();
                String serial = AxOcxToChen1.ReadSerial(4);
                AxOcxToChen1.Dispose();
                // A null serial becomes an empty string, so a successful call always returns a
                // string.
                if (serial == null)
                {
                    serial = "";
                }
                return serial;
            }
            catch (Exception e)
            {
                // Unlike most methods here, the failure is logged and then rethrown rather than
                // turned into a default value.
                ShowLog("SDDYCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                throw e;
            }
            finally
            {

            }

        }

        /// <summary>
        /// 通过传入的证书，获取硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNumWithLic(String licence)
        {
            AxOCXTOCHENLib.AxOcxToChen ocxtochen = null;
            try
            {
                ocxtochen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(ocxtochen)).BeginInit();
                Form frm = new Form();
                frm.Controls.Add(ocxtochen);
                ((System.ComponentModel.ISupportInitialize)(ocxtochen)).EndInit();
                // The license is added before ReadSerial, the same order as the page script
                // DeviceNum. A null or empty serial is returned as an empty string, and exceptions
                // are logged and rethrown.
                ocxtochen.XSAddAboutLicense(licence);
                String str = ocxtochen.ReadSerial(4);
                if (String.IsNullOrEmpty(str))
                {
                    return "";
                }
                else
                {
                    return str;
                }
            }
            catch (Exception e)
            {
                ShowLog("SDDYCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "SDDYCA错误堆栈为：" + e.StackTrace);
                throw e;
            }
            finally
            {
                // Disposes the control on both success and failure, after the result or exception
                // has been produced.
                if (ocxtochen != null)
                    ocxtochen.Dispose();
            }
        }

        public override int GetCerType()
        {
            return 1;
        }
    }
}
