/*
 * Builds the browser-side code for a certificate-based signing setup. EpClientObj emits hidden
 * ActiveX object tags, and EpClientJS emits JavaScript that adds methods to EpCaObj.prototype.
 * Those methods call the controls by the same ids, such as DigitalSignOCX, DSVerifyOCX,
 * EncryptOCX, DeCryptOCX, pObj and pExt, so both outputs must land on one page. UseCustomLayOut
 * selects one of two script variants. The remaining overrides return fixed values.
 */
using System;
using System.Text;
using System.Windows.Forms;
using NorvoBex.CFCA;

/// <summary>
/// 作废，具体咨询CA组
/// </summary>
namespace NorvoBex.ZGDXCA
{
    /// <summary>
    /// Marked Obsolete, so any code that still uses this class gets a warning; it inherits from
    /// CFCAImp and overrides only the members below.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class ZGDXCAImp : CFCAImp
    {
        /// <summary>
        /// GetProgID returns this array itself, not a copy, so a caller that changes an element
        /// changes it for every later call on this instance.
        /// </summary>
        private string[] ProgIDS = { "iWebPDF.PDFReader", "DECRYPTAX.DeCryptAxCtrl.1" };

        public override int CAType()
        {
            return 43;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Both branches emit the same set of prototype methods plus ReadSealInfo. The branches
        /// differ only in that the non-custom one also stores each read or signed value in a page
        /// field.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            if (UseCustomLayOut)
            {
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Each certificate getter calls SelectCert first: slot 1 before reading the
                // signing certificate's serial number, subject or content, and slot 2 before
                // reading the encryption certificate or key id. A read never relies on whatever
                // slot an earlier call selected.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertSn(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // If the DN has '@' after position 0, the unit name is used. Otherwise the text
                // after 'CN=' is cut at the next comma, and a trailing six-digit run is dropped.
                // Example: 'CN=TestUser123456,O=Org' gives sTemp1=0 and comma index 17, so the
                // slice is 'TestUser123456'. That is longer than 6 and ends in numeric '123456',
                // so the result is 'TestUser'.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1);var sCertDN=$$('DigitalSignOCX').GetCertDN();if(sCertDN.indexOf('@')>0){return $$('DigitalSignOCX').GetCertUnitName()}else{var sTemp1,sTemp2;sTemp1=sCertDN.indexOf('CN=');sTemp2=sCertDN.substring(sTemp1,sCertDN.length);sTemp2=sTemp2.indexOf(',');sCertCN=sCertDN.substring(sTemp1+3,sTemp2<0?sCertDN.length:sTemp1+sTemp2);if(sCertCN.length>6)if(!isNaN(sCertCN.substring(sCertCN.length-6,sCertCN.length)))sCertCN=sCertCN.substring(0,sCertCN.length-6);return sCertCN}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertConext();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertEncrypt();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertKeyID();}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // Passing -1 makes ReadSealInfo collect every seal, not a single index.
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('DigitalSignOCX').GetCertValidDate();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // The second argument to SignData is the literal '0', as in the non-custom branch.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('DigitalSignOCX').SignData(OrgData, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // The control's result is compared with the string '1', so the method returns a
                // boolean rather than the raw control value.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                // Returns a fixed issuer string without touching any control, so the try block
                // cannot reach its catch.
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // CheckPin passes 12, the PIN and an empty string to the iWebOA element; the
                // server-side CheckUserPin override plays no part in this call.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(12, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                // Runs only when pObj.LoadSignature(true) is falsy. For each seal, or only index
                // xh when xh is not -1, it appends 'n-name@@@data|||'. The data is ImgValue minus
                // its first 65 characters, Base64-decoded with the seal's SerialNumber, then
                // re-encoded with the fixed alphabet string. The trailing '|||' is stripped only
                // when the total exceeds 10 characters: one seal 'S' with data 'D' yields
                // '1-S@@@D|||', 10 characters, so '' is returned.
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            else
            {
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Same call as the custom branch, but the result is also written to the element
                // whose id is the literal '[PID]' prefix plus 'SN'. The getters that follow do the
                // same with CN, PublicKey, EPublicKey, DeviceNum, CK, QZ and YXQ.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1);var sCertDN=$$('DigitalSignOCX').GetCertDN();if(sCertDN.indexOf('@')>0){var rtn = $$('DigitalSignOCX').GetCertUnitName();$$('[PID]CN').value=rtn; return rtn;}else{var sTemp1,sTemp2;sTemp1=sCertDN.indexOf('CN=');sTemp2=sCertDN.substring(sTemp1,sCertDN.length);sTemp2=sTemp2.indexOf(',');sCertCN=sCertDN.substring(sTemp1+3,sTemp2<0?sCertDN.length:sTemp1+sTemp2);if(sCertCN.length>6)if(!isNaN(sCertCN.substring(sCertCN.length-6,sCertCN.length)))sCertCN=sCertCN.substring(0,sCertCN.length-6);$$('[PID]CN').value=sCertCN; return sCertCN}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('pExt').WebGetKeySn();;$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Stores the input in '[PID]OrgData' before signing and the signature in '[PID]DS'
                // after. If signing throws, the input field has still been set.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // VerifyData, Encrypt, Decrypt, Bfjg and CheckPin write no page fields in either
                // branch.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(12, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            return sb;
        }

        /// <summary>
        /// Each tag creates a zero-sized control whose id is what the EpClientJS script looks up.
        /// Renaming an id here breaks the matching script methods.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>");
            sb.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return sb;
        }

        /// <summary>
        /// Returns an empty builder, so this CA type adds no extra script through this hook.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns the constant 2 whatever strPwd holds; the password is not inspected here.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }
    }
}
