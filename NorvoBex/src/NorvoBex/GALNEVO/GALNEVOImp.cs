/*
 * Adapts one COM security client to the CommonCA contract: server-side members drive it through
 * late-bound InvokeMember calls, and the Ep* members emit HTML and script that drive the same COM
 * class in the browser. CAInit creates the shared instance in g_clsGALNEVO, and CertInit picks the
 * ClientID that certificate export, signing, encryption and decryption pass to it, so callers must
 * run CAInit, then CertInit, then the rest. Nearly every member catches its exception, logs it
 * with ShowLog and returns a default such as "", "0", 0 or 2, while GetDeviceNum logs and
 * rethrows. PIN checking and device-number reading each host a separate ActiveX control in a new
 * Form instead of using the shared instance.
 */
namespace NorvoBex.GALNEVO
{
    using System;
    using System.Windows.Forms;

    internal class GALNEVOImp : CommonCA
    {
        /// <summary>
        /// Late-bound COM instance shared by the members; null until CAInit succeeds and null again
        /// after CAClose.
        /// </summary>
        protected object g_clsGALNEVO;
        /// <summary>
        /// Set only by CertInit from the control's user list, and passed as the first argument of
        /// the export, sign and decrypt calls; it stays null if CertInit has not run.
        /// </summary>
        protected string ClientID;
        /// <summary>
        /// GetProgID returns this array itself, so a caller that writes into it changes what later
        /// calls return.
        /// </summary>
        string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "SDCASecurityClient.CASecurityClient.1" };

        public override int CAType()
        {
            return (27);
        }

        public override string[] GetProgID()
        {
            return (ProgIDS);
        }

        /// <summary>
        /// The CAType argument is not used. Returns 1 when the COM object was created and 0 when it
        /// was not. Every other member except DataVerifyOnServer, CheckUserPin and GetDeviceNum
        /// uses g_clsGALNEVO, so CAInit must succeed first.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // This CLSID matches the classid of the CASecurityClient object tag that
                // EpClientObj writes, so server code and page script use the same COM class; if
                // the class cannot be created, CreateInstance throws and the catch returns 0.
                Type galnevoType = Type.GetTypeFromCLSID(new Guid("F8119DB1-73CB-49F7-8559-2B5EDD869D2A"));
                g_clsGALNEVO = Activator.CreateInstance(galnevoType);
                return (1);
            }
            catch (Exception e)
            {
                ShowLog(@"SDRCCA驱动初始化异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace);
                return (0);
            }
        }

        /// <summary>
        /// Only drops the reference. After this call, any member that uses g_clsGALNEVO throws
        /// inside its try block and logs.
        /// </summary>
        public override void CAClose()
        {
            g_clsGALNEVO = null;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // SOF_GetUserList takes no arguments; a null result makes ToString throw, and the
                // catch turns that into a return of 0.
                object userList = g_clsGALNEVO.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { });
                // The test is > 0, not >= 0, so a list that begins with the separator takes the
                // else branch and the whole string becomes ClientID.
                if (userList.ToString().IndexOf("&&&") > 0)
                {
                    // IgnoreCase has no effect because the pattern contains no letters.
                    string[] groupID = System.Text.RegularExpressions.Regex.Split(userList.ToString(), "&&&", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    // Selects the first entry that equals the entry after it. If no pair matches,
                    // the first entry is used.
                    ClientID = groupID[0];
                    // Example: "A&&&A&&&B" splits into [A, A, B], and the loop picks A at i = 0;
                    // "A&&&B" has no equal neighbours, so A is kept from the line above.
                    for (int i = 0; i < groupID.Length - 1; i++)
                    {
                        if (groupID[i] == groupID[i + 1])
                        {
                            ClientID = groupID[i];
                            break;
                        }
                    }
                }
                else
                {
                    ClientID = userList.ToString();
                }
                return (1);
            }
            catch (Exception e)
            {
                ShowLog(@"SDRCCA证书初始化异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace);
                return (0);
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Exports the signing certificate for ClientID, then asks SOF_GetCertInfo for item
                // code 2, the same code the script's ClientSignCertSN writes as 0x00000002; a null
                // from either call throws inside the try and yields "".
                object userCert = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID });
                object certInfo = g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { userCert.ToString(), 2 });
                return (certInfo.ToString());
            }
            catch (Exception e)
            {
                ShowLog(@"SDRCCA证书获取序列号异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace);
                return ("");
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Reads user info item 1 directly by ClientID without exporting the certificate,
                // just as the script's ClientSignCertCN does.
                object userInfo = g_clsGALNEVO.GetType().InvokeMember("SOF_GetUserInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID, 1 });
                return (userInfo.ToString());
            }
            catch (Exception e)
            {
                ShowLog(@"SDRCCA证书获取单位名称异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace);
                return ("");
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // Same export-then-query steps as GetCertSN with item code 18, which is the
                // 0x00000012 the script's CertYouXiaoQi uses.
                object userCert = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID });
                object certInfo = g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { userCert.ToString(), 18 });
                return (certInfo.ToString());
            }
            catch (Exception e)
            {
                ShowLog(@"SDRCCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace);
                return ("");
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is not used: every call asks for item code 32, which is 0x00000020 as in
                // the script's Bfjg, whatever the caller passes.
                object userCert = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID });
                object certInfo = g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { userCert.ToString(), 32 });
                return (certInfo.ToString());
            }
            catch (Exception e)
            {
                ShowLog(@"SDRCCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace);
                return ("");
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the exported signing certificate text unchanged; GetCertSN,
                // GetCertValidDate and GetCertDN query this same exported value.
                object userCert = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID });
                return (userCert.ToString());
            }
            catch (Exception e)
            {
                ShowLog(@"SDRCCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace);
                return ("");
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // nDigest is not used, and SOF_SignData receives only ClientID and the text; on
                // failure the log line also carries the full original text.
                object signature = g_clsGALNEVO.GetType().InvokeMember("SOF_SignData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID, strData });
                return (signature.ToString());
            }
            catch (Exception e)
            {
                ShowLog(@"SDRCCA签名异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return ("");
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The control takes certificate, original data, signature, which differs from this
                // method's own parameter order; strAddress, intPort, intSerVerify and nDigest are
                // ignored, so the check runs only through g_clsGALNEVO.
                object verified = g_clsGALNEVO.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { strCer, strOrgData, StrDs });
                // The unboxing cast throws InvalidCastException if the control returns anything
                // other than a bool, and the catch then reports "0", the same as a failed check.
                if ((bool)verified == true)
                {
                    return ("1");
                }
                else
                {
                    return ("0");
                }
            }
            catch (Exception e)
            {
                ShowLog(@"SDRCCA验签异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return ("0");
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates a new instance on every call instead of using g_clsGALNEVO. The mapping
                // is the reverse of DataVerify: "0" when the control reports true, "1" when false,
                // and "" on any exception.
                Type galnevoType = Type.GetTypeFromCLSID(new Guid("F8119DB1-73CB-49F7-8559-2B5EDD869D2A"));
                object gg_clsGALNEVO = Activator.CreateInstance(galnevoType);
                object verified = gg_clsGALNEVO.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, gg_clsGALNEVO, new object[] { Cer, OrgDate, Ds });
                if ((bool)verified == true)
                {
                    return ("0");
                }
                else
                {
                    return ("1");
                }
            }
            catch (Exception e)
            {
                ShowLog(@"SDRCCA服务器验签异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace);
                return ("");
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Uses SOF_ExportExChangeUserCert, the same export that GetEncryptSK's key branch
                // and the script's EncCert use, rather than the SOF_ExportUserCert that
                // GetCertConext uses.
                object exchangeCert = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID });
                return (exchangeCert.ToString());
            }
            catch (Exception e)
            {
                ShowLog(@"SDRCCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace);
                return ("");
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strEncrypt;

            // File.Exists returns false for a null, empty or missing path, so all of those cases
            // fall through to the certificate taken from the key in the else branch.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog(@"	SDRCCA使用软证书加密");
                // Only the PEM marker text is removed; line breaks and surrounding whitespace stay
                // in the string handed to the control.
                string strCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                try
                {
                    g_clsGALNEVO.GetType().InvokeMember("SOF_SetSignMethod", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { 0x1002 });
                    // ClientID is not passed in this branch; the envelope is built for the
                    // certificate read from the file.
                    strEncrypt = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { strCert, strData }).ToString();
                }
                catch (Exception e)
                {
                    ShowLog(@"SDRCCA证书公钥加密异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace);
                    return ("");
                }
            }
            else
            {
                ShowLog(@"	SDRCCA使用CA锁加密");
                try
                {
                    // The exported certificate is used twice: once to choose the method value and
                    // once as the envelope recipient.
                    object exportcert = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID });

                    // Item code 3 of that certificate is compared with a fixed string to choose
                    // between two SOF_SetEncryptMethod values; the two branches differ only in
                    // that value.
                    object certInfo = g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { exportcert.ToString(), 3 });
                    if (certInfo.ToString() == "1.2.156.10197.1.501")
                    {
                        g_clsGALNEVO.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { 0x101 });
                        strEncrypt = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { exportcert.ToString(), strData }).ToString();
                    }
                    else
                    {
                        g_clsGALNEVO.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { 0x311 });
                        strEncrypt = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { exportcert.ToString(), strData }).ToString();
                    }
                }
                catch (Exception e)
                {
                    ShowLog(@"SDRCCA读Key加密异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace);
                    return ("");
                }
            }
            // strEncrypt is assigned on every path that reaches this line, because each catch
            // returns early.
            return (strEncrypt);
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // ClientID is passed in the first position, whereas the script's Decrypt passes an
                // empty string there.
                object decoded = g_clsGALNEVO.GetType().InvokeMember("SOF_DecodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID, strData });
                return (decoded.ToString());
            }
            catch (Exception e)
            {
                ShowLog(@"SDRCCA数据解密异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace);
                return ("");
            }
        }

        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Both branches emit the same set of EpCaObj methods and the same calls. In this
            // branch the methods mostly just return values, and only SignData also writes [PID]DS;
            // the other branch also writes several results into page elements whose ids start with
            // [PID], such as SN, CN, PublicKey, EPublicKey, DeviceNum, CK, QZ, YXQ, OrgData and
            // DS.
            if (UseCustomLayOut)
            {
                // clientID is a page-level variable that InitClientCert fills; each later method
                // passes it to the control, so the page must call InitClientCert first.
                sb.AppendLine(@"var clientID='';");
                // Mirrors CertInit, except that when no neighbouring entries match, clientID stays
                // empty instead of taking the first entry, and without a separator the user list
                // is fetched a second time.
                sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { try{ var userlist=$$('CASecurityClient').SOF_GetUserList();var temp=userlist.indexOf('&&&');if(temp>0){var list=userlist.split('&&&');for(var x=0;x<list.length;x++){if(list[x]==list[x+1]){clientID=list[x];break}}}else{clientID=$$('CASecurityClient').SOF_GetUserList()}return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var keyCertSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000002'));return keyCertSerial;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ var userid=$$('CASecurityClient').SOF_GetUserInfo(clientID,parseInt('1'));return userid;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);return signcertview;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{ var encertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);return encertview;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // ReadSerial(4) on the Ax object is the same call that GetDeviceNum makes on the
                // server side.
                sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var userSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000025'));return userSerial;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var validate=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000012'));return validate;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ var signValue=$$('CASecurityClient').SOF_SignData(clientID,OrgData);$$('[PID]DS').value=signValue; return signValue;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);return flag;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignFile = function (FilePath) {try{var hashValue = $$('iWebOA').HashFile(FilePath);var signValue=$$('CASecurityClient').SOF_SignData(clientID,hashValue);return signValue;}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,$$('iWebOA').HashFile(FilePath),SinInfo); return flag;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ var encert=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);var cipherText=$$('CASecurityClient').SOF_EncodeP7EnvelopedData(encert,OrgData);return cipherText;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine(@"EpCaObj.prototype.Decrypt = function(JiaMiData){try{ var res=$$('CASecurityClient').SOF_DecodeP7EnvelopedData('',JiaMiData);return res;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var issuerDN=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000020'));return issuerDN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // The page passes 16 and its own provider string, while the server-side
                // CheckUserPin passes 1 and a different provider string to its control.
                sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(16, pwd, 'HSIC SKF CSP For HD Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                // Identical to the script above apart from the extra writes to [PID] elements, so
                // a change to one method usually has to be made in both lists.
                sb.AppendLine(@"var clientID='';");
                sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { try{ var userlist=$$('CASecurityClient').SOF_GetUserList();var temp=userlist.indexOf('&&&');if(temp>0){var list=userlist.split('&&&');for(var x=0;x<list.length;x++){if(list[x]==list[x+1]){clientID=list[x];break}}}else{clientID=$$('CASecurityClient').SOF_GetUserList()}return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var keyCertSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000002'));var rtn= keyCertSerial;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ var userid=$$('CASecurityClient').SOF_GetUserInfo(clientID,parseInt('1'));$$('[PID]CN').value=userid; return userid;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);$$('[PID]PublicKey').value=signcertview; return signcertview;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{ var encertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);$$('[PID]EPublicKey').value=encertview;return encertview;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{var rtn= $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var userSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000025'));$$('[PID]CK').value=userSerial;return userSerial;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var validate=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000012'));$$('[PID]YXQ').value=validate; return validate;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var signValue=$$('CASecurityClient').SOF_SignData(clientID,OrgData);$$('[PID]DS').value=signValue; return signValue;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);return flag;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignFile = function (FilePath) {try{var hashValue = $$('iWebOA').HashFile(FilePath);var signValue=$$('CASecurityClient').SOF_SignData(clientID,hashValue);return signValue;}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,$$('iWebOA').HashFile(FilePath),SinInfo); return flag;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ var encert=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);var cipherText=$$('CASecurityClient').SOF_EncodeP7EnvelopedData(encert,OrgData);return cipherText;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine(@"EpCaObj.prototype.Decrypt = function(JiaMiData){try{ var res=$$('CASecurityClient').SOF_DecodeP7EnvelopedData('',JiaMiData);return res;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var issuerDN=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000020'));return issuerDN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(16, pwd, 'HSIC SKF CSP For HD Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }

            return (sb);
        }
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The ids CASecurityClient and Ax are the names the EpClientJS script looks up with
            // $$(), so both outputs must be on the same page; the first classid is the CLSID that
            // CAInit creates.
            sb.AppendLine(@"<object classid='clsid:F8119DB1-73CB-49F7-8559-2B5EDD869D2A' width='1' height='1' id='CASecurityClient'></object>");
            sb.AppendLine(@"<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax' ></object>");
            return (sb);
        }

        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Returns an empty builder, so this adapter emits no script through this member.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            return (sb);
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Builds a fresh control in a throwaway Form, with the same BeginInit, add,
                // EndInit order that Form1's designer code uses for its control.
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form f = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                f.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();
                // Only a return of exactly 1 counts as success and any other value gives 0, while
                // an exception gives 2, so callers see three distinct outcomes.
                if (axDocEdit.CheckUserPin(1, strPwd, "CIDC Cryptographic Service Provider v1.0.0") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (System.Exception e)
            {
                ShowLog(@"SDRCCA驱动密码校验失败：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen1 = null;
            try
            {
                axOcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).BeginInit();
                System.Windows.Forms.Form f = new System.Windows.Forms.Form();
                f.Controls.Add(axOcxToChen1);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).EndInit();
                string DeviceNum = axOcxToChen1.ReadSerial(4);
                // The control is disposed right after the read, because only the returned string
                // is used afterwards.
                axOcxToChen1.Dispose();
                // A null serial comes back as an empty string, so a successful call never returns
                // null.
                if (DeviceNum == null)
                { DeviceNum = ""; }

                return DeviceNum;
            }
            catch (System.Exception e)
            {
                ShowLog(@"SDRCCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + @"SDRCCA错误堆栈为：" + e.StackTrace);
                // Unlike the other members, a failure here is logged and then rethrown, so callers
                // must handle the exception themselves.
                throw e;
            }
            finally
            {

            }
        }

        /// <summary>
        /// 获取印章制作机构证书类型
        /// </summary>
        public override int GetCerType()
        {
            // Fixed value; nothing else in this class reads it.
            return 1;
        }
    }
}
