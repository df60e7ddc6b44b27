/*
 * Acts as a certificate-authority provider by driving a COM component, created from a CLSID,
 * entirely through late-bound InvokeMember calls to open a device, read certificate fields, sign,
 * verify and exchange session keys. CAInit must run first to create the COM object. CertInit then
 * opens the device and caches a certificate string in certContext, which the field getters hand
 * back to the component. Most component results pass through CheckLastError, which turns any
 * nonzero status into an empty string. Server-side verification reads a host:port@mode setting and
 * dispatches to a seal service or to types loaded by reflection from an assembly file beside the
 * application.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;
using System.Text;
using System.Configuration;
using System.IO;
using System.Web;

namespace CertificateComBridge2
{
    class CertificateCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound COM instance created by CAInit and set to null by CAClose. GetDeviceNum and
        /// GetDeviceNumWithLic temporarily replace it with a fresh instance and then restore it.
        /// </summary>
        object comObject;
        string[] progIds;
        /// <summary>
        /// Assigned by LoadVerifyType. VerifyByPkcs7 reads further types from it, so it is only
        /// valid after a LoadVerifyType call in the same verification.
        /// </summary>
        Assembly verifyAssembly;
        /// <summary>
        /// Device parameters kept between OpenDevice calls. OpenDevice only replaces the string
        /// ones when it is given a non-empty value, so the constructor defaults hold until then.
        /// </summary>
        string deviceType;
        string devicePortNumber;
        int devicePortName;
        /// <summary>
        /// Certificate string captured by OpenDevice through GetCertInfo(2). It stays empty until a
        /// device has been opened successfully, and every certificate field getter passes it back
        /// to the component.
        /// </summary>
        string certContext;
        /// <summary>
        /// Filled by DataVerifyOnServer from configuration before any of the three verifiers run.
        /// The verifiers read these fields and do not receive them as arguments.
        /// </summary>
        string serverHost;
        int serverPort;

        public CertificateCaProvider()
        {
            // These two identifiers are what GetProgID hands back to callers of the base class.
            progIds = new string[] {
                StringTable.StringTable.GetString2(209538),
                StringTable.StringTable.GetString2(209576)
            };
            deviceType = "";
            devicePortNumber = StringTable.StringTable.GetString2(209634);
            certContext = "";
            serverHost = "";
        }

        public override int CAType()
        {
            return 254;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        // 初始化CA插件接口
        public override int CAInit(int Level)
        {
            try {
                // The CLSID string comes from the string table and must name a registered COM
                // class. If resolution or creation fails, the error is logged and 0 is returned,
                // which leaves comObject unset.
                Type T = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(3062960)));
                comObject = Activator.CreateInstance(T);
                return 1;
            } catch(Exception e) {
                ShowLog(StringTable.StringTable.GetString2(194572)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(194606)+e.StackTrace);
                return 0;
            }
        }

        // 释放CA插件接口
        public override void CAClose()
        {
            // After this, methods that call into comObject throw a NullReferenceException. Their
            // own catch blocks handle it, so they return "" or their failure value.
            comObject = null;
        }

        // 证书接口初始化
        public override int CertInit(int Level, string Type, string path)
        {
            try {               
                // Level, Type and path are not read. Success depends only on OpenDevice, which as
                // a side effect also refreshes certContext.
                if (OpenDevice(StringTable.StringTable.GetString2(713828), 0, "")) {
                    return 1;
                }
                
                return 0;
            } catch(Exception e) {
                ShowLog(StringTable.StringTable.GetString2(194636)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(194606)+e.StackTrace);
                return 0;
            }
        }

        // 打开设备并读取证书
        private bool OpenDevice(string DeviceType, int DevicePortName, string DevicePortNumber)
        {
            try {
                // An empty or null argument keeps the stored value. For example, CertInit passes
                // "" as the port number, so the constructor's default port number is what reaches
                // the component.
                if (DeviceType != null && DeviceType != "") {
                    deviceType = DeviceType;
                }

                // An int's string form is never empty, so devicePortName takes every value passed,
                // including 0.
                if (DevicePortName.ToString() != "") {
                    devicePortName = DevicePortName;
                }

                if (DevicePortNumber != null && DevicePortNumber != "") {
                    devicePortNumber = DevicePortNumber;
                }

                // The component's open method returns an integer status where zero means success.
                // The three stored fields are sent to it, not the raw arguments.
                int iOpen = Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(194670), BindingFlags.InvokeMethod, null, comObject, new object[] {
                    deviceType,
                    devicePortName,
                    devicePortNumber
                }));

                // On a nonzero status, the component's error text is fetched and logged, and false
                // is returned with certContext left unchanged.
                if (iOpen != 0) {
                    object o = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(194694), BindingFlags.InvokeMethod, null, comObject, null);
                    ShowLog(StringTable.StringTable.GetString2(3063036)+o.ToString());
                    return false;
                }
                // If reading the certificate reports an error, CheckLastError yields "". In that
                // case certContext becomes empty even though the method still returns true.
                certContext = GetCertInfo(2);
                return true;
            } catch(Exception e) {
                ShowLog(StringTable.StringTable.GetString2(3063068)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(3063100)+e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Queries the component's last status after a call. On a nonzero status the error text is
        /// read, but the method returns an empty string in place of value, so callers see failure
        /// only as an empty result.
        /// </summary>
        private string CheckLastError(string value)
        {
            int status = Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(194758), BindingFlags.InvokeMethod, null, comObject, null).ToString());
            if (status != 0) {
                string error = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(194694), BindingFlags.InvokeMethod, null, comObject, null).ToString();
                return "";
            }
            return value;
        }

        // 读取证书某项信息
        private string GetCertInfo(int Flag)
        {
            // Reads one field of the certificate currently on the device, selected by Flag.
            // OpenDevice uses flag 2 to obtain the certificate string, and GetCertEncrypt uses
            // flag 1.
            string val = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(194734), BindingFlags.InvokeMethod, null, comObject, new object[] {
                Flag
            }).ToString();
            return CheckLastError(val);
        }

        // 读取证书某项信息
        private string GetCertInfoByCert(string CertString, int Flag)
        {
            // Reads one field from a certificate string that the caller supplies. Every getter
            // here passes certContext, so CertInit must have succeeded first for the result to be
            // meaningful.
            string val = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(194800), BindingFlags.InvokeMethod, null, comObject, new object[] {
                CertString,
                Flag
            }).ToString();
            return CheckLastError(val);
        }

        // 获取证书序列号
        public override string GetCertSN()
        {
            try {
                return GetCertInfoByCert(certContext, 2);
            } catch(Exception e) {
                ShowLog(StringTable.StringTable.GetString2(194908)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(194606)+e.StackTrace);
                return "";
            }
        }

        // 获取证书机构名称
        public override string GetCertUnitName()
        {
            try {
                return GetCertInfoByCert(certContext, 1008);
            } catch(Exception e) {
                ShowLog(StringTable.StringTable.GetString2(194946)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(194606)+e.StackTrace);
                return "";
            }
        }

        // 获取证书有效期
        public override string GetCertValidDate()
        {
            try {
                // Only the first six characters of the flag-12 value are kept. If that value is
                // "", for instance because the component reported an error, Substring(0, 6) throws
                // ArgumentOutOfRangeException and the catch returns "".
                string endTime = GetCertInfoByCert(certContext, 12).Substring(0, 6);

                // A string-table prefix is placed in front, and the combined value is then cut
                // into a 4-character part and two 2-character parts joined by a separator. The
                // combined value must therefore be at least 8 characters long.
                string validDate = StringTable.StringTable.GetString2(194986) + endTime;

                return validDate.Substring(0, 4) + StringTable.StringTable.GetString2(68788) + validDate.Substring(4, 2) + StringTable.StringTable.GetString2(68788) + validDate.Substring(6, 2);
            } catch(Exception e) {
                ShowLog(StringTable.StringTable.GetString2(194994)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(194606)+e.StackTrace);               
                return "";
            }
        }

        // 获取证书主题
        public override string GetCertDN(string Flag)
        {
            try {
                // The Flag argument is not read; the field requested is fixed at 20.
                return GetCertInfoByCert(certContext, 20);
            } catch(Exception e) {
                ShowLog(StringTable.StringTable.GetString2(195036)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(194606)+e.StackTrace);
                return "";
            }
        }

        // 获取证书上下文
        public override string GetCertConext()
        {
            try {
                return certContext;
            } catch(Exception e) {
                ShowLog(StringTable.StringTable.GetString2(195078)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(194606)+e.StackTrace);
                return "";
            }
        }

        // 数据签名
        public override string SignData(string text, short changeCa)
        {
            try {
                // changeCa is not read, and the component always receives 0 as its second
                // argument. A component error comes back as "" through CheckLastError, while an
                // exception is logged together with the input text.
                string val = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(194832), BindingFlags.InvokeMethod, null, comObject, new object[] {
                    text,0
                }).ToString();
                return CheckLastError(val);
            } catch(Exception e) {
                ShowLog(StringTable.StringTable.GetString2(195122)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(194606)+e.StackTrace+StringTable.StringTable.GetString2(94760)+text);
                return "";
            }
        }

        // 验证数据
        public override string DataVerify(string text, string signature, string CertInfo, short CertInfoType, string signdata, short changeCa, short isRephp)
        {
            try {
                // The component receives text, CertInfo, signature and then 0, an order that
                // differs from this method's parameter list. CertInfoType, signdata, changeCa and
                // isRephp are not read.
                string bRet = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(194858), BindingFlags.InvokeMethod, null, comObject, new object[] {
                    text,
                    CertInfo,
                    signature,
                    0
                }).ToString();
                // When the checked result equals entry 69826, entry 11324 is returned. Any other
                // result, including "" from a component error, returns 69826, which is also the
                // value returned on an exception.
                if (CheckLastError(bRet) == StringTable.StringTable.GetString2(69826)) {
                    return StringTable.StringTable.GetString2(11324);
                } else {
                    return StringTable.StringTable.GetString2(69826);
                }
            } catch(Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(195150)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(194606)+e.StackTrace);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        // 服务端验证数据
        public override string DataVerifyOnServer(string text, string signature, string signdata)
        {
            try {

                // The setting is expected as host:port@mode. For example, "srv:9000@m" splits on
                // ':' into "srv" and "9000@m", and then on '@' into port 9000 and mode "m". A
                // value without '@' throws IndexOutOfRangeException, which the catch turns into
                // entry 11324.
                if(ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)] != null) {

                    string[] hp = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)].Split(':');
                    this.serverHost = hp[0];
                    string useType = hp[1].Split('@')[1];
                    this.serverPort = Convert.ToInt32(hp[1].Split('@')[0]);

                    bool result = false;
                    // When the mode equals entry 11324, the seal service is used. Otherwise the ||
                    // short-circuit tries PKCS7 only when the client API returns false; an
                    // exception from the client API skips PKCS7 and goes straight to the catch.
                    if (StringTable.StringTable.GetString2(11324).Equals(useType)) {
                        result = VerifyBySealService(text, signature, signdata);
                    } else {
                        result =
                            VerifyByClientApi(text, signature, signdata) ||
                            VerifyByPkcs7(text, signature, signdata);
                    }

                    // Success returns entry 69826. A failed verification, a missing setting
                    // (thrown just below) or any exception returns entry 11324.
                    if (result) {
                        return StringTable.StringTable.GetString2(69826);
                    }
                } else {
                    throw new NorvoBex.AlvorioCAException(0, StringTable.StringTable.GetString2(254276), null);
                }

                return StringTable.StringTable.GetString2(11324);
            } catch(Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3062928)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(1385778)+e.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        private bool VerifyBySealService(string text, string signature, string signdata)
        {
            // The session is registered with the configured host and port before either attempt,
            // so both attempts use it.
            Sealing.PayloadCodec.RecordSession(Connections.ConnectionOptions.Create(this.serverHost, this.serverPort));
            ScanRecords.ScanRecord resultSign;
            try {
                // First attempt: the text is encoded with the system default encoding, the
                // signature is decoded from base64, and both are opened together with signdata. A
                // version of 0 or more is accepted. Any exception, such as invalid base64, is
                // swallowed so the second attempt runs.
                byte[] bText = System.Text.Encoding.Default.GetBytes(text);
                byte[] bSignature = Convert.FromBase64String(signature);
                resultSign = Sealing.PayloadCodec.OpenPayloadWithTag(bText, signdata, null, bSignature);
                if(Convert.ToInt32(resultSign.GetVersion()) >= 0) {
                    return true;
                }
            } catch(Exception) {
            }

            // Second attempt: signdata is opened on its own. This succeeds only when the version
            // is above 0 and the embedded payload, decoded with the default encoding, equals text
            // exactly. Exceptions here reach DataVerifyOnServer's catch.
            resultSign = Sealing.PayloadCodec.OpenFromBase64(signdata, "", false);
            if(resultSign.GetVersion() > 0) {
                byte[] b = resultSign.GetPayload();
                string resText = System.Text.Encoding.Default.GetString(b);
                if(text.Equals(resText)) {
                    return true;
                }
            }
            return false;
        }

        private bool VerifyByClientApi(string text, string signature, string signdata)
        {
            object Client, Server;
            // LoadVerifyType also replaces verifyAssembly. If instance creation fails, the
            // original exception is replaced with a plain Exception carrying a string-table
            // message.
            Type T = LoadVerifyType(StringTable.StringTable.GetString2(1917480));

            object oT = "";
            try {
                oT = Activator.CreateInstance(T);
            } catch(Exception) {
                throw new Exception(StringTable.StringTable.GetString2(1917550));
            }

            // A parameterless method on the loaded type produces the client object, whose host and
            // port properties are then set from the configured values.
            MethodInfo ClientT = T.GetMethod(StringTable.StringTable.GetString2(1900530));
            if (ClientT == null) {
                throw new Exception(StringTable.StringTable.GetString2(1917576));
            }
            Client = ClientT.Invoke(oT, new object[0]);

            PropertyInfo Server2T = Client.GetType().GetProperty(StringTable.StringTable.GetString2(195434));
            Server2T.SetValue(Client, this.serverHost, null);
            PropertyInfo Port2T = Client.GetType().GetProperty(StringTable.StringTable.GetString2(195494));
            Port2T.SetValue(Client, Convert.ToInt32(this.serverPort), null);

            // A second parameterless method produces a server-side helper, which converts text
            // into the value later compared with the signed content.
            MethodInfo VerifyT = T.GetMethod(StringTable.StringTable.GetString2(692824));
            if (VerifyT == null) {
                throw new Exception(StringTable.StringTable.GetString2(1917654));
            }
            Server = VerifyT.Invoke(oT, new object[0]);

            object jsonObj = Server.GetType().GetMethod(StringTable.StringTable.GetString2(692870))
                    .Invoke(Server, new Object[] { text });

            MethodInfo VerifyWithCertInfoT = Client.GetType().GetMethod(StringTable.StringTable.GetString2(3005036));
            if (VerifyWithCertInfoT == null) {
                throw new Exception(StringTable.StringTable.GetString2(3005084));
            }
            // A status of 200 counts as accepted, after which signdata is decoded as a CMS
            // message. Both byte arrays are re-encoded to base64, so the strings are equal only
            // when the bytes match. jsonObj's string must itself be valid base64, otherwise a
            // FormatException propagates.
            if(Convert.ToInt32(VerifyWithCertInfoT.Invoke(Client, new object[] { signdata })) == 200) {
                System.Security.Cryptography.Pkcs.SignedCms signedCms = new System.Security.Cryptography.Pkcs.SignedCms();
                signedCms.Decode(Convert.FromBase64String(signdata));
                return Convert.ToBase64String(Convert.FromBase64String(jsonObj.ToString())).Equals(Convert.ToBase64String(signedCms.ContentInfo.Content));
            }

            return false;
        }

        private bool VerifyByPkcs7(string text, string signature, string signdata)
        {
            // This call must come first because it sets verifyAssembly, which the following
            // lookups read.
            Type T = LoadVerifyType(StringTable.StringTable.GetString2(195328));
            PropertyInfo ServerT = T.GetProperty(StringTable.StringTable.GetString2(195434));
            if (ServerT == null) {
                throw new NorvoBex.AlvorioCAException(0, StringTable.StringTable.GetString2(195464), null);
            }
            object Client = Activator.CreateInstance(T);
            ServerT.SetValue(Client, this.serverHost, null);
            PropertyInfo PortT = T.GetProperty(StringTable.StringTable.GetString2(195494));
            if (PortT == null) {
                throw new NorvoBex.AlvorioCAException(0, StringTable.StringTable.GetString2(195464), null);
            }
            PortT.SetValue(Client, Convert.ToInt32(this.serverPort), null);

            // The cert-info type is created and its initialising method invoked before the
            // certificate lookup that follows.
            Type CIT = verifyAssembly.GetType(StringTable.StringTable.GetString2(2225758));
            MethodInfo InitW = CIT.GetMethod(StringTable.StringTable.GetString2(692408));
            if (InitW == null) {
                throw new NorvoBex.AlvorioCAException(0, StringTable.StringTable.GetString2(195464), null);
            }
            object CertInfo = Activator.CreateInstance(CIT);
            InitW.Invoke(CertInfo, null);

            // The certificate type turns text into a certificate string. That string is passed,
            // together with signature and signdata, to the PKCS7 verification.
            Type CT = verifyAssembly.GetType(StringTable.StringTable.GetString2(195518));
            MethodInfo GetCertW = CT.GetMethod(StringTable.StringTable.GetString2(195562));
            if (GetCertW == null) {
                throw new NorvoBex.AlvorioCAException(0, StringTable.StringTable.GetString2(195464), null);
            }
            object oCert = Activator.CreateInstance(CT);
            string cert = GetCertW.Invoke(oCert, new Object[] { text }).ToString();

            MethodInfo VerifyPKCS7WithCertInfoW = T.GetMethod(StringTable.StringTable.GetString2(195588));
            if (VerifyPKCS7WithCertInfoW == null) {
                throw new NorvoBex.AlvorioCAException(0, StringTable.StringTable.GetString2(195464), null);
            }
            // Only a status code of 200 returns true; any other code returns false.
            if (Convert.ToInt32(VerifyPKCS7WithCertInfoW.Invoke(
                Client,
                new Object[] { signature, signdata, cert })) == 200) {
                return true;
            }

            return false;
        }

        private Type LoadVerifyType(string TypeName)
        {
            string link = "";
            // Under a web request, the base folder is a server-mapped path. Otherwise it is the
            // Windows Forms startup path. The file name is appended directly, so any separator
            // must be part of the string-table entry.
            if (HttpContext.Current != null) {
                link = HttpContext.Current.Server.MapPath(StringTable.StringTable.GetString2(195178));
            } else {
                link = Application.StartupPath;
            }
            try {
                // The assembly is reloaded and verifyAssembly reassigned on every call. A load
                // failure and a missing type both become AlvorioCAException.
                verifyAssembly = Assembly.LoadFile(link + StringTable.StringTable.GetString2(195192));                
            }
            catch {
                throw new NorvoBex.AlvorioCAException(0, StringTable.StringTable.GetString2(2225660), null);
            }
            Type T = verifyAssembly.GetType(TypeName);
            if (T == null) {
                throw new NorvoBex.AlvorioCAException(0, StringTable.StringTable.GetString2(195378), null);
            }
            return T;
        }

        // 证书挂失码
        public override string GetCertEncrypt()
        {
            try {
                // Reads flag 1 from the device's current certificate without reopening the device,
                // so it depends on an earlier successful CertInit.
                return GetCertInfo(1);
            } catch(Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error,StringTable.StringTable.GetString2(195654)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(194606)+e.StackTrace);
                return "";
            }
        }

        //获取用于加密的会话密钥
        public override string GetEncryptSK(string signatureData, string pubkeyFile)
        {
            string bRet = "";
            // With a public key file, the text is stripped of four string-table markers and the
            // device is reopened before the component call. If opening fails, "" is returned. This
            // branch does not pass the result through CheckLastError.
            if (File.Exists(pubkeyFile)) {
                ShowLog(StringTable.StringTable.GetString2(195698));
                string sRet1 = File.ReadAllText(pubkeyFile).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                sRet1 = sRet1.Replace(StringTable.StringTable.GetString2(80340), "");
                sRet1 = sRet1.Replace(StringTable.StringTable.GetString2(80346), "");
                try {
                    if (OpenDevice(StringTable.StringTable.GetString2(713828), 0, "")) {
                        bRet = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(195732), BindingFlags.InvokeMethod, null, comObject, new object[] { signatureData, sRet1 }).ToString();
                    }
                    return bRet;
                } catch (Exception ee) {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(195766)+ee.Message+Environment.NewLine+StringTable.StringTable.GetString2(194606) + ee.StackTrace);
                    return "";
                }
            } else {
                // Without a key file, flag 1 from the current certificate is used as the key. If
                // that read reports an error, "" is still passed on to the component.
                ShowLog(StringTable.StringTable.GetString2(195802));
                try {
                    String OldPublicKey = GetCertInfo(1);
                    bRet = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(195732), BindingFlags.InvokeMethod, null, comObject, new object[] { signatureData, OldPublicKey }).ToString();
                } catch (Exception ee) {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(195836) + ee.Message + Environment.NewLine + StringTable.StringTable.GetString2(194606) + ee.StackTrace);
                    return "";
                }
            }
            return bRet;
        }

        // 获取解密的会话密钥
        public override string GetDecryptSK(string text)
        {
            try {
                // The component's result is passed through CheckLastError, so a component error
                // yields "" just as an exception does.
                string bRet = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(195872), BindingFlags.InvokeMethod, null, comObject, new object[] { text }).ToString();
                return CheckLastError(bRet);
            } catch (Exception e) {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(195906)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(194606)+e.StackTrace);
                return "";
            }
        }

        // CA客户端页面初始化JS
        public override StringBuilder EpClientJS()
        {
            // Each string-table entry becomes one line of the emitted script. The entries are
            // appended in this fixed order, so reordering them changes the script.
            StringBuilder js = new StringBuilder();

            js.AppendLine(StringTable.StringTable.GetString2(3063128));

            js.AppendLine(StringTable.StringTable.GetString2(3063254));

            js.AppendLine(StringTable.StringTable.GetString2(3064078));

            js.AppendLine(StringTable.StringTable.GetString2(3064354));

            js.AppendLine(StringTable.StringTable.GetString2(3064584));

            js.AppendLine(StringTable.StringTable.GetString2(3064850));

            js.AppendLine(StringTable.StringTable.GetString2(3065124));

            js.AppendLine(StringTable.StringTable.GetString2(3065482));

            js.AppendLine(StringTable.StringTable.GetString2(3065846));

            js.AppendLine(StringTable.StringTable.GetString2(3066156));

            js.AppendLine(StringTable.StringTable.GetString2(3066480));

            js.AppendLine(StringTable.StringTable.GetString2(201414));

            js.AppendLine(StringTable.StringTable.GetString2(3066878));

            js.AppendLine(StringTable.StringTable.GetString2(3067464));

            js.AppendLine(StringTable.StringTable.GetString2(3068050));

            js.AppendLine(StringTable.StringTable.GetString2(3068288));

            js.AppendLine(StringTable.StringTable.GetString2(3068772));

            js.AppendLine(StringTable.StringTable.GetString2(3069214));

            js.AppendLine(StringTable.StringTable.GetString2(3069656));

            js.AppendLine(StringTable.StringTable.GetString2(3070060));

            js.AppendLine(StringTable.StringTable.GetString2(3070348));

            js.AppendLine(StringTable.StringTable.GetString2(3070806));

            return js;
        }


        public override StringBuilder EpClientObj()
        {
#pragma warning disable format
            // The object markup is a single string-table entry.
            StringBuilder js = new StringBuilder();

            js.AppendLine(StringTable.StringTable.GetString2(3071128));

            return js;

#pragma warning restore format
        }


        //平台用web js接口
        public override StringBuilder EpClientJS4JS()
        {
#pragma warning disable format
            // No script is emitted for this interface; callers receive an empty builder.
            StringBuilder js = new StringBuilder();

            return js;

#pragma warning restore format
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        // CA功能需要设置PIN
        public override int CheckUserPin(String signdata)
        {
            // signdata is not read, and the result is 1 on every call.
            return 1;
        }

        // CA证书类型
        public override int GetCerType()
        {
            return 1;
        }

        // 是否需要ROOT权限
        public override bool NeedRootCheck()
        {
            return false;
        }

        // 身份转换签章相关信息
        public override Dictionary<string, string> T_SignInfo()
        {
#pragma warning disable format
            // A new dictionary with three fixed string-table pairs is built on every call, so
            // callers may modify it freely.
            return new Dictionary<string, string>() {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(3071340) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(3073184) } };
#pragma warning restore format
        }

        // 获取设备序列号
        public override string GetDeviceNum()
        {
            // A fresh COM instance is used for the read, and finally restores the previous object
            // so the session created by CAInit is kept. OpenDevice still rewrites certContext and
            // the device fields as a side effect. Any exception returns "".
            object prevObject = comObject;
            try {
                Type T = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(3062960)));
                comObject = Activator.CreateInstance(T);

                string bRet = "";
                if (OpenDevice(StringTable.StringTable.GetString2(713828), 0, "")) {
                    bRet = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(209438), BindingFlags.InvokeMethod, null, comObject, new object[]{}).ToString();
                }
                return CheckLastError(bRet);
            } catch (Exception) {
                return "";
            } finally {
                comObject = prevObject;
            }
        }

        /// <summary>
        /// The lic argument is not read; the steps are the same as in GetDeviceNum, including
        /// restoring the previous COM object.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            object prevObject = comObject;
            try {
                Type T = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(3062960)));
                comObject = Activator.CreateInstance(T);

                string bRet = "";
                if (OpenDevice(StringTable.StringTable.GetString2(713828), 0, "")) {
                    bRet = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(209438), BindingFlags.InvokeMethod, null, comObject, new object[] { }).ToString();
                }
                return CheckLastError(bRet);
            } catch (Exception) {
                return "";
            } finally {
                comObject = prevObject;
            }
        }
    }
}
