/*
 * Adapts one certificate-driver COM control to the CommonCA contract: it creates the control from
 * a fixed CLSID and drives it only through late-bound InvokeMember calls. CertInit must run before
 * the certificate-query, signing and default-encryption methods, because it reconfigures the
 * control through InitFunc and caches the signing and encryption certificates in fields those
 * methods read. The SecCtrl field is shared state: CAInit, InitFunc and DataVerifyOnServer each
 * replace it with a fresh instance, and CAClose clears it. The class also emits browser HTML and
 * JavaScript that repeat the same driver calls on the client.
 */
using NorvoBex.Properties;
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace NorvoBex.ZMKGCA
{
    /// <summary>
    /// Every public method catches its own exceptions and reports failure through a return value
    /// ("" for strings, 0 or "0"/"1" for status), so callers must check results rather than expect
    /// exceptions.
    /// </summary>
    class ZMKGCAImp: CommonCA
    {
        //驱动的信息
        private string[] ProgIDS = { "", "" };
        //签名证书
        private string signCert = "";
        //加密证书
        private string enccert = "";
        //接口调用错误代码
        private int ErrorCode = -1;
        //驱动控件
        private object SecCtrl = null;    


        //检测CA驱动类型
        public override int CAType()
        {
            // Fixed identifier for this driver type.
            return 238;
        }
        //检测某种类型的CA驱动是否安装
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// CA初始化,创建 Activex对象
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The same CLSID is created again in InitFunc and DataVerifyOnServer and written
                // into the page by EpClientObj; all four must stay in step.
                Type role = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                // Only creates the control; the provider is not selected here, which is why
                // CertInit goes through InitFunc.
                SecCtrl = Activator.CreateInstance(role);
                return 1;

            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "ZMKGCA驱动初始化异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// CA关闭
        /// </summary>
        public override void CAClose()
        {
            // Dropping the reference makes later driver calls throw until CAInit or InitFunc
            // creates a new instance.
            SecCtrl = null;
        }
        /// <summary>
        /// 初始化签名证书，确保任意时刻任何一种驱动都可以正常使用
        /// </summary>
        /// <param name="CertType">签名证书类型</param>
        /// <param name="szSignCert">签名证书，是否传值根据不同的驱动类型定义</param>
        /// <param name="szEncCert">加密证书，是否传值根据不同的驱动类型定义</param>
        /// <returns>1成功，0失败</returns> 
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // InitFunc replaces the instance created by CAInit with a new one that has its
                // provider set; on failure both certificate fields keep their previous values.
                if (!InitFunc())
                {
                    return 0;
                }
                // The argument "2" fetches the signing certificate and "1" the encryption
                // certificate, the same codes the client script's InitClientCert passes to
                // GetCert.
                signCert = SecCtrl.GetType().InvokeMember("KS_GetCert", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, new object[] { "2" }).ToString();
                enccert = SecCtrl.GetType().InvokeMember("KS_GetCert", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, new object[] { "1" }).ToString(); ;
                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "ZMKGCA证书初始化异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Creates a fresh control, selects its provider with KS_SetProv and reports true only when
        /// the driver answers "0"; any exception gives false. Because it replaces SecCtrl, every
        /// caller (CertInit, GetEncryptSK, CheckUserPin, GetDeviceNum) works on a newly configured
        /// instance.
        /// </summary>
        private bool InitFunc()
        {
            try
            {
                Type role = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                SecCtrl = Activator.CreateInstance(role);
                // The three provider arguments match the ones the client-side InitAl passes, so
                // server and browser open the device the same way.
                if (SecCtrl.GetType().InvokeMember("KS_SetProv", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, new object[] { "SKF_SHECA&EsecuKey_KGM_API_sheca.dll", "0", "C:\\CONT?" }).ToString() != "0")
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
            
        }
        //证书序列号
        public override string GetCertSN()
        {
            try
            {
                // Item 2 is the field this class reads as the serial number; the other getters
                // differ only in the item code (17, 12, 20).
                return GetCertInfo(signCert,2);
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "ZMKGCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        private string GetCertInfo(string cert,int item)
        {

            try
            {
                // Reads one field of the given certificate, then asks the driver for its last
                // error so a failed read is not returned as data.
                string strValue = SecCtrl.GetType().InvokeMember("KS_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, new object[] { cert, item }).ToString();
                // A code outside the Int16 range makes Convert.ToInt16 throw, and the catch below
                // turns that into an empty result as well.
                ErrorCode = Convert.ToInt16(SecCtrl.GetType().InvokeMember("KS_GetLastErrorCode", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, null));
                if (ErrorCode != 0)
                {
                    return "";
                }
                return strValue;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// 证书使用者的公共名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Item 17 is the field this class reads as the subject name.
                return GetCertInfo(signCert, 17);
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "ZMKGCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 证书的有效日期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                string strtmp ="";
                // Item 12 gives a compact timestamp whose first ten characters are read two at a
                // time below.
                strtmp= GetCertInfo(signCert, 12);
                // An empty result from GetCertInfo, meaning a driver error, is returned as is
                // without formatting.
                if (!string.IsNullOrEmpty(strtmp))
                {
                    // The century comes from the current year. For example, in a year 20xx the
                    // value "2512311200" becomes "2025年12月31日12时00分". Input shorter than ten
                    // characters makes Substring throw, which is logged and gives "".
                    strtmp = DateTime.Now.Year.ToString().Substring(0, 2) + strtmp.Substring(0, 2) + "年" + strtmp.Substring(2, 2) + "月" + strtmp.Substring(4, 2) + "日" + strtmp.Substring(6, 2) + "时" + strtmp.Substring(8, 2) + "分";
                }
                return strtmp;
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "ZMKGCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        
        /// <summary>
        /// 证书发布者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Item 20 is read from the signing certificate whatever WhichDN holds.
                return GetCertInfo(signCert, 20);
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "ZMKGCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the string cached by CertInit, or "" if CertInit has not succeeded.
                return signCert;
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "ZMKGCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 对数据摘要进行签名
        /// </summary>
        /// <param name="strData">被签名的摘要数据的Base64值</param>
        /// <param name="nDigest">签名摘要的算法ID</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The driver's algorithm argument is the constant 6; the client script's SignData
                // passes the same value.
                string strValue = SecCtrl.GetType().InvokeMember("KS_SignData", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strData, 6 }).ToString();
                // The driver's return value is not trusted alone; a nonzero last-error code turns
                // the result into "".
                ErrorCode = Convert.ToInt16(SecCtrl.GetType().InvokeMember("KS_GetLastErrorCode", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, null));
                if (ErrorCode != 0)
                {
                    return "";
                }
                return strValue;
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "ZMKGCA签名异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验证摘要签名
        /// </summary>
        /// <param name="strOrgData">对数据摘要的Base64编码字符串</param>
        /// <param name="strCer">待验证签名证书，证书支持二进制Base64编码字符串或DER编码的二进制文件路径或PEM格式字符串</param>
        /// <param name="StrDs">数据摘要的签名</param>
        /// <param name="nDigest">签名摘要算法ID</param>
        /// <param name="strAddress">验证服务器IP地址，为空时表示从本地验证证书；否则从服务器验证证书</param>
        /// <param name="intPort">验证服务器端口</param>
        /// <param name="intSerVerify">是否服务器验证</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The driver takes original data, then signature, then certificate, an order that
                // differs from this method's parameter list.
                string strValue = SecCtrl.GetType().InvokeMember("KS_VerifySignData", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strOrgData, StrDs, strCer, 6 }).ToString();
                // The driver's "0" means verified; it is mapped to this method's "1" for success,
                // and anything else to "0".
                if (strValue != "0")
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "ZMKGCA验签异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace);
                return "0";
            }
        }

        /// <summary>
        /// 在服务器上验证签名
        /// </summary>
        /// <param name="OrgDate">待验证签名证书，证书支持二进制Base64编码字符串或DER编码的二进制文件路径或PEM格式字符串</param>
        /// <param name="Cer">待验证签名证书，证书支持二进制Base64编码字符串或DER编码的二进制文件路径或PEM格式字符串</param>
        /// <param name="Ds">数据摘要的签名</param>
        /// <returns>0验签成功，其他错误</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Replaces the shared control, so later calls on this object use the instance
                // configured here until InitFunc or CAInit creates another.
                Type role = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                SecCtrl = Activator.CreateInstance(role);
                // Selects a different provider ("soft_file", "3") from InitFunc, so verification
                // does not depend on the device set up there.
                if(SecCtrl.GetType().InvokeMember("KS_SetProv", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, new object[] { "soft_file", "3", "" }).ToString()=="0")
                {
                    // The return value is discarded; success is judged only by KS_GetLastErrorCode
                    // below.
                    SecCtrl.GetType().InvokeMember("KS_VerifySignData", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, new object[] { OrgDate, Ds, Cer, 6 }).ToString();
                    // Unlike DataVerify, the result follows the driver's convention: "0" means
                    // verified and "1" means any failure, including a provider that could not be
                    // set.
                    ErrorCode = Convert.ToInt16(SecCtrl.GetType().InvokeMember("KS_GetLastErrorCode", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, null));
                    if (ErrorCode == 0)
                    {
                        return "0";
                    }
                }
                return "1";
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "ZMKGCA服务器验签异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }


        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
           
            try
            {
                // Returns the encryption certificate cached by CertInit.
                return enccert;
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "ZMKGCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 对称密钥加密
        /// </summary>
        /// <param name="strData">被加密的数据</param>
        /// <returns>被加密数据</returns>
        public override string GetEncryptSK(string strData,string strCertPath)
        {
            
            string strResult = "";            
            string base64e1Cert = "";
            // The control is reinitialised before either branch, so a failed provider setup
            // returns "" before the certificate path is even checked.
            if (!InitFunc())
            {
                return strResult;
            }
            // An existing file selects the file certificate; any other value, including null or a
            // missing path, falls back to the cached enccert from CertInit.
            if(System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tZMKGCA使用软证书加密");
                // Strips the PEM header and footer so only the Base64 body is passed to
                // KS_MakeEnvelope.
                base64e1Cert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // Carriage returns and line feeds are removed next, because PEM bodies are wrapped
                // across lines and the driver is given one continuous Base64 string.
                base64e1Cert = base64e1Cert.Replace("\r", "");
                base64e1Cert = base64e1Cert.Replace("\n", "");
                try
                {
                    strResult = SecCtrl.GetType().InvokeMember("KS_MakeEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strData, base64e1Cert }).ToString();
                    return strResult;
                }
                catch (Exception ex)
                {
                    this.WriteLog(CABase.LogLevel.Error, "ZMKGCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tZMKGCA使用CA锁加密");
                try
                {
                    // Uses enccert as cached by CertInit; if CertInit has not run, it is "".
                    strResult = SecCtrl.GetType().InvokeMember("KS_MakeEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strData, enccert }).ToString();
                    return strResult;
                }
                catch (Exception ex)
                {
                    this.WriteLog(CABase.LogLevel.Error, "ZMKGCA读Key加密异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
           
           
            
        }
        /// <summary>
        /// 对称密钥解密
        /// </summary>
        /// <param name="strData">被加密的数据</param>
        /// <returns>解密之后的数据</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Opens the envelope on whatever control instance is current; no last-error check
                // is made, so only an exception gives "".
                return SecCtrl.GetType().InvokeMember("KS_OpenEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strData }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "ZMKGCA数据解密异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 注入JS方法
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds client-side script that defines methods on EpCaObj and helper functions. The
            // script reaches the controls through $$ using the ids 'SecCtrl' and 'DJAx' written by
            // EpClientObj, so the two outputs must be emitted on the same page.
            StringBuilder strResult = new StringBuilder();
            // Page-level variables that InitClientCert fills; SignCert, EncCert, Encrypt and the
            // GetCertInfo helper read them, so InitClientCert must run first.
            strResult.AppendLine("var signCert =\"\";var enccert=\"\";");
            // Mirrors CertInit: provider setup through InitAl, then certificate codes 2 and 1 into
            // signCert and enccert.
            strResult.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if(!InitAl()) return false ;signCert = GetCert(2);enccert = GetCert(1); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            strResult.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = GetCertInfo(2); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            strResult.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = GetCertInfo(17); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strResult.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('[PID]PublicKey').value=signCert; return signCert;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strResult.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('[PID]EPublicKey').value=enccert; return enccert; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // The client version blanks the value when KS_GetLastErrorCode is nonzero;
            // GetDeviceNum on the server returns the raw driver result.
            strResult.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn= $$('SecCtrl').KS_GetParam(\"device_sn\"); if($$('SecCtrl').KS_GetLastErrorCode() != 0) {rtn =\"\";} $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Always writes and returns an empty string.
            strResult.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // The seal image comes from the second control (DJAx), not from SecCtrl.
            strResult.AppendLine("EpCaObj.prototype.QianZhangInfo =  function (xh) {try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,''); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Uses the same item code 12 as GetCertValidDate, formatted by FomateDate below.
            strResult.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = GetCertInfo(12);rtn =FomateDate(rtn);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            strResult.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ var rtn= $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,''); return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Same algorithm constant 6 and last-error check as the server-side SignData.
            strResult.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('SecCtrl').KS_SignData(OrgData,6); if($$('SecCtrl').KS_GetLastErrorCode() != 0){ rtn = \"\";}  $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns a boolean by comparing the driver's result with 0, the same convention
            // DataVerify maps to "1".
            strResult.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var rtn = $$('SecCtrl').KS_VerifySignData(OrgData,SinInfo,SingCerInfo,6);  return rtn==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            strResult.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var rtn =$$('SecCtrl').KS_MakeEnvelope(OrgData, enccert); return rtn ;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            strResult.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn= $$('SecCtrl').KS_OpenEnvelope(JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            strResult.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn = GetCertInfo(20);return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 1 or 0 like CheckUserPin, but an exception raises ThrowEx instead of
            // returning 2.
            strResult.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{if(!InitAl()) return 0 ;var rtn = $$('SecCtrl').KS_VerifyPin(pwd);; if(rtn ==0) return 1;return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Always prefixes the literal '20' to the two-digit year, whereas GetCertValidDate
            // takes the century from the current date.
            strResult.AppendLine("function FomateDate(time) { try{ var rtn = '20'+time.substring(0,2)+'年'+ time.substring(2,4)+'月'+ time.substring(4,6)+'日'+time.substring(6,8)+'时'+time.substring(8,10)+'分';return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The C# literal "C:\\\\CONT?" becomes C:\\CONT? in the script, which JavaScript reads
            // as C:\CONT?, the same value InitFunc passes.
            strResult.AppendLine("function InitAl(){ try{ var lRet = $$('SecCtrl').KS_SetProv(\"SKF_SHECA&EsecuKey_KGM_API_sheca.dll\", \"0\", \"C:\\\\CONT?\" );if(lRet == 0){return true;}return false ;}catch(ex){ThrowEx('初始化证书异常!');}}");
            // Same item lookup as the server GetCertInfo, including the last-error check, but
            // against the page variable signCert.
            strResult.AppendLine("function GetCertInfo(item){ try{  var Ret = $$('SecCtrl').KS_GetCertInfo(signCert,item); if($$('SecCtrl').KS_GetLastErrorCode() != 0){return \"\";} return Ret;}catch(ex){ThrowEx('获取证书信息异常!');}}");
            // Returns "" on a driver error so InitClientCert caches an empty certificate rather
            // than a failed value.
            strResult.AppendLine("function GetCert(type){ try{  var Ret = $$('SecCtrl').KS_GetCert(type); if($$('SecCtrl').KS_GetLastErrorCode() != 0){return \"\";} return Ret;}catch(ex){ThrowEx('获取证书信息异常!');}}");
            return strResult;
        }
        /// <summary>
        /// 注入对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strResult = new StringBuilder();
            // Zero-size object tag for the certificate control, with the same CLSID the server
            // creates, under the id the script looks up.
            strResult.AppendLine("<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B6A' width='0' height='0' id='SecCtrl' ></object>");
            // Second control, used only by the seal-reading script methods.
            strResult.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' width='0' height='0' id='DJAx' ></object>");
            return strResult;
        }
        /// <summary>
        /// 注入控件
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // No extra control name is emitted for this driver.
            return "";
        }
       
        /// <summary>
        /// 注入HTML方法
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // The returned builder is empty, so no extra script is added.
            StringBuilder strResult = new StringBuilder();
            string strPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            return strResult;
        }

        public override string ZhengShuType()
        {
            // Returns the fixed code "2" for the certificate format.
            return "2";// "Base64证书";
        }
        /// <summary>
        /// 密码校验
        /// </summary>
        /// <param name="strPwd">待校验的密码</param>
        /// <returns>0：密码错误，1：密码正确，2：密码已锁定 </returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Reinitialises the control before the PIN check; a failed setup falls through to
                // 0.
                if (InitFunc())
                {
                    // The driver's "0" means the PIN matched.
                    if (SecCtrl.GetType().InvokeMember("KS_VerifyPin", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strPwd }).ToString().Equals("0"))
                    {
                        return 1;
                    }
                }
                return 0;
            }
            catch
            {
                // Any exception, whether from setup or from the PIN call, is reported as 2.
                return 2;
            }
        }
        /// <summary>
        /// 获取设备唯一标识码
        /// </summary>
        /// <returns>唯一标识码</returns>
        public override string GetDeviceNum()
        {
            try
            {
                string strResult = "";
                // A failed InitFunc leaves the empty string as the result.
                if (InitFunc())
                {
                    // Returns the driver's value without a last-error check.
                    strResult = SecCtrl.GetType().InvokeMember("KS_GetParam", System.Reflection.BindingFlags.InvokeMethod, null, SecCtrl, new object[] { "device_sn" }).ToString();
                }
                return strResult;
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "ZMKGCA读取硬件介质号异常：" + ex.Message + Environment.NewLine + "ZMKGCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取CA类型 1是交通sm2动态库，2是工商sm2动态库
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Fixed value 1 for this driver.
            return 1;
        }
        /// <summary>
        /// 是否需要验证根证书
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Returning false means callers skip the root-certificate check for this driver.
            return false;
        
        }
    }
}
