/*
 * Adapts a certificate device library, loaded by reflection at runtime, to the CommonCA provider
 * contract. CAInit loads the assembly and resolves its types. CertInit selects the single attached
 * device and caches its first certificate, and the certificate getters read subject, issuer,
 * validity, serial and exported text from that cached object, loading it lazily when currentCert
 * is null. Signing, verification, envelope encryption and decryption go through the same reflected
 * types, converting between UTF-8 text, byte arrays and base64. Most failures are logged and
 * reported as 0, empty text or a fixed table string rather than thrown; the page-script methods
 * emit markup for the client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CaContracts;
using NorvoBex;
using AxiSignaturePortalLib;
using log4net;

namespace KingCa
{
    //CA类名为:KingCaTxbProvider
    class KingCaTxbProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Two-element array created by the constructor and handed out as-is by GetProgID.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Certificate object returned by the device's select call, used as the target of every
        /// certType method below; null until LoadCurrentCert or SignDigest sets it.
        /// </summary>
        private object currentCert;

        /// <summary>
        /// Handles resolved once by CAInit. Every reflective call depends on them, so using any
        /// other member before a successful CAInit ends in a NullReferenceException, which most
        /// callers catch and turn into 0 or empty text.
        /// </summary>
        private Assembly caAssembly;
        private Type instanceType;
        private Type hddType;
        private Type libraryType;
        private Type signType;
        private Type certType;
        private Type envelopeType;

        /// <summary>
        /// 缓存的证书的序列号
        /// </summary>
        private string certSerialNumber;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KingCaTxbProvider()
        {
            // Initialising the serial here makes GetCertSN return empty text, not null, when no
            // certificate has loaded yet.
            progIds = new string[] { "", "" };
            certSerialNumber = "";
        }

        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 243;
        }

        /// <summary>
        /// CheckPinLevel
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckPinLevel()
        {
            return 1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field itself, not a copy, so a caller that writes into the array changes
            // what later calls see.
            return progIds;
        }

        /// <summary>
        /// CA初始化
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int type)
        {
            try
            {
                // Loads the device library by name; a missing assembly throws and is reported
                // through the catch below as 0.
                caAssembly = Assembly.Load(StringTable.StringTable.GetString2(1877410));

                // Type.GetType returns null for an unknown name instead of throwing, and only
                // libraryType is used inside this method, so a missing type among the others shows
                // up later as a NullReferenceException in the member that uses it.
                libraryType = caAssembly.GetType(StringTable.StringTable.GetString2(1877440));
                instanceType = caAssembly.GetType(StringTable.StringTable.GetString2(1877478));
                hddType = caAssembly.GetType("KingCA_TXB.Hdd");
                signType = caAssembly.GetType("KingCA_TXB.Sign");
                certType = caAssembly.GetType("KingCA_TXB.Cert");
                envelopeType = caAssembly.GetType("KingCA_TXB.Envelope");

                // Calls the static Select on the library type with a fixed store name; this must
                // succeed for CAInit to report 1.
                libraryType.GetMethod("Select").Invoke(null, new object[] {"我的证书"});
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CAInit-报错" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int type, String value1, String value2)
        {
            try
            {
                // GetInstance is static and returns the shared device object used by every later
                // call.
                Object instance = instanceType.GetMethod("GetInstance").Invoke(null, null);
                // Requires exactly one device: with none or with two or more, nothing is selected
                // and 0 is returned. Convert.ToInt16 accepts the boxed count whatever its numeric
                // type.
                if (
                    Convert.ToInt16(
                        signType.GetMethod("GetDeviceCount").Invoke(instance, null)) == 1)
                {
                    // Selects index 0 here; LoadCurrentCert then repeats the select to capture the
                    // returned certificate object and its serial.
                    signType.GetMethod("select").Invoke(instance, new Object[] { 0 });
                    return LoadCurrentCert() ? 1 : 0;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("CertInit-报错" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return 0;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LoadCurrentCert()
        {
            try
            {
                Object instance = instanceType.GetMethod("GetInstance").Invoke(null, null);
                // currentCert is assigned before the serial is read, so if GetSN throws,
                // currentCert points at the new certificate while certSerialNumber keeps its
                // previous value. The catch swallows the error without logging and returns false.
                currentCert = signType.GetMethod("select").Invoke(instance, new Object[] { 0 });

                MethodInfo getSerialNumber = certType.GetMethod("GetSN");
                certSerialNumber = getSerialNumber.Invoke(currentCert, null).ToString();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Does nothing, so currentCert, the cached serial and the type handles stay set after
        /// closing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {

        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Lazy load: if it fails, currentCert stays null and the method returns whatever
                // serial was cached last.
                if (currentCert == null)
                {
                    LoadCurrentCert();
                }
                return certSerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertSN-报错" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取证书颁发机构名称
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (currentCert == null)
                {
                    LoadCurrentCert();
                }

                // When the lazy load above failed, currentCert is null and invoking an instance
                // method on it throws, which the catch turns into empty text.
                Object issuer = certType.GetMethod("GetIssuer").Invoke(currentCert, null);

                // Lazily captures the text after the first "CN =" up to the next comma, full-width
                // comma or pipe. Appending a comma lets a trailing CN match: for issuer "C=CN,
                // O=Org, CN=Root CA" the capture is "Root CA". With no CN at all, the failed match
                // gives empty text.
                Regex regex = new Regex("CN\\s*=\\s*(.*?)[，|,]");
                return regex.Match(issuer.ToString() + ",").Groups[1].Value;

            }
            catch (Exception ex)
            {
                ShowLog("GetCertUnitName-报错" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (currentCert == null)
                {
                    LoadCurrentCert();
                }

                // One table string in the device's validity text is replaced with another before
                // DateTime.Parse, which uses the current culture; unparsable text throws and is
                // logged below.
                DateTime validTime =
                    DateTime.Parse(
                        certType.GetMethod("GetValidTime")
                            .Invoke(currentCert, null)
                            .ToString()
                            .Replace(StringTable.StringTable.GetString2(676594), StringTable.StringTable.GetString2(80896)));

                // Components are concatenated as plain integers, so single-digit months, days,
                // hours, minutes and seconds are not zero-padded: March 5 appears as 3 and 5, not
                // 03 and 05.
                return validTime.Year + StringTable.StringTable.GetString2(188912) + validTime.Month + StringTable.StringTable.GetString2(188912) + validTime.Day + StringTable.StringTable.GetString2(80896) + validTime.Hour + StringTable.StringTable.GetString2(80512) + validTime.Minute +
                        StringTable.StringTable.GetString2(80512) + validTime.Second;

            }
            catch (Exception ex)
            {
                ShowLog("GetCertValidDate-报错" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书DN
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string description)
        {
            try
            {
                if (currentCert == null)
                {
                    LoadCurrentCert();
                }

                // Returns the subject text straight from GetSubject, with no parsing.
                return certType.GetMethod("GetSubject")
                         .Invoke(currentCert, null)
                         .ToString();
            }
            catch (Exception ex)
            {

                ShowLog("GetCertDN-报错" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书的c_cert
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (currentCert == null)
                {
                    LoadCurrentCert();
                }

                // Same export call as GetCertEncrypt, so both return the same base64 text for the
                // cached certificate.
                return certType.GetMethod("ExportBase64File")
                         .Invoke(currentCert, null)
                         .ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GetCertConext-报错" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名
        /// 传入：原文,签名类型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short signKind)
        {
            try
            {
                // The base64 round trip yields the plain UTF-8 bytes of data; a null data throws,
                // is logged, and gives empty text.
                byte[] dataBytes = Convert.FromBase64String(Convert.ToBase64String(Encoding.UTF8.GetBytes(data)));

                // The serial passed is the value cached before SignDigest reloads the certificate.
                return SignDigest(certSerialNumber, dataBytes);
            }
            catch (Exception ex)
            {
                ShowLog("SignData-报错" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data);
                return "";
            }

        }

        /// <summary>
        /// 通过普通方式进行计算签名值
        /// </summary>
        /// <param name="cert"></param>
        /// <param name="digest"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string SignDigest(string cert, byte[] digest)
        {
            // Reloads the certificate first; on failure this returns null, which SignData passes
            // on unchanged instead of empty text.
            if (!LoadCurrentCert())
            {
                return null;
            }
            Object instance = instanceType.GetMethod("GetInstance").Invoke(null, null);
            // ResetCert is given the serial and its returned object is selected again at index 0,
            // replacing currentCert with the certificate used for signing.
            Object resetInstance = signType.GetMethod("ResetCert").Invoke(instance, new Object[] { cert });
            currentCert = signType.GetMethod("select").Invoke(resetInstance, new Object[] { 0 });
            //调用签名方法进行签名
            Object signature = certType.GetMethod("p7SignFromHash", new Type[] { typeof(byte[]) }, new ParameterModifier[] { })
                .Invoke(currentCert, new Object[] { digest });


            // The signing overload is chosen by its byte[] parameter; the result must be a byte
            // array, otherwise the cast throws, and any exception here reaches SignData's handler.
            return Convert.ToBase64String((byte[])signature);
        }

        /// <summary>
        /// 验证签名值的正确性
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string cert, string signature, short type, string extra, short option1, short option2)
        {
            try
            {
                // A null or empty signature returns the failure string without touching the device
                // library.
                if (string.IsNullOrEmpty(signature))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                // Malformed base64 throws FormatException and ends in the catch, which returns the
                // same failure string.
                byte[] signatureBytes = Convert.FromBase64String(signature);
                Object envelope = Activator.CreateInstance(envelopeType, new Object[] { signatureBytes });
                // The parameterless overload is selected; only a null result counts as failure,
                // and the returned value itself is not inspected.
                if (envelopeType.GetMethod("p7VerifySignEx", new Type[] { }, new ParameterModifier[] { })
                        .Invoke(envelope, null) != null)
                {
                    return StringTable.StringTable.GetString2(11324);
                }

                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                ShowLog("DataVerify-报错" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signature);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 服务器签名验证方法
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <param name="value3"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(String value1, String value2, String value3)
        {
            try
            {
                // Returns the same table string as DataVerify's failure paths, with no use of its
                // arguments.
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DataVerifyOnServer-" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        /// 获取证书的EnCert，加密证书
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                if (currentCert == null)
                {
                    LoadCurrentCert();
                }

                // Exports the same certificate text as GetCertConext; no separate encryption
                // certificate is looked up.
                return certType.GetMethod("ExportBase64File")
                        .Invoke(currentCert, null)
                        .ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GetCertEncrypt-报错" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 使用证书对数据进行数字信封加密
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string EnvelopeData(string cert, string data)
        {
            //创建封装工具，通过工具进行加密
            Object certObject = Activator.CreateInstance(certType, new Object[] { cert });
            byte[] plainData = System.Text.Encoding.UTF8.GetBytes((data));
            // certType is constructed from the base64 certificate text, and its byte[] envelope
            // overload encrypts the UTF-8 bytes of data; the result is base64-encoded. Exceptions
            // propagate to GetEncryptSK, which logs them.
            return Convert.ToBase64String((byte[])certType
                .GetMethod("p7enevlopeData",
                    new Type[] { typeof(byte[]) }, new ParameterModifier[] { })
                .Invoke(certObject, new Object[] { plainData }));
        }


        /// <summary>
        /// 加密数据方法
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string certPath)
        {

            string certText = "";

            // If certPath names an existing file, that file's certificate is used; otherwise the
            // currently loaded device certificate is.
            if (File.Exists(certPath))
            {
                ShowLog("是文件");
                // Strips the PEM armour lines and CRLF pairs so only the base64 body remains.
                certText = File.ReadAllText(certPath)
                                    .Replace("-----BEGIN CERTIFICATE-----", "")
                                    .Replace("-----END CERTIFICATE-----", "")
                                    .Replace("\r\n", "");
                // Removes any lone CR or LF left over. Example: "-----BEGIN
                // CERTIFICATE-----\nMIIB\nAbc=\n-----END CERTIFICATE-----\n" becomes "MIIBAbc=".
                certText = certText.Replace("\r", "");
                certText = certText.Replace("\n", "");
                try
                {
                    return EnvelopeData(certText, data);

                }
                catch (Exception ex)
                {
                    ShowLog("加密错误" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                    return "";
                }


            }
            else
            {
                ShowLog("不是是文件");
                try
                {
                    // GetCertEncrypt returns empty text on its own failures, and that empty text
                    // is then passed to EnvelopeData.
                    string cert = GetCertEncrypt();
                    return EnvelopeData(cert, data);

                }
                catch (Exception ex)
                {
                    ShowLog("加密错误" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                    return "";
                }
            }

        }
        /// <summary>
        /// 数据解密方法
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string data)
        {
            try
            {

                // Reverses GetEncryptSK: base64 decode, open the envelope, then decode the
                // plaintext bytes as UTF-8.
                byte[] envelopeBytes = Convert.FromBase64String(data);
                //创建解密工具，用工具对数据进行解密
                Object envelope = Activator.CreateInstance(envelopeType, new Object[] { envelopeBytes });
                // The parameterless overload is selected and its result must be a byte array;
                // otherwise the cast throws and empty text is returned.
                byte[] plainData = (byte[])envelopeType.GetMethod("GetEvelopeData",
                                new Type[] { }, new ParameterModifier[] { }).Invoke(envelope, null);
                //将解密好的byte[]数组转成字符串

                return System.Text.Encoding.UTF8.GetString(plainData);
            }
            catch (Exception ex)
            {

                ShowLog("GetDecryptSK-报错" + ex.Message + Environment.NewLine + "堆栈" + ex.StackTrace);
                return "";
            }
        }
        //控件存在JS代码客户端插入
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Each table entry becomes its own line in the order listed; a new builder is returned
            // on every call.
            StringBuilder s = new StringBuilder();
            s.AppendLine(StringTable.StringTable.GetString2(1889968));
            s.AppendLine(StringTable.StringTable.GetString2(2583212));
            s.AppendLine(StringTable.StringTable.GetString2(1566132));
            s.AppendLine(StringTable.StringTable.GetString2(3179418));
            s.AppendLine(StringTable.StringTable.GetString2(3180092));
            s.AppendLine(StringTable.StringTable.GetString2(1891436));
            s.AppendLine(StringTable.StringTable.GetString2(1891812));
            s.AppendLine(StringTable.StringTable.GetString2(296826));
            s.AppendLine(StringTable.StringTable.GetString2(98328));
            s.AppendLine(StringTable.StringTable.GetString2(3180386));
            s.AppendLine(StringTable.StringTable.GetString2(1568534));
            s.AppendLine(StringTable.StringTable.GetString2(1892566));
            s.AppendLine(StringTable.StringTable.GetString2(1569432));
            s.AppendLine(StringTable.StringTable.GetString2(1893016));
            s.AppendLine(StringTable.StringTable.GetString2(3180726));
            s.AppendLine(StringTable.StringTable.GetString2(1570524));
            s.AppendLine(StringTable.StringTable.GetString2(3181166));
            s.AppendLine(StringTable.StringTable.GetString2(682690));
            s.AppendLine(StringTable.StringTable.GetString2(118890));
            return s;
        }

        //控件存在JS对象客户端插入
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Two table entries, each appended as its own line.
            StringBuilder s = new StringBuilder();
            s.AppendLine(StringTable.StringTable.GetString2(2204096));
            s.AppendLine(StringTable.StringTable.GetString2(104472));
            return s;
        }

        //控件存在JS对象客户端插入
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder s = new StringBuilder();
            // Needs a live HTTP request, since HttpContext.Current is null outside one and this
            // line would throw. TrimEnd avoids a double slash: an application path of "/" yields
            // "/bin/BaseCA/AlvorioCAJs4js.js", and "/app" yields
            // "/app/bin/BaseCA/AlvorioCAJs4js.js".
            s.AppendLine(@"
        <script type=""text/javascript"" src=""" + HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + @"/bin/BaseCA/AlvorioCAJs4js.js""></script>");
            return s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 获取证书类型名称
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Returns the same table string that DataVerify returns on success and that CheckCert
            // returns.
            return StringTable.StringTable.GetString2(11324);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // Reports 1 for any pin without calling the device.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 检测证书是否可用
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            return StringTable.StringTable.GetString2(11324);
        }
        /// <summary>
        /// 获取设备信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // Declared outside the try so the finally block can dispose it.
            AxiSignaturePortal myAxiSignaturePortal = null;

            try
            {
                myAxiSignaturePortal = new AxiSignaturePortal();
                // BeginInit and EndInit bracket adding the control to its host form, so the
                // control is initialised while hosted.
                myAxiSignaturePortal.BeginInit();

                //需要将控件加入到窗体中
                Form hostForm = new Form();
                hostForm.Controls.Add(myAxiSignaturePortal);
                myAxiSignaturePortal.EndInit();

                // Internal message display is switched off before the key serial is read.
                myAxiSignaturePortal.WebShowInternalMsg(false);
                return myAxiSignaturePortal.WebGetKeySn();
            }
            catch (Exception ex)
            {
                // Unlike the other members, errors here reach the caller instead of being logged
                // and turned into a fallback value.
                throw ex;
            }
            finally
            {
                // The null check covers a failure in the control's own constructor; otherwise the
                // control is disposed on both success and failure.
                if (myAxiSignaturePortal != null)
                {
                    myAxiSignaturePortal.Dispose();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call; indexer assignment sets the three fixed keys
            // to their table strings.
            Dictionary<string, string> m_dictionary = new Dictionary<String, String>();

            m_dictionary["Cert_SN"] = StringTable.StringTable.GetString2(122920);
            m_dictionary["Cert_Unit"] = StringTable.StringTable.GetString2(3181414);
            m_dictionary["Cert_ValidDate"] = StringTable.StringTable.GetString2(3184218);
            return m_dictionary;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }
    }
}
