/*
 * Adapts a COM component, created from a CLSID read from ResourceStrings.StringTable, to the
 * NorvoBex.CommonCA contract, with CA type 90. The certificate, signing, verification and key
 * methods call the component late-bound through InvokeMember on the shared caComObject field.
 * Method names and most arguments come from the string table. CAInit must create that object
 * before the other calls, except DataVerifyOnServer, which creates it itself when it is null.
 * CertInit and SignData share two load flags that only CAClose resets. Failures are logged through
 * WriteLog at Emergency level and turned into "", 0 or a fixed table string, while the remaining
 * members return fixed values or client-side text assembled from the table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LogLevel = NorvoBex.CABase.LogLevel;

namespace CertificateProvider
{
    /// <summary>
    /// Holds no state beyond the four fields below; every COM call goes through caComObject, so the
    /// instance must not be shared across callers that expect separate components.
    /// </summary>
    internal class CaCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Filled once in the constructor with two table strings; GetProgID hands out this same
        /// array, so a caller that writes into it changes what later calls return.
        /// </summary>
        private string[] progIds;
        #region 变量
        /// <summary>
        /// Null until CAInit or DataVerifyOnServer creates it, and null again after CAClose; while
        /// it is null, each caComObject.GetType() call throws NullReferenceException, which the
        /// surrounding catch logs before returning its default.
        /// </summary>
        private object caComObject;
        /// <summary>
        /// Set from the component's load result in CertInit or SignData and read by both, so a
        /// successful load in either one stops the other from loading again.
        /// </summary>
        private bool signCertLoaded;
        private bool encryptCertLoaded;
        #endregion
        #region 构造
        /// <summary>
        /// Only fills progIds; no COM object is created here, so CAInit is still required before
        /// certificate calls.
        /// </summary>
        public CaCertificateProvider()
        {
            progIds = new string[] { ResourceStrings.StringTable.GetString(3477322), 
                ResourceStrings.StringTable.GetString(3477350) };
        }
        #endregion

        #region CA类型
        /// <summary>
        /// Fixed identifier for this provider; returned regardless of state.
        /// </summary>
        public override int CAType()
        {
            return 90;
        }
        #endregion

        #region 获取ProgID
        /// <summary>
        /// Returns the field itself, not a copy, with its two entries in constructor order.
        /// </summary>
        public override string[] GetProgID()
        {
            return progIds;
        }
        #endregion

        #region 请求CA服务初始化
        /// <summary>
        /// The parameter d is not read. Returns 1 when the object is created and 0 on any
        /// exception. A repeat call replaces caComObject but leaves both load flags as they were;
        /// only CAClose clears them.
        /// </summary>
        public override int CAInit(int d)
        {
            try
            {
                // new Guid throws FormatException if the table text is not a GUID; for a CLSID
                // that is not registered, GetTypeFromCLSID still returns a type and
                // Activator.CreateInstance throws instead. Both cases land in the catch and yield
                // 0.
                var instance = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(3477372)));
                caComObject = Activator.CreateInstance(instance);
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Emergency, ResourceStrings.StringTable.GetString(3477448) + e.Message + Environment.NewLine
                    + ResourceStrings.StringTable.GetString(3477480) + e.StackTrace);
                return 0;
            }
        }
        #endregion

        #region 关闭CA服务
        public override void CAClose()
        {
            // Drops the reference and clears the loaded flags, so a later CertInit after a new
            // CAInit loads the certificates into the new component.
            caComObject = null;
            signCertLoaded = false;
            encryptCertLoaded = false;
        }
        #endregion

        #region 加载证书
        /// <summary>
        /// The parameters d, e and i are not passed on; both loads use three empty strings plus the
        /// same table argument. The result reflects only the signing certificate, so a failed
        /// encryption load still returns 1 if signing loaded. If the component's result is a string
        /// other than true/false text, Convert.ToBoolean throws and the method returns 0.
        /// </summary>
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                if (!signCertLoaded)
                {
                    // Each load flag is set only from the component's result. A false result
                    // leaves it false, so the next call retries. Once true, it is cleared only by
                    // CAClose, so that certificate is not loaded again until then.
                    signCertLoaded = Convert.ToBoolean(caComObject.GetType().InvokeMember(
                    ResourceStrings.StringTable.GetString(2317998),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, caComObject, new object[] { "", "", "", ResourceStrings.StringTable.GetString(272438) }));
                }
                if (!encryptCertLoaded)
                {
                    encryptCertLoaded = Convert.ToBoolean(caComObject.GetType().InvokeMember(
                        ResourceStrings.StringTable.GetString(272546),
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, caComObject, new object[] { "", "", "", ResourceStrings.StringTable.GetString(272438) }));
                }
                // Returns 0 when the signing-certificate load reported false or an exception occurred.
                return signCertLoaded ? 1 : 0;
            }
            catch (Exception e2)
            {
                WriteLog(LogLevel.Emergency, ResourceStrings.StringTable.GetString(3477508) + e2.Message + Environment.NewLine
                    + ResourceStrings.StringTable.GetString(3477480) + e2.StackTrace);
                return 0;
            }
        }
        #endregion

        #region 获取证书的SN
        /// <summary>
        /// Queries the component's info method with one table argument and returns its text. A null
        /// result makes ToString throw, which is caught, so callers get "" both for a failure and
        /// for a missing value.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                var d = caComObject.GetType().InvokeMember(
                    ResourceStrings.StringTable.GetString(272632),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, caComObject, new object[] { ResourceStrings.StringTable.GetString(178) });
                return d.ToString();
            }
            catch (Exception d2)
            {
                WriteLog(LogLevel.Emergency, ResourceStrings.StringTable.GetString(3477540) + d2.Message + Environment.NewLine
                    + ResourceStrings.StringTable.GetString(3477480) + d2.StackTrace);
            }
            return "";
        }
        #endregion

        #region 获取证书的单位信息
        /// <summary>
        /// Makes two calls to the same info method: the first result picks how the second is
        /// parsed. The upper-cased first result is searched for a table string, so the match
        /// ignores case only if that table string is itself upper case.
        /// </summary>
        public override string GetCertUnitName()
        {
            string p;
            try
            {
                var d = caComObject.GetType().InvokeMember(
                    ResourceStrings.StringTable.GetString(272632),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, caComObject, new object[] { ResourceStrings.StringTable.GetString(272832) });
                p = d.ToString();
                if (p.ToString().ToUpper().Contains(ResourceStrings.StringTable.GetString(714310)))
                {
                    var e = caComObject.GetType().InvokeMember(
                   ResourceStrings.StringTable.GetString(272632),
                   System.Reflection.BindingFlags.InvokeMethod,
                   null, caComObject, new object[] { ResourceStrings.StringTable.GetString(3477576) });
                    // Keeps the text before the first comma, then the text after its first '='.
                    // For example, "CN=Alpha,O=Beta" gives "CN=Alpha", then "Alpha". With no '=',
                    // index 1 is out of range, and the catch returns "".
                    var X = e.ToString().Split(',')[0].Split('=')[1].ToString();
                    return X;
                }
                else
                {
                    var e = caComObject.GetType().InvokeMember(
                   ResourceStrings.StringTable.GetString(272632),
                   System.Reflection.BindingFlags.InvokeMethod,
                   null, caComObject, new object[] { ResourceStrings.StringTable.GetString(3477576) });
                    // Takes the text between the first '@' and the next '|'. For example,
                    // "x@Unit|y" gives "Unit", and "x@Unit" with no '|' gives "Unit" as well. With
                    // no '@', the index throws and the method returns "".
                    var X = e.ToString().Split('@')[1].Split('|')[0].ToString();
                    return X;
                }
            }
            catch (Exception d2)
            {
                WriteLog(LogLevel.Emergency, ResourceStrings.StringTable.GetString(3477598) + d2.Message + Environment.NewLine
                    + ResourceStrings.StringTable.GetString(3477480) + d2.StackTrace);
            }
            return "";
        }
        #endregion

        #region 获取证书有效期
        /// <summary>
        /// Returns the component's validity text unparsed, so its format is whatever the component
        /// produces; it is "" on failure.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                var d = caComObject.GetType().InvokeMember(
                    ResourceStrings.StringTable.GetString(272632),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, caComObject, new object[] { ResourceStrings.StringTable.GetString(689710) });
                return d.ToString();
            }
            catch (Exception d2)
            {
                WriteLog(LogLevel.Emergency, ResourceStrings.StringTable.GetString(3477636) + d2.Message + Environment.NewLine
                    + ResourceStrings.StringTable.GetString(3477480) + d2.StackTrace);
            }
            return "";
        }
        #endregion

        #region 获取证书DN
        /// <summary>
        /// Uses the same info call and argument as the first query in GetCertUnitName, so both see
        /// the same text; the argument d is not used.
        /// </summary>
        public override string GetCertDN(string d)
        {
            try
            {
                return caComObject.GetType().InvokeMember(
                    ResourceStrings.StringTable.GetString(272632),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, caComObject, new object[] { ResourceStrings.StringTable.GetString(272832) }).ToString();

            }
            catch (Exception d2)
            {
                WriteLog(LogLevel.Emergency, ResourceStrings.StringTable.GetString(3477676) + d2.Message + Environment.NewLine
                    + ResourceStrings.StringTable.GetString(3477480) + d2.StackTrace);
            }
            return "";
        }
        #endregion

        #region 获取证书的上下文
        /// <summary>
        /// Same info method with the table argument that GetCertEncrypt also passes to a different
        /// component method.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return caComObject.GetType().InvokeMember(
                    ResourceStrings.StringTable.GetString(272632),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, caComObject, new object[] { ResourceStrings.StringTable.GetString(272894) }).ToString();
            }
            catch (Exception d)
            {
                WriteLog(LogLevel.Emergency, ResourceStrings.StringTable.GetString(3477716) + d.Message + Environment.NewLine
                    + ResourceStrings.StringTable.GetString(3477480) + d.StackTrace);
            }
            return "";
        }
        #endregion

        #region 数据签名
        /// <summary>
        /// The argument e is not used. The component receives d, a table string and false, and its
        /// text result is returned, or "" on failure.
        /// </summary>
        public override string SignData(string d, short e)
        {
            try
            {
                // Loads the signing certificate only if neither CertInit nor an earlier SignData
                // has loaded it, here with four empty strings. The signing call below runs
                // whatever this load returned.
                if (!signCertLoaded)
                {
                    signCertLoaded = Convert.ToBoolean(caComObject.GetType().InvokeMember(
                    ResourceStrings.StringTable.GetString(2317998),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, caComObject, new object[] { "", "", "", "" }));
                }
                return caComObject.GetType().InvokeMember(
                    ResourceStrings.StringTable.GetString(272964),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, caComObject, new object[] { d, ResourceStrings.StringTable.GetString(914508), false }).ToString();

            }
            catch (Exception d2)
            {
                // The failure log also appends the input data d after the stack trace.
                WriteLog(LogLevel.Emergency, ResourceStrings.StringTable.GetString(3477758) + d2.Message + Environment.NewLine
                    + ResourceStrings.StringTable.GetString(3477480) + d2.StackTrace + ResourceStrings.StringTable.GetString(32656) + d);
            }
            return "";
        }
        #endregion

        #region 数据验签
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
        {
            try
            {
                // Convert.ToBoolean returns false for a null result, so a null from the component
                // takes the else branch.
                var bu = caComObject.GetType().InvokeMember(
                    ResourceStrings.StringTable.GetString(1488390),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, caComObject, new object[] { i, d });
                if (Convert.ToBoolean(bu))
                {
                    return ResourceStrings.StringTable.GetString(4400);
                }
                else
                {
                    return ResourceStrings.StringTable.GetString(4504);
                }
            }
            catch (Exception bv)
            {
                WriteLog(LogLevel.Emergency, ResourceStrings.StringTable.GetString(3477784) + bv.Message + Environment.NewLine
                    + ResourceStrings.StringTable.GetString(3477480) + bv.StackTrace + ResourceStrings.StringTable.GetString(32818) + d
                    + ResourceStrings.StringTable.GetString(32832) + e + ResourceStrings.StringTable.GetString(32854) + i
                    );
                // Same table string as the false branch above.
                return ResourceStrings.StringTable.GetString(4504);
            }
        }
        #endregion

        #region 服务器端验签
        /// <summary>
        /// Works without a prior CAInit, and the object it creates stays in caComObject for later
        /// calls. Like DataVerify, it passes i then d. It maps a true result to string 4504, and
        /// false or an exception to 4400.
        /// </summary>
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            try
            {
                // Uses the same CLSID entry as CAInit; a creation failure is caught below and
                // returns the 4400 string.
                if (this.caComObject == null)
                {

                    Type instance = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(3477372)));
                    caComObject = Activator.CreateInstance(instance);
                }
                var bu = caComObject.GetType().InvokeMember(
                        ResourceStrings.StringTable.GetString(1488390),
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, caComObject, new object[] { i, d });
                if (Convert.ToBoolean(bu))
                {
                    return ResourceStrings.StringTable.GetString(4504);
                }
                else
                {
                    return ResourceStrings.StringTable.GetString(4400);
                }
            }
            catch (Exception bv)
            {
                WriteLog(LogLevel.Emergency, ResourceStrings.StringTable.GetString(3477810) + bv.Message + Environment.NewLine
                   + ResourceStrings.StringTable.GetString(3477480) + bv.StackTrace);
                return ResourceStrings.StringTable.GetString(4400);
            }
        }
        #endregion

        #region 获取证书公钥
        /// <summary>
        /// Calls a separate component method with the same table argument that GetCertConext uses,
        /// returning its text or "" on failure.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return caComObject.GetType().InvokeMember(
                    ResourceStrings.StringTable.GetString(273124),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, caComObject, new object[] { ResourceStrings.StringTable.GetString(272894) }).ToString();
            }
            catch (Exception d)
            {
                WriteLog(LogLevel.Emergency, ResourceStrings.StringTable.GetString(3477842) + d.Message + Environment.NewLine
                    + ResourceStrings.StringTable.GetString(3477480) + d.StackTrace);
            }
            return "";
        }
        #endregion

        #region 获取加密私钥
        /// <summary>
        /// The branch depends on whether path e names an existing file. File.Exists returns false
        /// for a null, empty or invalid path, so those inputs take the else branch. Both branches
        /// finish with the same component call on d and return its text, or "" if a component call
        /// throws.
        /// </summary>
        public override string GetEncryptSK(string d, string e)
        {
            string tttt;
            if (System.IO.File.Exists(e) == true)
            {
                ShowLog(ResourceStrings.StringTable.GetString(3477884));
                // ReadAllText sits outside the try, so a read failure, such as a denied or locked
                // file, propagates to the caller instead of returning "". Four table strings are
                // removed from the text before it is handed to the component.
                string skey = System.IO.File.ReadAllText(e).Replace(ResourceStrings.StringTable.GetString(752), "").Replace(ResourceStrings.StringTable.GetString(810), "");
                skey = skey.Replace(ResourceStrings.StringTable.GetString(864), "");
                skey = skey.Replace(ResourceStrings.StringTable.GetString(870), "");
                try
                {
                    var s1 = caComObject.GetType().InvokeMember(
                   ResourceStrings.StringTable.GetString(3477916),
                   System.Reflection.BindingFlags.InvokeMethod,
                   null, caComObject, new object[] { skey }).ToString();
                    var ss = caComObject.GetType().InvokeMember(
                        ResourceStrings.StringTable.GetString(2156732),
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, caComObject, new object[] { d, ResourceStrings.StringTable.GetString(690126) }).ToString();
                    tttt = ss;
                }
                catch (Exception d2)
                {
                    WriteLog(LogLevel.Emergency, ResourceStrings.StringTable.GetString(3477948) + d2.Message + Environment.NewLine
                        + ResourceStrings.StringTable.GetString(3477480) + d2.StackTrace);
                    tttt = "";
                }

            }
            else
            {
                // Without a key file, it repeats CertInit's encryption-certificate load, with the
                // same method and arguments, but ignores its result and does not update
                // encryptCertLoaded.
                ShowLog(ResourceStrings.StringTable.GetString(3477982));
                try
                {
                    var s1 = caComObject.GetType().InvokeMember(
                   ResourceStrings.StringTable.GetString(272546),
                   System.Reflection.BindingFlags.InvokeMethod,
                   null, caComObject, new object[] { "", "", "", ResourceStrings.StringTable.GetString(272438) });

                    // Same call and arguments as in the file branch, so only the preceding setup
                    // differs between the two paths.
                    var ss = caComObject.GetType().InvokeMember(
                        ResourceStrings.StringTable.GetString(2156732),
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, caComObject, new object[] { d, ResourceStrings.StringTable.GetString(690126) }).ToString();
                    tttt = ss;
                }
                catch (Exception d2)
                {
                    WriteLog(LogLevel.Emergency, ResourceStrings.StringTable.GetString(3478014) + d2.Message + Environment.NewLine
                        + ResourceStrings.StringTable.GetString(3477480) + d2.StackTrace);
                    tttt = "";
                }
            }
            return tttt;
        }
        #endregion

        #region 加密私钥解密
        /// <summary>
        /// Passes d with the same trailing table argument used by the certificate loads, returning
        /// the component's text or "" on failure.
        /// </summary>
        public override string GetDecryptSK(string d)
        {
            try
            {
                return caComObject.GetType().InvokeMember(
                    ResourceStrings.StringTable.GetString(2156812),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, caComObject, new object[] { d, ResourceStrings.StringTable.GetString(272438) }).ToString();
            }
            catch (Exception d2)
            {
                WriteLog(LogLevel.Emergency, ResourceStrings.StringTable.GetString(3478048) + d2.Message + Environment.NewLine
                   + ResourceStrings.StringTable.GetString(3477480) + d2.StackTrace);
                return "";
            }
        }
        #endregion

        #region 加载客户端Js代码
        /// <summary>
        /// Builds a new builder on each call. Each AppendLine adds one table string plus
        /// Environment.NewLine. The two branches share the first line, the fourth and the last six,
        /// and differ in the rest.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            var js = new StringBuilder();
            // UseCustomLayOut comes from the base class, so this output depends on base state that
            // is set outside this class.
            if (base.UseCustomLayOut)
            {
                js.AppendLine(ResourceStrings.StringTable.GetString(3478078));
                js.AppendLine(ResourceStrings.StringTable.GetString(3478154));
                js.AppendLine(ResourceStrings.StringTable.GetString(3478454));
                js.AppendLine(ResourceStrings.StringTable.GetString(1524500));
                js.AppendLine(ResourceStrings.StringTable.GetString(3478780));
                js.AppendLine(ResourceStrings.StringTable.GetString(3479106));
                js.AppendLine(ResourceStrings.StringTable.GetString(3479986));
                js.AppendLine(ResourceStrings.StringTable.GetString(3480294));
                js.AppendLine(ResourceStrings.StringTable.GetString(3480630));
                js.AppendLine(ResourceStrings.StringTable.GetString(165020));
                js.AppendLine(ResourceStrings.StringTable.GetString(3480890));
                js.AppendLine(ResourceStrings.StringTable.GetString(3481156));
                js.AppendLine(ResourceStrings.StringTable.GetString(3481470));
                js.AppendLine(ResourceStrings.StringTable.GetString(3481940));
                js.AppendLine(ResourceStrings.StringTable.GetString(3482322));
                js.AppendLine(ResourceStrings.StringTable.GetString(3482680));
                js.AppendLine(ResourceStrings.StringTable.GetString(280436));
                js.AppendLine(ResourceStrings.StringTable.GetString(3483014));
                js.AppendLine(ResourceStrings.StringTable.GetString(3483182));
            }
            else
            {
                js.AppendLine(ResourceStrings.StringTable.GetString(3478078));
                js.AppendLine(ResourceStrings.StringTable.GetString(3483390));
                js.AppendLine(ResourceStrings.StringTable.GetString(3483642));
                js.AppendLine(ResourceStrings.StringTable.GetString(1524500));
                js.AppendLine(ResourceStrings.StringTable.GetString(3483920));
                js.AppendLine(ResourceStrings.StringTable.GetString(3484330));
                js.AppendLine(ResourceStrings.StringTable.GetString(3485246));
                js.AppendLine(ResourceStrings.StringTable.GetString(3485650));
                js.AppendLine(ResourceStrings.StringTable.GetString(3486082));
                js.AppendLine(ResourceStrings.StringTable.GetString(1333964));
                js.AppendLine(ResourceStrings.StringTable.GetString(3486432));
                js.AppendLine(ResourceStrings.StringTable.GetString(3486776));
                js.AppendLine(ResourceStrings.StringTable.GetString(3487174));
                js.AppendLine(ResourceStrings.StringTable.GetString(3481940));
                js.AppendLine(ResourceStrings.StringTable.GetString(3482322));
                js.AppendLine(ResourceStrings.StringTable.GetString(3482680));
                js.AppendLine(ResourceStrings.StringTable.GetString(280436));
                js.AppendLine(ResourceStrings.StringTable.GetString(3483014));
                js.AppendLine(ResourceStrings.StringTable.GetString(3483182));
            }
            return js;
        }
        #endregion

        #region 客户端要加载的activex对象字符串
        /// <summary>
        /// Two table strings, each followed by a newline, in a new builder on every call.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            var js = new StringBuilder();
            js.AppendLine(ResourceStrings.StringTable.GetString(3487814));
            js.AppendLine(ResourceStrings.StringTable.GetString(1561448));
            return js;
        }
        #endregion

        #region 传给客户端要加载的ocx控件的deployjava.js里的名称集合
        /// <summary>
        /// Always empty for this provider.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        #endregion

        #region  获取要加载证书类型
        /// <summary>
        /// Returns one fixed table string.
        /// </summary>
        public override string ZhengShuType()
        {
            return ResourceStrings.StringTable.GetString(13234);
        }
        #endregion
        #region 根据不同的CA要传入不同的值开始下签
        /// <summary>
        /// Returns a new empty builder, so callers that append to it affect only their own copy.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            var js = new StringBuilder();
            return js;
        }
        #endregion

        #region 检查用户密码
        /// <summary>
        /// Returns 2 without checking d or calling the component.
        /// </summary>
        public override int CheckUserPin(string d)
        {
            return 2;
        }
        #endregion

        #region 判断证书是否 单证书还是双证书
        /// <summary>
        /// Returns 1 on every call, without querying the component.
        /// </summary>
        public override int GetCerType()
        {

            return 1;

        }
        #endregion

        #region 字段
        /// <summary>
        /// Builds a new three-entry dictionary on each call, so callers may change it freely.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            System.Collections.Generic.Dictionary<string, string> keyValuePairs = new System.Collections.Generic.Dictionary<string, string>();
            // Dictionary.Add throws ArgumentException on a repeated key, so the three key strings
            // must stay distinct for this method to return.
            keyValuePairs.Add(ResourceStrings.StringTable.GetString(29190), ResourceStrings.StringTable.GetString(29202));
            keyValuePairs.Add(ResourceStrings.StringTable.GetString(29214), ResourceStrings.StringTable.GetString(1529170));
            keyValuePairs.Add(ResourceStrings.StringTable.GetString(31974), ResourceStrings.StringTable.GetString(3488036));
            return keyValuePairs;
        }
        #endregion
    }
}
