/*
 * Adapts an ActiveX crypto control to the CommonCA contract, both for calls made in this process
 * and for script sent to the browser. CAInit creates the control and hosts it in a hidden Form.
 * CertInit then selects the signing and encryption certificates and keeps the results in Istrue
 * and Istrue1, which SignData and the encryption paths read or refresh. Certificate queries,
 * signing, verifying, encrypting and decrypting are late-bound InvokeMember calls on that shared
 * control, mostly wrapped so that a failure is logged and becomes "" or "0". EpClientJS and
 * EpClientObj emit matching JavaScript and object tags, while CheckUserPin and GetDeviceNum each
 * build a short-lived control of their own.
 */
using System;
using System.Windows.Forms;
using AxCryptoKitSDYCCtrlLib;
using System.Collections.Generic;


namespace NorvoBex.VALRONO
{
    /// <summary>
    /// Instance state is the shared control, its host form and the two certificate-selection
    /// results; CAInit replaces all four and CAClose clears them, so every method that uses
    /// CryptoAgent needs a CAInit first.
    /// </summary>
    class VALRONOImp : CommonCA
    {
        /// <summary>
        /// Holds SelectCertificate's result converted to bool; once it is true, SignData skips
        /// selecting again.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Holds the text returned by SelectEncryptCertificate; CertInit counts an empty value as
        /// failure, and GetEncryptSK and GetDecryptSK overwrite it on each call.
        /// </summary>
        private string Istrue1 = "";

        /// <summary>
        /// Parent container for the ActiveX control; without a host the control is not sited and
        /// its methods cannot run.
        /// </summary>
        private Form form1;
        /// <summary>
        /// ProgIDS is handed out by GetProgID as the same array instance every time.
        /// </summary>
        private AxCryptoKitSDYCCtrl CryptoAgent; private string[] ProgIDS = new string[] { "", "" };

        #region "CA数据接口实现"
        /// <summary>
        /// Fixed identifier reported to the caller for this implementation.
        /// </summary>
        public override int CAType() { return 273; }
        public override string[] GetProgID()
        {
            // Returns the field itself rather than a copy, so a caller that writes into the array
            // changes what later calls see.
            return ProgIDS;
        }
        /// <summary>
        /// The CAType argument is not read. Returns 1 when the control was created and 0 after
        /// logging any exception.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // Clears both selection results, so after a re-init SignData selects again and
                // CertInit must be called again before its flags mean anything.
                Istrue = false;
                Istrue1 = "";

                CryptoAgent = new AxCryptoKitSDYCCtrlLib.AxCryptoKitSDYCCtrl();
                // The control is added to the form between BeginInit and EndInit, so it already
                // has a container when initialization completes.
                CryptoAgent.BeginInit();
                form1 = new Form();
                form1.Controls.Add(CryptoAgent);
                CryptoAgent.EndInit();

                return 1;
            }
            catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA驱动初始化异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace); return 0; }
        }
        public override void CAClose()
        {
            // Only drops references and resets the flags; afterwards any method using CryptoAgent
            // hits a NullReferenceException, which its own catch logs and turns into a failure
            // value.
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
            form1 = null;
        }
        /// <summary>
        /// None of the three parameters is read; both certificates are selected with the same fixed
        /// provider string and empty filter arguments.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            //文件路径：4.Ocx控件\工程源代码Ocx控件VB引用方式\签名与加密\CertXKAgent.vbp
            //验签失败，需要拷贝SDYCCAFinger.dll到驱动目录下，
            //证书序列号获取异常，需要拷贝SDYCCACSP.dll到驱动目录下
            try
            {
                // InvokeMember binds by name at run time, so a misspelled member name shows up
                // only as an exception; Convert.ToBoolean maps whatever the control returns to
                // bool, e.g. a nonzero number becomes true.
                Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "山东云采", "", "" }));

                // If the control returns null, ToString throws here, and the catch reports the
                // failure and returns 0.
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "山东云采", "", "" }).ToString();

                // Success needs both selections, e.g. Istrue true with Istrue1 "" still returns 0.
                if (Istrue == true && !string.IsNullOrEmpty(Istrue1))
                {
                    return 1;
                }
                else
                {
                    // This quiet path only returns 0; the exception path below also logs and shows
                    // a modal MessageBox, which blocks the calling thread until the user dismisses
                    // it.
                    return 0;
                }
            }
            catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA证书初始化异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace); MessageBox.Show("SDYCCA证书初始化异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace); return 0; }
        }

        /// <summary>
        /// Reads the serial number field of the selected signing certificate; expects CertInit to
        /// have selected it.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                //文件路径：4.Ocx控件\工程源代码Ocx控件VB引用方式\签名与加密\CertXKAgent.vbp

                object sn = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" });

                // An empty value comes back as "" either way; a null result makes ToString throw
                // and also ends as "" through the catch.
                if (!string.IsNullOrEmpty(sn.ToString()))
                {
                    return sn.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA证书获取序列号异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace); return ""; }
        }

        /// <summary>
        /// Takes the text after the first '@' in the subject CN and drops everything after a second
        /// '@': "A@B@C" yields "B". A CN without '@' makes the index throw, and the catch returns
        /// "".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                object name = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" });
                return name.ToString().Split('@')[1];

            }
            catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace); return ""; }
        }
        /// <summary>
        /// Returns the control's CertTimeOut field as text, without parsing it.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {

                object BeginDate = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeOut" });

                return BeginDate.ToString();
            }
            catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace); return ""; }
        }
        /// <summary>
        /// Always asks for the issuer DN; the WhichDN argument is not read.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                object issuerDN = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" });

                return issuerDN.ToString();
            }
            catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace); return ""; }
        }
        /// <summary>
        /// Returns the signing certificate content as text, the same value the browser-side
        /// SignCert writes into its field.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {

                object certContent = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" });

                return certContent.ToString();
            }
            catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace); return ""; }
        }
        /// <summary>
        /// nDigest is not read; the digest choice is left to the control.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                //文件路径：4.Ocx控件\工程源代码Ocx控件VB引用方式\签名与加密\CertXKAgent.vbp
                if (!Istrue)
                {
                    // If selection still fails, Istrue stays false, signing is attempted anyway
                    // and the next call tries to select again.
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "山东云采", "", "" }));
                }

                // The control signs strData directly with the selected signing certificate; an
                // exception here is logged together with the original text.
                object signature = CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData });

                return signature.ToString();
            }
            catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA签名异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData); return ""; }
        }

        /// <summary>
        /// Only StrDs is handed to the control; strOrgData and strCer appear only in the error log,
        /// and the address, port and server flags are not read. Returns the strings "1" or "0",
        /// never a bool.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            //文件路径：4.Ocx控件\工程源代码Ocx控件VB引用方式\签名与加密\CertXKAgent.vbp
            //验签失败，需要拷贝SDYCCAFinger.dll到驱动目录下，
            try
            {
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs })))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA验签异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs); return "0"; }
        }

        /// <summary>
        /// Performs no verification and always reports "0".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }
        #endregion

        //*************************私有成员扩展**********************
        //证书公钥
        public override string GetCertEncrypt()
        {
            // Reads the content of the selected encryption certificate; GetEncryptSK's key path
            // relies on this returning "" rather than throwing.
            try
            {
                object encCertContent = CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" });

                return encCertContent.ToString();
            }
            catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace); return ""; }
        }
        //数据加密
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Each branch assigns envelope, including "" in its catch, so the single return below
            // always has a value.
            string envelope;

            // File.Exists is false for null, empty or missing paths, so all of these take the
            // key-based branch below.
            if (System.IO.File.Exists(strCertPath))
            {
                //加密使用证书
                ShowLog("\tSDYCCA使用软证书加密");
                // The file read sits outside the try, so an I/O error here goes to the caller
                // instead of becoming "".
                string EncKeyCert = System.IO.File.ReadAllText(strCertPath, System.Text.Encoding.GetEncoding("UTF-8"));

                // Reduces a PEM file to its single-line body, e.g. "-----BEGIN
                // CERTIFICATE-----\r\nMIIB\r\nAAA=\r\n-----END CERTIFICATE-----" becomes
                // "MIIBAAA=", matching the form the control takes as its certificate argument.
                EncKeyCert = EncKeyCert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                //去掉换行符
                EncKeyCert = EncKeyCert.Replace("\r", "");
                // Removing \r before \n handles both Windows and Unix line endings.
                EncKeyCert = EncKeyCert.Replace("\n", "");
                try
                {
                    // The envelope is built for the certificate read from the file, not for the
                    // one on the device.
                    object getstr = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, EncKeyCert });

                    envelope = getstr.ToString();
                }
                catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA证书公钥加密异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace); envelope = ""; }
            }
            else
            {
                // This branch logs the key-based path before it reselects the encryption
                // certificate.
                ShowLog("\tSDYCCA使用CA锁加密");
                try
                {
                    // Reselects on each call and stores the result but does not check it; a null
                    // result throws on ToString and yields "".
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "山东云采", "", "" }).ToString();

                    // GetCertEncrypt swallows its own errors, so the control may receive "" as the
                    // certificate here.
                    object getstr = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, GetCertEncrypt() });

                    envelope = getstr.ToString();
                }
                catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA读Key加密异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace); envelope = ""; }
            }

            return envelope;
        }

        //数据解密
        public override string GetDecryptSK(string strData)
        {
            // Decryption uses the device's encryption key, so the encryption certificate is
            // reselected before each call.
            try
            {
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "山东云采", "", "" }).ToString();

                // Any failure, including a null result, is logged and returned as "" rather than
                // thrown.
                object decrypted = CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData });

                return decrypted.ToString();
            }
            catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA数据解密异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace); return ""; }
        }

        /***************************  前端JS相关 *******************************/

        public override System.Text.StringBuilder EpClientJS()
        {
            // Builds the page-side counterparts of the methods above; the script expects the
            // object ids emitted by EpClientObj and the helpers $$, ThrowEx and EpCaObj from the
            // page.
            System.Text.StringBuilder jscode = new System.Text.StringBuilder();
            // Page-level flags that play the same role as Istrue and Istrue1, so each page selects
            // each certificate only once.
            jscode.AppendLine("var istrue = false;var istrue1= '';");

            // Selects the signing certificate only while istrue is false and raises ThrowEx if
            // selection fails.
            jscode.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('山东云采','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");

            // Same guard for the encryption certificate, keyed on an empty istrue1.
            jscode.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('山东云采','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");

            // Any error from either init is replaced by one generic message, so the specific cause
            // is not shown.
            jscode.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { try{ SignInit();EncryInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，插入激活CA锁并确保驱动已正确安装！');}}");

            // Each getter writes its result into a page element whose id begins with the literal
            // token [PID], which this method emits unchanged.
            jscode.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber');$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            // getComName (defined at the end of this script) looks at the subject DN only when the
            // issuer DN contains a fixed marker, otherwise it returns ''. With '|' present,
            // "a@_Name|rest" gives "_Name|rest", then "_Name", then "Name"; without it, "a@Name"
            // gives "Name".
            jscode.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = getComName();$$('[PID]CN').value=cn; return cn;}catch(ex){ThrowEx('读取使用者名称出现异常，请检查锁是否插好!');}}");

            jscode.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            jscode.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            jscode.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('CryptoAgent').GetDevKeyNumInfo();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            // Provides no key identifier: it clears the field and returns ''.
            jscode.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            // Reads from the KG_HADR_FACE object, not from CryptoAgent.
            jscode.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = $$('KG_HADR_FACE').ReadSignature();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            jscode.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // Stores the original text, ensures a signing certificate, and turns an undefined
            // result into '' before storing the signature.
            jscode.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;SignInit();var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData);if(rtn == undefined) rtn = '';$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Like DataVerify, passes only the signature value; the other two arguments are
            // ignored.
            jscode.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");

            // Mirrors the key-based branch of GetEncryptSK: encrypts for the device's own
            // encryption certificate.
            jscode.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();var cert = $$('CryptoAgent').GetEncryptCertInfo('CertContent');return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            // Turns an undefined result into '', so callers get a string on failure without an
            // exception.
            jscode.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{EncryInit(); var rtn = $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData);if(rtn == undefined) rtn = '';return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：');}}");

            // Has no try, so a control error reaches the caller directly.
            jscode.AppendLine(@"EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");

            // An empty or null PIN returns 0 without calling the control; otherwise a truthy
            // verifyPIN result gives 1.
            jscode.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) {try{if(pwd==''|| pwd == null){ return 0;}var rtn = $$('CryptoAgent').verifyPIN(pwd);if(rtn){return 1;}return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            //平台自定义部分代码
            jscode.AppendLine(@"function getComName() { try { var CompanyName=''; var CompanyName1=''; var SubjectDN=''; var InfoContent = $$('CryptoAgent').GetSignCertInfo('IssuerDN'); var InfoContentDN = $$('CryptoAgent').GetSignCertInfo('SubjectDN'); if(!InfoContent&&!InfoContentDN) { return; } if( InfoContent.indexOf('CFCA')!=-1) { if(InfoContentDN.indexOf('|') != -1) { SubjectDN = InfoContentDN.split('@') ; CompanyName1 = SubjectDN[1]; CompanyName1 = CompanyName1.split('|')[0]; CompanyName = CompanyName1.substr(1); } else { SubjectDN = InfoContentDN.split('@') ; CompanyName = SubjectDN[1]; }}return CompanyName;}catch(e){ var errorDesc = $$('CryptoAgent').GetLastErrorDesc();alert(errorDesc);}}");

            // Returned unchanged; callers insert the text into the page.
            return jscode;
        }

        /// <summary>
        /// Emits three zero-size object tags whose ids are the names the script above looks up with
        /// $$.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            script.AppendLine("<object classid='clsid:E26F6F19-7CA8-4992-9BAA-040899E1C474' width='0' height='0' id='CryptoAgent' ></object>");
            //添加PDFPro签章对象，使用此API接口根PDF进行签章、验章、盖骑缝章操作
            script.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            //添加获取签章图片对象
            script.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE'></object>");
            return script;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new System.Text.StringBuilder();
        }

        //是否证书来源类型。
        //返回值：
        //0-一证一锁，该函数返回0时，将会弹窗要求用户选择证书。
        //1-一证多锁，该函数返回1时，将不会弹窗。
        //2-软证书，此时调用getCa会返回错误
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns 0 when verifyPIN reports 0, 1 for any other result, and 2 after logging an
        /// exception.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            // The local variable shadows the field, so this works without CAInit and leaves the
            // shared control and selection flags untouched.
            AxCryptoKitSDYCCtrl CryptoAgent = null;
            Form hostForm = null;
            try
            {
                CryptoAgent = new AxCryptoKitSDYCCtrl();
                CryptoAgent.BeginInit();
                hostForm = new Form();
                hostForm.Controls.Add(CryptoAgent);
                CryptoAgent.EndInit();
                if (CryptoAgent.verifyPIN(strPwd) == 0)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA驱动密码校验失败：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace); return 2; }
            finally
            {
                // Runs on every exit, including the early returns, so the temporary host form is
                // always closed.
                if (hostForm != null)
                {
                    hostForm.Close(); hostForm = null;
                }
                CryptoAgent = null;
            }
        }
        /// <summary>
        /// Same temporary-control pattern as CheckUserPin, but exceptions are logged and rethrown
        /// instead of becoming a return value.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxCryptoKitSDYCCtrl CryptoAgent = null;
            Form hostForm = null;
            
            try
            {
                CryptoAgent = new AxCryptoKitSDYCCtrl();
                CryptoAgent.BeginInit();
                hostForm = new Form();
                hostForm.Controls.Add(CryptoAgent);
                CryptoAgent.EndInit();
                string DevKeyNum = CryptoAgent.GetDevKeyNumInfo();
                // Disposed before the host form is closed in the finally block; the value has
                // already been copied into DevKeyNum.
                CryptoAgent.Dispose();
                // A null from the control becomes "", so callers get a string when no exception
                // occurs.
                if (DevKeyNum == null)
                {
                    DevKeyNum = "";
                }

                return DevKeyNum;
            }
            catch (Exception e) { WriteLog(LogLevel.Error, "SDYCCA读取硬件介质号异常：" + e.Message + Environment.NewLine + "SDYCCA错误堆栈为：" + e.StackTrace); throw e; }
            finally
            {
                if (hostForm != null)
                {
                    hostForm.Close(); hostForm = null;
                }
                CryptoAgent = null;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Builds a new dictionary on each call with three fixed entries, keyed as original data,
        /// public key and signature value, so callers can change it without affecting later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            pairs.Add("数据原文", "MQ==");
            pairs.Add("数据公钥", "MIIC+DCCAp2gAwIBAgIUb9WKT0f3ceWVEIEOo4pkdbeiFuAwDAYIKoEcz1UBg3UFADCBgDELMAkGA1UEBhMCQ04xLTArBgNVBAoMJOmdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuDERMA8GA1UECwwIQ0HkuK3lv4MxLzAtBgNVBAMMJumdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuENBMB4XDTE5MDgyOTA1NTk0OVoXDTIwMDgyODA1NTk0OVowgbMxETAPBgNVBAsMCENB5Lit5b+DMS0wKwYDVQQKDCTpnZLlspvnpo/ojrHmmJPpgJrova/ku7bmnInpmZDlhazlj7gxNTAzBgNVBAsMLEFJRDrkvIHkuJrmtYvor5Xlia/plIHkuINAMzcwMjExMTk1MDAxMDMwMDA3MRgwFgYDVQQLDA9PSUQ6NTY0NDI4MDQtNSAxHjAcBgNVBAMMFeS8geS4mua1i+ivleWJr+mUgeS4gzBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABGwhlq5htrviNA9GgbTbKLOKtIM6iUTSpbWsxh60DMtllhl93d39mVx5c15fzDn+GoSjICUrkH3pWeTTbJRif/Ojgb0wgbowHQYDVR0OBBYEFFtZUajzSqj7dgEpp5AIneOsc1fhMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMBYGA1UdJQEB/wQMMAoGCCsGAQUFBwMIMGkGA1UdHwEB/wRfMF0wW6BZoFeGVWh0dHA6Ly90b3BjYS5pdHJ1cy5jb20uY24vcHVibGljL2l0cnVzY3JsP0NBPTdDOUY0QUYzRTM3RDU2RTdGREFBREQyQkVDOTQ3MDEwODE1NkNCN0QwDAYIKoEcz1UBg3UFAANHADBEAiBQ1Ux1UbA3rWr7XaTOQcvRK1/hHWg26yIFhMdnNVyGMgIgK+Hk6Dea3HhqAi3LREVfNnaoJ67j9Jg4DLouNmVKZ88=");
            pairs.Add("数据签名值", "MIIESwYKKoEcz1UGAQQCAqCCBDswggQ3AgEBMQ4wDAYIKoEcz1UBgxEFADAUBgoqgRzPVQYBBAIBoAYEBE1RPT2gggL8MIIC+DCCAp2gAwIBAgIUb9WKT0f3ceWVEIEOo4pkdbeiFuAwDAYIKoEcz1UBg3UFADCBgDELMAkGA1UEBhMCQ04xLTArBgNVBAoMJOmdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuDERMA8GA1UECwwIQ0HkuK3lv4MxLzAtBgNVBAMMJumdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuENBMB4XDTE5MDgyOTA1NTk0OVoXDTIwMDgyODA1NTk0OVowgbMxETAPBgNVBAsMCENB5Lit5b+DMS0wKwYDVQQKDCTpnZLlspvnpo/ojrHmmJPpgJrova/ku7bmnInpmZDlhazlj7gxNTAzBgNVBAsMLEFJRDrkvIHkuJrmtYvor5Xlia/plIHkuINAMzcwMjExMTk1MDAxMDMwMDA3MRgwFgYDVQQLDA9PSUQ6NTY0NDI4MDQtNSAxHjAcBgNVBAMMFeS8geS4mua1i+ivleWJr+mUgeS4gzBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABGwhlq5htrviNA9GgbTbKLOKtIM6iUTSpbWsxh60DMtllhl93d39mVx5c15fzDn+GoSjICUrkH3pWeTTbJRif/Ojgb0wgbowHQYDVR0OBBYEFFtZUajzSqj7dgEpp5AIneOsc1fhMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMBYGA1UdJQEB/wQMMAoGCCsGAQUFBwMIMGkGA1UdHwEB/wRfMF0wW6BZoFeGVWh0dHA6Ly90b3BjYS5pdHJ1cy5jb20uY24vcHVibGljL2l0cnVzY3JsP0NBPTdDOUY0QUYzRTM3RDU2RTdGREFBREQyQkVDOTQ3MDEwODE1NkNCN0QwDAYIKoEcz1UBg3UFAANHADBEAiBQ1Ux1UbA3rWr7XaTOQcvRK1/hHWg26yIFhMdnNVyGMgIgK+Hk6Dea3HhqAi3LREVfNnaoJ67j9Jg4DLouNmVKZ88xggEKMIIBBgIBATCBmTCBgDELMAkGA1UEBhMCQ04xLTArBgNVBAoMJOmdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuDERMA8GA1UECwwIQ0HkuK3lv4MxLzAtBgNVBAMMJumdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuENBAhRv1YpPR/dx5ZUQgQ6jimR1t6IW4DAMBggqgRzPVQGDEQUAMA0GCSqBHM9VAYItAQUABEgwRgIhAOqHvZhsYjC1VGn33MJznX2UPYtC2OkQ15uVAqD89459AiEA9udadq4gu0VwrWlbqM4rY1lBvLXno4oh4Lcm3w+FLQI=");
            return pairs;
        }
    }
}
