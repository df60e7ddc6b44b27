/*
 * Drives a COM signing-device object to read certificates, sign, verify, encrypt and decrypt, and
 * emits matching browser script and object tags. CAInit creates the object from a fixed CLSID and
 * keeps it in XTXAPP. Most other members call that object through late-bound InvokeMember, so
 * CAInit must run before them. GetDeviceNum and CheckUserPin create a fresh instance of their own
 * instead. Most device calls first get a device ID from GetCertID, which keeps the text before the
 * first ';' of GetAllDeviceSN. Caught failures are logged through ShowLog and turned into "", "0",
 * 0 or 2.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace NorvoBex.BRAMEDEX
{
    class BRAMEDEXImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into it changes what
        /// later calls see.
        /// </summary>
        private String[] ProgIDS = { "iWebPDF.PDFReader", "XTXAppCOM.XTXApp.1" };

        /// <summary>
        /// CAInit sets this late-bound device object and CAClose clears it. While it is null, every
        /// member that uses it throws inside its try block and falls back to its failure value.
        /// </summary>
        private object XTXAPP;

        public override int CAType()
        {
            return 202;
        }

        public override String[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // The same CLSID appears in the object tag with id XTXAPP from EpClientObj, so
                // server and browser code use the same component. If GetTypeFromCLSID or
                // CreateInstance fails, control lands in the catch and the result is 0.
                Type xtxAppType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                XTXAPP = Activator.CreateInstance(xtxAppType);
                return 1;
            }
            catch (Exception ee)
            {
                ShowLog("BRAMEDEX驱动初始化异常：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace);
                return 0;
            }

        }

        public override void CAClose()
        {
            // Only the reference is dropped. Later calls fail into their catch blocks until CAInit
            // runs again.
            XTXAPP = null;
        }


        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            try
            {
                // No certificate setup happens here; the arguments play no part and 1 is reported
                // unconditionally.
                return 1; //成功为：1，失败返回：0
            }
            catch (Exception ee)
            {
                ShowLog("BRAMEDEX证书初始化异常：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace);
                return 0;
            }
        }

        //获取证书ID亦是获取设备号
        public String GetCertID()
        {
            try
            {
                // GetAllDeviceSN returns a ';'-separated list and only the first entry is kept,
                // e.g. "A1;B2;" gives "A1". With no ';', IndexOf is -1 and Substring throws; a
                // null result throws at ToString. Either way the catch returns "".
                String strOption = XTXAPP.GetType().InvokeMember("GetAllDeviceSN", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { }).ToString();
                strOption = strOption.Substring(0, strOption.IndexOf(";"));
                return strOption;
            }
            catch (Exception)
            {
                ShowLog("获取证书信息失败，请检查您的锁是否插好！");
                return "";
            }
        }

        //获取签名证书序列号
        public override String GetCertSN()
        {
            try
            {
                // The exported signing certificate is passed unchanged into SOF_GetCertInfo, whose
                // integer argument selects the field returned. This method returns whatever code 2
                // yields.
                Object strCert = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { GetCertID() });
                String rtn = XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { strCert, 2 }).ToString();
                return rtn;
            }
            catch (Exception ee)
            {
                ShowLog("BRAMEDEX证书获取序列号异常：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace);
                return "";
            }
        }
        //获取使用者单位名称
        public override String GetCertUnitName()
        {
            try
            {
                Object strCert = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { GetCertID() });
                String rtn = XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { strCert, 17 }).ToString();
                // Drops the last six characters of the returned field, e.g. a 20-character value
                // becomes its first 14. A value shorter than six makes Substring throw, and the
                // method returns "".
                rtn = rtn.Substring(0, rtn.Length - 6);
                return rtn;
            }
            catch (Exception ee)
            {
                ShowLog("BRAMEDEX证书获取单位名称异常：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace);
                return "";
            }
        }
        //获取证书有效期
        public override String GetCertValidDate()
        {
            try
            {
                Object strCert = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { GetCertID() });
                Object a_endDate = XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { strCert, 12 });
                // Assumes the field has at least eight characters and joins characters 0–3, 4–5
                // and 6–7 with dashes, e.g. "ABCDEFGH123" becomes "ABCD-EF-GH". A shorter value
                // throws and yields "".
                String youXiaoQi = (a_endDate.ToString().Substring(0, 4) + "-" + a_endDate.ToString().Substring(4, 2) + "-" + a_endDate.ToString().Substring(6, 2)).ToString();
                return youXiaoQi;
            }
            catch (Exception ee)
            {
                ShowLog("BRAMEDEX证书获取证书有效期异常：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace);
                return "";
            }
        }
        //获取证书颁发者
        public override String GetCertDN(String WhichDN)
        {
            try
            {

                Object strCert = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { GetCertID() });
                Object a_endDate = XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { strCert, 12 });
                // Returns the field for code 34 of the device's signing certificate, the same code
                // the Bfjg script function reads.
                Object rtn = XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { strCert, 34 });
                return rtn.ToString();
            }
            catch (Exception ee)
            {
                ShowLog("BRAMEDEX证书获取证书颁发者异常：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace);
                return "";
            }

        }
        //获取签名证书公钥
        public override String GetCertConext()
        {
            try
            {
                // Returns the exported signing certificate text itself, the same value the
                // SignCert script writes into its PublicKey field.
                Object rtn = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { GetCertID() });
                return rtn.ToString();
            }
            catch (Exception ee)
            {
                ShowLog("BRAMEDEX证书获取签名证书公钥异常：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace);
                return "";
            }
        }
        //签名明文数据
        public override String SignData(String strData, short nDigest)
        {
            try
            {
                String CerID = GetCertID();
                // The device signs with the certificate chosen by the first device ID; nDigest is
                // not passed to the device.
                Object rtn = XTXAPP.GetType().InvokeMember("SOF_SignData", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { CerID, strData });
                return rtn.ToString();
            }
            catch (Exception ee)
            {
                // The log entry includes the full original text, so large or sensitive inputs end
                // up in the log.
                ShowLog("BRAMEDEX签名异常：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        //验证签名
        public override String DataVerify(String strOrgData, String strCer, String StrDs, short nDigest,
                                         String strAddress, short intPort, short intSerVerify)
        {

            try
            {
                // Convert.ToBoolean accepts the COM result whether it is a bool or text such as
                // "True". True maps to "1" and false to "0". An exception also gives "0", so
                // callers cannot tell a failed call from a rejected signature.
                Boolean rtn = Convert.ToBoolean(XTXAPP.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { strCer, strOrgData, StrDs }));
                if (rtn == true)
                    return "1";
                else
                    return "0";
            }
            catch (Exception ee)
            {
                ShowLog("BRAMEDEX验签异常：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        //验证签名
        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            // This driver offers no server-side verification, so the result is always "0".
            return "0";
        }

        //获取当前加密证书公钥
        public override String GetCertEncrypt()
        {
            try
            {
                // Exports the exchange certificate, not the signing one. GetEncryptSK's device
                // branch encrypts to this same certificate, and GetDecryptSK decrypts on the same
                // device.
                Object rtn = XTXAPP.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { GetCertID() });
                return rtn.ToString();
            }
            catch (Exception ee)
            {
                ShowLog("BRAMEDEX证书获取加密证书公钥异常：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace);
                return "";
            }

        }

        //加密
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            String rtn = "";
            // An existing file path selects a certificate on disk. Any other value, including null
            // or empty, falls through to the device's exchange certificate.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tBRAMEDEX使用软证书加密");
                //去掉证书文件的首尾标记行和换行，只保留Base64内容
                String strCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // Removing both carriage returns and line feeds makes Windows and Unix line
                // endings give the same single-line Base64 text.
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    rtn = XTXAPP.GetType().InvokeMember("SOF_EncryptData", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { strCert, strData }).ToString();
                }
                catch (Exception ee)
                {
                    ShowLog("BRAMEDEX证书公钥加密异常：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace);
                    rtn = "";
                }
            }
            else
            {
                ShowLog("\tBRAMEDEX使用CA锁加密");
                try
                {
                    String CerID = GetCertID();
                    // The certificate object goes straight into SOF_EncryptData without being
                    // converted, as in the file branch's string case.
                    Object strCert = XTXAPP.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { CerID });
                    rtn = XTXAPP.GetType().InvokeMember("SOF_EncryptData", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { strCert, strData }).ToString();
                }
                catch (Exception ee)
                {
                    ShowLog("BRAMEDEX读Key加密异常：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace);
                    rtn = "";
                }
            }
            // A failure in either branch leaves "" here, the same value the Encrypt script returns
            // when the device has no exchange certificate.
            return rtn;
        }

        //解密
        public override String GetDecryptSK(String strData)
        {
            try
            {
                String CerID = GetCertID();
                // Decryption runs on the device under the first device ID, pairing with data
                // encrypted to that device's exchange certificate.
                String rtn = XTXAPP.GetType().InvokeMember("SOF_DecryptData", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { CerID, strData }).ToString();
                return rtn;
            }
            catch (Exception ee)
            {
                ShowLog("BRAMEDEX数据解密异常：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace);
                return "";
            }
        }

        //返回js内容 EpClient.js
        public override StringBuilder EpClientJS()
        {
            // Each appended line defines one script function. [PID] stays literal text in the
            // output, and every '$$' lookup relies on the element ids emitted by EpClientObj.
            StringBuilder strBuffer = new StringBuilder();
            // Script twin of GetCertID. JavaScript substring(0,-1) yields '' instead of throwing,
            // so a list without ';' gives an empty ID. Only a failing device call reaches ThrowEx.
            strBuffer.AppendLine("function GetCertID() {try{var strOption = $$('XTXAPP').GetAllDeviceSN();return strOption.substring(0,strOption.indexOf(';'));}catch(ex){ThrowEx('读取锁信息出错！');}}");
            strBuffer.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            strBuffer.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var strCert=$$('XTXAPP').SOF_ExportUserCert(GetCertID()); var rtn = $$('XTXAPP').SOF_GetCertInfo(strCert,2);$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Trims six trailing characters exactly like GetCertUnitName, so server and browser
            // yield the same name.
            strBuffer.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var strCert=$$('XTXAPP').SOF_ExportUserCert(GetCertID()); var rtn = $$('XTXAPP').SOF_GetCertInfo(strCert,17); rtn = rtn.substring(0,rtn.length-6); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strBuffer.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('XTXAPP').SOF_ExportUserCert(GetCertID());$$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            strBuffer.AppendLine("EpCaObj.prototype.EncCert = function(){try{ var rtn = $$('XTXAPP').SOF_ExportExChangeUserCert(GetCertID()); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            strBuffer.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = GetCertID();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Always writes and returns an empty key identifier; nothing is read from the device.
            strBuffer.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // ReadSealInfo(-1) reads every seal; the xh argument is ignored. If the marker
            // 'BRAMEDEX-seal' is not present, this returns an empty string.
            strBuffer.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Same slicing as GetCertValidDate. JavaScript substring(4,6) takes an end index where
            // C# Substring(4,2) takes a length, so both pick characters 4–5.
            strBuffer.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var strCert=$$('XTXAPP').SOF_ExportUserCert(GetCertID());var endDate=$$('XTXAPP').SOF_GetCertInfo(strCert,12);var youXiaoQi=endDate.substring(0,4)+'-'+endDate.substring(4,6)+'-'+endDate.substring(6,8);var rtn = youXiaoQi; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            strBuffer.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var CerID=GetCertID();var rtn = $$('XTXAPP').SOF_SignData(CerID,OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            strBuffer.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('XTXAPP').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Returns '' as soon as the device yields empty exchange-certificate text, before any
            // encryption is attempted.
            strBuffer.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var CerID=GetCertID();var strCert=$$('XTXAPP').SOF_ExportExChangeUserCert(CerID);if(strCert==''){return '';}return $$('XTXAPP').SOF_EncryptData(strCert,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            strBuffer.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var CerID=GetCertID();var rtn= $$('XTXAPP').SOF_DecryptData(CerID,JiaMiData);return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            strBuffer.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var strCert=$$('XTXAPP').SOF_ExportUserCert(GetCertID());return $$('XTXAPP').SOF_GetCertInfo(strCert,34);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Codes line up with CheckUserPin: 1 accepted, 0 rejected. Here 2 means an empty
            // password, whereas the C# method uses 2 for an exception.
            strBuffer.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{if(pwd==''){return 2;} if($$('XTXAPP').SOF_Login(GetCertID(), pwd)){return 1;}else{return 0;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Reads seals from element 'pObj' only when LoadSignature(true) is falsy. An xh of -1
            // takes every seal; otherwise only index xh is taken. Each seal adds 'n-Name@@@', with
            // n counted from 1, then its image value minus the first 65 characters, decoded with
            // its serial number, re-encoded with the given alphabet and closed by '|||'. A result
            // over ten characters loses the last '|||'; anything else returns ''.
            strBuffer.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

            return strBuffer;

        }

        //返回XTXApp标签
        public override StringBuilder EpClientObj()
        {
            StringBuilder strBuffer = new StringBuilder();
            // Emits both elements the script needs: 'pObj' for ReadSealInfo, and 'XTXAPP', whose
            // CLSID matches CAInit, for every device call. Zero width and height keep them
            // invisible.
            strBuffer.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            strBuffer.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='XTXAPP'></object>");
            return strBuffer;
        }

        //返回js内容 EpClient4JS.js
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strBuffer = new StringBuilder();
            // No separate script is produced for this path, so an empty builder is returned.
            return strBuffer;

        }

        //返回js内容 
        public override String EpClientAxdName()
        {
            // No control name is supplied for this driver.
            return "";
        }

        public override string DecryptDataOnServer(string strdata)
        {
            // This driver offers no server-side decryption; the result is always "".
            return "";
        }

        public override bool NeedRootCheck()
        {
            // Reports that no root-certificate check is required for this driver.
            return false;
        }

        public override string GetDeviceNum()
        {
            Object pCATest = null;
            try
            {
                Type xtxAppType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));

                // Creates its own instance instead of using XTXAPP, so this works even if CAInit
                // never ran. The finally block only drops the local reference.
                pCATest = Activator.CreateInstance(xtxAppType);
                String strOption = pCATest.GetType().InvokeMember("GetAllDeviceSN", System.Reflection.BindingFlags.InvokeMethod, null, pCATest, new Object[] { }).ToString();
                // Same first-entry rule as GetCertID. A list without ';' throws here and ends in
                // the catch with "".
                String device = strOption.Substring(0, strOption.IndexOf(";"));
                return device;
            }
            catch (Exception ee)
            {
                ShowLog("BRAMEDEX驱动获取硬件介质号异常：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace);
                return "";
            }
            finally
            {
                pCATest = null;
            }
        }

        public override int CheckUserPin(string strPwd)
        {
            Object pCATest = null;
            try
            {
                Type xtxAppType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));

                pCATest = Activator.CreateInstance(xtxAppType);
                String strOption = pCATest.GetType().InvokeMember("GetAllDeviceSN", System.Reflection.BindingFlags.InvokeMethod, null, pCATest, new Object[] { }).ToString();
                String device = strOption.Substring(0, strOption.IndexOf(";"));
                // The login result is compared as text with "True", the string form of a .NET
                // true. Any other value counts as a wrong PIN (0), and an exception gives 2.
                String isverify = pCATest.GetType().InvokeMember("SOF_Login", System.Reflection.BindingFlags.InvokeMethod, null, pCATest, new Object[] { device, strPwd }).ToString();
                if (isverify == "True")
                {
                    return 1;//密码校验成功
                }
                else
                {
                    return 0;//密码校验失败
                }

            }
            catch (Exception ee)
            {
                ShowLog("BRAMEDEX驱动密码校验失败：" + ee.Message + Environment.NewLine + "BRAMEDEX错误堆栈为：" + ee.StackTrace);
                return 2;
            }
            finally
            {
                pCATest = null;
            }

        }

        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<String, String> T_SignInfo()
        {

            // Fixed sample values for a sign-and-verify check, keyed by labels for the original
            // data, the public certificate and the signature value. All three are Base64 text, and
            // each call returns a new dictionary.
            Dictionary<String, String> signInfo = new Dictionary<String, String>() {
                { "数据原文","MQ=="},
                { "数据公钥","MIIElTCCBDmgAwIBAgIIeQAAvgABBFEwDAYIKoEcz1UBg3UFADCBlTELMAkGA1UEBhMCQ04xITAfBgNVBAgMGOaWsOeWhue7tOWQvuWwlOiHquayu+WMujEVMBMGA1UEBwwM5LmM6bKB5pyo6b2QMScwJQYDVQQKDB7mlrDnlobmlbDlrZfor4HkuaborqTor4HkuK3lv4MxETAPBgNVBAsMCOaWsOeWhkNBMRAwDgYDVQQDDAdYSkNBU00yMB4XDTE4MTEyMjA5MDY1MVoXDTI0MTEyMTA5MjgwMFowczELMAkGA1UEBhMCQ04xDzANBgNVBAgMBuaWsOeWhjEVMBMGA1UECgwM5rWL6K+V6K+B5LmmMRUwEwYDVQQLDAzmtYvor5Xor4HkuaYxJTAjBgNVBAMMHOa1i+ivleeUqOaKleagh+WNleS9jUI2MTEzNzEwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAATfNa/EoytGPXD2lIPYWW1c7Pw8bV0hGOHTgxyKzXBc4azxNUPWtFo0Vkkj1dVLmqlYPygfm20IgmWdhzxqiI66o4ICkDCCAowwDAYDVR0TBAUwAwEBADALBgNVHQ8EBAMCAMAwEQYJYIZIAYb4QgEBBAQDAgCAMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDASBgUqVgsHAQQJ1A2A86A1A7A1MBIGBSpWCwcIBAnUDYDzoDUDsDwwGwYIYIZIAXGFXAIED9gNegPONANQNddwO99gNjAfBgNVHSMEGDAWgBRyxUMJe5w/L/JeBXL/5THFPVGeVjCB1wYDVR0fBIHPMIHMMIHJoIHGoIHDhoGPbGRhcDovLzEyNC4xMTcuMjQ1LjY4OjM4OS9DTj1YSkNBU00yLENOPVhKQ0FTTTIsIE9VPUNSTERpc3RyaWJ1dGVQb2ludHMsIG89eGpjYT9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnSGL2h0dHA6Ly8xMjQuMTE3LjI0NS42ODo4ODgwL2Rvd25sb2FkL1hKQ0FTTTIuY3JsMIHdBggrBgEFBQcBAQSB0DCBzTCBjQYIKwYBBQUHMAKGgYBsZGFwOi8vMTI0LjExNy4yNDUuNjg6Mzg5L0NOPVhKQ0FTTTIsQ049WEpDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89eGpjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTA7BggrBgEFBQcwAoYvaHR0cDovLzEyNC4xMTcuMjQ1LjY4Ojg4ODAvZG93bmxvYWQvWEpDQVNNMi5jZXIwHQYDVR0OBBYEFKUaL6o0wSJwwyPJdc8GEkOYx/1+MAwGCCqBHM9VAYN1BQADSAAwRQIgWkVKa4D1QQ65RCK16+7V7qUNnX+Si/bSwPLwHq6EDmoCIQDh+zE/tYuwoPNWqKcYD+gVI7n73mxcIvlELyv2dqCq/g=="},
                { "数据签名值","MEYCIQDE+bc71oLCpPwAUC1Rf0F8FYbFfSC63A8cTx532AEc9QIhAMH7V9If+ecWOLYjt9IneX5a/XAUDg53KeL8Je7K8M6r"} };
            return signInfo;
        }

    }
}
