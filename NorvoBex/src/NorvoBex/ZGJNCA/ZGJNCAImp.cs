/*
 * Implements one certificate back end for CommonCA that drives two kinds of USB key through COM.
 * One kind holds SM2-style certificates loaded with the EpCertToolLib collection (IsEpHTCA mode);
 * the other is reached through a late-bound control whose SOF_ methods take a container name kept
 * in gsSelectContainer. CAInit must run first to create the COM objects, and CertInit then looks
 * for a signing certificate and sets the mode that the certificate getters, signing, encryption
 * and decryption branch on. For the SOF_ path, a PIN is cached in strPin after a successful login
 * and can be pre-filled from a registry value decrypted with the device number. The class also
 * emits HTML object tags and browser script that repeat the same two-mode logic on the client.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Configuration;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Reflection;
using log4net;

namespace NorvoBex.ZGJNCA
{
    class ZGJNCAImp : CommonCA
    {
        /// <summary>
        /// COM object created from a CLSID in CAInit; the server code uses it only to read one
        /// extension value, by OID, from the signing certificate in CertInit and CheckCert.
        /// </summary>
        private object GMCom;
        /// <summary>
        /// Late-bound control created in CAInit from the same CLSID as the tjcaCtrl object tag in
        /// EpClientObj. Most SOF_ calls go through InvokeMember on it; CheckUserPin and
        /// GetDeviceNum create their own short-lived instance instead.
        /// </summary>
        private object tjcaCtrl = null;
        /// <summary>
        /// Signing certificate picked by InitSignCer. When it is null after loading, CertInit
        /// treats the key as the SOF_ kind.
        /// </summary>
        private EpCertToolLib.CertificateX SignCer;
        private EpCertToolLib.CertificateX EncCer;
        /// <summary>
        /// Filter-and-load collection shared by both Init methods and the verify methods. CAInit,
        /// CheckUserPin and GetDeviceNum each replace it with a new instance, and CAClose sets it
        /// to null.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certX;
        /// <summary>
        /// Mode flag read by the getters. It is set true by CertInit (accepted certificate type),
        /// CheckUserPin and GetDeviceNum, and set false only by InitSignCer when no certificate
        /// matches.
        /// </summary>
        private bool IsEpHTCA = false;
        /// <summary>
        /// Returned as-is by GetProgID: an array of two empty strings.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// Container name for SOF_ calls. It stays empty until CertInit, CheckUserPin or
        /// GetDeviceNum has parsed a user list.
        /// </summary>
        private string gsSelectContainer = "";
        /// <summary>
        /// The same 208 is passed as the type to iWebNet.Init in the script that EpClientJS builds.
        /// </summary>
        public override int CAType()
        {
            return 208;
        }

        /// <summary>
        /// Sets the collection filter (quiet mode, crypto interface 3, provider module, key usage
        /// 0x20 = 32, issuer from GetIssuer), then loads and picks a certificate. Callers ignore
        /// the bool and test SignCer instead. Any exception, such as certX being null, makes it
        /// return false. In that case SignCer may keep its earlier value.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                this.certX.Quiet = 1;
                this.certX.CryptoInterface = 3;
                this.certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                this.certX.CF_KeyUsage = 0x00000020;
                this.certX.CF_Issuer_Contains = GetIssuer();
                // Load returns a count of matches. 0 clears the certificate and the mode, 1 takes
                // the only match, and anything higher lets the user choose.
                int iRet = this.certX.Load();
                if (iRet == 0)
                {
                    this.SignCer = null;
                    IsEpHTCA = false;
                    return false;
                }
                else if (iRet == 1)
                {
                    this.SignCer = this.certX.GetAt(0);
                    this.SignCer.Quiet = 1;
                    return true;
                }
                else
                {
                    // If the selection dialog yields null, setting Quiet on the next line throws,
                    // and the catch returns false with SignCer left null.
                    this.SignCer = this.certX.SelectCertificateDialog();

                    this.SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        //加密证书: 用于证书加密  
        public bool InitEncCer()
        {
            // Same load sequence as InitSignCer but with key usage 0x10 (16 in the generated
            // script), and it fills EncCer. Unlike InitSignCer, it does not touch IsEpHTCA when
            // nothing matches.
            try
            {
                this.certX.Quiet = 1;
                this.certX.CryptoInterface = 3;
                this.certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                this.certX.CF_KeyUsage = 0x00000010;
                this.certX.CF_Issuer_Contains = GetIssuer();
                int iRet = this.certX.Load();
                if (iRet == 0)
                {
                    this.EncCer = null;
                    return false;
                }
                else if (iRet == 1)
                {
                    this.EncCer = this.certX.GetAt(0);
                    this.EncCer.Quiet = 1;
                    return true;
                }
                else
                {
                    this.EncCer = this.certX.SelectCertificateDialog();

                    this.EncCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Creates the certificate collection and the two late-bound COM objects; the CAType
        /// argument is not read. Any exception during creation is logged and yields 0; otherwise
        /// the result is 1.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                this.certX = new EpCertToolLib.CertificateCollectionXClass();

                Type tjType = Type.GetTypeFromCLSID(new Guid("5C8DDB56-DF2A-495C-B9E1-1FEF979699FF"));
                this.tjcaCtrl = Activator.CreateInstance(tjType);

                Type GMComType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                this.GMCom = Activator.CreateInstance(GMComType);

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZGJNCA驱动初始化异常：" + ex.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Drops the COM references. Afterwards the verify methods recreate certX lazily, but
        /// CertInit and the SOF_ paths end in their catch blocks until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            this.tjcaCtrl = null;
            this.certX = null;
            this.SignCer = null;
            this.EncCer = null;
            this.GMCom = null;
        }
        /// <summary>
        /// 获取证书颁发者信息
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            // Reads the issuer filter from app settings and falls back to a fixed DN string when
            // the key is missing or empty. The result feeds the CF_Issuer_Contains filter here and
            // is spliced into the InitSignCer and InitEncCer script functions in EpClientJS.
            string issuer = ConfigurationManager.AppSettings["JNEPHTCAIssuer"];
            if (String.IsNullOrEmpty(issuer))
                issuer = "C=CN,O=BJCA,OU=BJCA,CN=Beijing SM2 CA";
            return issuer;
        }

        public static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";
        private string strPin = "";
        /// <summary>
        /// All three parameters are unused. It returns 1 when an accepted signing certificate is
        /// found or when a SOF_ container was parsed, and 0 on rejection or exception.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                InitSignCer();
                if (this.SignCer != null)//国密证书
                {
                    InitEncCer();
                    // The extension is read from the certificate body by the fixed OID. Dots are
                    // stripped from the result so that only its digit sequence is compared with
                    // the two accepted type codes.
                    string strCertType = this.GMCom.GetType().InvokeMember("SOF_GetCertInfoByOid", BindingFlags.InvokeMethod, null, this.GMCom, new Object[] { this.SignCer.Content, "1.2.156.112562.2.1.1.30" }).ToString().Replace(".", "");
                    if (strCertType == "1000483" || strCertType == "20221037")//节能环保证书类型
                    {
                        IsEpHTCA = true;
                        return 1;
                    }
                    else
                    {
                        // On rejection it shows a message box and returns 0 without changing
                        // IsEpHTCA, so a true value left by an earlier call stays in effect.
                        System.Windows.Forms.MessageBox.Show("非节能采购平台发放数字证书，无法使用！");
                        return 0;
                    }
                }
                else//小证书
                {
                    // The container is the text after the first "||" in the user list. For
                    // "user||c1" IndexOf gives 4, so the start is 6 and the length is 8-4-2 = 2,
                    // giving "c1". Without "||", IndexOf is -1, so the result is the whole list
                    // minus its first character.
                    this.tjcaCtrl.GetType().InvokeMember("TJCA_LogInit", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { });
                    String sUserList = this.tjcaCtrl.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { }).ToString();

                    gsSelectContainer = sUserList.Substring(sUserList.IndexOf("||") + 2, (sUserList.Length - sUserList.IndexOf("||") - 2));
                    return 1;
                }

            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZGJNCA证书初始化异常：" + ex.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// In IsEpHTCA mode it returns SerialNumber, reloading SignCer first if it is null.
        /// Otherwise it reruns CertInit to refresh gsSelectContainer, then exports the certificate
        /// and asks for info item 2. The other getters do not refresh the container and rely on an
        /// earlier CertInit.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (IsEpHTCA)
                {
                    if (SignCer == null)
                        InitSignCer();
                    return this.SignCer.SerialNumber;
                }
                CertInit(1, "", "");

                String szCertB64 = this.tjcaCtrl.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer }).ToString();
                String szRtn = this.tjcaCtrl.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { szCertB64, 2 }).ToString();
                return szRtn;
            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZGJNCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// IsEpHTCA mode returns FriendlyName. The SOF_ mode asks for info item 7 and keeps the
        /// text after the first "CN=". For "O=x,CN=abc" the index is 4, so the start is 7 and the
        /// length is 10-4-3 = 3, giving "abc".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (IsEpHTCA)
                {
                    if (SignCer == null)
                        InitSignCer();
                    return this.SignCer.FriendlyName;
                }

                String szCertB64 = this.tjcaCtrl.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer }).ToString();
                String Rtn = this.tjcaCtrl.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { szCertB64, 7 }).ToString();
                Rtn = Rtn.Substring(Rtn.IndexOf("CN=") + 3, Rtn.Length - Rtn.IndexOf("CN=") - 3);


                return Rtn;
            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZGJNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// The SOF_ mode asks for info item 6 and keeps everything after the first "notafter:" (9
        /// characters). If that marker is absent, IndexOf is -1 and the result is the text from
        /// index 8 onward.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (IsEpHTCA)
                {
                    if (SignCer == null)
                        InitSignCer();
                    return this.SignCer.NotAfterSystemTime;
                }
                String szCertB64 = this.tjcaCtrl.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer }).ToString();
                String Rtn = this.tjcaCtrl.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { szCertB64, 6 }).ToString();
                Rtn = Rtn.Substring(Rtn.IndexOf("notafter:") + 9, Rtn.Length - Rtn.IndexOf("notafter:") - 9);


                return Rtn;
            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZGJNCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is not read. Both modes return issuer information: the Issuer property of the
        /// signing certificate, or SOF_ info item 5.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (IsEpHTCA)
                {
                    if (SignCer == null)
                        InitSignCer();
                    return this.SignCer.Issuer;
                }
                String szCertB64 = this.tjcaCtrl.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer }).ToString();
                String Rtn = this.tjcaCtrl.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { szCertB64, 5 }).ToString();



                return Rtn;
            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZGJNCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate body, the same value the script's SignCert writes into
        /// the PublicKey field.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (IsEpHTCA)
                {
                    if (SignCer == null)
                        InitSignCer();
                    return this.SignCer.Content;
                }
                String szCertB64 = this.tjcaCtrl.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer }).ToString();
                return szCertB64;
            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZGJNCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + ex.StackTrace);
                return "";


            }
        }
        /// <summary>
        /// CertInit runs on every call, before the try, to reselect the certificate and container;
        /// nDigest is unused. IsEpHTCA mode signs with PKCS1String and needs no PIN here. The SOF_
        /// mode logs in first and returns "" on cancel, an empty PIN or a wrong PIN.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            CertInit(1, "", "");
            try
            {
                if (IsEpHTCA)
                {
                    if (SignCer == null)
                        InitSignCer();
                    return this.SignCer.PKCS1String(strData);
                }


                String Rtn = "";


                // When the helper executable exists beside the application, strPin is replaced by
                // the registry-stored PIN for the current device. It becomes "" if nothing is
                // stored, which forces the prompt below. GetDeviceNum also recreates certX, reruns
                // InitSignCer and resets gsSelectContainer.
                if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\DetectionTool2.exe"))
                {
                    Rtn = GetUserPin(GetDeviceNum());
                    strPin = Rtn;

                }



                // A cached or stored PIN is tried silently first; the dialog appears only if that
                // login fails.
                if (strPin != "" && strPin != null)
                {
                    bool isRight = this.tjcaCtrl.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer, strPin }).ToString() == "True" ? true : false;
                    if (!isRight)
                    {
                        // The dialog reports cancel through exit == "exit" and the typed PIN
                        // through passText. Each failure path clears strPin, so the next call
                        // prompts again.
                        frmPassWord frm = new frmPassWord();
                        frm.ShowDialog();
                        Rtn = frm.passText;
                        if (frm.exit == "exit")
                        {
                            strPin = "";
                            return "";
                        }

                        if (Rtn == "")
                        {
                            strPin = "";
                            MessageBox.Show("Ukey密码不能为空！");
                            return "";
                        }
                        bool chk = this.tjcaCtrl.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer, Rtn }).ToString() == "True" ? true : false;

                        if (!chk)
                        {
                            strPin = "";
                            MessageBox.Show("Ukey密码输入错误！");
                            return "";
                        }
                        // A successful manual login is cached so that later SignData and
                        // GetDecryptSK calls can log in without a prompt.
                        strPin = Rtn;

                    }
                }
                else
                {
                    frmPassWord frm = new frmPassWord();
                    frm.ShowDialog();
                    Rtn = frm.passText;
                    if (frm.exit == "exit")
                    {
                        strPin = "";
                        return "";
                    }

                    if (Rtn == "")
                    {
                        strPin = "";
                        MessageBox.Show("Ukey密码不能为空！");
                        return "";
                    }
                    bool isRight = this.tjcaCtrl.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer, Rtn }).ToString() == "True" ? true : false;
                    if (isRight)
                    {
                        strPin = Rtn;
                    }
                    else
                    {
                        strPin = "";
                        MessageBox.Show("Ukey密码输入错误！");
                        return "";
                    }
                }
                // Signing uses the container selected by the CertInit call at the top of this
                // method, after the login above has succeeded.
                string s = this.tjcaCtrl.GetType().InvokeMember("SOF_SignData", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer, strData }).ToString();
                return s; ;
            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZGJNCA签名异常：" + ex.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";


            }
        }

        /// <summary>
        /// Only the original data, certificate and signature are used; digest, address, port and
        /// server flag are ignored. The Base64 certificate text is passed as its UTF-8 bytes to
        /// X509Certificate2. An issuer containing the marker text routes verification to the SOF_
        /// control, where "True" gives "1". Otherwise EpCertToolLib verifies, and a PKCS1Verify
        /// result of 0 gives "1". Exceptions give "0" and log the data, certificate and signature.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                X509Certificate2 bCert = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(strCer));
                if (bCert.Issuer.Contains("TJCA"))
                {
                    var sss = this.tjcaCtrl.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { strCer, strOrgData, StrDs }).ToString();
                    if (sss == "True")
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }

                }
                else
                {
                    // certX may be null after CAClose or before CAInit, so it is created here on
                    // demand.
                    if (this.certX == null)
                        this.certX = new EpCertToolLib.CertificateCollectionXClass();

                    EpCertToolLib.CertificateX verifyCer = this.certX.CreateCertificateBase64(strCer);

                    var a = verifyCer.PKCS1Verify(StrDs, strOrgData).ToString();

                    if (a == "0")
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }


            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZGJNCA验签异常：" + ex.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Certificates whose issuer contains the marker text are checked by a web service whose
        /// URL comes from the ZGJNCAVerifyURL setting, with a 5000 ms timeout. A nonzero result
        /// gives "1" and zero gives "0". The local branch maps a PKCS1Verify result of 0 to "0" and
        /// any other value to "1", whereas DataVerify maps the same 0 to "1". Any exception returns
        /// "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {


            string AppID = "<APP_ID>";
            string OperID = "CertCheck";
            string OperID1 = "VerifyData";
            try
            {
                X509Certificate2 bCert = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(Cer));
                if (bCert.Issuer.Contains("TJCA"))
                {

                    var vallaTixs = new global::AGWService();
                    vallaTixs.Timeout = 5000;
                    vallaTixs.Url = ConfigurationManager.AppSettings["ZGJNCAVerifyURL"];
                    var req = new AGWServiceMELRILIX.CkCertReq();
                    req.appID = AppID;
                    req.operID = OperID;
                    req.cert = Cer;

                    var req1 = new AGWServiceMELRILIX.P1VerifyReq();
                    req1.appID = AppID;
                    req1.operID = OperID1;
                    req1.orgData = OrgDate;
                    req1.sigCert = Cer;
                    req1.signedData = Ds;

                    // Only the P1Verify request built just above is sent; its app ID and operation
                    // ID come from the locals at the top of the method.
                    var resp = vallaTixs.WS_P1Verify(req1);
                    if (resp.result != 0)
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }
                else
                {
                    if (this.certX == null)
                        this.certX = new EpCertToolLib.CertificateCollectionXClass();
                    EpCertToolLib.CertificateX verifyCer = this.certX.CreateCertificateBase64(Cer);

                    var a = verifyCer.PKCS1Verify(Ds, OrgDate).ToString();

                    if (a == "0")
                    {
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }
                }
            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZGJNCA服务器验签异常：" + ex.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        //加密证书：加密模块（秘钥交换证书）
        public override string GetCertEncrypt()
        {
            // Returns the encryption (exchange) certificate. IsEpHTCA mode loads EncCer if it is
            // null; the SOF_ mode exports it from the selected container.
            try
            {
                if (IsEpHTCA)
                {
                    if (EncCer == null)
                        InitEncCer();
                    return this.EncCer.Content;
                }

                String szEncCert = this.tjcaCtrl.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer }).ToString();
                return szEncCert;
            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZGJNCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + ex.StackTrace);
                return "";


            }
        }
        //使用读Key的加解密    
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // The presence of a file at strCertPath chooses between encrypting to a certificate
            // file and encrypting to the certificate on the inserted key.
            if (System.IO.File.Exists(strCertPath))//使用空白UKey
            {
                ShowLog("\tZGJNCA使用软证书加密");
                // Strips the PEM armor lines and then every CR and LF, leaving bare Base64 text.
                // That text is what both CreateCertificateBase64 and SOF_EncryptData receive.
                string szEncCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                szEncCert = szEncCert.Replace("\r", "");
                szEncCert = szEncCert.Replace("\n", "");
                // This parse happens before the try, so an unreadable file or bad certificate
                // throws to the caller instead of returning "".
                X509Certificate2 bCert = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(szEncCert));
                string s = bCert.Issuer;
                bool isBjcaCer = false;
                // Exact string match against the Issuer text as X509Certificate2 formats it: ", "
                // separators with CN first. This is the reverse order of the GetIssuer default, so
                // that value cannot be compared directly.
                if (s == "CN=Beijing SM2 CA, OU=BJCA, O=BJCA, C=CN")
                {
                    isBjcaCer = true;
                }


                try
                {

                    if (isBjcaCer)
                    {
                        szEncCert = szEncCert.Replace("\r", "");
                        szEncCert = szEncCert.Replace("\n", "");
                        // This uses the certX instance created by CAInit or a later replacement;
                        // it is not created lazily on this path.
                        EpCertToolLib.CertificateX fileCer = this.certX.CreateCertificateBase64(szEncCert);
                        return fileCer.PublicEncrypt(strData);
                    }

                    string sEncryptData = this.tjcaCtrl.GetType().InvokeMember("SOF_EncryptData", BindingFlags.InvokeMethod, null, tjcaCtrl, new Object[] { szEncCert, strData }).ToString();
                    return sEncryptData;
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, "ZGJNCA证书公钥加密异常：" + exp.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + exp.StackTrace);
                    return "";
                }
            }
            else//使用CA锁
            {
                ShowLog("\tZGJNCA使用CA锁加密");
                try
                {
                    // IsEpHTCA mode reloads EncCer on every call before encrypting. The SOF_ mode
                    // exports the exchange certificate of gsSelectContainer and encrypts to it.
                    if (IsEpHTCA)
                    {
                        InitEncCer();
                        return EncCer.PublicEncrypt(strData);
                    }
                    String szEncCert = this.tjcaCtrl.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer }).ToString();
                    string sEncryptData = this.tjcaCtrl.GetType().InvokeMember("SOF_EncryptData", BindingFlags.InvokeMethod, null, tjcaCtrl, new Object[] { szEncCert, strData }).ToString();
                    return sEncryptData;
                }
                catch (Exception exp)
                {
                    WriteLog(LogLevel.Error, "ZGJNCA读Key加密异常：" + exp.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + exp.StackTrace);
                    return "";
                }
            }
        }

        public override string GetDecryptSK(string strData)
        {

            // IsEpHTCA mode reloads EncCer and decrypts with its private key, with no PIN handling
            // in this method. The SOF_ mode uses the same PIN sequence as SignData, but it does
            // not call CertInit, so gsSelectContainer must already be set.
            try
            {

                if (IsEpHTCA)
                {
                    this.InitEncCer();
                    return this.EncCer.PrivateDecrypt(strData);

                }
                string Rtn = "";


                // As in SignData, the stored PIN lookup goes through GetDeviceNum, which replaces
                // certX and reparses the container.
                if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\DetectionTool2.exe"))
                {
                    Rtn = GetUserPin(GetDeviceNum());
                    strPin = Rtn;
                }



                if (strPin != "" && strPin != null)
                {
                    bool isRight = this.tjcaCtrl.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer, strPin }).ToString() == "True" ? true : false;
                    if (!isRight)
                    {
                        frmPassWord frm = new frmPassWord();
                        frm.ShowDialog();
                        Rtn = frm.passText;

                        if (frm.exit == "exit")
                        {
                            strPin = "";
                            return "";
                        }

                        if (Rtn == "")
                        {
                            strPin = "";
                            MessageBox.Show("Ukey密码不能为空！");
                            return "";
                        }
                        bool chk = this.tjcaCtrl.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer, Rtn }).ToString() == "True" ? true : false;

                        if (!chk)
                        {
                            strPin = "";
                            MessageBox.Show("Ukey密码输入错误！");
                            return "";
                        }
                        strPin = Rtn;

                    }
                }
                else
                {
                    frmPassWord frm = new frmPassWord();
                    frm.ShowDialog();
                    Rtn = frm.passText;
                    if (frm.exit == "exit")
                    {
                        strPin = "";
                        return "";
                    }

                    if (Rtn == "")
                    {
                        strPin = "";
                        MessageBox.Show("Ukey密码不能为空！");
                        return "";
                    }
                    bool isRight = this.tjcaCtrl.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer, Rtn }).ToString() == "True" ? true : false;
                    if (isRight)
                    {
                        strPin = Rtn;
                    }
                    else
                    {
                        strPin = "";
                        MessageBox.Show("Ukey密码输入错误！");
                        return "";
                    }
                }
                // Decryption runs only after a successful login in one of the branches above;
                // every failed branch has already returned "".
                string s = this.tjcaCtrl.GetType().InvokeMember("SOF_DecryptData", BindingFlags.InvokeMethod, null, this.tjcaCtrl, new Object[] { gsSelectContainer, strData }).ToString();
                return s;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "ZGJNCA数据解密异常：" + ex.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }




        /// <summary>
        /// Builds the client script. Each EpCaObj method mirrors a server method: it uses the
        /// signing and encryption certificates when isEpCA is set and the tjcaCtrl SOF_ calls
        /// otherwise. The ids passed to $$ match the object tags from EpClientObj.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();

            string urlshow = "";
            if (HttpContext.Current != null)
            {
                // The password page URL carries the current millisecond (0 to 999) as id, plus a
                // title and a prompt. Without an HTTP context it stays "", and CheckPin2 then
                // opens an empty URL.
                urlshow = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=密码输入框&Info=请输入密码:";
            }
            string issuer = GetIssuer();

            // Page-level state mirroring the server fields. strPin caches the PIN,
            // gsSelectContainer the container, and certPID the serial used by Decrypt to notice a
            // changed key.
            sb.AppendLine("var strPin='';var gsSelectContainer = '';var certPID = '';");
            // Splits the user list on "||" and takes element 1. For "a||b||c" this yields "b",
            // whereas the server's Substring after the first "||" yields "b||c".
            sb.AppendLine("function ZgjncaInit() {var sUserList = $$('tjcaCtrl').SOF_GetUserList();var UserInfo = sUserList.split('||');gsSelectContainer = UserInfo[1];}");
            sb.AppendLine("var isTJCA = ''; var isEpCA = '';");
            sb.AppendLine("var SignCer=null; var EncCer=null; ");
            // Key usage '32' is the decimal form of the server's 0x20. Unlike the server version,
            // any Load result other than 1, including 0, opens the selection dialog.
            sb.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '"+issuer+"';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // Key usage '16' is the decimal form of the server's 0x10; otherwise this follows the
            // same steps as the script's InitSignCer.
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '"+issuer+"';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // isEpCA is set to true before the type check, so it stays true even when the
            // certificate type is rejected. The SOF_ branch only parses the container and reports
            // success.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); if(SignCer!= null){ InitEncCer(); isEpCA = true;var rtn = $$('GMCom').SOF_GetCertInfoByOid(SignCer.Content,'1.2.156.112562.2.1.1.30'); if(rtn =='1000483'|| rtn == '20221037') return true; else{ThrowEx('非节能采购平台发放数字证书，无法使用!'); return false;} return true; }else{ ZgjncaInit();return true; }}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() {try{ if(isEpCA){ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }else{ZgjncaInit(); var rtn =$$('tjcaCtrl').SOF_GetCertInfo($$('tjcaCtrl').SOF_ExportUserCert(gsSelectContainer),2);$$('[PID]SN').value=rtn; return rtn;}}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN =function() { try{ if(isEpCA){ var rtn = SignCer.FriendlyName; $$('[PID]CN').value=rtn; return rtn; } else{ZgjncaInit(); var rtn1 = $$('tjcaCtrl').SOF_GetCertInfo($$('tjcaCtrl').SOF_ExportUserCert(gsSelectContainer),7);var rtn = rtn1.substring(rtn1.indexOf('CN=')+3,rtn1.length);$$('[PID]CN').value=rtn; return rtn;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function() { try{ if(isEpCA){ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn; } else{ZgjncaInit(); var rtn =$$('tjcaCtrl').SOF_ExportUserCert(gsSelectContainer); $$('[PID]PublicKey').value=rtn; return rtn;}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert =function() { try{ if(isEpCA){ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; } else{ZgjncaInit(); var rtn = $$('tjcaCtrl').SOF_ExportExChangeUserCert(gsSelectContainer); $$('[PID]EPublicKey').value=rtn; return rtn;}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ if(isEpCA){ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }else{ZgjncaInit(); var rtn = $$('tjcaCtrl').SOF_GetDeviceInfo(gsSelectContainer, 520); $$('[PID]DeviceNum').value=rtn; return rtn;}}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // The SOF_ branch reads info item 18 from the exchange certificate and removes one
            // trailing space if present.
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID =function() {try{ if(isEpCA){ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }else{ ZgjncaInit();var rtn = $$('tjcaCtrl').SOF_GetCertInfo($$('tjcaCtrl').SOF_ExportExChangeUserCert(gsSelectContainer),18);if(rtn.lastIndexOf(' ')==rtn.length-1){rtn = rtn.substr(0,rtn.length-1);} $$('[PID]CK').value=rtn;return rtn;}}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //----签章处理-----
            sb.AppendLine("var iWebNet={config:{rootUrl:\"https://signclient.example\",catype:-1,def_port:'21345' ,port:'21345'},Init:function(catype,port){if(!catype)return;iWebNet.config.catype=catype;csp=$.cookie(catype+'_port');if(csp){iWebNet.config.port=csp}if(port){iWebNet.config.def_port=port}iWebNet.connect(iWebNet.config).done(function(data){if(data.CAType==iWebNet.config.catype){$.cookie(catype+\"_port\",port)}else{iWebNet.recon(catype)}}).fail(function(data){iWebNet.recon(catype)})},recon:function(catype){var i=iWebNet.config.def_port;for(;i<iWebNet.config.def_port+1;i++){iWebNet.config.port=i;iWebNet.connect(iWebNet.config).done(function(data){i=999999;$.cookie(catype+\"_port\",i)})}if(i==1000000){}else{iWebNet.showMsg('程序启动失败，请重装驱动后重启电脑尝试。')}},connect:function(cfg){$.support.cors=true;return $.ajax({type:'get',dataType:'json',async:false,beforeSend: function(){},url:cfg.rootUrl+\":\"+cfg.port,timeout:150})},showMsg:function(s){if(!window.alvorio){alert(s)}else{alert(s)}},PostMsg:function(data){var rtn='';$.ajax({type:'post',dataType:'json',async:false,beforeSend: function(){},data:JSON.stringify(data),url:iWebNet.config.rootUrl+\":\"+iWebNet.config.port,timeout:6000}).done(function(d){rtn=d}).fail(function(jqXHR,textStatus,errorThrown){throw errorThrown;});return rtn},Prepare:function(qrtype){return{'body':{'qrinfo':{'qrcodetype':qrtype}}}}};");
            // iWebNet, defined on the line above, remembers the local client port in a cookie
            // named after the CA type (using the jquery.cookie script from EpClientJS4JS), probes
            // it with a 150 ms timeout, and posts JSON synchronously with a 6000 ms timeout.
            // QianZhangInfo initialises it with type '208' and copies the returned ext Image into
            // the QZ field, or "" when the reply is empty.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo=function(){try{iWebNet.Init('208'); var CPData={ 'body':{'qrinfo':{'ext':{'PDFType':'138', 'LicenseKey':'<LICENSE_KEY>'},'qrcodetype': 'QianZhangInfo'}}}; var rtnQZInfo=iWebNet.PostMsg(CPData);var rtn=''; if(rtnQZInfo!='') rtn=rtnQZInfo.body.qrinfo.ext['Image'];$$('[PID]QZ').value=rtn;return rtn}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!')}}");
            //------参数区域：函数列表-------
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function() {try{  if(isEpCA){ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }else{ZgjncaInit(); var rtn2 =$$('tjcaCtrl').SOF_GetCertInfo($$('tjcaCtrl').SOF_ExportUserCert(gsSelectContainer),6);var rtn = rtn2.substring(rtn2.indexOf('notafter:')+9,rtn2.length);$$('[PID]YXQ').value=rtn; return rtn;}}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // The SOF_ branch tries the cached PIN through CheckPin and falls back to the
            // CheckPin2 prompt. A prompt result of 0 ends the call with "" before SOF_SignData
            // runs.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ if(isEpCA){ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}else{ $$('[PID]OrgData').value=OrgData;ZgjncaInit(); var rtn = '';ZgjncaInit(); if(strPin!=null && strPin!=''){var flag1 = CheckPin(strPin);if(flag1!=1){var f = CheckPin2();if(f==0){return '';}} }else{ var f = CheckPin2();if(f==0){return '';} } rtn = $$('tjcaCtrl').SOF_SignData(gsSelectContainer, OrgData); $$('[PID]DS').value=rtn; return rtn; }}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false when the certificate or the signature is empty. An issuer without the
            // marker text is verified locally, where a PKCS1Verify result of 0 means true;
            // otherwise the SOF_ control verifies.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo); var issuer = VerCer.Issuer; if(issuer.indexOf('TJCA')== -1){ if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }else{ ZgjncaInit(); return $$('tjcaCtrl').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo); } }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Like the server CA-key path: IsEpHTCA mode reloads EncCer on each call, and the SOF_
            // mode encrypts to the exported exchange certificate.
            sb.AppendLine("EpCaObj.prototype.Encrypt =  function(OrgData) {try{ if(isEpCA){ InitEncCer(); return EncCer.PublicEncrypt(OrgData);}else{ZgjncaInit();return $$('tjcaCtrl').SOF_EncryptData($$('tjcaCtrl').SOF_ExportExChangeUserCert(gsSelectContainer), OrgData);}} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Returns "" for empty input. The SOF_ branch stores the key's serial (info item 2) in
            // certPID and clears strPin when a later call finds a different serial, so a PIN
            // cached for one key is not tried on another.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {try{ if(isEpCA){ if (JiaMiData == '')return '';InitEncCer(); return EncCer.PrivateDecrypt(JiaMiData);}else{if(JiaMiData =='') return '';ZgjncaInit();if(certPID == ''){var ExportUserCert1 = $$('tjcaCtrl').SOF_ExportUserCert(gsSelectContainer);certPID = $$('tjcaCtrl').SOF_GetCertInfo(ExportUserCert1,2);}else{var ExportUserCert2 = $$('tjcaCtrl').SOF_ExportUserCert(gsSelectContainer);if(certPID != $$('tjcaCtrl').SOF_GetCertInfo(ExportUserCert2,2)){strPin='';certPID = $$('tjcaCtrl').SOF_GetCertInfo(ExportUserCert2,2)}} var rtn = '';if(strPin!=null && strPin!=''){var flag1 = CheckPin(strPin);if(flag1!=1){var f = CheckPin2();if(f==0){return '';}} }else{var f = CheckPin2();if(f==0){return '';} } rtn = $$('tjcaCtrl').SOF_DecryptData(gsSelectContainer, JiaMiData); return rtn;}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(isEpCA){ return SignCer.Issuer;}else{ZgjncaInit();return $$('tjcaCtrl').SOF_GetCertInfo($$('tjcaCtrl').SOF_ExportUserCert(gsSelectContainer),5);}}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 2 for an empty password. IsEpHTCA mode calls the iWebOA control's
            // CheckUserPin with the same arguments as the server's CheckUserPin; the SOF_ mode
            // logs in and updates strPin. Any exception gives 0.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd == '') return 2; if(isEpCA){ return $$('iWebOA').CheckUserPin(28, pwd, '');} else{ZgjncaInit(); var rtn = $$('tjcaCtrl').SOF_Login(gsSelectContainer, pwd); if(rtn == true){strPin = pwd;return 1;}else{strPin='';} return 0; }}catch(ex){return 0;}}");
            // Page-level helper used by SignData and Decrypt: 2 for empty, 1 after a successful
            // login with strPin cached, and 0 with strPin cleared otherwise.
            sb.AppendLine("function CheckPin(pwd) { if(pwd==''){strPin = ''; return 2;}var rtn = $$('tjcaCtrl').SOF_Login(gsSelectContainer, pwd);if(rtn==true){strPin = pwd; return 1;}else{strPin = '';return 0;}}");
            // Opens the password page modally; undefined means the dialog was closed and gives 0.
            // An empty or wrong PIN shows the matching alert and also gives 0.
            sb.AppendLine("function CheckPin2() { var pwd=window.showModalDialog('"+urlshow+"', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if(pwd==undefined){return 0;}  var flag = CheckPin(pwd);if(flag==1){ strPin = pwd; return 1;}else{strPin ='';if(pwd==''){alert('Ukey密码不能为空！');}else{alert('Ukey密码输入错误！');}return 0;} }");
            //----------验证证书是否有效--------
            sb.AppendLine("EpCaObj.prototype.CheckCert = function () { try{ if(isEpCA){ var rtn = $$('GMCom').SOF_GetCertInfoByOid(SignCer.Content,'1.2.156.112562.2.1.1.30'); if(rtn =='1000483'|| rtn == '20221037'){return  JSON.stringify({ code: '1', errormsg: '' });}else{return  JSON.stringify({ code: '0', errormsg: '非节能采购平台发放数字证书，无法使用' });}}else{return  JSON.stringify({ code: '0', errormsg: '非节能采购平台发放数字证书，无法使用'}); }}catch(ex){ThrowEx('读取渠道号出现异常，请检查锁是否插好!');}}");
            return sb;
        }

        /// <summary>
        /// Zero-size object tags whose ids are the names the generated script passes to $$. The
        /// tjcaCtrl and GMCom class ids are the same CLSIDs CAInit instantiates on the server.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strB = new StringBuilder();
            strB.AppendLine("<object classid='clsid:5C8DDB56-DF2A-495C-B9E1-1FEF979699FF' height='0' width='0' id='tjcaCtrl'></object>");
            strB.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='MELRILIXAx' ></object>");
            strB.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");//CertificateX证书类  新证书控件            
            strB.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            strB.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            strB.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='GMCom' style='display:none'></object>");
            return strB;
        }

        /// <summary>
        /// Unlike EpClientJS, this reads HttpContext.Current without a null check, so it must run
        /// inside a request. It includes the cookie plugin that iWebNet's $.cookie calls rely on.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strJS4JS = new StringBuilder();
            string appPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            strJS4JS.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "UI/jquery.cookie.js\"></script>");
            return strJS4JS;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        #region 关于锁的活体验证

        /// <summary>
        /// Uses a fresh tjcaCtrl instance and a fresh certX, then InitSignCer decides the mode. In
        /// the SOF_ mode it returns 1 after a successful login (caching the PIN) and 0 otherwise.
        /// For keys with a signing certificate it sets IsEpHTCA and passes through the control's
        /// code, caching the PIN on 1. Exceptions give 2.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            Object m_oCtrl = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("5C8DDB56-DF2A-495C-B9E1-1FEF979699FF")));

            try
            {
                this.certX = new EpCertToolLib.CertificateCollectionXClass();

                InitSignCer();


                if (this.SignCer == null)//小证书
                {
                    m_oCtrl.GetType().InvokeMember("TJCA_LogInit", BindingFlags.InvokeMethod, null, m_oCtrl, new Object[] { });
                    String sUserList1 = m_oCtrl.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod, null, m_oCtrl, new Object[] { }).ToString();
                    // Reparses the container the same way as CertInit and overwrites the shared
                    // gsSelectContainer.
                    gsSelectContainer = sUserList1.Substring(sUserList1.IndexOf("||") + 2, (sUserList1.Length - sUserList1.IndexOf("||") - 2));
                    bool isRight = m_oCtrl.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, m_oCtrl, new Object[] { gsSelectContainer, strPwd }).ToString() == "True" ? true : false;
                    if (isRight)
                    {
                        strPin = strPwd;
                        return 1;
                    }
                    else
                        return 0;
                }


                AxIWEBOALib.AxDocEdit m_openOffice = null;
                Form hostForm = null;
                IsEpHTCA = true;
                try
                {

                    // The ActiveX control is placed in an unshown Form between BeginInit and
                    // EndInit so that it is sited and initialised before CheckUserPin is called on
                    // it.
                    m_openOffice = new AxIWEBOALib.AxDocEdit();
                    hostForm = new System.Windows.Forms.Form();
                    ((System.ComponentModel.ISupportInitialize)(m_openOffice)).BeginInit();
                    hostForm.Controls.Add(m_openOffice);
                    ((System.ComponentModel.ISupportInitialize)(m_openOffice)).EndInit();

                    // The result is returned unchanged unless it is 1, in which case the PIN is
                    // also cached.
                    int rtn = m_openOffice.CheckUserPin(28, strPwd, "");
                    if (rtn == 1)
                    {
                        strPin = strPwd;
                        return 1;
                    }
                    else
                    {
                        return rtn;
                    }


                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "ZGJNCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + e.StackTrace);
                    return 2;
                }
                finally
                {
                    // The host form is closed and the control disposed on every exit from the
                    // inner try.
                    if (hostForm != null)
                        hostForm.Close();
                    m_openOffice.Dispose();
                }
            }

            catch (Exception e1)
            {
                ShowLog("ZGJNCA驱动密码校验失败：" + e1.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + e1.StackTrace);

                return 2;
            }
            finally
            {
                m_oCtrl = null;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        #endregion

        #region 获取解密锁密码

        //获取解密加密锁的密码
        public static string GetUserPin(string deviceNum)
        {
            // The registry value for the device number is 3DES-decrypted with an 8-character key
            // made from that number. "12345" becomes "12345000", and "ABCDEFGHIJ" becomes
            // "ABCDEFGH". An empty stored value or any exception gives "".
            try
            {
                string pwd = GetRegistryData(Microsoft.Win32.Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (pwd != "")
                    return ComFunction.Decrypt3DES(pwd, (deviceNum.PadRight(8, '0')).Substring(0, 8));
                return "";
            }
            catch (Exception e)
            {
                return "";
            }

        }

        /// <summary>
        /// Opens the subkey under root (with write access) and returns the named value as text. A
        /// missing subkey gives "". A missing value makes GetValue return null, so ToString throws,
        /// and the catch leaves "".
        /// </summary>
        public static string GetRegistryData(Microsoft.Win32.RegistryKey root, string subkey, string name)
        {

            string s = "";
            RegistryKey rk = root.OpenSubKey(subkey, true);
            if (rk != null)
            {
                try
                {
                    s = rk.GetValue(name).ToString();
                }
                catch (Exception e)
                {

                }
            }

            return s;
        }

        #endregion

        /// <summary>
        /// Returns a fixed triple of Base64 sample data: original text, certificate and signature
        /// value, keyed by the Chinese labels shown.
        /// </summary>
        public override Dictionary<String, String> T_SignInfo()
        {
            Dictionary<String, String> dic = new Dictionary<string, string>();

            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIICrjCCAlOgAwIBAgIIWZl/uD88MI0wDAYIKoEcz1UBg3UFADArMQswCQYDVQQGEwJDTjENMAsGA1UECgwEVEpDQTENMAsGA1UEAwwEVEpDQTAeFw0xOTA0MDgwNTQ4NTNaFw0yNDA0MDcwNTQ4NTNaMFAxCzAJBgNVBAYTAkNOMQ0wCwYDVQQKDARUSkNBMREwDwYDVQQLDAg2MTAxMTItMjEfMB0GA1UEAwwW5rWL5pWw55So5oqV5qCH5Y2V5L2NQjBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABMdB4++zUVaeiejXwOxv4OZsg0ENB9NlrF2MFlbNjLBe+AJZeJVYNsmvl+yd1IrJmCwC8s3ufMBFCyYDRXXFZAijggE4MIIBNDBcBggrBgEFBQcBAQRQME4wKAYIKwYBBQUHMAKGHGh0dHA6Ly8xMjcuMC4wLjEvY2Fpc3N1ZS5odG0wIgYIKwYBBQUHMAGGFmh0dHA6Ly8xMjcuMC4wLjE6MjA0NDMwDgYDVR0PAQH/BAQDAgbAMBYGCCqBHNAUBAEDBAoTCDYxMDExMi0yMB0GA1UdDgQWBBSXfqunuOpkwL8jzplpngSP4SLo9zAfBgNVHSMEGDAWgBROqpKomA6wxd+nivTLNQZqUWdidDA5BgNVHSAEMjAwMC4GBFUdIAAwJjAkBggrBgEFBQcCARYYaHR0cDovLzEyNy4wLjAuMS9jcHMuaHRtMBkGCCqBHNAUBAEEAQH/BAoTCDYxMDExMi0yMBYGCCqBHNAUBAEFBAoTCDYxMDExMi0yMAwGCCqBHM9VAYN1BQADRwAwRAIgVlHbe30nDsJVamiZJYod8XFHtZl4Z5ou0dXmJaab6soCIF6IDcLwn0ntYllua+yzWMQcjfIed1O/mIP6dW70eYw9");
            dic.Add("数据签名值", "MEUCIF76oU59IOWLkVI2q/UzkzpjH+Zg3mOMVjOO+Gdn2bJ2AiEAqrPw2sc+e2eHflDU+GlpUXwYFD7oF9d6gpHKquhgLRE=");
            return dic;
        }


        #region 获取硬件介质号
        /// <summary>
        /// Like CheckUserPin, this replaces certX, reruns InitSignCer and, in the SOF_ mode,
        /// overwrites gsSelectContainer. Keys with a signing certificate set IsEpHTCA and read the
        /// serial from a CertX object. Any failure gives "".
        /// </summary>
        public override string GetDeviceNum()
        {
            Object m_oCtrl = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("5C8DDB56-DF2A-495C-B9E1-1FEF979699FF")));
            try
            {
                this.certX = new EpCertToolLib.CertificateCollectionXClass();
                InitSignCer();
                if (this.SignCer == null)//小证书
                {
                    m_oCtrl.GetType().InvokeMember("TJCA_LogInit", BindingFlags.InvokeMethod, null, m_oCtrl, new Object[] { });
                    String sUserList1 = m_oCtrl.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod, null, m_oCtrl, new Object[] { }).ToString();
                    gsSelectContainer = sUserList1.Substring(sUserList1.IndexOf("||") + 2, (sUserList1.Length - sUserList1.IndexOf("||") - 2));
                    // Device info item 520 is read for the selected container; a null or empty
                    // reply is normalised to "".
                    String getDevSN = m_oCtrl.GetType().InvokeMember("SOF_GetDeviceInfo", BindingFlags.InvokeMethod, null, m_oCtrl, new Object[] { gsSelectContainer, 520 }).ToString();
                    if (!string.IsNullOrEmpty(getDevSN))
                        return getDevSN;
                    else
                        return "";
                }

                IsEpHTCA = true;
                try
                {
                    // A new CertX object is created on each call, and its device-serial method is
                    // called with argument 0, as the script's DeviceNum does through DeviceAx.
                    HSICCERTXLib.CertX CertX1 = new HSICCERTXLib.CertXClass();
                    return CertX1.Alvorio_GetDevSN(0).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "ZGJNCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
                finally
                {
                }
            }

            catch (Exception e1)
            {
                ShowLog("ZGJNCA驱动获取硬件介质号异常：" + e1.Message + Environment.NewLine + "ZGJNCA错误堆栈为：" + e1.StackTrace);
                return "";
            }
            finally
            {
                m_oCtrl = null;
            }
        }
        #endregion

        public override bool NeedRootCheck()
        {
            return false;

        }
        //证书验证
        public override string CheckCert()
        {
            // Reruns CertInit, then repeats the certificate-type test when IsEpHTCA is set. This
            // matters because CertInit's return value is not read and the flag may be left true by
            // an earlier call. Results are JSON strings with code "1" or "0"; the SOF_ mode always
            // gets code "1".
            try
            {
                CertInit(1, "", "");
                if (IsEpHTCA)
                {
                    string strCertType = this.GMCom.GetType().InvokeMember("SOF_GetCertInfoByOid", BindingFlags.InvokeMethod, null, this.GMCom, new Object[] { this.SignCer.Content, "1.2.156.112562.2.1.1.30" }).ToString().Replace(".", "");
                    if (strCertType == "1000483" || strCertType == "20221037")//节能环保证书类型
                    {
                        return "{\"code\":\"1\",\"errormsg\":\"\"}";
                    }
                    else
                    {
                        return "{\"code\":\"0\",\"errormsg\":\"非节能采购平台发放数字证书，无法使用\"}";
                    }
                }
                return "{\"code\":\"1\",\"errormsg\":\"\"}";
            }
            catch (Exception ex)
            {
                return "1";
            }
        }

    }
}
