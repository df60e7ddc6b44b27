/*
 * Wraps a COM signing component, created from its class ID, behind the CommonCA operations for
 * certificates, signing, verifying, encrypting and decrypting. Each server-side call goes through
 * reflection InvokeMember on one of two late-bound objects: inte_obj, the component instance, and
 * cert_obj, the certificate context that the component hands out. CAInit must run before CertInit,
 * and CertInit must succeed before the certificate getters or the key branch of GetEncryptSK are
 * used, because these dereference cert_obj. Several methods replace cert_obj, so what the getters
 * report depends on the last call made. The same component is driven in the browser as well:
 * EpClientObj emits object tags for it, and EpClientJS emits script that mirrors these calls.
 */
using System;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Web.Services;

namespace NorvoBex.SELDAVIO
{
    /// <summary>
    /// Each instance keeps its own component and certificate objects, so calls that depend on one
    /// another, such as CAInit, then CertInit, then GetCertSN, must be made on the same instance.
    /// </summary>
    class SELDAVIOImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this array itself rather than a copy, so a caller that changes an
        /// element changes what later calls see.
        /// </summary>
        private string[] ProgIDS = new string[] { "PDFREADER_OCX.PDFReader_OCXCtrl.1", "SECOM.Intelligent.1" };
        /// <summary>
        /// Component instance. It is null until CAInit or DataVerifyOnServer creates it, and
        /// CAClose sets it back to null.
        /// </summary>
        private object inte_obj;
        /// <summary>
        /// Certificate context taken from inte_obj. CertInit, DataVerify, DataVerifyOnServer and
        /// GetEncryptSK reassign it, and most getters read it without checking for null.
        /// </summary>
        private object cert_obj;

        /// <summary>
        /// Returns a fixed constant that does not depend on any instance state.
        /// </summary>
        public override int CAType()
        {
            return 98;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 once the component object exists and 0 on any exception, after logging it. It
        /// does not touch cert_obj, so CertInit is still needed before the certificate getters can
        /// be used.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID does not fail for an unregistered class ID, so a missing
                // component shows up as an exception from CreateInstance, which the catch turns
                // into 0.
                Type m_type_Inte = Type.GetTypeFromCLSID(new Guid("F04027B6-E08E-49C5-AC85-767F7CAA3229"));
                inte_obj = Activator.CreateInstance(m_type_Inte);

                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HBXGCA驱动初始化异常：" + e.Message + Environment.NewLine + "HBXGCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the references and does not release the COM objects explicitly. After this
        /// call, methods that use inte_obj fail inside their catch blocks, except
        /// DataVerifyOnServer, which creates the component again.
        /// </summary>
        public override void CAClose()
        {
            inte_obj = null;
            cert_obj = null;
        }
        /// <summary>
        /// Calls Initialize(-1) and treats a return whose text is "0" as success. It then fetches
        /// the certificate context and returns 1 only if that context is non-null. If CAInit never
        /// ran, the null inte_obj throws and the method logs and returns 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The comparison goes through ToString, so an integer 0 and a string "0" both
                // count as success. A null return throws, which the catch block handles.
                if (inte_obj.GetType().InvokeMember("Initialize",
            BindingFlags.InvokeMethod |
            BindingFlags.Public,
            null,
            inte_obj,
            new object[] { -1 }).ToString() == "0")
                {
                    cert_obj = inte_obj.GetType().InvokeMember("GetCertContext",
                BindingFlags.InvokeMethod |
                BindingFlags.Public,
                null,
                inte_obj,
                null);
                    if (cert_obj != null)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HBXGCA证书初始化异常：" + e.Message + Environment.NewLine + "HBXGCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        //获取证书序列号
        public override string GetCertSN()
        {
            try
            {
                // Reads from whichever context cert_obj currently holds. A null cert_obj, or a
                // null return from GetSN that ToString is then called on, ends in the catch block
                // and yields "".
                return cert_obj.GetType().InvokeMember("GetSN",
            BindingFlags.InvokeMethod |
            BindingFlags.Public,
            null,
            cert_obj,
            null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HBXGCA证书获取序列号异常：" + e.Message + Environment.NewLine + "HBXGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        //获取证书持有者单位名称
        public override string GetCertUnitName()
        {
            try
            {
                // Returns the text that GetCN gives for the current context. It is empty when the
                // call fails.
                return cert_obj.GetType().InvokeMember("GetCN",
                BindingFlags.InvokeMethod |
                BindingFlags.Public,
                null,
                cert_obj,
                null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HBXGCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "HBXGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        //获取证书有效期
        public override string GetCertValidDate()
        {
            try
            {
                // NotAfter is invoked as a method, and its result is passed through ToString
                // without any formatting here. The date text therefore arrives in whatever form
                // the component's value converts to.
                return cert_obj.GetType().InvokeMember("NotAfter",
                BindingFlags.InvokeMethod |
                BindingFlags.Public,
                null,
                cert_obj,
                null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HBXGCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "HBXGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        //获取证书颁发者
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Returns the issuer text of the current context and logs any failure before
                // returning "".
                return cert_obj.GetType().InvokeMember("GetIssuer",
                BindingFlags.InvokeMethod |
                BindingFlags.Public,
                null,
                cert_obj,
                null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HBXGCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "HBXGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        //获取签名证书Pem编码格式
        public override string GetCertConext()
        {
            try
            {
                // Returns the signing certificate as PEM text from the current context. This is
                // the same value the client script SignCert reads.
                return cert_obj.GetType().InvokeMember("GetSignPEM",
                BindingFlags.InvokeMethod |
                BindingFlags.Public,
                null,
                cert_obj,
                null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HBXGCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "HBXGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        //数据签名
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Signs through inte_obj rather than cert_obj, so it does not depend on the
                // current certificate context. On failure it returns "", and the log entry
                // includes the data that was being signed.
                return inte_obj.GetType().InvokeMember("Sign",
                    BindingFlags.InvokeMethod |
                    BindingFlags.Public,
                    null,
                    inte_obj,
                    new object[] { strData }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HBXGCA签名异常：" + e.Message + Environment.NewLine + "HBXGCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        //数据验签
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Fetches a fresh context from inte_obj and overwrites cert_obj. Verification
                // therefore runs against the certificate in that newly fetched context, and later
                // getters read it too.
                cert_obj = inte_obj.GetType().InvokeMember("GetCertContext",
                BindingFlags.InvokeMethod |
                BindingFlags.Public,
                null,
                inte_obj,
                null);
                // A Verify result of "0" maps to "1" (verified), and anything else maps to "0".
                // This is the reverse of DataVerifyOnServer, where "0" is the success value.
                if (cert_obj.GetType().InvokeMember("Verify",
                BindingFlags.InvokeMethod |
                BindingFlags.Public,
                null,
                cert_obj,
                new object[] { strOrgData, StrDs }).ToString() == "0")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HBXGCA验签异常：" + e.Message + Environment.NewLine + "HBXGCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        //数据服务器验签
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the component from the same class ID as CAInit when needed, so
                // server-side verification also works on an instance where CAInit was never
                // called.
                if (this.inte_obj == null)
                {
                    Type m_type_Inte = Type.GetTypeFromCLSID(new Guid("F04027B6-E08E-49C5-AC85-767F7CAA3229"));
                    inte_obj = Activator.CreateInstance(m_type_Inte);
                }
                string filePath = "";
                // Inside a web request, the file is looked up in the application's bin folder.
                // Outside one, it is looked up in the folder of the running executable.
                if (HttpContext.Current != null)
                    filePath = System.Web.HttpContext.Current.Server.MapPath("~\\bin");
                else
                    filePath = Application.StartupPath;

                // Loads the server.p12 file from that folder on every call, and treats "0" as
                // loaded. Any other result, or a missing file that makes the call throw, yields
                // "1".
                if (inte_obj.GetType().InvokeMember("Replica",
                BindingFlags.InvokeMethod |
                BindingFlags.Public,
                null,
                inte_obj,
                new object[] { filePath + "\\server.p12", "<P12_PASSWORD>" }).ToString() == "0")
                {
                    // The context is fetched after Replica, and Create then loads the caller's
                    // certificate text Cer into it. That context stays in cert_obj after this
                    // method returns.
                    cert_obj = inte_obj.GetType().InvokeMember("GetCertContext",
                        BindingFlags.InvokeMethod |
                        BindingFlags.Public,
                        null,
                        inte_obj,
                        null);
                    // If the caller's certificate text cannot be loaded, the method returns "1"
                    // without attempting to verify.
                    if (cert_obj.GetType().InvokeMember("Create",
                    BindingFlags.InvokeMethod |
                    BindingFlags.Public,
                    null,
                    cert_obj,
                    new object[] { Cer }).ToString() == "0")
                    {
                        // Here "0" means the signature verified, and every other path, including
                        // exceptions, returns "1".
                        if (cert_obj.GetType().InvokeMember("Verify",
                        BindingFlags.InvokeMethod |
                        BindingFlags.Public,
                        null,
                        cert_obj,
                        new object[] { OrgDate, Ds }).ToString() == "0")
                        {
                            return "0";
                        }
                        else
                        {
                            return "1";
                        }
                    }
                    else
                    {
                        return "1";
                    }
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HBXGCA服务器验签异常：" + e.Message + Environment.NewLine + "HBXGCA错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }
        //获取证书加密证书
        public override string GetCertEncrypt()
        {
            try
            {
                return cert_obj.GetType().InvokeMember("GetEncodePEM",
            BindingFlags.InvokeMethod |
            BindingFlags.Public,
            null,
            cert_obj,
            null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HBXGCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "HBXGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        //数据加密
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Stays "" if Create returns anything but "0" in the file branch. In that case the
            // method returns "" without writing a log entry.
            string strDataResult = "";
            // If the file exists, the certificate text is stripped of its PEM header, footer and
            // line breaks, leaving a single Base64 line. That line is loaded with Create, and the
            // loaded certificate then replaces the key's certificate inside cert_obj until the
            // key's context is fetched again after encrypting.
            if (File.Exists(strCertPath))//如果从共享文件夹获取加密公钥不为空（软证书）
            {
                ShowLog("\tHBXGCA使用软证书加密");
                string certData = "";
                // This read sits outside the try block, so an unreadable file throws to the caller
                // instead of returning "".
                certData = File.ReadAllText(strCertPath);
                // For example, a file holding "-----BEGIN
                // CERTIFICATE-----\r\nAAAA\r\nBBBB\r\n-----END CERTIFICATE-----" becomes
                // "AAAABBBB". The matching is case-sensitive, and spaces or tabs are kept.
                certData = certData.Replace("-----BEGIN CERTIFICATE-----", "");
                certData = certData.Replace("-----END CERTIFICATE-----", "");
                certData = certData.Replace("\r", "");
                certData = certData.Replace("\n", "");
                try
                {
                    if (cert_obj.GetType().InvokeMember("Create",
                    BindingFlags.InvokeMethod |
                    BindingFlags.Public,
                    null,
                    cert_obj,
                    new object[] { certData }).ToString() == "0")
                    {
                        strDataResult = cert_obj.GetType().InvokeMember("Encrypt",
                        BindingFlags.InvokeMethod |
                        BindingFlags.Public,
                        null,
                        cert_obj,
                        new object[] { strData }).ToString();
                    }
                    // Restores the key's context even when Create did not return "0". If Create or
                    // Encrypt throws, this line is skipped, and cert_obj keeps the certificate
                    // loaded from the file.
                    cert_obj = inte_obj.GetType().InvokeMember("GetCertContext",
                    BindingFlags.InvokeMethod |
                    BindingFlags.Public,
                    null,
                    inte_obj,
                    null);
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "HBXGCA证书公钥加密异常：" + e.Message + Environment.NewLine + "HBXGCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else//如果从共享文件夹获取加密公钥为空（硬证书）
            {
                try
                {
                    // A null, empty or nonexistent path lands here. Encryption then uses the
                    // certificate in cert_obj, which must have been set by CertInit.
                    strDataResult = cert_obj.GetType().InvokeMember("Encrypt",
                 BindingFlags.InvokeMethod |
                 BindingFlags.Public,
                 null,
                 cert_obj,
                 new object[] { strData }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "HBXGCA读Key加密异常：" + e.Message + Environment.NewLine + "HBXGCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            return strDataResult;
        }

        //数据解密
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decrypts through inte_obj, not cert_obj. It returns "" when the call throws or
                // returns null.
                return inte_obj.GetType().InvokeMember("Decrypt",
                BindingFlags.InvokeMethod |
                BindingFlags.Public,
                null,
                inte_obj,
                new object[] { strData }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HBXGCA数据解密异常：" + e.Message + Environment.NewLine + "HBXGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        #region 输出适合客户端的JS
        /// <summary>
        /// 客户端的脚本
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // The script extends EpCaObj.prototype and calls $$ and ThrowEx, so the page must
            // define these before the script runs. The object ids it looks up, 'inte_obj' and
            // 'Ax', must match the tags that EpClientObj emits.
            StringBuilder sb = new StringBuilder();
            // In this branch the functions only return values. In the other branch most of them
            // also write their result into form fields whose ids contain the literal [PID] token,
            // which this method leaves unchanged.
            if (UseCustomLayOut)
            {
                // cert_obj in the script is a browser global that only InitClientCert sets, so the
                // certificate functions need InitClientCert to have run first. CheckPin calls
                // InitClientCert itself.
                sb.AppendLine("var cert_obj; var strPin='';");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ var rtn = $$('inte_obj').Initialize(-1); if(rtn == 0){ cert_obj = $$('inte_obj').GetCertContext(); if(!cert_obj) return false; else return true; }else return false;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return cert_obj.GetSN(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ return cert_obj.GetCN(); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ return cert_obj.GetSignPEM(); }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ return cert_obj.GetEncodePEM();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // DeviceNum and QianZhangInfo use the 'Ax' object, while signing, decryption and
                // PIN checks use 'inte_obj'.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('Ax').GetKeyID();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ return cert_obj.NotAfter(); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').GetSignImage(3);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ return $$('inte_obj').Sign(OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // VerifyData returns true only when the component's Verify returns 0, the same
                // success value the server-side methods test for.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return cert_obj.Verify(OrgData, SinInfo) == 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return cert_obj.Encrypt(OrgData);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                // An empty decryption result shows an alert and returns ''. A thrown error is
                // rethrown through ThrowEx with the error's description attached.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var rtn = $$('inte_obj').Decrypt(JiaMiData); if(rtn=='') { alert('解密失败！！');return ''; } else return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ this.InitClientCert(); var rtn = $$('inte_obj').VerifyPin(pwd); if(rtn == 0) return 1; else return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return cert_obj.GetIssuer();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            }
            else
            {
                // Same global variables and initializer as the other branch, so the two script
                // variants differ only in the form-field writes.
                sb.AppendLine("var cert_obj; var strPin='';");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ var rtn = $$('inte_obj').Initialize(-1); if(rtn == 0){ cert_obj = $$('inte_obj').GetCertContext(); if(!cert_obj) return false; else return true; }else return false;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = cert_obj.GetSN();$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = cert_obj.GetCN();$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = cert_obj.GetSignPEM(); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = cert_obj.GetEncodePEM(); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').GetKeyID(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // Always writes an empty string to the CK field and returns ''.
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = cert_obj.NotAfter(); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').GetSignImage(3); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Stores the original data in the OrgData field before signing, and stores the
                // signature in the DS field afterwards.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('inte_obj').Sign(OrgData);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return cert_obj.Verify(OrgData, SinInfo) == 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return cert_obj.Encrypt(OrgData);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var rtn = $$('inte_obj').Decrypt(JiaMiData); if(rtn=='') { alert('解密失败！！');return ''; } else return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ this.InitClientCert(); var rtn = $$('inte_obj').VerifyPin(pwd); if(rtn == 0) return 1; else return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return cert_obj.GetIssuer();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            }
            return sb;
        }

        /// <summary>
        /// 客户端签章对象
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Zero-size tags whose ids are the names the script from EpClientJS looks up. The
            // second tag uses the same class ID that CAInit creates on the server.
            sb.AppendLine("<object classid='clsid:43082EBE-9478-445E-BF83-2727A10738D3' width='0' height='0' id='Ax' ></object>");
            sb.AppendLine("<object classid='clsid:F04027B6-E08E-49C5-AC85-767F7CAA3229' width='0' height='0' id='inte_obj' ></object>");
            return sb;
        }

        /// <summary>
        /// Returns a new, empty builder on each call.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// CA客户端控件名称
        /// </summary>
        public override string EpClientAxdName()
        {
            // Returns an empty control name.
            return "";
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        public override string ZhengShuType()
        {
            // Returns a fixed constant string.
            return "2";
        }
        /// <summary>
        /// 验证用户PIN码
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            // The PIN is checked in the browser by the CheckPin script from EpClientJS. This
            // override returns a fixed code for any input.
            return 2;
        }

        #endregion

        /// <summary>
        /// Returns a fixed constant that does not depend on any instance state.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
