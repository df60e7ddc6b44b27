/*
 * Wraps a COM component, created from a fixed class ID and driven only through late-bound
 * reflection calls, behind the CommonCA overrides for certificate lookup, signing, verification
 * and private-key decryption. CAInit must run first to create the component in _CA. Every other
 * call reaches it through InvokeMember, with member names taken from the string table. Most
 * certificate operations start from GetCertId, which parses an index out of the component's reply,
 * then fetch a certificate object and read fields from it by numeric selector. Signing and
 * decryption share a cached PIN that is prompted for once and dropped when verification fails, and
 * the remaining members emit fixed HTML and script text for a browser page.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.IO;
using System.Web;

namespace CaProviderBridge
{
    // <summary>
    // CA类型 数据证书
    // </summary>
    [Obsolete("作废，具体咨询CA组")]
    class LegacyCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Cached PIN shared by SignData and GetDecryptSK; an empty value means the next of those
        /// calls shows the PIN dialog. CertInit resets it, and so does a rejected PIN, so the user
        /// is asked again.
        /// </summary>
        private string m_PinCode = "";
        /// <summary>
        /// Late-bound component instance, set by CAInit and cleared by CAClose, and held as object
        /// so every call goes through reflection. While it is null, any method that uses it throws
        /// inside its try and returns its failure value.
        /// </summary>
        private object _CA;
        /// <summary>
        /// Two registration names read from the string table. GetProgID hands back this same array
        /// instance, so a caller that writes into it changes the field.
        /// </summary>
        private string[] _ProgIDs = new string[] { StringTable.StringTable.GetString2(277736), StringTable.StringTable.GetString2(114026) };

        // <summary>
        // 创建对象
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Int32 CAType()
        {
            // Fixed type code for this provider, returned unconditionally.
            return 39;
        }

        // <summary>
        // 获取对象注册名，先按第1个进行创建，如失败则按第2个进行创建
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return _ProgIDs;
        }

        // <summary>
        // 根据配置结果与类型构造生成操作对象CA（调用控件）
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int cert_type)
        {
            try
            {
                // Whether the lookup yields no type or one that cannot be instantiated, the
                // failure surfaces at CreateInstance and lands in the catch below.
                Type t = Type.GetTypeFromCLSID(new Guid("40F89F31-B8E7-4F49-8703-B7C0AE43472E"), false);
                _CA = Activator.CreateInstance(t);
                return 1;
            }
            catch (System.Exception e)
            {
                // On failure _CA keeps whatever it held before and 0 is returned; 1 means a new
                // instance was created.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CA组件创建失败，原因：" + e.Message + "\r\n异常信息:\r\n" + e.StackTrace);
                return 0;
            }
        }

        // <summary>
        // 释放对象, 不能省，亦会导致不同实例出现私钥错误问题
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // After this, every method that uses _CA hits its catch and returns its failure value
            // until CAInit runs again.
            _CA = null;
        }

        // <summary>
        // 根据配置结果与类型，初始化CA（签名证书/加密证书）
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int cert_type, string cert_version, string cert_mode)
        {
            try
            {
                // The only effect is clearing the cached PIN, so the next SignData or GetDecryptSK
                // prompts again.
                this.m_PinCode = "";
                return 1;
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "初始化证书失败，原因：" + e.Message + "\r\n异常信息:\r\n" + e.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        //获取证书索引
        public string GetCertId()
        {
            try
            {
                // Asks the component for its raw index string. A null _CA or a failed call throws
                // into the catch, which shows the reinsertion prompt instead of logging.
                string m_varCertIndex = this._CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79576), System.Reflection.BindingFlags.InvokeMethod, null, this._CA, new object[] { }).ToString();

                // Parsing keeps the text before the first "00000" run, then drops everything up to
                // the first bar plus the one character after it. Example: "AB| K7200000" has
                // "00000" at 7, giving "AB| K72"; the bar is at 2, so Substring(4, 7 - 2 - 2)
                // yields "K72". If "00000" is absent, IndexOf gives -1, Substring throws, and the
                // catch returns "".
                int i = m_varCertIndex.IndexOf("00000");
                string aaa = m_varCertIndex.Substring(0, i);
                return aaa.Substring(aaa.IndexOf("|") + 2, aaa.Length - aaa.IndexOf("|") - 2).ToString();
            }
            catch (System.Exception)
            {
                ShowLog("请重新插入ukey或请确认您已经插入有效ukey");
                return "";
            }
        }

        // <summary>
        // 获取证书序列号-证书唯一标示，注意删除两边的0x
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Fetches the certificate object for the current index. An empty string form is
                // treated as no certificate: it is reported to the user and "" is returned without
                // logging.
                System.Object m_objCert = _CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod, null, _CA, new object[] { GetCertId() });
                if (m_objCert.ToString() == "")
                {
                    ShowLog(StringTable.StringTable.GetString2(450442));
                    return "";
                }
                // The other getters use the same field-reading member with a different numeric
                // selector; here the selector is 2.
                return _CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), System.Reflection.BindingFlags.InvokeMethod, null, _CA, new object[] { m_objCert, 2 }).ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书序列号失败，原因：" + e.Message + "\r\n异常信息:\r\n" + e.StackTrace);
                return "";
            }
        }

        // <summary>
        // 获取证书持有者
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                System.Object m_objCert = _CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod, null, _CA, new object[] { GetCertId() });
                if (m_objCert.ToString() == "")
                {
                    ShowLog(StringTable.StringTable.GetString2(450442));
                    return "";
                }
                // Same lookup and empty check as GetCertSN; only the field selector differs, here
                // 14.
                return _CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), System.Reflection.BindingFlags.InvokeMethod, null, _CA, new object[] { m_objCert, 14 }).ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书持有者失败，原因：" + e.Message + "\r\n异常信息:\r\n" + e.StackTrace);
                return "";
            }
        }

        // <summary>
        // 获取证书有效期
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // Unlike GetCertSN there is no empty-certificate check, so a failing lookup or
                // read shows up only as an exception and a logged error.
                System.Object m_objCert = _CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod, null, _CA, new object[] { GetCertId() });
                System.Object m_dtEndTime = _CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), System.Reflection.BindingFlags.InvokeMethod, null, _CA, new object[] { m_objCert, 12 });
                // Reformats the first eight characters as three groups joined by a string-table
                // separator: "ABCDEFGH..." becomes "ABCD", separator, "EF", separator, "GH". A
                // reply shorter than eight characters makes Substring throw, so the method logs
                // and returns "".
                return (m_dtEndTime.ToString().Substring(0, 4) + StringTable.StringTable.GetString2(68788) + m_dtEndTime.ToString().Substring(4, 2) + StringTable.StringTable.GetString2(68788) + m_dtEndTime.ToString().Substring(6, 2)).ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书有效期失败，原因：" + e.Message + "\r\n异常信息:\r\n" + e.StackTrace);
                return "";
            }
        }

        // <summary>
        // 获取数字证书DN
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string f)
        {
            try
            {
                System.Object m_objCert = _CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod, null, _CA, new object[] { GetCertId() });
                _CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), System.Reflection.BindingFlags.InvokeMethod, null, _CA, new object[] { m_objCert, 12 });
                // The string form of the field read with selector 34 is returned as is.
                return _CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), System.Reflection.BindingFlags.InvokeMethod, null, _CA, new object[] { m_objCert, 34 }).ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取DN失败，原因：" + e.Message + "\r\n异常信息:\r\n" + e.StackTrace);
                return "";
            }
        }

        // <summary>
        // 获取证书内容，将取出的数字证书写入到数据库用
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()

        {
            try
            {
                // Returns the string form of the same certificate object the other getters read
                // fields from, exactly as the component gives it for the current index.
                return this._CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod, null, this._CA, new object[] { GetCertId() }).ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取证书失败，原因：" + e.Message + "\r\n异常信息:\r\n" + e.StackTrace);
                return "";
            }
        }

        // <summary>
        // 签名方法
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string signData, short alg)
        {
            try
            {
                string m_CertIndex;
                // The index is read before any PIN prompt, so a missing key triggers the
                // reinsertion prompt from GetCertId first.
                m_CertIndex = GetCertId();
                // The dialog appears only when no PIN is cached. Once a PIN has passed, later
                // signatures reuse it without prompting.
                if (m_PinCode == "")
                {
                    PinDialogs.PinDialog pincode = new PinDialogs.PinDialog();
                    pincode.ShowDialog();
                    m_PinCode = pincode.getPin();
                }
                // The component's reply is converted with Convert.ToBoolean. A false reply clears
                // the cache so the next call asks for the PIN again, and "" is returned instead of
                // a signature.
                if (!Convert.ToBoolean(_CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79692), System.Reflection.BindingFlags.InvokeMethod, null, _CA, new object[] { m_CertIndex, m_PinCode })))
                {
                    ShowLog(StringTable.StringTable.GetString2(450660));
                    m_PinCode = "";
                    return "";
                }
                // Signs the caller's text with the key at the same index the PIN was checked
                // against.
                return _CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79980), System.Reflection.BindingFlags.InvokeMethod, null, _CA, new object[] { m_CertIndex, signData }).ToString();
            }
            catch (System.Exception e)
            {
                // The failure log appends the input text after a string-table label.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "原文签名失败，原因：" + e.Message + "\r\n异常信息:\r\n" + e.StackTrace + StringTable.StringTable.GetString2(94638) + signData);
                return "";
            }
        }

        // <summary>
        // 验证
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string sealData, string certEncode, string signEncode, short signEncodeType, string originalEncodeData, short dataEncodeType, short isStrict)
        {
            try
            {
                // Arguments are passed as certificate, original data, signature, and the reply,
                // turned into a boolean, chooses between two string-table results.
                if (Convert.ToBoolean(_CA.GetType().InvokeMember(StringTable.StringTable.GetString2(80142), System.Reflection.BindingFlags.InvokeMethod, null, _CA, new object[] { certEncode, sealData, signEncode })))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "原文验证失败，原因：" + e.Message + "\r\n异常信息:\r\n" + e.StackTrace + StringTable.StringTable.GetString2(94760) + sealData + StringTable.StringTable.GetString2(94774) + certEncode + StringTable.StringTable.GetString2(94796) + signEncode);
                // An exception returns the same value as a failed check, so a caller cannot tell
                // an error from a mismatch by the result alone.
                return StringTable.StringTable.GetString2(69826);
            }
        }

        // <summary>
        // 获取加密证书
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Uses a different member than GetCertConext for the same index, and returns that
                // member's reply as a string.
                return this._CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), System.Reflection.BindingFlags.InvokeMethod, null, this._CA, new object[] { GetCertId() }).ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取加密证书失败，原因：" + e.Message + "\r\n异常信息:\r\n" + e.StackTrace);
                return "";
            }
        }

        // <summary>
        // 获取加密私钥
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string PinCode, string SKPath)
        {
            // The key comes from a file on disk when the path exists, and otherwise from the
            // inserted device. Both paths use the PinCode argument, not the cached m_PinCode.
            if (File.Exists(SKPath))
            {
                ShowLog(StringTable.StringTable.GetString2(450768));
                // Four string-table fragments are stripped from the file text, in this order,
                // before it reaches the component. A read failure here is outside the try and
                // propagates to the caller.
                string m_sk = File.ReadAllText(SKPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                m_sk = m_sk.Replace(StringTable.StringTable.GetString2(80340), "");
                m_sk = m_sk.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    return this._CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79088), System.Reflection.BindingFlags.InvokeMethod, null, this._CA, new object[] { m_sk, PinCode }).ToString();
                }
                catch (System.Exception e)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(450800) + e.Message + "\r\n异常信息:\r\n" + e.StackTrace);
                    return "";
                }

            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(450834));
                try
                {
                    string m_CertIndex = GetCertId();
                    // An empty index, which GetCertId returns after any lookup or parsing failure,
                    // stops here with a message instead of calling the component.
                    if (m_CertIndex == "")
                    {
                        ShowLog(StringTable.StringTable.GetString2(450866));
                        return "";
                    }
                    // Fetches the object through the same member GetCertEncrypt uses, then passes
                    // that object itself, not its string form, together with the PIN.
                    System.Object m_objCert = this._CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), System.Reflection.BindingFlags.InvokeMethod, null, this._CA, new object[] { m_CertIndex });
                    return this._CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79088), System.Reflection.BindingFlags.InvokeMethod, null, this._CA, new object[] { m_objCert, PinCode }).ToString();
                }
                catch (System.Exception e)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(450904) + e.Message + "\r\n异常信息:\r\n" + e.StackTrace);
                    return "";
                }

            }
        }

        // <summary>
        // 用证书私钥解密数据
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encData)
        {
            try
            {
                // The PIN is asked for before the index is read, the reverse of SignData; the
                // caching rules are the same.
                if (m_PinCode == "")
                {
                    PinDialogs.PinDialog pincode = new PinDialogs.PinDialog();
                    pincode.ShowDialog();
                    m_PinCode = pincode.getPin();
                }
                string m_CertIndex = GetCertId();
                if (m_CertIndex == "")
                {
                    ShowLog(StringTable.StringTable.GetString2(450866));
                    return "";
                }
                // On a rejected PIN the cache is cleared and "" is returned, so the next call
                // prompts again.
                if (!Convert.ToBoolean(_CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79692), System.Reflection.BindingFlags.InvokeMethod, null, _CA, new object[] { m_CertIndex, m_PinCode })))
                {
                    ShowLog(StringTable.StringTable.GetString2(427626));
                    m_PinCode = "";
                    return "";
                }
                // Decrypts the caller's data with the key at the verified index and returns the
                // component's reply as a string.
                return _CA.GetType().InvokeMember(StringTable.StringTable.GetString2(79020), System.Reflection.BindingFlags.InvokeMethod, null, _CA, new object[] { m_CertIndex, encData }).ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "用证书私钥解密失败，原因：" + e.Message + "\r\n异常信息:\r\n" + e.StackTrace);
                return "";
            }
        }

        //20200226 签章方法返回内容
        // <summary>
        // 从客户端取得证书
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Builds page markup from one string-table line followed by an object tag for the same
            // class ID that CAInit instantiates, sized 1 by 1 pixels.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(247480));
            sb.AppendLine("<object id='Form1_CAEncryption' name='Form1_CAEncryption' classid='clsid:40F89F31-B8E7-4F49-8703-B7C0AE43472E' style='WIDTH: 1px; HEIGHT: 1px'></object>");
            return sb;
        }
        // <summary>
        // 获得插件AxdName名称
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // No plugin name applies to this provider, so callers get an empty string.
            return "";
        }
        // <summary>
        // 生成调用插件的js
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Stays empty outside a web request, so the lines below that splice it in get nothing
            // inserted.
            string approot = "";
            if (HttpContext.Current != null)
            {
                // Trailing slashes are trimmed before the page name is appended. Application path
                // "/app/" with Millisecond 123 gives "/app/ShowMessage.aspx?rnd=123&msg=", and
                // root "/" gives "/ShowMessage.aspx?rnd=...". The millisecond value, 0 to 999,
                // only varies the query string.
                approot = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/ShowMessage.aspx?rnd=" + DateTime.Now.Millisecond.ToString() + "&msg=";
            }
            // Both layouts share the first three lines and the closing lines, and each splices
            // approot into two lines. They differ in the middle block, and only the custom layout
            // adds string-table entry 456402.
            if (UseCustomLayOut)
            {
                sb.AppendLine(StringTable.StringTable.GetString2(451178));
                sb.AppendLine(StringTable.StringTable.GetString2(451684));
                sb.AppendLine(StringTable.StringTable.GetString2(199042));
                sb.AppendLine(StringTable.StringTable.GetString2(451718));
                sb.AppendLine(StringTable.StringTable.GetString2(452206));
                sb.AppendLine(StringTable.StringTable.GetString2(452690));
                sb.AppendLine(StringTable.StringTable.GetString2(452980));
                sb.AppendLine(StringTable.StringTable.GetString2(240914));
                sb.AppendLine(StringTable.StringTable.GetString2(172144));
                sb.AppendLine(StringTable.StringTable.GetString2(241632));
                sb.AppendLine(StringTable.StringTable.GetString2(453282));
                sb.AppendLine(StringTable.StringTable.GetString2(453916) + approot + StringTable.StringTable.GetString2(454092));
                sb.AppendLine(StringTable.StringTable.GetString2(454642));
                sb.AppendLine(StringTable.StringTable.GetString2(455012));
                sb.AppendLine(StringTable.StringTable.GetString2(455558) + approot + StringTable.StringTable.GetString2(455734));
                sb.AppendLine(StringTable.StringTable.GetString2(456402));
                sb.AppendLine(StringTable.StringTable.GetString2(456934));
                sb.AppendLine(StringTable.StringTable.GetString2(457402));
            }
            else
            {
                // The default layout emits 17 lines, against 18 in the custom branch.
                sb.AppendLine(StringTable.StringTable.GetString2(451178));
                sb.AppendLine(StringTable.StringTable.GetString2(451684));
                sb.AppendLine(StringTable.StringTable.GetString2(199042));
                sb.AppendLine(StringTable.StringTable.GetString2(457760));
                sb.AppendLine(StringTable.StringTable.GetString2(458328));
                sb.AppendLine(StringTable.StringTable.GetString2(458896));
                sb.AppendLine(StringTable.StringTable.GetString2(459282));
                sb.AppendLine(StringTable.StringTable.GetString2(459682));
                sb.AppendLine(StringTable.StringTable.GetString2(176552));
                sb.AppendLine(StringTable.StringTable.GetString2(460076));
                sb.AppendLine(StringTable.StringTable.GetString2(460490));
                sb.AppendLine(StringTable.StringTable.GetString2(461206) + approot + StringTable.StringTable.GetString2(461450));
                sb.AppendLine(StringTable.StringTable.GetString2(454642));
                sb.AppendLine(StringTable.StringTable.GetString2(455012));
                sb.AppendLine(StringTable.StringTable.GetString2(455558) + approot + StringTable.StringTable.GetString2(455734));
                sb.AppendLine(StringTable.StringTable.GetString2(456934));
                sb.AppendLine(StringTable.StringTable.GetString2(457402));
            }
            return sb;
        }
        // <summary>
        // 生成调用插件的js
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, because this provider emits no script for this path.
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        //end 20200226

        // <summary>
        // 校验口令
        // </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string CheckType)
        {
            // Returns 2 for every CheckType without consulting the component.
            return 2;
        }

        //签名证书1，加密证书2
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Reports 1 whatever certificate is present.
            return 1;
        }
    }
}
