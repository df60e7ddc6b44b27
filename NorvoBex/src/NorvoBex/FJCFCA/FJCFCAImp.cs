/*
 * Implements a certificate-authority adapter that routes each operation either to a COM signing
 * control it drives by late-bound reflection or to a wrapped fallback implementation (fjcabase).
 * CAInit creates the COM objects, and CertInit selects certificates and decides the route by
 * setting iscfca from the signing certificate's issuer. Every getter and crypto method then checks
 * iscfca and either calls the control or delegates to fjcabase. A successful verification sets
 * recertinit, so the next getter re-runs CertInit before reading certificate data. EpClientJS and
 * EpClientObj emit matching browser script and object tags that repeat the same two-way choice on
 * the client.
 */
using Alvorio.Ebpu.Api;
using NorvoBex.VALLEMEX;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace NorvoBex.FJCFCA
{
    /// <summary>
    /// Adapter for CA type 344 built on CommonCA; it holds the route flag and the COM objects
    /// shared by all its methods, so CAInit must run before anything that uses them.
    /// </summary>
    class FJCFCAImp : CommonCA
    {
        /// <summary>
        /// Fallback implementation that every method delegates to when iscfca is false; CAInit and
        /// CAClose also forward to it.
        /// </summary>
        VALLEMEXImp fjcabase = new VALLEMEXImp();
        /// <summary>
        /// Route flag: true sends calls to the COM control, false sends them to fjcabase. CertInit
        /// and GetEncryptSK overwrite it, and DataVerify reads it but never changes it.
        /// </summary>
        bool iscfca = true;//初始化IsCFCA为true 不做IsCA判断
        /// <summary>
        /// Provider list passed verbatim to certificate selection and to decryption, with entries
        /// separated by "||"; EpClientJS also copies it into the client script.
        /// </summary>
        private static string SM2ProviderNameList = "Uyee CSP v6.0 (Enterprise)||Uyee CSP v6.0 (DZGGFW)";//测试使用
        private static string SignatureType = "SM2";
        private static string HashAlg = "SHA-256";
        private static string SysAlg = "3DES";
        /// <summary>
        /// Set by a successful DataVerify; while true, each getter calls CertInit first, and
        /// CertInit clears it only when both certificates are selected.
        /// </summary>
        bool recertinit = false; //签名和验签时,以当前的证书信息做为处理标准.
        public override int CAType()
        {
            // Fixed type code for this adapter; CertInit calls and the client script use the same
            // value.
            return 344;
        }
        /// <summary>
        /// Two empty program IDs, returned unchanged by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Late-bound COM signing control created in CAInit; every member is called by name through
        /// InvokeMember, so a misspelled name fails only at run time.
        /// </summary>
        object cryptokitCtrl = null;
        /// <summary>
        /// Second COM object; CertInit queries it for a device serial when the signing control
        /// cannot select certificates.
        /// </summary>
        object FJCAobjKits = null;//福建CA兼容锁创建对象
        /// <summary>
        /// Creates the signing control first, and a failure there is logged and returns 0. After
        /// that, initialising fjcabase and creating the second object are best-effort: an exception
        /// is logged but the method still returns 1, leaving FJCAobjKits possibly null.
        /// </summary>
        public override int CAInit(int CAType)
        {
            Type type =null;
            try
            {
                type= Type.GetTypeFromCLSID(new Guid("23063CCE-383C-41de-99F0-E95D9B20F8E2"));

                cryptokitCtrl = Activator.CreateInstance(type);
            }
            catch (Exception e)
            {
                ShowLog("FJCFCA驱动初始化异常："+e.Message+Environment.NewLine+"FJCFCA错误堆栈为："+ e.StackTrace);
                return 0;
            }
            try
            {
                // The fallback is initialised before the second object is created, so an exception
                // from fjcabase.CAInit also skips creating FJCAobjKits.
                fjcabase.CAInit(CAType);//兼容福建CA
                type = Type.GetTypeFromCLSID(new Guid("904EB813-4554-4BF9-8440-D4F68FD20ECE"));
                FJCAobjKits = Activator.CreateInstance(type);
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("FJCFCA驱动的凯特初始化异常：" + e.Message+Environment.NewLine+"FJCFCA的凯特错误堆栈为："+ e.StackTrace);
                return 1;
            }
        }
        /// <summary>
        /// The parameters are not used. Certificate selection always goes through the control with
        /// empty filters and the provider list. When both the signing and the encryption
        /// certificate are selected, the signing issuer decides the route and 1 is returned. When
        /// either selection returns false, the result is 0 and iscfca keeps its previous value.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                var SelectSignCert = cryptokitCtrl.GetType().InvokeMember("SelectSignCert", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { "", "", "", SM2ProviderNameList });
                var SelectEncryptCert = cryptokitCtrl.GetType().InvokeMember("SelectEncryptCert", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { "", "", "", SM2ProviderNameList });
                // The InvokeMember results are cast straight to bool, so a non-boolean return
                // throws and lands in the fallback catch below.
                if (((bool)SelectSignCert) && ((bool)SelectEncryptCert))
                {
                    var signCertIssuerDN = cryptokitCtrl.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { "IssuerDN" }).ToString();
                    // A substring match on the issuer DN, so any issuer text containing the marker
                    // selects the control route.
                    if (signCertIssuerDN.Contains("CFCA ACS"))
                    {
                        iscfca = true;
                    }
                    else
                    {
                        iscfca = false;
                    }
                    // Clearing this here ends the re-initialise-on-next-read cycle that DataVerify
                    // starts.
                    recertinit = false;
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch
            {
                try
                {
                    string devicenum= FJCAobjKits.GetType().InvokeMember("QueryDeviceSN", BindingFlags.InvokeMethod, null, FJCAobjKits, new object[] { 0 }).ToString();
                    if (!string.IsNullOrEmpty(devicenum))
                    {
                        iscfca = false;
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                catch (Exception e)
                {
                    ShowLog("FJCFCA证书初始化异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace);
                    return 0;
                }
            }
           
        }

        /// <summary>
        /// Releases only the signing control reference and closes the fallback; calling
        /// control-route methods afterwards throws and they return their empty error values.
        /// </summary>
        public override void CAClose()
        {
            cryptokitCtrl = null;
            fjcabase.CAClose();
        }
        /// <summary>
        /// Returns the signing certificate serial with all spaces removed, for example "01 AB 2C"
        /// becomes "01AB2C". Any exception is logged and turned into "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (iscfca)
                {
                    // This re-initialise guard appears in each control-route getter and in signing
                    // and decryption; if CertInit does not return 1, the method returns "" without
                    // touching the control.
                    if (recertinit == true)
                    {
                        int dd = CertInit(CAType(), "", "");
                        if (dd != 1)
                        {
                            return "";
                        }
                    }
                    var rtn =  cryptokitCtrl.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { "SerialNumber" });
                    return rtn.ToString().Replace(" ","");//去掉空格
                }
                else
                {
                    return fjcabase.GetCertSN();
                }

            }
            catch (Exception e)
            {
                ShowLog("FJCFCA证书获取序列号异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the part of the signing subject CN after the first '@', for example "x@Unit@y"
        /// gives "Unit". A CN with no '@' makes index 1 out of range, which the catch turns into
        /// "".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (iscfca)
                {
                    if (recertinit == true)
                    {
                        int dd = CertInit(CAType(), "", "");
                        if (dd != 1)
                        {
                            return "";
                        }
                    }
                    var rtn = cryptokitCtrl.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { "SubjectCN" });
                    return rtn.ToString().Split('@')[1];
                }
                else
                {
                    return fjcabase.GetCertUnitName();
                }
            }
            catch (Exception e)
            {
                ShowLog("FJCFCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Removes the last opening bracket, ASCII or full-width, together with the first closing
        /// bracket of either kind after it and everything between them. For example, "A(B)C(D)"
        /// finds '(' at 5 and ')' at 7, so Remove(5, 3) gives "A(B)C". If there is no closing
        /// bracket after it, the input is returned unchanged; a null input throws.
        /// </summary>
        public static string RemoveLastBrackets(string input)
        {
            // 找到最后一个括号的位置
            int lastIndex = input.LastIndexOfAny(new char[] { '(', '（' });

            // 如果找到最后一个括号，则从该位置开始向后找到第一个右括号
            if (lastIndex >= 0)
            {
                // The search starts at lastIndex, which holds an opening bracket, so a match is
                // always greater; the greater-than check mainly rejects the -1 that means no
                // match.
                int firstIndex = input.IndexOfAny(new char[] { ')', '）' }, lastIndex);

                // 如果找到右括号，则删除这两个括号及它们之间的所有字符
                if (firstIndex > lastIndex)
                {
                    return input.Remove(lastIndex, firstIndex - lastIndex + 1);
                }
            }

            // 否则返回原始字符串
            return input;
        }
        /// <summary>
        /// Returns the subject key identifier taken from the encryption certificate, not the
        /// signing one; it uses the lower-case member name getEncryptCertInfo exactly as the
        /// control is called elsewhere.
        /// </summary>
        public override string GetCertSKID()
        {
            try
            {
                if (iscfca)
                {
                    if (recertinit == true)
                    {
                        int dd = CertInit(CAType(), "", "");
                        if (dd != 1)
                        {
                            return "";
                        }
                    }
                    var rtn = cryptokitCtrl.GetType().InvokeMember("getEncryptCertInfo", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { "SubjectKeyId" });
                    return rtn.ToString();
                }
                else
                {
                    return fjcabase.GetCertSKID();
                }
            }
            catch (Exception e)
            {
                ShowLog("FJCFCA证书获取密钥标识符异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the control's CertTimeOut text for the signing certificate unchanged, so its
        /// format is whatever the control produces.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (iscfca)
                {
                    if (recertinit == true)
                    {
                        int dd = CertInit(CAType(), "", "");
                        if (dd != 1)
                        {
                            return "";
                        }
                    }
                    var rtn = cryptokitCtrl.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { "CertTimeOut" });
                    return rtn.ToString();
                }
                else
                {
                    return fjcabase.GetCertValidDate();
                }

            }
            catch (Exception e)
            {
                ShowLog("FJCFCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// On the control route it always returns the signing certificate's issuer DN; WhichDN is
        /// only forwarded on the fallback route.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (iscfca)
                {
                    if (recertinit == true)
                    {
                        int dd = CertInit(CAType(), "", "");
                        if (dd != 1)
                        {
                            return "";
                        }
                    }
                    var rtn = cryptokitCtrl.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { "IssuerDN" });
                    return rtn.ToString();
                }
                else
                {
                    return fjcabase.GetCertDN(WhichDN);
                }

            }
            catch (Exception e)
            {
                ShowLog("FJCFCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the signing certificate content reported by the control as CertContent.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (iscfca)
                {
                    if (recertinit == true)
                    {
                        int dd = CertInit(CAType(), "", "");
                        if (dd != 1)
                        {
                            return "";
                        }
                    }
                    var rtn = cryptokitCtrl.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { "CertContent" });
                    return rtn.ToString();
                }
                else
                {
                    return fjcabase.GetCertConext();
                }
            }
            catch (Exception e)
            {
                ShowLog("FJCFCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// On the control route nDigest is not used: signing always uses the fixed HashAlg through
        /// SignMsgPKCS1. On failure the exception and the original data are logged and "" is
        /// returned.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (iscfca)
                {
                    if (recertinit == true)
                    {
                        int dd = CertInit(CAType(), "", "");
                        if (dd != 1)
                        {
                            return "";
                        }
                    }
                    var rtn = cryptokitCtrl.GetType().InvokeMember("SignMsgPKCS1", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { strData, HashAlg });
                    return rtn.ToString();
                }
                else
                {
                    return fjcabase.SignData(strData, nDigest);
                }
            }
            catch (Exception e)
            {
                ShowLog("FJCFCA签名异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// Chooses the route per call in a local copy, so iscfca itself is unchanged. If strCer
        /// names an existing file, its PEM body with headers and line breaks stripped becomes the
        /// certificate text, and its issuer chooses the route. Otherwise strCer is passed to the
        /// control as certificate content and iscfca decides. Results are "1" or "0", with "" when
        /// the file cannot be parsed.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                bool verifyCfca = iscfca;
                string cerContent = strCer;
                if (System.IO.File.Exists(strCer))
                {
                    try
                    {
                        //读取文件的内容得到pem字符串
                        var fileData = System.IO.File.ReadAllText(strCer).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                        // Line breaks are stripped so the control and the import receive one
                        // continuous base64 string.
                        fileData = fileData.Replace("\r", "");//注意去掉容易引起错误的特殊字符
                        fileData = fileData.Replace("\n", "");
                        cerContent = fileData;
                        //转成Cert对象
                        X509Certificate2 certData = new X509Certificate2();
                        // The stripped base64 text, not decoded DER, is what gets handed to Import
                        // as UTF-8 bytes; if Import rejects it, the catch returns "" instead of
                        // "0".
                        byte[] buff = System.Text.Encoding.UTF8.GetBytes(fileData);
                        certData.Import(buff);
                        if (certData.Issuer.Contains("CFCA ACS"))
                        {
                            verifyCfca = true;
                        }
                        else
                        {
                            verifyCfca = false;
                        }

                    }
                    catch (Exception e)
                    {
                        ShowLog("344验签判断证书异常：" + e.Message + Environment.NewLine + "344验签判断证书错误堆栈为：" + e.StackTrace);
                        return "";
                    }
                }
                if (verifyCfca)
                {
                    // Argument order for the control is signature, algorithm name, original data,
                    // hash name, certificate.
                    var rtn = cryptokitCtrl.GetType().InvokeMember("VerifyMsgSignaturePKCS1", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { StrDs, SignatureType, strOrgData, HashAlg, cerContent });//有传入签名证书则需要初始化证书标识
          
                    if ((bool)rtn)
                    {
                        // After a successful control verification, the getters re-run CertInit
                        // before their next read, so they report the key's own certificates again.
                        recertinit = true;
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }
                else
                {
                    // The fallback receives the original strCer, the path or the content, not the
                    // stripped text.
                    return fjcabase.DataVerify(strOrgData, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify);
                }
            }
            catch (Exception e)
            {
                ShowLog("FJCFCA验签异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Verifies in two stages: fjcabase.DataVerifyOnServer runs first, and only when it answers
        /// "1" is a fresh control created to check the same signature again. The local
        /// cryptokitCtrl shadows the field, so this method never disturbs the shared control and
        /// drops its own in finally.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            String returnValue = "";
            object cryptokitCtrl = null;
            try
            {
                //根据传入参数动态判断是344还是凯特中间件锁验签返回不同的结果
                var vresult = fjcabase.DataVerifyOnServer(OrgDate,Cer,Ds);
                if (vresult == "1")
                {
                    Type type =Type.GetTypeFromCLSID(new Guid("23063CCE-383C-41de-99F0-E95D9B20F8E2"));
                    cryptokitCtrl = Activator.CreateInstance(type);
                    var rtn = cryptokitCtrl.GetType().InvokeMember("VerifyMsgSignaturePKCS1", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { Ds, SignatureType, OrgDate, HashAlg, Cer });
                    if ((bool)rtn)
                    {
                        returnValue = "0";
                    }
                    else
                    {
                        returnValue = "1";
                    }
                }
                else
                {
                    returnValue = "0";
                }
                return returnValue;
            }
            catch (Exception e)
            {
                ShowLog("FJCFCAf服务器验签异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
                return "1";
            }
            finally
            {
                cryptokitCtrl = null;
            }
        }
        /// <summary>
        /// Returns the encryption certificate content read from the control.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (iscfca)
                {
                    if (recertinit == true)
                    {
                        int dd = CertInit(CAType(), "", "");
                        if (dd != 1)
                        {
                            return "";
                        }
                    }
                    var rtn = cryptokitCtrl.GetType().InvokeMember("getEncryptCertInfo", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { "CertContent" });
                    return rtn.ToString();
                }
                else
                {
                    return fjcabase.GetCertEncrypt();
                }

            }
            catch (Exception e)
            {
                ShowLog("FJCFCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Unlike DataVerify, a certificate file here permanently resets iscfca from its issuer,
        /// which changes the route for every later call. When the route is the control, a file
        /// means encrypt to that certificate after loading it with SetEncryptCert, while no file
        /// means encrypt to the key's own selected encryption certificate. Both paths build a CMS
        /// envelope with the fixed SysAlg.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {

                    //读取文件的内容得到pem字符串
                    var fileData = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    fileData = fileData.Replace("\r", "");//注意去掉容易引起错误的特殊字符
                    fileData = fileData.Replace("\n", "");
                    //转成Cert对象
                    X509Certificate2 certData = new X509Certificate2();
                    byte[] buff = System.Text.Encoding.UTF8.GetBytes(fileData);
                    certData.Import(buff);
                    if (certData.Issuer.Contains("CFCA ACS"))
                    {
                        iscfca = true;
                    }
                    else
                    {
                        iscfca = false;
                    }

                }
                catch (Exception e)
                {
                    ShowLog("344判断证书异常：" + e.Message + Environment.NewLine + "344判断证书错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            // When strCertPath is not a file, iscfca keeps the value set earlier by CertInit or an
            // earlier call.
            if (iscfca)
            {
                if (System.IO.File.Exists(strCertPath))
                {
                    ShowLog("\tFJCFCA使用软证书加密");
                    // The file is read again outside any try here, so an I/O error between the two
                    // reads propagates to the caller.
                    var fileData = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    fileData = fileData.Replace("\r", "");//注意去掉容易引起错误的特殊字符
                    fileData = fileData.Replace("\n", "");
                    try
                    {
                        // SetEncryptCert must come before EncryptMsgCMSEnvelope, which encrypts to
                        // whichever encryption certificate the control currently holds.
                        cryptokitCtrl.GetType().InvokeMember("SetEncryptCert", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { fileData });
                        var rtn = cryptokitCtrl.GetType().InvokeMember("EncryptMsgCMSEnvelope", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { strData, SysAlg });
                        return rtn.ToString();
                    }
                    catch (Exception e)
                    {
                        ShowLog("FJCFCA证书公钥加密异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace);
                        return "";
                    }
                }
                else
                {
                    ShowLog("\tFJCFCA使用CA锁加密");
                    try
                    {
                        var rtn = cryptokitCtrl.GetType().InvokeMember("EncryptMsgCMSEnvelope", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { strData, SysAlg });
                        return rtn.ToString();
                    }
                    catch (Exception e)
                    {
                        ShowLog("FJCFCA读Key加密异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace);
                        return "";
                    }
                }
            }
            else
            {
                return fjcabase.GetEncryptSK(strData, strCertPath);
            }

        }

        /// <summary>
        /// Decrypts a CMS envelope with the control, passing the provider list so the control can
        /// find the private key; errors are logged and return "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (iscfca)
                {
                    if (recertinit == true)
                    {
                        int dd = CertInit(CAType(), "", "");
                        if (dd != 1)
                        {
                            return "";
                        }
                    }
                    //这里默认就是0了，不存在1和2的情况
                    var rtn = cryptokitCtrl.GetType().InvokeMember("DecryptMsgCMSEnvelope", BindingFlags.InvokeMethod, null, cryptokitCtrl, new object[] { strData, SM2ProviderNameList });
                    return rtn.ToString();
                }
                else
                {
                    return fjcabase.GetDecryptSK(strData);
                }
            }
            catch (Exception e)
            {
                ShowLog("FJCFCA数据解密异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Builds client script that mirrors the server routing with a three-state global flag.
        /// CAInit sets iscfca to 1 when the signing control selects both certificates, to 2 when
        /// the control throws but the second object reports a device serial, and otherwise leaves
        /// 0. Each generated method calls the control when the flag is 1 and uses the matching
        /// fragment below when it is 2; with 0 most methods return undefined.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strJS = new StringBuilder();
            // The constants are inlined into single-quoted script literals, so a value containing
            // a quote or backslash would break the generated script.
            strJS.AppendLine("EpCaObj.prototype.catype = " + this.CAType().ToString() + ";");
            strJS.AppendLine("EpCaObj.prototype.SM2ProviderNameList = '" + SM2ProviderNameList + "';");
            strJS.AppendLine("EpCaObj.prototype.SignatureType = '" + SignatureType + "';");
            strJS.AppendLine("EpCaObj.prototype.HashAlg = '" + HashAlg + "';");
            strJS.AppendLine("EpCaObj.prototype.SysAlg ='" + SysAlg + "';");
            // The C# "\\s" becomes the regex \s in the script, so all whitespace is removed from
            // the serial. [PID] is emitted literally as part of the element ids.
            string strCertSN = " var rtn = $$('VALLEMEXToolKits').GetSignatureCertificate(0).SerialNumber;rtn = rtn.replace(/\\s/g, ''); $$('[PID]SN').value=rtn; return rtn; ";
            // Unlike the server, this splits on '@' only when the common name contains the marker
            // after index 0.
            string strCertCN = " var rtn = $$('VALLEMEXToolKits').GetSignatureCertificate(0).CommonName;if(rtn.indexOf('CFCA')>0)rtn = rtn.split('@')[1];$$('[PID]CN').value=rtn; return rtn;";
            string strSignCert = " var rtn = $$('VALLEMEXToolKits').GetSignatureCertificate(0).GetString(0);$$('[PID]PublicKey').value=rtn; return rtn;";
            string strEncryptCert = " var rtn =  $$('VALLEMEXToolKits').GetEncryptCertificate(0).GetString(0);$$('[PID]EPublicKey').value=rtn; return rtn;";
            string strDevNum = " var rtn = $$('VALLEMEXToolKits').QueryDeviceSN(0); $$('[PID]DeviceNum').value=rtn; return rtn;";
            string strCertKind = " var rtn = $$('VALLEMEXToolKits').GetEncryptCertificate(0).GetString(10);$$('[PID]CK').value=rtn; return rtn;";
            // Rewrites the control's date units into a separator form, for example "Y年M月D日h时m分s秒"
            // becomes "Y-M-D h:m:s".
            string strCertValidDate = " var rtn =  $$('VALLEMEXToolKits').GetEncryptCertificate(0).ValidityNotAfter.replace('年', '-').replace('月', '-').replace('日', ' ').replace('时', ':').replace('分', ':').replace('秒', ''); $$('[PID]YXQ').value=rtn; return rtn;";
            string strSignMsg = " $$('[PID]OrgData').value=OrgData; var rtn = $$('VALLEMEXToolKits').SignData(OrgData, 0, 0);$$('[PID]DS').value=rtn; return rtn;";
            // On the second route, verification counts as successful when VerifyData returns any
            // non-empty string.
            string strCertVerifySign = " return ($$('VALLEMEXToolKits').VerifyData(OrgData, SingCerInfo, SinInfo) != '');";
            string strCertEncryptMsg = " return $$('VALLEMEXToolKits').EncryptData(OrgData, 0, '');";
            string strCertDecryptMsg = " return $$('VALLEMEXToolKits').DecryptData(JiaMiData, 0);";
            // On the second route the issuer is a fixed literal rather than a value read from the
            // certificate.
            string strBfjg = " return 'C = CN S = 福建省 L = 福州市  O = 福建省数字安全证书管理有限公司 CN = 福建省运营CA';";
            // On the second route the PIN check always reports success.
            string strCheckPin = " return 1;";
            strJS.AppendLine("var iscfca = 0;");//福建cfca全局//根据读取的证书判断是否是CFCA证书
            // The second object is only probed after the first control throws, not when selection
            // merely returns false; in that case the flag stays 0.
            strJS.AppendLine("EpCaObj.prototype.CAInit = function () { try{var initsigncer = $$('cryptokitCtrl').SelectSignCert('', '', '', this.SM2ProviderNameList); var initenccer = $$('cryptokitCtrl').SelectEncryptCert('', '', '', this.SM2ProviderNameList); if (initsigncer && initenccer) { var rtn = $$('cryptokitCtrl').GetSignCertInfo('KeySN');iscfca=1; } }catch(ex){ try{var devicenum = $$('VALLEMEXToolKits').QueryDeviceSN(0); if(devicenum!='' && devicenum!=null){iscfca= 2;} }catch(ex){ iscfca = 0 } }}");
            strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ this.CAInit(); if(iscfca==0) {return false;} else{ return true; } }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ if(iscfca == 1){var rtn = $$('cryptokitCtrl').GetSignCertInfo('SerialNumber'); rtn = rtn.replace(/\\s/g, '');$$('[PID]SN').value = rtn; return rtn;}else if(iscfca ==2){" + strCertSN + "} }catch(ex){ThrowEx('读取签名证书序列号信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(iscfca == 1){var subjectcn = $$('cryptokitCtrl').GetSignCertInfo('SubjectCN'); var rtn = subjectcn.split('@')[1]; $$('[PID]CN').value=rtn;return rtn;}else if(iscfca ==2){" + strCertCN + "} }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(iscfca == 1){var rtn = $$('cryptokitCtrl').GetSignCertInfo('CertContent'); $$('[PID]PublicKey').value = rtn;return rtn;}else if(iscfca ==2){" + strSignCert + "}}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ if(iscfca == 1){var rtn =  $$('cryptokitCtrl').getEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn;}else if(iscfca ==2){" + strEncryptCert + "} }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ if(iscfca == 1){var rtn = $$('cryptokitCtrl').GetSignCertInfo('KeySN');$$('[PID]DeviceNum').value=rtn; return rtn;}else if(iscfca ==2){" + strDevNum + "} }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ if(iscfca == 1){var rtn = $$('cryptokitCtrl').getEncryptCertInfo('SubjectKeyId'); $$('[PID]CK').value=rtn; return rtn;}else if(iscfca ==2){" + strCertKind + "} }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { var rtn ='';$$('[PID]QZ').value=rtn; return rtn;}");
            strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ if(iscfca == 1){var rtn = $$('cryptokitCtrl').GetSignCertInfo('CertTimeOut'); $$('[PID]YXQ').value=rtn; return rtn;}else if(iscfca ==2){" + strCertValidDate + "} }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ if(iscfca == 1){var rtn=$$('cryptokitCtrl').SignMsgPKCS1(OrgData, this.HashAlg); $$('[PID]OrgData').value=OrgData; $$('[PID]DS').value=rtn; return rtn;}else if(iscfca ==2){" + strSignMsg + "}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.VerifyData = function(OrgData, SingCerInfo, SinInfo) { try { if (iscfca == 1) { return $$('cryptokitCtrl').VerifyMsgSignaturePKCS1(SinInfo, this.SignatureType, OrgData, this.HashAlg, SingCerInfo); } else if (iscfca == 2) { " + strCertVerifySign + "}} catch (ex) { ThrowEx('数据验签出现异常'); }}");
            strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{  if(iscfca == 1){return $$('cryptokitCtrl').EncryptMsgCMSEnvelope(OrgData, this.SysAlg);}else if(iscfca == 2){" + strCertEncryptMsg + "}  }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ if(iscfca == 1){return $$('cryptokitCtrl').DecryptMsgCMSEnvelope(JiaMiData, this.SM2ProviderNameList);}else if(iscfca == 2){" + strCertDecryptMsg + "}  }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(iscfca == 1){var rtn = $$('cryptokitCtrl').GetSignCertInfo('IssuerDN'); return rtn;}else if(iscfca ==2){" + strBfjg + "} }catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 2 for an empty password, 1 when ValidatePin is true, and 0 otherwise; the
            // second route always returns 1.
            strJS.AppendLine("EpCaObj.prototype.CheckPin = function(pwd) { try { if (iscfca == 1) { if (pwd == '') return 2; var validatepin = $$('cryptokitCtrl').ValidatePin(pwd); if (validatepin == true) { return 1; } } else if (iscfca ==2) {" + strCheckPin + "} return 0; } catch (ex) { ThrowEx('密码缓存异常，请检查锁是否插好');}}");
            // The hardware-ID helpers call an 'iWebOA' element that EpClientObj does not emit, so
            // the hosting page must supply it.
            strJS.AppendLine("EpCaObj.prototype.CPUID = function () { return $$('iWebOA').GetCPUID();}");
            strJS.AppendLine("EpCaObj.prototype.HardDeskID4WMI = function (pwd) { return $$('iWebOA').GetHardDeskID4WMI();}");
            strJS.AppendLine("EpCaObj.prototype.MotherBoardSerialNumber = function () { return $$('iWebOA').GetMotherBoardSerialNumber();}");
            //兼容取硬盘ID
            strJS.AppendLine("EpCaObj.prototype.HardIDExt = function () {return $$('iWebOA').GetHardDeskIDAll();}");
            //兼容取CPUID
            strJS.AppendLine("EpCaObj.prototype.CPUIDExt = function () {return $$('iWebOA').GetCPUIDAll();}");
            strJS.AppendLine("EpCaObj.prototype.DriverVersion = function (code) { return $$('iWebOA').GetDevVersion(code); }");
            return strJS;
        }
        /// <summary>
        /// Emits hidden object tags whose classids are the same CLSIDs that CAInit uses and whose
        /// ids are the names the generated script looks up.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strOBJ = new StringBuilder();
            strOBJ.AppendLine("<object classid='CLSID:23063CCE-383C-41de-99F0-E95D9B20F8E2' height='0' width='0' id='cryptokitCtrl'></object>");
            strOBJ.AppendLine("<object classid='clsid:904EB813-4554-4BF9-8440-D4F68FD20ECE' height='0' width='0' id='VALLEMEXToolKits'></object>");
            return strOBJ;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Fixed certificate-kind code reported to callers.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strJsCross = new StringBuilder();
            return strJsCross;
        }
        /// <summary>
        /// On the control route it creates a new control for each call, selects the signing
        /// certificate, and returns 1 only when ValidatePin returns true; any exception is logged
        /// and returns 0. The shared control and the route flag are left untouched.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            if (iscfca)
            {
                object cryptokitCtrl2 = null;
                try
                {
                    Type type =Type.GetTypeFromCLSID(new Guid("23063CCE-383C-41de-99F0-E95D9B20F8E2"));
                    cryptokitCtrl2 = Activator.CreateInstance(type);
                    // The selection result is ignored; if nothing is selected, ValidatePin decides
                    // or throws.
                    cryptokitCtrl2.GetType().InvokeMember("SelectSignCert", BindingFlags.InvokeMethod, null, cryptokitCtrl2, new object[] { "", "", "", SM2ProviderNameList });
                    var rtn = cryptokitCtrl2.GetType().InvokeMember("ValidatePin", BindingFlags.InvokeMethod, null, cryptokitCtrl2, new object[] { strPwd });
                    if ((bool)rtn)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                catch (Exception e)
                {
                    ShowLog("FJCFCA驱动密码校验失败：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace);
                    return 0;
                }
                finally
                {
                    cryptokitCtrl2 = null;
                }
            }
            else
            {
                return fjcabase.CheckUserPin(strPwd);
            }
        }
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// Like CheckUserPin, it uses its own temporary control and returns the KeySN of the
        /// signing certificate, or "" after logging an error.
        /// </summary>
        public override string GetDeviceNum()
        {
            if (iscfca)
            {

                object cryptokitCtrl2 = null;
                try
                {
                    Type type = Type.GetTypeFromCLSID(new Guid("23063CCE-383C-41de-99F0-E95D9B20F8E2"));
                    cryptokitCtrl2 = Activator.CreateInstance(type);
                    cryptokitCtrl2.GetType().InvokeMember("SelectSignCert", BindingFlags.InvokeMethod, null, cryptokitCtrl2, new object[] { "", "", "", SM2ProviderNameList });
                    var rtn = cryptokitCtrl2.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, cryptokitCtrl2, new object[] { "KeySN" });
                    return rtn.ToString();
                }
                catch (Exception e)
                {
                    ShowLog("FJCFCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "FJCFCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
                finally
                {
                    cryptokitCtrl2 = null;
                }

            }
            else
            {
                return fjcabase.GetDeviceNum();
            }
        }
        public override bool NeedRootCheck()
        {
            return false;
        }
        /// <summary>
        /// Returns a fixed set of three sample entries, labelled as original data, certificate and
        /// signature value, all as base64 text. A new dictionary is built on each call, so callers
        /// may change it freely.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
            {
                {
                    "数据原文",
                    "MQ=="
                },
                {
                    "数据公钥",
                    "MIIFXzCCBEegAwIBAgIQA/8AAAAmVG2RUoU57Qo2KzANBgkqhkiG9w0BAQUFADBcMQswCQYDVQQGEwJDTjEPMA0GA1UECAwGZnVqaWFuMS0wKwYDVQQKDCRGdWppYW4gRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAMMBEZKQ0EwHhcNMjAwMzE4MTYwMDAwWhcNMjAwOTE1MTU1OTU5WjCBxTELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCeaxn+iLj+ecgTEVMBMGA1UEBwwM5byg5a625riv5biCMRswGQYDVQQLDBI5MTMyMDU4MjcwNDA2ODc0MFkxJDAiBgNVBAsMG+atpOivgeS5puS7hemAgueUqOS6jua1i+ivlTFIMEYGA1UEAww/5rGf6IuP5Zu95rOw5paw54K56L2v5Lu25pyJ6ZmQ5YWs5Y+477yI5rWL6K+V5LiT55So5LqM5Zub5YWt77yJMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC5W9R/YVZnwUw2O9Bam2a5DnHNaNiH1TRSw0dyXKNhVnpmXI+vioEI0rKNgEVLWwiyWW6HooUEmJZZRCzHuIBKWHn+ZUI2qqQvmXCmkhKsl/H+rC9b0nh/u4T/xl9dt/8S6jyg/idQRK/+ppdNMmVJ92NP4qUv//nIg1vnHk2phwIDAQABo4ICNTCCAjEwDAYDVR0TBAUwAwEBADATBgNVHSUEDDAKBggrBgEFBQcDAjALBgNVHQ8EBAMCAOgwIgYHKoEchu9CAQQXNjAxNkAxMDU5QDAwMDAwMDk5Nzg4ODYwHwYDVR0jBBgwFoAU+zBVFXwtgR+F1qdDcLDTGLR0qKowgckGA1UdHwSBwTCBvjCBu6CBuKCBtYaBiGxkYXA6Ly8yMDIuMTA5LjE5NC4yMjk6Mzg5L0NOPUZKQ0EsQ049RkpDQSwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgYz1jbj9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnSGKGh0dHA6Ly8yMDIuMTA5LjE5NC4yMjkvZG93bmxvYWQvRkpDQS5jcmwwgc4GCCsGAQUFBwEBBIHBMIG+MIGFBggrBgEFBQcwAoZ5bGRhcDovLzIwMi4xMDkuMTk0LjIyOTozODkvQ049RkpDQSxDTj1GSkNBLCBPVT1jQUNlcnRpZmljYXRlcywgYz1jbj9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTA0BggrBgEFBQcwAoYoaHR0cDovLzIwMi4xMDkuMTk0LjIyOS9kb3dubG9hZC9GSkNBLmNlcjAdBgNVHQ4EFgQU7FFhLdZyHx78oduQNE2NoPn6sUYwDQYJKoZIhvcNAQEFBQADggEBAASQd3brlV96cJvkY7KAD09Sd7CDvfoEdo/f0N8sRvqxztMbxwVvx91JJoMmyAXFVq4J5aRu+UxgLMkevJFbD5Z+nz60mWeeHjq9yUw/frVgYoCok8EtxqnIp6b4Y+hjw5k57trwY8tmBWHqCyjN4bQs9dDB08cZTgOUlNrKdvtjV12SlnDw7JBakfPmDlhKcopop9nSVVAXNBGt1s6OJV0VDd8QOPrt4PrxpEQ/DfK74/qnAW9sjv13diPsSRYuGbn2/L3ljcv+o1YCXUVHMG5vlnksf9+PplgSHjrHk8b5fx+FO7pL5gKctpAYACHjwpeRKRjJ6FZVBqqOkVmDf6k="
                },
                {
                    "数据签名值",
                    "uSAU+ytlCBjCL8nA+UeGd79fjO9xQBfeCe7hDP6bw1EWTfwwYm2EIYQNmNrRkRVX382YHXl4ESrTuXGSALtfp4yQ/QXcHa0qD2ytYpc09GU4hrX2lnEGLDNzvJdHE4yJrBbAjeWry/3mxgy/FkslyQWqRFRpyzwhyKrLAx2gFhk="
                }
            };
        }
    }
}
