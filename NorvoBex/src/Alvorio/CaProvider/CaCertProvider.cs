/*
 * Adapts a certificate toolkit to the NorvoBex.CommonCA contract. It picks a signing certificate
 * and an encryption certificate from the configured issuer. With these it signs and verifies
 * PKCS#1 data, wraps session keys by public/private key encryption, and emits the markup and
 * script that host the page's document control. CAInit creates the certificate collection that
 * both loaders reconfigure and reload. Loaded certificates are cached in two fields, and the
 * getters reload them while still null. Methods that call the certificate components catch
 * exceptions, log them through the base class and return a neutral value such as 0, "" or "1"
 * instead of throwing.
 */
using System;
using EpCertToolLib;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using NorvoBex;
using System.IO;
using System.Configuration;
using AxIWEBOALib;
using HSICCERTXLib;
using CertificateLib;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web.Services;
using EpSignature;



namespace Alvorio.CaProvider
{
    class CaCertProvider: NorvoBex.CommonCA
    {
        /// <summary>
        /// Signing certificate chosen by LoadSignCertificate; the serial, name, date, issuer,
        /// content and signing methods reload it when null and then read from it.
        /// </summary>
        private EpCertToolLib.CertificateX CertificateX;
        /// <summary>
        /// Encryption certificate chosen by LoadEncryptCertificate; used for its content and key
        /// ID, and for the public and private key session-key operations.
        /// </summary>
        private EpCertToolLib.CertificateX _encMainCert;
        /// <summary>
        /// One collection shared by both loaders and by the verify and encrypt paths; each loader
        /// overwrites the filter properties before Load, so whichever loader ran last decides the
        /// current contents.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX CertColl;
        /// <summary>
        /// Returned as-is by GetProgID; it holds two empty entries, so callers get an array of
        /// length 2 rather than null.
        /// </summary>
        private string[] strCaProgId;
        /// <summary>
        /// Certificate and collection from the second library, used only by the fallback in
        /// DataVerifyOnServer; the collection is created on first need and then reused.
        /// </summary>
        private CertificateLib.CertificateXClass oCert;
        private CertificateLib.CertificateCollectionXClass CertColl2;
        public CaCertProvider()
        {
            strCaProgId = new string[] { "", "" };
        }

        public override int CAType()
        {
            return 312;
        }

        /// <summary>
        /// Creates the shared collection and returns 1, or logs and returns 0 if the component
        /// cannot be created. The loaders and the server-certificate branch of GetEncryptSK use
        /// CertColl without creating it, so this must run before them.
        /// </summary>
        public override int CAInit(int type)
        {
            try
            {
                CertColl = new EpCertToolLib.CertificateCollectionX();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace);
                return 0;
            }

        }

        public override string[] GetProgID()
        {
            return strCaProgId;
        }

        public override void CAClose()
        {

            CertColl = null;
            CertificateX = null;
            _encMainCert = null;
        }

        /// <summary>
        /// A non-empty configuration value wins; otherwise a fixed issuer name is used. The result
        /// feeds the issuer-contains filter of both loaders and is also spliced into the script
        /// text built by EpClientJS.
        /// </summary>
        public override string GetIssuer()
        {
            string strIssuer = ConfigurationManager.AppSettings["nanjingCaServer"];
            if (string.IsNullOrEmpty(strIssuer))
            {
                strIssuer = "南京江苏省电子认证有限公司";
            }
            return strIssuer;
        }

        /// <summary>
        /// Filters the shared collection by the configured issuer and key usage 32, then chooses a
        /// certificate. With 0 matches it returns false and leaves any earlier CertificateX
        /// untouched, with 1 match it takes GetAt(0), and with 2 or more it opens the library's
        /// selection dialog. Any exception, including a null CertColl when CAInit has not run, also
        /// yields false.
        /// </summary>
        public bool LoadSignCertificate()
        {
            try
            {
                CertColl.Quiet = 1;
                CertColl.CryptoInterface = 3;
                CertColl.ProviderModuleName = "WRTUSBM";
                CertColl.CF_KeyUsage = 32;

                CertColl.CF_Issuer_Contains = GetIssuer();

                int certCount = CertColl.Load();
                if (certCount == 0)
                {
                    return false;
                }
                else if (certCount == 1)
                {
                    CertificateX = CertColl.GetAt(0);
                    CertificateX.Quiet = 1;
                    return true;
                }

                else
                {
                    CertificateX = CertColl.SelectCertificateDialog();
                    CertificateX.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Same flow as LoadSignCertificate but with key usage 16 and the result stored in
        /// _encMainCert. Because the collection is shared, calling it leaves CertColl loaded with
        /// the encryption filter.
        /// </summary>
        public bool LoadEncryptCertificate()
        {

            try
            {
                CertColl.Quiet = 1;
                CertColl.CryptoInterface = 3;
                CertColl.ProviderModuleName = "WRTUSBM";
                CertColl.CF_KeyUsage = 16;
                CertColl.CF_Issuer_Contains = GetIssuer();

                int certCount = CertColl.Load();
                if (certCount == 0)
                {
                    return false;
                }
                else if (certCount == 1)
                {
                    _encMainCert = CertColl.GetAt(0);
                    _encMainCert.Quiet = 1;
                    return true;
                }

                else
                {
                    _encMainCert = CertColl.SelectCertificateDialog();
                    _encMainCert.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// The &amp;&amp; short-circuits: if the signing certificate cannot be loaded, the
        /// encryption certificate is not tried and 0 is returned.
        /// </summary>
        public override int CertInit(int type, string CertId, string UserPin)
        {
            try
            {
                if (LoadSignCertificate() && LoadEncryptCertificate())
                {
                    return 1;
                }
                else
                    return 0;
            }
            catch (Exception ex)
            {
                ShowLog("调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// Pattern shared by the getters below: reload when null, then read. If the reload finds
        /// nothing, CertificateX stays null and the property access throws, which is logged and
        /// turned into an empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (CertificateX == null) { LoadSignCertificate(); }
                return CertificateX.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Starts from the signing certificate's friendly name. When the issuer contains CN= and
        /// the friendly name also contains CN= in any case, the last six characters are cut, so
        /// 'CN=ABCDEFGH' (11 chars) becomes 'CN=AB'. In that branch a name of 3 to 5 characters
        /// makes Substring throw, which ends in an empty string.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (CertificateX == null) { LoadSignCertificate(); }
                string strUnitName = CertificateX.FriendlyName;
                if (CertificateX.Issuer.ToUpper().Contains("CN="))
                {
                    Regex regex = new Regex(@"CN=", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    var strTest = regex.Matches(strUnitName);
                    if (strTest.Count > 0)
                    {
                        strUnitName = strUnitName.Substring(0, strUnitName.Length - 6);
                    }
                }

                return strUnitName;
            }
            catch (Exception ex)
            {
                // Logged through WriteLog at error level, not through ShowLog as in the
                // neighbouring getters.
                WriteLog(LogLevel.Error, "调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the signing certificate's friendly name without the trimming that
        /// GetCertUnitName applies.
        /// </summary>
        public string GetSignCertName()
        {
            try
            {
                if (CertificateX == null) { LoadSignCertificate(); }
                string strUnitName = CertificateX.FriendlyName;

                return strUnitName;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the component's NotAfterSystemTime string unchanged, so its format is whatever
        /// the library produces.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (CertificateX == null) { LoadSignCertificate(); }
                return CertificateX.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the Issuer string of the signing certificate.
        /// </summary>
        public override string GetCertDN(string certId)
        {
            try
            {
                if (CertificateX == null) { LoadSignCertificate(); }
                return CertificateX.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's Content, the same property that GetCertEncrypt reads
        /// from the encryption certificate.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (CertificateX == null) { LoadSignCertificate(); }
                return CertificateX.Content;
            }
            catch (Exception ex)
            {
                ShowLog("调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs the text with the signing certificate through PKCS1String. On failure the log
        /// entry includes the input data and the caller gets an empty string, so an empty result
        /// marks failure.
        /// </summary>
        public override string SignData(string dataStr, short hasSignature)
        {
            try
            {
                if (CertificateX == null) { LoadSignCertificate(); }
                string signdatastr = CertificateX.PKCS1String(dataStr);

                return signdatastr;
            }
            catch (Exception ex)
            {
                ShowLog("调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace + "要签名的数据:" + dataStr);
                return "";
            }
        }

        /// <summary>
        /// Builds a certificate from the Base64 text and checks the signature over the given text.
        /// Success is the string "True"; a rejected signature and any exception both return "1".
        /// </summary>
        public override string DataVerify(string text, string cert, string signature, short signtype, string pkcs1type, short encoding, short hasconvert)
        {
            //签名验证
            try
            {
                // Created here when missing, so verification also works on an instance where
                // CAInit never ran.
                if (CertColl == null)
                {
                    CertColl = new EpCertToolLib.CertificateCollectionX();
                }
                EpCertToolLib.CertificateX verifyCert = (EpCertToolLib.CertificateX)CertColl.CreateCertificateBase64(cert);

                // The verify result is compared through its string form, so only a value whose
                // ToString is "True" counts as valid.
                if (verifyCert.PKCS1Verify(signature, text).ToString() == "True")
                {
                    return "True";
                }
                else
                    return "1";
            }
            catch (Exception ex)
            {

                ShowLog("调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace + "验证原文:" + text + "证书:" + cert + "签名值:" + signature);
                return "1";
            }


        }

        /// <summary>
        /// Tries the first library and falls back to the second one for signatures the first
        /// rejects. Either success returns "True"; "1" comes back only after both reject or when
        /// anything throws.
        /// </summary>
        public override string DataVerifyOnServer(string text, string cert, string signature)
        {
            //签名验证
            try
            {
                if (CertColl == null)
                {
                    CertColl = new EpCertToolLib.CertificateCollectionX();
                }
                EpCertToolLib.CertificateX verifyCert = (EpCertToolLib.CertificateX)CertColl.CreateCertificateBase64(cert);
                // Quiet is set on the parsed certificate before verifying, as the loaders do for
                // the certificates they pick.
                verifyCert.Quiet = 1;
                if (verifyCert.PKCS1Verify(signature, text).ToString() == "True")
                {
                    return "True";
                }
                //兼容旧印章
                if (CertColl2 == null)
                {
                    CertColl2 = new CertificateLib.CertificateCollectionXClass();
                }
                // The parsed certificate is kept in the oCert field and replaces the one from the
                // previous call.
                oCert = (CertificateLib.CertificateXClass)CertColl2.CreateCertificateBase64(cert);
                if (oCert.PKCS1Verify(signature, text).ToString() == "True")
                {

                    return "True";
                }

                return "1";
            }
            catch (Exception ex)
            {

                ShowLog("调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace + "验证原文:" + text + "证书:" + cert + "签名值:" + signature);
                return "1";

            }


        }

        /// <summary>
        /// Returns the encryption certificate's Content and reloads the certificate first when it
        /// is null; an empty string means no certificate could be loaded or read.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (_encMainCert == null) { LoadEncryptCertificate(); }
                return _encMainCert.Content;
            }
            catch (Exception ex)
            {
                ShowLog("调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts text with a public key. If cert names an existing file, that file is read as a
        /// PEM certificate; otherwise the local encryption certificate is reloaded and its own
        /// public key is used. Each branch returns an empty string on failure.
        /// </summary>
        public override string GetEncryptSK(string text, string cert)
        {
            //要加密的是秘钥，服务器证书的公钥加密
            string result = "";
            if (File.Exists(cert))
            {
                try
                {
                    ShowLog("服务器端证书存在");
                    // Strips the PEM header, the footer and CRLF pairs so that only the Base64
                    // body remains: '-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAAA=\r\n-----END
                    // CERTIFICATE-----' becomes 'MIIBAAA='.
                    string ServerCert = File.ReadAllText(cert).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", ""); ;
                    //去掉换行，注意换行符符号不统一问题,包括转义问题

                    ServerCert = ServerCert.Replace("\r", "");
                    // Removing lone CR and LF characters covers files whose line endings are not
                    // CRLF, which the CRLF replace above leaves in place.
                    ServerCert = ServerCert.Replace("\n", "");

                    // Uses CertColl without a null check, so CAInit or an earlier verify call must
                    // have created it; otherwise the exception is caught and the result is empty.
                    EpCertToolLib.CertificateX serverCert = CertColl.CreateCertificateBase64(ServerCert);
                    result = serverCert.PublicEncrypt(text);
                }
                catch (Exception ex)
                {
                    ShowLog("调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                //客户端加密
                try
                {
                    ShowLog("服务器端证书不存在");
                    // Reloads the encryption certificate on every call, which can open the
                    // selection dialog when several certificates match. If the reload finds
                    // nothing, an earlier _encMainCert is still used.
                    LoadEncryptCertificate(); result = _encMainCert.PublicEncrypt(text);
                }
                catch (Exception ex)
                {
                    ShowLog("调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        /// <summary>
        /// Always reloads the encryption certificate, then decrypts with its private key, which
        /// reverses the client-side branch of GetEncryptSK.
        /// </summary>
        public override string GetDecryptSK(string enSessionKey)
        {
            //制作盘服务器端跟新session，秘钥使用客户端证书解密*/
            //自己的公钥加密使用自己的私钥解密
            try
            {
                LoadEncryptCertificate();
                return _encMainCert.PrivateDecrypt(enSessionKey);

            }
            catch (Exception ex)
            {
                ShowLog("调用控件发生错误:" + ex.Message + Environment.NewLine + "堆栈跟踪:" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Builds the page script: an empty update hook, a loader that injects a configuration
        /// script when axdocedit is undefined, channel and net registration functions, and a
        /// file-post wrapper. The non-empty functions return '' or true on success and an error
        /// message otherwise.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            string strIssuer = GetIssuer();
            // A configured host ID wins; otherwise a fixed ID is used. The value is written into
            // EpClientPostFile as the hostId variable.
            string hostIdStr = ConfigurationManager.AppSettings["AlvorioClient"];
            if (string.IsNullOrEmpty(hostIdStr))
            {
                hostIdStr = "9F9E68E0FB4E41598396CB28AAD21469";
            }
            sb.AppendLine("<script>");
            sb.AppendLine("\r\n//U盘解压路径");
            sb.AppendLine("\tfunction EpClientPlugsUpdate() { }\r\n");
            sb.AppendLine("//C盘解压路径\r\n\tfunction EpClientHarddiskUpdate() {\t//C\r\n\t\tvar error = '';\r\n\t\ttry {\r\n\t\t\tif(typeof axdocedit == 'undefined'){\r\n\t\t\t\tvar lll = document.createElement('script');\r\n\t\t\t\tlll.type = 'text/javascript';\r\n\t\t\t\tlll.src = 'http://localhost:" + strIssuer + "/hostmgr/m2/pagejs/event/getaxdoceditconfig';\r\n\t\t\t\tvar s = document.head.appendChild(lll);\r\n\t\t\t}\r\n\t\t} catch(e) {\r\n\t\t\terror = e.Message;\r\n\t\t}\r\n\t\treturn error;\r\n\t}\r\n\r\n");
            sb.AppendLine("//U盘注册客户端\r\n\tfunction EpClientSetChannel() {\r\n\t\ttry {\r\n\t\t\taxdocedit.SetChannel('http://localhost:" + strIssuer + "/hostmgr/m2/pagejs/event/clientdot');");
            sb.AppendLine("\t\t\treturn true;");
            sb.AppendLine("\t\t} catch(e){");
            sb.AppendLine("\t\t\treturn e.Message;");
            sb.AppendLine("\t\t}");
            sb.AppendLine("\t}");
            sb.AppendLine("\r\n//C盘服务端上传签章文件函数多证书支持");
            sb.AppendLine("\tfunction EpClientPostFile(p, x) {");
            sb.AppendLine("\t\ttry {");
            sb.AppendLine("\t\t\tvar hostId = '" + hostIdStr + "';");
            // Inside the script, Post(x, -1) returning 1 counts as success; any other value
            // returns the control's GetError text.
            sb.AppendLine("\t\t\tvar succe = p.Post(x, -1);");
            sb.AppendLine("\t\t\tif(succe == 1) {\r\n\t\t\t\treturn '';");
            sb.AppendLine("\t\t\t} else {\r\n\t\t\t\treturn p.GetError();\r\n\t\t\t}");
            sb.AppendLine("\t\t} catch(ee) {\r\n\t\t\treturn ee.message;\r\n\t\t}");
            sb.AppendLine("\t}");
            sb.AppendLine("\r\n//C盘注册客户端\t");
            sb.AppendLine("\tfunction EpClientSetNet() {\r\n\t\ttry{\r\n\t\t\tvar p = new axdocedit.CLSID();");
            sb.AppendLine("\t\t\tif (p.SetNet('http://127.0.0.1:" + strIssuer + "/hostmgr/m2/pagejs/event/clientdot'))\r\n\t\t\t\treturn true;\r\n\t\t\telse\r\n\t\t\t\treturn p.GetError();\r\n\t\t}catch(e){\r\n\t\t\treturn e.Message;\r\n\t\t}\r\n\t}\r\n\r\n\t</script>");
            return sb;
        }
        /// <summary>
        /// 得到ActiveX控件载入的网页的版本
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            // The object tag and its embed fallback share the id axdocedit, which the functions
            // from EpClientJS refer to.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("");
            sb.AppendLine("<object classid=\"clsid:241670D9-E232-4246-9C26-067C3B10BB85\" codebase=\"AxDOCEdit.cab#version=5,0,0,36\" id=\"axdocedit\"/>");
            sb.AppendLine("\t\t\t<embed codebase=\"AxDOCEdit.cab#version=5,0,0,36\"         id=\"axdocedit\" ></embed>");
            sb.AppendLine("");
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "1";
        }

        /// <summary>
        /// Hosts the ActiveX control in a Form that is never shown and initializes it between
        /// BeginInit and EndInit, then calls its CheckUserPin. The control's result passes through
        /// unchanged, with 1 meaning success, and any exception returns 2. The finally block closes
        /// the form and disposes the control on every path.
        /// </summary>
        public override int CheckUserPin(string strUserpin)
        {
            AxDocEdit axdoceditCK = null;
            Form editform = null;
            try
            {

                axdoceditCK = new AxIWEBOALib.AxDocEdit();
                editform = new System.Windows.Forms.Form();

                ((System.ComponentModel.ISupportInitialize)(axdoceditCK)).BeginInit();
                editform.Controls.Add(axdoceditCK);
                ((System.ComponentModel.ISupportInitialize)(axdoceditCK)).EndInit();

                int emRes = axdoceditCK.CheckUserPin(100, strUserpin, "");

                if (emRes == 1)
                {
                    return 1;
                }
                else
                {
                    return emRes;
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "CheckUserPin：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
                return 2;
            }
            finally
            {
                if (editform != null)
                {
                    editform.Close();
                }
                if (axdoceditCK != null)
                {
                    axdoceditCK.Dispose();
                }
            }
        }
        /// <summary>
        /// Creates a new CertX on each call and returns the device serial for index 0 as text;
        /// failures are logged and give an empty string.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                CertX CertX1 = new CertX();
                string strDeviceNumb = CertX1.Alvorio_GetDevSN(0).ToString();
                return strDeviceNumb;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetDeviceNum：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
                return "";
            }
            finally
            {

            }
        }
        /// <summary>
        /// Performs the same device serial lookup as GetDeviceNum, with the same empty-string
        /// fallback.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                CertX CertX1 = new CertX();
                string strDeviceNumb = CertX1.Alvorio_GetDevSN(0).ToString();
                return strDeviceNumb;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetDeviceNum：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
                return "";
            }
            finally
            {

            }
        }

        /// <summary>
        /// Reads the device company for index 0 through a fresh CertX, logging failures and
        /// returning an empty string.
        /// </summary>
        public override string GetDevCompany()
        {
            try
            {
                CertX CertX1 = new CertX();
                string strDeviceCompany = CertX1.Alvorio_GetDevCompany(0).ToString();
                return strDeviceCompany;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetDevCompany：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
                return "";
            }
            finally
            {

            }
        }

        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// Always reports "1".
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
        public override bool NeedRootCheck()
        {
            return false;
        }
        /// <summary>
        /// T签信息
        /// 
        /// 版式文件专属，需要设置证书的属性
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on every call, so a caller can change it without affecting
            // later calls.
            return new Dictionary<string, string>{
                { "SignVersion", "3.0" },
                { "Signer", "南京"},
                { "IsCustom", "1"}
            };
        }
        /// <summary>
        /// Reloads the encryption certificate and returns its subject key ID, or an empty string
        /// when none has ever been loaded. A failed reload keeps any earlier certificate, so that
        /// certificate's ID is returned.
        /// </summary>
        public override string GetCertSKID()
        {
            LoadEncryptCertificate();
            return _encMainCert == null ? "" : _encMainCert.CertSubjectKeyID;
        }
    }
}
