using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Text;
using NorvoBex.AHCA;

namespace NorvoBex.AHHNCA
{
    /// <summary>
    /// Marked obsolete; the attribute text refers callers elsewhere. Server-side verification loads
    /// an interop assembly by reflection and calls its InitialVerify and then VerifySign on one
    /// instance. Client-side support is emitted as text: HTML object tags with ids 'signx' and
    /// 'DJAx', and JavaScript bodies for EpCaObj methods that drive those controls.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    [SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable", MessageId = "2")]
    internal class AHHNCAImp : AHCAImp
    {
        #region Override Members/Method

        public override Int32 CAType()
        {
            return 32;
        }

        /// <summary>
        /// Returns the ProgIDS array itself, not a copy, so a caller that changes an element
        /// changes what every later call on this instance returns.
        /// </summary>
        public override String[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Picks the directory from the host. Under ASP.NET with a current request it maps the
        /// virtual bin folder to a physical path; otherwise it uses the Windows Forms startup
        /// directory. It then loads the interop DLL from that directory and looks up the verifier
        /// type. Both a failed load and a missing type surface as AlvorioCAException with code 0.
        /// </summary>
        private Type GetDynCAType()
        {
            Type DynCAType = null;
            String Path = "";
            // HttpContext.Current is null outside a request, for example in a desktop host or on a
            // thread with no request context, so that case falls to the startup path.
            if (System.Web.HttpContext.Current != null)
            {
                Path = System.Web.HttpContext.Current.
                           Server.MapPath("~\\bin");
            }
            else
            {
                Path = System.Windows.Forms.Application.StartupPath;
            }
            Assembly DynCA = null;
            try
            {
                // The directory and file name are joined with a literal backslash rather than
                // Path.Combine.
                DynCA = Assembly.LoadFile(Path + @"\Interop.SVS_SOFT_COMLib.dll");
            }
            catch 
            {
                // The bare catch discards the original exception, so only this fixed message
                // reaches the caller, whatever the actual load failure was.
                throw new AlvorioCAException(0, "CA模块文件[Interop.SVS_SOFT_COMLib.dll]丢失，请参照《招投标驱动部署文档》部署。");
            }
          
            // This single-argument GetType overload returns null instead of throwing when the name
            // is absent, which is why the null check follows.
            DynCAType = DynCA.GetType("SVS_SOFT_COMLib.SvsVerifyClass");
            if (DynCAType == null)
            {
                throw new AlvorioCAException(0, "CA模块丢失，请检查。");
            }
            return DynCAType;
        }

        /// <summary>
        /// Returns the string "0" only when VerifySign's result converts to "0". Every other result
        /// and every exception give "1", including a missing setting, a missing module and a bad
        /// port. The method's own AlvorioCAExceptions are thrown inside the try, so they are logged
        /// and never reach the caller.
        /// </summary>
        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            try
            {
                String serverInfo = "";
                // The AppSettings indexer returns null for an absent key. An empty value passes
                // this check and then fails when the port is read, ending in "1".
                if (System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"] != null)
                {
                    serverInfo = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
                }
                else
                {
                    throw new AlvorioCAException(0,
                                                "配置文件中CAVerifyURL未做配置，请仔细查阅部署要求或咨询CA岗位!");
                }
                // The setting is expected as host:port; for example "verifyhost:8000" gives host
                // "verifyhost" and port 8000. Without a colon, index 1 throws
                // IndexOutOfRangeException. A non-numeric port throws FormatException. Extra
                // colons are ignored beyond the second part. Each of these is caught below and
                // yields "1".
                String[] serverInfos = serverInfo.Split(new char[] {':'});
                Type DynCAType = GetDynCAType();
                // GetMethod by name alone throws AmbiguousMatchException if the type has overloads
                // of that name; that is caught like any other failure.
                MethodInfo method = DynCAType.GetMethod("InitialVerify");
                if (method == null)
                {
                    throw new AlvorioCAException(0, "CA模块函数丢失，请检查。");
                }
                // One instance receives both calls. InitialVerify's return value is kept as an
                // unconverted object and passed back as VerifySign's last argument.
                object callObj = Activator.CreateInstance(DynCAType);
                object[] param =
                    new object[]
                        {
                            Convert.ToString(serverInfos[0]),
                            Convert.ToInt32(serverInfos[1])
                        };
                object rtninit = method.Invoke(callObj, param);
                MethodInfo method1 = DynCAType.GetMethod("VerifySign");
                if (method1 == null)
                {
                    throw new AlvorioCAException(0, "CA模块函数丢失，请检查。");
                }
                // Argument order is fixed: -1 and 0, then the original data and its String.Length
                // (UTF-16 characters, not bytes), then certificate, signature and the init result.
                // A null OrgDate throws at .Length and ends in "1".
                object[] param1 = new object[]
                                      {
                                          -1, 0, OrgDate, OrgDate.Length,
                                          Cer, Ds, rtninit
                                      };
                object rtn = method1.Invoke(callObj, param1);
                // A null result fails this test. Convert.ToString of an integer 0 or of the string
                // "0" passes it.
                if (rtn != null && Convert.ToString(rtn) == "0")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "AHHNCA服务器验签异常：" + ex.Message + Environment.NewLine + "AHHNCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Both branches emit the same set of EpCaObj functions as script text. With
        /// UseCustomLayOut the functions only return values. In the default branch the certificate
        /// and device readers, QianZhangInfo and SignData also store their results in page elements
        /// whose ids begin with the literal "[PID]". VerifyData, Encrypt, Decrypt, Bfjg and
        /// CheckPin are identical in both branches.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            if (UseCustomLayOut)
            {
				sb.AppendLine(
					"EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
				// InitDialogMode limits certificate selection to issuer CN 'AHCARSA' and sets
				// dialog mode 1. Every function that calls selectcert or SelectCert runs it first.
				// DeviceNum, QianZhangInfo, VerifyData and Decrypt do not call it.
				sb.AppendLine(
					"function InitDialogMode(){try{ var certIssuer='AHCARSA';$$('signx').SetSelectCertIssuerCN(certIssuer);$$('signx').SetSelectCertDialogMode(1); }catch(ex){ThrowEx('初始化证书选择模式失败！');}}");
				// Selection mode 0 precedes the serial-number, subject, signing-certificate and
				// signing calls. Mode 1 precedes EncCert, CertYouXiaoQi and Encrypt. Info codes 4,
				// 8, 9 and 6 are passed to GetCurrentUsedCertInfo as shown.
				sb.AppendLine(
					"EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(4); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
				// A trailing six-character numeric suffix is stripped when the name is longer than
				// six characters. For example "Name123456" has 10 characters and ends in "123456",
				// so "Name" is returned. A name of exactly six digits is kept, because the length
				// test needs more than six.
				sb.AppendLine(
					"EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var name=$$('signx').GetCurrentUsedCertInfo(8);if(name.length>6){if(!isNaN(name.substring(name.length-6,name.length))){name=name.substring(0,name.length-6)}}return name;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
				sb.AppendLine(
					"EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(
                    "EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine(
                    "EpCaObj.prototype.DeviceNum = function () {try{ return $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(
                    "EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(
                   "EpCaObj.prototype.QianZhangInfo = function (xh) {try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(
                    "EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(6); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // A signature is returned only when selectcert and sign both return 0. Otherwise
                // the function alerts and returns undefined, without throwing.
                sb.AppendLine(
                    "EpCaObj.prototype.SignData = function (OrgData) {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);;if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,1)){return document.getElementById('signx').GetSignResult()}else{alert('签名失败！')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // The JS parameters arrive as (data, certificate, signature) but are passed to
                // VerifySign as (data, signature, certificate, '1', '0'). The function yields true
                // only for a result of 0.
                sb.AppendLine(
                    "EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // The message is sealed to the certificate chosen in mode 1 with info code 9. An
                // empty certificate string or a nonzero SealEnvelope result alerts and returns
                // undefined.
                sb.AppendLine(
                    "EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // A nonzero OpenEnvelope code is thrown as Error(-1, rtn). The catch then reports
                // it through ex.description, so the displayed error code is rtn.
                sb.AppendLine(
                    "EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                // Returns a constant issuer string and never touches a device, so its catch branch
                // is never reached.
                sb.AppendLine(
                    "EpCaObj.prototype.Bfjg = function () { try{ return 'CN = AHCA OU = AHCA O = AHCA S = 安徽 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(
                    "EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(12, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                return sb;
            }

            sb.AppendLine(
            "EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
		sb.AppendLine(
			"function InitDialogMode(){try{ var certIssuer='AHCARSA';$$('signx').SetSelectCertIssuerCN(certIssuer);$$('signx').SetSelectCertDialogMode(1); }catch(ex){ThrowEx('初始化证书选择模式失败！');}}");
		// The "[PID]" prefix is written into the script unchanged by this method. Each
		// default-branch function assigns its result to the matching element before returning it.
		sb.AppendLine(
			"EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(4); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
		sb.AppendLine(
			"EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var name=$$('signx').GetCurrentUsedCertInfo(8);if(name.length>6){if(!isNaN(name.substring(name.length-6,name.length))){name=name.substring(0,name.length-6)}}$$('[PID]CN').value=name; return name;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
        sb.AppendLine(
			"EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(9); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
        sb.AppendLine(
            "EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(9);$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
        sb.AppendLine(
            "EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
        // Always returns an empty string and clears the [PID]CK element.
        sb.AppendLine(
            "EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
        sb.AppendLine(
           "EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn= $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
        sb.AppendLine(
            "EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(6); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
        // [PID]OrgData is filled before signing, so it holds the data even when signing fails.
        // [PID]DS is set only on success.
        sb.AppendLine(
            "EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; InitDialogMode();$$('signx').SetSelectCertMode(0);;if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,1)){var rtn= document.getElementById('signx').GetSignResult();$$('[PID]DS').value=rtn; return rtn;}else{alert('签名失败！')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
        sb.AppendLine(
            "EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
        sb.AppendLine(
            "EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
        sb.AppendLine(
            "EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
        sb.AppendLine(
            "EpCaObj.prototype.Bfjg = function () { try{ return 'CN = AHCA OU = AHCA O = AHCA S = 安徽 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
        sb.AppendLine(
            "EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(12, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return sb;
        }

        /// <summary>
        /// Emits two zero-size object tags whose ids, signx and DJAx, are the ones the script from
        /// EpClientJS looks up through $$.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(
                "<object classid='clsid:7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1' width='0' height='0' id='signx' ></object>");
            sb.AppendLine(
                "<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
            return sb;
        }

        public override String EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns the fixed value 2 without examining strPwd.
        /// </summary>
        public override Int32 CheckUserPin(String strPwd)
        {
            return 2;
        }

        #endregion

        #region Fields
        /// <summary>
        /// Instance field with two ProgID entries, handed out by GetProgID.
        /// </summary>
        private String[] ProgIDS = new String[] { "HWPOSTIL.HWPostilCtrl.1", "SIGNX.SignXCtrl.1" };

        #endregion

        /// <summary>
        /// Builds a new dictionary on each call, so callers may modify it without affecting later
        /// calls. The three entries, keyed by Chinese labels for original data, public key and
        /// signature value, are fixed Base64 strings.
        /// </summary>
        public override Dictionary<String, String> T_SignInfo()
        {
            return new Dictionary<string, string>()
                       {
                           {
                               "数据原文",
                               "MQ=="
                               },
                           {
                               "数据公钥",
                               "MIIE9DCCA9ygAwIBAgIIaQkAgAAHIUkwDQYJKoZIhvcNAQEFBQAwYjELMAkGA1UEBhMCQ04xDzANBgNVBAgMBuWuieW+vTESMBAGA1UEBwwJ5ZCI6IKl5biCMQ0wCwYDVQQKDARBSENBMQ0wCwYDVQQLDARBSENBMRAwDgYDVQQDDAdBSENBUlNBMB4XDTE3MDIyMzE2MDAwMFoXDTE4MDIyODE1NTk1OVowaTELMAkGA1UEBhMCQ04xDzANBgNVBAgMBuWuieW+vTEPMA0GA1UEBwwG5ZCI6IKlMQ0wCwYDVQQKDARhaGNhMQ0wCwYDVQQLDARhaGNhMRowGAYDVQQDDBHlronlvr1DQea1i+ivleS4iTCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAjHCIP4LMWbOzceMh1R/sNa2uQt6SXRJE9reCPnBefAthmTaHw23b2jTFGkt57r5MrUPpzbB6pe3TlJ1FJykKqXEChgRtCYLSz8isNokqvmQtqr1A8jyPWojROI3xSV0ztRDuh8H4XDns1PGHVMx9AANrLtwFAIKvIxQ7dFQxf4UCAwEAAaOCAikwggIlMAwGA1UdEwQFMAMBAQAwEwYDVR0lBAwwCgYIKwYBBQUHAwIwCwYDVR0PBAQDAgDAMBEGCWCGSAGG+EIBAQQEAwIAgDAfBgNVHSMEGDAWgBT95DKn9QjIISSTM58uSju7WvFn2zCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FSU0EsQ049QUhDQVJTQSwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVJTQS5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FSU0EsQ049QUhDQVJTQSwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVJTQS5jZXIwHQYDVR0OBBYEFI7gRsXGlxv/PcdudPfzL2b0oGIGMA0GCSqGSIb3DQEBBQUAA4IBAQAGB9H5Hljemm0kpYdmM8Teq5fkUx5pEL4USoyTd1BT6srFjolvH9gONEDXJ4SHIgO7ul5zHtWnNgXt8CB07H0seCpsSEMb5/nQbt+KJ/1QYvdGCF+gBUmuHXi5oJ/JqnJDUprWrF7kMLLB5mbJa27oiQXN2jeqEuDPz0AUmP52FN2VAwNKT32+2lrjNLKjae/BXF4TCEBfkr3aTDwHYgkJ8ZSry5AKFEtOY9rxndJTcLmVFhZv5RfQnYhjrq5lkWbcfc00fCQ50BscAZy5Py5yZCU20G+VPaiDYTzoRv5HuGlWgzMq6hu4ifoSx4+4BWGHC+C1J1fNrHcIRDwa69QW"
                               },
                           {
                               "数据签名值",
                               "SCv8BgyQaNIxQq+8ihjWzzBmsa7bRrLenZj/ndnrcwJG6IXYBGyWzDFZ2spXkwevXcjCxoTnHZzZmYwp7+55i6bZPwADXCISWzEql8JHh5RnlrQT789Ne9DykxiTNrQyeydg2v6Of5KkDHfw09D92IHxKdv4mvVBUNOrGnjRDcE="
                               },
                       };
        }
    }
}
