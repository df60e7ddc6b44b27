/*
 * Wraps a COM crypto control, created from a fixed CLSID, behind the CommonCA overrides, so server
 * code can read certificate fields, sign, verify, encrypt and decrypt through late-bound
 * InvokeMember calls. CAInit must run first because most methods use CryptoAgent directly. Without
 * it they hit a null reference, log it and return their failure value; only DataVerifyOnServer
 * creates the control itself. Two cached fields record whether the signing and encryption
 * certificates have been selected: CertInit, SignData and GetEncryptSK select only while these are
 * unset, and CAClose clears them along with the control. EpClientJS and EpClientObj emit browser
 * script and object tags that call the same control members with the same keywords, while
 * CheckUserPin and GetDeviceNum host other ActiveX controls on a throwaway form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;

namespace NorvoBex.CCYQCA
{
    /// <summary>
    /// The overrides that call a control catch their own exceptions and return a failure value
    /// instead of throwing. That value is "", 0, "0", "1" or 2 depending on the method, so callers
    /// must check the result rather than rely on exceptions.
    /// </summary>
    internal class CCYQCAImp : CommonCA
    {
        /// <summary>
        /// CA的厂商类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Constant vendor code for this implementation; it does not depend on any control
            // state.
            return 286;
        }

        public override string[] GetProgID()
        {
            // Returns the field's array instance itself, so a caller that writes into it changes
            // what later calls see.
            return ProgIDS;
        }

        #region 服务器端需要
        /// <summary>
        /// Holds the late-bound control; its type is only known at run time, so every member is
        /// reached by InvokeMember with BindingFlags.InvokeMethod and the results are read as
        /// object.
        /// </summary>
        private object CryptoAgent = null;//声明OCX驱动
        /// <summary>
        /// Set once SelectCertificate yields a value that Convert.ToBoolean reads as true. It then
        /// stays true until CAClose, so the signing selection call is skipped on later CertInit and
        /// SignData calls.
        /// </summary>
        private bool Istrue = false;//定义bool类型数据判断CryptoAgent.SelectCertificate是否执行成功
        /// <summary>
        /// Two-element array returned by GetProgID; both entries are empty strings here.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// Holds the string returned by SelectEncryptCertificate. An empty result counts as not
        /// selected, so the call is repeated on the next CertInit or GetEncryptSK.
        /// </summary>
        private string Istrue1 = "";//定义string类型数据判断CryptoAgent.SelectEncryptCertificate是否执行成功
        #endregion
        #region 初始化接口
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="CAType">CA类型，如FJCA对应的值为 16</param>
        /// <returns>1表示成功，0表示失败</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Same CLSID as the CryptoAgent object tag in EpClientObj and the lazy creation in
                // DataVerifyOnServer. If the class cannot be created, CreateInstance throws and
                // the catch returns 0 with CryptoAgent left unchanged.
                Type oType1 = Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                CryptoAgent = Activator.CreateInstance(oType1);///初始化OCX驱动
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CCYQCA驱动初始化异常：" + ex.Message + Environment.NewLine + "CCYQCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// 关闭接口
        /// </summary>
        public override void CAClose()
        {

            // Only the reference is cleared here. Resetting both flags makes the next CertInit,
            // SignData or GetEncryptSK select certificates again on whatever control CAInit
            // creates next.
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
        }
       /// <summary>
       ///证书初始化
       /// </summary>
       /// <param name="CertType">证书类型，为ITRUS特有</param>
       /// <param name="szSignCert">签名证书，为ITRUS特有</param>
       /// <param name="szEncCert">加密证书，为ITRUS特有</param>
       /// <returns>1表示成功，0表示失败</returns>
       ///
       public override int CertInit(int CertType, string szSignCert, string szEncCert)
       {
           try
           {
               // The selection is retried on every call until it succeeds. For example, a first
               // call returning false leaves Istrue false, and the next CertInit calls
               // SelectCertificate again.
               if (!Istrue)
               {
                   // Convert.ToBoolean accepts a bool, a nonzero or zero number, or a
                   // "True"/"False" string from the control. Any other string throws and lands in
                   // the catch, which returns 0.
                   Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate",
                           System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
               }
              
               // Encryption selection is attempted too, but its outcome does not affect the return
               // value. If the control returns null, ToString throws and the method returns 0.
               if (string.IsNullOrEmpty(Istrue1))
               {
                   Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                       System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                       new object[] { "", "", "" }).ToString();
               }
              
               // Only the signing selection decides the result. For example, signing selected and
               // encryption returning "" still gives 1, and the encryption step is retried by a
               // later call.
               return Istrue ? 1 : 0;
           }
           catch (Exception ex)
           {
               ShowLog("CCYQCA证书初始化异常：" + ex.Message + Environment.NewLine + "CCYQCA错误堆栈为：" + ex.StackTrace);
               return 0;
           }
       }

        /// <summary>
        /// 获取签名证书序列号。
        /// </summary>
        /// <returns>失败返回空字符串</returns>
       public override string GetCertSN()
       {
           try
           {
               // GetSignCertInfo takes a field keyword. SerialNumber, SubjectCN, CertTimeTo,
               // IssuerDN and CertContent are the same keywords the emitted browser script uses
               // for the matching fields.
               return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                   System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                   new object[] { "SerialNumber" }).ToString();
           }
           catch (Exception ex)
           {
               ShowLog("CCYQCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "CCYQCA错误堆栈为：" + ex.StackTrace);

               return "";
           }
       }

        /// <summary>
        /// 获取签名证书使用者单位名称(仅限企业证书)
        /// </summary>
        /// <returns>失败返回空字符串</returns>
       public override string GetCertUnitName()
        {
            try
            {
                // Keeps the second '@'-separated part of SubjectCN. For example, "a@b@c" gives
                // "b"; a value with no '@' makes index 1 throw, and the method returns "".
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                       new object[] { "SubjectCN" }).ToString().Split('@')[1];
            }
            catch (Exception ex)
            {
                ShowLog("CCYQCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "CCYQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>失败返回空字符串</returns>
       public override string GetCertValidDate()
        {
            try
            {
                // The control's text is returned unchanged, with no date parsing or formatting.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                       new object[] { "CertTimeTo" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("CCYQCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "CCYQCA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        ///  获取证书颁发者DN
        /// </summary>
        /// <param name="WhichDN">提取证书DN类型，此处始终返回颁发者DN</param>
        /// <returns>失败返回""</returns>
        ///
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is not passed to the control; the IssuerDN keyword is fixed.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                       new object[] { "IssuerDN" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("CCYQCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "CCYQCA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// 获取签名证书公钥。
        /// </summary>
        /// <returns>失败返回空字符串，成功返回Base64的公钥字符串</returns>
        /// 
        public override string GetCertConext()
        {
            try
            {
                // Requests the CertContent field of the signing certificate. This is the same call
                // the emitted SignCert script stores into the PublicKey field.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                       new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("CCYQCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "CCYQCA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// 数字签名
        /// </summary>
        /// <param name="strData">原文数据</param>
        /// <param name="nDigest">摘要算法。为ITRUS特有</param>
        /// <returns>返回Base64格式的数字签名串</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
               
                // Repeats the lazy selection from CertInit so signing also works when CertInit was
                // never called. A false selection does not stop the signing call below.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate",
                        System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                        new object[] { "", "", "" }));
                   
                }
                // nDigest is not forwarded; the digest name is fixed to "SHA-1" and the third
                // argument to false, matching the SignData script in EpClientJS. The result is the
                // control's output as text.
                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7",
                    System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                    new object[] { strData, "SHA-1", false }).ToString();
            }
            catch (Exception ex)
            {
                // The original data is written to the log on failure, and "" is returned.
                ShowLog("CCYQCA签名异常：" + ex.Message + Environment.NewLine + "CCYQCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 数字签名验证
        /// </summary>
        /// <param name="strOrgData">原文数据</param>
        /// <param name="strCer">签名证书。此参数已无用意，传空字符串即可</param>
        /// <param name="StrDs">数字签名串，Base64编码</param>
        /// <param name="nDigest">摘要算法。此参数已无用意，传0即可</param>
        /// <param name="strAddress">CA服务器地址，此参数已无用意，传空字符串即可</param>
        /// <param name="intPort">CA服务器端口，此参数已无用意，传空字符串即可</param>
        /// <param name="intSerVerify">是否需要CA服务器进行验证，此参数已无用意，传0即可</param>
        /// <returns>验证成功返回"1"，失败返回"0"</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs,
            short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Argument order is signature, algorithm name, original data; only StrDs and
                // strOrgData reach the control. An exception also yields "0", the same as a
                // rejected signature.
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, "SM2", strOrgData })) == true)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                ShowLog("CCYQCA验签异常：" + ex.Message + Environment.NewLine + "CCYQCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 数字签名验证(替代原调用ca方法DataVerifyOnServer())
        /// </summary>
        /// <param name="OrgDate">原文数据</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">数字签名串</param>
        /// <returns>返回1：验签失败，返回0：验签成功</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {

            try
            {
                // Creating the control here lets server-side verification run without CAInit. The
                // new instance is kept in the field and reused by later calls of any method.
                if (CryptoAgent == null)
                {
                    //驱动初始化
                    Type oType = Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                    CryptoAgent = Activator.CreateInstance(oType);
                }
                // Result codes are inverted relative to DataVerify: a false verification returns
                // "1" and a true one returns "0".
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { Ds, "SM2", OrgDate })) == false)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
               
            }
            catch (Exception ex)
            {
                // Logs through WriteLog at Error level rather than ShowLog. It returns "1", so a
                // failed call looks the same as a rejected signature.
                WriteLog(CABase.LogLevel.Error, "CCYQCA服务器验签异常：" + ex.Message + Environment.NewLine + "CCYQCA错误堆栈为：" + ex.StackTrace);

                return "1";

            }
        }

        /// <summary>
        /// 获取加密证书公钥。
        /// </summary>
        /// <returns>失败返回空字符串，成功返回Base64的公钥字符串</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Reads the encryption certificate without selecting it. Istrue1 is filled only by
                // CertInit or GetEncryptSK.
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                       new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("CCYQCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "CCYQCA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// 加密接口。该接口中的输入输出数据都是Base64编码的字符串。
        /// </summary>
        /// <param name="strData">Base64编码格式的原文数据</param>
        /// <param name="strCertPath">证书路径</param>
        /// <returns>成功返回数据Base64加密后的字符串</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {


            string strRes = "";//返回信息
            // An existing file selects encryption to the certificate read from disk; anything
            // else, including a null or empty path for which File.Exists returns false, uses the
            // certificate on the key device.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tCCYQCA使用软证书加密");
                    // Strips the PEM header and footer, then the line breaks, to leave the bare
                    // Base64 body. For example, "-----BEGIN
                    // CERTIFICATE-----\r\nABCD\r\nEF\r\n-----END CERTIFICATE-----" becomes
                    // "ABCDEF".
                    string strCer = File.ReadAllText(strCertPath).
                        Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    strCer = strCer.Replace("\r", "");
                    strCer = strCer.Replace("\n", "");
                    // The encryption certificate on the device is selected here as well, even
                    // though this branch encrypts to the certificate from the file.
                    if (string.IsNullOrEmpty(Istrue1))
                    {
                        Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                            System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                            new object[] { "", "", "" }).ToString();
                    }

                    // Argument order is certificate body, "SM2", data, "RC4". The output is the
                    // control's envelope as a string.
                    strRes = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx_ByCert",
                           System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                           new object[] { strCer, "SM2", strData, "RC4" }).ToString();//加密接口进行加密
                }
                catch (Exception ex)
                {
                    ShowLog("CCYQCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "CCYQCA错误堆栈为：" + ex.StackTrace);
                    strRes = "";
                }
            }
            else
            {

                try
                {
                    ShowLog("\tCCYQCA使用CA锁加密");

                    if (string.IsNullOrEmpty(Istrue1))
                    {
                        Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                            System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                            new object[] { "", "", "" }).ToString();
                    }

                    // This device branch passes only the data and "RC4", relying on the selected
                    // encryption certificate.
                    strRes = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx",
                           System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                           new object[] { strData, "RC4" }).ToString();//加密接口进行加密
                }
                catch (Exception ex)
                {
                  
                    ShowLog("CCYQCA读Key加密异常：" + ex.Message + Environment.NewLine + "CCYQCA错误堆栈为：" + ex.StackTrace);

                    strRes = "";
                }
            }
            // "" on any failure in either branch; otherwise the control's envelope text.
            return strRes;//返回加密后的字符串


        }

        /// <summary>
        /// 解密接口。该接口中的输入输出数据都是Base64编码的字符串。
        /// </summary>
        /// <param name="strData">Base64编码格式的对称密钥数密文</param>
        /// <returns>成功返回数据Base64解密后的字符串</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // No certificate selection happens before decryption; the ciphertext is passed
                // with the "SM2" algorithm name.
                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx",
                     System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                     new object[] { strData , "SM2" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("CCYQCA数据解密异常：" + ex.Message + Environment.NewLine + "CCYQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //生成后台插件类需要提供的Javascript方法
        public override StringBuilder EpClientJS()
        {
            // The emitted script keeps page-level istrue and istrue1 flags and SignInit/EncryInit
            // helpers that mirror the server-side caching in CertInit. Each prototype method
            // writes its result into an element whose id carries the literal token [PID], which is
            // emitted as is.
            StringBuilder Result = new StringBuilder();

            Result.AppendLine("var istrue =false;var istrue1='';");
            // SignInit raises through ThrowEx both when selection returns false and when the call
            // throws, so callers such as SignData stop before signing.
            Result.AppendLine("function SignInit(){try{if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}catch(ex){ThrowEx('初始化签名证书失败！！');}}");
            Result.AppendLine("function EncryInit(){try{if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}catch(ex){ThrowEx('初始化加密证书失败！！');}}");
            // Only the signing certificate is selected here; the encryption certificate is
            // selected lazily by EncCert and Encrypt through EncryInit.
            Result.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            Result.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Applies the same '@' split as GetCertUnitName, keeping the second part.
            Result.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');cn= cn.split('@')[1]; $$('[PID]CN').value=cn;return cn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            Result.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn1 = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value = rtn1;return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            Result.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();var rtn2 = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn2;return rtn2;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Reads the device serial from the pExt control, the same WebGetKeySn call
            // GetDeviceNum makes on the server.
            Result.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Always clears the CK field and returns an empty string, without calling any control.
            Result.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{$$('[PID]CK').value=''; return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            Result.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = $$('KG_HADR_FACE').ReadSignature();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            Result.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn5 = $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");$$('[PID]YXQ').value=rtn5;return rtn5; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Performs the same calls as DeviceNum and returns the device serial.
            Result.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // The original data is stored in the OrgData field before SignInit, so the field is
            // set even if selection or signing then fails.
            Result.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;SignInit(); var rtn6 = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);$$('[PID]DS').value=rtn6; return rtn6;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Only OrgData and SinInfo reach the control, in the same order the server-side
            // DataVerify uses.
            Result.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'SM2', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            Result.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            Result.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            Result.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Uses the same mode number and provider string as the server-side CheckUserPin.
            Result.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");


            

            return Result;
        }
        
        //生成后台插件类需要提供的页面插件
        public override StringBuilder EpClientObj()
        {
            StringBuilder Result = new StringBuilder();
            // The ids CryptoAgent, pExt and KG_HADR_FACE must match the names EpClientJS looks up
            // through $$().
            Result.AppendLine("<object classid='clsid:111F41A3-6D87-406C-941E-0275B5BFEBB9' width='0' height='0' id='CryptoAgent' ></object>");
            Result.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            Result.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE'></object>");


            return Result;
        }

        public override int CheckUserPin(string strPwd)
        {
            // The ActiveX control is added to a hidden form between BeginInit and EndInit so it is
            // initialized before CheckUserPin is called on it.
            AxIWEBOALib.AxDocEdit ocx = null;
            try
            {
                ocx = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form a = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(ocx)).BeginInit();
                a.Controls.Add(ocx);
                ((System.ComponentModel.ISupportInitialize)(ocx)).EndInit();
                // Only a control result of 1 maps to 1. Any other value, for example 2, is
                // returned as 0, and an exception returns 2.
                if (ocx.CheckUserPin(4, strPwd, "CFCA FOR UKEY CSP v1.1.0") == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch
            {
                return 2;
            }
            finally
            {
                ocx = null;
            }
        }
        #endregion

        /// <summary>
        /// 获取硬件设备号
        /// </summary>
        /// <returns>失败返回空字符串</returns>
        public override string GetDeviceNum()
        {
            AxiSignaturePortalLib.AxiSignaturePortal ocx = null;
            try
            {
                // Same hosting pattern as CheckUserPin, but here the control is disposed in the
                // finally block.
                ocx = new AxiSignaturePortalLib.AxiSignaturePortal();
                ((System.ComponentModel.ISupportInitialize)(ocx)).BeginInit();
                System.Windows.Forms.Form a = new System.Windows.Forms.Form();
                a.Controls.Add(ocx);
                ((System.ComponentModel.ISupportInitialize)(ocx)).EndInit();
                // Called with false before the serial is read. The serial is then returned
                // directly as the control's string.
                ocx.WebShowInternalMsg(false);
                return ocx.WebGetKeySn();
            }
            catch (Exception ex)
            {
                ShowLog("HRSZCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "HRSZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                if (ocx != null)
                {
                    ocx.Dispose();
                }
            }
        }

        /// <summary>
        /// 获取签名数据
        /// </summary>
        /// <returns>字典(Key为数据原文、数据公钥、数据签名值)</returns>
        /// 
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call from fixed Base64 literals, without touching
            // any control. Callers must look the values up by these exact label keys.
            return new Dictionary<string, string> {
                {"数据原文",@"MQ=="},
                {"数据公钥",@"MIICvDCCAl+gAwIBAgIFEAMBCAIwDAYIKoEcz1UBg3UFADBcMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRswGQYDVQQDDBJDRkNBIFRFU1QgU00yIE9DQTEwHhcNMTYwODA5MDMxMDIzWhcNMTcwODA5MDMxMDIzWjBuMQswCQYDVQQGEwJDTjENMAsGA1UECgwET0NBMTENMAsGA1UECwwESkNaSDEVMBMGA1UECwwMSW5kaXZpZHVhbC0yMSowKAYDVQQDDCFKQ1pIQOW8oOS4iUAwMzIwNTgyMTk2NTA3MjMwMjcyQDMwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAATIW+/lsGKb+gPtwFSV3PV2czZEWfl1qu+Wtxi+9mR0NJQZLoOYPbHjgYxLXN3+R1+ISbhxa0nB3/FFmHbrTa6io4H5MIH2MB8GA1UdIwQYMBaAFGv+GNqPQjqmuG2zLoiDOjSiwTDhMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wDAYDVR0TAQH/BAIwADA3BgNVHR8EMDAuMCygKqAohiZodHRwOi8vdWNybC5jZmNhLmNvbS5jbi9TTTIvY3JsOTg3LmNybDAOBgNVHQ8BAf8EBAMCBsAwHQYDVR0OBBYEFAZt/IVOn4DbZkPFFQo4GqI2qDe4MBMGA1UdJQQMMAoGCCsGAQUFBwMCMAwGCCqBHM9VAYN1BQADSQAwRgIhAOq58gW6YvCHlvdbbypCn98rGpg89P3SdgQJVrnt0AN+AiEAnSa496s3cihJ2KQ4TbvFsFTp2+PzBlbY1j44PMDddCw="},
                {"数据签名值",@"MIID0AYKKoEcz1UGAQQCAqCCA8AwggO8AgEBMQ4wDAYIKoEcz1UBgxEFADAMBgoqgRzPVQYBBAIBoIICwDCCArwwggJfoAMCAQICBRADAQgCMAwGCCqBHM9VAYN1BQAwXDELMAkGA1UEBhMCQ04xMDAuBgNVBAoMJ0NoaW5hIEZpbmFuY2lhbCBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEbMBkGA1UEAwwSQ0ZDQSBURVNUIFNNMiBPQ0ExMB4XDTE2MDgwOTAzMTAyM1oXDTE3MDgwOTAzMTAyM1owbjELMAkGA1UEBhMCQ04xDTALBgNVBAoMBE9DQTExDTALBgNVBAsMBEpDWkgxFTATBgNVBAsMDEluZGl2aWR1YWwtMjEqMCgGA1UEAwwhSkNaSEDlvKDkuIlAMDMyMDU4MjE5NjUwNzIzMDI3MkAzMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEyFvv5bBim/oD7cBUldz1dnM2RFn5darvlrcYvvZkdDSUGS6DmD2x44GMS1zd/kdfiEm4cWtJwd/xRZh2602uoqOB+TCB9jAfBgNVHSMEGDAWgBRr/hjaj0I6prhtsy6Igzo0osEw4TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMAwGA1UdEwEB/wQCMAAwNwYDVR0fBDAwLjAsoCqgKIYmaHR0cDovL3VjcmwuY2ZjYS5jb20uY24vU00yL2NybDk4Ny5jcmwwDgYDVR0PAQH/BAQDAgbAMB0GA1UdDgQWBBQGbfyFTp+A22ZDxRUKOBqiNqg3uDATBgNVHSUEDDAKBggrBgEFBQcDAjAMBggqgRzPVQGDdQUAA0kAMEYCIQDqufIFumLwh5b3W28qQp/fKxqYPPT90nYECVa57dADfgIhAJ0muPerN3IoSdikOE27xbBU6dvj8wZW2NY+ODzA3XQsMYHUMIHRAgEBMGUwXDELMAkGA1UEBhMCQ04xMDAuBgNVBAoMJ0NoaW5hIEZpbmFuY2lhbCBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEbMBkGA1UEAwwSQ0ZDQSBURVNUIFNNMiBPQ0ExAgUQAwEIAjAMBggqgRzPVQGDEQUAMA0GCSqBHM9VAYItAQUABEgwRgIhAK0M/hEUEke6IAQ5ofzhrh7eO0BqQbqPdJWBDNIegRdrAiEAjraavSDZxEsU9wzIB4qL5GOQtT3RNrndxAENM52HOnI="}
            };
        }

        /// <summary>
        /// Constant result that does not depend on the certificate or control state.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
