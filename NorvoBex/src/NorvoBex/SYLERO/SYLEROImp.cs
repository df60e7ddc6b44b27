/*
 * Adapts a native certificate library to the CommonCA contract by calling its SOF_* functions over
 * P/Invoke and caching the two exported certificates in instance fields. CertInit has to run
 * first: it logs in with an empty container name and password, then exports the signing and
 * exchange certificates into certBase64 and enccertBase64. After that, the certificate queries,
 * GetCertConext, GetCertEncrypt and device-side encryption all read those cached strings until
 * CAClose empties them. Signing, decryption and verification hand their data straight to the
 * library, and each method turns exceptions into a log entry plus an empty or "0" result.
 * EpClientJS and EpClientObj emit browser script and an object tag that repeat the same calls
 * against a client control with id JDunXDSecCtrl.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace NorvoBex.SYLERO
{
    /// <summary>
    /// CA驱动调用接口
    /// </summary>
    class SYLEROImp : CommonCA
    {
        /// <summary>
        /// Starts as a zero-length array and nothing here reassigns it, so GetProgID returns an
        /// empty array rather than null.
        /// </summary>
        private string[] ProgIDS = new string[] { };


        /*--------动态库定义--------*/
        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_Login")]
        static extern byte SOF_Login(string containerName, string password);
        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_ExportUserCert")]
        static extern byte SOF_ExportUserCert(StringBuilder signCert);
        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_ExportExChangeUserCert")]
        static extern byte SOF_ExportExChangeUserCert(StringBuilder encryptCert);
        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_GetCertInfo")]
        static extern byte SOF_GetCertInfo(string cert, int type, StringBuilder info);
        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_SignData")]
        static extern byte SOF_SignData(string originData, StringBuilder signData);
        /// <summary>
        /// Declared bool, so the return is marshalled as a four-byte Win32 BOOL rather than the
        /// byte used by most imports; DataVerify maps it to "1" or "0".
        /// </summary>
        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_VerifySignedData")]
        static extern bool SOF_VerifySignedData(string cert, string inData, string signData);
        /// <summary>
        /// The certificate argument is the base64 body of a certificate with no PEM markers, which
        /// is the form GetEncryptSK builds for both of its branches.
        /// </summary>
        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_PubKeyEncryptLongData")]
        static extern byte SOF_PubKeyEncryptLongData(string cert, string originData,StringBuilder encData);
        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_PriKeyDecryptLongData")]
        static extern byte SOF_PriKeyDecryptLongData(string originData, StringBuilder decData);
        /// <summary>
        /// Also bool-returning; GetDeviceInfo does not read the result and relies on the buffer
        /// contents instead.
        /// </summary>
        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_GetDeviceInfo")]
        static extern bool SOF_GetDeviceInfo(StringBuilder info);


        /*数字证书格式_BASE64编码格式*/
        private string certBase64 = "";
        /*数字证书格式_BASE64编码格式*/
        private string enccertBase64 = "";





        // 厂商标识
        public override int CAType()
        {
            return 268;
        }

        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }

        /// <summary>
        /// #2.1 初始化设备
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // Ret starts at 1 and only the catch branch lowers it to 0, so with an empty try the
            // method returns 1; the device is first touched in CertInit.
            int Ret = 1;
            try
            {
                
            }
            catch (Exception ex)
            {
                this.ShowLog("SYLERO驱动初始化异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace);
                Ret = 0;
            }

            return Ret;
        }
        


        /// <summary>
        /// #2.2 关闭设备
        /// </summary>
        public override void CAClose()
        {
            // After this, the certificate queries pass an empty string to SOF_GetCertInfo, and
            // GetCertConext and GetCertEncrypt return "" until CertInit runs again.
            certBase64 = "";
            enccertBase64 = "";
        }



        /// <summary>
        /// #2.3 证书初始化
        /// </summary>
        /// <param name="CertType"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // CertType, szSignCert and szEncCert are not read; the certificates always come from
            // the device through the library.
            int Ret = 1;
            try
            {

                // The login result is not checked here, so a failed login only shows up as empty
                // exports, which the test below catches.
                SOF_Login("", "");


                StringBuilder cert = new StringBuilder(4096);
                SOF_ExportUserCert(cert);
                certBase64 = cert.ToString();

                StringBuilder encCert = new StringBuilder(4096);
                SOF_ExportExChangeUserCert(encCert);
                enccertBase64 = encCert.ToString();

                // Ret drops to 0 if either export is empty, but a certificate that did export
                // stays cached in its field and remains usable by the other methods.
                if (string.IsNullOrEmpty(certBase64) || string.IsNullOrEmpty(enccertBase64))
                {
                    this.ShowLog("SYLERO证书初始化失败：未能导出证书");
                    Ret = 0;
                }
            }
            catch (Exception ex)
            {
                this.ShowLog("SYLERO证书初始化异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace);
                Ret = 0;
            }
            return Ret;
            
        }


        //读取容器序列号
        public override string GetCertSN()
        {
            try
            {
                StringBuilder sb = new StringBuilder(1024);
                // Info type code 2 is the same one the generated ClientSignCertSN script uses; the
                // returned text is whatever the library wrote, or empty if it wrote nothing.
                SOF_GetCertInfo(certBase64, 2, sb);
                return sb.ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog("SYLERO证书获取序列号异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        //读取使用者名称
        public override string GetCertUnitName()
        {
            try
            {
                StringBuilder sb = new StringBuilder(1024);
                // Code 23 matches the ClientSignCertCN script, so server and browser read the same
                // certificate field.
                SOF_GetCertInfo(certBase64, 23, sb);
                return sb.ToString();
            }
            catch(Exception ex)
            {
                this.ShowLog("SYLERO证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //读取证书有效期
        public override string GetCertValidDate()
        {
            try
            {
                StringBuilder sb = new StringBuilder(1024);
                // Code 162 matches the CertYouXiaoQi script in EpClientJS.
                SOF_GetCertInfo(certBase64, 162, sb);
                return sb.ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog("SYLERO证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //读取证书颁发者
        public override string GetCertDN(string WhichDN)
        {
            try
            {

                StringBuilder sb = new StringBuilder(1024);
                // Code 8 matches the Bfjg script; WhichDN is not used, so every call returns the
                // same field whatever is asked for.
                SOF_GetCertInfo(certBase64, 8, sb);

                return sb.ToString();
            }
            catch(Exception ex)
            {
                this.ShowLog("SYLERO证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //读取证书公钥值
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached signing certificate text unchanged: empty before CertInit or
                // after CAClose.
                return certBase64;
            }
            catch (Exception ex)
            {
                this.ShowLog("SYLERO证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //数字签名
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Unlike the browser SignData script, which calls SOF_Login before each signature,
                // this path calls SOF_SignData directly, and nDigest is not passed to the library.
                // The 4096-character buffer holds the returned signature text.
                StringBuilder ds = new StringBuilder(4096);
                SOF_SignData(strData, ds);
                return ds.ToString();
            }
            catch(Exception ex)
            {
                // The log entry includes the full original data, so a large input produces a large
                // log line.
                this.ShowLog("SYLERO签名异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace+ "验签原文：" + strData);
                return "";
            }
        }





        /// <summary>
        /// #3.8 数据验证（验证验签结果）
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Arguments go in the import's order: certificate, original data, signature. The
                // result is "1" for true and "0" both for false and for any exception, so a caller
                // cannot tell a bad signature from a library failure.
                if (SOF_VerifySignedData(strCer, strOrgData, StrDs))
                    return "1";
                else
                    return "0";
            }
            catch(Exception ex)
            {
                this.ShowLog("SYLERO验签异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData
                   + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {

            // Always returns "0" and contacts no server, whatever the arguments are.
            return "0";
        }









        #region  公钥 加密
        /// <summary>
        /// #3.12.1 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the cached exchange certificate, empty unless CertInit exported it.
                return enccertBase64;
            }
            catch (Exception ex)
            {
                this.ShowLog("SYLERO证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// #3.12.2 数据加密
        /// </summary>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            try
            {
                // Source selection: if strCertPath names an existing file, that file's certificate
                // is used; otherwise the device's enccertBase64 is used. File.Exists returns false
                // for a null or empty path, so those fall through to the device branch.
                if (File.Exists(strCertPath))
                {
                    this.ShowLog("\tSYLERO使用软证书加密");
                    // Only the exact uppercase BEGIN/END CERTIFICATE markers and the CR/LF
                    // characters are removed. For example, "-----BEGIN
                    // CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----" becomes "MIIB", the
                    // bare base64 form the import expects.
                    string content = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    content = content.Replace("\r", "");
                    content = content.Replace("\n", "");

                    try
                    {
                        // The 30000-character buffer holds the ciphertext text. The status byte is
                        // not read, so an encryption the library rejects comes back as whatever
                        // the buffer holds, possibly empty. The inner try keeps the log message
                        // specific to the file path.
                        StringBuilder encdata = new StringBuilder(30000);
                        SOF_PubKeyEncryptLongData(content,strData,encdata);
                        return encdata.ToString();
                    }
                    catch (Exception ex)
                    {
                        this.ShowLog("SYLERO证书公钥加密异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace);
                        return "";
                    }
                }
                else
                {
                    this.ShowLog("\tSYLERO使用CA锁加密");
                    try
                    {
                        StringBuilder encdata = new StringBuilder(30000);
                        // Uses the exchange certificate exported by CertInit; if CertInit has not
                        // run, the library receives an empty certificate string.
                        SOF_PubKeyEncryptLongData(enccertBase64, strData, encdata);
                        return encdata.ToString();
                    }
                    catch (Exception ex)
                    {
                        this.ShowLog("SYLERO读Key加密异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace);
                        return "";
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached by failures outside the two inner blocks, such as File.ReadAllText
                // throwing for an unreadable file.
                this.ShowLog("SYLERO加密异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion



        #region  私钥 解密
        /// <summary>
        /// #3.12.3 数据解密
        /// </summary>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Calls the decryption import without logging in first, whereas the browser
                // Decrypt script calls SOF_Login('','') before decrypting. The output buffer has
                // the same 30000-character capacity as encryption.
                StringBuilder decdata = new StringBuilder(30000);
                SOF_PriKeyDecryptLongData(strData, decdata);
                return decdata.ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog("SYLERO数据解密异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion



        #region 客户端JS
        /// <summary>
        /// #3.13 客户端JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {

            StringBuilder sb = new StringBuilder();

            // The script keeps its own page-level certBase64 and enccertBase64, copies of the C#
            // fields, which InitClientCert fills. Scripts that read those variables (SN, CN,
            // SignCert, EncCert, CertSubjectKeyID, CertYouXiaoQi, Encrypt, Bfjg) see empty strings
            // until InitClientCert has run. The COM methods return their result directly instead
            // of filling a buffer, and most scripts also write the result into an element whose id
            // is emitted with the literal token [PID] in it.
            sb.AppendLine("var certBase64 = '';var enccertBase64 = '';");

            /*初始化产商API*/
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('JDunXDSecCtrl').SOF_Login('','');certBase64 = $$('JDunXDSecCtrl').SOF_ExportUserCert('');enccertBase64 = $$('JDunXDSecCtrl').SOF_ExportExChangeUserCert('');return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            /*获取证书序列号*/
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('JDunXDSecCtrl').SOF_GetCertInfo(certBase64,2); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // The script's info codes 2, 23, 162 and 8 match the C# getters, while
            // CertSubjectKeyID applies code 18 to the exchange certificate rather than the signing
            // one. CheckPin returns 2 for an empty password without calling the control, and
            // otherwise 1 or 0 from SOF_Login, the same codes CheckUserPin uses.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('JDunXDSecCtrl').SOF_GetCertInfo(certBase64,23);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            /*获取签名证书信息*/
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = certBase64;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            /*获取加密证书信息*/
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = enccertBase64;$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            /*获取硬件设备唯一标识符 */
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('JDunXDSecCtrl').SOF_GetDeviceInfo(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            /*获取使用者密钥标识符*/
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('JDunXDSecCtrl').SOF_GetCertInfo(enccertBase64,18);$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            /*获取图片签章信息*/
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { var rtn ='';$$('[PID]QZ').value=rtn; return rtn;}");
            /*获取证书有效期信息*/
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('JDunXDSecCtrl').SOF_GetCertInfo(certBase64,162); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            /*数据签名*/
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('JDunXDSecCtrl').SOF_Login('','');var rtn = $$('JDunXDSecCtrl').SOF_SignData('',OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            /*数据验签*/
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var rtn = $$('JDunXDSecCtrl').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);return rtn;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            /*数据加密*/
            sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try{ var rtn = $$('JDunXDSecCtrl').SOF_PubKeyEncryptLongData(enccertBase64,OrgData);return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            /*数据解密*/
            sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {try{ $$('JDunXDSecCtrl').SOF_Login('','');var rtn = $$('JDunXDSecCtrl').SOF_PriKeyDecryptLongData('',JiaMiData);return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            /*获取证书颁发者*/
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn = $$('JDunXDSecCtrl').SOF_GetCertInfo(certBase64,8);return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            /*校验用户PIN码*/
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd=='') return 2;var rtn = $$('JDunXDSecCtrl').SOF_Login('',pwd);if(rtn) return 1; else return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            return sb;
        }
        /// <summary>
        /// #3.14 客户端控件HTML
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The zero-size object's id, JDunXDSecCtrl, is the one every EpClientJS function looks
            // up, so both outputs have to appear on the same page for the script to reach the
            // control.
            sb.AppendLine("<object classid='clsid:35E3F786-ACE5-4E26-86B7-00FF72E69DDC' height=0 width=0 id='JDunXDSecCtrl'></object>");
            return sb;
        }

        /// <summary>
        /// #3.15 控件AXD文件名
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // No AXD file is used, so the name is empty.
            return "";
        }
        /// <summary>
        /// #3.16 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// #3.17 客户端JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // No script is produced for this variant; callers get an empty builder rather than
            // null.
            return new StringBuilder();
        }
        #endregion


        /// <summary>
        /// 校验口令
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Logs in with an empty container name and the given password. A zero byte maps to
                // 0 and any nonzero byte to 1, and an exception maps to 2. An empty password is
                // passed to the library as is, unlike the script's CheckPin.
                byte bret = SOF_Login("", strPwd);
                if (bret == 0)
                    return 0;   //校验失败
                else
                    return 1;   //密码校验成功
            }
            catch (Exception ex)
            {
                this.ShowLog("SYLERO驱动密码校验失败：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }


        /// <summary>
        /// 读取硬件唯一标识
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // The bool result of SOF_GetDeviceInfo is not read; an empty buffer yields ""
                // through either branch below. Exceptions go to WriteLog at Error level rather
                // than ShowLog.
                StringBuilder pBuf = new StringBuilder(1024);
                SOF_GetDeviceInfo(pBuf);

                if (string.IsNullOrEmpty(pBuf.ToString()))
                    return "";
                else
                    return pBuf.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "SYLERO驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SYLERO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }
        /// <summary>
        /// 是否需要检查信任根证书时使用的证书信任链，true表示需要检测，false表示不需要检测
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// 使用证书进行二维签名
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }


        /// <summary>
        /// 使用测试证书作为默认数字证书， UK 或者数字证书锁必须 和 使用的测试证书匹配 
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call, so callers can change it freely. The keys are
            // the literal Chinese labels for original data, certificate and signature value, and
            // the values are fixed base64 strings that the comment above says must match the
            // device's certificate.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIIEojCCBEegAwIBAgIUbd+dXW0CwadFq2ya5/EXJjMZBBYwDAYIKoEcz1UBg3UFADCBhjELMAkGA1UEBhMCQ04xOjA4BgNVBAoTMUZ1amlhbiBKaWFoZW5nIEluZm9ybWF0aW9uIFRlY2hub2xvZ2llcyBDby4sIEx0ZC4xHzAdBgNVBAsTFkluZm9ybWF0aW9uIERlcGFydG1lbnQxGjAYBgNVBAMTEUZ1amlhbiBKaWFoZW5nIENBMB4XDTIwMTEyNjEwMDM0N1oXDTIxMTEyNjEwMDM0N1owgfIxPTA7BgNVBAsMNOa1i+ivleWbveazsOaWsOeCuei9r+S7tuiCoeS7veaciemZkOWFrOWPuOS6jO+8iDHvvIkxPTA7BgNVBAoMNOa1i+ivleWbveazsOaWsOeCuei9r+S7tuiCoeS7veaciemZkOWFrOWPuOS6jO+8iDHvvIkxEjAQBgNVBAcMCeemj+W3nuW4gjESMBAGA1UECAwJ56aP5bu655yBMQswCQYDVQQGDAJDTjE9MDsGA1UEAww05rWL6K+V5Zu95rOw5paw54K56L2v5Lu26IKh5Lu95pyJ6ZmQ5YWs5Y+45LqM77yIMe+8iTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABN5LFDuihWovfm6DY7yE62pQWaUn9HvkYGoaK8WxFo8IOIHPyXr4NgTIiqU8pZmUdqQeYPltODuhe2ld8Mv0nHSjggIhMIICHTAgBggqgRzQFAQBBAQUDBJDU0dUWEQwMENTMzIwNTgyMUMwJgYFKlYVAQEEHQwbMUA1MDAzR1MwQ1NHVFhEMDBDUzMyMDU4MjFDMAkGA1UdEwQCMAAwDgYDVR0PAQH/BAQDAgbAMBEGCWCGSAGG+EIBAQQEAwIGwDAgBgNVHSUBAf8EFjAUBggrBgEFBQcDAwYIKwYBBQUHAwgwgYQGCCsGAQUFBwEBBHgwdjB0BggrBgEFBQcwAoZoaHR0cDovL3JhLml0cnVzLmNvbS5jbi9Ub3BDQS91c2VyRW5yb2xsL2NhQ2VydD9jZXJ0U2VyaWFsTnVtYmVyPTMxQjNFODgyODc4MkJCQTc2MkVDNUUzRUEyNTE5QzBBMkJCN0QxNzMwbAYDVR0fBGUwYzBhoF+gXYZbaHR0cDovL3RvcGNhLml0cnVzLmNvbS5jbi9Ub3BDQS9wdWJsaWMvaXRydXNjcmw/Q0E9MzFCM0U4ODI4NzgyQkJBNzYyRUM1RTNFQTI1MTlDMEEyQkI3RDE3MzAfBgNVHSMEGDAWgBQVFwT1wXoDWypJS7ZcHRZoK9DZiDAdBgNVHQ4EFgQUVKM/VKcn1hYVI1fan+gkTXXGVVcwTAYDVR0gBEUwQzBBBgoqgRyG7xcBAQEBMDMwMQYIKwYBBQUHAgEWJWh0dHA6Ly93d3cuaXRydXMuY29tLmNuL2Fib3V0LzYyLmh0bWwwDAYIKoEcz1UBg3UFAANHADBEAiA07m6h9S3s79obdT8wf1KBnT4MLbqglkDQnrWmtdKR2QIgYfUVvBwyTRXH1tBps5VEbTGnn47KBLqB61vIChp0itA=");
            dic.Add("数据签名值", "MEUCIQCPPcDutCPRbl85f2XQccaJiKcD/UkLUkOzn/39EAArbQIgD1qHPaSY37ctxXKhivSfvfVzUathbCrhIPgYJmfdkgE=");
            return dic;
        }
    }
}
