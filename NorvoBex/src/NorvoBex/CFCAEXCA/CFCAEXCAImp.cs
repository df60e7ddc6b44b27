/*
 * Reuses CFCAImp's server-side behaviour and replaces only the vendor code, the emitted browser
 * script and object tags, and PIN checking. The script selects certificate 1 before reading
 * signing fields and certificate 2 before encryption fields, with no cached selection flag.
 * Verification, encryption, decryption and seal/device reads go to separate controls whose ids
 * match the object tags. CheckUserPin tries two provider configurations in order and moves to the
 * second only when the first returns 2.
 */
using System;
using System.Text;

namespace NorvoBex.CFCAEXCA
{
    /// <summary>
    /// Every override not redefined below comes from CFCAImp unchanged.
    /// </summary>
    internal class CFCAEXCAImp : NorvoBex.CFCA.CFCAImp
    {
        /// <summary>
        /// CA的厂商类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Constant vendor code that distinguishes this variant from its base class.
            return 241;
        }

        //生成后台插件类需要提供的Javascript方法
        public override StringBuilder EpClientJS()
        {
            StringBuilder Result = new StringBuilder();
            // Performs no control call and returns true unless the try itself fails.
            Result.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // SelectCert(1) is repeated before every signing-field read because this script keeps
            // no selection state between calls.
            Result.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            Result.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertUnitName();$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            Result.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            Result.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            Result.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Selects certificate 2 before reading the key identifier, unlike the signing-field
            // reads.
            Result.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            Result.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Reads the validity date without calling SelectCert first, so it uses whichever
            // certificate was last selected.
            Result.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            Result.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            Result.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // The trailing 0, '', 0, 1 follow the server-side DataVerify parameter order nDigest,
            // strAddress, intPort, intSerVerify. The result is converted to a boolean by comparing
            // it with '1'.
            Result.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            Result.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            Result.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Returns a fixed issuer string without reading the certificate.
            Result.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Applies the same two-step fallback as CheckUserPin, retrying with the second
            // provider only when the first call returns 2.
            Result.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var res = $$('iWebOA').CheckUserPin(34, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');if(res==2) res = $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');return res;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return Result;
        }

        //生成后台插件类需要提供的页面插件
        public override StringBuilder EpClientObj()
        {
            StringBuilder Result = new StringBuilder();
            // These ids must match the $$() lookups in EpClientJS: DigitalSignOCX, DSVerifyOCX,
            // EncryptOCX, DeCryptOCX and CFAx.
            Result.AppendLine("<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>");
            Result.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
            Result.AppendLine("<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>");
            Result.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            Result.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
            return Result;
        }

        public override string EpClientAxdName()
        {
            // Replaces the inherited result with an empty string.
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Replaces the inherited script with an empty builder.
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        public override int CheckUserPin(string strPwd)
        {
            try
            {
                AxIWEBOALib.AxDocEdit ocx = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(ocx)).BeginInit();
                form.Controls.Add(ocx);
                ((System.ComponentModel.ISupportInitialize)(ocx)).EndInit();
                // The first result is returned unchanged unless it is 2. For example, 2 followed
                // by 1 from the second provider returns 1, while a first result of 0 returns 0
                // with no retry.
                int result = ocx.CheckUserPin(34, strPwd, "CIDC Cryptographic Service Provider For CFCA v1.0");
                if (result == 2)
                {
                    result = ocx.CheckUserPin(19, strPwd, "USBKey SKF CSP For XS Provider");
                }
                return result;
            }
            catch (Exception ex)
            {
                ShowLog("CFCA校验PIN码异常：" + ex.Message + Environment.NewLine + "CFCA错误堆栈为：" + ex.StackTrace);
                // The exception is logged, then 2 is returned, the same code that triggers the
                // retry above.
                return 2;
            }
        }
    }
}
