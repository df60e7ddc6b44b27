/*
 * Wraps a COM signing component behind the CommonCA contract. It creates the component from a
 * class ID and drives every operation through late-bound reflection calls on the CAx field. CAInit
 * must run before the certificate, signing, verification and encryption members, since they invoke
 * CAx directly; CAClose drops the reference. Each wrapper catches exceptions, logs the message and
 * stack trace, and returns a failure value. EpClientObj and EpClientJS emit the browser-side
 * object tags and JavaScript that call the same COM members by element id, so the page and the
 * server use one component interface.
 */
using System;
using System.Reflection;
using System.Text;
using System.IO;
using System.Windows.Forms;
 
namespace NorvoBex.BJNCA 
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class BJNCAImp : CommonCA
    { 
        /// <summary>
        /// Returned unchanged by GetProgID; callers receive the two identifiers in this order.
        /// </summary>
        string[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3", "BJCASecCOM.BJCASecCOMV2.1"};

        /// <summary>
        /// Late-bound COM instance shared by all members. It is null before CAInit, after CAClose,
        /// or when creation in CAInit throws.
        /// </summary>
        private object CAx;
        /// <summary>
        /// Read by CertInit: while this is null, CertInit asks the component to select certificate
        /// 1.
        /// </summary>
        private object signcer = null;
        private object encer = null;
        public override int CAType()
        {
             // Constant type code for this implementation; the CAType argument of CAInit is not
             // consulted.
             return 76;
        }

        public override  string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // Resolves the COM class from its class ID and instantiates it. If the class is
                // not registered, creation throws, and the catch logs the error and returns 0.
                Type tp = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                CAx = Activator.CreateInstance(tp);
                return 1;
            }
            catch (Exception er)
            {
                this.WriteLog(CABase.LogLevel.Error,"BJNCA驱动初始化异常：" + er.Message + Environment.NewLine + "BJNCA错误堆栈为：" + er.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Only drops the reference. Later members that use CAx then throw
            // NullReferenceException inside their try and return their failure value;
            // DataVerifyOnServer is the exception, since it recreates the component.
            CAx = null;
        }
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Selects certificate 1, then certificate 2, mirroring InitClientCert in the
                // emitted script. CertType and the two certificate strings are not passed to the
                // component.
                if (signcer == null)
                {
                    CAx.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, CAx, new object[] { 1});
                }
                if (encer == null)
                {
                    CAx.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, CAx, new object[] { 2 });
                }
                return 1;
            }
            catch (Exception er)
            {
                this.WriteLog(CABase.LogLevel.Error,"BJNCA证书初始化异常：" + er.Message + Environment.NewLine + "BJNCA错误堆栈为：" + er.StackTrace);
                return 0;
            }
        }
        public override string GetCertSN()
        {
            try
            {
                // Invoked by name with no arguments. A null result would throw on ToString, fall
                // into the catch and give an empty string.
                return CAx.GetType().InvokeMember("GetCertSN", BindingFlags.InvokeMethod, null, CAx, null).ToString();
            }
            catch (Exception er)
            {
                this.WriteLog(CABase.LogLevel.Error,"BJNCA证书获取序列号异常：" + er.Message + Environment.NewLine + "BJNCA错误堆栈为：" + er.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                return CAx.GetType().InvokeMember("GetCertUnitName", BindingFlags.InvokeMethod, null, CAx, null).ToString();
            }
            catch (Exception er)
            {
                this.WriteLog(CABase.LogLevel.Error,"BJNCA证书获取单位名称异常：" + er.Message + Environment.NewLine + "BJNCA错误堆栈为：" + er.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                return CAx.GetType().InvokeMember("GetCertValidDate", BindingFlags.InvokeMethod, null, CAx, null).ToString();
            }
            catch (Exception er)
            {
                this.WriteLog(CABase.LogLevel.Error,"BJNCA证书获取证书有效期异常：" + er.Message + Environment.NewLine + "BJNCA错误堆栈为：" + er.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is not forwarded: the component's GetCertDN is called with no arguments,
                // as the Bfjg script function also does.
                return CAx.GetType().InvokeMember("GetCertDN", BindingFlags.InvokeMethod, null, CAx, null).ToString();
            }
            catch (Exception er)
            {
                this.WriteLog(CABase.LogLevel.Error,"BJNCA证书获取证书颁发者异常：" + er.Message + Environment.NewLine + "BJNCA错误堆栈为：" + er.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                // Reads the component's GetSelCertSign, the same member the client-side SignCert
                // function uses.
                return CAx.GetType().InvokeMember("GetSelCertSign", BindingFlags.InvokeMethod, null, CAx, null).ToString();
            }
            catch (Exception er)
            {
                this.WriteLog(CABase.LogLevel.Error,"BJNCA证书获取签名证书公钥异常：" + er.Message + Environment.NewLine + "BJNCA错误堆栈为：" + er.StackTrace);
                return "";
            }
        }
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The second argument passed to the component is always 0, whatever nDigest holds;
                // the client SignData script also passes 0.
                return CAx.GetType().InvokeMember("SignData", BindingFlags.InvokeMethod, null, CAx, new object[] { strData, 0}).ToString();
            }
            catch (Exception er)
            {
                this.WriteLog(CABase.LogLevel.Error,"BJNCA签名异常：" + er.Message + Environment.NewLine + "BJNCA错误堆栈为：" + er.StackTrace+"签名原文："+strData);
                return "";
            }
        }
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only the original data and the signature are forwarded. The certificate argument
                // is an empty string and the last four are fixed at 1, 0, 0, 0, so strCer,
                // nDigest, strAddress, intPort and intSerVerify do not reach the component.
                string result= CAx.GetType().InvokeMember("DataVerify", BindingFlags.InvokeMethod, null, CAx, new object[] { strOrgData, "", StrDs, 1, 0, 0, 0 }).ToString();
                // The component signals success with "0", which becomes "1" here. Any other
                // result, including empty, gives "0": a result of "0" returns "1", and a result of
                // "5" returns "0".
                if (!string.IsNullOrEmpty(result) && result == "0")
                {
                    return "1";
                }

                return "0";
            }
            catch (Exception er)
            {
                this.WriteLog(CABase.LogLevel.Error,"BJNCA验签异常：" + er.Message + Environment.NewLine + "BJNCA错误堆栈为：" + er.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值："+StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Unlike the other members, this one creates a component itself when CAx is null,
                // using a different class ID from CAInit. The instance is stored in CAx and reused
                // by later calls.
                if (CAx == null)
                {

                    Type tp = Type.GetTypeFromCLSID(new Guid("FCAA4851-9E71-4BFE-8E55-212B5373F040"));
                    CAx = Activator.CreateInstance(tp);
                }
                // Arguments are converted explicitly to short and string, whereas DataVerify
                // passes plain ints; here the fifth argument is the string "0".
                string result = CAx.GetType().InvokeMember("DataVerify", BindingFlags.InvokeMethod, null, CAx, new object[] { OrgDate, "",Ds, Convert.ToInt16(1),  Convert.ToString(0), Convert.ToInt16(0), Convert.ToInt16(0) }).ToString();
                // The result mapping runs the other way from DataVerify: a component result of "0"
                // returns "0", and any other result or an exception returns "1".
                if (!string.IsNullOrEmpty(result) && Convert.ToString(result) == "0")
                {
                    return "0"; 
                }
                return "1";
            }
            catch (Exception er)
            {
                this.WriteLog(CABase.LogLevel.Error,"BJNCA服务器验签异常：" + er.Message + Environment.NewLine + "BJNCA错误堆栈为：" + er.StackTrace);
                return "1";
            }
        }
        public override string GetCertEncrypt()
        {
            try
            {
                return CAx.GetType().InvokeMember("GetSelCertEncrypt", BindingFlags.InvokeMethod, null, CAx, null).ToString();
            }
            catch (Exception er)
            {
                this.WriteLog(CABase.LogLevel.Error,"BJNCA证书获取加密证书公钥异常：" + er.Message + Environment.NewLine + "BJNCA错误堆栈为：" + er.StackTrace);
                return "";
            }
        }
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string data = "";
            // An existing file at strCertPath selects the file-certificate branch. Otherwise the
            // key device's encryption member is used; File.Exists returns false for null or empty
            // paths, so these also take the device branch.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tBJNCA使用软证书加密");
                // Removes the PEM header and footer markers and CRLF pairs, leaving the base64
                // body on one line. Bare LF line breaks are not removed.
                string cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                try
                {
                    // The certificate text and the data are passed with a fixed 0 after each.
                    data = CAx.GetType().InvokeMember("GetEnCryptByPfx", BindingFlags.InvokeMethod, null, CAx, new object[] { cert, 0, strData, 0 }).ToString();
                }
                catch (Exception er)
                {
                    this.WriteLog(CABase.LogLevel.Error,"BJNCA证书公钥加密异常：" + er.Message + Environment.NewLine + "BJNCA错误堆栈为：" + er.StackTrace);
                    return "";
                }

            }
            else
            {
                ShowLog("\tBJNCA使用CA锁加密");
                try
                {
                    data = CAx.GetType().InvokeMember("GetEnCryptSK", BindingFlags.InvokeMethod, null, CAx, new object[] { strData }).ToString();
                }
                catch (Exception er)
                {
                    this.WriteLog(CABase.LogLevel.Error,"BJNCA读Key加密异常：" + er.Message + Environment.NewLine + "BJNCA错误堆栈为：" + er.StackTrace);
                    return "";
                }
            }

            // Both branches return "" on an exception, so reaching this line means data holds the
            // component's result.
            return data;
        }
        public override string GetDecryptSK(string strData)
        {
            try
            {
                return CAx.GetType().InvokeMember("GetDeCryptSK", BindingFlags.InvokeMethod, null, CAx, new object[] { strData}).ToString();
            }
            catch (Exception er)
            {
                this.WriteLog(CABase.LogLevel.Error,"BJNCA数据解密异常：" + er.Message + Environment.NewLine + "BJNCA错误堆栈为：" + er.StackTrace);
                return "";
            }
        }
        public override StringBuilder EpClientJS()
        {
            // Both branches define the same EpCaObj prototype functions, which reach the
            // components through $$ by the ids CAx and JSAx. The non-custom branch also copies
            // each result into a page field whose id carries the literal [PID] token.
            StringBuilder sb = new StringBuilder();
            // UseCustomLayOut comes from the base class; when true, the functions only return
            // values and write no page fields.
            if (UseCustomLayOut)
            {
                sb.AppendLine("var signcer = ''; var encer ='';");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if(signcer=='') $$('CAx').SelectCert(1); if(encer=='') $$('CAx').SelectCert(2); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CAx').GetCertSN(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ return $$('CAx').GetCertUnitName(); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ return $$('CAx').GetSelCertSign(); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ return $$('CAx').GetSelCertEncrypt(); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // DeviceNum, QianZhangInfo and ReadQianZhangInfo call JSAx, the second object
                // emitted by EpClientObj, so both object tags must be on the page.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('JSAx').ReadSerial(4); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // CertSubjectKeyID always returns an empty string, and CheckPin always returns 1
                // without contacting the device.
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try { return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('JSAx').ReadSealInfo(); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CAx').GetCertValidDate(); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('JSAx').ReadInfoByType(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('CAx').SignData(OrgData, 0); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // In the page, VerifyData treats a component result of 0 as success, the same code
                // DataVerify maps to "1"; SingCerInfo is not passed.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').DataVerify(OrgData, '', SinInfo, 1, 0, 0, 0)==0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').GetEnCryptSK(OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CAx').GetDeCryptSK(JiaMiData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CAx').GetCertDN();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{  return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                sb.AppendLine("var signcer = ''; var encer ='';");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if(signcer=='') $$('CAx').SelectCert(1); if(encer=='') $$('CAx').SelectCert(2); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').GetCertSN(); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').GetCertUnitName(); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').GetSelCertSign();$$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn =  $$('CAx').GetSelCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('JSAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try { var rtn = '';$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CAx').GetCertValidDate(); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('JSAx').ReadInfoByType(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The original data is written to the OrgData field before signing, so that field
                // is filled even when signing throws.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').SignData(OrgData, 0); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').DataVerify(OrgData, '', SinInfo, 1, 0, 0, 0)==0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').GetEnCryptSK(OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CAx').GetDeCryptSK(JiaMiData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CAx').GetCertDN();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{  return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // These ids must match the $$ lookups in EpClientJS. The CAx tag uses the same class
            // ID that CAInit instantiates on the server.
            sb.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' height='0' width='0' id='CAx'  ></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {

            // Returns an empty string; this implementation supplies no name.
            return "";
        }

        public override string ZhengShuType()
        {
            // Constant certificate-type string; GetCerType reports a separate integer.
            return "2";
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so this emits no script.
            return new StringBuilder();
        }

        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 without examining strPwd.
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }
    }
}
