/*
 * Adapts a COM crypto component to the CommonCA contract, covering certificate reading, PKCS#7
 * signing and verification, and CMS envelope encryption and decryption. CAInit creates the
 * component from a fixed CLSID and stores it in CryptoAgent. Every other crypto method calls a
 * named method on that object by reflection, so CAInit must succeed first. Two fields cache the
 * results of selecting the signing and encryption certificates; they are filled lazily and cleared
 * by CAClose. Most failures are logged and turned into "" or 0. The class also emits browser
 * script and object tags that repeat the same calls on the page side, and hosts ActiveX controls
 * in a Windows Forms form for PIN checks and device IDs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Alvorio.Ebpu.Api;
using System.IO;

namespace NorvoBex.DALTANO
{
    /// <summary>
    /// All crypto work goes through the late-bound CryptoAgent object, so no method here has a
    /// compile-time check on the COM method names or argument lists it passes.
    /// </summary>
    class DALTANOImp:CommonCA
    {
        /// <summary>
        /// GetProgID hands back this array itself, not a copy, so a caller that changes an element
        /// changes it for later calls too.
        /// </summary>
        String[] ProgIDS = new String[] { 
            ""
            ,""
        };

        /// <summary>
        /// Set only by CAInit and nulled by CAClose. While it is null, every reflection call throws
        /// NullReferenceException, which each method's catch logs before returning its failure
        /// value.
        /// </summary>
        private object CryptoAgent;
        /// <summary>
        /// Caches whether SelectCertificate reported success, so the signing certificate is
        /// selected at most once until CAClose resets it. A false result is not cached as final:
        /// the next CertInit or SignData tries again.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Holds the last string from a SelectEncryptCertificate call. An empty value means
        /// CertInit will select again; the encryption and decryption methods overwrite it on every
        /// call.
        /// </summary>
        private string Istrue1 = "";

       
        public override int CAType()
        {
            return 81;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// The CAType argument plays no part in how the component is created; this returns 1 when
        /// the COM object is built and 0 after logging when the CLSID is not registered or creation
        /// fails.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // The same CLSID appears in the object tag written by EpClientObj, so the server
                // and the page drive the same component.
                Type cryptoAgentType = Type.GetTypeFromCLSID(new Guid("88BE7301-91C1-4DD7-9705-44C782273E07"));
                CryptoAgent = Activator.CreateInstance(cryptoAgentType);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDLCCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Dropping the reference and resetting both caches makes the next CertInit or SignData
        /// select certificates again, but only after CAInit has created a new agent.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
        }


        /// <summary>
        /// Selection order is signing first, then encryption, and only the signing result decides
        /// the return value. An encryption selection that yields "" still returns 1 and leaves
        /// Istrue1 empty, so the next call retries it.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (!Istrue)
                {
                   // Convert.ToBoolean maps a null COM result to false, so a selection call that
                   // returns nothing counts as not selected.
                   Istrue= Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate",
                        System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }
                if (string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                        System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                }
                // An exception in either selection skips this line and returns 0 via the catch,
                // even if the signing certificate was already selected.
                return Istrue ? 1 : 0;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDLCCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads the serial number from the currently selected signing certificate. This does not
        /// select one first, so it relies on an earlier CertInit or SignData.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                object  jg2= CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                                   System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" });
                // When the COM call returns null, ToString throws here and the catch returns "".
                // An empty string also yields "".
                if (!string.IsNullOrEmpty(jg2.ToString()))
                {
                    return jg2.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDLCCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
               
        /// <summary>
        /// The unit name is cut out of the subject CN string in three steps: take the text after
        /// the first '@', keep what comes before the first '|', then drop its first character. For
        /// example, "AB@Xname|rest" gives "Xname", then "Xname", then "name". With no '@', or an
        /// empty segment, the indexing or Substring throws, and the method logs the error and
        /// returns "". The page script's ClientSignCertCN applies the same cut.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string getjg1 = CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                                   System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" }).ToString().Split(new[] { '@' })[1].Split(new[] { '|' })[0].ToString().Substring(1);
                return getjg1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDLCCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Returns the component's "CertTimeOut" value as text without parsing it, so its format is
        /// whatever the component produces.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                                  System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeOut" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDLCCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// The value requested from the component is fixed as "IssuerDN", so the call yields the
        /// issuer DN of the selected signing certificate.
        /// </summary>
        public override string GetCertDN(String WhichDN)
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                                  System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDLCCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Returns the "CertContent" value of the signing certificate. EpClientJS's SignCert
        /// function reads the same field into the page's PublicKey element.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                                            System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDLCCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Selects the signing certificate lazily, as CertInit does, so signing works even when
        /// CertInit was never called. The digest name and flag passed to SignMsgPKCS7 are fixed
        /// here and match the page script's SignData.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (!Istrue)
                {
                    // A false selection result does not stop the signing call. SignMsgPKCS7 still
                    // runs, and any error it raises is caught and returned as "".
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate",
                         System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }
                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7",
                          System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SHA-1", true }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDLCCA签名异常：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Only the signature value StrDs and the fixed algorithm name "RSA" are passed to
        /// VerifyMsgSignaturePKCS7Attached. The method name shows the signed data travels inside
        /// that value.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                bool jg = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached",
                             System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, "RSA" }));
                // The boolean is turned into the strings "1" and "0". An exception also returns
                // "0", so callers cannot tell a failed check from an error.
                if (jg)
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
                WriteLog(CABase.LogLevel.Error, "SDLCCA验签异常：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Returns "0" without contacting anything.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// Reads the encryption certificate's content from whatever the component last selected;
        /// nothing here selects an encryption certificate first.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo",
                                   System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDLCCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        

        /// <summary>
        /// Picks the certificate source by checking whether strCertPath names an existing file. If
        /// it does, that file is used. If not, the component selects the encryption certificate
        /// from the key device. In both branches, selection comes before EncryptMsgCMSEnvelopeEx,
        /// since the envelope call takes no certificate and uses the one the component currently
        /// holds.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string askey;       
            // File.Exists returns false for a null, empty or malformed path rather than throwing,
            // so such input falls through to the key-device branch.
            if (File.Exists(strCertPath))//加载软证书
            {
                ShowLog("\tSDLCCA使用软证书加密");
                // Removing the BEGIN/END lines and then all CR and LF characters turns a PEM file
                // into one Base64 line. For example, a three-line body becomes one continuous
                // string. This reading sits outside the try, so a file that cannot be read throws
                // to the caller instead of returning "".
                askey = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                askey = askey.Replace("\r", "");
                askey = askey.Replace("\n", "");
                try
                {
                    // Stores the result in Istrue1 as well, so after this call CertInit sees a
                    // non-empty value and does not select the key's encryption certificate again.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate_ByCert",
                            System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { askey, "RSA" }).ToString();

                    return CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx",
                              System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "SDLCCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else//加载CA锁
            {
                ShowLog("\tSDLCCA使用CA锁加密");
                try
                {
                    // Selects again on every call and ignores the Istrue1 cache, so the key device
                    // is consulted each time this branch runs.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                          System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();

                    return CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx",
                              System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "SDLCCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }

        }

        /// <summary>
        /// Decryption also selects the encryption certificate before each call, then passes the
        /// fixed algorithm name "RSA" to DecryptMsgCMSEnvelopeEx. The page script's Decrypt follows
        /// the same order.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                        System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx",
                        System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RSA" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDLCCA数据解密异常：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the page-side script as text. It declares the same two lazily filled flags,
        /// istrue and istrue1, and defines the EpCaObj prototype methods. These call the
        /// 'CryptoAgent' and 'Ax' elements written by EpClientObj with the same method names and
        /// arguments as the server code. Most of them also copy their result into an element whose
        /// id starts with the literal "[PID]" text placed here.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("var istrue = false;var istrue1= ''; var SignCertType=''; var EncryCertType='';");
            // Unlike the server's CertInit, the script versions throw through ThrowEx when
            // selection fails, so a failed signing selection stops the page call instead of
            // returning a status.
            sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
            sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Repeats GetCertUnitName's '@', '|' and Substring(1) steps on the page, so a change
            // to one cut must be made in both places.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var cn1 = cn.split('@')[1].split('|')[0]; var rtn = cn1.substring(1);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ EncryInit();var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').GetKeyID();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn= $$('Ax').GetSignImage(3,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            // Saves the original data to the OrgData element before signing and the result to the
            // DS element after it, with the same digest name and flag as SignData.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo,'RSA' );}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit(); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'RSA');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            return sb;
        }

        /// <summary>
        /// Emits two zero-size object tags whose ids, 'CryptoAgent' and 'Ax', are the names the
        /// script from EpClientJS looks up. The page needs both tags for those functions to work.
        /// </summary>
        public override StringBuilder EpClientObj()
        {

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:88BE7301-91C1-4DD7-9705-44C782273E07' width='0' height='0' id='CryptoAgent' ></object>");
            sb.AppendLine("<object classid='clsid:3BCB99FC-44E6-407A-ACE8-9E20BFAA1A0F' width='0' height='0' id='Ax' ></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns the fixed string "2".
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Hosts an ActiveX control in a Windows Forms form that is never shown. Return values: 1
        /// when the control's CheckUserPin returns 1, 0 for any other result, and 2 when creating
        /// the control or the check throws. The arguments 4 and the provider name are the same ones
        /// the page script's CheckPin passes.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit CryptoAgent1 = null;
            System.Windows.Forms.Form frm = null;
            try
            {
                CryptoAgent1 = new AxIWEBOALib.AxDocEdit();
                frm = new System.Windows.Forms.Form();

                ((System.ComponentModel.ISupportInitialize)(CryptoAgent1)).BeginInit();
                // Adding the control to a form between BeginInit and EndInit gives it a container
                // to be created in before CheckUserPin is called on it.
                frm.Controls.Add(CryptoAgent1);
                ((System.ComponentModel.ISupportInitialize)(CryptoAgent1)).EndInit();

                int validateret = CryptoAgent1.CheckUserPin(4, strPwd, "CFCA FOR UKEY CSP v1.1.0");
                if (validateret == 1)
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
                WriteLog(CABase.LogLevel.Error, "SDLCCA驱动密码校验失败：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The finally block closes the form and disposes the control whether the check
                // returned or threw; the null checks cover a failure before either was created.
                if (frm != null)
                {
                    frm.Close();
                }
                if (CryptoAgent1 != null)
                {
                    CryptoAgent1.Dispose();
                }
            }
        }

        /// <summary>
        /// Uses the same hosting steps as CheckUserPin with the control that the page calls 'Ax',
        /// and returns its key ID, or "" when that ID is null or empty. Unlike most methods here,
        /// it logs an exception and then throws it to the caller instead of returning a default.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxAnyPDFActiveXLib.AxAnyPDFActiveX Ax = new AxAnyPDFActiveXLib.AxAnyPDFActiveX();
            try
            {
                ((System.ComponentModel.ISupportInitialize)(Ax)).BeginInit();
                System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
                frm.Controls.Add(Ax);
                ((System.ComponentModel.ISupportInitialize)(Ax)).EndInit();
                string deviceNo = Ax.GetKeyID();
                Ax.Dispose();
                if (string.IsNullOrEmpty(deviceNo))
                {
                    return "";
                }
                else
                {
                    return deviceNo;
                }
            }
            catch(Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDLCCA驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "SDLCCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (Ax != null)
                {
                    Ax.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns "1"; nothing inside the try can throw, so the "0" branch is never reached.
        /// </summary>
        public override string CheckCert()
        {
            try
            {               
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Returns the fixed value 1.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary on each call with three fixed Base64 entries, keyed by the
        /// Chinese labels for original data, certificate and signature value. Callers may change
        /// the returned dictionary without affecting later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dy = new Dictionary<string, string>();
            dy.Add("数据原文", "MQ==");
            dy.Add("数据公钥", "MIIEITCCAwmgAwIBAgIFEEUiOHgwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xNjA0MjgwMTMwMzNaFw0xNzA0MjgwMTMwMzNaMIGXMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExMQ0wCwYDVQQLEwRTRERSMRkwFwYDVQQLExBPcmdhbml6YXRpb25hbC0yMUowSAYDVQQDDEFTRERSQE7mvY3lnYrlhazlj7jkuox8WOa9jeWdiuWFrOWFsei1hOa6kHxHQE45MTM3MDEyNDE2MzUzMTc4OTRAMTCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAMyLKChmh1mcD80QyfmNo3uW6gzg3ta3U2DF+dyQUXJbxDhqdf7hR1BmVfPVaIcOpODMLlBE2I+Q3e4cmDy/s+35v9pKEGX+5Xk7vol4T/mYHQNzKDV/uDf8h8U7UpYc5dx6d/dS3XVU0quTaST6JG9yTK577iw0bW6hP5isVEx1RmSk+0/reWMHTIRZsw69PphtZH7kVaf3xGJS9Up6EPrpYsxdj7faIp8Csddg3wLmgIN0UAyYbSLRMzwY0ACzcFbfqYuSWJM9N32ZQqmj3vi8xnoznC3syk17bfxgo2+SnZJDF+u+Vj0tn8kaGlW4q4UM5oW5deYPZ+fzFpE0rgMCAwEAAaOB6DCB5TAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDcGA1UdHwQwMC4wLKAqoCiGJmh0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDMxNDIuY3JsMAsGA1UdDwQEAwIDyDAdBgNVHQ4EFgQUnXp5j2q4jp7RPVMFweJvPAUFss4wEwYDVR0lBAwwCgYIKwYBBQUHAwIwDQYJKoZIhvcNAQEFBQADggEBAAwugfjf1zQfSqkq1aGFz2zcPt2Lg7+F46Kz+7A6Um7Uv/3zrdxEgPN5BtpHF945oiC+p/G7PMDF07VTKvM1wG1X9Nc5XFU26CyCwaMxyggVWZOjA28/1H7Dyu/cUixPAD4S5Ca6Lpfzi2nQYWZB55n4LexdUFI5yND+jOR7y5VywBU5f2kOkzyuK7SwDRYoFm344GGqevjOaBQURZLvDEDu3SRINmRckRUBHKoJC0EATJf9mAfImEvJVu2mlh86i6q9lFSSgjngWz/F0TjqKaU9Bi+PTJaXnyVAiw6LA0w0pzDZd0QsqPQalT6qrQPyfkFciIqIc8nA16uLM0Q3P8s=");
            dy.Add("数据签名值", "MIIFtgYJKoZIhvcNAQcCoIIFpzCCBaMCAQExCzAJBgUrDgMCGgUAMBMGCSqGSIb3DQEHAaAGBARNUT09oIIEJTCCBCEwggMJoAMCAQICBRBFIjh4MA0GCSqGSIb3DQEBBQUAMCExCzAJBgNVBAYTAkNOMRIwEAYDVQQKEwlDRkNBIE9DQTEwHhcNMTYwNDI4MDEzMDMzWhcNMTcwNDI4MDEzMDMzWjCBlzELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTENMAsGA1UECxMEU0REUjEZMBcGA1UECxMQT3JnYW5pemF0aW9uYWwtMjFKMEgGA1UEAwxBU0REUkBO5r2N5Z2K5YWs5Y+45LqMfFjmvY3lnYrlhazlhbHotYTmupB8R0BOOTEzNzAxMjQxNjM1MzE3ODk0QDEwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQDMiygoZodZnA/NEMn5jaN7luoM4N7Wt1NgxfnckFFyW8Q4anX+4UdQZlXz1WiHDqTgzC5QRNiPkN3uHJg8v7Pt+b/aShBl/uV5O76JeE/5mB0Dcyg1f7g3/IfFO1KWHOXcenf3Ut11VNKrk2kk+iRvckyue+4sNG1uoT+YrFRMdUZkpPtP63ljB0yEWbMOvT6YbWR+5FWn98RiUvVKehD66WLMXY+32iKfArHXYN8C5oCDdFAMmG0i0TM8GNAAs3BW36mLkliTPTd9mUKpo974vMZ6M5wt7MpNe238YKNvkp2SQxfrvlY9LZ/JGhpVuKuFDOaFuXXmD2fn8xaRNK4DAgMBAAGjgegwgeUwHwYDVR0jBBgwFoAU0dvpiILl3RqPTKoAjL588qsb9tkwSAYDVR0gBEEwPzA9BghggRyG7yoBATAxMC8GCCsGAQUFBwIBFiNodHRwOi8vd3d3LmNmY2EuY29tLmNuL3VzL3VzLTE0Lmh0bTA3BgNVHR8EMDAuMCygKqAohiZodHRwOi8vY3JsLmNmY2EuY29tLmNuL1JTQS9jcmwzMTQyLmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFJ16eY9quI6e0T1TBcHibzwFBbLOMBMGA1UdJQQMMAoGCCsGAQUFBwMCMA0GCSqGSIb3DQEBBQUAA4IBAQAMLoH439c0H0qpKtWhhc9s3D7di4O/heOis/uwOlJu1L/9863cRIDzeQbaRxfeOaIgvqfxuzzAxdO1UyrzNcBtV/TXOVxVNugsgsGjMcoIFVmTowNvP9R+w8rv3FIsTwA+EuQmui6X84tp0GFmQeeZ+C3sXVBSOcjQ/ozke8uVcsAVOX9pDpM8riu0sA0WKBZt+OBhqnr4zmgUFEWS7wxA7t0kSDZkXJEVARyqCQtBAEyX/ZgHyJhLyVbtppYfOouqvZRUkoI54Fs/xdE46imlPQYvj0yWl58lQIsOiwNMNKcw2XdELKj0GpU+qq0D8n5BXIiKiHPJwNerizNENz/LMYIBUTCCAU0CAQEwKjAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExAgUQRSI4eDAJBgUrDgMCGgUAMA0GCSqGSIb3DQEBAQUABIIBAJLIlFfTw6Xjr1WTU2WEgWA6q9ue/hWCfSF+Zws/udYzkTowH+NT6560PWjNpURfTp2EFZBZJ/RwFLdQqL0yi/aTqV1eZvnwK+Q4QwcI0A1zbGx0JOXW3KBAEIpAXXSan1s4yMcLBw26+nWliz/fCZM+dYnZ/HOx4Q4pERaL2SaGAvG0rdtZXr5RzdP4QqDSIHxIQmxdOMWLgPpgZ6CZRd1qKTSv11PXcOswV8Q1h+dI8P03cu2+SNeeZyQ8u8TQubOJNh++B9sha6Hk80TWyLlm4459VPsnYs0aYjAqOYLY5axRNHIhTWkC5VNx+D4SSQn9KdDo0CF8NZ1Py7NCANM=");
            return dy;
        }
    }
}
