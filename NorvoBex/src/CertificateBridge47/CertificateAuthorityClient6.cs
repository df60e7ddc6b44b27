/*
 * Connects this program's certificate-authority interface to a set of COM components through late
 * binding. CAInit creates four COM objects from CLSIDs kept in the string table, and the other
 * methods drive those objects with InvokeMember, using property and method names also taken from
 * the string table. Most certificate reads follow one fixed sequence on certpack: set a mode
 * property, invoke a query method with an item number, then read a shared result property. The
 * object therefore holds state between these calls, and the steps must stay in order. Failures are
 * logged and become empty strings or 0/2 status codes, except in GetDeviceNum, which rethrows.
 * ActiveX controls placed on Forms that are never shown handle PIN checks and device serial reads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;


using System.Windows.Forms;
using CertificateBridge47;
using CaContracts;





namespace CertificateBridge47
{
    /// <summary>
    /// Each COM-backed method depends on fields set by CAInit. Any of them running before CAInit,
    /// or after CAClose, gets a NullReferenceException from GetType() on a null field, which its
    /// catch turns into the failure value. The one exception is DataVerifyOnServer, which creates
    /// readCert on demand.
    /// </summary>
    class CertificateAuthorityClient6 : NorvoBex.CommonCA
    {


        #region Variable

        /// <summary>
        /// 数字证书接口
        /// </summary>
        private object certpack = null;

        /// <summary>
        /// 签章接口
        /// </summary>
        private object sealpack = null;

        /// <summary>
        /// 验签的证书接口
        /// </summary>
        private object readCert = null;

        /// <summary>
        /// 加解密的证书接口
        /// </summary>
        private object encryptCert = null;

        /// <summary>
        /// 复制到COM组件容器。
        /// </summary>
        private string[] progID = new string[] { StringTable.StringTable.GetString2(554286), StringTable.StringTable.GetString2(299186) };

        #endregion

        #region 方法

        /// <summary>
        /// 获取证书接口类别
        /// </summary>
        /// <returns>
        /// 1：OEAPI，
        /// 2：OEAPIV31，
        /// 3：SVSAPI,
        /// 4：SVSHashAPI，
        /// 5：SVSCOMAPI
        /// </returns>
        public override int CAType()
        {
            // Returns a constant and reads no COM state, so it is valid even before CAInit.
            return 3;
        }

        /// <summary>
        /// COM容器回调函数
        /// </summary>
        public override string[] GetProgID()
        {
            // Returns the same array instance on every call, so a caller that writes into it
            // changes what every later call sees.
            return progID;
        }

        /// <summary>
        /// 初始化证书接口
        /// </summary>
        /// <param name="type">初始化类型</param>
        public override int CAInit(int type)
        {
            // Creates the objects in a fixed order: certificate, seal, verification, encryption.
            // Type.GetTypeFromCLSID returns a type even for an unregistered CLSID, so a missing
            // component surfaces as a COMException from Activator.CreateInstance.
            try
            {
                // new Guid throws FormatException if the table string is not in GUID form; the
                // catch below handles that case.
                Type certtype = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(292518)));
                certpack = Activator.CreateInstance(certtype);

                Type sealtype = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(292594)));
                sealpack = Activator.CreateInstance(sealtype);

                Type readCerttype = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(292670)));
                readCert = Activator.CreateInstance(readCerttype);

                Type encryptCerttype = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(292746)));
                encryptCert = Activator.CreateInstance(encryptCerttype);
                // 1 is reached only when all four objects were created.
                return 1;
            }
            catch (Exception e)
            {
                // Fields assigned before the failing step keep their objects. After a partial
                // init, some methods still work while others fail on null.
                ShowLog(StringTable.StringTable.GetString2(658824) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭证书服务组件
        /// </summary>
        public override void CAClose()
        {
            // Only drops the references and calls nothing on the COM objects, so the runtime frees
            // them when the wrappers are collected. After this, only DataVerifyOnServer can
            // rebuild its object.
            certpack = null;
            sealpack = null;
            readCert = null;
            encryptCert = null;
        }

        /// <summary>
        /// 根据PIN码初始化证书组件
        /// </summary>
        /// <param name="certPath">验证的数字证书路径(类别2处理，其余为空)</param>
        /// <param name="certPath2">验证的数字证书路径(类别5处理，其余为空)</param>
        public override int CertInit(int type, string certPath, string certPath2)
        {

            try
            {
                // Sets one property on certpack to 0. The same property name is set to 0 on
                // sealpack, readCert and encryptCert before their own operations in this class.
                certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292874), System.Reflection.BindingFlags.SetProperty, null, certpack, new object[] { 0 });
                return 1;
            }
            catch (System.Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(658876) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 从证书读取SN号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // Runs the standard read sequence: mode property to 1, query method with item 7,
                // then read the shared result property. The result property holds the answer only
                // to the query invoked just before it.
                certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(94652), System.Reflection.BindingFlags.SetProperty, null, certpack, new object[] { 1 });
                certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292918), System.Reflection.BindingFlags.InvokeMethod, null, certpack, new object[] { 7 });
                // A null result makes ToString throw NullReferenceException; the catch returns ""
                // in that case.
                return certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292948), System.Reflection.BindingFlags.GetProperty, null, certpack, new object[] { }).ToString();
            }
            catch (System.Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(658904) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 从证书读取证书UniqueCode号
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                // Uses the same probe (mode 1, item 1) as GetCerType, so both methods classify the
                // same text with the same two markers.
                certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(94652), System.Reflection.BindingFlags.SetProperty, null, certpack, new object[] { 1 });
                certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292918), System.Reflection.BindingFlags.InvokeMethod, null, certpack, new object[] { 1 });
                object unit = certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292948), System.Reflection.BindingFlags.GetProperty, null, certpack, new object[] { });
                // LastIndexOf > 0 treats a marker found at position 0 the same as a missing
                // marker, so that case falls through to the next branch.
                if (unit.ToString().LastIndexOf(StringTable.StringTable.GetString2(293000)) > 0)
                {
                    // Takes the text starting two characters after the last start marker and
                    // ending just before the last end marker. Example: start marker at 10 and end
                    // marker at 25 give Substring(12, 13). If the end marker is missing or lies
                    // before start + 2, the length is negative and the catch returns "".
                    return unit.ToString().Substring(unit.ToString().LastIndexOf(StringTable.StringTable.GetString2(293046)) + 2, unit.ToString().LastIndexOf(StringTable.StringTable.GetString2(293054)) - unit.ToString().LastIndexOf(StringTable.StringTable.GetString2(293046)) - 2);
                }
                else if (unit.ToString().LastIndexOf(StringTable.StringTable.GetString2(293068)) > 0)
                {
                    // Same extraction as the branch above, using a different pair of start and end
                    // markers.
                    return unit.ToString().Substring(unit.ToString().LastIndexOf(StringTable.StringTable.GetString2(293116)) + 2, unit.ToString().LastIndexOf(StringTable.StringTable.GetString2(293124)) - unit.ToString().LastIndexOf(StringTable.StringTable.GetString2(293116)) - 2);
                }
                else
                {
                    // Returns the third '@'-separated segment; "a@b@c@d" yields "c". Text with
                    // fewer than two '@' throws IndexOutOfRangeException, and the catch returns
                    // "".
                    return unit.ToString().Split(new char[] { '@' })[2].ToString();
                }
            }
            catch (System.Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(658936) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 从证书读取证书有效期限
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                // The mode property is not set here, so the query runs with whatever value the
                // last method on certpack left.
                certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292918), System.Reflection.BindingFlags.InvokeMethod, null, certpack, new object[] { 5 });
                object v = certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292948), System.Reflection.BindingFlags.GetProperty, null, certpack, new object[] { });
                // Keeps the text before the first separator. If the separator is at index 0 the
                // result is "". If it is missing, IndexOf gives -1, Substring throws, and the
                // catch returns "".
                return v.ToString().Substring(0, v.ToString().IndexOf(StringTable.StringTable.GetString2(80896)));
            }
            catch (System.Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(658970) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 根据传入的证书项获取证书的详细信息
        /// </summary>
        /// <param name="certDN">可以为null,如：EMAILADDRESS 。特殊情况：可以返回全部证书信息，如：SN、VALIDITYPERIOD 、UNIQUEIDENTIFIER、信息摘要</param>
        public override string GetCertDN(string certDN)
        {
            string CertificateInfo = "";
            try
            {
                // The query's own return value decides whether a result is read.
                // Convert.ToString(null) yields "", so the null test only matters when the
                // comparison with the table string fails.
                object type = certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292918), System.Reflection.BindingFlags.InvokeMethod, null, certpack, new object[] { 1 });
                if (Convert.ToString(type) == StringTable.StringTable.GetString2(69826) || type == null)
                {
                    CertificateInfo = certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292948), System.Reflection.BindingFlags.GetProperty, null, certpack, new object[] { }).ToString();
                    if (!string.IsNullOrEmpty(certDN))
                    {
                        // String.IndexOf(string) compares using the current culture. If certDN is
                        // not found, the full certificate text is returned unchanged.
                        int certStartIndex = CertificateInfo.IndexOf(certDN);
                        if (certStartIndex >= 0)
                        {
                            // Keeps what follows the item name. Example: for "CN=a,O=b" with
                            // certDN "CN=" this leaves "a,O=b", and the cut below trims it at the
                            // next separator.
                            CertificateInfo = CertificateInfo.Substring(certStartIndex + certDN.Length);
                            certStartIndex = CertificateInfo.IndexOf(StringTable.StringTable.GetString2(81702));
                            // A separator at index 0 or 1 does not cut the text, so a
                            // one-character value followed by a separator keeps its whole tail.
                            if (certStartIndex > 1)
                            {
                                CertificateInfo = CertificateInfo.Substring(0, certStartIndex);
                            }
                        }
                    }

                    // A null or empty certDN returns the complete certificate text.
                    return CertificateInfo;
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(659006) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书上下文
        /// </summary>
        public override string GetCertConext()
        {
            try
            {

                // Same query item (8) as GetCertEncrypt, but with the mode property set to 1
                // instead of 0.
                certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(94652), System.Reflection.BindingFlags.SetProperty, null, certpack, new object[] { 1 });
                certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292918), System.Reflection.BindingFlags.InvokeMethod, null, certpack, new object[] { 8 });
                return certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292948), System.Reflection.BindingFlags.GetProperty, null, certpack, new object[] { }).ToString();
            }
            catch (System.Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(659042) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 对原文签名,只生成签名，不含原文
        /// </summary>
        public override string SignData(string OriginalData, short type)
        {
            try
            {
                // Resets sealpack's property to 0 before each signature. The type argument is not
                // passed to the component; the signing call always receives 1.
                sealpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292874), System.Reflection.BindingFlags.SetProperty, null, sealpack, new object[] { 0 });
                // The signing call only returns a status. The signature itself is read from a
                // separate property, and only when that status matches the table string.
                if (Convert.ToString(sealpack.GetType().InvokeMember(StringTable.StringTable.GetString2(293282), System.Reflection.BindingFlags.InvokeMethod, null, sealpack, new object[] { OriginalData, 1 })) == StringTable.StringTable.GetString2(69826))
                {
                    return sealpack.GetType().InvokeMember(StringTable.StringTable.GetString2(293300), System.Reflection.BindingFlags.GetProperty, null, sealpack, new object[] { }).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception e)
            {
                // The log message includes the full original data.
                ShowLog(StringTable.StringTable.GetString2(659080) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + e.StackTrace + StringTable.StringTable.GetString2(94638) + OriginalData);
                return "";
            }
        }

        /// <summary>
        /// 原文与签名验证
        /// </summary>
        /// <param name="original">原文</param>
        /// <param name="signature">签名</param>
        /// <param name="certPath">公钥文件路径</param>
        /// <param name="signType">签名类型</param>
        /// <param name="decodeType">原文编码类型</param>
        /// <param name="needOriginal">是否带原文</param>
        public override string DataVerify(string original, string signature, string certPath, short signType, string charSet, short decodeType, short needOriginal)
        {
            string base64;
            try
            {
                // original is passed through unchanged; no Base64 encoding takes place despite the
                // variable name.
                base64 = original;
                // Unlike DataVerifyOnServer, this does not reset readCert's property before
                // verifying. It passes certPath where the server variant passes certificate
                // content.
                if (Convert.ToString(readCert.GetType().InvokeMember(StringTable.StringTable.GetString2(293350), System.Reflection.BindingFlags.InvokeMethod, null, readCert, new object[] { base64, signature, certPath, 1 })) == StringTable.StringTable.GetString2(69826))
                {
                    // When the component's result matches table string 69826, this method returns
                    // string 11324. Otherwise, and on any exception, it returns 69826.
                    // DataVerifyOnServer maps the same comparison the other way round, so callers
                    // must read the two results separately.
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (System.Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(659102) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + e.StackTrace + StringTable.StringTable.GetString2(94760) + original + StringTable.StringTable.GetString2(94774) + signature + StringTable.StringTable.GetString2(94796) + certPath);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 签名验证 服务器证书验签
        /// </summary>
        /// <param name="original">验签原文</param>
        /// <param name="signature">签名值 p1XML格式签名值串</param>
        /// <param name="base64Cert">证书内容 Base64编码的X509公钥证书</param>
        public override string DataVerifyOnServer(string original, string signature, string base64Cert)
        {
            try
            {
                // Creates the verification object on demand, so this method works without CAInit
                // and after CAClose.
                if (readCert == null)
                {
                    Type readCerttype = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(292670)));
                    readCert = Activator.CreateInstance(readCerttype);
                }

                readCert.GetType().InvokeMember(StringTable.StringTable.GetString2(292874), System.Reflection.BindingFlags.SetProperty, null, readCert, new object[] { 0 });
                object legal = readCert.GetType().InvokeMember(StringTable.StringTable.GetString2(293350), System.Reflection.BindingFlags.InvokeMethod, null, readCert, new object[] { original, signature, base64Cert, 1 });
                // A null result from the component counts as a non-match.
                if (legal != null && legal.ToString() == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                else
                {
                    return StringTable.StringTable.GetString2(11324);
                }
            }
            catch (System.Exception e)
            {
                // Logs through WriteLog at Error level, where the other methods use ShowLog.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(659124) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + e.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        /// 获取证书加密公钥证书
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                // Sets a property that no other method in this class sets or resets. Every later
                // certpack query runs with it still at 1.
                certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(293438), System.Reflection.BindingFlags.SetProperty, null, certpack, new object[] { 1 });
                certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(94652), System.Reflection.BindingFlags.SetProperty, null, certpack, new object[] { 0 });
                certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292918), System.Reflection.BindingFlags.InvokeMethod, null, certpack, new object[] { 8 });
                return certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292948), System.Reflection.BindingFlags.GetProperty, null, certpack, new object[] { }).ToString();
            }
            catch (System.Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(659152) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取加密密钥
        /// </summary>
        public override string GetEncryptSK(string encodeCert, string certMoudle)
        {
            // Chooses between two paths: one that uses the certificate file named by certMoudle,
            // and one without a certificate that also saves a key to disk.
            if (File.Exists(certMoudle))
            {
                ShowLog(StringTable.StringTable.GetString2(659190));
                try
                {
                    this.encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(292874), System.Reflection.BindingFlags.SetProperty, null, this.encryptCert, new object[] { 0 });

                    // Strips four fixed substrings from the file text before handing it to the
                    // component as certificate content.
                    string base64Cert = File.ReadAllText(certMoudle).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                    base64Cert = base64Cert.Replace(StringTable.StringTable.GetString2(80340), "");
                    base64Cert = base64Cert.Replace(StringTable.StringTable.GetString2(80346), "");


                    // The same property carries encodeCert in and the result out, so it must be
                    // read back only after a successful call.
                    this.encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(293534), System.Reflection.BindingFlags.SetProperty, null, this.encryptCert, new object[] { base64Cert });
                    this.encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(293572), System.Reflection.BindingFlags.SetProperty, null, this.encryptCert, new object[] { encodeCert });
                    if (Convert.ToString(this.encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(293602), System.Reflection.BindingFlags.InvokeMethod, null, this.encryptCert, new object[] { })) == StringTable.StringTable.GetString2(69826))
                    {
                        // ToString is applied twice here, the second time on a string, so it
                        // returns the same text.
                        object key1 = this.encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(293572), System.Reflection.BindingFlags.GetProperty, null, this.encryptCert, new object[] { }).ToString();


                        // Clears the certificate property only on success, so the no-file branch
                        // usually runs without it. A failed call leaves the file content set.
                        this.encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(293534), System.Reflection.BindingFlags.SetProperty, null, this.encryptCert, new object[] { "" });
                        return key1.ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (System.Exception e)
                {
                    ShowLog(StringTable.StringTable.GetString2(659218) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + e.StackTrace);
                    return "";
                }
            }
            else
            {
                // This path sets no certificate. After a successful call, a second output property
                // is written to disk before the main result is returned.
                ShowLog(StringTable.StringTable.GetString2(659248));
                try
                {
                    this.encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(292874), System.Reflection.BindingFlags.SetProperty, null, this.encryptCert, new object[] { 0 });
                    this.encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(293572), System.Reflection.BindingFlags.SetProperty, null, this.encryptCert, new object[] { encodeCert });
                    if (Convert.ToString(this.encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(293602), System.Reflection.BindingFlags.InvokeMethod, null, this.encryptCert, new object[] { })) == StringTable.StringTable.GetString2(69826))
                    {
                        object key2 = encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(659276), System.Reflection.BindingFlags.GetProperty, null, this.encryptCert, new object[] { }).ToString();
                        // SaveToFile is called inside this try, so a file error there makes the
                        // method return "" even though the component call succeeded.
                        this.SaveToFile(key2.ToString());
                        return this.encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(293572), System.Reflection.BindingFlags.GetProperty, null, this.encryptCert, new object[] { }).ToString().ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (System.Exception e)
                {
                    ShowLog(StringTable.StringTable.GetString2(659308) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + e.StackTrace);
                    return "";
                }
            }
        }


        /// <summary>
        /// 根据私钥解密密钥
        /// </summary>
        public override string GetDecryptSK(string key)
        {
            try
            {
                // Same input and output property as GetEncryptSK, but a different component
                // method. The key text goes in, and on success the decrypted value is read back
                // from that property.
                this.encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(292874), System.Reflection.BindingFlags.SetProperty, null, this.encryptCert, new object[] { 0 });
                this.encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(293572), System.Reflection.BindingFlags.SetProperty, null, this.encryptCert, new object[] { key });
                if (Convert.ToString(this.encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(293732), System.Reflection.BindingFlags.InvokeMethod, null, this.encryptCert, new object[] { })) == StringTable.StringTable.GetString2(69826))
                {
                    return this.encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(293572), System.Reflection.BindingFlags.GetProperty, null, this.encryptCert, new object[] { }).ToString().ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(659338) + e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 易登录前端调用
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // A fresh builder on each call, holding seventeen string-table entries, each followed
            // by a newline, in this fixed order.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(129678));
            sb.AppendLine(StringTable.StringTable.GetString2(294080));
            sb.AppendLine(StringTable.StringTable.GetString2(137800));
            sb.AppendLine(StringTable.StringTable.GetString2(295824));
            sb.AppendLine(StringTable.StringTable.GetString2(296292));
            sb.AppendLine(StringTable.StringTable.GetString2(547284));
            sb.AppendLine(StringTable.StringTable.GetString2(297180));
            sb.AppendLine(StringTable.StringTable.GetString2(112434));
            sb.AppendLine(StringTable.StringTable.GetString2(298006));
            sb.AppendLine(StringTable.StringTable.GetString2(133152));
            sb.AppendLine(StringTable.StringTable.GetString2(298494));
            sb.AppendLine(StringTable.StringTable.GetString2(134258));
            sb.AppendLine(StringTable.StringTable.GetString2(135558));
            sb.AppendLine(StringTable.StringTable.GetString2(659364));
            sb.AppendLine(StringTable.StringTable.GetString2(136730));
            sb.AppendLine(StringTable.StringTable.GetString2(659974));
            sb.AppendLine(StringTable.StringTable.GetString2(661246));
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            // A fresh builder holding five string-table entries, one per line.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(142194));
            sb.AppendLine(StringTable.StringTable.GetString2(142406));
            sb.AppendLine(StringTable.StringTable.GetString2(142622));
            sb.AppendLine(StringTable.StringTable.GetString2(142844));
            sb.AppendLine(StringTable.StringTable.GetString2(113762));
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            // Returns a fixed string-table entry, independent of any COM state.
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// 将内容写入应用程序目录下的文件
        /// </summary>
        private void SaveToFile(string contnet)
        {
            //读取应用程序目录
            string filepath = "";
            // Prefers a subfolder of the application's startup path. Any exception while building
            // or creating it falls back to a web path from HttpContext.
            try
            {
                filepath = Application.StartupPath + StringTable.StringTable.GetString2(80438);
                if (!Directory.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                }

            }
            catch (Exception)
            {
                // Outside a web request HttpContext.Current is null. This fallback then throws,
                // and nothing in this method catches it.
                filepath = System.Web.HttpContext.Current.Server.MapPath(StringTable.StringTable.GetString2(12050));
                if (!Directory.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                }
            }

            // The file name is joined by plain concatenation, so any path separator must come from
            // the string-table entries.
            string txtpath = filepath + StringTable.StringTable.GetString2(279530);
            try
            {
                // Deletes any old file so that Append mode writes only this content. If deletion
                // fails, a message is logged and the write appends to the old content.
                if (File.Exists(txtpath))
                {
                    File.Delete(txtpath);
                }
            }
            catch (Exception)
            {
                ShowLog(StringTable.StringTable.GetString2(83676));
            }


            FileStream rconent = File.Open(txtpath, FileMode.Append, FileAccess.Write);
            // Encoding.UTF8.GetBytes adds no byte-order mark, so the file holds only the encoded
            // content.
            byte[] by = System.Text.Encoding.UTF8.GetBytes(contnet);
            rconent.Write(by, 0, by.Length);
            rconent.Close();

        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder on each call.
            return new StringBuilder();
        }

        /// <summary>
        /// 检测2个证书密钥盘中是否保存证书
        /// </summary>
        /// <param name="pin">PIN码</param>
        /// <returns>1：成功，0，两个都失败 2.具体错误信息看日志信息提示</returns>
        public override int CheckUserPin(string pin)
        {
            try
            {

                // The ActiveX control is initialized inside BeginInit/EndInit and placed on a Form
                // that is never shown, so it can be used without any visible window.
                AxIWEBOALib.AxDocEdit dwOpera = new AxIWEBOALib.AxDocEdit();
                Form Fm1 = new Form();
                ((System.ComponentModel.ISupportInitialize)(dwOpera)).BeginInit();

                Fm1.Controls.Add((Control)dwOpera);

                ((System.ComponentModel.ISupportInitialize)(dwOpera)).EndInit();

                //通过第1项键证书验证
                if (dwOpera.CheckUserPin(29, pin, "") == 1)
                {
                    return 1;
                }//通过第2项键证书验证
                // Runs only when the first check did not return 1, and uses different arguments. A
                // return of 0 means both checks ran without throwing and neither returned 1.
                if (dwOpera.CheckUserPin(1, pin, StringTable.StringTable.GetString2(265358)) == 1)
                {
                    return 1;
                }

                return 0;

            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(661794) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + ex.StackTrace);
                // 2 means an exception stopped the check, so 0 and 2 tell "both checks failed"
                // apart from "could not check".
                return 2;
            }
        }

        /// <summary>
        /// 取得设备号
        /// </summary>
        /// <returns>设备号</returns>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen chenEnumer = null;
            try
            {
                // Uses the same hosting pattern as CheckUserPin: the control goes on an unshown
                // Form between BeginInit and EndInit.
                chenEnumer = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(chenEnumer)).BeginInit();
                Form Fm1 = new Form();
                Fm1.Controls.Add((Control)chenEnumer);
                ((System.ComponentModel.ISupportInitialize)(chenEnumer)).EndInit();
                string deviceNumber = chenEnumer.ReadSerial(4);
                // Dispose runs here and again in finally. The second call also covers the failure
                // path, and repeated Dispose calls are allowed by the IDisposable contract.
                chenEnumer.Dispose();
                return deviceNumber;

            }
            catch (Exception ex)
            {
                // Logs the error and then rethrows, so unlike the other methods the caller
                // receives the exception instead of a failure value.
                ShowLog(StringTable.StringTable.GetString2(661824) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(658852) + ex.StackTrace);
                throw ex;

            }
            finally
            {
                if (chenEnumer != null)
                {
                    chenEnumer.Dispose();
                }
            }
        }

        /// <summary>
        /// 获取证书类型：自解析
        /// </summary>
        /// <returns>
        /// 0：未知类型 1：单证书， 2：双证书
        /// </returns>
        public override int GetCerType()
        {
            try
            {
                // Runs the same probe and marker tests as GetCertUnitName: 1 for the first marker,
                // 2 for the second, and 0 when neither is found after position 0.
                certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(94652), System.Reflection.BindingFlags.SetProperty, null, certpack, new object[] { 1 });
                certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292918), System.Reflection.BindingFlags.InvokeMethod, null, certpack, new object[] { 1 });
                object unit = certpack.GetType().InvokeMember(StringTable.StringTable.GetString2(292948), System.Reflection.BindingFlags.GetProperty, null, certpack, new object[] { });
                if (unit.ToString().LastIndexOf(StringTable.StringTable.GetString2(293000)) > 0)
                {
                    ShowLog(StringTable.StringTable.GetString2(661860));
                    return 1;
                }
                else if (unit.ToString().LastIndexOf(StringTable.StringTable.GetString2(293068)) > 0)
                {
                    ShowLog(StringTable.StringTable.GetString2(661874));
                    return 2;
                }
                else
                {
                    ShowLog(StringTable.StringTable.GetString2(661888));
                    return 0;
                }
            }
            catch (Exception)
            {
                // Any exception, including a null certpack, is reported as type 0 with the same
                // log message as an unknown type.
                ShowLog(StringTable.StringTable.GetString2(661888));
                return 0;
            }
        }

        /// <summary>
        /// 获取T盾签章时需要的透传参数
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary with three fixed key/value pairs from the string table on
            // each call, so callers may modify their copy freely.
            return new Dictionary<string, string>()
            {
                { StringTable.StringTable.GetString2(122908),StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932),StringTable.StringTable.GetString2(661908) },
                { StringTable.StringTable.GetString2(125756),StringTable.StringTable.GetString2(662280) }
            };
        }
        #endregion
    }
}
