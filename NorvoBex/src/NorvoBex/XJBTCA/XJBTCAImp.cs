/*
 * Adapts a COM certificate-key control to the CommonCA contract by loading it by CLSID and driving
 * it through late-bound InvokeMember calls. It reads the signing and encryption certificates from
 * the inserted key, then signs, verifies, envelope-encrypts and decrypts with them. CAInit must
 * run before CertInit, and CertInit before the certificate getters and SignData, because those use
 * CryptoAgent_JG and the cached signbase64. Exceptions are caught, logged through WriteLog and
 * turned into return values such as 0, "" or 2. It also emits browser script and object tags that
 * repeat the same control calls on the page, while CheckUserPin and GetDeviceNum create their own
 * control instances instead of using the shared one.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace NorvoBex.XJBTCA
{
    /// <summary>
    /// Its state is the COM handle plus the two cached base64 certificates, so results depend on
    /// which of CAInit, CertInit and GetEncryptSK ran last.
    /// </summary>
    class XJBTCAImp : CommonCA
    {
        /// <summary>
        /// Null before CAInit and after CAClose. Calling GetType() on it then throws a
        /// NullReferenceException, which each method's catch logs before returning its failure
        /// value.
        /// </summary>
        private object CryptoAgent_JG = null;
        /// <summary>
        /// Both ProgIDs are empty; the control is found by CLSID in CAInit instead.
        /// </summary>
        string[] ProgIDS = { "", "" };
        /// <summary>
        /// Signing certificate cached by CertInit. It stays empty until CertInit succeeds, and
        /// GetCertConext and the item getters read it without refreshing it.
        /// </summary>
        string signbase64 = "";
        /// <summary>
        /// Encryption certificate set by CertInit and overwritten by the key branch of
        /// GetEncryptSK.
        /// </summary>
        string encrybase64 = "";
        public override int CAType()
        {
            return 93;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        public override int CAInit(int CAType)
        {
            try
            {
                // If the CLSID is not registered, CreateInstance throws a COMException, which is
                // caught, logged, and turned into a return of 0.
                Type CryptoAgent_Type = Type.GetTypeFromCLSID(new Guid("4F5C67DF-A70C-452C-B898-2EC74AB22B89"));
                CryptoAgent_JG = Activator.CreateInstance(CryptoAgent_Type); //创建实例
                // 1 means success and 0 means failure, the same convention CertInit uses.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJBTCA驱动初始化异常：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }

        }
        public override void CAClose()
        {
            // Dropping the reference leaves releasing the COM object to garbage collection;
            // signbase64 and encrybase64 keep their old values.
            CryptoAgent_JG = null;
        }
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // ESSInitClientCert runs before the certificate reads, the same order used in
                // GetEncryptSK, CheckUserPin and GetDeviceNum.
                CryptoAgent_JG.GetType().InvokeMember("ESSInitClientCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, null); ;
                // A null result makes ToString throw, which also ends in the catch and a return of
                // 0.
                signbase64 = CryptoAgent_JG.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { 0 }).ToString();
                encrybase64 = CryptoAgent_JG.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { 0 }).ToString();
                // If the encryption read on the line above fails, signbase64 has already been
                // replaced while encrybase64 keeps its previous value.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJBTCA证书初始化异常：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        public override string GetCertSN()
        {
            try
            {
                // Passes the cached signing certificate and item index 5. An error yields "", so
                // callers cannot tell a failure from an empty item.
                return CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 5 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJBTCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                // Same call as GetCertSN, but with item index 2.
                return CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 2 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJBTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                // Same call as GetCertSN, but with item index 4.
                return CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 4 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJBTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Item index 1; CheckUserPin compares the result of this same index against a
                // fixed issuer string.
                return CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 1 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJBTCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached value without calling the control, so it reflects the last
                // successful CertInit.
                return signbase64;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJBTCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Passes the text, the cached signing certificate and the fixed flags 0 and 1; the
                // control's result is returned as a string.
                return CryptoAgent_JG.GetType().InvokeMember("ESSSignData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, signbase64, 0, 1 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJBTCA签名异常：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only the original text and the signature value go to the control, with flag 0.
                string res = CryptoAgent_JG.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strOrgData, StrDs, 0 }).ToString();
                // The control's "0" is mapped to "1" (verified) and any other result to "0". For
                // example, a result of "0" returns "1", and a result of "5" returns "0".
                if (!string.IsNullOrEmpty(res) && res == "0")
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
                // An exception also gives "0", so callers see a failed verification rather than an
                // error.
                WriteLog(LogLevel.Error, "XJBTCA验签异常：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }
        public override string GetCertEncrypt()
        {
            try
            {
                // Last value stored by CertInit or by the key branch of GetEncryptSK.
                return encrybase64;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJBTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Takes one of two paths: if strCertPath names an existing file, it encrypts to that
            // certificate file; otherwise it encrypts to the encryption certificate on the
            // inserted key.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tXJBTCA使用软证书加密");
                    // Removes the PEM BEGIN/END markers, leaving the base64 body with its line
                    // breaks for the subject lookup.
                    string strCer = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    string temp = GetCertContent(strCer, AlvorioCAType.X509Struct.SUBJECT);
                    // Only a subject containing both "G=" and "Phone=" is accepted. Any other
                    // subject shows a modal message telling the user to swap to a different kind
                    // of key, and the method returns "".
                    if (temp.Contains("G=") && temp.Contains("Phone="))
                    {
                        // Line breaks are removed only after the subject check, so the control
                        // receives the certificate as a single base64 line.
                        strCer = strCer.Replace("\r", "");
                        strCer = strCer.Replace("\n", "");
                        return CryptoAgent_JG.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, strCer, 0 }).ToString();
                    }
                    else
                    {
                        MessageBox.Show("请拔出法人CA锁，使用单位CA锁生成标书！");
                        return "";
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "XJBTCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tXJBTCA使用CA锁加密");
                    // Re-initialises the key and re-reads its encryption certificate into
                    // encrybase64 instead of using the cached copy, so a key inserted after
                    // CertInit is picked up.
                    CryptoAgent_JG.GetType().InvokeMember("ESSInitClientCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, null);
                    encrybase64 = CryptoAgent_JG.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { 0 }).ToString();
                    return CryptoAgent_JG.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, encrybase64, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "XJBTCA读Key加密异常：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Unlike encryption, no certificate is passed here, only the envelope and flag 0,
                // so the cached certificates play no part.
                return CryptoAgent_JG.GetType().InvokeMember("ESSEnvelopDecData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJBTCA数据解密异常：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        //前台js存放
        public override StringBuilder EpClientJS()
        {
            // The script calls the 'KG' and 'signx' objects from EpClientObj. It also uses $$,
            // EpCaObj and ThrowEx, so the page must provide them.
            StringBuilder DotNetRes = new StringBuilder();
            DotNetRes.AppendLine("var signbase64 =''; var encrybase64 ='';  ");
            DotNetRes.AppendLine("var csp='CIDC Cryptographic Service Provider v1.0.0';");
            // The page reads certificates with ESSGetUserCert(0) and (1), not
            // ESSSignCert/ESSEncCert. Later functions use the two page variables set here, so
            // InitClientCert has to run first.
            DotNetRes.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('KG').ESSInitClientCert(); signbase64= $$('KG').ESSGetUserCert(0); encrybase64 = $$('KG').ESSGetUserCert(1);  return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each getter also writes its result into a page element whose id starts with the
            // literal [PID] text, as written in this string.
            DotNetRes.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64, 5); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            DotNetRes.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64,2);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            DotNetRes.AppendLine("EpCaObj.prototype.SignCert = function() { try{ var rtn = signbase64;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            DotNetRes.AppendLine("EpCaObj.prototype.EncCert = function() { try{ var rtn = encrybase64;$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            DotNetRes.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('KG').ESSDeviceNum();$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            DotNetRes.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = $$('KG').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            DotNetRes.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            DotNetRes.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64,4);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            DotNetRes.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){ try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            DotNetRes.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('KG').ESSSignData( OrgData, signbase64, 0,1); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns a boolean, true when the control returns 0, unlike the "1"/"0" strings that
            // DataVerify returns.
            DotNetRes.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ return $$('KG').ESSVerifyData(OrgData, SinInfo, 0)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Follows the key branch of GetEncryptSK: it re-initialises, re-reads the encryption
            // certificate, then envelopes the data with flag 0.
            DotNetRes.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{  $$('KG').ESSInitClientCert();encrybase64 = $$('KG').ESSGetUserCert(1);return $$('KG').ESSEnvelopEncData(OrgData,encrybase64,0);} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // An empty decryption result raises an alert and is still returned.
            DotNetRes.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn= $$('KG').ESSEnvelopDecData(JiaMiData,0);if(rtn=='') alert (\"解密失败，请使用正确的锁解密\"); return rtn; } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Runs the loop only when pObj.LoadSignature(true) returns a falsy value. For each
            // seal index (or only index xh, unless xh is -1), it appends "number-name@@@" and the
            // re-encoded image data followed by "|||". The trailing "|||" is then cut off. Two
            // seals A and B give "1-A@@@<data1>|||2-B@@@<data2>", and results of 10 characters or
            // fewer become ''.
            DotNetRes.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            //KG
            DotNetRes.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('KG').ESSGetCertItemInfo(signbase64, 1);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // An empty password returns 2 before the key is touched. Issuer item 1 equal to the
            // fixed issuer string returns 1 without checking the password. Otherwise 'signx'
            // verifies the password and '10000' returns 1; any other result goes to
            // iWebOA.CheckUserPin with a second provider name.
            DotNetRes.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{if(pwd==''){return 2;}$$('KG').ESSInitClientCert(); var bfz = $$('KG').ESSGetCertItemInfo($$('KG').ESSGetUserCert(0), 1); if(bfz=='CEGN SM2 Class 2 CA'){return 1;} $$('signx').TELSADEX_KeyInsert(csp);var a = $$('signx').TELSADEX_VerifyPin(csp,pwd); if(a.toString()=='10000'){return 1;}else return $$('iWebOA').CheckUserPin(12, pwd, 'EnterSafe ePass3003 CSP v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return DotNetRes;
        }
        //客户端对象
        public override StringBuilder EpClientObj()
        {
            // Each tag is zero-size, and its id is the name the EpClientJS script looks up. 'KG'
            // uses the same CLSID as CAInit.
            StringBuilder DotNetRes = new StringBuilder();
            DotNetRes.AppendLine("<object classid='clsid:4F5C67DF-A70C-452C-B898-2EC74AB22B89' width='0' height='0' id='KG'></object>");
            //签章获取控件
            DotNetRes.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            //签章控件扩展
            DotNetRes.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            // This class id is the same one CheckUserPin creates on the desktop side for
            // TELSADEX_KeyInsert and TELSADEX_VerifyPin.
            DotNetRes.AppendLine("<object classid='CLSID:1A90914C-7DA9-4638-B9CF-838F9DDF2AD1' width='0' height='0' id='signx' ></object>");
            return DotNetRes;
        }
        //签章前台提交对象
        public override StringBuilder EpClientJS4JS()
        {
            // This driver adds no extra script, so the builder comes back empty.
            StringBuilder DotNetRes = new StringBuilder();
            return DotNetRes;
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
        /// Builds fresh instances instead of using CryptoAgent_JG, so it works without CAInit. It
        /// returns 1 when accepted, 0 when rejected, and 2 on any exception.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            Object xjBTCA = null;
            Object xjStateControl = null;
            try
            {
                xjBTCA = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("4F5C67DF-A70C-452C-B898-2EC74AB22B89")));
                xjStateControl = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("1A90914C-7DA9-4638-B9CF-838F9DDF2AD1")));
                xjBTCA.GetType().InvokeMember("ESSInitClientCert", BindingFlags.InvokeMethod, null, xjBTCA, null); ;
                // This local variable hides the signbase64 field, so the cached signing
                // certificate is not updated here.
                string signbase64 = xjBTCA.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, xjBTCA, new object[] { 0 }).ToString();
                string temp = xjBTCA.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, xjBTCA, new object[] { signbase64, 1 }).ToString();
                // A matching issuer returns 1 without sending the password anywhere.
                if (temp == "CEGN SM2 Class 2 CA")//单位证书，无密码
                {
                    return 1;
                }
                // KeyInsert is called with the same fixed provider name as VerifyPin, and before
                // it, matching the page-side CheckPin.
                xjStateControl.GetType().InvokeMember("TELSADEX_KeyInsert", BindingFlags.InvokeMethod, null, xjStateControl, new object[] { "CIDC Cryptographic Service Provider v1.0.0" }); ;
                string res = xjStateControl.GetType().InvokeMember("TELSADEX_VerifyPin", BindingFlags.InvokeMethod, null, xjStateControl, new object[] { "CIDC Cryptographic Service Provider v1.0.0", strPwd }).ToString();
                // Only the exact string "10000" is accepted; every other reply returns 0.
                if (res == "10000")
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
                WriteLog(LogLevel.Error, "XJBTCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Clearing the locals only drops the references; releasing the COM objects is left
                // to garbage collection.
                xjBTCA = null;
                xjStateControl = null;
            }
        }
        public override string GetDeviceNum()
        {
            object o = null;
            try
            {
                // Uses its own instance rather than the shared handle, initialising the key before
                // asking for the device number, in the same order as elsewhere.
                o = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("4F5C67DF-A70C-452C-B898-2EC74AB22B89"))); //创建实例
                o.GetType().InvokeMember("ESSInitClientCert", BindingFlags.InvokeMethod, null, o, null);
                return o.GetType().InvokeMember("ESSDeviceNum", BindingFlags.InvokeMethod, null, o, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XJBTCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "XJBTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                o = null;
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
            // Returns "1" without calling the control.
            return "1";
        }
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call, so callers can change it freely. The signature
            // entry holds one base64 value, a space, and then the same certificate text as the
            // public-key entry.
            Dictionary<string, string> data = new Dictionary<string, string>
            {
                ["数据原文"] = "MQ==",
                ["数据公钥"] = "MIIDgjCCAuugAwIBAgIMYZuOj6FCvh8e8pFTMA0GCSqGSIb3DQEBBQUAMHYxDTALBgNVBAYeBABDAE4xGTAXBgNVBAgeEGWwdYZ+9FQ+XBSB6my7UzoxETAPBgNVBAceCE5MnIFnKJ9QMREwDwYDVQQKHggAeABqAGMAYTERMA8GA1UECx4IAHgAagBjAGExETAPBgNVBAMeCAB4AGoAYwBhMB4XDTE3MTEyMjAzMDQyMVoXDTE4MTIwNzAzMzU0N1owggEXMS0wKwYDVQQUHiQAMgAwADEANwAxADEAMgAyADAAMAAwADAAMAAwADAAMAAwADIxCzAJBgNVBAYTAkNOMQ0wCwYDVQQIHgRlsHWGMREwDwYDVQQHHghOTJyBZyifUDErMCkGA1UECh4iUXVW4lFsUXGNRG6QTqRmE0/hYG9OAE9TUxZec1PwfPt+3zEdMBsGA1UECx4UUXVW4lFsUXGNRG6QTqRmE3z7ft8xFzAVBgNVBCoeDlb9bPBlsHC5bUuL1QAyMS0wKwYDVQQBHiQAMgAwADEANwAxADEAMgAyADAAMAAwADAAMAAwADAAMAAwADIxIzAhBgNVBAMeGlb9bPBlsHC5bUuL1QAyADkANQAzADIAMQAyMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDDJ9SSMZWGWZjphBF4Xf8YhnTPv9IkLkGwdoTyvyvzWnAbZb1WFJIrmMXqzFnAkLIqcEvqyDVFA5aQv7igakRdybcwqqTJSOSiI5AAYCE3YVxFzPwAUlhWJ+NI5bnoOQ/J2TMoxThQk9u35rKIbTIsvStBDlw94SChZY/lrGl40wIDAQABo3IwcDAMBgNVHRMEBTADAQEAMAsGA1UdDwQEAwIA6DATBgNVHSUEDDAKBggrBgEFBQcDAjAfBgNVHSMEGDAWgBTDhV7v0cusdg8guwKqM75c+FuqjTAdBgNVHQ4EFgQUkbUVhtejrLlZv331KzRaV4G+er8wDQYJKoZIhvcNAQEFBQADgYEAFcXchOBMWEF38g2rS6yhd2d217YcBeAvxg+LJhR3L7DELnB+5MTOGI+3GDwUN8nXYv+ZWYThuLGsZtLIluV2MdpP9OKD4r9ukw7Ny+q7EiK0nE+9MHSOJiRCN4prca0mvYXY8MZGEsrzUr9pyYP5mcZdeVEGj0uGanCgE9ncLTQ=",
                ["数据签名值"] = "XJCAvO4LQCTGCpXe9MwSXHlrFSz2DfK+KEeXBJN3XRNj7laDVhHHEJgDnNZsGj4nSz2fkeZeNkHj0kg4bLlR9U6DFmnD5eRgkdZd3cAUIVdaz805MTNhXi//x9OrFb+cnDna4w0O/2wqnb3nKu1pptSk0TCV6AO9C72TnewjvBHNtHQ= MIIDgjCCAuugAwIBAgIMYZuOj6FCvh8e8pFTMA0GCSqGSIb3DQEBBQUAMHYxDTALBgNVBAYeBABDAE4xGTAXBgNVBAgeEGWwdYZ+9FQ+XBSB6my7UzoxETAPBgNVBAceCE5MnIFnKJ9QMREwDwYDVQQKHggAeABqAGMAYTERMA8GA1UECx4IAHgAagBjAGExETAPBgNVBAMeCAB4AGoAYwBhMB4XDTE3MTEyMjAzMDQyMVoXDTE4MTIwNzAzMzU0N1owggEXMS0wKwYDVQQUHiQAMgAwADEANwAxADEAMgAyADAAMAAwADAAMAAwADAAMAAwADIxCzAJBgNVBAYTAkNOMQ0wCwYDVQQIHgRlsHWGMREwDwYDVQQHHghOTJyBZyifUDErMCkGA1UECh4iUXVW4lFsUXGNRG6QTqRmE0/hYG9OAE9TUxZec1PwfPt+3zEdMBsGA1UECx4UUXVW4lFsUXGNRG6QTqRmE3z7ft8xFzAVBgNVBCoeDlb9bPBlsHC5bUuL1QAyMS0wKwYDVQQBHiQAMgAwADEANwAxADEAMgAyADAAMAAwADAAMAAwADAAMAAwADIxIzAhBgNVBAMeGlb9bPBlsHC5bUuL1QAyADkANQAzADIAMQAyMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDDJ9SSMZWGWZjphBF4Xf8YhnTPv9IkLkGwdoTyvyvzWnAbZb1WFJIrmMXqzFnAkLIqcEvqyDVFA5aQv7igakRdybcwqqTJSOSiI5AAYCE3YVxFzPwAUlhWJ+NI5bnoOQ/J2TMoxThQk9u35rKIbTIsvStBDlw94SChZY/lrGl40wIDAQABo3IwcDAMBgNVHRMEBTADAQEAMAsGA1UdDwQEAwIA6DATBgNVHSUEDDAKBggrBgEFBQcDAjAfBgNVHSMEGDAWgBTDhV7v0cusdg8guwKqM75c+FuqjTAdBgNVHQ4EFgQUkbUVhtejrLlZv331KzRaV4G+er8wDQYJKoZIhvcNAQEFBQADgYEAFcXchOBMWEF38g2rS6yhd2d217YcBeAvxg+LJhR3L7DELnB+5MTOGI+3GDwUN8nXYv+ZWYThuLGsZtLIluV2MdpP9OKD4r9ukw7Ny+q7EiK0nE+9MHSOJiRCN4prca0mvYXY8MZGEsrzUr9pyYP5mcZdeVEGj0uGanCgE9ncLTQ="
            };
            return data;
        }
    }
}
