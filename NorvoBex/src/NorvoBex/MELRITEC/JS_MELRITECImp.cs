/*
 * Implements the CA driver that reports type 104. On the server it creates COM signing objects
 * from CLSIDs, calls them by reflection, configures them with a license and an issuer requirement
 * list, and verifies signatures. For the browser it emits HTML object tags and JavaScript that
 * drive the matching ActiveX controls. CAInit creates the collection object and the signing
 * object, then SetCaParam configures the signing object from GetIssuer. EpClientJS builds the same
 * issuer XML and embeds it, with the configured license keys and the GetIssuer_Ep filter, in
 * functions on EpCaObj.prototype. Those functions share the page-global SignInfo, EnInfo, SignCer,
 * EncCer, isSHCA and isGMCA.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Xml;
using System.Configuration;
using System.Security.Cryptography;
using NorvoBex;
using EpCertToolLib;
using HSICCERTXLib;
using System.ComponentModel;
using System.Windows.Forms;
using AxIWEBOALib;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace NorvoBex.MELRITEC
{
    class JS_MELRITECImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this same empty array, so the driver reports no ProgIDs.
        /// </summary>
        private string[] ProgIDS = new string[] { };
        /// <summary>
        /// Signing COM object. CAInit creates it, or DataVerifyOnServer creates it when it is still
        /// null. It has no interop type, so every call goes through InvokeMember.
        /// </summary>
        private object signx;
        /// <summary>
        /// SetCaParam clears SignInfo and EnInfo. SignCertInit refills SignInfo with whatever the
        /// signing object returns.
        /// </summary>
        private string SignInfo = "";
        private string EnInfo = "";
        private bool IsSHCA = false;
        /// <summary>
        /// Replaced on every DataVerifyOnServer call that takes the certificate-collection path, so
        /// it holds the last certificate verified there.
        /// </summary>
        private EpCertToolLib.CertificateX SignCer;
        private EpCertToolLib.CertificateX EncCer;
        /// <summary>
        /// May stay null if CAInit could not create it. DataVerifyOnServer creates it again on
        /// demand.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certX;
        /// <summary>
        /// Created on the first verification that falls back to it, then reused for later calls.
        /// </summary>
        private object g_clsCFVerify = null;//长风服务器验签符

        public override int CAType()
        {
            // Fixed type code, independent of the CAType argument that CAInit receives.
            return 104;
        }
        //控件PROGID
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // Returns 1 only when SetCaParam returns true. An exception while creating the signing
            // object is logged and yields 0.
            try
            {

                // A failure to create the collection object is ignored so initialisation still
                // reaches the signing object. DataVerifyOnServer creates the collection object
                // later if it is needed.
                try
                {
                    certX = new CertificateCollectionXClass();
                }
                catch (Exception)
                {

                }
                // If the CLSID is not registered, CreateInstance throws and the outer catch
                // returns 0.
                Type objTyp = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                signx = Activator.CreateInstance(objTyp);
                if (SetCaParam())
                {
                    return 1;
                }
                else
                    return 0;
            }
            catch (Exception ex)
            {
                ShowLog("AHSNCA驱动初始化异常：" + ex.Message + Environment.NewLine + "AHSNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 设置颁发者，其中使用;进行分割appsettings中的每个issuer值超出时就需要分割一个新的appsetting
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            string strIssue;
            // Callers split this value on ';'. For example, "DN1;DN2" becomes two issuer
            // requirements, and a trailing ';' adds one with an empty detail.
            strIssue = ConfigurationManager.AppSettings["AlvorioCerDN"];
            if (string.IsNullOrEmpty(strIssue))
            {
                // Used only when AlvorioCerDN is empty; each ';'-separated entry becomes one
                // issuer requirement.
                strIssue = "C=CN, S=安徽, L=合肥市, O=AHCA, OU=AHCA, CN=AHCARSA;C=CN, S=AnHui, L=HeFei, O=AnHui Certification Authority, OU=AHCA, CN=AHCASM2;C=CN, O=China Financial Certification Authority, CN=CFCA TEST OCA1;C=CN, O=CFCA SM2 OCA1;C=CN, O=CFCA OCA1;C=CN, O=CFCA Operation CA2;C=CN, CN=安徽ca测试五;C=CN, O=CFCA TEST CA;C=CN, S=BeiJing, O=SIC, CN=CEGN_OCA;C=CN, O=OSCCA, CN=ROOTCA;C=CN, O=NRCAC, CN=ROOTCA;C=CN, S=安徽省, L=合肥市, O=ahca, OU=ahca, CN=AHCA;C=CN, O=National E-Government Network Administration Center, CN=CEGN RSA Root CA;C=CN, O=NRCAC, CN=Civil Servant ROOT;C=CN, S=beijing, O=SIC, CN=CEGN_RCA;C=CN, S=NRCAC, CN=Civil Servant ROOT;C=CN, S=安徽省, L=合肥市, O=ahca, OU=ahca, CN=AHCARSA;C=CN, S=JILIN, O=CHINAUNICOM, OU=CUCA, CN=CHINAUNICOM SM2 CA;C=CN, O=北京天威诚信电子商务服务有限公司, OU=SM2证书系统, CN=天威诚信数字认证中心CA;C=CN, O=江苏国密数字认证有限公司, CN=GMCA SM2 GM CA";
            }
            return strIssue;
        }
        /// <summary>
        /// 设置颁发者，其中使用;进行分割appsettings中的每个issuer值超出时就需要分割一个新的appsetting
        /// </summary>
        /// <returns></returns>
        public string GetIssuer_Ep()
        {
            string strIssue;
            // Unlike GetIssuer, this value is never split. It is inserted whole as the
            // CF_Issuer_Contains filter in the generated InitSignCer and InitEncCer.
            strIssue = ConfigurationManager.AppSettings["AHSCerDN_Ep"];
            if (string.IsNullOrEmpty(strIssue))
            {
                strIssue = "C=CN,CN=2022 SHECA SM2 G2";
            }
            return strIssue;
        }
        /// <summary>
        /// 设置证书编号
        /// </summary>
        /// <returns></returns>
        private bool SetCaParam()
        {
            // The order of calls is AddLicense, then SetCertRequirement with the issuer XML, then
            // GetCAModule. Only the GetCAModule result decides the return value.
            try
            {
                //设置皖事通特定值
                signx.GetType().InvokeMember("AddLicense", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { "YOUR_CA_LICENSE_KEY" }).ToString();
                string strIssues = GetIssuer();
                string[] strIssuer = strIssues.Split(new char[] { ';' });
                // Builds <requirements> containing one <requirement> per issuer, each with
                // <detail> set to the DN text and <type> set to "2".
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement root = xmlDoc.CreateElement("requirements");
                xmlDoc.AppendChild(root);

                for (int i = 0; i < strIssuer.Length; i++)
                {
                    XmlElement requirement = xmlDoc.CreateElement("requirement");
                    root.AppendChild(requirement);

                    XmlElement detail = xmlDoc.CreateElement("detail");
                    detail.InnerText = strIssuer[i];
                    requirement.AppendChild(detail);

                    XmlElement type = xmlDoc.CreateElement("type");
                    // Every entry gets the same type value; the issuer DN is the only thing that
                    // varies.
                    type.InnerText = "2";
                    requirement.AppendChild(type);

                }
                // The XML is encoded to GB2312 bytes and then base64, so DN text with Chinese
                // characters reaches the component in that code page. EpClientJS repeats these
                // exact steps, so the server and the page pass the same string for the same
                // configuration.
                byte[] bytes = Encoding.GetEncoding("GB2312").GetBytes(xmlDoc.InnerXml.ToString());
                string x = Convert.ToBase64String(bytes, 0, bytes.Length);
                signx.GetType().InvokeMember("SetCertRequirement", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { x, 0 }).ToString();
                string xValue = signx.GetType().InvokeMember("GetCAModule", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { "http://203.0.113.10:8080/calist/CaList" }).ToString();

                // Cached certificate strings are cleared after each configuration.
                SignInfo = "";
                EnInfo = "";
                // A non-empty module string is the only success signal. An empty one makes CAInit
                // return 0.
                if (!string.IsNullOrEmpty(xValue))
                {
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Exceptions from the license, requirement or module calls are logged here with
                // their stack trace.
                ShowLog("AHSNCA初始化异常：" + ex.Message + Environment.NewLine + "AHSNCA错误堆栈为：" + ex.StackTrace);
                return true;
            }
        }
        /// <summary>
        /// 获得客户端签名证书公钥
        /// </summary>
        /// <returns></returns>
        public void SignCertInit()
        {
            try
            {
                // Any exception clears SignInfo. That includes a null result, because calling
                // ToString on null throws.
                SignInfo = signx.GetType().InvokeMember("ESSSignCert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null).ToString();
            }
            catch (Exception)
            {
                SignInfo = "";
            }
        }

        /// <summary>
        /// 判断证书是否为安徽ca颁发
        /// </summary>
        /// <param name="strZBRCerBase64"></param>
        /// <returns></returns>
        private bool CheckIsAhcaCert(string strZBRCerBase64)
        {
            // Parses the certificate from the UTF-8 bytes of its base64 text. The issuer name is
            // upper-cased before the organization test, so a lowercase organization value still
            // matches.
            var curCert = new X509Certificate2(((System.Text.Encoding.UTF8.GetBytes(strZBRCerBase64))));
            if (curCert.IssuerName.Name.ToUpper().Contains("O=AHCA"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 服务器端验签
        /// </summary>
        /// <param name="OrgDate">签名数据</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">签名数据</param>
        /// <returns>0=成功；1=失败</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            string strRtn;
            try
            {
                // Returns "0" for a valid signature and "1" otherwise. A certificate that cannot
                // be parsed throws into the catch, which also yields "1".
                X509Certificate2 cert = new X509Certificate2(((System.Text.Encoding.UTF8.GetBytes(Cer))));
                // Chooses the verifier by issuer text. Contains is case-sensitive here, unlike the
                // upper-cased test in CheckIsAhcaCert.
                if (cert.Issuer.Contains("SHECA"))
                {
                    if (certX == null)
                    {
                        certX = new CertificateCollectionXClass();
                    }
                    // PKCS1Verify receives the signature first and the original data second, the
                    // reverse of this method's own parameter order.
                    SignCer = certX.CreateCertificateBase64(Cer);
                    // The component's result is compared as text. Only "0" counts as success.
                    if (SignCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                    {
                        strRtn = "0";
                    }
                    else
                    {
                        strRtn = "1";
                    }
                }
                else
                {
                    //判断ca证书是否正常
                    if (signx == null)
                    {
                        // Covers calls made before CAInit, or after CAInit failed to create the
                        // object.
                        Type objTyp = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                        signx = Activator.CreateInstance(objTyp);
                    }
                    // The license comes from the AHSLicenseKey setting, whereas SetCaParam passes
                    // a fixed key. A missing setting passes null to AddLicense.
                    string strAhcaLicenseKey = ConfigurationManager.AppSettings["AHSLicenseKey"];
                    signx.GetType().InvokeMember("AddLicense", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strAhcaLicenseKey });

                    // The module result is ignored here. The call is still repeated before every
                    // verification on this path.
                    signx.GetType().InvokeMember("GetCAModule", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { "http://203.0.113.10:8080/calist/CaList" });
                    object xValue = null;

                    // Arguments are original data, signature, certificate, then 0.
                    xValue = signx.GetType().InvokeMember("ESSVerifyDataEx", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { OrgDate, Ds, Cer, 0 });

                    // A null result throws on ToString and ends in the catch with "1". An empty
                    // result is also "1".
                    if (!string.IsNullOrEmpty(xValue.ToString()))
                    {
                        // Any non-empty result other than "0" is checked a second time with the
                        // fallback verifier.
                        if (xValue.ToString() == "0")
                        {
                            strRtn = "0";
                        }
                        else
                        {
                            if (g_clsCFVerify == null)
                            {
                                Type objTyp1 = Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                                g_clsCFVerify = Activator.CreateInstance(objTyp1);
                            }
                            // The fallback takes original data, certificate, then signature, and
                            // it uses the opposite convention: "1" means valid. So a component
                            // result of "1" becomes a return of "0".
                            object objRet = g_clsCFVerify.GetType().InvokeMember("DataVerify", System.Reflection.BindingFlags.InvokeMethod, null, g_clsCFVerify, new object[] { OrgDate, Cer, Ds, (short)0, "", (short)0, (short)1 }).ToString();
                            if (objRet != null && Convert.ToString(objRet) == "1")
                            {
                                strRtn = "0";
                            }
                            else
                            {
                                strRtn = "1";
                            }
                        }
                    }
                    else
                    {
                        strRtn = "1";
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception on either path is logged at error level and reported as "1".
                WriteLog(LogLevel.Error, "AHSNCA服务器验签异常：" + ex.Message + Environment.NewLine + "AHSNCA错误堆栈为：" + ex.StackTrace);
                strRtn = "1";
            }
            return strRtn;
        }
        /// <summary>
        /// 获取初始化客户端SignXClient需要的Js代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            string strLicenseKey, strHCALicenseKey, strAHSLicenseKey, strWJSLicenseKey, strBZWLicenseKey;
            // Each license key falls back to a fixed default when its setting is missing or empty.
            // The defaults are then written into the generated script as quoted literals.
            strLicenseKey = ConfigurationManager.AppSettings["AlvorioLicenseKey"];
            if (string.IsNullOrEmpty(strLicenseKey))
            {
                strLicenseKey = "YOUR_LICENSE_KEY";
            }
            strHCALicenseKey = ConfigurationManager.AppSettings["AHSHCALicenseKey"];
            if (string.IsNullOrEmpty(strHCALicenseKey))
            {
                strHCALicenseKey = "YOUR_SEAL_LICENSE_KEY_DEFAULT";
            }
            strAHSLicenseKey = ConfigurationManager.AppSettings["HNKYLicenseKey"];
            if (string.IsNullOrEmpty(strAHSLicenseKey))
            {
                strAHSLicenseKey = "YOUR_SEAL_LICENSE_KEY_HNKY";
            }
            strWJSLicenseKey = ConfigurationManager.AppSettings["AHWJSLicenseKey"];
            if (string.IsNullOrEmpty(strWJSLicenseKey))
            {
                strWJSLicenseKey = "YOUR_SEAL_LICENSE_KEY_AHWJS";
            }
            strBZWLicenseKey = ConfigurationManager.AppSettings["BZWWLicenseKey"];
            if (string.IsNullOrEmpty(strBZWLicenseKey))
            {
                strBZWLicenseKey = "YOUR_SEAL_LICENSE_KEY_BZWW";
            }
            // The first value is a single issuer filter used by the generated
            // certificate-collection code. The second is split into the requirement XML, just as
            // in SetCaParam.
            string strCAX_CN = GetIssuer_Ep();
            string strIssues = GetIssuer();
            string[] strIssuer = strIssues.Split(new char[] { ';' });
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root = xmlDoc.CreateElement("requirements");
            xmlDoc.AppendChild(root);

            // The resulting base64 string x is embedded in the generated InitClientCert call to
            // SetCertRequirement.
            for (int i = 0; i < strIssuer.Length; i++)
            {
                XmlElement requirement = xmlDoc.CreateElement("requirement");
                root.AppendChild(requirement);

                XmlElement detail = xmlDoc.CreateElement("detail");
                detail.InnerText = strIssuer[i];
                requirement.AppendChild(detail);

                XmlElement type = xmlDoc.CreateElement("type");
                type.InnerText = "2";
                requirement.AppendChild(type);

            }
            byte[] bytes = Encoding.GetEncoding("GB2312").GetBytes(xmlDoc.InnerXml.ToString());
            string x = Convert.ToBase64String(bytes, 0, bytes.Length);
            // The generated validateNum checks that the last six characters are digits, so
            // "AB123456" is valid and "12345a" is not. For strings shorter than six characters the
            // loop starts at a negative index, charAt returns '', '' is less than '0', and the
            // function returns false.
            js.AppendLine("function validateNum(str){" + "for(var i=str.length-6; i<str.length; i++){" + "if(str.charAt(i)<'0' || str.charAt(i)>'9'){" + "return false;" + "}" + "}" + "return true;" + "}");
            //先增加全局属性，否则因为当前警告方法使用var定义的属性作为全局属性造成中文乱码
            js.AppendLine("var SignInfo = '';var EnInfo = ''; ");
            // With the default "0", the generated checkAHJGkey runs its certificate test. With
            // "1", that test is skipped.
            string strAHJGOpen = ConfigurationManager.AppSettings["IsAllowAHJGkey"];
            if (string.IsNullOrEmpty(strAHJGOpen))
            {
                strAHJGOpen = "0";
            }
            // With the default "0", the generated checkAHHHkey returns true without reading the
            // certificate.
            string strHHCBOpen = ConfigurationManager.AppSettings["IsAllowAHHHkey"];
            if (string.IsNullOrEmpty(strHHCBOpen))
            {
                strHHCBOpen = "0";
            }
            // An empty project name is only logged. It is still embedded in CheckCert, where it is
            // used in both the match and the error message.
            string strGMPJName = ConfigurationManager.AppSettings["AHGMPjName"];//国密平台项目名称
            if (string.IsNullOrEmpty(strGMPJName))
            {
                ComFunction.ShowLog("AHGMPjNam的值为空，请配置！");
            }
            //增加两个外置全局属性，用于保存各自CA（皖CA和长风CA）的基础信息
            js.AppendLine("var SignCer=null; var EncCer=null; var isSHCA = ''; var isGMCA = '';");
            // Load returning 1 selects the first certificate. Any other result opens the selection
            // dialog instead. Key usage '32' here, versus '16' in InitEncCer, keeps signing and
            // encryption certificates apart.
            js.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + strCAX_CN + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // Same steps as InitSignCer, but with key usage '16', and the chosen certificate goes
            // into EncCer.
            js.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + strCAX_CN + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Returning true tells InitClientCert to reject the key. When the setting is not '1',
            // true comes back for an empty signing certificate or for certificate item 8 equal to
            // '01104'. When the setting is '1', it always returns false.
            js.AppendLine("EpCaObj.prototype.checkAHJGkey = function(){if('" + strAHJGOpen + "'!='1'){ var scertinfo = this.SignCertInit();if(scertinfo==''){return true;} var keysou = $$('CAx').ESSGetCertItemInfo(scertinfo,8);if(keysou=='01104'){return true;}} return false;}");
            // When the setting is '1', a certificate must have item 8 equal to '01112'. Otherwise
            // the user sees an alert and the function returns false. An empty certificate string
            // passes.
            js.AppendLine("EpCaObj.prototype.checkAHHHkey = function(){if('" + strHHCBOpen + "'=='1'){ var scertinfo = this.SignCertInit();if(scertinfo==''){return true;} var keysou = $$('CAx').ESSGetCertItemInfo(scertinfo,8);if(keysou=='01112'){return true;}else{ alert('非淮河能源工程招投标系统专用锁，请联系安徽CA或者江苏翔晟客服办理淮河能源工程招投标系统专用锁！'); return false; }} return true;}");

            // Configures the control in the same order as SetCaParam, resets the cached strings
            // and reads the signing certificate and its item-1 DN. isSHCA and isGMCA are set
            // together, so every later isSHCA branch uses SignCer and EncCer. The key checks then
            // run in order: the first one's true result, or the second one's false result, makes
            // this return false.
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('CAx').AddLicense('" + strLicenseKey + "');  $$('CAx').GetCAModule('http://203.0.113.10:8080/calist/CaList'); $$('CAx').SetCertRequirement('" + x + "',0);SignInfo = ''; EnInfo = '';if(SignInfo == '')SignInfo = this.SignCertInit(); var dn = $$('CAx').ESSGetCertItemInfo(SignInfo,1); if(!dn && dn.toUpperCase().indexOf('SHECA') == -1 && dn.toUpperCase().indexOf('GMCA') == -1){InitSignCer(); InitEncCer();isSHCA = true; isGMCA = true;}if(this.checkAHJGkey()) return false; if(!this.checkAHHHkey()) return false; return true;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each getter from here on also writes its result into the page element named with the
            // [PID] prefix. Non-collection getters read the signing certificate only while
            // SignInfo is still empty.
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = ''; if(isSHCA){ rtn = SignCer.SerialNumber;} else{ if(SignInfo == '')SignInfo = this.SignCertInit(); rtn = $$('CAx').ESSGetCertItemInfo(SignInfo,5);} $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // If the marker text appears in the DN after position 0, the name is the third
            // '@'-separated part of item 2, so "a@b@c" gives "c". Otherwise it is the O= value up
            // to the next comma, so "C=CN, O=Foo, CN=Bar" gives "Foo". A DN with no O= gives ''.
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn1 = '';if(isSHCA){ rtn1 = SignCer.FriendlyName;} else{ if(SignInfo == '')SignInfo = this.SignCertInit();  var rtn = $$('CAx').ESSGetCertItemInfo(SignInfo,2);var dn = $$('CAx').ESSGetCertItemInfo(SignInfo,1); rtn1 = ''; if(dn.toUpperCase().lastIndexOf('CFCA')>0) rtn1 = rtn.split('@')[2];else{var startIndex = dn.indexOf('O=');if (startIndex!== -1) {var endIndex = dn.indexOf(',', startIndex + 2);if (endIndex === -1) {endIndex = dn.length;}rtn1 = dn.slice(startIndex + 2, endIndex);} }}$$('[PID]CN').value=rtn1; return rtn1; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // SignCertInit and EncCertInit read directly from the control. Callers cache their
            // results in SignInfo and EnInfo.
            js.AppendLine("EpCaObj.prototype.SignCertInit = function () {try{ var rtn = $$('CAx').ESSSignCert(); return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.EncCertInit = function () {try{ var rtn = $$('CAx').ESSEncCert();return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Returns the collection certificate's content, or the cached certificate string,
            // depending on isSHCA.
            js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = '';if(isSHCA){ rtn = SignCer.Content;} else{if(SignInfo == '')SignInfo = this.SignCertInit(); rtn = SignInfo;} $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.EncCert = function () {try{var rtn = ''; if(isSHCA){ rtn = EncCer.Content;} else{if(EnInfo == '')EnInfo = this.EncCertInit(); rtn = EnInfo;} $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Reads the device number straight from DeviceAx, regardless of isSHCA.
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Reads item 6 of the encryption certificate, not the signing certificate.
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = ''; if(isSHCA){rtn = EncCer.CertSubjectKeyID;} else{if(EnInfo == '')EnInfo = this.EncCertInit(); rtn = $$('CAx').ESSGetCertItemInfo(EnInfo,6);} $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Reads the validity value from item 4 of the signing certificate, or from
            // NotAfterSystemTime on the collection path.
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = ''; if(isSHCA){ rtn = SignCer.NotAfterSystemTime;} else{if(SignInfo == '')SignInfo = this.SignCertInit(); rtn = $$('CAx').ESSGetCertItemInfo(SignInfo,4);} $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // Seal-reading snippets. The first reuses the main license key with the JSAx control.
            // Each of the others calls ReadImgData(0, key) on EpAx with its own configured key.
            string strAhcaQZ = "var licensekey = '" + strLicenseKey + "';if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense(licensekey); var rtn = $$('JSAx').ReadSealInfo(); ";
            string strHCAQZ = "var licensekey = '" + strHCALicenseKey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey);";
            string strAHSQZ = "var licensekey = '" + strAHSLicenseKey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey);";
            string strWJSQZ = "var licensekey = '" + strWJSLicenseKey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey);";
            string strBZWQZ = "var licensekey = '" + strBZWLicenseKey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey);";
            // CertXMCode is read only when isGMCA is set. Because both flags are set together, it
            // is defined whenever the isSHCA branch runs. The substring tests run in order and the
            // first match picks the snippet; the last snippet is the default.
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{if(isGMCA){ var CertXMCode = SignCer.CertXMCode; } if(isSHCA){if(CertXMCode.indexOf('淮南矿业')!= -1){" + strAHSQZ + "} else if(CertXMCode.indexOf('安徽文交所')!= -1 ){" + strWJSQZ + "} else if(CertXMCode.indexOf('亳州魏武')!= -1 ){" + strBZWQZ + "} else {" + strHCAQZ + "}}else {" + strAhcaQZ + "}$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            // The original data is stored in its page field before signing. The ESSSignDataEx path
            // takes data, certificate, 0 and 1.
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{var rtn = ''; $$('[PID]OrgData').value=OrgData; if(isSHCA){ rtn = SignCer.PKCS1String(OrgData);} else{ if(SignInfo == '')SignInfo = this.SignCertInit(); rtn = $$('CAx').ESSSignDataEx(OrgData, SignInfo, 0, 1);}$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Empty certificate or signature returns false. InitSignCer runs first so the
            // collection object is configured, which may open the selection dialog. The same
            // three-way choice as DataVerifyOnServer follows, but the fallback call's last
            // argument is 2 instead of 1.
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false;InitSignCer();var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo); var issuer = VerCer.Issuer; if(issuer.indexOf('SHECA')!= -1 ){ if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; } else {var rtn = $$('CAx').ESSVerifyDataEx(OrgData, SinInfo,SingCerInfo, 0); if(rtn == 0) return true; else return  $$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 2) == '1'; } }catch(ex){ThrowEx('数据验签出现异常!');}}");

            // The collection path calls InitEncCer on every encryption. The other path envelopes
            // the data with the cached EnInfo.
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ if(isSHCA){ InitEncCer(); return EncCer.PublicEncrypt(OrgData);} else {if(EnInfo == '')EnInfo = this.EncCertInit(); return $$('CAx').ESSEnvelopEncData(OrgData, EnInfo, 0);}} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // The collection path returns '' for empty input. The other path repeats AddLicense
            // and GetCAModule before decrypting. An empty result is retried with DeCryptOCX.
            js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ if(isSHCA){ if (JiaMiData == '')return '';InitEncCer(); return EncCer.PrivateDecrypt(JiaMiData);} else {$$('CAx').AddLicense('" + strLicenseKey + "'); $$('CAx').GetCAModule('http://203.0.113.10:8080/calist/CaList');var rtn= $$('CAx').ESSEnvelopDecData(JiaMiData, 0); if(rtn=='') { rtn = $$('DeCryptOCX').GetDeCryptSK(JiaMiData);  return rtn;} else return rtn; }}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            // Both branches call CheckUserPin with code 28, the code the server-side CheckUserPin
            // uses for its second attempt.
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(isSHCA){ return $$('iWebOA').CheckUserPin(28, pwd, '');} else{return $$('iWebOA').CheckUserPin(28, pwd, '');}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Returns the issuer text from the collection certificate, or item 1 of the signing
            // certificate.
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(isSHCA){ return SignCer.Issuer;} else{if(SignInfo == '')SignInfo = this.SignCertInit(); return $$('CAx').ESSGetCertItemInfo(SignInfo,1);}}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // IsXSSign and SignNum query the XS control directly and have no try/catch.
            js.AppendLine("EpCaObj.prototype.IsXSSign = function () { return  $$('XS').USBKeyReady();}");
            js.AppendLine("EpCaObj.prototype.SignNum = function () { return  $$('XS').ReadSealNum();}");
            // The substring length used here is the comma position, so the result stops at the
            // first comma.
            js.AppendLine("function formate(orgdate) {" +
"var value =orgdate;" +
"var bracketEndWithReg = /CN=.*/;" +
"if (bracketEndWithReg.test(value))" +
"{" +
"var matchValue = value.match(bracketEndWithReg)[0];" +
"matchValue = matchValue.substr(3,matchValue.length-3);" +
"if (matchValue.indexOf(',') > 0)" +
"{" +
"matchValue = matchValue.substr(0, matchValue.indexOf(','))" +
"}" +
"}" +
"return matchValue;" +
"}");

            // The generated CheckCert returns code '1' only when isGMCA is set and CertXMCode is
            // non-empty and found inside the configured name. The search is on the configured
            // string, so "ProjA,ProjB" accepts a code of "ProjB".
            js.AppendLine("EpCaObj.prototype.CheckCert = function () {" +
"var CertXMCode =  SignCer.CertXMCode;" +
"var ahgmpjname = '" + strGMPJName + "';" +
"if(isGMCA){" +
"if(CertXMCode && ahgmpjname.indexOf(CertXMCode)!= -1) {return JSON.stringify({ code: '1', errormsg: '' });" +
"}" +
"}" +
"return JSON.stringify({ code: '0', errormsg: '您当前使用的非" + strGMPJName + "的锁' });" +
"}");

            // The returned builder is used together with the object tags from EpClientObj. The ids
            // used with $$ in this script must match those tags.
            return js;
        }
        /// <summary>
        /// 获取初始化客户端SignXClient需要的EP格式OBJECT代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Each control is a zero-size object. Its id is the name the generated script passes
            // to $$. CAx uses the same CLSID that CAInit uses for the server-side signing object.
            StringBuilder script = new StringBuilder();
            //INCA皖CA客服端控件
            script.AppendLine("<object classid='CLSID:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            //皖CA客户端签章控件
            script.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            //皖CA 读取设备唯一标识符 的控件
            script.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            //皖CA 印章U-Key的读取控件
            script.AppendLine("<object classid='clsid:AE05DB01-D2BC-482A-81D4-E10DC6548DB6' height='0' width='0' id='XS' ></object>");
            //皖CA 解密的控件
            script.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            //皖CA 长风的服务器验签控件
            script.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");

            //CFCA对象
            script.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");

            // EpAx is the control that the seal snippets in QianZhangInfo read images from.
            script.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            return script;
        }
        /// <summary>
        ///为了兼容，额外增加一个方法，否则会删除JS文件，因为保存到数据库，产生中文乱码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Emits only one script tag, for the cookie plugin, relative to the application root.
            StringBuilder script = new StringBuilder();

            // ApplicationPath is "/" for a site-root application, so its trailing slash is trimmed
            // before one is appended.
            string strRoot = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            script.AppendLine("<script type=\"text/javascript\" src=\"" + strRoot + "UI/jquery.cookie.js\"></script>");
            return script;
        }
        /// <summary>
        /// 皖CA驱动暂时无需配置
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // An empty name means no separate driver name is configured for this CA.
            return "";
        }
        /// <summary>
        /// 返回证书类型 服务器端签名验签类型1-USBKey的pdf章2-数字证书s
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed type "2", the digital-certificate choice in the summary above.
            return "2";
        }
        /// <summary>
        /// 校验pin码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // The ActiveX control is hosted in a Form so it can be initialised outside a page.
            // BeginInit and EndInit wrap the Add call.
            AxDocEdit axDoc = null;
            Form form = null;

            try
            {
                axDoc = new AxDocEdit();
                form = new Form();
                ((ISupportInitialize)(axDoc)).BeginInit();
                form.Controls.Add(axDoc);
                ((ISupportInitialize)(axDoc)).EndInit();
                // The first check uses code 36. A result of 1 is returned at once, 0 triggers a
                // second check with code 28 whose result is returned, and any other value is
                // returned unchanged. For example, 36 returning 0 and 28 returning 1 gives 1.
                int triesLeft = axDoc.CheckUserPin(36, strPwd, "");

                if (triesLeft == 1)
                {
                    return 1;
                }
                else if (triesLeft == 0)
                {
                    return axDoc.CheckUserPin(28, strPwd, "");
                }
                else
                    return triesLeft;

            }
            catch (Exception ex)
            {
                ShowLog("AHSNCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "AHSNCA错误堆栈为：" + ex.StackTrace);
                // Any exception while creating the control or checking the PIN is logged and
                // reported as 2.
                return 2;
            }
            finally
            {
                // Runs on every path, so the form is closed and the control disposed even after an
                // exception.
                if (form != null)
                {
                    form.Close();

                }
                if (axDoc != null)
                {
                    axDoc.Dispose();
                }
            }
        }

        /// <summary>
        /// 获得设备的唯一识别码
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            CertX certx = null;
            try
            {
                // Creates a new device object on each call. Any exception is logged and rethrown,
                // so callers see the failure rather than an empty string.
                certx = new CertXClass();

                // A null result throws on ToString and goes through the same log-and-rethrow path.
                string deviceSN = certx.Alvorio_GetDevSN(0).ToString();
                if (!string.IsNullOrEmpty(deviceSN))
                    return deviceSN;
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog("AHSNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "AHSNCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {

            }
        }

        /// <summary>
        /// 设置加密类型只有China Finance与131Sign
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Fixed certificate type 1.
            return 1;
        }
        /// <summary>
        /// 证书检测包括签名 加密 签证书有效返回true 服务器验签 外网环境验签 内网环境验签 国信验签
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A fresh dictionary is returned on each call. It holds fixed base64 test values for
            // the original data, the certificate and the signature, keyed by the Chinese labels.
            Dictionary<string, string> data = new Dictionary<string, string>()
            {
                {"数据原文","MQ==" },//以1的原文测试
                {"数据公钥","MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g==" },
                {"数据签名值","MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q==" }
            };
            return data;
        }
    }
}
