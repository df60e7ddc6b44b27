/*
 * Supplies a certificate-provider variant that overrides members of SCSNCA.SCSNCAImp to emit
 * browser-side text: a JavaScript block that adds methods to EpCaObj.prototype, and the hidden
 * object tags those methods reach by element id. The issuer filter and the seal licence both come
 * from application settings, and each has a built-in fallback when the setting is missing or
 * empty. The script keeps shared globals (SignCer, EncCer, Encrycrtx). InitClientCert, or
 * EncryCertInit for Encrycrtx, has to run before the readers, signing and encryption methods use
 * them; until then they hold null or an empty string, and most calls end in ThrowEx. The remaining
 * overrides return fixed values.
 */
using System;
using System.Configuration;
using System.Text;

namespace NorvoBex.SCZWYCA
{
    /// <summary>
    /// Members not overridden here are inherited unchanged from SCSNCA.SCSNCAImp.
    /// </summary>
    class SCZWYCAImp : SCSNCA.SCSNCAImp
    {

        public override int CAType()
        {
            return 201;
        }

        /// <summary>
        /// 返回证书颁发者DN
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            string zwycaIssuer = System.Configuration.ConfigurationManager.AppSettings["ZWYCAIssuer"];
            // AppSettings gives null for a missing key, and IsNullOrEmpty treats that the same as
            // an empty value, so both cases fall back to the built-in issuer DN.
            if (string.IsNullOrEmpty(zwycaIssuer))
            {
                zwycaIssuer = "C=CN, O=CFCA OCA1"; 
            }
            return zwycaIssuer;
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder result = new StringBuilder();
            string license = ConfigurationManager.AppSettings["SCZWYLicenseKey"];
            // The issuer text is spliced verbatim into both certificate filters below, so
            // InitSignCer and InitEncCer only load certificates whose issuer contains it.
            string zwycaIssuer = GetIssuer();
            // An empty or missing licence is replaced before it reaches the script, so the
            // empty-string test in QianZhangInfo never fires for this class; its 'null' test still
            // applies if the setting literally holds that word.
            if (string.IsNullOrEmpty(license))
            {
                license = "YOUR_SEAL_LICENSE_KEY";
            }
            // Page-wide state shared by every generated method: SignCer and EncCer are filled by
            // InitSignCer and InitEncCer, Encrycrtx by EncryCertInit.
            result.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
            // Decodes base64 four characters at a time, using each character's position in keyStr
            // as a 6-bit value, and returns '' for a length that is not a multiple of four or for
            // any character outside the alphabet. For example, "TWE=" gives 19, 22, 4 and 64; chr1
            // = 76|1 = 77 ('M'), chr2 = 96|1 = 97 ('a'), and enc4 = 64 (padding) skips chr3, so
            // the result is "Ma".
            result.AppendLine("function decode64(input){ "
                             + "var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; "
                             + "var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; "
                             + "if (input.length % 4 != 0) { return ''; } "
                             + "var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; "
                             + "if (base64test.exec(input)) { return '';"
                             + "} "
                             + "do { "
                             + "enc1 = keyStr.indexOf(input.charAt(i++)); "
                             + "enc2 = keyStr.indexOf(input.charAt(i++)); "
                             + "enc3 = keyStr.indexOf(input.charAt(i++)); "
                             + "enc4 = keyStr.indexOf(input.charAt(i++)); "
                             + "chr1 = (enc1 << 2) | (enc2 >> 4); "
                             + "chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); "
                             + "chr3 = ((enc3 & 3) << 6) | enc4;  "
                             + "output = output + String.fromCharCode(chr1);  "
                             + "if (enc3 != 64) { output += String.fromCharCode(chr2); } "
                             + "if (enc4 != 64) { output += String.fromCharCode(chr3); } "
                             + "chr1 = chr2 = chr3 = '';"
                             + "enc1 = enc2 = enc3 = enc4 = ''; "
                             + "} while (i < input.length); "
                             + "return output;}");

            // Filters the collection to signing certificates from the configured issuer with
            // prompts suppressed. A Load result of 1 takes the single match directly; any other
            // result opens the selection dialog and stores whatever the user picks.
            result.AppendLine("function InitSignCer(){ "
                                  + "try{"
                                  + "$$('CertificateCollectionX').Quiet = 1; "
                                  + "$$('CertificateCollectionX').CF_KeyUsage = 0x20; "
                                  + "$$('CertificateCollectionX').CF_Issuer_Contains = '" + zwycaIssuer + "';"
                                  + "var rtn = $$('CertificateCollectionX').Load(); "
                                  + "if(rtn == 1){ "
                                  + "SignCer = $$('CertificateCollectionX').GetAt(0);"
                                  + "} else{ "
                                  + "SignCer = $$('CertificateCollectionX').SelectCertificateDialog();"
                                  + "}"
                                  + "}"
                                  + "catch(ex){"
                                  + "ThrowEx('初始化签名证书选择模式失败！');"
                                  + "}}");
            // Same selection as InitSignCer but with key usage 0x10, filling EncCer. Decrypt calls
            // it again on every call, so the encryption certificate is re-selected each time.
            result.AppendLine("function InitEncCer(){ "
                               + "try{ "
                               + "$$('CertificateCollectionX').Quiet = 1; "
                               + "$$('CertificateCollectionX').CF_KeyUsage = 0x10;"
                               + "$$('CertificateCollectionX').CF_Issuer_Contains = '" + zwycaIssuer + "'; "
                               + "var rtn = $$('CertificateCollectionX').Load(); "
                               + "if(rtn == 1){ "
                               + "EncCer = $$('CertificateCollectionX').GetAt(0);"
                               + "} else{ "
                               + "EncCer = $$('CertificateCollectionX').SelectCertificateDialog();"
                               + "}"
                               + "}catch(ex){"
                               + "ThrowEx('初始化加密证书选择模式失败！');"
                               + "}}");
            // Selects the signing certificate first, then the encryption certificate, and returns
            // true once both calls have returned.
            result.AppendLine("EpCaObj.prototype.InitClientCert = function () { "
                                  + "try{ "
                                  + "InitSignCer(); "
                                  + "InitEncCer(); "
                                  + "return true;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            // Each reader below returns its value and also writes it into a page field whose id
            // starts with the literal [PID] token.
            result.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {"
                               + "try{  var rtn = SignCer.SerialNumber;"
                               + "$$('[PID]SN').value=rtn;"
                               + "return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Strips a trailing parenthesised number and an optional underscore suffix from the
            // friendly name; for example "Abc(0042)_1" becomes "Abc". A name without a
            // parenthesised number is left unchanged.
            result.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {"
                                 + "try{var rtn = SignCer.FriendlyName; "
                                 + "rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');"
                                 + "$$('[PID]CN').value=rtn; "
                                 + "return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Content of the signing certificate, as exposed by the control, is what goes into the
            // PublicKey field.
            result.AppendLine("EpCaObj.prototype.SignCert = function () {"
                                   + "try{  var rtn = SignCer.Content;  "
                                   + "$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            result.AppendLine("EpCaObj.prototype.EncCert = function () {"
                               + "try{  "
                               + "var rtn = EncCer.Content; "
                               + "$$('[PID]EPublicKey').value=rtn; "
                               + "return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Reads the serial from the device control by passing 0; this does not depend on
            // SignCer or EncCer.
            result.AppendLine("EpCaObj.prototype.DeviceNum = function () {"
                               + "try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);"
                               + "$$('[PID]DeviceNum').value=rtn; "
                               + "return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // The key identifier comes from the encryption certificate, not the signing one.
            result.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {"
                                + "try{  var rtn = EncCer.CertSubjectKeyID; "
                                + "$$('[PID]CK').value=rtn; "
                                + "return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // The validity end comes from the signing certificate.
            result.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {"
                                + "try{ var rtn = SignCer.NotAfterSystemTime; "
                                + "$$('[PID]YXQ').value=rtn; "
                                + "return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The licence is registered with the seal control before ReadSealInfo, and only when
            // it is neither empty nor the text 'null'.
            result.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {"
                               + "try{"
                               + "var licensekey = '" + license + "';"
                               + "if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense(licensekey); "
                               + "var rtn = $$('JSAx').ReadSealInfo(); "
                               + "$$('[PID]QZ').value=rtn; "
                               + "return rtn; "
                               + "}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Writes the original text to the OrgData field before signing, so it is set even when
            // the PKCS#1 signing step throws.
            result.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {"
                                + "try{$$('[PID]OrgData').value=OrgData; "
                                + "var rtn = SignCer.PKCS1String(OrgData);"
                                + "$$('[PID]DS').value=rtn; "
                                + "return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // An empty certificate or signature returns false without touching the control.
            // Otherwise it builds a certificate from the base64 text and counts a PKCS1Verify
            // result of 0 as a valid signature.
            result.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {"
                                + "try{ if(SingCerInfo==''||SinInfo=='') return false; "
                                + "return $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0; "
                                + "}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Envelope-encrypts with EncCer, so InitEncCer or InitClientCert must have run first.
            result.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {"
                                + "try{return EncCer.EnvSeal(OrgData); "
                                + "} catch(ex) { "
                                + "ThrowEx('加密出现异常，请检查锁是否插好!'); }"
                                + "}");
            // Empty input returns '' at once. The envelope is opened with a freshly selected
            // EncCer, and a non-empty result is then passed through decode64.
            result.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { "
                               + "try{ if(JiaMiData =='') return '';"
                               + "var rtn = '';"
                               + "InitEncCer();"
                               + "rtn = EncCer.EnvOpen(JiaMiData); "
                               + "if(rtn !==''){"
                               + "rtn = decode64(rtn); return rtn;}return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            // Hands the input to the decryption control through B64SessionKey; a return code of 0
            // means success and the decrypted value is read back from that same property, while
            // any other code yields ''.
            result.AppendLine("EpCaObj.prototype.Decrypt1=function(JiaMiData){"
                                  + "try{"
                                  + "if(JiaMiData =='') return '';"
                                  + "$$('JsEnDecrypt').Debug_=0;"
                                  + "$$('JsEnDecrypt').B64SessionKey=JiaMiData;"
                                  + "var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();"
                                  + "if(rtn==0){"
                                  + "return $$('JsEnDecrypt').B64SessionKey;}"
                                  + "else{ return ''; }}"
                                  + "catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            // Delegates the whole decryption to the DeCryptOCX control; only empty input is
            // handled here.
            result.AppendLine("EpCaObj.prototype.Decrypt2 = function (JiaMiData) {"
                                  + "try{ if(JiaMiData =='') return '';"
                                  + "return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}"
                                  + "catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Runs EncryCertInit to fill Encrycrtx, opens the envelope with it, and decodes the
            // result with the control's own base64 object rather than decode64.
            result.AppendLine("EpCaObj.prototype.Decrypt3 = function(JiaMiData) { "
                                  + "try{ if(JiaMiData =='') return '';"
                                  + "this.EncryCertInit(); "
                                  + "colx = $$('netonex').CreateCertificateCollectionXInstance(); "
                                  + "b64x = $$('netonex').CreateBase64XInstance(); "
                                  + "colx.CF_KeyUsage=16; "
                                  + "colx.CryptoInterface = 3; "
                                  + "colx.load(); "
                                  + "var cipherData = Encrycrtx.EnvOpen(JiaMiData);  "
                                  + "return b64x.DecodeString(cipherData); "
                                  + "}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // IsUnit reads this issuer string to decide which subject rule applies.
            result.AppendLine("EpCaObj.prototype.Bfjg = function () { "
                               + "try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Passes 28 and an empty third argument to the PIN check unchanged and returns its
            // result.
            result.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { "
                                + "try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Has no try block, so an unset SignCer surfaces as a plain script error instead of
            // going through ThrowEx.
            result.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {"
                                 + "  return SignCer.OrganizationCode;}");
            // Loads encryption-usage certificates through a new collection from the netonex
            // control. A Load result of 1 takes the first certificate; any other result opens the
            // dialog, and only that path sets Quiet.
            result.AppendLine("EpCaObj.prototype.EncryCertInit = function (){"
                                + "try{ colx = $$('netonex').CreateCertificateCollectionXInstance(); "
                                + "colx.CF_KeyUsage=16; "
                                + "colx.CryptoInterface = 3; "
                                + "colx.load(); "
                                + "var i = colx.Load();"
                                + "if (i == 1){"
                                + "Encrycrtx = colx.GetAt(0);"
                                + "}else{"
                                + "Encrycrtx = colx.SelectCertificateDialog(); "
                                + "Encrycrtx.Quiet = 1; }"
                                + "}catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");
            // Marker positions must be greater than 0, so a marker at index 0 does not count.
            // Under the organisational-unit marker the subject must contain 'entCert'. Under the
            // second marker the text after the first '@' decides: "x@0123" gives false and
            // "x@1234" gives true. A subject without '@' makes substring throw and lands in the
            // catch. Any other issuer counts as true.
            result.AppendLine("EpCaObj.prototype.IsUnit = function (){"
                                  + "try{ "
                                  + "var Bfz = this.Bfjg(); "
                                  + "var sub = SignCer.Subject;"
                                  + "if(Bfz.lastIndexOf('OU=JSCA')>0) {"
                                  + "if(sub.lastIndexOf('entCert')>0) return true;"
                                  + "return false;"
                                  + "} else if (Bfz.lastIndexOf('CFCA')>0){"
                                  + "var str = sub.split('@')[1];"
                                  + "if(str.substring(0,1)=='0')return false;"
                                  + "return true;"
                                  + "}else {"
                                  + "return true;}"
                                  + "}catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");

            return result;
        }

        /// <summary>
        /// The ids here are the ones the generated script passes to $$; each object is zero-sized,
        /// so it loads without showing anything.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder result = new StringBuilder();
            result.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            result.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            result.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            result.AppendLine("<object classid='clsid:F11BC838-0D56-47F4-8984-99325F03B6BB' height='0' width='0' id='JsEnDecrypt' ></object>");
            result.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            result.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            result.AppendLine("<object classid='clsid:358327D8-B2C5-402F-B1F5-DD89FAA68E1A' width='0' height='0' id='MutiQZ'></object>");
            return result;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // No separate script is supplied for this variant.
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            // An empty name is returned for this variant.
            return "";
        }

        public override bool NeedRootCheck()
        {
            // Reports that no root check is needed for this variant.
            return false;
        }

        public override string ZhengShuType()
        {
            // Returns the fixed type code as a string.
            return "2";
        }
    }
}
