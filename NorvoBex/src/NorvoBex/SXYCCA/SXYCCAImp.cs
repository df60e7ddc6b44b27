/*
 * Wraps two COM components for a USB key certificate driver, one for reading certificate data and
 * logging in and one for signing, verifying and envelope encryption, behind the CommonCA contract.
 * CAInit creates both objects and stores them in CertInfo and JITDSignOcx, and every later call
 * goes through them by late-bound InvokeMember. Signing and decryption follow a fixed order:
 * Initialize with InitParam, SetCertChooseType(1), SetCert, log in with the PIN, perform the
 * operation, then Finalize. The PIN is cached in the pin field across calls and is cleared when a
 * login fails. EpClientJS and EpClientObj emit browser script and object tags that repeat the same
 * flows on the client side.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data.OleDb;
using System.Reflection;
using Microsoft.Win32;
using System.Runtime;
using System.Windows.Forms;
using System.Web;

namespace NorvoBex.SXYCCA
{
    /// <summary>
    /// Most overrides catch their own exceptions, log them through WriteLog, and return "" or 0, so
    /// callers see failure as an empty or zero result rather than an exception.
    /// </summary>
    class SXYCCAImp : CommonCA
    {

        /// <summary>
        /// GetProgID returns this array itself rather than a copy, so a caller that writes into it
        /// changes what later calls return.
        /// </summary>
        string[] ProgIDS = new string[2] { "", "" };
        /// <summary>
        /// Created in CAInit, and created again by CheckUserPin and GetDeviceNum; used for
        /// certificate data, login and the device identifier.
        /// </summary>
        object CertInfo;
        /// <summary>
        /// The signing engine; SignData, DataVerify, GetEncryptSK and GetDecryptSK each call
        /// Initialize on it again before use.
        /// </summary>
        object JITDSignOcx;
        /// <summary>
        /// Cached PIN shared by SignData, GetDecryptSK and GetPinFromUser; an empty value makes
        /// GetPinFromUser ask again, so failure paths reset it to "".
        /// </summary>
        string pin = "";
        /// <summary>
        /// XML configuration passed to the engine's Initialize; EpClientJS embeds a separately
        /// escaped copy, so the two must be changed together.
        /// </summary>
        string InitParam = "<?xml version=\"1.0\" encoding=\"utf-8\"?><authinfo><liblist><lib type=\"CSP\" version=\"1.0\" dllname=\"\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib><lib type=\"SKF\" version=\"1.1\" dllname=\"Sml0M2tHTVAxMVYyMTEuZGxs\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib><lib type=\"SKF\" version=\"1.1\" dllname=\"SERfR01DQUlTLmRsbA==\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib><lib type=\"SKF\" version=\"1.1\" dllname=\"U2h1dHRsZUNzcDExXzMwMDBHTS5kbGw=\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib><lib type=\"SKF\" version=\"1.1\" dllname=\"U0tGQVBJLmRsbA==\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib><lib type=\"SKF\" version=\"1.1\" dllname=\"U3hjYUNzcDExXzMwMDBHTS5kbGw=\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib></liblist></authinfo>";
        public override int CAType()
        {
            // A fixed code with no dependence on object state, so it can be queried before CAInit.
            int rtn = 156;
            return rtn;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID does not fail for an unregistered class; the failure shows up
                // as an exception from CreateInstance, which the catch turns into 0.
                Type objTypeCert = Type.GetTypeFromCLSID(new Guid("6FA144DC-ADDC-75EE-B5D5-7F5519F93C36"));
                CertInfo = Activator.CreateInstance(objTypeCert);

                Type objTypeJit = Type.GetTypeFromCLSID(new Guid("B0EF56AD-D711-412D-BE74-A751595F3633"));
                JITDSignOcx = Activator.CreateInstance(objTypeJit);

                return 1;
            }
            catch (Exception ex)
            {
                // Any failure to create either object lands here, and the method returns 0 instead
                // of 1.
                WriteLog(LogLevel.Error, "SXYCCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SXYCCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // After this, any method that dereferences the fields throws NullReferenceException,
            // which most of them catch and turn into an empty or zero result.
            JITDSignOcx = null;
            CertInfo = null;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Touches the certificate component first, then initializes the engine and sets
                // the choose type to 1, the same preparation GetEncryptSK repeats for a file
                // certificate.
                CertInfo.GetType().InvokeMember("SXCA_GetCertCount", System.Reflection.BindingFlags.InvokeMethod, null, CertInfo, null);
                JITDSignOcx.GetType().InvokeMember("Initialize", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { InitParam });
                JITDSignOcx.GetType().InvokeMember("SetCertChooseType", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { 1 });
                
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SXYCCA驱动证书初始化异常：" + ex.Message + Environment.NewLine + "SXYCCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Reads the certificate data at index 0 and passes it with selector 2 to
                // SXCA_GetCertInfo; GetCertUnitName and GetCertValidDate differ only in the
                // selector (17 and 12).
                return CertInfo.GetType().InvokeMember("SXCA_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CertInfo, new object[] { CertInfo.GetType().InvokeMember("SXCA_GetCertData", System.Reflection.BindingFlags.InvokeMethod, null, CertInfo, new object[] { 0 }), 2 }).ToString();
                
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SXYCCA驱动获取签名证书序列号异常：" + ex.Message + Environment.NewLine + "SXYCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                return CertInfo.GetType().InvokeMember("SXCA_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CertInfo, new object[] { CertInfo.GetType().InvokeMember("SXCA_GetCertData", System.Reflection.BindingFlags.InvokeMethod, null, CertInfo, new object[] { 0 }), 17 }).ToString();
                
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SXYCCA驱动单位名称异常：" + ex.Message + Environment.NewLine + "SXYCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                return CertInfo.GetType().InvokeMember("SXCA_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CertInfo, new object[] { CertInfo.GetType().InvokeMember("SXCA_GetCertData", System.Reflection.BindingFlags.InvokeMethod, null, CertInfo, new object[] { 0 }), 12 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SXYCCA驱动获取证书有效期异常：" + ex.Message + Environment.NewLine + "SXYCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(String WhichDN)
        {
            try
            {
                    // Calls SetCert without calling Initialize here, so it relies on the state
                    // earlier calls left in the engine; a result that converts to false is taken
                    // as success.
                    if (!Convert.ToBoolean(JITDSignOcx.GetType().InvokeMember("SetCert", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", "", "", "", "CN=ShanXi Digital Certificate Authority, O=ShanXi Digital Certificate Authority, L=TaiYuan, S=ShanXi, C=CN", "" })))
                    {
                        // Uses the same "SC" selector and info index 1 that the client script's
                        // Bfjg function uses.
                        return JITDSignOcx.GetType().InvokeMember("getCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", 1, "" }).ToString();
                    }
                    else
                    {
                        return "";
                    }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SXYCCA驱动获取签名证书DN项异常：" + ex.Message + Environment.NewLine + "SXYCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the raw certificate data at index 0, where GetCertEncrypt reads index 1.
                return CertInfo.GetType().InvokeMember("SXCA_GetCertData", System.Reflection.BindingFlags.InvokeMethod, null, CertInfo, new object[] { 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SXYCCA驱动获取签名证书有内容异常：" + ex.Message + Environment.NewLine + "SXYCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The engine is initialized again on every call, so a signature does not depend on
                // CertInit having run first, but CertInfo must already exist for the login below.
                JITDSignOcx.GetType().InvokeMember("Initialize", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { InitParam });
                JITDSignOcx.GetType().InvokeMember("SetCertChooseType", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { 1 });

                object objRet = JITDSignOcx.GetType().InvokeMember("SetCert", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", "", "", "", "CN=ShanXi Digital Certificate Authority, O=ShanXi Digital Certificate Authority, L=TaiYuan, S=ShanXi, C=CN", "" });


                // SetCert returns zero on success; for example, a result of 0 continues, while any
                // other value returns "" before the user is asked for a PIN.
                if (!"0".Equals(objRet.ToString()))
                {
                    return "";
                }
                // Returns the cached PIN if there is one, otherwise asks for it; a failed login
                // clears the cache so the next call asks again.
                pin = GetPinFromUser();
                if (!GetPIN(pin))
                {
                    pin = "";
                    return "";
                }
                
                String certInfo = "";
                if (!Convert.ToBoolean(objRet))
                {
                    // The certificate info text decides below whether a second login is made.
                    certInfo = JITDSignOcx.GetType().InvokeMember("getCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", 1, "" }).ToString();
                }
                else
                {
                    return "";
                }

                // IndexOf greater than 0 means "SM2" appears after the first character; text with
                // no match (-1) or a match at index 0 skips the second login.
                if (certInfo.ToString().IndexOf("SM2") > 0)
                {
                    // Because pin is not empty at this point, GetPinFromUser returns the cached
                    // value without a dialog, so this step repeats the login rather than prompting
                    // again.
                    pin = GetPinFromUser();
                    if (!GetPIN(pin))
                    {
                        pin = "";
                        return "";
                    }
                }

                // Keeps an empty PIN from being pushed to the engine.
                if (pin != "")
                {
                    JITDSignOcx.GetType().InvokeMember("SetPinCode", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { pin });
                }

                // Produces a detached signature of strData; Finalize is reached only on this path,
                // and the early returns above leave the engine without it.
                string SinTiXiu = JITDSignOcx.GetType().InvokeMember("DetachSignStr", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "", strData }).ToString();
                JITDSignOcx.GetType().InvokeMember("Finalize", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, null);
                return SinTiXiu;

            }
            catch (Exception ex)
            {
                // The log entry includes the full original data that was being signed.
                WriteLog(LogLevel.Error, "SXYCCA驱动数据签名异常：" + ex.Message + Environment.NewLine + "SXYCCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Gets a PIN without validating it; the caller passes the result to GetPIN for the actual
        /// login.
        /// </summary>
        public string GetPinFromUser()
        {
           
            // Only an empty cache triggers the device lookup and any prompt; otherwise the cached
            // PIN comes back unchanged.
            if (pin == "")
            {
                // The device identifier is read first because it is the key for the stored PIN
                // lookup below.
                string deviceNum = CertInfo.GetType().InvokeMember("SXCA_GetKeyFactoryID", System.Reflection.BindingFlags.InvokeMethod, null, CertInfo, null).ToString();
                string pinpass="";
                // When this executable is present next to the application, a stored PIN is looked
                // up in the registry first; without it, the password dialog is shown.
                if (System.IO.File.Exists(Application.StartupPath + "\\DetectionTool2.exe"))
                {
  
                    pinpass = GetUserPin(deviceNum);

                    // A missing or undecryptable entry makes GetUserPin return "", which falls
                    // back to the dialog.
                    if (pinpass == "" || pinpass==null)
                    {
                        frmPassWord frm = new frmPassWord();
                        frm.ShowDialog();
                        // Whatever the dialog holds after it closes becomes the cached PIN,
                        // including an empty string.
                        pin = frm.passText;
                    }
                    else { pin = pinpass; }
                }
                else
                {
                    if (pinpass == "")
                    {
                        frmPassWord frm = new frmPassWord();
                        frm.ShowDialog();
                        pin = frm.passText;
                    }
                    else
                    {
                        pin = pinpass;
                    }
                }
            }
            return pin;

        }
        /// <summary>
        /// The parameter shadows the pin field, so this method logs in with the value passed in and
        /// does not change the cache.
        /// </summary>
        public bool GetPIN(string pin)
        {
            // The login counts as successful only if SXCA_Login returns exactly the string
            // "success", compared case-sensitively.
            if (!CertInfo.GetType().InvokeMember("SXCA_Login", System.Reflection.BindingFlags.InvokeMethod, null, CertInfo, new object[] { pin }).ToString().Equals("success"))
            {
                // Shows a modal message box, so this path needs a desktop UI thread.
                MessageBox.Show("CA锁密码错误，请确认后重试!");
                return false;
            }
            else
            {
                 // After the key accepts the PIN, the same PIN is given to the signing engine so
                 // that later sign or decrypt calls can use the key.
                 JITDSignOcx.GetType().InvokeMember("SetPinCode", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { pin });
                 
            }
            return true;
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only the signature and the original data reach the engine; verification is a
                // local call on the engine.
                JITDSignOcx.GetType().InvokeMember("Initialize", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { InitParam });
                object objRet = JITDSignOcx.GetType().InvokeMember("VerifyDetachedSignStr", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { StrDs, strOrgData });
                JITDSignOcx.GetType().InvokeMember("Finalize", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, null);
                // The engine result 0 is mapped to "1" and any other value to "0", and an
                // exception returns "", so callers get three distinct outcomes.
                if (objRet.ToString() == "0")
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
                // The log entry includes the original data, the certificate and the signature
                // value.
                WriteLog(LogLevel.Error, "SXYCCA字符串验签异常：" + ex.Message + Environment.NewLine + "SXYCCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Returns "0" for every input without contacting anything.
            return "0";
        }

        public override string GetCertEncrypt()
        {
            // This call has no try block, so a missing object or a COM error reaches the caller as
            // an exception.
            return  CertInfo.GetType().InvokeMember("SXCA_GetCertData", System.Reflection.BindingFlags.InvokeMethod, null, CertInfo, new object[] { 1 }).ToString ();
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // A certificate file at strCertPath selects encryption to that certificate; otherwise
            // the key's own certificate is used. A null path makes File.Exists false and takes the
            // key branch.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tSXYCCA使用软证书加密");
                // Removes the PEM markers and line breaks to leave the single-line base64 body;
                // for example "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----"
                // becomes "MIIB".
                string certCER = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certCER = certCER.Replace("\r", "");
                certCER = certCER.Replace("\n", "");

                // This branch is outside any try block, so reading the file or any COM failure
                // reaches the caller as an exception.
                CertInfo.GetType().InvokeMember("SXCA_GetCertCount", System.Reflection.BindingFlags.InvokeMethod, null, CertInfo, null);
                JITDSignOcx.GetType().InvokeMember("Initialize", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { InitParam });
                JITDSignOcx.GetType().InvokeMember("SetCertChooseType", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { 1 });

                // The "SEC" selector takes the certificate body in the last argument with an empty
                // DN, where the key branch passes a DN and an empty body.
                JITDSignOcx.GetType().InvokeMember("SetCert", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SEC", "", "", "", "", certCER });

                // The envelope is built for the certificate chosen by SetCert; no PIN is needed
                // because encryption uses only the public certificate.
                string jmStr= JITDSignOcx.GetType().InvokeMember("EncryptEnvelopStr", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "", strData }).ToString();
                JITDSignOcx.GetType().InvokeMember("Finalize", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, null);
                return jmStr;
            }
            else
            {
             ShowLog("\tSXYCCA使用CA锁加密");
              JITDSignOcx.GetType().InvokeMember("Initialize", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { InitParam });
                JITDSignOcx.GetType().InvokeMember("SetCertChooseType", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { 1 });
            
            try
            {
                // The "EC" selector picks the key's certificate by issuer DN; the result of
                // SetCert is not checked before encrypting.
                JITDSignOcx.GetType().InvokeMember("SetCert", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "EC", "", "", "", "CN=ShanXi Digital Certificate Authority, O=ShanXi Digital Certificate Authority, L=TaiYuan, S=ShanXi, C=CN", "" });

                string jmStr=JITDSignOcx.GetType().InvokeMember("EncryptEnvelopStr", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "", strData }).ToString();
                     JITDSignOcx.GetType().InvokeMember("Finalize", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, null);
                    return jmStr;
                
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SXYCCA加密异常：" + ex.Message + Environment.NewLine + "SXYCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            }
            
        }

        /// <summary>
        /// Uses the same selection and login sequence as SignData; the PIN is needed here because
        /// decryption uses the key's private key.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                JITDSignOcx.GetType().InvokeMember("Initialize", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { InitParam });
                JITDSignOcx.GetType().InvokeMember("SetCertChooseType", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { 1 });

                object objRet = JITDSignOcx.GetType().InvokeMember("SetCert", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", "", "", "", "CN=ShanXi Digital Certificate Authority, O=ShanXi Digital Certificate Authority, L=TaiYuan, S=ShanXi, C=CN", "" });
                // A nonzero SetCert result returns "" before any PIN prompt, as in SignData.
                if (!"0".Equals(objRet.ToString()))
                {
                    return "";
                }
                pin = GetPinFromUser();
                if (!GetPIN(pin))
                {
                    pin = "";
                    return "";
                }
                // GetPIN has already given the PIN to the engine; this call sets it again just
                // before decryption.
                JITDSignOcx.GetType().InvokeMember("SetPinCode", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { pin });
              
                if (!Convert.ToBoolean(objRet))
                {
                    JITDSignOcx.GetType().InvokeMember("getCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", 1, "" }).ToString();
                }
                else
                {
                    return "";
                }
                // Called before DecryptEnvelop with the same arguments the client script's Decrypt
                // function uses, so the server and client sequences stay the same.
                JITDSignOcx.GetType().InvokeMember("AttachSignStr", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "", "1" });
                objRet = JITDSignOcx.GetType().InvokeMember("DecryptEnvelop", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { strData });
               
                // A zero result means the envelope opened, and the plaintext is then read with
                // getData; a nonzero result returns "" without calling Finalize.
                if (objRet.ToString() == "0")
                {
                    string strSrc = JITDSignOcx.GetType().InvokeMember("getData", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, null).ToString();
                    JITDSignOcx.GetType().InvokeMember("Finalize", System.Reflection.BindingFlags.InvokeMethod, null, JITDSignOcx, null);
                    return strSrc;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SXYCCA解密异常：" + ex.Message + Environment.NewLine + "SXYCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            
        }

        /// <summary>
        /// Builds the browser script that repeats the server flows through the page objects emitted
        /// by EpClientObj, whose ids CertInfo, JITDSignOcx and DJAx the script looks up with $$.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder client_js = new StringBuilder();
            string urlPath="";
            // Outside a web request urlPath stays "", and the PIN dialog in the generated GetPIN
            // function opens with an empty URL.
            if (HttpContext.Current != null)
            {
                // ApplicationPath "/app/" and "/" both lose their trailing slash, giving
                // "/app/pages/pwd.htm?id=..." and "/pages/pwd.htm?id=..."; the id is the current
                // millisecond, 0 to 999, so the URL differs on most calls.
                urlPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm" + "?id=" + System.DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }
            

            
          // Script-level pin and id act as the client-side PIN cache and the device identifier it
          // belongs to.
          client_js.AppendLine("var pin='';var id = '';");
            // An escaped copy of the InitParam field; the backslash escapes produce JavaScript
            // string quotes around XML with escaped attribute quotes.
            string initParam = "var InitParam = \"<?xml version=\\\"1.0\\\" encoding=\\\"utf-8\\\"?><authinfo><liblist><lib type=\\\"CSP\\\" version=\\\"1.0\\\" dllname=\\\"\\\" ><algid val=\\\"SHA1\\\" sm2_hashalg=\\\"sm3\\\"/></lib><lib type=\\\"SKF\\\" version=\\\"1.1\\\" dllname=\\\"Sml0M2tHTVAxMVYyMTEuZGxs\\\" ><algid val=\\\"SHA1\\\" sm2_hashalg=\\\"sm3\\\"/></lib><lib type=\\\"SKF\\\" version=\\\"1.1\\\" dllname=\\\"SERfR01DQUlTLmRsbA==\\\" ><algid val=\\\"SHA1\\\" sm2_hashalg=\\\"sm3\\\"/></lib><lib type=\\\"SKF\\\" version=\\\"1.1\\\" dllname=\\\"U2h1dHRsZUNzcDExXzMwMDBHTS5kbGw=\\\" ><algid val=\\\"SHA1\\\" sm2_hashalg=\\\"sm3\\\"/></lib><lib type=\\\"SKF\\\" version=\\\"1.1\\\" dllname=\\\"U0tGQVBJLmRsbA==\\\" ><algid val=\\\"SHA1\\\" sm2_hashalg=\\\"sm3\\\"/></lib><lib type=\\\"SKF\\\" version=\\\"1.1\\\" dllname=\\\"U3hjYUNzcDExXzMwMDBHTS5kbGw=\\\" ><algid val=\\\"SHA1\\\" sm2_hashalg=\\\"sm3\\\"/></lib></liblist></authinfo>\";";
            client_js.AppendLine(initParam);
           
            // Mirrors CertInit; an exception becomes a message asking for Internet Explorer with
            // the driver installed.
            client_js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('JITDSignOcx').Initialize(InitParam);$$('JITDSignOcx').SetCertChooseType(1); $$('CertInfo').SXCA_GetCertCount(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // The [PID] token in element ids is emitted as is; these getters also copy their
            // result into the matching form field.
            client_js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var cert = $$('CertInfo').SXCA_GetCertData(0); var rtn =  $$('CertInfo').SXCA_GetCertInfo(cert,2);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            client_js.AppendLine("EpCaObj.prototype.ClientSignCertOU = function () {try{ var cert = $$('CertInfo').SXCA_GetCertData(0); var rtn = $$('CertInfo').SXCA_GetCertInfo(cert,15);return rtn; }catch(ex){ThrowEx('读取使用者OU项信息出现异常，请检查锁是否插好!');}}");
            // The unit-name getter alerts and returns undefined when the value is empty, rather
            // than returning "".
            client_js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cert = $$('CertInfo').SXCA_GetCertData(0); var rtn = $$('CertInfo').SXCA_GetCertInfo(cert,17);$$('[PID]CN').value=rtn; if (rtn.length==0) alert(\"单位名称获取失败\"); else return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            client_js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CertInfo').SXCA_GetCertData(0);$$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            client_js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CertInfo').SXCA_GetCertData(1);$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            client_js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('CertInfo').SXCA_GetKeyFactoryID();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Always writes and returns an empty string without touching the key.
            client_js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Reads from the DJAx object, the third object tag that EpClientObj emits.
            client_js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            client_js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var cert = $$('CertInfo').SXCA_GetCertData(0); var rtn = $$('CertInfo').SXCA_GetCertInfo(cert,12);$$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            client_js.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) { try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // When the device identifier differs from the cached id, the cached PIN is cleared so
            // that GetPIN prompts for the new key before signing.
            client_js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{$$('JITDSignOcx').SetPinCode(pin);$$('[PID]OrgData').value=OrgData;if(id == ''){id = $$('CertInfo').SXCA_GetKeyFactoryID();}if($$('CertInfo').SXCA_GetKeyFactoryID()!=id){pin = '';id = $$('CertInfo').SXCA_GetKeyFactoryID();}if(GetPIN()){$$('JITDSignOcx').SetCertChooseType(1);$$('JITDSignOcx').SetCert('SC','','','','CN=ShanXi Digital Certificate Authority, O=ShanXi Digital Certificate Authority, L=TaiYuan, S=ShanXi, C=CN',''); var rtn =$$('JITDSignOcx').DetachSignStr('', OrgData);$$('[PID]DS').value=rtn;return rtn;}return'';}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            client_js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{$$('JITDSignOcx').Initialize(InitParam); return $$('JITDSignOcx').VerifyDetachedSignStr(SinInfo,OrgData) == '0';}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // After encrypting, the engine's error code is checked; a nonzero code is shown in an
            // alert, Finalize is called, and "" is returned.
            client_js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('JITDSignOcx').Initialize(InitParam);$$('JITDSignOcx').SetPinCode(pin); $$('JITDSignOcx').SetCertChooseType(1);$$('JITDSignOcx').SetCert('EC', '', '', '', 'CN=ShanXi Digital Certificate Authority, O=ShanXi Digital Certificate Authority, L=TaiYuan, S=ShanXi, C=CN', ''); var rtn = $$('JITDSignOcx').EncryptEnvelopStr('',OrgData);if($$('JITDSignOcx').GetErrorCode()!=0){alert('错误码：'+$$('JITDSignOcx').GetErrorCode()+'错误信息：'+ $$('JITDSignOcx').GetErrorMessage($$('JITDSignOcx').GetErrorCode()));$$('JITDSignOcx').Finalize();return '';}else{ return rtn;}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Uses the same device-change check as SignData, then runs the SetCert, AttachSignStr
            // and DecryptEnvelop sequence that GetDecryptSK runs on the server.
            client_js.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData){ try{$$('JITDSignOcx').Initialize(InitParam);if(id == ''){id = $$('CertInfo').SXCA_GetKeyFactoryID();}if($$('CertInfo').SXCA_GetKeyFactoryID()!=id){pin = '';id = $$('CertInfo').SXCA_GetKeyFactoryID();}if(GetPIN()){$$('JITDSignOcx').SetCertChooseType(1);$$('JITDSignOcx').SetCert('SC', '', '', '', 'CN=ShanXi Digital Certificate Authority, O=ShanXi Digital Certificate Authority, L=TaiYuan, S=ShanXi, C=CN', ''); if(pin != ''){$$('JITDSignOcx').SetPinCode(pin);}$$('JITDSignOcx').AttachSignStr('','1');var rtn=$$('JITDSignOcx').DecryptEnvelop(JiaMiData); if($$('JITDSignOcx').GetErrorCode()!=0){alert('错误码：'+$$('JITDSignOcx').GetErrorCode()+'错误信息：'+ $$('JITDSignOcx').GetErrorMessage($$('JITDSignOcx').GetErrorCode()));$$('JITDSignOcx').Finalize();return '';}else{rtn = $$('JITDSignOcx').getData();}$$('JITDSignOcx').Finalize();return rtn;}return '';}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            // Returns the certificate info only when SetCert's result is falsy, matching the
            // server's GetCertDN.
            client_js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var eng = $$('JITDSignOcx');if(!eng.SetCert('SC', '', '', '', 'CN=ShanXi Digital Certificate Authority, O=ShanXi Digital Certificate Authority, L=TaiYuan, S=ShanXi, C=CN', '')){return eng.getCertInfo('SC', 1, '');}}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 2 for an empty or null password, 1 after a successful login, which also
            // caches the PIN and the device id, and 0 after a failed login.
            client_js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''|| pwd == null){ return 2;}$$('JITDSignOcx').Initialize(InitParam);$$('JITDSignOcx').SetCertChooseType(1); var eng=$$('JITDSignOcx');eng.SetCert('SC','','','','CN=ShanXi Digital Certificate Authority, O=ShanXi Digital Certificate Authority, L=TaiYuan, S=ShanXi, C=CN','');var result=$$('CertInfo').SXCA_Login(pwd);if(result == 'success'){pin = pwd;$$('JITDSignOcx').SetPinCode(pin);id = $$('CertInfo').SXCA_GetKeyFactoryID();return 1;}else {result = '验证结果:' + '请确保证书插入和密码输入正确！';alert(result);return 0;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
             // Prompts only when no PIN is cached, using the modal dialog at urlPath; a successful
             // login stores the PIN and sets it on the engine.
             client_js.AppendLine("function GetPIN(){ if(pin ==''){var pwd =window.showModalDialog('" + urlPath + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');var result=$$('CertInfo').SXCA_Login(pwd);if(result == 'success'){pin = pwd;$$('JITDSignOcx').SetPinCode(pin);return true;}else {result = '验证结果:' + '请确保证书插入和密码输入正确！';alert(result);return false;}}return true;}");
            // Returns false if either SetCertChooseType or selecting the "EC" certificate leaves a
            // nonzero error code, and calls Finalize on each failure.
            client_js.AppendLine("function doValidateCer(OrgData){var result = true;$$('JITDSignOcx').SetCertChooseType(1);if($$('JITDSignOcx').GetErrorCode()!=0){$$('JITDSignOcx').Finalize();return false;}$$('JITDSignOcx').SetCert('EC', '', '', '', 'CN=ShanXi Digital Certificate Authority, O=ShanXi Digital Certificate Authority, L=TaiYuan, S=ShanXi, C=CN', '');if($$('JITDSignOcx').GetErrorCode()!=0){$$('JITDSignOcx').Finalize();result = false;}return result;}");
            return client_js;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder str_result = new StringBuilder();
            // Zero-sized object tags; the ids must match the names EpClientJS looks up.
            str_result.AppendLine("<object classid='clsid:6FA144DC-ADDC-75EE-B5D5-7F5519F93C36' width='0' height='0' id='CertInfo' ></object>");
            str_result.AppendLine("<object classid='clsid:B0EF56AD-D711-412D-BE74-A751595F3633' width='0' height='0' id='JITDSignOcx' ></object>");
            str_result.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
            return str_result;
        }


        public override string EpClientAxdName()
        {
            // Returns an empty name on every call.
            string rtnString = "";
            return rtnString;
        }

        public override string ZhengShuType()
        {
            // Fixed values returned the same way whatever the key or object state: ZhengShuType,
            // CheckCert, GetCerType, NeedRootCheck and CheckPinLevel touch no COM object.
            return "2";
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new empty builder on each call, so the caller can append to it.
            StringBuilder str_result = new StringBuilder();
            return str_result;
        }
        public override string CheckCert()
        {
                return "1";
           
        }


        /// <summary>
        /// Returns 1 when the key accepts the password, 0 when it rejects it, and 2 when an
        /// exception occurs.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
               
                    // Replaces the CertInfo field with a new object, so this works before CAInit
                    // but also discards the instance CAInit created; JITDSignOcx is left as it
                    // was.
                    Type objTypeCert = Type.GetTypeFromCLSID(new Guid("6FA144DC-ADDC-75EE-B5D5-7F5519F93C36"));
                    CertInfo = Activator.CreateInstance(objTypeCert);

                if (!CertInfo.GetType().InvokeMember("SXCA_Login", System.Reflection.BindingFlags.InvokeMethod, null, CertInfo, new object[] { strPwd }).ToString().Equals("success"))
                {
                 return 0;
                }
                    return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SXYCCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "SXYCCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Like CheckUserPin, this creates a new CertInfo and keeps it in the field before reading
        /// the identifier.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                Type objTypeCert = Type.GetTypeFromCLSID(new Guid("6FA144DC-ADDC-75EE-B5D5-7F5519F93C36"));
                CertInfo = Activator.CreateInstance(objTypeCert);

                // The same identifier is the lookup name and the decryption key source in
                // GetUserPin.
                return CertInfo.GetType().InvokeMember("SXCA_GetKeyFactoryID", System.Reflection.BindingFlags.InvokeMethod, null, CertInfo, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SXYCCA驱动获取签硬件介质号异常：" + ex.Message + Environment.NewLine + "SXYCCA错误堆栈为：" + ex.StackTrace);
                return "";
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
        /// Registry path under HKEY_CURRENT_USER where stored PINs are kept, one value per device
        /// identifier; it is public and static, so changing it moves every lookup.
        /// </summary>
        public static string REGSOFTKEYNAME = "SOFTWARE\\AlvorioDetecitonTool\\Keys";
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                // An empty result covers both a missing subkey and a missing value.
                string str = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (str != "")
                {
                    
                    // The 3DES key is the device identifier right-padded with '0' and cut to 8
                    // characters; "AB12" becomes "AB120000" and "1234567890" becomes "12345678".
                    return ComFunction.Decrypt3DES(str, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                else
                {
                    return "";
                }
            }
            catch (Exception )
            {
                // A null deviceNum or a failed decryption also ends here, so callers only ever see
                // a PIN or "".
                return "";
            }
        }
        public static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string o = "";
            // Opens the subkey with write access, although only a read follows; a missing subkey
            // returns null and the method returns "".
            RegistryKey opensubkey = root.OpenSubKey(subkey,true);
            if (opensubkey != null)
            {
                try
                {
                    // A missing value makes GetValue return null, and the NullReferenceException
                    // from ToString is caught so the result stays "".
                    o = opensubkey.GetValue(name).ToString();
                }
                catch (Exception)
                {
                }
            }
            return o;
        }		

        public override int CheckPinLevel()
        {
            return 2;
        }

        /// <summary>
        /// Returns a new dictionary on each call holding a fixed sample of original data, a base64
        /// certificate and a base64 signature value, under labels for those three items; the three
        /// keys are distinct, so Add does not throw.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {

            Dictionary<string, string> listT_SignInfo = new Dictionary<string, string>();
            listT_SignInfo.Add("数据原文", "MQ==");
            listT_SignInfo.Add("数据公钥", "MIIB/TCCAaKgAwIBAgIIcrY0UoO8FdwwDAYIKoEcz1UBg3UFADCBjjELMAkGA1UEBhMCQ04xDzANBgNVBAgMBlNoYW5YaTEQMA4GA1UEBwwHVGFpWXVhbjEtMCsGA1UECgwkU2hhblhpIERpZ2l0YWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5MS0wKwYDVQQDDCRTaGFuWGkgRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkwHhcNMTcxMjE1MDgzMDA1WhcNMTgwMzE1MDgzMDA1WjBjMQswCQYDVQQGEwJDTjESMBAGA1UECAwJ5bGx6KW/55yBMRIwEAYDVQQHDAnov5Dln47luIIxGzAZBgNVBAsMEjIyMDEwNTE5NjgwNzIzODYyMjEPMA0GA1UEAwwG5byg5LqUMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEBReS6tb8oEwjLyEkGjK7P0DaKnOcgAH4WsFWRvDRO8ZqVkne2kfCJucBOlaEdpGX7Yzecl5qp/S6SkL+NCVfo6MSMBAwDgYDVR0PAQH/BAQDAgbAMAwGCCqBHM9VAYN1BQADRwAwRAIgH8VjRjzv9XVZ+eX9RlUP/yNMoDkr6CuCaZZCu/0wa30CIDDdCDd31Wax67EN2bdPPv0Z1h2He++oNhYkGL5Tb8te");
            listT_SignInfo.Add("数据签名值", "MIIDRwYKKoEcz1UGAQQCAqCCAzcwggMzAgEBMQwwCgYIKoEcz1UBgxEwDAYKKoEcz1UGAQQCAaCCAgEwggH9MIIBoqADAgECAghytjRSg7wV3DAMBggqgRzPVQGDdQUAMIGOMQswCQYDVQQGEwJDTjEPMA0GA1UECAwGU2hhblhpMRAwDgYDVQQHDAdUYWlZdWFuMS0wKwYDVQQKDCRTaGFuWGkgRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxLTArBgNVBAMMJFNoYW5YaSBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eTAeFw0xNzEyMTUwODMwMDVaFw0xODAzMTUwODMwMDVaMGMxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlsbHopb/nnIExEjAQBgNVBAcMCei/kOWfjuW4gjEbMBkGA1UECwwSMjIwMTA1MTk2ODA3MjM4NjIyMQ8wDQYDVQQDDAblvKDkupQwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAQFF5Lq1vygTCMvISQaMrs/QNoqc5yAAfhawVZG8NE7xmpWSd7aR8Im5wE6VoR2kZftjN5yXmqn9LpKQv40JV+joxIwEDAOBgNVHQ8BAf8EBAMCBsAwDAYIKoEcz1UBg3UFAANHADBEAiAfxWNGPO/1dVn55f1GVQ//I0ygOSvoK4JplkK7/TBrfQIgMN0IN3fVZrHrsQ3Zt08+/RnWHYd776g2FiQYvlNvy14xggELMIIBBwIBATCBmzCBjjELMAkGA1UEBhMCQ04xDzANBgNVBAgMBlNoYW5YaTEQMA4GA1UEBwwHVGFpWXVhbjEtMCsGA1UECgwkU2hhblhpIERpZ2l0YWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5MS0wKwYDVQQDDCRTaGFuWGkgRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkCCHK2NFKDvBXcMAwGCCqBHM9VAYMRBQAwDQYJKoEcz1UBgi0BBQAERzBFAiBzdnxZa3EjNsOeGcFpFoCwFdaC2zAubUQmZbMibuq9wwIhAPgJabnIiImKYa01NsUYpsjZEAVCHDtwioRCL49WsBDq");
            return listT_SignInfo;
        }
    }
}
