/*
 * Implements the CommonCA contract on top of four COM controls. The signing, verifying and
 * encrypting controls are created late-bound from their CLSIDs in CAInit and are called through
 * Type.InvokeMember, while decryption goes through the AxDeCryptAx host taken from a Form1
 * instance. CAInit has to run before the certificate, signing, encryption and decryption methods,
 * because they dereference the fields it fills; CAClose sets those fields back to null. Most
 * methods catch exceptions, log them with WriteLog and return a failure value such as "", 0, "0"
 * or "1"; GetDeviceNum logs and rethrows instead. EpClientObj and EpClientJS separately emit HTML
 * object tags and JavaScript methods so that a browser page can call the same controls by element
 * id.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using NorvoBex.CYRAVEX.AxDeCryptAxLib;
namespace NorvoBex.CYRAVEX
{
    /// <summary>
    /// 驱动内控件的clsid设置
    /// 签名 ClsidAttribute("6F54C9D1-B2CB-4EA7-9A1A-617070FBCF66")、
    /// 验签 ClsidAttribute("D3CEF8FA-3255-4FB1-9C72-5BFC39A546D9")、
    /// 加密 ClsidAttribute("384ED463-729D-48FC-8553-DEDBA33826D6")
    /// 解密 ClsidAttribute("F87E0652-4EF7-403E-802C-1BAF0A74920A")
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class CYRAVEXImp: CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID; the second entry is the ProgID registered for the
        /// AxDeCryptAx wrapper class.
        /// </summary>
        private readonly string[] ProgIDS = {"XSPDFCOMSDKEP.ActiveXCtrl.1", "DECRYPTAX.DeCryptAxCtrl.1"};


        /// <summary>
        /// The three object-typed fields hold late-bound COM instances, so every call on them is
        /// resolved by name at run time and a misspelled member or a wrong argument count only
        /// fails inside the caller's try block.
        /// </summary>
        private object g_clsCFSign; //驱动签名控件全局对象                     
        private object g_clsCFVerify; //驱动验签控件全局对象
        private object g_clsCFEncryptData; //驱动加密控件全局对象
        /// <summary>
        /// Each AxDeCryptAx method throws InvalidActiveXStateException while its control is not
        /// attached; GetDecryptSK catches that and returns "".
        /// </summary>
        public AxDeCryptAx g_clsCFDeCryptAx; //驱动解密控件全局对象

        #region 初始化组件

        /// <summary>
        /// Holds the form that contains the control referenced by g_clsCFDeCryptAx.
        /// </summary>
        private Form1 frm;
        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 47;//打印日志用
        }
        //驱动中指控件全局对象
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// 硬件初始化
        ///</summary>
        ///<returns>0:失败  1:成功</returns>
        public override int CAInit(int CAType)
        {
            // The controls are created in order (sign, verify, encrypt, then the form). If any
            // step throws, the remaining steps are skipped and the method returns 0, but the
            // fields assigned before the failure stay set.
            try
            {
                //Guid类对象实例化
                Guid gs = new Guid("6F54C9D1-B2CB-4EA7-9A1A-617070FBCF66"); 
                //根据指定guid得到类型，無伴绑定	
                Type signControlType = Type.GetTypeFromCLSID(gs);
                //根据获取到的类型产生实例
                g_clsCFSign = Activator.CreateInstance(signControlType);

                // Activator.CreateInstance throws when this CLSID is not registered on the
                // machine, which ends up in the catch below.
                Guid gs1 = new Guid("D3CEF8FA-3255-4FB1-9C72-5BFC39A546D9"); //Guid类对象实例化
                Type verifyControlType = Type.GetTypeFromCLSID(gs1); //根据指定guid得到类型
                g_clsCFVerify = Activator.CreateInstance(verifyControlType); //根据获取到的类型产生实例
                
                Guid gs2 = new Guid("384ED463-729D-48FC-8553-DEDBA33826D6"); //Guid类对象实例化
                Type encryptControlType = Type.GetTypeFromCLSID(gs2); //根据指定guid得到类型
                g_clsCFEncryptData = Activator.CreateInstance(encryptControlType); //根据获取到的类型产生实例


                // Decryption is called through the typed AxDeCryptAx host rather than by
                // reflection, so that control is taken from a form that already contains it.
                frm = new Form1();
                g_clsCFDeCryptAx = frm.axDeCryptAx1;
                
                
                return 1;
            }
            catch(Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCFCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 关闭硬件
        ///</summary>
        public override void CAClose()
        {
            // After this runs, the members that use these fields throw NullReferenceException
            // inside their try blocks and return their failure value. DataVerifyOnServer is the
            // exception, because it recreates the verify control when it is null.
            g_clsCFSign=null;
            g_clsCFVerify=null;
            g_clsCFEncryptData=null;
            g_clsCFDeCryptAx = null;
        }
        #endregion
        #region 证书初始化方法
        /// <summary>
        /// 证书初始化方法（检查是否已选中签名证书）
        ///</summary>
        /// <returns>0:失败  1:成功</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Returns 1 only when GetSelCertSign's string form is non-empty. If the control
                // returns null, the ToString call throws and the method returns 0 through the
                // catch.
                if (g_clsCFSign.GetType().InvokeMember("GetSelCertSign", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString() != "")
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCFCA证书初始化异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取数字证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
		{
			try
			{
                // Selecting with argument 1 comes before every read of the signing certificate's
                // data (see also GetCertConext and SignData); GetCertEncrypt passes 2 before
                // making the same GetCertConext call.
                g_clsCFSign.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { 1 });
                return g_clsCFSign.GetType().InvokeMember("GetCertSN", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString();
			}
			catch(Exception ex)
			{
				WriteLog(LogLevel.Error, "SCCFCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}

        /// <summary>
        /// 获取数字证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
		{	
			try 
			{
                // There is no SelectCert call here, so the value comes from whichever certificate
                // the control currently has selected. The same holds for GetCertValidDate and
                // GetCertDN.
                return g_clsCFSign.GetType().InvokeMember("GetCertUnitName", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString();
            }
			catch(Exception ex)
			{
				WriteLog(LogLevel.Error, "SCCFCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
        /// <summary>
        /// 获取数字证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
		{
			try 
			{
                return g_clsCFSign.GetType().InvokeMember("GetCertValidDate", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString();
		    }
			catch(Exception ex)
			{
				WriteLog(LogLevel.Error, "SCCFCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
        /// <summary>
        /// 获取数字证书发布者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // GetCertDN is invoked on the control with an empty argument array.
                return g_clsCFSign.GetType().InvokeMember("GetCertDN", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString();
            }
            catch(Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCFCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
		{
			try
			{
                // This reads the same control method as GetCertEncrypt; the only difference is the
                // SelectCert argument (1 here, 2 there).
                g_clsCFSign.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { 1 });
                return g_clsCFSign.GetType().InvokeMember("GetCertConext", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString();
			}
			catch(Exception ex)
			{
				WriteLog(LogLevel.Error, "SCCFCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
        /// <summary>
        /// 对数据进行Cell签名
        ///</summary>
        ///<returns>""  失败        其他 成功</returns>
        public override string SignData(string strData, short nDigest)
		{
			try
			{
                // The certificate is selected again on every call. nDigest is passed to the
                // control as a short, and on failure the original data is written to the log.
                g_clsCFSign.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { 1 });
                return g_clsCFSign.GetType().InvokeMember("SignData", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { strData, nDigest }).ToString();
            }
			catch(Exception ex)
			{
				WriteLog(LogLevel.Error, "SCCFCA签名异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
				return "";
			}
		}
        /// <summary>
        /// 对数据进行Cell验签
        ///</summary>
        ///<returns>0 失败        1 成功</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
		{
			try
			{
                // All seven arguments are forwarded unchanged and the control's result is returned
                // as a string; any exception yields "0".
                return g_clsCFVerify.GetType().InvokeMember("DataVerify", BindingFlags.InvokeMethod, null, g_clsCFVerify, new object[] { strOrgData, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify }).ToString();
            }
            catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "SCCFCA验签异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
				return "0";
			}
		}
        /// <summary>
        /// 服务器端验签方法
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
		public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
		{	
			try
			{   
				object rtn;
                // Recreates the verify control when it is null, so this method works even after
                // CAClose or without a successful CAInit.
                if (g_clsCFVerify == null)
                {
                    Guid gs2 = new Guid("D3CEF8FA-3255-4FB1-9C72-5BFC39A546D9"); //Guid类对象实例化
                    Type verifyControlType = Type.GetTypeFromCLSID(gs2); //根据指定guid得到类型
                    g_clsCFVerify = Activator.CreateInstance(verifyControlType); //根据获取到的类型产生实例
                }
                // The fixed trailing arguments 0, "", 0, 1 are the same ones the emitted
                // JavaScript VerifyData passes.
                rtn = g_clsCFVerify.GetType().InvokeMember("DataVerify", BindingFlags.InvokeMethod, null, g_clsCFVerify, new object[] { OrgDate, Cer, Ds, 0, "", 0 , 1}).ToString();
                // The result is inverted relative to the control: a control result of "1" returns
                // "0", and any other result, such as "0", returns "1". An exception also returns
                // "1".
                if (rtn != null && Convert.ToString(rtn) == "1")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
			catch(Exception ex)
			{
				WriteLog(LogLevel.Error, "SCCFCA服务器验签异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace);
				return "1";
			}	
		}
        /// <summary>
        /// 读取加密证书
        ///</summary>
        ///<returns>""  失败        其他 成功</returns>
        public override string GetCertEncrypt()
		{
			try
			{
                g_clsCFSign.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { 2 });
                return g_clsCFSign.GetType().InvokeMember("GetCertConext", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { }).ToString();
			}
			catch(Exception ex)
			{
				WriteLog(LogLevel.Error, "SCCFCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
        /// <summary>
        /// 对数据进行加密
        ///</summary>
        ///<returns>""  失败        其他 成功</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string rtn = "";
            // When a file exists at strCertPath, GetEnCryptSKEx encrypts with that certificate
            // file. Otherwise, including a null or empty path, for which File.Exists returns
            // false, GetEnCryptSK is called with the data alone.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tSCCFCA使用软证书加密");
                try
                {
                    rtn = g_clsCFEncryptData.GetType().InvokeMember("GetEnCryptSKEx", BindingFlags.InvokeMethod, null, g_clsCFEncryptData, new object[] { strData, strCertPath }).ToString();
                }
                catch(Exception ex)
                {
                    WriteLog(LogLevel.Error, "SCCFCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tSCCFCA使用CA锁加密");
                try
                {
                   rtn = g_clsCFEncryptData.GetType().InvokeMember("GetEnCryptSK", BindingFlags.InvokeMethod, null, g_clsCFEncryptData, new object[] { strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SCCFCA读Key加密异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return rtn;
        }
        /// <summary>
        /// 解密方法
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // An InvalidActiveXStateException from the wrapper, or a NullReferenceException
                // after CAClose, is caught here and produces "".
                return g_clsCFDeCryptAx.GetDeCryptSK(strData);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCFCA数据解密异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }	
        }
        #endregion
        #region 获取组件内部信息
        /// <summary>
        /// 获取JS方法
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder clientJS = new StringBuilder();

            // The custom-layout branch emits the same JavaScript methods but only returns results.
            // The default branch below also writes each result into a page element whose id starts
            // with the literal text [PID].
            if (UseCustomLayOut)
            {
                clientJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}"); 
                // Most element ids used in these scripts (DigitalSignOCX, DSVerifyOCX, EncryptOCX,
                // DeCryptOCX, CFAx) match the object tags emitted by EpClientObj.
                clientJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertSn(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                clientJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertUnitName();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                clientJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertConext();}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                clientJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertEncrypt();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                clientJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('CFAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                clientJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertKeyID();}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                clientJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('CFAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                clientJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('DigitalSignOCX').GetCertValidDate();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                clientJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                clientJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('DigitalSignOCX').SignData(OrgData, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // The script returns a boolean true only when the verify control returns the
                // string '1'.
                clientJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                clientJS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return $$('DigitalSignOCX').SignFile(FilePath, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                clientJS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ return ($$('DSVerifyOCX').FileVerify(FilePath, SingCerInfo, SignInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('文件验签出现异常!');}}");
                clientJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // The thrown message includes the control's ex.description.
                clientJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                // Bfjg returns a fixed issuer string without calling any control.
                clientJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // The arguments 1 and the provider-name string match those CheckUserPin passes on
                // the server side.
                clientJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

                return clientJS;
            }
            // The scripts in this branch each follow the same pattern: select a certificate where
            // needed, call the control, store the result in the matching [PID] element, then
            // return it.
            clientJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            clientJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            clientJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertUnitName();$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            clientJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            clientJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            clientJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            clientJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            clientJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            clientJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            clientJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // The original data is stored in the [PID]OrgData element before signing, and the
            // signature is stored in the [PID]DS element after signing.
            clientJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            clientJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            clientJS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return $$('DigitalSignOCX').SignFile(FilePath, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            clientJS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ return ($$('DSVerifyOCX').FileVerify(FilePath, SingCerInfo, SignInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('文件验签出现异常!');}}");
            clientJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            clientJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            clientJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            clientJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            return clientJS;
        }

        /// <summary>
        /// 组件
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder clientStr = new StringBuilder();
            // Each tag is zero-sized. The first three CLSIDs match the controls CAInit creates,
            // the fourth matches AxDeCryptAx's CLSID, and CFAx is the control used by the
            // DeviceNum and seal-info scripts.
            clientStr.AppendLine("<object classid='clsid:6F54C9D1-B2CB-4EA7-9A1A-617070FBCF66' height='0' width='0' id='DigitalSignOCX'></object>");
            clientStr.AppendLine("<object classid='clsid:D3CEF8FA-3255-4FB1-9C72-5BFC39A546D9' height='0' width='0' id='DSVerifyOCX'></object>");
            clientStr.AppendLine("<object classid='clsid:384ED463-729D-48FC-8553-DEDBA33826D6' height='0' width='0' id='EncryptOCX'></object>");
            clientStr.AppendLine("<object classid='clsid:F87E0652-4EF7-403E-802C-1BAF0A74920A' height='0' width='0' id='DeCryptOCX'></object>");
            clientStr.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'></object>");

            return clientStr;
        }
        /// <summary>
        /// 获取JS方法
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        /// <summary>
        /// 获取名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// PIN码校验
        ///</summary>
        ///<returns>0:PIN码错误        1:正确        2:校验异常</returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Adding the wrapper to a new form between BeginInit and EndInit lets the ActiveX
                // control be created before CheckUserPin is called on it.
                AxIWEBOALib.AxDocEdit ax = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(ax)).BeginInit();
                form.Controls.Add(ax);
                ((System.ComponentModel.ISupportInitialize)(ax)).EndInit();
                // Only a control result of exactly 1 counts as a correct PIN; any other value
                // returns 0, and an exception returns 2.
                if (ax.CheckUserPin(1, strPwd, "CIDC Cryptographic Service Provider For CFCA v1.0") == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCFCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }
        /// <summary>
        /// 获取Ukey硬件号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen ax = null;
            try
            {
                // Uses the same form-hosting pattern as CheckUserPin; ReadSerial(4) uses the same
                // argument as the emitted DeviceNum script.
                ax = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(ax)).BeginInit();
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                form.Controls.Add(ax);
                ((System.ComponentModel.ISupportInitialize)(ax)).EndInit();
                string deviceNum = ax.ReadSerial(4);
                ax.Dispose();
                // A null serial number is returned as "".
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                return deviceNum;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCCFCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SCCFCA错误堆栈为：" + ex.StackTrace);
                // Unlike the other members, this method rethrows after logging, so callers must
                // handle the exception themselves.
                throw ex;
            }
            finally
            {
            }
        }
        /// <summary>
        /// 获取证书类型
        ///</summary>
        ///<returns>0 单证书        1 双证书        2 ROOTCA证书         3 RA证书</returns>
        public override int GetCerType()
        {
            return 1;
        }
        #endregion
	}
}
