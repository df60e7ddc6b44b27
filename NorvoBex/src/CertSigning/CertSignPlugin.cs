/*
 * Connects a smart-card certificate library (KeyManager, KeyStore, Cert, EFile, GateOper) to the
 * CommonCA plugin contract, so the host can read certificate fields, sign data, build and open
 * encrypted envelopes, verify signatures on a server, and emit browser script. The fields
 * mKeyManager, mKeyStore and mCert are shared: most getters first re-enumerate the key stores and
 * rerun SelectSigningCert or SelectEncryptionCert so that mCert holds the right certificate before
 * they read a property. Signing and decryption get a PIN through GetUserPin, which tries an
 * encrypted registry value keyed by device number and then a dialog. The PIN stays cached in
 * m_strSN until CAClose clears it.
 */
using CaPluginBase = NorvoBex.CommonCA;
using NorvoBex;
using JHKeyLib;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using System.Web;
using System.Windows.Forms;
using ThoughtWorks.QRCode.Codec;

namespace CertSigning
{
    /// <summary>
    /// Most overrides catch their own exceptions and log them, so callers see 0, an empty string or
    /// "ERROR" instead of an exception; EpClientJS and the static helpers do not catch.
    /// </summary>
    class CertSignPlugin : NorvoBex.CommonCA
    {
        #region "实现"

        /// <summary>
        /// Two entries, both empty; GetProgID hands out this array itself, so a caller that writes
        /// into it changes what later calls return.
        /// </summary>
        private string[] m_strProgID = new string[] { "", "" };

        //CryptLib
        private string m_strSN = "";
        /// <summary>
        /// Shared by the selection methods and the getters; CAClose sets this, mKeyStore and mCert
        /// to null and nothing in the class creates them again.
        /// </summary>
        private KeyManager mKeyManager = new KeyManager();
        /// <summary>
        /// Filled by InitKeyStoreByIndex or InitKeyStore for the chosen certificate; SignData and
        /// GetDecryptSK set the PIN on it before they use it.
        /// </summary>
        private KeyStore mKeyStore = new KeyStore();
        /// <summary>
        /// Holds the certificate most recently loaded by a selection loop or dialog; each selection
        /// overwrites it, so its properties reflect whichever of signing or encryption selection
        /// ran last.
        /// </summary>
        private Cert mCert = new Cert();
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that ReadDecryptedPin searches; each value there is named
        /// by a device number and holds an encrypted PIN.
        /// </summary>
        public static string RegistryBasePath = "<REGISTRY_BASE_PATH>";

        public override int CAType()
        {
            return 173;
        }

        /// <summary>
        /// 获取CAApplet的ProgID数组，数组大小为2
        /// </summary>
        public override string[] GetProgID()
        {
            // Returns the shared field, not a copy.
            return m_strProgID;
        }

        /// <summary>
        /// 初始化设备
        /// </summary>
        /// <param name="deviceType">设备类型，读取config配置文件</param>
        /// <returns>初始化成功则返回1，失败则返回0</returns>
        public override int CAInit(int deviceType)
        {
            // deviceType is not read. Both selection methods catch and log their own exceptions,
            // so this returns 1 even when no certificate matched.
            try
            {
                // Signing runs first and encryption second; because both write mCert and
                // mKeyStore, after a successful init they hold the encryption selection, which is
                // what GetCerType then reports.
                SelectSigningCert();
                SelectEncryptionCert();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL CAInit ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭设备
        /// </summary>
        public override void CAClose()
        {
            // An empty cache makes the next GetUserPin call look the PIN up again.
            m_strSN = "";

            mKeyManager = null;
            mKeyStore = null;
            mCert = null;
        }

        /// <summary>
        /// 打开签名证书
        /// </summary>
        /// <param name="caType">CA类型</param>
        /// <param name="code">提示代码</param>
        /// <param name="msg">提示消息</param>
        /// <returns>成功返回1，失败返回0。</returns>
        public override int CertInit(int caType, string code, string msg)
        {
            try
            {
                // Nothing is opened here; each getter and CAInit select the certificate when they
                // need it.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL CertInit ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 初始化签名证书
        /// </summary>
        public void SelectSigningCert()
        {
            try
            {
                // With more than two certificates the user picks one in a dialog, and the second
                // argument is 1 here and 2 in SelectEncryptionCert, matching the CertUsage each
                // loop looks for. In the dialog branch only mCert is filled; mKeyStore keeps its
                // earlier state.
                int certCount = mKeyManager.GetCertCount();

                if (certCount > 2)
                {
                    mKeyManager.ShowCertsDlg(3, 1);
                    mKeyManager.GetSelectedCert(mCert);
                }
                else
                {
                    // Loads each certificate into mCert in turn and stops at the first with
                    // CertUsage 1, initialising mKeyStore for that index. Example: usages [2, 1]
                    // load index 0, then match index 1. If none matches, mCert keeps the last one
                    // examined; with zero certificates mCert is left as it was.
                    for (int i = 0; i < certCount; i++)
                    {
                        mCert.SetCert(mKeyManager.GetCert(i));

                        if (1 == mCert.CertUsage)
                        {
                            mKeyManager.InitKeyStoreByIndex(i, mKeyStore);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, so callers go on to read whatever mCert holds.
                WriteLog(LogLevel.ERROR, "SJJHALDLL InitSignCert ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// 初始化加密证书
        /// </summary>
        public void SelectEncryptionCert()
        {
            try
            {


                // Same rule as SelectSigningCert, but it looks for CertUsage 2 and passes 2 to the
                // dialog.
                int certCount = mKeyManager.GetCertCount();

                if (certCount > 2)
                {

                    mKeyManager.ShowCertsDlg(3, 2);
                    mKeyManager.GetSelectedCert(mCert);
                }
                else
                {
                    for (int i = 0; i < certCount; i++)
                    {
                        mCert.SetCert(mKeyManager.GetCert(i));

                        if (2 == mCert.CertUsage)
                        {
                            mKeyManager.InitKeyStoreByIndex(i, mKeyStore);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL InitSignCert ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                // Unlike the signing variant, this also shows the message to the user through
                // ShowLog.
                ShowLog(ex.Message);
            }
        }

        /// <summary>
        /// Re-enumerating before selecting lets a token inserted or swapped since the last call be
        /// picked up; the serial number comes from the signing certificate.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                mKeyManager.EnumKeyStore();

                SelectSigningCert();

                return mCert.CertSN;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL GetCertSN ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same enumerate-then-select sequence as GetCertSN, returning the common name of the
        /// signing certificate.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                mKeyManager.EnumKeyStore();

                SelectSigningCert();

                return mCert.CertCN;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL GetCertUnitName ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the certificate's not-after value as the library formats it.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                mKeyManager.EnumKeyStore();

                SelectSigningCert();

                return mCert.CertNotAfter;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL GetCertValidDate ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// strType is not read; the issuer subject of the signing certificate is returned for every
        /// value.
        /// </summary>
        public override string GetCertDN(string strType)
        {
            try
            {
                mKeyManager.EnumKeyStore();

                SelectSigningCert();

                return mCert.CertIssuerSubject;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL GetCertDN ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the encoded body of the signing certificate; GetCertEncrypt does the same for
        /// the encryption certificate.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                mKeyManager.EnumKeyStore();

                SelectSigningCert();

                return mCert.Body;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL GetCertConext ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Opens the subkey with write access even though it only reads. A missing subkey returns
        /// an empty string. A missing value makes GetValue return null, so ToString throws, the
        /// catch swallows it and the result is an empty string. An access error from OpenSubKey is
        /// not caught here; ReadDecryptedPin catches it.
        /// </summary>
        public static string ReadRegistryValue(RegistryKey baseRegistryKey, string strRootPath, string strKeyName)
        {
            string result = "";
            RegistryKey rk = baseRegistryKey.OpenSubKey(@strRootPath, true);
            if (rk != null)
            {
                try
                {
                    result = rk.GetValue(strKeyName).ToString();
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the cached PIN when one exists; otherwise it derives the device number, tries
        /// the registry and falls back to a prompt.
        /// </summary>
        public string GetUserPin()
        {
            try
            {

                if (m_strSN == "")
                {

                    //获取设备号  
                    string strDeviceNum = GetDeviceNum();

                    if (strDeviceNum == null)
                    {
                        return "";
                    }

                    //从注册表获取PIN
                    string strReturnValue = "";
                    // The registry lookup runs only when a file with this name sits next to the
                    // executable; without it the user is always prompted.
                    if (File.Exists(Application.StartupPath + @"\LYEUFHETL3FN7BHG5W.dll_od"))
                    {
                        strReturnValue = ReadDecryptedPin(strDeviceNum);
                        // A successfully decrypted value is cached at once, so the prompt below is
                        // skipped.
                        m_strSN = strReturnValue;
                    }
                    //未取到PIN则弹窗获取PIN
                    if (strReturnValue == "")
                    {
                        // The modal RegSn dialog supplies the PIN. Whatever GetReg returns is
                        // cached, and an empty result means the next call asks again.
                        RegSn rs = new RegSn();
                        rs.ShowDialog();
                        m_strSN = rs.GetReg();
                    }

                }

                return m_strSN;
            }
            catch (Exception ex)
            {
                // Any exception yields an empty PIN and leaves the cache as it was.
                return "";
            }
        }

        /// <summary>
        /// The registry value is named by the full device number. The 3DES key is the device number
        /// padded on the right with '0' to eight characters and cut to eight: "A1B2C" becomes
        /// "A1B2C000", and "0123456789AB" becomes "01234567".
        /// </summary>
        public static string ReadDecryptedPin(string strDeviceNum)
        {
            try
            {
                string resStr = ReadRegistryValue(Registry.CurrentUser, RegistryBasePath, strDeviceNum);
                if (resStr != "")
                {
                    return ComFunction.Decrypt3DES(resStr, strDeviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// 数字签名（成功返回签名值，错误返回空）
        /// </summary>
        /// <param name="strData">数据</param>
        /// <param name="iSignMethod">签名方式</param>
        /// <returns></returns>
        public override string SignData(string strData, short iSignMethod)
        {
            try
            {
                // Enumerate, select the signing certificate, then set the PIN. mKeyStore must be
                // initialised for the signing key before SetWorkPin and SignWithOpt touch it.
                mKeyManager.EnumKeyStore();

                SelectSigningCert();

                // GetUserPin returns the cached PIN when it has one, so the registry and the
                // dialog are consulted only until a non-empty PIN is cached.
                m_strSN = GetUserPin();

                mKeyStore.SetWorkPin(m_strSN);

                // iSignMethod is not read; the library is always called with option 0 and an empty
                // extra argument, and the signature is then read back with GetSignData.
                mKeyStore.SignWithOpt(strData, 0, "");

                return mKeyStore.GetSignData();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL SignByBody ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace + "strData:" + strData);
                return "";
            }
        }

        /// <summary>
        /// 本地验签
        /// </summary>
        /// <param name="strData">原文</param>
        /// <param name="strCert">证书</param>
        /// <param name="strP7Data"></param>
        /// <param name="iSignMethod"></param>
        /// <param name="strReturnData"></param>
        /// <param name="iDigestAlgId"></param>
        /// <param name="iSignAlgId"></param>
        /// <returns></returns>
        public override string DataVerify(string strData, string strCert, string strP7Data, short iSignMethod, string strReturnData, short iDigestAlgId, short iSignAlgId)
        {
            try
            {
                // Returns "ERROR" for every input; the browser script emitted by EpClientJS
                // defines its own DataVerify for checking in the page.
                return "ERROR";
            }
            catch
            {
                return "ERROR";
            }
        }

        /// <summary>
        /// 服务器验签
        /// </summary>
        /// <param name="strData">原文</param>
        /// <param name="strCert">base64编码的证书</param>
        /// <param name="strSign">签名值（148字节证书）</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string strData, string strCert, string strSign)
        {
            try
            {
                // This local KeyManager hides the field for the rest of the method, so the shared
                // selection state is not touched here.
                KeyManager mKeyManager = new KeyManager();
                mKeyManager.EnumKeyStore();

                string serUrl = "";
                // The verification server address comes from the HebcaServerURL appSetting when it
                // is present; otherwise a built-in default is used.
                if (System.Configuration.ConfigurationManager.AppSettings["HebcaServerURL"] != null)
                {
                    serUrl = System.Configuration.ConfigurationManager.AppSettings["HebcaServerURL"];
                }
                else
                {
                    serUrl = "http://verify-server.example:9090/hebca/";
                }

                #region "★★★★★★★★★★★★★★★检查证书★★★★★★★★★★★★★★★★"
                //检查证书
                Cert cert = new Cert();
                // The uploaded certificate must parse, shown by SetCert returning 0, and must
                // report IsValidCert equal to 1. Either failure shows a message and returns
                // "ERROR" before any network call.
                int iRet = cert.SetCert(strCert);
                if (iRet != 0)
                {
                    ShowLog("上传证书出错");
                    return "ERROR";
                }
                if (1 != cert.IsValidCert)
                {
                    ShowLog("证书不正确");
                    return "ERROR";
                }
                #endregion

                int iret1 = 1;

                // The gateway object gets a timeout of 5, in the library's units, and the chosen
                // URL before the request is sent.
                GateOper m_GateOper = new GateOper();
                m_GateOper.SetTimeout(5);
                m_GateOper.SetURL(serUrl);

                #region "★★★★★★★★★★★★★★★服务器端验签★★★★★★★★★★★★★★★★"
                //服务器端验签
                iret1 = m_GateOper.ReqVerifySign(strData, strSign, strCert);
                // ReqVerifySign returns 0 when the server accepts the signature; any other value
                // is reported with the gateway's last error text.
                if (0 != iret1)
                {
                    string errMsg = "服务器端验签出错=1,错误描述=" + m_GateOper.GetLastErrText() + ",strData=";
                    ShowLog(errMsg);
                    return "ERROR";
                }
                #endregion

                return "OK";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL DataVerifyOnServer ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                return "ERROR";
            }
        }

        /// <summary>
        /// Posts paramData as the request body and returns the response text read as UTF-8. Timeout
        /// is in milliseconds, so 10000 allows ten seconds. Only WebException is caught and turned
        /// into "ERROR"; other exceptions reach the caller.
        /// </summary>
        private string PostWebRequest(string postUrl, string paramData)
        {
            try
            {
                System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(postUrl);
                webRequest.Timeout = 10000;
                webRequest.Method = "POST";
                // ContentLength is the UTF-8 byte count, not the character count; a Chinese
                // character counts as three bytes.
                webRequest.ContentLength = System.Text.Encoding.UTF8.GetByteCount(paramData);
                Stream stream = webRequest.GetRequestStream();
                StreamWriter stringWriter = new StreamWriter(stream, System.Text.Encoding.GetEncoding("UTF-8"));
                stringWriter.Write(paramData);
                stringWriter.Close();

                System.Net.HttpWebResponse webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse();
                Stream stream_response = webResponse.GetResponseStream();
                StreamReader stringReader = new StreamReader(stream_response, System.Text.Encoding.GetEncoding("UTF-8"));
                string responseContent = stringReader.ReadToEnd();
                stringReader.Close();
                stream_response.Close();

                return responseContent;
            }
            catch (System.Net.WebException ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL PostWebRequest ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                return "ERROR";
            }
        }
        /// <summary>
        /// Writes each UTF-8 byte as lowercase hex with no zero padding, each preceded by a comma.
        /// "A" followed by a newline gives ",41,a"; an empty string gives "".
        /// </summary>
        public static String StrToHexStr(String str)
        {
            StringBuilder sb = new StringBuilder();
            byte[] bs = Encoding.UTF8.GetBytes(str);
            for (int i = 0; i < bs.Length; i++)
            {
                sb.Append("," + Convert.ToString(bs[i], 16));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same pattern as the signing getters, but it selects the certificate with CertUsage 2 and
        /// returns its body.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                mKeyManager.EnumKeyStore();

                SelectEncryptionCert();

                return mCert.Body;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL GetCertEncrypt ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Wraps strData in an envelope for a recipient certificate. The text is encoded with the
        /// system default code page and then base64, and that base64 is fed to EFile in mode 1
        /// (GetDecryptSK opens in mode 0). The recipient is the certificate file at strEncCertPath
        /// when it exists, otherwise the token's own encryption certificate. Failures in either
        /// path are logged and return "".
        /// </summary>
        public override string GetEncryptSK(string strData, string strEncCertPath)
        {

            string stemp = "";
            // Encoding.Default must stay the same as the decoding in GetDecryptSK; a machine with
            // a different default code page turns non-ASCII text into different bytes.
            byte[] dataBytes = Encoding.Default.GetBytes(strData);
            stemp = Convert.ToBase64String(dataBytes, Base64FormattingOptions.None);

            string cert = "";
            if (File.Exists(strEncCertPath))
            {
                try
                {
                    ShowLog("证书加密");
                    // Reduces a PEM file to its bare base64: line breaks and tabs go first, then
                    // the BEGIN and END markers, leaving one unbroken base64 string for Enc.
                    string strCert = File.ReadAllText(strEncCertPath).Replace("\n", "").Replace("\r", "").Replace("\t", "");

                    strCert = strCert.Replace("-----BEGIN CERTIFICATE-----", "");
                    strCert = strCert.Replace("-----END CERTIFICATE-----", "");

                    EFile file = new EFile();
                    // The local manager is enumerated before InitKeyStore, which fills the shared
                    // mKeyStore field rather than a local store.
                    KeyManager mKeyManager = new KeyManager();
                    mKeyManager.EnumKeyStore();
                    mKeyManager.InitKeyStore(mKeyStore);
                    file.OpenStream(stemp, 1);
                    file.SetKeyStore(mKeyStore);
                    file.Enc(strCert, "");
                    cert = file.ComposeEFile();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.ERROR, "SJJHALDLL GetEncryptSK ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                    cert = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("服务器证书加密");
                    EFile file = new EFile();
                    KeyManager mKeyManager = new KeyManager();
                    mKeyManager.EnumKeyStore();
                    // SelectEncryptionCert works on the field mKeyManager and mCert, and the
                    // following InitKeyStore uses the local manager; the recipient base64 is then
                    // read back from mKeyStore.
                    SelectEncryptionCert();
                    mKeyManager.InitKeyStore(mKeyStore);
                    string base64 = mKeyStore.GetCertBase64();

                    file.OpenStream(stemp, 1);
                    file.SetKeyStore(mKeyStore);
                    file.Enc(base64, "");
                    cert = file.ComposeEFile();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.ERROR, "SJJHALDLL GetEncryptSK ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                    cert = "";
                }
            }
            return cert;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Reverses GetEncryptSK: select the encryption key, set the PIN, open the envelope in mode
        /// 0, decrypt with mKeyStore, then base64-decode the recovered content and turn it back
        /// into text with the default code page. For example, "abc" sealed as "YWJj" comes back as
        /// "YWJj" and then "abc". Content that is not base64 throws FormatException, which is
        /// logged, and the result is "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                EFile file = new EFile();
                string all = "";
                string data = "";
                KeyManager mKeyManager = new KeyManager();
                mKeyManager.EnumKeyStore();
                SelectEncryptionCert();
                m_strSN = GetUserPin();
                mKeyStore.SetWorkPin(m_strSN);
                file.OpenStream(strData, 0);
                file.Dec(mKeyStore);
                all = file.GetSourceEFile();
                byte[] outputb = Convert.FromBase64String(all);

                data = Encoding.Default.GetString(outputb);
                return data;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL GetDecryptSK ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the page script as text: global variables, a hidden embed element for the signing
        /// plugin, a one-time WebId and SetCertID(1), and the page functions. It reads
        /// HttpContext.Current, so it must run inside an ASP.NET request. The script calls
        /// ShowError, CheckIsPlugIn, LogErr and CheckCertMatch without defining them, so the page
        /// that includes it has to define those functions.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();

            // The web id is the application path, "§" and the current millisecond (0 to 999), for
            // example "/App§417".
            string strWebId = HttpContext.Current.Request.ApplicationPath + "§" + DateTime.Now.Millisecond;

            sb.AppendLine("<SCRIPT language=javascript type=\"Text/JavaScript\">");
            sb.AppendLine("<!--");

            //证书信息
            sb.AppendLine("//证书数据");
            sb.AppendLine("var obj_Cert;");
            sb.AppendLine("//证书数据,10字节证书");
            sb.AppendLine("var strCert = \"\";");
            sb.AppendLine("//证书DN");
            sb.AppendLine("var strCertDN = \"\";");
            sb.AppendLine("//证书序列号");
            sb.AppendLine("var strCertSN = \"\";");
            sb.AppendLine("//证书有效期");
            sb.AppendLine("var strCertValideDate = \"\";");
            sb.AppendLine("//证书持有者");
            sb.AppendLine("var strCertHolder = \"\";");
            sb.AppendLine("//证书持有者证件号");
            sb.AppendLine("var strCertHolderID = \"\";");
            sb.AppendLine();

            //签名信息
            sb.AppendLine("//签名");
            sb.AppendLine("var obj_Sign;");
            sb.AppendLine("//签名值（148字节证书）");
            sb.AppendLine("var strSign = \"\";");
            sb.AppendLine();

            //加密信息
            sb.AppendLine("//加密");
            sb.AppendLine("var obj_Enc;");
            sb.AppendLine("//加密值");
            sb.AppendLine("var strEnc = \"\";");
            sb.AppendLine();

            //时间戳
            sb.AppendLine("//时间戳");
            sb.AppendLine("var obj_TimeStamp;");
            sb.AppendLine();

            //消息摘要
            sb.AppendLine("//消息摘要");
            sb.AppendLine("var obj_Digest;");
            sb.AppendLine();

            //证书吊销信息
            sb.AppendLine("//证书吊销信息");
            sb.AppendLine("var obj_Ocsp;");
            sb.AppendLine();
            // 数字信封
            sb.AppendLine("//数字信封");
            sb.AppendLine("var obj_EP_EP;");
            sb.AppendLine();

            // 摘要
            sb.AppendLine("//摘要");
            sb.AppendLine("var obj_DgtString;");
            sb.AppendLine();

            //本控件运行返回码
            sb.AppendLine("//本控件运行返回码");
            sb.AppendLine("var lRetCode=1;");
            sb.AppendLine();

            //以下为本控件辅助定义
            sb.AppendLine("var EnableSecurityPlugInWeb = document.createElement(\"embed\");  \r\n document.body.appendChild(EnableSecurityPlugInWeb);");
            sb.AppendLine("EnableSecurityPlugInWeb.id = \"AlvorioSignatureplugin\";  \r\n");
            sb.AppendLine("EnableSecurityPlugInWeb.type = \"application/Alvorio-WebSignature\"; \r\n");
            sb.AppendLine("EnableSecurityPlugInWeb.width = \"1px\"; \r\n");
            sb.AppendLine("EnableSecurityPlugInWeb.height = \"1px\"; \r\n");
            sb.AppendLine("EnableSecurityPlugInWeb.style.visibility=\"hidden\";");


            // WebId and SetCertID share one try, so a missing plugin produces a single ShowError
            // message instead of a script error.
            sb.AppendLine("try\r\n  {"); sb.AppendLine("EnableSecurityPlugInWeb.WebId(\"" + strWebId + "\");//用来定义创建文件的命名,此方法只需要运行一次");


            sb.AppendLine("EnableSecurityPlugInWeb.SetCertID(1);//1 签名证书ID, 2 加密证书ID");

            sb.AppendLine("}");
            sb.AppendLine("catch(e)");
            sb.AppendLine("{");
            sb.AppendLine("ShowError(\"设置签名证书失败\");");
            sb.AppendLine("}");

            //签名信息
            sb.AppendLine("//获取证书");
            // Prompts for the PIN through the plugin and stops on an empty or zero answer. It then
            // fills the globals strCert and strCertSN and alerts the plugin's SignErrorMessage
            // when SignError is non-zero.
            sb.AppendLine("function GetCert()");
            sb.AppendLine("{");
            sb.AppendLine("CheckIsPlugIn();");
            sb.AppendLine();
            //运行前，证书数据清零
            sb.AppendLine("//运行前，证书数据清零");
            sb.AppendLine("strCert = \"\";");
            sb.AppendLine("strSn = \"\";");
            sb.AppendLine();
            //通过OOB接口取得pfx/cer证书
            sb.AppendLine("//PIN码验证");
            sb.AppendLine("var pin = EnableSecurityPlugInWeb.EnterPin();");
            sb.AppendLine("if(pin == \"\" || pin == 0){");
            sb.AppendLine("\treturn;");
            sb.AppendLine("} ");
            sb.AppendLine();
            sb.AppendLine("//取得签名证书");
            sb.AppendLine("strCert = EnableSecurityPlugInWeb.GetCertData();");
            sb.AppendLine("strCertSN = EnableSecurityPlugInWeb.GetCertSN();");
            sb.AppendLine();
            sb.AppendLine("//测试签名");
            sb.AppendLine("//EnableSecurityPlugInWeb.SignData(\"test\");");
            sb.AppendLine();
            //判断返回码
            sb.AppendLine("if(0 != EnableSecurityPlugInWeb.SignError){ ");
            sb.AppendLine("  var err = EnableSecurityPlugInWeb.SignError");
            sb.AppendLine("\tvar str = EnableSecurityPlugInWeb.SignErrorMessage;");
            sb.AppendLine("\talert(str);");
            sb.AppendLine("  return;");
            sb.AppendLine("}");
            sb.AppendLine();
            sb.AppendLine("  \tif(strCert == \"\" || strCert == 0){");
            sb.AppendLine("      return;");
            sb.AppendLine("   }");
            sb.AppendLine("}");
            sb.AppendLine();

            //消息摘要
            sb.AppendLine("//消息摘要");
            // Looks up the control with id EpSignatureObjectGetID, so that element must exist; the
            // result goes to the global strDigest and nothing is returned.
            sb.AppendLine("function Digest(strSrc)");
            sb.AppendLine("{");
            sb.AppendLine("CheckIsPlugIn();");
            sb.AppendLine();
            sb.AppendLine("obj_Digest = document.getElementById(\"EpSignatureObjectGetID\");");
            sb.AppendLine();
            sb.AppendLine("obj_Digest.SetSrcBase64(strSrc);");
            sb.AppendLine("strDigest = obj_Digest.GetDigestToBase64();");
            sb.AppendLine();
            sb.AppendLine("  if(strDigest == \"\" || strDigest == 0){");
            sb.AppendLine("      return;");
            sb.AppendLine("    }");
            sb.AppendLine("}");
            sb.AppendLine();

            //数字签名
            sb.AppendLine("//数字签名");
            // The signature is left in the global strSign. The plugin's SignError is checked after
            // the try, so both a thrown error and an error code are reported.
            sb.AppendLine("function SignData(me,strSrc, strSignType) ");
            sb.AppendLine("{");
            sb.AppendLine("CheckIsPlugIn();"); //检测签章服务是否在线
            sb.AppendLine();
            sb.AppendLine("//运行前，签名数据清零");
            sb.AppendLine("strSign = \"\";");
            sb.AppendLine();

            sb.AppendLine("EnableSecurityPlugInWeb.SetCertID(1);//1 签名证书ID, 2 加密证书ID");

            //默认为1
            sb.AppendLine("if (strSignType != 0 && strSignType != 1) strSignType = 1;");
            sb.AppendLine();
            sb.AppendLine("  strSign = \"\";");
            sb.AppendLine("  try{");

            //签名自动会产生摘要
            sb.AppendLine("strSign = EnableSecurityPlugInWeb.SignData(strSrc);");



            sb.AppendLine("  }catch(error){");
            sb.AppendLine("	ShowError(\"AlvorioSignature签名失败, Error: \" +  error.message);");
            sb.AppendLine("    }");
            sb.AppendLine();

            sb.AppendLine("  if(0 != EnableSecurityPlugInWeb.SignError){");
            sb.AppendLine("\t var err = EnableSecurityPlugInWeb.SignError;");
            sb.AppendLine("     var str = EnableSecurityPlugInWeb.SignErrorMessage;");
            sb.AppendLine("     alert(\"明细错误码:\" + err + \"\\n\" + str);");
            sb.AppendLine("   return;");
            sb.AppendLine("  }");


            sb.AppendLine("if(strSign == \"\" || strSign == 0){");
            sb.AppendLine("      return;");
            sb.AppendLine("  }");
            sb.AppendLine("}");
            sb.AppendLine();

            //时间戳
            sb.AppendLine("//获取时间戳");
            // Uses the control with id EpSignatureObjectTstempID and on success writes the result
            // into the element TxtTimeStamp; on an error code it copies the code to lRetCode and
            // stops.
            sb.AppendLine("function GetTimeStamp(source) ");
            sb.AppendLine("{");
            sb.AppendLine("CheckIsPlugIn();"); //检测签章服务是否在线
            sb.AppendLine();
            sb.AppendLine("//运行前，时间戳数据清零");
            sb.AppendLine("strTimeStamp = \"\";");
            sb.AppendLine();
            sb.AppendLine("var obj_TimeStamp = document.getElementById(\"EpSignatureObjectTstempID\");");
            sb.AppendLine("strTimeStamp = obj_TimeStamp.GetTimeStamp(source);");
            sb.AppendLine();
            sb.AppendLine("if(0 != obj_TimeStamp.ErrorCode)");
            sb.AppendLine("{");
            sb.AppendLine("\tlRetCode = obj_TimeStamp.ErrorCode;");
            sb.AppendLine("\talert(obj_TimeStamp.ErrMessage);");

            sb.AppendLine("    return;");
            sb.AppendLine("}");
            sb.AppendLine("alert(\"时间戳服务加密成功：\" + strTimeStamp);");
            sb.AppendLine("document.getElementById(\"TxtTimeStamp\").value = strTimeStamp;");
            sb.AppendLine("}");
            sb.AppendLine();

            //验证时间戳
            sb.AppendLine("//验证时间戳");
            // Reports control errors through lRetCode and an alert, and a plain false result with
            // its own alert; nothing is returned to the caller.
            sb.AppendLine("function  VerifyTimeStamp(TimeStampInfo,SrcData)");
            sb.AppendLine("{");
            sb.AppendLine("CheckIsPlugIn();"); //检查签章服务是否在线
            sb.AppendLine("var obj_TimeStamp = document.getElementById(\"EpSignatureObjectTstempID\");");
            sb.AppendLine();
            sb.AppendLine("var vbRet = obj_TimeStamp.VerifyTimeStamp(TimeStampInfo, SrcData);");
            sb.AppendLine();
            sb.AppendLine("if(0 != obj_TimeStamp.ErrorCode)");
            sb.AppendLine("{");
            sb.AppendLine("lRetCode = obj_TimeStamp.ErrorCode;");
            sb.AppendLine("alert(obj_TimeStamp.ErrMessage);");
            sb.AppendLine("return;");
            sb.AppendLine("}");
            sb.AppendLine("if(vbRet == false)");
            sb.AppendLine("alert(\"验证时间戳失败！\");");
            sb.AppendLine("}");
            sb.AppendLine();

            //验证签名
            sb.AppendLine("//验证签名");
            // Reads the global obj_Sign, so that global has to refer to a verifying control before
            // this runs.
            sb.AppendLine("function VerifySignature(strV1SignText,source)");
            sb.AppendLine("{");
            sb.AppendLine("CheckIsPlugIn();"); //检测签章服务是否在线
            sb.AppendLine("var vbRet = obj_Sign.VerifyData(strV1SignText,source);");
            sb.AppendLine("  if(0 != obj_Sign.ErrorCode){ ");
            sb.AppendLine("    lRetCode = obj_Sign.ErrorCode;");
            sb.AppendLine("\talert(obj_Sign.ErrMessage);");
            sb.AppendLine("    return;");
            sb.AppendLine("    }");
            sb.AppendLine("\tif(vbRet == false){");
            sb.AppendLine("        alert(\"验证签名失败！\");");
            sb.AppendLine("  }");
            sb.AppendLine("}");
            sb.AppendLine();

            //特别注意：如果需要用到 验证签名，则必须在页面上填加这个对象。ID 必须为EpSignatureObjectVerifyID ！
            sb.AppendLine("//用于验证签名的控件OCX对象：");
            // document.write runs while the page is parsed, inserting the control whose id
            // DataVerify looks up; that id has to stay EpSignatureObjectVerifyID in both places.
            sb.AppendLine("document.write('<OBJECT id=EpSignatureObjectVerifyID classid=\"clsid:2FFFAB15-A2A7-4EA8-AA82-398601EE9436\" codebase=\"AlvorioSignatureObj.CAB#version=8,0,0,8515\"></OBJECT>');");

            //解密
            sb.AppendLine("//解密数据");
            // Returns the plain text, or undefined after an alert when the control reports an
            // error code.
            sb.AppendLine(" function DecData(strSrcEnvData)");
            sb.AppendLine(" {");
            sb.AppendLine(" \tCheckIsPlugIn(); //检测签章服务是否在线");
            sb.AppendLine("    var obj_EP_EP = document.getElementById(\"EpSignatureObjectEpepID\");");
            sb.AppendLine(" \tvar strSrc = obj_EP_EP.DecData(strSrcEnvData);");
            sb.AppendLine(" \tif(0 != obj_EP_EP.ErrorCode)");
            sb.AppendLine(" \t{");
            sb.AppendLine("      \tlRetCode = obj_EP_EP.ErrorCode;");
            sb.AppendLine("    \talert(obj_EP_EP.ErrMessage);");
            sb.AppendLine("    \treturn;");
            sb.AppendLine(" \t}");
            sb.AppendLine("  return strSrc;");
            sb.AppendLine(" }");
            sb.AppendLine();

            //加密
            sb.AppendLine("//加密数据");
            // Returns the ciphertext on success, -1 when the control throws, -2 when it reports an
            // error code, and -3 when the result is empty.
            sb.AppendLine("function EncData(source) ");
            sb.AppendLine("{");
            sb.AppendLine("  var strEnc = \"\";");
            sb.AppendLine("  CheckIsPlugIn();"); //检测签章服务是否在线
            sb.AppendLine("  var obj_EP_EP = document.getElementById(\"EpSignatureObjectEpepID\");");
            sb.AppendLine("  try{");
            sb.AppendLine("    strEnc = obj_EP_EP.EncData(source);");
            sb.AppendLine("     }catch(error){");
            sb.AppendLine("    	alert(\"加密失败, Error: \" +  error.message);");
            sb.AppendLine("      return -1;");
            sb.AppendLine("    }");
            sb.AppendLine("   if(0 != obj_EP_EP.ErrorCode){");
            sb.AppendLine("     lRetCode = obj_EP_EP.ErrorCode;");
            sb.AppendLine("  \talert(obj_EP_EP.ErrMessage);");
            sb.AppendLine("   return -2;");
            sb.AppendLine("   }");
            sb.AppendLine("   if(strEnc == \"\" || strEnc == 0){");
            sb.AppendLine("       return -3;");
            sb.AppendLine("    }");
            sb.AppendLine("  return strEnc;");
            sb.AppendLine("}");

            //JS签名验证接口
            sb.AppendLine("//验证签名数据");
            // Checks three things in order. The signed data recovered by GetHashData(2) must equal
            // strData, VerifyData must have succeeded, and the signer certificate from GetCert(0)
            // must match strCert through CheckCertMatch. The first failure logs and returns
            // "ERROR".
            sb.AppendLine("function DataVerify(strData, strCert, strP7Data, iSignMethod, iSignType, strReturnData, iDigestAlgId, iSignAlgId)");
            sb.AppendLine("{");
            sb.AppendLine("CheckIsPlugIn();"); //检测签章服务是否在线
            sb.AppendLine();
            sb.AppendLine("debugger;");
            sb.AppendLine("//运行前，错误消息清空");
            sb.AppendLine("strReturnData = \"\";");
            sb.AppendLine();
            sb.AppendLine("var obj_Sign = document.getElementById(\"EpSignatureObjectVerifyID\");");
            sb.AppendLine("var iRet = obj_Sign.VerifyData(strP7Data, strData);");
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine("strReturnData = \"\";");
            sb.AppendLine("strReturnData = obj_Sign.GetHashData(2);");
            sb.AppendLine();
            sb.AppendLine("if(strReturnData != strData) ");
            sb.AppendLine("{ ");
            sb.AppendLine("strReturnData = \"服务器验签出错,错误描述=SignDataVerifyFail\";");
            sb.AppendLine("  LogErr(RecordErrLevel,strReturnData);");
            sb.AppendLine("\treturn \"ERROR\";");
            sb.AppendLine("}");
            sb.AppendLine("if(!iRet){ ");
            sb.AppendLine("strReturnData = \"本地验签出错,错误描述=SignDataVerifyFail\";");
            sb.AppendLine("  LogErr(RecordErrLevel,strReturnData);");
            sb.AppendLine("\treturn \"ERROR\";");
            sb.AppendLine("}");

            sb.AppendLine("strData = \"\";");
            sb.AppendLine("strData = obj_Sign.GetCert(0);");
            sb.AppendLine("if(!CheckCertMatch(strData,strCert,strReturnData))");
            sb.AppendLine("{");
            sb.AppendLine("  LogErr(RecordErrLevel,strReturnData);");
            sb.AppendLine("  return \"ERROR\";");
            sb.AppendLine("}");
            sb.AppendLine();
            sb.AppendLine("return \"OK\";");
            sb.AppendLine("}");

            // Alvorio Http协议扫描接口：扫描二维码
            sb.AppendLine("//签章扫描验证服务控件");
            // Returns the QRCode property of a page-level object named Qr.
            sb.AppendLine("function VallaTixebSignaturePayLoadScanLoadCode()");
            sb.AppendLine("{");
            sb.AppendLine("//，，，");
            sb.AppendLine();
            sb.AppendLine("  return Qr.QRCode;");

            sb.AppendLine("}");

            sb.AppendLine("//证书锁定");
            // Needs the element WebServiceUrl to hold a server address, otherwise it alerts and
            // returns 0. It splits the global strCertDN into components and posts JSON with
            // DNList, lockMinute and certSN. The method name is appended with "&", so the address
            // is expected to already contain a query string.
            sb.AppendLine("function lockCert(strDN, nSetMinute)");
            sb.AppendLine("{");
            sb.AppendLine("  var strServerURL = document.getElementById(\"WebServiceUrl\").value;");
            sb.AppendLine("  if(strServerURL == \"\" || strServerURL == 0){");
            sb.AppendLine("      alert(\"没有设置WebService服务器地址,无法使用本锁定功能！\");");
            sb.AppendLine("      return 0;");
            sb.AppendLine("  }");
            sb.AppendLine();
            sb.AppendLine("  var nRet = -1,nFlag = -1,nLockMinute=30;");
            sb.AppendLine("  var url, params;");
            sb.AppendLine("  var i, nPos;");
            sb.AppendLine("  //分析证书DN是否重复");
            sb.AppendLine("  var sCertDN = strCertDN, sTmp;");
            sb.AppendLine("  var sCertDnArray = [];");
            sb.AppendLine("  var sCertDnValueArray = [];");
            sb.AppendLine("  //替换'/'为',',分割拼装的DN");
            // Drops everything up to and including the first '/' and turns the remaining '/' into
            // ','; "x/CN=a/O=b" becomes "CN=a,O=b".
            sb.AppendLine("  nPos = sCertDN.indexOf(\"/\")");
            sb.AppendLine("  if(nPos != -1){");
            sb.AppendLine("      sTmp = sCertDN.substring(nPos+1);");
            sb.AppendLine("      sCertDN = sTmp.replace(/\\//g,',');");
            sb.AppendLine("  }");
            sb.AppendLine();
            sb.AppendLine("  //分割DN分量");
            sb.AppendLine("  sCertDnArray = sCertDN.split(',');");
            sb.AppendLine("  for(i = 0 ; i < sCertDnArray.length; i++){");
            sb.AppendLine("      if(sCertDnArray[i] != \"\" && sCertDnArray[i] != 0){");
            // Components containing CN are kept whole; otherwise any component containing L, O, S
            // or C keeps only the part after '='. "CN=a" stays "CN=a", and "OU=b" becomes "b"
            // because it contains 'O'.
            sb.AppendLine("          if(sCertDnArray[i].indexOf('CN') != -1)");
            sb.AppendLine("              sCertDnValueArray.push(sCertDnArray[i]);");
            sb.AppendLine("          else if(sCertDnArray[i].indexOf('L') != -1 || sCertDnArray[i].indexOf('O') != -1 || sCertDnArray[i].indexOf('S') != -1 || sCertDnArray[i].indexOf('C') != -1)");
            sb.AppendLine("              sCertDnValueArray.push(sCertDnArray[i].substring(sCertDnArray[i].indexOf('=')+1));");
            sb.AppendLine("      }");
            sb.AppendLine("  }");
            sb.AppendLine();
            // 发起 CORS http 请求
            sb.AppendLine("  var parameters = {};");
            sb.AppendLine("  parameters.DNList = strCertDN;");
            sb.AppendLine("  parameters.lockMinute = nSetMinute;");
            sb.AppendLine("  parameters.certSN = strCertSN;");
            sb.AppendLine();
            sb.AppendLine("  var xmlhttp = new XMLHttpRequest();");
            sb.AppendLine("  xmlhttp.open(\"POST\", strServerURL+ \"&method=getCertPropertyByDN\", true); //strServerURL");
            sb.AppendLine("  xmlhttp.onreadystatechange = function() {");
            sb.AppendLine("    if (xmlhttp.readyState == 4 && xmlhttp.status == 200) {");
            sb.AppendLine("      var responsedtext = xmlhttp.responseText;");
            sb.AppendLine("      if(responsedtext != \"\" && responsedtext != 0){");
            sb.AppendLine("          alert(responsedtext);");
            sb.AppendLine("      } else alert(\"获取证书属性失败！\");");
            sb.AppendLine("  }");
            sb.AppendLine("  }");
            sb.AppendLine("  xmlhttp.send(JSON.stringify(parameters));");
            sb.AppendLine();
            sb.AppendLine("}");

            sb.AppendLine("//-->");
            sb.AppendLine("</SCRIPT>");

            return sb;
        }

        /// <summary>
        /// Returns the object tag for the client control with id SignatureCtrl1.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<OBJECT id=\"SignatureCtrl1\" codeBase=\"AlvorioSignatureObj_MSIE.CAB#version=8,0,0,8515\" classid=\"clsid:B84CE286-01B9-488A-A427-8FA1BED131CD\" VIEWASTEXT>\r\n</OBJECT>");
            return sb;
        }

        /// <summary>
        /// [客户端注册]Clientregistration使用的AXD名。
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "SJJHShuKeCA";
        }


        /// <summary>
        /// Returns an empty builder on each call.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// Uses its own manager, store and certificate, so the shared fields are untouched. It
        /// applies the same selection rule as SelectSigningCert, including a separate dialog when
        /// there are more than two certificates. With no certificates it returns ""; otherwise it
        /// returns the unique id of the chosen certificate, or of the last one examined if none has
        /// usage 1.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                KeyManager km = new KeyManager();
                KeyStore ks = new KeyStore();
                km.EnumKeyStore();

                Cert cert = new Cert();

                int certCount = km.GetCertCount();
                if (certCount > 2)
                {
                    km.ShowCertsDlg(3, 1);
                    km.GetSelectedCert(cert);
                }
                else
                {
                    if (certCount == 0)
                    {
                        return "";
                    }

                    int idx;
                    for (idx = 0; idx < certCount; idx++)
                    {
                        cert.SetCert(km.GetCert(idx));

                        if (1 == cert.CertUsage)
                        {
                            km.InitKeyStoreByIndex(idx, ks);
                            break;
                        }
                    }
                }

                return cert.GetUniqueId();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL GetDeviceNum ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns 1 when SetWorkPin accepts the PIN (returns 0), 0 with a message when no
        /// certificate is present or the PIN is rejected, and 2 when an exception occurs. It works
        /// on local objects, so the cached PIN and shared fields are not changed.
        /// </summary>
        public override int CheckUserPin(string strPin)
        {
            try
            {
                KeyManager km = new KeyManager();
                KeyStore ks = new KeyStore();
                km.EnumKeyStore();

                Cert cert = new Cert();

                int certCount = km.GetCertCount();
                if (certCount > 2)
                {
                    km.ShowCertsDlg(3, 1);
                    km.GetSelectedCert(cert);
                }
                else
                {
                    if (certCount == 0)
                    {
                        ShowLog("密钥介质口令错误！");
                        return 0;
                    }

                    int idx;
                    for (idx = 0; idx < certCount; idx++)
                    {
                        cert.SetCert(km.GetCert(idx));

                        if (1 == cert.CertUsage)
                        {
                            km.InitKeyStoreByIndex(idx, ks);
                            break;
                        }
                    }
                }

                //成功返回1，口令错误返回0
                if (ks.SetWorkPin(strPin) == 0) return 1;

                ShowLog("密钥介质口令错误！");
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.ERROR, "SJJHALDLL GetDeviceNum ERROR:" + ex.Message + Environment.NewLine + "错误详细信息:" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Reads mCert without selecting again, so the result belongs to the last selection;
            // after CAInit that is the encryption certificate.
            return mCert.CertType;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary on each call, with the three keys set to empty strings; the names
            // follow the globals strCert, strSn and strSign used by the emitted script.
            Dictionary<string, string> dicSign = new Dictionary<string, string>();
            dicSign.Add("strCert", "");
            dicSign.Add("strSn", "");
            dicSign.Add("strSign", "");
            return dicSign;
        }
        #endregion
    }
}
