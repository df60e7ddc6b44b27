/*
 * Connects the CommonCA contract to a COM security client that is created by CLSID. CAInit creates
 * the instance held in g_clsGALNEVO, and CertInit asks it for the user list and picks ClientID.
 * Most later methods call late-bound SOF_ methods on that instance through reflection, passing
 * ClientID, so the order of calls is CAInit, then CertInit, then the certificate, signing and
 * encryption calls. When that order is broken, the null instance raises an exception, which each
 * method catches, logs and turns into 0, "0" or an empty string. EpClientObj and EpClientJS emit
 * HTML object tags and a script that repeat the same SOF_ steps in the browser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using NorvoBex.CA;

namespace NorvoBex.SDDZCA
{
    internal class SDDZCAImp : CommonCA
    {
        /// <summary>
        /// COM instance shared by every per-user call. CAInit sets it and CAClose clears it. While
        /// it is null, each InvokeMember through it throws, and the caller's catch returns its
        /// fallback value.
        /// </summary>
        private object g_clsGALNEVO;
        /// <summary>
        /// Key user identifier that only CertInit assigns. Signing, certificate export and
        /// decryption all pass it as the first SOF_ argument, so it stays null until CertInit has
        /// run.
        /// </summary>
        public string ClientID;

        #region 通用CA方法
        public override int CAType()
        {
            // Fixed code for this implementation. It does not depend on the value that CAInit
            // receives.
            return 46;
        }

        private String[] ProgIDS = new String[] { "PDFREADER_OCX.PDFReader_OCXCtrl.1", "SDCASecurityClient.CASecurityClient.1" };

        public override string[] GetProgID()
        {
            // Returns the field's own array, not a copy, so a caller that writes into it changes
            // what later calls get back.
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // Same CLSID as the CASecurityClient object tag in EpClientObj, so the server and
                // the page drive the same component. If the component is not registered, an
                // exception is raised here or in CreateInstance, and the catch returns 0.
                Type galnevoType = Type.GetTypeFromCLSID(new Guid("F8119DB1-73CB-49F7-8559-2B5EDD869D2A"));
                g_clsGALNEVO = Activator.CreateInstance(galnevoType);
                // 1 means the instance now exists. CertInit and the other per-user methods depend
                // on it.
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("SDDZCA驱动初始化异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // After this, every method that goes through g_clsGALNEVO takes its catch path until
            // CAInit runs again.
            g_clsGALNEVO = null;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Passes the same three arguments that the script's GetCertID passes, before the
                // user list is read. The CertType and certificate parameters take no part in the
                // call.
                g_clsGALNEVO.GetType().InvokeMember("SOF_InitialVar",
                            BindingFlags.InvokeMethod,
                            null,
                            g_clsGALNEVO,
                            new object[] { "CERTID", "KeyLoginPolicy", "0" });
                // Example: a list "A&&&A&&&B" splits into ["A","A","B"], and since temp[0] equals
                // temp[1], ClientID becomes "A". A list "A&&&B" has no equal pair, so ClientID
                // stays "A".
                object userlist = g_clsGALNEVO.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { });
                if (userlist.ToString().IndexOf("&&&") > 0)
                {
                    // "&&&" contains no regex metacharacters, so the split is literal, and
                    // IgnoreCase has no effect on these characters.
                    string[] temp = Regex.Split(userlist.ToString(), "&&&", RegexOptions.IgnoreCase);
                    ClientID = temp[0];
                    // Stopping at Length - 1 keeps temp[x + 1] inside the array on the last pass.
                    for (int x = 0; x < temp.Length - 1; x++)
                    {
                        // The first entry equal to its successor becomes ClientID (the first entry
                        // when none matches); the list is split on the "&&&" separator, and when
                        // no separator appears past position 0 the whole returned list is used as the ID.
                        if (temp[x] == temp[x + 1])
                        {
                            ClientID = temp[x];
                            break;
                        }
                    }
                }
                else
                {
                    ClientID = userlist.ToString();
                }
                // Success is reported even when the user list was empty. In that case ClientID is
                // "" (IndexOf gives -1), and the later per-user calls receive that empty
                // identifier.
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("SDDZCA证书初始化异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Exports the signing certificate, then reads info code 2 from it. The script's
                // ClientSignCertSN passes the same code as 0x00000002. Both COM results are
                // converted with ToString.
                object clsSignCert = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID });
                object objRtn2 = g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { clsSignCert.ToString(), 2 });

                return objRtn2.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDZCA证书获取序列号异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                // Info index 1 of SOF_GetUserInfo, matching ClientSignCertCN in the generated
                // script. A COM exception returns "".
                object rtn3 = g_clsGALNEVO.GetType().InvokeMember("SOF_GetUserInfo", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID, 1 });
                return rtn3.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDZCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace);
                return "";
            }

        }

        public override string GetCertValidDate()
        {
            try
            {
                object clsSignCert = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID });
                // Code 18 is the 0x00000012 that the script's CertYouXiaoQi passes for the same
                // lookup on the signing certificate.
                object objRtn2 = g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { clsSignCert.ToString(), 18 });

                return objRtn2.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDZCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                object clsSignCert = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID });
                // Always reads code 32 (0x00000020, as in the script's Bfjg) from the signing
                // certificate.
                object objRtn2 = g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { clsSignCert.ToString(), 32 });

                return objRtn2.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDZCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the exported signing certificate text itself. This is the same value the
                // other getters pass to SOF_GetCertInfo.
                object rtn6 = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID });
                return rtn6.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDZCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Only ClientID and the data reach the component. If it fails, the logged message
                // carries the original data and "" is returned.
                object rtn7 = g_clsGALNEVO.GetType().InvokeMember("SOF_SignData", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID, strData });
                return rtn7.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDZCA签名异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The component takes certificate, data and signature in that order, which differs
                // from this method's parameter order. The result is unboxed as bool, so any other
                // returned type throws InvalidCastException and the method returns "0".
                object rtn8 = g_clsGALNEVO.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { strCer, strOrgData, StrDs });
                if ((bool)rtn8)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception e)
            {
                ShowLog("SDDZCA验签异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // An exception counts as a failed verification, never as an unknown result.
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates a fresh instance of a second COM class on every call. This path does not
                // use g_clsGALNEVO, CAInit or ClientID.
                Type caObjectType = Type.GetTypeFromCLSID(new Guid("3F941378-BF91-48AE-A86F-AD05009D8D58"));
                object clsCAObject = Activator.CreateInstance(caObjectType);
                object bRtn3 = clsCAObject.GetType().InvokeMember("SOF_VerifySignedData",
                            BindingFlags.InvokeMethod,
                            null,
                            clsCAObject,
                            new object[] { Cer, OrgDate, Ds });
                // Here the result is unboxed as int: 0 gives "0" and any other integer gives "1".
                // A non-int result throws and also ends in "0".
                if ((int)bRtn3 == 0)
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception e)
            {
                // Logs through WriteLog at Error level, not ShowLog like the other methods.
                WriteLog(LogLevel.Error, "SDDZCA服务器验签异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace);
                return "0";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Exports the exchange (encryption) certificate, the same call as the script's
                // EncCert, not the signing certificate.
                object rtn12 = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID });
                return rtn12.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDZCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Preset so that the key branch returns "" if neither encode assignment runs.
            string rtn14 = "";

            // An existing file at strCertPath selects a certificate read from disk. Any other
            // path, including a missing file, falls through to the certificate on the key for
            // ClientID.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tSDDZCA使用软证书加密");
                    // Removes only the PEM header and footer text. The base64 body is passed on
                    // with its line breaks still in it.
                    string strSoftCert = File.ReadAllText(strCertPath).Replace(
                        "-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    // Info code 3 (0x00000003 in the script's Encrypt) returns an algorithm
                    // identifier string, which is then compared exactly against one fixed value.
                    object keyAlgOID = g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { strSoftCert.ToString(), 3 });
                    // A match sets method 257 (0x101); anything else sets 785 (0x311). The
                    // script's Encrypt uses the same pair. The method is set on the same instance
                    // right before SOF_EncodeP7EnvelopedData.
                    if (keyAlgOID.ToString() == "1.2.156.10197.1.501")
                    {
                        g_clsGALNEVO.GetType().InvokeMember("SOF_SetEncryptMethod", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { 257 });
                        rtn14 = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { strSoftCert.ToString(), strData }).ToString();
                    }
                    else
                    {
                        g_clsGALNEVO.GetType().InvokeMember("SOF_SetEncryptMethod", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { 785 });
                        rtn14 = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { strSoftCert.ToString(), strData }).ToString();

                    }
                    return rtn14;
                }
                catch (Exception e)
                {
                    ShowLog("SDDZCA证书公钥加密异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tSDDZCA使用CA锁加密");
                    // Key branch: the envelope is built for the exchange certificate of ClientID,
                    // so CertInit must have run first.
                    object rtn13 = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID });
                    object keyAlgOID = g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { rtn13.ToString(), 3 });

                    // Same algorithm check and method choice as the file branch, applied to the
                    // certificate exported from the key.
                    if (keyAlgOID.ToString() == "1.2.156.10197.1.501")
                    {
                        g_clsGALNEVO.GetType().InvokeMember("SOF_SetEncryptMethod", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { 257 });
                        rtn14 = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { rtn13.ToString(), strData }).ToString();
                    }
                    else
                    {
                        g_clsGALNEVO.GetType().InvokeMember("SOF_SetEncryptMethod", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { 785 });
                        rtn14 = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { rtn13.ToString(), strData }).ToString();
                    }
                }
                catch (Exception e)
                {
                    ShowLog("SDDZCA读Key加密异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
                return rtn14;
            }
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Opens the envelope with the private key for ClientID. The result is "" when the
                // call throws.
                object rtn15 = g_clsGALNEVO.GetType().InvokeMember("SOF_DecodeP7EnvelopedData", BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID, strData });
                return rtn15.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDZCA数据解密异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Page-level clientID that GetCertID fills. Every generated method except Decrypt uses
            // it without reading it again.
            sb.AppendLine("var clientID='';");
            // Mirrors CertInit in script form. When no entry matches its successor, clientID keeps
            // its earlier value instead of taking the first entry, and the branch with no
            // separator calls SOF_GetUserList a second time.
            sb.AppendLine("function GetCertID() {"
                + "try{"
                + "$$('CASecurityClient').SOF_InitialVar('CERTID', 'KeyLoginPolicy', '0');"
                + "var userlist=$$('CASecurityClient').SOF_GetUserList();"
                + "var temp=userlist.indexOf('&&&');"
                + "if(temp>0){"
                + "var list=userlist.split('&&&');"
                + "for(var x=0;x<list.length;x++){"
                + "if(list[x]==list[x+1]){"
                + "clientID=list[x];break"
                + "}}}else{"
                + "clientID=$$('CASecurityClient').SOF_GetUserList()}}"
                + "catch(ex){ThrowEx('读取锁信息出错！');}}");

            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { "
                + "try{ GetCertID();"
                + "return true; }"
                + "catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Writes the serial into the element whose id is the literal "[PID]SN" token that this
            // string carries. The later methods store into "[PID]" elements the same way.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {"
                + "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);"
                + "var keyCertSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000002'));"
                + "var rtn= keyCertSerial;"
                + "$$('[PID]SN').value=rtn; "
                + "return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {"
                + "try{ var userid=$$('CASecurityClient').SOF_GetUserInfo(clientID,parseInt('1'));"
                + "$$('[PID]CN').value=userid; "
                + "return userid;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {"
                + "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);"
                + "$$('[PID]PublicKey').value=signcertview; "
                + "return signcertview;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {"
                + "try{ var encertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);"
                + "$$('[PID]EPublicKey').value=encertview;"
                + "return encertview;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Uses the 'Ax' object from EpClientObj; GetKeyID is the same call GetDeviceNum makes
            // on the server.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {"
                + "try{var rtn= $$('Ax').GetKeyID();"
                + "$$('[PID]DeviceNum').value=rtn;return rtn;"
                + "}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Reads info code 0x25 (37) from the exchange certificate, not the signing
            // certificate.
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {"
                + "try{ var signcertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);"
                + "var userSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000025'));"
                + "$$('[PID]CK').value=userSerial;return userSerial;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {"
                + "try{ var rtn= $$('Ax').GetSignImage(3);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {"
                + "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);"
                + "var validate=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000012'));"
                + "$$('[PID]YXQ').value=validate; return validate;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Stores the original data before signing, so "[PID]OrgData" is filled even when
            // signing then throws.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {"
                + "try{ $$('[PID]OrgData').value=OrgData;"
                + "var signValue=$$('CASecurityClient').SOF_SignData(clientID,OrgData);"
                + "$$('[PID]DS').value=signValue;return signValue;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {"
                + "try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);"
                + "return flag;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Signs the hash that iWebOA returns for the file, not the file content. VerifyFile
            // hashes again the same way before verifying.
            sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {"
                + "try{var hashValue = $$('iWebOA').HashFile(FilePath);"
                + "var signValue=$$('CASecurityClient').SOF_SignData(clientID,hashValue);"
                + "return signValue;}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {"
                + "try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,$$('iWebOA').HashFile(FilePath),SinInfo); "
                + "return flag;}catch(ex){ThrowEx('文件验签出现异常!');}}");
            // Same 0x101/0x311 choice as GetEncryptSK, made in the browser on the exchange
            // certificate.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {"
                + "try{ var encert=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);"
                + "var Signalg=$$('CASecurityClient').SOF_GetCertInfo(encert,parseInt('0x00000003'));"
                + "if(Signalg == '1.2.156.10197.1.501'){$$('CASecurityClient').SOF_SetEncryptMethod(parseInt('0x00000101'));}"
                + "else{$$('CASecurityClient').SOF_SetEncryptMethod(parseInt('0x00000311'));}"
                + "var cipherText=$$('CASecurityClient').SOF_EncodeP7EnvelopedData(encert,OrgData);return cipherText;} "
                + "catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Only this method loads clientID itself when it is empty. An empty result also raises
            // an alert before being returned.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData){"
                + "try{ if(clientID==''){GetCertID();};var res=$$('CASecurityClient').SOF_DecodeP7EnvelopedData(clientID,JiaMiData);"
                + "if(res==''){alert('解密失败！');}return res;}"
                + "catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { "
                + "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var issuerDN=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000020'));return issuerDN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Same mode 16 and provider string as the server-side CheckUserPin.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(16, pwd, 'HSIC SKF CSP For HD Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The id values are the names the generated script looks up with $$; the first CLSID
            // is the one CAInit instantiates.
            sb.AppendLine("<object classid='clsid:F8119DB1-73CB-49F7-8559-2B5EDD869D2A' width='1' height='1' id='CASecurityClient'></object>");
            sb.AppendLine("<object classid='clsid:43082EBE-9478-445E-BF83-2727A10738D3' width='0' height='0' id='Ax' ></object>");
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // Always returns an empty builder.
            return sb;
        }
        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            // Fixed value, returned as a string.
            return "2";
        }

        public override int CheckUserPin(string strPwd)
        {
            // The ActiveX control needs a host: it is added to a new Form between BeginInit and
            // EndInit so that it initializes before CheckUserPin is called.
            AxIWEBOALib.AxDocEdit axDocEdit1 = new AxIWEBOALib.AxDocEdit();
            System.Windows.Forms.Form hostForm = new System.Windows.Forms.Form();

            ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).BeginInit();
            hostForm.Controls.Add(axDocEdit1);
            ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).EndInit();
            try
            {
                // Gives three results: 1 when the control returns 1, 0 for any other return value,
                // and 2 when the call throws.
                if (axDocEdit1.CheckUserPin(Convert.ToInt16(16), strPwd, "HSIC SKF CSP For HD Provider") == 1)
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
                ShowLog("SDDZCA驱动密码校验失败：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
            finally
            {
                // The control is disposed on every path, including after an early return from the
                // try block.
                if (axDocEdit1 != null)
                    axDocEdit1.Dispose();
            }
        }

        public override string GetDeviceNum()
        {
            AxiWebPDFEditorLib.AxiWebPDFEditor axiWebPDFEditor1 = null;
            // Constructing Form1 supplies the axiWebPDFEditor1 control that GetKeyID is read from.
            Form1 getForm = new Form1();

            try
            {
                axiWebPDFEditor1 = getForm.axiWebPDFEditor1;
                // The key ID is converted with ToString; an exception returns "".
                return axiWebPDFEditor1.GetKeyID().ToString();
            }
            catch (Exception e)
            {
                ShowLog("SDDZCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "SDDZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
            finally
            {
                // Disposing the control on every path releases it even when GetKeyID throws.
                if (axiWebPDFEditor1 != null)
                    axiWebPDFEditor1.Dispose();
                getForm = null;
            }
        }

        public override int GetCerType()
        {
            // Fixed constant that does not depend on any state.
            return 1;
        }

        public override string CheckCert()
        {
            // Always reports "1" without consulting the component.
            return "1";
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a new dictionary with three fixed base64 entries, labelled original data,
            // public key and signature value, independent of the component and of ClientID.
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add("数据原文", "MQ==");
            signInfo.Add("数据公钥", "MIIDQjCCAqugAwIBAgIQYpRwn20fOT2jEIyoY7hu6DANBgkqhkiG9w0BAQUFADAfMQswCQYDVQQGEwJDTjEQMA4GA1UEAxMHR09MRCBDQTAeFw0xNTAxMTUwNjIyNTZaFw0xNjAxMTUwNjIyNTZaMGcxCzAJBgNVBAYTAkNOMQswCQYDVQQIEwJTRDEOMAwGA1UEBxMFamluYW4xETAPBgNVBAoeCFFsUXGNRG6QMRMwEQYDVQQLEwpBMDAwMDAwMDA4MRMwEQYDVQQDHgqDsYKcTwFOGlFrMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDYuZH/cxS5Q6l650wTB88w24HDEXqnB2Q363RSjWTu6UDelQOmoauwiBtlg1pnzdV9AjJ7cOVJDKecgjudYf7JCPIR631QCcdeC+M2LBV05FQxmprJicNOzJXrzJKx/vTj9kWoHUhAJVWn+v5Jc8OMSiA4b9ERrGpV1xiOuNL6wwIDAQABo4IBNTCCATEwHwYDVR0jBBgwFoAUOl6rwnTM/EkMofUqtWpsGPUmVA0wHQYDVR0OBBYEFFmRNKJHVO9qEmQwiCmGH+HfNEhrMAsGA1UdDwQEAwIHgDAMBgNVHRMEBTADAQEAMIHTBgNVHR8EgcswgcgwRqBEoEKkQDA+MQswCQYDVQQGEwJDTjEQMA4GA1UEAxMHR09MRCBDQTEMMAoGA1UECxMDQ1JMMQ8wDQYDVQQDEwZjcmw1XzgwfqB8oHqGeGxkYXA6Ly8yMjEuMjE0LjUuODA6MzkwL0NOPWNybDVfOCxPVT1DUkwsQ049R09MRCBDQSxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDANBgkqhkiG9w0BAQUFAAOBgQDLOHhDx8GCKiD4eTZbzNXAcJpXH65VUE5ya0NZUMPYu/ozRgMcZ6bLKRGOqMB4XNENfShpOhbsl8lk1vFOsAX6pFp55j9eMYHOIqft1pBz+uw/ejWrrAt5xUEX/+KFlOdHm8hyyC4XzaL22uRWBYjaXu8FxH2husxKi+avbwpvFQ==");
            signInfo.Add("数据签名值", "y7H15P/l25OvEjNvE0/jXRG3cAk0q5pgOroLPTFweacxTG+9iB+0OYUTGh9oorjwLI/kxCFncWrhDvczE1aqPsNDQt3SL6M9Fd4zhIXSJMGyUoCNq+cgXfXWfwEnW6SbkVGOGUcA0CT2y7TQ9veim1lsp09WVLcFTTddacwVOiY=");
            return signInfo;
        }
        #endregion
    }
}
