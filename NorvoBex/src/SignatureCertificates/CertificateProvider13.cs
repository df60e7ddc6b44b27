/*
 * Implements a CommonCA certificate provider on top of a hardware-key certificate library. CAInit
 * creates the shared certificate collection. CertInit loads both the signing certificate
 * (Cellcert) and the second certificate (Cellcert_E), which is used for enveloping. The getters
 * reload the signing certificate on demand when none is held. Signing and decryption first settle
 * a PIN in the shared mPassWord field and check it against the collection; when a license file
 * sits next to the executable, that PIN can be pre-filled from a registry value decrypted with the
 * key's device number. Verification builds a certificate from Base64 text and checks a PKCS#1
 * signature. The class also emits browser script and object tags, and reads the device serial
 * through a hosted ActiveX control.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using CertificateLib;
using System.IO;
using System.Text.RegularExpressions;
using System.Configuration;
using NorvoBex;
using System.Web;
using System.Management;
using Microsoft.Win32;
using System.Security.Cryptography;
using CaContracts;
using PinDialogs;

namespace SignatureCertificates
{
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Created by CAInit, cleared by CAClose and recreated by the verify methods when null; the
        /// load methods, PIN checks and GetEncryptSK assume it is already set.
        /// </summary>
        CertificateCollectionXClass CertColl = null;
        /// <summary>
        /// Signing certificate chosen by LoadSigningCert; each getter reloads it when it is null.
        /// </summary>
        CertificateXClass Cellcert = null;
        /// <summary>
        /// Certificate chosen by Local_SelectCert_E; GetEncryptSK seals with it and GetDecryptSK
        /// opens with it.
        /// </summary>
        CertificateXClass Cellcert_E = null;
        /// <summary>
        /// PIN shared between GetLicensedPin, SignData, PromptForPin and GetDecryptSK; an empty
        /// string means no usable PIN, and callers then return "".
        /// </summary>
        private string mPassWord = "";
        /// <summary>
        /// GetProgID returns this same array instance on every call, so a caller that writes into
        /// it changes it for every later caller.
        /// </summary>
        private string[] progIDnames = new string[] { "", "" };

        /// <summary>
        /// Name of the subkey under HKEY_CURRENT_USER that holds the encrypted PIN values read by
        /// DecryptRegistryPin.
        /// </summary>
        public static string RegistryPath = "jgkKi9Mj6Y";
        public static String DecryptRegistryPin(String pin)
        {
            // Reads the value named by the device number, then 3DES-decrypts it with an
            // 8-character key derived from that same number. Every failure, including a missing
            // key or value, ends as "".
            try
            {
                //读取注册表的加密串
                String alvorioPin = ReadRegistryValue(Registry.CurrentUser, RegistryPath, pin);

                //二次解密
                if (alvorioPin != "")
                {
                    // The key is the number padded with '0' and cut to 8 characters: "12345" gives
                    // "12345000", and "ABCDEFGHIJ" gives "ABCDEFGH". A null pin would throw here
                    // and be caught as "".
                    return ComFunction.Decrypt3DES(alvorioPin, pin.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static String ReadRegistryValue(RegistryKey root, String path, String key)
        {
            String registryValue = "";
            // The subkey is opened writable, so a permission failure throws from here rather than
            // inside the try below; DecryptRegistryPin's catch handles it.
            RegistryKey regkey = root.OpenSubKey(path, true);
            if (regkey != null)
            {
                try
                {
                    // GetValue returns null for a missing value, so ToString throws; the empty
                    // catch then leaves the "" default.
                    registryValue = regkey.GetValue(key).ToString();

                }
                catch (Exception)
                {

                }
            }
            return registryValue;
        }

        public override int CAType()
        {
            return 213;
        }

        /// <summary>
        /// The flag is not read. Returns 1 once the collection exists and 0 if constructing it
        /// throws.
        /// </summary>
        public override int CAInit(int flag)
        {
            try
            {
                CertColl = new CertificateCollectionXClass();
                return 1;
            }
            catch (System.Exception e)
            {
                ShowLog("CAInit异常" + e.Message + Environment.NewLine + "堆栈" + e.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return progIDnames;
        }

        /// <summary>
        /// After this, CertColl is null, so LoadSigningCert and Local_SelectCert_E fail into their
        /// catch blocks and return false until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            CertColl = null;
            Cellcert = null;
            Cellcert_E = null;
            mPassWord = "";
        }

        /// <summary>
        /// Returns true once Cellcert is set. A load count of 1 takes that certificate directly,
        /// and a higher count shows the library's selection dialog.
        /// </summary>
        public bool LoadSigningCert()
        {
            try
            {
                // The first attempt uses crypto interface 2 with quiet mode and the key-usage
                // filter 32.
                CertColl.CryptoInterface = 2;
                CertColl.ProviderModuleName = "ePToken_CS1.dll";
                CertColl.Quiet = 1;
                CertColl.CF_KeyUsage = 32;
                short res = CertColl.Load();
                // A zero count retries with interface 1 and the same filter; T_SignInfo reports
                // these same fallback settings.
                if (res == 0)
                {
                    CertColl.CryptoInterface = 1;
                    CertColl.ProviderModuleName = "ePToken_CS1.dll";
                    CertColl.Quiet = 1;
                    CertColl.CF_KeyUsage = 32;
                    res = CertColl.Load();
                }

                if (res == 0)
                {
                    return false;
                }
                else if (res == 1)
                {
                    Cellcert = (CertificateXClass)CertColl.GetAt(0);
                    return true;
                }
                else
                {
                    // With more than one match the user picks. Whatever the dialog returns is
                    // stored, and true is returned without a null check.
                    Cellcert = (CertificateXClass)CertColl.SelectCertificateDialog();
                    return true;
                }
            }
            catch (System.Exception e)
            {
                ShowLog("Local_SelectCert异常" + e.Message + Environment.NewLine + "堆栈" + e.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// Mirrors LoadSigningCert but uses key-usage filter 16 and stores its result in
        /// Cellcert_E. Note that both methods reuse and reconfigure the one CertColl.
        /// </summary>
        public bool Local_SelectCert_E()
        {
            try
            {
                CertColl.CryptoInterface = 2;
                CertColl.ProviderModuleName = "ePToken_CS1.dll";
                CertColl.Quiet = 1;
                CertColl.CF_KeyUsage = 16;
                int i = CertColl.Load();
                if (i == 0)
                {
                    CertColl.CryptoInterface = 1;
                    CertColl.ProviderModuleName = "ePToken_CS1.dll";
                    CertColl.Quiet = 1;
                    CertColl.CF_KeyUsage = 16;
                    i = CertColl.Load();
                }
                if (i == 0)
                {
                    return false;
                }
                else if (i == 1)
                {
                    Cellcert_E = (CertificateXClass)CertColl.GetAt(0);
                    return true;
                }
                else
                {
                    Cellcert_E = (CertificateXClass)CertColl.SelectCertificateDialog();
                    return true;
                }

            }
            catch (Exception ex)
            {
                ShowLog("Local_SelectCert异常" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// iFlag, loginCode and loginPass are not read. Returns 1 only when both certificates load;
        /// the second load is skipped if the first fails.
        /// </summary>
        public override int CertInit(int iFlag, string loginCode, string loginPass)
        {
            try
            {
                if (LoadSigningCert() && Local_SelectCert_E())
                {
                    return 1;

                }
                else
                {
                    return 0;
                }
            }
            catch (System.Exception e)
            {
                ShowLog("CertInit异常" + e.Message + Environment.NewLine + "堆栈" + e.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // A failed reload leaves Cellcert null, so the property access below throws and
                // the catch returns "". The other getters follow the same pattern.
                if (this.Cellcert == null)
                {
                    LoadSigningCert();
                }

                return this.Cellcert.SerialNumber;
            }
            catch (System.Exception e)
            {
                ShowLog("GetCertSN异常" + e.Message + Environment.NewLine + "堆栈" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (this.Cellcert == null)
                {
                    LoadSigningCert();
                }
                String content = Cellcert.FriendlyName;

                // Group 1 keeps the text before the last one or two word characters. Because .* is
                // greedy, "Acme01" matches as "Acme0" plus "1", giving "Acme0". Text with no word
                // character does not match, and is returned unchanged.
                Regex reg = new Regex(@"(.*)?\w{1,2}", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                MatchCollection matches = reg.Matches(content);
                // 去掉前面  
                if (matches.Count > 0)
                {
                    content = matches[0].Groups[1].Value;
                }
                return content;
            }
            catch (System.Exception e)
            {
                ShowLog("GetCertUnitName异常" + e.Message + Environment.NewLine + "堆栈" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (this.Cellcert == null)
                {
                    LoadSigningCert();
                }

                return this.Cellcert.NotAfterSystemTime;
            }
            catch (System.Exception e)
            {
                ShowLog("GetCertValidDate异常" + e.Message + Environment.NewLine + "堆栈" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string loginCode)
        {
            try
            {
                if (this.Cellcert == null)
                {
                    LoadSigningCert();
                }

                // Returns the certificate's Issuer, as the code is written.
                return this.Cellcert.Issuer;
            }
            catch (System.Exception e)
            {
                ShowLog("GetCertDN异常" + e.Message + Environment.NewLine + "堆栈" + e.StackTrace);
                return "";
            }
        }
        public override string GetCertSubject()
        {
            try
            {
                if (this.Cellcert == null)
                {
                    LoadSigningCert();
                }

                // Returns the certificate's OrganizationCode, as the code is written.
                return this.Cellcert.OrganizationCode;
            }
            catch (System.Exception e)
            {
                ShowLog("GetCertSubject异常" + e.Message + Environment.NewLine + "堆栈" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (this.Cellcert == null)
                {
                    LoadSigningCert();
                }

                return this.Cellcert.Content;
            }
            catch (System.Exception e)
            {
                ShowLog("GetCertConext异常" + e.Message + Environment.NewLine + "堆栈" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Leaves mPassWord untouched and returns "" when xs.lic is absent from the startup folder.
        /// Otherwise the registry-decrypted PIN, possibly "", replaces it.
        /// </summary>
        public string GetLicensedPin()
        {
            string DeviceNum = GetDeviceNum();
            string varpath2 = "";
            if (File.Exists(Application.StartupPath + "/xs.lic"))
            {
                varpath2 = DecryptRegistryPin(DeviceNum);
                mPassWord = varpath2;
 
            }
            return varpath2;
        }

        /// <summary>
        /// Ends with mPassWord holding either a PIN that CheckPassWord accepted (result "0") or "".
        /// A cached PIN that passes the check skips the dialog entirely.
        /// </summary>
        public void PromptForPin()
        {

            String strPass = "";
            if (mPassWord != "" && mPassWord != null)
            {
                // CheckPassWord is called by late binding, and its result is compared as text; any
                // value other than "0" counts as a rejected PIN.
                if (CertColl.GetType().InvokeMember("CheckPassWord", BindingFlags.InvokeMethod, null, CertColl, new object[] { mPassWord }).ToString() != "0")
                {
                    PinDialog pinform = new PinDialog();
                    pinform.ShowDialog();
                    strPass = pinform.getStr();
                    // An exit value of "0" from the dialog clears the PIN here. The typed string
                    // is still checked below and decides the final value.
                    if (pinform.exit == "0")
                    {
                        mPassWord = "";
                    }
                    if (strPass == "")
                    {
                        mPassWord = "";
                        MessageBox.Show("密码不能为空，请输入密码！");
                    }
                    if (CertColl.GetType().InvokeMember("CheckPassWord", BindingFlags.InvokeMethod, null, CertColl, new object[] { strPass }).ToString() == "0")
                    {
                        mPassWord = strPass;
                    }
                    else
                    {
                        mPassWord = "";
                        MessageBox.Show("密码错误，请重新签名！");
                    }
                }
            }
            else
            {
                // With no cached PIN, the user is always asked, and the same checks follow.
                PinDialog pinform = new PinDialog();
                pinform.ShowDialog();
                strPass = pinform.getStr();
                if (pinform.exit == "0")
                {
                    mPassWord = "";
                }
                if (strPass == "")
                {
                    mPassWord = "";
                    MessageBox.Show("密码不能为空，请输入密码！");
                }
                if (CertColl.GetType().InvokeMember("CheckPassWord", BindingFlags.InvokeMethod, null, CertColl, new object[] { strPass }).ToString() == "0")
                {
                    mPassWord = strPass;
                }
                else
                {
                    mPassWord = "";
                    MessageBox.Show("密码错误，请重新签名！");
                }
            }

        }

        /// <summary>
        /// mylen is not read. Produces a PKCS#1 signature string from the signing certificate, or
        /// "" when no PIN survives or any step throws.
        /// </summary>
        public override string SignData(string strText, short mylen)
        {
            String msg = "SignData异常";
            try
            {
                // When the license file exists, the registry PIN found for the licensed device
                // number is cached, so PromptForPin can accept it without a dialog.
                if (File.Exists(Application.StartupPath + "/xs.lic"))
            {
                // GetDeviceNumWithLic rethrows its errors, so a failure there ends in this
                // method's catch and returns "".
                string DeviceNum1 = GetDeviceNumWithLic("abcd");
                string varpath2 = "";
                varpath2 = DecryptRegistryPin(DeviceNum1);
                mPassWord = varpath2;
            }

                PromptForPin();
                if (mPassWord == "")
                {
                    return "";
                }
                else
                {
                    // The signing certificate is reloaded on each call, so a multi-certificate key
                    // shows the selection dialog again.
                    LoadSigningCert();
                    Cellcert.UserPIN = mPassWord;

                    //签名的单位和个人一样，只有key有区别，单位为PFX证书，个人为USBKEY
                    return Cellcert.PKCS1String(strText);
                }
            }
            catch (System.Exception e)
            {
                // The log line includes the full text that was to be signed.
                ShowLog(msg + e.Message + Environment.NewLine + "堆栈" + e.StackTrace + "signStr=" + strText);
                return "";
            }
        }

        /// <summary>
        /// hash, pin, tag and pcks1sign are not read. The certificate is built from the text
        /// argument, and PKCS1Verify gets Signstr then certStr. Returns "true" when the result
        /// prints as "0" and "0" otherwise, including on any exception.
        /// </summary>
        public override string DataVerify(string certStr, string text, string Signstr, short hash, string pin, short tag, short pcks1sign)
        {
            try
            {
                if (CertColl == null)
                {
                    CertColl = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCert = (CertificateXClass)CertColl.CreateCertificateBase64(text);
                if (verifyCert.PKCS1Verify(Signstr, certStr).ToString() == "0")
                {
                    return "true";
                }
                else
                {
                    return "0";
                }
            }
            catch (System.Exception e)
            {
                ShowLog("DataVerify异常" + e.Message + Environment.NewLine + "堆栈" + e.StackTrace + "\r"+"certStr=" + certStr + "\r" + "text=" + text + "\r"+"Signstr=" + Signstr);
                return "0";
            }
        }
    

    /// <summary>
    /// Follows the same steps as DataVerify but maps the result the other way. A verify result of
    /// "0" returns "0", any other result returns "true", and an exception also returns "true" after
    /// being logged at error level.
    /// </summary>
    public override string DataVerifyOnServer(string certstr, string text, string Signstr)
    {
        try
        {
            if (CertColl == null)
            {
                CertColl = new CertificateCollectionXClass();
            }
            CertificateXClass verifyCert = (CertificateXClass)CertColl.CreateCertificateBase64(text);
            if (verifyCert.PKCS1Verify(Signstr, certstr).ToString() == "0")
            {
                return "0";
            }
            else
            {
                return "true";
            }
        }
        catch (Exception ex)
        {
            WriteLog(CABase.LogLevel.Error, "[CaShandong]DataVerifyOnServer异常" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return "true";
        }
    }



        /// <summary>
        /// Lazily selects the enveloping certificate and returns its Content. A failed selection
        /// leaves the field null, and the catch then returns "".
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (this.Cellcert_E == null)
                {
                    Local_SelectCert_E();
                }

                return this.Cellcert_E.Content;
            }
            catch (System.Exception e)
            {
                ShowLog("GetCertEncrypt异常" + e.Message + Environment.NewLine + "堆栈" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The certificate comes from a file when crtFilePath exists, and from the key otherwise.
        /// Both paths need CertColl from CAInit; without it the exception path returns "".
        /// </summary>
        public override string GetEncryptSK(string strText, string crtFilePath)
        {
            String msg = "GetEncryptSK异常：";
            String strResult = "";

            if (File.Exists(crtFilePath))
            {
                try
                {
                    ShowLog("加密证书方式:cer");
                    // Strips the PEM header, footer and line breaks so that only the Base64 body
                    // reaches CreateCertificateBase64.
                    String strCert = File.ReadAllText(crtFilePath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "");
                    strCert = strCert.Replace("\r", "");
                    strCert = strCert.Replace("\n", "");
                    CertificateXClass fileCert = (CertificateXClass)CertColl.CreateCertificateBase64(strCert);
                    strResult = fileCert.EnvSeal(strText);
                }
                catch (Exception ex)
                {
                    ShowLog(msg + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("加密证书方式:水晶头");
                    // The result of the selection is ignored. If Cellcert_E ends up null, EnvSeal
                    // throws and the method returns "".
                    Local_SelectCert_E();
                    strResult = Cellcert_E.EnvSeal(strText);
                }
                catch (Exception ex)
                {
                    ShowLog(msg + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                    return "";
                }
            }
            return strResult;
        }



        //服务端专用
        public override string GetDecryptSK(String strText)
        {
            try
            {
                // A PIN must pass PromptForPin before the envelope is opened; an empty PIN returns
                // "" without touching the key.
                PromptForPin(); //输入加密密码 
                if (mPassWord == "")
                {
                    return "";
                }
                else
                {
                    Local_SelectCert_E();
                    Cellcert_E.UserPIN = mPassWord;
                    String r = Cellcert_E.EnvOpen(strText);
                     // EnvOpen's output is treated as Base64 and decoded as UTF-8. Output that is
                     // not valid Base64 throws, and the method returns "".
                     byte[] outputb = Convert.FromBase64String(r);
                  
                    String orgStr = Encoding.UTF8.GetString(outputb);
                    return orgStr;
                }
            }
            catch (Exception ex)
            {
                ShowLog("GetDecryptSK异常" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns browser script whose functions call the page's signing functions (CertInit,
        /// SignData, GetCertSN and others) and fill named fields of the form "myform".
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strview = new StringBuilder();
          
            string objId = ConfigurationManager.AppSettings["jsrefresh"];
            if (String.IsNullOrEmpty(objId))
            {
                objId = "abcd";
            }
            string URL = "";

            // HttpContext.Current is null outside a web request, so URL stays "" in that case.
            if (HttpContext.Current != null)
            {
                URL = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/NorvoBex/LoadTimes/" + DateTime.Now.Millisecond.ToString() + "/time.htm";

            }
            
            strview.AppendLine("<script language=\"javascript\">");
            strview.AppendLine("function downloadCert()");
            strview.AppendLine("{");
            strview.AppendLine("var host=window.location.href;");
            strview.AppendLine("window.open(\"http://portal.cnca.net/portal/certdownload.jsp?date=2008-5-5?src=\"+host);");
            strview.AppendLine("}");

            // On load, three hidden fields are filled from page functions and the form is
            // submitted straight away.
            strview.AppendLine("function PageOnLoad()");
            strview.AppendLine("{");
            strview.AppendLine("	document.getElementById(\"txt_guid\").value=GetAxdName();");
            strview.AppendLine("	document.getElementById(\"txt_base64\").value=InitCert();");
            strview.AppendLine("	document.getElementById(\"txt_hidd\").value=GetGUID();");
            strview.AppendLine("	document.myform.submit();");
            strview.AppendLine("}");

            strview.AppendLine("function ExitForm()");
            strview.AppendLine("{");
            strview.AppendLine("	if(ClearCert()==0)");
            strview.AppendLine("	{");
            strview.AppendLine("		alert(\"退出出错！\");");
            strview.AppendLine("	}");
            strview.AppendLine("}");

            strview.AppendLine("function PageOnUnLoad()");
            strview.AppendLine("{");
            strview.AppendLine("	document.myform.txt_base64.value =\"\";");
            strview.AppendLine("	document.myform.txt_signstr.value =\"\";");
            strview.AppendLine("}");

            // Copies the element values of the first "myform" form into str. It returns "true"
            // when element 0 or 1 is empty, which is the first-load case; every other path sets
            // "false".
            strview.AppendLine("	function VerifyCert()");
            strview.AppendLine("{");
            strview.AppendLine("	var str = new Array(256);");
            strview.AppendLine("	var str_null = new Array(256);");
            strview.AppendLine("	str_null[0]=\"\";");
            strview.AppendLine("	str_null[1]=\"\";");
            strview.AppendLine("	str_null[2]=\"\";");
            strview.AppendLine("	str_null[3]=\"\";");
            strview.AppendLine("	str_null[4]=\"\";");
            strview.AppendLine("	str_null[5]=\"\";");
            strview.AppendLine("	str_null[6]=\"\";");
            strview.AppendLine("	EpassObj = document.getElementsByName(\"myform\");");
            strview.AppendLine("	for(var i = 0;i<EpassObj.length;i++)");
            strview.AppendLine("	{");
            strview.AppendLine("		str[i] = EpassObj[0].elements[i].value;");
            strview.AppendLine("	}");
            strview.AppendLine("	//alert(\"GetCertChange()\"+GetCertChange());");
            strview.AppendLine("	//alert(\"GetCertLoadTime()\"+GetCertLoadTime());");
            strview.AppendLine("if((str[0]==str_null[0])||(str[1]==str_null[1]))");
            strview.AppendLine("	return \"true\";");  //客户端第一次加载时，不需要验证数字签名和数字证书。直接返回。
            strview.AppendLine("if(GetCertChange()==GetCertLoadTime())");
            strview.AppendLine("{");
            strview.AppendLine("  sReturnStr=\"false\";");
            strview.AppendLine("}");
            strview.AppendLine("else");
            strview.AppendLine("{");
            strview.AppendLine("	");
            strview.AppendLine("	if( str[2]==str[HIDD_GUID_POSTION] )");
            strview.AppendLine("	{");
            strview.AppendLine("		sReturnStr=\"false\";");
            strview.AppendLine("	}");
            strview.AppendLine("	else");
            strview.AppendLine("	{");
            strview.AppendLine("		sReturnStr=\"false\";");
            strview.AppendLine("	}");
            strview.AppendLine("}");
            strview.AppendLine("return sReturnStr;");  //0为错误信息 1为登陆用户名 2为GUID
            strview.AppendLine("}");

            // Runs only when CertInit(4) succeeds and returns " " otherwise. It signs a fixed
            // plain string, fills the verification, certificate and envelope fields, and writes a
            // GUID into the form's last element.
            strview.AppendLine("function UsernameSignature()");
            strview.AppendLine("{");
            strview.AppendLine("var sReturnStr=\"\";");
            strview.AppendLine("var GUIDStr=\"\";");
            strview.AppendLine("var szSignatureString=\"\";");
            strview.AppendLine("var szPlainString=\"3717b507c57fde8b3c24f4719ec648c2ab64e5fc80f038aedc0f6a6e44f40049\";");
            strview.AppendLine("var hash=0;");
            strview.AppendLine("var pin=\"\";");
            strview.AppendLine("var tag=0;");
            strview.AppendLine("var loginCode=\"\"; ");
            strview.AppendLine("var i=0;");
            strview.AppendLine("var iflag = 4;");
            strview.AppendLine("if(CertInit(iflag)!=0)");

            strview.AppendLine("{");
            strview.AppendLine("	szSignatureString=SignData(szPlainString,hash,pin,tag);");
            strview.AppendLine("");
            // An empty txt_userId falls back to the certificate serial number as the login code;
            // an empty result then stops the function with an error message.
            strview.AppendLine("	if(document.myform.txt_userId.value==\"\"){");
            strview.AppendLine("		loginCode=GetCertSN();");
            strview.AppendLine("	}else{");
            strview.AppendLine("			loginCode=document.myform.txt_userId.value;");
            strview.AppendLine("	}");


            strview.AppendLine("	document.myform.txt_timestampserver.value=DataVerifyOnC(document.myform.txt_timestamp.value,0,alvorio.R2B9F6E35BD9AA641537A04D2FEBC560E15F2019());");
            strview.AppendLine("	document.myform.txt_SignSign.value=alvorio.A501A54B27D4EB71647252276C0DFA7D898018C1(document.myform.txt_yzstr.value+document.myform.txt_timestamp.value,hash,alvorio.R2B9F6E35BD9AA641537A04D2FEBC560E15F2019());");

            strview.AppendLine("	document.myform.txt_IsVerifyOnC.value=DataVerifyOnC(szPlainString,0,szSignatureString);");
            strview.AppendLine("	document.myform.txt_IsVerifyOnS.value=szSignatureString;");

            strview.AppendLine("	document.myform.txt_yzsigndataonc.value=alvorio.B8150A6DD(szPlainString,hash,alvorio.R2B9F6E35BD9AA641537A04D2FEBC560E15F2019());");

            strview.AppendLine("	document.myform.txt_dn.value=getCertDN();");
            strview.AppendLine("	document.myform.txt_sn.value=alvorio.X0F25C8DD80F46B7();");

            strview.AppendLine("	document.myform.txt_base64.value=alvorio.A2C3E6B84B69ACEF72B1C1D7216951B1();");
            strview.AppendLine("	document.myform.txt_signstr.value=szSignatureString;");
            strview.AppendLine("	//alert(szSignatureString);");

            strview.AppendLine("	document.myform.txt_yzstrSign.value=alvorio.A501A54B27D4EB71647252276C0DFA7D898018C1(document.myform.txt_yzstr.value,hash,pin,alvorio.R2B9F6E35BD9AA641537A04D2FEBC560E15F2019());");
            strview.AppendLine("	document.myform.txt_yzstrEnvelope.value=getEncryptSK(document.myform.txt_yzstr.value);");


            // tag is set to 0 above, so this empty-signature check runs only if that assignment
            // changes.
            strview.AppendLine("	if(tag==1)");
            strview.AppendLine("	{");
            strview.AppendLine("		if(szSignatureString==\"\" || szSignatureString==null)");
            strview.AppendLine("		{");
            strview.AppendLine("			sReturnStr=\"PIN码错误！\";");
            strview.AppendLine("			return sReturnStr;");
            strview.AppendLine("		}");
            strview.AppendLine("	}");
            strview.AppendLine("	if(loginCode==null || loginCode==\"\")");
            strview.AppendLine("	{");
            strview.AppendLine("		sReturnStr=\"获取用户标识出错！\";");
            strview.AppendLine("		return sReturnStr;");
            strview.AppendLine("	}");
            strview.AppendLine("	GUIDStr=GetGUID();");
            strview.AppendLine("	i=document.myform.elements.length-1;");
            strview.AppendLine("	document.myform.elements[i].value=GUIDStr;");
            strview.AppendLine("	return \"true\";");
            strview.AppendLine("}");
            strview.AppendLine("else");
            strview.AppendLine("{");
            strview.AppendLine("	sReturnStr=\" \";");
            strview.AppendLine("	return sReturnStr;");
            strview.AppendLine("}}");
            strview.AppendLine("</script>");

            return strview;
        }

        /// <summary>
        /// Emits two zero-size object tags by class id; the generated script reaches the key
        /// through objects on the page.
        /// </summary>
        public override StringBuilder EpClientObj()
        {

            StringBuilder strview = new StringBuilder();
            strview.AppendLine("<object id=\"iCAManager\" classid=\"clsid:EF601CF6-DE50-4874-A258-48A7COCB49D0\" width=0  height=0 hspace=0 vspace=0 align=\"center\" codebase=\"\"></object>");
            strview.AppendLine("<object id=\"ProcessObjCA\" classid=\"clsid:9A598450-E142-4E54-B21D-AC9C333B5EAF\" width=0  height=0 hspace=0 vspace=0 align=\"center\" codebase=\"\"> </object>");

            return strview;

        }

        public override StringBuilder EpClientJS4JS()
        {
        return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns a constant type code "1" for this provider.
        /// </summary>
        public override string ZhengShuType()
        {
            return "1";
        }
        //设备号(取USBKey号)
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen ocx = new AxOCXTOCHENLib.AxOcxToChen();
            ((System.ComponentModel.ISupportInitialize)(ocx)).BeginInit();
            // The ActiveX control is placed on a form that is never shown, and BeginInit/EndInit
            // bracket that step so the control is initialized before ReadSerial is called.
            Form fm = new Form();
            fm.Controls.Add(ocx);
            ((System.ComponentModel.ISupportInitialize)(ocx)).EndInit();
            try
            {
                string tmpStr = "";
                tmpStr = ocx.ReadSerial(4);
                ocx.Dispose();
                if (!String.IsNullOrEmpty(tmpStr))
                {
                    return tmpStr;
                }
                else
                {
                        return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("GetDeviceNum异常" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return "";
            }
            finally
            {
                ocx = null;
            }
        }
         //设备号(取USBKey号) - (增加授权文件)
        public override string GetDeviceNumWithLic(string strLic)
        {
            AxOCXTOCHENLib.AxOcxToChen ocx = null;
            try
            {
                ocx = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(ocx)).BeginInit();
                Form fm = new Form();
                fm.Controls.Add(ocx);
                ((System.ComponentModel.ISupportInitialize)(ocx)).EndInit();
                ocx.XSAddAboutLicense(strLic);
                string tmpStr = ocx.ReadSerial(4);
                ocx.Dispose();
                if (tmpStr == null)
                {
                    tmpStr = "";
                }
                return tmpStr;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GetDeviceNumWithLic异常" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                // Unlike GetDeviceNum, errors are logged and rethrown. SignData relies on its own
                // catch to turn them into "".
                throw ex;
            }
            finally
            {
            }
        }

        //检验证书密码	根据密码错误次数不同，所返回的错误代码会发生变化，帮助用户适时的维护证书
        public override int CheckUserPin(string pin)
        {
            //检验密码是否正确，只能检测USB_KEY是否正确。
            Object CertColl = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("3DA9E4A5-93A6-4035-9DD2-C10656461934")));
            // A separate COM object is created per call, and the local variable hides the field.
            // Failure to create it happens before this try and propagates to the caller.
            try
            {
                if (CertColl.GetType().InvokeMember("CheckPassWord", BindingFlags.InvokeMethod, null, CertColl, new object[] { pin }).ToString() == "0")
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("CheckUserPin异常" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return 2;
            }
            finally
            {
                CertColl = null;
            }
        }
        //需要对根证书进行验证
        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// The body cannot throw, so the result is always "true".
        /// </summary>
        public override string CheckCert()
        {

            try
            {
                return "true";
            }
            catch (Exception)
            {
                return "0";
            }
        }


        /// <summary>
        /// Mirrors the fallback load settings used in LoadSigningCert (interface 1, quiet mode,
        /// same provider module); the key-usage filter is not included.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["CryptoInterface"] = "1";
            dic["ProviderModuleName"] = "ePToken_CS1.dll";
            dic["Quiet"] = "1";
            return dic;
        }
    }
}
