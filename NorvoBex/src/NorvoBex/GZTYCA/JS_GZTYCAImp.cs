/*
 * Supplies only the browser-side pieces for the same CA type 276: a page script with separate
 * Signcrtx and Encrycrtx globals, plus markup for the plug-in object and a seal object.
 * InitClientCert has to run SignCertInit before the signing getters are used. EncCert, Encrypt and
 * Decrypt each call EncryCertInit first to fill Encrycrtx. The class overrides no signing or
 * encryption methods itself, and its other overrides return fixed values.
 */
using System.Collections.Generic;
using System.Text;

namespace NorvoBex.GZTYCA
{
    class JS_GZTYCAImp : CommonCA
    {
        /// <summary>
        /// Empty array, whereas GZTYCAImp returns two empty strings.
        /// </summary>
        private string[] ProgIDS = new string[0];
        public override int CAType()
        {
            return 276;
        }
        public override string[] GetProgID()
        {

            return ProgIDS;
        }

        #region EPCLIENT4
        /// <summary>
        /// 返回EPClient4.0JS字符串
        /// </summary>
        /// <returns>JS代码</returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            // ClientSignCertCN keeps everything after the first 'CN=': 'C=CN, CN=Unit A, O=X'
            // yields 'Unit A, O=X'. QianZhangInfo reads seal data from the TZWYQZ object in
            // EpClientObj. CertSubjectKeyID returns '', and CheckPin returns 1 for any pwd.
            StringBuilder sb = new StringBuilder();
            // Globals shared by every emitted function. colx keeps the collection last created by
            // SignCertInit or EncryCertInit, and VerifyData reuses it without creating one, so one
            // of those must have run first.
            sb.AppendLine("var Signcrtx = ''; var Encrycrtx='';var colx=''; var b64x ='';var obj ='';var id = '';var info = '';");
            // Picks the certificate matching filter 32: a single match is taken directly, several
            // go to the dialog, and none raises an alert and returns false.
            sb.AppendLine("function SignCertInit(){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; var crtxNumber = colx.Load();if(crtxNumber==0){alert(\"浏览器中没有发现数字证书！\"); return false;}else{if(crtxNumber==1){Signcrtx=colx.GetAt(0);}else{Signcrtx=colx.SelectCertificateDialog()}}  Signcrtx.Quiet = 1; return true;}");
            // Same selection for filter 16 into Encrycrtx. EncCert returns '' when this finds
            // nothing.
            sb.AppendLine("function EncryCertInit(){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; var crtxNumber = colx.load(); if(crtxNumber==0){alert(\"浏览器中没有发现数字证书！\"); return false;}else{if(crtxNumber==1){Encrycrtx=colx.GetAt(0);}else{Encrycrtx=colx.SelectCertificateDialog()}} Encrycrtx.Quiet = 1; return true;}");
            //设置ClientCert对象，登录系统必须调用设置一次
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return SignCertInit(); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            //获取序列号方法
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = Signcrtx.SerialNumber; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
            //获取使用者CN名称方法
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = Signcrtx.Subject; var rtn1 = rtn.split('CN=')[1]; $$('[PID]CN').value=rtn1; return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
            //签名公钥
            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{  var rtn = Signcrtx.Content;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
            //加密公钥
            sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{  var rtn =''; if(EncryCertInit()){ var rtn = Encrycrtx.Content;}$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
            //设备唯一标识符方法

            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = Signcrtx.SerialNumber; $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
            //主体密钥标识符方法
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = '';$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
            //签章服务方法

            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn =$$('TZWYQZ').ReadSealInfoBase64();return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');} }");
            //证书有效期方法
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{  var rtn = Signcrtx.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //数据签名方法
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = Signcrtx.PKCS1String(OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
            //验证签名方法
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ b64x=$$('netonex').CreateBase64XInstance(); var verCrtx = colx.CreateCertificateBase64(SingCerInfo);  return verCrtx.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;} catch(ex) { ThrowEx('验证签名失败！');} }");
            //加密方法
            sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) { try{EncryCertInit(); b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue); return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            //解密方法
            sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try{ EncryCertInit(); colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); var cipherData = Encrycrtx.EnvOpen(JiaMiData);  return b64x.DecodeString(cipherData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            //颁发机关
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Signcrtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //检测口令方法
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            return sb;
        }
        /// <summary>
        /// 在aspx文件中加入插件所需要的相应HTML代码
        /// </summary>
        /// <returns>HTML代码</returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // netonex is the element the script reaches through $$('netonex').
            sb.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            // TZWYQZ is the object QianZhangInfo calls ReadSealInfoBase64 on.
            sb.AppendLine("<object classid='CLSID:8537D1E8-73B4-4060-8AC5-8817E3344C8E'  id='TZWYQZ' width='0' height='0'></object>");
            return sb;
        }
        /// <summary>
        /// 返回签章元素CLASSID
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType()
        {
            return "2";
        }
        public override int CheckUserPin(string strPwd)
        {
            // 2 is returned for any strPwd; no PIN check is made.
            return 2;
        }
        public override int GetCerType()
        {
            return 1;
        }
        #endregion
        /// <summary>
        /// Same fixed three Base64 values as GZTYCAImp, under the same labels.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                { "数据原文", "MQ==" },
                { "数据公钥", "MIIDOzCCAiOgAwIBAgIPBwAFIBYRMBEAAAAAEZEoMA0GCSqGSIb3DQEBBQUAME8xCzAJBgNVBAYTAkNOMTEwLwYDVQQKDChHVUlaSE9VIEVMRUNUUk9OSUMgQ0VSVElGSUNBVEVTIENPLixMVEQuMQ0wCwYDVQQDDARHWkNBMB4XDTE2MTEyOTE2MDAwMFoXDTE3MTEyOTE2MDAwMFowZTELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCei0teW3nuecgTESMBAGA1UEBwwJ6LS16Ziz5biCMRYwFAYDVQQKDA3pgbXkuYnmtYvor5UxMRYwFAYDVQQDDA3pgbXkuYnmtYvor5UxMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCZN9Rual95CZ0aZhRfZR78gD6AGZbbCxH7/wLOGlYcv+hdYuumrW+om1tk/bDXHGi1fGNRztLqXOVGMoZXNNQ/iy4bV6DEbdJxCgcQPZ/XG1x7bixtSGFwQhyjWGEwXbBMtYjqpMPw2GwpKmdT2zmA/mw5VURbews/UWwCiiNQqQIDAQABo4GBMH8wHwYDVR0jBBgwFoAUxVNxJTI/CgJzXtr0xlZted11RmEwHQYDVR0OBBYEFAgXf+FtZwYApfDnLODEP7p/XUyMMAsGA1UdDwQEAwIGwDARBggqgRzQFAQBBAQFEwMyNDIwHQYFKlYVAQMEFAwSMDM5MjAyMDE2MTEzMDM2MzkwMA0GCSqGSIb3DQEBBQUAA4IBAQBbvj6puarX8qj7ZDPtkTNIa/jgYAUXzY5xWhQb3xkzx05OrO3H/zZyAbh7+ORQ/MztXgb1AO/uJFFh6i08fbhnukLppYx7wNBbd9SElAV6B+5A2t7wFjMeRKcy/ucEAP6uZsEkZAKTkKrwWzaV/UfSG/h3tQFASMpnuePvHG8Y0YIJn/bRymfsUdHEhynDRwa5X1p9FL0/D41ZHS+G9Kc+VeW+TyPK9RK8878ewY9D1JZxti8bdGjJu23XxZcn1VItFEUDoIxFcp49OyFG/iHCon7r/TpbeYOVxjrT5SATmpdThIz+7TOuW92yyvEgOlOEkOq0ytl9NNrQW/FApeM3" },
                { "数据签名值", "Gvwts6IXA9/l+WCEEywQLd6XsLOCqnS/ifFx5kGY79MJn8lvycfAqO2iATZZ9ut4ge49DS2Q8aGBF7oX4UvnWQ3cpKhKGdnqIeCSuMug0BZCgmlqmBGvpspFCklkujQaFRPcGzftHPfL8cibn4VPYdm4onj2Qe3eTNBhWZl8qE0=" }
            };
        }
        public override StringBuilder EpClientJS4JS()
        {
          // No extra script includes are emitted for this variant.
          return  new StringBuilder();
        }
    }
}
