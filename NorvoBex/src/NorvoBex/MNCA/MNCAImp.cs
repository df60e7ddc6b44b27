/*
 * Overrides SZCA.SZCAImp to supply the browser-side pieces of a certificate-key integration.
 * EpClientObj emits hidden object tags, and EpClientJS emits script that attaches methods to
 * EpCaObj.prototype; each method calls into the control whose id is 'SZCAOcx'. The page therefore
 * needs both outputs, and the object tags must be loaded before any generated method runs.
 * UseCustomLayOut picks one of two script variants: the first only returns values, and the second
 * also copies most results into page fields whose ids begin with the literal text [PID].
 * T_SignInfo returns fixed Base64 strings.
 */
using System.Collections.Generic;
using System.Text;

namespace NorvoBex.MNCA
{
    /// <summary>
    /// 继承深圳CA
    /// </summary>
    class MNCAImp : SZCA.SZCAImp
    {
        /// <summary>
        /// Returns a fixed type code in place of the value SZCA.SZCAImp would give.
        /// </summary>
        public override int CAType() { return 100; }

        /// <summary>
        /// 土司JS方法，提供给前台调用
        /// 如果UseCustomLayOut为true，须与ASPX中<object id="">前缀对应
        /// 如果UseCustomLayOut为false，则用默认的[PID](与项目组ASPX页面保持一致)
        /// </summary>
        /// <returns>前台JSStringBuilder</returns>
        public override StringBuilder EpClientJS()
        {
            // Each AppendLine puts one complete script statement on its own line, so the emitted
            // text can be inserted into the page as a whole.
            StringBuilder sbFrontEndJS = new StringBuilder();

            // UseCustomLayOut is inherited. Both branches define the same set of function names,
            // so page code calling EpCaObj works with either branch. Only the true branch leaves
            // page fields untouched.
            if (UseCustomLayOut)
            {
                // Use is a page-level flag. IsUse sets the CSP on the control the first time it is
                // called and then sets Use to 1, so later calls skip that step.
                sbFrontEndJS.AppendLine("var Use = 0;");
                sbFrontEndJS.AppendLine("function IsUse(){if(Use==0){$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');Use =1;} };");
                // InitClientCert calls IsUse before AxInit, so the CSP is already chosen when
                // initialization runs. Any exception is turned into a ThrowEx message instead of
                // being passed to the caller.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ IsUse();return  $$('SZCAOcx').AxInit(); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Every certificate read first sets a filter and then calls AxSetKeyStore. When
                // that returns false, the function returns '' instead of reading from the control.
                // The 'sc' filter is used by the signing-related functions, and the 'ec' filter by
                // EncCert, Encrypt and Decrypt.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if(flag) return $$('SZCAOcx').AxGetCertInfo('SN'); else return '';}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // The DN is split on commas, and the first item containing 'CN=' supplies the text
                // between its first and second '='. For example, 'C=CN, CN=Alice' gives items[1] '
                // CN=Alice' and returns 'Alice'. When the key store cannot be selected, there is
                // no return statement and the function yields undefined.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag){var subject = $$('SZCAOcx').AxGetCertInfo('DN');var items = subject.split(','); for (var i = 0; i < items.length ; i++) {if (items[i].indexOf('CN=') > -1) { CN = items[i].split('=')[1]; return CN;}} return '';}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbFrontEndJS.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); if (flag) return $$('SZCAOcx').AxGetCertData();else return '';}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbFrontEndJS.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) return $$('SZCAOcx').AxGetCertData(); else return '';}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // This DeviceNum reads the Use flag but never sets it. It therefore sets the CSP
                // on every call until IsUse has run.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ if(Use ==0) $$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0'); return $$('SZCAOcx').AxGetKeySeriesNumber();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // CertSubjectKeyID, QianZhangInfo and ReadQianZhangInfo each return '' without
                // touching the control.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sbFrontEndJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Reads the 'TIMEE' field of the signing certificate, using the same filter and
                // key-store steps as ClientSignCertSN.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) return $$('SZCAOcx').AxGetCertInfo('TIMEE'); else return '';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sbFrontEndJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // AxSetDetach(true) is called before AxSign. Its placement matters because
                // VerifyData checks signatures with AxVerifyDetach and is passed the original data
                // separately.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ var signedData = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); if (flag){$$('SZCAOcx').AxSetDetach(true); signedData = $$('SZCAOcx').AxSign(OrgData); } return signedData; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // VerifyData sets no filter or key store. It returns true only when AxVerifyDetach
                // gives a non-empty string; otherwise it returns false.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var result = false; var data = $$('SZCAOcx').AxVerifyDetach(SinInfo,OrgData);if (data != '') return true; else return result;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Encrypt and Decrypt use the P1 variants of the filter, key-store and envelope
                // calls, each with the 'ec' filter. When no key store is selected, each returns
                // ''.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1(); if (flag) result = $$('SZCAOcx').AxEnvelopP1(OrgData);return result;} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Unlike the other handlers, this message appends ex.description, so the text
                // reported by the control reaches the user.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1();if (flag) result =  $$('SZCAOcx').AxDecodeP1(JiaMiData);return result;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                // Returns the whole DN string as read, without parsing, or '' when the key store
                // cannot be selected.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var DN = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { DN = $$('SZCAOcx').AxGetCertInfo('DN'); } return DN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // CheckPin re-initializes the control and sets the CSP before AxLoginKey, without
                // consulting or changing Use. A login result of 0 maps to 1, and any other result
                // maps to 0.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ $$('SZCAOcx').AxInit(); $$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0'); var rtn=$$('SZCAOcx').AxLoginKey(pwd);if(rtn==0) return 1; else return 0; }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                // From here on, the functions also write their results into page elements named
                // '[PID]' plus a suffix (SN, CN, PublicKey, EPublicKey, DeviceNum, CK, QZ, YXQ,
                // OrgData, DS). This method appends [PID] literally and does not substitute it.
                sbFrontEndJS.AppendLine("var Use = 0;");
                sbFrontEndJS.AppendLine("function IsUse(){if(Use==0){$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');Use =1;} };");
                sbFrontEndJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ IsUse();return  $$('SZCAOcx').AxInit(); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // The result is written to [PID]SN before being returned, so the field is set to
                // '' when the key store cannot be selected.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn ='';if(flag) rtn= $$('SZCAOcx').AxGetCertInfo('SN'); else rtn= ''; $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // When no item contains 'CN=', '' is written to [PID]CN. When the key store cannot
                // be selected, no field is written and undefined is returned.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag){var subject = $$('SZCAOcx').AxGetCertInfo('DN');var items = subject.split(','); var rtn1=''; for (var i = 0; i < items.length ; i++) {if (items[i].indexOf('CN=') > -1) { CN = items[i].split('=')[1]; rtn1 = CN; $$('[PID]CN').value=rtn1; return rtn1; }} rtn1= '';$$('[PID]CN').value=rtn1; return rtn1;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                // The signing certificate data goes to [PID]PublicKey, and EncCert on the next
                // line writes the encryption certificate to [PID]EPublicKey.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn2 =''; if (flag) rtn2= $$('SZCAOcx').AxGetCertData();else rtn2= ''; $$('[PID]PublicKey').value=rtn2; return rtn2;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbFrontEndJS.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn3 ='';if (flag) rtn3= $$('SZCAOcx').AxGetCertData(); else rtn3= '';$$('[PID]EPublicKey').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // In this branch, DeviceNum sets the CSP on every call, regardless of Use.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn4 ='';$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');rtn4=  $$('SZCAOcx').AxGetKeySeriesNumber(); $$('[PID]DeviceNum').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // CertSubjectKeyID and QianZhangInfo clear [PID]CK and [PID]QZ to '' and return
                // ''.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn5 = '';$$('[PID]CK').value=rtn5; return rtn5;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sbFrontEndJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn6 = '';$$('[PID]QZ').value=rtn6; return rtn6;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // The 'TIMEE' value is written to [PID]YXQ, or '' when the key store cannot be
                // selected.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn7='';if (flag) rtn7= $$('SZCAOcx').AxGetCertInfo('TIMEE'); else rtn7= '';$$('[PID]YXQ').value=rtn7; return rtn7;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sbFrontEndJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The input is copied to [PID]OrgData before signing starts, so that field is
                // filled even when signing fails. [PID]DS receives the signature, or '' when the
                // key store cannot be selected.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ $$('[PID]OrgData').value=OrgData; var signedData = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); var rtn8='';if (flag){$$('SZCAOcx').AxSetDetach(true); signedData = $$('SZCAOcx').AxSign(OrgData);} rtn8 =  signedData;$$('[PID]DS').value=rtn8; return rtn8; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // VerifyData, Encrypt, Decrypt, Bfjg and CheckPin are the same as in the custom
                // branch and write no page fields.
                sbFrontEndJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var result = false; var data = $$('SZCAOcx').AxVerifyDetach(SinInfo,OrgData);if (data != '') return true; else return result;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sbFrontEndJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1(); if (flag) result = $$('SZCAOcx').AxEnvelopP1(OrgData);return result;} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sbFrontEndJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1();if (flag) result =  $$('SZCAOcx').AxDecodeP1(JiaMiData);return result;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sbFrontEndJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var DN = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { DN = $$('SZCAOcx').AxGetCertInfo('DN'); } return DN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sbFrontEndJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ $$('SZCAOcx').AxInit(); $$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0'); var rtn=$$('SZCAOcx').AxLoginKey(pwd);if(rtn==0) return 1; else return 0; }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }


            // Returns the builder itself, not its text.
            return sbFrontEndJS;
        }

        /// <summary>
        /// 土司控件，提供给前台使用
        /// </summary>
        /// <returns>土司控件StringBuilder</returns>
        public override StringBuilder EpClientObj()
        {
            // The tags are zero-sized, so the controls load without taking up room on the page.
            StringBuilder sbClientObj = new StringBuilder();
            // The id 'SZCAOcx' is the name that every $$ lookup in EpClientJS resolves. Changing
            // it here means changing every one of those script strings as well.
            sbClientObj.AppendLine("<object classid='CLSID:31D9C2D1-3BEC-4B25-87D6-16F6C3D75DE6' height='0' width='0' id='SZCAOcx' ></object>");
            sbClientObj.AppendLine("<object classid='CLSID:27DD22AC-F026-49FB-8733-AABB4DA82B8C' height='0' width='0' id='SZCASealOcx' ></object>");
            return sbClientObj;
        }

        /// <summary>
        /// 控件AXD名称：空
        /// </summary>
        /// <returns>AXD名称</returns>
        public override string EpClientAxdName() { return ""; }

        /// <summary>
        /// 提供给新政务门户使用的JS脚本：空
        /// </summary>
        /// <returns>控件JS文件流。该字符串被写入到JS文件：控件ID.js</returns>
        public override StringBuilder EpClientJS4JS() { return new StringBuilder(); }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType() { return "2"; }

        /// <summary>
        /// 没有个人密码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns>该方法总是返回2</returns>
        public override int CheckUserPin(string strPwd) { return 2; }

        /// <summary>
        /// Builds a new dictionary on each call, so a caller that edits the result does not affect
        /// later calls. Every value is stored as Base64 text; nothing here parses or checks it.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A collection initializer calls Add for each pair, so a repeated key would throw
            // ArgumentException when the dictionary is built. Any new entry needs its own key.
            return new Dictionary<string, string>
            {{"数据原文","MQ==" },
            //数据原文：1
                
                {"数据公钥","MIIEujCCBCOgAwIBAgIILCy+B/IcaJ4wDQYJKoZIhvcNAQEFBQAwezELMAkGA1UEBhMCQ04xEjAQBgNVBAgTCUd1YW5nZG9uZzERMA8GA1UEBxMIU2hlbnpoZW4xJzAlBgNVBAoTHlNoZW5aaGVuIENlcnRpZmljYXRlIEF1dGhvcml0eTENMAsGA1UECxMEc3pjYTENMAsGA1UEAxMEU1pDQTAeFw0xNzEwMTIwNzExMTdaFw0yMDEwMTEwNzExMTdaMIGWMQswCQYDVQQGEwJDTjESMBAGA1UECAwJ6LS15bee55yBMRIwEAYDVQQHDAnotLXpmLPluIIxHzAdBgNVBAoMFua1i+aVsOeUqOaKleagh+WNleS9jUQxCjAIBgNVBAsTAVQxETAPBgNVBAsTCDUzMDEwMS00MR8wHQYDVQQDDBbmtYvmlbDnlKjmipXmoIfljZXkvY1EMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC3cSIfAgIzR9G7pIyv897C4vW2uZKx+Dua9SL8/3l+XD7RDJQ9Fl4Y5OJt9k3HjumSye7W4w/7Rx+kKa+AyI3qUEsi1z0zk83ADi0gw0RHfH25hhLfbgiL+/wsy9oGumzMixREP0Hj5hY02U1lEe6IPnQ+Ku1qfL9QqjvJpTKazQIDAQABo4ICKTCCAiUwFgYIKlYLB4PM6gwECgwINTMwMTAxLTQwFAYIKlYLB4PM6gUECAwGR0FKSlpYMA8GCCpWCweDzOoDBAMMAVQwDwYIKlYLB4PM6gIEAwwBRTALBgNVHQ8EBAMCBsAwIAYDVR0OAQH/BBYEFOLSHYWAVWlsLgPtNEqBnStRe0NBMCIGA1UdIwEB/wQYMBaAFKUFO0g2YnKelTwISvZBp/Dg6z7SMIHVBgNVHSAEgc0wgcowMgYEVR0gADAqMCgGCCsGAQUFBwIBFhxodHRwOi8vMTkyLjE2OC45LjE0OS9jcHMuaHRtMEkGCmCBHIJTAQEBAgEwOzA5BggrBgEFBQcCARYtaHR0cDovL3d3dy5zemNhLmNvbS5jbi9kb3duZmlsZS9jcHMveWdjcHMucGRmMEkGCmCBHIJTAQECAgEwOzA5BggrBgEFBQcCARYtaHR0cDovL3d3dy5zemNhLmNvbS5jbi9kb3duZmlsZS9jcHMveWdjcHMucGRmMIGnBgNVHR8EgZ8wgZwwcqBwoG6GbGxkYXA6Ly9zemNhLmR5bmRucy5vcmcvY249Y3JsMTQ1LE9VPUNSTCxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDAmoCSgIoYgaHR0cDovLzE5Mi4xNjguMTAwLjIxL2NybDE0NS5jcmwwDQYJKoZIhvcNAQEFBQADgYEABkeXa5zbp4V6JfvWaz//CUGch5mj7GUf8nhdKsufP5y8etNF8v/uxDpKE0gMfrxzyYojfl84Q2CWdbPXeVt0vQQbrvDzNZS/iAsZWOgt6t4Xhm5//hZPpoHHNPxFK3URbGDv5y9RN/2BhKWI5jJw2NhqILlsIcK1FLuHjtjNqlM="},
            //公钥证书
            {
            "数据签名值","MIIGJAYJKoZIhvcNAQcCoIIGFTCCBhECAQExCzAJBgUrDgMCGgUAMAsGCSqGSIb3DQEHAaCCBL4wggS6MIIEI6ADAgECAggsLL4H8hxonjANBgkqhkiG9w0BAQUFADB7MQswCQYDVQQGEwJDTjESMBAGA1UECBMJR3Vhbmdkb25nMREwDwYDVQQHEwhTaGVuemhlbjEnMCUGA1UEChMeU2hlblpoZW4gQ2VydGlmaWNhdGUgQXV0aG9yaXR5MQ0wCwYDVQQLEwRzemNhMQ0wCwYDVQQDEwRTWkNBMB4XDTE3MTAxMjA3MTExN1oXDTIwMTAxMTA3MTExN1owgZYxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnotLXlt57nnIExEjAQBgNVBAcMCei0temYs+W4gjEfMB0GA1UECgwW5rWL5pWw55So5oqV5qCH5Y2V5L2NRDEKMAgGA1UECxMBVDERMA8GA1UECxMINTMwMTAxLTQxHzAdBgNVBAMMFua1i+aVsOeUqOaKleagh+WNleS9jUQwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBALdxIh8CAjNH0bukjK/z3sLi9ba5krH4O5r1Ivz/eX5cPtEMlD0WXhjk4m32TceO6ZLJ7tbjD/tHH6Qpr4DIjepQSyLXPTOTzcAOLSDDREd8fbmGEt9uCIv7/CzL2ga6bMyLFEQ/QePmFjTZTWUR7og+dD4q7Wp8v1CqO8mlMprNAgMBAAGjggIpMIICJTAWBggqVgsHg8zqDAQKDAg1MzAxMDEtNDAUBggqVgsHg8zqBQQIDAZHQUpKWlgwDwYIKlYLB4PM6gMEAwwBVDAPBggqVgsHg8zqAgQDDAFFMAsGA1UdDwQEAwIGwDAgBgNVHQ4BAf8EFgQU4tIdhYBVaWwuA+00SoGdK1F7Q0EwIgYDVR0jAQH/BBgwFoAUpQU7SDZicp6VPAhK9kGn8ODrPtIwgdUGA1UdIASBzTCByjAyBgRVHSAAMCowKAYIKwYBBQUHAgEWHGh0dHA6Ly8xOTIuMTY4LjkuMTQ5L2Nwcy5odG0wSQYKYIEcglMBAQECATA7MDkGCCsGAQUFBwIBFi1odHRwOi8vd3d3LnN6Y2EuY29tLmNuL2Rvd25maWxlL2Nwcy95Z2Nwcy5wZGYwSQYKYIEcglMBAQICATA7MDkGCCsGAQUFBwIBFi1odHRwOi8vd3d3LnN6Y2EuY29tLmNuL2Rvd25maWxlL2Nwcy95Z2Nwcy5wZGYwgacGA1UdHwSBnzCBnDByoHCgboZsbGRhcDovL3N6Y2EuZHluZG5zLm9yZy9jbj1jcmwxNDUsT1U9Q1JMLEM9Q04/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MCagJKAihiBodHRwOi8vMTkyLjE2OC4xMDAuMjEvY3JsMTQ1LmNybDANBgkqhkiG9w0BAQUFAAOBgQAGR5drnNunhXol+9ZrP/8JQZyHmaPsZR/yeF0qy58/nLx600Xy/+7EOkoTSAx+vHPJiiN+XzhDYJZ1s9d5W3S9BBuu8PM1lL+ICxlY6C3q3heGbn/+Fk+mgcc0/EUrdRFsYO/nL1E3/YGEpYjmMnDY2GoguWwhwrUUu4eO2M2qUzGCAS4wggEqAgEBMIGHMHsxCzAJBgNVBAYTAkNOMRIwEAYDVQQIEwlHdWFuZ2RvbmcxETAPBgNVBAcTCFNoZW56aGVuMScwJQYDVQQKEx5TaGVuWmhlbiBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAsTBHN6Y2ExDTALBgNVBAMTBFNaQ0ECCCwsvgfyHGieMAkGBSsOAwIaBQAwDQYJKoZIhvcNAQEBBQAEgYCEUbOp3hIqmgkDnRybLF9QSJi+C2LJLrGOgAYmEhLsbUEoWU2sEF1mc8ZaJRC2oNc9PCgxSgioD92MppwqjZAEw8187G+zPOJ2k+e5v7wYEHKUfiGhKx7jo57bKgU8tnMdJJzAGFuH83KgqMIR5s4WqfSKSq9jiEMkS2Vo3fxe6g=="}};
        //签名值
        }
    }
}
