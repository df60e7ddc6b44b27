/*
 * Exposes a COM security component, created from a fixed class ID, through the CommonCA contract.
 * Server-side methods reach its SOF_ methods by late binding through InvokeMember. EpClientJS and
 * EpClientObj emit matching browser script and an object tag for the same class ID. CAInit must
 * run before the certificate methods, since they share the oSeccom instance; most of them first
 * fill the cached CertID through GetCertID, which takes the first entry of SOF_GetUserList. Calls
 * into the component sit inside try blocks that log the error and return an empty string or a
 * failure code instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.IO;
using System.Windows.Forms;
using static NorvoBex.CABase;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;
using EpSignature.epsignature.asn1.check;

namespace NorvoBex.HNSSCA
{
    /// <summary>
    /// 湖南省北京数字证书
    /// </summary>
    class HNSSCAImp : CommonCA
    {
        /// <summary>
        /// Shared component instance set by CAInit and GetDeviceNum and cleared by CAClose; every
        /// certificate method dereferences it.
        /// </summary>
        private object oSeccom;
        /// <summary>
        /// Cached container ID: empty means not yet read, and CAInit resets it to empty.
        /// </summary>
        private String CertID = "";

        /// <summary>
        /// Handed out by GetProgID; CAInit looks the component up by CLSID instead of by this
        /// ProgID.
        /// </summary>
        private string[] ProgIDS =
        {
            "BJCASecCOM.BJCASecCOMV2.1"
        };
        #region 对象初始化和释放
       
        /// <summary>
        /// CA类别标识
        /// </summary>
        /// <returns> CA类别标识 选择CA厂家类型0, 天威诚信1,方正CA2, 上海CA3, 辽宁CA4, 北大英华5, 福建CA6,上海CFCA7, 广州CA8, 吉大正元9, 铜网10, 信安世纪11,北京CA12,山西CA13, 卓望CA14, 江苏CA15,中国实名CA16, 北京数字证书17,广东CA18,长江CA19, 重庆CA20,内蒙CA21,深圳CA22,青海CA23,四川CA24,陕西CA25,安徽CA26,贵州CA27,西藏CA28,上海天谷CA29,东莞CA30</returns>
        public override int CAType()
        {
            return 198;
        }

        /// <summary>
        /// CA类别标识的ProgID和cid
        /// </summary>
        /// <returns></returns>
        public override String[] GetProgID()
        {
            // Returns the field's own array, so a caller that writes into it changes what later
            // calls see.
            return this.ProgIDS;
        }
        /// <summary>
        /// 对象初始化
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The CAType argument is not used; the same class ID appears in GetDeviceNum,
                // GetSealInfo and the object tag from EpClientObj.
                Type oType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                // Replaces any earlier instance; if the class is not registered, the lookup or
                // creation throws, and the catch returns 0.
                oSeccom = Activator.CreateInstance(oType);
                // Clears the cached ID so the next certificate call asks the new instance for the
                // user list again.
                CertID = "";
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HNSSCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 对象释放
        /// </summary>
        public override void CAClose()
        {
            // Drops only the reference; CertID keeps its value until the next CAInit.
            oSeccom = null;
        }

        /// <summary>
        /// 证书对象初始化
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Accepts any arguments and reports success; the certificate is located lazily
                // through GetCertID instead.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HNSSCA证书初始化异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取ID
        /// </summary>
        /// <returns></returns>
        public string GetCertID()
        {
            ShowLog("准备获取：GetCertID");
            try
            {
                // The ID is fetched once and cached; later calls return it without querying the
                // device until CAInit clears it.
                if (string.IsNullOrEmpty(CertID))
                {
                    // The returned list holds entries ended by '&&&', each a name and an ID
                    // separated by '||'.
                    String strContainerName1 = this.oSeccom.GetType().InvokeMember(
                        "SOF_GetUserList",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, this.oSeccom, new object[] { }).ToString();
                    ShowLog("strContainerName1：" + strContainerName1);
                    // Only the first entry is used. For 'A||B&&&C||D&&&', i is 4 and strOption is
                    // 'A||B'; '||' sits at 1, so the substring from 3 with length 4-1-2=1 gives
                    // 'B'. With no '&&&', i is -1, Substring throws, and the catch returns empty.
                    int i = strContainerName1.IndexOf("&&&");
                    String strOption = strContainerName1.Substring(0, i);
                    // If '||' is missing, IndexOf gives -1, so the start is 1 and everything after
                    // the first character is kept.
                    CertID = strOption.Substring(strOption.IndexOf("||") + 2, strOption.Length - strOption.IndexOf("||") - 2);
                }
                return CertID;
            }
            catch (Exception ex)
            {
                // On failure CertID stays empty, so the next call tries again; meanwhile the
                // caller passes the empty ID on to the component.
                ShowLog("出错了：" + ex.Message);
                return "";
            }
        }

        #endregion
        #region 证书属性

        /// <summary>
        /// 证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                if (string.IsNullOrEmpty(CertID))
                {
                    // GetCertID has already stored the value; this assignment writes the same
                    // string back.
                    CertID = GetCertID();
                }
                // Exports the signing certificate for the container; an empty export is logged and
                // returned as empty without calling SOF_GetCertInfo.
                Object oCertInfo = this.oSeccom.GetType().InvokeMember(
                    "SOF_ExportUserCert",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.oSeccom, new object[] { CertID });

                if (oCertInfo.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }
                // Type code 2 is passed to SOF_GetCertInfo and its text is returned unchanged; the
                // browser script's ClientSignCertSN uses the same code.
                return this.oSeccom.GetType().InvokeMember(
                    "SOF_GetCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.oSeccom, new object[] { oCertInfo, 2 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HNSSCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书使用者
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (string.IsNullOrEmpty(CertID))
                {
                    CertID = GetCertID();
                }
                Object oCertInfo = this.oSeccom.GetType().InvokeMember(
                    "SOF_ExportUserCert",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.oSeccom, new object[] { CertID });

                if (oCertInfo.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }
                // Same export-then-query sequence as GetCertSN, with type code 17, which the
                // browser script's ClientSignCertCN also uses.
                return this.oSeccom.GetType().InvokeMember(
                    "SOF_GetCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.oSeccom, new object[] { oCertInfo, 17 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HNSSCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书有效日期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (string.IsNullOrEmpty(CertID))
                {
                    CertID = GetCertID();
                }
                Object oCertInfo = this.oSeccom.GetType().InvokeMember(
                    "SOF_ExportUserCert",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.oSeccom, new object[] { CertID });

                if (oCertInfo.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }
                // Type code 12 yields a compact string whose first eight characters are read as
                // year, month and day.
                object varDate = this.oSeccom.GetType().InvokeMember(
                    "SOF_GetCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.oSeccom, new object[] { oCertInfo, 12 });
                //证书有效期
                string year = varDate.ToString().Substring(0, 4);
                // Fixed offsets, so a value starting 'YYYYMMDD' becomes 'YYYY-MM-DD'; a value
                // shorter than eight characters makes Substring throw, and the catch returns
                // empty.
                string month = varDate.ToString().Substring(4, 2);
                string date = varDate.ToString().Substring(6, 2);
                return year + "-" + month + "-" + date;
            }
            catch (Exception ex)
            {
                ShowLog("HNSSCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书颁证机构DN值
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns>DN值组合的字符串</returns>
        public override string GetCertDN(String WhichDN)
        {
            try
            {
                // A fixed issuer string is returned whatever WhichDN asks for; the browser
                // script's Bfjg emits the same literal.
                return "CN = BJCA,OU = BJCA,O = BJCA,C = CN";
            }
            catch (Exception ex)
            {
                ShowLog("HNSSCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion
        #region 操作方法
        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (string.IsNullOrEmpty(CertID))
                {
                    CertID = GetCertID();
                }
                // Returns the exported signing certificate text as given; unlike the attribute
                // getters, an empty export comes back without a log line.
                return this.oSeccom.GetType().InvokeMember(
                    "SOF_ExportUserCert",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.oSeccom, new object[] { CertID }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HNSSCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 原文签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (string.IsNullOrEmpty(CertID))
                {
                    CertID = GetCertID();
                }
                // nDigest is not passed on; the component receives only the container ID and the
                // data.
                return this.oSeccom.GetType().InvokeMember(
                    "SOF_SignData",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.oSeccom, new object[] { CertID, strData }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HNSSCA签名异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace
                    + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 签名验证
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer,
        string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only the certificate, original data and signature reach SOF_VerifySignedData;
                // nDigest, strAddress, intPort and intSerVerify are unused. Convert.ToBoolean maps
                // the result to true or false, giving "1" or "0"; a result it cannot convert
                // throws and also ends in "0".
                if (Convert.ToBoolean(this.oSeccom.GetType().InvokeMember(
                     "SOF_VerifySignedData",
                     System.Reflection.BindingFlags.InvokeMethod,
                     null, this.oSeccom, new object[] { strCer, strOrgData, StrDs })))
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                ShowLog("HNSSCA验签异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace
                    + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 服务器端验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Verification runs only when the CAVerifyPath app setting is exactly "CHECK"; if
                // the setting is absent or has any other value, the method returns "0" without
                // verifying.
                if (ConfigurationManager.AppSettings["CAVerifyPath"] != null && "CHECK".Equals(ConfigurationManager.AppSettings["CAVerifyPath"]))
                {
                    // A new verification engine object is created on every call.
                    BJCA_SVS_CLIENTCOMLib.BJCASVSEngineClass svsEngine = new BJCA_SVS_CLIENTCOMLib.BJCASVSEngineClass();
                    // A zero result from VerifySignedData maps to "0", and any other value maps to
                    // "1".
                    if (svsEngine.VerifySignedData(Cer, OrgDate, Ds) == 0)
                    {
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }
                }
                return "0";
            }
            catch (Exception ex)
            {
                // Unlike the other methods, failures here are written through WriteLog at error
                // level rather than ShowLog.
                WriteLog(LogLevel.Error, "HNSSCA服务器验签异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace);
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
                if (string.IsNullOrEmpty(CertID))
                {
                    CertID = GetCertID();
                }
                // Exports the exchange certificate, not the signing certificate that GetCertConext
                // returns; GetEncryptSK and the script's EncCert use the same call.
                return this.oSeccom.GetType().InvokeMember(
                    "SOF_ExportExChangeUserCert",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.oSeccom, new object[] { CertID }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HNSSCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 公钥加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(String strData, string strCertPath)
        {
            String strSKResult;
            // A path to an existing file selects a certificate file on disk; any other path,
            // including null or empty, falls back to the device's exchange certificate.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tHNSSCA使用软证书加密");
                // PEM markers and line breaks are stripped so only the Base64 body reaches
                // SOF_EncryptData. The file is read before the try block, so a read error
                // propagates from this method instead of being logged.
                String certContent = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "")
                .Replace("-----END CERTIFICATE-----", "");
                certContent = certContent.Replace("\r", "");
                certContent = certContent.Replace("\n", "");
                try
                {
                    strSKResult = this.oSeccom.GetType().InvokeMember(
                    "SOF_EncryptData",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.oSeccom, new object[] { certContent, strData }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("HNSSCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace);
                    strSKResult = "";
                }
            }
            else
            {
                ShowLog("\tHNSSCA使用CA锁加密");
                try
                {
                    // Calls GetCertID directly instead of checking CertID first, which returns the
                    // cached value when present. The exported object goes into SOF_EncryptData
                    // without conversion to a string.
                    Object oCertInfo = this.oSeccom.GetType().InvokeMember(
                        "SOF_ExportExChangeUserCert",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, this.oSeccom, new object[] { GetCertID() });
                    strSKResult = this.oSeccom.GetType().InvokeMember(
                    "SOF_EncryptData",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.oSeccom, new object[] { oCertInfo, strData }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("HNSSCA读Key加密异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace);
                    strSKResult = "";
                }
            }

            // An empty string signals failure on either path.
            return strSKResult;
        }

        /// <summary>
        /// CA解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(String strData)
        {
            try
            {
                if (string.IsNullOrEmpty(CertID))
                {
                    CertID = GetCertID();
                }
                // Decryption is addressed by container ID, whereas SOF_EncryptData takes
                // certificate content.
                return this.oSeccom.GetType().InvokeMember(
                    "SOF_DecryptData",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.oSeccom, new object[] { CertID, strData }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HNSSCA数据解密异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion
        #region 控件调用
        /// <summary>
        /// Builds browser script that mirrors the server methods against the page element with id
        /// oSeccom, which EpClientObj emits. The script keeps its own CertID variable, and most
        /// functions call GetCertID only while it is empty. Results are also written into page
        /// fields named with the [PID] token plus a suffix, the token left as written here.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("var CertID = '';");
            // Unlike the C# version, substring here takes an end index, so it keeps everything
            // after '||' to the end of the first entry; errors go through ThrowEx.
            sb.AppendLine("function GetCertID() {try{var strContainerName1=$$('oSeccom').SOF_GetUserList();var i=strContainerName1.indexOf('&&&');var strOption=strContainerName1.substring(0,i); strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);CertID =strContainerName;return CertID;}catch(ex){ThrowEx('读取锁信息出错！');}}");
            // Returns false when no container ID was found, so a page can stop before calling the
            // other functions.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ GetCertID();if(CertID=='')return false;return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{var rtn ='';if(CertID=='') GetCertID(); var strCert=$$('oSeccom').SOF_ExportUserCert(CertID);if(strCert!=''){rtn=$$('oSeccom').SOF_GetCertInfo(strCert,2);}$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(CertID=='') GetCertID();var strCert=$$('oSeccom').SOF_ExportUserCert(CertID);var rtn=$$('oSeccom').SOF_GetCertInfo(strCert, 17);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // The OU depends on the DN text from type code 34: 'ShanXi' selects type code 15, and
            // 'Beijing' selects a lookup by OID. If neither matches, the result is empty; if both
            // match, the later branch wins.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertOU = function () {try{ var rtn= '';if(CertID=='') GetCertID();var strCert=$$('oSeccom').SOF_ExportUserCert(CertID);var dn = $$('oSeccom').SOF_GetCertInfo(strCert, 34);if(dn.indexOf('ShanXi')!=-1){rtn=$$('oSeccom').SOF_GetCertInfo(strCert, 15);}if(dn.indexOf('Beijing')!=-1){rtn = $$('oSeccom').SOF_GetCertInfoByOid(strCert,'1.2.156.10260.4.1.1');}return rtn; }catch(ex){ThrowEx('读取使用者OU项信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{if(CertID=='') GetCertID();var rtn= $$('oSeccom').SOF_ExportUserCert(CertID);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{if(CertID=='') GetCertID();var rtn= $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            // The device number is the part after the first '/', as in GetDeviceNum; because i
            // must be above 0, an ID starting with '/' or without one yields empty.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ if(CertID=='') GetCertID();var rtn ='';var rtn1= CertID;var i =rtn1.indexOf('/');if(i>0){rtn = rtn1.substring(i+1,rtn1.length)};$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // The key identifier here and the seal info below return empty strings and only clear
            // their fields.
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn ='';$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Same fixed-offset date formatting as GetCertValidDate.
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{if(CertID=='') GetCertID();var strCert=$$('oSeccom').SOF_ExportUserCert(CertID); var vardate= $$('oSeccom').SOF_GetCertInfo(strCert, 12);var year = vardate.substring(0,4);var month = vardate.substring(4,6);var date =vardate.substring(6,8);var rtn =year+'-'+month+'-'+date;$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{if(CertID=='') GetCertID(); $$('[PID]OrgData').value=OrgData;var rtn= $$('oSeccom').SOF_SignData(CertID,OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            // Returns true only when the component's result compares equal to '1'.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{if(CertID=='') GetCertID();return $$('oSeccom').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(CertID=='') GetCertID();var certContent = $$('oSeccom').SOF_ExportExChangeUserCert(CertID);return $$('oSeccom').SOF_EncryptData(certContent,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Unlike the other functions, this one calls GetCertID on every use, so the container
            // ID is read again before each decryption.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{GetCertID(); var rtn = $$('oSeccom').SOF_DecryptData(CertID,JiaMiData);return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = BJCA,OU = BJCA,O = BJCA,C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Calls CheckUserPin on the element with id iWebOA, with the same arguments as the
            // server-side CheckUserPin.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(11, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return sb;
        }
        public override System.Text.StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Zero-size object tag with id oSeccom, the name every emitted script function looks
            // up; its class ID matches the one CAInit uses.
            sb.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='oSeccom'></object>");
            return sb;
        }
        /// <summary>
        /// Returns an empty name, and the method below returns an empty builder.
        /// </summary>
        public override string EpClientAxdName()
        {
            return ("");
        }
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        #endregion

        public override String ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// No server-side decryption is done here; callers always receive an empty string.
        /// </summary>
        public override String DecryptDataOnServer(string strdata)
        {
            return "";
        }

        /// <summary>
        /// Return codes: 1 when the control's CheckUserPin returns 1, 0 for any other result, and 2
        /// when creating the control or the call throws.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit axatxWebPageRv = null;
            try
            {
                axatxWebPageRv = new AxIWEBOALib.AxDocEdit();
                // The ActiveX control is added to a Form that is never shown, between BeginInit
                // and EndInit, so the control is set up before CheckUserPin is called.
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                System.ComponentModel.ISupportInitialize isupport = ((System.ComponentModel.ISupportInitialize)(axatxWebPageRv));
                isupport.BeginInit();
                form.Controls.Add(axatxWebPageRv);
                isupport.EndInit();
                // The first argument, 11, is passed as written; the emitted CheckPin script uses
                // the same value.
                if (axatxWebPageRv.CheckUserPin(11, strPwd, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("HNSSCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The control is disposed on every path, including after an exception.
                if (axatxWebPageRv != null)
                {
                    axatxWebPageRv.Dispose();
                }
                axatxWebPageRv = null;
            }
        }
        /// <summary>
        /// 获取硬件标识
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                String deviceId = "";
                // Creates a fresh component and stores it in oSeccom, replacing the one from
                // CAInit; CertID is not cleared, so an already cached ID is reused.
                Type oType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                oSeccom = Activator.CreateInstance(oType);
                String strContainerName = GetCertID();
                // Example: container ID 'X/Y1' yields 'Y1', and an ID without '/' yields an empty
                // string; only the first '/' counts.
                if (strContainerName.Contains("/"))
                {
                    deviceId = strContainerName.Substring(strContainerName.IndexOf("/") + 1, strContainerName.Length - strContainerName.IndexOf("/") - 1);
                }
                return deviceId;
            }
            catch (Exception ex)
            {
                ShowLog("HNSSCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "HNSSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 业务系统作签名功能的驱动类型， 主要用于接口添加时调用了epapi相关方法
        /// </summary>
        /// <returns> 驱动类型 USBKEY(1), SKF(2), MDACCA(3);</returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 设备验证时测试签名
        /// </summary>
        /// <returns>{（格式：JSON）
        /// "数据原文":数据原文Base64编码
        /// "数据公钥":公钥的Base64编码
        /// "数据签名值":数据原文签名的Base64编码
        /// }</returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Constant sample for device verification: original data, a certificate and a
            // signature value, all Base64 strings fixed in code rather than produced by the
            // device.
            return new Dictionary<string, string>()
            {
                {"数据原文","MQ=="},
                {"数据公钥","MIIEPjCCA+SgAwIBAgIKGhAAAAAAAAXxPTAKBggqgRzPVQGDdTBEMQswCQYDVQQGEwJDTjENMAsGA1UECgwEQkpDQTENMAsGA1UECwwEQkpDQTEXMBUGA1UEAwwOQmVpamluZyBTTTIgQ0EwHhcNMTgxMjA2MTYwMDAwWhcNMTkwMzA3MTU1OTU5WjBxMREwDwYDVQQpDAgyMjAxMDUtMzEfMB0GA1UEAwwW5rWL6K+V55So5oqV5qCH5Y2V5L2NQzENMAsGA1UECgwEQkpDQTEfMB0GA1UECgwW5rWL6K+V55So5oqV5qCH5Y2V5L2NQzELMAkGA1UEBgwCQ04wWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAATBPgHY+mzaoopJzxBLO86s3YhsiiZH+X5k0amr5kNDLFJ5uLs7hi8VCUhlsjEjHwi4ZcKqAOI2o7vvaY+TM0ZRo4ICjzCCAoswHwYDVR0jBBgwFoAUH+bP1I/FIiqXSimKFecWyZI0xLYwHQYDVR0OBBYEFGTVJW6B+1qAY+xEQ5xUEEncxGavMAsGA1UdDwQEAwIGwDCBogYDVR0fBIGaMIGXMGCgXqBcpFowWDELMAkGA1UEBhMCQ04xDTALBgNVBAoMBEJKQ0ExDTALBgNVBAsMBEJKQ0ExFzAVBgNVBAMMDkJlaWppbmcgU00yIENBMRIwEAYDVQQDEwljYTIxY3JsMjcwM6AxoC+GLWh0dHA6Ly8xMTEuMjA3LjE3Ny4xODk6ODAwMy9jcmwvY2EyMWNybDI3LmNybDAaBgoqgRyG7zICAQEBBAwMCkpKMjIwMTA1LTMwYAYIKwYBBQUHAQEEVDBSMCMGCCsGAQUFBzABhhdPQ1NQOi8vb2NzcC5iamNhLm9yZy5jbjArBggrBgEFBQcwAoYfaHR0cDovL2NybC5iamNhLm9yZy5jbi9jYWlzc3VlcjBABgNVHSAEOTA3MDUGCSqBHIbvMgICATAoMCYGCCsGAQUFBwIBFhpodHRwOi8vd3d3LmJqY2Eub3JnLmNuL2NwczARBglghkgBhvhCAQEEBAMCAP8wGAYKKoEchu8yAgEBCAQKDAgyMjAxMDUtMzAaBgoqgRyG7zICAQICBAwMCkpKMjIwMTA1LTMwHwYKKoEchu8yAgEBDgQRDA8xMDIwMDAxMDAxODg5MzMwGgYKKoEchu8yAgEBBAQMDApKSjIyMDEwNS0zMCMGCiqBHIbvMgIBARcEFQwTNEAyMTUwMDlKSjAyMjAxMDUtMzAWBggqgRzQFAQBBAQKDAgyMjAxMDUtMzAUBgoqgRyG7zICAQEeBAYMBDEwNTAwCgYIKoEcz1UBg3UDSAAwRQIgNCP+Ha5YmjkvmINg14yeHFQK14J37mq7VaI6mXULUZ4CIQDOwF5jlI/yysIH8QBiPSWCAL7gMo78RgF3PYl2StHY6g=="},
                {"数据签名值","MEYCIQDLumm5gmI0IoogAlvqswRXzdzsjtmFBZrzRtvhhP61OAIhAO/YKg4fx2cNHmaU3E+mi9YSK/NoILvZY7PYm2h++cvc"},
            };
        }
        /// <summary>
        /// 获取印章信息
        /// </summary>
        /// <param name="index">印章索引值，EPClient对象中保存了印章信息顺序表</param>
        /// <returns></returns>
        public override String GetSealInfo(string index)
        {
            // The user-list and seal calls go through this local instance. The certificate getters
            // used for each seal go through oSeccom and CertID, so CAInit must have run first;
            // otherwise their exception makes the whole call return empty.
            object oEngine = null;
            try
            {
                //json数组对象
                JArray jSealInfo = new JArray();
                Type oType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                oEngine = Activator.CreateInstance(oType);
                // Parses the container ID the same way GetCertID does, but does not store the
                // result in CertID.
                String strContainerName = oEngine.GetType().InvokeMember(
                    "SOF_GetUserList",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, oEngine, new object[] { }).ToString();
                int i = strContainerName.IndexOf("&&&");
                String strOption = strContainerName.Substring(0, i);
                String strCertId = strOption.Substring(strOption.IndexOf("||") + 2, strOption.Length - strOption.IndexOf("||") - 2);

                //json数组1
                JArray jsealList = JArray.Parse(oEngine.GetType().InvokeMember(
                    "EnumESeal",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, oEngine, new object[] { strCertId }).ToString());

                // Each element must have FileName and PicData; if one is missing, GetValue returns
                // null, ToString throws, and the whole call ends in the catch.
                foreach (JObject jseallist in jsealList)
                {
                    string FileName = jseallist.GetValue("FileName").ToString();
                    string filebase64 = jseallist.GetValue("PicData").ToString();

                    // The device count and serial search run again for every seal, inside the
                    // loop.
                    int cnt = Convert.ToInt32(oEngine.GetType().InvokeMember(
                        "GetDeviceCount",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, oEngine, new object[] { }).ToString());

                    String deviceId = "";
                    // Picks the first non-empty serial: an empty serial equals the initial empty
                    // deviceId and is skipped, and the first non-empty one ends the loop. With no
                    // devices, deviceId stays empty.
                    for (int myi = 0; myi < cnt; myi++)
                    {
                        String devicesn = oEngine.GetType().InvokeMember(
                            "GetDeviceSNByIndex",
                            System.Reflection.BindingFlags.InvokeMethod,
                            null, oEngine, new object[] { myi }).ToString();
                        if (deviceId != devicesn)
                        {
                            deviceId = devicesn;
                            if (!string.IsNullOrEmpty(deviceId))
                            {
                                break;
                            }
                        }
                    }

                    // Reads the named seal file from that device; the content is parsed below and
                    // also stored as sealdata.
                    string filedetail = oEngine.GetType().InvokeMember(
                        "ReadFileEx",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, oEngine, new object[] { deviceId, FileName.ToString() }).ToString();

                    var sealinfo = new EpStampCheckApi();
                    var sealRtn = sealinfo.GetSeal(filedetail);
                    String SealName = sealRtn.sealname;

                    JObject jsealInfo = new JObject();
                    String Searlindex = "";
                    String Searltype = "";

                    // The seal name sets index and type together: '公章' gives 1, '法人章' gives 2, and
                    // any other name, null included, gives 3.
                    if (SealName == "公章")
                    {
                        Searlindex = "1";
                        Searltype = "1";
                    }
                    else if (SealName == "法人章")
                    {
                        Searlindex = "2";
                        Searltype = "2";
                    }
                    else
                    {
                        Searlindex = "3";
                        Searltype = "3";
                    }

                    jsealInfo["index"] = Searlindex;
                    jsealInfo["sealname"] = SealName;
                    jsealInfo["sealimg"] = filebase64;
                    jsealInfo["sealtype"] = Searltype;
                    jsealInfo["sealdata"] = filedetail;
                    // sealguid and encrypttype are always empty strings.
                    jsealInfo["sealguid"] = "";
                    jsealInfo["encrypttype"] = "";
                    // These getters run again for every seal, so the certificate is exported
                    // several times per seal.
                    jsealInfo["signcert"] = GetCertConext();
                    JObject jListInfo1 = new JObject();
                    jListInfo1["sealtime"] = GetCertValidDate();
                    jListInfo1["certname"] = GetCertUnitName();
                    jsealInfo["dealimgtype"] = jListInfo1;

                    jSealInfo.Add(jsealInfo);
                }
                // An empty enumeration yields '[]', distinct from the empty string returned on
                // error.
                return jSealInfo.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取印章信息失败：" + ex.Message + Environment.NewLine + "获取印章信息失败堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                // Only the local reference is cleared; oSeccom is left as it was.
                oEngine = null;
            }
        }

        
    }
}
