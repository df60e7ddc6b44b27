/*
 * Wraps a certificate COM component, created late-bound from a CLSID, to carry out the CommonCA
 * operations: loading a signing and an encryption certificate from a hardware key, reading their
 * fields, signing, verifying, encrypting and decrypting. Every call goes through Type.InvokeMember
 * on the shared CertificateCollectionX object. CAInit creates that object, and several methods
 * recreate it when it is null. InitSignCer and InitEncCer fill SignCer and EncCer, and most
 * getters call them lazily while the field is still null. The class also emits HTML object tags
 * and browser JavaScript that make the same component calls on the client side.
 */
namespace NorvoBex.TELRALIO
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Windows.Forms;

    internal class TELRALIOImp : CommonCA
    {
        // Methods
        public override int CAType()
        {
            // Fixed identifier this implementation reports to its callers; no code here derives
            // it.
            return 324;
        }

        /// <summary>
        /// The CAType argument is not read. The method returns 1 once the COM object exists and 0
        /// after logging any failure. A CLSID that is not registered surfaces as an exception from
        /// Activator.CreateInstance, so it also ends in 0.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type srvType = Type.GetTypeFromCLSID(new Guid("68210AC9-5DD1-45E1-AAC8-631FCB554570"));
                this.CertificateCollectionX = Activator.CreateInstance(srvType);
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog("YNQJCA驱动初始化异常：" + ex.Message + Environment.NewLine + "YNQJCA错误堆栈为：" + ex.StackTrace);
            }
            return 0;
        }

        /// <summary>
        /// Returns the two-entry array of empty strings held in ProgIDS.
        /// </summary>
        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }

        /// <summary>
        /// Drops all three COM references, so the next certificate call has to reload. DataVerify,
        /// CheckUserPin and GetEncryptSK recreate the collection itself when it is null, but the
        /// getters only reload SignCer or EncCer and expect the collection to exist.
        /// </summary>
        public override void CAClose()
        {
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
        }
        /// <summary>
        /// Sets all five filter properties again before each Load because InitEncCer shares the
        /// same collection object and overwrites them. Relying on values left from an earlier call
        /// would load with the other key usage. A return of true only means no call threw; it says
        /// nothing about what the dialog returned.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {

                this.CertificateCollectionX.GetType().InvokeMember("CryptoInterface", BindingFlags.SetProperty, null, this.CertificateCollectionX, new object[] { 3 });
                this.CertificateCollectionX.GetType().InvokeMember("ProviderModuleName", BindingFlags.SetProperty, null, this.CertificateCollectionX, new object[] { "ShareSun_UKEY_GMAPI.dll" });
                this.CertificateCollectionX.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, this.CertificateCollectionX, new object[] { 1 });
                // Key usage 32 is the value for the signing load, and InitEncCer uses 16. Together
                // with the issuer substring filter, this narrows the certificates that Load finds.
                this.CertificateCollectionX.GetType().InvokeMember("CF_KeyUsage", BindingFlags.SetProperty, null, this.CertificateCollectionX, new object[] { 32 });
                this.CertificateCollectionX.GetType().InvokeMember("CF_Issuer_Contains", BindingFlags.SetProperty, null, this.CertificateCollectionX, new object[] { this.issuer });
                // When Load returns exactly 1, the first item is taken without prompting. Any
                // other result opens the component's selection dialog and stores whatever it
                // returns.
                if ((int)this.CertificateCollectionX.GetType().InvokeMember("Load", BindingFlags.InvokeMethod, null, this.CertificateCollectionX, new object[0]) == 1)
                {
                    this.SignCer = this.CertificateCollectionX.GetType().InvokeMember("GetAt", BindingFlags.InvokeMethod, null, this.CertificateCollectionX, new object[] { 0 });
                }
                else
                {
                    this.SignCer = this.CertificateCollectionX.GetType().InvokeMember("SelectCertificateDialog", BindingFlags.InvokeMethod, null, this.CertificateCollectionX, new object[0]);
                }

                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Mirrors InitSignCer step for step, differing only in key usage 16, and stores the result
        /// in EncCer. Any exception is swallowed and reported as false.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {

                this.CertificateCollectionX.GetType().InvokeMember("CryptoInterface", BindingFlags.SetProperty, null, this.CertificateCollectionX, new object[] { 3 });
                this.CertificateCollectionX.GetType().InvokeMember("ProviderModuleName", BindingFlags.SetProperty, null, this.CertificateCollectionX, new object[] { "ShareSun_UKEY_GMAPI.dll" });
                this.CertificateCollectionX.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, this.CertificateCollectionX, new object[] { 1 });
                this.CertificateCollectionX.GetType().InvokeMember("CF_KeyUsage", BindingFlags.SetProperty, null, this.CertificateCollectionX, new object[] { 16 });
                this.CertificateCollectionX.GetType().InvokeMember("CF_Issuer_Contains", BindingFlags.SetProperty, null, this.CertificateCollectionX, new object[] { this.issuer });
                if ((int)this.CertificateCollectionX.GetType().InvokeMember("Load", BindingFlags.InvokeMethod, null, this.CertificateCollectionX, new object[0]) == 1)
                {
                    this.EncCer = this.CertificateCollectionX.GetType().InvokeMember("GetAt", BindingFlags.InvokeMethod, null, this.CertificateCollectionX, new object[] { 0 });
                }
                else
                {
                    this.EncCer = this.CertificateCollectionX.GetType().InvokeMember("SelectCertificateDialog", BindingFlags.InvokeMethod, null, this.CertificateCollectionX, new object[0]);
                }

                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The && short-circuits: if the signing certificate fails to load, the encryption
                // certificate is not attempted and 0 is returned. The three arguments are not
                // read.
                if (this.InitSignCer() && this.InitEncCer())
                {
                    return 1;
                }
            }
            catch (Exception ex)
            {
                // The Init methods catch their own exceptions, so this handler only sees errors
                // raised outside them.
                this.ShowLog("YNQJCA证书初始化异常：" + ex.Message + Environment.NewLine + "YNQJCA错误堆栈为：" + ex.StackTrace);
            }
            return 0;
        }

        public override string GetCertSN()
        {
            try
            {
                // Lazy load. If InitSignCer fails, SignCer stays null and the next line throws.
                // The catch below logs that and returns an empty string, a pattern shared by every
                // getter that follows.
                if (SignCer == null)
                {
                    InitSignCer();
                }

                return (string)this.SignCer.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, this.SignCer, new object[0]);
            }
            catch (Exception ex)
            {
                this.ShowLog("YNQJCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "YNQJCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }

                // The friendly name is cut at the first '@'. For example, "Unit@123" becomes
                // "Unit", and a name with no '@' comes back whole. Unlike its neighbours, this
                // method logs through WriteLog at Error level rather than ShowLog.
                string cn = (string)this.SignCer.GetType().InvokeMember("FriendlyName", BindingFlags.GetProperty, null, this.SignCer, new object[0]);
                return cn.Split('@')[0];
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "LNNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "LNNCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }

                return (string)this.SignCer.GetType().InvokeMember("NotAfterSystemTime", BindingFlags.GetProperty, null, this.SignCer, new object[0]);
            }
            catch (Exception ex)
            {
                this.ShowLog("YNQJCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "YNQJCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// WhichDN is not read, so the result always comes from the signing certificate's Issuer
        /// property, whichever name part was asked for.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }

                return (string)this.SignCer.GetType().InvokeMember("Issuer", BindingFlags.GetProperty, null, this.SignCer, new object[0]);
            }
            catch (Exception ex)
            {
                this.ShowLog("YNQJCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "YNQJCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Content of the signing certificate, which the browser script also writes into its
        /// PublicKey field.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }

                return (string)this.SignCer.GetType().InvokeMember("Content", BindingFlags.GetProperty, null, this.SignCer, new object[0]);
            }
            catch (Exception ex)
            {
                this.ShowLog("YNQJCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "YNQJCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// nDigest is not passed on. PKCS1String receives only the text, and any failure yields an
        /// empty string, with the original text appended to the log.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }

                return (string)this.SignCer.GetType().InvokeMember("PKCS1String", BindingFlags.InvokeMethod, null, this.SignCer, new object[] { strData });
            }
            catch (Exception ex)
            {
                this.ShowLog("YNQJCA签名异常：" + ex.Message + Environment.NewLine + "YNQJCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
            }
            return "";
        }

        /// <summary>
        /// Builds a certificate object from the Base64 text in strCer and asks it to check StrDs
        /// against strOrgData. The component signals a match with 0, which is mapped to "1". Any
        /// other result, and any exception, gives "0". nDigest, strAddress, intPort and
        /// intSerVerify are not used.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (this.CertificateCollectionX == null)
                {
                    Type srvType = Type.GetTypeFromCLSID(new Guid("68210AC9-5DD1-45E1-AAC8-631FCB554570"));
                    this.CertificateCollectionX = Activator.CreateInstance(srvType);
                }

                object SignX = this.CertificateCollectionX.GetType().InvokeMember("CreateCertificateBase64", BindingFlags.InvokeMethod, null, this.CertificateCollectionX, new object[] { strCer });
                // Convert.ToString lets the check compare the returned value as text whatever
                // numeric type the COM call boxes it as.
                if (Convert.ToString(SignX.GetType().InvokeMember("PKCS1Verify", BindingFlags.InvokeMethod, null, SignX, new object[] { StrDs, strOrgData })) == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                this.ShowLog("YNQJCA验签异常：" + ex.Message + Environment.NewLine + "YNQJCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
            }
            return "0";
        }

        /// <summary>
        /// Same steps as DataVerify under different parameter names: no server is contacted and the
        /// check runs on the local COM component.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (this.CertificateCollectionX == null)
                {
                    Type srvType = Type.GetTypeFromCLSID(new Guid("68210AC9-5DD1-45E1-AAC8-631FCB554570"));
                    this.CertificateCollectionX = Activator.CreateInstance(srvType);
                }

                object SignX = this.CertificateCollectionX.GetType().InvokeMember("CreateCertificateBase64", BindingFlags.InvokeMethod, null, this.CertificateCollectionX, new object[] { Cer });
                if (Convert.ToString(SignX.GetType().InvokeMember("PKCS1Verify", BindingFlags.InvokeMethod, null, SignX, new object[] { Ds, OrgDate })) == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                this.ShowLog("YNQJCA服务器验签异常：" + ex.Message + Environment.NewLine + "YNQJCA错误堆栈为：" + ex.StackTrace + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
            }
            return "0";
        }

        /// <summary>
        /// Content of the encryption certificate. The lazy InitEncCer call may open the selection
        /// dialog when Load does not return 1.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (EncCer == null)
                {
                    InitEncCer();
                }

                return (string)this.EncCer.GetType().InvokeMember("Content", BindingFlags.GetProperty, null, this.EncCer, new object[0]);
            }
            catch (Exception ex)
            {
                this.ShowLog("YNQJCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "YNQJCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Chooses its key source by file existence. If strCertPath names an existing file, a
        /// certificate file is read and used. Otherwise, including for an empty or null path, the
        /// encryption certificate on the hardware key is used. Both branches return an empty string
        /// after logging a failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string encryptString;
            if (File.Exists(strCertPath))
            {
                try
                {
                    this.ShowLog("\tYNQJCA使用软证书加密");
                    // Strips the PEM header and footer lines and all line breaks so that only the
                    // Base64 body reaches CreateCertificateBase64. For example, "-----BEGIN
                    // CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----" becomes "MIIB".
                    string base64CertString = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    // The separate "\r" and "\n" passes handle files whose lines end in a single
                    // character rather than a CRLF pair.
                    base64CertString = base64CertString.Replace("\r", "");
                    base64CertString = base64CertString.Replace("\n", "");
                    if (this.CertificateCollectionX == null)
                    {
                        Type srvType = Type.GetTypeFromCLSID(new Guid("68210AC9-5DD1-45E1-AAC8-631FCB554570"));
                        this.CertificateCollectionX = Activator.CreateInstance(srvType);
                    }

                    object SignX = this.CertificateCollectionX.GetType().InvokeMember("CreateCertificateBase64", System.Reflection.BindingFlags.InvokeMethod, null, this.CertificateCollectionX, new object[] { base64CertString });
                    encryptString = (string)SignX.GetType().InvokeMember("PublicEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, SignX, new object[] { strData });
                }
                catch (Exception ex)
                {
                    this.ShowLog("YNQJCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "YNQJCA错误堆栈为：" + ex.StackTrace);
                    encryptString = "";
                }
            }
            else
            {
                try
                {
                    this.ShowLog("\tYNQJCA使用CA锁加密");
                    if (EncCer == null)
                    {
                        InitEncCer();
                    }

                    encryptString = (string)this.EncCer.GetType().InvokeMember("PublicEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, this.EncCer, new object[] { strData });
                }
                catch (Exception ex)
                {
                    this.ShowLog("YNQJCA读Key加密异常：" + ex.Message + Environment.NewLine + "YNQJCA错误堆栈为：" + ex.StackTrace);
                    encryptString = "";
                }
            }
            return encryptString;
        }

        /// <summary>
        /// PrivateDecrypt returns Base64 text, which is decoded to bytes and then read as UTF-8. If
        /// the component returns an empty string, FromBase64String gives an empty array and the
        /// method returns "". Text that is not valid Base64 throws, is logged, and also ends in "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (EncCer == null)
                {
                    InitEncCer();
                }
                byte[] decryptResult = Convert.FromBase64String((string)this.EncCer.GetType().InvokeMember("PrivateDecrypt", System.Reflection.BindingFlags.InvokeMethod, null, this.EncCer, new object[] { strData }));
                if ((decryptResult != null) && (decryptResult.Length > 0))
                {
                    return Encoding.UTF8.GetString(decryptResult);
                }
            }
            catch (Exception ex)
            {
                this.ShowLog("YNQJCA数据解密异常：" + ex.Message + Environment.NewLine + "YNQJCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Produces client-side script that repeats the server calls against the page element with
        /// id CertificateCollectionX. It uses the same filters, the issuer string spliced in as a
        /// literal, Load-or-dialog selection and '@' splitting. Each EpCaObj method copies its
        /// result into a page field whose id carries a "[PID]" prefix and reports failures through
        /// ThrowEx.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder res = new StringBuilder();
            res.AppendLine("var SignCer=null; var EncCer=null;");
            res.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + this.issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'ShareSun_UKEY_GMAPI.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            res.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + this.issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'ShareSun_UKEY_GMAPI.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            res.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            res.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName; var rnt= cn.split('@')[0];$$('[PID]CN').value=rnt; return rnt;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn =$$('OcxToChen').ReadSerial(4); $$('[PID]DeviceNum').value =rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('OcxToChen').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            res.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // The client check returns false early for an empty certificate or signature, and true
            // only when PKCS1Verify yields 0, the same success value DataVerify tests.
            res.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypt and Decrypt call InitEncCer on every use rather than reusing a loaded
            // EncCer. Decrypt returns '' for empty input before touching the key.
            res.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            res.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); var rtn =  EncCer.PrivateDecrypt(JiaMiData); rtn=this.decode64(rtn);return rtn;}catch(ex) { ThrowEx('解密过程出现异常');}}");
            // CheckPin returns 2 for an empty password without calling the component, 1 when
            // VerifyUserPin returns 0, and 0 otherwise. The server-side CheckUserPin has no
            // separate empty case.
            res.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd==''){return 2;}try{ rtn = $$('CertificateCollectionX').VerifyUserPin(pwd);if(rtn==0){return 1;}else{ return 0;}}catch(ex){ThrowEx('密码校验异常!');}}");
            res.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // decode64 returns '' when the length is not a multiple of 4 or when any character
            // falls outside the Base64 alphabet. Each four characters become up to three character
            // codes, and padding maps to index 64, which suppresses output. For example, "TWE="
            // gives indexes 19, 22, 4 and 64. So chr1 = (19<<2)|(22>>4) = 77 'M' and chr2 =
            // ((22&15)<<4)|(4>>2) = 97 'a', and chr3 is skipped, yielding "Ma".
            res.AppendLine(@"EpCaObj.prototype.decode64 =function (input){ var keyStr = ""ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/="";
    var output = '';var chr1, chr2, chr3 = '';var enc1, enc2, enc3, enc4 = '';var i = 0;if (input.length % 4 != 0) {return '';}
    var base64test = /[^A-Za-z0-9\+\/\=]/g;
    if (base64test.exec(input)) { return '';}
    do {
        enc1 = keyStr.indexOf(input.charAt(i++));enc2 = keyStr.indexOf(input.charAt(i++));enc3 = keyStr.indexOf(input.charAt(i++));enc4 = keyStr.indexOf(input.charAt(i++));
        chr1 = (enc1 << 2) | (enc2 >> 4);chr2 = ((enc2 & 15) << 4) | (enc3 >> 2);chr3 = ((enc3 & 3) << 6) | enc4;
        output = output + String.fromCharCode(chr1);
        if (enc3 != 64) { output += String.fromCharCode(chr2);}
        if (enc4 != 64) { output += String.fromCharCode(chr3);}
        chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = '';
    } while (i < input.length);
    return output;}");
            return res;
        }

        /// <summary>
        /// The element ids written here, CertificateCollectionX and OcxToChen, are the ids the
        /// script from EpClientJS looks up. Zero width and height keep both controls invisible on
        /// the page.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder res = new StringBuilder();
            res.AppendLine("<object classid='CLSID:68210AC9-5DD1-45E1-AAC8-631FCB554570' width='0' height='0' id='CertificateCollectionX'></object>");
            res.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='OcxToChen'></object>");
            return res;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder res = new StringBuilder();
            return res;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// The licence argument is not read. Unlike most methods here, a failure is logged and then
        /// rethrown rather than turned into a default value. A null serial is normalised to an
        /// empty string.
        /// </summary>
        public override string GetDeviceNumWithLic(string licence)
        {
            string res;
            AxOCXTOCHENLib.AxOcxToChen ocxIcc = null;
            Form form = null;
            try
            {

                // The ActiveX wrapper is placed in a Form between BeginInit and EndInit, so the
                // control is sited in a container before ReadSerial is called.
                ocxIcc = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(ocxIcc)).BeginInit();
                form = new Form();
                form.Controls.Add(ocxIcc);
                ((System.ComponentModel.ISupportInitialize)(ocxIcc)).EndInit();
                string deviceNum = ocxIcc.ReadSerial(4);
                ocxIcc.Dispose();
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                res = deviceNum;
            }
            catch (Exception e)
            {
                ShowLog("YNQJCA获取介质号异常：" + e.Message + Environment.NewLine + "YNQJCA错误堆栈为：" + e.StackTrace);
                throw e;
            }
            finally
            {
                // The form is closed and the control disposed whether or not reading succeeded, so
                // the hosted control does not outlive this call.
                if (form != null)
                {
                    form.Close();
                }
                ocxIcc.Dispose();
            }

            return res;
        }

        /// <summary>
        /// Returns 1 only when VerifyUserPin returns something whose text is "0". Any other value,
        /// or an exception, gives 0. An empty password is passed through to the component
        /// unchanged.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                if (this.CertificateCollectionX == null)
                {
                    Type srvType = Type.GetTypeFromCLSID(new Guid("68210AC9-5DD1-45E1-AAC8-631FCB554570"));
                    this.CertificateCollectionX = Activator.CreateInstance(srvType);
                }

                object ret = this.CertificateCollectionX.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, this.CertificateCollectionX, new object[] { strPwd });
                if (ret.ToString() == "0")
                {
                    return 1;
                }
            }
            catch (Exception ex)
            {
                this.ShowLog("YNQJCA密码校验失败：" + ex.Message + Environment.NewLine + "错误堆栈为：" + ex.StackTrace);

            }
            return 0;
        }

        /// <summary>
        /// Fixed value reported to callers; nothing in this class reads it.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }


        /// <summary>
        /// Returns a new dictionary on each call, holding three fixed entries. They are keyed by
        /// the Chinese names for original data, public-key certificate and signature value,
        /// matching the three inputs that DataVerify and DataVerifyOnServer take.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {

            Dictionary<string, string> m_dic_SignInfo = new Dictionary<string, string>()
            {
                { "数据原文", "MQ==" },
                { "数据公钥", "MIIFKjCCBM2gAwIBAgIIeQAAAAAG3VAwDAYIKoEcz1UBg3UFADCBlTELMAkGA1UEBhMCQ04xITAfBgNVBAgMGOaWsOeWhue7tOWQvuWwlOiHquayu+WMujEVMBMGA1UEBwwM5LmM6bKB5pyo6b2QMScwJQYDVQQKDB7mlrDnlobmlbDlrZfor4HkuaborqTor4HkuK3lv4MxETAPBgNVBAsMCOaWsOeWhkNBMRAwDgYDVQQDDAdYSkNBU00yMB4XDTIxMDIyNjA0MjI1OFoXDTIzMDIyNjA0MjI1OFowgf0xCzAJBgNVBAYTAkNOMQ8wDQYDVQQIDAbmlrDnloYxFTATBgNVBAcMDOS5jOmygeacqOm9kDEnMCUGA1UECgwe5YW15Zui5YWs5YWx6LWE5rqQ5Lqk5piT57O757ufMScwJQYDVQQLDB7lhbXlm6LlhazlhbHotYTmupDkuqTmmJPns7vnu58xHDAaBgNVBCoME+a1i+ivleaLm+agh+WNleS9jTUxGzAZBgNVBAEMEjExMTExMTExMTExMTExMTIxNTEbMBkGA1UEFAwSMTExMTExMTExMTExMTExMjE1MRwwGgYDVQQDDBPmtYvor5Xmi5vmoIfljZXkvY01MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEmOibODjiaWM5WrIATgNoeOMyzsk4HdV9Yl5crrxaBfJzrX6BYXeWx39Z0qhImAGLEMJRkj7J7i6w+6miFGHKqaOCApkwggKVMAwGA1UdEwQFMAMBAQAwIAYDVR0lAQH/BBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDARBglghkgBhvhCAQEEBAMCAIAwEgYFKlYLBwEECdQNgPOgNQOwNTASBgUqVgsHCAQJ1A2A86A1A7A8MBsGCGCGSAFxhVwCBA/YDXoDzjQDUDXXcDvfYDYwHwYDVR0jBBgwFoAUcsVDCXucPy/yXgVy/+UxxT1RnlYwgd0GA1UdHwSB1TCB0jCBmKCBlaCBkoaBj2xkYXA6Ly8xMjQuMTE3LjI0NS42ODozODkvQ049WEpDQVNNMixDTj1YSkNBU00yLCBPVT1DUkxEaXN0cmlidXRlUG9pbnRzLCBvPXhqY2E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MDWgM6Axhi9odHRwOi8vMTI0LjExNy4yNDUuNjg6ODg4MC9kb3dubG9hZC9YSkNBU00yLmNybDCB3QYIKwYBBQUHAQEEgdAwgc0wgY0GCCsGAQUFBzAChoGAbGRhcDovLzEyNC4xMTcuMjQ1LjY4OjM4OS9DTj1YSkNBU00yLENOPVhKQ0FTTTIsIE9VPWNBQ2VydGlmaWNhdGVzLCBvPXhqY2E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwOwYIKwYBBQUHMAKGL2h0dHA6Ly8xMjQuMTE3LjI0NS42ODo4ODgwL2Rvd25sb2FkL1hKQ0FTTTIuY2VyMB0GA1UdDgQWBBTaV19PyZJUcjWyrD8lAEx0QPC4ODAMBggqgRzPVQGDdQUAA0kAMEYCIQDdQ6fb/Wl5+IbCUpTyRoCjNddupiDOFNdqOd9jRriAkwIhALFmdyUqZEAPaZoAaycIbqNASPt/vMCeEHwVCub12XuQ" },
                { "数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAABvTz5yIP3VKI4AYtePJ6LtLfSLEq1TSG7VoN4qrohiZAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAIwB/UOmHAa+sbSVOZK/CZefHx5tREHwfQnbdr2UcuaI=" }
            };

            return m_dic_SignInfo;
        }

        // Fields
        private object CertificateCollectionX;
        /// <summary>
        /// Set only by InitSignCer and cleared by CAClose. Every signing-side getter and SignData
        /// read it and trigger InitSignCer while it is null.
        /// </summary>
        private object SignCer;
        /// <summary>
        /// Set only by InitEncCer and cleared by CAClose. It is used by GetCertEncrypt, by the
        /// hardware-key branch of GetEncryptSK and by GetDecryptSK.
        /// </summary>
        private object EncCer;

        /// <summary>
        /// Passed to CF_Issuer_Contains by both Init methods, and spliced into the generated
        /// JavaScript as a quoted literal. A single quote in this value would therefore end the
        /// script string early.
        /// </summary>
        string issuer = "C=CN, S=Chongqing, O=East-Zhongxun Certificate Authority Center CO.LTD, CN=East-Zhongxun CA";

        private string[] ProgIDS = new string[] { "", "" };
    }
}
