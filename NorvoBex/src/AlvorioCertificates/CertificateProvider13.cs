/*
 * Wraps a COM certificate component behind the NorvoBex.CommonCA contract. CAInit creates a shared
 * certificate collection, and CertInit uses it to load the signing certificate and then the
 * encryption certificate into fields. The getters, signing and encryption methods read those
 * fields. The two load helpers both reconfigure that one collection's key-usage filter before
 * calling Load, so the state left on it depends on which helper ran last. Almost every failure is
 * caught and turned into "", "0", false or 2 instead of being thrown. The class also emits
 * client-side script text for browser plugin objects and reads a device serial number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web;
using System.Configuration;
using log4net;
using EpCertToolLib;
using NorvoBex;
using HSICCERTXLib;
using System.IO;

namespace AlvorioCertificates
{
    /// <summary>
    /// 恒宝CA实现类
    /// </summary>
    class CertificateProvider13 : NorvoBex.CommonCA
    {

        /// <summary>
        /// Set by LoadSigningCertificate and read by the serial, name, validity, issuer, content
        /// and signing methods; it stays null until a signing load succeeds and again after
        /// CAClose.
        /// </summary>
        private CertificateX signCertificate; //签名S证书X对象
        /// <summary>
        /// Set by LoadEncryptCertificate and used for the encryption-certificate content, the
        /// default public-key encryption path and private-key decryption.
        /// </summary>
        private CertificateX encryptCertificate; //加密K证书X对象
        /// <summary>
        /// Shared by both load helpers, DataVerify and GetEncryptSK; CAInit, DataVerify,
        /// GetDeviceNum or IsPersionalKey must create it first, otherwise the load helpers hit a
        /// null and return false.
        /// </summary>
        private CertificateCollectionX certificateCollection;  //证书集合对象
        /// <summary>
        /// Created in the constructor as two empty strings; GetProgID hands out this same array
        /// instance, so a caller writing into it changes what later callers see.
        /// </summary>
        private string[] progressTips; //进度条提示
        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 269;
        }
        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="BlockPingType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(Int32 BlockPingType)
        {
            // Only creates the collection; no certificate is loaded until CertInit, GetCertConext
            // or SignData runs a load helper.
            try
            {
                //证书集合对象
                certificateCollection = new CertificateCollectionXClass();
                //证书初始化成功
                return 1;
            }
            catch (System.Exception e1)
            {
                ShowLog("初始化证书失败！" + e1.Message + System.Environment.NewLine + "详细信息：" + e1.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 进度条提示
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field itself, not a copy.
            return progressTips;
        }
        /// <summary>
        /// 释放证书对象
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // After this, the load helpers fail with false until something recreates the
            // collection, and the getters return "" through their catch blocks.
            certificateCollection = null;
            signCertificate = null;
            encryptCertificate = null;
        }

        /// <summary>
        /// 获取CA(证书)
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetIssuer()
        {
            // The CaName app setting overrides the name; a missing or empty value falls back to
            // the built-in default below.
            string strCAN = ConfigurationManager.AppSettings["CaName"];
            if (string.IsNullOrEmpty(strCAN))
            {
                strCAN = "恒宝";
            }
            return strCAN;
        }

        /// <summary>
        /// 加载签名S证书到X,加载成功返回true,失败返回false
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadSigningCertificate()
        {
            // A null collection, for example before CAInit or after CAClose, throws here and lands
            // in the catch, which returns false.
            try
            {
                ((ICertificateCollectionX)certificateCollection).CF_KeyUsage = 32;//签名
                ((ICertificateCollectionX)certificateCollection).Quiet = 0;
                ((ICertificateCollectionX)certificateCollection).DEBUG = 0;

                // Load is filtered by the key-usage value set above, so this call and the one in
                // LoadEncryptCertificate can see different certificate sets on the same
                // collection.
                int Result = ((ICertificateCollectionX)certificateCollection).Load();
                if (Result == 0)//加载证书出错
                {
                    return false;
                }
                // Exactly one match is taken without prompting. Any other non-zero result opens
                // the component's selection dialog: a result of 3, for example, shows the dialog,
                // and whatever it returns is stored and reported as success.
                if (Result == 1)
                {
                    signCertificate = ((ICertificateCollectionX)certificateCollection).GetAt(0);
                    return true;
                }
                else
                {
                    signCertificate = ((ICertificateCollectionX)certificateCollection).SelectCertificateDialog();
                    return true;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 加载加密K证书到X,加载成功返回true,失败返回false
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadEncryptCertificate()
        {
            // Mirrors LoadSigningCertificate, but filters on the encryption key-usage value and
            // stores into encryptCertificate, which leaves that filter on the shared collection.
            try
            {
                ((ICertificateCollectionX)certificateCollection).CF_KeyUsage = 16;//加密
                ((ICertificateCollectionX)certificateCollection).Quiet = 0;
                ((ICertificateCollectionX)certificateCollection).DEBUG = 0;

                int Result = ((ICertificateCollectionX)certificateCollection).Load();
                if (Result == 0) //加载证书出错
                {
                    return false;
                }

                // As in the signing loader, a result of 1 picks index 0 and any other non-zero
                // result asks the user to choose.
                if (Result == 1)
                {
                    encryptCertificate = ((ICertificateCollectionX)certificateCollection).GetAt(0);
                    return true;
                }
                else
                {
                    encryptCertificate = ((ICertificateCollectionX)certificateCollection).SelectCertificateDialog();
                    return true;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 加载签名证书和加密证书
        /// </summary>
        /// <param name="lCertType"></param>
        /// <param name="strPassword"></param>
        /// <param name="strUserCertSN"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(Int32 lCertType, string strPassword, string strUserCertSN)
        {
            // The && short-circuits: if the signing load fails, the encryption load is never
            // attempted and encryptCertificate keeps its previous value.
            try
            {
                //加载证书
                if (LoadSigningCertificate() && LoadEncryptCertificate())
                {
                    return 1;
                }
                return 0;
            }
            catch (System.Exception e3)
            {
                ShowLog("加载证书失败！" + e3.Message + System.Environment.NewLine + "详细信息：" + e3.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Lower-cased so serials compare case-insensitively with stored values; before a
                // successful load the null field throws and "" is returned.
                return signCertificate.SerialNumber.ToLower();
            }
            catch (System.Exception e4)
            {
                ShowLog("获取证书序列号失败！" + e4.Message + System.Environment.NewLine + "详细信息：" + e4.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书持有者名称
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                string utName = "";
                // Takes the part after the first '@' when present: "abc@Unit" gives "Unit", and
                // "a@B@c" gives "B", because only index 1 of the split is returned.
                string tmpFriendlyName = signCertificate.FriendlyName;
                if (tmpFriendlyName.Contains("@"))
                {
                    utName = tmpFriendlyName.Split('@')[1];
                }
                else
                {
                    utName = tmpFriendlyName;
                }
                return utName;
            }
            catch (System.Exception e5)
            {
                WriteLog(LogLevel.Error, "获取证书序列号失败！" + e5.Message + System.Environment.NewLine + "详细信息：" + e5.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // Returns the component's NotAfterSystemTime string unchanged, with no parsing or
                // reformatting.
                return signCertificate.NotAfterSystemTime;
            }
            catch (System.Exception e6)
            {
                ShowLog("获取证书有效期失败！" + e6.Message + System.Environment.NewLine + "详细信息：" + e6.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取DN
        /// </summary>
        /// <param name="strCak"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string strCak)
        {
            try
            {
                // Returns the signing certificate's issuer string.
                return signCertificate.Issuer;
            }
            catch (System.Exception e7)
            {
                ShowLog("获取证书有效期失败！" + e7.Message + System.Environment.NewLine + "详细信息：" + e7.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书内容，用于上传
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Reloads the signing certificate first, so the uploaded content follows the
                // current key-usage match or the user's dialog choice. If that load fails, the
                // previous signCertificate, or null, is used.
                LoadSigningCertificate();
                return signCertificate.Content;
            }
            catch (System.Exception e8)
            {
                ShowLog("获取证书内容失败！" + e8.Message + System.Environment.NewLine + "详细信息：" + e8.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 使用签名证书对data进行签名,返回签名信息
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strAlgType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string strData, short strAlgType)
        {
            try
            {
                LoadSigningCertificate();
                // The same reload-then-use pattern as GetCertConext; the signature is computed by
                // the component's PKCS1String on the signing certificate.
                return signCertificate.PKCS1String(strData);
            }
            catch (System.Exception e9)
            {
                ShowLog("获取证书签名值值失败！" + e9.Message + System.Environment.NewLine + "详细信息：" + e9.StackTrace + " strOriginData:" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCert"></param>
        /// <param name="strSignData"></param>
        /// <param name="Version"></param>
        /// <param name="strCertType"></param>
        /// <param name="hashType"></param>
        /// <param name="sigType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string strData, string strCert, string strSignData, Int16 Version, string strCertType, Int16 hashType, Int16 sigType)
        {
            try
            {
                // Lazily creates the collection, so verification works without CAInit and even
                // after CAClose.
                if (certificateCollection == null)
                {
                    certificateCollection = new CertificateCollectionXClass();
                }

                // strCert is expected to be a Base64 certificate body; malformed input throws and
                // falls into the catch, which returns "0".
                CertificateX verifyCertificate = ((ICertificateCollectionX)certificateCollection).CreateCertificateBase64(strCert);

                string bVerify = verifyCertificate.PKCS1Verify(strSignData, strData);

                // The component's result is a string: "0" is translated into "1", and any other
                // value, or an exception, becomes "0".
                if (bVerify.ToString() == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (System.Exception ex)
            {
                ShowLog("验证签名失败！" + ex.Message + System.Environment.NewLine + "详细信息：" + ex.StackTrace + " strOriginData:" + strData + " strSignatureCert:" + strCert + " strSignatureData:" + strSignData);
                return "0";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string strData, string strSignCert, string strSignData)
        {
            // Always reports "0" without checking anything.
            return "0";
        }

        /// <summary>
        /// 返回加密证书内容
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Needs a prior successful LoadEncryptCertificate; otherwise the null field throws
                // and "" is returned.
                return encryptCertificate.Content;
            }
            catch (System.Exception e10)
            {
                ShowLog("获取证书公钥值失败！" + e10.Message + System.Environment.NewLine + "详细信息：" + e10.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 使用CA公钥加密对称密钥
        /// </summary>
        /// <param name="pText"></param>
        /// <param name="strEncCert"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string pText, string strEncCert)
        {
            string strEncText; //加密后的数据
            // strEncCert is treated as a file path only if such a file exists; File.Exists is
            // false for null, empty or missing paths, and that sends the call to the loaded
            // encryption certificate instead.
            if (File.Exists(strEncCert))
            {
                try
                {
                    ShowLog("路径");
                    // Removes the PEM header and footer lines and spaces, then below the LF (10)
                    // and CR (13) characters, leaving one Base64 line that CreateCertificateBase64
                    // accepts.
                    strEncCert = File.ReadAllText(strEncCert).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace(" ", "");
                    strEncCert = strEncCert.Replace(((char)10).ToString(), "");
                    strEncCert = strEncCert.Replace(((char)13).ToString(), "");
                    // Uses the shared collection, so this path needs CAInit or an earlier lazy
                    // creation; a null collection throws and "" is returned.
                    CertificateX fileCertificate = ((ICertificateCollectionX)certificateCollection).CreateCertificateBase64(strEncCert);
                    strEncText = fileCertificate.PublicEncrypt(pText);
                }
                catch (System.Exception e15)
                {
                    ShowLog("路径加密对称密钥值失败！" + e15.Message + System.Environment.NewLine + "详细信息：" + e15.StackTrace);
                    strEncText = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("明文");
                    // The plain-text branch ignores strEncCert and encrypts with whatever
                    // encryption certificate was last loaded.
                    strEncText = encryptCertificate.PublicEncrypt(pText);
                }
                catch (System.Exception e16)
                {
                    ShowLog("明文加密对称密钥值失败！" + e16.Message + System.Environment.NewLine + "详细信息：" + e16.StackTrace);
                    strEncText = "";
                }
            }
            return strEncText;
        }

        /// <summary>
        /// 使用CA私钥解密对称密钥
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string strEncText)
        {
            try
            {
                // Decrypts with the encryption certificate's private key, so the matching
                // certificate has to be loaded by CertInit first.
                return encryptCertificate.PrivateDecrypt(strEncText);
            }
            catch (System.Exception e17)
            {
                ShowLog("解密对称密钥值失败！" + e17.Message + System.Environment.NewLine + "详细信息：" + e17.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获得插件JS
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder str = new StringBuilder();
            // The PluginPrefix app setting becomes the start of the hidden iframe's src; when it
            // is missing, an include-style prefix is used.
            string strPrefix = ConfigurationManager.AppSettings["PluginPrefix"];
            if (string.IsNullOrEmpty(strPrefix))
            {
                strPrefix = "<!--#include file=\"../api/";
            }
            // Builds JavaScript that defines LOCALHOST and a LOCALOP function whose body is one
            // document.write call. Every following line ends in + so the pieces join into a single
            // string argument, and a trailing + left off mid-list breaks the script.
            str.AppendLine("var LOCALHOST = false;");
            str.AppendLine("var LOCALOP = function(functionName, parmJson, userGetResultFuction){document.write(");
            // The <%= %> blocks are ASP.NET expressions that prefix the application path, so they
            // resolve only if this text is emitted into a page the server renders; the root path
            // "/" maps to an empty prefix.
            str.AppendLine("'<object id=\"certificateObjEdit\" event_OnMessagePrint=\"MyMessagePrint\" event_OnNodesClick=\"MyClick\" event_OnProgress=\"MyProgress\" classid=\"CLSID:2FF4C028-C3DA-4058-BCF6-7746EB5995D7\" codebase=\"<%= (Request.ApplicationPath.Equals(\"/\") ? \"\" : Request.ApplicationPath) %>/epoin/epCertificateV2.cab#version=2,2,0,0\">'+");
            str.AppendLine("'<param name=\"_ExtentX\" value=\"3175\">'+");
            str.AppendLine("'<param name=\"_ExtentY\" value=\"1270\">'+");
            str.AppendLine("'</object>'+");
            str.AppendLine("'<object id=\"SIKIKEYX\" event_OnProgress=\"MyUSBKEYProgress\" classid=\"CLSID:BAB55DFB-DFE7-4849-9673-94EA9D010B9E\"  codebase=\"<%= (Request.ApplicationPath.Equals(\"/\") ? \"\" : Request.ApplicationPath) %>/epoin/epUSBKEYV3.CAB#version=1,1,4,0\">'+");
            str.AppendLine("'<param name=\"_ExtentX\" value=\"3175\">'+");
            str.AppendLine("'<param name=\"_ExtentY\" value=\"1270\">'+");
            str.AppendLine("'</object>'+");
            str.AppendLine("'<object id=\"epwebdocedit\" class=\"epwebdocedit\" event_OnTSCMessage=\"epTSCMessage\" event_OnMessagePrint=\"MyMessagePrint\" event_OnSealGetLength=\"MySealGetLength\" event_OnSealGetData=\"MySealGetData\" event_OnProgress=\"MyProgress\" event_OnEpauthstatus=\"MyEpauthstatus\" classid=\"clsid:D91BE003-8445-47F9-8C53-A871DE2B60A3\" codebase=\"<%= (Request.ApplicationPath.Equals(\"/\") ? \"\" : Request.ApplicationPath) %>/epoin/epkys.cab#version=2,0,579,1\" >'+");
            str.AppendLine("'<param name=\"_ExtentX\" value=\"3175\">' +");
            str.AppendLine("'<param name=\"_ExtentY\" value=\"1270\">' +");
            str.AppendLine("'<param name=\"TextScreened\" value=\"-16777208\">' +");
            str.AppendLine("'<param name=\"ShieldColor\" value=\"256\">' +");
            str.AppendLine("'<param name=\"CellAForeColor\" value=\"-16777208\">' +");
            str.AppendLine("'<param name=\"CellAReadOnlyForeColor\" value=\"0\">' +");
            str.AppendLine("'<param name=\"CellACheckedForeColor\" value=\"-16777216\">' +");
            str.AppendLine("'<param name=\"CellAShadowForeColor\" value=\"-16777208\">' +");
            str.AppendLine("'<param name=\"CellHilightColor\" value=\"-16777208\">' +");
            str.AppendLine("'<param name=\"LineCellElaseColor\" value=\"-16777208\">' +");
            str.AppendLine("'<param name=\"LineCellElaseColor1\" value=\"-16777208\">' +");
            str.AppendLine("'<param name=\"LineCellElaseColor2\" value=\"-16777208\">' +");
            str.AppendLine("'<param name=\"LineCellElaseColor3\" value=\"-16777208\">' +");
            str.AppendLine("'<param name=\"LineCellElaseColor4\" value=\"-16777208\">' +");
            str.AppendLine("'</object>' +");
            str.AppendLine("'<object id=\"csjbj_ajax\" class=\"csjbj_ajax\"  event_OnProgress=\"MyProgress\" classid=\"clsid:94A41F7F-F314-442C-BBF9-F5F5BA57DE90\" codebase=\"<%= (Request.ApplicationPath.Equals(\"/\") ? \"\" : Request.ApplicationPath) %>/epoin/iWebOAP.CAB#version=3,1,9,2\">' +");
            str.AppendLine("'<param name=\"_ExtentX\" value=\"3175\">' +");
            str.AppendLine("'<param name=\"_ExtentY\" value=\"1270\">' +");
            str.AppendLine("'</object>' +");
            // This is the last concatenated piece and so has no trailing +; the zero-size iframe
            // built from strPrefix is written together with the object tags.
            str.AppendLine("'<iframe id=\"net\" src=\"" + strPrefix + "cnca/Net/net.aspx?coding=\" title=\"通讯\" scrolling=\"No\" frameborder=\"0\" style=\"width: 0; height: 0; position: relative;_position:absolute;z-index: 9999;\"></iframe>'");
            str.AppendLine(");");
            str.AppendLine("};");
            return str;
        }
        /// <summary>
        /// 获得插件JS
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Each line ends with a comma so the text can be spliced into an argument or array
            // list in the generated script; the second and third entries look up the same element
            // id.
            StringBuilder str = new StringBuilder();
            str.AppendLine("document.getElementById(\"certificateObjEdit\"),");
            str.AppendLine("document.getElementById(\"SIKIKEYX\"),");
            str.AppendLine("document.getElementById(\"SIKIKEYX\"),");
            return str;
        }
        /// <summary>
        /// 取得JS中定义的控件
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // An empty builder, so nothing is added to the JS-side control definitions.
            return new StringBuilder();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Returns the fixed string "auto".
            return "auto";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // Both objects are declared outside the try so that finally can release them whatever
            // the outcome.
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            System.Windows.Forms.Form f = null;
            try
            {
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                // The ActiveX control is added to a Form between BeginInit and EndInit so that it
                // sits in a container and is initialized before CheckUserPin is called on it.
                f = new Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                f.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();
                // The result is mapped onto 1 when the control returns 1 and 0 for any other
                // value; any exception during setup or the call gives 2, so callers can tell an
                // error apart from a rejected PIN.
                return axDocEdit.CheckUserPin(100, pin, "") == 1 ? 1 : 0;
            }
            catch (System.Exception)
            {
                return 2;
            }
            finally
            {
                // The form is closed before the control is disposed; both checks allow for a
                // failure part-way through setup.
                if (f != null)
                {
                    f.Close();
                }
                if (axDocEdit != null)
                {
                    axDocEdit.Dispose();
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                // A non-empty serial from the device component is returned as is.
                string str = new CertXClass().Alvorio_GetDevSN(0).ToString();
                // With no serial, the method replaces the collection, loads the signing
                // certificate and, when its issuer contains the checked marker, shows a message
                // box. It returns "" either way, and the signing certificate and collection stay
                // changed afterwards.
                if (string.IsNullOrEmpty(str))
                {
                    certificateCollection = new EpCertToolLib.CertificateCollectionXClass();
                    if (LoadSigningCertificate() && signCertificate.Issuer.Contains("SZCA"))
                    {
                        MessageBox.Show("请在浏览器多操作中选择您的盾推送目录目录。");
                    }
                    return "";
                }
                return str;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "恒宝设备序列号获取失败！" + ex.Message + System.Environment.NewLine +  "详细信息：" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                // Like GetDeviceNum but without the fallback prompt; lic plays no part in the
                // result.
                return new CertXClass().Alvorio_GetDevSN(0).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "恒宝设备序列号获取失败！" + ex.Message + System.Environment.NewLine +  "详细信息：" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Fixed value 1.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            // Fixed value "1".
            return "1";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Fixed false.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Maps unique-ID, unique-name and certificate-number keys to field names; t_UniqueID
            // and t_CertNum both point to t_CertSN.
            return new Dictionary<string, string>()
            {
                {"t_UniqueID","t_CertSN"}, {"t_UniqueName","t_CertOU"},  {"t_CertNum","t_CertSN"}
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsPersionalKey()
        {
            try
            {
                // Lazily loads both certificates with a fresh collection when no signing
                // certificate exists yet.
                if (signCertificate == null)
                {
                    certificateCollection = new EpCertToolLib.CertificateCollectionXClass();
                    if (LoadSigningCertificate() && LoadEncryptCertificate())
                    {
                        // One marker is removed before the other is looked for: an issuer
                        // "SHBJCAEC" becomes "SHEC", so it counts as a match and the method
                        // returns false.
                        return !signCertificate.Issuer.Replace("BJCA", "").Contains("SHEC");
                    }
                }
                // Reached when a signing certificate already existed or when the lazy loads
                // failed. If the signing load failed and the field is still null, this throws and
                // the catch returns true.
                if (signCertificate.Issuer.Replace("BJCA", "").Contains("SHEC"))
                {
                    return false;
                }
                return true;
            }
            catch (System.Exception)
            {
                // Any failure is reported as a personal key.
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateProvider13()
        {
            // GetProgID returns this array, so both progress tips start empty.
            progressTips = new string[] { "",
        "" };
        }
    }
}
