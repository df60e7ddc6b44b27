/*
 * Verifies signatures on the server through NetSignAgent and emits the browser script and markup
 * that drive a client signing control. DataVerifyOnServer reads a host:port pair from the
 * CAVerifyURL setting and initializes the agent, then branches. A JSON payload gets an attached
 * verify of KEYSIGNDATA and then a raw verify of DATAFORAUTH against a key from an embedded
 * certificate. Any other payload gets a single attached verify. Both branches compare the
 * recovered plain text with the original data and answer "0" for success and "1" for any failure
 * or exception. The object tags from EpClientObj supply the element ids that the EpClientJS script
 * calls.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Web;
using System.Diagnostics;

using Brivetor.NetSign.Agent;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace NorvoBex.HNXAOCA
{
    /// <summary>
    /// Overrides the type code, server-side verification and the three client fragment builders;
    /// every other member comes from BRARERENImp.
    /// </summary>
    class HNXAOCAImp : NorvoBex.BRAREREN.BRARERENImp
    {
        public override int CAType()
        {
            return (int)EpConstant.CAType.CATYPE_BRINENIX;
        }

        /// <summary>
        /// Returns "0" only when a signature verifies and its embedded plain text equals OrgDate
        /// exactly. The caller's Cer plays no part in the result: the JSON branch replaces it and
        /// the other branch never reads it.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                //默认参数
                string serverIp = "203.0.113.10";
                int serverPort = 50010;
                // 验签数据
                string data = Ds;

                // 连接参数
                // 服务地址
                if (System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"] != null)
                {
                    // The setting must have the form host:port. For "name:8000", serverIp becomes
                    // "name" and the port becomes 8000, and any text after a second colon is
                    // ignored. A value without a colon makes s[1] throw, and a non-numeric port
                    // makes Convert.ToInt32 throw. A missing setting throws AlvorioCAException.
                    // All three land in the catch at the end and yield "1".
                    string[] s = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"].Split(':');
                    serverIp = s[0];
                    serverPort = Convert.ToInt32(s[1]);
                }
                else
                {
                    //如果没有配置值，则抛出配置异常
                    throw new AlvorioCAException(0, "配置文件中CAVerifyURL未做配置，请仔细查阅部署要求或咨询CA岗位!");
                }

                // Initialization runs on every call, with the configured endpoint, before either
                // NetSignAgent verify call below.
                ConnectionParameter parameter = ConnectionParameter.GetInstance(serverIp, serverPort);

                // 初始化连接参数
                NetSignAgent.Initialize(parameter);

                //兼容处理 如果是json 字符串，则证书不从json 中取
                if (this.IsJsonStart(Ds))
                {
                    // A payload that passes IsJsonStart as an array ("[...]") is not an object, so
                    // JObject.Parse throws and the call ends with "1". A missing KEYSIGNDATA or
                    // DATAFORAUTH key gives a null token whose ToString() throws, with the same
                    // result.
                    JObject optsJson = JObject.Parse(Ds);
                    //取出签名值和原文值
                    String KEYSIGNDATA = optsJson["KEYSIGNDATA"].ToString();
                    String DATAFORAUTH = optsJson["DATAFORAUTH"].ToString();


                    // First stage: the attached signature carries its own plain text. That text
                    // must verify and must equal OrgDate before the detached signature in
                    // DATAFORAUTH is checked.
                    NSMessageOpt sOpt = NetSignAgent.AttachedVerify(KEYSIGNDATA, "", false);

                    // Only a negative result rejects here, so a result of zero continues to the
                    // plain-text comparison.
                    if (Convert.ToInt32(sOpt.GetResult()) < 0)
                    {
                        return "1";
                    }

                    byte[] plain2 = sOpt.GetPlainText();
                    // The plain text is decoded with Encoding.Default, and the same encoding turns
                    // it back into bytes for the raw verify, so both stages see the same byte
                    // sequence.
                    string newData2 = System.Text.Encoding.Default.GetString(plain2);
                    // String.Equals is ordinal and case-sensitive, so any difference, including
                    // trailing whitespace, returns "1" before the raw verify runs.
                    if (!OrgDate.Equals(newData2))
                    {
                        return "1";
                    }
                    // Because newData2 equals OrgDate at this point, these are the bytes of
                    // OrgDate in Encoding.Default, and DATAFORAUTH must be a signature over
                    // exactly these bytes.
                    byte[] sourceByte = System.Text.Encoding.Default.GetBytes(newData2);

                    // The verification key comes from this embedded Base64 certificate and
                    // replaces whatever the caller passed in Cer. The raw verify is therefore
                    // checked against this one certificate for every request.
                    Cer = "MIIC8zCCApigAwIBAgIEAVLkTDAMBggqgRzPVQGDdQUAMIGKMQswCQYDVQQGEwJDTjEOMAwGA1UECAwFSGVOYW4xEjAQBgNVBAcMCVpoZW5nWmhvdTE3MDUGA1UECgwuSGVOYW4gUHJvdmluY2UgSW5mb3JtYXRpb24gRGV2ZWxvcG1lbnQgQ28uIEx0ZDEPMA0GA1UECwwGSE5YQUNBMQ0wCwYDVQQDDARYQUNBMB4XDTE5MTAxNzAyNTE1NFoXDTI0MTAxNzAyNTE1NFowgb4xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsrPljZfnnIExEjAQBgNVBAcMCemDkeW3nuW4gjE/MD0GA1UECgw2OTE0MTAwMDA2OTIxNTIzMzhB5rKz5Y2X55yB5L+h5oGv5YyW5Y+R5bGV5pyJ6ZmQ5YWs5Y+4MS0wKwYDVQQLDCTmsrPljZfnnIHkv6Hmga/ljJblj5HlsZXmnInpmZDlhazlj7gxFzAVBgNVBAMMDjQxMDAwMDAwMDAzOTk3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEsG/FbEIMh9MVmmnEbw6y/IPrfYlQEZrodkjaOdlKkvuSsdWY0JXbbyGHfa57oBKehNCdfhZnrzVYHpvF848646OBszCBsDAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwEwHwYDVR0jBBgwFoAUbPNNOEq/CbITtm+mvEtckjiBWlswNwYDVR0fBDAwLjAsoCqgKIYmaHR0cDovL2NybC5obnhhY2EuY29tL2NybC94YWNhX3NtMi5jcmwwCwYDVR0PBAQDAgbAMB0GA1UdDgQWBBSPGV3jhg2T3tk86DqDkpkTxBWdmzAJBgNVHRMEAjAAMAwGCCqBHM9VAYN1BQADRwAwRAIgEO0ai7pLUfk8FqHPFMX3XDx/ybY3dAz/ZUIQjrRCLW4CIAjcK23cidL/ZC5xyalr5spqe8JytOaRPJMW8hFXUVnN";
                    // The decoded certificate bytes are what RawVerify receives as its key
                    // argument.
                    byte[] pubKey = Convert.FromBase64String(Cer);

                    //这里是重新构建对象，如果exkey里面包证书，则不用构建，直接verify 就行
                    sOpt = NetSignAgent.RawVerify(sourceByte, DATAFORAUTH, null, pubKey);
                    // Same rule as the first stage: only a negative result fails, and any other
                    // result makes the JSON branch succeed with "0".
                    if (Convert.ToInt32(sOpt.GetResult()) < 0)
                    {
                        return "1";
                    }
                    return "0";

                }
                else {
                    // 开始验签
                    NSMessageOpt result = NetSignAgent.AttachedVerify(data, "", false);

                    // In this branch only a strictly positive result counts as success, so zero
                    // and negative results both return "1".
                    if (result.GetResult() > 0)
                    {
                        byte[] plain = result.GetPlainText();
                        string newData = System.Text.Encoding.Default.GetString(plain);
                        // Success needs both the positive verify result and an exact ordinal match
                        // of the embedded plain text with OrgDate.
                        if (OrgDate.Equals(newData))
                        {
                            return "0";
                        }
                        else
                        {
                            return "1";
                        }
                    }
                    else
                    {
                        return "1";
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception is logged with its message and stack trace and reported as "1",
                // so callers never see the exception. This includes the missing-setting exception,
                // a malformed endpoint and a JSON parse error.
                WriteLog(LogLevel.Error, "HNXAOCA服务器验签失败：" + ex.Message + Environment.NewLine + "HNXAOCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        //通过指定编码 base64解码
        private string DecodeBase64(string code_type, string code)
        {
            // Invalid Base64 in code throws from the next line, which is outside the try, so that
            // exception reaches the caller. Only an unknown or unsupported encoding name in
            // code_type is caught, and then the input string comes back unchanged.
            string decode = "";
            byte[] bytes = Convert.FromBase64String(code);
            try
            {
                decode = Encoding.GetEncoding(code_type).GetString(bytes);
            }
            catch
            {
                decode = code;
            }
            return decode;
        }

        private static string UnBase64String(string value)
        {
            // Null and empty input both return "" without decoding. Other input must be valid
            // Base64 or Convert.FromBase64String throws to the caller, and the decoded bytes are
            // always read as UTF-8.
            if (value == null || value == "")
            {
                return "";
            }
            byte[] bytes = Convert.FromBase64String(value);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }


        /// <summary>  
        /// 判断是否是json结构  
        /// </summary>  
        /// <param name="json"></param>  
        /// <returns></returns>  
        bool IsJsonStart(string json)
        {
            // Checks only the outer characters, not whether the content parses. After trimming
            // carriage returns, line feeds and spaces (tabs stay), " {\"a\":1}\n" and "[x]" count
            // as JSON. "{", "{]" and null or empty input do not. A true result sends
            // DataVerifyOnServer into its JSON branch.
            if (!string.IsNullOrEmpty(json))
            {
                // 去除前后可能存在的空格等无关字符
                json = json.Trim(new char[] { '\r', '\n', ' ' });
                //数据大于2个字符
                if (json.Length > 1)
                {
                    char first = json[0];
                    char last = json[json.Length - 1];
                    //满足数据前后缀
                    if ((first == '{' && last == '}') || (first == '[' && last == ']'))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        private string[] ProgIDS ={ "iWebPDF.PDFReader","TCSAFETOOL.TCSafeToolCtrl.1"};

        /// <summary>
        /// Builds the client script as plain text. Helper functions wrap the TCSafeTool control,
        /// and EpCaObj prototype methods call those helpers and copy results into page fields named
        /// with a [PID] prefix. Most helpers select the provider before calling the control and
        /// alert the control's last error message when its error code is nonzero.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            // Stores DateTime.Now in 100-nanosecond ticks. The value is written into TYSignData as
            // a literal, so each generated copy of the script carries one fixed value that changes
            // only when the script is regenerated.
            Int64 rnd = DateTime.Now.Ticks;
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            // The C# literal \\\\ becomes \\ in the JavaScript source, which JavaScript reads as a
            // single backslash, so ks_path starts as C:\CONT\? on the client.
            script.AppendLine("var ks_provider = ''; var ks_path = 'C:\\\\CONT\\\\?'; var ks_hash_alg = 0;var ks_alg = 0;  ");
            // XINANinit overwrites a setting only when its argument is neither null nor loosely
            // equal to ''. The control calls below pass their own literal arguments to KS_SetProv.
            script.AppendLine("function XINANinit(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}}");
            // GetCert returns '' when selecting the provider fails. Otherwise it returns whatever
            // KS_GetCert gave, even after alerting an error. SignCert passes 2 and EncCert passes
            // 1.
            script.AppendLine("function GetCert(type) { var result ='';var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCert(type); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result; }");
            script.AppendLine("function GetCertInfo(cert, item){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCertInfo(cert, item); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result;}");
            script.AppendLine("function XASignData(indata, hashAlg){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_SignData(indata, hashAlg); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result; }");
            // Returns the raw KS_VerifySignData code without alerting, and the first KS_SetProv
            // result is discarded.
            script.AppendLine("function XAVerifySignData(indata, signdata, cert, hashAlg){var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,'');var lRet = $$('TCSafeTool').KS_VerifySignData(indata, signdata, cert, hashAlg); return lRet; }");
            // EpCaObj.SignData uses this helper, so the DS field receives output produced with
            // signtype set to 'pksc7'.
            script.AppendLine("function SignDataByP7(indata, hashAlg){ var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); var result = '';$$('TCSafeTool').KS_SetParam('signtype','pksc7');result = $$('TCSafeTool').KS_SignData(indata, hashAlg);if($$('TCSafeTool').KS_GetLastErrorCode()!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result;}");
            // VerifyData treats a return value of 0 from this helper as a valid signature.
            script.AppendLine("function VerifySignDataByP7(p7data){ var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); var result = '';result = $$('TCSafeTool').KS_VerifyP7SignData(p7data);if($$('TCSafeTool').KS_GetLastErrorCode()!=0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result;}");

            // InitClientCert returns true without touching the control.
            script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Info item 2 of the certificate from GetCert(2) goes into the SN field, and item 15
            // goes into the CN field.
            script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 2);$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 15);$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.SignCert = function () {try{ XINANinit('XACA','','');var rtn = GetCert(2); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.EncCert = function () {try{ XINANinit('XACA','','');var rtn = GetCert(1); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // DeviceNum selects the provider directly instead of calling XINANinit, then copies
            // the device serial number into the DeviceNum field.
            script.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var rtn = $$('TCSafeTool').KS_GetDeviceSerialNumber(); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // CertSubjectKeyID clears the CK field and returns '' without querying the control.
            script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // QianZhangInfo and ReadQianZhangInfo both call ReadSignature on the KG object.
            // ReadQianZhangInfo ignores xh and writes no field.
            script.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn =  $$('KG').ReadSignature(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Takes the first six characters of info item 12, prefixes '20' and inserts dashes. A
            // value starting 'YYMMDD' becomes '20YY-MM-DD', which goes into the YXQ field.
            script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ XINANinit('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); $$('[PID]YXQ').value=ret2; return ret2;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return  $$('KG').ReadSignature(); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // In JavaScript 0 == '' is true, so the arguments 0,0 fail the != '' tests in
            // XINANinit and leave ks_alg and ks_path unchanged. The input goes into the OrgData
            // field and the signature goes into DS.
            script.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ XINANinit('XACA',0,0); var rtn = SignDataByP7(OrgData, 0);$$('[PID]OrgData').value=OrgData;$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // VerifyData ignores OrgData and SingCerInfo. It returns true only when
            // VerifySignDataByP7 on SinInfo yields 0.
            script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ XINANinit('XACA','',''); return VerifySignDataByP7(SinInfo)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypt makes an envelope for the certificate returned by GetCert(1).
            script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ XINANinit('XACA','','');var bstrBase64Cert = GetCert(1); return $$('TCSafeTool').KS_MakeEnvelope(OrgData, bstrBase64Cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Decrypt alerts and returns '' when the envelope opens to an empty string.
            script.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var jiedata = $$('TCSafeTool').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            // Bfjg returns info item 20 of the certificate from GetCert(2) and writes no field.
            script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ XINANinit('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // If iWebOA's CheckUserPin returns 2, that value is returned as is. If it returns 1,
            // KS_CheckPIN runs but 1 is returned regardless of its result. For any other value,
            // the method returns 1 when KS_CheckPIN gives 0 and 0 otherwise.
            script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var ret=$$('iWebOA').CheckUserPin(21, pwd, '');if(ret == 2) return ret; else if(ret==1){ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_CheckPIN(pwd);return ret; }else{ $$('TCSafeTool').KS_SetProv('XACA', 0,'');var temp = $$('TCSafeTool').KS_CheckPIN(pwd);if(temp == 0){return 1;}else{return 0;} }}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            // Builds one entry per seal as '<n>-<name>@@@<data>', numbering from 1 and joining
            // entries with '|||'. An xh of -1 takes every seal, and any other value takes only
            // that index. The final substring drops the trailing '|||'. A result of ten characters
            // or fewer, including none, gives ''. The loop runs only when LoadSignature(true)
            // returns a falsy value.
            script.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

            // Passes the embedded tick value as the random code and the area code as the system id
            // to TYlogin.
            script.AppendLine("EpCaObj.prototype.TYSignData = function (areacode) { try{ var random='" + rnd + "';var ret = TYlogin(areacode, random.toString());return ret; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Sets signtype to 'pksc7' and returns the KS_SysLoginGenCode result unchanged, with
            // no error alert.
            script.AppendLine("function TYlogin(systemId, randomCode) {var result = \"\";XINANinit(\"XACA\", \"\", \"\");$$('TCSafeTool').KS_SetParam(\"signtype\", \"pksc7\");var results = $$('TCSafeTool').KS_SysLoginGenCode(systemId, randomCode);result=results;return result; }");

            return script;
        }
        /// <summary>
        /// Emits two zero-size object tags whose ids, TCSafeTool and KG, are the names the
        /// EpClientJS script looks up, so renaming either breaks those calls.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            script.AppendLine("<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B6A' height='0' width='0' id='TCSafeTool'></object>");
            script.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG' ></object>");
            return script;
        }
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            // An ApplicationPath of '/' gives '/', and '/app' gives '/app/', so script paths get
            // exactly one separator. Outside a web request HttpContext.Current is null and this
            // line throws NullReferenceException.
            string appPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            script.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/secCtrl.js\"></script>");
            script.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/base64.js\"></script>");
            script.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/xjl.js\"></script>");
            script.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/jquery-1.5.1.min.js\"></script>");

            return script;
        }

    }
}
