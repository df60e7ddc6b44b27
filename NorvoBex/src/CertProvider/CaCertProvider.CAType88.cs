/*
 * Adapts a certificate engine, loaded by reflection at run time, to the NorvoBex.CommonCA provider
 * contract, covering signing, verification, symmetric-key encryption and certificate queries.
 * CAInit must run first. It loads the engine assembly, stores the resolved types in fields and
 * initializes the engine host, and most later reflective calls depend on those fields. CertInit
 * then reads the engine context's result code and fills the shared signing and encryption
 * certificate fields. The query methods refill those fields lazily through GetServerSign or
 * GetServerEncryption while they are null. Most failures are caught, logged and turned into empty
 * strings, 0 or a failing status code instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using NorvoBex;
using System.Windows.Forms;
using System.Management;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Security.AccessControl;

namespace CertProvider
{
    /// <summary>
    /// 数发签章平台证书实现类
    /// </summary>
    internal class CaCertProvider : NorvoBex.CommonCA
    {
        #region 变量
        /// <summary>
        /// 证书产品类型
        /// </summary>
        string[] prodIDs = new string[] { "", "" };

        /// <summary>
        /// 数发RSA证书的加签对象
        /// </summary>
        object obj_SignerEx = null;
        /// <summary>
        /// 数发RSA证书的验签对象
        /// </summary>
        object obj_VerifyEx = null;

        /// <summary>
        /// 数发RSA证书的当前选择签名证书对象
        /// </summary>
        object ocertSign = null;

        /// <summary>
        /// 数发RSA证书的当前选择加密证书对象
        /// </summary>
        object ocertencrypt = null;

        /// <summary>
        /// 当前选择的证书对象
        /// </summary>
        object ocertificate = null;

        /// <summary>
        /// Engine assembly loaded by CAInit. The six Type fields below are resolved from it and
        /// stay null until CAInit reaches them, so a method that uses one earlier fails on a null
        /// reference and ends in its catch block.
        /// </summary>
        System.Reflection.Assembly assembly;
        System.Type ShuFaTa_Context; //上下文
        System.Type ShuFaTa_Host; //主机初始化类
        System.Type ShuFaTa_ContextItem; //上下文成员类
        System.Type ShuFaTa_Cert; //证书服务类
        System.Type ShuFaTa_VerifyData; //验签原文
        System.Type ShuFaTa_MD5;
        #endregion
        #region 证书基础接口
        /// <summary>
        /// 证书类型,0：USBkey证书，1：服务器证书，2：服务器证书组（包含1/43/44,参考0103接口），3：USBkey证书组（包含App1、App2）
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 88;
        }
        /// <summary>
        /// 获取加载插件的ProgID数组
        /// </summary>
        public override string[] GetProgID()
        {
            // Returns the field itself, not a copy, so a caller that writes into the array changes
            // what later calls return.
            return prodIDs;
        }
        /// <summary>
        /// 安装证书环境
        /// </summary>
        public override int CAInit(int hAppTypt)
        {
            try
            {
                // Assembly.Load throws when the assembly cannot be found, which lands in the catch
                // and returns 0. GetType returns null for a missing type without throwing, so that
                // kind of failure only shows up later, in the method that uses the type.
                assembly = System.Reflection.Assembly.Load(ResourceHost.StringTable.GetString(850522));
                ShuFaTa_Host = assembly.GetType(ResourceHost.StringTable.GetString(850552));
                ShuFaTa_Context = assembly.GetType(ResourceHost.StringTable.GetString(850586));
                ShuFaTa_ContextItem = assembly.GetType(ResourceHost.StringTable.GetString(850632));
                ShuFaTa_Cert = assembly.GetType(ResourceHost.StringTable.GetString(850674));
                ShuFaTa_VerifyData = assembly.GetType(ResourceHost.StringTable.GetString(850724));
                ShuFaTa_MD5 = assembly.GetType(ResourceHost.StringTable.GetString(850762));

                string WebServerURL = ResourceHost.StringTable.GetString(850788);

                //创建Parameter对象
                Dictionary<string, object> parameter = new Dictionary<string, object>();
                //主机模式为1（此处固定不变）
                parameter.Add(ResourceHost.StringTable.GetString(851248), 1);
                parameter.Add(ResourceHost.StringTable.GetString(851282), 11);
                // Invokes a static method found by name on the host type, passing the two-entry
                // dictionary and the URL string. If GetMethod finds nothing, it returns null and
                // Invoke throws NullReferenceException. An exception raised inside the target
                // arrives wrapped in TargetInvocationException, so the logged message is the
                // wrapper's.
                ShuFaTa_Host.GetMethod(ResourceHost.StringTable.GetString(851338)).Invoke(null, new object[] { parameter, WebServerURL });

                // 1 means the engine host was initialized, which CertInit and the certificate
                // queries rely on.
                return 1;
            }
            catch (Exception e)
            {
                ShowLog(ResourceHost.StringTable.GetString(851354) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace);
                return 0;
            }

        }
        /// <summary>
        /// 证书环境初始化，1成功，0失败
        /// </summary>
        /// <returns></returns>
        public override int CertInit(int hAppType, string serverUrl, string accountUid)
        {
            try
            {

                // Fetches the engine's shared context, then its result code and the result info
                // item at index 0. The result code decides how the certificate fields are filled.
                object Context = ShuFaTa_Context.GetMethod("GetContext").Invoke(null, null); //创建唯一的上下文对象
                //获取引擎返回结果
                object Result = ShuFaTa_ContextItem.GetMethod("get_Result").Invoke(Context, null);
                //获取引擎返回结果信息
                object ResultInfo = ShuFaTa_ContextItem.GetMethod("get_ResultInfo").Invoke(Context, new object[] { 0 });
                //判断主机引擎返回结果
                int hostResult = Convert.ToInt16(Result);
                // Convert.ToInt16 throws on a value outside the short range or on non-numeric
                // text, which ends in the catch and returns 0. Code 1 stores the single result
                // info object as both the signing and the encryption certificate. Code 2 fetches
                // the two separately from the server. Any other code returns 0 and leaves the
                // fields as they were.
                if (hostResult == 1)
                {
                    //当前服务类型为USBKey
                    ocertificate = ResultInfo;
                    ocertencrypt = ResultInfo;
                }
                else if (hostResult == 2)
                {//当前为服务器签章
                    // The || short-circuits, so when the signing lookup fails the encryption
                    // lookup is never tried and ocertencrypt keeps its earlier value.
                    if ((!GetServerSign()) || (!GetServerEncryption()))
                        return 0;
                    else
                        return 1;
                }
                else
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception e)
            {
                ShowLog(ResourceHost.StringTable.GetString(851464) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Fills ocertificate with the server certificate looked up with the value 128 and returns
        /// false on any exception. If the failure comes before the assignment, ocertificate keeps
        /// its previous value, which may still be null.
        /// </summary>
        private bool GetServerSign()
        {
            try
            {

                object Context = ShuFaTa_Context.GetMethod("GetContext").Invoke(null, null); //创建唯一的上下文对象
                //获取服务器证书服务类对象
                object ItemServer = ShuFaTa_ContextItem.GetMethod("get_ItemServer", new Type[0]).Invoke(Context, null);
                object x509Cert = ShuFaTa_ContextItem.GetMethod("GetServerCert", new Type[] { typeof(int) }).Invoke(ItemServer, new object[] { 128 });
                // The result info at index 0 becomes the current signing certificate, which
                // GetCertSN, GetCertUnitName, GetCertDN, GetCertConext and SignData all read.
                ocertificate = ShuFaTa_ContextItem.GetMethod("get_ResultInfo").Invoke(x509Cert, new object[] { 0 });

                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same path as GetServerSign, except that it passes 32 and stores the result
        /// in ocertencrypt, the certificate that GetCertEncrypt and GetEncryptSK read.
        /// </summary>
        private bool GetServerEncryption()
        {
            try
            {
                object Context = ShuFaTa_Context.GetMethod("GetContext").Invoke(null, null); //创建唯一的上下文对象
                object ItemServer = ShuFaTa_ContextItem.GetMethod("get_ItemServer", new Type[0]).Invoke(Context, null);
                object x509Cert = ShuFaTa_ContextItem.GetMethod("GetServerCert", new Type[] { typeof(int) }).Invoke(ItemServer, new object[] { 32 });
                ocertencrypt = ShuFaTa_ContextItem.GetMethod("get_ResultInfo").Invoke(x509Cert, new object[] { 0 });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 释放证书环境
        /// </summary>
        public override void CAClose()
        {
            //当前只有一个证书API对象，统一关闭
            obj_SignerEx = null;
            // Only the signer and verifier fields are cleared. The certificate fields and loaded
            // types stay set, so certificate queries after CAClose still use the previous
            // certificate.
            obj_VerifyEx = null;
        }
        /// <summary>
        /// 获取当前证书的序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // The return value of GetServerSign is ignored. If it fails, ocertificate stays
                // null, and invoking an instance getter with a null target throws TargetException,
                // so the catch logs it and returns an empty string.
                if (ocertificate == null)
                {
                    GetServerSign();
                }
                // The result is the ToString text of whatever the engine getter returns, so its
                // format is set by the engine.
                return ShuFaTa_Cert.GetMethod("get_SystemCertificate").Invoke(ocertificate, null).ToString();
            }
            catch (Exception e)
            {
                ShowLog(ResourceHost.StringTable.GetString(851572) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace);
                return "";

            }
        }
        /// <summary>
        /// 获取证书的颁发机构名称
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {

                if (ocertificate == null)
                {
                    GetServerSign();
                }
                System.Reflection.MethodInfo certMethodInfo = ShuFaTa_Cert.GetMethod("get_ISSUERINFO");
                object cn = certMethodInfo.Invoke(ocertificate, null);
                System.Reflection.MethodInfo subjectMethodInfo = ShuFaTa_Cert.GetMethod("get_SUBJECTSN");
                object subjectSN = subjectMethodInfo.Invoke(ocertificate, null);

                // The lazy group captures the text between the first '=' and the next ','. For an
                // issuer string "CN=Alpha CA, O=Beta" it yields "Alpha CA". A table string is
                // appended before matching, and when there is no match Groups[1].Value is an empty
                // string.
                Regex regex = new Regex("=(.*?),");
                string ISSUERINFO = regex.Match(cn.ToString() + ResourceHost.StringTable.GetString(87058)).Groups[1].Value;

                // When the upper-cased subject contains a table string, the captured name is split
                // on '@' and its third piece is kept, so "a@b@c" gives "c". Fewer than three
                // pieces throws IndexOutOfRangeException, which the catch turns into an empty
                // string.
                if (subjectSN.ToString().ToUpper().Contains(ResourceHost.StringTable.GetString(84410)))
                {
                    ISSUERINFO = ISSUERINFO.Split(new char[] { '@' })[2];//如果是测试证书CN字段进行特殊处理
                }

                return ISSUERINFO;
            }
            catch (Exception e)
            {
                ShowLog(ResourceHost.StringTable.GetString(851648) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 公有方法 获取签名证书的有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                DateTime t;
                // Unlike the other queries, this lazy refill performs the lookup with 128 inline
                // instead of calling GetServerSign, so a failure here is logged by this method's
                // own catch rather than being silently swallowed.
                if (ocertificate == null)
                {
                    object Context = ShuFaTa_Context.GetMethod("GetContext").Invoke(null, null); //创建唯一的上下文对象
                    object x509Cert = ShuFaTa_ContextItem.GetMethod("GetServerCert", new Type[] { typeof(int) }).Invoke(Context, new object[] { 128 });
                    ocertificate = ShuFaTa_ContextItem.GetMethod("get_ResultInfo").Invoke(x509Cert, new object[] { 0 });
                }

                // The ValidDateFrom text has one table string replaced by another before
                // DateTime.Parse, which reads it with the current culture. Text it cannot read
                // throws FormatException, and the method returns an empty string.
                t = DateTime.Parse(ShuFaTa_Cert.GetMethod("get_ValidDateFrom").Invoke(ocertificate, null).ToString().Replace(ResourceHost.StringTable.GetString(851706), ResourceHost.StringTable.GetString(86252)));

                // Components are joined with table separators and are not zero-padded, so a month
                // of 3 and a minute of 5 appear as "3" and "5".
                return t.Year.ToString() + ResourceHost.StringTable.GetString(265632) + t.Month.ToString() + ResourceHost.StringTable.GetString(265632) + t.Day.ToString() + ResourceHost.StringTable.GetString(86252) + t.Hour.ToString() + ResourceHost.StringTable.GetString(85868) + t.Minute.ToString() + ResourceHost.StringTable.GetString(85868) + t.Second.ToString();


            }
            catch (Exception e)
            {
                ShowLog(ResourceHost.StringTable.GetString(851746) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获得证书主题
        /// </summary>
        /// <param name="strpfxFilePath"></param>
        /// <returns></returns>
        public override string GetCertDN(string strpfxFilePath)
        {
            try
            {
                // The subject always comes from the current ocertificate, which is refilled
                // through GetServerSign when null, with the same null-target behavior as
                // GetCertSN.
                if (ocertificate == null)
                {
                    GetServerSign();
                }
                return ShuFaTa_Cert.GetMethod("get_SUBJECTSN").Invoke(ocertificate, null).ToString();
            }
            catch (Exception e)
            {
                ShowLog(ResourceHost.StringTable.GetString(851786) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获得证书base64编码 
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Uses the same lazy refill as GetCertSN. This returns the signing certificate,
                // while GetCertEncrypt returns the encryption one.
                if (ocertificate == null)
                {
                    GetServerSign();
                }
                return ShuFaTa_Cert.GetMethod("ToBase64").Invoke(ocertificate, null).ToString();
            }
            catch (Exception e)
            {
                ShowLog(ResourceHost.StringTable.GetString(851846) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 电子签名
        /// </summary>
        /// <param name="inDataString"></param>
        public override string SignData(string inDataString, short strHashAlg)
        {
            try
            {
                //转成Byte数组
                ShuFaTa_Cert.GetMethod("ToBase64").Invoke(ocertificate, null);
                // The input is signed as UTF-8 bytes, with false passed through as the engine's
                // second argument, and the byte result is returned as Base64. There is no lazy
                // refill here, so CertInit or a query must already have set ocertificate,
                // otherwise the call throws and an empty string is returned.
                byte[] PlainDocumentContent = Encoding.UTF8.GetBytes(inDataString);

                return System.Convert.ToBase64String((byte[])ShuFaTa_Cert.GetMethod("SignData", new Type[] { typeof(byte[]), typeof(bool) }).Invoke(ocertificate, new object[] { PlainDocumentContent, false }));
            }
            catch (Exception e)
            {
                ShowLog(ResourceHost.StringTable.GetString(851914) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace + ResourceHost.StringTable.GetString(266544) + inDataString);
                return "";
            }
        }

        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="inDataString">原文</param>
        /// <param name="icert">cert</param>
        /// <param name="sDigestType">base64签名值</param>
        /// <returns></returns>
        public override string DataVerify(string inDataString, string icert, string sDigestType, short iSignType, string mobileCode, short iHostType, short userType)
        {
            try
            {
                //读出签名，转换成二进制
                byte[] SignatureByteData = System.Convert.FromBase64String(sDigestType);
                // Base64 decoding throws FormatException on malformed signature text, which falls
                // to the catch and returns "01". The verify-data object is built from the
                // signature bytes and then checked against the UTF-8 bytes of the original text
                // through IsVerified, so "00" means verified and "01" means not.
                byte[] PlainDocumentContent = Encoding.UTF8.GetBytes(inDataString);
                object verifyData = Activator.CreateInstance(ShuFaTa_VerifyData, new object[] { SignatureByteData });
                if (IsVerified(ShuFaTa_VerifyData.GetMethod("VerifySignature", new Type[] { typeof(byte[]) }).Invoke(verifyData, new object[] { PlainDocumentContent })))
                {
                    return "00";
                }
                else
                {
                    return "01";
                }

            }
            catch (Exception e)
            {
                ShowLog(ResourceHost.StringTable.GetString(851970) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace + ResourceHost.StringTable.GetString(266666) + inDataString + ResourceHost.StringTable.GetString(266680) + icert + ResourceHost.StringTable.GetString(266702) + sDigestType);
                return "01";
            }
        }
        /// <summary>
        /// 服务端验签
        /// </summary>
        /// <param name="inDataString"></param>
        /// <param name="icert"></param>
        /// <param name="sDigestType"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string inDataString, string icert, string sDigestType)
        {
            try
            {
                // Reloads the engine assembly and reruns the same host initialization as CAInit on
                // every call. It uses locals resolved with the same table keys as ShuFaTa_Host and
                // ShuFaTa_VerifyData, so it does not depend on CAInit having run.
                Type iCertRSA = null;
                Type iSetRSAVerifyMsg = null;
                //读出签名，转换成二进制
                byte[] SignatureByteData = Convert.FromBase64String(sDigestType);
                byte[] PlainDocumentContent = Encoding.UTF8.GetBytes(inDataString);
                if (iSetRSAVerifyMsg == null)
                {
                    Dictionary<string, object> parameter = new Dictionary<string, object>();
                    Assembly asm = Assembly.Load(ResourceHost.StringTable.GetString(850522));
                    iCertRSA = asm.GetType(ResourceHost.StringTable.GetString(850552));
                    iSetRSAVerifyMsg = asm.GetType(ResourceHost.StringTable.GetString(850724));
                    string WebServerURL = ResourceHost.StringTable.GetString(850788);
                    //创建Parameter对象
                    //主机模式为1（此处固定不变）
                    parameter.Add(ResourceHost.StringTable.GetString(851248), 1);
                    parameter.Add(ResourceHost.StringTable.GetString(851282), 11);
                    // The dictionary keys and values match CAInit's exactly, so both routes
                    // initialize the host the same way.
                    iCertRSA.GetMethod(ResourceHost.StringTable.GetString(851338)).Invoke(null, new object[] { parameter, WebServerURL });
                }
                object verifyData = Activator.CreateInstance(iSetRSAVerifyMsg, new object[] { SignatureByteData });
                // Here a verified signature yields "01", and a failed check or any exception
                // yields "00". This is the reverse of DataVerify's mapping, so callers must read
                // each method's codes separately.
                if (IsVerified(iSetRSAVerifyMsg.GetMethod("VerifySignature", new Type[] { typeof(byte[]) }).Invoke(verifyData, new object[] { PlainDocumentContent })))
                {
                    return "01";
                }
                else
                {
                    return "00";
                }
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, ResourceHost.StringTable.GetString(851996) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace);
                return "00";
            }
        }

        /// <summary>
        /// 判断验签结果：布尔结果取其值，其他结果以非空为通过
        /// </summary>
        private static bool IsVerified(object result)
        {
            // A boxed false returns false. A non-null byte array or string returns true whatever
            // its content. Null returns false.
            if (result is bool)
            {
                return (bool)result;
            }
            return result != null;
        }
        /// <summary>
        /// 获取證書的加密證書
        /// GetEncyptCert
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Refills ocertencrypt through GetServerEncryption when null. After CertInit saw
                // result code 1, this field holds the same object as ocertificate, so the text
                // matches GetCertConext.
                if (ocertencrypt == null)
                {
                    GetServerEncryption();
                }
                return ShuFaTa_Cert.GetMethod("ToBase64").Invoke(ocertencrypt, null).ToString();
            }
            catch (Exception e)
            {
                ShowLog(ResourceHost.StringTable.GetString(852028) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 证书加密
        /// </summary>
        /// <param name="cert">base64证书</param>
        /// <param name="sBuf">需加密的内容</param>
        /// <returns></returns>
        private string _Encrytion(string cert, string sBuf)
        {
            // Builds an engine certificate object from the Base64 certificate text and encrypts
            // the UTF-8 bytes of sBuf with EncByCert, returning Base64. Exceptions are not caught
            // here, so the handlers in GetEncryptSK log them.
            object oEnvelop = Activator.CreateInstance(ShuFaTa_Cert, new object[] { cert });
            byte[] PlainDocumentContent = Encoding.UTF8.GetBytes(sBuf);
            return System.Convert.ToBase64String((byte[])ShuFaTa_Cert.GetMethod("EncByCert", new Type[] { typeof(byte[]) }).Invoke(oEnvelop, new object[] { PlainDocumentContent }));
        }
        /// <summary>
        /// 使用证书加密对称密钥，返回base64
        /// </summary>
        /// <param name="sk_Ecb"></param>
        /// <param name="strSKpublicKeyFilePath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string sk_Ecb, string strSKpublicKeyFilePath)
        {
            string GetEncrySk;
            // An existing key file takes priority. Otherwise the encryption certificate held by
            // the engine is used.
            if (File.Exists(strSKpublicKeyFilePath))
            {
                ShowLog(ResourceHost.StringTable.GetString(852102));
                // Two table strings are removed, then every CRLF, LF and CR, leaving one
                // continuous Base64 string to hand to _Encrytion.
                string publicKey = File.ReadAllText(strSKpublicKeyFilePath).Replace(ResourceHost.StringTable.GetString(88944), "").Replace(ResourceHost.StringTable.GetString(89002), "").Replace("\r\n", "");
                publicKey = publicKey.Replace("\n", "");
                publicKey = publicKey.Replace("\r", "");
                try
                {
                    GetEncrySk = _Encrytion(publicKey, sk_Ecb);
                }
                catch (Exception e)
                {
                    ShowLog(ResourceHost.StringTable.GetString(852134) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace);
                    GetEncrySk = "";
                }
            }
            else
            {
                ShowLog(ResourceHost.StringTable.GetString(852168));
                try
                {
                    // GetCertEncrypt does its own lazy refill and logging. Any exception from the
                    // encryption step lands in the catch below and yields an empty result.
                    string publicKey = GetCertEncrypt();
                    GetEncrySk = _Encrytion(publicKey, sk_Ecb);
                }
                catch (Exception e)
                {
                    ShowLog(ResourceHost.StringTable.GetString(852200) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace);
                    GetEncrySk = "";
                }
            }
            return GetEncrySk;
        }

        /// <summary>
        /// 使用base64解密返回字符串
        /// </summary>
        /// <param name="data">base64</param>
        /// <returns></returns>
        public override string GetDecryptSK(string data)
        {
            try
            {
                // Loads the Base64 input into the engine's verify-data type and returns its
                // GetSignedData bytes as UTF-8 text. Malformed Base64 or an engine exception gives
                // an empty string.
                byte[] cipherText = Convert.FromBase64String(data);
                object outMsg = Activator.CreateInstance(ShuFaTa_VerifyData, new object[] { cipherText });
                byte[] clearText = (byte[])ShuFaTa_VerifyData.GetMethod("GetSignedData", new Type[0]).Invoke(outMsg, null);
                return Encoding.UTF8.GetString(clearText);
            }
            catch (Exception e)
            {
                ShowLog(ResourceHost.StringTable.GetString(852266) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace);
                return "";
            }
        }
        #endregion

        #region JS调用

        /// <summary>
        /// 客户端需要的JS 运行在Window.onload事件中
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Appends twenty table strings, each as its own line, in fixed order. That order is
            // the order of the emitted script.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(ResourceHost.StringTable.GetString(852296));
            sb.AppendLine(ResourceHost.StringTable.GetString(852468));
            sb.AppendLine(ResourceHost.StringTable.GetString(852838));
            sb.AppendLine(ResourceHost.StringTable.GetString(853184));
            sb.AppendLine(ResourceHost.StringTable.GetString(853530));
            sb.AppendLine(ResourceHost.StringTable.GetString(855774));
            sb.AppendLine(ResourceHost.StringTable.GetString(858016));
            sb.AppendLine(ResourceHost.StringTable.GetString(858660));
            sb.AppendLine(ResourceHost.StringTable.GetString(858980));
            sb.AppendLine(ResourceHost.StringTable.GetString(859284));
            sb.AppendLine(ResourceHost.StringTable.GetString(859680));
            sb.AppendLine(ResourceHost.StringTable.GetString(860112));
            sb.AppendLine(ResourceHost.StringTable.GetString(860530));
            sb.AppendLine(ResourceHost.StringTable.GetString(860874));
            sb.AppendLine(ResourceHost.StringTable.GetString(861296));
            sb.AppendLine(ResourceHost.StringTable.GetString(861526));
            sb.AppendLine(ResourceHost.StringTable.GetString(861734));
            sb.AppendLine(ResourceHost.StringTable.GetString(861946));
            sb.AppendLine(ResourceHost.StringTable.GetString(862390));
            sb.AppendLine(ResourceHost.StringTable.GetString(862882));
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Returns a single script tag that loads the library from an absolute server address
            // written in the code, not from this application's path.
            sb.AppendLine("<script src=\"http://signserver.example:8080/AlvorioSignatureHns/EpClient/nzca/__jquery.js\" ></script>");
            return sb;
        }

        /// <summary>
        /// Js时，要调的js，注意path要加到组件外，不要加到web里。
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // ApplicationPath is "/" at a site root and "/app" under a virtual directory. Trimming
            // and then appending '/' gives "/" or "/app/", so every script path joins with exactly
            // one slash. HttpContext.Current is null outside a request, and the resulting
            // exception is not caught here.
            string jsPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sb.AppendLine("<script src=\"" + jsPath + "AlvorioSignatureHns/EpClient/shufada/Context.js\"></script>");
            sb.AppendLine("<script src=\"" + jsPath + "AlvorioSignatureHns/EpClient/shufada/json2.js\"></script>");
            sb.AppendLine("<script src=\"" + jsPath + "AlvorioSignatureHns/EpClient/shufada/__jquery.js\"></script>");
            // For the last four tags, everything after the path prefix comes from the string
            // table.
            sb.AppendLine("<script src=\"" + jsPath + ResourceHost.StringTable.GetString(863742));
            sb.AppendLine("<script src=\"" + jsPath + ResourceHost.StringTable.GetString(863814));
            sb.AppendLine("<script src=\"" + jsPath + ResourceHost.StringTable.GetString(863880));
            sb.AppendLine("<script src=\"" + jsPath + ResourceHost.StringTable.GetString(863946));
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }
        #endregion

        #region 扩展接口

        /// <summary>
        /// 证书类型 0、RSA证书 1、SM2双证书
        /// </summary>
        public override string ZhengShuType()
        {
            return "00";
        }
        /// <summary>
        /// 验证当前PIN码
        /// </summary>
        public override int CheckUserPin(string szupDateNewPIN)
        {
            Form frm = null;
            AxIWEBOALib.AxDocEdit docEdit1 = null;
            try
            {
                // The ActiveX control is created inside a form that is never shown, and its
                // initialization is bracketed by BeginInit and EndInit before CheckUserPin is
                // called with 22 and the PIN.
                docEdit1 = new AxIWEBOALib.AxDocEdit();
                frm = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(docEdit1)).BeginInit();
                frm.Controls.Add(docEdit1);
                ((System.ComponentModel.ISupportInitialize)(docEdit1)).EndInit();
                docEdit1.CheckUserPin(22, szupDateNewPIN, "");
                // The control's return value is not examined. 1 is returned whenever the call does
                // not throw, and 2 when any step throws.
                return 1;
            }
            catch (Exception e)
            {
                ShowLog(ResourceHost.StringTable.GetString(864090) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace);
                return 2;
            }
            finally
            {
                // Disposes the form and then the control whether or not the check succeeded. The
                // null checks cover a failure while constructing either one.
                if (frm != null)
                {
                    frm.Dispose();
                }
                if (docEdit1 != null)
                {
                    docEdit1.Dispose();
                }
            }
        }
        /// <summary>
        /// Key类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        public override string GetDeviceNum()
        {
            object obj = null;
            try
            {
                //获取类型
                obj = Activator.CreateInstance(Type.GetTypeFromCLSID(new System.Guid("5AC65FED-33F3-443F-9E1D-FB63DA4E726F")));
                //执行方法
                return obj.GetType().InvokeMember("GetDeviceID", BindingFlags.InvokeMethod, null, obj, null).ToString();
            }
            catch (Exception e)
            {
                // The fallback passes a 256-character StringBuilder and its length, by reference,
                // to Dev_SKF_EnumDev with the flag set to true, then returns whatever text the
                // builder holds. The original exception is only logged, and an exception inside
                // this fallback is not caught.
                Device_HR dhr = new Device_HR();
                bool needOriginalID = true;//获取原始ID方式，返回的内容比默认内容长
                StringBuilder deviceSN = new StringBuilder(256);//申请内存空间（外部传值接收参数）
                uint iLen = 256;//申请内存长度
                dhr.Dev_SKF_EnumDev(needOriginalID, deviceSN, ref iLen);
                string deviceNum = deviceSN.ToString();
                ShowLog(ResourceHost.StringTable.GetString(864214) + e.Message + System.Environment.NewLine + ResourceHost.StringTable.GetString(851386) + e.StackTrace);
                return deviceNum;
            }
        }
        public override bool NeedRootCheck()
        {
            return false;
        }
        /// <summary>
        /// T_SignInfo
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary with three fixed entries on every call, so a caller may
            // change its copy without affecting later calls.
            return new Dictionary<string, string>
		{
			{
				"VS_BASE64",
				"base64"
			},
			{
				"VS_SIGN",
				"签名"
			},
			{
				"VS_TIME",
				"2017-09-06T16:46:14+08:00"
			}
		};
        }
        #endregion
    }
}
