/*
 * Puts a set of late-bound COM signing controls and a CryptoKit agent behind the NorvoBex.CommonCA
 * interface, so callers can sign, verify, read certificate details and wrap or unwrap symmetric
 * keys through one provider. CAInit must run first, since it creates the COM instances by class
 * ID. CertInit runs next: it records in int_SealOCXType whether a seal key is present and has the
 * shared agent select the signing and encryption certificates. SignData and DataVerify read that
 * recorded type to route each request to the seal controls or to the certificate controls, while
 * the certificate-info and key-envelope methods all query the shared agent's selection. Most
 * operations catch their failures, log them and return an empty string, a 0 or a fixed
 * string-table value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Web;

namespace CertificateBridge2
{
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        #region 变量定义
        /// <summary>
        /// The obj_SealOCX* fields hold late-bound COM instances, eight of which are created in
        /// CAInit, and all nine are set to null in CAClose. They are reached only through
        /// InvokeMember, so member names and argument counts are checked at run time, not at
        /// compile time.
        /// </summary>
        object obj_SealOCX;
        /// <summary>
        /// Used by SignWithSealControl, which sets a property, calls a sign method and reads the
        /// result back from this one instance.
        /// </summary>
        object obj_SealOCXG3;
        /// <summary>
        /// Used only by VerifyWithSealControl for the seal-path verification call.
        /// </summary>
        object obj_SealOCX214;
        object obj_SealOCXWWX;
        /// <summary>
        /// Used only by VerifyWithCertControl, which forwards all seven verification arguments to
        /// it.
        /// </summary>
        object obj_SealOCXWWXA;
        /// <summary>
        /// Shared by SignRaw and ReadSignerState, so calls made by one run on the same object state
        /// the other sees.
        /// </summary>
        object obj_SealOCXWWXB;
        object obj_SealOCXWWXC;
        /// <summary>
        /// Signing route chosen by CertInit: 1 when DetectSealType finds a key ID, 2 when it finds
        /// none and 0 when detection throws. It stays -1 until CertInit runs, and every value other
        /// than 1 sends SignData and DataVerify down the certificate-control path.
        /// </summary>
        int int_SealOCXType = -1;
        object obj_SealOCXSY;
        object obj_SealOCXSYZ;
        /// <summary>
        /// Taken from a NorvoBex.QUANORA.Form2 instance in DetectSealType, and it keeps pointing at
        /// that form's control after the method drops its own reference to the form.
        /// </summary>
        protected AxGetHTSerierLib.AxGetHTSerier certReader = null;
        /// <summary>
        /// Shared CryptoKit agent created with the provider. SelectCertificates stores the chosen
        /// signing and encryption certificates in it, and every certificate-info getter,
        /// GetDecryptSK and the default branch of GetEncryptSK read that selection, so those calls
        /// depend on CertInit having run.
        /// </summary>
        CryptoKitLib.ICryptoAgent m_cryptoAgent = new CryptoKitLib.CryptoAgentClass();
        /// <summary>
        /// GetProgID returns this array instance itself, so a caller that writes into the returned
        /// array changes what later calls see.
        /// </summary>
        private string[] m_ProgIDs = { StringTable.StringTable.GetString2(554286), StringTable.StringTable.GetString2(299186) };
        #endregion 变量定义

        #region 重载基类方法
        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns>336</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 336;
        }
        /// <summary>
        /// 各类型签章客户端net控件组件的Progid
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return m_ProgIDs;
        }

        /// <summary>
        /// CA客户端加载，如客户端对象的实例化
        /// </summary>
        /// <param name="MaxCount"></param>
        /// <returns>1 成功，0 失败</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int MaxCount)
        {
            // Creates one COM object per class ID taken from the string table and stores each in
            // its field, in the order written. The first step that throws, whether from a
            // malformed GUID string or a class that cannot be instantiated, stops the sequence.
            // Fields set before it stay set, the rest stay null, and the method logs the message
            // and stack trace and returns 0.
            try
            {
                Type sealOcxType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2779974)));
                obj_SealOCX = Activator.CreateInstance(sealOcxType);

                Type sealOcxG3Type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2780050)));
                obj_SealOCXG3 = Activator.CreateInstance(sealOcxG3Type);

                Type sealOcx214Type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2780126)));
                obj_SealOCX214 = Activator.CreateInstance(sealOcx214Type);

                Type sealOcxWwxaType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(866462)));
                obj_SealOCXWWXA = Activator.CreateInstance(sealOcxWwxaType);

                Type sealOcxWwxbType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(866356)));
                obj_SealOCXWWXB = Activator.CreateInstance(sealOcxWwxbType);

                Type sealOcxWwxcType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(866572)));
                obj_SealOCXWWXC = Activator.CreateInstance(sealOcxWwxcType);

                Type sealOcxSyType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2780202)));
                obj_SealOCXSY = Activator.CreateInstance(sealOcxSyType);

                Type sealOcxSyzType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2780278)));
                obj_SealOCXSYZ = Activator.CreateInstance(sealOcxSyzType);

                // The agent created here is discarded. If the CryptoKit component cannot be
                // instantiated, the exception still lands in the catch, so CAInit returns 0
                // instead of 1.
                new CryptoKitLib.CryptoAgentClass();
                return 1;
            }
            catch (Exception exp)
            {
                // The log text joins a prefix, the exception message, a newline, a second label
                // and the stack trace. Most of the other catch blocks repeat this two-label
                // pattern with a method-specific prefix.
                string ss = StringTable.StringTable.GetString2(2780354) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace;
                ShowLog(ss);
                return 0;
            }
        }

        /// <summary>
        /// 用于释放CA客户端资源，如客户端对象的销毁等等
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only these field references are dropped; m_cryptoAgent and certReader are left as
            // they are. A seal-object method called after this hits a null reference, and its
            // catch block turns that into an empty, 0 or fixed string-table result.
            obj_SealOCX = null;
            obj_SealOCXG3 = null;
            obj_SealOCX214 = null;
            obj_SealOCXSY = null;
            obj_SealOCXWWX = null;
            obj_SealOCXWWXA = null;
            obj_SealOCXWWXB = null;
            obj_SealOCXWWXC = null;
            obj_SealOCXSYZ = null;
        }

        /// <summary>
        /// CA证书初始化等操作，需插入CA证书调用初始化函数
        /// </summary>
        /// <param name="MaxCount"></param>
        /// <param name="tmpProvEnName"></param>
        /// <param name="tmpCertTypeName"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int MaxCount, string tmpProvEnName, string tmpCertTypeName)
        {
            // The two steps run in this order. The detected type is stored first and stays stored
            // even if certificate selection then fails, and the return value reflects only whether
            // SelectCertificates returned 1. MaxCount, tmpProvEnName and tmpCertTypeName are not
            // read.
            try
            {
                // DetectSealType catches its own failures and returns 0, so a detection error does
                // not stop certificate selection. It only leaves int_SealOCXType at 0, which
                // routes signing and verification to the certificate controls.
                int_SealOCXType = DetectSealType();

                return SelectCertificates();
            }
            catch (Exception exp)
            {
                string ss = StringTable.StringTable.GetString2(2780426) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace;
                ShowLog(ss);
                return 0;
            }
        }

        /// <summary>
        /// 用于判断客户端是否已连接加密卡
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int CheckSealConnected()
        {
            // First invokes a no-argument method on obj_SealOCX, then reads a property and returns
            // 1 when its text is non-empty and 0 when it is empty. A null property value makes
            // ToString throw, and the catch turns that into 0. A null obj_SealOCX, whether before
            // CAInit or after CAClose, also ends in 0.
            try
            {
                obj_SealOCX.GetType().InvokeMember(StringTable.StringTable.GetString2(2780464), BindingFlags.InvokeMethod, null, obj_SealOCX, null);
                if (!string.IsNullOrEmpty(obj_SealOCX.GetType().InvokeMember(StringTable.StringTable.GetString2(2780496), BindingFlags.GetProperty, null, obj_SealOCX, null).ToString()))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception exp)
            {
                string ss = StringTable.StringTable.GetString2(2780426) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace;
                ShowLog(ss);
                return 0;
            }
        }

        /// <summary>
        /// 选择签名证书和加密证书
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int SelectCertificates()
        {
            // The main window handle, widened to 64 bits with ToInt64, is passed as the parent for
            // both selection calls. Only the signing-certificate result decides the return: a
            // match with the string-table entry gives 1 and anything else gives 0. The
            // encryption-certificate selection's result is not checked, and a null signing result
            // makes ToString throw, which also ends in 0.
            try
            {
                IntPtr ptr = WindowLookup.WindowHandleFinder.GetMainWindowHandle();
                string resulttmp = m_cryptoAgent.SelectSignCert("", "", "", ptr.ToInt64()).ToString();
                m_cryptoAgent.SelectEncryptCert("", "", "", ptr.ToInt64());
                // Upper-casing the result before comparing means replies that differ only in
                // letter case all match, provided the table entry itself is upper case.
                if (resulttmp.ToUpper() == StringTable.StringTable.GetString2(868930))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception exp)
            {
                string ss = StringTable.StringTable.GetString2(2780426) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace;
                ShowLog(ss);
                return 0;
            }
        }

        /// <summary>
        /// CA CertInit调用以判断CA类型
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int DetectSealType()
        {
            // Builds a new Form2 on each call only to reach its axGetHTSerier1 control, which is
            // kept in certReader. A non-empty key ID returns 1, and an empty or null one returns
            // 2. Any exception is written to the error log through WriteLog rather than ShowLog
            // and returns 0.
            NorvoBex.QUANORA.Form2 frm = new NorvoBex.QUANORA.Form2();

            try
            {
                certReader = frm.axGetHTSerier1;

                if (!string.IsNullOrEmpty(certReader.GetKeyID()))
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            catch (Exception exp)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2780514) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace);
                return 0;
            }
            finally
            {
                // Clearing the local only drops this method's reference to the form; its control
                // stays reachable through certReader.
                frm = null;
            }
        }

        /// <summary>
        /// 调用客户端接口，获取证书公钥列号
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Like the other certificate-info getters, this asks the shared agent about the
                // signing certificate chosen in SelectCertificates. It passes a string-table key
                // that names the field wanted and returns the text unchanged, and any failure
                // gives "".
                return m_cryptoAgent.GetSignCertInfo(StringTable.StringTable.GetString2(81956));
            }
            catch (Exception exp)
            {
                string ss = StringTable.StringTable.GetString2(2780560) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace;
                ShowLog(ss);
                return "";
            }
        }

        /// <summary>
        /// 获取证书使用者信息
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                string unitName = "";
                // When the text for this key contains the string-table marker, it is split on '@'
                // and the third field is returned. For example, a value whose '@'-separated fields
                // are a, b, c and d gives c. A value with fewer than three fields throws an index
                // error at the split, which the catch turns into "". A value without the marker is
                // returned whole.
                string userInfo = m_cryptoAgent.GetSignCertInfo(StringTable.StringTable.GetString2(94336));
                if (userInfo.Contains(StringTable.StringTable.GetString2(81668)))
                {
                    unitName = userInfo.Split('@')[2];
                }
                else
                {
                    unitName = userInfo;
                }
                return unitName;
            }
            catch (Exception exp)
            {
                string ss = StringTable.StringTable.GetString2(2780602) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace;
                ShowLog(ss);
                return "";
            }
        }

        /// <summary>
        /// 获取证书的有效期
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // The agent's text is returned as is, with no date parsing, so callers receive
                // whatever format the agent produces.
                return m_cryptoAgent.GetSignCertInfo(StringTable.StringTable.GetString2(94392));
            }
            catch (Exception exp)
            {
                string ss = StringTable.StringTable.GetString2(2780646) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace;
                ShowLog(ss);
                return "";
            }
        }

        /// <summary>
        /// 获取证书的DN
        /// </summary>
        /// <param name="TYPE"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string TYPE)
        {
            try
            {
                // The TYPE argument does not affect the query; the same string-table key is sent
                // on every call.
                return m_cryptoAgent.GetSignCertInfo(StringTable.StringTable.GetString2(94454));
            }
            catch (Exception exp)
            {
                string ss = StringTable.StringTable.GetString2(2780692) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace;
                ShowLog(ss);
                return "";
            }
        }

        /// <summary>
        /// 获取证书持有人常用名
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // GetCertEncrypt sends this same key to the encryption certificate, so the two
                // methods read the same field from the two selected certificates.
                return m_cryptoAgent.GetSignCertInfo(StringTable.StringTable.GetString2(94510));
            }
            catch (Exception exp)
            {
                string ss = StringTable.StringTable.GetString2(2780738) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace;
                ShowLog(ss);
                return "";
            }
        }

        /// <summary>
        /// 数字签名，根据所选的客户端进行签名
        /// </summary>
        /// <param name="secStr"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string secStr, short p)
        {
            try
            {
                // Routing depends on the int_SealOCXType value set by CertInit. Only 1 uses the
                // seal control; 2, 0 and the initial -1 all go to SignRaw, so a call made before
                // CertInit signs through obj_SealOCXWWXB. CheckSealConnected runs first on the
                // seal path, but its 1 or 0 does not change what happens next.
                if (int_SealOCXType == 1)
                {
                    CheckSealConnected();
                    return SignWithSealControl(secStr);
                }
                else
                {
                    return SignRaw(secStr, p);
                }
            }
            catch (Exception exp)
            {
                // The failure log ends with the input text itself, appended after a string-table
                // label.
                ShowLog(StringTable.StringTable.GetString2(2780786) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace + StringTable.StringTable.GetString2(94760) + secStr);
                return "";
            }
        }

        /// <summary>
        /// CA客户端数字签名
        /// </summary>
        /// <param name="secStr"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string SignRaw(string secStr, short p)
        {
            try
            {
                // Passes the input and p unchanged as the two arguments of a method on
                // obj_SealOCXWWXB and returns its reply as text. A null reply makes ToString
                // throw, and the catch then returns "", just as for any other failure.
                return obj_SealOCXWWXB.GetType().InvokeMember(StringTable.StringTable.GetString2(105314), BindingFlags.InvokeMethod, null, obj_SealOCXWWXB, new object[] { secStr, p }).ToString();
            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(2780786) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace + StringTable.StringTable.GetString2(94638) + secStr);
                return "";
            }
        }

        /// <summary>
        /// 印章控件数字签名
        /// </summary>
        /// <param name="secStr"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string SignWithSealControl(string secStr)
        {
            try
            {
                // A property of obj_SealOCXG3 is set to 0, then a method is called with the input
                // and 1, and the signature is read afterwards from a separate property. These
                // three steps must stay in this order on the same instance.
                obj_SealOCXG3.GetType().InvokeMember(StringTable.StringTable.GetString2(292874), BindingFlags.SetProperty, null, obj_SealOCXG3, new object[] { 0 });
                // Convert.ToString turns a null reply into "" rather than throwing, so a null
                // reply simply fails the comparison. The signature property is read only when the
                // reply equals the string-table entry; any other reply yields "".
                if (Convert.ToString(obj_SealOCXG3.GetType().InvokeMember(StringTable.StringTable.GetString2(2780818), System.Reflection.BindingFlags.InvokeMethod, null, obj_SealOCXG3, new object[] { secStr, 1 })) == StringTable.StringTable.GetString2(69826))
                {
                    return obj_SealOCXG3.GetType().InvokeMember(StringTable.StringTable.GetString2(293300), System.Reflection.BindingFlags.GetProperty, null, obj_SealOCXG3, new object[] { }).ToString();
                }
                else
                {

                    return "";
                }
            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(2780786) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace + StringTable.StringTable.GetString2(94638) + secStr);
                return "";
            }
        }

        /// <summary>
        /// 验证客户端的数字签名
        /// </summary>
        /// <param name="secStr_R"></param>
        /// <param name="secStr_N"></param>
        /// <param name="serverRandom"></param>
        /// <param name="Cert_Type"></param>
        /// <param name="certAlg"></param>
        /// <param name="Alg"></param>
        /// <param name="Cert_Used"></param>
        /// <returns>验证结果字符串</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string secStr_R, string secStr_N, string serverRandom, short Cert_Type, string certAlg, short Alg, short Cert_Used)
        {
            try
            {
                // Uses the same routing rule as SignData. Only int_SealOCXType 1 verifies through
                // the seal control, which receives just the first three arguments; every other
                // value, including -1 before CertInit, forwards all seven arguments to
                // VerifyWithCertControl.
                if (int_SealOCXType == 1)
                {
                    CheckSealConnected();
                    return VerifyWithSealControl(secStr_R, secStr_N, serverRandom);
                }
                else
                {
                    return VerifyWithCertControl(secStr_R, secStr_N, serverRandom, Cert_Type, certAlg, Alg, Cert_Used);
                }
            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(2780836) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace + StringTable.StringTable.GetString2(94760) + secStr_R + StringTable.StringTable.GetString2(94774) + secStr_N + StringTable.StringTable.GetString2(94796) + serverRandom);
                // An exception returns the same string-table entry that VerifyWithSealControl
                // returns for a non-matching reply, so a caller sees one value for both outcomes.
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// CA客户端验签
        /// </summary>
        /// <param name="secStr_R"></param>
        /// <param name="secStr_N"></param>
        /// <param name="serverRandom"></param>
        /// <param name="Cert_Type"></param>
        /// <param name="certAlg"></param>
        /// <param name="Alg"></param>
        /// <param name="Cert_Used"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string VerifyWithCertControl(string secStr_R, string secStr_N, string serverRandom, short Cert_Type, string certAlg, short Alg, short Cert_Used)
        {
            try
            {
                // The seven arguments go to a method of obj_SealOCXWWXA in the order received, and
                // its reply is returned as text without mapping, unlike the seal path, which
                // translates the reply.
                return obj_SealOCXWWXA.GetType().InvokeMember(StringTable.StringTable.GetString2(105358), System.Reflection.BindingFlags.InvokeMethod, null, obj_SealOCXWWXA, new object[] { secStr_R, secStr_N, serverRandom, Cert_Type, certAlg, Alg, Cert_Used }).ToString();
            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(2780836) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace + StringTable.StringTable.GetString2(94760) + secStr_R + StringTable.StringTable.GetString2(94774) + secStr_N + StringTable.StringTable.GetString2(94796) + serverRandom);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 印章控件验签
        /// </summary>
        /// <param name="secStr_R"></param>
        /// <param name="secStr_N"></param>
        /// <param name="serverRandom"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string VerifyWithSealControl(string secStr_R, string secStr_N, string serverRandom)
        {
            try
            {
                // The seal verification method is called with the three strings and 1, and its
                // reply is mapped. When the reply equals entry 69826, the method returns entry
                // 11324. Any other reply, including null, which Convert.ToString makes "", returns
                // entry 69826.
                if (Convert.ToString(obj_SealOCX214.GetType().InvokeMember(StringTable.StringTable.GetString2(2780868), System.Reflection.BindingFlags.InvokeMethod, null, obj_SealOCX214, new object[] {
                    secStr_R, secStr_N, serverRandom, 1  })) == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(2780836) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace + StringTable.StringTable.GetString2(94760) + secStr_R + StringTable.StringTable.GetString2(94774) + secStr_N + StringTable.StringTable.GetString2(94796) + serverRandom);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 服务端验签
        /// </summary>
        /// <param name="strText"></param>
        /// <param name="strEnSignedData"></param>
        /// <param name="strCertType"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string strText, string strEnSignedData, string strCertType)
        {
            try
            {
                // Returns the string-table value at key 69826 for every input, without examining
                // the arguments.
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception exp)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2780906) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        /// 获取证书公钥
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Reads from the encryption certificate chosen in SelectCertificates rather than
                // the signing certificate used by the other getters, using the same key as
                // GetCertConext.
                return m_cryptoAgent.GetEncryptCertInfo(StringTable.StringTable.GetString2(94510));
            }
            catch (Exception exp)
            {
                string ss = StringTable.StringTable.GetString2(2780944) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace;
                ShowLog(ss);
                return "";
            }
        }

        /// <summary>
        /// 读取客户端硬件识别卡号
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ReadSignerState()
        {
            try
            {
                // Three calls on obj_SealOCXWWXB run in this order: a no-argument call, a call
                // with 2, then a call whose reply is returned as text. A failure in any of them is
                // logged under labels that differ from the other catch blocks and returns "".
                obj_SealOCXWWXB.GetType().InvokeMember(StringTable.StringTable.GetString2(105242), BindingFlags.InvokeMethod, null, obj_SealOCXWWXB, new object[] { });
                obj_SealOCXWWXB.GetType().InvokeMember(StringTable.StringTable.GetString2(104928), BindingFlags.InvokeMethod, null, obj_SealOCXWWXB, new object[] { 2 });
                return obj_SealOCXWWXB.GetType().InvokeMember(StringTable.StringTable.GetString2(552046), System.Reflection.BindingFlags.InvokeMethod, null, obj_SealOCXWWXB, new object[] { }).ToString();
            }
            catch (Exception exp)
            {
                string ss = StringTable.StringTable.GetString2(867024) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(866752) + exp.StackTrace;
                ShowLog(ss);
                return "";
            }
        }

        /// <summary>
        /// 从客户端获取对称密钥密文
        /// </summary>
        /// <param name="desKey"></param>
        /// <param name="certbase64"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string desKey, string certbase64)
        {
            string resultOut;
            // certbase64 is treated as a file path. When a file exists there, a separate CryptoKit
            // agent selects the encryption certificate from that file, so the shared m_cryptoAgent
            // keeps its own selection. Otherwise the key is enveloped to the encryption
            // certificate picked earlier in SelectCertificates. File.Exists returns false for
            // null, empty or malformed paths, so such input also takes the shared-agent branch.
            // Both branches log a message first, pass the same second argument to
            // EncryptMsgCMSEnvelope and return "" on failure.
            if (System.IO.File.Exists(certbase64))
            {
                ShowLog(StringTable.StringTable.GetString2(2780992));
                try
                {
                    CryptoKitLib.ICryptoAgent fileAgent = new CryptoKitLib.CryptoAgentClass();
                    fileAgent.SelectEncryptCertByFile(certbase64);
                    resultOut = fileAgent.EncryptMsgCMSEnvelope(desKey, StringTable.StringTable.GetString2(345728));
                }
                catch (Exception exp)
                {
                    ShowLog(StringTable.StringTable.GetString2(2781030) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace);
                    resultOut = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(2781070));
                try
                {
                    resultOut = m_cryptoAgent.EncryptMsgCMSEnvelope(desKey, StringTable.StringTable.GetString2(345728));
                }
                catch (Exception exp)
                {
                    ShowLog(StringTable.StringTable.GetString2(2781108) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace);
                    resultOut = "";
                }
            }
            return resultOut;
        }

        /// <summary>
        /// 用于客户端解密从服务器获取的加密的对称密钥
        /// </summary>
        /// <param name="desKey"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string desKey)
        {
            try
            {
                // Opens the CMS envelope with the shared agent, so it relies on the certificate
                // selection made by SelectCertificates; any failure gives "".
                return m_cryptoAgent.DecryptMsgCMSEnvelope(desKey);
            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(2781148) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取客户端JS
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds the client script as text, where the order of the AppendLine calls is the
            // order of the script lines. The element ids, element names, fixed lines and joining
            // fragments are all string-table lookups, so the emitted script changes only when the
            // table does. Nothing here reads provider state, and no exception is caught.
            StringBuilder sb = new StringBuilder();

            string formName = StringTable.StringTable.GetString2(2781184);
            string zldmid = StringTable.StringTable.GetString2(2781410);
            string signDataid = StringTable.StringTable.GetString2(2781718);
            string certTypeid = StringTable.StringTable.GetString2(2782026);

            string pCertSNid = StringTable.StringTable.GetString2(2782346);
            string pCertUnitNameid = StringTable.StringTable.GetString2(2782664);
            string pCertUnitNameEncrypted = StringTable.StringTable.GetString2(2782828);
            string pCertValidDateid = StringTable.StringTable.GetString2(2783134);
            string pCertAreaid = StringTable.StringTable.GetString2(2783572);
            string pCertPublicKeyid = StringTable.StringTable.GetString2(2783794);

            sb.AppendLine(StringTable.StringTable.GetString2(2784050));
            sb.AppendLine(StringTable.StringTable.GetString2(1460464));

            string nidInput = StringTable.StringTable.GetString2(2784530);
            string nValueCom = StringTable.StringTable.GetString2(2784602);
            string nTypeCom = StringTable.StringTable.GetString2(2784972);
            string nIDInputObj = StringTable.StringTable.GetString2(2786734);
            string nValueObj = StringTable.StringTable.GetString2(2787052);
            string nTypeObj = StringTable.StringTable.GetString2(2787372);
            string nCertSNObj = StringTable.StringTable.GetString2(2787648);
            string nCertUnitNameObj = StringTable.StringTable.GetString2(2787926);
            string nCertValidDateObj = StringTable.StringTable.GetString2(2788300);
            string nCertAreaObj = StringTable.StringTable.GetString2(2788740);
            string nCertPublicKeyObj = StringTable.StringTable.GetString2(2788854);
            string nCertEncryptedObj = StringTable.StringTable.GetString2(2789010);

            sb.AppendLine(StringTable.StringTable.GetString2(2789234));
            sb.AppendLine(StringTable.StringTable.GetString2(2789342));

            // Most lines in this block put an element id and an element name between a
            // line-specific prefix and suffix, with the shared separator at key 2595940 between
            // them. A few lines carry only a name, and some are fixed lines with neither.
            sb.AppendLine(StringTable.StringTable.GetString2(2595754) + formName + StringTable.StringTable.GetString2(2595940) + nidInput + StringTable.StringTable.GetString2(1803842));
            sb.AppendLine(StringTable.StringTable.GetString2(2595988) + zldmid + StringTable.StringTable.GetString2(2595940) + nValueCom + StringTable.StringTable.GetString2(2789596));
            sb.AppendLine(StringTable.StringTable.GetString2(2596134) + signDataid + StringTable.StringTable.GetString2(2595940) + nTypeCom + StringTable.StringTable.GetString2(1804358));
            sb.AppendLine(StringTable.StringTable.GetString2(2596282) + certTypeid + StringTable.StringTable.GetString2(2595940) + nIDInputObj + StringTable.StringTable.GetString2(2789700));
            sb.AppendLine(StringTable.StringTable.GetString2(2596414) + pCertSNid + StringTable.StringTable.GetString2(2595940) + nValueObj + StringTable.StringTable.GetString2(2789798));
            sb.AppendLine(StringTable.StringTable.GetString2(2596544) + pCertUnitNameid + StringTable.StringTable.GetString2(2595940) + nTypeObj + StringTable.StringTable.GetString2(1805048));
            sb.AppendLine(StringTable.StringTable.GetString2(2789902));
            sb.AppendLine(StringTable.StringTable.GetString2(2790226) + nCertSNObj + StringTable.StringTable.GetString2(2790338));
            sb.AppendLine(StringTable.StringTable.GetString2(2596968) + pCertUnitNameEncrypted + StringTable.StringTable.GetString2(2595940) + nCertUnitNameObj + StringTable.StringTable.GetString2(1805784));
            sb.AppendLine(StringTable.StringTable.GetString2(2597110) + pCertValidDateid + StringTable.StringTable.GetString2(2595940) + nCertValidDateObj + StringTable.StringTable.GetString2(1806024));
            sb.AppendLine(StringTable.StringTable.GetString2(2597256) + pCertAreaid + StringTable.StringTable.GetString2(2595940) + nCertAreaObj + StringTable.StringTable.GetString2(1806308));
            sb.AppendLine(StringTable.StringTable.GetString2(2790436));
            sb.AppendLine(StringTable.StringTable.GetString2(2790650) + nCertPublicKeyObj + StringTable.StringTable.GetString2(2790764));
            sb.AppendLine(StringTable.StringTable.GetString2(2597780) + pCertPublicKeyid + StringTable.StringTable.GetString2(2595940) + nCertEncryptedObj + StringTable.StringTable.GetString2(1807018));
            sb.AppendLine(StringTable.StringTable.GetString2(118890));

            return sb;
        }

        /// <summary>
        /// 获取对象插件
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Emits eleven fixed string-table lines of object markup in this order. Nothing here
            // depends on provider state, so every call produces the same text.
            sb.AppendLine(StringTable.StringTable.GetString2(2790878));
            sb.AppendLine(StringTable.StringTable.GetString2(1467296));
            sb.AppendLine(StringTable.StringTable.GetString2(113762));
            sb.AppendLine(StringTable.StringTable.GetString2(1467504));
            sb.AppendLine(StringTable.StringTable.GetString2(275910));
            sb.AppendLine(StringTable.StringTable.GetString2(2791098));
            sb.AppendLine(StringTable.StringTable.GetString2(2791320));
            sb.AppendLine(StringTable.StringTable.GetString2(2791532));
            sb.AppendLine(StringTable.StringTable.GetString2(2204096));
            sb.AppendLine(StringTable.StringTable.GetString2(2791748));
            sb.AppendLine(StringTable.StringTable.GetString2(2791970));

            return sb;
        }

        /// <summary>
        /// 插件名称
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// axd类型
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// CA JS Event
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // Reads the current request's application path, so this needs HttpContext.Current to
            // be set. The builder it returns holds no text.
            string path = string.Concat(HttpContext.Current.Request.ApplicationPath, StringTable.StringTable.GetString2(188912));

            return sb;
        }

        /// <summary>
        /// Gets the device identification.
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            object hw;
            try
            {
                // A helper COM object is created by class ID on each call, and a no-argument
                // method on it supplies the device number. Only an empty string triggers the
                // fallback to ReadSerialFromControl. A null reply makes ToString throw, which
                // lands in the catch and returns "" without trying the fallback. The fallback
                // rethrows its own failures, so those are logged twice, there and here, before ""
                // is returned.
                hw = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2615568))));
                string deviceNum = "";
                deviceNum = hw.GetType().InvokeMember(StringTable.StringTable.GetString2(2615644), BindingFlags.InvokeMethod, null, hw, null).ToString();
                if (string.IsNullOrEmpty(deviceNum))
                {
                    deviceNum = ReadSerialFromControl();
                }
                return deviceNum;
            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(2792198) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace);
                return "";
            }
            finally
            {
                // Setting hw to null only drops the local reference; no explicit COM release is
                // made here.
                hw = null;
            }
        }

        /// <summary>
        /// 通过控件读取序列号
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ReadSerialFromControl()
        {
            AxOCXTOCHENLib.AxOcxToChen ax1 = null;
            Form frm = null;
            try
            {
                // The ActiveX wrapper is initialised between BeginInit and EndInit while being
                // added to a new Form, so it has a container before ReadSerial(4) is called; the
                // form is never shown. A null serial is returned as "". Failures are logged and
                // rethrown to GetDeviceNum, and the finally block closes the form and disposes the
                // control.
                ax1 = new AxOCXTOCHENLib.AxOcxToChen();
                ax1.BeginInit();
                frm = new Form();
                frm.Controls.Add(ax1);
                ax1.EndInit();
                string sd = ax1.ReadSerial(4);
                ax1.Dispose();
                if (sd == null)
                {
                    sd = "";
                }
                return sd;
            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(2792198) + exp.Message + Environment.NewLine + StringTable.StringTable.GetString2(2780392) + exp.StackTrace);
                throw exp;
            }
            finally
            {
                if (frm != null)
                    frm.Close();
                ax1.Dispose();
            }
        }

        /// <summary>
        /// 验证客户端输入的Pin码是否正确
        /// </summary>
        /// <param name="PasswordBegin"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string PasswordBegin)
        {
            return 1;
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>0-单证书  1-双证书</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 0;
        }

        /// <summary>
        /// T+自动检测CA控件使用的签名参数
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Each key is set through the indexer, so if two of the looked-up keys were equal, the
            // later value would replace the earlier one instead of throwing as Add would.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic[StringTable.StringTable.GetString2(122908)] = StringTable.StringTable.GetString2(122920);
            dic[StringTable.StringTable.GetString2(122932)] = StringTable.StringTable.GetString2(2615668);
            dic[StringTable.StringTable.GetString2(125756)] = StringTable.StringTable.GetString2(2619600);
            return dic;
        }

        #endregion 重载基类方法
    }
}
