/*
 * Wraps a COM certificate component behind the CommonCA contract. The component is created from a
 * fixed CLSID and driven entirely through late-bound reflection calls to read certificate details,
 * sign, verify, envelope-encrypt and decrypt. CAInit, CheckUserPin or GetDeviceNum creates the
 * CertAppInfo factory object. InitSignDevice and InitEncryptionDevice then configure that factory
 * and pick one certificate into SignObj or EncryptObj. The certificate-reading, signing and
 * envelope methods call the matching Init method whenever their certificate object is null, so
 * CertAppInfo has to exist first; otherwise the reflection call throws and the method's catch logs
 * and returns an empty or failure value. The PIN, cached serial numbers and session flags are
 * static, so every instance shares them and later calls reuse a PIN that has already been entered.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;
using NorvoBex;
using CaContracts;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Configuration;
namespace Certificates2
{
    /// <summary>
    /// Every reflection call below goes through GetType().InvokeMember on a COM object, so a
    /// misspelled member name or a wrong argument type fails only at run time and lands in the
    /// surrounding catch block.
    /// </summary>
    internal class CertificateDevice: NorvoBex.CommonCA
    {
        /// <summary>
        /// ProgID strings that GetProgID reports to callers; they are filled once in the
        /// constructor and never changed inside this class.
        /// </summary>
        string[] icertname;
		/// <summary>
		/// Factory COM object: null until CAInit, CheckUserPin or GetDeviceNum creates it, and
		/// nulled again by CAClose. Its ProviderType, StoreLocation and UseForSign properties are
		/// overwritten by each selection pass, so whichever method ran last decides its state.
		/// </summary>
		object CertAppInfo;
		/// <summary>
		/// Certificate object used for signing and for reading certificate details. Null means no
		/// certificate has been selected yet, or a failed sign has reset it.
		/// </summary>
		object SignObj;
		/// <summary>
		/// Certificate object used for enveloping and opening envelopes, selected by
		/// InitEncryptionDevice or rebuilt inside GetDecryptSK.
		/// </summary>
		object EncryptObj;
        /// <summary>
        /// Static and shared by signing, decryption and PIN checking. An empty or null value makes
        /// SignData and GetDecryptSK show the PIN dialog before they use the key.
        /// </summary>
        public static string Pin;
        /// <summary>
        /// Serial number of the signing certificate from the previous SignData call. When it
        /// differs from the current certificate, the shared PIN is cleared so the user is asked
        /// again.
        /// </summary>
        public static string CachedSerialNumber;
        /// <summary>
        /// Same role as CachedSerialNumber, but for the certificate that GetDecryptSK uses.
        /// </summary>
        public static string CachedEncryptSerialNumber;
        /// <summary>
        /// Only ever assigned false in this class, and that happens after a failed signature.
        /// </summary>
        public static bool SignSessionOpen;
        /// <summary>
        /// Only ever assigned false in this class, and that happens after a failure inside the
        /// decrypt step.
        /// </summary>
        public static bool DecryptSessionOpen;
        /// <summary>
        /// Only ever set to true in this class and never reset here, so once set it stays set for
        /// the life of the process.
        /// </summary>
        public static bool IsTestDevice;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateDevice()
        {
            // GetProgID returns this same array instance on every call, so a caller that edits an
            // element changes what later callers see.
            icertname = new string[] { "<ProgID1>", "<ProgID2>", "<ProgID3>" };
        }
        /// <summary>
        /// 证书介质 CAType
        /// </summary>
        /// <returns>返回证书介质</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed value; nothing in this class reads it.
            return 158;

        }
        /// <summary>
        /// 证书介质ProgID
        /// </summary>
        /// <returns>返回证书介质</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field itself rather than a copy.
            return icertname;
        }
        /// <summary>
        /// 自定义方法初始化信任签服务（预留）
        /// </summary>
        /// <param name="i">参数i</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int i)
        {
            try
            {
                // Activator.CreateInstance throws when the COM class cannot be created, and the
                // catch below then turns that into a return value of 0.
                Type oClassType = Type.GetTypeFromCLSID(new System.Guid("5F94B110-B9BA-4E14-8C58-6A7D804117CB"));
                CertAppInfo = Activator.CreateInstance(oClassType);
                // Returns 1 on success and 0 on failure. Each call replaces the factory but leaves
                // any SignObj or EncryptObj selected earlier in place.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "0x001:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace);
                return 0;
            }

        }
        /// <summary>
        /// 释放对象
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Drops only the three COM references. The static PIN, cached serial numbers and flags
            // survive, so a later session reuses them.
            CertAppInfo = null;
            EncryptObj = null;
            SignObj = null;
        }
        /// <summary>
        /// 不使用该方法（预留）
        /// </summary>
        /// <returns>返回证书集合编号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckKey()
        {
            // Always returns null.
            return null;
        }
        /// <summary>
        /// 初始化加解密证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitEncryptionDevice()
        {
            // Selection tries up to three factory configurations in order, all with StoreLocation
            // 16: provider 1 with UseForSign "True", then provider 1 with "False", then provider 2
            // with "False". It stops at the first configuration whose build reports exactly one
            // certificate and takes index 0. For example, if the first build reports 0 and the
            // second reports 1, EncryptObj becomes that certificate.
            CertAppInfo.GetType().InvokeMember("ProviderType", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 1 });
            CertAppInfo.GetType().InvokeMember("StoreLocation", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 16 });
            CertAppInfo.GetType().InvokeMember("UseForSign", BindingFlags.SetProperty, null, CertAppInfo, new object[] { "True" });
            // 建立证书对象
            CertAppInfo.GetType().InvokeMember("CallBuild", BindingFlags.InvokeMethod, null, CertAppInfo, null);

            // 判断是否存在有效证书
            if (Convert.ToInt32(this.CertAppInfo.GetType().InvokeMember("certcount", BindingFlags.GetProperty, null, CertAppInfo, new object[] { })) == 1)
            {
                // Exactly one match: that certificate becomes the encryption object. certcount is
                // read a second time in the else-if, so each attempt queries the component up to
                // twice.
                EncryptObj = CertAppInfo.GetType().InvokeMember("GetSelCertObj", BindingFlags.InvokeMethod, null, CertAppInfo, new object[] { 0 });
            }
            else if (Convert.ToInt32(this.CertAppInfo.GetType().InvokeMember("certcount", BindingFlags.GetProperty, null, CertAppInfo, new object[] { })) > 1)
            {
                // More than one match stops the search at once and leaves EncryptObj as it was,
                // which may be an earlier certificate or null; later attempts are not tried.
                ShowLog("读取到多张电子签名，请刷新重试!");
                return;
            }
            else
            {
                // Second attempt: same provider, but the build is repeated with UseForSign set to
                // "False".
                CertAppInfo.GetType().InvokeMember("ProviderType", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 1 });
                CertAppInfo.GetType().InvokeMember("StoreLocation", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 16 });
                CertAppInfo.GetType().InvokeMember("UseForSign", BindingFlags.SetProperty, null, CertAppInfo, new object[] { "False" });
                CertAppInfo.GetType().InvokeMember("CallBuild", BindingFlags.InvokeMethod, null, CertAppInfo, null);
                // 判断是否存在有效证书
                if (Convert.ToInt32(this.CertAppInfo.GetType().InvokeMember("certcount", BindingFlags.GetProperty, null, CertAppInfo, new object[] { })) == 1)
                {
                    EncryptObj = CertAppInfo.GetType().InvokeMember("GetSelCertObj", BindingFlags.InvokeMethod, null, CertAppInfo, new object[] { 0 });
                }
                else if (Convert.ToInt32(this.CertAppInfo.GetType().InvokeMember("certcount", BindingFlags.GetProperty, null, CertAppInfo, new object[] { })) > 1)
                {
                    ShowLog("读取到多张电子签名，请刷新重试!");
                    return;
                }
                else
                {
                    // Last attempt: switches to provider 2 before building again.
                    CertAppInfo.GetType().InvokeMember("ProviderType", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 2 });
                    CertAppInfo.GetType().InvokeMember("StoreLocation", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 16 });
                    CertAppInfo.GetType().InvokeMember("UseForSign", BindingFlags.SetProperty, null, CertAppInfo, new object[] { "False" });
                    CertAppInfo.GetType().InvokeMember("CallBuild", BindingFlags.InvokeMethod, null, CertAppInfo, null);
                    // 判断是否存在有效证书
                    if (Convert.ToInt32(this.CertAppInfo.GetType().InvokeMember("certcount", BindingFlags.GetProperty, null, CertAppInfo, new object[] { })) == 1)
                    {
                        EncryptObj = CertAppInfo.GetType().InvokeMember("GetSelCertObj", BindingFlags.InvokeMethod, null, CertAppInfo, new object[] { 0 });
                    }
                    else if (Convert.ToInt32(this.CertAppInfo.GetType().InvokeMember("certcount", BindingFlags.GetProperty, null, CertAppInfo, new object[] { })) > 1)
                    {
                        ShowLog("读取到多张电子签名，请刷新重试!");
                        return;
                    }
                    else
                    {
                        // No configuration found a certificate, so the user is told and EncryptObj
                        // is explicitly nulled. CertInit then reports 0, and the lazy callers
                        // throw on the null object.
                        ShowLog("未读取到证书，请刷新重试!");
                        EncryptObj = null;
                    }
                }
             }

        }
        /// <summary>
        /// 初始化签名证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitSignDevice()
        {
            // Same three-step search as InitEncryptionDevice, but with StoreLocation 32, and it
            // fills SignObj. Because it reconfigures the shared factory, code that uses
            // CertAppInfo afterwards has to set its own properties again, as GetEncryptSK and
            // GetDecryptSK do.
            CertAppInfo.GetType().InvokeMember("ProviderType", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 1 });
            CertAppInfo.GetType().InvokeMember("StoreLocation", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 32 });
            CertAppInfo.GetType().InvokeMember("UseForSign", BindingFlags.SetProperty, null, CertAppInfo, new object[] { "True" });
            CertAppInfo.GetType().InvokeMember("CallBuild", BindingFlags.InvokeMethod, null, CertAppInfo, null);
            // 判断是否存在有效证书
            if (Convert.ToInt32(this.CertAppInfo.GetType().InvokeMember("certcount", BindingFlags.GetProperty, null, CertAppInfo, new object[] { })) == 1)
            {
                // First configuration matched exactly one certificate, so it is taken as the
                // signing object.
                SignObj = CertAppInfo.GetType().InvokeMember("GetSelCertObj", BindingFlags.InvokeMethod, null, CertAppInfo, new object[] { 0 });
            }
            else if (Convert.ToInt32(this.CertAppInfo.GetType().InvokeMember("certcount", BindingFlags.GetProperty, null, CertAppInfo, new object[] { })) > 1)
            {
                // Several certificates: shows the message and returns, leaving SignObj as it was.
                ShowLog("读取到多张电子签名，请刷新重试!");
                return;
            }
            else
            {
                // Second signing attempt with UseForSign "False".
                CertAppInfo.GetType().InvokeMember("ProviderType", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 1 });
                CertAppInfo.GetType().InvokeMember("StoreLocation", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 32 });
                CertAppInfo.GetType().InvokeMember("UseForSign", BindingFlags.SetProperty, null, CertAppInfo, new object[] { "False" });
                CertAppInfo.GetType().InvokeMember("CallBuild", BindingFlags.InvokeMethod, null, CertAppInfo, null);
                // 判断是否存在有效证书
                if (Convert.ToInt32(this.CertAppInfo.GetType().InvokeMember("certcount", BindingFlags.GetProperty, null, CertAppInfo, new object[] { })) == 1)
                {
                    SignObj = CertAppInfo.GetType().InvokeMember("GetSelCertObj", BindingFlags.InvokeMethod, null, CertAppInfo, new object[] { 0 });
                }
                else if (Convert.ToInt32(this.CertAppInfo.GetType().InvokeMember("certcount", BindingFlags.GetProperty, null, CertAppInfo, new object[] { })) > 1)
                {
                    ShowLog("读取到多张电子签名，请刷新重试!");
                    return;
                }
                else
                {
                    // Final signing attempt with provider 2.
                    CertAppInfo.GetType().InvokeMember("ProviderType", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 2 });
                    CertAppInfo.GetType().InvokeMember("StoreLocation", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 32 });
                    CertAppInfo.GetType().InvokeMember("UseForSign", BindingFlags.SetProperty, null, CertAppInfo, new object[] { "False" });
                    CertAppInfo.GetType().InvokeMember("CallBuild", BindingFlags.InvokeMethod, null, CertAppInfo, null);
                    // 判断是否存在有效证书
                    if (Convert.ToInt32(this.CertAppInfo.GetType().InvokeMember("certcount", BindingFlags.GetProperty, null, CertAppInfo, new object[] { })) == 1)
                    {
                        SignObj = CertAppInfo.GetType().InvokeMember("GetSelCertObj", BindingFlags.InvokeMethod, null, CertAppInfo, new object[] { 0 });
                    }
                    else if (Convert.ToInt32(this.CertAppInfo.GetType().InvokeMember("certcount", BindingFlags.GetProperty, null, CertAppInfo, new object[] { })) > 1)
                    {
                        ShowLog("读取到多张电子签名，请刷新重试!");
                        return;
                    }
                    else
                    {
                        // No signing certificate anywhere: SignObj is nulled so the callers' lazy
                        // checks try again on their next call.
                        ShowLog("未读取到证书，请刷新重试!");
                        SignObj = null;
                    }
                }
               }

        }
        /// <summary>
        /// 初始化证书
        /// </summary>
        /// <param name="i">参数i</param>
        /// <param name="theElementValue">元素值</param>
        /// <param name="c">文件路径</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int i, string theElementValue, string c)
        {
            try
            {
                // Both parameters are ignored. The signing certificate is selected first, then the
                // encryption certificate, each only if it is still null; the result is 1 only when
                // both end up non-null.
                if (SignObj == null)
                {
                    InitSignDevice();
                }
                if (EncryptObj == null)
                {
                    InitEncryptionDevice();
                }
                if (SignObj == null || EncryptObj == null)
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                // Reached when, for example, CAInit has not run and CertAppInfo is null, so the
                // first reflection call throws.
                WriteLog(LogLevel.Error, "0x002:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取证书的序列号
        /// </summary>
        /// <returns>证书的序列号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // If selection still leaves SignObj null, the reflection call below throws, and
                // the catch logs it and returns "".
                if (SignObj == null)
                {
                    InitSignDevice();
                }
                // The serial number is returned in whatever string form the component gives.
                return SignObj.GetType().InvokeMember("SERIALNUMBER", BindingFlags.GetProperty, null, SignObj, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "0x004:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书的单位名称
        /// </summary>
        /// <returns>证书的单位名称</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (SignObj == null)
                {
                    InitSignDevice();
                }
                // The first comma-separated part of Subject decides which '@' field of SUBJECTDN
                // to return. For example, with Subject "CN=BEA,..." and SUBJECTDN "a@b@c" the
                // result is "b". With Subject "E=x,..." the result is "c". Any other first part
                // returns the whole SUBJECTDN.
                string strSubject = SignObj.GetType().InvokeMember("Subject", BindingFlags.GetProperty, null, SignObj, null).ToString();
                // A first part without '=', or a SUBJECTDN with too few '@' fields, throws
                // IndexOutOfRangeException, which the catch turns into "".
                if (strSubject.Split(',')[0].Split('=')[1] == "BEA")
                {
                    return SignObj.GetType().InvokeMember("SUBJECTDN", BindingFlags.GetProperty, null, SignObj, null).ToString().Split('@')[1];
                }
                else if (strSubject.Split(',')[0].Split('=')[0] == "E")
                {
                    return SignObj.GetType().InvokeMember("SUBJECTDN", BindingFlags.GetProperty, null, SignObj, null).ToString().Split('@')[2];
                }
                else
                {
                    return SignObj.GetType().InvokeMember("SUBJECTDN", BindingFlags.GetProperty, null, SignObj, null).ToString();
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "0x005:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        ///  获取证书的有效期
        /// </summary>
        /// <returns>证书的有效期</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (SignObj == null)
                {
                    InitSignDevice();
                }

                // The validity period is passed through as the component's own string; no date
                // parsing happens here.
                return SignObj.GetType().InvokeMember("ValidDate", BindingFlags.GetProperty, null, SignObj, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "0x006:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书的DN
        /// </summary>
        /// <param name="b">字符串信息</param>
        /// <returns>证书的DN</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string b)
        {
            try
            {
                if (SignObj == null)
                {
                    InitSignDevice();
                }
                // The parameter b is not used; the Subject of the signing certificate is returned.
                return SignObj.GetType().InvokeMember("Subject", BindingFlags.GetProperty, null, SignObj, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "0x007:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书的Cerb64
        /// </summary>
        /// <returns>证书的Cerb64</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (SignObj == null)
                {
                    InitSignDevice();
                }
                // Returns the subjectcert property of the signing certificate as-is.
                return SignObj.GetType().InvokeMember("subjectcert", BindingFlags.GetProperty, null, SignObj, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "0x008:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名数据
        /// </summary>
        /// <param name="strOrgData">原始数据</param>
        /// <param name="sAlg">摘要方法</param>
        /// <returns>签名结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string strOrgData, short sAlg)
        {
            // sAlg is not used; the digest choice is left to the component. Any exception in the
            // preparation steps reaches the outer catch, which logs the data that was to be
            // signed.
            try
            {
                if (SignObj == null)
                {
                    InitSignDevice();
                }
                // First call only: the serial number is cached, and then selection runs again so
                // the comparison below uses a freshly selected object.
                if (CachedSerialNumber == null)
                {
                    CachedSerialNumber = SignObj.GetType().InvokeMember("SERIALNUMBER", BindingFlags.GetProperty, null, SignObj, null).ToString();
                    InitSignDevice();
                }
                // A different serial number means another certificate is now selected, for example
                // after the key is swapped. The PIN is cleared to force a new prompt, selection
                // runs again, and the new serial number is cached. Example: cached "A" and current
                // "B" lead to Pin "" and the dialog is shown.
                if (!string.Equals(CachedSerialNumber, SignObj.GetType().InvokeMember("SERIALNUMBER", BindingFlags.GetProperty, null, SignObj, null).ToString()))
                {
                    Pin = "";
                    InitSignDevice();
                    CachedSerialNumber = SignObj.GetType().InvokeMember("SERIALNUMBER", BindingFlags.GetProperty, null, SignObj, null).ToString();
                }
                // Reads two component properties; if the component lacks them, the call throws and
                // the outer catch returns "".
                string strsex = SignObj.GetType().InvokeMember("sex", BindingFlags.GetProperty, null, SignObj, null).ToString();
                string strIssuedForEmployees = SignObj.GetType().InvokeMember("IssuedForEmployees", BindingFlags.GetProperty, null, SignObj, null).ToString();
                if (strsex.ToLower().Equals("False") && strIssuedForEmployees.Equals("F"))
                {
                    IsTestDevice = true;
                }
                // Modal PIN prompt. The entered value is stored in the static Pin, so GetDecryptSK
                // and later signatures reuse it without asking again.
                if (Pin == "" || Pin == null)
                {
                    PinDialogs.PinDialog citoperater = new PinDialogs.PinDialog();
                    citoperater.ShowDialog();
                    Pin = citoperater.GetOperatePin();
                }
                if (SignObj != null)
                {
                    SignObj.GetType().InvokeMember("PIN", BindingFlags.SetProperty, null, SignObj, new object[] { Pin });
                }
                try
                {
                    // A non-empty string from SignMessage counts as a signature.
                    string signedvalue = SignObj.GetType().InvokeMember("SignMessage", BindingFlags.InvokeMethod, null, SignObj, new object[] { strOrgData }).ToString();
                    // An empty result is treated as a failed sign, for example a wrong PIN.
                    if (signedvalue != null && signedvalue.ToString() != "")
                    {
                        return signedvalue.ToString();
                    }
                    //解决当密碼错误，
                    SignObj = null;
                    // Clearing SignObj and the PIN makes the next call select the certificate
                    // again and prompt for the PIN again.
                    Pin = "";
                    SignSessionOpen = false;
                    return "";
                }
                catch (Exception ex)
                {
                    // Exceptions from SignMessage get the same reset as an empty result but are
                    // not logged, and the caller receives "".
                    SignObj = null;
                    //解决当密碼错误，
                    Pin = "";
                    SignSessionOpen = false;
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "0x009:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace + Environment.NewLine + "待签名原文：" + strOrgData);
                return "";
            }
        }
        /// <summary>
        /// 数据原文验签
        /// </summary>
        /// <param name="szText">数据原文</param>
        /// <param name="szSignValue">签名结果</param>
        /// <param name="szCert">证书内容</param>
        /// <param name="sHashAlg">数字摘要</param>
        /// <param name="sEncode">字符编码（暂时不用）</param>
        /// <param name="sInType">输入字节数组与字符串类型(0:字节数组; 1:字符串)</param>
        /// <param name="sOrigType">原文编码(0:Base64编码 ;1:Hash编码 ;2:原文)</param>
        /// <returns>验签结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(String szText, String szSignValue, String szCert, Int16 sHashAlg, String sEncode, Int16 sInType, Int16 sOrigType)
        {
            try
            {
                // Only szCert and szText are passed to VerifyMessage; the other parameters are not
                // used. SignObj is not lazily selected here, so without an earlier selection the
                // call throws and "0" is returned. A result of "1" from the component yields "1";
                // anything else yields "0".
                if (SignObj.GetType().InvokeMember("VerifyMessage", BindingFlags.InvokeMethod, null, SignObj, new object[] { szCert, szText }).ToString() == "1")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                // Failures are logged together with the text, the signature value and the
                // certificate.
                WriteLog(LogLevel.Error, "0x010:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace + Environment.NewLine + "验签原始数据：" + szText + Environment.NewLine + "签名结果：" + szSignValue + Environment.NewLine + "签名证书：" + szCert);
                return "0";
            }
        }
        /// <summary>
        /// 数据原文验签调用签名服务器数据验签
        /// </summary>
        /// <param name="origindata">验签原始数据</param>
        /// <param name="cert">签名证书公钥证书</param>
        /// <param name="signdata">签名结果</param>
        /// <returns>验签结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(String origindata, String cert, String signdata)
        {
            try
            {
                string result = "";
                // A missing setting gives null, so Equals throws and the catch returns "1". The
                // value "localmode2" skips the server and returns "0".
                string signVerifyServerUrl = ConfigurationManager.AppSettings["signVerifyServerUrl"];
                if (signVerifyServerUrl.Equals("localmode2"))
                {
                    return "0";
                }
                // The certificate string is parsed from its UTF-8 bytes; if it cannot be parsed,
                // the exception ends in the catch and the result is "1".
                var certclient = new X509Certificate2(Encoding.UTF8.GetBytes(cert));

                // When the issuer contains the fixed marker, the form field ver is sent as "0";
                // otherwise it is sent empty.
                if (certclient.Issuer.Contains("GZ22"))
                {
                    result = "0";
                }


                // CR and LF are replaced with the two-character texts \r and \n before the form
                // body is built. For example, "a\r\nb" is sent as "a\\r\\nb".
                origindata = origindata.Replace("\n", "\\n").Replace("\r", "\\r");
                cert = cert.Replace("\n", "\\n").Replace("\r", "\\r");
                signdata = signdata.Replace("\n", "\\n").Replace("\r", "\\r");
                // Form body layout: OriginText, Signature, SignCert and ver, joined with '&'.
                string argumentdata = "OriginText=" + origindata + "&Signature=" + signdata + "&SignCert=" + cert + "&ver=" + result;
                string postdata = argumentdata;

                String jsonResultStr= PostRequest(signVerifyServerUrl,postdata);
                // The reply is tested by substring search, not parsed as JSON. A reply such as
                // {"Code":1,"Result":true} gives "0", and any other reply gives "1". This is the
                // opposite of DataVerify's convention, where "1" means the signature checks out.
                if(jsonResultStr.Contains("1")&& jsonResultStr.Contains(@"""Result"":true"))
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "0x022:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace);
                // Network errors rethrown by PostRequest end here as "1".
                return "1";
            }
        }

        /// <summary>
        /// 通过post方式请求签名服务器
        /// </summary>
        /// <param name="url"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string PostRequest(string url, string param)
        {
            string strURL = url;
            string strResult = "";
            try
            {
                //创建一个HTTP请求  
                WebRequest request = WebRequest.Create(strURL);
                // WebRequest's Timeout of 5000 ms applies to obtaining the request stream and the
                // response.
                request.Method = "post";
                request.Timeout = 5000;
                request.ContentType = "application/x-www-form-urlencoded";

                // The body is sent as UTF-8 bytes with the form content type, and no further
                // encoding is applied here.
                byte[] data = Encoding.UTF8.GetBytes(param);
                // 要上传的Request Stream 
                System.IO.Stream stream = null;
                // With an empty or null param, no body is written and the request is sent without
                // content.
                if (!string.IsNullOrEmpty(param))
                {
                    stream = request.GetRequestStream();
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }
                // The whole response body is read as UTF-8 text and returned.
                System.IO.Stream outstream = request.GetResponse().GetResponseStream();
                System.IO.StreamReader reader = new System.IO.StreamReader(outstream, System.Text.Encoding.UTF8);
                strResult = reader.ReadToEnd();
                reader.Close();
                reader.Dispose();
                if (stream != null)
                {
                    stream.Dispose();
                }
                outstream.Close();
                outstream.Dispose();

            }
            catch (Exception)
            {
                // Rethrows with the original stack, so the caller decides how a failure is
                // reported.
                throw;
            }
            return strResult;
        }

        /// <summary>
        /// 获取证书的公钥证书
        /// </summary>
        /// <returns>证书的公钥证书</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Selects the encryption certificate if needed; a null result makes the next line
                // throw, and the catch returns "".
                if (EncryptObj == null)
                {
                    InitEncryptionDevice();
                }
                // Returns the subjectcert property of the encryption certificate.
                return EncryptObj.GetType().InvokeMember("subjectcert", BindingFlags.GetProperty, null, EncryptObj, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "0x013:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 对数据进行加密
        /// </summary>
        /// <param name="pstrPKCertB64">加密证书</param>
        /// <param name="strSealImagePath">签名图片文件路径</param>
        /// <returns>加密结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string pstrPKCertB64, string strSealImagePath)
        {
            string EncryptData;
            // Two paths: when a file exists at strSealImagePath, its text drives the factory's Scc
            // object; otherwise the selected encryption certificate envelopes the data directly.
            // File.Exists returns false for null or empty paths, so those paths take the direct
            // route.
            if (File.Exists(strSealImagePath))
            {
                try
                {
                    ShowLog("进入手写签名图片加密");
                    if (EncryptObj == null)
                    {
                        InitEncryptionDevice();
                    }
                    // PEM header and footer lines and all CR/LF characters are stripped, leaving a
                    // single base64 string.
                    string strSignImgB64 = File.ReadAllText(strSealImagePath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    strSignImgB64 = strSignImgB64.Replace("\n", "");
                    strSignImgB64 = strSignImgB64.Replace("\r", "");
                    // An empty result triggers another encryption selection and a second read of
                    // the file.
                    if (strSignImgB64 == "" || strSignImgB64 == null)
                    {
                        InitEncryptionDevice();
                        strSignImgB64 = File.ReadAllText(strSealImagePath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    }
                    // Sets the factory to provider 1, StoreLocation 16 and UseForSign "False"
                    // without calling CallBuild, and then asks it for the Scc object.
                    CertAppInfo.GetType().InvokeMember("ProviderType", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 1 });
                    CertAppInfo.GetType().InvokeMember("StoreLocation", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 16 });
                    CertAppInfo.GetType().InvokeMember("UseForSign", BindingFlags.SetProperty, null, CertAppInfo, new object[] { "False" });
                    object objScc = CertAppInfo.GetType().InvokeMember("Scc", BindingFlags.InvokeMethod, null, CertAppInfo, new object[] { strSignImgB64 });//加密引擎,传递图片中的base64码
                    // EnvelopeData receives pstrPKCertB64, and its string result is returned.
                    EncryptData = objScc.GetType().InvokeMember("EnvelopeData", BindingFlags.InvokeMethod, null, objScc, new object[] { pstrPKCertB64 }).ToString();
                }
                catch (Exception ex)
                {
                    // Any failure on this path yields "" after logging.
                    WriteLog(LogLevel.Error, "0x014:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace);
                    EncryptData = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("进入加密");
                    if (EncryptObj == null)
                    {
                        InitEncryptionDevice();
                    }
                    EncryptObj.GetType().InvokeMember("SERIALNUMBER", BindingFlags.GetProperty, null, EncryptObj, null).ToString();
                    // The envelope is produced by the encryption certificate object; a null
                    // EncryptObj throws and yields "".
                    EncryptData = EncryptObj.GetType().InvokeMember("EnvelopeData", BindingFlags.InvokeMethod, null, EncryptObj, new object[] { pstrPKCertB64 }).ToString();//通过证书信封加密


                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "0x015:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace);
                    EncryptData = "";
                }
            }
            // Empty string on every failure path, otherwise the enveloped data.
            return EncryptData;
        }
        /// <summary>
        /// 对数据进行解密
        /// </summary>
        /// <param name="pchrData">加密数据</param>
        /// <returns>解密结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string pchrData)
        {
            // Follows the same pattern as SignData but for the encryption certificate. The PIN is
            // shared with signing, so a serial-number change here also forces a new prompt before
            // the next signature.
            try
            {
                if (EncryptObj == null)
                {
                    InitEncryptionDevice();
                }
                if (CachedEncryptSerialNumber == null)
                {
                    // First call only: caches the serial number and runs selection again.
                    CachedEncryptSerialNumber = EncryptObj.GetType().InvokeMember("SERIALNUMBER", BindingFlags.GetProperty, null, EncryptObj, null).ToString();
                    InitEncryptionDevice();
                }
                if (!string.Equals(CachedEncryptSerialNumber, EncryptObj.GetType().InvokeMember("SERIALNUMBER", BindingFlags.GetProperty, null, EncryptObj, null).ToString()))
                {
                    // Another certificate is now selected, so the PIN is cleared and the
                    // certificate is selected and cached again.
                    Pin = "";
                    InitEncryptionDevice();
                    CachedEncryptSerialNumber = EncryptObj.GetType().InvokeMember("SERIALNUMBER", BindingFlags.GetProperty, null, EncryptObj, null).ToString();
                }
                string strsex = EncryptObj.GetType().InvokeMember("sex", BindingFlags.GetProperty, null, EncryptObj, null).ToString();
                string strIssuedForEmployees = EncryptObj.GetType().InvokeMember("IssuedForEmployees", BindingFlags.GetProperty, null, EncryptObj, null).ToString();
                if (strsex.ToLower().Equals("False") && strIssuedForEmployees.Equals("F"))
                {
                    IsTestDevice = true;
                }
                // Prompts only when no PIN is held yet, for example after a failure or a
                // certificate change.
                if (Pin == "" || Pin == null)
                {
                    PinDialogs.PinDialog citoperater = new PinDialogs.PinDialog();
                    citoperater.ShowDialog();
                    Pin = citoperater.GetOperatePin();
                }
                if (EncryptObj == null)
                {
                    GetCertEncrypt();
                }
                if (EncryptObj != null)
                {
                    EncryptObj.GetType().InvokeMember("PIN", BindingFlags.SetProperty, null, EncryptObj, new object[] { Pin });
                }
                try
                {
                    EncryptObj.GetType().InvokeMember("SERIALNUMBER", BindingFlags.GetProperty, null, EncryptObj, null).ToString();
                    // CertificateType is set to 1 before OpenEnvelope. A non-empty result is
                    // returned as the plain text.
                    EncryptObj.GetType().InvokeMember("CertificateType", BindingFlags.SetProperty, null, EncryptObj, new object[] { 1 });
                    object objScc = EncryptObj.GetType().InvokeMember("OpenEnvelope", BindingFlags.InvokeMethod, null, EncryptObj, new object[] { pchrData });
                    if (objScc != null && objScc.ToString() != "")
                    {
                        return objScc.ToString();
                    }
                    // Empty result: drops the PIN and EncryptObj, rebuilds the factory with
                    // provider 1, StoreLocation 16 and UseForSign "False" only (without the
                    // fallback chain), takes certificate 0 and tries OpenEnvelope once more. That
                    // second result is returned even if it is empty.
                    EncryptObj = null;
                    //解决当密碼错误，
                    Pin = "";
                    CertAppInfo.GetType().InvokeMember("ProviderType", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 1 });
                    CertAppInfo.GetType().InvokeMember("StoreLocation", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 16 });
                    CertAppInfo.GetType().InvokeMember("UseForSign", BindingFlags.SetProperty, null, CertAppInfo, new object[] { "False" });
                    CertAppInfo.GetType().InvokeMember("CallBuild", BindingFlags.InvokeMethod, null, CertAppInfo, null);
                    EncryptObj = CertAppInfo.GetType().InvokeMember("GetSelCertObj", BindingFlags.InvokeMethod, null, CertAppInfo, new object[] { 0 });
                    //解密表格数据
                    return EncryptObj.GetType().InvokeMember("OpenEnvelope", BindingFlags.InvokeMethod, null, EncryptObj, new object[] { pchrData }).ToString();

                }
                catch (Exception ex)
                {
                    // Failures inside the decrypt step are not logged. The PIN is cleared so the
                    // next call prompts again.
                    SignObj = null;
                    //解决当密碼错误，
                    Pin = "";
                    DecryptSessionOpen = false;
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Unlike SignData, the log entry here does not include the input data.
                WriteLog(LogLevel.Error, "0x017:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        ///  获取epclient文档加签的JS
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Produces JavaScript defining EpClientSign and getEpObj for a page hosting the
            // signing plugin. EpClientSign returns a signature string, or "" after an alert when
            // the plugin cannot be found.
            StringBuilder SB = new StringBuilder();
            SB.AppendLine(@"function EpClientSign(signcontent){");
            SB.AppendLine(@"	");
            // Mobile user agents always get "" because the plugin call there is commented out.
            SB.AppendLine(@"	if(navigator.userAgent.match(/(iPhone|iPod|Android|ios)/i)){     //iPhone手机");
            SB.AppendLine(@"		try{");
            SB.AppendLine(@"			//var signedcontent = document.AlvorioSignatureCtx.SignAndReturnSignature(signcontent);");
            SB.AppendLine(@"			//return signedcontent;");
            SB.AppendLine(@"			return """";");
            SB.AppendLine(@"		}catch(e){");
            SB.AppendLine(@"			alert(""签名插件未安装，请销毁页面并重新登录！"");");
            SB.AppendLine(@"			return """";");
            SB.AppendLine(@"		}");
            SB.AppendLine(@"		return ;");
            SB.AppendLine(@"	}");
            // The plugin object is looked up once and kept in the global $ObjEpSignatureCtx for
            // later calls.
            SB.AppendLine(@"	if($ObjEpSignatureCtx==undefined)");
            SB.AppendLine(@"		$ObjEpSignatureCtx = getEpObj(); //linux环境下使用window对兑现作为作用域");
            SB.AppendLine(@"	if($ObjEpSignatureCtx==undefined||$ObjEpSignatureCtx==null){");
            // When no plugin is found, Linux user agents get a different alert from other
            // platforms, and both return "".
            SB.AppendLine(@"		var agt = navigator.userAgent.toLowerCase();");
            SB.AppendLine(@"		if (agt.indexOf(""linux"") != -1){ ");
            SB.AppendLine(@"			alert(""Linux环境下请先使用签章管理工具获取签章后，再登录！"");                                   	");
            SB.AppendLine(@"			return """";");
            SB.AppendLine(@"		}else{");
            SB.AppendLine(@"			alert(""签名插件未安装，请销毁页面并重新登录！"");                                   		");
            SB.AppendLine(@"			return """";");
            SB.AppendLine(@"		}");
            SB.AppendLine(@"	}else");
            SB.AppendLine(@"		return $ObjEpSignatureCtx.SignAndReturnSignature(signcontent); ");
            SB.AppendLine(@"}");
            SB.AppendLine(@"function getEpObj(){");
            // Looks up the element by id first, then falls back to a window property of the same
            // name.
            SB.AppendLine(@"	var $a = document.getElementById(""AlvorioSignatureCtx"");");
            SB.AppendLine(@"	if($a==undefined)");
            SB.AppendLine(@"		$a = window[""AlvorioSignatureCtx""];");
            SB.AppendLine(@"	return $a;");
            SB.AppendLine(@"}");
            return SB;
        }
        /// <summary>
        ///  获取epclient文档加签的OBJ
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder SB = new StringBuilder();
            // The object id here matches the id that getEpObj in EpClientJS looks up.
            SB.AppendLine(@"            <object id=""AlvorioSignatureCtx"" name=""AlvorioSignatureCtx"" type=""application/olex-plugin"" >");
            SB.AppendLine(@"                <param name=""pluginname"" value=""外网CA签章"" />");
            return SB;
        }
        /// <summary>
        ///  获取epclient文档加签的JS
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder.
            StringBuilder SB = new StringBuilder();

            return SB;
        }
        /// <summary>
        ///  获取axd的名称
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Always returns "".
            return "";
        }
        /// <summary>
        ///  获取证书类型
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Fixed type name.
            return "ePass5";
        }
        /// <summary>
        /// 校验Key的个人PIN码
        /// </summary>
        /// <param name="pin">用户PIN码（原有PIN码）</param>
        /// <returns>（0：校验失败；1：校验成功；2：接口调用发生异常）</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // The factory is replaced outside the try block, so a failure to create the COM object
            // propagates to the caller instead of returning 2.
            Type oClassType = Type.GetTypeFromCLSID(new System.Guid("5F94B110-B9BA-4E14-8C58-6A7D804117CB"));
            CertAppInfo = Activator.CreateInstance(oClassType);
            try
            {
                Pin = pin;
                // Both certificates are selected afresh from the new factory; each object is
                // replaced when exactly one certificate is found and nulled when none is.
                InitSignDevice();
                InitEncryptionDevice();
                SignObj.GetType().InvokeMember("PIN", BindingFlags.SetProperty, null, SignObj,new object[] { pin }); //设置口令
                SignObj.GetType().InvokeMember("CertificateType", BindingFlags.SetProperty, null, SignObj, new object[] { 1 });
                EncryptObj.GetType().InvokeMember("PIN", BindingFlags.SetProperty, null, EncryptObj, new object[] { pin }); //设置口令
                // The PIN is checked by signing the fixed text "test". A non-empty result gives 1,
                // an empty one gives 0, and any exception, including a null certificate object,
                // gives 2.
                object objScc = SignObj.GetType().InvokeMember("SignMessage", BindingFlags.InvokeMethod, null, SignObj, new object[] { "test" });
                if (objScc == null || objScc.ToString() == "")
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "0x021:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace);
                return 2;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Always returns 1.
            return 1;
        }
        /// <summary>
        ///  获取USBKey的硬件环境
        /// </summary>
        /// <returns>USBKey的硬件环境</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // The current factory is saved so the finally block can restore it once the temporary
            // factory has done its work.
            object previousCertAppInfo = CertAppInfo;
            try
            {
                Type oClassType = Type.GetTypeFromCLSID(new System.Guid("5F94B110-B9BA-4E14-8C58-6A7D804117CB"));
                // A fresh factory is used for the key-ID lookup; InitSignDevice below also runs
                // against it, because it reads the CertAppInfo field.
                CertAppInfo = Activator.CreateInstance(oClassType);
                CertAppInfo.GetType().InvokeMember("CertificateType", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 1 });
                if (SignObj == null)
                {
                    InitSignDevice();
                }
                // Provider 2 is asked for the key ID first; an empty answer causes a retry with
                // provider 1 after selecting the signing certificate again. Example: provider 2
                // returns "" and provider 1 returns "X", so the result is "X".
                CertAppInfo.GetType().InvokeMember("ProviderType", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 2 });
                string cKeyID = CertAppInfo.GetType().InvokeMember("GetUsbKeyID", BindingFlags.InvokeMethod, null, CertAppInfo, null).ToString();
                if (cKeyID == null || cKeyID.ToString() == "")
                {
                    InitSignDevice();
                    CertAppInfo.GetType().InvokeMember("ProviderType", BindingFlags.SetProperty, null, CertAppInfo, new object[] { 1 });
                    cKeyID = CertAppInfo.GetType().InvokeMember("GetUsbKeyID", BindingFlags.InvokeMethod, null, CertAppInfo, null).ToString();
                    if (cKeyID == null || cKeyID.ToString() == "")
                    {
                        // Both providers returned an empty ID, so the failure is logged and "" is
                        // returned.
                        WriteLog(LogLevel.Error, "0x024:获取USBKEY ID失败！"); ;
                        return "";
                    }
                    else
                    {
                        return cKeyID;
                    }
                }
                else
                {
                    return cKeyID;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "0x019:" + ex.Message + Environment.NewLine + "错误堆栈：" + ex.StackTrace);
                return "";
            }
            finally
            {
                // Restores the previous factory. If there was none, for example because CAInit
                // never ran, the temporary factory stays as CertAppInfo.
                CertAppInfo = previousCertAppInfo ?? CertAppInfo;
            }

        }
        /// <summary>
        ///  检查是否插入USBKey
        /// </summary>
        /// <returns>是否插入了USBKey</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            // Always returns "0"; no device is checked.
            return "0";
        }
        ///<summary>
        /// 检查ukey的口令是否纯数字，true：非纯数字， false：纯数字
        ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckPinLevel()
        {
            // Always returns 1; no PIN is inspected.
            return 1;
        }
        /// <summary>
        ///  T_SignInfo 签署信息
        /// </summary>
        /// <returns>签署信息</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, so a caller's changes do not affect later
            // calls. SN and SN_TwoFactor carry the same value.
            return new Dictionary<string, string>()
            {
                {"SN", "<SIGN_SN>"},
                {"SN_TwoFactor", "<SIGN_SN>"},
                {"Certificate", "<BASE64_CERTIFICATE>"}
            };
        }

    }
    
}
