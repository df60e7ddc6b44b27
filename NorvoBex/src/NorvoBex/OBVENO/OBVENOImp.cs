/*
 * Supplies the browser-side pieces of a certificate-key integration by overriding members of
 * GZNCA.GZNCAImp, and is marked Obsolete, so the compiler warns wherever it is referenced.
 * EpClientJS returns JavaScript that adds methods to EpCaObj.prototype; these share the
 * script-scope variables Signcrtx, Encrycrtx, colx and b64x across calls. EpClientObj emits the
 * two objects that this script looks up by id, so both must be on the page. InitClientCert has to
 * run before the reading and signing methods, because only it fills the certificate variables. The
 * remaining overrides return fixed values.
 */
using System;
using System.Text;
using System.Web;

namespace NorvoBex.OBVENO
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class OBVENOImp : GZNCA.GZNCAImp
    {
        #region ICommonAPI 成员

        /// <summary>
        /// 5.1 获取CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // A fixed value with no computation, the same on every call.
            return 92;
        }

        /// <summary>
        /// 5.2 获取jsp中用到的key4js的页面代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns a builder that is not null but has zero length, so callers get no key4js
            // script from this implementation.
            return new StringBuilder();
        }

        /// <summary>
        /// 5.3 获取页面中要嵌入的javascript代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // When this is true, each script method only returns its value. Otherwise the same
            // methods also write that value into a page element whose id starts with the literal
            // text [PID], which is left unreplaced here.
            if (UseCustomLayOut)
            {
                // These variables start as empty strings because InitClientCert tests Signcrtx==''
                // and Encrycrtx=='' to decide whether a certificate still has to be selected. As a
                // result, each certificate is picked once per page load.
                sb.AppendLine("var Signcrtx =''; var Encrycrtx='';var colx=''; var b64x ='';var obj ='';");
                // Appending ' GMT' before the string goes to Date makes the time parse as GMT. It
                // is then shown in the browser's local date and time format.
                sb.AppendLine("function gmtTime2LocalTime(gmtTime){ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt); return localTime.toLocaleDateString() +' '+ localTime.toLocaleTimeString();}");
                // colx is replaced on every call, so it always holds the collection loaded most
                // recently. The certificate chosen in the dialog is kept in Signcrtx, and Quiet is
                // set to 1 on it.
                sb.AppendLine("EpCaObj.prototype.SignCertInit = function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); Signcrtx = colx.SelectCertificateDialog(); Signcrtx.Quiet = 1; }");
                // This mirrors SignCertInit but uses CF_KeyUsage 16 and stores the choice in
                // Encrycrtx. Because signing and encryption certificates are chosen separately,
                // InitClientCert can open two dialogs.
                sb.AppendLine("EpCaObj.prototype.EncryCertInit = function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); Encrycrtx = colx.SelectCertificateDialog(); Encrycrtx.Quiet = 1; }");
                // Loads a fresh collection and a Base64 helper without opening any dialog.
                // VerifyData needs both of these to rebuild a certificate from Base64 text and to
                // encode its input.
                sb.AppendLine("EpCaObj.prototype.SignInit = function (){ b64x=$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); }");

                // On any failure this calls ThrowEx instead of returning true. The getters below
                // never call it themselves, so before it runs they read properties off the empty
                // string.
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if( Signcrtx=='' ) this.SignCertInit(); if( Encrycrtx =='' ) this.EncryCertInit();return true;  }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ return Signcrtx.SerialNumber;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
                // Everything after the first 'CN=' is kept, including any fields that follow it.
                // For example, 'O=Org, CN=Name, OU=Unit' yields 'Name, OU=Unit'. A subject without
                // 'CN=' yields undefined.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = Signcrtx.Subject; return rtn.split('CN=')[1]; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{  return Signcrtx.Content;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{  return Encrycrtx.Content;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
                // Returns the same SerialNumber as ClientSignCertSN, so the device number and the
                // certificate serial number always match.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return Signcrtx.SerialNumber;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
                // Reads the seal data from the TZWY object, not from netonex.
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{var rtn = $$('TZWY').ReadSealInfoBase64();;return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');} }");
                // This branch returns the raw NotAfterSystemTime, while the other branch first
                // passes it through gmtTime2LocalTime.
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{  return Signcrtx.NotAfterSystemTime; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Signs OrgData exactly as given, with no Base64 step, unlike VerifyData, which
                // encodes OrgData before checking it.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ return Signcrtx.PKCS1String(OrgData); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
                // VerifyData builds a separate certificate object from SingCerInfo, so the shared
                // Signcrtx picked from the key is kept for later calls to SignData.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ this.SignInit(); var verCrtx = colx.CreateCertificateBase64(SingCerInfo); return verCrtx.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;} catch(ex) { ThrowEx('验证签名失败！');} }");
                // EncryCertInit runs on every call, so the selection dialog appears each time.
                // Encrycrtx is then rebuilt from its own Base64 Content through a new collection,
                // and it keeps that rebuilt object afterwards. OrgData is Base64-encoded before
                // EnvSeal.
                sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) { try{ this.EncryCertInit(); b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue); return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Also reselects the encryption certificate. EnvOpen's output is then
                // Base64-decoded, which reverses the EncodeString applied in Encrypt. The error
                // message adds ex.description from the caught exception.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try{ this.EncryCertInit(); colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); var cipherData = Encrycrtx.EnvOpen(JiaMiData);  return b64x.DecodeString(cipherData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Signcrtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
 
            }
            else
            {
                // From here, each method mirrors the one above but stores its result in a [PID]
                // element before returning it.
                sb.AppendLine(" var Signcrtx =''; var Encrycrtx='';var colx=''; var b64x ='';var obj ='';");
                sb.AppendLine(" function gmtTime2LocalTime(gmtTime){ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt); return localTime.toLocaleDateString() +' '+ localTime.toLocaleTimeString();}");
                sb.AppendLine(" function gmtTime2LocalTime(gmtTime){ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt); return localTime.toLocaleDateString() +' '+ localTime.toLocaleTimeString();}");
                sb.AppendLine(" EpCaObj.prototype.SignCertInit = function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); Signcrtx = colx.SelectCertificateDialog(); Signcrtx.Quiet = 1; }");
                sb.AppendLine(" EpCaObj.prototype.EncryCertInit = function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); Encrycrtx = colx.SelectCertificateDialog(); Encrycrtx.Quiet = 1; }");
                sb.AppendLine(" EpCaObj.prototype.SignInit = function (){ b64x=$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); }");

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if( Signcrtx=='' ) this.SignCertInit(); if( Encrycrtx =='' ) this.EncryCertInit();return true;  }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine(" EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = Signcrtx.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
                // Applies the same 'CN=' split as above, and stores the part after the first 'CN='
                // in [PID]CN.
                sb.AppendLine(" EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = Signcrtx.Subject; var rtn1 = rtn.split('CN=')[1]; $$('[PID]CN').value=rtn1; return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
                sb.AppendLine(" EpCaObj.prototype.SignCert = function () { try{  var rtn = Signcrtx.Content; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
                sb.AppendLine(" EpCaObj.prototype.EncCert = function () { try{  var rtn = Encrycrtx.Content; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
                sb.AppendLine(" EpCaObj.prototype.DeviceNum = function () { try{ var rtn = Signcrtx.SerialNumber; $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
                sb.AppendLine(" EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = ''; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
                // Stores the seal data from TZWY in [PID]QZ and returns it.
                sb.AppendLine(" EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('TZWY').ReadSealInfoBase64(); $$('[PID]QZ').value=rtn; return rtn;  rtn = obj.ReadSealInfoBase64(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');} }");
                // Converts the expiry time to local time before storing it in [PID]YXQ and
                // returning it. Because of this, the two branches return different text for the
                // same certificate.
                sb.AppendLine(" EpCaObj.prototype.CertYouXiaoQi = function () { try{ var time =  Signcrtx.NotAfterSystemTime; var rtn = gmtTime2LocalTime(time); $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // OrgData is written to [PID]OrgData before signing, so it stays on the page even
                // if PKCS1String throws. The signature itself goes to [PID]DS.
                sb.AppendLine(" EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = Signcrtx.PKCS1String(OrgData); $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
                // Writes nothing to the page. It returns true only when PKCS1Verify returns 0.
                sb.AppendLine(" EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ this.SignInit(); var verCrtx = colx.CreateCertificateBase64(SingCerInfo); return verCrtx.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;} catch(ex) { ThrowEx('验证签名失败！');} }");
                sb.AppendLine(" EpCaObj.prototype.Encrypt = function(OrgData) { try{ this.EncryCertInit(); b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue); return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(" EpCaObj.prototype.Decrypt = function(JiaMiData) { try{ this.EncryCertInit(); colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); var cipherData = Encrycrtx.EnvOpen(JiaMiData);  return b64x.DecodeString(cipherData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Signcrtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
 
            }
            // Both branches add all of the prototype methods, so callers get the same set of
            // functions whichever layout is chosen.
            return sb;
        }

        /// <summary>
        /// 5.4 获取页面要嵌入的ActiveX代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Both objects have zero size. Their ids, netonex and TZWY, are the ones the
            // EpClientJS functions look up with $$, so this markup must be on the page before
            // those functions run.
            sb.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            sb.AppendLine("<object classid='CLSID:8537D1E8-73B4-4060-8AC5-8817E3344C8E' PDFType='27'  id='TZWY' width='0' height='0'  style='display:none'></object>");
            return sb;
        }
        /// <summary>
        /// 5.22 获取AXD文件的文件名
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns an empty name for this implementation.
            return "";
        }


        /// <summary>
        /// 5.23 获取证书格式类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // A fixed string, the same on every call.
            return "2";
        }

        /// <summary>
        /// 5.24 校验印章密码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // strPwd is not read, and the result is the constant 2 for every input.
            return 2;
        }

        #endregion
    }
}
