/*
 * Supplies only the browser side of CA type 298. EpClientObj emits three zero-size object tags,
 * and EpClientJS emits functions on EpCaObj.prototype that find those objects by the same ids, so
 * both outputs have to end up on one page. Login, signing, encryption and decryption all run in
 * that script, while the .NET overrides here hold no control and return fixed values. The [PID]
 * placeholder inside the script's element ids is returned unreplaced.
 */
namespace NorvoBex.TALVIRO
{
    /// <summary>
    /// Script-only variant with the same CA type. It has no control on the .NET side and emits the
    /// same page script as TALVIROImp, except that ClientSignCertSN does not strip whitespace from
    /// the serial number.
    /// </summary>
    internal class JS_TALVIROImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this same array instance on every call, so a caller that writes into
        /// it changes what later calls see. All three entries start empty.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "", "" };

        public override int CAType()
        {
            // TALVIROImp returns the same value, so both classes report one CA type.
            return 298;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sItem = new System.Text.StringBuilder();
            // These page-level variables are shared by the functions below. ClientSignCertSN,
            // ClientSignCertCN and CertYouXiaoQi store SignCert's output in strSignCert, and
            // CertSubjectKeyID and Encrypt store EncCert's output in strEncryptCert.
            sItem.AppendLine("var strSignCert='';var strEncryptCert=''; var userPin='';");
            // Logs in with an empty PIN. A false result shows an alert and returns false, and an
            // exception goes to ThrowEx instead.
            sItem.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  if(!$$('VALLEMEXToolKits').SOF_Login('','')){alert('打开Key失败');return false;}return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // The serial is returned exactly as the control gives it, spaces included, so it can
            // differ from TALVIROImp.GetCertSN.
            sItem.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ strSignCert = this.SignCert();var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 2);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Reads code 23 from the signing certificate, the same code TALVIROImp.GetCertUnitName
            // uses, and copies it into the [PID]CN field.
            sItem.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ strSignCert = this.SignCert();var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 23); $$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Any function that calls SignCert also refreshes the [PID]PublicKey field, because
            // the exported certificate is written there before it is returned.
            sItem.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('VALLEMEXToolKits').SOF_ExportUserCert('');$$('[PID]PublicKey').value = rtn;return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.EncCert = function () {try{var rtn = $$('VALLEMEXToolKits').SOF_ExportExChangeUserCert(''); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('VALLEMEXToolKits').SOF_GetDeviceInfo(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Takes code 18 from the certificate that EncCert exports, not from the signing one,
            // which matches TALVIROImp.GetCertSKID.
            sItem.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{strEncryptCert = this.EncCert(); var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strEncryptCert, 18); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('SZQZToolKits').GetStampStrs();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ strSignCert = this.SignCert();var rtn = $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 162); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // ThrowEx is called unconditionally inside the try, so if it throws, the catch calls
            // ThrowEx again with the second message.
            sItem.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ ThrowEx('FJCA暂不支持公告签章。');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Calls InitClientCert and SignCert first, so a successful signing leaves the
            // PublicKey, OrgData and DS fields all filled.
            sItem.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ this.InitClientCert();this.SignCert();$$('[PID]OrgData').value=OrgData;var rtn = $$('VALLEMEXToolKits').SOF_SignData('',OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sItem.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('VALLEMEXToolKits').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sItem.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ this.InitClientCert(); strEncryptCert = this.EncCert(); var rtn = $$('VALLEMEXToolKits').SOF_PubKeyEncryptLongData(strEncryptCert, OrgData); return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // An empty result from VALLEMEXToolKits triggers one retry through the GALVABEXToolKits
            // object.
            sItem.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ if (!$$('VALLEMEXToolKits').SOF_Login('','')){alert('打开Key失败');return'';} var rtn = $$('VALLEMEXToolKits').SOF_PriKeyDecryptLongData('', JiaMiData);if(rtn=='') rtn = this.Decrypt1(JiaMiData);return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Opens the key through GALVABEXToolKits with an empty password. If that call returns
            // false, it shows an alert and returns '', and whatever it returns becomes Decrypt's
            // result.
            sItem.AppendLine("EpCaObj.prototype.Decrypt1 = function (JiaMiData) {try{ if ($$('GALVABEXToolKits').OpenUSBKeyWithPassword('')==false){alert('打开Key失败');return'';} return  $$('GALVABEXToolKits').SOF_PriKeyDecryptLongData('', JiaMiData);  }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            sItem.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ strSignCert = this.SignCert(); return $$('VALLEMEXToolKits').SOF_GetCertInfo(strSignCert, 8);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 2 for an empty password without touching the key, 1 on a successful login,
            // and 0 after calling SOF_Reset on a failed one.
            sItem.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''){return 2;} if($$('VALLEMEXToolKits').SOF_Login('',pwd)){ return 1;}else {$$('VALLEMEXToolKits').SOF_Reset();return 0;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // These five functions call an iWebOA object with no try/catch around them, and no tag
            // from EpClientObj has that id.
            sItem.AppendLine("EpCaObj.prototype.CPUID = function () { return $$('iWebOA').GetCPUID();}");
            sItem.AppendLine("EpCaObj.prototype.HardDeskID4WMI = function (pwd) { return $$('iWebOA').GetHardDeskID4WMI();}");
            sItem.AppendLine("EpCaObj.prototype.MotherBoardSerialNumber = function () { return $$('iWebOA').GetMotherBoardSerialNumber();}");
            sItem.AppendLine("EpCaObj.prototype.GetMac = function (type) { return $$('iWebOA').GetMac(type); }");
            sItem.AppendLine("EpCaObj.prototype.DriverVersion = function (code) { return $$('iWebOA').GetDevVersion(code); }");
            return sItem;
        }

        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sItem = new System.Text.StringBuilder();
            // Each id here is the name the script looks up with $$, so renaming a tag without
            // changing the script breaks every call that uses it.
            sItem.AppendLine("<object classid='clsid:ACD21A1B-CF6F-4AA4-94A5-56A5C90F896A' height='0' width='0' id='VALLEMEXToolKits' ></object>");
            sItem.AppendLine("<object classid='clsid:9FF53C16-609D-4727-803A-F5DA20CFC3CF' height='0' width='0' id='SZQZToolKits' ></object>");
            sItem.AppendLine("<object classid='CLSID:B5C01095-0313-4B22-93E2-CA53011CD003' height='0' width='0' id='GALVABEXToolKits'></object>");
            return sItem;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new System.Text.StringBuilder();
        }

        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 for any input without reading strPwd, the same value the script's CheckPin
            // gives for an empty password.
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }
    }
}
