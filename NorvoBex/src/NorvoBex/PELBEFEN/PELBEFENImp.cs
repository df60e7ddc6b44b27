/*
 * Supplies the browser-side pieces for another certificate driver that inherits from a different
 * base driver class. EpClientObj emits six hidden object tags, and EpClientJS emits JavaScript
 * that defines EpCaObj prototype methods calling those controls by id through $$. Signing,
 * verification, encryption, decryption, seal reading and the key serial each go to their own
 * control. UseCustomLayOut picks one of two script variants: the custom one only returns values,
 * while the default one also copies most of them into page elements whose ids start with the
 * literal [PID] token. Both variants emit a ReadSealInfo helper that packs seal names and images
 * into one delimited string.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace NorvoBex.PELBEFEN
{
    /// <summary>
    /// Obsolete produces compiler warnings at each reference to this class but changes nothing at
    /// run time.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class PELBEFENImp : CFCA.CFCAImp
    {
        public override int CAType()
        {
            // Fixed type code for this driver, returned as-is.
            return 53;
        }
        //注册表信息
        private string[] ProgIDS = new string[2] { "", "" };

        /// <summary>
        /// 返回注册表信息数组
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the same two-element array of empty strings on every call, as a reference to
            // the field, not a copy.
            return ProgIDS;
        }

        /// <summary>
        /// 客户端脚本
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // One AppendLine per script definition, so each prototype method and the ReadSealInfo
            // helper sit on separate lines.
            StringBuilder sb = new StringBuilder();
            // This branch returns at its end, so the default block runs only when UseCustomLayOut
            // is false; each method exists in both blocks and the twins must be kept in step.
            if (UseCustomLayOut)
            {
                //初始化证书选择
                #region init

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

                #endregion

                #region client_sn
                // SelectCert(1) runs before each read, so the serial, subject name and certificate
                // content come from the certificate chosen under selector 1; EncCert and
                // CertSubjectKeyID switch to selector 2.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertSn(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region client_cn
                // The subject comes from GetCertUnitName exactly as returned, with no trimming.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertUnitName();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region sign_cert
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertConext();}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region enc_cert
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertEncrypt();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region device_no
                // DeviceNum reads the key serial through the pExt control and makes no certificate
                // selection.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region CertSubjectKeyID
                // CertSubjectKeyID reads the key id after selecting with 2, the same selector
                // EncCert uses.
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertKeyID();}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region qz_info
                // QianZhangInfo passes -1, which ReadSealInfo treats as "include every seal".
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region cert_youxiaoqi
                // CertYouXiaoQi makes no SelectCert call, so it reads from whatever selection the
                // DigitalSignOCX control currently holds.
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('DigitalSignOCX').GetCertValidDate();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region read_qz_info
                // ReadQianZhangInfo takes a zero-based seal index xh and returns only that seal's
                // entry, though the entry's label in the output is numbered from 1.
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                #endregion

                #region sign_data
                // SignData passes the data and the fixed string '0' to the signing control and
                // returns its result unchanged; no selection happens in the script.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('DigitalSignOCX').SignData(OrgData, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                #endregion

                #region ty_verify
                // Verification counts as successful only when DataVerify returns the string '1'.
                // Any other value yields false, and a thrown error goes to ThrowEx.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                #endregion

                #region jiami chuli
                // Encryption and decryption go to separate controls and take the data alone, with
                // no certificate selection in the script.
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                #endregion

                #region jiemi chuli
                // The decrypt error message appends ex.description, so whatever text the control's
                // error carries is shown to the user.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                #endregion

                #region BFJG

                // Bfjg returns a fixed issuer string from the script whatever key is inserted.
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                #endregion
                #region ReadSealInfo
                // ReadSealInfo returns '' unless pObj.LoadSignature(true) gives a falsy value. For
                // each index i it skips unless xh is -1 or equals i. It then appends i+1, '-', the
                // seal name, '@@@', and '|||'. Between '@@@' and '|||' goes the image data minus
                // its first 65 characters, passed through WebBase64Decode keyed by SerialNumber
                // and then WebBase64Encode. The last three characters are cut when the result
                // exceeds 10 characters. One seal named A with image text xyz gives 1-A@@@xyz|||
                // (12 characters) and returns 1-A@@@xyz; a shorter result returns ''.
                sb.AppendLine(@"function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                #endregion
                #region CheckPin
                // CheckPin makes a single CheckUserPin call with selector 1 and a named provider
                // string and returns its raw result, with no second attempt.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                #endregion
                // Leave before the default-mode block.
                return sb;
            }

            //+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++
            //默认模式处理
            #region init

            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            #endregion

            #region client_sn
            // Same read as the custom version, then the serial is stored in [PID]SN before being
            // returned.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region client_cn
            // The subject name is stored in [PID]CN.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertUnitName();$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region sign_cert
            // The signing certificate content goes to [PID]PublicKey, and the encryption
            // certificate below goes to [PID]EPublicKey.
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region enc_cert
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region device_no
            // The key serial is stored in [PID]DeviceNum; if WebGetKeySn throws, the element keeps
            // its earlier value.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region CertSubjectKeyID
            // Unlike its empty-string twin in the other driver, this CertSubjectKeyID stores the
            // real key id from selector 2 in [PID]CK.
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region qz_info
            // QianZhangInfo stores the combined all-seal string in [PID]QZ, while
            // ReadQianZhangInfo below returns a single seal without touching any element.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn= ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region cert_youxiaoqi
            // The validity date is stored in [PID]YXQ.
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region read_qz_info
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            #endregion

            #region sign_data
            // The original data is written to [PID]OrgData before signing, so it is set even if
            // SignData then throws; the signature reaches [PID]DS only when signing returns.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            #endregion

            #region ty_verify
            // From here on the script matches the custom-layout versions; none of these methods
            // write page elements.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            #endregion

            #region jiami chuli
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            #endregion

            #region jiemi chuli
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            #endregion

            #region BFJG

            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            #endregion
            #region ReadSealInfo
            // Same ReadSealInfo text as the custom branch; each branch emits its own copy, so both
            // must change together.
            sb.AppendLine(@"function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            #endregion
            #region CheckPin
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            #endregion
            // The builder is created fresh per call and belongs to the caller.
            return sb;
        }

        /// <summary>
        /// 对象处理标记
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Each tag embeds one zero-size control. The ids DigitalSignOCX, DSVerifyOCX,
            // EncryptOCX, DeCryptOCX, pObj and pExt are the names the script looks up through $$,
            // so renaming one here breaks the matching script methods.
            sb.AppendLine("<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>");
            sb.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            // pObj supplies the seal list read by ReadSealInfo, and pExt supplies the key serial
            // read by DeviceNum.
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return sb;
        }

        /// <summary>
        /// No client package name is supplied; the empty string is returned.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 设置自动输出内容
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {

            // A new empty builder on each call, so this driver adds no extra script to that
            // output.
            return new StringBuilder();
        }


        public override string ZhengShuType()
        {
            // Returns the certificate type code "2" as a string; nothing in this class derives it.
            return "2";
        }



        /// <summary>
        /// 写证书文件
        /// </summary>
        /// <param name="CertContent">证书内容</param>
        private void WriteCert(string CertContent)
        {
            string appPath;
            try
            {
                appPath = Application.StartupPath + "\\NorvoBex";//标书
                if (!Directory.Exists(appPath))
                {
                    Directory.CreateDirectory(appPath);
                }
            }
            catch (Exception ex)
            {
                appPath = System.Web.HttpContext.Current.Server.MapPath("~");
                if (!Directory.Exists(appPath))
                {
                    Directory.CreateDirectory(appPath);
                }
            }

            string certFile = appPath + "\\CertContent.txt";
            try
            {
                if (File.Exists(certFile))
                {
                    File.Delete(certFile);
                }
            }
            catch (Exception ex)
            {
                ShowLog("删除CertContent.txt失败,生成投标文件失败");
            }
            //写证书文件
            FileStream fs = File.Open(certFile, FileMode.Append, FileAccess.Write);
            byte[] contentBytes = Encoding.UTF8.GetBytes(CertContent);
            fs.Write(contentBytes, 0, contentBytes.Length);
            fs.Close();
        }


        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

    }


}
