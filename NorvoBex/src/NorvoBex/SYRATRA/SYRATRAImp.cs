/*
 * Generates the page script and object tags for a certificate client, and also uses an AxSZCAPKIA
 * control from .NET to check a PIN and read the key's serial number. EpClientJS adds methods to
 * EpCaObj.prototype that look up the object with id SZCAOcx, and SZCASealOcx for seal data.
 * EpClientObj emits object tags with those same ids, so both outputs must end up on one page. Most
 * generated methods that read or use a certificate first set a filter string, 'sc;…' for the
 * signing certificate or 'ec;…' for the encryption one. They then select the key store and return
 * an empty string when that fails. CheckUserPin and GetDeviceNum repeat the PIN and serial-number
 * steps on the .NET side, log any exception and return a fallback value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using AXSZCAPKIALib;
using System.Diagnostics;
using System.ComponentModel;

namespace NorvoBex.SYRATRA
{
    //gdmzca三代客户端
    class SYRATRAImp : NorvoBex.SZCA.SZCAImp
    {
        /// <summary>
        /// Fixed type code for this implementation, overriding the inherited one.
        /// </summary>
        public override int CAType()
        {
            return 106;
        }

        /// <summary>
        /// Builds the script one AppendLine per statement. UseCustomLayOut picks between two
        /// variants that define the same prototype methods. The other variant also copies read
        /// values into page fields whose ids start with the literal text '[PID]'.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbJS = new StringBuilder();
            // In this variant the methods only return their values to the script caller and write
            // no page fields.
            if (UseCustomLayOut) {
                // Use is a page-level flag read by IsUse: the CSP name is set on SZCAOcx only by
                // the first call through IsUse, and later calls skip it. DeviceNum in this variant
                // checks Use itself but never sets it.
                sbJS.AppendLine("var Use = 0;");
                sbJS.AppendLine("function IsUse(){if(Use==0){$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');Use =1;} };");
                //客户端内核库多个CA集成解决办法：每次调用客户端自动调用初始化内核参数

                sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function(){ IsUse();return  $$('SZCAOcx').AxInit();}");
                //签名证书SN-2.1.2.1
                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if(flag) return $$('SZCAOcx').AxGetCertInfo('SN'); else return '';}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //签名证书主体（CN）2.1.2.3
                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag){var subject = $$('SZCAOcx').AxGetCertInfo('DN');var items = subject.split(','); for (var i = 0; i < items.length ; i++) {if (items[i].indexOf('CN=') > -1) { CN = items[i].split('=')[1]; return CN;}} return '';}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //签名证书（公钥）2.1.2.1
                sbJS.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); if (flag) return $$('SZCAOcx').AxGetCertData();else return '';}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                //加密证书（公钥）2.1.1.8
                sbJS.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) return $$('SZCAOcx').AxGetCertData(); else return '';}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //设备唯一标识符2.1.2.2
                sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ if(Use ==0) $$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0'); return $$('SZCAOcx').AxGetKeySeriesNumber();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //使用者密钥标识符2.1.2.4
                sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //电子印章信息2.1.4.11
                sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return $$('SZCASealOcx').SZCA_GetSealDataFromKey();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //有效期2.1.4.3
                sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) return $$('SZCAOcx').AxGetCertInfo('TIMEE'); else return '';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //读取指定印章数据
                sbJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                //数据签名2.1.1.4
                sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ var signedData = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); if (flag){$$('SZCAOcx').AxSetDetach(true); signedData = $$('SZCAOcx').AxSign(OrgData); } return signedData; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //数据验签2.1.1.6
                sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var result = false; var data = $$('SZCAOcx').AxVerifyDetach(SinInfo,OrgData);if (data != '') return true; else return result;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                //文件签名2.1.2.5
                sbJS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try { var result = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { var hashed = $$('SZCAOcx').AxGetHashEx(FilePath);$$('SZCAOcx').AxSetDetach(true); result = $$('SZCAOcx').AxSign(hashed);} return result;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //文件验签2.1.2.6
                sbJS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try { var result = false; var hashed = $$('SZCAOcx').AxGetHashEx(FilePath);var data = $$('SZCAOcx').AxVerifyDetach(SignInfo, hashed);if (data != '') result = true; return result;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                //数据加密2.1.1.1
                sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1(); if (flag) result = $$('SZCAOcx').AxEnvelopP1(OrgData);return result;} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                //数据解密2.1.1.2
                sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1();if (flag) result =  $$('SZCAOcx').AxDecodeP1(JiaMiData);return result;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                //2.1.2.11证书颁发者
                sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () { var DN = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { DN = $$('SZCAOcx').AxGetCertInfo('DN'); } return DN;}");
                // This CheckPin calls AxInit and AxSetCSP directly instead of IsUse, so the CSP is
                // set on every check and Use is left unchanged. An AxLoginKey result of 0 becomes
                // 1, and any other value becomes 0.
                sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { $$('SZCAOcx').AxInit(); $$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0'); var rtn=$$('SZCAOcx').AxLoginKey(pwd);if(rtn==0) return 1; else return 0; }");

            } else {
                    // Same methods as the other branch, but the read methods and SignData write
                    // their results into the page elements named '[PID]SN', '[PID]CN', '[PID]DS'
                    // and so on. DeviceNum goes through IsUse, and CheckPin rejects an empty PIN.
                    sbJS.AppendLine("var Use = 0;");
                sbJS.AppendLine("function IsUse(){if(Use==0){$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');Use =1;} };");
                //客户端内核库多个CA集成解决办法：每次调用客户端自动调用初始化内核参数

                sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function(){IsUse();return  $$('SZCAOcx').AxInit();}");
                //签名证书SN-2.1.2.1
                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn ='';if(flag) rtn= $$('SZCAOcx').AxGetCertInfo('SN'); else rtn= ''; $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //签名证书主体（CN）2.1.2.3
                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag){var subject = $$('SZCAOcx').AxGetCertInfo('DN');var items = subject.split(','); var rtn1=''; for (var i = 0; i < items.length ; i++) {if (items[i].indexOf('CN=') > -1) { CN = items[i].split('=')[1]; rtn1 = CN; $$('[PID]CN').value=rtn1; return rtn1; }} rtn1= '';$$('[PID]CN').value=rtn1; return rtn1;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //签名证书（公钥）2.1.2.1
                sbJS.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn2 =''; if (flag) rtn2= $$('SZCAOcx').AxGetCertData();else rtn2= ''; $$('[PID]PublicKey').value=rtn2; return rtn2;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                //加密证书（公钥）2.1.1.8
                sbJS.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn3 ='';if (flag) rtn3= $$('SZCAOcx').AxGetCertData(); else rtn3= '';$$('[PID]EPublicKey').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //设备唯一标识符2.1.2.2
                sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn4 ='';IsUse();rtn4=  $$('SZCAOcx').AxGetKeySeriesNumber(); $$('[PID]DeviceNum').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //使用者密钥标识符2.1.2.4
                sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn5 = '';$$('[PID]CK').value=rtn5; return rtn5;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //电子印章信息2.1.4.11
                sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn6 = $$('SZCASealOcx').SZCA_GetSealDataFromKey(); $$('[PID]QZ').value=rtn6; return rtn6;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //有效期2.1.4.3
                sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn7='';if (flag) rtn7= $$('SZCAOcx').AxGetCertInfo('TIMEE'); else rtn7= '';$$('[PID]YXQ').value=rtn7; return rtn7;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //读取指定印章数据
                sbJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                //数据签名2.1.1.4
                sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ $$('[PID]OrgData').value=OrgData; var signedData = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); var rtn8='';if (flag){$$('SZCAOcx').AxSetDetach(true); signedData = $$('SZCAOcx').AxSign(OrgData);} rtn8 =  signedData;$$('[PID]DS').value=rtn8; return rtn8; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //数据验签2.1.1.6
                sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var result = false; var data = $$('SZCAOcx').AxVerifyDetach(SinInfo,OrgData);if (data != '') return true; else return result;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                //文件签名2.1.2.5
                sbJS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try { var result = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { var hashed = $$('SZCAOcx').AxGetHashEx(FilePath);$$('SZCAOcx').AxSetDetach(true); result = $$('SZCAOcx').AxSign(hashed);} return result;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //文件验签2.1.2.6
                sbJS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try { var result = false; var hashed = $$('SZCAOcx').AxGetHashEx(FilePath);var data = $$('SZCAOcx').AxVerifyDetach(SignInfo, hashed);if (data != '') result = true; return result;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                //数据加密2.1.1.1
                sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1(); if (flag) result = $$('SZCAOcx').AxEnvelopP1(OrgData);return result;} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                //数据解密2.1.1.2
                sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1();if (flag) result =  $$('SZCAOcx').AxDecodeP1(JiaMiData);return result;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                //2.1.2.11证书颁发者
                sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () { var DN = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { DN = $$('SZCAOcx').AxGetCertInfo('DN'); } return DN;}");
                // An empty PIN returns 2 before the control is touched, e.g. CheckPin('') gives 2.
                // Otherwise AxInit runs first and IsUse then sets the CSP only once per page. An
                // AxLoginKey result of 0 maps to 1, and anything else maps to 0.
                sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd=='') return 2;$$('SZCAOcx').AxInit(); IsUse(); var rtn=$$('SZCAOcx').AxLoginKey(pwd);if(rtn==0) return 1; else return 0; }");

            }
            return sbJS;
        }

        /// <summary>
        /// Emits two zero-size object tags. Their ids SZCAOcx and SZCASealOcx are the ones every $$
        /// lookup in EpClientJS uses, so renaming one means changing both methods.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbObj = new StringBuilder();
            //集成版本CA
            sbObj.AppendLine("<object classid='CLSID:31D9C2D1-3BEC-4B25-87D6-16F6C3D75DE6' height='0' width='0' id='SZCAOcx' ></object>");
            // In the generated script only QianZhangInfo calls this second control.
            sbObj.AppendLine("<object classid='CLSID:27DD22AC-F026-49FB-8733-AABB4DA82B8C' height='0' width='0' id='SZCASealOcx' ></object>");
            return sbObj;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        //js4js方式获取数据
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // No JS4JS script is produced for this implementation; callers get an empty builder.
            StringBuilder js = new StringBuilder();

            return js;
        }

        /// <summary>
        /// 证书状态2证书对话框：传2
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed value "2", the certificate-dialog setting named in the summary.
            return "2";
        }

        /// <summary>
        /// 在此方法有效
        ///         0：错误
        ///         1：成功
        ///         2：CA锁未插入或驱动未安装
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            AxSZCAPKIA axsza = null;
            try
            {
                // The ActiveX wrapper is initialised between BeginInit and EndInit while it is
                // added to a new Form that is never shown, giving it a container before any Ax
                // method is called.
                axsza = new AxSZCAPKIA();
                ((ISupportInitialize)(axsza)).BeginInit();
                Form f = new Form();
                f.Controls.Add(axsza);
                ((ISupportInitialize)(axsza)).EndInit();

                // Same order as the generated CheckPin script: initialise, set the CSP name, then
                // log in with the PIN.
                axsza.AxInit();
                axsza.AxSetCSP("EnterSafe ePass3003 CSP For SZCA v1.0");

                // An AxLoginKey result of 0 becomes 1, meaning success. Any other value becomes 0,
                // meaning a wrong PIN. The value 2 comes only from the catch block.
                int res1 = axsza.AxLoginKey(strPwd);

                if (res1 == 0)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Any exception from creating, hosting or calling the control is logged with its
                // stack trace and reported as 2, the code the summary lists for a missing key or
                // driver.
                WriteLog(CABase.LogLevel.Error, "GDMZCA驱动密码校验失败：" + ex.Message + Environment.NewLine
                                                  + "GDNCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
            }
        }

        //签名自检数据
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed self-test values: the original data, a Base64 certificate and a Base64
            // signature value, keyed by literal Chinese labels. The three are meant to be used as
            // a set, so changing one without the others breaks the self-test pairing.
            Dictionary<string, string> ht = new Dictionary<string, string>();
            ht.Add("数据原文", "MQ==");
            ht.Add("数据公钥",
                   "MIIE0jCCBDugAwIBAgIIJCY8QMN5TaYwDQYJKoZIhvcNAQEFBQAwezELMAkGA1UEBhMCQ04xEjAQBgNVBAgTCUd1YW5nZG9uZzERMA8GA1UEBxMIU2hlbnpoZW4xJzAlBgNVBAoTHlNoZW5aaGVuIENlcnRpZmljYXRlIEF1dGhvcml0eTENMAsGA1UECxMEc3pjYTENMAsGA1UEAxMEU1pDQTAeFw0xNTA0MDkwNjU1MDNaFw0xNjA0MDgwNjU1MDNaMIGHMQswCQYDVQQGEwJDTjESMBAGA1UECAwJ6LS15bee55yBMRIwEAYDVQQHDAnotLXpmLPluIIxHzAdBgNVBAoMFua1i+aVsOeUqOaKleagh+WNleS9jUMxCzAJBgNVBAsTAlRSMREwDwYDVQQLEwg2MTAxMTItMjEPMA0GA1UEAwwG5byg5LqUMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDMlLpTJZQ1+s/yY+a5B99M5qtT+2EnlBCFnRcTbSkjiknuj0aVqRMueoyA+9hhKmgo5gG+X0c7VHMME+YHkh+AAZzTT6T/vYH/t1XahrMjVfUG8YWjjp/59h5wzVDu8doZbitsCAXRO8kGSv3Nxz+IgD9EdK59kMV3vmelUvkzawIDAQABo4ICUDCCAkwwFgYIKlYLB4PM6gwECgwINjEwMTEyLTIwFAYIKlYLB4PM6gUECAwGR0FKSlpYMCYGCCpWCweDzOoEBBoMGE1qSXdNVEExTVRrMk9EQTNNak00TmpJeTAPBggqVgsHg8zqAwQDDAFSMA8GCCpWCweDzOoCBAMMAVAwCwYDVR0PBAQDAgbAMCAGA1UdDgEB/wQWBBQfnZAYtrxkha6i9q9moP7pywvqnDAiBgNVHSMBAf8EGDAWgBSlBTtINmJynpU8CEr2Qafw4Os+0jCB1QYDVR0gBIHNMIHKMDIGBFUdIAAwKjAoBggrBgEFBQcCARYcaHR0cDovLzE5Mi4xNjguOS4xNDkvY3BzLmh0bTBJBgpggRyCUwEBAQIBMDswOQYIKwYBBQUHAgEWLWh0dHA6Ly93d3cuc3pjYS5jb20uY24vZG93bmZpbGUvY3BzL3lnY3BzLnBkZjBJBgpggRyCUwEBAgIBMDswOQYIKwYBBQUHAgEWLWh0dHA6Ly93d3cuc3pjYS5jb20uY24vZG93bmZpbGUvY3BzL3lnY3BzLnBkZjCBpgYDVR0fBIGeMIGbMHGgb6BthmtsZGFwOi8vc3pjYS5keW5kbnMub3JnL2NuPWNybDkzLE9VPUNSTCxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDAmoCSgIoYgaHR0cDovL3N6Y2EuZHluZG5zLm9yZy9jcmw5My5jcmwwDQYJKoZIhvcNAQEFBQADgYEAD2IO1nd/1UYc19VGOXnljjupBOm+Z5ejk//JFnxUH1ZaIP700k//J6NbNKdPCk5ReQfq3uNhsL4k/97eMB/91UeReYEz6HCeFPZ3E69XSC1Lwq6YWMfzeETc5uFAETqlc7oGoZoaP3AKuRaGgMjjzzQigDvbosEDvKpBtLn6KhQ=");
            ht.Add("数据签名值",
                   "MIIGPAYJKoZIhvcNAQcCoIIGLTCCBikCAQExCzAJBgUrDgMCGgUAMAsGCSqGSIb3DQEHAaCCBNYwggTSMIIEO6ADAgECAggkJjxAw3lNpjANBgkqhkiG9w0BAQUFADB7MQswCQYDVQQGEwJDTjESMBAGA1UECBMJR3Vhbmdkb25nMREwDwYDVQQHEwhTaGVuemhlbjEnMCUGA1UEChMeU2hlblpoZW4gQ2VydGlmaWNhdGUgQXV0aG9yaXR5MQ0wCwYDVQQLEwRzemNhMQ0wCwYDVQQDEwRTWkNBMB4XDTE1MDQwOTA2NTUwM1oXDTE2MDQwODA2NTUwM1owgYcxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnotLXlt57nnIExEjAQBgNVBAcMCei0temYs+W4gjEfMB0GA1UECgwW5rWL5pWw55So5oqV5qCH5Y2V5L2NQzELMAkGA1UECxMCVFIxETAPBgNVBAsTCDYxMDExMi0yMQ8wDQYDVQQDDAblvKDkupQwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAMyUulMllDX6z/Jj5rkH30zmq1P7YSeUEIWdFxNtKSOKSe6PRpWpEy56jID72GEqaCjmAb5fRztUcwwT5geSH4ABnNNPpP+9gf+3VdqGsyNV9QbxhaOOn/n2HnDNUO7x2hluK2wIBdE7yQZK/c3HP4iAP0R0rn2QxXe+Z6VS+TNrAgMBAAGjggJQMIICTDAWBggqVgsHg8zqDAQKDAg2MTAxMTItMjAUBggqVgsHg8zqBQQIDAZHQUpKWlgwJgYIKlYLB4PM6gQEGgwYTWpJd01UQTFNVGsyT0RBM01qTTROakl5MA8GCCpWCweDzOoDBAMMAVIwDwYIKlYLB4PM6gIEAwwBUDALBgNVHQ8EBAMCBsAwIAYDVR0OAQH/BBYEFB+dkBi2vGSFrqL2r2ag/unLC+qcMCIGA1UdIwEB/wQYMBaAFKUFO0g2YnKelTwISvZBp/Dg6z7SMIHVBgNVHSAEgc0wgcowMgYEVR0gADAqMCgGCCsGAQUFBwIBFhxodHRwOi8vMTkyLjE2OC45LjE0OS9jcHMuaHRtMEkGCmCBHIJTAQEBAgEwOzA5BggrBgEFBQcCARYtaHR0cDovL3d3dy5zemNhLmNvbS5jbi9kb3duZmlsZS9jcHMveWdjcHMucGRmMEkGCmCBHIJTAQECAgEwOzA5BggrBgEFBQcCARYtaHR0cDovL3d3dy5zemNhLmNvbS5jbi9kb3duZmlsZS9jcHMveWdjcHMucGRmMIGmBgNVHR8EgZ4wgZswcaBvoG2Ga2xkYXA6Ly9zemNhLmR5bmRucy5vcmcvY249Y3JsOTMsT1U9Q1JMLEM9Q04/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MCagJKAihiBodHRwOi8vc3pjYS5keW5kbnMub3JnL2NybDkzLmNybDANBgkqhkiG9w0BAQUFAAOBgQAPYg7Wd3/VRhzX1UY5eeWOO6kE6b5nl6OT/8kWfFQfVlog/vTST/8no1s0p08KTlF5B+re42GwviT/3t4wH/3VR5F5gTPocJ4U9ncTr1dILUvCrphYx/N4RNzm4UAROqVzugahmho/cAq5FoaAyOPPNCKAO9uiwQO8qkG0ufoqFDGCAS4wggEqAgEBMIGHMHsxCzAJBgNVBAYTAkNOMRIwEAYDVQQIEwlHdWFuZ2RvbmcxETAPBgNVBAcTCFNoZW56aGVuMScwJQYDVQQKEx5TaGVuWmhlbiBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAsTBHN6Y2ExDTALBgNVBAMTBFNaQ0ECCCQmPEDDeU2mMAkGBSsOAwIaBQAwDQYJKoZIhvcNAQEBBQAEgYAaZ3glEnc2BDtKejzw6QZKZGHeNe7MePub/EUxXIINp/KUg/l5nHpzHNJLuGyB3VHgILkaQOBOQlnHZSKkfZbAkmUZWnFnfRe5q/HLWkVjRF/DAJU1VnriZ5U5bNEUuChnhxjgUaxBfhptBslcicvvXlp8De98LQm54Mi0Dt801A==");
            return ht;
        }

        /// <summary>
        /// 获取设备唯一标识
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            AxSZCAPKIA axsza = null;
            try
            {
                // Hosted the same way as in CheckUserPin, inside a new Form, before any Ax call.
                axsza = new AxSZCAPKIA();
                ((ISupportInitialize)(axsza)).BeginInit();
                Form f = new Form();
                f.Controls.Add(axsza);
                ((ISupportInitialize)(axsza)).EndInit();

                // Only the CSP name is set here; unlike CheckUserPin, AxInit is not called before
                // the serial number is read.
                axsza.AxSetCSP("EnterSafe ePass3003 CSP For SZCA v1.0");
                // The serial number is converted to a string and the control is disposed before
                // the result is returned.
                string retDeviceNum = axsza.AxGetKeySeriesNumber().ToString();
                axsza.Dispose();

                if (retDeviceNum == null)
                {
                    retDeviceNum = "";
                }
                return retDeviceNum;
            }
            catch (Exception ex)
            {
                // On any exception the error and stack trace are logged and an empty string is
                // returned as the device number.
                WriteLog(CABase.LogLevel.Error, "GDMZCA获取介质号异常：" + ex.Message + Environment.NewLine
                                                  + "GDNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns false, so no root check is requested for this implementation.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }
    }
}
