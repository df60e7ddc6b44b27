/*
 * Adapts a hardware-key certificate provider to the common CA interface used by the rest of the
 * program. Server-side members drive certreqLib COM objects to find the key's signing and
 * encryption certificates, read their fields, and sign, verify and envelope data. The EpClient*
 * members emit browser script and script tags that do the same work on the client through a
 * $SmartCA object. SignCertInit and EncryCertInit lazily fill the two certificate fields that the
 * certificate getters read, so CertInit, or a method that calls an initialiser itself, must run
 * before getters such as GetCertSN. Most failures are logged through WriteLog and turned into
 * empty strings or status codes.
 */
namespace NorvoBex.FJJSZHCA
{
    /// <summary>
    /// One instance keeps the key's certificate objects between calls. They are filled on demand
    /// and cleared by CAClose, so the next use after CAClose reads the key again.
    /// </summary>
    internal class FJJSZHCAImp : CommonCA
    {
        private object SafeEngineCtl;

        /// <summary>
        /// Entry 0 of Signcolx. It is null until SignCertInit runs, and null again after CAClose.
        /// </summary>
        private certreqLib.ICertificateX Signcrtx;

        /// <summary>
        /// Entry 0 of Encrycolx. It is null until EncryCertInit runs, and null again after CAClose.
        /// </summary>
        private certreqLib.ICertificateX Encrycrtx;

        private certreqLib.ICertificateCollectionX Signcolx;

        private certreqLib.ICertificateCollectionX Encrycolx;

        /// <summary>
        /// Replaced on every verification, so it only ever holds the most recently loaded
        /// signature.
        /// </summary>
        private certreqLib.IPKCS7SigX pkc7;

        /// <summary>
        /// Created anew in each GetEncryptSK call and set to null by CAClose.
        /// </summary>
        private certreqLib.Base64XClass b64x;

        /// <summary>
        /// Holds the last password that CheckUserPin accepted. It is reset to empty when a check is
        /// rejected.
        /// </summary>
        private string pin = "";

        private string signCer = "";

        private string[] ProgIDS = new string[] { "", "" };

        public override int CAType()
        {
            return 362;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// The key is only touched later by the certificate initialisers, so initialisation needs
        /// no device access and returns 1 unconditionally.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                return 1;
            }
            catch (System.Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Dropping these references makes the null checks in SignCertInit and EncryCertInit reload
        /// from the key on the next call.
        /// </summary>
        public override void CAClose()
        {
            this.Signcrtx = null;
            this.Encrycrtx = null;
            this.b64x = null;
        }

        /// <summary>
        /// Lazily loads the signing certificate: it builds a collection filtered by key usage 32
        /// and crypto interface 1, loads it and keeps entry 0. Because of the null check, later
        /// calls reuse the cached certificate instead of searching the key again.
        /// </summary>
        public void SignCertInit()
        {
            if (this.Signcrtx == null)
            {
                this.Signcolx = new certreqLib.CertificateCollectionXClass();
                this.Signcolx.CF_KeyUsage = 32;
                this.Signcolx.CryptoInterface = 1;
                // The provider name limits the search to certificates on the key's CSP.
                // EncryCertInit uses the same name.
                this.Signcolx.SKFCSPNamesForFindCertificate = "Excelsecu CSP for SmartCA";
                this.Signcolx.Load();
                this.Signcrtx = this.Signcolx.GetAt(0);
            }
        }

        /// <summary>
        /// Same steps as SignCertInit, but with key usage 16. This matches the '16' that InitECert
        /// passes in the browser, while InitSCert passes '32'.
        /// </summary>
        public void EncryCertInit()
        {
            if (this.Encrycrtx == null)
            {
                this.Encrycolx = new certreqLib.CertificateCollectionXClass();
                this.Encrycolx.CF_KeyUsage = 16;
                this.Encrycolx.CryptoInterface = 1;
                this.Encrycolx.SKFCSPNamesForFindCertificate = "Excelsecu CSP for SmartCA";
                this.Encrycolx.Load();
                this.Encrycrtx = this.Encrycolx.GetAt(0);
            }
        }

        /// <summary>
        /// Ignores its arguments and loads both certificates from the key. The signing certificate
        /// is loaded first, so a failure in the encryption lookup still leaves Signcrtx set while
        /// the method logs and returns 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                SignCertInit();
                EncryCertInit();
                return 1;
            }
            catch (System.Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // All spaces are removed, e.g. '1A 2B 3C' becomes '1A2B3C'.
                return this.Signcrtx.SerialNumber.Replace(" ", "");
            }
            catch (System.Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Takes the last comma-separated part of the subject and returns the text between
                // its first and second '='. For 'CN=User, O=Unit' that is 'Unit'. A last part with
                // no '=' throws IndexOutOfRange, which is logged and gives "".
                string[] strtemp = this.Signcrtx.Subject.Split(',');
                return strtemp[strtemp.Length - 1].Split('=')[1].ToString().Trim();
            }
            catch (System.Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // The expiry is returned exactly as the COM object formats it; no parsing happens
                // here.
                return this.Signcrtx.NotAfterSystemTime;
            }
            catch (System.Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return this.Signcrtx.Issuer;
            }
            catch (System.Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // This is the same Content field that the browser-side SignCert copies into the
                // PublicKey page field.
                return this.Signcrtx.Content;
            }
            catch (System.Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Loads the signing certificate if needed and asks it for a PKCS#7 string over strData. On
        /// failure the original text goes into the log and "" is returned.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                this.SignCertInit();

                return this.Signcrtx.PKCS7String(strData, 0).ToString();
            }
            catch (System.Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA签名异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Checks the PKCS#7 signature in StrDs against strOrgData. Returns "1" when Verify yields
        /// 0, and "0" for any other result or any exception. These codes are the reverse of
        /// DataVerifyOnServer's.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                this.SignCertInit();
                string formatb64 = EncodeBase64("utf-8", strOrgData);

                this.pkc7 = new certreqLib.PKCS7SigXClass();  //原文和签名放在SigX的对象里，用于验证
                this.pkc7.Load(StrDs);
                // The signature object gets the base64 text of the UTF-8 bytes, e.g. "ab" becomes
                // "YWI=", so the signature must have been made over that same form.
                this.pkc7.ContentAsString = formatb64;
                if (this.pkc7.Verify() == 0)//整数0代表验证通过
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (System.Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA验签异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// GetEncoding runs before the try, so an unknown encoding name throws to the caller. Only
        /// a failure of the base64 step falls back to returning the input unchanged.
        /// </summary>
        private string EncodeBase64(string code_type, string code) //  base64 编码
        {
            string encode = "";
            byte[] bytes = System.Text.Encoding.GetEncoding(code_type).GetBytes(code);
            try
            {
                encode = System.Convert.ToBase64String(bytes);
            }
            catch
            {
                encode = code;
            }
            return encode;
        }

        /// <summary>
        /// Same verification steps as DataVerify, with the result codes reversed: "0" means the
        /// signature checked out, and "1" means a mismatch or an exception.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                this.SignCertInit();
                string formatb64 = EncodeBase64("utf-8", OrgDate);

                this.pkc7 = new certreqLib.PKCS7SigXClass();  //原文和签名放在SigX的对象里，用于验证
                this.pkc7.Load(Ds);
                this.pkc7.ContentAsString = formatb64;
                if (this.pkc7.Verify() == 0)//整数0代表验证通过
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (System.Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA服务器验签异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Does not initialise Encrycrtx itself, so it relies on CertInit, EncryCertInit or an
        /// earlier encrypt or decrypt call. While the field is null, the NullReferenceException is
        /// logged and "" is returned.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return Encrycrtx.Content;
            }
            catch (System.Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// If strCertPath names an existing file, the recipient certificate comes from that PEM
        /// file; otherwise the key's encryption certificate is used. In both branches b64x encodes
        /// strData before EnvSeal, and a sealing failure is logged and returns "".
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string EnvelopedString = "";
            if (System.IO.File.Exists(strCertPath))
            {
                this.ShowLog("\tFJJSZHCA使用软证书加密");
                // The file is read outside the try, so an I/O error here reaches the caller
                // instead of being logged.
                string strCert = System.IO.File.ReadAllText(strCertPath);
                // Removes the PEM armour and line breaks, leaving a single base64 line for
                // CreateCertificateBase64.
                strCert = strCert.Replace("-----BEGIN CERTIFICATE-----", "");
                strCert = strCert.Replace("-----END CERTIFICATE-----", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    this.b64x = new certreqLib.Base64XClass();

                    certreqLib.CertificateCollectionXClass certificateCollectionXClass = new certreqLib.CertificateCollectionXClass();

                    certreqLib.ICertificateX fileCrtx = certificateCollectionXClass.CreateCertificateBase64(strCert);
                    EnvelopedString = fileCrtx.EnvSeal(this.b64x.EncodeString(strData));
                }
                catch (System.Exception ex)
                {
                    this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                this.ShowLog("\tFJJSZHCA使用CA锁加密");
                try
                {
                    this.b64x = new certreqLib.Base64XClass();
                    certreqLib.CertificateCollectionXClass certificateCollectionXClass = new certreqLib.CertificateCollectionXClass();
                    this.EncryCertInit();

                    EnvelopedString = this.Encrycrtx.EnvSeal(this.b64x.EncodeString(strData));
                }
                catch (System.Exception ex)
                {
                    this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return EnvelopedString;
        }

        /// <summary>
        /// Opens the envelope with the key's encryption certificate, then treats the opened content
        /// as base64 of UTF-8 text. Any failure, including malformed base64, is logged and yields
        /// "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                this.EncryCertInit();
                string dd = this.Encrycrtx.EnvOpen(strData);

                return DecodeBase64("utf-8", dd);
            }
            catch (System.Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA数据解密异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// FromBase64String runs outside the try, so malformed input throws to the caller. Only a
        /// failure of the text-decoding step falls back to returning the raw input.
        /// </summary>
        private string DecodeBase64(string code_type, string code) //base64 解码
        {
            string decode = "";
            byte[] bytes = System.Convert.FromBase64String(code);
            try
            {
                decode = System.Text.Encoding.GetEncoding(code_type).GetString(bytes);
            }
            catch (System.Exception)
            {
                decode = code;
            }
            return decode;
        }

        /// <summary>
        /// Builds the client script. Global variables cache the signing certificate fields that
        /// InitSCert reads, and the EpCaObj prototype methods copy them into page fields whose ids
        /// carry a [PID] prefix, then return them. Each $SmartCA call reports through a success
        /// callback and an error callback, and these set the local result.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool isHttps = System.Web.HttpContext.Current.Request.IsSecureConnection;
            if (System.Web.HttpContext.Current != null)
            {
                string.Concat(System.Web.HttpContext.Current.Request.ApplicationPath, "/pages/pwd.htm?id=", System.DateTime.Now.Millisecond.ToString(), "&Title=输入口令&Info=请输入设备的用户口令:");
            }
            sb.AppendLine("var Subject='';var SN=''; var DeviceNum='';var strCert='';var eCer='';var enddate='';var pin='';var ThumbprintSHA1='';var Issuer='';");
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {if(!" + isHttps.ToString().ToLower() + "){webApiAddr='http://127.0.0.1:';webApiPort='9630';portIndex=0;netonexPorts=['9630','36320','36321','36322','36323','36324','36325'];$SmartCA.getWebApiPort();}else{webApiAddr='https://127.0.0.1:';webApiPort='9690';portIndex=0;netonexPorts=['9690','36300','36301','36302','36303','36704','36305'];$SmartCA.getWebApiPort();}InitSCert(); return true;}");

            // Reads the signing certificate with usage value '32', the same as SignCertInit.
            // Whitespace is stripped from Subject before ClientSignCertCN parses it.
            sb.AppendLine("function InitSCert(){$SmartCA.getCertInfo('','','','','32','3','1','1',function(res){Subject=res.Subject.replace(/\\s+/g, '');SN=res.SerialNumber;strCert=res.Content;DeviceNum=res.DeviceSN;enddate=res.NotAfterSystemTime;ThumbprintSHA1=res.ThumbprintSHA1;Issuer=res.Issuer;},function(err){ThrowEx('读取锁签名证书信息出现异常，请检查锁是否插好!'+err.ErrorMsg);});}");
            sb.AppendLine("function InitECert(){$SmartCA.getCertInfo('','','','','16','3','1','1',function(res){eCer=res.Content;},function(err){ThrowEx('读取锁加密证书信息出现异常，请检查锁是否插好!'+err.ErrorMsg);});}");

            // Takes the text after 'CN=' up to the next comma or the end, e.g. 'CN=User,O=Unit'
            // gives 'User'. With no CN it stores and returns ''.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn;var cnRegex = /CN=(.*?)(?:,|$)/;var cnMatch = Subject.match(cnRegex);if (cnMatch) {rtn = cnMatch[1];} else {rtn='';} $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者锁号出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{var rtn =SN;rtn = rtn.replace(/\\s/g, '');$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取使用者名称出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('[PID]PublicKey').value=strCert;return strCert; }catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{InitECert(); $$('[PID]EPublicKey').value=eCer;return eCer; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn =DeviceNum;$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn =ThumbprintSHA1;$$('[PID]CK').value=rtn;return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符出现异常，请检查锁是否插好!');}}");
            // Queries the six seal kinds in order and appends each non-empty image as
            // 'n-name@@@image|||'. Only the found seals are numbered, starting from 1, and the
            // final substring removes the trailing '|||'. If only the second and fifth kinds
            // return images, the result is '1-<second name>@@@img|||2-<fifth name>@@@img'.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn='';var ImgName=['公章','个人章','税务专用章','财务专用章','合同专用章','法定代表人名章'];var ImgValue=['sealSpec','sealSpec_1','sealSpec_2','sealSpec_3','sealSpec_4','sealSpec_5'];let Imgint=1;var ImgString='';for(let i=0;i<6;i++){$SmartCA.GetSIMPPicture(ImgValue[i],strCert,'','1','0',function(res){ImgString=res.sealImg;},function(err){ImgString='';});if(ImgString&&ImgString.trim()!==''){rtn+=Imgint.toString()+'-'+ImgName[i]+'@@@'+ImgString+'|||';Imgint++;}}if(rtn.length>=3){rtn=rtn.substring(0,rtn.length-3);}return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var rtn =enddate;$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Records the original text in the OrgData field and the signature in DS. The digest
            // name 'sha1' is fixed and does not depend on any argument.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn='';$SmartCA.pkcs7String(OrgData, strCert, ThumbprintSHA1, 'sha1','0','3', '1', '1', function(res){rtn=res.signData;}, function(err){ThrowEx('数据签名出现异常，请检查锁是否插好!');}); $$('[PID]DS').value = rtn;return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var flag; $SmartCA.pkcs7Verify(SinInfo, '0', OrgData, function(res){flag=true;}, function(err){flag = false;});return flag;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Re-reads the encryption certificate before sealing with 'sm4-ecb'. On an error
            // callback, rtn is set to '' before ThrowEx.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var rtn;InitECert();$SmartCA.envSealString(OrgData, eCer, '', 'sm4-ecb', '3', function(res){rtn= res.envData;}, function(err){rtn='';ThrowEx('加密出现异常，请检查锁是否插好!');});return rtn; }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{InitECert();var rtn;$SmartCA.envOpenString(JiaMiData, eCer, '', '3',function(res){rtn= res.envData;}, function(err){rtn='';ThrowEx('解密过程出现异常，可能的原因：'+err.ErrorCode+'aa'+err.ErrorMsg);}); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return Issuer;}");
            // An empty password returns 2 without calling the device. Otherwise the result is 1
            // from the success callback and 0 from the error callback, the same 1/0 meanings as
            // the server's CheckUserPin.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {if(pwd=='')return 2;var rtn; $SmartCA.VerifyUserPin(DeviceNum, pwd,  function (res) {rtn= 1;}, function (err) {rtn= 0;});return rtn;}");
            return sb;
        }

        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }
        
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // TrimEnd plus '/' always leaves exactly one trailing slash: '/app' becomes '/app/',
            // and '/' stays '/'.
            string appPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";

            //加载独立版js
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/base64.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/SmartCA_PKI_IE_Lib.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/SmartCA_PKI_Lib.js\"></script>");
            return sb;
        }

        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// Unlike the other getters, this one logs a failure and then rethrows it, so callers see
        /// the exception.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                this.SignCertInit();
                return this.Signcrtx.DeviceSN;
            }
            catch (System.Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// Returns 1 and remembers the password when VerifyPIN yields 0. Any other result clears
        /// pin and returns 0. Returns 2 when the key cannot be read or the call throws, and in that
        /// case pin keeps its previous value.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            int result;
            try
            {
                this.SignCertInit();

                int intCheckPIN = System.Convert.ToInt32(this.Signcrtx.VerifyPIN(strPwd));
                if (intCheckPIN == 0)
                {
                    this.pin = strPwd;
                    result = 1;
                }
                else
                {
                    this.pin = "";
                    result = 0;
                }
            }
            catch (System.Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "FJJSZHCA驱动密码校验失败：" + ex.Message + System.Environment.NewLine + "FJJSZHCA错误堆栈为：" + ex.StackTrace);
                result = 2;
            }
            return result;
        }

        public override int GetCerType()
        {
            return 1;
        }
    }
}
