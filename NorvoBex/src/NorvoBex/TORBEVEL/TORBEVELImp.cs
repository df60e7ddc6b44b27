/*
 * Inherits its server-side certificate, signing and encryption behavior from CFCAImp. It overrides
 * only the CA type, the certificate kind code and the browser-facing members. The browser script
 * spreads work over several controls, which it finds by the ids that EpClientObj emits:
 * DigitalSignOCX for certificate reads and signing, DSVerifyOCX, EncryptOCX and DeCryptOCX for
 * verification and encryption, and CFAx for device and seal data. A license key from app settings
 * is written into the device and seal scripts.
 */
using System.Configuration;
using System.Text;

namespace NorvoBex.TORBEVEL
{
    class TORBEVELImp : NorvoBex.CFCA.CFCAImp
    {
        public override int CAType()
        {
            return 206;
        }

        #region 用于浏览器端插入或判断
        /// <summary>
        /// 浏览器端js代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Read on each call and written into the script. A missing setting concatenates as an
            // empty string, which the script's empty check skips, going straight to the read.
            string torbeVelLicenseKey = ConfigurationManager.AppSettings["TORBEVELLicenseKey"];
            //设备初始化及支持性检查
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            //签名证书序列号 
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //签名证书使用者名称 
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertUnitName();$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //获得外部红章签名证书 
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            //加密公钥证书（不用印章切换证书这样读取） 
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            //获得操作系统硬件介质号 
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = '';var licensekey = '" + torbeVelLicenseKey + "';try{if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + torbeVelLicenseKey + "');rtn = $$('CFAx').ReadSerial(4);}catch(ex){ rtn = $$('CFAx').ReadSerial(4);} $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //证书密钥标识符 
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //读取Key里头的存储的印章信息 
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ''; var licensekey = '" + torbeVelLicenseKey + "';try{if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + torbeVelLicenseKey + "');rtn = $$('CFAx').ReadSealInfo();}catch(ex){ rtn = $$('CFAx').ReadSealInfo();}var rtn= $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            //读取证书有效期 
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Unlike QianZhangInfo and DeviceNum, this CFAx call doesn't add the license first.
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            //数据签名 
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            //数据验证 
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            //数据加密 
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            //数据解密 
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            //印章拨发机构名 
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // First tries the PIN with the CFCA provider using type 1. Only a result of 2 makes it
            // retry with the type 19 SKF provider that IXLETECImp uses, so a key from either
            // authority can pass.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var res = $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');if(res==2) res = $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');return res;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            // In the functions above, SelectCert(1) picks the signing certificate and
            // SelectCert(2) the encryption one right before the read that uses it, while
            // CertYouXiaoQi reads without selecting. In DeviceNum and QianZhangInfo, a throw from
            // the license call or the first read is retried once without the license. Encrypt and
            // Decrypt hand the whole text to their controls, so IXLETECImp's '★' chunking doesn't
            // apply. VerifyData turns a '1' from DataVerify into true, and Bfjg returns fixed
            // issuer text instead of reading the key.
            return sb;
           
        }
        /// <summary>
        /// 浏览器端OBJECT标签信息
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Each id here is the name the EpClientJS script passes to $$, so the ids in both
            // places must change together. CFAx uses the same class ID that IXLETECImp emits.
            StringBuilder sb = new StringBuilder();
            //签名 
            sb.AppendLine("<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>");
            sb.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
            return sb;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 浏览器端js代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
           
            return sb;
        }
        #endregion
        /// <summary>
        /// Certificate kind code for this adapter, replacing the value CFCAImp returns.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
    }
}
