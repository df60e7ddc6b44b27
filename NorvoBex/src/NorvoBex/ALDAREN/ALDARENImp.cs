/*
 * Wraps a COM certificate component, created from a fixed CLSID, behind the CommonCA contract for
 * server-side and browser-side signing, verification and encryption. CAInit keeps the COM instance
 * in XTXAPP, and later calls reach it through late-bound InvokeMember. The certificate id, signing
 * certificate and exchange certificate are cached in fields and filled lazily: readers call
 * InitSignCer or InitEncCer when their cache is empty, and those call GetCertID when the id is
 * empty. GetCertID selects an id from the device's user list and logs in to it. Most methods catch
 * exceptions, write a log entry and return "" or a failure code instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace NorvoBex.ALDAREN
{
    /// <summary>
    /// One instance holds one selection: after GetCertID has filled certId, later calls reuse that
    /// id and the certificates exported for it instead of querying the device again.
    /// </summary>
    class ALDARENImp : CommonCA
    {
        /// <summary>
        /// GetProgID hands out this array itself, so a caller that writes into the returned array
        /// changes what later callers see.
        /// </summary>
        private String[] ProgIDS = { "BJCASecCOM.BJCASecCOMV2.1" };
        /// <summary>
        /// Late-bound COM object; null before CAInit and after CAClose. GetDeviceNum and
        /// CheckUserPin recreate it when null, and DataVerifyOnServer uses its own local instance
        /// instead.
        /// </summary>
        private object XTXAPP;
        /// <summary>
        /// Exported signing certificate text. Empty means not loaded, which makes the readers call
        /// InitSignCer first; GetCertConext returns it directly.
        /// </summary>
        private string signCert = "";
        /// <summary>
        /// Exported exchange certificate text, used as the public key for device-side encryption;
        /// empty triggers InitEncCer.
        /// </summary>
        private string encCert = "";
        /// <summary>
        /// Id of the selected certificate. Empty means none is selected yet. SignData, GetDecryptSK
        /// and both Init methods test it, and GetCertID overwrites it on each pass of its loop.
        /// </summary>
        private string certId = "";
        public override int CAType()
        {
            return 334;
        }

        /// <summary>
        /// Creates the COM object from the fixed CLSID and stores it in XTXAPP, replacing any
        /// earlier instance. Returns 1 on success, or 0 after logging the exception.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type xtxAppType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                XTXAPP = Activator.CreateInstance(xtxAppType);
                return 1;
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA驱动初始化异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Clears only the COM reference. certId, signCert and encCert keep their values, so
        /// GetConext-style readers that only return a cache still answer, while calls that need
        /// XTXAPP fail inside their try and return empty.
        /// </summary>
        public override void CAClose()
        {
            XTXAPP = null;
        }

        /// <summary>
        /// Parses SOF_GetUserList, whose entries look like name||id and each end with
        /// &amp;&amp;&amp;. Each pass cuts off the first entry and stores its id in certId. The
        /// loop stops early at the entry named 移动证书, so the result is that entry's id or, if no
        /// name matches, the last entry's id. For
        /// A||1&amp;&amp;&amp;移动证书||2&amp;&amp;&amp;B||3&amp;&amp;&amp; the passes set 1, then 2,
        /// and stop. This method has no catch, so an entry without || makes Substring throw to the
        /// caller.
        /// </summary>
        public string GetCertID()
        {
            String strCertId = XTXAPP.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { }).ToString();
            String strName;
            while (true)
            {
                // i <= 0 ends the loop both when no separator remains (-1) and when the remaining
                // text starts with &&& (0). In either case certId keeps whatever value it had
                // before.
                int i = strCertId.IndexOf("&&&");
                if (i <= 0)
                    break;
                String strOneUser = strCertId.Substring(0, i);
                strName = strOneUser.Substring(0, strOneUser.IndexOf("||"));
                int iIndex = strOneUser.IndexOf("||") + 2;
                int strLen1 = strOneUser.Length;
                certId = strOneUser.Substring(iIndex, strLen1 - iIndex);
                int strLen = strCertId.Length;
                int j = i + 3;
                // Advances past the three-character separator so the next pass starts at the
                // following entry.
                strCertId = strCertId.Substring(j, strLen - j);
                if (strName == "移动证书")
                {
                    break;
                }
            }
            // Runs after the loop on whatever id the loop settled on, so every selection also
            // performs a login through the COM object.
            XTXAPP.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { certId, "YOUR_SOF_LOGIN_TOKEN" });
            return certId;
        }


        /// <summary>
        /// Exports the signing certificate for certId into signCert, selecting an id first if none
        /// is cached. Returns true only for a non-empty export. A null result makes ToString throw,
        /// which is logged like any other failure and yields false.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                if (string.IsNullOrEmpty(certId))
                {
                    GetCertID();
                }
                signCert = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { certId }).ToString();
                if (!String.IsNullOrEmpty(signCert))
                {
                    return true;
                }
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA签名证书初始化异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);
            }
            return false;
        }
        /// <summary>
        /// Same pattern as InitSignCer, but fills encCert via SOF_ExportExChangeUserCert. Both
        /// methods share certId, so one selection serves both certificates.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                if (string.IsNullOrEmpty(certId))
                {
                    GetCertID();
                }
                encCert = XTXAPP.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { certId }).ToString();
                if (!String.IsNullOrEmpty(encCert))
                {
                    return true;
                }
            }

            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA签名证书初始化异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// LGBJCA签名证书和加密证书初始化
        /// </summary>
        /// <returns>1 = 证书加载成功 ；0 = 证书未找到；</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // && short-circuits: when the signing export fails, the exchange certificate is
                // not attempted and 0 is returned.
                if (InitSignCer() && InitEncCer()) { return 1; }
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA加密证书初始化异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);
            }
            return 0;
        }


        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns>证书序列号</returns>
        public override string GetCertSN()
        {
            try
            {
                // InitSignCer's boolean is not checked, so after a failed export the empty
                // signCert still goes to SOF_GetCertInfo. Any exception this raises lands in the
                // catch below and yields an empty string.
                if (string.IsNullOrEmpty(signCert))
                {
                    InitSignCer();
                }
                return XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { signCert, 2 }).ToString();
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA证书获取序列号异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }



        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns>证书单位名称</returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    InitSignCer();
                }
                // Passes the same selector, 17, as GetCertSubject, so for one certificate both
                // methods return the same string.
                return XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { signCert, 17 }).ToString();
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA证书获取单位名称异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>证书有效期</returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    InitSignCer();
                }
                // The component's text is expected to hold at least 14 digits laid out as
                // YYYYMMDDhhmmss.
                string strDate = XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { signCert, 12 }).ToString();
                // The digits are regrouped before parsing, so ABCDEFGHIJKLMN becomes ABCD-EF-GH
                // IJ:KL:MN. Fewer than 14 characters make Substring throw, and an impossible date
                // makes Convert.ToDateTime throw; both end in the catch with an empty result.
                DateTime dt = Convert.ToDateTime(strDate.Substring(0, 4) + "-" + strDate.Substring(4, 2) + "-" + strDate.Substring(6, 2) + " " + strDate.Substring(8, 2) + ":" + strDate.Substring(10, 2) + ":" + strDate.Substring(12, 2));
                // DateTime.ToString() uses the current culture, so the returned text differs
                // between machines with different regional settings.
                return dt.ToString();
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA证书获取证书有效期异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 得到证书的“颁发者”
        /// </summary>
        /// <param name="WhichDN">DN定位</param>
        /// <returns>返回字符串</returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    InitSignCer();
                }
                // Reads selector 34 from the signing certificate and returns the component's text
                // unparsed.
                return XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { signCert, 34 }).ToString();
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA证书获取证书颁发者异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 得到证书的“使用者”
        /// </summary>
        /// <returns>返回字符串</returns>
        public override string GetCertSubject()
        {
            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    InitSignCer();
                }
                return XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { signCert, 17 }).ToString();
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA证书获取证书颁发者异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书信息
        /// </summary>
        /// <returns>证书信息</returns>
        public override string GetCertConext()
        {
            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    InitSignCer();
                }
                // Returns the cache even when it was filled before CAClose. InitSignCer handles
                // its own failures, so a failed load comes back as an empty string rather than
                // through this catch.
                return signCert;
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA证书获取签名证书公钥异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名SignData
        /// </summary>
        /// <param name="strData">用于获取签名值的原文数据</param>
        /// <returns>签名值</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Only the id is ensured, not signCert: SOF_SignData addresses the key by certId.
                if (string.IsNullOrEmpty(certId))
                {
                    GetCertID();
                }
                return XTXAPP.GetType().InvokeMember("SOF_SignData", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { certId, strData }).ToString();
            }
            catch (Exception err)
            {
                // The log entry includes the original text, so anything signed and failing ends up
                // in the log.
                WriteLog(LogLevel.Error, "LGBJCA签名异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验证签名VerifyData
        /// </summary>
        ///<param name="strOrgData">验证签名的原文</param> 
        ///<param name="strCer">签名证书</param>
        ///<param name="StrDs">签名值</param> 
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Works only from the arguments, not from the cached fields or certId. The
                // component's result goes through its string form, and Convert.ToBoolean accepts
                // True or False in any case; other text throws FormatException and ends as 0. Here
                // 1 means the signature is valid and 0 means it is invalid or an error occurred.
                if (Convert.ToBoolean(XTXAPP.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { strCer, strOrgData, StrDs }).ToString()))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA验签异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);

                return "0";
            }
        }

        /// <summary>
        /// 服务器端验签
        /// </summary>
        /// <param name="OrgDate">签名原文内容</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">签名值</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // The result codes are the reverse of DataVerify: 0 means the signature verified, 1
            // means it did not or an exception occurred. Callers switching between the two must
            // swap their checks.
            try
            {
                //调用相关的解签方法
                Type xtxAppType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                // This local variable shadows the XTXAPP field, so verification works without
                // CAInit and never touches the shared instance or its cached state.
                Object XTXAPP = Activator.CreateInstance(xtxAppType);
                //判断签名状态
                if (Convert.ToBoolean((XTXAPP.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { Cer, OrgDate, Ds }).ToString())))
                {
                    return "0";//验签成功
                }
                else
                {
                    return "1";//验签失败
                }
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA服务器验签异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);

                return "1";
            }
        }



        #region 数字加密功能
        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns>加密证书</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // InitEncCer reports failure only through its boolean, which is not checked here.
                // A failed load therefore returns the still-empty encCert rather than reaching the
                // catch.
                if (string.IsNullOrEmpty(encCert))
                {
                    InitEncCer();
                }
                return encCert;
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA证书获取加密证书公钥异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData">数据</param>
        /// <param name="strCertPath">证书文件路径</param> 
        /// <returns>加密数据</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            try
            {
                // An existing file at strCertPath takes priority over the device certificate.
                // File.Exists is false for null, empty or missing paths, and those fall through to
                // the device's exchange certificate.
                if (System.IO.File.Exists(strCertPath))
                {
                    ShowLog("\t使用软证书加密");
                    // Strips the PEM header and footer and then every line break, so only the
                    // Base64 body is passed. CRLF pairs are removed first, then lone CR and LF.
                    string strContext = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    strContext = strContext.Replace("\r", "");
                    strContext = strContext.Replace("\n", "");
                    try
                    {

                        // The inner catch returns empty after logging, so a failure with the file
                        // certificate never falls through to the device path.
                        return XTXAPP.GetType().InvokeMember("SOF_PubKeyEncrypt", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { strContext, strData }).ToString();
                    }
                    catch (Exception err)
                    {
                        WriteLog(LogLevel.Error, "LGBJCA证书公钥加密异常：" + err.Message + Environment.NewLine + "YWZCA错误堆栈为：" + err.StackTrace);
                        return "";
                    }
                }
                ShowLog("\tLGBJCA使用CA锁加密");
                // Loaded lazily like the readers. If loading fails, encCert stays empty and is
                // still handed to SOF_PubKeyEncrypt, whose exception is caught just below.
                if (string.IsNullOrEmpty(encCert))
                {
                    InitEncCer();
                }
                try
                {
                    return XTXAPP.GetType().InvokeMember("SOF_PubKeyEncrypt", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { encCert, strData }).ToString();
                }
                catch (Exception err)
                {
                    WriteLog(LogLevel.Error, "ALDAREN CA加密异常：" + err.Message + Environment.NewLine + "YWZCA错误堆栈为：" + err.StackTrace);
                    return "";
                }
            }
            catch (Exception err)
            {
                // Reached for failures outside the two inner blocks, such as reading the
                // certificate file.
                WriteLog(LogLevel.Error, "LGBJCA读Key加密异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData">待解密数据</param>
        /// <returns>解密后数据</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                try
                {
                    // Decryption uses the private key addressed by certId, not encCert, so only
                    // the id has to be selected first.
                    if (string.IsNullOrEmpty(certId))
                    {
                        GetCertID();
                    }
                    // Any failure here, including a GetCertID parsing error, is caught by the
                    // inner handler and returns empty without writing a log entry.
                    return XTXAPP.GetType().InvokeMember("SOF_PriKeyDecrypt", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { certId, strData }).ToString();
                }
                catch (Exception)
                {
                    //不处理
                    return "";
                }
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA数据解密异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }



        #endregion 数字加密功能

        /// <summary>
        /// Builds browser script that mirrors this class. Page globals stand in for the fields, and
        /// each EpCaObj method loads them lazily through GetCertID, InitSignCer and InitEncCer
        /// before calling the object addressed as $$('xtxsync'), which EpClientObj renders. Most
        /// methods also write their result into a page element whose id starts with the [PID]
        /// token. On failure they call ThrowEx with a message instead of returning a value.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Declared once at page level so every generated function shares one selection and one
            // pair of exported certificates, the way the fields do on the server.
            sb.AppendLine("var certId = '';var signCert = ''; var encCert = '';");
            #region 函数
            //日期格式化
            sb.AppendLine("function date2str(x,y) {var z = {M:x.getMonth()+1,d:x.getDate(),h:x.getHours(),m:x.getMinutes(),s:x.getSeconds()}; y = y.replace(/(M+|d+|h+|m+|s+)/g,function(v) {return ((v.length>1?\"0\":\"\")+eval('z.'+v.slice(-1))).slice(-2)});return y.replace(/(y+)/g,function(v) {return x.getFullYear().toString().slice(-v.length)});}");
            // Same parsing as the C# GetCertID, including the early stop at 移动证书. It also sets the
            // global certId from the local strCertID, which is empty if nothing was parsed. It
            // performs no login; CheckPin does that with the user's password.
            sb.AppendLine("function GetCertID() {try{ var strUserList= $$('xtxsync').SOF_GetUserList(); var strCertID =''; while (true) { var i = strUserList.indexOf(\"&&&\"); if (i <= 0 ) { break; } var strOneUser = strUserList.substring(0, i); var strName = strOneUser.substring(0, strOneUser.indexOf(\"||\")); strCertID = strOneUser.substring(strOneUser.indexOf(\"||\") + 2, strOneUser.length); var len = strUserList.length; strUserList = strUserList.substring(i + 3, len); if(strName == '移动证书'){ break; }} certId=strCertID;return strCertID;}catch(ex){ThrowEx('读取锁信息出错！');}}");
            //初始化证书
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;}");
            //初始化签名证书
            sb.AppendLine("function InitSignCer(){ try{  if(certId == '')GetCertID(); signCert = $$('xtxsync').SOF_ExportUserCert(certId); }catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            //初始化加密证书
            sb.AppendLine("function InitEncCer(){ try{if(certId == '')GetCertID(); encCert = $$('xtxsync').SOF_ExportExChangeUserCert(certId); }catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            #endregion 函数
            //获取证书序列号
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 2); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //获取证书使用者信息
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 17); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //获取签名证书公钥
            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ if(signCert == '')InitSignCer(); $$('[PID]PublicKey').value=signCert; return signCert;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            //获取加密证书公钥
            sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ if(encCert == '')InitEncCer(); $$('[PID]EPublicKey').value=encCert; return encCert; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            //获取锁硬件号
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ if(certId == '')GetCertID();var rtn ='';var rtn1= certId;var i =rtn1.indexOf('/');if(i>0){rtn = rtn1.substring(i+1,rtn1.length)};$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //获取证书使用者密钥标识符
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ if(encCert == '')InitEncCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(encCert, 62); $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //获取有效期
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 12); var date = new Date(rtn.substr(0,4), rtn.substr(4,2) - 1, rtn.substr(6,2), rtn.substr(8,2), rtn.substr(10,2), rtn.substr(12,2)); var rtnnew = date2str(date, \"yyyy年MM月dd日 hh时mm分ss秒\"); $$('[PID]YXQ').value=rtnnew; return rtnnew;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //获取签章信息
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{  if(signCert == '')InitSignCer(); var certsn ='';var certsn1= certId;var i =certsn1.indexOf('/');if(i>0){certsn = certsn1.substring(i+1,certsn1.length)};var result = $$('xtxsync').EnumESeal(certsn);var rtn = '1 - 公章@@@' + eval(result)[0].PicData; $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            //签名



            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ if(signCert == '')InitSignCer(); $$('[PID]OrgData').value=OrgData; var rtn = $$('xtxsync').SOF_SignData(certId, OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            //验签
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return $$('xtxsync').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            //加密
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ if(encCert == '')InitEncCer(); var rtn = $$('xtxsync').SOF_PubKeyEncrypt(encCert, OrgData); return rtn; }catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            //解密
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {if(certId == '')GetCertID(); try{ var rtn = $$('xtxsync').SOF_PriKeyDecrypt(certId, JiaMiData); return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            //缓存输入密码
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{if(certId == '')GetCertID(); var rnt = $$('xtxsync').SOF_Login(certId, pwd); if(rnt){ return 1;} return 0; }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            //读取证书颁发者信息
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 34);  return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //读取证书社会统一信用代码
            sb.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{ if(signCert == '')InitSignCer(); var rtn = $$('xtxsync').SOF_GetCertInfo(signCert, 57); return rtn;}catch(ex){ThrowEx('读取证书社会统一信用代码出现异常，请检查锁是否插好!');}}");
            // In the returned script, CertYouXiaoQi subtracts 1 from the month because JavaScript
            // Date months start at 0. DeviceNum and QianZhangInfo both take the text after the
            // first '/' of certId, e.g. ABC/123 gives 123, and only when that slash is past
            // position 0. QianZhangInfo uses only the first seal returned by EnumESeal.
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Every generated script call goes through the xtxsync id, and the classid is the same
            // CLSID that CAInit instantiates on the server.
            sb.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='xtxsync' ></object>");
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Creates the COM instance if needed, then reselects through GetCertID, which logs in
        /// again. Returns the text after the first '/' of the id, e.g. ABC/123 gives 123; an id
        /// without '/' gives empty.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                String strDeviceNum = "";
                String strCertID;
                if (null == XTXAPP)
                {
                    Type xtxAppType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                    XTXAPP = Activator.CreateInstance(xtxAppType);
                }
                strCertID = GetCertID();
                if (strCertID.Contains("/"))
                {
                    // Length minus slash index minus 1 is exactly the tail after the slash. Unlike
                    // the script's DeviceNum, a slash at position 0 still yields the tail here.
                    strDeviceNum = strCertID.Substring(strCertID.IndexOf("/") + 1, strCertID.Length - strCertID.IndexOf("/") - 1);
                }
                return strDeviceNum;
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA驱动获取硬件介质号异常：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns 1 when SOF_Login accepts strPwd, 0 when it returns false, and 2 for any
        /// exception, including a non-bool result that fails the cast. GetCertID performs its own
        /// login first, so each call reaches the device with two logins.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                String strCertId;
                if (null == XTXAPP)
                {
                    Type xtxAppType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                    XTXAPP = Activator.CreateInstance(xtxAppType);
                }
                strCertId = GetCertID();
                if ((bool)XTXAPP.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, XTXAPP, new Object[] { strCertId, strPwd }))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception err)
            {
                WriteLog(LogLevel.Error, "LGBJCA驱动密码校验失败：" + err.Message + Environment.NewLine + "LGBJCA错误堆栈为：" + err.StackTrace);
                return 2;
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            try
            {
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }



        /// <summary>
        /// Builds a new dictionary on each call, holding a fixed original text, certificate and
        /// signature value under their labels. All three are literals and do not depend on the
        /// device or the cached fields.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["数据原文"] = "MQ==";
            dic["数据公钥"] = "MIID3zCCA4SgAwIBAgIUTB2wCPiVCKggmZLGb0WoH93wZu8wDAYIKoEcz1UBg3UFADCBgzELMAkGA1UEBhMCQ04xQDA+BgNVBAoMN1NpY2h1YW4gRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgTWFuYWdlbWVudCBDZW50ZXIxHzAdBgNVBAsMFlNNMiBDZXJ0aWZpY2F0ZSBTeXN0ZW0xETAPBgNVBAMMCFNDRUdCIENBMB4XDTE4MDQxMDA5MzcyMFoXDTE5MDQxMDA5MzcyMFowggEFMQswCQYDVQQGEwJDTjFAMD4GA1UECgw3U2ljaHVhbiBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eSBNYW5hZ2VtZW50IENlbnRlcjEVMBMGA1UECwwMU0NFR0IgQ0EgU00yMRAwDgYDVQQLDAdQTjpTQ0NBMRswGQYDVQQLDBJJRDM6T3JnYW5pemF0aW9uYWwxDzANBgNVBAsMBk5PLjM6MTEgMB4GA1UECwwXTk8uMTozMTUxMDQwMTIzNDU2NzA5NlExGzAZBgNVBAQMEjMxNTEwNDAxMjM0NTY3MDk2UTEeMBwGA1UEAwwV5LyB5LiaMDk25rWL6K+V6K+B5LmmMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEjH/8YpCE5Ml5WS1qDphmKLRDY8lD94oejNeSDVs4olVOywrNoQRLWNH0WBU/Q3cPzS0n2XWLWbmeX2VNiphsnaOCAU0wggFJMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMEkGCCsGAQUFBwEBBD0wOzA5BggrBgEFBQcwAoYtaHR0cDovL3RvcGNhLnNjY2EuY29tLmNuL2NhY2VydC9zY2VnYl9zbTIuY3J0MGUGA1UdHwReMFwwWqBYoFaGVGh0dHA6Ly90b3BjYS5zY2NhLmNvbS5jbi9wdWJsaWMvaXRydXNjcmw/Q0E9NzRFRDk0M0Y1QjY4QTlFNEREQUFFQzQ0RTI3MEFDN0MyNzYwNTZGQzAfBgNVHSMEGDAWgBRjCRy3YI0WOn3f5PrAVYjMI9x9uzAdBgNVHQ4EFgQUW63faSiDFLklci9MJaiFrzpsuW0wPQYDVR0gBDYwNDAyBgYqgRyG8AYwKDAmBggrBgEFBQcCARYaaHR0cDovL3d3dy5zY2NhLmNvbS5jbi9jcHMwDAYIKoEcz1UBg3UFAANHADBEAiBte+BkXDxFo2mM2YdD3MeLYMnID5tUm/Mmd5V1vkwtOAIgVIT03kfWYIgoIkA5+J9Q5XHQZGn5aC4x0pX1NzjwNDI=";
            dic["数据签名值"] = "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADROjDwC2hRa9s6GpeUkx2sR5pEwlUhCsPk1wCsvWZo1gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAPJ+dOBb4Hjo3+mxVDPa0VEmVnRxRaF0lmnP/LQf5K8U=";
            return dic;
        }
    }
}
