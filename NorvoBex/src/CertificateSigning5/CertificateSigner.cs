/*
 * Wraps a COM component, created from a CLSID held in the string table, behind the
 * NorvoBex.CommonCA overrides. CAInit stores the instance in signObject. Every later call reaches
 * that instance through late-bound Type.InvokeMember, with method names and fixed arguments read
 * from StringTable.GetString2. CertInit and SignData share the certOpened flag, so the component's
 * open call is repeated until it succeeds once. certData caches a value read from the component,
 * which the key methods refresh. Most methods catch any exception, report it through ShowLog and
 * return an empty string, 0 or a failure entry. Two ActiveX controls are hosted in temporary Forms
 * to read a device value and to check a PIN.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Management;
using log4net;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
/// <summary>
/// 数字证书操作类
/// </summary>

namespace CertificateSigning5
{
    /// <summary>
    /// Every override that uses signObject needs CAInit, or DataVerifyOnServer, which creates the
    /// object itself, to have run first. Before that, signObject.GetType() throws inside each try
    /// block, and the method returns its failure value instead of throwing.
    /// </summary>
    class CertificateSigner : NorvoBex.CommonCA
    {        
        #region 密钥卡
        /// <summary>
        /// NoInlining, used on every member here, makes the JIT keep each method as its own call
        /// frame instead of folding it into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Constant code, the same from every instance and on every call.
            return 84;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field itself, not a copy, so a caller that writes into the array changes
            // what later calls return.
            return progIds;
        }

        #endregion

        /// <summary>
        /// Set once in the constructor to two string-table entries.
        /// </summary>
        private string[] progIds;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateSigner()
        {
            // certData starts as an empty string, so the IsNullOrEmpty test in CertInit fetches
            // the value on the first call that reaches it.
            progIds = new string[] { StringTable.StringTable.GetString2(277736), StringTable.StringTable.GetString2(917904) };
            certData = "";
        }

        /// <summary>
        /// Late-bound COM instance. It is null until CAInit or DataVerifyOnServer creates it, and
        /// CAClose sets it back to null.
        /// </summary>
        private object signObject;
        /// <summary>
        /// Set to true once the open call returns true. While it is set, CertInit and SignData skip
        /// the open call.
        /// </summary>
        private bool certOpened;
        /// <summary>
        /// Caches the string that CertInit reads from the component. GetEncryptSK (without a file)
        /// and GetDecryptSK overwrite it each time they run.
        /// </summary>
        private string certData;
        /// <summary>
        /// 初始化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int mode)
        {
            try
            {
                // A malformed GUID string throws FormatException here, and the catch then returns
                // 0. Each successful call creates a new instance and replaces any earlier one in
                // signObject.
                Type hwtsignType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(901650)));
                signObject = Activator.CreateInstance(hwtsignType);
                return 1;
            }
            catch (Exception ex)
            {
                // The error is only written through ShowLog, so the caller sees nothing but the 0
                // return.
                this.ShowLog(StringTable.StringTable.GetString2(901726) + ex.Message + System.Environment.NewLine +
                    StringTable.StringTable.GetString2(901758) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // The COM reference is dropped and certOpened reset, so a later CertInit reopens the
            // key; certData keeps its value. Until CAInit runs again, calls that use
            // signObject throw inside their try blocks and return their failure values.
            this.signObject = null;
            this.certOpened = false;
        }
        /// <summary>
        /// 打开证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int index, string certId, string pin)
        {
            try
            {
                // The open call runs only while certOpened is false. After one success, later
                // CertInit calls reuse that state without asking the component again. A false
                // result leaves the flag unset, so the next call retries.
                if (!certOpened)
                {
                    certOpened = Convert.ToBoolean(signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136),
                    BindingFlags.InvokeMethod, null, this.signObject, new object[] { "", StringTable.StringTable.GetString2(901786), "" }));
                }
                // The fetch repeats on every call while the cached value is empty, for example
                // when the component returned an empty string. If the component returns null,
                // ToString throws and the method returns 0, even though certOpened may already be
                // true.
                if (String.IsNullOrEmpty(certData))
                {
                    certData = (signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190),
                  BindingFlags.InvokeMethod, null, this.signObject, new object[] { "", StringTable.StringTable.GetString2(901786), "" })).ToString();
                }

                // Returns 0 when the open call reported false.
                return certOpened ? 1 : 0;
            }
            catch (Exception ex)
            {
                // Also reached when CAInit has not run, because calling GetType() on the null
                // field throws.
                this.ShowLog(StringTable.StringTable.GetString2(901804) + ex.Message + System.Environment.NewLine +
                   StringTable.StringTable.GetString2(901758) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书号
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // One component method is asked for a single field by a string-table selector. The
                // same method serves GetCertUnitName, GetCertValidDate, GetCertDN and
                // GetCertConext, each with its own selector.
                object snInfo = signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.signObject, new object[] { StringTable.StringTable.GetString2(81956) });
                // A null result makes ToString throw, and the catch turns that into an empty
                // string. So both null and empty results give an empty string.
                if (!String.IsNullOrEmpty(snInfo.ToString()))
                {
                    return snInfo.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(901836) + ex.Message + System.Environment.NewLine +
                    StringTable.StringTable.GetString2(901758) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书主体
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // The text is split on '@' and the second part is kept: "x@y" gives "y", and
                // "a@b@c" gives "b". Text with no '@' has only one part, so indexing [1] throws
                // and the catch returns an empty string.
                return (signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270),
                    BindingFlags.InvokeMethod, null, this.signObject, new object[] { StringTable.StringTable.GetString2(94336) }).ToString()).Split(new Char[] { '@' })[1];
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(901872) + ex.Message + System.Environment.NewLine +
                     StringTable.StringTable.GetString2(901758) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // The open call is made again on every call. Its result is converted but not
                // stored, so certOpened is not changed here, and a false result does not stop the
                // field query below.
                Convert.ToBoolean(signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136),
                     BindingFlags.InvokeMethod, null, this.signObject, new object[] { "", StringTable.StringTable.GetString2(901786), "" }));
                return signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270),
                BindingFlags.InvokeMethod, null, this.signObject, new object[] { StringTable.StringTable.GetString2(94392) }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(901910) + ex.Message + System.Environment.NewLine +
                    StringTable.StringTable.GetString2(901758) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书全DN
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(String field)
        {
            try
            {
                // The text for a fixed selector is returned as is. A null result throws on
                // ToString and ends as an empty string.
                return signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270),
                BindingFlags.InvokeMethod, null, this.signObject, new object[] { StringTable.StringTable.GetString2(94454) }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(901950) + ex.Message + System.Environment.NewLine +
                    StringTable.StringTable.GetString2(901758) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书上下文
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Uses the same selector that GetCertEncrypt passes to a different component
                // method.
                return signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270),
                BindingFlags.InvokeMethod, null, this.signObject, new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(901990) + ex.Message + System.Environment.NewLine +
                    StringTable.StringTable.GetString2(901758) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="data">要签名的数据</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(String data, short flag)
        {
            try
            {
                // Same lazy open as CertInit, using the shared certOpened flag.
                if (!certOpened)
                {
                    certOpened = Convert.ToBoolean(signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136),
                           BindingFlags.InvokeMethod, null, this.signObject, new object[] { "", StringTable.StringTable.GetString2(901786), "" }));
                }
                // The sign call runs even when the open call has just returned false. It receives
                // the data, a fixed string-table argument and false, in that order, and its result
                // is returned as text.
                return signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94574),
                                 BindingFlags.InvokeMethod, null, this.signObject, new object[] { data, StringTable.StringTable.GetString2(94602), false }).ToString();
            }
            catch (Exception ex)
            {
                // The log message appends the input data after the stack trace, so the whole
                // payload is written out when signing fails.
                this.ShowLog(StringTable.StringTable.GetString2(902032) + ex.Message + System.Environment.NewLine +
                    StringTable.StringTable.GetString2(901758) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="data">要验证的摘要数据</param>
        /// <param name="signValue">签名值</param>
        /// <param name="certInfo">证书信息</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(String data, String signValue, String certInfo, short checkValidity, String checkChain, short checkRevocation, short checkLocation)
        {
            // && short-circuits, so when IsSignedBy is false the component's verify method is
            // never called. The verify call receives certInfo, a fixed argument and data. Both
            // checks must be true to reach the first return.
            try
            {
                // By CABase's argument order signValue holds the signer certificate and certInfo
                // the signature; the signature must be made with that certificate.
                if (IsSignedBy(certInfo, signValue) && Convert.ToBoolean(signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169562),
                    BindingFlags.InvokeMethod, null, this.signObject, new object[] { certInfo, StringTable.StringTable.GetString2(94812), data })))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                // A false check and an exception both end in this same entry, so callers cannot
                // tell a failed check from an error.
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                // The log line includes data, signValue and certInfo, each after its own
                // string-table label.
                this.ShowLog(StringTable.StringTable.GetString2(902058) + ex.Message + System.Environment.NewLine +
                StringTable.StringTable.GetString2(901758) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + signValue + StringTable.StringTable.GetString2(94796) + certInfo);
                return StringTable.StringTable.GetString2(69826);
            }

        }

        /// <summary>
        /// 服务器验签
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(String data, String signValue, String certInfo)
        {
            try
            {
                // Creates the COM object on demand, so this method works without CAInit. The new
                // instance stays in signObject for later calls.
                if (signObject == null)
                {
                    Type hwtsignType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(901650)));
                    signObject = Activator.CreateInstance(hwtsignType);
                }


                // The same two checks as in DataVerify, in the same order and with the same
                // short-circuit.
                if (IsSignedBy(certInfo, signValue) && Convert.ToBoolean(signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169562),
                    BindingFlags.InvokeMethod, null, this.signObject, new object[] { certInfo, StringTable.StringTable.GetString2(94812), data })))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                // Errors go through WriteLog at Error level instead of ShowLog. The catch returns
                // the same entry as the final return above.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(902084) + ex.Message + System.Environment.NewLine +
                StringTable.StringTable.GetString2(901758) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }
        /// <summary>
        /// 获取加密证书编码
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Calls a different component method with the selector that GetCertConext uses.
                // Any failure gives an empty string.
                return signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94850),
                      BindingFlags.InvokeMethod, null, this.signObject, new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(902116) + ex.Message + System.Environment.NewLine +
                    StringTable.StringTable.GetString2(901758) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 加密密钥
        /// </summary>
        /// <param name="certFile">加密证书文件路径</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(String key, String certFile)
        {
            // File.Exists returns false for a null, empty or inaccessible path, so such calls take
            // the else branch.
            if (File.Exists(certFile))
            {
                // The file read below sits outside any try block, so an I/O error while reading
                // propagates to the caller instead of giving an empty string.
                this.ShowLog(StringTable.StringTable.GetString2(902158));
                // 读取cert文件   
                string enccertdata = File.ReadAllText(certFile).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");   
                // Together with the two Replace calls above, four string-table substrings are
                // removed from the file text before it is passed on.
                enccertdata = enccertdata.Replace(StringTable.StringTable.GetString2(80340), "");
                enccertdata = enccertdata.Replace(StringTable.StringTable.GetString2(80346), "");
                string result;
                try
                {
                    // The stripped file text, a fixed argument, the key and another fixed argument
                    // go to the component. A failure is logged and gives an empty string.
                    result = signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(902190),
                             BindingFlags.InvokeMethod, null, this.signObject, new object[] { enccertdata, StringTable.StringTable.GetString2(94812), key, StringTable.StringTable.GetString2(95072) }).ToString();
                }
                catch (Exception ex)
                {
                    this.ShowLog(StringTable.StringTable.GetString2(902250) + ex.Message + System.Environment.NewLine +
                    StringTable.StringTable.GetString2(901758) + ex.StackTrace);
                    result = "";
                }
                return result;
            }
            else
            {
                this.ShowLog(StringTable.StringTable.GetString2(902284));
                try
                {
                    // Without a file, certData is refreshed from the component first. The key and
                    // one fixed argument then go to a different component method, which receives
                    // no certificate text.
                    this.certData = (signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190),
                      BindingFlags.InvokeMethod, null, this.signObject, new object[] { "", StringTable.StringTable.GetString2(901786), "" })).ToString();
                    return (signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(345682),
                  BindingFlags.InvokeMethod, null, this.signObject, new object[] { key, StringTable.StringTable.GetString2(95072) })).ToString();
                }
                catch (Exception ex)
                {
                    this.ShowLog(StringTable.StringTable.GetString2(902316) + ex.Message + System.Environment.NewLine +
                    StringTable.StringTable.GetString2(901758) + ex.StackTrace);
                    return "";
                }
            }

        }
        /// <summary>
        /// 解密密钥
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(String encryptedKey)
        {
            try
            {
                // certData is refreshed before every decryption, replacing whatever CertInit
                // cached.
                this.certData = (signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190),
                      BindingFlags.InvokeMethod, null, this.signObject, new object[] { "", StringTable.StringTable.GetString2(901786), "" })).ToString();
                // encryptedKey and a fixed argument go to the component. A null result would throw
                // on ToString and give an empty string.
                return (signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(395932),
                 BindingFlags.InvokeMethod, null, this.signObject, new object[] { encryptedKey, StringTable.StringTable.GetString2(94812) })).ToString();
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(902350) + ex.Message + System.Environment.NewLine +
                    StringTable.StringTable.GetString2(901758) + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Each AppendLine adds one string-table entry followed by a newline.
            StringBuilder builder = new StringBuilder();
            // UseCustomLayOut picks one of two fixed line sets. Both start with the same four
            // entries and end with the same five. They differ in the fifth entry and the eight
            // lines after it, so each branch yields eighteen lines.
            if (UseCustomLayOut)
            {
                builder.AppendLine(StringTable.StringTable.GetString2(95246));
                builder.AppendLine(StringTable.StringTable.GetString2(902380));
                builder.AppendLine(StringTable.StringTable.GetString2(902646));
                builder.AppendLine(StringTable.StringTable.GetString2(95964));
                builder.AppendLine(StringTable.StringTable.GetString2(416668));

                builder.AppendLine(StringTable.StringTable.GetString2(902944));
                builder.AppendLine(StringTable.StringTable.GetString2(903312));
                builder.AppendLine(StringTable.StringTable.GetString2(903610));
                builder.AppendLine(StringTable.StringTable.GetString2(903942));
                builder.AppendLine(StringTable.StringTable.GetString2(904242));
                builder.AppendLine(StringTable.StringTable.GetString2(904578));
                builder.AppendLine(StringTable.StringTable.GetString2(904912));
                builder.AppendLine(StringTable.StringTable.GetString2(418298));
                builder.AppendLine(StringTable.StringTable.GetString2(905224));
                builder.AppendLine(StringTable.StringTable.GetString2(905616));
                builder.AppendLine(StringTable.StringTable.GetString2(905956));
                builder.AppendLine(StringTable.StringTable.GetString2(102236));
                builder.AppendLine(StringTable.StringTable.GetString2(906336));
            }
            else
            {
                builder.AppendLine(StringTable.StringTable.GetString2(95246));
                builder.AppendLine(StringTable.StringTable.GetString2(902380));
                builder.AppendLine(StringTable.StringTable.GetString2(902646));
                builder.AppendLine(StringTable.StringTable.GetString2(95964));
                builder.AppendLine(StringTable.StringTable.GetString2(96216));

                builder.AppendLine(StringTable.StringTable.GetString2(906814));
                builder.AppendLine(StringTable.StringTable.GetString2(907262));
                builder.AppendLine(StringTable.StringTable.GetString2(907656));
                builder.AppendLine(StringTable.StringTable.GetString2(908088));
                builder.AppendLine(StringTable.StringTable.GetString2(908486));
                builder.AppendLine(StringTable.StringTable.GetString2(908898));
                builder.AppendLine(StringTable.StringTable.GetString2(909312));
                builder.AppendLine(StringTable.StringTable.GetString2(909706));

                builder.AppendLine(StringTable.StringTable.GetString2(905224));
                builder.AppendLine(StringTable.StringTable.GetString2(905616));
                builder.AppendLine(StringTable.StringTable.GetString2(905956));
                builder.AppendLine(StringTable.StringTable.GetString2(102236));
                builder.AppendLine(StringTable.StringTable.GetString2(906336));
            }
            return builder;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public override StringBuilder EpClientObj()
        {
            // Two fixed string-table lines, the same on every call.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(StringTable.StringTable.GetString2(910202));
            builder.AppendLine(StringTable.StringTable.GetString2(910424));
            return builder;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Returns an empty string, not null.
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Fixed string-table entry.
            return StringTable.StringTable.GetString2(69820);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new, empty builder on every call.
            return new StringBuilder();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxHWPOSTILLib.AxHWPostil pstl = null;
            // hostForm starts null, so the finally block closes it only if it was actually
            // created.
            Form hostForm = null;
            try
            {
                // The control is added to a new Form between BeginInit and EndInit, so it has a
                // container while it initializes, before GetValue is called.
                pstl = new AxHWPOSTILLib.AxHWPostil();
                ((System.ComponentModel.ISupportInitialize)(pstl)).BeginInit();
                hostForm = new Form();
                hostForm.Controls.Add(pstl);
                ((System.ComponentModel.ISupportInitialize)(pstl)).EndInit();
                // GetValue is read with a fixed string-table name. A null result is replaced by an
                // empty string below.
                String sn = pstl.GetValue(StringTable.StringTable.GetString2(332896));
                ((System.ComponentModel.Component)(pstl)).Dispose();
                if(sn==null)
                {
                    sn = "";
                }
                return sn;
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(910632) + ex.Message + System.Environment.NewLine +
                      StringTable.StringTable.GetString2(901758) + ex.StackTrace);
                // Unlike most methods here, the error is logged and then rethrown, so callers of
                // this method must handle the exception themselves.
                throw ex;
            }
            finally
            {
                // The host form is closed whether GetValue succeeded or threw.
                if (hostForm != null)
                    hostForm.Close();
                ((System.ComponentModel.Component)(pstl)).Dispose();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string userPin)
        {
            // The Form gives the ActiveX control a container for its initialization. It is created
            // before the try block so that the finally block can reach it.
            Form hostForm = new Form();
            try
            {
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                hostForm.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();
                // The PIN is checked first with one fixed third argument. Only if that check does
                // not return 1 is it checked again with another, and the second result is returned
                // as is. For example, 0 then 1 gives 1, and 0 then 0 gives 0.
                if (axDocEdit.CheckUserPin(25, userPin, StringTable.StringTable.GetString2(0)) == 1)
                {
                    return 1;
                }
                return axDocEdit.CheckUserPin(25, userPin, StringTable.StringTable.GetString2(910668));
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2(910742) + ex.Message + System.Environment.NewLine +
                     StringTable.StringTable.GetString2(901758) + ex.StackTrace);
                // An exception gives 2 instead of a result from the control.
                return 2;
            }
            finally
            {
                hostForm = null;
            }
        }
        /// <summary>
        /// 获取证书加密类型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Constant, returned unchanged on every call.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<String, String> T_SignInfo()
        {
            // A new dictionary is built on every call, so a caller can change it without affecting
            // later calls. It holds three fixed key-value pairs from the string table.
            return new Dictionary<string, string> { 
                                                            { StringTable.StringTable.GetString2(122908),StringTable.StringTable.GetString2(122920)},
                                                            { StringTable.StringTable.GetString2(122932),StringTable.StringTable.GetString2(910776)},
                                                            { StringTable.StringTable.GetString2(125756),StringTable.StringTable.GetString2(913740)}
                                                        };
        }
    }
}
