/*
 * Adapts a COM component, created from a CLSID held in the string table, to the NorvoBex.CommonCA
 * contract by calling its members through late-bound reflection. CAInit must run first to create
 * comInstance. CertInit then picks a certificate identifier into certificateId, which most later
 * calls pass as their first argument. COM failures are mostly caught, logged with message and
 * stack trace through ShowLog, and turned into a fallback result such as "", 0 or 2; GetDeviceNum
 * instead rethrows. Other members return fixed text built from string-table entries, or drive
 * ActiveX controls parented to a Form that is never displayed.
 */
using log4net;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace CaProviders {
    class ComCertificateProvider : NorvoBex.CommonCA {
        /// <summary>
        /// Late-bound COM object set by CAInit and cleared by CAClose. While it is null, any method
        /// that uses it throws inside its try block and returns its fallback value.
        /// </summary>
        protected object comInstance;
        /// <summary>
        /// Identifier chosen by CertInit and passed to most COM calls. It is null until CertInit
        /// assigns it, and it keeps its previous value when CertInit finds no matching pair.
        /// </summary>
        protected string certificateId;
        /// <summary>
        /// Two string-table ProgIDs, filled once by the constructor.
        /// </summary>
        private string[] progIds;
        //返回COM对象类型
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType() {
            return 27;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID() {
            // Returns the array itself rather than a copy, so a caller that writes into it changes
            // what later calls receive.
            return progIds;
        }
        //初始化
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int i) {
            try {
                // The same CLSID is resolved again in DataVerifyOnServer. A malformed GUID or an
                // unregistered class throws; the catch logs it and returns 0 and leaves
                // comInstance as it was.
                Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(528608)));
                comInstance = Activator.CreateInstance(comType);
                return 1;
            } catch(Exception exp) {
                ShowLog(StringTable.StringTable.GetString2(528684) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + exp.StackTrace);
                return 0;
            }
        }
        //关闭对象
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose() {
            // Only drops the reference, and the runtime releases the COM object later. Until
            // CAInit runs again, calls that need comInstance fall into their catch blocks.
            comInstance = null;
        }
        //初始化
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int i, string p, string certBase64) {
            try {
                // Calls a parameterless member, then parses the string form of its result in one
                // of two ways.
                object aoData = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79576), BindingFlags.InvokeMethod, null, comInstance, new object[] { });
                // IndexOf > 0 requires the separator somewhere after position 0. A result that
                // contains no separator, or has it only at the start, goes to the else branch and
                // is stored whole.
                if(aoData.ToString().IndexOf(StringTable.StringTable.GetString2(450380)) > 0) {
                    // Regex.Split treats the separator as a case-insensitive regular expression.
                    // Example with separator "#": "X#Y#Y" splits into [X, Y, Y], and the loop
                    // finds pieces 1 and 2 equal and stores Y. When no two neighbouring pieces
                    // match, certificateId is left untouched.
                    string[] sFind = Regex.Split(aoData.ToString(), StringTable.StringTable.GetString2(450380), RegexOptions.IgnoreCase);
                    for(int j = 0; j < sFind.Length - 1; j++) {
                        if(sFind[j] == sFind[j + 1]) {
                            certificateId = sFind[j];
                            break;
                        }
                    }
                } else {
                    certificateId = aoData.ToString();
                }
                return 1;
            } catch(Exception exp) {
                ShowLog(StringTable.StringTable.GetString2(528744) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + exp.StackTrace);
                return 0;
            }
        }
        //获取证书序列号
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN() {
            try {
                // Two-step lookup shared with GetCertValidDate and GetCertDN. The first member
                // fetches text for certificateId, the same call that GetCertConext returns. The
                // second member takes that text plus a selector number, and only the selector
                // differs between the three methods: 2 here.
                object aoData = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, comInstance, new object[] {certificateId});
                return comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, comInstance, new object[] {aoData.ToString(),2 }).ToString();
            } catch(Exception exp) {
                ShowLog(StringTable.StringTable.GetString2(528776) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + exp.StackTrace);
                return "";
            }
        }
        //获取证书单位
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName() {
            try {
                // Unlike the other field getters, this passes certificateId straight to the
                // member, with selector 1, instead of the fetched certificate text.
                return comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79542), BindingFlags.InvokeMethod, null, comInstance, new object[] { certificateId,1}).ToString();
            } catch(Exception exp) {
                ShowLog(StringTable.StringTable.GetString2(528812) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + exp.StackTrace);
                return "";
            }
        }
        //获取证书有效期
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate() {
            try {
                // Same two-step lookup as GetCertSN, with selector 18.
                object aoData = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, comInstance, new object[] { certificateId });
                return comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, comInstance, new object[] { aoData.ToString(),18 }).ToString();
            } catch(Exception exp) {
                ShowLog(StringTable.StringTable.GetString2(528850) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + exp.StackTrace);
                return "";
            }
        }

        //获取证书DN
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string issueDN) {
            try {
                // Same two-step lookup as GetCertSN, with selector 32.
                object aoData = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, comInstance, new object[] { certificateId });
                return comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, comInstance, new object[] { aoData.ToString(), 32 }).ToString();
            } catch(Exception exp) {
                ShowLog(StringTable.StringTable.GetString2(528890) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + exp.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext() {
            try {
                // Returns the string form of the first step used by the serial, validity and DN
                // getters.
                object certbase64 = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, comInstance, new object[] { certificateId });
                return certbase64.ToString();
            } catch(Exception exp) {
                ShowLog(StringTable.StringTable.GetString2(528930) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + exp.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string source, short sType) {
            try {
                // Sends certificateId and source, in that order, to a single member. On failure
                // the log line also records source.
                return comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79980), BindingFlags.InvokeMethod, null, comInstance, new object[] { certificateId, source }).ToString();
            } catch(Exception exp) {
                ShowLog(StringTable.StringTable.GetString2(528972) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + exp.StackTrace + StringTable.StringTable.GetString2(94638) + source);
                return "";
            }
        }
        //验证签名结果
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string x, string x2, string y, short len, string sign, short ValueType, short SourceType) {
            try {
                // The member receives x2, x, y in that order. True returns entry 11324, and false
                // returns 69826. A non-bool result fails the cast and, like any other exception,
                // also returns 69826.
                if((bool)comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(80142), BindingFlags.InvokeMethod, null, comInstance, new object[] { x2, x, y })) {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            } catch(Exception exp) {
                ShowLog(StringTable.StringTable.GetString2(528998) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + exp.StackTrace + StringTable.StringTable.GetString2(94760) + x + StringTable.StringTable.GetString2(94774) + x2 + StringTable.StringTable.GetString2(94796) + y);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string x, string x2, string y) {
            try {
                //得到类型

                object ao = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(528608))));
                // Builds a separate instance from the same CLSID, so it does not need CAInit or
                // comInstance. Here true returns 69826 and false 11324, the opposite assignment to
                // DataVerify. An exception returns "" instead of either entry.
                if((bool)ao.GetType().InvokeMember(StringTable.StringTable.GetString2(80142), BindingFlags.InvokeMethod, null, ao, new object[] { x2, x, y })) {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            } catch(Exception exp) {
                ShowLog(StringTable.StringTable.GetString2(529024) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + exp.StackTrace);
                return "";
            }
        }
        //证书加密证书
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt() {
            try {
                // The same member supplies the base64 source text in GetEncryptSK's certificate
                // branch.
                object ao = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), BindingFlags.InvokeMethod, null, comInstance, new object[] { certificateId });
                
                return ao.ToString();
            } catch(Exception exp) {
                ShowLog(StringTable.StringTable.GetString2(529056) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + exp.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string skID, string p10) {
            string encryptSK;
            // p10 is taken as a file path, and whether the file exists selects the key-generation
            // route.
            if(System.IO.File.Exists(p10)) {
                //证书不为空
                ShowLog(StringTable.StringTable.GetString2(529098));
                // File.Exists and ReadAllText run outside the try, so a read error reaches the
                // caller instead of being logged. Two string-table substrings are stripped before
                // the text is used as the first generation argument.
                string pin = System.IO.File.ReadAllText(p10).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                // On the same instance, the setup member is called with 0x00001002, then the
                // generation member with (pin, skID).
                try {
                    //初始化CSP
                    comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79942), BindingFlags.InvokeMethod, null, comInstance, new object[] { 0x00001002 });
                    //生成密钥
                    encryptSK = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(529130), BindingFlags.InvokeMethod, null, comInstance, new object[] { pin, skID }).ToString();
                } catch(Exception exp) {
                    ShowLog(StringTable.StringTable.GetString2(529184) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + exp.StackTrace);
                    return "";
                }
            } else {
                // Without the file, key generation starts from the certificate fetched for
                // certificateId.
                ShowLog(StringTable.StringTable.GetString2(529218));
                try {
                    //得到对称密钥
                    object base64 = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), BindingFlags.InvokeMethod, null, comInstance, new object[] { certificateId });
                    // Field selector 3 on the fetched text. Its result is compared with a
                    // string-table entry to choose the setup flag.
                    string mypin = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, comInstance, new object[] { base64.ToString(), 3 }).ToString();
                    // Both branches make the same setup and generation calls with the same
                    // generation arguments. Only the setup flag differs: 0x00000101 on a match and
                    // 0x00000311 otherwise.
                    if(mypin == StringTable.StringTable.GetString2(81524)) {
                        //为快速开始对称密钥
                        comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79898), BindingFlags.InvokeMethod, null, comInstance, new object[] { 0x00000101 });
                        encryptSK = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(529130), BindingFlags.InvokeMethod, null, comInstance, new object[] { base64.ToString(), skID }).ToString();//生成密钥
                    } else {
                        //为连体开始对称密钥
                        comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79898), BindingFlags.InvokeMethod, null, comInstance, new object[] { 0x00000311 });
                        encryptSK = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(529130), BindingFlags.InvokeMethod, null, comInstance, new object[] { base64.ToString(), skID }).ToString();
                    }
                } catch(Exception exp) {
                    ShowLog(StringTable.StringTable.GetString2(529250) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + exp.StackTrace);
                    return "";
                }
            }
            // Every path that reaches here has assigned encryptSK, because each catch returns
            // early.
            return encryptSK;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encStr) {
            try {
                // Passes certificateId and the encrypted text to one member and returns its string
                // form.
                return comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(223216), BindingFlags.InvokeMethod, null, comInstance, new object[] { certificateId, encStr }).ToString();
            } catch(Exception exp) {
                ShowLog(StringTable.StringTable.GetString2(529284) + exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + exp.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS() {
            StringBuilder sb = new StringBuilder();
            // UseCustomLayOut, a base-class member, picks one of two 19-entry line sets. The two
            // sets share the first two entries, the eleventh and the last seven. They differ in
            // entries three to ten and in the twelfth.
            if(UseCustomLayOut) {
                sb.AppendLine(StringTable.StringTable.GetString2(223328));
                sb.AppendLine(StringTable.StringTable.GetString2(529314));
                sb.AppendLine(StringTable.StringTable.GetString2(224164));
                sb.AppendLine(StringTable.StringTable.GetString2(224742));
                sb.AppendLine(StringTable.StringTable.GetString2(225124));
                sb.AppendLine(StringTable.StringTable.GetString2(225490));
                sb.AppendLine(StringTable.StringTable.GetString2(225866));
                sb.AppendLine(StringTable.StringTable.GetString2(226124));
                sb.AppendLine(StringTable.StringTable.GetString2(226696));
                sb.AppendLine(StringTable.StringTable.GetString2(226956));
                sb.AppendLine(StringTable.StringTable.GetString2(530068));
                sb.AppendLine(StringTable.StringTable.GetString2(530338));
                sb.AppendLine(StringTable.StringTable.GetString2(227874));
                sb.AppendLine(StringTable.StringTable.GetString2(228290));
                sb.AppendLine(StringTable.StringTable.GetString2(228758));
                sb.AppendLine(StringTable.StringTable.GetString2(229226));
                sb.AppendLine(StringTable.StringTable.GetString2(530768));
                sb.AppendLine(StringTable.StringTable.GetString2(531150));
                sb.AppendLine(StringTable.StringTable.GetString2(531686));
            } else {
                sb.AppendLine(StringTable.StringTable.GetString2(223328));
                sb.AppendLine(StringTable.StringTable.GetString2(529314));
                sb.AppendLine(StringTable.StringTable.GetString2(230896));
                sb.AppendLine(StringTable.StringTable.GetString2(231552));
                sb.AppendLine(StringTable.StringTable.GetString2(231990));
                sb.AppendLine(StringTable.StringTable.GetString2(232438));
                sb.AppendLine(StringTable.StringTable.GetString2(232892));
                sb.AppendLine(StringTable.StringTable.GetString2(233238));
                sb.AppendLine(StringTable.StringTable.GetString2(317490));
                sb.AppendLine(StringTable.StringTable.GetString2(234210));
                sb.AppendLine(StringTable.StringTable.GetString2(530068));
                sb.AppendLine(StringTable.StringTable.GetString2(532022));
                sb.AppendLine(StringTable.StringTable.GetString2(227874));
                sb.AppendLine(StringTable.StringTable.GetString2(228290));
                sb.AppendLine(StringTable.StringTable.GetString2(228758));
                sb.AppendLine(StringTable.StringTable.GetString2(229226));
                sb.AppendLine(StringTable.StringTable.GetString2(530768));
                sb.AppendLine(StringTable.StringTable.GetString2(531150));
                sb.AppendLine(StringTable.StringTable.GetString2(531686));
            }

            return sb;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj() {
            StringBuilder sb = new StringBuilder();
            // A new builder is made on each call, so a caller may append to it without affecting
            // later results.
            sb.AppendLine(StringTable.StringTable.GetString2(235314));
            sb.AppendLine(StringTable.StringTable.GetString2(235544));
            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName() {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS() {
            // Returns an empty builder rather than null, so callers can append or check Length
            // without a null test.
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType() {
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string PIN) {
            try {
                // The ActiveX control is initialized with the BeginInit, parent, EndInit sequence
                // that Windows Forms uses for AxHost controls. The Form only serves as its parent.
                AxIWEBOALib.AxDocEdit doc = new AxIWEBOALib.AxDocEdit();
                Form aForm = new Form();
                ((System.ComponentModel.ISupportInitialize)(doc)).BeginInit();
                aForm.Controls.Add(doc);
                ((System.ComponentModel.ISupportInitialize)(doc)).EndInit();
                // Returns 1 only when the control answers exactly 1, and any other answer gives 0.
                // An exception gives 2, so callers can tell a failed check apart from a refused
                // PIN.
                if(doc.CheckUserPin(1, PIN, StringTable.StringTable.GetString2(478134)) == 1) {
                    return 1;
                }
                return 0;
            } catch(Exception jj) {
                ShowLog(StringTable.StringTable.GetString2(532520) + jj.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + jj.StackTrace);
                return 2;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum() {
            AxOCXTOCHENLib.AxOcxToChen doc = null;
            try {
                doc = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(doc)).BeginInit();

                Form aForm = new Form();
                aForm.Controls.Add(doc);
                ((System.ComponentModel.ISupportInitialize)(doc)).EndInit();
                // Reads with argument 4 and disposes the control before returning. A null answer
                // becomes "", so the success path never returns null.
                string deviceNum = doc.ReadSerial(4);
                doc.Dispose();
                if(deviceNum == null) {
                    deviceNum = "";
                }
                return deviceNum;
            } catch(Exception jj) {
                ShowLog(StringTable.StringTable.GetString2(532554) + jj.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(528716) + jj.StackTrace);
                // Unlike most methods here, the failure is logged and then thrown on, so callers
                // must handle it.
                throw jj;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType() {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ComCertificateProvider() {
            // The constructor only fills the ProgID array and never touches COM, so a provider can
            // be created even where the component is not registered.
            progIds = new string[] { StringTable.StringTable.GetString2(113970), StringTable.StringTable.GetString2(238364) };
        }
    }
}
