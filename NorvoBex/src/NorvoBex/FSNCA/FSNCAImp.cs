/*
 * Produces the browser-side script for one certificate provider by overriding hooks of FSCAImp.
 * EpClientJS builds JavaScript that keeps the selected key container and the signing and
 * encryption certificates in page-level globals, and adds EpCaObj prototype methods that call the
 * gPKISvc service. EpClientJS4JS emits the script tags those methods rely on. InitClientCert must
 * run first, because every other method reads the container name it sets. The remaining overrides
 * return fixed values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using NorvoBex.FSCA;

namespace NorvoBex.FSNCA
{
    internal class FSNCAImp : FSCAImp
    {
        /// <summary>
        /// 证书类型
        /// </summary>
        public override int CAType()
        {
            // Fixed type code; nothing in this class derives it.
            return 297;
        }

        /// <summary>
        /// JS 代码
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder rtn = new StringBuilder();

            // The URL stays empty when there is no HttpContext, so the emitted dialogs then open
            // an empty address. TrimEnd('/') keeps the joins clean: an ApplicationPath of "/app/"
            // gives "/app/pages/pwd.htm?id=123", and a root "/" gives "/pages/pwd.htm?id=…". The
            // Millisecond value (0–999) varies the query string between requests.
            string url = "";
            if (HttpContext.Current != null)
                url = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond;

            // These globals are shared by every emitted function. An empty EncCert or SignCert
            // means the certificate has not been loaded yet, which triggers the lazy loads below.
            rtn.AppendLine("var gsSelectContainer =''; var EncCert = ''; var SignCert = ''; var gUserList = [];");

            // Login only prompts when the service reports SOR_NotLoginErr. It then passes the PIN
            // from the modal dialog to SOF_Login. An existing session returns true, and any other
            // error code returns false.
            rtn.AppendLine("function Login(){ var res =gPKISvc.SOF_Ext_isLogin(gsSelectContainer, 1); if(res.ErrorCode == SOR_OK){ return true; } else if(res.ErrorCode == SOR_NotLoginErr){ var tempPin=window.showModalDialog('" + url + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes'); var res1 = gPKISvc.SOF_Login(gsSelectContainer, tempPin); if(res1.ErrorCode == SOR_OK) return true; else return false; } else return false;}");
            // Unlike Login, Login1 first ends any open session, so the supplied pwd is always
            // checked by a fresh SOF_Login.
            rtn.AppendLine("function Login1(pwd){ var res =gPKISvc.SOF_Ext_isLogin(gsSelectContainer, 1); if(res.ErrorCode == SOR_OK){ gPKISvc.SOF_Ext_Logout(gsSelectContainer, 1); } var res1 = gPKISvc.SOF_Login(gsSelectContainer, pwd); if(res1.ErrorCode == SOR_OK) return true; else return false; }");

            // Both loaders append '_FromSign' to the container name. EncInti exports the exchange
            // certificate and SignInit exports the user certificate, each into its shared global.
            rtn.AppendLine("function EncInti(){ var sContainer = gsSelectContainer + '_FromSign'; var res = gPKISvc.SOF_ExportExChangeUserCert(sContainer); EncCert = res.Result.UserCert;}");
            rtn.AppendLine("function SignInit(){ var sContainer = gsSelectContainer + '_FromSign'; var res = gPKISvc.SOF_ExportUserCert(sContainer); SignCert = res.Result.UserCert;}");


            #region IE InterFace
            // Only the first entry of the user list is used. It is split on '||' and its second
            // field becomes the container. If the list is empty, the split throws and ThrowEx
            // reports it.
            rtn.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ var res = gPKISvc.SOF_GetUserList(); gUserList = res.Result; var sUser = gUserList[0]; var UserInfo = sUser.split('||'); gsSelectContainer = UserInfo[1]; return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            // Reads the same OID-based value as DeviceNum below, base64-decodes it, passes it
            // through parse_trustid and writes it to the DeviceNum field.
            rtn.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ if(SignCert == '') SignInit(); var res = gPKISvc.SOF_GetCertInfoByOid(SignCert, '1.2.86.21.1.3'); var info = gPKISvc.base64Decode(res.Result.Info); var rtn = parse_trustid(info); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            rtn.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ if(SignCert == '') SignInit(); var res = gPKISvc.SOF_GetCertInfo(SignCert, 49); var rtn = res.Result.Info; $$('[PID]CN').value = rtn ;return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            rtn.AppendLine("EpCaObj.prototype.SignCert = function () { try{ if(SignCert == '') SignInit(); $$('[PID]PublicKey').value = SignCert; return SignCert; }catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");

            rtn.AppendLine("EpCaObj.prototype.EncCert = function () { try{ if(EncCert == '') EncInti(); $$('[PID]EPublicKey').value = EncCert; return EncCert;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            rtn.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ if(SignCert == '') SignInit(); var res = gPKISvc.SOF_GetCertInfoByOid(SignCert, '1.2.86.21.1.3'); var info = gPKISvc.base64Decode(res.Result.Info); var rtn = parse_trustid(info); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            rtn.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn= '';$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");


            // Asks for the PIN on every call, without checking for an existing session, and hands
            // it straight to getStampData.
            rtn.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var tempPin=window.showModalDialog('" + url + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes'); var rtn = getStampData(tempPin); $$('[PID]QZ').value= rtn;  return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            // The date text starts 9 characters after 'notafter', which is the 8 letters plus one
            // separator. A string argument to JS replace removes only the first space, so
            // "…notafter=X Y Z" yields "XY Z". If 'notafter' is missing, indexOf returns -1 and
            // substring starts at index 8.
            rtn.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ if(SignCert == '') SignInit(); var res = gPKISvc.SOF_GetCertInfo(SignCert, 6); var rtn = gPKISvc.base64Decode(res.Result.Info); var strlen = rtn.length;var rtnindex = rtn.indexOf('notafter');rtn = rtn.substring(rtnindex+9).replace(' ','');$$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // Each step runs only if the previous one returned SOR_OK: login, SOF_Config(3,0), the
            // 'sha256' config, then SOF_SignMessage. Any failure leaves rtn as '', and that empty
            // value is still written to the DS field.
            rtn.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var ret = Login(); var rtn = ''; if(ret){ var res = gPKISvc.SOF_Config(3,0); var errorcode = res.ErrorCode; if(errorcode == SOR_OK){ res = gPKISvc.SOF_Config(7, 'sha256'); errorcode = res.ErrorCode; if(errorcode == SOR_OK){ res = gPKISvc.SOF_SignMessage(0,gsSelectContainer, OrgData); errorcode = res.ErrorCode; if(errorcode == SOR_OK){ rtn = res.Result.SignData; }}}} $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // SinInfo must verify and carry OrgData signed by the SingCerInfo certificate. A
            // failed check returns false, while an exception goes to ThrowEx.
            rtn.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ var res = gPKISvc.SOF_VerifySignedMessage(SinInfo, null); var errorcode = res.ErrorCode; if(errorcode != SOR_OK) return false; var resOrgData = gPKISvc.SOF_GetInfoFromSignedMessage(SinInfo, 1); var resSignCert = gPKISvc.SOF_GetInfoFromSignedMessage(SinInfo, 2); if(resOrgData.Result.Info == OrgData && resSignCert.Result.Info.replace(/\\s/g,'') == SingCerInfo.replace(/\\s/g,'')) return true; else return false; }catch(ex){ThrowEx('数据验签出现异常!');}}");

            // Encryption needs only the exported exchange certificate, so no login is attempted. A
            // non-OK error code returns '' instead of throwing.
            rtn.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ if(EncCert == '') EncInti(); var res =gPKISvc.SOF_EncryptData(EncCert, OrgData); var errorcode = res.ErrorCode; if(errorcode == SOR_OK) return res.Result.EncryptData; else return ''; }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            // Decryption uses the container's private key and therefore requires Login. A failed
            // login or a failed SOF_DecryptData both return ''. Only exceptions reach ThrowEx,
            // with ex.description appended to the message.
            rtn.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var ret = Login(); if(ret) { var res =gPKISvc.SOF_DecryptData(gsSelectContainer, JiaMiData); var errorcode = res.ErrorCode; if(errorcode == SOR_OK) return res.Result.DecryptData; else return '';} else return ''; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            // Returns the raw info for item 5 without base64 decoding, unlike GetCertSN, and
            // writes no form field.
            rtn.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(SignCert == '') SignInit(); var res = gPKISvc.SOF_GetCertInfo(SignCert, 5); var rtn = res.Result.Info; return rtn;  }catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // Converts Login1's boolean result to 1 or 0. A successful check leaves the session
            // logged in for later SignData or Decrypt calls.
            rtn.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var ret = Login1(pwd); if(ret) return 1; else return 0; }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            rtn.AppendLine("EpCaObj.prototype.GetCertSN = function () { try{ if(SignCert == '') SignInit(); var res = gPKISvc.SOF_GetCertInfo(SignCert, 2); var rtn = gPKISvc.base64Decode(res.Result.Info);return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            // When the decoded value contains a '.', the first two characters are dropped. For
            // example, "1.12345678" becomes "12345678".
            rtn.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{ if(SignCert == '') SignInit(); var res = gPKISvc.SOF_GetCertInfoByOid(SignCert, '1.2.86.11.7.3'); var rtn = gPKISvc.base64Decode(res.Result.Info); if(rtn.indexOf('.')>-1)rtn = rtn.substring(2,rtn.length); return rtn; }catch(ex){ThrowEx('读取组织机构代码证出现异常，请检查锁是否插好!');}}");
            #endregion

            // The caller receives the builder unchanged and decides where the script is placed.
            return rtn;
        }

        /// <summary>
        /// Object声明
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            // No object declaration is needed, since all access goes through gPKISvc from the
            // loaded scripts.
            return new StringBuilder();

        }

        /// <summary>
        /// CA系统控件名
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 证书类型为2
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 插入js
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // Unlike EpClientJS, this reads HttpContext.Current without a null check, so it must
            // run during a web request or it throws NullReferenceException.
            string path = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            // Classic script tags run in document order, so each file here can use the globals
            // defined by the files before it.
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/gdca/async.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/gdca/gdca-pki-def.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/gdca/gdca-pki-service-s.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/gdca/jquery1.9.min.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/gdca/sync.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/gdca/util.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/gdca/cryptojs/core.min.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/gdca/cryptojs/enc-base64.min.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/gdca/stamper.js\"></script>");

            // These load after the gdca files. Any global they define with the same name replaces
            // the earlier definition.
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "TrustStampWeb/web/jquery-2.1.0.min.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "TrustStampWeb/web/stamper.js\"></script>");

            return sb;
        }

        /// <summary>
        /// 获取签名类型
        /// </summary>
        /// <returns>1签名，0加密</returns>
        public override int GetCerType()
        {
            // Per the summary, 1 means signing.
            return 1;
        }

        /// <summary>
        /// check
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                // Always returns "1".
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// 测试签名信息
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A fixed sample of original data, certificate and signature value, all base64 text. A
            // new dictionary is built on each call, so callers may modify it freely.
            return new Dictionary<string, string> { { "数据原文", "MQ==" }, { "数据公钥", "MIICuzCCAl+gAwIBAgIPBwACICAEJxEAAAAYEZKRMAwGCCqBHM9VAYN1BQAwYDELMAkGA1UEBhMCQ04xMjAwBgNVBAoMKUdVQU5HIERPTkcgQ0VSVElGSUNBVEUgQVVUSE9SSVRZIENPLixMVEQuMR0wGwYDVQQDDBRHRENBIFRydXN0QVVUSCBFMSBDQTAeFw0yMDA0MjYxNjAwMDBaFw0yMTA0MjYxNjAwMDBaMIGAMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZef04cdwExDzANBgNVBAceBm3xVzNeAjETMBEGA1UECh4KZzpnhG1Li9UANDEjMCEGA1UECx4abfFXM14CZT9enJHHjS1OLV/DZnphZ15zU/AxEzARBgNVBAMeCmc6Z4RtS4vVADQwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAR03tsqf42BM0OHQnoCiVvPDj3N4Yh19G7ZM3+n+DKt6lxDqZoqwklMtlDb+9K4yIY9oAkWjvs541rrkxrngfa4o4HYMIHVMB8GA1UdIwQYMBaAFBGP4/05GR2cGR9JN26sRIxV6hS9MB0GA1UdDgQWBBT8ozZuFQZA2tAsgtTt1pO6B7U7XDALBgNVHQ8EBAMCBsAwFgYFKlYLBwMEDRMLMjAyMDA0MjcwMDgwJwYGYIEchu8kBB0MGzU1NUA1MDA3WloxTWpBeU1EQTBNamN3TURnPTAmBgYqVgsHgX8EHAwaye7b2srQ1f64rrLJubrW0NDE1se728a9zKgwHQYFKlYVAQMEFAwSMDA3MDEyMDIwMDQyNzEwMDI4MAwGCCqBHM9VAYN1BQADSAAwRQIgPbw6r4Eo+9Xf9plb1FqthRFIS5thlH9MsYQ6NyLBM28CIQDsu0Tr8IYceWCCe88GBJAtPFdsHCludbmRNoESIm/1/g==" }, { "数据签名值", "MIID3AYKKoEcz1UGAQQCAqCCA8wwggPIAgEBMQ4wDAYIKoEcz1UBgxEFADAMBgoqgRzPVQYBBAIBoIICvzCCArswggJfoAMCAQICDwcAAiAgBCcRAAAAGBGSkTAMBggqgRzPVQGDdQUAMGAxCzAJBgNVBAYTAkNOMTIwMAYDVQQKDClHVUFORyBET05HIENFUlRJRklDQVRFIEFVVEhPUklUWSBDTy4sTFRELjEdMBsGA1UEAwwUR0RDQSBUcnVzdEFVVEggRTEgQ0EwHhcNMjAwNDI2MTYwMDAwWhcNMjEwNDI2MTYwMDAwWjCBgDENMAsGA1UEBh4EAEMATjEPMA0GA1UECB4GXn9OHHcBMQ8wDQYDVQQHHgZt8VczXgIxEzARBgNVBAoeCmc6Z4RtS4vVADQxIzAhBgNVBAseGm3xVzNeAmU/XpyRx40tTi1fw2Z6YWdec1PwMRMwEQYDVQQDHgpnOmeEbUuL1QA0MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEdN7bKn+NgTNDh0J6Aolbzw49zeGIdfRu2TN/p/gyrepcQ6maKsJJTLZQ2/vSuMiGPaAJFo77OeNa65Ma54H2uKOB2DCB1TAfBgNVHSMEGDAWgBQRj+P9ORkdnBkfSTdurESMVeoUvTAdBgNVHQ4EFgQU/KM2bhUGQNrQLILU7daTuge1O1wwCwYDVR0PBAQDAgbAMBYGBSpWCwcDBA0TCzIwMjAwNDI3MDA4MCcGBmCBHIbvJAQdDBs1NTVANTAwN1paMU1qQXlNREEwTWpjd01EZz0wJgYGKlYLB4F/BBwMGsnu29rK0NX+uK6yybm61tDQxNbHu9vGvcyoMB0GBSpWFQEDBBQMEjAwNzAxMjAyMDA0MjcxMDAyODAMBggqgRzPVQGDdQUAA0gAMEUCID28Oq+BKPvV3/aZW9RarYURSEubYZR/TLGEOjciwTNvAiEA7LtE6/CGHHlggnvPBgSQLTxXbBwpbnW5kTaBEiJv9f4xgeEwgd4CAQEwczBgMQswCQYDVQQGEwJDTjEyMDAGA1UECgwpR1VBTkcgRE9ORyBDRVJUSUZJQ0FURSBBVVRIT1JJVFkgQ08uLExURC4xHTAbBgNVBAMMFEdEQ0EgVHJ1c3RBVVRIIEUxIENBAg8HAAIgIAQnEQAAABgRkpEwDAYIKoEcz1UBgxEFADANBgkqgRzPVQGCLQEFAARHMEUCIQDuzqj9Ll5RnMVPURpCooDPBEY6laroXi9S187qdcVJIQIgQRYUi5AqOwoBhviqXI8noEHEEi2mR+WOGrg7QYhA3tc=" } };
        }

        /// <summary>
        /// 判断是否需要检查获证序列号信息
        /// </summary>
        public override bool IsNeedCheckGetCertSN()
        {
            // Tells callers to skip the certificate serial-number check for this provider.
            return false;
        }
    }
}
