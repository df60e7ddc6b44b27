/*
 * Wraps a certificate COM control, created from its CLSID, behind the CommonCA overrides so that
 * server code can read certificate details, sign, verify, encrypt and decrypt through late-bound
 * reflection calls. CAInit must succeed first: it stores the instance in LSDCA, the shared state
 * that every later call goes through, and CAClose drops it. Several reads first call SelectCert
 * with 1 or 2 on that shared instance, so the certificate they read depends on that step. Failures
 * are caught, logged with their stack trace, and returned as "" or 0. The class also emits the
 * HTML object tags and browser script that call the same control methods on the client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace NorvoBex.LSCA
{
    /// <summary>
    /// LSCA插件
    /// </summary>
    class LSCAImp : CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID; the array holds two entries and is shared, not copied, so a
        /// caller that writes into it changes what later calls see.
        /// </summary>
        private String[] ProgIDS = { "PDFINTERFACE.pdfInterfaceCtrl.1", "Ocx4CQC.CertInfo" };
        /// <summary>
        /// 调用dll 的类型
        /// </summary>
        private object LSDCA;
        public override int CAType()
        {
            // A constant; it does not come from the control.
            return 79;
        }
        public override String[] GetProgID()
        {
            return ProgIDS;
        }
        public override int CAInit(int CAType)
        {
            try
            {
                // The CLSID is the same one the LSDCA object tag in EpClientObj uses. If the class
                // is not registered, CreateInstance throws, and the catch below handles it.
                Type alvorioObj = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                LSDCA = Activator.CreateInstance(alvorioObj);
            }
            catch (Exception ex)
            {
                // On failure LSDCA keeps its previous value, which is null unless an earlier
                // CAInit succeeded; the method then returns 0, while 1 below means the instance
                // was created.
                WriteLog(LogLevel.Error, "LSCA驱动初始化异常：" + ex.Message + Environment.NewLine + "LSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
            return 1;
        }
        public override void CAClose()
        {
            // Only the managed reference is cleared. After this, every method fails inside its try
            // block and returns "" or 0 until CAInit runs again.
            LSDCA = null;
        }
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            try
            {
                // Selects certificate slot 1. Convert.ToBoolean turns a nonzero number or true
                // into 1 and zero or false into 0, and a null return from the control also
                // converts to false, giving 0.
                if (Convert.ToBoolean(LSDCA.GetType().InvokeMember("SelectCert",
                         System.Reflection.BindingFlags.InvokeMethod,
                         null,
                         LSDCA,
                         new object[] { 1 })))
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
                WriteLog(LogLevel.Error, "LSCA证书初始化异常：" + ex.Message + Environment.NewLine + "LSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        public override string GetCertSN()
        {
            try
            {
                // Re-selects slot 1 on the shared control before reading. Without this, an earlier
                // SelectCert(2), as done by GetCertEncrypt, would leave the other certificate
                // selected and the serial number would come from it.
                LSDCA.GetType().InvokeMember("SelectCert",
                       System.Reflection.BindingFlags.InvokeMethod,
                       null,
                       LSDCA,
                       new object[] { 1 });
                // ToString on a null return throws, which the catch turns into "".
                return LSDCA.GetType().InvokeMember("GetCertSN",
                           System.Reflection.BindingFlags.InvokeMethod,
                           null,
                           LSDCA,
                           new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LSCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "LSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                // No SelectCert is issued here, so the unit name comes from whichever slot the
                // shared control last selected, for example slot 2 if GetCertEncrypt ran just
                // before.
                return LSDCA.GetType().InvokeMember("GetCertUnitName",
                     System.Reflection.BindingFlags.InvokeMethod,
                     null,
                     LSDCA,
                     new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LSCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "LSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                // Like GetCertUnitName, this reads the currently selected certificate without
                // re-selecting a slot.
                return LSDCA.GetType().InvokeMember("GetCertValidDate",
                     System.Reflection.BindingFlags.InvokeMethod,
                     null,
                     LSDCA,
                     new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LSCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "LSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Slot 1 is selected before the issuer DN is read.
                LSDCA.GetType().InvokeMember("SelectCert",
                           System.Reflection.BindingFlags.InvokeMethod,
                           null,
                           LSDCA,
                           new object[] { 1 });
                // The result is the issuer DN string returned by the control, which the log
                // message below labels as the certificate issuer.
                return LSDCA.GetType().InvokeMember("GetIssuerDN",
                           System.Reflection.BindingFlags.InvokeMethod,
                           null,
                           LSDCA,
                           new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LSCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "LSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                LSDCA.GetType().InvokeMember("SelectCert",
                           System.Reflection.BindingFlags.InvokeMethod,
                           null,
                           LSDCA,
                           new object[] { 1 });
                // Returns the contents of the slot 1 certificate, which the log text below calls
                // the signing certificate public key. GetCertEncrypt makes the same call after
                // selecting slot 2.
                return LSDCA.GetType().InvokeMember("GetCertConext",
                           System.Reflection.BindingFlags.InvokeMethod,
                           null,
                           LSDCA,
                           new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LSCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "LSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                LSDCA.GetType().InvokeMember("SelectCert",
                       System.Reflection.BindingFlags.InvokeMethod,
                       null,
                       LSDCA,
                       new object[] { 1 });
                // Passes the text and 0 as the second argument, the same arguments the browser
                // SignData script sends, so server-side and browser-side signing call the control
                // the same way.
                return LSDCA.GetType().InvokeMember("SignData",
                         System.Reflection.BindingFlags.InvokeMethod,
                         null,
                         LSDCA,
                         new object[] { strData, 0 }).ToString();
            }
            catch (Exception ex)
            {
                // The log entry includes the full original text after the stack trace.
                WriteLog(LogLevel.Error, "LSCA签名异常：" + ex.Message + Environment.NewLine + "LSCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The control returns a code whose string form "0" is mapped to "1", and any other
                // value to "0". For example, a return of 0 gives "1" and a return of 5 gives "0".
                // The arguments (empty second value, then 1, 0, 0, 0) match the browser VerifyData
                // script.
                if (LSDCA.GetType().InvokeMember("DataVerify",
                             System.Reflection.BindingFlags.InvokeMethod,
                             null,
                             LSDCA,
                             new object[] { strOrgData, "", StrDs, 1, 0, 0, 0 }).ToString() == "0")
                {
                    //正确
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LSCA验签异常：" + ex.Message + Environment.NewLine + "LSCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // An exception, including one caused by a null LSDCA or a null return, also yields
                // "0", so callers cannot tell a failed verification from a call that never ran.
                return "0";
            }
        }
        public override string GetCertEncrypt()
        {
            try
            {
                // Selects slot 2 so that GetCertConext below returns the certificate the log calls
                // the encryption certificate. The selection stays on the shared control
                // afterwards.
                LSDCA.GetType().InvokeMember("SelectCert",
                           System.Reflection.BindingFlags.InvokeMethod,
                           null,
                           LSDCA,
                           new object[] { 2 });
                return LSDCA.GetType().InvokeMember("GetCertConext",
                           System.Reflection.BindingFlags.InvokeMethod,
                           null,
                           LSDCA,
                           new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LSCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "LSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // The result stays "" only if a control call below fails, and each catch returns ""
            // directly anyway.
            string strResult = "";
            //接口说明：如果文件存在，利用文件对数据进行加密。如果文件不存在，使用CA锁做加密运算。
            if (File.Exists(strCertPath))
            {
                try
                {
                    // Taken only when File.Exists finds the path, so a null or empty strCertPath
                    // goes to the else branch.
                    ShowLog("\tLSCA使用软证书加密");
                    string KeyString = File.ReadAllText(strCertPath);
                    // Strips the PEM header and footer, then CRLF pairs, to leave the bare base64
                    // body. For example, "-----BEGIN CERTIFICATE-----\r\nABC\r\nDEF\r\n-----END
                    // CERTIFICATE-----" becomes "ABCDEF". Only "\r\n" pairs are removed, so a file
                    // using bare "\n" keeps those characters in Key.
                    string Key = KeyString.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    // The file's certificate text and the data go to GetEnCryptByPfx, with two
                    // constant 0 arguments around the data.
                    strResult = LSDCA.GetType().InvokeMember("GetEnCryptByPfx",
                           System.Reflection.BindingFlags.InvokeMethod,
                           null,
                           LSDCA,
                           new object[] { Key, 0, strData, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "LSCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "LSCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                // Reached when the path does not exist, including null or empty paths, since
                // File.Exists returns false for them. Encryption then uses the certificate in the
                // control.
                ShowLog("\tLSCA使用CA锁加密");
                try
                {
                    strResult = LSDCA.GetType().InvokeMember("GetEnCryptSK",
                             System.Reflection.BindingFlags.InvokeMethod,
                             null,
                             LSDCA,
                             new object[] { strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "LSCA读Key加密异常：" + ex.Message + Environment.NewLine + "LSCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            // Whatever string the control produced for the chosen branch is returned unchanged.
            return strResult;
        }
        public override string GetDecryptSK(string strData)
        {
            try
            {
                object objRtn = LSDCA.GetType().InvokeMember("GetDeCryptSK",
                           System.Reflection.BindingFlags.InvokeMethod,
                           null,
                           LSDCA,
                           new object[] { strData });
                // The control returns a string result, and the codes -1, 1, 2, 3, 4, 5, 401 and
                // 402 are treated as failure and mapped to "". Any plaintext that equals one of
                // these strings, such as "1", is therefore also reported as a failure.
                if (objRtn.ToString() == "-1" || objRtn.ToString() == "1" || objRtn.ToString() == "2" || objRtn.ToString() == "3" || objRtn.ToString() == "4" || objRtn.ToString() == "5" || objRtn.ToString() == "401" || objRtn.ToString() == "402")
                {
                    ShowLog("解密失败！");
                    return "";
                }
                else
                {
                    // Every other value is treated as the decrypted text. This differs from the
                    // browser Decrypt script, which alerts on the same codes but still returns the
                    // code itself.
                    return objRtn.ToString();
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "LSCA数据解密异常：" + ex.Message + Environment.NewLine + "LSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 创建一个独立的JS代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds script that replaces methods on EpCaObj.prototype. It relies on $$ and
            // ThrowEx already being defined in the page and on elements with the ids LSDCA and
            // CFAx, which the object tags from EpClientObj provide, so both outputs must be placed
            // on the same page.
            StringBuilder script = new StringBuilder();
            // When true, each function only returns its value. When false, the functions in the
            // else branch also write the value into an input whose id carries the literal [PID]
            // token, which this code inserts unchanged.
            if (this.UseCustomLayOut)
            {
                // Returns the raw SelectCert(1) result to the page. The server-side CertInit
                // instead turns that result into 1 or 0.
                script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return $$('LSDCA').SelectCert(1); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ $$('LSDCA').SelectCert(1); return $$('LSDCA').GetCertSN();}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ return $$('LSDCA').GetCertUnitName();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('LSDCA').SelectCert(1); return $$('LSDCA').GetCertConext();}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('LSDCA').SelectCert(2); return $$('LSDCA').GetCertConext();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // Like EncCert, this selects slot 2 before reading the key identifier. Later page
                // calls that do not re-select, such as ClientSignCertCN, then read the slot 2
                // certificate.
                script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ $$('LSDCA').SelectCert(2); return $$('LSDCA').GetCertKeyID(); }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // DeviceNum and QianZhangInfo go to the second control, CFAx, not LSDCA;
                // ReadSerial is called with the constant 4.
                script.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return $$('CFAx').ReadSerial(4); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{  return $$('CFAx').ReadSealInfo(); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ return $$('LSDCA').GetCertValidDate();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // The body only returns null, so the catch cannot run and xh has no effect.
                script.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){ try{ return null; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ return $$('LSDCA').SignData(OrgData,0); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // The loose comparison rtn==0 accepts both the number 0 and the string "0", which
                // matches how the server DataVerify tests for "0".
                script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ var rtn= $$('LSDCA').DataVerify(OrgData, '', SinInfo, 1, 0, 0, 0);if(rtn==0){return '验签成功！';}else{ return '验签失败！';}}catch(ex){ThrowEx('数据验签出现异常!');}}");
                script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return $$('LSDCA').GetEnCryptSK(OrgData);} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // On the failure codes, the page alerts and returns the code itself, so callers of
                // Decrypt must check for those codes rather than for an empty result.
                script.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn= $$('LSDCA').GetDeCryptSK(JiaMiData);if(rtn==-1||rtn==1||rtn==2||rtn==3||rtn==4||rtn==5||rtn==401||rtn==402){alert('解密失败！');return rtn;} else {return rtn;} } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('LSDCA').GetIssuerDN();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Always returns 1 without contacting the control, so the catch cannot run.
                script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return $$('LSDCA').SelectCert(1); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Reads the slot 1 serial number and copies it into the [PID]SN input before
                // returning it.
                script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ $$('LSDCA').SelectCert(1); var rtn= $$('LSDCA').GetCertSN();$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn= $$('LSDCA').GetCertUnitName();$$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('LSDCA').SelectCert(1); var rtn= $$('LSDCA').GetCertConext();$$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('LSDCA').SelectCert(2); var rtn= $$('LSDCA').GetCertConext();$$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // The key identifier read from slot 2 is stored in [PID]CK. As in the
                // custom-layout branch, slot 2 stays selected afterwards.
                script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{$$('LSDCA').SelectCert(2); var rtn= $$('LSDCA').GetCertKeyID(); $$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn;return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn=$$('LSDCA').GetCertValidDate();$$('[PID]YXQ').value=rtn;return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){ try{ return null; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The original text is written to [PID]OrgData before signing. If SignData throws,
                // that field is already filled while [PID]DS keeps its old value.
                script.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('LSDCA').SignData(OrgData,0); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // The same verification script as in the custom-layout branch, so verification
                // writes nothing into page fields.
                script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ var rtn= $$('LSDCA').DataVerify(OrgData, '', SinInfo, 1, 0, 0, 0);if(rtn==0){return '验签成功！';}else{ return '验签失败！';}}catch(ex){ThrowEx('数据验签出现异常!');}}");
                script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return $$('LSDCA').GetEnCryptSK(OrgData);} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn= $$('LSDCA').GetDeCryptSK(JiaMiData);if(rtn==-1||rtn==1||rtn==2||rtn==3||rtn==4||rtn==5||rtn==401||rtn==402){alert('解密失败！');return rtn;} else {return rtn;} } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('LSDCA').GetIssuerDN();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                // Returns early. The return below is reached only from the custom-layout branch,
                // and both branches return the same builder.
                return script;

            }
            return script;
        }
        public string EpClientAxdName()
        {
            // A constant empty string.
            return "";
        }
        public string ZhengShuType()
        {
            // A constant "1".
            return "1";
        }
        public StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            // The CLSID matches the one CAInit loads on the server. Zero width and height keep the
            // control invisible, and the id LSDCA is the name the generated script passes to $$.
            script.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='LSDCA'></object>");
            // This second control, CFAx, is used only by the DeviceNum and QianZhangInfo scripts.
            script.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
            return script;
        }
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so no script is produced by this method.
            return new StringBuilder();
        }
        public override int CheckUserPin(string strPwd)
        {
            // A constant returned without calling the control.
            return 2;
        }
        /// <summary>
        /// 获得证书类型（企业或者个人）
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // A constant; no certificate is read to decide it.
            return 1;
        }
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call holding three fixed base64 values, keyed by
            // labels for the original data, the public key and the signature value. Nothing in it
            // is read from the control.
            return new Dictionary<string, string>() { { "数据原文", "MQ==" }, { "数据公钥", "MIIDjTCCAnWgAwIBAgIFEQghJUUwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xNzA3MjYwMjU5NDFaFw0xODA3MjYwMjU5NDFaMH4xCzAJBgNVBAYTAmNuMRIwEAYDVQQKEwlDRkNBIE9DQTExFDASBgNVBAsTC3NoYXJlc3Vuc20yMQ4wDAYDVQQLEwVVbml0czE1MDMGA1UEAwwsMDQxQFoxMTExMUDmlrDngrnkvIHkuJrmtYvor5XplIHlm5tAMDAwMDAwMDEwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAJw20iPF+Q6SeKL6ihLzaxkSZ0eoYXDvQ7O1VjEqV9fX8Rvuet/c5IQ2SYBctZXgiO6kIlPtBqFZDPJFFmLwgVdtWrjbYAK7YE7t/OQX2lp6dEJ/mc0Yed8gCdAFjL1Kq7AxzBeevFws+Db1Vhep7qzQEKj13DQxHOfemmWRoCEJAgMBAAGjgfIwge8wHwYDVR0jBBgwFoAU0dvpiILl3RqPTKoAjL588qsb9tkwSAYDVR0gBEEwPzA9BghggRyG7yoBATAxMC8GCCsGAQUFBwIBFiNodHRwOi8vd3d3LmNmY2EuY29tLmNuL3VzL3VzLTE0Lmh0bTA3BgNVHR8EMDAuMCygKqAohiZodHRwOi8vY3JsLmNmY2EuY29tLmNuL1JTQS9jcmw4Nzk2LmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFOh66p4f9brx+Ze08J5V9rMTEGD5MB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEABe47CRTcRx5ePSTwL9GR8SaLHSnfc4rco0E2ejoD7GRPPk7BrvAnXypqIf97eZ03qqZ0ZIm2CeeBdYGXMZ/3SQBN36uEhvm5EgZpS/QDjHWPaDb5AG3MziUo/6aVLCf52HmjqdhQ+BKW7QUYZTyOVxO2+Vq4It7G/Z/8wrA0/iSqN9H47XciItlH0ElTKOjrXzC5+KwaQBQ4gEVeI5mEAPQf9KG2AbQ2bK2tKVTkGlY421mG1McSuREza4wrXb3IWYG4u44uID01XdTs6OKgE/fNv8ru8hwHmUT7K5QsHElmYBvJNVnQI4vG5tOcy/RdRYYcH14L7qvEEP2veAnd9w==" }, { "数据签名值", "A/q9dravBs/3Z381Z7N4FIwOB+/y6q7YLJLg/nk+aDDNGNSm78bQQvNqG6O3haq4K0YohGpojYe24uuZVpMQmEvRwT54ViTKIKX3gPw03KJgKw85Pep12Zi2/dv58NBy5uUT25d9GND1spC62qmV3pYnUmjeRXDc/eIEj9cFzwU=" } };
        }
    }
}
