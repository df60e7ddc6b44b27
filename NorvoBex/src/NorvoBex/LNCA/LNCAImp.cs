/*
 * Adapts a COM certificate component, created from a fixed CLSID, to the CommonCA contract. Each
 * override calls one of the component's methods by name through reflection and maps the reply to
 * the int or string codes the base class expects. CAInit creates the component and stores it in
 * g_clsLNCA, which later calls share, so it has to run first; CAClose drops it. Each call into the
 * component sits in a try block, and failures are logged through ShowLog or WriteLog, then turned
 * into an empty string or a failure code. The class also emits page script and object tags that
 * drive the same component from a browser, plus a fixed sample signature set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace NorvoBex.LNCA
{
    class LNCAImp : CommonCA
    {
        public override int CAType()
        {
            return 1;
        }

        /// <summary>
        /// Returns the shared ProgIDS array itself, so a caller that writes into it changes what
        /// later calls see.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Late-bound COM instance shared by the methods below. It is null until CAInit or
        /// DataVerifyOnServer creates it, and null again after CAClose; calls through a null
        /// reference throw and land in each method's catch.
        /// </summary>
        private object g_clsLNCA = null;
        /// <summary>
        /// 初始化LNCA控件
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID does not throw for an unregistered class, but CreateInstance
                // then fails, and the catch returns 0.
                Type secObj = Type.GetTypeFromCLSID(new Guid("6FBE853D-0DB0-4C62-B7DC-B49E9D447AF9"));
                this.g_clsLNCA = Activator.CreateInstance(secObj);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("LNCA驱动初始化异常：" + ex.Message + Environment.NewLine
                    + "LNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Only drops the reference. Methods that call the component then throw and return
            // their failure value until CAInit runs again; DataVerifyOnServer alone recreates it
            // on demand.
            g_clsLNCA = null;
        }

        /// <summary>
        /// 初始化用户证书
        /// </summary>
        /// <returns></returns>
        public override int CertInit(int CertType,string szSignCert,string szEncCert)
        {
            try
            {
                // Loads the client's own certificate by calling InitClientCertEx(0) on the shared
                // component.
                object result = g_clsLNCA.GetType().InvokeMember("InitClientCertEx",
                    BindingFlags.InvokeMethod,
                    null,
                    g_clsLNCA,
                    new object[] {0});
                // The component reports 0 for success, so the value is inverted into this class's
                // convention: 0 becomes 1, and any other code, such as 5, becomes 0.
                // Convert.ToInt32 maps a null reply to 0, which also counts as success here.
                if (Convert.ToInt32(result) != 0)
                    return 0;
                else
                    return 1;
            }
            catch (Exception ex)
            {
                ShowLog("LNCA证书初始化异常：" + ex.Message + Environment.NewLine
                    + "LNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Reads the signing certificate's serial number. A null reply and any exception
                // both give an empty string, so callers cannot tell a missing value from a
                // failure.
                object result = g_clsLNCA.GetType().InvokeMember("ClientSignCertSN",
                    BindingFlags.InvokeMethod,
                    null,
                    g_clsLNCA,
                    new object[] {  });
                if (result == null)
                {
                    return "";
                }
                else
                {
                    return result.ToString();
                }
            }
            catch (Exception ex)
            {
                ShowLog("LNCA证书获取序列号异常：" + ex.Message + Environment.NewLine
                    + "LNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Common name of the signing certificate, with the same null-to-empty handling as
                // GetCertSN.
                object result = g_clsLNCA.GetType().InvokeMember("ClientSignCertCN",
                    BindingFlags.InvokeMethod,
                    null,
                    g_clsLNCA,
                    new object[] { });
                if (result == null)
                {
                    return "";
                }
                else
                {
                    return result.ToString();
                }
            }
            catch (Exception ex)
            {
                ShowLog("LNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine
                    + "LNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效日期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Reads the end of the signing certificate's validity with argument 1, the same
                // call the page script makes in CertYouXiaoQi.
                object result = g_clsLNCA.GetType().InvokeMember("ReadCertEndValidityTime",
                    BindingFlags.InvokeMethod,
                    null,
                    g_clsLNCA,
                    new object[] { 1 });
                // A null reply throws here on ToString, so it also ends in the catch and returns
                // an empty string after logging.
                return result.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("LNCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine
                    + "LNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Returns a fixed issuer text for any WhichDN without asking the component. The
                // page script's Bfjg returns the same literal, so the two must be edited together.
                return "CN = LNCA OU = lnca O = Liaoning Digital Certificate Authority Management Co.Ltd L = Shenyang S = Liaoning C = CN";
            }
            catch (Exception ex)
            {
                ShowLog("LNCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine
                    + "LNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Signing certificate text as the component returns it; a null reply throws on
                // ToString and yields an empty string.
                object result = g_clsLNCA.GetType().InvokeMember("ClientSignCert",
                    BindingFlags.InvokeMethod,
                    null,
                    g_clsLNCA,
                    new object[] { });
                return result.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("LNCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine
                    + "LNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对字符串做hash和签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, Int16 nDigest)
        {
            try
            {
                // Signs with the same fixed argument list as the page SignData script, so server
                // and browser signatures come out in one form.
                return g_clsLNCA.GetType().InvokeMember("SignDataEx",
                    BindingFlags.InvokeMethod,
                    null,
                    g_clsLNCA,
                    new object[] {
                        strData,
                        "1.3.14.3.2.26",
                        0,
                        0,
                        "1.2.840.113549.1.9.16.1.4",
                        0,
                        ""
                    }).ToString();
            }
            catch (Exception ex)
            {
                // The log line includes the text being signed, so a failure can be matched to its
                // input.
                ShowLog("LNCA签名异常：" + ex.Message + Environment.NewLine
                    + "LNCA错误堆栈为：" + ex.StackTrace+"签名原文："+ strData);
                return "";
            }
        }

        /// <summary>
        /// 对签名进行验证
        /// </summary>
        /// <param name="strOrgData">原始待签字符串</param>
        /// <param name="strCer">签名证书base64格式</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">签名算法</param>
        /// <param name="strAddress">OCSP验证服务器地址</param>
        /// <param name="intPort">OCSP验证服务器端口</param>
        /// <param name="intSerVerify">是否要求在线验证证书吊销状态，0：不验证；1：验证</param>
        /// <returns>1 成功 0不成功</returns>
        /// <remarks></remarks>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // Loads the signer's certificate into the first slot of InitThirdCert and leaves
                // the second empty, the mirror of GetEncryptSK, which fills only the second.
                object result = g_clsLNCA.GetType().InvokeMember("InitThirdCert",
                     BindingFlags.InvokeMethod,
                     null,
                     g_clsLNCA,
                     new object[] {
                        strCer,
                        ""
                     });
                // InitThirdCert must answer exactly 1 here, while GetEncryptSK expects 2 after
                // filling the other slot. Any other value, for example 0 or 2, ends verification
                // with "0".
                if (Convert.ToInt32(result) != 1)
                {
                    return "0";
                }

                // Verifies against the certificate just loaded, so the two calls must stay in this
                // order on the same instance. The third argument 4 matches the page VerifyData
                // script.
                object signVerifyResult = g_clsLNCA.GetType().InvokeMember("VerifySignEx",
                     BindingFlags.InvokeMethod,
                     null,
                     g_clsLNCA,
                     new object[] {
                         strOrgData,
                         StrDs,
                         4
                     });
                // Only emptiness matters: any non-empty reply counts as a valid signature and
                // yields "1". Convert.ToString turns null into "", so null and "" both yield "0".
                if (string.IsNullOrEmpty(Convert.ToString(signVerifyResult)))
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
                // The log line carries the original text, certificate and signature value for
                // diagnosis.
                ShowLog("LNCA验签异常：" + ex.Message + Environment.NewLine
                    + "LNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData
                    + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Server-side variant of DataVerify with the opposite result codes. "0" means the
        /// signature verified, and "1" means it did not, including when an exception is caught.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the component on demand, so this works even if CAInit never ran or
                // CAClose cleared it. The new instance stays in g_clsLNCA for later calls.
                if (g_clsLNCA == null)
                {
                    Type secObj = Type.GetTypeFromCLSID(new Guid("6FBE853D-0DB0-4C62-B7DC-B49E9D447AF9"));
                    g_clsLNCA = Activator.CreateInstance(secObj);
                }

                object result = g_clsLNCA.GetType().InvokeMember("InitThirdCert",
                     BindingFlags.InvokeMethod,
                     null,
                     g_clsLNCA,
                     new object[] {
                        Cer,
                        ""
                     });
                // A reply other than 1 from InitThirdCert is reported as "1" here, where
                // DataVerify reports "0".
                if (Convert.ToInt32(result) != 1)
                {
                    return "1";
                }

                object signVerifyResult = g_clsLNCA.GetType().InvokeMember("VerifySignEx",
                     BindingFlags.InvokeMethod,
                     null,
                     g_clsLNCA,
                     new object[] {
                         OrgDate,
                         Ds,
                         4
                     });
                // Same emptiness test as DataVerify with the codes swapped: a non-empty reply
                // gives "0", and null or empty gives "1".
                if (string.IsNullOrEmpty(Convert.ToString(signVerifyResult)))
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
                // Logs through WriteLog at error level rather than ShowLog, and leaves the signed
                // data out of the message.
                WriteLog(LogLevel.Error, "LNCA服务器验签异常：" + ex.Message + Environment.NewLine + "LNCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        //////////数字信封

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Encryption certificate text, read like GetCertConext; null or failure gives an
                // empty string.
                object result = g_clsLNCA.GetType().InvokeMember("ClientEncCert",
                    BindingFlags.InvokeMethod,
                    null,
                    g_clsLNCA,
                    new object[] { });
                return result.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("LNCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine
                    + "LNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密字符串（strCertPath指向的证书文件存在时使用该证书加密，否则使用CA锁中的加密证书加密）
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Stays empty unless an encryption branch completes, so an unexpected InitThirdCert
            // reply in the file branch returns "" without logging.
            string strReturn = "";
            // File.Exists is false for a null, empty or inaccessible path. Such a path sends the
            // call to the branch that encrypts with the component's own encryption certificate.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tLNCA使用软证书加密");
                try
                {
                    string serverData = System.IO.File.ReadAllText(strCertPath);
                    // Removes only the PEM marker text; line breaks and other content are passed
                    // on unchanged.
                    serverData = serverData.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    // Loads the file's certificate into the second slot of InitThirdCert, with the
                    // first left empty.
                    object result = g_clsLNCA.GetType().InvokeMember("InitThirdCert",
                     BindingFlags.InvokeMethod,
                     null,
                     g_clsLNCA,
                     new object[] {
                        "",
                        serverData
                     });
                    // This branch continues only when InitThirdCert answers 2; 1 or any other
                    // value leaves strReturn empty.
                    if (Convert.ToInt32(result) == 2)
                    {

                        // Sets SubjectIdentifierType to 1 before encrypting; its reply is not
                        // inspected.
                        object subjectIdTypeResult = g_clsLNCA.GetType().InvokeMember("SubjectIdentifierType",
                            BindingFlags.InvokeMethod,
                            null,
                            g_clsLNCA,
                            new object[] {
                                 1
                            });

                        // Encrypts with second argument 3 and the same algorithm identifier string
                        // as the other branch; the reply text becomes the result.
                        object encryptedData = g_clsLNCA.GetType().InvokeMember("EncryptDataEx",
                            BindingFlags.InvokeMethod,
                            null,
                            g_clsLNCA,
                            new object[] {
                                 strData,
                                 3,
                                 "1.2.840.113549.3.7"
                            });
                        strReturn = encryptedData.ToString();
                    }

                }
                catch (Exception ex)
                {
                    ShowLog("LNCA证书公钥加密异常：" + ex.Message + Environment.NewLine
                    + "LNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tLNCA使用CA锁加密");
                try
                {
                    // Same preparation step as the file branch, without loading any third-party
                    // certificate first.
                    object subjectIdTypeResult = g_clsLNCA.GetType().InvokeMember("SubjectIdentifierType",
                           BindingFlags.InvokeMethod,
                           null,
                           g_clsLNCA,
                           new object[] {
                                 1
                           });

                    // Second argument 1 here versus 3 in the file branch; the page Encrypt script
                    // uses the same 1 and identifier string.
                    object encryptedData = g_clsLNCA.GetType().InvokeMember("EncryptDataEx",
                        BindingFlags.InvokeMethod,
                        null,
                        g_clsLNCA,
                        new object[] {
                                 strData,
                                 1,
                                 "1.2.840.113549.3.7"
                        });
                    strReturn = encryptedData.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("LNCA读Key加密异常：" + ex.Message + Environment.NewLine
                    + "LNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            // Reached by the two success paths and by the file branch when InitThirdCert is not 2;
            // both catches return early.
            return strReturn;
        }

        /// <summary>
        /// 解密字符串
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decrypts with second argument 0 and no InitClientCertEx call beforehand, unlike
                // the page Decrypt script. A null reply throws on ToString and yields "".
                return g_clsLNCA.GetType().InvokeMember("DecryptDataEx",
                    BindingFlags.InvokeMethod,
                    null,
                    g_clsLNCA,
                    new object[] {
                        strData,
                        0
                    }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("LNCA数据解密异常：" + ex.Message + Environment.NewLine
                    + "LNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        //////////数字信封

        /// <summary>
        /// 客户端公用签名JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // No script is produced for this variant; callers get an empty builder.
            StringBuilder sbJS = new StringBuilder();
            return sbJS;
        }

        /// <summary>
        /// 客户端公用签名JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Each line adds one method to the EpCaObj prototype in page script. The script finds
            // the component through the ids LNCAToolkits1 and Ax, which EpClientObj emits, and the
            // literal [PID] text in element ids is not replaced here.
            StringBuilder sbJS = new StringBuilder();

            // Like CertInit, treats an InitClientCertEx(0) reply of 0 as success and returns true.
            sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return ($$('LNCAToolkits1').InitClientCertEx(0) == 0); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('LNCAToolkits1').ClientSignCertSN(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('LNCAToolkits1').ClientSignCertCN(); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('LNCAToolkits1').ClientSignCert();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('LNCAToolkits1').ClientEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // DeviceNum, QianZhangInfo and ReadQianZhangInfo call the second object, Ax, rather
            // than LNCAToolkits1.
            sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('LNCAToolkits1').ReadCertSubjectKeyID(1); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('LNCAToolkits1').ReadCertEndValidityTime(1); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sbJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Sends the same fixed arguments as the server-side SignData, and also writes the
            // input and the signature into the [PID]OrgData and [PID]DS elements.
            sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('LNCAToolkits1').SignDataEx(OrgData, '1.3.14.3.2.26', 0, 0, '1.2.840.113549.1.9.16.1.4', 0, ''); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Page counterpart of DataVerify: InitThirdCert must return 1, and a non-empty
            // VerifySignEx reply counts as valid.
            sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if ($$('LNCAToolkits1').InitThirdCert(SingCerInfo, '') != 1) {ThrowEx('初始化第三方签名证书失败！');return false;} return ($$('LNCAToolkits1').VerifySignEx(OrgData, SinInfo, 4) != '');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('LNCAToolkits1').EncryptDataEx(OrgData, 1, '1.2.840.113549.3.7');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Reloads the client certificate before decrypting, and turns an empty reply into an
            // error carrying the component's ErrorMessage.
            sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{$$('LNCAToolkits1').InitClientCertEx(0); var rtn=$$('LNCAToolkits1').DecryptDataEx(JiaMiData,0);if(rtn==''){throw(new Error(-1,$$('LNCAToolkits1').ErrorMessage))}return rtn}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = LNCA OU = lnca O = Liaoning Digital Certificate Authority Management Co.Ltd L = Shenyang S = Liaoning C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // The script's CheckPin always reports 1, while the server-side CheckUserPin returns
            // 2.
            sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            return sbJS;
        }

        /// <summary>
        /// 客户端公用签名obj容器对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbobj = new StringBuilder();
            // Declares two zero-size COM objects whose ids the EpClientJS script looks up. The
            // first uses the same CLSID that CAInit instantiates.
            sbobj.AppendLine("<object classid='clsid:6FBE853D-0DB0-4C62-B7DC-B49E9D447AF9' height='0' width='0' id='LNCAToolkits1' ></object>");
            sbobj.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='Ax' ></object>");

            return sbobj;
        }

        /// <summary>
        /// 客户端公用签名obj控件
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // This implementation supplies no control name.
            return "";
        }
        /// <summary>
        /// 检查UKey密码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 for any password without calling the component.
            return 2;
        }

        /// <summary>
        /// Fixed value 1, the same number CAType returns.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample of original data, signer certificate and signature value. A new
            // dictionary is built on each call, so callers may change it freely.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIID3zCCA0igAwIBAgIQS4VVVmjPFAh2G3mvvDUq6DANBgkqhkiG9w0BAQUFADCBlDELMAkGA1UEBhMCQ04xETAPBgNVBAgTCExpYW9uaW5nMREwDwYDVQQHEwhTaGVueWFuZzFBMD8GA1UEChM4TGlhb25pbmcgRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgTWFuYWdlbWVudCBDby5MdGQxDTALBgNVBAsTBGxuY2ExDTALBgNVBAMTBExOQ0EwHhcNMTgwNzAzMDMxMTM3WhcNMTkwNzAzMDMxMTM3WjBkMQswCQYDVQQGEwJDTjENMAsGA1UECB4Ej71bgTESMBAGA1UECxMJQDIwMTgwNzAzMRMwEQYDVQQLHgoAIV76U4VtS4vVMR0wGwYDVQQDHhR3AV76i75ThWWwfPt+321Li9UANDCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEA0uWfmxsRmOE5wet4iqxMrOKCVjpTmV0SGZdAiGupC3RkC/i3JE8slS2fmuxHGt7icPfrOnV/sn8x9hoTZ71gyKEiBTMSl86BYN7m2McqECqDZAdZgOjMdvqeDUXa76hCfZDZEj1HZ4TdWRgvvf/6tDFA6G8nlHui/Ku1vJmtk1UCAwEAAaOCAV8wggFbMB8GA1UdIwQYMBaAFKMQpgJGx9iTOCrArrgFfq7pHcXzMB0GA1UdDgQWBBSO4Vp6StN6+SREMgGOQALpttM9YzALBgNVHQ8EBAMCB4AwDAYDVR0TBAUwAwEBADCB6AYDVR0fBIHgMIHdMIG2oIGzoIGwpIGtMIGqMQswCQYDVQQGEwJDTjERMA8GA1UECBMITGlhb25pbmcxETAPBgNVBAcTCFNoZW55YW5nMUEwPwYDVQQKEzhMaWFvbmluZyBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eSBNYW5hZ2VtZW50IENvLkx0ZDENMAsGA1UECxMEbG5jYTENMAsGA1UEAxMETE5DQTEUMBIGA1UEAxMLY3JsMTA0XzE5MDAwIqAgoB6GHGh0dHA6Ly93d3cubG4tY2EuY29tL2NybC5jcmwwEwYFKlYLBwMEChMIMjAxODA3MDMwDQYJKoZIhvcNAQEFBQADgYEAkjp09/lIwSJlH1IuVYeuAsvAmpJQoabp7Fmj+4xeQPWNUM5AmmPVlhQTNQT+rXhYm6gVF1AoJVppXhFGnIS6J/Gl0U8bImGkLjs/rKgqt/lKuNEnVW+AAKXuFpU2RVIw/0RN66iE30wUHVC7T+1QejFt+7DO5SLz9yY1wu+oXsw=");
            dic.Add("数据签名值", "MIIByQYJKoZIhvcNAQcCoIIBujCCAbYCAQExCzAJBgUrDgMCGgUAMA0GCyqGSIb3DQEJEAEEMYIBkzCCAY8CAQEwgakwgZQxCzAJBgNVBAYTAkNOMREwDwYDVQQIEwhMaWFvbmluZzERMA8GA1UEBxMIU2hlbnlhbmcxQTA/BgNVBAoTOExpYW9uaW5nIERpZ2l0YWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IE1hbmFnZW1lbnQgQ28uTHRkMQ0wCwYDVQQLEwRsbmNhMQ0wCwYDVQQDEwRMTkNBAhBLhVVWaM8UCHYbea+8NSroMAkGBSsOAwIaBQCgQTAaBgkqhkiG9w0BCQMxDQYLKoZIhvcNAQkQAQQwIwYJKoZIhvcNAQkEMRYEFDSa4Usk0jzKUPuD2E+2A5+IKjZFMA0GCSqGSIb3DQEBAQUABIGAQtofrM61vIwxyQ1U6Tu8T9zR3n26JBV22pfiQwmWiqG4Eq+n31a2VedY2uBv7R/4+Fp2jnCy5nVCceeNBFKuOfVJPJIhiwuAlUg8yOl8ILLZdfyer4H9gOSqEBPjFSBDthmunTArf5DUcJIsxqn/X7lFc5sxOB7tEOw9yAF6fUw=");
            return dic;
        }

        /// <summary>
        /// Two fixed ProgID strings, returned as this same array by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "LNCATOOLKITS.LNCAToolkitsCtrl.2" };
    }
}
