/*
 * Wraps a COM signing control behind the CommonCA interface, so the host can read certificate
 * details, sign, verify, encrypt and decrypt. The control is created from a class ID, and every
 * call to it is late-bound through reflection. CAInit stores the control in the tgsign field,
 * which the other members share. CertInit, GetCertEncrypt, CheckUserPin and GetDeviceNum also call
 * Init, which connects a device by trying two driver libraries in turn. Most members catch
 * exceptions, log them through ShowLog and return an empty string, "0" or 0. EpClientJS and
 * EpClientObj emit page script and object tags that repeat these operations in the browser, and
 * DataVerifyOnServer loads an interop assembly from disk so it can verify without the shared
 * control.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;
using System.Web;
using System.Windows.Forms;
using System.Configuration;

namespace NorvoBex.ELRELIA
{
    /// <summary>
    /// Most members call GetType on tgsign directly, so until CAInit has run they fall into their
    /// catch blocks and return their empty or zero result. CheckUserPin and GetDeviceNum are the
    /// exceptions, because they create the control themselves when the field is null.
    /// </summary>
    class ELRELIAImp : CommonCA
    {
        /// <summary>
        /// GetProgID hands out this array instance itself, not a copy, so a caller that changes an
        /// entry changes what later calls see.
        /// </summary>
        private string[] ProgIDS = new string[] { "PlugIn.PDF", "TgSign.TgSignControl" };
        //存储签名对象
        private object tgsign;
        /// <summary>
        /// Becomes true only after CertInit reports a connected device; CAClose does not reset it.
        /// </summary>
        private bool hasCertInit;

        #region CA通用接口定义

        /// <summary>
        /// 获取支持的CAType类型。这里定义全局的一个唯一ID
        /// </summary>
        /// <returns>返回支持的CAType类型</returns>
        public override int CAType()
        {
            return 44;
        }

        /// <summary>
        /// 获取ProgID信息。这是xml中定义的内容，记录CA相关的信息
        /// </summary>
        /// <returns>返回CA的相关信息</returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 初始化和销毁过程中的扩展过程，判断之后根据不同的CAType->CAInit
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns>成功返回1，失败返回0</returns>
        public override int CAInit(int CAType)
        {
            Type objType;
            try
            {
                // The control is looked up by its COM class ID, not through the ProgIDS entries;
                // EpClientObj writes the same class ID into the page's 'tgsign' object tag.
                objType = Type.GetTypeFromCLSID(new Guid("20F0BFAA-97F3-4795-A493-6F2588D92B21"));
                // If creation fails, for example because the class is not registered, the
                // exception is logged and 0 is returned, and tgsign keeps whatever value it had
                // before.
                tgsign = Activator.CreateInstance(objType);
                return 1;
            }
            catch (Exception Exp)
            {
                ShowLog("ZJYWCA驱动初始化异常：" + Exp.Message + Environment.NewLine +
                    "ZJYWCA错误堆栈为：" + Exp.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        public override void CAClose()
        {
            // Only the reference is dropped. Later calls fail into their catch blocks until
            // CAInit, CheckUserPin or GetDeviceNum creates a new control.
            tgsign = null;
        }


        /// <summary>
        /// 初始化证书信息，初始化时通过这个函数来进行证书相关的信息读取
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns>成功返回1，失败返回0</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // CertType and both certificate strings are ignored; success depends only on Init
                // connecting a device.
                if (Init() == 1)
                {
                    hasCertInit = true;
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception Exp)
            {
                ShowLog("ZJYWCA证书初始化异常：" + Exp.Message + Environment.NewLine +
                    "ZJYWCA错误堆栈为：" + Exp.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 初始化证书信息
        /// </summary>
        /// <returns></returns>
        public int Init()
        {
            try
            {
                // Convert.ToBoolean treats any non-zero number or true as a connection, so the
                // second library is tried only when the first attempt returns 0 or false.
                if (Convert.ToBoolean(tgsign.GetType().InvokeMember("ConnectDevice", BindingFlags.InvokeMethod,
                    null, tgsign, new object[] { "ZJCAePassP11v211.dll" })))
                {
                    return 1;
                }
                else if (Convert.ToBoolean(tgsign.GetType().InvokeMember("ConnectDevice", BindingFlags.InvokeMethod,
                    null, tgsign, new object[] { "HtPkcs1120066.dll" })))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns>返回序列号</returns>
        public override string GetCertSN()
        {
            try
            {
                // The method takes no arguments, hence the empty array. A null result from the
                // control makes ToString throw, which lands in the catch block and yields "".
                return tgsign.GetType().InvokeMember("GetCertSerialNumber", System.Reflection.BindingFlags.InvokeMethod, null, tgsign, new object[] { }).ToString();
            }
            catch (Exception Exp)
            {
                ShowLog("ZJYWCA证书获取序列号异常：" + Exp.Message + Environment.NewLine +
                    "ZJYWCA错误堆栈为：" + Exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns>返回单位名称或空字符串</returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Returns the common name exactly as the control reports it. The page's
                // ClientSignCertCN removes a marker from this text before using it, and this
                // method does not.
                return tgsign.GetType().InvokeMember("GetCommonName", BindingFlags.InvokeMethod,
                    null, tgsign, new object[] { }).ToString();
            }
            catch (Exception Exp)
            {
                ShowLog("ZJYWCA证书获取单位名称异常：" + Exp.Message + Environment.NewLine +
                    "ZJYWCA错误堆栈为：" + Exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期时间
        /// </summary>
        /// <returns>返回有效期时间或空字符串</returns>
        public override string GetCertValidDate()
        {
            try
            {
                // The end date comes back in whatever string form the control produces; nothing
                // here parses it or checks its format.
                return tgsign.GetType().InvokeMember("GetCertEndDate", BindingFlags.InvokeMethod,
                    null, tgsign, new object[] { }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("ZJYWCA证书获取证书有效期异常：" + e.Message + Environment.NewLine +
                    "ZJYWCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <returns>返回证书颁发者或空字符串</returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Whatever WhichDN holds, the issuer name is returned.
                return tgsign.GetType().InvokeMember("GetIssuerName", BindingFlags.InvokeMethod,
                    null, tgsign, new object[] { }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("ZJYWCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine +
                    "ZJYWCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书的公钥
        /// </summary>
        /// <returns>返回公钥的base64编码形式或空字符串</returns>
        public override string GetCertConext()
        {
            try
            {
                // Argument 2 is the value the page's SignCert passes to read the signing
                // certificate; GetCertEncrypt and EncCert pass 1 for the encryption certificate.
                return tgsign.GetType().InvokeMember("GetBase64Cert", BindingFlags.InvokeMethod,
                    null, tgsign, new object[] { 2 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("ZJYWCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine +
                   "ZJYWCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        
        /// <summary>
        /// 对数据进行签名操作
        /// </summary>
        /// <param name="strData">基于消息的摘要签名时，外部传入的值是数据原文；
        /// 否则传入的值是消息的摘要数据</param>
        /// <param name="nDigest"></param>
        /// <returns>返回签名 值的base64编码或空字符串</returns>
        public override string SignData(string strData, Int16 nDigest)
        {
            try
            {
                // nDigest is not passed on, so strData reaches BareSignData unchanged. On failure
                // the original data is written to the log along with the error.
                return tgsign.GetType().InvokeMember("BareSignData", BindingFlags.InvokeMethod,
                    null, tgsign, new object[] {strData }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("ZJYWCA签名异常：" + e.Message + Environment.NewLine +
                    "ZJYWCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 数据验签
        /// </summary>
        /// <param name="strOrgData">签名时传入的原文的base64编码</param>
        /// <param name="strCer">签名证书公钥</param>
        /// <param name="StrDs">签名值的base64编码</param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress">已弃用</param>
        /// <param name="intPort">已弃用</param>
        /// <param name="intSerVerify">已弃用</param>
        /// <returns>验签成功返回"1"，失败返回"0"</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // The control takes its arguments as original, signature, certificate, which is
                // not the order of this method's parameters. A control result of 0 becomes "1"
                // (verified). Any other result, or any exception, becomes "0". The address, port
                // and server-verify arguments are not used.
                if (Convert.ToInt32(tgsign.GetType().InvokeMember("VerifyBareSignData",
                    BindingFlags.InvokeMethod, null, tgsign, new object[] { strOrgData, StrDs, strCer })) == 0)
                    return "1";
                else
                    return "0";
            }
            catch (Exception e)
            {
                ShowLog("ZJYWCA验签异常：" + e.Message + Environment.NewLine +
                 "ZJYWCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData +
                 "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns>加密证书公钥的base64编码或空字符串</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Connects the device first, so this works without an earlier CertInit. If no
                // library connects, it returns "" without logging anything.
                if (Init() == 0)
                {
                    return "";
                }
                else
                {
                    return tgsign.GetType().InvokeMember("GetBase64Cert", BindingFlags.InvokeMethod,
                        null, tgsign, new object[] { 1 }).ToString();
                }
            }
            catch (Exception e)
            {
                ShowLog("ZJYWCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine +
                    "ZJYWCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书加密数据
        /// </summary>
        /// <param name="strData">待加密的数据</param>
        /// <returns>加密数据或空字符串</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Remains "" when Encrypt returns null, so a null result and a failure look the same
            // to the caller.
            string sMessCa = "";

            // If a file exists at strCertPath, that certificate file is used for encryption;
            // otherwise the key's own encryption certificate is used. Only the Encrypt call sits
            // inside a try block, so an error while reading the file propagates to the caller.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tZJYWCA使用软证书加密");
                // Removes the PEM header and footer lines and every line break, leaving one base64
                // line. For example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAbC=\r\n-----END
                // CERTIFICATE-----" becomes "MIIBAbC=".
                string Cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                Cert = Cert.Replace("\r", "");
                Cert = Cert.Replace("\n", "");
                try
                {
                    object encrypted = tgsign.GetType().InvokeMember("Encrypt", BindingFlags.InvokeMethod,
                    null, tgsign, new object[] { strData, Cert });
                    if (encrypted != null)
                    {
                        sMessCa = encrypted.ToString();
                    }
                }
                catch (Exception e)
                {
                    ShowLog("ZJYWCA证书公钥加密异常：" + e.Message + Environment.NewLine +
               "ZJYWCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tZJYWCA使用CA锁加密");
                try
                {
                    // Argument 1 reads the encryption certificate, as in GetCertEncrypt. The
                    // returned object goes to Encrypt as is, without ToString.
                    object cert = tgsign.GetType().InvokeMember("GetBase64Cert", BindingFlags.InvokeMethod,
                                null, tgsign, new object[] { 1 });
                    object encrypted = tgsign.GetType().InvokeMember("Encrypt", BindingFlags.InvokeMethod,
                                null, tgsign, new object[] { strData, cert });
                    if (encrypted != null)
                    {
                        sMessCa = encrypted.ToString();
                    }
                }
                catch (Exception e)
                {
                    ShowLog("ZJYWCA读Key加密异常：" + e.Message + Environment.NewLine +
               "ZJYWCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }

            return sMessCa;
        }

        /// <summary>
        /// 证书解密数据
        /// </summary>
        /// <param name="strData">待解密的数据</param>
        /// <returns>解密数据或空字符串</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // The page's Decrypt falls back to the USBKeyApi control and filters its result
                // through IsValidSk. This method returns whatever Decrypt gives, or "" on an
                // exception.
                return tgsign.GetType().InvokeMember("Decrypt", BindingFlags.InvokeMethod,
                    null, tgsign, new object[] { strData }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("ZJYWCA数据解密异常：" + e.Message + Environment.NewLine +
                    "ZJYWCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }



        #endregion

        #region 提交到前台的安装内容
        /// <summary>
        /// 客户端证书扩展属性，提交到前台的
        /// </summary>
        /// <returns>StringBuilder</returns>
        public override StringBuilder EpClientJS()
        {
            // Builds the page script. Each function finds a control by element id through $$, and
            // many also copy their result into an input whose id starts with the [PID] token. The
            // host fills these inputs and reads them back later.
            StringBuilder sb = new StringBuilder();

            // Five empty entries ensure that host[0] and host[1] exist even when the CAVerifyURL
            // setting is missing.
            string[] host = { "", "", "", "", "" };
            string CAVerifyURL = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
            if (!string.IsNullOrEmpty(CAVerifyURL))
            {
                // Appending ":" before the split guarantees at least two parts. "h:8080" becomes
                // "h:8080:" and splits into ["h","8080",""]. A plain "h" splits into ["h",""], so
                // host[1] is "" and not out of range.
                host = (CAVerifyURL + ":").Split(':');
            }
            // Certid holds the certificate id that getCertid selects; DecryptBySOF stores it there
            // before decrypting.
            sb.AppendLine("var Certid='';");
            // getCertid configures the USBKeyApi control with a signing mode and two driver
            // libraries, then returns the id of the certificate chosen through SOF_SelectCert.
            sb.AppendLine(@"function getCertid() {$$('USBKeyApi').SOF_SetSignWayAndDll(2,'SKFAPI20066.dll;ZJCAePass3000gm.dll');$$('USBKeyApi').SOF_SetConfig('3', 3);" +
@"$$('USBKeyApi').SOF_SetConfig('0', '5');return $$('USBKeyApi').SOF_SelectCert('', 1, 0, '');}");

            // ZJYWInit repeats Init in the page. It tries the same two libraries, but it accepts
            // only a result equal to 1, and it calls ThrowEx when neither connects.
            sb.AppendLine(@"function ZJYWInit(){if ($$('tgsign').ConnectDevice('ZJCAePassP11v211.dll') == 1) return true;" +
@"else if ($$('tgsign').ConnectDevice('HtPkcs1120066.dll') == 1) return true;" +
@"else ThrowEx('请确认是否安装好驱动或已经插入CA锁！')}");
            // InitClientCert returns true only when ZJYWInit does not throw; any error becomes a
            // ThrowEx message about the browser and the driver.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ ZJYWInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{var rtn= $$('tgsign').GetCertSerialNumber();$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!' + ex);}}");
            // The '（副）' marker is removed only when indexOf finds it after position 0. String
            // replace then removes only the first occurrence, so "单位（副）" becomes "单位".
            sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {" +
@"try{var rtn= $$('tgsign').GetCommonName(); " +
@"var rtn1= ''; if(rtn.indexOf('（副）')>0) rtn1 = rtn.replace('（副）',''); else rtn1 = rtn;" +
@"$$('[PID]CN').value=rtn1; return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn= $$('tgsign').GetBase64Cert(2);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{var rtn= $$('tgsign').GetBase64Cert(1);$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn= $$('tgsign').GetKeySerialNumber();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn= $$('tgsign').GetSubjectKeyId();$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // QianZhangInfo reconnects the device, then requests the seal picture for the
            // certificate serial number. The address comes from OutCAVerifyURL, split on ':', when
            // SetCAVerifyURL has given it a value; otherwise the server-side host[0] and host[1]
            // are written into the script as literals. A result shorter than 20 characters is
            // treated as no seal and stored as ''.
            sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ ZJYWInit();var certSN= $$('tgsign').GetCertSerialNumber();" +
@"var ip='';var port ='';" +
@"if(OutCAVerifyURL!=''){ip= OutCAVerifyURL.split(':')[0];port=OutCAVerifyURL.split(':')[1];}else{" +
@" ip='" + host[0] + "'; port='" + host[1] + @"';}" +
@"var result=$$('ocxTGSeal').GetPic('sealuser','SEAL_PASSWORD_PLACEHOLDER',ip,port,certSN);" +
@"if(result.length<20){result= '';}" +
@"$$('[PID]QZ').value=result;return result;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");

            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var rtn=  $$('tgsign').GetCertEndDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Stores the original in the OrgData input and the signature in the DS input, so both
            // reach the server with the form.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var rtn= $$('tgsign').BareSignData(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            // Reorders the arguments to the control's order (original, signature, certificate) and
            // returns true when the result is 0, which matches DataVerify returning "1".
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var re =$$('tgsign').VerifyBareSignData(OrgData, SinInfo, SingCerInfo);return re==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypts with the key's own encryption certificate (argument 1), the same path
            // GetEncryptSK takes when no certificate file exists.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var cert= $$('tgsign').GetBase64Cert(1);return $$('tgsign').Encrypt(OrgData,cert);}catch(ex){ThrowEx('加密失败，请检查锁是否插好!')}}");
            // When the first control returns '', decryption is retried through the USBKeyApi
            // control. Either result must pass IsValidSk, which turns any text with characters
            // outside the base64 set into ''.
            sb.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var rtn= $$('tgsign').Decrypt(JiaMiData); " +
@"if(rtn =='')rtn = DecryptBySOF(JiaMiData);return IsValidSk(rtn,'');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('tgsign').GetIssuerName();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // Uses the same codes as CheckUserPin: 2 for an empty password, 1 when VerifyDevPin
            // returns 0, and 0 for any other result.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd=='') return 2;ZJYWInit();var res = $$('tgsign').VerifyDevPin(pwd);if(res == 0) return 1;else return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Posts the common name, not the serial number, to the current page's Validate method.
            // A path of "/app/Login.aspx" gives "Login.aspx/Validate". The request is
            // asynchronous, so the callbacks' return values never reach whoever called
            // VerifyCerDate.
            sb.AppendLine("EpCaObj.prototype.VerifyCerDate = function ()" +
@"{ var str = location.pathname; var idname = str.substr(str.lastIndexOf(""/"") + 1);" +
@" var sn = this.ClientSignCertCN();" +
@" $.ajax({ type: ""Post"", url: idname+""/Validate"", data: ""{'sn':'"" + sn + ""' }"",contentType: ""application/json; charset=utf-8"",dataType: ""json""," +
" success: function (data) { return data; },error: function (err) { return err; }})};");


            // Picks a certificate again on every call through getCertid, then decrypts with that
            // certificate's private key.
            sb.AppendLine(@"function DecryptBySOF (JiaMiData) {try{Certid = getCertid();var Res = $$('USBKeyApi').SOF_PriKeyDecrypt(Certid, JiaMiData);return Res;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            sb.AppendLine(@"function getCertid() {$$('USBKeyApi').SOF_SetSignWayAndDll(2,'SKFAPI20066.dll;ZJCAePass3000gm.dll');$$('USBKeyApi').SOF_SetConfig('3', 3);" +
@"$$('USBKeyApi').SOF_SetConfig('0', '5');return $$('USBKeyApi').SOF_SelectCert('', 1, 0, '');}");

            // Builds a regular expression literal as text and runs it through eval. The input
            // argument adds extra allowed characters. With '' only letters, digits, '+', '/' and
            // '=' pass, so 'QUJD' comes back unchanged and 'a b' becomes ''.
            sb.AppendLine(@"function IsValidSk(str,input) { var reg='/^[a-zA-Z0-9+/='+input+']+$/'; if(!eval(reg).test(str)){return '';}return str;  }");
            // Lets the page override the seal-service address that QianZhangInfo would otherwise
            // take from the server setting.
            sb.AppendLine(@"function SetCAVerifyURL(URL) { OutCAVerifyURL =URL;  }");

            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            // Writes three hidden zero-size object elements. Their ids are the names that the
            // EpClientJS script looks up with $$, and the 'tgsign' element uses the same class ID
            // as CAInit.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<object classid='clsid:20F0BFAA-97F3-4795-A493-6F2588D92B21' height='0' width='0' id='tgsign'  ></object>");
            sb.AppendLine("<object classid='clsid:773426DD-10F4-4404-A9BF-454AE383A85C' height='0' width='0' id='ocxTGSeal' codebase='/ActiveX/ocxTGSeal.cab#version=1,0,0,5' ></object>");
            sb.AppendLine("<object classid='clsid:1246FA8B-41FD-4B45-90B8-47ED9772A1CD' height='0' width='0' id='USBKeyApi'  ></object>");

            return sb;
        }

        /// <summary>
        /// 客户端证书安装文件扩展属性，请勿改动
        /// </summary>
        /// <returns>StringBuilder</returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        #endregion

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 获取内部定义的类类型
        /// </summary>
        /// <returns></returns>
        private Type GetDynCAType()
        {
            // Inside a web request, the assembly is looked for in the site's bin folder;
            // otherwise, in the application's startup folder.
            string iisPath = "";
            if (HttpContext.Current != null)
            {
                iisPath = HttpContext.Current.Server.MapPath("~\\bin");

            }
            else
            {
                iisPath = Application.StartupPath;
            }
            Assembly mr;
            try
            {
                // Any load failure is replaced by a message that names the file, and the original
                // exception is discarded.
                mr = Assembly.LoadFile(iisPath + @"\Interop.TgSignLib.dll");
            }
            catch
            {
                throw new Exception("CA模块文件[Interop.TgSignLib.dll]丢失，请从DllImport获取。");
            }
            // Assembly.GetType returns null instead of throwing when the type is absent, hence the
            // explicit check.
            var testType = mr.GetType("TgSignLib.TgSignControlClass");
            if (testType == null)
            {
                throw new Exception("CA模块丢失，请检查。");
            }
            return testType;
        }

        /// <summary>
        /// 服务器端使用DLL验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Each call creates a fresh instance from the loaded assembly instead of using
                // tgsign, so server-side verification does not depend on CAInit.
                Type testType = GetDynCAType();
                MethodInfo mi = testType.GetMethod("VerifyBareSignData");
                if (mi == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }

                object verifyControl = Activator.CreateInstance(testType);
                object[] objargs = new object[] { OrgDate, Ds, Cer };
                object objret = mi.Invoke(verifyControl, objargs);
                // In this method "0" means the control returned 0, and any other result, a null,
                // or an exception gives "1". That is the reverse of DataVerify, where a control
                // result of 0 becomes "1".
                if (objret != null && objret.ToString() == "0")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception Exp)
            {
                ShowLog("ZJYWCA服务器验签异常：" + Exp.Message + Environment.NewLine +
                    "ZJYWCA错误堆栈为：" + Exp.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 提交到前台的脚本内容，此处为空
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so this implementation adds no extra script through this
            // path.
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// 校验用户输入PIN
        /// </summary>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Creates the control on demand, so a PIN check works even when CAInit was never
                // called.
                if (tgsign == null)
                {
                    Type objType;
                    objType = Type.GetTypeFromCLSID(new Guid("20F0BFAA-97F3-4795-A493-6F2588D92B21"));
                    tgsign = Activator.CreateInstance(objType);
                }
                // An empty PIN returns 2 before the device is touched. The catch block uses the
                // same 2 for driver errors.
                if (strPwd == "")
                {
                    return 2;
                }
                if (Init() == 1)
                {
                    // VerifyDevPin returning 0 means the PIN was accepted, which maps to 1; any
                    // other value maps to 0.
                    if (Convert.ToInt32(tgsign.GetType().InvokeMember("VerifyDevPin", BindingFlags.InvokeMethod,
                    null, tgsign, new object[] { strPwd })) == 0)
                        return 1;
                    else
                        return 0;
                }
                else
                {
                    return 0;//结果不符合要求返回0
                }
            }
            catch (Exception e)
            {
                ShowLog("ZJYWCA驱动密码校验失败：" + e.Message + Environment.NewLine +
                    "ZJYWCA错误堆栈为：" + e.StackTrace);
                return 2;// 驱动出了异常,直接返回不支持密码缓存
            }

        }

        /// <summary>
        /// 获取硬件介质ID
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // Creates the control on demand, as CheckUserPin does, so the device number can be
                // read without CAInit.
                if (tgsign == null)
                {
                    Type objType;
                    objType = Type.GetTypeFromCLSID(new Guid("20F0BFAA-97F3-4795-A493-6F2588D92B21"));
                    tgsign = Activator.CreateInstance(objType);
                }
                if (Init() == 1)
                {
                    // Passing null as the argument array invokes the method with no parameters. A
                    // null result makes the following ToString throw, which is logged and returns
                    // "".
                    object needobj = tgsign.GetType().InvokeMember("GetKeySerialNumber",
                        BindingFlags.InvokeMethod, null, tgsign, null);
                    if (string.IsNullOrEmpty(needobj.ToString()))
                        return "";
                    else
                        return needobj.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                ShowLog("ZJYWCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine +
                    "ZJYWCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a fixed sample of an original, a certificate and a signature, all base64
            // text, keyed by their Chinese labels. The three values line up with the arguments
            // DataVerifyOnServer takes.
            var testSignInfo = new Dictionary<string, string>();
            testSignInfo["数据原文"] = "MQ==";
            testSignInfo["数据公钥"] = "MIIFXzCCBEegAwIBAgIIdMIAGQAFpqgwDQYJKoZIhvcNAQELBQAwUjELMAkGA1UEBhMCQ04xLzAtBgNVBAoMJlpoZWppYW5nIERpZ2l0YWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5MRIwEAYDVQQDDAlaSkNBIE9DQTIwHhcNMTcwNTE3MDg0MDU1WhcNMTgwNTE3MDg0MDU1WjCB3zELMAkGA1UEBhMCQ04xCjAIBgNVBAgMATExETAPBgNVBAcMCEhBTkdaSE9VMQ8wDQYDVQQKDAblpKnosLcxKjAoBgNVBAsMIeS9meWnmuW4guWFrOWFsei1hOa6kOS6pOaYk+S4reW/gzEXMBUGCSqGSIb3DQEJARYIMUBxcS5jb20xFTATBgNVBBQMDDAwMDAtMDAwMDAwMDETMBEGA1UEAQwKMTIzNDU2NzgtOTEvMC0GA1UEAwwm5rWm5rGf5Y6/5YWs5YWx6LWE5rqQ5Lqk5piT5Lit5b+DdGVzdDgwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAM7N3G3LxOwD354aKwmLag3PxK4ECblaxYTK6X6BsmDAu8UuzsU59/RiLy2Md0gVXJMTD/BZdhl53POphpsnCmaADaNNIVAGExZW0Dmov8ZlllKL4Fa7h3x0wM6FiqenT2FYIAAnZF9D9IoyquvDOyJ01QOifvlqRU/WfPTHAvgBAgMBAAGjggItMIICKTAMBgNVHRMEBTADAQEAMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDALBgNVHQ8EBAMCAMgwEQYJYIZIAYb4QgEBBAQDAgCAMBYGCCqBHNAUBAEDBAoxMjM0NTY3OC05MA8GByqBHIbvPQUEBLq81t0wIQYDVR0RBBowGKAWBgorBgEEAYI3FAIDoAgMBlNBTkFNRTAfBgNVHSMEGDAWgBQVYLVOlGX06RErMfczKkvniLZY2TCBqAYDVR0fBIGgMIGdMIGaoIGXoIGUhoGRbGRhcDovL2xkYXAuempjYS5jb20uY24vQ049WkpDQSBPQ0EyLENOPVpKQ0EgT0NBMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz16amNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDCBogYIKwYBBQUHAQEEgZUwgZIwgY8GCCsGAQUFBzAChoGCbGRhcDovL2xkYXAuempjYS5jb20uY24vQ049WkpDQSBPQ0EyLENOPVpKQ0EgT0NBMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89empjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAdBgNVHQ4EFgQUG9LTishXhC5duYj2w+yiuojiAGkwDQYJKoZIhvcNAQELBQADggEBAIl1Mz8A5OvsHKe5R2cD27NrFErPgR8UKU5k4ZPnJIgQsSc7ivrg8V83WBuSkcSI+rKGIJArFiFVo0nLEYxDW0oCcuvuvWsBXYSKfyTjlYIEY9H6iW2BxMW63XO9y6SNFNNFyXvDlNBNlkr6jmBsIlZjOShchy1k82av8nGIzgwM2q0ZVHwqkCArRi8BNgvIbteMxsV2eH1bWm+REM7SrenNf63cKB2wsZZfJs6L/M1wxQIR9ZLeJ6Ybd3NIK7GaA95n/Sd6Z3pE7SoTXJQfcaIHo4JVoT4XdEUG27RNgC1wyzshb6JqJw5wgPANdTwPMQze+QgtK2ZjzN5mdrFJuNg=";
            testSignInfo["数据签名值"] = "MDwVvWZK0RYCxquW6zgX+TypOIXjDwQqNi6BLOpXOzbbN3VwqHxc98i/leJpu0mOnkWMdyszTNrOeE06/rgkccUYk0Xc8zIC1/MZ+ahXILctjw/RpS68p9ybdvioZYVpAdZxt6aVu6WoPvT3WaDp4iLgWUOqqaRYxq3yWDo5psg=";
            return testSignInfo;
        }
    }
}
