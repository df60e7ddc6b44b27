/*
 * Connects a certificate-token COM component to the CommonCA contract. It reads the current user's
 * certificate and its fields, signs, verifies, encrypts and decrypts envelopes, checks the PIN,
 * and emits matching browser-side script and object tags. Every desktop call reaches the component
 * late-bound through InvokeMember on the shared XTXAPP instance. CAInit creates that instance and
 * CAClose clears it, while CheckUserPin and DataVerifyOnServer also create it themselves. Most
 * certificate reads take one path: GetXACertID picks the first certificate id from the user list,
 * SOF_ExportUserCert exports a certificate for it, and XTXAPP_GetCertDetail extracts one field.
 * The overrides that call the component catch every exception, log it and return an empty or
 * failure value, whereas SOF_ExportUserCert, XTXAPP_GetCertDetail and SOF_Login let exceptions
 * propagate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AxIWEBOALib;
using System.IO;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;
using AxOCXTOCHENLib;

namespace NorvoBex.FENVEMEX
{
    /// <summary>
    /// Each adapter object owns one component instance, and no member takes a lock, so concurrent
    /// calls share XTXAPP together with whatever encryption method was last set on it.
    /// </summary>
    class FENVEMEXImp : CommonCA
    {
        /// <summary>
        /// GetProgID hands out this same array instance rather than a copy, so a caller that writes
        /// into the returned array changes what every later call sees.
        /// </summary>
        private string[] ProgIDS = { "PDFINTERFACE.pdfInterfaceCtrl.1", "Ocx4CQC.CertInfo" };
        public override int CAType()
        {
            // Constant type code for this adapter; CAInit does not compare its own CAType argument
            // with it.
            return 102;
        }

        public override String[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Late-bound COM object behind every SOF_ call. Until CAInit, CheckUserPin or
        /// DataVerifyOnServer assigns it, and again after CAClose, any use throws
        /// NullReferenceException, which the calling override catches and turns into its failure
        /// value.
        /// </summary>
        private object XTXAPP;

        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID returns a type even when the class is not registered, so a
                // missing driver surfaces only as an exception from CreateInstance, which makes
                // CAInit log and return 0.
                Type objAPP = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                XTXAPP = Activator.CreateInstance(objAPP);
                // Success is 1 and failure is 0; nothing else in the class reads the return value.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GXNCA驱动初始化异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// CA关闭
        /// </summary>
        public override void CAClose()
        {
            // Only the reference is dropped and ReleaseComObject is not called. Later calls fail
            // until something recreates the instance, except DataVerifyOnServer, which creates it
            // on demand.
            XTXAPP = null;
        }


        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Performs no certificate setup and reads none of its arguments, so it returns 1
            // whatever is passed.
            try
            {

                return 1;

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GXNCA证书初始化异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }



        /// <summary>
        /// 获取证书用户的EKEY ID
        /// 使用JS SDK的方法，避免加载证书超时的问题
        /// 返回格式为，证书ID||可以不放
        /// 证书ID格式=序列号&&&颁发者
        /// </summary>
        /// <returns></returns>
        public string GetXACertID()
        {
            try
            {
                // Only the first user in the list is used. The id is the text between the first
                // "||" and the first "&&&" of the list string.
                object retGetUserList = XTXAPP.GetType().InvokeMember("SOF_GetUserList",
               BindingFlags.InvokeMethod, null, XTXAPP, new object[] { });
                // Worked example: for a list "A||B&&&C", i is 4, strOneUser is "A||B", and the id
                // is "B". If "&&&" is absent, IndexOf gives -1 and Substring throws, and the catch
                // below turns that into "".
                int i = retGetUserList.ToString().IndexOf("&&&");
                String strOneUser = retGetUserList.ToString().Substring(0, i);
                return strOneUser.Substring(strOneUser.IndexOf("||") + 2, strOneUser.Length - strOneUser.IndexOf("||") - 2);
            }
            catch (Exception)
            {
                // An empty id is not reported here. Callers go on to export with "" and rely on
                // the component's own response.
                return "";
            }
        }

        /// <summary>
        /// 导出用户证书
        /// </summary>
        /// <param name="CertID"></param>
        /// <param name="certType">//0表示签名证书，1表示加密证书</param>
        /// <returns></returns>
        public string SOF_ExportUserCert(string CertID, string certType)
        {
            // certType is a string code: "0" exports the signing certificate, "1" exports both
            // certificates, "2" exports the exchange certificate, and any other value yields "".
            // No exception is caught here, so failures reach the caller's catch.
            if (certType == "0")
            {
                return XTXAPP.GetType().InvokeMember("SOF_ExportUserCert",
                            BindingFlags.InvokeMethod, null, XTXAPP, new object[] { CertID }).ToString();
            }
            else if (certType == "1")
            {
                // Both exports run, so an exception from the exchange export fails the call. Both
                // branches below return the signing certificate.
                var signCert = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert",
                            BindingFlags.InvokeMethod, null, XTXAPP, new object[] { CertID });
                var encCert = XTXAPP.GetType().InvokeMember("SOF_ExportExChangeUserCert",
                            BindingFlags.InvokeMethod, null, XTXAPP, new object[] { CertID });
                if (signCert.ToString() != encCert.ToString())
                {
                    return signCert.ToString();
                }
                else
                {
                    return signCert.ToString();
                }

            }
            else if (certType == "2")
            {
                return XTXAPP.GetType().InvokeMember("SOF_ExportExChangeUserCert",
                            BindingFlags.InvokeMethod, null, XTXAPP, new object[] { CertID }).ToString();
            }
            // Callers that test for "" and fall back to "0" also take this path for an unknown
            // certType.
            return "";
        }

        public string XTXAPP_GetCertDetail(string sCert, string type)
        {
            // Type "35" is not passed to SOF_GetCertInfo. Instead three OIDs are tried in order,
            // and the first non-empty answer wins.
            if (type == "35")
            {
                //部分证书获取“证书按证书政策（2.16.840.1.113732.2）给出的匹配方式读取主题备用名称中的EMAIL信息”，部分没有，老一点的证书是 1.2.86.11.7.1.8
                var ret = XTXAPP.GetType().InvokeMember("SOF_GetCertInfoByOid",
                            BindingFlags.InvokeMethod, null, XTXAPP, new object[] { sCert, "1.2.86.11.7.1.8" });
                if (ret.ToString() != "")
                {
                    return ret.ToString();
                }

                ret = XTXAPP.GetType().InvokeMember("SOF_GetCertInfoByOid",
                         BindingFlags.InvokeMethod, null, XTXAPP, new object[] { sCert, "2.16.840.1.113732.2" });
                if (ret.ToString() != "")
                {
                    return ret.ToString();
                }

                // The last OID's answer is returned even when it is empty, so "" means none of the
                // three OIDs held a value.
                return XTXAPP.GetType().InvokeMember("SOF_GetCertInfoByOid",
                            BindingFlags.InvokeMethod, null, XTXAPP, new object[] { sCert, "1.2.156.112562.2.1.1.1" }).ToString();
            }
            else
            {
                // Any other type string is passed unchanged to SOF_GetCertInfo, and a null result
                // makes ToString throw into the caller's catch.
                return XTXAPP.GetType().InvokeMember("SOF_GetCertInfo",
                                                      BindingFlags.InvokeMethod, null, XTXAPP, new object[] { sCert, type }).ToString();

            }
        }


        public override string GetCertSN()
        {
            try
            {
                // Same path as the other field readers: first certificate id, export with "1",
                // fall back to "0" on an empty result, then read detail type "2".
                var certid = GetXACertID();

                var cert = SOF_ExportUserCert(certid, "1");
                if (cert == "")
                {
                    cert = SOF_ExportUserCert(certid, "0");
                }

                return XTXAPP_GetCertDetail(cert, "2");
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "GXNCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Reads detail type "17" from the exported certificate; errors are logged and give
                // "".
                var certid = GetXACertID();

                var cert = SOF_ExportUserCert(certid, "1");
                if (cert == "")
                {
                    cert = SOF_ExportUserCert(certid, "0");
                }

                return XTXAPP_GetCertDetail(cert, "17");
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "GXNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        public override string GetCertValidDate()
        {
            try
            {
                string strResult = "";

                string xaCertId = GetXACertID();
                var cert = SOF_ExportUserCert(xaCertId, "1");
                if (cert == "")
                {
                    cert = SOF_ExportUserCert(xaCertId, "0");
                }
                // The detail for type "12" must be at least 14 digits in the form YYYYMMDDhhmmss,
                // or Substring throws and the method returns "".
                strResult = XTXAPP_GetCertDetail(cert, "12");
                // Leading zeros are trimmed from month and day only, so "YYYY0M0Dhhmmss" becomes
                // "YYYY-M-D hh:mm:ss" and hour, minute and second keep two digits. Month or day
                // "00" trims to an empty string.
                strResult = strResult.Substring(0, 4) + "-" + (strResult.Substring(4, 2)).TrimStart(new char[] { '0' }) + "-" + (strResult.Substring(6, 2)).TrimStart(new char[] { '0' }) + " " + (strResult.Substring(8, 2)) + ":" + (strResult.Substring(10, 2)) + ":" + (strResult.Substring(12, 2));
                return strResult;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "GXNCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// //颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                var certid = GetXACertID();
                var cert = SOF_ExportUserCert(certid, "1");
                if (cert == "")
                {
                    cert = SOF_ExportUserCert(certid, "0");
                }

                // WhichDN is not read; every call returns detail type "34".
                var strResult = XTXAPP_GetCertDetail(cert, "34");


                return strResult;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "GXNCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //公钥 (签名证书，加密证书)
        public override string GetCertConext()
        {
            try
            {
                // Returns the exported certificate text itself, with no field extracted.
                var certid = GetXACertID();
                var cert = SOF_ExportUserCert(certid, "1");
                if (cert == "")
                {
                    cert = SOF_ExportUserCert(certid, "0");
                }
                return cert;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "GXNCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }



        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // nDigest is not used. The component signs strData with the first certificate id
                // directly, and no certificate is exported.
                var certid = GetXACertID();
                object result = XTXAPP.GetType().InvokeMember("SOF_SignData",
                            BindingFlags.InvokeMethod, null, XTXAPP, new object[] { certid, strData });

                // An empty signature becomes "0", while an exception returns "", so callers can
                // tell the two failures apart.
                if (result.ToString().Equals(""))
                {
                    return "0";
                }
                else
                {
                    return result.ToString();
                }

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GXNCA签名异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }


        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The signature is checked against the signing certificate exported from the
                // current token. strCer is only written to the log, and nDigest, strAddress,
                // intPort and intSerVerify are never read.
                var certid = GetXACertID();
                var cert = SOF_ExportUserCert(certid, "0");

                var ret = XTXAPP.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { cert, strOrgData, StrDs }).ToString();
                // The boxed COM boolean formats as "True", which maps to "1". Every other result,
                // and any exception, gives "0".
                if (ret == "True")
                    return "1";

                return "0";
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "GXNCA验签异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData
                    + "验签签名证书公钥：" + strCer
                    + "验签签名值：" + StrDs);
                return "0";
            }
        }



        /// <summary>
        /// Unlike DataVerify, this verifies against the caller-supplied strCer, so no token id or
        /// export is involved.
        /// </summary>
        public string DataVerifyOnServer(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Creates the component on demand, so this method works without a prior CAInit,
                // and the new instance stays in XTXAPP for later calls.
                if (XTXAPP == null)
                {
                    Type objAPP = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                    XTXAPP = Activator.CreateInstance(objAPP);
                }

                var ret = XTXAPP.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strCer, strOrgData, StrDs }).ToString();
                // The codes are the reverse of DataVerify: "0" means verified, and "1" covers both
                // a false result and an exception.
                if (ret == "True")
                    return "0";

                // "如果返回值为 FALSE, 不能判断签名正确或者值不正确"
                return "1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GXNCA服务器验签异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }




        public override string GetCertEncrypt()
        {
            //加密证书公钥
            try
            {
                // Prefers the exchange certificate ("2") and falls back to the signing certificate
                // ("0") when the export is empty.
                var certid = GetXACertID();
                var cert = SOF_ExportUserCert(certid, "2");
                if (cert == "")
                {
                    cert = SOF_ExportUserCert(certid, "0");
                }

                return cert;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "GXNCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // A null, empty or missing path makes File.Exists return false, which selects the
            // token branch below.
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tGXNCA使用软证书加密");
                    // Only the PEM header and footer text is removed, so the base64 body keeps its
                    // line breaks when it reaches the component.
                    string xtx_user_cert =
                          System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    //设置加密证书
                    if (XTXAPP_GetCertDetail(xtx_user_cert, "3") == "SM2")
                    {
                        ////设置加密算法Id，信封加密方式（SGD_SM4_CBC）
                        XTXAPP.GetType().InvokeMember("SOF_SetEncryptMethod", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { 0x00000402 });
                    }
                    else
                    {
                        //设置加密算法Id，信封加密方式（SGD_RSA）
                        XTXAPP.GetType().InvokeMember("SOF_SetEncryptMethod", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { 0x00002002 });
                    }
                    // The method is set first because SOF_EncryptData uses whatever method is
                    // currently set on the shared instance.
                    object strSymmKey = XTXAPP.GetType().InvokeMember("SOF_EncryptData",
                               BindingFlags.InvokeMethod,
                               null,
                               XTXAPP,
                               new object[] { xtx_user_cert, strData });

                    // The method is read back only for the log line, and the returned value is the
                    // envelope from SOF_EncryptData.
                    object EncAlgType = XTXAPP.GetType().InvokeMember("SOF_GetEncryptMethod",
                               BindingFlags.InvokeMethod,
                               null,
                               XTXAPP,
                               new object[] { }); //加密使用的算法类型
                    ShowLog("加密算法：" + EncAlgType.ToString());

                    return strSymmKey.ToString();
                }
                catch (Exception ex)
                {

                    WriteLog(LogLevel.Error, "GXNCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else {
                try
                {
                    ShowLog("\tGXNCA使用CA锁加密");
                    // Without a certificate file, the recipient certificate is the token's
                    // exchange certificate, falling back to the signing certificate, and
                    // encryption then proceeds as in the file branch.
                    var certid = GetXACertID();
                    var cert = SOF_ExportUserCert(certid, "2");
                    if (cert == "")
                    {
                        cert = SOF_ExportUserCert(certid, "0");
                    }
                    //设置加密证书
                    if (XTXAPP_GetCertDetail(cert, "3") == "SM2")
                    {
                        ////设置加密算法Id，信封加密方式（SGD_SM4_CBC）
                        XTXAPP.GetType().InvokeMember("SOF_SetEncryptMethod", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { 0x00000402 });
                    }
                    else
                    {
                        //设置加密算法Id，信封加密方式（SGD_RSA）
                        XTXAPP.GetType().InvokeMember("SOF_SetEncryptMethod", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { 0x00002002 });
                    }
                    object strSymmKey = XTXAPP.GetType().InvokeMember("SOF_EncryptData",
                               BindingFlags.InvokeMethod,
                               null,
                               XTXAPP,
                               new object[] { cert, strData });

                    object EncAlgType = XTXAPP.GetType().InvokeMember("SOF_GetEncryptMethod",
                               BindingFlags.InvokeMethod,
                               null,
                               XTXAPP,
                               new object[] { }); //加密使用的算法类型
                    ShowLog("加密算法：" + EncAlgType.ToString());

                    return strSymmKey.ToString();
                }
                catch (Exception ex)
                {

                    WriteLog(LogLevel.Error, "GXNCA读Key加密异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                var certid = GetXACertID();
                // The exported certificate is used only to read its type "3" and choose the
                // method; decryption itself is keyed by certid.
                var cert = SOF_ExportUserCert(certid, "2");
                if (cert == "")
                {
                    cert = SOF_ExportUserCert(certid, "0");
                }
                //设置加密证书
                if (XTXAPP_GetCertDetail(cert, "3") == "SM2")
                {
                    ////设置加密算法Id，信封加密方式（SGD_SM4_CBC）
                    XTXAPP.GetType().InvokeMember("SOF_SetEncryptMethod", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { 0x00000402 });
                }
                else
                {
                    //设置加密算法Id，信封加密方式（SGD_RSA）
                    XTXAPP.GetType().InvokeMember("SOF_SetEncryptMethod", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { 0x00002002 });
                }


                // The decrypt method is set before decrypting for the same reason as on
                // encryption, since the shared instance may hold a method from an earlier call.
                var ret = XTXAPP.GetType().InvokeMember("SOF_DecryptData",
                           BindingFlags.InvokeMethod,
                           null,
                           XTXAPP,
                           new object[] { certid, strData }).ToString();

                object EncAlgType = XTXAPP.GetType().InvokeMember("SOF_GetEncryptMethod",
                                 BindingFlags.InvokeMethod,
                                 null,
                                 XTXAPP,
                                 new object[] { }); //加密使用的算法类型
                return ret.ToString();
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "GXNCA数据解密异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }



        public override StringBuilder EpClientJS()
        {
            // Script counterpart of the C# methods. It calls the objects that EpClientObj emits,
            // found by id through $$, and writes results into elements whose ids carry the literal
            // [PID] token.
            StringBuilder js = new StringBuilder();
            // Script copy of XTXAPP_GetCertDetail with the same three-OID order for type 35.
            js.AppendLine("function XTXAPP_GetCertDetail(sCert, type){ if (type == 35) {var ret = $$('XTXAPP').SOF_GetCertInfoByOid(sCert,'1.2.86.11.7.1.8');if (ret != '') {return ret;} else {ret = $$('XTXAPP').SOF_GetCertInfoByOid(sCert, '2.16.840.1.113732.2');if (ret != '') {return ret;} else {return $$('XTXAPP').SOF_GetCertInfoByOid(sCert, '1.2.156.112562.2.1.1.1');}}} else { return $$('XTXAPP').SOF_GetCertInfo(sCert, type);}} ");
            //导出签名加密证书
            js.AppendLine("function SOF_ExportUserCert(CertID, certType){if (certType == 0) {return $$('XTXAPP').SOF_ExportUserCert(CertID);} else if (certType == 1) {var signCert = $$('XTXAPP').SOF_ExportUserCert(CertID);var encCert = $$('XTXAPP').SOF_ExportExChangeUserCert(CertID);if (signCert != encCert) {return signCert;} else{return signCert;}} else if (certType == 2) {return $$('XTXAPP').SOF_ExportExChangeUserCert(CertID);} else {return '';}}");

            // Returns the raw user list. Any failure raises a message asking the user to check the
            // browser and driver.
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ var rtn= $$('XTXAPP').SOF_GetUserList();return rtn;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each of the following members repeats the C# id parsing: the text between the first
            // "||" and the first "&&&" of the user list.
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN =function () { try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length);var StrUserCert =SOF_ExportUserCert(CertID, 1);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} var rtn = $$('XTXAPP').SOF_GetCertInfo(StrUserCert,2);$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length);var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} var rtn = XTXAPP_GetCertDetail(StrUserCert,17);$$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 1);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} var rtn = StrUserCert;$$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.EncCert = function () {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} var rtn = StrUserCert;$$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('JSAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} $$('[PID]CK').value =StrUserCert; return StrUserCert;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('JSAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Unlike GetCertValidDate, this formats the date through TranDateForm, which keeps
            // leading zeros in month and day.
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 1);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} var rtn = XTXAPP_GetCertDetail(StrUserCert,12);rtn = this.TranDateForm(rtn); $$('[PID]YXQ').value=rtn;return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 1);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} return XTXAPP_GetCertDetail(StrUserCert,34);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // An empty signature triggers an alert but is still written to the DS field and
            // returned.
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var get_sign_data = $$('XTXAPP').SOF_SignData(CertID,OrgData);if(get_sign_data==''){ alert('签名失败');} var rtn = get_sign_data;$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // If SOF_VerifySignedData returns '', the script falls back to the second emitted
            // object and returns whether VerifySignature produced a defined value.
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert=SOF_ExportUserCert(CertID, 0); var ret= $$('XTXAPP').SOF_VerifySignedData(StrUserCert,OrgData,SinInfo ); if(ret == '') { return ($$('iTrusPTA').VerifySignature(OrgData, SinInfo, 0x01) != undefined);} return ret;} catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Chooses between two method codes by whether type 3 is 'SM2', then encrypts with the
            // exchange certificate, or with the signing certificate when that export is empty.
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){StrUserCert = SOF_ExportUserCert(CertID, 0);} var strtype=XTXAPP_GetCertDetail(StrUserCert,3); if(strtype=='SM2'){ $$('XTXAPP').SOF_SetEncryptMethod(0x00000102);}else { $$('XTXAPP').SOF_SetEncryptMethod(0x00002002);} return $$('XTXAPP').SOF_EncryptData(StrUserCert,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Decrypts by CertID; an empty result falls back to DecryptMessage on the second
            // emitted object.
            js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert=SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){StrUserCert = SOF_ExportUserCert(CertID, 0);}var strtype=XTXAPP_GetCertDetail(StrUserCert,3); if(strtype=='SM2'){ $$('XTXAPP').SOF_SetEncryptMethod(0x00000102);}else { $$('XTXAPP').SOF_SetEncryptMethod(0x00002002);} var ret= $$('XTXAPP').SOF_DecryptData(CertID,JiaMiData);if(ret==''){ return $$('iTrusPTA').DecryptMessage(JiaMiData,0x01);}return ret;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // SOF_Login returns the string '1', and the loose comparison rtn==1 treats it as equal
            // to the number 1.
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length);if (CertID == null || CertID == '')return 0;rtn =SOF_Login(CertID,pwd);if(rtn==1)return 1; rtn = $$('iWebOA').CheckUserPin(5, pwd, ''); return rtn;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Takes a 14-character timestamp and inserts separators by fixed positions.
            js.AppendLine("EpCaObj.prototype.TranDateForm = function (data) {var rtn = data.substring(0, 4) + \"-\" + data.substring(4, 6) + '-' + data.substring(6, 8) + \" \" + data.substring(8, 10) + \":\" + data.substring(10, 12) + \":\" + data.substring(12, 14);return rtn;}");
            // Converts the component's truthy result into the strings '1' or '0' for CheckPin.
            js.AppendLine("function SOF_Login(CertID, passwd){var ret = $$('XTXAPP').SOF_Login(CertID, passwd);if (ret) {return '1';} else {return '0'}}");

            return js;
        }

        public override string EpClientAxdName()
        {
            // No extra ActiveX name is supplied for this adapter.
            return "";
        }

        public override string ZhengShuType()
        {
            return "1";
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // The ids given here are the names the script from EpClientJS looks up through $$.
            // Each object is sized 0 by 0.
            html.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' width='0' height='0' id='XTXAPP'></object>");
            html.AppendLine("<object classid='clsid:1E0DFFCF-27FF-4574-849B-55007349FEDA' width='0' height='0' id='iTrusPTA'></object>");
            html.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return html;
        }


        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            // Returns an empty builder, so nothing is added by this hook.
            return js;
        }


        /// <summary>
        /// 初始化证书 并校验用户密码
        /// 返回值1是正确  0是错误密码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Every call creates a fresh component instance and replaces any instance CAInit
                // made, so later operations use this one.
                Type objAPP = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                XTXAPP = Activator.CreateInstance(objAPP);
                object retGetUserList = XTXAPP.GetType().InvokeMember("SOF_GetUserList",
                            BindingFlags.InvokeMethod, null, XTXAPP, new object[] { });
                int i = retGetUserList.ToString().IndexOf("&&&");
                String strOneUser = retGetUserList.ToString().Substring(0, i);
                String CertID = strOneUser.Substring(strOneUser.IndexOf("||") + 2, strOneUser.Length - strOneUser.IndexOf("||") - 2);

                // A user list whose first entry has an empty id fails the check with 0 and makes
                // no login attempt.
                if (String.IsNullOrEmpty(CertID))
                {
                    return 0;
                }
                // SOF_Login throws if the component result is not a boolean, and the catch below
                // then returns 0.
                var ret = SOF_Login(CertID, strPwd);
                if (ret == 1)
                {
                    return 1;
                }
                else {
                    // When the login is refused, a second control is hosted in a Form that is
                    // never shown. EndInit must follow adding it so the control is created before
                    // CheckUserPin is called, and its return value is passed back unchanged.
                    AxDocEdit iWebOA1 = new AxDocEdit();
                    Form form_temp = new Form();
                    iWebOA1.BeginInit();
                    form_temp.Controls.Add(iWebOA1);
                    iWebOA1.EndInit();
                    int rtn = iWebOA1.CheckUserPin(5, strPwd, "");
                    return rtn;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GXNCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
            finally
            {
            }
        }

        public int SOF_Login(string CertID, string passwd)
        {
            // Not guarded: a null XTXAPP or a non-boolean result throws to the caller, and the
            // unboxing cast below fails on anything that is not a bool.
            var rtn = XTXAPP.GetType().InvokeMember("SOF_Login",
                       BindingFlags.InvokeMethod,
                       null,
                       XTXAPP,
                       new object[] { CertID, passwd });
            // true maps to 1 and false maps to 0.
            if ((bool)rtn)
            {
                return 1;
            }
            return 0;

        }

        public override string GetDeviceNum()
        {
            AxOcxToChen axObj = null;
            try
            {
                // The control is added to an unshown Form between BeginInit and EndInit so its
                // underlying ActiveX object exists before ReadSerial is called.
                axObj = new AxOCXTOCHENLib.AxOcxToChen();
                axObj.BeginInit();
                Form hostForm = new Form();

                hostForm.Controls.Add(axObj);
                axObj.EndInit();

                // The control is disposed right after the read, so each call creates and releases
                // its own control.
                string snday = (axObj as AxOCXTOCHENLib.AxOcxToChen).ReadSerial(4);
                (axObj as AxOCXTOCHENLib.AxOcxToChen).Dispose();
                // A null or empty serial is normalized to "".
                if (!String.IsNullOrEmpty(snday))
                {
                    return snday;
                }
                return "";
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "GXNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "GXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        public override int GetCerType() {
            // Constant reported to the base class; nothing in this class reads it.
            return 1;
        }
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call with three fixed entries, keyed as original
            // data, certificate and signature value. The keys are distinct, so Add cannot throw
            // here.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("数据原文", "MQ==");
            dict.Add("数据公钥", "MIIEVzCCA8CgAwIBAgIMadHJ518s6L0E6Y47MA0GCSqGSIb3DQEBBQUAMIGOMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZsX4LPdwExDzANBgNVBAceBlNXTqxeAjEvMC0GA1UECh4mbF+Cz3cBdTVbUFVGUqGLwU5mi6SLwU4tX8NnCZZQjSNO+1FsU/gxETAPBgNVBAseCABKAFMAQwBBMRcwFQYDVQQDHg4ASgBTAEMAQQBfAEMAQTAeFw0xMDExMjMwNzE2MjZaFw0xNDA3MjMwODEwMDBaMIIBHDEbMBkGA1UEAR4SADEAMgAzADQANQA2ADcAOABYMRkwFwYDVQQtHhAAZQBuAHQAQwBlAHIAdAAyMScwJQYDVQQfHh4AMwAyADAANQAwADIAMQAyADMANAA1ADYANwA4AFgxDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBmxfgs93ATEPMA0GA1UEBx4Ggs9d3l4CMSUwIwYDVQQKHhyCz13eWSlec08ai6FeCE6LUqFiQGcJllBRbFP4MQ8wDQYDVQQLHgYAMAAzADMxHzAdBgNVBCoeFgB6AGIAZABsADAAMAAwADAAMAAxADUxLzAtBgNVBAMeJoLPXd5ZKV5zTxqLoV4ITotSoWJAZwmWUFFsU/gAKAAwADMAMwApMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDVIwCGfAIiFJpHi3tBbEp4kAnlN1ntqJBt5/XsqpwSTHA/r+kEt+jU6iDbRs/imq22rpAzqIfwV0cNpS1+YhQvIluaRuAxR16KF2NHK1TXjH/ADG3VVKQ3RE6kBfYaPatqqsNtAg+h2OFko7s7pFVCc9RUs/IKQK1x1u7j9jsP4QIDAQABo4IBJzCCASMwDwYDVR0TAQEABAUwAwEBADAOBgNVHQ8BAQAEBAMCAMAwKgYDVR0lAQEABCAwHgYIKwYBBQUHAwIGCCsGAQUFBwMEBggrBgEFBQcDCDAiBgNVHSMBAQAEGDAWgBRWwMgRVFU2Bkp97SZQ6Ii9t6N6CTBKBggrBgEFBQcBAQEBAAQ7MDkwNwYIKwYBBQUHMAKGK2h0dHA6Ly8xMC4xMDguNS4yOjg4ODAvZG93bmxvYWQvSlNDQV9DQS5jZXIwQgYDVR0fAQEABDgwNjA0oDKgMIYuaHR0cDovL3d3dy5qc2NhLmNvbS5jbi9jcmxkb3dubG9hZC9KU0NBX0NBLmNybDAgBgNVHQ4BAQAEFgQUPS9mGpZ7cypBdH46uRUfnmHTI4IwDQYJKoZIhvcNAQEFBQADgYEAMdwYy6g/FhkT9H6GCI7cXwFfKhdMndvdMcfap+2qeLOwfdcsubV+0RHs02sx+x/FBrlZSeYg0aBoNDSR+gR8z1v24OvazsUAg/aUYxHtX7hOGeDajzxub9A4rc5U3w//iadJgHJWKIGGOJVlpaMBf8aHbiMVLaeCRsDHC3cMrXw=");
            dict.Add("数据签名值", "5/coT2Y0Hvo1gzYlRIgA9Ll4qhuiXspT1ppxuWnZH2nP7WS3Zvs99r+EFBBweIQni+xoHbzHhrdGVyjQI75qVMtFUE6yuTVTy8BDAIePvLOR2mbAeR+LmcaETn7kPFtmCNsU8K6N0+LGkNo0HDu5i6eYuAwvFNY+emrxza3JIpI=");
            return dict;
        }

        public override Boolean IsNeedCheckCertEncrypt()
        {
            // Always reports false, so this adapter never asks for an encryption-certificate
            // check.
            return false;
        }
    }
}
