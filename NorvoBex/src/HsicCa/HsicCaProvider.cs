/*
 * Adapts a certificate component, created as a COM object from a class ID, to the
 * NorvoBex.CommonCA provider contract, and drives it through late-bound InvokeMember calls whose
 * member names come from the string table. CAInit creates the object and configures it from the
 * issuer list; CertInit then stores a certificate context string that the certificate getters and
 * SignData pass back to the component. The state shared across calls is the component reference
 * and that context, so the usual order is CAInit, CertInit, then the getters, with CAClose
 * dropping the component. Encryption splits text into 100-character chunks and joins their
 * ciphertexts with a separator, which decryption splits on again. The class also builds
 * client-side script and markup text and returns several fixed settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using NorvoBex;
using CaProviderBase = NorvoBex.CommonCA;
using ResourceStrings;
using AxIWEBOALib;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace HsicCa
{
    using StringTable = global::ResourceStrings.StringTable;
    class HsicCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound component instance; null until CAInit or DataVerifyOnServer creates it, and
        /// reset to null by CAClose. While it is null, every member that uses it throws, and most
        /// of them catch this and return an empty string.
        /// </summary>
        private object certObject;
        /// <summary>
        /// Context text from the last successful CertInit; empty until then. The serial number,
        /// validity, DN, unit-name and signing calls pass it back to the component.
        /// </summary>
        private string certContext;
        /// <summary>
        /// Two empty identifiers, returned as they are by GetProgID.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Only sets up the fields; no component exists until CAInit runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HsicCaProvider()
        {
            certContext = "";
            progIds = new string[] { "", "" };
        }

        #region CABase

        #region 证书初始化

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code that this provider reports to the shared CA base.
            return 114;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetIssuer()
        {
            // The issuer list comes from an app setting; a missing or empty setting falls back to
            // a default from the string table. InitIssuerConfig and EpClientJS split the result on
            // ';'.
            var cIssuer = System.Configuration.ConfigurationManager.AppSettings[StringTable.GetString(1881514)];
            if (string.IsNullOrEmpty(cIssuer)) cIssuer = StringTable.GetString(1881534);
            return cIssuer;
        }

        /// <summary>
        /// 创建实例进行初始化    
        /// </summary>
        /// <param name="id">CA编号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int id)
        {
            // Returns 1 only when the component is created and InitIssuerConfig reports success.
            // Any exception, including one from the class ID lookup or from the configuration
            // calls, is logged and gives 0.
            try
            {
                //创建COM组件实例
                System.Type typec = System.Type.GetTypeFromCLSID(new Guid(StringTable.GetString(10946)));

                // The created object replaces any earlier instance held in certObject.
                certObject = Activator.CreateInstance(typec);
                // The result depends only on InitIssuerConfig; the id argument plays no part in
                // it.
                if (InitIssuerConfig()) return 1;
                else return 0;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.GetString(1882540) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 按发证机构初始化组件配置
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InitIssuerConfig()
        {
            //获取站点的发证机构

            string cszIssuer = this.GetIssuer();
            // Each ';'-separated issuer becomes one entry. For example, "A;B" gives two entries
            // and "A" gives one, and a trailing ';' adds an entry whose issuer text is empty.
            string[] bb = cszIssuer.Split(';');
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement afxRoot = xmlDoc.CreateElement(StringTable.GetString(13152));
            xmlDoc.AppendChild(afxRoot);
            // For each issuer, a child element is added under the root, holding the issuer text
            // and a second element with a fixed value from the string table.
            for (int i = 0; i < bb.Length; i++)
            {
                XmlElement aa = xmlDoc.CreateElement(StringTable.GetString(13180));
                afxRoot.AppendChild(aa);
                XmlElement bbb = xmlDoc.CreateElement(StringTable.GetString(13206));
                bbb.InnerText = bb[i];
                aa.AppendChild(bbb);
                XmlElement cc = xmlDoc.CreateElement(StringTable.GetString(13222));
                cc.InnerText = StringTable.GetString(13234);
                aa.AppendChild(cc);
            }
            // The XML text is encoded with the encoding the string table names and then
            // Base64-encoded, because the component receives the document as a Base64 string.
            Encoding encode = Encoding.GetEncoding(StringTable.GetString(13240));
            byte[] bytedata = encode.GetBytes(xmlDoc.InnerXml.ToString());
            string strBase64 = Convert.ToBase64String(bytedata, 0, bytedata.Length);

            // Passes the payload with flag 0; the returned text is discarded. A null return would
            // throw on ToString, and CAInit would turn that into 0.
            certObject.GetType().InvokeMember(StringTable.GetString(13256),
                System.Reflection.BindingFlags.InvokeMethod, null, certObject, new object[] { strBase64, 0 }).ToString();
            // Sets a further option on the component from a fixed string table value; its return
            // is also discarded.
            certObject.GetType().InvokeMember(StringTable.GetString(12564),
             System.Reflection.BindingFlags.InvokeMethod, null, certObject, new object[] { StringTable.GetString(12588) }).ToString();

            // Success is decided only by this last call returning a non-empty string.
            string ret = certObject.GetType().InvokeMember(StringTable.GetString(13296),
            System.Reflection.BindingFlags.InvokeMethod, null, certObject, new object[] { StringTable.GetString(1882608) }).ToString();
            if (!string.IsNullOrEmpty(ret))
            {
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only drops the reference. Calling CAInit again creates a new component, and
            // DataVerifyOnServer also recreates it when it is null.
            certObject = null;
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="id">CA编码</param>
        /// <param name="ip">ca ip</param>
        /// <param name="port">ca 端口</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int id, string ip, string port)
        {
            try
            {
                // Calls a parameterless member and stores its text as the context. ip and port are
                // not used. If the call throws, certContext keeps its previous value.
                certContext = certObject.GetType().InvokeMember(StringTable.GetString(926232),
                     System.Reflection.BindingFlags.InvokeMethod, null, certObject, null).ToString();
                // An empty context counts as failure (0), so the getters would then send an empty
                // context to the component.
                if (string.IsNullOrEmpty(certContext))
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.GetString(1882690) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            string strResult;
            try
            {
                // The same component member supplies several certificate fields, and its integer
                // second argument picks the field: 5 here, 4 in GetCertValidDate, and 1 in
                // GetCertDN and GetCertUnitName.
                strResult = certObject.GetType().InvokeMember(StringTable.GetString(926292),
                    System.Reflection.BindingFlags.InvokeMethod, null, certObject, new object[] { certContext, 5 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.GetString(1882726) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace);
                strResult = "";
            }
            return strResult;
        }

        /// <summary>
        /// 获取证书持有人单位
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // The subject text is expected to hold '@'-separated fields; an empty subject
                // returns "" without querying the DN.
                string szSubject = certObject.GetType().InvokeMember(StringTable.GetString(1407338),
                       System.Reflection.BindingFlags.InvokeMethod, null, certObject, null).ToString();
                if (string.IsNullOrEmpty(szSubject))
                {
                    return "";
                }
                else
                {
                    string dn = certObject.GetType().InvokeMember(StringTable.GetString(926292),
                       System.Reflection.BindingFlags.InvokeMethod, null,
                       certObject, new object[] { certContext, 1 }).ToString();
                    string organizationalUnitName = szSubject;
                    // If the uppercased DN contains a marker string from the table, the unit is
                    // the third '@' field; otherwise it is the second. For example, subject
                    // "a@b@c" gives "c" with the marker and "b" without it.
                    if (dn.ToUpper().Contains(StringTable.GetString(208088)))
                    {
                        // A subject with too few '@' fields throws IndexOutOfRangeException, which
                        // the catch below turns into "".
                        organizationalUnitName = szSubject.Split('@')[2];
                        return organizationalUnitName;
                    }
                    else
                        organizationalUnitName = szSubject.Split('@')[1];
                    return organizationalUnitName;
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.GetString(1882766) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取用户名称
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSubject()
        {
            try
            {
                // Uses the same subject member as GetCertUnitName, but reads the DN from a
                // separate parameterless member rather than from the selector call with
                // certContext.
                string szSubject = certObject.GetType().InvokeMember(StringTable.GetString(1407338),
                       System.Reflection.BindingFlags.InvokeMethod, null, certObject, null).ToString();
                string dn = certObject.GetType().InvokeMember(StringTable.GetString(926370),
                      System.Reflection.BindingFlags.InvokeMethod, null, certObject, null).ToString();
                // The field choice is the reverse of GetCertUnitName: with the marker the name is
                // the second '@' field, otherwise the third. For example, "a@Xname@c" with the
                // marker yields "Xname" before trimming.
                if (dn.ToUpper().Contains(StringTable.GetString(208088)))
                {
                    szSubject = szSubject.Split('@')[1];
                }
                else
                {
                    szSubject = szSubject.Split('@')[2];
                }
                if (!string.IsNullOrEmpty(szSubject))
                {
                    // Drops the first character of the chosen field, so "Xname" becomes "name". A
                    // one-character field becomes "".
                    szSubject = szSubject.Substring(1, szSubject.Length - 1);
                }

                return szSubject;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.GetString(1882808) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            string strResult;
            try
            {
                // Selector 4 of the shared field member returns the validity period as text, with
                // no date parsing here.
                strResult = certObject.GetType().InvokeMember(StringTable.GetString(926292),
                    System.Reflection.BindingFlags.InvokeMethod, null, certObject, new object[] { certContext, 4 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.GetString(1882866) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace);
                strResult = "";
            }
            return strResult;
        }

        /// <summary>
        /// 获取证书DN
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string context)
        {
            string strResult;
            try
            {
                // The DN is read for the stored certContext with selector 1; the context argument
                // is not passed to the component.
                strResult = certObject.GetType().InvokeMember(StringTable.GetString(926292),
                    System.Reflection.BindingFlags.InvokeMethod, null, certObject, new object[] { certContext, 1 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.GetString(1882910) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace);
                strResult = "";
            }
            return strResult;
        }

        /// <summary>
        /// 获取证书上下文（从KEY辨认出证书后保存的文本）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Returns whatever CertInit last stored, or "" before any successful CertInit.
                return certContext;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.GetString(1882954) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名数据
        /// </summary>
        /// <param name="p_Data">原文</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string p_Data, short flag)
        {
            string strResult;
            try
            {
                // Signs p_Data under the stored context, passing the fixed trailing arguments 0
                // and 1; the flag argument is not forwarded.
                strResult = certObject.GetType().InvokeMember(StringTable.GetString(1484854),
                    System.Reflection.BindingFlags.InvokeMethod, null, certObject, new object[] { p_Data, certContext, 0, 1 }).ToString();
            }
            catch (Exception ex)
            {
                // The failure log includes the full input data after a table label.
                ShowLog(StringTable.GetString(1883000) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace + StringTable.GetString(32656) + p_Data);
                strResult = "";
            }
            return strResult;
        }

        /// <summary>
        /// 原文验签
        /// </summary>
        /// <param name="p_Data">原文</param>
        /// <param name="p_SignData">签名值</param>
        /// <param name="p_Cert">证书</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string p_Data, string p_SignData, string p_Cert, short p_DataEncodeFormat, string p_Flag, short p_SignDataEncodeFormat = 0, short p_VerifyMethod = 0)
        {
            string szFuncRet;
            try
            {
                // Only the data, certificate and signature are forwarded, with a fixed 0; the
                // encoding-format, flag and method parameters do not reach the component.
                object objRet = certObject.GetType().InvokeMember(StringTable.GetString(1484912),
                    System.Reflection.BindingFlags.InvokeMethod, null, certObject, new object[] { p_Data, p_Cert, p_SignData, 0 });
                // Maps the component result: text equal to table string 4504 returns 4400, and
                // anything else returns 4504. Convert.ToString turns a null result into "", which
                // therefore maps to 4504.
                if (Convert.ToString(objRet) == StringTable.GetString(4504)) szFuncRet = StringTable.GetString(4400); else szFuncRet = StringTable.GetString(4504);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.GetString(1883030) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace + StringTable.GetString(32818) + p_Data + StringTable.GetString(32832) + p_SignData + StringTable.GetString(32854) + p_Cert);
                // An exception gives 4504, the same value as a non-matching result.
                szFuncRet = StringTable.GetString(4504);
            }
            return szFuncRet;
        }

        /// <summary>
        /// 调用服务器验签方法
        /// </summary>
        /// <param name="p_Data">原文</param>
        /// <param name="p_SignData">数字签名</param>
        /// <param name="p_Cert">证书</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string p_Data, string p_SignData, string p_Cert)
        {
            string szFuncRet = "";
            try
            {
                // The component is created on demand, so server-side verification works without
                // CAInit having been called.
                if (certObject == null)
                {
                    System.Type tp = System.Type.GetTypeFromCLSID(new Guid(StringTable.GetString(10946)));

                    certObject = Activator.CreateInstance(tp);
                }
                // Configures the component with the raw value of a different app setting, not the
                // Base64 issuer XML that InitIssuerConfig sends, and then repeats the same final
                // initialisation call without checking its result.
                string cszIssuer = System.Configuration.ConfigurationManager.AppSettings[StringTable.GetString(1883060)];
                certObject.GetType().InvokeMember(StringTable.GetString(12564),
                   System.Reflection.BindingFlags.InvokeMethod, null, certObject, new object[] { cszIssuer });

                certObject.GetType().InvokeMember(StringTable.GetString(13296),
                    System.Reflection.BindingFlags.InvokeMethod, null, certObject, new object[] { StringTable.GetString(1882608) });


                object objRet = certObject.GetType().InvokeMember(StringTable.GetString(1484912),
                    System.Reflection.BindingFlags.InvokeMethod, null, certObject, new object[] { p_Data, p_Cert, p_SignData, 0 });
                // Here the mapping is direct: a result equal to table string 4504 returns 4504,
                // while any other result, an empty one or an exception returns 4400. This is the
                // reverse of the mapping in DataVerify.
                if (!string.IsNullOrEmpty(objRet.ToString()))
                {

                    if (objRet.ToString() == (StringTable.GetString(4504)))
                    {
                        szFuncRet = StringTable.GetString(4504);
                    }
                    else
                    {
                        szFuncRet = StringTable.GetString(4400);
                    }

                }
                else { szFuncRet = StringTable.GetString(4400); }
            }
            catch (Exception ex) { WriteLog(CABase.LogLevel.Info, StringTable.GetString(1883090) + ex.Message + Environment.NewLine + StringTable.GetString(1487990) + ex.StackTrace); szFuncRet = StringTable.GetString(4400); }
            return szFuncRet;
        }

        #endregion

        #region 加密解密接口

        /// <summary>
        /// 获取证书的加密证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // The same parameterless member is used by GetEncryptSK when no certificate file
                // is given.
                return certObject.GetType().InvokeMember(StringTable.GetString(926750),
                    System.Reflection.BindingFlags.InvokeMethod, null, certObject, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.GetString(1883126) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 加密对称秘钥
        /// </summary>
        /// <param name="TextToEncrypt">加密的文本内容</param>
        /// <param name="p_CertEnc">加密证书</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string TextToEncrypt, string p_CertEnc)
        {
            // Splits the text into 100-character chunks. A length of 250 gives chunks of 100, 100
            // and 50; a length of 200 gives two chunks, because the empty remainder is skipped; a
            // length of 100 or less stays as one chunk. A null argument throws here, outside the
            // try blocks.
            List<string> chunks = new List<string> { };
            if (TextToEncrypt.Length > 100)
            {
                string temp = "";
                int i = 0;
                for (; i < TextToEncrypt.Length / 100; i++)
                {
                    temp = TextToEncrypt.Substring(i * 100, 100);
                    chunks.Add(temp);
                }

                temp = TextToEncrypt.Substring(i * 100, TextToEncrypt.Length - i * 100);
                if (!string.IsNullOrEmpty(temp))
                {
                    chunks.Add(temp);
                }
            }
            else
            {
                chunks.Add(TextToEncrypt);
            }
            string p_Data;
            // If p_CertEnc names an existing file, the certificate is read from that file;
            // otherwise p_CertEnc is ignored and the component's own encryption certificate is
            // used.
            if (File.Exists(p_CertEnc))
            {
                try
                {
                    ShowLog(StringTable.GetString(1883172));
                    // Removes five substrings defined in the string table from the file text
                    // before handing it to the component.
                    string cert = File.ReadAllText(p_CertEnc).Replace(StringTable.GetString(752), "").Replace(StringTable.GetString(810), "").Replace(StringTable.GetString(2252), "");
                    cert = cert.Replace(StringTable.GetString(864), "");
                    cert = cert.Replace(StringTable.GetString(870), "");
                    string encryptedData = "";
                    // Each chunk is encrypted separately with flag 0, and its result is followed
                    // by a separator from the string table; GetDecryptSK splits on that same
                    // separator.
                    foreach (string chunk in chunks)
                    {
                        encryptedData += this.certObject.GetType().InvokeMember(StringTable.GetString(926838),
                                System.Reflection.BindingFlags.InvokeMethod, null, certObject, new object[] { chunk, cert, 0 }).ToString() + StringTable.GetString(32984);
                    }
                    // Trims trailing '★' characters from the joined result. If any chunk fails,
                    // the catch returns "" for the whole text, so a partial result is never
                    // returned.
                    encryptedData = encryptedData.TrimEnd('★');
                    p_Data = encryptedData;
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.GetString(1883208) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace);
                    p_Data = "";
                }
            }
            else
            {
                try
                {
                    ShowLog(StringTable.GetString(1883246));
                    // Uses the component's encryption certificate instead of a file.
                    string cert = this.certObject.GetType().InvokeMember(StringTable.GetString(926750),
                        System.Reflection.BindingFlags.InvokeMethod, null, certObject, null).ToString();
                    string encryptedData = "";
                    foreach (string chunk in chunks)
                    {
                        encryptedData += this.certObject.GetType().InvokeMember(StringTable.GetString(926838),
                                System.Reflection.BindingFlags.InvokeMethod, null, certObject, new object[] { chunk, cert, 0 }).ToString() + StringTable.GetString(32984);
                    }
                    // Same trimming as the file branch, so both branches give output in the same
                    // form.
                    encryptedData = encryptedData.TrimEnd('★');
                    p_Data = encryptedData;
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.GetString(1883282) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace);
                    p_Data = "";
                }
            }
            return p_Data;

        }

        /// <summary>
        /// 解密对称秘钥
        /// </summary>
        /// <param name="symmKey">加密值</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string symmKey)
        {
            try
            {
                string[] pieces = null;
                //按分隔符拆分加密值
                bool isSTar = symmKey.Contains(StringTable.GetString(32984));
                // Input that contains the GetEncryptSK separator is split on it; otherwise a
                // second table separator is used. StringSplitOptions.None keeps empty pieces, so
                // each of them is still sent for decryption.
                if (isSTar)
                {
                    pieces = symmKey.Split(new string[] { StringTable.GetString(32984) }, StringSplitOptions.None);
                }
                else
                {
                    pieces = symmKey.Split(new string[] { StringTable.GetString(3714) }, StringSplitOptions.None);
                }

                string retSK = "";
                for (int i = 0; i < pieces.Length; i++)
                {
                    // Pieces are decrypted in order with flag 0 and concatenated, so pieces p1, p2
                    // and p3 give d1+d2+d3. The first piece that decrypts to an empty string makes
                    // the whole result "".
                    string tempSK = certObject.GetType().InvokeMember(StringTable.GetString(926968),
                     System.Reflection.BindingFlags.InvokeMethod, null, certObject, new object[] { pieces[i], 0 }).ToString();
                    if (string.IsNullOrEmpty(tempSK)) return "";
                    retSK += tempSK;
                }
                return retSK;
            }
            catch (Exception ex)
            {

                ShowLog(StringTable.GetString(1883320) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace);
                return "";
            }

        }

        #endregion
        #region 客户端设置
        /// <summary>
        /// 设置CA登录javascript信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // This separate app setting is spliced into several script lines below; a missing
            // setting concatenates as an empty string.
            string cszIssuer = System.Configuration.ConfigurationManager.AppSettings[StringTable.GetString(1883060)];
            // Builds the same issuer XML and Base64 payload as InitIssuerConfig, from the same
            // GetIssuer list.
            string[] bb = this.GetIssuer().Split(';');
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement afxRoot = xmlDoc.CreateElement(StringTable.GetString(13152));
            xmlDoc.AppendChild(afxRoot);
            for (int i = 0; i < bb.Length; i++)
            {
                XmlElement aa = xmlDoc.CreateElement(StringTable.GetString(13180));
                afxRoot.AppendChild(aa);
                XmlElement bbb = xmlDoc.CreateElement(StringTable.GetString(13206));
                bbb.InnerText = bb[i];
                aa.AppendChild(bbb);
                XmlElement cc = xmlDoc.CreateElement(StringTable.GetString(13222));
                cc.InnerText = StringTable.GetString(13234);
                aa.AppendChild(cc);
            }
            Encoding encode = Encoding.GetEncoding(StringTable.GetString(13240));
            byte[] bytedata = encode.GetBytes(xmlDoc.InnerXml.ToString());
            string strBase64 = Convert.ToBase64String(bytedata, 0, bytedata.Length);

            // Script fragments come from the string table and are appended one line each; their
            // order is the order of the emitted script, so reordering these calls changes that
            // script.
            sb.AppendLine(StringTable.GetString(1883354));
            // Embeds both the issuer setting and the Base64 issuer payload in the generated
            // script.
            sb.AppendLine(StringTable.GetString(927038) + cszIssuer + StringTable.GetString(1883396) + strBase64 + StringTable.GetString(1883598));
            sb.AppendLine(StringTable.GetString(1883798));
            sb.AppendLine(StringTable.GetString(1884184));
            sb.AppendLine(StringTable.GetString(1884900));
            sb.AppendLine(StringTable.GetString(928544));
            sb.AppendLine(StringTable.GetString(21774));
            sb.AppendLine(StringTable.GetString(1885194));
            sb.AppendLine(StringTable.GetString(1885656));
            sb.AppendLine(StringTable.GetString(1886032) + cszIssuer + StringTable.GetString(1886202));
            sb.AppendLine(StringTable.GetString(1886454));
            sb.AppendLine(StringTable.GetString(1486352));
            sb.AppendLine(StringTable.GetString(1886912));
            sb.AppendLine(StringTable.GetString(25360) + cszIssuer + StringTable.GetString(1888154));
            sb.AppendLine(StringTable.GetString(26164));
            sb.AppendLine(StringTable.GetString(1888920));
            sb.AppendLine(StringTable.GetString(1889204));
            sb.AppendLine(StringTable.GetString(1889398));
            return sb;
        }

        /// <summary>
        /// 设置CA登录html控件信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Emits three fixed markup lines from the string table, in order.
            sb.AppendLine(StringTable.GetString(27838));
            sb.AppendLine(StringTable.GetString(28250));
            sb.AppendLine(StringTable.GetString(28042));
            return sb;
        }

        /// <summary>
        /// 设置网上登录CA插件引用自JS
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Nothing is emitted for this hook; the result is an empty builder.
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// 客户端CAAXD名称  （有需要可覆写方法）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName() { return ""; }
        #endregion
        #region 辅助功能
        /// <summary>
        /// 证书类型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // The same table value that InitIssuerConfig writes into each issuer's second element.
            return StringTable.GetString(13234);
        }

        /// <summary>
        /// 获取KEY设备唯一标识
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // Uses a separate, directly typed component instance rather than certObject, so it
            // works without CAInit.
            HSICCERTXLib.CertXClass cert = null;
            try
            {
                cert = new HSICCERTXLib.CertXClass();
                return cert.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.GetString(1890058) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace);
                // Unlike most members here, a failure is logged and rethrown instead of returning
                // an empty string.
                throw ex;
            }
            finally { cert = null; }
        }
        /// <summary>
        /// 校验USB KEY的PIN码
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string szUSBKEYPIN)
        {
            // The PIN check runs through an ActiveX control, which needs a host; a Form is created
            // in code for that and never shown.
            System.Windows.Forms.Form kk = null;
            try
            {

                AxDocEdit fff = new AxDocEdit();
                kk = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(fff)).BeginInit();
                // The control is added to the form between BeginInit and EndInit so that it is
                // initialised before CheckUserPin is called on it.
                kk.Controls.Add(fff);
                ((System.ComponentModel.ISupportInitialize)(fff)).EndInit();

                // Only a control result of 1 returns 1; any other result returns 0, and an
                // exception returns 2, so callers can tell a wrong PIN apart from a failed check.
                int iRet = fff.CheckUserPin(28, szUSBKEYPIN, "");
                if (iRet == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.GetString(1890102) + ex.Message + Environment.NewLine + StringTable.GetString(1882576) + ex.StackTrace);
                return 2;
            }
            finally { kk = null; }
        }

        /// <summary>
        /// 返回签章类型 （只用于签章类型 0:签章 1:验证/加密）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Fixed at 1, the verify/encrypt kind described in the summary above.
            return 1;
        }

        /// <summary>
        /// 记录Web后台通过第三方证书签名后的签名值到XML、DB
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Three fixed key/value pairs from the string table. Dictionary.Add throws on a
            // duplicate key, so the three table keys must differ.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add(StringTable.GetString(29190), StringTable.GetString(29202));
            dic.Add(StringTable.GetString(29214), StringTable.GetString(1890140));
            dic.Add(StringTable.GetString(31974), StringTable.GetString(1892912));
            return dic;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckPinLevel()
        {
            // Fixed PIN level reported to the base class.
            return 9;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            try
            {
                // Returns the fixed table value 4400 without querying the component or the
                // certificate.
                return StringTable.GetString(4400);
            }
            catch (Exception) { return StringTable.GetString(4504); }
        }
        /// <summary>
        /// 判断程序初始化时是否需要检查根证书，用户在线client端不需要检查，客户端应用设置为true
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Always false, so no root-certificate check is requested at startup.
            return false;
        }
        #endregion

        #endregion
    }
}
