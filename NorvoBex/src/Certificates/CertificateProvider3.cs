/*
 * Adapts a COM electronic-seal component to the NorvoBex.CommonCA contract, so the rest of the
 * program can read certificate fields, sign, verify, and wrap or unwrap a key through one
 * interface. CAInit creates the COM object, from a class ID in the resource string table, into the
 * shared _esDocEdit field, and CAClose drops it. Most methods that use _esDocEdit expect CAInit to
 * have succeeded first; DataVerifyOnServer creates the object itself when it is null. Every COM
 * call is late-bound through InvokeMember, with member names and comparison values fetched from
 * ResourceStrings.StringTable by number, so a wrong key changes which member is called without any
 * compile-time error. Certificate reads share one call sequence: an initialising call with 1, a
 * selection call with 0 or 1, a no-argument call, then a read with a field index whose result is
 * converted with ToString. Most methods catch exceptions, log them through ShowLog, and return an
 * empty string or 0 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Web;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Certificates
{
    /// <summary>
    /// All state lives in the two fields below, so one instance holds at most one COM object at a
    /// time, and every call on the instance shares it.
    /// </summary>
    class CertificateProvider3 : NorvoBex.CommonCA
    {
        // 电子印章SDK的COM接口
        private object _esDocEdit;
        /// <summary>
        /// Two program IDs are read from the string table in the constructor. GetProgID returns
        /// this same array on every call rather than building a new one.
        /// </summary>
        private string[] _progID;

        /// <summary>
        /// The constructor fills only _progID. The COM object is not created here, so _esDocEdit
        /// stays null until CAInit runs. Most calls made before then end in their catch blocks with
        /// a logged NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateProvider3()
        {
            _progID = new string[] { ResourceStrings.StringTable.GetString(220222), ResourceStrings.StringTable.GetString(1274394) };
        }

        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns>18 表示：西安CA</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 18;
        }

        /// <summary>
        /// 获取程序ID；不同的ProgID表示不同版本的电子印章控件。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return _progID;
        }


        /// <summary>
        /// 生成证书相关的COM对象
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int type)
        {
            // Resolves the COM class from a GUID string in the table and instantiates it. A
            // malformed GUID string makes the Guid constructor throw FormatException, and an
            // unregistered class makes CreateInstance throw. Both cases reach the catch, which
            // logs the message and stack trace and returns 0 instead of 1.
            try
            {
                Type _type = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(1262370)));
                _esDocEdit = Activator.CreateInstance(_type);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(1328268) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1328304) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 释放证书相关的资源
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only the reference is dropped; no Marshal.ReleaseComObject call is made. The
            // underlying COM object is released when its runtime callable wrapper is finalized.
            // Any later call that needs the object must be preceded by a new CAInit.
            _esDocEdit = null;
        }

        /// <summary>
        /// Invokes the initialising member with argument 1 before each certificate read. Failures
        /// are logged and swallowed, so callers carry on into their next COM call. If _esDocEdit is
        /// null, that next call throws, and the caller's own catch handles it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            try
            {
                Type pType = _esDocEdit.GetType();
                pType.InvokeMember(ResourceStrings.StringTable.GetString(1262640),
                BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 1 });
            }
            catch (Exception)
            {
                ShowLog(ResourceStrings.StringTable.GetString(1328336));
            }
        }

        /// <summary>
        /// 生成证书相关的信息对象
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int type, string pSSignSDKMessage, string pESSealName)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(1328364) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1328304) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书的序列号
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            string strSN;
            try
            {
                // Order matters here. The final read runs against whatever state the three earlier
                // calls leave in the COM object, so skipping or reordering a step changes what is
                // returned. In this method the selection call gets 0 and the read asks for field
                // index 4.
                Initialize();

                Type pType2 = _esDocEdit.GetType();
                pType2.InvokeMember(ResourceStrings.StringTable.GetString(1262690),
                BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 0 });

                _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1262728),
                BindingFlags.InvokeMethod, null, _esDocEdit, null);

                Type pType = _esDocEdit.GetType();
                // If the COM member returns null, ToString throws NullReferenceException. The
                // catch turns that into an empty string, the same result as any other failure.
                strSN = pType.InvokeMember(ResourceStrings.StringTable.GetString(1262752), BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 4 }).ToString();

                return strSN;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(1328400) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1328304) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书的单位
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Uses the same sequence as GetCertSN with selection 0. Only the final field index
                // differs: 8 instead of 4.
                Initialize();

                Type pType2 = _esDocEdit.GetType();
                pType2.InvokeMember(ResourceStrings.StringTable.GetString(1262690),
                BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 0 });

                _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1262728),
                BindingFlags.InvokeMethod, null, _esDocEdit, null);

                Type pType = _esDocEdit.GetType();
                string strSN = pType.InvokeMember(ResourceStrings.StringTable.GetString(1262752), BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 8 }).ToString();

                return strSN;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(1328440) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1328304) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // This reader differs from the others in two places: the selection call gets 1
                // instead of 0, and the final read asks for index 6. The text is returned as the
                // COM object formats it, with no date parsing here. Callers receive raw text, or
                // an empty string on failure.
                Initialize();

                Type pType2 = _esDocEdit.GetType();
                pType2.InvokeMember(ResourceStrings.StringTable.GetString(1262690),
                BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 1 });

                _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1262728),
                BindingFlags.InvokeMethod, null, _esDocEdit, null);

                Type pType = _esDocEdit.GetType();
                string strSN = pType.InvokeMember(ResourceStrings.StringTable.GetString(1262752), BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 6 }).ToString();

                return strSN;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(1328482) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1328304) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 指定的证书,获取单位的信息
        /// </summary>
        /// <param name="SN">SN号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string SN)
        {
            try
            {
                // The result is a fixed table string. The COM object is not consulted, so this
                // call works even before CAInit.
                return ResourceStrings.StringTable.GetString(1328526);
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(1328610) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1328304) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取当前证书的颁发者，如：CN=CFCA TEST CA;OU=Certification Authority;O=CFCA
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Uses selection 0 and field index 9. GetCertEncrypt reads the same index 9 but
                // after selection 1, so the two results differ only through that earlier selection
                // call.
                Initialize();

                Type pType2 = _esDocEdit.GetType();
                pType2.InvokeMember(ResourceStrings.StringTable.GetString(1262690),
                BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 0 });

                _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1262728),
                BindingFlags.InvokeMethod, null, _esDocEdit, null);

                Type pType = _esDocEdit.GetType();
                string strSN = pType.InvokeMember(ResourceStrings.StringTable.GetString(1262752), BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 9 }).ToString();

                return strSN;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(1328654) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1328304) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对字符串进行签名  函数的参数比较少， 
        /// </summary>
        /// <param name="inData">原始数据字符串(Base64编码)</param>
        /// <param name="iHashType">签名的算法，目前不需要处理</param>
        /// <returns>签名结果(Base64编码)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string inData, short iHashType)
        {
            try
            {
                // The initialising call is made directly rather than through Initialize, so a
                // failure here is not swallowed. It goes to this method's catch, which also logs
                // inData. The call is then followed by selection 0 and a no-argument call.
                _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1262640),
                 BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 1 });

                _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1262690),
                BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 0 });

                // The no-argument call's text must equal table string 4504 before signing goes on.
                // The == here is ordinal string equality, so a result that differs only in case or
                // whitespace counts as a refusal.
                if (ResourceStrings.StringTable.GetString(4504) == _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1262728),
BindingFlags.InvokeMethod, null, _esDocEdit, null).ToString())
                {
                    // Signs inData, passing table string 4400 as the second argument. Only when
                    // this call also returns the 4504 string is the signature fetched, by a
                    // separate no-argument call. Either failed check logs the same message and
                    // returns an empty string, so callers cannot tell which step refused.
                    if (ResourceStrings.StringTable.GetString(4504) == _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(792388),
       BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { inData, ResourceStrings.StringTable.GetString(4400) }).ToString())
                        return _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1263064), BindingFlags.InvokeMethod, null, _esDocEdit, null).ToString();
                    else
                        ShowLog(ResourceStrings.StringTable.GetString(1328700));
                    return "";
                }
                else
                    ShowLog(ResourceStrings.StringTable.GetString(1328700));
                return "";
            }
            catch (Exception ex)
            {
                // The log entry appends the full input data after the stack trace, so large inputs
                // produce equally large log lines.
                ShowLog(ResourceStrings.StringTable.GetString(1328714) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1328304) + ex.StackTrace + ResourceStrings.StringTable.GetString(11418) + inData);
                return "";
            }
        }

        /// <summary>
        /// 证书原始数据验证
        /// </summary>
        /// <param name="inData">原始数据</param>
        /// <param name="signdata">签名值 Base64编码</param>
        /// <param name="cert">客户端编码证书</param>
        /// <param name="iDataType">原始数据类型.原始数据：0,Base64Encoder之后数据：1 ,计算数据HASH值：2</param>
        /// <param name="strAlgorithm">计算的算法标识,MD5、SHA1、RIPEMD160等.</param>
        /// <param name="iKeyType">签名密钥类型:0标识签名密钥(U盾)，1标识加密密钥（不推荐使用）</param>
        /// <param name="iEncodeType">证书编码类型：0客户端证书编码Hex；1客户端证书编码Base64</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string inData, string signdata,
            string cert, short iDataType, string strAlgorithm, short iKeyType, short iEncodeType)
        {
            try
            {
                string sRet;
                // Arguments go to the COM member as data, certificate, signature, then the 4400
                // and 4504 strings, so cert comes before signdata, unlike this method's own
                // parameter order. CAInit is not called here, so _esDocEdit must already exist.
                sRet = _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(222104),
                   BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { inData, cert, signdata, ResourceStrings.StringTable.GetString(4400), ResourceStrings.StringTable.GetString(4504) }).ToString();
                // When the COM result equals the 4504 string, this returns the 4400 string; any
                // other result returns 4504. Exceptions also return 4504, so callers see an error
                // the same way as any non-4504 result. DataVerifyOnServer maps the same call the
                // other way round.
                if (sRet == ResourceStrings.StringTable.GetString(4504))
                    return ResourceStrings.StringTable.GetString(4400);
                else
                    return ResourceStrings.StringTable.GetString(4504);
            }
            catch (Exception ex)
            {
                // The entry logs the data, the signature and the certificate, each preceded by a
                // table string, after the stack trace.
                ShowLog(ResourceStrings.StringTable.GetString(1328744) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1328304) + ex.StackTrace + ResourceStrings.StringTable.GetString(11418) + inData + ResourceStrings.StringTable.GetString(24196) + signdata + ResourceStrings.StringTable.GetString(24218) + cert);
                return ResourceStrings.StringTable.GetString(4504);
            }
        }

        /// <summary>
        /// 验证在服务器端的签名对数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string msg, string signdata, string cert)
        {
            // Creates the COM object lazily when CAInit has not run or CAClose has cleared it, so
            // this method can be called on its own. There is no try/catch here. A bad GUID, a
            // failed creation or a failing COM call reaches the caller as an exception.
            if (_esDocEdit == null)
            {
                Type _type = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(1262370)));
                _esDocEdit = Activator.CreateInstance(_type);
            }
            string sRet;
            sRet = _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(222104),
                BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { msg, cert, signdata, ResourceStrings.StringTable.GetString(4400), ResourceStrings.StringTable.GetString(4504) }).ToString();
            // A 4504 result is passed through unchanged as 4504; any other result becomes 4400.
            if (sRet == ResourceStrings.StringTable.GetString(4504))
                return ResourceStrings.StringTable.GetString(4504);
            else
                return ResourceStrings.StringTable.GetString(4400);
        }
        /// <summary>
        /// 获取加密证书字符串,网厅项目必须实现该函数，返回一个当前当前用户的加密证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Uses the same sequence as GetCertConext but with selection 1. The text read from
                // index 9 under that selection is returned as is.
                Initialize();

                Type pType2 = _esDocEdit.GetType();
                pType2.InvokeMember(ResourceStrings.StringTable.GetString(1262690),
                BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 1 });

                _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1262728),
                BindingFlags.InvokeMethod, null, _esDocEdit, null);

                Type pType = _esDocEdit.GetType();
                string strSN = pType.InvokeMember(ResourceStrings.StringTable.GetString(1262752), BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 9 }).ToString();

                return strSN;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(1328774) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1328304) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取加密的SK
        /// </summary>
        /// <param name="strWQCert">网厅的证书</param>
        /// <param name="strSealFile">印章的路径</param>
        /// <returns>返回值和AESKey的格式必须完全匹配，由电子印章JAVA SDK + C#本身确定</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string strWQCert, string strSealFile)
        {
            // Picks one of two sources for the seal data: the file named by strSealFile if it
            // exists, otherwise a read from the certificate through the usual sequence. Both paths
            // pass strWQCert and the seal data to the same member along with the 4400 string. The
            // result is fetched only when that member reports the 4504 string; otherwise
            // resultdata stays empty.
            string resultdata = "";

            // File.Exists returns false for a null, empty or inaccessible path, so such inputs
            // take the second branch instead of throwing.
            if (System.IO.File.Exists(strSealFile))
            {
                ShowLog(ResourceStrings.StringTable.GetString(1328820));
                // ReadAllText runs outside the try. An I/O error here, such as the file being
                // removed after the Exists check or access being denied, reaches the caller as an
                // exception instead of an empty string.
                string custr = System.IO.File.ReadAllText(strSealFile);

                // Removes four table strings from the file text before use. Replace removes every
                // occurrence, not only the first.
                custr = custr.Replace(ResourceStrings.StringTable.GetString(752), "").Replace(ResourceStrings.StringTable.GetString(810), "");
                custr = custr.Replace(ResourceStrings.StringTable.GetString(864), "");
                custr = custr.Replace(ResourceStrings.StringTable.GetString(870), "");
                try
                {
                    if (ResourceStrings.StringTable.GetString(4504) == _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(222228),
  BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { strWQCert, custr, ResourceStrings.StringTable.GetString(4400) }).ToString())
                    {
                        resultdata = _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1263442), BindingFlags.InvokeMethod, null, _esDocEdit, null).ToString();
                    }

                }
                catch (Exception ex)
                {
                    ShowLog(ResourceStrings.StringTable.GetString(1328856) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1328304) + ex.StackTrace);
                    return "";
                }


            }
            else
            {
                // The second path writes the initialising call inline, as SignData does. It then
                // selects with 1 and reads index 9, the same field GetCertEncrypt returns.
                ShowLog(ResourceStrings.StringTable.GetString(1328894));
                try
                {
                    Type pType2 = _esDocEdit.GetType();
                    pType2.InvokeMember(ResourceStrings.StringTable.GetString(1262640),
                    BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 1 });

                    Type pType = _esDocEdit.GetType();
                    pType.InvokeMember(ResourceStrings.StringTable.GetString(1262690), BindingFlags.InvokeMethod, null, _esDocEdit,
   new object[] { 1 });

                    _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1262728),
                    BindingFlags.InvokeMethod, null, _esDocEdit, null);

                    Type _type = _esDocEdit.GetType();
                    string sealdata = _type.InvokeMember(ResourceStrings.StringTable.GetString(1262752), BindingFlags.InvokeMethod, null, _esDocEdit,
   new object[] { 9 }).ToString();
                    // An empty read skips the wrapping call entirely, leaving resultdata empty.
                    if ("" != sealdata)
                    {
                        if (ResourceStrings.StringTable.GetString(4504) == _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(222228),
      BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { strWQCert, sealdata, ResourceStrings.StringTable.GetString(4400) }).ToString())
                        {
                            resultdata = _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1263442), BindingFlags.InvokeMethod, null, _esDocEdit, null).ToString();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ShowLog(ResourceStrings.StringTable.GetString(1328930) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1328304) + ex.StackTrace);
                    return "";
                }
            }

            // Post-processing drops the last character, then trims every trailing '='. For
            // example, "ABCD==!" becomes "ABCD==" and then "ABCD". An empty result skips
            // Substring, which would throw for a length of -1, and is returned as an empty string.
            string ret = resultdata.ToString();
            if (ret.Length > 0)
                ret = ret.Substring(0, ret.Length - 1);
            return ret.TrimEnd('=');
        }
        /// <summary>
        /// 解密描述
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string data)
        {
            try
            {
                string sRet;
                // Passes data to the decrypting member. Only when that member reports the 4504
                // string is the result read, with argument 0. Any other report returns an empty
                // string without logging; only exceptions are logged.
                sRet = _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(222382),
                   BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { data }).ToString();
                if (ResourceStrings.StringTable.GetString(4504) == sRet)
                {
                    return _esDocEdit.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1263572),
                        BindingFlags.InvokeMethod, null, _esDocEdit, new object[] { 0 }).ToString();
                }
                else
                    return "";
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.GetString(1328968) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1328304) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 网厅JS，返回需要引入网厅的JS页面
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // UseCustomLayOut, inherited from the base class, chooses the middle block. Both
            // branches start with the same two strings (42150, 1329002) and end with the same five
            // (1268536 through 1331348). AppendLine adds Environment.NewLine after each, so the
            // output holds one fragment per line in exactly this order.
            if (UseCustomLayOut)
            {
                sb.AppendLine(ResourceStrings.StringTable.GetString(42150));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1329002)); sb.AppendLine(ResourceStrings.StringTable.GetString(1279062)); sb.AppendLine(ResourceStrings.StringTable.GetString(1329222));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1280208));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1280638));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1329670));
                sb.AppendLine(ResourceStrings.StringTable.GetString(357076)); sb.AppendLine(ResourceStrings.StringTable.GetString(762446)); sb.AppendLine(ResourceStrings.StringTable.GetString(1281400));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1329930));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1268536));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1268902));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1330604));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1331060));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1331348));
            }
            else
            {           
                sb.AppendLine(ResourceStrings.StringTable.GetString(42150));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1329002));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1331626));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1332156));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1332682));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1333206));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1333728));
                sb.AppendLine(ResourceStrings.StringTable.GetString(28870)); sb.AppendLine(ResourceStrings.StringTable.GetString(85008)); sb.AppendLine(ResourceStrings.StringTable.GetString(1334084));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1334608));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1268536));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1268902));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1330604));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1331060));
                sb.AppendLine(ResourceStrings.StringTable.GetString(1331348));
            }

            return sb;
        }

        /// <summary>
        /// 网厅对象，返回对象
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // A new builder is created on each call, so callers can append to the returned object
            // without affecting later calls.
            StringBuilder sb=new StringBuilder();
            sb.AppendLine(ResourceStrings.StringTable.GetString(617300));
            sb.AppendLine(ResourceStrings.StringTable.GetString(1335456));
            return sb;
        }

        /// <summary>
        /// 签章名称
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 网厅JS，返回需要引入网厅的JS页面
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// netget cs 签名证书类型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return ResourceStrings.StringTable.GetString(20854);
        }

        /// <summary>
        /// 校验USBKEY用户口令
        /// </summary>
        /// <param name="PassWord">用户口令 </param>
        /// <returns>1-验证通过，0-验证失败，2-验证出错</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string PassWord)
        {
            try
            {
                // Uses a separate AxDocEdit ActiveX control rather than _esDocEdit, so this works
                // without CAInit. The control is placed in a new Form that is never shown.
                // BeginInit and EndInit bracket adding it to the form's Controls, following the
                // AxHost initialisation pattern.
                AxIWEBOALib.AxDocEdit _TmpESDocEdit = new AxIWEBOALib.AxDocEdit();
                Form frm = new Form();
                ((System.ComponentModel.ISupportInitialize)(_TmpESDocEdit)).BeginInit();
                frm.Controls.Add(_TmpESDocEdit);
                ((System.ComponentModel.ISupportInitialize)(_TmpESDocEdit)).EndInit();

                // Passes mode 2, the password and an empty third argument. A return of exactly 1
                // maps to 1, and any other value maps to 0. Any exception, for example from an
                // unregistered control, maps to 2.
                if (_TmpESDocEdit.CheckUserPin(2, PassWord, "") == 1)
                    return 1;
                else
                    return 0;
            }
            catch (Exception)
            {
                return 2;
            }
        }

        /// <summary>
        /// 获取电子签章证书类型
        /// </summary>
        /// <returns>0 - 标识SM2算法RSA算法证书，1 - 标识SM2算法证书</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;  //1-SM2，0-RSA
        }
        /// <summary>
        /// 获取签名显示相关参数
        /// </summary>
        /// <returns>
        /// SignTime / 签名时间
        /// SignCert/ 签名证书
        /// SignerName / 签名者
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Each call builds a new dictionary of three entries from table strings.
            // Dictionary.Add throws ArgumentException on a repeated key, so the three key strings
            // must resolve to distinct text.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add(ResourceStrings.StringTable.GetString(21008), ResourceStrings.StringTable.GetString(21020));
            dic.Add(ResourceStrings.StringTable.GetString(21032), ResourceStrings.StringTable.GetString(1270634));
            dic.Add(ResourceStrings.StringTable.GetString(23024), ResourceStrings.StringTable.GetString(1274046));
            return dic;
        }

    }
}
