/*
 * Drives a COM signing control through late-bound calls to read certificate fields and to sign,
 * verify, encrypt and decrypt strings for the CommonCA contract. It also emits the browser-side
 * JavaScript and object tags that make the same calls in a page. CAInit creates the control from
 * its class id and stores it in the one shared field, and CAClose nulls it. The calls that use the
 * control need CAInit to have run first; DataVerifyOnServer is the exception, because it creates
 * the control itself. Each certificate read first reselects the signing ("SC") or encryption
 * ("EC") certificate through InitSCCert or InitECCert, then asks getCertInfo for a field number.
 * Most failures are logged through ShowLog and returned as an empty string or a status string
 * instead of an exception.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

namespace NorvoBex.ZYCA
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class ZYCAImp : CommonCA
    {
        /// <summary>
        /// The one control instance every late-bound call goes through. It is null until CAInit or
        /// DataVerifyOnServer creates it, and null again after CAClose. Calls that use it while it
        /// is null throw NullReferenceException, which most callers catch and turn into "" or "0".
        /// </summary>
        private object JITDSignOcx;

        #region 接口实现
        /// <summary>
        /// CA厂家类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 20;
        }
        /// <summary>
        /// 该CA所有ProgId
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the field's array itself, not a copy, so a caller that writes into it
            // changes what later calls see.
            return ProgIDS;
        }
        private string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "JITComVCTK.JITVCTK.1" };
        /// <summary>
        /// CA初始化
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // The same class id appears in the first object tag emitted by EpClientObj, so the
                // server and the page load the same control class. If creating the object fails,
                // the catch logs the error and returns 0, and the field keeps its previous value.
                Type cType = Type.GetTypeFromCLSID(new Guid("707C7D52-85A8-4584-8954-573EFCE77488"));
                JITDSignOcx = Activator.CreateInstance(cType);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(@"ZYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "ZYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// CA关闭
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference and calls nothing on the control. Later calls that use the
            // field fail until CAInit runs again, except DataVerifyOnServer, which recreates the
            // control.
            JITDSignOcx = null;
        }
        /// <summary>
        /// CA证书初始化 
        /// </summary>
        /// <param name="CertType">CA证书类型</param>
        /// <param name="szSignCert">签名证书公钥对应文件路径（软证书）</param>
        /// <param name="szEncCert">加密证书公钥对应文件路径（软证书）</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Returns 1 without touching the control, so it succeeds even before CAInit has
                // run.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(@"ZYCA证书初始化异常：" + ex.Message + Environment.NewLine + "ZYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 初始化签名证书
        /// </summary>
        /// <returns></returns>
        public bool InitSCCert()
        {
            // Sets the choose mode to 1 before every SetCert, so each call reselects the
            // certificate instead of relying on an earlier selection; SetCert gets the fixed DN
            // string as its fifth argument.
            JITDSignOcx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { 1 });
            // A truthy SetCert result counts as failure: a numeric 0 converts to false, so the
            // method returns true and the caller goes on to read the certificate, while any
            // nonzero value returns false. There is no try here, so COM errors or a null control
            // reach the caller; every caller in this class does the work inside its own try.
            if (Convert.ToBoolean(JITDSignOcx.GetType().InvokeMember("SetCert", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", "", "", "", "CN=CEGN_OCA, O=SIC, S=BeiJing, C=CN", "" })))
                return false;
            return true;
        }
        /// <summary>
        /// 初始化加密证书
        /// </summary>
        /// <returns></returns>
        public bool InitECCert()
        {
            // Same sequence as InitSCCert but selects the "EC" certificate; GetCertEncrypt and the
            // key branch of GetEncryptSK rely on it.
            JITDSignOcx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { 1 });
            if (Convert.ToBoolean(JITDSignOcx.GetType().InvokeMember("SetCert", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "EC", "", "", "", "CN=CEGN_OCA, O=SIC, S=BeiJing, C=CN", "" })))
                return false;
            return true;
        }
        /// <summary>
        /// CA证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Returns field number 2 of the signing certificate as text. A failed InitSCCert
                // gives "", the same as an exception, so callers cannot tell the two cases apart.
                if (InitSCCert())
                    return JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", 2, "" }).ToString();
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog(@"ZYCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "ZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Same pattern as GetCertSN, reading field number 9 of the signing certificate.
                if (InitSCCert())
                    return JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", 9, "" }).ToString();
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog(@"ZYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "ZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (InitSCCert())
                {
                    // Reads field number 6 of the freshly selected signing certificate.
                    var value = JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", 6, "" });
                    // Drops the last character of the reply, so an 11-character reply comes back
                    // as its first 10. An empty reply makes Substring(0, -1) throw
                    // ArgumentOutOfRangeException, and a null reply throws NullReferenceException;
                    // the catch below turns both into "". Unlike the page-side CertYouXiaoQi, no
                    // date markers are rewritten here.
                    return value.ToString().Substring(0, value.ToString().Length - 1);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog(@"ZYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "ZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 证书DN
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Reads field number 1 of the signing certificate after reselecting it.
                if (InitSCCert())
                    return JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", 1, "" }).ToString();
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog(@"ZYCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "ZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Reads field number 8 of the signing certificate; GetCertEncrypt reads the same
                // field number from the "EC" certificate.
                if (InitSCCert())
                    return JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", 8, "" }).ToString();
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog(@"ZYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "ZYCA错误堆栈为：" + ex.StackTrace);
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
                if (InitSCCert())
                {
                    // Field number 0 of the selected signing certificate is read first and passed
                    // unchanged as DetachSignStr's first argument, with the data as the second.
                    // The emitted SignData script makes the same two calls.
                    object detachorg = JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", 0, "" });
                    return JITDSignOcx.GetType().InvokeMember("DetachSignStr", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { detachorg, strData }).ToString();
                }
                else
                    return "";
            }
            catch (Exception ex)
            {
                // The log entry carries the full input data along with the error.
                ShowLog(@"ZYCA签名异常：" + ex.Message + Environment.NewLine + "ZYCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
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
                // No certificate is reselected; only the signature value and the data go to the
                // control. A reply of "0" becomes "1" for the caller, and any other reply, for
                // example "-1", becomes "0". An exception also gives "0".
                string verifyrest = JITDSignOcx.GetType().InvokeMember("VerifyDetachedSignStr", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { StrDs, strOrgData }).ToString();
                if (verifyrest == "0")//验签成功
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                ShowLog(@"ZYCA验签异常：" + ex.Message + Environment.NewLine + "ZYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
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
                // Creates the control on demand when CAInit has not run or CAClose cleared it, and
                // keeps it in the field for later calls.
                if (JITDSignOcx == null)
                {
                    Type cType = Type.GetTypeFromCLSID(new Guid("707C7D52-85A8-4584-8954-573EFCE77488"));
                    JITDSignOcx = Activator.CreateInstance(cType);
                }
                // The reply is passed through as-is, the opposite mapping to DataVerify: a control
                // reply of "0" returns "0", any other reply returns "1", and an exception also
                // returns "1".
                if (JITDSignOcx.GetType().InvokeMember("VerifyDetachedSignStr", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { Ds, OrgDate }).ToString() == "0")
                    return "0";
                return "1";
            }
            catch (Exception ex)
            {
                ShowLog(@"ZYCA服务器验签异常：" + ex.Message + Environment.NewLine + "ZYCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获取加密公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Reads field number 8 of the encryption certificate once InitECCert has selected
                // it.
                if (InitECCert())
                    return JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "EC", 8, "" }).ToString();
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog(@"ZYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "ZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 数据加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // An existing file path picks the file-certificate branch. Any other value, including
            // null or empty, falls through to the key branch, because File.Exists returns false
            // for those.
            if (File.Exists(strCertPath))   //采用软证书加密 
            {
                ShowLog("\tZYCA使用软证书加密");
                // Removes the PEM header and footer markers and every CR and LF character, leaving
                // the Base64 body on one line. For example, a file with a header, two body lines
                // and a footer yields the two body lines joined together.
                string strCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    // Loads the Base64 body as the "EC" certificate through SetCert's sixth
                    // argument without calling SetCertChooseType. EncryptEnvelopStr is then called
                    // with an empty first argument.
                    JITDSignOcx.GetType().InvokeMember("SetCert", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "EC", "", "", "", "", strCert });
                    return JITDSignOcx.GetType().InvokeMember("EncryptEnvelopStr", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "", strData }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(@"ZYCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "ZYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else  //采用ca锁加密  
            {
                ShowLog("\tZYCA使用CA锁加密");
                try
                {
                    if (InitECCert())
                    {
                        // After InitECCert, field number 0 of the "SC" certificate is read and
                        // passed as EncryptEnvelopStr's first argument; the emitted Encrypt script
                        // makes the same calls.
                        object detachorg = JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", 0, "" });
                        return JITDSignOcx.GetType().InvokeMember("EncryptEnvelopStr", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { detachorg, strData }).ToString();
                    }
                    else
                        return "";

                }
                catch (Exception ex)
                {
                    ShowLog(@"ZYCA读Key加密异常：" + ex.Message + Environment.NewLine + "ZYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }
        /// <summary>
        /// 数据解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // DecryptEnvelop returns a status; only a status that converts to 0 leads to a getData
            // call, whose text is returned. Any other status, for example -1, yields "".
            object ret = JITDSignOcx.GetType().InvokeMember("DecryptEnvelop", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { strData });
            try
            {
                if (Convert.ToInt32(ret) == 0)
                    return JITDSignOcx.GetType().InvokeMember("getData", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { }).ToString();
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog(@"ZYCA数据解密异常：" + ex.Message + Environment.NewLine + "ZYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 客户端JS方式加密数据
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds JavaScript that adds methods to EpCaObj.prototype; these mirror the server
            // methods against the page objects JITDSignOcx, Ax and iWebOA, looked up through $$.
            // Most failures go to ThrowEx with a message.
            StringBuilder sb = new StringBuilder();
             // When UseCustomLayOut is true, the methods only return their values. When it is
             // false, the reading methods and SignData also copy their results into page elements
             // whose ids are '[PID]' plus a suffix such as SN, CN, PublicKey or DS.
             if (UseCustomLayOut)
             {
             sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
             // As on the server, a truthy SetCert result makes InitSCCert return false, and the
             // methods that depend on it then return ''.
             sb.AppendLine(@"EpCaObj.prototype.InitSCCert = function () {try{$$('JITDSignOcx').SetCertChooseType(1);if($$('JITDSignOcx').SetCert('SC', '', '', '', 'CN=CEGN_OCA, O=SIC, S=BeiJing, C=CN', '')){return false;}else{return true;}}catch(ex){ThrowEx('初始化签名证书失败!');} } ");
             sb.AppendLine(@"EpCaObj.prototype.InitECCert = function () {try{$$('JITDSignOcx').SetCertChooseType(1);if($$('JITDSignOcx').SetCert('EC', '', '', '', 'CN=CEGN_OCA, O=SIC, S=BeiJing, C=CN', '')){return false;}else{return true;}}catch(ex){ThrowEx('初始化加密证书失败!');} }  ");
             sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{if(this.InitSCCert()){return $$('JITDSignOcx').getCertInfo('SC',2,'')}else{return ''}}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{if(this.InitSCCert()){return $$('JITDSignOcx').getCertInfo('SC',9,'')}else{return ''}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{if(this.InitSCCert()){return $$('JITDSignOcx').getCertInfo('SC',8,'')}else{return ''}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{if(this.InitECCert()){return $$('JITDSignOcx').getCertInfo('EC',8,'')}else{return ''}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
             // DeviceNum, QianZhangInfo and ReadQianZhangInfo use the Ax object, which comes from
             // the second tag emitted by EpClientObj.
             sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
             // Replaces the first 年 and the first 月 with '-', removes the first 日, then drops the
             // last character. For example, 'A年B月C日Z' becomes 'A-B-CZ' and then 'A-B-C'. A string
             // pattern in JavaScript replace changes only the first match.
             sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{if(this.InitSCCert()){var dt = $$('JITDSignOcx').getCertInfo('SC',6,'').replace('年', '-').replace('月', '-').replace('日', ''); return dt.substr(0,dt.length-1);}else{return ''}}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{return $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ if(this.InitSCCert()){var zt=$$('JITDSignOcx').GetCertInfo('SC',0,'');return $$('JITDSignOcx').DetachSignStr(zt,OrgData)}else{return''}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
             // Returns true only when the control replies '0', the same mapping DataVerify uses on
             // the server.
             sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('JITDSignOcx').VerifyDetachedSignStr(SinInfo,OrgData) == '0';}catch(ex){ThrowEx('数据验签出现异常!');}}");
             sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData){try{if(this.InitECCert()){var zt=$$('JITDSignOcx').GetCertInfo('SC',0,'');return $$('JITDSignOcx').EncryptEnvelopStr(zt,OrgData)}else{return''}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
             // A nonzero DecryptEnvelop status is thrown as an Error and caught immediately, so
             // ThrowEx receives the message with ex.description appended.
             sb.AppendLine(@"EpCaObj.prototype.Decrypt=function(JiaMiData){try{var isOk=$$('JITDSignOcx').DecryptEnvelop(JiaMiData);if(isOk==0){return $$('JITDSignOcx').getData()}else{throw(new Error(-1,isOk))}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
             sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ if(this.InitSCCert()){return $$('JITDSignOcx').getCertInfo('SC',1,'')}else{return ''}}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
             // Global helper on the 'pObj' element rather than a prototype method. It runs only
             // when LoadSignature(true) returns a falsy value, then loops over SignCount entries,
             // keeping only entry xh, or all entries when xh is -1. Each kept entry adds
             // 'n-name@@@value|||', with n counting from 1; the value is the image value after its
             // first 65 characters, decoded and re-encoded through pObj's methods. The trailing
             // '|||' is cut only when the text is longer than 10 characters, so one entry named
             // 'Seal' with value 'xyz' gives '1-Seal@@@xyz'.
             sb.AppendLine(@"function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
             // The PIN check runs on the iWebOA object from EpClientObj's third tag, not through
             // the server-side CheckUserPin.
             sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(7, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
             }
            else
             {
             // InitClientCert, InitSCCert, InitECCert, ReadQianZhangInfo, VerifyData, Encrypt,
             // Decrypt, Bfjg, ReadSealInfo and CheckPin are the same as in the custom-layout
             // branch. Only the methods that write into '[PID]' elements differ.
             sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
             sb.AppendLine(@"EpCaObj.prototype.InitSCCert = function () {try{$$('JITDSignOcx').SetCertChooseType(1);if($$('JITDSignOcx').SetCert('SC', '', '', '', 'CN=CEGN_OCA, O=SIC, S=BeiJing, C=CN', '')){return false;}else{return true;}}catch(ex){ThrowEx('初始化签名证书失败!');} } ");
             sb.AppendLine(@"EpCaObj.prototype.InitECCert = function () {try{$$('JITDSignOcx').SetCertChooseType(1);if($$('JITDSignOcx').SetCert('EC', '', '', '', 'CN=CEGN_OCA, O=SIC, S=BeiJing, C=CN', '')){return false;}else{return true;}}catch(ex){ThrowEx('初始化加密证书失败!');} }  ");
             // Writes the result, or '' when InitSCCert fails, into the '[PID]SN' element before
             // returning it. The following reading methods do the same with their own id suffix.
             sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn=''; if(this.InitSCCert()){rtn = $$('JITDSignOcx').getCertInfo('SC',2,'')}else{rtn = '';} $$('[PID]SN').value =rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn=''; if(this.InitSCCert()){rtn = $$('JITDSignOcx').getCertInfo('SC',9,'')}else{rtn = '';} $$('[PID]CN').value =rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ var rtn=''; if(this.InitSCCert()){rtn = $$('JITDSignOcx').getCertInfo('SC',8,'')}else{rtn = ''; } $$('[PID]PublicKey').value = rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{ var rtn=''; if(this.InitECCert()){rtn = $$('JITDSignOcx').getCertInfo('EC',8,'')}else{rtn = '';} $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{ var rtn =  $$('Ax').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn= ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn ='';if(this.InitSCCert()){var dt = $$('JITDSignOcx').getCertInfo('SC',6,'').replace('年', '-').replace('月', '-').replace('日', ''); rtn = dt.substr(0,dt.length-1);}else{rtn = ''} $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{return $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
             // Stores the input in '[PID]OrgData' before signing, and stores the signature, or ''
             // on a failed selection, in '[PID]DS', so the page holds both after the call.
             sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn =''; if(this.InitSCCert()){var zt=$$('JITDSignOcx').GetCertInfo('SC',0,'');rtn = $$('JITDSignOcx').DetachSignStr(zt,OrgData)}else{rtn ='';} $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('JITDSignOcx').VerifyDetachedSignStr(SinInfo,OrgData) == '0';}catch(ex){ThrowEx('数据验签出现异常!');}}");
             sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData){try{if(this.InitECCert()){var zt=$$('JITDSignOcx').GetCertInfo('SC',0,'');return $$('JITDSignOcx').EncryptEnvelopStr(zt,OrgData)}else{return''}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"EpCaObj.prototype.Decrypt=function(JiaMiData){try{var isOk=$$('JITDSignOcx').DecryptEnvelop(JiaMiData);if(isOk==0){return $$('JITDSignOcx').getData()}else{throw(new Error(-1,isOk))}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
             sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ if(this.InitSCCert()){return $$('JITDSignOcx').getCertInfo('SC',1,'')}else{return ''}}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
             sb.AppendLine(@"function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
             sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(7, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
             }
             return sb;
        }

        /// <summary>
        /// 客户端JS方式时标签写入DOM树的Object标签
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
             // Emits three zero-size object tags whose ids, JITDSignOcx, Ax and iWebOA, are the
             // names the EpClientJS scripts look up. The first class id is the one CAInit and
             // DataVerifyOnServer create on the server.
             sb.AppendLine(@"<object classid='clsid:707C7D52-85A8-4584-8954-573EFCE77488' width='0' height='0' id='JITDSignOcx'></object>");
            sb.AppendLine(@"<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax' ></object>");
            sb.AppendLine(@"<object classid='clsid:219D9F1F-DE00-4C5C-82E9-E8CBAA79CB6D' width='0' height='0' id='iWebOA'></object>");
            return sb;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 证书类型是否需要特殊处理
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// 为了取消ax控件弹框而建的 直接调用js文件的方式
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        { return new StringBuilder(); }

        /// <summary>
        /// Returns 2 for any password without calling the control.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {

            return 2;

        }

        /// <summary>
        /// 获取证书类型：1为软证书 2为证书锁 -1证书插入有误或未插证书
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Returns 1 without querying the control, whatever key or certificate is present.
            return 1;
        }
        #endregion
    }
}
