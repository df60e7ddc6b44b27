/*
 * Wraps a COM security-device component behind the CommonCA contract: it reads the certificates in
 * the first container on the device, signs, verifies, encrypts and decrypts, and emits browser
 * script that does the same work on the client. One COM instance in GMCom is shared by all
 * members; most methods create it on first use, while DataVerify and GetDecryptSK replace it with
 * a new one. SZ_Login and CheckUserPin fill the shared containername, sigCert and encCert fields.
 * The certificate getters only read what the last of those calls stored. The PIN is cached in a
 * field and comes from a registry lookup keyed by device number or from a password dialog.
 */
using NorvoBex.BRIBEZANewCA;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;
using System.Text;
namespace NorvoBex.BRIBEZANewCA
{
    class BRIBEZANewCAImp:CommonCA
    {
        #region 变量定义


        /// <summary>
        /// COM object created from a fixed CLSID and called only through late-bound InvokeMember.
        /// It is null until CAInit or the first method that creates it on demand.
        /// </summary>
        private object GMCom;
        private object GMCom4Net;
        /// <summary>
        /// Shared scratch slot for the last InvokeMember result. Each status check reads it right
        /// after the call that set it, so the order of calls must stay as written.
        /// </summary>
        private object ret;
        string containernametemp;//容器名称
        /// <summary>
        /// Second "||"-separated part of the first user-list entry. Signing, decryption,
        /// device-info, certificate-export and retry-count calls all use it as the container
        /// argument.
        /// </summary>
        string containername;
        string CertID = "";


        string indata;//约定的指定需要在服务器端签名的数据
        string p7Sign;//p7格式签名结果
        string p1Sign;//p1格式签名结果
        /// <summary>
        /// Like encCert, this is null until SZ_Login or CheckUserPin reaches the export step, so
        /// getters called earlier get null or an exception.
        /// </summary>
        string sigCert; //签名证书
        string encCert; //加密证书公钥
        string sEncCert; //加密证书
        string encData; //加密的数据    
        /// <summary>
        /// The registry PIN lookup in GetPinFromUser is tried only when this executable exists next
        /// to the application.
        /// </summary>
        string DetectionToolPath =Application.StartupPath+ "\\DetectionTool2.exe";
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER whose value names are device numbers and whose values
        /// hold the stored PIN for that device.
        /// </summary>
        public static string REGSOFTKEYNAME = "SOFTWARE\\AlvorioDetecitonTool\\Keys";
        /// <summary>
        /// Cached PIN reused by later logins. GetPinFromUser and CheckUserPin fill it, and any
        /// failed SOF_Login resets it to empty so the next login asks again.
        /// </summary>
        string pin="";
        #endregion

        string[] ProgIDS = { "", "" };
        public override int CAType()
        {
            return 370;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// The CAType argument is not read. Success means only that the COM class could be created;
        /// no device access happens here. Returns 1 on success and 0 after logging the exception.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {

                Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                GMCom = Activator.CreateInstance(gmComType);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BRIBEZANewCA驱动初始化异常：" + ex.Message + Environment.NewLine + "BRIBEZANewCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            return;
        }

        /// <summary>
        /// Enumerates containers, selects the first one, and exports its signing and exchange
        /// certificates into the shared fields. When isNeedPwd is true it also logs in with the
        /// cached or freshly obtained PIN. Returns false on any reported error code and shows a log
        /// message for most of them. Exceptions, such as a malformed list entry, are not caught
        /// here and reach the caller's catch.
        /// </summary>
        private bool SZ_Login(bool isNeedPwd)
        {

            // A nonzero return from SOF_Config ends the login at once, with no log message.
            ret = GMCom.GetType().InvokeMember("SOF_Config",
                   BindingFlags.InvokeMethod,
                   null,
                   GMCom,
                   new object[] { 11, 1048584 });
            // Convert.ToInt16 throws OverflowException for codes outside −32768..32767. Such an
            // exception propagates to the caller like any other.
            if (Convert.ToInt16(ret) != 0)
            {
                return false;
            }
            //枚举用户
            string containerLIst = GMCom.GetType().InvokeMember("SOF_GetUserList",
                        BindingFlags.InvokeMethod,
                        null,
                        GMCom,
                        new object[] { }).ToString();


            // SOF_GetUserList returns a string even when it fails, so its status has to be read
            // separately through SOF_GetLastError before the list is trusted.
            ret = GMCom.GetType().InvokeMember("SOF_GetLastError",
                                            BindingFlags.InvokeMethod,
                                            null,
                                            GMCom,
                                            new object[] { });
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("枚举用户失败SOF_GetUserList:" + ret.ToString());
                return false;
            }
            // An empty list means no device or no certificate. This is checked before splitting
            // because indexing [0] on an empty split result would throw.
            if (containerLIst == "")
            {
                ShowLog("枚举用户失败，未插入key或key内无证书。\n请确认已插入key，且数字证书客户端读取到证书信息。");
                return false;
            }
            // Example: "A||B&&&C||D" splits on "&&&" into ["A||B", "C||D"]. Only "A||B" is kept,
            // and the second split then gives containername "B".
            string[] containerArr = containerLIst.Split(new string[] { "&&&" }, StringSplitOptions.RemoveEmptyEntries);
            containernametemp = containerArr[0];


            //深圳Key会枚举两种签名证书，故取第一个签名容器名称
            string[] containernametempArr = containernametemp.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            // An entry with no "||" separator yields a one-element array, and index 1 then throws
            // IndexOutOfRangeException.
            containername = containernametempArr[1];
            //获取签名证书
            sigCert = GMCom.GetType().InvokeMember("SOF_ExportUserCert",
              BindingFlags.InvokeMethod,
              null,
              GMCom,
              new object[] { containername }).ToString();


            ret = GMCom.GetType().InvokeMember("SOF_GetLastError",
                                            BindingFlags.InvokeMethod,
                                            null,
                                            GMCom,
                                            new object[] { });
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("客户端读取签名证书失败SOF_ExportUserCert:" + ret.ToString());
                return false;
            }
            encCert = GMCom.GetType().InvokeMember("SOF_ExportExChangeUserCert",
             BindingFlags.InvokeMethod,
             null,
             GMCom,
             new object[] { containername }).ToString();


            ret = GMCom.GetType().InvokeMember("SOF_GetLastError",
                                            BindingFlags.InvokeMethod,
                                            null,
                                            GMCom,
                                            new object[] { });
            if (Convert.ToInt16(ret) != 0)
            {
                ShowLog("客户端读取加密证书失败SOF_ExportExChangeUserCert:" + ret.ToString());
                return false;
            }
            // Without a password request the method stops here, after refreshing the certificate
            // fields. CertInit and GetDeviceNum use that mode.
            if (isNeedPwd)
            {
                // GetPinFromUser may itself call GetDeviceNum, which re-enters SZ_Login(false) and
                // rewrites containername and both certificate fields before the login below runs.
                if (pin == "")
                {
                    GetPinFromUser();
                }
                // Besides an empty dialog result, the literal text "undefined" is also treated as
                // no PIN entered.
                if (pin == "" || pin == "undefined")
                {
                    return false;
                }
                //读取Key  获取PIN
                GMCom.GetType().InvokeMember("SOF_Login",
                        BindingFlags.InvokeMethod,
                        null,
                        GMCom,
                        new object[] { containernametempArr[1], pin });


                ret = GMCom.GetType().InvokeMember("SOF_GetLastError",
                                                BindingFlags.InvokeMethod,
                                                null,
                                                GMCom,
                                                new object[] { });
                // The login status is read as Int32 here, unlike the Int16 reads above. Clearing
                // pin before reporting makes the next call prompt again instead of reusing the
                // rejected value.
                if (Convert.ToInt32(ret) != 0)
                {
                    pin = "";
                    // The remaining retry count is shown in a modal message box, so this path
                    // blocks the calling thread until the user dismisses it.
                    int RC = Convert.ToInt16(GMCom.GetType().InvokeMember("SOF_GetPinRetryCount",
                                                   BindingFlags.InvokeMethod,
                                                   null,
                                                  GMCom,
                                                   new object[] { containername }));

                    MessageBox.Show("剩余密码重试次数 " + RC);
                    return false;

                }
            }


            return true;
        }

   

        /// <summary>
        /// None of the three parameters is read. Returns 1 whenever SZ_Login(false) does not throw,
        /// even if it returns false. Only an exception, for example from a malformed container
        /// entry, gives 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {

            try
            {
                SZ_Login(false);

                return 1;

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BRIBEZANewCA证书初始化异常：" + ex.Message + Environment.NewLine + "BRIBEZANewCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads a field of the stored signing certificate by info code 2, the same code the client
        /// script's ClientSignCertSN uses. If sigCert is still null, the COM call receives null.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // Same on-demand creation as in CheckUserPin, GetDeviceNum and SignData, so these
                // getters work even if CAInit was never called.
                if (GMCom == null)
                {
                    Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                    GMCom = Activator.CreateInstance(gmComType);
                }

                return GMCom.GetType().InvokeMember("SOF_GetCertInfo",
                                BindingFlags.InvokeMethod,
                                null,
                                GMCom,
                                new object[] { sigCert, 2 }).ToString();

            }
            catch (Exception ex)
            {
                ShowLog("SZZCCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Queries the stored signing certificate with info code 50 and returns the COM result as
        /// text, or "" after logging an exception.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (GMCom == null)
                {
                    Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                    GMCom = Activator.CreateInstance(gmComType);
                }

                return GMCom.GetType().InvokeMember("SOF_GetCertInfo",
                                BindingFlags.InvokeMethod,
                                null,
                                GMCom,
                               new object[] { sigCert, 50 }).ToString();

            }
            catch (Exception ex)
            {
                ShowLog("SZZCCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Unlike the other getters, this one reads the exchange certificate, not the signing
        /// certificate. It turns the stored text into UTF-8 bytes for X509Certificate2 and formats
        /// NotAfter with the current culture. A parse failure or a null encCert ends in the catch,
        /// which returns "".
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {


                // The certificate text is passed as UTF-8 bytes, not decoded from base64 first, so
                // the X509Certificate2 constructor receives the raw characters of the stored
                // string.
                X509Certificate2 x509cert = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(encCert));
                DateTime dt = x509cert.NotAfter;
                return dt.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("SZZCCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Sends the signing certificate with info code 34 to SOF_GetCertInfo and returns that
        /// result as text.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (GMCom == null)
                {
                    Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                    GMCom = Activator.CreateInstance(gmComType);
                }

                return GMCom.GetType().InvokeMember("SOF_GetCertInfo",
                                BindingFlags.InvokeMethod,
                                null,
                                GMCom,
                                new object[] { sigCert, 34 }).ToString();

            }
            catch (Exception ex)
            {
                ShowLog("SZZCCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// Returns the signing certificate text cached by the last SZ_Login or CheckUserPin, which
        /// is null if neither has run.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return sigCert;

            }
            catch (Exception ex)
            {
                ShowLog("SZZCCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Makes sure the COM object exists, then runs a full SZ_Login(true), which re-enumerates
        /// the container, refreshes both certificates and logs in. It then signs strData with that
        /// container. Any login failure returns "" without calling SOF_SignData.
        /// </summary>
        public override String SignData(string strData, Int16 nDigest)
        {
           

            try
            {
                if (GMCom == null)
                {
                    Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                    GMCom = Activator.CreateInstance(gmComType);
                }
               
                // Logging in on every call keeps containername matched with the device currently
                // inserted. With a cached PIN this does not prompt again.
                if (!SZ_Login(true))
                {
                    return "";
                }
                return GMCom.GetType().InvokeMember("SOF_SignData",
                                BindingFlags.InvokeMethod,
                                null,
                                GMCom,
                                new object[] { containername, strData }).ToString();

            }
            catch (Exception ex)
            {
                // On failure the log line also carries the full data that was to be signed.
                ShowLog("SZZCCA签名异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// Checks a signature against the caller's certificate and original data through
        /// SOF_VerifySignedData. Returns "1" when the COM result converts to true, and "0" when it
        /// is false or any exception occurs. No login is needed.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {


            try
            {
                // A new COM instance is created on every verification and replaces the shared
                // GMCom, so later calls use this instance instead of the one set up by CAInit.
                Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                GMCom = Activator.CreateInstance(gmComType);

                ret = GMCom.GetType().InvokeMember("SOF_VerifySignedData",
                                BindingFlags.InvokeMethod,
                                null,
                                GMCom,
                                new object[] { strCer, strOrgData, StrDs });

                // Convert.ToBoolean accepts the COM result as bool, number or "True"/"False" text.
                // Other strings throw FormatException, which the catch turns into "0".
                if (Convert.ToBoolean(ret))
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
                ShowLog("SZZCCA验签异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// The try block contains only a constant, so this method returns "0" for every input.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {

            try
            {
                return "0";

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SZZCCA服务器验签异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// Returns the exchange certificate cached by the last login, which is null before one has
        /// run.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return encCert;

            }
            catch (Exception ex)
            {
                ShowLog("SZZCCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts strData with a public key taken either from a certificate file or from the
        /// exchange certificate cached from the device. Both paths use the shared COM object
        /// without creating it, so a null GMCom throws inside the try and yields "". The result is
        /// the COM output text, or "" after logging.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string encResult = "";
            // A path that does not exist, including an empty string, falls through to the device
            // certificate branch.
            if (File.Exists(strCertPath))  //使用公钥文件中的公钥进行加密
            {
                ShowLog("\tSZZCCA使用软证书加密");
                try
                {

                    // Strips the PEM header and footer lines. After the line breaks are removed
                    // below, only the single-line base64 body reaches the COM call.
                    string pub = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");

                    pub = pub.Replace("\r", "");
                    pub = pub.Replace("\n", "");
                    encResult = GMCom.GetType().InvokeMember("SOF_EncryptData",
                                       BindingFlags.InvokeMethod,
                                       null,
                                       GMCom,
                                       new object[] { pub, strData }).ToString();


                }
                catch (Exception ex)
                {
                    ShowLog("SZZCCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                    encResult = "";
                }

            }
            else   //使用客户端证书加密
            {

                // This branch relies on encCert having been filled by an earlier SZ_Login or
                // CheckUserPin; it does no login of its own.
                ShowLog("\tSZZCCA使用CA锁加密");


                try
                {
                    encResult = GMCom.GetType().InvokeMember("SOF_EncryptData",
                                       BindingFlags.InvokeMethod,
                                       null,
                                       GMCom,
                                       new object[] { encCert, strData }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("SZZCCA读Key加密异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                    encResult = "";
                }
            }
            return encResult;
        }

        /// <summary>
        /// Creates a new COM instance, performs SZ_Login(true) on it so the private key in the
        /// selected container is usable, then decrypts with that container. Returns "" when login
        /// fails or any call throws.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                GMCom = Activator.CreateInstance(gmComType);
                if (!SZ_Login(true))
                {
                    return "";
                }
                return GMCom.GetType().InvokeMember("SOF_DecryptData",
                                BindingFlags.InvokeMethod,
                                null,
                                GMCom,
                                new object[] { containername, strData }).ToString();

            }
            catch (Exception ex)
            {
                ShowLog("SZZCCA数据解密异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
      

        //客户端js
        //获取客户端原始数据
        public override StringBuilder EpClientJS()
        {
            // The script defines EpCaObj prototype methods as one text block. The methods share
            // page-level globals, so InitClientCertAsync must run first to set gsSelectContainer
            // and SignCert, and EncCert must run before Encrypt.
            StringBuilder sbScript = new StringBuilder();

            // These globals mirror the C# fields: selected list entry, signing and exchange
            // certificates, and a PIN kept for the page's lifetime.
            sbScript.AppendLine("var gsSelectContainer =''; var SignCert='';var sContainer=''; var EncCert=''; var pin=''; ");

            sbScript.AppendLine("EpCaObj.prototype.InitClientCert =function(){return true;}");
            // Client-side SZ_Login: inits the service, takes the first user-list entry and part
            // [1] of it as the container, then exports the signing certificate. When no PIN is
            // known it opens a password page and polls it every 800 ms. Once the window is closed,
            // it reads the PIN and calls SOF_Login. Callback(true) fires only on login code 0.
            // Failures only alert and never invoke the callback.
            sbScript.AppendLine("EpCaObj.prototype.InitClientCertAsync = function (callback){ try{ pin='';  gPKISvc.init(3);var res = gPKISvc.SOF_GetUserList();gsSelectContainer = res.Result[0]; var sContainer = gsSelectContainer.split('||')[1]; var rtn = gPKISvc.SOF_ExportUserCert(sContainer);SignCert = rtn.Result.UserCert; var CERT_TYPE_SIGN = 1;   if (pin == null || pin == '') { var iWidth = 500; var iHeight = 300;var iTop = (window.screen.availHeight - 30 - iHeight) / 2;   var iLeft = (window.screen.availWidth - 10 - iWidth) / 2;   var $windowObj = window.open('/TPBidder/pages/pwd.htm?id=867&Title=输入口令&Info=请输入设备的用户口令:', '弹出窗口', 'width=' + iWidth + ', height=' + iHeight + ',top=' + iTop + ',left=' + iLeft + ',toolbar=no, menubar=no, scrollbars=no, resizable=no,location=no,status=no,alwaysRaised=yes,depended=yes');  var loop = setInterval(function () {\r\n " +
              "if ($windowObj != null && $windowObj.closed) {  clearInterval(loop);  pin = window.returnVaule;  if (pin == null || pin == '') { alert('请输入密码！');  }" +
              "var login = gPKISvc.SOF_Login(sContainer, pin);  if (login.code == 0) {  callback(true);  }else if (login.code > 0) { alert('密码错误，剩余重试次数' + login);  }  else if (rtn == -1) { alert('介质已被锁定!');  }" +
              "return true; }  }, 800); }else{  var login = gPKISvc.SOF_Login(sContainer, pin);  if (login.code == 0) { callback(true);  }  else if (login.code > 0) { alert('密码错误，剩余重试次数' + login);  } else if (rtn == -1) { alert('介质已被锁定!'); }  return true;  }" +
              "}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");



            sbScript.AppendLine("EpCaObj.prototype.SignCert = function() { try{  return SignCert;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            // Besides returning the exchange certificate, this writes it into the page's
            // EPublicKey field and the EncCert global that Encrypt uses.
            sbScript.AppendLine("EpCaObj.prototype.EncCert = function() { try{ var rtn = '';var sContainer = gsSelectContainer.split('||')[1]; var res = gPKISvc.SOF_ExportExChangeUserCert(sContainer); $$('[PID]EPublicKey').value=res.Result.UserCert;EncCert=res.Result.UserCert; return res.Result.UserCert;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // Queries info type 0x2 of the signing certificate and base64-decodes the result
            // before returning it. The other info getters in this script return Info unchanged.
            sbScript.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ var rtn = '';  var info_type=parseInt('0x00000002',16); var usercert=SignCert; var res = gPKISvc.SOF_GetCertInfo(usercert, info_type); return gPKISvc.base64Decode(res.Result.Info);}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            sbScript.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn = '';  var info_type=parseInt('0x00000031',16); var usercert=SignCert; var res = gPKISvc.SOF_GetCertInfo(usercert, info_type);  $$('[PID]CN').value=res.Result.Info; return res.Result.Info; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Uses device info type 0x208, the same value the server-side GetDeviceNum passes, and
            // copies the result into the DeviceNum field.
            sbScript.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = '';var sContainer = gsSelectContainer.split('||')[1]; var devInfoType = parseInt('0x00000208', 16); var res = gPKISvc.SOF_GetDeviceInfo(sContainer,devInfoType); $$('[PID]DeviceNum').value=res.Result.DeviceInfo; return res.Result.DeviceInfo; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sbScript.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = '';var info_type=parseInt('0x0001000A',16); var usercert=SignCert; var res= gPKISvc.SOF_GetCertInfo(usercert, info_type); $$('[PID]CK').value=res.Result.Info; console.log(res.Result.Info); return res.Result.Info;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Writes an empty string into the QZ field and returns it, without touching the
            // device.
            sbScript.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = ''; $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sbScript.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = ''; var info_type=parseInt('0x00010008',16); var usercert=SignCert;var res= gPKISvc.SOF_GetCertInfo(usercert, info_type);  $$('[PID]YXQ').value=res.Result.Info; console.log(res.Result.Info); return res.Result.Info;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Signs with SOF_SignMessage on the selected container and copies the signature into
            // the DS field before returning it.
            sbScript.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ var rtn = '';var sContainer = gsSelectContainer.split('||')[1]; var res=gPKISvc.SOF_SignMessage(0,sContainer, OrgData);  $$('[PID]DS').value=res.Result.SignData; return res.Result.SignData;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Succeeds only if three checks pass. The signed message must verify with error code
            // '00000000', its embedded data (info 1) must equal OrgData exactly, and its embedded
            // certificate (info 2) must equal the supplied one once all whitespace is removed from
            // both.
            sbScript.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{   var sContainer = gsSelectContainer.split('||')[1];   var restxtOrgData=gPKISvc.SOF_VerifySignedMessage(SinInfo, null); if(restxtOrgData.ErrorCode!='00000000'){ return false; } var resOrgData=gPKISvc.SOF_GetInfoFromSignedMessage(SinInfo, 1); var resSignCert=gPKISvc.SOF_GetInfoFromSignedMessage(SinInfo, 2); if(resOrgData.Result.Info==OrgData && resSignCert.Result.Info.replace(/\\s/g,'')==SingCerInfo.replace(/\\s/g,'')){ return true; }else{return false;} }catch(ex){ThrowEx('数据验签出现异常!');}}");
            sbScript.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{  var res = gPKISvc.SOF_EncryptData(EncCert, OrgData);  return res.Result.EncryptData;} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Reads the .value of JiaMiData, so callers pass an input element rather than a
            // string.
            sbScript.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{var sContainer = gsSelectContainer.split('||')[1];  var res= gPKISvc.SOF_DecryptData(sContainer, JiaMiData.value);  return res.Result.DecryptData; } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            sbScript.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var info_type=parseInt('0x0001000C',16); var usercert=SignCert; var res= gPKISvc.SOF_GetCertInfo(usercert, info_type); return  res.Result.Info }catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // An empty pwd skips the login entirely. Only login code 0 returns true; other
            // outcomes alert or return undefined.
            sbScript.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd!=''){ var sContainer = gsSelectContainer.split('||')[1];    var login = gPKISvc.SOF_Login(sContainer, pwd);  if (login.code == 0) { return  true; } else if (login.code > 0) {alert('密码错误，剩余重试次数' + login); } else if (rtn == -1) {alert('介质已被锁定!');}}  }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            return sbScript;
        }
        //获取客户端证书相关信息
        public override StringBuilder EpClientObj()
        {
            // Returns an empty builder; this device adds no object markup to the page.
            StringBuilder sbObject = new StringBuilder();
            return sbObject;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbObject = new StringBuilder();
            // TrimEnd keeps paths from doubling the slash. Root "/" becomes "" and yields
            // "/JavaScript/js/...", while "/app" yields "/app/JavaScript/js/...". This needs a
            // live HttpContext.Current.
            string strRoot = HttpContext.Current.Request.ApplicationPath.TrimEnd('/');
            sbObject.AppendLine("<script type=\"text/javascript\" src=\"" + strRoot + "/JavaScript/js/gdca-common.js\"></script>");
            sbObject.AppendLine("<script type=\"text/javascript\" src=\"" + strRoot + "/JavaScript/js/gdca-pki-service-min.js\"></script>");
            return sbObject;
        }
        #region 公用方法
        /// <summary>
        /// Fixed type code "2" returned to the base class's callers, with no device access.
        /// </summary>
        public override string ZhengShuType()
        {

            return "2";
        }
        /// <summary>
        /// Same enumerate, export and login sequence as SZ_Login, but with a distinct return code
        /// for each outcome. It returns 0 for configuration, enumeration, export or empty-PIN
        /// failures and 1 for success. A wrong PIN returns 100 plus the retry count, so 3 tries
        /// left gives 103. Any exception returns 2. The caller's PIN is stored first, so it is used
        /// instead of prompting.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                pin = strPwd;

                if (GMCom == null)
                {
                    Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                    GMCom = Activator.CreateInstance(gmComType);
                }

                // The second configuration argument here is the string "0x100000", whereas
                // SZ_Login passes the integer 1048584. Both go to the same COM method through late
                // binding.
                ret = GMCom.GetType().InvokeMember("SOF_Config",
                       BindingFlags.InvokeMethod,
                       null,
                       GMCom,
                       new object[] { 11, "0x100000" });
                if (Convert.ToInt16(ret) != 0)
                {
                    return 0;
                }
                //枚举用户
                string containerLIst = GMCom.GetType().InvokeMember("SOF_GetUserList",
                           BindingFlags.InvokeMethod,
                           null,
                           GMCom,
                           new object[] { }).ToString();


                ret = GMCom.GetType().InvokeMember("SOF_GetLastError",
                                               BindingFlags.InvokeMethod,
                                               null,
                                               GMCom,
                                               new object[] { });
                if (Convert.ToInt16(ret) != 0)
                {
                    ShowLog("枚举用户失败SOF_GetUserList:" + ret.ToString());
                    return 0;
                }
                if (containerLIst == "")
                {
                    ShowLog("枚举用户失败，未插入key或key内无证书。\n请确认已插入key，且数字证书客户端读取到证书信息。");
                    return 0;
                }
                string[] containerArr = containerLIst.Split(new string[] { "&&&" }, StringSplitOptions.RemoveEmptyEntries);
                containernametemp = containerArr[0];


                //深圳Key会枚举两种签名证书，故取第一个签名容器名称
                string[] containernametempArr = containernametemp.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                containername = containernametempArr[1];
                //获取签名证书
                sigCert = GMCom.GetType().InvokeMember("SOF_ExportUserCert",
                  BindingFlags.InvokeMethod,
                  null,
                  GMCom,
                  new object[] { containername }).ToString();


                ret = GMCom.GetType().InvokeMember("SOF_GetLastError",
                                                BindingFlags.InvokeMethod,
                                                null,
                                                GMCom,
                                                new object[] { });
                if (Convert.ToInt16(ret) != 0)
                {
                    ShowLog("客户端读取签名证书失败SOF_ExportUserCert:" + ret.ToString());
                    return 0;
                }
                encCert = GMCom.GetType().InvokeMember("SOF_ExportExChangeUserCert",
                 BindingFlags.InvokeMethod,
                 null,
                 GMCom,
                 new object[] { containername }).ToString();


                ret = GMCom.GetType().InvokeMember("SOF_GetLastError",
                                                BindingFlags.InvokeMethod,
                                                null,
                                                GMCom,
                                                new object[] { });
                if (Convert.ToInt16(ret) != 0)
                {
                    ShowLog("客户端读取加密证书失败SOF_ExportExChangeUserCert:" + ret.ToString());
                    return 0;
                }
                // Reached only when strPwd was empty. The same registry-or-dialog path as SZ_Login
                // then supplies the PIN.
                if (pin == "")
                {
                    GetPinFromUser();
                }
                if (pin == "" || pin == "undefined")
                {
                    return 0;
                }
                //读取Key  获取PIN
                GMCom.GetType().InvokeMember("SOF_Login",
                        BindingFlags.InvokeMethod,
                        null,
                        GMCom,
                        new object[] { containernametempArr[1], pin });


                ret = GMCom.GetType().InvokeMember("SOF_GetLastError",
                                                BindingFlags.InvokeMethod,
                                                null,
                                                GMCom,
                                                new object[] { });
                if (Convert.ToInt32(ret) != 0)
                {
                    pin = "";
                    // The retry count is shifted by 100 so it cannot collide with the 0, 1 and 2
                    // status codes. For example, 5 remaining tries returns 105.
                    return Convert.ToInt16(GMCom.GetType().InvokeMember("SOF_GetPinRetryCount",
                                                   BindingFlags.InvokeMethod,
                                                   null,
                                                  GMCom,
                                                   new object[] { containername })) + 100;
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("SZZCCA校验PIN码异常：" + ex.Message + Environment.NewLine + "SZZCCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }
        /// <summary>
        /// Performs SZ_Login(false) to refresh containername, then reads device info type 0x208 for
        /// that container. Returns "" when the login reports failure, when containername is empty,
        /// or on any exception, which is logged in full.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                if (GMCom == null)
                {
                    Type gmComType = Type.GetTypeFromCLSID(new Guid("BFEAA574-D032-49EE-BAB4-D09D0D511D52"));
                    GMCom = Activator.CreateInstance(gmComType);
                }
                if (SZ_Login(false) && containername != "")
                {
                    return GMCom.GetType().InvokeMember("SOF_GetDeviceInfo",
                                                    BindingFlags.InvokeMethod,
                                                    null,
                                                    GMCom,
                                                    new object[] { containername, 0x208 }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("介质号获取失败：" + ex.ToString());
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
        /// Fills a new dictionary with three fixed base64 strings under the keys for original data,
        /// public key and signature value, the same three inputs that DataVerify takes. Nothing is
        /// read from the device.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> htSignData = new Dictionary<string, string>();
            htSignData.Add("数据原文", "MQ==");
            htSignData.Add("数据公钥", "MIIE0jCCBDugAwIBAgIIJCY8QMN5TaYwDQYJKoZIhvcNAQEFBQAwezELMAkGA1UEBhMCQ04xEjAQ" +
                                    "BgNVBAgTCUd1YW5nZG9uZzERMA8GA1UEBxMIU2hlbnpoZW4xJzAlBgNVBAoTHlNoZW5aaGVuIENl" +
                                    "cnRpZmljYXRlIEF1dGhvcml0eTENMAsGA1UECxMEc3pjYTENMAsGA1UEAxMEU1pDQTAeFw0xNTA0" +
                                    "MDkwNjU1MDNaFw0xNjA0MDgwNjU1MDNaMIGHMQswCQYDVQQGEwJDTjESMBAGA1UECAwJ6LS15bee" +
                                    "55yBMRIwEAYDVQQHDAnotLXpmLPluIIxHzAdBgNVBAoMFua1i+aVsOeUqOaKleagh+WNleS9jUMx" +
                                    "CzAJBgNVBAsTAlRSMREwDwYDVQQLEwg2MTAxMTItMjEPMA0GA1UEAwwG5byg5LqUMIGfMA0GCSqG" +
                                    "SIb3DQEBAQUAA4GNADCBiQKBgQDMlLpTJZQ1+s/yY+a5B99M5qtT+2EnlBCFnRcTbSkjiknuj0aV" +
                                    "qRMueoyA+9hhKmgo5gG+X0c7VHMME+YHkh+AAZzTT6T/vYH/t1XahrMjVfUG8YWjjp/59h5wzVDu" +
                                    "8doZbitsCAXRO8kGSv3Nxz+IgD9EdK59kMV3vmelUvkzawIDAQABo4ICUDCCAkwwFgYIKlYLB4PM" +
                                    "6gwECgwINjEwMTEyLTIwFAYIKlYLB4PM6gUECAwGR0FKSlpYMCYGCCpWCweDzOoEBBoMGE1qSXdN" +
                                    "VEExTVRrMk9EQTNNak00TmpJeTAPBggqVgsHg8zqAwQDDAFSMA8GCCpWCweDzOoCBAMMAVAwCwYD" +
                                    "VR0PBAQDAgbAMCAGA1UdDgEB/wQWBBQfnZAYtrxkha6i9q9moP7pywvqnDAiBgNVHSMBAf8EGDAW" +
                                    "gBSlBTtINmJynpU8CEr2Qafw4Os+0jCB1QYDVR0gBIHNMIHKMDIGBFUdIAAwKjAoBggrBgEFBQcC" +
                                    "ARYcaHR0cDovLzE5Mi4xNjguOS4xNDkvY3BzLmh0bTBJBgpggRyCUwEBAQIBMDswOQYIKwYBBQUH" +
                                    "AgEWLWh0dHA6Ly93d3cuc3pjYS5jb20uY24vZG93bmZpbGUvY3BzL3lnY3BzLnBkZjBJBgpggRyC" +
                                    "UwEBAgIBMDswOQYIKwYBBQUHAgEWLWh0dHA6Ly93d3cuc3pjYS5jb20uY24vZG93bmZpbGUvY3Bz" +
                                    "L3lnY3BzLnBkZjCBpgYDVR0fBIGeMIGbMHGgb6BthmtsZGFwOi8vc3pjYS5keW5kbnMub3JnL2Nu" +
                                    "PWNybDkzLE9VPUNSTCxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3Rj" +
                                    "bGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDAmoCSgIoYgaHR0cDovL3N6Y2EuZHluZG5zLm9yZy9j" +
                                    "cmw5My5jcmwwDQYJKoZIhvcNAQEFBQADgYEAD2IO1nd/1UYc19VGOXnljjupBOm+Z5ejk//JFnxU" +
                                    "H1ZaIP700k//J6NbNKdPCk5ReQfq3uNhsL4k/97eMB/91UeReYEz6HCeFPZ3E69XSC1Lwq6YWMfz" +
                                    "eETc5uFAETqlc7oGoZoaP3AKuRaGgMjjzzQigDvbosEDvKpBtLn6KhQ=");
            htSignData.Add("数据签名值", "MIIGPAYJKoZIhvcNAQcCoIIGLTCCBikCAQExCzAJBgUrDgMCGgUAMAsGCSqGSIb3DQEHAaCCBNYw" +
                                     "ggTSMIIEO6ADAgECAggkJjxAw3lNpjANBgkqhkiG9w0BAQUFADB7MQswCQYDVQQGEwJDTjESMBAG" +
                                     "A1UECBMJR3Vhbmdkb25nMREwDwYDVQQHEwhTaGVuemhlbjEnMCUGA1UEChMeU2hlblpoZW4gQ2Vy" +
                                     "dGlmaWNhdGUgQXV0aG9yaXR5MQ0wCwYDVQQLEwRzemNhMQ0wCwYDVQQDEwRTWkNBMB4XDTE1MDQw" +
                                     "OTA2NTUwM1oXDTE2MDQwODA2NTUwM1owgYcxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnotLXlt57n" +
                                     "nIExEjAQBgNVBAcMCei0temYs+W4gjEfMB0GA1UECgwW5rWL5pWw55So5oqV5qCH5Y2V5L2NQzEL" +
                                     "MAkGA1UECxMCVFIxETAPBgNVBAsTCDYxMDExMi0yMQ8wDQYDVQQDDAblvKDkupQwgZ8wDQYJKoZI" +
                                     "hvcNAQEBBQADgY0AMIGJAoGBAMyUulMllDX6z/Jj5rkH30zmq1P7YSeUEIWdFxNtKSOKSe6PRpWp" +
                                     "Ey56jID72GEqaCjmAb5fRztUcwwT5geSH4ABnNNPpP+9gf+3VdqGsyNV9QbxhaOOn/n2HnDNUO7x" +
                                     "2hluK2wIBdE7yQZK/c3HP4iAP0R0rn2QxXe+Z6VS+TNrAgMBAAGjggJQMIICTDAWBggqVgsHg8zq" +
                                     "DAQKDAg2MTAxMTItMjAUBggqVgsHg8zqBQQIDAZHQUpKWlgwJgYIKlYLB4PM6gQEGgwYTWpJd01U" +
                                     "QTFNVGsyT0RBM01qTTROakl5MA8GCCpWCweDzOoDBAMMAVIwDwYIKlYLB4PM6gIEAwwBUDALBgNV" +
                                     "HQ8EBAMCBsAwIAYDVR0OAQH/BBYEFB+dkBi2vGSFrqL2r2ag/unLC+qcMCIGA1UdIwEB/wQYMBaA" +
                                     "FKUFO0g2YnKelTwISvZBp/Dg6z7SMIHVBgNVHSAEgc0wgcowMgYEVR0gADAqMCgGCCsGAQUFBwIB" +
                                     "FhxodHRwOi8vMTkyLjE2OC45LjE0OS9jcHMuaHRtMEkGCmCBHIJTAQEBAgEwOzA5BggrBgEFBQcC" +
                                     "ARYtaHR0cDovL3d3dy5zemNhLmNvbS5jbi9kb3duZmlsZS9jcHMveWdjcHMucGRmMEkGCmCBHIJT" +
                                     "AQECAgEwOzA5BggrBgEFBQcCARYtaHR0cDovL3d3dy5zemNhLmNvbS5jbi9kb3duZmlsZS9jcHMv" +
                                     "eWdjcHMucGRmMIGmBgNVHR8EgZ4wgZswcaBvoG2Ga2xkYXA6Ly9zemNhLmR5bmRucy5vcmcvY249" +
                                     "Y3JsOTMsT1U9Q1JMLEM9Q04/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNs" +
                                     "YXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MCagJKAihiBodHRwOi8vc3pjYS5keW5kbnMub3JnL2Ny" +
                                     "bDkzLmNybDANBgkqhkiG9w0BAQUFAAOBgQAPYg7Wd3/VRhzX1UY5eeWOO6kE6b5nl6OT/8kWfFQf" +
                                     "Vlog/vTST/8no1s0p08KTlF5B+re42GwviT/3t4wH/3VR5F5gTPocJ4U9ncTr1dILUvCrphYx/N4" +
                                     "RNzm4UAROqVzugahmho/cAq5FoaAyOPPNCKAO9uiwQO8qkG0ufoqFDGCAS4wggEqAgEBMIGHMHsx" +
                                     "CzAJBgNVBAYTAkNOMRIwEAYDVQQIEwlHdWFuZ2RvbmcxETAPBgNVBAcTCFNoZW56aGVuMScwJQYD" +
                                     "VQQKEx5TaGVuWmhlbiBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAsTBHN6Y2ExDTALBgNV" +
                                     "BAMTBFNaQ0ECCCQmPEDDeU2mMAkGBSsOAwIaBQAwDQYJKoZIhvcNAQEBBQAEgYAaZ3glEnc2BDtK" +
                                     "ejzw6QZKZGHeNe7MePub/EUxXIINp/KUg/l5nHpzHNJLuGyB3VHgILkaQOBOQlnHZSKkfZbAkmUZ" +
                                     "WnFnfRe5q/HLWkVjRF/DAJU1VnriZ5U5bNEUuChnhxjgUaxBfhptBslcicvvXlp8De98LQm54Mi0" +
                                     "Dt801A==");
            return htSignData;
        }

        #endregion

        #region PIN

        /// <summary>
        /// Opens the subkey with write access but only reads the value. A missing subkey returns
        /// "". A missing value makes GetValue return null, so ToString throws and the empty catch
        /// also leaves "".
        /// </summary>
        public static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string ret_Val = "";
            RegistryKey rKey = root.OpenSubKey(subkey, true);
            if (rKey != null)
            {
                try
                {
                    ret_Val = rKey.GetValue(name).ToString();
                }
                catch (Exception)
                {

                }
            }
            return ret_Val;
        }
        /// <summary>
        /// Returns the cached PIN if there is one. Otherwise it tries the registry entry for the
        /// current device when the detection tool file is present, and falls back to the modal
        /// frmPassWord dialog. Whatever it obtains is stored in the pin field. An exception returns
        /// "" and leaves the field as it was.
        /// </summary>
        public string GetPinFromUser()
        {
            string pin_Val = "";
            try
            {
                if (pin == "")
                {

                    //先在注册表中查找密码，如果没有找到，如果没有捆绑关系则弹出密码框由用户输入
                    if (File.Exists(DetectionToolPath))
                    {
                        string deviceNum = GetDeviceNum();
                        // GetDeviceNum reports failure as "", not null, so this check does not
                        // stop an empty device number from reaching GetUserPin.
                        if (deviceNum == null)
                            return "";
                        string GetPIN = "";
                        GetPIN = GetUserPin(deviceNum);
                        if (!string.IsNullOrEmpty(GetPIN))
                        {
                            pin_Val = GetPIN;
                            pin = pin_Val;
                            return pin;
                        }
                    }
                    // ShowDialog blocks until the form closes, and passText is read afterwards,
                    // whether the user confirmed or cancelled.
                    frmPassWord mF = new frmPassWord();
                    mF.ShowDialog();
                    pin_Val = mF.passText;

                    pin = pin_Val;

                }
                return pin;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Looks up the registry value named by the device number under REGSOFTKEYNAME and returns
        /// it decrypted. A missing value or any exception gives "".
        /// </summary>
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                string userPin = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (userPin != "")
                {
                    // The decryption key is the device number padded with '0' to at least 8
                    // characters and cut to 8. For example, "AB12" becomes "AB120000", and
                    // "123456789012" becomes "12345678".
                    return ComFunction.Decrypt3DES(userPin, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                else
                {

                    return "";
                }
            }
            catch (Exception)
            {

                return "";
            }
        }
        #endregion
    }
}
