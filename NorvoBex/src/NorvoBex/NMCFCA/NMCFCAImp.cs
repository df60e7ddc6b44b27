/*
 * Specializes NMCA.NMCAImp with its own type code and browser integration. EpClientObj emits three
 * object tags, and EpClientJS emits script functions that look those tags up by id and keep
 * certificate identifiers in page variables; the inherited UseCustomLayOut flag chooses between
 * two script variants. On the server, DataVerifyOnServer defers to the base class but maps any
 * exception to "1". GetDeviceNum hosts an ActiveX control in a form it never displays and returns
 * what that control's WebGetKeySn call reports.
 */
using System;
using System.Text;

namespace NorvoBex.NMCFCA
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class NMCFCAImp : NMCA.NMCAImp
    {
        /// <summary>
        /// CA类型int
        /// 0 :综合证书  CA
        ///	1: 司法电子认证 （广东省）
        /// 2: 卓望CA
        /// 3:成都CA
        /// 4:CFCA
        /// 5:北京CA
        /// 6:上海CA
        /// 7:广西CA
        /// 8:无锡CA
        /// 9:工行 CA
        /// 10:卓望上海
        /// 11: 桂软CA
        /// 12: 广州CA
        /// 13: 河北CA
        /// 14: 国浩CA
        /// 15: 广州数安
        /// 16: 江苏CA
        /// 17: 福建CA
        /// 18：广东CA
        /// 19：中金中电
        /// 20:TCTrust
        /// 21:武汉CA
        /// 22:河北CA天威
        /// 23:数安时代CA(深圳)
        /// 24:广东世纪速成
        ///	25:安徽CA
        /// 26:中企CA
        /// 27:天津CA
        /// 28:重庆CA
        /// 29:广州CA(俊杰)
        /// 30:广州电子好多
        /// 31:广州PAN-POLY-CA
        /// 32:西藏CA
        /// 33:江西省CA
        /// 34:安徽信得CA
        /// 35:广州CA
        /// 36:广州天威CA工程
        /// 37:湖北CA
        /// 38:国家身份认证系统
        /// 39:国家工商CA
        /// 40:江苏徐州CA
        /// 	41:湖南CA
        ///	42:浙江CA
        ///	43:辽宁CA
        ///	44:贵州CA
        ///	45:山东CA
        /// 46:甘肃CA
        /// 47:数安时代CA(珠海)
        /// 48:三明CA
        /// 49:北京数字证书认证系统有限公司(BJCA)
        /// 50:云南CA
        /// 	51:北京CA-2
        ///	52:鄂尔多斯CA
        ///	53:陕西CA
        /// 54:上海CA安全技术数字证书
        /// 55:数安时代CA(厦门)
        /// 56:厦门CA
        /// 57:桂林CA
        /// 58:北京天威诚信CA
        /// 59:湖州CA
        /// 60:航天数安CA
        /// 61:金融CA
        /// 62:宁夏CA
        /// 63:瑞琴CA
        /// 64:HikChina CA(杭州)
        /// 65:四川CA
        /// 66:赣鄱大码
        /// 67:北京安证通CA
        /// 68:北京中金CA
        /// 69：山东CA天桥安全
        /// 70：内蒙古包头CA
        /// 71：江西吉安CA
        /// 72：广州CA工程方舟
        /// 73：福建CA三明
        /// 74：重庆CA山次政进
        /// 75：山东聊城CA
        /// 76：江西好多CA
        /// 77：贵州CA方正
        /// </summary>
        /// <returns>
        /// CA类型int
        /// 0 :综合证书  CA
        ///	1: 司法电子认证 （广东省）
        /// 2: 卓望CA
        /// 3:成都CA
        /// 4:CFCA
        /// 5:北京CA
        /// 6:上海CA
        /// 7:广西CA
        /// 8:无锡CA
        /// 9:工行 CA
        /// 10:卓望上海
        /// 11: 桂软CA
        /// 12: 广州CA
        /// 13: 河北CA
        /// 14: 国浩CA
        /// 15: 广州数安
        /// 16: 江苏CA
        /// 17: 福建CA
        /// 18：广东CA
        /// 19：中金中电
        /// 20:TCTrust
        /// 21:武汉CA
        /// 22:河北CA天威
        /// 23:数安时代CA(深圳)
        /// 24:广东世纪速成
        ///	25:安徽CA
        /// 26:中企CA
        /// 27:天津CA
        /// 28:重庆CA
        /// 29:广州CA(俊杰)
        /// 30:广州电子好多
        /// 31:广州PAN-POLY-CA
        /// 32:西藏CA
        /// 33:江西省CA
        /// 34:安徽信得CA
        /// 35:广州CA
        /// 36:广州天威CA工程
        /// 37:湖北CA
        /// 38:国家身份认证系统
        /// 39:国家工商CA
        /// 40:江苏徐州CA
        /// 	41:湖南CA
        ///	42:浙江CA
        ///	43:辽宁CA
        ///	44:贵州CA
        ///	45:山东CA
        /// 46:甘肃CA
        /// 47:数安时代CA(珠海)
        /// 48:三明CA
        /// 49:北京数字证书认证系统有限公司(BJCA)
        /// 50:云南CA
        /// 	51:北京CA-2
        ///	52:鄂尔多斯CA
        ///	53:陕西CA
        /// 54:上海CA安全技术数字证书
        /// 55:数安时代CA(厦门)
        /// 56:厦门CA
        /// 57:桂林CA
        /// 58:北京天威诚信CA
        /// 59:湖州CA
        /// 60:航天数安CA
        /// 61:金融CA
        /// 62:宁夏CA
        /// 63:瑞琴CA
        /// 64:HikChina CA(杭州)
        /// 65:四川CA
        /// 66:赣鄱大码
        /// 67:北京安证通CA
        /// 68:北京中金CA
        /// 69：山东CA天桥安全
        /// 70：内蒙古包头CA
        /// 71：江西吉安CA
        /// 72：广州CA工程方舟
        /// 73：福建CA三明
        /// 74：重庆CA山次政进
        /// 75：山东聊城CA
        /// 76：江西好多CA
        /// 77：贵州CA方正
        /// </returns>
        public override int CAType()
        {
            // Type code 70; NETCA_JGImp reports 71.
            return 70;
        }
        /// <summary>
        /// Any exception escaping the inherited server verification becomes "1"; a value returned
        /// by the base passes through unchanged.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                return base.DataVerifyOnServer(OrgDate, Cer, Ds);
            }
            catch (Exception)
            {
                return "1";
            }
        }
        /// <summary>
        /// 获取CA客户端js
        /// </summary>
        /// <returns>CA客户端js</returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // The custom variant only returns values. The other variant also writes most results
            // into the page's [PID]-prefixed fields, such as SN, CN, PublicKey, EPublicKey,
            // DeviceNum, QZ, YXQ, OrgData and DS.
            if (UseCustomLayOut)
            {
                // InitClientCert opens the default signing certificate and stores its item 2 in
                // the page variable SignSn. Later functions reopen that certificate by SignSn, so
                // InitClientCert must run first.
                script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if($$('AXSecurity').OpenCert(0, '', 1)){ SignSn=$$('AXSecurity').GetCertInfo(2,''); return true;}else{return false;} }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ if($$('AXSecurity').OpenCert(2,SignSn,1)){return $$('AXSecurity').GetCertInfo(2,'');} }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // substring(3) drops the first three characters of the returned value before
                // returning it.
                script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if($$('AXSecurity').OpenCert(2,SignSn,1)){return $$('AXSecurity').GetCertInfo(1,'CN').substring(3);}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.SignCert = function () {try{if($$('AXSecurity').OpenCert(2,SignSn,1)){ return $$('AXSecurity').GetCertInfo(5,'');}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                // EncCert also records the encryption certificate's item 2 in EncSn, which
                // CertSubjectKeyID later uses to reopen that certificate.
                script.AppendLine("EpCaObj.prototype.EncCert = function () {try{ if($$('AXSecurity').OpenCert(0,'',2)){EncSn=$$('AXSecurity').GetCertInfo(2,'');return $$('AXSecurity').GetCertInfo(5,'');}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // If EncSn is set and reopening succeeds, the identifier comes from that
                // certificate; otherwise the default encryption certificate is opened. When every
                // open fails, the function returns undefined, as do the other functions whose if
                // has no else.
                script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ if(EncSn != '' && $$('AXSecurity').OpenCert(2,EncSn,2)){ return $$('AXSecurity').GetCertInfo(4,'');}else { if($$('AXSecurity').OpenCert(0,'',2)) {return $$('AXSecurity').GetCertInfo(4,'');  } }}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('AXSecurity').GetCertEndDate();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // The signer is selected by SignSn before signing, so SignData also depends on
                // InitClientCert having run.
                script.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ if($$('AXSecurity').SetSignerCert(2,SignSn)){ return $$('AXSecurity').SignString(OrgData, false);}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('AXSecurity').VerifyString(SinInfo, false,true, OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if($$('AXSecurity').AddRecipientCert(0,'')){ return $$('AXSecurity').EncryptString(OrgData);}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // An empty decryption result shows an alert and returns undefined instead of
                // throwing.
                script.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var rtn = $$('AXSecurity').DecryptString(JiaMiData); if(rtn!='') return rtn; else alert('解密失败！！');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // Bfjg returns a fixed issuer string without querying the device.
                script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = NMG Certificate Authority Center,O = NMG CA,C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                // The same ReadSealInfo routine as NETCA_JGImp's script: -1 selects every seal,
                // and each entry is index-name@@@data joined by |||.
                script.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            else
            {
                // Identical to the custom variant's InitClientCert; the differences start with the
                // field writes in the functions below.
                script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if($$('AXSecurity').OpenCert(0, '', 1)){ SignSn=$$('AXSecurity').GetCertInfo(2,''); return true;}else{return false;} }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ if($$('AXSecurity').OpenCert(2,SignSn,1)){var rtn = $$('AXSecurity').GetCertInfo(2,''); $$('[PID]SN').value=rtn; return rtn;} }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if($$('AXSecurity').OpenCert(2,SignSn,1)){var rtn = $$('AXSecurity').GetCertInfo(1,'CN').substring(3); $$('[PID]CN').value=rtn; return rtn;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.SignCert = function () {try{if($$('AXSecurity').OpenCert(2,SignSn,1)){ var rtn = $$('AXSecurity').GetCertInfo(5,''); $$('[PID]PublicKey').value=rtn; return rtn;}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.EncCert = function () {try{ if($$('AXSecurity').OpenCert(0,'',2)){ EncSn=$$('AXSecurity').GetCertInfo(2,'');var rtn = $$('AXSecurity').GetCertInfo(5,''); $$('[PID]EPublicKey').value=rtn; return rtn;}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('pExt').WebGetKeySn(); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // In this variant the CK field is written only on the fallback path. When EncSn
                // reopens the certificate, the value is returned without being stored.
                script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ if(EncSn != '' && $$('AXSecurity').OpenCert(2,EncSn,2)){ return $$('AXSecurity').GetCertInfo(4,'');}else { if($$('AXSecurity').OpenCert(0,'',2)) { var rtn = $$('AXSecurity').GetCertInfo(4,''); $$('[PID]CK').value=rtn; return rtn; } }}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('AXSecurity').GetCertEndDate(); $$('[PID]YXQ').value=rtn; return rtn ;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // OrgData is written to its field before signing, so it is set even when
                // SetSignerCert fails.
                script.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{  $$('[PID]OrgData').value=OrgData; if($$('AXSecurity').SetSignerCert(2,SignSn)){ var rtn = $$('AXSecurity').SignString(OrgData, false); $$('[PID]DS').value=rtn; return rtn; }}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('AXSecurity').VerifyString(SinInfo, false,true, OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if($$('AXSecurity').AddRecipientCert(0,'')){ return $$('AXSecurity').EncryptString(OrgData);}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn = $$('AXSecurity').DecryptString(JiaMiData); if(rtn!='') return rtn; else alert('解密失败！！');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = NMG Certificate Authority Center,O = NMG CA,C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                script.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            return script;
        }
        /// <summary>
        /// 获取CA客户端obj
        /// </summary>
        /// <returns>CA客户端obj</returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            // AXSecurity, pObj and pExt are the ids EpClientJS's functions look up, so this markup
            // and that script must be used together.
            script.AppendLine("<object classid='clsid:F5A1E785-0D4A-4E07-A3E7-15B1D3AF52E6' height='0' width='0' id='AXSecurity'></object>");//证书控件
            script.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");//签章控件
            script.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");//证书器设备控件
            return script;
        }
        /// <summary>
        /// 获取CAjs序列化
        /// </summary>
        /// <returns>CAjs序列化</returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder rather than null.
            return new StringBuilder();
        }
        /// <summary>
        /// CA动态注册，无需dll就可调用Axd
        /// </summary>
        /// <returns>CA动态注册，无需dll就可调用Axd</returns>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 开发商标识
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// 提供口令认证
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 without examining strPwd; the generated CheckPin likewise returns 1 for
            // any input.
            return 2;
        }
        /// <summary>
        /// 获取设备唯一标识
        /// </summary>
        public override string GetDeviceNum()
        {
            // Declared outside the try so finally can dispose it; it stays null if the constructor
            // throws, which the finally checks.
            AxiSignaturePortalLib.AxiSignaturePortal x = null;
            try
            {
                x = new AxiSignaturePortalLib.AxiSignaturePortal();
                ((System.ComponentModel.ISupportInitialize)(x)).BeginInit();
                // Between BeginInit and EndInit the control is added to a new Form, so the ActiveX
                // control has a container before it is used; the form is never shown.
                System.Windows.Forms.Form mf = new System.Windows.Forms.Form();
                mf.Controls.Add(x);
                ((System.ComponentModel.ISupportInitialize)(x)).EndInit();
                // Called with false before the serial is read.
                x.WebShowInternalMsg(false);
                // This is the same WebGetKeySn call the page script's DeviceNum makes on pExt.
                return x.WebGetKeySn();
            }
            catch (Exception exp)
            {
                WriteLog(LogLevel.Error, "NMCFCA驱动获取硬件介质号异常：" + exp.Message + System.Environment.NewLine + "NMCFCA错误堆栈为：" + exp.StackTrace);
                // Unlike most methods in these adapters, the error is logged and then rethrown, so
                // callers receive the exception instead of a fallback value.
                throw exp;
            }
            finally
            {
                if (x != null)
                {
                    // The control is disposed on both success and failure, after the return value
                    // has been read.
                    x.Dispose();
                }
            }
        }
    }
}
