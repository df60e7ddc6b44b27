/*
 * Wraps a set of COM signing components, created by CLSID, behind the CommonCA contract. The
 * contract covers certificate reads, signing, verification, session-key encryption and decryption,
 * PIN checks and device serial reads. CAInit must run first because nearly every method calls
 * through the four fields it fills, and CAClose nulls them again. Certificate reads all share
 * JSReadInfo: they set properties such as CertType, call gtGetCertInfo with a selector, then read
 * CertInfo, and settings made by one call are not reset before the next. A component return of 0
 * counts as success, and most failures are logged through ShowLog and turned into an empty string
 * or 0.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace NorvoBex.JSCA
{
    internal class JSCAImp : CommonCA
    {
        /// <summary>
        /// Targets for late-bound reflection calls, created together in CAInit. JsEnDecrypt carries
        /// session-key state between the set-property, invoke and get-property steps of one
        /// operation.
        /// </summary>
        private object JSReadInfo;
        private object JSsign;
        private object JSverify;
        private object JsEnDecrypt;

        /// <summary>
        /// Returned as is by GetProgID; CAInit creates the components by CLSID and does not read
        /// these strings.
        /// </summary>
        private string[] ProgIDS = new[] {"XSPDFCOMSDKEP.ActiveXCtrl.1", "CaLib.CACrypt.1"};

        public override int CAType()
        {
            return 3;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// The CAType argument is not read. Returns 1 only when all four components were created.
        /// If one fails, the ones already created stay assigned while the method logs and returns
        /// 0, so a partial set can be left behind.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID yields a type even for an unregistered CLSID, so a missing
                // component surfaces as a COM exception from Activator.CreateInstance, which the
                // catch handles.
                var Post1 = Type.GetTypeFromCLSID(new Guid("5CFC9864-E612-41D0-B564-F7872562F5D7"));
                JSReadInfo = Activator.CreateInstance(Post1);
                var Post2 = Type.GetTypeFromCLSID(new Guid("13BAEB81-CE23-40EE-911A-04550079D820"));
                JSsign = Activator.CreateInstance(Post2);
                var Post3 = Type.GetTypeFromCLSID(new Guid("DB61A0CF-C62F-454F-AA74-9235C8A08EDB"));
                JSverify = Activator.CreateInstance(Post3);
                var Post4 = Type.GetTypeFromCLSID(new Guid("F11BC838-0D56-47F4-8984-99325F03B6BB"));
                JsEnDecrypt = Activator.CreateInstance(Post4);

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("JSCA驱动初始化异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Afterwards, methods that use these fields hit a null reference inside their try blocks
        /// and return their fallback values. DataVerifyOnServer differs because it recreates
        /// JSverify when the field is null.
        /// </summary>
        public override void CAClose()
        {
            JSReadInfo = null;
            JSsign = null;
            JSverify = null;
            JsEnDecrypt = null;
        }

        /// <summary>
        /// Only turns Debug_ off on JSReadInfo; the certificate type and both certificate strings
        /// are not used. If CAInit has not filled JSReadInfo, the null reference ends in the catch
        /// and the method returns 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                JSReadInfo.GetType().InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo,
                    new object[] {0});

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("JSCA证书初始化异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // CertType 1 is also set by GetCertUnitName, GetCertConext and GetCerType, while
                // GetCertEncrypt sets 0. The value stays on the shared object for reads that do
                // not set it.
                JSReadInfo.GetType().InvokeMember("CertType", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo,
                    new object[] {1});
                // The field comes back through the CertInfo property read next, not through this
                // call's return value; selector 7 is what distinguishes this read.
                JSReadInfo.GetType().InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null,
                    JSReadInfo, new object[] {7});
                // A null CertInfo makes ToString throw, which ends in the catch and gives an empty
                // string.
                return JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null,
                    JSReadInfo, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("JSCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Picks the name out of the CertInfo text by which marker it contains, using substrings
        /// between fixed keys. Any index mismatch throws and is caught, so malformed text yields ""
        /// rather than an error.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                JSReadInfo.GetType().InvokeMember("CertType", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo,
                    new object[] {1});
                JSReadInfo.GetType().InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null,
                    JSReadInfo, new object[] {1});
                var CertInfo = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty,
                    null, JSReadInfo, new object[] { });
                // A marker at index 0 does not count because of the > 0 test. Example: "CN=x,
                // O=AB, OU=y, OID.2.5.4.45=entCert2" gives last "O=" at 6 and ", OU=" at 10, so
                // Substring(8, 10-6-2) returns "AB". If ", OU=" came before "O=", the length would
                // be negative and the catch would return "".
                if (CertInfo.ToString().LastIndexOf("OID.2.5.4.45=entCert2") > 0)
                    return CertInfo.ToString().Substring(CertInfo.ToString().LastIndexOf("O=") + 2,
                        CertInfo.ToString().LastIndexOf(", OU=") - CertInfo.ToString().LastIndexOf("O=") - 2);
                // Example: "G=Li, CN=x, OID.2.5.4.45=userCert2" gives "G=" at 0 and ", CN=" at 4,
                // so Substring(2, 2) returns "Li".
                if (CertInfo.ToString().LastIndexOf("OID.2.5.4.45=userCert2") > 0)
                    return CertInfo.ToString().Substring(CertInfo.ToString().LastIndexOf("G=") + 2,
                        CertInfo.ToString().LastIndexOf(", CN=") - CertInfo.ToString().LastIndexOf("G=") - 2);

                // With neither marker, the third '@'-separated field is returned. Text with fewer
                // than two '@' characters throws IndexOutOfRangeException, which is caught and
                // gives "".
                return CertInfo.ToString().Split('@')[2].ToString();
            }
            catch (Exception ex)
            {
                ShowLog("JSCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// CertType is not set here, so the read runs with whatever CertType the previous call on
        /// JSReadInfo left.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                JSReadInfo.GetType().InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null,
                    JSReadInfo, new object[] {5});
                var CertInfo = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty,
                    null, JSReadInfo, new object[] { });

                // Keeps the text before the first space, e.g. "X Y" gives "X". Text without a
                // space gives IndexOf -1, Substring throws, and the catch returns "".
                return CertInfo.ToString().Substring(0, CertInfo.ToString().IndexOf(" "));
            }
            catch (Exception ex)
            {
                ShowLog("JSCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// CertType is not set here either. The DN is read only when gtGetCertInfo returns 0 or
        /// null. Any other result gives "" without reading CertInfo.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            var rt = "";
            try
            {
                var infoResult = JSReadInfo.GetType().InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod,
                    null, JSReadInfo, new object[] {1});
                // Convert.ToString(null) yields an empty string, so the separate null test is what
                // accepts a null return.
                if (Convert.ToString(infoResult) == "0" || infoResult == null)
                {
                    rt = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null,
                        JSReadInfo, new object[] { }).ToString();
                    // Example: rt "CN=Bob, O=Co" with WhichDN "CN=" finds j = 0, leaving "Bob,
                    // O=Co" and then "Bob". With WhichDN "O=", j = 8 leaves "Co", which has no
                    // comma and is returned whole.
                    if (!string.IsNullOrEmpty(WhichDN))
                    {
                        // When WhichDN is found, the value starts just past the key and ends
                        // before the next comma. If WhichDN is not found, the full DN string comes
                        // back unchanged.
                        var j = rt.IndexOf(WhichDN);
                        if (j >= 0)
                        {
                            rt = rt.Substring(j + WhichDN.Length);
                            j = rt.IndexOf(",");
                            // The > 1 test keeps the whole tail when a comma sits at index 0 or 1.
                            // For example, a tail of ", x" is returned unchanged rather than cut
                            // to "".
                            if (j > 1) rt = rt.Substring(0, j);
                        }
                    }

                    return rt;
                }

                return "";
            }
            catch (Exception ex)
            {
                ShowLog("JSCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same steps as GetCertSN but with selector 8; GetCertEncrypt uses the same selector with
        /// CertType 0.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                JSReadInfo.GetType().InvokeMember("CertType", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo,
                    new object[] {1});
                JSReadInfo.GetType().InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null,
                    JSReadInfo, new object[] {8});

                return JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null,
                    JSReadInfo, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("JSCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// nDigest is not read; gtPKCS1 always gets 1 as its second argument. Only a "0" result
        /// reads the base64 signature from B64Signature, and any other result returns "". The
        /// exception log includes the original data.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                JSsign.GetType().InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JSsign,
                    new object[] {0});

                if (
                    Convert.ToString(JSsign.GetType().InvokeMember("gtPKCS1", System.Reflection.BindingFlags.InvokeMethod,
                        null, JSsign, new object[] {strData, 1})) == "0")
                    return JSsign.GetType().InvokeMember("B64Signature", System.Reflection.BindingFlags.GetProperty,
                        null, JSsign, new object[] { }).ToString();
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("JSCA签名异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Only strOrgData, strCer and StrDs reach the component; the digest, address, port and
        /// server-verify arguments are not read. Returns "1" for a component result of "0" and "0"
        /// for anything else, including exceptions.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest,
            string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                var Verify = JSverify.GetType().InvokeMember("gtVerifySignatrue", System.Reflection.BindingFlags.InvokeMethod,
                    null, JSverify, new object[] {strOrgData, strCer, StrDs, 1});
                if (Convert.ToString(Verify) == "0")
                {
                    return "1";
                }

                return "0";
            }
            catch (Exception ex)
            {
                ShowLog("JSCA验签异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData +
                        "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Uses the opposite string convention from DataVerify. Here "0" means the component
        /// returned 0, and "1" covers both a failed check and an exception. Errors go to WriteLog
        /// rather than ShowLog.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Recreating JSverify with the same CLSID as CAInit lets this method run after
                // CAClose or without CAInit.
                if (JSverify == null)
                {
                    var Post3 = Type.GetTypeFromCLSID(new Guid("DB61A0CF-C62F-454F-AA74-9235C8A08EDB"));
                    JSverify = Activator.CreateInstance(Post3);
                }

                JSverify.GetType().InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JSverify,
                    new object[] {0});
                var verifyResult = JSverify.GetType().InvokeMember("gtVerifySignatrue", System.Reflection.BindingFlags.InvokeMethod, null,
                    JSverify, new object[] {OrgDate, Cer, Ds, 1});
                // The null check comes first because ToString on a null result would throw and
                // turn into "1" through the catch anyway.
                if (verifyResult != null && verifyResult.ToString() == "0")
                    return "0";
                return "1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSCA服务器验签异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                JSReadInfo.GetType().InvokeMember("SelCertAlways", System.Reflection.BindingFlags.SetProperty, null,
                    JSReadInfo, new object[] {1});
                JSReadInfo.GetType().InvokeMember("CertType", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo,
                    new object[] {0});
                JSReadInfo.GetType().InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null,
                    JSReadInfo, new object[] {8});

                return JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null,
                    JSReadInfo, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("JSCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The branch depends on whether strCertPath names an existing file. A null or empty path
        /// makes File.Exists return false and selects the device branch. Both branches return "" on
        /// a non-zero component result or an exception.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tJSCA使用软证书加密");
                try
                {
                    JsEnDecrypt.GetType().InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt,
                        new object[] {0});

                    // Turns PEM text into bare base64. For example, "-----BEGIN
                    // CERTIFICATE-----\r\nAB\r\nCD\r\n-----END CERTIFICATE-----" becomes "ABCD".
                    // Spaces and tabs are left in.
                    var Cert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "")
                        .Replace("-----END CERTIFICATE-----", "");
                    Cert = Cert.Replace("\r", "");
                    Cert = Cert.Replace("\n", "");
                    JsEnDecrypt.GetType().InvokeMember("Base64Certificate", System.Reflection.BindingFlags.SetProperty, null,
                        JsEnDecrypt, new object[] {Cert});
                    // B64SessionKey serves as both input and output. strData is written here, and
                    // after gtEncryptSessionKey returns 0 the same property is read back as the
                    // result.
                    JsEnDecrypt.GetType().InvokeMember("B64SessionKey", System.Reflection.BindingFlags.SetProperty, null,
                        JsEnDecrypt, new object[] {strData});

                    if (
                        Convert.ToString(
                            JsEnDecrypt.GetType().InvokeMember("gtEncryptSessionKey", System.Reflection.BindingFlags.InvokeMethod,
                                null, JsEnDecrypt, new object[] { })) == "0")
                    {
                        var SessionKey = JsEnDecrypt.GetType().InvokeMember("B64SessionKey",
                            System.Reflection.BindingFlags.GetProperty, null, JsEnDecrypt, new object[] { }).ToString();
                        // Clearing Base64Certificate after success keeps the file certificate from
                        // staying on the shared JsEnDecrypt for later calls. On failure or an
                        // exception it is not cleared.
                        JsEnDecrypt.GetType().InvokeMember("Base64Certificate", System.Reflection.BindingFlags.SetProperty,
                            null, JsEnDecrypt, new object[] {""});
                        return SessionKey;
                    }

                    return "";
                }
                catch (Exception ex)
                {
                    ShowLog("JSCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tJSCA使用CA锁加密");
                try
                {
                    JsEnDecrypt.GetType().InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt,
                        new object[] {0});

                    // No certificate is set in this branch, and a Base64Certificate left by an
                    // earlier file-branch call that never reached the clearing step is not reset.
                    JsEnDecrypt.GetType().InvokeMember("B64SessionKey", System.Reflection.BindingFlags.SetProperty, null,
                        JsEnDecrypt, new object[] {strData});

                    if (
                        Convert.ToString(
                            JsEnDecrypt.GetType().InvokeMember("gtEncryptSessionKey", System.Reflection.BindingFlags.InvokeMethod,
                                null, JsEnDecrypt, new object[] { })) == "0")
                    {
                        // The certificate is read from B64Certificate and saved through WriteCert
                        // before the key is returned. If WriteCert throws, the catch returns ""
                        // even though encryption had succeeded.
                        var encCert = JsEnDecrypt.GetType().InvokeMember("B64Certificate",
                            System.Reflection.BindingFlags.GetProperty, null, JsEnDecrypt, new object[] { }).ToString();
                        WriteCert(encCert.ToString());
                        return JsEnDecrypt.GetType().InvokeMember("B64SessionKey", System.Reflection.BindingFlags.GetProperty,
                            null, JsEnDecrypt, new object[] { }).ToString().ToString();
                    }

                    return "";
                }
                catch (Exception ex)
                {
                    ShowLog("JSCA读Key加密异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Mirrors the device branch of GetEncryptSK: strData goes into B64SessionKey, and the same
        /// property is read back only when gtDecryptSessionKey returns 0.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                JsEnDecrypt.GetType().InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt,
                    new object[] {0});
                JsEnDecrypt.GetType().InvokeMember("B64SessionKey", System.Reflection.BindingFlags.SetProperty, null,
                    JsEnDecrypt, new object[] {strData});

                if (
                    Convert.ToString(
                        JsEnDecrypt.GetType().InvokeMember("gtDecryptSessionKey", System.Reflection.BindingFlags.InvokeMethod,
                            null, JsEnDecrypt, new object[] { })) == "0")
                    return JsEnDecrypt.GetType().InvokeMember("B64SessionKey", System.Reflection.BindingFlags.GetProperty,
                        null, JsEnDecrypt, new object[] { }).ToString().ToString();
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("JSCA数据解密异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds one JavaScript line per function, each added to EpCaObj.prototype and repeating
        /// the server-side call sequence. The functions act on page objects found by $$ under ids
        /// such as ReadInfo, JSsign, JSverify, JsEnDecrypt and JSAx, the ids EpClientObj emits. The
        /// [PID] token inside field ids is written literally here.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            var sb = new StringBuilder();
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('ReadInfo').Debug_ = 0;return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(7);var rtn = $$('ReadInfo').CertInfo; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            // Same marker tests as GetCertUnitName, but JavaScript substring takes an end index
            // rather than a length, so no -2 adjustment appears.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(1);var fname = $$('ReadInfo').CertInfo; if(fname.lastIndexOf('OID.2.5.4.45=entCert2') > 0){ var rtn=fname.substring(fname.lastIndexOf('O=') + 2, fname.lastIndexOf(', OU='));} else if (fname.lastIndexOf('OID.2.5.4.45=userCert2') > 0){ var rtn = fname.substring(fname.lastIndexOf('G=') + 2, fname.lastIndexOf(', CN=')); }else { var rtn = fname.split('@')[2];} $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(8);var rtn = $$('ReadInfo').CertInfo; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('ReadInfo').SelCertAlways = 1;$$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertInfo(8);var rtn = $$('ReadInfo').CertInfo; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('JSAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertSubjectIdentifier();var rtn = $$('ReadInfo').CertInfo; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('ReadInfo').gtGetCertInfo(5);var dt = $$('ReadInfo').CertInfo; var rtn=dt.substring(0,dt.indexOf(' ')); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('JSAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            // The data goes into [PID]OrgData before signing. [PID]DS receives the signature, or
            // an empty string when gtPKCS1 returns non-zero.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var b = $$('JSsign').gtPKCS1(OrgData, 1); var rtn=''; if (b == 0) { rtn=$$('JSsign').B64Signature; $$('[PID]DS').value=rtn; return rtn; }else {$$('[PID]DS').value=rtn; return rtn;}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Returns true or false, unlike the "1"/"0" and "0"/"1" strings of DataVerify and
            // DataVerifyOnServer.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");

            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('JsEnDecrypt').Debug_ = 0; $$('JsEnDecrypt').B64SessionKey = OrgData;if ($$('JsEnDecrypt').gtEncryptSessionKey() == 0) {return $$('JsEnDecrypt').B64SessionKey;}else {ThrowEx('加密失败！');}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            // A non-zero decrypt result is thrown as an Error carrying that code, and the catch
            // folds ex.description into the message.
            sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey;}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            // Returns a fixed issuer string; no certificate is read.
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = JSCA_CA OU = JSCA O = 江苏省电子商务证书认证中心有限责任公司 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // With the entCert2 marker, the code is the text after "OID.2.5.4.1=" (12 characters)
            // up to the next comma. Otherwise it is the text after "OID.2.5.4.1111=" (15
            // characters) up to the next comma.
            sb.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { $$('ReadInfo').Debug_ = 0; $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(1); var frame = $$('ReadInfo').CertInfo; var start = frame.indexOf('entCert2'); var temp; var code;if(start > 0){ start = frame.indexOf(\"OID.2.5.4.1=\"); temp = frame.substring(start + 12, frame.length); code = temp.substring(0, temp.indexOf(\",\"));} else { start = frame.indexOf(\"OID.2.5.4.1=\");temp = frame.substring(start + 12, frame.length);start = frame.indexOf(\"OID.2.5.4.1111=\"); temp = frame.substring(start + 15, frame.length);code = temp.substring(0, temp.indexOf(\",\")); } return code;}");

            // Follows the same two checks as CheckUserPin, but returns the second check's raw
            // result instead of mapping non-1 values to 0.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var rtn = $$('iWebOA').CheckUserPin(29, pwd, '');if(rtn == 1) return 1;else rtn = $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');return rtn;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return sb;
        }

        /// <summary>
        /// Emits hidden zero-size object tags. The first four CLSIDs match those CAInit creates,
        /// and their ids match the JavaScript above. The fifth adds JSAx, used by the DeviceNum and
        /// seal functions.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            var sb = new StringBuilder();
            sb.AppendLine(
                "<object classid='clsid:13BAEB81-CE23-40EE-911A-04550079D820' height='0' width='0' id='JSsign' ></object>");
            sb.AppendLine(
                "<object classid='clsid:DB61A0CF-C62F-454F-AA74-9235C8A08EDB' height='0' width='0' id='JSverify' ></object>");
            sb.AppendLine(
                "<object classid='clsid:F11BC838-0D56-47F4-8984-99325F03B6BB' height='0' width='0' id='JsEnDecrypt' ></object>");
            sb.AppendLine(
                "<object classid='clsid:5CFC9864-E612-41D0-B564-F7872562F5D7' height='0' width='0' id='ReadInfo' ></object>");
            sb.AppendLine(
                "<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return sb;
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
        /// 写证书
        /// </summary>
        /// <param name="CertContent">证书内容</param>
        private void WriteCert(string CertContent)
        {
            var certDir = "";
            try
            {
                // Tries a NorvoBex folder under the desktop startup path first. If that throws, it
                // falls back to the web application root from HttpContext. An exception in the
                // fallback is not caught here and goes to the caller.
                certDir = System.Windows.Forms.Application.StartupPath + "\\NorvoBex";
                if (!System.IO.Directory.Exists(certDir))
                    System.IO.Directory.CreateDirectory(certDir);
            }
            catch (Exception)
            {
                certDir = System.Web.HttpContext.Current.Server.MapPath("~");
                if (!System.IO.Directory.Exists(certDir))
                    System.IO.Directory.CreateDirectory(certDir);
            }

            var certFile = certDir + "\\CertContent.txt";
            try
            {
                // Deleting first lets the append below start a new file. If the delete fails, a
                // message is logged and the new content is appended after the old.
                if (System.IO.File.Exists(certFile))
                    System.IO.File.Delete(certFile);
            }
            catch (Exception)
            {
                ShowLog("删除CertContent.txt失败,生成投标文件失败");
            }

            // Only the GetBytes output is written, so the file is UTF-8 without a byte order mark.
            var stream = System.IO.File.Open(certFile, System.IO.FileMode.Append, System.IO.FileAccess.Write);
            var content = System.Text.Encoding.UTF8.GetBytes(CertContent);
            stream.Write(content, 0, content.Length);
            stream.Close();
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns 1 when either PIN check returns 1, 0 when both return something else, and 2 when
        /// an exception occurs. Callers can therefore tell a rejected PIN from a failed check.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Adding the ActiveX wrapper to a form between BeginInit and EndInit gives it a
                // container before CheckUserPin is called.
                var EOInfo = new AxIWEBOALib.AxDocEdit();
                var hostForm = new System.Windows.Forms.Form();
                EOInfo.BeginInit();
                hostForm.Controls.Add(EOInfo);
                EOInfo.EndInit();
                if (EOInfo.CheckUserPin(29, strPwd, "") == 1)
                    return 1;
                if (EOInfo.CheckUserPin(1, strPwd, "CIDC Cryptographic Service Provider For CFCA v1.0") == 1)
                    return 1;
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("JSCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Unlike the other methods, this one logs and then rethrows, so callers see the exception.
        /// The finally block disposes the control on every path.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen ax = null;
            try
            {
                ax = new AxOCXTOCHENLib.AxOcxToChen();
                ax.BeginInit();
                var Post = new System.Windows.Forms.Form();
                Post.Controls.Add(ax);
                ax.EndInit();
                // Passes 4, the same argument the JavaScript DeviceNum uses.
                var serial = ax.ReadSerial(4);
                ax.Dispose();
                return serial;
            }
            catch (Exception ex)
            {
                ShowLog("JSCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "JSCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (ax != null)
                    ax.Dispose();
            }
        }

        /// <summary>
        /// Returns 1 for the entCert2 marker, 2 for userCert2 and 0 otherwise or on any exception.
        /// These are the same tests GetCertUnitName uses to choose its parsing.
        /// </summary>
        public override int GetCerType()
        {
            try
            {
                JSReadInfo.GetType().InvokeMember("CertType", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo,
                    new object[] {1});
                JSReadInfo.GetType().InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null,
                    JSReadInfo, new object[] {1});
                var CertInfo = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty,
                    null, JSReadInfo, new object[] { });

                if (CertInfo.ToString().LastIndexOf("OID.2.5.4.45=entCert2") > 0)
                {
                    ShowLog("企业锁插入");
                    return 1;
                }
                else if (CertInfo.ToString().LastIndexOf("OID.2.5.4.45=userCert2") > 0)
                {
                    ShowLog("个人锁插入");
                    return 2;
                }
                else
                {
                    ShowLog("无法识别证书类型");
                    return 0;
                }
            }
            catch (Exception)
            {
                ShowLog("无法识别证书类型");
                return 0;
            }
        }

        /// <summary>
        /// Returns three fixed base64 values keyed by labels for the original data, the public key
        /// certificate and the signature value. Nothing here reads or builds them.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
            {
                {
                    "数据原文", "MQ=="
                },
                {
                    "数据公钥",
                    "MIID6DCCA1GgAwIBAgIIIBcGIAMRU5MwDQYJKoZIhvcNAQEFBQAwgY4xDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBmxfgs93ATEPMA0GA1UEBx4GU1dOrF4CMS8wLQYDVQQKHiZsX4LPdwF1NVtQVUZSoYvBTmaLpIvBTi1fw2cJllCNI077UWxT"
                },
                {
                    "数据签名值",
                    "q40qC0lJL+0H+bmadGANio8T+wl6hTL4qj2E9HtOk0u4+6dCep1C7AnFrFgyyjJKEO2oeKW4ndogtXH6WHsEznhwR4b08YFhU9IQON0KK7ctVY+1DuSknpCyM0DF2wDyEZYNlFzihdCM24mG95rKlGStX5Xazr27o+rSd9vUYyA="
                }
            };
        }
    }
}
