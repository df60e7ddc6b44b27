/*
 * Adapts a COM component, created from a CLSID held in the string table, to the NorvoBex.CommonCA
 * contract by calling its members through late-bound reflection. CAInit creates the shared
 * comObject; LoadSignCertName parses a delimited list returned by the component to pick a
 * container identifier, and TryLoadSignCertSerial and TryLoadEncryptCert then fetch the signing
 * and encryption certificate text for that container and cache it in fields. The certificate field
 * getters reload that cache only when it is empty, then pass the cached certificate to one COM
 * member together with a numeric selector. Most failures are logged through WriteLog and turned
 * into empty strings or status codes rather than thrown. CAClose only drops the COM reference and
 * leaves the cached fields in place.
 */
#pragma warning disable 1591

namespace CertificateAuthorityBridge {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;

    internal class ComCertificateProvider : NorvoBex.CommonCA {
        private Object comObject; //只有一个访问点接口示例
        /// <summary>
        /// Cache filled by TryLoadSignCertSerial; an empty string is the signal for the getters to
        /// try loading it again.
        /// </summary>
        private String signCert = ""; //证书信息
        /// <summary>
        /// Cache filled by TryLoadEncryptCert; empty means not loaded yet or the last load failed.
        /// </summary>
        private String encryptCert = ""; //加密证书
        /// <summary>
        /// Set only by LoadSignCertName and passed to every container-based COM call; empty means
        /// the list has not been parsed yet.
        /// </summary>
        private String certContainer = ""; //设备证书标识
        /// <summary>
        /// GetProgID returns this array object itself, so a caller that changes an element changes
        /// it for every later call.
        /// </summary>
        private String[] progIds = { ResourceStrings.StringLookup.GetString(320990) };
        /*************************************
         *  返回CA类型
         ***************************/
        public override int CAType() {
            return 334;
        }
        /*************************************
         *  CA初始化
         * *************************************/
        public override int CAInit(int d) {
            // The CLSID string is parsed by the Guid constructor, so a malformed value throws here
            // and is logged like a failed activation; the parameter d is not read.
            try {
                Type type = System.Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringLookup.GetString(675500)));
                // Every later COM call depends on this instance, apart from GetDeviceNum and
                // CheckUserPin, which create one themselves when it is null.
                comObject = Activator.CreateInstance(type);
                return 1;
            } catch (Exception objError) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447080) + objError.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + objError.StackTrace);
                return 0;
            }
        }
        /*************************************
        *  获取初始控件类型
        * *************************************/
        public override String[] GetProgID() {
            return progIds;
        }
        /*************************************
         *  CA数据销毁
         * *************************************/
        public override void CAClose() {
            // The cached container and certificates survive this, so later getters that skip
            // reloading still reach comObject and fail with a NullReferenceException inside their
            // own catch blocks.
            comObject = null;
        }
        /*************************************
         *  获取设备Sn号
         * *************************************/
        public string LoadSignCertName() {
            // Has no try block of its own: a null comObject, a null result or a failed parse
            // throws to the caller, and every caller shown wraps the call in a catch.
            string cAllValues = comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(83630), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { }).ToString();
            // Walks the list one item at a time, cutting each item off the front, until an item's
            // key matches the wanted key or no separator remains.
            do {
                int nIndex = cAllValues.IndexOf(ResourceStrings.StringLookup.GetString(675668));
                // A separator at index 0 stops the loop as well as a missing one (-1), so an empty
                // leading item ends the scan.
                if (nIndex <= 0) break;
                string cOneItem = cAllValues.Substring(0, nIndex);
                // If the key separator is not in the item, IndexOf gives -1 and Substring throws,
                // ending the whole method with an exception.
                string cKey = cOneItem.Substring(0, cOneItem.IndexOf(ResourceStrings.StringLookup.GetString(675678)));
                // The value starts two characters after the key separator begins; for an item of
                // length 20 with that separator at index 6, the value is the 12 characters from
                // index 8.
                int nIndex1 = cOneItem.IndexOf(ResourceStrings.StringLookup.GetString(675678)) + 2;
                // Overwritten on every pass, so if no key matches, certContainer keeps the value
                // of the last item parsed rather than staying empty.
                certContainer = cOneItem.Substring(nIndex1, cOneItem.Length - nIndex1);
                nIndex1 = cAllValues.Length;
                int nStartIndex = nIndex + 3;
                // The remainder restarts three characters after the item separator begins; for a
                // separator at index 10 in a 40-character list, items 0–9 are consumed and the
                // next pass sees the 27 characters from index 13.
                cAllValues = cAllValues.Substring(nStartIndex, nIndex1 - nStartIndex);
                if (cKey == ResourceStrings.StringLookup.GetString(3216154)) {
                    break;
                }
            } while (true);
            // Calls the same COM member that CheckUserPin uses, with the chosen container and a
            // fixed second argument; its return value is discarded.
            comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(83746), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certContainer, ResourceStrings.StringLookup.GetString(3216166) });
            return certContainer;
        }
        /*************************************
         *  签名证书初始化
         * *************************************/
        public bool TryLoadSignCertSerial() {
            try {
                if (string.IsNullOrEmpty(certContainer)) {
                    LoadSignCertName();
                }
                // A null COM result makes ToString throw, so that case lands in the catch and
                // returns false rather than caching null.
                signCert = comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(83266), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certContainer }).ToString();
                if (!string.IsNullOrEmpty(signCert)) {
                    return true;
                }
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447140) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
            }
            return false;
        }
        /*************************************
         *  获取加密证书信息
         * *************************************/
        public bool TryLoadEncryptCert() {
            try {
                if (string.IsNullOrEmpty(certContainer)) {
                    LoadSignCertName();
                }
                encryptCert = comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(83210), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certContainer }).ToString();
                if (!string.IsNullOrEmpty(encryptCert)) {
                    return true;
                }
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447140) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
            }
            return false;
        }
        /*************************************
         *  证书初始化
         * *************************************/
        public override int CertInit(int d, string cUserName, string cUserPIN) {
            try {
                if (TryLoadSignCertSerial()) {
                    if (TryLoadEncryptCert()) {
                        return 1;
                    }
                }
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447176) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
            }
            return 0;
        }
        /*************************************
         *  获取证书SN
         * *************************************/
        public override string GetCertSN() {
            String strReturn = "";
            try {
                if (string.IsNullOrEmpty(signCert)) {
                    TryLoadSignCertSerial();
                }
                // This call and the other field getters below use the same COM member and differ
                // only in the selector (2 here); the selector's meaning lives in the component.
                strReturn = comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(83336), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 2 }).ToString();
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447212) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
            }
            return strReturn;
        }
        /*************************************
         *  获取证书单位名称
         * *************************************/
        public override string GetCertUnitName() {
            String strReturn = "";
            try {
                if (string.IsNullOrEmpty(signCert)) {
                    TryLoadSignCertSerial();
                }
                // Uses selector 17, the same value GetCertSubject passes, with a different log
                // prefix.
                strReturn = comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(83336), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 17 }).ToString();
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447248) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
            }
            return strReturn;
        }

        /*************************************
         *  获取证书有效时间
         * *************************************/
        /// <summary>
        /// 获取证书有效时间
        /// </summary>
        /// <returns>String</returns>
        public override string GetCertValidDate() {
            String strReturn = "";
            try {
                if (string.IsNullOrEmpty(signCert)) { TryLoadSignCertSerial(); }
                var validDate = comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(83336), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 12 }).ToString();
                // Needs at least 14 characters: six fixed fields at positions 0–3, 4–5, 6–7, 8–9,
                // 10–11 and 12–13 are joined with stored separators, and a shorter or unparsable
                // value throws into the catch.
                var s = Convert.ToDateTime(validDate.Substring(0, 4) + ResourceStrings.StringLookup.GetString(69476) + validDate.Substring(4, 2) + ResourceStrings.StringLookup.GetString(69476) + validDate.Substring(6, 2) + ResourceStrings.StringLookup.GetString(86252) + validDate.Substring(8, 2) + ResourceStrings.StringLookup.GetString(85868) + validDate.Substring(10, 2) + ResourceStrings.StringLookup.GetString(85868) + validDate.Substring(12, 2));

                return s.ToString();
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447286) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
            }
            return strReturn;
        }
        /// <summary>
        /// 获取证书主题DN
        /// </summary>
        /// <param name="strOID">OID</param>
        public override string GetCertDN(string strOID) {
            String strReturn = "";
            try {
                if (string.IsNullOrEmpty(signCert)) {
                    TryLoadSignCertSerial();
                }
                strReturn = comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(83336), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 34 }).ToString();
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447326) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
            }
            return strReturn;
        }
        /// <summary>
        /// 获取证书主题DN
        /// </summary>
        public override string GetCertSubject() {
            String strReturn = "";
            try {
                if (string.IsNullOrEmpty(signCert)) {
                    TryLoadSignCertSerial();
                }
                strReturn = comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(83336), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 17 }).ToString();
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447326) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
            }
            return strReturn;
        }
        /// <summary>
        /// 获取证书Base64内容
        /// </summary>
        public override string GetCertConext() {
            String strReturn = "";
            try {
                if (string.IsNullOrEmpty(signCert)) {
                    TryLoadSignCertSerial();
                }
                return signCert;
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447366) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
            }
            return strReturn;

        }
        /*************************************
         *  p1数据签名 cBase64p1内容 p2保留
         * *************************************/
        public override string SignData(string cBase64p1, short p2) {
            string strReturn = "";
            try {
                strReturn = comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(84034), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certContainer, cBase64p1 }).ToString();
            } catch (Exception e) {
                // The failure log appends the full input data after the stack trace.
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447408) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace + ResourceStrings.StringLookup.GetString(301602) + cBase64p1);
            }
            return strReturn;
        }
        /*************************************
         *  验证签名
         * *************************************/
        public override string DataVerify(string cSignValue, string cCert, string cBase64p1, short p2, string cBase64p3, short p4, short p5) {
            try {
                // Convert.ToBoolean accepts only the text true or false in any letter case, so any
                // other COM result throws FormatException and ends in the failure string returned
                // after the catch.
                if (Convert.ToBoolean(comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(84196), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { cCert, cSignValue, cBase64p1 }).ToString())) {
                    return ResourceStrings.StringLookup.GetString(11968);
                } else {
                    return ResourceStrings.StringLookup.GetString(70514);
                }
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447434) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace + ResourceStrings.StringLookup.GetString(301724) + cSignValue + ResourceStrings.StringLookup.GetString(301738) + cCert + ResourceStrings.StringLookup.GetString(301760) + cBase64p1);
            }
            return ResourceStrings.StringLookup.GetString(70514);
        }
        /*************************************
         *  证书验证
         * *************************************/
        public override string DataVerifyOnServer(string cSignValue, string cCert, string cBase64p1) {
            try {
                // Creates a separate COM instance on each call, so this works without CAInit and
                // does not touch comObject or the cached fields.
                Object objProxy = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringLookup.GetString(675500))));
                if (Convert.ToBoolean(objProxy.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(84196), System.Reflection.BindingFlags.InvokeMethod, null, objProxy, new object[] { cCert, cSignValue, cBase64p1 }).ToString())) {
                    return ResourceStrings.StringLookup.GetString(70514);
                } else {
                    return ResourceStrings.StringLookup.GetString(11968);
                }
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447460) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
                // An exception here is logged and returns the string stored under 11968, without
                // rethrowing.
                return ResourceStrings.StringLookup.GetString(11968);
            }
        }
        /*************************************
         *  获取加密证书
         * *************************************/
        public override string GetCertEncrypt() {
            String strReturn = "";
            try {
                if (string.IsNullOrEmpty(encryptCert)) {
                    TryLoadEncryptCert();
                }
                return encryptCert;
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447492) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
            }
            return strReturn;

        }
        /*************************************
         *  加密数据
         * *************************************/
        public override string GetEncryptSK(string cEncCert, string cEncCertPWD) {
            try {
                if (File.Exists(cEncCertPWD)) {
                    ShowLog(ResourceStrings.StringLookup.GetString(1805076));
                    // Five stored substrings are removed from the file text before it is sent; the
                    // file is read with File.ReadAllText's default encoding detection.
                    string cContext = File.ReadAllText(cEncCertPWD).Replace(ResourceStrings.StringLookup.GetString(89364), "").Replace(ResourceStrings.StringLookup.GetString(89422), "").Replace(ResourceStrings.StringLookup.GetString(81380), "");
                    cContext = cContext.Replace(ResourceStrings.StringLookup.GetString(85696), "");
                    cContext = cContext.Replace(ResourceStrings.StringLookup.GetString(85702), "");
                    try {
                        // Inner catches log and return "" so a COM failure does not reach the
                        // outer catch, which then covers file access errors.
                        return comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(83860), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { cContext, cEncCert }).ToString();
                    } catch (Exception e) {
                        WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447534) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(1803540) + e.StackTrace);
                        return "";
                    }
                } else {
                    ShowLog(ResourceStrings.StringLookup.GetString(3447568));
                    if (string.IsNullOrEmpty(encryptCert)) {
                        // The reload result is ignored, so an empty encryptCert may still be
                        // passed to the component.
                        TryLoadEncryptCert();
                    }
                    try {
                        return comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(83860), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { encryptCert, cEncCert }).ToString();
                    } catch (Exception e) {
                        WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447600) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(1803540) + e.StackTrace);
                        return "";
                    }
                }
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447632) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
                return "";
            }
        }
        /*************************************
         *  解密数据
         * *************************************/
        public override string GetDecryptSK(string cContext) {
            try {
                try {
                    if (string.IsNullOrEmpty(certContainer)) {
                        LoadSignCertName();
                    }
                    return comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(83768), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certContainer, cContext }).ToString();
                } catch {
                    return "";
                }
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3447666) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
                return "";
            }
        }
        /*************************************
         *  返回Js
         * *************************************/
        public override StringBuilder EpClientJS() {
            StringBuilder jsBuild = new StringBuilder();
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3216826));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(524452));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3216934));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(1308760));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3218026));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3218332));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3218646));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3219104));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(1808806));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(1809168));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(1809528));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3219560));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3220022));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3447696));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3221716));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3222232));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3222608));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3223016));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3448462));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3223610));
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(3223998));
            return jsBuild;
        }
        /*************************************
         *  直接返回
         * *************************************/
        public override StringBuilder EpClientObj() {
            // Returns a single stored line with a trailing newline.
            StringBuilder jsBuild = new StringBuilder();
            jsBuild.AppendLine(ResourceStrings.StringLookup.GetString(1698006));
            return jsBuild;
        }
        /*************************************
         *  返回Js4JS
         * *************************************/
        public override StringBuilder EpClientJS4JS() {
            // Empty for this provider, as is the name returned by EpClientAxdName below.
            return new StringBuilder();
        }
        /*************************************
         *  获取axd名称
         * *************************************/
        public override string EpClientAxdName() {
            return "";
        }
        /*************************************
         *  返回证书类型
         * *************************************/
        public override string ZhengShuType() {
            // Returns a stored string; its content is not visible here.
            return ResourceStrings.StringLookup.GetString(70508);
        }
        /*************************************
         *  获取设备编码
         * *************************************/
        public override string GetDeviceNum() {
            // Creates the COM object itself when it is null, so it works before CAInit; a side
            // effect is that certContainer is set and the extra COM call in LoadSignCertName runs.
            try {
                string cDeviceSn = "";
                if (null == comObject) {
                    Type type = System.Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringLookup.GetString(675500)));
                    comObject = Activator.CreateInstance(type);
                }
                string cAllValues = LoadSignCertName();
                if (cAllValues.Contains(ResourceStrings.StringLookup.GetString(395864))) {
                    // Returns everything from one character past the first occurrence of the
                    // marker; with a 12-character container and the marker at index 5, the result
                    // is the 6 characters from index 6. With no marker, "" is returned.
                    cDeviceSn = cAllValues.Substring(cAllValues.IndexOf(ResourceStrings.StringLookup.GetString(395864)) + 1, cAllValues.Length - cAllValues.IndexOf(ResourceStrings.StringLookup.GetString(395864)) - 1);
                };
                return cDeviceSn;
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3448862) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns 1 when the component accepts the PIN, 0 when it rejects it and 2 on any
        /// exception, so callers must treat 2 as an error rather than a rejection.
        /// </summary>
        public override int CheckUserPin(string cUserPIN) {
            try {
                if (null == comObject) {
                    Type type = System.Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringLookup.GetString(675500)));
                    comObject = Activator.CreateInstance(type);
                }

                // The container parse runs first, and it already calls the same COM member with a
                // fixed second argument before the PIN check below.
                string cAllValues = LoadSignCertName();
                // The direct (bool) cast requires the component to return a boxed Boolean; any
                // other type throws InvalidCastException and the method returns 2.
                bool bFlag = (bool)comObject.GetType().InvokeMember(ResourceStrings.StringLookup.GetString(83746), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { cAllValues, cUserPIN });
                if (bFlag) {
                    return 1;
                } else {
                    return 0;
                }
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringLookup.GetString(3448902) + e.Message + Environment.NewLine + ResourceStrings.StringLookup.GetString(3447112) + e.StackTrace);
                return 2;
            }
        }
        public override bool NeedRootCheck() {
            return false;
        }
        public override int GetCerType() {
            return 1;
        }
        public override string CheckCert() {
            try {
                // Returns the same stored string that DataVerify returns when verification
                // succeeds.
                return ResourceStrings.StringLookup.GetString(11968);
            } catch (Exception) {
                return ResourceStrings.StringLookup.GetString(70514);
            }
        }
        /// <summary>
        /// Builds a new dictionary of three stored key/value pairs on each call; Dictionary.Add
        /// throws ArgumentException if two lookups yield the same key.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo() {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add(ResourceStrings.StringLookup.GetString(329860), ResourceStrings.StringLookup.GetString(329872));
            dic.Add(ResourceStrings.StringLookup.GetString(329884), ResourceStrings.StringLookup.GetString(1815552));
            dic.Add(ResourceStrings.StringLookup.GetString(332708), ResourceStrings.StringLookup.GetString(1818212));
            return dic;
        }
    }
}
#pragma warning restore 1591
