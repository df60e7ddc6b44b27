/*
 * Adapts an ActiveX certificate-device control to the CommonCA contract. It covers reading
 * certificate details, signing, verifying detached signatures, wrapping and unwrapping keys with
 * digital envelopes, and emitting the browser markup that loads the client controls. CAInit must
 * run first, because it builds the host form and stores that form's PKI control in Control, which
 * the certificate, signing and envelope methods all use. Each read follows the same sequence on
 * that shared control: set a certificate filter, select the key store, and query only if selection
 * returned true, otherwise return the empty default. Server-side verification uses a separately
 * created COM object cached across calls, while PIN checks and device-number reads build a fresh
 * control each time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;

using System.Security.Cryptography;

using log4net;
using System.Runtime.InteropServices;
using System.Configuration;
using System.Security;
using System.Web.Services;
using NorvoBex;
using CaContracts;
using System.Management;
using ThoughtWorks.QRCode.Codec;
using System.Diagnostics;
using System.Web;
using System.Web.UI;
using System.Net.Sockets;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.X509.Store;

namespace CertificateAuthorityAdapter
{
    class CertificateAuthorityProvider2 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound COM object for server-side verification, created on the first
        /// DataVerifyOnServer call and reused afterwards; it stays null if creation throws, so the
        /// next call tries again.
        /// </summary>
        private object objContainer2;
        /// <summary>
        /// Assigned by CAInit from the host form and cleared by CAClose; methods that use it
        /// outside that window hit a null reference, which their catch blocks log before returning
        /// their failure value.
        /// </summary>
        public AxSZCAPKIALib2.PkiActiveXControl Control;
        /// <summary>
        /// Filter handed to the key store before the encryption-certificate export and the P1
        /// envelope calls, as opposed to prikeyEncrypt, which the info and signing calls use.
        /// </summary>
        string strPubkey = "";
        /// <summary>
        /// Filter passed to AxSetCertFilterStr before every certificate-info, certificate-export
        /// and signing call, so those calls all read from the store it selects.
        /// </summary>
        private string prikeyEncrypt = "";
        /// <summary>
        /// GetProgID returns this very array, so every caller shares one two-element instance
        /// rather than getting a copy.
        /// </summary>
        private string[] rg = { "", "" };
        /// <summary>
        /// Holds the form that owns Control, keeping the control's host alive for as long as
        /// Control is in use.
        /// </summary>
        CertHostUi.CertHostForm pkiHost;

        public override int CAType()
        {
            return 89;
        }

        public override string[] GetProgID()
        {
            return rg;
        }

        /// <summary>
        /// Building the host form is what supplies the control; if that throws, the error is
        /// logged, 0 is returned and Control keeps its previous value.
        /// </summary>
        public override int CAInit(int IniType)
        {
            try
            {
                pkiHost = new CertHostUi.CertHostForm();
                Control = pkiHost.PkiControl;
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "初始化周口的控件失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only the Control reference is dropped; the form in pkiHost is left as it is, and later
        /// Control-based calls fail into their catch blocks.
        /// </summary>
        public override void CAClose()
        {
            Control = null;
        }

        /// <summary>
        /// Returns 1 only when the value from AxInit converts to true through Convert.ToBoolean; a
        /// false value, or any exception such as Control being null, gives 0.
        /// </summary>
        public override int CertInit(int iCertDevType, string sCertAlgType, string pin)
        {
            try
            {
                if (Convert.ToBoolean(Control.AxInit()))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "初始化周口的控件失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// The filter and store must be set before AxGetCertInfo, since the info call reads from
        /// the store selected here; when AxSetKeyStore returns false, the "" default is returned
        /// instead of an error.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                Control.AxSetCertFilterStr(prikeyEncrypt);
                object ret = Control.AxSetKeyStore();
                Object certsn = "";
                if (Convert.ToBoolean(ret))
                {
                    // Reads info item "4", the same item that GetCertDN returns and
                    // GetCertUnitName parses.
                    certsn = Control.AxGetCertInfo("4");
                }
                return certsn.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取周口的CA-Sn失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                Control.AxSetCertFilterStr(prikeyEncrypt);
                object ret = Control.AxSetKeyStore();
                Object certcn = "";
                if (Convert.ToBoolean(ret))
                {
                    // Takes the same item "4" that GetCertSN and GetCertDN read, splits it on
                    // commas, and keeps the value after '=' of the last part whose key is "CN".
                    // Example: "CN=Unit,O=X,C=CN" gives "Unit", because "C=CN" has key "C" and
                    // does not match. A matching part with no '=' throws, and the catch then
                    // returns "".
                    string[] arrs = Control.AxGetCertInfo("4").ToString().Split(',');
                    for (int i = 0; i < arrs.Length; i++)
                    {
                        if (arrs[i].Split('=')[0].Trim() == "CN")
                        {
                            certcn = arrs[i].Split('=')[1];
                        }
                    }
                }
                return certcn.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取周口的CA-UnitName失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                Control.AxSetCertFilterStr(prikeyEncrypt);
                object ret = Control.AxSetKeyStore();
                Object ValidDate = "";
                if (Convert.ToBoolean(ret))
                {
                    // Reads info item "3" from the store selected above; the raw text is returned
                    // without parsing.
                    ValidDate = Control.AxGetCertInfo("3");
                }
                return ValidDate.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取周口的ValidDate失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the raw item "4" string unparsed, with "" when key-store selection fails or
        /// anything throws.
        /// </summary>
        public override string GetCertDN(string strProp)
        {
            try
            {
                object certdn = "";
                Control.AxSetCertFilterStr(prikeyEncrypt);
                object ret = Control.AxSetKeyStore();
                if (Convert.ToBoolean(ret))
                {
                    certdn = Control.AxGetCertInfo("4");
                }
                return certdn.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取周口的DN失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Exports certificate data under the prikeyEncrypt filter; GetCertEncrypt runs the same
        /// sequence but filters with strPubkey, which is the only difference between them.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                object pkey = "";

                Control.AxSetCertFilterStr(prikeyEncrypt);
                object ret = Control.AxSetKeyStore();
                if (Convert.ToBoolean(ret))
                {
                    pkey = Control.AxGetCertData();
                }
                return pkey.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取周口的Context失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs strBase64 with the certificate selected by prikeyEncrypt; a failed store selection
        /// returns "" without signing.
        /// </summary>
        public override string SignData(string strBase64, short bUI)
        {
            try
            {
                object Signature = "";
                Control.AxSetCertFilterStr(prikeyEncrypt);
                object ret = Control.AxSetKeyStore();
                if (Convert.ToBoolean(ret))
                {
                    // Detached mode is set on every call, immediately before AxSign, so each
                    // signature is made in that mode whatever earlier calls did to the shared
                    // control.
                    Control.AxSetDetach(true);
                    Signature = Control.AxSign(strBase64);
                }
                return Signature.ToString();
            }
            catch (Exception ex)
            {
                // The failure log also records the input data, so the failing payload can be found
                // later.
                WriteLog(LogLevel.Error, "周口的签名方法SignData失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace + Environment.NewLine + strBase64);
                return "";
            }
        }

        /// <summary>
        /// No filter or key-store step runs here: the result is decided only by the text of
        /// AxVerifyDetach's return, where non-empty gives "2" and empty gives "1"; any exception
        /// also gives "2".
        /// </summary>
        public override string DataVerify(string strSrc, string strSrcType, string strSignture, short iInFomat,
            string strSrcEncoding, short iDestEncoding, short bUI)
        {
            try
            {
                if (Control.AxVerifyDetach(strSignture, strSrc).ToString() != "")
                {
                    return "2";
                }
                return "1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "周口的验证方法DataVerify失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace + Environment.NewLine + strSrc +
                    Environment.NewLine + strSrcType + Environment.NewLine + strSignture);
                return "2";
            }
        }

        /// <summary>
        /// Verifies through a separate COM object rather than Control, so it works without CAInit;
        /// only an integer result of 1 maps to "1".
        /// </summary>
        public override string DataVerifyOnServer(string strSrc, string strSrcType, string strSignture)
        {
            try
            {
                if (objContainer2 == null)
                {
                    // The CLSID lookup and instance creation run only while objContainer2 is null;
                    // if either throws, the catch returns "2" and the field stays null for a
                    // retry.
                    System.Type imgType = System.Type.GetTypeFromCLSID(new System.Guid("DF820762-E443-4C12-AE0E-2082CFD8E414"));
                    objContainer2 = Activator.CreateInstance(imgType);
                }
                // Passed as the third argument to SignVerifyDetach, as an empty container id.
                string FulContainerId = "";
                object ret = objContainer2.GetType().InvokeMember("SignVerifyDetach", System.Reflection.BindingFlags.InvokeMethod,
                    null, objContainer2, new object[] { strSignture, strSrc, FulContainerId });
                // A return of 1 gives "1", while 0 or null gives "2"; a value that Convert.ToInt32
                // cannot parse throws, and that also ends as "2" in the catch.
                if (ret != null && Convert.ToInt32(ret) == 1)
                {
                    return "1";
                }
                else
                {
                    return "2";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "周口的服务端验签DataVerifyOnServer失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace);

                return "2";
            }
        }

        /// <summary>
        /// Exports the certificate selected by the strPubkey filter, in contrast to GetCertConext,
        /// which uses prikeyEncrypt.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                object pkey = "";

                Control.AxSetCertFilterStr(strPubkey);
                object ret = Control.AxSetKeyStore();
                if (Convert.ToBoolean(ret))
                {
                    pkey = Control.AxGetCertData();
                }
                return pkey.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取周口的Encrypt失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Wraps asKey in an envelope using either a certificate file at asPUKPath, when that file
        /// exists, or else the P1 key store; File.Exists is false for a null or missing path, so
        /// such paths take the key-store branch.
        /// </summary>
        public override string GetEncryptSK(string asKey, string asPUKPath)
        {
            string retvalue;
            if (System.IO.File.Exists(asPUKPath))
            {
                ShowLog("检测到用户证书存储在用户指定路径");
                // Strips PEM markers to leave the Base64 body. For example, "-----BEGIN
                // CERTIFICATE-----\nMIIB\nAAA\n-----END CERTIFICATE-----" becomes "\nMIIB\nAAA\n"
                // here and then "MIIBAAA" after the line-break removal.
                string os_cs = System.IO.File.ReadAllText(asPUKPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");

                // "\r\n" must be removed before "\n"; in the reverse order, Windows line endings
                // would leave stray "\r" characters inside the Base64 text.
                os_cs = os_cs.Replace("\r\n", "");
                os_cs = os_cs.Replace("\n", "");

                try
                {
                    // The certificate text is loaded directly, bypassing the filter and key store;
                    // a false result leaves cc as "", so the method returns "".
                    bool ret = Control.AxSetCert(os_cs);
                    object cc = "";
                    if (Convert.ToBoolean(ret))
                    {
                        cc = Control.AxEnvelopP1(asKey);
                    }
                    retvalue = cc.ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "获取周口的数字信封(使用指定路径)GetEncryptSK失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace);
                    retvalue = "";
                }
            }
            else
            {
                ShowLog("用户证书存储在默认路径");
                object ret = "";
                try
                {
                    // The P1 filter and store calls run here, the same selection that GetDecryptSK
                    // uses for unwrapping.
                    Control.AxSetCertFilterStrP1(strPubkey);
                    if (Convert.ToBoolean(Control.AxSetKeyStoreP1()))
                    {
                        ret = Control.AxEnvelopP1(asKey);
                    }

                    retvalue = ret.ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "获取周口的数字信封(使用默认路径)GetEncryptSK失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace);
                    retvalue = "";
                }
            }
            return retvalue;
        }

        /// <summary>
        /// Unwraps SKEncrypt through the P1 store selected by strPubkey; if selection fails, the ""
        /// default is returned, and exceptions also give "".
        /// </summary>
        public override string GetDecryptSK(string SKEncrypt)
        {
            try
            {

                object retValue = "";

                Control.AxSetCertFilterStrP1(strPubkey);
                object ret = Control.AxSetKeyStoreP1();
                if (Convert.ToBoolean(ret))
                {

                    retValue = Control.AxDecodeP1(SKEncrypt);

                }
                return retValue.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取周口的数字信封明文GetDecryptSK失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds script that inserts each control's object tag through document.writeln only when
        /// no element with that id exists yet, then checks again and writes an install prompt into
        /// the ECMsg element if the tag still did not appear.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder EpClientJS = new StringBuilder();
            //根据网页浏览的IE版本来动态设定classid的值.
            string ieVer = System.Configuration.ConfigurationManager.AppSettings["ietype"];
            if (string.IsNullOrEmpty(ieVer))
            {
                ieVer = "8";
            }

            // Both branches write the CertX, CertX_NS, CertCtlX and CertCtlX_NS checks in the same
            // order.
            if (UseCustomLayOut)
            {
                // Each \\\" in the C# source yields \" in the script, so the quotes stay inside
                // the JavaScript string and become attribute quotes in the written HTML.
                EpClientJS.AppendLine(" if(!document.all.CertX) {");
                EpClientJS.AppendLine(" document.writeln(\"<object id=\\\"CertX\\\" classid=\\\"CLSID:4B0C2D95-296A-49F9-9119-629343AC7B44\\\" width=\\0\\ height=\\0\\></object>\"); }");
                EpClientJS.AppendLine(" if (!document.all.CertX) { document.getElementById(\"ECMsg\").innerText=\"您尚未安装CA数字证书驱动控件，请首先安装CA数字证书驱动控件\"; }");
                EpClientJS.AppendLine(" if (!document.all.CertX_NS) {");
                EpClientJS.AppendLine(" document.writeln(\"<object id=\\\"CertX_NS\\\" name=\\\"CertX_NS\\\" type=\\\"application/HWCAVBWebEnroll-plugin-version-5\\\" width=\\0\\ height=\\0\\></object>\"); }");
                EpClientJS.AppendLine(" if (!document.all.CertX_NS) { document.getElementById(\"ECMsg\").innerText=\"您尚未安装CA数字证书驱动控件，请首先安装CA数字证书驱动控件\"; }");
                EpClientJS.AppendLine(" if(!document.all.CertCtlX) {");
                EpClientJS.AppendLine(" document.writeln(\"<object id=\\\"CertCtlX\\\" classid=\\\"CLSID:B4AFA94E-D2DD-4313-AAEC-E9579C767E70\\\" width=\\0\\ height=\\0\\></object>\"); }");
                EpClientJS.AppendLine(" if (!document.all.CertCtlX) { document.getElementById(\"ECMsg\").innerText=\"您尚未安装CA证书操作控件，请首先安装证书操作控件\"; }");
                EpClientJS.AppendLine(" if (!document.all.CertCtlX_NS) {");
                EpClientJS.AppendLine(" document.writeln(\"<object id=\\\"CertCtlX_NS\\\" name=\\\"CertCtlX_NS\\\" type=\\\"application/HWCAVBWebEnroll-plugin-version-5\\\" width=\\0\\ height=\\0\\></object>\"); }");
                EpClientJS.AppendLine(" if (!document.all.CertCtlX_NS) { document.getElementById(\"ECMsg\").innerText=\"您尚未安装CA证书操作控件，请首先安装证书操作控件\"; }");
                // The trailing AppendLine("") calls add only blank lines to the script.
                EpClientJS.AppendLine("");
                EpClientJS.AppendLine("");
                EpClientJS.AppendLine("");
                EpClientJS.AppendLine("");
                EpClientJS.AppendLine("");
                EpClientJS.AppendLine("");
            }
            else
            {
                EpClientJS.AppendLine(" if(!document.all.CertX) {");
                EpClientJS.AppendLine(" document.writeln(\"<object id=\\\"CertX\\\" classid=\\\"CLSID:4B0C2D95-296A-49F9-9119-629343AC7B44\\\" width=\\0\\ height=\\0\\></object>\"); }");
                EpClientJS.AppendLine(" if (!document.all.CertX) { document.getElementById(\"ECMsg\").innerText=\"您尚未安装CA数字证书驱动控件，请首先安装CA数字证书驱动控件\"; }");
                EpClientJS.AppendLine(" if (!document.all.CertX_NS) {");
                EpClientJS.AppendLine(" document.writeln(\"<object id=\\\"CertX_NS\\\" name=\\\"CertX_NS\\\" type=\\\"application/HWCAVBWebEnroll-plugin-version-5\\\" width=\\0\\ height=\\0\\></object>\"); }");
                EpClientJS.AppendLine(" if (!document.all.CertX_NS) { document.getElementById(\"ECMsg\").innerText=\"您尚未安装CA数字证书驱动控件，请首先安装CA数字证书驱动控件\"; }");
                EpClientJS.AppendLine(" if(!document.all.CertCtlX) {");
                EpClientJS.AppendLine(" document.writeln(\"<object id=\\\"CertCtlX\\\" classid=\\\"CLSID:B4AFA94E-D2DD-4313-AAEC-E9579C767E70\\\" width=\\0\\ height=\\0\\></object>\"); }");
                EpClientJS.AppendLine(" if (!document.all.CertCtlX) { document.getElementById(\"ECMsg\").innerText=\"您尚未安装CA证书操作控件，请首先安装证书操作控件\"; }");
                EpClientJS.AppendLine(" if (!document.all.CertCtlX_NS) {" + ieVer + "" + ieVer + "");
                EpClientJS.AppendLine(" document.writeln(\"<object id=\\\"CertCtlX_NS\\\" name=\\\"CertCtlX_NS\\\" type=\\\"application/HWCAVBWebEnroll-plugin-version-5\\\" width=\\0\\ height=\\0\\></object>\"); }");
                EpClientJS.AppendLine(" if (!document.all.CertCtlX_NS) { document.getElementById(\"ECMsg\").innerText=\"您尚未安装CA证书操作控件，请首先安装证书操作控件\"; }");
                EpClientJS.AppendLine("");
                EpClientJS.AppendLine("");
                EpClientJS.AppendLine("");
                EpClientJS.AppendLine("");
                EpClientJS.AppendLine("");
                EpClientJS.AppendLine("");
            }

            return EpClientJS;
        }

        /// <summary>
        /// Static markup declaring only the two classid-based controls; the _NS plugin tags that
        /// EpClientJS may add are not part of it.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder EpClientObj = new StringBuilder();

            EpClientObj.AppendLine("<object id=\"CertX\" classid=\"CLSID:4B0C2D95-296A-49F9-9119-629343AC7B44\" width=\"0px\" height=\"0px\"></object>");
            EpClientObj.AppendLine("<object id=\"CertCtlX\" classid=\"CLSID:B4AFA94E-D2DD-4313-AAEC-E9579C767E70\" width=\"0px\" height=\"0px\"></object>");

            return EpClientObj;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return "1";
        }

        /// <summary>
        /// Returns 1 when AxLoginKey yields the text "1", 0 for any other result, and 2 when
        /// something throws, so callers can tell a rejected PIN from an error.
        /// </summary>
        public override int CheckUserPin(string strPIN)
        {
            AxSZCAPKIALib.AxSZCAPKIA axSZCAPKIA2 = null;
            try
            {
                axSZCAPKIA2 = new AxSZCAPKIALib.AxSZCAPKIA();
                ((System.ComponentModel.ISupportInitialize)(axSZCAPKIA2)).BeginInit();
                // The control is added to a throwaway Form between BeginInit and EndInit,
                // following the standard hosting steps, before any of its methods are called.
                Form fmTemp = new Form();
                fmTemp.Controls.Add(axSZCAPKIA2);
                ((System.ComponentModel.ISupportInitialize)(axSZCAPKIA2)).EndInit();
                axSZCAPKIA2.AxInit();

                // The CSP is selected before login, so the PIN is checked against that provider's
                // key.
                axSZCAPKIA2.AxSetCSP("HWUCM CSP");
                object retv = axSZCAPKIA2.AxLoginKey(strPIN);
                // The result is compared as text, so both a string "1" and a boxed integer 1 count
                // as success.
                if (retv.ToString().Equals("1"))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "周口的验证PIN码CheckUserPin失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace);
                return 2;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Uses a new control instance set to the same CSP as CheckUserPin, independent of CAInit;
        /// any exception is logged and gives "".
        /// </summary>
        public override string GetDeviceNum()//获取序列号
        {
            AxSZCAPKIALib.AxSZCAPKIA axSZCAPKIA2 = null;
            try
            {
                axSZCAPKIA2 = new AxSZCAPKIALib.AxSZCAPKIA();
                ((System.ComponentModel.ISupportInitialize)(axSZCAPKIA2)).BeginInit();
                Form fmTemp = new Form();
                fmTemp.Controls.Add(axSZCAPKIA2);
                ((System.ComponentModel.ISupportInitialize)(axSZCAPKIA2)).EndInit();

                axSZCAPKIA2.AxSetCSP("HWUCM CSP");
                return axSZCAPKIA2.AxGetKeySeriesNumber();
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "获取周口的设备号GetDeviceNum失败" + ex.Message + Environment.NewLine + "当前错误堆栈:" + ex.StackTrace);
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

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns a new dictionary with three fixed entries on each call, so callers may modify it
        /// without affecting later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                { "key1", "value1" },
                { "key2", "value2" },
                { "key3", "value3" }
            };
        }
    }
}
