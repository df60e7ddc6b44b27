/*
 * Wraps a late-bound COM key component behind the NorvoBex.CommonCA contract. It reads
 * certificates from the key and pulls single fields out of them, signs and verifies data, and
 * encrypts or decrypts session keys. The COM object lives in UsbKey: CAInit or CheckUserPin
 * creates it, and CAClose drops it. Most key operations open a session with InitUSBKey using the
 * password, try count and issuer fields, make one InvokeMember call, and then release the session.
 * Server-side verification instead loads a security-client assembly from the Bin folder by
 * reflection, reaching it at a host and port taken from configuration. The EpClient methods emit
 * the HTML and JavaScript a browser page uses to talk to a local signing service over WebSocket.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Web;
using System.IO;
using CaContracts;

namespace CertificateClient4
{
    /// <summary>
    /// 手持KEY的接口
    /// </summary>
    
class CaCertificateProvider3:NorvoBex.CommonCA
    {
        /// <summary>
        /// Every key call goes through InvokeMember on this object. CAInit or CheckUserPin must set
        /// it before any certificate, signing or cipher method runs, and after CAClose it is null.
        /// </summary>
        object UsbKey;
        /// <summary>
        /// Holds two identifiers that the constructor loads from the string table; GetProgID hands
        /// them out.
        /// </summary>
        string[] ProgID ;
        /// <summary>
        /// GetDNData sets this when it loads the security-client assembly. DataVerifyOnServer reads
        /// a second type from it afterwards, so GetDNData must run first.
        /// </summary>
        System.Reflection.Assembly MAssembly;

        /// <summary>
        /// password, issuers and nTryCount are the three arguments of every InitUSBKey call made
        /// through the private helpers. SetPass overwrites password and issuers only with non-empty
        /// values.
        /// </summary>
        string password;
        string issuers;
        int nTryCount;

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override int CAType()
        {
            // Agrees with the string that ZhengShuType returns.
            return 67;
        }

        /// <summary>
        /// Returns the array instance held in the field, so a caller that edits an element changes
        /// it for this provider as well.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string[] GetProgID()
        {
            return ProgID;
        }

        /// <summary>
        /// Creates the COM object from its fixed class id and returns 1 on success.
        /// Type.GetTypeFromCLSID yields a type even for an id with no registered component, so a
        /// missing component surfaces as an exception from Activator.CreateInstance; that exception
        /// is logged and mapped to 0. initCode is not read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override int CAInit(int initCode)
        {
            try
            {
                Type usbKeyType = Type.GetTypeFromCLSID(new Guid("4E17F02A-1AD8-4ab6-A7B6-167E6EC9A3E8"));
                UsbKey = Activator.CreateInstance(usbKeyType);
                return 1;
            }
            catch (System.Exception ex)
            {
                ShowLog("华为Key实例化中间件方法Init不成功：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                return 0;
            }

        }
        /// <summary>
        /// Only drops the reference and makes no CloseUSBKey or ReleaseUSBKey call. Later key
        /// methods need CAInit again; CheckUserPin and GetDeviceNum create their own instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            UsbKey = null;
        }


        /// <summary>
        /// Does no work and always reports success with 1. None of its parameters are read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override int CertInit(int nFlag, string IssuerList, string EnCertSN)
        {
            try
            {
                return 1;
            }
            catch (System.Exception ex)
            {
                ShowLog("华为Key获取证书中间件方法CertInit不成功：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// An empty password or issuer string keeps the current value. The try count is always
        /// replaced, because the text form of an int is never empty. Every public caller passes
        /// ("", 0, ""), which leaves the constructor's password and issuers in place and sets the
        /// try count to 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
private void SetPass(string sPassword, int nTryCount, string sIssuerList)
        {
            if (sPassword != null && sPassword != "")
            {
                password = sPassword;
            }

            if (nTryCount.ToString() != "")
            {
                this.nTryCount = nTryCount;
            }

            if (sIssuerList != null && sIssuerList != "")
            {
                issuers = sIssuerList;
            }
        }
        /// <summary>
        /// Opens a key session and returns the certificate text chosen by nFlag. Callers in this
        /// class pass 2, except GetCertEncrypt and GetEncryptSK, which pass 1. A non-zero
        /// InitUSBKey result counts as failure: the key is closed and "" is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
private string GetCertInfo(int nFlag)
        {
            object signCert = "";
            if (Convert.ToInt32(UsbKey.GetType().InvokeMember("InitUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { password, nTryCount, issuers })) != 0)
            {
                UsbKey.GetType().InvokeMember("CloseUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, null);
                return signCert.ToString();
            }
            else
            {
                signCert = UsbKey.GetType().InvokeMember("GetSignCertificate", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { nFlag });
            }
            // ReleaseUSBKey runs only after a successful read; a non-zero result from it also
            // closes the key. The certificate already read is returned either way.
            if (Convert.ToInt32(UsbKey.GetType().InvokeMember("ReleaseUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, null)) != 0)
            {
                UsbKey.GetType().InvokeMember("CloseUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, null);
            }

            return signCert.ToString();
        }

        /// <summary>
        /// Follows the same init, call and release sequence as GetCertInfo, but asks the component
        /// for one field of the given certificate text. The field numbers used are 2 from
        /// GetCertSN, 12 from GetCertValidDate, 15 from GetCertUnitName and 20 from GetCertDN.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
private string GetCertInfoByType(string sCert, int nCertInfoType)
        {
            object certInfo = "";
            if (Convert.ToInt32(UsbKey.GetType().InvokeMember("InitUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { password, nTryCount, issuers })) != 0)
            {
                UsbKey.GetType().InvokeMember("CloseUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, null);
                return certInfo.ToString();
            }
            else
            {
                certInfo = UsbKey.GetType().InvokeMember("GetCertInfoByType", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { sCert, nCertInfoType });
            }
            if (Convert.ToInt32(UsbKey.GetType().InvokeMember("ReleaseUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, null)) != 0)
            {
                UsbKey.GetType().InvokeMember("CloseUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, null);
            }

            return certInfo.ToString();
        }


        /// <summary>
        /// Wraps PKCS1SignData in the same session pattern. If init fails, the result is "" rather
        /// than an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
private string SignedData(string Text, int nFlag)
        {
            object signature = "";
            if (Convert.ToInt32(UsbKey.GetType().InvokeMember("InitUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { password, nTryCount, issuers })) != 0)
            {
                UsbKey.GetType().InvokeMember("CloseUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, null);
                return signature.ToString();
            }
            else
            {
                signature = UsbKey.GetType().InvokeMember("PKCS1SignData", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { Text, nFlag });
            }
            if (Convert.ToInt32(UsbKey.GetType().InvokeMember("ReleaseUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, null)) != 0)
            {
                UsbKey.GetType().InvokeMember("CloseUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, null);
            }

            return signature.ToString();
        }




        /// <summary>
        /// Does not check the InitUSBKey result and makes no release or close call. It returns the
        /// component's PKCS1VerifyData result as text, and DataVerify treats "1" as a valid
        /// signature.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
private string verifyData(string cert, string strUnSigned, string strSigned, int nFlag)
        {
            UsbKey.GetType().InvokeMember("InitUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { password, nTryCount, issuers });
            object verifyResult = UsbKey.GetType().InvokeMember("PKCS1VerifyData", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { cert, strUnSigned, strSigned, nFlag });
            return verifyResult.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string GetCertSN()
        {
            try
            {
                SetPass("", 0, "");
                object objCert = GetCertInfo(2);
                // Looks up the serial only when a certificate was read. An empty result from
                // GetCertInfo returns "" without opening a second key session.
                if (objCert.ToString() != "")
                {
                    return GetCertInfoByType(objCert.ToString(), 2);
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("huawei getcert certsn 失败：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                return "";
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string GetCertUnitName()
        {
            try
            {
                SetPass("", 0, "");
                object objCert = GetCertInfo(2);
                // There is no empty check here, so an empty certificate text goes to
                // GetCertInfoByType unchanged.
                return GetCertInfoByType(objCert.ToString(), 15);
            }
            catch (System.Exception ex)
            {
                ShowLog("huawei getcert certunitname 失败：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string GetCertValidDate()
        {
            try
            {
                SetPass("", 0, "");
                object objCert = GetCertInfo(2);
                // Field 12 is expected to start with YYMMDDhhmmss text, and only the first six
                // characters are kept. A shorter value makes Substring throw, and the catch turns
                // that into "".
                string strCert  = GetCertInfoByType(objCert.ToString(), 12).Substring(0, 6);//YYMMDDhhmmss
                // Prefixing "20" turns YYMMDD into 20YYMMDD, which the next line slices into
                // 20YY-MM-DD, always in the yyyy-MM-dd shape.
                string valDate = "20" + strCert;
                return valDate.Substring(0, 4) + "-" + valDate.Substring(4, 2) + "-" + valDate.Substring(6, 2);
            }
            catch (System.Exception ex)
            {
                ShowLog("huawei getcert certvaldate 失败：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The issuers parameter shadows the field of the same name and is not read. The DN comes
        /// from field 20 of the certificate that GetCertInfo(2) returns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string GetCertDN(string issuers)
        {
            try
            {
                SetPass("", 0, "");

                object objCert = GetCertInfo(2);
                return GetCertInfoByType(objCert.ToString(), 20);


            }
            catch (System.Exception ex)
            {
                ShowLog("huawei getcert certdn 失败：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the raw certificate text from GetCertInfo(2), or "" when the key session cannot
        /// be opened.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string GetCertConext()
        {
            try
            {
                SetPass("", 0, "");
                return GetCertInfo(2);

            }
            catch (System.Exception ex)
            {
                ShowLog("huawei getcert certConext 失败：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// isType is not read, and the component is always asked to sign with flag 0. On failure
        /// the log entry includes the source data.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string SignData(string SourceData, short isType)
        {
            try
            {
                SetPass("", 0, "");

                return SignedData(SourceData, 0);
            }
            catch (System.Exception ex)
            {
                ShowLog("华为的签名接口SignData方法不成功：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace + "\t" + SourceData);
                return "";
            }
        }


        /// <summary>
        /// Maps the local component's answer to the caller's convention. A component result of "1"
        /// gives "true"; any other result, or any exception, gives "1". opType, s0, level and
        /// sensoryelem are not read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string DataVerify(string cert, string sourceData, string digCert, short opType, string s0, short level, short sensoryelem)
        {
            try
            {
                SetPass("", 0, "");

                if (verifyData(cert, digCert, sourceData, 0) == "1")
                {
                    return "true";
                }
                else
                {
                    return "1";
                }
            }
            catch (System.Exception ex)
            {
                // The error log records the certificate, source data and signature alongside the
                // exception.
                WriteLog(LogLevel.Error, "华为的验证签名接口DataVerify方法不成功：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace + "\t" + cert + "\t" + sourceData + "\t" + digCert);
                return "1";
            }
        }

        /// <summary>
        /// Returns the LocalSecurityClient type from the security-client assembly. Inside a web
        /// request the path comes from Server.MapPath of a fixed virtual path; otherwise it is the
        /// Bin folder under the Windows Forms startup path. The loaded assembly is kept in
        /// MAssembly for DataVerifyOnServer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
private Type GetDNData()
        {
            string path = "";
            if(HttpContext.Current != null)
            {
                path=HttpContext.Current.Server.MapPath("/NorvoBex/Bin/Alvorio.ServiceSecurity.dll");
            }
            else
            {
                path=System.Windows.Forms.Application.StartupPath+"\\Bin\\Alvorio.ServiceSecurity.dll";
            }
            try
            {
                MAssembly =System.Reflection.Assembly.LoadFile(path);
            }
            catch
            {
                // Every load failure, not only a missing file, is reported with this
                // file-not-found message.
                throw new NorvoBex.AlvorioCAException(0, "未找到文件Bin\\Alvorio.ServiceSecurity.dll", null);       
            }
            
            Type clientType = MAssembly.GetType("Alvorio.Enterprise.ServiceSecurity.LocalSecurityClient");
            if (clientType == null)
            {
                throw new NorvoBex.AlvorioCAException(0, "类型Epoint.Enterprise.ServiceSecurity.LocalSecurityClient不存在", null);
            }
            return clientType;
        }
        /// <summary>
        /// Verifies a signature through the remote security client instead of the local key. It
        /// returns "true" only when the remote call returns 200. It returns "1" when the
        /// SecurityClient setting is absent, when a reflected member is missing, or when anything
        /// throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string DataVerifyOnServer(string cert, string sourceData, string digCert)
        {
            try
            {
                string oid = "";
                // The setting is expected in host:port form. Without it the method answers "1"
                // before loading anything.
                if (System.Configuration.ConfigurationManager.AppSettings["SecurityClient"] != null)
                {
                    oid = System.Configuration.ConfigurationManager.AppSettings["SecurityClient"];
                }
                else
                {
                    return "1";
                }
                string data = sourceData;
                string signedData = digCert;
                // For "sechost:9000" the split gives Address "sechost" and Port 9000. A value with
                // no colon makes hostAndPort[1] throw, and a non-numeric port makes
                // Convert.ToInt32 throw; both are caught below.
                string[] hostAndPort = oid.Split(':');
                // Must run before MAssembly is read further down, since this call is what sets
                // that field.
                Type clientType = GetDNData();

                System.Reflection.PropertyInfo addressProperty = clientType.GetProperty("Address");

                if (addressProperty == null)
                {
                    throw new Exception("属性调用不成功");
                }
                object client = Activator.CreateInstance(clientType);
                addressProperty.SetValue(client, hostAndPort[0], null);

                System.Reflection.PropertyInfo portProperty = clientType.GetProperty("Port");
                if (portProperty == null)
                {
                    throw new Exception("属性调用不成功");
                }
                portProperty.SetValue(client, Convert.ToInt32(hostAndPort[1]), null);

                // A second type from the same assembly Base64-encodes the certificate before it is
                // passed to DataVerifyByCertID. If that type is absent, the GetMethod call throws
                // and the catch returns "1".
                Type securityInterfaceType = MAssembly.GetType("Alvorio.Enterprise.ServiceSecurity.CASecurityInterface");
                System.Reflection.MethodInfo encodeMethod = securityInterfaceType.GetMethod("EncodeBase64String");
                if (encodeMethod == null)
                {
                    throw new Exception("属性调用不成功");
                }
                object securityInterface = Activator.CreateInstance(securityInterfaceType);
                string encodedCert = encodeMethod.Invoke(securityInterface, new object[] { cert }).ToString();
                
                System.Reflection.MethodInfo verifyMethod = clientType.GetMethod("DataVerifyByCertID");

                if (verifyMethod == null)
                {
                    throw new Exception("属性调用不成功");
                }

                // Passes the arguments positionally as data, signature and encoded certificate.
                var res=verifyMethod.Invoke(client, new object[] { data, signedData, encodedCert });

                // Any result other than 200, including a non-numeric one that makes the conversion
                // throw, ends in "1".
                if (System.Convert.ToInt32(res )== 200)
                {
                    return "true";
                }
                else
                {
                    return "1";
                }

            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "华为的验证签名接口DataVerifyOnServer方法不成功：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                return "1";
            }

        }

        /// <summary>
        /// Reads the certificate with flag 1, the same source GetEncryptSK uses for the public key
        /// when no key file exists.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string GetCertEncrypt()
        {
            try
            {
                SetPass("", 0, "");
                return GetCertInfo(1);
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "华为的获取加密证书接口GetCertEncrypt方法不成功：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                return "";
            }

        }


        /// <summary>
        /// Encrypts with the component's EncryptDataUsePubKeySK. The public key comes from a PEM
        /// file when txtSecPath names an existing file, and from the key's flag-1 certificate
        /// otherwise. Errors inside either try are logged and give "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string GetEncryptSK(string cert, string txtSecPath)
        {
            string ret = "";
            if (File.Exists(txtSecPath))
            {
                ShowLog("forecep_epapp4lh7pcdecryptsf");
                // Strips both the PUBLIC KEY and RSA PUBLIC KEY armor lines, so either PEM form
                // leaves only the Base64 body; line breaks inside the body are kept.
                // File.ReadAllText runs outside the try, so a read error propagates to the caller.
                string strSK = File.ReadAllText(txtSecPath).Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "");
                strSK = strSK.Replace("-----BEGIN RSA PUBLIC KEY-----", "");
                strSK = strSK.Replace("-----END RSA PUBLIC KEY-----", "");
                try
                {

                    SetPass("", 0, "");
                    // The InitUSBKey result is not checked, and no release follows in this branch.
                    UsbKey.GetType().InvokeMember("InitUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { password, nTryCount, issuers });

                    ret = UsbKey.GetType().InvokeMember("EncryptDataUsePubKeySK", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { cert, strSK }).ToString();
                    
                }
                catch (System.Exception ex)
                {
                    WriteLog(LogLevel.Error, "华为的加密接口GetEncryptSK方法不成功：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                    ret = "";
                }
            }
            else
            {
                ShowLog("forecep_epapp4lpcdecrypt");
                try
                {
                    SetPass("", 0, "");
                    // GetCertInfo opens and releases its own session; the encrypt call below then
                    // runs on the same UsbKey object.
                    string sk = GetCertInfo(1).ToString();
                    ret = UsbKey.GetType().InvokeMember("EncryptDataUsePubKeySK", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { cert, sk }).ToString();
                }
                catch (System.Exception ex)
                {
                    WriteLog(LogLevel.Error, "华为的加密接口GetEncryptSK方法不成功：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                    ret = "";
                }
            }
            return ret;
        }

        /// <summary>
        /// Calls DecryptDataWithPriKeySK directly, without SetPass or InitUSBKey, on whatever state
        /// the component already holds. Failures are logged and give "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string GetDecryptSK(string strEncryptedSK)
        {

            try
            {
                string ret = UsbKey.GetType().InvokeMember("DecryptDataWithPriKeySK", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { strEncryptedSK }).ToString();
                return ret;
                   
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "华为的解密接口GetDecryptSK方法不成功：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Builds the page script block. It includes two scripts from a local client service and
        /// opens a WebSocket to a local endpoint. On open it sends an init message; every received
        /// message is appended to the hidden certinputdata field that EpClientObj emits. It also
        /// defines the JavaScript functions SignData and VerifySignData.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<script type=\"text/javascript\" src=\"http://127.0.0.1:23457/EpClient/components/jquery/jquery-1.10.2.min.js\"></" + "script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"http://127.0.0.1:23456/EpClient/components/func.js\"></" + "script>");
            sb.AppendLine("<script type=\"text/javascript\">");
            // Browsers without WebSocket get a notice in the #message element instead; the notice
            // says IE10 or later is required.
            sb.AppendLine("if(\"WebSocket\" in window){\r\n" +
                    "var Socket=new WebSocket(\"ws://127.0.0.1:8443/huaweiAx\");\r\n" +

                "Socket.onopen=function(event){\r\n" +
                    "Socket.send('huaweiAx;{\"act\":\"init\",\"content\":{\"saveIDPWDFlag\":\"false\",\"ssoFlag\":\"1\",\"alertPasswordFlag\":\"true\",\"connectServerURL\":\"null\",\"initFlag\":\"false\",\"password\":\"null\",\"watchProcessProtection\":\"false\",\"webExcludeProxyName\":\"null\"}}');//发送\r\n" +
                "}\r\n" +

                "Socket.onmessage=function (event) {\r\n" +
                    "jQuery('#certinputdata').val(jQuery('#certinputdata').val()+event.data+'<br>');\r\n" +   
                "};\r\n" +
            "}\r\n" + "else{\r\n" +
                    "jQuery('#message').html(\"<label style='color:#dd5600'>您的浏览器不支持websocket，ie浏览器需要升级到IE10及以上版本才可以</label>\");\r\n" +
                "}\r\n"
                );
            sb.AppendLine("");
            // The generated SignData sends a ckeysignedData request carrying the passed digest,
            // with signType P1 and digest type HASH-S256. It reads CurId, rndUID, CallWorker and a
            // sender variable from the page, and sends nothing while the sender is null.
            sb.AppendLine("function SignData(skey)");
            sb.AppendLine("{");
            sb.AppendLine("    var snstr = {\"act\":\"ckeysignedData\"};//参数json结构");
            sb.AppendLine("    var actdata = {};");
            sb.AppendLine("    actdata[\"cerSN\"] =\"\";");
            sb.AppendLine("    actdata[\"uid\"] =\"\";"); ;
            sb.AppendLine("    actdata[\"certDNParam\"] =\"System-DN\";"); ;
            sb.AppendLine("    actdata[\"containerName\"] =\"\";");
            sb.AppendLine("    actdata[\"id\"] = CurId;");
            sb.AppendLine("    actdata[\"rndUID\"] = rndUID;");
            sb.AppendLine("    actdata[\"signType\"] = \"P1\";"); ;
            sb.AppendLine("    actdata[\"digstStr\"] = skey;"); ;
            sb.AppendLine("    actdata[\"digstType\"] = \"HASH-S256\";"); ;
            sb.AppendLine("    actdata[\"hintStr\"] =  \"\";");
            sb.AppendLine("    actdata[\"hostname\"] = \"\";");
            sb.AppendLine("    actdata[\"port\"] = \"\";");
            sb.AppendLine("    actdata[\"hashAlog\"] = \"1.2.156.10197.1.501\";");
            sb.AppendLine("    actdata[\"useXML\"] = false;");
            sb.AppendLine("    actdata[\"UnsignedAttrOid\"] =\"\"");
            sb.AppendLine("    actdata[\"function\"] = function(data){");
            sb.AppendLine("        CallWorker.postMessage(data);");
            sb.AppendLine("    }");
            sb.AppendLine("    snstr[\"content\"]= actdata;");
            sb.AppendLine("    if(huaweiAx!=null)\r\n"+"huaweiAx.send(JSON.stringify(snstr));");
            sb.AppendLine("}");

            // The generated VerifySignData asks for verifyANNPKCS1 on certificate index 0, with
            // the message as the digest. Replies reach CallWorker through the callback function.
            sb.AppendLine("function VerifySignData(msg)");
            sb.AppendLine("{");
            sb.AppendLine("    var snstr = { };");
            sb.AppendLine("    snstr[\"act\"] = \"verifyANNPKCS1\";");
            sb.AppendLine("    var actdata = { };");
            sb.AppendLine("    actdata[\"certIndex\"] = \"0\";");
            sb.AppendLine("    actdata[\"certFile\"] = \"\";");
            sb.AppendLine("    actdata[\"containerName\"] = \"\";");
            sb.AppendLine("    actdata[\"digstStr\"] = msg;");
            sb.AppendLine("    actdata[\"termCertBase64\"]=\"\";");
            sb.AppendLine("    actdata[\"function\"] = function(data){");
            sb.AppendLine("        CallWorker.postMessage(data);");
            sb.AppendLine("    }");
            sb.AppendLine("    snstr[\"content\"] = actdata;");
            sb.AppendLine("    var sndata = JSON.stringify(snstr);");
            sb.AppendLine("    if(huaweiAx!=null)\r\n"+"huaweiAx.send(sndata);");
            sb.AppendLine("}");
            sb.AppendLine("</" + "script>");


            return sb;
        }

        /// <summary>
        /// Emits the two hidden inputs the EpClientJS script relies on; certinputdata accumulates
        /// socket messages separated by &lt;br&gt;.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("            <input name=\"certinputdata\" id=\"certinputdata\" type=\"hidden\"  param=\"\">");
            sb.AppendLine("            <input name=\"isvregflag\" id=\"isvregflag\" type=\"hidden\"  value=\"noreg\"  param=\"\">");
            return sb;
        }

        /// <summary>
        /// Returns an empty builder because this provider needs no extra script; EpClientAxdName
        /// likewise returns "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// String form of the CAType value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string ZhengShuType()
        {
            return "67";
        }

        /// <summary>
        /// Creates a fresh COM instance and keeps it in UsbKey, replacing any earlier one. It then
        /// checks the PIN after an InitUSBKey call with empty password, try count 0 and empty
        /// issuer list. Returns 1 when the component answers "1", 0 for any other answer, and 2
        /// when the init or check throws. The instance is created outside the try, so a missing
        /// component throws to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override int CheckUserPin(string pass)
        {
            Type usbKeyType = Type.GetTypeFromCLSID(new Guid("4E17F02A-1AD8-4ab6-A7B6-167E6EC9A3E8"));
            UsbKey = Activator.CreateInstance(usbKeyType);
            try
            {
                UsbKey.GetType().InvokeMember("InitUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { "", 0, "" });

                string result = UsbKey.GetType().InvokeMember("CheckUserPin", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { pass }).ToString();
                if (result == "1")
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "华为的验证pin术失败！：" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                return 2;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override int GetCerType()
        {
            return 1;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns a new dictionary of signature metadata on each call; HKStore is empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>{
                {"SignatureMethod","http://www.w3.org/2001/04/xmldsig-more#sm2-sm3"},
                {"DigestAlog","..."},
                {"HKStore",""}
            };
        }

        /// <summary>
        /// Reads the device serial through a temporary COM instance, initialised with an empty
        /// password and issuer list. The finally block restores the previous UsbKey, so the
        /// provider's own instance is kept whether the read succeeds or fails.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public override string GetDeviceNum()
        {
            object previousKey = UsbKey;
            try
            {
                Type usbKeyType = Type.GetTypeFromCLSID(new Guid("4E17F02A-1AD8-4ab6-A7B6-167E6EC9A3E8"));
                UsbKey = Activator.CreateInstance(usbKeyType);
                UsbKey.GetType().InvokeMember("InitUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { "", 0, "" });
                //GetUSBSN
                var sn = UsbKey.GetType().InvokeMember("GetUSBSN", System.Reflection.BindingFlags.InvokeMethod, null, UsbKey, new object[] { }).ToString();
                return sn.ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "华为获取唯一编号方法GetDeviceNum不成功:" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                return "";
            }
            finally
            {
                UsbKey = previousKey;
            }
        }

        /// <summary>
        /// Fills ProgID and the issuer list from the string table by index. The password starts
        /// empty, so SetPass's empty-string calls keep it empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
public CaCertificateProvider3()
        {
            ProgID = new string[] { StringTable.StringTable.GetString2(209538), StringTable.StringTable.GetString2(209576) };
            password = "";
            issuers = StringTable.StringTable.GetString2(209634);
        }
    }
}
