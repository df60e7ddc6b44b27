/*
 * Adapts an ActiveX certificate control to the CommonCA interface, both for server-side calls and
 * by emitting matching browser script and object tags. CAInit takes the control from a newly
 * created Form1 and stores it in axHncaCtrl, which every certificate method then uses. Only
 * CheckUserPin and GetDeviceNum create the control themselves when that field is null, so the
 * other methods rely on CAInit having run and CAClose not having run since. The control keeps the
 * last certificate selection as shared state, so signing and most reads first call InitSCert,
 * while encryption-key reads, key-based encryption and decryption call InitECert. Control failures
 * are caught, logged and turned into empty strings or numeric status codes rather than rethrown.
 */
using AxHncaCtrlLibN;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace NorvoBex.HNHCNCA
{
    /// <summary>
    /// Implements the CommonCA members against one control instance held in axHncaCtrl; the
    /// certificate chosen for each call is set on that shared instance just before the call.
    /// </summary>
    class HNHCNCAImp : CommonCA
    {
        /// <summary>
        /// Holds one programmatic identifier, which GetProgID hands back as this same array
        /// instance.
        /// </summary>
        private string[] ProgIDS =
            {
               "HNCACTRL.HncaCtrlCtrl.1",
            };

        /// <summary>
        /// HNHC CA控件对象
        /// </summary>
        public AxHncaCtrl axHncaCtrl;

        /// <summary>
        /// 获得CA类型ID
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 265;
        }

        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }

        /// <summary>
        /// 初始化CA实例
        /// </summary>
        /// <param name="CAType"> </param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The control is not constructed directly; a form is created and its axHncaCtrl
                // field is taken. Only the control reference is kept, not the form.
                NorvoBex.HNNCA.Form1 form = new NorvoBex.HNNCA.Form1();
                axHncaCtrl = form.axHncaCtrl;
                // Returns 1 on success and 0 when creating the form or reading its control throws,
                // after logging the message and stack.
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("HNHCCA驱动初始化异常：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Once the field is null, methods that use it without a null check throw inside their
            // try blocks, and their catch blocks return "" or "0".
            axHncaCtrl = null;
        }

        public string InitSCert()
        {
            // SetCertChooseType(1) is set before SetCertEx selects the certificate. InitSCert and
            // InitECert differ only in the "SC" or "EC" first argument. The result of SetCertEx is
            // returned as a string, but the methods in this class that call them ignore it.
            axHncaCtrl.SetCertChooseType(1);
            return axHncaCtrl.SetCertEx("SC", "", "", "", "CN=HNCA,O=HeNan Certificate Authority,L=ZhengZhou,S=HeNan,C=CN", "", "SM2").ToString();
        }

        public string InitECert()
        {
            axHncaCtrl.SetCertChooseType(1);
            return axHncaCtrl.SetCertEx("EC", "", "", "", "CN=HNCA,O=HeNan Certificate Authority,L=ZhengZhou,S=HeNan,C=CN", "", "SM2").ToString();
        }

        /// <summary>
        /// 初始化签名加密证书
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Does no work and returns 1 whatever the arguments are. The certificate is
                // instead chosen per call through InitSCert or InitECert.
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("HNHCCA证书初始化异常：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取当前证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Selecting the signing certificate first makes the serial number come from it,
                // even if a previous call left the encryption certificate selected.
                InitSCert();
                return axHncaCtrl.GetCertInfo(ECERTINFO.INFO_SN, "");
            }
            catch (Exception e)
            {
                ShowLog("HNHCCA证书获取序列号异常：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书所有者
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                InitSCert();
                string strDN = axHncaCtrl.GetCertInfo(ECERTINFO.INFO_DN, "");
                string sinner;
                // Example: for the DN "CN=abc,O=Unit,L=City", the first "O=" is found and the text
                // after it is "Unit,L=City". The cut at the next comma then gives "Unit". If "O="
                // is the last attribute, there is no comma and the rest of the DN is returned.
                int pos1 = strDN.IndexOf("O=");
                // If "O=" is absent, the unit name is empty.
                sinner = pos1 == -1 ? "" : strDN.Substring(pos1 + 2);
                int pos2 = sinner.IndexOf(",");
                if (pos2 != -1)
                {
                    sinner = sinner.Substring(0, pos2);
                }
                return sinner;
            }
            catch (Exception e)
            {
                ShowLog("HNHCCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                InitSCert();
                // Returns the expiry text as the control formats it. The client script's
                // CertYouXiaoQi additionally replaces the year, month and day characters with
                // dashes; this server method does not.
                return axHncaCtrl.GetCertInfo(ECERTINFO.INFO_NOTAFTERTIME, "");
            }
            catch (Exception e)
            {
                ShowLog("HNHCCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取证书内容
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // No certificate is selected here, so the issuer DN comes from whichever
                // certificate the control last selected. WhichDN is not consulted.
                return axHncaCtrl.GetCertInfo(ECERTINFO.INFO_ISSUERDN, "");
            }
            catch (Exception e)
            {
                ShowLog("HNHCCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace);
                return "";

            }
        }

        /// <summary>
        /// 获取当前生效的签名证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                InitSCert();
                // INFO_CONTEXT is read after the signing certificate is selected. This returns the
                // signing certificate's content, which callers such as DataVerify later receive
                // back as strCer.
                return axHncaCtrl.GetCertInfo(ECERTINFO.INFO_CONTEXT, "");
            }
            catch (Exception e)
            {
                ShowLog("HNHCCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace);
                return "";

            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                InitSCert();
                // nDigest is not passed on; the control is called with an empty first argument and
                // the data. On failure the log line includes the original data.
                return axHncaCtrl.GMSM2Sign("", strData).ToString();
            }
            catch (Exception e)
            {
                ShowLog("HNHCCA签名异常：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The control's argument order is signature, original data, certificate, which
                // differs from this method's parameter order. A control result of 0 maps to "1",
                // and any other result or an exception maps to "0". nDigest, strAddress, intPort
                // and intSerVerify are not used.
                if (axHncaCtrl.GMSM2VerifySign(StrDs, strOrgData, strCer) == 0)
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
                ShowLog("HNHCCA验签异常：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // No server-side verification is done here. The method only logs a notice and
                // reports "0", the same value DataVerify uses for a failed check.
                WriteLog(LogLevel.Info, "注意：当前项目无.net支撑服务验签，请切换至JAVA服务器验签！！！");
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNHCCA服务器验签异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获得当前证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Same INFO_CONTEXT read as GetCertConext, but after selecting the encryption
                // certificate, so the encryption certificate's content is returned.
                InitECert();
                return axHncaCtrl.GetCertInfo(ECERTINFO.INFO_CONTEXT, "");
            }
            catch (Exception e)
            {
                ShowLog("HNHCCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace);
                return "";

            }
        }

        /// <summary>
        /// 使用证书公钥进行加密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Two paths are possible. If strCertPath names an existing file, the PEM text is
            // reduced to a single base64 line and used as the recipient certificate. Otherwise the
            // encryption certificate on the key is used. A null or empty path makes File.Exists
            // return false and so takes the key path.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tHNHCCA使用软证书加密");
                // Example: "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAQ==\r\n-----END
                // CERTIFICATE-----" loses both marker lines here and every CR and LF on the next
                // line, leaving "MIIBAQ==".
                String CertB64 = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                CertB64 = CertB64.Replace("\r", ""); CertB64 = CertB64.Replace("\n", "");
                try
                {
                    return axHncaCtrl.GMSM2EncryptEnvelop(strData, CertB64);
                }
                catch (Exception e)
                {
                    ShowLog("HNHCCA证书公钥加密异常：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tHNHCCA使用CA锁加密");
                try
                {
                    InitECert();
                    // The envelope recipient is the encryption certificate's own content, read
                    // right after InitECert. Data encrypted here can therefore be opened by
                    // GetDecryptSK, which selects that same certificate.
                    string enc = axHncaCtrl.GetCertInfo(ECERTINFO.INFO_CONTEXT, "");
                    string value = axHncaCtrl.GMSM2EncryptEnvelop(strData, enc);
                    ShowLog("enc = " + value);
                    return value;
                }
                catch (Exception e)
                {
                    ShowLog("HNHCCA读Key加密异常：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // The encryption certificate ("EC") is selected first so that the control
                // decrypts with it rather than with a previously selected signing certificate.
                InitECert();
                return axHncaCtrl.GMSM2DecryptEnvelop(strData);
            }
            catch (Exception e)
            {
                ShowLog("HNHCCA数据解密异常：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 客户端定义函数
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds the page-side JavaScript, one function per line, mostly methods on
            // EpCaObj.prototype that mirror the server methods. Element lookups go through $$ with
            // the ids from EpClientObj. The "[PID]" prefix in field ids is left literal here. The
            // script's GetCertInfo calls pass numeric codes rather than the ECERTINFO names.
            StringBuilder mySB = new StringBuilder();
            mySB.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;}");
            // These helpers repeat the server-side InitSCert and InitECert arguments exactly, so
            // the browser and server select certificates the same way.
            mySB.AppendLine("function InitSCert(){$$('SignOcx').SetCertChooseType(1);$$('SignOcx').SetCertEx('SC','','','','CN=HNCA,O=HeNan Certificate Authority,L=ZhengZhou,S=HeNan,C=CN','','SM2');}");
            mySB.AppendLine("function InitECert(){$$('SignOcx').SetCertChooseType(1);$$('SignOcx').SetCertEx('EC','','','','CN=HNCA,O=HeNan Certificate Authority,L=ZhengZhou,S=HeNan,C=CN','','SM2');}");
            // The pattern is written as a string and turned into a RegExp by eval. Any character
            // outside letters, digits, '+', '/' and '=' makes the function return ''. Decrypt uses
            // it to filter its result.
            mySB.AppendLine("function IsValidSk(str) { var reg='/^[a-zA-Z0-9+/=]+$/'; if(!eval(reg).test(str)){return '';}return str;  }");
            mySB.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{InitSCert(); var rtn = $$('SignOcx').GetCertInfo(2,'');$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Uses the same "O=" then comma extraction as GetCertUnitName. Example:
            // "CN=abc,O=Unit,L=City" yields "Unit", which is also written into the [PID]CN field.
            mySB.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{InitSCert(); var CertDN,String_CN,Index_CN,Index_Comma;CertDN = $$('SignOcx').GetCertInfo(0, '');Index_CN = CertDN.indexOf('O=');String_CN = Index_CN == -1 ? '' : CertDN.substring(Index_CN+2);Index_Comma = String_CN.indexOf(',');if(Index_Comma != -1)String_CN = String_CN.substring(0,Index_Comma);$$('[PID]CN').value=String_CN; return String_CN;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            mySB.AppendLine("EpCaObj.prototype.SignCert = function () {try{InitSCert();  var rtn = $$('SignOcx').getCertInfo(8,'');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            mySB.AppendLine("EpCaObj.prototype.EncCert = function () {try{InitECert(); var rtn = $$('SignOcx').getCertInfo(8,'');$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            mySB.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ InitSCert(); var rtn = $$('SignOcx').getCertInfo(9,'');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Unlike its neighbours, this does not call InitSCert, so the hash is taken over the
            // content of whatever certificate is currently selected. The hash is computed by
            // iWebOA.HashString.
            mySB.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var DC=$$('SignOcx').getCertInfo(8,'');  var rtn = $$('iWebOA').HashString(DC); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            mySB.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('PdfOcx').GetAllSignatureInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            mySB.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('SignOcx').getCertInfo(6,'').replace('年', '-').replace('月', '-').replace('日', '');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            mySB.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{InitSCert();$$('[PID]OrgData').value=OrgData;var rtn = $$('SignOcx').GMSM2Sign('',OrgData) ;$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            mySB.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ $$('SignOcx').getCertInfo(8,'');if($$('SignOcx').GMSM2VerifySign(SinInfo,OrgData,SingCerInfo) == 0){return true;}else{return false;}}catch(ex) { ThrowEx('验证签名失败！');}}");
            mySB.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{return $$('SignOcx').AttachSign('',$$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
            // After a successful attached-signature check, the loop returns on the first non-empty
            // GetData result, which is compared with the file's hash. Empty data breaks out and
            // the function ends without an explicit value.
            mySB.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ if ($$('SignOcx').VerifyAttachedSign(SinInfo) == 0){while(true){var bDate=$$('SignOcx').GetData();if(bDate==null || bDate=='')break;else return (bDate==$$('iWebOA').HashFile(FilePath));}}else{return false;}}catch(ex){ThrowEx('文件验签出现异常!');}}");
            mySB.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitECert(); var enc = $$('SignOcx').getCertInfo(8,''); return $$('SignOcx').GMSM2EncryptEnvelop(OrgData,enc);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // An empty decryption result triggers an alert but still flows through IsValidSk,
            // which returns '' for it.
            mySB.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{InitECert();var rtn =  $$('SignOcx').GMSM2DecryptEnvelop(JiaMiData);if(rtn==''){alert('解密失败！！！');} return IsValidSk(rtn);}catch(ex){ThrowEx('解密过程出现异常，错误码：'+ex.description)}}");
            // Mirrors CheckUserPin: the encryption certificate's DN is passed with the PIN, and a
            // CheckUkey result of 0 becomes 1.
            mySB.AppendLine("EpCaObj.prototype.CheckPin=function(pwd){InitECert();var strDN = $$('SignOcx').GetCertInfo(0,'');var rtn = $$('SignOcx').CheckUkey(pwd,strDN);if(rtn == 0){ return 1;}else{return 0;}}");
            mySB.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('SignOcx').GetCertInfo(1, '');}");
            return mySB;
        }

        /// <summary>
        /// 客户端定义控件
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder mySB = new StringBuilder();
            // Both objects are zero-sized, so they are invisible on the page. Their ids PdfOcx and
            // SignOcx are the names the generated script looks up with $$.
            mySB.AppendLine("<object classid='clsid:7575CAA1-472B-41B3-B1BE-1DEE0AC29B05' height='0' width='0' id='PdfOcx' ></object>");
            mySB.AppendLine("<object classid='clsid:990ac2e1-4439-436a-823a-f96855361cb3' height='0' width='0' id='SignOcx' ></object>");
            return mySB;
        }

        /// <summary>
        /// 客户端创建适配函数
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // No adapter functions are produced; callers receive an empty builder.
            return new StringBuilder();
        }

        /// <summary>
        /// 服务器端创建适配驱动名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 返回SVS证书
        /// </summary>
        /// <returns>1：Signature证书；2:SVS证书;3:Certificate证书</returns>
        public override string ZhengShuType()
        {
            return "2";
        }

        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Unlike most methods, this one creates the control itself when CAInit has not run
                // or CAClose has cleared it. The created control is stored for later calls.
                if (axHncaCtrl == null)
                {
                    NorvoBex.HNNCA.Form1 form = new NorvoBex.HNNCA.Form1();
                    axHncaCtrl = form.axHncaCtrl;
                }
                // These two calls select the encryption certificate inline, matching InitECert, so
                // the DN checked with the PIN is the encryption certificate's.
                axHncaCtrl.SetCertChooseType(1);
                axHncaCtrl.SetCertEx("EC", "", "", "", "CN=HNCA,O=HeNan Certificate Authority,L=ZhengZhou,S=HeNan,C=CN", "", "SM2");
                string strDN = axHncaCtrl.GetCertInfo(ECERTINFO.INFO_DN, "");
                // Three-way result: 1 when CheckUkey returns 0, 0 for any other CheckUkey result,
                // and 2 when an exception is caught.
                if (axHncaCtrl.CheckUkey(strPwd, strDN) == 0)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                ShowLog("HNHCCA驱动密码校验失败：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string GetDeviceNum()
        {
            try
            {
                // Creates and stores the control if it is missing, as CheckUserPin does.
                if (axHncaCtrl == null)
                {
                    NorvoBex.HNNCA.Form1 form = new NorvoBex.HNNCA.Form1();
                    axHncaCtrl = form.axHncaCtrl;
                }
                axHncaCtrl.SetCertChooseType(1);
                // Selects the signing certificate inline, with the same arguments as InitSCert.
                axHncaCtrl.SetCertEx("SC", "", "", "", "CN=HNCA,O=HeNan Certificate Authority,L=ZhengZhou,S=HeNan,C=CN", "", "SM2");
                // The value reported as the device number is the signing certificate's subject key
                // identifier.
                string rtn = axHncaCtrl.GetCertInfo(ECERTINFO.INFO_SUBJECTKEYIDENTIFIER, "").ToString();
                if (rtn == null)
                {
                    return "";
                }
                return rtn;
            }
            catch (Exception e)
            {
                ShowLog("HNHCCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with the same three constant entries (original data, certificate,
            // signature value) is built on every call, so a caller changing it does not affect
            // later calls.
            Dictionary<string, string> signInfo = new Dictionary<string, string>
                {
                    {"数据原文","MQ=="},
                    {"数据公钥","MIIC2jCCAn6gAwIBAgIQXLTUqvLNVDgGsz/Ab5OOFTAMBggqgRzPVQGDdQUAMGYxCzAJBgNVBAYTAkNOMQ4wDAYDVQQIDAVIZU5hbjESMBAGA1UEBwwJWmhlbmdaaG91MSQwIgYDVQQKDBtIZU5hbiBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAMMBEhOQ0EwHhcNMTgwNzI2MDE0NDE1WhcNMTkwMTA0MDc1NzEzWjBjMQswCQYDVQQGEwJDTjEPMA0GA1UECAwG5rKz5Y2XMQ8wDQYDVQQHDAbpg5Hlt54xHzAdBgNVBAoMFua1i+aVsOeUqOaKleagh+WNleS9jUMxETAPBgNVBAMMCDIyMDEwNS0zMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAE0VzhrG9T/WNnsflD9MYEZELh2Kb2DID73POrh6WKMhvptSyEb2CdvidGtJ+FyqUNKfOtmgiUXPq8M1vMYvgm2KOCAQ0wggEJMIG5BgNVHR8EgbEwga4wNaAzoDGkLzAtMQswCQYDVQQGEwJDTjEMMAoGA1UECwwDQ1JMMRAwDgYDVQQDDAdjcmw1MTUxMHWgc6Bxhm9sZGFwOi8vMjE4LjI4LjE2LjEwMTozODcvQ049Y3JsNTE1MSxPVT1DUkwsQz1DTj9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwHQYDVR0OBBYEFG3lT0q+Ns2Ki5ktBAgF1AK4b17rMB8GA1UdIwQYMBaAFIXpIkKOYhnbBJYDEjHcEZDfDsa1MAsGA1UdDwQEAwIGwDAMBggqgRzPVQGDdQUAA0gAMEUCIQD7NMUC+8d+gZkLGj7E8+d5ipsIFFUovQ7mBR1qT441+gIgQTyli6okz6be+JGYXDmmNgZlKWEPiP+Qj6LLWSjl6C8="},
                    {"数据签名值","AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAtddW3HePJgrY4Vv/j7wKVP92w32TdydZ8iu8AEgnuuwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAw1c5ZXZwRh3MGbuYGu/qnTE9IAAYVLlOHWm42rft7oY="}
                };
            return signInfo;
        }
    }
}
