/*
 * Connects one certificate-lock driver to the GALNEVOImp base by creating its COM objects and
 * calling their SOF_ methods by name through reflection. CAInit must run first: it stores the
 * object in the inherited g_clsGALNEVO field, which CertInit, GetEncryptSK and GetDecryptSK all
 * call. CertInit then fills the inherited ClientID, which the lock branch of GetEncryptSK and
 * GetDecryptSK pass back to the object. Server-side verification creates its own object from a
 * second CLSID. EpClientJS and EpClientObj emit page script and object tags that repeat the same
 * SOF_ calls in the browser, while CheckUserPin and GetDeviceNum host ActiveX controls inside a
 * Form that is created but never displayed.
 */
using System;
using System.Windows.Forms;
using AxIWEBOALib;//OA卡的AX驱动
using AxAnyPDFActiveXLib;//CA锁的AX驱动
namespace NorvoBex.SDZBCA
{
    internal class SDZBCAImp : NorvoBex.GALNEVO.GALNEVOImp
    {
        /// <summary>
        /// Returned unchanged by GetProgID; holds two entries.
        /// </summary>
        private string[] ProgIDS = new string[] { "PDFREADER_OCX.PDFReader_OCXCtrl.1", "SDCASecurityClient.CASecurityClient.1" };
        public override int CAType()
        {
            return 126;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        public override int CAInit(int CAType)
        {
            try
            {
                // This CLSID is the same one EpClientObj writes into the CASecurityClient object
                // tag, so server code and page script drive the same component.
                Type CAObj = Type.GetTypeFromCLSID(new Guid("F8119DB1-73CB-49F7-8559-2B5EDD869D2A"));
                g_clsGALNEVO = Activator.CreateInstance(CAObj);

                // Returns 1 on success and 0 if type lookup or creation throws; on failure the
                // exception occurs before the assignment, so g_clsGALNEVO keeps whatever value it
                // held before.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("SDZBCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SDZBCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// After this, any method that calls g_clsGALNEVO.GetType() inside a try gets a
        /// NullReferenceException, which its catch turns into 0 or an empty string.
        /// </summary>
        public override void CAClose()
        {
            //关闭CA
            g_clsGALNEVO = null;
        }
        /// <summary>
        /// The CertType, szSignCert and szEncCert arguments are not read; the login policy is set
        /// first, then the user list is read to choose ClientID. Returns 1 or 0 like CAInit.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                //对外接口，用于一些必要的初始化操作，如默认签名算法、默认摘要算法等，参数KeyLoginPolicy表示登录模式
                g_clsGALNEVO.GetType().InvokeMember("SOF_InitialVar", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { "CERTID", "KeyLoginPolicy", "0" });
                // The result is a single string in which entries are joined by "&&&"; it is
                // converted with ToString, so a null result throws and returns 0.
                object aa = g_clsGALNEVO.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { });
                // The test is > 0, not >= 0, so a list that starts with "&&&" takes the else
                // branch and the whole string becomes ClientID.
                if (aa.ToString().IndexOf("&&&") > 0)
                {
                    // "&&&" contains no regex metacharacters, so this splits on the literal
                    // separator; IgnoreCase has no effect on these characters.
                    string [] userlist = System.Text.RegularExpressions.Regex.Split(aa.ToString(), "&&&", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    ClientID = userlist[0];
                    // The first entry that equals its right-hand neighbour wins, otherwise the
                    // first entry stays. Example: "A&&&B&&&B" splits to [A,B,B], i=1 matches and
                    // ClientID is "B"; "A&&&B" has no equal pair and ClientID stays "A".
                    for (int i = 0; i < userlist.Length - 1; i ++)
                    {
                        if (userlist[i] == userlist[i + 1])
                        {
                            ClientID = userlist[i];
                            break;
                        }
                    }
                }
                else
                {
                    ClientID = aa.ToString();
                }

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("SDZBCA证书初始化异常：" + ex.Message + Environment.NewLine + "SDZBCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Independent of CAInit: a fresh object from a different CLSID is created for each call.
        /// Arguments go in the order certificate, original data, signature, the same order the
        /// page's VerifyData uses.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                Type CAObj = Type.GetTypeFromCLSID(new Guid("3F941378-BF91-48AE-A86F-AD05009D8D58"));
                object g_clsGALNEVO1 = Activator.CreateInstance(CAObj);
                // Only a boxed int result of 0 gives "0"; any other value gives "1", and a non-int
                // result throws InvalidCastException, which the catch also maps to "1".
                if ((int)g_clsGALNEVO1.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO1, new object[] { Cer, OrgDate, Ds }) == 0)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this failure goes to WriteLog at Error level rather
                // than ShowLog.
                WriteLog(CABase.LogLevel.Error, "SDZBCA服务器验签异常：" + ex.Message + Environment.NewLine + "SDZBCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// File.Exists returns false for a null, empty or missing path, so any such value selects
        /// the lock branch. Both branches return "" when the COM calls fail.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string s;
            //strCertPath为空则使用CA锁内证书
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tSDZBCA使用软证书加密");
                //去除文件证书中文件前后标记信息
                string strCertInfo = System.IO.File.ReadAllText(strCertPath);
                strCertInfo = strCertInfo.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // The file read and the marker stripping happen before this try, so an unreadable
                // certificate file throws to the caller instead of returning "".
                try
                {
                    //获取国密证书标记，根据证书类型设置加密方式
                    if (g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { strCertInfo.ToString(), 3 }).ToString() == "1.2.156.10197.1.501")
                    {
                        // Info item 3 of the certificate is compared with the marker string; a
                        // match selects method 0x00000101, and any other value, including an empty
                        // one, selects 0x00000311.
                        g_clsGALNEVO.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { 0x00000101 });
                        // The envelope call takes only the certificate and the data, so the
                        // encryption method has to be set on the object beforehand.
                        s = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { strCertInfo.ToString(), strData }).ToString();
                    }
                    else
                    {
                        g_clsGALNEVO.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { 0x00000311 });
                        s = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { strCertInfo.ToString(), strData }).ToString();
                    }
                    return s;
                }
                catch (Exception ex)
                {
                    ShowLog("SDZBCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SDZBCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tSDZBCA使用CA锁加密");
                try
                {
                    // Exports the exchange certificate for ClientID, so CertInit must have run on
                    // this instance to choose which lock entry is used.
                    string strCertInfo = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID }).ToString();
                    //获取国密证书标记，根据证书类型设置加密方式
                    if (g_clsGALNEVO.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { strCertInfo.ToString(), 3 }).ToString() == "1.2.156.10197.1.501")
                    {
                        g_clsGALNEVO.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { 0x00000101 });
                        s = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { strCertInfo.ToString(), strData }).ToString();
                    }
                    else
                    {
                        g_clsGALNEVO.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { 0x00000311 });
                        s = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { strCertInfo.ToString(), strData }).ToString();
                    }
                }
                catch (Exception ex)
                {
                    ShowLog("SDZBCA读Key加密异常：" + ex.Message + Environment.NewLine + "SDZBCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
                // Reached only when the try completed, so s is always assigned here.
                return s;
            }
        }
        /// <summary>
        /// Decryption uses the lock entry named by ClientID; an empty string is returned on
        /// failure, which the caller cannot tell apart from an empty plaintext.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                return g_clsGALNEVO.GetType().InvokeMember("SOF_DecodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsGALNEVO, new object[] { ClientID, strData }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("SDZBCA数据解密异常：" + ex.Message + Environment.NewLine + "SDZBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder strJS = new System.Text.StringBuilder();
            // When UseCustomLayOut is true, an empty builder is returned and the page gets none of
            // these functions.
            if (!UseCustomLayOut)
            {
                strJS.AppendLine("var clientID='';");
                // GetCertID repeats CertInit's choice in the browser, but with no first-entry
                // default: clientID stays '' if no two adjacent entries are equal.
                strJS.AppendLine("function GetCertID() {try{$$('CASecurityClient').SOF_InitialVar('CERTID', 'KeyLoginPolicy', '0');var userlist=$$('CASecurityClient').SOF_GetUserList();var temp=userlist.indexOf('&&&');if(temp>0){var list=userlist.split('&&&');for(var x=0;x<list.length;x++){if(list[x]==list[x+1]){clientID=list[x];break}}}else{clientID=$$('CASecurityClient').SOF_GetUserList()}}catch(ex){ThrowEx('读取锁信息出错！');}}");
                // Clearing clientID before GetCertID makes every initialisation read the lock
                // again instead of reusing an earlier selection.
                strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ clientID=''; GetCertID(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Each getter also writes its result into a page element whose id starts with the
                // [PID] token followed by a suffix such as SN, CN or PublicKey, and throws through
                // ThrowEx on any error.
                strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var keyCertSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000002'));var rtn= keyCertSerial;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var userid=$$('CASecurityClient').SOF_GetUserInfo(clientID,parseInt('1'));$$('[PID]CN').value=userid; return userid;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);$$('[PID]PublicKey').value=signcertview; return signcertview;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var encertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);$$('[PID]EPublicKey').value=encertview;return encertview;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // Same GetKeyID call that GetDeviceNum makes on the server, here on the 'Ax'
                // object from EpClientObj.
                strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('Ax').GetKeyID();$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);var userSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000025'));$$('[PID]CK').value=userSerial;return userSerial;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('Ax').GetSignImage(3,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var validate=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000012'));$$('[PID]YXQ').value=validate; return validate;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var signValue=$$('CASecurityClient').SOF_SignData(clientID,OrgData);$$('[PID]DS').value=signValue;return signValue;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);return flag;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Repeats the lock branch of GetEncryptSK in the page, with the same marker
                // comparison and the same two method codes.
                strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var encert=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);var Signalg=$$('CASecurityClient').SOF_GetCertInfo(encert,parseInt('0x00000003'));if(Signalg == '1.2.156.10197.1.501'){$$('CASecurityClient').SOF_SetEncryptMethod(parseInt('0x00000101'));}else{$$('CASecurityClient').SOF_SetEncryptMethod(parseInt('0x00000311'));}var cipherText=$$('CASecurityClient').SOF_EncodeP7EnvelopedData(encert,OrgData);return cipherText;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                // Unlike the other functions, Decrypt calls GetCertID itself when clientID is
                // still empty; an empty result shows an alert but is still returned.
                strJS.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData){try{ if(clientID==''){GetCertID();} var res=$$('CASecurityClient').SOF_DecodeP7EnvelopedData(clientID,JiaMiData);if(res==''){alert('解密失败！');}return res;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var issuerDN=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000020'));return issuerDN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Same slot number, PIN and provider string as the server-side CheckUserPin.
                strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(16, pwd, 'HSIC SKF CSP For HD Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            return strJS;
        }
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder strObj = new System.Text.StringBuilder();
            // The ids CASecurityClient and Ax are the names the script from EpClientJS looks up
            // with $$.
            strObj.AppendLine("<object classid='clsid:F8119DB1-73CB-49F7-8559-2B5EDD869D2A' width='1' height='1' id='CASecurityClient'></object>");
            strObj.AppendLine("<object classid='clsid:3BCB99FC-44E6-407A-ACE8-9E20BFAA1A0F' width='0' height='0' id='Ax' ></object>");
            return strObj;
        }
        /// <summary>
        /// Returns an empty builder; EpClientAxdName below likewise returns an empty name.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder strJS4JS = new System.Text.StringBuilder();
            return strJS4JS;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType()
        {
            // Fixed value for this driver.
            return "2";
        }
        /// <summary>
        /// Returns three states: 1 when the control reports 1, 0 for any other result, and 2 when
        /// creating or calling the control throws.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                AxIWEBOALib.AxDocEdit axiWebOCXE = new AxIWEBOALib.AxDocEdit();
                Form fm = new Form();
                // The ActiveX wrapper is placed in a Form between BeginInit and EndInit, so it has
                // a container before CheckUserPin is called on it.
                System.ComponentModel.ISupportInitialize asi = (System.ComponentModel.ISupportInitialize)axiWebOCXE;
                asi.BeginInit();
                fm.Controls.Add(axiWebOCXE);
                asi.EndInit();
                if (axiWebOCXE.CheckUserPin(16, strPwd, "HSIC SKF CSP For HD Provider") == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ShowLog("SDZBCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "SDZBCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }
        /// <summary>
        /// Returns the key ID, or "" when it is null or empty; errors are logged and rethrown
        /// rather than mapped to a code.
        /// </summary>
        public override string GetDeviceNum()
        {
            //避免SDK驱动和AX驱动共用时出现唯一标识符匹配不上情况
            AxAnyPDFActiveX AximgAx = new AxAnyPDFActiveX();
            try
            {

                System.ComponentModel.ISupportInitialize asi = (System.ComponentModel.ISupportInitialize)AximgAx;
                asi.BeginInit();
                Form fm = new Form();
                fm.Controls.Add(AximgAx);
                asi.EndInit();
                string strSN = AximgAx.GetKeyID();
                // The finally block disposes the control again, on both success and failure.
                AximgAx.Dispose();
                if (string.IsNullOrEmpty(strSN))
                {
                    return "";
                }
                else
                {
                    return strSN;
                }
            }
            catch (Exception ex)
            {
                ShowLog("SDZBCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SDZBCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (AximgAx != null)
                {
                    AximgAx.Dispose();
                }
            }
        }
        /// <summary>
        /// Fixed value for this driver.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// The try body cannot throw, so the method always returns "1".
        /// </summary>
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
    }
}
