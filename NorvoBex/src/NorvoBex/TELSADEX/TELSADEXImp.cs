/*
 * Wraps three COM components, created from fixed class IDs, behind the CommonCA overrides so the
 * rest of the program can read certificate details, sign, verify, encrypt and decrypt through one
 * interface. CAInit must run first: it fills the three component fields that most server-side
 * methods call through late-bound InvokeMember, and CAClose clears them again. Each certificate
 * read from the device is two calls: a count call with an empty string, then a data call at index
 * 0, so only the first certificate in each list is used. Failures are logged through ShowLog and
 * returned as an empty string, "0" or "1" instead of being thrown. The client methods emit
 * JavaScript and object tags that repeat the same call sequences in the browser.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Xml.XPath;
using System.Web;

namespace NorvoBex.TELSADEX
{
    /// <summary>
    /// Derives from CommonCA; ShowLog and UseCustomLayOut are inherited from there, and callers
    /// reach this class through the base overrides.
    /// </summary>
    class TELSADEXImp : CommonCA
    {
        /// <summary>
        /// The three fields below are set only by CAInit; before it or after CAClose they are null,
        /// so the InvokeMember call in any reading method throws and its catch returns the method's
        /// failure value.
        /// </summary>
        private object g_clsTELSADEX = null; //主对象,管理各种组件
        private object c_clsTELSADEX = null; //证书对象，证书功能
        private object b_clsTELSADEX = null; //算法对象，加密解密

        /// <summary>
        /// 加载的主驱动组件名称
        /// </summary>
        private string[] ProgIDS = { "PDFINTERFACE.pdfInterfaceCtrl.1", "Ocx4CQC.CertInfo", };

        /// <summary>
        /// 返回方法
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 29;
        }

        /// <summary>
        /// 返回驱动主对象
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the field itself, not a copy, so a caller that changes an element changes
            // what later calls return.
            return ProgIDS;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID does not fail for an unregistered ID; a component that is not
                // installed shows up as an exception from CreateInstance below, which the catch
                // turns into 0.
                Type G_Type = Type.GetTypeFromCLSID(new Guid("0D4854E9-F3A5-4486-9295-CC2252F6908B"));
                Type C_Type = Type.GetTypeFromCLSID(new Guid("5057D4B8-177B-4A56-812A-07995515F873"));
                Type B_Type = Type.GetTypeFromCLSID(new Guid("A9F70754-101F-4D3A-ABD8-F2DF3710F68E"));
                // Creation runs in order g, c, b; if a later one throws, the fields already
                // assigned keep their objects while the method returns 0.
                g_clsTELSADEX = Activator.CreateInstance(G_Type);
                c_clsTELSADEX = Activator.CreateInstance(C_Type);
                b_clsTELSADEX = Activator.CreateInstance(B_Type);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("XJCA驱动初始化异常：" + ex.Message + Environment.NewLine + "XJCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <returns></returns>
        public override void CAClose()
        {
            // Only drops the references and does not call Marshal.ReleaseComObject, so the COM
            // objects live until their runtime wrappers are collected.
            g_clsTELSADEX = null;
            c_clsTELSADEX = null;
            b_clsTELSADEX = null;
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Reports success for any certificate type and values without calling a component;
                // certificates are read later, on demand, by each method that needs one.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("XJCA证书初始化异常：" + ex.Message + Environment.NewLine + "XJCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // The count result is discarded; the call is only made before the index-0 read,
                // the same order used by each certificate read in this file and in the generated
                // script.
                g_clsTELSADEX.GetType().InvokeMember(
                      "GetSignCertCount",
                      BindingFlags.InvokeMethod,
                      null,
                      g_clsTELSADEX,
                      new object[] { "" });

                object tcrl = g_clsTELSADEX.GetType().InvokeMember(
                    "GetSignCertSerialNO",
                      BindingFlags.InvokeMethod,
                      null,
                      g_clsTELSADEX,
                      new object[] { 0 });
                // If the component returns null, ToString throws NullReferenceException and the
                // catch returns the empty string.
                return tcrl.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("XJCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "XJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取CN
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                g_clsTELSADEX.GetType().InvokeMember(
                      "GetSignCertCount",
                      BindingFlags.InvokeMethod,
                      null,
                      g_clsTELSADEX,
                      new object[] { "" });

                // Reads the company name field of the first signing certificate.
                object tcrl = g_clsTELSADEX.GetType().InvokeMember(
                    "GetSignCertCompanyName",
                      BindingFlags.InvokeMethod,
                      null,
                      g_clsTELSADEX,
                      new object[] { 0 });
                return tcrl.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("XJCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "XJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Uses the encryption certificate list, not the signing one, so the date returned
                // is the expiry of the first encryption certificate.
                g_clsTELSADEX.GetType().InvokeMember(
                      "GetCryptCertCount",
                      BindingFlags.InvokeMethod,
                      null,
                      g_clsTELSADEX,
                      new object[] { "" });

                object tcrl = g_clsTELSADEX.GetType().InvokeMember(
                    "GetCryptCertNotAfter",
                      BindingFlags.InvokeMethod,
                      null,
                      g_clsTELSADEX,
                      new object[] { 0 });
                // The text comes back as the component formats it; unlike the CertYouXiaoQi
                // script, no date unit characters are replaced here.
                return tcrl.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("XJCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "XJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取颁发者
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Returns one fixed issuer string for any WhichDN value; the Bfjg script emits the
                // same text, so server and browser report the same issuer.
                return "CN = TELSADEX OU = TELSADEX O = TELSADEX L = 新疆 S = 新疆 C = CN";
            }
            catch (Exception ex)
            {
                ShowLog("XJCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "XJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                g_clsTELSADEX.GetType().InvokeMember(
                  "GetSignCertCount",
                  BindingFlags.InvokeMethod,
                  null,
                  g_clsTELSADEX,
                  new object[] { "" });

                // This is the same signing certificate text SignData passes to SignStr, so it is
                // the certificate a caller pairs with that signature when calling DataVerify.
                object tcrl = g_clsTELSADEX.GetType().InvokeMember(
                    "GetSignCertData",
                  BindingFlags.InvokeMethod,
                  null,
                  g_clsTELSADEX,
                  new object[] { 0 });
                return tcrl.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("XJCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "XJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Signing takes three steps: count, read the first signing certificate from the
                // device, then pass its text with the data to SignStr on the second component; the
                // browser SignData script follows the same steps.
                g_clsTELSADEX.GetType().InvokeMember(
                "GetSignCertCount",
                BindingFlags.InvokeMethod,
                null,
                g_clsTELSADEX,
                new object[] { "" });

                object sCert = g_clsTELSADEX.GetType().InvokeMember(
                    "GetSignCertData",
              BindingFlags.InvokeMethod,
              null,
              g_clsTELSADEX,
              new object[] { 0 });

                // The certificate goes first, then the data; a null certificate result makes
                // ToString throw here, and the log then records the original data.
                object trcl = c_clsTELSADEX.GetType().InvokeMember(
                    "SignStr",
              BindingFlags.InvokeMethod,
              null,
              c_clsTELSADEX,
              new object[] { sCert.ToString(), strData });
                return trcl.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("XJCA签名异常：" + ex.Message + Environment.NewLine + "XJCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 数据验签
        /// </summary>
        /// <param name="strOrgData">原文</param>
        /// <param name="StrDs">签名值</param>
        /// <returns>0：验证失败，1：验证成功</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only strCer, strOrgData and StrDs reach VerifySignedStr, in that order:
                // certificate, original text, signature. Convert.ToBoolean turns a null result
                // into false, and throws FormatException for a string such as "1", which the catch
                // reports as "0".
                bool verified = Convert.ToBoolean(
                    c_clsTELSADEX.GetType().InvokeMember(
                    "VerifySignedStr",
              BindingFlags.InvokeMethod,
              null,
              c_clsTELSADEX,
              new object[] { strCer, strOrgData, StrDs }));

                // Here "1" means valid and "0" invalid, the reverse of DataVerifyOnServer.
                if (verified)
                    return "1";
                else
                    return "0";

            }
            catch (Exception ex)
            {
                ShowLog("XJCA验签异常："+ex.Message + Environment.NewLine + "XJCA错误堆栈为：" + ex.StackTrace+ "验签原文："+strOrgData+ "验签签名证书公钥："+strCer+ "验签签名值："+StrDs);
                return "0";
            }
        }

        /// <summary>
        ///弱化交互模式下验证签名
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Does not use the COM objects from CAInit: it loads a managed assembly from disk
                // and calls VerifySignedStr on a new instance by reflection, so it works whether
                // or not CAInit has run.
                Type dynamiccafType = GetDynCAType();
                // GetMethod by name alone throws AmbiguousMatchException if the type has more than
                // one overload with this name; that also ends in the catch and returns "1".
                MethodInfo VerifySignedIni = dynamiccafType.GetMethod("VerifySignedStr");
                if (VerifySignedIni == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }
                Object verifier = Activator.CreateInstance(dynamiccafType);
                object[] objParam = new object[3];
                objParam[0] = Cer;
                objParam[1] = OrgDate;
                objParam[2] = Ds;
                // Argument order matches DataVerify: certificate, original text, signature.
                Object rtn = VerifySignedIni.Invoke(verifier, objParam);

                // Here "0" means valid and "1" invalid; for example rtn = true gives "0", while
                // rtn = null, false, or any exception gives "1".
                if (rtn != null && Convert.ToBoolean(rtn))
                {
                    return "0";///有效
                }
                else
                {
                    return "1";///无效
                }
            }
            catch (Exception ex)
            {
                ShowLog("XJCA服务器验签异常：" + ex.Message + Environment.NewLine + "XJCA错误堆栈为：" + ex.StackTrace);
                return "1";//无效
            }
        }

        /// <summary>
        /// Finds the folder that holds the assembly, loads it and returns the verifier type; each
        /// failure throws with its own message, which DataVerifyOnServer catches and logs.
        /// </summary>
        private Type GetDynCAType()
        {
            string appPath = "";
            // Under ASP.NET the site's bin folder is used; otherwise the folder of the running
            // Windows Forms executable.
            if (HttpContext.Current != null)
            {
                appPath = HttpContext.Current.Server.MapPath(@"~\bin");
            }
            else
            {
                appPath = Application.StartupPath;
            }
            Assembly dynamiccaf;
            try
            {
                // LoadFile needs an absolute path, which both branches supply; any load failure,
                // not only a missing file, is reported with the missing-file message.
                dynamiccaf = Assembly.LoadFile(appPath + "\\" + "Ocx4CQC.dll");
            }
            catch
            {
                throw new Exception("CA模块文件[Ocx4CQC.dll]丢失，请从DllImport获取。");
            }
            // Assembly.GetType returns null rather than throwing when the name is not found, hence
            // the explicit check below.
            Type dynamiccafType = dynamiccaf.GetType("Ocx4CQC.CertSign");
            if (dynamiccafType == null)
            {
                throw new Exception("CA模块丢失，请检查。");
            }
            return dynamiccafType;
        }
        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Same count then index-0 read as GetCertValidDate, returning the first encryption
                // certificate's data.
                g_clsTELSADEX.GetType().InvokeMember(
                    "GetCryptCertCount",
                    BindingFlags.InvokeMethod,
                    null,
                    g_clsTELSADEX,
                    new object[] { "" });

                object sCert_E = g_clsTELSADEX.GetType().InvokeMember(
                    "GetCryptCertData",
                    BindingFlags.InvokeMethod,
                    null,
                    g_clsTELSADEX,
                    new object[] { 0 });
                return sCert_E.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("XJCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "XJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 公钥加密
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // An existing file path selects a software certificate; any other value, including
            // null or empty, since File.Exists returns false for those, falls to the device
            // branch.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tXJCA使用软证书加密");
                // Only the two PEM marker lines are removed; line breaks stay in the text passed
                // to the component, e.g. "-----BEGIN CERTIFICATE-----\nABC\n-----END
                // CERTIFICATE-----" becomes "\nABC\n".
                string strGetCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                try
                {
                    object sCert_sEnc = b_clsTELSADEX.GetType().InvokeMember(
                   "CertEncryptBigStr",
                   BindingFlags.InvokeMethod,
                   null,
                    b_clsTELSADEX,
                   new object[] { strGetCert, strData });
                    return sCert_sEnc.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("XJCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "XJCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tXJCA使用CA锁加密");
                try
                {

                    // Device branch: reads the first encryption certificate exactly as
                    // GetCertEncrypt does, then encrypts with its text.
                    g_clsTELSADEX.GetType().InvokeMember(
                        "GetCryptCertCount",
                        BindingFlags.InvokeMethod,
                        null,
                        g_clsTELSADEX,
                        new object[] { "" });

                    object sCert_E = g_clsTELSADEX.GetType().InvokeMember(
                        "GetCryptCertData",
                        BindingFlags.InvokeMethod,
                        null,
                        g_clsTELSADEX,
                        new object[] { 0 });



                    object sCert_sEnc = b_clsTELSADEX.GetType().InvokeMember(
                        "CertEncryptBigStr",
                        BindingFlags.InvokeMethod,
                        null,
                         b_clsTELSADEX,
                        new object[] { sCert_E.ToString(), strData });
                    return sCert_sEnc.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("XJCA读Key加密异常：" + ex.Message + Environment.NewLine + "XJCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 私钥解密
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decryption reads the same index-0 encryption certificate as the device branch of
                // GetEncryptSK and passes it with the cipher text to CertDecryptBigStr, the same
                // argument shape as CertEncryptBigStr.
                g_clsTELSADEX.GetType().InvokeMember(
                    "GetCryptCertCount",
                    BindingFlags.InvokeMethod,
                    null,
                    g_clsTELSADEX,
                    new object[] { "" });

                object sCert_E = g_clsTELSADEX.GetType().InvokeMember(
                    "GetCryptCertData",
                    BindingFlags.InvokeMethod,
                    null,
                    g_clsTELSADEX,
                    new object[] { 0 });


                object sCert_sDec = b_clsTELSADEX.GetType().InvokeMember(
                    "CertDecryptBigStr",
                    BindingFlags.InvokeMethod,
                    null,
                     b_clsTELSADEX,
                    new object[] { sCert_E.ToString(), strData });
                return sCert_sDec.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("XJCA数据解密异常：" + ex.Message + Environment.NewLine + "XJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //-----------客户端方法--------//

        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // UseCustomLayOut selects between two script sets: the first only returns values; the
            // second also writes each value into a page field whose id starts with the literal
            // [PID] prefix. Only the first set defines SignFile and VerifyFile.
            if (UseCustomLayOut)
            {
                // The ids signx, Ocx4CQC, PdfInterface and Cert passed to $$ match the object tags
                // emitted by EpClientObj.
                sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('signx').GetSignCertCount('');return $$('signx').GetSignCertSerialNO(0); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('signx').GetSignCertCount('');return $$('signx').GetSignCertCompanyName(0);}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ $$('signx').GetSignCertCount('');return $$('signx').GetSignCertData(0);}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.EncCert = function(){try{ $$('signx').GetCryptCertCount('');return $$('signx').GetCryptCertData(0); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{ return $$('PdfInterface').GetKeyID();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // Sends a fixed XML request to the PdfInterface control and returns its reply
                // unchanged.
                sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('PdfInterface').ExecuteExtent('<ERoot><EFunction><Head><OperName pin=""1234"">GetKeySealInfo</OperName></Head></EFunction></ERoot>');}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // The date text has its unit characters replaced, year and month by '-', day by a
                // space, hour and minute by ':', second removed, e.g. Y年M月D日h时m分s秒 becomes "Y-M-D
                // h:m:s"; a string pattern in JavaScript replace changes only the first occurrence
                // of each.
                sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('signx').GetCryptCertCount('');return $$('signx').GetCryptCertNotAfter(0).replace('年', '-').replace('月', '-').replace('日', ' ').replace('时', ':').replace('分', ':').replace('秒', ''); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignData = function(OrgData){try{$$('signx').GetSignCertCount('');var sCert=$$('signx').GetSignCertData(0);return $$('Ocx4CQC').SignStr(sCert,OrgData); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('Ocx4CQC').VerifySignedStr(SingCerInfo,OrgData,SinInfo)}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // The file is hashed with iWebOA.HashFile and the hash, not the file, is signed;
                // VerifyFile hashes the file again the same way before VerifySignedStr, so both
                // need the same hashing control.
                sb.AppendLine(@"EpCaObj.prototype.SignFile = function (FilePath) {try{$$('signx').GetSignCertCount('');var sCert=$$('signx').GetSignCertData(0);var hashValue=$$('iWebOA').HashFile(FilePath);return $$('Ocx4CQC').SignStr(sCert,hashValue)}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine(@"EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);return $$('Ocx4CQC').VerifySignedStr(SingCerInfo,hashvalue,SignInfo) }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').GetCryptCertCount('');var sCert=$$('signx').GetCryptCertData(0);return $$('Cert').CertEncryptBigStr(sCert,OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // The error text appends ex.description, the error description the browser gives
                // for a failing control call.
                sb.AppendLine(@"EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('signx').GetCryptCertCount('');var sCert=$$('signx').GetCryptCertData(0);return $$('Cert').CertDecryptBigStr(sCert,JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ return 'CN = TELSADEX OU = TELSADEX O = TELSADEX L = 新疆 S = 新疆 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                // Same calls as the set above; each function also stores its result in a [PID]
                // field before returning it.
                sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Stores the serial number in [PID]SN.
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('signx').GetSignCertCount('');var rtn= $$('signx').GetSignCertSerialNO(0);$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('signx').GetSignCertCount('');var rtn1= $$('signx').GetSignCertCompanyName(0);$$('[PID]CN').value=rtn1; return rtn1}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ $$('signx').GetSignCertCount('');var rtn2 = $$('signx').GetSignCertData(0); $$('[PID]PublicKey').value=rtn2; return rtn2;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.EncCert = function(){try{ $$('signx').GetCryptCertCount('');var rtn3 = $$('signx').GetCryptCertData(0); $$('[PID]EPublicKey').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{ var rtn4 = $$('PdfInterface').GetKeyID();$$('[PID]DeviceNum').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn5 = '';$$('[PID]CK').value=rtn5; return rtn5;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn6= $$('PdfInterface').ExecuteExtent('<ERoot><EFunction><Head><OperName pin=""1234"">GetKeySealInfo</OperName></Head></EFunction></ERoot>');$$('[PID]QZ').value=rtn6; return rtn6;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('signx').GetCryptCertCount('');var rtn7 = $$('signx').GetCryptCertNotAfter(0).replace('年', '-').replace('月', '-').replace('日', ' ').replace('时', ':').replace('分', ':').replace('秒', '');$$('[PID]YXQ').value=rtn7; return rtn7; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Writes the original text to [PID]OrgData before signing and the signature to
                // [PID]DS after, so both are on the page once it returns.
                sb.AppendLine(@"EpCaObj.prototype.SignData = function(OrgData){try{ $$('[PID]OrgData').value=OrgData;  $$('signx').GetSignCertCount('');var sCert=$$('signx').GetSignCertData(0);var rtn8 = $$('Ocx4CQC').SignStr(sCert,OrgData);$$('[PID]DS').value=rtn8; return rtn8; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('Ocx4CQC').VerifySignedStr(SingCerInfo,OrgData,SinInfo)}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').GetCryptCertCount('');var sCert=$$('signx').GetCryptCertData(0);return $$('Cert').CertEncryptBigStr(sCert,OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('signx').GetCryptCertCount('');var sCert=$$('signx').GetCryptCertData(0);return $$('Cert').CertDecryptBigStr(sCert,JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ return 'CN = TELSADEX OU = TELSADEX O = TELSADEX L = 新疆 S = 新疆 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Zero-size tags create the controls in the page; signx, Ocx4CQC and Cert use the same
            // class IDs that CAInit creates on the server, and the ids are the names the
            // EpClientJS script passes to $$.
            sb.AppendLine(@"<object classid='clsid:0D4854E9-F3A5-4486-9295-CC2252F6908B' width='0' height='0' id='signx' ></object>");
            sb.AppendLine(@"<object classid='clsid:5057D4B8-177B-4A56-812A-07995515F873' height='0' width='0' id='Ocx4CQC'  ></object>");
            sb.AppendLine(@"<object classid='clsid:1C523F10-45AE-41D5-A700-5D28C17DB775' height='0' width='0' id='PdfInterface'  ></object>");
            sb.AppendLine(@"<object classid='clsid:A9F70754-101F-4D3A-ABD8-F2DF3710F68E' height='0' width='0' id='Cert'  ></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so this call adds no script.
            return new StringBuilder();
        }

        #region --

        /// <summary>
        /// 检查密码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns the same fixed value for any strPwd; the password is not sent to the device.
            return 2;
        }

        /// <summary>
        /// 返回证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        #endregion
    }
}
