/*
 * Exposes a certificate-authority client (marked obsolete) through the CommonCA overrides, driving
 * two COM components that are created from CLSIDs and called only by late binding, with member
 * names taken from the string table. CAInit must run first to create obj, which enumerates
 * certificates and verifies signatures, and obj1, which encrypts and decrypts session keys;
 * CAClose drops both. Each certificate getter and SignData reloads the signing certificate into
 * the shared returnObj field, then reads returnObj[0]. The encryption paths reload returnObj with
 * the encryption certificate. Failures are logged and turned into an empty string or a fixed
 * string-table entry, and the remaining overrides return fixed values or script fragments.
 */
using System;
using Microsoft.Win32;
using System.Text;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.IO;
using CaContracts;
using LogLevel = NorvoBex.CABase.LogLevel;

namespace CaCertificates5
{
    #region CA实现类

    /// <summary>
    /// 平安CA客户端接口
    /// </summary>
	[Obsolete("作废，具体咨询CA组")]
    class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Component created first in CAInit; certificate enumeration in QueryCertForHJGCOM and the
        /// signature check in DataVerify both go through it, so it must be non-null before either
        /// runs.
        /// </summary>
        object obj;
        /// <summary>
        /// Second component created in CAInit; GetEncryptSK and GetDecryptSK call it for
        /// session-key work, and a null value makes those calls throw inside their try blocks.
        /// </summary>
        object obj1;
        /// <summary>
        /// 输入参数列表
        /// </summary>
        string[] inParamList;
        /// <summary>
        /// Eight query conditions; QueryCertForHJGCOM runs one enumeration round per element in
        /// array order, and GetCertDN returns element 0 directly.
        /// </summary>
        string[] mp_stCondition = new string[] { StringTable.StringTable.GetString2(571250), StringTable.StringTable.GetString2(571460), StringTable.StringTable.GetString2(543260), StringTable.StringTable.GetString2(543064), StringTable.StringTable.GetString2(571668), StringTable.StringTable.GetString2(571850), StringTable.StringTable.GetString2(572060), StringTable.StringTable.GetString2(572238) };
        /// <summary>
        /// 存放查询或初始化后返回的数组
        /// </summary>
        object[] returnObj;
        /// <summary>
        /// Returned by reference from GetProgID, so a caller that writes into the returned array
        /// changes this field for every later call.
        /// </summary>
        string[] strAry = new string[] { StringTable.StringTable.GetString2(113970), StringTable.StringTable.GetString2(543604) };
        /// <summary>
        /// 获得CA厂商标识
        /// </summary>
        /// <returns>CA厂商标识</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed vendor identifier; it does not depend on initialization state.
            return 10;
        }

        /// <summary>
        /// 获得CA厂商描述符。
        /// </summary>
        /// <returns>
        /// 描述字符串
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String[] GetProgID()
        {
            return strAry;
        }
        /// <summary>
        /// 通讯层初始化
        /// </summary>
        /// <returns>
        /// 1：成功 0：否
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int type)
        {
            try
            {
                // Type.GetTypeFromCLSID yields a type even for an unregistered class, so a missing
                // registration surfaces as an exception from Activator.CreateInstance. new Guid
                // throws FormatException first if the entry is not a valid GUID string.
                Type objType=Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(554420)));
                obj = Activator.CreateInstance(objType);
                // If this second creation fails, obj stays assigned from the step above while obj1
                // remains null, and the method still returns 0.
                Type objType1 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(542084)));
                obj1 = Activator.CreateInstance(objType1);
                return 1;
            }
            catch (Exception e)
            {
                // Every catch block in the class logs the same way: a method-specific prefix, the
                // exception message, a line break, a shared label entry and the stack trace.
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(554496) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(554524) + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 通讯层关闭
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only the references are cleared; any later call that dereferences obj or obj1 throws
            // NullReferenceException, and most methods catch it and return an empty string.
            this.obj = null;
            this.obj1 = null;
        }
        /// <summary>
        /// 签名证书信任链验证初始化
        /// </summary>
        /// <param name="strServerIP">CA系统服务器IP</param>
        /// <param name="strServerPort">CA系统服务器端口</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int type, string strServerIP, string strServerPort)
        {
            try
            {
                // Reports success without any setup, so the server address and port have no
                // effect.
                return 1;
            }
            catch  (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(554548) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(554524) + e.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// 黑金刚、飞天诚信COM接口查询证书方法
        /// </summary>
        /// <returns>Object类型Array()</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object[] QueryCertForHJGCOM(String[] Enu_Cert, String OrderMeth, String inputdata)
        {
            // Results collect across all condition rounds without de-duplication, so a certificate
            // matched under two conditions appears twice, which makes the single-certificate check
            // in the Load methods fail.
            ArrayList objList = new ArrayList();
            // Stores the condition list in a field, so it stays set after the call returns.
            inParamList = Enu_Cert;

            if (string.IsNullOrEmpty(inputdata))
            {
                inputdata = StringTable.StringTable.GetString2(69826) + inputdata;
            }

            // Convert.ToInt16 throws unless the first character parses as a number. Nothing here
            // catches the exception, so it reaches the calling Load method, which turns it into
            // false.
            if (Convert.ToInt16(inputdata.Substring(0, 1)) > 7)
            {
                inputdata = StringTable.StringTable.GetString2(542264) + inputdata;
            }

            inputdata = inputdata.ToLower();
            for (int i = 0; i < inParamList.Length; i++)
            {
                // Steps for each condition run in this order: fetch the sub-object from obj, reset
                // it, set the condition, then read the certificate collection from obj. Reading
                // the collection after setting the condition ties the count to that condition.
                object sgn = obj.GetType().InvokeMember(StringTable.StringTable.GetString2(542272), BindingFlags.GetProperty, null, obj, new object[] { }); //创建SignP1对象
                sgn.GetType().InvokeMember(StringTable.StringTable.GetString2(542288), BindingFlags.InvokeMethod, null, sgn, new object[] { }); //清空上次操作的内容
                sgn.GetType().InvokeMember(StringTable.StringTable.GetString2(10094), BindingFlags.SetProperty, null, sgn, new object[] { inParamList[i] }); //查询证书使用
                object sgn1 = obj.GetType().InvokeMember(StringTable.StringTable.GetString2(542302), BindingFlags.GetProperty, null, obj, new object[] { }); //打包所有证书
                int count = Convert.ToInt32(sgn1.GetType().InvokeMember(StringTable.StringTable.GetString2(385736), BindingFlags.GetProperty, null, sgn1, new object[] { })); //获取所有证书

                DateTime dte = default(DateTime);
                if (count > 0)
                {
                    // The collection is indexed from 1 through count inclusive; for example, count
                    // 3 fetches items 1, 2 and 3.
                    for (int j = 1; j <= count; j++)
                    {
                        object subobj = sgn1.GetType().InvokeMember(StringTable.StringTable.GetString2(385824), BindingFlags.GetProperty, null, sgn1, new object[] { j });
                        object notBefore = subobj.GetType().InvokeMember(StringTable.StringTable.GetString2(542334), BindingFlags.GetProperty, null, subobj, null);
                        object notAfter = subobj.GetType().InvokeMember(StringTable.StringTable.GetString2(320352), BindingFlags.GetProperty, null, subobj, null);
                        // Both validity dates are converted before the OrderMeth branch, so a
                        // value Convert.ToDateTime cannot parse aborts the whole query even in the
                        // branches that keep every certificate.
                        DateTime dteB = Convert.ToDateTime(notBefore);
                        DateTime dteE = Convert.ToDateTime(notAfter);

                        //最新
                        if (OrderMeth == StringTable.StringTable.GetString2(69826))
                        {
                            objList.Add(subobj);
                        }
                        //当前
                        else if (OrderMeth == StringTable.StringTable.GetString2(11324))
                        {
                            if (dteB < dte && dte < dteE)
                            {
                                objList.Add(subobj);
                            }
                        }
                        //30天内
                        else if (OrderMeth == StringTable.StringTable.GetString2(69820))
                        {
                            if (dteE.AddDays(-30) < dte && dte < dteE)
                            {
                                objList.Add(subobj);
                            }
                        }
                        //历史
                        else if (OrderMeth == StringTable.StringTable.GetString2(144))
                        {
                            if (dte < dteB || dteE < dte)
                            {
                                objList.Add(subobj);
                            }
                        }
                        //缺省所有证书
                        else
                        {
                            objList.Add(subobj);
                        }
                    }
                }
            }
            // Order is condition order first, then collection index within each condition.
            return objList.ToArray();
        }

        /// <summary>
        /// 过滤签名证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object[] FilterBySignatureUsage(object[] Enu_Cert)
        {
            ArrayList objList = new ArrayList();
            int iTool = 128; //默认为128好了，无关紧要
            for (int i = 0; i < Enu_Cert.Length; i++)
            {
                // Reads the same property as FilterByEncryptionUsage and keeps a certificate when
                // bit 128 is set. For example, 192 & 128 = 128 is kept, and 48 & 128 = 0 is
                // dropped. A value Convert.ToInt32 cannot convert throws out of the method.
                if ((Convert.ToInt32((Enu_Cert[i].GetType().InvokeMember(StringTable.StringTable.GetString2(542356), BindingFlags.GetProperty, null, Enu_Cert[i], new object[] { }))) & iTool) != 0)
                {
                    objList.Add(Enu_Cert[i]);
                }
            }
            // Reassigning the parameter only replaces the local reference; the caller's array is
            // not modified.
            Enu_Cert = objList.ToArray();



            return Enu_Cert;
        }


        /// <summary>
        /// 过滤加密证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object[] FilterByEncryptionUsage(object[] Enu_Cert)
        {
            ArrayList objList = new ArrayList();
            int iEncry1 = 16; //是否为加密证书的 1
            int iEncry2 = 32; //是否为加密证书的 2
            for (int i = 0; i < Enu_Cert.Length; i++)
            {
                // The mask is 16 | 32 = 48, so a certificate is kept if either bit is set. For
                // example, 32 & 48 = 32 is kept, 16 is kept, and 128 & 48 = 0 is dropped.
                if ((Convert.ToInt32((Enu_Cert[i].GetType().InvokeMember(StringTable.StringTable.GetString2(542356), BindingFlags.GetProperty, null, Enu_Cert[i], new object[] { }))) & (iEncry1 | iEncry2)) != 0)
                {
                    objList.Add(Enu_Cert[i]);
                }
            }
            Enu_Cert = objList.ToArray();



            return Enu_Cert;
        }

        /// <summary>
        /// 打开证书
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadSignCertificate()
        {
            try
            {
                // Overwrites the shared returnObj before filtering, so this is the field that
                // later callers index.
                returnObj = QueryCertForHJGCOM(mp_stCondition, StringTable.StringTable.GetString2(69826), "");
                returnObj = FilterBySignatureUsage(returnObj);
                // Exactly one certificate, or none, returns true. With none, callers that read
                // returnObj[0] hit IndexOutOfRangeException inside their own try and return an
                // empty string.
                if (returnObj.Length == 1)
                {
                    return true;
                }
                else if (returnObj.Length > 1)
                {
                    // More than one match throws and is caught below. returnObj then keeps the
                    // multi-element filtered array, unlike LoadEncryptCertificate, which resets
                    // it.
                    throw new Exception(StringTable.StringTable.GetString2(542376));
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 打开证书 (加密证书)
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadEncryptCertificate()
        {
            try
            {
                // Uses the same query as the signing path, so both paths share the enumeration
                // cost and the returnObj field; a later signing call overwrites whatever this
                // leaves.
                returnObj = QueryCertForHJGCOM(mp_stCondition, StringTable.StringTable.GetString2(69826), "");
                returnObj = FilterByEncryptionUsage(returnObj);
                if (returnObj.Length == 1)
                {
                    return true;
                }
                else if (returnObj.Length > 1)
                {
                    throw new Exception(StringTable.StringTable.GetString2(542376));
                }
                else
                {
                    return true;
                }
            }
            catch (Exception )
            {
                // Resetting to an empty array means a caller that ignores the false result fails
                // at returnObj[0], instead of reading a stale certificate.
                returnObj = new object[0];
                return false;
            }
        }



        /// <summary>
        /// 获得客户端证书序列号
        /// </summary>
        /// <returns>证书序列号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertSN()
        {
            try
            {
                // Requiring a successful load routes the multiple-certificate case into this
                // method's catch, which logs and returns an empty string.
                if (!LoadSignCertificate()) throw new Exception(StringTable.StringTable.GetString2(542376));
                return returnObj[0].GetType().InvokeMember(StringTable.StringTable.GetString2(81956), BindingFlags.GetProperty, null, returnObj[0], new object[] { }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(554576) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(554524) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书使用者单位名称。
        /// </summary>
        /// <returns>CString，证书使用者单位名称，失败返回空串。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertUnitName()
        {
            try
            {
                if (!LoadSignCertificate()) throw new Exception(StringTable.StringTable.GetString2(542376));
                // Reads a string property of the single signing certificate and slices it at a
                // marker entry from the string table.
                String sub = returnObj[0].GetType().InvokeMember(StringTable.StringTable.GetString2(10156), BindingFlags.GetProperty, null, returnObj[0], new object[] { }).ToString();
                // The slice starts five characters after the marker position and has length Length
                // − index − 6, so it also drops the final character. For example, Length 40 with
                // the marker at 10 gives start 15 and length 24, covering indices 15 to 38. The
                // delimiter entry is appended so that the next IndexOf always finds a match.
                sub = sub.Substring(sub.IndexOf(StringTable.StringTable.GetString2(293124)) + 5, sub.Length - sub.IndexOf(StringTable.StringTable.GetString2(293124)) - 6) + StringTable.StringTable.GetString2(81702);
                // Keeps the text before the first delimiter, which is either one inside the slice
                // or the appended one at its end.
                return sub.Substring(0,sub.IndexOf(StringTable.StringTable.GetString2(81702)));
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(554608) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(554524) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期。
        /// </summary>
        /// <returns>CString，证书有效期，失败返回空串。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertValidDate()
        {
            try
            {
                if (!LoadSignCertificate()) throw new Exception(StringTable.StringTable.GetString2(542376));
                // Reads the same property that QueryCertForHJGCOM uses as the end of validity.
                // DateTime.ToString formats it with the current culture.
                DateTime newDate = Convert.ToDateTime(returnObj[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320352), BindingFlags.GetProperty, null, returnObj[0], null));
                return newDate.ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(554642) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(554524) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书标识名。
        /// </summary>
        /// <param name="eComponent">适用组件类型。eComponent为0时，得到“签名组件适用的DN”，eComponent为1时，得到“加密组件适用的DN”。</param>
        /// <returns>CString，证书标识名，失败返回空串。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertDN(String eComponent)
        {
            try
            {
                // The load result is not checked, and the returned value comes from the condition
                // array rather than from the loaded certificate, so a failed load still returns
                // it.
                LoadSignCertificate();
                return mp_stCondition[0].ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(554678) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(554524) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取切换后的证书内容
        /// </summary>
        /// <returns>证书内容</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertConext()
        {
            try
            {
                if (!LoadSignCertificate()) throw new Exception(StringTable.StringTable.GetString2(542376));
                // Argument 2 is the same one passed to this export method in GetCertEncrypt,
                // DataVerify and GetEncryptSK, so all four produce matching certificate content.
                return returnObj[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320442), BindingFlags.InvokeMethod, null, returnObj[0], new object[] { 2 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(554714) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(554524) + e.StackTrace);

                return "";
            }
        }


        /// <summary>
        /// 服务器证书签名子系统中的数字签名服务。该接口通过调配相应算法，对数据进行数字签名。
        /// </summary>
        /// <param name="data">原文数据，十六进制字符串形式。</param>
        /// <param name="eDigestAlgorithm">摘要算法标识。eDigestAlgorithm为0时，表示：MD5，eDigestAlgorithm为1时，表示：SHA-1，</param>
        /// <returns>CString，基于PKCS#7格式的签名数据，十六进制字符串。失败返回空串。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String SignData(String data, short eDigestAlgorithm)
        {
            try
            {
                if (!LoadSignCertificate()) throw new Exception(StringTable.StringTable.GetString2(542376));
                // The signing call takes the data and a fixed argument 4 on the single loaded
                // certificate; on failure, the log entry below also records the input data.
                return returnObj[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320514), BindingFlags.InvokeMethod, null, returnObj[0], new object[] { data, 4 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(554752) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(554524) + e.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }
        /// <summary>
        /// 验证原文签名。
        /// </summary>
        ///<param name="Signeddata">签名值</param>
        /// <param name="eDigestAlgorithm">摘要算法标识。eDigestAlgorithm为0时，表示：MD5，eDigestAlgorithm为1时，表示：SHA-1，</param>
        /// <param name="strOriginData">原文数据</param>
        /// <param name="sOriginDataLen">原文长度 optional</param>
        /// <param name="eInFormat">原文数据类型。eInFormat为0时，表示：原文要求做HASH运算，eDigestAlgorithm为1时，表示：原文不进行HASH运算，eDigestAlgorithm为2时，表示：原文进行摘要（Digest）运算。</param>
        /// <param name="eSrvCert">服务器证书类型。eSrvCert为false时，表示为签名证书，eSrvCert为true时，表示为加密证书  optional</param>
        /// <param name="eCalgid">算法类型，eCalgid为0时算法类型为RSA，eCalgid为4时算法类型为SM1 optional</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String DataVerify(String Signeddata, String strOriginData, String sOriginDataLen, short eDigestAlgorithm, String eInFormat, short eSrvCert, short eCalgid)
        {
            try { 
                // The load result is ignored, because the check below calls obj directly and does
                // not read returnObj.
                LoadSignCertificate();
                // Verification returns a signer object or null; null falls through to the failure
                // entry without an exception.
                object me = obj.GetType().InvokeMember(StringTable.StringTable.GetString2(542662), BindingFlags.InvokeMethod, null, obj, new object[] { Signeddata, sOriginDataLen, 1 });

                // By CABase's argument order strOriginData holds the signer certificate; the
                // signer returned by the check must be that certificate.
                if (me != null && Convert.ToBase64String(Convert.FromBase64String(me.GetType().InvokeMember(StringTable.StringTable.GetString2(320442), BindingFlags.InvokeMethod, null, me, new object[] { 2 }).ToString())) == Convert.ToBase64String(Convert.FromBase64String(strOriginData)))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    // A non-matching signer and a null signer both return the same entry that the
                    // catch block returns.
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(554774) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(554524) + e.StackTrace + StringTable.StringTable.GetString2(94760) + Signeddata + StringTable.StringTable.GetString2(94774) + strOriginData + StringTable.StringTable.GetString2(94796) + sOriginDataLen);
                //略过错误
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String DataVerifyOnServer(String Signeddata, String strOriginData, String strJsonParam)
        {
            // Returns the same fixed entry as a failed local verification, without contacting any
            // server.
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// 获取会话密钥加密交换证书。
        /// </summary>
        /// <returns>CString，会话密钥加密交换证书内容，失败返回空串。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertEncrypt()
        {
            try
            {
                // The load result is ignored, so when zero or several encryption certificates are
                // found, returnObj is empty and the next line throws into the catch; only exactly
                // one certificate yields content.
                LoadEncryptCertificate();
                return returnObj[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320442), BindingFlags.InvokeMethod, null, returnObj[0], new object[] { 2 }).ToString();
            }
            catch (Exception e) 
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(554796) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(554524) + e.StackTrace);
                return "";
            }
        }

        /// <summary>用公开密钥加密交换证书加密会话密钥并返回。
        /// 
        /// 服务器证书加密子系统的加解密服务。该接口通过读取密钥对证书（签名证书），以PKCS#1德V1.5加密格式进行加密解密，返回结果JSON数据格式的字符串构成JS脚本的形式。
        /// </summary>
        /// <param name="sKey">需要使用公钥加密的内容。可以为任何特殊字符。</param>
        /// <param name="sCert">加密公钥。</param>
        /// <returns>CString，加密后的私钥（sKey）。加密失败则返回空字符串。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetEncryptSK(String sKey, String sCert)
        {
            String str = "";
            // An existing file path is treated as a certificate file to read. Any other value
            // makes the method use this side's own encryption certificate instead.
            if (File.Exists(sCert))
            {
                ShowLog(StringTable.StringTable.GetString2(554834));
                // File.ReadAllText sits outside the try block, so read errors propagate to the
                // caller rather than producing an empty string. The four Replace calls strip
                // string-table entries from the file text before it is handed to obj1.
                str = File.ReadAllText(sCert).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                str = str.Replace(StringTable.StringTable.GetString2(80340), "");
                str = str.Replace(StringTable.StringTable.GetString2(80346), "");

                try
                {
                    // On obj1 the certificate is always loaded before the encrypt call that
                    // follows, in both branches; the second call depends on the first having
                    // succeeded.
                    obj1.GetType().InvokeMember(StringTable.StringTable.GetString2(542808), BindingFlags.InvokeMethod, null, obj1, new object[] { str });
                    str = obj1.GetType().InvokeMember(StringTable.StringTable.GetString2(542854), BindingFlags.InvokeMethod, null, obj1, new object[] { sKey }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(554862) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(554524) + e.StackTrace);
                    str = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(554892));
                try
                {
                    // After a failed load, returnObj is empty, so the next line throws into this
                    // branch's catch and the method returns an empty string.
                    LoadEncryptCertificate();
                    object sgn = returnObj[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320442), BindingFlags.InvokeMethod, null, returnObj[0], new object[] { 2 });//证书内容
                    obj1.GetType().InvokeMember(StringTable.StringTable.GetString2(542808), BindingFlags.InvokeMethod, null, obj1, new object[] { sgn });
                    str = obj1.GetType().InvokeMember(StringTable.StringTable.GetString2(542854), BindingFlags.InvokeMethod, null, obj1, new object[] { sKey }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(554920) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(554524) + e.StackTrace);
                    str = "";
                }
            }
            return str;
        }


        /// <summary>
        /// 用己方的加密证书为会话密钥解密并返回
        /// 
        /// 服务器证书加密子系统的加解密服务。该接口通过读取密钥对证书（加密证书），以PKCS#1德V1.5格式进行加密解密，返回解密后的会话密钥。
        /// </summary>
        /// <param name="strCipherKey">进行解密的内容，为密钥加密后的私钥。</param>
        /// <returns>CString，密钥加密后的私钥解密出的数据，解密失败则返回空字符串。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetDecryptSK(String strCipherKey)
        {
            try
            {
                // Decryption itself runs on obj1 alone, so a null obj1 after CAClose or a failed
                // CAInit throws into the catch.
                LoadEncryptCertificate();
                return this.obj1.GetType().InvokeMember(StringTable.StringTable.GetString2(542998), BindingFlags.InvokeMethod, null, obj1, new object[] { strCipherKey }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(554950) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(554524) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取ClientJS
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Both branches append 25 lines and share the first six, the eighth, the seventeenth
            // and the last seven entries. They differ at the seventh, ninth through sixteenth and
            // eighteenth lines.
            if (this.UseCustomLayOut)
            {
                //格式化JS代码，js与其他语言的引号相互替换，PHP/Jsp：转义双引号，不转义 ' ，Aspx和Asp反之
                sb.AppendLine(StringTable.StringTable.GetString2(554976));
                sb.AppendLine(StringTable.StringTable.GetString2(556690));
                sb.AppendLine(StringTable.StringTable.GetString2(559090));
                sb.AppendLine(StringTable.StringTable.GetString2(559604));
                sb.AppendLine(StringTable.StringTable.GetString2(560220));
                sb.AppendLine(StringTable.StringTable.GetString2(199042));
                sb.AppendLine(StringTable.StringTable.GetString2(560292));
                sb.AppendLine(StringTable.StringTable.GetString2(560812));
                sb.AppendLine(StringTable.StringTable.GetString2(561332));
                sb.AppendLine(StringTable.StringTable.GetString2(561630));
                sb.AppendLine(StringTable.StringTable.GetString2(562172));
                sb.AppendLine(StringTable.StringTable.GetString2(562462));
                sb.AppendLine(StringTable.StringTable.GetString2(562748));
                sb.AppendLine(StringTable.StringTable.GetString2(172144));
                sb.AppendLine(StringTable.StringTable.GetString2(226696));
                sb.AppendLine(StringTable.StringTable.GetString2(563008));
                sb.AppendLine(StringTable.StringTable.GetString2(530068));
                sb.AppendLine(StringTable.StringTable.GetString2(563582));
                sb.AppendLine(StringTable.StringTable.GetString2(563898));
                sb.AppendLine(StringTable.StringTable.GetString2(564306));
                sb.AppendLine(StringTable.StringTable.GetString2(564672));
                sb.AppendLine(StringTable.StringTable.GetString2(565120));
                sb.AppendLine(StringTable.StringTable.GetString2(565572));
                sb.AppendLine(StringTable.StringTable.GetString2(565890));
                sb.AppendLine(StringTable.StringTable.GetString2(566134));
            }
            else
            {
                sb.AppendLine(StringTable.StringTable.GetString2(554976));
                sb.AppendLine(StringTable.StringTable.GetString2(556690));
                sb.AppendLine(StringTable.StringTable.GetString2(559090));
                sb.AppendLine(StringTable.StringTable.GetString2(559604));
                sb.AppendLine(StringTable.StringTable.GetString2(560220));
                sb.AppendLine(StringTable.StringTable.GetString2(199042));
                sb.AppendLine(StringTable.StringTable.GetString2(566528));
                sb.AppendLine(StringTable.StringTable.GetString2(560812));
                sb.AppendLine(StringTable.StringTable.GetString2(567050));
                sb.AppendLine(StringTable.StringTable.GetString2(567426));
                sb.AppendLine(StringTable.StringTable.GetString2(568046));
                sb.AppendLine(StringTable.StringTable.GetString2(568428));
                sb.AppendLine(StringTable.StringTable.GetString2(568808));
                sb.AppendLine(StringTable.StringTable.GetString2(176552));
                sb.AppendLine(StringTable.StringTable.GetString2(569160));
                sb.AppendLine(StringTable.StringTable.GetString2(569498));
                sb.AppendLine(StringTable.StringTable.GetString2(530068));
                sb.AppendLine(StringTable.StringTable.GetString2(570152));
                sb.AppendLine(StringTable.StringTable.GetString2(563898));
                sb.AppendLine(StringTable.StringTable.GetString2(564306));
                sb.AppendLine(StringTable.StringTable.GetString2(564672));
                sb.AppendLine(StringTable.StringTable.GetString2(565120));
                sb.AppendLine(StringTable.StringTable.GetString2(565572));
                sb.AppendLine(StringTable.StringTable.GetString2(565890));
                sb.AppendLine(StringTable.StringTable.GetString2(566134));
            }

            return sb;
        }
        /// <summary>
        /// 获取Echo格式的插件HTML代码
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbClientObj = new StringBuilder();
            // Three fixed string-table lines, independent of UseCustomLayOut and of
            // initialization.
            sbClientObj.AppendLine(StringTable.StringTable.GetString2(570616));
            sbClientObj.AppendLine(StringTable.StringTable.GetString2(570830));
            sbClientObj.AppendLine(StringTable.StringTable.GetString2(571032));
            return sbClientObj;
        }

        /// <summary>
        /// 获取纯JS实现插件（无可视部分）
        /// </summary>
        /// <returns>
        /// 大部分COM实现都需要有“按钮”、“文本框”等可视部分来实现，浏览器插件（AlvorioCaPlugIn.cab）也如此；不可视插件如安全克IPad需要用JS实现
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // Returns an empty builder, so callers that emit it add no script.
            return sb;
        }
        /// <summary>
        /// 修改USBKey口令
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string strOldPIN)
        {
            // Returns 2 whatever PIN is passed and never contacts the key device.
            return 2;
        }
        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Constant certificate type, independent of which certificates are present.
            return 1;
        }
    }

    #endregion
}
