/*
 * A CommonCA driver that performs signature verification on the server by loading an interop
 * assembly from the web application's bin folder and calling its DataVerify method through
 * reflection. Most other server-side members return fixed codes or empty strings. GetDynCAType is
 * shared by DataVerify and DataVerifyOnServer and needs an active HttpContext, because it maps
 * "~\bin" through the current request. Browser-side work is handed to the page. EpClientObj emits
 * hidden object elements, and EpClientJS emits EpCaObj prototype methods that find those elements
 * by id, so both fragments have to be rendered into the same page. T_SignInfo returns a fixed
 * original, certificate and signature triple for verification tests.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace NorvoBex.NJSLCA
{
    /// <summary>
    /// 江苏省铁通CAKey驱动实现
    /// </summary>
    class NJSLCAImp : CommonCA
    {
        /// <summary>
        /// Reports a fixed type code for this driver; CAInit receives a CAType argument but never
        /// compares it with this value.
        /// </summary>
        public override int CAType()
        {
            return 187;
        }

        /// <summary>
        /// Ignores its CAType argument and returns 1; only an exception inside the try block leads
        /// to the ShowLog entry and a return of 0.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {

                return 1;
            }
            catch (Exception exp)
            {
                ShowLog("NJSLCA驱动初始化异常：" + exp.Message + System.Environment.NewLine + "NJSLCA错误堆栈为：" + exp.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// The same array instance is handed out by GetProgID, so a caller that writes into the
        /// returned array changes what every later caller sees.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" }; 
        public override string[] GetProgID()
        {
            return ProgIDS;
        }


        /// <summary>
        /// 释放驱动CA
        /// </summary>

        public override void CAClose()
        {           
        }

        /// <summary>
        /// Ignores the certificate type and both certificate strings and returns 0 on both the
        /// normal and the exception path.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                                
                return 0;
            }
            catch (Exception exp)
            {
                ShowLog("NJSLCA证书初始化异常：" + exp.Message + System.Environment.NewLine + "NJSLCA错误堆栈为：" + exp.StackTrace);
                return 0;
            }
           
        }

        /// <summary>
        /// This getter and the ones after it, up to GetCertConext, return an empty string on both
        /// paths; the catch block only adds a ShowLog entry with a message naming the item being
        /// read.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return "";
            }
            catch (Exception exp)
            {
                ShowLog("NJSLCA证书获取序列号异常：" + exp.Message + System.Environment.NewLine + "NJSLCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                return "";
            }
            catch (Exception exp)
            {
                ShowLog("NJSLCA证书获取单位名称异常：" + exp.Message + System.Environment.NewLine + "NJSLCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                return "";
            }
            catch (Exception exp)
            {
                ShowLog("NJSLCA证书获取证书有效期异常：" + exp.Message + System.Environment.NewLine + "NJSLCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is not read, so every DN selector gives the same empty result.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return "";
            }
            catch (Exception exp)
            {
                ShowLog("NJSLCA证书获取证书颁发者异常：" + exp.Message + System.Environment.NewLine + "NJSLCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                                
                return "";
            }
            catch (Exception exp)
            {
                ShowLog("NJSLCA证书获取签名证书公钥异常：" + exp.Message + System.Environment.NewLine + "NJSLCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns an empty string whatever strData and nDigest are; in the page, signing is done
        /// by the SignData function that EpClientJS emits, which calls the DigitalSignOCX element.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                                
                return "";
            }
            catch (Exception exp)
            {
                ShowLog("NJSLCA签名异常：" + exp.Message + System.Environment.NewLine + "NJSLCA错误堆栈为：" + exp.StackTrace + "签名原文："+strData);
                return "";
            }
        }

        /// <summary>
        /// Verifies by reflection: it resolves the interop type, creates an instance, and passes
        /// the seven arguments in declaration order, with nDigest, intPort and intSerVerify as
        /// shorts. The result is normalised: only a value whose string form is exactly "1" gives
        /// "1", while null, any other value or any exception gives "0". For example, an int 1 or a
        /// string "1" from the COM method both become "1", and 0 or "true" become "0".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                Type caType = GetDynCAType();
                // The lookup is by name only; if the type exposed several DataVerify overloads,
                // GetMethod would throw AmbiguousMatchException, which the catch below turns into
                // "0".
                MethodInfo mi = caType.GetMethod("DataVerify");
                if (mi == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }
                // A new instance is created on each call, so no verifier state carries over from
                // one verification to the next.
                object caObj = Activator.CreateInstance(caType);
                object result = mi.Invoke(caObj, new object[] { strOrgData, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify });
                return (result != null && Convert.ToString(result) == "1") ? "1" : "0";
            }
            catch (Exception exp)
            {
                // The log line holds the original data, the signer certificate and the signature
                // value, so a failed verification can be reproduced from the log.
                ShowLog("NJSLCA验签异常：" + exp.Message + System.Environment.NewLine + "NJSLCA错误堆栈为：" + exp.StackTrace + "验签原文："+strOrgData+"验签签名证书公钥："+strCer+"验签签名值："+StrDs);
                return "0";
            }

        }

        /// <summary>
        /// Uses the opposite encoding from DataVerify: it returns "0" when the COM method answers
        /// "1", and "1" in every other case, including null results and exceptions. For example, a
        /// successful verification yields "0", and a missing bin assembly yields "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                Type caType = GetDynCAType();
                MethodInfo mi = caType.GetMethod("DataVerify");
                if (mi == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }
                object caObj = Activator.CreateInstance(caType);

                // Digest 0, empty address, port 0 and a last flag of 1 match the arguments the
                // emitted JavaScript VerifyData passes. The numbers are boxed as Int16 because
                // MethodInfo.Invoke does not narrow a boxed int to a short parameter and would
                // throw ArgumentException instead.
                object[] param=new object[]{OrgDate, Cer, Ds, Convert.ToInt16(0), "", Convert.ToInt16(0), Convert.ToInt16(1)};
                 

                object result =mi.Invoke(caObj,param);
                if (result != null && Convert.ToString(result) == "1") return "0";
                return "1";
            }
            catch (Exception exp)
            {
                // This method logs through WriteLog at Error level, unlike the ShowLog calls used
                // by the other methods.
                WriteLog(CABase.LogLevel.Error, "NJSLCA服务器验签异常：" + exp.Message + System.Environment.NewLine + "NJSLCA错误堆栈为：" + exp.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 动态加载并返回com类
        /// </summary>
        private Type GetDynCAType()
        {
            // HttpContext.Current is null outside a web request, so calling this from a background
            // thread throws NullReferenceException. Each caller's catch then maps that to its
            // failure value.
            string bpath = System.Web.HttpContext.Current.Server.MapPath("~\\bin");
            Assembly caAss;
            try
            {
                // Any load failure, whatever its cause, is replaced by a single message naming the
                // file, and the original exception detail is not kept.
                caAss = Assembly.LoadFile(bpath + "\\Interop.DSVERIFYLib.Dll");
            }
            catch
            {
                throw new Exception("CA模块文件[Interop.DSVERIFYLib.dll]丢失，请从DllImport获取。");
            }
            // The namespace-qualified type name must match exactly; GetType returns null rather
            // than throwing when it is not found, hence the explicit check.
            System.Type ptype = caAss.GetType("DSVERIFYLib.verifyClass");
            if (ptype == null)
            {
                throw new Exception("CA模块丢失，请检查。");
            }
            return ptype;
        }


        public override string GetCertEncrypt()
        {
            try
            {
                                
                return "";
            }
            catch (Exception exp)
            {
                ShowLog("NJSLCA证书获取加密证书公钥异常：" + exp.Message + System.Environment.NewLine + "NJSLCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses the branch by whether strCertPath names an existing file; a null, empty or
        /// nonexistent path goes to the key-device branch, because File.Exists returns false for
        /// those. Both branches log which route was taken and return an empty string.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string rtn;
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tNJSLCA使用软证书加密");
                try
                {
                    rtn = "";
                }
                catch (Exception exp)
                {
                    ShowLog("NJSLCA证书公钥加密异常：" + exp.Message + System.Environment.NewLine + "NJSLCA错误堆栈为：" + exp.StackTrace);
                    rtn = "";
                }
            }
            else
            {
                ShowLog("\tNJSLCA使用CA锁加密");
                try
                {
                    rtn = "";
                }
                catch (Exception exp)
                {
                    ShowLog("NJSLCA读Key加密异常：" + exp.Message + System.Environment.NewLine + "NJSLCA错误堆栈为：" + exp.StackTrace);
                    rtn = "";
                }
            }
            return rtn;
        }

        /// <summary>
        /// Returns an empty string for any input; the emitted Decrypt function performs decryption
        /// in the page through the DeCryptOCX element.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {                
                return "";
            }
            catch (Exception exp)
            {
                ShowLog("NJSLCA数据解密异常：" + exp.Message + System.Environment.NewLine + "NJSLCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// CA驱动集成客户端JS
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // Each AppendLine adds one EpCaObj.prototype function. These functions look up the
            // element ids that EpClientObj emits and write their results into fields whose ids
            // start with [PID], so the two outputs have to stay in step.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
            // Certificate 1 is selected before the signing-certificate reads (serial number, name,
            // public key); the encryption-certificate and key-identifier reads select certificate
            // 2.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn();$$('[PID]SN').value=rtn;return rtn ; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Uses the unit name when it is present. Otherwise it parses the DN: if
            // 'OID.2.5.4.45=entCert2' occurs after position 0, it takes the text between the last
            // 'O=' and the last ', L='; otherwise it takes the text between the last 'G=' and the
            // last ', OU='. For example, "..., OID.2.5.4.45=entCert2, O=Unit1, L=City" gives
            // "Unit1".
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn =''; $$('DigitalSignOCX').SelectCert(1); var UnitName=$$('DigitalSignOCX').GetCertUnitName();if(UnitName==''){var fname=$$('DigitalSignOCX').GetCertDN();if(fname.lastIndexOf('OID.2.5.4.45=entCert2')>0){rtn = fname.substring(fname.lastIndexOf('O=')+2,fname.lastIndexOf(', L='))}else{ fname=fname.substring(fname.lastIndexOf('G=')+2,fname.lastIndexOf(', OU='));rtn =fname;}}else{rtn = UnitName;}$$('[PID]CN').value= rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn = $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn = $$('DigitalSignOCX').GetCertKeyID();$$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Passing -1 makes ReadSealInfo collect every seal, while ReadQianZhangInfo below
            // passes one index to read a single seal.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ var rtn = ReadSealInfo(xh);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; var rtn = $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns true only when the verifier answers the string '1'; it uses the same fixed
            // arguments as the server-side DataVerifyOnServer.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'O = CFCA Operation CA2. C = CN';}");
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}");
            // Reads seals only when LoadSignature(true) returns a falsy value. For each seal, or
            // just index xh, it appends "n-name@@@" and then the image value: the first 65
            // characters are dropped, the rest is decoded with the seal's SerialNumber and
            // re-encoded, and "|||" is added. The trailing "|||" is removed only if the total is
            // longer than 10 characters, otherwise '' is returned. For example, one seal named S
            // with value V gives "1-S@@@V".
            sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            return sb;
        }

        /// <summary>
        /// CA驱动集成客户端OBJ
        /// 请在EpClientObj中设置Objcet对象
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // These ids are the names the emitted JavaScript looks up. pObj and pExt use the same
            // classid, so the page gets two separate instances of that control.
            sb.AppendLine("<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>");
            sb.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pExt'></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='JG'></object>");
            return sb;
        }

        /// <summary>
        /// Returns an empty builder, so this driver adds no script to this output.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

                

        /// <summary>
        /// 获取AxdName方法
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// CA方法获取证书类型
        /// </summary>
        public override string ZhengShuType()
        {
            // Fixed certificate-type string "2" that this driver reports to callers.
            return "2";
        }

        public override int CheckUserPin(string strPwd)
        {
            return 1;
        }

        public override string GetDeviceNum()
        {
            return "";
        }

        /// <summary>
        /// Returns 1 no matter which certificate or key is present.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }


                /// <summary>
        /// 江苏省铁通，安徽CA，广州CA签名数据测试，专有
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on every call, so a caller can change it without affecting
            // later calls. The three keys are distinct, so Add never throws on a duplicate, and
            // they hold the original data, the certificate's public data and the signature value
            // in that order.
            Dictionary<string, string> tSignData = new Dictionary<string, string>();
            //签名原文
            tSignData.Add("数据原文", "MQ==");
            //证书公钥
            tSignData.Add("数据公钥", "MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g==");
            //签名值
            tSignData.Add("数据签名值", "MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q==");
            return tSignData;
        }

    }
}
