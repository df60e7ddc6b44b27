/*
 * Implements the CommonCA operations for one certificate provider by driving COM objects created
 * from fixed CLSIDs and calling their methods late-bound through InvokeMember. Two ActiveX
 * controls, each hosted on a new Form, are used for the device serial and the PIN check. CAInit
 * must run first to create the main agent. CertInit then selects the signing and encryption
 * certificates. The signing, encryption and certificate-info calls all go through that one agent,
 * and SignData and GetEncryptSK select a certificate again when the cached selection state shows
 * none. Most methods log exceptions through ShowLog and return an empty string or 0 instead of
 * throwing. RenewalKey keeps separate agents, and its mode 2 reuses the container name captured by
 * mode 1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;


namespace NorvoBex.PELNELIN
{
    class PELNELINImp : CommonCA
    {
        public override int CAType()
        {
            return 68;
        }

        /// <summary>
        /// The same array instance is returned by every GetProgID call, so a caller that writes
        /// into it changes what later callers see.
        /// </summary>
        string[] ProgIDS = { "", "" };

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Main COM agent. CAInit creates it, and DataVerifyOnServer also creates it when it is
        /// still null. CAClose sets it back to null, so any call other than DataVerifyOnServer made
        /// after CAClose hits a null reference, which the method's catch turns into its failure
        /// value.
        /// </summary>
        private object CryptoAgent;
        /// <summary>
        /// Agent for certificate renewal and import. RenewalKey modes 1 and 2 each replace it with
        /// a new instance, so nothing carries over between modes except strContainName.
        /// </summary>
        private object CryptoAgent_renew;
        /// <summary>
        /// Agent used only by RenewalKey mode 3. Each call to that mode creates a new instance.
        /// </summary>
        private object CryptoAgent_seal;
        /// <summary>
        /// Set from the boolean that signing-certificate selection returns. SignData runs the
        /// selection again while this is false, and CAClose resets it.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Key container name returned after the mode 1 certificate request. Mode 2 passes it to
        /// both certificate imports, so mode 2 depends on a successful mode 1 on this same
        /// instance; otherwise it passes an empty string. Mode 1 clears it before it starts.
        /// </summary>
        private string strContainName = "";
        /// <summary>
        /// Text result of encryption-certificate selection. An empty value makes GetEncryptSK
        /// select again before it encrypts with the key, and CAClose clears it.
        /// </summary>
        private string Istrue1 = "";

        /// <summary>
        /// Returns 1 once the agent exists and 0 if the COM class cannot be resolved or created;
        /// the CAType argument does not affect the result.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // Type.GetTypeFromCLSID does not throw for an unregistered class by default. A
                // failure then surfaces as an exception from Activator.CreateInstance, which the
                // catch below logs.
                Type cryptoAgentType = Type.GetTypeFromCLSID(new System.Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                CryptoAgent = Activator.CreateInstance(cryptoAgentType);


                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("ZHYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// Releases the main and renewal agents and clears both selection caches, so later signing
        /// or encryption on this instance needs CAInit again.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
            CryptoAgent_renew = null;
        }

        /// <summary>
        /// Sets the CSP name first so that the two selections that follow search that provider.
        /// Both selection results are cached in fields for SignData and GetEncryptSK. Any COM
        /// failure, including a null agent, is logged and returns 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                CryptoAgent.GetType().InvokeMember("SetSM2CSPName", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                { "HSIC SKF CSP For HD Provider" }).ToString();
                // Convert.ToBoolean on the COM return value. A false result does not make this
                // method fail; it only leaves Istrue false, so the selection is tried again at
                // signing time.
                Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                { "","","" }));
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                { "","","" }).ToString();

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("ZHYCA证书初始化异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Each certificate-info getter reads one named field of the selected signing certificate
        /// and returns "" on any exception, including when no certificate has been selected and the
        /// call fails.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                string sn = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                { "SerialNumber" }).ToString();

                return sn;
            }
            catch (Exception ex)
            {
                ShowLog("ZHYCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the second segment of the subject common name split on '@'. For example, "a@b@c"
        /// gives "b". A name with no '@' makes index 1 fall outside the array, and the catch then
        /// returns "".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string SubjectCN = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                { "SubjectCN" }).ToString();

                return SubjectCN.Split('@')[1];
            }
            catch (Exception ex)
            {
                ShowLog("ZHYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the expiry text exactly as the agent formats it, with no parsing or date
        /// conversion.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                string CertTimeTo = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                { "CertTimeTo" }).ToString();

                return CertTimeTo;
            }
            catch (Exception ex)
            {
                ShowLog("ZHYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the issuer DN of the signing certificate.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                string IssuerDN = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                { "IssuerDN" }).ToString();

                return IssuerDN;
            }
            catch (Exception ex)
            {
                ShowLog("ZHYCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Reads the hardware serial through an ActiveX control instead of the COM agent, so it
        /// works without CAInit. Unlike most methods here, it rethrows failures to the caller
        /// instead of returning "".
        /// </summary>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen axProxy = null;
            try
            {

                // The control is initialised between BeginInit and EndInit while it is added to a
                // new Form, and only then is ReadSerial called on it.
                axProxy = new AxOCXTOCHENLib.AxOcxToChen();
                axProxy.BeginInit();
                System.Windows.Forms.Form f = new System.Windows.Forms.Form();
                f.Controls.Add(axProxy);
                axProxy.EndInit();
                string me_sn_con = axProxy.ReadSerial(4);
                // A null serial is also turned into "", so callers only see "" or a non-empty
                // value.
                if (string.IsNullOrEmpty(me_sn_con))
                {
                    return "";
                }
                else
                {
                    return me_sn_con;
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                // The finally block disposes the control whether ReadSerial succeeded, returned
                // empty or threw.
                if (axProxy != null)
                {
                    axProxy.Dispose();
                }
            }
        }
        /// <summary>
        /// Returns the signing certificate content. RenewalKey mode 1 feeds this text into
        /// X509Certificate2 to get the subject for the renewal request.
        /// </summary>
        public override String GetCertConext()
        {
            try
            {
                string Content = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                { "CertContent" }).ToString();

                return Content;
            }
            catch (Exception ex)
            {
                ShowLog("ZHYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Produces an attached PKCS#7 signature of strData and returns "" on failure; the log line
        /// includes the original text to help match failures to inputs.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Selects the signing certificate lazily, so SignData can run after CAInit even
                // when CertInit failed or was skipped.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }
                // The digest name "SHA-1" and the flag false are passed as literals to the agent;
                // the nDigest argument does not reach this call.
                string Result = CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                {
                    strData, "SHA-1", false
                }).ToString();

                return Result;


            }
            catch (Exception ex)
            {
                ShowLog("ZHYCA签名异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Verifies a detached PKCS#7 signature. It returns "1" when the agent reports it valid,
        /// and "0" when the agent reports it invalid or when any exception occurs. Only the
        /// signature, the algorithm name "SM2" and the original data are passed to the agent.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {


                Boolean IsV = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                {
                    StrDs, "SM2", strOrgData
                }));
                if (IsV)
                {

                    return "1";
                }
                else
                {
                    return "0";
                }

            }
            catch (Exception ex)
            {
                ShowLog("ZHYCA验签异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }

        }

        /// <summary>
        /// Server-side verification using the inverse code convention of DataVerify: "0" means
        /// valid, and "1" means invalid or an error. It logs through WriteLog instead of ShowLog.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the agent on demand so that server-side verification works without
                // CAInit having been called on this instance.
                if (CryptoAgent == null)
                {
                    Type cryptoAgentType = Type.GetTypeFromCLSID(new System.Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                    CryptoAgent = Activator.CreateInstance(cryptoAgentType);
                }

                Boolean IsV = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                {
                    Ds, "SM2", OrgDate
                }));
                if (IsV)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZHYCA服务器验签异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// Returns the content of the selected encryption certificate, or "" on failure.
        /// </summary>
        public override String GetCertEncrypt()
        {
            try
            {
                string Content = CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                { "CertContent" }).ToString();

                return Content;
            }
            catch (Exception ex)
            {
                ShowLog("ZHYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Envelope-encrypts strData with RC4. A certificate file at strCertPath takes priority
        /// over the key's own encryption certificate. File.Exists returns false for a null or empty
        /// path, so such a path goes to the key branch. Errors in either branch give "".
        /// </summary>
        public override String GetEncryptSK(String strData, string strCertPath)
        {
            string reString = "";
            // File branch: the certificate text is reduced to the bare base64 body before it is
            // handed to the agent.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tZHYCA使用软证书加密");
                string s = File.ReadAllText(strCertPath);

                // Strips the PEM header and footer and then all CR and LF characters. For example,
                // "-----BEGIN CERTIFICATE-----\r\nAB\r\nCD\r\n-----END CERTIFICATE-----" becomes
                // "ABCD".
                s = s.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");

                s = s.Replace("\r", "");
                s = s.Replace("\n", "");
                try
                {
                    reString = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx_ByCert", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                    {
                        s,
                        "SM2",
                        strData,
                        "RC4"
                    }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("ZHYCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace);
                    reString = "";
                }
            }
            else
            {
                ShowLog("\tZHYCA使用CA锁加密");
                try
                {
                    // Key branch: selects the encryption certificate only if no earlier selection
                    // result is cached.
                    if (string.IsNullOrEmpty(Istrue1))
                    {
                        Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                    }
                    // No certificate argument is passed here; the agent uses the encryption
                    // certificate it currently has selected.
                    reString = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                {
                    strData,
                    "RC4"
                }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("ZHYCA读Key加密异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace);
                    reString = "";
                }
            }
            return reString;
        }
        /// <summary>
        /// Decrypts an envelope produced by GetEncryptSK with the key's private key, passing the
        /// algorithm name "SM2". It returns "" on any failure.
        /// </summary>
        public override String GetDecryptSK(String strData)
        {
            try
            {
                string reString = CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[]
                {
                    strData,"SM2"
                }).ToString();
                return reString;
            }
            catch (Exception ex)
            {
                ShowLog("ZHYCA数据解密异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Builds the client-side script. Each line adds one EpCaObj prototype method that posts a
        /// request through iWebNet and copies a field of the reply into a page element whose id
        /// starts with the [PID] placeholder. Most methods return '' when the reply is empty and
        /// call ThrowEx on a script exception.
        /// </summary>
        public override StringBuilder EpClientJS()
        {

            StringBuilder sb = new StringBuilder();

            // The license key comes from the strZHYLicenseKey app setting, with a built-in
            // fallback when the setting is missing or empty. It is written into the QianZhangInfo
            // request below.
            string QianZhangType = System.Configuration.ConfigurationManager.AppSettings["strZHYLicenseKey"];
            if (string.IsNullOrEmpty(QianZhangType))
            {
                QianZhangType = "LICENSE_KEY_PLACEHOLDER";
            }

            // InitClientCert reports success only when the reply's qrstatus is '1'. Any exception
            // raises the message asking for a supported browser and an installed driver.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function(){try {var pData = iWebNet.Prepare('CAInit');var rtn = iWebNet.PostMsg(pData); if (rtn.body.qrstatus == '1') return true;else return false} catch (ex) {ThrowEx('请使用IE浏览器，并确保驱动已正确安装!')}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN=function(){try{var rtnSN=iWebNet.PostMsg(iWebNet.Prepare('ClientSignCertSN'));if(rtnSN!=''){var rtn=rtnSN.body.qrinfo.certobject['sn'];$$('[PID]SN').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!')}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN=function(){try{var rtnCN=iWebNet.PostMsg(iWebNet.Prepare('ClientSignCertCN'));if(rtnCN!=''){var rtn=rtnCN.body.qrinfo.certobject['cn'];$$('[PID]CN').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!')}}");
            sb.AppendLine("EpCaObj.prototype.SignCert=function(){try{var rtnSC=iWebNet.PostMsg(iWebNet.Prepare('SignCert'));if(rtnSC!=''){var rtn=rtnSC.body.qrinfo.certobject['signcert'];$$('[PID]PublicKey').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!')}}");
            sb.AppendLine("EpCaObj.prototype.EncCert=function(){try{var rtnEC=iWebNet.PostMsg(iWebNet.Prepare('EncCert'));if(rtnEC!=''){var rtn=rtnEC.body.qrinfo.certobject['decryptcert'];$$('[PID]EPublicKey').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum=function(){try{var rtnDCN=iWebNet.PostMsg(iWebNet.Prepare('DeviceNum'));if(rtnDCN!=''){var rtn=rtnDCN.body.qrinfo.certobject['devicenum'];$$('[PID]DeviceNum').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!')}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID=function(){try{var rtnCKID=iWebNet.PostMsg(iWebNet.Prepare('CertSubjectKeyID'));if(rtnCKID!=''){var rtn=rtnCKID.body.qrinfo.certobject['skid'];$$('[PID]CK').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!')}}");
            // Unlike the other getters, this one builds its request object by hand, so that it can
            // carry PDFType '9' and the license key in the ext block instead of going through
            // iWebNet.Prepare.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo=function(){try{var rtn='';var CPData = {'body':{'qrinfo':{'ext':{'PDFType':'9', 'LicenseKey':'" + QianZhangType + "'},'qrcodetype':'QianZhangInfo'}}}; var rtnQZInfo=iWebNet.PostMsg(CPData); if (rtnQZInfo != '') rtn = rtnQZInfo.body.qrinfo.ext['Image']; else rtn = ''; $$('[PID]QZ').value=rtn;return rtn}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!')}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi=function(){try{var rtnYXQ=iWebNet.PostMsg(iWebNet.Prepare('CertYouXiaoQi'));if(rtnYXQ!=''){var rtn=rtnYXQ.body.qrinfo.certobject['yxq'];$$('[PID]YXQ').value=rtn;return rtn;}else return'';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!')}}");


            // The original data is written to the OrgData element before the request is sent, and
            // the first signature object's 'signed' field is copied to the DS element.
            sb.AppendLine("EpCaObj.prototype.SignData= function(OrgData){$$('[PID]OrgData').value=OrgData;try{var SignData={'body':{'qrinfo':{'signatureobjects':[{'org':OrgData}],'qrcodetype':'SignData'}}};var rtnSigned=iWebNet.PostMsg(SignData);if(rtnSigned!=''){var rtn=rtnSigned.body.qrinfo.signatureobjects[0]['signed'];$$('[PID]DS').value=rtn;return rtn;}else return'';}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            // Returns true only when the first signature object's desc is '1'; an empty reply or
            // any other desc gives false.
            sb.AppendLine("EpCaObj.prototype.VerifyData =  function (OrgData, SingCerInfo, SinInfo) {try{var VerifyData={'body':{'qrinfo':{'signatureobjects':[{'org':OrgData,'signed':SinInfo,'cert':SingCerInfo}],'qrcodetype':'VerifyData'}}};var rtnVRRes=iWebNet.PostMsg(VerifyData);if(rtnVRRes!=''){if(rtnVRRes.body.qrinfo.signatureobjects[0]['desc']=='1')return true;}return false;}catch(ex){ThrowEx('数据验签出现异常!')}}");
            // Sends an empty CertPath, which the server-side GetEncryptSK treats as "no file", so
            // it encrypts with the key's certificate.
            sb.AppendLine("EpCaObj.prototype.Encrypt=function(OrgData){try{var EncData ={'body':{'qrinfo':{'ext':{'CertPath':''},'decryptobjects':[{'org':OrgData}],'qrcodetype':'Encrypt'}}};var rtnVRRes=iWebNet.PostMsg(EncData);if(rtnVRRes!=''){return rtnVRRes.body.qrinfo.decryptobjects[0]['encryed'];}else return ''}catch(ex){ThrowEx('加密出现异常，请检查锁是否好!')}}");
            sb.AppendLine("EpCaObj.prototype.Decrypt= function(JiaMiData){try{var DecData={'body':{'qrinfo':{'decryptobjects':[{'encryed':JiaMiData}],'qrcodetype':'Decrypt'}}};var rtnDec=iWebNet.PostMsg(DecData);if(rtnDec!='')return rtnDec.body.qrinfo.decryptobjects[0]['org'];else return''}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg=function(){try{var rtnBfjg=iWebNet.PostMsg(iWebNet.Prepare('Bfjg'));if(rtnBfjg!='')return rtnBfjg.body.qrinfo.certobject['dn'];else return''}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!')}}");
            // Returns the pwd field from the reply's ext block, or 0 when the reply is empty.
            sb.AppendLine("EpCaObj.prototype.CheckPin= function(pwd){try{var CPData={'body':{'qrinfo':{'ext':{'pwd':pwd },'qrcodetype':'CheckPin'}}};var rtnckp=iWebNet.PostMsg(CPData);if(rtnckp!=''){return rtnckp.body.qrinfo.ext['pwd']}return 0}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!')}}");

            return sb;
        }



        /// <summary>
        /// No extra client object markup is needed for this provider, so an empty builder is
        /// returned.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();

            return sb;
        }


        public override string EpClientAxdName()
        {
            return ("");
        }


        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// Emits the script tag that loads iWebNet.js from the application root. It requires a
        /// current HttpContext.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // TrimEnd plus "/" leaves exactly one trailing slash. For example, an application path
            // of "/" becomes "/", and "/app" becomes "/app/".
            string ApPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + ApPath + "JavaScript/iWebNet.js\"></script>");


            return sb;
        }

        /// <summary>
        /// Checks the PIN with an ActiveX control in two attempts. The first passes 37 and an empty
        /// provider name. If that does not return 1, the second passes 19 and the CSP name. The
        /// result is 1 if either attempt succeeds, 0 if both fail, and 2 if an exception occurs.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit axOfficeLm = null;
            Form f = null;
            try
            {
                axOfficeLm = new AxIWEBOALib.AxDocEdit();
                f = new Form();
                axOfficeLm.BeginInit();
                f.Controls.Add(axOfficeLm);
                axOfficeLm.EndInit();
                int iResult = axOfficeLm.CheckUserPin(37, strPwd, "");
                if (iResult == 1)
                {
                    return 1;
                }
                else
                {
                    iResult = axOfficeLm.CheckUserPin(19, strPwd, "HSIC SKF CSP For HD Provider");
                    if (iResult == 1)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowLog("ZHYCA密码校验异常：" + ex.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Closes the host form and disposes the control on every path, including the early
                // returns above.
                if (f != null)
                {
                    f.Close();
                }

                if (axOfficeLm != null)
                {
                    axOfficeLm.Dispose();
                }
            }
        }

        /// <summary>
        /// Same as GetDeviceNum, except that the licence is registered on the control before the
        /// serial is read. Failures are logged and then rethrown.
        /// </summary>
        public override string GetDeviceNumWithLic(string licence)
        {
            AxOCXTOCHENLib.AxOcxToChen axProxy = null;
            try
            {
                axProxy = new AxOCXTOCHENLib.AxOcxToChen();
                axProxy.BeginInit();
                System.Windows.Forms.Form f = new System.Windows.Forms.Form();
                f.Controls.Add(axProxy);
                axProxy.EndInit();
                axProxy.XSAddAboutLicense(licence);
                string me_sn_con = axProxy.ReadSerial(4);
                if (string.IsNullOrEmpty(me_sn_con))
                {
                    return "";
                }
                else
                {
                    return me_sn_con;
                }
            }
            catch (System.Exception e)
            {
                ShowLog("ZHYCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "ZHYCA错误堆栈为：" + e.StackTrace);
                throw e;
            }
            finally
            {
                if (axProxy != null)
                {
                    axProxy.Dispose();
                }
            }
        }


        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary on each call with three fixed base64 entries, keyed by Chinese
        /// labels for the original data, the public-key certificate and the signature value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            var d = new Dictionary<string, string>();
            d.Add("数据原文", "MQ==");
            d.Add("数据公钥", "MIICnDCCAj+gAwIBAgIFEFmZeFAwDAYIKoEcz1UBg3UFADAlMQswCQYDVQQGEwJDTjEWMBQGA1UECgwNQ0ZDQSBTTTIgT0NBMTAeFw0xNjEwMjYwNzQxMTJaFw0xNzEwMjYwNzQxMTJaMHsxCzAJBgNVBAYTAkNOMRIwEAYDVQQKDAlDRkNBIE9DQTExETAPBgNVBAsMCExvY2FsIFJBMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0yMSowKAYDVQQDDCEwNTFA5rWL6K+VM0BaOTEzNTA4NDY5NzUzOTU2ODBBQDEwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAT+LW+8VDqJPcKTSG3ozpOZuRyRIgs8EfD/wcJx7pZ9lHMX6D1cO5tPGWPqYDcdvWMONyRCehlgiWHBGOn7ChCfo4IBAjCB/zAfBgNVHSMEGDAWgBRck1ggWiRzVhAbZFAQ7OmnygdBETBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMAwGA1UdEwEB/wQCMAAwNgYDVR0fBC8wLTAroCmgJ4YlaHR0cDovL2NybC5jZmNhLmNvbS5jbi9TTTIvY3JsMzgzLmNybDAOBgNVHQ8BAf8EBAMCBsAwHQYDVR0OBBYEFCwGUiCc4CZcQR4vTCMCQ30Bm57/MB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDAMBggqgRzPVQGDdQUAA0kAMEYCIQDN4BvgtQBIa6z+AB5nHVWMqXKRIs9U/gunNs+aEVS7GgIhAMObThPuP+t7C4517n2jjvZ7F3VN+Q5fgeIzQcs+BOwR");
            d.Add("数据签名值", "MIIDeQYKKoEcz1UGAQQCAqCCA2kwggNlAgEBMQ4wDAYIKoEcz1UBgxEFADAMBgoqgRzPVQYBBAIBoIICoDCCApwwggI/oAMCAQICBRBZmXhQMAwGCCqBHM9VAYN1BQAwJTELMAkGA1UEBhMCQ04xFjAUBgNVBAoMDUNGQ0EgU00yIE9DQTEwHhcNMTYxMDI2MDc0MTEyWhcNMTcxMDI2MDc0MTEyWjB7MQswCQYDVQQGEwJDTjESMBAGA1UECgwJQ0ZDQSBPQ0ExMREwDwYDVQQLDAhMb2NhbCBSQTEZMBcGA1UECwwQT3JnYW5pemF0aW9uYWwtMjEqMCgGA1UEAwwhMDUxQOa1i+ivlTNAWjkxMzUwODQ2OTc1Mzk1NjgwQUAxMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAE/i1vvFQ6iT3Ck0ht6M6TmbkckSILPBHw/8HCce6WfZRzF+g9XDubTxlj6mA3Hb1jDjckQnoZYIlhwRjp+woQn6OCAQIwgf8wHwYDVR0jBBgwFoAUXJNYIFokc1YQG2RQEOzpp8oHQREwSAYDVR0gBEEwPzA9BghggRyG7yoBATAxMC8GCCsGAQUFBwIBFiNodHRwOi8vd3d3LmNmY2EuY29tLmNuL3VzL3VzLTE0Lmh0bTAMBgNVHRMBAf8EAjAAMDYGA1UdHwQvMC0wK6ApoCeGJWh0dHA6Ly9jcmwuY2ZjYS5jb20uY24vU00yL2NybDM4My5jcmwwDgYDVR0PAQH/BAQDAgbAMB0GA1UdDgQWBBQsBlIgnOAmXEEeL0wjAkN9AZue/zAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYIKoEcz1UBg3UFAANJADBGAiEAzeAb4LUASGus/gAeZx1VjKlykSLPVP4LpzbPmhFUuxoCIQDDm04T7j/rewuOde59o472exd1TfkOX4HiM0HLPgTsETGBnTCBmgIBATAuMCUxCzAJBgNVBAYTAkNOMRYwFAYDVQQKDA1DRkNBIFNNMiBPQ0ExAgUQWZl4UDAMBggqgRzPVQGDEQUAMA0GCSqBHM9VAYItAQUABEgwRgIhALidTWBXS9BvY6300Q5Xx2a1s9h59CjoTq1Wpy8grxVkAiEA9kOJJXrirAHeGzowFwVvC8n3xIX2qDORkNMvX3g+KLc=");
            return d;
        }

        /// <summary>
        /// Runs one step of key maintenance selected by mode: 1 makes a certificate request, 2
        /// imports the new certificates, and 3 extends a seal. A mode outside 1–3 returns "". Only
        /// the JSON parsing is guarded by try/catch, so COM creation or certificate parsing errors
        /// propagate to the caller.
        /// </summary>
        public override string RenewalKey(int mode, string strJson)
        {
            string rs = "";
            switch (mode)
            {
                case 1://生成证书更新请求，json可指定csp名称，为空则使用默认csp名称
                    Type renewAgentType = Type.GetTypeFromCLSID(new System.Guid("71bb5253-ef2b-4c5b-85ff-1fd6a03c29a6"));
                    CryptoAgent_renew = Activator.CreateInstance(renewAgentType);
                    string cspName = "";
                    strContainName = "";
                    // The CSP name falls back to the default when the JSON is empty, has an empty
                    // cspName, lacks the key (which raises a null reference) or cannot be parsed.
                    if (!string.IsNullOrEmpty(strJson))
                    {
                        try
                        {
                            cspName = JObject.Parse(strJson)["cspName"].ToString();
                            if (cspName == "")
                            {
                                cspName = "HSIC SKF CSP For HD Provider";
                            }
                        }
                        catch (Exception)
                        {
                            cspName = "HSIC SKF CSP For HD Provider";
                        }
                    }
                    else
                    {
                        cspName = "HSIC SKF CSP For HD Provider";
                    }
                    var csptype = "SM2";
                    var csptid = 256;
                    // The CSP info must be set before the key algorithm, and both must be set
                    // before the request is generated. Each failure is logged with the agent's
                    // last error description and returns "".
                    var skf = CryptoAgent_renew.GetType().InvokeMember("CFCA_SetCSPInfo", BindingFlags.InvokeMethod, null, CryptoAgent_renew, new object[] { csptid, cspName });
                    if (!Convert.ToBoolean(skf))
                    {
                        var err = CryptoAgent_renew.GetType().InvokeMember("GetLastErrorDesc", BindingFlags.InvokeMethod, null, CryptoAgent_renew, null);
                        ShowLog("PELNELIN CFCA_SetCSPInfo失败，错误码为：" + err.ToString());
                        return "";
                    }
                    var suanfa = CryptoAgent_renew.GetType().InvokeMember("CFCA_SetKeyAlgorithm", BindingFlags.InvokeMethod, null, CryptoAgent_renew, new object[] { csptype });
                    if (!Convert.ToBoolean(suanfa))
                    {
                        var err = CryptoAgent_renew.GetType().InvokeMember("GetLastErrorDesc", BindingFlags.InvokeMethod, null, CryptoAgent_renew, null);
                        ShowLog("PELNELIN CFCA_SetKeyAlgorithm失败，错误码为：" + err.ToString());
                        return "";
                    }

                    // Reads the current signing certificate from the main agent, so mode 1 needs
                    // CAInit and a selected certificate. If the read fails it returns "", and the
                    // X509Certificate2 constructor on the next line then throws out of this
                    // method.
                    var liu = GetCertConext();

                    X509Certificate2 x509c2 = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(liu));

                    var do1 = x509c2.Subject;
                    // The new request reuses the subject of the current certificate. The arguments
                    // 2 and 0 are passed as given, and an empty result is treated as failure.
                    var do2 = CryptoAgent_renew.GetType().InvokeMember("CFCA_PKCS10CertRequisition", BindingFlags.InvokeMethod, null, CryptoAgent_renew, new object[] { do1, 2, 0 }).ToString();
                    if (string.IsNullOrEmpty(do2))
                    {
                        var err = CryptoAgent_renew.GetType().InvokeMember("GetLastErrorDesc", BindingFlags.InvokeMethod, null, CryptoAgent_renew, null);
                        ShowLog("PELNELIN CFCA_PKCS10CertRequisition失败，错误码为：" + err.ToString());
                        return "";
                    }
                    // The container holding the newly generated key is recorded for mode 2. A
                    // missing container counts as failure even when a request was produced.
                    strContainName = CryptoAgent_renew.GetType().InvokeMember("CFCA_GetContainer", BindingFlags.InvokeMethod, null, CryptoAgent_renew, null).ToString();

                    if (string.IsNullOrEmpty(strContainName))
                    {
                        var err = CryptoAgent_renew.GetType().InvokeMember("GetLastErrorDesc", BindingFlags.InvokeMethod, null, CryptoAgent_renew, null);
                        ShowLog("PELNELIN CFCA_GetContainer失败，错误码为：" + err.ToString());
                        return "";
                    }
                    // On success, mode 1 returns the request text produced by the agent.
                    rs = do2;

                    break;

                case 2://导入签名证书和加密证书，json传csp名称、签名证书公钥、加密证书公钥及加密证书私钥数据
                    {
                        Type importAgentType = Type.GetTypeFromCLSID(new System.Guid("71bb5253-ef2b-4c5b-85ff-1fd6a03c29a6"));
                        CryptoAgent_renew = Activator.CreateInstance(importAgentType);
                        string cspname_2 = "";
                        string signCert_PublickeyCert_2 = "";
                        string encryptCert_PublickeyCert_2 = "";
                        string encryptCert_PrivateData_2 = "";
                        // All four fields are read in order inside one try block. A missing or bad
                        // field stops the reading there: fields read before it keep their values,
                        // later ones stay "", and only the CSP name gets the default.
                        if (!string.IsNullOrEmpty(strJson))
                        {
                            try
                            {
                                JObject Json1 = JObject.Parse(strJson);
                                cspname_2 = Json1["cspName"].ToString();
                                signCert_PublickeyCert_2 = Json1["signCert_PublickeyCert"].ToString();
                                encryptCert_PublickeyCert_2 = Json1["encryptCert_PublickeyCert"].ToString();
                                encryptCert_PrivateData_2 = Json1["encryptCert_PrivateData"].ToString();
                                if (cspname_2 == "")
                                {
                                    cspname_2 = "HSIC SKF CSP For HD Provider";
                                }
                            }
                            catch (Exception)
                            {
                                cspname_2 = "HSIC SKF CSP For HD Provider";
                            }
                        }
                        else
                        {
                            cspname_2 = "HSIC SKF CSP For HD Provider";
                        }
                        var suanfa_2 = "SM2";
                        var csptid_2 = 256;
                        var skf_2 = CryptoAgent_renew.GetType().InvokeMember("CFCA_SetCSPInfo", BindingFlags.InvokeMethod, null, CryptoAgent_renew, new object[] { csptid_2, cspname_2 });
                        if (!Convert.ToBoolean(skf_2))
                        {
                            var err = CryptoAgent_renew.GetType().InvokeMember("GetLastErrorDesc", BindingFlags.InvokeMethod, null, CryptoAgent_renew, null);
                            ShowLog("PELNELIN CFCA_SetCSPInfo失败，错误码为：" + err.ToString());
                            return "";
                        }
                        var suanfa2_2 = CryptoAgent_renew.GetType().InvokeMember("CFCA_SetKeyAlgorithm", BindingFlags.InvokeMethod, null, CryptoAgent_renew, new object[] { suanfa_2 });
                        if (!Convert.ToBoolean(suanfa2_2))
                        {
                            var err = CryptoAgent_renew.GetType().InvokeMember("GetLastErrorDesc", BindingFlags.InvokeMethod, null, CryptoAgent_renew, null);
                            ShowLog("PELNELIN CFCA_SetKeyAlgorithm失败，错误码为：" + err.ToString());
                            return "";
                        }
                        // The signing certificate is imported into the container recorded by mode
                        // 1. The encryption import below uses that same container and runs only
                        // after this import succeeds.
                        var importsigncert = CryptoAgent_renew.GetType().InvokeMember("CFCA_ImportSignCert", BindingFlags.InvokeMethod, null, CryptoAgent_renew, new object[] { 2, signCert_PublickeyCert_2, strContainName });
                        if (!Convert.ToBoolean(importsigncert))
                        {
                            var err = CryptoAgent_renew.GetType().InvokeMember("GetLastErrorDesc", BindingFlags.InvokeMethod, null, CryptoAgent_renew, null);
                            ShowLog("PELNELIN CFCA_ImportSignCert失败，错误码为：" + err.ToString());
                            return "";
                        }
                        var importencryptcert = CryptoAgent_renew.GetType().InvokeMember("CFCA_ImportEncryptCert", BindingFlags.InvokeMethod, null, CryptoAgent_renew, new object[] { encryptCert_PrivateData_2, encryptCert_PublickeyCert_2, strContainName, 3 });
                        if (!Convert.ToBoolean(importencryptcert))
                        {
                            var err = CryptoAgent_renew.GetType().InvokeMember("GetLastErrorDesc", BindingFlags.InvokeMethod, null, CryptoAgent_renew, null);
                            ShowLog("PELNELIN CFCA_ImportEncryptCert失败，错误码为：" + err.ToString());
                            return "";
                        }

                        // Mode 2 returns "1" only after both imports succeed.
                        rs = "1";
                    }

                    break;

                case 3://印章延期,传入license和印章延期时间
                    {

                        Type sealAgentType = Type.GetTypeFromCLSID(new System.Guid("B5CD0E55-759D-4753-A858-9526B5A2DEA8"));
                        CryptoAgent_seal = Activator.CreateInstance(sealAgentType);

                        int datetime = 0;
                        string strLincense = "";
                        // strJson is parsed without checking for empty first, so null or invalid
                        // JSON lands in the catch. A non-numeric yanqidate also lands there, after
                        // lic has been read, which keeps the licence and sets the extension to 1.
                        try
                        {


                            JObject Json1 = JObject.Parse(strJson);
                            strLincense = Json1["lic"].ToString();
                            datetime = Convert.ToInt32(Json1["yanqidate"].ToString());
                        }
                        catch (Exception)
                        {
                            datetime = 1;
                        }

                        // The result of registering the licence is not checked; only the seal-time
                        // call below decides the outcome.
                        var s1 = CryptoAgent_seal.GetType().InvokeMember("XSAddAboutLic", BindingFlags.InvokeMethod, null, CryptoAgent_seal, new object[] { strLincense });

                        var s2 = CryptoAgent_seal.GetType().InvokeMember("XSSetSealTime", BindingFlags.InvokeMethod, null, CryptoAgent_seal, new object[] { "JS385776", 1, datetime, "" });
                        // A result of "0" from the seal-time call counts as success and maps to
                        // "1". Any other code is logged and returns "".
                        if (s2.ToString() == "0")
                        {
                            rs = "1";
                        }
                        else
                        {
                            ShowLog("PELNELIN 印章延期失败，错误码为：" + s2.ToString());
                            return "";

                        }
                    }

                    break;

            }

            return rs;


        }
    }
}
